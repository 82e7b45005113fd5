/*
 * Names a selected slot by menu, page and index; valid only with a menu.
 */
using System;

[Serializable]
public struct StockItemSelection
{
	public IStockMenu Menu;
	public int PageIndex;
	public int ItemIndex;

	public bool IsValid
	{
		get { return Menu != null; }
	}
}
