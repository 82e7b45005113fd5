/*
 * Runs the inherited modifier lists whenever the target's Destroyable reports ranged damage. Apply
 * and Revert need a Destroyable. The event's target and source are passed through unchanged.
 */
using Core.Data.Annotations;
using UnityEngine;
using Core.Data.Entities;
using MelviNex.Services.Data;

namespace MelviNex.DataEntities.Modifiers {
	[DisplayName("Take Ranged Damage Trigger")]
	public class TakeRangedDamageTriggerModifierType : TriggerModifierType {
		
		public TakeRangedDamageTriggerModifierType() {}
		
		public override void Apply(Targetable target, Targetable source, IModifierContext a_context)
		{
			if(target == null || target.Destroyable == null)
				return;
			target.Destroyable.OnTakeRangedDamage += OnTakeRangedDamage;
		}
		
		public override void Revert(Targetable target, IModifierContext a_context)
		{
			if(target == null || target.Destroyable == null)
				return;
			target.Destroyable.OnTakeRangedDamage -= OnTakeRangedDamage;
		}
		
		private void OnTakeRangedDamage(Targetable target, Targetable source)
		{
			// There is no chance filter, team filter or ticking filter here; only the base chance
			// roll in ApplyModifiers can skip it.
			ApplyModifiers(target, source);
		}
		
		public override string ToString() {
			return string.Format("on take ranged damage: {0}",base.ToString());
		}

	}

}
