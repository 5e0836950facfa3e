/*
 * Maps several gamepad kinds onto one set of static queries for buttons, sticks and menu
 * navigation. A coroutine started through StartCheckingForController polls once a second and sets
 * JoyPad, CurrentController and Pro_Controller. It reports each connect or disconnect to a
 * State_Controller as "Joy_YES" or "Joy_NO". Every query then switches on CurrentController to
 * read either Unity's Input, by joystick button number or named axis, or Moga_Input through the
 * mapped keys of Moga_ControllerManager.instance. The four navigation queries keep per-direction
 * latch flags, so a held stick reports only once until it eases back toward center.
 */
using UnityEngine;
using Drakkar;
using System.Collections;

public class DrakkarJoypad
{
	public enum CONTROLLERS
	{
		NONE,
		X360,
		PS3,
		MOGA,
		IPHONE,
		NVIDIA_SHIELD,
		ANDROID_GENERIC
	}

	public static bool Controls_Shown = false;
	/// <summary>
	/// Detection sets it true for the two name-matched kinds and copies the Moga manager's pro
	/// check for the Moga kind; generic detection does not touch it.
	/// </summary>
	public static bool Pro_Controller = false;
	/// <summary>
	/// True while the polling loop has a pad registered. Most button and navigation queries return
	/// false when it is false. A, A_Down, R1 and the stick reads skip this check and rely on
	/// CurrentController being NONE.
	/// </summary>
	public static bool JoyPad = false;

	/// <summary>
	/// Selects the branch in every query. No switch in this class matches X360 or IPHONE, so those
	/// values read as nothing pressed and leave stick vectors untouched.
	/// </summary>
	public static CONTROLLERS CurrentController = CONTROLLERS.NONE;

	#region Snappy Navigation Booleans
	/// <summary>
	/// Latches for GetUp, GetDown, GetLeft and GetRight. Each is set when its direction fires and
	/// cleared only after the same input eases back past the half-way mark, giving one result per
	/// push.
	/// </summary>
	static bool navigationSnapUp, navigationSnapDown;
	static bool navigationSnapLeft, navigationSnapRight;
	#endregion


	/// <summary>
	/// Writes the first joystick's name, the six named axes and the held state of joystick buttons
	/// 0 through 18 to DrakkarConsole. It reads Input directly and ignores CurrentController and
	/// JoyPad.
	/// </summary>
	public static void ExposeValues()
	{
		//USED TO DETECT THE BUTTONS ON THE CONTROLLER
		if (Input.GetJoystickNames().Length > 0)
		{
			DrakkarConsole.Expose("Detected:", Input.GetJoystickNames()[0]);

		}
		DrakkarConsole.Expose("axis 1:", Input.GetAxis("Horizontal").ToString());
		DrakkarConsole.Expose("axis 2:", Input.GetAxis("Vertical").ToString());
		DrakkarConsole.Expose("axis 3:", Input.GetAxis("Axis3").ToString());
		DrakkarConsole.Expose("axis 4:", Input.GetAxis("Axis4").ToString());
		DrakkarConsole.Expose("axis 5:", Input.GetAxis("Axis5").ToString());
		DrakkarConsole.Expose("axis 6:", Input.GetAxis("Axis6").ToString());


		int buttoncounter;
		for (buttoncounter = 0; buttoncounter < 19; buttoncounter++)
		{
			DrakkarConsole.Expose("butt " + buttoncounter + ":", Input.GetKey("joystick button " + buttoncounter.ToString().Trim()).ToString());
		}
	}

	//DPAD_LEFT, DPAD_RIGHT ,DPAD_UP ,DPAD_DOWN 
	//A, B, X, Y 
	//R1
	//START, BACK

