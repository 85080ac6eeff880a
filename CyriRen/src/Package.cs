using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Security.Cryptography;

namespace CyriRen
{
    /// <summary>
    /// A static class used to open and save Graphics Packages.
    /// </summary>
    public static class Package
    {
        #region Variables

        /// <summary>
        /// Used to keep a listing of the names of packages and the full file path
        /// for those packages.
        /// </summary>
        static string[,] PackageList;
        #endregion Variables

        #region Package List Functions

        #region MakePackageList
        /// <summary>
        /// Builds the list of packages (such as Shaders, Textures, etc) into a easily
        /// accessable list.
        /// </summary>
        internal static void MakePackageList()
        {
            List<string> Folders = new List<string>();

            Property[] PackageLocations = SettingsFile.GetSettingList("Package Folders");
            foreach (Property P in PackageLocations)
            {
                Folders.Add((string)P.Value);
            }
            // The current directory is always searched last, after the configured folders.
            Folders.Add(".");

            List<string> FullNames = new List<string>();
            List<string> PackageNames = new List<string>();

            foreach (string Folder in Folders)
            {
                DirectoryInfo GraphicsFolder = new DirectoryInfo(Folder);
                if (!GraphicsFolder.Exists)
                {
                    LogFile.Write("Package Folder " + Folder + " specified in settings file does not exist.");
                    continue;
                }

                FileInfo[] GraphicsPackages = GraphicsFolder.GetFiles("*.p3pkg");
                for (int i = 0; i < GraphicsPackages.Length; i++)
                {
                    PackageNames.Add(Path.GetFileNameWithoutExtension(GraphicsPackages[i].FullName));
                    // Paths are built from the folder as configured, so a relative folder gives a
                    // relative path.
                    FullNames.Add(Folder + Path.DirectorySeparatorChar + GraphicsPackages[i].Name);
                }
            }

            // Row 0 holds package names and row 1 the matching paths, so the column count is
            // Length / 2 everywhere else in this class.
            PackageList = new string[2, PackageNames.Count];
            for (int i = 0; i < PackageNames.Count; i++)
            {
                PackageList[0, i] = PackageNames[i];
                PackageList[1, i] = FullNames[i];
            }
        }
        #endregion

        #region AddPackageToList
        /// <summary>
        /// Adds a specified package to the start of the package list.
        /// </summary>
        /// <param name="PathName">
        /// Full file name and path to the package to add to the list. If the package
        /// does not exist, no error is thrown.
        /// </param>
        public static void AddPackageToList(string PathName)
        {
            if (File.Exists(PathName))
            {
                string PackageName = Path.GetFileNameWithoutExtension(PathName);
                // Length counts both rows, so Length / 2 is the number of packages; e.g. 6 cells
                // means 3 packages and the new list holds 4.
                string[,] NewPackageList = new string[2, PackageList.Length / 2 + 1];
                NewPackageList[0, 0] = PackageName;
                NewPackageList[1, 0] = PathName;

                for (int i = 0; i < PackageList.Length / 2; i++ )
                {
                    NewPackageList[0, i + 1] = PackageList[0, i];
                    NewPackageList[1, i + 1] = PackageList[1, i];
                }
                PackageList = NewPackageList;
            }
        }

        /// <summary>
        /// Adds all packages from the package folder to the package list.
        /// </summary>
        /// <param name="PathName">The full name of the package folder.</param>
        public static void AddPackageFolderToList(string PathName)
        {
            if(!Directory.Exists(PathName))
                return;

            List<string> PackageNames = new List<string>();
            List<string> FullNames = new List<string>();
            
            DirectoryInfo PackageFolder = new DirectoryInfo(PathName);
            FileInfo[] PackageFiles = PackageFolder.GetFiles("*.p3pkg");

            for (int i = 0; i < PackageFiles.Length; i++)
            {
                PackageNames.Add(Path.GetFileNameWithoutExtension(PackageFiles[i].FullName));
                FullNames.Add(PathName + Path.DirectorySeparatorChar + PackageFiles[i].Name);
            }

            // Newly found packages go first, ahead of the existing ones, in the order the folder
            // listing returns them.
            string[,] TemporaryPackageList = new string[2, PackageList.Length / 2 + PackageFiles.Length];
            for (int i = 0; i < PackageFiles.Length; i++)
            {
                TemporaryPackageList[0, i] = PackageNames[i];
                TemporaryPackageList[1, i] = FullNames[i];
            }

            for (int i = 0; i < PackageList.Length / 2; i++)
            {
                TemporaryPackageList[0, i + PackageFiles.Length] = PackageList[0, i];
                TemporaryPackageList[1, i + PackageFiles.Length] = PackageList[1, i];
            }

            PackageList = TemporaryPackageList;
        }

