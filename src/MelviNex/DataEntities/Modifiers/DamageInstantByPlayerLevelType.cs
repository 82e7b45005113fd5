/*
 * Deals damage scaled by player level, per its description, through
 * Common.DoDamageInstantByPlayerLevel. The source is not passed to that call.
 */
using Core.Data.Annotations;
using Core.Data.Entities;

namespace MelviNex.DataEntities.Modifiers
{
    [DisplayName("Damage By Player Level")]
    public class DamageInstantByPlayerLevelType : ModifierType
    {
        [DisplayName("Damage Category")]
        public EntityRef<DamageCategoryType> damageCategory = new EntityRef<DamageCategoryType>();

        [DisplayName("Damage Ratio")]
        public float damageRatio = 1f;

        public override void Apply(Targetable a_target, Targetable a_source, IModifierContext a_context)
        {
            float actualDamageRatio = damageRatio;

            // Only a Falloff context from the AoE modifier changes the ratio, and null or any
            // other context leaves it. Example: ratio 2 with falloff value 0.25 passes 0.5.
            if (a_context != null)
            {
                AoEInstantModifierType.Falloff falloff = a_context as AoEInstantModifierType.Falloff;

                if (falloff != null)
                    actualDamageRatio *= falloff.value;
            }

            Common.DoDamageInstantByPlayerLevel(a_target, actualDamageRatio, damageCategory);
        }

        public override string ToString()
        {
            return string.Format("inflict {0} x player level as {1} damage", damageRatio, damageCategory.entity);
        }
    }
}
