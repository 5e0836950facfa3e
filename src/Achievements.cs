/*
 * Keeps achievement unlock state and turns saved player counters into unlocks. The flag set and
 * the GiD table share one index, the integer value of an ACHIEVEMENTS member. Each Check method
 * compares counters with fixed thresholds and calls Achi_Show.Set for every tier reached. Set
 * returns false and does nothing else when the flag is already set, so repeated checks only act on
 * new tiers.
 */
using UnityEngine;
using System.Collections;
using Drakkar;

public static class Achievements
{
	/// <summary>
	/// Capacity is 256 flags. Achi_Show.Set reads a flag and sets it before reporting an unlock.
	/// </summary>
	public static Drakkar.BitArray achievements = new Drakkar.BitArray (256);

	public static string bundle = "com.galledex.monkeyracing.gca.";
	/// <summary>
	/// Holds 90 IDs, indices 0 to 89. Set passes GiD[(int)achi] to
	/// PlayGameServices.unlockAchievement, so an achievement index above 89 has no ID here.
	/// </summary>
	public static string[] GiD = {
		"ACHIEVEMENT_ID_00", //0
		"ACHIEVEMENT_ID_01",
		"ACHIEVEMENT_ID_02",
		"ACHIEVEMENT_ID_03",
		"ACHIEVEMENT_ID_04",
		
		"ACHIEVEMENT_ID_05", //5
		"ACHIEVEMENT_ID_06",
		"ACHIEVEMENT_ID_07",
		"ACHIEVEMENT_ID_08",
		"ACHIEVEMENT_ID_09",
		
		"ACHIEVEMENT_ID_10", //10
		"ACHIEVEMENT_ID_11",
		"ACHIEVEMENT_ID_12",
		"ACHIEVEMENT_ID_13",
		"ACHIEVEMENT_ID_14",
		
		"ACHIEVEMENT_ID_15", //15
		"ACHIEVEMENT_ID_16",
		"ACHIEVEMENT_ID_17",
		"ACHIEVEMENT_ID_18",
		"ACHIEVEMENT_ID_19",
		
		"ACHIEVEMENT_ID_20", //20
		"ACHIEVEMENT_ID_21",
		"ACHIEVEMENT_ID_22",
		"ACHIEVEMENT_ID_23",
		"ACHIEVEMENT_ID_24",
		
		"ACHIEVEMENT_ID_25", //25
		"ACHIEVEMENT_ID_26",
		"ACHIEVEMENT_ID_27",
		"ACHIEVEMENT_ID_28",
		"ACHIEVEMENT_ID_29",
		
		"ACHIEVEMENT_ID_30", //30
		"ACHIEVEMENT_ID_31",
		"ACHIEVEMENT_ID_32",
		"ACHIEVEMENT_ID_33",
		"ACHIEVEMENT_ID_34",
		
		"ACHIEVEMENT_ID_35", //35
		"ACHIEVEMENT_ID_36",
		"ACHIEVEMENT_ID_37",
		"ACHIEVEMENT_ID_38",
		"ACHIEVEMENT_ID_39",
		
		"ACHIEVEMENT_ID_40", //40
		"ACHIEVEMENT_ID_41",
		"ACHIEVEMENT_ID_42",
		"ACHIEVEMENT_ID_43",
		"ACHIEVEMENT_ID_44",
		
		"ACHIEVEMENT_ID_45", //45
		"ACHIEVEMENT_ID_46",
		"ACHIEVEMENT_ID_47",
		"ACHIEVEMENT_ID_48",
		"ACHIEVEMENT_ID_49",
		
		"ACHIEVEMENT_ID_50", //50
		"ACHIEVEMENT_ID_51",
		"ACHIEVEMENT_ID_52",
		"ACHIEVEMENT_ID_53",
		"ACHIEVEMENT_ID_54",
		
		"ACHIEVEMENT_ID_55", //55
		"ACHIEVEMENT_ID_56",
		"ACHIEVEMENT_ID_57",
		"ACHIEVEMENT_ID_58",
		"ACHIEVEMENT_ID_59",
		
		"ACHIEVEMENT_ID_60", //60
		"ACHIEVEMENT_ID_61",
		"ACHIEVEMENT_ID_62",
		"ACHIEVEMENT_ID_63",
		"ACHIEVEMENT_ID_64",
		
		"ACHIEVEMENT_ID_65", //65
		"ACHIEVEMENT_ID_66",
		"ACHIEVEMENT_ID_67",
		"ACHIEVEMENT_ID_68",
		"ACHIEVEMENT_ID_69",
		
		"ACHIEVEMENT_ID_70", //70
		"ACHIEVEMENT_ID_71",
		"ACHIEVEMENT_ID_72",
		"ACHIEVEMENT_ID_73",
		"ACHIEVEMENT_ID_74",
		
		"ACHIEVEMENT_ID_75", //75
		"ACHIEVEMENT_ID_76",
		"ACHIEVEMENT_ID_77",
		"ACHIEVEMENT_ID_78",
		"ACHIEVEMENT_ID_79",
		
		"ACHIEVEMENT_ID_80", //80
		"ACHIEVEMENT_ID_81",
		"ACHIEVEMENT_ID_82",
		"ACHIEVEMENT_ID_83",
		"ACHIEVEMENT_ID_84",
		
		"ACHIEVEMENT_ID_85", //85
		"ACHIEVEMENT_ID_86",
		"ACHIEVEMENT_ID_87",
		"ACHIEVEMENT_ID_88",
		"ACHIEVEMENT_ID_89"
		
	};

