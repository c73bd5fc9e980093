using UnityEngine;
using System.IO;
using System.Collections.Generic;
using PRIRORA.Security;

/// <summary>
/// The game's parameters and the state shared between screens. The event switches and countdowns
/// are this build's settings: they come from settings.txt in the game's data folder
/// (StreamingAssets), one "name=value" a line, and a settings.txt in the save folder
/// (persistentDataPath) overrides any of them.
/// </summary>
public static class GameParam
{
	public enum Language
	{
		ENGLISH,
		SPANISH,
		PORTUGUESE,
		INDONESIAN,
		FRENCH,
		CHINESE
	}

	/// <summary>
	/// The tutorial's steps, in the order it goes through them. NONE means it is not running.
	/// </summary>
	public enum TutorialState
	{
		NONE,
		START_ANIMATION,
		SHOW_FIRST_TEXT,
		PART_ANIMATION1,
		WAIT_GO_TO_SHOP,
		WAIT_PRESS_ITEM_TAB,
		WAIT_SWIPE_TO_TEA,
		EQUIP_TEXT,
		WAIT_GO_TO_INVENTORY,
		WAIT_PRESS_ITEM_TAB2,
		WAIT_SWIPE_TO_TEA2,
		WAIT_EQUIP_TEA,
		WAIT_EQUIP_TEA2,
		EQUIP_COFFEE_TEXT,
		EQUIP_COFFEE_TEXT2,
		WAIT_PRESS_COFFEE_TAB,
		WAIT_SWIPE_TO_COFFEE,
		WAIT_EQUIP_COFFEE,
		PART_ANIMATION2,
		SUSPEND_GAME_TEXT,
		FINAL,
		DONE
	}

	public enum FilterTypes
	{
		ALL,
		NEW,
		COIN,
		GEM,
		COIN_NEW,
		GEM_NEW,
		COIN_GEM,
		ALL_COIN,
		ALL_GEM
	}

	/// <summary>
	/// The character sections of GameDatabase.
	/// </summary>
	public enum Sections
	{
		Section3A,
		Section3B,
		Section3C,
		SchoolStaff
	}

	public const string SETTINGS_FILE_NAME = "settings.txt";

	#region BUILD
	public const int APP_VERSION = 1;
	public const int BUILD_NUM = 1;

	public const bool IsCheatBuild = false;
	public const bool IsDemoBuild = false;

	public const int MAX_COINS = 9999999;
	public const int MAX_GEMS = 9999999;

	/// <summary>
	/// The number of characters, each with a row of photos.
	/// </summary>
	public const int PhotoSize = 34;

	/// <summary>
	/// A player name that no one can enter, so the admin pass never matches.
	/// </summary>
	public const string ADMIN_PASS = null;

	public const string AutoSavePlayerPrefKey = "autoSaveReminder";
	public const string PreChristmasReminderKey = "preChristmasReminder";
	public const string ValentinesReminderKey = "valentinesReminder";

	/// <summary>
	/// The sections whose characters appear in the game. Section3B and SchoolStaff also list the
	/// id 34, which has no row in the character table (ids 0 to 33).
	/// </summary>
	public static readonly List<Sections> SectionsIncluded = new List<Sections>()
	{
		Sections.Section3A,
		Sections.Section3C
	};
	#endregion

	#region COLORS
	public static readonly Color TEXT_COLOR = new Color(0.33f, 0.2f, 0.13f, 1f);
	public static readonly Color TEXT_COLOR2 = new Color(1f, 1f, 1f, 1f);
	public static readonly Color TEXT_COLOR3 = new Color(0.55f, 0.55f, 0.55f, 1f);
	public static readonly Color TEXT_COLOR4 = new Color(0.87f, 0.27f, 0.42f, 1f);
	public static readonly Color TEXT_COLOR5 = new Color(0.2f, 0.2f, 0.2f, 1f);

