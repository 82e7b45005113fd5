/*
 * Buff modifier that creates a TickingActorBuff and holds its tick effect, interval and tick
 * count.
 */
using Core.Data.Annotations;
using Core.Data.Entities;

namespace MelviNex.DataEntities.Modifiers
{
    [DisplayName("Ticking Buff")]
    public class TickingBuffModifierType : BuffModifierType
    {
        [DisplayName("Tick Effect")]
        public string tickEffect;

        [DisplayName("Interval")]
        public float interval = 1f; // seconds

        [DisplayName("Ticks")]
        public int ticks = 5;

        public override ActorBuff CreateBuff(Targetable source)
        {
            return new TickingActorBuff(this, source);
        }

        public override string ToString()
        {
            // Ticks of -1 print as unlimited. Interval 2 with ticks 3 gives "every 2 seconds for 3
            // ticks, " followed by the child modifiers.
            return string.Format("every {0} second{1} for {2} tick{3}, {4}", interval, (interval != 1f) ? "s" : string.Empty, (ticks == -1) ? "unlimited" : ticks.ToString(), (ticks != 1) ? "s" : string.Empty, base.ToString());
        }
    }
}
