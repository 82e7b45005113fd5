/*
 * Holds one character's saved progress and repairs it after loading. CompleteQuest raises xp and
 * calls IncrementLevel, which grants ability points and marks the store stale. UnlockAbility
 * spends those points. PopulateStore rebuilds the store pages from the class's allowed item
 * categories and the current level. PerformMaintenance is the load-time pass: it drops dangling
 * references, restores base abilities, rebuilds missing parts and regenerates the store when the
 * store can't be repaired. Most mutators bump transactionToken, which is excluded from JSON and so
 * starts again at zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.Data.Entities;
using Core.Data.StateManager;
using MelviNex.DataEntities;
using JsonFx.Json;

namespace MelviNex.GameState.Entities
{
  [Serializable]
  public class CharacterData : IEntityContainer, IMaintainable
  {
    [JsonIgnore]
    public int transactionToken = 0;
    public string name = "Unnamed";
    public EntityRef<ClassType> characterClass;
    public Difficulty difficulty;
    public int xp;
    public int level;
    /// <summary>
    /// Gold and ability points are each kept as two halves whose sum is the value. The halves are
    /// excluded from JSON, and the totals are exposed through the abilityPoints and gold properties
    /// below.
    /// </summary>
    [JsonIgnore]
    private int abilityPoints_raw = 0;
    [JsonIgnore]
    private int abilityPoints_random = 0;
    [JsonIgnore]
    private int gold_random = 0;
    [JsonIgnore]
    private int gold_raw = 0;
    public int identifyScrolls;
    public bool linearQuests;         // if false completing a quest will find a new quest, otherwise it is the next in the current chain
    public int linearQuestIndex;      // where to populate the linear quest
    public BlacksmithData blacksmith = new BlacksmithData();

    public StashData stash = new StashData();
    public PaperDollData paperDoll = new PaperDollData();
    public SummonsSlotData summonsSlot = new SummonsSlotData();
    public List<EntityRef<AbilityType>> abilities = new List<EntityRef<AbilityType>>();
    public List<QuestChainData> activeChains = new List<QuestChainData>();
    public StoreData store;
    public List<EntityRef<AbilityType>> newActiveAbilities = new List<EntityRef<AbilityType>>();
    public List<ConsumableData> consumables = new List<ConsumableData>();
    public List<EntityRef<RewardType>> rewards = new List<EntityRef<RewardType>>();
    public int levelUpToken = 0;
    public int xpUpToken = 0;
    private string skin;

    public int abilityPoints {
      get {
        return abilityPoints_raw + abilityPoints_random;
      }

      // Each set draws a fresh random half and stores the remainder, so neither field alone holds
      // the total. For example, setting 5 with a draw of 1200 stores raw -1195 and random 1200,
      // which read back as 5. The abilityPoints-- and ++ calls go through get and then set, so
      // they also redraw the split.
      set {
        abilityPoints_random = Env.Random.Range( 0, short.MaxValue );
        abilityPoints_raw = value - abilityPoints_random;
      }
    }

    public int gold {
      get {
        return gold_raw + gold_random;
      }

      // Same split as abilityPoints: the total is raw plus random, and each write rerolls both
      // parts.
      set {
        gold_random = Env.Random.Range( 0, short.MaxValue );
        gold_raw = value - gold_random;
      }
    }

    /// <summary>
    /// The first read while unset falls back to the class's default skin and caches that string. If
    /// the class has no default skin, the result stays null. characterClass must resolve for this
    /// to work.
    /// </summary>
    public string Skin {
      get {
        if( skin == null && characterClass.entity.defaultSkin != null )
        {
          skin = characterClass.entity.defaultSkin.entity.skin;
        }
        return skin;
      }
      set { skin = value; }
    }

    public int GetConsumableQuantity( ConsumableType a_type )
    {
      var consumable = consumables.FirstOrDefault( c => c.type == a_type );
      return (consumable != null ? consumable.quantity : 0);
    }

    /// <summary>
    /// Merges into an existing stack of the same type, capped at that type's maximum. A type not
    /// yet held is added as the passed object itself, without the cap. Example: holding 8 with a
    /// maximum of 10, adding 5 leaves 10.
    /// </summary>
    public void AddConsumable( ConsumableData a_consumableData )
    {
      var consumable = consumables.FirstOrDefault( c => c.type == a_consumableData.type );
      if( consumable != null )
      {
        consumable.quantity = Math.Min( consumable.quantity + a_consumableData.quantity, consumable.type.entity.maximum );
      }
      else
      {
        consumables.Add( a_consumableData );
      }
    }

    /// <summary>
    /// Spends one ability point per unlock, and throws before changing anything when no points are
    /// left.
    /// </summary>
    public void UnlockAbility( AbilityType a_abilityType )
    {
      // ability points check server side
      if( abilityPoints <= 0 )
      {
        throw new Exception( "Ability unlocked without any ability points to spend!" );
      }

      abilities.Add( a_abilityType );
      abilityPoints--;

      // Only non-passive abilities are queued in newActiveAbilities; passives go only into
      // abilities.
      if( a_abilityType.category != AbilityCategory.Passive )
      {
        newActiveAbilities.Add( a_abilityType );
      }

      transactionToken++;
    }

    /// <summary>
    /// Raises the level by one, grants one ability point and bumps levelUpToken. The curve lookup
    /// uses the new level minus one, so going from level 1 to 2 reads curve[1]; the level must stay
    /// within the curve's length.
    /// </summary>
    public void IncrementLevel()
    {
      level++;
      abilityPoints++;
      levelUpToken++;

      int key = GameProperties.Instance.xp.curve[ level - 1 ].key;

      // When a level is granted without enough xp, xp is lifted to the new level's threshold so xp
      // and level stay consistent; xp is never lowered here.
      if( xp < key )
      {
        xp = key;
      }

      if( store != null )
      {
        store.lastPopulateUTC = DateTime.MinValue;      // if item level goes up then we need to get new items
      }
    }

    /// <summary>
    /// Each completed quest adds exactly one xp, then levels up as many times as the curve allows.
    /// </summary>
    public void CompleteQuest()
    {
      xp++;
      xpUpToken++;

      // The last curve index whose key is at most xp equals the level reached minus one. Example:
      // with keys 0, 3, 7 and xp now 3, the index is 1, so the required level is 2, and a level 1
      // character gains one level.
      int requiredLevel = GameProperties.Instance.xp.curve.FindLastIndex( c => c.key <= xp );
      if( requiredLevel != -1 )
      {
        // A change of zero or less means the character is already at or above that level, and no
        // level is removed.
        int change = (requiredLevel + 1) - level;

        if( change > 0 )
        {
          for( int i = 0; i < change; ++i )
          {
            // Each step reports its own level-up event with the level just reached.
            IncrementLevel();

            Env.Reporting.Event( ReportingEvents.CharacterLevelUp, ReportingArgs.CharacterLevel, level.ToString() );
          }
        }
      }
      transactionToken++;
    }

    /// <summary>
    /// Replaces the whole store with fresh pages, one per distinct item category the class allows,
    /// and stamps the populate time once all pages are built.
    /// </summary>
    public void PopulateStore()
    {
      Env.Logger.Log( "Populating Store" );

      store = new StoreData();
      
      // Create one page for each item category type for each character class
      foreach( var userAllowedItems in characterClass.entity.items ) {
        EntityRef<ItemCategoryType> pageType = userAllowedItems.itemCategory;
        
        // dont create duplicates
        if( store.pages.Any( p => p.itemCategory == pageType ) ) {
          continue;
        }
        
        // add a few purchasable templates
        List<ItemData> items = new List<ItemData>();

        // Candidates are purchasable templates of this category whose level range matches level -
        // 1 to level.
        List<ItemTemplateType> availableTemplates = Filters.ItemTemplateFilters.GetAllPurchasable( Filters.ItemTemplateFilters.InLevelRange( Filters.ItemTemplateFilters.ForItemCategory( Env.DataSet.GetSet<ItemTemplateType>(), pageType ), level - 1, level ), purchasable: true ).ToList();

        var shuffledTemplates = Core.Helpers.Math.Shuffle( availableTemplates );

        // Takes at most maxTemplates of the shuffled templates, or fewer when fewer qualify.
        int toTake = shuffledTemplates.Count() < GameProperties.Instance.store.maxTemplates ? shuffledTemplates.Count() : GameProperties.Instance.store.maxTemplates;
        
        for( int i = 0; i < toTake; i++ ) {
          items.Add( shuffledTemplates.ElementAt( i ).BuildItem() );
        }
        
        // add a few dynamic items to ensure x number of each rarity for the player

        List<ItemData> addThese = new List<ItemData>();

        // Generated items use rarities that are neither trash nor barred from the store. If none
        // qualify, the modulo below divides by zero and throws to the caller.
        var shuffled = Core.Helpers.Math.Shuffle( Env.DataSet.GetSet<RarityType>().
          Where( r => !r.isTrash && r.inStore ) );
        
        // Generated items fill the page up to PageSize. With 3 templates and a page size of 8 it
        // builds 5; when templates already fill the page it builds none.
        int numItems = StorePageData.PageSize - items.Count();

        for( int i = 0; i < numItems; ++i )
        {
          RarityType rarity = shuffled.ElementAt( i % shuffled.Count() );      // just reuse the rarity a few times if we run out

          // Item level and attribute level are each drawn from a window around the character
          // level, set by the configured minus and plus offsets.
          ItemData anItem = Core.Service.Data.ItemFactory.BuildItem( 
            pageType, 
            rarity, 
            this.level - GameProperties.Instance.store.levelRange.minus, 
            this.level + GameProperties.Instance.store.levelRange.plus, 
            this.level - GameProperties.Instance.store.attributeRange.minus, 
            this.level + GameProperties.Instance.store.attributeRange.plus );

          // A null result from the factory is skipped, so a page can end up shorter than PageSize.
          if (anItem != null)
          {
            anItem.Identify();	// immediately identify it so that it appears without a timer
            addThese.Add( anItem );
          }
        }

        // Templates stay first in shuffled order, and generated items follow, most valuable first.
        items.AddRange( addThese.OrderByDescending( i => i.goldValue ) );
        
        StorePageData pageData = new StorePageData {
          itemCategory = pageType,
          items = items
        };
        store.AddPage( pageData );
      }

      // IncrementLevel resets this timestamp to DateTime.MinValue to mark the store stale.
      store.lastPopulateUTC = Env.Clock.UtcNow;

      transactionToken++;
	}
    
    public bool HasAbility( EntityRef<AbilityType> a_abilityType )
    {
      return abilities.Contains( a_abilityType );
    }

    /// <summary>
    /// An item can be equipped only when it is identified, its type level is not above the
    /// character level, and the class has an allowed entry for its item category.
    /// </summary>
    public bool CanEquip( ItemData a_item )
    {
      if( a_item.isIdentified == false )
      {
        return false;
      }

      if( a_item.itemType.entity.level > level )
      {
        return false;
      }

      // find the appropriate class entry that has json data for the slots
      ClassType.AllowedItem allowedItem = characterClass.entity.items.Find( i => i.itemCategory == a_item.itemType.entity.itemCategory );
      if( allowedItem == null )
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Returns the slot list of the class entry that matches the item's category and also includes
    /// a_slot, or null when no entry does. The list returned is the class entry's own list, not a
    /// copy.
    /// </summary>
    public List<EntityRef<ItemSlotType>> GetEquipSlots( ItemData a_item, ItemSlotType a_slot )
    {
      // find the appropriate class entry that has json data for the slots
      var allowedItem = characterClass.entity.items.FirstOrDefault( i => i.slots.Contains( a_slot ) && i.itemCategory == a_item.itemType.entity.itemCategory );

      return (allowedItem != null ? allowedItem.slots : null);
    }

    public void ResetXPLevelTokens()
    {
      xpUpToken = 0;
      levelUpToken = 0;
    }

    /// <summary>
    /// Returns false only when the character class no longer resolves. Every other problem is
    /// repaired in place, and the method then returns true.
    /// </summary>
    public bool PerformMaintenance()
    {
      // Checked first because every later step reads characterClass.entity.
      if( characterClass == null || characterClass.isValidAndHasValue == false )
      {
        Env.Logger.LogWarning( "Character no longer points to valid character class " + (characterClass == null ? "NULL" : characterClass.entityId ));
        return false;
      }

      // blacksmith reset
      if( blacksmith == null )
      {
        blacksmith = new BlacksmithData();
      }
      blacksmith.PerformMaintenance();

      if( stash == null )
      {
        stash = new StashData();
      }
      stash.PerformMaintenance();

      // paperDoll is used without a null check here, unlike blacksmith and stash, which are
      // recreated when missing.
      paperDoll.PerformMaintenance();

      // fix up items of paperdoll
      foreach( ItemData item in paperDoll.items )
      {
        // if items no longer reference the original enum AND we can find a reference ourselves
        if( item.slots == null || item.slots.Count == 0 )
        {
          // try to find the class allowed entry that references it
          var allowed = characterClass.entity.items.FirstOrDefault( i => i.itemCategory == item.itemType.entity.itemCategory );
          if( allowed != null )
          {
            // Copies the class's slot list so the item does not share that list with the class
            // data.
            item.slots = new List<EntityRef<ItemSlotType>>( allowed.slots );
          }
        }
      }

      int numRemoved = 0;

      if( abilities == null ) {
        abilities = new List<EntityRef<AbilityType>>();
      } else {
        // this is unusual, if we move the ability stone to a higher level (like between betas)
        numRemoved = abilities.RemoveAll(a => a == null || a.hasValue == false);
        if( numRemoved > 0 ) {
          Env.Logger.LogWarning( "Removed " + numRemoved + " invalid abilities from " + name );
        }
      }

      // Base abilities of the class are re-added when missing, matched by resolved entity, so the
      // removal above can't strip them for good.
      if( characterClass.entity.baseAbilities != null && characterClass.entity.baseAbilities.Count > 0 )
      {
        foreach( EntityRef<AbilityType> baseAbility in characterClass.entity.baseAbilities )
        {
          if( abilities.Find( a => a.entity == baseAbility.entity ) == null )
          {
            Env.Logger.Log( "Restoring base ability: " + baseAbility );
            abilities.Add( baseAbility );
          }
        }
      }


      if( activeChains == null ) {
        activeChains = new List<QuestChainData>();
      } else {
        // Chains, and later consumables, are dropped when null or when their own maintenance
        // reports them broken, and the count is logged.
        numRemoved = activeChains.RemoveAll(e => e == null || e.PerformMaintenance() == false);
        if( numRemoved > 0 )
          Env.Logger.LogWarning( "Removed " + numRemoved + " invalid quest chains from " + name );
      }
      
      // store - if we have a store and it finds the character class, we need to repopulate
      if( store == null || store.PerformMaintenance() == false )
      {
        Env.Logger.Log( "Setting up store for character: " + name );
        // A failure while building the store is logged and swallowed, so maintenance still returns
        // true with whatever PopulateStore built before the failure.
        try 
        {
          PopulateStore();
        }
        catch ( Exception )
        {
          Env.Logger.LogError( "Error populating store" );
        }
      }
      else
      {
        // On this path the store's maintenance runs a second time, after the check above has
        // already run it once.
        store.PerformMaintenance();
      }

      // fix consumables
      if( consumables == null )
      {
        consumables = new List<ConsumableData>();
      }
      else
      {
        numRemoved = consumables.RemoveAll(c => c == null || c.PerformMaintenance() == false);
        if( numRemoved > 0 )
          Env.Logger.LogWarning( "Removed " + numRemoved + " invalid consumables from " + name );
      }

      // make sure characters have the new summons slot - should not need this once we go live and have pre-existing characters
      if( summonsSlot == null )
      {
        Env.Logger.LogWarning("Character has missing summons slot, creating now");
        summonsSlot = new SummonsSlotData();
      }
      else
      {
        summonsSlot.PerformMaintenance();
      }

      // start new characters off with an immediate summons so that the UI is not blank
      if( summonsSlot.isEmpty )
      {
        // Runs after every other repair, since it is handed the whole character.
        Core.Service.Data.SummonsManager.SelectNewImmediateSummons(this);
      }

      return true;
    }
    
    /// <summary>
    /// Single-use rewards are refused once held. Other rewards can be added repeatedly, so rewards
    /// may contain duplicates.
    /// </summary>
    public bool GiveReward( RewardType a_rewardType )
    {
      if( a_rewardType.singleUse == true && rewards.Contains( a_rewardType ) )
      {
        return false;
      }
      Env.Logger.Log( "Adding " + a_rewardType.entityId + " reward to character" );
      rewards.Add( a_rewardType );
      return true;
    }

    public bool HasReward( RewardType a_rewardType )
    {
      return rewards.Contains( a_rewardType );
    }
  }
}
