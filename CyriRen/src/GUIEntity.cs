/*
 * Defines the base GUI element and the group that holds other elements in a tree under a canvas.
 * Each element's screen Location is worked out on every read from a local offset, its Alignment
 * and Position, and its parent's or the canvas's Location and Scale. Input events go to
 * overridable handlers and bubble up the Parent chain until one returns true or an element sets
 * CaptureInput. Commands and queries are addressed by string. Update advances sprite animation
 * against GUI.Time. Destroy detaches the element and clears GUI, which is what Destroyed reports.
 */
using System;
using System.Collections.Generic;
using SlimDX;

namespace CyriRen
{
	public abstract class GUIEntity : CyriRenObject
	{
		public string			Name = string.Empty;
		
		public GUICanvas		GUI;
		public GUIGroup			Parent;
		
		public bool				Visible = true;
		public bool				Interactive;
		public bool				CaptureInput;
		
		public Texture			Texture;
		
		/// <summary>
		/// Sort key for GUIGroup.AddChild: children are kept in ascending Order, and a new child
		/// goes after existing children of equal Order, so later children draw on top and win
		/// cursor hit tests.
		/// </summary>
		public short			Order;
		
		/// <summary>
		/// Raw offset as set through the Location setter; reading Location back returns the
		/// computed screen centre, not this value.
		/// </summary>
		protected Vector		LocalLocation;
		/// <summary>
		/// Which point of the parent (or of the canvas when there is no parent) the offset is
		/// measured from.
		/// </summary>
		public GUIPosition		Position = GUIPosition.Middle;
		/// <summary>
		/// Which point of this element is placed at that offset; Middle means its centre.
		/// </summary>
		public GUIPosition		Alignment = GUIPosition.Middle;
		protected Size			LocalScale = Size.Identity;
		
		
		public bool				InheritFocus;
		
		protected string		AnimationSet;
		private AnimationSequence AnimationCurrentSequence = new AnimationSequence();
		private AnimationFrame	AnimationCurrentFrame = new AnimationFrame();
		/// <summary>
		/// AnimationFrameIndex and AnimationTime are -1 when nothing is playing; Update checks
		/// AnimationTime &gt;= 0 before advancing frames.
		/// </summary>
		private int				AnimationFrameIndex = -1;
		private double			AnimationTime = -1;
		
		
		/// <summary>
		/// Example: canvas 800x600, element 100x50, both Position and Alignment TopLeft,
		/// LocalLocation (10,10). Alignment gives (60,35), Position gives (-340,-265). That is a
		/// centre whose top-left corner is at (-390,-290), 10 units in from the canvas corner. Y
		/// grows downward and the anchor's centre is the origin.
		/// </summary>
		public Vector Location
		{
			get
			{
				// First shift from the aligned edge or corner of this element to its centre.
				double HalfX = Scale.X / 2;
				double HalfY = Scale.Y / 2;
				Vector temp = LocalLocation;
				switch(Alignment)
				{
					case GUIPosition.TopLeft:		temp.X += HalfX;	temp.Y += HalfY;	break;
					case GUIPosition.Top:			temp.Y += HalfY;	break;
					case GUIPosition.TopRight:		temp.X -= HalfX;	temp.Y += HalfY;	break;
					case GUIPosition.Right:			temp.X -= HalfX;	break;
					case GUIPosition.BottomRight:	temp.X -= HalfX;	temp.Y -= HalfY;	break;
					case GUIPosition.Bottom:		temp.Y -= HalfY;	break;
					case GUIPosition.BottomLeft:	temp.X += HalfX;	temp.Y -= HalfY;	break;
					case GUIPosition.Left:			temp.X += HalfX;	break;
					default: break;
				}
				
				// Anchor extents come from the parent or, for a top-level element, the canvas;
				// this throws if both Parent and GUI are null.
				if (Parent != null)
				{
					HalfX = Parent.Scale.X / 2;
					HalfY = Parent.Scale.Y / 2;
				}
				else
				{
					HalfX = GUI.Scale.X / 2;
					HalfY = GUI.Scale.Y / 2;
				}
				
				// Then move the origin from the anchor's centre to the chosen edge or corner.
				switch(Position)
				{
					case GUIPosition.TopLeft:		temp.X -= HalfX;	temp.Y -= HalfY;	break;
					case GUIPosition.Top:			temp.Y -= HalfY;	break;
					case GUIPosition.TopRight:		temp.X += HalfX;	temp.Y -= HalfY;	break;
					case GUIPosition.Right:			temp.X += HalfX;	break;
					case GUIPosition.BottomRight:	temp.X += HalfX;	temp.Y += HalfY;	break;
					case GUIPosition.Bottom:		temp.Y += HalfY;	break;
					case GUIPosition.BottomLeft:	temp.X -= HalfX;	temp.Y += HalfY;	break;
					case GUIPosition.Left:			temp.X -= HalfX;	break;
					default: break;
				}
				
				// Parent.Location is itself computed this way, so offsets add up through every
				// level of nesting.
				if (Parent != null)
					return temp + Parent.Location;
				else
					return temp;
			}
			set
			{
				LocalLocation = value;
			}
		}
		
