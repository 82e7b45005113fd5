using System;
using UnityEngine;
using MelviNex.GameState.Entities;

/// <summary>
/// A friend's mailbox: a stock container with one always empty slot. An item moved or dropped into
/// it is mailed to the friend (StockUtils.OnMove, StockMenuItemDragDrop), and leaves the sender
/// once the mail is sent.
/// </summary>
public class Mailbox : MonoBehaviour, IStockContainer
{
	[SerializeField] private StockMenuItem m_menuItem;

	private FriendData m_friendData;
	private StockManager m_stockManager;

	public FriendData FriendData
	{
		get { return m_friendData; }
	}

	public StockManager Manager
	{
		get { return m_stockManager; }
	}

	public bool IsPlayerOwned
	{
		get { return false; }
	}

	public void Init(FriendData a_friendData, StockManager a_stockManager)
	{
		m_friendData = a_friendData;
		m_stockManager = a_stockManager;
		m_menuItem.StockItem = new StockItem { Container = this };
	}

	public void Refresh()
	{
		m_menuItem.Item = null;
	}

	public void Refresh(StockPage a_page)
	{
		Refresh();
	}

	public void Refresh(StockItem a_item)
	{
		Refresh();
	}

	public void OnInput(StockPage a_page)
	{
		throw new NotSupportedException();
	}

	/// <summary>
	/// The slot is always empty, so a tap only clears the item selection.
	/// </summary>
	public void OnInput(StockItem a_item)
	{
		m_stockManager.ItemSelection = new StockItemSelection();
	}

	public object GetItemData(StockItem a_item)
	{
		return null;
	}

	public bool CanTakeStockFrom(StockItem a_from, StockItem a_to)
	{
		return a_from.Container.IsPlayerOwned && a_from.Container.GetItemData(a_from) is ItemData;
	}

	public bool CanGiveStockTo(StockItem a_from, StockItem a_to)
	{
		return false;
	}

	public bool CanMoveStockFrom(StockItem a_from, StockItem a_to)
	{
		return true;
	}

	public bool CanMoveStockTo(StockItem a_from, StockItem a_to)
	{
		return false;
	}

	public bool CanSwapStockFrom(StockItem a_from, StockItem a_to)
	{
		return false;
	}

	public bool CanSwapStockTo(StockItem a_from, StockItem a_to)
	{
		return false;
	}

	/// <summary>
	/// The item has already been mailed, so nothing is kept here.
	/// </summary>
	public StockItem TakeStockFrom(StockItem a_from, StockItem a_to, StockTransaction a_transaction)
	{
		return a_to;
	}

	public void GiveStockTo(StockItem a_from, StockItem a_to, StockTransaction a_transaction)
	{
		throw new NotSupportedException();
	}

	public StockOperation? GetStockOperation(StockOperationType a_opType, StockItem a_item)
	{
		return StockUtils.GetStockOperationDefault(this, a_opType, a_item);
	}

	public string GetStockOperationLabel(StockOperationType a_opType, StockItem a_item)
	{
		return StockUtils.GetStockOperationLabelDefault(this, a_opType, a_item);
	}

	public StockItem? FindStockDestination(StockItem a_item)
	{
		return new StockItem { Container = this };
	}
}
