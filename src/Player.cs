using System;
using System.Reflection;
using UnityEngine;
using Drakkar;

/// <summary>
/// The player's saved game and the state that goes from one scene to the next.
/// </summary>
public static class Player
{
	public static SaveGame_Data SaveGame;
	public static int[] TrackPosition;
	public static float[] TrackTime;
	public static Drakkar.BitArray LockedTracks;
	public static Drakkar.BitArray HardTracks;
	public static Drakkar.BitArray Tutorials;
	public static BossPresence[] BossList;
	public static Customization_Set[] RunnersCustom = new Customization_Set[4];
	public static Customization_Set OtherPlayerCustom;

	public static bool Multiplayer;
	public static bool Connected;
	public static bool GCMultiplayer;
	public static bool WifiMultiplayer;
	public static bool isServer;
	public static bool ClientReady;
	public static int LocalPlayer;
	public static int RemotePlayer = 1;
	public static bool LoadLevelFromPlayer;
	public static bool SendToLevelSelect;
	public static bool OtherCarFinished;

	/// <summary>
	/// One bit per model of each car type; set = locked.
	/// </summary>
	internal static Drakkar.BitArray[] LockedCars;

	/// <summary>
	/// Loads the saved game, or starts a new one; runs once, until TrackPosition is cleared.
	/// </summary>
	public static void Init()
	{
		if (TrackPosition != null)
			return;

		ResourcesList.Load();
		ResourcesList r = ResourcesList.instance;
		int n = r.Tracks.Length;
		TrackPosition = new int[n];
		TrackTime = new float[n];
		LockedTracks = new Drakkar.BitArray(n);
		HardTracks = new Drakkar.BitArray(n);
		Tutorials = new Drakkar.BitArray(8);
		BossList = new BossPresence[n];
		for (int i = 0; i < n; i++)
		{
			// 10 = no result, 1000000 = no time; only the first group of five tracks starts open.
			TrackPosition[i] = PlayerPrefs.GetInt("TrackPosition" + i, 10);
			TrackTime[i] = PlayerPrefs.GetFloat("TrackTime" + i, 1000000f);
			LockedTracks[i] = i >= 5;
			BossList[i].BossPresent = r.Tracks[i].Boss >= 0;
			BossList[i].BossNumber = r.Tracks[i].Boss;
		}
		LockedTracks.FromString(PlayerPrefs.GetString("LockedTracks"));
		HardTracks.FromString(PlayerPrefs.GetString("HardTracks"));
		Tutorials.FromString(PlayerPrefs.GetString("Tutorials"));
		Achievements.achievements.FromString(PlayerPrefs.GetString("Achievements", new string('0', Achievements.achievements.Lenght)));

		LockedCars = new Drakkar.BitArray[r.CarTypes.Length];
		for (int t = 0; t < LockedCars.Length; t++)
		{
			LockedCars[t] = new Drakkar.BitArray(r.CarTypes[t].Models.Length);
			foreach (int m in r.CarTypes[t].Locked)
				LockedCars[t][m] = true;
			LockedCars[t].FromString(PlayerPrefs.GetString("LockedCars" + t));
		}

		SaveGame = new SaveGame_Data();
		SaveGame.Options.Difficulty = DIFFICULTY.Normal;
		SaveGame.Options.HighQuality = true;
		SaveGame.Options.Music = SaveGame.Options.Sfx = 1f;
		SaveGame.Customization.Name = string.Empty;
		SaveGame = (SaveGame_Data)Read(SaveGame, string.Empty);
	}

	public static void Save()
	{
		Write(SaveGame, string.Empty);
		for (int i = 0; i < TrackPosition.Length; i++)
		{
			PlayerPrefs.SetInt("TrackPosition" + i, TrackPosition[i]);
			PlayerPrefs.SetFloat("TrackTime" + i, TrackTime[i]);
		}
		PlayerPrefs.SetString("LockedTracks", LockedTracks.ToString());
		PlayerPrefs.SetString("HardTracks", HardTracks.ToString());
		PlayerPrefs.SetString("Achievements", Achievements.achievements.ToString());
		for (int t = 0; t < LockedCars.Length; t++)
			PlayerPrefs.SetString("LockedCars" + t, LockedCars[t].ToString());
		SaveTutorials();
	}

