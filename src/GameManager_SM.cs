/*
 * The race flow sits on GameManager_SC, reached through sc, and on the HUD and Pause GUIs from
 * D_DrakkarGUI. Init_StateEnter runs inside Awake, so both GUIs must already exist when the game
 * manager is made; BuildRace makes them first. States advance by polling: INIT waits for every
 * car's WheelSet, COUNTDOWN for the start sequence, RUN for the followed car to finish. Pausing
 * goes through DrakkarTime and the static sound delegates set in INIT. Messages such as "pause" or
 * the tutorial requests arrive in any state and each case checks the state itself. LeaveRace is
 * static so the results screen can use it too.
 */
using System.Collections.Generic;
using UnityEngine;
using Drakkar;

/// <summary>
/// The race's state machine: INIT binds the HUD and waits for the cars (and, in multiplayer, for the
/// other side), COUNTDOWN plays the start, RUN runs the race and its tutorials, PAUSE holds the pause
/// menu, END counts the race and shows the results.
/// </summary>
public class GameManager_SM : StateMachine
{
	public enum STATES
	{
		INIT = 0, COUNTDOWN, RUN, PAUSE, END, NUM_STATES
	};

	/// <summary>
	/// Set when END is entered and read by Resume_SM to choose the banana count and show the record
	/// sprite.
	/// </summary>
	internal static bool TimeRecord;

	private GameManager_SC gm;
	private DrakkarGUI hud;
	private DrakkarGUI pauseGUI;
	private DrakkarSprite s_PauseResume;
	/// <summary>
	/// Sum of the followed car's speed times frame time during RUN: two seconds at 50 then two at
	/// 100 gives 300, and 300 / 4 s of RaceTime gives an average of 75.
	/// </summary>
	private float speedSum;

	void Awake()
	{
		Init_StateMachine((byte)STATES.NUM_STATES, (byte)STATES.INIT);
	}

	protected override void Setup_States()
	{
		// Every state shares the one message caller; the enter, update and exit callers set below
		// do not overwrite it.
		for (byte s = 0; s < (byte)STATES.NUM_STATES; s++)
		{
			Edit_State(s);
			Set_State_Event(SM_STATE_EVENT.STATE_MSG, new Caller(Any_StateMsg));
		}
		Edit_State((byte)STATES.INIT);
		Set_State_Event(SM_STATE_EVENT.STATE_ENTER, new Caller(Init_StateEnter));
		Set_State_Event(SM_STATE_EVENT.STATE_UPDATE, new Caller(Init_StateUpdate));

		Edit_State((byte)STATES.COUNTDOWN);
		Set_State_Event(SM_STATE_EVENT.STATE_ENTER, new Caller(Countdown_StateEnter));
		Set_State_Event(SM_STATE_EVENT.STATE_UPDATE, new Caller(Countdown_StateUpdate));

		Edit_State((byte)STATES.RUN);
		Set_State_Event(SM_STATE_EVENT.STATE_ENTER, new Caller(Run_StateEnter));
		Set_State_Event(SM_STATE_EVENT.STATE_UPDATE, new Caller(Run_StateUpdate));

		Edit_State((byte)STATES.PAUSE);
		Set_State_Event(SM_STATE_EVENT.STATE_ENTER, new Caller(Pause_StateEnter));
		Set_State_Event(SM_STATE_EVENT.STATE_UPDATE, new Caller(Pause_StateUpdate));
		Set_State_Event(SM_STATE_EVENT.STATE_EXIT, new Caller(Pause_StateExit));

		Edit_State((byte)STATES.END);
		Set_State_Event(SM_STATE_EVENT.STATE_ENTER, new Caller(End_StateEnter));
		Set_State_Event(SM_STATE_EVENT.STATE_UPDATE, new Caller(End_StateUpdate));
	}

