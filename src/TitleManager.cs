/*
 * Runs the title scene: it publishes itself as a static instance, creates singleton prefabs on
 * Start, and offers PreLoad to fetch actor models ahead of need. When the app resumes from pause
 * it verifies the saved profile. First it may send a player on a locked class back to an unlocked
 * character. Then it runs a silent profile check whose callback uses
 * CheckVersionsAndBlockAsRequired to show blocking update dialogs. Scenario entries name a
 * character and a quest by entity id so that pair can be played directly.
 */
using UnityEngine;
using System;
using System.Linq;
using Core.Data.Entities;
using MelviNex.DataEntities;

public class TitleManager : MonoBehaviour {
    public GameObject[] singletonPrefabs;
    public GameObject[] globalSingletonPrefabs;
    public CoreController coreControllerPrefab;

    [Serializable]
    public class Scenario {
        public string Name;
        public string CharacterEntityId;
        public string QuestEntityId;

        /// <summary>
        /// Looks both ids up in the data set and does nothing if either is not found.
        /// </summary>
        public void Play() {
            var character = Core.Env.DataSet.Get<CharacterType>(CharacterEntityId);
            var quest = Core.Env.DataSet.Get<QuestType>(QuestEntityId);
            if(character != null && quest != null) {
                character.Play(quest);
            }
        }
    }

    [SerializeField] private Scenario[] m_scenarios;

    private static TitleManager m_instance;

    /// <summary>
    /// Write-only through SkipNextRefresh; it lets one resume pass without a profile check and is
    /// cleared on that resume.
    /// </summary>
    private bool m_skipNextRefresh;
    public bool disableFreeClasses = false;

    public static TitleManager Instance {
        get { return m_instance; }
    }

    public bool SkipNextRefresh {
        set { m_skipNextRefresh = value; }
    }

    private void Awake() {
        // Set here and cleared in OnDestroy, so Instance is null when no title scene object
        // exists.
        m_instance = this;
    }

    /// <summary>
    /// Returns true when an update dialog was shown; with local data nothing is checked. A client
    /// update takes precedence over a data update. Either case commits the profile locally before
    /// showing a prioritised dialog whose button updates the client or resets to the preloader.
    /// </summary>
    public static bool CheckVersionsAndBlockAsRequired(TitleDialogueBox dialogBox) {
        bool restartRequired = false;
        if(CoreController.Instance.useLocalData) {
            return false;
        }
        if(Core.Service.Data.GameState.ClientUpdateRequired) {
            restartRequired = true;
            Core.Service.Data.GameState.Commit(CommitPolicyType.LocalOnly);
            dialogBox.ShowDialogueBox(String.Format(Core.Service.GetLocalisedString("CLIENT_UPDATE_REQUIRED")), CoreController.Instance.PerformClientUpdate, Core.Service.GetLocalisedString("UPDATE"), prioritise: true);
        }
        else if(Core.Service.Data.GameState.DataUpdateRequired) {
            restartRequired = true;
            Core.Service.Data.GameState.Commit(CommitPolicyType.LocalOnly);
            dialogBox.ShowDialogueBox(String.Format(Core.Service.GetLocalisedString("DATA_UPDATE_REQUIRED")), CoreController.Instance.ResetToPreloader, Core.Service.GetLocalisedString("RESTART"), prioritise: true);
        }
        return restartRequired;
    }

    private void OnDestroy() {
        m_instance = null;
    }

    private void Start() {
        InstantiateSingletons();
    }
    
    public void InstantiateSingletons() {
        for(var i = 0; i < singletonPrefabs.Length; ++i) {
            // Null or destroyed prefab entries are skipped.
            if(singletonPrefabs[i]) {
                Instantiate(singletonPrefabs[i]);
            }
        }
        for(int i = 0; i < globalSingletonPrefabs.Length; i++) {
            if(globalSingletonPrefabs[i]) {
                
                //	check if instance is already being held by the singleton manager
                IGlobalSingleton aSingleton = globalSingletonPrefabs[i].GetComponent(typeof(IGlobalSingleton)) as IGlobalSingleton;
                // A global singleton is created only if its component reports no live instance, so
                // returning to the title scene does not create a second copy.
                if(!aSingleton.HasInstance) {
                    Instantiate(globalSingletonPrefabs[i]);
                }
            }
        }
    }

