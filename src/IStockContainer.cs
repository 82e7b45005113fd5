/// <summary>
/// Interface for a container of stock items arranged in pages, acting as the source or target of
/// stock moves. Checks exist for taking, giving, moving and swapping, with From and To variants for
/// moves and swaps. TakeStockFrom and GiveStockTo then carry out the change within a
/// StockTransaction. The container also refreshes and handles input for pages and items. It offers
/// per-item operations and labels and a suggested destination, where the operation and the
/// destination may be null.
/// </summary>
public interface IStockContainer
{
    //
    // Properties
    //

    StockManager Manager { get; }

    //! The container is owned by the same entity as the sheet
    bool IsPlayerOwned { get; }

    //
    // Methods
    //

    void Refresh();
    void Refresh(StockPage a_page);
    void Refresh(StockItem a_item);

    void OnInput(StockPage a_page);
    void OnInput(StockItem a_item);

    object GetItemData(StockItem a_item);
    bool CanTakeStockFrom(StockItem a_from, StockItem a_to);
    bool CanGiveStockTo(StockItem a_from, StockItem a_to);
    bool CanMoveStockFrom(StockItem a_from, StockItem a_to);
    bool CanMoveStockTo(StockItem a_from, StockItem a_to);
    bool CanSwapStockFrom(StockItem a_from, StockItem a_to);
    bool CanSwapStockTo(StockItem a_from, StockItem a_to);
    StockItem TakeStockFrom(StockItem a_from, StockItem a_to, StockTransaction a_transaction);
    void GiveStockTo(StockItem a_from, StockItem a_to, StockTransaction a_transaction);

    StockOperation? GetStockOperation(StockOperationType a_opType, StockItem a_item);
    string GetStockOperationLabel(StockOperationType a_opType, StockItem a_item);
    StockItem? FindStockDestination(StockItem a_item);
}
