using MelviNex.GameState.Entities;
using UnityEngine;

/// <summary>
/// Lays a stash or the bank out as a row of page tabs above a grid of slots. Every page shows in
/// the same grid, and each icon is scaled to a shared on-screen size.
/// </summary>
public class StashStockLayout : StockLayout
{
    [SerializeField] int m_columns = 4;
    [SerializeField] Vector2 m_itemSize;
    [SerializeField] float m_itemSpacing;
    [SerializeField] float m_pageSpacing;

    public StashStockLayout()
    {
    }

    /// <summary>
    /// For example, 16 slots in 4 columns give 4 rows.
    /// </summary>
    int Rows
    {
        get { return (StashPageData.PageSize + m_columns - 1) / m_columns; }
    }

    float GridHeight
    {
        get { return Rows * (m_itemSize.y + m_itemSpacing); }
    }

    /// <summary>
    /// The tabs are centred in a row just above the grid, in page order from left to right.
    /// </summary>
    public override void UpdatePage(StockMenuPage a_page)
    {
        Vector2 pageSize = a_page.Size;
        float rowWidth = StashData.NumPages * pageSize.x + (StashData.NumPages - 1) * m_pageSpacing;
        float x = -rowWidth * 0.5f + pageSize.x * 0.5f + a_page.StockPage.PageIndex * (pageSize.x + m_pageSpacing);
        float y = GridHeight * 0.5f + pageSize.y * 0.5f;
        a_page.transform.parent = transform;
        a_page.transform.localPosition = new Vector2(x, y);
        a_page.transform.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// Slots fill the grid row by row from the top left; the grid is centred on the layout.
    /// </summary>
    public override void UpdateItem(StockMenuItem a_item)
    {
        Vector2 itemSize = a_item.Size;
        int column = a_item.StockItem.ItemIndex % m_columns;
        int row = a_item.StockItem.ItemIndex / m_columns;
        float x = (column - (m_columns - 1) * 0.5f) * (m_itemSize.x + m_itemSpacing);
        float y = ((Rows - 1) * 0.5f - row) * (m_itemSize.y + m_itemSpacing);
        a_item.transform.parent = transform;
        a_item.transform.localPosition = new Vector2(x, y);
        a_item.transform.localRotation = Quaternion.identity;
        a_item.transform.localScale = new Vector3(m_itemSize.x / itemSize.x, m_itemSize.y / itemSize.y, 1f);
    }
}
