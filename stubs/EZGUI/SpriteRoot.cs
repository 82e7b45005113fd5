// Stand-in for the EZ GUI plug-in (its SpriteManager 2 sprite core), written from the game's callers.
// Sprites draw nothing; they keep their hidden state, colour and size.
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class SpriteRoot : MonoBehaviour
{
	public enum ANCHOR_METHOD
	{
	}

	public bool hideAtStart;
	public float width;
	public float height;
	public Color color = Color.white;

	protected bool m_hidden;

	public Color Color
	{
		get { return color; }
		set { SetColor(value); }
	}

	protected virtual void Start()
	{
		if (hideAtStart)
			Hide(true);
	}

	public virtual void SetColor(Color c)
	{
		color = c;
	}

	public virtual void Hide(bool tf)
	{
		m_hidden = tf;
	}

	public bool IsHidden()
	{
		return m_hidden;
	}

	public virtual void SetUVs(Rect uv)
	{
	}
}

public class SpriteBase : SpriteRoot
{
}

public class UIAutoSprite : SpriteBase
{
	public void SetMaterial(Material m)
	{
		renderer.sharedMaterial = m;
	}
}

public class TextureAnim
{
}

public class CSpriteFrame
{
}

public class SpriteText : MonoBehaviour
{
	public string text = "";
	public Color color = Color.white;

	protected bool m_hidden;

	public string Text
	{
		get { return text; }
		set { text = value; }
	}

	public Color Color
	{
		get { return color; }
		set { color = value; }
	}

	public void Hide(bool tf)
	{
		m_hidden = tf;
	}

	public bool IsHidden()
	{
		return m_hidden;
	}
}
