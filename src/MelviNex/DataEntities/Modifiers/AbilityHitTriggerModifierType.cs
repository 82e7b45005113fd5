/*
 * Applies the trigger's modifiers each time the actor it was applied to lands a hit with a chosen
 * ability. Apply hooks the actor's attack-hit event and Revert removes the same handler, so the
 * two must be paired per target.
 */
using UnityEngine;
using Core.Data.Annotations;
using Core.Data.Entities;

namespace MelviNex.DataEntities.Modifiers
{
	[DisplayName("Ability Hit Trigger")]
	public class AbilityHitTriggerModifierType : TriggerModifierType 
	{
		[DisplayName("Required Ability")]
		public EntityRef<AbilityType> requiredAbility = new EntityRef<AbilityType>();
	
		public override void Apply(Core.Data.Entities.Targetable target, Core.Data.Entities.Targetable source, Core.Types.IModifierContext a_context)
		{
			if (target == null || target.Actor == null) return;

			target.Actor.OnAbilityAttackHit += OnAbilityAttackHit;
		}

		public override void Revert(Core.Data.Entities.Targetable target, Core.Types.IModifierContext a_context)
		{
			if (target == null || target.Actor == null) return;

			target.Actor.OnAbilityAttackHit -= OnAbilityAttackHit;
		}

		void OnAbilityAttackHit(Targetable target, Actor sourceActor, Ability sourceAbility)
		{
			// The hit target receives the modifiers with the attacking actor as source, unlike the
			// ability-finished trigger, which uses the actor for both.
			if (sourceAbility.AbilityType == requiredAbility.entity)
				ApplyModifiers(target, sourceActor.Targetable);
		}

		public override string ToString()
		{
			string abilityType = "<none>";
			if (requiredAbility != null && requiredAbility.entity != null)
				abilityType = requiredAbility.entity.ToString();
				
			return string.Format("on hit with {0}, {1}", abilityType, base.ToString());
		}
	}
}
