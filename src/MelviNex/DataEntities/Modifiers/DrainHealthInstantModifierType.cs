/*
 * Moves health from target to source. The amount is a ratio of the source's maximum health; it is
 * dealt to the target as damage and then given to the source in full.
 */
using UnityEngine;
using Core.Data.Annotations;
using Core.Data.Entities;

namespace MelviNex.DataEntities.Modifiers
{
    [DisplayName("Drain Health")]
    public class DrainHealthInstantModifierType : ModifierType
    {
        [DisplayName("Damage Category")]
        public EntityRef<DamageCategoryType> damageCategory = new EntityRef<DamageCategoryType>();

        [DisplayName("Health Ratio")]
        public float healthRatio = 0.1f;

        public override void Apply(Targetable a_target, Targetable a_source, IModifierContext a_context)
        {
            // Both sides need a Destroyable, otherwise nothing happens.
            if (!a_source.Destroyable || !a_target.Destroyable)
                return;

            // Example: source maxHealth 400 and ratio 0.1 drain 40. The source gains 40 whatever
            // the damage call actually removed.
            float damageAmount = a_source.Destroyable.maxHealth * healthRatio;

            a_target.Destroyable.TakeDamage(a_source, damageAmount, damageCategory, false, false);
            a_source.Destroyable.GiveHealth(damageAmount);
        }

        public override string ToString()
        {
            return string.Format("{0}% of caster's maximum health drained from target", healthRatio * 100);
        }
    }
}
