using System;
using UnityEngine;

/// <summary>
/// One pooled number or word that drifts away from a world point and fades, then hands itself
/// back to the FloatingTextManager.
/// </summary>
public class FloatingText : MonoBehaviour
{
	/// <summary>
	/// The manager keeps one Configuration per value, in this order; from PlayerDamage on the
	/// values are the player's side.
	/// </summary>
	public enum Category
	{
		Damage,
		CriticalDamage,
		Healing,
		Warning,
		Incoming,
		IncomingCritical,
		PlayerDamage,
		PlayerTakingDamage,
		PlayerTakingCriticalDamage,
		PlayerHealing,
		PlayerGold
	}

	[Serializable]
	public class Configuration
	{
		public Category category;
		public Color color = Color.white;
		public float duration = 1.0f;
		public float speed = 1.0f;
	}

	[SerializeField]
	private SpriteText m_spriteText;

	private Configuration m_config;
	private Vector3 m_worldPosition;
	private Vector3 m_direction;
	private float m_time;

	public string Text
	{
		set { m_spriteText.Text = value; }
	}

	public Vector3 WorldPosition
	{
		set
		{
			m_worldPosition = value;
			transform.position = value;
		}
	}

	public Configuration Config
	{
		set
		{
			m_config = value;
			m_spriteText.Color = value.color;
			m_direction = FloatingTextManager.Instance.GetDirection(value.category);
		}
	}

	public void Reset()
	{
		m_time = 0.0f;
	}

	private void Update()
	{
		m_time += Time.deltaTime;
		if (m_time >= m_config.duration)
		{
			FloatingTextManager.Instance.Destroy(this);
			return;
		}

		// Drifts at speed along its direction and fades out over the duration.
		transform.position = m_worldPosition + m_direction * m_config.speed * m_time;
		Color color = m_config.color;
		color.a *= 1.0f - m_time / m_config.duration;
		m_spriteText.Color = color;
	}
}
