namespace MelviNex.DataEntities
{
    /// <summary>
    /// Any marketing entry, as the class list holds it before testing its kind.
    /// </summary>
    public interface IMarketingType
    {
    }
}
