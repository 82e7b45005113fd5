/*
 * Enumerates attack movement modes; None is listed first, so it is the default value.
 */
namespace MelviNex.DataEntities
{
    public enum AttackMovement
    {
        None,
        MeleeRange,
        MaximumRange
    }
}
