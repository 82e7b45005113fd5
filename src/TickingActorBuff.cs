/*
 * Counts down an interval each frame and, when it expires on a living target, plays the optional
 * tick effect and applies the linked modifiers again. A tick count of -1 repeats forever; any
 * other count deactivates the buff once the last tick has been applied.
 */
using UnityEngine;
using MelviNex.DataEntities;
using MelviNex.DataEntities.Modifiers;

/// <summary>
/// Repeatedly applies its linked modifier group at a set interval until its ticks run out
/// </summary>
public class TickingActorBuff : ActorBuff
{
    private TickingBuffModifierType m_tickingType;
    private int m_ticks;
    private float m_currentTickTimer;

    public TickingActorBuff(TickingBuffModifierType type, Targetable source) : base(type, source)
    {
        m_tickingType = type;
        // The timer starts at a full interval, so the first tick comes one interval after creation
        // rather than at once.
        m_currentTickTimer = type.interval;
        m_ticks = type.ticks;
    }

    protected override void OnUpdate()
    {
        m_currentTickTimer -= Time.deltaTime;
        
        // The timer keeps falling while the target is dead or missing; the tick fires on the first
        // frame the target is alive again.
        if (m_currentTickTimer <= 0 && TargetActor != null && !TargetActor.IsDead())
        {
            if(! string.IsNullOrEmpty(m_tickingType.tickEffect)) {
                TargetActor.PlayEffect(m_tickingType.tickEffect);
            }

            TargetActor.ApplyModifiers(m_tickingType.modifiers, Source);
            // With ticks 3 the modifiers are applied three times and the third tick calls
            // Deactivate; -1 skips the decrement.
            if(m_ticks != -1 && --m_ticks <= 0)
            {
                Deactivate();
            } else {
                m_currentTickTimer = m_tickingType.interval;
            }
        }
    }
}
