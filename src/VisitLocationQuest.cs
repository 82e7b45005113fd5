/*
 * Completes a quest when the player has interacted with a set of named locations in the scene,
 * either in any order or in the order listed in the quest data. Before population it keeps the
 * scene goal objects whose names match a data goal. It makes each one targetable, interactable and
 * marked on the minimap, optionally adds a particle effect, and subscribes to its interaction.
 * Each valid interaction removes that goal, counts it and clears its markers. The quest completes
 * once the count reaches the total.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MelviNex.DataEntities;
using MelviNex.DataEntities.Quests;

public class VisitLocationQuest : Quest
{
	List<VisitLocationQuestGoal> goals;
	int totalGoals;
	int numGoalsVisited;
	VisitLocationQuestType.Goal currGoal;
	Queue<VisitLocationQuestType.Goal> questGoalData;

    public VisitLocationQuestType VisitLocationQuestType { get { return (questType as VisitLocationQuestType); } }

    protected override void OnPrePopulateMap()
    {
        // Find goals in the level. We need to match their names against the goal data.
        VisitLocationQuestGoal[] goalsArray = FindObjectsOfType(typeof(VisitLocationQuestGoal)) as VisitLocationQuestGoal[];
        goals = goalsArray.Where(sceneGoal =>
        {
			return VisitLocationQuestType.goals.Any(goal => { 
				// Names match regardless of case, here and in every later comparison.
				return String.Equals(goal.goalName, sceneGoal.goalName, StringComparison.OrdinalIgnoreCase); 
			}); 
		}).ToList();
		
		// Unordered, the total comes from the matched scene objects and two scene objects sharing
		// one matching name both count. Ordered, it is the data goals that have a scene object.
		totalGoals = VisitLocationQuestType.ordered
			? VisitLocationQuestType.goals.Count(dg => goals.Any(g => String.Equals(dg.goalName, g.goalName, StringComparison.OrdinalIgnoreCase)))
			: goals.Count;
        
        Debug.LogWarning(String.Format("This number goals {0}: ", totalGoals));

		foreach (var g in goals)
		{       
            // add targetable component
            Targetable t = g.gameObject.AddComponent<Targetable>();
            // Every goal gets the same fixed 2-unit radius.
            t.radius = 2.0f;
            
			Interactable interactable = g.gameObject.AddComponent<Interactable>();
			if (interactable != null)
			{
				interactable.OnInteractableEvent += interactable_OnInteractableEvent;
			}
			else
			{
				Core.Env.Logger.LogWarning(String.Format("Warning: Could not find Interactable component on {0}", g.name));
			}
			
			if (VisitLocationQuestType.particlePrefab != null)
			{
				Transform particleTransform = AssetManager.GetAsset<Transform>(VisitLocationQuestType.particlePrefab);
				if (null != particleTransform)
				{
					// The effect is a clone placed at the goal's origin and stored on the goal so
					// that DoQuestProgress can destroy it.
					GameObject particleClone = Instantiate(particleTransform.gameObject) as GameObject;
					particleClone.gameObject.name = "QuestParticle";
					particleClone.transform.parent = g.transform;
					particleClone.transform.localPosition = Vector3.zero;
					
					g.QuestParticle = particleClone;
				}
			}
            
            g.gameObject.AddComponent<MiniMapEntity>();
            
		}
		
		// In ordered mode the data goals that have a scene object are queued in list order, and
		// the first becomes the current target. An empty queue leaves no current target.
		if (VisitLocationQuestType.ordered)
		{
			questGoalData = new Queue<VisitLocationQuestType.Goal>();
			
			for (int i = 0; i < VisitLocationQuestType.goals.Count; i++)
			{
				if (goals.Any(g => String.Equals(VisitLocationQuestType.goals[i].goalName, g.goalName, StringComparison.OrdinalIgnoreCase)))
				{
					questGoalData.Enqueue(VisitLocationQuestType.goals[i]);
				}
			}
			
			currGoal = questGoalData.Count > 0 ? questGoalData.Dequeue() : null;
		}
		
		Core.Env.Logger.LogInfo(String.Format("Info: I have found {0} interactables for Visit Quest", totalGoals));
		
		// The base step runs only after the goals are set up.
		base.OnPrePopulateMap();
	}
	
	
	private void interactable_OnInteractableEvent(Interactable interactable)
	{
        Debug.LogWarning("triggered goal");
        
   		if (goals.Count > 0)
		{
			CheckQuestProgress(interactable);
		}
        else
        {
            Debug.LogWarning("No interactable detected");
        }
		
		// This check runs after every interaction, including ones that did not count.
		if (numGoalsVisited >= totalGoals)
		{
			CompleteQuest();
		}
	}

	private void CheckQuestProgress(Interactable interactable)
	{
		VisitLocationQuestGoal goal = interactable.GetComponent<VisitLocationQuestGoal>();
		if (VisitLocationQuestType.ordered)
		{
			// In ordered mode only the current goal counts. Touching a later goal does nothing and
			// leaves it subscribed, so it can still count when its turn comes. With data goals A,
			// B and C and only A and C in the scene, visiting C first does nothing, and then A
			// followed by C completes the quest.
			if (currGoal != null && 
				String.Equals(currGoal.goalName, goal.goalName, StringComparison.OrdinalIgnoreCase))
			{
				DoQuestProgress(interactable);
				// After the final goal the queue is empty, and currGoal stays on the goal just
				// visited.
				if (questGoalData.Count > 0)
				{
					currGoal = questGoalData.Dequeue();
				}
			}
		}
		else
		{
			// A goal that was already counted has been removed from the list, so it cannot count
			// twice.
			if (goals.Contains(interactable.GetComponent<VisitLocationQuestGoal>()))
			{
				DoQuestProgress(interactable);
			}
		}
	}
	
	private void DoQuestProgress(Interactable interactable)
	{
		VisitLocationQuestGoal goal = interactable.gameObject.GetComponent<VisitLocationQuestGoal>();
		
		// Unsubscribing and removing the goal means later interactions with this object are
		// ignored.
		interactable.OnInteractableEvent -= interactable_OnInteractableEvent;
		goals.Remove(goal);
		
		numGoalsVisited++;
		
		OnQuestProgress();
		
		if (goal.QuestParticle != null)
		{
			Destroy(goal.QuestParticle);
		}
        
        // The minimap icon is removed so that visited locations no longer show on the map.
        MiniMapEntity mapEntity = goal.GetComponent<MiniMapEntity>();
        if(mapEntity != null)
        {
            Destroy(mapEntity);
        }
	}
    
    public override string ProgressString
    {
        get
        {
            return string.Format(base.ProgressString, numGoalsVisited, totalGoals);
        }
    }

}