        /// <summary>
        /// Removes a package from the list given a full path name to that file.
        /// </summary>
        /// <param name="PathName">
        /// Full path and name of the package to remove.
        /// </param>
        public static void RemovePackageFromList(string PathName)
        {
            int Index;
            int Remove = -1;
            for (Index = 0; Index < PackageList.Length / 2; Index++)
            {
                if (PackageList[1, Index] == PathName)
                {
                    Remove = Index;
                    break;
                }
            }

            if(Remove == -1)
                return;

            // Only the first column whose path matches exactly is removed.
            string[,] NewPackageList = new string[2, PackageList.Length / 2 - 1];
            Index = 0;
            for (int i = 0; i < PackageList.Length / 2; i++)
            {
                if (i != Remove)
                {
                    NewPackageList[0, Index] = PackageList[0, i];
                    NewPackageList[1, Index] = PackageList[1, i];
                    Index++;
                }
            }

            PackageList = NewPackageList;
        }

        /// <summary>
        /// Returns the list of the names of all loaded packages.
        /// </summary>
        /// <returns>The list of all loaded packages.</returns>
        public static string[] GetPackageNames()
        {
            string[] Result = new string[PackageList.Length / 2];
            for (int i = 0; i < Result.Length; i++)
            {
                Result[i] = PackageList[0, i];
            }
            return Result;
        }
        #endregion

        #endregion Package List Functions

        #region Resource List Functions

        #region Get resource
        /// <summary>
        /// Loads a resource from a specified Graphics Package.
        /// </summary>
        /// <param name="ResourceName">
        /// The resource name to retrieve. It must be specified in the format
        /// package.resource, with no spaces, and the value must first be
        /// located in the cache. If it is not first located in the Graphics
        /// Package cache, nothing is returned. You can also import a specific
        /// resource by specifying the full path and file name to that file (or by
        /// specifying a direct path to the file).
        /// </param>
        /// <returns>
        /// A Resource type containing a loaded stream with the resource data.
        /// </returns>
        public static Resource GetResource(string ResourceName)
        {
            // Any name holding a directory separator is treated as a plain file on disk rather
            // than a package.resource name.
            if (ResourceName.Contains(Path.DirectorySeparatorChar.ToString()))
                return FileImporter.Import(ResourceName);

            // A resource name with more or fewer than one dot is rejected, so neither part may
            // itself contain a dot.
            string[] Pack = ResourceName.Split('.');
            if (Pack.Length != 2)
            {
                LogFile.Write("[Package] Invalid Resource name: " + ResourceName + " - Resource names must be in the format 'package.resource'");
                return new Resource(ResourceTypes.BAD, null);
            }

            string CachedFile = string.Empty;
            // The first package of a given name in the list wins, as in GetResourceType.
            for (int i = 0; i < PackageList.Length / 2; i++)
            {
                if (PackageList[0, i] == Pack[0])
                {
                    CachedFile = PackageList[1, i];
                    break;
                }
            }

            if (CachedFile == string.Empty)
            {
                LogFile.Write("[Package] Package " + Pack[0] + " was not found for resource " + ResourceName);
                return new Resource(ResourceTypes.BAD, null);
            }

            PackageTableEntry[] FileEntries = GetSourceEntries(CachedFile);

            foreach (PackageTableEntry P in FileEntries)
            {
                if (P.Name == Pack[1])
                {
                    if (P.Type == ResourceTypes.BAD)
                    {
                        LogFile.Write("[Package] Resource " + ResourceName + " was marked as an invalid Resource.");
                        return new Resource() { Type = ResourceTypes.BAD, Data = null };
                    }
                    // The resource is copied byte by byte into memory so the package file can be
                    // closed before returning.
                    FileStream Source = new FileStream(CachedFile, FileMode.Open, FileAccess.Read);
                    MemoryStream Buffer = new MemoryStream();
                    Source.Seek(P.Position, SeekOrigin.Begin);
                    for (int i = 0; i < P.Length; i++)
                    {
                        Buffer.WriteByte((byte)Source.ReadByte());
                    }
                    Buffer.Seek(0, SeekOrigin.Begin);
                    Resource R = new Resource() { Data = Buffer, Type = P.Type };
                    Source.Close();
                    return R;
                }
            }

            LogFile.Write("[Package] Resource " + ResourceName + " was not found in Package " + CachedFile);
            return new Resource(ResourceTypes.BAD, null);
        }

        

