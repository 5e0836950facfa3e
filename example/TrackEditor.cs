// The editor's part of track building: a random track from the piece settings, saved as a
// descriptor (RoadBuilder in edit mode, then SaveTrack). `editor NAME [TYPE LENGTH DIFFICULTY]`:
// the optional look (skybox, fog, light), builder length, and the Type and DifficultyBonus the
// designer sets on the saved asset.
using System;
using System.Globalization;
using UnityEngine;

namespace Example
{
	public static class TrackEditor
	{
		public static string Run(string arg)
		{
			string[] a = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			TRACK_TYPE type = TRACK_TYPE.COUNTRY_CLEAR;
			float length = 0, difficulty = 0;
			if (a.Length == 0 || a.Length > 1 && !Enum.TryParse(a[1], out type) || a.Length > 2 && !float.TryParse(a[2], NumberStyles.Float, CultureInfo.InvariantCulture, out length)
				|| a.Length > 3 && !float.TryParse(a[3], NumberStyles.Float, CultureInfo.InvariantCulture, out difficulty))
				return "usage: editor NAME [TYPE LENGTH DIFFICULTY]\n";
			bool playing = Application.isPlaying, editor = Application.isEditor;
			// Built inside a scene build and destroyed before it ends, so no script of it gets a
			// message, as in the editor.
			Engine.Build(delegate
			{
				GameObject road = TrackAssets.Road(null);
				RoadBuilder b = road.GetComponent<RoadBuilder>();
				b.SaveAsDescriptor = a[0];
				Look(road, type);
				if (a.Length > 2) b.RoadLength = length;
				Application.isPlaying = false;
				Application.isEditor = true;
				try
				{
					b.Build();
					b.BuildProps();
					b.BuildObstacles();
					b.BuildBonuses();
					b.SaveTrack();
				}
				finally
				{
					Application.isPlaying = playing;
					Application.isEditor = editor;
					UnityEngine.Object.DestroyImmediate(road);
				}
			});
			TrackDescriptor d = Resources.Load<TrackDescriptor>("Tracks/" + a[0]);
			if (a.Length > 1)
			{
				d.Type = type;
				d.DifficultyBonus = difficulty;
				UnityEditor.AssetDatabase.CreateAsset(d, "Assets/Resources/Tracks/" + a[0] + ".asset");
			}
			return string.Format(CultureInfo.InvariantCulture, "saved {0} length {1:0}\n", d.name, d.RoadLength);
		}

		static void Look(GameObject road, TRACK_TYPE type)
		{
			string n = type.ToString();
			bool night = n.Contains("NIGHT"), sunset = n.Contains("SUNSET"), fog = n.Contains("FOG");
			Color sky = n.StartsWith("DESERT") ? new Color(0.9f, 0.75f, 0.5f) : n.StartsWith("COUNTRY") ? new Color(0.6f, 0.75f, 0.9f) : new Color(0.1f, 0.1f, 0.2f);
			if (sunset) sky = new Color(1f, 0.55f, 0.35f);
			if (night) sky = new Color(0.1f, 0.12f, 0.25f);
			FogManager f = road.GetComponent<FogManager>();
			f.FogColor = sky;
			f.Ambient = Color.Lerp(sky, Color.black, 0.5f);
			f.FloorLight = Color.Lerp(sky, Color.white, 0.5f);
			f.FogScale = fog ? 0.02f : 0.005f;
			f.CloudsMinInfluence = 0.2f;
			f.CloudsMaxInfluence = fog ? 1f : 0.6f;
			Light l = road.transform.Find("Main Light").light;
			l.color = night ? new Color(0.5f, 0.6f, 1f) : sunset ? new Color(1f, 0.7f, 0.5f) : Color.white;
			l.intensity = night ? 0.4f : 1f;
			l.transform.rotation = Quaternion.Euler(sunset ? 10 : 50, 30, 0);
			road.GetComponent<RoadBuilder>().SkyboxSettings.SkyboxFile = n;
		}
	}
}
