using System;

namespace CyriRen
{
	/// <summary>
	/// A button that draws nothing, for catching clicks over an area.
	/// </summary>
	public class GUIInvisibleButton : GUIButton
	{
		public override void Draw(SpriteCache Cache)
		{
		}
	}
}
