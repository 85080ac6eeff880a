namespace CyriRen.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Windows.Forms;

    /// <summary>
    /// Plays the game as a player does: the game's own start-up (Deploy, Ship Select), window and
    /// frame loop run for real, and between frames a script feeds the InputSystem the cursor, the
    /// clicks and the keys that the window would feed it. When the script ends, the game quits as
    /// F4 does, and Play returns after Destroy has run.
    /// </summary>
    class GameRun : CyriRen
    {
        private static Queue<Action<GameRun>> Steps;
        private static Exception Failure;
        /// <summary>
        /// Set by an Until step whose condition does not hold yet, so that it runs again next frame.
        /// </summary>
        private static bool Again;
        private const int MouseLeft = 0x01, MouseRight = 0x02;

        private GameRun() : base(new string[0]) { }

        internal InputSystem Input
        {
            get { return (InputSystem)typeof(Universe).GetField("IN", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this); }
        }

        /// <summary>
        /// One step a frame, before the frame's update reads the input; a failing step quits the
        /// game and is thrown again from Play.
        /// </summary>
        public override void Update(double DT)
        {
            try
            {
                if (Steps.Count > 0)
                {
                    Again = false;
                    Steps.Peek()(this);
                    if (!Again)
                        Steps.Dequeue();
                }
                else
                    ConsoleCommand("Quit");
            }
            catch (Exception E)
            {
                Failure = E;
                Steps.Clear();
                ConsoleCommand("Quit");
            }
            base.Update(DT);
        }

        /// <summary>
        /// The GUI element of that name, searched from the canvas's roots down.
        /// </summary>
        internal GUIEntity Find(string Name)
        {
            foreach (GUIEntity E in GUI.Entities)
            {
                if (E.Name == Name)
                    return E;
                GUIEntity Found = E is GUIGroup ? ((GUIGroup)E).Find(Name) : null;
                if (Found != null)
                    return Found;
            }
            return null;
        }

        /// <summary>
        /// Asks the game window to close, as its close button does.
        /// </summary>
        internal void CloseWindow()
        {
            ((Form)typeof(Universe).GetField("GFX", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this)).Close();
        }

        /// <summary>
        /// A script of steps, each run after one frame.
        /// </summary>
        internal class Script
        {
            private readonly Queue<Action<GameRun>> Queue = new Queue<Action<GameRun>>();

            internal Script Do(Action<GameRun> Step)
            {
                Queue.Enqueue(Step);
                return this;
            }

            /// <summary>
            /// Waits, a frame at a time, until the condition holds; fails after 5000 frames.
            /// </summary>
            internal Script Until(Func<GameRun, bool> Done)
            {
                int Frames = 0;
                return Do(G =>
                {
                    if (++Frames > 5000)
                        throw new TimeoutException("The game never got there");
                    Again = !Done(G);
                });
            }

            /// <summary>
            /// Waits for that many seconds of game time, as long as a ship takes to slide in.
            /// </summary>
            internal Script WaitSeconds(double Seconds)
            {
                double End = -1;
                return Until(G =>
                {
                    if (End < 0)
                        End = G.GUI.Time + Seconds;
                    return G.GUI.Time >= End;
                });
            }

            internal Script Wait(int Frames)
            {
                for (int i = 0; i < Frames; i++)
                    Do(G => { });
                return this;
            }

            /// <summary>
            /// Lets the world run for that many seconds of its own time.
            /// </summary>
            internal Script For(double Seconds)
            {
                double End = 0;
                return Do(G => End = G.World.Time + Seconds).Until(G => G.World.Time >= End);
            }

            /// <summary>
            /// Moves the cursor to a GUI location (GUI units: 12 to the screen's height).
            /// </summary>
            internal Script MoveTo(Func<GameRun, Vector> Where)
            {
                return Do(G => G.Input.CursorLocation = Where(G) / 12).Wait(1);
            }

            /// <summary>
            /// Moves the cursor to a world location, through the camera as World.CursorLocation
            /// reads it back (the camera is not turned).
            /// </summary>
            internal Script MoveToWorld(Func<GameRun, Vector> Where)
            {
                return Do(G =>
                {
                    Vector L;
                    double A, Z;
                    G.GetCamera(out L, out A, out Z);
                    Vector W = Where(G);
                    G.Input.CursorLocation = new Vector((W.X - L.X) / Z, -(W.Y - L.Y) / Z);
                }).Wait(1);
            }

            /// <summary>
            /// Moves the cursor onto the named element and clicks it with the left button.
            /// </summary>
            internal Script Click(string Name)
            {
                return MoveTo(G => G.Find(Name).Location).Press(MouseLeft);
            }

            internal Script LeftClick()
            {
                return Press(MouseLeft);
            }

            internal Script RightClick()
            {
                return Press(MouseRight);
            }

            /// <summary>
            /// Presses a key (or mouse button) for one frame and lets it go.
            /// </summary>
            internal Script Press(int Key)
            {
                return Do(G => G.Input.ChangeDown(Key)).Wait(1).Do(G => G.Input.ChangeUp(Key)).Wait(2);
            }

            internal Script Press(Keys Key)
            {
                return Press((int)Key);
            }

            internal Script Hold(Keys Key, int Frames)
            {
                return Do(G => G.Input.ChangeDown((int)Key)).Wait(Frames).Do(G => G.Input.ChangeUp((int)Key)).Wait(2);
            }

            internal Script Type(string Text)
            {
                foreach (char C in Text)
                {
                    char K = C;
                    Do(G => G.Input.SetMods(char.IsUpper(K), false, false, false));
                    Press((int)char.ToUpper(K));
                }
                return Do(G => G.Input.SetMods(false, false, false, false));
            }

            /// <summary>
            /// Starts the game, plays the script and returns once the game has quit.
            /// </summary>
            internal void Play()
            {
                Steps = Queue;
                Failure = null;
                // The game opens its own log, as a program starts with none open, and its ship
                // store starts unchanged, as in a fresh process.
                LogFile.Close();
                typeof(ShipFile).GetField("Changed", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
                new GameRun();
                if (Failure != null)
                    throw new Exception("A step failed", Failure);
            }
        }
    }
}
