using System.Collections.Generic;
using UnityEngine;
using MelviNex.DataEntities;
using MelviNex.GameState.Entities;

/// <summary>
/// Holds the loot of a chest, a breakable or a spawned actor, and drops it when its Destroyable
/// dies or its Interactable is used (opened).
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

	/// <summary>
	/// Gold and consumables (up to each one's maximum) go straight to the player; the items, and a
	/// health potion by chance, drop to the ground around the lootable. The loot is then empty.
	/// </summary>
	public void Drop()
	{
		Player player = Player.Instance;
		if (player != null)
		{
			if (m_gold > 0)
			{
				player.Inventory.Gold += m_gold;
				if (FloatingTextManager.Instance != null)
				{
					FloatingTextManager.Instance.Create(FloatingText.Category.PlayerGold, transform.position).Text = m_gold.ToString();
				}
			}
			foreach (var consumable in m_consumables)
			{
				ConsumableData stack = player.Inventory.ConsumableData.Find(c => c.type.entity == consumable);
				if (stack == null)
				{
					stack = new ConsumableData { type = consumable };
					player.Inventory.AddConsumable(stack);
				}
				stack.quantity = Mathf.Min(stack.quantity + 1, consumable.maximum);
			}
		}

		m_items.ForEach(i => LootManager.Instance.DropItem(i, transform.position));
		LootManager.Instance.RollHealthPotion(transform.position);

		m_items.Clear();
		m_gold = 0;
		m_consumables.Clear();
	}

	void Start()
	{
		Destroyable destroyable = GetComponent<Destroyable>();
		if (destroyable != null)
		{
			destroyable.OnDie += OnDie;
		}

		Interactable interactable = GetComponent<Interactable>();
		if (interactable != null)
		{
			interactable.OnInteractableEvent += OnInteracted;
		}
	}

	void OnDie(Destroyable a_destroyable)
	{
		a_destroyable.OnDie -= OnDie;
		Drop();
	}

	void OnInteracted(Interactable a_interactable)
	{
		a_interactable.OnInteractableEvent -= OnInteracted;
		Drop();
	}
}
