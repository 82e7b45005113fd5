/*
 * Updates a stock page's and a stock item's visuals for a layout.
 */
using UnityEngine;

public abstract class StockLayout : MonoBehaviour
{
	public abstract void UpdatePage( StockMenuPage a_page );
	public abstract void UpdateItem( StockMenuItem a_item );
}
