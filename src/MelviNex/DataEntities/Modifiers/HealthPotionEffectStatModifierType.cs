/*
 * Adjusts how much health potions restore for a player by adding an offset to the target's Player
 * component on Apply and removing the same offset on Revert. Each method looks the component up
 * anew, so the target must still carry it at Revert for the offset to come off.
 */
using UnityEngine;
using Core.Data.Annotations;
using Core.Data.Entities;

namespace MelviNex.DataEntities.Modifiers
{
	[DisplayName("Health Potion Effect Stat")]
	public class HealthPotionEffectStatModifierType : ModifierType
	{
		[DisplayName("Health Potion Effect")]
		public float healthPotionEffect = 0.1f;

		public override void Apply(Core.Data.Entities.Targetable target, Core.Data.Entities.Targetable source, Core.Types.IModifierContext a_context)
		{
			if (target == null || target.GetComponent<Player>() == null) return;

			target.GetComponent<Player>().potionEffectOffset.AddOffset(healthPotionEffect);
		}

		public override void Revert(Core.Data.Entities.Targetable target, Core.Types.IModifierContext a_context)
		{
			if (target == null || target.GetComponent<Player>() == null) return;

			target.GetComponent<Player>().potionEffectOffset.RemoveOffset(healthPotionEffect);
		}
		
		public override string ToString()
		{
			// A value of -0.1 reads as "10% reduced health from health potions".
			return (healthPotionEffect > 0 ? string.Format("{0:0}% increased health from health potions", ((healthPotionEffect) * 100)) : string.Format("{0:0}% reduced health from health potions", ((-healthPotionEffect) * 100)));
		}
	}
}
