/*
 * Buff modifier that creates an EnemyProximityActorBuff. enemyCount and radius are the trigger
 * settings its description spells out.
 */
using Core.Data.Annotations;
using Core.Data.Entities;

namespace MelviNex.DataEntities.Modifiers
{
    [DisplayName("Enemy Proximity Buff")]
    public class EnemyProximityBuffModifierType : BuffModifierType
    {
        [DisplayName("Enemy Count")]
        public int enemyCount = 5;

        [DisplayName("Radius")]
        public float radius = 8f;

        public override ActorBuff CreateBuff(Targetable source)
        {
            return new EnemyProximityActorBuff(this, source);
        }
        
        public override string ToString()
        {
            // The base ToString adds the child modifier list after the condition.
            return string.Format("when surrounded by {0} enemies within {1} yards, {2}", enemyCount, radius, base.ToString());
        }
    }
}
