using System.IO;

namespace CyriRen
{
    /// <summary>
    /// A resource loaded into memory from a package or a file, tagged with the type code that
    /// tells how its data was packed.
    /// </summary>
    public struct Resource
    {
        /// <summary>
        /// The type code: 1 image, 2 grid texture, 3 sprite animation, 256 sound, 768 font,
        /// ResourceTypes.BAD for a resource that could not be loaded.
        /// </summary>
        public ushort Type { get; set; }
        /// <summary>
        /// The resource's bytes, or null when it could not be loaded.
        /// </summary>
        public MemoryStream Data { get; set; }

        /// <summary>
        /// Loads a resource by its "package.resource" name, or a file by its path.
        /// </summary>
        public Resource(string ResourceName)
            : this()
        {
            this = Package.GetResource(ResourceName);
        }

        public Resource(ushort _Type, MemoryStream _Data)
            : this()
        {
            Type = _Type;
            Data = _Data;
        }

        /// <summary>
        /// Releases the data stream.
        /// </summary>
        public void Close()
        {
            if (Data != null)
                Data.Close();
        }

        /// <summary>
        /// The type code that a file is imported as, from its extension: images are 1,
        /// grid texture descriptions (.p3grid) 2, sprite animation descriptions (.p3anim) 3,
        /// sounds (.wav) 256 and font descriptions (.p3font) 768. Anything else is 0.
        /// </summary>
        public static ushort FileType(string FileName)
        {
            switch (Path.GetExtension(FileName).ToLower())
            {
                case ".png":
                case ".bmp":
                case ".jpg":
                case ".jpeg":
                case ".gif":
                    return 1;
                case ".p3grid":
                    return 2;
                case ".p3anim":
                    return 3;
                case ".wav":
                    return 256;
                case ".p3font":
                    return 768;
                default:
                    return 0;
            }
        }
    }
}