	#region JoyStick Methods
	public static bool R1_Down()
	{
		// Fires on the press frame of the right shoulder button: the mapped R1 key on Moga, button
		// 5 in the branch shared by the two Android-side kinds, and button 11 in the other Input
		// branch.
		if (JoyPad)
		{
			switch (CurrentController)
			{
			case CONTROLLERS.MOGA:
				return Moga_Input.GetKeyDown(Moga_ControllerManager.instance.p1ButtonR1);
			case CONTROLLERS.NVIDIA_SHIELD:
			case CONTROLLERS.ANDROID_GENERIC:
				return Input.GetKeyDown("joystick button 5");
			case CONTROLLERS.PS3:
				return Input.GetKeyDown("joystick button 11");
			}
		}
		return false;
	}
    
	public static bool GetConfirm()
	{
		// On Moga this fires when A or Select is released (GetKeyUp), while both Input branches
		// fire on the press frame, so confirmation lands one press-hold later on Moga.
		if (JoyPad)
		{
			switch (CurrentController)
			{
			case CONTROLLERS.MOGA:
				return Moga_Input.GetKeyUp(Moga_ControllerManager.instance.p1ButtonA) || Moga_Input.GetKeyUp(Moga_ControllerManager.instance.p1ButtonSelect);
			case CONTROLLERS.NVIDIA_SHIELD:
			case CONTROLLERS.ANDROID_GENERIC:
				return Input.GetKeyDown("joystick button 0");
			case CONTROLLERS.PS3:
				return Input.GetKeyDown("joystick button 14");
			}
		}
		return false;
	}
    
	public static bool GetBack()
	{
		// Uses the release of B on Moga and of button 1 in the shared branch, but the press of
		// button 13 in the other Input branch.
		if (JoyPad)
		{
			switch (CurrentController)
			{
			case CONTROLLERS.MOGA:
				return Moga_Input.GetKeyUp(Moga_ControllerManager.instance.p1ButtonB);
			case CONTROLLERS.NVIDIA_SHIELD:
			case CONTROLLERS.ANDROID_GENERIC:
				return Input.GetKeyUp("joystick button 1");
			case CONTROLLERS.PS3:
				return Input.GetKeyDown("joystick button 13");
			}
		}
		return false;
	}

	public static bool GetUp()
	{
		// Up is the negative side of the Vertical axis here, and the d-pad press forces -1. In the
		// shared branch Vertical and Axis6 are summed, so the two inputs can reinforce or cancel
		// each other.
		float ret = 0;
		if (JoyPad)
		{
			switch (CurrentController)
			{
			case CONTROLLERS.MOGA:
				ret = Moga_Input.GetAxis("Vertical");
				if (Moga_Input.GetKeyDown(Moga_ControllerManager.instance.p1ButtonDPadUp))
					ret = -1;
				break;
			case CONTROLLERS.NVIDIA_SHIELD:
			case CONTROLLERS.ANDROID_GENERIC:
				ret = Input.GetAxis("Vertical") + Input.GetAxis("Axis6");
				break;
			case CONTROLLERS.PS3:
				ret = Input.GetAxis("Vertical");
				if (Input.GetKeyDown("joystick button 4"))
					ret = -1;
				break;
			}


			// Hysteresis: fires when ret drops below -0.8 with the latch clear, then stays silent
			// until ret rises above -0.5. Trace: -0.9 gives true, -0.6 false with the latch held,
			// -0.4 false with the latch cleared, then -0.9 true again. The call that clears the
			// latch never returns true itself.
			if (navigationSnapUp)
			{
				navigationSnapUp = !(ret > -0.5f);
			}
			else if (ret < -0.8f)
			{
				navigationSnapUp = true;
				return true;
			}
		}

		// Also reached when JoyPad is false, which leaves the latch as it was.
		return false;
	}

