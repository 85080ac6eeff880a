/*
 * Drives the full game through GameRun scripts to check the ship select screen. It browses saved
 * ships with the arrows and keys, opens the builder to create or edit, deletes with a confirm box
 * and writes Ships.data on exit. Tests write Ships.data first and then play a script of clicks,
 * key presses and waits. Do steps read gui text into locals that the asserts check after Play
 * returns. Shown and LogName are shared with the pause tests.
 */
namespace CyriRen.Tests
{
    using System.Collections.Generic;
    using System.IO;
    using System.Windows.Forms;
    using Xunit;

    [Collection("Engine")]
    public class ShipSelectTests : EngineDir
    {
        /// <summary>
        /// Two saved ships in ShipFile's format: a header, one plan line per part and a blank line.
        /// </summary>
        internal const string TwoShips = "Ship Alpha\r\nCore 0 0 0 0 0 \r\n\r\nShip Beta Two\r\nTriCore 0 0 0 0 0 \r\n\r\n";

        internal static string Shown(GameRun G)
        {
            // Reads the name that ship select shows through the "Ship Name" element's Text.
            return (string)G.Find("Ship Name").Query("Text");
        }

        internal static string LogName
        {
            // The log is named after the running executable, with ".log" in place of its
            // extension.
            get { return Path.GetFileNameWithoutExtension(Application.ExecutablePath) + ".log"; }
        }

        [Fact]
        public void FirstRunWritesTheGameDefaultsAndOpensShipSelect()
        {
            File.Delete(IniName);
            // Edit starts true, so the false assert only passes if the Do step really found the
            // Edit button hidden.
            bool Select = false, Create = false, Edit = true;
            new GameRun.Script()
                .Wait(3)
                .Do(G => Select = G.SS != null && G.Find("SSGUI") != null)
                .Do(G => Create = G.Find("NewShip").Visible)
                .Do(G => Edit = G.Find("EditShip").Visible)
                .Play();
            Assert.True(Select);
            Assert.True(Create);
            Assert.False(Edit);
            string Ini = File.ReadAllText(IniName);
            Assert.Contains("System Exit\tF4", Ini);
            Assert.Contains("Escape\tPress Escape", Ini);
            Assert.Contains("Resolution\t1024x768", Ini);
        }

        [Fact]
        public void NextAndPrevArrowsBrowseThroughTheNewShipSlot()
        {
            Write("Ships.data", TwoShips);
            List<string> Names = new List<string>();
            new GameRun.Script()
                .Wait(3)
                .WaitSeconds(1)
                .Do(G => Names.Add(Shown(G)))
                .Click("Next Ship").WaitSeconds(1).Do(G => Names.Add(Shown(G)))
                .Click("Next Ship").WaitSeconds(1).Do(G => Names.Add(Shown(G)))
                .Click("Next Ship").WaitSeconds(1).Do(G => Names.Add(Shown(G)))
                .Click("Prev Ship").WaitSeconds(1).Do(G => Names.Add(Shown(G)))
                .Play();
            // Browsing runs in a ring: the saved ships in file order, then the --New Ship-- slot,
            // then back to Alpha. Prev from Alpha wraps round to the slot.
            Assert.Equal(new[] { "Alpha", "Beta Two", "--New Ship--", "Alpha", "--New Ship--" }, Names);
        }

        [Fact]
        public void LeftAndRightKeysBrowseShips()
        {
            Write("Ships.data", TwoShips);
            List<string> Names = new List<string>();
            new GameRun.Script()
                .Wait(3)
                .WaitSeconds(1)
                .Press(Keys.Left).WaitSeconds(1).Do(G => Names.Add(Shown(G)))
                .Press(Keys.Left).WaitSeconds(1).Do(G => Names.Add(Shown(G)))
                .Press(Keys.Right).WaitSeconds(1).Do(G => Names.Add(Shown(G)))
                .Play();
            // Left steps back as Prev does and Right steps on as Next does. So two Lefts from
            // Alpha reach Beta Two through the slot, and Right returns to it.
            Assert.Equal(new[] { "--New Ship--", "Beta Two", "--New Ship--" }, Names);
        }

        /// <summary>
        /// A click while the ship still slides in is ignored.
        /// </summary>
        [Fact]
        public void BrowsingWaitsForTheSlideToEnd()
        {
            Write("Ships.data", TwoShips);
            string Name = null;
            // Without a WaitSeconds after start-up, the first ship is still sliding in when Next
            // Ship is clicked.
            new GameRun.Script()
                .Wait(3)
                .Click("Next Ship")
                .WaitSeconds(1)
                .Do(G => Name = Shown(G))
                .Play();
            Assert.Equal("Alpha", Name);
        }

        [Fact]
        public void CreateOpensTheBuilderOnTheNewShipSlot()
        {
            // This local hides the static Shown, so the step reads the Text directly.
            string Shown = null;
            bool Builder = false;
            new GameRun.Script()
                .Wait(3)
                .Do(G => Shown = (string)G.Find("Ship Name").Query("Text"))
                .Click("NewShip")
                .Wait(2)
                .Do(G => Builder = G.SB != null && G.SS == null)
                .Play();
            Assert.Equal("--New Ship--", Shown);
            Assert.True(Builder);
            Assert.True(File.Exists(IniName));
        }

