/*
 * Lazy filters over item templates by purchasable flag, item category and inclusive level range.
 * The last two are read through each template's itemType.
 */
using System.Collections.Generic;
using System.Linq;
using MelviNex.DataEntities;

namespace MelviNex.Filters
{
  public static class ItemTemplateFilters
  {
    public static IEnumerable<ItemTemplateType> GetAllPurchasable(this IEnumerable<ItemTemplateType> a_templates, bool purchasable)
    {
      // Matches templates whose purchasable flag equals the argument, so passing false returns the
      // ones that cannot be purchased.
      return a_templates.Where(a => a.purchasable == purchasable);
    }

    public static IEnumerable<ItemTemplateType> ForItemCategory(this IEnumerable<ItemTemplateType> list, ItemCategoryType itemCategory)
    {
      // Compares the template's item category with the argument using ==, through itemType, which
      // must be set on every template in the list.
      return list.Where(i => i.itemType.itemCategory == itemCategory);
    }
    
    public static IEnumerable<ItemTemplateType> InLevelRange(this IEnumerable<ItemTemplateType> list, int minLevel, int maxLevel)
    {
      return list.Where(i => i.itemType.level >= minLevel && i.itemType.level <= maxLevel);
    }
  }
}
