// Stand-in for the GoogleAnalyticsV3 plug-in: no analytics server is reachable, so each screen
// hit is kept in a list and logged.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV3
{
	private static GoogleAnalyticsV3 s_instance = new GoogleAnalyticsV3();

	public static GoogleAnalyticsV3 instance
	{
		get { return s_instance; }
	}

	private List<string> m_screens = new List<string>();

	/// <summary>
	/// Screens logged so far, oldest first.
	/// </summary>
	public List<string> Screens
	{
		get { return m_screens; }
	}

	public void LogScreen(string title)
	{
		m_screens.Add(title);
		Debug.Log("GoogleAnalytics screen: " + title);
	}
}
