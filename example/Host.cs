// The host's commands: frames, touches, keys, axes, joystick and tilt become engine input; show,
// race and save print the screen, the race and the save game. It holds no game logic.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using Drakkar;

namespace Example
{
	/// <summary>
	/// Drives the game from text lines. Run splits each line into a command word and the rest.
	/// Input commands become Input settings plus Engine frames, and only show, race, save, editor
	/// and peer return text. Touches are placed by ScreenPoint, which looks for a visible sprite
	/// through FindSprite and otherwise for an object seen by a camera. The touch field keeps the
	/// last pressed point, so a release lifts where the hold pressed. Peer builds a second menu and
	/// race manager and loops their messages back in as received, and Start needs Setup's
	/// registrations before it can load the main menu.
	/// </summary>
	public static class Host
	{
		/// <summary>
		/// The last pressed point, written by tap, hold and slide; release reads it, so it always
		/// lifts at the latest press.
		/// </summary>
		static Vector3 touch;

		/// <summary>Registers the prefabs and scenes, as the built game holds them.</summary>
		public static void Setup()
		{
			Engine.Reset();
			Assets.Register();
			Scenes.Register();
		}

		public static void Start()
		{
			Setup();
			Engine.LoadLevel(Scenes.MainMenu);
			// One frame after loading, so the main menu has already run once before the first
			// command arrives.
			Engine.Frame();
		}

