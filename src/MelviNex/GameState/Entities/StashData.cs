/*
 * Models a paged item stash: StashData owns pages, each page owns a list of slots, and each slot
 * holds at most one ItemData. A page is unlocked once it carries an unlock timestamp. Only
 * unlocked pages accept items through Add or count as free space, and index lookups return null
 * for out-of-range pages or slots. Free-space searches walk pages in order and then slots in
 * order, so items fill the lowest free page and slot first. PerformMaintenance repairs loaded data
 * from the top down, padding pages and slots and dropping items that fail their own maintenance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.Data.Entities;
using Core.Data.StateManager;
using Core.Helpers;
using JsonFx.Json;
using MelviNex.DataEntities;
using MelviNex.GameState;
using MelviNex.GameState.Entities;

// ReSharper disable once CheckNamespace
namespace MelviNex.GameState.Entities
{
    public class StashData : IEntityContainer, IMaintainable
    {
        /// <summary>
        /// Fixed page count. The free-slot searches and GetTotalSlots iterate exactly this many
        /// indexes, not pages.Count.
        /// </summary>
        public static readonly int NumPages = 4;
        public List<StashPageData> pages = new List<StashPageData>();
        /// <summary>
        /// Counts only items added through AddLoot. Add and Remove leave it unchanged.
        /// </summary>
        public int foundItemCounter;

        /// <summary>
        /// Builds NumPages pages of PageSize empty slots and unlocks only page 0, so with the
        /// defaults 64 slots exist but GetTotalSlots reports 16.
        /// </summary>
        public void SetInitValues()
        {
            foundItemCounter = 0;

            pages = new List<StashPageData>();
            for (var i = 0; i < NumPages; i++)
            {
                var page = new StashPageData();
                page.SetInitValue();

                pages.Add(page);
            }

            pages[0].Unlock();
        }

        public bool PerformMaintenance()
        {
            if (pages == null)
            {
                pages = new List<StashPageData>();
            }

            // Padded pages start with empty slot lists and are locked. The per-page maintenance at
            // the end fills each one to PageSize, so this step must come before it. Pages beyond
            // NumPages are kept.
            if (pages.Count < NumPages)
            {
                var extraPages = NumPages - pages.Count;
                Env.Logger.LogWarning("Page count on Stash is too low - increasing by "+extraPages);

                for (var i = 0; i < extraPages; i++)
                {
                    pages.Add(new StashPageData());
                }
            }

            if (pages[0].isUnlocked == false)
            {
                pages[0].Unlock();
            }

            // Perform maintenance on each page
            pages.ForEach(p => p.PerformMaintenance());
            return true;
        }

        public StashPageData GetPage(int pageIndex)
        {
            if (pageIndex < 0 || pageIndex >= pages.Count)
            {
                return null;
            }

            return pages[pageIndex];
        }

        public StashSlotData GetSlot(int pageIndex, int slotIndex)
        {
            var page = GetPage(pageIndex);
            if (page == null)
            {
                return null;
            }

            if (slotIndex < 0 || slotIndex >= page.slots.Count)
            {
                return null;
            }

            return page.slots[slotIndex];
        }

        /// <summary>
        /// True when no unlocked page has an empty slot. Slots on locked pages never count as
        /// space.
        /// </summary>
        public bool isFull
        {
            get
            {
                return FindFreeSlot() == null;
            }
        }

        /// <summary>
        /// Unlocks the first locked page in list order, so pages unlock one after another. Once
        /// every page is unlocked, it returns false and changes nothing.
        /// </summary>
        public bool UnlockNextPage()
        {
            foreach (var page in pages)
            {
                if (page.isUnlocked == false)
                {
                    page.Unlock();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Collects items from occupied slots in page then slot order, including slots on locked
        /// pages.
        /// </summary>
        public IEnumerable<ItemData> GetAll()
        {
            var allItems = new List<ItemData>();
            foreach (var page in pages)
            {
                foreach (var slot in page.slots.Where(s => !s.isEmpty))
                {
                    allItems.Add(slot.item);
                }
            }

            return allItems;
        }

        /// <summary>
        /// Returns false for a missing or locked page as well as for a filled or out-of-range slot.
        /// </summary>
        public bool isSlotEmpty(int pageIndex, int slotIndex)
        {
            var page = GetPage(pageIndex);
            if (page == null || !page.isUnlocked)
            {
                return false;
            }

            var slot = GetSlot(pageIndex, slotIndex);
            return slot != null && slot.isEmpty;
        }

        private StashSlotData FindFreeSlot(int pageIndex)
        {
            var page = GetPage(pageIndex);
            if (page == null || !page.isUnlocked)
            {
                return null;
            }

            foreach (var slot in page.slots)
            {
                if (slot.isEmpty)
                {
                    return slot;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first empty slot across page indexes 0 to NumPages-1. For example, if page 0
        /// is full and page 1 is unlocked with slot 0 empty, it returns that slot.
        /// </summary>
        private StashSlotData FindFreeSlot()
        {
            for (var i = 0; i < NumPages; i++)
            {
                var slot = FindFreeSlot(i);
                if (slot != null)
                {
                    return slot;
                }
            }

            return null;
        }

        public int FindFreeSlotIndex(int pageIndex)
        {
            var page = GetPage(pageIndex);
            if (page == null || !page.isUnlocked)
            {
                return -1;
            }

            return page.slots.FindIndex(s => s.isEmpty);
        }

        /// <summary>
        /// On success, pageIndex and slotIndex name the first free slot in page order. On failure,
        /// pageIndex ends at NumPages and slotIndex holds -1.
        /// </summary>
        public bool FindFreeSlotIndex(out int pageIndex, out int slotIndex)
        {
            pageIndex = slotIndex = 0;
            while(pageIndex < NumPages)
            {
                slotIndex = FindFreeSlotIndex(pageIndex);
                if (slotIndex != -1)
                {
                    return true;
                }

                pageIndex++;
            }

            return false;
        }

        /// <summary>
        /// Returns the first slot, in page then slot order, whose item compares == to the given
        /// one.
        /// </summary>
        private StashSlotData FindSlot(ItemData item)
        {
            foreach (var page in pages)
            {
                var slot = page.slots.Where(s => s.item == item).FirstOrDefault();
                if (slot != null)
                {
                    return slot;
                }
            }

            return null;
        }

        /// <summary>
        /// Fills only an existing empty slot on an unlocked page. An occupied slot yields false
        /// rather than being overwritten.
        /// </summary>
        public bool Add(ItemData item, int pageIndex, int slotIndex)
        {
            var page = GetPage(pageIndex);
            if (page == null || !page.isUnlocked)
            {
                return false;
            }

            var slot = GetSlot(pageIndex, slotIndex);
            if (slot == null || !slot.isEmpty)
            {
                return false;
            }

            return slot.Set(item);
        }

        public bool Add(ItemData item)
        {
            var slot = FindFreeSlot();
            if (slot == null)
            {
                return false;
            }

            return slot.Set(item);
        }

        /// <summary>
        /// Adds the item like Add and increments foundItemCounter only when placement succeeds.
        /// </summary>
        public bool AddLoot(ItemData item)
        {
            if (Add(item))
            {
                foundItemCounter++;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Page lock state is not checked here, so items can be taken from locked pages.
        /// </summary>
        public ItemData Remove(int pageIndex, int slotIndex)
        {
            var slot = GetSlot(pageIndex, slotIndex);
            if (slot == null || slot.isEmpty)
            {
                return null;
            }

            return slot.Remove();
        }

        public bool Remove(ItemData item)
        {
            var slot = FindSlot(item);
            if (slot == null || slot.isEmpty)
            {
                Env.Logger.LogWarning("Could not find "+item.name+" in stash");
                return false;
            }

            return slot.Remove() != null;
        }

        /// <summary>
        /// Sums slot counts of the unlocked pages among the first NumPages entries. After
        /// maintenance, two unlocked 16-slot pages give 32.
        /// </summary>
        public int GetTotalSlots()
        {
            var total = 0;

            for (var i = 0; i < NumPages; i++)
            {
                if (pages[i].isUnlocked)
                {
                    total += pages[i].slots.Count;
                }
            }

            return total;
        }

        public int NumberOfUnlockedPages
        {
            get
            {
                return pages.Count(p => p.isUnlocked);
            }
        }

        /// <summary>
        /// For the bank, the index drops by one when the profile has more than one unlocked class.
        /// With two classes, page 2 maps to 1; with one class, it stays 2.
        /// </summary>
        public int GetPremiumPurchaseIndex(int pageIndex, bool isBank)
        {
            if (isBank)
            {
                return (Service.Data.GameState.Profile.unlockedClasses.Count > 1) ? pageIndex - 1 : pageIndex;
            }

            return pageIndex;
        }

        /// <summary>
        /// Resets the target, then mirrors the unlock state and slot contents of each unlocked
        /// source page whose index also exists in the target. Locked source pages are skipped, and
        /// the target's foundItemCounter stays at zero.
        /// </summary>
        public void CopyTo(StashData a_to)
        {
            a_to.SetInitValues();
            
            for (var i = 0; i < pages.Count && i < a_to.pages.Count; i ++)
            {
                if (pages[i].isUnlocked)
                {
                    var page = a_to.pages[i];
                    if (page.isUnlocked == false)
                    {
                        page.Unlock();
                    }

                    for (var j = 0; j < pages[i].slots.Count; j ++)
                    {
                        var slot = GetSlot(i, j);
                        var item = slot.item;
                        // An empty source slot passes a null item, which Set stores into the empty
                        // target slot, leaving it empty.
                        a_to.Add(item, i, j);
                    }
                }
            }
        }
    }

    public class StashPageData : IEntityContainer, IMaintainable
    {
        public static readonly int PageSize = 16;
        public List<StashSlotData> slots = new List<StashSlotData>();
        /// <summary>
        /// Persisted unlock time. The DateTime wrapper below is JsonIgnore'd, so only these ticks
        /// are serialized, and null means locked.
        /// </summary>
        public long? unlockedDateUTCTicks { get; set; }

        [JsonIgnore]
        public DateTime? unlockedDateUTC
        {
            get { return unlockedDateUTCTicks == null ? (DateTime?) null : new DateTime(unlockedDateUTCTicks.Value, DateTimeKind.Utc); }
            set
            {
                if (value == null)
                {
                    unlockedDateUTCTicks = null;
                }
                else
                {
                    unlockedDateUTCTicks = value.Value.Ticks;
                }
            }
        }

        public bool isUnlocked
        {
            get { return unlockedDateUTC != null; }
        }

        /// <summary>
        /// Calling this on an unlocked page overwrites the earlier unlock time.
        /// </summary>
        public void Unlock()
        {
            unlockedDateUTC = Env.Clock.UtcNow;
        }

        /// <summary>
        /// The index only feeds the reporting event, which is sent before the time is stamped.
        /// </summary>
        public void Unlock(int index)
        {
            Env.Reporting.Event(ReportingEvents.UnlockStashPageSuccessful, ReportingArgs.StashPageIndex, Convert.ToString(index));
            Unlock();
        }

        public bool PerformMaintenance()
        {
            if (slots == null)
            {
                slots = new List<StashSlotData>();
            }

            // Nulls are dropped first so the size check and the per-slot maintenance see only real
            // slots.
            var count = slots.RemoveAll(s => s == null);
            if (count > 0)
            {
                Env.Logger.LogWarning("Removed " + count + " null slot(s) in the Stash Page");
            }

            // Pads to PageSize, so a page loaded with 10 slots gains 6. Larger pages are left as
            // they are.
            if (slots.Count < PageSize)
            {
                var extraSlots = PageSize - slots.Count;
                Env.Logger.LogWarning("Slot count on page is too low - increasing by " + extraSlots);

                for (var i = 0; i < extraSlots; i++)
                {
                    slots.Add( new StashSlotData() );
                }
            }

            // Perform maintenance on each slot
            slots.ForEach(s => s.PerformMaintenance());
            return true;
        }

        /// <summary>
        /// Replaces the slots with PageSize empty ones but leaves the unlock time as it is.
        /// </summary>
        internal void SetInitValue()
        {
            slots = new List<StashSlotData>();

            for (var i = 0; i < PageSize; i++)
            {
                slots.Add(new StashSlotData());
            }
        }
    }

    public class StashSlotData : IEntityContainer, IMaintainable
    {
        public ItemData item;

        public ItemData Remove()
        {
            if (isEmpty)
            {
                Env.Logger.LogWarning("Attempting to remove on an empty slot");
                return null;
            }

            var removedItem = item;
            item = null;

            return removedItem;
        }

        /// <summary>
        /// Refuses to overwrite an occupied slot.
        /// </summary>
        public bool Set(ItemData itemData)
        {
            if (isEmpty == false)
            {
                return false;
            }

            item = itemData;
            return true;
        }

        public bool PerformMaintenance()
        {
            // An item that fails its own maintenance is discarded. The slot itself always reports
            // success.
            if (item != null && !item.PerformMaintenance())
            {
                Env.Logger.LogWarning("Removing invalid item from slot");
                item = null;
            }

            return true;
        }

        public bool isEmpty
        {
            get { return item == null; }
        }
    }
}
