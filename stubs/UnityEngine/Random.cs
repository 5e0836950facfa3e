// Stand-in for the Unity 4 engine: the static Random number source.
using System;

namespace UnityEngine
{
	public sealed class Random
	{
		static readonly object s_Lock = new object();
		static int s_Seed = Environment.TickCount;
		static System.Random s_Rng = new System.Random(s_Seed);

		// Uniform in [0, 1], both ends included.
		public static float value
		{
			get
			{
				int n;
				lock (s_Lock) n = s_Rng.Next(0x1000001);
				return n / 16777216f;
			}
		}

		public static float Range(float min, float max) { return min + (max - min) * value; }

		public static int Range(int min, int max)
		{
			if (max <= min) return min;
			lock (s_Lock) return s_Rng.Next(min, max);
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					float sq = p.sqrMagnitude;
					if (sq <= 1f && sq > 1e-6f) return p / (float)Math.Sqrt(sq);
				}
			}
		}
	}
}
