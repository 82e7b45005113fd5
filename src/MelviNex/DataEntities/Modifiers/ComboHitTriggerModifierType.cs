/*
 * Applies the trigger's modifiers when the applied actor's combo attack lands the hit whose combo
 * count equals the configured number. Apply searches the actor's ability list for the first combo
 * attack ability and subscribes to its hit event, logging an error if none exists. Revert repeats
 * the search and unsubscribes, so it reaches the same ability only while that list is unchanged.
 */
using UnityEngine;
using Core.Data.Annotations;
using Core.Data.Entities;

namespace MelviNex.DataEntities.Modifiers
{
	[DisplayName("Combo Hit Trigger")]
	public class ComboHitTriggerModifierType : TriggerModifierType 
	{
		[DisplayName("Required Combo Count")]
		public int requiredComboCount = 3;
	
		public override void Apply(Core.Data.Entities.Targetable target, Core.Data.Entities.Targetable source, Core.Types.IModifierContext a_context)
		{
			if (target == null || target.Actor == null || target.Actor.Abilities == null) return;

			ComboAttackAbility combo = target.Actor.Abilities.Abilities.Find((Ability a) => 
			{
				return a is ComboAttackAbility;
			}
			) as ComboAttackAbility;

			if (combo)
				combo.OnHit += OnComboHit;
			else
				Debug.LogError("No combo ability to hook ComboHitTriggerModifier into for actor: " + target.name);
		}

		public override void Revert(Core.Data.Entities.Targetable target, Core.Types.IModifierContext a_context)
		{
			if (target == null || target.Actor == null || target.Actor.Abilities == null) return;

			ComboAttackAbility combo = target.Actor.Abilities.Abilities.Find((Ability a) => 
			{
				return a is ComboAttackAbility;
			}
			) as ComboAttackAbility;

			if (combo)
				combo.OnHit -= OnComboHit;
		}

		void OnComboHit(Targetable target, Actor sourceActor, int comboCount)
		{
			// Only an exact match fires. With the default 3, the hit reported with count 3 applies
			// the modifiers, and hits with any other count do not.
			if (comboCount == requiredComboCount)
				ApplyModifiers(target, sourceActor.Targetable);
		}

		public override string ToString()
		{
			return string.Format("on combo hit {0}, {1}", requiredComboCount, base.ToString());
		}
	}
}
