/*
 * Gathers the damage and healing an actor receives between calls to Update and shows them as
 * floating numbers above its model. OnTakeDamage sums damage per attacker and OnHeal sums healing;
 * Update then creates one text per attacker and one for healing, and resets the totals. The Actor
 * or Decoy setter must run before Update emits text, because the text position reads the stored
 * model.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActorFloatingText
{
    /// <summary>
    /// Running total for one attacker; CriticalHit stays true once any hit from that attacker was
    /// critical.
    /// </summary>
    private struct DamageTaken
    {
        public float Damage;
        public bool CriticalHit;
    }
    public Actor Actor
    {
        set
        {
            m_actorModel = value.Model;
            m_isPlayer = value == Player.Instance;
        }
    }

    public Decoy Decoy
    {
        set
        {
            m_actorModel = value.Model;
            m_isPlayer = value.Actor == Player.Instance;
        }
    }

    private Vector3 FloatingTextPosition
    {
        get
        {
            Vector3 result = m_actorModel.transform.position;
            // Places text at three quarters of the model height, so a height of 2 puts it 1.5
            // above the model's origin.
            result.y += m_actorModel.height * 0.75f;
            return result;
        }
    }

    private ActorModel m_actorModel;

    private float m_heal;

    private bool m_isPlayer;

    private Dictionary<Targetable, DamageTaken> m_damageByAttackers = new Dictionary<Targetable, DamageTaken>();

    public void OnTakeDamage(Targetable a_attacker, float a_amount, bool a_isCriticalHit)
    {
        DamageTaken value;
        if (!m_damageByAttackers.TryGetValue(a_attacker, out value))
        {
            value = default(DamageTaken);
            m_damageByAttackers.Add(a_attacker, value);
        }
        value.Damage += a_amount;
        value.CriticalHit |= a_isCriticalHit;
        // DamageTaken is a struct, so the edited copy must be written back or the totals are lost.
        m_damageByAttackers[a_attacker] = value;
    }

    public void OnHeal(float a_amount)
    {
        m_heal += a_amount;
    }

    public void Update()
    {
        if (m_damageByAttackers.Count > 0)
        {
            foreach (KeyValuePair<Targetable, DamageTaken> damageByAttacker in m_damageByAttackers)
            {
                DamageTaken value = damageByAttacker.Value;
                // The category depends on whether this actor is the player and whether any of that
                // attacker's hits were critical.
                FloatingText.Category category = (!m_isPlayer) ? ((!value.CriticalHit) ? FloatingText.Category.Damage : FloatingText.Category.CriticalDamage) : ((!value.CriticalHit) ? FloatingText.Category.PlayerTakingDamage : FloatingText.Category.PlayerTakingCriticalDamage);
                FloatingText floatingText = FloatingTextManager.Instance.Create(category, FloatingTextPosition);
                // Rounds up, so 0.2 total damage shows as "1".
                floatingText.Text = Mathf.CeilToInt(value.Damage).ToString();
            }
            // Cleared after the loop because changing a Dictionary during foreach throws.
            m_damageByAttackers.Clear();
        }
        // Only a positive healing total is shown.
        if (m_heal > 0f)
        {
            FloatingText.Category healCategory = (!m_isPlayer) ? FloatingText.Category.Healing : FloatingText.Category.PlayerHealing;
            FloatingText healText = FloatingTextManager.Instance.Create(healCategory, FloatingTextPosition);
            healText.Text = Mathf.CeilToInt(m_heal).ToString();
            m_heal = 0f;
        }
    }
}
