/*
 * Runs one racing car. At setup it loads and tints the body, wheels, skin and driver prop from its
 * customization set, then sets engine figures from saved skills or from an AI skill value. During
 * the race its public per-frame methods handle input, AI steering, stall and damage checks, ghost
 * blinking, bonus timers and audio. Input or AI logic writes a target into currentSteer, and
 * LerpSteering eases steering toward it. All cars share the static Cars and SortedCars arrays, and
 * RacePosition indexes into SortedCars for following, taunting, chasing and bonus targeting.
 * ConfigureCar reads the AI and IsBoss flags that CustomizeAll sets, so CustomizeAll must run
 * first.
 */
using System;
using Drakkar;
using Drakkar.TextBox;
using UnityEngine;

/// <summary>
/// Members such as _transform, _rigidbody, _gameObject, _audioM, Get_Msg and Params are not
/// declared in this class, so they come from State_Controller.
/// </summary>
public class Car_SC : State_Controller
{
	public const int		CARS_NUMBER							= 3;
	/// <summary>
	/// DetectStall returns false until fromLastStall has built up this many seconds, so no stall
	/// can be reported within the first second after that counter starts.
	/// </summary>
	public const float		STALL_DURATION						= 1.0f;
	// We give thigs a little more time after stall...
	public const float		POST_STALL_DURATION					= 0.1f;
	/// <summary>
	/// HandleGhosting puts the car on GHOSTCARS_LAYER while ghosting and on CARS_LAYER otherwise.
	/// DoSensorUpdate counts a ray hit as a car only when the hit object is on CARS_LAYER, so a
	/// ghosted car is not flagged as a car.
	/// </summary>
	public const int		CARS_LAYER							= 10;
	public const int		GHOSTCARS_LAYER						= 19;
	/// <summary>
	/// Each _MIN/_MAX pair gives the endpoints that ConfigureCar passes to Mathf.Lerp. A skill of 0
	/// gives MIN and 1 gives MAX; for example, acceleration at skill 0.5 is 3750. Mathf.Lerp clamps
	/// its t to 0..1, so skills outside that range still give values inside the range.
	/// </summary>
	public const float		ACCELERATION_MIN					= 2500f;
	public const float		ACCELERATION_MAX					= 5000f;
	public const float		MAXSPEED_MIN						= 26f;
	public const float		MAXSPEED_MAX						= 39f;
	public const float		ROLLBAR_MIN							= 400f;
	public const float		ROLLBAR_MAX							= 2000f;
	public const float		AEROLIFT_MIN						= 500f;
	public const float		AEROLIFT_MAX						= 2000f;
	public const float		GRIP_MIN							= 0.5f;
	public const float		GRIP_MAX							= 0.8f;
	/// <summary>
	/// This is a path length. Below it, AI cars never brake for obstacles, and GetChasingPosition
	/// keeps their current sideways offset instead of picking an overtaking side.
	/// </summary>
	public const float		DONTAVOIDFOR						= 300f;
	/// <summary>
	/// SortedCars is indexed by RacePosition, so index 0 is the leader. GetNextCar, GetPrevCar,
	/// ChasingSpeed and GetChasingPosition all expect it to be filled and kept in order.
	/// </summary>
	public static Car_SC[] Cars;
	public static Car_SC[] SortedCars;
	public bool AI;
    public AI_Sensors Sensors;
	public Car_Sounds Sounds;
	/// <summary>
	/// PlayerNumber picks the start-grid slot and the start-sequence distance, and decides network
	/// ownership in IsLocalCar. Number 5 is the only slot that can become a boss.
	/// </summary>
	[Range(0, 5)] public int PlayerNumber = 0;
	public string PlayerName ="PLAYER";
	[Range(1, 10)] public float SteeringSpeed;
	[Range(0, 10)] public float SteeringLimitation = 7;
	public float ObstacleSpeedReduction = 0.4f;
	public Customization_Set Customization;
	public Engine_Config EngineConfig;
	public Bonus_Config BonusConfig;
	public Renderer Monkey;
	public Renderer MonkeyLOD;
	public Animation MonkeyAnim;
	public Transform PropsPlacement;
	public Transform ArrowSpot;
	public GameObject MissileWarning;
	public AudioSource WarningSound;
	public CCFont TargaFont;
	public Material TargaMaterial;
	
	/// <summary>
	/// While canRun is false, DrivingControls forces brake torque, and AI cars only run
	/// ProximityHandling.
	/// </summary>
	internal bool				canRun							= false;
	internal int                RacePosition                    = 0;
	internal int				FinalPosition					= -1;
	internal bool				finished						= false;
	/// <summary>
	/// OnTriggerEnter raises this count. DetectDamage sets it back to 0 only after it has reported
	/// a hit.
	/// </summary>
	internal	int				triggerCollisions				= 0;
	internal	RoadBuilder		Builder;
	internal	WheelsManager	WheelSet;
	internal	Material		monkeyMaterial;
	/// <summary>
	/// Sideways offset, applied along the current path node's right vector, that GetChasingPosition
	/// adds to the AI target point.
	/// </summary>
	internal	float			chasingPositionOffset;
	internal	CarModel		Model						= null;
	internal	Texture			Skin;
	/// <summary>
	/// steering is the eased value, while currentSteer is the raw target from input or the AI,
	/// roughly in -10..10. AutoStraight can overwrite steering directly when there is no input.
	/// </summary>
	internal	float			steering					= 0f;
	internal	float			currentSteer				= 0f;
	/// <summary>
	/// Highest WheelSet.Velocity seen so far. DetectStall only runs its heading checks once this
	/// has passed 1, and the off-road sound pitch divides by it.
	/// </summary>
	internal	float			currentMaxVelocity			= 0f;
	/// <summary>
	/// Path length of this car. For AI cars, GetChasingPosition stores it with the look-ahead
	/// distance already added.
	/// </summary>
	internal	float			lengthFromStart;
	internal	float			fromLastStall				= 0;
	internal	ROAD_BONUS		currentBonus;        
	internal	bool			currentSpeedActive			= false;        
	internal	float			currentSpeedTime			= 0;        
	internal	int				currentAmmo					= 0;        
	internal	int				currentWaves				= 0;        
	internal	float			currentShieldTime			= 0f;        
	internal	bool			currentShieldActive			= false;        
	internal	float			currentScheduleTime			= 0;
	internal	GameObject		Shield;
	internal	Material		ShieldMaterial;
	internal	AudioSource		shieldSound;
	internal	Transform		MissileSpot;
	internal	Missile			missile;
	/// <summary>
	/// PlayBonusActivation sets this to 3 after a wave. DoAction takes ActionScheduleTime off it on
	/// each scheduled tick and fires no new wave until it reaches 0 or below.
	/// </summary>
	internal	float			lastWaveTime				= 0f;
	internal	bool			hitByMissile				= false;
	internal	bool			stalled						= false;
	internal	bool			taunting					= false;
	internal	int				hitCars						= 0;


	internal	Color			BonusColor;
	internal	float			EngineSound;
	internal	float			defaultEngineVolume;
	internal	float			fadingSkids					= 0f;
	private		float			oldVelocity;
	
	internal	Renderer		MonkeyProp;
	/// <summary>
	/// Seconds of ghosting left. HandleGhosting counts it down only while the car's own
	/// first-person hiding is not in effect.
	/// </summary>
	internal	float			ghosting					= 0f;
	internal	bool			ghostingState				= false;
	internal	DrakkarPulsar	ghostingPulsar				= new DrakkarPulsar(0.05f, TimeSlices.Middle);
	
	/// <summary>
	/// Scratch vectors shared by several methods. Each use overwrites them, so they carry no
	/// meaning between calls.
	/// </summary>
	private		Vector3			v3;
	private		Vector3			vv3;
	/// <summary>
	/// Path cursor reused by GetPosition and GetPositionFromLength across frames, for both
	/// AutoStraight and the AI look-ahead.
	/// </summary>
	private		PathPosition	AIpPos;
	/// <summary>
	/// Steps 0..4 in DoSensorUpdate, so each call casts only one pair of rays.
	/// </summary>
	private		int				raycastDistribution			= 0;
	private		GameObject		go;
	private		Car_SC			car;
	private		Missile			miss;
	private		GameObject		Prop;
	private		Material		PropMaterial;
	private		float			steerAnim;
	/// <summary>
	/// The car directly behind that has already triggered a taunt. ProximityHandling keeps it set
	/// so the same follower does not cause a second taunt.
	/// </summary>
	private		Car_SC			currentFollower;
	
	private		bool			touchedControls				= false;
	private		bool			playingSkids;
	private		bool			playingOffroad;
	
	internal	bool			stopOnFinish				= false;
	internal	int				stalls						= 0;
	internal	int				obstaclesHit				= 0;
	private		bool			IsBoss;
	internal GUI_Tracker LeftRightTracker;
	internal DrakkarSprite s_Left, s_Right, s_Brake;
	
	/// <summary>
	/// Race position of the human player. ChasingSpeed uses it to look up the player's car in
	/// SortedCars.
	/// </summary>
	public static int PlayerPosition = 0;
	public static bool TheresAWinner = false;
	public static int Winner = -1;
	/// <summary>
	/// Animation clip names. ProximityHandling picks one at random and plays it on MonkeyAnim.
	/// </summary>
	public static string[] Taunts = new string[] {"Taunt1","Taunt2","Taunt3","Taunt4","Taunt5","Taunt6","Taunt7","Taunt8","Taunt9","Taunt10","Taunt10"};
	
