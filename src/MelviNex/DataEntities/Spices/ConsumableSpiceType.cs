/*
 * Spice that adds a random number of consumables of one tier to a stew. It picks each consumable
 * separately from the consumable data set.
 */
using System;
using System.Linq;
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
  [DisplayName("Consumable")]
  public class ConsumableSpiceType : SpiceType 
  {
    [DisplayName("Tier")]
    public int tier;
    [DisplayName("Count Minimum")]
    public int countMinimum;
    [DisplayName("Count Maximum")]
    public int countMaximum;    
    
    public ConsumableSpiceType(){}

    public override void AddToStew(QuestStew stew)
    {
      // The count comes from RandomInRange over the minimum and maximum fields. When the count is
      // zero or below, the loop adds nothing.
      int count = Core.Helpers.Math.RandomInRange(countMinimum, countMaximum);
      for(int i = 0 ; i < count ; i ++) 
      {
        // Each pass filters the whole data set by tier again and picks from it with no check
        // against earlier picks, so a consumable can be added more than once. A null pick is
        // logged, not added.
        var item = Core.Helpers.Math.Random(Env.DataSet.GetSet<ConsumableType>().Where(c => c.tier == tier));
        if (item != null)
        {
          stew.consumables.Add(item);
        }
        else
        {
          Env.Logger.LogError("No consumable of required tier! " + entityId + " : " + tier);
        }
      }
    }
  }
}
