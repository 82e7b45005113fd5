/*
 * Drives an actor's combat behaviour as a component beside an Actor. Start subscribes to the
 * actor's hit events, reads the sight radius and runs the first tick. Each UpdateAI tick then
 * schedules the next one at a random interval. A tick attacks the nearest suitable target from the
 * encounter's shared potential-target list, or sends the actor home. Hits, both taken and dealt,
 * add combatants to that list and can trigger an extra tick. Fleeing pauses target selection until
 * the actor goes idle or the flee timer runs out.
 */
using System;
using UnityEngine;
using MelviNex.DataEntities;
using Core;

public abstract class AI : MonoBehaviour
{
	#region Constants
	private const float FleeDuration = 5.0f;
	/// <summary>
	/// Serves both as the attacker distance that allows a flee and as the length of the flee move.
	/// </summary>
	private const float FleeDistance = 5.0f;
	#endregion

	#region Private Fields
	AIType m_aiType;
	Targetable m_primaryTarget;
	float m_sightRadius;
	/// <summary>
	/// OnEnable runs before Start, so without this flag a tick could run before the events are
	/// subscribed and the sight radius is read.
	/// </summary>
	bool m_started;
	bool m_isFleeing;
	#endregion

	#region Properties
	public AIType AIType
	{
		set { m_aiType = value; }
		get { return m_aiType; }
	}

	public Targetable PrimaryTarget
	{
		set { m_primaryTarget = value; }
	}

	public bool IsFleeing { get { return m_isFleeing; } }

	protected Actor Actor
	{
		get { return GetComponent<Actor>(); }
	}

	protected Encounter Encounter
	{
		// Requires the spawn point to be an EncounterSpawnPoint; any other spawn point makes the
		// as-cast yield null and this access throws.
		get { return (Actor.SpawnPoint as EncounterSpawnPoint).Encounter; }
	}
	#endregion

	#region Unity Events
	void Start()
	{
		m_started = true;
		
		Actor.OnHitByAttack += OnHitByAttack;
		Actor.OnHitByAbilityAttack += OnHitByAbilityAttack;
		Actor.OnAttackHit += OnAttackHit;
		Actor.OnAbilityAttackHit += OnAbilityAttackHit;

		if (AIType.avoidObstacles)
		{
			Actor.DefaultObstacleAvoidanceType = UnityEngine.ObstacleAvoidanceType.LowQualityObstacleAvoidance;
		}

		m_sightRadius = Actor.ActorType.sightRadius;
		// Starts the self-rescheduling tick loop.
		UpdateAI();
	}

	void OnEnable()
	{
		if (m_started)
		{
			UpdateAI();
		}
	}
	
	void OnDisable()
	{
		// Drops the pending tick; OnEnable starts the loop again.
		CancelInvoke("UpdateAI");
	}
	#endregion

	#region Public Methods

	public void UpdatePotentialTargets()
	{
		foreach (var tgt in Actor.Targetable.EnumerateWithinRadiusLOS(m_sightRadius, Actor.Targetable.GetOpposingTeam()))
		{
			// Targets without a Destroyable are ignored; targets that are not actors skip the
			// room-proximity check.
			if (tgt.Destroyable != null && (tgt.Actor == null || Encounter.SpawnRoom.IsActorNearRoom(tgt.Actor)))
			{
				Encounter.AddPotentialTarget(tgt);
			}
		}
	}
	#endregion

	#region Protected Methods
	protected virtual void UpdateAI()
	{
		// Fleeing ends once the actor is idle again, for example after finishing the flee move.
		// Until then, ticks skip target selection but still reschedule.
		m_isFleeing = m_isFleeing && !Actor.IsIdle();
		
		if (!IsFleeing)
		{
			m_isFleeing = false;
			Targetable tgt = null;
			float distance = float.MaxValue;

			if (m_primaryTarget != null && !m_primaryTarget.IsInvisible && Actor.Targetable.CanAttack(m_primaryTarget))
			{
				tgt = m_primaryTarget;
				distance = Actor.Targetable.Distance(m_primaryTarget);
			}

			foreach (var target in Encounter.PotentialTargets)
			{
				if (target.IsInvisible || !Actor.Targetable.CanAttack(target))
					continue;
				
				float dist = Actor.Targetable.Distance(target);

				// The first attackable candidate is always taken. A later one replaces it only if
				// closer and on a team ordered at or above the current one: current at 10 on team
				// 1, a candidate at 4 on team 0 is ignored, a candidate at 4 on team 2 wins.
				if (tgt == null || (dist < distance && target.team >= tgt.team))
				{
					tgt = target;
					distance = dist;
				}
			}
			
			if (tgt != null)
			{
				Actor.Attack(tgt);
			}
			else
			{
				GoHome();
			}
		}
		
		// Clearing first keeps a single pending tick when event handlers call UpdateAI between
		// scheduled ticks.
		CancelInvoke("UpdateAI");
		Invoke("UpdateAI", AITickTime);
	}
	#endregion

