/// <summary>
/// Identifies one page of a stock container by its container and page index.
/// </summary>
public struct StockPage
{
    public IStockContainer Container;
    public int PageIndex;
}
