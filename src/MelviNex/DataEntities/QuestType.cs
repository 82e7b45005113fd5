/*
 * An abstract data definition for a quest. It holds localized text, an inclusive level range,
 * rewards, the map and spawn point, intro and outro NPC and conversation data, and the actor
 * category lists for random encounters. Each concrete subclass names a Quest component type
 * through InstanceType. InstantiateQuest adds that component to a new GameObject that persists
 * across scene loads and links it back to this definition. The validate method reports only zero
 * level bounds.
 */
using UnityEngine;
using System.Collections.Generic;
using Core.Data.Annotations;
using Core;
using Core.Data.Entities;
using System;

using EntityList = System.Collections.Generic.List<Core.Data.Entities.IEntity>;

namespace MelviNex.DataEntities
{
	[System.Serializable]
	[Core.Data.Annotations.DisplayName("Quests")]
	[JsonFx.Json.JsonPolymorphic]
	public abstract class QuestType : RootEntity {
		
		[DisplayName("Name")]
		public EntityRef<StringType> name;

		[DisplayName("Description")]
		public EntityRef<StringType> description;
		
		[DisplayName("Progress")]
		public EntityRef<StringType> progress;
		
		[DisplayName("Summons Title")]
		public EntityRef<StringType> summonsTitle;
		
		[DisplayName("Summons Description")]
		public EntityRef<StringType> summonsDescription;
	
		[DisplayName("Min Level")]
		public int minLevel;
	
		[DisplayName("Max Level")]
		public int maxLevel;
		
		[DisplayName("Gold Reward")]
		public int goldReward;
		
		[DisplayName("Item Reward")]
		public List<EntityRef<ItemTemplateType>> itemRewardVariations = new List<EntityRef<ItemTemplateType>>();

		[DisplayName("Map")]
		public EntityRef<MapType> map;
		
		[DisplayName("Player Spawn Point")]
		public string playerSpawnPoint;
		
		//the conversation to be played when the player picks up the quest
		[DisplayName("Intro Conversation")]
		public EntityRef<ConversationType> introConversation;
		
		//the conversation to be played upon completion of the quest
		[DisplayName("Outro Conversation")]
		public EntityRef<ConversationType> outroConversation;
		
		[DisplayName("Intro NPC Actor")]
		public EntityRef<ActorType> introActor;
		
		[DisplayName("Outro NPC Actor")]
		public EntityRef<ActorType> outroActor;
		
		[DisplayName("Outro Spawn Point")]
		public string outroActorName;
		
		[DisplayName("Intro Spawn Point")]
		public string introActorName;
		
		[DisplayName("Intro Portrait")]
		public EntityRef<IconType> introNPCPortrait;
		
		[DisplayName("Intro Objective")]
		public EntityRef<StringType> introObjective;		
		
		[DisplayName("Outro Portrait")]
		public EntityRef<IconType> outroNPCPortrait;

		[DisplayName("Twitter Text")]
		public EntityRef<StringType> twitterText;

		[DisplayName("Loading Image")]
		public EntityRef<ImageType> curtainImage;
		
		[DisplayName("Loading Title")]
		public EntityRef<ImageType> loadingTitle;		
		
		[DisplayName("Allowed Actor Categories")]
		public List<EntityRef<ActorCategoryType>> randomEncounterWhiteList = new List<EntityRef<ActorCategoryType>>();
		
		[DisplayName("Disallowed Actor Categories")]
		public List<EntityRef<ActorCategoryType>> randomEncounterBlackList = new List<EntityRef<ActorCategoryType>>();
		
		[DisplayName("Initial Playthrough Actor Categories")]
		public List<EntityRef<ActorCategoryType>> initialPlaythroughCategories = new List<EntityRef<ActorCategoryType>>();

		[DisplayName("Outro NPC Dialog")]
		[Ordered]
		public List<EntityRef<StringType>> outroDialog = new List<EntityRef<StringType>>();
		
		[DisplayName("Intro NPC Dialog")]
		[Ordered]
		public List<EntityRef<StringType>> dialog = new List<EntityRef<StringType>>();
		
		[DisplayName("Enemy Distance")]
		public float enemyDistanceCheck = 100;
		
		
		/// <summary>
		/// This must be a type derived from Quest. Otherwise the "as Quest" cast below yields null,
		/// and setting questType throws.
		/// </summary>
		public abstract System.Type InstanceType { get; }
		
		protected QuestType() {}
		
		
		
		public override IDictionary<string, string> validate() {
			// Errors are keyed by field name. An empty dictionary means the quest passed
			// validation.
			Dictionary<string,string> errors = new Dictionary<string, string>();
			// Only a value of exactly zero is reported; the two bounds are not compared with each
			// other.
			if(minLevel == 0)
				errors["minLevel"] = "MinLevel must be greater than 0";
			if(maxLevel == 0)
				errors["maxLevel"] = "MaxLevel must be greater than 0";
			return errors;
		}
		
		public override string ToString()
		{
			return entityId;
		}
		
		public bool isInLevelRange(int a_level)
		{
			// Both bounds are inclusive. With minLevel 3 and maxLevel 5, levels 3, 4 and 5 return
			// true and level 6 returns false.
			return a_level >= minLevel && a_level <= maxLevel;
		}
		
		public Quest InstantiateQuest() {
			// Every call creates a separate GameObject named QuestObject.
			GameObject q = new GameObject("QuestObject");
			Quest quest = q.AddComponent(InstanceType) as Quest;
			// Unity runs Awake inside AddComponent, so the quest component cannot read questType
			// during Awake; it is set only here.
			quest.questType = this;
			// The object survives scene loads, so whoever calls this must destroy it when the
			// quest ends.
			GameObject.DontDestroyOnLoad(quest.gameObject);
			return quest;
		}
	}

}
