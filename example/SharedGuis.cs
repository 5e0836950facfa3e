// The GUIs the race and menu scenes share, all hidden at first: options (cells 60-66), the confirm
// dialog (67-80), the achievements list (81-86) and the achievement popup (87-88).
using UnityEngine;
using Drakkar;

namespace Example
{
	public static partial class Scenes
	{
		/// <summary>
		/// Built after the GUIs' owners (their machines then read the owner's refocus a frame later)
		/// and options before the confirm dialog, for the same reason.
		/// </summary>
		internal static void SharedGuis(Transform parent)
		{
			GameObject o = Blank.Make("Options", parent);
			Blank.Gui(o, 60, "Back", "Tilt", "Music", "Sfx", "ResetGame", "ResetTutorials", "Quality").StartVisible = false;
			o.AddComponent<Options_SC>().Button = Blank.Sound("Click");
			o.AddComponent<Options_SM>();

			// Eleven frame pieces (shown by the art, not buttons) put Yes at 13, where ShowAlert selects.
			string[] names = new string[14];
			names[0] = "Dialog";
			names[1] = "No";
			for (int i = 2; i < 13; i++)
				names[i] = "Frame" + (i - 1);
			names[13] = "Yes";
			GameObject c = Blank.Make("Confirm", parent, typeof(Camera));
			DrakkarGUI g = Blank.Gui(c, 67, names);
			g.StartVisible = false;
			for (int i = 0; i < 13; i++)
				g.Sprites[i].Selectable = i == 1;
			for (int i = 2; i < 13; i++)
				g.Sprites[i].enable = false;
			Confirm_SC cs = c.AddComponent<Confirm_SC>();
			cs.Button = Blank.Sound("Click");
			cs.Back = Blank.Sound("Back");
			c.AddComponent<Confirm_SM>();

			GameObject v = Blank.Make("AchieView", parent, typeof(Camera));
			Blank.Gui(v, 81, "viewport", "Exit", "Count", "Leaderboard", "iOS_LB", "GPS_LB").StartVisible = false;
			Transform cam = Blank.Make("scroll_camera", v.transform, typeof(Camera)).transform;
			Blank.Make("scroller", cam);
			Blank.Make("top", cam).transform.localPosition = new Vector3(0, 3, 0);
			Blank.Make("bottom", cam).transform.localPosition = new Vector3(0, -3, 0);
			AchieView av = v.AddComponent<AchieView>();
			av.Item = GuiAssets.AchiItem;
			av.BackSound = Blank.Sound("Back");

			GameObject a = Blank.Make("AchiShow", parent);
			g = Blank.Gui(a, 87, "icona", "prize");
			g.StartVisible = false;
			g.CustomTransforms = new Transform[] { Blank.Make("Panel", a.transform).transform, Blank.Make("Out", a.transform).transform, Blank.Make("In", a.transform).transform };
			g.CustomTransforms[1].localPosition = new Vector3(0, 2, 0);
			Achi_Show s = a.AddComponent<Achi_Show>();
			s.ShowCurve = s.HideCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
			s.ShowSound = Blank.Sound("Achievement");
		}
	}
}
