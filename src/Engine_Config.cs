using System;

/// <summary>
/// The engine figures WheelsManager drives the car with; Car_SC.ConfigureCar sets them from skills.
/// </summary>
[Serializable]
public class Engine_Config
{
	public Car_SC Car;
	public float Acceleration = 3000f;
	public float MaxSpeed = 30f;
	public float AntiRoll = 1000f;
	public float AeroLift = 1000f;
	public float Grip = 0.6f;
	public float AutoSteering = 0.5f;
}
