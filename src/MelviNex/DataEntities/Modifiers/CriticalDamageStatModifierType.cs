/*
 * Changes critical hit damage for an actor in one of two ways, picked by a flag: as a base-value
 * override or as an added offset. Revert checks the same flag to remove from the matching store,
 * so the flag and ratio must hold the same values at Revert as they did at Apply.
 */
using UnityEngine;
using Core.Data.Annotations;
using Core.Data.Entities;

namespace MelviNex.DataEntities.Modifiers
{
	[DisplayName("Critical Damage Stat")]
	public class CriticalDamageStatModifierType : ModifierType
	{
		[DisplayName("Override Base Value")]
		public bool overrideBaseValue = false;

		[DisplayName("Critical Damage Ratio")]
		public float criticalDamageRatio = 0.1f;
		float multiplierValue = 1;

		public override void Apply(Core.Data.Entities.Targetable target, Core.Data.Entities.Targetable source, Core.Types.IModifierContext a_context)
		{ 
			if (target == null || target.Actor == null) return;

			if (overrideBaseValue)
				target.Actor.critDamage.AddBaseOverride(criticalDamageRatio);
			else
				target.Actor.critDamage.AddOffset(criticalDamageRatio);
		}

		public override void Revert(Core.Data.Entities.Targetable target, Core.Types.IModifierContext a_context)
		{
			if (target == null || target.Actor == null) return;

			if (overrideBaseValue)
				target.Actor.critDamage.RemoveBaseOverride(criticalDamageRatio);
			else
				target.Actor.critDamage.RemoveOffset(criticalDamageRatio);
		}

		public override string ToString()
		{
			// In override mode the ratio is shown as an absolute value. For example, 1.5 reads as
			// "Override base crit value to 150% damage".
			if(overrideBaseValue)
				return string.Format("Override base crit value to {0:0}% damage", (criticalDamageRatio * 100));
			
			return (criticalDamageRatio > 0 ? string.Format("{0:0}% increased damage for critical hits", ((criticalDamageRatio) * 100)) : string.Format("{0:0}% reduced damage for critical hits", ((-criticalDamageRatio) * 100)));
		}
	}
}
