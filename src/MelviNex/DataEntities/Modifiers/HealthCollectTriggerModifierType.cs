/*
 * Runs the inherited modifier lists each time the target's Actor collects a health potion. The
 * subscription needs an Actor; a target without one is skipped on both Apply and Revert.
 */
using Core.Data.Annotations;
using UnityEngine;
using Core.Data.Entities;
using MelviNex.Services.Data;

namespace MelviNex.DataEntities.Modifiers {
	[DisplayName("Health Collect Trigger")]
	public class HealthCollectTriggerModifierType : TriggerModifierType {
		
		public HealthCollectTriggerModifierType() {}
		
		public override void Apply(Targetable target, Targetable source, IModifierContext a_context)
		{
			if(target == null || target.Actor == null)
				return;
			target.Actor.OnCollectedHealthPotion += OnCollectedHealthPotion;
		}

		public override void Revert(Targetable target, IModifierContext a_context)
		{
			if(target == null || target.Actor == null)
				return;
			target.Actor.OnCollectedHealthPotion -= OnCollectedHealthPotion;
		}
		
		private void OnCollectedHealthPotion(Actor collector, Loot loot)
		{
			// The collector is passed as both target and source, so both modifier lists apply to
			// the same Targetable.
			ApplyModifiers(collector.Targetable, collector.Targetable);
		}
		
		public override string ToString() {
			return string.Format("On collect loot, " + base.ToString());
		}

	}

}
