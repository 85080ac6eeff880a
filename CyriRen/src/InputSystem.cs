/*
 * Turns raw key, mouse-button and wheel flags into per-frame key states and hands them to the rest
 * of the program. Between frames the host sets flags through ChangeDown, ChangeUp, ScrollWheel and
 * SetMods. Update then advances each of the 256 slots with NextState, matches the results against
 * the mappings built by LoadKeys and sends matched names to Universe.InputEvent. After that it
 * types a character into the focused GUI element, sends navigation keys to it, and reports hover
 * and click states to the entity under CursorLocation. LoadKeys must run before any other call
 * because it allocates In, which the constructor ensures.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CyriRen
{
	class InputSystem : CyriRenObject
	{

		/// <summary>
		/// Serves two roles: a mapping entry built by LoadKeys, where Name is the event to raise,
		/// and an observed key in Update, where Name is empty. Key is compared as an uppercase
		/// key-name string.
		/// </summary>
		struct KeyEvent
		{
			public String Name;
			public String Key;
			public KeyState State;
			public ModKeyState Mod;
		}

		/// <summary>
		/// NextState moves a key through NONE, DOWN, HOLD and UP. DOWN and UP each last exactly one
		/// Update.
		/// </summary>
		enum KeyState
		{
			IN_NONE =	0,
			IN_UP	=	1,
			IN_DOWN	=	2,
			IN_HOLD	=	3
		}

		/// <summary>
		/// Mappings and observed events must carry the same value to match, because Update compares
		/// them with ==. The only exception is MK_ANY, which appears only in mappings and matches
		/// any held combination.
		/// </summary>
		enum ModKeyState
		{
			MK_NONE = 0,
			MK_ANY = 1,
			MK_SHIFT = 2,
			MK_ALT = 3,
			MK_CTRL = 4,
			MK_SHIFT_ALT = 5,
			MK_SHIFT_CTRL = 6,
			MK_CTRL_ALT = 7,
			MK_ALL = 8
		}

		/// <summary>
		/// RawState is the live flag written by ChangeDown and ChangeUp, while State is recomputed
		/// from it once per Update. A Character of zero means the key types nothing.
		/// </summary>
		struct RawKey
		{
			public bool RawState;
			public KeyState State;
			public String Name;
			public char Character;
			public char ShiftCharacter;
		}

		Universe Universe;

		List<KeyEvent> KeyEvents = new List<KeyEvent>();

		/// <summary>
		/// Indexed by key code 0 to 255. Slots 0x04 and 0x05 act as wheel pseudo-keys. It is
		/// replaced by LoadKeys, which discards every raw and derived state.
		/// </summary>
		RawKey[] In;

		/// <summary>
		/// Written by SetMods and stamped onto every observed event in Update.
		/// </summary>
		ModKeyState ModState = new ModKeyState();

		/// <summary>
		/// These are indexes into In. LoadKeys never resets them, so a binding missing from a
		/// reloaded map keeps its old index, and one never mapped stays 0 and reads slot 0x00.
		/// </summary>
		byte ClickKeyA;
		byte ClickKeyB;
		byte ClickKeyC;
		byte ScrollUpKey;
		byte ScrollDownKey;
		byte SwitchKey;
		byte UpKey;
		byte DownKey;
		byte LeftKey;
		byte RightKey;
		byte ConfirmKey;
		byte CancelKey;
		/// <summary>
		/// Holds the slot of the most recent ChangeDown since the last Update. Zero means nothing
		/// to type, so only the last press in a frame is typed.
		/// </summary>
		byte TextKey;

		bool TextShift;
		bool TextCaps;

		public Vector CursorLocation;

		/// <summary>
		/// Holds the entity that was under the cursor in the previous Update. Comparing against it
		/// yields the HOVER_ON and HOVER_OFF transitions.
		/// </summary>
		GUIEntity LastCursorTarget;

		public InputSystem(Universe U)
		{
			Universe = U;

			LoadKeys("Key Map");
		}

		/// <summary>
		/// Each property value is a list of space-separated words. The last word, uppercased, is
		/// the key name and the earlier words give state and modifiers. For example "ctrl up S"
		/// gives Key "S", Mod MK_CTRL and State IN_UP.
		/// </summary>
		public void LoadKeys(String KeyMap)
		{
			Property[] Keys = SettingsFile.GetSettingList(KeyMap);

			In = new RawKey[256];

			SetKeyNames();

			KeyEvents.Clear();
			foreach(Property P in Keys)
			{
				String[] Value = P.StringValue.Split(' ');
				
				String Key = Value[Value.Length - 1].ToUpper();
				
				String Name = P.Name;
				// The GUI binding names only store a slot index, and any state or modifier words
				// in their values are ignored. Each scan checks all 256 slots. An unknown key name
				// leaves the field unchanged.
				switch(P.Name)
				{
					case "GUI Click":
					case "GUI Click A":
					{
						for(ushort i = 0; i < 256; i++)
						{
							
							if(In[i].Name == Key)
							{
								ClickKeyA = (byte)i;
							}
						}
					}
					break;
					case "GUI Click B": 
					{
						for(ushort i = 0; i < 256; i++)
						{
							
							if(In[i].Name == Key)
							{
								ClickKeyB = (byte)i;
							}
						}
					}
					break;
					case "GUI Click C":
					{
						for(ushort i = 0; i < 256; i++)
						{
							
							if(In[i].Name == Key)
							{
								ClickKeyC = (byte)i;
							}
						}
					}
					break;
					case "GUI Scroll Up":
						for(ushort i = 0; i < 256; i++)
						{
							
							if(In[i].Name == Key)
							{
								ScrollUpKey = (byte)i;
							}
						}
						break;
					case "GUI Scroll Down":
						for(ushort i = 0; i < 256; i++)
						{
							
							if(In[i].Name == Key)
							{
								ScrollDownKey = (byte)i;
							}
						}
						break;
					case "GUI Switch":
						for(ushort i = 0; i < 256; i++)
						{
							
							if(In[i].Name == Key)
							{
								SwitchKey = (byte)i;
							}
						}
						break;
					case "GUI Up":
						for(ushort i = 0; i < 256; i++)
						{
							
							if(In[i].Name == Key)
							{
								UpKey = (byte)i;
							}
						}
						break;
					case "GUI Down":
						for(ushort i = 0; i < 256; i++)
						{
							
							if(In[i].Name == Key)
							{
								DownKey = (byte)i;
							}
						}
						break;
					case "GUI Left":
						for(ushort i = 0; i < 256; i++)
						{
							
							if(In[i].Name == Key)
							{
								LeftKey = (byte)i;
							}
						}
						break;
					case "GUI Right":
						for(ushort i = 0; i < 256; i++)
						{
							
							if(In[i].Name == Key)
							{
								RightKey = (byte)i;
							}
						}
						break;
					case "GUI Confirm":
						for(ushort i = 0; i < 256; i++)
						{
							
							if(In[i].Name == Key)
							{
								ConfirmKey = (byte)i;
							}
						}
						break;
					case "GUI Cancel":
						for(ushort i = 0; i < 256; i++)
						{
							
							if(In[i].Name == Key)
							{
								CancelKey = (byte)i;
							}
						}
						break;
					default:
					{
						// The state defaults to down, and a later state word overrides an earlier
						// one. A word outside the known set is logged and skipped, so the mapping
						// is still added.
						String State = "down";

						bool HasShift = false;
						bool HasCtrl = false;
						bool HasAlt = false;
						bool HasAny = false;

						for(int i = 0; i < Value.Length - 1; i++)
						{
							switch(Value[i].ToLower())
							{
								case "press": 
								case "down":
									State = "down";
								break;
								case "hold":
									State = "hold";
								break;
								case "release":
								case "up":
									State = "up";
								break;
								case "shift":
									HasShift = true;
								break;
								case "ctrl":
								case "control":
									HasCtrl = true;
								break;
								case "alt":
									HasAlt = true;
								break;
								case "any":
									HasAny = true;
								break;
								default:
									Log("[Key Mapping] Found unknown modifier: " + Value[i] + " in map for event: " + P.Name);
									break;
							}
						}

						KeyEvent NK = new KeyEvent();
						NK.Name = Name;
						NK.Key = Value[Value.Length - 1].ToUpper();

						// "any" takes precedence over every other modifier. The remaining chain
						// mirrors SetMods so that the same combination yields the same enum value
						// in both places.
						if(HasAny)
						{
							NK.Mod = ModKeyState.MK_ANY;
						}
						else if(HasShift)
						{
							if(HasAlt)
							{
								if(HasCtrl)
								{
									NK.Mod = ModKeyState.MK_ALL;
								}
								else
								{
									NK.Mod = ModKeyState.MK_SHIFT_ALT;
								}
							}
							else if(HasCtrl)
							{
								NK.Mod = ModKeyState.MK_SHIFT_CTRL;
							}
							else
							{
								NK.Mod = ModKeyState.MK_SHIFT;
							}
						}
						else if(HasCtrl)
						{
							if(HasAlt)
							{
								NK.Mod = ModKeyState.MK_CTRL_ALT;
							}
							else
							{
								NK.Mod = ModKeyState.MK_CTRL;
							}
						}
						else if(HasAlt)
						{
							NK.Mod = ModKeyState.MK_ALT;
						}
						else
						{
							NK.Mod = ModKeyState.MK_NONE;
						}

						switch(State)
						{
							case "down":
								NK.State = KeyState.IN_DOWN;
							break;
							case "up":
								NK.State = KeyState.IN_UP;
							break;
							case "hold":
								NK.State = KeyState.IN_HOLD;
							break;
							default:
								NK.State = KeyState.IN_DOWN;
							break;
						}

						KeyEvents.Add(NK);
					}
					break;
				}
			}
		}

		/// <summary>
		/// Fills the name and the two typed characters for each known slot. Letters, digits and
		/// most other keys follow Windows virtual-key numbering, but slots 0x01 to 0x05 are used
		/// here for mouse buttons and the wheel. Enter is given character 10 so that Update routes
		/// it to TextEnter.
		/// </summary>
		void SetKeyNames()
		{
			NameKey(0x00, "INVALID KEY", (char)0, (char)0);
			NameKey(0x01, "MOUSELEFT", (char)0, (char)0);
			NameKey(0x02, "MOUSERIGHT", (char)0, (char)0);
			NameKey(0x03, "MOUSEMIDDLE", (char)0, (char)0);
			NameKey(0x04, "MOUSESCROLLUP", (char)0, (char)0);
			NameKey(0x05, "MOUSESCROLLDOWN", (char)0, (char)0);
			NameKey(0x08, "BACKSPACE", (char)8, (char)8);
			NameKey(0x09, "TAB", (char)9, (char)9);
			NameKey(0x0C, "CLEAR", (char)0, (char)0);
			NameKey(0x0D, "ENTER", (char)10, (char)10);
			NameKey(0x10, "SHIFT", (char)0, (char)0);
			NameKey(0x11, "CTRL", (char)0, (char)0);
			NameKey(0x12, "ALT", (char)0, (char)0);
			NameKey(0x13, "PAUSE", (char)0, (char)0);
			NameKey(0x14, "CAPSLOCK", (char)0, (char)0);
			NameKey(0x1B, "ESCAPE", (char)0, (char)0);
			NameKey(0x20, "SPACE", (char)32, (char)32);
			NameKey(0x21, "PAGEUP", (char)0, (char)0);
			NameKey(0x22, "PAGEDOWN", (char)0, (char)0);
			NameKey(0x24, "HOME", (char)0, (char)0);
			NameKey(0x25, "LEFT", (char)0, (char)0);
			NameKey(0x26, "UP", (char)0, (char)0);
			NameKey(0x27, "RIGHT", (char)0, (char)0);
			NameKey(0x28, "DOWN", (char)0, (char)0);
			NameKey(0x2D, "INSERT", (char)0, (char)0);
			NameKey(0x2E, "DELETE", (char)0, (char)0);
			NameKey(0x30, "0", (char)48, (char)41);
			NameKey(0x31, "1", (char)49, (char)33);
			NameKey(0x32, "2", (char)50, (char)64);
			NameKey(0x33, "3", (char)51, (char)35);
			NameKey(0x34, "4", (char)52, (char)36);
			NameKey(0x35, "5", (char)53, (char)37);
			NameKey(0x36, "6", (char)54, (char)94);
			NameKey(0x37, "7", (char)55, (char)38);
			NameKey(0x38, "8", (char)56, (char)42);
			NameKey(0x39, "9", (char)57, (char)40);
			NameKey(0x41, "A", (char)97, (char)65);
			NameKey(0x42, "B", (char)98, (char)66);
			NameKey(0x43, "C", (char)99, (char)67);
			NameKey(0x44, "D", (char)100, (char)68);
			NameKey(0x45, "E", (char)101, (char)69);
			NameKey(0x46, "F", (char)102, (char)70);
			NameKey(0x47, "G", (char)103, (char)71);
			NameKey(0x48, "H", (char)104, (char)72);
			NameKey(0x49, "I", (char)105, (char)73);
			NameKey(0x4A, "J", (char)106, (char)74);
			NameKey(0x4B, "K", (char)107, (char)75);
			NameKey(0x4C, "L", (char)108, (char)76);
			NameKey(0x4D, "M", (char)109, (char)77);
			NameKey(0x4E, "N", (char)110, (char)78);
			NameKey(0x4F, "O", (char)111, (char)79);
			NameKey(0x50, "P", (char)112, (char)80);
			NameKey(0x51, "Q", (char)113, (char)81);
			NameKey(0x52, "R", (char)114, (char)82);
			NameKey(0x53, "S", (char)115, (char)83);
			NameKey(0x54, "T", (char)116, (char)84);
			NameKey(0x55, "U", (char)117, (char)85);
			NameKey(0x56, "V", (char)118, (char)86);
			NameKey(0x57, "W", (char)119, (char)87);
			NameKey(0x58, "X", (char)120, (char)88);
			NameKey(0x59, "Y", (char)121, (char)89);
			NameKey(0x5A, "Z", (char)122, (char)90);
			NameKey(0x60, "NUM0", (char)48, (char)48);
			NameKey(0x61, "NUM1", (char)49, (char)49);
			NameKey(0x62, "NUM2", (char)50, (char)50);
			NameKey(0x63, "NUM3", (char)51, (char)51);
			NameKey(0x64, "NUM4", (char)52, (char)52);
			NameKey(0x65, "NUM5", (char)53, (char)53);
			NameKey(0x66, "NUM6", (char)54, (char)54);
			NameKey(0x67, "NUM7", (char)55, (char)55);
			NameKey(0x68, "NUM8", (char)56, (char)56);
			NameKey(0x69, "NUM9", (char)57, (char)57);
			NameKey(0x6A, "NUM*", (char)42, (char)42);
			NameKey(0x6B, "NUM+", (char)43, (char)43);
			NameKey(0x6D, "NUM-", (char)45, (char)45);
			NameKey(0x6E, "NUM.", (char)46, (char)46);
			NameKey(0x6F, "NUM/", (char)47, (char)47);
			NameKey(0x70, "F1", (char)0, (char)0);
			NameKey(0x71, "F2", (char)0, (char)0);
			NameKey(0x72, "F3", (char)0, (char)0);
			NameKey(0x73, "F4", (char)0, (char)0);
			NameKey(0x74, "F5", (char)0, (char)0);
			NameKey(0x75, "F6", (char)0, (char)0);
			NameKey(0x76, "F7", (char)0, (char)0);
			NameKey(0x77, "F8", (char)0, (char)0);
			NameKey(0x78, "F9", (char)0, (char)0);
			NameKey(0x79, "F10", (char)0, (char)0);
			NameKey(0x7A, "F11", (char)0, (char)0);
			NameKey(0x7B, "F12", (char)0, (char)0);
			NameKey(0x90, "NUMLOCK", (char)0, (char)0);
			NameKey(0x91, "SCROLLLOCK", (char)0, (char)0);
			NameKey(0xBA, ";", (char)59, (char)58);
			NameKey(0xBB, "=", (char)61, (char)43);
			NameKey(0xBC, ",", (char)44, (char)60);
			NameKey(0xBD, "-", (char)45, (char)95);
			NameKey(0xBE, ".", (char)46, (char)62);
			NameKey(0xBF, "/", (char)47, (char)63);
			NameKey(0xC0, "`", (char)96, (char)126);
			NameKey(0xDB, "[", (char)91, (char)123);
			NameKey(0xDC, "\\", (char)92, (char)124);
			NameKey(0xDD, "]", (char)93, (char)125);
			NameKey(0xDE, "'", (char)39, (char)34);
		}

		/// <summary>
		/// Writes only the descriptive fields and leaves RawState and State alone. Slots never
		/// named keep a null Name and zero characters, so they type nothing and match no mapping.
		/// </summary>
		void NameKey(int Index, String _Name, char _Character, char _ShiftCharacter)
		{
			In[Index].Name = _Name;
			In[Index].Character = _Character;
			In[Index].ShiftCharacter = _ShiftCharacter;
		}

		/// <summary>
		/// Wheel deltas smaller than 100 in either direction are dropped. The flag is cleared at
		/// the end of Update, so each notch produces one DOWN then one UP frame, and a notch in the
		/// very next frame starts from NONE so that it is a DOWN again.
		/// </summary>
		public void ScrollWheel(int Amount)
		{
			if(Amount > 100)
			{
				In[0x04].RawState = true;
				In[0x04].State = KeyState.IN_NONE;
			}
			else if(Amount < -100)
			{
				In[0x05].RawState = true;
				In[0x05].State = KeyState.IN_NONE;
			}
		}

		/// <summary>
		/// Only the raw flag changes, and the transition becomes visible at the next Update. If a
		/// key goes down and up between two Updates, RawState ends false while State was NONE, so
		/// the press is never seen.
		/// </summary>
		public void ChangeUp(int Index)
		{
			In[Index].RawState = false;
		}

		/// <summary>
		/// Every call re-arms TextKey. As a result, each call types one character at the next
		/// Update even while the key's State stays HOLD.
		/// </summary>
		public void ChangeDown(int Index)
		{
			In[Index].RawState = true;
			TextKey = (byte)Index;
		}

		/// <summary>
		/// Shift and caps are kept separately for text entry. The combined ModState is used only
		/// for mapping matches.
		/// </summary>
		public void SetMods(bool Shift, bool Ctrl, bool Alt, bool Caps)
		{
			TextShift = Shift;

			if(Shift)
			{
				if(Alt)
				{
					if(Ctrl)
					{
						ModState = ModKeyState.MK_ALL;
					}
					else
					{
						ModState = ModKeyState.MK_SHIFT_ALT;
					}
				}
				else if(Ctrl)
				{
					ModState = ModKeyState.MK_SHIFT_CTRL;
				}
				else
				{
					ModState = ModKeyState.MK_SHIFT;
				}
			}
			else if(Ctrl)
			{
				if(Alt)
				{
					ModState = ModKeyState.MK_CTRL_ALT;
				}
				else
				{
					ModState = ModKeyState.MK_CTRL;
				}
			}
			else if(Alt)
			{
				ModState = ModKeyState.MK_ALT;
			}
			else
			{
				ModState = ModKeyState.MK_NONE;
			}
			TextCaps = Caps;
		}

		/// <summary>
		/// The order of work matters: states are advanced first, then mappings, text, GUI
		/// navigation and the cursor are handled. The wheel flags are cleared last, after
		/// everything has read them.
		/// </summary>
		public override void Update(double DT)
		{
			List<String> Events = new List<string>();


			List<KeyEvent> Temp = new List<KeyEvent>();

			// All slots are advanced before any matching, so every check in this frame sees the
			// same set of states.
			for(ushort i = 0; i < 256; i++)
			{
				In[i].State = NextState(i, In[i].RawState);
			}

			for(ushort i = 0; i < 256; i++)
			{
				if(In[i].State != KeyState.IN_NONE)
				{
					KeyEvent Event = new KeyEvent();
					Event.Name = "";
					Event.State = In[i].State;
					Event.Mod = ModState;
					Event.Key = In[i].Name;

					Temp.Add(Event);
				}
			}

			// Each observed key is checked against every mapping, so several mappings can fire on
			// one key, and a mapping listed twice fires twice. For example, "ctrl up S" fires only
			// in the frame S turns UP with Ctrl alone held. With Shift+Ctrl held, ModState is
			// MK_SHIFT_CTRL and the mapping does not match.
			foreach(KeyEvent E in Temp)
			{
				foreach(KeyEvent K in KeyEvents)
				{
					if(E.Key == K.Key && E.State == K.State)
					{
						if(K.Mod == ModKeyState.MK_ANY || E.Mod == K.Mod)
						{
							Events.Add(K.Name);
						}
					}
				}
			}

			// Names are dispatched after matching finishes. Their order follows slot index first,
			// then mapping order.
			foreach(String S in Events)
			{
				Universe.InputEvent(S);
			}

			// Only the focused element receives text, and keys whose Character is zero produce
			// nothing. Caps lock swaps which of the two characters a letter uses and shift swaps
			// it back. Non-letters ignore caps.
			if(Universe.GUI.Focus != null && TextKey != 0)
			{
				if(In[TextKey].Character != 0)
				{
					if(In[TextKey].Character == 8)
					{
						Universe.GUI.Focus.TextBackspace();
					}
					else if(In[TextKey].Character == 9)
					{
						Universe.GUI.Focus.TextTab();
					}
					else if(In[TextKey].Character == 10)
					{
						Universe.GUI.Focus.TextEnter();
					}
					else if(char.IsLetter(In[TextKey].Character) && TextCaps)
					{
						if(TextShift)
						{
							Universe.GUI.Focus.TextCharacter(In[TextKey].Character);
						}
						else
						{
							Universe.GUI.Focus.TextCharacter(In[TextKey].ShiftCharacter);
						}
					}
					else if(TextShift)
					{
						Universe.GUI.Focus.TextCharacter(In[TextKey].ShiftCharacter);
					}
					else
					{
						Universe.GUI.Focus.TextCharacter(In[TextKey].Character);
					}
				}
			}
			// TextKey is cleared even when nothing has focus, so keys pressed without focus are
			// never typed later.
			TextKey = 0;

			// Navigation fires only in the DOWN frame, so holding a key sends one event. Several
			// navigation events can fire in the same frame.
			if(Universe.GUI.Focus != null)
			{
				if(In[ScrollUpKey].State == KeyState.IN_DOWN)
				{
					Universe.GUI.Focus.InputEvent(InputTypes.SCROLL_UP, Universe.GUI.Focus.Name);
				}
				if(In[ScrollDownKey].State == KeyState.IN_DOWN)
				{
					Universe.GUI.Focus.InputEvent(InputTypes.SCROLL_DOWN, Universe.GUI.Focus.Name);
				}
				if(In[UpKey].State == KeyState.IN_DOWN)
				{
					Universe.GUI.Focus.InputEvent(InputTypes.MOVE_UP, Universe.GUI.Focus.Name);
				}
				if(In[DownKey].State == KeyState.IN_DOWN)
				{
					Universe.GUI.Focus.InputEvent(InputTypes.MOVE_DOWN, Universe.GUI.Focus.Name);
				}
				if(In[LeftKey].State == KeyState.IN_DOWN)
				{
					Universe.GUI.Focus.InputEvent(InputTypes.MOVE_LEFT, Universe.GUI.Focus.Name);
				}
				if(In[RightKey].State == KeyState.IN_DOWN)
				{
					Universe.GUI.Focus.InputEvent(InputTypes.MOVE_RIGHT, Universe.GUI.Focus.Name);
				}
				if(In[SwitchKey].State == KeyState.IN_DOWN)
				{
					Universe.GUI.Focus.InputEvent(InputTypes.SWITCH, Universe.GUI.Focus.Name);
				}
				if(In[ConfirmKey].State == KeyState.IN_DOWN)
				{
					Universe.GUI.Focus.InputEvent(InputTypes.CONFIRM, Universe.GUI.Focus.Name);
				}
				if(In[CancelKey].State == KeyState.IN_DOWN)
				{
					Universe.GUI.Focus.InputEvent(InputTypes.CANCEL, Universe.GUI.Focus.Name);
				}
			}

			{
				GUIEntity CurrentCursorTarget = null;

				// Drops a destroyed entity so that it is not sent HOVER_OFF.
				if(LastCursorTarget != null && LastCursorTarget.Destroyed)
				{
					LastCursorTarget = null;
				}


				CurrentCursorTarget = Universe.GUI.CheckCursorOver(CursorLocation);

				// When the cursor moves from one entity to another, the old one gets HOVER_OFF and
				// the new one gets HOVER_ON in the same frame.
				if(LastCursorTarget != null && LastCursorTarget != CurrentCursorTarget)
				{
					LastCursorTarget.InputEvent(InputTypes.HOVER_OFF, LastCursorTarget.Name);
				}

				if(CurrentCursorTarget != null)
				{
					// Click states are reported only from the second consecutive frame over a
					// target. A click made in the frame the cursor arrives produces only HOVER_ON.
					if(CurrentCursorTarget != LastCursorTarget)
					{
						CurrentCursorTarget.InputEvent(InputTypes.HOVER_ON, CurrentCursorTarget.Name);
					}
					else
					{
						// Button A outranks B, and B outranks C. One event is sent per frame, so a
						// lower-ranked button's transition is hidden while a higher one is active.
						InputTypes Type = InputTypes.HOVER;

						if(In[ClickKeyA].State == KeyState.IN_DOWN)
						{
							Type = InputTypes.DOWN_A;

						}
						else if(In[ClickKeyA].State == KeyState.IN_HOLD)
						{
							Type = InputTypes.HOLD_A;
						}
						else if(In[ClickKeyA].State == KeyState.IN_UP)
						{
							Type = InputTypes.UP_A;
						}
						else if(In[ClickKeyB].State == KeyState.IN_DOWN)
						{
							Type = InputTypes.DOWN_B;

						}
						else if(In[ClickKeyB].State == KeyState.IN_HOLD)
						{
							Type = InputTypes.HOLD_B;
						}
						else if(In[ClickKeyB].State == KeyState.IN_UP)
						{
							Type = InputTypes.UP_B;
						}
						else if(In[ClickKeyC].State == KeyState.IN_DOWN)
						{
							Type = InputTypes.DOWN_C;

						}
						else if(In[ClickKeyC].State == KeyState.IN_HOLD)
						{
							Type = InputTypes.HOLD_C;
						}
						else if(In[ClickKeyC].State == KeyState.IN_UP)
						{
							Type = InputTypes.UP_C;
						}

						CurrentCursorTarget.InputEvent(Type, CurrentCursorTarget.Name);
					}
				}

				LastCursorTarget = CurrentCursorTarget;
				In[0x04].RawState = false;
				In[0x05].RawState = false;
			}
		}

		/// <summary>
		/// Four raw frames of true, true, false, false produce DOWN, HOLD, UP, NONE. UP is produced
		/// only after DOWN or HOLD, so releasing a key that was never seen down yields NONE.
		/// </summary>
		private KeyState NextState(int i, bool Down)
		{
			KeyState Old = In[i].State;
	
			if(Down)
			{
				if(Old == KeyState.IN_DOWN || Old == KeyState.IN_HOLD)
				{
					return KeyState.IN_HOLD;
				}
				else
				{
					return KeyState.IN_DOWN;
				}
			}
			else
			{
				if(Old == KeyState.IN_DOWN || Old == KeyState.IN_HOLD)
				{
					return KeyState.IN_UP;
				}
				else
				{
					return KeyState.IN_NONE;
				}
			}
		}

		/// <summary>
		/// Clears the references to Universe and the last target. After this call Update can no
		/// longer reach Universe, so it must not be called again.
		/// </summary>
		public override void Destroy()
		{
			base.Destroy();
			Universe = null;
			LastCursorTarget = null;
		}
	}
}
