/*
 * xUnit tests that run a full race through the stub engine and check car behaviour. Race starts a
 * fresh save and a race and fills the shared cars array, which the other helpers and every race
 * test then use, so Race must run first. Frames steps the engine and re-sorts the cars after each
 * step. At and Place put cars at a length along the road path. Bonus and Box drop a pick-up or an
 * obstacle there. Each test then moves cars, runs frames and checks the counters on the cars and
 * on the save.
 */
using System;
using Drakkar;
using Example;
using UnityEngine;
using Xunit;

public class CarTests
{
	/// <summary>
	/// Refilled by every Race call; index 0 is the player's car and indexes 1 to 5 are the computer
	/// cars on the grid.
	/// </summary>
	static Car_SC[] cars;

	/// <summary>
	/// The race of track 1, started from the menu; the player's car (0) steers by tilt. Every
	/// achievement is already won, so no popup is needed; the pause and camera views other tests
	/// leave are undone. clear takes the track's obstacles and bonuses away.
	/// </summary>
	static void Race(bool clear)
	{
		Play.NewSave("cars");
		for (int i = 0; i < Achievements.achievements.Lenght; i++)
			Achievements.achievements[i] = true;
		for (int i = 0; i < 8; i++)
			Player.Tutorials[i] = true;
		DrakkarTime.Pause = Camera_SC.FPView = Camera_SC.AdvancedView = false;
		Player.SaveGame.Options.TiltToSteer = true;
		// Both skills are set to 0.5 so that expected speeds fall at the middle of their ranges;
		// the first test builds its numbers from this.
		Player.SaveGame.Skills.MaxSpeed = Player.SaveGame.Skills.Acceleration = 0.5f;
		Play.Race(0);
		cars = Car_SC.Cars;
		// Box puts obstacles on layer 13 and Bonus puts pick-ups on layer 14, so turning off
		// colliders on those layers empties the road of both.
		if (clear)
			foreach (BoxCollider c in UnityEngine.Object.FindObjectsOfType<BoxCollider>())
				if (c.gameObject.layer == 13 || c.gameObject.layer == 14) c.gameObject.SetActive(false);
		Car_SC.TheresAWinner = false;
		Engine.Frame();
	}

	static void Frames(int n)
	{
		for (int i = 0; i < n; i++)
		{
			Engine.Frame();
			// SortCars runs after every frame, so any test that reads race order sees it up to
			// date.
			GameManager_SC.instance.SortCars();
		}
	}

	/// <summary>The path's point at a length along it, and the node there.</summary>
	static Vector3 At(float length, out DrakkarPathNode node)
	{
		PathPosition p = new PathPosition();
		Vector3 v;
		// GetPositionFromLength fills p with the node index and the fraction t at that length;
		// GetPositionOnPath then turns that pair into a world point.
		RoadBuilder.instance.Path.GetPositionFromLength(ref p, length);
		RoadBuilder.instance.Path.GetPositionOnPath(p.lastNode, p.t, out v);
		node = RoadBuilder.instance.Path.Nodes[p.lastNode];
		return v;
	}

	/// <summary>Puts a car on the path, length along it and side to its right, and lets it settle.</summary>
	static void Place(Car_SC car, float length, float side)
	{
		DrakkarPathNode n;
		// Side is measured along the node's right vector, so a negative value moves the car left;
		// for example, Place(cars[1], 200f, -3f) puts it 3 to the left of the path.
		car._transform.position = At(length, out n) + n._transform.right * side;
		car._transform.rotation = Quaternion.LookRotation(n.forward);
		// One frame lets the car settle at its new pose before the test acts.
		Frames(1);
	}

	static RoadBonus Bonus(ROAD_BONUS type, Car_SC car)
	{
		RoadBonus b = null;
		Engine.Build(delegate
		{
			b = Blank.Add<RoadBonus>("Bonus", null);
			b.Type = type;
			b.VisibleObject = Blank.Make("Visible", b.transform);
			b.gameObject.AddComponent<BoxCollider>().isTrigger = true;
			b.gameObject.layer = 14;
			// The trigger is placed on the car itself, so the Frames(1) call below makes the car
			// collect it before Bonus returns.
			b.transform.position = car._transform.position;
		});
		Frames(1);
		return b;
	}

	static void Box(float length)
	{
		GameObject box = new GameObject("Box");
		box.layer = 13;
		BoxCollider c = box.AddComponent<BoxCollider>();
		c.isTrigger = true;
		c.size = new Vector3(3f, 3f, 3f);
		// A 3-high box with its centre raised by 1.5 spans from 0 to 3 above its path point, so it
		// sits on the road rather than half buried.
		c.center = new Vector3(0f, 1.5f, 0f);
		DrakkarPathNode n;
		box.transform.position = At(length, out n);
	}

