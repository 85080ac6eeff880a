namespace CyriRen.Tests
{
    using System;
    using System.IO;
    using System.Windows.Forms;
    using Xunit;

    /// <summary>
    /// The engine keeps its settings, packages and map files in the current directory and in
    /// static state, so each test runs in a fresh temporary directory, with the log opened, the
    /// settings read and the package list made there as the Universe does at startup, and the test classes that do
    /// this share the "Engine" collection so they never run at the same time.
    /// </summary>
    public abstract class EngineDir : IDisposable
    {
        protected readonly string Dir;
        private readonly string OldDir;

        protected EngineDir()
        {
            OldDir = Environment.CurrentDirectory;
            Dir = Path.Combine(Path.GetTempPath(), "CyriRenTests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            Environment.CurrentDirectory = Dir;
            LogFile.Init();
            SettingsFile.Init();
            Package.MakePackageList();
            EntityDB.AddEntitySource(typeof(Entity).Assembly.Location);
            EntityDB.AddEntitySource(typeof(EngineDir).Assembly.Location);
            // The game's classes too: the test process is not the game's exe.
            EntityDB.AddEntitySource(typeof(ShipSelect).Assembly.Location);
        }

        /// <summary>
        /// The settings file's name, "&lt;exe name&gt;.ini", as SettingsFile names it.
        /// </summary>
        protected static string IniName
        {
            get { return Path.GetFileNameWithoutExtension(Application.ExecutablePath) + ".ini"; }
        }

        /// <summary>
        /// Writes a file in the test directory and returns its full path.
        /// </summary>
        protected string Write(string Name, string Text)
        {
            string FullName = Path.Combine(Dir, Name);
            Directory.CreateDirectory(Path.GetDirectoryName(FullName));
            File.WriteAllText(FullName, Text);
            return FullName;
        }

        protected string Write(string Name, byte[] Bytes)
        {
            string FullName = Path.Combine(Dir, Name);
            Directory.CreateDirectory(Path.GetDirectoryName(FullName));
            File.WriteAllBytes(FullName, Bytes);
            return FullName;
        }

        protected static byte[] Bytes(Resource R)
        {
            return R.Data.ToArray();
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = OldDir;
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// An entity for the map and collision tests: a float and an int map property besides the
    /// engine's own, and a settable circle radius or shape.
    /// </summary>
    public class TestBody : Entity
    {
        [MapProperty]
        public float Health = 5;
        [MapProperty("Part Count")]
        public int Count = 0;

        public void SetRadius(double R) { CollisionRadius = R; }
        public void SetShape(Vector[] S) { CollisionMap = S; }
        public static Vector[] Square { get { return CollisionMapSquare; } }
    }

    public class TestOuter
    {
        public class NestedBody : Entity { }
    }
}
