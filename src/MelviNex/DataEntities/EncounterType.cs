/*
 * An abstract base for encounters: a level, a deck flag and a list of actor references. Point
 * value and total health are summed from the actors each time they are read. The base Spawn
 * returns null and subclasses override it, while TotalActors counts the list entries.
 */
using Core.Data.Annotations;
using Core.Data.Entities;
using JsonFx.Json;
using System.Collections.Generic;
using System.Linq;

namespace MelviNex.DataEntities
{
    [System.Serializable]
    [DisplayName("Encounters")]
    [JsonPolymorphic]
    public abstract class EncounterType : RootEntity, IEncounter
    {
        [DisplayName("Level")]
        public int level;

        [DisplayName("Deck Encounter")]
        public bool isDeckEncounter;

        /// <summary>
        /// The annotation sets a range of 0 to 10 on the actor list.
        /// </summary>
        [Range (Min = 0, Max = 10)]
        public List<EntityRef<ActorType>> actors = new List<EntityRef<ActorType>>();

        /// <summary>
        /// Sums the levels of non-null actor references. Actors of levels 2, 3 and 5 give 10
        /// points.
        /// </summary>
        [Expose]
        [DisplayName("Point Value")]
        public int pointValue
        {
            get
            {
                int points = 0;
                foreach (var actor in actors)
                {
                    if (actor != null)
                        points += actor.entity.level;
                }

                return points;
            }
        }

        /// <summary>
        /// Sums actor health the same way, skipping null references.
        /// </summary>
        [Expose]
        [DisplayName("Total Health")]
        public float totalHealth
        {
            get
            {
                float health = 0f;
                foreach (var actor in actors)
                {
                    if (actor != null)
                        health += actor.entity.health;
                }

                return health;
            }
        }

        #region Object Overrides

        public override string ToString()
        {
            return string.Format("{0} (level {1}): {2} points, {3} actors", entityId, level, pointValue, actors.Count);
        }

        #endregion
        #region IEncounter Members

        /// <summary>
        /// Returning null signals that no encounter was spawned.
        /// </summary>
        public virtual Encounter Spawn(SpawnRoom room)
        {
            return null;
        }

        /// <summary>
        /// Counts list entries, null references included.
        /// </summary>
        public virtual int TotalActors()
        {
            return actors.Count;
        }

        #endregion
    }
}
