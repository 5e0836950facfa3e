// Stand-in for the Unity 4 engine: animation and audio playback as state only (which clip plays,
// its time, speed and weight; which sound plays, its volume and pitch), advanced each frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Once = 1, Loop = 2, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public class AnimationClip : Object
	{
		public float length = 1f;
		public WrapMode wrapMode = WrapMode.Once;
		public AnimationClip(string name, float length) { this.name = name; this.length = length; }
	}

	public sealed class AnimationState
	{
		public string name;
		public bool enabled;
		public float time;
		public float speed = 1f;
		public float weight = 1f;
		public int layer;
		public float length = 1f;
		public WrapMode wrapMode = WrapMode.Once;

		public float normalizedTime
		{
			get { return length > 0 ? time / length : 0f; }
			set { time = value * length; }
		}
	}

	public sealed class Animation : Behaviour
	{
		static readonly List<Animation> live = new List<Animation>();
		/// <summary>The clips of the animation, as the host sets them up.</summary>
		public List<AnimationClip> clips = new List<AnimationClip>();
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public Animation() { live.Add(this); }

		public AnimationClip GetClip(string name) { return clips.Find(c => c.name == name); }

		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if (states.TryGetValue(name, out s)) return s;
				AnimationClip c = GetClip(name);
				if (c == null) return null;
				s = new AnimationState { name = name, length = c.length, wrapMode = c.wrapMode };
				states[name] = s;
				return s;
			}
		}

		public bool Play(string name) { return Play(name, PlayMode.StopSameLayer); }

		public bool Play(string name, PlayMode mode)
		{
			AnimationState s = this[name];
			if (s == null) return false;
			foreach (AnimationState o in states.Values)
				if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer)) { o.enabled = false; o.time = 0; }
			s.enabled = true;
			s.weight = 1f;
			s.time = s.speed < 0 ? s.length : 0f;
			return true;
		}

		/// <summary>
		/// The fade length is ignored here, so the clip starts at once at full weight, unlike
		/// Unity, which blends it in over fadeLength seconds.
		/// </summary>
		public void CrossFade(string name, float fadeLength) { Play(name); }

		public void Stop()
		{
			foreach (AnimationState s in states.Values) { s.enabled = false; s.time = 0; }
		}

		internal static void StepAll(float dt)
		{
			live.RemoveAll(a => a.destroyed);
			foreach (Animation a in live.ToArray())
				if (a.go != null && !a.go.isAsset && a.enabled && a.go.activeInHierarchy) a.Step(dt);
		}

		void Step(float dt)
		{
			foreach (AnimationState s in states.Values)
			{
				if (!s.enabled) continue;
				s.time += dt * s.speed;
				if (s.wrapMode == WrapMode.Loop || s.wrapMode == WrapMode.ClampForever) continue;
				if (s.time > s.length || s.time < 0) { s.enabled = false; s.time = 0; }
			}
		}
	}

	public class AudioClip : Object
	{
		public float length = 1f;
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
	}

	public sealed class AudioSource : Behaviour
	{
		static readonly List<AudioSource> live = new List<AudioSource>();
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool playOnAwake = true;
		public float time;
		public bool isPlaying { get; private set; }

		public AudioSource() { live.Add(this); }

		public void Play() { isPlaying = true; time = 0; }
		public void Stop() { isPlaying = false; time = 0; }
		/// <summary>
		/// This stub plays nothing and changes no state or time, unlike Unity, which plays the clip
		/// once at the given volume scale.
		/// </summary>
		public void PlayOneShot(AudioClip c, float volumeScale) { }

		internal static void StepAll(float dt)
		{
			live.RemoveAll(a => a.destroyed);
			foreach (AudioSource a in live.ToArray())
			{
				if (!a.isPlaying || !a.enabled || a.go == null || a.go.isAsset) continue;
				a.time += dt * a.pitch;
				if (!a.loop && a.clip != null && a.time >= a.clip.length) a.Stop();
			}
		}
	}
}
