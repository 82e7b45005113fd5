/*
 * Deals damage as a ratio through Common.DoDamageInstant, with an optional effect on the target
 * and a crit chance bonus. When applied inside the AoE modifier, the ratio is scaled by its
 * Falloff value.
 */
using Core.Data.Annotations;
using Core.Data.Entities;

namespace MelviNex.DataEntities.Modifiers
{
    [DisplayName("Damage")]
    public class DamageInstantModifierType : ModifierType
    {
        [DisplayName("Damage Category")]
        public EntityRef<DamageCategoryType> damageCategory = new EntityRef<DamageCategoryType>();

        [DisplayName("Damage Effect")]
        public string damageEffect;

        [DisplayName("Crit Chance Bonus")]
        public float critChanceBonus = 0;

        [DisplayName("Damage Ratio")]
        public float damageRatio = 1f;

        public override void Apply(Targetable a_target, Targetable a_source, IModifierContext a_context)
        {
            if (a_target && !string.IsNullOrEmpty(damageEffect))
                ActorUtils.PlayEffect(a_target, damageEffect);

            float actualDamageRatio = damageRatio;

            // Example: damageRatio 1.5 with falloff value 0.5 gives 0.75. Outside an AoE the
            // context is not a Falloff and the ratio stays 1.5.
            if (a_context != null)
            {
                AoEInstantModifierType.Falloff falloff = a_context as AoEInstantModifierType.Falloff;

                if (falloff != null)
                    actualDamageRatio *= falloff.value;
            }

            Common.DoDamageInstant(a_target, a_source, actualDamageRatio, damageCategory, false, critChanceBonus);
        }

        public override string ToString()
        {
            // The ratio is shown as a whole percent, so 1.5 prints 150%.
            return string.Format("inflict {0:0}% {1} damage", damageRatio * 100, damageCategory.entity);
        }
    }
}
