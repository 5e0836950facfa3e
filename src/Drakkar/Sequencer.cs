/*
 * Plays timed steps that each switch one object on or off. Play resets the clock and fires steps
 * at time 0. Each Update fires the steps whose time falls after the previous frame's time and at
 * or before the new one, so each step fires once per play, even across long frames. Playing stops
 * once the clock reaches Length, the latest step time, which is 0 with no steps. A named sequencer
 * registers itself on Awake, and the table returns null for an unknown name instead of throwing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Drakkar
{
	/// <summary>
	/// A timed list of objects switched on or off, played from its start; a named sequencer is
	/// registered in Sequences.
	/// </summary>
	public class Sequencer : MonoBehaviour
	{
		public static SequenceTable Sequences = new SequenceTable();

		public string SequenceName = string.Empty;
		public List<SequenceStep> Steps = new List<SequenceStep>();

		internal bool playing;
		internal float time;

		void Awake()
		{
			// An empty name is never registered; a repeated name replaces the earlier sequencer.
			if (SequenceName != string.Empty)
				Sequences[SequenceName] = this;
		}

		public float Length
		{
			get
			{
				float l = 0f;
				foreach (SequenceStep s in Steps)
					l = Mathf.Max(l, s.Time);
				return l;
			}
		}

		public void Play()
		{
			playing = true;
			time = 0f;
			// The range from -1 to 0 fires every step set at time 0 straight away.
			Apply(-1f, 0f);
		}

		void Update()
		{
			if (!playing)
				return;
			float previous = time;
			time += Time.deltaTime;
			Apply(previous, time);
			if (time >= Length)
				playing = false;
		}

		void Apply(float from, float to)
		{
			foreach (SequenceStep s in Steps)
				if (s.Time > from && s.Time <= to && s.Target)
					s.Target.SetActive(s.Active);
		}

		public static void Clear()
		{
			Sequences.Clear();
		}
	}

	[Serializable]
	public class SequenceStep
	{
		public float Time;
		public GameObject Target;
		public bool Active = true;
	}

	public class SequenceTable : Dictionary<string, Sequencer>
	{
		public new Sequencer this[string key]
		{
			get
			{
				Sequencer s;
				// An unknown key gives null where the base indexer would throw.
				return TryGetValue(key, out s) ? s : null;
			}
			set { base[key] = value; }
		}
	}
}
