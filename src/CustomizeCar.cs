/*
 * Drives the car-customization screen: it loads the saved look onto a preview car, lets the player
 * change type, model, wheels, skin, two colors, pearl finish and prop, and then either saves and
 * starts a level or backs out. Awake and Start seed the car and swatches, and Update runs each
 * frame. Update handles input through ScrollingBar and the Select* methods, animates the random
 * roll, spins the car and updates the hover bubble. selectionType, currentSel and selButton are
 * shared state: a Select* method sets all three, ScrollingBar edits the chosen slot through
 * currentSel, and Update draws the Selector at selButton. Confirm copies the look into the save,
 * then goes to the boss screen, the multiplayer handshake or ClosingSequence, which loads the
 * level.
 */
using UnityEngine;
using Drakkar;


public class CustomizeCar : MonoBehaviour
{
	/// <summary>
	/// Seconds between random picks during a roll, counted down with the scaled Time.deltaTime.
	/// </summary>
	public const float RANDOM_INTERVAL = 0.3f;

	/// <summary>
	/// Static reference set in Awake, so the last instance to wake wins.
	/// </summary>
	public static CustomizeCar instance;
	public CustomizableCar Car;
	public ParticleSystem RandomParticles;
	public Camera CarCamera;
	public Transform CarExpo;
	public GameObject Lock;
	public SoundFX ChangeObject;
	public SoundFX RollingRandom;
	public SoundFX FinishRandom;
	public SoundFX Garage;


	/// <summary>
	/// Index within whichever list selectionType names (car types, models, wheel sets, skins,
	/// colors or props). It is reseeded from Car.Customization each time a slot is selected.
	/// </summary>
	internal int currentSel;
	private Color buttonOn = new Color(0.745f, 0.745f, 0.745f, 1f);
	internal DrakkarGUI gui;
	/// <summary>
	/// While set, Update only waits for the tutorial to be dismissed and skips all other screen
	/// logic.
	/// </summary>
	internal bool tutMode;

	private Animation anim;
	private SELECTIONTYPE selectionType;
	private bool rotating = true;
	private float rotatingTimer;
	private bool scrolling = false;
	private Vector2 v2;
	private Vector3 v3;
	private Color col;

	/// <summary>
	/// Random picks left in the current roll. Zero means the screen is interactive; Random sets it
	/// to 3.
	/// </summary>
	private int randomRolling = 0;
	private float rollingTime = 0f;
	/// <summary>
	/// Local camera position eased toward by RotateCar while the closing sequence plays.
	/// </summary>
	private Vector3 finalCam = new Vector3(0.3f, 1.1f, -2.8f);

	private DrakkarSprite[] AllRadioButtons;
	/// <summary>
	/// Compared with lastSelectedButton so a click sounds only on the frame the radio choice
	/// changes.
	/// </summary>
	private int selectedButton;
	private int lastSelectedButton;
	private DrakkarSprite selButton;

	/// <summary>
	/// Latched by Back or Confirm so a second press in the same visit does nothing. OnEnable clears
	/// it.
	/// </summary>
	private bool closing;

	/// <summary>
	/// Set only by the paths that play the closing or boss sequence. Together with closing it
	/// switches RotateCar to the final pose.
	/// </summary>
	private bool playsequence;

	private Transform CameraT;

	/// <summary>
	/// Resources and player data are loaded before the palette is indexed. The swatches are tinted
	/// from the car's own customization here, before Start copies the saved one over it.
	/// </summary>
	private void Awake ()
	{
		instance = this;
		gui = GetComponent( typeof( DrakkarGUI ) ) as DrakkarGUI;
		CameraT = CarCamera.transform;
		anim = animation;

		ResourcesList.Load();
		Player.Init();

		// Swatch tint: the palette color is halved with alpha forced to 1, then scaled by 0.8. For
		// example (1, 0.6, 0.2) becomes (0.4, 0.24, 0.08), and the alpha ends at 0.8 because the
		// last multiply scales it too.
		col = ResourcesList.instance.Colors[ Car.Customization.Color1 ];
		col *= 0.5f;
		col.a = 1f;
		gui.SpriteTable[ "Color1" ].SetColor( col * 0.8f );

		col = ResourcesList.instance.Colors[ Car.Customization.Color2 ];
		col *= 0.5f;
		col.a = 1f;
		gui.SpriteTable[ "Color2" ].SetColor( col * 0.8f );

		AllRadioButtons = gui.GetSpriteArray( "Color1", 7 );
		selButton = gui.SpriteTable[ "Color1" ];
	}

	/// <summary>
	/// The saved look replaces the car's, and then ScrollingBar runs once per color slot so both
	/// swatches and shine flags match it. COLOR2 runs first so the screen ends with Color1
	/// selected.
	/// </summary>
	void Start ()
	{
		Car.Customization.CopyFrom( Player.SaveGame.Customization );

		selectionType = SELECTIONTYPE.COLOR2;
		currentSel = Car.Customization.Color2;
		ScrollingBar();
		selectionType = SELECTIONTYPE.COLOR1;
		currentSel = Car.Customization.Color1;
		ScrollingBar();

		UpdateCarName();
		Car.CustomizeAll();
		gui.Focus = true;
	}

