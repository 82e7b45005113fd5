// Stands in for Google's Play expansion-file (OBB) downloader plug-in. The game runs as the Android build inside
// the editor, where there is no Android device, no external storage and no expansion file.
using UnityEngine;

public class GooglePlayDownloader
{
	public static bool RunningOnAndroid()
	{
		return false;
	}

	/// <summary>
	/// Null: no external storage is mounted.
	/// </summary>
	public static string GetExpansionFilePath()
	{
		return null;
	}

	/// <summary>
	/// Null: no main expansion file is in expansionFilePath.
	/// </summary>
	public static string GetMainOBBPath(string expansionFilePath)
	{
		return null;
	}

	public static void FetchOBB()
	{
		Debug.Log("GooglePlayDownloader.FetchOBB: no Google Play here to download from");
	}
}
