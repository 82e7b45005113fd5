/*
 * Defines a purchasable consumable. Its gold price is looked up per level of the active character,
 * CanUse gates heal and power items on how depleted the actor is, and OnUse applies every modifier
 * to the actor. The price depends on global game state, so it changes as the active character
 * levels up.
 */
using Core;
using Core.Data.Annotations;
using Core.Data.Entities;
using JsonFx.Json;
using MelviNex.DataEntities;
using MelviNex.DataEntities.Modifiers;
using MelviNex.GameState.Entities;
using System.Collections.Generic;

namespace MelviNex.DataEntities
{
    [DisplayName("Consumables")]
    public class ConsumableType : RootEntity, MelviNex.Services.Data.IPurchasable
    {
        [DisplayName("Name")]
        public EntityRef<StringType> name;

        [DisplayName("Description")]
        public EntityRef<StringType> description;

        [DisplayName("Icon")]
        public EntityRef<IconType> icon;

        [DisplayName("Tier")]
        public int tier;

        [DisplayName("Maximum")]
        public int maximum;

        [DisplayName("Shop Icon")]
        public EntityRef<IconType> shopIcon;

        [DisplayName("Modifiers")]
        public List<ModifierType> modifiers = new List<ModifierType>();

        /// <summary>
        /// The argument 15 is only an initial capacity, so the list starts empty. The gold property
        /// needs one entry per reachable character level.
        /// </summary>
        [DisplayName("Gold Per Level")]
        public List<CostPerLevel> costPerLevel = new List<CostPerLevel>(15);

        #region Public Properties

        /// <summary>
        /// Read fresh from the active character on every access and left out of JSON output. For a
        /// level 3 character it returns costPerLevel[2].gold.
        /// </summary>
        [JsonIgnore]
        public int gold
        {
            get
            {
                // Get The Current Profile
                PlayerProfile profile = Service.Data.GameState.Profile;

                // Get The Current Character
                CharacterData character = profile.activeCharacter;

                return costPerLevel[character.level - 1].gold;
            }
        }

        /// <summary>
        /// Maps a price of 0 to null so a free consumable reports no price. It reads gold twice.
        /// </summary>
        public int? goldValue
        {
            get
            {
                return (gold == 0) ? (int?)null : gold;
            }
        }

        public string stockId
        {
            get { return this.entityId; }
        }

        public string stockType
        {
            get { return "Consumable"; }
        }

        /// <summary>
        /// Returns the category of the first buff modifier, cast to BuffCategoryType, or null when
        /// there is none.
        /// </summary>
        public BuffCategoryType BuffCategory
        {
            get
            {
                foreach (var mod in modifiers)
                {
                    if (mod is BuffModifierType)
                    {
                        return (BuffCategoryType)(mod as BuffModifierType).buffCategory;
                    }
                }

                return null;
            }
        }

        #endregion

        #region IPurchasable

        /// <summary>
        /// Starts as usable, but any heal or power modifier makes it unusable unless that
        /// modifier's threshold is met, and any single met threshold returns true at once. For
        /// example, a healthRatio of 0.5 gives a threshold of 0.75: an actor at 0.7 health may use
        /// it, one at 0.8 may not.
        /// </summary>
        public bool CanUse(Actor a_actor)
        {
            bool canUse = true;
            foreach (var mod in modifiers)
            {
                if (mod is HealInstantModifierType)
                {
                    var healMod = mod as HealInstantModifierType;

                    canUse = false;
                    if (a_actor.Destroyable.Percentage < 1.0f - healMod.healthRatio * 0.5f)
                    {
                        return true;
                    }
                }
                if (mod is GivePowerInstantModifierType)
                {
                    var powerMod = mod as GivePowerInstantModifierType;

                    canUse = false;
                    if (a_actor.Abilities.Percentage < 1.0f - powerMod.powerRatio * 0.5f)
                    {
                        return true;
                    }
                }
            }
            return canUse;
        }

        /// <summary>
        /// Applies every modifier to the actor's Targetable with null for the other two arguments.
        /// It does not call CanUse itself.
        /// </summary>
        public void OnUse(Actor a_actor)
        {
            modifiers.ForEach(m => m.Apply(a_actor.Targetable, null, null));
        }

        #endregion

        #region Embedded class

        public class CostPerLevel : IEntityContainer
        {
            [DisplayName("Gold")]
            public int gold;
        }
        #endregion
    }
}
