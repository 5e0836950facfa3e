using System;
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

	public static void Init()
	{
		throw new NotImplementedException();
	}

	public static void Save()
	{
		throw new NotImplementedException();
	}

	public static void SaveTutorials()
	{
		throw new NotImplementedException();
	}

	public static int LevelBananas(int level)
	{
		throw new NotImplementedException();
	}

	public static bool IsCarLocked(int carType, int model)
	{
		throw new NotImplementedException();
	}

	public static void UnlockCar(int carType, int model)
	{
		throw new NotImplementedException();
	}

	public static int NextUnlockedCarType(int carType)
	{
		throw new NotImplementedException();
	}

	public static int NextUnlockedModel(int carType, int model)
	{
		throw new NotImplementedException();
	}

	public static float CalculateAISkills(AnimationCurve progression)
	{
		throw new NotImplementedException();
	}

	public static void ShowLeaderboard()
	{
		throw new NotImplementedException();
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
