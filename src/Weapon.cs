using MelviNex.GameState.Entities;

/// <summary>
/// An equipped weapon. Its speed and damage become the actor's attack offsets, averaged over the
/// weapon slots in use (Actor.ApplyItemStatOffset).
/// </summary>
public class Weapon : Item
{
	public override void OnEquip(Actor a_actor)
	{
		ApplyStatOffsets(a_actor, 1.0f);
		base.OnEquip(a_actor);
	}

	public override void OnUnequip(Actor a_actor)
	{
		base.OnUnequip(a_actor);
		ApplyStatOffsets(a_actor, -1.0f);
	}

	private void ApplyStatOffsets(Actor a_actor, float a_sign)
	{
		var weapon = (WeaponData)ItemData;
		// Items built for enemies hold no slots and leave the actor's own attack stats alone.
		if (weapon.slots == null) return;
		a_actor.attackSpeed.Offset = Actor.ApplyItemStatOffset(a_actor.attackSpeedOffsets, weapon.slots, a_sign * weapon.speed);
		a_actor.attackBaseDamage.Offset = Actor.ApplyItemStatOffset(a_actor.attackBaseDamageOffsets, weapon.slots, a_sign * weapon.baseDmg);
		a_actor.attackRandomDamage.Offset = Actor.ApplyItemStatOffset(a_actor.attackRandomDamageOffsets, weapon.slots, a_sign * weapon.rndDmg);
	}
}
