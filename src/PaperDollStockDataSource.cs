/*
 * Presents the active character's equipped items as a one-page stock container, with one item
 * index per slot. Each index is mapped to a slot by its position in the ItemSlotType data set.
 * Item lookups go to the live player inventory when a Player instance exists, and to the
 * character's stored paper-doll data otherwise. Equip and unequip requests only queue additions
 * and removals in a TransactionItem kept on the shared StockTransaction. Nothing changes until
 * Apply runs, which removes items first and then adds.
 */
using MelviNex.GameState.Entities;
using MelviNex.DataEntities;
using MelviNex.DataEntities.Icons;
using Core.Data.Entities;
using System.Collections.Generic;
using System.Linq;

public class PaperDollStockDataSource : StockDataSource
{
    /// <summary>
    /// Collects the equipment changes this container makes within one transaction, so they are
    /// applied together.
    /// </summary>
    public class TransactionItem : IStockTransactionItem
    {
        private struct ItemToAdd
        {
            public ItemData m_item;
            /// <summary>
            /// Slots returned by GetEquipSlots for the item, passed unchanged to AddItem.
            /// </summary>
            public List<EntityRef<ItemSlotType>> m_slots;
        }

        private List<ItemToAdd> m_itemsToAdd = new List<ItemToAdd>();
        private List<ItemData> m_itemsToRemove = new List<ItemData>();

        public TransactionItem()
        {
        }

        public void Add(ItemData a_item, List<EntityRef<ItemSlotType>> a_slots)
        {
            m_itemsToAdd.Add(new ItemToAdd
            {
                m_item = a_item,
                m_slots = a_slots
            });
        }

        public void Remove(ItemData a_item)
        {
            m_itemsToRemove.Add(a_item);
        }

        // -------------------------------------------------------------

        public object Owner { get; set; }

        /// <summary>
        /// Removals run before additions, so an item being swapped out is gone from its slot before
        /// its replacement is added.
        /// </summary>
        public void Apply()
        {
            if (Player.Instance != null)
            {
                foreach (ItemData item in m_itemsToRemove)
                    Player.Instance.Inventory.RemoveItem(item);

                foreach (ItemToAdd item in m_itemsToAdd)
                    Player.Instance.Inventory.AddItem(item.m_item, item.m_slots);
            }
            else
            {
                foreach (ItemData item in m_itemsToRemove)
                    PaperDollData.RemoveItem(item);

                foreach (ItemToAdd item in m_itemsToAdd)
                    PaperDollData.AddItem(item.m_item, item.m_slots);

                // The token rises by one per Apply on this branch only; the live-inventory branch
                // leaves it unchanged.
                ++CharacterData.transactionToken;
            }
        }
    }

    // -------------------------------------------------------------------

