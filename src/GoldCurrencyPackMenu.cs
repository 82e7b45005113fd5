/*
 * Each time the panel is enabled it rebinds its buttons to the gold packs and starts the store
 * manager, which is stopped again when the panel is disabled. A pack button reports the start and
 * buys that pack, fetching store data first if none is held yet. ShowInsufficentGoldPrompt stores
 * a callback and brings the panel in; the close button moves it back and runs that callback once.
 */
using System;
using System.Linq;
using UnityEngine;
using MelviNex.DataEntities;
using MelviNex.DataEntities.CurrencyPacks;
using MelviNex.Services.Data;

/// <summary>
/// The "not enough gold" prompt and the gold pack shop: a panel with a button a gold pack, in the packs'
/// order. The panel starts the store while it is enabled, as the other shops do.
/// </summary>
public class GoldCurrencyPackMenu : MonoBehaviour
{
	[SerializeField] private UIPanelBase	m_panel;
	[SerializeField] private SpriteText		m_text;
	[SerializeField] private UIButton[]		m_packButtons;
	[SerializeField] private UIButton		m_closeButton;

	private Action m_onClose;

	public static GoldCurrencyPackMenu Instance { get; private set; }

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		Instance = null;
	}

	private void OnEnable()
	{
		Core.Service.Data.IAPManager.StartManager(RestorePurchases.PurchaseFallback);

		GoldCurrencyPackType[] packs = Core.Env.DataSet.GetSet<CurrencyPackType>().OfType<GoldCurrencyPackType>().OrderBy(p => p.order).ToArray();
		// Buttons beyond the pack count are hidden and packs beyond the button count get none;
		// with 3 packs and 5 buttons, buttons 3 and 4 are hidden.
		for (int i = 0; i < m_packButtons.Length; i++)
		{
			m_packButtons[i].Hide(i >= packs.Length);
			if (i < packs.Length)
			{
				// Declared inside the loop, so each button's lambda captures its own pack rather
				// than the last one.
				GoldCurrencyPackType pack = packs[i];
				m_packButtons[i].Text = Core.Service.GetLocalisedString(pack.name) + "\n" + Core.Service.GetLocalisedString(pack.description);
				m_packButtons[i].SetValueChangedDelegate(obj => Purchase(pack));
			}
		}
		m_closeButton.SetValueChangedDelegate(OnClose);
	}

	private void OnDisable()
	{
		Core.Service.Data.IAPManager.StopManager();
	}

	/// <summary>
	/// a_onClose runs when the player closes the menu, whether gold was bought or not.
	/// </summary>
	public void ShowInsufficentGoldPrompt(Action a_onClose)
	{
		Core.Env.Reporting.Event(ReportingEvents.PurchaseGoldMenuOpened);
		m_onClose = a_onClose;
		m_text.Text = Core.Service.GetLocalisedString("ITEM_RESTRICTION_FUNDS");
		UIPanelManager.instance.BringIn(m_panel);
	}

	private void OnClose(IUIObject a_obj)
	{
		Core.Env.Reporting.Event(ReportingEvents.PurchaseGoldMenuClosed);
		UIPanelManager.instance.MoveBack();
		if (m_onClose != null)
		{
			// The callback is cleared before it runs, so it runs once per prompt, and a callback
			// that opens the prompt again keeps the one it sets.
			Action onClose = m_onClose;
			m_onClose = null;
			onClose();
		}
	}

	private void Purchase(GoldCurrencyPackType a_pack)
	{
		Core.Env.Reporting.Event(ReportingEvents.PurchaseGoldStarted, ReportingArgs.GoldPackId, a_pack.entityId);
		// The purchase is wrapped so it can run now or only after the store data has been fetched.
		Action doPurchase = () =>
		{
			TitleDialogueBox.Instance.ShowDialogueBox(Core.Service.GetLocalisedString("PURCHASING"), true);
			Core.Service.Data.IAPManager.Purchase(a_pack.iapProductId, 1, delegate(string error, IAPManager.PurchaseResult result)
			{
				// The purchasing box closes first in every case; an empty error means success.
				TitleDialogueBox.Instance.Close();
				if (string.IsNullOrEmpty(error))
				{
					Core.Env.Reporting.Event(ReportingEvents.PurchaseGoldSuccessful, ReportingArgs.GoldPackId, a_pack.entityId, ReportingArgs.GoldAmount, a_pack.quantity.ToString());
					// The receipt is audited before the gold is given and committed.
					Core.Service.Data.GameState.Audit(a_pack, result);
					RestorePurchases.PurchaseFallback(result.productId);
					Core.Service.Data.GameState.Commit(CommitPolicyType.GemPurchase, null);
				}
				else if (error == IAPManager.ErrorCancelled)
				{
					// A cancel is only reported; the player sees no message.
					Core.Env.Reporting.Event(ReportingEvents.PurchaseGoldCancelled, ReportingArgs.GoldPackId, a_pack.entityId);
				}
				else if (error == IAPManager.ErrorOffline)
				{
					Core.Env.Reporting.Event(ReportingEvents.PurchaseGoldOffline, ReportingArgs.GoldPackId, a_pack.entityId);
					TitleDialogueBox.Instance.ShowDialogueBox(Core.Service.GetLocalisedString("PURCHASE_OFFLINE"), null, Core.Service.GetLocalisedString("OK"), true);
				}
				else
				{
					Core.Env.Reporting.Event(ReportingEvents.PurchaseGoldFailed, ReportingArgs.GoldPackId, a_pack.entityId, ReportingArgs.Error, error);
					TitleDialogueBox.Instance.ShowDialogueBox(Core.Service.GetLocalisedString("PURCHASE_FAIL"), null, Core.Service.GetLocalisedString("OK"), true);
				}
			});
		};

		if (Core.Service.Data.IAPManager.hasFetchedData)
		{
			doPurchase();
		}
		else
		{
			// If the fetch fails, nothing is bought and this code shows no message.
			Core.Service.Data.IAPManager.FetchPurchaseData(TitleDialogueBox.Instance, ok =>
			{
				if (ok)
				{
					doPurchase();
				}
			});
		}
	}
}
