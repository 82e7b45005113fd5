/*
 * Serves a stash as a paged, player-owned stock source for a stock menu. The stash it reads comes
 * from the in-game player inventory, the profile bank or the active character. Reads go straight
 * to the live stash. Moves go through a per-transaction TransactionItem: it stages a copy, removes
 * and adds items in that copy, and writes it back only when the transaction is applied. Because a
 * stock manager removes before it adds, a swap inside one stash frees its slots in the staged copy
 * first.
 */
using MelviNex;
using MelviNex.GameState;
using MelviNex.GameState.Entities;
using System;
using System.Collections.Generic;
using UnityEngine;

public class StashStockDataSource : StockDataSource
{
	[SerializeField]
	private TintCondition m_tintCondition = TintCondition.None;

	[SerializeField]
	private bool m_useInGameStash = false;
	
	[SerializeField]
	private bool m_useBank = false;
	
	/// <summary>
	/// Chooses which items UpdateItem tints; None leaves the menu item's Tint untouched.
	/// </summary>
	public enum TintCondition
	{
		None,
		Unidentified,
		Equipable
	}
	
	/// <summary>
	/// Stages edits for one stash during one StockTransaction, so that several removes and adds
	/// land together on Apply.
	/// </summary>
	public class TransactionItem : IStockTransactionItem
	{
		private StashData m_targetStash;
		private StashData m_stagedStash = new StashData();
		
		/// <summary>
		/// The staged stash starts with initial values and then takes on the target's unlocked
		/// pages and slot items, so edits never touch the live stash before Apply.
		/// </summary>
		public TransactionItem( StashData a_stashData )
		{
			m_targetStash = a_stashData;
			m_stagedStash.SetInitValues();
			CopyTo( m_targetStash, m_stagedStash );
		}

		/// <summary>
		/// Places the item at the requested slot if the staged stash has it free. Otherwise it uses
		/// the first free slot on the same page, and then any free slot in the stash. For example,
		/// if page 1 slot 4 is taken, it tries page 1 first and then the whole stash.
		/// </summary>
		public StockItem Add( StockItem a_to, ItemData a_item )
		{
			int pageIndex = a_to.PageIndex;
			int itemIndex = a_to.ItemIndex;
			
			if( !m_stagedStash.isSlotEmpty( pageIndex, itemIndex ) )
			{
				itemIndex = m_stagedStash.FindFreeSlotIndex( pageIndex );
				if( itemIndex == -1 )
				{
					m_stagedStash.FindFreeSlotIndex( out pageIndex, out itemIndex );
				}
			}
			
			// When every fallback has failed, Add rejects the item, so this throws and the
			// transaction is never applied.
			if( !m_stagedStash.Add( a_item, pageIndex, itemIndex ) )
			{
				throw new InvalidOperationException( "No free stash slot for the item." );
			}
			
			// The returned slot can differ from a_to, so callers use it to select where the item
			// actually landed.
			return new StockItem()
			{
				Container = a_to.Container,
				PageIndex = pageIndex,
				ItemIndex = itemIndex
			};
		}

		public void Remove( int a_pageIndex, int a_itemIndex )
		{
			m_stagedStash.Remove( a_pageIndex, a_itemIndex );
		}

		public object Owner
		{
			get; set;
		}

		/// <summary>
		/// Writes the staged slots back to the target stash, then increments the profile
		/// transaction token.
		/// </summary>
		public void Apply()
		{
			CopyTo( m_stagedStash, m_targetStash );
			Profile.transactionToken++;
		}

