/*
 * Heals the holder when it deals direct damage, in proportion to the damage dealt. The handler
 * attaches to the Targetable's own OnDealDamage event, so Apply and Revert need only a non-null
 * target.
 */
using Core.Data.Annotations;
using UnityEngine;
using Core.Data.Entities;
using MelviNex.Services.Data;

namespace MelviNex.DataEntities.Modifiers {
	[DisplayName("Health Leech Trigger")]
	public class HealthLeechTriggerModifierType : TriggerModifierType {
		
		[DisplayName("Health Leech Ratio")]
		public float healthLeechRatio;
		
		public HealthLeechTriggerModifierType() {}

		public override void Apply(Targetable target, Targetable source, IModifierContext a_context)
		{
			// No Destroyable check is made here because the event belongs to the Targetable
			// itself.
			if(target == null)
				return;
			target.OnDealDamage += OnDealDamage;
		}
		
		public override void Revert(Targetable target, IModifierContext a_context)
		{
			if(target == null)
				return;
			target.OnDealDamage -= OnDealDamage;
		}
		
		private void OnDealDamage(Destroyable target, Targetable source, float amount, bool isCriticalHit, bool isTicking)
		{
			if(isTicking)
			{
				return;
			}
			// Healing happens only when the damaged entity has an Actor and the dealer has a
			// Destroyable to receive health. Example: 50 damage with a ratio of 0.1 gives 5
			// health.
			if(target.Actor != null && source.Destroyable != null) {
				source.Destroyable.GiveHealth(amount * healthLeechRatio);
			}
		}

		public override string ToString() {
			// The ratio is printed as a raw number, so 0.1 appears as 0.1, not as a percent.
			return string.Format("on deal damage give {0} of damage as health: {1}", healthLeechRatio.ToString(), base.ToString());
		}
	}
}
