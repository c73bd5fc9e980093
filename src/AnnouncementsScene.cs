using System;
using UnityEngine;

/// <summary>
/// The news screen. News comes from an address on the internet; with no server to reach, there
/// is never a new address, and the screen shows that there is no news. The back key closes it.
/// </summary>
public class AnnouncementsScene : Scene
{
	private const string NO_NEWS_TEXT = "No news";

	private GameObject m_rootObj;

	public AnnouncementsScene()
	{
	}

	/// <summary>
	/// Looks for a news address not seen yet; onNewURL is called only when one is found. No
	/// server is reachable, so none is found.
	/// </summary>
	public static void CheckForNewURL(Action onNewURL)
	{
	}

	protected override void _InitializeScene(params object[] param)
	{
		m_rootObj = new GameObject("News Root");
		m_rootObj.transform.parent = Root.transform;
		m_rootObj.transform.localPosition = Vector3.zero;

		TextMesh text = m_rootObj.AddComponent<TextMesh>();
		text.text = NO_NEWS_TEXT;
		text.anchor = TextAnchor.MiddleCenter;
		text.alignment = TextAlignment.Center;
	}

	protected override bool _HasInitializeScene()
	{
		return m_rootObj != null;
	}

	public override void OnDeviceBackButtonPress()
	{
		if (SoundManager.Instance != null)
		{
			SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
		}

		if (SceneManager.Instance != null)
		{
			SceneManager.Instance.ExitCurrentScene();
		}
	}
}