	[Fact]
	public void ConfigureCarBlendsSkillsAndDifficultyAndSpreadsTheComputerCars()
	{
		Race(true);
		Assert.False(cars[0].AI);
		// With both skills at 0.5: Lerp(26, 39, 0.5) = 32.5, plus 3 gives 35.5; Lerp(2500, 5000,
		// 0.5) = 3750, plus 200 gives 3950. Both are checked to 3 decimals.
		Assert.Equal(Mathf.Lerp(26f, 39f, 0.5f) + 3f, cars[0].EngineConfig.MaxSpeed, 3);
		Assert.Equal(Mathf.Lerp(2500f, 5000f, 0.5f) + 200f, cars[0].EngineConfig.Acceleration, 3);
		// Nothing won yet: the curve gives 0.3; the last car on the grid gets 0.02 more.
		float skill = 0.3f * 0.95f + RoadBuilder.instance.CreateFromFile.DifficultyBonus / 100f + 0.02f;
		Assert.Equal(Mathf.Lerp(26f, 39f, skill), cars[5].EngineConfig.MaxSpeed, 3);
		// Cars 1 to 4 must be computer cars, and top speeds must rise strictly from car 1 up to
		// car 5.
		for (int i = 1; i < 5; i++)
		{
			Assert.True(cars[i].AI);
			Assert.True(cars[i].EngineConfig.MaxSpeed < cars[i + 1].EngineConfig.MaxSpeed);
		}
	}

	[Fact]
	public void ABonusChangesTheCarAsGetBonusSaysAndABananaIsLeftToComputerCarsAndComesBack()
	{
		Race(true);
		Bonus(ROAD_BONUS.MISSILE, cars[1]);
		Assert.Equal(cars[1].BonusConfig.MissileReload, cars[1].currentAmmo);
		Place(cars[1], 100f, 0f);
		Bonus(ROAD_BONUS.SHIELD, cars[1]);
		Assert.Equal(cars[1].BonusConfig.ShieldDuration, cars[1].currentShieldTime);
		Assert.Equal(0, cars[1].currentAmmo);
		// A banana picked up by a computer car stays visible; the player's banana hides and adds
		// one to the saved Skills.Bananas.
		Assert.True(Bonus(ROAD_BONUS.BANANA, cars[2]).VisibleObject.activeSelf);
		int bananas = Player.SaveGame.Skills.Bananas;
		RoadBonus banana = Bonus(ROAD_BONUS.BANANA, cars[0]);
		Assert.False(banana.VisibleObject.activeSelf);
		Assert.Equal(bananas + 1, Player.SaveGame.Skills.Bananas);
		Frames(510);
		Assert.True(banana.VisibleObject.activeSelf);
	}

	[Fact]
	public void AMissileRidesThePathToTheCarAheadAndItsBlastCountsForTheSenderUnlessAShieldIsUp()
	{
		Race(true);
		Place(cars[1], 200f, -3f);
		// The target is 60 further along the path and on the other side of it, so the missile has
		// to follow the path rather than fly straight at it.
		Place(cars[2], 260f, 5f);
		cars[1].DoMissile();
		Frames(60);
		// After 60 frames the missile field is null again, which means the shot has been used up.
		Assert.Null(cars[1].missile);
		Assert.Equal(1, cars[1].hitCars);
		Assert.True(cars[2].hitByMissile);

		cars[2].DoShield();
		cars[1].DoMissile();
		Frames(60);
		Assert.Null(cars[1].missile);
		// The shield holds hitCars at the 1 from the first shot.
		Assert.Equal(1, cars[1].hitCars);

		// Nothing a car does after its finish counts: its wave hits, but not for it, nor do its pick-ups.
		Place(cars[0], RoadBuilder.instance.Path.Length - 150f, 0f);
		cars[0].canRun = true;
		Frames(2);
		Place(cars[3], RoadBuilder.instance.Path.Length - 148f, 3f);
		cars[0].DoWave();
		Frames(2);
		Assert.True(cars[0].finished && cars[3].hitByMissile);
		// Both the car's count and the save's combat total must stay at zero.
		Assert.Equal(0, cars[0].hitCars + Player.SaveGame.TotalCombat);
		int bananas = Player.SaveGame.Skills.Bananas;
		Bonus(ROAD_BONUS.SPEED, cars[0]);
		Bonus(ROAD_BONUS.BANANA, cars[0]);
		Assert.Equal(0, Player.SaveGame.TotalNOS);
		Assert.Equal(bananas, Player.SaveGame.Skills.Bananas);
	}

