using System.Collections.Generic;
using System.Linq;
using Core.Data.Entities;
using MelviNex.DataEntities;
using MelviNex.GameState.Entities;
using MelviNex.Services.Data;

/// <summary>
/// The player's belongings during a quest: the equipped items with their slots, the consumables,
/// the in-game stash, and the gold and identify scrolls picked up. It is the player's wallet.
/// </summary>
public class PlayerInventory : ActorInventory, IWallet
{
	private StashData m_stash = new StashData();
	private List<ConsumableData> m_consumables = new List<ConsumableData>();

	public StashData Stash
	{
		get { return m_stash; }
	}

	public int Gold { get; set; }

	public int IdentifyScrolls { get; set; }

	int IWallet.gold
	{
		get { return Gold; }
		set { Gold = value; }
	}

	public List<ItemData> ItemData
	{
		get { return Items.Select(i => i.ItemData).ToList(); }
	}

	public List<ConsumableData> ConsumableData
	{
		get { return m_consumables; }
	}

	public void AddConsumable(ConsumableData a_consumable)
	{
		m_consumables.Add(a_consumable);
	}

	/// <summary>
	/// Equips the item in the given slots, as PaperDollData.AddItem does for the profile.
	/// </summary>
	public void AddItem(ItemData a_itemData, List<EntityRef<ItemSlotType>> a_slots)
	{
		a_itemData.slots = new List<EntityRef<ItemSlotType>>(a_slots);
		AddItem(a_itemData);
	}

	public ItemData GetItem(ItemSlotType a_slot)
	{
		return ItemData.Find(i => i.slots.Find(s => s.entity == a_slot) != null);
	}
}
