/*
 * Recomputes the armour, move speed and melee damage labels every frame from the equipped items.
 * Items come from the live player's inventory when a Player instance exists, otherwise from the
 * active character's saved paper doll. When neither yields a list, the labels are left unchanged.
 * Three passes over the list build the move speed and attack speed modifiers, then sum weapon
 * damage and armour.
 */
using MelviNex.DataEntities;
using MelviNex.DataEntities.Modifiers;
using MelviNex.GameState.Entities;

using UnityEngine;


/// <summary>
/// Displays the character's current armour, move speed and melee damage values.
/// </summary>
public class PaperDollStats : MonoBehaviour
{

	[SerializeField]
	private SpriteText m_armourStat;
	
	[SerializeField]
	private SpriteText m_speedStat;
	
	[SerializeField]
	private SpriteText m_damageStat;
	
	
	private static CharacterData CharacterData
	{
		get { return Core.Service.Data.GameState.Profile.activeCharacter; }
	}

	private void Update()
	{
	    System.Collections.Generic.List<ItemData> items = null;
	    
		// Attempt to use the running instance to get item data (for real-time updates while testing in-app)
		if (Player.Instance)
	    {
	        items = Player.Instance.Inventory.ItemData;
	    }
	    else
	    {
    		// Use the paper doll's persisted character data
	        CharacterData charData = CharacterData;
    	    if (charData != null) items = charData.paperDoll.items;
	    }

        if (items != null)
        {
            // Calculate total move speed
            ModifiableFloat totalMoveSpeed = 1.0f;

            foreach (ItemData item in items)
            {
                if (item == null) continue;
                
                foreach (AttributeType attribute in item.attributes)
                {
                    MoveSpeedStatModifierType msModifier = attribute.modifier as MoveSpeedStatModifierType;
                    if (msModifier)
                    {
                        totalMoveSpeed.AddMultiplier(msModifier.moveSpeedRatio);
                    }
                }
            }
            
            // Starts at 0. Attack speed ratios feed in as multipliers, and the average weapon
            // speed is set as its offset below.
            ModifiableFloat totalMeleeAttackSpeed = 0.0f;

            foreach (ItemData item in items)
            {
                if (item == null) continue;
                
                foreach (AttributeType attribute in item.attributes)
                {
                    AttackSpeedStatModifierType asModifier = attribute.modifier as AttackSpeedStatModifierType;
                    if (asModifier)
                    {
                        totalMeleeAttackSpeed.AddMultiplier(asModifier.attackSpeedRatio);
                    }
                }
            }

            float totalMeleeDamage = 0.0f;
            float averageMeleeAttackSpeed = 0.0f;
            int weaponCount = 0;
            float totalArmour = 0.0f;
            
            foreach (ItemData item in items)
            {
                
                if (item != null && item is WeaponData)
                {
                    weaponCount++;
                    
                    WeaponData weapon = item as WeaponData;
                    ModifiableFloat minMeleeDamage, maxMeleeDamage;
                    weapon.GetMinMaxDamage(out minMeleeDamage, out maxMeleeDamage);
                    averageMeleeAttackSpeed += weapon.speed;
                    // Each weapon adds the midpoint of its damage range: weapons of 10 to 20 and 4
                    // to 6 give 15 + 5 = 20.
                    totalMeleeDamage += ((float)minMeleeDamage + (float)maxMeleeDamage) / 2.0f;
                }
                else if (item != null && item is ArmourData)
                {
                    ArmourData armour = item as ArmourData;
                    totalArmour += armour.GetArmour();
                }
            }

            // The average weapon speed becomes the offset, and zero weapons give 0 rather than
            // dividing by zero. Speeds 1.0 and 1.4 give 1.2.
            totalMeleeAttackSpeed.Offset = (weaponCount == 0) ? 0 : averageMeleeAttackSpeed / weaponCount;
            float totalMeleeDamageWithSpeed = totalMeleeDamage * totalMeleeAttackSpeed.Value;

            // N1 formats with one decimal place and culture group separators, so 1234.56 shows as
            // 1,234.6 in English cultures.
            m_armourStat.Text = totalArmour.ToString("N1");
            m_speedStat.Text = ((float) totalMoveSpeed).ToString("N1");
            m_damageStat.Text = totalMeleeDamageWithSpeed.ToString("N1");

        }
	}

}
