using System;

namespace CyriRen
{
	/// <summary>
	/// A picture: draws its Texture over its Scale and takes no input.
	/// </summary>
	public class GUIImage : GUIEntity
	{
		protected override void Init()
		{
			base.Init();
			Interactive = false;
		}
	}
}