		/// <summary>
		/// Pages only ever get unlocked here, never relocked; after that, every slot's item on
		/// every page is assigned across.
		/// </summary>
		private void CopyTo( StashData a_from, StashData a_to )
		{
			for( int pageIndex = 0; pageIndex < StashData.NumPages; pageIndex++ )
			{
				if( a_from.GetPage( pageIndex ).isUnlocked && !a_to.GetPage( pageIndex ).isUnlocked )
				{
					a_to.GetPage( pageIndex ).Unlock();
				}

				for( int itemIndex = 0; itemIndex < StashPageData.PageSize; itemIndex++ )
				{
					StashSlotData fromSlot = a_from.GetSlot( pageIndex, itemIndex );
					StashSlotData toSlot = a_to.GetSlot( pageIndex, itemIndex );

					toSlot.item = fromSlot.item;
				}
			}
		}
	}
	
	public override bool IsPlayerOwned
	{
		get { return true; }
	}

	public override int NumberOfPages
	{
		get { return StashData.NumPages; }
	}

	public override int NumberOfItemsPerPage
	{
		get { return StashPageData.PageSize; }
	}
	
	private static PlayerProfile Profile
	{
		get { return Core.Service.Data.GameState.Profile; }
	}
	
	private static CharacterData CharacterData
	{
		get { return Profile.activeCharacter; }
	}
	
	public StashData StashData
	{
		// The in-game stash takes priority over the bank, and the bank over the active character's
		// stash.
		get { return m_useInGameStash ? Player.Instance.Inventory.Stash : m_useBank ? Profile.bank : CharacterData.stash; }
	}
	
	public bool UseBank
	{
		get { return m_useBank; }
	}
	
	/// <summary>
	/// Keeps one TransactionItem per data source per transaction, found by Owner. A remove and a
	/// later add in the same transaction then share one staged stash.
	/// </summary>
	private TransactionItem GetCreateTransactionItem( StockTransaction a_transaction )
	{
		TransactionItem transactionItem = a_transaction.GetItem( this ) as TransactionItem;
		if( transactionItem == null )
		{
			transactionItem = new TransactionItem( StashData );
			transactionItem.Owner = this;
			a_transaction.AddItem( transactionItem );
		}
		return transactionItem;
	}
	
	/// <summary>
	/// Returns null when no stash is available, so that callers can show an empty or locked state.
	/// </summary>
	private StashPageData GetStashPageData( int a_pageIndex )
	{
		var stashData = StashData;
		return stashData != null ? stashData.GetPage( a_pageIndex ) : null;
	}
	
	private StashSlotData GetStashSlotData( int a_pageIndex, int a_itemIndex )
	{
		var stashData = StashData;
		return stashData != null ? stashData.GetSlot( a_pageIndex, a_itemIndex ) : null;
	}
	
	/// <summary>
	/// Returns the first non-null page that is still locked, or -1 when every page is unlocked.
	/// </summary>
	public int GetNextLockedPageIndex()
	{
		var stashData = StashData;
		for( int pageIndex = 0; pageIndex < stashData.pages.Count; pageIndex++ )
		{
			var page = stashData.pages[pageIndex];
			if( page != null && !page.isUnlocked )
			{
				return pageIndex;
			}
		}

		return -1;
	}

	public override void UpdatePage( StockMenuPage a_page )
	{
		StashPageData pageData = GetStashPageData( a_page.StockPage.PageIndex );

		// Page names are one-based: page index 0 is shown as "1".
		a_page.Name = ( a_page.StockPage.PageIndex + 1 ).ToString();
		a_page.Unlocked = pageData != null ? pageData.isUnlocked : false;
	}

	public override void UpdateItem( StockMenuItem a_item )
	{
		ItemData item = GetItemData( a_item.StockItem ) as ItemData;
		a_item.Item = item;
		
		switch( m_tintCondition )
		{
		case TintCondition.Unidentified:
			a_item.Tint = ( item != null && !item.isIdentified );
			break;

		case TintCondition.Equipable:
			a_item.Tint = ( item != null && CharacterData.CanEquip( item ) );
			break;
		}
	}
	
	public override object GetItemData( StockItem a_item )
	{
		StashSlotData slotData = GetStashSlotData( a_item.PageIndex, a_item.ItemIndex );
		return slotData != null ? slotData.item : null;
	}
	
