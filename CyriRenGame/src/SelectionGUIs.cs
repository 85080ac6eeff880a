/*
 * Holds two pieces of ship screens. SBSelectBox draws a four-line outline around a selected
 * entity, sized from the bounding box of its shape or, without a shape, from its radius.
 * ShipSelect runs the ship chooser. It walks ship designs by index, plus one extra index for a new
 * ship, and slides the outgoing and incoming ships 20 units sideways over a short animation driven
 * by Update. Its edit, new, play, pause and quit actions are handed to the universe as console
 * commands. Init must run before any input, because it sets the universe and the GUI that every
 * later step uses.
 */
using System;

namespace CyriRen
{
// This is the box that is placed around a SB selection
    class SBSelectBox : Group
    {
        /// <summary>
        /// There is one entry per outline edge. The location is the edge's centre and the size is
        /// its length.
        /// </summary>
        private Vector[] PartLocations = new Vector[4];
        private double[] PartSizes = new double[4];
        public void Select(Entity A, string LineColor)
		{
			double W = 0;
			
			Texture  = new Texture(LineColor);
			Visible = true;
			if (A.Shape != null)
				{
				// The bounds start at opposite infinities, so the first point sets all four of
				// them.
				double Left = Double.PositiveInfinity, Top = Double.PositiveInfinity,
					   Right = Double.NegativeInfinity, Bottom = Double.NegativeInfinity;
					   
				foreach (Vector C in A.Shape)
				    {
				    if (C.X > Right) Right = C.X;
				    if (C.X < Left) Left = C.X;
				    if (C.Y > Bottom) Bottom = C.Y;
				    if (C.Y < Top) Top = C.Y;
				    }
				    
				// For example, a shape spanning (-1,-2) to (3,2) gives a left edge at (-1,0) of
				// length 4 and a top edge at (1,-2) of length 4. Shape is in world coordinates,
				// so the edges are too.
				PartSizes[0] = Bottom-Top;
				PartLocations[0] = new Vector(Left, (Top+Bottom)/2);
				PartSizes[1] = Right-Left;
				PartLocations[1] = new Vector((Left+Right)/2, Top);
				PartSizes[2] = Bottom-Top;
				PartLocations[2] = new Vector(Right, (Top+Bottom)/2);
				PartSizes[3] = Right-Left;
				PartLocations[3] = new Vector((Left+Right)/2, Bottom);				    
				Location = A.Location; // So that scrolling places the marker in the right spot
				}
			else
				{
				// Without a shape the outline is a square of side 2W centred on the entity, and a
				// zero radius is treated as 1. Example: radius 3 at (10,0) gives edges centred at
				// (13,0), (10,3), (7,0) and (10,-3), each of length 6.
				W = A.Radius;
				if (W == 0) W = 1;
				PartSizes[0] = W*2;
				PartSizes[1] = W*2;
				PartSizes[2] = W*2;
				PartSizes[3] = W*2;
				PartLocations[0] = A.Location + new Vector(W, 0);
				PartLocations[1] = A.Location + new Vector(0, W);
				PartLocations[2] = A.Location + new Vector(-W, 0);
				PartLocations[3] = A.Location + new Vector(0, -W);
				}
		}
		
		public void Deselect()
			{
			Visible = false;
			}

		public override void Draw (SpriteCache Cache)
			{
			if (!Visible) return;
			// Line thickness grows with the camera zoom, so at zoom 80 it is 0.16. Each edge is
			// lengthened by T so the corners overlap, and edges 0 and 2 are turned 90 degrees to
			// run vertically.
			double T = 0.002 * World.CameraZoom;
			
			Cache.AddForegroundSprite(ref Texture, PartLocations[0], Angle.FromDegrees(90), new Size(PartSizes[0]+T, T));
			Cache.AddForegroundSprite(ref Texture, PartLocations[1], Angle.FromDegrees(0), new Size(PartSizes[1]+T, T));
			Cache.AddForegroundSprite(ref Texture, PartLocations[2], Angle.FromDegrees(90), new Size(PartSizes[2]+T, T));
			Cache.AddForegroundSprite(ref Texture, PartLocations[3], Angle.FromDegrees(0), new Size(PartSizes[3]+T, T));
			}
		
