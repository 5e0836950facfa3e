/*
 * Drives the confirmation dialog as a two-state machine. INIT looks up the GUI and sprites,
 * creates the audio player and moves straight to SHOW, and SHOW polls input on every update. Yes
 * sends Yes_MSG to the owner recorded by Confirm_SC, and No sends "NO". Either answer hides and
 * fades out the dialog, drops its focus and plays a sound.
 */
using UnityEngine;
using Drakkar;

public class Confirm_SM : StateMachine {
	
	public enum STATES {
				INIT=0, SHOW, NUM_STATES
	};

	public STATES InitialState = 0;
	
	private Confirm_SC cc;
	
	void Awake () {
		camera.enabled = true;
		// Depth 90 draws this camera after cameras with a lower depth, so the dialog is rendered
		// over them.
		GetComponent<Camera>().depth = 90;
		Confirm_SC.confirmGUI = GetComponent<DrakkarGUI>();
		Init_StateMachine((byte)STATES.NUM_STATES, (byte)InitialState);
	}	

	protected override void Setup_States () 
	{
		Edit_State((byte)STATES.INIT);
		Set_State_Event(SM_STATE_EVENT.STATE_ENTER, new Caller(Init_StateEnter));
		
		Edit_State((byte)STATES.SHOW);
		Set_State_Event(SM_STATE_EVENT.STATE_ENTER, new Caller(Show_StateEnter));
		Set_State_Event(SM_STATE_EVENT.STATE_UPDATE, new Caller(Show_StateUpdate));
	}
	
	void Init_StateEnter()
	{
		cc = sc as Confirm_SC;
		Confirm_SC.confirmGUI = cc.GetComponent<DrakkarGUI>();
		Confirm_SC.s_Text = Confirm_SC.confirmGUI.GetSprite("Dialog");
		Confirm_SC.s_Yes = Confirm_SC.confirmGUI.GetSprite("Yes");
		Confirm_SC.s_No = Confirm_SC.confirmGUI.GetSprite("No");
		Change_State((byte)STATES.SHOW);
		// Button sprite states are set only here, from the alert value that is current when INIT
		// runs.
		Confirm_SC.s_Yes.SetState(Confirm_SC.alert);
		Confirm_SC.s_No.SetState(Confirm_SC.alert);
		cc.Audio = new AudioManager(cc.gameObject, 1);
	}
	
	void Show_StateEnter()
	{
		camera.enabled = true;
	}
	
	void Show_StateUpdate()
	{
		DrakkarInput.DriveGUI(Confirm_SC.confirmGUI);
		
		// When alert is above zero, Back also counts as Yes, so an alert can be closed without a
		// No choice.
		if( DrakkarInput.Button(Confirm_SC.s_Yes, 1 + Confirm_SC.alert, Confirm_SC.alert) ||
			(Confirm_SC.alert > 0 && DrakkarInput.GetBack()) )
		{
			Confirm_SC.parent.Get_Msg(Confirm_SC.Yes_MSG, sc);
			Confirm_SC.visible = false;
			Confirm_SC.confirmGUI.FadeOut(0.2f, true);
			Confirm_SC.confirmGUI.Focus = false;
			cc.Audio.PlaySound(cc.Button, 0);
			// The volume is scaled by the saved SFX option right after the sound starts on channel
			// 0.
			cc.Audio.SetVolume(0, cc.Button.Volume*Player.SaveGame.Options.Sfx);
		}
		
		// Only a plain confirm (alert 0) offers No, and here Back answers No.
		if(Confirm_SC.alert == 0)
		{
			if(DrakkarInput.Button(Confirm_SC.s_No, Confirm_SC.alert+1, Confirm_SC.alert) || DrakkarInput.GetBack())
			{
				Confirm_SC.parent.Get_Msg("NO", sc);
				Confirm_SC.visible = false;
				Confirm_SC.confirmGUI.FadeOut(0.2f, true);
				Confirm_SC.confirmGUI.Focus = false;
				cc.Audio.PlaySound(cc.Back, 0);
				cc.Audio.SetVolume(0, cc.Back.Volume*Player.SaveGame.Options.Sfx);
			}
		}
	}
}
