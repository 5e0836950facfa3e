using UnityEngine;
using Drakkar;

/// <summary>
/// A car's race life: set up on the grid, wait for the start, race, stall and respawn on the path,
/// finish and run out to the end of the path.
/// </summary>
public class Car_SM : StateMachine
{
	public enum STATES
	{
		INIT = 0, GRID, RUN, STALL, FINISH, NUM_STATES
	};

	public const float GHOSTING_TIME = 3f;
	// A finished car brakes this far from the end of the path.
	public const float RUN_OUT = 80f;

	private Car_SC car;
	private float stallTime;

	void Awake()
	{
		Init_StateMachine((byte)STATES.NUM_STATES, (byte)STATES.INIT);
		car = sc as Car_SC;
	}

	protected override void Setup_States()
	{
		for (byte s = 0; s < (byte)STATES.NUM_STATES; s++)
		{
			Edit_State(s);
			Set_State_Event(SM_STATE_EVENT.STATE_MSG, new Caller(Car_Msg));
		}
		Edit_State((byte)STATES.GRID);
		Set_State_Event(SM_STATE_EVENT.STATE_UPDATE, new Caller(Grid_StateUpdate));
		Edit_State((byte)STATES.RUN);
		Set_State_Event(SM_STATE_EVENT.STATE_UPDATE, new Caller(Run_StateUpdate));
		Edit_State((byte)STATES.STALL);
		Set_State_Event(SM_STATE_EVENT.STATE_ENTER, new Caller(Stall_StateEnter));
		Set_State_Event(SM_STATE_EVENT.STATE_UPDATE, new Caller(Stall_StateUpdate));
		Edit_State((byte)STATES.FINISH);
		Set_State_Event(SM_STATE_EVENT.STATE_ENTER, new Caller(Finish_StateEnter));
		Set_State_Event(SM_STATE_EVENT.STATE_UPDATE, new Caller(Finish_StateUpdate));
	}

	/// <summary>
	/// Runs after every Awake of the race scene: GameManager_SC has made the car lists and
	/// RoadBuilder has built the track.
	/// </summary>
	void Start()
	{
		Car_SC.Cars[car.PlayerNumber] = car;
		Car_SC.SortedCars[car.PlayerNumber] = car;
		car.Builder = RoadBuilder.instance;
		car._audioM = new AudioManager(gameObject, 5);
		car.MSG_VolumeSound();
		car.Shield = car._transform.FindChild("Shield").gameObject;
		car.ShieldMaterial = car.Shield.renderer.material;
		car.shieldSound = car.Shield.audio;
		car.MissileSpot = car._transform.FindChild("MissileSpot");
		car.CustomizeAll();
		car.ConfigureCar();
		car.StartGrid();
		if (D_DrakkarGUI.MainGUI)
		{
			car.GUI_Setup();
			car.s_Brake = D_DrakkarGUI.MainGUI.GetSprite("Brake");
		}
		car.defaultEngineVolume = car.Sounds.EngineRun.Volume;
		car._audioM.PlaySound(car.Sounds.EngineRun, Car_Sounds.ENGINE1);
		Change_State((byte)STATES.GRID);
	}

	/// <summary>
	/// DrivingControls keeps the car braking until canRun.
	/// </summary>
	void Grid_StateUpdate()
	{
		car.DrivingControls();
		car.HandleEngineSound();
		if (car.canRun)
			Change_State((byte)STATES.RUN);
	}

	void Run_StateUpdate()
	{
		Drive();
		car.HandleAnims();
		car.DetectDamage();
		car.HandleGhosting();
		car.HandleBonusFX();
		car.HandleEngineSound();
		car.HandleSkidsVolume();
		car.Missile_Warning();
		if (car.WheelSet.normalizedPathPosition >= 1f)
			Change_State((byte)STATES.FINISH);
		else if (car.DetectStall())
			Change_State((byte)STATES.STALL);
	}

