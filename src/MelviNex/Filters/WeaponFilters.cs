/*
 * Filter that keeps weapons whose level falls within a closed range.
 */
using System.Collections.Generic;
using System.Linq;
using MelviNex.DataEntities;

namespace MelviNex.Filters
{
    public static class WeaponFilters
    {
        public static IEnumerable<WeaponType> InLevelRange(this IEnumerable<WeaponType> list,
                                                            int minLevel,
                                                            int maxLevel)
        {
            // Both bounds are inclusive: min 3 and max 5 keep levels 3, 4 and 5. If min is greater
            // than max, nothing is kept.
            return list.Where(m => m.level >= minLevel && m.level <= maxLevel);
        }
    }
}
