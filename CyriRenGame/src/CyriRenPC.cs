namespace CyriRen
{
/// <summary>
/// Routes player input. Escape and the collision debug toggle always work. After that, unless the
/// game is paused, input goes to ship select, then the builder, and only then to the avatar.
/// </summary>
class CyriRenPC : CyriRenObject
    {
    private Ship Avatar;
    private CyriRen Universe;

    public GUIGroup HUD;
    public Camera CAM;
    private Entity CM;
    /// <summary>
    /// The zoom index runs from 0 to 3 and maps to 20, 40, 80 and 160. The default of 2 gives 80.
    /// </summary>
    private int Zoom=2;
    
    public CyriRenPC (CyriRen U) {Universe = U; }
    
    public void GameStart(Camera C, GUIGroup H, Ship A)
        {
        CAM = C;
        HUD = H;
        Avatar = A;
        // Every flight starts the camera at 80, so the zoom index starts at 2 again.
        Zoom = 2;
        }
        
    public void GameEnd()
        {
        CAM = null;
        HUD = null;
        Avatar = null;
        }
    
    public override void Update (double DT)
        {
        base.Update (DT);
        if (Avatar != null && HUD != null)
        	{
            HUD.SendCommand("Test1", "Text", "HP "+Avatar.HP);
            HUD.SendCommand("Test2", "Text", Universe.DebugTimers[0]+" IN ");
            HUD.SendCommand("Test3", "Text", Universe.DebugTimers[1]+" WLD");
            HUD.SendCommand("Test4", "Text", Universe.DebugTimers[2]+" CAM");
            HUD.SendCommand("Test5", "Text", Universe.DebugTimers[3]+" PC ");
            HUD.SendCommand("Test6", "Text", Universe.DebugTimers[4]+" GUI");
            HUD.SendCommand("Test7", "Text", Universe.DebugTimers[5]+" GFX");
            HUD.SendCommand("Test8", "Text", Universe.DebugTimers[6]+" REN");
            }
        }
        
    private void ZoomCam(bool Add)
        {
        // The index is clamped to 0 to 3. At a limit, the same zoom is simply reapplied.
        if ((!Add) && Zoom > 0)
            Zoom--;
        if (Add && Zoom < 3)
            Zoom++;

        switch (Zoom)
            {
            case 0:
                CAM.SetZoom(20, false);
                break;
            case 1:
                CAM.SetZoom(40, false);
                break;
            case 2:
                CAM.SetZoom(80, false);
                break;
            case 3:
                CAM.SetZoom(160, false);
                break;
            }
        }

    public void InputEvent(string Event)
        {
        if (Event == "Escape")
            {
            Universe.ConsoleCommand("Toggle Pause");
            return;
            }
        
        if (Event == "DebugShowCollisionMaps")
            {
            // The first press creates the collision mapper and the second destroys it. A mapper
            // destroyed with the world at a screen change counts as none.
            if (CM == null || CM.Destroyed)
                CM = Universe.World.Make("CyriRenCollisionMapper");
            else
                {
                CM.Destroy();
                CM = null;
                }
            return;
            }

        // While the pause menu is open the screen under it stands still and takes no input.
        if (Universe.World.Paused) return;

        if (Universe.SS != null)
            {
            Universe.SS.InputEvent(Event);
            return;
            }
            
        if (Universe.SB != null)
            {
            Universe.SB.InputEvent(Event);
            return;
            }

        // Gameplay input is dropped when no game is running.
        if (Avatar == null) return;

        switch (Event)
            {
            // Zooming out raises the index to a larger zoom value.
            case "CamZoomOut":
                ZoomCam(true);
                return;
            case "CamZoomIn":
                ZoomCam(false);
                return;
            case "EngineLeft":
                Avatar.DriveTurn = -1;
                return;
            case "EngineRight":
                Avatar.DriveTurn = 1;
                return;
            case "EngineForward":
                Avatar.DriveDir = 1;
                return;
            case "EngineBack":
                Avatar.DriveDir = -1;
                return;
                
            case "Fire0":
                Avatar.Fire(0);
                return;
            case "Fire1":
                Avatar.Fire(1);
                return;
            case "Fire2":
                Avatar.Fire(2);
                return;
            case "Fire3":
                Avatar.Fire(3);
                return;

            case "Stop0":
                Avatar.CeaseFire(0);
                return;
            case "Stop1":
                Avatar.CeaseFire(1);
                return;
            case "Stop2":
                Avatar.CeaseFire(2);
                return;
            case "Stop3":
                Avatar.CeaseFire(3);
                return;

            case "Brake":
                Avatar.Brake = true;
                return;

            default:
                return;
            }
        }
    public override void Destroy ()
        {
        Universe = null;
        HUD = null;
        CAM = null;
        base.Destroy ();
        }
    }
}
