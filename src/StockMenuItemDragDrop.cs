/*
 * Drag-and-drop handler for a stock menu slot. When another stock object is dragged over this
 * slot, both containers must agree to the move before anything happens. Dropping into a mailbox
 * sends the item as mail and applies the transaction only once sending completes without error;
 * other drops apply the transaction immediately. When this slot's own control is dragged, it tells
 * the menu item to hide and later restore its widgets.
 */
using UnityEngine;
using ItemData = MelviNex.GameState.Entities.ItemData;
using FriendData = MelviNex.GameState.Entities.FriendData;

public class StockMenuItemDragDrop : StockItemDragDrop
{
	[SerializeField]
	private StockMenuItem m_item = null;

	/// <summary>
	/// Remembers the target and source of a mail drop so the completion callback can apply the same
	/// transaction.
	/// </summary>
	private StockItem m_mailTo;
    private StockItem m_mailFrom;
	
	public override IEZDragDrop UIControl
	{
		get { return this.GetComponent<ControlBase>(); }
	}
	
	public override StockItem StockItem
	{
		get { return m_item.StockItem; }
	}
	
	private void OnEZDragDrop(EZDragDropParams a_params)
	{
		// Events for another dragged object are handled in this branch; the else branch handles
		// events for this slot's own control.
		if (a_params.dragObj != UIControl)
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
					StockItem toStock = this.StockItem;
					
					if (fromStock.Container.CanGiveStockTo(fromStock, toStock) && toStock.Container.CanTakeStockFrom(fromStock, toStock))
					{
						if (a_params.evt == EZDragDropEvent.Dropped)
						{
                            if (toStock.Container is Mailbox)
                            {
                                // A drop made while a send is in progress is ignored, so a pending
                                // send's stored pair is not overwritten.
                                if (!Core.Service.Data.MailService.isSending)
                                {
                                    m_mailTo = toStock;
                                    m_mailFrom = fromStock;

                                    Mailbox mailbox = toStock.Container as Mailbox;

                                    // send mail
                                    Core.Service.Data.MailService.OnSendMailComplete -= OnSendMailComplete;
                                    // Removing before adding keeps exactly one subscription even
                                    // if earlier drops left one registered.
                                    Core.Service.Data.MailService.OnSendMailComplete += OnSendMailComplete;
                                    Core.Service.Data.MailService.SendMail(mailbox.FriendData, fromStock.Container.GetItemData(fromStock) as ItemData);
                                }
                            }
                            else
                            {
                                toStock.Container.Manager.ApplyTransaction(fromStock, toStock);
                            }
						}

						// If dragging in enter, if dragging out or dragging and dropping then no.
						m_item.Highlighted = (a_params.evt == EZDragDropEvent.DragEnter);
					}
				}

				break;
			}
		}
		else
		{
			switch (a_params.evt)
			{
				case EZDragDropEvent.Begin:
					m_item.Dragging = true;
					break;
					
				case EZDragDropEvent.Cancelled:
				case EZDragDropEvent.Dropped:
					m_item.Dragging = false;
					break;
			}
		}
	}

    /// <summary>
    /// A null error means the send succeeded, and only then does the item move. The handler
    /// unsubscribes whether or not the send failed.
    /// </summary>
    private void OnSendMailComplete(string error, FriendData to, ItemData attachment)
    {
        if (error == null)
        {
            m_mailTo.Container.Manager.ApplyTransaction(m_mailFrom, m_mailTo);
        }

        // remove delegate
        Core.Service.Data.MailService.OnSendMailComplete -= OnSendMailComplete;
    }
}
