/*
 * Data entity for an arena quest: a list of encounter references plus a list of rewards, each
 * carrying a frequency. Both lists start empty rather than null.
 */
using System;
using System.Collections.Generic;
using Core.Data.Entities;

namespace MelviNex.DataEntities.Quests
{
	[global::Core.Data.Annotations.DisplayName("Arena Quest Type")]
	public class ArenaQuestType : QuestType
	{
		public class Reward : IEntityContainer
		{
			[global::Core.Data.Annotations.DisplayName("Reward")]
			public EntityRef<ArenaRewardType> reward;

			[global::Core.Data.Annotations.DisplayName("Frequency")]
			public float frequency;
		}

		[global::Core.Data.Annotations.DisplayName("Arena Encounters")]
		public List<EntityRef<EncounterType>> questEncounters = new List<EntityRef<EncounterType>>();

		[global::Core.Data.Annotations.DisplayName("Rewards")]
		public List<Reward> rewards = new List<Reward>();

		/// <summary>
		/// Quest instances built from this type are created as ArenaQuest.
		/// </summary>
		public override Type InstanceType { get { return typeof(ArenaQuest); } }
	}
}
