/*
 * Drives the start-quest button from the active character's summons slot through three states.
 * CheckState reads the slot, writes the matching label, description, bar value and colours, and
 * returns Ready, Empty or Waiting. Update refreshes the countdown while Waiting and rechecks when
 * the slot turns ready, or leaves Ready when it no longer is. A press first handles pending client
 * or data updates, then dispatches on the stored state: Waiting offers a free or paid hurry, and
 * Ready loads the next quest.
 */
using System.Linq;
using MelviNex;
using MelviNex.DataEntities;
using MelviNex.GameState;
using MelviNex.GameState.Entities;
using UnityEngine;

public class UIStartQuestButton : MonoBehaviour {
	public enum SlotState { Waiting, Ready, Empty }

	[SerializeField]
	private ControlBase m_button;
	[SerializeField]
	private SpriteText m_text;
	[SerializeField]
	private SpriteText m_description;
	[SerializeField]
	private UIProgressBar m_progressBar;
	[SerializeField]
	private TitleDialogueBox m_dialogueBox;
	[SerializeField]
	private MapsMenuQuestLoader m_questLoader;

	[SerializeField]
	private Color m_progressPartial;
	[SerializeField]
	private Color m_progressSkip;
	[SerializeField]
	private Color m_progressReady;

	[SerializeField]
	private UIProgressBar m_progressGlow;

	/// <summary>
	/// Last result of CheckState. Update and OnButtonPressed act on it rather than on the live
	/// slot, so it must be recomputed whenever the slot may change.
	/// </summary>
	SlotState m_slotState;

	// Use this for initialization
	void Start() {
		m_button.SetValueChangedDelegate(OnButtonPressed);
	}

	public void OnEnable () {
		// evaluate character from profile data as fallback if SetCharacter has failed
		SetCharacter(Core.Service.Data.GameState.Profile.activeCharacter);
	}

	public void ClearCharacter() {
		m_slotState = CheckState();
	}

	public void SetCharacter(CharacterData character) {
		m_slotState = CheckState();
	}

	void Update() {
		var slot = Core.Service.Data.GameState.Profile.activeCharacter.summonsSlot;
		if(m_slotState == SlotState.Waiting) {
			// The bar shows one minus the slot's progress, so a progress of 0.25 shows as 0.75.
			m_progressBar.Value = 1f - slot.GetProgress();
			string timeString = string.Empty;
			// Under 60 seconds the text shows rounded-up seconds, up to 60 rounded-up minutes it
			// shows minutes, and beyond that hours and minutes. Examples: 45 gives 45 seconds, 60
			// gives 1 minute, 61 gives 2 minutes, 3599 gives 60 minutes, and 3601 gives 1 hour 0
			// minutes. A null time counts as 0.
			if(Mathf.CeilToInt((float)System.TimeSpan.FromSeconds(slot.timeRemaining ?? 0).TotalSeconds) < 60) {
				timeString = Mathf.CeilToInt((float)System.TimeSpan.FromSeconds(slot.timeRemaining ?? 0).TotalSeconds) + " " + Core.Service.GetLocalisedString("SECONDS").ToLower();
			} else if(Mathf.CeilToInt((float)System.TimeSpan.FromSeconds(slot.timeRemaining ?? 0).TotalMinutes) <= 60) {
				timeString = Mathf.CeilToInt((float)System.TimeSpan.FromSeconds(slot.timeRemaining ?? 0).TotalMinutes) + " " + Core.Service.GetLocalisedString("MINUTES").ToLower();
			} else {
				timeString = new System.TimeSpan(0, 0, slot.timeRemaining ?? 0).Hours + " " + Core.Service.GetLocalisedString("HOURS").ToLower() + " " +
				new System.TimeSpan(0, 0, slot.timeRemaining ?? 0).Minutes + " " + Core.Service.GetLocalisedString("MINUTES").ToLower();
			}
			m_description.Text = string.Format(Core.Service.GetLocalisedString("WAITING_DESCRIPTION"), timeString);

			// The skip colour stays until CheckState sets another colour.
			if(slot.inFreeUnlockThreshold) {
				m_progressBar.Color = m_progressSkip;
			}

			// When the slot turns ready, CheckState switches the labels and bar to the Ready look.
			if(slot.isReady) {
				m_slotState = CheckState();
			}
		}
		// Update never rechecks an Empty state. Only OnEnable, SetCharacter or ClearCharacter
		// leave it.
		if(m_slotState == SlotState.Ready && !slot.isReady) {
			m_slotState = CheckState();
		}
	}

