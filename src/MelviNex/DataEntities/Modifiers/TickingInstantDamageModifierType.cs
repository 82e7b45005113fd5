/*
 * Ticking buff variant whose buff is a TickingInstantDamageModifier. It adds a damage category
 * plus start damage and growth ratios for that buff.
 */
using Core.Data.Annotations;
using Core.Data.Entities;

namespace MelviNex.DataEntities.Modifiers
{
    [DisplayName("Ticking Instant Damage Buff")]
    public class TickingInstantDamageModifierType : TickingBuffModifierType
    {
        [DisplayName("Damage Category")]
        public EntityRef<DamageCategoryType> damageCategory = new EntityRef<DamageCategoryType>();
        public float growthRateRatio;
        public float startDamageRatio;

        public override ActorBuff CreateBuff(Targetable source)
        {
            return new TickingInstantDamageModifier(this, source);
        }

        public override string ToString()
        {
            // Same text as the base ticking format but without the unlimited case, so ticks -1
            // prints as "-1 ticks".
            return string.Format("every {0} second{1} for {2} tick{3}, {4}", interval, (interval != 1f) ? "s" : string.Empty, ticks, (ticks != 1) ? "s" : string.Empty, base.ToString());
        }
    }
}
