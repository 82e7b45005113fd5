/*
 * Raises or lowers armour by a ratio, and Revert undoes it. With an Armour context the multiplier
 * goes through that object for the actor. Otherwise the same ratio is added to the head, torso,
 * legs and shield armour values. Apply and Revert need the same context kind so the multiplier is
 * removed where it was added.
 */
using UnityEngine;
using Core.Data.Annotations;
using Core.Data.Entities;

namespace MelviNex.DataEntities.Modifiers
{
    [DisplayName("Armour Stat")]
    public class ArmourStatModifierType : ModifierType
    {
        [DisplayName("Armour Ratio")]
        public float armourRatio = 0.1f;

        public override void Apply(Targetable a_target, Targetable a_source, IModifierContext a_context)
        {
            if (a_target == null || a_target.Actor == null)
                return;

            // Any context that is not an Armour, including null, falls back to all four armour
            // values.
            Armour armour = a_context as Armour;

            if (armour != null)
            {
                armour.AddMultiplier(a_target.Actor, armourRatio);
            }
            else {
                a_target.Actor.headArmourValue.AddMultiplier(armourRatio);
                a_target.Actor.torsoArmourValue.AddMultiplier(armourRatio);
                a_target.Actor.legsArmourValue.AddMultiplier(armourRatio);
                a_target.Actor.shieldArmourValue.AddMultiplier(armourRatio);
            }
        }

        /// <summary>
        /// Mirrors Apply with RemoveMultiplier, using the same ratio and the same branch choice.
        /// </summary>
        public override void Revert(Targetable a_target, IModifierContext a_context)
        {
            if (a_target == null || a_target.Actor == null)
                return;

            Armour armour = a_context as Armour;

            if (armour != null)
            {
                armour.RemoveMultiplier(a_target.Actor, armourRatio);
            }
            else {
                a_target.Actor.headArmourValue.RemoveMultiplier(armourRatio);
                a_target.Actor.torsoArmourValue.RemoveMultiplier(armourRatio);
                a_target.Actor.legsArmourValue.RemoveMultiplier(armourRatio);
                a_target.Actor.shieldArmourValue.RemoveMultiplier(armourRatio);
            }
        }

        public override string ToString()
        {
            // A negative ratio reads as a decrease: -0.2 prints "20% decreased armour". A ratio of
            // zero takes the else branch.
            if (armourRatio > 0)
                return string.Format("{0:0}% increased armour", armourRatio * 100f);
            else
                return string.Format("{0:0}% decreased armour", -armourRatio * 100f);
        }
    }
}
