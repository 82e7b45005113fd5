/*
 * Resistance that adds a configured factor to an actor's stun duration multiplier on Apply and
 * removes it on Revert.
 */
namespace MelviNex.DataEntities.Resistances
{
    using Core.Data.Annotations;
    using DataEntities;

    [DisplayName("Stun")]
    public class StunResistanceType : ResistanceType
    {
        [DisplayName("Multiplier")]
        public float multiplier;

        #region Resistance

        public override void Apply(Targetable target)
        {
            // Without an actor there is no stun multiplier to change, so the call returns early.
            if (target == null || target.Actor == null)
            {
                return;
            }

            target.Actor.stunDurationMultiplier.AddMultiplier(this.multiplier);
        }

        public override void Revert(Targetable target)
        {
            if (target == null || target.Actor == null)
            {
                return;
            }

            target.Actor.stunDurationMultiplier.RemoveMultiplier(this.multiplier);
        }

        #endregion
    }
}
