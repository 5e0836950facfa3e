// The scenes the built game would hold: each scene name gets a builder that makes its objects.
using UnityEngine;

namespace Example
{
	public static partial class Scenes
	{
		public const string MainMenu = "Main Menu";

		public static void Register()
		{
			RegisterMenu();
			RegisterRaces();
		}

		static partial void RegisterMenu();
		static partial void RegisterRaces();
	}
}
