using System;
using UnityEngine;

/// <summary>
/// The game's lists of tracks, cars, colours, props and bosses, read from the ResourcesList data
/// asset, and the loaders of the assets they name.
/// </summary>
public class ResourcesList : ScriptableObject
{
	public static ResourcesList instance;

	public Track_Def[] Tracks;
	public Color[] Colors;
	public CarType_Def[] CarTypes;
	public Prop_Def[] Props;
	public Boss_Def[] Bosses;
	public string[] FoeNames;

	public static void Load()
	{
		throw new NotImplementedException();
	}

	public static GameObject LoadCarModel(int carType, int model)
	{
		throw new NotImplementedException();
	}

	public static Texture LoadSkin(int carType, int skin)
	{
		throw new NotImplementedException();
	}

	public static GameObject LoadWheels(int carType, int wheelSet)
	{
		throw new NotImplementedException();
	}

	public static GameObject LoadProp(int prop)
	{
		throw new NotImplementedException();
	}

	public static string PickFoeName()
	{
		throw new NotImplementedException();
	}

	public static string GetMapNameFromTrack(int level)
	{
		throw new NotImplementedException();
	}

	public static TrackDescriptor LoadTrackDescriptor(int level)
	{
		throw new NotImplementedException();
	}
}

[Serializable]
public class Track_Def
{
	public string Descriptor;
	public string Map;
	public int Boss = -1;
	public int Bananas;
}

[Serializable]
public class CarType_Def
{
	public string Name;
	public string[] Models;
	public string[] Skins;
	public string[] WheelSets;
}

[Serializable]
public class Prop_Def
{
	public string Name;
}

[Serializable]
public class Boss_Def
{
	public Customization_Set Custom;
	public string Targa;
	public Reward_Def Reward;
}
