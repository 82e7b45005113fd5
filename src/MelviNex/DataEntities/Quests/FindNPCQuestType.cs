/*
 * A find-NPC quest adds the NPC to find, its spawn point name, a completion distance, a portrait
 * and dialog lines. InstanceType makes InstantiateQuest attach a FindNPCQuest component.
 */
using UnityEngine;
using System.Collections.Generic;
using Core.Data.Annotations;
using Core.Data.Entities;

namespace MelviNex.DataEntities.Quests {

	[DisplayName("Find NPC")]
	public class FindNPCQuestType : QuestType {
		
		[DisplayName("Find NPC Actor")]
		public EntityRef<ActorType> actor;
		
		[DisplayName("Find NPC Spawn Point")]
		public string actorName;
		
		[DisplayName("Completion Distance")]
		public float distance;
		
		[DisplayName("Find NPC Portrait")]
		public EntityRef<IconType> findNPCPortrait;
		
		[DisplayName("Find NPC Dialog")]
		[Ordered]
		public List<EntityRef<StringType>> findNPCDialog = new List<EntityRef<StringType>>();
		
		public FindNPCQuestType() {}

		public override System.Type InstanceType
		{
			get { return typeof(FindNPCQuest); }
		}
	}
}