	void OnEnable ()
	{
		closing = false;
		playsequence = false;
	}

	/// <summary>
	/// Re-enters the screen for a new visit. Car.Awake runs before the copy and rebuild, and Start
	/// is then reused to refresh the swatches and name.
	/// </summary>
	public void Config ()
	{
		Car.Awake();
		Car.Customization.CopyFrom( Player.SaveGame.Customization );
		Car.CustomizeAll();

		// The selection, swatches and name of the look just loaded, as Start leaves them, not the
		// last visit's.
		selectedButton = lastSelectedButton = 0;
		selButton = gui.SpriteTable[ "Color1" ];
		Start();
		MainMenu_SC.instance.audioM.PlaySound( Garage, 2 );
	}

	// Update is called once per frame
	void Update ()
	{
		DrakkarInput.DriveGUI( gui );

		if( tutMode ) {
			// Dismissal is ignored until tutorialTime reaches 1.7 s. The CustomTut clip is then
			// played from its end at speed -2, running backward at double speed.
			if( (DrakkarInput.GetAnyTouchUp() || DrakkarInput.GetBack() || DrakkarJoypad.GetConfirm() || DrakkarJoypad.AnyButton_Down()) && MainMenu_SC.instance.tutorialTime >= 1.7f ) {
				tutMode = false;
				Player.SaveTutorials();
				animation.Stop();
				animation.Play( "CustomTut" );
				MainMenu_SC.instance.PlayClick();
				animation[ "CustomTut" ].normalizedTime = 1f;
				animation[ "CustomTut" ].speed = -2f;
			}
			// GUIdeltaTime is used here, while the roll timer uses Time.deltaTime.
			MainMenu_SC.instance.tutorialTime += DrakkarTime.GUIdeltaTime;
			return;
		}

		// Editing input is read only while no roll is in progress, so a roll cannot be interrupted
		// by slider or slot buttons.
		if( randomRolling == 0 ) {

			ScrollingBar();

			SelectColors();
			SelectCars();
			SelectSkins();
			SelectProps();
			Car.SetColors();

			selectedButton = DrakkarInput.RadioButtons( AllRadioButtons, selectedButton, 1, 0 );
			if( selectedButton != lastSelectedButton )
				MainMenu_SC.instance.PlayClick();
			lastSelectedButton = selectedButton;

			// A roll makes three picks. rollingTime starts at 0.3, so the picks land about 0.3,
			// 0.6 and 0.9 s later, and the third also plays FinishRandom, a taunt and the
			// particles.
			if( DrakkarInput.Button( gui.SpriteTable[ "Random" ], 1, 0 ) ) {
				randomRolling = 3;
				rollingTime = RANDOM_INTERVAL;
				MainMenu_SC.instance.audioM.PlaySound( RollingRandom, 0 );
			}
			if( DrakkarInput.Button( gui.SpriteTable[ "Stats" ], 1, 0 ) ) {
				MainMenu_SC.instance.PlayClick();
				MainMenu_SC.instance.Get_Msg( "stats" );
				gui.Focus = false;
			}
		} else {
			if( rollingTime <= 0f ) {
				randomRolling--;
				rollingTime = RANDOM_INTERVAL;
				MakeRandomChoice();
				if( randomRolling == 0 ) {
					MainMenu_SC.instance.audioM.PlaySound( FinishRandom, 0 );
					Car.MonkeyAnim.CrossFade( ChooseTaunt(), 0.1f );

					RandomParticles.Clear();
					RandomParticles.Play();
				}
			} else {
				rollingTime -= Time.deltaTime;
			}
		}

		// Alpha swings between 0.5 and 1.5 at 20 radians per second of real time, so it pulses
		// even when time is scaled.
		gui.SpriteTable[ "Selector" ].SetAlpha( 1f + Mathf.Sin( Time.realtimeSinceStartup * 20 ) * 0.5f );

		RotateCar();

		HandleBubble();

		Car.SetColors();

		if( gui.Focus ) {
			// Back runs only while the GUI has focus. The scene switch is delayed 1 s to let
			// HideWithAnim play, and the prop is removed just before it.
			if( DrakkarInput.Button( gui.SpriteTable[ "Back" ], 1, 0 ) || DrakkarInput.GetBack() || DrakkarJoypad.GetBack() ) {
				if( closing )
					return;

				closing = true;

				gui.Focus = false;
				gui.HideWithAnim();
				MainMenu_SC.instance.PlayClick();
				MainMenu_SC.instance.audioM.StopSound( 2 );
				// Only a connected client disconnects. The server keeps its session and goes back
				// to level selection like single player, while the client returns to the main
				// menu.
				if( Player.Multiplayer && Player.Connected && !Player.isServer )
					MainMenu_SC.instance.Disconnect();

				if( !Player.Multiplayer )
					Tweener.DelayCall( MainMenu_SC.instance, delegate ( float t ) {
						Car.RemoveProp();
						MainMenu_SC.instance.Get_Msg( "levels" );
					}, 1f );
				else if( Player.isServer )
					Tweener.DelayCall( MainMenu_SC.instance, delegate ( float t ) {
						Car.RemoveProp();
						MainMenu_SC.instance.Get_Msg( "levels" );
					}, 1f );
				else
					Tweener.DelayCall( MainMenu_SC.instance, delegate ( float t ) {
						Car.RemoveProp();
						MainMenu_SC.instance.Get_Msg( "menu" );
					}, 1f );
			}
		}

		// When this static flag is set, the rest of the frame is skipped: no Confirm handling, no
		// Selector, Lock or HiStat updates.
		if( MainMenu_SC.isPirated ) {
			return;
		}

		// With a locked car, or an online game whose client isn't ready, Confirm is still drawn
		// through the 2, 2 call but its result is ignored.
		if( Player.IsCarLocked( Car.Customization.CarType, Car.Customization.Model ) || (Player.Multiplayer && !Player.ClientReady) ) {
			DrakkarInput.Button( gui.SpriteTable[ "Confirm" ], 2, 2 );
		} else {
			if( DrakkarInput.Button( gui.SpriteTable[ "Confirm" ], 1, 0 ) && !closing ) {
				closing = true;

				MainMenu_SC.instance.PlayClick();
				MainMenu_SC.instance.audioM.StopSound( 2 );
				// The edited look is copied back into the save and written before any branch runs,
				// so every exit through Confirm keeps the changes.
				Player.SaveGame.Customization.CopyFrom( Car.Customization );					
				Player.Save();

				// In single player, a boss on the current level with a track position above 0
				// sends the player to the boss screen after 1.6 s instead of loading the level.
				// LoadLevelFromPlayer is cleared for that path.
				if( !Player.Multiplayer && Player.BossList[ Player.SaveGame.CurrentLevel ].BossPresent && Player.TrackPosition[ Player.SaveGame.CurrentLevel ] > 0 ) {
					gui.HideWithAnim();
					Player.LoadLevelFromPlayer = false;

					Tweener.DelayCall( MainMenu_SC.instance, showBoss, 1.6f );
					Tweener.DelayCall( this, PlayOKAnim, 0.5f );

					playsequence = true;
					MainMenu_SC.instance.audioM.PlaySound( Achi_Show.instance.ShowSound, 0 );
					MainMenu_SC.instance.audioM.StopSound( 2 );

				} else if( Player.Multiplayer ) {
					// The client takes player index 1, shows the waiting screen and sends its look
					// to the server. It plays no closing sequence, so playsequence stays false and
					// the car keeps its normal spin.
					if( !Player.isServer ) {
						gui.Hide();
						Player.RemotePlayer = 0;
						Player.LocalPlayer = 1;

						MainMenu_SC.instance.Get_Msg( "waitForServer" );
						if( PlayGameServices.isSignedIn() )
							Player.SaveGame.Customization.Name = GetCorrectName( PlayGameServices.getLocalPlayerInfo().name );
						else
							Player.SaveGame.Customization.Name = "Player2";
						MainMenu_SC.instance.MP_SendOtherCustomizationData( Player.SaveGame.Customization );
					} else {
						gui.HideWithAnim();
						Player.RemotePlayer = 1;
						Player.LocalPlayer = 0;

						if( PlayGameServices.isSignedIn() )
							Player.SaveGame.Customization.Name = GetCorrectName( PlayGameServices.getLocalPlayerInfo().name );
						else
							Player.SaveGame.Customization.Name = "Player1";
						MainMenu_SC.instance.MP_SendOtherCustomizationData( Player.SaveGame.Customization );

						// The server fills all four runner slots with random unlocked looks and
						// sends each one before telling the client which map to load.
						GenerateAICustomization( ref Player.RunnersCustom[ 0 ] );
						GenerateAICustomization( ref Player.RunnersCustom[ 1 ] );
						GenerateAICustomization( ref Player.RunnersCustom[ 2 ] );
						GenerateAICustomization( ref Player.RunnersCustom[ 3 ] );

						MainMenu_SC.instance.MP_SendRunnerCustomizationData( 0 );
						MainMenu_SC.instance.MP_SendRunnerCustomizationData( 1 );
						MainMenu_SC.instance.MP_SendRunnerCustomizationData( 2 );
						MainMenu_SC.instance.MP_SendRunnerCustomizationData( 3 );

						MainMenu_SC.instance.MP_LoadMap( Player.SaveGame.CurrentLevel );

						ClosingSequence();
					}
				} else {
					if( PlayGameServices.isSignedIn() )
						Player.SaveGame.Customization.Name = GetCorrectName( PlayGameServices.getLocalPlayerInfo().name );
					else
						Player.SaveGame.Customization.Name = "Player1";

					ClosingSequence();
				}
			}
		}

		// The Selector is hidden while either the show or hide animation of the GUI is playing.
		// Otherwise it follows selButton, the last slot passed to SetSelector.
		gui.SpriteTable[ "Selector" ].SetEnable( !anim[ gui.ShowAnim ].enabled && !anim[ gui.HideAnim ].enabled );
		gui.SpriteTable[ "Selector" ].SetPosition( selButton );

		Lock.SetActive( Player.IsCarLocked( Car.Customization.CarType, Car.Customization.Model ) );

		gui.SpriteTable[ "HiStat" ].SetEnable( Stats_SC.CanIncreaseSkills() );
		// Alpha is 0.5 × (sin + 1.5), so it pulses between 0.25 and 1.25 at 30 radians per second.
		if( Stats_SC.CanIncreaseSkills() )
			gui.SpriteTable[ "HiStat" ].SetAlpha( 0.5f * (Mathf.Sin( Time.realtimeSinceStartup * 30 ) + 1.5f) );
	}

