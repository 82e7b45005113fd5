/*
 * Hooks into the target's damage-taken event and sends a share of each direct hit back at the
 * damage source. Apply adds the handler and Revert removes it; both skip silently when the target
 * or its Destroyable is missing. Each Apply adds one subscription, so Revert must run once per
 * Apply to detach them all.
 */
using Core.Data.Annotations;
using UnityEngine;
using Core.Data.Entities;


namespace MelviNex.DataEntities.Modifiers {
	[DisplayName("Damage Reflect Trigger")]
	public class DamageReflectTriggerModifierType : TriggerModifierType {
		
		[DisplayName("Damage Reflect Ratio")]
		public float damageReflectRatio;
		
		[DisplayName("Damage Category")]
		public EntityRef<DamageCategoryType> damageCategory = new EntityRef<DamageCategoryType>();
		
		public DamageReflectTriggerModifierType() {}
		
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
			// Ticking damage is ignored, so only direct hits are reflected.
			if(isTicking)
			{
				return;
			}
			// The damaged entity becomes the attacker of the reflected hit. For example, 40 damage
			// with a ratio of 0.25 deals 10 damage to the source, in the configured category.
			source.Destroyable.TakeDamage(target.GetComponent<Targetable>(), amount * damageReflectRatio, damageCategory, false, true);
		}
		
		public override string ToString() {
			// The {0:0} format rounds to a whole percent, so a ratio of 0.25 prints as 25%.
			return string.Format("on take damage reflect {0:0}% of damage: {1}", damageReflectRatio*100, base.ToString());
		}
	}
}
