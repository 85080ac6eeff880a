namespace CyriRen.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;
    using Xunit;
    using static global::CyriRen.Tests.BuilderSteps;

    /// <summary>
    /// The Ship Builder played through the game: opened from Ship Select with Create (or Edit on
    /// a saved ship), the parts picked from the list, the discs and angles chosen with the world
    /// cursor, and the design read back from the world, the GUI texts and Ships.data.
    /// </summary>
    [Collection("Engine")]
    public class BuilderTests : EngineDir
    {
        /// <summary>
        /// The ship being built: the only DesignShip in the builder's world.
        /// </summary>
        static DesignShip Ship(GameRun G)
        {
            return G.World.Entities.OfType<DesignShip>().Single();
        }

        static ShipPart Part(GameRun G, int Index)
        {
            return (ShipPart)Ship(G).DesignEntities[Index];
        }

        /// <summary>
        /// The part picked but not yet attached, held in the builder's other DesignGroup.
        /// </summary>
        static ShipPart NewPart(GameRun G)
        {
            DesignGroup Holder = G.World.Entities.OfType<DesignGroup>().Single(D => !(D is DesignShip));
            return Holder.DesignEntities.OfType<ShipPart>().SingleOrDefault();
        }

        static SBPlacementPoint[] Discs(GameRun G)
        {
            return G.World.Entities.OfType<Group>().SelectMany(P => P.Children).OfType<SBPlacementPoint>().ToArray();
        }

        static string Text(GameRun G, string Name)
        {
            return (string)G.Find(Name).Query("Text");
        }

        /// <summary>
        /// The list as shown: each visible slot's icon and the count on its label.
        /// </summary>
        static string Stock(GameRun G)
        {
            FieldInfo Label = typeof(GUITextButton).GetField("Label", BindingFlags.NonPublic | BindingFlags.Instance);
            string S = "";
            for (int i = 0; i < 12; i++)
                if (G.Find("Entry" + i).Visible)
                    S += G.Find("Entry" + i).Texture.ToString().Replace("ShipParts.IconsA.", "") + " "
                        + ((GUIText)Label.GetValue(G.Find("PQty" + i))).Query("Text") + ", ";
            return S;
        }

        /// <summary>
        /// Ship Select's Create on the "--New Ship--" slot of an empty Ships.data.
        /// </summary>
        static GameRun.Script NewShip()
        {
            return new GameRun.Script().Wait(3).Click("NewShip").Wait(2);
        }

        /// <summary>
        /// Ship Select's Edit on the first saved ship.
        /// </summary>
        static GameRun.Script EditFirst()
        {
            return new GameRun.Script().Wait(3).Click("EditShip").Wait(2);
        }

        /// <summary>
        /// A new ship with its core picked.
        /// </summary>
        static GameRun.Script NewCore()
        {
            return NewShip().Click("Entry0").Wait(2);
        }

        static void Write(string Ships)
        {
            File.WriteAllText("Ships.data", Ships);
        }

        /// <summary>
        /// The part panel, if one is open.
        /// </summary>
        static ShipPartGUI Panel(GameRun G)
        {
            return G.Find("ShipPartGUI") as ShipPartGUI;
        }

        static SBSelectBox Box(GameRun G, string Colour)
        {
            return G.World.Entities.OfType<SBSelectBox>().SingleOrDefault(B => B.Visible && B.Texture.ToString() == Colour);
        }

        [Fact]
        public void ANewShipPicksItsCoreThenTheListShowsTheStock()
        {
            string Cores = null, Stock1 = null, Parts = null, Mass = null, Health = null;
            string Type = null;
            Vector Location = Vector.Empty;
            NewShip()
                .Do(G => Cores = Stock(G))
                .Click("Entry1")
                .Wait(2)
                .Do(G => Stock1 = Stock(G))
                .Do(G => { Type = Part(G, 0).EntityType; Location = Part(G, 0).Location; })
                .Do(G => { Parts = Text(G, "PartCount"); Mass = Text(G, "Mass"); Health = Text(G, "Health"); })
                .Play();
            Assert.Equal("Core 1, TriCore 1, ", Cores);
            Assert.Equal("TriCore", Type);
            Assert.Equal(Vector.Empty, Location);
            Assert.Equal("Rod 8, Booster 2, SupaBoost 2, TurboBoost 2, OmegaRocket 1, Blaster 2, MiniBlaster 2, "
                + "Cannon 2, Spreadgun 2, KineticWhip 2, Shield 2, ", Stock1);
            Assert.Equal(new[] { "1", "3", "30" }, new[] { Parts, Mass, Health });
        }

        [Fact]
        public void PartsArePickedByClickAndByTheArrowKeysWhileTheListHasFocus()
        {
            List<string> Picked = new List<string>();
            bool Up = true, Down = true;
            Action<GameRun> Record = G => Picked.Add(NewPart(G).EntityType
                + (G.Find("Highlight").Location == Entry(G, NewPart(G).EntityType).Location ? "" : " unmarked"));
            NewCore()
                .Do(G => { Up = G.Find("ListUp").Interactive; Down = G.Find("ListDown").Interactive; })
                .Click("Entry0").Wait(1).Do(Record)
                .Press(Keys.Right).Do(Record)
                .Press(Keys.Down).Do(Record)
                .Press(Keys.Left).Do(Record)
                .Press(Keys.Up).Do(Record)
                .Play();
            Assert.Equal(new[] { "Rod", "Booster", "TurboBoost", "SuperBoost", "Rod" }, Picked);
            // The whole stock fits the twelve slots, so neither arrow can scroll it.
            Assert.False(Up);
            Assert.False(Down);
        }

        /// <summary>
        /// The stock's eleven types never fill the twelve slots, so the list is sent fourteen
        /// entries, as ShipBuilderGUI sends the stock, to let the arrows scroll.
        /// </summary>
        [Fact]
        public void ListDownScrollsOneRowAndTheSlotsThenPickFromThere()
        {
            string[] Types = { "Rod", "Booster", "SuperBoost", "TurboBoost", "OmegaRocket", "Blaster", "MiniBlaster" };
            SparePart[] Long = Types.Concat(Types).Select(T => new SparePart { TypeName = T, Icon = Icon(T), Quantity = 1 }).ToArray();
            string Top = null, Picked = null, Back = null;
            NewCore()
                .Do(G => G.Find("PartsList").Command("List", Long))
                .Wait(1)
                .Click("ListDown")
                .Do(G => Top = G.Find("Entry0").Texture.ToString())
                .Click("Entry0").Wait(1)
                .Do(G => Picked = NewPart(G).EntityType)
                .Click("ListUp")
                .Do(G => Back = G.Find("Entry0").Texture.ToString())
                .Play();
            Assert.Equal(Icon("SuperBoost"), Top);
            Assert.Equal("SuperBoost", Picked);
            Assert.Equal(Icon("Rod"), Back);
        }

        [Fact]
        public void APartIsAttachedAtTheChosenDiscAndAngle()
        {
            Vector[] DiscsShown = null;
            Vector Active = Vector.Empty;
            bool Rotate = true, Save = true, SaveAfter = false;
            Vector Shown = Vector.Empty, Placed = Vector.Empty;
            double Turn = 0;
            int Count = 0;
            string Left = null;
            NewCore()
                .Pick("Cannon")
                .Do(G => DiscsShown = Discs(G).Select(D => D.Location).ToArray())
                .MoveToWorld(G => new Vector(1.4, 0.3))
                .Do(G => Active = Discs(G).Single(D => D.Texture.ToString() == "ShipBuilder.PivotIndicatorActive").Location)
                .LeftClick()
                .Do(G => { Rotate = G.Find("PieceRotate").Visible; Save = G.Find("SaveShip").Visible; })
                .MoveToWorld(G => new Vector(1, 0) + Dir(90) * 3)
                .Do(G => Shown = NewPart(G).Location)
                .LeftClick()
                .Do(G => { Count = Ship(G).DesignEntities.Count; Placed = Part(G, 1).Location; Turn = Part(G, 1).Rotation; })
                .Do(G => { Left = Stock(G); SaveAfter = G.Find("SaveShip").Visible; })
                .Play();
            Assert.Equal(new[] { new Vector(-1, 0), new Vector(1, 0) }, DiscsShown);
            Assert.Equal(new Vector(1, 0), Active);
            Assert.False(Rotate);
            Assert.False(Save);
            Assert.Equal(new Vector(2, 0), Shown);
            Assert.Equal(2, Count);
            Assert.Equal(new Vector(2, 0), Placed);
            Assert.Equal(Math.PI / 2, Turn, 6);
            Assert.Contains("Cannon 1,", Left);
            Assert.True(SaveAfter);
        }

        [Fact]
        public void ACollidingAngleIsShownButRefused()
        {
            bool Bad = false, Good = true;
            int Count = 0, After = 0;
            NewCore()
                .Pick("Cannon")
                .MoveToWorld(G => new Vector(1.3, 0)).LeftClick()
                .MoveToWorld(G => new Vector(1, 0) + Dir(270) * 3)
                .Do(G => Bad = NewPart(G).BadAngle)
                .LeftClick()
                .Do(G => Count = Ship(G).DesignEntities.Count)
                .MoveToWorld(G => new Vector(1, 0) + Dir(60) * 3)
                .Do(G => Good = !NewPart(G).BadAngle)
                .LeftClick()
                .Do(G => After = Ship(G).DesignEntities.Count)
                .Play();
            Assert.True(Bad);
            Assert.Equal(1, Count);
            Assert.True(Good);
            Assert.Equal(2, After);
        }

        /// <summary>
        /// A cursor direction just short of a full turn rounds to step 24, which is step 0: a
        /// Cannon there would lie over the Rod already pointing straight up from the disc.
        /// </summary>
        [Fact]
        public void ACursorJustShortOfAFullTurnIsStepZero()
        {
            bool Bad = false;
            int Count = 0;
            NewCore()
                .Attach("Rod", new Vector(1, 0), 0)
                .Pick("Cannon")
                .MoveToWorld(G => new Vector(1.3, 0)).LeftClick()
                .MoveToWorld(G => new Vector(1, 0) + Dir(-5) * 3)
                .Do(G => Bad = NewPart(G).BadAngle)
                .LeftClick()
                .Do(G => Count = Ship(G).DesignEntities.Count)
                .Play();
            Assert.True(Bad);
            Assert.Equal(2, Count);
        }

        /// <summary>
        /// Each click on "Change Attachment Point" puts the next of the Omega Rocket's three points
        /// on the disc; on its last point, (1,0), pointing back over the core is refused.
        /// </summary>
        [Fact]
        public void ChangeAttachmentPointStepsThroughThePartsPoints()
        {
            List<double> Reach = new List<double>();
            bool Shown = false, Bad = false;
            Vector Disc = new Vector(1, 0);
            Action<GameRun> Record = G => Reach.Add(Math.Round(Vector.Distance(NewPart(G).Location, Disc), 6));
            NewCore()
                .Pick("OmegaRocket")
                .MoveToWorld(G => new Vector(1.3, 0)).LeftClick()
                .Do(G => Shown = G.Find("PieceRotate").Visible)
                .MoveToWorld(G => Disc + Dir(90) * 3).Do(Record)
                .Click("PieceRotate").MoveToWorld(G => Disc + Dir(90) * 3).Do(Record)
                .Click("PieceRotate").MoveToWorld(G => Disc + Dir(90) * 3).Do(Record)
                .MoveToWorld(G => Disc + Dir(270) * 3)
                .Do(G => Bad = NewPart(G).BadAngle)
                .Play();
            Assert.True(Shown);
            Assert.Equal(new[] { Math.Round(Math.Sqrt(3), 6), 1, 1 }, Reach);
            Assert.True(Bad);
        }

        /// <summary>
        /// Where two Rods meet by a Shield, every angle of a MiniBlaster collides.
        /// </summary>
        [Fact]
        public void ADiscWithNoRoomSaysSoAndStaysInPlacement()
        {
            Write("Ship Crowded\nCore 0 0 0 0 0 \nRod 0 1 0 21 0 \nShield 0 0 0 13 0 \nRod 1 1 1 16 0 \n\n");
            string Message = null;
            int DiscCount = 0;
            bool Hidden = false;
            EditFirst()
                .Pick("MiniBlaster")
                .MoveToWorld(G => new Vector(-0.414214, 1.414214)).LeftClick()
                .Do(G => { Message = Text(G, "MessageText"); DiscCount = Discs(G).Length; Hidden = !NewPart(G).Visible; })
                .Play();
            Assert.Equal("There is no room for this piece at the selected location.", Message);
            Assert.NotEqual(0, DiscCount);
            Assert.True(Hidden);
        }

        [Fact]
        public void TheRightButtonStepsBackOneStageAtATime()
        {
            List<string> Stages = new List<string>();
            Action<GameRun> Record = G => Stages.Add((NewPart(G) == null ? "none" : NewPart(G).Visible ? "shown" : "hidden")
                + " " + Discs(G).Length + " " + (Panel(G) == null ? "closed" : "open") + " " + G.Find("SaveShip").Visible);
            NewCore()
                .Pick("Cannon")
                .MoveToWorld(G => new Vector(1.3, 0)).LeftClick()
                .MoveToWorld(G => new Vector(1, 0) + Dir(90) * 3).Do(Record)
                .RightClick().Do(Record)
                .RightClick().Do(Record)
                .MoveToWorld(G => new Vector(0.2, 0.1)).LeftClick().Do(Record)
                .RightClick().Do(Record)
                .Play();
            Assert.Equal(new[] { "shown 0 open False", "hidden 2 open True", "none 0 closed True",
                "none 0 open True", "none 0 closed True" }, Stages);
        }

        [Fact]
        public void HoveringAPartMarksItAndAClickOpensItsPanel()
        {
            bool Yellow = false, White = false, Remove = false, CoreRemove = true;
            string Kind = null, Name = null, Mass = null;
            NewCore()
                .Attach("Cannon", new Vector(1, 0), 90)
                .MoveToWorld(G => new Vector(2.2, 0.1))
                .Do(G => Yellow = Box(G, "Yellow") != null)
                .LeftClick()
                .Do(G => { Kind = Panel(G).GetType().Name; Name = Text(G, "ViewPartName"); Mass = Text(G, "ViewPartMass"); })
                .Do(G => { White = Box(G, "White") != null; Remove = G.Find("VPRemove").Visible; })
                .MoveToWorld(G => new Vector(0.2, 0.1)).LeftClick()
                .Do(G => CoreRemove = G.Find("VPRemove").Visible)
                .Play();
            Assert.True(Yellow);
            Assert.Equal("WeaponPartGUI", Kind);
            Assert.Equal("Cannon", Name);
            Assert.Equal("Mass: 1", Mass);
            Assert.True(White);
            Assert.True(Remove);
            Assert.False(CoreRemove);
        }

        /// <summary>
        /// A part type given to the stock again merges into its entry, even behind another type
        /// of the same list order, as the TriCore stands behind the Rod.
        /// </summary>
        [Fact]
        public void AStockedPartTypeAddedAgainMergesIntoItsEntry()
        {
            ShipBuilderInventory Stock = new ShipBuilderInventory(null);
            Stock.AddPart("TriCore");
            Stock.AddPart("Rod");
            Stock.AddPart("TriCore");

            Assert.Equal(new[] { "Rod 1", "TriCore 2" }, Stock.List.Select(P => P.TypeName + " " + P.Quantity));
        }

        /// <summary>
        /// A Rod that holds a Cannon further out cannot be removed; once the Cannon is removed and
        /// back in stock, the Rod can go too.
        /// </summary>
        [Fact]
        public void RemoveTakesThePartOffAndReturnsItToTheStock()
        {
            bool RodRemove = true, RodLater = false;
            string Stock1 = null, Parts = null;
            int Count = 0;
            bool Closed = false;
            NewCore()
                .Attach("Rod", new Vector(1, 0), 90)
                .Attach("Cannon", new Vector(3, 0), 90)
                .MoveToWorld(G => new Vector(2, 0.1)).LeftClick()
                .Do(G => RodRemove = G.Find("VPRemove").Visible)
                .MoveToWorld(G => new Vector(4, 0.1)).LeftClick()
                .Click("VPRemove")
                .Do(G => { Count = Ship(G).DesignEntities.Count; Stock1 = Stock(G); Parts = Text(G, "PartCount"); Closed = Panel(G) == null; })
                .MoveToWorld(G => new Vector(2, 0.1)).LeftClick()
                .Do(G => RodLater = G.Find("VPRemove").Visible)
                .Play();
            Assert.False(RodRemove);
            Assert.Equal(2, Count);
            Assert.Contains("Cannon 2,", Stock1);
            Assert.Contains("Rod 7,", Stock1);
            Assert.Equal("2", Parts);
            Assert.True(Closed);
            Assert.True(RodLater);
        }

        /// <summary>
        /// A Booster pointing back on the left gets drive 1 and turn 1 when attached; the panel's
        /// buttons change both, and the markers follow.
        /// </summary>
        [Fact]
        public void AnEnginesDriveAndTurnAreSetInItsPanel()
        {
            int[] Auto = null, Set = null;
            bool Markers = false;
            NewCore()
                .Attach("Booster", new Vector(-1, 0), 180)
                .MoveToWorld(G => new Vector(-1, -0.9)).LeftClick()
                .Do(G => { Engine E = (Engine)Part(G, 1); Auto = new[] { E.DriveDir, E.DriveTurn }; })
                .Click("DriveReverse")
                .Click("TurnRight")
                .Do(G => { Engine E = (Engine)Part(G, 1); Set = new[] { E.DriveDir, E.DriveTurn }; })
                .Do(G => Markers = G.Find("DriveSelect").Location == G.Find("DriveReverse").Location
                    && G.Find("TurnSelect").Location == G.Find("TurnRight").Location)
                .Play();
            Assert.Equal(new[] { 1, 1 }, Auto);
            Assert.Equal(new[] { -1, -1 }, Set);
            Assert.True(Markers);
        }

        [Fact]
        public void AWeaponsAndATurboBoostsFireSlotAreSetInTheirPanels()
        {
            int Weapon = -1, Turbo = -1;
            bool Marker = false;
            NewCore()
                .Attach("Cannon", new Vector(1, 0), 90)
                .Attach("TurboBoost", new Vector(-1, 0), 180)
                .MoveToWorld(G => new Vector(2.2, 0.1)).LeftClick()
                .Click("Slot 2")
                .Do(G => { Weapon = Part(G, 1).UseButton; Marker = G.Find("SlotSelect").Location == G.Find("Slot 2").Location; })
                .MoveToWorld(G => new Vector(-1, -0.9)).LeftClick()
                .Click("Slot 3")
                .Do(G => Turbo = Part(G, 2).UseButton)
                .Play();
            Assert.Equal(2, Weapon);
            Assert.True(Marker);
            Assert.Equal(3, Turbo);
        }

        [Fact]
        public void TheShipIsRenamedInTheNameField()
        {
            string Name = null;
            bool Cursor = false, CursorAfter = true;
            NewCore()
                .Click("ShipName")
                .Do(G => Cursor = G.Find("InputCursor").Visible)
                .Press(Keys.Back).Press(Keys.Back).Press(Keys.Back).Press(Keys.Back)
                .Type("Arrow 23")
                .Press(Keys.Back)
                .Press(Keys.Enter)
                .Type("x")
                .Do(G => { Name = Text(G, "ShipName"); CursorAfter = G.Find("InputCursor").Visible; })
                .Play();
            Assert.True(Cursor);
            Assert.Equal("Arrow 2", Name);
            Assert.False(CursorAfter);
        }

        [Fact]
        public void TheStatsAndTheCentreOfMassFollowTheDesign()
        {
            List<string> Seen = new List<string>();
            Action<GameRun> Record = G => Seen.Add(Text(G, "PartCount") + " " + Text(G, "Mass") + " " + Text(G, "Health") + " "
                + G.Find("COMPointer").Texture.ToString().Replace("ShipBuilder.", ""));
            NewCore().Do(Record)
                .Attach("Cannon", new Vector(1, 0), 90).Do(Record)
                .Attach("Cannon", new Vector(-1, 0), 270).Do(Record)
                .Attach("MiniBlaster", new Vector(1, 0), 0).Do(Record)
                .Play();
            Assert.Equal(new[] { "1 2 20 COMGood", "2 3 40 COMRight", "3 4 60 COMGood", "4 4.5 75 COMRight" }, Seen);
        }

        /// <summary>
        /// Save stores the plan, with each part's angle, fire slot (set here while the Cannon is
        /// being placed) and engine drive and turn (set once the Booster is on), and Ship Select
        /// then shows the ship; Ships.data is written when the game quits.
        /// </summary>
        [Fact]
        public void SaveStoresThePlanAndShipSelectShowsTheShip()
        {
            bool Select = false, Edit = false;
            string Shown = null;
            NewCore()
                .Pick("Cannon")
                .Click("Slot 2")
                .MoveToWorld(G => new Vector(1.3, 0)).LeftClick()
                .MoveToWorld(G => new Vector(1, 0) + Dir(90) * 3).LeftClick()
                .Attach("Booster", new Vector(-1, 0), 180)
                .MoveToWorld(G => new Vector(-1, -0.9)).LeftClick()
                .Click("DriveReverse")
                .Click("TurnRight")
                .Click("ShipName")
                .Press(Keys.Back).Press(Keys.Back).Press(Keys.Back).Press(Keys.Back)
                .Type("Dart")
                .Press(Keys.Enter)
                .Click("SaveShip")
                .Wait(2)
                .Do(G => { Select = G.SS != null && G.SB == null; Shown = (string)G.Find("Ship Name").Query("Text"); })
                .Do(G => Edit = G.Find("EditShip").Visible)
                .Play();
            Assert.True(Select);
            Assert.Equal("Dart", Shown);
            Assert.True(Edit);
            Assert.Equal(new[] { "Ship Dart", "Core 0 0 0 0 0 ", "Cannon 0 1 0 6 2 ", "Booster 0 0 0 12 0 -1 -1", "" },
                File.ReadAllLines("Ships.data"));
        }

        [Fact]
        public void CancelReturnsToShipSelectWithoutSaving()
        {
            bool Select = false;
            string Shown = null;
            int Ships = -1;
            NewCore()
                .Attach("Cannon", new Vector(1, 0), 90)
                .Click("CancelShip")
                .Wait(2)
                .Do(G => { Select = G.SS != null && G.SB == null; Shown = (string)G.Find("Ship Name").Query("Text"); })
                .Do(G => Ships = ShipFile.ShipList().Length)
                .Play();
            Assert.True(Select);
            Assert.Equal("--New Ship--", Shown);
            Assert.Equal(0, Ships);
            // ShipFile's Changed flag is static and outlives an earlier test's save, so the file
            // may have been written, but with no ship in it.
            Assert.True(!File.Exists("Ships.data") || File.ReadAllText("Ships.data") == "");
        }

        /// <summary>
        /// Edit builds the saved plan in the builder, with its name, stats and the stock left over,
        /// and saving it unchanged writes the same plan back.
        /// </summary>
        [Fact]
        public void EditLoadsTheSavedPlanIntoTheBuilder()
        {
            string[] Saved = { "Ship Dart", "Core 0 0 0 0 0 ", "Cannon 0 1 0 6 2 ", "Booster 0 0 0 12 0 -1 -1", "" };
            File.WriteAllLines("Ships.data", Saved);
            string Name = null, Parts = null, Left = null;
            Vector Cannon = Vector.Empty;
            int Slot = 0, Drive = 0;
            EditFirst()
                .Do(G => { Name = Text(G, "ShipName"); Parts = Text(G, "PartCount"); Left = Stock(G); })
                .Do(G => { Cannon = Part(G, 1).Location; Slot = Part(G, 1).UseButton; Drive = ((Engine)Part(G, 2)).DriveDir; })
                .Click("SaveShip")
                .Wait(2)
                .Play();
            Assert.Equal("Dart", Name);
            Assert.Equal("3", Parts);
            Assert.Contains("Booster 1,", Left);
            Assert.Contains("Cannon 1,", Left);
            Assert.Equal(new Vector(2, 0), Cannon);
            Assert.Equal(2, Slot);
            Assert.Equal(-1, Drive);
            Assert.Equal(Saved, File.ReadAllLines("Ships.data"));
        }
    }

    /// <summary>
    /// Builder steps for the scripts: picking a part from the list and attaching it.
    /// </summary>
    static class BuilderSteps
    {
        /// <summary>
        /// The list slot that shows the part type's icon.
        /// </summary>
        internal static GUIEntity Entry(GameRun G, string Type)
        {
            string I = Icon(Type);
            for (int i = 0; i < 12; i++)
                if (G.Find("Entry" + i).Visible && G.Find("Entry" + i).Texture.ToString() == I)
                    return G.Find("Entry" + i);
            throw new Exception(Type + " is not in the list");
        }

        internal static GameRun.Script Pick(this GameRun.Script S, string Type)
        {
            return S.MoveTo(G => Entry(G, Type).Location).LeftClick();
        }

        /// <summary>
        /// Picks the part, clicks the disc and clicks again with the cursor 3 units from the disc
        /// in the direction given (degrees from +Y toward +X, as Angle counts).
        /// </summary>
        internal static GameRun.Script Attach(this GameRun.Script S, string Type, Vector Disc, double Degrees)
        {
            return S.Pick(Type)
                .MoveToWorld(G => Disc + Dir(Degrees) * 0.3).LeftClick()
                .MoveToWorld(G => Disc + Dir(Degrees) * 3).LeftClick();
        }

        internal static string Icon(string Type)
        {
            return ((ShipPart)Entity.Make(Type)).Icon;
        }

        internal static Vector Dir(double Degrees)
        {
            return (Vector)Angle.FromDegrees(Degrees);
        }
    }
}
