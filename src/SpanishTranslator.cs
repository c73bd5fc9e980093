public partial class SpanishTranslator
{
    /// <summary>
    /// APP_LANGUAGE is static and not readonly, so any code can change it at runtime, and every
    /// user of the class sees that one shared value.
    /// </summary>
    public static GameParam.Language APP_LANGUAGE;
    public static string[] s_englishCoffeeItemStrings;
    public static string[] s_englishItemStrings;
    public static string[] CAFE_THEME_NAMES;
    public static string[] s_englishStrings;
    /// <summary>
    /// Here readonly fixes only the outer array reference once the type is initialized; the inner
    /// arrays and their string elements can still be replaced by indexing.
    /// </summary>
    public static readonly string[][] s_cgTexts;
    public static readonly string[][] s_cgSecondText;
    public static readonly string[][] s_cgThirdText;
    public static readonly string[][] s_cgBirthdayText;
    public static readonly string[] s_charInfoTexts;
    public static readonly int[] s_costumeNameIndexConversion;
    public static readonly string[] s_costumeNameTexts;
    /// <summary>
    /// Entries are keyed by PanningCGScene.BIGCGTYPE; readonly stops the dictionary itself from
    /// being reassigned, but entries can still be added or removed.
    /// </summary>
    public static readonly System.Collections.Generic.Dictionary<PanningCGScene.BIGCGTYPE, string[]> s_cgTextDict;
    /// <summary>
    /// Unlike the readonly fields above, these arrays can be reassigned as a whole by any code, not
    /// only by the type's static initializer.
    /// </summary>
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