        [Fact]
        public void EditOpensTheBuilderOnTheShownShip()
        {
            Write("Ships.data", TwoShips);
            string Name = null, Parts = null;
            new GameRun.Script()
                .Wait(3).WaitSeconds(1)
                .Click("Next Ship").WaitSeconds(1)
                .Click("EditShip")
                .Wait(2)
                .Do(G => Name = (string)G.Find("ShipName").Query("Text"))
                .Do(G => Parts = (string)G.Find("PartCount").Query("Text"))
                .Play();
            Assert.Equal("Beta Two", Name);
            // Beta Two has one part line, TriCore, so the builder counts one part.
            Assert.Equal("1", Parts);
        }

        [Fact]
        public void DeleteYesRemovesTheShipAndExitWritesShipsData()
        {
            // The last ship has no parts, as a ship saved with an empty plan.
            Write("Ships.data", TwoShips + "Ship Empty\r\n");
            bool Asked = false, Ran = false;
            string After = null;
            new GameRun.Script()
                .Wait(3).WaitSeconds(1)
                .Click("DeleteShip")
                .Do(G => Asked = G.Find("ConfirmDeleteBox").Visible)
                .Click("ConfirmDelete")
                .WaitSeconds(1)
                .Do(G => After = Shown(G))
                .Click("Quit")
                .Wait(5)
                .Do(G => Ran = true)
                .Play();
            Assert.True(Asked);
            Assert.Equal("Beta Two", After);
            Assert.False(Ran);
            // Line endings are brought to "\r\n" before comparing. Empty, saved with no parts and
            // no blank line, comes back with its header followed by a blank line.
            Assert.Equal("Ship Beta Two\r\nTriCore 0 0 0 0 0 \r\n\r\nShip Empty\r\n\r\n", File.ReadAllText("Ships.data").Replace("\r\n", "\n").Replace("\n", "\r\n"));
            string[] Log = File.ReadAllLines(LogName);
            Assert.StartsWith("Program ending.", Log[Log.Length - 1]);
        }

        /// <summary>
        /// Yes clicked while the shown ship still slides in deletes that ship and shows the next.
        /// </summary>
        [Fact]
        public void DeleteDuringASlideShowsTheNextShip()
        {
            Write("Ships.data", TwoShips + "Ship Gamma\r\nCore 0 0 0 0 0 \r\n\r\n");
            string After = null;
            new GameRun.Script()
                .Wait(3).WaitSeconds(1)
                .Click("Next Ship")
                .Click("DeleteShip")
                .Click("ConfirmDelete")
                .WaitSeconds(1)
                .Do(G => After = Shown(G))
                .Click("DeleteShip")
                .Click("ConfirmDelete")
                .WaitSeconds(1)
                .Play();
            // The delete hits Beta Two, which was still sliding in, so Gamma is shown next. The
            // second delete then removes Gamma and leaves only Alpha.
            Assert.Equal("Gamma", After);
            Assert.Equal("Ship Alpha\r\nCore 0 0 0 0 0 \r\n\r\n", File.ReadAllText("Ships.data").Replace("\r\n", "\n").Replace("\n", "\r\n"));
        }

        /// <summary>
        /// No keeps the ship; with nothing saved or deleted, quitting leaves Ships.data as it was.
        /// </summary>
        [Fact]
        public void DeleteNoKeepsTheShipAndShipsDataIsNotRewritten()
        {
            // This text uses "\n" and no blank lines, unlike the form a rewrite gives, so an exact
            // match shows the file was not written again.
            string Hand = "Ship Alpha\nCore 0 0 0 0 0 \nShip Beta Two\nTriCore 0 0 0 0 0 \n";
            Write("Ships.data", Hand);
            bool Closed = false;
            string After = null;
            new GameRun.Script()
                .Wait(3).WaitSeconds(1)
                .Click("DeleteShip")
                .Click("CancelDelete")
                .WaitSeconds(1)
                .Do(G => Closed = !G.Find("ConfirmDeleteBox").Visible)
                .Do(G => After = Shown(G))
                .Play();
            Assert.True(Closed);
            Assert.Equal("Alpha", After);
            Assert.Equal(Hand, File.ReadAllText("Ships.data"));
        }

        [Fact]
        public void SavingANewShipAddsItAndQuitWritesShipsData()
        {
            Write("Ships.data", TwoShips);
            string Back = null;
            new GameRun.Script()
                .Wait(3).WaitSeconds(1)
                .Press(Keys.Left).WaitSeconds(1)
                .Click("NewShip").Wait(2)
                .Click("Entry0").Wait(2)
                .Click("SaveShip").Wait(2)
                .WaitSeconds(1)
                .Do(G => Back = Shown(G))
                .Play();
            // The new ship gets the name "Ship" and is shown on return to ship select.
            Assert.Equal("Ship", Back);
            // The new ship is appended after the existing two, in the same header, part line and
            // blank line form.
            Assert.Equal(TwoShips + "Ship Ship\r\nCore 0 0 0 0 0 \r\n\r\n", File.ReadAllText("Ships.data").Replace("\r\n", "\n").Replace("\n", "\r\n"));
        }
    }
}