        /// <summary>
        /// Retrieves the resource type of a specified resource in
        /// package.resource format.
        /// </summary>
        /// <param name="ResourceName">Resource name to retrieve type of.</param>
        /// <returns>The resource type, or 0 if it could not be found.</returns>
        public static ushort GetResourceType(string ResourceName)
        {
            if (ResourceName.Contains(Path.DirectorySeparatorChar.ToString()))
                return Resource.FileType(ResourceName);

            string[] Pack = ResourceName.Split('.');
            string CachedFile = string.Empty;
            for (int i = 0; i < PackageList.Length / 2; i++)
            {
                if (PackageList[0, i] == Pack[0])
                {
                    CachedFile = PackageList[1, i];
                    break;
                }
            }

            // An unknown package leaves CachedFile empty, which File.Exists reports as missing.
            if (!File.Exists(CachedFile))
            {
                LogFile.Write("File does not exist.");
                return 0;
            }
            FileStream Target = new FileStream(CachedFile, FileMode.Open, FileAccess.Read);
            BinaryReader AgasReader = new BinaryReader(Target);
            char[] PackageHeader = new char[] { 'P', 'i', 'T', 'r', 'i', '0', '1' };
            char[] SourceHeader = AgasReader.ReadChars(7);
            if (PackageHeader[0] != SourceHeader[0] ||
                PackageHeader[1] != SourceHeader[1] ||
                PackageHeader[2] != SourceHeader[2] ||
                PackageHeader[3] != SourceHeader[3] ||
                PackageHeader[4] != SourceHeader[4] ||
                PackageHeader[5] != SourceHeader[5] ||
                PackageHeader[6] != SourceHeader[6])
            {
                AgasReader.Close();
                LogFile.Write("File is not a Package.");
                return 0;
            }

            int Count = AgasReader.ReadInt32();
            // The table offset sits right after the 7-char magic and the int32 count.
            Target.Seek(AgasReader.ReadInt64(), SeekOrigin.Begin);
            for (int i = 0; i < Count; i++)
            {
                ushort T = AgasReader.ReadUInt16();
                // Length and position are skipped; only the type and name are needed here.
                AgasReader.ReadInt64();
                AgasReader.ReadInt64();
                string N = AgasReader.ReadString();
                if (N == Pack[1])
                {
                    AgasReader.Close();
                    return T;
                }

            }

            LogFile.Write("Did not find Resource in Package");
            AgasReader.Close();
            return 0;
        }
        #endregion Get resource

        #region Get list of Resources
        /// <summary>
        /// Retrieves a list of the names and types of resources contained
        /// within a specified package.
        /// </summary>
        /// <param name="PackageName">
        /// The package name to retrieve the Resource names from.
        /// </param>
        /// <returns>
        /// The function returns a list representing the name of a package.
        /// It does not include the type name (use GetResourceType to find this).
        /// </returns>
        public static string[] GetResourceList(string PackageName)
        {
            if (!PackageName.Contains(Path.DirectorySeparatorChar.ToString()))
            {
                for (int i = 0; i < PackageList.Length / 2; i++)
                {
                    if (PackageList[0, i] == PackageName)
                    {
                        PackageName = PackageList[1, i];
                        break;
                    }
                }
            }
            if (!File.Exists(PackageName))
            {
                Console.WriteLine("[Package] Getting Resource list: Specified file does not exist.");
                return new string[0];
            }
            FileStream Target = new FileStream(PackageName, FileMode.Open, FileAccess.Read);
            BinaryReader AgasReader = new BinaryReader(Target);
            char[] PackageHeader = new char[] { 'P', 'i', 'T', 'r', 'i', '0', '1' };
            char[] SourceHeader = AgasReader.ReadChars(7);
            if (PackageHeader[0] != SourceHeader[0] ||
                PackageHeader[1] != SourceHeader[1] ||
                PackageHeader[2] != SourceHeader[2] ||
                PackageHeader[3] != SourceHeader[3] ||
                PackageHeader[4] != SourceHeader[4] ||
                PackageHeader[5] != SourceHeader[5] || 
                PackageHeader[6] != SourceHeader[6])
            {
                Target.Close();
                AgasReader.Close();
                Console.WriteLine("[Package] Getting Resource list: Specified file is not a valid Package.");
                return new string[0];
            }

            int Count = AgasReader.ReadInt32();
            Target.Seek(AgasReader.ReadInt64(), SeekOrigin.Begin);
            string[] Results = new string[Count];
            for (int i = 0; i < Count; i++)
            {
                AgasReader.ReadUInt16();
                AgasReader.ReadInt64();
                AgasReader.ReadInt64();
                // Names are returned as package.resource, using the package file name without
                // extension.
                Results[i] = Path.GetFileNameWithoutExtension(PackageName) + "." + AgasReader.ReadString();
            }
            Target.Close();
            AgasReader.Close();

            return Results;
        }

