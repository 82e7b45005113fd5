/*
 * Lazy encounter filters by inclusive level range, by deck flag, and by allowed and blocked actor
 * category lists compared through entity ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Helpers;
using Core.Data.Entities;
using MelviNex.DataEntities;

namespace MelviNex.Filters
{
	public static class EncounterFilters
	{

		public static IEnumerable<EncounterType> InLevelRange (this IEnumerable<EncounterType> list, int minLevel, int maxLevel)
		{
			return list.Where(e => e.level >= minLevel && e.level <= maxLevel);
		}
		
		public static IEnumerable<EncounterType> IsDeckEncounter (this IEnumerable<EncounterType> list)
		{
			return list.Where(e => e.isDeckEncounter);
		}
		
    public static IEnumerable<EncounterType> WithActorCategories (this IEnumerable<EncounterType> list, IEnumerable<EntityRef<ActorCategoryType>> whitelist, IEnumerable<EntityRef<ActorCategoryType>> blackList)
		{
			var categoryIds = whitelist.Select(e => e.entityId);
			var categoryIdsExclude = blackList.Select(e => e.entityId);
			// Every actor's category must be in the whitelist and absent from the blacklist. An
			// encounter with no actors passes, while an empty whitelist rejects any encounter that
			// has actors. Both id lists stay deferred and are re-enumerated on each Contains call.
			return list.Where(e => e.actors.All(a => categoryIds.Contains(a.entity.category.entityId) && !categoryIdsExclude.Contains(a.entity.category.entityId)));
		}
	}
}
