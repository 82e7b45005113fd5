using UnityEngine;
using MelviNex.DataEntities;

public class Common {
	
	/// <summary>
	/// Deals damage scaled by the active character's level rather than by an actor's stats,
	/// credited to the player; the target must have a Destroyable.
	/// </summary>
	static public void DoDamageInstantByPlayerLevel(Targetable target, float ratio, DamageCategoryType damageCategory) {
		if (!target.Destroyable) {
			Debug.LogError("Target must be destroyable for DoDamageInstantByPlayerLevel: " + target.name);
			return;
		}
		
		// Example: level 12 with ratio 2.5 gives 30 damage.
		float playerDamage = Core.Service.Data.GameState.Profile.activeCharacter.level * ratio;
		
		target.Destroyable.TakeDamage(Player.Instance.Targetable, playerDamage, damageCategory, false, false);
	}
	
	static public void DoDamageInstant(Targetable target, Targetable source, float damageRatio, DamageCategoryType damageCategory, bool isTicking, float critChanceBonus = 0) {
		if (!source || !source.Actor) {
			Debug.LogError("Source must be an actor for DoDamageInstant: " + (source != null ? source.name : "<no source>"));
			return;
		}
		if (!target.Destroyable) {
			return;
		}
		
		//Calculate damage
		Actor sourceActor = source.Actor;
		// Random spread is rounded to whole points before the ratio applies, e.g. base 10, spread
		// 4, roll 0.6 gives 10 + round(2.4) = 12.
		float damage = sourceActor.attackBaseDamage + Mathf.Round(UnityEngine.Random.value * sourceActor.attackRandomDamage);	
		damage *= damageRatio * sourceActor.attackDamageMultiplier;
		
		//Critical Hit ?
		bool isCrit = false;
		// Ticking damage never crits; the chance is a 0 to 1 fraction with the bonus added.
		if (!isTicking && UnityEngine.Random.value <= sourceActor.critChance + critChanceBonus) {
			isCrit = true;
			damage *= sourceActor.critDamage;
		}
		
		//Armour ?
		if (!isTicking && target.Actor) {
			damage = AbsorbByArmour(target.Actor, damage);
		}
		
		//Damage Done...
		target.Destroyable.TakeDamage(source, damage, damageCategory, isCrit, isTicking);
		
		//Trigger Critical ?
		if (isCrit) {
			sourceActor.PlayEffect("crit");
			if (sourceActor.OnCriticalHit != null) {
				sourceActor.OnCriticalHit(target, sourceActor);
			}
		}
		
		//Mark as player kill ?
		if (target.Destroyable.IsDead && sourceActor.OnKill != null) {
			sourceActor.OnKill(target, sourceActor);
		}
	}
	
	/// <summary>
	/// The hit lands on the head, torso, legs or shield with the chance of that part's coverage (else
	/// on no armour), and the part's armour value is taken off the damage, down to zero. For example
	/// torso coverage 0.5 and value 4: half the hits of 10 take 6.
	/// </summary>
	static float AbsorbByArmour(Actor target, float damage) {
		ModifiableFloat[] coverages = { target.headArmourCoverage, target.torsoArmourCoverage, target.legsArmourCoverage, target.shieldArmourCoverage };
		ModifiableFloat[] values = { target.headArmourValue, target.torsoArmourValue, target.legsArmourValue, target.shieldArmourValue };
		float roll = UnityEngine.Random.value;
		for (int i = 0; i < coverages.Length; ++i) {
			roll -= coverages[i];
			if (roll < 0.0f) {
				return Mathf.Max(0.0f, damage - values[i]);
			}
		}
		return damage;
	}


}
