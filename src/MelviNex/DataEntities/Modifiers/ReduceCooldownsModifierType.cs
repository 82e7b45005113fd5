/*
 * Cuts the remaining time of each ability of the target actor that is cooling down. Abilities not
 * cooling down are left alone.
 */
using UnityEngine;
using Core.Data.Annotations;
using Core.Data.Entities;

namespace MelviNex.DataEntities.Modifiers
{
    [DisplayName("Reduce Cooldowns")]
    public class ReduceCooldownsModifierType : ModifierType
    {
        /// <summary>
        /// Seconds, per the description; passed to ReduceCooldown for each cooling ability.
        /// </summary>
        [DisplayName("Reduce Time")]
        public float reduceTime = 1;

        public override void Apply(Targetable a_target, Targetable a_source, IModifierContext a_context)
        {
            // A missing target, actor or ability set makes this a no-op.
            if (a_target == null || a_target.Actor == null || a_target.Actor.Abilities == null)
                return;

            foreach (Ability ability in a_target.Actor.Abilities.Abilities)
            {
                if (ability.IsCoolingDown)
                    ability.ReduceCooldown(reduceTime);
            }
        }

        public override string ToString()
        {
            return string.Format("Cooldowns reduced by {0} second.", reduceTime);
        }
    }
}
