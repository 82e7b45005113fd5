/*
 * Holds the store's pages, each pairing an item category with items for sale, plus the time the
 * store was last populated. That time is persisted as UTC ticks behind a JsonIgnore'd DateTime
 * wrapper. isExpired checks it against the configured restock period. PerformMaintenance clamps
 * the time, creates a missing page list and prunes invalid items from each page.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Core;
using Core.Data.Entities;
using Core.Data.StateManager;
using Core.Helpers;
using JsonFx.Json;
using MelviNex.DataEntities;
using MelviNex.GameState.Entities;

namespace MelviNex.GameState.Entities
{
    public class StoreData : IEntityContainer, IMaintainable
    {
        public static readonly int StoreSize = 5;
        public List<StorePageData> pages = new List<StorePageData>();
        public long? lastPopulateUTCTicks;

        [JsonIgnore]
        public DateTime? lastPopulateUTC
        {
            get { return lastPopulateUTCTicks == null ? (DateTime?) null : new DateTime(lastPopulateUTCTicks.Value, DateTimeKind.Utc); }
            set
            {
                if (value == null)
                {
                    lastPopulateUTCTicks = null;
                }
                else
                {
                    lastPopulateUTCTicks = value.Value.Ticks;
                }
            }
        }

        public bool isExpired
        {
            get
            {
                // Passes the populate time and the configured restock period to Tasks.isReady.
                // After PerformMaintenance, the time is never null.
                return Tasks.isReady( lastPopulateUTC, GameProperties.Instance.store.restockPeriod);
            }
        }

        public void AddPage(StorePageData page)
        {
            pages.Add(page);
        }

        public StorePageData GetPage(int pageIndex)
        {
            if (pageIndex < 0 || pageIndex >= pages.Count)
            {
                return null;
            }

            return pages[pageIndex];
        }

        public ItemData GetItem(int pageIndex, int itemIndex)
        {
            var page = GetPage(pageIndex);
            if (page == null)
            {
                return null;
            }

            if (itemIndex < 0 || itemIndex >= page.items.Count)
            {
                return null;
            }

            return page.items[itemIndex];
        }

        public bool PerformMaintenance()
        {
            // A missing time, or one later than the clock, is set to now, so the restock period
            // never counts from the future.
            if (lastPopulateUTC == null)
            {
                lastPopulateUTC = Env.Clock.UtcNow;
            } else if (lastPopulateUTC > Env.Clock.UtcNow)
            {
                lastPopulateUTC = Env.Clock.UtcNow;
            }

            if (pages == null)
            {
                pages = new List<StorePageData>();
            }

            // Perform maintenance on each page
            pages.ForEach(p => p.PerformMaintenance());
            // Page results are ignored, so the store reports success even when pages dropped items
            // or lost their category.
            return true;
        }
    }

    public class StorePageData : IEntityContainer, IMaintainable
    {
        public static readonly int PageSize = 5;
        public EntityRef<ItemCategoryType> itemCategory;
        public List<ItemData> items;

        public bool PerformMaintenance()
        {
            var isValid = true;

            // An invalid category only marks the page invalid. The page and its items are still
            // kept and checked.
            if (itemCategory == null || !itemCategory.isValidAndHasValue)
            {
                Env.Logger.LogWarning("Item category no longer exists for store page");
                isValid = false;
            }

            if (items == null)
            {
                items = new List<ItemData>();
            }

            for (var i = 0; i < items.Count;) // NOTE: The increment is removed here
            {
                if (items[i] == null || !items[i].PerformMaintenance())
                {
                    Env.Logger.LogWarning("Failed to validate item in store");
                    isValid = false;
                    items.RemoveAt(i); // Remove here since iterating and index will change
                }
                else
                {
                    i++; // Increase index only when we don't remove
                }
            }

            // Returns false when the category is invalid or any item was removed. For example,
            // items [a, null, b] become [a, b] and the method returns false.
            return isValid;
        }
    }
}
