using UnityEngine;

/// <summary>
/// A health potion pickup. It heals healthRatio of the player's maximum health, raised by the
/// player's potion effect offset (0.1 heals 10% more), and stays on the ground while the player
/// is at full health.
/// </summary>
public class LootPotion : Loot
{
	public float healthRatio = 0.25f;

	protected override bool PickUp(Player a_player)
	{
		if (a_player.Destroyable.health >= a_player.Destroyable.maxHealth)
		{
			return false;
		}

		a_player.Destroyable.GiveHealthRatio(healthRatio * (1.0f + a_player.potionEffectOffset));
		if (a_player.OnCollectedHealthPotion != null)
		{
			a_player.OnCollectedHealthPotion(a_player, this);
		}
		return true;
	}
}