		public Size Scale
		{
			get
			{
				return LocalScale;
			}
			set
			{
				LocalScale = value;
			}
		}
		
		public bool Destroyed
		{
			get { return GUI == null; }
		}
		
		
		/// <summary>
		/// Edges are exclusive, so a point exactly on the border misses. Location is recomputed on
		/// each access here.
		/// </summary>
		public virtual GUIEntity CheckCursorOver(Vector MP)
		{
			// Collision detection.
			double MinX = Location.X - Scale.X / 2;
			double MinY = Location.Y - Scale.Y / 2;
			double MaxX = MinX + Scale.X;
			double MaxY = MinY + Scale.Y;
			
			if (MP.X > MinX && MP.X < MaxX && MP.Y > MinY && MP.Y < MaxY)
			{
				return this;
			}
			else
				return null;
		}

		
		/// <summary>
		/// Unknown tasks are logged and ignored, and data of the wrong type goes to BadCommand.
		/// "Location" passes through the setter, so its data is a local offset. "Texture" builds a
		/// new Texture from the string.
		/// </summary>
		public virtual void Command(string Task, object Data)
		{
			switch(Task)
			{
				case "Hide":
					Visible = false;
					break;
				case "Show":
					Visible = true;
					break;
				case "Toggle Visible":
					Visible = Visible == false ? true : false;
					break;
				case "Disable":
					Interactive = false;
					break;
				case "Enable":
					Interactive = true;
					break;
				case "Interactive":
					if (Data is bool)
						Interactive = (bool)Data;
					else
						this.BadCommand(Task, Data);
					break;
				case "Visible":
					if (Data is bool)
						Visible = (bool)Data;
					else
						this.BadCommand(Task, Data);
					break;
				case "Texture":
					if (Data is string)
						this.Texture = new Texture((string)Data);
					else
						this.BadCommand(Task, Data);
					break;
				case "Location":
					if (Data is Vector)
						this.Location = (Vector)Data;
					else
						this.BadCommand(Task, Data);
					break;
				case "Scale":
					if (Data is Size)
						this.Scale = (Size)Data;
					else
						this.BadCommand(Task, Data);
					break;
				case "Position":
					if (Data is GUIPosition)
						Position = (GUIPosition)Data;
					else
						this.BadCommand(Task, Data);
					break;
				case "Alignment":
					if (Data is GUIPosition)
						Alignment = (GUIPosition)Data;
					else
						this.BadCommand(Task, Data);
					break;
				default:
					Log("[Warning] GUI Entity " + Name + " did not recognize commmand: " + Task + " - Data: " + Data);
					break;
			}
		}
		
		/// <summary>
		/// Tasks that need data will reach BadCommand with the null message when called this way.
		/// </summary>
		public void Command(string Task)
		{
			Command(Task, null);
		}
		
		/// <summary>
		/// Writes to LogFile directly with the runtime type name, not through Log, so the entity's
		/// Name is not included.
		/// </summary>
		protected void BadCommand(string Task, object Data)
		{
			if (Data == null)
			{
				LogFile.Write("[" + GetType().ToString() + "] Command Task " + Task + " does not accept null Data.");
				return;
			}
			else
				LogFile.Write("[" + GetType().ToString() + "] Command Task " + Task + " does not accept Data of type " + Data.GetType().ToString() + ".");
		}
		
