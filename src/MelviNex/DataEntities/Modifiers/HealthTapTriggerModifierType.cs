/*
 * Listens for damage taken by the holder and gives health to the source of that damage. Apply and
 * Revert attach and detach the handler on the target's Destroyable, doing nothing when it is
 * missing. Ticking damage never triggers the heal.
 */
using Core.Data.Annotations;
using UnityEngine;
using Core.Data.Entities;
using MelviNex.Services.Data;

namespace MelviNex.DataEntities.Modifiers {
	[DisplayName("Health Tap Trigger")]
	public class HealthTapTriggerModifierType : TriggerModifierType {
		
		[DisplayName("Health Tap Ratio")]
		public float healthTapRatio;
		
		public HealthTapTriggerModifierType() {}

		public override void Apply(Targetable target, Targetable source, IModifierContext a_context)
		{
			if(target == null || target.Destroyable == null)
				return;
			target.Destroyable.OnTakeDamage += OnTakeDamage;
		}
		
		public override void Revert(Targetable target, IModifierContext a_context)
		{
			if(target == null || target.Destroyable == null)
				return;
			target.Destroyable.OnTakeDamage -= OnTakeDamage;
		}
		
		private void OnTakeDamage(Destroyable target, Targetable source, float amount, bool isCriticalHit, bool isTicking)
		{
			if(isTicking)
			{
				return;
			}
			// The source receives the health only when it has a Destroyable. Example: 20 damage
			// with a ratio of 0.5 gives the source 10 health.
			if(source.Destroyable != null) {
				source.Destroyable.GiveHealth(amount * healthTapRatio);
			}
		}
		public override string ToString() {
			// The ratio prints unformatted, so 0.5 shows as 0.5.
			return string.Format("on take damage give {0} of damage as health: {1}", healthTapRatio.ToString(), base.ToString());
		}

	}

}
