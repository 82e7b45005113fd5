/*
 * Enumerates five ability categories: Auto, Self, Proximity, Ranged and Passive.
 */
namespace MelviNex.DataEntities
{
    public enum AbilityCategory
    {
		Auto,
        Self,
        Proximity,
        Ranged,
        Passive,
    }
}
