/*
 * A find-treasure quest lists named treasures and a particle prefab reference. InstanceType makes
 * InstantiateQuest attach a FindTreasureQuest component.
 */
using UnityEngine;
using System.Collections.Generic;
using Core.Data.Annotations;
using Core.Data.Entities;

namespace MelviNex.DataEntities.Quests {

	[DisplayName("Find Treasure Quest")]
	public class FindTreasureQuestType : QuestType {
		
		[DisplayName("Treasures")]
		public List<Treasure> treasures;
		
		[DisplayName("Particle")]
		[PrefabReference]
		public string particlePrefab;
		
		#region Nested classes
		
		/// <summary>
		/// Each treasure entry holds only a name string.
		/// </summary>
		public class Treasure : IEntityContainer
		{
			public string treasureName;
		}
		
		#endregion
		
		public FindTreasureQuestType() {}
		
		public override System.Type InstanceType
		{
			get { return typeof(FindTreasureQuest); }
		}
	}
}
