/*
 * Loads the named level directly through Application.LoadLevel.
 */
using UnityEngine;

public static class LoadingManager
{
	public static void Show(string level)
	{
		Application.LoadLevel(level);
	}
}