	void Init_StateEnter()
	{
		gm = sc as GameManager_SC;
		hud = D_DrakkarGUI.MainGUI;
		pauseGUI = D_DrakkarGUI.Table["Pause"];
		s_PauseResume = pauseGUI.GetSprite("PauseResume");
		gm.s_Missile = hud.GetSprite("Missile");
		gm.s_Shock = hud.GetSprite("Shock");
		gm.s_Shield = hud.GetSprite("Shield");
		gm.s_Ammo = hud.GetSprite("Ammo");
		gm.s_XButton = hud.GetSprite("XButton");
		gm.s_YButton = hud.GetSprite("YButton");
		gm.s_2P_Arrow = hud.GetSprite("2P_Arrow");
		gm.s_Camera = hud.GetSprite("Camera");
		gm.s_Highlighter = hud.GetSprite("Highlighter");
		gm.s_Taunt = hud.GetSprite("Taunt");
		gm.s_AButton = hud.GetSprite("AButton");
		gm.s_PistaSX = hud.GetSprite("PistaSX");
		gm.s_PistaDX = hud.GetSprite("PistaDX");
		gm.s_PistaFill = hud.GetSprite("PistaFill");
		gm.s_PistaPosition = hud.GetSprite("PistaPosition");
		gm.s_Speed = hud.GetSprite("Speed");
		gm.s_Time = hud.GetSprite("Time");
		gm.s_GetReady = hud.GetSprite("GetReady");
		gm.s_Go = hud.GetSprite("Go");
		gm.s_Pause = hud.GetSprite("Pause");
		gm.s_TutTitle = hud.GetSprite("TutTitle");
		gm.s_TutText = hud.GetSprite("TutText");
		gm.s_TutTouch = hud.GetSprite("TutTouch");
		gm.s_Signal = hud.GetSprite("Signal");
		gm.s_PauseQuit = pauseGUI.GetSprite("PauseQuit");
		gm.s_PauseRetry = pauseGUI.GetSprite("PauseRetry");
		gm.s_PauseOptions = pauseGUI.GetSprite("PauseOptions");
		gm.s_PauseAchievements = pauseGUI.GetSprite("PauseAchievements");
		// These stay hidden until the countdown, tutorials, bonuses or joypad messages switch them
		// on.
		foreach (string n in new string[] { "GetReady", "Go", "Hit", "Highlighter", "TutTitle", "TutText", "TutTouch", "Ammo", "XButton", "YButton", "AButton", "Taunt" })
			hud.GetSprite(n).SetEnable(false);
		gm.s_2P_Arrow.SetEnable(Player.Multiplayer);
		gm.s_Signal.SetEnable(Player.Multiplayer);
		gm._guiAnimation = hud.animation;
		gm.ActiveMissiles = new List<Missile>();
		gm.NView = GetComponent<NetworkView>();
		// Each delegate reads Car_SC.Cars when it is called and skips destroyed cars.
		GameManager_SC.LowEngine = delegate() { foreach (Car_SC c in Car_SC.Cars) { if (c) c.MSG_LowerEngine(); } };
		GameManager_SC.PauseSounds = delegate() { foreach (Car_SC c in Car_SC.Cars) { if (c) c.MSG_PauseSound(); } };
		GameManager_SC.ResumeSounds = delegate() { foreach (Car_SC c in Car_SC.Cars) { if (c) c.MSG_ResumeSound(); } };
		GameManager_SC.VolumeSounds = delegate() { foreach (Car_SC c in Car_SC.Cars) { if (c) c.MSG_VolumeSound(); } };
		// Static race results outlive a scene, so they are cleared here for a new race or a retry.
		Car_SC.TheresAWinner = false;
		Car_SC.Winner = -1;
		Player.OtherCarFinished = false;
		Resume_SC.visible = false;
		DrakkarTime.SetPause(false);
	}

	void Init_StateUpdate()
	{
		foreach (Car_SC c in Car_SC.Cars)
		{
			// Any car without its WheelSet keeps INIT as it is, and the check repeats next frame.
			if (!c || !c.WheelSet) return;
		}
		// Multiplayer: tell the other side once a second until it says it is ready too.
		if (Player.Multiplayer && !gm.RemotePlayerReady)
		{
			gm.ProcessGPGMessages();
			gm.remoteNotificationCounter += Time.deltaTime;
			if (gm.remoteNotificationCounter >= GameManager_SC.READY_FOR_RACE_NOTIFICATION_RATE)
			{
				gm.remoteNotificationCounter = 0f;
				gm.MP_ReadyForRace();
			}
			return;
		}
		// Once the other side is ready, one more ready notice goes out as the countdown starts.
		if (Player.Multiplayer) gm.MP_ReadyForRace();
		Change_State((byte)STATES.COUNTDOWN);
	}

	void Countdown_StateEnter()
	{
		gm.s_GetReady.SetEnable(true);
		// Without Partenza, the countdown ends on the first update.
		if (RoadBuilder.instance.Partenza) RoadBuilder.instance.Partenza.Play();
	}

	void Countdown_StateUpdate()
	{
		if (RoadBuilder.instance.Partenza && RoadBuilder.instance.Partenza.playing) return;
		gm.s_GetReady.SetEnable(false);
		gm.s_Go.SetEnable(true);
		foreach (Car_SC c in Car_SC.Cars)
		{
			// Cars may only run from this point on.
			if (c) c.canRun = true;
		}
		Change_State((byte)STATES.RUN);
	}

