/*
 * A placed trap that spawns an activation effect and a pre-armed looping effect when enabled, then
 * counts down once per second with warning floating text before swapping to the armed loop and
 * enabling its collider. Once armed, an entering collider whose TargetableTrigger the owning actor
 * can attack spawns the triggered effect, plays the triggered audio and reports to the
 * TrapAbility. Disabling stops the countdown, destroys the loop effect and turns the collider off.
 * Ability must be assigned before the trap can trigger, since triggering reads it.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))] // Ensure an AudioSource for Trap.TriggeredAudio
public class Trap : MonoBehaviour
{
    [SerializeField]
    private Transform m_activatedEffectPrefab = null;

    [SerializeField]
    private Transform m_preArmedLoopEffectPrefab = null;

    [SerializeField]
    private Transform m_armedLoopEffectPrefab = null;

    [SerializeField]
    private Transform m_triggeredEffectPrefab = null;

    [SerializeField]
    private AudioClip m_triggeredAudio = null;

    /// <summary>
    /// How long (in seconds) before the trap arms.
    /// </summary>
    [SerializeField]
    private float m_armDelay = 3.0f;

    // Ability that created this Trap.
    private TrapAbility m_ability = null;
    public TrapAbility Ability
    {
        set
        {
            m_ability = value;
        }
    }

    // Looping effect to keep track of.
    private Transform m_loopEffect = null;

    // For counting down how long before arming.
    private int m_armDelayCounter = 0;

    void OnEnable()
    {
        // Not active yet until armed.
        collider.enabled = false;

        // Spawn the initial FX.
        if (m_activatedEffectPrefab != null)
        {
            PoolManager.Instance[m_activatedEffectPrefab].Get(transform.position, transform.rotation);
        }

        // Spawn the looping FX.
        if (m_preArmedLoopEffectPrefab != null)
        {
            m_loopEffect = PoolManager.Instance[m_preArmedLoopEffectPrefab].Get(transform.position, transform.rotation) as Transform;
        }

        // Countdown timer until trap arms.
        m_armDelayCounter = Mathf.CeilToInt(m_armDelay);
        // The delay is rounded up to whole seconds, so 2.5 becomes 3. Zero or a negative delay
        // arms the trap at once.
        if (m_armDelayCounter > 0)
        {
            // The first tick runs at once. With 3, the text shows 3, 2 and 1 at 0s, 1s and 2s, and
            // the tick at 3s arms the trap.
            TickArmDelay();
            InvokeRepeating("TickArmDelay", 1.0f, 1.0f);
        }
        else
        {
            ArmTrap();  // Skip timer if no delay
        }

    }

    void OnDisable()
    {
        // Stops pending ticks, so a re-enabled trap restarts its countdown from OnEnable.
        CancelInvoke();

        if (m_loopEffect != null)
        {
            ObjectUtils.Destroy(m_loopEffect.gameObject);
            m_loopEffect = null;
        }

        collider.enabled = false;
    }

    void OnTriggerEnter(Collider a_other)
    {
        TargetableTrigger trigger = a_other.GetComponent<TargetableTrigger>();
        // The collider is off until armed, so this only fires after the countdown.
        if (trigger != null && trigger.targetable != null && m_ability.Actor.Targetable.CanAttack(trigger.targetable))
        {
            TriggerTrap();
        }
    }

    private void TickArmDelay()
    {
        if (m_armDelayCounter > 0)
        {
            FloatingText floatingText = FloatingTextManager.Instance.Create(FloatingText.Category.Warning, transform.position);

            floatingText.Text = m_armDelayCounter.ToString();

            m_armDelayCounter--;
        }
        else
        {
            CancelInvoke("TickArmDelay");

            ArmTrap();
        }
    }

    private void ArmTrap()
    {
        // The pre-armed loop is removed first, so m_loopEffect tracks one loop at a time.
        if (m_loopEffect != null)
        {
            ObjectUtils.Destroy(m_loopEffect.gameObject);
            m_loopEffect = null;
        }

        if (m_armedLoopEffectPrefab != null)
        {
            m_loopEffect = PoolManager.Instance[m_armedLoopEffectPrefab].Get(transform.position, transform.rotation) as Transform;
        }

        collider.enabled = true;
    }

    private void TriggerTrap()
    {
        // Show trigger effect.
        if (m_triggeredEffectPrefab != null)
        {
            PoolManager.Instance[m_triggeredEffectPrefab].Get(transform.position, transform.rotation);
        }

        // Trigger audio.
        if (m_triggeredAudio != null)
        {
            audio.PlayOneShot(m_triggeredAudio);
        }

        // Notify the TrapAbility
        m_ability.OnTrapTriggered(this);
    }
}
