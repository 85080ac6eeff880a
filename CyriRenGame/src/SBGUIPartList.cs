using System;
using System.Collections.Generic;

namespace CyriRen
{
    class SBGUIPartList : GUIListFramework
    {
        public override void Deploy()
        {
            base.Deploy();

            // The list is three hexes wide and twelve tall: the frame edges sit at Y ±5.5, and the
            // slot rows run from 4.5 down to -4.5.
            Scale = new Size(3, 12);

            // Frame
            Make("GUIImage", new GUISettings { Texture = "ShipBuilder.HexEdge.UL", Location = new Vector(-1, 5.5) });
            Make("GUIImage", new GUISettings { Texture = "ShipBuilder.HexEdge.U", Location = new Vector(0, 5.5) });
            Make("GUIImage", new GUISettings { Texture = "ShipBuilder.HexEdge.UR", Location = new Vector(1, 5.5) });
            Make("GUIImage", new GUISettings { Texture = "ShipBuilder.HexEdge.DL", Location = new Vector(-1, -5.5) });
            Make("GUIImage", new GUISettings { Texture = "ShipBuilder.HexEdge.D", Location = new Vector(0, -5.5) });
            Make("GUIImage", new GUISettings { Texture = "ShipBuilder.HexEdge.DR", Location = new Vector(1, -5.5) });

            Make("GUIImage", new GUISettings { Texture = "ShipBuilder.HexEdge.L", Location = new Vector(-1.25, -4.5) });
            Make("GUIImage", new GUISettings { Texture = "ShipBuilder.HexEdge.L", Location = new Vector(-1.25, -3.5) });
            Make("GUIImage", new GUISettings { Texture = "ShipBuilder.HexEdge.L", Location = new Vector(-1.25, -2.5) });
            Make("GUIImage", new GUISettings { Texture = "ShipBuilder.HexEdge.L", Location = new Vector(-1.25, -1.5) });
            Make("GUIImage", new GUISettings { Texture = "ShipBuilder.HexEdge.L", Location = new Vector(-1.25, -0.5) });
            Make("GUIImage", new GUISettings { Texture = "ShipBuilder.HexEdge.L", Location = new Vector(-1.25, 0.5) });
            Make("GUIImage", new GUISettings { Texture = "ShipBuilder.HexEdge.L", Location = new Vector(-1.25, 1.5) });
            Make("GUIImage", new GUISettings { Texture = "ShipBuilder.HexEdge.L", Location = new Vector(-1.25, 2.5) });
            Make("GUIImage", new GUISettings { Texture = "ShipBuilder.HexEdge.L", Location = new Vector(-1.25, 3.5) });
            Make("GUIImage", new GUISettings { Texture = "ShipBuilder.HexEdge.L", Location = new Vector(-1.25, 4.5) });

            Make("GUIImage", new GUISettings { Texture = "ShipBuilder.HexEdge.R", Location = new Vector(1.25, -4.5) });
            Make("GUIImage", new GUISettings { Texture = "ShipBuilder.HexEdge.R", Location = new Vector(1.25, -3.5) });
            Make("GUIImage", new GUISettings { Texture = "ShipBuilder.HexEdge.R", Location = new Vector(1.25, -2.5) });
            Make("GUIImage", new GUISettings { Texture = "ShipBuilder.HexEdge.R", Location = new Vector(1.25, -1.5) });
            Make("GUIImage", new GUISettings { Texture = "ShipBuilder.HexEdge.R", Location = new Vector(1.25, -0.5) });
            Make("GUIImage", new GUISettings { Texture = "ShipBuilder.HexEdge.R", Location = new Vector(1.25, 0.5) });
            Make("GUIImage", new GUISettings { Texture = "ShipBuilder.HexEdge.R", Location = new Vector(1.25, 1.5) });
            Make("GUIImage", new GUISettings { Texture = "ShipBuilder.HexEdge.R", Location = new Vector(1.25, 2.5) });
            Make("GUIImage", new GUISettings { Texture = "ShipBuilder.HexEdge.R", Location = new Vector(1.25, 3.5) });
            Make("GUIImage", new GUISettings { Texture = "ShipBuilder.HexEdge.R", Location = new Vector(1.25, 4.5) });

            // Backing hexes fill the grid behind the slots. The outer columns at X ±0.75 sit on
            // half-unit rows and the middle column on whole-unit rows, so the middle column is
            // staggered by half a row.
            Make("HexBack", new GUISettings { Location = new Vector(-0.75, -4.5) });
            Make("HexBack", new GUISettings { Location = new Vector(-0.75, -3.5) });
            Make("HexBack", new GUISettings { Location = new Vector(-0.75, -2.5) });
            Make("HexBack", new GUISettings { Location = new Vector(-0.75, -1.5) });
            Make("HexBack", new GUISettings { Location = new Vector(-0.75, -0.5) });
            Make("HexBack", new GUISettings { Location = new Vector(-0.75, 0.5) });
            Make("HexBack", new GUISettings { Location = new Vector(-0.75, 1.5) });
            Make("HexBack", new GUISettings { Location = new Vector(-0.75, 2.5) });
            Make("HexBack", new GUISettings { Location = new Vector(-0.75, 3.5) });
            Make("HexBack", new GUISettings { Location = new Vector(-0.75, 4.5) });

            Make("HexBack", new GUISettings { Location = new Vector(0, -4) });
            Make("HexBack", new GUISettings { Location = new Vector(0, -3) });
            Make("HexBack", new GUISettings { Location = new Vector(0, -2) });
            Make("HexBack", new GUISettings { Location = new Vector(0, -1) });
            Make("HexBack", new GUISettings { Location = new Vector(0, 0) });
            Make("HexBack", new GUISettings { Location = new Vector(0, 1) });
            Make("HexBack", new GUISettings { Location = new Vector(0, 2) });
            Make("HexBack", new GUISettings { Location = new Vector(0, 3) });
            Make("HexBack", new GUISettings { Location = new Vector(0, 4) });

            Make("HexBack", new GUISettings { Location = new Vector(0.75, -4.5) });
            Make("HexBack", new GUISettings { Location = new Vector(0.75, -3.5) });
            Make("HexBack", new GUISettings { Location = new Vector(0.75, -2.5) });
            Make("HexBack", new GUISettings { Location = new Vector(0.75, -1.5) });
            Make("HexBack", new GUISettings { Location = new Vector(0.75, -0.5) });
            Make("HexBack", new GUISettings { Location = new Vector(0.75, 0.5) });
            Make("HexBack", new GUISettings { Location = new Vector(0.75, 1.5) });
            Make("HexBack", new GUISettings { Location = new Vector(0.75, 2.5) });
            Make("HexBack", new GUISettings { Location = new Vector(0.75, 3.5) });
            Make("HexBack", new GUISettings { Location = new Vector(0.75, 4.5) });

            // Scroll arrows
            Make("HexArrowUp", new GUISettings { Name = "ListUp", Location = new Vector(0, 5), Disable = true });
            Make("HexArrowDown", new GUISettings { Name = "ListDown", Location = new Vector(0, -5), Disable = true });

            // Select buttons
            Make("PartButtonLeft", new GUISettings { Name = "Entry0", Location = new Vector(0, 4.5) });
            Make("PartButtonRight", new GUISettings { Name = "Entry1", Location = new Vector(0, 4.5) });
            Make("PartButtonLeft", new GUISettings { Name = "Entry2", Location = new Vector(0, 3.5) });
            Make("PartButtonRight", new GUISettings { Name = "Entry3", Location = new Vector(0, 3.5) });
            Make("PartButtonLeft", new GUISettings { Name = "Entry4", Location = new Vector(0, 2.5) });
            Make("PartButtonRight", new GUISettings { Name = "Entry5", Location = new Vector(0, 2.5) });
            Make("PartButtonLeft", new GUISettings { Name = "Entry6", Location = new Vector(0, 1.5) });
            Make("PartButtonRight", new GUISettings { Name = "Entry7", Location = new Vector(0, 1.5) });
            Make("PartButtonLeft", new GUISettings { Name = "Entry8", Location = new Vector(0, 0.5) });
            Make("PartButtonRight", new GUISettings { Name = "Entry9", Location = new Vector(0, 0.5) });
            Make("PartButtonLeft", new GUISettings { Name = "Entry10", Location = new Vector(0, -0.5) });
            Make("PartButtonRight", new GUISettings { Name = "Entry11", Location = new Vector(0, -0.5) });
            Make("PartButtonLeft", new GUISettings { Name = "Entry12", Location = new Vector(0, -1.5) });
            Make("PartButtonRight", new GUISettings { Name = "Entry13", Location = new Vector(0, -1.5) });
            Make("PartButtonLeft", new GUISettings { Name = "Entry14", Location = new Vector(0, -2.5) });
            Make("PartButtonRight", new GUISettings { Name = "Entry15", Location = new Vector(0, -2.5) });
            Make("PartButtonLeft", new GUISettings { Name = "Entry16", Location = new Vector(0, -3.5) });
            Make("PartButtonRight", new GUISettings { Name = "Entry17", Location = new Vector(0, -3.5) });
            Make("PartButtonLeft", new GUISettings { Name = "Entry18", Location = new Vector(0, -4.5) });
            Make("PartButtonRight", new GUISettings { Name = "Entry19", Location = new Vector(0, -4.5) });

            // This must equal the number of EntryN buttons above.
            VisibleEntries = 20;
        }

