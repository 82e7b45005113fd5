using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A table of named effect events ("start", "crit", "ressurect", "damage_inc" and the data's effect
/// names), which models share. Each event spawns its pooled prefabs (particles, or sounds) on the
/// emitter's attach node; a sound gets a pitch from the emitter's range and the event's volume,
/// which its channel then scales as it does any sound's own.
/// What an emitter has running is kept on its EffectSource, so StopAll stops only its own.
/// </summary>
public class EffectSet : MonoBehaviour, IEffect
{
	[Serializable]
	public class Effect
	{
		public string eventName;
		public Transform prefab;
		public string attachNode;
	}

	public float pitchMin = 1.0f;
	public float pitchMax = 1.0f;
	public Effect[] effects;

	private Dictionary<string, List<Effect>> m_events;

	public void Init()
	{
		if (m_events != null)
		{
			return;
		}
		m_events = new Dictionary<string, List<Effect>>();
		foreach (var effect in effects ?? new Effect[0])
		{
			List<Effect> list;
			if (!m_events.TryGetValue(effect.eventName, out list))
			{
				m_events[effect.eventName] = list = new List<Effect>();
			}
			list.Add(effect);
		}
	}

	/// <summary>
	/// An event the set does not list plays nothing.
	/// </summary>
	public void SendEvent(string a_event, EffectSource a_effectSource, float a_volume)
	{
		Init();
		List<Effect> list;
		if (a_effectSource == null || a_event == null || !m_events.TryGetValue(a_event, out list))
		{
			return;
		}

		IEffectSource source = a_effectSource.Source;
		IAttachable attachable = source as IAttachable;
		a_effectSource.Playing.RemoveAll(t => !IsPlaying(t));
		foreach (var effect in list)
		{
			Transform node = attachable != null && !string.IsNullOrEmpty(effect.attachNode) ? attachable.FindAttachNode(effect.attachNode) : ((Component)source).transform;
			var instance = PoolManager.Instance[effect.prefab].Get(node) as Transform;
			AudioSource audioSource = instance.GetComponent<AudioSource>();
			if (audioSource)
			{
				// Out of its channel while they are set, so that it joins again on top of them.
				SoundInstance sound = instance.GetComponent<SoundInstance>();
				if (sound)
				{
					sound.enabled = false;
				}
				audioSource.pitch = UnityEngine.Random.Range(source.EffectPitchMin, source.EffectPitchMax);
				audioSource.volume = a_volume;
				if (sound)
				{
					sound.enabled = true;
				}
			}
			a_effectSource.Playing.Add(instance);
		}
	}

	public void StopAll(EffectSource a_effectSource)
	{
		foreach (var instance in a_effectSource.Playing)
		{
			if (IsPlaying(instance))
			{
				ObjectUtils.Destroy(instance.gameObject);
			}
		}
		a_effectSource.Playing.Clear();
	}

	/// <summary>
	/// Still on its emitter, not destroyed nor back in its pool.
	/// </summary>
	private static bool IsPlaying(Transform a_instance)
	{
		return a_instance && a_instance.gameObject.active && a_instance.parent && !a_instance.parent.GetComponent<Pool>();
	}
}