	#region Private Methods
	float AITickTime
	{
		// Random jitter in seconds: with 0.5 and 1.5, ticks land anywhere in that span.
		get { return UnityEngine.Random.Range(AIType.minAIInterval, AIType.maxAIInterval); }
	}

	void GoHome()
	{
		if (!Actor.SpawnPoint.room.IsActorInRoom(Actor))
		{
			Actor.MoveTo(Actor.SpawnPoint.transform.position);
		}
		else
		{
			Actor.SetIdle();
		}
	}

	#endregion

	#region Flee
	void Flee(Actor a_actor)
	{
		SpawnRoom spawnRoom = Encounter.SpawnRoom;
		Vector3 fleeDestination = Actor.SpawnPoint.transform.position;
		
		if (spawnRoom.IsActorInRoom(Actor))
		{
			// Inside the room, the run goes away from the attacker on the ground plane, turned by
			// a random angle in [0, π]. For a direction of (1,0): an angle of 0 gives (0,1), π/2
			// gives (1,0) straight away, and π gives (0,-1), so the run never points toward the
			// attacker.
			Vector3 direction = transform.position - a_actor.transform.position;
			direction.y = 0.0f;
			direction.Normalize();

			float angle = UnityEngine.Random.Range(0.0f, Mathf.PI);
			float x = ((Mathf.Sin(angle)*direction.x) - (Mathf.Cos(angle)*direction.z));
			float z = ((Mathf.Cos(angle)*direction.x) + (Mathf.Sin(angle)*direction.z));
			
			direction = new Vector3(x, 0.0f, z);
			fleeDestination = transform.position + direction * FleeDistance;

			Vector3 localPosition = spawnRoom.transform.InverseTransformPoint(fleeDestination);

			// A destination outside the room bounds shortens the run by the overshoot: with a
			// 5-unit run overshooting by 2, the actor runs 3.
			if (!spawnRoom.Bounds.Contains(localPosition))
			{
				float dist = Mathf.Sqrt(spawnRoom.Bounds.SqrDistance(localPosition));

				fleeDestination = transform.position + direction * (FleeDistance - dist);
			}
		}
		else
		{
			// Outside the room the actor heads to its spawn point, and fleeing ends on this timer
			// rather than on the idle check.
			Invoke("OnFleeExpired", FleeDuration);
		}
		
		Actor.MoveTo(fleeDestination);
		m_isFleeing = true;
	}

	void OnFleeExpired()
	{
		// Fleeing may already have ended through the idle check in UpdateAI.
		if (m_isFleeing)
		{
			m_isFleeing = false;
			UpdateAI();
		}
	}
	#endregion

	#region Event Handlers	
	private void OnHitByAttack(Targetable a_target, Actor a_sourceActor)
	{
		bool canFlee = AIType.canFlee && Vector3.Distance(transform.position, a_sourceActor.transform.position) < FleeDistance;

		if (canFlee)
		{
			Flee(a_sourceActor);
		}

		// The attacker is recorded unless the actor is fleeing from outside its room. A re-tick is
		// forced only when the actor is not already attacking.
		if (!canFlee || Encounter.SpawnRoom.IsActorInRoom(Actor))
		{
			Encounter.AddPotentialTarget(a_sourceActor.Targetable);
			
			if (!Actor.IsAttacking())
			{
				UpdateAI();
			}
		}
	}

	private void OnHitByAbilityAttack(Targetable a_target, Actor a_sourceActor, Ability a_sourceAbility)
	{
		OnHitByAttack(a_target, a_sourceActor);
	}

	private void OnAttackHit(Targetable a_target, Actor a_sourceActor)
	{
		// What this actor hits becomes a shared target for the whole encounter.
		Encounter.AddPotentialTarget(a_target);
		
		if (!Actor.IsAttacking())
		{
			UpdateAI();
		}
	}

	private void OnAbilityAttackHit(Targetable a_target, Actor a_sourceActor, Ability a_sourceAbility)
	{
		OnAttackHit(a_target, a_sourceActor);
	}
	#endregion
}
