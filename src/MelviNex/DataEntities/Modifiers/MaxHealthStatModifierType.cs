/*
 * Scales a target's maximum health by adding a ratio to its max-health multiplier on Apply and
 * removing it on Revert. Apply leaves current health as it is.
 */
using UnityEngine;
using Core.Data.Annotations;
using Core.Data.Entities;

namespace MelviNex.DataEntities.Modifiers
{
	[DisplayName("Max Health Stat")]
	public class MaxHealthStatModifierType : ModifierType
	{
		[DisplayName("Health Ratio")]
		public float healthRatio = 0.1f;

		public override void Apply(Core.Data.Entities.Targetable target, Core.Data.Entities.Targetable source, Core.Types.IModifierContext a_context)
		{
			if (target == null || target.Destroyable == null) return;

			target.Destroyable.maxHealth.AddMultiplier(healthRatio);
		}

		public override void Revert(Core.Data.Entities.Targetable target, Core.Types.IModifierContext a_context)
		{
			if (target == null || target.Destroyable == null) return;

			target.Destroyable.maxHealth.RemoveMultiplier(healthRatio);
			// Removing a positive ratio lowers the maximum, so current health is clamped to it.
			// For example, health 110 with a new maximum of 100 becomes 100.
			target.Destroyable.health = Mathf.Min(target.Destroyable.health, target.Destroyable.maxHealth);
		}

		public override string ToString()
		{
			return (healthRatio > 0 ? string.Format("{0:0}% increased maximum health", ((healthRatio) * 100)) : string.Format("{0:0}% decreased maximum health", ((-healthRatio) * 100)));
		}
	}
}
