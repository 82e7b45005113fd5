using UnityEngine;

public class AbilityButtonCountUpdate : MonoBehaviour
{
    [SerializeField]
    private SpriteText m_text;
    
    /// <summary>
    /// Runs on each enable, so the count shows the points when the object appears. It does not
    /// update while the object stays enabled.
    /// </summary>
    void OnEnable()
    {
        // Get the localised base string for this, then append the number of abilities to this
        string label = Core.Service.GetLocalisedString("ABILITIES");
        int abilityPoints = Core.Service.Data.GameState.Profile.activeCharacter.abilityPoints;
        // Zero or negative points show the bare label. Example: 3 points appends " (3)".
        if (abilityPoints > 0)
        {
            label += " (" + abilityPoints + ")";
        }
        if (m_text != null)
        {
            m_text.Text = label;
        }
    }
}
