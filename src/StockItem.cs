/// <summary>
/// Addresses one slot by container, page and slot; IsEmpty needs a valid container.
/// </summary>
public struct StockItem
{
	public IStockContainer Container;
	public int PageIndex;
	public int ItemIndex;

	public static StockItem Empty
	{
		get { return new StockItem(); }
	}

	public bool IsValid
	{
		get { return Container != null; }
	}

	public bool IsEmpty
	{
		get { return ( Container.GetItemData( this ) == null ); }
	}
}
