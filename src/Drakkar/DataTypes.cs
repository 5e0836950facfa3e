using UnityEngine;

namespace Drakkar
{
	public static class DataTypes
	{
		/// <summary>
		/// Packs a value of the range min..max into one byte (0..255).
		/// </summary>
		public static byte FloatToByte(float v, float min, float max)
		{
			return (byte)Mathf.RoundToInt(Mathf.Clamp01((v - min) / (max - min)) * 255f);
		}

		public static float ByteToFloat(byte b, float min, float max)
		{
			return min + (max - min) * b / 255f;
		}
	}
}
