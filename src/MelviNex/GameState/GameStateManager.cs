/*
 * Keeps the player profile in step between device storage, cloud key-value storage and a remote
 * profile service, and records purchase audits alongside it. The profile id, the two tokens and
 * the save metadata live in Env.DiskStorage and are read again on every access. Profile and audit
 * state come from lazily created JSON state managers. Registration has to succeed before any
 * server call, and a profile check then sets hasVerifiedProfile, which server saves require. Each
 * async operation raises a start event and a complete event carrying an error string; conflict
 * events let a handler claim an ExternalCallbackEvent, or else a default choice runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MelviNex.DataEntities;
using MelviNex.DataEntities.CurrencyPacks;
using Core;
using Core.Data.StateManager;
using MelviNex.Services;
using MelviNex.Services.Remoting.Results.Profile;
using MelviNex.Services.Data;
using Core.Remoting;
using Core.Data.Entities;
using MelviNex.GameState;
using MelviNex.GameState.Entities;
using MelviNex.GameState.Entities.Auditing;
using MelviNex.Services.Remoting.Results;
using Core.Helpers;
using Core.Services;
using UnityEngine;

namespace MelviNex.GameState {
    /// <summary>
    /// Holds in-memory flags (operations in progress, pending notifications, verification) next to
    /// values persisted on disk. Async chains share these flags and the PendingCommit and
    /// pending-audit fields, so a change to one flow can affect the others.
    /// </summary>
    public class GameStateManager {

        public delegate void OnProfileCheckStartHandler();
        /// <summary>
        /// Every event starts with an empty delegate, so it can be raised without a null check even
        /// when nothing has subscribed.
        /// </summary>
        public event OnProfileCheckStartHandler OnProfileCheckStart = delegate {};


        /// <summary>
        /// Passed to conflict handlers together with the actions they may choose from. A handler
        /// that will run one of the actions itself, now or later, must call Handle() before
        /// returning. The raiser checks Handled immediately after the event returns and runs its
        /// default action when the flag is still false.
        /// </summary>
        public class ExternalCallbackEvent {

            public bool Handled { get; private set; }

            public void Handle() {
                Handled = true;
            }

        }


        /// <summary>
        /// Raised from PerformProfileCheck when the server holds a newer save and silentCheck is
        /// false. If no handler calls Handle, useServerVersion runs.
        /// </summary>
        public delegate void OnProfileConflictHandler(ExternalCallbackEvent e, Action useServerVersion, Action useLocalVersion);
        public event OnProfileConflictHandler OnProfileConflict = delegate {};


        /// <summary>
        /// The error is null or empty on success. In the registered path profileUpdated carries the
        /// restartRequired value from DoCheckProfileStatus; after a fresh registration it is passed
        /// as false.
        /// </summary>
        public delegate void OnProfileCheckCompleteHandler(string error, bool profileUpdated);
        public event OnProfileCheckCompleteHandler OnProfileCheckComplete = delegate {};


        public delegate void OnRegistrationStartHandler();
        public event OnRegistrationStartHandler OnRegistrationStart = delegate {};


        public delegate void OnRegistrationCompleteHandler (string error);
        public event OnRegistrationCompleteHandler OnRegistrationComplete = delegate {};

        public delegate void OnRevertToServerStartHandler();
        public event OnRevertToServerStartHandler OnRevertToServerStart = delegate {};


        public delegate void OnRevertToServerCompleteHandler (string error);
        public event OnRevertToServerCompleteHandler OnRevertToServerComplete = delegate {};


        public delegate void OnCommitStartHandler ();
        public event OnCommitStartHandler OnCommitStart = delegate {};


        public delegate void OnCommitCompleteHandler (string error);
        public event OnCommitCompleteHandler OnCommitComplete = delegate {};


        public delegate void OnRefreshFriendsStartHandler();
        public event OnRefreshFriendsStartHandler OnRefreshFriendsStart = delegate {};


        public delegate void OnRefreshFriendsCompleteHandler(string error);
        public event OnRefreshFriendsCompleteHandler OnRefreshFriendsComplete = delegate {};


        public delegate void OnLinkToFacebookStartHandler();
        public event OnLinkToFacebookStartHandler OnLinkToFacebookStart = delegate {};


        /// <summary>
        /// Raised when the Facebook account already belongs to another server profile. If it is
        /// left unhandled, revertToServer runs.
        /// </summary>
        public delegate void OnLinkToFacebookConflictHandler(ExternalCallbackEvent e, Action revertToServer, Action cancelFacebookLink);
        public event OnLinkToFacebookConflictHandler OnLinkToFacebookConflict = delegate {};

        /// <summary>
        /// Raised when the restored profile cannot be downloaded or parsed. The first action
        /// reloads the local copy and is also the default when unhandled; the second adopts the
        /// restored tokens and saves the local profile.
        /// </summary>
        public delegate void OnLinkToFacebookBadProfileHandler(ExternalCallbackEvent e, Action cancelLink, Action saveLocalToServer);
        public event OnLinkToFacebookBadProfileHandler OnLinkToFacebookBadProfile = delegate {};

        public delegate void OnLinkToFacebookCompleteHandler(string error, bool profileUpdated);
        public event OnLinkToFacebookCompleteHandler OnLinkToFacebookComplete = delegate {};

        /// <summary>
        /// Raised by the DataUpdateRequired setter each time it is set to true, including repeated
        /// true assignments.
        /// </summary>
        public delegate void OnDataSetUpdateRequiredHandler();
        public event OnDataSetUpdateRequiredHandler OnDataSetUpdateRequired = delegate {};

        /// <summary>
        /// Serialized profile bytes waiting for a server save. Commit (as a force-save during an
        /// active commit) and DoServerCommitAsync write it; DoServerSaveAsync reads it and then
        /// sets the field back to null.
        /// </summary>
        private class CommitData {
            public byte[] PublicData;
            public byte[] PrivateData;
        }
    
        /// <summary>
        /// Keys into Env.DiskStorage. The private token, public token and profile id keys are also
        /// used as Env.CloudStorage keys by SyncWithCloud and DoCloudRecovery. Unauthenticate
        /// removes every key here except IsTrustedKey and LastFriendRefreshUTCKey.
        /// </summary>
        private static readonly string IsTrustedKey = "PROFILE_TIMESTAMP";
        private static readonly string PrivateTokenKey = "PROFILE_PRIVATE_TOKEN";
        private static readonly string PublicTokenKey = "PROFILE_PUBLIC_TOKEN";
        private static readonly string DeviceTokenKey = "PROFILE_DEVICE_TOKEN";
        private static readonly string ProfileIdKey = "PROFILE_ID";
        private static readonly string CommitCountKey = "PROFILE_COMMIT_COUNT";
        private static readonly string SaveFailedKey = "PROFILE_SAVE_FAILED";
        private static readonly string LastSaveUTCKey = "PROFILE_LAST_SAVE_UTC";
        private static readonly string LastFriendRefreshUTCKey = "PROFILE_LAST_FRIEND_REFRESH";

        /// <summary>
        /// Auditing depends on the commit start and complete handlers, and friend refreshing
        /// depends on the profile-check complete handler, so these subscriptions have to exist
        /// before the first Commit or PerformProfileCheck. The pending-audit lists are created here
        /// so Audit can append to them at any time.
        /// </summary>
        public GameStateManager() {
            Core.Env.RemoteNotificationsManager.OnRemoteNotificationReceived += HandleEnvRemoteNotificationsManagerOnRemoteNotificationReceived;

            OnCommitStart += Auditing_OnCommitStart;
            OnCommitComplete += Auditing_OnCommitComplete;
            OnProfileCheckComplete += FriendRefresh_OnProfileCheckComplete;
            PendingFundingAudits = new System.Collections.Generic.List<FundingAuditData>();
            PendingPurchaseAudits = new System.Collections.Generic.List<PurchaseAuditData>();
        }
    
        /// <summary>
        /// Read/Write Entity to the stprage interface
        /// </summary>
        public Guid PublicToken {
            // Reads storage on each access and returns Guid.Empty when the key is missing. The
            // same pattern is used by PrivateToken and ProfileId.
            get {
                var stored = Core.Env.DiskStorage.GetGuid(PublicTokenKey);
                return stored.HasValue ? stored.Value : Guid.Empty;
            }
            private set {
                Core.Env.DiskStorage.Set(PublicTokenKey, value);
            }
        }
        
        /// <summary>
        /// Read/Write Entity to the stprage interface
        /// </summary>
        public Guid PrivateToken {
            get {
                var stored = Core.Env.DiskStorage.GetGuid(PrivateTokenKey);
                return stored.HasValue ? stored.Value : Guid.Empty;
            }
            private set {
                Core.Env.DiskStorage.Set(PrivateTokenKey, value);
            }
        }

        /// <summary>
        /// Read/Write Entity to the stprage interface
        /// </summary>
        public Guid ProfileId {
            get {
                var stored = Core.Env.DiskStorage.GetGuid(ProfileIdKey);
                return stored.HasValue ? stored.Value : Guid.Empty;
            }
            private set {
                Core.Env.DiskStorage.Set(ProfileIdKey, value);
            }
        }


        /// <summary>
        /// Read/Write Entity to the stprage interface
        /// </summary>
        public bool IsTrusted {
            // Stored from the isTrusted field of each successful profile status response, and
            // defaults to false when never stored.
            get {
                var stored = Core.Env.DiskStorage.GetBool(IsTrustedKey);
                return stored.HasValue ? stored.Value : false;
            }
            set {
                Core.Env.DiskStorage.Set(IsTrustedKey, value);
            }
        }

        private bool _DataUpdateRequired;
        /// <summary>
        /// The setter can also clear the flag, as ProcessServerStatus does when the checksums
        /// match; the event fires only on true.
        /// </summary>
        public bool DataUpdateRequired {
            get {
                return _DataUpdateRequired;
            }
            set {
                _DataUpdateRequired = value;
                if(value) {
                    OnDataSetUpdateRequired();             
                }
            }
        }

        /// <summary>
        /// Recomputed by ProcessServerStatus from each server status: true when the server's client
        /// version differs from Env.ClientVersion.
        /// </summary>
        public bool ClientUpdateRequired { get; set; }
        /// <summary>
        /// Depends only on ProfileId; the tokens are not checked, so DoCloudRecovery and
        /// Authenticate make the profile count as registered as soon as the id is written.
        /// </summary>
        public bool isRegistered {
            get {
                return ProfileId != Guid.Empty;
            }
        }

        /// <summary>
        /// Kept in memory only, so it starts false for each instance. DoServerSaveAsync refuses to
        /// save until a profile check or a registration without a server profile sets it true.
        /// </summary>
        public bool hasVerifiedProfile { get; private set; }

        /// <summary>
        /// Takes the last six characters of the standard hyphenated GUID text. For example, an id
        /// ending in "...-0a1b2c4f2a9c" yields "4f2a9c".
        /// </summary>
        public string UserId {
            get {
                string id = ProfileId.ToString();
                return id.Substring(id.Length-6, 6);
            }
        }

        /// <summary>
        /// Joins the first five characters of each token with a hyphen, for example "3f2a1-9bc04".
        /// Registration is judged by ProfileId alone, so the tokens are not checked here.
        /// </summary>
        public string ProfileDescriptor {
            get {
                if(!isRegistered) return "Unauthenticated";
                return string.Format("{0}-{1}", PrivateToken.ToString().Substring(0,5), PublicToken.ToString().Substring(0,5));
            }
        }

        /// <summary>
        /// Writes the three identity values to cloud storage as strings and calls Sync;
        /// DoCloudRecovery reads them back with ReadGuid. Nothing is written while unregistered or
        /// when cloud storage is unavailable.
        /// </summary>
        public void SyncWithCloud() {
            if(Env.CloudStorage.isAvailable && isRegistered) {
                Core.Env.Logger.Log("Writing preferences to cloud");
                Env.CloudStorage.Set(PrivateTokenKey, PrivateToken.ToString());
                Env.CloudStorage.Set(PublicTokenKey, PublicToken.ToString());
                Env.CloudStorage.Set(ProfileIdKey, ProfileId.ToString());
                Env.CloudStorage.Sync();
            }
        }

        public string DeviceToken {
            get {
                return Env.DiskStorage.Get(DeviceTokenKey);
            }
            private set {
                Env.DiskStorage.Set(DeviceTokenKey, value);
            }
        }

        /// <summary>
        /// Static and stored on disk. Set from the server's ProfileSaveUTC after a successful load,
        /// restore or save, and compared with the server value in DoCheckProfileStatus to choose
        /// which copy is newer.
        /// </summary>
        public static DateTime? LastSaveUTC {
            get {
                return Env.DiskStorage.GetDate(LastSaveUTCKey);
            }
            private set {
                Env.DiskStorage.Set(LastSaveUTCKey, value);
            }
        }

        /// <summary>
        /// Set when RefreshFriends succeeds and cleared by Reload. A null value counts as
        /// DateTime.MinValue in FriendRefresh_OnProfileCheckComplete, so a refresh through Facebook
        /// is due.
        /// </summary>
        public static DateTime? LastFriendRefreshUTC {
            get {
                return Env.DiskStorage.GetDate(LastFriendRefreshUTCKey);
            }
            private set {
                Env.DiskStorage.Set(LastFriendRefreshUTCKey, value);
            }
        }

        /// <summary>
        /// True after a server save is rejected or fails to connect, and false after a successful
        /// save; Unauthenticate removes it.
        /// </summary>
        private static bool SaveFailed {
            get {
                var stored = Core.Env.DiskStorage.GetBool(SaveFailedKey);
                return stored != null ? stored.Value : false;
            }
            set {
                Env.DiskStorage.Set(SaveFailedKey, value);
            }
        }

        /// <summary>
        /// The three pending flags are set by remote notifications and cleared together by
        /// ProcessMailContainer, as well as by the individual Clear methods.
        /// </summary>
        private bool _pendingMail;
        public bool PendingMail {
            get { return _pendingMail; }
            private set { _pendingMail = value; }
        }
        
        private bool _pendingFriends;
        public bool PendingFriends {
            get { return _pendingFriends; }
            private set { _pendingFriends = value; }
        }

        public bool PendingGift { get; private set; }

        #region Event Stack Handling

        public void ClearPendingGift() {
            PendingGift = false;
        }
        #endregion
        
        public void ClearPendingMail() {
            PendingMail = false;
        }
        
        public void ClearPendingFriends() {
            PendingFriends = false;
        }

        /// <summary>
        /// LoadInProgress covers DoLocalLoad and DoServerLoadAsync, LinkToFacebookInProgress is
        /// reset on each completion path of LinkToFacebook, and CommitInProgress blocks overlapping
        /// commits and profile checks.
        /// </summary>
        public bool LoadInProgress { get; private set; }
        public bool LinkToFacebookInProgress { get; private set; }
        public bool CommitInProgress { get; private set; }
        public bool ProfileCheckInProgress { get; private set; }
        /// <summary>
        /// True between OnCommitStart and OnCommitComplete; while it is set, Audit diverts new
        /// records to the pending lists.
        /// </summary>
        public bool BlockAuditStorage { get; private set; }

        public bool BlockVerifyOnResume { get; set; }

        private CommitData PendingCommit { get; set; }
        private List<FundingAuditData> PendingFundingAudits { get; set; }
        private List<PurchaseAuditData> PendingPurchaseAudits { get; set; }

        /// <summary>
        /// Shared by the profile status and save responses. DataUpdateRequired is reassigned every
        /// time, so a matching checksum clears an earlier true value; a mismatch raises
        /// OnDataSetUpdateRequired through the setter.
        /// </summary>
        private void ProcessServerStatus(IServerStatus serverStatus) {
            ClientUpdateRequired = serverStatus.ClientVersion != Core.Env.ClientVersion;
            DataUpdateRequired = serverStatus.DataSetChecksum != MelviNexDataSet.Checksum;

            if(ClientUpdateRequired) {
                Core.Env.Logger.Log(string.Format("Client update is required - Expected '{0}' but has '{1}'", serverStatus.ClientVersion, Core.Env.ClientVersion));               
            }
            
            if(DataUpdateRequired) {
                Core.Env.Logger.Log(string.Format("Data update required - Expected '{0}' but has '{1}'", serverStatus.DataSetChecksum, MelviNexDataSet.Checksum));          
            }
        }


        /// <summary>
        /// Stores zero. Commit calls this after reaching a policy's threshold, and CommitCount
        /// calls it to create the key.
        /// </summary>
        private static void ResetCommitCount() {
            Core.Env.DiskStorage.Set(CommitCountKey, 0);
        }

        /// <summary>
        /// Goes through the CommitCount getter, so a missing key is created as 0 and then stored as
        /// 1.
        /// </summary>
        private static void IncrementCommitCount() {
            Core.Env.DiskStorage.Set(CommitCountKey, CommitCount+1);
        }

        /// <summary>
        /// Stores the new identity on disk first and then mirrors it to cloud storage, so a
        /// reinstall can recover it through DoCloudRecovery.
        /// </summary>
        private void Authenticate(Guid privateToken, Guid publicToken, Guid profileId) {
            PrivateToken = privateToken;
            PublicToken = publicToken;
            ProfileId = profileId;

            SyncWithCloud();
        }

        /// <summary>
        /// After this isRegistered is false, and the next DoRegisterAsync either tries cloud
        /// recovery (if it has not failed before) or registers a new account. Profile state on disk
        /// is not touched.
        /// </summary>
        private void Unauthenticate() {
            Env.DiskStorage.Remove(PublicTokenKey);
            Env.DiskStorage.Remove(PrivateTokenKey);
            Env.DiskStorage.Remove(ProfileIdKey);
            Env.DiskStorage.Remove(CommitCountKey);
            Env.DiskStorage.Remove(LastSaveUTCKey);
            Env.DiskStorage.Remove(SaveFailedKey);
            Env.DiskStorage.Remove(DeviceTokenKey);
        }

        /// <summary>
        /// Creates the key on first read so IncrementCommitCount always has a stored value to build
        /// on.
        /// </summary>
        private static int CommitCount {
            get {
                if(!Core.Env.DiskStorage.HasKey(CommitCountKey)) {
                    ResetCommitCount();
                    return 0;
                }
                var stored = Core.Env.DiskStorage.GetInt(CommitCountKey);
                return (stored != null) ? stored.Value : 0;   
            }
        }

        /// <summary>
        /// First access registers a JSON-backed state manager with Env and loads or creates the
        /// stored profile. Profile and every profile method go through here, so touching Profile is
        /// enough to load it.
        /// </summary>
        private StateManager<PlayerProfile> _ProfileManager;
        public StateManager<PlayerProfile> ProfileManager {
            get {
                if(_ProfileManager == null) {
                        Env.RegisterStateManager<PlayerProfile, JsonStateManager<PlayerProfile>>();
                        _ProfileManager = Env.GetStateManager<PlayerProfile>();
                        _ProfileManager.LoadOrCreate();
                }
                return _ProfileManager;
            }
        }

        /// <summary>
        /// Created lazily like ProfileManager. Its state collects funding and purchase audits until
        /// a successful server save sends and resets them.
        /// </summary>
        private StateManager<AuditData> _AuditManager;
        private StateManager<AuditData> AuditManager {
            get {
                if(_AuditManager == null) {
                    Env.RegisterStateManager<AuditData, JsonStateManager<AuditData>>();
                    _AuditManager = Env.GetStateManager<AuditData>();
                    _AuditManager.LoadOrCreate();
                }
                return _AuditManager;
            }
        }

        /// <summary>
        /// Set once cloud recovery fails and never cleared, so later registrations on this instance
        /// go straight to the server.
        /// </summary>
        private bool failedCloudRecovery;
        public PlayerProfile Profile { get { return ProfileManager.State; } }

        #region Event Handlers
        /// <summary>
        /// Holding new audits back while a commit runs matters because a successful server save
        /// calls AuditManager.Reset, which would otherwise drop records added after the audit bytes
        /// were serialized.
        /// </summary>
        private void Auditing_OnCommitStart() {
            BlockAuditStorage = true;
        }

        /// <summary>
        /// Runs for failed and successful commits alike. Pending audits are merged into the audit
        /// state and written to disk once, and only when at least one list had entries.
        /// </summary>
        private void Auditing_OnCommitComplete(string error) {
            BlockAuditStorage = false;
            bool isNewData = false;
            if(PendingPurchaseAudits.Count > 0) {
                AuditManager.State.PurchaseAudit.AddRange(PendingPurchaseAudits);
                PendingPurchaseAudits.Clear();
                isNewData = true;
            }
            if(PendingFundingAudits.Count > 0) {
                AuditManager.State.FundingAudit.AddRange(PendingFundingAudits);
                PendingFundingAudits.Clear();
                isNewData = true;
            }
            if(isNewData) {
                AuditManager.Commit();
            }
        }

        /// <summary>
        /// Runs after every profile check, whatever the error. For example, with
        /// friendRefreshPeriod of 7 a refresh 10 days old goes through Facebook and one 2 days old
        /// reloads friend profiles from the social service; a lost Facebook login unlinks the
        /// profile instead.
        /// </summary>
        private void FriendRefresh_OnProfileCheckComplete(string error, bool profileUpdated) {
            if((LastFriendRefreshUTC ?? DateTime.MinValue) < Env.Clock.UtcNow.AddDays(-GameProperties.Instance.server.friendRefreshPeriod)) {
                Core.Env.Logger.Log("Refreshing friends list using Facebook");
                if(Env.FacebookClient.isLoggedIn()) {
                    RefreshFriends();
                } else {
                    Core.Env.Logger.LogWarning("Connection to facebook is no longer valid. Disconnecting profile from facebook");
                    Service.Data.GameState.Profile.UnLinkToFacebook();
                }
            } else {
                Core.Env.Logger.Log("Refreshing friends list from Blob Storage");
                Service.Remote.SocialService.RefreshFriendProfiles();
            }

        }

        /// <summary>
        /// Only the "mail", "friendUpdate" and "gift" types set a flag; any other type is ignored.
        /// </summary>
        private void HandleEnvRemoteNotificationsManagerOnRemoteNotificationReceived (string body, string type, System.Collections.Generic.IDictionary<string, object[]> data) {
            if(type == "mail") {
                PendingMail = true;
            } else if(type == "friendUpdate") {
                PendingFriends = true;
            } else if(type == "gift") {
                Env.Logger.Log("Gift received");
                PendingGift = true;
            }
        }

        #endregion

        #region GameState Interface

        /// <summary>
        /// The order matters: both state managers and pending audits are cleared, the identity is
        /// removed, and then the fresh state gets starting values before it is written to disk, so
        /// the reset survives a restart.
        /// </summary>
        public void Reset() {
            ProfileManager.Reset();
            AuditManager.Reset();
            PendingPurchaseAudits.Clear();
            PendingFundingAudits.Clear();
            Unauthenticate();
            InitProfile(ProfileManager.State);
            ProfileManager.Commit();
        }

        /// <summary>
        /// The price falls back to 0.0 when no product info is present. During a commit the record
        /// waits in the pending list; otherwise it is added and written to disk at once. The two
        /// overloads below follow the same steps for gold packs and skins.
        /// </summary>
        public void Audit(ClassType classType, IAPManager.PurchaseResult result) {

            double price = 0.0;
            if(result.productInfo != null) price = result.productInfo.Price;
            var audit = new FundingAuditData(classType, Service.Data.IAPManager.Marketplace, result.receipt, price, result.purchaseTimeUTC);
            if(BlockAuditStorage) {
                Env.Logger.Log("Saving in progress - adding funding audit to pending list");
                PendingFundingAudits.Add(audit);
            } else {
                AuditManager.State.FundingAudit.Add(audit);
                AuditManager.Commit();
            }
        }

        public void Audit(GoldCurrencyPackType goldPack, IAPManager.PurchaseResult result) {

            double price = 0.0;
            if(result.productInfo != null) price = result.productInfo.Price;


            var audit = new FundingAuditData(goldPack, Service.Data.IAPManager.Marketplace, result.receipt, price, result.purchaseTimeUTC);
            if(BlockAuditStorage) {
                Env.Logger.Log("Saving in progress - adding funding audit to pending list");
                PendingFundingAudits.Add(audit);
            } else {
                AuditManager.State.FundingAudit.Add(audit);
                AuditManager.Commit();
            }
        }

        public void Audit(SkinType skin, IAPManager.PurchaseResult result) {

            double price = 0.0;
            if(result.productInfo != null) price = result.productInfo.Price;

            var audit = new FundingAuditData(skin, Service.Data.IAPManager.Marketplace, result.receipt, price, result.purchaseTimeUTC);
            if(BlockAuditStorage) {
                Env.Logger.Log("Saving in progress - adding funding audit to pending list");
                PendingFundingAudits.Add(audit);
            } else {
                AuditManager.State.FundingAudit.Add(audit);
                AuditManager.Commit();
            }
        }

        /// <summary>
        /// The log line is always written. Purchases paid with gems are always recorded, while
        /// other purchases are recorded only when goldAuditing is enabled on the server properties.
        /// </summary>
        public void Audit(IPurchasable product, bool useGems, DateTime purchaseTimeUTC) {
            Env.Logger.Log(string.Format("Auditing {0} with value of {1} gold", product.stockId, product.goldValue ?? 0));
            if(!useGems && !GameProperties.Instance.server.goldAuditing) return;
            var audit = new PurchaseAuditData(product, purchaseTimeUTC);
            if(BlockAuditStorage) {
                Env.Logger.Log("Saving in progress - adding purchase audit to pending list");
                PendingPurchaseAudits.Add(audit);
            } else {
                AuditManager.State.PurchaseAudit.Add(audit);  
                AuditManager.Commit();    
            }
        }

        /// <summary>
        /// Saves locally on every call and saves to the server only when the matched policy allows
        /// it and its threshold is reached. OnCommitStart is raised first, so audits are buffered
        /// from this point until OnCommitComplete.
        /// </summary>
        public void Commit(CommitPolicyType commitPolicy, Action completeCallback = null) {

            OnCommitStart();
            if(Profile == null) {
                Env.Logger.Log("No player profile data to commit");
                if(completeCallback != null) completeCallback();
                OnCommitComplete("No profile data to save");
                return;
            }

            byte[] privateData;
            // The local write always happens, even when the server part is skipped or deferred
            // below.
            ProfileManager.Commit(out privateData);

            // Could cache privateData here...
            var friendData = new FriendData(Profile, ProfileId, PublicToken, GameProperties.Instance.server.dataSetVersion);
            // The public bytes are a FriendData snapshot of the profile, the identity and the data
            // set version; the private bytes come from the local commit above.
            byte[] publicData = friendData.SerialiseJsonBinary(true);

            // Picks the first CommitPolicySettings entry whose PolicyType matches the request.
            var policy = Env.DataSet.GetSet<CommitPolicySettings>().Where(p => p.PolicyType == commitPolicy).FirstOrDefault();
            // While a commit is running, a force-save replaces any earlier PendingCommit, and
            // DoServerSaveAsync sends it after the current save succeeds. Either way this call
            // returns without invoking completeCallback or raising OnCommitComplete, so
            // BlockAuditStorage stays set until the running commit ends.
            if(CommitInProgress) {
                if(policy.ForceSave) {
                    Env.Logger.Log("Overwriting current pending commit data with force-save request");
                    PendingCommit = new CommitData {
                        PrivateData = privateData,
                        PublicData = publicData
                    };
                } else {
                    Env.Logger.Log("Attempt to commit while another commit is in progress. Commit policy is not forcing a write to the server, so skipping.");
                }
                return;
            }

            CommitInProgress = true;
            IncrementCommitCount();
            // For example, with SaveThreshold 3 the first two calls only save locally and the
            // third resets the count and saves to the server. With NeverSaveToServer the count
            // still grows but nothing is sent.
            if(!policy.NeverSaveToServer && CommitCount >= policy.SaveThreshold) {
                ResetCommitCount();
                Action doServerSave = () => {
                    Env.Logger.Log("Committing the profile to the server");
                    DoServerCommitAsync(
                        policy,
                        privateData, publicData,
                        error => {
                            CommitInProgress = false;
                            if(completeCallback != null) completeCallback();
                            OnCommitComplete(error);
                        }
                        );
                };
                // An unregistered profile is registered first, and a registration error ends the
                // commit with that error.
                if(isRegistered) {
                    doServerSave();
                } else {
                    Env.Logger.Log("This account has not been registered with the server. Creating one now.");
                    DoRegisterAsync(error => {
                        if(error == null)  {
                            doServerSave();
                        } else {
                            CommitInProgress = false;
                            if(completeCallback != null) completeCallback();
                            OnCommitComplete(error);
                        }
                    });
                }
            } else {
               // Local-only outcome: completes at once with a null error.
               CommitInProgress = false;
               if(completeCallback != null) completeCallback();
               OnCommitComplete(null); 
            }
        }
            
        /// <summary>
        /// Reloads the profile from local storage.
        /// </summary>
        public bool RevertToLocal() {
            // Reloads the profile from disk with maintenance enabled and returns whether the load
            // succeeded.
            return DoLocalLoad(true);
        }

        /// <summary>
        /// Registration is not checked here; the load uses whatever ProfileId and PrivateToken are
        /// stored.
        /// </summary>
        public void RevertToServer() {
            OnRevertToServerStart();
            DoServerLoadAsync( error => {
                OnRevertToServerComplete(error);
            });
        }

        /// <summary>
        /// Attempts to register the player with the server.
        /// If registration cannot be completed, the OnRegistrationComplete will return a non-null error
        /// </summary>
        public void Register() {
            OnRegistrationStart();
            if(Env.CloudStorage.isAvailable && Env.CloudStorage.HasKey(ProfileIdKey) && Env.CloudStorage.HasKey(PublicTokenKey) && Env.CloudStorage.HasKey(PrivateTokenKey)) {
            }
            // DoRegisterAsync completes with a null error straight away when the profile is
            // already registered.
            DoRegisterAsync( error => {
                OnRegistrationComplete(error);
            });
        }

        /// <summary>
        /// A non-empty token makes DoRegisterAsync use the Facebook registration call; a registered
        /// profile completes at once without using it.
        /// </summary>
        public void Register(string facebookToken) {
            OnRegistrationStart();
            DoRegisterAsync( error => {
                OnRegistrationComplete(error);
            }, facebookToken);
        }

        public void RefreshFriends() {

            // The start event is raised even when a guard below ends the request at once.
            OnRefreshFriendsStart();

            if(!Service.Data.GameState.isRegistered) {
                OnRefreshFriendsComplete("Not registered");
                return;
            }

            if(!Service.Data.GameState.Profile.isFacebookLinked) {
                Env.Logger.LogWarning("Cannot refresh friends because this profile is not linked to facebook");
                OnRefreshFriendsComplete("Not facebook linked");
                return;
            }

            // On success the friend list is replaced in memory and the refresh time is stored; the
            // profile itself is not committed here.
            Service.Remote.SocialService.RefreshFriendList(
             Service.Data.GameState.ProfileId,
             Service.Data.GameState.PrivateToken, 
             GameProperties.Instance.server.dataSetVersion,
             Env.FacebookClient.getAccessToken(),
            response => {
                if(response.Ok) {
                    Profile.friends = response.Result.friends.ToList();
                    LastFriendRefreshUTC = Env.Clock.UtcNow;
                    Env.Logger.Log("Updated friends list and has "+Profile.friends.Count+" friends");
                    OnRefreshFriendsComplete(null);
                } else {
                    Env.Logger.LogWarning("Error processing refresh friends request: " + response.ErrorCode);
                    OnRefreshFriendsComplete(response.ErrorCode);
                }
            },
            error => {
                Env.Logger.LogWarning("Error connecting to server while trying to refresh friends: " + error);
                OnRefreshFriendsComplete(error.ToString());
            }
            );

        }

        /// <summary>
        /// Method used to perform the link facebook to profile on the server. This method takes in the public token
        /// from the authenticated facebook client on the device. OnLinkToFacebookComplete is called when the link is performed.
        /// OR, if the facebook account is already linked to another profile, OnLinkToFacebookConflict is called first, allowing
        /// the handler to choose between reverting to the server profile and cancelling the link.
        /// </summary>
        /// <param name="facebookToken">Facebook token.</param>
        public void LinkToFacebook(string facebookToken) {
            // Registers first when needed, then asks the server to link the account. Each outcome
            // clears LinkToFacebookInProgress and raises OnLinkToFacebookComplete, except that the
            // conflict path leaves both to the action that is finally chosen.
            Env.Reporting.Event(ReportingEvents.StartLinkToFacebook);
            LinkToFacebookInProgress = true;
            OnLinkToFacebookStart();
            Action doFacebookLink = () => {
                Service.Remote.ProfileService.LinkFacebook(
                    Service.Data.GameState.ProfileId, Service.Data.GameState.PrivateToken, GameProperties.Instance.server.dataSetVersion, facebookToken,
                response => {
                    if(response.Ok) {

                        // Copies the Facebook details into the profile and applies any mail in the
                        // response. With doReload it commits immediately and then reloads the data
                        // set; otherwise it only starts an immediate commit.
                        Action<bool> doFacebookDetailCommit = (doReload) => {
                            Profile.facebookId = response.Result.FacebookId;
                            Profile.firstName = response.Result.FirstName;
                            Profile.lastName = response.Result.LastName;
                            Profile.friends = response.Result.friends;

                            Env.Logger.Log("Successfully linked profile to facebook, saving profile to server");

                            ProcessMailContainer(response.Result);

                            if(doReload) {
                                // We should always commit on a facebook restore
                                Reload(true);
                            } else {
                                Commit(CommitPolicyType.Immediate, null);
                            }
                        };

                        
                        if(response.Result.isAlreadyLinked) {
                            Env.Logger.Log("Facebook account is in use by another profile");
                            // Found another profile linked to the same fb account
                            var revertLocalEvent = new ExternalCallbackEvent();
                            // Restores the profile linked to the Facebook account, switching this
                            // device to its tokens when the download succeeds. The completion
                            // callback ends the link with the restore's error and profileUpdated;
                            // the third argument keeps the local profile with Facebook details
                            // when the restored data is bad.
                            Action revertToServer = () => {
                                Env.Logger.Log("Reverting to server version");
                                DoFacebookRestoreAsync(
                                    facebookToken, 
                            (error, profileUpdated) => {
                                        // If the restore fails, cancel the link
                                        LinkToFacebookInProgress = false;
                                        Env.Reporting.Event(ReportingEvents.LinkToFacebookFailed, ReportingArgs.LinkToFacebookError, "Revert to Server Error: "+error);
                                        OnLinkToFacebookComplete(error, profileUpdated);
                                    },
                                    () => doFacebookDetailCommit(true)
                                );
                            };
                                
                            Action cancelFbLink = () => {
                                Env.Logger.Log("Cancelling facebook link");
                                LinkToFacebookInProgress = false;
                                Env.Reporting.Event(ReportingEvents.LinkToFacebookCancelled);
                                OnLinkToFacebookComplete("Cancelled", false);
                            };
                            Env.Reporting.Event(ReportingEvents.LinkToFacebookExistingProfile);
                            // A handler that calls Handle takes over the link's completion by
                            // running one of the two actions; otherwise the server version is
                            // restored.
                            OnLinkToFacebookConflict(revertLocalEvent, revertToServer, cancelFbLink);
                            if(!revertLocalEvent.Handled) revertToServer();
                        } else {
                            // Otherwise just do the link action and keep going
                            doFacebookDetailCommit(false);
                            // The commit started by the line above runs on its own, so the link is
                            // reported complete without waiting for the server save.
                            LinkToFacebookInProgress = false;
                            Env.Reporting.Event(ReportingEvents.LinkToFacebookSuccess);
                            OnLinkToFacebookComplete(null, false);
                        }
                    } else if(response.ErrorCode == ProfileError.InvalidAccountToken.ToString()) {
                        // The stored identity is dropped. When Facebook is still logged in, a new
                        // registration with its token is attempted; either way the link completes
                        // with the original error code.
                        Unauthenticate();
                        if(Env.FacebookClient.isLoggedIn()) {
                            DoRegisterAsync(error => {
                                LinkToFacebookInProgress = false;
                                Env.Reporting.Event(ReportingEvents.LinkToFacebookFailed, ReportingArgs.LinkToFacebookError, "Invalid Account Token - "+response.ErrorCode);
                                OnLinkToFacebookComplete(response.ErrorCode, false);
                            }, Env.FacebookClient.getAccessToken());
                        } else {
                            LinkToFacebookInProgress = false;
                            Env.Reporting.Event(ReportingEvents.LinkToFacebookSuccess);
                            OnLinkToFacebookComplete(response.ErrorCode, false);
                        }
                        
                    } else {
                        Env.Logger.LogWarning("Error processing link facebook request: " + response.ErrorCode);
                        LinkToFacebookInProgress = false;
                        Env.Reporting.Event(ReportingEvents.LinkToFacebookFailed, ReportingArgs.LinkToFacebookError, "Server Error - "+response.ErrorCode);
                        OnLinkToFacebookComplete(response.ErrorCode, false);
                    }
                },
                error => {
                    Env.Logger.LogWarning("Error connecting to server while trying to link facebook account: " + error);
                    LinkToFacebookInProgress = false;
                    Env.Reporting.Event(ReportingEvents.LinkToFacebookFailed, ReportingArgs.LinkToFacebookError, "HTTP Error - "+error.ToString());
                    OnLinkToFacebookComplete(error.ToString(), false);
                });
            };
            if(isRegistered) {
                doFacebookLink();
            } else {
                Env.Logger.Log("Profile is not yet registered with the server, doing so now.");
                // The link request is sent only after a successful registration.
                DoRegisterAsync(defaultError => {
                    if(defaultError == null) {
                        doFacebookLink();
                    } else {
                        LinkToFacebookInProgress = false;
                        Env.Reporting.Event(ReportingEvents.LinkToFacebookFailed, ReportingArgs.LinkToFacebookError, "Facebook registration error: "+defaultError);
                        OnLinkToFacebookComplete(defaultError, false);
                    }
                });
            }
        }

        /// <summary>
        /// This method makes a call to the server, to decide what data we should communicate with the server.
        /// A callback is made on a network timeout.
        /// </summary>
        public void PerformProfileCheck() {
            // Runs a non-silent check with no completion callback.
            PerformProfileCheck(false, null);
        }

        /// <summary>
        /// Performs the profile check.
        /// </summary>
        /// <param name="silentCheck">If set to <c>true</c> use server if conflict.</param>
        /// <param name="onComplete">Complete callback.</param>
        public void PerformProfileCheck(bool silentCheck, Action<bool> onComplete) {

            // An overlapping call returns without raising any event and without invoking
            // onComplete.
            if(CommitInProgress || ProfileCheckInProgress) {
                Env.Logger.LogWarning("Cannot perform version check while save is in progress");
                return;
            }
            // A start event and a complete event are raised only when the guard above passes.
            // Conflicts use the server version at once in a silent check, and otherwise when the
            // handler leaves the event unhandled.
            ProfileCheckInProgress = true;

            // Handle calls to register first
            OnProfileCheckStart();
            if(!isRegistered) {
                Env.Logger.LogWarning("Not yet authenticated with the server, registering first");
                // We need to register first;
                DoRegisterAsync(error => {
                    if(string.IsNullOrEmpty(error)) {
                        // Registered, lets check profile status
                        DoCheckProfileStatus(((profileError, profileLoadedFromServer) => {
                            // After a fresh registration, the complete event always reports
                            // profileUpdated as false, while onComplete receives the value from
                            // the status check.
                            hasVerifiedProfile = string.IsNullOrEmpty(profileError);
                            if(onComplete != null) onComplete(profileLoadedFromServer);
                            ProfileCheckInProgress = false;
                            OnProfileCheckComplete(profileError, false);
                        }), (handler, useServer, useLocal) => {
                            // silentCheck picks the server version straight away, and
                            // OnProfileConflict is never raised.
                            if(silentCheck) {
                                handler.Handle();
                                useServer();
                            } else {
                                OnProfileConflict(handler, useServer, useLocal);
                                if(!handler.Handled) useServer();
                            }
                        });
                    } else {
                        hasVerifiedProfile = false;
                        if(onComplete != null) onComplete(false);
                        ProfileCheckInProgress = false;
                        OnProfileCheckComplete(error, false);
                    }
                });
            } else {
                // In this branch onComplete runs before hasVerifiedProfile is updated, so it still
                // sees the previous value.
                DoCheckProfileStatus(((error, restartRequired) => {
                    if(onComplete != null) onComplete(restartRequired);
                    hasVerifiedProfile = string.IsNullOrEmpty(error);
                    ProfileCheckInProgress = false;
                    OnProfileCheckComplete(error, restartRequired);
                }), (handler, useServer, useLocal) => {
                    if(silentCheck) {
                        handler.Handle();
                        useServer();
                    } else {
                        OnProfileConflict(handler, useServer, useLocal);
                        if(!handler.Handled) useServer();
                    }
                });
            }
        }

        #endregion

        private bool ProcessMailContainer(IMailContainer mailContainer) {
            // The pending mail, gift and friend flags are cleared whatever the profile reports;
            // the return value tells callers whether the profile changed and needs a commit.
            var dataUpdated = Service.Data.GameState.Profile.ProcessMailContainer(mailContainer);

            Service.Data.GameState.ClearPendingMail();
            Service.Data.GameState.ClearPendingGift();
            Service.Data.GameState.ClearPendingFriends();
            return dataUpdated;
        }

        private bool DoLocalLoad(bool performMaintenance) {

            // The flag covers only the synchronous load and is cleared before returning.
            LoadInProgress = true;
            bool result;
            if(ProfileManager.LoadOrCreate(performMaintenance)) {
                Env.Logger.LogInfo("Local Profile loaded successfully");
                result = true;
            } else {
                result = false;
            }

            LoadInProgress = false;
            return result;
        }

        private void DoRegisterAsync(Action<string> completeCallback) {
            // Registers without a Facebook token.
            DoRegisterAsync(error => {
                completeCallback(error);
            }, null);
        }


        /// <summary>
        /// Performs a network call and profile load if there is a more recent version of the profile on the server
        /// </summary>
        private void DoCheckProfileStatus(Action<string, bool> completeCallback, Action<ExternalCallbackEvent, Action, Action> newServerProfileHandler) {

            // Without registration the callback gets an error and restartRequired true, and no
            // request is sent.
            if(!isRegistered) {
                Env.Logger.LogError("Cannot do a profile check while unauthenticated");
                completeCallback("Not Authenticated with server", true);
                return;
            }

            // Define callbacks on network call to get the profile
            Action<Response<ProfileStatusResult>> networkResponse = (response => {
                if(response.Ok) {

                    // Server status and trust are stored before the data-version check, so a
                    // client update flag is kept even when the check stops there.
                    ProcessServerStatus(response.Result);
                    IsTrusted = response.Result.isTrusted;

                    // A server data set newer than the local one stops the check, reporting true
                    // for restart.
                    if(response.Result.DataSetVersion > GameProperties.Instance.server.dataSetVersion) {
                        DataUpdateRequired = true;
                        Env.Logger.LogWarning("Data update is required - We have "+GameProperties.Instance.server.dataSetVersion+" and need "+response.Result.DataSetVersion);
                        completeCallback("Data update required", true);
                        return;
                    }

                    var localSave = LastSaveUTC;
                    var serverSave = response.Result.LastProfileSaveUTC;
                    Service.Data.MarketingService.UpdateRemoteMarketing(response.Result.Marketing);

                    // Aligns Env.Clock with the server time before any timestamps are compared or
                    // saved.
                    Env.Clock.CalculateServerOffset(response.Result.ServerTimeUTC);

                    Env.Logger.LogInfo(string.Format("Checking save timestamps (Local:{0}, Server:{1})",localSave, serverSave));
                    bool onServer;
                    // Decision table: no server save means use local; no local save time means use
                    // the server; equal times mean local; an older local time means the server; a
                    // newer local time is logged and kept local.
                    if(!response.Result.hasServerSave) {
                        onServer = false;
                    } else if(localSave == null) {
                        //Load The Server version
                        onServer = true;
                    } else if(localSave.Value == serverSave) {
                        onServer = false;
                    } else if(localSave.Value < serverSave) {
                        Env.Logger.Log("Server has a more recent version of the profile.");
                        onServer = true;
                    } else {
                        Env.Logger.LogWarning("Newer version of Profile found on device. This shouldn't happen.");
                        onServer = false;
                    }

                    if(onServer) {
                        ExternalCallbackEvent useServerEvent = new ExternalCallbackEvent();
                        // Loads the server profile, then commits only if the delivered mail
                        // changed it. The callback reports true even when the load failed,
                        // together with its error.
                        Action useServerVersion = () => {
                            DoServerLoadAsync(error => {
                                // Only commit here if we're going to *override* our local profile (so the activation times are synced accross devices)
                                if(ProcessMailContainer(response.Result)) {
                                    Commit(CommitPolicyType.RecievedMessages, null); 
                                }
                                completeCallback(error, true);
                            });
                        };
                        // Keeping the local copy always commits it under the UseLocalProfile
                        // policy, after the mail is applied.
                        Action useLocalVersion = () => {
                            ProcessMailContainer(response.Result);
                            Commit(CommitPolicyType.UseLocalProfile, null);
                            completeCallback(null, false);
                        };

                        // Everything is normal, but we have a server profile we could connect with. Hand it up to other game states to decide
                        newServerProfileHandler(useServerEvent, useServerVersion, useLocalVersion);
                        // The server version is the default when the handler does not claim the
                        // event.
                        if(!useServerEvent.Handled) useServerVersion();
                    } else {
                        // The local copy is current; it is only committed if the mail changed it.
                        if(ProcessMailContainer(response.Result)) {
                            Commit(CommitPolicyType.RecievedMessages, null); 
                        }
                        // Local version is up to date. Load the activation times and move on to Login state
                        completeCallback(null, false);
                    }

                } else {

                    Env.Logger.LogWarning("Error while fetching version data: " + response.ErrorCode);
                    // An invalid token discards the identity and registers again; the check
                    // completes with the registration's error (null on success) and false.
                    if(response.ErrorCode == ProfileError.InvalidAccountToken.ToString()) {
                        // Invalid Token, so lets reauthenticate
                        Unauthenticate();
                        DoRegisterAsync( error => {
                            completeCallback(error, false);
                        });
                    } else {
                        // There has be some sort of comms error. Report it upstream
                        completeCallback(response.ErrorCode, false);
                    }
                }
            });

            // Connection failures complete the check with the error text and false.
            Action<WebServiceResponse> errorResponse = (error => {
                    Env.Logger.LogWarning("Could not connect to server while performing version check: " + error);
                    completeCallback(error.ToString(), false);
            });

            Service.Remote.ProfileService.GetProfileStatus(
             Service.Data.GameState.ProfileId,
             Service.Data.GameState.PrivateToken, 
             GameProperties.Instance.server.dataSetVersion,
             Env.GroupKey,
             Env.DeviceType,
             networkResponse,
             errorResponse);
        }
            

        /// <summary>
        /// Writes the cloud copies of the identity straight to disk without re-syncing, then proves
        /// them with a server load; a failed load clears all three so isRegistered becomes false
        /// again.
        /// </summary>
        private void DoCloudRecovery(Action<string> completeCallback) {
            Env.Logger.Log("Attempting to load registration data from cloud");
            PrivateToken = Env.CloudStorage.GetString(PrivateTokenKey).ReadGuid();
            PublicToken = Env.CloudStorage.GetString(PublicTokenKey).ReadGuid();
            ProfileId = Env.CloudStorage.GetString(ProfileIdKey).ReadGuid();

            DoServerLoadAsync(error => {
                if(string.IsNullOrEmpty(error)) {
                    completeCallback(null);
                } else {
                    PrivateToken = Guid.Empty;
                    PublicToken = Guid.Empty;
                    ProfileId = Guid.Empty;
                    completeCallback("Cloud recovery failed");
                }
            });
        }

        private void DoRegisterAsync(Action<string> completeCallback, string facebookToken) {

            Env.Logger.LogInfo ("Starting Registration Process Async");
            // Cloud recovery is tried before a new registration only while it has not failed and
            // cloud storage is available.
            if(!isRegistered) {
                // Cloud recovery is attempted at most once per instance. failedCloudRecovery is
                // never cleared, and the retry below ends because the flag is set first.
                if(!failedCloudRecovery && Env.CloudStorage.isAvailable) {
                    // Attempt to perform a cloud recover first
                    DoCloudRecovery(error => {
                        if(string.IsNullOrEmpty(error)) {
                            completeCallback(null);
                        } else {
                            // The retry cannot loop, because the flag is set first and sends the
                            // next call down the server registration path.
                            failedCloudRecovery = true;
                            DoRegisterAsync(completeCallback, facebookToken);
                        }
                    });
                } else {
                    Env.Logger.LogInfo ("Server is not authenticated, performing registration now");

                    // Define callbacks
                    Action<Response<RegisterProfileResult>> registrationSuccess = (response => {
                        Env.Logger.LogInfo ("Registration response received, checking if was OK");
                        if(response.Ok) {
                            Env.Logger.Log("Registration Complete with ProfileId: " + response.Result.ProfileId);
                            Authenticate(response.Result.PrivateToken, response.Result.PublicToken, response.Result.ProfileId);

                            if(!response.Result.ServerProfileAvailable) {
                                Env.Logger.LogInfo("There is no server profile available, so updating variables and saving the actual profile data");
                                // Since there is no server profile available, we need to link the facebook data to the profile
                                Profile.facebookId = response.Result.FacebookId;
                                // The new profile takes its identity details from the response and
                                // counts as verified, so the immediate commit can reach the
                                // server.
                                Profile.firstName = response.Result.FirstName;
                                Profile.lastName = response.Result.LastName;
                                Profile.friends = response.Result.friends;
                                hasVerifiedProfile = true;
                                
                                // Commit the data
                                Commit(CommitPolicyType.Immediate, null);
                                // Registration completes without waiting for the commit started
                                // above.
                                completeCallback(null);
                            } else {
                                Env.Logger.LogInfo("There is a server profile available on the server, so reverting to that");
                                // There is a server profile available on the facebook account. Revert to that instead
                                DoServerLoadAsync(completeCallback);
                            }
                        } else {
                            Env.Logger.LogWarning("Request to create new account failed: " + response.ErrorCode);
                            completeCallback(response.ErrorCode);
                        }
                    });
                    
                    Action<WebServiceResponse> registrationError = error => {
                        Env.Logger.LogWarning("Could not connect to server to register new account: " + error);
                        completeCallback(error.ToString());
                    };

                    // Register with the server
                    if(!string.IsNullOrEmpty(facebookToken)) {
                        // A non-empty Facebook token selects the Facebook registration endpoint.
                        Service.Remote.ProfileService.RegisterFacebook(facebookToken, GameProperties.Instance.server.dataSetVersion, registrationSuccess, registrationError);
                    } else {
                        Service.Remote.ProfileService.Register(GameProperties.Instance.server.dataSetVersion, registrationSuccess, registrationError);
                    }
                }
            } else {
                // Already registered: completes immediately with a null error and sends nothing.
                Env.Logger.Log("Profile is already registered with the server. No need to register");
                completeCallback(null);
            }
        }


        /// <summary>
        /// Fetches the profile metadata, then downloads the private profile from the URL it
        /// contains and replaces the local state.
        /// </summary>
        private void DoServerLoadAsync(Action<string> completeCallback) {
            LoadInProgress = true;
            Env.Logger.LogInfo("Loading data from the server");

            // Call the account service to load the profile from the server
            Service.Remote.ProfileService.LoadProfile(
                Service.Data.GameState.ProfileId, Service.Data.GameState.PrivateToken, GameProperties.Instance.server.dataSetVersion,
                response => {
                    Env.Logger.LogInfo ("Response received from LoadProfile callback to AccountService");
                    if(response.Ok) {
                        // Writing the current state to disk first gives RevertToLocal a copy to
                        // fall back on if the downloaded data cannot be parsed.
                        if(ProfileManager.isLoaded) {
                            Env.Logger.LogInfo("Backing up Profile incase server load fails");
                            ProfileManager.Commit();
                        }
                        // The same data-version rule as the status check, stopping before any
                        // download.
                        if(response.Result.DataSetVersion > GameProperties.Instance.server.dataSetVersion) {
                            DataUpdateRequired = true;
                            completeCallback("Data Update Required");
                            return;
                        }
                        // The server has sent us a public profile data url that we must download
                        Service.Remote.ProfileService.DownloadProfile(
                            response.Result.PrivateProfileUrl,
                        data => {
                            // On a successful parse the new state is written to disk and
                            // LastSaveUTC takes the server's save time, so the next status check
                            // sees both copies as equal.
                            if(ProfileManager.Load(data, true)) {
                                Env.Logger.LogInfo("Saving new server profile to the device");
                                ProfileManager.Commit();
                                LastSaveUTC = response.Result.ProfileSaveUTC;
                                Env.Logger.Log("Successfully updated data from the server");
                                LoadInProgress = false;
                                completeCallback(null);
                            } else {
                                Env.Logger.LogError("Could not parse data from server on profile load, reverting to last profile save");
                                // Restores the backup written before the download.
                                RevertToLocal();
                                LoadInProgress = false;
                                completeCallback("Server Profile Unreadable");
                            }
                        }, 
                        error => {
                            LoadInProgress = false;
                            completeCallback("Could not download private profile");
                        });

                    } else {
                        Env.Logger.LogWarning("Could not load profile data: " + response.ErrorCode);
                        LoadInProgress = false;
                        completeCallback(response.ErrorCode);
                    }
                },
                error => {
                    Env.Logger.LogWarning("Connection failed while loading profile data: "+error);
                    LoadInProgress = false;
                    completeCallback(error.ToString());
                });
        }

        /// <summary>
        /// Like DoServerLoadAsync, but the server finds the profile by Facebook token and returns
        /// the tokens that go with it. A successful restore switches this device to those tokens
        /// and then reloads the data set without committing.
        /// </summary>
        private void DoFacebookRestoreAsync(string facebookToken, Action<string, bool> completeCallback, Action saveLocalToServer) {
            Env.Logger.LogInfo("Restoring data from the server using facebook");

            // Call the account service to load the profile from the server
            Service.Remote.ProfileService.RestoreFacebook(
                facebookToken, GameProperties.Instance.server.dataSetVersion,
                response => {
                    Env.Logger.LogInfo ("Response received from RestoreProfile callback to ProfileService");
                    if(response.Ok) {
                        // Backs up the current state to disk before anything is replaced.
                        if(ProfileManager.isLoaded) {
                            ProfileManager.Commit();
                        }
                        // A newer server data set completes with a null error and true, leaving
                        // DataUpdateRequired to drive the update.
                        if(response.Result.DataSetVersion > GameProperties.Instance.server.dataSetVersion) {
                            DataUpdateRequired = true;
                            completeCallback(null, true);
                            return;
                        }
                        Env.Logger.LogInfo("Public profile URL: " + response.Result.PrivateProfileUrl);
                        // The server has sent us a public profile data url that we must download
                        Service.Remote.ProfileService.DownloadProfile(
                            response.Result.PrivateProfileUrl,
                        data => {

                            // The callback runs before Reload, so listeners see completion before
                            // the data update starts.
                            if(ProfileManager.Load(data, true)) {
                                ProfileManager.Commit();
                                LastSaveUTC = response.Result.ProfileSaveUTC;
                                Authenticate(response.Result.PrivateToken, response.Result.PublicToken, response.Result.ProfileId);
                                Env.Logger.Log("Successfully updated data from the server");
                                completeCallback(null, true);
                                Reload(false);
                            } else {
                                Env.Logger.LogError("Could not parse data from server on profile restore, reverting to last profile save");

                                // Because we've already written the bad data to the token variables, we need to make
                                // a choice to fall back onto either that set of data, or the current profiles set of data

                                ExternalCallbackEvent revertChoice = new ExternalCallbackEvent();

                                // Reloads the disk copy and completes without switching identity.
                                Action revertToCurrent = () => {
                                    RevertToLocal();
                                    completeCallback(null, false);
                                };

                                // In this branch the restored tokens have not been stored yet;
                                // this choice stores them, then runs saveLocalToServer so the
                                // local profile is written under that identity.
                                Action revertToBadServer = () => {
                                    Authenticate(response.Result.PrivateToken, response.Result.PublicToken, response.Result.ProfileId);
                                    saveLocalToServer();
                                    // Triggers save of the local profile to the server
                                    // Also note that this assumes the local version is newer than the one on the server (which is usually the case)
                                    // Should probably flag this in a later version to get the server to confirm
                                    completeCallback(null, false);
                                };

                                // Reloading the local copy is the default when no handler claims
                                // the event.
                                OnLinkToFacebookBadProfile(revertChoice, revertToCurrent, revertToBadServer);
                                if(!revertChoice.Handled) revertToCurrent();

                            }
                        }, 
                        error => {
                            // A failed download offers the same two choices as a failed parse.
                            Env.Logger.LogError("Could not download private profile"); 

                            // Because we've already written the bad data to the token variables, we need to make
                            // a choice to fall back onto either that set of data, or the current profiles set of data

                            ExternalCallbackEvent revertChoice = new ExternalCallbackEvent();

                            Action revertToCurrent = () => {
                                RevertToLocal();
                                completeCallback(null, false);
                            };

                            Action revertToBadServer = () => {
                                Authenticate(response.Result.PrivateToken, response.Result.PublicToken, response.Result.ProfileId);
                                saveLocalToServer();
                                // Triggers save of the local profile to the server
                                // Also note that this assumes the local version is newer than the one on the server (which is usually the case)
                                // Should probably flag this in a later version to get the server to confirm
                                completeCallback(null, false);
                            };

                            OnLinkToFacebookBadProfile(revertChoice, revertToCurrent, revertToBadServer);
                            if(!revertChoice.Handled) revertToCurrent();
                        });
                        
                    } else {
                        // A rejected restore reports the server's error code without touching the
                        // identity.
                        Env.Logger.LogWarning("Could not load profile data: " + response.ErrorCode);
                        completeCallback(response.ErrorCode, false);
                    }
                },
                error => {
                    Env.Logger.LogWarning("Connection failed while loading profile data: "+error);
                    completeCallback(error.ToString(), false);
                });
        }


        /// <summary>
        /// Saves the pending commit to the server, with complete callback only.
        /// All other callbacks are handled internally.
        /// </summary>
        /// <param name="completeCallback">Complete callback.</param>
        private void DoServerSaveAsync(Action<string> completeCallback) {
            // Saves need a verified profile and no pending data update; either guard completes
            // with an error and leaves PendingCommit in place.
            Env.Logger.LogInfo("Performing profile save to server");

            if(!hasVerifiedProfile) {
                Env.Logger.Log("Cannot save the profile until the client has been verified with the server");
                completeCallback("Client has not verified profile with the server");
                return;
            }

            if(DataUpdateRequired) {
                Env.Logger.Log("Cannot save while waiting on a data update");
                completeCallback("Client requires a data update before saving to the server");
                return;
            }


                
            // PendingCommit is read and then cleared before the request, so a force-save stored
            // while the request runs can be spotted in the response handler.
            var publicData = PendingCommit.PublicData;
            var privateData = PendingCommit.PrivateData;
            var auditData = new byte[0];
            // The audit state is serialized and sent with the profile; it is reset only after the
            // server accepts it.
            AuditManager.Commit(out auditData);
            PendingCommit = null;


            Service.Remote.ProfileService.SaveProfile (
                Service.Data.GameState.ProfileId, Service.Data.GameState.PrivateToken, GameProperties.Instance.server.dataSetVersion, 
                Env.Locale.Language,
                publicData, privateData, 
                Env.RemoteNotificationsManager.deviceToken, Env.DeviceType, 
                Env.ClientVersion, Env.GroupKey, auditData,
            (response) => {
                // Success updates the server status, drops the uploaded audits, clears SaveFailed
                // and stores the server's save time.
                if(response.Ok) {
                    ProcessServerStatus(response.Result);
                    AuditManager.Reset();                    
                    SaveFailed = false;
                    Env.Logger.Log("Successfully saved profile to server");
                    LastSaveUTC = response.Result.ProfileSaveUTC;

                    // A force-save that arrived during this request is sent next with the same
                    // callback, so the caller hears of completion once, after the last save.
                    if(PendingCommit != null) {
                        // If there was a pending commit, save that as well
                        Env.Logger.Log("Pending force-save. Saving now.");
                        DoServerSaveAsync(completeCallback);
                    } else {
                        completeCallback(null);
                    }

                } else {
                    // On failure the audit state is kept, so those records are sent again with the
                    // next successful save.
                    SaveFailed = true;
                    Env.Logger.LogWarning("Could not save profile data: " + response.ErrorCode);
                    completeCallback(response.ErrorCode);
                }
            },
            (error) => {
                SaveFailed = true;
                Env.Logger.LogWarning("Connection failed while saving profile data: "+error);
                completeCallback(error.ToString());
            });
        }

        /// <summary>
        /// Async method to save the profile to the server.
        /// Let's us do incremental calls to write different aspects of the users profile in a more efficient way
        /// </summary>
        /// <param name="privateData">Private data.</param>
        /// <param name="publicData">Public data.</param>
        /// <param name="completeCallback">Complete callback.</param>
        private void DoServerCommitAsync(CommitPolicySettings policy, byte[] privateData, byte[] publicData, Action<string> completeCallback) {
            // Registration is rechecked because this can run after an async registration step.
            if(!isRegistered) {
                Env.Logger.LogError("Profile is not registered");
                completeCallback("Profile Not Registered");
                return;
            }
            // Replaces any pending commit with this data before the save reads it.
            this.PendingCommit = new CommitData {
                PrivateData = privateData,
                PublicData = publicData
            };
            Action<string> fullCompleteCallback = (error => {
                completeCallback(error);
            });
            DoServerSaveAsync(fullCompleteCallback);
        }

        /// <summary>
        /// Sets up a new profile: decks and bank go back to their start values and the profile is
        /// marked not activated before anything is unlocked.
        /// </summary>
        private void InitProfile(PlayerProfile profile) {
            profile.ResetDecks();
            profile.bank.SetInitValues();
            profile.isActivated = false; // Reset the profile to be unactivated (this is a new profile after all)
            // Unlocks every free class, then each class's default skin where it has one, then
            // every free skin.
            var freeClasses = Env.DataSet.GetSet<ClassType>().Where(c => c.isFree);
            foreach(ClassType c in freeClasses) {
                profile.Unlock (c);
            }
            var classTypes = Env.DataSet.GetSet<ClassType>();
            foreach(ClassType c in classTypes) {
                if(c.defaultSkin != null) {
                    profile.Unlock (c.defaultSkin);
                }
            }
            var freeSkins = Env.DataSet.GetSet<SkinType>().Where(s => s.isFree);
            foreach(var s in freeSkins) {
                profile.Unlock(s);
            }
        }

        private void Reload(bool commit) {
            // Clearing the refresh time makes the next profile check refresh friends through
            // Facebook.
            LastFriendRefreshUTC = null;
            if(commit) {
            Env.Logger.Log("Commiting profile and loading Preloader");
                // The data update runs only from the commit's callback; if Commit returns early
                // because another commit is running, that callback is not invoked.
                Commit(CommitPolicyType.Immediate, () => {
                    Env.PerformDataUpdate();
                });
            } else {
            Env.Logger.Log("Loading Preloader without commiting profile");
                Env.PerformDataUpdate();
            }
        }
    }

}
