/*
 * Wraps an Android in-app billing plugin behind a callback-based API for fetching catalogue data,
 * buying one product and restoring earlier purchases, and also parses base64 purchase receipts.
 * Callers start it with StartManager, which subscribes to the plugin's static events, and each
 * StartManager needs a matching StopManager, which unsubscribes them and stops billing. Purchase
 * and RestorePurchases store the caller's callbacks and a pending PurchaseResult, then ask the
 * plugin to act. The plugin events later funnel into ProcessPurchaseComplete or
 * ProcessRestoreComplete, which call back and clear that shared state. While an operation is
 * pending, GameState.BlockVerifyOnResume is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using System.IO;
using Core;
using MelviNex.DataEntities;

namespace MelviNex.Services.Data
{
    public class IAPManager
    {
        #region constants

        /// <summary>
        /// Error codes passed to fetch, purchase and restore callbacks; callers compare against
        /// these values, as FetchPurchaseData does with ErrorOffline. Other failures arrive as
        /// literal or localised strings instead.
        /// </summary>
        public static readonly string ErrorCancelled = "Cancelled";
        public static readonly string ErrorInterrupted = "Interrupted";
        public static readonly string ErrorOffline = "Offline";
        public static readonly string ErrorInvalidProductId = "InvalidProductId";


        #endregion


        #region fields

        /// <summary>
        /// Completion callback of a pending fetch; StopManager reports ErrorInterrupted through it
        /// if it is still set.
        /// </summary>
        private Action<string> fetchCallback;

        /// <summary>
        /// Restore callback
        /// </summary>
        private Action<string> restoreCallback;
        
        /// <summary>
        /// Purchase callback
        /// </summary>
        private Action<string, PurchaseResult> purchaseCallback;

        /// <summary>
        /// Non-null while a purchase or restore is pending, and Purchase refuses to start another
        /// until it is cleared.
        /// </summary>
        private PurchaseResult purchaseResult;
        /// <summary>
        /// Receives the product id of a successful purchase when no purchase callback is
        /// registered, for example after a restore has cleared it; each StartManager call replaces
        /// it.
        /// </summary>
        private Action<string> failsafePurchaseCallback;
        /// <summary>
        /// Set only by billingSupportedEvent, so it stays false until the plugin reports support
        /// and purchases fail at once before then.
        /// </summary>
        private bool billingSupported = false;
        /// <summary>
        /// Nesting counter: the first StartManager raises it from 0 to 1 and subscribes, a second
        /// raises it to 2 and returns; StopManager then lowers it to 1 and returns, and only the
        /// next call reaches 0 and tears down.
        /// </summary>
        private int starts = 0; // shops that started the manager and have not stopped it

        private static Dictionary<string, int> pq = null;
        /// <summary>
        /// Captures "key" : "value" or "key" = "value" pairs with optional spaces; neither the key
        /// nor the value may contain a double quote.
        /// </summary>
        private Regex rxPairs = new Regex(@"\""(?<jsonKey>[^\""]+)\""[ ]{0,}(:|=)[ ]{0,}\""(?<jsonVal>[^\""]+)\""", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        /// <summary>
        /// Finds the quoted value of a "purchase-info" entry, allowing any whitespace around ':' or
        /// '='.
        /// </summary>
        private Regex rxPurchaseInfo = new Regex(@"\""purchase-info\""\s{0,}(:|=)\s{0,}\""(?<pinfo>[^\""]+)\""", RegexOptions.Singleline | RegexOptions.IgnoreCase);

        #endregion

        #region properties

        /// <summary>
        /// Set only by FetchData and never reset here, so once true every later fetch succeeds
        /// immediately without contacting the store.
        /// </summary>
        public bool hasFetchedData { get; private set; } // have all products been fetched from store

        /// <summary>
        /// Fixed at the Android marketplace whatever the device.
        /// </summary>
        public MarketplaceType Marketplace
        {
            get
            {
                return MarketplaceType.AndroidMarketplace;
            }
        }

        #endregion

        #region core functions

        /// <summary>
        /// Returns true when the receipt decodes and names the expected bundle id and exactly the
        /// requested product id, both compared case-sensitively. On any other path transactionId is
        /// null and the result is false; exceptions are logged. When the server's trendOptimisation
        /// flag is set, all checks are skipped and the method returns true with transactionId "NA".
        /// </summary>
        private bool verifyAppleReceipt(string receiptData, string productId, out string transactionId)
        {
            if (!GameProperties.Instance.server.trendOptimisation)
            {
                transactionId = null;
                if (string.IsNullOrEmpty(receiptData))
                {
                    return false;
                }

                try
                {
                    AppleReceipt receipt = parseReceipt(receiptData);
                    if (receipt == null)
                    {
                        return false;
                    }

                    if (receipt.Bid != "com.ObsaRio.heroescall")
                    {
                        return false;
                    }

                    if (receipt.ProductId != productId)
                    {
                        return false;
                    }

                    transactionId = receipt.TransactionId;
                }
                catch (Exception e)
                {
                    Env.Logger.LogError(e);
                    return false;
                }
            }
            else
            {
                transactionId = "NA";
            }

            return true;
        }


        /// <summary>
        /// Decodes the receipt in two stages: the outer base64 text is read as a string, its
        /// purchase-info value is base64-decoded again as ASCII, and key/value pairs are pulled
        /// from that with rxPairs. Returns null if either decode fails or no purchase-info entry is
        /// found. Keys are lower-cased and trimmed, so underscore and hyphen spellings map to the
        /// same property, and unknown keys are ignored.
        /// </summary>
        public AppleReceipt parseReceipt(string receiptData)
        {
            AppleReceipt result = null;

            string x = null;
            try
            {
                var b64_encoded_bytes = System.Convert.FromBase64String(receiptData);
                MemoryStream ms = new MemoryStream(b64_encoded_bytes);
                StreamReader sr = new StreamReader(ms);
                x = sr.ReadToEnd();
            }
            catch
            {
                return null;
            }

            Match m = rxPurchaseInfo.Match(x);
            if (m != null && m.Success && m.Groups["pinfo"] != null)
            {
                string pinfo = string.Empty;
                try
                {
                    var blubytearray = System.Convert.FromBase64String(m.Groups["pinfo"].Value);
                    pinfo = System.Text.Encoding.ASCII.GetString(blubytearray);
                }
                catch
                {

                }

                if (!string.IsNullOrEmpty(pinfo))
                {
                    // Defaults for fields the receipt may omit; Quantity is always 1 and Timestamp
                    // is the local parse time, not the purchase time.
                    result = new AppleReceipt();
                    result.Quantity = 1;
                    result.Timestamp = DateTime.Now;
                    result.VersionExternalIdentifier = string.Empty;
                    result.Bvrs = string.Empty;
                    MatchCollection pairs = rxPairs.Matches(pinfo);
                    foreach (Match _m in pairs)
                    {
                        if (_m.Groups["jsonKey"] != null && _m.Groups["jsonVal"] != null)
                        {
                            string key = _m.Groups["jsonKey"].Value.ToLower().Trim();
                            string val = _m.Groups["jsonVal"].Value.Trim();
                            switch (key)
                            {
                                case "transaction_id":
                                case "transaction-id":
                                    result.TransactionId = val;
                                    break;
                                case "item_id":
                                case "app_item_id":
                                case "item-id":
                                case "app-item-id":
                                    result.AppItemId = val;
                                    break;
                                case "product_id":
                                case "product-id":
                                    result.ProductId = val;
                                    break;
								case "bid":
                                    result.Bid = val;
                                    break;
                                case "bvrs":
                                    result.Bvrs = val;
                                    break;
                                case "original_transaction_id":
                                case "original-transaction-id":
                                    result.OriginalTransactionId = val;
                                    break;
                                case "version_external_identifier":
                                case "version-external-identifier":
                                    result.VersionExternalIdentifier = val;
                                    break;
                                case "purchase_date":
                                case "purchase-date":
                                    // Only values longer than 20 characters are used, and only
                                    // their first 19, e.g. "yyyy-MM-dd HH:mm:ss" followed by a
                                    // zone name; shorter values leave PurchaseDate at
                                    // default(DateTime).
                                    if (val.Length > 20)
                                    {
                                        DateTime dt = DateTime.Now;
                                        // TryParse overwrites dt with DateTime.MinValue when
                                        // parsing fails, so the stored value is either the parsed
                                        // time or MinValue.
                                        DateTime.TryParse(val.Substring(0, 19), out dt);
                                        result.PurchaseDate = dt;
                                    }
                                    break;
                                case "original_purchase_date":
                                case "original-purchase-date":
                                    if (val.Length > 20)
                                    {
                                        // Same rule as purchase_date: values of 20 characters or
                                        // fewer are skipped, and a failed TryParse leaves
                                        // MinValue.
                                        DateTime dt = DateTime.Now.AddYears(-11);
                                        DateTime.TryParse(val.Substring(0, 19), out dt);
                                        result.OriginalPurchaseDate = dt;
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Fields extracted by parseReceipt; any field not present in the receipt keeps the default
        /// set there or its type's default.
        /// </summary>
        public class AppleReceipt
        {
            public int Quantity { get; set; }
            public DateTime Timestamp { get; set; }
            public string Bvrs { get; set; }
            public string VersionExternalIdentifier { get; set; }
            public string TransactionId { get; set; }
            public string AppItemId { get; set; }
            public string ProductId { get; set; }
            public string Bid { get; set; }
            public string OriginalTransactionId { get; set; }
            public DateTime PurchaseDate { get; set; }
            public DateTime OriginalPurchaseDate { get; set; }
        }

        /// <summary>
        /// Delivers (error, purchaseResult) to the purchase callback, or, if none is registered and
        /// there is no error, passes the product id to the failsafe callback. During a restore,
        /// restoreCallback is non-null, so the purchase callback is kept for each further restored
        /// purchase and verify-on-resume stays blocked. Otherwise both are cleared and the purchase
        /// is finished.
        /// </summary>
        private void ProcessPurchaseComplete(string error)
        {
            if (this.purchaseCallback != null)
            {
                this.purchaseCallback(error, this.purchaseResult);
                this.purchaseResult = null;
            }
            else if (this.failsafePurchaseCallback != null && string.IsNullOrEmpty(error))
            {
                this.failsafePurchaseCallback(this.purchaseResult.productId);
                this.purchaseResult = null;
            }

            if (this.restoreCallback == null)
            {
                this.purchaseCallback = null;
                Core.Service.Data.GameState.BlockVerifyOnResume = false;
            }
        }

        /// <summary>
        /// Reports the restore outcome once, then clears the purchase callback and pending result,
        /// so any later purchase events go to the failsafe callback.
        /// </summary>
        private void ProcessRestoreComplete(string error)
        {
            if (this.restoreCallback != null)
            {
                if (this.restoreCallback != null)
                {
                    this.restoreCallback(error);
                }
                this.restoreCallback = null;
            }

            this.purchaseCallback = null;
            this.purchaseResult = null;
        }
        #endregion

        #region external interface

        /// <summary>
        /// Call once as the game is starting up.
        /// This is also where you would supply the public key for Google's IAB
        /// </summary>
        public void StartManager(Action<string> failsafeCallback)
        {
            failsafePurchaseCallback = failsafeCallback;
            if (starts++ > 0)
            {
                return;
            }

            IABAndroidManager.purchaseSucceededEvent += purchaseSucceededEvent;
            IABAndroidManager.purchaseFailedEvent += purchaseFailedEvent;
            IABAndroidManager.purchaseCancelledEvent += purchaseCanceledEvent;
            IABAndroidManager.purchaseSignatureVerifiedEvent += purchaseSignatureVerifiedEvent;
            
            IABAndroidManager.transactionRestoreFailedEvent += OnRestoreFailed;
            IABAndroidManager.transactionsRestoredEvent += OnRestoreFinished;

            IABAndroidManager.billingSupportedEvent += billingSupportedEvent;
            IABAndroid.init("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
        }

        /// <summary>
        /// Cleans up connection to the billing service and stops process
        /// </summary>
        public void StopManager()
        {
            // Clamped at zero, so an extra StopManager still tears down instead of driving the
            // counter negative.
            starts = Math.Max(0, starts - 1);
            if (starts > 0)
            {
                return;
            }

            // Pending work is reported as interrupted before unsubscribing, because the plugin
            // events that would finish it will no longer arrive.
            if (fetchCallback != null)
            {
                fetchCallback(ErrorInterrupted);
                fetchCallback = null;
            }

            if (this.purchaseResult != null)
            {
                Core.Env.Logger.LogError("Shutting down IAPManager while a purchase is in progress");
                ProcessPurchaseComplete(ErrorInterrupted);
            }

            // Removes exactly the handlers added in StartManager so a later StartManager does not
            // subscribe them twice.
            IABAndroidManager.purchaseSucceededEvent -= purchaseSucceededEvent;
            IABAndroidManager.purchaseFailedEvent -= purchaseFailedEvent;
            IABAndroidManager.purchaseCancelledEvent -= purchaseCanceledEvent;
            IABAndroidManager.purchaseSignatureVerifiedEvent -= purchaseSignatureVerifiedEvent;

            IABAndroidManager.transactionRestoreFailedEvent -= OnRestoreFailed;
            IABAndroidManager.transactionsRestoredEvent -= OnRestoreFinished;

            IABAndroidManager.billingSupportedEvent -= billingSupportedEvent;
            IABAndroid.stopBillingService();

            failsafePurchaseCallback = null;
        }

        /// <summary>
        /// For implementations that support it, confirm that data has been
        /// fetched from the store for a purchase already in progress
        /// </summary>
        public bool hasProductData
        {
            // Always false here, since product data is never stored.
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Store details for a product; GetProductData returns null here, so
        /// PurchaseResult.productInfo is always null.
        /// </summary>
        public class ProductInfo
        {
            public string Name { get; set; }
            public string Description { get; set; }
            public string ProductId { get; set; }
            public string CurrencyCode { get; set; }
            public double Price { get; set; }
        }
        
        /// <summary>
        /// For implementations that support it, see what info is available relating
        /// to a product
        /// </summary>
        public ProductInfo GetProductData(string productId)
        {
            return null;
        }

        /// <summary>
        /// Call when initiating a restore operation, typically in response to a button or interface event from the player
        /// </summary>
        public void RestorePurchases(Action<string, PurchaseResult> purchaseCallback_in, Action<string> restoreCallback_in)
        {
            // Offline is reported only to the restore callback; the purchase callback is not
            // invoked.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                if (restoreCallback_in != null)
                {
                    restoreCallback_in(ErrorOffline);
                }
                return;
            }

            // A non-null pending result makes Purchase refuse with "Purchase still in progress"
            // until the restore completes.
            this.purchaseResult = new PurchaseResult();
            this.restoreCallback = restoreCallback_in;
            this.purchaseCallback = purchaseCallback_in;
            this.restoreCallback = restoreCallback_in;

            Core.Service.Data.GameState.BlockVerifyOnResume = true;
            IABAndroid.restoreTransactions();
        }
        /// <summary>
        /// Event that Prime31 module triggers when failed to restore transactions.
        /// </summary>
        /// <param name="error">Error message.</param>
        private void OnRestoreFailed(string error)
        {
            ProcessRestoreComplete(error);
        }

        /// <summary>
        /// Event that Prime31 module triggers when restore of transactions is finished.
        /// </summary>
        private void OnRestoreFinished()
        {
            ProcessRestoreComplete(null);
        }


        /// <summary>
        /// Call when initiating a purchase, typically in response to a button or interface event from the player
        /// </summary>
        public void Purchase(string productId, int qty, Action<string, PurchaseResult> callback)
        {
            // Checks run in order: pending operation, empty product id, then connectivity; each
            // rejection reports through the callback with a null result and changes no state.
            if (this.purchaseResult != null)
            {
                if (callback != null)
                {
                    callback("Purchase still in progress", null);
                }
                return;
            }

            if (string.IsNullOrEmpty(productId))
            {
                if (callback != null)
                {
                    callback(IAPManager.ErrorInvalidProductId, null);
                }
                return;
            }

            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                if (callback != null)
                {
                    callback(IAPManager.ErrorOffline, null);
                }

                return;
            }

            // Clearing restoreCallback lets ProcessPurchaseComplete drop the callback and unblock
            // verify-on-resume once this purchase completes.
            this.restoreCallback = null;
            this.purchaseResult = new PurchaseResult();
            this.purchaseResult.productId = productId;
            this.purchaseResult.productInfo = this.GetProductData(productId);
            this.purchaseResult.purchaseTimeUTC = Env.Clock.UtcNow;
            this.purchaseCallback = callback;

            Core.Service.Data.GameState.BlockVerifyOnResume = true;

            if (this.billingSupported == true)
            {
                IABAndroid.purchaseProduct(productId);
            }
            else
            {
                // Without reported billing support the purchase completes synchronously with a
                // localised error, clearing the pending state before Purchase returns.
                ProcessPurchaseComplete(Core.Service.GetLocalisedString("BILLING_NOT_AVAILABLE"));
                return;
            }
        }

        /// <summary>
        /// A handy helper method for a purchase flow, to hide the fact there's a fetch process and support error messages
        /// This is the main entry point for a purchase, from a client point of view
        /// </summary>
        public void FetchPurchaseData(TitleDialogueBox a_dialogueBox, Action<bool> callback)
        {
            // Shows a progress dialogue while the shared manager fetches, then closes it and
            // reports true or false. Offline failures close the dialogue silently; other errors
            // show a failure message. Verify-on-resume is blocked only while the fetch runs.
            if (a_dialogueBox == null)
            {
                if (callback != null)
                {
                    callback(false);
                }
                return;
            }

            a_dialogueBox.ShowDialogueBox(Core.Service.GetLocalisedString("FETCHING_IAP_DATA"), true);

            Core.Service.Data.GameState.BlockVerifyOnResume = true;
            // Goes through the shared Core.Service.Data.IAPManager instance rather than this
            // object; with the FetchData shown, the delegate runs before FetchData returns.
            Core.Service.Data.IAPManager.FetchData(delegate(string error) {
                a_dialogueBox.Close();

                Core.Service.Data.GameState.BlockVerifyOnResume = false;

                if (string.IsNullOrEmpty(error))
                {
                    if (callback != null)
                    {
                        callback(true);
                    }
                }
                else
                {
                    if (error == ErrorOffline)
                    {
                        //no error messages
                    }
                    else
                    {
                        a_dialogueBox.ShowDialogueBox(Core.Service.GetLocalisedString("IAP_FETCH_FAILED"), null,  (Core.Service.GetLocalisedString("OK")), false);
                    }

                    if (callback != null)
                    {
                        callback(false);
                    }
                }
            });
        }

        /// <summary>
        /// Return what products we know about and can hope to trigger a purchase against
        /// maybe an implementation might choose to somehow dynamically check what's available, but in practice it's probably 
        /// adequate to just hardcode a list of products that we know should be available from our product design
        /// </summary>
        public IEnumerable<string> GetPurchasableProducts()
        {
            // Gem tiers contribute their iosProductCode even when it is empty, while class and
            // currency-pack ids are added only if non-empty. Order is gem tiers, classes, packs,
            // and duplicates are kept.
            List<string> purchasables = new List<string>();

            foreach (GemTierType gemTier in Env.DataSet.GetSet<GemTierType>())
            {
                purchasables.Add(gemTier.iosProductCode);
            }

            foreach (ClassType classType in Env.DataSet.GetSet<ClassType>())
            {
                if (!string.IsNullOrEmpty(classType.iapProductId))
                {
                    purchasables.Add(classType.iapProductId);
                }
            }

            foreach (CurrencyPackType pack in Env.DataSet.GetSet<CurrencyPackType>())
            {
                if (!string.IsNullOrEmpty(pack.iapProductId))
                {
                    purchasables.Add(pack.iapProductId);
                }
            }

            return purchasables;
        }
        #endregion

        #region fetch process

        /// <summary>
        /// This is the main way our implementation downloads the IAP catelogue data from the store
        /// We pass in the callback that is called when we either fail to fetch or succeed
        /// </summary>
        private void FetchData(Action<string> callback)
        {
            // Resolves immediately: offline gives ErrorOffline, an earlier success gives null, and
            // otherwise it marks data fetched and reports success through the stored wrapper
            // without contacting the store. A stored fetchCallback causes a request to be rejected
            // with "Fetch in progress".
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                if (callback != null)
                {
                    callback(IAPManager.ErrorOffline);
                }

                return;
            }

            if (this.hasFetchedData)
            {
                if (callback != null)
                {
                    callback(null);
                }
                return;
            }

            if (this.fetchCallback == null)
            {
                Action<string> newCallback = delegate (string error)
                {
                    if (callback != null)
                    {
                        callback(error);
                    }
                };

                this.fetchCallback = newCallback;

                if (this.fetchCallback != null)
                {
                    this.hasFetchedData = true;
                    this.fetchCallback(null);
                    this.fetchCallback = null;
                }
            }
            else if (callback != null)
            {
                callback("Fetch in progress");
            }
        }

        #endregion

        #region prime31 callbacks

        /// <summary>
        /// Mapped to event we'll get back from the IAB android/iOS widget when a purchase
        /// is successful. We simply record the data and move on.
        /// </summary>
        private void purchaseSucceededEvent(string productId, string developerPayload)
        {
            // Recreates the pending result if a previous completion cleared it, as happens for the
            // second and later purchases reported during a restore.
            if (this.purchaseResult == null)
            {
                this.purchaseResult = new PurchaseResult();
            }

            this.purchaseResult.productId = productId;			

            ProcessPurchaseComplete(null);
        }

        /// <summary>
        /// Mapped to event in IAB widget when purchase fails
        /// </summary>
        private void purchaseFailedEvent(string productId, string developerPayload)
        {
            // The plugin's product id and payload are ignored; the fixed "Failed" error goes to
            // the purchase callback if one is set.
            ProcessPurchaseComplete("Failed");
        }

        /// <summary>
        /// Mapped to event in IAB widget when purchase is cancelled by the user
        /// </summary>
        private void purchaseCanceledEvent(string productId, string developerPayload)
        {
            ProcessPurchaseComplete(Core.Service.GetLocalisedString("GEMSTORE_PURCHASE_CANCELLED"));
        }

        /// <summary>
        /// Stores the signed data and signature joined by '|' as the receipt; expects a pending
        /// purchaseResult and both keys present in the payload.
        /// </summary>
        private void purchaseSignatureVerifiedEvent(Hashtable payload)
        {
            string signedData = payload["signedData"].ToString();
            string signature = payload["signature"].ToString();

            this.purchaseResult.receipt = signedData + "|" + signature; //SPECIAL The receipt is not validated against the signature
        }

        private void billingSupportedEvent(bool isSupported)
        {
            this.billingSupported = isSupported;
        }

        /// <summary>
        /// Data handed to purchase callbacks. productId and purchaseTimeUTC are set by Purchase,
        /// receipt is set by the signature event, and transactionId is not assigned in this class.
        /// </summary>
        public class PurchaseResult
        {
            public string productId { get; set; }
            public string transactionId { get; set; }
            public string receipt { get; set; }
            public ProductInfo productInfo { get; set; }
            public DateTime purchaseTimeUTC { get; set; }
        }

        #endregion
    }
}
