/*
 * Holds one extension over actor category sequences that takes a quest collection and a maximum.
 */
using System.Collections.Generic;
using MelviNex.DataEntities;

namespace MelviNex.Filters
{
  public static class ActorCategoryFilters
  {

    public static IEnumerable<ActorCategoryType> SelectForQuests(this IEnumerable<ActorCategoryType> list, ICollection<QuestType> quests, int max)
    {
      return list;
    }

  }
}
