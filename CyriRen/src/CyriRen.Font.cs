using System;
using System.IO;

namespace CyriRen
{
    /// <summary>
    /// A glyph for use in a font. Glyphs define the image and spacing for
    /// a character in a font.
    /// </summary>
    /// <remarks>
    /// I'm going to develop a simple bitmap font package that is not real
    /// font support, but does handle some issues of character spacing within
    /// the DirectX framework better.
    /// </remarks>
    public struct FontGlyph
    {
        /// <summary>
        /// Texture used to paint this glyph.
        /// </summary>
        public Texture Texture;
        /// <summary>
        /// The width of this glyph, normalized, inwhich 1 is the whole
        /// line.
        /// </summary>
        public double Width;
        /// <summary>
        /// The number of pixels to drop the graphic by, normalized, in which
        /// 1 is the whole line.
        /// </summary>
        public double VerticalOffset;
    }

    /// <summary>
    /// The method by which font resources can be imported and used by
    /// the graphics system.
    /// </summary>
    public static class Font
    {
        #region Variables and Constants
        /// <summary>
        /// Fonts, Glyphs and Indexer are parallel arrays; position i in each belongs to the same
        /// loaded font, and that position is the font handle.
        /// </summary>
        private static string[] Fonts = new string[0];
        private static FontGlyph[][] Glyphs = new FontGlyph[0][];
        private static ushort[][] Indexer = new ushort[0][];
        private static int Default = 0;
        #endregion
        #region Methods
        /// <summary>
        /// Returns the font's handle, loading it once and reusing it afterwards. An empty name or
        /// any load failure returns the default handle.
        /// </summary>
        public static int Load(string ResourceName)
        {
            if (ResourceName == null || ResourceName == string.Empty)
                return Default;
            //Determine if the font is already in the fonts list. If
            //so, don't reload.
            for (int i = 0; i < Fonts.Length; i++)
                if (ResourceName == Fonts[i])
                    return i;
            Resource FontResource = new Resource(ResourceName);
            if (FontResource.Type != 768)
            {
                LogFile.Write("[Font] Loading font " + ResourceName + ": was given a Resource that was not a Font. Using default font.");
                FontResource.Close();
                return Default;
            }
            BinaryReader FontReader = new BinaryReader(FontResource.Data);
            char[] HeaderData = FontReader.ReadChars(2);
            if (HeaderData[0] != 'π' || HeaderData[1] != '3' || FontReader.ReadUInt16() != 768)
            {
                LogFile.Write("[Font] Loading font " + ResourceName + ": improper format of resource data. Using default font.");
                FontReader.Close();
                return Default;
            }
            if (FontReader.ReadByte() != 1)
            {
                LogFile.Write("[Font]Loading font " + ResourceName + ": improper format of resource data. Bad version number. Using default font.");
                FontReader.Close();
                return Default;
            }
            FontGlyph[] NewGlyphs = new FontGlyph[FontReader.ReadUInt16()];
            ushort[] NewIndexer = new ushort[FontReader.ReadUInt16()];
            // Skips the stored character-table offset; the glyph records are read in sequence, so
            // it isn't needed.
            FontReader.ReadInt64();
            for (int i = 0; i < NewGlyphs.Length; i++)
            {
                NewGlyphs[i].Texture = (Texture)FontReader.ReadString();
                NewGlyphs[i].Width = FontReader.ReadDouble();
                NewGlyphs[i].VerticalOffset = FontReader.ReadDouble();
            }
            for (int i = 0; i < NewIndexer.Length; i++)
                NewIndexer[i] = FontReader.ReadUInt16();
            FontResource.Close();
            FontReader.Close();
            // Each array grows by one and keeps its existing order, so handles given out earlier
            // stay valid.
            string[] TempFontStore = new string[Fonts.Length + 1];
            for (int i = 0; i < Fonts.Length; i++)
                TempFontStore[i] = Fonts[i];
            TempFontStore[Fonts.Length] = ResourceName;
            Fonts = TempFontStore;
            FontGlyph[][] TempGlyphStore = new FontGlyph[Glyphs.Length + 1][];
            for (int i = 0; i < Glyphs.Length; i++)
                TempGlyphStore[i] = Glyphs[i];
            TempGlyphStore[Glyphs.Length] = NewGlyphs;
            Glyphs = TempGlyphStore;
            ushort[][] TempIndexerStore = new ushort[Indexer.Length + 1][];
            for (int i = 0; i < Indexer.Length; i++)
                TempIndexerStore[i] = Indexer[i];
            TempIndexerStore[Indexer.Length] = NewIndexer;
            Indexer = TempIndexerStore;
            return Fonts.Length-1;
        }
        public static void LoadDefault(string ResourceName)
        {
            Default = Font.Load(ResourceName);
        }
        public static FontGlyph GetGlyph(string FontName, char Character)
        {
            int Index = Font.Load(FontName);
            // Characters past the end of the index table fall back to character 0's glyph, the
            // unknown glyph.
            if (Character >= Indexer[Index].Length)
                return Glyphs[Index][Indexer[Index][0]];
            return Glyphs[Index][Indexer[Index][Character]];
        }
        public static int GlyphCount(string FontName)
        {
            int Index = Font.Load(FontName);
            return Glyphs[Index].Length;
        }
        /// <summary>
        /// Replaces all loaded fonts with the embedded one as font 0, so it must run before any
        /// Load call or earlier handles become stale.
        /// </summary>
        internal static void LoadEmbeddedFont()
        {
            Resource EmbeddedResource = EmbeddedFont.Font;
            BinaryReader Parser = new BinaryReader(EmbeddedResource.Data);
            char[] HeaderData = Parser.ReadChars(2);
            if (HeaderData[0] != 'π' || HeaderData[1] != '3' || Parser.ReadUInt16() != 768)
            {
                LogFile.Write("Loading embedded font: improper format of resource data.");
                return;
            }
            if (Parser.ReadByte() != 1)
            {
                LogFile.Write("Loading embedded font: improper format of resource data. Bad version number");
                return;
            }
            FontGlyph[] NewGlyphs = new FontGlyph[Parser.ReadUInt16()];
            ushort[] NewIndexer = new ushort[Parser.ReadUInt16()];
            Parser.ReadInt64();
            for (int i = 0; i < NewGlyphs.Length; i++)
            {
                NewGlyphs[i].Texture = (Texture)Parser.ReadString();
                NewGlyphs[i].Width = Parser.ReadDouble();
                NewGlyphs[i].VerticalOffset = Parser.ReadDouble();
            }
            for (int i = 0; i < NewIndexer.Length; i++)
                NewIndexer[i] = Parser.ReadUInt16();
            EmbeddedResource.Close();
            Parser.Close();
            Fonts = new string[1] { "Pi/Tri Default Font" };
            Glyphs = new FontGlyph[1][] { NewGlyphs };
            Indexer = new ushort[1][] { NewIndexer };
        }
        #endregion
    }
}
