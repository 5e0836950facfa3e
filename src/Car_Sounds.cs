using System;
using UnityEngine;
using Drakkar;

/// <summary>
/// A car's sounds; ENGINE1, SKIDS and OFFROAD are the channels the looping ones play on.
/// </summary>
[Serializable]
public class Car_Sounds
{
	public const int ENGINE1 = (int)SOUND_CHANNEL.ENGINE;
	public const int SKIDS = (int)SOUND_CHANNEL.SKIDS;
	public const int OFFROAD = (int)SOUND_CHANNEL.OFFROAD;

	public SoundFX EngineRun;
	public AnimationCurve EngineSoundCurve;
	public SoundFX Skids;
	public SoundFX Offroad;
	public SoundFX NOS;
	public SoundFX Burst;
	public SoundFX[] MonkeyNOS;
	public SoundFX Bonus;
	public SoundFX RocketLaunch;
	public SoundFX WaveShot;
	public SoundFX[] Taunts;
}
