/*
 * Runs the interactive ship editor. Init loads the design stored in a save slot, or starts an
 * empty one that offers two cores; after that the GUI drives it through InputEvent and PickPart,
 * and Update tracks the cursor every frame. Editing moves through three modes: ViewPart highlights
 * and inspects parts, PlacePart picks one of the ship's attach points for a new part, and
 * SelectAngle turns that part around the point. ChangeMode undoes the GUI state of the old mode
 * before setting up the new one. SetAttachPoint precomputes a 24-bit mask of blocked rotations
 * using the polygon and circle tests at the end of the class, and PlacePart consults that mask on
 * every cursor move.
 */
using System;
using System.Collections.Generic;

namespace CyriRen
{
  class ShipBuilder : CyriRenObject
  {
    public bool Cancel = false;
    public bool Save = false;

    /// <summary>
    /// ViewPart is the zero value, so a new builder starts in it.
    /// </summary>
    enum BuildMode
    {
      ViewPart,
      PlacePart,
      SelectAngle,
    }

    CyriRen Universe;
    DesignShip SBShip;
    ShipBuilderGUI SBGUI;
    ShipPartGUI PartGUI;
    ShipBuilderInventory Inventory;
    /// <summary>
    /// Part picked from the inventory but not yet attached. It stays non-solid until it is
    /// attached, and ChangeMode into ViewPart destroys it.
    /// </summary>
    ShipPart NewPart;
    /// <summary>
    /// Part already on the ship whose panel is open and which carries the white select box.
    /// </summary>
    ShipPart ViewPart;
    DesignGroup PartHolder;
    BuildMode Mode;

    /// <summary>
    /// Markers for the ship's distinct attach points. They are rebuilt on each entry to PlacePart
    /// and cleared on leaving it.
    /// </summary>
    Group PlacementPoints;
    /// <summary>
    /// Marker nearest the cursor in PlacePart, shown with the active texture.
    /// </summary>
    Entity HighlightPoint;

    /// <summary>
    /// Ship part under the cursor in ViewPart.
    /// </summary>
    Entity Highlight;

    /// <summary>
    /// Yellow hover box; SelectBox is the white box around ViewPart.
    /// </summary>
    SBSelectBox HighlightBox;
    SBSelectBox SelectBox;

    /// <summary>
    /// World position of the chosen marker, the pivot used in SelectAngle.
    /// </summary>
    Vector PlacementLocation;
    /// <summary>
    /// Index into NewPart.AttachPoints; AttachLocation is the offset at that index.
    /// </summary>
    byte AttachPoint;
    Vector AttachLocation;
    /// <summary>
    /// Cursor step (0 to 24) that Update subtracts to get a rotation index.
    /// </summary>
    byte AngleFix;
    /// <summary>
    /// Bit j is set when rotation j * 15 degrees collides with the ship.
    /// </summary>
    uint AnglesMask;

    int SaveSlot;

    /// <summary>
    /// Debug collision mapper, which exists only while the toggle is on.
    /// </summary>
    Entity CM;

    public void Init(CyriRen U, int Slot)
    {
      SaveSlot = Slot;
      Universe = U;

      Inventory = new ShipBuilderInventory(Universe);

      SBShip = Universe.World.Make("DesignShip") as DesignShip;
      SBShip.Name = ShipFile.ShipName(SaveSlot);
      // A slot with a stored name has its plan rebuilt; otherwise the design starts empty under a
      // default name.
      if (SBShip.Name != string.Empty)
      {
        string[] Plan = ShipFile.LoadShip(SaveSlot);
        SBShip.BuildFromPlan(Plan);
      }
      else
      {
        SBShip.Name = "Ship";
      }

      PlacementPoints = Universe.World.Make("Group") as Group;
      PlacementPoints.Solid = false;

      SelectBox = Universe.World.Make("SBSelectBox") as SBSelectBox;
      HighlightBox = Universe.World.Make("SBSelectBox") as SBSelectBox;

      SBGUI = Universe.GUI.Make("ShipBuilderGUI", "SBGUI") as ShipBuilderGUI;
      SBGUI.SetSB(this, Inventory);

      SBGUI.SendCommand("ShipName", "Text", SBShip.Name);

      // A loaded design already holds parts, so the full stock is offered at once. An empty one
      // offers only the two core types, and PickPart loads the full stock once the first part is
      // attached.
      if (SBShip.DesignEntities.Count > 0)
      {
        LoadInventory();
      }
      else
      {
        SBGUI.SetMessage("Select the ship core at left.");
        Inventory.AddPart("Core", 1);
        Inventory.AddPart("TriCore", 1);
      }
      CheckBalance();

      PartHolder = Universe.World.Make("DesignGroup") as DesignGroup;
    }

