/*
 * Creates, selects and removes player characters on the profile held by
 * Core.Service.Data.GameState. Build assembles a new character from a class type without touching
 * the profile's list. CreateAndAddToProfile wraps Build, appends the result and then applies
 * profile rewards, and the parameterless forms pick a random class at normal difficulty. SetActive
 * and RemoveCharacter keep activeCharacterIndex in step with the characters list. The profile must
 * already be loaded; only CreateAndAddToProfile checks for that.
 */
using System;
using System.Collections.Generic;
using Core;
using Core.Data.Entities;
using MelviNex.DataEntities;
using MelviNex.GameState;
using MelviNex.GameState.Entities;
using MelviNex.Services.Remoting.Results.Profile;

namespace MelviNex.Services.Data 
{
	public class CharacterManager {
		public CharacterManager() {
		}

        private static string[] randomNames = new string[] { "George", "Bob", "Mary-Anne", "Flipper", "Galactus", "Joe", "Burninator" };

		private static string GetRandomName() {
			return Core.Helpers.Math.Random(randomNames);
		}
		
		/// <summary>
		/// Stores the character's position in the list. A character that is not in the list gets
		/// IndexOf's -1.
		/// </summary>
		public void SetActive(CharacterData character) {
			Core.Service.Data.GameState.Profile.activeCharacterIndex=Core.Service.Data.GameState.Profile.characters.IndexOf(character);
		}

        public CharacterData CreateAndAddToProfile()
        {
            return CreateAndAddToProfile(Env.DataSet.GetRandom<ClassType>(), Difficulty.NORMAL);
        }

		public CharacterData Build() {
            return Build(Env.DataSet.GetRandom<ClassType>(), Difficulty.NORMAL);
		}

        public CharacterData Build(ClassType classType, Difficulty _difficulty) {
			CharacterData newCharacter=new CharacterData() {
				name=GetRandomName(),
				characterClass=classType,
                level = 1,
                difficulty = _difficulty,
			};
            newCharacter.blacksmith.SetInitValues();
            newCharacter.stash.SetInitValues();

            // A second blacksmith slot opens once the profile has unlocked two or more classes.
            if (Core.Service.Data.GameState.Profile.unlockedClasses.Count >= 2)
                newCharacter.blacksmith.UnlockNextSlot();
			
			// Construction of inventory
			newCharacter.abilities.AddRange(classType.baseAbilities);
			// Entries without a base item are skipped. Every other entry builds a fresh item and
			// places it on the paper doll in the slots that entry lists.
			foreach(var allowedItem in classType.items) {
				if(allowedItem.baseItem!=null)
					newCharacter.paperDoll.AddItem(allowedItem.baseItem.entity.BuildItem(),allowedItem.slots);
            }

            newCharacter.summonsSlot = new SummonsSlotData();
            newCharacter.activeChains = new List<QuestChainData>();
            // True only when the class lists at least one linear quest; a null list counts as
            // none.
            newCharacter.linearQuests = classType.linearQuests != null && classType.linearQuests.Count > 0;

            // The first summons comes from the class's starting quest chain when one is set;
            // otherwise the summons manager chooses one.
            if (classType.startingQuestChain != null)
            {
                Core.Service.Data.SummonsManager.SetNewImmediateSummons(newCharacter, classType.startingQuestChain);
            }
            else
            {
                Core.Service.Data.SummonsManager.SelectNewImmediateSummons(newCharacter);
            }

            newCharacter.PopulateStore();

			return newCharacter;
		}

        public CharacterData CreateAndAddToProfile(ClassType classType, Difficulty difficulty)
        {
            // With no profile loaded this logs a warning and returns null without building
            // anything, so callers must handle a null result.
            if (Core.Service.Data.GameState.Profile == null)
            {
                Env.Logger.LogWarning("Profile is not yet loaded");
                return null;
            }

            CharacterData newCharacter = Build(classType, difficulty);

            if (newCharacter == null)
            {
                return null;
            }

            Core.Service.Data.GameState.Profile.characters.Add(newCharacter);

            Env.Logger.Log("Created new character: " + newCharacter.name + " (" +
                        newCharacter.characterClass.entity.entityId +
                        ")");
            Env.Logger.LogInfo("Player has " + Core.Service.Data.GameState.Profile.characters.Count + " character(s)");
            Core.Service.Data.GameState.Profile.ApplyRewards();
            return newCharacter;
        }

        public void RemoveCharacter(CharacterData character)
        {
            // The index is read before removal. If the removed character sat at or before the
            // active one, the active index drops by one. With active index 2, removing index 0
            // gives 1, so the same character stays active. Removing the active character at index
            // 0 leaves -1.
            int removedIndex = Core.Service.Data.GameState.Profile.characters.IndexOf(character);
            Core.Service.Data.GameState.Profile.characters.Remove(character);            
            if (removedIndex >= 0 && removedIndex <= Core.Service.Data.GameState.Profile.activeCharacterIndex)
                Core.Service.Data.GameState.Profile.activeCharacterIndex--;
        }

        /// <summary>
        /// Compares class entityIds rather than references, so any character whose class has the
        /// same id counts as a match.
        /// </summary>
        public bool HasCharacterOfClass(ClassType classType)
        {
            for (int i = 0; i < Core.Service.Data.GameState.Profile.characters.Count; i++)
            {
                if (Core.Service.Data.GameState.Profile.characters[i].characterClass.entity.entityId == classType.entityId)
                {
                    return true;
                }
            }

            return false;
        }
	}
}