		public static string Run(string line)
		{
			// At most two parts, the command word and the rest with its inner spaces kept: "slide
			// Play 0.8" gives "slide" and "Play 0.8".
			string[] w = line.Split(new char[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
			string arg = w.Length > 1 ? w[1].Trim() : string.Empty;
			switch (w[0])
			{
				// Runs N frames with no change to input.
				case "frames": Engine.Frames(int.Parse(arg)); return string.Empty;
				case "tap": Touch(arg, 0.5f); return string.Empty;
				// Presses and runs one frame, leaving the touch down until a release command.
				case "hold":
					touch = ScreenPoint(arg, 0.5f);
					Input.SetTouch(touch, true);
					Engine.Frame();
					return string.Empty;
				case "release":
					Input.SetTouch(touch, false);
					Engine.Frame();
					return string.Empty;
				case "slide":
					// Splitting at the last space lets sprite names hold spaces: "slide Big Button
					// 0.25" touches "Big Button" a quarter of the way across.
					int space = arg.LastIndexOf(' ');
					Touch(arg.Substring(0, space), float.Parse(arg.Substring(space + 1), CultureInfo.InvariantCulture));
					return string.Empty;
				// The press and the release each get a frame of their own.
				case "key":
					Input.SetKey(arg, true);
					Engine.Frame();
					Input.SetKey(arg, false);
					Engine.Frame();
					return string.Empty;
				// axis and tilt set a value and run no frame; the value stays until it is set
				// again.
				case "axis":
					string[] a = arg.Split(' ');
					Input.SetAxis(a[0], float.Parse(a[1], CultureInfo.InvariantCulture));
					return string.Empty;
				case "joystick":
					// A MOGA is no joystick name: the plugin's manager, kept across scenes, says it is connected.
					if (arg.StartsWith("MOGA"))
					{
						// The manager is only made when none exists, and later MOGA commands reuse
						// it; a name ending in "pro" sets mogaPro.
						if (!Moga_ControllerManager.instance)
							Engine.BuildAssets(delegate { Moga_ControllerManager.instance = new GameObject("MOGA").AddComponent<Moga_ControllerManager>(); });
						Moga_ControllerManager.instance.connected = true;
						Moga_ControllerManager.instance.mogaPro = arg.EndsWith("pro");
					}
					else if (arg == "none")
					{
						// none clears the joystick names and also disconnects a MOGA manager if
						// one exists.
						Input.SetJoystickNames();
						if (Moga_ControllerManager.instance) Moga_ControllerManager.instance.connected = false;
					}
					else Input.SetJoystickNames(arg);
					return string.Empty;
				case "tilt":
					// Only the x of acceleration is set; y and z are zero.
					Input.acceleration = new Vector3(float.Parse(arg, CultureInfo.InvariantCulture), 0f, 0f);
					return string.Empty;
				case "show": return Show();
				case "race": return Race();
				case "save": return Save();
				case "editor": return TrackEditor.Run(arg);
				case "peer": return Peer(arg.Split(' '));
			}
			// Any other word is reported in the output rather than thrown.
			return "unknown command: " + w[0] + "\n";
		}

		/// <summary>
		/// The other device of a match: its room events, and its messages, made by a second menu or
		/// race manager with the game's own senders and delivered to this side. Prints how many
		/// messages this side has sent.
		/// </summary>
		static string Peer(string[] a)
		{
			MainMenu_SC mm = null;
			GameManager_SC gm = null;
			Engine.BuildAssets(delegate
			{
				GameObject go = new GameObject("Peer");
				mm = go.AddComponent<MainMenu_SC>();
				gm = go.AddComponent<GameManager_SC>();
			});
			// Both managers fill their op-code tables before any of their senders is used below.
			mm.PopulateOpCodes();
			gm.PopulateOpCodes();
			Customization_Set look = Player.SaveGame.Customization;
			look.Name = "Peer";
			List<KeyValuePair<bool, byte[]>> sent = GPGMultiplayer.sentMessages;
			// Messages at or past this index are the ones the peer's senders add during this call.
			int mine = sent.Count;
			switch (a[0])
			{
				// For connect, mine moves past what this side sends while connecting, so those
				// messages stay counted as sent.
				case "connect": GPGMultiplayerManager.RaiseRoomConnected(new GPGRoom(), GPGRoomUpdateStatus.OK); mine = sent.Count; break;
				case "invite": GPGMultiplayerManager.RaiseInvitationReceived("peer"); GPGMultiplayerManager.RaiseInvitationInboxCompleted(true); break;
				case "leave": GPGMultiplayerManager.RaiseLeftRoom(); break;
				case "server": mm.MPSendMessage("MPImTheServer", a[1]); break;
				case "look": mm.MP_SendOtherCustomizationData(look); break;
				case "runners":
					// Each of four runner slots is given the look named Runner1 to Runner4, sent,
					// then set back to default.
					for (int i = 0; i < 4; i++)
					{
						look.Name = "Runner" + (i + 1);
						Player.RunnersCustom[i] = look;
						mm.MP_SendRunnerCustomizationData(i);
						Player.RunnersCustom[i] = default(Customization_Set);
					}
					break;
				// Maps are typed from 1, so "map 2" loads index 1.
				case "map": mm.MP_LoadMap(int.Parse(a[1]) - 1); break;
				case "ready": gm.MP_ReadyForRace(); break;
				case "pause": gm.MP_Pause(); break;
				case "unpause": gm.MP_Unpause(); break;
				case "taunt": gm.MP_Taunt(int.Parse(a[1])); break;
				case "finish": gm.MPSendMessage("MPFinished", Player.RemotePlayer.ToString(), true); break;
				case "cars": if (Player.isServer) gm.MP_UpdateCar(); else gm.MP_UpdateAllCars(); break;
				case "menu": gm.MP_GoToMenu(); break;
			}
			// Every message added past mine is taken out of the list and delivered as received
			// from "peer", including any this side sends while handling one.
			while (sent.Count > mine)
			{
				byte[] m = sent[mine].Value;
				sent.RemoveAt(mine);
				GPGMultiplayerManager.RaiseRealTimeMessageReceived("peer", m);
			}
			// What is left in the list is what this side had sent.
			return "sent " + sent.Count + "\n";
		}

		/// <summary>A touch down and up at a place across the named sprite (or object seen by a camera).</summary>
		public static void Touch(string name, float across)
		{
			touch = ScreenPoint(name, across);
			Input.SetTouch(touch, true);
			Engine.Frame();
			Input.SetTouch(touch, false);
			Engine.Frame();
		}

		public static DrakkarSprite FindSprite(string name)
		{
			// The first visible sprite of that name in an active GUI wins; destroyed or inactive
			// GUIs are skipped.
			foreach (DrakkarGUI gui in D_DrakkarGUI.Table.Values)
			{
				if (!gui || !gui.gameObject.activeInHierarchy) continue;
				DrakkarSprite s = gui.GetSprite(name);
				if (s != null && s.Visible) return s;
			}
			return null;
		}

		static Vector3 ScreenPoint(string name, float across)
		{
			DrakkarSprite s = FindSprite(name);
			// The x runs from the sprite's left edge at 0 to its right edge at 1: with Position.x
			// 100, SizeX 40 and across 0.25 it is 100 - 40 + 20 = 80.
			if (s != null) return new Vector3(s.Position.x - s.SizeX + 2f * s.SizeX * across, s.Position.y, 0f);
			GameObject go = GameObject.Find(name);
			// A name "TrackN" is taken to mean the track icon whose index is N - 1, overriding any
			// object found by name.
			foreach (TrackIconGenerator icon in UnityEngine.Object.FindObjectsOfType<TrackIconGenerator>())
				if (name == "Track" + (icon.index + 1)) go = icon.gameObject;
			if (go == null) throw new ArgumentException("nothing named " + name + " is shown");
			// Walks up from the object through its parents and projects its position with the
			// first camera found.
			for (Transform t = go.transform; t != null; t = t.parent)
				if (t.camera) return t.camera.WorldToScreenPoint(go.transform.position);
			throw new ArgumentException(name + " is not seen by a camera");
		}

		public static string Show()
		{
			StringBuilder sb = new StringBuilder();
			List<string> names = new List<string>(D_DrakkarGUI.Table.Keys);
			// Ordinal sorting keeps the output in the same order from run to run.
			names.Sort(StringComparer.Ordinal);
			foreach (string n in names)
			{
				DrakkarGUI gui = D_DrakkarGUI.Table[n];
				if (!gui || !gui.gameObject.activeInHierarchy) continue;
				sb.Append("[" + n + (gui.Focus ? "" : " (no focus)") + "]\n");
				foreach (DrakkarSprite s in gui.Sprites)
				{
					if (!s.Visible) continue;
					sb.Append("  " + s.Name + " state=" + s.CurrentState);
					// A sprite bound to a text box prints the box's shown text instead of its own
					// Text.
					string text = s.TextSettings.textBox ? s.TextSettings.textBox.ShownText : s.Text;
					if (text != string.Empty) sb.Append(" text=\"" + text + "\"");
					// The tutorial's highlight: the button it is placed on.
					if (s.Name == "Highlighter")
						foreach (DrakkarSprite b in gui.Sprites)
							if (b != s && b.Visible && b.Position == s.Position) sb.Append(" on=" + b.Name);
					sb.Append("\n");
				}
			}
			// Track icons come after the GUIs, one line each, listing only the marks that are
			// active.
			foreach (TrackIconGenerator t in UnityEngine.Object.FindObjectsOfType<TrackIconGenerator>())
				sb.Append("[Track" + (t.index + 1) + "] " + t.LevelNumber.Text + " " + t.TrackLength.Text + " " + t.TimeText.Text + (t.Cup.activeSelf ? " cup " + t.CupText.Text : "") +
					(t.Flag.activeSelf ? " flag " + t.FlagText.Text : "") + (t.Lock.activeSelf ? " locked" : "") + (t.Selector.activeSelf ? " selected" : "") + "\n");
			// Multi-line labels are indented eight spaces after each line break, so they stay
			// under their "[label]" line.
			foreach (KeyValuePair<Rect, string> label in GUI.labels)
				sb.Append("[label] " + label.Value.Replace("\n", "\n        ") + "\n");
			return sb.ToString();
		}

		public static string Race()
		{
			if (Car_SC.Cars == null || GameManager_SC.instance == null) return "no race\n";
			StringBuilder sb = new StringBuilder();
			foreach (Car_SC car in Car_SC.Cars)
			{
				if (car == null || car.WheelSet == null) continue;
				// RacePosition counts from 0 and prints from 1; speed is Velocity times SPEED_UNIT
				// with no decimals.
				sb.Append(string.Format(CultureInfo.InvariantCulture, "car {0} {1} position={2} length={3:0.0} speed={4:0} finished={5}\n",
					car.PlayerNumber, car.AI ? "AI" : "player", car.RacePosition + 1, car.lengthFromStart,
					car.WheelSet.Velocity * GameManager_SC.SPEED_UNIT, car.finished));
			}
			// The volumes belong to the car the race camera follows.
			Car_SC followed = Car_SC.Cars[Camera_SC.instance.FollowingPlayerNumber];
			sb.Append("car " + followed.PlayerNumber + " sound volumes");
			foreach (AudioSource channel in followed._audioM.AudioChannel)
				sb.Append(string.Format(CultureInfo.InvariantCulture, " {0:0.00}", channel.volume));
			sb.Append("\n");
			sb.Append(string.Format(CultureInfo.InvariantCulture, "time {0:0.00}\n", GameManager_SC.instance.RaceTime));
			return sb.ToString();
		}

		public static string Save()
		{
			// A null TrackPosition is taken as no save game loaded.
			if (Player.TrackPosition == null) return "no save game loaded\n";
			StringBuilder sb = new StringBuilder();
			SaveGame_Data g = Player.SaveGame;
			sb.Append(string.Format(CultureInfo.InvariantCulture, "bananas={0} level={1} races={2} speed={3:0.00} accel={4:0.00} stability={5:0.00} grip={6:0.00}\n",
				g.Skills.Bananas, g.CurrentLevel, g.TotalRaces, g.Skills.MaxSpeed, g.Skills.Acceleration, g.Skills.Stability, g.Skills.Grip));
			sb.Append("car type=" + g.Customization.CarType + " model=" + g.Customization.Model + " colors=" + g.Customization.Color1 + "," + g.Customization.Color2 + "\n");
			// A position of 10 or a time of 1000000 or more prints "-", the same time limit
			// GameManager_SM uses for no time set; position 0 prints "1".
			for (int i = 0; i < Player.TrackPosition.Length; i++)
				sb.Append(string.Format(CultureInfo.InvariantCulture, "track {0}: {1} position={2} time={3}\n", i + 1,
					Player.LockedTracks[i] ? "locked" : "open", Player.TrackPosition[i] == 10 ? "-" : (Player.TrackPosition[i] + 1).ToString(),
					Player.TrackTime[i] >= 1000000 ? "-" : Player.TrackTime[i].ToString("0.00", CultureInfo.InvariantCulture)));
			return sb.ToString();
		}
	}
}
