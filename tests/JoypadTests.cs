/*
 * Checks how pads are detected by name, how buttons and axes are read for each kind of pad, and
 * how the one-shot navigation calls work. Detect resets the engine, sets the joystick names,
 * starts the controller polling on a throwaway behaviour and runs one frame, so the current
 * controller reflects those names. Press holds a key for exactly one frame and then releases it. A
 * pad the host reports is found by the same polling after enough frames, and it is lost again when
 * the host reports none.
 */
using Example;
using UnityEngine;
using Xunit;

public class JoypadTests
{
	static void Detect(params string[] names)
	{
		Engine.Reset();
		Input.SetJoystickNames(names);
		// Any MonoBehaviour can run the polling coroutine; this one only has to exist in the
		// scene.
		MonoBehaviour mono = new GameObject("poller").AddComponent<MoonColorFader>();
		DrakkarJoypad.StartCheckingForController(mono, null);
		Engine.Frame();
	}

	static void Press(string key)
	{
		Input.SetKey(key, true);
		Engine.Frame();
		// The key is released after the frame, so a second Frame sees no press;
		// ButtonsFollowEachPadsMapping relies on this to check that AnyButton_Down clears.
		Input.SetKey(key, false);
	}

	[Fact]
	public void PadsAreDetectedByNameAndLostWhenUnplugged()
	{
		Detect("Sony PLAYSTATION(R)3 Controller");
		Assert.True(DrakkarJoypad.JoyPad);
		Assert.Equal(DrakkarJoypad.CONTROLLERS.PS3, DrakkarJoypad.CurrentController);

		Detect("NVIDIA Controller v01.03");
		Assert.Equal(DrakkarJoypad.CONTROLLERS.NVIDIA_SHIELD, DrakkarJoypad.CurrentController);

		Detect("Some Gamepad");
		Assert.Equal(DrakkarJoypad.CONTROLLERS.ANDROID_GENERIC, DrakkarJoypad.CurrentController);
		// With the pad unplugged, the polling needs several frames before it reports no pad; sixty
		// frames is enough.
		Input.SetJoystickNames();
		Engine.Frames(60);
		Assert.False(DrakkarJoypad.JoyPad);
		Assert.Equal(DrakkarJoypad.CONTROLLERS.NONE, DrakkarJoypad.CurrentController);

		Detect();
		Assert.False(DrakkarJoypad.JoyPad);
	}

	[Fact]
	public void ButtonsFollowEachPadsMapping()
	{
		Detect("Some Gamepad");
		// On a generic pad button 2 is X and button 10 is Pause.
		Press("joystick button 2");
		Assert.True(DrakkarJoypad.X_Down());
		Press("joystick button 10");
		Assert.True(DrakkarJoypad.Pause());

		Detect("Sony PLAYSTATION(R)3 Controller");
		Press("joystick button 2");
		// With the second pad's mapping, button 2 is no longer X and button 3 is; the assert that
		// follows shows that button 3 also counts as Pause.
		Assert.False(DrakkarJoypad.X_Down());
		Press("joystick button 3");
		Assert.True(DrakkarJoypad.X_Down());
		Assert.True(DrakkarJoypad.Pause());
		Press("joystick button 14");
		Assert.True(DrakkarJoypad.A_Down());
		Assert.True(DrakkarJoypad.AnyButton_Down());
		Engine.Frame();
		// A down reading lasts for the frame of the press only.
		Assert.False(DrakkarJoypad.AnyButton_Down());
	}

	[Fact]
	public void SticksAddTheDpadAxesAndThePs3StickHasADeadZone()
	{
		Detect("Some Gamepad");
		Input.SetAxis("Horizontal", 0.7f);
		Input.SetAxis("Axis5", 0.7f);
		Vector2 v = Vector2.zero;
		DrakkarJoypad.GetLS_Dir(ref v);
		// On a generic pad the stick and the pad axis add up without a clamp: 0.7 plus 0.7 gives
		// 1.4.
		Assert.Equal(1.4f, v.x, 4);

		Detect("Sony PLAYSTATION(R)3 Controller");
		Input.SetAxis("Horizontal", 0.75f);
		Input.SetAxis("Vertical", 0.3f);
		v = Vector2.zero;
		DrakkarJoypad.GetLS(ref v);
		Assert.Equal(0.5f, v.x, 4);
		// Stick values of 0.75 and 0.3 read as 0.5 and 0 on this pad.
		Assert.Equal(0f, v.y);
	}

	[Fact]
	public void NavigationFiresOncePerPushAndRearmsPastTheRelease()
	{
		Detect("Some Gamepad");
		Input.SetAxis("Vertical", -0.9f);
		Assert.True(DrakkarJoypad.GetUp());
		// GetUp fires once per push, and a negative Vertical counts as up.
		Assert.False(DrakkarJoypad.GetUp());
		Input.SetAxis("Vertical", -0.6f);
		Assert.False(DrakkarJoypad.GetUp());
		Input.SetAxis("Vertical", -0.4f);
		// At -0.6 the push has not been released yet; at -0.4 it has, so the next push to -0.9
		// fires again.
		Assert.False(DrakkarJoypad.GetUp());
		Input.SetAxis("Vertical", -0.9f);
		Assert.True(DrakkarJoypad.GetUp());
		Assert.True(DrakkarJoypad.GetStickUp());
	}

	[Fact]
	public void TheHostsMogaIsDetectedReadThroughItsKeyMapAndLostOnNone()
	{
		Detect();
		Host.Run("joystick MOGA pro");
		// Sixty frames give the polling time to see the pad the host now reports; the "pro" word
		// sets Pro_Controller.
		Engine.Frames(60);
		Assert.Equal(DrakkarJoypad.CONTROLLERS.MOGA, DrakkarJoypad.CurrentController);
		Assert.True(DrakkarJoypad.JoyPad && DrakkarJoypad.Pro_Controller);

		Press("joystick button 7");
		Assert.True(DrakkarJoypad.Pause());
		Assert.False(DrakkarJoypad.GetUp());
		Press("joystick button 12");
		Assert.True(DrakkarJoypad.GetUp());
		Press("joystick button 1");
		// Back and Confirm on this pad are read one frame after the press, hence the extra Frame
		// after each.
		Engine.Frame();
		Assert.True(DrakkarJoypad.GetBack());
		Press("joystick button 6");
		Engine.Frame();
		Assert.True(DrakkarJoypad.GetConfirm());
		Input.SetKey("joystick button 14", true);
		Input.SetAxis("Axis4", 0.75f);
		Engine.Frame();
		Vector2 v = Vector2.zero;
		DrakkarJoypad.GetLS_Dir(ref v);
		// On this pad, holding button 14 gives a left direction of -1, and 0.75 on Axis4 reads as
		// 0.5 on the right stick.
		Assert.Equal(-1f, v.x);
		DrakkarJoypad.GetRS(ref v);
		Assert.Equal(0.5f, v.x, 4);

		Host.Run("joystick none");
		Engine.Frames(60);
		Assert.Equal(DrakkarJoypad.CONTROLLERS.NONE, DrakkarJoypad.CurrentController);
		Host.Run("joystick MOGA");
		Engine.Frames(60);
		Assert.True(DrakkarJoypad.JoyPad && !DrakkarJoypad.Pro_Controller);
		// Reports no pad again so that later tests start with none.
		Host.Run("joystick none");
	}
}
