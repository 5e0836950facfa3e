// Blank road pieces (spline nodes every 10 units on a 20 wide road, prop, obstacle and bonus
// places), props, obstacles, road bonuses and skyboxes, and the road builder that the editor
// command and the race scenes place.
using System;
using UnityEngine;
using Drakkar;

namespace Example
{
	public static partial class Assets
	{
		static partial void Tracks()
		{
			TrackAssets.Register();
		}
	}

	public static class TrackAssets
	{
		const float Slope = 0.1f;
		static Pieces_Config pieces;
		static Prop_Settings props;
		static GameObject[] bonuses;

		internal static void Register()
		{
			pieces = new Pieces_Config
			{
				Start = StartPiece(),
				Finish = FinishPiece(),
				Normals = Set("Straight", 0, 0, 0),
				Curve_L = Set("Curve_L", 0, 0, -15, -30, -45),
				Curve_R = Set("Curve_R", 0, 0, 15, 30, 45),
				Uphill_Start = Set("Uphill_Start", 0, Slope, 0),
				Uphill = Set("Uphill", Slope, Slope, 0),
				Uphill_Curve_L = Set("Uphill_L", Slope, Slope, -30),
				Uphill_Curve_R = Set("Uphill_R", Slope, Slope, 30),
				Uphill_End = Set("Uphill_End", Slope, 0, 0),
				Downhill_Start = Set("Downhill_Start", 0, -Slope, 0),
				Downhill = Set("Downhill", -Slope, -Slope, 0),
				Downhill_Curve_L = Set("Downhill_L", -Slope, -Slope, -30),
				Downhill_Curve_R = Set("Downhill_R", -Slope, -Slope, 30),
				Downhill_End = Set("Downhill_End", -Slope, 0, 0),
				Tunnel_Start = Set("Tunnel_Start", 0, 0, 0),
				Tunnel = Set("Tunnel", 0, 0, 0),
				Tunnel_Curve_L = Set("Tunnel_L", 0, 0, -15, -30),
				Tunnel_Curve_R = Set("Tunnel_R", 0, 0, 15, 30),
				Tunnel_End = Set("Tunnel_End", 0, 0, 0)
			};
			props = new Prop_Settings
			{
				OuterProps = new[] { Thing("Tree", new Vector3(4, 10, 4), 0), Thing("Rock", new Vector3(5, 3, 5), 0) },
				MiddleProps = new[] { Thing("Bush", new Vector3(3, 2, 3), 0), Thing("Post", new Vector3(1, 4, 1), 0) },
				InnerProps = new[] { Thing("Tyres", new Vector3(2, 1, 2), 0), Thing("Flag", new Vector3(1, 3, 1), 0) },
				TrackProps = new[] { Thing("Banner", new Vector3(24, 1, 1), 0) },
				Obstacles = new[] { Thing("Barrel", new Vector3(2, 2, 2), 13), Thing("Crate", new Vector3(3, 3, 3), 13) },
				ObstaclesPopulation = 0.2f
			};
			bonuses = new GameObject[5];
			for (int i = 0; i < 5; i++)
			{
				RoadBonus b = Thing("Bonus_" + (ROAD_BONUS)(i + 1), new Vector3(3, 2, 3), 14).AddComponent<RoadBonus>();
				b.Type = (ROAD_BONUS)(i + 1);
				b.VisibleObject = b.transform.Find("Visible").gameObject;
				bonuses[i] = b.gameObject;
			}
			foreach (TRACK_TYPE t in Enum.GetValues(typeof(TRACK_TYPE)))
				Resources.Register("Skyboxes/" + t, Blank.Make("Skybox_" + t, null, typeof(Skybox_Driver)));
		}

		/// <summary>
		/// A road builder with the piece, prop, bonus and skybox settings, a FogManager and the "Main
		/// Light"; made inside a scene build, so that its Awake (which builds CreateFromFile) comes after.
		/// </summary>
		public static GameObject Road(Transform parent)
		{
			GameObject go = Blank.Make("Road", parent, typeof(FogManager));
			Blank.Make("Main Light", go.transform, typeof(Light)).tag = "Main Light";
			RoadBuilder b = go.AddComponent<RoadBuilder>();
			b.PieceConfig = pieces;
			b.PropSettings = props;
			b.BonusSettings = new Bonus_Settings { MinChunkNumber = 2, MaxChunkNumber = 4, MinBonusesPerChunk = 1, MaxBonusesPerChunk = 2, Bonuses = bonuses };
			b.SkyboxSettings.SkyboxFile = TRACK_TYPE.COUNTRY_CLEAR.ToString();
			b.SkyboxSettings.SkyboxPlace = Blank.Make("SkyboxPlace", go.transform).transform;
			return go;
		}

		static GameObject[] Set(string name, float slope0, float slope1, params float[] angles)
		{
			return Array.ConvertAll(angles, a => Piece(name + (a != 0 ? Mathf.Abs(a).ToString() : ""), a, slope0, slope1, 50).gameObject);
		}

