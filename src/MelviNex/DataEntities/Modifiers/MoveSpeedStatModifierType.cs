/*
 * Scales an actor's movement speed by adding a ratio to its move-speed multiplier on Apply and
 * removing that ratio on Revert. Targets without an actor are skipped.
 */
using UnityEngine;
using Core.Data.Annotations;
using Core.Data.Entities;

namespace MelviNex.DataEntities.Modifiers
{
	[DisplayName("Move Speed Stat")]
	public class MoveSpeedStatModifierType : ModifierType
	{
		[DisplayName("Move Speed Ratio")]
		public float moveSpeedRatio = 1.0f;

		public override void Apply(Core.Data.Entities.Targetable target, Core.Data.Entities.Targetable source, Core.Types.IModifierContext a_context)
		{
			if (target == null || target.Actor == null) return;

			target.Actor.moveSpeed.AddMultiplier(moveSpeedRatio);
		}

		public override void Revert(Core.Data.Entities.Targetable target, Core.Types.IModifierContext a_context)
		{
			if (target == null || target.Actor == null) return;

			target.Actor.moveSpeed.RemoveMultiplier(moveSpeedRatio);
		}

		public override string ToString()
		{
			// The default 1.0 prints as "100% increased movement speed", and -0.3 prints as "30%
			// decreased movement speed".
			return (moveSpeedRatio > 0 ? string.Format("{0:0}% increased movement speed", ((moveSpeedRatio) * 100)) : string.Format("{0:0}% decreased movement speed", ((-moveSpeedRatio) * 100)));
		}
	}
}
