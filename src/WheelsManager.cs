using System;
using UnityEngine;

/// <summary>
/// A car's wheels and body physics: it drives the car from its Engine_Config and Car_SC's
/// controls, keeps it on the road and tracks where it is along the path.
/// </summary>
public class WheelsManager : MonoBehaviour
{
	public Transform FrontL;
	public Transform FrontR;
	public Transform RearL;
	public Transform RearR;
	public Renderer[] Renderers;

	internal Car_SC Car;
	internal Transform Car_T;
	internal Material wheelMaterial;
	internal bool accelerationForce;
	internal bool breakingTorque;
	internal float Velocity;
	internal float maxVelocity;
	internal PathPosition pathPosition;
	internal float distanceFromPath;
	internal float relativeDistanceFromPath;
	internal float normalizedPathPosition;
	internal Vector3 carPos;

	public void SetMaterials()
	{
		throw new NotImplementedException();
	}

	public void SetRenderer(bool b)
	{
		throw new NotImplementedException();
	}
}
