using System.Collections.Generic;
using System.IO;
using System.Text;
using Example;
using UnityEngine;
using Xunit;

public class TrackTests
{
	static RoadBuilder Race(string descriptor)
	{
		Host.Setup();
		TrackDescriptor d = Resources.Load<TrackDescriptor>("Tracks/" + descriptor);
		GameObject road = null;
		Engine.Build(delegate
		{
			road = TrackAssets.Road(null);
			road.GetComponent<RoadBuilder>().CreateFromFile = d;
		});
		return road.GetComponent<RoadBuilder>();
	}

	/// <summary>Each chunk and the props on its places (bonuses are random each build).</summary>
	static string Layout(GameObject road)
	{
		StringBuilder sb = new StringBuilder();
		foreach (Transform c in road.transform)
		{
			if (!c.GetComponent<RoadChunk>()) continue;
			sb.Append(c.name);
			foreach (Transform place in c)
				if (place.name != "Bonus")
					foreach (Transform prop in place) sb.Append(" " + prop.name);
			sb.Append('\n');
		}
		return sb.ToString();
	}

	[Fact]
	public void TheEditorSavesADescriptorThatReplaysTheChunksAndPropsItWasSavedFrom()
	{
		Host.Setup();
		string root = Resources.Root;
		Resources.Root = Path.Combine(Path.GetTempPath(), "TrackTests");
		try
		{
			Assert.StartsWith("usage", Host.Run("editor"));
			Assert.StartsWith("usage", Host.Run("editor T COUNTRY_CLEAR abc"));
			Assert.StartsWith("saved T", Host.Run("editor T DESERT_NIGHT 800"));
			TrackDescriptor d = Resources.Load<TrackDescriptor>("Tracks/T");
			Assert.Equal(TRACK_TYPE.DESERT_NIGHT, d.Type);
			string replay = Layout(Race("T").gameObject);
			int props = 0;
			foreach (PropDef[] list in new[] { d.OuterProps, d.MiddleProps, d.InnerProps, d.TrackProps, d.Obstacles })
				foreach (PropDef p in list) if (p.index != 255) props++;
			Assert.Equal(d.Chunks.Length + 2, replay.Split('\n').Length - 1); // and the start and finish
			Assert.Equal(props, replay.Split(' ').Length - 1);
			Assert.Contains("Crate", replay);
		}
		finally
		{
			Directory.Delete(Resources.Root, true);
			Resources.Root = root;
		}
	}

	[Fact]
	public void EveryShippedTrackBuildsInPlayMode()
	{
		for (int i = 1; i <= 10; i++)
		{
			RoadBuilder b = Race("Track" + i.ToString("00"));
			TrackDescriptor d = b.CreateFromFile;
			Assert.True(b.Path.online);
			Assert.Equal(d.RoadLength, b.Path.Length, 2);
			int props = 0, bonuses = 0;
			foreach (PropDef[] list in new[] { d.OuterProps, d.MiddleProps, d.InnerProps, d.TrackProps, d.Obstacles })
				foreach (PropDef p in list) if (p.index != 255) props++;
			foreach (Transform c in b.transform)
				foreach (Transform place in c)
					foreach (Transform thing in place)
						if (place.name == "Bonus") bonuses++;
						else if (place.name != "Node") props--;
			Assert.Equal(0, props);
			Assert.True(bonuses > 0);
			Assert.NotNull(b.SkyboxSettings.CurrentDriver);
			Assert.Equal("Skybox_" + d.SkyboxFile + "(Clone)", b.SkyboxSettings.currentObject.name);
			Assert.Equal(d.LightIntensity, GameObject.FindWithTag("Main Light").light.intensity);
			Assert.NotNull(b.Partenza);
		}
	}

