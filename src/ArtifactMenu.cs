using System;
using System.Linq;
using UnityEngine;
using Core;
using MelviNex.DataEntities;
using MelviNex.DataEntities.Artifacts;

/// <summary>
/// Menu for the three artifact slots. The chosen slot is tracked through a stock selection instead
/// of stock pages and items, so most IStockContainer members are not supported.
/// </summary>
public class ArtifactMenu : MonoBehaviour, IStockContainer, IStockMenu
{
	[SerializeField]
	private StockManager 	m_stockManager = null;
	[SerializeField]
	private ArtifactButton	m_artifact1	= null;
	[SerializeField]
	private ArtifactButton	m_artifact2	= null;
	[SerializeField]
	private ArtifactButton	m_artifact3	= null;
	[SerializeField]
	private TitleDialogueBox m_dialogueBox = null;
		
	private ArtifactButton	m_button	= null;
	private ArtifactButton	m_selection	= null;

	/// <summary>
	/// Buttons are rebuilt on every enable, re-reading ownership from the profile.
	/// </summary>
	private void OnEnable()
	{
		InitButtons();
	}
	
	public void OnInputUnlock(ArtifactButton a_button)
	{
		if (m_selection != null)
		{
			m_selection.Select(false);
		}
		
		// The button stays in m_button until the dialogue is confirmed or cancelled. OnConfirm,
		// OnCancel and UpdateMenuItem all read it.
		m_button = a_button;
		
		m_selection = m_button;
		
		Core.Env.Reporting.Event(ReportingEvents.UnlockArtifactSlotPrompt, ReportingArgs.ArtifactId, m_button.ArtifactType.entityId);

		string locString = Core.Service.GetLocalisedString(m_button.ArtifactType.description);
		// Empty unless the artifact has a premium purchase. Otherwise it is a newline plus the
		// localised prompt formatted with the gold price.
		string purchaseString = (m_button.ArtifactType.premiumPurchase != null ? "\n" + String.Format(Core.Service.GetLocalisedString("ARTIFACT_PURCHASE_PROMPT"), m_button.ArtifactType.premiumPurchase.entity.goldValue) : String.Empty);
		
		// A custom action takes priority over a purchase. The third slot uses it to offer a friend
		// invite.
		if (m_button.CustomAction != null)
		{
			m_dialogueBox.ShowDialogueBox(locString, m_button.CustomAction, m_button.CustomActionString, OnCancel, m_button.CustomCancelString, false);
		}
		else if (m_button.ArtifactType.premiumPurchase != null)
		{
			m_dialogueBox.ShowDialogueBox(locString + purchaseString, OnConfirm, Core.Service.GetLocalisedString("YES"), OnCancel, Core.Service.GetLocalisedString("NO"), false);
		}
		else
		{
			// With neither a custom action nor a purchase, only an OK button is shown.
			m_dialogueBox.ShowDialogueBox(locString, OnConfirm, Core.Service.GetLocalisedString("OK"), false);
		}
		
		// Replaces the manager's selection only when this menu already owns it, and leaves another
		// menu's selection alone.
		if (Manager.ItemSelection.Menu == this)
		{
			Manager.ItemSelection = new StockItemSelection { Menu = this };
		}
		
		if (m_selection != null)
		{
			m_selection.Select(true);
		}
	}
	
	public void OnInputSelect(ArtifactButton a_button)
	{
		if (m_selection != null)
		{
			m_selection.Select(false);
		}
		
		m_button = a_button;
		
		m_selection = m_button;
		
		// Selecting an owned slot always takes over the manager's selection.
		Manager.ItemSelection = new StockItemSelection { Menu = this };
		
		if (m_selection != null)
		{
			m_selection.Select(true);
		}
	}

	private void InviteFriends()
	{
		TavernMenu.DoFriendInvite();
	}
	
	/// <summary>
	/// Each slot takes the first artifact type of its set. Indices 0, 1 and 2 match artifact1 to
	/// artifact3 in ArtifactButton.OnUnlock.
	/// </summary>
	private void InitButtons()
	{
		if (m_artifact1)
		{
			m_artifact1.Init(this, 0, Core.Env.DataSet.GetSet<SummonsArtifactType>().FirstOrDefault());
		}
			
		if (m_artifact2)
		{
			m_artifact2.Init(this, 1, Core.Env.DataSet.GetSet<ResurrectArtifactType>().FirstOrDefault());
		}

		if (m_artifact3)
		{
			m_artifact3.Init(this, 2, Core.Env.DataSet.GetSet<SocialArtifactType>().FirstOrDefault(), InviteFriends, Core.Service.GetLocalisedString("INVITE"), Core.Service.GetLocalisedString("CANCEL"));
		}
	}
	
