/*
 * Runs a defend-the-objects quest. Before the map is populated, it spawns the quest type's
 * encounters, adds their actor counts to the required kills, and hooks their actor events. It then
 * turns the scene's matching protection targets into damageable objects with configured health.
 * The shared goals list links the handlers: each spawned AI actor is sent at a random remaining
 * target, and a destroyed target fails the quest and leaves the list. Every encounter actor death
 * counts toward completion.
 */
using Core.Data.Entities;
using Core.Helpers;
using MelviNex.DataEntities.Quests;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class ProtectArtifactQuest : Quest
{
    List<Encounter> encounters = new List<Encounter>();
    /// <summary>
    /// Holds the scene targets still standing, filled once in OnPrePopulateMap.
    /// </summary>
    List<ProtectionQuestTarget> goals;

    int mTotalKillsRequired;
    int mCurrNumKills;

    public ProtectArtifactQuest()
    {
    }

    public ProtectArtifactQuestType ProtectArtifactQuestType
    {
        get { return questType as ProtectArtifactQuestType; }
    }

    protected override void OnPrePopulateMap()
    {
        foreach (EntityRef<MelviNex.DataEntities.EncounterType> encounterRef in ProtectArtifactQuestType.questEncounters)
        {
            // An encounter that cannot be spawned is logged and skipped, so its actors never join
            // the required total.
            Encounter encounterInstance = SpawnEncounter((MelviNex.DataEntities.EncounterType)encounterRef);
            if (encounterInstance == null)
            {
                Debug.LogWarning("Warning: Unable to find spawn points for encounter in HuntQuest instance.");
            }
            else
            {
                encounters.Add(encounterInstance);
                // The total counts every actor in the encounter type, not a filtered subset.
                mTotalKillsRequired += encounterRef.entity.TotalActors();
            }
        }

        foreach (Encounter encounterInstance in encounters)
        {
            if (encounterInstance != null)
            {
                encounterInstance.OnEncounterActorDieEvent += encounterInstance_OnEncounterActorDieEvent;
                encounterInstance.OnEncounterActorAddedEvent += encounterInstance_OnEncounterActorAddedEvent;
                Debug.Log(string.Format("Encounter instance named: {0}", encounterInstance.EncounterType.entityId));
            }
        }

        ProtectionQuestTarget[] goalTargets = FindObjectsOfType(typeof (ProtectionQuestTarget)) as ProtectionQuestTarget[];
        // Keeps only scene targets whose name matches a configured protect target, ignoring case.
        goals = goalTargets.Where(t => ProtectArtifactQuestType.protectTargets.Any(g => string.Equals(g.targetName, t.protectTargetName, StringComparison.OrdinalIgnoreCase))).ToList();
    
        foreach (var target in goals)
        {
            Targetable t = target.gameObject.AddComponent<Targetable>();
            Destroyable d = target.gameObject.AddComponent<Destroyable>();

            // If several configured entries share a name, the first one's health is used for both
            // current and maximum health.
            var pt = ProtectArtifactQuestType.protectTargets.Where(g => string.Equals(g.targetName, target.protectTargetName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
            d.maxHealth = pt.health;
            d.health    = pt.health;

            t.team = MelviNex.DataEntities.TeamType.Player;     
            d.OnTakeDamage += OnProtectionTargetDamaged;
            d.OnDie += OnProtectionTargetDie;
            target.gameObject.AddComponent<MiniMapEntity>();
        }

        base.OnPrePopulateMap();
    }

    void OnProtectionTargetDamaged(Destroyable target, Targetable source, float amount, bool isCriticalHit, bool isTicking)
    {
        Vector3 position = target.transform.position;
        // Raises the damage number to three quarters of the target's height. For a height of 2, it
        // appears 1.5 units above the pivot.
        position.y += (target.GetComponent<Targetable>().height * 0.75f);
        FloatingText.Category category = isCriticalHit ? FloatingText.Category.IncomingCritical : FloatingText.Category.Incoming;
        FloatingText floatingText = FloatingTextManager.Instance.Create(category, position);
        // The damage is rounded up, so 12.2 shows as "13".
        floatingText.Text = Mathf.CeilToInt(amount).ToString();
    }

    void OnProtectionTargetDie(Destroyable source)
    {
        // Any single target's death fails the quest.
        OnQuestFailed();

        ProtectionQuestTarget target = source.GetComponent<ProtectionQuestTarget>();
        if (goals.Contains(target))
        {
            // Removing the destroyed target keeps later spawned actors from being assigned to it.
            goals.Remove(target);
        }
    }

    void encounterInstance_OnEncounterActorAddedEvent(Actor actor)
    {
        AI ai = actor.GetComponent<AI>();
        // When no targets remain, or the actor has no AI component, the actor's primary target is
        // left unchanged.
        if (ai != null && goals.Count > 0)
        {
            // Assign random protection target as primary target
            ProtectionQuestTarget target = Core.Helpers.Math.Random(goals);
            ai.PrimaryTarget = target.GetComponent<Targetable>();
        }
    }

    void encounterInstance_OnEncounterActorDieEvent(Actor actor)
    {
        // Every death counts here, without any category check.
        mCurrNumKills += 1;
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
            // Fills index 0 of the base format with the kills so far and index 1 with the required
            // total.
            return string.Format(base.ProgressString, mCurrNumKills, mTotalKillsRequired);
        }
    }
}
