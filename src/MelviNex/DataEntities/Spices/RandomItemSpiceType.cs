/*
 * Spice that asks the item factory for a fixed number of items of one category and rarity. Each
 * item must fall within a level window around the stew character's level.
 */
using System;
using System.Xml.Serialization;

using Core;
using Core.Helpers;
using Core.Data.Entities;
using Core.Data.Annotations;
using MelviNex.GameState.Entities;
using MelviNex.Services.Data;

namespace MelviNex.DataEntities.Spices
{
  [Serializable]
  [DisplayName("Random Item")]
  public class RandomItemSpiceType : SpiceType 
  {
    /// <summary>
    /// Offsets from the character's level. Both default to 1, which gives a window one level either
    /// side.
    /// </summary>
    public class LevelRange : IEntityContainer
    {
      [DisplayName("Current Level Plus")]
      public int plus = 1; 
      [DisplayName("Current Level Minus")]
      public int minus = 1;
    }

    [DisplayName("Rarity")]
    public EntityRef<RarityType> rarity;
    [DisplayName("Item Category")]
    public EntityRef<ItemCategoryType> itemCategory;
    [DisplayName("Count")]
    public int count;
    [DisplayName("Item Level Range")]
    public LevelRange itemLevelRange = new LevelRange();

    
    public RandomItemSpiceType(){}

    public override void AddToStew(QuestStew stew)
    {
      for(int i = 0 ; i < count ; i ++) 
      {
        // For a level 10 character with the default offsets, the factory gets bounds 9 and 11.
        // Each item is built separately, and failed builds are only logged, so fewer than count
        // items may be added.
        var item = Service.Data.ItemFactory.BuildItem(itemCategory, rarity, stew.character.level - itemLevelRange.minus, stew.character.level + itemLevelRange.plus);
        if (item != null)
        {
          stew.items.Add(item);
        }
        else
        {
          Env.Logger.LogError("No item built! " + entityId + " : " + itemCategory.entityId + ", " + rarity.entityId);
        }
      }
    }
  }
}
