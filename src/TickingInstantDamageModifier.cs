/*
 * Deals instant damage to the target at each interval, with a damage ratio that starts at
 * startDamageRatio and grows by growthRateRatio after every tick. It overrides the base OnUpdate
 * and keeps its own timer and tick counter. A tick is counted even when the target is missing or
 * dead, and the buff deactivates when the counter reaches zero. With a start of 1.0 and growth of
 * 0.5, successive ticks use ratios 1.0, 1.5 and 2.0.
 */
using UnityEngine;
using MelviNex.DataEntities;
using MelviNex.DataEntities.Modifiers;

public class TickingInstantDamageModifier : TickingActorBuff
{
    private TickingInstantDamageModifierType m_tickingType;
    private int m_ticks;
    private float m_currentTickTimer;
    private float m_currDamageMod;

    public TickingInstantDamageModifier(TickingInstantDamageModifierType type, Targetable source) : base(type, source) {
        m_tickingType = type;
        m_currentTickTimer = type.interval;
        m_ticks = type.ticks;
        m_currDamageMod = m_tickingType.startDamageRatio;
    }

    protected override void OnUpdate()
    {
        m_currentTickTimer -= Time.deltaTime;
        
        if (m_currentTickTimer <= 0)
        {
            if (TargetActor != null && !TargetActor.IsDead()) {
                Common.DoDamageInstant(TargetActor.Targetable, Source, m_currDamageMod, (DamageCategoryType)m_tickingType.damageCategory, true);
            }
            if(--m_ticks <= 0) {
                Deactivate();
            } else {
                m_currentTickTimer = m_tickingType.interval;
            }
            m_currDamageMod += m_tickingType.growthRateRatio;
        }
    }
}
