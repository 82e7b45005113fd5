/*
 * Picks a boss encounter variant to suit the character's level when the quest is cooked, spawns it
 * in the boss room before the map is populated, and completes the quest when that encounter
 * finishes. OnCook has to run before OnPrePopulateMap, because the spawn uses the variant stored
 * in m_encounterType.
 */
using MelviNex.DataEntities;
using System;

using System.Linq;
using UnityEngine;
using MelviNex.DataEntities.Quests;

public class BossQuest : Quest
{
	EncounterType m_encounterType;

	public BossQuestType BossQuestType { get { return questType as BossQuestType; } }

	protected override void OnCook()
	{
		base.OnCook();

		int encounterCharacterLevel = CharacterData.level;

		if (isReplay)
		{
			 // On a replay the level is shifted by the configured adjustment and kept at 1 or
			 // more, so level 3 with an adjustment of -5 gives 1.
			 encounterCharacterLevel = Mathf.Max(1, encounterCharacterLevel + GameProperties.Instance.quest.replayEncounterLevelAdjustment);
		}
		
		// Takes the highest-level variant not above the encounter level: with variants at 1, 5 and
		// 10 and a level of 7, the level 5 variant wins.
		m_encounterType = BossQuestType.bossEncounterVariations.OrderBy(e => e.entity.level).LastOrDefault(e => e.entity.level <= encounterCharacterLevel);

		if(m_encounterType == null)
		{
			// When every variant is above the level, the lowest-level variant is used.
			m_encounterType = BossQuestType.bossEncounterVariations.OrderBy(e => e.entity.level).FirstOrDefault();
		}

		foreach(var category in m_encounterType.actors.Select(a => a.entity.category))
		{
			AddActorCategoryToWhiteList(category);
		}
	}

	protected override void OnPrePopulateMap()
	{
		Encounter encounter = SpawnEncounter(m_encounterType, BossQuestType.bossSpawnRoom);

		if (encounter == null)
		{
			throw new Exception("Error: Boss encounter is null for BossQuest. Is there an encounter associated with this Quest?");
		}

		encounter.OnEncounterActorAddedEvent +=  bossEncounter_OnEncounterActorAddedEvent;
		encounter.OnEncounterCompleteEvent += bossEncounter_OnEncounterCompleteEvent;

		base.OnPrePopulateMap();
	}

	private void bossEncounter_OnEncounterActorAddedEvent(Actor actor)
	{
		actor.gameObject.AddComponent<MiniMapEntity>();
	}


	private void bossEncounter_OnEncounterCompleteEvent(Encounter encouter)
	{
		CompleteQuest();
	}
}
