/*
 * Pushes each field to the global shader property of the same meaning, so every shader reading
 * those names follows. Changing a field alone changes nothing until UpdateFog runs again.
 */
using UnityEngine;

/// <summary>
/// The track's fog and ambient settings, handed to the shaders as globals.
/// </summary>
public class FogManager : MonoBehaviour
{
	public Color FogColor;
	public float FogScale;
	public float FogOffset;
	public Color Ambient;
	public Color FloorLight;
	public float CloudsMinInfluence;
	public float CloudsMaxInfluence;
	public Cubemap EnvMap;

	public void UpdateFog()
	{
		Shader.SetGlobalColor("_FogColor", FogColor);
		Shader.SetGlobalFloat("_FogScale", FogScale);
		Shader.SetGlobalFloat("_FogOffset", FogOffset);
		Shader.SetGlobalColor("_Ambient", Ambient);
		Shader.SetGlobalColor("_FloorLight", FloorLight);
		Shader.SetGlobalFloat("_CloudsMin", CloudsMinInfluence);
		Shader.SetGlobalFloat("_CloudsMax", CloudsMaxInfluence);
		Shader.SetGlobalTexture("_EnvMap", EnvMap);
	}
}