	/// <summary>
	/// Starts the OK animation after 0.5 s and calls LoadLevel once the 1.7 s lerp ends. Meanwhile
	/// RotateCar eases the car and camera into the final pose, because closing and playsequence are
	/// both true.
	/// </summary>
	void ClosingSequence ()
	{
		playsequence = true;
		MainMenu_SC.instance.audioM.PlaySound( Achi_Show.instance.ShowSound, 0 );
		MainMenu_SC.instance.audioM.StopSound( 2 );

		Tweener.LerpCall( MainMenu_SC.instance, null, LoadLevel, 1.7f );

		gui.HideWithAnim();

		Tweener.DelayCall( this, PlayOKAnim, 0.5f );
	}

	void PlayOKAnim ( float t )
	{
		Car.MonkeyAnim.CrossFade( "OK", 0.1f );
	}

	/// <summary>
	/// The flag is set before LoadingManager.Show so the next scene sees that the level was started
	/// from this screen.
	/// </summary>
	void LoadLevel ( float t )
	{
		Player.LoadLevelFromPlayer = true;
		LoadingManager.Show( ResourcesList.GetMapNameFromTrack( Player.SaveGame.CurrentLevel ) );
	}

	/// <summary>
	/// Names longer than eight characters are cut to eight plus a dot; for example "Alexander"
	/// becomes "Alexande.". Shorter names come back unchanged.
	/// </summary>
	string GetCorrectName ( string name )
	{
		if( name.Length <= 8 )
			return name;

		return name.Substring( 0, 8 ) + ".";
	}

