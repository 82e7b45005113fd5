/*
 * Moves the game between title, loader and quest scenes through a static State that outlives scene
 * loads. The static StartQuest, FailQuest and ReloadQuest methods report an analytics event,
 * record state where they need to and load the "loader" scene. CompleteQuest records state and
 * moves the run's inventory, gold and progress into the saved profile, but loads no scene itself.
 * The LoadManager placed in the loader scene then reads that state. In Start it either generates a
 * new quest or commits the finished one, and in Update it waits for the conversation before
 * loading the quest or returning to the title scene.
 */
using UnityEngine;
using System.Linq;
using MelviNex.DataEntities;
using MelviNex.GameState.Entities;

public class LoadManager : MonoBehaviour {
    public enum State {
        Start,
        Complete,
        Fail
    }

    [SerializeField] private CoreController m_coreControllerPrefab;
    [SerializeField] private GameObject m_expositionPath;
    [SerializeField] private GameObject m_skipPath;

    /// <summary>
    /// Static so it survives Application.LoadLevel and is seen by the new instance in the loader
    /// scene; before any call it holds Start, the first enum value.
    /// </summary>
    private static State m_state;
    
    public static State CurrentState {
        get { return m_state; }
    }

	private void Awake() {
	}

	/// <summary>
	/// Start generates the quest and shows the exposition objects, Complete commits the profile,
	/// and Fail does nothing here; its handling is in Update.
	/// </summary>
	private void Start() {
        if(m_state == State.Start) {
			// New quest
            QuestGenerator.Instance.Generate();
            m_expositionPath.SetActiveRecursively(true);
        } else if(m_state == State.Complete) {
            Core.Service.Data.GameState.Commit(CommitPolicyType.MissionComplete);
        }
    }

    /// <summary>
    /// Polled every frame: Start waits for the conversation and then loads the generated quest,
    /// Complete waits for it and then schedules LoadTitle after half a second, and Fail schedules
    /// LoadTitle without waiting.
    /// </summary>
    private void Update() {
        switch(m_state) {
        case State.Start:
            if(Conversation.Instance.IsComplete) {
                QuestGenerator.Instance.Load();
            }
            break;
        case State.Complete:
            if(Conversation.Instance.IsComplete) {
                Invoke("LoadTitle", 0.5f);
            }
            break;
        case State.Fail:
            Invoke("LoadTitle", 0.5f);
            break;
        }
    }

    public static void StartQuest(QuestData quest) {
        var playerProfile = Core.Service.Data.GameState.Profile;
        var character = playerProfile.activeCharacter;
        
        // Two events are sent: one named by the plain event with quest, level and difficulty
        // arguments, and a second whose name has the level appended, e.g. level 7 gives QuestStart
        // followed by "7".
        Core.Env.Reporting.Event(quest.isComplete ? ReportingEvents.QuestReplayStart : ReportingEvents.QuestStart, ReportingArgs.QuestId, quest.quest.entityId, ReportingArgs.PlayerLevel, character.level.ToString(), ReportingArgs.PlayerDiffiulty, character.difficulty.ToString());
        m_state = State.Start;

        Core.Env.Reporting.Event((quest.isComplete ? ReportingEvents.QuestReplayStart : ReportingEvents.QuestStart) + character.level.ToString(), ReportingArgs.PlayerDiffiulty, character.difficulty.ToString());
        // The new generator is not kept in a local; the rest of this class reaches the quest
        // generator through QuestGenerator.Instance.
        new QuestGenerator(playerProfile, character, playerProfile.DrawManifestCard(quest), quest);
        Application.LoadLevel("loader");
    }

