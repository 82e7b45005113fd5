using System.Collections.Generic;
using MelviNex.DataEntities;
using MelviNex.GameState.Entities;

/// <summary>
/// Something the quest's loot is spread over: a Lootable in a room, or an actor queued on a spawn
/// point. The weights set its share of the items and gold.
/// </summary>
public interface ILootable
{
	List<ItemData> Items { get; }
	int Gold { get; }
	List<ConsumableType> Consumables { get; }
	float ItemWeight { get; }
	float GoldWeight { get; }
	bool QuestItem { get; }

	void SetHasQuestItem(bool hasQuestItem);
	void AddItem(ItemData a_item);
	void AddGold(int a_gold);
	void AddConsumable(ConsumableType a_consumable);
}
