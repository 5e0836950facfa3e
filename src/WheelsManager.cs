using UnityEngine;

/// <summary>
/// A car's wheels and body physics: it drives the car from its Engine_Config and Car_SC's
/// controls, keeps it on the road and tracks where it is along the path.
/// </summary>
public class WheelsManager : MonoBehaviour
{
	/// <summary>
	/// The road is 20 wide; the car's centre stays this far from the path at most.
	/// </summary>
	public const float ROAD_HALF_WIDTH = 9f;
	// Degrees a second of turn per steering unit (-10..10) and unit of Grip.
	public const float TURN_RATE = 10f;
	// Engine_Config.Acceleration (a force) to m/s²: 2500..5000 give 5..10.
	public const float ACCELERATION_SCALE = 0.002f;
	public const float BRAKE = 20f;
	public const float DRAG = 2f;

	public Transform FrontL;
	public Transform FrontR;
	public Transform RearL;
	public Transform RearR;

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

	private float finishLength;

	public void SetMaterials()
	{
		Renderer[] wheels = GetComponentsInChildren<Renderer>();
		wheelMaterial = wheels[0].material;
		foreach (Renderer r in wheels)
			r.material = wheelMaterial;
	}

	public void SetRenderer(bool b)
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>())
			r.enabled = b;
	}

	/// <summary>
	/// The rigidbody's velocity carries the speed between steps, so impulses and cuts made on it
	/// count; the car then runs along its heading, turned by steering, on the path's surface.
	/// </summary>
	void FixedUpdate()
	{
		// The garage car has no road.
		if (!Car.Builder)
			return;
		DrakkarPath path = Car.Builder.Path;
		Engine_Config e = Car.EngineConfig;
		float dt = Time.fixedDeltaTime;
		float top = Car.Sensors.chasing ? Car.Sensors.ChasingVelocityBonus : e.MaxSpeed;
		if (Car.HasSpeedUp())
			top += Car.BonusConfig.SpeedVelocityBonus;

		Velocity = Mathf.Max(0f, Vector3.Dot(Car._rigidbody.velocity, Car_T.forward));
		if (breakingTorque)
			Velocity = Mathf.MoveTowards(Velocity, 0f, BRAKE * dt);
		else if (accelerationForce)
			Velocity = Mathf.MoveTowards(Velocity, top, e.Acceleration * ACCELERATION_SCALE * dt);
		else
			Velocity = Mathf.MoveTowards(Velocity, 0f, DRAG * dt);
		maxVelocity = Mathf.Max(maxVelocity, Velocity);

		carPos = Car_T.position;
		Vector3 onPath = carPos;
		path.GetPositionOnPath(ref pathPosition, ref onPath);
		DrakkarPathNode node = path.Nodes[pathPosition.lastNode];
		relativeDistanceFromPath = Vector3.Dot(carPos - onPath, node._transform.right);
		distanceFromPath = Mathf.Abs(relativeDistanceFromPath);
		carPos = onPath + node._transform.right * Mathf.Clamp(relativeDistanceFromPath, -ROAD_HALF_WIDTH, ROAD_HALF_WIDTH);
		Car_T.position = carPos;
		// A car turns only as it moves.
		float turn = Velocity > 0f ? Mathf.Clamp(Car.steering, -10f, 10f) * e.Grip * TURN_RATE * dt : 0f;
		Car_T.rotation = Quaternion.Euler(-Mathf.Asin(node.forward.y) * Mathf.Rad2Deg, Car_T.eulerAngles.y + turn, 0f);
		Car._rigidbody.velocity = Car_T.forward * Velocity;

		if (distanceFromPath > ROAD_HALF_WIDTH) Car.MSG_PlayOffroadSound(); else Car.MSG_StopOffroadSound();
		if (Mathf.Abs(Car.steering) > 6f && Velocity > 20f) Car.MSG_PlaySkidSound(); else Car.MSG_StopSkidSound();

		// 0 at the path's start (the start piece, behind the grid), 1 at the finish line, where the
		// finish piece begins.
		if (finishLength == 0f)
		{
			PathPosition p = new PathPosition();
			finishLength = path.GetPosition(ref p, Car.Builder.finishChunk.transform.position);
		}
		normalizedPathPosition = path.GetPosition(ref pathPosition) / finishLength;
	}
}
