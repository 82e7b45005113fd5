/*
 * Groups staged changes, one per owner, so that several container edits are committed together.
 * Changes are found by reference comparison of Owner and applied in the order they were added.
 */
using System.Collections.Generic;

public class StockTransaction
{
	private List<IStockTransactionItem> m_transactionItems = new List<IStockTransactionItem>();
	
	public IStockTransactionItem GetItem( object a_owner )
	{
		foreach( var item in m_transactionItems )
		{
			if( item.Owner == a_owner )
			{
				return item;
			}
		}
		return null;
	}

	public void AddItem( IStockTransactionItem a_item )
	{
		m_transactionItems.Add( a_item );
	}
	
	public void Apply()
	{
		foreach( var item in m_transactionItems )
		{
			item.Apply();
		}
	}
}
