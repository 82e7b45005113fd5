/*
 * LINQ extension filters that narrow a sequence of quest chains for one character. Each filter
 * wraps Where, so they can be chained in any order. Nothing is evaluated until the result is
 * enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using MelviNex.DataEntities;
using MelviNex.GameState.Entities;

namespace MelviNex.Filters
{
    public static class QuestChainFilters
    {
        public static IEnumerable<QuestChainType> HasQuests(this IEnumerable<QuestChainType> list)
        {
            // Keeps chains whose quests collection has at least one entry, so a chain with zero
            // quests is dropped.
            return list.Where( e => e.quests.Count > 0 );

        }

        public static IEnumerable<QuestChainType> InLevelRange(this IEnumerable<QuestChainType> list, int level)
        {
            return list.Where(e => e.isInLevelRange(level));
        }

        public static IEnumerable<QuestChainType> IsNotActiveChain(this IEnumerable<QuestChainType> list, CharacterData character)
        {
            // A chain is excluded when any of the character's active chains has the same entityId.
            // The character's list is read at enumeration time, not when the filter is built.
            return list.Where(e => !(character.activeChains.Any(u => u.questChain.entityId == e.entityId)));
        }

        public static IEnumerable<QuestChainType> MeetsClassRestriction(this IEnumerable<QuestChainType> list,
                                                                         ClassType characterClass)
        {
            // A missing restriction reference, or one with no value, counts as unrestricted.
            // Otherwise the restriction's entityId must equal the character class's entityId.
            return list.Where(e => e.classRestriction == null || !e.classRestriction.hasValue || e.classRestriction.entityId == characterClass.entityId);
        }
    }
}
