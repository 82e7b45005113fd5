using System.Linq;
using UnityEngine;
using MelviNex.GameState.Entities;

/// <summary>
/// The badges on the menu buttons: ability points to spend (training) and mail waiting in the
/// profile's inboxes (tavern).
/// </summary>
public class ButtonNotificationManager : MonoBehaviour
{
	[SerializeField] private SpriteRoot m_trainingBadge;
	[SerializeField] private SpriteRoot m_tavernBadge;

	/// <summary>
	/// The badges are set when the title scene starts, at the first start as after a quest; a resume
	/// refreshes them (TitleManager).
	/// </summary>
	private void Start()
	{
		UpdateNotifications();
	}

	public void UpdateNotifications()
	{
		PlayerProfile profile = Core.Service.Data.GameState.Profile;
		CharacterData character = profile.activeCharacter;

		if (m_trainingBadge != null)
		{
			m_trainingBadge.Hide(character == null || character.abilityPoints <= 0);
		}

		if (m_tavernBadge != null)
		{
			m_tavernBadge.Hide(!profile.mail.Any(box => box.mail.Count > 0));
		}
	}
}
