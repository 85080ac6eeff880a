/*
 * A scrolling text list with 16 button rows, up and down arrows and a highlight image, driven by
 * Entries, TopIndex, SelectionIndex and RelativeIndex from GUIListFramework. Deploy lays out the
 * controls, and UpdateList redraws them from that state: row i shows Entries[TopIndex + i], the
 * highlight sits on row RelativeIndex, and each arrow is disabled at its end. Clicks, arrow keys
 * and the wheel select rows or scroll.
 */
using System;

namespace CyriRen
{
  class TextListBox : GUIListFramework
  {
    public override void Deploy()
    {
      base.Deploy();

      Make("GUIImage", new GUISettings()
      {
        Texture = "CyriRenGUI.BackVertical",
        Scale = new Size(Scale.X, Scale.Y - 0.5),
      });
      
      Make("GUIImage", new GUISettings()
      {
        Texture = "CyriRenGUI.BackVertical",
        Scale = new Size(Scale.X - 0.25, Scale.Y - 1),
      });

      Make("GUIButton", new GUISettings()
      {
        Name = "ListUp",
        Texture = "CyriRenGUI.UpArrow",
        Scale = 1,
        Position = GUIPosition.Top_Center,
      });

      VisibleEntries = 16;

      // Rows are spaced 0.5 apart from y -3.75 (row 0) to 3.75 (row 15) and start hidden until
      // UpdateList fills them.
      for (int i = 0; i < VisibleEntries; ++i)
      {
        Make("P3Button", new GUISettings()
        {
          Name = "ListEntry" + i,
          TextSize = new Size(0.25, 0.30),
          Texture = "Black",

          Location = new Vector(0, i / 2.0 - 3.75),
          Scale = new Size(Scale.X - 0.5, 0.45),
          Hide = true,
        });
      }
      Make("GUIButton", new GUISettings()
      {
        Name = "ListDown",
        Texture = "CyriRenGUI.DownArrow",
        Scale = 1,
        Position = GUIPosition.Bottom_Center,
      });

      Make("GUIImage", new GUISettings()
      {
        Name = "Highlight",
        Texture = "CyriRenGUI.Highlight",

        Scale = new Size(Scale.X - 0.5, 0.45),
      });

      SendCommand("ListUp", "Textures", new string[]
        {
          "CyriRenGUI.UpArrow",
          "CyriRenGUI.UpArrow-Over",
          "CyriRenGUI.UpArrow-Down",
          "",
          "CyriRenGUI.UpArrow-Disabled",
        });
      SendCommand("ListDown", "Textures", new string[]
        {
          "CyriRenGUI.DownArrow",
          "CyriRenGUI.DownArrow-Over",
          "CyriRenGUI.DownArrow-Down",
          "",
          "CyriRenGUI.DownArrow-Disabled"
        });

      // First redraw, so an empty list starts with both arrows disabled and every row hidden.
      UpdateList();
    }

    public override bool ClickEvent(string E)
    {
      if (E.StartsWith("ListEntry"))
      {
        // The prefix "ListEntry" is nine characters, so "ListEntry12" selects visible row 12, not
        // entry 12.
        Select(int.Parse(E.Substring(9)));
        return true;
      }
      switch (E)
      {
        case "ListUp":
          Scroll(-1);
          return true;
        case "ListDown":
          Scroll(1);
          return true;
      }
      return base.ClickEvent(E);
    }

    public override bool MoveUpEvent(string Event)
    {
      // Keyboard moves stop at the list ends and never wrap. Select takes a row, so from the top
      // row the list scrolls up one instead.
      if (SelectionIndex > 0)
      {
        Select(StepRow(-1));
      }
      return true;
    }

    public override bool MoveDownEvent(string Event)
    {
      // Stops at the last entry, mirroring MoveUpEvent.
      if (SelectionIndex < Entries.Count - 1)
      {
        Select(StepRow(1));
      }
      return true;
    }

    public override bool ScrollUpEvent(string Event)
    {
      // The wheel scrolls five rows at a time, while the arrows scroll one.
      Scroll(-5);
      return true;
    }

    public override bool ScrollDownEvent(string Event)
    {
      Scroll(5);
      return true;
    }

    protected void Select(int Index)
    {
      // Index is a visible row. ListUpdate flags a redraw, and the list then takes focus.
      RelativeIndex = Index;

      ListUpdate = true;
      InputEvent(InputTypes.CursorLeave, Name + "Select");

      GUI.SetFocus(this);
    }

    protected override void UpdateList()
    {
      base.UpdateList();

      if (Entries.Count == 0)
      {
        SendCommand("ListUp", "Disable");
        SendCommand("ListDown", "Disable");
        SendCommand("Highlight", "Hide");
        for (int i = 0; i < VisibleEntries; ++i)
        {
          SendCommand("ListEntry" + i, "Hide");
        }
        return;
      }
      for (int i = 0; i < VisibleEntries; ++i)
      {
        // Rows past the last entry are hidden; for example, 20 entries with TopIndex 10 show only
        // rows 0 to 9.
        if (i + TopIndex >= Entries.Count)
        {
          SendCommand("ListEntry" + i, "Hide");
        }
        else
        {
          SendCommand("ListEntry" + i, "Show");
          SendCommand("ListEntry" + i, "Text", (string)Entries[i + TopIndex]);
        }
      }
      if (SelectionIndex < 0 || SelectionIndex >= Entries.Count)
      {
        SendCommand("Highlight", "Hide");
      }
      else
      {
        SendCommand("Highlight", "Show");
        // The highlight is moved to the local location of the selected row's button.
        SendCommand("Highlight", "Location", 
            Query("ListEntry" + RelativeIndex, "Local Location"));
      }

      if (TopIndex == 0)
      {
        SendCommand("ListUp", "Disable");
      }
      else
      {
        SendCommand("ListUp", "Enable");
      }

      // Down is disabled once the last entry is visible; for example, 20 entries with TopIndex 4
      // gives 4 + 16 = 20.
      if (TopIndex + VisibleEntries >= Entries.Count)
      {
        SendCommand("ListDown", "Disable");
      }
      else
      {
        SendCommand("ListDown", "Enable");
      }
    }
  }
}
