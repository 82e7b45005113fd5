/*
 * Defines the contract a stock menu uses to show and move items through a data source component. A
 * data source must be a child of that menu, because the StockMenu property looks the menu up on
 * the parent transform on every access. A move asks the Can* checks first, then calls
 * TakeStockFrom and GiveStockTo with a shared StockTransaction that is applied afterwards.
 * Operations and their labels default to StockUtils, unless a subclass overrides them.
 */
using UnityEngine;

public abstract class StockDataSource : MonoBehaviour
{
	protected StockMenu StockMenu
	{
		get { return transform.parent.GetComponent<StockMenu>(); }
	}
	
	public abstract bool IsPlayerOwned
	{
		get;
	}

	public abstract int NumberOfPages
	{
		get;
	}

	public abstract int NumberOfItemsPerPage
	{
		get;
	}

	public abstract void UpdatePage( StockMenuPage a_page );
	public abstract void UpdateItem( StockMenuItem a_item );
	public abstract object GetItemData( StockItem a_item );

	/// <summary>
	/// Take and Give act on the receiving and the sending container; Move and Swap decide whether
	/// the source is emptied and whether the target's item goes back.
	/// </summary>
	public abstract bool CanTakeStockFrom( StockItem a_from, StockItem a_to );
	public abstract bool CanGiveStockTo( StockItem a_from, StockItem a_to );
	public abstract bool CanMoveStockFrom( StockItem a_from, StockItem a_to );
	public abstract bool CanMoveStockTo( StockItem a_from, StockItem a_to );
	public abstract bool CanSwapStockFrom( StockItem a_from, StockItem a_to );
	public abstract bool CanSwapStockTo( StockItem a_from, StockItem a_to );

	/// <summary>
	/// Returns the slot that actually received the item, which may differ from a_to.
	/// </summary>
	public abstract StockItem TakeStockFrom( StockItem a_from, StockItem a_to, StockTransaction a_transaction );
	public abstract void GiveStockTo( StockItem a_from, StockItem a_to, StockTransaction a_transaction ); //null for delete

	/// <summary>
	/// Returns null when this source has no slot that could receive the item.
	/// </summary>
	public abstract StockItem? FindStockDestination( StockItem a_item );

	public virtual StockOperation? GetStockOperation( StockOperationType a_opType, StockItem a_item )
	{
		return StockUtils.GetStockOperationDefault( StockMenu, a_opType, a_item );
	}

	public virtual string GetStockOperationLabel( StockOperationType a_opType, StockItem a_item )
	{
		return StockUtils.GetStockOperationLabelDefault( StockMenu, a_opType, a_item );
	}
}
