/*
 * Cycles the global _MoonColor between Color1 and Color2 on a real-time sine wave.
 */
using UnityEngine;

public class MoonColorFader : MonoBehaviour {
	
	public Color Color1;
	public Color Color2;
	public float Speed = 2;
	
	void Update () {
		Shader.SetGlobalColor("_MoonColor", Color.Lerp(Color1, Color2, 0.5f+Mathf.Sin(Time.realtimeSinceStartup*Speed)*0.5f));		
	}
}
