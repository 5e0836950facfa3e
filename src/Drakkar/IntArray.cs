using System;

namespace Drakkar
{
	/// <summary>
	/// int[] to a comma-separated string and back, for messages and saves.
	/// </summary>
	public static class IntArray
	{
		public static string ToString(int[] a)
		{
			return string.Join(",", a);
		}

		public static void FromString(string s, ref int[] a)
		{
			string[] parts = s.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			if (a == null || a.Length != parts.Length)
				a = new int[parts.Length];
			for (int i = 0; i < parts.Length; i++)
				a[i] = Convert.ToInt32(parts[i].Trim(), 10);
		}
	}
}
