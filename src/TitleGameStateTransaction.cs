/*
 * Commits the game state with the configured policy when this object is disabled, if the profile's
 * or the active character's transaction token differs from the value recorded at enable. For
 * example, a token of 3 at enable and 4 at disable commits; a token of 0 or -1 at disable does
 * not. The character compared at disable is whichever one is active at that moment.
 */
using UnityEngine;
using MelviNex.DataEntities;

public class TitleGameStateTransaction : MonoBehaviour {

	[SerializeField] private CommitPolicyType 	m_commitPolicy;
	
	private int? m_profileValue;
	private int? m_characterValue;
	
	private MelviNex.GameState.Entities.PlayerProfile Profile
	{
		get { return Core.Service.Data.GameState.Profile; }
	}
	
	private MelviNex.GameState.Entities.CharacterData Character
	{
		get { return Profile != null ? Profile.activeCharacter : null; }
	}
	
	private void OnEnable()
	{
		if (Profile != null)
		{
			m_profileValue = Profile.transactionToken;
		}
		
		if (Character != null)
		{
			m_characterValue = Character.transactionToken;
		}
	}
	
	private void OnDisable()
	{
		var profileChanged = m_profileValue.HasValue 
						  && Profile != null 
						  && Profile.transactionToken > 0 // not -1 from restore
						  && m_profileValue != Profile.transactionToken;
		
		var characterChanged = m_characterValue.HasValue 
							&& Character != null 
							&& Character.transactionToken > 0 // not -1 from restore
							&& m_characterValue != Character.transactionToken;
		
		if ( profileChanged || characterChanged)
		{
			Core.Service.Data.GameState.Commit(m_commitPolicy, null);
		}
	}
}
