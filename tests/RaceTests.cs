/*
 * Plays whole races through the Host and checks the countdown, the tutorials, pause, the results
 * and the saving of what a race earned. Race starts a new save in which every achievement is
 * already won, so no prize changes the banana counts, sets the tutorial flags and starts the given
 * track. Followed reads the car the camera follows, and Gui finds a layer by name. Some tests turn
 * GameManager_SM off so they can set race values by hand and call the results code directly.
 */
using Drakkar;
using Example;
using UnityEngine;
using Xunit;

public class RaceTests
{
	/// <summary>
	/// The race of a track, started from the menu with a new save (every achievement won, so no
	/// prize is paid); tutorial: whether the racing tutorial is still to be seen (the others are seen).
	/// </summary>
	static GameManager_SC Race(int level, bool tutorial)
	{
		Play.NewSave("race");
		for (int i = 0; i < Achievements.achievements.Lenght; i++)
			Achievements.achievements[i] = true;
		for (int i = 0; i < 8; i++)
			Player.Tutorials[i] = !tutorial || i != (int)TUTORIALS.RACING;
		return Play.Race(level);
	}

	static Car_SC Followed()
	{
		return Car_SC.Cars[Camera_SC.instance.FollowingPlayerNumber];
	}

	static DrakkarGUI Gui(string name)
	{
		return D_DrakkarGUI.Table[name];
	}

	[Fact]
	public void ARaceRunsFromTheCountdownToTheResultsAndQuitReturnsToTheMenu()
	{
		GameManager_SC gm = Race(0, true);
		Assert.True(gm.s_GetReady.Visible && !gm.s_Taunt.Visible);
		// The car must still be held after 190 frames and free to run by frame 210, when Go shows.
		Engine.Frames(190);
		Assert.False(Followed().canRun);
		Engine.Frames(20);
		Assert.True(Followed().canRun && gm.s_Go.Visible);

		// The first race stops for the racing tutorial until a touch after 1.7 s.
		Assert.True(gm.showingTutorial && gm.s_TutText.Visible);
		// The tutorial stops the game by setting timeScale to 0; a touch before 1.7 s is ignored,
		// so one touch comes now and another after 90 frames.
		Assert.Equal(0f, Time.timeScale);
		Host.Touch("TutText", 0.5f);
		Assert.True(gm.showingTutorial);
		Engine.Frames(90);
		Host.Touch("TutText", 0.5f);
		Assert.False(gm.showingTutorial || gm.s_TutText.Visible);
		// The seen flag is saved as a '1' at the RACING index of the Tutorials string.
		Assert.Equal("1", PlayerPrefs.GetString("Tutorials").Substring((int)TUTORIALS.RACING, 1));

		Engine.Frames(200);
		for (int i = 0; i < 5; i++)
			Assert.True(Car_SC.SortedCars[i].WheelSet.normalizedPathPosition >= Car_SC.SortedCars[i + 1].WheelSet.normalizedPathPosition);
		Car_SC car = Followed();
		Assert.Equal(car, Car_SC.SortedCars[car.RacePosition]);
		Assert.Equal((car.RacePosition + 1).ToString(), gm.s_PistaPosition.Text);
		// The speed text is the velocity times 7.15, rounded down, and the time text starts with
		// zero minutes and the whole seconds.
		Assert.Equal(Mathf.FloorToInt(car.WheelSet.Velocity * 7.15f).ToString(), gm.s_Speed.Text);
		Assert.StartsWith("00:" + ((int)gm.RaceTime).ToString("00") + ":", gm.s_Time.TextSettings.textBox.ShownText);

		for (int i = 0; i < 3000 && !Resume_SC.visible; i++)
			Engine.Frame();
		Assert.True(car.finished);
		Assert.Equal(1, Player.SaveGame.TotalRaces);
		Resume_SC rc = Resume_SC.instance;
		int bananas = Player.SaveGame.Skills.Bananas;
		Assert.True(rc.bananaTarget > 0);
		Engine.Frames(5);
		// The banana count rises over several frames: below its target after 5 frames, at the
		// target by frame 255, and the total is saved.
		Assert.True(int.Parse(rc.s_Bananas.Text) < rc.bananaTarget);
		Engine.Frames(250);
		Assert.Equal(rc.bananaTarget.ToString(), rc.s_Bananas.Text);
		Assert.Equal(bananas + rc.bananaTarget, PlayerPrefs.GetInt("Skills.Bananas"));
		Assert.Equal(car.RacePosition, PlayerPrefs.GetInt("TrackPosition0"));

		Host.Touch("Achi", 0.5f);
		Assert.Equal("89/89", Gui("AchieView").GetSprite("Count").Text);
		Assert.False(Gui("Resume").Focus);
		Host.Touch("Exit", 0.5f);
		Assert.True(Gui("Resume").Focus);
		Host.Touch("Quit", 0.5f);
		Engine.Frames(5);
		Assert.Equal("Main Menu", Application.loadedLevelName);
		Assert.True(Gui("SelectLevelGUI").gameObject.activeInHierarchy);
	}

