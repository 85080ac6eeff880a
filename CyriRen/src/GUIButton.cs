using System;

namespace CyriRen
{
	/// <summary>
	/// An element that takes the cursor. Its clicks reach the parent as ClickEvent with the
	/// button's Name, through the usual bubbling.
	/// </summary>
	public class GUIButton : GUIEntity
	{
		/// <summary>
		/// Set by the "Textures" command: normal, over and down first, and the last entry is the
		/// disabled texture. While null, Texture is drawn in every state.
		/// </summary>
		protected Texture[] Textures;

		/// <summary>
		/// 0 normal, 1 the cursor is over it, 2 pressed.
		/// </summary>
		private int State;

		protected override void Init()
		{
			base.Init();
			Interactive = true;
		}

		/// <summary>
		/// The hit test; the base tests the rectangle of Location and Scale. Overrides may narrow it
		/// to the shape of the picture.
		/// </summary>
		public virtual bool CursorOver(Vector Cursor)
		{
			return base.CheckCursorOver(Cursor) != null;
		}

		public override GUIEntity CheckCursorOver(Vector MP)
		{
			if (CursorOver(MP))
				return this;
			else
				return null;
		}

		/// <summary>
		/// Follows the cursor events for the texture state, then handles them as any element does.
		/// </summary>
		public override bool InputEvent(InputTypes InputType, string Target)
		{
			switch (InputType)
			{
				case InputTypes.HOVER_ON:
				case InputTypes.HOVER:
				case InputTypes.UP_A:
					State = 1;
					break;
				case InputTypes.DOWN_A:
				case InputTypes.HOLD_A:
					State = 2;
					break;
				case InputTypes.HOVER_OFF:
					State = 0;
					break;
				default: break;
			}
			return base.InputEvent(InputType, Target);
		}

		public override void Command(string Task, object Data)
		{
			switch (Task)
			{
				case "Textures":
					if (Data is string[])
					{
						string[] Names = (string[])Data;
						Textures = new Texture[Names.Length];
						for (int i = 0; i < Names.Length; i++)
							Textures[i] = Names[i];
					}
					else
						this.BadCommand(Task, Data);
					break;
				default:
					base.Command(Task, Data);
					break;
			}
		}

		/// <summary>
		/// A button that is not Interactive shows the disabled texture.
		/// </summary>
		public override void Draw(SpriteCache Cache)
		{
			if (Textures == null)
			{
				base.Draw(Cache);
				return;
			}

			if (Visible)
			{
				int i = Interactive ? State : Textures.Length - 1;
				Cache.AddGUISprite(ref Textures[i], Location, Scale);
			}
		}
	}
}