	[Fact]
	public void PathLengthsAndProjectionsAgreeOnABuiltTrack()
	{
		DrakkarPath path = Race("Track03").Path;
		PathPosition p = new PathPosition();
		foreach (float l in new[] { 5f, 333.3f, path.Length - 5f })
		{
			Vector3 v;
			path.GetPositionFromLength(ref p, l);
			path.GetPositionOnPath(p.lastNode, p.t, out v);
			Vector3 aside = v + path.Nodes[p.lastNode]._transform.right * 4f;
			foreach (int from in new[] { p.lastNode - 2, p.lastNode + 2 })
			{
				PathPosition q = new PathPosition { lastNode = from };
				Assert.Equal(l, path.GetPosition(ref q, aside), 2);
				Vector3 onPath = aside;
				path.GetPositionOnPath(ref q, ref onPath);
				Assert.True((onPath - v).magnitude < 0.01f);
			}
		}
		int n = 0;
		Assert.Equal(0f, path.GetSplineOrientation(ref n, path.Nodes[0].point, 20), 2);
		Assert.Equal(0f, path.GetSplinePitch(ref n, path.Nodes[0].point, 20), 2);
	}

	[Fact]
	public void OrientationIsThatOfThePathAhead()
	{
		Engine.Reset();
		Vector3[] points = { new Vector3(0, 0, 0), new Vector3(0, 0, 10), new Vector3(10, 0, 10), new Vector3(20, -5, 10) };
		Transform[] nodes = System.Array.ConvertAll(points, v => new GameObject().transform);
		for (int i = 0; i < 4; i++) nodes[i].position = points[i];
		DrakkarPath path = new DrakkarPath();
		path.Init(nodes);
		int n = 0;
		Assert.Equal(0f, path.GetSplineOrientation(ref n, new Vector3(1, 0, 2), 5), 3);
		Assert.Equal(90f, path.GetSplineOrientation(ref n, new Vector3(1, 0, 2), 10), 3);
		Assert.Equal(0, n);
		n = 1;
		Assert.Equal(26.565f, path.GetSplinePitch(ref n, new Vector3(15, -2, 10), 0), 2);
		Assert.Equal(2, n);
	}

	[Fact]
	public void TheMiniMapPinsACarAtItsScaledOffsetFromTheFirstNode()
	{
		RoadBuilder b = Race("Track01");
		GameObject map = new GameObject("Map");
		LineRenderer line = map.AddComponent<LineRenderer>();
		MiniMapBuilder m = map.AddComponent<MiniMapBuilder>();
		m.MapCamera = map.AddComponent<Camera>();
		m.MapCameraT = new GameObject("MapCamera").transform;
		m.CarPin = new Transform[7];
		m.MissilePin = new Transform[5];
		for (int i = 0; i < 7; i++) m.CarPin[i] = new GameObject("Pin").transform;
		for (int i = 0; i < 5; i++) m.MissilePin[i] = new GameObject("MissilePin").transform;
		GameObject off = new GameObject("Off");
		off.SetActive(false);
		Camera_SC.instance = off.AddComponent<Camera_SC>();
		Camera_SC.instance._transform = off.transform;
		GameManager_SC.instance = off.AddComponent<GameManager_SC>();
		GameManager_SC.instance.ActiveMissiles = new List<Missile>();
		Car_SC.Cars = new Car_SC[GameManager_SC.CarsNumber];
		Car_SC car = new GameObject("Car").AddComponent<Car_SC>();
		car.WheelSet = off.AddComponent<WheelsManager>();
		Vector3 first = b.Path.Nodes[0].point;
		car.WheelSet.carPos = first + new Vector3(50, 3, 30);
		Car_SC.Cars[0] = car;
		Engine.Frame();
		Assert.Equal(b.Path.NodesNum, line.points.Count);
		Assert.True((m.CarPin[0].localPosition - new Vector3(10, first.y, 6)).magnitude < 0.001f);
		Assert.Equal(m.CarPin[0].localPosition, m.MapCameraT.localPosition);
	}
}
