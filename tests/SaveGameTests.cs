/*
 * Checks the save file round trip, car unlocking, the achievement prizes and popups, and buying
 * skills. NewGame resets the engine, points PlayerPrefs at a new temporary file and sets
 * TrackPosition to null before calling Player.Init, so every test starts from a new save's
 * defaults. A round trip sets the values, saves them, clears the in-memory copies and calls Init
 * again on the same file, so whatever comes back can only have been read from disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Drakkar;
using Example;
using Xunit;

public class SaveGameTests
{
	static string NewGame()
	{
		Engine.Reset();
		// A new GUID per call keeps tests from sharing a save file.
		string file = Path.Combine(Path.GetTempPath(), "save-" + Guid.NewGuid() + ".txt");
		PlayerPrefs.FilePath = file;
		// Init builds new save data only while TrackPosition is null.
		Player.TrackPosition = null;
		Player.Init();
		return file;
	}

	static void Tap(DrakkarSprite s)
	{
		Input.SetTouch(s.Position, true);
		Engine.Frame();
		Input.SetTouch(s.Position, false);
		Engine.Frame();
	}

	[Fact]
	public void ASavedGameIsReadBackByTheNextRun()
	{
		string file = NewGame();
		Assert.Equal(10, Player.TrackPosition[0]);
		Assert.False(Player.LockedTracks[4]);
		Assert.True(Player.LockedTracks[5]);
		// In a new save every position is 10, tracks 0 to 4 are unlocked, and tracks 4 and 9 have
		// bosses, the second of them with BossNumber 1.
		Assert.True(Player.BossList[4].BossPresent && Player.BossList[9].BossNumber == 1 && !Player.BossList[0].BossPresent);
		Assert.Equal(DIFFICULTY.Normal, Player.SaveGame.Options.Difficulty);

		Player.SaveGame.Skills.Bananas = 123;
		Player.SaveGame.Skills.Grip = 0.3f;
		Player.SaveGame.Options.Difficulty = DIFFICULTY.Hard;
		Player.SaveGame.Customization.Color2 = 3;
		Player.SaveGame.Customization.Pearl = true;
		Player.SaveGame.Customization.Name = "Kong";
		Player.SaveGame.TotalNOS = 7;
		Player.TrackPosition[2] = 0;
		Player.TrackTime[2] = 61.25f;
		Player.LockedTracks[5] = false;
		Player.HardTracks[2] = true;
		Player.Tutorials[3] = true;
		Player.UnlockCar(1, 1);
		Achievements.achievements[(int)ACHIEVEMENTS.boss1] = true;
		Player.Save();

		Player.TrackPosition = null;
		Player.SaveGame = new SaveGame_Data();
		Achievements.achievements[(int)ACHIEVEMENTS.boss1] = false;
		PlayerPrefs.FilePath = file;
		// The save data, the track arrays and the boss1 flag are all cleared before this Init, so
		// every value asserted below comes from the file.
		Player.Init();

		SaveGame_Data g = Player.SaveGame;
		Assert.Equal(123, g.Skills.Bananas);
		Assert.Equal(0.3f, g.Skills.Grip);
		Assert.Equal(DIFFICULTY.Hard, g.Options.Difficulty);
		Assert.True(g.Options.HighQuality && g.Customization.Pearl);
		Assert.Equal(3, g.Customization.Color2);
		Assert.Equal("Kong", g.Customization.Name);
		Assert.Equal(7, g.TotalNOS);
		Assert.Equal(0, Player.TrackPosition[2]);
		Assert.Equal(61.25f, Player.TrackTime[2]);
		// A time never saved reads back as 1000000, and track 6 stays locked.
		Assert.Equal(1000000f, Player.TrackTime[3]);
		Assert.False(Player.LockedTracks[5]);
		Assert.True(Player.LockedTracks[6]);
		Assert.True(Player.HardTracks[2] && Player.Tutorials[3]);
		Assert.False(Player.IsCarLocked(1, 1));
		Assert.True(Achievements.achievements[(int)ACHIEVEMENTS.boss1]);
	}

	[Fact]
	public void NextUnlockedCarSkipsLockedTypesAndModels()
	{
		NewGame();
		Assert.False(Player.IsCarLocked(1, 0));
		Assert.True(Player.IsCarLocked(1, 1));
		Assert.Equal(0, Player.NextUnlockedModel(1, 1));
		Assert.Equal(1, Player.NextUnlockedCarType(1));
		// Model 1 of type 1 is locked, so the next model wraps to 0; type 2 has no unlocked model,
		// so the next type from it is 0.
		Assert.Equal(0, Player.NextUnlockedCarType(2));

		Player.UnlockCar(2, 2);
		Assert.Equal(2, Player.NextUnlockedCarType(2));
		// Once type 2 model 2 is unlocked, type 2 is offered and its models 0 and 1 are skipped.
		Assert.Equal(2, Player.NextUnlockedModel(2, 0));
	}

	[Fact]
	public void AchievementsUnlockOncePayTheirPrizeAndPopUpInTurn()
	{
		NewGame();
		Achi_Show.Coda.Clear();
		DrakkarGUI gui = null;
		Engine.Build(delegate
		{
			GameObject go = new GameObject("AchiPopup");
			gui = Blank.Gui(go, 0, "icona", "prize");
			// The popup needs the icona and prize sprites and three transforms before Achi_Show
			// starts.
			gui.CustomTransforms = new Transform[] { new GameObject("t0").transform, new GameObject("t1").transform, new GameObject("t2").transform };
			go.AddComponent<Achi_Show>();
		});

		for (int i = 0; i < 5; i++)
			Player.TrackPosition[i] = 0;
		Player.SaveGame.TotalRaces = 5;
		ACHIEVEMENTS[] won = { ACHIEVEMENTS.first1, ACHIEVEMENTS.races1, ACHIEVEMENTS.car1 };
		int prizes = 0;
		foreach (ACHIEVEMENTS a in won)
			prizes += int.Parse(DrakkarText.Tables["Prizes"][(int)a]["<prize>"]);
		// Rows out of enum order: first1 and first2 change places, each with its prize.
		foreach (string table in new[] { "Achievements", "Prizes" })
		{
			Dictionary<string, string>[] rows = (Dictionary<string, string>[])DrakkarText.Tables[table].Clone();
			rows[0] = DrakkarText.Tables[table][1];
			rows[1] = DrakkarText.Tables[table][0];
			DrakkarText.Tables[table] = rows;
		}
		try
		{
			Achievements.CheckWinsAndRecords();
			// The second check must not pay again, and first2 is not won.
			Achievements.CheckWinsAndRecords();

			foreach (ACHIEVEMENTS a in won)
				Assert.True(Achievements.achievements[(int)a]);
			Assert.Equal(prizes, Player.SaveGame.Skills.Bananas);
			Assert.False(Achievements.achievements[(int)ACHIEVEMENTS.first2]);

			Engine.Frame();
			Assert.Equal("Winner", gui.GetSprite("icona").Text);
			Engine.Frames(240);
			Assert.Equal("Rookie", gui.GetSprite("icona").Text);
			Engine.Frames(240);
			// The queued popups show one at a time, each for 240 frames, in the order they were
			// won, and then the popup hides.
			Assert.Equal("Buggy Driver", gui.GetSprite("icona").Text);
			Engine.Frames(240);
			Assert.False(gui.gameObject.activeSelf);
		}
		finally
		{
			// Clearing the tables drops the swapped rows, so later tests load the text again.
			DrakkarText.Tables.Clear();
		}
	}

	[Fact]
	public void SkillStepsAreBoughtUntilTheBananasRunOut()
	{
		string file = NewGame();
		GameObject stats = null;
		Engine.Build(delegate { stats = Scenes.StatsGui(null); });
		Engine.Frame();
		Assert.False(stats.activeSelf);

		Player.SaveGame.Skills.Bananas = 260;
		// 260 bananas are enough for at least one step.
		Assert.True(Stats_SC.CanIncreaseSkills());
		Stats_SC.Show(stats.GetComponent<Stats_SC>());
		Engine.Frame();
		DrakkarGUI gui = stats.GetComponent<DrakkarGUI>();
		for (int i = 0; i < 3; i++)
			Tap(gui.GetSprite("MaxSpeed"));

		Assert.Equal(10, Player.SaveGame.Skills.Bananas);
		Assert.Equal(0.2f, Player.SaveGame.Skills.MaxSpeed, 4);
		// Two steps leave 10 bananas and a MaxSpeed of 0.2; the third tap buys nothing.
		Assert.Equal("2/10 200", gui.GetSprite("MaxSpeed").Text);
		Assert.False(Stats_SC.CanIncreaseSkills());
		// Setting the file path again makes PlayerPrefs read the file, which shows that the spend
		// was saved.
		PlayerPrefs.FilePath = file;
		Assert.Equal(10, PlayerPrefs.GetInt("Skills.Bananas"));

		Tap(gui.GetSprite("StatsBack"));
		Assert.False(stats.activeSelf);
	}
}
