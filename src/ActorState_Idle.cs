/*
 * Keeps an actor standing still while it loops an idle animation and now and then breaks into a
 * random emote. On activation the navigation agent is stopped and stops updating the position, and
 * deactivation undoes both. The emote coroutine is restarted whenever the combat flag changes or
 * the Animation override is set, so the loop always plays the clips for the current mode.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ActorState_Idle : ActorState
{
    private const string Idle = "idle";
    private const string CombatIdle = "combat_idle";
    private const string IdleEmotePrefix = "idle_emote";
    private const string CombatIdleEmotePrefix = "combat_idle_emote";
    /// <summary>
    /// Emote gaps are counted in idle clip lengths, and because integer Random.Range excludes its
    /// maximum the gap is 3 to 5 loops.
    /// </summary>
    private const int EmoteFrequencyMin = 3;
    private const int EmoteFrequencyMax = 6;

    private string m_overrideAnimation;
    private bool m_wasInCombat;
    private Coroutine m_idleRoutine;

    public string Animation
    {
        set
        {
            m_overrideAnimation = value;
            RestartIdleAnimations();
        }
    }

    protected override void OnActivate()
    {
        m_wasInCombat = Actor.IsInCombat;
        RestartIdleAnimations();
        Actor.NavMeshAgent.Stop();
        Actor.NavMeshAgent.updatePosition = false;
    }

    protected override void OnProcess()
    {
        base.OnProcess();
        bool isInCombat = Actor.IsInCombat;
        if (isInCombat != m_wasInCombat)
        {
            m_wasInCombat = isInCombat;
            RestartIdleAnimations();
        }
    }

    /// <summary>
    /// Any running loop is stopped before the new one starts, so only one coroutine drives the
    /// model at a time.
    /// </summary>
    private void RestartIdleAnimations()
    {
        if (m_idleRoutine != null)
        {
            StopCoroutine(m_idleRoutine);
        }
        m_idleRoutine = StartCoroutine(PlayIdleAnimations());
    }

    protected override void OnDeactivate()
    {
        StopAllCoroutines();
        Actor.NavMeshAgent.Resume();
        Actor.NavMeshAgent.updatePosition = true;
    }

    private IEnumerator PlayIdleAnimations()
    {
        bool isOverride = !string.IsNullOrEmpty(m_overrideAnimation);
        // An override takes priority over combat state. For example, override "sit" plays "sit"
        // and then looks for emote aliases starting with "sit_emote".
        string idle = isOverride ? m_overrideAnimation : m_wasInCombat ? CombatIdle : Idle;
        AnimationState animState = Actor.Model.PlayAnim(idle, 0.25f);
        if (animState != null)
        {
            IEnumerable<string> emotes = Actor.Model.anims.GetAliasesThatStartWith(isOverride ? m_overrideAnimation + "_emote" : m_wasInCombat ? CombatIdleEmotePrefix : IdleEmotePrefix);
            var emoteCount = emotes.Count();
            // With no matching emotes the coroutine ends after starting the idle clip once.
            if (emoteCount > 0)
            {
                while (true)
                {
                    int frequency = Random.Range(EmoteFrequencyMin, EmoteFrequencyMax);
                    if (frequency > 0)
                    {
                        // For example, a 2 s idle clip with a frequency of 4 waits 8 s before the
                        // next emote.
                        float time = animState.length * frequency;
                        yield return new WaitForSeconds(time);
                    }

                    int emoteIndex = Random.Range(0, emoteCount);
                    AnimationState emote = Actor.Model.PlayAnim(emotes.ElementAt(emoteIndex), 0.25f);
                    if (emote != null)
                    {
                        yield return new WaitForSeconds(emote.length);
                    }

                    // Returns to idle after each emote, and the new state's length sets the next
                    // wait.
                    animState = Actor.Model.PlayAnim(idle, 0.25f);
                }
            }
        }
    }
}
