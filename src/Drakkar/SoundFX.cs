/*
 * One clip's play settings: volume and pitch default to 1.
 */
using System;
using UnityEngine;

namespace Drakkar
{
	[Serializable]
	public class SoundFX
	{
		public AudioClip Clip;
		public float Volume = 1f;
		public float Pitch = 1f;
		public bool Loop;
	}
}
