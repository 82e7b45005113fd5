/*
 * Holds the game-wide tuning values as one root data entity. The values are grouped into nested
 * IEntityContainer sections: server, summons, items, XP, quests, player, AI, store, difficulty,
 * characters, marketing and currency. The static Instance looks up the current data set on each
 * access instead of caching the entry. Only characters, marketing, currency and the quest loot
 * budget have initialisers. The other sections stay null on an instance made in code until loaded
 * data fills them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.Data.Annotations;
using Core.Data.Entities;
using JsonFx.Json;
using UnityEngine;

namespace MelviNex.DataEntities
{
    [Serializable]
    [DisplayName("Game Properties")]
    public class GameProperties : RootEntity
    {
        /// <summary>
        /// JsonIgnore keeps this computed accessor out of the serialised entity, so it is never
        /// written back as data.
        /// </summary>
        [JsonIgnore]
        public static GameProperties Instance
        {
            get
            {
                // Read from the data set loaded now, so a data set loaded again is the one seen.
                // First() throws if the set has no GameProperties entry.
                return Env.DataSet.GetSet<GameProperties>().First();
            }
        }

        /// <summary>
        /// This section and the others without an initialiser are null on a new GameProperties, so
        /// code that reads them needs the loaded data to have supplied them.
        /// </summary>
        [DisplayName("Server")]
        public Server server;

	    /// <summary>
	    /// This is created up front, unlike most sections, so characters.slotLimit reads as 6 even
	    /// when the data omits the section.
	    /// </summary>
	    [DisplayName("Characters")]
	    public Characters characters = new Characters();

        [DisplayName("Summons")]
        public Summons summons;

        [DisplayName("Item")]
        public Item item;

        [DisplayName("XP")]
        public XP xp;

        [DisplayName("Quest")]
        public Quest quest;

        [DisplayName("Player")]
        public Player player;

        [DisplayName("AI")]
        public AI ai;

        [DisplayName("Store")]
        public Store store;

        [DisplayName("Difficulty")]
        public Difficulty difficulty;

        public class Server : IEntityContainer
        {
            [DisplayName("URL")]
            public string url;

	        [DisplayName("Profile Store Url")]
	        public string profileStoreUrl;

	        [DisplayName("iTunes Store Url")]
	        public string iTunesUrl;

	        [DisplayName("Friend Refresh Period")]
            public int friendRefreshPeriod;

			[DisplayName("Gold Auditing")]
			public bool goldAuditing;

			/// <summary>
			/// The data set version is stored as a plain integer alongside the server addresses,
			/// and nothing in this class compares it.
			/// </summary>
			[DisplayName("Data Set Version")]
			public int dataSetVersion;

			[DisplayName("Trend Optimisation")]
			public bool trendOptimisation;
        }

        public class Summons : IEntityContainer
        {
            [DisplayName("Free Unlock Threshold")]
            public int freeUnlockThreshold;

            [DisplayName("Max Active Quest Chains")]
            public int maxActiveChains;

            [DisplayName("Max Quest Chains")]
            public int maxChains;

            [DisplayName("Summons Time")]
            public List<SummonsCurveKey> summonsTime = new List<SummonsCurveKey>(15);

            public class SummonsCurveKey : IEntityContainer
            {
                /// <summary>
                /// This default applies to each curve key created without a value of its own.
                /// </summary>
                [DisplayName("Time Seconds")]
                public int time = 28800; // 8h
            }
        }

        public class Item : IEntityContainer
        {
            [DisplayName("Base Cost Multiplier")]
            public int baseCostMultiplier;

            [DisplayName("Sell Value Percentage")]
            public float sellValuePercentage;

			[DisplayName("Identify Seconds Per Gold $")]
			public float identifySecondsMultiplier = 0.01f;

			[DisplayName("Identify Hurry Gold multiplier")]
			public float identifyHurryMultiplier = 0.5f;

			[DisplayName("Free Identify Hurry Threshold")]
			public int freeIdentifyHurryThreshold = 60;
        }

        public class XP : IEntityContainer
        {
            /// <summary>
            /// This curve has no initialiser, so it is null until data provides it, and each key is
            /// a single integer.
            /// </summary>
            [DisplayName("Curve")]
            public List<CurveKey> curve;

            public class CurveKey : IEntityContainer
            {
                [DisplayName("Key")]
                public int key;
            }
        }

        public class Quest : IEntityContainer
        {
            [DisplayName("Encounter Level Range")]
            public LevelRange encounterLevelRange;

            [DisplayName("Replay Manifest")]
            public EntityRef<ManifestType> replayManifest;

            /// <summary>
            /// This is created up front, so lootBudget and its empty budgetByLevel list exist even
            /// when the quest data leaves them out.
            /// </summary>
            [DisplayName("Loot Budget")]
            public LootBudget lootBudget = new LootBudget();

			/// <summary>
			/// The default is negative, so it lowers rather than raises whatever level it is
			/// applied to unless the data sets a positive value.
			/// </summary>
			[DisplayName("Replay Encounter Level Adjustment")]
			public int replayEncounterLevelAdjustment = -2;

			[DisplayName("NPC Dialog Time")]
			public float npcDialogTime = 4f;

            /// <summary>
            /// This type is separate from Store.LevelRange even though the fields match, so values
            /// of the two types cannot be assigned to each other.
            /// </summary>
            public class LevelRange : IEntityContainer
            {
                [DisplayName("Current Level Plus")]
                public int plus;

                [DisplayName("Current Level Minus")]
                public int minus;
            }

            public class LootBudget : IEntityContainer
            {
	            [DisplayName("Budget By Level")]
	            public List<CurveKey> budgetByLevel = new List<CurveKey>(15);

                /// <summary>
                /// Each budget key pairs a normal value with a Replay counterpart. The defaults
                /// give both members of each pair the same value, so normal and replay loot only
                /// differ once the data sets them apart.
                /// </summary>
                public class CurveKey : IEntityContainer
                {
                    [DisplayName("Gold $")]
                    public int gold = 100;

                    [DisplayName("Trash $")]
                    public int trash = 200;

                    [DisplayName("Common $")]
                    public int common = 300;

                    [DisplayName("Rest $")]
                    public int rest = 1000;

                    [DisplayName("Rest $ Replay")]
                    public int restReplay = 1000;

                    [DisplayName("Item Weight")]
                    public float classItemWeight = 0.65f;

                    [DisplayName("Item Weight Replay")]
                    public float classItemWeightReplay = 0.65f;

                    [DisplayName("Max Attrib")]
                    public int maxAttrib = 4;

                    [DisplayName("Max Attrib Replay")]
                    public int maxAttribReplay = 4;

                    [DisplayName("Level Minus")]
                    public int levelMinus = 3;

                    [DisplayName("Level Plus")]
                    public int levelPlus = 3;

                    [DisplayName("Level Minus Replay")]
                    public int levelMinusReplay = 3;

                    [DisplayName("Level Plus Replay")]
                    public int levelPlusReplay = 3;
                }

				/// <summary>
				/// These two values belong to LootBudget itself and sit beside the per-level list,
				/// not inside each key.
				/// </summary>
				[DisplayName("Identify Scroll Value")]
				public int identifyScrollValue;

				[DisplayName("Gem Value")]
				public int gemValue;
            }
        }

        /// <summary>
        /// Regeneration tuning where each delay and rate comes in a slow and a fast variant. Each
        /// has a float default.
        /// </summary>
        public class Player : IEntityContainer
        {
            [DisplayName("Slow Health Regeneration Delay")]
            public float slowHealthRegenDelay = 4;

            [DisplayName("Fast Health Regeneration Delay")]
            public float fastHealthRegenDelay = 12;

            [DisplayName("Slow Health Regeneration Rate")]
            public float slowHealthRegenRate = 5;

            [DisplayName("Fast Health Regeneration Rate")]
            public float fastHealthRegenRate = 15;
        }

        public class AI : IEntityContainer
        {
            [DisplayName("Encounter Room Range")]
            public float encounterRoomRange = 15;

            [DisplayName("Encounter Memory Duration")]
            public float encounterMemoryDuration = 4;
        }

        public class Store : IEntityContainer
        {
            [DisplayName("Store Restock Period")]
            public int restockPeriod;

            [DisplayName("Store Level Range")]
            public LevelRange levelRange;

            [DisplayName("Store Attribute Range")]
            public LevelRange attributeRange;

            /// <summary>
            /// This defaults to 1 so that a store section created without this value still allows
            /// one template.
            /// </summary>
            [DisplayName("Store Max Templates")]
            public int maxTemplates = 1;

            /// <summary>
            /// This is a store-specific copy of the plus/minus pair, used for both levelRange and
            /// attributeRange.
            /// </summary>
            public class LevelRange : IEntityContainer
            {
                [DisplayName("Current Level Plus")]
                public int plus;

                [DisplayName("Current Level Minus")]
                public int minus;
            }
        }

        public class Difficulty : IEntityContainer
        {
            /// <summary>
            /// The list starts empty, so a difficulty with no matching Level entry gets no
            /// modifiers from here.
            /// </summary>
            [DisplayName("Levels")]
            public List<Level> levels = new List<Level>();

            public class Level : IEntityContainer
            {
                /// <summary>
                /// The global:: prefix is needed because inside GameProperties the bare name
                /// Difficulty resolves to this nested class, not to the namespace-level Difficulty
                /// type.
                /// </summary>
                [DisplayName("Difficulty")]
                public global::MelviNex.DataEntities.Difficulty difficulty;

                /// <summary>
                /// Player and enemy modifiers are kept in separate lists of ModifierType, the
                /// abstract base whose Apply is shown in Modifier.cs.
                /// </summary>
                [DisplayName("Player Modifiers")]
                public List<ModifierType> playerModifiers = new List<ModifierType>();

                [DisplayName("Enemy Modifiers")]
                public List<ModifierType> enemyModifiers = new List<ModifierType>();
            }
        }

        public class Characters : IEntityContainer
        {
	        [DisplayName("Character Slot Limit")]
	        public int slotLimit = 6;
        }

		[DisplayName("Marketing")]
		public Marketing marketing = new Marketing();

		public class Marketing : IEntityContainer
		{
			[DisplayName("Show Ad on Level Load")]
			public bool showAdOnLevelLoad;
			/// <summary>
			/// This is the only field in Marketing without a DisplayName attribute.
			/// </summary>
			public int notificationHour;
		}

		[DisplayName("Currency")]
		public Currency currency = new Currency();

		/// <summary>
		/// These are conversion rates with no initialisers, so each is 0 unless the data sets it.
		/// </summary>
		public class Currency : IEntityContainer
		{
			[DisplayName("Gold per Gem")]
			public int goldPerGem;
			[DisplayName("Gold per Scroll")]
			public int goldPerScroll;
			[DisplayName("Gems Per Class Token")]
			public int gemsPerClassToken;
		}
    }
}
