/*
 * Audit record for an in-game store purchase, storing the stock id, stock type, gold value and
 * purchase time as ticks.
 */
using System;
using MelviNex.Services.Data;

namespace MelviNex.GameState.Entities.Auditing
{
    [Serializable]
    public class PurchaseAuditData
    {
        public PurchaseAuditData()
        {

        }

        public PurchaseAuditData(IPurchasable product, DateTime purchaseUtc)
        {
            stockId = product.stockId;
            stockType = product.stockType;
            // A product with no gold value is recorded as 0 gold.
            gold = product.goldValue ?? 0;
            purchaseDateUtc = purchaseUtc;
        }

        public string stockId { get; set; }
        public string stockType { get; set; }
        public int gold { get; set; }
        /// <summary>
        /// The constructor never sets gems, so it stays 0 unless assigned later.
        /// </summary>
        public int gems { get; set; }
        public long purchaseUtcTicks { get; set; }

        /// <summary>
        /// Only purchaseUtcTicks is serialized. Reading the date rebuilds it with UTC kind.
        /// </summary>
        [JsonFx.Json.JsonIgnore]
        public DateTime purchaseDateUtc
        {
            get { return new DateTime(purchaseUtcTicks, DateTimeKind.Utc); }
            set { purchaseUtcTicks = value.Ticks; }
        }
    }
}
