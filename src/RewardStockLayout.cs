/*
 * Places pages and the single reward item at the origin of this layout's transform with no
 * rotation, leaving their scale unchanged.
 */
using UnityEngine;

public class RewardStockLayout : StockLayout
{
    public RewardStockLayout()
    {
    }

    public override void UpdatePage(StockMenuPage a_page)
    {
        a_page.transform.parent = transform;
        a_page.transform.localPosition = new Vector2(0f, 0f);
        a_page.transform.localRotation = Quaternion.identity;
    }

    public override void UpdateItem(StockMenuItem a_item)
    {
        a_item.transform.parent = transform;
        a_item.transform.localPosition = new Vector2(0f, 0f);
        a_item.transform.localRotation = Quaternion.identity;
    }
}
