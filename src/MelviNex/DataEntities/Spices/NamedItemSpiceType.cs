/*
 * Spice that builds one specific item template through the item factory and adds the result to the
 * stew's item list.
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
  [DisplayName("Named Item")]
  public class NamedItemSpiceType : SpiceType 
  {
    [DisplayName("Named Item")]
    public EntityRef<ItemTemplateType> namedItem;


    public NamedItemSpiceType(){}

    public override void AddToStew(QuestStew stew)
    {
      // When the build returns null, the code logs this spice's id and the template id, and the
      // stew is left unchanged.
      var item = Service.Data.ItemFactory.BuildItem(namedItem);
      if (item != null)
      {
        stew.items.Add(item);
      }
      else
      {
        Env.Logger.LogError("No item built! " + entityId + " : " + namedItem.entityId);
      }
    }
  }
}
