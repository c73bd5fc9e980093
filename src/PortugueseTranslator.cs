/*
 * Holds one language setting and many string tables, all static, so every caller in the process
 * shares one copy and nothing is kept per instance. Fields marked readonly can only be assigned in
 * an initializer or a static constructor, which fixes which array each one refers to, though the
 * array elements stay writable.
 */
using System.Collections.Generic;

public partial class PortugueseTranslator
{
	public static GameParam.Language APP_LANGUAGE;

	public static string[] s_englishCoffeeItemStrings;

	public static string[] s_englishItemStrings;

	public static string[] CAFE_THEME_NAMES;

	public static string[] s_englishStrings;

	/// <summary>
	/// A jagged array, so each inner array can have its own length and must be bounds-checked on
	/// its own.
	/// </summary>
	public static readonly string[][] s_cgTexts;

	public static readonly string[][] s_cgSecondText;

	public static readonly string[][] s_cgThirdText;

	public static readonly string[][] s_cgBirthdayText;

	public static readonly string[] s_charInfoTexts;

	public static readonly int[] s_costumeNameIndexConversion;

	public static readonly string[] s_costumeNameTexts;

	/// <summary>
	/// Looking up a BIGCGTYPE that was never added throws KeyNotFoundException; TryGetValue avoids
	/// that.
	/// </summary>
	public static readonly Dictionary<PanningCGScene.BIGCGTYPE, string[]> s_cgTextDict;

	public static string[] m_smallText1;

	public static string[] m_smallText2;

	public static string[] m_smallText3;

	public static string[] m_bigText1;

	public static string[] m_bigText2;

	public static string[] m_bigText3;

	public static string[] m_tanabataText1;

	public static string[] m_tanabataText2;

	public static string[] m_tanabataText3;

	public static string[] m_senpaiWishText;

	public static string[] m_christmasText1;

	public static string[] m_christmasText2;

	public static string[] m_christmasText3;

	public static string[] m_confessionText;

	public static string[] m_valentines_text;

	public static string[] m_whitedayText;

	public static readonly string[] NOTIF_TITLES;

	public static readonly string[] NOTIF_TEXTS;

	/// <summary>
	/// Empty, because every member is static and an instance carries no state of its own.
	/// </summary>
	public PortugueseTranslator()
	{
	}
}
