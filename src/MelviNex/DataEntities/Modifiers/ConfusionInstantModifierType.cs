/*
 * Confuses the target actor for a set time and passes the start and stop effect names to Confuse.
 * Targets without an actor are ignored.
 */
using UnityEngine;
using Core.Data.Annotations;

namespace MelviNex.DataEntities.Modifiers
{
    [DisplayName("Confusion")]
    public class ConfusionInstantModifierType : ModifierType
    {
        /// <summary>
        /// Seconds, as the description text says; passed unchanged to Confuse.
        /// </summary>
        [DisplayName("Duration")]
        public float duration = 12f;

        [DisplayName("Activate Effect")]
        public string activateEffect = "confusion_start";

        [DisplayName("Break Effect")]
        public string deactivateEffect = "confusion_stop";

        public override void Apply(Targetable target, Targetable source, IModifierContext a_context)
        {
            if (target && target.Actor)
            {
                target.Actor.Confuse(duration, activateEffect, deactivateEffect);
            }
        }

        public override string ToString()
        {
            return string.Format("causes a target to attack nearby allies for {0} seconds", duration);
        }
    }
}
