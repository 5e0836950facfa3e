using System;
using UnityEngine;

/// <summary>
/// The garage car: Car_SC's look code, driven by the customization screen.
/// </summary>
public class CustomizableCar : Car_SC
{
	public new void Awake()
	{
		throw new NotImplementedException();
	}

	public new void CustomizeAll()
	{
		throw new NotImplementedException();
	}

	public void SetColors()
	{
		throw new NotImplementedException();
	}

	public void RemoveProp()
	{
		throw new NotImplementedException();
	}
}
