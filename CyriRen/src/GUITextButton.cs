using System;

namespace CyriRen
{
	/// <summary>
	/// A button with a GUIText label drawn over its centre. "Text", "Text Size", "Text Alignment"
	/// and "Font" go to the label.
	/// </summary>
	public class GUITextButton : GUIButton
	{
		private GUIText Label;

		/// <summary>
		/// The label takes this button's Scale, which clips its text, so the Scale must be set
		/// before Deploy, as GUIGroup.Make does.
		/// </summary>
		public override void Deploy()
		{
			base.Deploy();

			Label = new GUIText();
			Label.GUI = GUI;
			Label.Scale = Scale;
			Label.Deploy();
		}

		public override void Command(string Task, object Data)
		{
			switch (Task)
			{
				case "Text":
				case "Text Size":
				case "Text Alignment":
				case "Font":
					Label.Command(Task, Data);
					break;
				default:
					base.Command(Task, Data);
					break;
			}
		}

		public override void Draw(SpriteCache Cache)
		{
			base.Draw(Cache);

			if (Visible)
			{
				Label.Location = Location;
				Label.Draw(Cache);
			}
		}
	}
}
