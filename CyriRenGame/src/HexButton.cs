/*
 * Hex-shaped ship builder buttons. HexBack is a plain image pinned to the disabled hex texture.
 * Each HexButtonBase subclass gives GUIButton its texture set on Deploy and shares one narrowed
 * hit test.
 */
using System;

namespace CyriRen
{
    public class HexBack : GUIImage
    {
        protected override void Init()
        {
            base.Init();

            // This is set after base.Init, so it wins over any texture the base assigns.
            Texture = "ShipBuilder.HexButton.Disabled";
        }
    }

    public abstract class HexButtonBase : GUIButton
    {
        public override bool CursorOver(Vector Cursor)
        {
            if (!base.CursorOver(Cursor))
                return false;

            // This only runs once the inherited test has accepted the cursor, and it then cuts off
            // the corners so the shape tapers to points at left and right. With Scale (1, 1),
            // Delta (0.4, 0.3) gets a limit of 2 * 0.1 = 0.2 and is rejected, while Delta (0.2,
            // 0.3) gets 0.6 and passes.
            Vector Delta = Cursor - Location;
            return (Math.Abs(Delta.Y) < 2 * Scale.Y / Scale.X * (0.5 - Math.Abs(Delta.X)));
        }
    }
    public class HexButton : HexButtonBase
    {
        public override void Deploy()
        {
            base.Deploy();

            // The four textures are given in the order Normal, Over, Down, Disabled, and the arrow
            // and remove buttons keep the same order.
            Command("Textures", new string[] { "ShipBuilder.HexButton.Normal", "ShipBuilder.HexButton.Over", "ShipBuilder.HexButton.Down", "ShipBuilder.HexButton.Disabled" } );
        }
    }
    public class HexArrowUp : HexButtonBase
    {
        public override void Deploy()
        {
            base.Deploy();

            Command("Textures", new string[] { "ShipBuilder.HexArrowUp.Normal", "ShipBuilder.HexArrowUp.Over", "ShipBuilder.HexArrowUp.Down", "ShipBuilder.HexArrowUp.Disabled" });
        }
    }
    public class HexArrowDown : HexButtonBase
    {
        public override void Deploy()
        {
            base.Deploy();

            Command("Textures", new string[] { "ShipBuilder.HexArrowDown.Normal", "ShipBuilder.HexArrowDown.Over", "ShipBuilder.HexArrowDown.Down", "ShipBuilder.HexArrowDown.Disabled" });
        }
    }
    public class HexRemove : HexButtonBase
    {
        public override void Deploy()
        {
            base.Deploy();

            Command("Textures", new string[] { "ShipBuilder.HexRemove.Normal", "ShipBuilder.HexRemove.Over", "ShipBuilder.HexRemove.Down", "ShipBuilder.HexRemove.Disabled" });
        }
    }
}
