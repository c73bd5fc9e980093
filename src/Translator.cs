/*
 * Holds process-wide localisation data in static fields: a language value plus string tables for
 * items, themes, scene text, character info, costume names, seasonal text and notifications.
 * Because every member is static, all code shares the same instances. Readonly tables are assigned
 * only during type initialization, but their elements stay writable.
 */
using System.Collections.Generic;

public partial class Translator
{
    /// <summary>
    /// Not readonly, so any code can change it at runtime.
    /// </summary>
    public static GameParam.Language APP_LANGUAGE;

    public static string[] s_englishCoffeeItemStrings;

    public static string[] s_englishItemStrings;

    public static string[] CAFE_THEME_NAMES;

    public static string[] s_englishStrings;

    public static readonly string[][] s_cgTexts;

    public static readonly string[][] s_cgSecondText;

    public static readonly string[][] s_cgThirdText;

    public static readonly string[][] s_cgBirthdayText;

    public static readonly string[] s_charInfoTexts;

    public static readonly int[] s_costumeNameIndexConversion;

    public static readonly string[] s_costumeNameTexts;

    /// <summary>
    /// Readonly fixes only the reference, so entries can still be added or replaced.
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
}
