/*
 * Defines the data entity for a playable class: references to localised strings, icons and
 * prefabs, quest progression, five fixed ability tiers of four slots each, allowed items, skins,
 * potion tuning and resurrect modifiers. The lookup helpers build arrays of the tier fields in
 * order 1 to 5 and the slot fields in order 1 to 4, and return the first entry whose ability type
 * matches, or null. The nested container classes hold the rows the editor shows, and the
 * DisplayName annotations give each field its label.
 */
using Core.Data.Annotations;
using Core.Data.Entities;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MelviNex.DataEntities
{
    [System.Serializable]
    [DisplayName("Classes")]
    public class ClassType : RootEntity
    {
        [DisplayName("Name")]
        public EntityRef<StringType> name;

        /// <summary>
        /// The model is kept as a string marked as a prefab reference, not as a loaded object.
        /// </summary>
        [PrefabReference]
        [DisplayName("Model")]
        public string model;

        [DisplayName("Icon")]
        public EntityRef<IconType> icon;

        [DisplayName("Kiting Offset")]
        public float kitingOffset;

        [DisplayName("Starting Quest Chain")]
        public EntityRef<QuestChainType> startingQuestChain;

        /// <summary>
        /// Unlike the initialised lists below, this list and the xp field have no initialiser, so
        /// they are null on a freshly constructed instance.
        /// </summary>
        [DisplayName("Progression")]
        public List<LinearQuest> linearQuests;

        [DisplayName("Class Description")]
        public EntityRef<StringType> classDescription;

        [DisplayName("Role Description")]
        public EntityRef<StringType> roleDescription;

        [DisplayName("Is Free")]
        public bool isFree;

        [DisplayName("IAP Product ID")]
        public string iapProductId;

        [DisplayName("XP")]
        public XP xp;

        [DisplayName("Mana Unit Name")]
        public EntityRef<StringType> manaUnitName;

        [PrefabReference]
        [DisplayName("Hero Symbol")]
        public string heroSymbol;

        /// <summary>
        /// These defaults apply only to newly constructed instances: 1 for move speed, 0.05 for
        /// crit chance and 2 for crit damage.
        /// </summary>
        [DisplayName("Base Move Speed")]
        public float baseMoveSpeed = 1f;

        [DisplayName("Base Crit Chance")]
        public float baseCritChance = 0.05f;

        [DisplayName("Base Crit Damage")]
        public float baseCritDamage = 2f;

        /// <summary>
        /// The five tiers are separate fields, and GetAbility and GetAbilityTier list them by hand
        /// in this order. A sixth tier would have to be added to both arrays, or its abilities
        /// would never be found.
        /// </summary>
        [DisplayName("Ability Tier 1")]
        public AbilityTier abilityTier1 = new AbilityTier();

        [DisplayName("Ability Tier 2")]
        public AbilityTier abilityTier2 = new AbilityTier();

        [DisplayName("Ability Tier 3")]
        public AbilityTier abilityTier3 = new AbilityTier();

        [DisplayName("Ability Tier 4")]
        public AbilityTier abilityTier4 = new AbilityTier();

        [DisplayName("Ability Tier 5")]
        public AbilityTier abilityTier5 = new AbilityTier();

        [DisplayName("UI Abilities")]
        [Ordered]
        public List<UIAbilityConfig> uiAbilities = new List<UIAbilityConfig>();

        [Ordered]
        [DisplayName("Tutorial Abilities")]
        public List<TutorialAbilityConfig> tutorialAbilities = new List<TutorialAbilityConfig>();

        [DisplayName("Base Abilities")]
        [Ordered]
        public List<EntityRef<AbilityType>> baseAbilities = new List<EntityRef<AbilityType>>();

        [DisplayName("Items")]
        public List<AllowedItem> items = new List<AllowedItem>();

        [DisplayName("Skins")]
        public List<SkinConfig> skins = new List<SkinConfig>();

        [DisplayName("Health Potions")]
        public HealthPotions healthPotions = new HealthPotions();

        [DisplayName("Resurrect Mods")]
        [Ordered]
        public List<EntityRef<ModifierType>> resurrectAbility = new List<EntityRef<ModifierType>>();

        /// <summary>
        /// Returns the bare entity id, with no name lookup.
        /// </summary>
        public override string ToString()
        {
            return entityId;
        }

        /// <summary>
        /// Returns the skin of the first entry flagged isDefault, so if several are flagged, the
        /// earliest in the list wins. Returns null when no entry is flagged or the list is empty.
        /// </summary>
        public EntityRef<SkinType> defaultSkin
        {
            get
            {
                foreach (SkinConfig skinConfig in skins)
                {
                    if (skinConfig.isDefault)
                        return skinConfig.skin;
                }

                return null;
            }
        }
        /// <summary>
        /// Exposes the entity id as the stock id, paired with the constant stock type "Class".
        /// ConsumableType and CurrencyPackType follow the same pattern with their own constants.
        /// </summary>
        public string stockId
        {
            get { return entityId; }
        }


        public string stockType
        {
            get { return "Class"; }
        }

        /// <summary>
        /// Tries tiers 1 to 5 in turn through the two-argument overload and stops at the first hit.
        /// For example, if a type sits in slot 3 of tier 2 and also in tier 4, the tier 2 slot is
        /// returned.
        /// </summary>
        public Ability GetAbility(AbilityType a_type)
        {
            AbilityTier[] tiers = new AbilityTier[] { abilityTier1, abilityTier2, abilityTier3, abilityTier4, abilityTier5};
            foreach (AbilityTier tier in tiers)
            {
                Ability ability = GetAbility(a_type, tier);
                if (ability != null)
                    return ability;
            }

            return null;
        }

        /// <summary>
        /// Checks slots 1 to 4 in order and returns the first whose abilityType matches. Each slot
        /// must be non-null, which AbilityTier's field initialisers ensure for new tiers.
        /// </summary>
        public Ability GetAbility(AbilityType a_type, AbilityTier a_tier)
        {
            Ability[] abilities = new Ability[] { a_tier.ability1, a_tier.ability2, a_tier.ability3, a_tier.ability4 };
            foreach (Ability ability in abilities)
            {
                if (ability.abilityType == a_type)
                    return ability;
            }

            return null;
        }

        /// <summary>
        /// Walks tiers and slots in the same order as GetAbility but returns the containing tier,
        /// so callers can read its requiredLevel. The lowest-numbered tier holding the type wins,
        /// and null means no tier holds it.
        /// </summary>
        public AbilityTier GetAbilityTier(AbilityType a_type)
        {
            AbilityTier[] tiers = new AbilityTier[] { abilityTier1, abilityTier2, abilityTier3, abilityTier4, abilityTier5 };
            foreach (AbilityTier tier in tiers)
            {
                Ability[] abilities = new Ability[] { tier.ability1, tier.ability2, tier.ability3, tier.ability4 };
                foreach (Ability ability in abilities)
                {
                    if (ability.abilityType == a_type)
                        return tier;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first tutorial config for the type, or null when none matches or the list is
        /// empty.
        /// </summary>
        public TutorialAbilityConfig GetTutorial(AbilityType a_type)
        {
            return tutorialAbilities.FirstOrDefault(a=>a.abilityType == a_type);
        }

        /// <summary>
        /// One progression step, pairing a quest chain reference with a specific quest reference.
        /// </summary>
        public class LinearQuest : IEntityContainer
        {
            [DisplayName("Quest Chain")]
            public EntityRef<QuestChainType> questChain;

            [DisplayName("Specific Quest")]
            public EntityRef<QuestType> specificQuest;
        }

        public class Ability : IEntityContainer
        {
            [DisplayName("Ability Type")]
            [DisplayWidth(300)]
            public EntityRef<AbilityType> abilityType;

            [DisplayName("Prerequisite Ability Type")]
            [DisplayWidth(300)]
            public EntityRef<AbilityType> prerequisiteAbilityType;

            [DisplayName("Name")]
            [DisplayWidth(300)]
            public EntityRef<StringType> name;

            [DisplayName("Description")]
            [DisplayWidth(300)]
            public EntityRef<StringType> description;

            [DisplayName("Icon")]
            [DisplayWidth(300)]
            public EntityRef<Icons.AbilityIconType> icon;


            /// <summary>
            /// Formats as "type: name". It writes "none" when abilityType is null and "unnamed"
            /// when name is null or has no value.
            /// </summary>
            public override string ToString()
            {
                return string.Format("{0}: {1}",
                                     (abilityType != null) ? abilityType.entity.ToString() : "none",
                                     (name != null && name.hasValue) ? name.entity.ToString() : "unnamed");
            }

        }

        /// <summary>
        /// A required level plus four ability slots. The slots are created up front so the lookups
        /// in ClassType can read abilityType without null checks.
        /// </summary>
        public class AbilityTier : IEntityContainer
        {
            [DisplayName("Required Level")]
            public int requiredLevel;
            [DisplayName("Ability 1")]
            [DisplayWidth(300)]
            public Ability ability1 = new Ability();

            [DisplayName("Ability 2")]
            [DisplayWidth(300)]
            public Ability ability2 = new Ability();

            [DisplayName("Ability 3")]
            [DisplayWidth(300)]
            public Ability ability3 = new Ability();

            [DisplayName("Ability 4")]
            [DisplayWidth(300)]
            public Ability ability4 = new Ability();

            public override string ToString()
            {
                return "AbilityTier";
            }
        }

        /// <summary>
        /// Links an ability type to the gesture that activates it and to a list of upgraded ability
        /// types.
        /// </summary>
        public class UIAbilityConfig : IEntityContainer
        {
            [DisplayName("Ability Type")]
            [DisplayWidth(300)]
            public EntityRef<AbilityType> abilityType;

            [DisplayName("Gesture To Activate")]
            [DisplayWidth(400)]
            public GestureType gestureType;

            [DisplayName("Upgraded Abilities")]
            [DisplayWidth(400)]
            public List<EntityRef<AbilityType>> upgradedAbilities = new List<EntityRef<AbilityType>>();

            public override string ToString()
            {
                return "UIAbility";
            }
        }

        public class TutorialAbilityConfig : IEntityContainer
        {
            [DisplayName("Ability Type")]
            [DisplayWidth(300)]
            public EntityRef<AbilityType> abilityType;

            [DisplayName("Tutorial Title")]
            [DisplayWidth(300)]
            public EntityRef<StringType> tutorialTitle;

            [DisplayName("Tutorial Text")]
            [DisplayWidth(300)]
            public EntityRef<StringType> tutorialText;

            [DisplayName("Tutorial Image")]
            [DisplayWidth(300)]
            [PrefabReference]
            public string tutorialImage;

            public override string ToString()
            {
                return "TutorialAbility";
            }
        }

        /// <summary>
        /// All references start as empty EntityRef instances rather than null.
        /// </summary>
        public class AllowedItem : IEntityContainer
        {
            [DisplayName("Item Category")]
            public EntityRef<ItemCategoryType> itemCategory = new EntityRef<ItemCategoryType>();

            [DisplayName("Base Item")]
            public EntityRef<ItemTemplateType> baseItem = new EntityRef<ItemTemplateType>();

            [DisplayName("Default Item")]
            public EntityRef<ItemTemplateType> defaultItem = new EntityRef<ItemTemplateType>();

            [DisplayName("Slots")]
            public List<EntityRef<ItemSlotType>> slots = new List<EntityRef<ItemSlotType>>();
        }

        /// <summary>
        /// The isDefault flag is what defaultSkin scans for.
        /// </summary>
        public class SkinConfig : IEntityContainer
        {
            [DisplayName("Skin")]
            public EntityRef<SkinType> skin;

            [DisplayName("Default")]
            public bool isDefault;
        }

        /// <summary>
        /// Holds a list of integer health and power pairs. Nothing in this class reads or
        /// interpolates them.
        /// </summary>
        public class XP : IEntityContainer
        {
            [DisplayName("Curve")]
            public List<CurveKey> curve;

            public class CurveKey : IEntityContainer
            {
                [DisplayName("Health")]
                public int health;

                [DisplayName("Power")]
                public int power;
            }
        }

        /// <summary>
        /// Defaults of 0.25, 1.25 and 2 apply only to new instances. Nothing in ClassType reads
        /// these values.
        /// </summary>
        public class HealthPotions : IEntityContainer
        {
            [DisplayName("Min Health Ratio")]
            public float minHealthRatio = 0.25f;

            [DisplayName("Max Health Ratio")]
            public float maxHealthRatio = 1.25f;

            [DisplayName("Curve Power")]
            public float curvePower = 2f;
        }
    }
}
