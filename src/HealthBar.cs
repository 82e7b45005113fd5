using UnityEngine;

/// <summary>
/// Shows an actor's health fraction on an EZ GUI progress bar.
/// </summary>
public class HealthBar : MonoBehaviour
{
	[SerializeField]
	private UIProgressBar m_bar;

	private Actor m_actor;

	public Actor Actor
	{
		set { m_actor = value; }
	}

	public void Hide(bool a_hide)
	{
		m_bar.Hide(a_hide);
	}

	private void Update()
	{
		if (m_actor && m_actor.Destroyable)
		{
			m_bar.Value = m_actor.Destroyable.Percentage;
		}
	}
}
