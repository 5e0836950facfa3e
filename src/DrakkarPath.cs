using System;
using UnityEngine;

/// <summary>
/// The track's centre line through the road pieces' spline nodes: a position on it is a node and
/// the fraction t of the way to the next node.
/// </summary>
public class DrakkarPath
{
	public DrakkarPathNode[] Nodes;
	public int NodesNum;
	public float Length;
	public bool online;

	public void Init(Transform[] nodes)
	{
		throw new NotImplementedException();
	}

	public void GetPositionOnPath(ref PathPosition p, ref Vector3 point)
	{
		throw new NotImplementedException();
	}

	public void GetPositionOnPath(int node, float t, out Vector3 point)
	{
		throw new NotImplementedException();
	}

	public float GetPosition(ref PathPosition p, Vector3 point)
	{
		throw new NotImplementedException();
	}

	public float GetPosition(ref PathPosition p)
	{
		throw new NotImplementedException();
	}

	public void GetPositionFromLength(ref PathPosition p, float length)
	{
		throw new NotImplementedException();
	}

	public float GetSplineOrientation(ref int node, Vector3 point, float ahead)
	{
		throw new NotImplementedException();
	}

	public float GetSplinePitch(ref int node, Vector3 point, float ahead)
	{
		throw new NotImplementedException();
	}
}
