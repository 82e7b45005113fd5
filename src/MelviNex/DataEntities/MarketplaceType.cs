/*
 * Enumerates the marketplace kinds, with Editor as a value beside the two stores.
 */
namespace MelviNex.DataEntities
{
    public enum MarketplaceType
    {
        AppStore,
        AndroidMarketplace,
        Editor
    }
}
