/*
 * Fires a projectile at the ability target when the attack hits. Activation needs the target
 * within the min–max distance band, unless movement is set. When line of sight is required, it
 * also needs a clear linecast.
 */
using MelviNex.DataEntities;
using MelviNex.DataEntities.Abilities;
using UnityEngine;

public class ProjectileAttackAbility : StandardAttackAbility
{
	public Projectile projectilePrefab;

	public MelviNex.DataEntities.Abilities.ProjectileAttackAbilityType ProjectileAttackAbilityType => (MelviNex.DataEntities.Abilities.ProjectileAttackAbilityType)base.AbilityType;

	protected override float MaximumRange => ProjectileAttackAbilityType.distanceMax;

	public override bool CanActivate()
	{
		if (base.CanActivate())
		{
			if (StandardAttackAbilityType.movement != 0)
			{
				return true;
			}
			float distance = Vector3.Distance(base.Actor.CurrentTarget.transform.position, base.transform.position);
			if (distance < ProjectileAttackAbilityType.distanceMin || distance > ProjectileAttackAbilityType.distanceMax)
			{
				return false;
			}
			if (ProjectileAttackAbilityType.requiresLoS)
			{
				// All team layers and the Actor layer are combined and inverted, so only other
				// layers such as scenery block the linecast.
				int layerMask = Targetable.TeamMaskToLayerMask(TeamType.All) | (1 << LayerMask.NameToLayer("Actor"));
				layerMask = ~layerMask;
				Vector3 aimPos = base.Actor.Targetable.AimPos;
				// The end point is this actor's aimOffset applied in the target's local space.
				Vector3 end = base.Actor.CurrentTarget.transform.TransformPoint(base.Actor.Targetable.aimOffset);
				if (Physics.Linecast(aimPos, end, layerMask))
				{
					return false;
				}
			}
			return true;
		}
		return false;
	}

	protected override void OnAttackHit()
	{
		HitTarget(base.AbilityTarget, projectilePrefab, ProjectileAttackAbilityType.projectileNode);
	}
}
