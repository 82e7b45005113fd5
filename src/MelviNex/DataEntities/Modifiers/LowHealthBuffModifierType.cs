/*
 * Buff modifier that creates a LowHealthActorBuff. healthRatio is the threshold shown in its
 * description.
 */
using Core.Data.Annotations;
using Core.Data.Entities;

namespace MelviNex.DataEntities.Modifiers
{
    [DisplayName("Low Health Buff")]
    public class LowHealthBuffModifierType : BuffModifierType
    {
        [DisplayName("Health Ratio")]
        public float healthRatio = 0.25f;

        public override ActorBuff CreateBuff(Targetable source)
        {
            return new LowHealthActorBuff(this, source);
        }

        public override string ToString()
        {
            // 0.25 prints "below 25%", followed by the child modifier list.
            return string.Format("when health below {0}%, {1}", healthRatio * 100f, base.ToString());
        }
    }
}
