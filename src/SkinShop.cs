/*
 * Builds a side-scrolling shop of the active character's visible skins, shows the selected skin's
 * description and the buttons that fit it, and runs equipping, real-money purchases and gold
 * purchases. OnEnable builds the list and starts the IAP manager, and OnDisable stops it. Each
 * snap of the scroll list calls Refresh, which rebuilds the description and buttons from
 * SelectedItem. Every equip or successful purchase calls Refresh again, so the buttons switch from
 * buy to equip. Money purchases first make sure purchase data has been fetched, then finish in an
 * asynchronous callback, while gold purchases settle at once through the store service.
 */
using System.Collections.Generic;
using UnityEngine;
using Core;
using MelviNex.DataEntities;
using MelviNex.Services.Data;

public class SkinShop : MonoBehaviour
{
	[SerializeField] private UISideScrollList m_scrollList;
	[SerializeField] private SkinShopButton m_button1;
	[SerializeField] private SkinShopButton m_button2;
	[SerializeField] private SkinShopItemDescription m_description;
	[SerializeField] protected HeroSymbolDisplay m_heroSymbolDisplay;

    /// <summary>
    /// Visible skins in display order, rebuilt by CreateMenu on each enable.
    /// </summary>
    private List<SkinType> skins = new List<SkinType>();

