using UnityEngine;

/// <summary>
/// An icon atlas prefab: its material and the size of one icon of the grid. The texture size is
/// read from the material's main texture.
/// </summary>
public class IconSheet : MonoBehaviour
{
	[SerializeField] private Material m_material;
	[SerializeField] private int m_iconWidth;
	[SerializeField] private int m_iconHeight;

	public Material Material
	{
		get { return m_material; }
	}

	public int IconWidth
	{
		get { return m_iconWidth; }
	}

	public int IconHeight
	{
		get { return m_iconHeight; }
	}

	public int TextureWidth
	{
		get { return m_material.mainTexture.width; }
	}

	public int TextureHeight
	{
		get { return m_material.mainTexture.height; }
	}
}
