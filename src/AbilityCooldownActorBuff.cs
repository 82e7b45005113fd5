/*
 * Adds a power-regeneration offset to the target actor's ActorAbilities multiplier while at least
 * a configured number of its abilities are cooling down, and takes it off when fewer are. OnUpdate
 * recounts the cooling abilities each frame and uses m_applied so the offset is added once and
 * removed once, never stacked. OnDeactivate removes an offset that is still applied, so the
 * multiplier is left without this buff's share.
 */
using UnityEngine;
using MelviNex.DataEntities;
using System;
using MelviNex.DataEntities.Modifiers;

/// <summary>
/// Raises the actor's power regeneration while enough of its abilities are cooling down
/// </summary>
public class AbilityCooldownActorBuff : ActorBuff
{

    private AbilityCooldownBuffModifierType m_regenPowerBuffType;
    /// <summary>
    /// True only between a matching AddOffset and RemoveOffset; it is reset on activation and
    /// checked before either call.
    /// </summary>
    private bool m_applied;

    public AbilityCooldownActorBuff(AbilityCooldownBuffModifierType type, Targetable source) : base(type, source) {
        m_regenPowerBuffType = type;
    }
    
    protected override void OnActivate() {
        m_applied = false;
    }

    protected override void OnDeactivate() {
        if(m_applied) {
            m_applied = false;
            TargetActor.GetComponent<ActorAbilities>().powerRegenMultiplier.RemoveOffset(m_regenPowerBuffType.powerAddRatio);
        }
    }

    protected override void OnUpdate() {
        var count = 0;
        foreach(var i in TargetActor.Abilities.Abilities) {
            if(i.IsCoolingDown) {
                ++count;
            }
        }

        // With numAbilities 2, two cooling abilities add the offset once, and later frames with
        // two or more change nothing; dropping to one cooling ability removes it.
        if(count >= m_regenPowerBuffType.numAbilities && ! m_applied) {
            TargetActor.GetComponent<ActorAbilities>().powerRegenMultiplier.AddOffset(m_regenPowerBuffType.powerAddRatio);
            m_applied = true;
        }
        else if(count < m_regenPowerBuffType.numAbilities && m_applied) {
            TargetActor.GetComponent<ActorAbilities>().powerRegenMultiplier.RemoveOffset(m_regenPowerBuffType.powerAddRatio);
            m_applied = false;
        }
    }

}
