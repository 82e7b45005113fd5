/*
 * Adds an armour piece's value and its category's coverage to the actor's fields for that
 * category's slot on equip, and takes them off again on unequip. As a modifier context, it sends
 * multipliers only to that slot's armour value.
 */
using MelviNex.DataEntities;
using MelviNex.GameState.Entities;

/// <summary>
/// An equipped armour piece. Its armour value and coverage are added to the actor's values for
/// its category's slot; as a modifier context it limits armour modifiers to that slot.
/// </summary>
public class Armour : Item, IModifierContext
{
	private ArmourType ArmourType
	{
		get { return ((ArmourData)ItemData).armourType; }
	}

	private ArmourCategoryType Category
	{
		get { return ArmourType.armourCategory; }
	}

	/// <summary>
	/// Offsets go on before the base equip and come off after the base unequip, so the two calls
	/// mirror each other.
	/// </summary>
	public override void OnEquip(Actor a_actor)
	{
		ArmourValue(a_actor, Category.slot).AddOffset(ArmourType.armourValue);
		ArmourCoverage(a_actor, Category.slot).AddOffset(Category.coverage);
		base.OnEquip(a_actor);
	}

	public override void OnUnequip(Actor a_actor)
	{
		base.OnUnequip(a_actor);
		ArmourValue(a_actor, Category.slot).RemoveOffset(ArmourType.armourValue);
		ArmourCoverage(a_actor, Category.slot).RemoveOffset(Category.coverage);
	}

	/// <summary>
	/// Coverage never takes a multiplier.
	/// </summary>
	public void AddMultiplier(Actor a_actor, float a_multiplier)
	{
		ArmourValue(a_actor, Category.slot).AddMultiplier(a_multiplier);
	}

	public void RemoveMultiplier(Actor a_actor, float a_multiplier)
	{
		ArmourValue(a_actor, Category.slot).RemoveMultiplier(a_multiplier);
	}

	/// <summary>
	/// Returns a ref so that AddOffset and the other calls change the actor's own field. Any slot
	/// other than head, torso or legs maps to the shield.
	/// </summary>
	private static ref ModifiableFloat ArmourValue(Actor a_actor, ArmourSlot a_slot)
	{
		switch (a_slot)
		{
			case ArmourSlot.Head: return ref a_actor.headArmourValue;
			case ArmourSlot.Torso: return ref a_actor.torsoArmourValue;
			case ArmourSlot.Legs: return ref a_actor.legsArmourValue;
			default: return ref a_actor.shieldArmourValue;
		}
	}

	private static ref ModifiableFloat ArmourCoverage(Actor a_actor, ArmourSlot a_slot)
	{
		switch (a_slot)
		{
			case ArmourSlot.Head: return ref a_actor.headArmourCoverage;
			case ArmourSlot.Torso: return ref a_actor.torsoArmourCoverage;
			case ArmourSlot.Legs: return ref a_actor.legsArmourCoverage;
			default: return ref a_actor.shieldArmourCoverage;
		}
	}
}