    public void InputEvent(string Event)
    {
      // Events are matched by name, and names not listed here are ignored.
      switch (Event)
      {
        case "Escape":
          Universe.ConsoleCommand("Toggle Pause");
          break;
        // Deselect steps back one mode. Placing returns to viewing, and angle selection returns to
        // choosing a point. In viewing it drops the viewed part.
        case "Deselect":
          if (Mode == BuildMode.PlacePart)
          {
            ChangeMode(BuildMode.ViewPart);
            SBGUI.ClearHighlight();
          }
          else if (Mode == BuildMode.SelectAngle)
          {
            ChangeMode(BuildMode.PlacePart);
          }
          else if (Mode == BuildMode.ViewPart)
          {
            ViewPart = null;
            // Re-entering ViewPart closes the part panel and refreshes the totals.
            ChangeMode(BuildMode.ViewPart);
          }
          break;
        case "Select":
          // A marker must be under the cursor before an angle can be chosen.
          if (Mode == BuildMode.PlacePart && HighlightPoint != null)
          {
            ChangeMode(BuildMode.SelectAngle);
            break;
          }
          else if (Mode == BuildMode.SelectAngle && !NewPart.BadAngle)
          {
            // AttachPart refuses while AttachAngle is 255, and the mode then stays SelectAngle.
            if (AttachPart(NewPart))
            {
              // NewPart is cleared before ChangeMode because entering ViewPart destroys any
              // NewPart, and this one is now on the ship.
              NewPart = null;
              ChangeMode(BuildMode.ViewPart);
              break;
            }
          }
          else if (Mode == BuildMode.ViewPart && Highlight != null)
          {
            // The hovered part becomes the viewed one. The yellow box is dropped because the white
            // box now marks the part.
            ViewPart = Highlight as ShipPart;
            OpenPartGUI(ViewPart);
            
            SelectBox.Select(ViewPart, "White");
            HighlightBox.Deselect();
            Highlight = null;
            break;
          }
          break;
        case "PieceRotate":
          // Moves to the next attach point of the new part that has a free angle.
          SetAttachPoint();
          break;
        case "CancelShip":
          Universe.ConsoleCommand("Close Ship Builder", SaveSlot.ToString());
          break;
        case "SaveShip":
          // The name is read back from the GUI text box so that edits there are saved.
          SBShip.Name = (string)SBGUI.Query("ShipName", "Text");

          List<string> Plan = SBShip.SaveToPlan();
          ShipFile.SaveShip(SaveSlot, Plan.ToArray(), SBShip.Name);
          Universe.ConsoleCommand("Close Ship Builder", SaveSlot.ToString());
          break;
        case "DebugShowCollisionMaps":
          // Each event toggles the debug mapper: it is created on the first and destroyed on the
          // next.
          if (CM == null)
          {
            CM = Universe.World.Make("CyriRenCollisionMapper");
          }
          else
          {
            CM.Destroy();
            CM = null;
          }
          break;
      }
    }

