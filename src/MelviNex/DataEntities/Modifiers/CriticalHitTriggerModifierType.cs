/*
 * Applies the trigger's modifiers when the actor it was applied to lands a critical hit,
 * optionally only on kills and only while a chosen ability is the actor's current state. Apply and
 * Revert add and remove the same handler on the actor's critical-hit event.
 */
using UnityEngine;
using Core.Data.Annotations;
using Core.Data.Entities;

namespace MelviNex.DataEntities.Modifiers
{
	[DisplayName("Critical Hit Trigger")]
	public class CriticalHitTriggerModifierType : TriggerModifierType 
	{
		[DisplayName("Target Is Dead")]
		public bool targetIsDead = false;

		[DisplayName("Required Ability")]
		public EntityRef<AbilityType> requiredAbility = new EntityRef<AbilityType>();
	
		public override void Apply(Core.Data.Entities.Targetable target, Core.Data.Entities.Targetable source, Core.Types.IModifierContext a_context)
		{
			if (target == null || target.Actor == null) return;

			target.Actor.OnCriticalHit += OnCriticalHit;
		}

		public override void Revert(Core.Data.Entities.Targetable target, Core.Types.IModifierContext a_context)
		{
			if (target == null || target.Actor == null) return;

			target.Actor.OnCriticalHit -= OnCriticalHit;
		}

		void OnCriticalHit(Targetable target, Actor sourceActor)
		{
			if (targetIsDead)
			{
				if(!target.Destroyable.IsDead) return;
			}

			// A non-null requirement passes only when the actor's current state is an ability of
			// that type. A current state that is not an ability fails the test.
			if (requiredAbility == null || (sourceActor.CurrentState is Ability && ((sourceActor.CurrentState as Ability).AbilityType == requiredAbility.entity)))
				ApplyModifiers(target, sourceActor.Targetable);
		}

		public override string ToString()
		{
			if (requiredAbility != null)
				return string.Format("on critical hit with {0}, {1}", requiredAbility.entity, base.ToString());

			return string.Format("on critical hit, {0}", base.ToString());
		}
	}
}
