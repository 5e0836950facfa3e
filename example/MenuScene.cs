// The "Main Menu" scene: the menu, the level select (an orthographic view of 3D track icons that
// scroll by pages), the garage with its car and stats screen, the boss intro ("GameOver"), and the
// shared confirm, options and achievements GUIs. Sprite cells keep GUIs shown together apart.
using UnityEngine;
using Drakkar;
using Drakkar.TextBox;

namespace Example
{
	public static partial class Scenes
	{
		const int GuiLayer = 8;

		static partial void RegisterMenu()
		{
			Engine.RegisterScene(MainMenu, BuildMenu);
		}

		static void BuildMenu()
		{
			GameObject menu = new GameObject("MainMenu");
			Blank.Gui(menu, 12, "Play", "Multiplayer", "Options", "Achievements");

			// Level select: icons sit on the Scroller, 10 units in front of the camera.
			GameObject levels = Blank.Make("LevelSelect", null, typeof(Camera), typeof(Scroll2DViewport));
			levels.transform.position = new Vector3(0f, 100f, 0f);
			levels.camera.orthographic = true;
			Scroll2DViewport viewport = levels.GetComponent<Scroll2DViewport>();
			viewport.Scroller = Blank.Make("Scroller", levels.transform).transform;
			viewport.Scroller.localPosition = new Vector3(0f, 0f, 10f);
			Blank.Make("limit", levels.transform);
			string[] dots = new string[15];
			for (int i = 0; i < 14; i++)
				dots[i] = "Page" + (i + 1);
			dots[14] = "LevelsBack";
			Blank.Gui(Blank.Make("SelectLevelGUI", levels.transform), 100, dots);

			GameObject garage = Garage();

			GameObject boss = new GameObject("GameOver");
			Blank.Gui(boss, 52, "BossName").StartVisible = false;

			MainMenu_SC mm = Blank.Make("MainMenuManager", null, typeof(NetworkView), typeof(MainMenu_SC), typeof(MainMenu_SM)).GetComponent<MainMenu_SC>();
			mm.Click = Blank.Sound("Click");
			mm.Music = Blank.Sound("MenuMusic");
			mm.Music.Loop = true;
			mm.MainMenuGroup = menu;
			mm.LevelGroup = levels;
			mm.CustomizationGroup = garage;
			mm.TrackIcon = TrackIcon();
			mm.GUIMask = 1 << GuiLayer;
			mm.fogManager = garage.GetComponentInChildren<FogManager>();
			levels.SetActive(false);
			garage.SetActive(false);

			// After their owner, whose refocus then counts from the next frame.
			StatsGui(null);
			SharedGuis(null);
		}

		/// <summary>A track's icon: number, length, best time, route line, cup/flag, lock, boss prize, a shot per track type.</summary>
		static GameObject TrackIcon()
		{
			GameObject go = null;
			Engine.BuildAssets(delegate
			{
				go = Blank.Make("TrackIcon", null, typeof(TrackIconGenerator), typeof(LineRenderer));
				go.layer = GuiLayer;
				go.AddComponent<BoxCollider>().size = new Vector3(40f, 20f, 1f);
				TrackIconGenerator t = go.GetComponent<TrackIconGenerator>();
				t.Line = go.GetComponent<LineRenderer>();
				t.LevelNumber = Blank.Add<CCText>("Number", go.transform);
				t.TrackLength = Blank.Add<CCText>("Length", go.transform);
				t.TimeText = Blank.Add<CCText>("Time", go.transform);
				t.CupCounter = Blank.Add<CCText>("CupCounter", go.transform);
				t.Selector = Blank.Make("Selector", go.transform);
				t.Selector.SetActive(false);
				t.Lock = Blank.Make("Lock", go.transform);
				t.Cup = Blank.Make("Cup", go.transform);
				t.CupText = Blank.Add<CCText>("CupText", t.Cup.transform);
				t.Hard = Blank.Make("Hard", go.transform);
				t.Flag = Blank.Make("Flag", go.transform);
				t.FlagText = Blank.Add<CCText>("FlagText", t.Flag.transform);
				t.Prize = Blank.Make("Prize", go.transform);
				t.Quads = new QuadMapper[] { Blank.Add<QuadMapper>("Frame", go.transform) };
				t.Shots = new GameObject[System.Enum.GetValues(typeof(TRACK_TYPE)).Length];
				for (int i = 0; i < t.Shots.Length; i++)
					t.Shots[i] = Blank.Make(((TRACK_TYPE)i).ToString(), go.transform);
			});
			return go;
		}

		/// <summary>The garage: its camera, the turning stand with the car, and the customization GUI.</summary>
		static GameObject Garage()
		{
			GameObject garage = new GameObject("Garage");
			garage.transform.position = new Vector3(0f, -100f, 0f);
			Blank.Add<FogManager>("Fog", garage.transform);
			Transform expo = Blank.Make("CarExpo", garage.transform).transform;
			Camera cam = Blank.Add<Camera>("CarCamera", garage.transform);
			cam.transform.localPosition = new Vector3(0f, 1.5f, -4f);
			cam.rect = new Rect(0.25f, 0.2f, 0.75f, 0.8f);

			GameObject gui = Blank.Make("Customization", garage.transform);
			DrakkarGUI g = Blank.Gui(gui, 20, "Color1", "Color2", "Type", "Model", "Wheels", "Skin", "Prop", "Pearl", "Random", "Stats",
				"Back", "Confirm", "cursor", "BarraSX", "BarraDX", "LB", "RB", "CarName", "HiStat", "CarView", "Selector",
				"ColorShine1", "ColorShine2", "Bubble", "BubbleShine", "BubbleColor", "BubbleNumber");
			g.ShowAnim = "GarageIn";
			g.HideAnim = "GarageOut";
			Blank.Animation(gui, "GarageIn", "GarageOut", "CustomTut");
			g.Sprites.Find(s => s.Name == "Bubble").DrivenBy.Driver = Blank.Make("BubbleDriver", gui.transform).transform;
			g.Sprites.Find(s => s.Name == "cursor").DrivenBy.Driver = Blank.Make("CursorDriver", gui.transform).transform;

			CustomizeCar cc = gui.AddComponent<CustomizeCar>();
			cc.Car = GarageCar(expo);
			cc.CarExpo = expo;
			cc.CarCamera = cam;
			cc.Lock = Blank.Make("Lock", expo);
			cc.RandomParticles = Blank.Add<ParticleSystem>("RandomParticles", expo);
			cc.ChangeObject = Blank.Sound("Change");
			cc.RollingRandom = Blank.Sound("Rolling");
			cc.FinishRandom = Blank.Sound("RandomDone");
			cc.Garage = Blank.Sound("Garage");
			cc.Garage.Loop = true;
			return garage;
		}

		/// <summary>The garage car: the driver (with its animations and prop place) on a car that loads its look.</summary>
		static CustomizableCar GarageCar(Transform expo)
		{
			CustomizableCar car = Blank.Add<CustomizableCar>("GarageCar", expo);
			GameObject monkey = Blank.Make("Monkey", car.transform);
			car.Monkey = Blank.Renderer(monkey, new Vector3(0.4f, 0.6f, 0.4f));
			car.PropsPlacement = Blank.Make("PropsPlacement", monkey.transform).transform;
			car.MonkeyAnim = Blank.Animation(Blank.Make("MonkeyAnim", monkey.transform), "Run", "Nos", "LTurn", "RTurn", "OK");
			for (int i = 1; i <= 10; i++)
				car.MonkeyAnim.clips.Add(new AnimationClip("Taunt" + i, 1f));
			return car;
		}

	}
}
