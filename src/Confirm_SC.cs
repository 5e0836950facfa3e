/*
 * Keeps the confirmation dialog's state in static fields, so any controller can open it with Show
 * or ShowAlert without a reference to the dialog object. Confirm_SM reads these fields every
 * update to send the answer back to the recorded owner. OnEnable must run first to fill confirmGUI
 * and the sprites.
 */
using UnityEngine;
using Drakkar;

public class Confirm_SC : State_Controller {
	
	public SoundFX Button;
	public SoundFX Back;
	
	internal static DrakkarSprite s_Yes;
	internal static DrakkarSprite s_No;
	internal static DrakkarSprite s_Text = null;
	
	internal static DrakkarGUI confirmGUI;
	internal static State_Controller parent;
	internal static string Yes_MSG;
	internal static int 	alert;
	internal static bool 	visible = false;
	
	internal AudioManager Audio;
	
	public static void Show(string text, State_Controller owner, string YesMSG)
	{
		Yes_MSG = YesMSG;
		parent = owner;
		alert = 0;
		visible = true;
		confirmGUI.Show();
		confirmGUI.Focus = true;
		s_Text.SetText(text);
	}
	
	public static void ShowAlert(string text, State_Controller owner, string YesMSG)
	{
		Yes_MSG = YesMSG;
		parent = owner;
		// A nonzero alert makes Confirm_SM accept Back as Yes and ignore the No button.
		alert = 2;
		visible = true;
		confirmGUI.Show();
		confirmGUI.Focus = true;
		s_Text.SetText(text);
		confirmGUI.currentSelected = 13;
	}
		
	void OnEnable()
	{
		confirmGUI = GetComponent<DrakkarGUI>();
		s_Text = confirmGUI.GetSprite("Dialog");
		s_Yes = confirmGUI.GetSprite("Yes");
		s_No = confirmGUI.GetSprite("No");
		Reset();
	}
}
