/*
 * Shows the name and health bar of the player's target. Each frame Update picks the last enemy
 * target if there is one, else the current target. The setter refreshes the display only when the
 * target changes, and it hides both elements when the target, its actor or the actor type is
 * missing.
 */
using UnityEngine;

public class TargetStatus : MonoBehaviour {
	[SerializeField]
	private SpriteText	m_name;
	[SerializeField]
	private HealthBar	m_healthBar;

	private Targetable	m_target;
	private Targetable	Target {
		set
		{
			if(m_target != value) {
				m_target = value;
				RefreshTargetGUI();
			}
		}
	}

	private void RefreshTargetGUI() {
		if(m_target && m_target.Actor && m_target.Actor.ActorType != null) {
			m_name.Text = Core.Service.GetLocalisedString(m_target.Actor.ActorType.name);
			m_healthBar.Actor = m_target.Actor;
			m_name.Hide(false);
			m_healthBar.Hide(false);
		} else {
			m_name.Hide(true);
			m_healthBar.Hide(true);
		}
	}

	private void Start () {
		RefreshTargetGUI();
	}

	private void Update () {
		if(Player.Instance != null) {
			Target = Player.Instance.LastEnemyTarget ? Player.Instance.LastEnemyTarget : Player.Instance.CurrentTarget;
		}
	}
}
