/*
 * Turns damage dealt by a target into modifier application. Apply hooks a handler onto the
 * target's OnDealDamage event and Revert unhooks it, so calls must be paired on the same target; a
 * null target makes either call do nothing. Only hits that pass all three TriBool filters apply
 * the contained modifiers.
 */
using UnityEngine;

namespace MelviNex.DataEntities.Modifiers
{
	[global::Core.Data.Annotations.DisplayName("Deal Damage Trigger")]
	public class DealDamageTriggerModifierType : TriggerModifierType
	{
		[global::Core.Data.Annotations.DisplayName("On Crit")]
		public TriBool onCrit = TriBool.Indifferent;

		[global::Core.Data.Annotations.DisplayName("On Kill")]
		public TriBool onKill = TriBool.Indifferent;

		[global::Core.Data.Annotations.DisplayName("On Tick")]
		public TriBool onTick = TriBool.Indifferent;

		public override void Apply(Targetable target, Targetable source, IModifierContext a_context)
		{
			if (target == null)
			{
				return;
			}

			target.OnDealDamage += OnDealDamage;
		}

		public override void Revert(Targetable target, IModifierContext a_context)
		{
			if (target == null)
			{
				return;
			}

			target.OnDealDamage -= OnDealDamage;
		}

		/// <summary>
		/// Here target is the object that took the damage, not the one this trigger was applied to.
		/// </summary>
		private void OnDealDamage(Destroyable target, Targetable source, float amount, bool isCriticalHit, bool isTicking)
		{
			// Indifferent passes any hit, True needs the flag set and False needs it clear; for
			// example onCrit True with onTick False fires only on a non-ticking critical hit, and
			// IsDead is read after the damage landed.
			if ((onCrit == TriBool.Indifferent || (isCriticalHit && onCrit == TriBool.True) || (!isCriticalHit && onCrit == TriBool.False)) &&
				(onKill == TriBool.Indifferent || (target.IsDead && onKill == TriBool.True) || (!target.IsDead && onKill == TriBool.False)) &&
				(onTick == TriBool.Indifferent || (isTicking && onTick == TriBool.True) || (!isTicking && onTick == TriBool.False)))
			{
				ApplyModifiers(target.GetComponent<Targetable>(), source);
			}
		}

		public override string ToString()
		{
			return string.Format("on deal damage: {0}", base.ToString());
		}
	}
}
