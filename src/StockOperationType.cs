/// <summary>
/// Enumerates the three stock operations: identify, move and drop.
/// </summary>
public enum StockOperationType
{
    Identify,
    Move,
    Drop
}
