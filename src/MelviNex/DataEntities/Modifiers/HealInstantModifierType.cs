/*
 * Can play separate effects on target and source, then heals the target by healthRatio through
 * GiveHealthRatio. The effects play even when the target has no Destroyable.
 */
using UnityEngine;
using Core.Data.Annotations;

namespace MelviNex.DataEntities.Modifiers
{
    [DisplayName("Heal Target")]
    public class HealInstantModifierType : ModifierType
    {
        [DisplayName("Health Ratio")]
        public float healthRatio = 0;

        [DisplayName("Target Effect")]
        public string targetEffect;

        [DisplayName("Source Effect")]
        public string sourceEffect;

        public override void Apply(Targetable a_target, Targetable a_source, IModifierContext a_context)
        {
            // Each step checks its own object, so a null source still lets the target effect and
            // the heal run.
            if (a_target && !string.IsNullOrEmpty(targetEffect))
                ActorUtils.PlayEffect(a_target, targetEffect);

            if (a_source && !string.IsNullOrEmpty(sourceEffect))
                ActorUtils.PlayEffect(a_source, sourceEffect);

            // healthRatio is passed on unchanged.
            if (a_target && a_target.Destroyable)
                a_target.Destroyable.GiveHealthRatio(healthRatio);
        }

        public override string ToString()
        {
            return string.Format("heal {0}% of target's max health", healthRatio);
        }
    }
}
