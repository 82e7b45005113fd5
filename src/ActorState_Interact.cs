/*
 * Plays an interaction animation and sends the actor back to idle once the clip stops running. A
 * player faces and stops at the Interactable on its current target, and the "interact" animation
 * event triggers it. Other actors play the animation from their own NPCInteractable unless
 * interaction is disabled, and they never set a target to trigger.
 */
using UnityEngine;

public class ActorState_Interact : ActorState
{
    private Interactable m_target;
    private AnimationState m_animState;

    /// <summary>
    /// Unless the transition is forced, it waits until the interaction clip has finished or never
    /// started.
    /// </summary>
    public override bool CanTransitionTo(ActorState otherState, bool force)
    {
        return force || (m_animState == null || !m_animState.enabled);
    }

    protected override void OnActivate()
    {
        if (Actor is Player)
        {
            m_target = Actor.CurrentTarget.GetComponent<Interactable>();
            m_animState = Actor.Model.PlayAnim(m_target.ActorAnimation);
            Actor.FacePosition(m_target.transform.position, true);
            Actor.NavMeshAgent.Stop();
        }
        else
        {
            var user = Actor.GetComponent<NPCInteractable>();
            if (user != null && !user.DisableInteraction)
            {
                m_animState = Actor.Model.PlayAnim(user.Animation);
            }
        }
    }

    protected override void OnDeactivate()
    {
        Actor.NavMeshAgent.Resume();
    }

    protected override void OnProcess()
    {
        base.OnProcess();
        // A null state, for example from an NPC with interaction disabled, sends the actor to idle
        // on the first update.
        if (m_animState == null || !m_animState.enabled)
        {
            Actor.SetIdle();
            return;
        }
    }

    protected override void OnHandleAnimationEvent(string eventName)
    {
        switch (eventName)
        {
            case "interact":
                if (m_target != null)
                {
                    m_target.Interact();
                }
                break;
        }
    }
}
