/// <summary>
/// Callback type that receives the stock item an operation acts on.
/// </summary>
public delegate void StockOperationDelegate(StockItem a_item);
