/*
 * Changes how much power abilities cost by adding a ratio to the abilities component's cost
 * multiplier on Apply and removing it on Revert. The default is negative, so an unedited instance
 * makes abilities cheaper.
 */
using UnityEngine;
using Core.Data.Annotations;
using Core.Data.Entities;

namespace MelviNex.DataEntities.Modifiers
{
	[DisplayName("Power Cost Stat")]
	public class PowerCostStatModifierType : ModifierType
	{
		[DisplayName("Power Cost")]
		public float powerCost = -0.1f;

		public override void Apply(Core.Data.Entities.Targetable target, Core.Data.Entities.Targetable source, Core.Types.IModifierContext a_context)
		{
			if (target == null || target.Actor == null || target.Actor.Abilities == null) return;

			target.Actor.Abilities.powerCostMultiplier.AddMultiplier(powerCost);
		}

		public override void Revert(Core.Data.Entities.Targetable target, Core.Types.IModifierContext a_context)
		{
			if (target == null || target.Actor == null || target.Actor.Abilities == null) return;

			target.Actor.Abilities.powerCostMultiplier.RemoveMultiplier(powerCost);
		}

		public override string ToString()
		{
			// The default -0.1 takes the second branch and reads as "10% decreased power cost for
			// abilities".
			return (powerCost > 0 ? string.Format("{0:0}% increased power cost for abilities", ((powerCost) * 100)) : string.Format("{0:0}% decreased power cost for abilities", ((-powerCost) * 100)));
		}
	}
}
