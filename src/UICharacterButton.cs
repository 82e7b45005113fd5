/*
 * Labels one entry of the character list and keeps the index the list gives it. The text overload,
 * used for the new-character entry, clears the level and moves the class label to the origin.
 */
using UnityEngine;

public class UICharacterButton : MonoBehaviour 
{
	[SerializeField] SpriteText													m_class;
	[SerializeField] SpriteText													m_level;

	private int index;
	public int Index { get { return index; } }
	
	public void Initialise(string text, int characterIndex)
	{
		index = characterIndex;
		m_class.Text = text;
		m_class.transform.localPosition = Vector3.zero;	
		m_level.Text = string.Empty;
	}
	
	public void Initialise(MelviNex.GameState.Entities.CharacterData characterData, int characterIndex)
	{
		index = characterIndex;
		
		m_class.Text = Core.Service.GetLocalisedString(characterData.characterClass.entity.name);
		m_level.Text = Core.Service.GetLocalisedString("LEVEL") + " " + characterData.level.ToString();
	}
}
