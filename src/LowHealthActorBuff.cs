/*
 * Applies the buff's modifiers while the actor's health ratio is below a configured threshold and
 * reverts them once it rises back. m_applied keeps the apply and revert calls paired, and
 * deactivation reverts modifiers that are still applied.
 */
using UnityEngine;
using MelviNex.DataEntities;
using System;
using MelviNex.DataEntities.Modifiers;

/// <summary>
/// Checks the actor health ratio and buffs it while it is below a certain level
/// </summary>
public class LowHealthActorBuff : ActorBuff
{
    private LowHealthBuffModifierType m_lowHealthBuffType;
    private bool m_applied;

    public LowHealthActorBuff(LowHealthBuffModifierType type, Targetable source) : base(type, source) {
        m_lowHealthBuffType = type;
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
        var ratio = TargetActor.Destroyable.HealthRatio;

        // The comparison is strict: with a threshold of 0.3, a ratio of exactly 0.3 does not apply
        // the buff, and reaching 0.3 again reverts it.
        if(ratio < m_lowHealthBuffType.healthRatio) {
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
