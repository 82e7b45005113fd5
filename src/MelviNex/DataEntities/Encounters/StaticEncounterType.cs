/*
 * Spawns a static encounter by giving each of its actors its own spawn point in the room, all in
 * one placement. The spawn is all or nothing: it returns null, having queued no actor, when the
 * room is too small or placement fails.
 */
using Core.Data.Annotations;
using System.Collections.Generic;
using System.Linq;

namespace MelviNex.DataEntities.Encounters
{
    [System.Serializable]
    [DisplayName("Static Encounters")]
    public class StaticEncounterType : EncounterType
    {
        #region Constructors

        public StaticEncounterType()
            : base()
        {
        }

        #endregion
        #region IEncounter Members

        public override Encounter Spawn(SpawnRoom room)
        {
            // For example, three actors in a room with two spawn points is rejected, and so are
            // two actors in a room whose minimum is three.
            if (room.EncounterSpawnPoints.Count < actors.Count || room.MinimumNumberOfEncounterActors > actors.Count)
            {
                return null;
            }

            List<EncounterSpawnPoint> availableSpawns = room.EncounterSpawnPoints;
            // Actors are sorted by role value, highest first, before placement. The loop below
            // assumes spawns[i] belongs to encounterActors[i].
            var encounterActors = actors.Select(a => a.entity).OrderByDescending(a => (int)a.role).ToList();
            var totalActors = encounterActors.Count;

            var spawns = EncounterUtils.GetSpawnPointsForEncounterActors(encounterActors, ref availableSpawns, false);
            if (spawns != null)
            {
                var encounter = new StaticEncounterInstance(this, room);

                for (int i = 0; i < totalActors; ++i)
                {
                    spawns[i].QueueActor(encounterActors[i]);
                    spawns[i].Encounter = encounter;
                }

                return encounter;
            }

            return null;
        }

        #endregion
    }
}
