using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Drakkar;

[Serializable]
public class Achi_Show : MonoBehaviour
{
	public string bundle = string.Empty;

	public AnimationCurve ShowCurve;
	public AnimationCurve HideCurve;
	public SoundFX ShowSound;

	internal AudioManager Audio;

	public static Achi_Show instance = null;
	internal DrakkarGUI gui = null;
	internal DrakkarSprite icona = null;
	internal DrakkarSprite prize = null;

	public static Queue Coda = new Queue (10);
	internal bool busy = false;

	internal int current_achi;
	internal Dictionary<string,int> conv = new Dictionary<string, int> ();
	internal Dictionary<string,int> Name_Index = new Dictionary<string, int> ();
	internal int[] AchiLookup;

	private int length;
	private Dictionary<string,string>[] dic;

	private void Awake ()
	{
		instance = this;
		gui = GetComponent<DrakkarGUI> ();
		icona = gui.GetSprite ("icona");
		prize = gui.GetSprite ("prize");
		Audio = new AudioManager (gameObject, 1);
	}

	public static bool Set (ACHIEVEMENTS achi)
	{
		if (!Achievements.achievements [(int)achi]) {
			Achievements.achievements [(int)achi] = true;

			DDebug.Log ("------> Report Achievement: " + achi.ToString ().Trim ());
			PlayGameServices.unlockAchievement (Achievements.GiD [(int)achi], false);

#if !UNITY_EDITOR_APPLE && !UNITY_IPHONE
			if (instance.gui == null) {
				instance.gui = instance.GetComponent<DrakkarGUI> ();
			}


			if (instance.gui != null) {
				instance.gui.Show ();
			}

			if (instance.Name_Index.Count == 0) {
				instance.dic = DrakkarText.Tables ["Achievements"];
				instance.length = (int)ACHIEVEMENTS.ACHIEVEMENT_NUM;
				instance.AchiLookup = new int[instance.length];
				instance.conv = new Dictionary<string, int> ();
				for (int i = 0; i < instance.length; i++) {
					instance.conv.Add ((ACHIEVEMENTS)i + "", i);
				}
				instance.Name_Index.Clear ();
				for (int i = 0; i < instance.length; i++) {
					instance.AchiLookup [i] = instance.conv [instance.dic [i] ["<id>"].Trim ()];
					instance.Name_Index.Add (instance.dic [i] ["<id>"].Trim (), i);
				}
			}

			Coda.Enqueue (instance.Name_Index [achi.ToString ().Trim ()]);
			Player.SaveGame.Skills.Bananas += Convert.ToInt32 (DrakkarText.Tables ["Prizes"] [instance.Name_Index [achi.ToString ().Trim ()]] ["<prize>"]);
#endif
			return true;
		}

		return false;
	}

	private void Update ()
	{
		int prz = 0;
		if (busy) {
			return;
		}

		if (Coda.Count > 0) {
			busy = true;

			// play sound
			Audio.AddSound (ShowSound, 0);
			current_achi = (int)Coda.Dequeue ();
			icona.SetText (DrakkarText.Tables ["Achievements"] [current_achi] ["<title>"]);
			prz = Convert.ToInt32 (DrakkarText.Tables ["Prizes"] [current_achi] ["<prize>"]);
			prize.DrivenBy.Tracker.Enable = prz > 0;
			prize.SetText ("+" + DrakkarText.Tables ["Prizes"] [current_achi] ["<prize>"]);

			Tweener.LerpCallGUI (this, Showing, Waiting, 1.0f, ShowCurve);
		}
	}

	#region Private Method

	private void Showing (float t)
	{
		gui.CustomTransforms [0].localPosition = Vector3.Lerp (
			gui.CustomTransforms [1].localPosition,
			                                                      gui.CustomTransforms [2].localPosition, t);
	}

	private void Waiting (float t)
	{
		Tweener.LerpCallGUI (this, null, Returning, 2.5f, null);
	}

	private void Returning (float t)
	{
		Tweener.LerpCallGUI (this, Hiding, Reset, 1.0f, HideCurve);
	}


	private void Hiding (float t)
	{
		gui.CustomTransforms [0].localPosition = Vector3.Lerp (
			gui.CustomTransforms [2].localPosition,
			                                                   gui.CustomTransforms [1].localPosition, t);
	}

	private void Reset (float t)
	{
		busy = false;
		if (Coda.Count <= 0) {
			gui.Hide ();
		}
	}
	#endregion
}
