/*
 * Results flow on Resume_SC, reached through sc and published as Resume_SC.instance. INIT runs
 * inside Awake, while Resume_SC.visible is still false, so the machine stays in INIT until it is
 * entered again with visible set. COUNT reads GameManager_SM.TimeRecord and the followed car,
 * fills the texts and counts bananas until lastBanana reaches bananaTarget. Only then does it
 * write the track data, check the boss unlock and save, once per showing. SHOW drives the buttons
 * and hands quitting or retrying to GameManager_SM.LeaveRace.
 */
using UnityEngine;
using Drakkar;

/// <summary>
/// The race results: INIT binds the sprites (again each time the screen is shown), COUNT computes
/// the bananas and counts them up, then writes the track's records; SHOW waits for Quit, Retry or
/// Achievements.
/// </summary>
public class Resume_SM : StateMachine
{
	public enum STATES
	{
		INIT = 0, COUNT, SHOW, NUM_STATES
	};

	private Resume_SC rc;

	void Awake()
	{
		Init_StateMachine((byte)STATES.NUM_STATES, (byte)STATES.INIT);
	}

	protected override void Setup_States()
	{
		Edit_State((byte)STATES.INIT);
		Set_State_Event(SM_STATE_EVENT.STATE_ENTER, new Caller(Init_StateEnter));

		Edit_State((byte)STATES.COUNT);
		Set_State_Event(SM_STATE_EVENT.STATE_ENTER, new Caller(Count_StateEnter));
		Set_State_Event(SM_STATE_EVENT.STATE_UPDATE, new Caller(Count_StateUpdate));

		Edit_State((byte)STATES.SHOW);
		Set_State_Event(SM_STATE_EVENT.STATE_UPDATE, new Caller(Show_StateUpdate));
		Set_State_Event(SM_STATE_EVENT.STATE_MSG, new Caller(Show_StateMsg));
	}

	void Init_StateEnter()
	{
		rc = sc as Resume_SC;
		Resume_SC.instance = rc;
		DrakkarGUI g = Resume_SC.resumeGUI;
		rc.s_Position = g.GetSprite("Position");
		rc.s_MaxSpeed = g.GetSprite("MaxSpeed");
		rc.s_AverageSpeed = g.GetSprite("AverageSpeed");
		rc.s_Combat = g.GetSprite("Combat");
		rc.s_Time = g.GetSprite("Time");
		rc.s_TimeRecord = g.GetSprite("TimeRecord");
		rc.s_Bananas = g.GetSprite("Bananas");
		// The audio manager is made once and kept across showings.
		if (rc.Audio == null) rc.Audio = new AudioManager(gameObject, 1);
		// While the results are hidden, the machine waits in INIT.
		if (Resume_SC.visible) Change_State((byte)STATES.COUNT);
	}

	void Count_StateEnter()
	{
		Car_SC car = Car_SC.Cars[Camera_SC.instance.FollowingPlayerNumber];
		float t = GameManager_SC.instance.RaceTime;
		// The multiplayer count also gets whether this side won, meaning the other car had not
		// finished.
		if (Player.Multiplayer) rc.CalculateBananasMultiplayer(GameManager_SM.TimeRecord, !Player.OtherCarFinished);
		else rc.CalculateBananas(GameManager_SM.TimeRecord);
		rc.s_Position.SetText((car.RacePosition + 1).ToString());
		rc.s_MaxSpeed.SetText(Mathf.FloorToInt(car.WheelSet.maxVelocity * GameManager_SC.SPEED_UNIT).ToString());
		rc.s_AverageSpeed.SetText(Mathf.FloorToInt(rc.avgSpeed).ToString());
		rc.s_Combat.SetText(car.hitCars.ToString());
		// Minutes, seconds and hundredths: 75.5 s gives 1, 15 and 50.
		rc.s_Time.SetText(GameManager_SC.instance.GetTimeString((int)(t / 60f), (int)t % 60, (int)(t * 100f) % 100));
		rc.s_TimeRecord.SetEnable(GameManager_SM.TimeRecord);
	}

	void Count_StateUpdate()
	{
		rc.CountBananas();
		// Counting goes on each frame until the target is reached; the records and the save follow
		// only after that.
		if (rc.lastBanana < rc.bananaTarget) return;
		rc.WriteTrackDatas();
		rc.CheckBossUnlock();
		Player.Save();
		Change_State((byte)STATES.SHOW);
	}

	void Show_StateUpdate()
	{
		// The boss alert and the achievements list take the focus until they close.
		if (!Resume_SC.resumeGUI.Focus) return;
		DrakkarInput.DriveGUI(Resume_SC.resumeGUI);
		if (DrakkarInput.Button(rc.s_Quit))
		{
			rc.PlayClick();
			GameManager_SM.LeaveRace(false);
		}
		else if (DrakkarInput.Button(rc.s_Retry))
		{
			rc.PlayClick();
			GameManager_SM.LeaveRace(true);
		}
		else if (DrakkarInput.Button(rc.s_Achievements))
		{
			rc.PlayClick();
			Resume_SC.resumeGUI.Focus = false;
			AchieView.Show(rc);
		}
	}

	void Show_StateMsg()
	{
		// The boss alert's "NO" and the closing achievements list give the focus back.
		if (msg == "NO" || msg == "CloseAchievements") Resume_SC.resumeGUI.Focus = true;
	}
}
