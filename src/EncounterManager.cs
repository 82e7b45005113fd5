/*
 * Each frame it runs every registered encounter's Update and passes each completed encounter on to
 * the quest. Encounters register themselves from their constructor, so one built while Instance is
 * null is never added, never runs and never reports completion.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Map-scene singleton that holds the encounters placed in the map and runs them every frame.
/// </summary>
public class EncounterManager : MonoBehaviour
{
	private static EncounterManager m_instance;
	private List<Encounter> m_encounters = new List<Encounter>();

	public static EncounterManager Instance
	{
		get { return m_instance; }
	}

	public IEnumerable<Encounter> Encounters
	{
		get { return m_encounters; }
	}

	public void AddEncounter(Encounter a_encounter)
	{
		m_encounters.Add(a_encounter);
		a_encounter.OnEncounterCompleteEvent += OnEncounterComplete;
	}

	void Update()
	{
		// A copy is walked, so the list can gain encounters while one of them updates without
		// breaking the loop.
		foreach (var encounter in m_encounters.ToArray())
		{
			encounter.Update();
		}
	}

	void OnEncounterComplete(Encounter a_encounter)
	{
		if (Quest.Instance != null)
		{
			Quest.Instance.OnEncounterInstanceComplete(a_encounter);
		}
	}

	void Awake()
	{
		m_instance = this;
	}

	void OnDestroy()
	{
		m_instance = null;
	}
}