    public override void Update(double DT)
    {
      base.Update(DT);

      Vector MouseLoc = Universe.World.CursorLocation;

      switch (Mode)
      {
        case BuildMode.PlacePart:
          {
            // Range starts at 1.0 and shrinks to each closer marker, so the nearest marker within
            // one unit wins. When every marker is farther away, none is highlighted.
            double Range = 1.0;
            Entity Point = null;
            foreach (Entity E in PlacementPoints.Children)
            {
              if (Vector.Distance(MouseLoc, E.Location) < Range)
              {
                Point = E;
                Range = Vector.Distance(MouseLoc, E.Location);
              }
            }
            // Textures are only swapped when the nearest marker changes.
            if (Point != HighlightPoint)
            {
              if (HighlightPoint != null)
              {
                HighlightPoint.Texture = new Texture("ShipBuilder.PivotIndicator");
              }
              HighlightPoint = Point;
              if (HighlightPoint != null)
              {
                HighlightPoint.Texture = new Texture("ShipBuilder.PivotIndicatorActive");
              }
            }

            break;
          }
        case BuildMode.SelectAngle:
          {
            // Converts the cursor direction into one of 24 steps of 15 degrees (12 / pi per
            // radian), e.g. pi/2 gives 6; a direction just short of 2 pi rounds to 24, which is 0.
            Angle REAngle = (Angle)(MouseLoc - PlacementLocation);
            byte NewAngle = (byte)(Math.Round((double)REAngle.Normalized * 12 / Math.PI) % 24);

            // Subtracts AngleFix modulo 24. For example, cursor step 3 with AngleFix 6 gives 24 +
            // 3 - 6 = 21. An AngleFix of 24 leaves the step unchanged, since 24 + N - 24 = N.
            if (AngleFix > NewAngle)
            {
              NewAngle = (byte)(24 + NewAngle - AngleFix);
            }
            else
            {
              NewAngle -= AngleFix;
            }

            PlacePart(NewAngle);
            
            break;
          }
        case BuildMode.ViewPart:
          {
            // Same nearest-within-one-unit search as PlacePart, run over the ship's parts.
            double Range = 1.0;
            Entity NewHighlight = null;

            foreach (Entity Part in SBShip.DesignEntities)
            {
              if (Vector.Distance(MouseLoc, Part.Location) < Range)
              {
                NewHighlight = Part;
                Range = Vector.Distance(MouseLoc, Part.Location);
              }
            }

            if (NewHighlight == null)
            {
              HighlightBox.Deselect();
              Highlight = null;
              break;
            }
            else if (NewHighlight != Highlight)
            {
              Highlight = NewHighlight;
              // The viewed part already has the white box, so hovering it hides the yellow box
              // instead of showing both.
              if (NewHighlight != ViewPart)
              {
                HighlightBox.Select(NewHighlight, "Yellow");
              }
              else
              {
                HighlightBox.Deselect();
              }
            }
            break;
          }
      }
    }

    public override void Destroy()
    {
      // Destroys the entities and GUI this builder made, then drops its references.
      base.Destroy();

      if (Inventory != null)
      {
        Inventory.Destroy();
        Inventory = null;
      }
      
      if (NewPart != null)
      {
        NewPart.Destroy();
        NewPart = null;
      }
      
      if (PlacementPoints != null)
      {
        PlacementPoints.Destroy();
        PlacementPoints = null;
      }
      
      if (HighlightPoint != null)
      {
        HighlightPoint.Destroy();
        HighlightPoint = null;
      }
      
      if (SelectBox != null)
      {
        SelectBox.Destroy();
        SelectBox = null;
      }
      
      if (HighlightBox != null)
      {
        HighlightBox.Destroy();
        HighlightBox = null;
      }
      
      if (SBGUI != null)
      {
        SBGUI.Destroy();
        SBGUI = null;
      }

      if (SBShip != null)
      {
        SBShip.Destroy();
        SBShip = null;
      }

      Universe = null;
      Highlight = null;
      ViewPart = null;
      PartGUI = null;
    }

    public void RemoveViewPart()
    {
      // Nothing happens unless the ship allows the removal. The part returns to the inventory,
      // ChangeMode refreshes the totals and CheckBalance updates the pointer.
      if (SBShip.CanRemovePiece(ViewPart))
      {
        SBShip.Detach(ViewPart);
        Inventory.AddPart(ViewPart.EntityType);
        ViewPart = null;
        ChangeMode(BuildMode.ViewPart);
        CheckBalance();
      }
    }

    public void PickPart(string PartType)
    {
      // Any unplaced part is destroyed first, so only one exists at a time.
      if (NewPart != null)
      {
        NewPart.Destroy();
        NewPart = null;
      }

      ShipPart PickedPart = PartHolder.DesignMake(PartType) as ShipPart;

      if (PickedPart != null)
      {
        // The first part of an empty design is attached at once, where DesignMake put it. The full
        // stock is then loaded, less that part.
        if (SBShip.DesignEntities.Count == 0)
        {
          AttachPart(PickedPart);
          LoadInventory();
        }
        else
        {
          NewPart = PickedPart;

          // The part stays non-solid and hidden until SelectAngle's PlacePart shows it.
          NewPart.Solid = false;
          NewPart.Visible = false;

          ChangeMode(BuildMode.PlacePart);
        }
      }
      else
      {
        ChangeMode(BuildMode.ViewPart);
        SBGUI.SetMessage("ERROR: Could not find part type " + PartType);
      }

      ViewPart = null;
    }