	public static void CheckWinsAndRecords ()
	{
		int i;
		int NWins = 0;
		int NHardWins = 0;
		// A track counts as won when its TrackPosition is 0. Player.TrackPosition and
		// Player.HardTracks must be at least as long as the track list.
		for (i = 0; i < ResourcesList.instance.Tracks.Length; i++) {
			if (Player.TrackPosition [i] == 0) {
				NWins++;
				if (Player.HardTracks [i]) {
					NHardWins++;
				}
			}
		}

		// Tiers are cumulative: 12 wins with 6 on hard tracks sets first1, first2 and hard1.
		if (NWins >= 5) {
			Achi_Show.Set (ACHIEVEMENTS.first1);
		}
		if (NWins >= 10) {
			Achi_Show.Set (ACHIEVEMENTS.first2);
		}
		if (NWins >= 30) {
			Achi_Show.Set (ACHIEVEMENTS.first3);
		}
		if (NWins >= 80) {
			Achi_Show.Set (ACHIEVEMENTS.first4);
		}

		if (NHardWins >= 5) {
			Achi_Show.Set (ACHIEVEMENTS.hard1);
		}
		if (NHardWins >= 10) {
			Achi_Show.Set (ACHIEVEMENTS.hard2);
		}
		if (NHardWins >= 30) {
			Achi_Show.Set (ACHIEVEMENTS.hard3);
		}
		if (NHardWins >= 80) {
			Achi_Show.Set (ACHIEVEMENTS.hard4);
		}

		if (Player.SaveGame.TotalRaces >= 5) {
			Achi_Show.Set (ACHIEVEMENTS.races1);
		}
		if (Player.SaveGame.TotalRaces >= 30) {
			Achi_Show.Set (ACHIEVEMENTS.races2);
		}
		if (Player.SaveGame.TotalRaces >= 150) {
			Achi_Show.Set (ACHIEVEMENTS.races3);
		}

		// Multiplayer race tiers are checked only while the player is both in multiplayer and
		// connected.
		if (Player.Multiplayer && Player.Connected) {
			if (Player.SaveGame.MultiplayerRaces >= 1) {
				Achi_Show.Set (ACHIEVEMENTS.multirace1);
			}
			if (Player.SaveGame.MultiplayerRaces >= 10) {
				Achi_Show.Set (ACHIEVEMENTS.multirace2);
			}
			if (Player.SaveGame.MultiplayerRaces >= 30) {
				Achi_Show.Set (ACHIEVEMENTS.multirace3);
			}
		}

		if (Player.SaveGame.TotalTimeRecords >= 1) {
			Achi_Show.Set (ACHIEVEMENTS.record1);
		}
		if (Player.SaveGame.TotalTimeRecords >= 20) {
			Achi_Show.Set (ACHIEVEMENTS.record2);
		}
		if (Player.SaveGame.TotalTimeRecords >= 50) {
			Achi_Show.Set (ACHIEVEMENTS.record3);
		}

		if (Player.SaveGame.TotalPerfect >= 1) {
			Achi_Show.Set (ACHIEVEMENTS.perfect1);
		}
		if (Player.SaveGame.TotalPerfect >= 5) {
			Achi_Show.Set (ACHIEVEMENTS.perfect2);
		}
		if (Player.SaveGame.TotalPerfect >= 15) {
			Achi_Show.Set (ACHIEVEMENTS.perfect3);
		}
		
		// Sets a car achievement on every call, offset from car1 by car type. CarType 2 gives car1
		// + 2, so car achievements must be consecutive in the enum.
		Achi_Show.Set ((ACHIEVEMENTS)(Player.SaveGame.Customization.CarType + (int)ACHIEVEMENTS.car1));
	}

