/*
 * Buff modifier producing PoweredActorBuff instances; cost and rate are the power amount and
 * interval in seconds quoted in the description, 10 power every 1 second by default.
 */
using Core.Data.Annotations;

namespace MelviNex.DataEntities.Modifiers
{
    [DisplayName("Powered Buff")]
    public class PoweredBuffModifierType : BuffModifierType
    {
        [DisplayName("Power Cost")]
        public float cost = 10f;

        [DisplayName("Rate")]
        public float rate = 1f;

        public override ActorBuff CreateBuff(Targetable source)
        {
            return new PoweredActorBuff(this, source);
        }

        public override string ToString()
        {
            return string.Format("while {0} power can be consumed every {1} seconds, {2}", cost, rate, base.ToString());
        }
    }
}