    /// <summary>
    /// Resets the stock to fixed counts and takes one off for each ShipPart on the ship; for
    /// example, a design with three Rods leaves five. It then closes any part panel, refreshes the
    /// totals and returns to ViewPart.
    /// </summary>
    void LoadInventory()
    {
      Inventory.Clear();
      Inventory.AddPart("TurboBoost", 2);
      Inventory.AddPart("SuperBoost", 2);
      Inventory.AddPart("Spreadgun", 2);
      Inventory.AddPart("Rod", 8);
      Inventory.AddPart("Booster", 2);
      Inventory.AddPart("Blaster", 2);
      Inventory.AddPart("MiniBlaster", 2);
      Inventory.AddPart("Cannon", 2);
      Inventory.AddPart("Shield", 2);
      Inventory.AddPart("KineticWhip", 2);
      Inventory.AddPart("OmegaRocket", 1);

      foreach (Entity E in SBShip.DesignEntities)
      {
        ShipPart PPart = E as ShipPart;
        if (PPart != null)
        {
          Inventory.RemovePart(PPart.EntityType);
        }
      }

      DeselectViewPart();
      ChangeMode(BuildMode.ViewPart);
    }

    void ChangeMode(BuildMode M)
    {
      // Undoes the old mode first, and this also runs when the mode does not change, which is how
      // ViewPart gets refreshed.
      if (Mode == BuildMode.SelectAngle)
      {
        SBGUI.SendCommand("TopPanel", "Enable");
        SBGUI.SendCommand("RightPanel", "Enable");
        SBGUI.SendCommand("SaveShip", "Show");
        SBGUI.SendCommand("CancelShip", "Show");
        SBGUI.SendCommand("PartsList", "Enable");
        SBGUI.SendCommand("PieceRotate", "Hide");
      }

      else if (Mode == BuildMode.PlacePart)
      {
        PlacementPoints.Clear();
      }

      else
      {
        // Leaving ViewPart, or re-entering it, drops the white select box.
        SelectBox.Deselect();
      }

      Mode = M;

      switch (Mode)
      {
        case BuildMode.PlacePart:
          if (NewPart != null)
          {
            // Collects the world position of every attach point on the ship, listing exact
            // duplicates once so that each position gets one marker.
            List<Vector> APoints = new List<Vector>();

            NewPart.Visible = false;

            foreach (Entity SBE in SBShip.DesignEntities)
            {
              ShipPart SBP = SBE as ShipPart;

              foreach (Vector AP in SBP.AttachPoints)
              {
                // Combines the attach point offset with the part's rotation, then offsets it by
                // the part's location.
                Vector Loc = AP + SBP.Rotation + SBP.Location;

                bool exists = false;
                foreach (Vector V in APoints)
                {
                  if (Loc == V)
                  {
                    exists = true;
                    break;
                  }
                }

                if (!exists)
                {
                  APoints.Add(Loc);
                }
              }
            }

            foreach (Vector V in APoints)
            {
              // Each marker is made as a child of PlacementPoints, where Update searches for the
              // nearest one.
              Universe.World.Make("SBPlacementPoint",
                  PlacementPoints, V, 0);
            }

            DeselectViewPart();
            OpenPartGUI(NewPart);
          }
          else
          {
            // Without a part there is nothing to place, so the builder falls back to ViewPart.
            SBGUI.SetMessage("Couldn't enter piece placing mode: no piece to place");
            ChangeMode(BuildMode.ViewPart);
          }
          break;

        case BuildMode.SelectAngle:
          SBGUI.SendCommand("TopPanel", "Disable");
          SBGUI.SendCommand("RightPanel", "Disable");
          SBGUI.SendCommand("SaveShip", "Hide");
          SBGUI.SendCommand("CancelShip", "Hide");
          SBGUI.SendCommand("PartsList", "Disable");

          // The highlighted marker becomes the pivot for every rotation tried from here on.
          PlacementLocation = HighlightPoint.Location;
          // Starting at the last index makes SetAttachPoint's first step wrap to 0. With three
          // points it tries 0, then 1, then 2.
          AttachPoint = (byte)(NewPart.AttachPoints.Length - 1);
          // The rotate button only appears when there is another attach point to switch to and the
          // part allows it.
          if (NewPart.AttachPoints.Length > 1 && !NewPart.NoRotate)
          {
            SBGUI.SendCommand("PieceRotate", "Show");
          }

          SetAttachPoint();

          // The markers were cleared on leaving PlacePart, so this reference is dropped. This
          // happens even if SetAttachPoint already fell back to PlacePart.
          HighlightPoint = null;
          break;

        case BuildMode.ViewPart:
          DeselectViewPart();
          // Destroys any part still being placed, so a caller that has just attached NewPart must
          // set it to null first.
          if (NewPart != null)
          {
            NewPart.Destroy();
          }
          NewPart = null;
          HighlightPoint = null;
          SBGUI.ClearHighlight();
          break;
      }
    }

