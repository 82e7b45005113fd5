/*
 * Audit record for one real-money purchase: a skin, a gold pack or a class. Each constructor
 * stores the product id, marketplace, receipt, price and time. It then calls SetUsageData to
 * snapshot the current profile: how many characters, the highest level, total gold, and the active
 * character's level, class, first quest chain and next quest.
 */
using System;
using System.Linq;
using MelviNex.DataEntities;
using MelviNex.DataEntities.CurrencyPacks;

namespace MelviNex.GameState.Entities.Auditing
{
    [Serializable]
    public class FundingAuditData
    {
        public FundingAuditData()
        {
            
        }

        public FundingAuditData(SkinType skin, MarketplaceType marketplace, string receipt, double price, DateTime purchaseUtc)
        {
            gemTierId = "skin";
            productCode = skin.entityId;
            this.marketplace = marketplace.ToString();
            this.receipt = receipt;
            this.price = price;
            this.purchaseDateUtc = purchaseUtc;
            // gemTierId tags the kind of product. Skins and classes record a quantity of 1.
            gems = 1;
            SetUsageData();
        }

        public FundingAuditData(GoldCurrencyPackType goldPack, MarketplaceType marketplace, string receipt, double price, DateTime purchaseUtc)
        {
            gemTierId = "gold";
            productCode = goldPack.entityId;
            this.marketplace = marketplace.ToString();
            this.receipt = receipt;
            this.price = price;
            this.purchaseDateUtc = purchaseUtc;
            // For gold packs the pack's quantity is stored in gems.
            gems = goldPack.quantity;
            SetUsageData();
        }

        public FundingAuditData(ClassType classType, MarketplaceType marketplace, string receipt, double price, DateTime purchaseUtc)
        {
            gemTierId = "class";
            productCode = classType.entityId;
            this.marketplace = marketplace.ToString();
            this.receipt = receipt;
            this.price = price;
            this.purchaseDateUtc = purchaseUtc;
            gems = 1;
            SetUsageData();
        }

        public string gemTierId { get; set; }
        public string marketplace { get; set; }
        public string productCode { get; set; }
        public string receipt { get; set; }
        public double price { get; set; }
        public int gems { get; set; }
        public long purchaseUtcTicks { get; set; }

        public int activeCharacterLevel { get; set; }
        public int highestCharacterLevel { get; set; }
        public string activeCharacterClass { get; set; }
        public string activeQuestChain { get; set; }
        public string activeQuest { get; set; }
        public int numCharacters { get; set; }
        public int totalGold { get; set; }

        /// <summary>
        /// JsonFx skips this property, so only the raw tick count is saved. The getter always marks
        /// the value as UTC, and the setter stores Ticks without converting from local time.
        /// </summary>
        [JsonFx.Json.JsonIgnore]
        public DateTime purchaseDateUtc
        {
            get { return new DateTime(purchaseUtcTicks, DateTimeKind.Utc); }
            set { purchaseUtcTicks = value.Ticks; }
        }

        /// <summary>
        /// Reads the global game-state profile. Any exception is logged and swallowed, so fields
        /// set before the failure are kept and the rest keep their defaults.
        /// </summary>
        private void SetUsageData()
        {
            try
            {
                numCharacters = Core.Service.Data.GameState.Profile.characters.Count;

                highestCharacterLevel = 0;
                activeCharacterLevel = 0;
                

                // With levels 3, 7 and 5, highestCharacterLevel ends at 7, and it stays 0 when
                // there are no characters.
                foreach (var character in Core.Service.Data.GameState.Profile.characters)
                {
                    if (character.level >= highestCharacterLevel)
                    {
                        highestCharacterLevel = character.level;
                    }
                    // totalGold is never reset here; on a new record it starts at 0 and ends as
                    // the sum of every character's gold.
                    totalGold += character.gold;
                }

                if (Core.Service.Data.GameState.Profile.activeCharacter !=  null)
                {
                    var ac = Core.Service.Data.GameState.Profile.activeCharacter;

                    activeCharacterLevel = ac.level;
                    activeCharacterClass = ac.characterClass.entityId;

                    // Only the first active chain is recorded, and the quest is whatever that
                    // chain's GetNext returns.
                    var questChain = ac.activeChains.FirstOrDefault();
                    if (questChain != null)
                    {
                        activeQuestChain = questChain.questChain.entityId;
                        var quest = questChain.GetNext();
                        if (quest != null)
                        {
                            activeQuest = quest.quest.entityId;
                        }

                    }
                }

            }
            catch (Exception e)
            {
                Core.Env.Logger.LogError(e);
            }

        }
    }
}
