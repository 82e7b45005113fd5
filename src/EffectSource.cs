using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The handle an emitter (an actor or item model) passes with its effect events: who plays them,
/// in which pitch range, and the effect instances it has running.
/// </summary>
public class EffectSource
{
	private IEffectSource m_source;
	private List<Transform> m_playing = new List<Transform>();

	public EffectSource(IEffectSource a_source)
	{
		m_source = a_source;
	}

	public IEffectSource Source
	{
		get { return m_source; }
	}

	public List<Transform> Playing
	{
		get { return m_playing; }
	}
}
