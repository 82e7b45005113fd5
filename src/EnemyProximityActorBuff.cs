/*
 * Each frame it counts the opposing-team targetables within a configured radius of the actor and
 * applies the buff's modifiers while that count reaches enemyCount. m_applied makes sure the
 * modifiers are applied once when the threshold is reached and reverted once when it is lost.
 * Deactivation reverts them if they are still applied.
 */
using UnityEngine;
using MelviNex.DataEntities;
using System;
using System.Linq;
using MelviNex.DataEntities.Modifiers;

/// <summary>
/// Counts the enemies within a set radius of the actor and applies the buff while there are enough of them
/// </summary>
public class EnemyProximityActorBuff : ActorBuff
{

    private EnemyProximityBuffModifierType m_enemyProximityBuffType;
    private bool m_applied;

    public EnemyProximityActorBuff(EnemyProximityBuffModifierType type, Targetable source) : base(type, source) {
        m_enemyProximityBuffType = type;
    }

    protected override void OnActivate() {
        m_applied = false;
    }

    protected override void OnDeactivate() {
        if(m_applied) {
            m_applied = false;
            TargetActor.RevertModifiers(Type.modifiers);
        }
    }

    protected override void OnUpdate() {        
        // The enumeration is rebuilt every frame, so enemies that move in or out of the radius
        // take effect on the next update.
        var enemies = TargetActor.Targetable.EnumerateWithinRadius(m_enemyProximityBuffType.radius, TargetActor.Targetable.GetOpposingTeam());
        int count = enemies.Count();

        // With enemyCount 3, exactly three nearby enemies are enough; at two the modifiers are
        // reverted.
        if(count >= m_enemyProximityBuffType.enemyCount) {
            if(! m_applied) {
                m_applied = true;
                TargetActor.ApplyModifiers(Type.modifiers, Source);
            }
        }
        else if(m_applied) {
            m_applied = false;
            TargetActor.RevertModifiers(Type.modifiers);
        }
    }
}