	[Fact]
	public void AComputerCarSteersRoundABoxInFront()
	{
		Race(true);
		Car_SC car = cars[1];
		Place(car, 150f, 0f);
		car._rigidbody.velocity = car._transform.forward * 25f;
		// The box stands 40 ahead of the car, which at 25 is a little over a second and a half of
		// driving.
		Box(190f);
		car.canRun = true;
		Frames(120);
		// The car must pass 200, which is 10 beyond the box, with no obstacle hit counted.
		Assert.True(RoadBuilder.instance.Path.GetPosition(ref car.WheelSet.pathPosition) > 200f);
		Assert.Equal(0, car.obstaclesHit);
	}

	[Fact]
	public void AnObstacleSlowsTheCarAndIsAHitForThePlayer()
	{
		Race(true);
		Car_SC car = cars[0];
		Place(car, 150f, 0f);
		car.canRun = true;
		car._rigidbody.velocity = car._transform.forward * 30f;
		// Two frames get the car moving before the box appears 10 ahead of it.
		Frames(2);
		Box(160f);
		Frames(20);
		float slowed = car.WheelSet.Velocity;
		// A speed of 30 must drop to somewhere between 15 and 22.
		Assert.InRange(slowed, 15f, 22f);
		Assert.Equal(1, car.obstaclesHit);
		Assert.Equal(1, Player.SaveGame.TotalObstacles);
		Assert.True(GameManager_SC.instance.hitVFXDuration > 0f);

		// More Stability loses less speed on the same hit.
		Player.SaveGame.Skills.Stability = 1f;
		// ConfigureCar picks up the new Stability skill; the 22 frames below match the 2 + 20
		// frames of the first pass, so the two hits are compared under the same conditions.
		car.ConfigureCar();
		Place(car, 150f, 0f);
		car._rigidbody.velocity = car._transform.forward * 30f;
		Frames(22);
		Assert.Equal(2, car.obstaclesHit);
		Assert.True(car.WheelSet.Velocity > slowed + 2f);
	}

	[Fact]
	public void ACarTurnsOnlyAsItMoves()
	{
		Race(true);
		Host.Run("tilt -1");
		float heading = cars[0]._transform.eulerAngles.y;
		Frames(60);
		// While canRun is false, the tilt input must leave the heading unchanged.
		Assert.Equal(heading, cars[0]._transform.eulerAngles.y);
		cars[0].canRun = true;
		Frames(60);
		Assert.NotEqual(heading, cars[0]._transform.eulerAngles.y);
	}

	[Fact]
	public void ASpeedBonusPushesTheCarAndRaisesItsTopSpeedForItsTime()
	{
		Race(true);
		Car_SC car = cars[0];
		Place(car, 150f, 0f);
		car.canRun = true;
		car._rigidbody.velocity = car._transform.forward * 20f;
		Bonus(ROAD_BONUS.SPEED, car);
		// Right after the pick-up, the speed must equal the wheel speed plus the instant impulse.
		Assert.Equal(car.WheelSet.Velocity + car.BonusConfig.SpeedInstantVelocityImpulse, car._rigidbody.velocity.magnitude, 3);
		Assert.Equal(1, Player.SaveGame.TotalNOS);
		Frames(140);
		Assert.Equal(car.EngineConfig.MaxSpeed + car.BonusConfig.SpeedVelocityBonus, car.WheelSet.Velocity, 3);
		Frames(60);
		// After 200 frames in all, the boost has run out and the car drops back near its normal
		// top speed.
		Assert.False(car.HasSpeedUp());
		Assert.True(car.WheelSet.Velocity < car.EngineConfig.MaxSpeed + 3f);
	}

	[Fact]
	public void AWaveFromTheShockButtonOrAComputerCarSlowsTheCarsCloseToItsSender()
	{
		Race(true);
		Place(cars[0], 150f, 0f);
		// The second car is 3 ahead and 2 to the side, about 3.6 away, which is close enough to be
		// hit.
		Place(cars[1], 153f, 2f);
		Bonus(ROAD_BONUS.WAVE, cars[0]);
		Assert.Equal(cars[0].BonusConfig.WaveReload, cars[0].currentWaves);
		cars[1]._rigidbody.velocity = cars[1]._transform.forward * 20f;
		Host.Touch("Shock", 0.5f);
		Assert.Equal(cars[0].BonusConfig.WaveReload - 1, cars[0].currentWaves);
		Assert.True(cars[1].hitByMissile && !cars[0].hitByMissile);
		// Below 6 means the car keeps less than 30% of its speed of 20.
		Assert.True(cars[1]._rigidbody.velocity.magnitude < 20f * 0.3f);
		Assert.Equal(1, cars[0].hitCars);
		Assert.Equal(1, Player.SaveGame.TotalCombat);

		// Once racing, a computer car fires its wave at a car within 7; the HUD counts the player's.
		Place(cars[2], 300f, 0f);
		Place(cars[3], 303f, 2f);
		Bonus(ROAD_BONUS.WAVE, cars[2]);
		Frames(250);
		Assert.Equal(cars[2].BonusConfig.WaveReload - 1, cars[2].currentWaves);
		Assert.True(cars[3].hitByMissile);
		Assert.Equal(1, cars[2].hitCars);
		Assert.Equal("1", GameManager_SC.instance.s_Ammo.Text);
	}

