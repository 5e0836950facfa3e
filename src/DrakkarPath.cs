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
		NodesNum=nodes.Length;
		Nodes=new DrakkarPathNode[NodesNum];
		Length=0;
		for(int i=0;i<NodesNum;i++)
		{
			DrakkarPathNode n=new DrakkarPathNode();
			n._transform=nodes[i];
			n.point=nodes[i].position;
			n.AccumLength=Length;
			// The last node has no segment: it keeps the previous node's direction.
			if(i<NodesNum-1)
			{
				n.forward=nodes[i+1].position-n.point;
				n.Length=n.forward.magnitude;
				n.forward/=n.Length;
			}
			else n.forward=i>0?Nodes[i-1].forward:nodes[i].forward;
			n.Orient=Mathf.Atan2(n.forward.x,n.forward.z)*Mathf.Rad2Deg;
			Length+=n.Length;
			Nodes[i]=n;
		}
	}

	/// <summary>
	/// Moves point onto the path; the search starts at p.lastNode and walks forward or back.
	/// </summary>
	public void GetPositionOnPath(ref PathPosition p, ref Vector3 point)
	{
		int n=Mathf.Clamp(p.lastNode,0,NodesNum-2);
		float t=DrakkarMath.PointProjectionOnPath(point,Nodes,n);
		// On the outer side of a bend a point can lie past one segment and before the next: it
		// takes the node between them.
		while(t>1 && n<NodesNum-2)
		{
			t=DrakkarMath.PointProjectionOnPath(point,Nodes,++n);
			if(t<0) t=0;
		}
		while(t<0 && n>0)
		{
			t=DrakkarMath.PointProjectionOnPath(point,Nodes,--n);
			if(t>1) t=1;
		}
		p.lastNode=n;
		p.t=Mathf.Clamp01(t);
		GetPositionOnPath(n,p.t,out point);
	}

	public void GetPositionOnPath(int node, float t, out Vector3 point)
	{
		point=Nodes[node].point+Nodes[node].forward*(Nodes[node].Length*t);
	}

	public float GetPosition(ref PathPosition p, Vector3 point)
	{
		GetPositionOnPath(ref p,ref point);
		return GetPosition(ref p);
	}

	public float GetPosition(ref PathPosition p)
	{
		return Nodes[p.lastNode].AccumLength+Nodes[p.lastNode].Length*p.t;
	}

	public void GetPositionFromLength(ref PathPosition p, float length)
	{
		length=Mathf.Clamp(length,0,Length);
		int n=Mathf.Clamp(p.lastNode,0,NodesNum-2);
		while(n<NodesNum-2 && Nodes[n+1].AccumLength<=length) n++;
		while(n>0 && Nodes[n].AccumLength>length) n--;
		p.lastNode=n;
		p.t=(length-Nodes[n].AccumLength)/Nodes[n].Length;
	}

	/// <summary>
	/// The yaw (0 = +Z, 90 = +X) of the path's segment ahead of point; node is where the point is.
	/// </summary>
	public float GetSplineOrientation(ref int node, Vector3 point, float ahead)
	{
		return NodeAhead(ref node,point,ahead).Orient;
	}

	/// <summary>
	/// The pitch of the path's segment ahead of point, positive when it goes down.
	/// </summary>
	public float GetSplinePitch(ref int node, Vector3 point, float ahead)
	{
		return -Mathf.Asin(NodeAhead(ref node,point,ahead).forward.y)*Mathf.Rad2Deg;
	}

	DrakkarPathNode NodeAhead(ref int node, Vector3 point, float ahead)
	{
		PathPosition p=new PathPosition();
		p.lastNode=node;
		float l=GetPosition(ref p,point)+ahead;
		node=p.lastNode;
		GetPositionFromLength(ref p,l);
		return Nodes[p.lastNode];
	}
}