	SlotState CheckState() {
		var slot = Core.Service.Data.GameState.Profile.activeCharacter.summonsSlot;
		if(slot.isReady) {
			var character = Core.Service.Data.GameState.Profile.activeCharacter;
			var questChain = slot.questChain;
			// The quest shown is the next one in the character's active chain for the slot's quest
			// chain. If the character has not started the chain, it is the chain's first quest.
			// The position counts from one, so the third quest shows as 3.
			var activeChain = character.activeChains.FirstOrDefault(c => c.questChain == questChain);
			var quest = activeChain != null ? activeChain.GetNext().quest : questChain.entity.quests.First();
			var chainName = Core.Service.GetLocalisedString(questChain.entity.name);
			var questName = Core.Service.GetLocalisedString(quest.entity.name);
			int index = questChain.entity.quests.FindIndex(qt => qt == quest);
			m_text.Text = Core.Service.GetLocalisedString("BEGIN_QUEST");
			m_description.Text = chainName + " " + (index + 1) + " : " + questName;
			m_progressBar.Value = 1f;

			m_progressGlow.Value = 1f;
			m_progressBar.Color = m_progressReady;
			m_progressGlow.Hide(false);
			return SlotState.Ready;
		} else if(slot.isEmpty) {
			m_text.Text = Core.Service.GetLocalisedString("EMPTY_SUMMONS");
			m_description.Text = Core.Service.GetLocalisedString("CONTENT_COMPLETE_DESCRIPTION");
			m_progressBar.Value = 0.0f;
			m_progressBar.Value = 0.0f;

			m_progressBar.Color = m_progressPartial;
			m_progressGlow.Hide(true);
			return SlotState.Empty;
		} else {
			m_text.Text = Core.Service.GetLocalisedString("WAITING");
			m_description.Text = string.Empty;
			m_progressBar.Color = m_progressPartial;
				m_progressGlow.Hide(true);
			return SlotState.Waiting;
		}
	}

	void OnButtonPressed(IUIObject obj) {
		// A pending client or data update takes priority over the slot. The state is committed
		// locally before the dialogue offers the update or a restart to the preloader.
		if(Core.Service.Data.GameState.ClientUpdateRequired) {
			Core.Service.Data.GameState.Commit(CommitPolicyType.LocalOnly);
			m_dialogueBox.ShowDialogueBox(
				string.Format(Core.Service.GetLocalisedString("CLIENT_UPDATE_REQUIRED")),
				CoreController.Instance.PerformClientUpdate,
				Core.Service.GetLocalisedString("UPDATE"),
				true
			);
		} else if(Core.Service.Data.GameState.DataUpdateRequired) {
			Core.Service.Data.GameState.Commit(CommitPolicyType.LocalOnly);
			m_dialogueBox.ShowDialogueBox(
				string.Format(Core.Service.GetLocalisedString("DATA_UPDATE_REQUIRED")),
				CoreController.Instance.ResetToPreloader,
				Core.Service.GetLocalisedString("RESTART"),
				true
			);
		} else {
			switch(m_slotState) {
			case SlotState.Waiting:
				WaitingAction();
				break;
			case SlotState.Ready:
				ReadyAction();
				break;
			case SlotState.Empty:
				EmptyAction();
				break;
			}
		}
	}

