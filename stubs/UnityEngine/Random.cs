// Stand-in for the Unity 4 engine: the static Random number source.
using System;

namespace UnityEngine
{
	public sealed class Random
	{
		static readonly object s_Lock = new object();
		static int s_Seed = Environment.TickCount;
		static System.Random s_Rng = new System.Random(s_Seed);

		public static int seed
		{
			get { return s_Seed; }
			set { lock (s_Lock) { s_Seed = value; s_Rng = new System.Random(value); } }
		}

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

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (p.sqrMagnitude <= 1f) return p;
				}
			}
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

		public static Vector2 insideUnitCircle
		{
			get
			{
				while (true)
				{
					Vector2 p = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
					if (p.sqrMagnitude <= 1f) return p;
				}
			}
		}

		public static Quaternion rotation
		{
			get
			{
				// Uniformly distributed unit quaternion.
				double u1 = value, u2 = value * 2.0 * Math.PI, u3 = value * 2.0 * Math.PI;
				double a = Math.Sqrt(1.0 - u1), b = Math.Sqrt(u1);
				return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
			}
		}
	}
}
