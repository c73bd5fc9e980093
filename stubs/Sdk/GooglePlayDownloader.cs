// Stand-in for the GooglePlayDownloader plug-in (the store's expansion-file download): no store
// is reachable. The expansion file counts as present unless a file named "obb_absent" exists in
// the save folder (Application.persistentDataPath); then FetchOBB can only log that it is missing.
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
	public const string ABSENT_MARKER = "obb_absent";

	public static bool IsExpansionFilePresent
	{
		get { return !File.Exists(Path.Combine(Application.persistentDataPath, ABSENT_MARKER)); }
	}

	public static void FetchOBB()
	{
		if (IsExpansionFilePresent)
		{
			Debug.Log("GooglePlayDownloader: expansion file present, nothing to fetch");
		}
		else
		{
			Debug.Log("GooglePlayDownloader: expansion file missing and no store to fetch it from");
		}
	}
}
