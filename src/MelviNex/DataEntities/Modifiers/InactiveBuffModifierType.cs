/*
 * Buff modifier whose CreateBuff returns an InactiveActorBuff tied to this definition and source;
 * the description puts the inactivity threshold (2 seconds by default) before the base text.
 */
using Core.Data.Annotations;

namespace MelviNex.DataEntities.Modifiers
{
    [DisplayName("Inactive Buff")]
    public class InactiveBuffModifierType : BuffModifierType
    {
        [DisplayName("Inactive Duration")]
        public float inactiveDuration = 2f;

        public override ActorBuff CreateBuff(Targetable source)
        {
            return new InactiveActorBuff(this, source);
        }

        public override string ToString()
        {
            return string.Format("when inactive for over {0} seconds, {1}", inactiveDuration, base.ToString());
        }
    }
}
