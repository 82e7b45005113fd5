/*
 * Makes the target actor activate one of its own abilities, found by ability type, at no cost. The
 * cost and cooldown are set to zero only around the activation call and then put back. A target
 * without an actor is ignored. An actor without the ability only produces a log line.
 */
using UnityEngine;
using Core.Data.Annotations;
using Core.Data.Entities;

namespace MelviNex.DataEntities.Modifiers
{
    [DisplayName("Activate Ability")]
    public class ActivateAbilityInstantModifierType : ModifierType
    {
        [DisplayName("Ability")]
        public EntityRef<AbilityType> ability = new EntityRef<AbilityType>();

        public override void Apply(Targetable a_target, Targetable a_source, IModifierContext a_context)
        {
            if (a_target.Actor != null)
            {
                // List.Find returns the first ability whose type matches. Null means the actor
                // lacks it.
                Ability foundAbility = a_target.Actor.Abilities.Abilities.Find(a => a.AbilityType == ability.entity);
                if (foundAbility)
                {
                    Ability currentAbility = a_target.Actor.CurrentState as Ability;
                    // The cast gives null when the current state is not an ability. So activation
                    // only happens from a non-ability state or during a combo attack.
                    if (currentAbility is ComboAttackAbility || currentAbility == null)
                    {
                        float origCost = foundAbility.AbilityType.cost;
                        // Cost sits on the ability type rather than the ability instance. It has
                        // to be restored right after activation, or it would stay at zero.
                        foundAbility.AbilityType.cost = 0;

                        float origCooldown = foundAbility.CooldownPercent;
                        foundAbility.CooldownPercent = 0;

                        a_target.Actor.ActivateAbility(foundAbility);

                        foundAbility.CooldownPercent = origCooldown;
                        foundAbility.AbilityType.cost = origCost;
                    }
                }
                else
                {
                    Debug.Log("Unable to find ability: " + ability.entity + " on actor: " + a_target.name);
                }
            }
        }

        public override string ToString()
        {
            return "activate " + ability.entity;
        }
    }
}
