using UnityEngine;

public static class TransformUtility
{
	/// <summary>
	/// Parents the component's transform and keeps its local position, rotation and scale.
	/// </summary>
	public static void SetParent(Component a_child, Transform a_parent)
	{
		Transform t = a_child.transform;
		Vector3 position = t.localPosition;
		Quaternion rotation = t.localRotation;
		Vector3 scale = t.localScale;

		t.parent = a_parent;

		t.localPosition = position;
		t.localRotation = rotation;
		t.localScale = scale;
	}

	/// <summary>
	/// The clone sits under the parent at the prefab's local offsets.
	/// </summary>
	public static T Instantiate<T>(this T a_prefab, Transform a_parent) where T : Component
	{
		T clone = Object.Instantiate(a_prefab) as T;
		SetParent(clone, a_parent);
		return clone;
	}

	/// <summary>
	/// Searches all descendants, depth first, for the first transform with the name; null if none.
	/// </summary>
	public static Transform FindChild(Transform a_parent, string a_name)
	{
		foreach (Transform child in a_parent)
		{
			if (child.name == a_name)
				return child;

			Transform found = FindChild(child, a_name);
			if (found != null)
				return found;
		}
		return null;
	}
}