		/// <summary>
		/// "Location" is the computed screen centre and "Local Location" the raw offset. An unknown
		/// subject returns string.Empty rather than null, so casts by callers can fail.
		/// </summary>
		public virtual object Query(string Subject)
		{
			switch(Subject)
			{
				case "Interactive":			return Interactive;
				case "Visible":				return Visible;
				case "Texture":				return Texture;
				case "Location":			return Location;
				case "Local Location":		return LocalLocation;
				case "Scale":				return Scale;
				case "Local Scale":			return LocalScale;
				case "Position":			return Position;
				case "Alignment":			return Alignment;
				default:
					Log("[Warning] GUI Entity " + Name + " did not recognize query subject: " + Subject);
					return string.Empty;
			}
		}

		public virtual void Draw(SpriteCache Cache)
		{
			if(Visible)
				Cache.AddGUISprite(ref Texture, Location, Scale);
		}
		
		/// <summary>
		/// Removes the element from its parent's Children, or from GUI.Entities when top-level, and
		/// releases focus. Setting GUI to null comes last because the removal and LoseFocus need
		/// it, and it makes Destroyed true.
		/// </summary>
		public override void Destroy()
		{
			base.Destroy();
			
			if (Parent != null)
			{
				Parent.Children.Remove(this);
				Parent = null;
			}
			else if (GUI != null)
			{
				GUI.Entities.Remove(this);
			}
			
			if (GUI != null)
			{
				GUI.LoseFocus(this);
				
				GUI = null;
			}
		}
		
		
		/// <summary>
		/// Returns null when EntityDB knows no type by that name or the type is not a GUIEntity.
		/// The type needs a parameterless constructor for Activator.
		/// </summary>
		public static GUIEntity Make(string TypeName)
		{
			Type X = EntityDB.Get(TypeName);
			if (X == null)
				return null;
			else
				return Activator.CreateInstance(X) as GUIEntity;
		}
		
		/// <summary>
		/// A returned sequence whose Name is null counts as not found and leaves any current
		/// animation running. On success, the start frame's image becomes Texture immediately and
		/// the frame timer starts at GUI.Time.
		/// </summary>
		public void PlayAnimation(string Sequence)
		{
			if (AnimationSet == string.Empty)
				return;
			
			AnimationSequence Found = SpriteAnimation.GetSequence(AnimationSet, Sequence);
			if (Found.Name != null)
			{
				AnimationCurrentSequence = Found;
				AnimationFrameIndex = AnimationCurrentSequence.StartFrame;
				AnimationCurrentFrame = SpriteAnimation.GetFrame(AnimationSet, AnimationFrameIndex);
				AnimationTime = GUI.Time;
				Texture = (Texture)AnimationCurrentFrame.Image;
			}
		}
		
		/// <summary>
		/// Texture is not reset, so the last shown frame stays on screen.
		/// </summary>
		public void StopAnimation()
		{
			AnimationCurrentSequence = new AnimationSequence();
			AnimationCurrentFrame = new AnimationFrame();
			AnimationFrameIndex = -1;
			AnimationTime = -1;
		}
		
		/// <summary>
		/// Example: StartFrame 0, EndFrame 3, LoopFrame 1 plays 0,1,2,3,1,2,3,... and repeats. With
		/// LoopFrame 3 it plays 0 to 3, then StopAnimation runs and frame 3 remains as Texture.
		/// </summary>
		private void NextAnimationFrame()
		{
			// Increment the animation frame index.
			if (AnimationFrameIndex == AnimationCurrentSequence.EndFrame)
			{
				if (AnimationFrameIndex == AnimationCurrentSequence.LoopFrame)
				{
					StopAnimation();
					return;
				}
				else
					AnimationFrameIndex = AnimationCurrentSequence.LoopFrame;
			}
			else
				AnimationFrameIndex++;
			
			// Advance the frame.
			AnimationCurrentFrame = SpriteAnimation.GetFrame(AnimationSet, AnimationFrameIndex);
			AnimationTime = GUI.Time;
			Texture = (Texture)AnimationCurrentFrame.Image;
		}
		
