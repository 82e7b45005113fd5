/*
 * Adds a configurable multiplier to the target actor's decoy duration stat on Apply and removes it
 * on Revert, doing nothing without a target or actor; ToString describes it as a percentage.
 */
using System;
using Core.Data.Annotations;
using UnityEngine;

namespace MelviNex.DataEntities.Modifiers
{
	[DisplayName("Decoy Duration Stat")]
	public class DecoyDurationStatModifierType : ModifierType
	{
		[DisplayName("Multiplier")]
		public float multiplier = 1f;
		
		public DecoyDurationStatModifierType()
		{
		}

		public override void Apply(Targetable target, Targetable source, IModifierContext a_context)
		{
			if(target == null || target.Actor == null)
			{
				return;
			}
			target.Actor.decoyDurationMultiplier.AddMultiplier(multiplier);
		}

		public override void Revert(Targetable target, IModifierContext a_context)
		{
			if (target == null || target.Actor == null)
			{
				return;
			}
			// Removes the current field value, so it must equal what Apply added.
			target.Actor.decoyDurationMultiplier.RemoveMultiplier(multiplier);
		}

		public override string ToString()
		{
			if (multiplier > 0)
			{
				return String.Format ("{0:0}% increased duration of decoy", multiplier * 100);
			}
			// Zero and negative values land here: -0.5 prints "50% reduced"; {0:0} rounds to a
			// whole percent.
			return String.Format ("{0:0}% reduced duration of decoy", -multiplier * 100);
		}
	}
}
