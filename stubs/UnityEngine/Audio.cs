// Stand-in for the Unity engine (written from the game's callers): audio with no sound. An AudioSource keeps its clip,
// volume, pitch and loop; Play sets isPlaying, which ends after the clip's length (Engine.Step) unless it loops.
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		// Settable here: with no sound data, the host gives a clip its length.
		public float length { get; set; }
	}

	public sealed class AudioSource : Behaviour
	{
		[NonSerialized] bool m_playing;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public float time { get; set; }
		public bool isPlaying { get { return m_playing; } }

		public void Play()
		{
			if (clip == null)
				return;
			m_playing = true;
			time = 0f;
		}

		public void PlayOneShot(AudioClip clip) { }

		public void Stop()
		{
			m_playing = false;
			time = 0f;
		}

		public void Pause() { m_playing = false; }

		internal override void EngineUpdate(float dt)
		{
			if (!m_playing || clip == null)
				return;
			time += dt * Mathf.Abs(pitch);
			if (time < clip.length)
				return;
			if (loop && clip.length > 0f)
				time %= clip.length;
			else
				Stop();
		}
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}

	public enum AudioReverbPreset
	{
		StoneCorridor
	}

	public sealed class AudioReverbFilter : Behaviour
	{
		public AudioReverbPreset reverbPreset { get; set; }
	}
}
