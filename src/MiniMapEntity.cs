using UnityEngine;

/// <summary>
/// Marks an object to show on the minimap with an icon, a child object with a renderer.
/// </summary>
public class MiniMapEntity : MonoBehaviour
{
	private GameObject m_icon;

	/// <summary>
	/// The object drawn on the minimap for this entity.
	/// </summary>
	public GameObject Icon
	{
		get
		{
			if (m_icon == null)
			{
				CreateIcon();
			}
			return m_icon;
		}
	}

	void Awake()
	{
		if (m_icon == null)
		{
			CreateIcon();
		}
	}

	void CreateIcon()
	{
		m_icon = new GameObject("MiniMapIcon");
		m_icon.transform.parent = transform;
		m_icon.transform.localPosition = Vector3.zero;
		m_icon.AddComponent<MeshRenderer>();
	}
}