        protected override void Init ()
            {
            base.Init ();
            // The outline stays hidden until Select sets a colour texture and makes it visible.
            Texture = new Texture("White");
            Visible = false;
            }
    }

// This is the UI that selects ships.
    class ShipSelect : CyriRenObject
    {
        private ShipSelectGUI SSGUI = null;
        private CyriRen Universe = null;
        /// <summary>
        /// Ships are indices 0 to NumberShips - 1, and the value NumberShips is the new-ship slot.
        /// </summary>
        int CurrentShip = -1;

        private DesignShip SelectShip = null;
        /// <summary>
        /// Holds the ship sliding out. It is destroyed when the slide ends.
        /// </summary>
        private DesignShip ScrollShip = null;
        
        private int NumberShips;

        /// <summary>
        /// Holds the remaining slide offset. It is positive after NextShip, negative after PrevShip
        /// and 0 when idle, and while it is nonzero, NextShip and PrevShip ignore calls.
        /// </summary>
        private double Scroll;
        
        public void Init(CyriRen P, int ShipNumber)
            {
            Universe = P;
            Universe.World.Make("BackgroundLogo");
            
            // The GUI is created before NextShip, because LoadShip and LoadNew send commands to
            // it.
            SSGUI = (ShipSelectGUI)Universe.GUI.Make("ShipSelectGUI", "SSGUI");
            SSGUI.SetSS(this);
            
            NumberShips = ShipFile.ShipList().Length;
            // One less than the wanted index, because NextShip adds one before loading, so the
            // requested ship slides in.
            CurrentShip = ShipNumber-1;
            NextShip();
            }
           
        public void InputEvent(string Event)
            {
            switch (Event)
                {
                case "Next Ship":
                    NextShip();
                    return;
                case "Prev Ship":
                    PrevShip();
                    return;

                case "Escape":
                    Universe.ConsoleCommand("Toggle Pause");
                    return;
                case "Quit":
                    Universe.ConsoleCommand("Quit");
                    return;

                case "NewShip":
                    NewShip();
                    return;
                case "EditShip":
                    EditShip();
                    return;
                case "DeleteShip":
                    DeleteShip();
                    return;
                case "PlayMap":
                    Universe.TestShip(@".\CyriRenAlpha11-10.p3map", CurrentShip);
                    return;                                        
                }
            }
        
        private void EditShip()
            {
            if (SelectShip != null) SelectShip.Destroy();
            SelectShip = null;
            SSGUI.Destroy();
            SSGUI = null;
            
            // The builder is started with the index of the ship shown.
            Universe.ConsoleCommand("Start Ship Builder", CurrentShip.ToString());
            }

        private void NewShip()
            {
            // The "NewShip" button is shown only by LoadNew, where CurrentShip equals NumberShips,
            // so that index is what the builder receives here.
            SSGUI.Destroy();
            SSGUI = null;
            
            Universe.ConsoleCommand("Start Ship Builder", CurrentShip.ToString());
            }

        private void DeleteShip()
            {
            if (SelectShip != null) SelectShip.Destroy();
            SelectShip = null;
            ShipFile.DeleteShip(CurrentShip);
            NumberShips--;
            
            // One is stepped back so that NextShip lands on the same index, which now holds the
            // following ship. A slide still running is ended, so NextShip does not ignore the call;
            // the outgoing ship slides out with the next one.
            CurrentShip--;
            Scroll = 0;
            NextShip();
            }

        private void NextShip()
            {
            if (Scroll != 0) return;
            
            // Update takes 25 per second off this value, so a slide lasts 0.8 seconds.
            Scroll = 20;

            CurrentShip++;
            // This wraps past the new-ship slot. With 3 ships the order is 0, 1, 2, 3 (new), 0.
            if (CurrentShip == NumberShips+1)
                CurrentShip = 0;
                
            if (SelectShip != null)
                {
                ScrollShip = SelectShip;
                SelectShip = null;
                }
            
            if (CurrentShip == NumberShips)
                {
                // The new-ship slot has no model, so only the outgoing ship slides.
                LoadNew();
                return;
                }
                else
                {
                LoadShip(CurrentShip);
                // The incoming ship starts at x 20 and follows Scroll down to 0, while the
                // outgoing one moves from 0 to -20.
                SelectShip.Location = new Vector(20, 0);
                }
            }

        private void PrevShip()
            {
            if (Scroll != 0) return;
            
            Scroll = -20;

            CurrentShip--;
            // With 3 ships, going back from 0 lands on 3, the new-ship slot.
            if (CurrentShip == -1)
                CurrentShip = NumberShips;

            if (SelectShip != null)
                {
                ScrollShip = SelectShip;
                SelectShip = null;
                }
            
            if (CurrentShip == NumberShips)
                {
                LoadNew();
                return;
                }
                else
                {
                LoadShip(CurrentShip);
                SelectShip.Location = new Vector(-20, 0);
                }
            }