	void WaitingAction() {
		Core.Env.Reporting.Event(ReportingEvents.HurrySummonsPrompt);
		var slot = Core.Service.Data.GameState.Profile.activeCharacter.summonsSlot;
		PremiumPurchaseType hurrySummonsType;
		string baseHurrySummonsTime;
		// Below the configured free unlock threshold, the hurry is free and
		// FreeHurrySummonsConfirm hurries the slot directly. Otherwise the dialogue quotes the
		// remaining minutes, rounded up, and the gold value of the hurrySummonsStandard purchase.
		if((slot.timeRemaining ?? 0) < GameProperties.Instance.summons.freeUnlockThreshold) {
			m_dialogueBox.ShowDialogueBox(
				string.Format(Core.Service.GetLocalisedString("SUMMONS_FREE_HURRY_DIALOGUE_BOX")),
				FreeHurrySummonsConfirm,
				Core.Service.GetLocalisedString("SUMMONS_HURRY"),
				null,
				Core.Service.GetLocalisedString("CANCEL"),
				false
				);
		} else {
			hurrySummonsType = Core.Env.DataSet.Get<PremiumPurchaseType>("hurrySummonsStandard");
			baseHurrySummonsTime = Mathf.CeilToInt((float)System.TimeSpan.FromSeconds(slot.timeRemaining ?? 0).TotalMinutes) + " " + Core.Service.GetLocalisedString("MINUTES").ToLower();
			m_dialogueBox.ShowDialogueBox(
				string.Format(Core.Service.GetLocalisedString("SUMMONS_HURRY_DIALOGUE_BOX"), baseHurrySummonsTime, hurrySummonsType.goldValue.Value.ToString("N0")),
				HurrySummonsConfirm,
				Core.Service.GetLocalisedString("SUMMONS_HURRY"),
				() => Core.Env.Reporting.Event(ReportingEvents.HurrySummonsCancelled),
				Core.Service.GetLocalisedString("CANCEL"),
				false
				);
		}
	}

	void FreeHurrySummonsConfirm() {
		var slot = Core.Service.Data.GameState.Profile.activeCharacter.summonsSlot;
		slot.Hurry();
	}

	void HurrySummonsConfirm() {
		// The purchase is paid from the player's wallet. Only on success is the slot hurried and
		// the game state committed with the HurrySummons policy. Not enough funds opens the gold
		// pack prompt, and any other result does nothing.
		PurchaseResult result = Core.Service.Data.StoreService.Purchase(Core.Env.DataSet.Get<PremiumPurchaseType>("hurrySummonsStandard"), Player.Wallet);
		if(result == PurchaseResult.Success) {
			// m_slotState is not set here. Update rechecks once the slot reports ready.
			FreeHurrySummonsConfirm();
			Core.Service.Data.GameState.Commit(CommitPolicyType.HurrySummons);
		} else if(result == PurchaseResult.NotEnoughFunds) {
			GoldCurrencyPackMenu.Instance.ShowInsufficentGoldPrompt(() => Core.Env.Reporting.Event(ReportingEvents.HurrySummonsPurchaseMoreGold));
		}
	}

	void EmptyAction() {
	}

	void ReadyAction() {
		// A null active quest is logged as an error and the press is ignored. With unspent ability
		// points, the dialogue lets the player open Training or start the quest anyway. Otherwise
		// the quest loads at once.
		var quest = Core.Service.Data.SummonsManager.GetActiveQuest(Core.Service.Data.GameState.Profile.activeCharacter);
		if(quest == null) {
			Core.Env.Logger.LogError("Summons Slot refers to an inactive quest");
			return;
		}

		if(Core.Service.Data.GameState.Profile.activeCharacter.abilityPoints > 0) {
			m_dialogueBox.ShowDialogueBox(
				string.Format(Core.Service.GetLocalisedString("UNSPENT_ABILITY_POINTS_PROMPT"),
				Core.Service.Data.GameState.Profile.activeCharacter.abilityPoints),
				() => UIPanelManager.instance.BringIn("Training"),
				Core.Service.GetLocalisedString("TRAINING_BUTTON"),
				() => m_questLoader.LoadQuest(quest),
				Core.Service.GetLocalisedString("BEGIN_QUEST_DIALOGUE_BUTTON"),
				false
			);
		}
		else {
			m_questLoader.LoadQuest(quest);
		}
	}
}
