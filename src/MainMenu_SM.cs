using UnityEngine;
using Drakkar;

/// <summary>
/// State machine of the main menu: INIT loads the save game, then the menu, the level select, the
/// garage with its stats screen, the boss intro, a match's wait for the other player, and a
/// multiplayer client's wait for the server.
/// </summary>
public class MainMenu_SM : StateMachine
{
	public enum STATES
	{
		INIT = 0, MENU, LEVELS, GARAGE, STATS, BOSS, WAIT, MATCH, NUM_STATES
	};

	public STATES InitialState = 0;

	private MainMenu_SC mm;
	private DrakkarGUI menuGUI, levelGUI;
	private DrakkarSprite s_Play, s_Multiplayer, s_Options, s_Achievements, s_LevelsBack;
	private Scroll2DViewport viewport;
	private bool tapping;
	private int padSlot, padTrack;

	void Awake()
	{
		Init_StateMachine((byte)STATES.NUM_STATES, (byte)InitialState);
	}

	protected override void Setup_States()
	{
		Edit_State((byte)STATES.INIT);
		Set_State_Event(SM_STATE_EVENT.STATE_ENTER, new Caller(Init_StateEnter));
		Set_State_Event(SM_STATE_EVENT.STATE_UPDATE, new Caller(Init_StateUpdate));

		Edit_State((byte)STATES.MENU);
		Set_State_Event(SM_STATE_EVENT.STATE_ENTER, new Caller(Menu_StateEnter));
		Set_State_Event(SM_STATE_EVENT.STATE_UPDATE, new Caller(Menu_StateUpdate));
		Set_State_Event(SM_STATE_EVENT.STATE_MSG, new Caller(Menu_StateMsg));

		Edit_State((byte)STATES.LEVELS);
		Set_State_Event(SM_STATE_EVENT.STATE_ENTER, new Caller(Levels_StateEnter));
		Set_State_Event(SM_STATE_EVENT.STATE_UPDATE, new Caller(Levels_StateUpdate));
		Set_State_Event(SM_STATE_EVENT.STATE_MSG, new Caller(Levels_StateMsg));

		Edit_State((byte)STATES.GARAGE);
		Set_State_Event(SM_STATE_EVENT.STATE_ENTER, new Caller(Garage_StateEnter));
		Set_State_Event(SM_STATE_EVENT.STATE_UPDATE, new Caller(Messages_StateUpdate));
		Set_State_Event(SM_STATE_EVENT.STATE_MSG, new Caller(Garage_StateMsg));

		Edit_State((byte)STATES.STATS);
		Set_State_Event(SM_STATE_EVENT.STATE_ENTER, new Caller(Stats_StateEnter));
		Set_State_Event(SM_STATE_EVENT.STATE_MSG, new Caller(Stats_StateMsg));

		Edit_State((byte)STATES.BOSS);
		Set_State_Event(SM_STATE_EVENT.STATE_ENTER, new Caller(Boss_StateEnter));

		Edit_State((byte)STATES.WAIT);
		Set_State_Event(SM_STATE_EVENT.STATE_UPDATE, new Caller(Messages_StateUpdate));
		Set_State_Event(SM_STATE_EVENT.STATE_MSG, new Caller(Match_StateMsg));

		Edit_State((byte)STATES.MATCH);
		Set_State_Event(SM_STATE_EVENT.STATE_UPDATE, new Caller(Match_StateUpdate));
		Set_State_Event(SM_STATE_EVENT.STATE_MSG, new Caller(Match_StateMsg));
	}

	void Init_StateEnter()
	{
		mm = sc as MainMenu_SC;
		MainMenu_SC.instance = mm;
		mm.audioM = new AudioManager(gameObject, 3);
		mm.PopulateOpCodes();
		ResourcesList.Load();
		Player.Init();
		DrakkarJoypad.StartCheckingForController(mm, mm);
		mm.NView = GetComponent<NetworkView>();
		mm.GPGAuthenticate();
		if (Player.Multiplayer) EndMatch();

		menuGUI = mm.MainMenuGroup.GetComponent<DrakkarGUI>();
		s_Play = menuGUI.GetSprite("Play");
		s_Multiplayer = menuGUI.GetSprite("Multiplayer");
		s_Options = menuGUI.GetSprite("Options");
		s_Achievements = menuGUI.GetSprite("Achievements");
		viewport = mm.LevelGroup.GetComponent<Scroll2DViewport>();
	}

