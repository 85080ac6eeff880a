/*
 * Builds the ship selection screen and passes user input on to a ShipSelect as named events.
 * Deploy lays out a mask, a bottom panel whose Play, Edit, Delete and Create buttons start hidden,
 * an Exit button, previous and next arrows, a ship name label, a title image and a hidden delete
 * confirmation box, then takes GUI focus. SetSS must be called before any input, because the arrow
 * handlers and the switch cases call SS without a null check. Deleting takes two steps, and the
 * Delete button only shows the box.
 */
namespace CyriRen
{
   internal class ShipSelectGUI : GUIGroup
   {
      ShipSelect SS;
      public void SetSS( ShipSelect S )
      {
         SS = S;
      }

      public override void Deploy()
      {
         base.Deploy();

         // Matches the whole GUI area; BottomPanel and its backgrounds take their width from this.
         Scale = GUI.Scale;

         Make( "GUIGroup",
               new GUISettings()
                  .Set( n => n.Name = "Mask" )
                  .Set( n => n.Scale = 12 ) );

         // Four copies of MainMenu.Mask fill the 6×6 quadrants around the centre at (±3, ±3). Each
         // Size component is negative on the axis where its quadrant lies on the positive side.
         Make( "GUIImage",
               new GUISettings()
                  .Set( n => n.Parent = "Mask" )
                  .Set( n => n.Texture = "MainMenu.Mask" )
                  .Set( n => n.Location = new Vector( -3, -3 ) )
                  .Set( n => n.Scale = new Size( 6, 6 ) ) );

         Make( "GUIImage",
               new GUISettings()
                  .Set( n => n.Parent = "Mask" )
                  .Set( n => n.Texture = "MainMenu.Mask" )
                  .Set( n => n.Location = new Vector( 3, -3 ) )
                  .Set( n => n.Scale = new Size( -6, 6 ) ) );

         Make( "GUIImage",
               new GUISettings()
                  .Set( n => n.Parent = "Mask" )
                  .Set( n => n.Texture = "MainMenu.Mask" )
                  .Set( n => n.Location = new Vector( -3, 3 ) )
                  .Set( n => n.Scale = new Size( 6, -6 ) ) );

         Make( "GUIImage",
               new GUISettings()
                  .Set( n => n.Parent = "Mask" )
                  .Set( n => n.Texture = "MainMenu.Mask" )
                  .Set( n => n.Location = new Vector( 3, 3 ) )
                  .Set( n => n.Scale = new Size( -6, -6 ) ) );

         // Four black images, one per mask corner and each GUI.Scale in size, are aligned away
         // from the centre to cover the area outside the mask.
         Make( "GUIImage",
               new GUISettings()
                  .Set( n => n.Parent = "Mask" )
                  .Set( n => n.Texture = "Black" )
                  .Set( n => n.Scale = GUI.Scale )
                  .Set( n => n.Position = GUIPosition.Bottom_Left )
                  .Set( n => n.Alignment = GUIPosition.Bottom_Right ) );

         Make( "GUIImage",
               new GUISettings()
                  .Set( n => n.Parent = "Mask" )
                  .Set( n => n.Texture = "Black" )
                  .Set( n => n.Scale = GUI.Scale )
                  .Set( n => n.Position = GUIPosition.Bottom_Right )
                  .Set( n => n.Alignment = GUIPosition.Bottom_Left ) );

         Make( "GUIImage",
               new GUISettings()
                  .Set( n => n.Parent = "Mask" )
                  .Set( n => n.Texture = "Black" )
                  .Set( n => n.Scale = GUI.Scale )
                  .Set( n => n.Position = GUIPosition.Top_Left )
                  .Set( n => n.Alignment = GUIPosition.Top_Right ) );

         Make( "GUIImage",
               new GUISettings()
                  .Set( n => n.Parent = "Mask" )
                  .Set( n => n.Texture = "Black" )
                  .Set( n => n.Scale = GUI.Scale )
                  .Set( n => n.Position = GUIPosition.Top_Right )
                  .Set( n => n.Alignment = GUIPosition.Top_Left ) );

         // A full-width strip along the bottom that holds the ship action buttons. Its two
         // background images are 1 and 0.75 high.
         Make( "GUIGroup",
               new GUISettings()
                  .Set( n => n.Name = "BottomPanel" )
                  .Set( n => n.Scale = new Size( Scale.X, 1 ) )
                  .Set( n => n.Position = GUIPosition.Bottom_Right ) );

         Make( "GUIImage",
               new GUISettings()
                  .Set( n => n.Parent = "BottomPanel" )
                  .Set( n => n.Texture = "CyriRenGUI.BackHorizontal" )
                  .Set( n => n.Scale = new Size( Scale.X, 1 ) ) );

         Make( "GUIImage",
               new GUISettings()
                  .Set( n => n.Parent = "BottomPanel" )
                  .Set( n => n.Texture = "CyriRenGUI.BackHorizontal" )
                  .Set( n => n.Scale = new Size( Scale.X, .75 ) ) );

         // Play and Create share the panel centre, while Edit sits 4 to the left and Delete 4 to
         // the right; all four start hidden.
         Make( "P3Button",
               new GUISettings()
                  .Set( n => n.Parent = "BottomPanel" )
                  .Set( n => n.Name = "PlayShip" )
                  .Set( n => n.Text = "Play" )
                  .Set( n => n.TextSize = new Size( .25, .3 ) )
                  .Set( n => n.Texture = "Black" )
                  .Set( n => n.Scale = new Size( 3.9, .5 ) )
                  .Set( n => n.Hide = true ) );

         Make( "P3Button",
               new GUISettings()
                  .Set( n => n.Parent = "BottomPanel" )
                  .Set( n => n.Name = "EditShip" )
                  .Set( n => n.Text = "Edit" )
                  .Set( n => n.TextSize = new Size( .25, .3 ) )
                  .Set( n => n.Texture = "Black" )
                  .Set( n => n.Location = new Vector(-4, 0) )
                  .Set( n => n.Scale = new Size( 3.9, .5 ) )
                  .Set( n => n.Hide = true ) );

         Make( "P3Button",
               new GUISettings()
                  .Set( n => n.Parent = "BottomPanel" )
                  .Set( n => n.Name = "DeleteShip" )
                  .Set( n => n.Text = "Delete" )
                  .Set( n => n.TextSize = new Size( .25, .3 ) )
                  .Set( n => n.Texture = "Black" )
                  .Set( n => n.Location = new Vector( 4, 0 ) )
                  .Set( n => n.Scale = new Size( 3.9, .5 ) )
                  .Set( n => n.Hide = true ) );

         Make( "P3Button",
               new GUISettings()
                  .Set( n => n.Parent = "BottomPanel" )
                  .Set( n => n.Name = "NewShip" )
                  .Set( n => n.Text = "Create" )
                  .Set( n => n.TextSize = new Size( .25, .3 ) )
                  .Set( n => n.Texture = "Black" )
                  .Set( n => n.Scale = new Size( 3.9, .5 ) )
                  .Set( n => n.Hide = true ) );

         // Exit stays visible at the panel's bottom right, and its click falls through the switch
         // to reach SS as "Quit".
         Make( "P3Button",
               new GUISettings()
                  .Set( n => n.Parent = "BottomPanel" )
                  .Set( n => n.Name = "Quit" )
                  .Set( n => n.Text = "Exit" )
                  .Set( n => n.TextSize = new Size( .5, .6 ) )
                  .Set( n => n.Texture = "Black" )
                  .Set( n => n.Scale = new Size( 2, .75 ) )
                  .Set( n => n.Position = GUIPosition.Bottom_Right ) );

         // Arrow buttons sit 6 units either side of the centre, and their names are the event
         // strings that ClickEvent forwards.
         Make( "GUIButton",
               new GUISettings()
                  .Set( n => n.Name = "Next Ship" )
                  .Set( n => n.Texture = "CyriRenFont.StarkB.Right" )
                  .Set( n => n.Location = new Vector( 6, 0 ) )
                  .Set( n => n.Scale = 1 ) );

         Make( "GUIButton",
               new GUISettings()
                  .Set( n => n.Name = "Prev Ship" )
                  .Set( n => n.Texture = "CyriRenFont.StarkB.Left" )
                  .Set( n => n.Location = new Vector(-6, 0) )
                  .Set( n => n.Scale = 1 ) );

         // Placeholder text for the label named "Ship Name".
         Make( "GUIText",
               new GUISettings()
                  .Set( n => n.Name = "Ship Name" )
                  .Set( n => n.Text = "SHIP NAME" )
                  .Set( n => n.TextSize = 1 )
                  .Set( n => n.Location = new Vector( 0, -1 ) )
                  .Set( n => n.Scale = new Size( GUI.Scale.X, 1 ) )
                  .Set( n => n.Position = GUIPosition.Bottom_Right ) );

         // Title image at the bottom left, 4 by 3 in size.
         Make( "GUIImage",
               new GUISettings()
                  .Set( n => n.Texture = "MainMenu.TitleName" )
                  .Set( n => n.Position = GUIPosition.Bottom_Left )
                  .Set( n => n.Scale = new Size( 4,3 ) ) );
         
         // Stays hidden until DeleteShip is clicked.
         Make( "GUIButtonBox",
               new GUISettings()
                  .Set( n => n.Name = "ConfirmDeleteBox" )
                  .Set( n => n.Text = "Delete this ship?" )
                  .Set( n => n.Texture = "CyriRenGUI.BackVertical" )
                  .Set( n => n.Scale = new Size( 8.5,4 ) )
                  .Set( n => n.Hide = true ) );
         // The array pairs each button name with its label: ConfirmDelete shows Yes and
         // CancelDelete shows No.
         SendCommand("ConfirmDeleteBox", "Buttons",new string[4]{"ConfirmDelete", "Yes", "CancelDelete", "No" });

         // The group takes GUI focus once every element exists.
         GUI.SetFocus( this );
      }

