/*
 * Drives the real game through GameRun scripts to check flight: Fly writes a one-ship Ships.data
 * and the map Play opens into the test directory, then clicks Play on Ship Select. Each test
 * chains key steps and waits onto that script and reads the world into local variables from inside
 * Do steps. The asserts come after Play returns, because the steps run between the game's frames
 * while Play blocks, and a step that throws is thrown again from Play. Down and Up hold a key
 * across waits, At writes map entries, and Avatar picks out the one Ship.
 */
namespace CyriRen.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using Xunit;

    /// <summary>
    /// Test flight: a ship saved in Ships.data is flown from Ship Select's Play on the map that
    /// Play opens, and the keys are fed between the game's own frames.
    /// </summary>
    [Collection("Engine")]
    public class FlightTests : EngineDir
    {
        /// <summary>
        /// Written by Fly from the test's entries, or copied from the shipped map beside the game's
        /// assembly when a test gives none.
        /// </summary>
        private const string MapName = "CyriRenAlpha11-10.p3map";

        /// <summary>
        /// A Core with a Booster behind each side, both thrusting forward (+Y); the left one is
        /// set to turn right and the right one to turn left.
        /// </summary>
        private static readonly string[] Twin = { "Core 0 0 0 0 0 ", "Booster 0 0 0 12 0 1 1", "Booster 0 1 0 12 0 1 -1" };
        /// <summary>
        /// A lone Core, for tests where the ship should only be moved by the map.
        /// </summary>
        private static readonly string[] Bare = { "Core 0 0 0 0 0 " };

        /// <summary>
        /// Saves the one ship in Ships.data and the map that Play opens (the map's entries, or
        /// the shipped map when there are none), and clicks Play on Ship Select.
        /// </summary>
        private GameRun.Script Fly(string Name, string[] Plan, params string[] Map)
        {
            // One "Ship Name" line, then one plan line per part, then a blank line made by the two
            // trailing newlines.
            Write("Ships.data", "Ship " + Name + "\n" + string.Join("\n", Plan) + "\n\n");
            // With no entries, the shipped map is copied from the directory of the assembly that
            // holds ShipSelect.
            if (Map.Length > 0)
                Write(MapName, string.Join("\n", Map) + "\n");
            else
                File.Copy(Path.Combine(Path.GetDirectoryName(typeof(ShipSelect).Assembly.Location), MapName), Path.Combine(Dir, MapName));
            // The three frames let the start-up reach Ship Select before the click, and the two
            // after it let the flight begin before the caller's steps run.
            return new GameRun.Script().Wait(3).Click("PlayShip").Wait(2);
        }

        /// <summary>
        /// A map entry: the type, its Location and any further property lines.
        /// </summary>
        private static string At(string Type, string Location, params string[] Props)
        {
            // For example, At("PlayerStart", "10,-5") gives
            // "[Entity]\tPlayerStart\nLocation\tVector\t10,-5\n". Property lines follow as name,
            // type and value split by tabs, such as "Range\tdouble\t10".
            return "[Entity]\t" + Type + "\nLocation\tVector\t" + Location + "\n" + string.Join("\n", Props);
        }

        private static Ship Avatar(GameRun G)
        {
            // Single throws when there is no ship or more than one, which fails the running step
            // and so the test.
            return G.World.Entities.OfType<Ship>().Single();
        }

        private static Action<GameRun> Down(Keys Key)
        {
            // Down and Up are separate steps so that a key can stay held across For waits; Press
            // lets go after one frame.
            return G => G.Input.ChangeDown((int)Key);
        }

        private static Action<GameRun> Up(Keys Key)
        {
            return G => G.Input.ChangeUp((int)Key);
        }

        private static T[] All<T>(GameRun G)
        {
            return G.World.Entities.OfType<T>().ToArray();
        }

        /// <summary>
        /// The flame of an engine: the EngineExhaust made with the engine as its parent.
        /// </summary>
        private static EngineExhaust[] Flames(GameRun G, Entity Engine)
        {
            // The exhaust is matched to its engine by the Parent reference, not by position.
            return All<EngineExhaust>(G).Where(F => F.Parent == Engine).ToArray();
        }

        [Fact]
        public void PlayBuildsTheSavedShipAtThePlayerStartAndTheCameraFollowsIt()
        {
            // The locals start as values the checks reject, so a step that never ran fails the
            // asserts.
            string[] Parts = null;
            Vector Start = Vector.Empty, CamStart = Vector.Empty, ShipEnd = Vector.Empty, CamEnd = Vector.Empty;
            Fly("Tester", Twin, At("PlayerStart", "10,-5"))
                .Do(G =>
                {
                    // Children come in the order of the plan lines, Core first.
                    Parts = Avatar(G).Children.Select(E => E.EntityType).ToArray();
                    Start = Avatar(G).Location;
                    CamStart = G.Cam.Location;
                })
                .Do(Down(Keys.W)).For(1).Do(Up(Keys.W))
                .For(0.3)
                .Do(G =>
                {
                    ShipEnd = Avatar(G).Location;
                    CamEnd = G.Cam.Location;
                })
                .Play();
            Assert.Equal(new[] { "Core", "Booster", "Booster" }, Parts);
            Assert.Equal(new Vector(10, -5), Start);
            Assert.Equal(Start, CamStart);
            // The 0.1 margin needs real movement forward (+Y), not drift from rounding.
            Assert.True(ShipEnd.Y > Start.Y + 0.1);
            Assert.True(CamEnd.Y > CamStart.Y + 0.1);
        }

        [Fact]
        public void TheShippedMapHoldsOneOfEachMapEntityAroundThePlayerStart()
        {
            string[] Types = null;
            Vector Ship = Vector.Invalid;
            Dictionary<string, Entity> First = null;
            bool Inside = false;
            Fly("Tester", Bare)
                .Do(G =>
                {
                    // The Ship is left out so that only the map's own types are listed.
                    Types = G.World.Entities.Where(E => !(E is Ship)).Select(E => E.EntityType).Distinct().ToArray();
                    Ship = Avatar(G).Location;
                    First = new Dictionary<string, Entity>();
                    // First keeps the earliest entity of each type in the world's order, and the
                    // property checks below read those.
                    foreach (Entity E in G.World.Entities)
                        if (!First.ContainsKey(E.EntityType))
                            First[E.EntityType] = E;
                    // Everything but the border walls and the field that acts everywhere lies within the
                    // border, clear of the start.
                    Inside = G.World.Entities.Where(E => !(E is StarkWall) && !(E is Ship) && !(E is PlayerStart) && !(E is VoidplaneGravity))
                        .All(E => Math.Abs(E.Location.X) < 54 && Math.Abs(E.Location.Y) < 54 && Vector.Distance(E.Location, Ship) > E.Radius + 3);
                })
                .Play();
            // Both lists are sorted, so the order in which the map made its entities does not
            // matter.
            Assert.Equal(new[] { "PlayerStart", "StarkWall", "SolidWall", "StarkFakeWall", "Box", "WallBox", "ActiveBox", "GravityWell", "Ball", "RepulsorWell", "BlasterTurret", "VoidplaneGravity" }
                .OrderBy(T => T), Types.OrderBy(T => T));
            // The VoidplaneGravity has nudged it since.
            Assert.True(Vector.Distance(First["PlayerStart"].Location, Ship) < 0.01);
            Assert.True(Inside);
            // These values come from the shipped map's property lines.
            Assert.Equal(new Size(12, 2), First["SolidWall"].Scale);
            Assert.Equal(10, ((GravityWell)First["GravityWell"]).Range);
            Assert.Equal(10, ((RepulsorWell)First["RepulsorWell"]).Force);
            Assert.Equal(5, ((BlasterTurret)First["BlasterTurret"]).Health);
            Assert.Equal(0.5, ((VoidplaneGravity)First["VoidplaneGravity"]).Force);
            // Every property of the map had a field of its exact type.
            Assert.DoesNotContain("could not set property", File.ReadAllText(Path.Combine(Dir, "xunit.console.log")));
        }

        [Fact]
        public void WAndSFireTheEnginesSetToDriveForwardAndBack()
        {
            // Two Boosters set to opposite drives; the first is expected to light on W and the
            // second on S.
            string[] Ship = { "Core 0 0 0 0 0 ", "Booster 0 0 0 12 0 1 0", "Booster 0 1 0 0 0 -1 0" };
            double Forward = 0, Back = 0;
            bool[] FlamesW = null, FlamesS = null;
            // Skip(1) passes over the Core; each engine must have exactly one flame, or Single
            // throws.
            Func<GameRun, bool[]> Lit = G => Avatar(G).Children.Skip(1).Select(E => Flames(G, E).Single().Visible).ToArray();
            Fly("Tester", Ship, At("PlayerStart", "0,0"))
                .Do(Down(Keys.W)).For(0.3)
                .Do(G => { Forward = Avatar(G).Velocity.Y; FlamesW = Lit(G); }).Do(Up(Keys.W))
                .Do(Down(Keys.S)).For(0.6)
                .Do(G => { Back = Avatar(G).Velocity.Y; FlamesS = Lit(G); }).Do(Up(Keys.S))
                .Play();
            Assert.True(Forward > 0);
            // S is held twice as long as W was, so the velocity must fall below what W built up.
            Assert.True(Back < Forward);
            Assert.Equal(new[] { true, false }, FlamesW);
            Assert.Equal(new[] { false, true }, FlamesS);
        }

        [Fact]
        public void ADTurnTheShipByTheEnginesSetToThatTurn()
        {
            double Right = 0, Left = 0;
            int[] LitRight = null;
            Fly("Tester", Twin, At("PlayerStart", "0,0"))
                .Do(Down(Keys.D)).For(0.3)
                .Do(G =>
                {
                    Right = Avatar(G).Spin;
                    // The cast to Engine throws if a visible flame's parent is not an engine. Only
                    // the engine set to turn right (DriveTurn 1) should be lit while D is held.
                    LitRight = All<EngineExhaust>(G).Where(F => F.Visible).Select(F => ((Engine)F.Parent).DriveTurn).ToArray();
                })
                .Do(Up(Keys.D))
                .Do(Down(Keys.A)).For(0.6)
                .Do(G => Left = Avatar(G).Spin).Do(Up(Keys.A))
                .Play();
            // A positive spin turns the ship from +Y toward +X, to the right.
            Assert.True(Right > 0);
            // A is held 0.6 s against D's 0.3 s, long enough to carry the spin past zero to the
            // left.
            Assert.True(Left < 0);
            Assert.Equal(new[] { 1 }, LitRight);
        }

        [Fact]
        public void SpaceBrakesTheShip()
        {
            // Braked starts at -1 so that the check for exactly 0 fails if its step never ran.
            double Speed = 0, Coasting = 0, Braked = -1;
            Fly("Tester", Twin, At("PlayerStart", "0,0"))
                .Do(Down(Keys.W)).For(0.5).Do(Up(Keys.W)).Wait(2)
                .Do(G => Speed = Avatar(G).Velocity.Magnitude)
                .For(0.2)
                .Do(G => Coasting = Avatar(G).Velocity.Magnitude)
                .Do(Down(Keys.Space)).For(0.5)
                .Do(G => Braked = Avatar(G).Velocity.Magnitude)
                .Play();
            // The speed is read after the boosters have been off for two frames.
            Assert.True(Speed > 0);
            // Equal to six places over 0.2 s of coasting: nothing slows the ship while no key is
            // held.
            Assert.Equal(Speed, Coasting, 6);
            // Exactly 0 after 0.5 s of Space: braking stops the ship rather than only slowing it.
            Assert.Equal(0, Braked);
        }

        [Fact]
        public void TheArrowKeysFireTheGunsSetToThatSlot()
        {
            // A Spreadgun (slot 3, forward) carries a Blaster turned 60 degrees right (slot 0), a
            // MiniBlaster 60 degrees left (slot 1) and a Cannon backwards (slot 2).
            string[] Ship = { "Spreadgun 0 0 0 0 3 ", "Blaster 0 2 0 4 0 ", "MiniBlaster 0 1 0 20 1 ", "Cannon 0 0 0 12 2 " };
            // Seen holds every shot already counted, so each Record entry has only the shots made
            // since the last key.
            var Seen = new HashSet<Entity>();
            var Shots = new List<Entity[]>();
            Action<GameRun> Record = G =>
            {
                Entity[] New = G.World.Entities.Where(E => E is EnergyProjectile && !Seen.Contains(E)).ToArray();
                Seen.UnionWith(New);
                Shots.Add(New);
            };
            var Script = Fly("Tester", Ship, At("PlayerStart", "0,0"));
            // Shots[0] to Shots[3] follow this key order, which fires slots 0, 1, 2 and 3.
            foreach (Keys K in new[] { Keys.Up, Keys.Left, Keys.Down, Keys.Right })
                Script.Press(K).Do(Record);
            Script.Play();

            Func<Entity, string> Shot = E => E.EntityType + " " + Math.Round(E.Velocity.X) + "," + Math.Round(E.Velocity.Y);
            // 26,15 has a speed of about 30 at 60 degrees from +Y toward +X: 30·sin 60 ≈ 26 and
            // 30·cos 60 = 15.
            Assert.Equal(new[] { "BlasterShot 26,15" }, Shots[0].Select(Shot));
            // The MiniBlaster's shot at 60 degrees the other way: 20·sin 60 ≈ 17 toward -X and
            // 20·cos 60 = 10.
            Assert.Equal(new[] { "BlasterShot -17,10" }, Shots[1].Select(Shot));
            Assert.Equal(new[] { "CannonShot 0,-12" }, Shots[2].Select(Shot));
            // Sorted by X because the three spread shots may be made in any order; ±5,19 is about
            // 20 at 15 degrees from +Y.
            Assert.Equal(new[] { "BlasterShot -5,19", "BlasterShot 0,20", "BlasterShot 5,19" }, Shots[3].OrderBy(E => E.Velocity.X).Select(Shot));
            // Each shot faces the way it flies.
            Assert.All(Seen, E => Assert.Equal(0, Math.IEEERemainder((Angle)E.Velocity - E.Rotation, 2 * Math.PI), 2));
        }

        [Fact]
        public void TheKineticWhipTethersWhatItHitsAndPullsBothTogether()
        {
            // The whip is the only part besides the Core, and the Ball is placed just ahead of it
            // at (1,10).
            string[] Ship = { "Core 0 0 0 0 0 ", "KineticWhip 0 1 0 0 0 " };
            bool Tethered = false, Released = true;
            Vector ShipVel = Vector.Empty, BallVel = Vector.Empty;
            Fly("Tester", Ship, At("PlayerStart", "0,0"), At("Ball", "1,10"))
                .Do(Down(Keys.Up)).For(0.5)
                .Do(G =>
                {
                    // The single LineSprite is the tether; it is visible only while something is
                    // held.
                    Tethered = All<LineSprite>(G).Single().Visible;
                    ShipVel = Avatar(G).Velocity;
                    BallVel = All<Ball>(G).Single().Velocity;
                })
                .Do(Up(Keys.Up)).Wait(2)
                .Do(G => Released = All<LineSprite>(G).Single().Visible)
                .Play();
            Assert.True(Tethered);
            // The ship is pulled toward the ball (+Y) and the ball toward the ship (-Y).
            Assert.True(ShipVel.Y > 0);
            Assert.True(BallVel.Y < 0);
            // Released starts true, so this check also needs its step to have run two frames after
            // Up was let go.
            Assert.False(Released);
        }

        [Fact]
        public void TurboBoostBoostsWhileItsSlotKeyIsHeldWithItsDrive()
        {
            // Both TurboBoosts share slot 0 and are set to drive forward.
            string[] Ship = { "Core 0 0 0 0 0 ", "TurboBoost 0 0 0 12 0 1 0", "TurboBoost 0 1 0 12 0 1 0" };
            double T0 = 0, V0 = 0, T1 = 0, V1 = 0, T2 = 0, V2 = 0, SlotOnly = 1;
            string[] Idle = null, Boosting = null;
            Func<GameRun, string[]> Lit = G => All<EngineExhaust>(G).Where(F => F.Visible).Select(F => F.FlameType).ToArray();
            Fly("Tester", Ship, At("PlayerStart", "0,0"))
                .Do(Down(Keys.Up)).For(0.3).Do(Up(Keys.Up)).Wait(2)
                .Do(G => SlotOnly = Avatar(G).Velocity.Magnitude)
                .Do(Down(Keys.W)).Wait(5)
                .Do(G => { T0 = G.World.Time; V0 = Avatar(G).Velocity.Y; })
                .For(0.5)
                .Do(G => { T1 = G.World.Time; V1 = Avatar(G).Velocity.Y; Idle = Lit(G); })
                .Do(Down(Keys.Up)).For(0.5)
                .Do(G => { T2 = G.World.Time; V2 = Avatar(G).Velocity.Y; Boosting = Lit(G); })
                .Play();
            // Holding only the slot key (Up) without W first must not move the ship at all.
            Assert.Equal(0, SlotOnly);
            // Holding W alone lights both engines with the red flame.
            Assert.Equal(new[] { "Red Flame", "Red Flame" }, Idle);
            // Holding Up as well as W switches both flames to blue.
            Assert.Equal(new[] { "Blue Flame", "Blue Flame" }, Boosting);
            // Thrust 4 idle, 50 boosting.
            Assert.True((V2 - V1) / (T2 - T1) > 5 * (V1 - V0) / (T1 - T0));
        }

        [Fact]
        public void ARocketIgnitesOnItsKeyAndBurnsOnAfterItIsLetGo()
        {
            // The SolidFuelRocket is on slot 0 (Up) and the OmegaRocket on slot 1 (Left), both set
            // to drive forward.
            string[] Ship = { "Core 0 0 0 0 0 ", "SolidFuelRocket 0 0 0 12 0 1 0", "OmegaRocket 0 1 0 12 1 1 0" };
            bool[] Before = null, After = null, Both = null;
            double Speed1 = 0, Speed2 = 0;
            Func<GameRun, bool[]> Lit = G => Avatar(G).Children.Skip(1).Select(E => Flames(G, E).Single().Visible).ToArray();
            Fly("Tester", Ship, At("PlayerStart", "0,0"))
                .Wait(10)
                .Do(G => Before = Lit(G))
                .Press(Keys.Up)
                .Do(G => Speed1 = Avatar(G).Velocity.Magnitude)
                .For(0.3)
                .Do(G => { After = Lit(G); Speed2 = Avatar(G).Velocity.Magnitude; })
                .Press(Keys.Left)
                .Do(G => Both = Lit(G))
                .Play();
            Assert.Equal(new[] { false, false }, Before);
            // Up was let go at the end of Press, yet 0.3 s later the first rocket still burns and
            // the second has not lit.
            Assert.Equal(new[] { true, false }, After);
            // Speed1 is taken just after the press, so the rise shows that the rocket keeps
            // thrusting after the key is up.
            Assert.True(Speed2 > Speed1);
            Assert.Equal(new[] { true, true }, Both);
        }

        [Fact]
        public void TheShieldBubbleSoaksTheShotsAtTheShip()
        {
            string[] Ship = { "Core 0 0 0 0 0 ", "Shield 0 1 0 0 0 " };
            double HP = 0;
            // The turret at (0,10) is turned by about pi, toward the ship at the origin.
            Fly("Tester", Ship, At("PlayerStart", "0,0"), At("BlasterTurret", "0,10", "Rotation\tAngle\t3.14159265"))
                .For(1.5)
                .Do(G => HP = All<ShieldBubble>(G).Single().HP)
                .Play();
            Assert.True(HP < 10);
        }

        [Fact]
        public void QAndEZoomThroughTheFourSteps()
        {
            // Zooms records the camera's target zoom once before any key and again after each
            // press.
            var Zooms = new List<double>();
            Action<GameRun> Record = G =>
            {
                Vector L;
                double A, Z;
                G.Cam.GetTargetValues(out L, out A, out Z);
                Zooms.Add(Z);
            };
            var Script = Fly("Tester", Bare, At("PlayerStart", "0,0")).Do(Record);
            foreach (Keys K in new[] { Keys.Q, Keys.Q, Keys.E, Keys.E, Keys.E, Keys.E })
                Script.Press(K).Do(Record);
            Script.Play();
            // Q doubles the zoom and E halves it, between 20 and 160: 80 → 160, a second Q stays
            // at 160, then E gives 80, 40 and 20, and a fourth E stays at 20.
            Assert.Equal(new double[] { 80, 160, 160, 80, 40, 20, 20 }, Zooms);
        }

        [Fact]
        public void ShotsDamageAnActiveBoxAndABlasterTurret()
        {
            // A Blaster on the right (slot 0) and a Cannon on the left (slot 1), both forward.
            string[] Ship = { "Core 0 0 0 0 0 ", "Blaster 0 1 0 0 0 ", "Cannon 0 0 0 0 1 " };
            double Health = 0;
            bool Box = false;
            // The turret at (1,10) is in line with the Blaster and the box at (-4,16) with the
            // Cannon, so each gun hits one target.
            Fly("Tester", Ship, At("PlayerStart", "0,0"), At("BlasterTurret", "1,10"), At("ActiveBox", "-4,16"))
                .Press(Keys.Up)
                .Press(Keys.Left)
                .For(2)
                .Do(G => { Health = All<BlasterTurret>(G).Single().Health; Box = All<ActiveBox>(G).Any(); })
                .Play();
            // A blaster shot takes 1; a cannon shot takes 10, the box's whole HP.
            Assert.Equal(4, Health);
            // The box is removed from the world once its HP is gone.
            Assert.False(Box);
        }

        [Fact]
        public void ABlasterTurretTurnsToAShipInItsRangeAndShootsAtIt()
        {
            // Far starts at 1 and FarShots at -1, so both checks fail if the step never ran.
            double Near = 0, Far = 1;
            Vector[] NearShots = null;
            int FarShots = -1;
            Fly("Tester", Bare, At("PlayerStart", "0,0"),
                At("BlasterTurret", "0,20", "Rotation\tAngle\t1.5707963"), At("BlasterTurret", "0,-40"))
                .For(2.5)
                .Do(G =>
                {
                    // T[0] and T[1] are taken in the order the world holds them, which follows the
                    // order of the map's entries.
                    BlasterTurret[] T = All<BlasterTurret>(G);
                    Near = T[0].Rotation;
                    Far = T[1].Rotation;
                    // Each shot is matched to its turret by its Source.
                    NearShots = All<BlasterShot>(G).Where(S => S.Source == T[0]).Select(S => S.Velocity).ToArray();
                    FarShots = All<BlasterShot>(G).Count(S => S.Source == T[1]);
                })
                .Play();
            // The turret at 20 faces the ship (down, pi) and fires down; the one at 40 is out of
            // its range of 32 and stays as placed.
            Assert.True(Math.Abs(Near - Math.PI) < Math.PI / 8);
            Assert.NotEmpty(NearShots);
            Assert.All(NearShots, V => Assert.True(V.Y < -15));
            Assert.Equal(0, Far);
            Assert.Equal(0, FarShots);
        }

        [Fact]
        public void AWallAndAnActiveBoxBounceTheShip()
        {
            // A wall just ahead of the ship's nose, an ActiveBox just behind its engines.
            var Vy = new List<double>();
            double End = 0;
            Vector BoxVel = Vector.Empty;
            Fly("Tester", Twin, At("PlayerStart", "0,0"), At("StarkWall", "0,3.1", "Scale\tSize\t20,2"), At("ActiveBox", "0,-7"))
                .Do(Down(Keys.W)).For(1).Do(Up(Keys.W))
                .Do(G => End = G.World.Time + 4)
                .Until(G => { Vy.Add(Avatar(G).Velocity.Y); return G.World.Time >= End; })
                .Do(G => BoxVel = All<ActiveBox>(G).Single().Velocity)
                .Play();
            // The wall ahead turns the first negative Vy; its index must be past 0, since the ship
            // starts out moving forward.
            int Wall = Vy.FindIndex(V => V < 0);
            Assert.True(Wall > 0);
            // A later positive Vy shows the ActiveBox behind has sent the ship forward again.
            Assert.True(Vy.FindIndex(Wall, V => V > 0) > Wall);
            // The box itself is pushed backward (-Y) by the ship.
            Assert.True(BoxVel.Y < 0);
        }

        [Fact]
        public void AGravityWellPullsTheShipAndARepulsorWellPushesIt()
        {
            // The GravityWell sits ahead of the ship (+Y) and the RepulsorWell to its right (+X),
            // both within range 10.
            Vector V = Vector.Empty;
            Fly("Tester", Bare, At("PlayerStart", "0,0"),
                At("GravityWell", "0,5", "Range\tdouble\t10", "Force\tdouble\t10"), At("RepulsorWell", "5,0", "Range\tdouble\t10", "Force\tdouble\t10"))
                .For(0.3)
                .Do(G => V = Avatar(G).Velocity)
                .Play();
            // Pulled toward the well ahead.
            Assert.True(V.Y > 0);
            // Pushed away from the repulsor on its right.
            Assert.True(V.X < 0);
        }

        /// <summary>
        /// Leaves the flight through the pause menu and flies again from Ship Select.
        /// </summary>
        private static GameRun.Script FlyAgain(GameRun.Script Script)
        {
            // Escape opens the pause menu. Ships.data and the map are still in the directory, so
            // the second flight uses the same ship and map.
            return Script.Press(Keys.Escape).Click("MainMenu").Wait(3).Click("PlayShip").Wait(2);
        }

        [Fact]
        public void EveryFlightStartsAtTheMiddleZoomStep()
        {
            // Both flights run in one Play; Q zooms the first out to 160 before it is left.
            double Zoom = 0;
            var Script = Fly("Tester", Bare, At("PlayerStart", "0,0")).Press(Keys.Q);
            FlyAgain(Script).Press(Keys.E).Do(G =>
            {
                Vector L;
                double A;
                G.Cam.GetTargetValues(out L, out A, out Zoom);
            });
            Script.Play();
            // One step in from 80.
            Assert.Equal(40, Zoom);
        }

        /// <summary>
        /// The second SetMods flag holds Ctrl for the F3 press, and the mods are cleared afterwards
        /// so later keys come without Ctrl.
        /// </summary>
        private static GameRun.Script CtrlF3(GameRun.Script Script)
        {
            return Script.Do(G => G.Input.SetMods(false, true, false, false)).Press(Keys.F3).Do(G => G.Input.SetMods(false, false, false, false));
        }

        [Fact]
        public void CtrlF3ShowsAndHidesTheCollisionMaps()
        {
            bool Shown = false, Hidden = true;
            var Script = Fly("Tester", Bare, At("PlayerStart", "0,0"));
            // Script's methods add to its own queue and return it, so the two CtrlF3 calls queue
            // the second press after the first on the same script.
            CtrlF3(Script).Do(G => Shown = All<CyriRenCollisionMapper>(G).Length == 1);
            CtrlF3(Script).Do(G => Hidden = All<CyriRenCollisionMapper>(G).Length == 0);
            Script.Play();
            Assert.True(Shown);
            Assert.True(Hidden);
        }

        [Fact]
        public void CtrlF3ShowsTheCollisionMapsAtOnceInTheNextFlight()
        {
            bool Shown = false;
            var Script = CtrlF3(Fly("Tester", Bare, At("PlayerStart", "0,0")));
            // F3 is pressed once in each flight; in the second flight exactly one mapper must
            // exist after its press.
            CtrlF3(FlyAgain(Script)).Do(G => Shown = G.SS == null && All<CyriRenCollisionMapper>(G).Length == 1);
            Script.Play();
            Assert.True(Shown);
        }

        [Fact]
        public void AShipSavedAsStarkShipFliesAsAStarkShip()
        {
            string Type = null;
            string[] Textures = null;
            double Vy = 0;
            // Only the saved name differs from the other flights; it decides the avatar's type.
            Fly("StarkShip", Twin, At("PlayerStart", "0,0"))
                .Do(G => { Type = Avatar(G).EntityType; Textures = Avatar(G).Children.Select(E => E.Texture.ToString()).Distinct().ToArray(); })
                .Do(Down(Keys.W)).For(0.3)
                .Do(G => Vy = Avatar(G).Velocity.Y)
                .Play();
            Assert.Equal("StarkShip", Type);
            // Every part of the StarkShip is drawn with the White texture.
            Assert.Equal(new[] { "White" }, Textures);
            // The StarkShip must still drive forward on W.
            Assert.True(Vy > 0);
        }
    }
}
