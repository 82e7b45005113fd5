/*
 * Holds an actor disabled by a stun or a knockback until both timers have run out, then returns it
 * to idle. Callers start each effect with Stun or Knockback. OnProcess counts the timers down by
 * frame time, and the end effects queued by stuns play once when the state is left.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActorState_Stunned : ActorState
{
    private float m_stunTimer;
    private Vector3 m_vel;
    private float m_knockbackTimer;
    private List<string> m_stunBreakEffectNames = new List<string>();

    /// <summary>
    /// Stuns stack: a 1.5 s stun arriving while 0.5 s remains gives 2 s, and the animation restarts
    /// only when no stun is running.
    /// </summary>
    public void Stun(float duration, string animationName, string startEffectName, string endEffectName)
    {
        if (m_stunTimer <= 0.0f)
        {
            Actor.PlayAnim(animationName);
        }
        Actor.NavMeshAgent.ResetPath();
        if (!string.IsNullOrEmpty(startEffectName))
        {
            Actor.PlayEffect(startEffectName);
        }
        if (!string.IsNullOrEmpty(endEffectName))
        {
            m_stunBreakEffectNames.Add(endEffectName);
        }
        m_stunTimer += duration;
    }

    public void Knockback(float duration, string animationName, string startEffectName, Vector3 knockbackDir, float knockbackSpeed)
    {
        Actor.PlayAnim(animationName);

        // Knockback cancels any remaining stun time and sets the agent's velocity directly, with
        // rotation updates turned off.
        m_vel = knockbackDir * knockbackSpeed;
        Actor.NavMeshAgent.Resume();
        Actor.NavMeshAgent.ResetPath();
        Actor.NavMeshAgent.velocity = m_vel;
        Actor.NavMeshAgent.updateRotation = false;

        if (!string.IsNullOrEmpty(startEffectName))
        {
            Actor.PlayEffect(startEffectName);
        }

        m_stunTimer = 0.0f;
        m_knockbackTimer = duration;
    }

    public override bool CanTransitionTo(ActorState otherState, bool force)
    {
        return force || (m_stunTimer <= 0.0f && m_knockbackTimer <= 0.0f);
    }

    protected override void OnActivate()
    {
        m_stunTimer = 0.0f;
        m_knockbackTimer = 0.0f;
    }

    protected override void OnDeactivate()
    {
        m_stunBreakEffectNames.ForEach(e => Actor.PlayEffect(e));
        m_stunBreakEffectNames.Clear();
    }

    protected override void OnProcess()
    {
        if (m_stunTimer > 0.0f)
        {
            m_stunTimer -= Time.deltaTime;
        }

        if (m_knockbackTimer > 0.0f)
        {
            m_knockbackTimer -= Time.deltaTime;

            // Each frame keeps 90% of the velocity, so the decay depends on frame rate; after 10
            // frames about 35% remains.
            float friction = 0.1f;
            m_vel -= m_vel * friction;
            Actor.NavMeshAgent.velocity = m_vel;
            Actor.NavMeshAgent.updateRotation = false;
        }
        else
        {
            // Without knockback the agent stays stopped.
            Actor.NavMeshAgent.Stop();
        }

        if (m_stunTimer <= 0.0f && m_knockbackTimer <= 0.0f)
        {
            Actor.SetState("idle");

            if (Actor.CurrentTarget)
            {
                Actor.SetTarget(Actor.CurrentTarget);
            }
            Actor.NavMeshAgent.Stop();
        }

        //Reset combat timer
        Actor.ResetCombatTimer();
    }
}
