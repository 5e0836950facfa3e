using System.Collections.Generic;
using UnityEngine;

namespace Drakkar
{
	/// <summary>
	/// A screen of sprites, registered by its GameObject's name in D_DrakkarGUI.Table. Showing it
	/// activates its GameObject, hiding it deactivates it; input goes only to a focused GUI.
	/// </summary>
	public class DrakkarGUI : MonoBehaviour
	{
		public List<DrakkarSprite> Sprites = new List<DrakkarSprite>();
		public bool Main;
		public bool StartVisible = true;
		public Transform[] CustomTransforms;
		public Camera cam;
		public string ShowAnim = string.Empty;
		public string HideAnim = string.Empty;
		public int currentSelected;

		public Dictionary<string, DrakkarSprite> SpriteTable = new Dictionary<string, DrakkarSprite>();
		internal bool visible;
		private bool focus = true;
		private int shows;

		public bool Focus
		{
			get { return focus; }
			set
			{
				focus = value;
				if (value)
					D_DrakkarGUI.currentGUI = this;
			}
		}

		void Awake()
		{
			SpriteTable.Clear();
			foreach (DrakkarSprite s in Sprites)
			{
				s.gui = this;
				SpriteTable[s.Name] = s;
			}
			D_DrakkarGUI.Table[name] = this;
			if (Main)
				D_DrakkarGUI.MainGUI = this;
			if (!cam)
				cam = camera;
			visible = true;
		}

		void Start()
		{
			if (!StartVisible && shows == 0)
				Hide();
		}

		public DrakkarSprite GetSprite(string n)
		{
			DrakkarSprite s;
			return SpriteTable.TryGetValue(n, out s) ? s : null;
		}

		/// <summary>
		/// The count sprites that follow the one named first in the GUI's own order.
		/// </summary>
		public DrakkarSprite[] GetSpriteArray(string first, int count)
		{
			int start = Sprites.FindIndex(delegate(DrakkarSprite s) { return s.Name == first; });
			return Sprites.GetRange(start, count).ToArray();
		}

		public void Show()
		{
			shows++;
			visible = true;
			gameObject.SetActive(true);
			if (ShowAnim != string.Empty && animation && animation[ShowAnim] != null)
				animation.Play(ShowAnim);
		}

		public void Hide()
		{
			visible = false;
			gameObject.SetActive(false);
		}

		public void HideWithAnim()
		{
			if (HideAnim != string.Empty && animation && animation[HideAnim] != null)
			{
				animation.Play(HideAnim);
				Tweener.DelayCall(this, delegate(float t) { Hide(); }, animation[HideAnim].length);
			}
			else
				Hide();
		}

		/// <summary>
		/// A fade that a later Show overtakes leaves the GUI shown.
		/// </summary>
		public void FadeOut(float t, bool disable)
		{
			int at = shows;
			Tweener.LerpCallGUI(this, null, delegate(float f) {
				if (disable && at == shows)
					Hide();
			}, t, null);
		}
	}
}
