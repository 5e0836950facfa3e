using System;
using UnityEngine;
using Drakkar.TextBox;

namespace Drakkar
{
	/// <summary>
	/// One element of a DrakkarGUI: a rectangle on the screen (Position is its centre in pixels,
	/// SizeX and SizeY its half width and height) with states, colour, alpha and text.
	/// </summary>
	[Serializable]
	public class DrakkarSprite
	{
		public string Name = string.Empty;
		public Vector3 Position;
		public float SizeX = 32f;
		public float SizeY = 32f;
		public bool enable = true;
		public bool buttonEnabled = true;
		public bool Selectable;
		public int CurrentState;
		public SpriteState[] States = { new SpriteState(), new SpriteState(), new SpriteState(), new SpriteState() };
		public float TouchScale = 1f;
		public string Text = string.Empty;
		public Color Color = Color.white;
		public float Alpha = 1f;
		public SpriteDriver DrivenBy = new SpriteDriver();
		public SpriteText TextSettings = new SpriteText();

		internal DrakkarGUI gui;

		/// <summary>
		/// Shown when its GUI is shown, it is enabled and the tracker driving it (if any) is on.
		/// </summary>
		public bool Visible
		{
			get { return gui != null && gui.visible && enable && (DrivenBy.Tracker == null || DrivenBy.Tracker.Enable); }
		}

		public void SetText(string s)
		{
			Text = s;
			if (TextSettings.textBox)
			{
				TextSettings.textBox.Text = s;
				TextSettings.textBox.UpdateText();
			}
		}

		public void SetEnable(bool b)
		{
			enable = b;
		}

		public void SetEnableButton(bool b)
		{
			buttonEnabled = b;
			enable = b;
		}

		public void SetState(int s)
		{
			CurrentState = s;
		}

		public void SetColor(Color c)
		{
			Color = c;
		}

		public void SetAlpha(float a)
		{
			Alpha = a;
		}

		public void SetSize(float x, float y)
		{
			SizeX = x;
			SizeY = y;
		}

		public void SetPosition(DrakkarSprite s)
		{
			Position = s.Position;
		}

		public bool Contains(Vector3 point, float scale)
		{
			return Mathf.Abs(point.x - Position.x) <= SizeX * scale && Mathf.Abs(point.y - Position.y) <= SizeY * scale;
		}
	}

	[Serializable]
	public class SpriteState
	{
		public Color color = Color.white;
	}

	/// <summary>
	/// A sprite that follows a transform: the tracker switches the following (and the sprite) on and
	/// off.
	/// </summary>
	[Serializable]
	public class SpriteDriver
	{
		public GUI_Tracker Tracker = new GUI_Tracker();
		public Transform Driver;
		public Vector3 Offset;
	}

	[Serializable]
	public class SpriteText
	{
		public CCText textBox;
	}

	[Serializable]
	public class GUI_Tracker
	{
		public bool Enable = true;
	}
}
