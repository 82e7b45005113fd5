/*
 * Raises the target actor's allowed trap instance count by an integer offset on Apply and lowers
 * it by the same amount on Revert, skipping targets without an actor.
 */
using System;
using Core.Data.Annotations;
using UnityEngine;

namespace MelviNex.DataEntities.Modifiers
{
	[DisplayName("Trap Instance Stat")]
	public class TrapInstanceStatModifierType : ModifierType
	{
		[DisplayName("Offset")]
		public int offset = 1;
		
		public TrapInstanceStatModifierType()
		{
		}

		public override void Apply(Targetable target, Targetable source, IModifierContext a_context)
		{
			if(target == null || target.Actor == null)
			{
				return;
			}
			// The field is changed in place, so each Apply needs exactly one matching Revert.
			target.Actor.trapInstanceOffset += offset;
		}

		public override void Revert(Targetable target, IModifierContext a_context)
		{
			if (target == null || target.Actor == null)
			{
				return;
			}
			target.Actor.trapInstanceOffset -= offset;
		}

		public override string ToString()
		{
			if (offset > 0)
			{
				return String.Format ("{0} more trap instances allowed", offset);
			}
			// Zero and negatives land here: -2 prints "2 less trap instances allowed".
			return String.Format ("{0} less trap instances allowed", -offset);
		}
	}
}
