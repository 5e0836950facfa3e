/*
 * Drives the options screen on its DrakkarGUI. OnEnable caches that GUI in a static field, finds
 * the Back sprite and calls Reset. The static Show then stores the calling controller as parent,
 * marks the screen visible and shows and focuses the GUI, so an instance must have been enabled
 * before Show is called.
 */
using UnityEngine;
using Drakkar;

public class Options_SC : State_Controller
{
	public SoundFX Button;
	
	#region controls

	internal DrakkarSprite s_Back;
	internal DrakkarSprite s_Tilt;
	internal DrakkarSprite s_Music;
	internal DrakkarSprite s_Sfx;
	internal DrakkarSprite s_ResetGame;
	internal DrakkarSprite s_ResetTutorials;
	internal DrakkarSprite s_Quality;

	#endregion
	
	internal static State_Controller	parent;
	internal static Options_SC	instance;	
	internal static bool				visible;
	
	internal AudioManager Audio;
	
	//============================================================================
	internal static DrakkarGUI optionsGUI = null;
	
	public static void Show(State_Controller owner)
	{
		parent = owner;
		visible = true;
		optionsGUI.Show();
		optionsGUI.Focus = true;
	}
	//============================================================================
	void OnEnable()
	{
		optionsGUI = GetComponent<DrakkarGUI>() ;
		
		s_Back		= optionsGUI.GetSprite("Back");
		
		Reset();
	}
	//============================================================================
	public void PlayClick () 
	{
		// Both checks run, so if both controllers exist, each one plays its click.
		if(MainMenu_SC.instance)
		{
			MainMenu_SC.instance.PlayClick();
		}
		
		if(GameManager_SC.instance)
		{
			GameManager_SC.instance.PlayClick() ;
		}
	}
	//============================================================================
}
