using System.Linq;
using MelviNex.DataEntities.Encounters;

/// <summary>
/// An encounter that releases its actors in waves of waveMin to waveMax actors. The next wave
/// starts once every actor of the last one has died.
/// </summary>
public class WaveEncounterInstance : Encounter
{
	WaveEncounterType m_waveEncounterType;
	int m_waveSize;
	int m_waveSpawned;

	public WaveEncounterInstance(WaveEncounterType a_encounterType, SpawnRoom a_spawnRoom)
		: base(a_encounterType, a_spawnRoom)
	{
		m_waveEncounterType = a_encounterType;
	}

	public override bool CanSpawn()
	{
		if (m_waveSpawned >= m_waveSize && !AliveActors.Any())
		{
			m_waveSize = UnityEngine.Random.Range(m_waveEncounterType.waveMin, m_waveEncounterType.waveMax + 1);
			m_waveSpawned = 0;
		}
		return m_waveSpawned < m_waveSize;
	}

	public override void AddActiveActor(Actor a_actor)
	{
		++m_waveSpawned;
		base.AddActiveActor(a_actor);
	}
}
