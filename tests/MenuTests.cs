/*
 * Drives the main menu through the Host's taps, keys and axes and checks the level select, the
 * track icons, the garage and the achievements list against the save data. NewMenu starts a new
 * save, loads the menu scene and runs one frame; each test then sets Player fields before tapping
 * Play, so the level select is built from those values. Focus is checked on the D_DrakkarGUI
 * table, which shows which layer receives input after an overlay closes.
 */
using UnityEngine;
using Drakkar;
using Example;
using Xunit;

public class MenuTests
{
	static void NewMenu()
	{
		Play.NewSave("menu");
		Engine.LoadLevel(Scenes.MainMenu);
		Engine.Frame();
	}

	[Fact]
	public void WinningAGroupOfFiveOpensTheNextFiveWithAnAlert()
	{
		NewMenu();
		for (int i = 0; i < 5; i++)
			Player.TrackPosition[i] = 2;
		Host.Run("tap Play");
		// Second place is no win on the boss track.
		Assert.True(Player.LockedTracks[5]);
		Assert.False(Confirm_SC.visible);

		Host.Run("tap LevelsBack");
		// A first place on track 4 wins the group, which unlocks tracks 5 to 9, shows an alert and
		// grants the track1 achievement.
		Player.TrackPosition[4] = 0;
		Host.Run("tap Play");
		for (int i = 5; i < 10; i++)
			Assert.False(Player.LockedTracks[i]);
		Assert.True(Confirm_SC.visible);
		Assert.True(Achievements.achievements[(int)ACHIEVEMENTS.track1]);
		Assert.False(MainMenu_SC.instance.iconList[5].Lock.activeSelf);

		// Back closes the alert only: the level select under it had no focus.
		Host.Run("key escape");
		Assert.False(Confirm_SC.visible);
		Assert.True(MainMenu_SC.instance.LevelGroup.activeSelf);
		Assert.True(D_DrakkarGUI.Table["SelectLevelGUI"].Focus);
		// Ten '0' characters mean that every one of the ten tracks is now saved as unlocked.
		Assert.Equal(new string('0', 10), PlayerPrefs.GetString("LockedTracks"));
	}

	[Fact]
	public void TheLevelSelectsDotsShowItsPagesAndFollowADrag()
	{
		NewMenu();
		Host.Run("tap Play");
		Engine.Frame();
		Assert.Equal(1, Host.FindSprite("Page1").CurrentState);
		// Page dots exist for two pages only, and the first dot is lit.
		Assert.True(Host.FindSprite("Page2") != null && Host.FindSprite("Page3") == null);

		// Dragged left by most of a page, the pages snap to the second one.
		Vector3 p = new Vector3(Screen.width * 0.8f, Screen.height * 0.5f, 0);
		Input.SetTouch(p, true);
		Engine.Frame();
		// The drag starts at 80% of the width and moves 60% of the width to the left; after the
		// release and two frames the second dot is lit and the first is not.
		p.x -= Screen.width * 0.6f;
		Input.SetTouch(p, true);
		Engine.Frame();
		Input.SetTouch(p, false);
		Engine.Frames(2);
		Assert.Equal(0, Host.FindSprite("Page1").CurrentState);
		Assert.Equal(1, Host.FindSprite("Page2").CurrentState);
	}

	[Fact]
	public void ATrackIconShowsTheSavedResult()
	{
		NewMenu();
		Player.TrackPosition[1] = 1;
		Player.TrackTime[1] = 75.5f;
		Player.HardTracks[1] = true;
		Player.TrackPosition[2] = 6;
		Host.Run("tap Play");

		TrackIconGenerator[] icons = MainMenu_SC.instance.iconList;
		Assert.Equal("2", icons[1].LevelNumber.Text);
		Assert.Equal(Mathf.FloorToInt(icons[1].track.RoadLength) + " mt", icons[1].TrackLength.Text);
		// 75.5 s is shown as 01:15:50, that is minutes, seconds and hundredths.
		Assert.Equal("01:15:50", icons[1].TimeText.Text);
		Assert.True(icons[1].Cup.activeSelf && icons[1].Hard.activeSelf && !icons[1].Flag.activeSelf);
		Assert.Equal("2", icons[1].CupText.Text);
		Assert.True(icons[2].Flag.activeSelf && !icons[2].Cup.activeSelf);
		// A saved position is shown as one more than its value: position 1 gives a cup with "2",
		// position 6 gives a flag with "7".
		Assert.Equal("7", icons[2].FlagText.Text);
		Assert.True(!icons[0].Cup.activeSelf && !icons[0].Flag.activeSelf);
		// Icon 0 keeps the new save's values, so it shows neither a cup nor a flag and its time
		// shows dashes.
		Assert.Equal("--:--:--", icons[0].TimeText.Text);
		Assert.True(icons[5].Lock.activeSelf && !icons[4].Lock.activeSelf);
	}

