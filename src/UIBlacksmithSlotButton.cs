/*
 * Drives one blacksmith identify slot through IdentificationManager, which holds the slot's data.
 * CheckState reads the manager, sets the icon, label and progress display, and returns the state
 * that is cached in m_slotState. A press acts on that cached state. Each action that changes the
 * slot commits the game state with the Blacksmith policy and then calls Refresh, so the cached
 * state and the display follow. Init hooks up the press handler, so presses do nothing until it
 * has run.
 */
using System;
using UnityEngine;
using MelviNex.DataEntities;
using MelviNex.GameState.Entities;
using MelviNex.Services.Data;
using SlotState = MelviNex.GameState.Entities.IdentifySlotData.SlotState;

/// <summary>
/// One identify slot of the blacksmith. An unidentified item is dropped on it from the stash; a press
/// unlocks a locked slot, hurries the item being identified or collects the identified item into the
/// stash. OnSlotFilled is raised when an item is put in the slot.
/// </summary>
public class UIBlacksmithSlotButton : MonoBehaviour
{
	[SerializeField]
	private UIButton			m_button;
	[SerializeField]
	private Icon				m_icon;
	[SerializeField]
	private SpriteText			m_text;
	[SerializeField]
	private UIProgressBar		m_progressBar;
	[SerializeField]
	private SpriteText			m_progressText;
	[SerializeField]
	private StockMenu			m_stash;

	private int					m_slot;
	/// <summary>
	/// Changes only when CheckState runs, either through Refresh or when Update sees identification
	/// finish.
	/// </summary>
	private SlotState			m_slotState;

	public event Action OnSlotFilled;

	private static IdentificationManager Manager
	{
		get { return Core.Service.Data.IdentificationManager; }
	}

	private string UnlockPurchaseId
	{
		// The id depends on the slot's purchase index from the manager; for example, index 2 gives
		// "unlockIdentifySlot2".
		get { return "unlockIdentifySlot" + Manager.GetPremiumPurchaseIndex(m_slot); }
	}

	public void Init(int a_slot)
	{
		m_button.SetValueChangedDelegate(OnButtonPressed);
		// Refresh runs CheckState, so the display is filled in at once.
		Refresh(a_slot);
	}

	public void Refresh(int a_slot)
	{
		m_slot = a_slot;
		m_slotState = CheckState();
	}

	/// <summary>
	/// Only the Identifying state updates per frame. The text shows the seconds remaining.
	/// </summary>
	private void Update()
	{
		if (m_slotState == SlotState.Identifying)
		{
			m_progressBar.Value = Manager.GetProgress(m_slot);
			// A null time remaining shows as 0.
			m_progressText.Text = (Manager.TimeRemaining(m_slot) ?? 0).ToString();
			if (Manager.IsIdentified(m_slot))
			{
				// Re-checking moves the slot to Identified. Update then stops polling, and the
				// next press collects the item instead of hurrying it.
				m_slotState = CheckState();
			}
		}
	}

	private SlotState CheckState()
	{
		ItemData item = Manager.GetItem(m_slot);
		// The icon is set before the state is chosen, so it shows the slot's item in every state
		// and is cleared when there is no item.
		m_icon.IconType = item != null ? item.icon.entity : null;
		// The checks run in order: locked, then available, then identified. Anything else is
		// treated as Identifying.
		if (Manager.IsLocked(m_slot))
		{
			m_text.Text = Core.Service.GetLocalisedString("UNLOCK");
			m_progressBar.Value = 0f;
			// Shows the price with group separators, for example 1500 as "1,500" in an English
			// culture.
			m_progressText.Text = Core.Env.DataSet.Get<PremiumPurchaseType>(UnlockPurchaseId).goldValue.Value.ToString("N0");
			return SlotState.Locked;
		}
		else if (Manager.IsAvailable(m_slot))
		{
			m_text.Text = Core.Service.GetLocalisedString("IDENTIFY_SLOT_EMPTY");
			m_progressBar.Value = 0f;
			m_progressText.Text = string.Empty;
			return SlotState.Available;
		}
		else if (Manager.IsIdentified(m_slot))
		{
			m_text.Text = Core.Service.GetLocalisedString("IDENTIFY_SLOT_COLLECT");
			m_progressBar.Value = 1f;
			m_progressText.Text = string.Empty;
			return SlotState.Identified;
		}
		else
		{
			m_text.Text = Core.Service.GetLocalisedString("WAITING");
			// The progress bar and text are left as they were; Update fills them each frame in
			// this state.
			return SlotState.Identifying;
		}
	}

	private void OnButtonPressed(IUIObject a_obj)
	{
		// Available has no case, so pressing an empty slot does nothing; only a drop fills it.
		switch (m_slotState)
		{
		case SlotState.Locked:
			LockedAction();
			break;
		case SlotState.Identifying:
			IdentifyingAction();
			break;
		case SlotState.Identified:
			IdentifiedAction();
			break;
		}
	}

	/// <summary>
	/// An unidentified item dropped from the stash goes into an available slot and leaves the stash.
	/// </summary>
	private void OnEZDragDrop(EZDragDropParams a_params)
	{
		if (a_params.evt != EZDragDropEvent.Dropped)
		{
			return;
		}
		StockItemDragDrop dragDrop = a_params.dragObj.gameObject.GetComponent<StockItemDragDrop>();
		// Items dragged from any container other than this slot's stash menu are ignored.
		if (dragDrop == null || dragDrop.StockItem.Container != (IStockContainer)m_stash)
		{
			return;
		}
		StockItem stockItem = dragDrop.StockItem;
		ItemData item = m_stash.GetItemData(stockItem) as ItemData;
		// Identified items are refused. The stash redraw, commit and OnSlotFilled happen only when
		// the manager accepts the item.
		if (item != null && !item.isIdentified && Manager.SubmitFromStash(m_slot, item))
		{
			m_stash.Refresh(stockItem);
			Core.Service.Data.GameState.Commit(CommitPolicyType.Blacksmith, null);
			Refresh(m_slot);
			if (OnSlotFilled != null)
			{
				OnSlotFilled();
			}
		}
	}

