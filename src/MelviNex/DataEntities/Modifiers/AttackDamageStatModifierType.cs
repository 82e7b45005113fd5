/*
 * Raises or lowers an actor's attack damage by adding a ratio to its damage multiplier on Apply
 * and removing the same ratio on Revert. Targets without an actor are ignored.
 */
using UnityEngine;
using Core.Data.Annotations;
using Core.Data.Entities;

namespace MelviNex.DataEntities.Modifiers
{
	[DisplayName("Attack Damage Stat")]
	public class AttackDamageStatModifierType : ModifierType
	{
		[DisplayName("Attack Damage Ratio")]
		public float attackDamageRatio = 0.1f;

		public override void Apply(Core.Data.Entities.Targetable target, Core.Data.Entities.Targetable source, Core.Types.IModifierContext a_context)
		{
			if (target == null || target.Actor == null) return;

			target.Actor.attackDamageMultiplier.AddMultiplier(attackDamageRatio);
		}

		public override void Revert(Core.Data.Entities.Targetable target, Core.Types.IModifierContext a_context)
		{
			if (target == null || target.Actor == null) return;

			target.Actor.attackDamageMultiplier.RemoveMultiplier(attackDamageRatio);
		}

		public override string ToString()
		{
			// Positive ratios read as an increase and others as a reduction by the absolute value.
			// For example, 0.1 gives "10% increased attack damage" and -0.25 gives "25% reduced
			// attack damage".
			return (attackDamageRatio > 0 ? string.Format("{0:0}% increased attack damage", ((attackDamageRatio) * 100)) : string.Format("{0:0}% reduced attack damage", ((-attackDamageRatio) * 100)));
		}
	}
}
