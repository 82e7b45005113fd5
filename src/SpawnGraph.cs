/*
 * Builds a breadth-first tree of spawn rooms, starting from one room and following links between
 * building snap nodes, and keeps the nodes in visit order in SortedNodes. Setup takes the starting
 * room and a list of candidate rooms, and empties that list as rooms are reached. Rooms left over
 * are logged as errors. Each reached room's spawn points are then shuffled. The single instance is
 * published in Awake and cleared in OnDestroy. When the object is selected, the graph is drawn as
 * gizmos.
 */
using System.Collections.Generic;
using UnityEngine;
using MelviNex.DataEntities;

public class SpawnGraph : MonoBehaviour
{
	/// <summary>
	/// Overwritten by each Awake and set to null by any OnDestroy.
	/// </summary>
	static SpawnGraph m_instance;
    public static SpawnGraph Instance { get { return m_instance; } } 
    
    private SpawnGraph.Node m_startingNode;
    public SpawnGraph.Node StartingNode { get { return m_startingNode; } }

    /// <summary>
    /// Filled in breadth-first order with the starting node first. Setup appends to this list.
    /// </summary>
    private List<SpawnGraph.Node> m_sortedNodes = new List<SpawnGraph.Node>();
    public List<SpawnGraph.Node> SortedNodes { get { return m_sortedNodes; } }

    private void Awake()
    {
    	m_instance = this;
    }

    private void OnDestroy()
    {
    	m_instance = null;
    }

    private void OnDrawGizmosSelected()
    {
	    DrawNodeLinks();
    }

    /// <summary>
    /// Joins a parent node to a child room. It holds the snap node in the parent room, the matching
    /// snap node in the child room, and a new Node for the child room.
    /// </summary>
    public class Link
    {
        public SnapNode snapNode { get; private set; }
        public SnapNode linkedSnapNode { get; private set; }
        public SpawnGraph.Node node { get; private set; }

        public Link(SnapNode snapNode, SnapNode linkedSnapNode, SpawnRoom linkedRoom)
        {
            this.snapNode = snapNode;
            this.linkedSnapNode = linkedSnapNode;
            this.node = new SpawnGraph.Node(linkedRoom);
        }
    }

    public class Node
    {
        public SpawnRoom room { get; private set; }
        /// <summary>
        /// DrawNodeLinks draws nodes that have an encounter in red and the others in yellow.
        /// </summary>
        public EncounterType encounter;
        public List<SpawnGraph.Link> links = new List<SpawnGraph.Link>();

        public Node(SpawnRoom room)
        {
            this.room = room;
        }
    }

    public void Setup(SpawnRoom startingRoom, ref List<SpawnRoom> rooms)
    {
        m_startingNode = new SpawnGraph.Node(startingRoom);
        // Removed so that the search treats the starting room as already visited.
        rooms.Remove(startingRoom);

        // The list is changed in place. Afterwards it holds only the rooms that could not be
        // reached.
        FindConnections(ref rooms);

        if (rooms.Count > 0)
        {
            Debug.LogError(string.Format("Could not link {0} rooms", rooms.Count));
            foreach (var unlinkedRoom in rooms)
            {
                Debug.LogError(string.Format("{0} at pos {1}", unlinkedRoom.name, unlinkedRoom.transform.position), unlinkedRoom);
            }
        }

        RandomiseSpawnPointOrdering();
    }

    private void FindConnections(ref List<SpawnRoom> rooms)
    {
        var queue = new Queue<SpawnGraph.Node>(rooms.Count);
        queue.Enqueue(m_startingNode);
        // Breadth-first search. Each dequeued node is recorded, and its unvisited neighbours are
        // queued as children.
        while (queue.Count > 0)
        {
            var node = queue.Dequeue();
            m_sortedNodes.Add(node);
            // Every room that is reached needs a SnapObject component.
            var snapObject = node.room.GetComponent<SnapObject>();
            foreach (var snapNode in snapObject.nodes)
            {
                // Only building snap nodes count, at both ends of a link.
                if (snapNode.nodeType == SnapNode.NodeType.Building)
                {
                    foreach (var otherSnapNode in snapNode.links)
                    {
                        // The Unity null check skips missing or destroyed linked snap nodes.
                        if (otherSnapNode && otherSnapNode.nodeType == SnapNode.NodeType.Building)
                        {
                            var otherRoom = otherSnapNode.owner.GetComponent<SpawnRoom>();
                            // Removing a room from the list marks it as visited, so each room
                            // joins the tree once and cycles end. For example, if A links to B and
                            // C, and B links to C, then C becomes a child of A because A is
                            // dequeued first.
                            if (otherRoom && rooms.Contains(otherRoom))
                            {
                                rooms.Remove(otherRoom);
                                var link = new Link(snapNode, otherSnapNode, otherRoom);
                                queue.Enqueue(link.node);
                                node.links.Add(link);
                            }
                        }
                    }
                }
            }
        }
    }

    private void RandomiseSpawnPointOrdering()
    {
        foreach (var node in m_sortedNodes)
        {
            // Randomises the spawn point order inside each room.
            node.room.Shuffle();
        }
    }

    private void DrawNodeLinks()
    {
        foreach (var node in m_sortedNodes)
        {
            var col = node.encounter != null ? Color.red : Color.yellow;
            // The room-local matrix is used for the bounds boxes, then the saved matrix is
            // restored so that the sphere and lines are drawn in world space.
            var mat = Gizmos.matrix;
            var b = node.room.Bounds;
            Gizmos.matrix = node.room.transform.localToWorldMatrix;
            Gizmos.color = new Color(col.r, col.g, col.b, 0.1f);
            Gizmos.DrawCube(b.center, b.size);
            Gizmos.color = new Color(col.r, col.g, col.b, 0.25f);
            Gizmos.DrawWireCube(b.center, b.size);
            
            Gizmos.matrix = mat;
            Gizmos.color = Color.yellow;
            Gizmos.DrawSphere(node.room.transform.position, 1f);
            foreach (var link in node.links)
            {
                // Each link is drawn as two segments: from the room to the connecting snap node,
                // then from that snap node to the child room.
                Gizmos.DrawLine(node.room.transform.position, link.snapNode.transform.position);
                Gizmos.DrawLine(link.snapNode.transform.position, link.node.room.transform.position);
            }
        }
    }
}