    void DeselectViewPart()
    {
      if (PartGUI != null)
      {
        PartGUI.Destroy();
      }
      PartGUI = null;

      // Totals count every design entity and sum their Mass and HP. The part panel is closed
      // before they are recomputed.
      int NumParts = 0;
      double Mass = 0;
      double Health = 0;

      foreach (Entity E in SBShip.DesignEntities)
      {
        ShipPart P = E as ShipPart;
        NumParts++;
        Mass += P.Mass;
        Health += P.HP;
      }

      SBGUI.SendCommand("PartCount", "Text", NumParts.ToString());
      SBGUI.SendCommand("Mass", "Text", Mass.ToString());
      SBGUI.SendCommand("Health", "Text", Health.ToString());
    }

    bool AttachPart(ShipPart P)
    {
      // In SelectAngle the part is refused while AttachAngle is 255, that is, while no angle has
      // been placed since SetAttachPoint.
      if (P != null 
          && (Mode != BuildMode.SelectAngle || AttachAngle != 255))
      {
        SBShip.Attach(P, P.Location, P.Rotation);
        P.Solid = true;
        // An engine rotated strictly between pi/2 and 3 pi/2 gets DriveDir 1, and any other gets
        // -1. DriveTurn is 0 within 0.000001 of X = 0. Otherwise its sign comes from the side and
        // flips with DriveDir: rotation pi at X = -2 gives DriveDir 1 and DriveTurn 1, while
        // rotation 0 at X = -2 gives -1 and -1.
        if (P is Engine)
        {
          if ((double)P.Rotation > Math.PI / 2 && 
              (double)P.Rotation < Math.PI * 3 / 2)
          {
            (P as Engine).DriveDir = 1;
            if (Math.Abs(P.Location.X) < 0.000001)
            {
              (P as Engine).DriveTurn = 0;
            }
            else if (P.Location.X < -0.000001)
            {
              (P as Engine).DriveTurn = 1;
            }
            else
            {
              (P as Engine).DriveTurn = -1;
            }
          }
          else
          {
            (P as Engine).DriveDir = -1;
            if (Math.Abs(P.Location.X) < 0.000001)
            {
              (P as Engine).DriveTurn = 0;
            }
            else if (P.Location.X < -0.000001)
            {
              (P as Engine).DriveTurn = -1;
            }
            else
            {
              (P as Engine).DriveTurn = 1;
            }
          }
        }
        // The part is now on the ship, so the balance pointer and stock are updated.
        CheckBalance();
        Inventory.RemovePart(P.EntityType);
        SBGUI.ClearHighlight();
        return true;
      }
      return false;
    }