	/// <summary>
	/// The car type is picked first and moved to an unlocked one, and only then are the model, skin
	/// and wheel ranges read from that final type, so every index fits it.
	/// </summary>
	void GenerateAICustomization ( ref Customization_Set cs )
	{
		cs.Name = ResourcesList.PickFoeName();
		cs.CarType = Random.Range( 0, ResourcesList.instance.CarTypes.Length );
		cs.CarType = Player.NextUnlockedCarType( cs.CarType );
		cs.Model = Random.Range( 0, ResourcesList.instance.CarTypes[ cs.CarType ].Models.Length );
		cs.Model = Player.NextUnlockedModel( cs.CarType, cs.Model );
		cs.Color1 = Random.Range( 0, ResourcesList.instance.Colors.Length );
		cs.Color2 = Random.Range( 0, ResourcesList.instance.Colors.Length );
		cs.Pearl = Random.value > 0.5f;
		cs.Skin = Random.Range( 0, ResourcesList.instance.CarTypes[ cs.CarType ].Skins.Length );
		cs.WheelSet = Random.Range( 0, ResourcesList.instance.CarTypes[ cs.CarType ].WheelSets.Length );
		cs.MonkeyProp = Random.Range( 0, ResourcesList.instance.Props.Length );
	}

	void showBoss ( float t )
	{
		MainMenu_SC.instance.Get_Msg( "showBoss" );
	}
	void PlayChange ()
	{
		MainMenu_SC.instance.audioM.PlaySound( ChangeObject, 0 );
	}
	/// <summary>
	/// The random index is taken from 0 up to Length - 8, exclusive, so the last eight entries of
	/// Car_SC.Taunts are never chosen here.
	/// </summary>
	string ChooseTaunt ()
	{
		return Car_SC.Taunts[ Random.Range( 0, Car_SC.Taunts.Length - 8 ) ];
	}