	public static bool GetDown()
	{
		// Mirrors GetUp on the positive side: it fires above 0.8 and re-arms once ret falls below
		// 0.5.
		float ret = 0;
		if (JoyPad)
		{
			switch (CurrentController)
			{
			case CONTROLLERS.MOGA:
				ret = Moga_Input.GetAxis("Vertical");
				if (Moga_Input.GetKeyDown(Moga_ControllerManager.instance.p1ButtonDPadDown))
					ret = 1;
				break;
			case CONTROLLERS.NVIDIA_SHIELD:
			case CONTROLLERS.ANDROID_GENERIC:
				ret = Input.GetAxis("Vertical") + Input.GetAxis("Axis6");
				break;
			case CONTROLLERS.PS3:
				ret = Input.GetAxis("Vertical");
				if (Input.GetKeyDown("joystick button 6"))
					ret = 1;
				break;
			}

			if (navigationSnapDown)
			{
				navigationSnapDown = !(ret < 0.5f);
			}
			else if (ret > 0.8f)
			{
				navigationSnapDown = true;
				return true;
			}
		}
		return false;
	}



	public static bool GetLeft()
	{
		// Uses the same latch scheme on the negative side of Horizontal; the shared branch adds
		// Axis5 to the stick value.
		float ret = 0;
		if (JoyPad)
		{
			switch (CurrentController)
			{
			case CONTROLLERS.MOGA:
				ret = Moga_Input.GetAxis("Horizontal");
				if (Moga_Input.GetKeyDown(Moga_ControllerManager.instance.p1ButtonDPadLeft))
					ret = -1;
				break;
			case CONTROLLERS.NVIDIA_SHIELD:
			case CONTROLLERS.ANDROID_GENERIC:
				ret = Input.GetAxis("Horizontal") + Input.GetAxis("Axis5");
				break;
			case CONTROLLERS.PS3:
				ret = Input.GetAxis("Horizontal");
				if (Input.GetKeyDown("joystick button 7"))
					ret = -1;
				break;
			}

			if (navigationSnapLeft)
			{
				navigationSnapLeft = !(ret > -0.5f);
			}
			else if (ret < -0.8f)
			{
				navigationSnapLeft = true;
				return true;
			}
		}
		return false;
	}

	public static bool GetRight()
	{
		// Positive-side mirror of GetLeft, firing above 0.8 and re-arming below 0.5.
		float ret = 0;
		if (JoyPad)
		{
			switch (CurrentController)
			{
			case CONTROLLERS.MOGA:
				ret = Moga_Input.GetAxis("Horizontal");
				if (Moga_Input.GetKeyDown(Moga_ControllerManager.instance.p1ButtonDPadRight))
					ret = 1;
				break;
			case CONTROLLERS.NVIDIA_SHIELD:
			case CONTROLLERS.ANDROID_GENERIC:
				ret = Input.GetAxis("Horizontal") + Input.GetAxis("Axis5");
				break;
			case CONTROLLERS.PS3:
				ret = Input.GetAxis("Horizontal");
				if (Input.GetKeyDown("joystick button 5"))
					ret = 1;
				break;
			}

			if (navigationSnapRight)
			{
				navigationSnapRight = !(ret < 0.5f);
			}
			else if (ret > 0.8f)
			{
				navigationSnapRight = true;
				return true;
			}
		}

		return false;
    
	}


	public static bool GetLeftContinuos()
	{
		// Reads the same input as GetLeft but has no latch, so it stays true on every call while
		// ret is below -0.8. The d-pad overrides use GetKeyDown, so a held d-pad gives true only
		// on its press frame; only the stick keeps it true.
		if (JoyPad)
		{
			float ret = 0;
			switch (CurrentController)
			{
			case CONTROLLERS.MOGA:
				ret = Moga_Input.GetAxis("Horizontal");
				if (Moga_Input.GetKeyDown(Moga_ControllerManager.instance.p1ButtonDPadLeft))
					ret = -1;
				break;
			case CONTROLLERS.NVIDIA_SHIELD:
			case CONTROLLERS.ANDROID_GENERIC:
				ret = Input.GetAxis("Horizontal") + Input.GetAxis("Axis5");
				break;
			case CONTROLLERS.PS3:
				ret = Input.GetAxis("Horizontal");
				if (Input.GetKeyDown("joystick button 7"))
					ret = -1;
				break;
			}

			return ret < -0.8f;
		}
		return false;
	}

