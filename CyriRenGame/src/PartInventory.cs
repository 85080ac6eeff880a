/*
 * Builds the ship builder screen and a scrolling part picker. ShipBuilderGUI lays out its panels
 * and takes focus when deployed. Each update it counts down a timed message and pushes the
 * inventory's part array into PartInventoryList whenever the inventory flags a change.
 * PartInventoryList shows twelve slots in two columns. Choosing a slot raises a "PartSelect"
 * click, which ShipBuilderGUI answers by reading the list's selection back and passing its type
 * name to the builder. SetSB has to be called before the first update, because Update reads the
 * inventory every frame.
 */
using System;
using System.Collections.Generic;

namespace CyriRen
    {
    class ShipBuilderGUI : GUIGroup
        {
        /// <summary>
        /// Stays null until SetSB sets it, and Update dereferences it every frame.
        /// </summary>
        ShipBuilderInventory Inventory = null;
        ShipBuilder SB;
		/// <summary>
		/// Holds the seconds left for the current message. -1 means the message field has already
		/// been blanked. Starting at 0 makes the first update blank it once.
		/// </summary>
		double MessageTimer = 0;

	public override void Deploy()
		{
		base.Deploy();
		Scale = GUI.Scale;
		Make("GUIInvisibleButton", new GUISettings{ Name = "Select", Scale = Scale});

		// The top bar stacks two horizontal backdrops. Each stat has its label at y -0.15 and its
		// value at y 0.15, in columns at x 2, 4 and 6.
		Make("GUIGroup", new GUISettings{Name = "TopPanel", Scale = new Size(Scale.X, 1.0), Position=GUIPosition.Top});
			Make("GUIImage", new GUISettings{Texture="CyriRenGUI.BackHorizontal", Scale = new Size(Scale.X,1.0), Parent="TopPanel"});
			Make("GUIImage", new GUISettings{Texture="CyriRenGUI.BackHorizontal", Scale = new Size(Scale.X,0.75), Parent="TopPanel"});
			Make("GUIText", new GUISettings{Name="TPartCount", Text = "Parts", TextSize = new Size(0.2,0.3), Location = new Vector(2.0,-0.15), Scale=new Size(2.5,0.3), Parent="TopPanel"});
			Make("GUIText", new GUISettings{Name="PartCount", TextSize = new Size(0.2,0.3), Location = new Vector(2.0,0.15), Scale=new Size(2.5,0.3), Parent="TopPanel"});
			Make("GUIText", new GUISettings{Name="TMass", Text = "Mass", TextSize = new Size(0.2,0.3), Location = new Vector(4.0,-0.15), Scale=new Size(2.5,0.3), Parent="TopPanel"});
			Make("GUIText", new GUISettings{Name="Mass", TextSize = new Size(0.2,0.3), Location = new Vector(4.0,0.15), Scale=new Size(2.5,0.3), Parent="TopPanel"});
			Make("GUIText", new GUISettings{Name="THealth", Text = "Health", TextSize = new Size(0.2,0.3), Location = new Vector(6.0,-0.15), Scale=new Size(2.5,0.3), Parent="TopPanel"});
			Make("GUIText", new GUISettings{Name="Health", TextSize = new Size(0.2,0.3), Location = new Vector(6.0,0.15), Scale=new Size(2.5,0.3), Parent="TopPanel"});

			Make("GUIText", new GUISettings{Name="NameTitle", Text="Name", TextSize = new Size(0.2,0.3), Location= new Vector(-5.0, 0.0), Scale = new Size(1.5,0.5), Parent="TopPanel"});
			Make("GUIImage", new GUISettings{Name = "COMPointer", Texture="ShipBuilder.COMGood", Location=new Vector(1.0,0.0), Scale=new Size(0.5), Parent="TopPanel"});
			Make("TextEntry", new GUISettings{Name="ShipName", Location = new Vector(-2.0, 0.0), Scale = new Size(4.75,0.5), Parent="TopPanel"});

		Make("GUIGroup", new GUISettings{Name = "RightPanel", Scale = new Size(3.0,10.0), Position=GUIPosition.Right});
			Make("GUIImage", new GUISettings{Texture="CyriRenGUI.BackVertical", Scale = new Size(3.0,10.0), Parent="RightPanel"});
			Make("GUIImage", new GUISettings{Texture="CyriRenGUI.BackVertical", Scale = new Size(2.5,9.5), Parent="RightPanel"});

		// MessageText is not part of any panel and is anchored to the bottom edge above the button
		// bar. SetMessage writes to it.
		Make("GUIText", new GUISettings{Name="MessageText", TextSize = new Size(0.25, 0.3), Location = new Vector(0.0,-1.5), Scale=new Size(9,0.5), Position=GUIPosition.Bottom});

		Make("GUIGroup", new GUISettings{Name = "BottomPanel", Scale = new Size(Scale.X, 1.0), Position=GUIPosition.Bottom});
			Make("GUIImage", new GUISettings{Texture="CyriRenGUI.BackHorizontal", Scale = new Size(Scale.X,1.0), Parent="BottomPanel"});
			Make("GUIImage", new GUISettings{Texture="CyriRenGUI.BackHorizontal", Scale = new Size(Scale.X,0.75), Parent="BottomPanel"});

			Make("P3Button", new GUISettings{Name="SaveShip", Text="Save", TextSize = new Size(0.25, 0.3), Texture = "Black", Location = new Vector(-2.5,0.0), Scale = new Size(3.0,0.5), Parent="BottomPanel"});
			Make("P3Button", new GUISettings{Name="CancelShip", Text="Cancel", TextSize = new Size(0.25, 0.3), Texture = "Black", Location = new Vector(2.5,0.0), Scale = new Size(3.0,0.5), Parent="BottomPanel"});
			// Starts hidden and spans the centre of the bottom bar between Save and Cancel.
			Make("P3Button", new GUISettings{Name="PieceRotate", Text="Change Attachment Point", TextSize = new Size(0.25, 0.3), Texture = "Black", Location = new Vector(0.0,0.0), Scale = new Size(9.0,0.5), Parent="BottomPanel", Hide=true});

		Make("PartInventoryList", new GUISettings{Name = "PartsList", Position = GUIPosition.Left});
		GUI.SetFocus(this);
		}

	public override void Update(double DT)
		{
		base.Update(DT);
		// Example: SetMessage sets 5.0, and with DT 0.5 ten updates bring the timer to 0. The next
		// update blanks the text and sets -1, so the blank is sent only once.
		if (MessageTimer > 0)
			MessageTimer-=DT;
		else if (MessageTimer != -1)
			{
			SendCommand("MessageText", "Text", "");
			MessageTimer=-1;
			}
		// The whole array is sent on each change. Resetting the flag means it is not sent again
		// until the inventory raises it once more.
		if (Inventory.GUIUpdate)
			{
			SendCommand("PartsList", "List", Inventory.List);
			Inventory.GUIUpdate = false;
			}
		}
		
        public override bool ClickEvent(string Event)
        {
			switch (Event)
			{
			// PartInventoryList.Select raises this event. The current selection is read back from
			// the list as a SparePart, and its TypeName goes to the builder.
			case "PartSelect":
				{
				SparePart A = (SparePart)Query("PartsList", "Selection");
				SB.PickPart(A.TypeName);
				return true;
				}
			case "VPRemove":
				SB.RemoveViewPart();
				return true;
			// Other events go to the builder only once SetSB has set it, and they are still
			// reported as unhandled.
			default:
				if (SB != null) SB.InputEvent(Event);
				return false;
			}
        }
        /// <summary>
        /// The base group is torn down before the builder and inventory references are dropped.
        /// </summary>
        public override void Destroy()
        {
        base.Destroy ();
        SB = null;
        Inventory = null;
        }

        public void SetSB(ShipBuilder A, ShipBuilderInventory I)
        {
		SB = A;
		Inventory = I;
        }
        		
		/// <summary>
		/// Each call replaces the text and restarts the five-second countdown that Update uses to
		/// blank it.
		/// </summary>
		public void SetMessage(string S)
			{
			SendCommand("MessageText", "Text", S);
			MessageTimer = 5.0;
			}
		
		/// <summary>
		/// This class does not handle "Index" itself, so its Command passes it on to the list
		/// framework.
		/// </summary>
		public void ClearHighlight()
			{
			SendCommand ("PartsList", "Index", -1);
			}
		
		/// <summary>
		/// The created GUI is named ShipPartGUI and has RightPanel's size and right anchoring, so
		/// it sits over that panel. The cast requires the type named by GUIName to be a
		/// ShipPartGUI.
		/// </summary>
		public ShipPartGUI OpenPartGUI(string GUIName)
			{
			ShipPartGUI T = (ShipPartGUI)Make(GUIName, new GUISettings{Name="ShipPartGUI", Scale = new Size(3.0,10.0), Position=GUIPosition.Right});
			return T;
			}
	}

    /// <summary>
    /// Shows parts as icon buttons in two columns of six rows, each with a quantity button 0.75
    /// below it. Even slots are in the left column at x -0.625 and odd slots are in the right
    /// column at x 0.625, with rows 1.5 apart.
    /// </summary>
    class PartInventoryList : GUIListFramework
        {
        public override void Deploy ()
            {
            base.Deploy ();
			Scale = new Size(3.0,10.5);

			Make("GUIImage", new GUISettings{Texture="CyriRenGUI.BackVertical", Scale = new Size(3.0,10.5)});
			Make("GUIImage", new GUISettings{Texture="CyriRenGUI.BackVertical", Scale = new Size(2.5,10.0)});
			
			Make("GUIButton", new GUISettings{Name="ListUp", Texture="CyriRenGUI.UpArrow", Location=new Vector(0.0,-5.0), Scale=new Size(1.0)});
			
			Make("GUIButton", new GUISettings{Name="Entry0", Location=new Vector(-0.625,-4.0), Scale=new Size(1.0)});
			Make("GUIButton", new GUISettings{Name="Entry1", Location=new Vector(0.625,-4.0), Scale=new Size(1.0)});
			Make("GUIButton", new GUISettings{Name="Entry2", Location=new Vector(-0.625,-2.5), Scale=new Size(1.0)});
			Make("GUIButton", new GUISettings{Name="Entry3", Location=new Vector(0.625,-2.5), Scale=new Size(1.0)});
			Make("GUIButton", new GUISettings{Name="Entry4", Location=new Vector(-0.625,-1.0), Scale=new Size(1.0)});
			Make("GUIButton", new GUISettings{Name="Entry5", Location=new Vector(0.625,-1.0), Scale=new Size(1.0)});
			Make("GUIButton", new GUISettings{Name="Entry6", Location=new Vector(-0.625,0.5), Scale=new Size(1.0)});
			Make("GUIButton", new GUISettings{Name="Entry7", Location=new Vector(0.625,0.5), Scale=new Size(1.0)});
			Make("GUIButton", new GUISettings{Name="Entry8", Location=new Vector(-0.625,2.0), Scale=new Size(1.0)});
			Make("GUIButton", new GUISettings{Name="Entry9", Location=new Vector(0.625,2.0), Scale=new Size(1.0)});
			Make("GUIButton", new GUISettings{Name="Entry10", Location=new Vector(-0.625,3.5), Scale=new Size(1.0)});
			Make("GUIButton", new GUISettings{Name="Entry11", Location=new Vector(0.625,3.5), Scale=new Size(1.0)});
			
			Make("GUIImage", new GUISettings{Name="Highlight", Texture="CyriRenGUI.Highlight", Scale=new Size(1.0), Hide=true});

			Make("GUITextButton", new GUISettings{Name="PQty0", TextSize=new Size(0.3), Texture="Black", Location=new Vector(-0.625,-3.25), Scale=new Size(0.9,0.5)});
			Make("GUITextButton", new GUISettings{Name="PQty1", TextSize=new Size(0.3), Texture="Black", Location=new Vector(0.625,-3.25), Scale=new Size(0.9,0.5)});
			Make("GUITextButton", new GUISettings{Name="PQty2", TextSize=new Size(0.3), Texture="Black", Location=new Vector(-0.625,-1.75), Scale=new Size(0.9,0.5)});
			Make("GUITextButton", new GUISettings{Name="PQty3", TextSize=new Size(0.3), Texture="Black", Location=new Vector(0.625,-1.75), Scale=new Size(0.9,0.5)});
			Make("GUITextButton", new GUISettings{Name="PQty4", TextSize=new Size(0.3), Texture="Black", Location=new Vector(-0.625,-0.25), Scale=new Size(0.9,0.5)});
			Make("GUITextButton", new GUISettings{Name="PQty5", TextSize=new Size(0.3), Texture="Black", Location=new Vector(0.625,-0.25), Scale=new Size(0.9,0.5)});
			Make("GUITextButton", new GUISettings{Name="PQty6", TextSize=new Size(0.3), Texture="Black", Location=new Vector(-0.625,1.25), Scale=new Size(0.9,0.5)});
			Make("GUITextButton", new GUISettings{Name="PQty7", TextSize=new Size(0.3), Texture="Black", Location=new Vector(0.625,1.25), Scale=new Size(0.9,0.5)});
			Make("GUITextButton", new GUISettings{Name="PQty8", TextSize=new Size(0.3), Texture="Black", Location=new Vector(-0.625,2.75), Scale=new Size(0.9,0.5)});
			Make("GUITextButton", new GUISettings{Name="PQty9", TextSize=new Size(0.3), Texture="Black", Location=new Vector(0.625,2.75), Scale=new Size(0.9,0.5)});
			Make("GUITextButton", new GUISettings{Name="PQty10", TextSize=new Size(0.3), Texture="Black", Location=new Vector(-0.625,4.25), Scale=new Size(0.9,0.5)});
			Make("GUITextButton", new GUISettings{Name="PQty11", TextSize=new Size(0.3), Texture="Black", Location=new Vector(0.625,4.25), Scale=new Size(0.9,0.5)});

			Make("GUIButton", new GUISettings{Name="ListDown", Texture="CyriRenGUI.DownArrow", Location=new Vector(0.0,5.0), Scale=new Size(1.0)});

			SendCommand("ListUp", "Textures", new [] {"CyriRenGUI.UpArrow", "CyriRenGUI.UpArrow-Over", "CyriRenGUI.UpArrow-Down", "CyriRenGUI.UpArrow-Disabled"});
			SendCommand("ListDown", "Textures", new [] {"CyriRenGUI.DownArrow", "CyriRenGUI.DownArrow-Over", "CyriRenGUI.DownArrow-Down", "CyriRenGUI.DownArrow-Disabled"});
			// Must match the Entry0 to Entry11 and PQty0 to PQty11 names, because UpdateList
			// builds those names from 0 up to VisibleEntries - 1.
			VisibleEntries = 12;
			// Runs once at deploy so that empty slots are hidden and the arrows are set before any
			// list arrives.
			UpdateList();   
            }
        
        public override bool ClickEvent (string E)
            {
            switch (E)
				{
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

				case "ListUp":
					// A step of 2 is exactly one row, so even entries stay in the left column
					// after scrolling.
					Scroll(-2);
					return true;
				case "ListDown":
					Scroll(2);
					return true;
				default:
					return base.ClickEvent (E);
				}
            }
		
		public override bool MoveUpEvent (string Target)
			{
			// Moving up steps back one row in the same column. The check for more than 1 keeps the
			// index from going below 0. Select takes a slot, so from the top row the list scrolls
			// up one row instead.
			if (SelectionIndex>1) Select(StepRow(-2));
			return true;
			}

		public override bool MoveDownEvent (string Target)
			{
			// Moving down steps one row only if an entry exists two places further on; from the
			// bottom row the list scrolls down one row instead.
			if (SelectionIndex < Entries.Count - 2)
				Select(StepRow(2));
			return true;
			}

		public override bool MoveLeftEvent (string Target)
			{
			// Left moves only from an odd, right-column slot. The parity is tested on
			// SelectionIndex, but the new index is built from RelativeIndex.
			if (SelectionIndex>0 && (SelectionIndex%2)==1) Select(RelativeIndex-1);
			return true;
			}

		public override bool MoveRightEvent (string Target)
			{
			// Right moves only from an even slot with an entry after it. With 5 entries, slot 4 is
			// even, but 4 < 4 fails, so it stays put.
			if (SelectionIndex<Entries.Count-1 && (SelectionIndex%2)==0) Select(RelativeIndex+1);
			return true;
			}
		
		/// <summary>
		/// Setting ListUpdate asks for a redraw. The "PartSelect" click then reaches
		/// ShipBuilderGUI, and taking focus afterwards keeps arrow keys on the list.
		/// </summary>
		protected void Select(int Index)
			{
			RelativeIndex = Index;
			ListUpdate = true;
			InputEvent(InputTypes.Click, "PartSelect");
			GUI.SetFocus(this);
			}
		
        protected override void UpdateList ()
            {
            base.UpdateList ();
            
			// Slot c shows entry TopIndex + c. Example: with TopIndex 2 and 5 entries, slots 0 to
			// 2 show entries 2 to 4, and slots 3 to 11 are hidden along with their quantities.
			for (int c = 0; c < VisibleEntries; c++)
				{
				if (c+TopIndex >= Entries.Count)
					{
					SendCommand("Entry"+c, "Hide");
					SendCommand("PQty"+c, "Hide");
					}
				else
					{
					SendCommand("Entry"+c, "Show");
                    SendCommand("Entry"+c, "Texture", ((SparePart)Entries[c+TopIndex]).Icon);
                    SendCommand("PQty"+c, "Show");
					SendCommand("PQty"+c, "Text", ((SparePart)Entries[c+TopIndex]).Quantity);
					}
				}
			// The highlight is shown when RelativeIndex is between 0 and TopIndex + VisibleEntries
			// - 1. It is then moved to the local location of the button named "Entry" plus
			// RelativeIndex.
			if (RelativeIndex < 0 || RelativeIndex > TopIndex+VisibleEntries-1)
				SendCommand("Highlight", "Hide");
			else
				{
				SendCommand("Highlight", "Show");
				SendCommand("Highlight", "Location", Query("Entry"+RelativeIndex, "Local Location"));
				}

			// Up is disabled at the top of the list. Down is disabled once the last slot reaches
			// the end: with 12 entries and TopIndex 0, 0 + 12 >= 12 disables it.
			if (TopIndex == 0)
				SendCommand("ListUp", "Disable");
			else
				SendCommand("ListUp", "Enable");
				
			if (TopIndex + VisibleEntries >= Entries.Count)
				SendCommand("ListDown", "Disable");
			else
				SendCommand("ListDown", "Enable");
            }
            
        public override void Command (string Task, object Data)
        	{
            switch (Task)
                {
               	case "List":
					// Only a SparePart array is accepted, and it replaces all entries. An empty
					// array leaves the list empty, and any other data goes to BadCommand.
					if (Data is SparePart[])
						{
						Entries.Clear();
						foreach (SparePart P in (SparePart[])Data)
							Entries.Add(P);
						ListUpdate = true;
						}
					else BadCommand(Task, Data);
					break;
               	default:
               		base.Command (Task, Data);
               		break;
               	}                                
        	}            

        }

    }
