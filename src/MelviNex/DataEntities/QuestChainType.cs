/*
 * A quest chain groups an ordered list of quest references with a name, a description text and an
 * optional class restriction.
 */
using System.Collections.Generic;
using Core.Data.Annotations;
using System.Linq;
using Core.Data.Entities;

namespace MelviNex.DataEntities {

	[System.Serializable]
	[DisplayName("Quest Chains")]
	public class QuestChainType : RootEntity {
		
		[DisplayName("Name")]
		public EntityRef<StringType> name;
		
		[DisplayName("FacebookDescription")]
		public EntityRef<StringType> facebookDescription;
		
		[DisplayName("Class Restriction")]
		public EntityRef<ClassType> classRestriction;
		
		[DisplayName("Quests")]		
		[Ordered]
		public List<EntityRef<QuestType>>  quests = new List<EntityRef<QuestType>>();

		
		public bool isInLevelRange(int level)
		{
			// Only the first quest's level range decides. First() throws when the list is empty,
			// so a chain needs at least one quest.
			QuestType quest = quests.First().entity;
			return quest.isInLevelRange(level);
		}	
		
		
		public override string ToString()
		{
			return entityId;
		}
	}
}
