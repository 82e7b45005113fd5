/*
 * Holds the working state for putting a quest together: the player and character, a gold budget,
 * and lists of encounters, actor categories, items and consumables.
 */
using System.Collections.Generic;
using Core.Data.Entities;
using MelviNex.DataEntities;
using MelviNex.GameState.Entities;

namespace MelviNex.Services.Data
{
    public class QuestStew
    {
        public PlayerProfile profile;
        public CharacterData character;

        public EntityRef<MapType> map;
        public EntityRef<ActorType> introActor;
        public int goldBudget;
        
        public List<EntityRef<EncounterType>> encounterDeck = new List<EntityRef<EncounterType>>();
        public List<EntityRef<ActorCategoryType>> actorCategories = new List<EntityRef<ActorCategoryType>>();
        public List<ItemData> items = new List<ItemData>();
        public List<ConsumableType> consumables = new List<ConsumableType>();

        /// <summary>
        /// Only profile, character and goldBudget are set here, with the budget taken from the
        /// curve key's gold. map, introActor and the lists start at default or empty.
        /// </summary>
        public QuestStew(PlayerProfile profileValue, CharacterData characterValue, GameProperties.Quest.LootBudget.CurveKey budget)
        {
            profile = profileValue;
            character = characterValue;
            goldBudget = budget.gold;
        }
    }
}
