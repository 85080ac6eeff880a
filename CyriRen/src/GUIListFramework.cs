using System;
using System.Collections.Generic;

namespace CyriRen
{
	/// <summary>
	/// Base of scrolling lists. Entries holds the items; VisibleEntries of them are shown from
	/// TopIndex on. The selection is a row relative to TopIndex. Subclasses draw the rows in
	/// UpdateList, which Update runs once ListUpdate is set.
	/// </summary>
	public class GUIListFramework : GUIGroup
	{
		protected List<object> Entries = new List<object>();

		protected int VisibleEntries;
		protected int TopIndex;

		/// <summary>
		/// The selected row, counted from TopIndex. Below 0 nothing is selected.
		/// </summary>
		protected int RelativeIndex = -1;

		protected bool ListUpdate;

		/// <summary>
		/// The index in Entries of the selected entry, or -1 when nothing is selected.
		/// </summary>
		protected int SelectionIndex
		{
			get
			{
				if (RelativeIndex < 0)
					return -1;
				return TopIndex + RelativeIndex;
			}
		}

		/// <summary>
		/// Moves the first shown entry by Delta. The list stops at its first entry and at the
		/// page that shows its last one. The selected row stays where it is.
		/// </summary>
		protected void Scroll(int Delta)
		{
			TopIndex += Delta;
			ClampIndexes();
			ListUpdate = true;
		}

		/// <summary>
		/// The row that a keyboard step of Delta entries lands on. When that row is not shown, the
		/// list scrolls by Delta instead and the selected row stays.
		/// </summary>
		protected int StepRow(int Delta)
		{
			if (RelativeIndex + Delta < 0 || RelativeIndex + Delta >= VisibleEntries)
			{
				Scroll(Delta);
				return RelativeIndex;
			}
			return RelativeIndex + Delta;
		}

		/// <summary>
		/// After a list change, TopIndex and the selection may lie past the end; they are brought
		/// back to the last page and the last entry.
		/// </summary>
		private void ClampIndexes()
		{
			if (TopIndex > Entries.Count - VisibleEntries)
				TopIndex = Entries.Count - VisibleEntries;
			if (TopIndex < 0)
				TopIndex = 0;

			if (SelectionIndex >= Entries.Count)
				RelativeIndex = Entries.Count - 1 - TopIndex;
		}

		/// <summary>
		/// Overrides call this first, then show the entries.
		/// </summary>
		protected virtual void UpdateList()
		{
			ClampIndexes();
			ListUpdate = false;
		}

		public override void Update(double DT)
		{
			base.Update(DT);

			if (ListUpdate)
				UpdateList();
		}

		/// <summary>
		/// "Index" selects a row counted from TopIndex, as the lists' own selection does; -1
		/// clears the selection.
		/// </summary>
		public override void Command(string Task, object Data)
		{
			switch (Task)
			{
				case "Index":
					if (Data is int)
					{
						RelativeIndex = (int)Data;
						ListUpdate = true;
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
		/// "Selection" is the selected entry itself, or null when nothing is selected.
		/// </summary>
		public override object Query(string Subject)
		{
			switch (Subject)
			{
				case "Selection":
					if (SelectionIndex < 0 || SelectionIndex >= Entries.Count)
						return null;
					return Entries[SelectionIndex];
				default:
					return base.Query(Subject);
			}
		}
	}
}