        /// <summary>
        /// Unknown names fall through to the base handler, and every name handled here returns
        /// true.
        /// </summary>
        public override bool ClickEvent(string E)
        {
            switch (E)
            {
                // Each EntryN passes its slot number N and not an entry index; UpdateList shows
                // entry TopIndex + N in that slot.
                case "Entry0":
                    Select(0);
                    return true;
                case "Entry1":
                    Select(1);
                    return true;
                case "Entry2":
                    Select(2);
                    return true;
                case "Entry3":
                    Select(3);
                    return true;
                case "Entry4":
                    Select(4);
                    return true;
                case "Entry5":
                    Select(5);
                    return true;
                case "Entry6":
                    Select(6);
                    return true;
                case "Entry7":
                    Select(7);
                    return true;
                case "Entry8":
                    Select(8);
                    return true;
                case "Entry9":
                    Select(9);
                    return true;
                case "Entry10":
                    Select(10);
                    return true;
                case "Entry11":
                    Select(11);
                    return true;
                case "Entry12":
                    Select(12);
                    return true;
                case "Entry13":
                    Select(13);
                    return true;
                case "Entry14":
                    Select(14);
                    return true;
                case "Entry15":
                    Select(15);
                    return true;
                case "Entry16":
                    Select(16);
                    return true;
                case "Entry17":
                    Select(17);
                    return true;
                case "Entry18":
                    Select(18);
                    return true;
                case "Entry19":
                    Select(19);
                    return true;
                case "ListUp":
                    // A step of two is one whole row of the grid.
                    Scroll(-2);
                    return true;
                case "ListDown":
                    Scroll(2);
                    return true;

                default:
                    return base.ClickEvent(E);
            }
        }

