// Blank placeholders for the scenes and prefabs, as Unity's editor files would hold them: objects
// with components and no art; GUI sprites laid out on a grid so each has its own screen rectangle.
using System;
using UnityEngine;
using Drakkar;

namespace Example
{
	public static class Blank
	{
		public const float CellWidth = 120f;
		public const float CellHeight = 60f;

		public static GameObject Make(string name, Transform parent, params Type[] components)
		{
			GameObject go = new GameObject(name);
			if (parent != null)
			{
				go.transform.parent = parent;
				go.transform.localPosition = Vector3.zero;
				go.transform.localRotation = Quaternion.identity;
			}
			foreach (Type t in components)
				go.AddComponent(t);
			return go;
		}

		public static T Add<T>(string name, Transform parent) where T : Component
		{
			return Make(name, parent, typeof(T)).GetComponent<T>();
		}

		public static Renderer Renderer(GameObject go, Vector3 size)
		{
			MeshRenderer r = go.AddComponent<MeshRenderer>();
			r.size = size;
			r.sharedMaterial = new Material { name = go.name };
			return r;
		}

		/// <summary>
		/// A GUI with the named sprites, each on its own cell of a grid over the screen, filled row by
		/// row from the top left; the GUI's cell offset keeps GUIs shown together apart.
		/// </summary>
		public static DrakkarGUI Gui(GameObject go, int firstCell, params string[] sprites)
		{
			DrakkarGUI gui = go.AddComponent<DrakkarGUI>();
			int columns = (int)(Screen.width / CellWidth);
			for (int i = 0; i < sprites.Length; i++)
			{
				int cell = firstCell + i;
				float x = (cell % columns + 0.5f) * CellWidth;
				float y = Screen.height - (cell / columns % (int)(Screen.height / CellHeight) + 0.5f) * CellHeight;
				gui.Sprites.Add(new DrakkarSprite { Name = sprites[i], Position = new Vector3(x, y, 0f), SizeX = CellWidth * 0.45f, SizeY = CellHeight * 0.4f, Selectable = true });
			}
			return gui;
		}

		public static Animation Animation(GameObject go, params string[] clips)
		{
			Animation a = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
			foreach (string c in clips)
				a.clips.Add(new AnimationClip(c, 0.5f));
			return a;
		}

		public static SoundFX Sound(string name)
		{
			return new SoundFX { Clip = new AudioClip(name, 0.5f) };
		}
	}
}
