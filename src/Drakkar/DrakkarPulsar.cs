using UnityEngine;

namespace Drakkar
{
	public enum TimeSlices
	{
		Middle = 1
	}

	/// <summary>
	/// Pulses once every interval of game time; the slice shifts the pulses within the interval so
	/// that pulsars made together do not all fire on the same frame.
	/// </summary>
	public class DrakkarPulsar
	{
		private float interval;
		private float next = float.MinValue;
		private float phase;

		public DrakkarPulsar(float interval, TimeSlices slice)
		{
			this.interval = interval;
			phase = interval * (int)slice / 3f;
		}

		public bool Get()
		{
			if (Time.time + phase >= next || next - (Time.time + phase) > interval)
			{
				next = Time.time + phase + interval;
				return true;
			}
			return false;
		}
	}
}
