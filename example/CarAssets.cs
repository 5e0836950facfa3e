// Blank cars: the race car, the car models, skins, wheel sets and driver's props under every path
// ResourcesList names, the missile, explosion and shock wave, and the race camera.
using UnityEngine;
using Drakkar;
using Drakkar.TextBox;

namespace Example
{
	public static partial class Assets
	{
		static partial void Cars()
		{
			CarAssets.Register();
		}
	}

	public static class CarAssets
	{
		/// <summary>
		/// The race car (layer 10, a 1.6 x 1 x 1.6 box); the race scene instantiates it with
		/// PlayerNumber 0..5. Computer-driven unless it is the local player's.
		/// </summary>
		public static GameObject Car;

		internal static void Register()
		{
			ResourcesList.Load();
			foreach (CarType_Def t in ResourcesList.instance.CarTypes)
			{
				for (int i = 0; i < t.Models.Length; i++)
					Resources.Register(t.Models[i], Model(t.Models[i], 1.1f + 0.1f * i));
				foreach (string s in t.Skins)
					Resources.Register(s, new Texture2D(64, 64));
				foreach (string w in t.WheelSets)
					Resources.Register(w, Wheels(w));
			}
			foreach (Prop_Def p in ResourcesList.instance.Props)
				if (p.Name != string.Empty)
					Resources.Register(p.Name, Blank.Renderer(new GameObject(p.Name), new Vector3(0.4f, 0.3f, 0.4f)).gameObject);
			Car = MakeCar();
		}

		/// <summary>
		/// The race camera, made in the race scene.
		/// </summary>
		public static GameObject RaceCamera(Transform parent)
		{
			GameObject go = Blank.Make("RaceCamera", parent, typeof(Camera), typeof(Camera_SC));
			go.GetComponent<Camera_SC>().SubHolder = Blank.Make("SubHolder", go.transform);
			go.AddComponent<Camera_SM>();
			return go;
		}

		/// <summary>
		/// A body whose wheels stand halfLength ahead of and behind its centre.
		/// </summary>
		static GameObject Model(string name, float halfLength)
		{
			GameObject go = new GameObject(name);
			CarModel m = go.AddComponent<CarModel>();
			m.Body = Blank.Renderer(Blank.Make("Body", go.transform), new Vector3(1.6f, 0.8f, 2f * halfLength));
			m.Texts = new[] { Blank.Add<CCText>("PlateF", go.transform), Blank.Add<CCText>("PlateB", go.transform) };
			m.FrontLeft = Place(go, "FrontLeft", new Vector3(-0.8f, 0.35f, halfLength), 0f);
			m.FrontRight = Place(go, "FrontRight", new Vector3(0.8f, 0.35f, halfLength), 0f);
			m.RearLeft = Place(go, "RearLeft", new Vector3(-0.8f, 0.35f, -halfLength), 0f);
			m.RearRight = Place(go, "RearRight", new Vector3(0.8f, 0.35f, -halfLength), 0f);
			return go;
		}

		static GameObject Wheels(string name)
		{
			GameObject go = new GameObject(name);
			WheelsManager w = go.AddComponent<WheelsManager>();
			w.FrontL = Wheel(go, "FL");
			w.FrontR = Wheel(go, "FR");
			w.RearL = Wheel(go, "RL");
			w.RearR = Wheel(go, "RR");
			return go;
		}

		/// <summary>
		/// A wheel under a parent of its own, which the car moves to its model's wheel place.
		/// </summary>
		static Transform Wheel(GameObject go, string name)
		{
			return Blank.Renderer(Blank.Make("Wheel", Blank.Make(name, go.transform).transform), new Vector3(0.3f, 0.7f, 0.7f)).transform;
		}

		static Transform Place(GameObject go, string name, Vector3 at, float yaw)
		{
			Transform t = Blank.Make(name, go.transform).transform;
			t.localPosition = at;
			t.localRotation = Quaternion.Euler(0f, yaw, 0f);
			return t;
		}