	// The first frame, once every GUI of the scene has started.
	void Init_StateUpdate()
	{
		mm.audioM.PlaySound(mm.Music, 1);
		SetMusicVolume();

		// A race quit or ended goes back to the level select.
		STATES next = Player.SendToLevelSelect ? STATES.LEVELS : STATES.MENU;
		Player.SendToLevelSelect = false;
		Change_State((byte)next);
	}

	void Menu_StateEnter()
	{
		if (Player.Multiplayer) EndMatch();
		mm.LevelGroup.SetActive(false);
		mm.CustomizationGroup.SetActive(false);
		menuGUI.Show();
		menuGUI.Focus = true;
	}

	void Menu_StateUpdate()
	{
		DrakkarInput.DriveGUI(menuGUI);

		if (DrakkarInput.Button(s_Play))
		{
			mm.PlayClick();
			Change_State((byte)STATES.LEVELS);
		}
		else if (DrakkarInput.Button(s_Multiplayer))
		{
			// Who starts a match is its server: a Play Games match when signed in, else a LAN server.
			mm.PlayClick();
			menuGUI.Focus = false;
			Player.Multiplayer = Player.isServer = mm.IStartedGCGame = true;
			Player.ClientReady = Player.GCMultiplayer = false;
			if (PlayGameServices.isSignedIn()) mm.StartGCGame();
			else mm.StartLANServer();
			Change_State((byte)STATES.MATCH);
		}
		else if (DrakkarInput.Button(s_Options))
		{
			mm.PlayClick();
			menuGUI.Focus = false;
			Options_SC.Show(mm);
		}
		else if (DrakkarInput.Button(s_Achievements))
		{
			mm.PlayClick();
			menuGUI.Focus = false;
			mm.ShowAchievements();
		}
	}

	void Menu_StateMsg()
	{
		// The options may have switched the music.
		if (msg == "CloseOptions")
			SetMusicVolume();
		if (msg == "CloseOptions" || msg == "CloseAchievements")
			menuGUI.Focus = true;
		Match_StateMsg();
	}

	void SetMusicVolume()
	{
		mm.audioM.SetVolume(1, mm.Music.Volume * Player.SaveGame.Options.Music);
	}

	void Levels_StateEnter()
	{
		menuGUI.Hide();
		mm.CustomizationGroup.SetActive(false);
		mm.LevelGroup.SetActive(true);
		levelGUI = D_DrakkarGUI.Table["SelectLevelGUI"];
		s_LevelsBack = levelGUI.GetSprite("LevelsBack");
		levelGUI.Show();
		levelGUI.Focus = true;
		padTrack = -1;

		mm.CheckUnlockedLevels();
		mm.SetupLevelPanel();
		for (int i = 0; i < 14; i++)
			mm.levelPages[i].SetEnable(i * 6 < mm.iconList.Length);
	}

	void Levels_StateUpdate()
	{
		mm.ProcessGPGMessages();
		mm.SelectLevelPage(viewport.Page);
		if (!levelGUI.Focus)
			return;

		// A tap, not a drag of the pages, on an open track's icon picks that track.
		if (DrakkarInput.GetTouchDown())
		{
			tapping = true;
			mm.oldTouch = Input.mousePosition;
		}
		RaycastHit hit;
		if (DrakkarInput.GetAnyTouchUp() && tapping)
		{
			tapping = false;
			if (Vector2.Distance(mm.oldTouch, Input.mousePosition) < 10f &&
				Physics.Raycast(mm.LevelGroup.camera.ScreenPointToRay(Input.mousePosition), out hit, 100f, mm.GUIMask))
				PickTrack(hit.collider.GetComponent<TrackIconGenerator>());
		}

		// The pad moves a selection over the shown page's icons (left and right turn the page);
		// its confirm picks the selected track as a tap does.
		if (DrakkarJoypad.JoyPad)
		{
			if (DrakkarJoypad.GetUp())
				padSlot = (padSlot + 5) % 6;
			if (DrakkarJoypad.GetDown())
				padSlot = (padSlot + 1) % 6;
			int pick = Mathf.Min(viewport.Page * 6 + padSlot, mm.iconList.Length - 1);
			if (pick != padTrack)
			{
				mm.deselectTrack();
				mm.iconList[pick].Select();
				padTrack = pick;
			}
			if (DrakkarJoypad.GetConfirm())
				PickTrack(mm.iconList[pick]);
		}

		if (DrakkarInput.Button(s_LevelsBack) || DrakkarInput.GetBack() || DrakkarJoypad.GetBack())
		{
			mm.PlayClick();
			Change_State((byte)STATES.MENU);
		}
	}

