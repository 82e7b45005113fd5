/*
 * A hunt quest adds a list of actor categories. InstanceType makes InstantiateQuest attach a
 * HuntQuest component.
 */
using UnityEngine;
using System.Collections.Generic;
using Core.Data.Annotations;
using Core.Data.Entities;

namespace MelviNex.DataEntities.Quests {

	[DisplayName("Hunt")]
	public class HuntQuestType : QuestType {
		
		[DisplayName("Quest Actor Categories")]
		public List<EntityRef<ActorCategoryType>> questActorCategories;
		
		public HuntQuestType() {}

		public override System.Type InstanceType
		{
			get { return typeof(HuntQuest); }
		}
	}
}
