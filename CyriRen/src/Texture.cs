/*
 * Names a texture by a resource name, which may be followed by one cell of a grid texture, given
 * either as a number or as an alias. The constructor parses such a name, ToString rebuilds it, and
 * the implicit conversions let strings and Textures be used in place of each other. Equality and
 * hashing use only the base name.
 */
namespace CyriRen
{
    using SlimDX.Direct3D9;
    using System.IO;

    /// <summary>
    /// A struct containing information on a texture. Holds a file name
    /// and a index of the texture cache that is reference to the texture
    /// resource.
    /// </summary>
    public struct Texture
    {
        internal string Name;
        internal int Index;
        internal byte ReloadCheck;
        /// <summary>
        /// A GridID below 0 means no numbered cell, as ToString checks.
        /// </summary>
        internal int GridID;
        internal string GridAlias;

        internal int BufferIndex;

        public Texture(string _Name)
        {
            Index = -1;
            ReloadCheck = 0;
            GridID = -1;
            GridAlias = string.Empty;
            BufferIndex = 0;

            if (_Name == null)
            {
                LogFile.Write("[Texture] new texture was given null name");
                Name = string.Empty;
                return;
            }

            if (_Name == string.Empty)
            {
                Name = string.Empty;
                return;
            }

            // A name holding a directory separator is kept whole, so dots in a path are never
            // split off as a grid suffix.
            if (_Name.Contains(Path.DirectorySeparatorChar.ToString()))
            {
                Name = _Name;
                return;
            }

            // Exactly three dot-separated parts mark a grid cell: "tiles.png.3" gives Name
            // "tiles.png" and GridID 3, while "tiles.png.grass" gives GridAlias "grass". Any other
            // count keeps the full name.
            string[] Parts = _Name.Split('.');
            if (Parts.Length == 3)
            {
                Name = Parts[0] + "." + Parts[1];
                if (char.IsNumber(Parts[2][0]))
                    GridID = int.Parse(Parts[2]);
                else
                    GridAlias = Parts[2];
            }
            else
                Name = _Name;
        }

        public static implicit operator string(Texture _Texture)
        {
            return _Texture.ToString();
        }
        public static implicit operator Texture(string _Name)
        {
            return new Texture(_Name);
        }
        /// <summary>
        /// Compares Name alone, so "tiles.png.3" equals "tiles.png.grass".
        /// </summary>
        public static bool operator ==(Texture T1, Texture T2)
        {
            return (T1.Name == T2.Name);
        }
        public static bool operator !=(Texture T1, Texture T2)
        {
            return T1.Name != T2.Name;
        }
        public override bool Equals(object o)
        {
            if (o == null)
                return false;
            if (GetType() != o.GetType())
                return false;
            return ((Texture)o) == this;
        }
        public override int GetHashCode()
        {
            // The hash uses Name alone, as equality does.
            return Name == null ? 0 : Name.GetHashCode();
        }
        public override string ToString()
        {
            // An alias takes precedence over a numeric ID when the full name is rebuilt.
            if (GridAlias != string.Empty)
                return Name + "." + GridAlias;
            else if (GridID >= 0)
                return Name + "." + GridID;
            else
                return Name;
        }

        /// <summary>
        /// False for a null or empty name, which is what a null or empty constructor argument
        /// produces.
        /// </summary>
        public bool Valid
        {
            get
            {
                return Name != null && Name != string.Empty;
            }
        }
    }
}
