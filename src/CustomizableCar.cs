using UnityEngine;

/// <summary>
/// The garage car: Car_SC's look code, driven by the customization screen.
/// </summary>
public class CustomizableCar : Car_SC
{
	/// <summary>
	/// Hides State_Controller's Awake, so it does its work; CustomizeCar also calls it.
	/// </summary>
	public void Awake()
	{
		_transform = transform;
		_rigidbody = rigidbody;
		_gameObject = gameObject;
		SC_Awake();
	}

	/// <summary>
	/// Car_SC.CustomizeAll without the saved game's copy, so the look being edited stays.
	/// </summary>
	public new void CustomizeAll()
	{
		monkeyMaterial = Monkey.material;
		CustomizeModel();
		CustomizeSkin();
		CustomizeWheels();
		CustomizeMonkey();
	}

	/// <summary>
	/// Sets the colours and pearl on the loaded body, wheels, driver and prop, as the Customize
	/// methods do, without loading them again.
	/// </summary>
	public void SetColors()
	{
		Color c1 = ResourcesList.instance.Colors[Customization.Color1];
		Color c2 = ResourcesList.instance.Colors[Customization.Color2];
		Color pearl = Customization.Pearl ? (Color.white - c2) * 0.333f : Color.clear;
		pearl.a = 0.1f;
		Model.carMaterial.SetColor("_Col1", c1);
		Model.carMaterial.SetColor("_Col2", c2);
		Model.carMaterial.SetColor("_Pearl", pearl);
		if (!Customization.Pearl)
			pearl = c1 * 0.333f;
		pearl.a = 0.1f;
		WheelSet.wheelMaterial.SetColor("_Col1", c1);
		WheelSet.wheelMaterial.SetColor("_Col2", c2);
		WheelSet.wheelMaterial.SetColor("_Pearl", pearl);
		monkeyMaterial.SetColor("_Col1", c1);
		monkeyMaterial.SetColor("_Col2", c2);
		monkeyMaterial.SetColor("_Back", c1 * 0.25f);
		if (MonkeyProp)
		{
			MonkeyProp.material.SetColor("_Color", c2);
			MonkeyProp.material.SetColor("_Back", c1);
		}
	}

	/// <summary>
	/// The prop is the only child of PropsPlacement.
	/// </summary>
	public void RemoveProp()
	{
		foreach (Transform t in PropsPlacement)
			Destroy(t.gameObject);
	}
}
