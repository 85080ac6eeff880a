/*
 * Checks that an Entity updated by a World and a GUIEntity updated by a GUICanvas step through the
 * same animation file, frame by frame, as time is passed to Update. Each test saves that file into
 * its own package, names the set on the element, plays a sequence and compares the texture after
 * each step. The same timings are used for both hosts.
 */
namespace CyriRen.Tests
{
    using System.Collections.Generic;
    using Xunit;

    /// <summary>
    /// An entity and a GUI element whose animation set the test names.
    /// </summary>
    public class AnimatedBody : Entity
    {
        /// <summary>
        /// Write-only, so tests can set the protected AnimationSet; the value is the package name,
        /// a dot, and the entry saved by SaveFlames.
        /// </summary>
        public string Set { set { AnimationSet = value; } }
    }

    public class AnimatedImage : GUIEntity
    {
        public string Set { set { AnimationSet = value; } }
    }

    /// <summary>
    /// Tests in the "Engine" collection are not run in parallel by xUnit.
    /// </summary>
    [Collection("Engine")]
    public class AnimationTests : EngineDir
    {
        /// <summary>
        /// "Burn" shows flame1 for 50 ms, flame2 for 100 ms and flame3 for 50 ms, then loops back
        /// to flame2; "Puff" shows puff1 and puff2 for 50 ms each and stops.
        /// </summary>
        void SaveFlames(string PackageName)
        {
            string Anim = Write("flame.p3anim",
                "Sequence\tBurn\nRate\t50\nImage\tfx.flame1\nImage\tfx.flame2\t100\nImage\tfx.flame3\nLoop\t2\n\n" +
                "Sequence\tPuff\nRate\t50\nImage\tfx.puff1\nImage\tfx.puff2\nStop\n");
            // The package holds one entry, "flame", so a set is named "<package>.flame".
            Assert.True(Package.Save(PackageName + ".p3pkg", new[] { "flame" }, new[] { Anim }));
            // Runs after the save and before any set names the new package.
            Package.MakePackageList();
        }

        /// <summary>
        /// Steps of 30 ms, so no frame change falls on a step.
        /// </summary>
        static readonly string[] Burning = { "fx.flame1", "fx.flame2", "fx.flame2", "fx.flame2", "fx.flame2", "fx.flame3",
            "fx.flame3", "fx.flame2", "fx.flame2", "fx.flame2", "fx.flame2", "fx.flame3" };

        [Fact]
        public void EntityPlaysASequenceByItsFrameRates()
        {
            // Each test saves under its own package name, so no test depends on another's package.
            SaveFlames("fxe");
            World W = new World(null);
            AnimatedBody B = (AnimatedBody)W.Make("AnimatedBody");
            B.Set = "fxe.flame";
            List<string> Shown = new List<string>();

            B.PlayAnimation("Burn");
            Assert.Equal("fx.flame1", (string)B.Texture);
            // From the expected frames, flame1 gives way at the 60 ms step, flame2 at 180, flame3
            // at 240, and the looped flame2 at 360.
            for (int i = 0; i < Burning.Length; i++)
            {
                // Each step passes 0.03 s, so twelve steps cover 360 ms.
                W.Update(0.03);
                Shown.Add(B.Texture);
            }
            Assert.Equal(Burning, Shown);

            B.PlayAnimation("Puff");
            Assert.Equal("fx.puff1", (string)B.Texture);
            // After two 30 ms steps, 60 ms have passed, which is past puff1's 50 ms, so the
            // texture is puff2.
            W.Update(0.03);
            W.Update(0.03);
            Assert.Equal("fx.puff2", (string)B.Texture);
            W.Update(0.06);
            // Stopped: the texture is no longer the animation's.
            B.Texture = "fx.ash";
            // If the stopped sequence were still advancing, this step would overwrite fx.ash.
            W.Update(0.06);
            Assert.Equal("fx.ash", (string)B.Texture);
        }

        [Fact]
        public void GUIElementPlaysASequenceByItsFrameRates()
        {
            SaveFlames("fxg");
            GUICanvas GUI = new GUICanvas(null);
            GUI.Scale = new Size(16, 12);
            AnimatedImage E = (AnimatedImage)GUI.Make("AnimatedImage", "Flame");
            E.Set = "fxg.flame";
            List<string> Shown = new List<string>();

            E.PlayAnimation("Burn");
            Assert.Equal("fx.flame1", (string)E.Texture);
            for (int i = 0; i < Burning.Length; i++)
            {
                GUI.Update(0.03);
                Shown.Add(E.Texture);
            }
            Assert.Equal(Burning, Shown);

            E.PlayAnimation("Puff");
            Assert.Equal("fx.puff1", (string)E.Texture);
            GUI.Update(0.03);
            GUI.Update(0.03);
            Assert.Equal("fx.puff2", (string)E.Texture);
            GUI.Update(0.06);
            // Same check as for the entity: once "Puff" has stopped, a texture set by hand stays.
            E.Texture = "fx.ash";
            GUI.Update(0.06);
            Assert.Equal("fx.ash", (string)E.Texture);
        }

        /// <summary>
        /// A sequence the set does not hold is not played, and the one playing goes on.
        /// </summary>
        [Fact]
        public void UnknownSequenceLeavesThePlayingOneAlone()
        {
            SaveFlames("fxu");
            World W = new World(null);
            AnimatedBody B = (AnimatedBody)W.Make("AnimatedBody");
            B.Set = "fxu.flame";
            GUICanvas GUI = new GUICanvas(null);
            AnimatedImage E = (AnimatedImage)GUI.Make("AnimatedImage", "Flame");
            E.Set = "fxu.flame";

            B.PlayAnimation("Burn");
            E.PlayAnimation("Burn");
            W.Update(0.06);
            GUI.Update(0.06);
            // "Smoke" is not in the file, so this call must leave "Burn" running at its current
            // frame.
            B.PlayAnimation("Smoke");
            E.PlayAnimation("Smoke");
            Assert.Equal("fx.flame2", (string)B.Texture);
            Assert.Equal("fx.flame2", (string)E.Texture);
            // The extra 120 ms brings the total to 180 ms, which moves both elements on to flame3.
            W.Update(0.12);
            GUI.Update(0.12);
            Assert.Equal("fx.flame3", (string)B.Texture);
            Assert.Equal("fx.flame3", (string)E.Texture);
        }
    }
}
