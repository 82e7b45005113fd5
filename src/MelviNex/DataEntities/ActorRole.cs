/*
 * Enumerates actor roles; Undefined is listed first, so it is the enum's default value.
 */
namespace MelviNex.DataEntities
{
    public enum ActorRole
    {
        Undefined,
        Melee,
        Ranged,
        Boss
    }
}