	private void LockedAction()
	{
		Core.Env.Reporting.Event(ReportingEvents.UnlockIdentifySlotPrompt);
		TitleDialogueBox.Instance.ShowDialogueBox(
			string.Format(Core.Service.GetLocalisedString("IDENTIFY_SLOT_LOCKED"), Core.Env.DataSet.Get<PremiumPurchaseType>(UnlockPurchaseId).goldValue.Value.ToString("N0")),
			UnlockConfirm,
			Core.Service.GetLocalisedString("UNLOCK"),
			() => Core.Env.Reporting.Event(ReportingEvents.UnlockIdentifySlotCancelled),
			Core.Service.GetLocalisedString("CANCEL"),
			false
		);
	}

	private void UnlockConfirm()
	{
		// Pays from Player.Wallet, which is null when no player exists.
		PurchaseResult result = Core.Service.Data.StoreService.Purchase(Core.Env.DataSet.Get<PremiumPurchaseType>(UnlockPurchaseId), Player.Wallet);
		if (result == PurchaseResult.Success)
		{
			Core.Env.Reporting.Event(ReportingEvents.UnlockIdentifySlotSuccessful);
			Manager.UnlockSlot(m_slot);
			Core.Service.Data.GameState.Commit(CommitPolicyType.Blacksmith, null);
			Refresh(m_slot);
		}
		else if (result == PurchaseResult.NotEnoughFunds)
		{
			Core.Env.Reporting.Event(ReportingEvents.UnlockIdentifySlotNotEnoughFunds);
			GoldCurrencyPackMenu.Instance.ShowInsufficentGoldPrompt(() => Core.Env.Reporting.Event(ReportingEvents.UnlockIdentifySlotCancelled));
		}
		else
		{
			Core.Env.Reporting.Event(ReportingEvents.UnlockIdentifySlotFailed);
			// Any other result is shown by its enum name after the error text.
			TitleDialogueBox.Instance.ShowDialogueBox(Core.Service.GetLocalisedString("PURCHASE_ERROR") + " - " + result, null, Core.Service.GetLocalisedString("OK"), false);
		}
	}

	/// <summary>
	/// Below freeIdentifyHurryThreshold seconds the hurry is free; else it costs the slot's hurry gold.
	/// </summary>
	private void IdentifyingAction()
	{
		int timeRemaining = Manager.TimeRemaining(m_slot) ?? 0;
		// For example, with a threshold of 60, a slot with 45 seconds left gets the free dialog,
		// and one with 60 seconds left gets the gold dialog.
		if (timeRemaining < GameProperties.Instance.item.freeIdentifyHurryThreshold)
		{
			TitleDialogueBox.Instance.ShowDialogueBox(
				string.Format(Core.Service.GetLocalisedString("IDENTIFY_FREE_HURRY_DIALOGUE_BOX"), Manager.GetItem(m_slot).name),
				Hurry,
				Core.Service.GetLocalisedString("SUMMONS_HURRY"),
				null,
				Core.Service.GetLocalisedString("CANCEL"),
				false
			);
		}
		else
		{
			// Seconds are rounded up to whole minutes: 61 seconds shows as 2 minutes, and 120
			// seconds also shows as 2.
			string time = Mathf.CeilToInt((float)TimeSpan.FromSeconds(timeRemaining).TotalMinutes) + " " + Core.Service.GetLocalisedString("MINUTES").ToLower();
			TitleDialogueBox.Instance.ShowDialogueBox(
				string.Format(Core.Service.GetLocalisedString("IDENTIFY_HURRY_DIALOGUE_BOX"), Manager.GetItem(m_slot).name, time, (Manager.HurryGold(m_slot) ?? 0).ToString("N0")),
				HurryGoldConfirm,
				Core.Service.GetLocalisedString("SUMMONS_HURRY"),
				null,
				Core.Service.GetLocalisedString("CANCEL"),
				false
			);
		}
	}

	private void HurryGoldConfirm()
	{
		CharacterData character = Core.Service.Data.GameState.Profile.activeCharacter;
		int cost = Manager.HurryGold(m_slot) ?? 0;
		// The cost is checked against the active character's gold in the profile, not against
		// Player.Wallet as UnlockConfirm uses.
		if (character.gold < cost)
		{
			GoldCurrencyPackMenu.Instance.ShowInsufficentGoldPrompt(null);
			return;
		}
		// The gold is taken before Hurry, so the commit in Hurry includes the deduction.
		character.gold -= cost;
		Hurry();
	}

	private void Hurry()
	{
		Manager.GetSlot(m_slot).HurryIdentify();
		Core.Service.Data.GameState.Commit(CommitPolicyType.Blacksmith, null);
		Refresh(m_slot);
	}

	private void IdentifiedAction()
	{
		// A null result means the item was not collected; it stays in the slot and the stash-full
		// message is shown.
		if (Manager.CollectIntoStash(m_slot) == null)
		{
			TitleDialogueBox.Instance.ShowDialogueBox(Core.Service.GetLocalisedString("IDENTIFY_STASH_FULL"), null, Core.Service.GetLocalisedString("OK"), false);
			return;
		}
		// The whole stash is redrawn, since which stash slot took the item is not known here.
		m_stash.Refresh();
		Core.Service.Data.GameState.Commit(CommitPolicyType.Blacksmith, null);
		Refresh(m_slot);
	}
}
