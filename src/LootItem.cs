using MelviNex.GameState.Entities;

/// <summary>
/// An item pickup.
/// </summary>
public class LootItem : Loot
{
	public ItemData Item { get; set; }
}
