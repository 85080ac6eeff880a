/*
 * The game's entry point creates a Universe subclass that switches between three modes: a ship
 * selection screen, a ship builder, and a test flight of a saved ship. Every switch goes through
 * EndPlayMode, which destroys the live mode controller and clears world and GUI, so each mode
 * starter calls it before creating its own objects. Console commands drive mode changes and
 * pausing, and Update forwards frame time to the live controller unless paused. The other classes
 * supply shared GUI colour and arrow texture sets, and per-part edit panels that read and write
 * fields on the ShipPart they hold.
 */
using CyriRen;
using System;

namespace CyriRen
{
    /// <summary>
    /// Top-level game object; the Universe base calls Deploy, Update, ConsoleCommand, InputEvent
    /// and Destroy on it.
    /// </summary>
    class CyriRen : Universe
    {
        /// <summary>
        /// Mode controllers: StartShipSelect and StartShipBuilder each clear both before setting
        /// one, and TestShip leaves both null, so at most one is live at a time.
        /// </summary>
        public ShipSelect SS;
        public ShipBuilder SB;

        /// <summary>
        /// Handed to PC when a test flight starts and reset to null by EndPlayMode.
        /// </summary>
        GUIGroup HUD;

        /// <summary>
        /// While true, Update skips the mode controllers; World.Paused is always set to the same
        /// value alongside it.
        /// </summary>
        bool GamePaused;
        bool HideCursor; // Will be set when cursor is forced to be hidden, so that when game unpauses, this is accounted for

        /// <summary>
        /// Exists only between pausing and unpausing via the Toggle Pause command.
        /// </summary>
        GUIGroup PauseMenu;

        /// <summary>
        /// Created once in Deploy and kept across mode switches; it gets GameStart on each test
        /// flight and GameEnd on every EndPlayMode.
        /// </summary>
        CyriRenPC PC;

        /// <summary>
        /// STAThread gives the main thread a single-threaded COM apartment, which Windows UI
        /// components expect.
        /// </summary>
        [STAThreadAttribute]
        static void Main(string[] args)
        {
            new CyriRen(args);
        }

        public CyriRen(string[] args) : base(args) { }

        #region Init/Destroy

        public override void Deploy()
        {
            // The ship save store is opened before any mode starts and closed again in Destroy.
            ShipFile.Init();

            PC = new CyriRenPC(this);

            Font.LoadDefault("CyriRenFont.Purple");

            // The game draws its own cursor as a GUI item, which EndPlayMode recreates after each
            // GUI.Clear.
            ConsoleCommand("Hide System Cursor");
            StartShipSelect(0);
        }

        /// <summary>
        /// Tears down whatever mode is running and resets shared state; it also runs at startup, so
        /// PC.GameEnd is called even when no flight has begun.
        /// </summary>
        void EndPlayMode()
        {
            ClearTextureCache();

            if (SS != null) { SS.Destroy(); SS = null; }
            if (SB != null) { SB.Destroy(); SB = null; }

            if(PC != null) { PC.GameEnd(); }

            // Clearing the GUI removes the cursor too, so it must be remade on the next line or no
            // cursor would exist in the new mode.
            World.Clear();
            GUI.Clear();

            GUI.Make("CyriRenCursor", "Cursor");

            // Pause state is reset so a newly started mode never begins paused.
            GamePaused = false;
            HideCursor = false;
            PauseMenu = null;

            HUD = null;
        }

        /// <summary>
        /// base.Update runs every frame whether paused or not; only the ship select and builder
        /// controllers are frozen.
        /// </summary>
        public override void Update(double DT)
        {
            if (!GamePaused)
            {
                if (SS != null) { SS.Update(DT); }
                if (SB != null) { SB.Update(DT); }
            }

            base.Update(DT);
        }

        void StartShipSelect(int SaveSlot)
        {
            EndPlayMode();

            SS = new ShipSelect();
            SS.Init(this, SaveSlot);

            // Pins the camera at the world origin for the selection screen; TestShip uses the same
            // call at the ship's location with 80 instead of 32.
            Cam.SetFixed(new Vector(0, 0), 0, 32, true);
        }

        void StartShipBuilder(int SaveSlot)
        {
            EndPlayMode();

            SB = new ShipBuilder();
            SB.Init(this, SaveSlot);
        }

