/*
 * Keeps the local game data set in step with the server and builds the database that reads it.
 * Update asks the server for its status and compares the reported checksum with the one saved on
 * disk. When they differ, it downloads the zip at the returned URL, writes each entry under
 * dataPath, stores the new checksum and reports the outcome through a single callback. The server
 * address and checksum live in disk storage under fixed keys. New lists one provider per entity
 * type for the files at a location.
 */
using System;
using Core;
using UnityEngine;
using System.IO;
using Core.Remoting;
using Core.Data.Database;
using System.Net;
using System.Security.Cryptography;
using Core.Services;
using MelviNex;
using Core.Data.Database.Providers;
using MelviNex.DataEntities;
using Ionic.Zip;
using MelviNex.Services.Remoting.Results.Profile;

public static class MelviNexDataSet
{
    /// <summary>
    /// The saved checksum records which server data set was last written to disk.
    /// </summary>
    private static readonly string DataSetChecksumKey = "DATA_SET_CHECKSUM";
    private static readonly string DataSetServerUrlKey = "DATA_SET_URL";
    public static readonly string ServerDefaultUrl = "http://gameserver.example/";

    public static string Checksum
    {
        // Update treats a null value here as no data set installed and downloads one.
        get { return Env.DiskStorage.Get(DataSetChecksumKey); }
    }

    /// <summary>
    /// Once this is removed, Update no longer finds a matching saved checksum, so its next call
    /// downloads the data set again.
    /// </summary>
    public static void ClearChecksum()
    {
        Env.DiskStorage.Remove(DataSetChecksumKey);
    }

    public static void SetServerUrl(string url)
    {
        Env.DiskStorage.Set(DataSetServerUrlKey, url);
    }

    public static string GetServerUrl()
    {
        // Falls back to ServerDefaultUrl when nothing, or an empty string, has been stored.
        string serverUrl = Env.DiskStorage.Get(DataSetServerUrlKey);

        if (string.IsNullOrEmpty(serverUrl))
            serverUrl = ServerDefaultUrl;

        return serverUrl;
    }

    /// <summary>
    /// The callback receives true when the data set is already current, when it was written, or
    /// when the server lists no data set for the group. It receives false when the status call
    /// fails, the download returns null or the connection fails.
    /// </summary>
    public static void Update(string groupKey, string dataPath, Action<bool> completeCallback)
    {
        var serverUrl = GetServerUrl();
        Env.Logger.LogInfo("Requesting update from " + serverUrl);

        Core.Service.Remote.ProfileService.GetServerStatus(serverUrl, groupKey, response =>
        {
            if (response.Ok)
            {
                var checksum = Checksum;
                // A missing saved checksum or any mismatch leads to a download; an equal checksum
                // goes straight to success.
                if (checksum == null || checksum != response.Result.DataSetChecksum)
                {
                    Env.Logger.Log("Updating DataSet");

                    // No URL for the group key still reports true, and the saved checksum is left
                    // unchanged, so the next call asks the server again.
                    if (string.IsNullOrEmpty(response.Result.DataSetUrl))
                    {
                        Env.Logger.LogWarning("There is not DataSet for GroupKey " + groupKey);
                        completeCallback(true);
                    }
                    else
                    {

                        var bytes = Env.WebClient.GetBytes(response.Result.DataSetUrl);

                        // A null byte array is the download failure case; nothing is written and
                        // the old checksum stays.
                        if (bytes == null)
                        {
                            Env.Logger.LogWarning("Failed to download latest dataset");
                            completeCallback(false);
                        }
                        else
                        {
                            var zipStream = new MemoryStream(bytes);
                            Env.Logger.Log("Downloaded " + bytes.Length + " bytes");

                            var zip = ZipFile.Read(zipStream);
                            // The target folder is created before any entry is written into it.
                            if (!Env.File.DirectoryExists(dataPath))
                            {
                                Env.Logger.Log("No datapath exists on the device, creating now");
                                Env.File.CreateDirectory(dataPath);
                            }
                            // Each entry is extracted into its own memory buffer and then written
                            // whole to dataPath joined with the entry's name.
                            foreach (var zipEntry in zip)
                            {
                                var memoryStream = new MemoryStream();
                                zipEntry.Extract(memoryStream);
                                memoryStream.Seek(0, SeekOrigin.Begin);

                                var fullPath = dataPath + "/" + zipEntry.FileName;
                                // Entry names may contain ".." segments or rooted paths. Any entry
                                // that resolves outside dataPath is skipped with a warning. For
                                // example, "../x.json" under "data" resolves beside "data" and is
                                // not written.
                                if (!IsInsideFolder(dataPath + "/", fullPath))
                                {
                                    Env.Logger.LogWarning("Skipping DataSet entry outside of data path: " + zipEntry.FileName);
                                    continue;
                                }
                                Env.Logger.LogInfo("Updating " + fullPath);
                                Env.File.Write(fullPath, memoryStream.ToArray());
                            }

                            // The checksum is saved only after the loop over all entries, so an
                            // exception partway through leaves the old checksum in place and the
                            // next Update downloads again.
                            Env.DiskStorage.Set(DataSetChecksumKey, response.Result.DataSetChecksum);
                            Env.Logger.Log("DataSet updated");
                            completeCallback(true);
                        }
                    }
                }
                else
                {
                    Env.Logger.Log("DataSet is up to date");
                    completeCallback(true);
                }
            }
            else
            {
                Env.Logger.LogError("Failed to fetch server status: " + response.ErrorCode);
                completeCallback(false);
            }
        }, error =>
        {
            Env.Logger.LogError("Failed to connect to server for DataSet: " + error);
            completeCallback(false);
        });
    }

