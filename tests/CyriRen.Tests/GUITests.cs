/*
 * Tests the engine's GUI canvas without a Universe, by making elements by class name on a 16 by 12
 * canvas and driving focus, cursor picking, list scrolling and selection, text entry, chained
 * settings and click bubbling. The nested subclasses reach into protected list members so a test
 * can fill, scroll and size a list directly, and ClickLog is a parent group that records what
 * bubbles up to it. Each test builds its own canvas through NewCanvas, so no GUI state passes from
 * one test to the next.
 */
namespace CyriRen.Tests
{
    using System.Collections.Generic;
    using Xunit;

    [Collection("Engine")]
    public class GUITests : EngineDir
    {
        /// <summary>
        /// A list as the game's lists drive it: entries and scrolling from the subclass.
        /// </summary>
        class TestList : GUIListFramework
        {
            public void Fill(params string[] Items)
            {
                Entries.Clear();
                Entries.AddRange(Items);
                // Set after the entries are replaced; the selection test calls Update after each
                // Fill so the list can bring its selection back within the new entries.
                ListUpdate = true;
            }
            public void ScrollBy(int Delta) { Scroll(Delta); }
            public int Top { get { return TopIndex; } }
            public int Visible { set { VisibleEntries = value; } }
        }

        /// <summary>
        /// The game's text list, with entries given by the test.
        /// </summary>
        class TestTextList : TextListBox
        {
            /// <summary>
            /// Unlike TestList.Fill, this appends to any entries already there.
            /// </summary>
            public void Fill(params string[] Items) { Entries.AddRange(Items); }
            public void ScrollBy(int Delta) { Scroll(Delta); }
            public int Visible { set { VisibleEntries = value; } }
        }

        /// <summary>
        /// Records the clicks that bubble up to it.
        /// </summary>
        class ClickLog : GUIGroup
        {
            public List<string> Clicks = new List<string>();
            public override bool ClickEvent(string Target)
            {
                Clicks.Add(Target);
                return true;
            }
        }

        /// <summary>
        /// A canvas without a Universe, 16 by 12 GUI units (a 4:3 window).
        /// </summary>
        static GUICanvas NewCanvas()
        {
            GUICanvas GUI = new GUICanvas(null);
            GUI.Scale = new Size(16, 12);
            return GUI;
        }

        [Fact]
        public void FocusReturnsToTheEarlierHolderThatStillStands()
        {
            GUICanvas GUI = NewCanvas();
            GUIEntity Menu = GUI.Make("GUIGroup", "Menu");
            GUIEntity Field = GUI.Make("GUITextEntryFramework", "Field");
            GUIEntity Pause = GUI.Make("GUIGroup", "Pause");

            GUI.SetFocus(Menu);
            GUI.SetFocus(Field);
            GUI.SetFocus(Pause);
            // Field goes while Pause holds focus, so the earlier holders are Field and then Menu;
            // the assertion shows focus skips the destroyed Field and lands on Menu.
            Field.Destroy();
            // Closing the pause menu destroys it, as Toggle Pause does.
            Pause.Destroy();

            Assert.Same(Menu, GUI.Focus);
        }

        [Fact]
        public void CursorPicksTheTopmostVisibleInteractiveElement()
        {
            GUICanvas GUI = NewCanvas();
            GUIGroup Screen = (GUIGroup)GUI.Make("GUIGroup", "Screen");
            Screen.Make("GUIButton", new GUISettings { Name = "Under", Location = new Vector(1.2, 0), Scale = 1 });
            GUIGroup Dialog = (GUIGroup)GUI.Make("GUIGroup", "Dialog");
            // All four elements sit at the same spot. Dialog is made after Screen, so its button
            // is on top; Hidden is hidden, and Picture, though made last, is an image, so neither
            // of them is picked.
            Dialog.Make("GUIButton", new GUISettings { Name = "Over", Location = new Vector(1.2, 0), Scale = 1 });
            Dialog.Make("GUIButton", new GUISettings { Name = "Hidden", Location = new Vector(1.2, 0), Scale = 1, Hide = true });
            Dialog.Make("GUIImage", new GUISettings { Name = "Picture", Location = new Vector(1.2, 0), Scale = 1 });

            // The input system gives the cursor in screen heights: 0.1 is 1.2 GUI units.
            Assert.Equal("Over", GUI.CheckCursorOver(new Vector(0.1, 0)).Name);
            // Hiding the group takes its children out of the search too, so Screen's button is the
            // one found.
            Dialog.Command("Hide");
            Assert.Equal("Under", GUI.CheckCursorOver(new Vector(0.1, 0)).Name);
        }

