// Stand-in for the MOGA controller plugin: there is no Moga_ControllerManager.instance unless the
// host adds one, and no controller is connected unless the host says so; a connected controller's
// buttons and sticks are read from the engine's Input, as the plugin maps them to key codes.
using UnityEngine;

public class Moga_ControllerManager : MonoBehaviour
{
	public static Moga_ControllerManager instance;

	public bool connected;
	public bool mogaPro;

	public KeyCode p1ButtonA = KeyCode.JoystickButton0;
	public KeyCode p1ButtonB = KeyCode.JoystickButton1;
	public KeyCode p1ButtonX = KeyCode.JoystickButton2;
	public KeyCode p1ButtonY = KeyCode.JoystickButton3;
	public KeyCode p1ButtonL1 = KeyCode.JoystickButton4;
	public KeyCode p1ButtonR1 = KeyCode.JoystickButton5;
	public KeyCode p1ButtonSelect = KeyCode.JoystickButton6;
	public KeyCode p1ButtonStart = KeyCode.JoystickButton7;
	public KeyCode p1ButtonDPadUp = KeyCode.JoystickButton12;
	public KeyCode p1ButtonDPadDown = KeyCode.JoystickButton13;
	public KeyCode p1ButtonDPadLeft = KeyCode.JoystickButton14;
	public KeyCode p1ButtonDPadRight = KeyCode.JoystickButton15;

	void Awake() { instance = this; }

	public bool isControllerConnected() { return connected; }
	public bool isControllerMogaPro() { return mogaPro; }
}

public class Moga_Input : MonoBehaviour
{
	static bool Connected { get { return Moga_ControllerManager.instance && Moga_ControllerManager.instance.isControllerConnected(); } }

	public static float GetAxis(string name) { return Connected ? Input.GetAxis(name) : 0f; }
	public static bool GetKey(KeyCode key) { return Connected && Input.GetKey(key); }
	public static bool GetKeyDown(KeyCode key) { return Connected && Input.GetKeyDown(key); }
	public static bool GetKeyUp(KeyCode key) { return Connected && Input.GetKeyUp(key); }
}
