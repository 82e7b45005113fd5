using System.Collections.Generic;
using UnityEngine;
using MelviNex.DataEntities;
using MelviNex.GameState.Entities;

/// <summary>
/// Holds the loot of a chest, a breakable or a spawned actor.
/// </summary>
public class Lootable : MonoBehaviour, ILootable
{
	public float itemWeight;
	public float goldWeight;

	List<ItemData> m_items = new List<ItemData>();
	int m_gold = 0;
	List<ConsumableType> m_consumables = new List<ConsumableType>();
	bool m_hasQuestItem = false;

	public List<ItemData> Items { get { return m_items; } }
	public int Gold { get { return m_gold; } }
	public List<ConsumableType> Consumables { get { return m_consumables; } }
	public float ItemWeight { get { return itemWeight; } }
	public float GoldWeight { get { return goldWeight; } }
	public bool QuestItem { get { return m_hasQuestItem; } }

	public void SetHasQuestItem(bool hasQuestItem)
	{
		m_hasQuestItem = hasQuestItem;
	}

	public void AddItem(ItemData a_item)
	{
		m_items.Add(a_item);
	}

	public void AddGold(int a_gold)
	{
		m_gold += a_gold;
	}

	public void AddConsumable(ConsumableType a_consumable)
	{
		m_consumables.Add(a_consumable);
	}
}