	/// <summary>
	/// Level -1 is an empty heart; levels 0 to 4 go from pale pink to deep red.
	/// </summary>
	public static Color GetHeartColor(int level)
	{
		switch (level)
		{
			case -1: return new Color(0.6f, 0.6f, 0.6f, 1f);
			case 0: return new Color(1f, 0.8f, 0.85f, 1f);
			case 1: return new Color(1f, 0.6f, 0.7f, 1f);
			case 2: return new Color(1f, 0.4f, 0.55f, 1f);
			case 3: return new Color(0.95f, 0.2f, 0.4f, 1f);
			default: return new Color(0.85f, 0f, 0.2f, 1f);
		}
	}
	#endregion

	#region SHARED STATE
	public static bool WillReset = true;
	public static bool WillCloseMenu = false;
	public static bool WillShowPopup = false;
	public static bool WillShowName = false;
	public static bool WillGiveStarterPack = false;
	public static bool WillCenterToExpansion = false;
	public static bool WillGuideToDataBackup = false;
	public static bool WillGuideToSpecial = false;
	public static bool TriggerForAdAnim = false;
	public static bool HasWatchedVideo = false;

	public static bool IsFromCafe = false;
	public static bool IsFromCollections = false;
	public static bool IsCostumeTutorial = false;
	public static bool IsNewDayRewards = false;
	public static bool IsNewDayNews = false;
	public static bool IsCheckingInternet = false;
	public static bool IsInternetAvailable = false;
	public static bool IsAdsOn = true;
	public static bool IsCheatBdayComp = false;

	/// <summary>
	/// Set when the news screen finds a news address it has not shown yet.
	/// </summary>
	public static bool HasNewTumblrURL = false;

	public static bool s_isCoffeeEquip = false;
	public static int s_shopSelectedIndex = -1;
	public static SecureInt s_equipItemIndex = new SecureInt(-1);
	public static FilterTypes s_currentInventoryFilter = FilterTypes.ALL;

	public static List<Character> s_newCGList = null;
	public static List<Character> s_newCGListTwo = null;
	public static List<Character> s_newCGListThree = null;
	public static List<Character> s_newNoteList = null;

	private static TutorialState s_currentTutorialState = TutorialState.NONE;
	public static TutorialState CurrentTutorialState
	{
		get { return s_currentTutorialState; }
		set { s_currentTutorialState = value; }
	}
	#endregion

	#region REMINDERS
	/// <summary>
	/// The reminder popups have a "don't show again" box that stores 1 under their key.
	/// </summary>
	public static bool HasStoppedAutoSaveReminder
	{
		get { return PlayerPrefs.GetInt(AutoSavePlayerPrefKey, 0) == 1; }
	}

	public static bool ShowReminderForValentines
	{
		get { return PlayerPrefs.GetInt(ValentinesReminderKey, 0) != 1; }
	}

	/// <summary>
	/// The White Day popup stores its box under the Valentine's key too.
	/// </summary>
	public static bool ShowReminderForWhiteDay
	{
		get { return PlayerPrefs.GetInt(ValentinesReminderKey, 0) != 1; }
	}

	/// <summary>
	/// The save reminder shows again once a day has passed since it was last shown.
	/// </summary>
	public static bool ShowReminderToSave
	{
		get
		{
			string lastTime = PlayerPrefs.GetString("lastSaveReminder", string.Empty);
			long binary;
			if (!long.TryParse(lastTime, out binary)) return true;

			return (System.DateTime.Now - System.DateTime.FromBinary(binary)).TotalDays >= 1.0;
		}
	}
	#endregion

	#region EVENT SETTINGS
	public static bool IsValentinesAvailable { get; private set; }
	public static bool IsWhiteDayAvailable { get; private set; }
	public static bool IsHalloweenAvailable { get; private set; }
	public static bool IsPajamaPartyAvailable { get; private set; }
	public static bool IsMiniGameAvailable { get; private set; }
	public static bool IsTanabataEvent { get; private set; }
	public static bool IsConversionAvailable { get; private set; }

