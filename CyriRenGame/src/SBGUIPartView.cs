/*
 * Builds the ship builder's part panel in one Deploy pass through Make calls, each with a
 * GUISettings. The panel has a frame of edge images, three staggered columns of hex cells, a title
 * strip, a hidden ActiveView group with the part's icon, name, mass and health fields, and a
 * disabled remove button. Scale is set first because ActiveView reads it. Nothing here fills in
 * part data, so the named fields start with no texture or text.
 */
using CyriRen;

namespace CyriRen
{
    class SBGUIPartView : GUIGroup
    {
        public override void Deploy()
        {
            base.Deploy();
            // ActiveView below reads this Scale, so it must be assigned before that Make call; if
            // it moved later, ActiveView would get whatever Scale held before.
            Scale = new Size(3, 12);
            // Top edge: corner pieces at x = -1 and 1, with a straight piece between them, all at
            // y = 5.5.
            Make("GUIImage", new GUISettings {
                Texture = "ShipBuilder.HexEdge.UL", Location = new Vector(-1, 5.5)});
            Make("GUIImage", new GUISettings {
                Texture = "ShipBuilder.HexEdge.U", Location = new Vector(0, 5.5)});
            Make("GUIImage", new GUISettings{
                Texture = "ShipBuilder.HexEdge.UR", Location = new Vector(1, 5.5)});
            // The bottom edge mirrors the top at y = -5.5.
            Make("GUIImage", new GUISettings {
                Texture = "ShipBuilder.HexEdge.DL", Location = new Vector(-1, -5.5)});
            Make("GUIImage", new GUISettings {
                Texture = "ShipBuilder.HexEdge.D", Location = new Vector(0, -5.5)});
            Make("GUIImage", new GUISettings {
                Texture = "ShipBuilder.HexEdge.DR", Location = new Vector(1, -5.5)});
            
                // Left side: ten L pieces at x = -1.25, one per unit from y = -4.5 to 4.5, filling
                // the gap between the corners at 5.5 and -5.5.
                Make("GUIImage", new GUISettings{
                    Texture = "ShipBuilder.HexEdge.L", Location = new Vector(-1.25, -4.5)});
                Make("GUIImage", new GUISettings{
                    Texture = "ShipBuilder.HexEdge.L", Location = new Vector(-1.25, -3.5)});
                Make("GUIImage", new GUISettings{
                    Texture = "ShipBuilder.HexEdge.L", Location = new Vector(-1.25, -2.5)});
                Make("GUIImage", new GUISettings{
                    Texture = "ShipBuilder.HexEdge.L", Location = new Vector(-1.25, -1.5)});
                Make("GUIImage", new GUISettings{
                    Texture = "ShipBuilder.HexEdge.L", Location = new Vector(-1.25, -.5)});
                Make("GUIImage", new GUISettings{
                    Texture = "ShipBuilder.HexEdge.L", Location = new Vector(-1.25, .5)});
                Make("GUIImage", new GUISettings{
                    Texture = "ShipBuilder.HexEdge.L", Location = new Vector(-1.25, 1.5)});
                Make("GUIImage", new GUISettings{
                    Texture = "ShipBuilder.HexEdge.L", Location = new Vector(-1.25, 2.5)});
                Make("GUIImage", new GUISettings{
                    Texture = "ShipBuilder.HexEdge.L", Location = new Vector(-1.25, 3.5)});
                Make("GUIImage", new GUISettings{
                    Texture = "ShipBuilder.HexEdge.L", Location = new Vector(-1.25, 4.5)});
                
                // The right side mirrors the left at x = 1.25, using R pieces.
                Make("GUIImage", new GUISettings{
                    Texture = "ShipBuilder.HexEdge.R", Location = new Vector(1.25, -4.5)});
                Make("GUIImage", new GUISettings{
                    Texture = "ShipBuilder.HexEdge.R", Location = new Vector(1.25, -3.5)});
                Make("GUIImage", new GUISettings{
                    Texture = "ShipBuilder.HexEdge.R", Location = new Vector(1.25, -2.5)});
                Make("GUIImage", new GUISettings{
                    Texture = "ShipBuilder.HexEdge.R", Location = new Vector(1.25, -1.5)});
                Make("GUIImage", new GUISettings{
                    Texture = "ShipBuilder.HexEdge.R", Location = new Vector(1.25, -.5)});
                Make("GUIImage", new GUISettings{
                    Texture = "ShipBuilder.HexEdge.R", Location = new Vector(1.25, .5)});
                Make("GUIImage", new GUISettings{
                    Texture = "ShipBuilder.HexEdge.R", Location = new Vector(1.25, 1.5)});
                Make("GUIImage", new GUISettings{
                    Texture = "ShipBuilder.HexEdge.R", Location = new Vector(1.25, 2.5)});
                Make("GUIImage", new GUISettings{
                    Texture = "ShipBuilder.HexEdge.R", Location = new Vector(1.25, 3.5)});
                Make("GUIImage", new GUISettings{
                    Texture = "ShipBuilder.HexEdge.R", Location = new Vector(1.25, 4.5)});

                // Left column at x = -0.75 on half-unit rows -4.5 to 4.5. The top two rows are
                // HexStatic images and the other eight are HexBack cells; they are made out of
                // order, but the set covers every row.
                Make("GUIImage", new GUISettings { Texture = "ShipBuilder.HexStatic", Location = new Vector(-0.75,4.5) });
                Make("GUIImage", new GUISettings { Texture = "ShipBuilder.HexStatic", Location = new Vector(-0.75,3.5) });
                Make("HexBack", new GUISettings {Location = new Vector(-0.75,-2.5)});
                Make("HexBack", new GUISettings {Location = new Vector(-0.75,-1.5)});
                Make("HexBack", new GUISettings {Location = new Vector(-0.75,-0.5)});
                Make("HexBack", new GUISettings {Location = new Vector(-0.75,.5)});
                Make("HexBack", new GUISettings { Location = new Vector(-0.75, 1.5) });
                Make("HexBack", new GUISettings { Location = new Vector(-0.75, 2.5) });
                Make("HexBack", new GUISettings { Location = new Vector(-0.75, -3.5) });
                Make("HexBack", new GUISettings { Location = new Vector(-0.75, -4.5) });
            
                // Center column at x = 0 on whole-unit rows -4 to 5, half a row off the side
                // columns so the hexes interlock. It again has two HexStatic cells on top and
                // eight HexBack cells below.
                Make("GUIImage", new GUISettings { Texture = "ShipBuilder.HexStatic", Location = new Vector(0, 5) });
                Make("GUIImage", new GUISettings { Texture = "ShipBuilder.HexStatic", Location = new Vector(0, 4) });
                Make("HexBack", new GUISettings {Location = new Vector(0,-3)});
                Make("HexBack", new GUISettings {Location = new Vector(0,-2)});
                Make("HexBack", new GUISettings {Location = new Vector(0,-1)});
                Make("HexBack", new GUISettings {Location = new Vector(0,0)});
                Make("HexBack", new GUISettings {Location = new Vector(0,1)});
                Make("HexBack", new GUISettings {Location = new Vector(0,2)});
                Make("HexBack", new GUISettings {Location = new Vector(0,3)});
                Make("HexBack", new GUISettings {Location = new Vector(0,-4)});

                // The right column mirrors the left at x = 0.75.
                Make("GUIImage", new GUISettings { Texture = "ShipBuilder.HexStatic", Location = new Vector(0.75, 4.5) });
                Make("GUIImage", new GUISettings { Texture = "ShipBuilder.HexStatic", Location = new Vector(0.75, 3.5) });
                Make("HexBack", new GUISettings { Location = new Vector(0.75, -2.5) });
                Make("HexBack", new GUISettings { Location = new Vector(0.75, -1.5) });
                Make("HexBack", new GUISettings { Location = new Vector(0.75, -.5) });
                Make("HexBack", new GUISettings { Location = new Vector(0.75, .5) });
                Make("HexBack", new GUISettings { Location = new Vector(0.75, 1.5) });
                Make("HexBack", new GUISettings { Location = new Vector(0.75, 2.5) });
                Make("HexBack", new GUISettings { Location = new Vector(0.75, -3.5) });
                Make("HexBack", new GUISettings { Location = new Vector(0.75, -4.5) });

                // Title strip, 2 wide and 0.5 tall, at y = 4.75, the same spot that ViewPartName
                // uses.
                Make("GUIImage", new GUISettings {
                    Texture = "ShipBuilder.HexPartTitle", Location = new Vector(0, 4.75), Scale = new Size(2,.5)});
                // Starts hidden, and is made before the six elements that give it as their Parent.
                Make("GUIGroup", new GUISettings {
                    Name = "ActiveView", Scale = Scale, Hide = true});

                // The icon sits on the center column's upper HexStatic cell at (0, 4) with scale 1
                // and has no texture yet.
                Make("GUIImage", new GUISettings {
                    Name = "ViewPartIcon", Location = new Vector(0, 4), Scale = 1, Parent = "ActiveView"});
                // The name text covers the title strip at y = 4.75 and is slightly wider (2.5)
                // than the strip (2).
                Make("GUIText", new GUISettings {
                    Name = "ViewPartName", TextSize = 0.25, Location = new Vector(0, 4.75), Scale = new Size(2.5, 0.3)
                    , Parent = "ActiveView"});
                // The weight and armor icons sit on the upper side HexStatic cells at (-0.75, 3.5)
                // and (0.75, 3.5).
                Make("GUIImage", new GUISettings
                {
                    Texture = "ShipBuilder.PartViewIcons.Weight", Location = new Vector(-0.75, 3.5), Parent = "ActiveView"
                });
                Make("GUIImage", new GUISettings
                {
                    Texture = "ShipBuilder.PartViewIcons.Armor", Location = new Vector(0.75,3.5), Parent = "ActiveView"
                });
                // The mass and health texts share the exact locations of the weight and armor
                // icons, so each value is placed on its icon's cell.
                Make("GUIText", new GUISettings {
                    Name = "ViewPartMass", Location = new Vector(-0.75, 3.5), Scale = new Size(1, 0.3)
                    , Parent = "ActiveView", TextSize = 0.25});
                Make("GUIText", new GUISettings {
                    Name = "ViewPartHealth", Location = new Vector(0.75, 3.5), Scale = new Size(1,0.3)
                    , Parent = "ActiveView", TextSize = 0.25 });

                // The remove button sits at (0, -5), below the lowest center HexBack at y = -4 and
                // inside the bottom edge at -5.5, and starts disabled.
                Make("HexRemove", new GUISettings {
                    Name = "VPRemove", Location = new Vector(0,-5),
                    Disable = true });
        }
    }
}
