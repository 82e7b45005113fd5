/*
 * Dashes the actor toward its current target over the NavMesh, with obstacle avoidance off and a
 * lunge speed. Each other-team target passed within the collision radius is damaged once. On
 * arrival within 0.05 units it plays a hit or stop animation, and the hit animation's events deal
 * the damage. When the animation ends, the actor goes idle or takes its target again. OnActivate
 * saves the agent settings that OnDeactivate restores.
 */
using System.Collections.Generic;
using MelviNex.DataEntities.Abilities;
using UnityEngine;

public class LungeAbility : Ability
{
	private float m_moveStartTime;

	private float m_animFinishTime;

	private bool m_hasReachedTarget;

	private bool m_hasHitTarget;

	private float m_navMeshAgentAcceleration;

	private ObstacleAvoidanceType m_oldObstacleAvoidanceType;

	private List<Targetable> m_collidedTargets = new List<Targetable>();

	public MelviNex.DataEntities.Abilities.LungeAbilityType LungeAbilityType => (MelviNex.DataEntities.Abilities.LungeAbilityType)base.AbilityType;

	public override bool CanActivate()
	{
		if (base.CanActivate() && (bool)base.Actor.CurrentTarget && base.Actor.Targetable != base.Actor.CurrentTarget)
		{
			// During a player's gesture activation, lunging is allowed only from the "target"
			// state.
			if (base.Actor != Player.Instance || !InputManager.Instance.IsActivatingAbilityForGesture || Player.Instance.CurrentState.stateName == "target")
			{
				float distanceToTarget = Vector3.Distance(base.Actor.CurrentTarget.transform.position, base.transform.position);
				if (distanceToTarget > LungeAbilityType.distanceMin)
				{
					bool pathBlocked = base.Actor.NavMeshAgent.Raycast(base.Actor.CurrentTarget.transform.position, out NavMeshHit hit);
					// A blocked path still qualifies if the blocking point lies within
					// distanceToEnemy of an attackable target.
					if (!pathBlocked || (base.Actor.Targetable.CanAttack(base.Actor.CurrentTarget) && Vector3.Distance(base.Actor.CurrentTarget.transform.position, hit.position) < LungeAbilityType.distanceToEnemy))
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	public override bool CanTransitionTo(ActorState otherState, bool force)
	{
		if (!base.CanTransitionTo(otherState, force))
		{
			return false;
		}
		if (!m_hasHitTarget)
		{
			return true;
		}
		// After a hit, leaving is held until the hit or stop animation ends.
		return Time.time >= m_animFinishTime;
	}

	public Vector3 ProjectOntoPlane(Vector3 vec, Vector3 planeNormal)
	{
		// Removes the normal's component. For (1,2,3) with an up normal, the result is (1,0,3).
		return vec - Vector3.Dot(vec, planeNormal) * planeNormal;
	}

	protected override void OnActivate()
	{
		base.OnActivate();
		base.AbilityTarget = base.Actor.CurrentTarget;
		if (!string.IsNullOrEmpty(LungeAbilityType.startAnim))
		{
			base.Actor.Model.PlayAnim(LungeAbilityType.startAnim, 0.25f);
		}
		Vector3 direction = (base.Actor.CurrentTarget.transform.position - base.Actor.transform.position).normalized;
		float distanceToTarget = Vector3.Distance(base.Actor.CurrentTarget.transform.position, base.Actor.transform.position);
		// The lunge is capped at distanceMax and then shortened by both radii. A target 10 away
		// with a cap of 6 and radii 1 and 0.5 gives 4.5.
		float lungeDistance = Mathf.Min(distanceToTarget, LungeAbilityType.distanceMax);
		lungeDistance -= (base.AbilityTarget.radius + base.Actor.Targetable.radius);
		Vector3 lungeEnd = base.Actor.transform.position + direction * lungeDistance;
		// A NavMesh raycast that hits an edge shortens the end point to the hit position.
		Vector3 position = (!base.Actor.NavMeshAgent.Raycast(lungeEnd, out NavMeshHit hit)) ? lungeEnd : hit.position;
		m_oldObstacleAvoidanceType = base.Actor.NavMeshAgent.obstacleAvoidanceType;
		base.Actor.NavMeshAgent.obstacleAvoidanceType = ObstacleAvoidanceType.NoObstacleAvoidance;
		base.Actor.NavMeshAgent.ResetPath();
		base.Actor.NavMeshAgent.SetDestination(position);
		base.Actor.NavMeshAgent.speed = LungeAbilityType.moveSpeed;
		m_moveStartTime = Time.time;
		m_hasReachedTarget = false;
		m_hasHitTarget = false;
		// Saved before OnProcess replaces it with stopDeceleration on arrival.
		m_navMeshAgentAcceleration = base.Actor.NavMeshAgent.acceleration;
		base.Actor.SetGroundTargetPosition(position);
		if (!string.IsNullOrEmpty(LungeAbilityType.particlePrefabName))
		{
			base.Actor.PlayEffect(LungeAbilityType.particlePrefabName);
		}
		if (LungeAbilityType.hideActorModel)
		{
			base.Actor.Model.Visible = false;
		}
		m_collidedTargets.Clear();
		// Each tagged projectile aimed at this actor loses its target.
		GameObject[] projectiles = GameObject.FindGameObjectsWithTag("Projectile");
		foreach (GameObject projectileObject in projectiles)
		{
			Projectile projectile = projectileObject.GetComponent<Projectile>();
			if (projectile.Target == base.Actor.Targetable)
			{
				projectile.Target = null;
			}
		}
	}

	protected override void OnProcess()
	{
		base.OnProcess();
		if (!m_hasReachedTarget)
		{
			float distanceToDestination = Vector3.Distance(base.Actor.NavMeshAgent.destination, base.transform.position);
			// Arrival is taken as being within 0.05 units of the agent's destination.
			if (distanceToDestination <= 0.05f)
			{
				base.Actor.NavMeshAgent.Stop();
				base.Actor.NavMeshAgent.acceleration = LungeAbilityType.stopDeceleration;
				m_hasReachedTarget = true;
				bool canHit = false;
				if (base.AbilityTarget != null)
				{
					float distanceToTarget = Vector3.Distance(base.Actor.transform.position, base.AbilityTarget.transform.position);
					// A hit also needs the target within distanceToEnemy of the stop point and
					// attackable; otherwise the stop branch runs.
					canHit = (distanceToTarget <= LungeAbilityType.distanceToEnemy && base.Actor.Targetable.CanAttack(base.AbilityTarget));
				}
				if (canHit)
				{
					if (!string.IsNullOrEmpty(LungeAbilityType.hitAnim))
					{
						AnimationState hitAnimState = base.Actor.Model.PlayAnim(LungeAbilityType.hitAnim);
						m_animFinishTime = Time.time + hitAnimState.length / hitAnimState.speed;
					}
				}
				else
				{
					Debug.Log("Finished lunging to neutral target");
					AnimationState stopAnimState = base.Actor.Model.PlayAnim(LungeAbilityType.stopAnim);
					m_animFinishTime = Time.time + stopAnimState.length / stopAnimState.speed;
					if (!string.IsNullOrEmpty(LungeAbilityType.deactivatePrtPrefabName))
					{
						base.Actor.PlayEffect(LungeAbilityType.deactivatePrtPrefabName);
					}
					if (LungeAbilityType.hideActorModel)
					{
						base.Actor.Model.Visible = true;
					}
				}
			}
			else
			{
				// A lunge lasting longer than timeout drops the target and returns the actor to
				// idle.
				if (Time.time - m_moveStartTime > LungeAbilityType.timeout)
				{
					Debug.Log("Timed out when lunging");
					base.AbilityTarget = null;
					base.Actor.SetState("idle");
					return;
				}
				foreach (Targetable item in base.Actor.Targetable.EnumerateWithinRadius(LungeAbilityType.collisionRadius, base.Actor.Targetable.GetOtherTeams()))
				{
					// m_collidedTargets, cleared in OnActivate, keeps each passed target to one
					// collision hit per lunge.
					if (!m_collidedTargets.Contains(item))
					{
						Debug.Log("handling collision with target: " + item.name);
						base.Actor.AttackHit(item, LungeAbilityType.collisionModifiers, this, isCollidable: true);
						m_collidedTargets.Add(item);
					}
				}
			}
		}
		else if (Time.time >= m_animFinishTime)
		{
			base.AbilityTarget = null;
			// A ground target or dead target ends in idle; otherwise the current target is handed
			// back to the actor.
			if (base.Actor.CurrentTarget == base.Actor.GroundTarget || (base.Actor.CurrentTarget.Destroyable != null && base.Actor.CurrentTarget.Destroyable.IsDead))
			{
				base.Actor.SetIdle();
			}
			else
			{
				base.Actor.SetTarget(base.Actor.CurrentTarget);
			}
		}
	}

	protected override void OnDeactivate()
	{
		base.Actor.NavMeshAgent.acceleration = m_navMeshAgentAcceleration;
		base.Actor.NavMeshAgent.Resume();
		base.Actor.NavMeshAgent.obstacleAvoidanceType = m_oldObstacleAvoidanceType;
		if (base.Actor.OnAbilityDeactivate != null)
		{
			base.Actor.OnAbilityDeactivate(base.Actor, this);
		}
		if (LungeAbilityType.hideActorModel)
		{
			base.Actor.Model.Visible = true;
		}
	}

	private void AttackHit()
	{
		base.Actor.AttackHit(base.AbilityTarget, LungeAbilityType.modifiers, this, isCollidable: false);
		m_hasHitTarget = true;
	}

	protected override void OnHandleAnimationEvent(string eventName)
	{
		switch (eventName)
		{
		case "hit":
			// A plain "hit" skips ground targets, while "heavy_hit" always deals damage; both then
			// lock state changes via m_hasHitTarget.
			if (base.AbilityTarget != base.Actor.GroundTarget)
			{
				AttackHit();
			}
			break;
		case "heavy_hit":
			AttackHit();
			break;
		}
	}

	/// <summary>
	/// Pushes horizontally from the actor toward the target, at the type's strength.
	/// </summary>
	public override Impulse GetImpulse(Targetable target)
	{
		Vector3 direction = target.transform.position - base.Actor.transform.position;
		direction.y = 0f;
		direction.Normalize();
		return new Impulse
		{
			Direction = direction,
			Strength = LungeAbilityType.strength
		};
	}
}
