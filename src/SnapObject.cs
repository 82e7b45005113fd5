using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A level piece and its snap nodes.
/// </summary>
public class SnapObject : MonoBehaviour
{
	public List<SnapNode> nodes = new List<SnapNode>();
}