        public void LoadShip(int ShipNumber)
            {
            SelectShip = (DesignShip)Universe.World.Make("DesignShip");
            SelectShip.Name = ShipFile.ShipName(ShipNumber);
            
            string[] Plan = ShipFile.LoadShip(ShipNumber);
            
            SelectShip.BuildFromPlan(Plan);
            // The centre of mass is built as a running weighted mean: each part pulls it toward
            // itself by the fraction m/(m+M). Example: a 10-mass part at (2,0) moves it to (2,0),
            // then a 10-mass part at (6,0) moves it 4×10/20 = 2 further, to (4,0). Parts with no
            // mass are skipped.
            Vector COM = Vector.Empty;
            	SelectShip.Mass = 0;
            	SelectShip.Rotation = 0;
            foreach (CyriRenObject O in SelectShip.Children)
            	{
            	Entity P = (Entity)O;
                if (P.Mass > 0)
                    {
                    Vector MSh = (P.Location-COM).Normalized * (Vector.Distance(P.Location, COM) * P.Mass / (P.Mass+SelectShip.Mass));
                    COM = COM + MSh;
                    SelectShip.Mass += P.Mass;
                    }
                }

            // Shifting every part by the centre of mass puts it at the ship's origin, so the idle
            // spin in Update turns about it.
            foreach (Entity P in SelectShip.Children)
            	P.LocalLocation -= COM;
            // Attach points are rebuilt after the parts have moved.
            SelectShip.RebuildAttachPoints();
            // A real ship shows Edit, Play and Delete and hides New. LoadNew does the reverse.
            SSGUI.SendCommand("Ship Name", "Text", ShipFile.ShipName(CurrentShip));
            SSGUI.SendCommand("EditShip", "Show");
            SSGUI.SendCommand("PlayShip", "Show");
            SSGUI.SendCommand("DeleteShip", "Show");
            SSGUI.SendCommand("NewShip", "Hide");
            }
        
        public void LoadNew()
            {
            SelectShip = null;            
            SSGUI.SendCommand("Ship Name", "Text", "--New Ship--");
            SSGUI.SendCommand("EditShip", "Hide");
            SSGUI.SendCommand("PlayShip", "Hide");
            SSGUI.SendCommand("DeleteShip", "Hide");
            SSGUI.SendCommand("NewShip", "Show");
            }

        public override void Update (double DT)
            {
            if (Scroll > 0)
                {
                // Example with DT 0.1: 20 becomes 17.5, putting the new ship at 17.5 and the old
                // one at -2.5. On the eighth step Scroll is clamped to 0 and the old ship is
                // destroyed.
                Scroll -= DT * 25;
                if (Scroll <= 0)
                    {
                    Scroll = 0;
                    if (ScrollShip != null) ScrollShip.Destroy();
                    ScrollShip = null;
                    }
                if (SelectShip != null) SelectShip.Location = new Vector(Scroll, 0);
                if (ScrollShip != null) ScrollShip.Location = new Vector(Scroll-20, 0);

                }
            else if (Scroll < 0)
                {
                Scroll += DT * 25;
                if (Scroll >= 0)
                    {
                    Scroll = 0;
                    if (ScrollShip != null) ScrollShip.Destroy();
                    ScrollShip = null;
                    }
                if (SelectShip != null) SelectShip.Location = new Vector(Scroll, 0);
                if (ScrollShip != null) ScrollShip.Location = new Vector(Scroll+20, 0);
                }
            else if (SelectShip != null)
                {
                // When no slide is running, the shown ship turns by DT each update.
                SelectShip.LocalRotation += DT;
                }
                
            base.Update(DT);
            }
        
        public override void Destroy ()
            {
            base.Destroy ();
            // The GUI is destroyed here only if EditShip or NewShip have not already done so.
            if (SSGUI != null) SSGUI.Destroy();
            SSGUI = null;
            SelectShip = null;
            Universe = null;
            }
        public override void Log (string S)
        	{
        	// The message goes to the universe log with a "[ShipSelect]" prefix, then to the base
        	// log unprefixed.
        	Universe.Log("[ShipSelect] "+S);
        	base.Log (S);
        	}
    }

}
