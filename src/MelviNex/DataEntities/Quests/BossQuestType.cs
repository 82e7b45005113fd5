/*
 * A boss quest adds a spawn room and boss encounter variations. InstanceType makes
 * InstantiateQuest attach a BossQuest component.
 */
using UnityEngine;
using System.Collections.Generic;
using Core.Data.Annotations;
using Core.Data.Entities;
using Core;

namespace MelviNex.DataEntities.Quests {

	[Core.Data.Annotations.DisplayName("Boss")]
	public class BossQuestType : QuestType {
		
		[DisplayName("Boss Spawn Room")]
		public string bossSpawnRoom;
		
		[DisplayName("Boss Encounter Variations")]
		public List<EntityRef<EncounterType>> bossEncounterVariations;
		
		public BossQuestType() {}

		public override System.Type InstanceType
		{
			get { return typeof(BossQuest); }
		}
	}
}
