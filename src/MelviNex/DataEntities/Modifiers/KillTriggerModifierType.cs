/*
 * Runs the inherited modifier lists when the holder's Actor kills something, optionally only
 * within a distance of the killer. Apply and Revert attach and detach the handler on the target's
 * Actor.
 */
using Core.Data.Annotations;
using UnityEngine;
using Core.Data.Entities;
using MelviNex.Services.Data;

namespace MelviNex.DataEntities.Modifiers {
	[DisplayName("Kill Trigger")]
	public class KillTriggerModifierType : TriggerModifierType {

		
		[DisplayName("Radius Limit")]
		public float radiusLimit;
		
		public KillTriggerModifierType() {}
		
		public override void Apply(Targetable target, Targetable source, IModifierContext a_context)
		{
			if(target == null || target.Actor == null)
				return;
			target.Actor.OnKill += OnKill;
		}
		
		public override void Revert(Targetable target, IModifierContext a_context)
		{
			if(target == null || target.Actor == null)
				return;
			target.Actor.OnKill -= OnKill;
		}
		
		private void OnKill(Targetable target, Actor sourceActor)
		{
			// A radius of zero or less turns off the distance check. With a radius of 5, a kill 4
			// units away triggers, but one 6 units away does not.
			if(radiusLimit > 0)
			{
				if(Vector3.Distance(target.transform.position, sourceActor.transform.position) <= radiusLimit)
					ApplyModifiers(target, sourceActor.Targetable);
				// This return stops the unconditional call below from applying the modifiers a
				// second time.
				return;
			}
			ApplyModifiers(target, sourceActor.Targetable);
		}
		
		public override string ToString() {
			return string.Format("on kill, " + base.ToString());
		}

	}

}
