/*
 * Holds the same values as FogManager's fields in a serializable group.
 */
using System;
using UnityEngine;

[Serializable]
public class Fog_Settings
{
	public Color FogColor;
	public float FogScale;
	public float FogOffset;
	public Color Ambient;
	public Color FloorLight;
	public float CloudsMin;
	public float CloudsMax;
	public Cubemap EnvMap;
}
