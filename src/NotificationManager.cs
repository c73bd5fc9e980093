/*
 * Wraps Android Java plugins for toasts and scheduled local notifications as a node in the manager
 * tree. _Initialize gets the current Unity activity, hands it to the toast plugin, creates the
 * notification plugin object and reads the on/off setting from the database. Only after those
 * steps does it report itself initialized. Instance is set at the start of that call and cleared
 * on dispose.
 */
using UnityEngine;

public class NotificationManager : Manager
{
	/// <summary>
	/// Delay values in seconds for ShowNotification: 21600 is 6 × 3600, 7200 is 2 × 3600 and 2400
	/// is 40 × 60.
	/// </summary>
	public const int SIXHOURS = 21600;
	public const int TWOHOURS = 7200;
	public const int ONEHOUR = 3600;
	public const int FORTYMIN = 2400;
	public const int TESTTIME = 15;
	
	private bool m_hasInitialized = false;
	/// <summary>
	/// Mirrors the IS_NOTIF_ON database value, where 1 means on.
	/// </summary>
	private bool m_isNotificationsOn;
	
	private AndroidJavaObject m_notifPluginAndroidObject;	
	
	private AndroidJavaObject m_toastPluginAndroidObject;
	private AndroidJavaObject m_unityPlayerContext;

	private static NotificationManager m_instance = null;
	public static NotificationManager Instance { get { return m_instance; } }
	
	public bool IsNotificationsOn
	{
		get
		{
			return m_isNotificationsOn;
		}
		// Writes to the database only when the value changes and the database manager exists; the
		// field is updated either way.
		set
		{
			if (DatabaseManager.Instance != null && value != m_isNotificationsOn)
			{
				DatabaseManager.Instance.SetIntegerValue (DatabaseManager.IntBoolID.IS_NOTIF_ON, value);
			}
			m_isNotificationsOn = value;
		}
	}
	
	protected override void _Initialize (params object [] param)
	{
		m_instance = this;
		
		using (AndroidJavaClass unityPlayerClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer"))
		{
			m_unityPlayerContext = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
		}
		using (AndroidJavaClass toastPlugin = new AndroidJavaClass ("com.almeria.notiftoasts.Toasts"))
		{
			if (toastPlugin != null)
			{
				m_toastPluginAndroidObject = toastPlugin.CallStatic<AndroidJavaObject> ("instance");
				m_toastPluginAndroidObject.Call ("setContext", m_unityPlayerContext);
			}
		}
		
		m_notifPluginAndroidObject = new AndroidJavaObject ("com.almeria.notiftoasts.Notifications");
		
		if (DatabaseManager.Instance != null)
		{
			m_isNotificationsOn = DatabaseManager.Instance.GetIntegerValue (DatabaseManager.IntBoolID.IS_NOTIF_ON) == 1;
		}
		
		m_hasInitialized = true;
	}
	
	protected override bool _HasInitialized()
	{
		return m_hasInitialized;
	}
	
	protected override void _Dispose ()
	{
		m_instance = null;
	}
	
	/// <summary>
	/// Android shows toasts only from the UI thread, so the plugin call is posted to the activity
	/// through runOnUiThread. Nothing happens if initialization did not obtain the activity and the
	/// toast plugin.
	/// </summary>
	public void ShowToast (string message)
	{
		if (m_unityPlayerContext != null && m_toastPluginAndroidObject != null)
		{
			m_unityPlayerContext.Call ("runOnUiThread", new AndroidJavaRunnable (() => m_toastPluginAndroidObject.Call ("showMessage", message)));
		}
	}
	
	/// <summary>
	/// Builds a package name from the app language and build type, then passes it with the other
	/// arguments to the plugin's static sendNotification.
	/// </summary>
	public void ShowNotification (string title, string ticker, string message, string iconName, int delayInSeconds, int slotIndex = 0)
	{
		if (delayInSeconds <= 0) return;

		// The name passed here depends on the language and build type, e.g. French in a cheat
		// build gives "com.lanbetorlabs.NoticeMeSenpaiFRCheats"; any language not listed keeps the
		// English name.
		string packageName = "com.lanbetorlabs.NoticeMeSenpai";

		//Switch statement used for multiple strings
		switch (Translator.APP_LANGUAGE)
		{
		case GameParam.Language.ENGLISH:
			packageName = "com.lanbetorlabs.NoticeMeSenpai";
			break;
		case GameParam.Language.SPANISH:
			packageName = "com.lanbetorlabs.NoticeMeSenpaiES";
			break;
		case GameParam.Language.PORTUGUESE:
			packageName = "com.lanbetorlabs.NoticeMeSenpaiBP";
			break;
		case GameParam.Language.INDONESIAN:
			packageName = "com.lanbetorlabs.NoticeMeSenpaiIN";
			break;
		
		case GameParam.Language.FRENCH:
			packageName = "com.lanbetorlabs.NoticeMeSenpaiFR";
			break;	
		case GameParam.Language.CHINESE:
			packageName = "com.lanbetorlabs.NoticeMeSenpaiTC";
			break;	
		
		}

		// The build suffix goes after any language suffix.
		if (GameParam.IsCheatBuild)
			packageName += "Cheats";

		if (m_notifPluginAndroidObject != null)
		{
			m_notifPluginAndroidObject.CallStatic ("sendNotification", title, ticker, message, iconName, delayInSeconds, packageName, false);
		}
		
		CancelNotification();
		
		if (m_notifPluginAndroidObject != null)
		{
			m_notifPluginAndroidObject.CallStatic ("sendNotification", title, ticker, message, iconName, delayInSeconds, packageName, false);
			Debug.Log ("NOTIF CALL");
		}
	}
	
	/// <summary>
	/// Calls the plugin's static cancelNotification with no arguments, so which notifications are
	/// cleared is decided by the plugin.
	/// </summary>
	public void CancelNotification()
	{
		if (m_notifPluginAndroidObject != null)
		{
			m_notifPluginAndroidObject.CallStatic ("cancelNotification");
			Debug.Log ("TEST CANCEL");
		}
	}
}
