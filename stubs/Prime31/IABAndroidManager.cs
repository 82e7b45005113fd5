// Stands in for Prime31's Android in-app billing plug-in: the manager whose static events carry the store's answers.
// The stand-in raises them from IABAndroid's calls, at once, since no store answers later.
using System;
using System.Collections;
using UnityEngine;

public class IABAndroidManager : MonoBehaviour
{
	public static event Action<bool> billingSupportedEvent;
	public static event Action<string, string> purchaseSucceededEvent;
	public static event Action<string, string> purchaseCancelledEvent;
	public static event Action<string, string> purchaseFailedEvent;
	public static event Action<Hashtable> purchaseSignatureVerifiedEvent;
	public static event Action<string> transactionRestoreFailedEvent;
	public static event Action transactionsRestoredEvent;

	internal static void BillingSupported(bool isSupported)
	{
		if (billingSupportedEvent != null)
		{
			billingSupportedEvent(isSupported);
		}
	}

	internal static void PurchaseSucceeded(string productId, string developerPayload)
	{
		if (purchaseSucceededEvent != null)
		{
			purchaseSucceededEvent(productId, developerPayload);
		}
	}

	internal static void PurchaseFailed(string productId, string developerPayload)
	{
		if (purchaseFailedEvent != null)
		{
			purchaseFailedEvent(productId, developerPayload);
		}
	}

	internal static void PurchaseSignatureVerified(Hashtable payload)
	{
		if (purchaseSignatureVerifiedEvent != null)
		{
			purchaseSignatureVerifiedEvent(payload);
		}
	}

	internal static void TransactionsRestored()
	{
		if (transactionsRestoredEvent != null)
		{
			transactionsRestoredEvent();
		}
	}
}