    void CheckBalance()
    {
      // Builds the centre of mass incrementally. Each part with mass moves COM toward itself by
      // its distance times m / (m + M), where M is the mass counted so far. The first part has M
      // 0, so COM moves fully onto it; parts of mass 2 at (4, 0) and then (0, 0) give (4, 0) and
      // then (2, 0).
      double M = 0;
      Vector COM = Vector.Empty;
      foreach (Entity E in SBShip.DesignEntities)
      {
        if (E.Mass > 0)
        {
          Vector newM = (E.Location - COM).Normalized
                        * (Vector.Distance(E.Location, COM) * E.Mass
                            / (E.Mass + M));
          COM += newM;
          M += E.Mass;
        }        
      }
      // Only the X offset is shown: left, right, or centred within 0.000001.
      double COMX = COM.X;

      if (COMX < -0.000001)
      {
        SBGUI.SendCommand("COMPointer", "Texture", 
            "ShipBuilder.COMLeft");
      }
      else if (COMX > 0.000001)
      {
        SBGUI.SendCommand("COMPointer", "Texture", 
            "ShipBuilder.COMRight");
      }
      else
      {
        SBGUI.SendCommand("COMPointer", "Texture", 
            "ShipBuilder.COMGood");
      }
    }

    /// <summary>
    /// Advances to the next attach point of NewPart and builds AnglesMask. Bit j is set when
    /// turning the part to j * 15 degrees about that point makes it hit any ship part, so 0xFFFFFF
    /// means all 24 angles are blocked.
    /// </summary>
    void SetAttachPoint()
    {
      byte Start = AttachPoint;
      // Further attach points are tried only while every angle is blocked. The loop stops after
      // returning to the starting index, so with one point it tries just that one.
      do
      {
        AttachPoint++;
        if (AttachPoint >= NewPart.AttachPoints.Length)
          AttachPoint = 0;

        AttachLocation = NewPart.AttachPoints[AttachPoint];

        uint NewAngles = 0;

        for (int j = 0; j < 24; ++j)
        {
          NewPart.Rotation = (Angle)(j * Math.PI / 12);
          // Places the part so that its chosen attach point lands on PlacementLocation, using the
          // same formula as PlacePart.
          NewPart.Location = PlacementLocation +
            (AttachLocation * -1 + NewPart.Rotation);

          foreach (Entity part in SBShip.DesignEntities)
          {
            if (NewPart != part &&
                PartsCollide(NewPart, part as ShipPart))
            {
              // One hit is enough to block angle j, so the inner search stops there.
              NewAngles |= (uint)(1 << j);

              break;
            }
          }
        }

        AnglesMask = NewAngles;
      } while (AnglesMask == 0xFFFFFF && Start != AttachPoint);

      // No attach point has a free angle, so the builder reports it and goes back to choosing a
      // point.
      if (AnglesMask == 0xFFFFFF)
      {
        SBGUI.SetMessage("There is no room for this piece at the selected" +
            " location.");
        ChangeMode(BuildMode.PlacePart);
        return;
      }

      // AngleFix is the rounded 15 degree step of the direction from the attach point to the
      // part's origin.
      AngleFix = (byte)Math.Round((double)((Angle)(AttachLocation * -1)).Normalized *
          12 / Math.PI);
      // 255 marks that no angle has been chosen yet, which blocks AttachPart until Update calls
      // PlacePart.
      AttachAngle = 255;
    }

    void OpenPartGUI(ShipPart P)
    {
      // Replaces any open panel with the one named by P.PartGUI and fills it from P.
      if (PartGUI != null)
      {
        PartGUI.Destroy();
      }
      PartGUI = SBGUI.OpenPartGUI(P.PartGUI);
      PartGUI.Part = P;
      // The remove button is shown only for a part already on the ship that CanRemovePiece allows,
      // and never for the part being placed.
      if (P != NewPart && SBShip.CanRemovePiece(P))
      {
        PartGUI.SendCommand("VPRemove", "Show");
      }
      else
      {
        PartGUI.SendCommand("VPRemove", "Hide");
      }
      PartGUI.SendCommand("ViewPartIcon", "Texture", P.Icon);
      PartGUI.SendCommand("ViewPartName", "Text", P.Name);
      PartGUI.SendCommand("ViewPartMass", "Text", "Mass: " + P.Mass);
      PartGUI.SendCommand("ViewPartHealth", "Text", "Health: " + P.HP);
    }

    /// <summary>
    /// Rotation step last passed to PlacePart, or 255 when none is valid.
    /// </summary>
    byte AttachAngle = 255;

