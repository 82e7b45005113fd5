/*
 * Exposes the quest's single reward item as a one-item stock container. Dragging an item in or out
 * queues the change on a TransactionItem. Apply writes the result back to
 * Quest.Instance.ItemRewardContainer, first passing any queued sale to the store service.
 */
using MelviNex.GameState.Entities;
using UnityEngine;


public class RewardStockDataSource : StockDataSource
{
    public class TransactionItem : IStockTransactionItem
    {
        /// <summary>
        /// Starts as the current reward and is cleared by Remove; it is written back when nothing
        /// was added.
        /// </summary>
        ItemData m_item;
        ItemData m_itemToAdd;
        ItemData m_itemToSell;

        public TransactionItem()
        {
            // Snapshot of the reward taken when the transaction item is created, which is at the
            // first Take or Give for this source in a transaction.
            m_item = Quest.Instance.ItemRewardContainer;
            CopyTo(Quest.Instance.ItemRewardContainer, m_item);
        }

        public void Add(ItemData a_item)
        {
            m_itemToAdd = a_item;
        }

        public void Remove()
        {
            m_item = null;
        }

        public void Sell(ItemData a_item)
        {
            Debug.Log("Selling " + a_item.name);
            m_itemToSell = a_item;
        }

        // -------------------------------------------------------------

        public object Owner { get; set; }

        /// <summary>
        /// A queued addition wins over a removal: if both Add and Remove ran, the added item
        /// becomes the reward, and with only Remove the reward becomes null.
        /// </summary>
        public void Apply()
        {
            // The sale goes to the store service together with Player.Wallet before the reward
            // slot is updated.
            if (m_itemToSell != null)
                Core.Service.Data.StoreService.Sell(m_itemToSell, Player.Wallet);

            if (m_itemToAdd != null)
            Quest.Instance.ItemRewardContainer = m_itemToAdd;
            else
                Quest.Instance.ItemRewardContainer = m_item;
        }

        void CopyTo(ItemData a_from, ItemData a_to)
        {
            a_to = a_from;
        }
    }

    // -------------------------------------------------------------------

    public RewardStockDataSource()
    {
    }

    public override bool IsPlayerOwned
    {
        get { return true; }
    }

    public override int NumberOfPages
    {
        get { return 1; }
    }

    public override int NumberOfItemsPerPage
    {
        // There is only one item; GetItemData ignores the index and returns the current reward.
        get { return 1; }
    }

    private TransactionItem GetCreateTransactionItem(StockTransaction a_transaction)
    {
        TransactionItem op = a_transaction.GetItem(this) as TransactionItem;
        if(op == null)
        {
            op = new TransactionItem();
            op.Owner = this;
            a_transaction.AddItem(op);
        }
        return op;
    }

    public override void UpdatePage(StockMenuPage a_page)
    {
        throw new System.NotSupportedException();
    }

    public override void UpdateItem(StockMenuItem a_item)
    {
        a_item.Item = GetItemData(a_item.StockItem) as ItemData;
    }

    public override object GetItemData(StockItem a_item)
    {
        // Reads the live reward rather than the transaction snapshot, so pending changes do not
        // show until Apply.
        return Quest.Instance.ItemRewardContainer;
    }

    public override bool CanTakeStockFrom(StockItem a_from, StockItem a_to)
    {
        return true;
    }

    public override bool CanGiveStockTo(StockItem a_from, StockItem a_to)
    {
        return true;
    }

    public override bool CanMoveStockFrom(StockItem a_from, StockItem a_to)
    {
        return true;
    }

    public override bool CanMoveStockTo(StockItem a_from, StockItem a_to)
    {
        return true;
    }


    public override bool CanSwapStockFrom(StockItem a_from, StockItem a_to)
    {
        return true;
    }

    public override bool CanSwapStockTo(StockItem a_from, StockItem a_to)
    {
        return true;
    }

    public override StockItem TakeStockFrom(StockItem a_from, StockItem a_to, StockTransaction a_transaction)
    {
        TransactionItem op = GetCreateTransactionItem(a_transaction);
        op.Add(a_from.Container.GetItemData(a_from) as ItemData);

        return a_to;
    }

    public override void GiveStockTo(StockItem a_from, StockItem a_to, StockTransaction a_transaction)
    {
        TransactionItem op = GetCreateTransactionItem(a_transaction);
        op.Remove();
    }

    public override StockItem? FindStockDestination(StockItem a_item)
    {
        // Null means no automatic destination is offered for items.
        return null;
    }
}