	public static void SaveTutorials()
	{
		PlayerPrefs.SetString("Tutorials", Tutorials.ToString());
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Each field of a saved struct is a key of its own ("Skills.Bananas"); a missing key keeps the
	/// value the struct already has.
	/// </summary>
	static object Read(object o, string key)
	{
		foreach (FieldInfo f in o.GetType().GetFields())
		{
			string k = key + f.Name;
			object v = f.GetValue(o);
			if (f.FieldType == typeof(float))
				v = PlayerPrefs.GetFloat(k, (float)v);
			else if (f.FieldType == typeof(string))
				v = PlayerPrefs.GetString(k, (string)v);
			else if (f.FieldType.IsEnum)
				v = Enum.ToObject(f.FieldType, PlayerPrefs.GetInt(k, Convert.ToInt32(v)));
			else if (f.FieldType.IsPrimitive)
				v = Convert.ChangeType(PlayerPrefs.GetInt(k, Convert.ToInt32(v)), f.FieldType);
			else
				v = Read(v, k + ".");
			f.SetValue(o, v);
		}
		return o;
	}

	static void Write(object o, string key)
	{
		foreach (FieldInfo f in o.GetType().GetFields())
		{
			string k = key + f.Name;
			object v = f.GetValue(o);
			if (f.FieldType == typeof(float))
				PlayerPrefs.SetFloat(k, (float)v);
			else if (f.FieldType == typeof(string))
				PlayerPrefs.SetString(k, (string)v ?? string.Empty);
			else if (f.FieldType.IsEnum || f.FieldType.IsPrimitive)
				PlayerPrefs.SetInt(k, Convert.ToInt32(v));
			else
				Write(v, k + ".");
		}
	}

	public static int LevelBananas(int level)
	{
		return ResourcesList.instance.Tracks[level].Bananas;
	}

	public static bool IsCarLocked(int carType, int model)
	{
		return LockedCars[carType][model];
	}

	public static void UnlockCar(int carType, int model)
	{
		LockedCars[carType][model] = false;
	}

	/// <summary>
	/// The first type from carType on (wrapping around) with an unlocked model.
	/// </summary>
	public static int NextUnlockedCarType(int carType)
	{
		for (int i = 0; i < LockedCars.Length; i++)
		{
			int t = (carType + i) % LockedCars.Length;
			if (!IsCarLocked(t, NextUnlockedModel(t, 0)))
				return t;
		}
		return carType;
	}

	/// <summary>
	/// The first unlocked model from model on (wrapping around); model itself if all are locked.
	/// </summary>
	public static int NextUnlockedModel(int carType, int model)
	{
		int n = LockedCars[carType].Lenght;
		for (int i = 0; i < n; i++)
		{
			if (!IsCarLocked(carType, (model + i) % n))
				return (model + i) % n;
		}
		return model;
	}

	/// <summary>
	/// The AI's skill at the player's progress: the curve read at the fraction of tracks won.
	/// </summary>
	public static float CalculateAISkills(AnimationCurve progression)
	{
		int won = 0;
		foreach (int p in TrackPosition)
		{
			if (p == 0)
				won++;
		}
		return progression.Evaluate((float)won / TrackPosition.Length);
	}

	public static void ShowLeaderboard()
	{
		PlayGameServices.showLeaderboards();
	}
}

[Serializable]
public struct SaveGame_Data
{
	public GlobalSettings Options;
	public Skills_Data Skills;
	public int CurrentLevel;
	public Customization_Set Customization;
	public int TotalRaces;
	public int MultiplayerRaces;
	public int MultiplayerVictories;
	public int TotalTimeRecords;
	public int TotalPerfect;
	public int TotalCombat;
	public int TotalShieldDamage;
	public int TotalRespawn;
	public int TotalObstacles;
	public int TotalNOS;
}

[Serializable]
public struct Skills_Data
{
	public int Bananas;
	public float MaxSpeed;
	public float Acceleration;
	public float Stability;
	public float Grip;
}
