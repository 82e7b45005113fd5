/*
 * Prepares the town screen each time it is enabled: it keeps the active character's actor model in
 * the AssetManager cache, sets the portrait, and may trigger the first-quest tutorial.
 */
using UnityEngine;
using System.Linq;
using MelviNex.GameState.Entities;
using MelviNex.DataEntities;

public class TownScreen : MonoBehaviour
{
	[SerializeField] private Icon 						m_characterPortrait;
	[SerializeField] private TutorialTitlePopup 		m_firstQuestComplete;
	[SerializeField] private UIStartQuestButton			m_startQuestButton;

	GameObject	m_lastCharacterActorModel;



	private CharacterData ActiveCharacter
	{
		set 
		{
			// The setter releases the model it cached before and then caches the new one, so this
			// screen holds at most one model; a null character just releases the old one.
			if(m_lastCharacterActorModel != null)
			{
				AssetManager.Instance.RemoveFromCache(m_lastCharacterActorModel);
				m_lastCharacterActorModel = null;
			}

			if(value != null)
			{
				ActorModel model = AssetManager.GetAsset<ActorModel>(value.characterClass.entity.model);
				if(model != null)
				{
					m_lastCharacterActorModel = model.gameObject;
					AssetManager.Instance.AddToCache(m_lastCharacterActorModel);
				}
			}
		}
	}




	private void OnEnable()
	{
		var profile = Core.Service.Data.GameState.Profile;

		ActiveCharacter = profile.activeCharacter;

		if(m_characterPortrait != null) 
		{
			m_characterPortrait.IconType = (IconType)profile.activeCharacter.characterClass.entity.icon;
		}
		
		if(!m_firstQuestComplete.isDone) 
		{
			// The tutorial runs only with no pending level-up and exactly one completed quest
			// across the active chains; it then picks new summons, commits, shows the tutorial and
			// re-runs the start button's OnEnable.
			if (profile.activeCharacter.levelUpToken == 0) 
			{
				int completedQuests = 0; 
				foreach(QuestChainData chain in profile.activeCharacter.activeChains) 
				{
					completedQuests += chain.quests.Count(q => q.isComplete);
				}
				if (completedQuests == 1) 
				{
					Core.Service.Data.SummonsManager.SelectNewSummons(profile.activeCharacter);
					Core.Service.Data.GameState.Commit (CommitPolicyType.MissionComplete);
					m_firstQuestComplete.ShowTutorial();
					m_startQuestButton.OnEnable();
				}
			}
		}
	}
}
