/*
 * Fills one character card for a friend with three things read from the character's class entity
 * and level: the localised class name, the localised word for level followed by the number, and
 * the class icon.
 */
using MelviNex.GameState.Entities;
using UnityEngine;

public class FriendCharacterDisplay : MonoBehaviour {
    [SerializeField]
    private SpriteText m_classText;
    [SerializeField]
    private SpriteText m_levelText;
    [SerializeField]
    private Icon m_icon;

    public void Init (FriendData.FriendCharacterData characterData) {
        m_classText.Text = Core.Service.GetLocalisedString(characterData.characterClass.entity.name);
        m_levelText.Text = Core.Service.GetLocalisedString("LEVEL") + " " + characterData.level.ToString();
        m_icon.IconType = characterData.characterClass.entity.icon;
    }
}
