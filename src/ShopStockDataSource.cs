/*
 * Shows the active character's store as a paged stock container, with one page per store slot and
 * PageSize items per page. Store data is read fresh through the static properties on each call.
 * OnEnable refreshes an expired store before display. Items dragged in are queued as sales and
 * items dragged out as purchases on a per-transaction TransactionItem, and Apply sends both to the
 * store service.
 */
using MelviNex.GameState.Entities;
using MelviNex.DataEntities;
using MelviNex.DataEntities.Icons;
using UnityEngine;

public class ShopStockDataSource : StockDataSource
{
    public class TransactionItem : IStockTransactionItem
    {
        /// <summary>
        /// Each field holds one pending item; a second Sell or Buy in the same transaction replaces
        /// the first.
        /// </summary>
        ItemData m_itemToSell;
        ItemData m_itemToBuy;

        public TransactionItem()
        {
        }

        public void Sell(ItemData a_item)
        {
            Debug.Log("Selling " + a_item.name);
            m_itemToSell = a_item;
        }

        public void Buy(ItemData a_item)
        {
            Debug.Log("Buying " + a_item.name);
            m_itemToBuy = a_item;
        }

        // -------------------------------------------------------------

        public object Owner { get; set; }

        public void Apply()
        {
            // A sale is processed before a purchase within the same Apply.
            if(m_itemToSell != null)
                Core.Service.Data.StoreService.Sell(m_itemToSell, null);

            if(m_itemToBuy != null)
                Core.Service.Data.StoreService.Purchase(m_itemToBuy, null);
        }
    }

    // -------------------------------------------------------------------

    public ShopStockDataSource()
    {
    }

    public override bool IsPlayerOwned
    {
        get { return false; }
    }

    public override int NumberOfPages
    {
        get { return StoreData.StoreSize; }
    }

    public override int NumberOfItemsPerPage
    {
        get { return StorePageData.PageSize; }
    }

    static StoreData StoreData
    {
        get { return PlayerProfile.activeCharacter.store; }
    }

    static PlayerProfile PlayerProfile
    {
        get { return Core.Service.Data.GameState.Profile; }
    }

    private void OnEnable()
    {
        // Regenerates the store stock only when it has expired, so reopening the shop keeps the
        // same items until then.
        if (StoreData.isExpired)
            Core.Service.Data.GameState.Profile.activeCharacter.PopulateStore();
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
        StorePageData page = StoreData.GetPage(a_page.StockPage.PageIndex);
        // Pages with no store data get a null icon and are disabled, but still unlocked.
        a_page.Icon = (ItemIconType)(page != null ? page.itemCategory.entity.icon : null);
        a_page.Unlocked = true;
        a_page.Disabled = page == null;
    }

    public override void UpdateItem(StockMenuItem a_item)
    {
        ItemData item = GetItemData(a_item.StockItem) as ItemData;
        a_item.Item = item;
        // Tint is true only for an existing item the profile can afford.
        a_item.Tint = item != null && PlayerProfile.CanAfford(item, null);
    }

    public override object GetItemData(StockItem a_item)
    {
        // Addressed by page and item index, so page 1, item 3 is the fourth item of the second
        // store page.
        return PlayerProfile.activeCharacter.store.GetItem(a_item.PageIndex, a_item.ItemIndex);
    }

    public override bool CanTakeStockFrom(StockItem a_from, StockItem a_to)
    {
        return true;
    }

    public override bool CanGiveStockTo(StockItem a_from, StockItem a_to)
    {
        // Only moves into another container are allowed, and only when the profile can afford the
        // item; moves within the shop return false.
        if (a_from.Container != a_to.Container)
        {
            ItemData fromItem = GetItemData(a_from) as ItemData;
            return PlayerProfile.CanAfford(fromItem, null);
        }
        return false;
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
        // Swaps are refused in both directions, so a shop item can only be bought and an incoming
        // item can only be sold.
        return false;
    }

    public override bool CanSwapStockTo(StockItem a_from, StockItem a_to)
    {
        return false;
    }

    public override StockItem TakeStockFrom(StockItem a_from, StockItem a_to, StockTransaction a_transaction)
    {
        TransactionItem op = GetCreateTransactionItem(a_transaction);
        op.Sell(a_from.Container.GetItemData(a_from) as ItemData);

        // Returns Empty because the sold item takes no place in the shop's stock.
        return StockItem.Empty;
    }

    public override void GiveStockTo(StockItem a_from, StockItem a_to, StockTransaction a_transaction)
    {
        TransactionItem op = GetCreateTransactionItem(a_transaction);
        op.Buy(a_from.Container.GetItemData(a_from) as ItemData);
    }

    public override string GetStockOperationLabel(StockOperationType a_opType, StockItem a_item)
    {
        // Moves out of this container read as buy, and moves into it from elsewhere read as sell.
        if(a_item.Container == StockMenu)
        {
            if (a_opType == StockOperationType.Move)
                return Core.Service.GetLocalisedString("STOCK_OP_BUY");
        }
        else
        {
            if (a_opType == StockOperationType.Move)
                return Core.Service.GetLocalisedString("STOCK_OP_SELL");
        }
        return base.GetStockOperationLabel(a_opType, a_item);
    }

    public override StockItem? FindStockDestination(StockItem a_item)
    {
        // Every item's quick destination is this shop container itself, with the index left at its
        // default.
        return new StockItem
        {
            Container = StockMenu
        };
    }
}