	public static void CheckCombat ()
	{
		// Four tiers, at 5, 150, 400 and 800 combats.
		if (Player.SaveGame.TotalCombat >= 5) {
			Achi_Show.Set (ACHIEVEMENTS.combat1);
		}
		if (Player.SaveGame.TotalCombat >= 150) {
			Achi_Show.Set (ACHIEVEMENTS.combat2);
		}
		if (Player.SaveGame.TotalCombat >= 400) {
			Achi_Show.Set (ACHIEVEMENTS.combat3);
		}
		if (Player.SaveGame.TotalCombat >= 800) {
			Achi_Show.Set (ACHIEVEMENTS.combat4);
		}
	}

	public static void CheckMaxSpeed (float speed)
	{
		// The raw speed is scaled by SPEED_UNIT before any comparison. A scaled speed of 310 sets
		// maxspeed1 and maxspeed2.
		speed *= GameManager_SC.SPEED_UNIT;

		if (speed >= 260) {
			Achi_Show.Set (ACHIEVEMENTS.maxspeed1);
		}
		if (speed >= 300) {
			Achi_Show.Set (ACHIEVEMENTS.maxspeed2);
		}
		if (speed >= 330) {
			Achi_Show.Set (ACHIEVEMENTS.maxspeed3);
		}
		if (speed >= 360) {
			Achi_Show.Set (ACHIEVEMENTS.maxspeed4);
		}
	}

	public static void CheckStats ()
	{
		// Skills are compared as fractions. The top tier needs 0.98 or more, so MaxSpeed 0.6 sets
		// speed1 and speed2 only.
		if (Player.SaveGame.Skills.MaxSpeed >= 0.25f) {
			Achi_Show.Set (ACHIEVEMENTS.speed1);
		}
		if (Player.SaveGame.Skills.MaxSpeed >= 0.50f) {
			Achi_Show.Set (ACHIEVEMENTS.speed2);
		}
		if (Player.SaveGame.Skills.MaxSpeed >= 0.98f) {
			Achi_Show.Set (ACHIEVEMENTS.speed3);
		}

		if (Player.SaveGame.Skills.Acceleration >= 0.25f) {
			Achi_Show.Set (ACHIEVEMENTS.accel1);
		}
		if (Player.SaveGame.Skills.Acceleration >= 0.50f) {
			Achi_Show.Set (ACHIEVEMENTS.accel2);
		}
		if (Player.SaveGame.Skills.Acceleration >= 0.98f) {
			Achi_Show.Set (ACHIEVEMENTS.accel3);
		}
	
		if (Player.SaveGame.Skills.Stability >= 0.25f) {
			Achi_Show.Set (ACHIEVEMENTS.stability1);
		}
		if (Player.SaveGame.Skills.Stability >= 0.50f) {
			Achi_Show.Set (ACHIEVEMENTS.stability2);
		}
		if (Player.SaveGame.Skills.Stability >= 0.98f) {
			Achi_Show.Set (ACHIEVEMENTS.stability3);
		}
		
		if (Player.SaveGame.Skills.Grip >= 0.25f) {
			Achi_Show.Set (ACHIEVEMENTS.grip1);
		}
		if (Player.SaveGame.Skills.Grip >= 0.50f) {
			Achi_Show.Set (ACHIEVEMENTS.grip2);
		}
		if (Player.SaveGame.Skills.Grip >= 0.98f) {
			Achi_Show.Set (ACHIEVEMENTS.grip3);
		}
	}

