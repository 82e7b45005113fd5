// Stand-in for the Unity engine (written from the game's callers): audio with no sound. An AudioSource keeps its clip,
// volume, pitch and loop; Play sets isPlaying, which ends after the clip's length (Engine.Step) unless it loops.
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		// Settable here: with no sound data, the host gives a clip its length.
		public float length { get; set; }
		public int samples { get { return (int)(length * frequency); } }
		public int channels { get; set; } = 1;
		public int frequency { get; set; } = 44100;
		public bool isReadyToPlay { get { return true; } }
	}

	public enum AudioRolloffMode
	{
		Logarithmic,
		Linear,
		Custom
	}

	public sealed class AudioSource : Behaviour
	{
		[NonSerialized] bool m_playing;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float time { get; set; }
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public AudioRolloffMode rolloffMode { get; set; }
		public bool isPlaying { get { return m_playing; } }

		public void Play()
		{
			if (clip == null)
				return;
			m_playing = true;
			time = 0f;
		}

		public void Play(ulong delay) { Play(); }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }

		public void Stop()
		{
			m_playing = false;
			time = 0f;
		}

		public void Pause() { m_playing = false; }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }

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
		public static bool pause { get; set; }
	}

	public enum AudioReverbPreset
	{
		Off,
		Generic,
		PaddedCell,
		Room,
		Bathroom,
		Livingroom,
		Stoneroom,
		Auditorium,
		Concerthall,
		Cave,
		Arena,
		Hangar,
		CarpetedHallway,
		Hallway,
		StoneCorridor,
		Alley,
		Forest,
		City,
		Mountains,
		Quarry,
		Plain,
		ParkingLot,
		SewerPipe,
		Underwater,
		Drugged,
		Dizzy,
		Psychotic,
		User
	}

	public sealed class AudioReverbFilter : Behaviour
	{
		public AudioReverbPreset reverbPreset { get; set; }
	}
}
