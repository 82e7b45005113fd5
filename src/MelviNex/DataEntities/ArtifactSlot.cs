/*
 * Enumerates the three artifact slots: neck, waist and fingers.
 */
namespace MelviNex.DataEntities
{
    public enum ArtifactSlot
    {
        Neck,
        Waist,
        Fingers
    }
}
