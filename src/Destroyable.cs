using System.Collections.Generic;
using UnityEngine;
using MelviNex.DataEntities;

/// <summary>
/// Health: it takes damage scaled by its multipliers, heals, regenerates after a while out of
/// harm (the player's regen settings) and dies at zero. The victim's events and the attacker's
/// Targetable.OnDealDamage are raised after health changes, so IsDead is already true on a kill.
/// </summary>
public class Destroyable : MonoBehaviour
{
	public delegate void OnDieDelegate(Destroyable source);
	public delegate void OnTakeDamageDelegate(Destroyable target, Targetable attacker, float amount, bool isCriticalHit, bool isTicking);
	public delegate void OnHealDelegate(float amount);
	public delegate void OnResurrectDelegate();
	public delegate void OnTakeRangedDamageDelegate(Targetable target, Targetable source);

	public OnDieDelegate OnDie = null;
	public OnTakeDamageDelegate OnTakeDamage = null;
	public OnHealDelegate OnHeal = null;
	public OnResurrectDelegate OnResurrect = null;
	public OnTakeRangedDamageDelegate OnTakeRangedDamage = null;

	public float health;
	public ModifiableFloat maxHealth = 0.0f;
	public ModifiableFloat damageMultiplier = 1.0f;
	/// <summary>
	/// Seconds from death to destroying the object; -1 keeps it.
	/// </summary>
	public float destroyDelay = -1.0f;
	public bool godMode;

	/// <summary>
	/// Regen starts SlowRegenDelay seconds after the last damage at SlowRegenRate per second, and
	/// speeds up to FastRegenRate after FastRegenDelay. A rate of 0 (the default) never regens.
	/// </summary>
	public float SlowRegenDelay { get; set; }
	public float FastRegenDelay { get; set; }
	public float SlowRegenRate { get; set; }
	public float FastRegenRate { get; set; }

	private Dictionary<DamageCategoryType, ModifiableFloat> m_damageMultipliers = new Dictionary<DamageCategoryType, ModifiableFloat>();
	private float m_lastDamageTime;
	private bool m_isDead;

	public bool IsDead { get { return m_isDead; } }

	public float Percentage { get { return health / (float)maxHealth; } }

	public float HealthRatio { get { return Percentage; } }

	public Actor Actor { get { return GetComponent<Actor>(); } }

	public void AddDamageMultiplier(DamageCategoryType a_category, float a_multiplier)
	{
		ModifiableFloat multiplier;
		if (!m_damageMultipliers.TryGetValue(a_category, out multiplier))
		{
			multiplier = 1.0f;
		}
		multiplier.AddMultiplier(a_multiplier);
		m_damageMultipliers[a_category] = multiplier;
	}

	public void RemoveDamageMultiplier(DamageCategoryType a_category, float a_multiplier)
	{
		ModifiableFloat multiplier;
		if (m_damageMultipliers.TryGetValue(a_category, out multiplier))
		{
			multiplier.RemoveMultiplier(a_multiplier);
			m_damageMultipliers[a_category] = multiplier;
		}
	}

	/// <summary>
	/// Ignored while dead or in god mode. For example 10 damage with damageMultiplier 1.5 and a
	/// category multiplier of 0.5 takes 7.5 health.
	/// </summary>
	public void TakeDamage(Targetable a_source, float a_amount, DamageCategoryType a_category, bool a_isCriticalHit, bool a_isTicking)
	{
		if (m_isDead || godMode)
		{
			return;
		}

		ModifiableFloat categoryMultiplier;
		a_amount *= damageMultiplier;
		if (a_category != null && m_damageMultipliers.TryGetValue(a_category, out categoryMultiplier))
		{
			a_amount *= categoryMultiplier;
		}

		health -= a_amount;
		m_lastDamageTime = Time.time;
		if (health <= 0.0f)
		{
			health = 0.0f;
			m_isDead = true;
		}

		if (OnTakeDamage != null)
		{
			OnTakeDamage(this, a_source, a_amount, a_isCriticalHit, a_isTicking);
		}
		if (a_source && a_source.OnDealDamage != null)
		{
			a_source.OnDealDamage(this, a_source, a_amount, a_isCriticalHit, a_isTicking);
		}
		if (m_isDead)
		{
			Die();
		}
	}

	/// <summary>
	/// Health stops at maxHealth; the dead are not healed.
	/// </summary>
	public void GiveHealth(float a_amount)
	{
		if (m_isDead)
		{
			return;
		}

		health = Mathf.Min(health + a_amount, maxHealth);
		if (OnHeal != null)
		{
			OnHeal(a_amount);
		}
	}

	public void GiveHealthRatio(float a_ratio)
	{
		GiveHealth(a_ratio * maxHealth);
	}

	/// <summary>
	/// Brings the dead back with no health; the OnResurrect handlers give it back (for the player,
	/// its class's resurrect modifiers).
	/// </summary>
	public void Resurrect()
	{
		if (!m_isDead)
		{
			return;
		}

		m_isDead = false;
		if (OnResurrect != null)
		{
			OnResurrect();
		}
	}

	private void Die()
	{
		if (OnDie != null)
		{
			OnDie(this);
		}
		if (destroyDelay >= 0.0f)
		{
			Destroy(gameObject, destroyDelay);
		}
	}

	void Update()
	{
		if (m_isDead || health >= maxHealth)
		{
			return;
		}

		float sinceDamage = Time.time - m_lastDamageTime;
		float rate = sinceDamage >= FastRegenDelay ? FastRegenRate : (sinceDamage >= SlowRegenDelay ? SlowRegenRate : 0.0f);
		health = Mathf.Min(health + rate * Time.deltaTime, maxHealth);
	}
}
