using UnityEngine;

namespace Drakkar
{
	/// <summary>
	/// A set of audio channels (AudioSources) on a GameObject: a sound plays on its channel, one-shots
	/// play over what the channel holds.
	/// </summary>
	public class AudioManager
	{
		public AudioSource[] AudioChannel;

		public AudioManager(GameObject go, int channels)
		{
			AudioChannel = new AudioSource[channels];
			for (int i = 0; i < channels; i++)
			{
				AudioChannel[i] = go.AddComponent<AudioSource>();
				AudioChannel[i].playOnAwake = false;
			}
		}

		public void PlaySound(SoundFX s)
		{
			PlaySound(s, 0);
		}

		public void PlaySound(SoundFX s, int channel)
		{
			AudioSource a = AudioChannel[channel];
			a.clip = s.Clip;
			a.loop = s.Loop;
			a.volume = s.Volume;
			a.pitch = s.Pitch;
			a.Play();
		}

		public void AddSound(SoundFX s, int channel)
		{
			AudioChannel[channel].PlayOneShot(s.Clip, s.Volume);
		}

		public void AddRandomSound(SoundFX[] s, int channel)
		{
			if (s.Length > 0)
				AddSound(s[Random.Range(0, s.Length)], channel);
		}

		public void SetPitch(int channel, float p)
		{
			AudioChannel[channel].pitch = p;
		}

		public void SetVolume(int channel, float v)
		{
			AudioChannel[channel].volume = v;
		}

		public void StopSound(int channel)
		{
			AudioChannel[channel].Stop();
		}
	}
}