	private void OnConfirm()
	{
		if (m_button.ArtifactType.premiumPurchase != null)
		{
			// The callback is bound to this button instance here, so clearing m_button right after
			// does not affect it.
			m_button.ArtifactType.OnUnlock(m_dialogueBox, m_button.OnUnlock);
		}

		m_button = null;
	}

	private void OnCancel()
	{
		Core.Env.Reporting.Event(ReportingEvents.UnlockArtifactSlotCancelled, ReportingArgs.ArtifactId, m_button.ArtifactType.entityId);
		
		m_button = null;
	}

	public StockMenuPage GetMenuPage(int a_pageIndex)
	{
		// These menu options have no pages.
		return null;
	}
	
	public StockMenuItem GetMenuItem(int a_itemIndex)
	{	
		// These menu options have no items.
		return null;
	}

	/// <summary>
	/// Requires m_button; it is null after a dialogue is confirmed or cancelled.
	/// </summary>
	public void UpdateMenuItem(StockMenuItem a_menuItem)
	{
		a_menuItem.Artifact = m_button.ArtifactData;
	}

	public StockManager Manager
	{
		get { return m_stockManager; }
	}

	public bool IsPlayerOwned
	{
		get { return false; }
	}

	public void Refresh()
	{
		// Update after the player's profile changes. (This menu is static for now.)
		throw new NotSupportedException();
	}
	
	public void Refresh(StockPage a_page)
	{
		// Update after a transaction with this specific page.
		throw new NotSupportedException();
	}
	
	public void Refresh(StockItem a_item)
	{
		// Update after a transaction with this specific item.
		throw new NotSupportedException();
	}
	
	public void OnInput(StockPage a_page)
	{
		// The player tapped on this page button.

		// This is the main interface entry-point for the player.
		// The menu can implement dialog and trigger further interfaces at this point.
		throw new NotSupportedException();
	}
	
	public void OnInput(StockItem a_item)
	{
		// The player tapped on this item button.

		// This is the main interface entry-point for the player.
		// The menu can implement dialog and trigger further interfaces at this point.
		throw new NotSupportedException();
	}
							
	public object GetItemData(StockItem a_item)
	{
		// Return some context info related to this item.
		throw new NotSupportedException();
	}

	public bool CanTakeStockFrom(StockItem a_from, StockItem a_to)
	{
		throw new NotSupportedException();
	}

	public bool CanGiveStockTo(StockItem a_from, StockItem a_to)
	{
		throw new NotSupportedException();
	}

	public bool CanMoveStockFrom(StockItem a_from, StockItem a_to)
	{
		throw new NotSupportedException();
	}

	public bool CanMoveStockTo(StockItem a_from, StockItem a_to)
	{
		throw new NotSupportedException();
	}
	
	public bool CanSwapStockFrom(StockItem a_from, StockItem a_to)
	{
		throw new NotSupportedException();
	}
	
	public bool CanSwapStockTo(StockItem a_from, StockItem a_to)
	{
		throw new NotSupportedException();
	}

	public StockItem TakeStockFrom(StockItem a_from, StockItem a_to, StockTransaction a_transaction)
	{
		throw new NotSupportedException();
	}
	
	public void GiveStockTo(StockItem a_from, StockItem a_to, StockTransaction a_transaction)
	{
		throw new NotSupportedException();
	}
	
	public StockOperation? GetStockOperation(StockOperationType a_opType, StockItem a_item)
	{
		// No good sample type in QQ mobile menus.
		// Because this is tied to StockItem custom actions, the fact that top-level StockItems cannot have custom actions is 
		// the reason that this entire menu uses the StockSelection approach (also tied to StockItem custom actions) to get
		// around this limitation.
		return null;
	}
	
	public string GetStockOperationLabel(StockOperationType a_opType, StockItem a_item)
	{
		// No good sample type in QQ mobile menus.
		return null;
	}
	
	public StockItem? FindStockDestination(StockItem a_item)
	{
		return null;
	}
}