	public static bool GetRightContinuos()
	{
		// Positive-side counterpart of GetLeftContinuos, true on every call while ret exceeds 0.8.
		if (JoyPad)
		{
			float ret = 0;
			switch (CurrentController)
			{
			case CONTROLLERS.MOGA:
				ret = Moga_Input.GetAxis("Horizontal");
				if (Moga_Input.GetKeyDown(Moga_ControllerManager.instance.p1ButtonDPadRight))
					ret = 1;
				break;
			case CONTROLLERS.NVIDIA_SHIELD:
			case CONTROLLERS.ANDROID_GENERIC:
				ret = Input.GetAxis("Horizontal") + Input.GetAxis("Axis5");
				break;
			case CONTROLLERS.PS3:
				ret = Input.GetAxis("Horizontal");
				if (Input.GetKeyDown("joystick button 5"))
					ret = 1;
				break;
			}

			return ret > 0.8f;
		}
		return false;
	}

	#region LeftStick

	public static bool GetStickUp()
	{
		// Reads only the stick, with no d-pad or extra axis, uses a lower 0.7 threshold, and has
		// no latch or JoyPad check. When no case matches, ret stays 0 and the result is false.
		float ret = 0;
		switch (CurrentController)
		{
		case CONTROLLERS.MOGA:
			ret = Moga_Input.GetAxis("Vertical");
			break;
		case CONTROLLERS.PS3:
		case CONTROLLERS.NVIDIA_SHIELD:
		case CONTROLLERS.ANDROID_GENERIC:
			ret = Input.GetAxis("Vertical");
			break;
		}
		return ret < -0.7f;
	}

	public static bool GetStickDown()
	{
		// Positive-side counterpart of GetStickUp with the same 0.7 threshold.
		float ret = 0;
		switch (CurrentController)
		{
		case CONTROLLERS.MOGA:
			ret = Moga_Input.GetAxis("Vertical");
			break;
		case CONTROLLERS.PS3:
		case CONTROLLERS.NVIDIA_SHIELD:
		case CONTROLLERS.ANDROID_GENERIC:
			ret = Input.GetAxis("Vertical");
			break;
		}
		return ret > 0.7f;
	}


	#endregion

	#region JoyStickManagement

	/// <summary>
	/// Runs the polling loop as a coroutine on the given MonoBehaviour. sc may be null, because
	/// every message send below is guarded.
	/// </summary>
	public static void StartCheckingForController(MonoBehaviour mono, State_Controller sc)
	{

		mono.StartCoroutine(CheckForControllers(sc));
	}

