/*
 * Hits every attackable target on other teams within a wedge in front of the actor's model. Damage
 * is applied once on the attack hit and then repeatedly every damageInterval while the attack is
 * hitting. Start and stop effects play around each application and at the end.
 */
using MelviNex.DataEntities;
using MelviNex.DataEntities.Abilities;
using System.Collections.Generic;
using UnityEngine;

public class ConeAttackAbility : StandardAttackAbility
{
	private float m_applyDamageTimer;

	public MelviNex.DataEntities.Abilities.ConeAttackAbilityType ConeAttackAbilityType => (MelviNex.DataEntities.Abilities.ConeAttackAbilityType)base.AbilityType;

	protected override float MaximumRange => ConeAttackAbilityType.coneDistance;

	public override bool CanActivate()
	{
		if (base.CanActivate() && (bool)base.Actor.CurrentTarget)
		{
			// A non-zero movement setting means the actor approaches first, so no range or angle
			// test is made here.
			if (StandardAttackAbilityType.movement != 0)
			{
				return true;
			}
			Vector3 vector = base.Actor.CurrentTarget.transform.position - base.Actor.transform.position;
			float magnitude = vector.magnitude;
			if (magnitude <= ConeAttackAbilityType.coneDistance)
			{
				float angle = Vector3.Angle(vector.normalized, base.Actor.Model.transform.forward);
				// With updateRotation the actor turns toward the target, so the facing angle is
				// not checked.
				if (ConeAttackAbilityType.updateRotation || angle <= ConeAttackAbilityType.coneAngle)
				{
					return true;
				}
			}
		}
		return false;
	}

	protected override void OnAttackHit()
	{
		ApplyConeDamage();
	}

	protected override void OnAttackFinishing()
	{
		if (!string.IsNullOrEmpty(ConeAttackAbilityType.stopEffect))
		{
			base.Actor.PlayEffect(ConeAttackAbilityType.stopEffect);
		}
	}

	/// <summary>
	/// This countdown sets the repeat rate. With an interval of 0.5 at 60 frames per second, damage
	/// is applied about every 30 frames.
	/// </summary>
	protected override void OnProcessAttackHitting()
	{
		if (m_applyDamageTimer > 0f)
		{
			m_applyDamageTimer -= Time.deltaTime;
		}
		else
		{
			ApplyConeDamage();
		}
	}

	private void ApplyConeDamage()
	{
		if (!string.IsNullOrEmpty(ConeAttackAbilityType.startEffect))
		{
			base.Actor.PlayEffect(ConeAttackAbilityType.startEffect);
		}
		// Targets are gathered before any of them is hit.
		List<Targetable> targetsInCone = new List<Targetable>();
		float coneAngle = ConeAttackAbilityType.coneAngle;
		float coneDistance = ConeAttackAbilityType.coneDistance;
		Vector3 position = base.Actor.transform.position;
		foreach (Targetable item in base.Actor.Targetable.EnumerateWithinRadius(coneDistance, base.Actor.Targetable.GetOtherTeams()))
		{
			if (base.Actor.Targetable.CanAttack(item))
			{
				Vector3 vector = item.transform.position - position;
				float magnitude = vector.magnitude;
				// Vector3.Angle gives 0 to 180 degrees, so coneAngle is measured from forward on
				// each side; 45 covers a 90 degree wedge.
				if (magnitude <= coneDistance && Vector3.Angle(vector * (1f / magnitude), base.Actor.Model.transform.forward) < coneAngle)
				{
					targetsInCone.Add(item);
				}
			}
		}
		using (List<Targetable>.Enumerator enumerator2 = targetsInCone.GetEnumerator())
		{
			while (enumerator2.MoveNext())
			{
				Targetable current2 = enumerator2.Current;
				HitTarget(current2);
			}
		}
		m_applyDamageTimer = ConeAttackAbilityType.damageInterval;
	}
}