	/// <summary>
	/// No bubble tracking happens while the GUI show or hide animation runs. While the cursor is
	/// held, the bubble sits above the cursor at its x offset (y is zeroed) and shows the current
	/// slot's value.
	/// </summary>
	void HandleBubble ()
	{
		if( anim[ gui.ShowAnim ].enabled ) {
			gui.SpriteTable[ "Bubble" ].DrivenBy.Tracker.Enable = false;
		}
		if( anim[ gui.HideAnim ].enabled ) {
			gui.SpriteTable[ "Bubble" ].DrivenBy.Tracker.Enable = false;
		}

		v3.x = gui.SpriteTable[ "cursor" ].DrivenBy.Offset.x;
		v3.y = gui.SpriteTable[ "cursor" ].DrivenBy.Offset.y;
		v3.y = 0f;

		// Touching the cursor while manual rotation is active resets the idle timer, so the car
		// doesn't go back to auto-spin mid-edit.
		if( DrakkarInput.IsInside( gui.SpriteTable[ "cursor" ] ) ) {
			if( !rotating )
				rotatingTimer = 0f;

			gui.SpriteTable[ "Bubble" ].DrivenBy.Tracker.Enable = true;
			gui.SpriteTable[ "Bubble" ].DrivenBy.Driver.localPosition = v3 + gui.SpriteTable[ "cursor" ].DrivenBy.Driver.localPosition;

			switch( selectionType ) {
				case SELECTIONTYPE.COLOR1:
					col = ResourcesList.instance.Colors[ Car.Customization.Color1 ];
					// A palette alpha above 0.1 turns the shine on. The bubble color itself is
					// darkened to 40% with alpha 1.
					gui.SpriteTable[ "BubbleShine" ].SetAlpha( (col.a > 0.1f) ? 1 : 0 );
					col *= 0.4f;
					col.a = 1f;
					gui.SpriteTable[ "BubbleColor" ].DrivenBy.Tracker.Enable = true;
					gui.SpriteTable[ "BubbleColor" ].SetColor( col );
					break;
				case SELECTIONTYPE.COLOR2:
					col = ResourcesList.instance.Colors[ Car.Customization.Color2 ];
					gui.SpriteTable[ "BubbleShine" ].SetAlpha( (col.a > 0.1f) ? 1 : 0 );
					col *= 0.4f;
					col.a = 1f;
					gui.SpriteTable[ "BubbleColor" ].DrivenBy.Tracker.Enable = true;
					gui.SpriteTable[ "BubbleColor" ].SetColor( col );
					break;
				case SELECTIONTYPE.TYPE:
					gui.SpriteTable[ "BubbleNumber" ].DrivenBy.Tracker.Enable = true;
					// The count is shown 1-based: currentSel 2 with five car types reads "3/5".
					gui.SpriteTable[ "BubbleNumber" ].SetText( (currentSel + 1).ToString() + "/" + ResourcesList.instance.CarTypes.Length.ToString() );
					break;
				case SELECTIONTYPE.MODEL:
					gui.SpriteTable[ "BubbleNumber" ].DrivenBy.Tracker.Enable = true;
					gui.SpriteTable[ "BubbleNumber" ].SetText( (currentSel + 1).ToString() + "/" + ResourcesList.instance.CarTypes[ Car.Customization.CarType ].Models.Length.ToString() );
					break;
				case SELECTIONTYPE.WHEELS:
					gui.SpriteTable[ "BubbleNumber" ].DrivenBy.Tracker.Enable = true;
					gui.SpriteTable[ "BubbleNumber" ].SetText( (currentSel + 1).ToString() + "/" + ResourcesList.instance.CarTypes[ Car.Customization.CarType ].WheelSets.Length.ToString() );
					break;
				case SELECTIONTYPE.PROP:
					gui.SpriteTable[ "BubbleNumber" ].DrivenBy.Tracker.Enable = true;
					gui.SpriteTable[ "BubbleNumber" ].SetText( (currentSel + 1).ToString() + "/" + ResourcesList.instance.Props.Length.ToString() );
					break;
				case SELECTIONTYPE.SKIN:
					gui.SpriteTable[ "BubbleNumber" ].DrivenBy.Tracker.Enable = true;
					gui.SpriteTable[ "BubbleNumber" ].SetText( (currentSel + 1).ToString() + "/" + ResourcesList.instance.CarTypes[ Car.Customization.CarType ].Skins.Length.ToString() );
					break;
			}

		} else {
			gui.SpriteTable[ "Bubble" ].DrivenBy.Tracker.Enable = false;
			gui.SpriteTable[ "BubbleColor" ].DrivenBy.Tracker.Enable = false;
			gui.SpriteTable[ "BubbleNumber" ].DrivenBy.Tracker.Enable = false;
		}
	}
	void UpdateCarName ()
	{
		gui.SpriteTable[ "CarName" ].SetText( ResourcesList.instance.CarTypes[ Car.Customization.CarType ].Name );
	}
	/// <summary>
	/// Applies the current slot's value from the slider or the prev/next buttons to
	/// Car.Customization each frame, and rebuilds only the car parts that depend on the changed
	/// value.
	/// </summary>
	void ScrollingBar ()
	{
		gui.SpriteTable[ "LB" ].SetEnable( DrakkarJoypad.JoyPad );
		gui.SpriteTable[ "RB" ].SetEnable( DrakkarJoypad.JoyPad );

		// Highlights the cursor while it's held. On the first frame after a drag ends there is a
		// 40% chance of a taunt.
		if( DrakkarInput.IsInside( gui.SpriteTable[ "cursor" ], 2 ) ) {
			gui.SpriteTable[ "cursor" ].States[ 0 ].color = buttonOn;
			gui.SpriteTable[ "cursor" ].States[ 1 ].color = buttonOn;
			scrolling = true;
		} else {
			if( scrolling && Random.value > 0.6f ) {
				Car.MonkeyAnim.CrossFade( ChooseTaunt(), 0.1f );
			}
			gui.SpriteTable[ "cursor" ].States[ 0 ].color = Color.gray;
			gui.SpriteTable[ "cursor" ].States[ 1 ].color = Color.gray;
			scrolling = false;
		}

		// The prev/next buttons only step currentSel. SliderRange below receives the bounds
		// 0..count-1 for the active list.
		if( DrakkarInput.Button( gui.SpriteTable[ "BarraSX" ], 1, 0 ) || DrakkarInput.GUI_Driver_PrevPage() ) {
			MainMenu_SC.instance.PlayClick();
			currentSel--;
		}
		if( DrakkarInput.Button( gui.SpriteTable[ "BarraDX" ], 1, 0 ) || DrakkarInput.GUI_Driver_NextPage() ) {
			currentSel++;
			MainMenu_SC.instance.PlayClick();
		}

		switch( selectionType ) {
			case SELECTIONTYPE.TYPE:
				// A type change rebuilds the whole car and the name, since model, wheels and skin
				// all depend on the type.
				currentSel = DrakkarInput.SliderRange( gui.SpriteTable[ "cursor" ], currentSel, 0, ResourcesList.instance.CarTypes.Length - 1 );
				if( currentSel != Car.Customization.CarType ) {
					PlayChange();

					Car.Customization.CarType = currentSel;
					// When the type changes, the model, wheel set and skin are clamped into the
					// new type's ranges. A locked model falls back to 0.
					Car.Customization.Model = Mathf.Clamp( Car.Customization.Model, 0, ResourcesList.instance.CarTypes[ Car.Customization.CarType ].Models.Length - 1 );
					if( Player.IsCarLocked( currentSel, Car.Customization.Model ) )
						Car.Customization.Model = 0;
					Car.Customization.WheelSet = Mathf.Clamp( Car.Customization.WheelSet, 0, ResourcesList.instance.CarTypes[ Car.Customization.CarType ].WheelSets.Length - 1 );
					Car.Customization.Skin = Mathf.Clamp( Car.Customization.Skin, 0, ResourcesList.instance.CarTypes[ Car.Customization.CarType ].Skins.Length - 1 );
					UpdateCarName();
					Car.CustomizeAll();
				}
				break;
			case SELECTIONTYPE.MODEL:
				currentSel = DrakkarInput.SliderRange( gui.SpriteTable[ "cursor" ], currentSel, 0, ResourcesList.instance.CarTypes[ Car.Customization.CarType ].Models.Length - 1 );
				if( currentSel != Car.Customization.Model ) {
					PlayChange();

					// Model and wheel changes rebuild the model first and then reapply the skin
					// over it. Wheels are reapplied last.
					currentSel = Mathf.Clamp( currentSel, 0, ResourcesList.instance.CarTypes[ Car.Customization.CarType ].Models.Length - 1 );
					Car.Customization.Model = currentSel;
					Car.CustomizeModel();
					Car.CustomizeSkin();
				}
				break;
			case SELECTIONTYPE.WHEELS:
				currentSel = DrakkarInput.SliderRange( gui.SpriteTable[ "cursor" ], currentSel, 0, ResourcesList.instance.CarTypes[ Car.Customization.CarType ].WheelSets.Length - 1 );
				if( currentSel != Car.Customization.WheelSet ) {
					PlayChange();

					currentSel = Mathf.Clamp( currentSel, 0, ResourcesList.instance.CarTypes[ Car.Customization.CarType ].WheelSets.Length - 1 );
					Car.Customization.WheelSet = currentSel;
					Car.CustomizeModel();
					Car.CustomizeSkin();
					Car.CustomizeWheels();
				}
				break;
			case SELECTIONTYPE.COLOR1:
				// Color cases write the value and refresh the swatch every frame, but play the
				// change sound only when the index moved. Since the palette alpha doubles as the
				// shine flag, the swatch alpha is forced to 1.
				currentSel = DrakkarInput.SliderRange( gui.SpriteTable[ "cursor" ], currentSel, 0, ResourcesList.instance.Colors.Length - 1 );
				col = ResourcesList.instance.Colors[ currentSel ];
				gui.SpriteTable[ "ColorShine1" ].SetEnable( (col.a > 0.1) );
				col *= 0.5f;
				col.a = 1f;
				gui.SpriteTable[ "Color1" ].SetColor( col * 0.8f );
				col *= 0.8f;
				col.a = 1f;
				gui.SpriteTable[ "Color1" ].States[ 0 ].color = col;
				if( currentSel != Car.Customization.Color1 )
					PlayChange();
				Car.Customization.Color1 = currentSel;
				Car.SetColors();
				break;
			case SELECTIONTYPE.COLOR2:
				currentSel = DrakkarInput.SliderRange( gui.SpriteTable[ "cursor" ], currentSel, 0, ResourcesList.instance.Colors.Length - 1 );
				col = ResourcesList.instance.Colors[ currentSel ];
				gui.SpriteTable[ "ColorShine2" ].SetEnable( (col.a > 0.1) );
				col *= 0.5f;
				col.a = 1f;
				gui.SpriteTable[ "Color2" ].SetColor( col * 0.8f );
				col *= 0.8f;
				col.a = 1f;
				gui.SpriteTable[ "Color2" ].States[ 0 ].color = col;
				if( currentSel != Car.Customization.Color2 )
					PlayChange();
				Car.Customization.Color2 = currentSel;
				Car.SetColors();
				break;
			case SELECTIONTYPE.PROP:
				currentSel = DrakkarInput.SliderRange( gui.SpriteTable[ "cursor" ], currentSel, 0, ResourcesList.instance.Props.Length - 1 );

				// A prop change rebuilds the prop and reapplies colors, since the new prop also
				// gets the car colors.
				if( currentSel != Car.Customization.MonkeyProp ) {
					PlayChange();

					Car.Customization.MonkeyProp = currentSel;
					Car.CustomizeProp();
					Car.SetColors();
				}
				break;
			case SELECTIONTYPE.SKIN:
				currentSel = DrakkarInput.SliderRange( gui.SpriteTable[ "cursor" ], currentSel, 0, ResourcesList.instance.CarTypes[ Car.Customization.CarType ].Skins.Length - 1 );
				if( currentSel != Car.Customization.Skin ) {
					PlayChange();

					Car.Customization.Skin = currentSel;
					Car.CustomizeSkin();
				}
				break;
		}
	}
	void HideSelector ()
	{
		gui.SpriteTable[ "Selector" ].SetEnable( false );
	}
	/// <summary>
	/// Records s as selButton. Update positions the Selector there on each later frame.
	/// </summary>
	void SetSelector ( DrakkarSprite s )
	{
		gui.SpriteTable[ "Selector" ].SetPosition( s );
		gui.SpriteTable[ "Selector" ].SetEnable( true );
		selButton = s;
	}
	void SelectCars ()
	{
		if( DrakkarInput.Button( gui.SpriteTable[ "Type" ], 1, 0 ) ) {
			selectionType = SELECTIONTYPE.TYPE;
			currentSel = Car.Customization.CarType;
			SetSelector( gui.SpriteTable[ "Type" ] );
		}
		if( DrakkarInput.Button( gui.SpriteTable[ "Model" ], 1, 0 ) ) {
			selectionType = SELECTIONTYPE.MODEL;
			currentSel = Car.Customization.Model;
			SetSelector( gui.SpriteTable[ "Model" ] );
		}
		if( DrakkarInput.Button( gui.SpriteTable[ "Wheels" ], 1, 0 ) ) {
			selectionType = SELECTIONTYPE.WHEELS;
			currentSel = Car.Customization.WheelSet;
			SetSelector( gui.SpriteTable[ "Wheels" ] );
		}
	}
	void SelectColors ()
	{
		bool result;

		// A swatch's pressed state (States[1]) is darkened to 40% when its radio button is
		// selected and brightened to 150% otherwise.
		col = ResourcesList.instance.Colors[ Car.Customization.Color1 ] * ((selectedButton == 0) ? 0.4f : 1.5f);
		col.a = 1f;
		gui.SpriteTable[ "Color1" ].States[ 1 ].color = col;
		if( DrakkarInput.Button( gui.SpriteTable[ "Color1" ], 1, 0 ) ) {
			selectionType = SELECTIONTYPE.COLOR1;
			currentSel = Car.Customization.Color1;
			SetSelector( gui.SpriteTable[ "Color1" ] );
		}
		col = ResourcesList.instance.Colors[ Car.Customization.Color2 ] * ((selectedButton == 1) ? 0.4f : 1.5f);
		col.a = 1f;
		gui.SpriteTable[ "Color2" ].States[ 1 ].color = col;
		if( DrakkarInput.Button( gui.SpriteTable[ "Color2" ], 0, 0 ) ) {
			selectionType = SELECTIONTYPE.COLOR2;
			currentSel = Car.Customization.Color2;
			SetSelector( gui.SpriteTable[ "Color2" ] );
		}

		// ToggleButton returns the new state. A mismatch with the stored Pearl flag means it was
		// just toggled, and the colors are then reapplied.
		if( (result = DrakkarInput.ToggleButton( gui.SpriteTable[ "Pearl" ], Car.Customization.Pearl, 1, 0 )) != Car.Customization.Pearl ) {
			MainMenu_SC.instance.PlayClick();
			Car.Customization.Pearl = result;
			Car.SetColors();
		}
	}
	void SelectSkins ()
	{
		if( DrakkarInput.Button( gui.SpriteTable[ "Skin" ], 1, 0 ) ) {
			selectionType = SELECTIONTYPE.SKIN;
			currentSel = Car.Customization.Skin;
			SetSelector( gui.SpriteTable[ "Skin" ] );
		}
	}
	void SelectProps ()
	{
		if( DrakkarInput.Button( gui.SpriteTable[ "Prop" ], 1, 0 ) ) {
			selectionType = SELECTIONTYPE.PROP;
			currentSel = Car.Customization.MonkeyProp;
			SetSelector( gui.SpriteTable[ "Prop" ] );
		}
	}

