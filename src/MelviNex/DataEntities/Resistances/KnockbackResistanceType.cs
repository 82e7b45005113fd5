/*
 * Resistance that scales an actor's knockback duration multiplier: Apply adds the configured
 * factor and Revert removes it.
 */
namespace MelviNex.DataEntities.Resistances
{
    using Core.Data.Annotations;
    using DataEntities;

    [DisplayName("Knockback")]
    public class KnockbackResistanceType : ResistanceType
    {
        [DisplayName("Multiplier")] public float multiplier;

        #region Resistance

        public override void Apply(Targetable target)
        {
            // Null targets and targets lacking an actor are ignored, which makes both calls no-ops
            // for them.
            if (target == null || target.Actor == null)
            {
                return;
            }

            target.Actor.knockbackDurationMultiplier.AddMultiplier(this.multiplier);
        }

        public override void Revert(Targetable target)
        {
            if (target == null || target.Actor == null)
            {
                return;
            }

            // Passes the same factor as Apply, so the two calls pair up.
            target.Actor.knockbackDurationMultiplier.RemoveMultiplier(this.multiplier);
        }

        #endregion
    }
}
