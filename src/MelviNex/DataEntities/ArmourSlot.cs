/*
 * Enumerates the four armour slots: head, torso, legs and shield.
 */
namespace MelviNex.DataEntities
{
    public enum ArmourSlot
    {
        Head,
        Torso,
        Legs,
        Shield
    }
}