	[Fact]
	public void ResultsPayForPositionHitsSpeedAndRecordAndKeepTheBestResult()
	{
		GameManager_SC gm = Race(0, false);
		gm.GetComponent<GameManager_SM>().enabled = false;
		Resume_SC rc = Resume_SC.instance;
		Car_SC car = Followed();
		car.WheelSet.maxVelocity = 20f;
		car.RacePosition = 0;
		car.hitCars = 3;
		rc.avgSpeed = 20f * 7.15f;
		rc.CalculateBananas(true);
		// A first top-three finish pays the whole 100, a win 50, hits 5 each, top speed all along 50, the record 30.
		Assert.Equal(100 + 50 + 15 + 50 + 30, rc.bananaTarget);
		Player.TrackPosition[0] = 1;
		car.RacePosition = 1;
		car.hitCars = 0;
		rc.avgSpeed = 0f;
		rc.CalculateBananas(false);
		// With a top-three result already saved, second place and no speed pay 45.
		Assert.Equal(25 + 20, rc.bananaTarget);

		car.RacePosition = 3;
		Player.TrackTime[0] = 30f;
		gm.RaceTime = 40f;
		rc.WriteTrackDatas();
		Assert.Equal(1, Player.TrackPosition[0]);
		Assert.Equal(30f, Player.TrackTime[0]);
		// A worse result leaves the saved position 1 and time 30 in place; only the last target of
		// 45 bananas is added.
		Assert.Equal(45, Player.SaveGame.Skills.Bananas);
		Assert.False(Player.HardTracks[0]);

		car.RacePosition = 0;
		Car_SC.Winner = car.PlayerNumber;
		gm.RaceTime = 25f;
		Player.SaveGame.Options.Difficulty = DIFFICULTY.Hard;
		rc.WriteTrackDatas();
		Assert.Equal(0, Player.TrackPosition[0]);
		Assert.Equal(25f, Player.TrackTime[0]);
		// A better win on Hard replaces the position and the time and marks the track as hard.
		Assert.True(Player.HardTracks[0]);
	}

	[Fact]
	public void ABossWinPaysTheRewardAndUnlocksItsCarsWithAnAlert()
	{
		GameManager_SC gm = Race(4, false);
		gm.GetComponent<GameManager_SM>().enabled = false;
		Followed().WheelSet.maxVelocity = 20f;
		Followed().RacePosition = 0;
		Assert.True(Player.IsCarLocked(1, 1));
		Resume_SC.Show(gm);
		// The boss track pays 200, 100 and 300, that is 600; 150 frames later the car is unlocked
		// and an alert names it.
		Assert.Equal(200 + 100 + 300, Resume_SC.instance.bananaTarget);
		Engine.Frames(150);
		Assert.False(Player.IsCarLocked(1, 1));
		Assert.True(Confirm_SC.visible);
		Assert.Contains("Truck", Confirm_SC.s_Text.Text);
		Assert.False(Gui("Resume").Focus);
		Host.Run("key escape");
		Assert.True(Gui("Resume").Focus);
		// Character 1 of LockedCars1 is saved as '0', which marks model 1 as unlocked.
		Assert.Equal("0", PlayerPrefs.GetString("LockedCars1").Substring(1, 1));
	}

