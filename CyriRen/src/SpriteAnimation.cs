/*
 * Loads animation-set resources into three parallel static caches, indexed by load order, and
 * answers sequence and frame lookups from them. Load returns the existing index for a name it has
 * already loaded. Otherwise it reads a header, a sequence table and a frame table, and appends one
 * entry to each cache. GetSequence and GetFrame call Load first, so any lookup loads its set on
 * demand, and they return a default struct when loading fails or nothing matches. GetCounts reads
 * only the header counts and leaves the caches alone.
 */
using Winforms=System.Windows.Forms;
using Graphics=System.Drawing.Graphics;
using System;
using System.IO;

namespace CyriRen
{
    public static class SpriteAnimation
    {
        /// <summary>
        /// Sets[i], Sequences[i] and Frames[i] all describe the same resource. That shared index is
        /// what Load returns.
        /// </summary>
        private static string[] Sets = new string[0];
        private static AnimationSequence[][] Sequences = new AnimationSequence[0][];
        private static AnimationFrame[][] Frames = new AnimationFrame[0][];

        public static int Load(string ResourceName)
        {
            // Names are matched exactly, so each resource is parsed once per run.
            for (int i = 0; i < Sets.Length; i++)
                if (ResourceName == Sets[i])
                    return i;

            /// Not already loaded: time to load it!
            Resource R = new Resource(ResourceName);
            if (R.Type != 3)
            {
                LogFile.Write("[Sprite Animation] Loading Animation Set: handed a resource that was not an Animation Set");
                return -1;
            }

            // The header is read in order: a two-character identifier, a 16-bit type that must be
            // 3, a version byte that must be 1, the sequence and frame counts, and an eight-byte
            // value.
            BinaryReader RReader = new BinaryReader(R.Data);

            char[] iden = RReader.ReadChars(2);
            // The || chain short-circuits, so the type field is read only when both identifier
            // characters match.
            if (iden[0] != 0x3c0 || iden[1] != 0x33 || RReader.ReadUInt16() != 3)
            {
                LogFile.Write("[Sprite Animation] Loading Animation Set: Bad resource format in " + ResourceName);
                R.Close();
                RReader.Close();
                return -1;
            }

            byte version = RReader.ReadByte();
            if (version != 1)
            {
                LogFile.Write("[Sprite Animation] Loading Animation Set: " + 
                    "Bad resource format in " + ResourceName + " - bad version");
                R.Close();
                RReader.Close();
                return -1;
            }

            ushort CountSequences = RReader.ReadUInt16();
            ushort CountFrames = RReader.ReadUInt16();
            // The eight-byte frame-table offset is skipped so the reader reaches the sequence table.
            RReader.ReadInt64();

            // The three arrays must all grow together or later indices will mismatch, so none is
            // replaced before both tables are read.
            string[] NewSets = new string[Sets.Length + 1];
            for (int i = 0; i < Sets.Length; i++)
                NewSets[i] = Sets[i];
            NewSets[Sets.Length] = ResourceName;

            AnimationSequence[] Seqs = new AnimationSequence[CountSequences];
            // Each sequence record is a length-prefixed string followed by the start, end and loop
            // frame numbers, 16 bits each.
            for (int i = 0; i < CountSequences; i++)
            {
                Seqs[i].Name = RReader.ReadString();
                Seqs[i].StartFrame = RReader.ReadUInt16();
                Seqs[i].EndFrame = RReader.ReadUInt16();
                Seqs[i].LoopFrame = RReader.ReadUInt16();
            }

            AnimationSequence[][] NSeqs = new AnimationSequence[Sequences.Length + 1][];
            for (int i = 0; i < Sequences.Length; i++)
                NSeqs[i] = Sequences[i];
            NSeqs[Sequences.Length] = Seqs;

            AnimationFrame[] Fms = new AnimationFrame[CountFrames];
            // Each frame record is a length-prefixed image name followed by a 16-bit rate.
            for (int i = 0; i < CountFrames; i++)
            {
                Fms[i].Image = RReader.ReadString();
                Fms[i].Rate = RReader.ReadUInt16();
            }

            AnimationFrame[][] NFms = new AnimationFrame[Frames.Length + 1][];
            for (int i = 0; i < Frames.Length; i++)
                NFms[i] = Frames[i];
            NFms[Frames.Length] = Fms;

            Sets = NewSets;
            Sequences = NSeqs;
            Frames = NFms;

            R.Close();
            RReader.Close();

            // The new set takes the last slot: if two sets were loaded before, this returns 2.
            return Sets.Length - 1;
        }

        public static AnimationSequence GetSequence(string SetName, string SequenceName)
        {
            int set = Load(SetName);

            // A failed load yields a default sequence with a null Name and zero frame numbers.
            if (set == -1)
                return new AnimationSequence();

            // If names repeat, the first match wins.
            for (int i = 0; i < Sequences[set].Length; i++)
                if (SequenceName == Sequences[set][i].Name)
                    return Sequences[set][i];

            return new AnimationSequence();
        }

        public static AnimationFrame GetFrame(string SetName, int FrameNumber)
        {
            int set = Load(SetName);

            if (set == -1)
                return new AnimationFrame();

            // An out-of-range frame number yields a default frame instead of an exception.
            if (FrameNumber < 0 || FrameNumber >= Frames[set].Length)
                return new AnimationFrame();

            return Frames[set][FrameNumber];
        }

        public static int[] GetCounts(string SetName)
        {
            // The resource is opened afresh on each call, and the cache is neither consulted nor
            // filled.
            Resource R = new Resource(SetName);
            if (R.Type != 3)
            {
                LogFile.Write("Loading Animation Set: handed a resource that was not an Animation Set");
                // On any failure, both counts are 0.
                return new int[2];
            }
            BinaryReader RReader = new BinaryReader(R.Data);

            char[] iden = RReader.ReadChars(2);
            if (iden[0] != 0x3c0 || iden[1] != 0x33 || RReader.ReadUInt16() != 3)
            {
                LogFile.Write("[Sprite Animation] Getting Animation Set Counts: Bad resource format in " + SetName);
                R.Close();
                RReader.Close();
                return new int[2];
            }

            byte version = RReader.ReadByte();
            if (version != 1)
            {
                LogFile.Write("[Sprite Animation] Getting Animation Set Counts: " +
                    "Bad resource format in " + SetName + " - bad version");
                R.Close();
                RReader.Close();
                return new int[2];
            }

            int[] counts = new int[2];
            // counts[0] is the sequence count and counts[1] the frame count, in header order.
            counts[0] = RReader.ReadUInt16();
            counts[1] = RReader.ReadUInt16();

            R.Close();
            RReader.Close();

            return counts;
        }
    }

    public struct AnimationSequence
    {
        public string Name;
        public ushort StartFrame;
        public ushort EndFrame;
        public ushort LoopFrame;
        /// <summary>
        /// Both ends are counted: StartFrame 4 and EndFrame 7 give 4, and a default sequence
        /// reports 1.
        /// </summary>
        public ushort Frames { get { return (ushort)(EndFrame - StartFrame + 1); } }
    }
    public struct AnimationFrame
    {
        public string Image;
        public ushort Rate;
    }
}
