using System;

/// <summary>
/// What beating a boss gives: bananas, and the models of a car type to unlock.
/// </summary>
[Serializable]
public class Reward_Def
{
	public int Bananas;
	public int UnlockType;
	public int[] Models;
}
