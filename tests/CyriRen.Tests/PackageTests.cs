/*
 * Checks how Package writes .p3pkg files, finds them and reads their resources back. Each test
 * first saves packages with Save or SaveResource. It then lists them with MakePackageList,
 * AddPackageToList or AddPackageFolderToList, because GetResource and GetResourceList only reach
 * packages that are in the list. Resource names take the form package.resource, where the package
 * part is the package file's name without its extension.
 */
namespace CyriRen.Tests
{
    using System.IO;
    using System.Linq;
    using Xunit;

    [Collection("Engine")]
    public class PackageTests : EngineDir
    {
        /// <summary>
        /// Arbitrary contents; the tests only check that the same bytes come back.
        /// </summary>
        static readonly byte[] Hull = { 1, 2, 3, 4, 5 };
        static readonly byte[] Boom = { 82, 73, 70, 70, 9 };

        /// <summary>
        /// Saves "pics.p3pkg" in the test directory from two files, and lists it as the Universe
        /// does at startup.
        /// </summary>
        void SavePics()
        {
            string HullFile = Write("hull.png", Hull);
            string BoomFile = Write("boom.wav", Boom);
            // Save pairs the names with the sources by position, so "hull" is read from HullFile
            // and "boom" from BoomFile.
            Assert.True(Package.Save("pics.p3pkg", new[] { "hull", "boom" }, new[] { HullFile, BoomFile }));
            Package.MakePackageList();
        }

        [Fact]
        public void SavedPackageReadsBackByName()
        {
            SavePics();

            Resource R = Package.GetResource("pics.hull");
            // The .png source is expected to come back as type 1 and the .wav source as type 256,
            // and each keeps its bytes unchanged.
            Assert.Equal(1, R.Type);
            Assert.Equal(Hull, Bytes(R));
            R = Package.GetResource("pics.boom");
            Assert.Equal(256, R.Type);
            Assert.Equal(Boom, Bytes(R));
        }

        [Fact]
        public void SaveTakesResourcesOfOtherPackagesByName()
        {
            SavePics();

            // The source here is a resource name rather than a file, and the copy keeps both the
            // type and the bytes of pics.boom.
            Assert.True(Package.Save("copy.p3pkg", new[] { "sound" }, new[] { "pics.boom" }));
            Package.MakePackageList();

            Resource R = Package.GetResource("copy.sound");
            Assert.Equal(256, R.Type);
            Assert.Equal(Boom, Bytes(R));
        }

        [Fact]
        public void ResourceListAndTypesComeFromThePackage()
        {
            SavePics();

            Assert.Equal(new[] { "pics.hull", "pics.boom" }, Package.GetResourceList("pics"));
            // The list can be asked for by package name or by the package file's full path, and it
            // keeps the order of Save.
            Assert.Equal(new[] { "pics.hull", "pics.boom" }, Package.GetResourceList(Path.Combine(Dir, "pics.p3pkg")));
            Assert.Equal(256, Package.GetResourceType("pics.boom"));
            // An unknown resource name gives type 0 rather than failing.
            Assert.Equal(0, Package.GetResourceType("pics.nothing"));
        }

        [Fact]
        public void SaveResourceReplacesOneAndAddsAnother()
        {
            SavePics();
            byte[] NewHull = { 9, 9 };
            byte[] Smoke = { 7 };

            Assert.True(Package.SaveResource("pics.p3pkg", "hull", new Resource(1, new MemoryStream(NewHull))));
            Assert.True(Package.SaveResource("pics.p3pkg", "smoke", new Resource(1, new MemoryStream(Smoke))));

            // Replacing hull keeps its place in the list, and a new name such as smoke is added at
            // the end.
            Assert.Equal(new[] { "pics.hull", "pics.boom", "pics.smoke" }, Package.GetResourceList("pics"));
            Assert.Equal(NewHull, Bytes(Package.GetResource("pics.hull")));
            Assert.Equal(Boom, Bytes(Package.GetResource("pics.boom")));
            Assert.Equal(Smoke, Bytes(Package.GetResource("pics.smoke")));
        }