	[Fact]
	public void ConfirmSavesTheLookAndLoadsTheTrackUnlessTheCarIsLocked()
	{
		NewMenu();
		Host.Run("tap Play");
		Host.Run("tap Track6");
		Engine.Frames(20);
		// Track6 is locked in a new save, so tapping it must not open the garage.
		Assert.False(MainMenu_SC.instance.CustomizationGroup.activeSelf);

		Host.Run("tap Track2");
		Engine.Frames(20);
		CustomizeCar cc = CustomizeCar.instance;
		Assert.True(cc.gui.gameObject.activeInHierarchy);
		cc.Car.Customization.CarType = 1;
		cc.Car.Customization.Model = 1;
		Host.Run("tap Confirm");
		Engine.Frames(100);
		// Type 1 model 1 is locked in a new save, so Confirm must not leave the menu scene.
		Assert.Equal(Scenes.MainMenu, Application.loadedLevelName);

		cc.Car.Customization.Model = 0;
		Host.Run("tap Color2");
		Host.Run("slide cursor 1");
		Host.Run("tap Confirm");
		Engine.Frames(100);
		Assert.Equal(1, Player.SaveGame.CurrentLevel);
		Assert.Equal(ResourcesList.instance.Colors.Length - 1, PlayerPrefs.GetInt("Customization.Color2"));
		// With the slider at 1, the saved colour is the last index of Colors; Track2 is index 1,
		// so its map is the scene that loads.
		Assert.Equal(ResourcesList.GetMapNameFromTrack(1), Application.loadedLevelName);
	}

	[Fact]
	public void AfterBackTheGarageReopensOnTheSavedLooksSelectionAndName()
	{
		NewMenu();
		Host.Run("tap Play");
		Host.Run("tap Track1");
		Engine.Frames(20);
		Host.Run("tap Type");
		Host.Run("slide cursor 0.5");
		Host.Run("tap Prop");
		Host.Run("slide cursor 1");
		Assert.Equal("Truck", Host.FindSprite("CarName").Text);
		Host.Run("tap Back");
		Engine.Frames(80);

		Host.Run("tap Track1");
		Engine.Frames(20);
		// Back throws the unsaved changes away: on reopening, the car name and the prop come from
		// the save, not from the edits made before Back.
		Assert.Equal("Buggy", Host.FindSprite("CarName").Text);
		Host.Run("tap Confirm");
		Assert.Equal(0, Player.SaveGame.Customization.MonkeyProp);
	}

	[Fact]
	public void TheAchievementsListCountsScrollsShowsTheLeaderboardAndGivesBackTheFocus()
	{
		NewMenu();
		Achievements.achievements[(int)ACHIEVEMENTS.first1] = true;
		Host.Run("tap Achievements");
		Assert.False(D_DrakkarGUI.Table["MainMenu"].Focus);
		// The count shows the won achievements out of 89, and only the won row has its icon
		// enabled.
		Assert.Equal("1/89", Host.FindSprite("Count").Text);
		Assert.True(AchieView.items[0].icon.enabled && !AchieView.items[1].icon.enabled);

		Transform scroller = AchieView.instance.scroller;
		float y = scroller.localPosition.y;
		Vector3 p = Host.FindSprite("viewport").Position;
		Input.SetTouch(p, true);
		Engine.Frame();
		// A drag of 15 units upward must move the scroller up.
		Input.SetTouch(p + new Vector3(0, 15, 0), true);
		Engine.Frame();
		Input.SetTouch(p, false);
		Engine.Frame();
		Assert.True(scroller.localPosition.y > y);

		int shown = PlayGameServices.leaderboardsShown;
		Host.Run("tap Leaderboard");
		// The counter checks that the leaderboard call was made once, without any service behind
		// it.
		Assert.Equal(shown + 1, PlayGameServices.leaderboardsShown);
		Host.Run("tap Exit");
		Assert.False(AchieView.instance.gameObject.activeSelf);
		Assert.True(D_DrakkarGUI.Table["MainMenu"].Focus);
	}

	static void Push(string axis, float value)
	{
		// The axis is held for one frame and released for one frame, so each push is a separate
		// edge for the pad navigation.
		Input.SetAxis(axis, value);
		Engine.Frame();
		Input.SetAxis(axis, 0f);
		Engine.Frame();
	}

	[Fact]
	public void APadSelectsATrackOnTheShownPageAndOpensItUnlessItIsLocked()
	{
		NewMenu();
		Input.SetJoystickNames("Gamepad");
		// Sixty frames let the polling detect the new pad before any input is sent.
		Engine.Frames(60);
		Host.Run("tap Play");
		TrackIconGenerator[] icons = MainMenu_SC.instance.iconList;
		Push("Horizontal", 1f);
		// Pushing right from the first icon selects icon 6, which is locked, so button 0 must
		// leave the garage closed.
		Assert.True(icons[6].Selector.activeSelf && !icons[0].Selector.activeSelf);
		Host.Run("key joystick button 0");
		Engine.Frames(20);
		Assert.False(MainMenu_SC.instance.CustomizationGroup.activeSelf);

		Push("Horizontal", -1f);
		Push("Vertical", 1f);
		Assert.True(icons[1].Selector.activeSelf && !icons[0].Selector.activeSelf);
		Host.Run("key joystick button 0");
		Engine.Frames(20);
		Assert.True(MainMenu_SC.instance.CustomizationGroup.activeSelf);
		Assert.Equal(1, Player.SaveGame.CurrentLevel);
	}

	[Fact]
	public void APadMovesTheMenusSelectionAndConfirmsIt()
	{
		NewMenu();
		Input.SetJoystickNames("Gamepad");
		Engine.Frames(60);
		Push("Vertical", 1f);
		Push("Vertical", 1f);
		// Two downward pushes move the main menu's selection from 0 to 2, and button 0 opens
		// Options.
		Assert.Equal(2, D_DrakkarGUI.Table["MainMenu"].currentSelected);
		Host.Run("key joystick button 0");
		Assert.True(D_DrakkarGUI.Table["Options"].gameObject.activeSelf);
	}
}
