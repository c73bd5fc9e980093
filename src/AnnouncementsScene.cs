using System;
using PRIRORA.UI;
using UnityEngine;

/// <summary>
/// The news screen: the latest post of the studio's blog, whose address opens when it is tapped.
/// Offline, or with no post, it says the blog can't be reached. The back key and the back button
/// close it.
/// </summary>
public class AnnouncementsScene : Scene
{
	private GameObject m_rootObj;
	private TumblrBlog.Post m_post;

	public AnnouncementsScene()
	{
	}

	/// <summary>
	/// Asks the blog for its latest post; when its address is not the last one the player was told
	/// of, the address is kept, the news counts as not viewed, and onNewURL is called.
	/// </summary>
	public static void CheckForNewURL(Action onNewURL)
	{
		TumblrBlog.Post post = TumblrBlog.GetLatestPost();
		if (post == null || DatabaseManager.Instance == null
			|| post.url == DatabaseManager.Instance.GetStringValue(DatabaseManager.StringID.LATEST_URL))
		{
			return;
		}

		DatabaseManager.Instance.SetStringValue(DatabaseManager.StringID.LATEST_URL, post.url);
		GameParam.HasNewTumblrURL = true;
		PlayerPrefs.SetInt("hasViewedNews", 0);
		PlayerPrefs.Save();
		onNewURL();
	}

	protected override void _InitializeScene(params object[] param)
	{
		m_rootObj = Resources.Load<GameObject>("Prefabs/Announcements Root");
		if (m_rootObj == null) return;
		m_rootObj = Instantiate(m_rootObj) as GameObject;
		m_rootObj.transform.parent = this.Root.transform;
		m_rootObj.transform.localScale = Main.Instance.AspectScale;
		UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("bg"), new Vector3(Screen.width, Screen.height, 1f));

		// The post shows only when the blog answers; otherwise the info text says it can't be reached.
		m_post = TumblrBlog.GetLatestPost();
		Transform postTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/post");
		Transform infoTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/info");
		UtilityLib.SafeSetActive(postTrans, m_post != null);
		UtilityLib.SafeSetActive(infoTrans, m_post == null);
		if (m_post != null)
		{
			UtilityLib.ChangeText(postTrans.FindChild("text"), m_post.text);
			postTrans.AddDefaultButton(_OnPostPress, true);
		}
		else
		{
			UtilityLib.ChangeText(infoTrans, Translator.Translate(Translator.WordType.EXTRA13));
		}

		m_rootObj.transform.FindChild("UPPER_LEFT/back button").AddDefaultButton(OnDeviceBackButtonPress, true);
	}

	protected override bool _HasInitializeScene()
	{
		return m_rootObj != null;
	}

	/// <summary>
	/// Opens the post's address; the news counts as viewed until the blog has a new address.
	/// </summary>
	private void _OnPostPress()
	{
		if (SoundManager.Instance != null)
		{
			SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
		}

		PlayerPrefs.SetInt("hasViewedNews", 1);
		PlayerPrefs.Save();
		Application.OpenURL(m_post.url);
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