	private SkinShopItemDescription Description { get { return m_description; } }
	/// <summary>
	/// The scroll list's selected entry cast to SkinShopItem; null when there is no list or when
	/// the selected entry is of another type.
	/// </summary>
	public SkinShopItem SelectedItem
	{
		get
		{
			if(m_scrollList != null)
			{
				return m_scrollList.SelectedItem as SkinShopItem;
			}
			return null;
		}
	}
	private void OnEnable()
	{
		CreateMenu();
		// Started after the menu is built and stopped in OnDisable, so the manager runs only while
		// the shop is enabled.
		Core.Service.Data.IAPManager.StartManager(RestorePurchases.PurchaseFallback);
	}
	protected void OnDisable()
	{
		Core.Service.Data.IAPManager.StopManager();
	}
	private void CreateMenu()
	{
        // Starts a fetch with no callback when no purchase data is held yet; the money purchase
        // path checks this flag again and fetches on demand.
        if (!Core.Service.Data.IAPManager.hasFetchedData)
        {
            Core.Service.Data.IAPManager.FetchPurchaseData(TitleDialogueBox.Instance, null);
        }

		m_scrollList.ClearList();
		// Removing before adding leaves exactly one OnSnap subscription, even though CreateMenu
		// runs on every enable.
		m_scrollList.OnSnap -= new UISideScrollList.OnSnapHandler(this.OnSnap);
		m_scrollList.OnSnap += new UISideScrollList.OnSnapHandler(this.OnSnap);


		MelviNex.GameState.Entities.CharacterData activeCharacter = Core.Service.Data.GameState.Profile.activeCharacter;

		skins.Clear();

        SkinType firstSkin = null;

        // Hidden skins are skipped entirely, so the equipped skin is remembered only if it is
        // visible.
        foreach (ClassType.SkinConfig skinItem in activeCharacter.characterClass.entity.skins)
        {
            // If it's not a hidden skin
            if (skinItem.skin.entity.isHidden == false)
            {
                skins.Add(skinItem.skin);

                // If it's the currently equipped skin
                if (skinItem.skin.entity.skin == activeCharacter.Skin)
                {
                    firstSkin = skinItem.skin;
                }
            }
        }

        // Shift the list so that the chosen skin appear at the start of the scroll list
        if (firstSkin != null)
        {
            // When the equipped skin is hidden or not in the class config, firstSkin stays null
            // and the list keeps the config order.
            skins = m_scrollList.SplitAndShiftList(skins, skins.IndexOf(firstSkin));
        }

        // Add items to list
        foreach (SkinType skinType in skins)
        {
            // Each item holds a reference back to this menu so that its Equip can call Refresh.
            SkinShopItem item = new SkinShopItem();
            item.ClassType = activeCharacter.characterClass.entity;
            item.SkinType = skinType;
            item.Menu = this;
            m_scrollList.AddItem(item);
        }

        // Slots are filled only after every item has been added.
        m_scrollList.InitFillSlots();
	}
	private void SetDescription(SkinShopItem a_item)
	{
        // A null item clears the description, which hides its name and text.
        Description.Skin = (a_item != null) ? a_item.SkinType : null;
	}
	private void SetButtons(SkinShopItem a_item)
	{
		if(a_item != null)
		{
			// Both buttons start hidden, so an unlocked skin that is already equipped shows no
			// button at all.
			m_button1.Hide(true);
			m_button2.Hide(true);
			if(a_item.CanEquip)
			{
                if(Core.Service.Data.GameState.Profile.activeCharacter.Skin != a_item.SkinType.skin)
                {
                    m_button1.Hide(false);
                    m_button1.SetToEquip(this.OnEquip);
                }
			}
            else // Purchase
            {
                // With both an IAP product id and a gold price, button 1 takes money and button 2
                // takes gold; with only one of them, that option goes on button 1; with neither,
                // both stay hidden.
                if (!string.IsNullOrEmpty(a_item.SkinType.iapProductId) && a_item.SkinType.goldValue != null)
                {
                    m_button1.Hide(false);
                    m_button1.SetToMoneyPurchase(a_item, this.OnMoneyBuy);

                    m_button2.Hide(false);
                    m_button2.SetToGoldPurchase(a_item, this.OnGoldBuy);
                }
                else if (!string.IsNullOrEmpty(a_item.SkinType.iapProductId))
                {
                    m_button1.Hide(false);
                    m_button1.SetToMoneyPurchase(a_item, this.OnMoneyBuy);
                }
                else if (a_item.SkinType.goldValue != null)
                {
                    m_button1.Hide(false);
                    m_button1.SetToGoldPurchase(a_item, this.OnGoldBuy);
                }
            }
		}
	}
	private void OnEquip(IUIObject a_obj)
	{
		// Equip already refreshes through the menu; this Refresh runs once more before the
		// confirmation dialog.
		SelectedItem.Equip();
		Refresh();
		TitleDialogueBox.Instance.ShowDialogueBox(string.Format(Service.GetLocalisedString("SKIN_EQUIPPED"), Service.GetLocalisedString(SelectedItem.SkinType.name)), null, Service.GetLocalisedString("OK"), false);
	}
	private void OnMoneyBuy(IUIObject a_obj)
	{
		// Reports the start before the money flow, which reports its own with-money event once
		// purchase data is ready.
		Core.Env.Reporting.Event(ReportingEvents.PurchaseSkinStart, ReportingArgs.Skin, SelectedItem.SkinType.entityId);
		ProcessSkinUnlockMoney(SelectedItem.SkinType);
	}

