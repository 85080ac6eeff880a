/*
 * Reads grid texture resources, whose data holds an optional header, a grid size in columns and
 * rows, one alias string per cell, and then image bytes. Load checks the resource type and header,
 * falls back to LoadOld for data without the header, reads the size and aliases, and replaces the
 * resource's data with a new stream holding only the trailing bytes, retyped as a PNG. GetGridSize
 * and GetAliases open the named resource themselves and read only the header fields they need.
 * Failures are written to the log file and produce zero sizes or empty arrays.
 */
namespace CyriRen
{
    using System.IO;

    /// <summary>
    /// This contains functions that facilitate loading grid textures.
    /// </summary>
    public static class GridTexture
    {
        /// <summary>
        /// Resource type codes compared against Resource.Type; loading turns a grid texture (2)
        /// into a PNG (1), and LoadOld marks unreadable data as missing (65535).
        /// </summary>
        private const int ResourceTypePng = 1;
        private const int ResourceTypeGridTexture = 2;
        private const int ResourceTypeMissing = 65535;

        /// <summary>
        /// This function takes a grid texture resource and outputs key data, Comlumns, Rows,
        /// Texture Aliases, on how to use the grid texture. If Resource given not a grid
        /// texture then will output zeroes and not alter the resource.
        /// </summary>
        public static void Load(ref Resource Resource, out byte Columns, out byte Rows, out string[] Aliases)
        {
            // The outputs start at zero and empty so that every early return below leaves them
            // defined, as out parameters require.
            Columns = 0;
            Rows = 0;
            Aliases = new string[0];

            // Any other resource type returns here with the resource untouched.
            if (Resource.Type != ResourceTypeGridTexture)
            {
                LogFile.Write("[GridTexture] loading: was given a Resource that was not a Grid Texture");
                return;
            }

            BinaryReader R = new BinaryReader(Resource.Data);

            try
            {
                // Read Header
                char[] Head = R.ReadChars(2);
                // Headered data begins with two chars and then a UInt16 of 2; any mismatch is
                // treated as the older headerless layout.
                if (Head[0] != 960 || Head[1] != '3' || R.ReadUInt16() != 2)
                {
                    // Load via old format prior to 3.1
                    Resource.Data.Seek(0, SeekOrigin.Begin);
                    LoadOld(ref Resource, out Columns, out Rows, out Aliases);
                    R.Close();
                    return;
                }

                // Check version number?
                 if (R.ReadByte() != 1)
                {
                    // A version byte other than 1 returns with zero outputs, leaving the
                    // resource's type and data as they were apart from the stream position.
                    LogFile.Write("[GridTexture] loading: improper format of Resource data. Bad version number");
                    R.Close();
                    return;
                }

                // Read Grid Size
                Columns = R.ReadByte();
                Rows = R.ReadByte();

                // Read Texture Aliases
                Aliases = new string[Columns * Rows];
                // One alias per cell, read as length-prefixed strings in order; for example, a 4
                // by 2 grid reads 8 aliases into indexes 0 to 7, and a grid with zero columns or
                // rows reads none.
                for (int X = 0; X < (Columns * Rows); X++)
                    Aliases[X] = R.ReadString();

                // Deconstruct Data
                MemoryStream Output = new MemoryStream();
                // Copies every byte left after the aliases, one at a time, into a new stream;
                // these trailing bytes are the image passed on as a PNG.
                for (long X = Resource.Data.Position; X < Resource.Data.Length; X++)
                    Output.WriteByte(R.ReadByte());

                // Output Texture Data
                Output.Seek(0, SeekOrigin.Begin);
                // The new stream is rewound before it replaces Resource.Data, so the caller reads
                // the image from its start; because Resource is passed by ref, the caller sees
                // both the new data and the new type.
                Resource.Data = Output;
                Resource.Type = ResourceTypePng;
            }
            catch (System.Exception E)
            {
                LogFile.Write("[Grid Texture] Error attempting to load: " + E.Message);
                // A read failure, such as data ending early, resets the outputs to zero and empty,
                // but the resource keeps its grid texture type.
                Columns = 0;
                Rows = 0;
                Aliases = new string[0];
                return;
            }
            R.Close();
        }

