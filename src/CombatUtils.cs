using System.Collections.Generic;
using MelviNex.DataEntities;

/// <summary>
/// Companion of Common: resolves one landed hit.
/// </summary>
public static class CombatUtils
{
	/// <summary>
	/// Applies the hit's modifiers (its damage among them) from the attacker to the target, then
	/// tells both actors. Ability hits raise OnAbilityAttackHit/OnHitByAbilityAttack; plain attacks
	/// raise OnAttackHit/OnHitByAttack, which weapon hit triggers listen to.
	/// </summary>
	public static void AttackHit(Actor source, Targetable target, List<ModifierType> modifiers, Ability ability, bool isAbilityHit)
	{
		if (modifiers != null)
		{
			foreach (var modifier in modifiers)
			{
				modifier.Apply(target, source.Targetable, null);
			}
		}

		Actor targetActor = target.Actor;
		if (isAbilityHit)
		{
			if (source.OnAbilityAttackHit != null)
			{
				source.OnAbilityAttackHit(target, source, ability);
			}
			if (targetActor && targetActor.OnHitByAbilityAttack != null)
			{
				targetActor.OnHitByAbilityAttack(target, source, ability);
			}
		}
		else
		{
			if (source.OnAttackHit != null)
			{
				source.OnAttackHit(target, source);
			}
			if (targetActor && targetActor.OnHitByAttack != null)
			{
				targetActor.OnHitByAttack(target, source);
			}
		}
	}
}
