// Stand-in for the Unity 4 engine: Time, Debug, Application, Screen, Resources, PlayerPrefs, assets and attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json.Nodes;

namespace UnityEngine
{
	/// <summary>
	/// Stands in for Unity's clock, logging, application, screen, gizmo, asset, save-data and
	/// attribute classes, so game code can run without the engine. It differs from Unity in several
	/// ways. Time moves only when Advance is called, once per simulated frame, and Reset puts it
	/// back. Assets come from the host's Register calls or from files under Resources.Root, not
	/// from built asset bundles. PlayerPrefs keeps tab-separated lines in a text file that only
	/// Save writes.
	/// </summary>
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float fixedDeltaTime { get; set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeSinceLevelLoad { get; internal set; }
		public static float timeScale = 1f;
		public static int frameCount { get; private set; }

		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			realtimeSinceStartup += dt;
			deltaTime = dt * timeScale;
			// Unity keeps fixedDeltaTime as a fixed setting (0.02 by default); here every frame
			// overwrites it with that frame's scaled delta.
			fixedDeltaTime = deltaTime;
			time += deltaTime;
			timeSinceLevelLoad += deltaTime;
		}

		internal static void Reset()
		{
			time = deltaTime = unscaledDeltaTime = realtimeSinceStartup = timeSinceLevelLoad = 0;
			fixedDeltaTime = 0.02f;
			timeScale = 1f;
			frameCount = 0;
		}
	}

	public static class Debug
	{
		/// <summary>
		/// Always true here, whereas Unity reports true only in the editor and in development
		/// builds.
		/// </summary>
		public static bool isDebugBuild { get { return true; } }
		/// <summary>Where log lines go (standard output unless the host changes it).</summary>
		public static Action<string> Output = Console.WriteLine;

		public static void Log(object message) { Output(message == null ? "Null" : message.ToString()); }
		public static void LogError(object message) { Output("Error: " + message); }
		/// <summary>
		/// Empty in this stub, so nothing is drawn, unlike Unity, which draws the line in the Scene
		/// view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
	}

	public static class Application
	{
		public static bool isPlaying = true;
		public static bool isEditor;
		public static string loadedLevelName { get; internal set; }

		public static void LoadLevel(string name) { Engine.LoadLevel(name); }

		internal static void Reset()
		{
			isPlaying = true;
			isEditor = false;
			loadedLevelName = null;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// These are fixed values here; in Unity, Screen reports the real window size.
		/// </summary>
		public static int width = 1280;
		public static int height = 720;
	}

	public static class Gizmos
	{
		public static Color color;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type);
			Serialization.InitFields(so);
			return so;
		}
	}

	public class TextAsset : Object
	{
		public string text = string.Empty;
	}

	public class AsyncOperation : YieldInstruction
	{
	}

	/// <summary>Assets come from the host's registrations (prefabs, art) or from data files under Root.</summary>
	public static class Resources
	{
		static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
		static string root;

		/// <summary>The folder of the game's data assets (src/Resources, found upwards from the program's folder).</summary>
		public static string Root
		{
			get
			{
				if (root == null) root = FindRoot();
				return root;
			}
			set { root = value; }
		}

		static string FindRoot()
		{
			for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
			{
				string candidate = Path.Combine(d.FullName, "src", "Resources");
				if (Directory.Exists(candidate)) return candidate;
			}
			return Path.Combine(Directory.GetCurrentDirectory(), "Resources");
		}

		/// <summary>Host registration of a prefab or art asset under a Resources path.</summary>
		public static void Register(string path, Object asset)
		{
			registered[path] = asset;
			if (asset.name == string.Empty) asset.name = Path.GetFileName(path);
		}

		internal static void ClearRegistered() { registered.Clear(); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type type)
		{
			Object asset;
			if (registered.TryGetValue(path, out asset)) return type.IsInstanceOfType(asset) ? asset : null;
			string file = FindFile(path);
			if (file == null) return null;
			if (type == typeof(TextAsset) || (type == typeof(Object) && !file.EndsWith(".json")))
				return new TextAsset { text = File.ReadAllText(file), name = Path.GetFileName(path) };
			if (!typeof(ScriptableObject).IsAssignableFrom(type)) return null;
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type);
			Serialization.FillFromJson(so, JsonNode.Parse(File.ReadAllText(file)).AsObject());
			so.name = Path.GetFileName(path);
			return so;
		}

		static string FindFile(string path)
		{
			string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? string.Empty);
			if (!Directory.Exists(dir)) return null;
			string[] files = Directory.GetFiles(dir, Path.GetFileName(path) + ".*");
			return files.Length > 0 ? files[0] : null;
		}

		/// <summary>
		/// Both are empty here: UnloadAsset frees nothing, and the returned operation is never run.
		/// </summary>
		public static void UnloadAsset(Object asset) { }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	/// <summary>Keeps its values in a file (FilePath), written by Save, so a save outlives the run.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string filePath;

		public static string FilePath
		{
			get
			{
				if (filePath == null)
					filePath = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ??
						Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "standin-playerprefs.txt");
				return filePath;
			}
			set { filePath = value; values = null; }
		}

		static Dictionary<string, string> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, string>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						int tab = line.IndexOf('\t');
						if (tab > 0) values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
					}
				return values;
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }
		static string Unescape(string s) { return s.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\"); }

		public static void Save()
		{
			string dir = Path.GetDirectoryName(FilePath);
			if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> kv in Values) lines.Add(Escape(kv.Key) + "\t" + Escape(kv.Value));
			File.WriteAllLines(FilePath, lines);
		}

		static void Set(string key, string value) { Values[key] = value; }
		static string Get(string key) { string v; return Values.TryGetValue(key, out v) ? v : null; }

		public static void DeleteAll() { Values.Clear(); }

		public static void SetString(string key, string value) { Set(key, value); }
		public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }

		public static string GetString(string key, string defaultValue = "") { return Get(key) ?? defaultValue; }

		public static int GetInt(string key, int defaultValue = 0)
		{
			int v;
			return int.TryParse(Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			float v;
			return float.TryParse(Get(key), NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
		}
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal bool done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public abstract class PropertyAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public sealed class RangeAttribute : PropertyAttribute
	{
		public readonly float min, max;
		public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RPC : Attribute { }

	[Flags]
	public enum HideFlags { HideInHierarchy = 1 }
}

namespace UnityEditor
{
	/// <summary>Stand-in for the editor's asset saving: assets under Assets/Resources are written as JSON under Resources.Root.</summary>
	public static class AssetDatabase
	{
		public static void CreateAsset(UnityEngine.Object asset, string path)
		{
			string rel = path.Replace('\\', '/');
			const string prefix = "Assets/Resources/";
			if (rel.StartsWith(prefix)) rel = rel.Substring(prefix.Length);
			rel = Path.ChangeExtension(rel, ".json");
			string file = Path.Combine(UnityEngine.Resources.Root, rel);
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, UnityEngine.Serialization.Write(asset));
			asset.name = Path.GetFileNameWithoutExtension(file);
		}
	}
}
