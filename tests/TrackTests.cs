/*
 * Builds tracks from their descriptors and checks the road, the props, the path and the minimap
 * against those descriptors. Race looks up the track that uses a descriptor and starts its race
 * from the menu; a descriptor no track names is registered under track 0's name and raced as level
 * 0. Layout lists each chunk with the props on its places, leaving out bonuses, so a saved track
 * can be compared with its replay. Path tests move along a built path by length and then project
 * points from beside it back onto it.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Example;
using UnityEngine;
using Xunit;

public class TrackTests
{
	/// <summary>
	/// The race of the track a descriptor is saved for, started from the menu; a descriptor no
	/// track names (one the editor saved under the caller's Resources.Root, while the menu reads
	/// the game's own data) is raced as track 1's.
	/// </summary>
	static RoadBuilder Race(string descriptor)
	{
		TrackDescriptor d = Resources.Load<TrackDescriptor>("Tracks/" + descriptor);
		string root = Resources.Root;
		// The menu has to read the game's own data, so the caller's Root is cleared while the race
		// starts and put back afterwards.
		Resources.Root = null;
		Play.NewSave("track");
		Track_Def[] tracks = ResourcesList.instance.Tracks;
		int level = 0;
		for (int i = 0; i < tracks.Length; i++)
			if (tracks[i].Descriptor == descriptor) level = i;
		if (tracks[level].Descriptor != descriptor)
			Resources.Register("Tracks/" + tracks[0].Descriptor, d);
		Play.Race(level);
		Resources.Root = root;
		return RoadBuilder.instance;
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
			// The editor answers with usage when arguments are missing or the length is not a
			// number.
			Assert.StartsWith("usage", Host.Run("editor T COUNTRY_CLEAR abc"));
			Assert.StartsWith("saved T", Host.Run("editor T DESERT_NIGHT 800"));
			TrackDescriptor d = Resources.Load<TrackDescriptor>("Tracks/T");
			Assert.Equal(TRACK_TYPE.DESERT_NIGHT, d.Type);
			string replay = Layout(Race("T").gameObject);
			int props = 0;
			foreach (PropDef[] list in new[] { d.OuterProps, d.MiddleProps, d.InnerProps, d.TrackProps, d.Obstacles })
				foreach (PropDef p in list) if (p.index != 255) props++;
			// Each chunk takes one line, plus the start and finish lines; a PropDef whose index is
			// 255 makes no prop.
			Assert.Equal(d.Chunks.Length + 2, replay.Split('\n').Length - 1); // and the start and finish
			Assert.Equal(props, replay.Split(' ').Length - 1);
			Assert.Contains("Crate", replay);
		}
		finally
		{
			// The temporary root is deleted even when an assert fails, and the previous root is
			// put back.
			Directory.Delete(Resources.Root, true);
			Resources.Root = root;
		}
	}

	[Fact]
	public void ARandomTrackBuildsWhenNoCurveFitsTheCurveLimits()
	{
		Host.Setup();
		RoadBuilder b = TrackAssets.Road(null).GetComponent<RoadBuilder>();
		b.LimitCurveFrom = 60f;
		b.LimitCurveTo = 10f;
		Task build = Task.Run(b.Build);
		// A curve range from 60 to 10 fits no curve; the build must still finish within 30
		// seconds, with a path at least RoadLength long.
		Assert.True(build.Wait(TimeSpan.FromSeconds(30)));
		Assert.True(b.Path.Length >= b.RoadLength);
	}

	[Fact]
	public void AShippedTrackBuildsInPlayMode()
	{
		RoadBuilder b = Race("Track01");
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
				// From the point 4 units to the right, a search started two nodes before or after
				// must find the same length to within two decimals, and a projection that lands
				// within 0.01 of the path point.
				Assert.Equal(l, path.GetPosition(ref q, aside), 2);
				Vector3 onPath = aside;
				path.GetPositionOnPath(ref q, ref onPath);
				Assert.True((onPath - v).magnitude < 0.01f);
			}
		}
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
		// From (1,0,2), 5 units ahead is still on the first leg along z, which gives 0°; 10 units
		// ahead reaches the leg along x, which gives 90°.
		Assert.Equal(90f, path.GetSplineOrientation(ref n, new Vector3(1, 0, 2), 10), 3);
		Assert.Equal(0, n);
		n = 1;
		// The leg from (10,0,10) to (20,-5,10) drops 5 over 10, and atan(0.5) gives 26.565°; the
		// node index moves on to 2.
		Assert.Equal(26.565f, path.GetSplinePitch(ref n, new Vector3(15, -2, 10), 0), 2);
		Assert.Equal(2, n);
	}

	[Fact]
	public void TheMiniMapPinsEachCarAtItsScaledOffsetFromTheFirstNode()
	{
		RoadBuilder b = Race("Track01");
		MiniMapBuilder m = MiniMapBuilder.instance;
		Engine.Frame();
		Vector3 first = b.Path.Nodes[0].point;
		Assert.Equal(b.Path.NodesNum, m.GetComponent<LineRenderer>().points.Count);
		for (int i = 0; i < GameManager_SC.CarsNumber; i++)
		{
			Vector3 v = (Car_SC.Cars[i].WheelSet.carPos - first) * 0.2f;
			// Each pin sits at the car's offset from the first node scaled by 0.2, with y set to
			// the first node's height, and the map camera follows the pin of the followed car.
			Assert.True((m.CarPin[i].localPosition - new Vector3(v.x, first.y, v.z)).magnitude < 0.001f);
		}
		Assert.Equal(m.CarPin[Camera_SC.instance.FollowingPlayerNumber].localPosition, m.MapCameraT.localPosition);
	}
}
