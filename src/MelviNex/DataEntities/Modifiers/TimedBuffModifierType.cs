/*
 * Buff modifier that creates a TimedActorBuff lasting duration seconds.
 */
using Core.Data.Annotations;
using Core.Data.Entities;

namespace MelviNex.DataEntities.Modifiers
{
    [DisplayName("Timed Buff")]
    public class TimedBuffModifierType : BuffModifierType
    {
        [DisplayName("Duration")]
        public float duration = 10f;

        public override ActorBuff CreateBuff(Targetable source)
        {
            return new TimedActorBuff(this, source);
        }

        public override string ToString()
        {
            // A duration of 10 prints "for 10 secs, " and then the child modifier list.
            return string.Format("for {0} secs, {1}", duration, base.ToString());
        }
    }
}
