/*
 * Positions each paper-doll slot item by parenting it to the scene anchor for its body slot and
 * scaling it to a fixed size. Awake builds the slot-to-anchor table, so UpdateItem works only
 * after Awake has run.
 */
using MelviNex.DataEntities;
using UnityEngine;

public class PaperDollStockLayout : StockLayout
{
    [SerializeField] Transform m_head;
    [SerializeField] Transform m_upperBody;
    [SerializeField] Transform m_lowerBody;
    [SerializeField] Transform m_rightHand;
    [SerializeField] Transform m_leftHand;
    [SerializeField] Vector2 m_itemSize;

    Transform[] m_items;

    public PaperDollStockLayout()
    {
    }

    /// <summary>
    /// The table is sized by PaperDollSlot.LeftHand, so it assumes LeftHand is the highest slot
    /// value.
    /// </summary>
    void Awake()
    {
        m_items = new Transform[(int)PaperDollSlot.LeftHand + 1];
        m_items[(int)PaperDollSlot.Head] = m_head;
        m_items[(int)PaperDollSlot.UpperBody] = m_upperBody;
        m_items[(int)PaperDollSlot.LowerBody] = m_lowerBody;
        m_items[(int)PaperDollSlot.RightHand] = m_rightHand;
        m_items[(int)PaperDollSlot.LeftHand] = m_leftHand;
    }

    public override void UpdatePage(StockMenuPage a_page)
    {
        throw new System.NotSupportedException();
    }

    public override void UpdateItem(StockMenuItem a_item)
    {
        Vector2 itemSize = a_item.Size;
        // ItemIndex is used directly as a PaperDollSlot value to pick the anchor.
        a_item.transform.parent = m_items[a_item.StockItem.ItemIndex];
        a_item.transform.localPosition = Vector3.zero;
        a_item.transform.localRotation = Quaternion.identity;
        // The scale divides the configured size by the item's own size, so an item of 128 with a
        // configured 64 gets 0.5, and every item shows at m_itemSize.
        a_item.transform.localScale = new Vector3(m_itemSize.x / itemSize.x, m_itemSize.y / itemSize.y, 1f);
    }
}
