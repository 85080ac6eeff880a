/*
 * Drives the full game through GameRun scripts to check the pause menu that Escape opens over ship
 * select, the builder and flight. A script queues key presses, clicks, waits and Do steps, and
 * Play runs them in that order. Do lambdas copy game state into locals, and the asserts check
 * those locals once Play returns. The tests compare that state while the menu is open and after it
 * closes. They show the world stops and the screen below takes no input while paused, and gets its
 * input back afterwards.
 */
namespace CyriRen.Tests
{
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using Xunit;

    [Collection("Engine")]
    public class PauseTests : EngineDir
    {
        /// <summary>
        /// A ship with a core and a booster behind it that drives it forward.
        /// </summary>
        private const string Flyer = "Ship Flyer\r\nCore 0 0 0 0 0 \r\nBooster 0 0 0 12 0 1 0\r\n\r\n";

        private static double Spin(GameRun G)
        {
            // Single throws unless exactly one DesignShip is in the world, so the step fails if
            // the ship select view holds none or several.
            return (double)G.World.Entities.OfType<DesignShip>().Single().Rotation;
        }

        private static bool Paused(GameRun G)
        {
            // The game is taken as paused exactly while a gui element named PauseMenu can be
            // found.
            return G.Find("PauseMenu") != null;
        }

        private static Ship Flying(GameRun G)
        {
            return G.World.Entities.OfType<Ship>().Single();
        }

        [Fact]
        public void EscapeOverShipSelectStopsItUntilEscapeAgainAndGivesTheArrowsBack()
        {
            Write("Ships.data", ShipSelectTests.TwoShips);
            bool Open = false, Closed = false;
            // The before and after values start different from each other, so the equality asserts
            // can only pass if the Do steps really ran.
            double Time0 = 0, Time1 = 1, Spin0 = 0, Spin1 = 1;
            string WhilePaused = null, After = null;
            new GameRun.Script()
                .Wait(3).WaitSeconds(1)
                .Press(Keys.Escape)
                .Do(G => Open = Paused(G))
                .Do(G => { Time0 = G.World.Time; Spin0 = Spin(G); })
                .Click("Next Ship")
                .Press(Keys.Right)
                .WaitSeconds(1)
                .Do(G => { Time1 = G.World.Time; Spin1 = Spin(G); WhilePaused = ShipSelectTests.Shown(G); })
                .Press(Keys.Escape)
                .Do(G => Closed = !Paused(G))
                .Press(Keys.Right).WaitSeconds(1)
                .Do(G => After = ShipSelectTests.Shown(G))
                .Play();
            Assert.True(Open);
            Assert.Equal(Time0, Time1);
            Assert.Equal(Spin0, Spin1);
            Assert.Equal("Alpha", WhilePaused);
            Assert.True(Closed);
            Assert.Equal("Beta Two", After);
        }

        /// <summary>
        /// After the core is picked no part is selected; Down selects one, in the list's own way.
        /// </summary>
        [Fact]
        public void EscapeOverTheBuilderGivesThePartsListItsArrowsBack()
        {
            object WhilePaused = null, After = null;
            bool Open = false, Closed = false;
            new GameRun.Script()
                .Wait(3)
                .Click("NewShip").Wait(2)
                .Click("Entry0").Wait(2)
                .Press(Keys.Escape)
                .Do(G => Open = Paused(G))
                .Press(Keys.Down)
                .Do(G => WhilePaused = G.Find("PartsList").Query("Selection"))
                .Press(Keys.Escape)
                .Do(G => Closed = !Paused(G))
                .Press(Keys.Down)
                .Do(G => After = G.Find("PartsList").Query("Selection"))
                .Play();
            Assert.True(Open);
            Assert.Null(WhilePaused);
            Assert.True(Closed);
            Assert.NotNull(After);
        }