      /// <summary>
      /// Left and right movement cycles ships in the same way as the arrow buttons.
      /// </summary>
      public override bool MoveLeftEvent( string Target )
      {
         SS.InputEvent( "Prev Ship" );
         return true;
      }

      public override bool MoveRightEvent( string Target )
      {
         SS.InputEvent( "Next Ship" );
         return true;
      }

      /// <summary>
      /// base.ClickEvent runs first for every event. Arrow clicks and PlayShip are passed on and
      /// return true; DeleteShip only shows the confirmation box, and ConfirmDelete sends
      /// "DeleteShip" to SS. Any other name, such as EditShip, NewShip, Quit or CancelDelete, goes
      /// to SS unchanged when SS is set, and the method returns false.
      /// </summary>
      public override bool ClickEvent( string E )
      {
         base.ClickEvent(E);
         switch (E)
         {
            case "Next Ship":
               {
                  SS.InputEvent("Next Ship");
                  return true;
               }
            case "Prev Ship":
               {
                  SS.InputEvent("Prev Ship");
                  return true;
               }
            case "PlayShip":
               {
                  // The Play button's event reaches SS renamed as "PlayMap".
                  SS.InputEvent("PlayMap");
                  return true;
               }
            case "DeleteShip":
               {
                  SendCommand("ConfirmDeleteBox", "Show");
                  return false;
               }
            case "ConfirmDelete":
               {
                  // Only the confirmation sends the delete request.
                  SS.InputEvent("DeleteShip");
                  return false;
               }
         }
         if (SS != null)
            SS.InputEvent(E);
         return false;
      }
   }
}