        [Fact]
        public void ScrollStopsAtBothEndsOfTheList()
        {
            TestList List = new TestList { GUI = NewCanvas(), Visible = 2 };
            List.Fill("a", "b", "c", "d", "e");

            // Five entries with two visible give a last top row of 5 - 2 = 3, so scrolling by 10
            // stops there, and scrolling back by 10 stops at 0.
            List.ScrollBy(10);
            Assert.Equal(3, List.Top);
            List.ScrollBy(-10);
            Assert.Equal(0, List.Top);
        }

        [Fact]
        public void SelectionPastTheEndOfAShorterListMovesToTheLastEntry()
        {
            TestList List = new TestList { GUI = NewCanvas() };
            List.Fill("a", "b", "c", "d");
            // Indexes start at 0, so 3 is "d".
            List.Command("Index", 3);
            List.Update(0);
            Assert.Equal("d", List.Query("Selection"));

            // Index 3 is now past the end of the two entries, so after Update the selection is the
            // last one, index 1, "b".
            List.Fill("a", "b");
            List.Update(0);

            Assert.Equal("b", List.Query("Selection"));
            // An index of -1 clears the selection.
            List.Command("Index", -1);
            Assert.Null(List.Query("Selection"));
        }

        /// <summary>
        /// In a scrolled text list the arrow keys move the selection one entry, and scroll the
        /// list past its shown rows.
        /// </summary>
        [Fact]
        public void ArrowKeysMoveOneEntryInAScrolledTextList()
        {
            TestTextList List = new TestTextList { GUI = NewCanvas(), Visible = 2 };
            List.Fill("a", "b", "c", "d", "e");
            // The top row is now "c", and Index 0 picks the first shown row, so "c" is selected
            // before the first key.
            List.ScrollBy(2);
            List.Command("Index", 0);

            List.MoveDownEvent("");
            Assert.Equal("d", List.Query("Selection"));
            List.MoveDownEvent("");
            Assert.Equal("e", List.Query("Selection"));
            // The selection goes from "e" up through "d" and "c" to "b", which is above the shown
            // rows.
            List.MoveUpEvent("");
            List.MoveUpEvent("");
            List.MoveUpEvent("");
            Assert.Equal("b", List.Query("Selection"));
        }

        [Fact]
        public void TypingAndBackspaceEditTheFocusedText()
        {
            GUICanvas GUI = NewCanvas();
            GUIEntity Field = GUI.Make("GUITextEntryFramework", "ShipName");
            Field.Command("Text", "Ab");
            GUI.SetFocus(Field);

            // As the input system sends typed keys to the focused element.
            GUI.Focus.TextCharacter('c');
            // "Ab" plus 'c' is "Abc", and two backspaces leave "A".
            GUI.Focus.TextBackspace();
            GUI.Focus.TextBackspace();
            Assert.Equal("A", Field.Query("Text"));
            GUI.Focus.TextBackspace();
            // The second backspace meets empty text and leaves it empty.
            GUI.Focus.TextBackspace();
            Assert.Equal("", Field.Query("Text"));
        }

        [Fact]
        public void ChainedSetKeepsEverySetting()
        {
            GUICanvas GUI = NewCanvas();
            GUIGroup Screen = (GUIGroup)GUI.Make("GUIGroup", "Screen");

            // Each Set runs its lambda on the same settings and hands them back, so every setting
            // in the chain holds.
            GUIEntity E = Screen.Make("GUIButton", new GUISettings()
                .Set(n => n.Name = "Quit")
                .Set(n => n.Scale = new Size(2, .75))
                .Set(n => n.Position = GUIPosition.Bottom_Right));

            Assert.Equal("Quit", E.Name);
            Assert.Equal(new Size(2, .75), E.Scale);
            // Only Position is given, so Alignment copies it and the button sits inside the corner.
            Assert.Equal(GUIPosition.BottomRight, E.Alignment);
            // The canvas's half sizes are 8 and 6 and the button's are 1 and 0.375, so the
            // button's centre is at (8 - 1, 6 - 0.375) = (7, 5.625).
            Assert.Equal(new Vector(7, 5.625), E.Location);
        }

        [Fact]
        public void ClickRaisedByAListReachesItsParentsClickEvent()
        {
            ClickLog Parent = new ClickLog { GUI = NewCanvas() };
            TestList List = new TestList();
            // The list has no canvas of its own. Added under Parent, it has a parent for the click
            // to bubble up to.
            Parent.AddChild(List);

            // As PartInventoryList.Select raises PartSelect.
            List.InputEvent(InputTypes.Click, "PartSelect");

            Assert.Equal(new[] { "PartSelect" }, Parent.Clicks);
        }
    }
}