	static IEnumerator CheckForControllers(State_Controller sc)
	{
		// Starts from NONE, so a restarted loop announces the current pad again. Pro_Controller is
		// not reset here.
		JoyPad = false;
		CurrentController = CONTROLLERS.NONE;
		while (true)
		{
			string[] controllers = Input.GetJoystickNames();
			// Only the first joystick name is examined, and only while no pad is registered.
			// Swapping pads while the list stays non-empty is therefore not re-detected.
			if (controllers.Length > 0)	// One or more controllers connected
			{
				if (!JoyPad && controllers[0].Contains("NVIDIA Controller"))
				{
					JoyPad = true;
					CurrentController = CONTROLLERS.NVIDIA_SHIELD;
					DDebug.Log("Joypad NVIDIA SHIELD Connected");
					Pro_Controller = true;
					if (sc)
						sc.Get_Msg("Joy_YES");
					// continue skips the Moga check and the one-second wait, so the next pass runs
					// at once. With JoyPad now true, that pass falls through to the wait.
					continue;
				}
				else if (!JoyPad && controllers[0].Contains("Sony PLAYSTATION(R)3 Controller"))
				{
					JoyPad = true;
					CurrentController = CONTROLLERS.PS3;
					DDebug.Log("Joypad PS3 Connected");
					Pro_Controller = true;
					if (sc)
						sc.Get_Msg("Joy_YES");
					continue;
				}
				else if (!JoyPad)
				{
					// Any first name matching neither substring becomes the generic kind.
					JoyPad = true;
					CurrentController = CONTROLLERS.ANDROID_GENERIC;
					DDebug.Log("Joypad ANDROID GENERIC Connected");
					if (sc)
						sc.Get_Msg("Joy_YES");
					continue;
				}
			}
			else if (JoyPad)        // No controller connected
			{
				// The Moga kind has no case in this switch; its disconnect is detected by the Moga
				// block below.
				switch (CurrentController)
				{
				case CONTROLLERS.NVIDIA_SHIELD:
					JoyPad = false;
					Pro_Controller = false;
					CurrentController = CONTROLLERS.NONE;
					DDebug.Log("Joypad NVIDIA SHIELD Disconnected");
					if (sc)
						sc.Get_Msg("Joy_NO");
					break;
				case CONTROLLERS.PS3:
					JoyPad = false;
					Pro_Controller = false;
					CurrentController = CONTROLLERS.NONE;
					DDebug.Log("Joypad PS3 Disconnected");
					if (sc)
						sc.Get_Msg("Joy_NO");
					break;
				case CONTROLLERS.ANDROID_GENERIC:
					JoyPad = false;
					Pro_Controller = false;
					CurrentController = CONTROLLERS.NONE;
					DDebug.Log("Generic Joypad Disconnected");
					if (sc)
						sc.Get_Msg("Joy_NO");
					break;
				}
			}

			// Check for MOGA - MOGA can be emulated without making joypad button checks not fail because of no joypad connection.
			if (!JoyPad && Moga_ControllerManager.instance && Moga_ControllerManager.instance.isControllerConnected())
			{
				// Reached only when no name-listed pad holds JoyPad this pass, so name-listed pads
				// take precedence over Moga.
				JoyPad = true;
				CurrentController = CONTROLLERS.MOGA;
				Pro_Controller = Moga_ControllerManager.instance.isControllerMogaPro();
				if (sc)
					sc.Get_Msg("Joy_YES");
			}
			else if (JoyPad && CurrentController == CONTROLLERS.MOGA && !Moga_ControllerManager.instance.isControllerConnected())
			{
				JoyPad = false;
				CurrentController = CONTROLLERS.NONE;
				DDebug.Log("Joypad MOGA Disconnected");
				if (sc)
					sc.Get_Msg("Joy_NO");
			}
			// With a one-second polling interval, a connect or disconnect can be noticed up to a
			// second late.
			yield return new WaitForSeconds(1);
		}
	}

	/// <summary>
	/// Changes CurrentController only when the name contains that substring; any other name leaves
	/// it as it was.
	/// </summary>
	static void SetControllerType(string name)
	{
		if (name.Contains("Sony PLAYSTATION(R)3"))
		{
			CurrentController = CONTROLLERS.PS3;
		}
	}


	#endregion
	#region JoySticks


	/// <summary>
	/// Rescales values outside the dead band to the range 0 to 1 while keeping their sign. Example
	/// with dead 0.5: 0.75 gives (0.75-0.5)/0.5 = 0.5, -0.75 gives -0.5, and any magnitude below
	/// 0.5 gives 0.
	/// </summary>
	public static float DeadZone(float val, float dead)
	{

		float sign = Mathf.Sign(val);
		float signedDead = sign * dead;
		if (Mathf.Abs(val) < dead)
			return 0;
		return Mathf.Clamp01((val - signedDead) * sign) / (sign * (1.0f - dead));
	}

	/// <summary>
	/// Writes into the caller's vector; for NONE and unmatched kinds, coords keeps its previous
	/// value. Only the separate Input branch applies DeadZone 0.5, so other kinds return raw axis
	/// values.
	/// </summary>
	public static void GetLS(ref Vector2 coords)
	{
		switch (CurrentController)
		{
		case CONTROLLERS.MOGA:
			coords.x = Moga_Input.GetAxis("Horizontal");
			coords.y = Moga_Input.GetAxis("Vertical");
			break;
		case CONTROLLERS.NVIDIA_SHIELD:
		case CONTROLLERS.ANDROID_GENERIC:
			coords.x = Input.GetAxis("Horizontal");
			coords.y = Input.GetAxis("Vertical");
			break;
		case CONTROLLERS.PS3:
			coords.x = Input.GetAxis("Horizontal");
			coords.y = Input.GetAxis("Vertical");
			coords.x = DeadZone(coords.x, 0.5f);
			coords.y = DeadZone(coords.y, 0.5f);
			break;
		}
	}