		public override void Update(double DT)
		{
			base.Update(DT);
			if (AnimationTime >= 0)
			{
				// Rate is divided by 1000 before being compared with GUI.Time; for example, Rate
				// 250 advances after 0.25 units of GUI.Time. AnimationTime is reset to the current
				// time, so at most one frame advances per Update and missed time is not caught up.
				if (GUI.Time > AnimationTime + (AnimationCurrentFrame.Rate / 1000.0))
				{
					NextAnimationFrame();
				}
			}
		}
		
		
		/// <summary>
		/// If no handler on this element takes the event, it bubbles to the parent. CaptureInput
		/// stops it here, and the method then returns false.
		/// </summary>
		public virtual bool InputEvent(InputTypes InputType, string Target)
		{
			switch(InputType)
			{
				case InputTypes.UP_A:
					// Click is tried first, and Up runs only when Click returns false, because ||
					// short-circuits.
					if (ClickEvent(Target) || UpEvent(Target))
						return true;
					break;
				case InputTypes.UP_B:
					if (ClickBEvent(Target) || UpBEvent(Target))
						return true;
					break;
				case InputTypes.UP_C:
					if (ClickCEvent(Target) || UpCEvent(Target))
						return true;
					break;
				case InputTypes.HOLD_A:
					if (HoldEvent(Target))
						return true;
					break;
				case InputTypes.HOLD_B:
					if (HoldBEvent(Target))
						return true;
					break;
				case InputTypes.HOLD_C:
					if (HoldCEvent(Target))
						return true;
					break;
				case InputTypes.DOWN_A:
					if (DownEvent(Target))
						return true;
					break;
				case InputTypes.DOWN_B:
					if (DownBEvent(Target))
						return true;
					break;
				case InputTypes.DOWN_C:
					if (DownCEvent(Target))
						return true;
					break;
				case InputTypes.HOVER_ON:
					if (HoverOnEvent(Target))
						return true;
					break;
				case InputTypes.HOVER:
					if (HoverEvent(Target))
						return true;
					break;
				case InputTypes.HOVER_OFF:
					if (HoverOffEvent(Target))
						return true;
					break;
				case InputTypes.SCROLL_UP:
					if (ScrollUpEvent(Target))
						return true;
					break;
				case InputTypes.SCROLL_DOWN:
					if (ScrollDownEvent(Target))
						return true;
					break;
				case InputTypes.MOVE_UP:
					if (MoveUpEvent(Target))
						return true;
					break;
				case InputTypes.MOVE_DOWN:
					if (MoveDownEvent(Target))
						return true;
					break;
				case InputTypes.MOVE_LEFT:
					if (MoveLeftEvent(Target))
						return true;
					break;
				case InputTypes.MOVE_RIGHT:
					if (MoveRightEvent(Target))
						return true;
					break;
				case InputTypes.SWITCH:
					if (SwitchEvent(Target))
						return true;
					break;
				case InputTypes.CONFIRM:
					if (ConfirmEvent(Target))
						return true;
					break;
				case InputTypes.CANCEL:
					if (CancelEvent(Target))
						return true;
					break;
				case InputTypes.FOCUS:
					if (FocusEvent(Target))
						return true;
					break;
				case InputTypes.LOSE_FOCUS:
					if (LoseFocusEvent(Target))
						return true;
					break;
				default: break;
			}
			
			// Unhandled events bubble to the parent; with no parent, or with CaptureInput set, the
			// event ends here as unhandled.
			if (Parent != null && CaptureInput == false)
				return Parent.InputEvent(InputType, Target);
			
			return false;
		}
		
		/// <summary>
		/// Every handler returns false by default, so an element that overrides none of them passes
		/// all its input up to its parent.
		/// </summary>
		public virtual bool ClickEvent(string Target) { return false; }
		public virtual bool ClickBEvent(string Target) { return false; }
		public virtual bool ClickCEvent(string Target) { return false; }
		
		public virtual bool UpEvent(string Target) { return false; }
		public virtual bool UpBEvent(string Target) { return false; }
		public virtual bool UpCEvent(string Target) { return false; }
		
		public virtual bool HoldEvent(string Target) { return false; }
		public virtual bool HoldBEvent(string Target) { return false; }
		public virtual bool HoldCEvent(string Target) { return false; }
		
		public virtual bool DownEvent(string Target) { return false; }
		public virtual bool DownBEvent(string Target) { return false; }
		public virtual bool DownCEvent(string Target) { return false; }
		
		public virtual bool HoverOnEvent(string Target) { return false; }
		public virtual bool HoverEvent(string Target) { return false; }
		public virtual bool HoverOffEvent(string Target) { return false; }
		
		public virtual bool ScrollUpEvent(string Target) { return false; }
		public virtual bool ScrollDownEvent(string Target) { return false; }
		
		public virtual bool MoveUpEvent(string Target) { return false; }
		public virtual bool MoveDownEvent(string Target) { return false; }
		public virtual bool MoveLeftEvent(string Target) { return false; }
		public virtual bool MoveRightEvent(string Target) { return false; }
		
