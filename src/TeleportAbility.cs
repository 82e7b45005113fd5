/*
 * Moves the actor onto its current target, either instantly or by flying at a set speed, and
 * applies an attack hit at the start. Activation stops and disables the nav agent and faces the
 * target. It then either plays an animation whose "hit" event starts the teleport, or starts it at
 * once. While flying, the animation is frozen at speed 0 and restored on stop. OnProcess moves the
 * actor each tick, and it returns to idle once the actor is not flying and the animation is gone
 * or disabled.
 */
using MelviNex.DataEntities;
using MelviNex.DataEntities.Abilities;
using UnityEngine;

public class TeleportAbility : Ability
{
    public TeleportAbilityType TeleportAbilityType
    {
        get
        {
            return (TeleportAbilityType)AbilityType;
        }
    }

    private AnimationState m_animation;
    private float m_animSpeed;
    private bool m_teleporting;

    public override bool CanActivate()
    {
        // A current target is required and may not be the actor itself.
        if (base.CanActivate() && Actor.CurrentTarget && Actor.Targetable != Actor.CurrentTarget)
        {
            // Only allow gestures while player is targeting
            if (Actor != Player.Instance || !InputManager.Instance.IsActivatingAbilityForGesture || Player.Instance.CurrentState.stateName == "target")
            {

                // Check range to target
                var distanceToTarget = Vector3.Distance(Actor.CurrentTarget.transform.position, transform.position);

                NavMeshHit out_navHit;
                // The distance must lie strictly between min and max, and a navmesh point must
                // exist within 1 unit of the target.
                if (distanceToTarget > TeleportAbilityType.distanceMin && distanceToTarget < TeleportAbilityType.distanceMax &&
                     NavMesh.SamplePosition(Actor.CurrentTarget.transform.position, out out_navHit, 1f, NavMesh.AllAreas))
                {
                    return true;
                }
            }
        }

        return false;
    }

    public override bool CanTransitionTo(ActorState otherState, bool force)
    {
        // Unforced transitions wait until the flight has ended and the animation has been cleared
        // in OnProcess.
        return base.CanTransitionTo(otherState, force) && (force || (!m_teleporting && m_animation == null));
    }

    protected override void OnActivate()
    {
        base.OnActivate();
        m_teleporting = false;
        Actor.NavMeshAgent.velocity = Vector3.zero;
        Actor.NavMeshAgent.Stop();
        // The agent is disabled so that it does not drive the transform while OnProcess and
        // OnTeleportStop set the position directly.
        Actor.NavMeshAgent.enabled = false;

        Actor.FacePosition(AbilityTarget.transform.position);

        if (!string.IsNullOrEmpty(TeleportAbilityType.animation))
        {
            m_animation = Actor.Model.PlayAnim(TeleportAbilityType.animation);
        }
        else
        {
            OnTeleportStart();
        }
    }

    protected override void OnDeactivate()
    {
        Actor.NavMeshAgent.enabled = true;
        Actor.NavMeshAgent.Resume();

        if(m_teleporting)
        {
            OnTeleportStop(false);
        }

        base.OnDeactivate();
    }

    protected override void OnProcess()
    {
        base.OnProcess();

        var dontStop = false;

        if (m_teleporting && TeleportAbilityType.speed > 0.0f)
        {
            var toTarget = (AbilityTarget.transform.position - Actor.transform.position);
            var distance = toTarget.magnitude;
            // Example: speed 10 and deltaTime 0.02 give a 0.2 step; a target 1 away moves the
            // actor 0.2 along the line, and once the distance is at most 0.2 the actor snaps onto
            // the target.
            var flightDist = TeleportAbilityType.speed * Time.deltaTime;

            // Check if teleport finished
            if (distance <= flightDist)
            {
                OnTeleportStop(true);
            }
            else
            {
                dontStop = true;
                toTarget = Actor.transform.position + toTarget * (flightDist / distance);
                Actor.transform.position = toTarget;
            }
        }

        if (!dontStop)
        {
            // Stop dashing only when the animation finished
            if (m_animation == null || !m_animation.enabled)
            {
                m_animation = null;
                AbilityTarget = null;
                Actor.SetIdle();
            }
        }
    }

    protected override void OnHandleAnimationEvent(string eventName)
    {
        switch (eventName)
        {
            case "hit":
                OnTeleportStart();
                break;
        }
    }

    private void OnTeleportStart()
    {
        m_teleporting = true;

        if(TeleportAbilityType.hideActorModel)
            Actor.Model.Visible = false;

        if(m_animation != null)
        {
            // The clip pauses mid-flight; the saved speed is restored in OnTeleportStop.
            m_animSpeed = m_animation.speed;
            m_animation.speed = 0.0f;
        }

        if(!string.IsNullOrEmpty(TeleportAbilityType.startEffect))
        {
            Actor.PlayEffect(TeleportAbilityType.startEffect);
        }

        Actor.AttackHit(AbilityTarget, TeleportAbilityType.modifiers, this, true, null, null);

        // A zero or negative speed makes the teleport instant, ending in the same call.
        if(TeleportAbilityType.speed <= 0.0f)
        {
            OnTeleportStop(true);
        }
    }

    private void OnTeleportStop(bool a_success)
    {
        m_teleporting = false;

        if (TeleportAbilityType.hideActorModel)
            Actor.Model.Visible = true;

        if (m_animation != null)
        {
            m_animation.speed = m_animSpeed;
        }

        if (!string.IsNullOrEmpty(TeleportAbilityType.stopEffect))
        {
            Actor.PlayEffect(TeleportAbilityType.stopEffect);
        }

        if(a_success)
        {
            // Only a successful stop snaps onto the target; a stop from OnDeactivate leaves the
            // actor where it is.
            Actor.transform.position = AbilityTarget.transform.position;
        }
    }

    public override Ability.Impulse GetImpulse(Targetable target)
    {
        // The impulse is a fixed world-forward direction, with Strength left at its default.
        return new Ability.Impulse { Direction = Vector3.forward };
    }
}