        #endregion Get list of Resources

        #region Save Resource List
        /// <summary>
        /// Takes a list of previously retrieved resources (using their resource types)
        /// and then saves them into the specified file.
        /// </summary>
        /// <param name="PackageName">
        /// The Package name to be saved - MUST be a full file name (no paths).
        /// </param>
        /// <param name="Names">
        /// A list of names for the resource data. They may NOT contain spaces.
        /// </param>
        /// <param name="Sources">
        /// A list of resource names to load data from. They must be in
        /// package.resource format. Additionally, you may specify a full directory
        /// name, and it will load the data from that file (Such as
        /// c:\texture.jpg).
        /// </param>
        /// <returns>
        /// Returns false if the file failed to be saved.
        /// </returns>
        public static bool Save(string PackageName, string[] Names, string[] Sources)
        {
            if (Names.Length != Sources.Length)
            {
                LogFile.Write("[Package] Saving new package: Name and Source list were not the same size.");
                return false;
            }

            FileStream Output;
            BinaryWriter Stream;
            PackageTableEntry[] Entries = new PackageTableEntry[Sources.Length];
            try
            {
                // The file is built under a fixed temporary name in the working directory and only
                // moved over the target once complete, so an existing package is untouched if
                // building stops part way.
                Output = new FileStream("FILE_PACKAGER_TEMP.p3pkg", FileMode.Create);
                Stream = new BinaryWriter(Output);
            }
            catch
            {
                LogFile.Write("[Package] Saving new package: Failed to create temporary package file.");
                return false;
            }

            // A placeholder header of the same size as the real one (7 chars, an int32-sized slot
            // and a long) reserves the 19 header bytes; it is overwritten last, so an unfinished
            // file never carries the valid magic.
            Stream.Write(new char[] { 'E', 'R', 'R', 'O', 'R', '!', '!' });
            Stream.Write(-1L);
            Stream.Write(-1L);

            for (int i = 0; i < Sources.Length; i++)
            {
                Resource R = GetResource(Sources[i]);
                if (R.Type == ResourceTypes.BAD)
                {
                    LogFile.Write("[Package] Saving new package: Resource " + Sources[i] + "failed to load properly.");
                    // A failed source still gets a table entry, flagged by type BAD and a "[BAD]"
                    // name prefix, with zero length and position, so entry indexes keep matching
                    // the Names array.
                    Entries[i].Name = "[BAD]" + Names[i];
                    Entries[i].Type = ResourceTypes.BAD;
                    continue;
                }
                Entries[i].Name = Names[i];
                Entries[i].Type = R.Type;
                Entries[i].Position = Output.Position;
                Entries[i].Length = R.Data.Length;
                R.Data.WriteTo(Output);
                R.Close();
            }

            long TablePosition = Output.Position;

            // Each table entry is type (ushort), length (long), position (long), then a
            // length-prefixed name; the readers below read fields in exactly this order.
            foreach (PackageTableEntry P in Entries)
            {
                Stream.Write(P.Type);
                Stream.Write(P.Length);
                Stream.Write(P.Position);
                Stream.Write(P.Name);
            }

            // The real header is written only after the table position and entry count are known;
            // readers rely on it to find the table at TablePosition.
            Output.Seek(0, SeekOrigin.Begin);
            Stream.Write(new char[] { 'P', 'i', 'T', 'r', 'i', '0', '1' });
            Stream.Write(Entries.Length);
            Stream.Write(TablePosition);
            Output.Close();
            Stream.Close();

            // The old package is deleted first because File.Move will not overwrite an existing
            // file.
            if (File.Exists(PackageName))
                File.Delete(PackageName);
            File.Move("FILE_PACKAGER_TEMP.p3pkg", PackageName);

            return true;
        }

