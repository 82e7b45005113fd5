/*
 * Strikes the ability target directly when the attack hits. Self-category abilities activate
 * without a target. Otherwise, when no movement is set, the target must lie within distanceMin and
 * distanceMax, both ends inclusive.
 */
using MelviNex.DataEntities;
using MelviNex.DataEntities.Abilities;
using UnityEngine;

public class SingleAttackAbility : StandardAttackAbility
{
	public MelviNex.DataEntities.Abilities.SingleAttackAbilityType SingleAttackAbilityType => (MelviNex.DataEntities.Abilities.SingleAttackAbilityType)base.AbilityType;

	protected override float MaximumRange => SingleAttackAbilityType.distanceMax;

	public override bool CanActivate()
	{
		if (base.CanActivate())
		{
			if (base.AbilityType.category == AbilityCategory.Self)
			{
				return true;
			}
			if ((bool)base.Actor.CurrentTarget)
			{
				if (StandardAttackAbilityType.movement != 0)
				{
					return true;
				}
				float distance = Vector3.Distance(base.Actor.CurrentTarget.transform.position, base.transform.position);
				if (distance >= SingleAttackAbilityType.distanceMin && distance <= SingleAttackAbilityType.distanceMax)
				{
					return true;
				}
			}
		}
		return false;
	}

	protected override void OnAttackHit()
	{
		HitTarget(base.AbilityTarget);
	}
}
