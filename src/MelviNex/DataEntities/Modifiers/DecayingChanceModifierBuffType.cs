/*
 * Buff modifier whose buff is a DecayingChanceActorBuff, created with this type and the source. It
 * stores that buff's settings: a cap on infections, an ordered list of chance levels and a buff
 * category restriction.
 */
using System.Collections.Generic;
using Core.Data;
using Core.Data.Entities;
using Core.Data.Annotations;

namespace MelviNex.DataEntities.Modifiers
{
    [DisplayName("Decaying Chance Buff")]
    public class DecayingChanceModifierBuffType : BuffModifierType
    {
        [DisplayName("Max Infects")] public int maxInfects = 0;

        [DisplayName("Chance Levels")]
        public List<ChanceLevel> chanceLevels = new List<ChanceLevel>();

        [DisplayName("Buff Restriction")] public EntityRef<BuffCategoryType> buffRestriction = new EntityRef<BuffCategoryType>();

        public override ActorBuff CreateBuff(Targetable source)
        {
            return new DecayingChanceActorBuff(this, source);
        }

        /// <summary>
        /// A type of its own, separate from the brain worms ChanceLevel, though both hold only a
        /// chance value.
        /// </summary>
        public class ChanceLevel : IEntityContainer
        {
            public float chance;
        }

        public override string ToString()
        {
            return "decaying chance modifier";
        }
    }
}
