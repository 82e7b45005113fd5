/*
 * Area attack built on the standard attack. Activation adds an inclusive min/max distance check
 * unless the ability is Self or moves the actor. On hit, the main target is struck if within the
 * radius. Then every attackable target on other teams around the origin is struck, with the main
 * target at most once. Knockback pushes outward from the ability target.
 */
using System;
using UnityEngine;
using MelviNex.DataEntities.Abilities;
using Core;

public class AoEAttackAbility : StandardAttackAbility
{
	public AoEAttackAbilityType abilityType;

	public AoEAttackAbilityType AoEAttackAbilityType
	{
		// Throws InvalidCastException if the assigned type is not an AoEAttackAbilityType.
		get { return (AoEAttackAbilityType)AbilityType; }
	}

	protected override float MaximumRange
	{
		get { return AoEAttackAbilityType.distanceMax; }
	}

	public override bool CanActivate()
	{
		if (base.CanActivate())
		{
			if (AbilityType.category == MelviNex.DataEntities.AbilityCategory.Self)
				return true;

			// Any non-zero movement skips the distance check.
			if (StandardAttackAbilityType.movement != 0)
				return true;

			float dist = Vector3.Distance(Actor.CurrentTarget.transform.position, transform.position);
			// Both bounds are inclusive: with min 2 and max 8, distances 2 and 8 pass and 1.9
			// fails.
			if (dist >= AoEAttackAbilityType.distanceMin && dist <= AoEAttackAbilityType.distanceMax)
				return true;
		}

		return false;
	}

	protected override void OnDeactivate()
	{
		if (!string.IsNullOrEmpty(AoEAttackAbilityType.stopEventName))
			Actor.PlayEffect(AoEAttackAbilityType.stopEventName);

		base.OnDeactivate();
	}

	protected bool IsActorWithinHitRange()
	{
		// Measures the actor's current target, not AbilityTarget, against the area radius.
		return Actor.CurrentTarget != null ? 
			Vector3.Distance(Actor.CurrentTarget.transform.position, transform.position) <= AoEAttackAbilityType.radius : false;
	}

	protected override void OnAttackHit()
	{
		Targetable origin = AbilityTarget;
		// The area centres on the caster for executeOnSelf or Self abilities, otherwise on the
		// ability target.
		if (AoEAttackAbilityType.executeOnSelf || AoEAttackAbilityType.category == MelviNex.DataEntities.AbilityCategory.Self)
		{
			origin = Actor.Targetable;
		}

		if (!string.IsNullOrEmpty(AoEAttackAbilityType.particlePrefab))
		{
			Actor.PlayEffect(AoEAttackAbilityType.particlePrefab);
		}

		bool mainTargetHit = false;
		if (IsActorWithinHitRange() && Actor.Targetable.CanAttack(AbilityTarget))
		{
			HitTarget(AbilityTarget);
			mainTargetHit = true;
		}

		foreach (Targetable tgt in origin.EnumerateWithinRadius(AoEAttackAbilityType.radius, Actor.Targetable.GetOtherTeams()))
		{
			// The main target is skipped only when it was already hit, which prevents a double
			// hit.
			if ((!mainTargetHit || tgt != AbilityTarget) && Actor.Targetable.CanAttack(tgt))
			{
				HitTarget(tgt);
			}
		}
	}

	public override Impulse GetImpulse(Targetable target)
	{
		if (AoEAttackAbilityType.executeOnSelf || AoEAttackAbilityType.category == MelviNex.DataEntities.AbilityCategory.Self)
		{
			return base.GetImpulse(target);
		}
		
		// The push is horizontal and away from the area centre. For the ability target itself the
		// vector is zero, and Unity's Normalize leaves it zero.
		Vector3 direction = target.transform.position - AbilityTarget.transform.position;
		direction.y = 0.0f;
		direction.Normalize();

		return new Impulse(){Direction = direction, Strength = StandardAttackAbilityType.strength};
	}
}
