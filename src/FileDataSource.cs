using UnityEngine;

using Core.Data.Database;
using Core.Data.Database.Providers;

/// <summary>
/// The data set as files: the copy that MelviNexDataSet.Update unpacked under temporaryCachePath once its
/// checksum is stored, else the one baked into StreamingAssets (read plain).
/// </summary>
public class FileDataSource : CoreDataSource {
	public override IDatabase Load() {
		string location = string.IsNullOrEmpty(MelviNexDataSet.Checksum) ? Application.streamingAssetsPath + "/data/" : Application.temporaryCachePath + "/data/";
		return MelviNexDataSet.New(location, SourceType.File, null, null);
	}
}
