/*
 * Filters armour entries to those whose level lies between minLevel and maxLevel, both included.
 * The result is evaluated lazily.
 */
using System.Collections.Generic;
using System.Linq;
using MelviNex.DataEntities;

namespace MelviNex.Filters
{
	public static class ArmourFilters
	{
		public static IEnumerable<ArmourType> InLevelRange (this IEnumerable<ArmourType> list, int minLevel, int maxLevel)
		{
			return list.Where(m => m.level >= minLevel && m.level <= maxLevel );
		}
  }
}
