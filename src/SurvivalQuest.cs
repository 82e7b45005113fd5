/*
 * Completes a quest once every actor in a single spawned encounter has been killed. Before the map
 * is populated it picks the encounter that matches the character's level and spawns it. It counts
 * that encounter's actors as the kill target and listens for actor deaths, and each death counts
 * toward the target.
 */
using System.Linq;
using UnityEngine;
using Core.Data.Entities;
using MelviNex.DataEntities;
using MelviNex.DataEntities.Quests;


public class SurvivalQuest : Quest
{
    public float m_currQuestTime = 0.0f;

    private int mCurrNumKills = 0;
    private int mTotalKillsRequired = 0;

    public SurvivalQuestType SurvivalQuestType { get { return (questType as SurvivalQuestType); } }
    
    protected override void OnPrePopulateMap()
    {
        // Find an encounter to spawn and spawn it.
        int encounterCharacterLevel = CharacterData.level;
        if (isReplay)
        {
            // On a replay the level is shifted by the configured adjustment, but never below 1.
            encounterCharacterLevel = Mathf.Max(1, encounterCharacterLevel + GameProperties.Instance.quest.replayEncounterLevelAdjustment);
        }
        
        // Takes the highest encounter level not above the character level, so with encounters at
        // 1, 5 and 10, level 7 picks 5. If every encounter is above the level, the lowest one is
        // used instead.
        var encounter = SurvivalQuestType.questEncounters
            .OrderBy(e => e.entity.level)
            .Where(e => e.entity.level <= encounterCharacterLevel)
            .LastOrDefault();
            
        if (encounter == null)
        {
            encounter = SurvivalQuestType.questEncounters
                .OrderBy(e => e.entity.level)
                .FirstOrDefault();
        }
        
        Encounter encounterInstance = SpawnEncounter(encounter);
        if (encounterInstance == null)
        {
            throw new System.Exception("Error: Survival encounter is null for SurvivalQuest. Is there an encounter associated with this Quest?");
        }

        mTotalKillsRequired += encounter.entity.TotalActors();
        encounterInstance.OnEncounterActorDieEvent += encounterInstance_OnEncounterActorDieEvent;
    }
    
    private void encounterInstance_OnEncounterActorDieEvent(Actor actor)
    {
        mCurrNumKills++;

        // The last kill completes the quest, and earlier kills only report progress.
        if (mCurrNumKills >= mTotalKillsRequired)
        {
            CompleteQuest();
        }
        else
        {
            OnQuestProgress();
        }
    }
        
    
    public override string ProgressString
    {
        get
        {
            // The base text takes the kill count as its first placeholder and the total as its
            // second.
            return string.Format(base.ProgressString, mCurrNumKills, mTotalKillsRequired);
        }
    }

}
