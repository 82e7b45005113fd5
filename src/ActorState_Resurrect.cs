/*
 * Plays the resurrect effect and animation and re-enables navigation. After m_ressurectLifeTime
 * seconds of scaled time it returns to idle and makes the actor targetable again.
 */
using UnityEngine;

public class ActorState_Resurrect : ActorState
{
    private float m_ressurectTimer = 0.0f;
    public float m_ressurectLifeTime = 2.0f;


    /// <summary>
    /// Only idle may follow this state, even when the transition is forced.
    /// </summary>
    public override bool CanTransitionTo(ActorState otherState, bool force)
    {
        if (otherState is ActorState_Idle)
        {
            return true;
        }
        return false;
    }

    protected override void OnActivate()
    {
        Debug.Log("Ressurect actor: " + Actor.name);
        
        //Play Effect
        Actor.PlayEffect("ressurect");

        //Play Animation
        Actor.Model.PlayAnim("resurrect", 0.25f);

        Actor.NavMeshAgent.enabled = true;
        Actor.NavMeshAgent.Resume();
    }

    protected override void OnProcess()
    {
        m_ressurectTimer += Time.deltaTime;
        if (m_ressurectTimer >= m_ressurectLifeTime)
        {
            Actor.SetState("idle");
            // The timer is reset so that a later resurrection counts from zero again.
            m_ressurectTimer = 0;

            Actor.Targetable.enabled = true;
        }
    }
}
