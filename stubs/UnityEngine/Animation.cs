// Stand-in for the Unity engine (written from the game's callers): legacy Animation. No pose is computed; each state
// keeps its time, speed, weight and enabled flag, advancing in Engine.Step, cross-fading, ending non-looping states and
// sending the clip's events to the object (SendMessage).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public enum AnimationCullingType
	{
		BasedOnRenderers
	}

	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4
	}

	public sealed class AnimationEvent
	{
		public float time { get; set; }
		public string functionName { get; set; }
		public string stringParameter { get; set; }
		public float floatParameter { get; set; }
		public int intParameter { get; set; }
		public Object objectReferenceParameter { get; set; }
		public SendMessageOptions messageOptions { get; set; }
		public AnimationState animationState { get; internal set; }
	}

	public sealed class AnimationClip : Object
	{
		List<AnimationEvent> m_events = new List<AnimationEvent>();

		// Settable here: with no art, the host gives a clip its length.
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
		public AnimationEvent[] events { get { return m_events.ToArray(); } set { m_events = new List<AnimationEvent>(value ?? new AnimationEvent[0]); } }

		public void AddEvent(AnimationEvent evt)
		{
			m_events.Add(evt);
			m_events.Sort((a, b) => a.time.CompareTo(b.time));
		}
	}

	public sealed class AnimationState : TrackedReference
	{
		internal Animation m_animation;
		internal float m_fadeTarget = 1f;
		internal float m_fadeSpeed;
		internal bool m_queued;
		internal bool m_queuedFade;
		internal float m_queuedFadeLength;
		bool m_enabled;

		public AnimationClip clip { get; internal set; }
		public string name { get; set; }
		public float length { get { return clip != null ? clip.length : 0f; } }
		public float speed { get; set; } = 1f;
		public float time { get; set; }
		public float weight { get; set; }
		public int layer { get; set; }
		public WrapMode wrapMode { get; set; }

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				m_enabled = value;
				if (!value)
					m_queued = false;
			}
		}

		internal WrapMode Wrap
		{
			get
			{
				WrapMode w = wrapMode != WrapMode.Default ? wrapMode : m_animation.wrapMode;
				return w == WrapMode.Default ? WrapMode.Once : w;
			}
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		[NonSerialized] readonly List<AnimationState> m_states = new List<AnimationState>();

		public WrapMode wrapMode { get; set; }
		public bool animatePhysics { get; set; }
		public AnimationCullingType cullingType { get; set; }

		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState s in m_states)
					if (s.name == name)
						return s;
				return null;
			}
		}

		internal override void CopyEngineState(Component source)
		{
			foreach (AnimationState s in ((Animation)source).m_states)
			{
				AddClip(s.clip, s.name);
				AnimationState copy = this[s.name];
				copy.wrapMode = s.wrapMode;
				copy.speed = s.speed;
				copy.layer = s.layer;
			}
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null)
			{
				Debug.LogError("AddClip: the clip is null");
				return;
			}
			AnimationState state = this[newName];
			if (state == null)
			{
				state = new AnimationState { m_animation = this, name = newName };
				m_states.Add(state);
			}
			state.clip = clip;
			state.wrapMode = clip.wrapMode;
		}

		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }

		public bool Play(string animation, PlayMode mode)
		{
			AnimationState state = Find(animation);
			if (state == null)
				return false;
			foreach (AnimationState s in m_states)
				if (s != state && (mode == PlayMode.StopAll || s.layer == state.layer))
					StopState(s);
			state.enabled = true;
			state.weight = 1f;
			state.m_fadeTarget = 1f;
			state.m_fadeSpeed = 0f;
			return true;
		}

		public void CrossFade(string animation, float fadeLength) { CrossFade(animation, fadeLength, PlayMode.StopSameLayer); }

		public void CrossFade(string animation, float fadeLength, PlayMode mode)
		{
			AnimationState state = Find(animation);
			if (state == null)
				return;
			if (fadeLength <= 0f)
			{
				Play(animation, mode);
				return;
			}
			foreach (AnimationState s in m_states)
				if (s != state && s.enabled && (mode == PlayMode.StopAll || s.layer == state.layer))
				{
					s.m_fadeTarget = 0f;
					s.m_fadeSpeed = 1f / fadeLength;
				}
			if (!state.enabled)
				state.weight = 0f;
			state.enabled = true;
			state.m_fadeTarget = 1f;
			state.m_fadeSpeed = 1f / fadeLength;
		}

		public AnimationState PlayQueued(string animation) { return Queue(animation, false, 0f); }
		public AnimationState CrossFadeQueued(string animation, float fadeLength) { return Queue(animation, true, fadeLength); }

		// Starts when the states now playing have ended (at once when none plays).
		AnimationState Queue(string animation, bool fade, float fadeLength)
		{
			AnimationState state = Find(animation);
			if (state == null)
				return null;
			bool othersPlaying = false;
			foreach (AnimationState s in m_states)
				if (s != state && s.enabled && !s.m_queued)
					othersPlaying = true;
			if (!othersPlaying)
			{
				if (fade)
					CrossFade(animation, fadeLength);
				else
					Play(animation);
				return state;
			}
			state.m_queued = true;
			state.m_queuedFade = fade;
			state.m_queuedFadeLength = fadeLength;
			return state;
		}

		public void Stop()
		{
			foreach (AnimationState s in m_states)
				StopState(s);
		}

		static void StopState(AnimationState s)
		{
			s.enabled = false;
			s.time = 0f;
			s.weight = 0f;
			s.m_fadeSpeed = 0f;
		}

		public void Rewind()
		{
			foreach (AnimationState s in m_states)
				s.time = 0f;
		}

		public IEnumerator GetEnumerator() { return m_states.ToArray().GetEnumerator(); }

		AnimationState Find(string animation)
		{
			AnimationState state = this[animation];
			if (state == null)
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
			return state;
		}

		internal override void EngineUpdate(float dt)
		{
			if (!enabled)
				return;
			bool anyPlaying = false;
			foreach (AnimationState s in m_states.ToArray())
			{
				if (!s.enabled || s.m_queued)
					continue;
				if (s.m_fadeSpeed > 0f)
				{
					s.weight = Mathf.MoveTowards(s.weight, s.m_fadeTarget, s.m_fadeSpeed * dt);
					if (s.weight == s.m_fadeTarget)
						s.m_fadeSpeed = 0f;
					if (s.weight <= 0f && s.m_fadeTarget <= 0f)
					{
						StopState(s);
						continue;
					}
				}
				Advance(s, dt);
				if (s.enabled && s.m_fadeTarget > 0f)
					anyPlaying = true;
			}
			if (!anyPlaying)
				foreach (AnimationState s in m_states)
					if (s.m_queued)
					{
						s.m_queued = false;
						s.time = 0f;
						if (s.m_queuedFade)
							CrossFade(s.name, s.m_queuedFadeLength);
						else
							Play(s.name);
					}
		}

		void Advance(AnimationState s, float dt)
		{
			float length = s.length;
			float from = s.time;
			float to = from + dt * s.speed;
			// A speed of zero or below leaves time where it is and fires no events while time is
			// short of the clip's length; Unity plays a state backwards at a negative speed.
			if (to <= from && to < length)
				return;
			WrapMode wrap = s.Wrap;
			bool loops = wrap == WrapMode.Loop || wrap == WrapMode.PingPong;
			if (!loops && to >= length)
			{
				FireEvents(s, from, length, from == 0f);
				if (wrap == WrapMode.ClampForever)
					s.time = length;
				else
					StopState(s);
				return;
			}
			if (loops && length > 0f)
			{
				for (float start = from; to > start;)
				{
					float end = Mathf.Min(to, (Mathf.Floor(start / length) + 1f) * length);
					FireEvents(s, start % length, end - Mathf.Floor(start / length) * length, start % length == 0f);
					start = end;
				}
				s.time = to;
				return;
			}
			FireEvents(s, from, to, from == 0f);
			s.time = to;
		}

		// Events with time in (from, to], or [from, to] at the start of the clip.
		void FireEvents(AnimationState s, float from, float to, bool includeStart)
		{
			if (s.clip == null || to < from)
				return;
			foreach (AnimationEvent e in s.clip.events)
				if ((e.time > from || (includeStart && e.time == from)) && e.time <= to && s.enabled && !m_destroyed)
				{
					e.animationState = s;
					gameObject.SendMessage(e.functionName, e, e.messageOptions);
				}
		}
	}
}
