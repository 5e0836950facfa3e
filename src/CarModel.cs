using UnityEngine;
using Drakkar.TextBox;

/// <summary>
/// A car body prefab's script: its body renderer and material, the wheels' places and the plate
/// texts.
/// </summary>
public class CarModel : MonoBehaviour
{
	public Renderer Body;
	public CCText[] Texts;
	public Transform FrontLeft;
	public Transform FrontRight;
	public Transform RearLeft;
	public Transform RearRight;

	internal Car_SC Car;
	internal Material carMaterial;

	public void SetMaterials()
	{
		carMaterial = Body.material;
	}

	public void SetPlayerName(string n)
	{
		foreach (CCText t in Texts)
		{
			t.Text = n;
			t.UpdateText();
		}
	}

	public void SetRenderer(bool b)
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>())
			r.enabled = b;
	}
}