        /// <summary>
        /// Opens a package, replaces a specified Resource, and retains any other Resource
        /// within. If the package does not exist, it is created.
        /// </summary>
        /// <param name="PackageName">
        /// Full file name and path to the package to save.
        /// </param>
        /// <param name="ResourceName">
        /// Full name of the resource to save.
        /// </param>
        /// <param name="ResourceData">
        /// Resource data to save.
        /// </param>
        /// <returns>
        /// True if the operation completed successfully, otherwise
        /// false if an error occured.
        /// </returns>
        public static bool SaveResource(string PackageName, string ResourceName, Resource ResourceData)
        {
            // A missing package is created holding just this one resource, so its count is written
            // as 1.
            if (!File.Exists(PackageName))
            {
                PackageTableEntry Entry;
                FileStream Output;
                BinaryWriter Stream;
                try
                {
                    Output = new FileStream("FILE_PACKAGER_TEMP.p3pkg", FileMode.Create);
                    Stream = new BinaryWriter(Output);
                }
                catch
                {
                    LogFile.Write("[Package] Saving new package: Failed to create temporary package file.");
                    return false;
                }
                Stream.Write(new char[] { 'E', 'R', 'R', 'O', 'R', '!', '!' });
                Stream.Write(-1L);
                Stream.Write(-1L);

                Resource R = ResourceData;
                Entry.Name = ResourceName;
                Entry.Type = R.Type;
                Entry.Position = Output.Position;
                Entry.Length = R.Data.Length;
                R.Data.WriteTo(Output);
                R.Close();

                long TablePosition = Output.Position;

                Stream.Write(Entry.Type);
                Stream.Write(Entry.Length);
                Stream.Write(Entry.Position);
                Stream.Write(Entry.Name);

                Output.Seek(0, SeekOrigin.Begin);
                Stream.Write(new char[] { 'P', 'i', 'T', 'r', 'i', '0', '1' });
                Stream.Write(1);
                Stream.Write(TablePosition);
                Output.Close();
                Stream.Close();

                File.Move("FILE_PACKAGER_TEMP.p3pkg", PackageName);
                return true;
            }
            else
            {
                PackageTableEntry[] Entries = GetSourceEntries(PackageName);
                FileStream Output;
                BinaryWriter Stream;
                try
                {
                    Output = new FileStream("FILE_PACKAGER_TEMP.p3pkg", FileMode.Create);
                    Stream = new BinaryWriter(Output);
                }
                catch
                {
                    LogFile.Write("[Package] Saving new package: Failed to create temporary package file.");
                    return false;
                }
                Stream.Write(new char[] { 'E', 'R', 'R', 'O', 'R', '!', '!' });
                Stream.Write(-1L);
                Stream.Write(-1L);
                bool FoundEntry = false;
                FileStream Source = new FileStream(PackageName, FileMode.Open, FileAccess.Read);
                for (int i = 0; i < Entries.Length; i++)
                {
                    // The matching entry's data is replaced in place, keeping its slot and order
                    // in the table.
                    if (Entries[i].Name == ResourceName)
                    {
                        FoundEntry = true;
                        Entries[i].Type = ResourceData.Type;
                        Entries[i].Position = Output.Position;
                        Entries[i].Length = ResourceData.Data.Length;
                        ResourceData.Data.WriteTo(Output);
                        ResourceData.Close();
                        continue;
                    }
                    // A BAD entry has no data to copy; it is kept as it was.
                    if (Entries[i].Type == ResourceTypes.BAD)
                        continue;
                    // Every other resource is copied from the existing package file itself, so it
                    // need not be reachable through the package list.
                    byte[] Data = new byte[Entries[i].Length];
                    Source.Seek(Entries[i].Position, SeekOrigin.Begin);
                    Source.Read(Data, 0, Data.Length);
                    Entries[i].Position = Output.Position;
                    Output.Write(Data, 0, Data.Length);
                }
                Source.Close();

                PackageTableEntry NewEntry = new PackageTableEntry();
                // A resource not already present is appended after all existing data and written
                // as the last table entry.
                if (!FoundEntry)
                {
                    NewEntry.Type = ResourceData.Type;
                    NewEntry.Position = Output.Position;
                    NewEntry.Length = ResourceData.Data.Length;
                    NewEntry.Name = ResourceName;
                    ResourceData.Data.WriteTo(Output);
                }

                long TablePosition = Output.Position;

                foreach (PackageTableEntry P in Entries)
                {
                    Stream.Write(P.Type);
                    Stream.Write(P.Length);
                    Stream.Write(P.Position);
                    Stream.Write(P.Name);
                }

                if (!FoundEntry)
                {
                    Stream.Write(NewEntry.Type);
                    Stream.Write(NewEntry.Length);
                    Stream.Write(NewEntry.Position);
                    Stream.Write(NewEntry.Name);
                }

                Output.Seek(0, SeekOrigin.Begin);
                Stream.Write(new char[] { 'P', 'i', 'T', 'r', 'i', '0', '1' });
                // The count must match the number of table entries written, including the appended
                // one.
                if (!FoundEntry)
                    Stream.Write(Entries.Length + 1);
                else
                    Stream.Write(Entries.Length);
                Stream.Write(TablePosition);
                Output.Close();
                Stream.Close();

                if (File.Exists(PackageName))
                    File.Delete(PackageName);
                File.Move("FILE_PACKAGER_TEMP.p3pkg", PackageName);

                return true;
            }
        }

