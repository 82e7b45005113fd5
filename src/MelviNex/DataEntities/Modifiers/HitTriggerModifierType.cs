/*
 * Runs the inherited modifier lists when the holder's Actor lands an attack, but only when the
 * entity it hit is on the configured team, which is Enemy by default. Apply and Revert need an
 * Actor on the target.
 */
using Core.Data.Annotations;
using UnityEngine;
using Core.Data.Entities;
using MelviNex.Services.Data;

namespace MelviNex.DataEntities.Modifiers {
	[DisplayName("Hit Trigger")]
	public class HitTriggerModifierType : TriggerModifierType {
		
		[DisplayName("Trigger On Team")]
		public TeamType targetTeam = TeamType.Enemy;
		
		public HitTriggerModifierType() {}

		public override void Apply(Targetable target, Targetable source, IModifierContext a_context)
		{
			if(target == null || target.Actor == null)
				return;
			target.Actor.OnAttackHit += OnAttackHit;
		}
		
		public override void Revert(Targetable target, IModifierContext a_context)
		{
			if(target == null || target.Actor == null)
				return;
			target.Actor.OnAttackHit -= OnAttackHit;
		}
		
		private void OnAttackHit(Targetable target, Actor sourceActor)
		{
			// The test uses the team of the entity that was hit. That entity gets the target
			// modifiers, and the attacking actor's Targetable gets the source modifiers.
			if(target.team == targetTeam)
				ApplyModifiers(target, sourceActor.Targetable);
		}
		
		public override string ToString() {
			return string.Format("on hit, " + base.ToString());
		}

	}
}