    void PlacePart(byte AngleIndex)
    {
      // For 255 the part is hidden and a message is shown instead.
      AttachAngle = AngleIndex;
      if (AngleIndex == 255)
      {
        SBGUI.SetMessage("No room for the piece on the selected Disc");
        NewPart.Visible = false;
        return;
      }

      NewPart.Visible = true;
      NewPart.Rotation = (Angle)(AngleIndex * Math.PI / 12);
      NewPart.Location = PlacementLocation +
          (AttachLocation * -1 + NewPart.Rotation);
      // For example, index 6 is pi/2 and is bad when bit 6 (0x40) is set. A bad angle is still
      // drawn, but InputEvent will not attach it.
      NewPart.BadAngle = ((1 << AngleIndex) & AnglesMask) != 0;
    }

    static bool PartsCollide(ShipPart A, ShipPart B)
    {
      // A part without a Shape counts as a circle of its Radius around its Location; otherwise its
      // Shape polygon is used.
      if (A.Shape == null && B.Shape == null)
      {
        double PartDist = Vector.Distance(B.Location, A.Location);
        if (A.Radius + B.Radius > PartDist)
        {
          return true;
        }
      }
      else if (A.Shape == null)
      {
        // A circle centred exactly on one of the other part's attach points counts as not
        // colliding. The early return also skips the Clearance tests below.
        foreach (Vector AttachPoint in B.AttachPoints)
        {
          if (AttachPoint + B.Rotation + B.Location == A.Location)
          {
            return false; //<- Lazy, but works
          }
        }

        if (ShapeAndCircleCollide(A.Location, A.Radius, B.Shape))
        {
          return true;
        }
      }
      else if (B.Shape == null)
      {
        foreach (Vector AttachPoint in A.AttachPoints)
        {
          if (AttachPoint + A.Rotation + A.Location == B.Location)
          {
            return false; //<- Still lazy, still works
          }
        }

        if (ShapeAndCircleCollide(B.Location, B.Radius, A.Shape))
        {
          return true;
        }
      }
      else if (ShapesCollide(A.Shape, B.Shape))
      {
        return true;
      }

      // A's Clearance polygon is tested against B's shape, or against B's circle when B has no
      // Shape; B's Clearance is then tested the same way.
      if (A.Clearance != null && B.Shape != null)
      {
        if (ShapesCollide(A.Clearance, B.Shape))
        {
          return true;
        }
      }
      else if (A.Clearance != null && ShapeAndCircleCollide(B.Location, B.Radius,
          A.Clearance))
      {
        return true;
      }

      if (B.Clearance != null && A.Shape != null)
      {
        if (ShapesCollide(B.Clearance, A.Shape))
        {
          return true;
        }
      }
      else if (B.Clearance != null && ShapeAndCircleCollide(A.Location, A.Radius,
          B.Clearance))
      {
        return true;
      }

      return false;

    }