    /// <summary>
    /// Requests the models of the active character and of its neighbours in the list, wrapping at
    /// both ends, plus the first two and the last class in the data set.
    /// </summary>
    public static void PreLoad() {
        var profile = Core.Service.Data.GameState.Profile;
        var allClasses = Core.Env.DataSet.GetSet<ClassType>().ToArray();
        if(profile != null && profile.activeCharacter != null) {
            var active = 0;
            var characters = profile.characters;
            for(var i = 0; i < characters.Count; ++i) {
                if(profile.activeCharacter == characters[i]) {
                    active = i;
                    break;
                }
            }
            AssetManager.GetAsset<ActorModel>(characters[active].characterClass.entity.model);
            AssetManager.GetAsset<ActorModel>(characters[(active + 1) % characters.Count].characterClass.entity.model);
            // C# % keeps the sign, so the extra additions wrap the index: with 4 characters and
            // active 0, (-1 % 4) is -1 and (4 + -1) % 4 gives 3; with active 2 it gives 1.
            AssetManager.GetAsset<ActorModel>(characters[(characters.Count + (active - 1) % characters.Count) % characters.Count].characterClass.entity.model);
        }
        AssetManager.GetAsset<ActorModel>(allClasses[0].model);
        AssetManager.GetAsset<ActorModel>(allClasses[1].model);
        AssetManager.GetAsset<ActorModel>(allClasses[allClasses.Length - 1].model);
    }

    void OnApplicationPause(bool paused) 
    {
        // Only a resume is handled; pausing does nothing.
        if(!paused)
        {
            if(! m_skipNextRefresh) {
                // The check runs only with network access, no blocking flag, no commit, profile
                // check or account link in progress, and both the dialog box and ad manager
                // present.
                if(Application.internetReachability != NetworkReachability.NotReachable && ! Core.Service.Data.GameState.BlockVerifyOnResume && ! Core.Service.Data.GameState.CommitInProgress && ! Core.Service.Data.GameState.ProfileCheckInProgress && ! Core.Service.Data.GameState.LinkToFacebookInProgress && TitleDialogueBox.Instance != null && AdManager.Instance != null) {
                    Core.Env.Logger.Log("OnApplicationPause_resume is triggering a ProfileCheck");
                    // When no full-screen advert is shown, a verifying dialog is shown instead.
                    if(! AdManager.Instance.ShowFullScreen(a_isVerifying: true)) {
                        TitleDialogueBox.Instance.ShowDialogueBox(Core.Service.GetLocalisedString("VERIFYING_PROFILE"));
                    }
                    if(Core.Service.Data.GameState.Profile.activeCharacter != null) {
                        var charClass = Core.Service.Data.GameState.Profile.activeCharacter.characterClass;
                        if(! Core.Service.Data.GameState.Profile.isUnlocked(charClass)) {
                            // A locked class is allowed only when free classes are enabled and it
                            // is on trial. Otherwise the first character with an unlocked class
                            // becomes active and is committed locally. The game resets to the
                            // preloader even when no such character exists, and the return skips
                            // the profile check.
                            if(disableFreeClasses || !Core.Service.Data.MarketingService.IsAvailableForTrial(charClass)) {
                                // In the unlikely event that the player is playing an unauthorised free character we need to boot them back to one of the full classes they own
                                int? firstAvailableClassIndex = null;
                                for(var i = 0; i < Core.Service.Data.GameState.Profile.characters.Count; i++) {
                                    var character = Core.Service.Data.GameState.Profile.characters[i];
                                    if(Core.Service.Data.GameState.Profile.isUnlocked(character.characterClass)) {
                                        firstAvailableClassIndex = i;
                                        break;
                                    }
                                }
                                if(firstAvailableClassIndex != null) {
                                    Core.Service.Data.GameState.Profile.activeCharacterIndex = firstAvailableClassIndex.Value;
                                    Core.Service.Data.GameState.Commit(CommitPolicyType.LocalOnly, () => {
                                    });
                                }
                                CoreController.Instance.ResetToPreloader();
                                return;
                            }
                        }
                    }
                    // When the check ends, the dialog and advert are closed and marketing prefs
                    // cleared; button notifications are refreshed only when no update dialog was
                    // needed.
                    Core.Service.Data.GameState.PerformProfileCheck(silentCheck: true, onComplete: (restartRequired) => {
                        TitleDialogueBox.Instance.Close();
                        AdManager.Instance.FullScreenAdvert.OnVerifyComplete();

                        Core.Service.Data.MarketingService.ClearPlayerPrefs();

                        if(CheckVersionsAndBlockAsRequired(TitleDialogueBox.Instance)) {
                        } else {
                            // Refresh the button notifications
                            UIPanelManager.instance.GetComponent<ButtonNotificationManager>().UpdateNotifications();
                        }
                    });
                }
            } else {
                // The skipped resume consumes the flag, so the next resume checks as usual.
                m_skipNextRefresh = false;
            }
        }
    }
}