	/// <summary>
	/// Spins the car. During the closing sequence it eases toward 246° yaw and finalCam. Otherwise
	/// the car turns with drag or the right stick and auto-spins at 10°/s after 5 s without input.
	/// Nothing moves while the cursor is being dragged.
	/// </summary>
	void RotateCar ()
	{
		if( scrolling )
			return;

		float velocity = 0f;

		if( closing && playsequence ) {
			v3 = CarExpo.localRotation.eulerAngles;
			v3.y = Mathf.LerpAngle( v3.y, 246f, Time.deltaTime * 3f );
			CarExpo.localRotation = Quaternion.Euler( v3 );
			CameraT.localPosition = Vector3.Lerp( CameraT.localPosition, finalCam, Time.deltaTime * 3f );
			return;
		}

		rotatingTimer += Time.deltaTime;

		// Drag pixels become degrees: a 96 px drag in a 960 px-wide viewport with aspect 1.5 gives
		// 0.1 × 360 × 1.5 = 54. The press frame is zeroed so the car doesn't jump.
		if( DrakkarInput.IsInside( gui.SpriteTable[ "CarView" ] ) && DrakkarInput.GetTouch() ) {
			if( DrakkarInput.IsDragging( 0 ) ) {
				v2 = DrakkarInput.drag;
				v2.x /= Screen.width * CarCamera.rect.width;
				v2.x *= 360f * CarCamera.aspect;
			} else
				v2.x = 0f;

			if( DrakkarInput.GetTouchDown() )
				v2.x = 0f;

			rotating = false;
			rotatingTimer = 0f;
		}

		// Stick x above 0.5 switches to manual rotation, with v2 filled by GetRS.
		if( DrakkarJoypad.JoyPad && DrakkarJoypad.Pro_Controller ) {
			DrakkarJoypad.GetRS( ref v2 );
			if( Mathf.Abs( v2.x ) > 0.5f ) {
				rotating = false;
				rotatingTimer = 0f;
				v2.x *= 1;
			}
		}

		if( rotatingTimer > 5f ) {
			rotating = true;
		}

		if( rotating ) {
			CarExpo.Rotate( 0f, 10f * Time.deltaTime, 0f );
		} else {
			// velocity is reset to 0 every frame, so SmoothDamp keeps no velocity between frames and
			// only eases v2 toward 0 within this frame.
			v2.x = Mathf.SmoothDamp( v2.x, 0f, ref velocity, 0.1f );
			CarExpo.Rotate( 0f, v2.x, 0f );
		}
	}

