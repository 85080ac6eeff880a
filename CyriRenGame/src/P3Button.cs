/*
 * A text button that takes the P3GUI button textures and a text size of 0.25 when deployed.
 */
namespace CyriRen
{
   public class P3Button : GUITextButton
   {
      public override void Deploy()
      {
         base.Deploy();
         Command( "Textures", P3GUI.Button );
         Command( "Text Size", new Size( .25,.25 ) );
      }
   }
}
