/*
 * Tracks the items equipped on a character, with each item recording the slots it occupies. Adding
 * copies the given slot list onto the item and appends the item. Removing drops the item and
 * clears its slots. Lookup returns the first item whose slot list contains the requested slot
 * type. Maintenance strips null items and items that fail their own checks, yet always reports
 * success itself.
 */
using System;
using System.Collections.Generic;
using Core.Data;
using Core.Data.Entities;
using JsonFx.Json;
using MelviNex.DataEntities;
using MelviNex.DataEntities.Modifiers;
using MelviNex.GameState;

namespace MelviNex.GameState.Entities {
    [Serializable]
    public class PaperDollData : IEntityContainer, Core.Data.StateManager.IMaintainable {
        // -------------
        public List<ItemData>      items = new List<ItemData>();

        // -------------
        public ItemData GetItem( ItemSlotType slotType ) {
            // If two items list the same slot, the one added earlier is returned.
            return items.Find(
                i => i.slots.Find( s => s.entity == slotType )
                        != null
            );
        }

        //------------
        public void AddItem( ItemData item, List<EntityRef<ItemSlotType>> slots ) {            
            item.slots =  new List<EntityRef<ItemSlotType>>( slots );
            items.Add( item );
        }

        //------------
        public void RemoveItem( ItemData item ) {
            items.Remove( item );
            item.slots = null;
        }

        //------------
        public bool PerformMaintenance() {
            if ( items == null ) items = new List<ItemData>();
            // The index advances only when nothing was removed, so the item that shifts down into
            // position i is checked next.
            for( int i = 0; i < items.Count; ) {
                if ( items[i] == null || !items[i].PerformMaintenance() ) {
                    Core.Env.Logger.LogWarning( "Failed to validate item in paperdoll: " + items[i] );
                    items.RemoveAt( i );
                } else {
                    ++i;
                }
            }
            return true;
        }
    }
}
