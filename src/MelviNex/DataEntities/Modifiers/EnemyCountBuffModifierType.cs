/*
 * Buff modifier whose buffs are EnemyCountBuff instances built from this definition and the
 * source; its description puts the enemyCount threshold before the base buff text.
 */
using Core.Data.Annotations;

namespace MelviNex.DataEntities.Modifiers
{
    [DisplayName("Enemy Count Buff")]
    public class EnemyCountBuffModifierType : BuffModifierType
    {
        [DisplayName("Enemy Count")]
        public int enemyCount = 1;

        public override ActorBuff CreateBuff(Targetable source)
        {
            return new EnemyCountBuff(this, source);
        }

        public override string ToString()
        {
            return string.Format("when in combat with {0} enemies, {1}", enemyCount, base.ToString());
        }
    }
}
