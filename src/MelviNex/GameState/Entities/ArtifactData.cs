/*
 * One equipped artifact held as a reference to its artifact type; maintenance reports whether that
 * reference still resolves.
 */
using Core.Data.Entities;
using Core.Data.StateManager;
using MelviNex.DataEntities;
using MelviNex.DataEntities.Artifacts;

namespace MelviNex.GameState.Entities
{
    public class ArtifactData : IEntityContainer, IMaintainable
    {
        public EntityRef<ArtifactType> type;

        public ArtifactData()
        {
            
        }

        public bool PerformMaintenance()
        {
            // Returns false when the reference is missing or not valid, and the owning loadout
            // then discards this artifact.
            if (type == null || !type.isValidAndHasValue)
            {
                return false;
            }

            return true;
        }
    }
}
