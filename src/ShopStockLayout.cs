/*
 * Lays out store pages side by side below the store background and stacks each page's items
 * vertically. Pages are spaced evenly by StoreData.StoreSize, and rows by item height plus
 * m_itemSpacing.
 */
using MelviNex.GameState.Entities;
using UnityEngine;

public class ShopStockLayout : StockLayout
{
    [SerializeField] Vector2 m_itemSize;
    [SerializeField] float m_itemSpacing;
    [SerializeField] SpriteBase m_storeBackground;
    [SerializeField] float m_pageZOffset;

    public ShopStockLayout()
    {
    }

    Vector2 Size
    {
        // Height of one page column: PageSize rows, each the item height plus spacing, so 4 items
        // of 50 with spacing 10 give 240.
        get { return new Vector2(m_itemSize.x, ((m_itemSize.y + m_itemSpacing) * StorePageData.PageSize)); }
    }
    
    public override void UpdatePage(StockMenuPage a_page)
    {
        Vector2 pageSize = a_page.Size;
        Vector2 layoutSize = new Vector2(m_storeBackground.width, m_storeBackground.height);
        float pageSpacing = layoutSize.x / StoreData.StoreSize;
        // Each page sits at the centre of its equal share of the background width; with a width of
        // 600 and 3 pages, the spacing is 200 and page 0 is at -300 + 0 + 100 = -200.
        float x = -layoutSize.x * 0.5f + pageSpacing * a_page.StockPage.PageIndex + pageSpacing * 0.5f;
        // Places the page below the background's bottom edge, offset by half the page height
        // scaled by the ratio of page spacing to page width, plus half the item spacing.
        float y = -layoutSize.y * 0.5f - pageSize.y * 0.5f * (pageSpacing / pageSize.x) - m_itemSpacing * 0.5f;
        a_page.transform.parent = transform;
        a_page.transform.localPosition = new Vector3(x, y, m_pageZOffset);
        a_page.transform.localRotation = Quaternion.identity;
    }

    public override void UpdateItem(StockMenuItem a_item)
    {
        Vector2 itemSize = a_item.Size;
        Vector2 pageSize = Size;
        // Scales the item's centre offset by the configured width over the item's own width.
        float x = a_item.Center.x * m_itemSize.x / itemSize.x;
        // Row centre measured from the page's bottom: item 0 with height 50, spacing 10 and page
        // height 240 gives -120 + 5 + 0 + 0 + 25 = -90, and each further index adds 60.
        float y = -pageSize.y * 0.5f + m_itemSpacing * 0.5f + a_item.StockItem.ItemIndex * m_itemSize.y + a_item.StockItem.ItemIndex * m_itemSpacing + m_itemSize.y * 0.5f;
        a_item.transform.parent = transform;
        // Both coordinates are negated, so index 0 ends up at the top (y 90, then 30 for index 1)
        // and x is mirrored.
        a_item.transform.localPosition = new Vector2(-x, -y);
        a_item.transform.localRotation = Quaternion.identity;
    }
}
