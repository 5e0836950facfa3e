/*
 * Runs the end-of-race results screen and its banana reward. Show saves the player, shows the GUI
 * and calls the low-engine hook. A Calculate method sets bananaTarget and rewinds the counter.
 * CountBananas, called repeatedly, then ticks the displayed count up to that target.
 * WriteTrackDatas adds the target to the saved total and updates the track records.
 */
using UnityEngine;
using Drakkar;

public class Resume_SC : State_Controller
{	
	public SoundFX Button;
	public SoundFX BananaCount;
	
	#region controls

	internal DrakkarSprite s_Quit;
	internal DrakkarSprite s_Retry;
	internal DrakkarSprite s_Achievements;
	internal DrakkarSprite s_Confirm;

	internal DrakkarSprite s_Title;

	internal DrakkarSprite s_Position;
	internal DrakkarSprite s_MaxSpeed;
	internal DrakkarSprite s_AverageSpeed;
	internal DrakkarSprite s_Combat;

	internal DrakkarSprite s_Time;
	internal DrakkarSprite s_TimeRecord;
	internal DrakkarSprite s_Bananas;

	#endregion

	internal static State_Controller parent;
	internal static Resume_SC instance;
	internal static bool visible;
	
	internal AudioManager Audio;
	
	
	internal int bananaTarget;
	
	internal int currentBanana;
	internal int lastBanana;
	internal float bananaCounterTime;
	
	internal float avgSpeed;
	
	//============================================================================
	[HideInInspector]
	internal static DrakkarGUI resumeGUI = null;
	
