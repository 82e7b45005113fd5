/*
 * Runs a chain of timed attack steps built from the ability type's attack list. Each frame after
 * the next-attack time, OnProcess either stops the ability or moves into range and calls
 * BeginAttack, which plays the step's animations and sets two timestamps. The "hit" and
 * "transition" animation events apply damage and move those timestamps. For players, SetTarget
 * during a swing goes to SetComboTarget, which queues the next step once the current swing has
 * hit. The combo counter, current step, next-attack type and timestamps are shared by all of these
 * methods.
 */
using System;
using System.Collections.Generic;
using MelviNex.DataEntities.Abilities;
using UnityEngine;

public class ComboAttackAbility : Ability
{
	/// <summary>
	/// One runtime step of the combo, pairing the data entry with its loaded projectile prefab; a
	/// null prefab makes the step melee for range and movement checks.
	/// </summary>
	private class ComboAttack
	{
		public MelviNex.DataEntities.Abilities.ComboAttackAbilityType.ComboAttack type;

		public Projectile projectilePrefab;

		public string particlePrefabName;

		public bool isTransition;
	}

	/// <summary>
	/// Chooses what OnProcess does once the next-attack time passes: Combo keeps the counter,
	/// Waiting plays combat idle instead of swinging, and None ends the attack.
	/// </summary>
	private enum NextAttackType
	{
		Standard,
		Combo,
		ComboFail,
		Waiting,
		None
	}

	/// <summary>
	/// The count passed to OnHit is one-based, so the first step reports 1.
	/// </summary>
	public delegate void OnHitDelegate(Targetable target, Actor sourceActor, int comboCount);

	public OnHitDelegate OnHit;

	private bool m_hasHit;

	private List<ComboAttack> m_comboAttacks = new List<ComboAttack>();

	/// <summary>
	/// When the enter animation ends; a queued follow-up may start from here, skipping the exit
	/// animation.
	/// </summary>
	private float m_attackAnimFinishTime;

	/// <summary>
	/// Unforced state changes and new swings wait until this time.
	/// </summary>
	private float m_nextAttackTime;

	private int m_comboCount;

	private ComboAttack m_currentComboAttack;

	private NextAttackType m_nextAttackType = NextAttackType.Standard;

	private Targetable.Anchor m_targetAnchor;

	public MelviNex.DataEntities.Abilities.ComboAttackAbilityType ComboAttackAbilityType => (MelviNex.DataEntities.Abilities.ComboAttackAbilityType)base.AbilityType;

	public int ComboCount => m_comboCount;

