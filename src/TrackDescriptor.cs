using UnityEngine;

/// <summary>
/// A saved track: its road pieces and props in building order, and its look (fog, light, skybox),
/// size and bonus settings.
/// </summary>
public class TrackDescriptor : ScriptableObject
{
	public TRACK_TYPE Type;
	public float RoadLength;
	public float DifficultyBonus;
	public ChunkDef[] Chunks;
	public PropDef[] OuterProps;
	public PropDef[] MiddleProps;
	public PropDef[] InnerProps;
	public PropDef[] TrackProps;
	public PropDef[] Obstacles;
	public Bounds PathBounds;
	public Vector2[] MiniPath;
	public Fog_Settings FogSettings;
	public string SkyboxFile;
	public Vector3 LightDirection;
	public Color LightColor;
	public float LightIntensity;
	public int Bonus_MinChunk;
	public int Bonus_MaxChunk;
	public int Bonus_MinPerChunk;
	public int Bonus_MaxPerChunk;
}