	/// <summary>
	/// Same type-then-dependent ordering as GenerateAICustomization, applied to the preview car.
	/// The selection then goes back to Color1 and the car is rebuilt. Color1's swatch and shine are
	/// refreshed by ScrollingBar on the next frame once the roll has ended.
	/// </summary>
	void MakeRandomChoice ()
	{
		Car.Customization.CarType = Random.Range( 0, ResourcesList.instance.CarTypes.Length );
		Car.Customization.CarType = Player.NextUnlockedCarType( Car.Customization.CarType );
		Car.Customization.Model = Random.Range( 0, ResourcesList.instance.CarTypes[ Car.Customization.CarType ].Models.Length );
		Car.Customization.Model = Player.NextUnlockedModel( Car.Customization.CarType, Car.Customization.Model );
		Car.Customization.WheelSet = Random.Range( 0, ResourcesList.instance.CarTypes[ Car.Customization.CarType ].WheelSets.Length );
		Car.Customization.Skin = Random.Range( 0, ResourcesList.instance.CarTypes[ Car.Customization.CarType ].Skins.Length );
		Car.Customization.Color1 = Random.Range( 0, ResourcesList.instance.Colors.Length );
		Car.Customization.Color2 = Random.Range( 0, ResourcesList.instance.Colors.Length );
		Car.Customization.Pearl = (Random.value >= 0.5f);
		Car.Customization.MonkeyProp = Random.Range( 0, ResourcesList.instance.Props.Length );
		UpdateCarName();

		selectionType = SELECTIONTYPE.COLOR1;
		selectedButton = 0;
		currentSel = Car.Customization.Color1;
		SetSelector( gui.SpriteTable[ "Color1" ] );

		col = ResourcesList.instance.Colors[ Car.Customization.Color2 ] * 0.5f;
		col.a = 1f;
		gui.SpriteTable[ "Color2" ].SetColor( col );

		Car.CustomizeAll();
		gui.SpriteTable["ColorShine2"].SetEnable( (ResourcesList.instance.Colors[ Car.Customization.Color2 ].a > 0.1) );
	}
}
