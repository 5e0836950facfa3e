using UnityEngine;

namespace Drakkar
{
	/// <summary>
	/// Pausing stops the game's clock (Time.timeScale); the GUI keeps its own, unpaused time.
	/// </summary>
	public static class DrakkarTime
	{
		public static bool Pause;

		public static float GUIdeltaTime
		{
			get { return Time.unscaledDeltaTime; }
		}

		public static void SetPause(bool b)
		{
			Pause = b;
			Time.timeScale = b ? 0f : 1f;
		}
	}
}