	void Drive()
	{
		// The pause menu and the tutorials hold the race: no control works.
		if (DrakkarTime.Pause)
			return;
		// With no player's car racing, PlayerPosition is past the list and Car_SC.ChasingSpeed
		// would read SortedCars there while a car is still chasing.
		if (Car_SC.PlayerPosition >= GameManager_SC.CarsNumber)
			car.Sensors.chasing = false;
		if (!car.AI && car.PlayerNumber == Player.LocalPlayer)
			car.WheelSet.breakingTorque = DrakkarInput.ButtonDown(car.s_Brake);
		car.DrivingControls();
	}

	void Stall_StateEnter()
	{
		car.stalled = true;
		car.stalls++;
		stallTime = 0f;
		car.WheelSet.breakingTorque = true;
	}

	/// <summary>
	/// After STALL_DURATION the car is put back on the path where it stopped, facing along it,
	/// and ghosts for a while.
	/// </summary>
	void Stall_StateUpdate()
	{
		stallTime += Time.deltaTime;
		if (stallTime < Car_SC.STALL_DURATION)
			return;
		DrakkarPath path = car.Builder.Path;
		Vector3 v;
		path.GetPositionOnPath(car.WheelSet.pathPosition.lastNode, car.WheelSet.pathPosition.t, out v);
		car._transform.position = v;
		car._transform.rotation = Quaternion.LookRotation(path.Nodes[car.WheelSet.pathPosition.lastNode].forward);
		car._rigidbody.velocity = Vector3.zero;
		car.ghosting = GHOSTING_TIME;
		car.stalled = false;
		car.fromLastStall = 0f;
		if (car.IsFollowedByCamera())
		{
			Player.SaveGame.TotalRespawn++;
			Achievements.CheckRespawn();
		}
		Change_State((byte)STATES.RUN);
	}

	void Finish_StateEnter()
	{
		car.finished = true;
		car.FinalPosition = car.RacePosition;
		if (!Car_SC.TheresAWinner)
		{
			Car_SC.TheresAWinner = true;
			Car_SC.Winner = car.PlayerNumber;
		}
		if (car.IsFollowedByCamera())
			Achievements.CheckMaxSpeed(car.WheelSet.maxVelocity);
		car.AI = true;
	}

	void Finish_StateUpdate()
	{
		Drive();
		if (car.Builder.Path.GetPosition(ref car.WheelSet.pathPosition) > car.Builder.Path.Length - RUN_OUT)
			car.WheelSet.breakingTorque = true;
		car.HandleGhosting();
		car.HandleBonusFX();
		car.HandleEngineSound();
		car.Missile_Warning();
	}

	void Car_Msg()
	{
		switch (msg)
		{
		case "hit":
			car.obstaclesHit++;
			if (!car.IsFollowedByCamera())
				return;
			// A bigger speed loss gives a longer, stronger flash.
			GameManager_SC.instance.hitVFXDuration = Mathf.Clamp01(car.Params.P1 / 10f);
			Player.SaveGame.TotalObstacles++;
			Achievements.CheckObstacles();
			break;
		case "taunt":
			car.MonkeyAnim.CrossFade(Car_SC.Taunts[car.Params.P1], 0.1f);
			car._audioM.AddRandomSound(car.Sounds.Taunts, (int)SOUND_CHANNEL.FAF);
			break;
		}
	}

	/// <summary>
	/// An obstacle (a trigger on layer 13) slows the car, unless it is ghosting; the car's
	/// stability (AntiRoll and AeroLift) saves part of the loss.
	/// </summary>
	void OnTriggerEnter(Collider coll)
	{
		if (coll.gameObject.layer == 13 && car._gameObject.layer == Car_SC.CARS_LAYER)
			car._rigidbody.velocity *= 1f - car.ObstacleSpeedReduction * (1f - (car.EngineConfig.AntiRoll + car.EngineConfig.AeroLift) * ResourcesList.instance.StabilityHitCut);
	}
}
