/*
 * Spice that scales the stew's gold budget by a multiplier.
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
  [DisplayName("Gold Bonus")]
  public class GoldBonusSpiceType : SpiceType 
  {
    [DisplayName("Multiplier")]
    public float multiplier; 

    
    public GoldBonusSpiceType(){}

    public override void AddToStew(QuestStew stew)
    {
      // The int cast drops the fraction. A budget of 150 with multiplier 1.5 becomes 225, and 101
      // with 0.5 becomes 50.
      stew.goldBudget = (int)(stew.goldBudget * multiplier);
    }
  }
}
