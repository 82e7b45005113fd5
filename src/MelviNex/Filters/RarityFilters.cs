/*
 * Helpers that split a set of rarities into the trash one, the common one and all others.
 */
using System.Collections.Generic;
using System.Linq;
using MelviNex.DataEntities;

namespace MelviNex.Filters
{
    public static class RarityFilters
    {
        public static RarityType Trash(this IEnumerable<RarityType> list)
        {
            // Returns the first rarity flagged as trash, or null when none is flagged.
            return list.Where(r => r.isTrash).FirstOrDefault();
        }

        public static RarityType Common(this IEnumerable<RarityType> list)
        {
            return list.Where(r => r.isCommon).FirstOrDefault();
        }

        public static List<RarityType> Rest(this IEnumerable<RarityType> list)
        {
            // Keeps only rarities with neither flag set, and copies them into a new list right
            // away.
            return list.Where(r => !(r.isCommon || r.isTrash)).ToList();
        }
    }
}
