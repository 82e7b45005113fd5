/*
 * Spawns a wave encounter by repeating the full actor set waveCount times. For each wave it first
 * reserves spawn points, then queues every actor and links each point to one shared encounter
 * instance. The points for wave i occupy allSpawns[i * n] to allSpawns[i * n + n - 1], where n is
 * the number of actors.
 */
using Core.Data.Annotations;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MelviNex.DataEntities.Encounters
{
    [System.Serializable]
    [DisplayName("Wave Encounters")]
    public class WaveEncounterType : EncounterType
    {
        [DisplayName("Spawn Prop")]
        public string spawnProp;

        [DisplayName("Wave Count")]
        public int waveCount;

        [DisplayName("Wave Min")]
        public int waveMin;

        [DisplayName("Wave Max")]
        public int waveMax;

        #region Constructors

        public WaveEncounterType()
            : base()
        {
        }

        #endregion
        #region Object Overrides

        /// <summary>
        /// Each wave repeats every actor, so 3 waves of 4 actors gives 12.
        /// </summary>
        public override int TotalActors()
        {
            return waveCount * actors.Count();
        }

        #endregion
        #region IEncounter Members

        public override Encounter Spawn(SpawnRoom room)
        {
            // Only waveMin is compared with the room's minimum here.
            if (room.MinimumNumberOfEncounterActors > waveMin)
            {
                return null;
            }

            var encounterActors = actors.Select(a => a.entity).OrderByDescending(a => (int)a.role).ToList();
            var availableSpawns = room.EncounterSpawnPoints;

            List<EncounterSpawnPoint> spawns;
            List<EncounterSpawnPoint> allSpawns = new List<EncounterSpawnPoint>();

            Debug.Log(string.Format("Available spawn points {0}", availableSpawns.Count));
            // Every wave passes the same list by reference, so each search sees whatever the
            // utility left in it after the earlier waves.
            for (int i = 0; i < waveCount; i++)
            {
                spawns = EncounterUtils.GetSpawnPointsForEncounterActors(encounterActors, ref availableSpawns, true);
                if (spawns == null)
                {
                    // If any wave finds no points, nothing has been queued yet, so null is
                    // returned with no actor queued.
                    return null;
                }
                allSpawns.AddRange(spawns);
            }

            Debug.Log("Found spawn points for all wave encounter actors (" + actors.Count + ")");
            var encounter = new WaveEncounterInstance(this, room);
            // With 4 actors, wave i = 2 and actor j = 1 use allSpawns[9].
            for (int i = 0; i < waveCount; i++)
                for (int j = 0; j < encounterActors.Count; ++j)
                {
                    allSpawns[i * encounterActors.Count + j].QueueActor(encounterActors[j]);
                    allSpawns[i * encounterActors.Count + j].Encounter = encounter;
                }

            return encounter;
        }

        #endregion
    }
}
