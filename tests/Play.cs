using System;
using System.IO;
using Example;
using UnityEngine;

/// <summary>
/// A race started as a player starts it: the main menu's Play, the track's icon, the garage's
/// Confirm (where the game checks MainMenu_SC.isPirated).
/// </summary>
public static class Play
{
	/// <summary>A new save game in a file of its own, the garage's tutorial seen.</summary>
	public static void NewSave(string name)
	{
		Host.Setup();
		PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), name + "-" + Guid.NewGuid() + ".txt");
		Player.TrackPosition = null;
		Player.Init();
		Player.Tutorials[(int)TUTORIALS.CUSTOMIZATION] = true;
	}

	/// <summary>From the main menu to the race of a level (0 is Track1), up to the race's first frame.</summary>
	public static GameManager_SC Race(int level)
	{
		Engine.LoadLevel(Scenes.MainMenu);
		Engine.Frame();
		Host.Run("tap Play");
		return Confirm("tap Track" + (level + 1));
	}

	/// <summary>A tap that opens the garage, then Confirm and the frames up to the race's first.</summary>
	public static GameManager_SC Confirm(string tap)
	{
		Host.Run(tap);
		Engine.Frames(20);
		Host.Run("tap Confirm");
		for (int i = 0; i < 500 && Application.loadedLevelName == Scenes.MainMenu; i++)
			Engine.Frame();
		Engine.Frame();
		return GameManager_SC.instance;
	}
}
