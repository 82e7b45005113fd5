/*
 * Changes how fast an actor's abilities component regenerates power by adding a ratio to its regen
 * multiplier on Apply and removing the same ratio on Revert. The default is negative, so an
 * unedited instance slows regeneration.
 */
using UnityEngine;
using Core.Data.Annotations;
using Core.Data.Entities;

namespace MelviNex.DataEntities.Modifiers
{
	[DisplayName("Power Regen Multiplier Stat")]
	public class PowerRegenStatModifierType : ModifierType
	{
		[DisplayName("Power Regen Multiplier")]
		public float powerRegen = -0.1f;

		public override void Apply(Core.Data.Entities.Targetable target, Core.Data.Entities.Targetable source, Core.Types.IModifierContext a_context)
		{
			if (target == null || target.Actor == null || target.Actor.Abilities == null) return;

			target.Actor.Abilities.powerRegenMultiplier.AddMultiplier(powerRegen);
		}

		public override void Revert(Core.Data.Entities.Targetable target, Core.Types.IModifierContext a_context)
		{
			if (target == null || target.Actor == null || target.Actor.Abilities == null) return;

			target.Actor.Abilities.powerRegenMultiplier.RemoveMultiplier(powerRegen);
		}

		public override string ToString()
		{
			// The default -0.1 reads as "10% decreased power regen multiplier".
			return (powerRegen > 0 ? string.Format("{0:0}% increased power regen multiplier", ((powerRegen) * 100)) : string.Format("{0:0}% decreased power regen multiplier", ((-powerRegen) * 100)));
		}
	}
}
