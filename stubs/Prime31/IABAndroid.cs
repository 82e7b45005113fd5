// Stands in for Prime31's Android in-app billing plug-in: the calls into Google Play billing. There is no store
// here, so billing answers unpaid: init reports billing as supported (so a purchase goes to the store and is
// refused there), every purchase fails, and a restore finds nothing bought. Only a test may change the answer to
// one purchase, through TestSetNextPurchaseResult; nothing in the game calls it.
using System.Collections;

public static class IABAndroid
{
	private static bool started;
	private static Hashtable nextPurchase;

	public static void init(string publicKey)
	{
		started = true;
		IABAndroidManager.BillingSupported(true);
	}

	public static void stopBillingService()
	{
		started = false;
	}

	/// <summary>
	/// Fails, unless a test has set the answer to this purchase.
	/// </summary>
	public static void purchaseProduct(string productId)
	{
		var payload = nextPurchase;
		nextPurchase = null;
		if (!started || payload == null)
		{
			IABAndroidManager.PurchaseFailed(productId, string.Empty);
			return;
		}
		IABAndroidManager.PurchaseSignatureVerified(payload);
		IABAndroidManager.PurchaseSucceeded(productId, string.Empty);
	}

	/// <summary>
	/// Nothing was ever bought through this store, so nothing is restored.
	/// </summary>
	public static void restoreTransactions()
	{
		IABAndroidManager.TransactionsRestored();
	}

	/// <summary>
	/// For tests only: the next purchaseProduct call succeeds, its receipt verified with this signed data and
	/// signature. It holds for that one purchase.
	/// </summary>
	public static void TestSetNextPurchaseResult(string signedData, string signature)
	{
		nextPurchase = new Hashtable { { "signedData", signedData }, { "signature", signature } };
	}
}
