/*
 * Names a selected page within a menu; valid only when it has a menu.
 */
using System;

[Serializable]
public struct StockPageSelection
{
	public IStockMenu Menu;
	public int PageIndex;

	public bool IsValid
	{
		get { return Menu != null; }
	}
}