	/// <summary>
	/// Chooses where this car's customization comes from, in this order: the local save, the remote
	/// player's data, or RunnersCustom for networked AI cars numbered above 1 (number 2 reads entry
	/// 0). A boss in slot 5 overrides all of these. It then rebuilds every visual part. Player.Init
	/// runs first because every later check reads Player state.
	/// </summary>
	public void CustomizeAll()
	{
		Player.Init();
		
		// Is this the current player?
		if(PlayerNumber == Player.LocalPlayer)
		{
			AI = false;
			Customization.CopyFrom(Player.SaveGame.Customization);
		}
		
		// Is this the remote player? Are we in multiplayer?
		if(Player.Multiplayer && Player.Connected)
		{
			if(PlayerNumber == Player.RemotePlayer)
			{
				AI = false;
				Customization.CopyFrom(Player.OtherPlayerCustom);
			}
			// Is this a net computer-controlled car?
			else if(PlayerNumber > 1)
			{
				// Networked AI cars take their look from shared data, so the random choices in the
				// Customize methods are skipped for them.
				AI = true;
				Customization.CopyFrom(Player.RunnersCustom[PlayerNumber-2]);
			}
		}
		
		// If this is supposed to be a boss car, we'll replace the custom data with the boss one
		if(PlayerNumber == 5 && Player.BossList[Player.SaveGame.CurrentLevel].BossPresent)
		{
			// IsBoss is set only here. Every later random-customization check and the AI skill
			// bonuses read it.
			IsBoss = true;
			Customization.CopyFrom(ResourcesList.instance.Bosses[Player.BossList[Player.SaveGame.CurrentLevel].BossNumber].Custom);
		}
		
		// After that, we do the customization actually
		monkeyMaterial = Monkey.material;
		monkeyMaterial.name = "monkey_"+PlayerNumber;
		
		// The model must come first. CustomizeSkin writes to Model.carMaterial, and
		// CustomizeWheels copies wheel anchor positions from Model.
		CustomizeModel();
		CustomizeSkin();
		CustomizeWheels();
		CustomizeMonkey();
		
		// Always set the engine first so for configuring, it has a default Car object
		EngineConfig.Car = this;			
	}
	
