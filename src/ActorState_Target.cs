/*
 * Puts the actor into an aiming pose facing its current target. While a dash ability is ready, it
 * also slows game time and lowers the pitch of gameplay sound. TryTimeDilation runs on activation
 * and on each update until a dilation coroutine starts. That coroutine eases time down over
 * m_inDuration, holds it while this state stays current, and then eases back over m_outDuration.
 * Its timers use real time, so the scale they change does not slow them, and they advance only
 * during the play game state.
 */
using System.Collections;
using MelviNex.DataEntities;
using UnityEngine;

public class ActorState_Target : ActorState
{
    private bool m_isTimeDilationActive = false;

    [SerializeField]
    private float m_minimumTimeScale = 0.2f;
    [SerializeField]
    private float m_inDuration = 0.4f;
    [SerializeField]
    private float m_outDuration = 0.1f;
    [SerializeField]
    private float m_minimumPitch = 0.75f;
    [SerializeField]
    private bool m_targetActors = true;

    public bool TargetActors
    {
        get { return m_targetActors; }
    }

    /// <summary>
    /// The time scale is written only during play, but pitch always follows it. With the defaults
    /// 0.2 and 0.75, a scale of 0.6 gives a lerp of 0.5 and a pitch of 0.875.
    /// </summary>
    private float TimeScale
    {
        set
        {
            if (GameManager.Instance.ActiveGameState is GameState_Play)
            {
                Time.timeScale = value;
            }
            float lerp = Mathf.InverseLerp(m_minimumTimeScale, 1.0f, value);
            float pitch = Mathf.Lerp(m_minimumPitch, 1.0f, lerp);
            SoundChannel soundChannel = SoundManager.Instance.GetChannelByType(SoundChannel.Type.Gameplay);
            if (soundChannel != null)
            {
                soundChannel.Pitch = pitch;
            }
        }
    }

    public override Targetable SetTarget(Targetable target)
    {
        return target;
    }

    public override bool CanTransitionTo(ActorState otherState, bool force)
    {
        return force || otherState is ActorState_Idle || otherState is Ability; // HACK otherwise we don't time dilate if idle or attacking
    }

    protected override void OnActivate()
    {
        Actor.Model.PlayAnim("target", 0.25f);
        Actor.NavMeshAgent.Stop();
        // Cleared so that each activation can start a new dilation.
        m_isTimeDilationActive = false;

        TryTimeDilation();
    }

    protected override void OnProcess()
    {
        if (Actor.CurrentTarget && Actor.CurrentTarget != Actor.Targetable)
        {
            Actor.FacePosition(Actor.CurrentTarget.transform.position, false);
        }

        if (!m_isTimeDilationActive)
        {
            TryTimeDilation();
        }
    }

    protected override void OnDeactivate()
    {
        Actor.NavMeshAgent.Resume();
    }

    /// <summary>
    /// Starts dilation only for a Dash gesture ability of the player's class whose state could be
    /// entered by force and whose base activation requirements pass.
    /// </summary>
    private void TryTimeDilation()
    {
        foreach (var uiAbilityConfig in Player.Instance.classType.uiAbilities)
        {
            if (uiAbilityConfig.gestureType == GestureType.Dash)
            {
                var player = Player.Instance;
                var ability = player.Abilities.Abilities.Find(a => a.AbilityType == uiAbilityConfig.abilityType);
                if (ability != null)
                {
                    if (player.CurrentState == null || player.CurrentState.CanTransitionTo(ability, true))
                    {
                        if (ability.CheckBaseActivationRequirements())
                        {
                            StartCoroutine(TimeDilation());
                        }
                    }
                }
            }
        }
    }

    private IEnumerator TimeDilation()
    {
        m_isTimeDilationActive = true;

        float timestamp = Time.realtimeSinceStartup;

        float inTimer = 0.0f;
        while (inTimer < m_inDuration && Actor.CurrentState == this)
        {
            // Yielding first means the first step runs at t = 0, which is full speed.
            yield return null;
            float t = inTimer / m_inDuration;
            // Sine ease-out: halfway through, t of 0.5 becomes about 0.71, so most of the slowdown
            // happens early.
            t = Mathf.Sin(t * Mathf.PI * 0.5f);
            TimeScale = Mathf.Lerp(1.0f, m_minimumTimeScale, t);

            if (GameManager.Instance.ActiveGameState is GameState_Play)
            {
                // Real elapsed time is added only during play, so another game state pauses the
                // ramp. The timestamp is refreshed either way, so paused time is never counted
                // later.
                inTimer += Time.realtimeSinceStartup - timestamp;
            }
            timestamp = Time.realtimeSinceStartup;
        }

        // The minimum scale holds while this state stays current, and leaving the state starts the
        // ramp back up.
        while (Actor.CurrentState == this)
        {
            TimeScale = m_minimumTimeScale;
            yield return null;
        }

        timestamp = Time.realtimeSinceStartup;

        float outTimer = 0.0f;
        while (outTimer < m_outDuration)
        {
            yield return null;
            float t = outTimer / m_outDuration;
            t = Mathf.Sin(t * Mathf.PI * 0.5f);
            TimeScale = Mathf.Lerp(m_minimumTimeScale, 1.0f, t);

            if (GameManager.Instance.ActiveGameState is GameState_Play)
            {
                outTimer += Time.realtimeSinceStartup - timestamp;
            }
            timestamp = Time.realtimeSinceStartup;
        }

        // The loop ends before t reaches 1, so this sets normal time and pitch exactly.
        TimeScale = 1.0f;
    }
}
