using System;
using UnityEngine;

[Serializable]
public class Bonus_Config
{
	public int MissileReload = 3;
	public float SpeedDuration = 3f;
	public float ShieldDuration = 10f;
	public int WaveReload = 2;
	public float SpeedInstantVelocityImpulse = 5f;
	/// <summary>
	/// Added to the top speed while the speed bonus runs.
	/// </summary>
	public float SpeedVelocityBonus = 8f;
	public GameObject MissilePrefab;
	public GameObject WavePrefab;
}