	/// <summary>
	/// m_comboAttacks must hold at least one entry before activation, because ResetCombo and
	/// BreakCombo read index 0.
	/// </summary>
	protected override void OnSetAbilityType()
	{
		IEnumerator<ComboAttackAbilityType.ComboAttack> enumerator = ComboAttackAbilityType.attacks.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				ComboAttackAbilityType.ComboAttack current = enumerator.Current;
				ComboAttack comboAttack = new ComboAttack();
				comboAttack.type = current;
				comboAttack.projectilePrefab = AssetManager.GetAsset<Projectile>(current.projectile);
				comboAttack.particlePrefabName = current.particlePrefabName;
				comboAttack.isTransition = current.isTransition;
				m_comboAttacks.Add(comboAttack);
			}
		}
		finally
		{
			((IDisposable)enumerator)?.Dispose();
		}
	}

	/// <summary>
	/// A player still inside a swing is redirected to the combo path, so a new tap queues a
	/// follow-up instead of restarting the ability.
	/// </summary>
	public override Targetable SetTarget(Targetable target)
	{
		if (base.Actor is Player && !CanTransitionOut())
		{
			return SetComboTarget(target);
		}
		base.AbilityTarget = base.SetTarget(target);
		return base.AbilityTarget;
	}

	public override bool CanActivate()
	{
		if (base.Actor.Targetable.CanAttack(base.Actor.CurrentTarget))
		{
			return base.CanActivate();
		}
		return false;
	}

	/// <summary>
	/// A player's Self-category ability may leave whenever the base allows it. Otherwise an
	/// unforced change waits for the swing to finish, and a forced one always succeeds.
	/// </summary>
	public override bool CanTransitionTo(ActorState otherState, bool force)
	{
		if (base.CanTransitionTo(otherState, force) && base.Actor is Player && base.AbilityType.category == MelviNex.DataEntities.AbilityCategory.Self)
		{
			return true;
		}
		if (!force)
		{
			return CanTransitionOut();
		}
		return true;
	}

	private bool CanTransitionOut()
	{
		return m_nextAttackTime <= Time.time;
	}

	protected override void OnActivate()
	{
		// Only non-player melee actors track anchors, so only they subscribe here; OnDeactivate
		// removes the handler.
		if (!(base.Actor is Player) && m_comboAttacks[0].projectilePrefab == null)
		{
			OnTargetChanged += OnAbilityTargetChanged;
		}
		base.OnActivate();
		ResetCombo();
		// Zeroing both times lets the first OnProcess begin an attack at once.
		m_attackAnimFinishTime = 0f;
		m_nextAttackTime = 0f;
	}

	/// <summary>
	/// Left empty so the base begin step runs per swing from BeginAttack, not once at activation.
	/// </summary>
	protected override void OnBeginAbility()
	{
	}

	protected override void OnProcess()
	{
		base.OnProcess();
		if (Time.time >= m_nextAttackTime)
		{
			// Frees the anchor between swings so UpdateTargetAnchor can move it.
			if (m_targetAnchor != null && m_targetAnchor.Actor == base.Actor)
			{
				m_targetAnchor.Locked = false;
			}
			if (m_nextAttackType == NextAttackType.None || !base.Actor.Targetable.CanAttack(base.Actor.CurrentTarget))
			{
				base.AbilityTarget = null;
				if (base.Actor.CurrentTarget != null && m_currentComboAttack.projectilePrefab == null)
				{
					base.Actor.MoveTo(base.Actor.CurrentTarget);
				}
				else
				{
					base.Actor.SetIdle();
				}
			}
			else if (MoveToAttack())
			{
				if (m_nextAttackType != NextAttackType.Waiting)
				{
					BeginAttack();
				}
				else
				{
					base.Actor.Model.PlayAnim("combat_idle", 0.25f);
				}
			}
		}
		// Locks the owned anchor for as long as a swing is in progress.
		if (m_targetAnchor != null && m_targetAnchor.Actor == base.Actor)
		{
			m_targetAnchor.Locked = (Time.time < m_nextAttackTime);
		}
	}

	protected override void OnDeactivate()
	{
		base.OnDeactivate();
		base.Actor.NavMeshAgent.Resume();
		OnTargetChanged -= OnAbilityTargetChanged;
	}

	/// <summary>
	/// Melee range is measured surface to surface. With centres 5 apart and radii 1 and 0.5, the
	/// distance becomes 3.5 and is compared with maxDistance plus offset.
	/// </summary>
	public override bool IsTargetableInRange(Targetable target, float offset)
	{
		float distance = Vector3.Distance(base.Actor.transform.position, target.transform.position);
		if (m_currentComboAttack.projectilePrefab == null)
		{
			distance -= (target.radius + base.Actor.Targetable.radius);
		}
		if (distance <= ComboAttackAbilityType.maxDistance + offset)
		{
			return true;
		}
		return false;
	}

	protected bool IsAbilityTargetInRange()
	{
		float distance = Vector3.Distance(base.Actor.transform.position, base.AbilityTarget.transform.position);
		if (m_currentComboAttack.projectilePrefab == null)
		{
			distance -= (base.AbilityTarget.radius + base.Actor.Targetable.radius);
		}
		if ((bool)base.AbilityTarget && distance <= ComboAttackAbilityType.maxDistance)
		{
			return true;
		}
		return false;
	}

	protected override void OnHandleAnimationEvent(string eventName)
	{
		if (eventName == "hit")
		{
			if ((bool)base.AbilityTarget && IsAbilityTargetInRange())
			{
				base.Actor.AttackHit(base.AbilityTarget, m_currentComboAttack.type.modifiers, this, isCollidable: false, m_currentComboAttack.projectilePrefab, m_currentComboAttack.type.projectileNode);
				// The effect is read at the unwrapped combo count. Once the count reaches the list
				// size, no effect plays.
				if (m_comboCount < m_comboAttacks.Count && !string.IsNullOrEmpty(m_comboAttacks[m_comboCount].particlePrefabName))
				{
					base.Actor.PlayEffect(m_comboAttacks[m_comboCount].particlePrefabName);
				}
				if (OnHit != null)
				{
					OnHit(base.AbilityTarget, base.Actor, m_comboCount + 1);
				}
			}
			m_hasHit = true;
		}
		else if (eventName == "transition")
		{
			// A queued Combo starts on the next frame instead of waiting out the exit animation.
			m_attackAnimFinishTime = Time.time;
			if (m_nextAttackType == NextAttackType.Combo)
			{
				m_nextAttackTime = Time.time;
			}
			// A step flagged as a transition counts as a hit and advances the combo without
			// further input.
			if (IsComboTransitionAnim())
			{
				m_hasHit = true;
				IncrementCombo();
			}
		}
	}

	private Targetable SetComboTarget(Targetable target)
	{
		// Before the current swing's "hit" event, input is returned unchanged and AbilityTarget is
		// kept.
		if (m_hasHit)
		{
			switch (m_nextAttackType)
			{
			case NextAttackType.Standard:
			{
				// Input after the hit cuts the exit animation so the follow-up starts when the
				// enter animation ends.
				m_nextAttackTime = m_attackAnimFinishTime;
				if (target == base.Actor.GroundTarget)
				{
					// A ground tap is redirected to the nearest opposing target in line of sight
					// within 4 units. If there is none, the type becomes None and the attack
					// stops.
					float radius = 4f;
					Targetable targetable = target.FindNearestLOS(radius, base.Actor.Targetable.GetOpposingTeam(), target);
					if (targetable != null)
					{
						target = targetable;
					}
					else
					{
						m_nextAttackType = NextAttackType.None;
						return target;
					}
				}
				IncrementCombo();
				InputManager.Instance.HighlightTargetIndicator();
				break;
			}
			default:
				if (target == base.Actor.GroundTarget)
				{
					m_nextAttackTime = m_attackAnimFinishTime;
				}
				break;
			}
			base.AbilityTarget = target;
		}
		return target;
	}

	private bool IsComboTransitionAnim()
	{
		// Steps wrap by modulo. With 3 entries, count 4 selects entry 1.
		return m_comboAttacks[m_comboCount % m_comboAttacks.Count].isTransition;
	}

	private void ResetCombo()
	{
		m_comboCount = 0;
		m_currentComboAttack = m_comboAttacks[0];
		m_nextAttackType = NextAttackType.Standard;
	}

	private void BreakCombo()
	{
		m_comboCount = 0;
		m_currentComboAttack = m_comboAttacks[0];
		m_nextAttackType = NextAttackType.ComboFail;
		m_nextAttackTime = m_attackAnimFinishTime;
	}

	private void IncrementCombo()
	{
		m_comboCount++;
		m_currentComboAttack = m_comboAttacks[m_comboCount % m_comboAttacks.Count];
		m_nextAttackType = NextAttackType.Combo;
	}

	/// <summary>
	/// Ranged steps stop at maxDistance with line of sight. Player melee stops at touching radii.
	/// Other melee stops at 0.2 of the summed radii, and only if an anchor was acquired; otherwise
	/// the move fails.
	/// </summary>
	private Actor.MoveResult MoveToAttackRange()
	{
		if ((bool)m_currentComboAttack.projectilePrefab)
		{
			return base.Actor.UpdateMoving(base.AbilityTarget, (float)base.Actor.moveSpeed, ComboAttackAbilityType.maxDistance, Actor.MoveFlag.RequireLOS);
		}
		if (base.Actor is Player)
		{
			float stopDistance = base.AbilityTarget.radius + base.Actor.Targetable.radius;
			return base.Actor.UpdateMoving(base.AbilityTarget, (float)base.Actor.moveSpeed, stopDistance, Actor.MoveFlag.None);
		}
		UpdateTargetAnchor(base.AbilityTarget);
		if (m_targetAnchor != null)
		{
			float stopDistance = (base.AbilityTarget.radius + base.Actor.Targetable.radius) * 0.2f;
			return base.Actor.UpdateMoving(base.AbilityTarget, (float)base.Actor.moveSpeed, stopDistance, Actor.MoveFlag.None);
		}
		return Actor.MoveResult.Fail;
	}

	private bool MoveToAttack()
	{
		// BeginAttack stops the agent, so it must be resumed before each move.
		base.Actor.NavMeshAgent.Resume();
		Actor.MoveResult moveResult = MoveToAttackRange();
		switch (moveResult)
		{
		case Actor.MoveResult.Arrived:
			return true;
		case Actor.MoveResult.Fail:
			base.Actor.SetIdle();
			return false;
		default:
			// A player who must move again loses the queued follow-up, and BeginAttack then
			// restarts from the first step.
			if (base.Actor is Player && m_nextAttackType == NextAttackType.Combo)
			{
				m_nextAttackType = NextAttackType.Standard;
			}
			ActorState_Move.PlayMoveAnimation(base.Actor);
			return false;
		}
	}

	private void BeginAttack()
	{
		base.OnBeginAbility();
		float animSpeed = (float)base.Actor.attackSpeed;
		if (base.Actor is Player && m_nextAttackType != NextAttackType.Combo)
		{
			ResetCombo();
		}
		// The attack speed scales the animations, so durations are length divided by speed.
		AnimationState animationState = base.Actor.Model.PlayAnim(m_currentComboAttack.type.enterAnim, 0f, ActorModel.AnimMode.Restart, animSpeed);
		// For example, an enter animation of 1.2 s at speed 1.5 lasts 0.8 s, and an exit of 0.6 s
		// lasts 0.4 s. The finish time is then now plus 0.8 and the next-attack time now plus 1.2.
		float enterDuration = animationState.length / animationState.speed;
		float exitDuration = 0f;
		if (!string.IsNullOrEmpty(m_currentComboAttack.type.exitAnim))
		{
			AnimationState exitState = base.Actor.Model.QueueAnim(m_currentComboAttack.type.exitAnim, 0f, ActorModel.AnimMode.Restart, animSpeed);
			exitDuration = exitState.length / exitState.speed;
		}
		m_attackAnimFinishTime = Time.time + enterDuration;
		m_nextAttackTime = m_attackAnimFinishTime + exitDuration;
		// Non-players idle between swings until something sets another type, such as
		// IncrementCombo on a transition step.
		m_nextAttackType = ((base.Actor is Player) ? NextAttackType.Standard : NextAttackType.Waiting);
		m_hasHit = false;
		base.AbilityTarget = base.Actor.CurrentTarget;
		base.Actor.FacePosition(base.AbilityTarget.transform.position, true);
		base.Actor.NavMeshAgent.Stop();
	}

	private void OnAbilityTargetChanged(Targetable a_from, Targetable a_to)
	{
		if (a_from != null)
		{
			a_from.ReleaseAnchor(base.Actor);
		}
		if (a_to != null)
		{
			UpdateTargetAnchor(a_to);
		}
	}

	private void UpdateTargetAnchor(Targetable a_target)
	{
		// The anchor sits at 0.8 of the summed radii. With radii 1 and 0.5, that is 1.2 from the
		// target.
		float anchorRange = (a_target.radius + base.Actor.Targetable.radius) * 0.8f;
		Targetable.Anchor anchor = a_target.AcquireAnchor(base.Actor, anchorRange);
		// The old anchor is cleared only while this actor still holds it and a different one was
		// acquired.
		if (m_targetAnchor != null && m_targetAnchor != anchor && m_targetAnchor.Actor == base.Actor)
		{
			m_targetAnchor.Actor = null;
			m_targetAnchor.Locked = false;
		}
		m_targetAnchor = anchor;
	}

	public override Impulse GetImpulse(Targetable target)
	{
		// The step's Euler rotation turns the flattened push direction. A y of 90 turns a push
		// along +z into one along +x.
		ComboAttackAbilityType.ComboAttack.Rotation rotation = m_currentComboAttack.type.rotation;
		Quaternion attackRotation = Quaternion.Euler(rotation.x, rotation.y, rotation.z);
		Vector3 direction = target.transform.position - base.Actor.transform.position;
		direction.y = 0f;
		direction.Normalize();
		return new Impulse
		{
			Direction = attackRotation * direction,
			Strength = m_currentComboAttack.type.strength
		};
	}

	public void Update()
	{
	}
}