	[Fact]
	public void PauseAndTutorialsHoldTheRaceAndItsControlsAndResumeOrRetryGoesOn()
	{
		GameManager_SC gm = Race(0, true);
		Engine.Frames(340);
		// The touch on Camera that dismisses the tutorial does not switch the view.
		string views = Camera_SC.AdvancedView + " " + Camera_SC.FPView;
		Host.Touch("Camera", 0.5f);
		Assert.False(gm.showingTutorial);
		// The touch on Camera that closes the tutorial must leave both view flags as they were.
		Assert.Equal(views, Camera_SC.AdvancedView + " " + Camera_SC.FPView);
		Followed().GetBonus(ROAD_BONUS.MISSILE);
		int ammo = Followed().currentAmmo;
		Host.Touch("Pause", 0.5f);
		Host.Touch("Missile", 0.5f);
		Assert.Equal(ammo, Followed().currentAmmo);
		Assert.True(Gui("Pause").gameObject.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		float time = gm.RaceTime, length = Followed().lengthFromStart;
		Engine.Frames(20);
		Assert.Equal(time, gm.RaceTime);
		// While paused, the Missile touch fires nothing, and the race time and the distance stay
		// frozen for 20 frames.
		Assert.Equal(length, Followed().lengthFromStart);
		Host.Touch("PauseResume", 0.5f);
		Assert.False(Gui("Pause").gameObject.activeSelf);
		Engine.Frames(20);
		Assert.True(gm.RaceTime > time && Followed().lengthFromStart > length);
		Host.Touch("Missile", 0.5f);
		Assert.Equal(ammo - 1, Followed().currentAmmo);

		Host.Run("key escape");
		Host.Touch("PauseRetry", 0.5f);
		Assert.Equal(1f, Time.timeScale);
		Assert.NotEqual(gm, GameManager_SC.instance);
		// Retry restores timeScale to 1 and builds a new manager whose race time starts at 0.
		Assert.Equal(0f, GameManager_SC.instance.RaceTime);
	}

	[Fact]
	public void OptionsToggleAndSaveAskBeforeResettingAndGiveBackTheFocus()
	{
		Race(2, false);
		Engine.Frames(250);
		Host.Run("key escape");
		Host.Touch("PauseOptions", 0.5f);
		Assert.False(Gui("Pause").Focus);
		Host.Touch("ResetTutorials", 0.5f);
		Host.Touch("No", 0.5f);
		Assert.True(Player.Tutorials[(int)TUTORIALS.RACING]);
		// Fifteen frames let the confirm dialog finish closing before it is asked again.
		Engine.Frames(15);
		Host.Touch("ResetTutorials", 0.5f);
		Host.Touch("Yes", 0.5f);
		Assert.False(Player.Tutorials[(int)TUTORIALS.RACING]);
		Engine.Frames(15);

		Host.Touch("Sfx", 0.5f);
		Player.SaveGame.Skills.Bananas = 500;
		Player.Save();
		Host.Touch("ResetGame", 0.5f);
		Host.Touch("Yes", 0.5f);
		// Reset asks first; Yes reloads the saved settings, which hold Sfx as toggled above, and
		// sets the saved bananas to 0.
		Assert.Equal(0, Player.SaveGame.Skills.Bananas);
		// The loaded settings reach the cars as a toggle does.
		Assert.Equal(1f, Followed()._audioM.AudioChannel[(int)SOUND_CHANNEL.FAF].volume);
		// The race in progress keeps its track.
		Assert.Equal(2, Player.SaveGame.CurrentLevel);
		Engine.Frames(15);

		// Sfx off silences the cars' one-shot channel too, in this race and the next.
		Host.Touch("Sfx", 0.5f);
		Host.Touch("Tilt", 0.5f);
		Assert.Equal(0f, Player.SaveGame.Options.Sfx);
		Assert.True(Player.SaveGame.Options.TiltToSteer);
		// Both toggles are saved at once: Sfx at 0 and TiltToSteer on.
		Assert.Equal(0f, PlayerPrefs.GetFloat("Options.Sfx", 1f));
		Assert.Equal(0f, Followed()._audioM.AudioChannel[(int)SOUND_CHANNEL.FAF].volume);

		Host.Touch("Back", 0.5f);
		Assert.False(Gui("Options").gameObject.activeSelf);
		Host.Touch("PauseResume", 0.5f);
		// The reset tutorials show again.
		Assert.True(GameManager_SC.instance.showingTutorial && !Gui("Pause").gameObject.activeSelf);
		Engine.Frames(90);
		Host.Touch("TutText", 0.5f);
		Assert.Equal(1f, Time.timeScale);
		Host.Run("key escape");
		Host.Touch("PauseRetry", 0.5f);
		Engine.Frame();
		// After Retry, the new race's cars read Sfx off from the save.
		Assert.Equal(0f, Followed()._audioM.AudioChannel[(int)SOUND_CHANNEL.FAF].volume);
	}

	[Fact]
	public void TheBonusTutorialPointsAtTheButtonOfTheBonusHeld()
	{
		GameManager_SC gm = Race(0, false);
		Engine.Frames(250);
		Player.Tutorials[(int)TUTORIALS.BONUSES] = false;
		Followed().GetBonus(ROAD_BONUS.WAVE);
		Assert.True(gm.showingTutorial && gm.s_Highlighter.Visible);
		// Taking a WAVE bonus opens the bonus tutorial, with the highlighter over the s_Shock
		// button.
		Assert.Equal(gm.s_Shock.Position, gm.s_Highlighter.Position);
	}

	[Fact]
	public void QuitFromThePauseMenuSavesWhatTheRaceEarned()
	{
		Race(0, false);
		Engine.Frames(250);
		Host.Run("hold L");
		Engine.Frames(200);
		Host.Run("release");
		// Holding L for 200 frames counts as one respawn, and Quit must save that count.
		Assert.Equal(1, Player.SaveGame.TotalRespawn);
		Host.Run("key escape");
		Host.Touch("PauseQuit", 0.5f);
		Engine.Frames(5);
		Assert.Equal(1, PlayerPrefs.GetInt("TotalRespawn"));
	}
}
