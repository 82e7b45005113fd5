/*
 * Adds a flat offset to the target actor's ability power regeneration rate on Apply and removes
 * the same value on Revert, skipping targets lacking an actor or abilities.
 */
using System;
using Core.Data.Annotations;
using UnityEngine;

namespace MelviNex.DataEntities.Modifiers
{
	[DisplayName("Power Regen Rate Stat")]
	public class PowerRegenRateStatModifierType : ModifierType
	{
		[DisplayName("Power Regen Rate")]
		public float powerRegenRate = 0;

		public PowerRegenRateStatModifierType()
		{
		}

		public override void Apply(Targetable target, Targetable source, IModifierContext a_context)
		{
			if(target == null || target.Actor == null || target.Actor.Abilities == null)
			{
				return;
			}
			target.Actor.Abilities.powerRegenRate.AddOffset(powerRegenRate);
		}

		public override void Revert(Targetable target, IModifierContext a_context)
		{
			if (target == null || target.Actor == null || target.Actor.Abilities == null)
			{
				return;
			}
			target.Actor.Abilities.powerRegenRate.RemoveOffset(powerRegenRate);
		}

		public override string ToString()
		{
			// The raw value is printed without sign handling, so -2 reads "-2 power per second".
			return String.Format ("{0} power per second", powerRegenRate);
		}
	}
}
