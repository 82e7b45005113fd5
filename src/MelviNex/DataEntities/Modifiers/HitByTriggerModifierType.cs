/*
 * Runs the inherited modifier lists when the holder's Actor is hit by an attack, but only when the
 * attacker is on the configured team, which is Enemy by default. Apply and Revert need an Actor on
 * the target.
 */
using Core.Data.Annotations;
using UnityEngine;
using Core.Data.Entities;
using MelviNex.Services.Data;

namespace MelviNex.DataEntities.Modifiers {
	[DisplayName("Hit By Trigger")]
	public class HitByTriggerModifierType : TriggerModifierType {
		
		[DisplayName("Trigger On Team")]
		public TeamType sourceTeam = TeamType.Enemy;
		
		public HitByTriggerModifierType() {}
		
		public override void Apply(Targetable target, Targetable source, IModifierContext a_context)
		{
			if(target == null || target.Actor == null)
				return;
			target.Actor.OnHitByAttack += OnHitByAttack;
		}
		
		public override void Revert(Targetable target, IModifierContext a_context)
		{
			if(target == null || target.Actor == null)
				return;
			target.Actor.OnHitByAttack -= OnHitByAttack;
		}
		
		private void OnHitByAttack(Targetable target, Actor sourceActor)
		{
			// The test uses the attacker's team, not the team of the entity that was hit. The
			// attacker becomes the source for the modifiers.
			if(sourceActor.Targetable.team == sourceTeam)
				ApplyModifiers(target, sourceActor.Targetable);
		}
		
		public override string ToString() {
			return string.Format("on hit by, " + base.ToString());
		}

	}
}
