/*
 * Abstract base for every item. It holds type, name, icon, rarity, attributes and gold value,
 * derives identify time and hurry price from the gold value, and records identification as a UTC
 * tick count. Subclasses choose a component type through InstanceType, which Instantiate attaches
 * to a new Unity GameObject. A subclass that doesn't override InstanceType gets null from
 * Instantiate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.Data.Entities;
using MelviNex.DataEntities;
using UnityEngine;
using MelviNex.Services.Data;
using ItemType=MelviNex.DataEntities.ItemType;
using Core.Data.StateManager;
using JsonFx.Json;

namespace MelviNex.GameState.Entities
{
  [JsonPolymorphic]
  public abstract class ItemData : IEntityContainer, IMaintainable, IPurchasable
  {
    public List<EntityRef<ItemSlotType>> slots;
    public EntityRef<ItemType> itemType;
    public string name;
    public EntityRef<IconType> icon;
    public EntityRef<RarityType> rarity;
    public bool builtFromTemplate;
    public List<AttributeType> attributes = new List<AttributeType>();
    
    public int? goldValue { get; set; }

    public long? identUTCTicks { get; set; }

    [JsonIgnore]
    public DateTime? identUTCDate
    {
      get { 
        return (identUTCTicks != null) ? (DateTime?)new DateTime( identUTCTicks.Value, DateTimeKind.Utc ) : null;
      }
      set {
        if( value == null ) {
          identUTCTicks = null;
        } else {
          identUTCTicks = value.Value.Ticks;
        }
      }
    }
    
    public bool isIdentified {
      get {
        // Items whose rarity doesn't require identification count as identified from the start;
        // all others need the date set by Identify.
        return (rarity != null && rarity.hasValue && rarity.entity.requiresIdent == false) || identUTCDate != null;
      }
    }
    
    public int identPeriod {
      // Scales the gold value by the configured multiplier and truncates the result. Gold 60 with
      // a multiplier of 1.5 gives 90 seconds, and an item with no gold value gives 0.
      get { return goldValue != null ? (int)((float)goldValue.Value * GameProperties.Instance.item.identifySecondsMultiplier ) : 0; }
    }
    
    public int hurryGold {
      get { return goldValue != null ? (int)((float)goldValue.Value * GameProperties.Instance.item.identifyHurryMultiplier ) : 0; }
    }

    protected ItemData( EntityRef<ItemType> itemType, string name, RarityType rarity, IEnumerable<EntityRef<AttributeType>> attributes )
		{
      this.itemType = itemType;
      this.name = name;
      this.icon = itemType.entity.icon;
      this.rarity = rarity != null ? rarity : null;
      
      // Each attribute that carries a modifier adds its own gold value plus the base type gold
      // times baseCostMultiplier. Example: base 10, multiplier 2 and two such attributes worth 5
      // each give 10 + 25 + 25 = 60. Attributes without a modifier add no gold and are not stored.
      if( attributes != null )
      {
        // Calculate Gold based on attributes
        int totalGold = itemType.entity.goldValue;
        int addedGold = totalGold;
        int multiplier = GameProperties.Instance.item.baseCostMultiplier;

        foreach( var attr in attributes )
        {
          if( attr.entity.modifier != null )
          {
            addedGold += attr.entity.goldValue + totalGold * multiplier;
            this.attributes.Add( attr.entity );
          }
        }
        // Negative totals are clamped to zero.
        this.goldValue = (addedGold > 0) ? addedGold : 0;
      } else {
        goldValue = itemType.entity.goldValue;
      }
    }

    protected ItemData()
    {
      
    }
    
    public string stockId {
      get { return name; }	
    }
    
    public string stockType {
      get { 
        // Combines the rarity and item type ids; it is empty when the rarity is missing or
        // unresolved.
        return (rarity != null && rarity.hasValue ) ? rarity.entityId + "_" + itemType.entityId + "_Item" : string.Empty;
      }	
    }
                                                                                
    public void Identify()
    {
      identUTCDate = Env.Clock.UtcNow;
    }

    public override string ToString()
    {
      return name;
    }

    public virtual bool PerformMaintenance()
    {
      if( rarity == null || rarity.isValidAndHasValue == false ) {
        Env.Logger.LogWarning( "Equipment Data broken link to Rarity Type" );
        return false;
      }
      return true;
    }


    public virtual Type InstanceType
    {
      get {
        return null;
      }
    }

    /// <summary>
    /// The new GameObject takes the item's name, and the component receives this item, its type and
    /// the modifiers of its stored attributes.
    /// </summary>
    public Item Instantiate()
    {
      if( InstanceType != null )
      {
        var obj = new GameObject(name);
        var i = obj.AddComponent(InstanceType) as Item;
        i.ItemData = this;
        i.ItemType = itemType;
        i.Modifiers = attributes.Select( a => a.modifier ).ToList();

        return i;
      }
      else
      {
        return null;
      }
    }
  }
}
