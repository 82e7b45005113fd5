using System;
using UnityEngine;

/// <summary>
/// A model's named effect events ("start", "crit", "ressurect", "damage_inc" and the data's
/// effect names), played for an EffectSource with a pitch between pitchMin and pitchMax.
/// </summary>
public class EffectSet : MonoBehaviour, IEffect
{
	public float pitchMin = 1.0f;
	public float pitchMax = 1.0f;

	public void Init()
	{
		throw new NotImplementedException("effects (issue 13)");
	}

	public void SendEvent(string a_event, EffectSource a_effectSource, float a_volume)
	{
		throw new NotImplementedException("effects (issue 13)");
	}

	public void StopAll(EffectSource a_effectSource)
	{
		throw new NotImplementedException("effects (issue 13)");
	}
}
