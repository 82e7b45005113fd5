using UnityEngine;

/// <summary>
/// Lets a stock item be dropped onto a page tab.
/// </summary>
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
            
			StockItemDragDrop rhsDragDrop = a_params.dragObj.gameObject.GetComponent<StockItemDragDrop>();
			if (rhsDragDrop != null)
			{
				StockItem lhsStock = rhsDragDrop.StockItem;
				// The target names only the container and page index, so the container decides
				// where on that page the stock lands.
				StockItem rhsStock = new StockItem { Container = m_page.StockPage.Container, PageIndex = m_page.StockPage.PageIndex };
				
				if (lhsStock.Container.CanGiveStockTo(lhsStock, rhsStock) && rhsStock.Container.CanTakeStockFrom(lhsStock, rhsStock))
				{
					if (a_params.evt == EZDragDropEvent.Dropped)
					{
						rhsStock.Container.Manager.ApplyTransaction(lhsStock, rhsStock);
					}

					// If dragging in enter, if dragging out or dragging and dropping then no.
					m_page.Highlighted = (a_params.evt == EZDragDropEvent.DragEnter);
				}
			}

			break;
		}
	}
}
