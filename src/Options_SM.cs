using UnityEngine;
using Drakkar;

/// <summary>
/// The options screen: INIT binds the sprites (again each time the screen is shown), SHOW toggles
/// and saves the options, asks before resetting the game or the tutorials, and Back hides the
/// screen and sends "CloseOptions" to its owner.
/// </summary>
public class Options_SM : StateMachine
{
	public enum STATES
	{
		INIT = 0, SHOW, NUM_STATES
	};

	private Options_SC oc;

	void Awake()
	{
		Init_StateMachine((byte)STATES.NUM_STATES, (byte)STATES.INIT);
	}

	protected override void Setup_States()
	{
		Edit_State((byte)STATES.INIT);
		Set_State_Event(SM_STATE_EVENT.STATE_ENTER, new Caller(Init_StateEnter));

		Edit_State((byte)STATES.SHOW);
		Set_State_Event(SM_STATE_EVENT.STATE_UPDATE, new Caller(Show_StateUpdate));
		Set_State_Event(SM_STATE_EVENT.STATE_MSG, new Caller(Show_StateMsg));
	}

	void Init_StateEnter()
	{
		oc = sc as Options_SC;
		DrakkarGUI g = Options_SC.optionsGUI;
		oc.s_Tilt = g.GetSprite("Tilt");
		oc.s_Music = g.GetSprite("Music");
		oc.s_Sfx = g.GetSprite("Sfx");
		oc.s_ResetGame = g.GetSprite("ResetGame");
		oc.s_ResetTutorials = g.GetSprite("ResetTutorials");
		oc.s_Quality = g.GetSprite("Quality");
		if (oc.Audio == null) oc.Audio = new AudioManager(gameObject, 1);
		Change_State((byte)STATES.SHOW);
	}

	void Show_StateUpdate()
	{
		// The confirm dialog takes the focus until it answers.
		if (!Options_SC.optionsGUI.Focus) return;
		DrakkarInput.DriveGUI(Options_SC.optionsGUI);
		GlobalSettings o = Player.SaveGame.Options;
		o.TiltToSteer = DrakkarInput.ToggleButton(oc.s_Tilt, o.TiltToSteer, 1, 0);
		o.Music = DrakkarInput.ToggleButton(oc.s_Music, o.Music > 0f, 1, 0) ? 1f : 0f;
		o.Sfx = DrakkarInput.ToggleButton(oc.s_Sfx, o.Sfx > 0f, 1, 0) ? 1f : 0f;
		o.HighQuality = DrakkarInput.ToggleButton(oc.s_Quality, o.HighQuality, 1, 0);
		if (!o.Equals(Player.SaveGame.Options))
		{
			oc.PlayClick();
			Player.SaveGame.Options = o;
			Player.Save();
			if (GameManager_SC.instance) GameManager_SC.VolumeSounds();
		}
		if (DrakkarInput.Button(oc.s_ResetGame)) Ask("<reset_game>", "resetGame");
		else if (DrakkarInput.Button(oc.s_ResetTutorials)) Ask("<reset_tutorials>", "resetTutorials");
		else if (DrakkarInput.Button(oc.s_Back) || DrakkarInput.GetBack() || DrakkarJoypad.GetBack())
		{
			oc.PlayClick();
			Options_SC.visible = false;
			Options_SC.optionsGUI.Hide();
			Options_SC.parent.Get_Msg("CloseOptions", oc);
		}
	}

	void Ask(string text, string yesMsg)
	{
		oc.PlayClick();
		Options_SC.optionsGUI.Focus = false;
		Confirm_SC.Show(DrakkarText.Tables["Messages"][0][text], oc, yesMsg);
	}

	void Show_StateMsg()
	{
		if (msg == "resetGame")
		{
			// A cleared save: Init loads it again from nothing; a race in progress keeps its track.
			int level = Player.SaveGame.CurrentLevel;
			PlayerPrefs.DeleteAll();
			Player.TrackPosition = null;
			Player.Init();
			Player.SaveGame.CurrentLevel = level;
			Player.Save();
			if (GameManager_SC.instance) GameManager_SC.VolumeSounds();
		}
		else if (msg == "resetTutorials")
		{
			Player.Tutorials = new Drakkar.BitArray(Player.Tutorials.Lenght);
			Player.SaveTutorials();
		}
		Options_SC.optionsGUI.Focus = true;
	}
}
