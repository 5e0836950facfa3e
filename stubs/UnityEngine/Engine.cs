// Stand-in for the Unity 4 engine: the player loop that the host drives (not a Unity API).
// The host registers scene builders, loads scenes and runs frames; the engine calls the scripts'
// messages (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnGUI, OnDisable, OnDestroy)
// by name, as Unity does, steps the plain physics, coroutines, animations and sounds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> scene = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly List<CoroutineState> coroutines = new List<CoroutineState>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static int deferring;
		static int assetBuilding;
		static List<GameObject> deferred = new List<GameObject>();
		static string pendingLevel;
		static bool inFrame;

		/// <summary>Seconds of game time each frame advances (one physics step a frame).</summary>
		public static float FrameTime = 0.02f;
		/// <summary>Called with the scene name after a scene has been built and awoken.</summary>
		public static Action<string> LevelLoaded;

		public static bool BuildingAssets { get { return assetBuilding > 0; } }

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		/// <summary>Clears the scene and all engine state; registered scenes are kept.</summary>
		public static void Reset()
		{
			foreach (GameObject go in scene.ToArray()) DestroyNow(go);
			scene.Clear();
			behaviours.Clear();
			destroyQueue.Clear();
			coroutines.Clear();
			deferred.Clear();
			deferring = 0;
			assetBuilding = 0;
			pendingLevel = null;
			inFrame = false;
			Time.Reset();
			Input.ResetState();
			GUI.labels.Clear();
			Physics.Reset();
			Network.Reset();
			Shader.globals.Clear();
			Resources.ClearRegistered();
			Application.Reset();
			Random.rng = new System.Random(0);
		}

		/// <summary>Builds prefabs and other assets: objects made inside are kept out of the scene and get no messages.</summary>
		public static void BuildAssets(Action build)
		{
			assetBuilding++;
			try { build(); }
			finally { assetBuilding--; }
		}

		/// <summary>Builds scene objects as a scene load does: messages start once the whole build is done.</summary>
		public static void Build(Action build)
		{
			deferring++;
			try { build(); }
			catch { foreach (GameObject go in deferred.ToArray()) DestroyNow(go); deferred.Clear(); throw; }
			finally { deferring--; }
			if (deferring == 0)
			{
				List<GameObject> made = deferred;
				deferred = new List<GameObject>();
				foreach (GameObject go in made) if (!go.destroyed && go.activeInHierarchy) AwakeObject(go);
			}
		}

		public static void LoadLevel(string name)
		{
			if (!scenes.ContainsKey(name)) throw new ArgumentException("Scene '" + name + "' is not registered");
			if (inFrame) pendingLevel = name;
			else DoLoadLevel(name);
		}

		static void DoLoadLevel(string name)
		{
			// Every root object is destroyed on a level load in this stub, while Unity keeps
			// objects marked with DontDestroyOnLoad.
			foreach (GameObject go in scene.ToArray())
				if (!go.destroyed && go.transform.parentInternal == null) DestroyNow(go);
			Application.loadedLevelName = name;
			Time.timeSinceLevelLoad = 0;
			Build(scenes[name]);
			if (LevelLoaded != null) LevelLoaded(name);
		}

		public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

		public static void Frame()
		{
			inFrame = true;
			try
			{
				Time.Advance(FrameTime);
				Input.BeginFrame();
				RunStarts();
				// Exactly one FixedUpdate and physics step run each frame whenever timeScale is
				// positive, unlike Unity, which runs as many fixed steps as the elapsed time
				// needs, possibly none or several.
				if (Time.timeScale > 0)
				{
					Call("FixedUpdate");
					Physics.Step(Time.fixedDeltaTime);
				}
				Call("Update");
				StepCoroutines();
				Call("LateUpdate");
				Animation.StepAll(Time.deltaTime);
				AudioSource.StepAll(Time.deltaTime);
				GUI.labels.Clear();
				// OnGUI gets one call per frame here, unlike Unity, which calls it several times a
				// frame, once for layout and again for repaint and for each input event.
				Call("OnGUI");
				ProcessDestroyQueue();
				Input.EndFrame();
			}
			finally { inFrame = false; }
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				DoLoadLevel(level);
			}
		}

		/// <summary>Sends a message to every active script, as the engine does with OnApplicationPause or OnServerInitialized.</summary>
		public static void SendToAll(string message, object arg = null)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (IsRunning(mb)) Send(mb, message, arg);
		}

		public static List<GameObject> SceneObjects() { return scene.FindAll(g => !g.destroyed); }

		internal static List<Object> FindAll(Type type)
		{
			List<Object> result = new List<Object>();
			foreach (GameObject go in scene)
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) result.Add(go);
				foreach (Component c in go.components)
				{
					if (c.destroyed || !type.IsInstanceOfType(c)) continue;
					if (c is Behaviour && !((Behaviour)c).enabled) continue;
					result.Add(c);
				}
			}
			return result;
		}

		internal static void Register(GameObject go)
		{
			if (go.isAsset) return;
			scene.Add(go);
			if (deferring > 0) deferred.Add(go);
		}

		static bool IsRunning(MonoBehaviour mb) { return !mb.destroyed && mb.enabled && mb.awoken && mb.go.activeInHierarchy; }

		internal static void ComponentAdded(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || c.go.isAsset) return;
			behaviours.Add(mb);
			if (deferring > 0 && deferred.Contains(c.go)) return;
			if (c.go.activeInHierarchy) AwakeBehaviour(mb);
		}

		static void AwakeObject(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour) AwakeBehaviour((MonoBehaviour)c);
		}

		static void AwakeBehaviour(MonoBehaviour mb)
		{
			if (mb.destroyed || mb.go.isAsset) return;
			if (!mb.awoken)
			{
				mb.awoken = true;
				Send(mb, "Awake");
			}
			if (mb.enabled && !mb.onEnableCalled && !mb.destroyed && mb.go.activeInHierarchy)
			{
				mb.onEnableCalled = true;
				Send(mb, "OnEnable");
			}
		}

		static void DisableBehaviour(MonoBehaviour mb)
		{
			if (!mb.onEnableCalled) return;
			mb.onEnableCalled = false;
			Send(mb, "OnDisable");
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || mb.go.isAsset || !mb.go.activeInHierarchy) return;
			if (b.enabled) AwakeBehaviour(mb);
			else DisableBehaviour(mb);
		}

		internal static void ActiveChanged(GameObject go, bool active)
		{
			if (go.isAsset) return;
			if (deferring > 0 && deferred.Contains(go)) return;
			List<GameObject> tree = new List<GameObject>();
			Collect(go, tree);
			foreach (GameObject g in tree)
			{
				if (g.activeInHierarchy != active) continue;
				foreach (Component c in g.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb.destroyed) continue;
					if (active) AwakeBehaviour(mb);
					else
					{
						DisableBehaviour(mb);
						StopAllCoroutines(mb);
					}
				}
			}
		}

		static void Collect(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform t in go.transform.children.ToArray()) Collect(t.go, list);
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.started || !IsRunning(mb)) continue;
				mb.started = true;
				Send(mb, "Start");
			}
		}

		static void Call(string message)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.started && IsRunning(mb)) Send(mb, message);
		}

		public static void Send(MonoBehaviour mb, string message, object arg = null)
		{
			MethodInfo m = FindMethod(mb.GetType(), message);
			if (m == null) return;
			object[] args = m.GetParameters().Length == 0 ? null : new object[] { arg };
			try { m.Invoke(mb, args); }
			catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsAbstract) { found = m; break; }
				if (found != null) break;
			}
			methods[key] = found;
			return found;
		}

		internal static void Destroy(Object obj, bool immediate)
		{
			if (Object.IsNull(obj)) return;
			// Outside a frame a Destroy takes effect at once in this stub, unlike Unity, which
			// always delays it to the end of the current update loop. Inside a frame it is queued
			// until ProcessDestroyQueue runs.
			if (immediate || !inFrame) DestroyNow(obj);
			else if (!obj.pendingDestroy)
			{
				obj.pendingDestroy = true;
				destroyQueue.Add(obj);
			}
		}

		static void ProcessDestroyQueue()
		{
			while (destroyQueue.Count > 0)
			{
				Object[] list = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in list) DestroyNow(o);
			}
		}

		static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.go);
				foreach (Component c in go.components.ToArray()) DestroyComponent(c);
				if (go.transform.parentInternal != null) go.transform.parentInternal.children.Remove(go.transform);
				go.destroyed = true;
				scene.Remove(go);
			}
			else if (obj is Transform) DestroyNow(((Transform)obj).go);
			else if (obj is Component)
			{
				DestroyComponent((Component)obj);
				((Component)obj).go.components.Remove((Component)obj);
			}
			else obj.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				DisableBehaviour(mb);
				if (mb.awoken) Send(mb, "OnDestroy");
				StopAllCoroutines(mb);
				behaviours.Remove(mb);
			}
			c.destroyed = true;
		}

		// Coroutines ---------------------------------------------------------------------------

		class CoroutineState
		{
			public MonoBehaviour owner;
			public Stack<IEnumerator> stack = new Stack<IEnumerator>();
			public float waitUntil;
			public Coroutine handle;
			public Coroutine waitFor;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			CoroutineState cs = new CoroutineState { owner = owner, handle = new Coroutine() };
			cs.stack.Push(routine);
			coroutines.Add(cs);
			Advance(cs);
			return cs.handle;
		}

		internal static void StopAllCoroutines(MonoBehaviour owner)
		{
			foreach (CoroutineState cs in coroutines.ToArray()) if (cs.owner == owner) Finish(cs);
		}

		static void Finish(CoroutineState cs)
		{
			cs.handle.done = true;
			coroutines.Remove(cs);
		}

		static void StepCoroutines()
		{
			foreach (CoroutineState cs in coroutines.ToArray())
			{
				if (!coroutines.Contains(cs)) continue;
				if (cs.owner.destroyed || !cs.owner.go.activeInHierarchy) { Finish(cs); continue; }
				if (Time.time < cs.waitUntil) continue;
				if (cs.waitFor != null && !cs.waitFor.done) continue;
				Advance(cs);
			}
		}

		static void Advance(CoroutineState cs)
		{
			cs.waitUntil = 0;
			cs.waitFor = null;
			while (cs.stack.Count > 0)
			{
				IEnumerator top = cs.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogError(e); Finish(cs); return; }
				if (!more) { cs.stack.Pop(); continue; }
				object y = top.Current;
				if (y is WaitForSeconds) { cs.waitUntil = Time.time + ((WaitForSeconds)y).seconds; return; }
				if (y is Coroutine) { cs.waitFor = (Coroutine)y; return; }
				if (y is IEnumerator) { cs.stack.Push((IEnumerator)y); continue; }
				// Any other yielded value, null included, resumes the routine after the next
				// frame's Update in this stub, while Unity resumes WaitForFixedUpdate after
				// FixedUpdate and WaitForEndOfFrame after rendering.
				return;
			}
			Finish(cs);
		}
	}
}