	void Run_StateEnter()
	{
		// The racing tutorial appears once, in single player only, pointing at the L sprite;
		// ShowTutorial marks it as seen.
		if (!Player.Multiplayer && !Player.Tutorials[(int)TUTORIALS.RACING]) ShowTutorial(TUTORIALS.RACING, hud.GetSprite("L"));
	}

	void Run_StateUpdate()
	{
		// A tutorial holds the HUD's buttons, even on the touch that dismisses it.
		bool held = DrakkarTime.Pause;
		// held was read before dismissal, so the frame that dismisses a tutorial still skips the
		// camera switch and taunt.
		if (gm.showingTutorial)
		{
			gm.DismissTutorial();
			if (!gm.showingTutorial) SetTutorial(false);
		}
		Car_SC car = Car_SC.Cars[Camera_SC.instance.FollowingPlayerNumber];
		gm.RaceTime += Time.deltaTime;
		speedSum += car.WheelSet.Velocity * GameManager_SC.SPEED_UNIT * Time.deltaTime;
		// The Go banner is hidden once the race passes one second.
		if (gm.RaceTime > 1f) gm.s_Go.SetEnable(false);
		gm.SortCars();
		gm.SortMissiles();
		gm.UpdateCarGUI();
		gm.HandlePause();
		if (!held)
		{
			gm.HandleCameraSwitch();
			gm.HandleMultiplayerTaunt();
		}
		gm.MultiplayerClientUpdate();
		gm.ProcessGPGMessages();
		// Only the followed car's finish ends the race on this side.
		if (car.finished) Change_State((byte)STATES.END);
	}

	void ShowTutorial(TUTORIALS t, DrakkarSprite target)
	{
		// A request outside RUN or during another tutorial is dropped without marking the tutorial
		// as seen, so it can show later.
		if ((STATES)current_state != STATES.RUN || gm.showingTutorial) return;
		Player.Tutorials[(int)t] = true;
		gm.showingTutorial = true;
		gm.tutorialTime = 0f;
		DrakkarTime.SetPause(true);
		GameManager_SC.PauseSounds();
		gm._guiAnimation["RaceTut"].speed = 1f;
		gm._guiAnimation.Play("RaceTut");
		// The text key is the enum name in angle brackets: TUTORIALS.WARNING looks up "<WARNING>".
		gm.s_TutText.SetText(DrakkarText.Tables["Messages"][0]["<" + t + ">"]);
		SetTutorial(true);
		// A null target hides the highlighter, which otherwise moves onto the target sprite.
		gm.s_Highlighter.SetEnable(target != null);
		if (target != null) gm.s_Highlighter.SetPosition(target);
	}

	void SetTutorial(bool b)
	{
		gm.s_TutTitle.SetEnable(b);
		gm.s_TutText.SetEnable(b);
		gm.s_TutTouch.SetEnable(b);
	}

	void Pause_StateEnter()
	{
		DrakkarTime.SetPause(true);
		GameManager_SC.PauseSounds();
		// gm.unpause is set when the other side resumes; the update then resumes and the exit
		// skips sending MP_Unpause back.
		gm.unpause = false;
		gm.MP_Pause();
		pauseGUI.Show();
		pauseGUI.Focus = true;
	}

	void Pause_StateUpdate()
	{
		// The other side may resume (MPUnpause), quit or retry.
		gm.ProcessGPGMessages();
		// Options and achievements opened from here take the focus until they close.
		if (!pauseGUI.Focus) return;
		DrakkarInput.DriveGUI(pauseGUI);
		// Resume comes from the Resume sprite, back, the joypad pause or the other side.
		if (DrakkarInput.Button(s_PauseResume) || DrakkarInput.GetBack() || DrakkarJoypad.Pause() || gm.unpause)
		{
			gm.PlayClick();
			Change_State((byte)STATES.RUN);
		}
		else if (DrakkarInput.Button(gm.s_PauseQuit))
		{
			gm.PlayClick();
			LeaveRace(false);
		}
		else if (DrakkarInput.Button(gm.s_PauseRetry))
		{
			gm.PlayClick();
			LeaveRace(true);
		}
		else if (DrakkarInput.Button(gm.s_PauseOptions))
		{
			gm.PlayClick();
			// With focus off, this update returns early until CloseOptions or CloseAchievements
			// restores it in Any_StateMsg.
			pauseGUI.Focus = false;
			Options_SC.Show(gm);
		}
		else if (DrakkarInput.Button(gm.s_PauseAchievements))
		{
			gm.PlayClick();
			pauseGUI.Focus = false;
			AchieView.Show(gm);
		}
	}