	[Fact]
	public void AStalledCarRespawnsOnThePathAndGhosts()
	{
		Race(true);
		Car_SC car = cars[0];
		car.canRun = true;
		Frames(100);
		// A turn of 150 degrees leaves the car facing well away from the path, which is enough to
		// make it stall.
		car._transform.Rotate(0f, 150f, 0f);
		Frames(10);
		Assert.True(car.stalled);
		Frames(55);
		Assert.False(car.stalled);
		Assert.Equal(1, car.stalls);
		Assert.Equal(1, Player.SaveGame.TotalRespawn);
		Assert.Equal(Car_SC.GHOSTCARS_LAYER, car.gameObject.layer);
		// A dot product above 0.99 means the car faces within about 8 degrees of the node's
		// forward direction.
		Assert.True(Vector3.Dot(car._transform.forward, RoadBuilder.instance.Path.Nodes[car.WheelSet.pathPosition.lastNode].forward) > 0.99f);
		Assert.True(car.WheelSet.distanceFromPath < 0.5f);
	}

	[Fact]
	public void TheCameraFollowsThePlayersCarAndCyclesItsViews()
	{
		Race(true);
		Transform cam = Camera_SC.instance._transform;
		// A negative local z means the camera is behind the car; it must be more than 5 behind.
		Assert.True(cars[0]._transform.InverseTransformPoint(cam.position).z < -5f);
		string views = string.Empty;
		for (int i = 0; i < 3; i++)
		{
			Camera_SC.instance.Get_Msg("camSwitch");
			Frames(1);
			views += (Camera_SC.AdvancedView ? "A" : "-") + (Camera_SC.FPView ? "F" : "-");
		}
		// Read as pairs, the views after each switch are advanced ("A-"), then first-person
		// ("-F"), then neither ("--").
		Assert.Equal("A--F--", views);
		Assert.True(cars[0]._transform.InverseTransformPoint(cam.position).z < -5f);
	}

	[Fact]
	public void TheGarageCarChangesModelWithoutPilingModelsOrLosingWheels()
	{
		Host.Setup();
		CustomizableCar car = null;
		Engine.Build(delegate
		{
			car = Blank.Add<CustomizableCar>("GarageCar", null);
			car.Monkey = Blank.Renderer(Blank.Make("Monkey", car.transform), Vector3.one);
			car.PropsPlacement = Blank.Make("PropsPlacement", car.transform).transform;
		});
		car.Customization.MonkeyProp = 1;
		car.CustomizeAll();
		car.Customization.Model = 2;
		car.CustomizeModel();
		car.CustomizeSkin();
		Engine.Frame();
		// Changing the model must leave exactly one CarModel and the car's four wheel renderers.
		Assert.Single(car.GetComponentsInChildren<CarModel>());
		Assert.Equal(4, car.WheelSet.GetComponentsInChildren<Renderer>().Length);
	}

	[Fact]
	public void SixCarsLeaveTheGridAndFinishInTheOrderTheyCrossTheLine()
	{
		Race(false);
		Frames(50);
		// Fifty frames without canRun must leave every car standing still on the grid.
		Assert.All(cars, c => Assert.Equal(0f, c.WheelSet.Velocity));
		foreach (Car_SC c in cars)
			c.canRun = true;
		int[] crossed = new int[6];
		// The loop stops once every car has finished, or after 2999 frames; it starts at 1 so that
		// 0 in crossed can mean "not yet finished".
		for (int f = 1; f < 3000 && Array.Exists(cars, c => !c.finished); f++)
		{
			Frames(1);
			foreach (Car_SC c in cars)
				if (c.finished && crossed[c.PlayerNumber] == 0) crossed[c.PlayerNumber] = f;
		}
		int[] positions = Array.ConvertAll(cars, c => c.FinalPosition);
		Array.Sort(positions);
		// The final positions must be exactly the numbers 0 to 5, with none repeated or missing.
		Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, positions);
		foreach (Car_SC a in cars)
			foreach (Car_SC b in cars)
				if (crossed[a.PlayerNumber] < crossed[b.PlayerNumber]) Assert.True(a.FinalPosition < b.FinalPosition);
		// Car_SC.Winner must be the player number of the car in position 0.
		Assert.Equal(Array.Find(cars, c => c.FinalPosition == 0).PlayerNumber, Car_SC.Winner);
	}
}
