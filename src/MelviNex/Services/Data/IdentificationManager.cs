/*
 * Exposes the active character's blacksmith identify slots by index, and moves items between those
 * slots and the stash. Each call reads the current profile through Core.Service.Data.GameState, so
 * changing the active character changes which slots and stash are used. Most methods fetch a slot
 * with GetSlot and pass the work to that IdentifySlotData. The stash variants check stash space
 * before collecting, and remove an item from the stash only after it has been submitted.
 */
using MelviNex.GameState.Entities;
using System;

namespace MelviNex.Services.Data
{
	public class IdentificationManager
	{
		private void SetSlot(int slot, IdentifySlotData data)
		{
			Core.Service.Data.GameState.Profile.activeCharacter.blacksmith.identifySlots[slot] = data;
		}

		public IdentifySlotData GetSlot(int slot)
		{
			// An index outside the list gives null rather than throwing, but the accessors below
			// use the result without a check, so callers must pass an index in range.
			if (slot < 0 || slot >= Core.Service.Data.GameState.Profile.activeCharacter.blacksmith.identifySlots.Count)
			{
				return null;
			}
			return Core.Service.Data.GameState.Profile.activeCharacter.blacksmith.identifySlots[slot];
		}

		public bool IsLocked(int slot)
		{
			return !GetSlot(slot).isUnlocked;
		}

		public bool IsAvailable(int slot)
		{
			return GetSlot(slot).isAvailable;
		}

		public bool IsIdentified(int slot)
		{
			return GetSlot(slot).isIdentified;
		}

		public ItemData Collect(int identifySlot)
		{
			return GetSlot(identifySlot).Collect();
		}

		public ItemData CollectIntoStash(int identifySlot, int pageIndex, int slotIndex)
		{
			// The emptiness check comes before Collect, so nothing is collected when the target
			// stash cell is occupied.
			if (!Core.Service.Data.GameState.Profile.activeCharacter.stash.isSlotEmpty(pageIndex, slotIndex))
			{
				Core.Env.Logger.LogWarning("Cannot collect non-empty slot");
				return null;
			}
			ItemData itemData = GetSlot(identifySlot).Collect();
			if (!Core.Service.Data.GameState.Profile.activeCharacter.stash.Add(itemData, pageIndex, slotIndex))
			{
				return null;
			}
			return itemData;
		}

		public ItemData CollectIntoStash(int identifySlot)
		{
			if (Core.Service.Data.GameState.Profile.activeCharacter.stash.isFull)
			{
				Core.Env.Logger.LogWarning("Cannot collect while stash is full");
				return null;
			}
			ItemData itemData = GetSlot(identifySlot).Collect();
			// A null from Collect is not added to the stash, and null is returned as is.
			if (itemData != null)
			{
				Core.Service.Data.GameState.Profile.activeCharacter.stash.Add(itemData);
			}
			return itemData;
		}

		public int? TimeRemaining(int slot)
		{
			return GetSlot(slot).timeRemaining;
		}

		public int? HurryGold(int slot)
		{
			return GetSlot(slot).hurryGold;
		}

		public bool Submit(int slot, ItemData item)
		{
			// item.name is read here, so item must be non-null.
			Core.Env.Logger.Log("Putting " + item.name + " in slot " + slot);
			if (!GetSlot(slot).Submit(item))
			{
				return false;
			}
			return true;
		}

		public bool SubmitFromStash(int slot, ItemData item)
		{
			if (Submit(slot, item))
			{
				// The item leaves the stash only after Submit succeeds, so a refused submit leaves
				// it in place.
				Core.Service.Data.GameState.Profile.activeCharacter.stash.Remove(item);
				return true;
			}
			return false;
		}

		public int? FindAvailableSlot()
		{
			// Returns the first available index: slots with isAvailable false, true, true give 1;
			// null when none are available.
			for (int i = 0; i < Core.Service.Data.GameState.Profile.activeCharacter.blacksmith.identifySlots.Count; i++)
			{
				if (Core.Service.Data.GameState.Profile.activeCharacter.blacksmith.identifySlots[i].isAvailable)
				{
					return i;
				}
			}
			return null;
		}

		public float GetProgress(int slot)
		{
			return GetSlot(slot).GetProgress();
		}

		public ItemData GetItem(int slot)
		{
			return GetSlot(slot).item;
		}

		public void UnlockSlot(int slot)
		{
			GetSlot(slot).Unlock();
		}

		public void UnlockNextSlot()
		{
			Core.Service.Data.GameState.Profile.activeCharacter.blacksmith.UnlockNextSlot();
		}

		public int GetPremiumPurchaseIndex(int slotIndex)
		{
			// With two unlocked classes, slotIndex 3 gives 2; with one or none it stays 3.
			if (Core.Service.Data.GameState.Profile.unlockedClasses.Count <= 1)
			{
				return slotIndex;
			}
			return slotIndex - 1;
		}

		public bool IsItemInAnySlot(ItemData a_item)
		{
			foreach (IdentifySlotData identifySlot in Core.Service.Data.GameState.Profile.activeCharacter.blacksmith.identifySlots)
			{
				// The object casts force a reference comparison, so only this exact instance
				// matches, not a distinct item with equal contents.
				if ((object)identifySlot.item == (object)a_item)
				{
					return true;
				}
			}
			return false;
		}
	}
}
