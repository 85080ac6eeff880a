namespace CyriRen.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Windows.Forms;
    using SlimDX.XAudio2;
    using Xunit;

    /// <summary>
    /// A Universe that deploys nothing: the engine's own start-up, window and frame loop run, each
    /// frame runs one step before the frame's update, and it quits when the steps run out. It
    /// records the input events that reach it.
    /// </summary>
    class StepUniverse : Universe
    {
        private static Queue<Action<StepUniverse>> Steps;
        private static Exception Failure;
        internal List<string> Events = new List<string>();

        private StepUniverse() : base(new string[0]) { }

        public override void Update(double DT)
        {
            try
            {
                if (Steps.Count > 0)
                    Steps.Dequeue()(this);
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

        public override void InputEvent(string Event)
        {
            Events.Add(Event);
            base.InputEvent(Event);
        }

        internal object Private(string Field)
        {
            return typeof(Universe).GetField(Field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this);
        }

        /// <summary>
        /// Presses a key for one frame and lets it go, as the window feeds the InputSystem.
        /// </summary>
        internal static IEnumerable<Action<StepUniverse>> Press(Keys Key)
        {
            yield return U => ((InputSystem)U.Private("IN")).ChangeDown((int)Key);
            yield return U => ((InputSystem)U.Private("IN")).ChangeUp((int)Key);
            yield return U => { };
        }

        /// <summary>
        /// Starts the Universe, runs the steps and returns once it has quit.
        /// </summary>
        internal static void Play(params IEnumerable<Action<StepUniverse>>[] Script)
        {
            Steps = new Queue<Action<StepUniverse>>();
            foreach (IEnumerable<Action<StepUniverse>> Part in Script)
                foreach (Action<StepUniverse> Step in Part)
                    Steps.Enqueue(Step);
            Failure = null;
            LogFile.Close();
            new StepUniverse();
            if (Failure != null)
                throw new Exception("A step failed", Failure);
        }

        internal static IEnumerable<Action<StepUniverse>> Do(Action<StepUniverse> Step)
        {
            yield return Step;
        }
    }

    [Collection("Engine")]
    public class UniverseTests : EngineDir
    {
        /// <summary>
        /// A PCM WAVE file: 22050 Hz, mono, 16 bits, two samples.
        /// </summary>
        static byte[] Wave()
        {
            MemoryStream M = new MemoryStream();
            BinaryWriter W = new BinaryWriter(M);
            W.Write("RIFF".ToCharArray()); W.Write(40); W.Write("WAVE".ToCharArray());
            W.Write("fmt ".ToCharArray()); W.Write(16);
            W.Write((short)1); W.Write((short)1); W.Write(22050); W.Write(44100); W.Write((short)2); W.Write((short)16);
            W.Write("data".ToCharArray()); W.Write(4); W.Write(new byte[] { 1, 2, 3, 4 });
            return M.ToArray();
        }

        static SourceVoice Voice(StepUniverse U, byte Handle)
        {
            object Sound = U.Private("SOUND");
            return ((SourceVoice[])Sound.GetType().GetField("Waves", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Sound))[Handle];
        }

        [Fact]
        public void PackagedSoundPlaysAndStops()
        {
            Assert.True(Package.Save("sfx.p3pkg", new[] { "boom" }, new[] { Write("boom.wav", Wave()) }));
            byte Handle = 0;
            bool Started = false, Stopped = false, Replaced = false;
            int Rate = 0;

            StepUniverse.Play(StepUniverse.Do(U =>
            {
                Handle = U.PlaySound("sfx.boom");
                Started = Voice(U, Handle).Playing;
                Rate = Voice(U, Handle).Format.SamplesPerSecond;
                U.StopSound(Handle);
                Stopped = !Voice(U, Handle).Playing;
                // 255 more sounds bring the handles round to the same slot again.
                SourceVoice First = Voice(U, Handle);
                for (int i = 0; i < 255; i++)
                    U.PlaySound("sfx.boom");
                Replaced = First.Disposed && Voice(U, Handle) != First;
            }));

            Assert.NotEqual(0, Handle);
            Assert.True(Started);
            Assert.Equal(22050, Rate);
            Assert.True(Stopped);
            Assert.True(Replaced);
        }

        /// <summary>
        /// A missing sound, or one that is not a WAVE, gives 0, and stopping 0 does nothing.
        /// </summary>
        [Fact]
        public void SoundThatCannotPlayGivesZero()
        {
            Assert.True(Package.Save("sfx.p3pkg", new[] { "hiss" }, new[] { Write("hiss.wav", new byte[] { 1, 2, 3 }) }));
            byte Missing = 1, Broken = 1;

            StepUniverse.Play(StepUniverse.Do(U =>
            {
                Missing = U.PlaySound("sfx.none");
                Broken = U.PlaySound("sfx.hiss");
                U.StopSound(0);
            }));

            Assert.Equal(0, Missing);
            Assert.Equal(0, Broken);
        }

        /// <summary>
        /// A first run writes the engine's default settings, in which F4 quits.
        /// </summary>
        [Fact]
        public void TheDefaultSettingsQuitOnF4()
        {
            bool Ran = false;

            StepUniverse.Play(
                StepUniverse.Press(Keys.F4),
                StepUniverse.Do(U => { }),
                StepUniverse.Do(U => Ran = true));

            Assert.False(Ran);
            Assert.Contains("System Exit\tF4", File.ReadAllText(IniName));
        }

        /// <summary>
        /// Loading another group of the settings replaces the key map: its event comes, and F4 no
        /// longer quits.
        /// </summary>
        [Fact]
        public void LoadKeyMapReplacesTheBindings()
        {
            Write(IniName, "[Key Map]\nGUI Click\tMouseLeft\nSystem Exit\tF4\n\n[Flight Keys]\nFire\tSpace\n\n[Graphics]\nResolution\t800x600\n");
            List<string> Events = null;

            StepUniverse.Play(
                StepUniverse.Press(Keys.Space),
                StepUniverse.Do(U => U.ConsoleCommand("Load Key Map", "Flight Keys")),
                StepUniverse.Press(Keys.F4),
                StepUniverse.Press(Keys.Space),
                StepUniverse.Do(U => Events = new List<string>(U.Events)));

            Assert.Equal(new[] { "Fire" }, Events);
        }

        /// <summary>
        /// Under Mono on X11, Cursor.Hide and Cursor.Show do nothing that can be seen, so this only
        /// runs the commands through a running Universe.
        /// </summary>
        [Fact]
        public void SystemCursorCommandsRunThrough()
        {
            bool Ran = false;

            StepUniverse.Play(
                StepUniverse.Do(U => U.ConsoleCommand("Hide System Cursor")),
                StepUniverse.Do(U => U.ConsoleCommand("Show System Cursor")),
                StepUniverse.Do(U => Ran = true));

            Assert.True(Ran);
        }
    }
}
