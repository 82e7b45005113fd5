using UnityEngine;
using MelviNex.DataEntities;

/// <summary>
/// Draws one cell of an icon sheet on the sprite of the same object. Setting null hides the sprite.
/// </summary>
[RequireComponent(typeof(SpriteRoot))]
public class Icon : MonoBehaviour
{
	private IconType m_iconType;

	public SpriteRoot Sprite
	{
		get { return GetComponent<SpriteRoot>(); }
	}

	public IconType IconType
	{
		get { return m_iconType; }
		set
		{
			m_iconType = value;
			if (m_iconType == null)
			{
				Sprite.Hide(true);
				return;
			}

			Sprite.renderer.sharedMaterial = m_iconType.GetMaterial();
			Sprite.SetUVs(m_iconType.GetUVs());
			Sprite.Hide(false);
		}
	}
}