        /// <summary>
        /// Loads the plan before EndPlayMode tears anything down, builds the ship entity from it,
        /// loads the map, moves the ship to the map's start point, then points the camera and hands
        /// control to PC.
        /// </summary>
        public void TestShip(string MapName, int SaveSlot)
        {
            string[] Plan = ShipFile.LoadShip(SaveSlot);
            
            // Log Plan for Debug
            Log("-------------------------------------");
            Log("Loading Ship " + ShipFile.ShipName(SaveSlot));

            foreach (string s in Plan)
            {
                Log(s);
            }

            Log("-------------------------------------");

            EndPlayMode();

            Ship ToRide;

            // A ship saved under the name StarkShip is built as the StarkShip entity type; every
            // other name uses the generic Ship type.
            if (ShipFile.ShipName(SaveSlot) == "StarkShip")
            {
                ToRide = World.Make("StarkShip") as Ship;
            }
            else
            {
                ToRide = World.Make("Ship") as Ship;
            }
            ToRide.BuildFromPlan(Plan);

            // Both null and an empty name fall back to a bare WorldGrid instead of a map.
            if (MapName != null && MapName != "")
            {
                World.LoadMap(MapName);
            }
            else
            {
                World.Make("WorldGrid");
            }

            // Only the first PlayerStart found is used; with none, such as on the bare WorldGrid,
            // the ship keeps the location it was made with.
            foreach (Entity E in World.Entities)
            {
                if (E is PlayerStart)
                {
                    ToRide.Location = E.Location;
                    break;
                }
            }

            // The fixed start is set before LookForward, so the first frame is already centred on the
            // ship.
            Cam.SetFixed(ToRide.Location, 0, 80, true);
            Cam.SetLookForward(ToRide);

            GUI.SendCommand("Cursor", "Hide");
            // Recorded so that unpausing re-hides the cursor during a flight but not on menu
            // screens.
            HideCursor = true;

            if (PC != null) { PC.GameStart(Cam, HUD, ToRide); }
        }

        /// <summary>
        /// Final shutdown: closes the save store and destroys any controller and GUI group still
        /// held.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
            ShipFile.Close();
            
            if (SS != null) { SS.Destroy(); SS = null; }
            if (SB != null) { SB.Destroy(); SB = null; }
            if (PauseMenu != null) { PauseMenu.Destroy(); PauseMenu = null; }
            if (HUD != null) { HUD.Destroy(); HUD = null; }
        }
        #endregion
        #region Default INI

        /// <summary>
        /// Default settings lines in INI form: bracketed section headers, tab-separated action and
        /// binding pairs, and empty strings between sections.
        /// </summary>
        protected override string[] DefaultSettingsFile()
        {
            return new string[]
            {
                "[Key Map]",

                "GUI Click\tMouseLeft",
                "GUI Click B\tMouseRight",
                "GUI Click C\tMouseMiddle",

                "GUI Up\tUp",
                "GUI Down\tDown",
                "GUI Right\tRight",
                "GUI Left\tLeft",
                "GUI Confirm\tEnter",
                "GUI Cancel\tEscape",

                "System Exit\tF4",

                "Escape\tPress Escape",
                
                "EngineLeft\tHold Any A",
                "EngineRight\tHold Any D",
                "EngineForward\tHold Any W",
                "EngineBack\tHold Any S",
                "Brake\tHold Any Space",

                "CamZoomOut\tPress Q",
                "CamZoomIn\tPress E",

                "Fire0\tPress Any Up",
                "Fire1\tPress Any Left",
                "Fire2\tPress Any Down",
                "Fire3\tPress Any Right",
                "Stop0\tRelease Any Up",
                "Stop1\tRelease Any Left",
                "Stop2\tRelease Any Down",
                "Stop3\tRelease Any Right",

                "Deselect\tPress MouseRight",
                "DebugShowCollisionMaps\tCtrl F3",

                "",
                "[Graphics]",

                "Resolution\t1024x768",

                "",
                "[Package Folders]",
                
                "images",
                "sounds"
            };
        }

        #endregion
        #region Console and Input Handling

