/*
 * Abstract base for spice entries. Each subclass implements AddToStew to change a QuestStew in its
 * own way, and the base shows itself as its entity id.
 */
using System;
using System.Xml.Serialization;
using JsonFx.Json;
using Core;
using Core.Helpers;
using Core.Data.Entities;
using Core.Data.Annotations;
using MelviNex.GameState.Entities;
using MelviNex.Services.Data;

namespace MelviNex.DataEntities
{
  [Serializable]
  [DisplayName("Spices")]
  [JsonPolymorphicAttribute]
  public abstract class SpiceType : RootEntity 
  {
    public abstract void AddToStew(QuestStew stew);
    
    protected SpiceType()
    {
      
    }

    public override string ToString()
    {
      return entityId;
    }
  }
}
