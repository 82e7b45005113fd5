/// <summary>
/// Interface that returns menu pages and items by index and updates a menu item.
/// </summary>
public interface IStockMenu
{
    //
    // Methods
    //

    StockMenuPage GetMenuPage(int a_pageIndex);
    StockMenuItem GetMenuItem(int a_itemIndex);
    void UpdateMenuItem(StockMenuItem a_menuItem);
}
