/*
 * Builds a dialog group from a full-screen blocker, a border and back panel, and a text line, then
 * adds buttons on request. The Text command updates the label, and Buttons lays out one to three
 * buttons in a row at y = 1. Any click on a target other than the blocker hides the group, then
 * the click is passed to the base handler.
 */
namespace CyriRen
{
  public class GUIButtonBox : GUIGroup
  {
    public override void Deploy()
    {
      base.Deploy();

      // Full-screen button that takes clicks meant for anything behind the dialog.
      Make("GUIButton", new GUISettings()
      {
        Name = "Blocker",
        Texture = "#000000C0",
        Scale = GUI.Scale,
      });

      // The border is made before the back panel, and the back panel is half a unit smaller in
      // each direction.
      Make("GUIImage", new GUISettings()
      {
        Texture = P3GUI.Border,
        Scale = new Size(8.5, 4),
      });

      Make("GUIImage", new GUISettings()
      {
        Texture = P3GUI.Back,
        Scale = new Size(8, 3.5),
      });

      // The label's name is the group name plus ":Text", so the Text command can reach it through
      // SendCommand.
      Make("GUIText", new GUISettings()
      {
        Name = Name + ":Text",
        Location = new Vector(0, -1),
        TextSize = 0.5,
        Scale = new Size(7.5, 1),
      });
    }

    public override void Command(string Task, object Data)
    {
      switch (Task)
      {
        case "Text":
          // Data is passed to the label unchanged.
          SendCommand(Name + ":Text", "Text", Data);
          return;
        // Takes name and label pairs; only 1, 2 or 3 buttons are laid out, and other lengths do
        // nothing.
        case "Buttons":
          if (Data is string[])
          {
            string[] ButtonNames = Data as string[];
            if (ButtonNames.Length == 2)
            {
              // Two entries give one centred button.
              Make("P3Button", new GUISettings()
              {
                Name = ButtonNames[0],
                Text = ButtonNames[1],
                Location = new Vector(0, 1),
                Scale = new Size(2, 0.5),
              });
              return;
            }
            else if (ButtonNames.Length == 4)
            {
              // Four entries give two buttons at x = -2 and x = 2.
              Make("P3Button", new GUISettings()
              {
                Name = ButtonNames[0],
                Text = ButtonNames[1],
                Location = new Vector(-2, 1),
                Scale = new Size(2, 0.5),
              });
              Make("P3Button", new GUISettings()
              {
                Name = ButtonNames[2],
                Text = ButtonNames[3],
                Location = new Vector(2, 1),
                Scale = new Size(2, 0.5),
              });
              return;
            }
            else if (ButtonNames.Length == 6)
            {
              // Six entries give three buttons at x = -2.75, 0 and 2.75.
              Make("P3Button", new GUISettings()
              {
                Name = ButtonNames[0],
                Text = ButtonNames[1],
                Location = new Vector(-2.75, 1),
                Scale = new Size(2, 0.5),
              });
              Make("P3Button", new GUISettings()
              {
                Name = ButtonNames[2],
                Text = ButtonNames[3],
                Location = new Vector(0, 1),
                Scale = new Size(2, 0.5),
              });
              Make("P3Button", new GUISettings()
              {
                Name = ButtonNames[4],
                Text = ButtonNames[5],
                Location = new Vector(2.75, 1),
                Scale = new Size(2, 0.5),
              });
              return;
            }
          }
          else
          {
            // Data that is not a string array goes to BadCommand, while arrays of other lengths
            // reach the return below with nothing made.
            BadCommand(Task, Data);
          }
          return;
      }
      // Only tasks other than Text and Buttons reach the base group.
      base.Command(Task, Data);
    }

    public override bool ClickEvent(string Target)
    {
      // Any button except the backdrop closes the dialog before the click passes on.
      if (Target != "Blocker")
      {
        Visible = false;
      }
      // Visible is already false when the base handler runs.
      return base.ClickEvent(Target);
    }
  }
}
