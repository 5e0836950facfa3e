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
	public float SkillStep;
	public int[] SkillCosts;
	/// <summary>
	/// The share of an obstacle's speed loss each unit of a car's AntiRoll plus AeroLift saves.
	/// </summary>
	public float StabilityHitCut;

	public static void Load()
	{
		if (instance == null)
			instance = Resources.Load<ResourcesList>("ResourcesList");
	}

	public static GameObject LoadCarModel(int carType, int model)
	{
		return Resources.Load<GameObject>(instance.CarTypes[carType].Models[model]);
	}

	public static Texture LoadSkin(int carType, int skin)
	{
		return Resources.Load<Texture>(instance.CarTypes[carType].Skins[skin]);
	}

	public static GameObject LoadWheels(int carType, int wheelSet)
	{
		return Resources.Load<GameObject>(instance.CarTypes[carType].WheelSets[wheelSet]);
	}

	public static GameObject LoadProp(int prop)
	{
		return Resources.Load<GameObject>(instance.Props[prop].Name);
	}

	public static string PickFoeName()
	{
		return instance.FoeNames[UnityEngine.Random.Range(0, instance.FoeNames.Length)];
	}

	public static string GetMapNameFromTrack(int level)
	{
		return instance.Tracks[level].Map;
	}

	public static TrackDescriptor LoadTrackDescriptor(int level)
	{
		return Resources.Load<TrackDescriptor>("Tracks/" + instance.Tracks[level].Descriptor);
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
	/// <summary>
	/// The models locked in a new game.
	/// </summary>
	public int[] Locked;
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
