/*
 * Drop target for a whole stock page tab. When a stock object is dragged over the tab, it builds a
 * destination that names only the page's container and page index, leaving the slot for the
 * container to decide. It applies the move on drop if both containers agree, and highlights the
 * tab only while a permitted drag hovers over it.
 */
using UnityEngine;

public class StockMenuPageDragDrop : MonoBehaviour
{
	[SerializeField]
	private StockMenuPage m_page = null;

	private void OnEZDragDrop(EZDragDropParams a_params)
	{
		switch (a_params.evt)
		{
		case EZDragDropEvent.DragEnter:
		case EZDragDropEvent.DragExit:
		case EZDragDropEvent.Cancelled:
		case EZDragDropEvent.Dropped:
            
			StockItemDragDrop draggedDragDrop = a_params.dragObj.gameObject.GetComponent<StockItemDragDrop>();
			if (draggedDragDrop != null)
			{
				StockItem fromStock = draggedDragDrop.StockItem;
				// No slot is set on this StockItem, so the target container decides where on the
				// page the item lands.
				StockItem toStock = new StockItem { Container = m_page.StockPage.Container, PageIndex = m_page.StockPage.PageIndex };
				
				if (fromStock.Container.CanGiveStockTo(fromStock, toStock) && toStock.Container.CanTakeStockFrom(fromStock, toStock))
				{
					if (a_params.evt == EZDragDropEvent.Dropped)
					{
						toStock.Container.Manager.ApplyTransaction(fromStock, toStock);
					}

					// If dragging in enter, if dragging out or dragging and dropping then no.
					m_page.Highlighted = (a_params.evt == EZDragDropEvent.DragEnter);
				}
			}

			break;
		}
	}
}