        /// <summary>
        /// Handles game-level commands and passes any other command to the base class.
        /// </summary>
        public override void ConsoleCommand(string Command, string Data)
        {
            switch(Command)
            {
                case "Toggle Pause":

                    // Unpausing destroys the menu and hides the cursor again only if a test flight
                    // had hidden it; pausing creates the menu and always shows the cursor.
                    if (GamePaused)
                    {
                        GamePaused = false;
                        World.Paused = false;

                        if (PauseMenu != null) { PauseMenu.Destroy(); PauseMenu = null;  }

                        if (HideCursor == true) { GUI.SendCommand("Cursor", "Hide"); }
                    }
                    else
                    {
                        GamePaused = true;
                        World.Paused = true;

                        // The as cast leaves PauseMenu null if the made item is not a
                        // CyriRenPauseMenu, in which case unpausing has nothing to destroy.
                        PauseMenu = GUI.Make("CyriRenPauseMenu", "PauseMenu") as CyriRenPauseMenu;

                        GUI.SendCommand("Cursor", "Show");
                    }

                    break;

                case "Main Menu":

                    // Pause flags are cleared before switching back to slot 0 of ship select, so
                    // the world is not left paused.
                    GamePaused = false;
                    World.Paused = false;    
                    StartShipSelect(0);

                    break;

                case "Start Ship Builder":

                    // Data carries the save slot as text; int.Parse throws on null or non-numeric
                    // data.
                    StartShipBuilder(int.Parse(Data));
                    break;

                case "Close Ship Builder":

                    StartShipSelect(int.Parse(Data));
                    break;

                default: base.ConsoleCommand(Command, Data); break;
            }
        }

        public override void InputEvent(string Event)
        {
            // PC sees each input before the base class handles it.
            PC.InputEvent(Event);
            base.InputEvent(Event);
        }

