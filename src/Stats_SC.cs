using System;
using UnityEngine;
using Drakkar;

/// <summary>
/// The stats screen, where bananas buy skill steps.
/// </summary>
public class Stats_SC : State_Controller
{
	public static bool CanIncreaseSkills()
	{
		throw new NotImplementedException();
	}
}