		/// <summary>
		/// A piece turning by angle (+ right) along its length, its slope going from slope0 to slope1;
		/// places lie on the arc, side units to the right of the centre line.
		/// </summary>
		static RoadChunk Piece(string name, float angle, float slope0, float slope1, float length)
		{
			GameObject go = new GameObject(name);
			RoadChunk rc = go.AddComponent<RoadChunk>();
			Blank.Renderer(go, new Vector3(20, 0.2f, length));
			go.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertexCount = (int)length };
			rc.ChunkLength = length;
			rc.CurveValue = angle;
			float a = angle * Mathf.Deg2Rad;
			Func<string, float, float, Transform> place = (n, s, side) =>
			{
				float th = a * s / length;
				Transform t = Blank.Make(n, go.transform).transform;
				t.localPosition = (a == 0 ? new Vector3(0, 0, s) : new Vector3(1 - Mathf.Cos(th), 0, Mathf.Sin(th)) * (length / a))
					+ new Vector3(Mathf.Cos(th) * side, slope0 * s + (slope1 - slope0) * s * s / (2 * length), -Mathf.Sin(th) * side);
				t.localRotation = Quaternion.Euler(0, th * Mathf.Rad2Deg, 0);
				return t;
			};
			rc.SplineNodes = new Transform[(int)(length / 10)];
			for (int i = 0; i < rc.SplineNodes.Length; i++)
				rc.SplineNodes[i] = place("Node", i * 10, 0);
			rc.NextLink = place("NextLink", length, 0);
			rc.OuterPlaces = new[] { place("Outer", length * 0.5f, 30) };
			rc.MiddlePlaces = new[] { place("Middle", length * 0.25f, -18) };
			rc.InnerPlaces = new[] { place("Inner", length * 0.75f, 13) };
			rc.TrackPlaces = new[] { place("Track", length * 0.5f, 0) };
			rc.ObstaclePlaces = new[] { place("Obstacle", length * 0.6f, -5) };
			rc.BonusPlaces = new[] { place("Bonus", length * 0.3f, -6), place("Bonus", length * 0.3f, 0), place("Bonus", length * 0.3f, 6) };
			return rc;
		}

		/// <summary>
		/// The grid (Items: three rows of two, the front row first) and the start lights: three reds
		/// come on a second apart, then the green at 4 s.
		/// </summary>
		static GameObject StartPiece()
		{
			RoadChunk rc = Piece("Start", 0, 0, 0, 50);
			rc.ObstaclePlaces = new Transform[0];
			rc.Items = new GameObject[6];
			for (int i = 0; i < 6; i++)
			{
				rc.Items[i] = Blank.Make("Grid" + i, rc.transform);
				rc.Items[i].transform.localPosition = new Vector3(i % 2 == 0 ? -4 : 4, 0, 30 - 10 * (i / 2));
			}
			Sequencer seq = rc.gameObject.AddComponent<Sequencer>();
			GameObject green = StartLight(rc, "Green", 0);
			for (int i = 1; i <= 3; i++)
			{
				GameObject red = StartLight(rc, "Red" + i, i);
				seq.Steps.Add(new SequenceStep { Time = i, Target = red });
				seq.Steps.Add(new SequenceStep { Time = 4, Target = red, Active = false });
			}
			seq.Steps.Add(new SequenceStep { Time = 4, Target = green });
			Blank.Make("Crowd", rc.transform, typeof(AudioSource));
			return rc.gameObject;
		}

		static GameObject StartLight(RoadChunk rc, string name, int i)
		{
			GameObject go = Blank.Make(name, rc.transform, typeof(Light));
			go.transform.localPosition = new Vector3(2 * i - 4, 8, 40);
			go.SetActive(false);
			return go;
		}

		/// <summary>
		/// The finish line at the start of a 200 long run-out; Items[0] is the finish camera.
		/// </summary>
		static GameObject FinishPiece()
		{
			RoadChunk rc = Piece("Finish", 0, 0, 0, 200);
			rc.ObstaclePlaces = new Transform[0];
			Blank.Make("Applause", rc.transform, typeof(AudioSource));
			rc.Items = new[] { Blank.Make("FinishCamera", rc.transform) };
			rc.Items[0].transform.localPosition = new Vector3(14, 4, 20);
			rc.Items[0].transform.localRotation = Quaternion.Euler(10, -120, 0);
			return rc.gameObject;
		}

		/// <summary>
		/// A prop (layer 0) or, on another layer, a trigger box with a "Visible" child.
		/// </summary>
		static GameObject Thing(string name, Vector3 size, int layer)
		{
			GameObject go = new GameObject(name);
			go.layer = layer;
			if (layer == 0)
			{
				Blank.Renderer(go, size);
				return go;
			}
			BoxCollider c = go.AddComponent<BoxCollider>();
			c.isTrigger = true;
			c.size = size;
			c.center = new Vector3(0, size.y / 2, 0);
			Blank.Renderer(Blank.Make("Visible", go.transform), size);
			return go;
		}
	}
}