	public static void CheckShieldDamage ()
	{
		// Three tiers, at 1, 10 and 50 units of shield damage.
		if (Player.SaveGame.TotalShieldDamage >= 1) {
			Achi_Show.Set (ACHIEVEMENTS.shield1);
		}
		if (Player.SaveGame.TotalShieldDamage >= 10) {
			Achi_Show.Set (ACHIEVEMENTS.shield2);
		}
		if (Player.SaveGame.TotalShieldDamage >= 50) {
			Achi_Show.Set (ACHIEVEMENTS.shield3);
		}
	}

	public static void CheckRespawn ()
	{
		// Three tiers, at 1, 50 and 300 respawns.
		if (Player.SaveGame.TotalRespawn >= 1) {
			Achi_Show.Set (ACHIEVEMENTS.respawn1);
		}
		if (Player.SaveGame.TotalRespawn >= 50) {
			Achi_Show.Set (ACHIEVEMENTS.respawn2);
		}
		if (Player.SaveGame.TotalRespawn >= 300) {
			Achi_Show.Set (ACHIEVEMENTS.respawn3);
		}
	}

	public static void CheckObstacles ()
	{
		// Three tiers, at 10, 150 and 500 obstacles.
		if (Player.SaveGame.TotalObstacles >= 10) {
			Achi_Show.Set (ACHIEVEMENTS.obstacle1);
		}
		if (Player.SaveGame.TotalObstacles >= 150) {
			Achi_Show.Set (ACHIEVEMENTS.obstacle2);
		}
		if (Player.SaveGame.TotalObstacles >= 500) {
			Achi_Show.Set (ACHIEVEMENTS.obstacle3);
		}
	}

	public static void CheckUnlockedTracks (int tr)
	{
		// The argument is treated as a zero-based index, so tr 4 becomes 5 and sets track1.
		tr++;
		if (tr >= 5) {
			Achi_Show.Set (ACHIEVEMENTS.track1);
		}
		if (tr >= 20) {
			Achi_Show.Set (ACHIEVEMENTS.track2);
		}
		if (tr >= 40) {
			Achi_Show.Set (ACHIEVEMENTS.track3);
		}
		if (tr >= 75) {
			Achi_Show.Set (ACHIEVEMENTS.track4);
		}
	}

	public static void CheckBoss (int boss)
	{
		// The boss number is an offset from boss1: boss 0 sets boss1, and boss 2 sets boss1 + 2.
		Achi_Show.Set ((ACHIEVEMENTS)((int)ACHIEVEMENTS.boss1 + boss));
	}

	public static void CheckNOS ()
	{
		// Three tiers, at 1, 300 and 700 uses.
		if (Player.SaveGame.TotalNOS >= 1) {
			Achi_Show.Set (ACHIEVEMENTS.nos1);
		}
		if (Player.SaveGame.TotalNOS >= 300) {
			Achi_Show.Set (ACHIEVEMENTS.nos2);
		}
		if (Player.SaveGame.TotalNOS >= 700) {
			Achi_Show.Set (ACHIEVEMENTS.nos3);
		}
	}

	public static void CheckMultiplayerWin ()
	{
		// Three tiers, at 1, 10 and 30 multiplayer victories.
		if (Player.SaveGame.MultiplayerVictories >= 1) {
			Achi_Show.Set (ACHIEVEMENTS.multiwin1);
		}
		if (Player.SaveGame.MultiplayerVictories >= 10) {
			Achi_Show.Set (ACHIEVEMENTS.multiwin2);
		}
		if (Player.SaveGame.MultiplayerVictories >= 30) {
			Achi_Show.Set (ACHIEVEMENTS.multiwin3);
		}
	}
}
