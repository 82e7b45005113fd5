using MelviNex.GameState.Entities;

/// <summary>
/// An item pickup. It goes into the player's quest stash, and stays on the ground while the
/// stash is full.
/// </summary>
public class LootItem : Loot
{
	public ItemData Item { get; set; }

	protected override bool PickUp(Player a_player)
	{
		return a_player.Inventory.Stash.AddLoot(Item);
	}
}