    public static void CompleteQuest() {
        var playerProfile = Core.Service.Data.GameState.Profile;
        var character = playerProfile.activeCharacter;

        Core.Env.Reporting.Event(ReportingEvents.QuestCompleted, ReportingArgs.QuestId, QuestGenerator.Instance.questData.quest.entityId, ReportingArgs.PlayerLevel, character.level.ToString(), ReportingArgs.PlayerDiffiulty, character.difficulty.ToString());
        Core.Env.Reporting.Event(ReportingEvents.QuestCompleted + character.level.ToString(), ReportingArgs.PlayerDiffiulty, character.difficulty.ToString());
        m_state = State.Complete;

        // Transfer stash to profile
        Player.Instance.Inventory.Stash.CopyTo(character.stash);

        // The item reward is sold into Player.Wallet only when it exists and has a gold value.
        if(Quest.Instance.ItemRewardContainer != null)
        {
            if(Quest.Instance.ItemRewardContainer.goldValue.HasValue)
            {
                Core.Service.Data.StoreService.Sell(Quest.Instance.ItemRewardContainer, Player.Wallet);
            }
        }

        // Transfer gold to profile
        character.gold += Player.Instance.Inventory.Gold;

        // Inventory gold and the quest's gold reward are both added, then inventory gold is zeroed
        // so the same gold is not counted twice.
        character.gold += Quest.Instance.GoldReward;

        Player.Instance.Inventory.Gold = 0;
        Player.Instance.Inventory.IdentifyScrolls = 0;
        
        // Transfer inventory to profile
        character.paperDoll.items = new System.Collections.Generic.List<ItemData>(Player.Instance.Inventory.ItemData);
        character.newActiveAbilities.Clear();

        // Transfer consumable kit
        character.consumables = new System.Collections.Generic.List<ConsumableData>(Player.Instance.Inventory.ConsumableData);
        // Each saved consumable's quantity is set from its transientQuantity.
        character.consumables.ForEach(c => c.quantity = c.transientQuantity);

        // Reset xp & level-up tokens
        character.ResetXPLevelTokens();

        // Flag quest as completed, but don't complete it twice
        var quest = QuestGenerator.Instance.questData;
        // Replays of a finished quest skip all of this: no second completion, summons return,
        // timeline post or class record.
        if(! quest.isComplete) {
            quest.Complete();
            character.CompleteQuest();

            // Return follower to the pool
            Core.Service.Data.SummonsManager.Complete(character);
            // Share on social network
            Core.Service.Remote.SocialService.PostToTimeline(quest);

            // If this is the last quest in a chain then share the chain as well
            if(quest.questChain != null && quest.questChain.entity.quests.Last().entityId == quest.quest.entityId) {
                var chain = character.activeChains.SingleOrDefault(c => c.questChain.entityId == quest.questChain.entityId);
                if(chain != null) {
                    Core.Service.Remote.SocialService.PostToTimeline(chain);
                }
            }

            // Class-based manifest challenges for example: complete the hellgate with each class on normal difficulty
            if(character.summonsSlot.isEmpty) {
                switch(character.difficulty) {
                    case Difficulty.NORMAL:
                        if(! playerProfile.finishedClassesNormal.Contains(character.characterClass)) {
                            playerProfile.finishedClassesNormal.Add(character.characterClass);
                        }
                        break;
                    case Difficulty.HARD:
                        if(! playerProfile.finishedClassesHell.Contains(character.characterClass)) {
                            playerProfile.finishedClassesHell.Add(character.characterClass);
                        }
                        break;
                }
            }
        }

        // The quest object is destroyed after its gold reward and item reward container have been
        // read above.
        Destroy(Quest.Instance.gameObject);
    }
    
    public static void SwitchToLoadingScreen()
    {
        Application.LoadLevel("loader");
    }

    public static void FailQuest() {
        var playerProfile = Core.Service.Data.GameState.Profile;
        var character = playerProfile.activeCharacter;

        Core.Env.Reporting.Event(ReportingEvents.QuestFailed, ReportingArgs.QuestId, QuestGenerator.Instance.questData.quest.entityId, ReportingArgs.PlayerLevel, character.level.ToString(), ReportingArgs.PlayerDiffiulty, character.difficulty.ToString());
        Core.Env.Reporting.Event(ReportingEvents.QuestFailed + character.level.ToString(), ReportingArgs.PlayerDiffiulty, character.difficulty.ToString());
        // Fail needs no conversation: the loader scene's Update schedules LoadTitle on its first
        // frame.
        m_state = State.Fail;
        Destroy(Quest.Instance.gameObject);
        Application.LoadLevel("loader");
    }

    public static void ReloadQuest() {
        // Without a generator there is no quest to retry, so nothing is destroyed or reported.
        if(QuestGenerator.Instance == null) {
            Debug.LogError("No quest to reload!");
            return;
        }

        var playerProfile = Core.Service.Data.GameState.Profile;
        var character = playerProfile.activeCharacter;

        // m_state is left unchanged, so the loader scene acts on whatever state the last
        // StartQuest, CompleteQuest or FailQuest call recorded.
        Destroy(Quest.Instance.gameObject);
        
        Core.Env.Reporting.Event(ReportingEvents.QuestRetried, ReportingArgs.QuestId, QuestGenerator.Instance.questData.quest.entityId);
        Core.Env.Reporting.Event(ReportingEvents.QuestRetried + character.level.ToString());
        Application.LoadLevel("loader");
    }

    /// <summary>
    /// Target of the delayed Invoke calls: lets an existing generator finish with Done, then loads
    /// the title scene.
    /// </summary>
    private void LoadTitle() {
        if(QuestGenerator.Instance != null) {
            QuestGenerator.Instance.Done();
        }
        Application.LoadLevel("title");
    }
}
