/*
 * Stuns the target actor for a duration and passes the animation, activate and break effect names
 * to Stun. Only targets with an actor are affected.
 */
using UnityEngine;
using Core.Data.Annotations;
using Core.Data.Entities;

namespace MelviNex.DataEntities.Modifiers
{
    [DisplayName("Stun")]
    public class StunInstantModifierType : ModifierType
    {
        /// <summary>
        /// Whole seconds per the description. As an int it cannot hold fractions.
        /// </summary>
        [DisplayName("Duration")]
        public int duration = 1;

        [DisplayName("Break Effect")]
        public string breakEffect;

        [DisplayName("Animation")]
        public string animation = "stun";

        /// <summary>
        /// Defaults to the same effect name the knockback modifier uses.
        /// </summary>
        [DisplayName("Activate Effect")]
        public string activateEffect = "knockback";

        public override void Apply(Targetable target, Targetable source, IModifierContext a_context)
        {
            if (target && target.Actor)
            {
                target.Actor.Stun(duration, animation, activateEffect, breakEffect);
            }
        }

        public override string ToString()
        {
            return string.Format("stun for {0} seconds", duration);
        }
    }
}
