/*
 * Spawns pooled activation and looping effects and plays a random clip when enabled, passes each
 * target its trigger touches that the ability's actor can attack to the assigned FieldAbility, and
 * reports expiry once the ability's duration elapses. Ability must be set before any trigger
 * fires, since OnTriggerEnter dereferences it.
 */
using UnityEngine;

public class Field : MonoBehaviour
{
    [SerializeField]
    Transform m_activatedEffectPrefab;
    [SerializeField]
    Transform m_loopEffectPrefab;
    [SerializeField]
    AudioClip[] m_clips;

    FieldAbility m_ability;
    Transform m_loopEffect;

    public FieldAbility Ability
    {
        set
        {
            m_ability = value;

            // A duration of zero or less schedules nothing, so the field lasts until disabled.
            if(value.FieldAbilityType.duration > 0)
                Invoke("Expire", value.FieldAbilityType.duration);
        }
    }

    void OnEnable()
    {
        if(m_activatedEffectPrefab != null)
        {
            PoolManager.Instance[m_activatedEffectPrefab].Get(transform.position, transform.rotation);
        }

        if(m_loopEffectPrefab != null)
        {
            m_loopEffect = PoolManager.Instance[m_loopEffectPrefab].Get(transform.position, transform.rotation) as Transform;
        }

        AudioSource audioSource = audio;
        if(m_clips != null && m_clips.Length > 0 && audioSource != null)
        {
            // The integer Random.Range excludes its upper bound, so the index stays within 0 to
            // Length - 1.
            audioSource.PlayOneShot(m_clips[Random.Range(0, m_clips.Length)]);
        }
    }

    void OnDisable()
    {
        // Drops the pending Expire so a disabled field never reports expiry afterwards.
        CancelInvoke();

        if(m_loopEffect != null)
        {
            ObjectUtils.Destroy(m_loopEffect.gameObject);
            m_loopEffect = null;
        }
    }
    
    void OnTriggerEnter(Collider a_other)
    {
        TargetableTrigger targetableTrigger = a_other.GetComponent<TargetableTrigger>();
        if(null != targetableTrigger && null != targetableTrigger.targetable && m_ability.Actor.Targetable.CanAttack(targetableTrigger.targetable))
        {
            m_ability.OnFieldEntered(targetableTrigger.targetable);
        }
    }

    void Expire()
    {
        m_ability.OnFieldExpired();
    }
}