    public PaperDollStockDataSource()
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
        // One item per PaperDollSlot value; for example, an enum with five values gives five slot
        // items on the single page.
        get { return System.Enum.GetValues(typeof(PaperDollSlot)).Length; }
    }

    static CharacterData CharacterData
    {
        get { return Core.Service.Data.GameState.Profile.activeCharacter; }
    }

    static PaperDollData PaperDollData
    {
        get { return CharacterData.paperDoll; }
    }

    /// <summary>
    /// Returns the one TransactionItem this source owns in the transaction. It is created and
    /// registered on first use, so later Take and Give calls in the same transaction add to the
    /// same queue.
    /// </summary>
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
        // Pages are not laid out for this container, so calling this throws.
        throw new System.NotSupportedException();
    }

    public override void UpdateItem(StockMenuItem a_item)
    {
        a_item.Item = GetItemData(a_item.StockItem) as ItemData;
    }

    /// <summary>
    /// The item index picks the slot by its position in the ItemSlotType set, so index 2 means the
    /// third slot type the data set enumerates. An index past the end of the set throws.
    /// </summary>
    public override object GetItemData(StockItem a_item)
    {
        ItemSlotType[] slots = Core.Env.DataSet.GetSet<ItemSlotType>().ToArray();
        if(Player.Instance != null)
            return Player.Instance.Inventory.GetItem(slots[a_item.ItemIndex]);
        return PaperDollData.GetItem(slots[a_item.ItemIndex]);
    }

    /// <summary>
    /// Accepts an incoming item only if it exists, the character can equip it, its category lists
    /// the target slot, and GetEquipSlots finds slots for it there.
    /// </summary>
    public override bool CanTakeStockFrom(StockItem a_from, StockItem a_to)
    {
        ItemData fromItem = a_from.Container.GetItemData(a_from) as ItemData;
        if (fromItem == null)
            return false;
        if (!CharacterData.CanEquip(fromItem))
            return false;
        ItemSlotType[] slots = Core.Env.DataSet.GetSet<ItemSlotType>().ToArray();
        ItemSlotType toSlot = slots[a_to.ItemIndex];
        if(fromItem.itemType.entity.itemCategory.slots.Find(i => i.entity == toSlot) == null)
            return false;
        if (CharacterData.GetEquipSlots(fromItem, toSlot) == null)
            return false;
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

    /// <summary>
    /// Mirrors CanTakeStockFrom for a swap: the item at the other position must fit this
    /// container's slot at a_from.
    /// </summary>
    public override bool CanSwapStockTo(StockItem a_from, StockItem a_to)
    {
        ItemData toItem = a_to.Container.GetItemData(a_to) as ItemData;
        if (toItem == null)
            return false;
        if (!CharacterData.CanEquip(toItem))
            return false;
        ItemSlotType[] slots = Core.Env.DataSet.GetSet<ItemSlotType>().ToArray();
        ItemSlotType fromSlot = slots[a_from.ItemIndex];
        if(toItem.itemType.entity.itemCategory.slots.Find(i => i.entity == fromSlot) == null)
            return false;
        if (CharacterData.GetEquipSlots(toItem, fromSlot) == null)
            return false;
        return true;
    }

    public override StockItem TakeStockFrom(StockItem a_from, StockItem a_to, StockTransaction a_transaction)
    {
        ItemData fromItem = a_from.Container.GetItemData(a_from) as ItemData;
        ItemSlotType[] slots = Core.Env.DataSet.GetSet<ItemSlotType>().ToArray();
        ItemSlotType toSlot = slots[a_to.ItemIndex];
        // The slots are computed without rechecking, so this relies on CanTakeStockFrom having
        // accepted the move; a null here would be queued as the item's slots.
        List<EntityRef<ItemSlotType>> equipSlots = CharacterData.GetEquipSlots(fromItem, toSlot);

        TransactionItem op = GetCreateTransactionItem(a_transaction);
        op.Add(fromItem, equipSlots);

        // The item lands at the requested slot index.
        return a_to;
    }

    public override void GiveStockTo(StockItem a_from, StockItem a_to, StockTransaction a_transaction)
    {
        TransactionItem op = GetCreateTransactionItem(a_transaction);
        // Queues removal of the item in the source slot; it leaves the doll only when the
        // transaction applies.
        op.Remove(a_from.Container.GetItemData(a_from) as ItemData);
    }

    public override string GetStockOperationLabel(StockOperationType a_opType, StockItem a_item)
    {
        // Moves out of this container are labelled unequip, and moves into it from another
        // container are labelled equip; other operations use the base label.
        if(a_item.Container == StockMenu)
        {
            if (a_opType == StockOperationType.Move)
                return Core.Service.GetLocalisedString("STOCK_OP_UNEQUIP");
        }
        else
        {
            if (a_opType == StockOperationType.Move)
                return Core.Service.GetLocalisedString("STOCK_OP_EQUIP");
        }
        return base.GetStockOperationLabel(a_opType, a_item);
    }

    public override StockItem? FindStockDestination(StockItem a_item)
    {
        // Finds where a quick equip should put the item: the first slot listed by the character
        // class's entry that has the same item category.
        ItemData item = a_item.Container.GetItemData(a_item) as ItemData;
        if (item == null)
            return null;

        var sourceItem = CharacterData.characterClass.entity.items.FirstOrDefault(i => i.itemCategory == item.itemType.entity.itemCategory);
        if (sourceItem == null)
            return null;

        // First() throws if that class entry lists no slots.
        ItemSlotType destSlotType = sourceItem.slots.First().entity;

        List<ItemSlotType> slots = Core.Env.DataSet.GetSet<ItemSlotType>().ToList();
        // FindIndex returns -1 when the slot type is not in the data set, and that -1 becomes the
        // destination index.
        int slotIndex = slots.FindIndex(i => i == destSlotType);

        return new StockItem
        {
            Container = StockMenu,
            ItemIndex = slotIndex
        };
    }
}
