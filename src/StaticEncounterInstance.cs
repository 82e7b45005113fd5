using MelviNex.DataEntities;

/// <summary>
/// An encounter whose actors are all queued at once, one on each of its spawn points.
/// </summary>
public class StaticEncounterInstance : Encounter
{
	public StaticEncounterInstance(EncounterType a_encounterType, SpawnRoom a_spawnRoom)
		: base(a_encounterType, a_spawnRoom)
	{
	}

	/// <summary>
	/// Every actor has a spawn point of its own, so none waits for another.
	/// </summary>
	public override bool CanSpawn()
	{
		return true;
	}
}
