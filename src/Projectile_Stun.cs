/*
 * Stuns the hit actor for stunDuration seconds with the configured animation and effect names,
 * then runs the normal projectile hit.
 */
using UnityEngine;

public class Projectile_Stun : Projectile
{
	public string stunAnimationName = "webbed";
	public string stunEffectName = "webbed";
	public string stunBreakEffectName = "webbed_break";
	
	public float stunDuration = 2.0f;
	
	protected override void HitTarget(Targetable target, Targetable source)
	{
		Actor actor = target.GetComponent<Actor>();
		if (actor)
		{
			actor.Stun(stunDuration, stunAnimationName, stunEffectName, stunBreakEffectName);
		}

		base.HitTarget(target, source);
	}
}
