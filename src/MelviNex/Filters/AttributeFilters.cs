/*
 * Extensions over attribute data. They filter by allowed item category, inclusive level range and
 * trash or reserved flags. TakeAttributes merges prefix and suffix pools into up to quantity
 * attributes, with no repeats and no two sharing a non-null category. The filters are lazy Where
 * clauses, while TakeAttributes copies its inputs into lists before it picks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelviNex.DataEntities;
using Core.Helpers;
using MelviNex.DataEntities.Attributes;

namespace MelviNex.Filters
{
  public static class AttributeFilters
  {
    public static IEnumerable<AttributeType> ForItemCategory (this IEnumerable<AttributeType> list, ItemCategoryType itemCategory)
    {
      // Keeps attributes whose allowedItems list has an entry whose entity equals itemCategory.
      return list.Where(m => m.allowedItems.Any(i => i.entity == itemCategory));
    }

    public static IEnumerable<Core.Data.Entities.EntityRef<AttributeType>> ForItemCategory (this IEnumerable<Core.Data.Entities.EntityRef<AttributeType>> list, ItemCategoryType itemCategory)
    {
      // hasValue is tested first, so entity is read only for references that are set.
      return list.Where(m => m.hasValue && m.entity.allowedItems.Any(i => i.entity == itemCategory ));
    }

    public static IEnumerable<AttributeType> InLevelRange (this IEnumerable<AttributeType> list, int minLevel, int maxLevel)
    {
      return list.Where(m => m.level >= minLevel && m.level <= maxLevel );
    }

    public static IEnumerable<AttributeType> IsNotTrash (this IEnumerable<AttributeType> list)
    {
      return list.Where(m => !m.isTrash );
    }

    public static IEnumerable<AttributeType> IsNotReserved (this IEnumerable<AttributeType> list)
    {
      return list.Where(m => !m.isReserved );
    }

    public static IEnumerable<AttributeType> IsTrash (this IEnumerable<AttributeType> list)
    {
      return list.Where(m => m.isTrash );
    }


    /// <summary>
    /// Builds up to quantity attributes. It takes one from a randomly chosen side, then one from
    /// the other side with an unused category, then fills from both sides in shuffled order. An
    /// empty chosen side is replaced by the other side.
    /// </summary>
    public static IEnumerable<AttributeType> TakeAttributes(this IEnumerable<PrefixAttributeType> prefixes, IEnumerable<SuffixAttributeType> suffixes, int quantity)
    {
      IEnumerable<AttributeType> prefixesA = prefixes.Cast<AttributeType>();
		  IEnumerable<AttributeType> suffixesA = suffixes.Cast<AttributeType>();

		  int side = Core.Helpers.Math.RandomInRange(0,1);
      // ToList takes a fixed snapshot of the chosen side, so the Count check and indexing below
      // work on stable data.
      var list = (side == 0 ? prefixesA : suffixesA).ToList();
      if (list.Count == 0) {
        side = 1 - side;
        list = (side == 0 ? prefixesA : suffixesA).ToList();
      }
		  var otherList = (side == 0 ? suffixesA : prefixesA).ToList();
		
		  List<AttributeType> finalList = new List<AttributeType>(quantity);
		
		
		  int first = 0; // Always add at least this.
		  // The prefix and suffix pools must not both be empty, or this indexer throws
		  // ArgumentOutOfRangeException.
		  finalList.Add(list[first]);
		  if (finalList.Count == quantity) {
			  return finalList;
      }
        
		  // Find an attribute from the other side.
		  int oppositeIndex = otherList.FindIndex(sa => 
        sa.category == null || 
        finalList.All(a => a.category != sa.category)
      );
		  if (oppositeIndex != -1) {
			  finalList.Add(otherList[oppositeIndex]);
      }

        // Union removes repeats from the merged pools, which are then shuffled once. The fill loop
        // walks this fixed order.
        List<AttributeType> uniqueList = Core.Helpers.Math.Shuffle(list.Union(otherList)).ToList();
		  int other = 0;
		  while (finalList.Count < quantity)
          {
            // The search resumes at the last hit, because finalList only grows, so earlier rejects
            // stay rejected. For example, in the pool [A(fire), B(fire), C(none)] with A already
            // taken, the search skips B and takes C. A result of -1 ends the loop early.
            other = uniqueList.FindIndex(other, fa => !finalList.Contains(fa) && (fa.category == null || finalList.All(a => a.category != fa.category)));

            if(other != -1)
			        finalList.Add(uniqueList[other]);
              else
                break;
          }
		  return finalList;
    }
  }
}
