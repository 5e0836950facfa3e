using System;
using UnityEngine;

/// <summary>
/// A road piece prefab's script: its length and curve, spline nodes, exit link, and the places of
/// its props, obstacles and bonuses.
/// </summary>
public class RoadChunk : MonoBehaviour
{
	public float ChunkLength;
	public float CurveValue;
	public GameObject[] Items;
	public Transform[] SplineNodes;
	public Transform NextLink;
	public Transform[] OuterPlaces;
	public Transform[] MiddlePlaces;
	public Transform[] InnerPlaces;
	public Transform[] TrackPlaces;
	public Transform[] ObstaclePlaces;
	public Transform[] BonusPlaces;

	internal RoadChunk Prev;
	internal RoadChunk Next;
	internal RoadBuilder builder;

	public void BuildProps(float population, GameObject[] props, PROPS_TYPE type)
	{
		throw new NotImplementedException();
	}

	public void BuildPropsFromDescriptor(TrackDescriptor d, GameObject[] props, PROPS_TYPE type, ref int counter)
	{
		throw new NotImplementedException();
	}

	public void BuildObstacles(float population, GameObject[] obstacles)
	{
		throw new NotImplementedException();
	}

	public void BuildObstaclesFromDescriptor(TrackDescriptor d, GameObject[] obstacles, ref int counter)
	{
		throw new NotImplementedException();
	}

	public void BuildBonuses(Bonus_Settings settings)
	{
		throw new NotImplementedException();
	}

	public void ClearProps()
	{
		throw new NotImplementedException();
	}

	public void ClearObstacles()
	{
		throw new NotImplementedException();
	}

	public void ClearBonuses()
	{
		throw new NotImplementedException();
	}

	public void CleanUp()
	{
		throw new NotImplementedException();
	}
}
