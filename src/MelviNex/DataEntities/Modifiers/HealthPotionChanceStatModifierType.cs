/*
 * Adjusts a player's chance of health potion drops by adding a flat offset to the Player component
 * on the target when applied and removing the same offset on revert. Targets without a Player
 * component are skipped.
 */
using UnityEngine;
using Core.Data.Annotations;
using Core.Data.Entities;

namespace MelviNex.DataEntities.Modifiers
{
	[DisplayName("Health Potion Chance Stat")]
	public class HealthPotionChanceStatModifierType : ModifierType
	{
		[DisplayName("Health Potion Chance")]
		public float healthPotionChance = 0.1f;

		public override void Apply(Core.Data.Entities.Targetable target, Core.Data.Entities.Targetable source, Core.Types.IModifierContext a_context)
		{
			if (target == null || target.GetComponent<Player>() == null) return;

			target.GetComponent<Player>().potionChanceOffset.AddOffset(healthPotionChance);
		}

		public override void Revert(Core.Data.Entities.Targetable target, Core.Types.IModifierContext a_context)
		{
			if (target == null || target.GetComponent<Player>() == null) return;

			target.GetComponent<Player>().potionChanceOffset.RemoveOffset(healthPotionChance);
		}

		public override string ToString()
		{
			// The default 0.1 reads as "10% increased chance of health potion drops".
			return (healthPotionChance > 0 ? string.Format("{0:0}% increased chance of health potion drops", ((healthPotionChance) * 100)) : string.Format("{0:0}% reduced chance of health potion drops", ((-healthPotionChance) * 100)));
		}
	}
}