        [Fact]
        public void SaveResourceCreatesAMissingPackage()
        {
            // SaveResource on a file that does not exist writes a new package. It still needs
            // MakePackageList before "new.hull" can be found.
            Assert.True(Package.SaveResource("new.p3pkg", "hull", new Resource(1, new MemoryStream(Hull))));
            Package.MakePackageList();

            Assert.Equal(Hull, Bytes(Package.GetResource("new.hull")));
        }

        /// <summary>
        /// A source that fails to load leaves a BAD entry in the package; replacing another
        /// resource of that package must carry the BAD entry over rather than read its data, and
        /// copy the others from the package file, which need not be in the package list.
        /// </summary>
        [Fact]
        public void SaveResourceKeepsABadEntryAndTheOthers()
        {
            string HullFile = Write("hull.png", Hull);
            string BoomFile = Write("boom.wav", Boom);
            string Spare = Path.Combine(Dir, "spare", "pics.p3pkg");
            Directory.CreateDirectory(Path.GetDirectoryName(Spare));
            // lost.png is never written, so that source fails to load and leaves the BAD entry
            // between the two good ones.
            Assert.True(Package.Save(Spare, new[] { "hull", "lost", "boom" }, new[] { HullFile, Path.Combine(Dir, "lost.png"), BoomFile }));

            Assert.True(Package.SaveResource(Spare, "hull", new Resource(1, new MemoryStream(Boom))));

            Package.AddPackageToList(Spare);
            Assert.Equal(Boom, Bytes(Package.GetResource("pics.hull")));
            Assert.Equal(Boom, Bytes(Package.GetResource("pics.boom")));
            Assert.Equal(ResourceTypes.BAD, Package.GetResource("pics.lost").Type);
            // The BAD entry keeps its place and shows in the list with a "[BAD]" prefix.
            Assert.Equal(new[] { "pics.hull", "pics.[BAD]lost", "pics.boom" }, Package.GetResourceList("pics"));
        }

        [Fact]
        public void PackageListGrowsAndShrinks()
        {
            // The files are empty; listing them by name does not read their contents.
            string One = Write("more/one.p3pkg", new byte[0]);
            Write("more/two.p3pkg", new byte[0]);
            string Three = Write("other/three.p3pkg", new byte[0]);

            Package.AddPackageToList(Three);
            // A path with no file behind it is skipped, so only "three" is listed.
            Package.AddPackageToList(Path.Combine(Dir, "other", "missing.p3pkg"));
            Assert.Equal(new[] { "three" }, Package.GetPackageNames());

            Package.AddPackageFolderToList(Path.Combine(Dir, "more"));
            Assert.Equal(new[] { "one", "three", "two" }, Package.GetPackageNames().OrderBy(N => N));
            // The folder's packages are expected ahead of "three", which was added first.
            Assert.Equal("three", Package.GetPackageNames().Last());

            Package.RemovePackageFromList(Three);
            // Removing a package that was never listed changes nothing.
            Package.RemovePackageFromList(Path.Combine(Dir, "unknown.p3pkg"));
            Assert.Equal(new[] { "one", "two" }, Package.GetPackageNames().OrderBy(N => N));
        }

        [Fact]
        public void PackageFoldersNamedInTheSettingsAreSearched()
        {
            string HullFile = Write("hull.png", Hull);
            Directory.CreateDirectory(Path.Combine(Dir, "art"));
            Assert.True(Package.Save(Path.Combine("art", "ships.p3pkg"), new[] { "hull" }, new[] { HullFile }));
            // Settings are read from IniName, and Init must run again before MakePackageList can
            // see the new [Package Folders] group. The folder is given relative to the test
            // directory.
            Write(IniName, "[Package Folders]\nFolder\tart\n");
            SettingsFile.Init();

            Package.MakePackageList();

            Assert.Equal(Hull, Bytes(Package.GetResource("ships.hull")));
        }
    }
}