	public static int DaysLeftHalloween { get; private set; }
	public static int DaysLeftChristmas { get; private set; }
	public static int DaysLeftTanabata { get; private set; }
	public static int DaysLeftValentines { get; private set; }
	public static int DaysLeftWhiteDay { get; private set; }
	public static int DaysLeftWinterChristmas { get; private set; }
	public static int DaysLeftMiniGame { get; private set; }
	public static int DaysLeftPajamaParty { get; private set; }
	public static int DaysLeftSportsFest { get; private set; }
	public static int DaysTilHalloween { get; private set; }

	static GameParam()
	{
		LoadSettings();
	}

	/// <summary>
	/// Reads the shipped settings, then the save folder's copy over them. A missing name keeps
	/// false or 0.
	/// </summary>
	public static void LoadSettings()
	{
		Dictionary<string, string> settings = new Dictionary<string, string>();
		_ReadSettingsFile(Path.Combine(Application.streamingAssetsPath, SETTINGS_FILE_NAME), settings);
		_ReadSettingsFile(Path.Combine(Application.persistentDataPath, SETTINGS_FILE_NAME), settings);

		IsValentinesAvailable = _GetBool(settings, "IsValentinesAvailable");
		IsWhiteDayAvailable = _GetBool(settings, "IsWhiteDayAvailable");
		IsHalloweenAvailable = _GetBool(settings, "IsHalloweenAvailable");
		IsPajamaPartyAvailable = _GetBool(settings, "IsPajamaPartyAvailable");
		IsMiniGameAvailable = _GetBool(settings, "IsMiniGameAvailable");
		IsTanabataEvent = _GetBool(settings, "IsTanabataEvent");
		IsConversionAvailable = _GetBool(settings, "IsConversionAvailable");

		DaysLeftHalloween = _GetInt(settings, "DaysLeftHalloween");
		DaysLeftChristmas = _GetInt(settings, "DaysLeftChristmas");
		DaysLeftTanabata = _GetInt(settings, "DaysLeftTanabata");
		DaysLeftValentines = _GetInt(settings, "DaysLeftValentines");
		DaysLeftWhiteDay = _GetInt(settings, "DaysLeftWhiteDay");
		DaysLeftWinterChristmas = _GetInt(settings, "DaysLeftWinterChristmas");
		DaysLeftMiniGame = _GetInt(settings, "DaysLeftMiniGame");
		DaysLeftPajamaParty = _GetInt(settings, "DaysLeftPajamaParty");
		DaysLeftSportsFest = _GetInt(settings, "DaysLeftSportsFest");
		DaysTilHalloween = _GetInt(settings, "DaysTilHalloween");
	}

	/// <summary>
	/// Lines are "name=value"; blank lines and lines starting with '#' are skipped. A later file
	/// replaces the values of an earlier one.
	/// </summary>
	private static void _ReadSettingsFile(string path, Dictionary<string, string> settings)
	{
		if (!File.Exists(path)) return;

		foreach (string line in File.ReadAllLines(path))
		{
			string trimmed = line.Trim();
			if (trimmed.Length == 0 || trimmed.StartsWith("#")) continue;

			int split = trimmed.IndexOf('=');
			if (split <= 0) continue;

			settings[trimmed.Substring(0, split).Trim()] = trimmed.Substring(split + 1).Trim();
		}
	}

	private static bool _GetBool(Dictionary<string, string> settings, string name)
	{
		string value;
		bool result;
		if (settings.TryGetValue(name, out value) && bool.TryParse(value, out result)) return result;
		return false;
	}

	private static int _GetInt(Dictionary<string, string> settings, string name)
	{
		string value;
		int result;
		if (settings.TryGetValue(name, out value) && int.TryParse(value, out result)) return result;
		return 0;
	}
	#endregion
}
