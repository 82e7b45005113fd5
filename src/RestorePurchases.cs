/*
 * Restores previously bought in-app products when a button is pressed and applies each product
 * code to the saved profile. Enabling the component starts the IAP manager with PurchaseFallback
 * as its handler, and disabling it stops the manager. A press fetches purchase data first if that
 * has not happened yet. StartRestore then shows a dialog and asks the manager to restore, sending
 * each restored item through PurchaseCallback to PurchaseFallback and the overall outcome to
 * RestoreCallback.
 */
using UnityEngine;
using System;
using System.Security;
using System.Linq;
using MelviNex.Services.Data;
using MelviNex.DataEntities;

public class RestorePurchases : MonoBehaviour
{
	[SerializeField]
	UIButton	unlockButton = null;
	
	#region MonoBehaviour
	
	public RestorePurchases()
    {
    }

	void Start()
	{
		unlockButton.SetInputDelegate(new EZInputDelegate(OnInput));
    }
    
	private void OnEnable()
	{
		Core.Service.Data.IAPManager.StartManager(new Action<string>(PurchaseFallback));
	}
	
    protected void OnDisable()
    {
    	Core.Service.Data.IAPManager.StopManager();
	}
	
	#endregion
	
	#region Callbacks
	
	void PurchaseCallback(string error, IAPManager.PurchaseResult result)
	{
		// An item reported with an error is skipped, so nothing is applied for it.
		if (string.IsNullOrEmpty(error))
		{
			string productCode = result.productId;
			PurchaseFallback(productCode);
		}
	}
	
	/// <summary>
	/// Looks the code up in class types, then skin types, then currency packs, and moves to the
	/// next set only when the previous unlock reported no change. A currency pack adds gold to the
	/// live player if one exists, otherwise to the profile's active character, but it never sets
	/// dataChanged, so only unlocks lead to the immediate commit.
	/// </summary>
	public static void PurchaseFallback(string productCode)
	{
		Debug.Log("PurchaseFallback " + productCode);
		bool dataChanged = false;
		ClassType classType = Core.Env.DataSet.GetSet<ClassType>().Where(c => c.iapProductId == productCode).FirstOrDefault();
		if (null != classType)
		{		
			dataChanged = Core.Service.Data.GameState.Profile.Unlock(classType);
		}
		if (!dataChanged)
		{
			SkinType skinType = Core.Env.DataSet.GetSet<SkinType>().Where(c => c.iapProductId == productCode).FirstOrDefault();
			if (null != skinType)
			{		
				dataChanged = Core.Service.Data.GameState.Profile.Unlock(skinType);
			}
		}

		if(!dataChanged)
		{
			CurrencyPackType currencyPackType = Core.Env.DataSet.GetSet<CurrencyPackType>().Where(c => c.iapProductId == productCode).FirstOrDefault();
			if (null != currencyPackType)
			{
				if (null != Player.Instance)
				{
					Player.Instance.Inventory.Gold += currencyPackType.quantity;
				}
				else
				{
					Core.Service.Data.GameState.Profile.activeCharacter.gold += currencyPackType.quantity;
				}
				Core.Service.Data.StoreService.ReportNextPurchase();
			}
		}
		
		if (dataChanged)
		{
			Core.Service.Data.GameState.Commit(CommitPolicyType.Immediate, null);
		}
	}
	
	void RestoreCallback(string error)
	{
		TitleDialogueBox.Instance.Close();
		if (string.IsNullOrEmpty(error))
		{
			Debug.Log("RestoreCallback ");
			TitleDialogueBox.Instance.ShowDialogueBox(Core.Service.GetLocalisedString("RESTORE_SUCCESSFUL"), null, Core.Service.GetLocalisedString("OK"), true);
		}
		else
		{
			Debug.Log("RestoreCallback " + error);
			// The localised RESTORE_FAIL text is used as a format string, with the error filling
			// its {0} slot.
			TitleDialogueBox.Instance.ShowDialogueBox(String.Format(Core.Service.GetLocalisedString("RESTORE_FAIL"), error), null, Core.Service.GetLocalisedString("OK"), true);
		}
	}
	
	void OnInput(ref POINTER_INFO ptr)
    {	
        // Only a press starts a restore; every other pointer event is ignored.
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
        {
			if (!Core.Service.Data.IAPManager.hasFetchedData)
			{
       			Core.Service.Data.IAPManager.FetchPurchaseData(TitleDialogueBox.Instance, new Action<bool>(StartRestore));
			}
			else
			{
       			StartRestore(true);
			}
		}
	}
	
	void StartRestore(bool fetchedData)
	{
		Debug.Log("StartRestore " + fetchedData);
		// If fetching failed, no dialog is shown and no restore is requested.
		if (fetchedData)
		{
			TitleDialogueBox.Instance.ShowDialogueBox(Core.Service.GetLocalisedString("RESTORING"), true);
       		Core.Service.Data.IAPManager.RestorePurchases(new Action<string, IAPManager.PurchaseResult>(PurchaseCallback), new Action<string>(RestoreCallback));
		}
	}
	
	#endregion
		
}
