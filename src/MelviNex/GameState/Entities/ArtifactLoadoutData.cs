/*
 * Three artifact slots for a character. The third slot doubles as the social artifact, filled on
 * demand from the first SocialArtifactType in the global dataset. Maintenance checks each filled
 * slot and empties any whose artifact fails validation, logging a warning for each one.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Data.Entities;
using Core.Data.StateManager;
using MelviNex.DataEntities;
using MelviNex.DataEntities.Artifacts;

namespace MelviNex.GameState.Entities
{
    public class ArtifactLoadoutData : IEntityContainer, IMaintainable
    {
        public ArtifactData artifact1;
        public ArtifactData artifact2;
        public ArtifactData artifact3;

        public ArtifactLoadoutData()
        {
          
        }

        /// <summary>
        /// Yields only the filled slots, in slot order, so the sequence may hold zero to three
        /// items.
        /// </summary>
        public IEnumerable<ArtifactData> Artifacts
        {
            get
            {
                if (artifact1 != null) yield return artifact1;
                if (artifact2 != null) yield return artifact2;
                if (artifact3 != null) yield return artifact3;
            }
        }

        /// <summary>
        /// The social artifact is not stored separately; it is whatever sits in slot 3.
        /// </summary>
        public ArtifactData socialArtifact
        {
            get { return artifact3; }
        }

        public bool hasSocialArtifact
        {
            get{ return socialArtifact != null; }
        }

        public void UnlockSocal()
        {
            if (hasSocialArtifact) return;

            // Does nothing if slot 3 is already filled. Otherwise it takes the first social
            // artifact type in the dataset, or logs an error and leaves slot 3 empty when the set
            // has none.
            var ar = Core.Env.DataSet.GetSet<SocialArtifactType>().FirstOrDefault();
            if (ar != null)
            {
                artifact3 = new ArtifactData() { type = (ArtifactType)Core.Env.DataSet.GetSet<SocialArtifactType>().FirstOrDefault() };

            }
            else
            {
                Core.Env.Logger.LogError("Could not find SocialArtifact in dataset");
            }
            
        }
        

        public bool PerformMaintenance()
        {
            // update starts as true and is only ever set to true, so the method returns true
            // whether or not any slot was cleared.
            bool update = true;


            if (artifact1 != null && !artifact1.PerformMaintenance())
            {
                Core.Env.Logger.LogWarning("Failed to validate artifact 1");
                artifact1 = null;
                update = true;
            }

            if (artifact2 != null && !artifact2.PerformMaintenance())
            {
                Core.Env.Logger.LogWarning("Failed to validate artifact 2");
                artifact2 = null;
                update = true;
            }

            if (artifact3 != null && !artifact3.PerformMaintenance())
            {
                Core.Env.Logger.LogWarning("Failed to validate artifact 3");
                artifact3 = null;
                update = true;
            }

            return update;
        }
    }
}