		/// <summary>
		/// The sensors start outside the box the car's turned collider makes, so they never see
		/// their own car.
		/// </summary>
		static GameObject MakeCar()
		{
			GameObject go = new GameObject("Car");
			go.layer = Car_SC.CARS_LAYER;
			go.AddComponent<Rigidbody>();
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.center = new Vector3(0f, 0.5f, 0f);
			box.size = new Vector3(1.6f, 1f, 1.6f);
			Car_SC car = go.AddComponent<Car_SC>();
			go.AddComponent<Car_SM>();
			car.AI = true;
			car.SteeringSpeed = 5f;
			car.Monkey = Blank.Renderer(Blank.Make("Monkey", go.transform), new Vector3(0.5f, 0.8f, 0.5f));
			car.MonkeyAnim = Blank.Animation(Blank.Make("MonkeyAnim", go.transform), "Run", "Nos", "LTurn", "RTurn", "OK");
			for (int i = 1; i <= 10; i++)
				Blank.Animation(car.MonkeyAnim.gameObject, "Taunt" + i);
			car.PropsPlacement = Place(go, "PropsPlacement", new Vector3(0f, 1.4f, 0f), 0f);
			car.ArrowSpot = Place(go, "ArrowSpot", new Vector3(0f, 2.5f, 0f), 0f);
			car.MissileWarning = Blank.Make("MissileWarning", go.transform, typeof(AudioSource));
			car.WarningSound = car.MissileWarning.audio;
			car.MissileWarning.SetActive(false);
			GameObject shield = Blank.Make("Shield", go.transform, typeof(AudioSource));
			Blank.Renderer(shield, new Vector3(3f, 2f, 4f));
			shield.SetActive(false);
			Place(go, "MissileSpot", new Vector3(0f, 0.5f, 2f), 0f);

			AI_Sensors s = car.Sensors;
			s.FrontLSensor = Place(go, "FrontLSensor", new Vector3(-1.1f, 0.5f, 1.8f), 0f);
			s.FrontRSensor = Place(go, "FrontRSensor", new Vector3(1.1f, 0.5f, 1.8f), 0f);
			s.LeftSensor = Place(go, "LeftSensor", new Vector3(-1.8f, 0.5f, 0f), -90f);
			s.RightSensor = Place(go, "RightSensor", new Vector3(1.8f, 0.5f, 0f), 90f);
			s.AngleLSensor = Place(go, "AngleLSensor", new Vector3(-1f, 0.5f, 1.6f), -30f);
			s.AngleRSensor = Place(go, "AngleRSensor", new Vector3(1f, 0.5f, 1.6f), 30f);
			s.FrontLength = 15f;
			s.AvoidSensitivity = 5f;
			s.CollisionMask = s.SideCollisionMask = (1 << Car_SC.CARS_LAYER) | (1 << 13);
			s.AiProgression = new AnimationCurve(new Keyframe(0f, 0.3f), new Keyframe(1f, 0.9f));
			s.AiProgressionHardcore = new AnimationCurve(new Keyframe(0f, 0.6f), new Keyframe(1f, 1f));

			Car_Sounds snd = car.Sounds;
			snd.EngineRun = Blank.Sound("EngineRun");
			snd.EngineRun.Loop = true;
			snd.EngineSoundCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
			snd.Skids = Blank.Sound("Skids");
			snd.Offroad = Blank.Sound("Offroad");
			snd.NOS = Blank.Sound("NOS");
			snd.Burst = Blank.Sound("Burst");
			snd.Bonus = Blank.Sound("Bonus");
			snd.RocketLaunch = Blank.Sound("RocketLaunch");
			snd.WaveShot = Blank.Sound("WaveShot");
			snd.MonkeyNOS = new[] { Blank.Sound("MonkeyNOS") };
			snd.Taunts = new[] { Blank.Sound("Taunt") };

			car.BonusConfig.MissilePrefab = Missile(Blast("Explosion", 5f));
			car.BonusConfig.WavePrefab = Blast("Wave", 8f);
			return go;
		}

		/// <summary>
		/// The missile: its head (the "Model" child) is a trigger; a kinematic body lets it meet
		/// the obstacles' triggers.
		/// </summary>
		static GameObject Missile(GameObject explosion)
		{
			GameObject go = new GameObject("Missile");
			Missile m = go.AddComponent<Missile>();
			go.AddComponent<AudioSource>();
			go.AddComponent<Rigidbody>().isKinematic = true;
			GameObject model = Blank.Make("Model", go.transform, typeof(TrailRenderer), typeof(ParticleSystem));
			BoxCollider c = model.AddComponent<BoxCollider>();
			c.isTrigger = true;
			c.center = new Vector3(0f, 0.5f, 0f);
			c.size = new Vector3(1f, 1f, 2f);
			MissileHead h = model.AddComponent<MissileHead>();
			h.MissileControl = m;
			h.Explosion = h.ExplosionHigh = explosion;
			m.Model = model.transform;
			return go;
		}

		static GameObject Blast(string name, float radius)
		{
			Impact i = Blank.Add<Impact>(name, null);
			i.Radius = radius;
			Blank.Renderer(i.gameObject, Vector3.one * radius);
			return i.gameObject;
		}
	}
}
