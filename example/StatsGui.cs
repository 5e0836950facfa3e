// The stats screen of the menu scene: a GUI named "Stats" with a sprite per skill's buy button,
// the banana count and back; it starts hidden until Stats_SC.Show.
using UnityEngine;
using Drakkar;

namespace Example
{
	public static partial class Scenes
	{
		internal static GameObject StatsGui(Transform parent)
		{
			GameObject go = Blank.Make("Stats", parent);
			Blank.Gui(go, 100, "Bananas", "MaxSpeed", "Acceleration", "Stability", "Grip", "StatsBack").StartVisible = false;
			go.AddComponent<Stats_SC>();
			go.AddComponent<Stats_SM>();
			return go;
		}
	}
}
