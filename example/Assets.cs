// The prefabs and art the built game would hold, as blank placeholders registered with the engine's
// Resources; each part of the game adds its own in a file of its own.
using UnityEngine;

namespace Example
{
	public static partial class Assets
	{
		public static void Register()
		{
			Engine.BuildAssets(delegate
			{
				Tracks();
				Cars();
				Guis();
			});
		}

		static partial void Tracks();
		static partial void Cars();
		static partial void Guis();
	}
}
