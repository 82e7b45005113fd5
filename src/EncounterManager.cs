using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Map-scene singleton that holds the encounters placed in the map.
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
