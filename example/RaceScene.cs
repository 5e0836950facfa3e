// The race scenes, one for each map name: the road, the HUD (cells 0-29), pause menu (30-34) and
// results (35-44), the game manager, the shared GUIs, the race camera, the mini map, the spawner and
// six cars from the car prefab.
using UnityEngine;
using Drakkar;
using Drakkar.TextBox;

namespace Example
{
	public static partial class Scenes
	{
		/// <summary>
		/// Registers one scene builder for each of the three map names, and BuildRace fills each
		/// race scene. It makes the road (with a colour fader on the Moon), the HUD marked main,
		/// and the pause and results GUIs hidden at start. Then it adds the game manager with its
		/// state machine, the results machine, the shared GUIs, the camera, the mini map, the
		/// spawner and GameManager_SC.CarsNumber cars numbered from 0.
		/// </summary>
		static partial void RegisterRaces()
		{
			foreach (string map in new string[] { "Country", "Moon", "Desert" })
			{
				// Each lambda captures its own copy of the name, so each scene builds its own map.
				string m = map;
				Engine.RegisterScene(m, () => BuildRace(m));
			}
		}

		static void BuildRace(string map)
		{
			TrackAssets.Road(null);
			if (map == "Moon")
			{
				MoonColorFader f = new GameObject("MoonColor").AddComponent<MoonColorFader>();
				f.Color1 = Color.white;
				f.Color2 = new Color(0.6f, 0.7f, 1f);
			}

			GameObject hud = Blank.Make("HUD", null);
			DrakkarGUI g = Blank.Gui(hud, 0, "Pause", "Camera", "PistaSX", "PistaFill", "PistaPosition", "PistaDX", "Position", "Th", "Speed", "Time",
				"Missile", "Shock", "Shield", "Ammo", "XButton", "YButton", "AButton", "Taunt", "2P_Arrow", "Signal",
				"L", "R", "Brake", "GetReady", "Go", "Hit", "Highlighter", "TutTitle", "TutText", "TutTouch");
			g.Main = true;
			// The Time sprite gets a CCText box, and Host's show prints the box's shown text for
			// it.
			g.Sprites.Find(s => s.Name == "Time").TextSettings.textBox = Blank.Add<CCText>("TimeText", hud.transform);
			g.Sprites.Find(s => s.Name == "2P_Arrow").DrivenBy.Driver = Blank.Make("ArrowDriver", hud.transform).transform;
			Blank.Animation(hud, "RaceTut");
			Blank.Gui(Blank.Make("Pause", null), 30, "PauseResume", "PauseRetry", "PauseQuit", "PauseOptions", "PauseAchievements").StartVisible = false;

			// GameManager_SM's Awake binds the HUD and Pause GUI, so both are made before this
			// object.
			GameObject gm = Blank.Make("GameManager", null, typeof(NetworkView), typeof(GameManager_SC), typeof(GameManager_SM));
			gm.GetComponent<GameManager_SC>().ButtonClick = Blank.Sound("Click");

			GameObject r = Blank.Make("Resume", null);
			Blank.Gui(r, 35, "Quit", "Retry", "Achi", "Position", "MaxSpeed", "AverageSpeed", "Combat", "Time", "TimeRecord", "Bananas").StartVisible = false;
			Resume_SC rs = r.AddComponent<Resume_SC>();
			rs.Button = Blank.Sound("Click");
			rs.BananaCount = Blank.Sound("Banana");
			r.AddComponent<Resume_SM>();
			// Resume starts hidden and binds its sprites when made; GameManager_SM clears
			// Resume_SC.visible at race start.
			SharedGuis(null);

			CarAssets.RaceCamera(null);
			MiniMap();
			Blank.Make("Spawner", null, typeof(D_MainSpawner));
			for (int i = 0; i < GameManager_SC.CarsNumber; i++)
				((GameObject)Object.Instantiate(CarAssets.Car)).GetComponent<Car_SC>().PlayerNumber = i;
		}

		static void MiniMap()
		{
			MiniMapBuilder m = Blank.Make("MiniMap", null, typeof(LineRenderer), typeof(MiniMapBuilder)).GetComponent<MiniMapBuilder>();
			m.MapCamera = Blank.Add<Camera>("MapCamera", m.transform);
			// The viewport runs from 0.8 to 0.95 across and from 0.05 to 0.2 up, a small square
			// near the lower right corner.
			m.MapCamera.rect = new Rect(0.8f, 0.05f, 0.15f, 0.15f);
			m.MapCameraT = m.MapCamera.transform;
			// Seven car pins and five missile pins, made as children of the mini map.
			m.CarPin = new Transform[7];
			for (int i = 0; i < 7; i++)
				m.CarPin[i] = Blank.Make("CarPin" + i, m.transform).transform;
			m.MissilePin = new Transform[5];
			for (int i = 0; i < 5; i++)
				m.MissilePin[i] = Blank.Make("MissilePin" + i, m.transform).transform;
		}
	}
}
