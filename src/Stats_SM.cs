using UnityEngine;
using Drakkar;

/// <summary>
/// State machine for the stats screen: INIT waits for the screen to be shown (Stats_SC's OnEnable
/// returns here), SHOW writes the levels and costs and reads input.
/// </summary>
public class Stats_SM : StateMachine {

	public enum STATES {
				INIT=0, SHOW, NUM_STATES
	};

	public STATES InitialState = 0;

	private Stats_SC cc;

	void Awake () {
		Init_StateMachine((byte)STATES.NUM_STATES, (byte)InitialState);
	}

	protected override void Setup_States ()
	{
		Edit_State((byte)STATES.INIT);
		Set_State_Event(SM_STATE_EVENT.STATE_UPDATE, new Caller(Init_StateUpdate));

		Edit_State((byte)STATES.SHOW);
		Set_State_Event(SM_STATE_EVENT.STATE_ENTER, new Caller(Show_StateEnter));
		Set_State_Event(SM_STATE_EVENT.STATE_UPDATE, new Caller(Show_StateUpdate));
	}

	void Init_StateUpdate()
	{
		cc = sc as Stats_SC;
		Change_State((byte)STATES.SHOW);
	}

	void Show_StateEnter()
	{
		Skills_Data s = Player.SaveGame.Skills;
		cc.s_Bananas.SetText(s.Bananas.ToString());
		SetSkill(cc.s_MaxSpeed, s.MaxSpeed);
		SetSkill(cc.s_Acceleration, s.Acceleration);
		SetSkill(cc.s_Stability, s.Stability);
		SetSkill(cc.s_Grip, s.Grip);
	}

	// Level/steps, then the next step's cost while there is one, e.g. "3/10 300".
	void SetSkill(DrakkarSprite s, float skill)
	{
		int cost = Stats_SC.Cost(skill);
		s.SetText(Stats_SC.Level(skill) + "/" + ResourcesList.instance.SkillCosts.Length + (cost >= 0 ? " " + cost : string.Empty));
	}

	// A step that can't be bought shows the button in its disabled state (2).
	void BuySkill(DrakkarSprite s, ref float skill)
	{
		if( DrakkarInput.Button(s, 1, Stats_SC.CanBuy(skill) ? 0 : 2) && Stats_SC.Buy(ref skill) )
			Show_StateEnter();
	}

	void Show_StateUpdate()
	{
		DrakkarInput.DriveGUI(Stats_SC.statsGUI);

		BuySkill(cc.s_MaxSpeed, ref Player.SaveGame.Skills.MaxSpeed);
		BuySkill(cc.s_Acceleration, ref Player.SaveGame.Skills.Acceleration);
		BuySkill(cc.s_Stability, ref Player.SaveGame.Skills.Stability);
		BuySkill(cc.s_Grip, ref Player.SaveGame.Skills.Grip);

		if( DrakkarInput.Button(cc.s_Back) || DrakkarInput.GetBack() || DrakkarJoypad.GetBack() )
		{
			Stats_SC.statsGUI.HideWithAnim();
			Stats_SC.parent.Get_Msg("CloseStats", sc);
		}
	}
}
