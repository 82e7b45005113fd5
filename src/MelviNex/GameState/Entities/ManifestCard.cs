/*
 * Holds a reference to a manifest type and passes maintenance only while that reference is
 * non-null and resolves. Otherwise it logs the id, or NULL, and fails.
 */
using System;
using Core.Data.Entities;
using MelviNex.DataEntities;

namespace MelviNex.GameState.Entities {
    [Serializable]
    public class ManifestCard : IEntityContainer, Core.Data.StateManager.IMaintainable {        
        public EntityRef<ManifestType> manifest;
        
        public bool PerformMaintenance() {
            if ( manifest == null || !manifest.isValidAndHasValue ) {
                Core.Env.Logger.LogWarning( "Manifest Card no longer points to manifest " + ( this.manifest == null ? "NULL" : this.manifest.entityId ) );
                return false;
            } 
            return true;
        }
    }
}
