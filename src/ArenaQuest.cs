/*
 * Runs a kill-count arena quest. Before the map is populated, it picks one encounter suited to the
 * character's level, spawns it, and sets the kill target to that encounter's actor count. Each
 * actor death that the spawned encounter reports raises the kill count. The quest ends once the
 * target is reached, and otherwise it signals progress.
 */
using System;
using UnityEngine;
using System.Linq;
using MelviNex;
using MelviNex.DataEntities;
using MelviNex.DataEntities.Quests;

public class ArenaQuest : Quest
{
	int mCurrNumKills;
	int mTotalKillsRequired;
	
	public ArenaQuestType ArenaQuestType{
		get { return questType as ArenaQuestType;}
	}
	
	protected override void OnPrePopulateMap () {
		int encounterCharacterLevel = CharacterData.level;
		if(isReplay) {
			// Replays shift the level by a configured adjustment, floored at 1; e.g. level 7 with
			// an adjustment of -2 gives 5, and encounters at levels 3, 5 and 8 then yield the
			// level-5 one.
			encounterCharacterLevel = Mathf.Max(1, encounterCharacterLevel + GameProperties.Instance.quest.replayEncounterLevelAdjustment);
		}
		
		// Get the largest level encounter the player can handle
		var encounter = ArenaQuestType.questEncounters
			.OrderBy(e => e.entity.level)
			.Where(e => e.entity.level <= encounterCharacterLevel)
			.LastOrDefault();
		
		// If none were found, then it means all the possible encounters are too
		// difficult for this player, so spawn the easiest instead.
		if (encounter == null)
		{
			encounter = ArenaQuestType.questEncounters
				.OrderBy(e => e.entity.level)
				.FirstOrDefault();
		}
		
		var spawnedEncounter = SpawnEncounter(encounter);
		
		if (spawnedEncounter == null)
			throw new Exception("Error: Arena encounter is null for ArenaQuest. Is there an encounter associated with this Quest?");
		
		mTotalKillsRequired += encounter.entity.TotalActors();
		
		spawnedEncounter.OnEncounterActorDieEvent += encounterInstance_OnEncounterActorDieEvent;
	}
	
	void encounterInstance_OnEncounterActorDieEvent (Actor actor) {
		mCurrNumKills++;
		if (mCurrNumKills >= mTotalKillsRequired)
		{
			CompleteQuest();
		}
		else
		{
			OnQuestProgress();
		}
	}
	
	public override string ProgressString {
		get {
			return string.Format(base.ProgressString, mCurrNumKills, mTotalKillsRequired);
		}
	}
}
