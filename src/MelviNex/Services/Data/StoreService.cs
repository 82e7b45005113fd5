/*
 * Sells items for gold and buys purchasables with gold, crediting or debiting a wallet and the
 * active character, and reports each purchase. A device-storage flag set by ReportNextPurchase
 * makes the next purchase also report FirstPurchaseAfterGoldPurchase, after which the flag is
 * cleared.
 */
using Core;
using Core.Remoting;
using MelviNex.DataEntities;
using MelviNex.GameState.Entities;

namespace MelviNex.Services.Data
{
    public class StoreService
    {
        private static readonly string StorageKey = "STORE_AUDIT_NEXT_PURCHASE";

        public void ReportNextPurchase()
        {
            Env.DeviceStorage.Set(StorageKey, true);
        }

        public bool Sell(ItemData item, IWallet wallet)
        {
            int? sellValue = GetSellValue(item);
            if (sellValue == null)
                return false;
            
            // Sale proceeds go to the wallet when one is given, and otherwise to the active
            // character.
            if (wallet != null)
                wallet.gold += sellValue.Value;
            else
                Service.Data.GameState.Profile.activeCharacter.gold += sellValue.Value;

            return true;
        }

        public int? GetSellValue(ItemData item)
        {
            // Unidentified items sell from their type's base value, and identified ones use their
            // own goldValue, with null treated as 0. The cast truncates, so 150 times a factor of
            // 0.45 gives 67.
            var value = item.isIdentified ? (item.goldValue ?? 0) : item.itemType.entity.goldValue;
            float conversion = GameProperties.Instance.item.sellValuePercentage;
            return (int)(value * conversion);
        }

        public PurchaseResult Purchase(IPurchasable item, IWallet wallet)
        {
            var profile = Service.Data.GameState.Profile;

            var funds = profile.activeCharacter.gold + (wallet != null ? wallet.gold : 0);

            if (item.goldValue == null)
                return PurchaseResult.CurrencyNotSupported;

            // Funds count the character's gold plus the wallet's. A price of 100 passes with 30 in
            // the wallet and 80 on the character, and the wallet then drops to 0 and the character
            // to 10.
            if ((int) item.goldValue > funds)
                return PurchaseResult.NotEnoughFunds;

            int value = item.goldValue.Value;
            // With a wallet the price is taken from it first, and any remainder from the
            // character's gold.
            if (wallet != null)
            {
                int fromWallet = wallet.gold < value ? wallet.gold : value;
                wallet.gold -= fromWallet;
                value -= fromWallet;
            }

            profile.activeCharacter.gold -= value;

            Env.Reporting.Event(ReportingEvents.PurchaseWithGold, ReportingArgs.StockId, item.stockId);

            bool? auditFlag = Env.DeviceStorage.GetBool(StorageKey);
            if (auditFlag != null && (bool) auditFlag)
            {
                Env.DeviceStorage.Set(StorageKey, false);
                Env.Reporting.Event(ReportingEvents.FirstPurchaseAfterGoldPurchase, ReportingArgs.StockId, item.stockId);
            }

            return PurchaseResult.Success;
        }
    }
}