	/// <summary>
	/// Like GetLS but folds in the d-pad. On Moga a held left or right overrides x, and right wins
	/// if both are held because it is checked last; y gets no d-pad override. The shared branch
	/// adds Axis5 and Axis6, which can push a component beyond ±1.
	/// </summary>
	public static void GetLS_Dir(ref Vector2 coords)
	{
		switch (CurrentController)
		{
		case CONTROLLERS.MOGA:
			coords.x = Moga_Input.GetAxis("Horizontal");
			coords.y = Moga_Input.GetAxis("Vertical");
			if (Moga_Input.GetKey(Moga_ControllerManager.instance.p1ButtonDPadLeft))
				coords.x = -1;
			if (Moga_Input.GetKey(Moga_ControllerManager.instance.p1ButtonDPadRight))
				coords.x = 1;
			break;
		case CONTROLLERS.NVIDIA_SHIELD:
		case CONTROLLERS.ANDROID_GENERIC:
			coords.x = Input.GetAxis("Horizontal") + Input.GetAxis("Axis5");
			coords.y = Input.GetAxis("Vertical") + Input.GetAxis("Axis6");
			break;
		case CONTROLLERS.PS3:
			coords.x = Input.GetAxis("Horizontal");
			coords.y = Input.GetAxis("Vertical");
			coords.x = DeadZone(coords.x, 0.5f);
			coords.y = DeadZone(coords.y, 0.5f);
			break;
		}
	}

	/// <summary>
	/// Reads the right stick from Axis4 and Axis5 on Moga, and from Axis3 and Axis4 through Input,
	/// always passing both through DeadZone 0.5.
	/// </summary>
	public static void GetRS(ref Vector2 coords)
	{
		switch (CurrentController)
		{
		case CONTROLLERS.MOGA:
			coords.x = Moga_Input.GetAxis("Axis4");
			coords.y = Moga_Input.GetAxis("Axis5");
			coords.x = DeadZone(coords.x, 0.5f);
			coords.y = DeadZone(coords.y, 0.5f);
			break;
		case CONTROLLERS.PS3:
		case CONTROLLERS.NVIDIA_SHIELD:
		case CONTROLLERS.ANDROID_GENERIC:
			coords.x = Input.GetAxis("Axis3");
			coords.y = Input.GetAxis("Axis4");
			coords.x = DeadZone(coords.x, 0.5f);
			coords.y = DeadZone(coords.y, 0.5f);
			break;
		}
	}
	#endregion
	#region Buttons



	/// <summary>
	/// The || chain stops at the first press found. Pause and the held-state reads are not
	/// included.
	/// </summary>
	public static bool AnyButton_Down()
	{
		if (JoyPad)
		{
			if (A_Down() || B_Down() || X_Down() || Y_Down() || L1_Down() || R1_Down())
				return true;
		}
		return false;
	}

	/// <summary>
	/// Held state via GetKey, true on every frame the button is down. Unlike the *_Down methods it
	/// has no JoyPad guard.
	/// </summary>
	public static bool A()
	{
		switch (CurrentController)
		{
		case CONTROLLERS.MOGA:
			return Moga_Input.GetKey(Moga_ControllerManager.instance.p1ButtonA);
		case CONTROLLERS.NVIDIA_SHIELD:
		case CONTROLLERS.ANDROID_GENERIC:
			return Input.GetKey("joystick button 0");
		case CONTROLLERS.PS3:
			return Input.GetKey("joystick button 14");
		}
		return false;
	}

