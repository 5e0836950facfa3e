using UnityEngine;
using System.Collections.Generic;
using Drakkar;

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

	List<GameObject> props=new List<GameObject>();
	List<GameObject> obstacles=new List<GameObject>();
	List<GameObject> bonuses=new List<GameObject>();

	Transform[] Places(PROPS_TYPE type)
	{
		return new Transform[][]{OuterPlaces,MiddlePlaces,InnerPlaces,TrackPlaces}[(int)type];
	}

	/// <summary>
	/// Every place is recorded, an empty one as index 255, so a replay reads one entry a place.
	/// </summary>
	public void BuildProps(float population, GameObject[] props, PROPS_TYPE type)
	{
		Populate(Places(type),population,props,this.props,(int)type);
	}

	public void BuildPropsFromDescriptor(TrackDescriptor d, GameObject[] props, PROPS_TYPE type, ref int counter)
	{
		Replay(Places(type),new PropDef[][]{d.OuterProps,d.MiddleProps,d.InnerProps,d.TrackProps}[(int)type],props,this.props,ref counter);
	}

	public void BuildObstacles(float population, GameObject[] obstacles)
	{
		Populate(ObstaclePlaces,population,obstacles,this.obstacles,-1);
	}

	public void BuildObstaclesFromDescriptor(TrackDescriptor d, GameObject[] obstacles, ref int counter)
	{
		Replay(ObstaclePlaces,d.Obstacles,obstacles,this.obstacles,ref counter);
	}

	/// <summary>
	/// In multiplayer every player builds the same bonuses: the count alternates between the minimum
	/// and the maximum and the prefabs come in turn, from the first places.
	/// </summary>
	public void BuildBonuses(Bonus_Settings settings)
	{
		if(settings.Bonuses.Length==0 || BonusPlaces.Length==0) return;
		bool mp=Player.Multiplayer;
		int n=mp?(RoadBuilder.multiplayerMaxBonuses?settings.MaxBonusesPerChunk:settings.MinBonusesPerChunk):Random.Range(settings.MinBonusesPerChunk,settings.MaxBonusesPerChunk+1);
		RoadBuilder.multiplayerMaxBonuses=!RoadBuilder.multiplayerMaxBonuses;
		int first=mp?0:Random.Range(0,BonusPlaces.Length);
		for(int i=0;i<n && i<BonusPlaces.Length;i++)
		{
			int b=mp?RoadBuilder.multiplayerBonusType++%settings.Bonuses.Length:Random.Range(0,settings.Bonuses.Length);
			Spawn(bonuses,settings.Bonuses[b],BonusPlaces[(first+i)%BonusPlaces.Length],0);
		}
	}

	public void ClearProps()
	{
		Clear(props);
	}

	public void ClearObstacles()
	{
		Clear(obstacles);
	}

	public void ClearBonuses()
	{
		Clear(bonuses);
	}

	/// <summary>
	/// Drops the build-time data once the track is built; the built objects stay.
	/// </summary>
	public void CleanUp()
	{
		OuterPlaces=MiddlePlaces=InnerPlaces=TrackPlaces=ObstaclePlaces=BonusPlaces=null;
		props=obstacles=bonuses=null;
	}

	void Populate(Transform[] places, float population, GameObject[] prefabs, List<GameObject> list, int type)
	{
		foreach(Transform f in places)
		{
			int index=255;
			float rot=0;
			if(prefabs.Length>0 && Random.value<population)
			{
				index=Random.Range(0,prefabs.Length);
				rot=Random.Range(0f,360f);
				Spawn(list,prefabs[index],f,rot);
			}
			// The prop lists exist only while recording (see RoadBuilder.Build); obstacles are
			// always recorded.
			if(type<0) builder.AddObstacleToList(index,rot);
			else if(builder.recordedOuterProps!=null) builder.AddPropToList((PROPS_TYPE)type,index,rot);
		}
	}

	void Replay(Transform[] places, PropDef[] defs, GameObject[] prefabs, List<GameObject> list, ref int counter)
	{
		foreach(Transform f in places)
		{
			PropDef p=defs[counter++];
			if(p.index!=255) Spawn(list,prefabs[p.index],f,DataTypes.ByteToFloat(p.rot,0,360));
		}
	}

	void Spawn(List<GameObject> list, GameObject prefab, Transform place, float rot)
	{
		GameObject go=Instantiate(prefab,place.position,place.rotation*Quaternion.Euler(0,rot,0)) as GameObject;
		go.transform.parent=place;
		list.Add(go);
	}

	void Clear(List<GameObject> list)
	{
		// DestroyImmediate, as the builder's own Clear, because this also runs in edit mode.
		foreach(GameObject f in list) DestroyImmediate(f);
		list.Clear();
	}
}
