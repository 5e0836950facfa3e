using System.Collections;
using UnityEngine;

namespace Drakkar
{
	public delegate void TweenCallback(float t);

	/// <summary>
	/// Timed calls run as coroutines of the owner: during gets the progress from 0 to 1, end is called
	/// once at the end. The GUI forms run on the unpaused GUI clock and may shape the progress with a
	/// curve.
	/// </summary>
	public static class Tweener
	{
		public static void DelayCall(MonoBehaviour owner, TweenCallback end, float delay)
		{
			owner.StartCoroutine(Run(null, end, delay, null, false));
		}

		public static void LerpCall(MonoBehaviour owner, TweenCallback during, TweenCallback end, float duration)
		{
			owner.StartCoroutine(Run(during, end, duration, null, false));
		}

		public static void LerpCallGUI(MonoBehaviour owner, TweenCallback during, TweenCallback end, float duration, AnimationCurve curve)
		{
			owner.StartCoroutine(Run(during, end, duration, curve, true));
		}

		static IEnumerator Run(TweenCallback during, TweenCallback end, float duration, AnimationCurve curve, bool gui)
		{
			float elapsed = 0f;
			while (elapsed < duration)
			{
				yield return null;
				elapsed += gui ? DrakkarTime.GUIdeltaTime : Time.deltaTime;
				float t = Mathf.Clamp01(duration > 0f ? elapsed / duration : 1f);
				if (during != null)
					during(curve != null ? curve.Evaluate(t) : t);
			}
			if (end != null)
				end(1f);
		}
	}
}
