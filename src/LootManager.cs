using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MelviNex.GameState.Entities;
using MelviNex.Services.Data;

/// <summary>
/// Map-scene singleton that spreads the quest's loot over the map and drops the pickups.
/// </summary>
public class LootManager : MonoBehaviour
{
	[SerializeField] private LootItem m_lootItemPrefab;
	[SerializeField] private LootPotion m_lootPotionPrefab;
	/// <summary>
	/// The chance that a lootable also drops a health potion, before the player's offset.
	/// </summary>
	[SerializeField] private float m_healthPotionChance = 0.1f;
	/// <summary>
	/// Dropped pickups land this far around the lootable.
	/// </summary>
	[SerializeField] private float m_dropRadius = 1.0f;

	private static LootManager m_instance;

	public static LootManager Instance
	{
		get { return m_instance; }
	}

	/// <summary>
	/// Spreads the stew's items, consumables and gold budget over the rooms' lootables and the
	/// actors queued on their spawn points. Each item and consumable goes to one of them picked
	/// at random by item weight, lootables holding a quest item first served one item each; the
	/// gold is split in proportion to the gold weights, the remainder to the heaviest.
	/// </summary>
	public void PopulateMap(QuestStew a_stew)
	{
		var lootables = new List<ILootable>();
		foreach (SpawnRoom room in FindObjectsOfType(typeof(SpawnRoom)))
		{
			lootables.AddRange(room.Lootables.Cast<ILootable>());
			lootables.AddRange(room.SpawnPoints.SelectMany(p => p.QueuedActors).Cast<ILootable>());
		}

		var items = new Queue<ItemData>(a_stew.items);
		foreach (var lootable in lootables.Where(l => l.QuestItem))
		{
			if (items.Count > 0)
			{
				lootable.AddItem(items.Dequeue());
			}
		}

		var itemLootables = lootables.Where(l => l.ItemWeight > 0.0f).ToList();
		if (itemLootables.Count > 0)
		{
			foreach (var item in items)
			{
				PickByWeight(itemLootables, l => l.ItemWeight).AddItem(item);
			}
			foreach (var consumable in a_stew.consumables)
			{
				PickByWeight(itemLootables, l => l.ItemWeight).AddConsumable(consumable);
			}
		}
		else if (items.Count > 0 || a_stew.consumables.Count > 0)
		{
			Debug.LogWarning("No lootable takes items: " + items.Count + " items and " + a_stew.consumables.Count + " consumables are not placed");
		}

		var goldLootables = lootables.Where(l => l.GoldWeight > 0.0f).OrderByDescending(l => l.GoldWeight).ToList();
		float totalGoldWeight = goldLootables.Sum(l => l.GoldWeight);
		int goldLeft = a_stew.goldBudget;
		foreach (var lootable in goldLootables)
		{
			int gold = Mathf.FloorToInt(a_stew.goldBudget * lootable.GoldWeight / totalGoldWeight);
			lootable.AddGold(gold);
			goldLeft -= gold;
		}
		if (goldLootables.Count > 0 && goldLeft > 0)
		{
			goldLootables[0].AddGold(goldLeft);
		}
	}

	/// <summary>
	/// The pooled prefab that shows an item lying on the ground.
	/// </summary>
	public LootItem LootItemPrefab(ItemData a_item)
	{
		return m_lootItemPrefab;
	}

	public LootItem DropItem(ItemData a_item, Vector3 a_position)
	{
		LootItem loot = PoolManager.Instance[LootItemPrefab(a_item)].Get(DropPosition(a_position), Quaternion.identity) as LootItem;
		loot.Item = a_item;
		return loot;
	}

	/// <summary>
	/// Drops a health potion with the chance raised by the player's potion chance offset.
	/// </summary>
	public void RollHealthPotion(Vector3 a_position)
	{
		float chance = m_healthPotionChance + (Player.Instance != null ? (float)Player.Instance.potionChanceOffset : 0.0f);
		if (Random.value < chance)
		{
			PoolManager.Instance[m_lootPotionPrefab].Get(DropPosition(a_position), Quaternion.identity);
		}
	}

	Vector3 DropPosition(Vector3 a_position)
	{
		Vector2 offset = Random.insideUnitCircle * m_dropRadius;
		return a_position + new Vector3(offset.x, 0.0f, offset.y);
	}

	static ILootable PickByWeight(List<ILootable> a_lootables, System.Func<ILootable, float> a_weight)
	{
		float roll = Random.Range(0.0f, a_lootables.Sum(a_weight));
		foreach (var lootable in a_lootables)
		{
			roll -= a_weight(lootable);
			if (roll < 0.0f)
			{
				return lootable;
			}
		}
		return a_lootables[a_lootables.Count - 1];
	}

	void Awake()
	{
		m_instance = this;
	}

	void OnDestroy()
	{
		m_instance = null;
	}
}
