/*
 * Scales the maximum power held by an actor's abilities component, adding a ratio to its
 * multiplier on Apply and removing it on Revert. Actors without that component are ignored.
 */
using UnityEngine;
using Core.Data.Annotations;
using Core.Data.Entities;

namespace MelviNex.DataEntities.Modifiers
{
	[DisplayName("Max Power Stat")]
	public class MaxPowerStatModifierType : ModifierType
	{
		[DisplayName("Power Ratio")]
		public float powerRatio = 0.1f;

		public override void Apply(Core.Data.Entities.Targetable target, Core.Data.Entities.Targetable source, Core.Types.IModifierContext a_context)
		{
			if (target == null || target.Actor == null || target.Actor.Abilities == null) return;

			target.Actor.Abilities.maxPower.AddMultiplier(powerRatio);
		}

		public override void Revert(Core.Data.Entities.Targetable target, Core.Types.IModifierContext a_context)
		{
			if (target == null || target.Actor == null || target.Actor.Abilities == null) return;

			target.Actor.Abilities.maxPower.RemoveMultiplier(powerRatio);
			// After the maximum shrinks, stored power is clamped so it never exceeds the new
			// maximum. For example, power 80 with a restored maximum of 70 becomes 70, while lower
			// power is kept.
			target.Actor.Abilities.power = Mathf.Min(target.Actor.Abilities.power, target.Actor.Abilities.maxPower);
		}

		public override string ToString()
		{
			return (powerRatio > 0 ? string.Format("{0:0}% increased maximum power", ((powerRatio) * 100)) : string.Format("{0:0}% decreased maximum power", ((-powerRatio) * 100)));
		}
	}
}
