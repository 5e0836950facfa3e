using System;

/// <summary>
/// A car's look: type, model, wheels, skin, colours, pearl paint, the driver's prop and name.
/// </summary>
[Serializable]
public struct Customization_Set
{
	public string Name;
	public int CarType;
	public int Model;
	public int WheelSet;
	public int Skin;
	public bool Pearl;
	public int MonkeyProp;
	public int Color1;
	public int Color2;

	public void CopyFrom(Customization_Set o)
	{
		this = o;
	}
}
