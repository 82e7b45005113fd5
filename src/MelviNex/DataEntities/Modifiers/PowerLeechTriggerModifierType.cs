/*
 * Converts damage dealt by a target into power for the attacking actor, by hooking OnDealDamage in
 * Apply and unhooking it in Revert. Unlike the other triggers here, its handler never calls
 * ApplyModifiers.
 */
namespace MelviNex.DataEntities.Modifiers
{
	[global::Core.Data.Annotations.DisplayName("Power Leech Trigger")]
	public class PowerLeechTriggerModifierType : TriggerModifierType
	{
		[global::Core.Data.Annotations.DisplayName("Power Leech Ratio")]
		public float powerLeechRatio = 0f;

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

		private void OnDealDamage(Destroyable target, Targetable source, float amount, bool isCriticalHit, bool isTicking)
		{
			// Ticking damage is ignored, and both sides need an actor, with abilities on the
			// attacker, before any power is given.
			if (!isTicking && target.Actor != null && source.Actor != null && source.Actor.Abilities != null)
			{
				// With 40 damage and a ratio of 0.25 the attacker gains 10 power; the default
				// ratio of 0 gives none.
				source.Actor.Abilities.GivePower(amount * powerLeechRatio);
			}
		}

		public override string ToString()
		{
			return string.Format("on deal damage give {0} of damage as power: {1}", powerLeechRatio.ToString(), base.ToString());
		}

	}
}
