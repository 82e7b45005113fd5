using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Provides the set of states available for an actor.
/// </summary>
public class ActorStateSet : MonoBehaviour
{
	private Dictionary<string, ActorState> m_states = new Dictionary<string, ActorState>();

	public ActorState FindState(string stateName)
	{
		ActorState state;
		// An unknown name returns null rather than throwing.
		return m_states.TryGetValue(stateName, out state) ? state : null;
	}

	public Actor Actor
	{
		// Blindly propagate the actor reference to all states.
		set
		{
			foreach (var kv in m_states)
				kv.Value.Actor = value;
		}
	}

	void Awake ()
	{
		// States on this object and its active children are collected; with a duplicate stateName
		// the last one found wins.
		var states = GetComponentsInChildren<ActorState>();
		foreach (var state in states)
			m_states[state.stateName] = state;
	}
}