        /// <summary>
        /// Gathers a list of resource entries from a file.
        /// </summary>
        /// <param name="TargetFile">The source file to parse.</param>
        /// <returns>An array of reource entries.</returns>
        private static PackageTableEntry[] GetSourceEntries(string TargetFile)
        {
            if (!File.Exists(TargetFile))
            {
                Console.WriteLine("File does not exist.");
                return new PackageTableEntry[0];
            }
            FileStream Target = new FileStream(TargetFile, FileMode.Open, FileAccess.Read);
            BinaryReader AgasReader = new BinaryReader(Target);
            char[] PackageHeader = new char[] { 'P', 'i', 'T', 'r', 'i', '0', '1' };
            char[] SourceHeader = AgasReader.ReadChars(7);
            if (PackageHeader[0] != SourceHeader[0] ||
                PackageHeader[1] != SourceHeader[1] ||
                PackageHeader[2] != SourceHeader[2] ||
                PackageHeader[3] != SourceHeader[3] ||
                PackageHeader[4] != SourceHeader[4] ||
                PackageHeader[5] != SourceHeader[5] || 
                PackageHeader[6] != SourceHeader[6])
            {
                Target.Close();
                AgasReader.Close();
                Console.WriteLine("File is not a Package.");
                return new PackageTableEntry[0];
            }
            // The header gives the entry count first, then the table offset.
            PackageTableEntry[] Results = new PackageTableEntry[AgasReader.ReadInt32()];
            long UpcomingPosition = AgasReader.ReadInt64();
            Target.Seek(UpcomingPosition, SeekOrigin.Begin);

            for (int i = 0; i < Results.Length; i++)
            {
                Results[i] = new PackageTableEntry()
                {
                    Type = AgasReader.ReadUInt16(),
                    Length = AgasReader.ReadInt64(),
                    Position = AgasReader.ReadInt64(),
                    Name = AgasReader.ReadString()
                };
            }
            Target.Close();
            AgasReader.Close();
            return Results;
        }
        #endregion GetResource

        #region DumpResourceBytes
        /// <summary>
        /// Dumps the bytes contained in a resource to a C# format for source source control usage.
        /// </summary>
        /// <param name="Resource">Graphics resource to get bytes from.</param>
        internal static void DumpResourceBytes(Resource Resource, string DumpFile)
        {
            FileStream F = new FileStream(DumpFile, FileMode.Create);
            StreamWriter S = new StreamWriter(F);
            int Pos = 0;
            S.WriteLine("Total byte count: " + Resource.Data.Length);
            S.WriteLine("");
            S.WriteLine("#region Raw byte array contained within.");
            S.WriteLine("new byte[" + Resource.Data.Length + "] {");
            for (int i = 0; i < Resource.Data.Length; i++)
            {
                S.Write(Resource.Data.ReadByte().ToString());
                S.Write(',');
                Pos++;

                // A line break is written after every 128 values.
                if (Pos == (0x20 * 4))
                {
                    S.Write('\n');
                    Pos = 0;
                }
            }
            S.WriteLine('}');
            S.WriteLine("#endregion");
            S.Close();
        }
        #endregion

        #endregion

        /// <summary>
        /// An entry in the resource table of a package.
        /// </summary>
        private struct PackageTableEntry
        {
            /// <summary>
            /// Type BAD marks an entry whose data was not written.
            /// </summary>
            public ushort Type;
            public long Length;
            /// <summary>
            /// Byte offset of the data from the start of the package file.
            /// </summary>
            public long Position;
            public string Name;
        }
    }
}
