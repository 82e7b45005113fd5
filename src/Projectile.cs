/*
 * Moves a projectile each frame by a fixed step toward its target's aim point, or straight ahead
 * when there is no target. On arrival it plays effects, sets the impulse and calls
 * CombatUtils.AttackHit, then destroys itself. Ability must be set before FireAt, since FireAt
 * reads the ability's impulse. FireAt also stores the start time, modifiers and source that Update
 * and HitTarget use later. The projectile also destroys itself after timeOut seconds or, with
 * collideWithWorld, on hitting geometry outside the actor and team layers.
 */
using System.Collections.Generic;
using UnityEngine;
using MelviNex.DataEntities;

public class Projectile : MonoBehaviour
{
	public float flightSpeed = 10.0f;
	public float timeOut = 10.0f;

	public GameObject spawnEffectPrefab;
	public GameObject hitEffectPrefab;
	public GameObject collideEffectPrefab;

	public string playEffectOnTarget;

	public bool collideWithWorld;
	

	private float m_time;

	private Targetable m_source;
	private Targetable m_target;
	
	private List<ModifierType> m_modifiers;

	private Ability m_ability;

	int m_collisionMask;

	private float m_impulseStrength;

	private bool m_isAbilityHit;

	public Ability Ability
	{
		set { m_ability = value; }
	}

	public bool IsAbilityHit
	{
		set{ m_isAbilityHit = value;}
	}

	public Targetable Target
	{
		get
		{
			return m_target;
		}
		set
		{
			m_target = value;
		}
	}

	private Vector3 TargetPosition
	{
		get
		{
			if (m_target != null)
			{
				return m_target.transform.position + m_target.aimOffset;
			}
			// With no target, the aim point stays flightSpeed units ahead along the projectile's
			// forward axis. With frame times under a second it is never reached, so the projectile
			// flies on until it times out or collides.
			return transform.TransformPoint(Vector3.forward * flightSpeed);
		}
	}

	public void FireAt(Targetable target, List<ModifierType> modifiers, Targetable source)
	{
		m_time = Time.time;

		m_target = target;
		m_modifiers = modifiers;
		m_source = source;

		var unitCollisionLayer = LayerMask.NameToLayer("Actor");
		// Leaves out every team layer and the Actor layer, so the linecast only hits world
		// geometry.
		m_collisionMask = ~(Targetable.TeamMaskToLayerMask(TeamType.All) | (1 << unitCollisionLayer));

		transform.LookAt(TargetPosition);

		if (spawnEffectPrefab)
		{
			PoolManager.Instance[spawnEffectPrefab].Get(transform.position, transform.rotation);
		}

		// The impulse strength is taken once, at fire time, and applied to the target on hit.
		m_impulseStrength = m_ability.GetImpulse(target).Strength;
	}

	protected virtual void HitTarget(Targetable target, Targetable source)
	{
		// An effect named for the target comes first; otherwise the pooled hit prefab is spawned
		// at the target.
		if (target && !string.IsNullOrEmpty(playEffectOnTarget))
		{
			ActorUtils.PlayEffect(target, playEffectOnTarget);
		}
		else if (hitEffectPrefab)
		{
			PoolManager.Instance[hitEffectPrefab].Get(target.transform.position, Quaternion.identity);
		}
		
		if (target.Actor != null)
		{
			target.Actor.LastAbilityImpulse = new Ability.Impulse()
			{
				Direction = transform.forward,
				Strength = m_impulseStrength
			};
		}

		CombatUtils.AttackHit(source.Actor, target, m_modifiers, m_ability, m_isAbilityHit);

		if (target.Destroyable && target.Destroyable.OnTakeRangedDamage != null)
		{
			target.Destroyable.OnTakeRangedDamage(target, source);
		}

		ObjectUtils.Destroy(gameObject);
	}

	protected virtual void Update()
	{
		if (Time.time - m_time > timeOut)
		{
			ObjectUtils.Destroy(gameObject);
			return;
		}

		Vector3 direction = TargetPosition - transform.position;
		float distance = direction.magnitude;

		float step = flightSpeed * Time.deltaTime;

		// Hits once the remaining distance fits in this frame's step. For example, speed 10 and
		// deltaTime 0.02 give a step of 0.2, so a distance of 0.15 hits.
		if (distance <= step)
		{
			HitTarget(m_target, m_source);
		}
		else
		{
			Vector3 currentPosition = transform.position;
			// Moves exactly one step along the direction: a distance of 4 and a step of 0.2 move
			// 5% of the way.
			Vector3 newPosition = currentPosition + direction * (step / distance);

			RaycastHit hit;
			// The segment between the old and new positions catches geometry crossed during this
			// frame.
			if (collideWithWorld && Physics.Linecast(currentPosition, newPosition, out hit, m_collisionMask))
			{
				newPosition = hit.point;

				if (collideEffectPrefab != null)
				{
					PoolManager.Instance[collideEffectPrefab].Get(hit.point, Quaternion.LookRotation(hit.normal));
				}

				ObjectUtils.Destroy(gameObject);
			}

			transform.position = newPosition;
			// Re-aiming every frame is what makes the projectile follow a moving target.
			transform.LookAt(TargetPosition);
		}
	}
}