		public virtual bool SwitchEvent(string Target) { return false; }
		public virtual bool ConfirmEvent(string Target) { return false; }
		public virtual bool CancelEvent(string Target) { return false; }
		
		public virtual bool FocusEvent(string Target) { return false; }
		public virtual bool LoseFocusEvent(string Target) { return false; }
		
		/// <summary>
		/// Text input has no handler here. It is only passed up, unless CaptureInput is set.
		/// </summary>
		public virtual void TextCharacter(char Character)
		{
			if (Parent != null && CaptureInput == false)
				Parent.TextCharacter(Character);
		}
		public virtual void TextBackspace()
		{
			if (Parent != null && CaptureInput == false)
				Parent.TextBackspace();
		}
		
		public virtual void TextTab()
		{
			if (Parent != null && CaptureInput == false)
				Parent.TextTab();
		}
		
		public virtual void TextEnter()
		{
			if (Parent != null && CaptureInput == false)
				Parent.TextEnter();
		}

		
		/// <summary>
		/// Named entities log with their type and name; unnamed ones fall back to the base logger.
		/// </summary>
		public override void Log(string Information)
		{
			if (Name != string.Empty)
			{
				LogFile.Write("[" + GetType().ToString() + ": "+ Name + "] " + Information);
			}
			else
				base.Log(Information);
		}
	}
	
	/// <summary>
	/// Container entity: draws, updates and hit-tests its Children in list order, which AddChild
	/// keeps sorted by Order.
	/// </summary>
	public class GUIGroup : GUIEntity
	{
		public List<GUIEntity> Children = new List<GUIEntity>();

		protected override void Init()
		{
			base.Init();
			Interactive = true;
		}
		
		/// <summary>
		/// Depth-first search in child order, returning the first match. A child's own name is
		/// checked before its descendants, and the group never matches itself.
		/// </summary>
		public GUIEntity Find(string Search)
		{
			foreach(GUIEntity E in Children)
			{
				if (E.Name == Search)
					return E;
				else if (E is GUIGroup)
				{
					GUIEntity X = (E as GUIGroup).Find(Search);
					if (X != null)
						return X;
				}
			}
			return null; // Returns null if we haven't found it by now.
		}

		/// <summary>
		/// Only forwards to children; base.Update is not called here.
		/// </summary>
		public override void Update(double DT)
		{
			foreach(GUIEntity E in Children)
				E.Update(DT);
		}
		
		/// <summary>
		/// The group never tests its own bounds. Because a later hit replaces an earlier one, the
		/// last visible, interactive child hit wins, which is the one with the highest Order. A
		/// non-interactive group hides all its children from hit tests.
		/// </summary>
		public override GUIEntity CheckCursorOver(Vector MP)
		{
			if (Interactive == false)
				return null; // Not interested in ourselves.
			
			GUIEntity Closest = null;
			for (int i = 0; i < Children.Count; i++)
			{
				if (Children[i].Visible && Children[i].Interactive)
				{
					GUIEntity Test = Children[i].CheckCursorOver(MP);
					if (Test != null)
						Closest = Test;
				}
			}
			return Closest;
		}
		
		public override void Draw(SpriteCache Cache)
		{
			if(Visible)
			{
				foreach(GUIEntity E in Children)
					E.Draw(Cache);
			}
		}
		