    private static bool IsInsideFolder(string folder, string path)
    {
        // Both paths are made absolute, and the base is given exactly one trailing separator, so
        // "data2/x" is not counted as inside "data". The ordinal comparison means letter case must
        // match.
        string basePath = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        string targetPath = Path.GetFullPath(path);
        return targetPath.StartsWith(basePath, StringComparison.Ordinal);
    }
	
	/// <summary>
	/// New providers must go after the providers they depend on. The string table reads
	/// "StringTable_&lt;language&gt;.csv" under location, using the current locale's language, and
	/// falls back to the "en" file. Every JSON provider receives the same true flag and the same
	/// pre- and postprocessors.
	/// </summary>
	public static IDatabase New(string location,SourceType source,Func<string,string> jsonPreprocessor,Func<string,string> jsonPostprocessor) {
		return new DB(new IDataProvider[]{
			// In order of dependency
			new JsonProvider<CommitPolicySettings>(location,source,true,jsonPreprocessor,jsonPostprocessor),
			new JsonProvider<GameProperties>(location,source,true,jsonPreprocessor,jsonPostprocessor),
			new JsonProvider<RarityType>(location,source,true,jsonPreprocessor,jsonPostprocessor),
			new JsonProvider<ItemSlotType>(location,source,true,jsonPreprocessor,jsonPostprocessor),
			new JsonProvider<ItemTemplateType>(location,source,true,jsonPreprocessor,jsonPostprocessor),
			new JsonProvider<AbilityType>(location,source,true,jsonPreprocessor,jsonPostprocessor),
			new JsonProvider<ActorType>(location,source,true,jsonPreprocessor,jsonPostprocessor),
			new JsonProvider<ClassType>(location,source,true,jsonPreprocessor,jsonPostprocessor),
			new JsonProvider<EncounterType>(location,source,true,jsonPreprocessor,jsonPostprocessor),
			new JsonProvider<QuestChainType>(location,source,true,jsonPreprocessor,jsonPostprocessor),
			new JsonProvider<QuestType>(location,source,true,jsonPreprocessor,jsonPostprocessor),
			new JsonProvider<ItemCategoryType>(location,source,true,jsonPreprocessor,jsonPostprocessor),
			new JsonProvider<ItemType>(location,source,true,jsonPreprocessor,jsonPostprocessor),
			new JsonProvider<DamageCategoryType>(location,source,true,jsonPreprocessor,jsonPostprocessor),
			new JsonProvider<ActorCategoryType>(location,source,true,jsonPreprocessor,jsonPostprocessor),
			new JsonProvider<SpiceType>(location,source,true,jsonPreprocessor,jsonPostprocessor),
            new JsonProvider<MapType>(location,source,true,jsonPreprocessor,jsonPostprocessor),
            new JsonProvider<ManifestType>(location,source,true,jsonPreprocessor,jsonPostprocessor),
			
			new StringTableProvider(location+"StringTable",source,Env.Locale.Language),

			new JsonProvider<IconType>(location,source,true,jsonPreprocessor,jsonPostprocessor),
			new JsonProvider<ConversationType>(location,source,true,jsonPreprocessor,jsonPostprocessor),
			new JsonProvider<SpeakerType>(location,source,true,jsonPreprocessor,jsonPostprocessor),
            new JsonProvider<PremiumPurchaseType>(location, source, true, jsonPreprocessor, jsonPostprocessor),
            new JsonProvider<GemTierType>(location, source, true, jsonPreprocessor, jsonPostprocessor),
            new JsonProvider<CurrencyPackType>(location, source, true, jsonPreprocessor, jsonPostprocessor),

            new JsonProvider<ArtifactType>(location, source, true, jsonPreprocessor, jsonPostprocessor),
            new JsonProvider<AttributeType>(location, source, true, jsonPreprocessor, jsonPostprocessor),
            new JsonProvider<BuffCategoryType>(location, source, true, jsonPreprocessor, jsonPostprocessor),
            new JsonProvider<ModifierType>(location, source, true, jsonPreprocessor, jsonPostprocessor),
            new JsonProvider<CharacterType>(location, source, true, jsonPreprocessor, jsonPostprocessor),
            new JsonProvider<AIType>(location, source, true, jsonPreprocessor, jsonPostprocessor),
            new JsonProvider<ConsumableType>(location, source, true, jsonPreprocessor, jsonPostprocessor),
            new JsonProvider<AttributeCategoryType>(location, source, true, jsonPreprocessor, jsonPostprocessor),
            new JsonProvider<ImageType>(location, source, true, jsonPreprocessor, jsonPostprocessor),
            new JsonProvider<ResistanceType>(location, source, true, jsonPreprocessor, jsonPostprocessor),
            new JsonProvider<ArenaRewardType>(location, source, true, jsonPreprocessor, jsonPostprocessor),
            new JsonProvider<MarketingType>(location, source, true, jsonPreprocessor, jsonPostprocessor),
            new JsonProvider<SkinType>(location, source, true, jsonPreprocessor, jsonPostprocessor),
            new JsonProvider<RewardType>(location, source, true, jsonPreprocessor, jsonPostprocessor)
        });
    }
}