	/// <summary>
	/// Destroys any previous model so that repeated calls replace it. Single-player AI cars that
	/// are not bosses get a random car type, model, two colours and pearl flag, with type and model
	/// moved to unlocked entries. The model is then instantiated under this car, tinted and
	/// labelled with a name.
	/// </summary>
	public void CustomizeModel()
	{
		if(Model)
			DestroyImmediate(Model.gameObject, true);

		if(AI && !IsBoss && !Player.Multiplayer)
		{
			Customization.CarType = UnityEngine.Random.Range(0, ResourcesList.instance.CarTypes.Length);
			Customization.CarType = Player.NextUnlockedCarType(Customization.CarType);
			Customization.Model = UnityEngine.Random.Range(0, ResourcesList.instance.CarTypes[Customization.CarType].Models.Length);
			Customization.Model = Player.NextUnlockedModel(Customization.CarType, Customization.Model);
			Customization.Color1 = UnityEngine.Random.Range(0, ResourcesList.instance.Colors.Length);
			Customization.Color2 = UnityEngine.Random.Range(0, ResourcesList.instance.Colors.Length);
			Customization.Pearl = UnityEngine.Random.value>0.5f;
		}
		
		int c1i = Customization.Color1;
		int c2i = Customization.Color2;
		Color pearlCol;
		// A pearl finish uses a third of the inverse of Color2. For example, Color2 (0.3, 0.6,
		// 0.9) gives (0.233, 0.133, 0.033). Without pearl the tint is black. Alpha is 0.1 in both
		// cases.
		if(Customization.Pearl)
		{
			pearlCol.r = (1 - ResourcesList.instance.Colors[c2i].r) * 0.333333f;
			pearlCol.g = (1 - ResourcesList.instance.Colors[c2i].g) * 0.333333f;
			pearlCol.b = (1 - ResourcesList.instance.Colors[c2i].b) * 0.333333f;
		}
		else
		{
			pearlCol.r = 0;
			pearlCol.g = 0;
			pearlCol.b = 0;					
		}
		pearlCol.a = 0.1f;
		
		// The loaded prefab is instantiated and then reset to zero local position and rotation, so
		// it sits exactly on the car root.
		go = ResourcesList.LoadCarModel(Customization.CarType, Customization.Model);
		go = Instantiate(go) as GameObject;
		Model = go.GetComponent(typeof(CarModel)) as CarModel;
		Model.transform.parent = _transform;
		Model.transform.localPosition = Vector3.zero;
		Model.transform.localRotation = Quaternion.identity;
		Model.Car = this;
		
		// The plate name comes from the signed-in Play Games account, shortened by GetCorrectName,
		// or the fixed text "Player" otherwise.
		if(PlayGameServices.isSignedIn())
			Model.SetPlayerName(GetCorrectName(PlayGameServices.getLocalPlayerInfo().name));
		else
			Model.SetPlayerName("Player");
			
		Model.SetMaterials();
		Model.carMaterial.SetColor("_Col1", ResourcesList.instance.Colors[c1i]);
		Model.carMaterial.SetColor("_Col2", ResourcesList.instance.Colors[c2i]);
		Model.carMaterial.SetColor("_Pearl", pearlCol);
		
		// Sets the text on the plates. Bosses show their Targa text. Single-player AI cars pick a
		// random foe name, while in multiplayer the name already in Customization is kept. Human
		// cars change plate text only in multiplayer, so a single-player human keeps the
		// SetPlayerName value.
		if(AI)
		{
			if(IsBoss)
			{
				int bossN = Player.BossList[Player.SaveGame.CurrentLevel].BossNumber;
				Customization.Name = ResourcesList.instance.Bosses[bossN].Custom.Name;
				foreach(var text in Model.Texts)
				{
					text.Text = ResourcesList.instance.Bosses[bossN].Targa;
					text.UpdateText();
				}
			}
			else
			{
				// Only select a name if this is not a multiplayer game, otherwise it should have been set by now
				if(!Player.Multiplayer)
					Customization.Name = ResourcesList.PickFoeName();
				
				foreach(var text in Model.Texts)
				{
					text.Text = Customization.Name;
					text.UpdateText();
				}
			}
		}
		else 
		{
			if(Player.Multiplayer)
			{
				foreach(var text in Model.Texts)
				{
					text.Text = Customization.Name;
					text.UpdateText();
				}
			}
		}
		
		// Frees assets that are no longer referenced, such as those of a model destroyed above.
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Names longer than 8 characters are cut to their first 8 characters plus a dot, so a
	/// 10-character name becomes 9 characters. Names of 8 or fewer characters are returned
	/// unchanged.
	/// </summary>
	string GetCorrectName (string name)
	{
		if(name.Length>8)
			return name.Substring(0,8)+".";
		else
			return name;
	}
	
	/// <summary>
	/// Unloads the previous skin texture before loading the new one. It needs Model to exist,
	/// because the texture is written to Model.carMaterial under "_Fx".
	/// </summary>
	public void CustomizeSkin()
	{
		if(Skin)
			Resources.UnloadAsset(Skin);
		
		if(AI && !IsBoss && !Player.Multiplayer)
			Customization.Skin = UnityEngine.Random.Range(0, ResourcesList.instance.CarTypes[Customization.CarType].Skins.Length);
		
		Skin = ResourcesList.LoadSkin(Customization.CarType, Customization.Skin);
		Model.carMaterial.SetTexture("_Fx", Skin);
		
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Replaces the wheel set in the same way CustomizeModel replaces the body. Single-player AI
	/// cars that are not bosses pick a random wheel set for their car type.
	/// </summary>
	public void CustomizeWheels()
	{
		if(WheelSet)
			DestroyImmediate(WheelSet.gameObject, true);
		
		if(AI && !IsBoss && !Player.Multiplayer)
			Customization.WheelSet = UnityEngine.Random.Range(0, ResourcesList.instance.CarTypes[Customization.CarType].WheelSets.Length);
		
		int c1i = Customization.Color1;
		int c2i = Customization.Color2;
		Color pearlCol;
		// The wheel pearl tint differs from the body's. Without pearl it is a third of Color1
		// instead of black; for example, Color1 (0.9, 0.3, 0) gives (0.2997, 0.0999, 0).
		if(Customization.Pearl)
		{
			pearlCol.r = (1 - ResourcesList.instance.Colors[c2i].r) * 0.333f;
			pearlCol.g = (1 - ResourcesList.instance.Colors[c2i].g) * 0.333f;
			pearlCol.b = (1 - ResourcesList.instance.Colors[c2i].b) * 0.333f;
		}
		else
		{
			pearlCol.r = ResourcesList.instance.Colors[c1i].r * 0.333f;
			pearlCol.g = ResourcesList.instance.Colors[c1i].g * 0.333f;
			pearlCol.b = ResourcesList.instance.Colors[c1i].b * 0.333f;
		}
		pearlCol.a = 0.1f;
		
		go = ResourcesList.LoadWheels(Customization.CarType, Customization.WheelSet);
		go = Instantiate(go) as GameObject;
		WheelSet = go.GetComponent(typeof(WheelsManager)) as WheelsManager;
		WheelSet.Car = this;
		WheelSet.Car_T = _transform;
		WheelSet.transform.parent = _transform;
		WheelSet.transform.localPosition = Vector3.zero;
		WheelSet.transform.localRotation = Quaternion.identity;
		
		WheelSet.SetMaterials();
		
		// Colours are applied only when a model exists. Each wheel's parent pivot is moved to the
		// model's matching anchor, so wheels line up with any body.
		if(Model)
		{
			WheelSet.wheelMaterial.SetColor("_Col1", ResourcesList.instance.Colors[c1i]);
			WheelSet.wheelMaterial.SetColor("_Col2", ResourcesList.instance.Colors[c2i]);
			WheelSet.wheelMaterial.SetColor("_Pearl", pearlCol);	
			
			WheelSet.FrontL.transform.parent.localPosition = Model.FrontLeft.localPosition;
			WheelSet.FrontR.transform.parent.localPosition = Model.FrontRight.localPosition;
			WheelSet.RearL.transform.parent.localPosition = Model.RearLeft.localPosition;
			WheelSet.RearR.transform.parent.localPosition = Model.RearRight.localPosition;			
		}
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// The "_Back" colour is Color1 scaled to a quarter. For example, (0.8, 0.4, 0.2) becomes (0.2,
	/// 0.1, 0.05). Unity's Color times float also scales alpha.
	/// </summary>
	public void CustomizeMonkey()
	{
		if(Monkey)
		{
			monkeyMaterial.SetColor("_Col1", ResourcesList.instance.Colors[Customization.Color1]);
			monkeyMaterial.SetColor("_Col2", ResourcesList.instance.Colors[Customization.Color2]);
			monkeyMaterial.SetColor("_Back", ResourcesList.instance.Colors[Customization.Color1]*0.25f);
			
			CustomizeProp();
		}
	}
	/// <summary>
	/// Replaces the prop on the driver. Single-player AI cars that are not bosses pick a random
	/// prop. A prop entry whose Name is empty means no prop, and the method returns before loading
	/// anything.
	/// </summary>
	public void CustomizeProp()
	{
		if(Prop)
			DestroyImmediate(Prop);
		
		if(AI && !IsBoss && !Player.Multiplayer)
			Customization.MonkeyProp = UnityEngine.Random.Range(0, ResourcesList.instance.Props.Length);
		
		if(ResourcesList.instance.Props[Customization.MonkeyProp].Name==string.Empty)
		{
			if(Prop)
				DestroyImmediate(Prop);
			return;
		}
		
		go = ResourcesList.LoadProp(Customization.MonkeyProp);
		Prop = Instantiate(go) as GameObject;
		Prop.transform.parent = PropsPlacement;
		Prop.transform.localPosition = Vector3.zero;
		Prop.transform.localRotation = Quaternion.identity;
		
		// The tint goes on the root renderer, or on the first child renderer when the root has
		// none. .material gives an instance, so Color2 and Color1 tint only this prop.
		MonkeyProp = Prop.renderer;
		if(MonkeyProp == null) 
		{
			MonkeyProp = Prop.GetComponentInChildren(typeof(Renderer)) as Renderer;
			PropMaterial = MonkeyProp.material;
		}
		else
			PropMaterial = Prop.renderer.material;
		
		PropMaterial.SetColor("_Color", ResourcesList.instance.Colors[Customization.Color2]);
		PropMaterial.SetColor("_Back", ResourcesList.instance.Colors[Customization.Color1]);
	}
	
	/// <summary>
	/// Sets engine figures. The local human gets skills in 0..1 mapped onto the MIN..MAX ranges,
	/// and a remote human car is left unchanged. AI cars get a single skill value from their
	/// progression, with level and slot adjustments, applied to every figure.
	/// </summary>
	public void ConfigureCar()
	{
		if(!AI)
		{
			if(Player.LocalPlayer == PlayerNumber) 
			{			
				EngineConfig.Acceleration = Mathf.Lerp(ACCELERATION_MIN, ACCELERATION_MAX, Player.SaveGame.Skills.Acceleration);
				EngineConfig.MaxSpeed = Mathf.Lerp(MAXSPEED_MIN, MAXSPEED_MAX, Player.SaveGame.Skills.MaxSpeed);			
				EngineConfig.AntiRoll = Mathf.Lerp(ROLLBAR_MIN, ROLLBAR_MAX, Player.SaveGame.Skills.Stability);
				EngineConfig.AeroLift = Mathf.Lerp(AEROLIFT_MIN, AEROLIFT_MAX, Player.SaveGame.Skills.Stability);
				EngineConfig.Grip = Mathf.Lerp(GRIP_MIN, GRIP_MAX, Player.SaveGame.Skills.Grip);
				
				// Stop here if we are on a multiplayer game
				if(Player.Multiplayer)
				{
					// Multiplayer gets one fixed boost and returns before the difficulty bonuses,
					// so both human players stay on equal terms.
					EngineConfig.MaxSpeed += 2f;
					EngineConfig.Acceleration *= 1f;
					return;
				}
				
				// This bonuses are applied here so they won't affect the performance of acars
				switch(Player.SaveGame.Options.Difficulty)
				{
				// Example: Easy with a MaxSpeed skill of 0.5 gives 32.5 + 4 = 36.5.
				case DIFFICULTY.Easy:
					EngineConfig.MaxSpeed += 4f;
					EngineConfig.Acceleration += 300f;
					EngineConfig.AntiRoll += 200f;
					EngineConfig.AeroLift += 200f;
					break;
				case DIFFICULTY.Normal:
					EngineConfig.MaxSpeed += 3f;
					EngineConfig.Acceleration += 200f;
					break;
				case DIFFICULTY.Hard:
					EngineConfig.MaxSpeed += 2f;
					EngineConfig.Acceleration *= 1f;
					break;
				}
			}
		}
		else 
		{
			// The AI skill is the progression value times 0.95. With an NVIDIA SHIELD controller
			// in single player the hardcore progression is used instead.
			float skill = 0f;
			if(DrakkarJoypad.CurrentController == DrakkarJoypad.CONTROLLERS.NVIDIA_SHIELD && !Player.Multiplayer)
				skill = Player.CalculateAISkills(Sensors.AiProgressionHardcore) * 0.95f;
			else
			{
				skill = Player.CalculateAISkills(Sensors.AiProgression) * 0.95f;
			}
			
			// DifficultyBonus is a percentage, so a value of 5 adds 0.05 to skill.
			if(Builder.CreateFromFile != null)
				skill += (Builder.CreateFromFile.DifficultyBonus/100f);
			
			// The highest-numbered slot gets +0.02, or +0.08 when it is a boss. The next four
			// slots down get -0.01, -0.03, -0.06 and -0.09.
			if(IsBoss)
			{
				if(PlayerNumber == GameManager_SC.CarsNumber-1) skill += 0.08f;				
			}
			else 
			{
				if(PlayerNumber == GameManager_SC.CarsNumber-1) skill += 0.02f;
			}
			if(PlayerNumber == GameManager_SC.CarsNumber-2) skill -= 0.01f;
			if(PlayerNumber == GameManager_SC.CarsNumber-3) skill -= 0.03f;
			if(PlayerNumber == GameManager_SC.CarsNumber-4) skill -= 0.06f;
			if(PlayerNumber == GameManager_SC.CarsNumber-5) skill -= 0.09f;
				
			// Only the low end is clamped here. Values above 1 are capped by Mathf.Lerp below.
			if(skill<=0f) skill = 0f;
			
			// Example: CarsNumber 6, PlayerNumber 4 and a progression of 0.5 give skill 0.475 -
			// 0.01 = 0.465. Acceleration is then 2500 + 0.465 × 2500 + 150 = 3812.5, and MaxSpeed
			// is 26 + 0.465 × 13 = 32.045.
			EngineConfig.Acceleration = Mathf.Lerp(ACCELERATION_MIN, ACCELERATION_MAX, skill) + 150f + (IsBoss ? 150 : 0);
			EngineConfig.MaxSpeed = Mathf.Lerp(MAXSPEED_MIN, MAXSPEED_MAX, skill) + (IsBoss ? 1 : 0);
			EngineConfig.AntiRoll = Mathf.Lerp(ROLLBAR_MIN, ROLLBAR_MAX, skill) + 300f;
			EngineConfig.AeroLift = Mathf.Lerp(AEROLIFT_MIN, AEROLIFT_MAX, skill) + 200f;
			EngineConfig.Grip = Mathf.Lerp(GRIP_MIN, GRIP_MAX, skill) + 0.1f;
		}
	}
	
	/// <summary>
	/// In a connected multiplayer game, cars 1, 4 and 5 belong to the client and all others to the
	/// server. A car is local when it belongs to this side; for example, the server sees car 4 as
	/// not local. Outside a connected multiplayer game every car is local.
	/// </summary>
	public bool IsLocalCar()
	{
		if(Player.Multiplayer && Player.Connected)
		{
			if(Player.isServer)
			{
				if(PlayerNumber==1 || PlayerNumber==4 || PlayerNumber==5) // client, it's me
					return false;
				else 
					return true;
			}
			else
			{
				if(PlayerNumber==1 || PlayerNumber==4 || PlayerNumber==5) // Server's
					return true;
				else
					return false;
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Plays "Nos" while a speed boost is active and "Run" otherwise, but only once the race is
	/// running. Turn layers are off during Nos. Otherwise steerAnim ramps at 1 per second toward +1
	/// or -1 while |currentSteer| is above 2, and decays toward 0 when it is not.
	/// </summary>
	public void HandleAnims ()
	{
		if(finished) return;
		
		if(canRun)
		{
			if(currentSpeedActive)
			{
				if(!MonkeyAnim["Nos"].enabled)
					MonkeyAnim.CrossFade("Nos", 0.1f);					
			}
			else
			{
				if(!MonkeyAnim["Run"].enabled)
					MonkeyAnim.CrossFade("Run", 0.1f);
			}
		}
		
		if(MonkeyAnim["Nos"].enabled) 
		{
			MonkeyAnim["LTurn"].enabled = false;
			MonkeyAnim["RTurn"].enabled = false;
			return;
		}
		
		if(currentSteer>2f)
			steerAnim+= Time.deltaTime; 
		else if(currentSteer<-2f)
			steerAnim-= Time.deltaTime; 
		else 
		{
			if(steerAnim>0f) steerAnim-= Time.deltaTime;
			if(steerAnim<0f) steerAnim+= Time.deltaTime;
		} 
		
		steerAnim = Mathf.Clamp(steerAnim, -1f, 1f);
		
		// steerAnim splits weight between the turn clip and Run. For example, 0.4 gives RTurn 0.4
		// and Run 0.6, and -0.4 gives LTurn 0.4 and Run 0.6.
		if(steerAnim>0f) 
		{
			MonkeyAnim["RTurn"].enabled = true; MonkeyAnim["LTurn"].enabled = false;
			MonkeyAnim["RTurn"].weight = steerAnim; MonkeyAnim["Run"].weight = 1f-steerAnim; 
		}
		if(steerAnim<0f) 
		{
			MonkeyAnim["LTurn"].enabled = true; MonkeyAnim["RTurn"].enabled = false;
			MonkeyAnim["LTurn"].weight = -steerAnim; MonkeyAnim["Run"].weight = 1f+steerAnim; 
		}
	}
	
	/// <summary>
	/// AI cars that can run hand over to RunAI and skip everything below. Before the start, every
	/// car brakes and AI cars only update taunts. The real-time block runs only for the human car
	/// controlled on this device.
	/// </summary>
	public void DrivingControls ()
	{				
		if(canRun) 
		{
			if(AI) 
			{
				// Pressing F gives every running AI car 10 seconds of ghosting.
				if(Input.GetKeyDown(KeyCode.F))
					ghosting = 10f;
				
				RunAI();
				return;
			}
		}
		else 
		{
			WheelSet.breakingTorque = true;
			if(AI)
			{
				ProximityHandling();
			}
		}
		
		// The real time controls
		if( (!AI && !Player.Multiplayer) || (!AI && Player.Multiplayer && PlayerNumber == Player.LocalPlayer))
		{
			// The car accelerates only when it is not braking, so before canRun is set (brake
			// forced above) there is no throttle.
			WheelSet.accelerationForce = !WheelSet.breakingTorque;
			touchedControls = false;
			Vector2 controls = Vector2.zero;
			
			// This is done in order to support a joypad being connected simultaneously with touch controls on mobile devices
			if(DrakkarJoypad.JoyPad)
			{
				// Right gives +1 and left gives -1, so holding both cancels to 0. The joypad sets
				// currentSteer to a full ±10 at once.
				controls.x = (DrakkarJoypad.GetRightContinuos()?1:0) + (DrakkarJoypad.GetLeftContinuos()?-1:0);
				currentSteer = 10f * controls.x;
				touchedControls = Mathf.Abs(controls.x)>0.1f;
				
				// Use of bonuses
				if(DrakkarJoypad.X_Down())
				{
					// One X press uses every counter that is non-zero. GetBonus zeroes the other
					// weapon counters on pickup, so usually only one bonus fires.
					if(currentAmmo>0)
					{
						PlayBonusActivation(ROAD_BONUS.MISSILE); currentAmmo--;
						GameManager_SC.instance.MP_PlayBonus(PlayerNumber, ROAD_BONUS.MISSILE);
					}
					if(currentWaves>0) 
					{
						PlayBonusActivation(ROAD_BONUS.WAVE); currentWaves--;
						GameManager_SC.instance.MP_PlayBonus(PlayerNumber, ROAD_BONUS.WAVE);						
					}
					if(currentShieldTime>0f)
					{
						currentShieldActive = true;
						PlayBonusActivation(ROAD_BONUS.SHIELD);
						GameManager_SC.instance.MP_PlayBonus(PlayerNumber, ROAD_BONUS.SHIELD);
					}					
				}
			}
			else if(!AI)
			{
				// Tilt steering is the accelerometer x value times 15, clamped to ±10; for
				// example, 0.5 gives 7.5. Values within ±1 count as no input, so AutoStraight can
				// take over.
				if(Player.SaveGame.Options.TiltToSteer) 
				{
					currentSteer = Mathf.Clamp(15f*DrakkarInput.GetAcceleration(0.1f).x, -10f, 10f);
					if(Mathf.Abs(currentSteer)>1f)
						touchedControls = true;		
				}
				else if(!DrakkarInput.IsInside(GameManager_SC.instance.s_Missile, GameManager_SC.instance.s_Missile.TouchScale) && !DrakkarInput.IsInside(GameManager_SC.instance.s_Shock, GameManager_SC.instance.s_Shock.TouchScale) && !DrakkarInput.IsInside(GameManager_SC.instance.s_Shield, GameManager_SC.instance.s_Shield.TouchScale))
				{
					// Touches over any of the three bonus buttons are ignored for steering. Left
					// takes priority over right when both are pressed.
					if(DrakkarInput.ButtonDown(s_Left)) 
					{
						touchedControls = true; currentSteer = -10;
					}
					else 
					{
						touchedControls = DrakkarInput.ButtonDown(s_Right);
						currentSteer = DrakkarInput.ButtonDown(s_Right)?10:0; 
					}
				}
				
				// Firing the missile
				if(currentAmmo>0 && DrakkarInput.ButtonPress(GameManager_SC.instance.s_Missile))
				{
					PlayBonusActivation(ROAD_BONUS.MISSILE); currentAmmo--;
					GameManager_SC.instance.MP_PlayBonus(PlayerNumber, ROAD_BONUS.MISSILE);
				}
				// Emitting a shock wave
				if(currentWaves>0 && DrakkarInput.ButtonPress(GameManager_SC.instance.s_Shock)) 
				{
					PlayBonusActivation(ROAD_BONUS.WAVE); currentWaves--;
					GameManager_SC.instance.MP_PlayBonus(PlayerNumber, ROAD_BONUS.WAVE);
				}
				// Activating the shield
				if(currentShieldTime>0f && DrakkarInput.ButtonPress(GameManager_SC.instance.s_Shield))  
				{
					currentShieldActive = true;
					PlayBonusActivation(ROAD_BONUS.SHIELD);
					GameManager_SC.instance.MP_PlayBonus(PlayerNumber, ROAD_BONUS.SHIELD);
				}
			}
			// Steering eases more slowly as the car speeds up, down to half rate at velocity 40
			// and beyond. For example, SteeringSpeed 5 at velocity 20 gives 3.75.
			LerpSteering (SteeringSpeed * Mathf.Lerp(1f, 0.5f, WheelSet.Velocity/40f));
			AutoStraight();	
		}
	}
	
	/// <summary>
	/// With no steering input, it aims the car along the path. The path node's forward is turned
	/// into car space, and the arcsine of its x gives the heading error in degrees. For example, x
	/// 0.5 gives 30°, which is clamped to 10 and then scaled by AutoSteering (three times that with
	/// a shield). lengthFromStart is updated on every call.
	/// </summary>
	private void AutoStraight() {
		float pathAngle = 0f;
		if(!touchedControls)
		{
			v3 = _transform.InverseTransformDirection(Builder.Path.Nodes[WheelSet.pathPosition.lastNode].forward);
			v3.Normalize();
			pathAngle = Mathf.Asin(v3.x) * Mathf.Rad2Deg;
			// Asin returns NaN when its input lies outside -1..1, so NaN is treated as no
			// correction.
			if(float.IsNaN(pathAngle)) pathAngle = 0f;
			steering = Mathf.Clamp(pathAngle, -10f, 10f);
			steering = steering * EngineConfig.AutoSteering * (currentShieldActive?3:1);
		}
		
		lengthFromStart = Builder.Path.GetPosition(ref AIpPos, _transform.position);
	}
	
	/// <summary>
	/// Touch and tilt input is eased toward the target. For example, speed 10 with a 0.02 s frame
	/// closes 20% of the gap per frame, and Lerp stops at the target. With a joypad the target is
	/// applied at once.
	/// </summary>
	private void LerpSteering(float speed)
	{
		if(!DrakkarJoypad.JoyPad)
			steering = Mathf.Lerp(steering, currentSteer, speed*Time.deltaTime);
		else
			steering = currentSteer;
	}
	
	/// <summary>
	/// Reports a hit only when a trigger contact has happened since the last report and the speed
	/// has dropped by more than 2 between calls. The drop is truncated to an int: 30 to 26.5 gives
	/// 3, which is reported, while a drop of 2.9 gives 2 and is ignored.
	/// </summary>
	public void DetectDamage () {
		int speedLoss = (int)(oldVelocity - WheelSet.Velocity);
		
		// Check the speed loss
		if(triggerCollisions>0 && speedLoss > 2) {
			Params.P1 = speedLoss;
			Get_Msg("hit", this);
			triggerCollisions = 0;
		}
		
		oldVelocity = WheelSet.Velocity;
	}
	
	/// <summary>
	/// Stall check. It returns false during the first STALL_DURATION seconds counted by
	/// fromLastStall, which this method only increases. After that it returns true if the car has
	/// stopped, if it is moving more than 60° away from where it faces (dot below 0.5), if it is
	/// tipped so that up.y is below 0.1, or if it moves faster than 1 at more than about 75° from
	/// the path (dot below 0.25).
	/// </summary>
	public bool DetectStall ()
	{
		fromLastStall+= Time.deltaTime;
		if(fromLastStall<STALL_DURATION) return false;
		
		currentMaxVelocity = Mathf.Max(currentMaxVelocity, WheelSet.Velocity);
		// The stopped and reversing checks start only once the car has ever gone faster than 1, so
		// a car still on the grid is not counted as stalled.
		if(currentMaxVelocity>1f)
		{
			if(WheelSet.Velocity<=0) return true;
			
			if(Vector3.Dot(_rigidbody.velocity.normalized, _transform.forward) < 0.5f) return true;
		}
		
		if(_transform.up.y < 0.1f) return true;
		
		if(WheelSet.Velocity>1f)
			if(Vector3.Dot(_rigidbody.velocity.normalized, Builder.Path.Nodes[WheelSet.pathPosition.lastNode].forward) < 0.25f) return true;
		
		return false;
	}
	
	/// <summary>
	/// Switches the physics layer to match the ghosting state. While ghosting, meshes blink and the
	/// countdown runs. When the camera follows this car in first-person view, its own meshes are
	/// hidden instead. In all other cases every renderer is shown.
	/// </summary>
	public void HandleGhosting ()
	{
		if(!_gameObject) return;
		if(!Model) return;
		
		_gameObject.layer = (ghosting>0) ? GHOSTCARS_LAYER : CARS_LAYER;
		
		// Once the car has finished, its meshes are no longer hidden for first-person view.
		bool showOwn = IsFollowedByCamera() && Camera_SC.FPView;
		if(finished) showOwn = false;
		
		// The visibility is set before the pulsar check, so a toggle takes effect on the next
		// call.
		if(ghosting > 0f && !showOwn)
		{
			ghosting -= Time.deltaTime;
			Model.SetRenderer(ghostingState);
			WheelSet.SetRenderer(ghostingState);
			Monkey.enabled = ghostingState;
			if(MonkeyProp) MonkeyProp.enabled = ghostingState;
			
			if(ghostingPulsar.Get()) ghostingState = !ghostingState;
		}
		else if(showOwn)
		{
			Model.SetRenderer(!Camera_SC.FPView);
			WheelSet.SetRenderer(!Camera_SC.FPView);
			Monkey.enabled = !Camera_SC.FPView;
			if(MonkeyProp) MonkeyProp.enabled = !Camera_SC.FPView;
		}
		else
		{
			Model.SetRenderer(true);
			WheelSet.SetRenderer(true);
			Monkey.enabled = true;
			if(MonkeyProp) MonkeyProp.enabled = true;
		}
	}

	/// <summary>
	/// Looks up the on-screen left and right sprites. This must run before DrivingControls reads
	/// s_Left and s_Right for touch steering.
	/// </summary>
	public void GUI_Setup ()
	{
		s_Left = D_DrakkarGUI.MainGUI.GetSprite ("L");
		s_Right = D_DrakkarGUI.MainGUI.GetSprite ("R");
		LeftRightTracker = s_Left.DrivenBy.Tracker as GUI_Tracker;
	}
	
	/// <summary>
	/// True while the car is still within its start zone: lengthFromStart at most 80 - 2 ×
	/// PlayerNumber. For example, car 3 leaves it after 74.
	/// </summary>
	public bool StartSequence ()
	{
		return lengthFromStart<= 80-PlayerNumber*2;
	}
	
	/// <summary>
	/// The index works out to CarsNumber - 1 - PlayerNumber. With 6 cars, car 0 uses start point 5
	/// and car 5 uses point 0; with 4 cars, car 0 uses point 3. PlayerNumber must be below
	/// CarsNumber.
	/// </summary>
	public void StartGrid () {
		_transform.position = Builder.StartPoints[5-PlayerNumber - (6-GameManager_SC.CarsNumber)].position;
		_transform.rotation = Builder.StartPoints[5-PlayerNumber - (6-GameManager_SC.CarsNumber)].rotation;
	}
	
	public bool IsFollowedByCamera ()
	{
		return PlayerNumber == Camera_SC.instance.FollowingPlayerNumber;
	}
	
	public bool IsPolePosition ()
	{
		return RacePosition == 0;
	}
	
	public bool IsLastPosition ()
	{
		return RacePosition == GameManager_SC.CarsNumber -1;
	}
	
	/// <summary>
	/// Returns the car one place ahead in SortedCars, or null for the leader.
	/// </summary>
	public Car_SC GetNextCar ()
	{
		if(IsPolePosition()) return null;
		return Car_SC.SortedCars[RacePosition - 1];
	}
	
	/// <summary>
	/// Returns the car one place behind in SortedCars, or null for the last car.
	/// </summary>
	public Car_SC GetPrevCar ()
	{
		if(IsLastPosition()) return null;
		return Car_SC.SortedCars[RacePosition + 1];
	}
	
	/// <summary>
	/// Gap along the path regardless of which car is ahead.
	/// </summary>
	public float DistanceFromCar (Car_SC car)
	{
		return Mathf.Abs(lengthFromStart - car.lengthFromStart);
	}
	
	/// <summary>
	/// Returns the first missile sent by another car whose path length lies within distance behind
	/// this car. For example, at 500 with distance 150, a missile at 400 counts, while one at 350
	/// or 510 does not.
	/// </summary>
	public Missile GetAproachingMissile (float distance)
	{ 
		if(!GameManager_SC.instance) return null;
		if(GameManager_SC.instance.ActiveMissiles == null) return null;
		
		for(int i = 0; i < GameManager_SC.instance.ActiveMissiles.Count; i++)
		{ 
			var missile = GameManager_SC.instance.ActiveMissiles[i];
			
			if(missile.sender != this && missile.pathLength > lengthFromStart-distance && missile.pathLength < lengthFromStart) 
			{
				return missile;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Only the car the camera follows shows a warning. The marker is placed on the path at the
	/// car, or 5 units ahead in first-person or advanced view, and shifted sideways by the
	/// missile's enemyRail along the node's right vector.
	/// </summary>
	public void Missile_Warning ()
	{
		if(!IsFollowedByCamera()) return;
		
		if(finished)
		{
			MissileWarning.SetActive(false);
			return;
		}
		miss = GetAproachingMissile(150f);
        if(miss!= null && miss._gameObject.activeInHierarchy && !stalled && !finished)
        {
			CheckWarningTutorial();
			MissileWarning.SetActive(true);
			WarningSound.volume = 0.7f*Player.SaveGame.Options.Sfx;
			v3 = _transform.position;
			if(Camera_SC.FPView || Camera_SC.AdvancedView) v3 += _transform.forward*5;
			// Note that this writes through WheelSet.pathPosition, the same path cursor the wheels
			// use.
			Builder.Path.GetPositionOnPath(ref WheelSet.pathPosition, ref v3);
			MissileWarning.transform.position = v3 + Builder.Path.Nodes[WheelSet.pathPosition.lastNode]._transform.right*miss.enemyRail;
		}
		else MissileWarning.SetActive(false);
	}
	
	/// <summary>
	/// In play mode, draws an AI car's look-ahead target: 20 units ahead on the path, shifted by
	/// chasingPositionOffset. It also draws the sensor rays, with the front ones lengthened by
	/// speed as in DoSensorUpdate.
	/// </summary>
	void OnDrawGizmos () {
		if(Application.isPlaying && AI)
		{
			PathPosition ai = new PathPosition();
			RoadBuilder builder = FindObjectOfType(typeof(RoadBuilder)) as RoadBuilder;
			
			// This assigns lengthFromStart as a side effect whenever gizmos are drawn.
			lengthFromStart = builder.Path.GetPosition(ref ai, transform.position);
			lengthFromStart+= 20f;
			builder.Path.GetPositionFromLength(ref ai, lengthFromStart);
			
			Vector3 end;
			builder.Path.GetPositionOnPath(ai.lastNode, ai.t, out end);
			
			Vector3 sideOffset = Builder.Path.Nodes[AIpPos.lastNode]._transform.right;
			sideOffset.x *= chasingPositionOffset;
			sideOffset.y *= chasingPositionOffset;
			sideOffset.z *= chasingPositionOffset;
			end.x += sideOffset.x;
			end.y += sideOffset.y;
			end.z += sideOffset.z;
			Gizmos.DrawWireSphere(end, 0.5f);
		}
		
		if(AI) {
			Gizmos.color = new Color(1f, 1f, 1f, 0.5f);
			Gizmos.DrawLine (Sensors.FrontLSensor.position, Sensors.FrontLSensor.position + Sensors.FrontLSensor.forward * Sensors.FrontLength * (1 + Sensors.LenghtVelocityIncrement*(rigidbody.velocity.magnitude/EngineConfig.MaxSpeed)));
			Gizmos.DrawLine (Sensors.FrontRSensor.position, Sensors.FrontRSensor.position + Sensors.FrontRSensor.forward * Sensors.FrontLength * (1 + Sensors.LenghtVelocityIncrement*(rigidbody.velocity.magnitude/EngineConfig.MaxSpeed)));		
			
			Gizmos.DrawLine (Sensors.LeftSensor.position, Sensors.LeftSensor.position + Sensors.LeftSensor.forward * Sensors.SideLength);
			Gizmos.DrawLine (Sensors.RightSensor.position, Sensors.RightSensor.position + Sensors.RightSensor.forward * Sensors.SideLength);
			
			Gizmos.DrawLine (Sensors.AngleLSensor.position, Sensors.AngleLSensor.position - transform.right * Sensors.CornerOffset + Sensors.FrontLSensor.forward * Sensors.FrontLength * (1 + Sensors.LenghtVelocityIncrement*(rigidbody.velocity.magnitude/EngineConfig.MaxSpeed)));
			Gizmos.DrawLine (Sensors.AngleRSensor.position, Sensors.AngleRSensor.position + transform.right * Sensors.CornerOffset + Sensors.FrontRSensor.forward * Sensors.FrontLength * (1 + Sensors.LenghtVelocityIncrement*(rigidbody.velocity.magnitude/EngineConfig.MaxSpeed)));
		}
	}
	
	/// <summary>
	/// AI steps in order. Throttle goes on and the brake comes off. AvoidObstacles may brake and
	/// set currentSteer, and path steering runs only when it does not take over. Steering is held
	/// straight during the start sequence. Speed rubber-banding and taunts follow.
	/// </summary>
	private void RunAI ()
	{
		WheelSet.accelerationForce = true;
		WheelSet.breakingTorque = false;
		
		if(!AvoidObstacles()) 
			Steering();
		
		if(!StartSequence()) LerpSteering(10f);
		else steering = 0f;
		
		ChasingSpeed();
		ProximityHandling();
		
		// Bonus decisions run only in single player or on the server, so the server alone chooses
		// AI actions in multiplayer.
		if(!Player.Multiplayer || Player.isServer) 
			ActionScheduler();
	}
	
	/// <summary>
	/// Taunts once each time a new car directly behind comes within 15 units. For example, at 400 a
	/// follower at 387 qualifies, since it is at or past 385. The follower is forgotten once it
	/// drops more than 15 behind. Nothing happens while stalled, while a taunt is playing or during
	/// the start sequence.
	/// </summary>
	public void ProximityHandling () {
		string tauntAnim = string.Empty;
		
		if(stalled || taunting || StartSequence()) return;
		
		if(IsLastPosition())
		{
			taunting = false;
			currentFollower = null;
			return;
		}
		
		car = GetPrevCar();
		
		if(!canRun) 
		{
			taunting = false;
			currentFollower = car;
			return;
		}
		
		if(currentFollower != car)
		{
			if(car.lengthFromStart >= lengthFromStart - 15f)
			{
				if(canRun)
				{
					taunting = true;
					tauntAnim = Taunts[UnityEngine.Random.Range(0, Taunts.Length)];
					MonkeyAnim.CrossFade(tauntAnim, 0.1f);
					_audioM.AddRandomSound(Sounds.Taunts, (int)SOUND_CHANNEL.FAF);
					// taunting stays true for the clip's length, which blocks further checks until
					// the delayed call clears it.
					Tweener.DelayCall(this, delegate(float t){
						taunting = false; return;
					}, MonkeyAnim[tauntAnim].length);
				}
				currentFollower = car;
			}
		}
		else 
		{
			if(car.lengthFromStart < lengthFromStart - 15f) 
			{
				taunting = false;
				currentFollower = null;
			}
		}
	}
	
	/// <summary>
	/// Calls DoAction once every ActionScheduleTime seconds and resets the timer each time.
	/// </summary>
	private void ActionScheduler ()
	{
		currentScheduleTime+=Time.deltaTime;
		
		if(currentScheduleTime >= Sensors.ActionScheduleTime)
		{
			currentScheduleTime = 0f;
			DoAction();
		}
	}
	
	/// <summary>
	/// At most one bonus per tick, in priority order. First a shield if a missile is coming within
	/// 150. Next a missile at the car ahead, if this car has no tracked missile and that car is
	/// more than 30 away, not stalled and not a boss. Last a wave, once the cooldown has passed, if
	/// a car ahead or behind that is not stalled and not a boss is within 7.
	/// </summary>
	private void DoAction ()
	{
		float carDist = 0f;
		
		if(currentShieldTime>0f && !currentShieldActive)
		{
			if(GetAproachingMissile(150f)!=null)
			{
				DoShield();
				GameManager_SC.instance.MP_PlayBonus(PlayerNumber, ROAD_BONUS.SHIELD);
				return;
			}
		}
		
		if(currentAmmo>0 && !IsPolePosition() && missile == null)
		{
			car = GetNextCar();
			if(!car.stalled && DistanceFromCar(car)>30f && !car.IsBoss)
			{
				DoMissile();
				GameManager_SC.instance.MP_PlayBonus(PlayerNumber, ROAD_BONUS.MISSILE);
				return;
			}
		}
		
		if(currentWaves>0)
		{
			if(lastWaveTime>0f)
			{
				lastWaveTime -= Sensors.ActionScheduleTime;
				return;
			}
			// The 1000 start means that, with no eligible neighbour, the distance check below
			// fails.
			carDist = 1000f;
			car = GetNextCar();
			if(car && !car.stalled && !car.IsBoss)
				carDist = Mathf.Min(carDist, DistanceFromCar(car));
			car = GetPrevCar();
			if(car && !car.stalled && !car.IsBoss)
				carDist = Mathf.Min(carDist, DistanceFromCar(car));
				
			if(carDist <= 7f)
			{
				DoWave();	
				GameManager_SC.instance.MP_PlayBonus(PlayerNumber, ROAD_BONUS.WAVE);
				return;					
			}
		}
	}
	
	/// <summary>
	/// The AI shield always lasts 10 seconds, whatever BonusConfig.ShieldDuration says.
	/// </summary>
	public void DoShield ()
	{
		currentShieldTime = 10f;
		PlayBonusActivation(ROAD_BONUS.SHIELD);
		currentShieldActive = true;
	}
	
	public void DoMissile ()
	{
		currentAmmo--;
		PlayBonusActivation(ROAD_BONUS.MISSILE);
	} 
	
	public void DoWave ()
	{
		currentWaves--;
		PlayBonusActivation(ROAD_BONUS.WAVE);
	}
	
	/// <summary>
	/// Rubber-banding against the player. When more than 10 behind the player, chasing is on and
	/// the speed bonus is at least the player's MaxSpeed + 8. When ahead, chasing stops once more
	/// than 10 ahead; inside 10 the bonus is the player's MaxSpeed + 2 × distance/10. For example,
	/// 5 ahead of a 30 player gives 31, but never less than this car's own MaxSpeed.
	/// </summary>
	private void ChasingSpeed () {
				
			if(PlayerPosition<RacePosition) 
			{
				float distance = (SortedCars[PlayerPosition].lengthFromStart - lengthFromStart);
				Sensors.chasing = distance>10f;
				if(Sensors.chasing) 
				{
					Sensors.chasingTarget = SortedCars[PlayerPosition];
					Sensors.ChasingVelocityBonus = Mathf.Max(EngineConfig.MaxSpeed, Sensors.chasingTarget.EngineConfig.MaxSpeed + (distance>10f?8:0));
				}
			}
			else 
			if(Sensors.chasing) 
			{
				float distance = lengthFromStart - SortedCars[PlayerPosition].lengthFromStart;
				
				if(Builder.Path.GetPosition(ref WheelSet.pathPosition) - Builder.Path.GetPosition(ref SortedCars[PlayerPosition].WheelSet.pathPosition) > 10f)
					Sensors.chasing = false;
				if(Sensors.chasing) Sensors.ChasingVelocityBonus = Mathf.Max(EngineConfig.MaxSpeed, Sensors.chasingTarget.EngineConfig.MaxSpeed + (distance<10f?2f*(distance/10f):0f));
			}
	}
	
	/// <summary>
	/// Turns the look-ahead point into car space and takes the arcsine of its normalized x as the
	/// angle off forward. For example, local (3, 0, 3) gives 45°, which is clamped to 10. The debug
	/// lines show the point's forward and sideways parts.
	/// </summary>
	private void Steering ()
	{
			Vector3 targetLocalPos = _transform.InverseTransformPoint(GetChasingPosition());			
			v3 = targetLocalPos;
			v3.Normalize();
			
			float rotationValue = Mathf.Asin(v3.x) * Mathf.Rad2Deg;
			
			if(float.IsNaN(rotationValue)) rotationValue = 0f;
				currentSteer = Mathf.Clamp(rotationValue, -10f, 10f);

			Debug.DrawLine(_transform.position, _transform.position + (_transform.forward * targetLocalPos.z));
			Debug.DrawLine(_transform.position + (_transform.forward * targetLocalPos.z), _transform.right * targetLocalPos.x + _transform.position+ (_transform.forward * targetLocalPos.z));
	}
	
	/// <summary>
	/// Returns true when it has taken control of currentSteer, and false to let Steering aim at the
	/// path. With both front rays hitting, it adds a push away from the nearer hit. For example,
	/// left at 4 and right at 8 steers right. When both hits are cars the push is cut to 10% and it
	/// returns false. A single front, corner or side hit sets currentSteer outright.
	/// </summary>
	private bool AvoidObstacles ()
	{
		DoSensorUpdate();
		
		if(Sensors.rayFL && Sensors.rayFR) 
		{
			float pushScale, dif;
			// Ray flags come from DoSensorUpdate, which refreshes each pair only on some calls, so
			// they can be a few frames old.
			pushScale = Sensors.carFL && Sensors.carFR ? 0.1f : 1f;
			dif = Sensors.hitFL.distance - Sensors.hitFR.distance;
			if(dif < 0) {
				currentSteer+= Sensors.AvoidSensitivity * pushScale * (1f-Sensors.hitFL.distance/Sensors.FrontLength + WheelSet.Velocity/(EngineConfig.MaxSpeed));
				WheelSet.breakingTorque = lengthFromStart > DONTAVOIDFOR && !Sensors.carFL;
				if(Sensors.carFL) currentSteer = Mathf.Clamp(currentSteer, -4f, 4f);
				return pushScale==1;
			}
			else 
			{
				currentSteer-= Sensors.AvoidSensitivity * pushScale * (1f-Sensors.hitFR.distance/Sensors.FrontLength + WheelSet.Velocity/(EngineConfig.MaxSpeed));
				WheelSet.breakingTorque = lengthFromStart > DONTAVOIDFOR && !Sensors.carFR;
				if(Sensors.carFR) currentSteer = Mathf.Clamp(currentSteer, -4f, 4f);
				return pushScale==1;
			}
				
		}
		else if(Sensors.rayFL) 
		{
			// A single left hit steers right in proportion to hit distance over FrontLength. It
			// brakes only above velocity 15 when the left corner ray also hits a non-car obstacle
			// past DONTAVOIDFOR.
			currentSteer = Sensors.AvoidSensitivity * (Sensors.carFL ? 0.01f : 1f)  * (Sensors.hitFL.distance/Sensors.FrontLength);
			if(Sensors.rayAngleL && WheelSet.Velocity>15f && lengthFromStart > DONTAVOIDFOR && !Sensors.carFL) WheelSet.breakingTorque = true;
			if(Sensors.carFL) currentSteer = Mathf.Clamp(currentSteer, -4f, 4f);
			return true;
		}
		else if(Sensors.rayFR) 
		{
			currentSteer = -Sensors.AvoidSensitivity * (Sensors.carFR ? 0.01f : 1f)  * (Sensors.hitFR.distance/Sensors.FrontLength);
			if(Sensors.rayAngleR && WheelSet.Velocity>15f  && lengthFromStart > DONTAVOIDFOR && !Sensors.carFR) WheelSet.breakingTorque = true;
			if(Sensors.carFR) currentSteer = Mathf.Clamp(currentSteer, -4f, 4f);
			return true;
		}
		// Corner and side avoidance applies only within 4.5 of the path. The corner push weakens
		// with speed: (1.1 - v/50) gives 0.8 at v 15.
		if(WheelSet.distanceFromPath < 4.5) 
		{
			if(Sensors.rayAngleL) 
			{
				currentSteer = Sensors.AvoidSensitivity * 0.3f  * (Sensors.carCL ? 0.01f : 1f) * (1.1f - WheelSet.Velocity/50f);
				if(Sensors.carCL) currentSteer = Mathf.Clamp(currentSteer, -4f, 4f);
				return true;
			}
			else if(Sensors.rayAngleR) 
			{
				currentSteer = -Sensors.AvoidSensitivity * 0.3f * (Sensors.carCR ? 0.01f : 1f) * (1.1f - WheelSet.Velocity/50f);
				if(Sensors.carCR) currentSteer = Mathf.Clamp(currentSteer, -4f, 4f);
				return true;
			}
		}
		if(WheelSet.distanceFromPath < 4.5) 
		{
			if(Sensors.rayL) 
			{
				currentSteer = Sensors.AvoidSensitivity * 0.3f * (1f - Sensors.hitL.distance/Sensors.SideLength);
				return true;
			}
			else if(Sensors.rayR) 
			{
				currentSteer = -Sensors.AvoidSensitivity * 0.3f * (1f - Sensors.hitR.distance/Sensors.SideLength);
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Casts one pair of rays per call over a five-step cycle. Front rays run on steps 0 and 3,
	/// sides on step 1, and corners on steps 2 and 4. Nothing is cast while paused.
	/// </summary>
	void DoSensorUpdate ()
	{
		if(DrakkarTime.Pause) return;
		
		// Velocity-dependent lenght enhancement
		float sensorLength;
		// Front and corner rays lengthen with speed. For example, FrontLength 10 with an increment
		// of 0.5 reaches 15 at MaxSpeed.
		sensorLength = Sensors.FrontLength * (1f + Sensors.LenghtVelocityIncrement * (WheelSet.Velocity/EngineConfig.MaxSpeed));
		
		// Calculating the raycasts
		switch(raycastDistribution)
		{
		// The car flags are updated only on a hit, so after a miss they keep their last value.
		case 0: case 3: // Frontals and roadside barriers
			Sensors.rayFL = Physics.Raycast(Sensors.FrontLSensor.position, Sensors.FrontLSensor.forward, out Sensors.hitFL, sensorLength, Sensors.CollisionMask);
			if(Sensors.rayFL) Sensors.carFL = Sensors.hitFL.collider.gameObject.layer == CARS_LAYER;
			Sensors.rayFR = Physics.Raycast(Sensors.FrontRSensor.position, Sensors.FrontRSensor.forward, out Sensors.hitFR, sensorLength, Sensors.CollisionMask);
			if(Sensors.rayFR) Sensors.carFR = Sensors.hitFR.collider.gameObject.layer == CARS_LAYER;
		break;
		case 1:
			Sensors.rayL = Physics.Raycast(Sensors.LeftSensor.position, Sensors.LeftSensor.forward, out Sensors.hitL, Sensors.SideLength, Sensors.SideCollisionMask);
			if(Sensors.rayL) Sensors.carL = Sensors.hitL.collider.gameObject.layer == CARS_LAYER;
			Sensors.rayR = Physics.Raycast(Sensors.RightSensor.position, Sensors.RightSensor.forward, out Sensors.hitR, Sensors.SideLength, Sensors.SideCollisionMask);
			if(Sensors.rayR) Sensors.carR = Sensors.hitR.collider.gameObject.layer == CARS_LAYER;
		break;
		case 2: case 4: // Inclined Cornered obstacles
			Sensors.rayAngleL = Physics.Raycast(Sensors.AngleLSensor.position, Sensors.AngleLSensor.forward, out Sensors.hitAngleL, sensorLength, Sensors.CollisionMask);
			if(Sensors.rayAngleL) Sensors.carCL = Sensors.hitAngleL.collider.gameObject.layer == CARS_LAYER;
			Sensors.rayAngleR = Physics.Raycast(Sensors.AngleRSensor.position, Sensors.AngleRSensor.forward, out Sensors.hitAngleR, sensorLength, Sensors.CollisionMask);
			if(Sensors.rayAngleR) Sensors.carCR = Sensors.hitAngleR.collider.gameObject.layer == CARS_LAYER;
		break;
		}
		raycastDistribution++;
		if(raycastDistribution == 5) raycastDistribution = 0;
	}
	
	private Vector3 GetChasingPosition () {
		float preview;
		// The look-ahead is 5 below velocity 15 and rises to 15 at velocity 25 and above; for
		// example, velocity 20 gives 10.
		preview = Mathf.InverseLerp(15f, 25f, WheelSet.Velocity ) * 10f + 5f;
		lengthFromStart = Builder.Path.GetPosition(ref AIpPos, transform.position) + preview;
		Builder.Path.GetPositionFromLength(ref AIpPos, lengthFromStart );
		// Obtenemos la coordenada actual
		Builder.Path.GetPositionOnPath(AIpPos.lastNode, AIpPos.t, out v3);
		
		// Before DONTAVOIDFOR the car keeps its own lane offset from the path, holding its grid
		// line.
		if(lengthFromStart < DONTAVOIDFOR ) 
		{
			chasingPositionOffset = WheelSet.relativeDistanceFromPath;
			
			vv3 = Builder.Path.Nodes[AIpPos.lastNode]._transform.right;
			vv3.x = vv3.x * chasingPositionOffset;
			vv3.y = vv3.y * chasingPositionOffset;
			vv3.z = vv3.z * chasingPositionOffset;
			v3.x = v3.x + vv3.x;
			v3.y = v3.y + vv3.y;
			v3.z = v3.z + vv3.z;
		}
		else 
		{
			chasingPositionOffset = 0f;
			// Overtaking: within 8 of the car ahead, aim at the mirrored side of that car's
			// offset, clamped to ±2.8. Magnitudes under 1 are pushed out to 1, with 0 going to -1,
			// and magnitudes over 1.8 are set to 0. For example, the car ahead at +0.5 gives -1,
			// at -1.5 gives 1.5, and at 2.2 gives 0.
			if(RacePosition>0) 
			{
				if(Car_SC.SortedCars[RacePosition-1].lengthFromStart -lengthFromStart < 8f)
				{
					float overtakeOffset = -Mathf.Clamp(Car_SC.SortedCars[RacePosition-1].WheelSet.relativeDistanceFromPath, -2.8f, 2.8f);
					
					if(Mathf.Abs(overtakeOffset) < 1f) {
						if(overtakeOffset<=0) overtakeOffset = Mathf.Clamp(overtakeOffset, -2.8f, -1f);
						else overtakeOffset = Mathf.Clamp(overtakeOffset, 1f, 2.8f);
					}
					else if(Mathf.Abs(overtakeOffset)>1.8f) overtakeOffset = 0;
					
					chasingPositionOffset = overtakeOffset;
				}
				
				if(chasingPositionOffset!=0) 
				{
					vv3 = Builder.Path.Nodes[AIpPos.lastNode]._transform.right;
					vv3.x = vv3.x * chasingPositionOffset;
					vv3.y = vv3.y * chasingPositionOffset;
					vv3.z = vv3.z * chasingPositionOffset;
					v3.x = v3.x + vv3.x;
					v3.y = v3.y + vv3.y;
					v3.z = v3.z + vv3.z;
				}
			}
		}
		return v3;
	}
		
	/// <summary>
	/// Each trigger contact adds one, which DetectDamage uses to tell collisions from ordinary
	/// slowing down.
	/// </summary>
	private void OnTriggerEnter (Collider coll) {
		triggerCollisions++;
	}
	
	/// <summary>
	/// Applies a picked-up bonus and returns true for the five handled types, false otherwise.
	/// Missile, wave and shield each replace the other weapon counters. A shield that is held but
	/// not yet active is dropped by a missile or wave pickup, while an active one keeps running.
	/// Speed takes effect immediately. Stats are counted only for the camera-followed car before it
	/// finishes.
	/// </summary>
	public bool GetBonus (ROAD_BONUS type)
	{
		currentBonus = type;
		switch(type)
		{
			case ROAD_BONUS.MISSILE:
				currentAmmo = BonusConfig.MissileReload;
				currentWaves = 0;
				if(currentShieldTime>0f && !currentShieldActive) currentShieldTime = 0f;
				FlashBonusColor(Color.red);
				CheckBonusTutorial();
				_audioM.AddSound(Sounds.Bonus, (int)SOUND_CHANNEL.FAF);
			return true;
			case ROAD_BONUS.SPEED:
				currentSpeedTime = BonusConfig.SpeedDuration;
				// PlayBonusActivation runs before currentSpeedActive is set, so during an ongoing
				// boost it does not restart the NOS sound.
				PlayBonusActivation(ROAD_BONUS.SPEED);
				currentSpeedActive = true;
				FlashBonusColor(Color.yellow);
				if(IsFollowedByCamera() && !finished){ 
					Player.SaveGame.TotalNOS++;
					Achievements.CheckNOS();
				}
			return true;
			case ROAD_BONUS.SHIELD:
				currentShieldTime = BonusConfig.ShieldDuration;
				currentWaves = 0;
				currentAmmo = 0;
				FlashBonusColor(Color.blue);
				CheckBonusTutorial();
				_audioM.AddSound(Sounds.Bonus, (int)SOUND_CHANNEL.FAF);
			return true;
			case ROAD_BONUS.WAVE:
				currentWaves = BonusConfig.WaveReload;
				currentAmmo = 0;
				if(currentShieldTime>0f && !currentShieldActive) currentShieldTime = 0f;
				FlashBonusColor(Color.cyan);
				CheckBonusTutorial();
				_audioM.AddSound(Sounds.Bonus, (int)SOUND_CHANNEL.FAF);
			return true;
			case ROAD_BONUS.BANANA:
				if(IsFollowedByCamera() && !finished) Player.SaveGame.Skills.Bananas++;
			return true;
		}

		return false;
	}

	/// <summary>
	/// Sends the bonus tutorial message to the manager for the followed car, outside multiplayer,
	/// while Player.Tutorials[3] is false.
	/// </summary>
	void CheckBonusTutorial ()
	{
		if(Player.Multiplayer) return;
		
		if(IsFollowedByCamera() && !Player.Multiplayer && !Player.Tutorials[3]) GameManager_SC.instance.Get_Msg ("tutBonus", this);
	}

    void CheckWarningTutorial()
    {
		if(Player.Multiplayer) return;
        if (IsFollowedByCamera() && !Player.Tutorials[6]) GameManager_SC.instance.Get_Msg("tutWarning", this);
    }
	
	/// <summary>
	/// The glow starts at full colour, and FadeBonusColor fades it over a 1-second tween.
	/// </summary>
	private void FlashBonusColor (Color col)
	{
		BonusColor = col;
		Tweener.LerpCall(this, FadeBonusColor, null, 1f);
	}

	void FadeBonusColor (float t)
	{
		// Alpha is 1 - t, so t of 0.25 gives 0.75. Both the body and wheel materials get the glow.
		BonusColor.a = 1f-t;
			Model.carMaterial.SetColor("_FXGlow", BonusColor);
			WheelSet.wheelMaterial.SetColor("_FXGlow", BonusColor);			
	}
	
	public bool HasSpeedUp ()
	{
		return currentSpeedActive;
	}
	
	public bool HasShield ()
	{
		return currentShieldActive;
	}
	
	/// <summary>
	/// During a speed boost, the NOS pitch goes from 0.7 toward 1.7 as the boost time runs out;
	/// half the time left gives 1.2. The followed car's camera also shakes by a random offset of
	/// radius 0.015.
	/// </summary>
	public void PlayBonusFX ()
	{
		switch(currentBonus)
		{
		case ROAD_BONUS.SPEED:
			_audioM.SetPitch((int)SOUND_CHANNEL.NOS, 0.7f+(1f-currentSpeedTime/BonusConfig.SpeedDuration));
			if(IsFollowedByCamera()) 
				Camera_SC.instance.SubHolder.transform.localPosition =UnityEngine.Random.onUnitSphere*0.015f;			
			break;
		}
	}
	
	/// <summary>
	/// Starts a bonus's effect. Speed adds an impulse along the car's forward unless the body is
	/// kinematic. Missile spawns a projectile at MissileSpot and keeps it in missile, which stops
	/// the AI firing again while it is set. Wave spawns an impact parented to the car and starts a
	/// 3-unit cooldown.
	/// </summary>
	public void PlayBonusActivation (ROAD_BONUS type)
	{
		Vector3 vel;
		switch(type) 
		{
			case ROAD_BONUS.SPEED:
				vel = _rigidbody.velocity;
				vel += _transform.forward*BonusConfig.SpeedInstantVelocityImpulse;
				if(!_rigidbody.isKinematic) _rigidbody.velocity = vel;
			
				if(IsFollowedByCamera() && Sequencer.Sequences["SpeedRumble"] != null) Sequencer.Sequences["SpeedRumble"].Play();
			
				_audioM.AddSound(Sounds.Burst, (int)SOUND_CHANNEL.FAF);
				_audioM.AddRandomSound(Sounds.MonkeyNOS, (int)SOUND_CHANNEL.FAF);
			
				if(!currentSpeedActive) _audioM.PlaySound(Sounds.NOS, (int)SOUND_CHANNEL.NOS);
			break;
			case ROAD_BONUS.SHIELD:
				Shield.SetActive(true);
			break;
			case ROAD_BONUS.MISSILE:
				if(!BonusConfig.MissilePrefab) return;
				if(!MissileSpot) return;
				if(!D_MainSpawner.instance) return;
				if(D_MainSpawner.instance != null && BonusConfig.MissilePrefab && D_MainSpawner.spawn(BonusConfig.MissilePrefab, MissileSpot) != null)
				{
					missile = D_MainSpawner.instance.mono as Missile;
					if(!missile) return;
					missile.sender = this;
					missile.Setup(ref WheelSet.pathPosition, 70f);
					_audioM.AddSound(Sounds.RocketLaunch, (int)SOUND_CHANNEL.FAF);
				}
			break;
			case ROAD_BONUS.WAVE:
				D_MainSpawner.spawn(BonusConfig.WavePrefab, _transform);
				D_MainSpawner.instance.tr.parent = _transform;
				D_MainSpawner.instance.tr.localPosition = Vector3.zero;
				D_MainSpawner.instance.tr.localRotation = Quaternion.identity;
				(D_MainSpawner.instance.mono as Impact).owner = this;
				_audioM.AddSound(Sounds.WaveShot, (int)SOUND_CHANNEL.FAF);
				// DoAction takes ActionScheduleTime off this on each tick. With a 0.5 s schedule,
				// the AI skips wave decisions for 6 ticks.
				lastWaveTime = 3f;
			break;
		}
	}
	
	/// <summary>
	/// Stops the camera shake and fades the NOS sound over 1 second, then calls TurnOffNOS. If a
	/// new boost starts during the fade, the boost pitch and full volume are kept and the sound is
	/// not stopped.
	/// </summary>
	public void ClearSpeedFx () {
		if(IsFollowedByCamera()) Camera_SC.instance.SubHolder.transform.localPosition = Vector3.zero;
		Tweener.LerpCall(this, FadeOutNOS, TurnOffNOS, 1f);
	}
	
	void FadeOutNOS ( float t ) {
		if(currentSpeedActive) 
		{
			_audioM.SetPitch((int)SOUND_CHANNEL.NOS, 0.7f+(1f-currentSpeedTime/BonusConfig.SpeedDuration));
			_audioM.SetVolume((int)SOUND_CHANNEL.NOS, Player.SaveGame.Options.Sfx);
		}
		else 
		{
			// Over the fade, pitch drops from 1.7 to 0.7 and volume from 0.8 × Sfx to 0.
			_audioM.SetPitch((int)SOUND_CHANNEL.NOS, 1.7f-t);
			_audioM.SetVolume((int)SOUND_CHANNEL.NOS, Player.SaveGame.Options.Sfx*0.8f*(1f-t));
		}
	}
	
	void TurnOffNOS ( float t ) {
		if(!currentSpeedActive)	_audioM.StopSound((int)SOUND_CHANNEL.NOS);
	}
	
	public void ClearShieldFx () {
		Shield.SetActive(false);
	}
	
	public void ClearBonusFx () {
		if(IsFollowedByCamera()) Camera_SC.instance.SubHolder.transform.localPosition = Vector3.zero;
		Shield.SetActive(false);
	}
	
	/// <summary>
	/// Counts down the speed and shield timers each frame. When a timer is at 0 or below on a call,
	/// the effect ends and its visuals are cleared, one frame after the timer runs out.
	/// </summary>
	public void HandleBonusFX ()
	{
		if(currentSpeedActive) {
			if(IsFollowedByCamera()) PlayBonusFX();
			if(currentSpeedTime>0f) currentSpeedTime-=Time.deltaTime;
			else {
				currentSpeedTime = 0f;
				currentSpeedActive = false;
				ClearSpeedFx();
			}
		}
		if(currentShieldActive) {
			PlayBonusFX();
			
			Color sc = ShieldMaterial.color;
			// The shield is drawn half transparent in first-person view so it does not block the
			// view.
			sc.a = Camera_SC.FPView ? 0.5f : 1f;
			ShieldMaterial.color = sc;
			shieldSound.volume = 0.5f * Player.SaveGame.Options.Sfx;
			
			if(currentShieldTime>0f) currentShieldTime-=Time.deltaTime;
			else {
				currentShieldTime = 0f;
				currentShieldActive = false;
				ClearShieldFx();
			}
		}
	}
	
	public void HandleEngineSound () {
		if(!WheelSet) return;
		
		// Pitch is EngineSound + 0.7 + 0.7 × curve(v/40); a curve value of 0.5 gives EngineSound +
		// 1.05. Volume is full in first-person view, and AI cars play at 80%.
		float targetPitch = EngineSound + 0.7f + Sounds.EngineSoundCurve.Evaluate(WheelSet.Velocity/40f) * 0.7f;
		
		_audioM.SetPitch(Car_Sounds.ENGINE1, targetPitch);
		_audioM.SetVolume(Car_Sounds.ENGINE1, (Camera_SC.FPView ? 1f : defaultEngineVolume) * (AI ? 0.8f : 1f) * Player.SaveGame.Options.Sfx);
	}
	
	public void MSG_PauseSound () {
		foreach(AudioSource audio in _audioM.AudioChannel)
		{
			audio.enabled = false;
		}
	}
	
	/// <summary>
	/// Calls Play on every channel, including channels that were not playing before the pause.
	/// </summary>
	public void MSG_ResumeSound () {
		foreach(AudioSource audio in _audioM.AudioChannel)
		{
			audio.enabled = true;
			audio.Play();
		}
	}
	
	/// <summary>
	/// Mutes skids and off-road and drops engine and NOS to 0.1. MSG_VolumeSound brings them back
	/// to their settings-based levels.
	/// </summary>
	public void MSG_LowerEngine() {
		_audioM.SetVolume(Car_Sounds.ENGINE1, 0.1f);
		_audioM.SetVolume((int)SOUND_CHANNEL.NOS, 0.1f);
		_audioM.SetVolume(Car_Sounds.SKIDS, 0);
		_audioM.SetVolume(Car_Sounds.OFFROAD, 0);
	}
	
	public void MSG_VolumeSound () {
		_audioM.SetVolume(Car_Sounds.ENGINE1, Player.SaveGame.Options.Sfx * Sounds.EngineRun.Volume);
		_audioM.SetVolume((int)SOUND_CHANNEL.NOS, Player.SaveGame.Options.Sfx * Sounds.NOS.Volume);
		_audioM.SetVolume(Car_Sounds.SKIDS, Player.SaveGame.Options.Sfx * Sounds.Skids.Volume);
		_audioM.SetVolume(Car_Sounds.OFFROAD, Player.SaveGame.Options.Sfx * Sounds.Offroad.Volume);
		_audioM.SetVolume((int)SOUND_CHANNEL.FAF, Player.SaveGame.Options.Sfx);
	}
	
	/// <summary>
	/// Starts skids only once per skid. fadingSkids is reset so that HandleSkidsVolume fades them
	/// in.
	/// </summary>
	public void MSG_PlaySkidSound () {
		if(!playingSkids)
		{
			fadingSkids = 0;
			_audioM.PlaySound(Sounds.Skids, Car_Sounds.SKIDS);
			playingSkids = true;
		}
	}
	
	
	public void MSG_StopSkidSound () {
		fadingSkids = 0;
		_audioM.StopSound(Car_Sounds.SKIDS);
		playingSkids = false;		
	}
	
	public void MSG_PlayOffroadSound () {
		if(!playingOffroad)
		{
			_audioM.PlaySound(Sounds.Offroad, Car_Sounds.OFFROAD);
			playingOffroad = true;
		}
		// Pitch is 2 × velocity over the top speed reached, clamped to 0.7..2. For example, 10 out
		// of 30 gives 0.667, which becomes 0.7.
		_audioM.SetPitch(Car_Sounds.OFFROAD, Mathf.Clamp(2f*WheelSet.Velocity/currentMaxVelocity, 0.7f, 2f));
	}
	
	public void MSG_StopOffroadSound () {
		_audioM.StopSound(Car_Sounds.OFFROAD);
		playingOffroad = false;
	}
	
	public void HandleSkidsVolume () {
		if(playingSkids && !finished)
		{
			// The volume rises by 2 per second, so skids reach full volume 0.5 s after they start.
			fadingSkids += Time.deltaTime*2f;
			fadingSkids = Mathf.Clamp01(fadingSkids);
			_audioM.SetVolume(Car_Sounds.SKIDS, fadingSkids*Sounds.Skids.Volume*Player.SaveGame.Options.Sfx);
		}
	}
}
