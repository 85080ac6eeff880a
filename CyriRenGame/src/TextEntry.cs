/*
 * A single-line text input made of a black background button, a centred text label and a thin
 * blinking cursor. Clicking the background takes focus, confirming drops it, and gaining focus
 * shows the cursor and restarts its blink. SetText keeps the label inside the box by cutting from
 * the front, then parks the cursor just right of the text.
 */
namespace CyriRen
{
   internal class TextEntry : GUITextEntryFramework
   {
      bool ShowCursor = false;
      double BlinkTime = 0;
      public override void Deploy()
      {
         base.Deploy();
         Make("GUIButton", new GUISettings()
                           .Set(n => n.Name = "Background")
                           .Set(n => n.Texture = "Black")
                           .Set(n => n.Scale = Scale)

                           );

         Make("GUIText", new GUISettings()
                           .Set(n => n.Name = "Text")
                           .Set(n => n.TextSize = new Size(0.25, 0.25))
                           .Set(n => n.Scale = Scale)
                           .Set(n => n.Position = GUIPosition.Center)
                           .Set(n => n.TextAlignment = GUIPosition.Center)

                           );

         Make("GUIImage", new GUISettings()
                           .Set(n => n.Name = "InputCursor")
                           .Set(n => n.Scale = new Size(1.0 / 16, (8.0 / 10) * (1.35 / 3)))
                           .Set(n => n.Position = GUIPosition.Center)
                           .Set(n => n.Texture = "Purple")
                           .Set( n => n.Hide = true )
                           );



      }

      /// <summary>
      /// After the full text is shown, the first character is dropped for as long as the right edge
      /// passes Scale.X − 1/8, and the rest is shown with a leading '·' to mark the cut. A long
      /// string therefore keeps its tail, shown as '·' plus the last characters that fit.
      /// </summary>
      protected override void SetText( string _Text )
      {
         base.SetText( _Text );
         
         SendCommand("Text", "Text", _Text );

         while( (double)Query( "Text", "Right Edge" )>Scale.X-0.125 && _Text.Length>0 )
         {
            _Text = _Text.Substring(1, _Text.Length - 1);
            SendCommand("Text", "Text", "·" + _Text );
         }

         Vector ICL = new Vector((double)Query("Text", "Right Edge") + 1.0 / 16, 0);
         SendCommand("InputCursor", "Location", ICL);
      }

      public override bool ClickEvent( string Event )
      {
         if (Event == "Background")
            GUI.SetFocus(this);

         return base.ClickEvent(Event);
      }

      public override bool ConfirmEvent( string Target )
      {
         GUI.LoseFocus(this);
         return true;
      }

      public override bool FocusEvent( string Target )
      {
         ShowCursor = true;
         BlinkTime = 0;
         SendCommand( "InputCursor", "Show" );
         return false;
      }

      public override bool LoseFocusEvent( string Target )
      {
         ShowCursor = false;
         SendCommand("InputCursor", "Hide");
         return false;
      }

      public override void Update(double DT)
      {
         if (ShowCursor)
         {
            BlinkTime += DT;
            // Flips cursor visibility every 0.5 units of DT while focused.
            if (BlinkTime > .5)
            {
               SendCommand("InputCursor", "Toggle Visible");
               BlinkTime = 0;
            }
         }

         base.Update(DT);
      }

      /// <summary>
      /// Text style commands go to the inner label, and all other commands go to the base.
      /// </summary>
      public override void Command( string Task, object Data )
      {
         switch (Task)
         {
            case "Text Size":
            case "Text Alignment":
            case "Font":
               {
                  SendCommand("Text", Task, Data);
                  break;
               }
            default:
               {
                  base.Command(Task, Data);
                  break;
               }
         }
      }
   }
}
