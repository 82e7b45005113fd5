/*
 * Adjusts an actor's critical hit chance by adding a flat offset on Apply and removing the same
 * offset on Revert, rather than scaling it through a multiplier.
 */
using UnityEngine;
using Core.Data.Annotations;
using Core.Data.Entities;

namespace MelviNex.DataEntities.Modifiers
{
	[DisplayName("Critical Chance Stat")]
	public class CriticalChanceStatModifierType : ModifierType
	{
		[DisplayName("Critical Chance")]
		public float criticalChance = 0.05f;

		public override void Apply(Core.Data.Entities.Targetable target, Core.Data.Entities.Targetable source, Core.Types.IModifierContext a_context)
		{
			if (target == null || target.Actor == null) return;

			target.Actor.critChance.AddOffset(criticalChance);
		}

		public override void Revert(Core.Data.Entities.Targetable target, Core.Types.IModifierContext a_context)
		{
			if (target == null || target.Actor == null) return;

			target.Actor.critChance.RemoveOffset(criticalChance);
		}

		public override string ToString()
		{
			// The offset is shown as a percentage, so the default 0.05 reads as "5% increased
			// chance of critical hit".
			return (criticalChance > 0 ? string.Format("{0:0}% increased chance of critical hit", ((criticalChance) * 100)) : string.Format("{0:0}% reduced chance of critical hit", ((-criticalChance) * 100)));
		}
	}
}