        /// <summary>
        /// The bounds checks read SelectionIndex while Select is given a slot. Every move handler
        /// returns true even when nothing moves, so the event still counts as handled.
        /// </summary>
        public override bool MoveUpEvent(string Target)
        {
            // Up and down move by one row, two entries; in the top row or on the last row nothing
            // changes. Select takes a slot, so from the top shown row the list scrolls instead.
            if (SelectionIndex > 1)
                Select(StepRow(-2));

            return true;
        }
        public override bool MoveDownEvent(string Target)
        {
            // Moving down needs an entry two further on. With 7 entries, index 4 moves to 6, but
            // index 5 stays because the last row holds only index 6.
            if (SelectionIndex < Entries.Count - 2)
                Select(StepRow(2));

            return true;
        }
        public override bool MoveLeftEvent(string Target)
        {
            // Only the right column (odd index) can move left, and only the left column (even
            // index) can move right. The column comes from the parity of SelectionIndex, while the
            // step is applied to RelativeIndex.
            if (SelectionIndex > 0 && SelectionIndex % 2 == 1 )
                Select(RelativeIndex - 1);

            return true;
        }
        public override bool MoveRightEvent(string Target)
        {
            // With 7 entries, index 6 is even but 6 < 6 fails, so a lone entry in the last row
            // cannot move right.
            if (SelectionIndex < Entries.Count - 1 && SelectionIndex % 2 == 0 )
                Select(RelativeIndex + 1);

            return true;
        }

