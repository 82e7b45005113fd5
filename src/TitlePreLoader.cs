/*
 * Runs the startup load and then switches to the title scene. Start, a coroutine, checks the
 * Android expansion file, resets the core service, and then either creates a CoreController from
 * the prefab and loads data (after an optional server update) or reuses the existing one.
 * OnDataLoad handles cloud syncing and starts a profile check, whose callback clears
 * waitingForResourcesToLoad. Update watches that flag and, the first time it is false, reports the
 * start event and loads the title scene.
 */
using UnityEngine;
using System;
using System.Collections;
using MelviNex.GameState;
using MelviNex.GameState.Entities;
using System.IO;

/*
 * Use this to preload part of the game
 */
public class TitlePreLoader : MonoBehaviour 
{
	[SerializeField] private CoreController m_coreControlerPrefab;
	[SerializeField] private string m_titleScene;
	[SerializeField] public SpriteText m_statusText;

	/// <summary>
	/// Start sets this true on every path before the profile check can run, and only the profile
	/// check callback clears it; Update sets it back to true so the scene load happens once.
	/// </summary>
	private bool waitingForResourcesToLoad = false;
	public static readonly int iCloudSyncLoadThreshold = 5;
	public static readonly string iCloudSyncLoadThresholdKey = "iCloudSyncLoadThreshold";

	void OnDataLoad(bool success)
	{
		Core.Env.Logger.Log("Database Load Complete");

		if(Core.Service.Data.GameState.isRegistered == false)
		{
			Core.Env.Logger.Log("Syncing with iCloud to retrieve registration");
			if (m_statusText != null) {
				m_statusText.Text = "Loading from iCloud...";
			}

			Core.Service.Data.GameState.SyncWithCloud();
		}
		else
		{
			// Counts registered loads between cloud syncs. Stored values 0 to 4 are incremented,
			// and a stored 5 triggers a sync and resets the count to 0, so one sync happens every
			// six such loads; a missing key counts as 0.
			int loadsSinceSync = PlayerPrefs.HasKey(iCloudSyncLoadThresholdKey) == true ? PlayerPrefs.GetInt(iCloudSyncLoadThresholdKey) : 0;
			if (loadsSinceSync >= iCloudSyncLoadThreshold) {
				Core.Env.Logger.Log ("Syncing with iCloud for regular maintenance");
				if (m_statusText != null) {
					m_statusText.Text = "Saving to iCloud...";
				}
				Core.Service.Data.GameState.SyncWithCloud();				
				PlayerPrefs.SetInt(iCloudSyncLoadThresholdKey, 0);
			} else {
				PlayerPrefs.SetInt(iCloudSyncLoadThresholdKey, loadsSinceSync + 1);
			}
		}

		Core.Env.Logger.Log("Performing profile check");
		if (m_statusText != null) {
			m_statusText.Text = "Checking Profile...";
		}

		Core.Service.Data.GameState.PerformProfileCheck(true, restartRequired =>
		{
			Core.Env.Logger.Log("Profile Check complete");
			if (m_statusText != null) {
				m_statusText.Text = "Loading Game...";
			}

			Core.Env.Logger.Log("Loading game");
			waitingForResourcesToLoad = false;
		});
		
		Core.Service.Data.MarketingService.ClearPlayerPrefs();
	}


