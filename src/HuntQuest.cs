/*
 * Counts kills of actors whose category is in the quest type's category list and completes the
 * quest once enough of them die. After the map is populated, it keeps only the base encounters
 * that hold at least one such actor, adds their matching actors to the required total, and
 * subscribes to each kept encounter's actor events. Deaths then raise the shared kill counter,
 * which the progress text also reads. Cooking whitelists the same categories.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Helpers;
using Core.Data.Entities;
using MelviNex.DataEntities.Quests;
using UnityEngine;

public class HuntQuest : Quest
{           
    List<Encounter> encounters = new List<Encounter>();

    private int mTotalKillsRequired;
    private int mCurrNumKills;

    public HuntQuest()
    {
    }

    public MelviNex.DataEntities.Quests.HuntQuestType HuntQuestType
    {
        get { return questType as MelviNex.DataEntities.Quests.HuntQuestType; }
    }

    protected override void OnPostPopulateMap()
    {
        foreach (Encounter encounter in Encounters)
        {
            // Only actors whose category is listed count. For example, an encounter with five
            // actors, two of them in listed categories, adds 2 to the required total.
            int totalActors = encounter.EncounterType.actors.Count(a => HuntQuestType.questActorCategories.Contains(a.entity.category));
            if (totalActors > 0)
            {
                encounters.Add(encounter);
                mTotalKillsRequired += totalActors;
            }
        }
        
        foreach (Encounter encounterInstance in encounters)
        {
            if (encounterInstance != null)
            {
                encounterInstance.OnEncounterActorAddedEvent += encounterInstance_OnEncounterActorAddedEvent;
                encounterInstance.OnEncounterActorDieEvent   += encounterInstance_OnEncounterActorDieEvent;
            }
        }

        base.OnPostPopulateMap();
    }

    void encounterInstance_OnEncounterActorAddedEvent(Actor actor)
    {
        actor.gameObject.AddComponent<MiniMapEntity>();
    }

    void encounterInstance_OnEncounterActorDieEvent(Actor actor)
    {
        if (HuntQuestType.questActorCategories.Contains(actor.ActorType.category))
        {
            mCurrNumKills += 1;
            // With a required total of 3, the first two matching deaths report progress and the
            // third completes the quest.
            if (mCurrNumKills >= mTotalKillsRequired)
            {
                CompleteQuest();
            }
            else
            {
                OnQuestProgress();
            }
        }
    }

    public override string ProgressString
    {
        get
        {
            // The base progress string acts as a format: index 0 receives the current kills and
            // index 1 the required total.
            return string.Format(base.ProgressString, mCurrNumKills, mTotalKillsRequired);
        }
    }

    protected override void OnCook()
    {
        base.OnCook();

        foreach (var actorCategory in HuntQuestType.questActorCategories)
        {
            AddActorCategoryToWhiteList(actorCategory);
        }
    }
}
