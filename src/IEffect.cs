/*
 * Interfaces for sending named events with a source and volume, and for exposing a pitch range.
 */
using UnityEngine;

public interface IEffect {
	void SendEvent(string a_event, EffectSource a_effectSource, float a_volume);
}

public interface IEffectSource {
	float EffectPitchMin {get;}
	float EffectPitchMax {get;}
}
