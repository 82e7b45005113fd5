using UnityEngine;

/// <summary>
/// Entered by force when the Destroyable dies. Targeting and the nav agent are switched off
/// (ActorState_Resurrect turns them back on), and only resurrection may follow.
/// </summary>
public class ActorState_Dead : ActorState
{
    public override bool CanTransitionTo(ActorState otherState, bool force)
    {
        return otherState is ActorState_Resurrect;
    }

    protected override void OnActivate()
    {
        Actor.Targetable.enabled = false;
        Actor.NavMeshAgent.enabled = false;
        Actor.StopAllEffects();

        // The last hit's impulse throws the ragdoll; models that cannot ragdoll play their death
        // clip instead.
        if (Actor.Model.CanRagdoll)
        {
            Actor.Model.SwitchToRagdoll(Actor.LastAbilityImpulse);
        }
        else
        {
            Actor.Model.PlayAnim("death", 0.25f);
        }
    }
}
