using System;
using MelviNex.DataEntities.Encounters;

/// <summary>
/// An encounter that releases its actors in waves of waveMin to waveMax actors.
/// </summary>
public class WaveEncounterInstance : Encounter
{
	public WaveEncounterInstance(WaveEncounterType a_encounterType, SpawnRoom a_spawnRoom)
		: base(a_encounterType, a_spawnRoom)
	{
	}

	public override bool CanSpawn()
	{
		throw new NotImplementedException("wave spawning (issue 14)");
	}
}
