/*
 * Holds class-wide static string tables and lookups with no behaviour of their own, so every
 * reader shares one copy of each field and sees any change made through the non-readonly ones.
 */
using System.Collections.Generic;

public partial class IndonesianTranslator
{
    public static GameParam.Language APP_LANGUAGE;
    public static string[] s_englishCoffeeItemStrings;
    public static string[] s_englishItemStrings;
    public static string[] CAFE_THEME_NAMES;
    public static string[] s_englishCostumeStrings;
    public static string[] s_englishCharInfoStrings;
    public static string[] s_englishStrings;
    /// <summary>
    /// Readonly only stops reassigning the outer array after static initialization; its inner
    /// arrays and their strings can still be changed.
    /// </summary>
    public static readonly string[][] s_cgTexts;
    public static readonly string[][] s_cgSecondText;
    public static readonly string[][] s_cgThirdText;
    public static readonly string[][] s_cgBirthdayText;
    public static readonly string[] s_charInfoTexts;
    public static readonly int[] s_costumeNameIndexConversion;
    public static readonly string[] s_costumeNameTexts;
    /// <summary>
    /// Reading a missing BIGCGTYPE key through the indexer throws KeyNotFoundException, so
    /// TryGetValue fits keys that may be absent.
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
    public static readonly string[] NOTIF_TITLES;
    public static readonly string[] NOTIF_TEXTS;
}
