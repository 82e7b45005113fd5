/*
 * Base state for an actor's abilities. It keeps the cooldown as an absolute time and gates
 * activation on cooldown, power (players only) and target. On activation it resolves the target:
 * self for Self abilities, and a clone for hidden targets. It then sets AbilityTarget, which
 * raises OnTargetChanged. OnBeginAbility starts the cooldown, spends power and notifies the
 * actor's callbacks. Deactivation clears the target and notifies again. Subclasses supply the
 * knockback impulse.
 */
using UnityEngine;
using MelviNex.DataEntities;
using Core;
using MelviNex.DataEntities.Abilities;

public abstract class Ability : ActorState
{
	public delegate void OnTargetChangedDelegate(Targetable a_from, Targetable a_to);

	public struct Impulse {
		public Vector3 Direction;
		public float Strength;
	}
	
	private AbilityType m_abilityType;
	/// <summary>
	/// Time.time at which the ability is usable again; the initial zero means it is ready at once.
	/// </summary>
	private float m_nextAvailableTime;
	private Targetable m_abilityTarget;
	public int abilityIndex;

	public virtual AbilityType AbilityType
	{
		get { return m_abilityType; }
	}

	public Targetable AbilityTarget
	{
		get { return m_abilityTarget; }
		set
		{
			// Assigning the same target does nothing; listeners get the old and new value before
			// the field changes.
			if (m_abilityTarget != value)
			{
				if (OnTargetChanged != null)
				{
					OnTargetChanged(m_abilityTarget, value);
				}

				m_abilityTarget = value;
			}
		}
	}

	public OnTargetChangedDelegate OnTargetChanged { get; set; }

	public float CooldownPercent
	{
		// Remaining fraction: with a cooldown of 10, ready at 106 and the time now 100, this gives
		// 0.6. The setter works in reverse: 0.25 on an 8-second cooldown means ready in 2 seconds.
		get { return Mathf.Clamp((m_nextAvailableTime - Time.time) / AbilityType.cooldown, 0.0f, 1.0f); }
		set { m_nextAvailableTime = Time.time + AbilityType.cooldown * Mathf.Clamp01(value); }
	}

	public bool IsCoolingDown
	{
		get { return m_nextAvailableTime > Time.time; }
	}

	public void ReduceCooldown(float mod)
	{
		m_nextAvailableTime -= mod;
		// Never pushes readiness earlier than now, so over-reduction simply makes the ability
		// available.
		if (m_nextAvailableTime < Time.time)
		{
			m_nextAvailableTime = Time.time;
		}
	}

	public void SetAbilityType(AbilityType abilityType)
	{
		m_abilityType = abilityType;
		OnSetAbilityType();
	}

	protected virtual void OnSetAbilityType()
	{
	}

	public abstract Impulse GetImpulse(Targetable target);

	public bool CheckBaseActivationRequirements()
	{
		// Power is checked only for Player actors. A non-Self ability is refused when the current
		// target is the actor itself.
		if (Time.time >= m_nextAvailableTime &&
		    (!(Actor is Player) || Actor.Abilities.power >= AbilityType.cost) &&
		    ((AbilityType.category == AbilityCategory.Self) ||
		     (Actor.CurrentTarget != Actor.Targetable)
		    )
		   )
			return true;
		else
			return false;
	}

	public override bool CanActivate()
	{
		return CheckBaseActivationRequirements();
	}

	public override bool CanTransitionTo(ActorState otherState, bool force)
	{
		return true;
	}

	protected override void OnActivate()
	{
		Targetable target = Actor.CurrentTarget;
		if (AbilityType.category == AbilityCategory.Self)
		{
			target = Actor.Targetable;
		}

		if (target.hidden)
		{
			// A hidden target is replaced by a clone. When the actor was aiming at its ground
			// target, its current target also becomes the clone.
			target = target.Clone();
			if (Actor.CurrentTarget == Actor.GroundTarget)
			{
				Actor.CurrentTarget = target;
			}
		}
		
		AbilityTarget = target;
		OnBeginAbility();

		// Let the actor know an ability just went off
		if (Actor.OnAbilityActivate != null)
			Actor.OnAbilityActivate(Actor, this);
	}

	protected virtual void OnBeginAbility()
	{
		// The cooldown starts here, at begin, and power is deducted for every actor, although only
		// players are checked for it.
		m_nextAvailableTime = Time.time + AbilityType.cooldown;
		Actor.Abilities.ConsumePower(AbilityType.cost);

		// Let the actor know an ability just began - activation implies the GCD ended already.
		if (Actor.OnAbilityBegin != null)
			Actor.OnAbilityBegin(Actor, this);
	}

	protected override void OnProcess()
	{
		base.OnProcess();
		// Keeps the actor's combat timer reset on every processing step while the ability runs.
		Actor.ResetCombatTimer();
	}

	protected override void OnDeactivate()
	{
		// Setting null raises OnTargetChanged with the previous target.
		AbilityTarget = null;

		// Let the actor know an ability deactivated
		if (Actor.OnAbilityDeactivate != null)
			Actor.OnAbilityDeactivate(Actor, this);
	}

	public virtual bool IsTargetableInRange(Targetable target, float offset)
	{
		// Accepts every target by default; subclasses narrow this.
		return true;
	}
}
