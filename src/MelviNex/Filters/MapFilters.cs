/*
 * Extension method that picks a map from a sequence by passing it to Core.Helpers.Math.Random.
 */
using System;
using System.Collections.Generic;
using Core;
using MelviNex.GameState.Entities;
using MelviNex.DataEntities;

namespace MelviNex.Filters
{
	public static class MapFilters
	{
		public static MapType SelectForQuests(this IEnumerable<MapType> list, ICollection<QuestType> quests)
		{
			return Core.Helpers.Math.Random(list);
		}
	}
}