    /// <summary>
    /// Tests every edge of one polygon against every edge of the other. Each polygon is closed by
    /// an edge from its last vertex back to its first.
    /// </summary>
    static bool ShapesCollide(Vector[] ShapeA, Vector[] ShapeB)
    {
      // Go through every line in both shapes

      for (int i = 0; i < ShapeA.Length; i++)
      {
        Vector A, B, A2, A3, B2, B3;

        A = ShapeA[i];
        if (i == ShapeA.Length - 1)
        {
          B = ShapeA[0];
        }
        else
        {
          B = ShapeA[i + 1];
        }

        for (int j = 0; j < ShapeB.Length; j++)
        {
          B2 = ShapeB[j];
          if (j == ShapeB.Length - 1)
          {
            B3 = ShapeB[0];
          }
          else
          {
            B3 = ShapeB[j + 1];
          }

          // Due to the physics engine, this last conditional shouldn't be necessary
          if (A == B2)
          {
            // LinesCollide ignores segments that touch at a vertex, so a shared vertex is judged
            // by its corners instead. A2 and A3 are the previous vertices in ShapeA and ShapeB.
            // Identical corners count as overlap, as does any edge direction that AngleIsBetween
            // finds inside the other shape's pair.
            if (i == 0)
            {
              A2 = ShapeA[ShapeA.Length - 1];
            }
            else
            {
              A2 = ShapeA[i - 1];
            }
            if (j == 0)
            {
              A3 = ShapeB[ShapeB.Length - 1];
            }
            else
            {
              A3 = ShapeB[j - 1];
            }

            double Angle1 = (Angle)(A2 - A);
            double Angle2 = (Angle)(B - A);

            double Angle3 = (Angle)(A3 - B2);
            double Angle4 = (Angle)(B3 - B2);

            if (Angle1 == Angle3 && Angle2 == Angle4)
            {
              return true;
            }

            if (Angle.AngleIsBetween(Angle3, Angle1, Angle2)
                || Angle.AngleIsBetween(Angle4, Angle1, Angle2)
                || Angle.AngleIsBetween(Angle1, Angle3, Angle4)
                || Angle.AngleIsBetween(Angle2, Angle3, Angle4))
            {
              return true;
            }
          }

          if (LinesCollide(A, B, B2, B3))
          {
            return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Segment intersection in parametric form, where Ua and Ub are positions along AaAb and BaBb.
    /// </summary>
    static bool LinesCollide(Vector Aa, Vector Ab, Vector Ba, Vector Bb)
    {
      // Due to the physics engine, this last conditional shouldn't be necessary
      if (Aa == Ba || Aa == Bb || Ab == Ba || Ab == Bb)
      {
        // Segments that share an endpoint are reported as not colliding.
        return false;
      }

      double detU = (Bb.Y - Ba.Y) * (Ab.X - Aa.X)
        - (Bb.X - Ba.X) * (Ab.Y - Aa.Y);

      // A near-zero determinant means the segments are parallel or collinear, and these return
      // false even when they overlap.
      if (Math.Abs(detU) < 0.00001)
      {
        return false;
      }

      double Ua = ((Ab.X - Aa.X) * (Aa.Y - Ba.Y)
                  - (Ab.Y - Aa.Y) * (Aa.X - Ba.X)) / detU;
      double Ub = ((Aa.Y - Ba.Y) * (Bb.X - Ba.X)
                  - (Aa.X - Ba.X) * (Bb.Y - Ba.Y)) / detU;

      // For example, (0, 0) to (2, 0) against (1, -1) to (1, 1) gives detU 4 and Ua = Ub = 0.5, so
      // the segments cross at (1, 0).
      if (Ua >= 0 && Ua <= 1 && Ub >= 0 && Ub <= 1)
      {
        return true;
      }

      return false;
    }

    static bool ShapeAndCircleCollide(Vector P, double R, Vector[] Shape)
    {
      // A hit is an edge endpoint inside the circle, or a closest point on the edge within R that
      // lies strictly between the endpoints.
      for (int i = 0; i < Shape.Length; ++i)
      {
        int ii;
        if (i == Shape.Length - 1)
        {
          ii = 0;
        }
        else
        {
          ii = i + 1;
        }

        // Due to the physics engine, these first two conditionals shouldn't be necessary
        if (Vector.Distance(Shape[i], P) < R)
        {
          return true;
        }

        if (Vector.Distance(Shape[ii], P) < R)
        {
          return true;
        }

        Vector Segment = Shape[ii] - Shape[i];
        Vector PointToA = P - Shape[i];

        double S = Vector.DotProduct(PointToA, Segment);
        double LS = Vector.DotProduct(Segment, Segment);
        // T is P's projection onto the edge as a fraction of its length. For example, edge (0, 0)
        // to (4, 0) with P = (2, 1) gives S = 8, LS = 16, T = 0.5 and Closest = (2, 0), one unit
        // from P.
        double T = S / LS;

        Vector Closest = Shape[i] + (Segment * T);

        if (Vector.Distance(Closest, P) < R)
        {
          // Closest lies on the infinite line, so it only counts when it is strictly between the
          // endpoints in X or in Y; a vertical edge passes on the Y test.
          if ((Shape[i].X < Shape[ii].X && Shape[i].X < Closest.X
                && Closest.X < Shape[ii].X)
              || (Shape[ii].X < Shape[i].X && Shape[ii].X < Closest.X
                  && Closest.X < Shape[i].X)
              || (Shape[i].Y < Shape[ii].Y && Shape[i].Y < Closest.Y
                  && Closest.Y < Shape[ii].Y)
              || (Shape[ii].Y < Shape[i].Y && Shape[ii].Y < Closest.Y
                  && Closest.Y < Shape[i].Y))
          {
            return true;
          }
        }
      }
      return false;
    }
  }
}
