/*
 * Pushes the target actor straight away from the source at a set speed for a set duration. A fixed
 * effect name is used for both effect arguments.
 */
using UnityEngine;
using Core.Data.Annotations;

namespace MelviNex.DataEntities.Modifiers
{
    [DisplayName("Knockback")]
    public class KnockbackInstantModifierType : ModifierType
    {
        [DisplayName("Speed")]
        public int speed = 10;

        [DisplayName("Duration")]
        public int duration = 1;

        public override void Apply(Targetable a_target, Targetable a_source, IModifierContext a_context)
        {
            if (a_target && a_target.Actor)
            {
                // Unit vector from source to target. If both stand on the same spot, Unity's
                // normalized gives a zero vector.
                Vector3 directionVector = (a_target.transform.position - a_source.transform.position).normalized;
                a_target.Actor.Knockback(directionVector, speed, duration, "knockback", "knockback");
            }
        }

        public override string ToString()
        {
            return string.Format("knockback for {0} seconds", duration);
        }
    }
}