        #endregion
    }
    
    /// <summary>
    /// Shared GUI styling: each property builds a new array on every read, so callers may alter the
    /// result without affecting others.
    /// </summary>
    static class P3GUI
    {
        public static string[] Button
        {
            get
            {
                // Four colour entries for a button, the first being the same value as EntryBG.
                return new string[]
                {
                    EntryBG,
                    "#3b0044",
                    "#4B0071",
                    "DimGray"
                };
            }
        }

        public static string[] UpArrow
        {
            get
            {
                // Each arrow set lists four textures in the order Up, Over, Down, Off; the other
                // three directions keep that order.
                return new string[]
                {
                    "WorldBuilder.Arrow.U_Up",
                    "WorldBuilder.Arrow.U_Over",
                    "WorldBuilder.Arrow.U_Down",
                    "WorldBuilder.Arrow.U_Off"
                };
            }
        }

        public static string[] DownArrow
        {
            get
            {
                return new string[]
                {
                    "WorldBuilder.Arrow.D_Up",
                    "WorldBuilder.Arrow.D_Over",
                    "WorldBuilder.Arrow.D_Down",
                    "WorldBuilder.Arrow.D_Off"
                };
            }
        }

        public static string[] LeftArrow
        {
            get
            {
                return new string[]
                {
                    "WorldBuilder.Arrow.L_Up",
                    "WorldBuilder.Arrow.L_Over",
                    "WorldBuilder.Arrow.L_Down",
                    "WorldBuilder.Arrow.L_Off"
                };
            }
        }

        public static string[] RightArrow
        {
            get
            {
                return new string[]
                {
                    "WorldBuilder.Arrow.R_Up",
                    "WorldBuilder.Arrow.R_Over",
                    "WorldBuilder.Arrow.R_Down",
                    "WorldBuilder.Arrow.R_Off"
                };
            }
        }

        public const string Border = "#4B0058DD";
        public const string Back = "#25002ACC";
        public const string EntryBG = "Black";
    }
    
    /// <summary>
    /// Base panel for editing one ship part: a remove button, an icon and three text lines for
    /// name, mass and health; subclasses add controls for their part type.
    /// </summary>
    class ShipPartGUI : GUIGroup
    {
        public ShipPart Part;

        public override void Deploy()
        {
            base.Deploy();

            Make("GUIButton", new GUISettings() { Name = "VPRemove", Texture = "ShipBuilder.DeletePart", Location = new Vector(0, 4.5), Scale = 0.5 });

            Make("GUIImage", new GUISettings() { Name = "ViewPartIcon", Location = new Vector(0, -3.875), Scale = 1 });

            Make("GUIText", new GUISettings() { Name = "ViewPartName", TextSize = new Size(0.2, 0.3), Location = new Vector(0, -3.2), Scale = new Size(2.5, 0.3) });
            Make("GUIText", new GUISettings() { Name = "ViewPartMass", TextSize = new Size(0.2, 0.3), Location = new Vector(0, -2.7), Scale = new Size(2.5, 0.3) });
            Make("GUIText", new GUISettings() { Name = "ViewPartHealth", TextSize = new Size(0.2, 0.3), Location = new Vector(0, -2.2), Scale = new Size(2.5, 0.3) });
        }

        /// <summary>
        /// Drops the part reference so the closed panel no longer holds it.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
            Part = null;
        }
    }

    /// <summary>
    /// Adds two rows of three buttons, turning at y -0.5 and driving at y 0.5, plus two indicators
    /// that Update moves onto the chosen button.
    /// </summary>
    class EnginePartGUI : ShipPartGUI
    {
        public override void Deploy()
        {
            base.Deploy();

            Make("GUIButton", new GUISettings() { Name = "TurnLeft", Texture = "ShipBuilder.EngineLeft", Location = new Vector(-0.5, -0.5), Scale = 0.5 });
            Make("GUIButton", new GUISettings() { Name = "TurnNeutral", Texture = "ShipBuilder.EngineNeutral", Location = new Vector(0, -0.5), Scale = 0.5 });
            Make("GUIButton", new GUISettings() { Name = "TurnRight", Texture = "ShipBuilder.EngineRight", Location = new Vector(0.5, -0.5), Scale = 0.5 });

            Make("GUIButton", new GUISettings() { Name = "DriveForward", Texture = "ShipBuilder.EngineForward", Location = new Vector(-0.5, 0.5), Scale = 0.5 });
            Make("GUIButton", new GUISettings() { Name = "DriveNeutral", Texture = "ShipBuilder.EngineNeutral", Location = new Vector(0, 0.5), Scale = 0.5 });
            Make("GUIButton", new GUISettings() { Name = "DriveReverse", Texture = "ShipBuilder.EngineReverse", Location = new Vector(0.5, 0.5), Scale = 0.5 });

            Make("GUIButton", new GUISettings() { Name = "DriveSelect", Texture = "ShipBuilder.PivotIndicator", Location = new Vector(0, 0), Scale = 0.5 });
            Make("GUIButton", new GUISettings() { Name = "TurnSelect", Texture = "ShipBuilder.PivotIndicator", Location = new Vector(0, 0), Scale = 0.5 });
        }

        /// <summary>
        /// Returning true marks the click as handled; other names fall through to the base panel.
        /// </summary>
        public override bool ClickEvent(string E)
        {
            Engine Eng = Part as Engine;

            switch(E)
            {
                // TurnLeft stores 1 and TurnRight stores -1, the values Update tests when placing
                // TurnSelect.
                case "TurnLeft": Eng.DriveTurn = 1; return true;
                case "TurnNeutral": Eng.DriveTurn = 0; return true;
                case "TurnRight": Eng.DriveTurn = -1; return true;

                case "DriveForward": Eng.DriveDir = 1; return true;
                case "DriveNeutral": Eng.DriveDir = 0; return true;
                case "DriveReverse": Eng.DriveDir = -1; return true;

                default: return base.ClickEvent(E);
            }
        }

        /// <summary>
        /// Each frame moves each indicator onto the button matching the engine's value, so changes
        /// made elsewhere also show. Example: DriveDir of -1 moves DriveSelect to DriveReverse at
        /// (0.5, 0.5); any value other than 1 or -1 lands on the neutral button.
        /// </summary>
        public override void Update(double DT)
        {
            base.Update(DT);

            Engine Eng = Part as Engine;

            // Leaves the indicators in place when the panel's part is not an Engine.
            if (Eng == null) return;

            if(Eng.DriveDir == 1)
            {
                SendCommand("DriveSelect", "Location", Query("DriveForward", "Local Location"));
            }
            else if (Eng.DriveDir == -1)
            {
                SendCommand("DriveSelect", "Location", Query("DriveReverse", "Local Location"));
            }
            else
            {
                SendCommand("DriveSelect", "Location", Query("DriveNeutral", "Local Location"));
            }

            if (Eng.DriveTurn == 1)
            {
                SendCommand("TurnSelect", "Location", Query("TurnLeft", "Local Location"));
            }
            else if (Eng.DriveTurn == -1)
            {
                SendCommand("TurnSelect", "Location", Query("TurnRight", "Local Location"));
            }
            else
            {
                SendCommand("TurnSelect", "Location", Query("TurnNeutral", "Local Location"));
            }
        }
    }

    /// <summary>
    /// Four slot buttons sit in a diamond around the panel centre; SlotSelect starts at (5, 1.25)
    /// until the first Update moves it.
    /// </summary>
    class WeaponPartGUI : ShipPartGUI
    {
        public override void Deploy()
        {
            base.Deploy();

            Make("GUIButton", new GUISettings() { Name = "Slot 0", Texture = "ShipBuilder.EngineNeutral", Location = new Vector(0, -0.5), Scale = 0.5 });
            Make("GUIButton", new GUISettings() { Name = "Slot 1", Texture = "ShipBuilder.EngineNeutral", Location = new Vector(-0.5, 0), Scale = 0.5 });
            Make("GUIButton", new GUISettings() { Name = "Slot 2", Texture = "ShipBuilder.EngineNeutral", Location = new Vector(0, 0.5), Scale = 0.5 });
            Make("GUIButton", new GUISettings() { Name = "Slot 3", Texture = "ShipBuilder.EngineNeutral", Location = new Vector(0.5, 0), Scale = 0.5 });
            Make("GUIButton", new GUISettings() { Name = "SlotSelect", Texture = "ShipBuilder.PivotIndicator", Location = new Vector(5, 1.25), Scale = 0.5 });
        }

        public override bool ClickEvent(string E)
        {
            Weapon W = Part as Weapon;

            switch(E)
            {
                case "Slot 0": W.UseButton = 0; return true;
                case "Slot 1": W.UseButton = 1; return true;
                case "Slot 2": W.UseButton = 2; return true;
                case "Slot 3": W.UseButton = 3; return true;
            }

            return base.ClickEvent(E);
        }

        /// <summary>
        /// A UseButton value outside 0 to 3 matches no branch and leaves SlotSelect where it was.
        /// </summary>
        public override void Update(double DT)
        {
            base.Update(DT);

            if(Part.UseButton == 0) { SendCommand("SlotSelect", "Location", Query("Slot 0", "Local Location")); }
            else if (Part.UseButton == 1) { SendCommand("SlotSelect", "Location", Query("Slot 1", "Local Location")); }
            else if (Part.UseButton == 2) { SendCommand("SlotSelect", "Location", Query("Slot 2", "Local Location")); }
            else if (Part.UseButton == 3) { SendCommand("SlotSelect", "Location", Query("Slot 3", "Local Location")); }
        }
    }

    /// <summary>
    /// Keeps the engine turn and drive buttons and adds a second slot diamond below them, centred
    /// at (0, 2).
    /// </summary>
    class TurboBoostGUI : EnginePartGUI
    {
        public override void Deploy()
        {
            base.Deploy();

            Make("GUIButton", new GUISettings() { Name = "Slot 0", Texture = "ShipBuilder.EngineNeutral", Location = new Vector(0, 1.5), Scale = 0.5 });
            Make("GUIButton", new GUISettings() { Name = "Slot 1", Texture = "ShipBuilder.EngineNeutral", Location = new Vector(-0.5, 2), Scale = 0.5 });
            Make("GUIButton", new GUISettings() { Name = "Slot 2", Texture = "ShipBuilder.EngineNeutral", Location = new Vector(0, 2.5), Scale = 0.5 });
            Make("GUIButton", new GUISettings() { Name = "Slot 3", Texture = "ShipBuilder.EngineNeutral", Location = new Vector(0.5, 2), Scale = 0.5 });
            // No location is given here, so SlotSelect sits at the default position until Update
            // places it on the selected slot.
            Make("GUIButton", new GUISettings() { Name = "SlotSelect", Texture = "ShipBuilder.PivotIndicator", Scale = 0.5 });
        }

        /// <summary>
        /// Sets UseButton on the part itself, and any name that is not a slot goes on to the engine
        /// panel's handler.
        /// </summary>
        public override bool ClickEvent(string E)
        {
            switch (E)
            {
                case "Slot 0": Part.UseButton = 0; return true;
                case "Slot 1": Part.UseButton = 1; return true;
                case "Slot 2": Part.UseButton = 2; return true;
                case "Slot 3": Part.UseButton = 3; return true;
            }

            return base.ClickEvent(E);
        }

        public override void Update(double DT)
        {
            base.Update(DT);

            if (Part.UseButton == 0) { SendCommand("SlotSelect", "Location", Query("Slot 0", "Local Location")); }
            else if (Part.UseButton == 1) { SendCommand("SlotSelect", "Location", Query("Slot 1", "Local Location")); }
            else if (Part.UseButton == 2) { SendCommand("SlotSelect", "Location", Query("Slot 2", "Local Location")); }
            else if (Part.UseButton == 3) { SendCommand("SlotSelect", "Location", Query("Slot 3", "Local Location")); }
        }
    }
}
