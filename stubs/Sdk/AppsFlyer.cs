// Stand-in for the AppsFlyer plug-in: no tracking server is reachable, so the key and app id it
// is given are kept and logged.
using UnityEngine;

public static class AppsFlyer
{
	public static string AppsFlyerKey { get; private set; }
	public static string AppID { get; private set; }

	public static void setAppsFlyerKey(string key)
	{
		AppsFlyerKey = key;
		Debug.Log("AppsFlyer key: " + key);
	}

	public static void setAppID(string appID)
	{
		AppID = appID;
		Debug.Log("AppsFlyer app id: " + appID);
	}
}
