/*
 * Builds random items. The BuildItem overloads that take a category pick an item type in a level
 * range, then ApplyAttributes chooses attributes for the rarity, and ApplyName folds a prefix and
 * a suffix into the localised name. The overloads that choose the category walk categories in the
 * order Shuffle returns, stop at the first one that yields an item, and return null if none does.
 * The template overload makes no random choice and leaves the work to the template.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.Data.Entities;
using Core.Helpers;
using Core.Services;
using MelviNex.DataEntities;
using MelviNex.DataEntities.Attributes;
using MelviNex.Filters;
using MelviNex.GameState.Entities;
using ItemType = MelviNex.DataEntities.ItemType;
using Math = Core.Helpers.Math;

namespace MelviNex.Services.Data
{
    public class ItemFactory
    {
        /// <summary>
        /// Writes its results through the two ref parameters: attributes are appended to
        /// itemAttributes, and newName starts as itemName and gains at most one prefix and one
        /// suffix. If nothing is found, or rarity.modifiers is 0, newName stays equal to itemName.
        /// </summary>
        private void ApplyAttributes(ItemCategoryType itemCategory, string itemName, RarityType rarity, int minLevel, int maxLevel, ref List<EntityRef<AttributeType>> itemAttributes, ref string newName)
        {
            newName = itemName;
            // Trash rarities get one trash attribute instead of the modifier count. A null pick
            // logs a warning and leaves the item with no attributes.
            if (rarity.isTrash)
            {
                Env.Logger.LogInfo("Generating a trash weapon");
                var trash = Math.Random(Env.DataSet.GetSet<AttributeType>().ForItemCategory(itemCategory).InLevelRange(minLevel, maxLevel).IsTrash());
                if (trash == null)
                {
                    Env.Logger.LogWarning("Could not find trash attribute for " + itemName + " - Level " + minLevel + " to " + maxLevel);
                    return;
                }

                var hasPrefix = false;
                var hasSuffix = false;

                newName = ApplyName(newName, trash, ref hasPrefix, ref hasSuffix);
                itemAttributes.Add(trash);
                Env.Logger.LogInfo("Build the trash item " + newName);

            }
            else
            {
                Env.Logger.LogInfo("Build a " + Service.GetLocalisedString(rarity.name) + " " + itemCategory + " with " + rarity.modifiers + " mod(s)");
                var attributeCount = rarity.modifiers;
                if (attributeCount == 0) return;

                // Candidates match the category and the attribute level range, and reserved and
                // trash attributes are excluded. They are split into prefixes and suffixes so
                // AttributeFilters.TakeAttributes can combine them up to attributeCount.
                var allAttributes = Env.DataSet.GetSet<AttributeType>().ForItemCategory(itemCategory).InLevelRange(minLevel, maxLevel).IsNotReserved().IsNotTrash().Shuffle();
                var prefixes = allAttributes.OfType<PrefixAttributeType>();
                var suffixes = allAttributes.OfType<SuffixAttributeType>();
                var selectedAttributes = AttributeFilters.TakeAttributes(prefixes, suffixes, attributeCount);

                var hasPrefix = false;
                var hasSuffix = false;

                // A shortfall is only logged, and the item is still built with the attributes that
                // were found.
                if (selectedAttributes.Count() != attributeCount)
                {
                    Env.Logger.LogWarning("Expected " + attributeCount + " attribute(s), but only have " + selectedAttributes.Count() + " - Level " + minLevel + " to " + maxLevel);
                }

                if (selectedAttributes.Count() > 0)
                {
                    Env.Logger.LogInfo("Applying " + selectedAttributes.Count() + " item attribute(s)");
                }
                else Env.Logger.LogInfo("No item attributes to apply");

                // Every selected attribute is added, but only the first prefix and the first
                // suffix that fit change the name, so further mods change the attributes without
                // renaming the item.
                foreach (var attribute in selectedAttributes)
                {
                    newName = ApplyName(newName, attribute, ref hasPrefix, ref hasSuffix);
                    itemAttributes.Add(attribute);
                }
                
            }
        }

        /// <summary>
        /// Adds a localised prefix or suffix only while that slot is free and the result is shorter
        /// than 38 characters. For example, "Sword" with the prefix "Blazing" becomes "Blazing
        /// Sword" (13 characters) and sets hasPrefix. A result of 38 or more characters is rejected
        /// and the flag stays false, so a later, shorter prefix can still take the slot.
        /// </summary>
        private string ApplyName(string name, AttributeType attribute, ref bool hasPrefix, ref bool hasSuffix)
        {
            if (!hasPrefix && attribute is PrefixAttributeType)
            {
                var newName = Service.GetLocalisedString((attribute as PrefixAttributeType).prefix) + " " + name;
                if (newName.Length < 38)
                {
                    hasPrefix = true;
                    return newName;
                }
                return name;
            }

            if (!hasSuffix && attribute is SuffixAttributeType)
            {
                var newName = name + " " + Service.GetLocalisedString((attribute as SuffixAttributeType).suffix);
                if (newName.Length < 38)
                {
                    hasSuffix = true;
                    return newName;
                }
                return name;
            }

            return name;
        }


        public ItemData BuildItem(RarityType rarity, CharacterData character, float classItemWeight, int levelMinus, int levelPlus)
        {
            // The level range is centred on the character: level 10 with levelMinus 2 and
            // levelPlus 3 gives 8 to 13.
            var minLevel = character.level - levelMinus;
            var maxLevel = character.level + levelPlus;

            IEnumerable<ItemCategoryType> itemCategories = null;
                // A roll at or below classItemWeight limits the search to categories the
                // character's class lists among its items. Otherwise only the categories it does
                // not list are tried.
                if (Math.RandomInRange(0, 1) <= classItemWeight)
                {
                    itemCategories = Env.DataSet.GetSet<ItemCategoryType>().Where(i => character.characterClass.entity.items.Any(c => c.itemCategory == i)).Shuffle();
                }
                else
                {
                    itemCategories = Env.DataSet.GetSet<ItemCategoryType>().Where(i => !character.characterClass.entity.items.Any(c => c.itemCategory == i)).Shuffle();
                }

            foreach(var itemCategory in itemCategories)
            {
                var item = BuildItem(itemCategory, rarity, minLevel, maxLevel);
                if (item != null) return item;
            }

            return null;
        }

        public ItemData BuildItem(ItemCategoryType itemCategory, RarityType rarity, int minLevel, int maxLevel)
        {
            return BuildItem(itemCategory, rarity, minLevel, maxLevel, minLevel, maxLevel);
        }

        /// <summary>
        /// Exclusive item types are never chosen, and the type's level must lie inclusively within
        /// minLevel..maxLevel. Attributes use the separate attribute range, which the four-argument
        /// overload sets equal to the item range.
        /// </summary>
        public ItemData BuildItem(ItemCategoryType itemCategory, RarityType rarity, int minLevel, int maxLevel, int minAttributeLevel, int maxAttributeLevel)
        {
            Env.Logger.Log("Building a new item of type " + itemCategory.displayName + " (" + rarity + ") between level " + minLevel + " and " + maxLevel);
            var itemTypes = Env.DataSet.GetSet<ItemType>().Where(i => !i.exclusive);
            var itemType = Math.Random(itemTypes.Where(item => item.itemCategory == itemCategory && item.level >= minLevel && item.level <= maxLevel));
            if (itemType == null)
            {
                Env.Logger.LogWarning("Could not find item type for " + itemCategory.displayName + " - Level " + minLevel + " to " + maxLevel);
                return null;
            }
            Env.Logger.LogInfo("Found item type " + Service.GetLocalisedString(itemType.name));

            var itemName = Service.GetLocalisedString(itemType.name);
            
            var itemAttributes = new List<EntityRef<AttributeType>>();
            
            // itemName is passed both as the input and as the ref output, so after this call it
            // holds the prefixed and suffixed name used to build the item.
            ApplyAttributes(itemCategory, itemName, rarity, minAttributeLevel, maxAttributeLevel, ref itemAttributes, ref itemName);

            var newItem = itemType.BuildItem(itemName, rarity, itemAttributes);
            Env.Logger.LogInfo("Built the item " + newItem.name);
            return newItem;
        }

        public ItemData BuildItem(RarityType rarity, int minLevel, int maxLevel)
        {
            var itemCategories = Env.DataSet.GetSet<ItemCategoryType>().Shuffle();
            foreach(var itemCategory in itemCategories)
            {
                var item = BuildItem(itemCategory, rarity, minLevel, maxLevel);
                if (item != null) return item;
            }
            return null;
        }

        public ItemData BuildItem(ItemTemplateType itemTemplate)
        {
            // A null template gives null rather than an item.
            if (itemTemplate == null) return null;
            return itemTemplate.BuildItem();
        }
    }
}
