/*
 * Exposes a drag-drop control together with the stock slot it carries.
 */
using UnityEngine;

public abstract class StockItemDragDrop : MonoBehaviour
{
	public abstract IEZDragDrop UIControl { get; }
	public abstract StockItem StockItem { get; }
}