	private IEnumerator Start()
	{
		AssetManager.SetAssetLOD();
		
		if (GooglePlayDownloader.RunningOnAndroid())
		{
			waitingForResourcesToLoad = true;
			// Check that there is no obb file in external storage and it is corrupt
			string expPath = GooglePlayDownloader.GetExpansionFilePath();
			if (String.IsNullOrEmpty(expPath))
			{
				// Leaves the flag true and ends the coroutine, so Update never loads the title
				// scene.
				m_statusText.Text = "Error: No external storage found for data";
				waitingForResourcesToLoad = true;
				yield break;
			}
			else
			{
				string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
				if (File.Exists(mainPath))
				{
					// at this point we know the path is valid
					if (Application.dataPath != mainPath)
					{
						// so since the android.cs will override unity's data path
						// if our assets are different from unity, it means that our obb path
						// is currently invalid, possibly from file corruption/transfer
						// at this point it should be safe to delete it and reaquire the needed assets
						File.Delete(mainPath);
						
						m_statusText.Text = "Error: External data corrupt, re downloading";
						// After the one-second wait the download is requested, and the coroutine
						// carries on into the normal load below.
						yield return new WaitForSeconds(1f);
						// should this possibly recurse without a good conclusion, we'll probably have to force a resource release
						GooglePlayDownloader.FetchOBB();
					}
				}
				else
				{
					m_statusText.Text = "Error: External data not found, downloading";
					yield return new WaitForSeconds(1f);
					
					GooglePlayDownloader.FetchOBB();
				}
			}

		}

		m_statusText.Text = "Loading...";
		Core.Service.Reset();

		// Through Unity's object-to-bool conversion, this is true when Instance is null or
		// destroyed.
		if (CoreController.Instance == false)
		{
			// The prefab's flags are changed so the new copy neither loads on awake nor loads
			// synchronously; doDataLoad puts the prefab values back after calling LoadData.
			bool loadOnAwake = m_coreControlerPrefab.loadDataOnAwake;
			m_coreControlerPrefab.loadDataOnAwake = false;
			
			bool loadDataAsync = m_coreControlerPrefab.loadDataAsync;
			m_coreControlerPrefab.loadDataAsync = true;
			
			var core = Instantiate(m_coreControlerPrefab) as CoreController;
			core.gameObject.name = "Core";
			core.gameObject.AddComponent<ICSDim>();
	
			core.OnDataLoadComplete += OnDataLoad;

			waitingForResourcesToLoad = true;

			{
				Action doDataLoad = () =>
				{
	
					Core.Env.Logger.Log("Loading Database");
	
					m_statusText.Text = "Loading data...";
					core.LoadData();
	
					m_coreControlerPrefab.loadDataOnAwake = loadOnAwake;
					m_coreControlerPrefab.loadDataAsync = loadDataAsync;
				};
	
				// The server update is written to a data folder under the temporary cache path,
				// and data loading follows whether or not the update succeeded.
				if (CoreController.Instance.allowDataUpdate)
				{
					string dataPath = Application.temporaryCachePath + "/data/";
					
					// Check if there are any files that need updating
					Core.Env.Logger.Log("Updating Database");
					
					m_statusText.Text = "Updating Data...";
					
					MelviNexDataSet.Update(CoreController.Instance.groupKey, dataPath,
						success => {
							if (success)
							{
								Core.Env.Logger.Log("Database successfully updated");
							}
							else
							{
								Core.Env.Logger.LogWarning("Failed to check the server for Database updates");
							}
							doDataLoad();
						});
				}
				else
				{
					doDataLoad();
				}
			}
		}
		else
		{
			waitingForResourcesToLoad = true;
			// An existing core is treated as already loaded, so cloud sync and the profile check
			// run straight away.
			OnDataLoad(true);
		}

		yield return null;
	}

	private void Update()
	{
		if (waitingForResourcesToLoad == false)
		{
			waitingForResourcesToLoad = true;

			var deviceModel = SystemInfo.deviceModel;
			var hash = MelviNexDataSet.Checksum;

			Core.Env.Logger.Log("Game loaded");
			// An empty checksum is reported as baked.
			Core.Env.Reporting.Event( ReportingEvents.HeroesCallStarted, ReportingArgs.AppCracked, Core.Env.isCracked.ToString(), ReportingArgs.DeviceSecure, Core.Env.isDeviceSecure.ToString(), ReportingArgs.DataHash, string.IsNullOrEmpty(hash) ? "baked" : hash, ReportingArgs.DeviceModel, deviceModel);
			
			Application.LoadLevel(m_titleScene);
		}
	}
}
