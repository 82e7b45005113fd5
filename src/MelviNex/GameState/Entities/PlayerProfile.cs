/*
 * Keeps one player's persistent state that is shared across their characters: scrambled bank gold,
 * class credits, unlocked classes and skins, the manifest card deck, friends, per-friend mail
 * inboxes and granted rewards. Beside it sit the quest chain and quest progress records. Incoming
 * server data enters through ProcessMailContainer, which sends friend changes and gifts through
 * ProcessMessages and attachments through ProcessMail. PerformMaintenance repairs a loaded profile
 * in a fixed order: it builds missing lists, moves the old shared gold, stash and blacksmith into
 * each character, prunes bad entries, grants free content, re-applies rewards and converts retired
 * currencies. QuestChainData and QuestData follow the same pattern and return false from
 * maintenance when their type link is broken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.Data.Entities;
using Core.Data.StateManager;
using Core.Helpers;
using JsonFx.Json;
using MelviNex.DataEntities;
using MelviNex.GameState.Entities.Messages;
using MelviNex.Services.Data;
using MelviNex.Services.Remoting.Results;

namespace MelviNex.GameState.Entities {
    [Serializable]
    public class PlayerProfile : IEntityContainer, IMaintainable, IStateEntity, IStorable {
        /// <summary>
        /// Each successful Unlock of a class or skin increments this. It is marked JsonIgnore, so
        /// it is not written with the profile's JSON.
        /// </summary>
        [JsonIgnore]
        public int transactionToken;

        #region Gold

        [Obsolete ("Moved to CharacterData")]
        public int gold;
        
        /// <summary>
        /// Bank gold is scrambled to prevent hacking by storing a random modifier.
        /// </summary>
        [JsonIgnore]
        public int bankGold_raw; 

        /// <summary>
        /// Bank gold is scrambled to prevent hacking by storing a random modifier.
        /// </summary>
        [JsonIgnore]
        public int bankGold_random; 
        public StashData bank = new StashData ();
        /// <summary>
        /// The real amount is the sum of the two ignored fields. Each assignment draws a fresh
        /// offset, so the stored raw value changes even when the amount does not. Example: setting
        /// 1000 with an offset of 300 stores raw 700 and random 300, and the getter returns 700 +
        /// 300 = 1000.
        /// </summary>
        public int bankGold {
            get { return bankGold_raw + bankGold_random; }
            set {
                bankGold_random = Env.Random.Range (0, short.MaxValue);
                bankGold_raw = value - bankGold_random;
            }
        }
        #endregion

        #region Gems

        [Obsolete ("No longer used, converted to character credits and gold")]
        public int gems;

        #endregion

        #region Credits

        public int classCredits;

        #endregion

        #region Scrolls

        [Obsolete ("Moved to CharacterData")]
        public int identifyScrolls;

        #endregion

        #region Stash and Blacksmith

        [Obsolete ("Moved to CharacterData")]
        public BlacksmithData blacksmith;

        [Obsolete ("Moved to CharacterData")]
        public StashData stash;

        #endregion

        #region Login Data

        public string facebookId;
        public bool isFacebookLinked { get { return !string.IsNullOrEmpty (facebookId); } }

        public void UnLinkToFacebook () {
            facebookId = null;
        }

        public void LinkToFacebook (string facebookId) {
            this.facebookId = facebookId;
        }
        #endregion

        #region Player Data

        public string firstName;
        public string lastName;

        /// <summary>
        /// Indicates whether the player has run through the tutorial
        /// and is ready to play the full game.
        /// </summary>
        public bool isActivated;

        #endregion

        #region WalletLogic

        /// <summary>
        /// Spending power is the active character's gold plus the optional wallet's gold, and an
        /// item with no gold value is never affordable. Example: 40 character gold and a wallet of
        /// 20 against a price of 50 gives 60 &gt;= 50, so the result is true.
        /// </summary>
        public bool CanAfford (IPurchasable a_purchasable, IWallet a_wallet = null) {
            int goldAvailable = activeCharacter.gold + (a_wallet != null ? a_wallet.gold : 0);
            if (!a_purchasable.goldValue.HasValue) return false;
            return a_purchasable.goldValue.Value <= goldAvailable;
        }

        #endregion

        #region Manifest Deck

        /// <summary>
        /// DrawManifestCard takes cards from the front, and ReturnManifestCard puts cards back at
        /// the front.
        /// </summary>
        public List<ManifestCard> manifestDeck = new List<ManifestCard> ();

        #endregion

        #region Character Unlock Data

        public List<EntityRef<ClassType>> unlockedClasses = new List<EntityRef<ClassType>> ();

        public List<EntityRef<ClassType>> finishedClassesNormal = new List<EntityRef<ClassType>> ();
        public List<EntityRef<ClassType>> finishedClassesHell = new List<EntityRef<ClassType>> ();

        public void ResetDecks () {
            ResetManifestDeck ();
        }

        /// <summary>
        /// Rebuilds the deck from scratch. Each ManifestType in the data set contributes
        /// deckInstances cards, then the whole list is shuffled. Example: type A with 2 instances
        /// and type B with 1 yields A, A, B in shuffled order, and a type with zero instances adds
        /// nothing.
        /// </summary>
        void ResetManifestDeck () {
            var manifestTypes = Env.DataSet.GetSet<ManifestType> ();

            manifestDeck = new List<ManifestCard> ();
            foreach (var manifestType in manifestTypes) {
                for (int i = 0; i < manifestType.deckInstances; i++) {
                    manifestDeck.Add (new ManifestCard () {
                        manifest = manifestType
                    });
                }
            }

            manifestDeck = manifestDeck.Shuffle ().ToList ();
        }

        public void ReturnManifestCard(ManifestCard card)
        {
            // Inserting at index 0 makes a returned card the very next one DrawManifestCard hands
            // out, ahead of the shuffled remainder.
            manifestDeck.Insert(0, card);
        }

        /// <summary>
        /// A completed quest gets a new replay card from the game properties and leaves the deck
        /// untouched. Otherwise an empty deck is rebuilt first. Null comes back only when the
        /// rebuilt deck is still empty, that is, when no manifest type has any deck instances.
        /// </summary>
        public ManifestCard DrawManifestCard (QuestData a_quest) {
            if (a_quest.isComplete) {
                return new ManifestCard () {
                    manifest = GameProperties.Instance.quest.replayManifest
                };
            }

            if (manifestDeck.Count == 0)
                ResetManifestDeck ();

            var card = manifestDeck.FirstOrDefault ();
            if (card == null)
                return null;

            // Remove drops the first matching element, which is the card just read from the front.
            manifestDeck.Remove (card);
            return card;
        }

        #endregion

        #region IStorable

        public string StorageKey { get { return "GameState_PlayerProfile"; } }

        #endregion

        #region Social

        public List<FriendData> friends = new List<FriendData> ();
        public List<MailInboxData> mail = new List<MailInboxData> ();

        /// <summary>
        /// SingleOrDefault throws if two inboxes share a friend id. ProcessMail keeps one box per
        /// friend by creating a box only when this lookup returns null.
        /// </summary>
        public MailInboxData GetMailbox(Guid friendProfileId) {
            return mail.SingleOrDefault(m => m.friendProfileId == friendProfileId);
        }

        /// <summary>
        /// Replaces any friend with the same profileId, so the updated entry moves to the end of
        /// the list. Only a first-time friend is checked against invitedFriends by facebookId, and
        /// a match unlocks the social artifact. The friend's maintenance runs before it is stored,
        /// and its return value is ignored.
        /// </summary>
        public void UpdateFriend(FriendData friend) {

            var existing = friends.SingleOrDefault(f => f.profileId == friend.profileId);
            if (existing != null) {
                friends.Remove(existing);
            }
            else {
                if (invitedFriends.Any(f => f.facebookId == friend.facebookId)) {
                    artifactLoadout.UnlockSocal();
                    Env.Logger.Log("Invited friend started playing, unlock social artifact");
                }
            }
            friend.PerformMaintenance();
            friends.Add(friend);
        }

        /// <summary>
        /// Also drops that friend's inbox, so no mail is kept for someone who is no longer in the
        /// list.
        /// </summary>
        public void RemoveFriend(Guid friendProfileId) {
            friends.RemoveAll(f => f.profileId == friendProfileId);
            mail.RemoveAll(m => m.friendProfileId == friendProfileId);
        }

        /// <summary>
        /// Merges the server's inboxes into the local ones, appending each mail to the box for the
        /// same friend. Returns true when the sequence contains at least one mailbox, even if every
        /// mail in it was skipped; a null sequence yields false.
        /// </summary>
        public bool ProcessMail (IEnumerable<MailInboxData> inbox) {
            bool foundMail = false;
            if (inbox != null) {
                foreach (var mailbox in inbox) {
                    foundMail = true;
                    var existingBox = GetMailbox (mailbox.friendProfileId);

                    if (existingBox == null) {
                        Env.Logger.Log ("Creating new mailbox for " + mailbox.friendProfileId);
                        existingBox = new MailInboxData {
                            friendProfileId = mailbox.friendProfileId
                        };
                        this.mail.Add (existingBox);
                    }

                    Env.Logger.Log ("Processing mail from " + existingBox.friendProfileId + " with " + mailbox.mail.Count () + " mails");

                    foreach (var mail in mailbox.mail) {
                        // Null mails and mails without an attachment are logged and dropped rather
                        // than stored.
                        if (mail == null || mail.attachment == null) {
                            Env.Logger.LogWarning ("Attempt to add mail with null attachment - ignoring");
                            continue;
                        }

                        Env.Logger.Log ("Adding " + mail.attachment + " to the inbox");

                        existingBox.mail.Add (mail);
                    }
                }
            }

            if (foundMail)
                Env.Logger.Log ("Received mail");

            return foundMail;
        }

        /// <summary>
        /// Dispatches on the runtime message type. Any message, including one of an unrecognised
        /// type, makes the result true.
        /// </summary>
        public bool ProcessMessages (IEnumerable<MessageData> messages) {
            bool foundMessages = false;
            if (messages != null) {
                foreach (var message in messages) {
                    foundMessages = true;

                    if (message is RemoveFriendMessage) {
                        var removeFriendMessage = message as RemoveFriendMessage;
                        this.RemoveFriend (removeFriendMessage.friendProfileId);
                    } else if (message is AddFriendMessage) {
                        var addFriendMessage = message as AddFriendMessage;
                        this.UpdateFriend (addFriendMessage.friendProfile);
                    } else if (message is GiftMessage) {
                        var gift = message as GiftMessage;

                        // Gift gold goes to every character, not only the active one, while class
                        // credits go to the shared profile. Example: a 100-gold gift with three
                        // characters adds 300 gold in total.
                        characters.ForEach (c => c.gold += gift.gold);
                        classCredits += gift.classCredits;
                    }
                }
            }

            if (foundMessages)
                Env.Logger.Log ("Received messages");
            return foundMessages;
        }

        public bool ProcessMailContainer (IMailContainer container) {
            // The non-short-circuit | makes sure both messages and mail are processed even when
            // the first call returns true. The result is true if either call found anything.
            return ProcessMessages (container.Messages) | ProcessMail (container.Mail);
        }

        #endregion

        #region Character

        /// <summary>
        /// Nullable so that a profile with no selection can be told apart; activeCharacter repairs
        /// invalid values.
        /// </summary>
        public int? activeCharacterIndex;

        /// <summary>
        /// While set, this overrides the stored selection. It is excluded from both binary and JSON
        /// serialization, so it is never persisted.
        /// </summary>
        [NonSerialized]
        [JsonIgnore]
        public CharacterData scenarioCharacter;
        /// <summary>
        /// Returns the scenario character if one is set, otherwise the indexed character. Reading
        /// this rewrites a missing or out-of-range index to 0, and it returns null only when there
        /// are no characters. Example: index 5 with three characters becomes 0, and the first
        /// character is returned.
        /// </summary>
        public CharacterData activeCharacter {
            get {
                if (scenarioCharacter != null) {
                    return scenarioCharacter;
                }

                if (activeCharacterIndex == null || activeCharacterIndex < 0 || activeCharacterIndex >= characters.Count ()) {
                    if (characters.Count () == 0) 
                        return null;

                    activeCharacterIndex = 0;
                    return characters[activeCharacterIndex.Value];
                }

                return characters[activeCharacterIndex.Value];
            }
        }
        public List<CharacterData> characters = new List<CharacterData> ();
        #endregion

        #region Settings

        public bool shownGemsUpdate;

        #endregion

        #region Artifacts
        public ArtifactLoadoutData artifactLoadout = new ArtifactLoadoutData ();
        #endregion

        #region Free Things

        /// <summary>
        /// Keeps the invite time as raw ticks; the JsonIgnore'd property rebuilds a UTC DateTime
        /// from them.
        /// </summary>
        public class FriendInviteData : IEntityContainer {
            public string facebookId;
            public long inviteDateUTCTicks;

            [JsonIgnore]
            public DateTime inviteDateUTC {
                get { return new DateTime (inviteDateUTCTicks, DateTimeKind.Utc); }
                // Only the Ticks are stored, with no time-zone conversion, so callers must pass a
                // UTC value to get a correct UTC time back.
                set { inviteDateUTCTicks = value.Ticks; }
            }
        }

        public class RewardData {
            public string rewardName;
            public DateTime rewardDate;
        }

        public List<FriendInviteData> invitedFriends = new List<FriendInviteData> ();

        public List<EntityRef<RewardType>> rewards = new List<EntityRef<RewardType>> ();

        /// <summary>
        /// Refuses null, and refuses a single-use reward that is already present; a reward that is
        /// not single-use can be added again. A newly added reward is applied at once through the
        /// last list entry. PerformMaintenance then applies it again on every later pass via
        /// ApplyRewards.
        /// </summary>
        public bool GiveReward (RewardType a_rewardType) {
            if (a_rewardType == null || a_rewardType.singleUse && rewards.Contains (a_rewardType))
                return false;

            Env.Logger.Log ("Adding " + a_rewardType.entityId + " reward to profile");
            rewards.Add (a_rewardType);
            rewards.Last ().entity.Apply ();
            return true;
        }

        /// <summary>
        /// A null list is treated as having no rewards.
        /// </summary>
        public bool HasReward (RewardType a_rewardType) {
            if (rewards == null)
                return false;

            return rewards.Contains (a_rewardType);
        }

        /// <summary>
        /// Runs Apply again for each stored reward, including every repeated copy of a reward that
        /// is not single-use.
        /// </summary>
        public void ApplyRewards () {
            foreach (RewardType reward in rewards) {
                reward.Apply ();
            }
        }
        
        #endregion

        #region Skins

        public List<EntityRef<SkinType>> unlockedSkins = new List<EntityRef<SkinType>> ();

        #endregion

        #region Maintenance

        /// <summary>
        /// Always returns true. The migration below runs before characters are maintained and
        /// before free classes are unlocked, so migrated characters already own a blacksmith when
        /// Unlock adds a slot to each of them.
        /// </summary>
        public bool PerformMaintenance () {
            if (bank == null)
                bank = new StashData ();

            bank.PerformMaintenance ();

            // Update Gold
            // Previously there was a single gold/stash and blacksmith for all characters
            // These data members have been deprecated so migrate the data.
            var needUpgrade = stash != null && blacksmith != null;
            // Migration runs only when both old containers are present. Each character's gold is
            // overwritten, not added to, with the shared gold, and each character gets its own
            // copies of the shared stash and blacksmith. The shared fields are then zeroed or
            // nulled, so this runs once.
            if (needUpgrade && characters != null) {
                foreach (var c in characters) {
                    c.gold = gold;

                    // Copy Stash
                    c.stash = new StashData ();
                    stash.CopyTo (c.stash);

                    c.blacksmith = new BlacksmithData ();
                    blacksmith.CopyTo (c.blacksmith);
                }

                gold = 0;
                stash = null;
                
                // Reset identify slots as they may be in the old data
                this.blacksmith.identifySlots.ForEach (s => s.ForceClear ());
                blacksmith = null;
            }

            if (friends == null)friends = new List<FriendData>();

            // Friend entries are only checked for null here; their own maintenance runs in
            // UpdateFriend.
            var removed = friends.RemoveAll (f => f == null);
            if (removed > 0) Env.Logger.LogWarning ("Removed " + removed + " null values in the friend list");

            if (manifestDeck == null) manifestDeck = new List<ManifestCard> ();
            // Unlike friends, cards, inboxes and characters are removed whenever their own
            // maintenance returns false.
            removed = manifestDeck.RemoveAll (e => !e.PerformMaintenance ());
            if (removed > 0) Env.Logger.LogWarning ("Removed " + removed + " invalid manifest cards from the deck");

            if (mail == null) mail = new List<MailInboxData> ();
            removed = mail.RemoveAll (e => !e.PerformMaintenance ());
            if (removed > 0) Env.Logger.LogWarning ("Removed " + removed + " invalid mail inboxes");

            if (characters == null) characters = new List<CharacterData> ();
            removed = characters.RemoveAll (e => !e.PerformMaintenance ());
            if (removed > 0) Env.Logger.LogWarning ("Removed " + removed + " invalid characters");

            artifactLoadout.PerformMaintenance ();

            // Free classes are unlocked here. An Unlock that brings the count to two therefore
            // also opens a bank page and a blacksmith slot for each character.
            var freeClasses = Env.DataSet.GetSet<ClassType> ().Where (c => c.isFree);
            foreach (var free in freeClasses) {
                if (!isUnlocked (free)) {
                    Env.Logger.Log ("Unlocking free character " + free.entityId);
                    Unlock (free);
                }
            }

            // Every class's default skin is unlocked, whether or not the class itself is unlocked.
            var classTypes = Env.DataSet.GetSet<ClassType> ();
            foreach (var c in classTypes) {
                if (c.defaultSkin != null && !isUnlocked ((SkinType)c.defaultSkin)) {
                    Env.Logger.Log ("Unlocking default skin " + c.defaultSkin.entityId);
                    Unlock ((SkinType)c.defaultSkin);
                }
            }

            var freeSkins = Env.DataSet.GetSet<SkinType> ().Where (s => s.isFree);
            foreach (var free in freeSkins) {
                if (!isUnlocked (free)) {
                    Env.Logger.LogWarning ("Unlocking free skin " + free.entityId);
                    Unlock (free);
                }
            }

            // Rewards are re-applied after the characters and unlocks are settled.
            ApplyRewards();

            ConvertGems ();

            return true;
        }

        /// <summary>
        /// Converts retired gems and identify scrolls into other currencies and then zeroes them,
        /// so each conversion runs at most once per profile. The counts are first saved to device
        /// storage under fixed keys.
        /// </summary>
        void ConvertGems () {
            if (gems > 0) {
                var gemsPerClassToken = GameProperties.Instance.currency.gemsPerClassToken;
                Env.Logger.Log ("Found " + gems + " gems, converting to gold");

                Env.DeviceStorage.Set ("gemsToConvert", gems);

                // Integer division drops the remainder, and the result replaces the current
                // classCredits. Example: 25 gems at 10 gems per token gives 2 credits.
                classCredits = gems / gemsPerClassToken;

                // This is the gold each character receives. Example: 10 gems at
                // 5 gold per gem adds 50 gold to every character.
                int goldPerCharacter = gems * GameProperties.Instance.currency.goldPerGem;
                foreach (CharacterData c in characters) {
                    c.gold += goldPerCharacter;
                }

                gems = 0;
            }

            // Scrolls become gold for every character, at the scroll count times goldPerScroll.
            // Example: 4 scrolls at 25 gold each add 100 gold to each character.
            if (identifyScrolls > 0) {
                Env.Logger.Log ("Found " + identifyScrolls + " scrolls, converting to gold");
                Env.DeviceStorage.Set ("scrollsToConvert", identifyScrolls);

                int goldPerCharacter = identifyScrolls * GameProperties.Instance.currency.goldPerScroll;
                foreach (var c in characters) {
                    c.gold += goldPerCharacter;
                }

                identifyScrolls = 0;
            }
        }

        #endregion

        #region Unlock

        /// <summary>
        /// Compares by entityId, so distinct references to the same class count as one.
        /// </summary>
        public bool isUnlocked (ClassType classType) {
            return unlockedClasses.Any (c => c.entityId == classType.entityId);
        }

        /// <summary>
        /// Returns false without any changes when the class is already unlocked.
        /// </summary>
        public bool Unlock (ClassType classType) {
            if (isUnlocked (classType)) {
                Env.Logger.LogWarning ("Class type " + classType.ToString () + " is already unlocked");
                return false;
            }

            unlockedClasses.Add (classType);
            ++transactionToken;

            // First unlock we get 1 page
            if (unlockedClasses.Count == 2) {
                bank.UnlockNextPage ();

                characters.ForEach (c => {
                    c.blacksmith.UnlockNextSlot ();
                });
            }

            return true;
        }

        public bool isUnlocked (SkinType skinType) {
            return unlockedSkins.Any (c => c.entityId == skinType.entityId);
        }

        /// <summary>
        /// Follows the same rules as the class overload, but without the bank and blacksmith
        /// rewards.
        /// </summary>
        public bool Unlock (SkinType skinType) {
            if (isUnlocked (skinType)) {
                Env.Logger.LogWarning ("Skin type " + skinType.ToString () + " is already unlocked");
                return false;
            }

            unlockedSkins.Add (skinType);
            ++transactionToken;

            return true;
        }

        #endregion
    }

    /// <summary>
    /// Tracks progress through one quest chain as a list of QuestData kept in the chain's own
    /// order.
    /// </summary>
    public class QuestChainData : IEntityContainer, IMaintainable {
        public EntityRef<QuestChainType> questChain;
        public List<QuestData> quests = new List<QuestData> ();
        public bool postedToFacebook;

        public QuestChainData () { }
        /// <summary>
        /// Creates one record per quest in the chain type, in the type's order, each linked back to
        /// the chain.
        /// </summary>
        public QuestChainData (QuestChainType type) {
            questChain = type;

            for (int i = 0; i < type.quests.Count; i++) {
                quests.Add (new QuestData ((QuestType)type.quests[i], (QuestChainType)questChain));
            }
        }

        /// <summary>
        /// Also true for an empty list, since All holds vacuously.
        /// </summary>
        public bool allQuestsComplete { get { return quests.All (q => q.isComplete); } }

        /// <summary>
        /// Returns the first incomplete quest in list order, or null once every quest is complete.
        /// </summary>
        public QuestData GetNext () {
            return quests.Where (q => !q.isComplete).FirstOrDefault ();
        }

        /// <summary>
        /// Returns the last completed quest in list order, which can come after an incomplete one
        /// if quests were finished out of order.
        /// </summary>
        public QuestData GetLastCompleted () {
            return quests.LastOrDefault (q => q.isComplete);
        }

        /// <summary>
        /// Returns false for a missing or broken chain link. Otherwise it removes null or broken
        /// quests, removes quests no longer in the chain, appends quests the chain has gained, and
        /// then reorders the list to match the chain.
        /// </summary>
        public bool PerformMaintenance () {

            if (questChain == null || !questChain.isValidAndHasValue) {
                Env.Logger.LogWarning("Quest Chain data has broken link to quest chain " + (questChain == null ? "NULL" : questChain.entityId));
                return false;
            }

            if (quests == null) quests = new List<QuestData>();
            var removed = quests.RemoveAll (q => q == null || !q.PerformMaintenance ());
            if (removed > 0) Env.Logger.LogWarning ("Removed " + removed + " invalid quests from Quest Chain " + questChain.entity.entityId);

            // Update any new quests
            if (questChain.entity.quests != null) {
                var chainQuestIds = questChain.entity.quests.Select (q => q.entityId);
                removed = quests.RemoveAll (q => chainQuestIds.Contains (q.quest.entityId) == false);
                if (removed > 0) Env.Logger.LogWarning ("Removed " + removed + " extra quests from Quest Chain " + questChain.entity.entityId);

                var assignedQuestIds = quests.Select (q => q.quest.entityId);
                // Quests added here use the one-argument constructor, so their questChain link is
                // left unset.
                var missingQuests = questChain.entity.quests.Where (q => !assignedQuestIds.Contains (q.entityId)).Select (q => new QuestData ((QuestType)q));
                if (missingQuests.Count () > 0) {
                    Env.Logger.LogWarning ("Adding " + missingQuests.Count () + " new quests to Quest Chain " + questChain.entity.entityId);
                    quests.AddRange (missingQuests);
                }

                // Moves each expected quest into position i. Example: chain A, B, C with stored C,
                // A becomes C, A, B after appending, then A, C, B at i = 0, then A, B, C at i = 1.
                for (int i = 0; i < questChain.entity.quests.Count; i++) {
                    var currQuest = questChain.entity.quests[i];
                    if (currQuest.entityId != quests[i].quest.entityId) {
                        Env.Logger.LogWarning ("Moving out of order quest");
                        var quest = quests.Where (q => q.quest.entityId == currQuest.entityId).Single ();
                        quests.Remove (quest);
                        quests.Insert (i, quest);
                    }
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Holds progress on one quest; completion is recorded only as a timestamp.
    /// </summary>
    public class QuestData : IEntityContainer, IMaintainable {
        public EntityRef<QuestType> quest;

        /// <summary>
        /// Wraps the nullable ticks, where null means not completed.
        /// </summary>
        [JsonIgnore]
        public DateTime? completedDateUTC {
            get {
                if (completedDateUTCTicks == null)
                    return null;

                return new DateTime (completedDateUTCTicks.Value, DateTimeKind.Utc);
            }
            set {
                if (value == null)
                    completedDateUTCTicks = null;
                else
                    completedDateUTCTicks = value.Value.Ticks;
            }
        }
        public long? completedDateUTCTicks {get;set;}

        public bool postedToFacebook;

        public EntityRef<QuestChainType> questChain;

        public QuestData () { }
        public QuestData (QuestType type) { quest = type; }
        public QuestData (QuestType type, QuestChainType chain) {
            quest = type;
            questChain = chain;
        }

        /// <summary>
        /// Derived solely from whether a completion time is set.
        /// </summary>
        public bool isComplete {
            get {
                return completedDateUTC != null;
            }
        }

        /// <summary>
        /// Calling this again overwrites the earlier completion time with the current clock.
        /// </summary>
        public void Complete () {
            completedDateUTC = Env.Clock.UtcNow;
        }

        /// <summary>
        /// Returns false only when the quest link is missing or invalid.
        /// </summary>
        public bool PerformMaintenance () {
            if (quest == null || !quest.isValidAndHasValue) {
                Env.Logger.LogWarning ("Quest Data no has broken link to " + (quest == null ? "NULL" : quest.entityId));
                return false;
            }

            return true;
        }
    }
}
