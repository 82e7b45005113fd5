using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using MelviNex.DataEntities;

//An area that Actors may spawn in as part of a dungeon
public class SpawnRoom : MonoBehaviour
{
    [SerializeField]
    private string m_spawnRoomName; // NOTE: Do not change name without also updating localisation files
    public string SpawnRoomName { get { return m_spawnRoomName; } }
    [SerializeField]
    private int m_minimumNumberOfEncounterActors;
    public int MinimumNumberOfEncounterActors { get { return m_minimumNumberOfEncounterActors; } }

    // The points in the room where we spawn actors
    [SerializeField]
    private List<SpawnPoint> m_spawnPoints = new List<SpawnPoint>();
    public List<SpawnPoint> SpawnPoints { get { return m_spawnPoints; } }

    public List<EncounterSpawnPoint> EncounterSpawnPoints
    {
        get
        {
            // Builds a new list on every access. The order follows SpawnPoints, so it reflects any
            // Shuffle.
            return (from p in SpawnPoints where p is EncounterSpawnPoint select p as EncounterSpawnPoint).ToList();
        }
    }

    // Anything that is placed in a room to loot (chests etc)
    [SerializeField]
    private List<Lootable> m_lootables = new List<Lootable>();
    public List<Lootable> Lootables { get { return m_lootables; } }

    [SerializeField]
    private Vector3 boundsCenter;

    [SerializeField]
    private Vector3 boundsSize;

    public Vector3 BoundsCenter { get { return boundsCenter; } set { boundsCenter = value; } }
    public Vector3 BoundsSize { get { return boundsSize; } set { boundsSize = value; } }

    /// <summary>
    /// Bounds are in the room's local space. WorldBounds moves only the centre; its size is not
    /// rotated or scaled.
    /// </summary>
    public Bounds Bounds { get { return new Bounds(boundsCenter, boundsSize); } }
    public Bounds WorldBounds { get { return new Bounds(transform.TransformPoint(boundsCenter), boundsSize); } }

    bool m_hasBeenVisited = false;
    public bool HasBeenVisited { get { return m_hasBeenVisited; } }

    List<Transform> m_linkedSnapNodeTransforms = new List<Transform>();

    // Methods
    private void Start()
    {
        // Linked snap nodes are collected once in Start. Links made later are not seen by
        // IsActorNearRoom.
        SnapObject snapObject = GetComponent<SnapObject>();
        if(snapObject != null)
        {
            foreach(var sn in snapObject.nodes)
            {
                if(sn.nodeType == SnapNode.NodeType.Building)
                {
                    if(sn.links.Any(ln => ln != null && ln.nodeType == SnapNode.NodeType.Building))
                    {
                        m_linkedSnapNodeTransforms.Add(sn.transform);
                    }
                }
            }
        }
    }

    private void Update()
    {
        // Once set, the flag stays true and the per-frame check stops.
        if (!m_hasBeenVisited)
        {
            // Check per frame if a player has entered to room to mark as visited
            if (Player.Instance && IsActorInRoom(Player.Instance))
            {
                m_hasBeenVisited = true;
            }
        }
    }

    public bool IsRoomInView()
    {
        Plane[] planes = GeometryUtility.CalculateFrustumPlanes(Camera.mainCamera);
        return GeometryUtility.TestPlanesAABB(planes, this.WorldBounds);
    }

    public bool IsActorInRoom(Actor a_actor)
    {
        // Converting to local space lets the check work for rotated or scaled rooms against the
        // local Bounds.
        var localSpacePosition = transform.InverseTransformPoint(a_actor.transform.position);
        return Bounds.Contains(localSpacePosition);
    }

    public bool IsActorNearRoom(Actor a_actor)
    {
        if (IsActorInRoom(a_actor)) return true;
        // Distance is measured only to snap nodes linked to another building node. Example: range
        // 5 compares against 25, and exactly 5 units away does not count.
        float snapSearchRange = MelviNex.DataEntities.GameProperties.Instance.ai.encounterRoomRange;
        float snapSearchRangeSq = snapSearchRange * snapSearchRange;
        Vector3 ap = a_actor.transform.position; ap.y = 0f;             // Work on the xz plane
        foreach (var snapNodeTransform in m_linkedSnapNodeTransforms)
        {
            Vector3 snp = snapNodeTransform.position; snp.y = 0f;       // Work on the xz plane
            float sqDist = (ap - snp).sqrMagnitude;
            if (sqDist < snapSearchRangeSq)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Fisher-Yates shuffle. Random.Range with ints excludes the max, so k is in [0, n) and is
    /// swapped into slot n-1. Lists of 0 or 1 points are unchanged.
    /// </summary>
    public void Shuffle()
    {
        // Shuffle the spawn points around to get a random sequence of actors
        int n = m_spawnPoints.Count;
        while (n > 1)
        {
            int k = UnityEngine.Random.Range(0, n);
            n--;
            var value = m_spawnPoints[k];
            m_spawnPoints[k] = m_spawnPoints[n];
            m_spawnPoints[n] = value;
        }
    }
}
