// Stand-in for the Unity 4 engine: the static Random number source (reseeded by Engine.Reset, so a
// run repeats).
namespace UnityEngine
{
	public sealed class Random
	{
		internal static System.Random rng = new System.Random(0);

		// Uniform in [0, 1], both ends included.
		public static float value { get { return rng.Next(0x1000001) / 16777216f; } }

		public static float Range(float min, float max) { return min + (max - min) * value; }

		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }

		public static Vector3 onUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					float sq = p.sqrMagnitude;
					if (sq <= 1f && sq > 1e-6f) return p / (float)System.Math.Sqrt(sq);
				}
			}
		}
	}
}
