/*
 * Plain data definitions with no behaviour: game settings and difficulty, boss state, achievement
 * identifiers, two numbered sets of network message opcodes, and enums for customization choices,
 * sound channels, track pieces, props, track themes, tutorials and road bonuses.
 */
using UnityEngine;

public enum DIFFICULTY 
{
	Easy,
	Normal,
	Hard,
}

/// <summary>
/// A default GlobalSettings has Difficulty Easy, both flags false and Music and Sfx at 0, because
/// Easy is the zero value of DIFFICULTY.
/// </summary>
public struct GlobalSettings
{
	public DIFFICULTY Difficulty;
	public bool TiltToSteer;
	public bool HighQuality;
	public float Music;
	public float Sfx;
}

public struct BossPresence {
	public bool BossPresent;
	public int BossNumber;
};

public enum ACHIEVEMENTS {
	first1,
	first2,
	first3,
	first4,
	hard1,
	hard2,
	hard3,
	hard4,
	combat1,
	combat2,
	combat3,
	combat4,
	record1,
	record2,
	record3,
	maxspeed1,
	maxspeed2,
	maxspeed3,
	maxspeed4,
	speed1,
	speed2,
	speed3,
	accel1,
	accel2,
	accel3,
	stability1,
	stability2,
	stability3,
	grip1,
	grip2,
	grip3,
	shield1,
	shield2,
	shield3,
	perfect1,
	perfect2,
	perfect3,
	respawn1,
	respawn2,
	respawn3,
	obstacle1,
	obstacle2,
	obstacle3,
	track1,
	track2,
	track3,
	track4,
	boss1,
	boss2,
	boss3,
	boss4,
	boss5,
	boss6,
	boss7,
	boss8,
	boss9,
	boss10,
	boss11,
	boss12,
	boss13,
	boss14,
	boss15,
	boss16,
	boss17,
	boss18,
	races1,
	races2,
	races3,
	nos1,
	nos2,
	nos3,
	car1,
	car2,
	car3,
	car4,
	car5,
	car6,
	car7,
	car8,
	car9,
	car10,
	car11,
	car12,
	multirace1,
	multirace2,
	multirace3,
	multiwin1,
	multiwin2,
	multiwin3,
	/// <summary>
	/// Last entry, so its value equals the number of achievements (89) and can size arrays.
	/// </summary>
	ACHIEVEMENT_NUM,
};

/// <summary>
/// Values run from 0 in declaration order, so OPCODES_NUM equals the opcode count, 6.
/// </summary>
public enum MSG_OPCODES {
    MPImTheServer = 0,
    MPGetCustomData,
    MPGetRunnerData,
    MPLoadMap,
    GCDisconnected,
    GCSetClientName,
    OPCODES_NUM
};

/// <summary>
/// Here MPLoadMap is 2 and GCDisconnected is 10, unlike 3 and 4 in MSG_OPCODES, so same-named
/// members of the two enums are not interchangeable as numbers; OPCODES_NUM here is 11.
/// </summary>
public enum MSG_OPCODES_RACE {
    MPTaunt = 0,
    MPMenu,
    MPLoadMap,
    MPFinished,
    MPPause,
    MPUnpause,
    MPBonus,
	MPReadyForRace,
	MPAllCarsFByte,
	MPCarFByte,
	GCDisconnected,
    OPCODES_NUM
};

public enum SELECTIONTYPE
{
	COLOR1,
	COLOR2,
	TYPE,
	MODEL,
	WHEELS,
	SKIN,
	PROP
};

public enum SOUND_CHANNEL
{
	ENGINE,
	SKIDS,
	OFFROAD,
	NOS,
	FAF
};

public enum CHUNK_TYPE
{
	NORMAL,
	CURVE_L,
	CURVE_R,
	START_UPHILL,
	END_UPHILL,
	START_DOWNHILL,
	END_DOWNHILL,
	UPHILL,
	DOWNHILL,
	TUNNEL,
	UPHILL_L,
	UPHILL_R,
	DOWNHILL_L,
	DOWNHILL_R,
	TUNNEL_START,
	TUNNEL_END,
	TUNNEL_L,
	TUNNEL_R
};

public enum PROPS_TYPE
{
	OUTER,
	MIDDLE,
	INNER,
	TRACK
}

public enum TRACK_TYPE
{
	COUNTRY_CLEAR,
	COUNTRY_SUNSET,
	COUNTRY_NIGHT,
	COUNTRY_FOG_DAY,
	COUNTRY_FOG_NIGHT,
	MOON,
	NEBULA,
	DESERT_CLEAR,
	DESERT_NIGHT,
	DESERT_SUNSET,
	DESERT_SAND,
	DESERT_FOG
}

public enum TUTORIALS
{
	CUSTOMIZATION,
	STATS,
	RACING,
	BONUSES,
	TILTING,
	RACE_JOYPAD,
	WARNING,
	CAMERA_CHANGE
}

/// <summary>
/// NONE is the zero value, so an unset ROAD_BONUS field reads as no bonus.
/// </summary>
public enum ROAD_BONUS {
	NONE,
	SPEED,
	SHIELD,
	MISSILE,
	WAVE,
	BANANA
}