	void PickTrack(TrackIconGenerator icon)
	{
		if (icon && !Player.LockedTracks[icon.index])
		{
			mm.PlayClick();
			mm.deselectTrack();
			icon.Select();
			Player.SaveGame.CurrentLevel = icon.index;
			levelGUI.Focus = false;
			Tweener.DelayCall(mm, OpenGarage, 0.3f);
		}
	}

	void Levels_StateMsg()
	{
		// The new-tracks alert is closed: the unlocked tracks are kept.
		if (msg == "closeNewTracks")
		{
			Player.Save();
			levelGUI.Focus = true;
		}
		Match_StateMsg();
	}

	void OpenGarage(float t)
	{
		menuGUI.Hide();
		mm.LevelGroup.SetActive(false);
		mm.CustomizationGroup.SetActive(true);
		CustomizeCar cc = CustomizeCar.instance;
		cc.gui.Show();
		cc.Config();

		if (!Player.Tutorials[(int)TUTORIALS.CUSTOMIZATION])
		{
			Player.Tutorials[(int)TUTORIALS.CUSTOMIZATION] = true;
			cc.tutMode = true;
			mm.tutorialTime = 0f;
			cc.animation.Play("CustomTut");
		}
		Change_State((byte)STATES.GARAGE);
	}

	void Garage_StateEnter()
	{
		CustomizeCar.instance.gui.Focus = true;
	}

	void Garage_StateMsg()
	{
		switch (msg)
		{
			case "levels": Change_State((byte)STATES.LEVELS); break;
			case "menu": Change_State((byte)STATES.MENU); break;
			case "stats": Change_State((byte)STATES.STATS); break;
			case "showBoss": Change_State((byte)STATES.BOSS); break;
			case "waitForServer": Change_State((byte)STATES.WAIT); break;
			default: Match_StateMsg(); break;
		}
	}

	void Stats_StateEnter()
	{
		Stats_SC.Show(mm);
	}

	void Stats_StateMsg()
	{
		if (msg == "CloseStats")
			Change_State((byte)STATES.GARAGE);
	}

	// The boss's name and car, then its track.
	void Boss_StateEnter()
	{
		Boss_Def boss = ResourcesList.instance.Bosses[Player.BossList[Player.SaveGame.CurrentLevel].BossNumber];
		CustomizableCar car = CustomizeCar.instance.Car;
		car.Customization.CopyFrom(boss.Custom);
		car.CustomizeAll();

		DrakkarGUI bossGUI = D_DrakkarGUI.Table["GameOver"];
		bossGUI.Show();
		bossGUI.GetSprite("BossName").SetText(boss.Custom.Name);
		Tweener.DelayCall(mm, delegate(float t)
		{
			Player.LoadLevelFromPlayer = true;
			LoadingManager.Show(ResourcesList.GetMapNameFromTrack(Player.SaveGame.CurrentLevel));
		}, 3f);
	}

	void Messages_StateUpdate()
	{
		mm.ProcessGPGMessages();
	}

	// The server goes on to pick the track once the other player is in; Back gives up the match.
	void Match_StateUpdate()
	{
		mm.ProcessGPGMessages();
		if (Player.Connected && Player.isServer)
			Change_State((byte)STATES.LEVELS);
		else if (DrakkarInput.GetBack() || DrakkarJoypad.GetBack())
			Change_State((byte)STATES.MENU);
	}

	// A match's news, in whichever state it comes: a client (invited, or a server that lost the
	// election by name) goes to the garage; a lost connection ends the match.
	void Match_StateMsg()
	{
		switch (msg)
		{
			case "GCconnected":
			case "forceCustom":
				Player.ClientReady = true;
				OpenGarage(0f);
				break;
			case "GCmatchOK":
				if (Player.isServer) Change_State((byte)STATES.LEVELS);
				break;
			case "disconnected":
				Change_State((byte)STATES.MENU);
				break;
		}
	}

	void EndMatch()
	{
		mm.Disconnect();
		Player.Multiplayer = Player.Connected = Player.GCMultiplayer = false;
	}
}
