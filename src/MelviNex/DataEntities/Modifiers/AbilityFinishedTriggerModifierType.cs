/*
 * Applies the trigger's modifiers when a chosen ability ends on the actor it was applied to. Apply
 * hooks the actor's ability-deactivate event and Revert unhooks the same handler, so each Apply
 * needs a matching Revert on that target.
 */
using UnityEngine;
using Core.Data.Annotations;
using Core.Data.Entities;

namespace MelviNex.DataEntities.Modifiers
{
	[DisplayName("Ability Finished Trigger")]
	public class AbilityFinishedTriggerModifierType : TriggerModifierType 
	{
		[DisplayName("Required Ability")]
		public EntityRef<AbilityType> requiredAbility = new EntityRef<AbilityType>();
	
		public override void Apply(Core.Data.Entities.Targetable target, Core.Data.Entities.Targetable source, Core.Types.IModifierContext a_context)
		{
			if (target == null || target.Actor == null) return;

			target.Actor.OnAbilityDeactivate += OnAbilityDeactivate;
		}

		public override void Revert(Core.Data.Entities.Targetable target, Core.Types.IModifierContext a_context)
		{
			if (target == null || target.Actor == null) return;

			target.Actor.OnAbilityDeactivate -= OnAbilityDeactivate;
		}

		void OnAbilityDeactivate(Actor sourceActor, Ability sourceAbility)
		{
			// Ability types are compared by reference. On a match, the finishing actor is both
			// target and source, so the modifiers act on that actor itself.
			if (sourceAbility.AbilityType == requiredAbility.entity)
				ApplyModifiers(sourceActor.Targetable, sourceActor.Targetable);
		}

		public override string ToString()
		{
			string abilityType = "<none>";
			if (requiredAbility != null && requiredAbility.entity != null)
				abilityType = requiredAbility.entity.ToString();
				
			return string.Format("on ability finished {0}, {1}", abilityType, base.ToString());
		}
	}
}
