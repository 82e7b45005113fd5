using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A connection point of a level piece. Building nodes linked to another piece's Building node
/// join their rooms in the spawn graph.
/// </summary>
public class SnapNode : MonoBehaviour
{
	public enum NodeType
	{
		Building
	}

	public NodeType nodeType;

	/// <summary>
	/// The piece this node belongs to.
	/// </summary>
	public SnapObject owner;

	public List<SnapNode> links = new List<SnapNode>();
}
