/*
 * Converts files into in-memory Resource streams. Import picks a converter from Resource.FileType:
 * binary files are copied unchanged, while tab-delimited text describing grid textures, sprite
 * animations and fonts is turned into a binary layout. Each text converter reads its file through
 * ImportTabDelimitedProperties. It then writes a header of two characters, a ushort type and a
 * version byte of 1, followed by its own tables. The animation and font layouts reserve an Int64
 * slot and later overwrite it with the position where their second table starts; Font.Load checks
 * the same header before reading the font tables.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace CyriRen
{
    static class FileImporter
    {
        #region Description
        /*
         * These are the methods of importing standard file types into the
         * Pi/Tri file formats.
         */
        #endregion

        #region Methods
        public static Resource Import(string FileName)
        {
            // A missing file is logged and returns a BAD resource with no data, instead of
            // throwing.
            if (!File.Exists(FileName))
            {
                LogFile.Write("[File Importer] File " + FileName + " does not exist");
                return new Resource(ResourceTypes.BAD, null);
            }
            // The code from Resource.FileType chooses the converter. Codes 3, 768 and 2 go to the
            // animation, font and grid converters. The other listed codes are copied as they are
            // under that code, and any unlisted code is copied under type 0.
            switch (Resource.FileType(FileName))
            {
                case 1:
                    return FileImporter.ImportDirect(FileName, 1);
                case 256:
                    return FileImporter.ImportDirect(FileName, 256);
                case 128:
                    return FileImporter.ImportDirect(FileName, 128);
                case 3:
                    return FileImporter.ImportSpriteAnimation(FileName);
                case 768:
                    return FileImporter.ImportFont(FileName);
                case 512:
                    return FileImporter.ImportDirect(FileName, 512);
                case 2:
                    return FileImporter.ImportGridTexture(FileName);
                default:
                    return FileImporter.ImportDirect(FileName, 0);
            }
        }
        private static Resource ImportDirect(string FileName, ushort FileType)
        {
            // Copies the whole file byte by byte into a MemoryStream, then rewinds it so the
            // Resource reads from the start. Closing the BinaryReader also closes the FileStream
            // it wraps.
            FileStream ImportReader = new FileStream(FileName, FileMode.Open, FileAccess.Read);
            BinaryReader fileReader = new BinaryReader(ImportReader);
            MemoryStream mem = new MemoryStream();
            ImportReader.Seek(0, SeekOrigin.Begin);
            for (int i=0; i<ImportReader.Length; i++)
                mem.WriteByte((byte)ImportReader.ReadByte());
            mem.Seek(0, SeekOrigin.Begin);
            fileReader.Close();
            return new Resource(FileType, mem);
        }
        private static Resource ImportGridTexture(string FileName)
        {
            // Width and Height start at 0, so a file without a valid size line fails the check
            // below. byte.Parse limits each dimension to 0 through 255.
            byte Width = 0, Height = 0;
            string[] Aliases = new string[0];
            string Image = string.Empty;
            Property[] Properties = ImportTabDelimitedProperties(FileName);
            foreach (Property p in Properties)
            {
                string[] PValue = p.StringArrayValue;
                // Property names match case-insensitively, and a later line overrides an earlier
                // one.
                switch (p.Name.ToLower())
                {
                    case "image":
                        Image = PValue[0];
                        break;
                    case "size":
                        if (PValue.Length != 2)
                            break;
                        Width = byte.Parse(PValue[0]);
                        Height = byte.Parse(PValue[1]);
                        // One alias slot is made per cell; for example, size 4 3 gives 12 slots
                        // indexed 0 to 11. A later size line throws away any aliases already read.
                        Aliases = new string[Width * Height];
                        break;
                    case "alias":
                        if (PValue.Length != 2)
                            break;
                        // An alias line that comes before the size line is ignored, as is one
                        // whose index is at or past the slot count; with 12 slots, alias 12 is
                        // dropped.
                        if (Aliases.Length == 0)
                            break;
                        if (int.Parse(PValue[0]) >= Aliases.Length)
                            break;
                        Aliases[int.Parse(PValue[0])] = PValue[1];
                        break;
                    default:
                        break;
                }
            }
            // A zero in either dimension fails, even when the other dimension is set.
            if (Width * Height == 0)
            {
                LogFile.Write("[File Importer] Grid Texture import failed: size values not set");
                return new Resource(ResourceTypes.BAD, null);                
            }
            // The image name is resolved relative to the folder of the description file, not the
            // working directory.
            if ((Image == null) || (!File.Exists(Path.Combine(Path.GetDirectoryName(FileName), Image))))
            {
                LogFile.Write("[File Importer] Grid Texture import failed: could not find linked image file.");
                return new Resource(ResourceTypes.BAD, null);
            }
            // After the header with type 2 come the width and height bytes, then one
            // length-prefixed string per cell in index order. A cell with no alias gets an empty
            // string.
            MemoryStream MemData = new MemoryStream();
            BinaryWriter MemWriter = new BinaryWriter(MemData);
            MemWriter.Write('π');
            MemWriter.Write('3');
            MemWriter.Write((ushort)2);
            MemWriter.Write((byte)1);
            MemWriter.Write(Width);
            MemWriter.Write(Height);
            for (int i = 0; i < Aliases.Length; i++)
            {
                if (Aliases[i] == null)
                    MemWriter.Write(string.Empty);
                else
                    MemWriter.Write(Aliases[i]);
            }
            // The linked image's bytes are read through ImportDirect and appended unchanged after
            // the alias table.
            MemoryStream image = ImportDirect(Path.Combine(Path.GetDirectoryName(FileName), Image), 1).Data;
            image.WriteTo(MemData);
            image.Close();
            // The data is copied to a fresh stream before the writer is closed, because closing a
            // BinaryWriter also closes MemData.
            MemoryStream OutData = new MemoryStream();
            MemData.WriteTo(OutData);
            MemWriter.Close();
            OutData.Seek(0, SeekOrigin.Begin);
            return new Resource(2, OutData);
        }
        private static Resource ImportSpriteAnimation(string FileName)
        {
            Property[] Properties = ImportTabDelimitedProperties(FileName);
            // A Rate of 33 is the default. Each new Sequence line resets Rate to 33, Loop to 0 and
            // Stop to off.
            ushort Speed = 33;
            ushort Loop = 0;
            bool Stop = false;
            List<AnimationSequence> Sequences = new List<AnimationSequence>();
            List<AnimationFrame> FrameList = new List<AnimationFrame>();
            AnimationSequence CurrentSequence = new AnimationSequence();
            List<AnimationFrame> CurrentFrames = new List<AnimationFrame>();
            foreach (Property p in Properties)
            {
                string[] PValue = p.StringArrayValue;
                // Property names here are case-sensitive, unlike in the grid and font converters.
                switch (p.Name)
                {
                    case "Sequence":
                        // A new Sequence line first flushes the sequence in progress, if it has a
                        // name. Its frames are given global indexes that follow every frame kept
                        // so far.
                        if (CurrentSequence.Name != null)
                        {
                            if (CurrentFrames.Count == 0)
                                LogFile.Write("[File Importer] Animation Sequence " + CurrentSequence.Name + " did not have any frames defined");
                            else
                            {
                                // Example: with 5 frames already kept and 3 current, StartFrame is
                                // 5 and EndFrame is 7. Loop 2 in the file is stored as 1 and gives
                                // LoopFrame 6, while Stop sets LoopFrame to EndFrame, 7.
                                CurrentSequence.StartFrame = (ushort)FrameList.Count;
                                CurrentSequence.EndFrame = (ushort)(FrameList.Count + CurrentFrames.Count - 1);
                                if (Stop)
                                    CurrentSequence.LoopFrame = CurrentSequence.EndFrame;
                                else
                                    CurrentSequence.LoopFrame = (ushort)(Loop + FrameList.Count);
                                Sequences.Add(CurrentSequence);
                                // Frames are only added when the sequence is kept, so a sequence
                                // with no frames leaves no trace in the output. Once added they are
                                // cleared, so a later flush cannot add them again.
                                FrameList.AddRange(CurrentFrames);
                                CurrentFrames.Clear();
                            }
                        }
                        if (PValue.Length == 0)
                        {
                            LogFile.Write("[File Importer] Animation Sequence name not found");
                            // A Sequence line with no name is logged and skipped. The current
                            // name, rate, loop and stop settings stay as they were.
                            continue;
                        }
                        CurrentSequence.Name = PValue[0];
                        Loop = 0;
                        Speed = 33;
                        Stop = false;
                        CurrentFrames.Clear();
                        break;
                    case "Rate":
                        if (PValue.Length != 1)
                            continue;
                        Speed = ushort.Parse(PValue[0]);
                        break;
                    case "Loop":
                        if (PValue.Length != 1)
                            continue;
                        // Loop is counted from 1 in the file and stored from 0. A file value of 0
                        // wraps to 65535 in the unchecked ushort cast.
                        Loop = (ushort)(ushort.Parse(PValue[0]) - 1);
                        break;
                    case "Stop":
                        Stop = true;
                        break;
                    case "Image":
                        // An Image line with two values carries its own rate; an Image line with
                        // one value uses the current Rate.
                        if (PValue.Length == 2)
                        {
                            CurrentFrames.Add(new AnimationFrame { Image = PValue[0], Rate = ushort.Parse(PValue[1]) });
                            continue;
                        }
                        if (PValue.Length != 1)
                            continue;
                        CurrentFrames.Add(new AnimationFrame { Image = PValue[0], Rate = Speed });
                        break;
                    case "Set":
                        if (PValue.Length != 3)
                            continue;
                        // Set expands an inclusive numbered range: Set walk 1 3 adds walk.1,
                        // walk.2 and walk.3. A From greater than To adds nothing.
                        int From = int.Parse(PValue[1]), To = int.Parse(PValue[2]);
                        for (int i = From; i<=To; i++)
                            CurrentFrames.Add(new AnimationFrame { Image = PValue[0] + "." + i, Rate = Speed });
                        break;
                    default:
                        continue;
                }
            }
            // The last sequence is flushed the same way once the loop ends. If no Sequence name
            // was ever read, the log message shows an empty name.
            if (CurrentFrames.Count == 0)
                LogFile.Write("[File Importer] Animation Sequence " + CurrentSequence.Name + " did not have any frames defined");
            else
            {
                CurrentSequence.StartFrame = (ushort)FrameList.Count;
                CurrentSequence.EndFrame = (ushort)(FrameList.Count + CurrentFrames.Count - 1);
                if (Stop)
                    CurrentSequence.LoopFrame = CurrentSequence.EndFrame;
                else
                    CurrentSequence.LoopFrame = (ushort)(Loop + FrameList.Count);
                Sequences.Add(CurrentSequence);
                FrameList.AddRange(CurrentFrames);
            }
            // The layout is the header with type 3, the sequence and frame counts, and an Int64
            // placeholder. Then each sequence writes its name and its start, end and loop indexes,
            // and each frame writes its image name and rate.
            MemoryStream MemData = new MemoryStream();
            BinaryWriter MemWriter = new BinaryWriter(MemData);
            MemWriter.Write('π');
            MemWriter.Write('3');
            MemWriter.Write((ushort)3);
            MemWriter.Write((byte)1);
            MemWriter.Write((ushort)Sequences.Count);
            MemWriter.Write((ushort)FrameList.Count);
            // SeqAnchor holds the placeholder's position. FrameAnchor, where the frame table
            // begins, is written there once it is known.
            long SeqAnchor = MemData.Position;
            MemWriter.Write(-1L);
            foreach (AnimationSequence s in Sequences)
            {
                MemWriter.Write(s.Name);
                MemWriter.Write(s.StartFrame);
                MemWriter.Write(s.EndFrame);
                MemWriter.Write(s.LoopFrame);
            }
            long FrameAnchor = MemData.Position;
            foreach (AnimationFrame f in FrameList)
            {
                MemWriter.Write(f.Image);
                MemWriter.Write(f.Rate);
            }
            // Seeking back overwrites the eight placeholder bytes in place, leaving the stream
            // length unchanged.
            MemData.Seek(SeqAnchor, SeekOrigin.Begin);
            MemWriter.Write(FrameAnchor);
            MemoryStream OutData = new MemoryStream();
            MemData.WriteTo(OutData);
            MemWriter.Close();
            OutData.Seek(0, SeekOrigin.Begin);
            return new Resource(3, OutData);
        }
        private static Resource ImportFont(string FileName)
        {
            // GlyphChars, Glyphs, Widths and Drops are parallel lists, where entry i of each
            // describes one glyph. Every branch that adds a character must either add to all three
            // others or remove the character again.
            List<string> Glyphs = new List<string>();
            List<double> Widths = new List<double>();
            List<double> Drops = new List<double>();
            List<ushort> GlyphChars = new List<ushort>();
            Property[] Properties = ImportTabDelimitedProperties(FileName);
            // The standard offset and width are applied when a glyph line is read, so they affect
            // only glyph lines that come after them.
            double StandardDrop = 0;
            double StandardWidth = 1;
            string Package = "";
            string Image = "";
            int LargestIndex = 0;
            bool DefinedUnknown = false;
            foreach (Property p in Properties)
            {
                string[] PValue = p.StringArrayValue;
                switch (p.Name.ToLower())
                {
                    case "vertical offset":
                        StandardDrop = double.Parse(PValue[0]);
                        break;
                    case "width":
                        StandardWidth = double.Parse(PValue[0]);
                        break;
                    // Package and Image become prefixes ending in a dot, joined onto each later
                    // glyph name. For example, package ui with image font and glyph value a gives
                    // ui.font.a.
                    case "package":
                        if (PValue.Length != 1)
                            Package = "";
                        else
                            Package = PValue[0] + ".";
                        break;
                    case "image":
                        if (PValue.Length == 1)
                        {
                            Image = PValue[0] + ".";
                            break;
                        }
                        Image = "";
                        break;
                    case "unknown":
                        // The unknown glyph is stored under character code 0, and GetGlyph falls
                        // back to character 0's glyph for characters outside the table.
                        GlyphChars.Add(0);
                        if (PValue.Length == 3)
                        {
                            Glyphs.Add(Package + Image + PValue[0]);
                            Widths.Add(double.Parse(PValue[1]));
                            Drops.Add(double.Parse(PValue[2]));
                        }
                        else if (PValue.Length == 2)
                        {
                            Glyphs.Add(Package + Image + PValue[0]);
                            Widths.Add(double.Parse(PValue[1]));
                            Drops.Add(StandardDrop);
                        }
                        else if (PValue.Length == 1)
                        {
                            Glyphs.Add(Package + Image + PValue[0]);
                            Widths.Add(StandardWidth);
                            Drops.Add(StandardDrop);
                        }
                        else
                        {
                            // A line that defines no glyph takes its character back out, and the
                            // default unknown glyph is used.
                            GlyphChars.RemoveAt(GlyphChars.Count - 1);
                            LogFile.Write("[File Importer] Importing Font: Improperly formatted line for 'unknown' character definition");
                            break;
                        }
                        DefinedUnknown = true;
                        break;
                    default:
                        {
                            // Only property names that are exactly one character define glyphs;
                            // other names are ignored. LargestIndex keeps the highest character
                            // code, which sizes the table.
                            if (p.Name.Length == 1)
                            {
                                if (p.Name[0] > LargestIndex)
                                    LargestIndex = p.Name[0];
                                GlyphChars.Add(p.Name[0]);
                                if (PValue.Length == 3)
                                {
                                    Glyphs.Add(Package + Image + PValue[0]);
                                    Widths.Add(double.Parse(PValue[1]));
                                    Drops.Add(double.Parse(PValue[2]));
                                }
                                else if (PValue.Length == 2)
                                {
                                    Glyphs.Add(Package + Image + PValue[0]);
                                    Widths.Add(double.Parse(PValue[1]));
                                    Drops.Add(StandardDrop);
                                }
                                else if (PValue.Length == 1)
                                {
                                    Glyphs.Add(Package + Image + PValue[0]);
                                    Widths.Add(StandardWidth);
                                    Drops.Add(StandardDrop);
                                }
                                else
                                {
                                    GlyphChars.RemoveAt(GlyphChars.Count - 1);
                                    LogFile.Write("[File Importer] Importing Font: Improperly formatted line for character " + p.Name[0] + " definition");
                                }
                            }
                        }
                        break;
                }
            }
            // Without an unknown line, a glyph named #FF00FF is added for character 0, using the
            // standard width and offset.
            if (!DefinedUnknown)
            {
                GlyphChars.Add(0);
                Glyphs.Add("#FF00FF");
                Widths.Add(StandardWidth);
                Drops.Add(StandardDrop);
            }
            // The table covers codes 0 to LargestIndex; characters never defined map to the
            // unknown glyph of character 0. A duplicate character keeps the later glyph.
            ushort[] Indexes = new ushort[LargestIndex + 1];
            // Unknown is the last glyph entry for character 0, and every table slot starts
            // pointing at it. Example: glyphs for A (65) and B (66) plus the added unknown give 67
            // slots all set to 2; slots 65 and 66 are then set to 0 and 1.
            ushort Unknown = (ushort)GlyphChars.LastIndexOf(0);
            for (int i = 0; i < Indexes.Length; i++)
                Indexes[i] = Unknown;
            for (ushort i = 0; i < GlyphChars.Count; i++)
                Indexes[GlyphChars[i]] = i;
            // The layout is the header with type 768, the glyph count, the table length, and an
            // Int64 placeholder later set to where the character table begins. Then come each
            // glyph's name, width and offset as doubles, and finally one ushort glyph index per
            // character code.
            MemoryStream MemData = new MemoryStream();
            BinaryWriter MemWriter = new BinaryWriter(MemData);
            MemWriter.Write('π');
            MemWriter.Write('3');
            MemWriter.Write((ushort)768);
            MemWriter.Write((byte)1);
            MemWriter.Write((ushort)Glyphs.Count);
            MemWriter.Write((ushort)(Indexes.Length));
            long GlyphAnchor = MemData.Position;
            MemWriter.Write(-1L);
            for (int i = 0; i < Glyphs.Count; i++)
            {
                MemWriter.Write(Glyphs[i]);
                MemWriter.Write(Widths[i]);
                MemWriter.Write(Drops[i]);
            }
            long CharAnchor = MemData.Position;
            for (int i = 0; i < Indexes.Length; i++)
                MemWriter.Write(Indexes[i]);
            MemData.Seek(GlyphAnchor, SeekOrigin.Begin);
            MemWriter.Write(CharAnchor);
            MemoryStream OutData = new MemoryStream();
            MemData.WriteTo(OutData);
            MemWriter.Close();
            OutData.Seek(0, SeekOrigin.Begin);
            return new Resource(768, OutData);
        }
        /// <summary>
        /// Each line with something other than tabs becomes a Property: the first tab-separated
        /// field is the name and the remaining fields are the values. Because empty fields are
        /// dropped, a run of tabs counts as one separator. A line of only spaces still yields a
        /// property whose name is those spaces.
        /// </summary>
        private static Property[] ImportTabDelimitedProperties(string FileName)
        {
            List<Property> Properties = new List<Property>();
            FileStream InputStream = new FileStream(FileName, FileMode.Open, FileAccess.Read);
            InputStream.Seek(0, SeekOrigin.Begin);
            StreamReader TextReader = new StreamReader(InputStream);
            string Line;
            while ((Line = TextReader.ReadLine()) != null)
            {
                if (Line.Trim('\t') != "")
                {
                    string[] Parts = Line.Split(new char[] { '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    string[] remainder = new string[Parts.Length - 1];
                    for (int i = 1; i < Parts.Length; i++)
                        remainder[i - 1] = Parts[i];
                    Properties.Add(new Property(Parts[0], remainder));
                }
            }
            TextReader.Close();
            return Properties.ToArray();
        }
        #endregion
    }
}
