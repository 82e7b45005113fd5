/*
 * Shows one character's summons slot as a button with four states. SetCharacter binds the
 * character's slot and ClearCharacter unbinds it, and both recompute the state through CheckState,
 * which sets the text, bar, progress text and icon. While Recharging, Update shows the slot's
 * progress and remaining time and rechecks once the slot is ready, and a null slot stops Update. A
 * press acts only in Empty, with a notice dialogue, or in Ready, which logs a warning.
 */
using MelviNex;
using MelviNex.DataEntities;
using MelviNex.GameState;
using MelviNex.GameState.Entities;
using UnityEngine;

public class UISummonsSlotButton : MonoBehaviour {
	public enum SlotState { Recharging, Ready, Empty, Inactive }

	[SerializeField]
	private Icon				m_icon;
	[SerializeField]
	private SpriteText			m_text;
	[SerializeField]
	private UIProgressBar		m_progressBar;
	[SerializeField]
	private SpriteText			m_progressText;
	[SerializeField]
	private TitleDialogueBox	m_dialogueBox;

	/// <summary>
	/// Null means no slot is bound, and the state is then Inactive.
	/// </summary>
	private SummonsSlotData		m_slot;
	private SlotState			m_slotState;

	private void Start () {
		m_icon.IconType = Core.Env.DataSet.Get<IconType>("help");
		SetCharacter(Core.Service.Data.GameState.Profile.activeCharacter);
	}

	/// <summary>
	/// Use this method to revert to an empty state, without reverting to a callback bound state
	/// </summary>
	public void ClearCharacter() {
		m_slot = null;
		m_slotState = CheckState();
	}

	public void SetCharacter(CharacterData character) {
		m_slot = character.summonsSlot;
		m_slotState = CheckState();
	}

	private void Update() {
		if(m_slot == null) {
			return;
		}

		if(m_slotState == SlotState.Recharging) {
			m_progressBar.Value = m_slot.GetProgress();
			// The remaining time shows as a bare number, 0 when it is null, with no unit
			// formatting.
			m_progressText.Text = (m_slot.timeRemaining ?? 0).ToString();
			if(m_slot.isReady) {
				m_slotState = CheckState();
			}
		}
	}

	/// <summary>
	/// The checks run in order: a null slot first, then ready, then empty. A slot that is neither
	/// ready nor empty is Recharging, and its bar and progress text are left for Update to set.
	/// </summary>
	private SlotState CheckState() {
		if(m_slot == null) {
			m_text.Text = Core.Service.GetLocalisedString("INACTIVE_SUMMONS");
			m_progressBar.Value = 0f;
			m_progressText.Text = string.Empty;
			m_icon.IconType = Core.Env.DataSet.Get<IconType>("Empty Portrait");
			return SlotState.Inactive;
		} else if(m_slot.isReady) {
			m_text.Text = Core.Service.GetLocalisedString("COLLECT_SUMMONS");
			m_progressBar.Value = 1f;
			m_progressText.Text = string.Empty;
			m_icon.IconType = Core.Env.DataSet.Get<IconType>("Empty Portrait");
			return SlotState.Ready;
		} else if(m_slot.isEmpty) {
			m_text.Text = Core.Service.GetLocalisedString("EMPTY_SUMMONS");
			m_progressBar.Value = 0f;
			m_progressText.Text = string.Empty;
			m_icon.IconType = Core.Env.DataSet.Get<IconType>("Empty Portrait");
			return SlotState.Empty;
		} else {
			m_text.Text = Core.Service.GetLocalisedString("WAITING");
			m_icon.IconType = Core.Env.DataSet.Get<IconType>("hourglass");
			return SlotState.Recharging;
		}
	}

	private void OnButtonPressed() {
		switch(m_slotState) {
		case SlotState.Empty:
			EmptyAction();
			break;
		case SlotState.Ready:
			ReadyAction();
			break;
		case SlotState.Recharging:
			break;
		case SlotState.Inactive:
			break;
		}
	}

	private void EmptyAction() {
		m_dialogueBox.ShowDialogueBox(
			Core.Service.GetLocalisedString("SLOT_NO_SUMMONS_AVAILABLE"),
			null,
			Core.Service.GetLocalisedString("OK"),
			false
		);
	}

	private void ReadyAction() {
		Core.Env.Logger.LogWarning("Summons are no longer collected");
	}

	/// <summary>
	/// True exactly when CheckState would return Recharging for a bound slot. It reads m_slot
	/// directly, so a slot must be bound.
	/// </summary>
	bool IsRecharging() {
		return !m_slot.isEmpty && !m_slot.isReady;
	}
}
