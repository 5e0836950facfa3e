/*
 * Builds and runs a scrolling achievements panel. Awake caches sprites and transforms, then calls
 * Create. Create maps each text-table row to an enum index, spawns one item per row under a
 * scroller and sums the item heights. Show refreshes each item's unlocked state from the bit array
 * and writes the count. Update drags the scroller within clamped bounds and handles the back and
 * leaderboard buttons. State lives in static fields, so Create relies on instance being set by
 * Awake first.
 */
using System.Collections.Generic;
using UnityEngine;
using Drakkar;


public class AchieView : MonoBehaviour{
	public GameObject Item;
	public SoundFX BackSound;
	
	public static AchieView instance;
	public static AchiItem[] items;
	/// <summary>
	/// Maps a table row to its position in the achievement bits, found by matching the row's
	/// &lt;id&gt; text to an enum name.
	/// </summary>
	public static int[] AchiLookup;

	internal AudioManager Audio;
	internal DrakkarGUI gui;
	internal DrakkarSprite viewport,back,count,Leaderboard,s_iOSButton,s_AndroidButton;
	internal Transform scroller,top,bottom;
	internal Camera scrollcam;
	internal float initialY;
	internal float Ysize;
	internal BitArray Achi_bits;
	/// <summary>
	/// Loop counter shared by every static method here.
	/// </summary>
	static int i;
	Vector2 v2;

	public static Dictionary<string,int> Name_Index = new Dictionary<string,int>();

	public static bool Online = false;
	public static bool Open = false;

	State_Controller state_c;
	
	void Awake(){
		
		instance = this;
		Audio = new AudioManager(gameObject,1);
		gui	= GetComponent<DrakkarGUI>();
		viewport	= gui.GetSprite("viewport");
		back		= gui.GetSprite("Exit");
		count		= gui.GetSprite("Count");
		Leaderboard = gui.GetSprite("Leaderboard");
		
		s_iOSButton 	= gui.GetSprite("iOS_LB");
		s_AndroidButton = gui.GetSprite("GPS_LB");
		
		scrollcam	= transform.Find("scroll_camera").camera;
		scroller 	= transform.Find("scroll_camera/scroller");
		top			= transform.Find("scroll_camera/top");
		bottom		= transform.Find("scroll_camera/bottom");

		initialY = scroller.localPosition.y;
		
		Create(Achievements.achievements,"Achievements");
	}
	
	public static void Create(BitArray bits,string table){
		
		instance.Achi_bits = bits;
		Dictionary<string,string>[] txt 	= DrakkarText.Tables[table];
		Dictionary<string,string>[] prizes	= DrakkarText.Tables["Prizes"];
		
		Dictionary<string,int> enumentry = new Dictionary<string,int>();
		
		int len = txt.Length;
		items = new AchiItem[len];
		instance.Ysize = 0;
		
		instance.camera.depth =80;
		instance.scrollcam.depth=81;	
		 
		AchiLookup = new int[len];
		for (i = 0; i < len; i++) {
			// Casting an index with no named enum value gives its digits, so such rows only match
			// an id written as that number.
			enumentry.Add(((ACHIEVEMENTS)i).ToString().Trim(),i);
		}

		Name_Index.Clear();
		for (i = 0; i < len; i++) {
			// An id that matches no enum name throws KeyNotFoundException, and a repeated id makes
			// the Add below throw.
			AchiLookup[i] = enumentry[txt[i]["<id>"].Trim()];
			Name_Index.Add(txt[i]["<id>"].Trim(),i);
		}

		for (i = 0; i < len; i++) {
			items[i] = (Instantiate(instance.Item) as GameObject).GetComponent<AchiItem>();
			items[i].Setup(bits[AchiLookup[i]],txt[i]["<title>"],txt[i]["<desc>"],prizes[i]["<prize>"]);
			items[i]._transform.parent = instance.scroller;
			// Items stack downward by row index times item height, so row 2 of 1.5-high items sits
			// at y = -3.
			items[i]._transform.localPosition = Vector3.down * (i * items[i].renderer.bounds.size.y);
			instance.Ysize += items[i].renderer.bounds.size.y;
		}
		System.GC.Collect();
		Online = true;
		Open = false;
	}
	
	public static void Show(State_Controller sc) {
		
		instance.state_c = sc;
		instance.gui.Show();
		//...count
		int counter = 0;
		// Loops to ACHIEVEMENT_NUM rather than items.Length, so the table needs at least that many
		// rows.
		for (i = 0; i < (int)ACHIEVEMENTS.ACHIEVEMENT_NUM; i++) {
			if (instance.Achi_bits[AchiLookup[i]]) counter++;
			items[i].update(instance.Achi_bits[AchiLookup[i]]);
		}	
		instance.count.SetText(counter+"/"+(int)ACHIEVEMENTS.ACHIEVEMENT_NUM);
		Open = true;
		instance.closing = false;

		instance.s_iOSButton.SetEnable(false);
		instance.s_AndroidButton.SetEnable(true);

		
	}
	void OnDisable() {
		Open = false;
	}
	
	
	public static void Destroy() {
		
		// Online is set only by Create, so Destroy does nothing before the panel is built.
		if (!Online) return;
		
		if (items != null) {
			for (i = 0; i < items.Length; i++)
				Destroy(items[i].gameObject);
			
			items = null;
		}
	}
	
	bool closing;
	void Update() {
		DrakkarInput.DriveGUI(gui);
		
		v2 = Vector2.zero;
		
		if (DrakkarInput.IsInside(viewport) || DrakkarInput.Get_Up_Down(1f)) {
			if (DrakkarInput.IsDragging(0) || DrakkarInput.Get_Up_Down(400f * DrakkarTime.GUIdeltaTime)) {
				v2 = DrakkarInput.drag;
				// Drag is divided by the scroll camera's pixel height, then scaled by 7 over the
				// GUI camera's aspect.
				v2.y /= (Screen.height * scrollcam.rect.height);
				
				v2.y *= 7f / gui.cam.aspect;
				
				// Scroller y stays between initialY and initialY plus the total item height minus
				// the visible span between the top and bottom markers.
				scroller.localPosition = new Vector3(0,Mathf.Clamp(scroller.localPosition.y+v2.y,initialY,initialY+Ysize-(top.localPosition.y-bottom.localPosition.y)),0.1f);
			}

		}
		if (DrakkarInput.Button(back) || DrakkarInput.GetBack() || DrakkarJoypad.GetBack()) {
			// Stops repeat close messages and sounds while the hide animation runs; Show clears
			// the flag.
			if (closing) return;
			if (state_c) state_c.Get_Msg("CloseAchievements",state_c);
			gui.HideWithAnim();
			Audio.PlaySound(BackSound);
			closing = true;
		}

		if (DrakkarInput.Button(Leaderboard)) {
			Audio.PlaySound(BackSound);
			Player.ShowLeaderboard();


		}


		instance.s_iOSButton.SetState(Leaderboard.CurrentState);
		instance.s_AndroidButton.SetState(Leaderboard.CurrentState);

	}
}
