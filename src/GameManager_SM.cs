using System;
using UnityEngine;
using Drakkar;

/// <summary>
/// The race's state machine.
/// </summary>
public class GameManager_SM : StateMachine
{
	public enum STATES
	{
		INIT = 0, RUN, NUM_STATES
	};
}