        /// <summary>
        /// The right button steps the builder back, but not while the menu is open over it.
        /// </summary>
        [Fact]
        public void TheBuilderTakesNoKeysWhileThePauseMenuIsOpen()
        {
            object Placing = null, After = null;
            new GameRun.Script()
                .Wait(3)
                .Click("NewShip").Wait(2)
                .Click("Entry0").Wait(2)
                .Press(Keys.Down)
                .Do(G => Placing = G.Find("PartsList").Query("Selection"))
                .Press(Keys.Escape)
                .RightClick()
                .Press(Keys.Escape)
                .Do(G => After = G.Find("PartsList").Query("Selection"))
                .Play();
            Assert.NotNull(Placing);
            // Same checks for the identical object, so the right click made while paused did not
            // step the builder back or change the selection.
            Assert.Same(Placing, After);
        }

        [Fact]
        public void ResumeInFlightHidesTheCursorAgainAndTheShipFliesOn()
        {
            Write("Ships.data", Flyer);
            bool Hidden = false, Shown = false, HiddenAgain = false, Closed = false;
            Vector Start = Vector.Empty, WhilePaused = Vector.Empty, After = Vector.Empty;
            // PlayShip starts flight with Flyer, the only saved ship, and Flying then finds its
            // single Ship.
            new GameRun.Script()
                .Wait(3).WaitSeconds(1)
                .Click("PlayShip").Wait(2)
                .Do(G => Hidden = !G.Find("Cursor").Visible)
                .Press(Keys.Escape)
                .Do(G => Shown = G.Find("Cursor").Visible)
                .Do(G => Start = Flying(G).Location)
                .Hold(Keys.W, 30)
                .Do(G => WhilePaused = Flying(G).Location)
                .Click("Resume")
                .Do(G => Closed = !Paused(G))
                .Do(G => HiddenAgain = !G.Find("Cursor").Visible)
                .Hold(Keys.W, 30)
                .Do(G => After = Flying(G).Location)
                .Play();
            Assert.True(Hidden);
            Assert.True(Shown);
            Assert.Equal(Start, WhilePaused);
            Assert.True(Closed);
            Assert.True(HiddenAgain);
            Assert.NotEqual(Start, After);
        }

        [Fact]
        public void MainMenuLeavesAFlightForShipSelect()
        {
            Write("Ships.data", Flyer);
            bool Select = false, Running = false;
            string Name = null;
            new GameRun.Script()
                .Wait(3).WaitSeconds(1)
                .Click("PlayShip").Wait(2)
                .Press(Keys.Escape)
                .Click("MainMenu").Wait(2)
                .Do(G => Select = G.SS != null && !Paused(G) && G.Find("Cursor").Visible)
                .WaitSeconds(1)
                .Do(G => Name = ShipSelectTests.Shown(G))
                .Do(G => Running = !G.World.Paused)
                .Play();
            Assert.True(Select);
            Assert.Equal("Flyer", Name);
            Assert.True(Running);
        }

        /// <summary>
        /// F4, the pause menu's Quit and the window's close button end the program as Exit does:
        /// Destroy runs, the deletion reaches Ships.data and the log ends.
        /// </summary>
        [Theory]
        [InlineData("F4")]
        [InlineData("MenuQuit")]
        [InlineData("Close")]
        public void EveryWayOutWritesShipsDataAndEndsTheLog(string Way)
        {
            Write("Ships.data", ShipSelectTests.TwoShips);
            bool Ran = false;
            GameRun.Script S = new GameRun.Script()
                .Wait(3).WaitSeconds(1)
                .Click("DeleteShip")
                .Click("ConfirmDelete")
                .WaitSeconds(1);
            if (Way == "F4")
                S.Press(Keys.F4);
            else if (Way == "MenuQuit")
                S.Press(Keys.Escape).Click("MenuQuit");
            else
                S.Do(G => G.CloseWindow());
            // Ran stays false only if the program ended during the last Wait, before the Do step
            // could run.
            S.Wait(5).Do(G => Ran = true).Play();
            Assert.False(Ran);
            // Line endings are brought to "\n" so the check holds whichever ending the file was
            // written with.
            Assert.Equal("Ship Beta Two\nTriCore 0 0 0 0 0 \n\n", File.ReadAllText("Ships.data").Replace("\r\n", "\n"));
            string[] Log = File.ReadAllLines(ShipSelectTests.LogName);
            Assert.StartsWith("Program ending.", Log[Log.Length - 1]);
        }
    }
}
