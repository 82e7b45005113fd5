/*
 * Resistance that registers a damage multiplier for one damage category on a target's destroyable
 * part, and unregisters it again on Revert.
 */
namespace MelviNex.DataEntities.Resistances
{
    using Core.Data.Annotations;
    using Core.Data.Entities;
    using DataEntities;

    [DisplayName("Damage")]
    public class DamageResistanceType : ResistanceType
    {
        [DisplayName("Multiplier")]
        public float multiplier;

        [DisplayName("Damage Category")]
        public EntityRef<DamageCategoryType> damageCategory = new EntityRef<DamageCategoryType>();

        #region Resistance

        public override void Apply(Targetable target)
        {
            // Targets with nothing destroyable are skipped.
            if (target == null || target.Destroyable == null)
            {
                return;
            }

            target.Destroyable.AddDamageMultiplier((DamageCategoryType)this.damageCategory, this.multiplier);
        }

        public override void Revert(Targetable target)
        {
            if (target == null || target.Destroyable == null)
            {
                return;
            }

            // The category and multiplier match what Apply passed to AddDamageMultiplier, so this
            // call undoes that one.
            target.Destroyable.RemoveDamageMultiplier((DamageCategoryType)this.damageCategory, this.multiplier);
        }

        #endregion
    }
}
