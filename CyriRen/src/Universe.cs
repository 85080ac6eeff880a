namespace CyriRen
{
    using SlimDX.Windows;
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Windows.Forms;

    /// <summary>
    /// A Universe class is an interface between the CyriRen engine 
    /// and a program using it. a Universe contains a world and camera,
    /// and can have custom asthetics.
    /// </summary>
    public abstract partial class Universe : CyriRenObject
    {
        // Critical Components of a Universe
        private GraphicsSystem GFX;
        /// <summary>
        /// IN is created before GFX because the graphics system takes the input system in its
        /// constructor.
        /// </summary>
        private InputSystem IN;
        private SoundSystem SOUND;
        /// <summary>
        /// A reference to the world that is in-use in this universe
        /// </summary>
        public World World;
        /// <summary>
        /// A reference to the camera instance that is in-use in this universe
        /// </summary>
        public Camera Cam;
        /// <summary>
        /// A reference to the GUI canvas that is in-use in this universe
        /// </summary>
        public GUICanvas GUI;

        /// <summary>
        /// The command line arguments that the program was started with.
        /// </summary>
        protected string[] StartupCommands;

        private bool Quit;

        /// <summary>
        /// The current location of the cursor, retrieved from input system.
        /// </summary>
        public Vector CursorLocation { get { return IN.CursorLocation; } }
        /// <summary>
        /// The current resolution of the CyriRen window.
        /// </summary>
        public Size Resolution { get { return GFX.Resolution; } }

        /// <summary>
        /// Debug timers are a list of values in Ticks that describe the time it took
        /// for a degree of calculation. The numbers have fixed definitions that can be
        /// seen in the remarks.
        /// </summary>
        /// <remarks>
        /// Indexed as such:
        /// 0 = Input system
        /// 1 = World
        /// 2 = Camera
        /// 3 = GUI
        /// 4 = Graphics rendering
        /// </remarks>
        public long[] DebugTimers = new long[16];

        private System.Diagnostics.Stopwatch Clock = new System.Diagnostics.Stopwatch();
        /// <summary>
        /// Ticks per second, used to turn Stopwatch ticks into seconds for DT.
        /// </summary>
        private double ClockRate = System.Diagnostics.Stopwatch.Frequency;

        /// <summary>
        /// Constructs a CyriRen Universe from a command line argument array.
        /// The string array given will be treated as the program's command-line
        /// arugments. If an empty array (zero length) will ignore it. The array
        /// must not be null.
        /// </summary>
        public Universe(string[] args)
        {
            // Turn on logging until we have process all args because
            // we are completely ignorant to the system's state.
            LogFile.Init();

            // A default settings file is written only when none exists, before Init reads it, so
            // the first run has key map and resolution entries.
            if (!SettingsFile.Exists())
                SettingsFile.NewDefault(DefaultSettingsFile());
            SettingsFile.Init();
            Package.MakePackageList();
            // Entity types are looked up both in the engine library and in the host executable, so
            // host subclasses are found.
            EntityDB.AddEntitySource(Application.StartupPath + Path.DirectorySeparatorChar + "CyriRen.dll");
            EntityDB.AddEntitySource(Application.ExecutablePath);

            IN = new InputSystem(this);
            GFX = new GraphicsSystem(this, IN);
            SOUND = new SoundSystem(this);

            World = new World(this);
            GUI = new GUICanvas(this);
            Cam = new Camera();

            // Fonts load after GFX exists, because the graphics device is needed to build them.
            GFX.LoadEmbeddedFont();
            Font.LoadEmbeddedFont();

            StartupCommands = args;
            // Deploy runs after every subsystem exists, so host setup can use World, GUI, Cam and
            // sound. If it sets Quit, the pump never starts.
            Deploy();

            // The clock starts after Deploy, so the first DT does not include setup time.
            Clock.Start();

            // If Deploy did not quit the program
            // make sure we run the message pump
            // because we may not be the head-owner of
            // this application, and we still need the
            // Windows Message Pump to run.
            if (!Quit)
                MessagePump.Run(GFX, Run);
        }
        
        /// <summary>
        /// This function is called during each clock cycle and should
        /// return after one cycle. This function will handle timing
        /// mechanics of updating the system. If the Universe 
        /// has been flagged for quitting, then Quit() will occur
        /// and Run() will do nothing.
        /// </summary>
        protected virtual void Run()
        {
            // If we are quitting then don't run anymore..
            if (Quit)
                return;

            // The 2 ms sleep caps the loop rate and yields the CPU. It counts toward DT because
            // the clock is still running.
            System.Threading.Thread.Sleep(2);
            Clock.Stop();
            // ElapsedTicks / Frequency gives seconds; for example, 30000 ticks at 10,000,000 per
            // second is a DT of 0.003 s.
            double DT = (double)Clock.ElapsedTicks / ClockRate;

            Clock.Reset();
            Clock.Start();

            Update(DT);
        }

        /// <summary>
        /// Plays a sound associated with the given FileName. This function will
        /// retrieve the sound from the package and play it using the sound system.
        /// Will return a Index of the sound that can be given to StopSound function.
        /// </summary>
        public byte PlaySound(string FileName)
        {
            return SOUND.PlaySound(FileName);
        }

        /// <summary>
        /// Stops playing the sound at the given index.
        /// </summary>
        public void StopSound(byte Index)
        {
            SOUND.StopSound(Index);
        }

        /// <summary>
        /// Gets the state of the Camera, if not null.
        /// </summary>
        public virtual void GetCamera(out Vector L, out double A, out double Z)
        {
            if (Cam == null)
            {
                L = Vector.Empty;
                A = 0;
                Z = 1;
            }
            else
                Cam.GetPosition(out L, out A, out Z);
        }

        /// <summary>
        /// This function will update each subsystem of the Universe.
        /// It will also feedback a DT time so that the subsystems can
        /// update their findings.
        /// </summary>
        public override void Update(double DT)
        {
            // Each subsystem is timed on its own into DebugTimers slots 0 to 4. Slots 5 to 15 are
            // never written here.
            Stopwatch S = new Stopwatch();

            S.Start();
            // Subsystems run in a fixed order (input, world, camera, GUI, then graphics), so
            // rendering sees this frame's state. A null subsystem is skipped and records about
            // zero ticks.
            if (IN != null)
                IN.Update(DT);
            DebugTimers[0] = S.ElapsedTicks;
            S.Reset();

            S.Start();
            if (World != null)
                World.Update(DT);
            DebugTimers[1] = S.ElapsedTicks;
            S.Reset();

            S.Start();
            if (Cam != null)
                Cam.Update(DT);
            DebugTimers[2] = S.ElapsedTicks;
            S.Reset();

            S.Start();
            if (GUI != null)
                GUI.Update(DT);
            DebugTimers[3] = S.ElapsedTicks;
            S.Reset();

            S.Start();
            if (GFX != null)
                GFX.Update(DT);
            DebugTimers[4] = S.ElapsedTicks;

            // Quit is handled only after a full frame, so Destroy never runs while a subsystem is
            // mid-update.
            if (Quit)
                Destroy();
        }

        /// <summary>
        /// This function will process a console command, basically giving
        /// a task and asking the Universe to perform it. The task is a string
        /// predefined to call specific functions.
        /// </summary>
        public virtual void ConsoleCommand(string Task)
        {
            ConsoleCommand(Task, null);
        }

        /// <summary>
        /// This function will process a console command, basically giving
        /// a task and asking the Universe to perform it. The task is a string
        /// predefined to call specific functions. The function also allows a
        /// data parameter.
        /// </summary>
        public virtual void ConsoleCommand(string Task, string Data)
        {
            // Task names must match exactly, including case. Unknown tasks are ignored.
            if (Task == "Quit")
                Quit = true;
            else if (Task == "Load Key Map")
                IN.LoadKeys(Data);
            else if (Task == "Hide System Cursor")
                Cursor.Hide();
            else if (Task == "Show System Cursor")
                Cursor.Show();
        }

        /// <summary>
        /// This function will process a universe input event.
        /// </summary>
        public virtual void InputEvent(string Event)
        {
            if (Event == "System Exit")
                ConsoleCommand("Quit");
        }

        /// <summary>
        /// Creates the lines of a default settings file for this
        /// program. Overwrite the function as necessary to customize.
        /// </summary>
        protected virtual string[] DefaultSettingsFile()
        {
            return new string[]{
                "[Key Map]",
                "GUI Click\tMouseLeft",
                "GUI Click B\tMouseRight",
                "System Exit\tF4",
                "",
                "[Graphics]",
                "Resolution\t800x600"
            };
        }
        /// <summary>
        /// Enacts the Quit procedures. FOllows the standard Quit procedures
        /// of the CyriRen engine, just run Quit from the Universe and Destroy will be called.
        /// </summary>
        public override void Destroy()
        {
            // The subsystems are released in turn, then the log and settings files are closed
            // last, so subsystem Destroy calls can still write to the log.
            base.Destroy();
            if (World != null)
            {
                World.Destroy();
                World = null;
            }
            if (Cam != null)
            {
                Cam.Destroy();
                Cam = null;
            }
            if (GFX != null)
            {
                GFX.Destroy();
                GFX = null;
            }
            if (IN != null)
            {
                IN.Destroy();
                IN = null;
            }
            if (GUI != null)
            {
                GUI.Destroy();
                GUI = null;
            }
            if (SOUND != null)
            {
                SOUND.Destroy();
                SOUND = null;
            }
            LogFile.Close();
            SettingsFile.Close();
            // After Destroy, Run still returns early because Quit stays true, so the null clock is
            // never touched.
            Clock = null;
        }

        /// <summary>
        /// Clears the textures that are loaded in the cache.
        /// </summary>
        public void ClearTextureCache()
        {
            GFX.ClearTextureCache();
        }

        protected void SetWindowProperties(bool ShowWindowBorder, string WindowTitle,
            string WindowIconFileName)
        {
            GFX.SetWindowProperties(ShowWindowBorder, WindowTitle, WindowIconFileName);
        }
    }
}
