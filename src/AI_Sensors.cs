using System;
using UnityEngine;

/// <summary>
/// The computer driver's settings and its sensor rays: where they start, how long they are, and
/// what they hit last.
/// </summary>
[Serializable]
public class AI_Sensors
{
	public AnimationCurve AiProgression;
	public AnimationCurve AiProgressionHardcore;
	public float ActionScheduleTime = 1f;
	public float AvoidSensitivity = 3f;

	public Transform FrontLSensor;
	public Transform FrontRSensor;
	public Transform LeftSensor;
	public Transform RightSensor;
	public Transform AngleLSensor;
	public Transform AngleRSensor;
	public float FrontLength = 10f;
	public float LenghtVelocityIncrement = 1f;
	public float SideLength = 3f;
	public float CornerOffset = 1f;
	public LayerMask CollisionMask;
	public LayerMask SideCollisionMask;

	internal bool chasing;
	internal Car_SC chasingTarget;
	internal float ChasingVelocityBonus;

	internal bool rayFL, rayFR, rayL, rayR, rayAngleL, rayAngleR;
	internal bool carFL, carFR, carL, carR, carCL, carCR;
	internal RaycastHit hitFL, hitFR, hitL, hitR, hitAngleL, hitAngleR;
}
