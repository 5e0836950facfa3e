// Stand-in for the Unity 4 engine: Input, whose state the host sets (touch or mouse, keys, axes,
// joystick names, acceleration); down and up events are the changes from the previous frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		Escape = 27, F = 102, Menu = 319,
		JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4,
		JoystickButton5, JoystickButton6, JoystickButton7,
		JoystickButton12 = 342, JoystickButton13, JoystickButton14, JoystickButton15
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended }

	public struct Touch
	{
		public Vector2 position;
		public Vector2 deltaPosition;
		public float deltaTime;
		public int tapCount;
		public TouchPhase phase;
	}

	public static class Input
	{
		static readonly HashSet<string> keys = new HashSet<string>();
		static readonly HashSet<string> previousKeys = new HashSet<string>();
		static readonly HashSet<string> frameKeys = new HashSet<string>();
		static readonly HashSet<string> framePrevious = new HashSet<string>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static string[] joysticks = new string[0];
		static bool touching, wasTouching, frameTouching, frameWasTouching;
		static Vector3 touchPosition, previousPosition, framePosition, framePreviousPosition;

		public static Vector3 acceleration;

		// Host side -----------------------------------------------------------------------------

		/// <summary>Puts the finger (or mouse button 0) down or up at a screen position in pixels, origin bottom-left.</summary>
		public static void SetTouch(Vector3 screenPosition, bool down)
		{
			touchPosition = screenPosition;
			touching = down;
		}

		public static void SetKey(string name, bool down)
		{
			if (down) keys.Add(name.ToLowerInvariant());
			else keys.Remove(name.ToLowerInvariant());
		}

		public static void SetAxis(string name, float value) { axes[name] = value; }
		public static void SetJoystickNames(params string[] names) { joysticks = names; }

		internal static void ResetState()
		{
			keys.Clear(); previousKeys.Clear(); frameKeys.Clear(); framePrevious.Clear();
			axes.Clear();
			joysticks = new string[0];
			touching = wasTouching = frameTouching = frameWasTouching = false;
			touchPosition = previousPosition = framePosition = framePreviousPosition = Vector3.zero;
			acceleration = Vector3.zero;
		}

		internal static void BeginFrame()
		{
			framePrevious.Clear(); framePrevious.UnionWith(previousKeys);
			frameKeys.Clear(); frameKeys.UnionWith(keys);
			frameWasTouching = wasTouching;
			frameTouching = touching;
			framePreviousPosition = previousPosition;
			framePosition = touchPosition;
		}

		internal static void EndFrame()
		{
			previousKeys.Clear(); previousKeys.UnionWith(frameKeys);
			wasTouching = frameTouching;
			previousPosition = framePosition;
		}

		// Unity API -----------------------------------------------------------------------------

		public static Vector3 mousePosition { get { return framePosition; } }

		/// <summary>
		/// Only button 0 ever reads as held in this stub, while Unity also reports the other mouse
		/// buttons.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && frameTouching; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && frameTouching && !frameWasTouching; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !frameTouching && frameWasTouching; }

		/// <summary>
		/// The host's touch counts both as a touch and as mouse button 0 here, while on desktop
		/// Unity gives touchCount 0 for the mouse.
		/// </summary>
		public static int touchCount { get { return frameTouching || frameWasTouching ? 1 : 0; } }

		public static Touch GetTouch(int index)
		{
			if (index != 0 || touchCount == 0) throw new ArgumentOutOfRangeException("index");
			Touch t = new Touch();
			t.position = framePosition;
			t.deltaPosition = frameWasTouching ? (Vector2)(framePosition - framePreviousPosition) : Vector2.zero;
			t.deltaTime = Time.unscaledDeltaTime;
			// Always 1 in this stub, while Unity counts quick repeated taps.
			t.tapCount = 1;
			if (!frameWasTouching) t.phase = TouchPhase.Began;
			else if (!frameTouching) t.phase = TouchPhase.Ended;
			else t.phase = t.deltaPosition.sqrMagnitude > 0 ? TouchPhase.Moved : TouchPhase.Stationary;
			return t;
		}

		/// <summary>
		/// An unknown key name gives false in this stub, where Unity throws an ArgumentException.
		/// </summary>
		public static bool GetKey(string name) { return frameKeys.Contains(name.ToLowerInvariant()); }
		public static bool GetKeyDown(string name) { name = name.ToLowerInvariant(); return frameKeys.Contains(name) && !framePrevious.Contains(name); }
		public static bool GetKeyUp(string name) { name = name.ToLowerInvariant(); return !frameKeys.Contains(name) && framePrevious.Contains(name); }

		public static bool GetKey(KeyCode key) { return GetKey(KeyName(key)); }
		public static bool GetKeyDown(KeyCode key) { return GetKeyDown(KeyName(key)); }
		public static bool GetKeyUp(KeyCode key) { return GetKeyUp(KeyName(key)); }

		/// <summary>
		/// An axis that was never set gives 0 here, with no smoothing, while Unity throws for an
		/// axis that is not set up in the Input Manager.
		/// </summary>
		public static float GetAxis(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0f; }
		public static string[] GetJoystickNames() { return (string[])joysticks.Clone(); }

		/// <summary>Unity's name of a key, as GetKey(string) takes it.</summary>
		public static string KeyName(KeyCode key)
		{
			if (key >= KeyCode.JoystickButton0) return "joystick button " + (key - KeyCode.JoystickButton0);
			return key.ToString().ToLowerInvariant();
		}
	}
}
