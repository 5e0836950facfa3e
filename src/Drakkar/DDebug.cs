using UnityEngine;

namespace Drakkar
{
	public static class DDebug
	{
		/// <summary>
		/// Writes the engine log and, in a debug build, the on-screen console.
		/// </summary>
		public static void Log(string s)
		{
			Debug.Log(s);
			if (Debug.isDebugBuild)
				DrakkarConsole.Log(s);
		}
	}
}