        protected void Select(int Index)
        {
            // Index is a slot position from 0 to 19. ListUpdate is raised as in the List command,
            // and nothing is redrawn here.
            RelativeIndex = Index;
            ListUpdate = true;

            // The pressed PartSelect input is raised before this list takes the GUI focus.
            InputEvent(InputTypes.Pressed, "PartSelect");
            GUI.SetFocus(this);
        }

        /// <summary>
        /// After base.UpdateList, every one of the VisibleEntries slots is refreshed from the
        /// window that starts at TopIndex.
        /// </summary>
        protected override void UpdateList()
        {
            base.UpdateList();

            // Setup entries
            for (int I = 0; I < VisibleEntries; I++)
            {
                // Slots past the end of Entries are hidden, so a short list leaves empty slots.
                // With 25 entries and TopIndex 6, slot 19 would be index 25 and is hidden.
                if (I + TopIndex >= Entries.Count)
                {
                    SendCommand("Entry" + I, "Hide");
                    continue;
                }

                SendCommand("Entry" + I, "Show");
                // Every visible slot loses its highlight first, so only the slot marked after the
                // loop ends up selected, and a left half also shows its button again.
                SendCommand("Entry" + I, "Clear Select");

                // A part with Quantity 0 stays visible but disabled. The cast expects every entry
                // to be a SparePart, which is all the List command adds.
                if (((SparePart)Entries[I + TopIndex]).Quantity == 0)
                    SendCommand("Entry" + I, "Disable");
                else
                    SendCommand("Entry" + I, "Enable");

                SendCommand("Entry" + I, "Icon", ((SparePart)Entries[I + TopIndex]).Icon);
                SendCommand("Entry" + I, "Quantity", ((SparePart)Entries[I + TopIndex]).Quantity);
            }

            // The selected slot is marked only after the loop, which would otherwise clear it
            // again.
            if (RelativeIndex >= 0 && RelativeIndex < TopIndex + VisibleEntries)
                SendCommand("Entry" + RelativeIndex, "Select");

            // Setup scrollers
            if (TopIndex == 0)
                SendCommand("ListUp", "Disable");
            else
                SendCommand("ListUp", "Enable");

            // ListUp above is off only at TopIndex 0. ListDown goes off once the shown window
            // reaches the end, as with 25 entries and TopIndex 6, where 6 + 20 ≥ 25.
            if (TopIndex + VisibleEntries >= Entries.Count)
                SendCommand("ListDown", "Disable");
            else
                SendCommand("ListDown", "Enable");
        }

        public override void Command(string Task, object Data)
        {
            switch (Task)
            {
                case "List":
                    // Only a SparePart array is accepted. Anything else, null included, goes to
                    // BadCommand and leaves the entries unchanged.
                    if (!(Data is SparePart[]))
                    {
                        BadCommand(Task, Data);
                        return;
                    }

                    // The new array replaces the entries outright instead of merging, and
                    // ListUpdate asks for the buttons to be rebuilt from it.
                    Entries.Clear();
                    foreach (SparePart S in (SparePart[])Data)
                        Entries.Add(S);

                    ListUpdate = true;
                    return;
            }

            base.Command(Task, Data);
        }
    }
}
