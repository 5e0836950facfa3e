using UnityEngine;
using Drakkar;

/// <summary>
/// The stats screen, where bananas buy skill steps. Step size and the cost of each step are in the
/// ResourcesList data; a skill is full after as many steps as there are costs.
/// </summary>
public class Stats_SC : State_Controller
{
	internal DrakkarSprite s_Bananas;
	internal DrakkarSprite s_MaxSpeed;
	internal DrakkarSprite s_Acceleration;
	internal DrakkarSprite s_Stability;
	internal DrakkarSprite s_Grip;
	internal DrakkarSprite s_Back;

	internal static State_Controller parent;
	internal static DrakkarGUI statsGUI;

	/// <summary>
	/// Back hides the screen and sends "CloseStats" to owner.
	/// </summary>
	public static void Show(State_Controller owner)
	{
		parent = owner;
		statsGUI.Show();
		statsGUI.Focus = true;
	}

	void OnEnable()
	{
		statsGUI = GetComponent<DrakkarGUI>();
		s_Bananas = statsGUI.GetSprite("Bananas");
		s_MaxSpeed = statsGUI.GetSprite("MaxSpeed");
		s_Acceleration = statsGUI.GetSprite("Acceleration");
		s_Stability = statsGUI.GetSprite("Stability");
		s_Grip = statsGUI.GetSprite("Grip");
		s_Back = statsGUI.GetSprite("StatsBack");
		Reset();
	}

	internal static int Level(float skill)
	{
		return Mathf.RoundToInt(skill / ResourcesList.instance.SkillStep);
	}

	/// <summary>
	/// The cost of the skill's next step, -1 when it is full.
	/// </summary>
	internal static int Cost(float skill)
	{
		int l = Level(skill);
		return l < ResourcesList.instance.SkillCosts.Length ? ResourcesList.instance.SkillCosts[l] : -1;
	}

	internal static bool CanBuy(float skill)
	{
		int c = Cost(skill);
		return c >= 0 && c <= Player.SaveGame.Skills.Bananas;
	}

	public static bool CanIncreaseSkills()
	{
		Skills_Data s = Player.SaveGame.Skills;
		return CanBuy(s.MaxSpeed) || CanBuy(s.Acceleration) || CanBuy(s.Stability) || CanBuy(s.Grip);
	}

	/// <summary>
	/// Buys the skill's next step if the bananas are enough, and saves.
	/// </summary>
	internal static bool Buy(ref float skill)
	{
		if (!CanBuy(skill))
			return false;
		Player.SaveGame.Skills.Bananas -= Cost(skill);
		skill = (Level(skill) + 1) * ResourcesList.instance.SkillStep;
		Achievements.CheckStats();
		Player.Save();
		return true;
	}
}
