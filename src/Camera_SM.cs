using UnityEngine;
using Drakkar;

/// <summary>
/// The race camera's machine: it sits behind the followed car (farther and higher in the advanced
/// view) or in the driver's seat (first person); "camSwitch" goes normal, advanced, first person.
/// </summary>
public class Camera_SM : StateMachine
{
	public enum STATES
	{
		FOLLOW = 0, NUM_STATES
	};

	// The camera's places in the car's space.
	static readonly Vector3 NormalPlace = new Vector3(0f, 3f, -7f);
	static readonly Vector3 AdvancedPlace = new Vector3(0f, 6f, -12f);
	static readonly Vector3 DriverPlace = new Vector3(0f, 1.2f, 0.2f);

	private Camera_SC cc;

	void Awake()
	{
		Init_StateMachine((byte)STATES.NUM_STATES, (byte)STATES.FOLLOW);
		cc = sc as Camera_SC;
	}

	protected override void Setup_States()
	{
		Edit_State((byte)STATES.FOLLOW);
		Set_State_Event(SM_STATE_EVENT.STATE_UPDATE, new Caller(Follow_StateUpdate));
		Set_State_Event(SM_STATE_EVENT.STATE_MSG, new Caller(Follow_StateMsg));
	}

	void Follow_StateUpdate()
	{
		Car_SC car = Car_SC.Cars[cc.FollowingPlayerNumber];
		if (!car)
			return;
		Transform t = car._transform;
		cc._transform.position = t.TransformPoint(Camera_SC.FPView ? DriverPlace : Camera_SC.AdvancedView ? AdvancedPlace : NormalPlace);
		cc._transform.rotation = Camera_SC.FPView ? t.rotation : Quaternion.LookRotation(t.position + t.up - cc._transform.position);
	}

	void Follow_StateMsg()
	{
		if (msg != "camSwitch")
			return;
		if (Camera_SC.FPView)
			Camera_SC.FPView = false;
		else if (Camera_SC.AdvancedView)
		{
			Camera_SC.AdvancedView = false;
			Camera_SC.FPView = true;
		}
		else
			Camera_SC.AdvancedView = true;
	}
}