	void Pause_StateExit()
	{
		pauseGUI.Hide();
		DrakkarTime.SetPause(false);
		GameManager_SC.ResumeSounds();
		// MP_Unpause is only sent when this side chose to resume.
		if (!gm.unpause) gm.MP_Unpause();
	}

	void End_StateEnter()
	{
		Car_SC car = Car_SC.Cars[Camera_SC.instance.FollowingPlayerNumber];
		float best = Player.TrackTime[Player.SaveGame.CurrentLevel];
		// A record beats an earlier time; a perfect race is a win with no hit, obstacle or respawn.
		TimeRecord = best < 1000000f && gm.RaceTime < best;
		Player.SaveGame.TotalRaces++;
		if (TimeRecord) Player.SaveGame.TotalTimeRecords++;
		// A perfect race needs first place, no obstacle hit, no missile hit and no stall.
		if (car.RacePosition == 0 && car.obstaclesHit == 0 && !car.hitByMissile && car.stalls == 0) Player.SaveGame.TotalPerfect++;
		if (Player.Multiplayer)
		{
			gm.MP_Finished();
			Player.SaveGame.MultiplayerRaces++;
			// A multiplayer win counts when the other car had not finished before this one.
			if (!Player.OtherCarFinished)
			{
				Player.SaveGame.MultiplayerVictories++;
				Achievements.CheckMultiplayerWin();
			}
		}
		// RaceTime has grown through RUN, so it is above zero by the time of this division.
		Resume_SC.instance.avgSpeed = speedSum / gm.RaceTime;
		Resume_SC.Show(gm);
	}

	// The other side still races: the cars this side owns are still sent, its news still read.
	void End_StateUpdate()
	{
		gm.MultiplayerClientUpdate();
		gm.ProcessGPGMessages();
	}

	void Any_StateMsg()
	{
		switch (msg)
		{
		case "pause":
			// A pause request only counts while racing with no tutorial shown.
			if ((STATES)current_state == STATES.RUN && !gm.showingTutorial) Change_State((byte)STATES.PAUSE);
			break;
		case "tutBonus":
			// The button of the bonus the followed car holds.
			ROAD_BONUS b = Car_SC.Cars[Camera_SC.instance.FollowingPlayerNumber].currentBonus;
			// WAVE points at Shock, SHIELD at Shield, and any other bonus at Missile.
			ShowTutorial(TUTORIALS.BONUSES, b == ROAD_BONUS.WAVE ? gm.s_Shock : b == ROAD_BONUS.SHIELD ? gm.s_Shield : gm.s_Missile);
			break;
		case "tutWarning":
			ShowTutorial(TUTORIALS.WARNING, null);
			break;
		case "disconnected":
			// The alert is given "closeDisconnected", which the next case turns into quitting the
			// race.
			Confirm_SC.ShowAlert(DrakkarText.Tables["Messages"][0]["<disconnected>"], gm, "closeDisconnected");
			break;
		case "closeDisconnected":
			LeaveRace(false);
			break;
		case "Joy_YES":
		case "Joy_NO":
			gm.s_YButton.SetEnable(msg == "Joy_YES");
			// The A button only appears in multiplayer.
			gm.s_AButton.SetEnable(msg == "Joy_YES" && Player.Multiplayer);
			break;
		case "CloseOptions":
		case "CloseAchievements":
			pauseGUI.Focus = true;
			break;
		}
	}

	/// <summary>
	/// Quit (to the level select) or retry the track, from the pause menu or the results.
	/// </summary>
	internal static void LeaveRace(bool retry)
	{
		// Static, and reads GameManager_SC.instance, so the pause menu and the results both use
		// it.
		GameManager_SC gm = GameManager_SC.instance;
		DrakkarTime.SetPause(false);
		gm.CleanUp();
		// Records whether the next load is a retry of the same track.
		Player.LoadLevelFromPlayer = retry;
		if (retry)
		{
			// The other side is told to load the same map index before this side reloads it.
			gm.MP_LoadMap(Player.SaveGame.CurrentLevel);
			LoadingManager.Show(ResourcesList.GetMapNameFromTrack(Player.SaveGame.CurrentLevel));
		}
		else
		{
			// Quitting saves, tells the other side, disconnects and asks the main menu for the
			// level select.
			Player.Save();
			gm.MP_GoToMenu();
			gm.Disconnect();
			Player.Connected = false;
			Player.SendToLevelSelect = true;
			LoadingManager.Show(GameManager_SC.MainMenuLevel);
		}
	}
}
