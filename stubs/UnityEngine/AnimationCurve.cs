// Stand-in for the Unity 4 engine: the AnimationCurve and Keyframe types.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
		}
	}

	[Serializable]
	public sealed class AnimationCurve
	{
		Keyframe[] m_Keys;

		public AnimationCurve() { m_Keys = new Keyframe[0]; }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public Keyframe[] keys
		{
			get { return (Keyframe[])m_Keys.Clone(); }
			set
			{
				m_Keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
				Array.Sort(m_Keys, (p, q) => p.time.CompareTo(q.time));
			}
		}

		public int length { get { return m_Keys.Length; } }

		public Keyframe this[int index] { get { return m_Keys[index]; } }

		public float Evaluate(float time)
		{
			int n = m_Keys.Length;
			if (n == 0) return 0f;
			if (time <= m_Keys[0].time) return m_Keys[0].value;
			if (time >= m_Keys[n - 1].time) return m_Keys[n - 1].value;
			int i = 0;
			while (i < n - 2 && time >= m_Keys[i + 1].time) i++;
			Keyframe k0 = m_Keys[i], k1 = m_Keys[i + 1];
			float dt = k1.time - k0.time;
			if (dt <= 0f) return k1.value;
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
			float s = (time - k0.time) / dt;
			float s2 = s * s, s3 = s2 * s;
			float h00 = 2f * s3 - 3f * s2 + 1f;
			float h10 = s3 - 2f * s2 + s;
			float h01 = -2f * s3 + 3f * s2;
			float h11 = s3 - s2;
			return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
		}

		public int AddKey(Keyframe key)
		{
			for (int i = 0; i < m_Keys.Length; i++)
				if (m_Keys[i].time == key.time) return -1;
			List<Keyframe> list = new List<Keyframe>(m_Keys);
			int index = 0;
			while (index < list.Count && list[index].time < key.time) index++;
			list.Insert(index, key);
			m_Keys = list.ToArray();
			return index;
		}

		public int AddKey(float time, float value)
		{
			int index = AddKey(new Keyframe(time, value));
			if (index >= 0) SmoothTangents(index, 0f);
			return index;
		}

		public int MoveKey(int index, Keyframe key)
		{
			RemoveKey(index);
			return AddKey(key);
		}

		public void RemoveKey(int index)
		{
			List<Keyframe> list = new List<Keyframe>(m_Keys);
			list.RemoveAt(index);
			m_Keys = list.ToArray();
		}

		public void SmoothTangents(int index, float weight)
		{
			int n = m_Keys.Length;
			if (index < 0 || index >= n) return;
			Keyframe prev = m_Keys[Math.Max(0, index - 1)], next = m_Keys[Math.Min(n - 1, index + 1)];
			float slope = 0f;
			if (next.time != prev.time) slope = (next.value - prev.value) / (next.time - prev.time);
			m_Keys[index].inTangent = slope;
			m_Keys[index].outTangent = slope;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float slope = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
			return new AnimationCurve(new Keyframe(timeStart, valueStart, slope, slope), new Keyframe(timeEnd, valueEnd, slope, slope));
		}

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
		}
	}
}
