/*
 * Scales an actor's attack speed by adding a ratio to its attack-speed multiplier on Apply and
 * removing that ratio on Revert. The field must hold the same value at both calls, or a different
 * amount is removed than was added.
 */
using UnityEngine;
using Core.Data.Annotations;
using Core.Data.Entities;

namespace MelviNex.DataEntities.Modifiers
{
	[DisplayName("Attack Speed Stat")]
	public class AttackSpeedStatModifierType : ModifierType
	{
		[DisplayName("Attack Speed Ratio")]
		public float attackSpeedRatio = 1.0f;

		public override void Apply(Core.Data.Entities.Targetable target, Core.Data.Entities.Targetable source, Core.Types.IModifierContext a_context)
		{
			if (target == null || target.Actor == null) return;

			target.Actor.attackSpeed.AddMultiplier(attackSpeedRatio);
		}

		public override void Revert(Core.Data.Entities.Targetable target, Core.Types.IModifierContext a_context)
		{
			if (target == null || target.Actor == null) return;

			target.Actor.attackSpeed.RemoveMultiplier(attackSpeedRatio);
		}

		public override string ToString()
		{
			// The default 1.0 prints as "100% increased attack speed", and a ratio of -0.2 prints
			// as "20% decreased attack speed".
			return (attackSpeedRatio > 0 ? string.Format("{0:0}% increased attack speed", ((attackSpeedRatio) * 100)) : string.Format("{0:0}% decreased attack speed", ((-attackSpeedRatio) * 100)));
		}
	}
}
