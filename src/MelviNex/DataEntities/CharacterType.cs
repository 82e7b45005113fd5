/*
 * Defines a preset character for a scenario. Play builds a fresh character of the class at normal
 * difficulty, levels it up to the set level, and gives it the listed abilities and items. It then
 * stores it as the profile's scenario character and starts the quest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.Data.Annotations;
using Core.Data.Entities;
using MelviNex.GameState.Entities;

namespace MelviNex.DataEntities {
	[Serializable]
	[DisplayName("Characters")]
	public class CharacterType : RootEntity {
		[DisplayName("Class")]
		public EntityRef<ClassType> classType;
		[DisplayName("Level")]
		public int level;
		[DisplayName("Abilities")]
		public List<EntityRef<AbilityType>> abilities;
		[DisplayName("Items")]
		public List<EntityRef<ItemTemplateType>> items = new List<EntityRef<ItemTemplateType>>();
		
		public void Play(QuestType a_quest) {
			var character = Service.Data.CharacterManager.Build(classType, Difficulty.NORMAL);
			
			while (character.level < level) {
				character.IncrementLevel();
			}
			
			// Ability points gained while levelling are zeroed, and the preset abilities are added
			// instead.
			character.abilityPoints = 0;
			character.abilities.AddRange(abilities);
			character.paperDoll.items.Clear();
			
			foreach (var item in items) {
				// Items whose category the class does not allow are skipped silently.
				var allowedItem = classType.entity.items.FirstOrDefault(i => i.itemCategory == item.entity.itemType.itemCategory);
				
				if (allowedItem != null) {
					character.paperDoll.AddItem(item.entity.BuildItem(), allowedItem.slots);
				}
			}
			
			Service.Data.GameState.Profile.scenarioCharacter = character;
			
			LoadManager.StartQuest(new QuestData(a_quest));
		}
	}
}