		/// <summary>
		/// Default values in Settings mean "not set", so Middle, zero Order and empty Location or
		/// Scale leave the entity's own defaults. Example: Position TopRight with Alignment left at
		/// Middle also makes Alignment TopRight, so the entity's top-right corner sits at the
		/// anchor's top-right corner plus the offset.
		/// </summary>
		public GUIEntity Make(string EntityType, GUISettings Settings)
		{
			if (EntityType == string.Empty || EntityType == null)
			{
				Log("Making new GUI Entity: no Entity Type specified");
				return null;
			}
			
			GUIEntity E = GUIEntity.Make(EntityType);
			if (E == null)
			{
				Log("Making new GUI Entity: could not load GUIEntity type: " + EntityType);
				return null;
			}
			
			// GUI is assigned before attaching and Deploy, since Destroy, Location and animation
			// depend on it.
			E.GUI = GUI;
			
			if (Settings.Name != null)
				E.Name = Settings.Name;
			if (Settings.Hide)
				E.Visible = false;
			if (Settings.Disable)
				E.Interactive = false;
			if (Settings.Order != 0)
				E.Order = Settings.Order;
			
			if (Settings.Texture.Valid)
			{
				E.Texture = Settings.Texture;
			}
			if (Settings.Location != Vector.Empty)
				E.Location = Settings.Location;
			if (Settings.Scale != Size.Empty)
				E.Scale = Settings.Scale;
			if (Settings.Position != GUIPosition.Middle)
				E.Position = Settings.Position;
			if (Settings.Alignment != GUIPosition.Middle)
				E.Alignment = Settings.Alignment;
			if (Settings.Alignment == GUIPosition.Middle && Settings.Position != GUIPosition.Middle)
				E.Alignment = Settings.Position;
			
			// The named parent is searched only beneath this group. If it is not found or is not a
			// group, the entity is attached here instead.
			if (Settings.Parent != null)
			{
				GUIGroup Temp = Find(Settings.Parent) as GUIGroup;
				if (Temp != null)
					Temp.AddChild(E);
				else
					AddChild(E);
			}
			else
				AddChild(E);
			
			// Deploy runs after the entity has its GUI and Parent. The text settings are sent
			// afterwards as commands; a type that does not handle them logs an
			// unrecognised-command warning.
			E.Deploy();
			
			if (Settings.TextSize != Size.Empty)
				E.Command("Text Size", Settings.TextSize);
			if (Settings.TextAlignment != GUIPosition.Middle)
				E.Command("Text Alignment", Settings.TextAlignment);
			if (Settings.Font != null)
				E.Command("Font", Settings.Font);
			if (Settings.Text != null)
				E.Command("Text", Settings.Text);
			
			return E;
		}
		
		public GUIEntity Make(string TypeName, string _Name)
		{
			return Make(TypeName, new GUISettings() {Name = _Name});
		}

		/// <summary>
		/// Detaches A from its previous parent first, so a child is never listed in two groups.
		/// </summary>
		public virtual void AddChild(GUIEntity A)
		{
			if (A.Parent != null)
				A.Parent.Children.Remove(A);
			
			A.Parent = this;
			
			for (int i = 0; i < Children.Count; i++)
			{
				if (A.Order < Children[i].Order)
				{
					Children.Insert(i, A);
					return;
				}
			}
			
			// We haven't found another entity with a higher order defined, so we are at the end of the list.
			// Simply add them.
			Children.Add(A);
		}
		
		public void SendCommand(string TargetName, string Task)
		{
			SendCommand(TargetName, Task, null);
		}
		/// <summary>
		/// Only this group's descendants are searched; a missing target is logged and nothing is
		/// done.
		/// </summary>
		public void SendCommand(string TargetName, string Task, object Data)
		{
			GUIEntity E = Find(TargetName);
			if (E != null)
			{
				E.Command(Task, Data);
			}
			else
			{
				// Replaced only so the log line shows "null".
				if (Data == null)
					Data = "null";
				Log("GUIGroup Command: Could not find Target: " + TargetName + " - Task: " + Task + " - Data " +  Data);
			}
		}
		
		public object Query(string TargetName, string Subject)
		{
			GUIEntity E = Find(TargetName);
			if (E != null)
			{
				return E.Query(Subject);
			}
			else
			{
				Log("GUIGroup Query: Could not find Target: " + TargetName + " - Subject: " + Subject);
				// A missing target returns an empty string, not null.
				return "";
			}
		}
		
		public override void Command(string Task, object Data)
		{
			switch(Task)
			{
				case "Clear":
					// Children are copied first because each child's Destroy removes itself from
					// Children while the loop would still be iterating it.
					List<GUIEntity> Temp = new List<GUIEntity>();
					foreach(GUIEntity E in Children)
						Temp.Add(E);
					foreach(GUIEntity E in Temp)
						E.Destroy();
					Children.Clear();
					Temp.Clear();
					break;
				default:
					base.Command(Task, Data);
					break;
			}
		}
		
		/// <summary>
		/// base.Destroy detaches this group and clears its GUI first. The children still hold their
		/// GUI, so each of them removes itself from Children and releases focus before the list is
		/// cleared.
		/// </summary>
		public override void Destroy()
		{
			base.Destroy();
			
			List<GUIEntity> Temp = new List<GUIEntity>();
			foreach(GUIEntity E in Children)
				Temp.Add(E);
			
			foreach(GUIEntity E in Temp)
				E.Destroy();
			
			Children.Clear();
			Temp.Clear();
		}
	}
}
