/*
 * Keeps an actor's list of abilities and a power pool that abilities draw from. Power is added
 * through GivePower, which scales by powerRegenMultiplier and clamps to 0..maxPower, and spent
 * through ConsumePower, which scales by powerCostMultiplier, floors at zero and is skipped in god
 * mode. FixedUpdate adds powerRegenRate per second. Add creates the ability object from its type
 * and parents it here, and records the type so OnEquip and OnUnequip follow this component's
 * enable and disable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using MelviNex.GameState.Entities;

public class ActorAbilities : MonoBehaviour
{
	public ModifiableFloat maxPower = 1.00f;
	public ModifiableFloat powerCostMultiplier = 1.00f;
	public ModifiableFloat powerRegenMultiplier = 1.00f;
	public ModifiableFloat powerRegenRate = 0.00f;
	/// <summary>
	/// Current power; GivePower keeps it within 0..maxPower, while ConsumePower only keeps it from
	/// going below zero.
	/// </summary>
	public float power;

	
	private List<Ability> m_abilities = new List<Ability>();
	/// <summary>
	/// Holds every type passed to Add, including types whose CreateAbility returned null, so those
	/// still receive OnEquip and OnUnequip.
	/// </summary>
	private List<MelviNex.DataEntities.AbilityType> m_abilityTypes = new List<MelviNex.DataEntities.AbilityType>();


	public Actor Actor
	{
		get
		{
			return GetComponent<Actor>();
		}
	}

	public List<Ability> Abilities
	{
		get
		{
			return m_abilities;
		}
	}

    public IEnumerable<Ability> AutoAbilities
    {
        get
        {
            return m_abilities.Where(a => a.AbilityType.category == MelviNex.DataEntities.AbilityCategory.Auto);
        }
    }

    public float Percentage
    {
        get
        {
            // Power as a fraction of maxPower, e.g. 25 of 50 gives 0.5; with maxPower 0 the float
            // division gives infinity or NaN instead of throwing.
            return power / (float)maxPower;
        }
    }

	#region MonoBehaviour
	void OnEnable ()
	{
		foreach (var abilityType in m_abilityTypes)
			abilityType.OnEquip(GetComponent<Actor>());
	}
	
	void OnDisable ()
	{
		foreach (var abilityType in m_abilityTypes)
			abilityType.OnUnequip(GetComponent<Actor>());
	}

	void FixedUpdate ()
	{
		if ((float)powerRegenRate != 0.0f)
		{
			// Amount per fixed step, e.g. rate 5 with fixedDeltaTime 0.02 adds 0.1 before the
			// multiplier; a negative rate drains power down to zero.
			GivePower((float)powerRegenRate * Time.fixedDeltaTime);
		}
	}
	#endregion

	public Ability GetAbility(MelviNex.DataEntities.AbilityType a_abilityType)
	{
		return m_abilities.FirstOrDefault(a => a.AbilityType == a_abilityType);
	}

	public void GivePowerRatio(float ratio)
	{
		// Goes through GivePower, so the regen multiplier applies here too: ratio 0.5, maxPower
		// 100 and multiplier 2 add 100, then clamp to 100.
		GivePower(ratio * (float)maxPower);
	}

	public void GivePower(float amount)
	{
		// Every gain is scaled here, so a negative amount lowers power and is clamped at zero.
		amount *= powerRegenMultiplier;
		power = Mathf.Clamp(power + amount, 0.0f, maxPower);
	}

	public void ConsumePower(float amount)
	{
		// don't consume power if we're in god mode
		if (this.Actor.Destroyable.godMode) return;

		// Cost is scaled before subtracting, e.g. power 10, amount 4, multiplier 1.5 leaves 4;
		// overspending stops at zero.
		power = Mathf.Max(0.0f, power - amount * powerCostMultiplier);
	}

    public virtual void Add(MelviNex.DataEntities.AbilityType a_abilityType)
    {
        // instantiate
        var ability = a_abilityType.CreateAbility();
        if (ability != null)
        {
            // position it correctly
            ability.transform.position = transform.position;
            ability.transform.rotation = transform.rotation;
            ability.transform.parent = transform;

            // attach to actor
            ability.Actor = Actor;

            // respond to a specific index
            ability.abilityIndex = m_abilities.Count;

            // store it
            m_abilities.Add(ability);
        }

        // store the type 
        m_abilityTypes.Add(a_abilityType);

        // if we're already up and running, then do an onequip
        if (enabled)
            a_abilityType.OnEquip(Actor);
    }
}
