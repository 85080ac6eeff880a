/*
 * Builds the two halves of a part-list row. Each group stacks a clickable half-hex image, a hidden
 * highlight, an icon and a quantity label, and turns its own commands into commands on those
 * children. PBLImage and PBRImage each hit-test only their own half of a double-width hex, so a
 * left group and a right group can share one Location. Clicks on the inner Button are renamed to
 * the group's Name before they travel upward.
 */
using System;

namespace CyriRen
{
    public class PartButtonLeft : GUIGroup
    {
        public override void Deploy()
        {
            base.Deploy();

            Scale = new Size(1, 1);

            // The button and the highlight share Location and Scale, so the highlight covers the
            // button exactly when it is shown, and the icon sits further out on the same side.
            Make("PBLImage", new GUISettings { Name = "Button", Location = new Vector(-0.25, 0), Scale = new Size(2, 1) });
            Make("GUIImage", new GUISettings { Name = "Select", Texture = "ShipBuilder.HexPartLeft.Over", Location = new Vector(-0.25, 0), Scale = new Size(2, 1), Hide = true });
            Make("GUIImage", new GUISettings { Name = "Icon", Location = new Vector(-0.75, 0) });
            Make("GUIText", new GUISettings { Name = "Quantity", TextSize = 0.25, Location = new Vector(0, 0.25) });
        }

        public override void Command(string Task, object Data)
        {
            switch (Task)
            {
                case "Icon":
                    SendCommand("Icon", "Texture", (string)Data);
                    return;
                case "Quantity":
                    // Data must be an int here and a string for Icon, because any other type
                    // throws at the cast.
                    SendCommand("Quantity", "Text", (int)Data);
                    return;
                case "Select":
                    // The left half swaps its button out for the highlight, and Clear Select swaps
                    // it back, whereas the right half only lays the highlight over its button.
                    SendCommand("Select", "Show");
                    SendCommand("Button", "Hide");
                    return;
                case "Clear Select":
                    SendCommand("Select", "Hide");
                    SendCommand("Button", "Show");
                    return;
                case "Disable":
                case "Enable":
                    // This ends with break rather than return, so after the button the group's
                    // base Command also receives Disable or Enable.
                    SendCommand("Button", Task);
                    break;
            }

            base.Command(Task, Data);
        }

        public override bool InputEvent(InputTypes InputType, string Event)
        {
            // The child's event is re-raised under this group's Name, such as Entry4, which the
            // part list's ClickEvent turns into a slot number.
            if (Event == "Button")
                return InputEvent(InputType, Name);

            return base.InputEvent(InputType, Event);
        }
    }

    public class PartButtonRight : GUIGroup
    {
        public override void Deploy()
        {
            base.Deploy();

            Scale = new Size(2, 1);

            Make("PBRImage", new GUISettings { Name = "Button", Location = new Vector(0.25, 0), Scale = new Size(2, 1) });
            Make("GUIImage", new GUISettings { Name = "Select", Texture = "ShipBuilder.HexPartRight.Over", Location = new Vector(0.25, 0), Scale = new Size(2, 1), Hide = true });
            Make("GUIImage", new GUISettings { Name = "Icon", Location = new Vector(0.75, 0) });
            Make("GUIText", new GUISettings { Name = "Quantity", TextSize = 0.25, Location = new Vector(0, -.3125) });
        }

        public override void Command(string Task, object Data)
        {
            switch (Task)
            {
                case "Icon":
                    SendCommand("Icon", "Texture", (string)Data);
                    return;
                case "Quantity":
                    SendCommand("Quantity", "Text", (int)Data);
                    return;
                case "Select":
                    SendCommand("Select", "Show");
                    return;
                case "Clear Select":
                    SendCommand("Select", "Hide");
                    return;
                case "Disable":
                case "Enable":
                    SendCommand("Button", Task);
                    break;
            }

            base.Command(Task, Data);
        }

        public override bool InputEvent(InputTypes InputType, string Event)
        {
            if (Event == "Button")
                return InputEvent(InputType, Name);

            return base.InputEvent(InputType, Event);
        }
    }


    public class PBLImage : GUIButton
    {
        public override bool CursorOver(Vector Cursor)
        {
            // Delta is measured from the centre of the left half, because adding Scale.X / 4 moves
            // the origin left. With Scale (2, 1) that half is 1 wide, and any |X| ≥ 0.5 fails
            // outright. The diamond test 2 * (0.5 - |X|) then trims the corners, so Delta (-0.4,
            // 0.1) passes against a limit of 0.2 and Delta (-0.4, 0.3) fails.
            Vector Delta = Cursor - Location + new Vector(Scale.X / 4, 0);
            if (Math.Abs(Delta.X) >= Scale.X / 4 || Math.Abs(Delta.Y) >= Scale.Y / 2)
                return false;

            return (Math.Abs(Delta.Y) < 4 * Scale.Y / Scale.X * (0.5 - Math.Abs(Delta.X)));
        }

        public override void Deploy()
        {
            base.Deploy();

            Command("Textures", new string[] { "ShipBuilder.HexPartLeft.Normal", "ShipBuilder.HexPartLeft.Over", "ShipBuilder.HexPartLeft.Down", "ShipBuilder.HexPartLeft.Disabled" });
        }
    }
    public class PBRImage : GUIButton
    {
        public override bool CursorOver(Vector Cursor)
        {
            // This mirrors PBLImage: the origin shifts right by Scale.X / 4, so only the right
            // half of the image responds.
            Vector Delta = Cursor - Location + new Vector(-Scale.X / 4, 0);
            if (Math.Abs(Delta.X) >= Scale.X / 4 || Math.Abs(Delta.Y) >= Scale.Y / 2)
                return false;

            return (Math.Abs(Delta.Y) < 4 * Scale.Y / Scale.X * (0.5 - Math.Abs(Delta.X)));
        }

        public override void Deploy()
        {
            base.Deploy();

            Command("Textures", new string[] { "ShipBuilder.HexPartRight.Normal", "ShipBuilder.HexPartRight.Over", "ShipBuilder.HexPartRight.Down", "ShipBuilder.HexPartRight.Disabled" });
        }
    }
}
