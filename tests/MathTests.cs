/*
 * Checks the math helpers with hand-worked values, along with the moon colour fader that writes a
 * global shader colour each frame.
 */
using UnityEngine;
using Xunit;

public class MathTests
{
	[Fact]
	public void ProjectionOnSegmentIsTheFractionAlongIt()
	{
		// (1,5,0) on the segment from 0 to (4,0,0): 4 divided by 16 gives 0.25; (-2,0,3) gives -8
		// divided by 16, which is -0.5, so the result is not clamped to the segment.
		Assert.Equal(0.25f, DrakkarMath.PointProjectionOnSegment(new Vector3(1, 5, 0), Vector3.zero, new Vector3(4, 0, 0)), 4);
		Assert.Equal(-0.5f, DrakkarMath.PointProjectionOnSegment(new Vector3(-2, 0, 3), Vector3.zero, new Vector3(4, 0, 0)), 4);
	}

	[Fact]
	public void ProjectionOnPathIsScaledByTheNodeLength()
	{
		DrakkarPathNode[] nodes = { new DrakkarPathNode { point = new Vector3(0, 0, 10), forward = Vector3.forward, Length = 20 } };
		// The offset from the node is (3,0,10); its dot product with forward is 10, and 10 divided
		// by the node's Length of 20 gives 0.5.
		Assert.Equal(0.5f, DrakkarMath.PointProjectionOnPath(new Vector3(3, 0, 20), nodes, 0), 4);
	}

	[Fact]
	public void AnglesWrapOnceIntoHalfTurnsBeforeClamping()
	{
		Assert.Equal(-90f, DrakkarMath.UniformAngle(270f));
		Assert.Equal(170f, DrakkarMath.UniformAngle(-190f));
		// 300 wraps to -60 and is then clamped to -30; 270 less 360 gives -90, and -190 plus 360
		// gives 170.
		Assert.Equal(-30f, DrakkarMath.ClampAngle(300f, -30f, 30f));
		Assert.Equal(10f, DrakkarMath.ClampAngle(10f, -30f, 30f));
	}

	[Fact]
	public void TheMoonColourSwingsBetweenItsTwoColours()
	{
		Engine.Reset();
		MoonColorFader f = new GameObject("Moon").AddComponent<MoonColorFader>();
		f.Color1 = Color.black;
		f.Color2 = Color.white;
		Engine.Frames(10);
		// With black and white as the two colours, green must follow 0.5 + 0.5·sin(2t) of real
		// time, checked at two different times.
		Assert.Equal(0.5f + 0.5f * Mathf.Sin(Time.realtimeSinceStartup * 2f), Shader.GetGlobalColor("_MoonColor").g, 4);
		Engine.Frames(30);
		Assert.Equal(0.5f + 0.5f * Mathf.Sin(Time.realtimeSinceStartup * 2f), Shader.GetGlobalColor("_MoonColor").g, 4);
	}
}
