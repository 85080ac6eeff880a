using System;

namespace CyriRen
{
	/// <summary>
	/// Base of text fields. Typed characters and backspaces, which the input system sends to the
	/// focused element, edit the text; every change goes through SetText, which subclasses
	/// override to show it.
	/// </summary>
	public class GUITextEntryFramework : GUIGroup
	{
		private string Text = string.Empty;

		protected virtual void SetText(string _Text)
		{
			Text = _Text;
		}

		public override void TextCharacter(char Character)
		{
			SetText(Text + Character);
		}

		/// <summary>
		/// Removes the last character; an empty text stays empty.
		/// </summary>
		public override void TextBackspace()
		{
			if (Text.Length > 0)
				SetText(Text.Substring(0, Text.Length - 1));
		}

		public override void Command(string Task, object Data)
		{
			switch (Task)
			{
				case "Text":
					if (Data is string)
						SetText((string)Data);
					else
						this.BadCommand(Task, Data);
					break;
				default:
					base.Command(Task, Data);
					break;
			}
		}

		public override object Query(string Subject)
		{
			switch (Subject)
			{
				case "Text":
					return Text;
				default:
					return base.Query(Subject);
			}
		}
	}
}