	/// <summary>
	/// A take is accepted when it can be a swap, or when the stash still has a free slot.
	/// </summary>
	public override bool CanTakeStockFrom( StockItem a_from, StockItem a_to )
	{
		return CanSwapStockFrom( a_from, a_to ) || !StashData.isFull;
	}

	public override bool CanGiveStockTo( StockItem a_from, StockItem a_to )
	{
		return true;
	}

	public override bool CanMoveStockFrom( StockItem a_from, StockItem a_to )
	{
		return true;
	}

	public override bool CanMoveStockTo( StockItem a_from, StockItem a_to )
	{
		return true;
	}

	/// <summary>
	/// Across containers, the source container decides. Within one container, a swap needs the same
	/// page and a different slot: page 0 slot 3 to page 0 slot 5 passes, while page 0 to page 1
	/// does not.
	/// </summary>
	public override bool CanSwapStockFrom( StockItem a_from, StockItem a_to )
	{
		if( a_from.Container != a_to.Container )
		{
			return a_from.Container.CanSwapStockTo( a_from, a_to );
		}

		return a_from.Container == a_to.Container && a_from.PageIndex == a_to.PageIndex && a_from.ItemIndex != a_to.ItemIndex;
	}

	public override bool CanSwapStockTo( StockItem a_from, StockItem a_to )
	{
		return true;
	}

	public override StockItem TakeStockFrom( StockItem a_from, StockItem a_to, StockTransaction a_transaction )
	{
		TransactionItem transactionItem = GetCreateTransactionItem( a_transaction );
		ItemData item = a_from.Container.GetItemData( a_from ) as ItemData;
		// Only items that come from a menu backed by a shop source are cloned; other items are
		// added as they are.
		if( a_from.Container is StockMenu )
		{
			StockMenu menu = a_from.Container as StockMenu;
			if( menu.DataSource is ShopStockDataSource )
			{
				//Clone 'cause we are removing it from the shop container and adding it to this container ;
				ItemData clonedItem = Core.Env.DataSet.Clone( item ) as ItemData;
				clonedItem.goldValue = item.goldValue; //retain any gold value changes from the source
				clonedItem.identUTCTicks = item.identUTCTicks;
				item = clonedItem;
			}
		}
		// The add goes into the staged stash, and the result is the slot actually used.
		return transactionItem.Add( a_to, item );
	}

	public override void GiveStockTo( StockItem a_from, StockItem a_to, StockTransaction a_transaction )
	{
		TransactionItem transactionItem = GetCreateTransactionItem( a_transaction );
		// Only the staged copy loses the item; the live stash changes on Apply.
		transactionItem.Remove( a_from.PageIndex, a_from.ItemIndex );
	}
	
	public override StockItem? FindStockDestination( StockItem a_item )
	{
		int pageIndex;
		int itemIndex;
		
		// The destination is the first free slot in the whole stash, in this source's parent menu;
		// the result is null when the stash is full.
		if( StashData.FindFreeSlotIndex( out pageIndex, out itemIndex ) )
		{
			return new StockItem()
			{
				Container = StockMenu,
				PageIndex = pageIndex,
				ItemIndex = itemIndex
			};
		}
		
		return null;
	}

	public override StockOperation? GetStockOperation( StockOperationType a_opType, StockItem a_item )
	{
		// Drop is offered only while a player exists and the game is not in the post state; every
		// other case falls back to the default operation.
		if( a_opType == StockOperationType.Drop &&
			Player.Instance != null &&
			!( GameManager.Instance.ActiveGameState is GameState_Post ) )
		{
			return new StockOperation()
			{
				Type = a_opType,
				Label = GetStockOperationLabel( a_opType, a_item ),
				Operation = StockUtils.OnDrop
			};
		}
		
		return base.GetStockOperation( a_opType, a_item );
	}
}
