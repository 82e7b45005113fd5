/*
 * Spawns a named NPC before the map is populated and marks it on the minimap. Each interaction
 * with the NPC shows the next line of the quest's dialog list and completes the quest on the first
 * interaction. After the last line it turns off further interaction.
 */
using MelviNex.DataEntities.Quests;
using System;
using System.Linq;
using UnityEngine;

public class FindNPCQuest : Quest
{
	public FindNPCQuestType FindNPCQuestType { get { return questType as FindNPCQuestType; } }
	int mNPCTargetDialogPos = 0;

	private Actor m_npc;

	protected override void OnPrePopulateMap()
	{
		m_npc = SpawnNPC((MelviNex.DataEntities.ActorType)FindNPCQuestType.actor, FindNPCQuestType.actorName);

		if (m_npc != null)
		{
			Interactable interact = m_npc.GetComponent<Interactable>();
			var proxSensor = m_npc.GetComponent<ProximitySensor>();
			// The sensor watches for the player coming within the quest's distance of the NPC.
			proxSensor.targetDistance = FindNPCQuestType.distance;
			proxSensor.target = Player.Instance.gameObject;

			interact.OnInteractableEvent += interactable_OnInteractableEvent;

			m_npc.gameObject.AddComponent<MiniMapEntity>();
		}
		else
		{
			Debug.LogWarning("Unable to spawn target NPC: " + FindNPCQuestType.actorName);
		}


		base.OnPrePopulateMap();
	}

	private void sensor_OnTargetInProximityEvent( ProximitySensor proxSensor)
	{
		proxSensor.OnTargetInProximityEvent -= sensor_OnTargetInProximityEvent;

		DoQuestComplete();
	}

	private void interactable_OnInteractableEvent(Interactable interactable)
	{
		if (FindNPCQuestType.findNPCDialog.Count > 0 && mNPCTargetDialogPos < FindNPCQuestType.findNPCDialog.Count)
		{
			// The index moves forward once per interaction, so the lines appear in order and stop
			// once all have been shown.
			string dialogstring = Core.Service.GetLocalisedString(FindNPCQuestType.findNPCDialog[mNPCTargetDialogPos++]); 
			
			DialogManager.Instance.SpawnDialogue(dialogstring, NPCDialogTime, DialogueData.DisplayPriority.High, FindNPCQuestType.findNPCPortrait);
		}

		if (m_npc != null && m_npc.GetComponent<NPCInteractable>() != null)
		{
			// With an empty dialog list, index 0 already equals the count, so the first
			// interaction turns interaction off.
			if (mNPCTargetDialogPos == FindNPCQuestType.findNPCDialog.Count)
			{

				m_npc.GetComponent<NPCInteractable>().DisableInteraction = true;
			}
		}

		if (!mQuestComplete)
		{
			DoQuestComplete();
		}
	}

	void AdvanceFindNPCActorDialog()
	{
		
	}

	void DoQuestComplete()
	{
		// The flag makes sure CompleteQuest runs only once, however many interactions follow.
		if (!mQuestComplete)
		{
			CompleteQuest();
			mQuestComplete = true;
		}
	}
}
