/*
 * Each update sends GUI.CursorLocation as a "Location" command before the base update, and Show
 * and Hide send matching commands.
 */
namespace CyriRen
{
    public class GUICursor : GUIGroup
    {
        public override void Update(double DT)
        {
            Command("Location", GUI.CursorLocation);

            base.Update(DT);
        }

        public void Show()
        {
            Command("Show");
        }

        public void Hide()
        {
            Command("Hide");
        }
    }
}
