/*
 * Builds a paged grid of stock slots as Unity objects and hands all content and transfer rules to
 * a data source. CreateStock creates one page object per data-source page, but only when a page
 * prefab is set. It also creates one set of item slots that is reused for every page. Changing
 * page re-points each slot at the new page index and asks the data source to refill it. Page and
 * item selection are written to the shared manager, and locked stash pages lead to a gold purchase
 * prompt. OnDisable destroys everything, so CreateStock has to run again before the menu is
 * usable.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class StockMenu :
	MonoBehaviour
	,IStockContainer
	,IStockMenu
{
	#region Serialize Fields
	/// <summary>
	/// Shared manager that records which menu, page and slot are currently selected.
	/// </summary>
	[SerializeField] private StockManager		m_manager;
	[SerializeField] private StockDataSource	m_dataSource;
	[SerializeField] private StockLayout		m_layout;
	[SerializeField] private StockMenuPage		m_pagePrefab;
	[SerializeField] private StockMenuItem		m_itemPrefab;
	
	[SerializeField] private TitleDialogueBox	m_dialogueBox;

	[SerializeField] private AudioSource		m_clickAudio;
	[SerializeField] private AudioSource		m_slotFillAudio;
	[SerializeField] private AudioSource		m_giveAudio;
	[SerializeField] private AudioSource		m_takeAudio;
	#endregion

	#region Fields
	/// <summary>
	/// Stays null until CreateStock, and stays null for good when no page prefab is set, which is
	/// why page code checks it for null.
	/// </summary>
	private List<StockMenuPage>	m_stockMenuPages;
	/// <summary>
	/// Holds one slot per item position on a page; the same slots show every page, and their
	/// StockItem carries the page index they currently display.
	/// </summary>
	private List<StockMenuItem>	m_stockMenuItems;
	/// <summary>
	/// Reset to 0 by CreateStock and changed by SelectPage or Refresh(StockPage).
	/// </summary>
	private int					m_currentPageIndex;
	#endregion

	#region Properties
	public StockDataSource	DataSource								{ get { return m_dataSource; } }
	public StockLayout		Layout									{ get { return m_layout; } }
	public int				CurrentPageIndex						{ get { return m_currentPageIndex; } }
	#endregion

	#region Monobehaviour Methods
	void OnDisable()
	{
		// Be care that StockManager OnDisable is executed before this OnDisable
		DestroyStock();
	}
	#endregion

	#region General Methods
	/// <summary>
	/// With a non-stash data source every index is accepted; with a stash source only an unlocked
	/// page is shown, and a locked page leaves the current page unchanged and may open a dialogue.
	/// </summary>
	public void SelectPage(int a_pageIndex)
	{
		StashStockDataSource stashStockDataSource = m_dataSource as StashStockDataSource;
		if( stashStockDataSource == null || stashStockDataSource.StashData.GetPage(a_pageIndex).isUnlocked )
		{
			// Page Selection
			m_currentPageIndex = a_pageIndex;
			// Each StockItem is rebuilt with the same container and slot index but the new page,
			// so slot 3 on page 0 becomes slot 3 on page 2.
			foreach( StockMenuItem stockMenuItem in m_stockMenuItems )
				stockMenuItem.StockItem = new StockItem() { Container = stockMenuItem.StockItem.Container, PageIndex = m_currentPageIndex, ItemIndex = stockMenuItem.StockItem.ItemIndex };
			UpdateData();
			Manager.PageSelection = new StockPageSelection() { Menu = this, PageIndex = m_currentPageIndex };

			// Item Selection
			if( Manager.ItemSelection.Menu == this || !Manager.ItemSelection.IsValid )
			{
				// Only a selection that this menu owns, or an empty one, is moved here, so a
				// selection held by another menu survives. The slot index is kept when it was
				// already on this page; otherwise it falls back to slot 0.
				int itemIndex = 0;
				if( Manager.ItemSelection.IsValid )
					if( Manager.ItemSelection.PageIndex == m_currentPageIndex )
						itemIndex = Manager.ItemSelection.ItemIndex;
				Manager.ItemSelection = new StockItemSelection() { Menu = this, PageIndex = m_currentPageIndex, ItemIndex = itemIndex };
			}
		}
		else
		{
			// The bank's last page gets its own message while only one class is unlocked.
			// Otherwise the purchase prompt appears only when the next locked index is above 0 and
			// a dialogue box is assigned.
			int nextLockedPageIndex = stashStockDataSource.GetNextLockedPageIndex();
			if( stashStockDataSource.UseBank && a_pageIndex == m_stockMenuPages.Count-1 &&
				Core.Service.Data.GameState.Profile.unlockedClasses.Count == 1 )
			{
				m_dialogueBox.ShowDialogueBox( Core.Service.GetLocalisedString("BANK_PAGE_LOCKED_CHARACTER"),
							null, Core.Service.GetLocalisedString("OK"), false );
			}
			// Check if we have hit the next critical part of the game (like unlockable pages)
			else if ( nextLockedPageIndex > 0 && m_dialogueBox != null )
			{
				Core.Env.Reporting.Event( ReportingEvents.UnlockStashPagePrompt );
				//We provide confirmation that you want to purchase the next page
				string purchaseType = (stashStockDataSource.UseBank ? "unlockBankPage" : "unlockStashPage") + stashStockDataSource.StashData.GetPremiumPurchaseIndex( a_pageIndex, stashStockDataSource.UseBank );
				// The price comes from the purchase type named by the prefix plus the requested
				// page's purchase index, formatted with group separators. The confirm callback,
				// PurchasePage, buys the next locked page, not necessarily a_pageIndex.
				m_dialogueBox.ShowDialogueBox( string.Format( Core.Service.GetLocalisedString( stashStockDataSource.UseBank ? "BANK_PAGE_LOCKED" : "STASH_PAGE_LOCKED" ), 
						Core.Env.DataSet.Get<MelviNex.DataEntities.PremiumPurchaseType>( purchaseType ).goldValue.Value.ToString("N0") ) ,
						PurchasePage, Core.Service.GetLocalisedString( "OK" ), null, Core.Service.GetLocalisedString("CANCEL"), false );
			}
		}
	}

	/// <summary>
	/// Sets both selections to this menu, which takes item selection away from any other menu.
	/// </summary>
	public void SelectItem(int a_itemIndex)
	{
		Manager.PageSelection = new StockPageSelection() { Menu = this, PageIndex = m_currentPageIndex };
		Manager.ItemSelection = new StockItemSelection() { Menu = this, PageIndex = m_currentPageIndex, ItemIndex = a_itemIndex };
	}

	public void CreateStock()
	{
		// The slots are created without a page index, and page 0 is the page the first selection
		// and data pass refer to.
		m_currentPageIndex = 0;
		if( m_pagePrefab != null )
		{
			m_stockMenuPages = new List<StockMenuPage>(m_dataSource.NumberOfPages);
			for(int i = 0; i < m_dataSource.NumberOfPages; ++i)
			{
				StockMenuPage stockMenuPage = Instantiate(m_pagePrefab) as StockMenuPage;
				// Each created object gets this menu's layer, including its children.
				UIPanelManager.SetLayerRecursively( stockMenuPage.gameObject, gameObject.layer );
				stockMenuPage.name = "StockMenuPage_" + i;
				stockMenuPage.StockPage = new StockPage() { Container = this, PageIndex = i };
				m_stockMenuPages.Add(stockMenuPage);
			}
		}

		m_stockMenuItems = new List<StockMenuItem>(m_dataSource.NumberOfItemsPerPage);
		for(int i = 0; i < m_dataSource.NumberOfItemsPerPage; ++i)
		{
			StockMenuItem stockMenuItem = Instantiate(m_itemPrefab) as StockMenuItem;
			UIPanelManager.SetLayerRecursively( stockMenuItem.gameObject, gameObject.layer );
			stockMenuItem.name = "StockMenuItem_" + i;
			stockMenuItem.StockItem = new StockItem() { Container = this, ItemIndex = i };
			if( m_clickAudio != null )
				stockMenuItem.UIButton.soundOnClick = m_clickAudio;
			m_stockMenuItems.Add(stockMenuItem);
		}
		
		// Layout is applied before the data source fills the slots.
		UpdateLayout();
		UpdateData();
		
		// Item Selection
		Manager.PageSelection = new StockPageSelection() { Menu = this, PageIndex = m_currentPageIndex };
	}

	/// <summary>
	/// Both lists are emptied but not set to null, so later loops and null checks see zero entries.
	/// </summary>
	private void DestroyStock()
	{
		if( m_stockMenuPages != null )
		{
			foreach(StockMenuPage stockMenuPage in m_stockMenuPages)
				Destroy(stockMenuPage.gameObject);
			m_stockMenuPages.Clear();
		}
		
		if( m_stockMenuItems != null )
		{
			foreach(StockMenuItem stockMenuItem in m_stockMenuItems)
				Destroy(stockMenuItem.gameObject);
			m_stockMenuItems.Clear();
		}
	}

	private void UpdateLayout()
	{
		// Both loops are bounded by the data source's counts, not by the list sizes, so the lists
		// must still hold as many entries as CreateStock created.
		if( m_stockMenuPages != null )
			for(int i = 0; i < m_dataSource.NumberOfPages; ++i)
				m_layout.UpdatePage( m_stockMenuPages[i] );
		
		for(int i = 0; i < m_dataSource.NumberOfItemsPerPage; ++i)
			m_layout.UpdateItem( m_stockMenuItems[i] );
	}

	private void UpdateData()
	{		
		if( m_stockMenuPages != null )
			for(int i = 0; i < m_dataSource.NumberOfPages; ++i)
				m_dataSource.UpdatePage( m_stockMenuPages[i] );
		
		for(int i = 0; i < m_dataSource.NumberOfItemsPerPage; ++i)
			m_dataSource.UpdateItem( m_stockMenuItems[i] );
	}

	/// <summary>
	/// Casts the data source to a stash source and buys the next locked page. The page number
	/// passed to Unlock and shown to the player is one-based, so index 2 is reported as page 3.
	/// </summary>
	private void PurchasePage()
	{
		StashStockDataSource stashStockDataSource = m_dataSource as StashStockDataSource;
		int nextLockedPageIndex = stashStockDataSource.GetNextLockedPageIndex();
		MelviNex.GameState.Entities.StashPageData pageData = stashStockDataSource.StashData.GetPage(nextLockedPageIndex);
		if( !pageData.isUnlocked )
		{
			string purchaseType = (stashStockDataSource.UseBank ? "unlockBankPage" : "unlockStashPage") + stashStockDataSource.StashData.GetPremiumPurchaseIndex( nextLockedPageIndex, stashStockDataSource.UseBank );
			MelviNex.DataEntities.PurchaseResult result = Core.Service.Data.StoreService.Purchase(
					Core.Env.DataSet.Get<MelviNex.DataEntities.PremiumPurchaseType>( purchaseType ),
					Player.Wallet
					);
			// Unlock the page if we successfully make the purchase
			if ( result == MelviNex.DataEntities.PurchaseResult.Success )
			{
				// Refresh afterwards refills the slots so the newly unlocked page shows its slots.
				pageData.Unlock( nextLockedPageIndex + 1 );
				// Provide a confirmation that the stash page was unlocked
				if( m_dialogueBox != null )
					m_dialogueBox.ShowDialogueBox( string.Format( Core.Service.GetLocalisedString( stashStockDataSource.UseBank ? "BANK_PAGE_UNLOCKED" : "STASH_PAGE_UNLOCKED" ), nextLockedPageIndex + 1 ),
						null, Core.Service.GetLocalisedString( "OK" ), false );
 
				//refresh the display to show the slots for the page
				Refresh();
			}
			else if (result == MelviNex.DataEntities.PurchaseResult.NotEnoughFunds)
			{
				//if we failed because we didn't have enough money, tell the player this
				m_dialogueBox.ShowDialogueBox(Core.Service.GetLocalisedString("ITEM_RESTRICTION_FUNDS"),
							null, Core.Service.GetLocalisedString("OK"), false);
			}
			else
			{
				// Purchase failed, inform the player
				Core.Env.Logger.LogError( result );
				// The result enum is appended to the message using its name.
				m_dialogueBox.ShowDialogueBox( Core.Service.GetLocalisedString("PURCHASE_ERROR") + " - " + result,
						null, Core.Service.GetLocalisedString( "OK" ), false );
			}
		}
	}
	#endregion

	#region IStockMenu
	public StockManager Manager		{ get { return m_manager; } }
	public bool			IsPlayerOwned	{ get { return m_dataSource.IsPlayerOwned; } }
	#endregion

	#region IStockContainer
	/// <summary>
	/// Refills every page and slot from the data source without changing the current page or the
	/// selection.
	/// </summary>
	public void Refresh()
	{
		UpdateData();
	}

	/// <summary>
	/// Re-points the slots the same way SelectPage does, but skips the lock check and leaves the
	/// manager's selections alone.
	/// </summary>
	public void Refresh(StockPage a_page)
	{
		m_currentPageIndex = a_page.PageIndex;
		foreach( StockMenuItem stockMenuItem in m_stockMenuItems )
			stockMenuItem.StockItem = new StockItem() { Container = stockMenuItem.StockItem.Container, PageIndex = m_currentPageIndex, ItemIndex = stockMenuItem.StockItem.ItemIndex };
		UpdateData();
	}

	public void Refresh(StockItem a_item)
	{
		// Only the slot at the item's index is refreshed; an index past the end finds no slot and
		// nothing happens.
		StockMenuItem stockMenuItem = GetMenuItem(a_item.ItemIndex);
		if( stockMenuItem != null )
			m_dataSource.UpdateItem(stockMenuItem);
	}

	public void OnInput(StockPage a_page)
	{
		SelectPage(a_page.PageIndex);
	}

	public void OnInput(StockItem a_item)
	{
		SelectItem(a_item.ItemIndex);
	}

	public object GetItemData(StockItem a_item)
	{
		return m_dataSource.GetItemData(a_item);
	}
	
	public bool CanTakeStockFrom(StockItem a_from, StockItem a_to)
	{
		return m_dataSource.CanTakeStockFrom(a_from, a_to);
	}
	
	public bool CanGiveStockTo(StockItem a_from, StockItem a_to)
	{
		return m_dataSource.CanGiveStockTo(a_from, a_to);
	}
	
	public bool CanMoveStockFrom(StockItem a_from, StockItem a_to)
	{
		return m_dataSource.CanMoveStockFrom(a_from, a_to);
	}
	
	public bool CanMoveStockTo(StockItem a_from, StockItem a_to)
	{
		return m_dataSource.CanMoveStockTo(a_from, a_to);
	}
	
	public bool CanSwapStockFrom(StockItem a_from, StockItem a_to)
	{
		return m_dataSource.CanSwapStockFrom(a_from, a_to);
	}
	
	public bool CanSwapStockTo(StockItem a_from, StockItem a_to)
	{
		return m_dataSource.CanSwapStockTo(a_from, a_to);
	}
	
	public StockItem TakeStockFrom(StockItem a_from, StockItem a_to, StockTransaction a_transaction)
	{
		// The take sound plays when the stock comes from another container, and the slot-fill
		// sound plays when it moves within this menu.
		if( a_from.Container != this && m_takeAudio != null )
			m_takeAudio.Play();
		else if( a_from.Container == this && m_slotFillAudio != null )
			m_slotFillAudio.Play();
		return m_dataSource.TakeStockFrom(a_from, a_to, a_transaction);
	}
	
	public void GiveStockTo(StockItem a_from, StockItem a_to, StockTransaction a_transaction)
	{
		// The give sound plays only when the destination is another container.
		if( a_to.Container != this && m_giveAudio != null )
			m_giveAudio.Play();
		m_dataSource.GiveStockTo(a_from, a_to, a_transaction);
	}

	public StockOperation? GetStockOperation(StockOperationType a_opType, StockItem a_item)
	{
		return m_dataSource.GetStockOperation(a_opType, a_item);
	}
	
	public string GetStockOperationLabel(StockOperationType a_opType, StockItem a_item)
	{
		return m_dataSource.GetStockOperationLabel(a_opType, a_item);
	}
	
	public StockItem? FindStockDestination(StockItem a_item)
	{
		return m_dataSource.FindStockDestination(a_item);
	}

	public StockMenuPage GetMenuPage(int a_pageIndex)
	{
		// Returns null when no page objects exist or the index is past the end.
		if( m_stockMenuPages != null && a_pageIndex < m_stockMenuPages.Count )
			return m_stockMenuPages[a_pageIndex];
		return null;
	}

	public StockMenuItem GetMenuItem(int a_itemIndex)
	{
		if( a_itemIndex < m_stockMenuItems.Count )
			return m_stockMenuItems[a_itemIndex];
		return null;
	}

	/// <summary>
	/// Refills a single slot object directly through the data source.
	/// </summary>
	public void UpdateMenuItem(StockMenuItem a_menuItem)
	{
		DataSource.UpdateItem(a_menuItem);
	}
	#endregion
}
