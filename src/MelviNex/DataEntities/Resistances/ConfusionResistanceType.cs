/*
 * Resistance that scales an actor's confusion duration by a configured multiplier, added on Apply
 * and removed again on Revert.
 */
namespace MelviNex.DataEntities.Resistances
{
    using Core.Data.Annotations;
    using DataEntities;

    [DisplayName("Confusion")]
    public class ConfusionResistanceType : ResistanceType
    {
        [DisplayName("Multiplier")] public float multiplier;

        #region Resistance

        public override void Apply(Targetable target)
        {
            // Targets without an actor are skipped, so the resistance has no effect on them.
            if (target == null || target.Actor == null)
            {
                return;
            }

            target.Actor.confusionDurationMultiplier.AddMultiplier(this.multiplier);
        }

        public override void Revert(Targetable target)
        {
            if (target == null || target.Actor == null)
            {
                return;
            }

            // Removes the same value Apply added, so the two calls cancel out.
            target.Actor.confusionDurationMultiplier.RemoveMultiplier(this.multiplier);
        }

        #endregion
    }
}