	public static void Show(State_Controller owner)
	{
		// A second call while the screen is already visible returns here, so the save and the
		// LowEngine hook do not run again.
		if (visible)
			return;

		parent = owner;
		visible = true;
		
		Player.Save();
		
		resumeGUI.Show();
		
		if(GameManager_SC.LowEngine != null)	GameManager_SC.LowEngine();
	}
	//============================================================================
	void OnEnable()
	{
		resumeGUI = GetComponent<DrakkarGUI>() ;
		
		s_Quit    	= resumeGUI.GetSprite("Quit");
		s_Retry   	= resumeGUI.GetSprite("Retry");
		s_Achievements = resumeGUI.GetSprite("Achi");
		
		s_Confirm 	= resumeGUI.GetSprite("Confirm");
		
		Reset();
	}
	//============================================================================
	public void PlayClick () 
	{
		// Both sounds use channel 0, and the volume is set after playing, scaled by the player's
		// Sfx option.
		Audio.PlaySound(Button, 0);
		Audio.SetVolume(0, Button.Volume * Player.SaveGame.Options.Sfx);
	}
	//============================================================================
	public void PlayBananaCount () 
	{
		Audio.PlaySound(BananaCount, 0);
		Audio.SetVolume(0, BananaCount.Volume * Player.SaveGame.Options.Sfx);
	}
	//============================================================================
	public void CalculateBananas(bool timeRecord)
	{
		currentBanana = 0;
		// Setting lastBanana to -1 makes the first CountBananas call see a change, so it shows 0.
		lastBanana = -1;
		
		int levelBananas = Player.LevelBananas(Player.SaveGame.CurrentLevel);
		int stdBanana = levelBananas/4;
		int bossBonus=0;
		
		// Race positions are zero-based, with 0 as first. The full base needs a finish at or above
		// this position and a stored best that is worse, so it is paid only the first time.
		int bananaWin = 2; // min position to get all bananas
		
		// if boss, win is needed
		if( Player.BossList[Player.SaveGame.CurrentLevel].BossPresent)
		{
			bananaWin=0; // only get bananas with a win
		}
		
		if(Car_SC.Cars[Camera_SC.instance.FollowingPlayerNumber].RacePosition <= bananaWin &&	Player.TrackPosition[Player.SaveGame.CurrentLevel] > bananaWin)
		{
			stdBanana = levelBananas;
			if( Player.BossList[Player.SaveGame.CurrentLevel].BossPresent)
			{
				bossBonus = ResourcesList.instance.Bosses[Player.BossList[Player.SaveGame.CurrentLevel].BossNumber].Reward.Bananas;		
			}
		}
		
		int bananaPosition = 0;
		// With 100 level bananas, first place gives 50 plus any boss bonus, second gives 20, third
		// gives 10 and any other position gives nothing.
		switch(Car_SC.Cars[Camera_SC.instance.FollowingPlayerNumber].RacePosition)
		{
			case 0:
				bananaPosition = levelBananas / 2 + bossBonus;
				break;
			case 1:
				bananaPosition = levelBananas / 5;
				break;
			case 2:
				bananaPosition = levelBananas / 10;
				break;
			default:
				bananaPosition =0;
				break;
		}
		
		// Each car hit adds 5% of the level bananas, floored, so 3 hits on 100 gives 15.
		int bananaHit = Mathf.FloorToInt(levelBananas * 0.05f *  Car_SC.Cars[Camera_SC.instance.FollowingPlayerNumber].hitCars);

		// InverseLerp clamps, so an average below half of top speed gives 0. At 75% it gives 0.5,
		// which the next line turns into floor(0.5*100*0.5) = 25.
		float avgSpeedBonus = Mathf.InverseLerp(0.5f, 1.0f, avgSpeed/(Car_SC.Cars[Camera_SC.instance.FollowingPlayerNumber].WheelSet.maxVelocity*GameManager_SC.SPEED_UNIT));
		int bananaAvgSpeed  = Mathf.FloorToInt(avgSpeedBonus * levelBananas * 0.5f) ;
		
		// A time record adds 30%. A first place that earns the full base, with 3 hits and 75%
		// speed on 100 bananas and no boss, totals 100+50+15+25+30 = 220.
		bananaTarget = stdBanana + bananaPosition + bananaHit + bananaAvgSpeed + (timeRecord ? Mathf.FloorToInt(Player.LevelBananas(Player.SaveGame.CurrentLevel) *.3f) : 0);
	}
	//============================================================================
	public void CalculateBananasMultiplayer(bool timeRecord, bool win)
	{
		currentBanana = 0;
		lastBanana = -1;
		int levelBananas = Player.LevelBananas(Player.SaveGame.CurrentLevel);
		int stdBanana = levelBananas/4;
		// A win alone grants the full base here, with no check of the stored best position.
		if(win) stdBanana = levelBananas;
			
		int bananaPosition = 0;
		switch(Car_SC.Cars[Camera_SC.instance.FollowingPlayerNumber].RacePosition)
		{
		case 0:
			bananaPosition = levelBananas;
			break;
		case 1:
			bananaPosition = levelBananas / 5;
			break;
		case 2:
			bananaPosition = levelBananas / 10;
			break;
		default:
			bananaPosition =0;
			break;
		}
		
		int bananaHit = Mathf.FloorToInt(levelBananas * 0.05f *  Car_SC.Cars[Camera_SC.instance.FollowingPlayerNumber].hitCars);

		float avgSpeedBonus = Mathf.InverseLerp(0.5f, 1.0f,avgSpeed/(Car_SC.Cars[Camera_SC.instance.FollowingPlayerNumber].WheelSet.maxVelocity*GameManager_SC.SPEED_UNIT));
		int bananaAvgSpeed  = Mathf.FloorToInt(avgSpeedBonus * levelBananas * 0.5f);
		
		// The level bananas are added once more, so a first-place win on 100 starts at 100+100+100
		// = 300 before the bonuses.
		bananaTarget = levelBananas + stdBanana + bananaPosition + bananaHit + bananaAvgSpeed + (timeRecord ? Mathf.FloorToInt(Player.LevelBananas(Player.SaveGame.CurrentLevel) *.3f) : 0);
	}
	//============================================================================
	public void CountBananas()
	{
		// The label is refreshed and the tick sound played only when the count has changed since
		// the last call.
		if(currentBanana != lastBanana)
		{
			lastBanana = currentBanana;
			s_Bananas.SetText(currentBanana.ToString());
			PlayBananaCount();
		}
		
		if(currentBanana < bananaTarget)
		{
			// A step happens once more than 0.03 s of GUI time has built up. It adds at least 1,
			// so a target of 220 with a 0.02 s delta rises by floor(4.4) = 4.
			if(bananaCounterTime > 0.03f)
			{
				currentBanana += Mathf.Max(Mathf.FloorToInt(bananaTarget * DrakkarTime.GUIdeltaTime), 1);
				bananaCounterTime = 0;
			}
			currentBanana = Mathf.Clamp(currentBanana, 0, bananaTarget);

			bananaCounterTime += DrakkarTime.GUIdeltaTime;
		}
	}
	//============================================================================
	public void WriteTrackDatas()
	{
		// Each call adds the whole target to the saved total.
		Player.SaveGame.Skills.Bananas += bananaTarget;

		
		// Records are kept only on unlocked tracks, and the lowest position and shortest race time
		// are the ones stored.
		if(!Player.LockedTracks[Player.SaveGame.CurrentLevel])
		{
			Player.TrackPosition[Player.SaveGame.CurrentLevel] = Mathf.Min(Player.TrackPosition[Player.SaveGame.CurrentLevel], Car_SC.Cars[Camera_SC.instance.FollowingPlayerNumber].RacePosition);
	
			Player.TrackTime[Player.SaveGame.CurrentLevel] = Mathf.Min(GameManager_SC.instance.RaceTime, Player.TrackTime[Player.SaveGame.CurrentLevel]);

			//unlock hard mode
			if(Car_SC.Winner == Car_SC.Cars[Camera_SC.instance.FollowingPlayerNumber].PlayerNumber && 
				!Player.HardTracks[Player.SaveGame.CurrentLevel] && 
				Player.SaveGame.Options.Difficulty == DIFFICULTY.Hard && 
				!Player.Multiplayer)
			{
				// Hard mode on this track opens only for a single-player win by the followed car
				// while the difficulty is set to Hard.
				Player.HardTracks[Player.SaveGame.CurrentLevel] = true;
			}

		}
		Achievements.CheckWinsAndRecords();
		
	}
	//============================================================================
	
	public void CheckBossUnlock()
	{
		// This applies only on an unlocked boss track finished in first place.
		if(!Player.LockedTracks[Player.SaveGame.CurrentLevel] && Player.BossList[Player.SaveGame.CurrentLevel].BossPresent && Car_SC.Cars[Camera_SC.instance.FollowingPlayerNumber].RacePosition == 0)
		{	
			Achievements.CheckBoss(Player.BossList[Player.SaveGame.CurrentLevel].BossNumber);
			Reward_Def r = ResourcesList.instance.Bosses[Player.BossList[Player.SaveGame.CurrentLevel].BossNumber].Reward;
			resumeGUI.Focus=false;
			Confirm_SC.ShowAlert(DrakkarText.Tables["Menu"][0]["<unlock_car1>"] + ResourcesList.instance.CarTypes[r.UnlockType].Name + DrakkarText.Tables["Menu"][0]["<unlock_car2>"], this ,"NO");
			
			// Every model of the reward is unlocked, but only while its first model is still
			// locked. An empty list or an already unlocked first model unlocks nothing.
			if(r.Models.Length > 0 && Player.IsCarLocked(r.UnlockType, r.Models[0]))
			{
				foreach(int model in r.Models)
				{
					Player.UnlockCar(r.UnlockType, model);
				}
			}
		}
	}
	//============================================================================
}
