using System;
using System.Collections.Generic;

namespace CyriRen
{
	/// <summary>
	/// The screen that holds the root GUI elements. GUI units: the screen is Scale.Y (12) units
	/// high and as wide as the window's aspect ratio makes it, centred on 0, with Y growing
	/// downward.
	/// </summary>
	public class GUICanvas : CyriRenObject
	{
		protected Universe Universe;

		/// <summary>
		/// Root elements, kept sorted by Order like a group's children. Roots have no Parent.
		/// </summary>
		public List<GUIEntity> Entities = new List<GUIEntity>();

		/// <summary>
		/// GUI clock in seconds, advanced by Update.
		/// </summary>
		public double Time;

		/// <summary>
		/// The extent of the screen in GUI units; each root is made this size.
		/// </summary>
		public Size Scale;

		/// <summary>
		/// The element that takes text and menu keys; null when nothing has focus.
		/// </summary>
		public GUIEntity Focus { get; private set; }

		/// <summary>
		/// Earlier focus holders, latest last. Focus returns to them as later holders let it go.
		/// </summary>
		private List<GUIEntity> FocusHistory = new List<GUIEntity>();

		/// <summary>
		/// The cursor in GUI units. The input system measures it in screen heights.
		/// </summary>
		public Vector CursorLocation
		{
			get { return Universe.CursorLocation * Scale.Y; }
		}

		/// <summary>
		/// Reads the resolution from the Universe, so the graphics system must exist first. A
		/// canvas made without a Universe (as in tests) keeps an empty Scale until one is set.
		/// </summary>
		public GUICanvas(Universe U) : base()
		{
			Universe = U;
			if (U != null)
				Scale = new Size(12 * U.Resolution.X / U.Resolution.Y, 12);
		}

		/// <summary>
		/// Makes a root element of the named type, sized to the whole screen, and deploys it.
		/// Returns null and logs when the type cannot be made.
		/// </summary>
		public GUIEntity Make(string TypeName, string _Name)
		{
			GUIEntity E = GUIEntity.Make(TypeName);
			if (E == null)
			{
				Log("Making new GUI Entity: could not load GUIEntity type: " + TypeName);
				return null;
			}

			E.GUI = this;
			E.Name = _Name;
			E.Scale = Scale;

			// Like GUIGroup.AddChild: the new root goes before the first root with a strictly
			// higher Order, so it is drawn and hit-tested after the roots of equal Order.
			int i = 0;
			while (i < Entities.Count && E.Order >= Entities[i].Order)
				i++;
			Entities.Insert(i, E);

			E.Deploy();
			return E;
		}

		/// <summary>
		/// Sends a task without data to the first element of that name, searching each root and
		/// then its descendants.
		/// </summary>
		public void SendCommand(string TargetName, string Task)
		{
			foreach (GUIEntity E in Entities)
			{
				GUIEntity Target = E.Name == TargetName ? E : null;
				if (Target == null && E is GUIGroup)
					Target = (E as GUIGroup).Find(TargetName);

				if (Target != null)
				{
					Target.Command(Task);
					return;
				}
			}
			Log("GUICanvas Command: Could not find Target: " + TargetName + " - Task: " + Task);
		}

		/// <summary>
		/// Gives focus to E. The element that had it gets LOSE_FOCUS and is remembered, and E
		/// gets FOCUS.
		/// </summary>
		public void SetFocus(GUIEntity E)
		{
			if (E == Focus)
				return;

			if (Focus != null)
			{
				FocusHistory.Add(Focus);
				Focus.InputEvent(InputTypes.LOSE_FOCUS, Focus.Name);
			}

			FocusHistory.Remove(E);
			Focus = E;
			E.InputEvent(InputTypes.FOCUS, E.Name);
		}

		/// <summary>
		/// Takes focus from E, and gives it back to the latest earlier holder. An element without
		/// focus is only forgotten, so focus never returns to it. Destroy calls this, so a
		/// destroyed element never gets focus back.
		/// </summary>
		public void LoseFocus(GUIEntity E)
		{
			if (E != Focus)
			{
				FocusHistory.Remove(E);
				return;
			}

			Focus = null;
			E.InputEvent(InputTypes.LOSE_FOCUS, E.Name);

			if (FocusHistory.Count > 0)
			{
				Focus = FocusHistory[FocusHistory.Count - 1];
				FocusHistory.RemoveAt(FocusHistory.Count - 1);
				Focus.InputEvent(InputTypes.FOCUS, Focus.Name);
			}
		}

		/// <summary>
		/// Takes the input system's cursor and returns the topmost visible, interactive element
		/// under it, or null. Roots come in Order and the last hit wins, as in a group.
		/// </summary>
		public GUIEntity CheckCursorOver(Vector MP)
		{
			MP = MP * Scale.Y;

			GUIEntity Closest = null;
			foreach (GUIEntity E in Entities)
			{
				if (E.Visible && E.Interactive)
				{
					GUIEntity Test = E.CheckCursorOver(MP);
					if (Test != null)
						Closest = Test;
				}
			}
			return Closest;
		}

		public void ConsoleCommand(string Task)
		{
			Universe.ConsoleCommand(Task);
		}

		public override void Update(double DT)
		{
			Time += DT;

			// Updates run over a snapshot, as in World, so roots made or destroyed meanwhile do
			// not break the loop.
			List<GUIEntity> Roots = new List<GUIEntity>(Entities);
			foreach (GUIEntity E in Roots)
				E.Update(DT);
		}

		/// <summary>
		/// Destroys every root element, and with them all their children.
		/// </summary>
		public void Clear()
		{
			List<GUIEntity> Roots = new List<GUIEntity>(Entities);
			foreach (GUIEntity E in Roots)
				E.Destroy();
			Entities.Clear();
		}

		public override void Destroy()
		{
			base.Destroy();
			Clear();
			Universe = null;
		}
	}
}
