/// <summary>
/// One operation offered for a slot: its button label, an optional confirmation text (null means
/// no prompt) and the delegate that runs it.
/// </summary>
public struct StockOperation
{
	public StockOperationType Type;
	public string Label;
	public StockOperationDelegate Operation;
	public string Confirmation;
}
