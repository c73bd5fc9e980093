/*
 * Holds shared static game data: shop price constants, pose names, fixed groupings of integer IDs,
 * per-character lookup tables and a format string for account keys. Every field is static, so all
 * code shares one copy. The dictionaries and list start empty, and the per-character arrays start
 * with null slots, so they must be filled before any lookup.
 */
using UnityEngine;
using Mono.Data.Sqlite;
using System.Collections.Generic;

public partial class GameDatabase {

    #region Constants
    /// <summary>
    /// The base counts rise by 25 for each step: 100, 125, 150.
    /// </summary>
    public const int NEWCGBASECOUNT_COMMON = 100;
    public const int NEWCGBASECOUNT_UNCOMMON = 125;
    public const int NEWCGBASECOUNT_RARE = 150;
    /// <summary>
    /// Costume prices rise by 20 per rating, from 80 at rating 1 to 160 at rating 5, so the default
    /// of 120 matches rating 3.
    /// </summary>
    public const int DEFAULT_COSTUME_PRICE = 120;
    public const int RATING1_COSTUME_PRICE = 80;
    public const int RATING2_COSTUME_PRICE = 100;
    public const int RATING3_COSTUME_PRICE = 120;
    public const int RATING4_COSTUME_PRICE = 140;
    public const int RATING5_COSTUME_PRICE = 160;
    public const int SPECIAL_COSTUME_PRICE = 200;
    public const int FREE = 0;
    /// <summary>
    /// Each headgear price is half the matching costume price, from 40 to 80 in steps of 10, so the
    /// default of 60 matches rating 3.
    /// </summary>
    public const int DEFAULT_HEADGEAR_PRICE = 60;
    public const int RATING1_HEADGEAR_PRICE = 40;
    public const int RATING2_HEADGEAR_PRICE = 50;
    public const int RATING3_HEADGEAR_PRICE = 60;
    public const int RATING4_HEADGEAR_PRICE = 70;
    public const int RATING5_HEADGEAR_PRICE = 80;
    public const int SPECIAL_HEADGEAR_PRICE = 100;
    #endregion

    #region CHARACTER Data
    public const string KNEELING = "Kneeling";
    public const string KNEELING_SHORTTORSO = "KneelingShortTorso";
    public const string KNEELING_CAPE = "KneelingCape";
    public const string KNEELING_APRON = "KneelingApron";
    public const string SITTING_APRON = "SittingApron";
    private static string[] m_characterData;
    /// <summary>
    /// The section arrays are not sorted (Section3C lists 33 before 28), and every ID in them also
    /// appears in SchoolStaff.
    /// </summary>
    public static readonly int[] Section3A = new int[] {
        21, 
        22, 
        23, 
        24
    };
    public static readonly int[] Section3B = new int[] {
        25, 
        26, 
        27, 
        34
    };
    public static readonly int[] Section3C = new int[] {
        33, 
        28, 
        29, 
        30, 
        31, 
        32, 
        18, 
        19, 
        20
    };
    public static readonly int[] SchoolStaff = new int[] {
        3, 
        4, 
        11, 
        12, 
        13, 
        14, 
        15, 
        16, 
        17, 
        18, 
        19, 
        20, 
        21, 
        22, 
        23, 
        24, 
        25, 
        26, 
        27, 
        28, 
        29, 
        30, 
        31, 
        32, 
        33, 
        34
    };
    public static Dictionary<int, SVGAssetID> SPECIALFACES = new Dictionary<int, SVGAssetID>();
    /// <summary>
    /// Each of the 35 slots starts as null rather than as an empty dictionary, so a slot must be
    /// assigned before it is read. The same holds for CHAR_NEW_VISIT_CG and CHAR_ANIM.
    /// </summary>
    public static Dictionary<int, SpriteID>[] CHAR_BIRTHDAY_CG = new Dictionary<int, SpriteID>[35];
    public static Dictionary<int, SpriteID>[] CHAR_NEW_VISIT_CG = new Dictionary<int, SpriteID>[35];
    public static GameDatabase.CostumeInfo[] CostumeMasterList;
    public static Dictionary<int, string>[] CHAR_ANIM = new Dictionary<int, string>[35];
    public static List<int> SITTABLE_ITEMS = new List<int>();
    #endregion CHARACTER Data

    #region ITEMS Data
    public const string itemImpossibleRequest = "ERROR_3000_GIFT_ID_INVALID";
    private static string[] m_itemData;
    public static int[] CAFE_THEME_PRICES = new int[] {
        240,
        300,
        380
    };
    #endregion ITEMS Data

    #region COFFEE Data
    public const string coffeeImpossibleRequest = "ERROR_3000_COFFEE_ID_INVALID";
    private static string[] m_coffeeData;
    #endregion COFFEE Data

    #region ITEM PREFERENCE Data
    private static string[] m_itemPreferenceData;
    #endregion ITEM PREFERENCE Data

    #region ACCOUNT INFO KEYS
    /// <summary>
    /// Passed to string.Format with an account number, for example 3 gives "Account3COINS".
    /// </summary>
    public static string CoinKeyFormat = "Account{0}COINS";
    #endregion ACCOUNT INFO KEYS
}
