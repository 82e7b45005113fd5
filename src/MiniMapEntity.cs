using System;
using UnityEngine;

/// <summary>
/// Marks an object to show on the minimap.
/// </summary>
public class MiniMapEntity : MonoBehaviour
{
	/// <summary>
	/// The object drawn on the minimap for this entity.
	/// </summary>
	public GameObject Icon
	{
		get { throw new NotImplementedException("minimap icon (issue 14)"); }
	}
}
