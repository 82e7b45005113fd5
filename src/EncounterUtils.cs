using System;
using System.Collections.Generic;
using System.Linq;
using MelviNex.DataEntities;

public static class EncounterUtils
{
	/// <summary>
	/// Picks one spawn point from available for each actor, in the actors' order. A point fits an
	/// actor when its spawnRole is the actor's role and its overrideActorCategory is empty or names
	/// the actor's category; a point that names the category is preferred. The picked points are
	/// removed from available, but for a wave, whose waves all spawn at the same points. Returns
	/// null, leaving available as it was, if an actor has no fitting point left.
	/// </summary>
	public static List<EncounterSpawnPoint> GetSpawnPointsForEncounterActors(List<ActorType> actors, ref List<EncounterSpawnPoint> available, bool isWave)
	{
		var remaining = new List<EncounterSpawnPoint>(available);
		var spawns = new List<EncounterSpawnPoint>();

		foreach (var actor in actors)
		{
			string category = actor.category.entityId;
			var fitting = remaining.Where(p => p.spawnRole == actor.role && (string.IsNullOrEmpty(p.overrideActorCategory) || string.Equals(p.overrideActorCategory, category, StringComparison.OrdinalIgnoreCase)));
			var spawn = fitting.FirstOrDefault(p => !string.IsNullOrEmpty(p.overrideActorCategory)) ?? fitting.FirstOrDefault();
			if (spawn == null)
			{
				return null;
			}

			remaining.Remove(spawn);
			spawns.Add(spawn);
		}

		if (!isWave)
		{
			available = remaining;
		}
		return spawns;
	}
}