	/// <summary>
	/// Same mapping as A but fires only on the press frame.
	/// </summary>
	public static bool A_Down()
	{
		switch (CurrentController)
		{
		case CONTROLLERS.MOGA:
			return Moga_Input.GetKeyDown(Moga_ControllerManager.instance.p1ButtonA);
		case CONTROLLERS.NVIDIA_SHIELD:
		case CONTROLLERS.ANDROID_GENERIC:
			return Input.GetKeyDown("joystick button 0");
		case CONTROLLERS.PS3:
			return Input.GetKeyDown("joystick button 14");
		}
		return false;
	}

	public static bool R1()
	{
		switch (CurrentController)
		{
		case CONTROLLERS.MOGA:
			return Moga_Input.GetKey(Moga_ControllerManager.instance.p1ButtonR1);
		case CONTROLLERS.NVIDIA_SHIELD:
		case CONTROLLERS.ANDROID_GENERIC:
			return Input.GetKey("joystick button 5");
		case CONTROLLERS.PS3:
			return Input.GetKey("joystick button 11");
		}
		return false;
	}

	#region Buttons Down Events
	/// <summary>
	/// Fires on the press frame of the mapped X button for each kind; the *_Down methods below
	/// follow the same JoyPad-guarded pattern.
	/// </summary>
	public static bool X_Down()
	{
		if (JoyPad)
		{
			switch (CurrentController)
			{
			case CONTROLLERS.MOGA:
				return Moga_Input.GetKeyDown(Moga_ControllerManager.instance.p1ButtonX);
			case CONTROLLERS.NVIDIA_SHIELD:
			case CONTROLLERS.ANDROID_GENERIC:
				return Input.GetKeyDown("joystick button 2");
			case CONTROLLERS.PS3:
				return Input.GetKeyDown("joystick button 3");
			}
		}
		return false;
	}

	public static bool B_Down()
	{
		if (JoyPad)
		{
			switch (CurrentController)
			{
			case CONTROLLERS.MOGA:
				return Moga_Input.GetKeyDown(Moga_ControllerManager.instance.p1ButtonB);
			case CONTROLLERS.NVIDIA_SHIELD:
			case CONTROLLERS.ANDROID_GENERIC:
				return Input.GetKeyDown("joystick button 1");
			case CONTROLLERS.PS3:
				return Input.GetKeyDown("joystick button 13");
			}
		}
		return false;
	}

	public static bool L1_Down()
	{
		if (JoyPad)
		{
			switch (CurrentController)
			{
			case CONTROLLERS.MOGA:
				return Moga_Input.GetKeyDown(Moga_ControllerManager.instance.p1ButtonL1);
			case CONTROLLERS.NVIDIA_SHIELD:
			case CONTROLLERS.ANDROID_GENERIC:
				return Input.GetKeyDown("joystick button 4");
			case CONTROLLERS.PS3:
				return Input.GetKeyDown("joystick button 10");
			}
		}
		return false;
	}

	public static bool Y_Down()
	{
		if (JoyPad)
		{
			switch (CurrentController)
			{
			case CONTROLLERS.MOGA:
				return Moga_Input.GetKeyDown(Moga_ControllerManager.instance.p1ButtonY);
			case CONTROLLERS.NVIDIA_SHIELD:
			case CONTROLLERS.ANDROID_GENERIC:
				return Input.GetKeyDown("joystick button 3");
			case CONTROLLERS.PS3:
				return Input.GetKeyDown("joystick button 12");
			}
		}
		return false;
	}


	#endregion

	/// <summary>
	/// Fires on the press frame of Start on Moga, button 10 in the shared branch and button 3 in
	/// the other Input branch.
	/// </summary>
	public static bool Pause()
	{
		if (JoyPad)
		{
			switch (CurrentController)
			{
			case CONTROLLERS.MOGA:
				return Moga_Input.GetKeyDown(Moga_ControllerManager.instance.p1ButtonStart);
			case CONTROLLERS.NVIDIA_SHIELD:
			case CONTROLLERS.ANDROID_GENERIC:
				return Input.GetKeyDown("joystick button 10");
			case CONTROLLERS.PS3:
				return Input.GetKeyDown("joystick button 3");
			}
		}
		return false;
	}
	#endregion

	#endregion
}
