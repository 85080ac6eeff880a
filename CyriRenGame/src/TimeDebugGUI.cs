/*
 * Builds a small debug panel anchored at the top-left corner. It has a tinted background, one
 * right-aligned line named TestDT and ten left-aligned lines named Test0 to Test9. Test4 and Test5
 * show a waiting message until some other code replaces their text. The lines are reached only by
 * these names, so any code that fills them must use them exactly.
 */
namespace CyriRen
{
    class TimeDebugGUI : GUIGroup
    {
        public override void Deploy()
        {
            base.Deploy();

            // Scale is set before any child is made because the background copies the group's
            // Scale, 3.25 by 3, at the moment it is created.
            Scale = new Size(3.25, 3 );
            Position = GUIPosition.TopLeft;
            Alignment = GUIPosition.TopLeft;

            Make("GUIImage", new GUISettings { Scale = Scale, Texture = "#20000080" });
            // TestDT sits at Location 0, the lowest row, and is right-aligned so it reads apart
            // from the column of numbered lines.
            Make("GUIText", new GUISettings { Name = "TestDT", Scale = new Size(3, 0.25), Location = new Vector(0, 0), TextSize = 0.25, TextAlignment = GUIPosition.Right, Position = GUIPosition.TopLeft });

            // The ten lines step 0.25 apart, one TextSize each, from Test0 at 2.5 down to Test9 at
            // 0.25, which leaves room for TestDT as an eleventh row.
            Make("GUIText", new GUISettings { Name = "Test0", Scale = new Size(3, 0.25), Location = new Vector(0, 2.5), TextSize = 0.25, TextAlignment = GUIPosition.Left, Position = GUIPosition.TopLeft });
            Make("GUIText", new GUISettings { Name = "Test1", Scale = new Size(3, 0.25), Location = new Vector(0, 2.25), TextSize = 0.25, TextAlignment = GUIPosition.Left, Position = GUIPosition.TopLeft });
            Make("GUIText", new GUISettings { Name = "Test2", Scale = new Size(3, 0.25), Location = new Vector(0, 2), TextSize = 0.25, TextAlignment = GUIPosition.Left, Position = GUIPosition.TopLeft });
            Make("GUIText", new GUISettings { Name = "Test3", Scale = new Size(3, 0.25), Location = new Vector(0, 1.75), TextSize = 0.25, TextAlignment = GUIPosition.Left, Position = GUIPosition.TopLeft });
            // Test4 and Test5 start as a two-line placeholder, and the leading spaces push the
            // words inward on these left-aligned lines.
            Make("GUIText", new GUISettings { Name = "Test4", Scale = new Size(3, 0.25), Location = new Vector(0, 1.5), TextSize = 0.25, TextAlignment = GUIPosition.Left, Position = GUIPosition.TopLeft, Text = "   Collecting" });
            Make("GUIText", new GUISettings { Name = "Test5", Scale = new Size(3, 0.25), Location = new Vector(0, 1.25), TextSize = 0.25, TextAlignment = GUIPosition.Left, Position = GUIPosition.TopLeft, Text = "      Data..." });
            Make("GUIText", new GUISettings { Name = "Test6", Scale = new Size(3, 0.25), Location = new Vector(0, 1), TextSize = 0.25, TextAlignment = GUIPosition.Left, Position = GUIPosition.TopLeft });
            Make("GUIText", new GUISettings { Name = "Test7", Scale = new Size(3, 0.25), Location = new Vector(0, 0.75), TextSize = 0.25, TextAlignment = GUIPosition.Left, Position = GUIPosition.TopLeft });
            Make("GUIText", new GUISettings { Name = "Test8", Scale = new Size(3, 0.25), Location = new Vector(0, 0.5), TextSize = 0.25, TextAlignment = GUIPosition.Left, Position = GUIPosition.TopLeft });
            Make("GUIText", new GUISettings { Name = "Test9", Scale = new Size(3, 0.25), Location = new Vector(0, 0.25), TextSize = 0.25, TextAlignment = GUIPosition.Left, Position = GUIPosition.TopLeft });

        }
    }
}
