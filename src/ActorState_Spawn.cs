/*
 * Plays the spawn point's animation for a newly spawned actor, keeping it untargetable and
 * invulnerable and keeping the spawn point locked until the state ends. The clip is frozen for a
 * random 0 to 2 seconds and then runs at its original speed. Once the clip stops, the actor goes
 * idle.
 */
using System.Collections;
using UnityEngine;

public class ActorState_Spawn : ActorState
{
    private AnimationState m_animState;
    private float m_animSpeed;

    private EncounterSpawnPoint SpawnPoint
    {
        get { return Actor.SpawnPoint as EncounterSpawnPoint; }
    }

    /// <summary>
    /// The force flag is ignored here, so no transition happens while the spawn clip is still
    /// enabled.
    /// </summary>
    public override bool CanTransitionTo(ActorState otherState, bool force)
    {
        return m_animState == null || !m_animState.enabled;
    }

    protected override void OnActivate()
    {
        Actor.Targetable.enabled = false;
        Actor.Destroyable.godMode = true;
        SpawnPoint.IsLocked = true;
        StartCoroutine(PlaySpawnAnimation());
    }

    protected override void OnDeactivate()
    {
        Actor.Targetable.enabled = true;
        Actor.Destroyable.godMode = false;
        SpawnPoint.IsLocked = false;
    }

    protected override void OnProcess()
    {
        base.OnProcess();
        if (m_animState == null || !m_animState.enabled)
        {
            Actor.SetIdle();
            return;
        }
    }

    private IEnumerator PlaySpawnAnimation()
    {
        m_animState = Actor.Model.PlayAnim(SpawnPoint.spawnAnimation);
        if (m_animState != null)
        {
            // The original speed is saved so the frozen clip can be restored after the random
            // delay.
            m_animSpeed = m_animState.speed;
            m_animState.speed = 0.0f;
        }

        yield return new WaitForSeconds(Random.Range(0.0f, 2.0f));

        if (m_animState != null)
        {
            m_animState.speed = m_animSpeed;
        }
    }
}
