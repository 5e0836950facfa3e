using UnityEngine;

namespace Drakkar
{
	/// <summary>
	/// Touches (or the mouse) on the sprites of the shown, focused GUIs, the device's back key and
	/// tilt, and the joypad driving the focused GUI: DriveGUI moves the selection and the confirm
	/// button presses the selected sprite.
	/// </summary>
	public static class DrakkarInput
	{
		private static DrakkarGUI drivenGUI;
		private static int drivenFrame = -1;
		private static bool drivenConfirm;

		public static Vector2 drag;

		static bool Pressable(DrakkarSprite s)
		{
			return s != null && s.Visible && s.buttonEnabled && s.gui.Focus;
		}

		static bool JoypadPressed(DrakkarSprite s)
		{
			return drivenConfirm && drivenFrame == Time.frameCount && drivenGUI == s.gui &&
				s.gui.currentSelected >= 0 && s.gui.currentSelected < s.gui.Sprites.Count && s.gui.Sprites[s.gui.currentSelected] == s;
		}

		public static bool GetTouch()
		{
			return Input.GetMouseButton(0);
		}

		public static bool GetTouchDown()
		{
			return Input.GetMouseButtonDown(0);
		}

		public static bool GetAnyTouchUp()
		{
			return Input.GetMouseButtonUp(0);
		}

		public static bool IsInside(DrakkarSprite s)
		{
			return IsInside(s, 1f);
		}

		public static bool IsInside(DrakkarSprite s, float scale)
		{
			return s != null && s.Visible && (GetTouch() || GetAnyTouchUp()) && s.Contains(Input.mousePosition, scale);
		}

		public static bool IsDragging(int finger)
		{
			if (Input.touchCount <= finger || !GetTouch())
				return false;
			drag = Input.GetTouch(finger).deltaPosition;
			return drag.sqrMagnitude > 0f;
		}

		/// <summary>
		/// The joypad pushed up or down: drag becomes amount in that direction.
		/// </summary>
		public static bool Get_Up_Down(float amount)
		{
			Vector2 ls = Vector2.zero;
			DrakkarJoypad.GetLS(ref ls);
			if (Mathf.Abs(ls.y) < 0.5f)
				return false;
			drag = new Vector2(0f, ls.y > 0 ? amount : -amount);
			return true;
		}

		public static bool Button(DrakkarSprite s)
		{
			return Button(s, 1, 0);
		}

		/// <summary>
		/// Shows pressedState while the touch is on the sprite and normalState otherwise; true when the
		/// touch is lifted on it or the joypad confirms it.
		/// </summary>
		public static bool Button(DrakkarSprite s, int pressedState, int normalState)
		{
			if (!Pressable(s))
				return false;
			bool inside = s.Contains(Input.mousePosition, s.TouchScale);
			s.SetState(GetTouch() && inside ? pressedState : normalState);
			return (GetAnyTouchUp() && inside) || JoypadPressed(s);
		}

		/// <summary>
		/// True while the touch stays on the sprite.
		/// </summary>
		public static bool ButtonDown(DrakkarSprite s)
		{
			return Pressable(s) && GetTouch() && s.Contains(Input.mousePosition, s.TouchScale);
		}

		/// <summary>
		/// True on the frame the touch starts on the sprite.
		/// </summary>
		public static bool ButtonPress(DrakkarSprite s)
		{
			return Pressable(s) && GetTouchDown() && s.Contains(Input.mousePosition, s.TouchScale);
		}

		public static bool ToggleButton(DrakkarSprite s, bool value, int onState, int offState)
		{
			if (Pressable(s) && ((GetAnyTouchUp() && s.Contains(Input.mousePosition, s.TouchScale)) || JoypadPressed(s)))
				value = !value;
			if (s != null)
				s.SetState(value ? onState : offState);
			return value;
		}

		public static int RadioButtons(DrakkarSprite[] buttons, int selected, int onState, int offState)
		{
			for (int i = 0; i < buttons.Length; i++)
				if (Pressable(buttons[i]) && ((GetAnyTouchUp() && buttons[i].Contains(Input.mousePosition, buttons[i].TouchScale)) || JoypadPressed(buttons[i])))
					selected = i;
			for (int i = 0; i < buttons.Length; i++)
				buttons[i].SetState(i == selected ? onState : offState);
			return selected;
		}

		/// <summary>
		/// A touch on the slider sets the value from its place along the slider; the result is always
		/// kept within min and max.
		/// </summary>
		public static int SliderRange(DrakkarSprite s, int value, int min, int max)
		{
			if (Pressable(s) && GetTouch() && s.Contains(Input.mousePosition, s.TouchScale) && s.SizeX > 0f)
			{
				float f = (Input.mousePosition.x - (s.Position.x - s.SizeX)) / (2f * s.SizeX);
				value = min + Mathf.RoundToInt(Mathf.Clamp01(f) * (max - min));
			}
			return Mathf.Clamp(value, min, max);
		}

		public static bool GetBack()
		{
			return Input.GetKeyDown(KeyCode.Escape);
		}

		public static Vector3 GetAcceleration(float dead)
		{
			Vector3 a = Input.acceleration;
			if (Mathf.Abs(a.x) < dead) a.x = 0f;
			if (Mathf.Abs(a.y) < dead) a.y = 0f;
			if (Mathf.Abs(a.z) < dead) a.z = 0f;
			return a;
		}

		/// <summary>
		/// The joypad drives the focused GUI: up/left and down/right move the selection over its
		/// selectable sprites, confirm presses the selected one this frame.
		/// </summary>
		public static void DriveGUI(DrakkarGUI g)
		{
			if (!DrakkarJoypad.JoyPad || g == null || !g.Focus || !g.visible)
				return;
			int step = 0;
			if (DrakkarJoypad.GetUp() || DrakkarJoypad.GetLeft())
				step = -1;
			if (DrakkarJoypad.GetDown() || DrakkarJoypad.GetRight())
				step = 1;
			if (step != 0)
			{
				int n = g.Sprites.Count;
				for (int i = 1; i <= n; i++)
				{
					int c = ((g.currentSelected + step * i) % n + n) % n;
					if (g.Sprites[c].Selectable && g.Sprites[c].enable)
					{
						g.currentSelected = c;
						break;
					}
				}
			}
			drivenGUI = g;
			drivenFrame = Time.frameCount;
			drivenConfirm = DrakkarJoypad.GetConfirm();
		}

		public static bool GUI_Driver_PrevPage()
		{
			return DrakkarJoypad.L1_Down();
		}

		public static bool GUI_Driver_NextPage()
		{
			return DrakkarJoypad.R1_Down();
		}
	}
}