	private void OnGoldBuy(IUIObject a_obj)
	{
		Core.Env.Reporting.Event(ReportingEvents.PurchaseSkinStart, ReportingArgs.Skin, SelectedItem.SkinType.entityId);
		// Asks for confirmation and shows the gold price, which is set whenever this button is
		// bound; only OK runs the purchase, and SelectedItem is read again at that moment.
		TitleDialogueBox.Instance.ShowDialogueBox(string.Format(Service.GetLocalisedString("SKIN_PURCHASE_PROMPT_GOLD"), Service.GetLocalisedString(SelectedItem.SkinType.name), SelectedItem.SkinType.goldValue.Value), () =>
		{
			ProcessSkinUnlockGold(SelectedItem.SkinType);
		}, Service.GetLocalisedString("OK"), null, Service.GetLocalisedString("CANCEL"), false);
	}
	/// <summary>
	/// Unlocks the skin of the currently selected item, not a passed-in skin, and commits the game
	/// state under the shop policy before telling the player.
	/// </summary>
	private void UnlockSkin()
	{
		SkinType skin = SelectedItem.SkinType;
		Core.Service.Data.GameState.Profile.Unlock(skin);
		Core.Service.Data.GameState.Commit(CommitPolicyType.Shop, null);

		TitleDialogueBox.Instance.ShowDialogueBox(string.Format(Service.GetLocalisedString("SKIN_PURCHASED"), Service.GetLocalisedString(skin.name)), null, Service.GetLocalisedString("OK"), false);
	}
	/// <summary>
	/// The optional callback gets true only on success and false on cancel, offline, any other
	/// failure, or a failed data fetch; the shop's own buttons pass none.
	/// </summary>
	private void ProcessSkinUnlockMoney(SkinType a_skinType, System.Action<bool> callback = null)
	{
        System.Action doPurchase = () =>
        {
            Core.Env.Reporting.Event(ReportingEvents.PurchaseSkinWithMoney, ReportingArgs.Skin, a_skinType.entityId);
            // This dialog stays up until the purchase callback closes it as its first step.
            TitleDialogueBox.Instance.ShowDialogueBox(Service.GetLocalisedString("PURCHASING"), true);
            Service.Data.IAPManager.Purchase(a_skinType.iapProductId, 1, delegate(string error, IAPManager.PurchaseResult result)
			{
				TitleDialogueBox.Instance.Close();
				// An empty error means success: the purchase result is audited, the skin is
				// unlocked and committed, and the UI is refreshed.
				if(string.IsNullOrEmpty(error))
				{
					Core.Env.Reporting.Event(ReportingEvents.PurchaseSkinSuccessful, ReportingArgs.Skin, a_skinType.entityId);
					Core.Service.Data.GameState.Audit(a_skinType, result);
					Debug.Log("Purchase successful");
					UnlockSkin();
					Refresh();

					if (callback != null)
					{
						callback(true);
					}
				}
				else if (error == IAPManager.ErrorCancelled)
				{
                    // A cancel shows no dialog, only a report and a log line.
                    Core.Env.Reporting.Event(ReportingEvents.PurchaseSkinCancelled, ReportingArgs.Skin, a_skinType.entityId);
					Core.Env.Logger.Log("Skin Purchase cancelled - " + error);

					if (callback != null)
					{
						callback(false);
					}
				}
                else if (error == IAPManager.ErrorOffline)
                {
                    Core.Env.Reporting.Event(ReportingEvents.PurchaseSkinOffline, ReportingArgs.Class, a_skinType.entityId, ReportingArgs.Error, "Purchase while offline");
                    TitleDialogueBox.Instance.ShowDialogueBox(Service.GetLocalisedString("PURCHASE_OFFLINE"), null, Service.GetLocalisedString("OK"), true);
					if (callback != null)
					{
						callback(false);
					}
                }
				else
				{
					// Any other error string counts as a failure and is reported with the error
					// text.
					Core.Env.Reporting.Event(ReportingEvents.PurchaseSkinFailed, ReportingArgs.Skin, a_skinType.entityId, ReportingArgs.Error, error);

					Core.Env.Logger.Log("Skin Purchase failed - " + error);
					TitleDialogueBox.Instance.ShowDialogueBox(Service.GetLocalisedString("PURCHASE_FAIL"), null, Service.GetLocalisedString("OK"), true);
					if (callback != null)
					{
						callback(false);
					}
				}
            });
        };

        // With data already fetched the purchase runs at once; otherwise it waits for the fetch
        // and runs only when the fetch succeeds.
        if (Core.Service.Data.IAPManager.hasFetchedData)
        {
            doPurchase();
        }
        else
        {
            Core.Service.Data.IAPManager.FetchPurchaseData(TitleDialogueBox.Instance, (ok) => 
            {
                if (ok)
                {
                    doPurchase();
                }
                else
                {
                    TitleDialogueBox.Instance.ShowDialogueBox(Service.GetLocalisedString("IAP_FETCH_FAILED"), null, Service.GetLocalisedString("OK"), true);

                    if (callback != null)
                    {
                        callback(false);
                    }
                }
            });
        }
	}
	private void ProcessSkinUnlockGold(SkinType a_skinType, System.Action<bool> callback = null)
	{
		Core.Env.Reporting.Event(ReportingEvents.PurchaseSkinWithGold, ReportingArgs.Skin, a_skinType.entityId);
		// The store service charges the player's wallet and returns at once, so no waiting dialog
		// is needed.
		PurchaseResult result = Core.Service.Data.StoreService.Purchase(a_skinType, Player.Wallet);

		if(result == PurchaseResult.Success)
		{
			Core.Env.Reporting.Event(ReportingEvents.PurchaseSkinSuccessful, ReportingArgs.Skin, a_skinType.name.ToString());
			UnlockSkin();
			Refresh();
		}
		else if(result == PurchaseResult.NotEnoughFunds)
		{
			// The insufficient-gold prompt gets a callback that only reports a buy-more-gold
			// event.
			GoldCurrencyPackMenu.Instance.ShowInsufficentGoldPrompt(() =>
			{
				Core.Env.Reporting.Event(ReportingEvents.PurchaseSkinPurchaseMoreGold, ReportingArgs.Skin, a_skinType.name.ToString());
			});
			TitleDialogueBox.Instance.ShowDialogueBox(Service.GetLocalisedString("ITEM_RESTRICTION_FUNDS"), null, Service.GetLocalisedString("OK"), false);
		}
		else
		{
			// Any other result is logged as an error and shown to the player after the error text.
			Core.Env.Logger.LogError(result);
			TitleDialogueBox.Instance.ShowDialogueBox(Service.GetLocalisedString("PURCHASE_ERROR") + " - " + result, null, Service.GetLocalisedString("OK"), false);
		}
	}

