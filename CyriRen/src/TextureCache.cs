using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using D3D = SlimDX.Direct3D9;

namespace CyriRen
{
    /// <summary>
    /// The textures loaded on the graphics device, one slot per texture name. A name of the form
    /// "#RRGGBB" or "#RRGGBBAA" (alpha last), or a colour name such as "DimGray", is a solid
    /// colour; any other name is a package resource or an image file, and a grid texture is cut
    /// into cells. A texture that cannot be loaded keeps its slot as a blank placeholder, so it is
    /// tried only once until the cache is cleared.
    /// </summary>
    internal class TextureCache
    {
        internal struct Entry
        {
            public string Name;
            /// <summary>
            /// Null for a blank placeholder.
            /// </summary>
            public D3D.Texture Texture;
            /// <summary>
            /// Solid colours tint a white texture; images are drawn in White.
            /// </summary>
            public Color Colour;
            public byte Columns;
            public byte Rows;
            public string[] Aliases;
        }

        private D3D.Device Device;
        private D3D.Texture White;
        internal List<Entry> Entries = new List<Entry>();
        /// <summary>
        /// Stamped into each texture's ReloadCheck when it is looked up. Clearing the cache moves
        /// it on, so textures looked up before are looked up again. It skips 0, the stamp of a new
        /// texture.
        /// </summary>
        private byte Generation = 1;

        public TextureCache(D3D.Device _Device)
        {
            Device = _Device;
            using (Bitmap B = new Bitmap(1, 1))
            {
                B.SetPixel(0, 0, Color.White);
                MemoryStream S = new MemoryStream();
                B.Save(S, ImageFormat.Png);
                S.Seek(0, SeekOrigin.Begin);
                White = D3D.Texture.FromStream(Device, S);
            }
        }

        /// <summary>
        /// Returns the slot of the texture, loading it on first use, and writes the slot, the
        /// stamp and the cell that its alias names back into the texture.
        /// </summary>
        public int Find(ref Texture T)
        {
            if (T.ReloadCheck == Generation && T.Index >= 0)
                return T.Index;
            string Name = T.Name;
            T.Index = Entries.FindIndex(E => E.Name == Name);
            if (T.Index < 0)
            {
                T.Index = Entries.Count;
                Entries.Add(Load(Name));
            }
            T.ReloadCheck = Generation;
            if (T.GridAlias != string.Empty)
                T.GridID = Array.IndexOf(Entries[T.Index].Aliases, T.GridAlias);
            return T.Index;
        }

        /// <summary>
        /// Gives the texture, the part of it that the cell covers (the whole image when the cell
        /// is not one of its grid cells) and the tint; false for a blank placeholder.
        /// </summary>
        public bool Get(int Slot, int Cell, out D3D.Texture Texture, out Rectangle Source, out Color Colour)
        {
            Entry E = Entries[Slot];
            Texture = E.Texture;
            Colour = E.Colour;
            Source = Rectangle.Empty;
            if (Texture == null)
                return false;
            D3D.SurfaceDescription D = Texture.GetLevelDescription(0);
            Source = new Rectangle(0, 0, D.Width, D.Height);
            if (Cell >= 0 && Cell < E.Columns * E.Rows)
            {
                // Cells run left to right, then top to bottom.
                Source.Width /= E.Columns;
                Source.Height /= E.Rows;
                Source.X = Cell % E.Columns * Source.Width;
                Source.Y = Cell / E.Columns * Source.Height;
            }
            return true;
        }

        public void Clear()
        {
            foreach (Entry E in Entries)
                if (E.Texture != null && E.Texture != White)
                    E.Texture.Dispose();
            Entries.Clear();
            Generation++;
            if (Generation == 0)
                Generation = 1;
        }

        public void Destroy()
        {
            Clear();
            White.Dispose();
        }

        private Entry Load(string Name)
        {
            Entry E = new Entry { Name = Name, Colour = Color.White, Columns = 1, Rows = 1, Aliases = new string[0] };
            try
            {
                if (Name.StartsWith("#"))
                {
                    uint V = uint.Parse(Name.Substring(1), NumberStyles.HexNumber);
                    if (Name.Length == 7)
                        V = (V << 8) | 0xFF;
                    E.Colour = Color.FromArgb((int)(V & 0xFF), (int)(V >> 24), (int)(V >> 16) & 0xFF, (int)(V >> 8) & 0xFF);
                    E.Texture = White;
                }
                else if (Color.FromName(Name).IsKnownColor)
                {
                    E.Colour = Color.FromName(Name);
                    E.Texture = White;
                }
                else
                {
                    Resource R = new Resource(Name);
                    if (R.Type == 2)
                        GridTexture.Load(ref R, out E.Columns, out E.Rows, out E.Aliases);
                    if (R.Type == 1)
                        E.Texture = D3D.Texture.FromStream(Device, R.Data);
                    R.Close();
                }
            }
            catch (Exception X)
            {
                LogFile.Write("[Graphics] Loading texture " + Name + ": " + X.Message);
            }
            if (E.Texture == null)
                LogFile.Write("[Graphics] Texture " + Name + " could not be loaded, it is drawn blank");
            return E;
        }
    }
}
