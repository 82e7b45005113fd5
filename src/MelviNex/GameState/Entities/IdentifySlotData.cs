/*
 * Models one timed identification slot. The slot must first be unlocked; it then accepts an item,
 * counts down that item's identify period and hands the item back once the period has passed.
 * Times are stored as UTC tick counts, and the DateTime properties are derived from them and
 * excluded from JSON. Submit schedules a local notification for the finish time, and Clear and
 * HurryIdentify cancel it, so localNotification must stay in step with those calls.
 */
using System;

using Core;
using Core.Data.Entities;
using Core.Data.StateManager;
using Core.Helpers;

using JsonFx.Json;

namespace MelviNex.GameState.Entities
{
  [System.Serializable]
  public class IdentifySlotData : IEntityContainer, IMaintainable
  {
    public enum SlotState {
      Locked,
      Available,
      Identified,
      Identifying,
      Unknown
    }
    
    public int? identPeriod;
    public int? hurryGold;
    public ItemData item;
    public string localNotification;

    public IdentifySlotData() {}

    public long? startTimeUTCTicks { get; set; }
    
    [JsonIgnore]
    public DateTime? startTimeUTC {
      get {
        return (startTimeUTCTicks != null) ? (DateTime?)(new DateTime( startTimeUTCTicks.Value, DateTimeKind.Utc )) : null;
      }
      set {
        if( value == null ) {
          startTimeUTCTicks = null;
        } else {
          startTimeUTCTicks = value.Value.Ticks;
        }
      }
    }

    public long? unlockedDateUTCTicks { get; set; }

    [JsonIgnore]
    public DateTime? unlockedDateUTC {
      get {
        return (unlockedDateUTCTicks != null) ? (DateTime?)(new DateTime( unlockedDateUTCTicks.Value, DateTimeKind.Utc )) : null;
      }
      set {
        if( value == null ) {
          unlockedDateUTCTicks = null;
        } else {
          unlockedDateUTCTicks = value.Value.Ticks;
        }
      }
    }
    
    // Lock icon on tab = Locked State
    public bool isUnlocked {
      get { return unlockedDateUTC != null; }
    }

    public void Unlock() {
      unlockedDateUTC = Env.Clock.UtcNow;
    }
    
    public bool isIdentified {
      get { return this.item != null && isUnlocked && Core.Helpers.Tasks.isReady(startTimeUTC, identPeriod); }
    }
    
    public bool isAvailable {
      get { return isUnlocked && item == null; }
    }
    
    public int? timeRemaining {
      get { return Core.Helpers.Tasks.timeRemaining(startTimeUTC, identPeriod); }
    }
    
    /// <summary>
    /// Accepts an item only in an unlocked, empty slot. It copies the item's current identify
    /// period and hurry price, so later changes to the item's gold value don't move the timer.
    /// </summary>
    public bool Submit(ItemData item) {
      if(! isAvailable) {
        return false;
      }
      
      this.item = item;
      this.identPeriod = item.identPeriod;
      this.hurryGold = item.hurryGold;
      
      startTimeUTC = Env.Clock.UtcNow;

      // The notification fires at local now plus the period in seconds. It is skipped when the
      // item already counts as identified at submission.
      if(! isIdentified ) {
        Notification notify = new Notification() {
          type = "identify",
          time = Env.Clock.Now.AddSeconds((double)this.identPeriod.Value),
          action = Service.GetLocalisedString("OK"),
          text = string.Format( Service.GetLocalisedString("IDENTIFIED_NOTIFICATION"), item.name )
        };
        
        this.localNotification = Env.LocalNotifier.scheduleLocalNotification ( notify );
      }
      return true;
    }
    
    /// <summary>
    /// Returns null until the period has passed. After that, it marks the item identified, empties
    /// the slot and returns that same object.
    /// </summary>
    public ItemData Collect() {
      if(! isIdentified) {
        return null;
      }
      
      ItemData collected = item;
      item.Identify();
      Clear();
      return collected;
    }
    
    /// <summary>
    /// Uses the item's current identify period rather than the stored one. For example, a 100
    /// second period with 25 seconds left gives 0.75.
    /// </summary>
    public float GetProgress() 
    {
      float progress = 0.0f;
      if( item != null )
      {
        progress = 1.0f - (float)timeRemaining.Value / (float)item.identPeriod;
      }
      return progress;
    }
    
    public bool PerformMaintenance()
    {
      if( item != null && item.PerformMaintenance() == false )
      {
        Env.Logger.LogWarning( "Missing Equipment Data in Ident Slot. Clearing item" );
        Clear();
      }

      return true;
    }

    public void ForceClear()
    {
      Clear();
    }

    void Clear() {
      item = null;
      startTimeUTC = null;
      identPeriod = null;
      
      if(! String.IsNullOrEmpty(this.localNotification)) {
        Env.LocalNotifier.removeNotification(this.localNotification);
        this.localNotification = null;
      }
    }

    /// <summary>
    /// Zeroes the period but keeps the start time, so the slot reads as identified and Collect can
    /// finish it; any pending notification is removed.
    /// </summary>
    public void HurryIdentify() {
      identPeriod = 0;

      if(! String.IsNullOrEmpty(this.localNotification)) {
        Env.LocalNotifier.removeNotification(this.localNotification);
        this.localNotification = null;
      }
    }
  }
}