	/// <summary>
	/// The description and buttons change only when an item is selected, while the scroll list
	/// refreshes in every case.
	/// </summary>
	public void Refresh()
	{
		if(SelectedItem != null)
		{
			SetDescription(SelectedItem);
			SetButtons(SelectedItem);
		}
		m_scrollList.Refresh();
	}
	/// <summary>
	/// Called by the scroll list each time it snaps to an item; every item here carries the active
	/// character's class, so the hero symbol shows that class.
	/// </summary>
	private void OnSnap(int a_index, UISideScrollListItem a_item)
	{
		Refresh();
		if (m_heroSymbolDisplay != null)
		{
			m_heroSymbolDisplay.Class = (a_item as SkinShopItem).ClassType;
		}
	}

	#region Classes
	/// <summary>
	/// Groups one button with its label and gold icon so the shop can switch it between equip,
	/// money and gold modes.
	/// </summary>
	[System.Serializable]
	private class SkinShopButton
	{
		[SerializeField] private UIButton m_button;
		[SerializeField] private SpriteText m_text;
		[SerializeField] private SpriteRoot m_goldSprite;

		public void SetToGoldPurchase(SkinShopItem a_item, EZValueChangedDelegate del)
		{
			m_goldSprite.Hide(false);

			// The label is the gold price, so this mode needs goldValue to be set.
			m_text.Text = a_item.SkinType.goldValue.Value.ToString();
			m_button.SetValueChangedDelegate(del);
		}
		public void SetToMoneyPurchase(SkinShopItem a_item, EZValueChangedDelegate del)
		{
			m_goldSprite.Hide(true);
			m_text.Text = Service.GetLocalisedString("CONSUMABLE_BUY");
			m_button.SetValueChangedDelegate(del);
		}
		public void SetToEquip(EZValueChangedDelegate del)
		{
			m_goldSprite.Hide(true);
			m_text.Text = Service.GetLocalisedString("SKIN_EQUIP");
			m_button.SetValueChangedDelegate(del);
		}
		/// <summary>
		/// Shows or hides all three parts together; SetToMoneyPurchase and SetToEquip then hide the
		/// gold icon again.
		/// </summary>
		public void Hide(bool hide)
		{
			m_button.Hide(hide);
			m_text.Hide(hide);
			m_goldSprite.Hide(hide);
		}
	}
	#endregion
}
