/*
 * Moves an actor toward its current target each update. It plays the move animation while
 * travelling and switches to idle on arrival or on failure.
 */
using UnityEngine;

public class ActorState_Move : ActorState
{

    private string m_overrideAnimation;

    /// <summary>
    /// Finds the actor's registered "move" state to choose the clip, and passes moveSpeed as the
    /// last PlayAnim argument.
    /// </summary>
    public static void PlayMoveAnimation(Actor a_actor)
    {
        var state = a_actor.StateSet.FindState("move") as ActorState_Move;
        a_actor.Model.PlayAnim(state.Animation, 0.25f, ActorModel.AnimMode.Default, a_actor.moveSpeed);
    }

    public string Animation
    {
        get { return string.IsNullOrEmpty(m_overrideAnimation) ? "move" : m_overrideAnimation; }
        set { m_overrideAnimation = value; }
    }

    protected override void OnProcess()
    {
        // The stop distance is zero for a hidden target and otherwise the sum of both radii. For
        // example, radii of 0.5 and 0.3 stop the actor 0.8 away.
        float radius = 0.0f;
        if (!Actor.CurrentTarget.hidden)
        {
            radius = Actor.CurrentTarget.radius + Actor.Targetable.radius;
        }

        Actor.MoveResult result = Actor.UpdateMoving(Actor.CurrentTarget, Actor.moveSpeed, radius, Actor.MoveFlag.None);
        if (result == Actor.MoveResult.Arrived)
        {
            Actor.FinishedMovingToTarget(Actor.CurrentTarget);
            // FinishedMovingToTarget may already have changed the state, so idle is set only if
            // this state is still current.
            if (Actor.CurrentState == this)
            {
                Actor.SetState("idle");
            }
        }
        else if (result == Actor.MoveResult.Fail)
        {
            Debug.LogWarning("Actor " + Actor.name + " failed to reach target");
            Actor.SetState("idle");
        }
        else
        {
            PlayMoveAnimation(Actor);
        }
    }
}
