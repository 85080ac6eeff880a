using System.IO;

namespace CyriRen
{
    /// <summary>
    /// The font that the engine falls back on when no font package is given: a font resource
    /// (type 768) written in the format that FileImporter writes for font descriptions.
    /// </summary>
    /// <remarks>
    /// It has a single glyph, the unknown glyph for character 0, which every character falls back
    /// to. Its image is the colour "Transparent", so text in this font takes up room but shows
    /// nothing.
    /// </remarks>
    internal static class EmbeddedFont
    {
        /// <summary>
        /// A new copy on each call, since loading the font closes the resource.
        /// </summary>
        public static Resource Font
        {
            get
            {
                MemoryStream MemData = new MemoryStream();
                BinaryWriter MemWriter = new BinaryWriter(MemData);
                MemWriter.Write('π');
                MemWriter.Write('3');
                MemWriter.Write((ushort)768);
                MemWriter.Write((byte)1);
                // One glyph and a character table of one entry.
                MemWriter.Write((ushort)1);
                MemWriter.Write((ushort)1);
                // Offset of the character table: past this offset (8 bytes), the glyph's name (12)
                // and its two doubles (16).
                MemWriter.Write(MemData.Position + 8 + 12 + 16);
                MemWriter.Write("Transparent");
                // Half a line wide, about the width of a letter, with no drop.
                MemWriter.Write(0.5);
                MemWriter.Write(0.0);
                MemWriter.Write((ushort)0);
                MemWriter.Flush();
                MemData.Seek(0, SeekOrigin.Begin);
                return new Resource(768, MemData);
            }
        }
    }
}
