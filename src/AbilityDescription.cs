/*
 * Fills an ability description panel through two setters. The Ability setter writes the localised
 * name, with a prerequisite suffix when one exists, plus the description and the mana cost, and
 * swaps in the instructions text when no ability is given. The AbilityTier setter shows the level
 * requirement only while the active character's level is below the tier's required level.
 */
using UnityEngine;

public class AbilityDescription : MonoBehaviour
{
    [SerializeField]
    private SpriteText m_name;
    [SerializeField]
    private SpriteText m_description;
    [SerializeField]
    private SpriteText m_instructions;
    [SerializeField]
    private SpriteText m_manaCost;
    [SerializeField]
    private SpriteText m_levelRequirement;

    // Properties
    public MelviNex.DataEntities.ClassType.Ability Ability
    {
        set
        {
            // Hidden first so that it stays hidden for a null ability or one whose cost is zero.
            m_manaCost.Hide(true);
            if (value != null)
            {
                var chClass = Core.Service.Data.GameState.Profile.activeCharacter.characterClass;
                var preReqAbility = chClass.entity.GetAbility((MelviNex.DataEntities.AbilityType)value.prerequisiteAbilityType);
                // When the class has the prerequisite ability, the localised ABILITY_REQUIRED
                // format, filled with the prerequisite's name, is appended after a space.
                m_name.Text = Core.Service.GetLocalisedString(value.name) + (preReqAbility == null? string.Empty: string.Format(" " + Core.Service.GetLocalisedString("ABILITY_REQUIRED"), Core.Service.GetLocalisedString(preReqAbility.name)));
                m_description.Text = Core.Service.GetLocalisedString(value.description);
                // The mana cost is shown only for a nonzero cost. Its format takes the class's
                // localised mana unit name and the cost.
                if (value.abilityType.entity.cost != 0f)
                {
                   m_manaCost.Text = string.Format(Core.Service.GetLocalisedString("ABILITY_MANA_COST"),
                        Core.Service.GetLocalisedString(chClass.entity.manaUnitName), value.abilityType.entity.cost);
                    m_manaCost.Hide(false);
                }
            }
            m_name.Hide(value == null);
            m_description.Hide(value == null);
            // The instructions appear only when no ability is given.
            m_instructions.Hide(!(value == null));
        }
    }

    public AbilityTier AbilityTier
    {
        set
        {
            if (value != null)
            {
                // Determine which level this is associated with
                int reqLevel = value.Tier.requiredLevel;
                m_levelRequirement.Text = string.Format(Core.Service.GetLocalisedString("ABILITY_LEVEL_REQUIRED"), reqLevel);
            }
            // For example, a required level of 10 shows the text at character level 8 and hides it
            // at level 10 or higher. The text is written even when it is hidden.
            m_levelRequirement.Hide(value == null || !(value.Tier.requiredLevel > Core.Service.Data.GameState.Profile.activeCharacter.level));
        }
    }
}
