/*
 * LINQ extensions that narrow actor sequences by an inclusive level range or by category entity
 * id, and pick one random actor that meets both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Helpers;
using MelviNex.DataEntities;

namespace MelviNex.Filters
{
  public static class ActorFilters
  {
    public static IEnumerable<ActorType> GetAllInRange(this IEnumerable<ActorType> list, int minLevel, int maxLevel)
    {
      return list.Where(a => a.level >= minLevel && a.level <= maxLevel);
    }

    public static IEnumerable<ActorType> GetAllByCategory(this IEnumerable<ActorType> list, ActorCategoryType category)
    {
      return list.Where(a => a.category.entityId == category.entityId);
    }

    /// <summary>
    /// A null category skips the category filter, so only the level range applies.
    /// </summary>
    public static ActorType SelectRandomInRange(this IEnumerable<ActorType> list, ActorCategoryType category, int minLevel, int maxLevel)
    {
      var byLevel = list.GetAllInRange(minLevel, maxLevel);
      if (category != null)
      {
        byLevel = byLevel.Where(a => a.category.entityId == category.entityId);
      }
      // Returns null when nothing matches. Count() runs the deferred filters once, and Math.Random
      // then reads the sequence again.
      if (byLevel.Count() == 0) {
        return null;
      }
      return Core.Helpers.Math.Random(byLevel);
    }
  }
}
