/*
 * A GUI cursor that adds one top-centred image at identity scale during Deploy and sets its Order
 * to 10000 during Init.
 */
namespace CyriRen
{
  class CyriRenCursor : GUICursor
  {
    public override void Deploy()
    {
      base.Deploy();

      Make("GUIImage", new GUISettings()
      {
        Name = "PiCursor",
        Texture = "CyriRenGUI.PiCursor",
        Scale = Size.Identity,
        Alignment = GUIPosition.Top_Center,
      });
    }

    protected override void Init()
    {
      base.Init();
      Order = 10000;
    }
  }
}