        /// <summary>
        /// Reads the headerless layout from the stream's current position: a column byte, a row
        /// byte, the aliases, then the image bytes. Unlike Load, a wrong type or a read failure
        /// sets the resource type to missing.
        /// </summary>
        private static void LoadOld(ref Resource R, out byte Columns, out byte Rows, out string[] Aliases)
        {
            if (R.Type != ResourceTypeGridTexture)
            {
                Columns = 0;
                Rows = 0;
                Aliases = new string[0];
                R.Type = ResourceTypeMissing;
                return;
            }

            BinaryReader B = new BinaryReader(R.Data);
            try
            {
                Columns = B.ReadByte();
                Rows = B.ReadByte();
                Aliases = new string[Columns * Rows];
                for (int N = 0; N < Columns * Rows; N++)
                    Aliases[N] = B.ReadString();

                MemoryStream Output = new MemoryStream();
                while (R.Data.Position < R.Data.Length)
                    Output.WriteByte(B.ReadByte());
                Output.Seek(0, SeekOrigin.Begin);
                R.Data = Output;
                R.Type = ResourceTypePng;
            }
            catch (System.Exception E)
            {
                LogFile.Write("[Grid Texture] Error attempting to load: " + E.Message);
                Columns = 0;
                Rows = 0;
                Aliases = new string[0];
                R.Type = ResourceTypeMissing;
                return;
            }
            B.Close();
        }

        /// <summary>
        /// This function takes a name of a resource and outputs key data on the
        /// grid texture, if the resource is not a grid texture then outputs zeroes.
        /// </summary>
        public static void GetGridSize(string ResourceName, out int Columns, out int Rows)
        {
            // Opens the named resource itself and closes it at the end, so only the two sizes are
            // passed back to the caller.
            Resource R = new Resource(ResourceName);
            if (R.Type != ResourceTypeGridTexture)
            {
                LogFile.Write("[GridTexture] Getting grid size: was given a Resource that was not a Grid Texture");
                Columns = 0;
                Rows = 0;
                return;
            }

            BinaryReader B = new BinaryReader(R.Data);
            try
            {
                char[] Head = B.ReadChars(2);
                // Only the headered layout is read here; data in the older layout is reported as a
                // bad format with zero sizes.
                if (Head[0] != 960 || Head[1] != '3' || B.ReadUInt16() != 2)
                {
                    R.Data.Seek(0, SeekOrigin.Begin);
                    B.Close();
                    LogFile.Write("[GridTexture] Getting grid size: bad format of Grid Texture data.");
                    Columns = 0;
                    Rows = 0;
                    return;
                }

                // Skip the version byte without checking it; the column and row bytes follow it.
                B.ReadByte();
                Columns = B.ReadByte();
                Rows = B.ReadByte();
            }
            catch (System.Exception E)
            {
                LogFile.Write("[GridTexture] Error getting grid size: " + E.Message);
                Columns = 0;
                Rows = 0;
            }
            R.Close();
            B.Close();
        }

        /// <summary>
        /// This function returns the sub-texture aliases of a texture resource.
        /// The resource given should be a grid texture. If it is not a grid texture
        /// will output an empty array.
        /// </summary>
        public static string[] GetAliases(string ResourceName)
        {
            // Reads the same fields as Load but leaves the image bytes unread; any read failure
            // yields an empty array.
            string[] Output = new string[0];
            Resource R = new Resource(ResourceName);
            if (R.Type != ResourceTypeGridTexture)
            {
                LogFile.Write("[GridTexture] Getting grid aliases: was given a resource that was not a Grid Texture");
                return new string[0];
            }

            BinaryReader B = new BinaryReader(R.Data);
            try
            {
                char[] Head = B.ReadChars(2);
                if (Head[0] != 960 || Head[1] != '3' || B.ReadUInt16() != 2)
                {
                    LogFile.Write("[GridTexture] Getting aliases: bad format of Grid Texture data.");
                    R.Data.Seek(0, SeekOrigin.Begin);
                    B.Close();
                    return new string[0];
                }

                B.ReadByte();
                int Cols = B.ReadByte();
                int Rows = B.ReadByte();
                Output = new string[Cols * Rows];
                for (int X = 0; X < (Cols * Rows); X++)
                    Output[X] = B.ReadString();
            }
            catch (System.Exception E)
            {
                LogFile.Write("[GridTexture] Error getting grid aliases: " + E.Message);
                Output = new string[0];
            }

            R.Close();
            B.Close();
            return Output;
        }
    }
}
