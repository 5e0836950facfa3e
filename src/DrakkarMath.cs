/*
 * Holds static helpers that project points onto segments and path nodes and wrap angles, plus the
 * small data types describing a path and a position on it.
 */
using UnityEngine;

public static class DrakkarMath
{
	/// <summary>
	/// Scratch vectors shared by every call: v3 holds the direction and vv3 the point's offset.
	/// </summary>
	private static Vector3 v3, vv3;
	private static Vector2 v2, vv2;
	/// <summary>
	/// Returns the point's position along the segment as a fraction, with 0 at segA and 1 at segB.
	/// Example: A=(0,0,0), B=(4,0,0) and point (2,3,0) give l=0.25, v3=(1,0,0), vv3=(0.5,0.75,0),
	/// so the result is 0.5.
	/// </summary>
	public static float PointProjectionOnSegment(Vector3 point, Vector3 segA, Vector3 segB)
	{
		v3.x = segB.x - segA.x; v3.y = segB.y - segA.y; v3.z = segB.z - segA.z;
		vv3.x = point.x - segA.x; vv3.y = point.y - segA.y; vv3.z = point.z - segA.z;
		float l = 1 / v3.magnitude;
		v3.x *= l; v3.y *= l; v3.z *= l;
		vv3.x *= l; vv3.y *= l; vv3.z *= l;
		return Vector3.Dot(vv3, v3);
	}

	/// <summary>
	/// Reuses the node's stored forward and Length instead of recomputing them. A zero Length
	/// leaves the scale at 0, so the result is 0.
	/// </summary>
	public static float PointProjectionOnPath(Vector3 point, DrakkarPathNode[] nodes, int startnode)
	{
		float length = nodes[startnode].Length;
		v3.x = nodes[startnode].forward.x;
		v3.y = nodes[startnode].forward.y;
		v3.z = nodes[startnode].forward.z;
		vv3.x = point.x - nodes[startnode].point.x;
		vv3.y = point.y - nodes[startnode].point.y;
		vv3.z = point.z - nodes[startnode].point.z;
		if(length != 0)
			length = 1 / length;
		vv3.x *= length; vv3.y *= length; vv3.z *= length;
		return Vector3.Dot(vv3, v3);

	}

	/// <summary>
	/// Applies a single ±360 step, so inputs within [-540, 540] land in [-180, 180]; for example,
	/// 270 becomes -90.
	/// </summary>
	public static float UniformAngle(float angle)
	{
		if (angle > 180)
			angle = angle - 360;
		if (angle < -180)
			angle = angle + 360;
		return angle;
	}

	public static float ClampAngle(float angle, float min, float max)
	{
		return Mathf.Clamp(UniformAngle(angle), min, max);
	}

}

public struct PathPosition
{
	public int lastNode;
	public float t;

	public override string ToString()
	{
		return "Node:" + lastNode + "  t:" + t;
	}
}

/// <summary>
/// Serializable, so Unity can store arrays of these nodes in component data.
/// </summary>
[System.Serializable]
public class DrakkarPathNode
{
	public Vector3 point;
	public Transform _transform;
	public Vector3 forward;
	public float Length;
	public float Orient;
	public float AccumLength;

}
