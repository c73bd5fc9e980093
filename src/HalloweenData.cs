/*
 * Holds the Halloween event's static data and saved state: the pie-game prize table, costume
 * unlock queries and unlocks, and getters and setters for values kept in DatabaseManager integer
 * slots. Costume queries turn a senpai index into costume database indices through
 * _GetOutfitDBIndex and _GetHeadgearDBIndex. UnlockCostume writes through those same helpers, so
 * reads and writes land on the same entries. Visit tracking pairs isHalloweenNewVisit with
 * SetHalloweenPlayed. Pie counts are stored negated in the mini-game high-score slots, and the
 * saved-state accessors do nothing or return 0 or false when their manager singleton is missing.
 */
using UnityEngine;

public class HalloweenData
{
  public struct PiesGamePrizeStruct
  {
    public int piesToUnlock;
    public int prizeIndex;
    public string prizeName;
    public Sprite prizeSprite;
    public float scale;

    /// <summary>
    /// A plain new PiesGamePrizeStruct() with no arguments still gives zeroed fields, because C#
    /// uses the struct's default value there rather than this constructor; pass at least one
    /// argument to get the -1 defaults.
    /// </summary>
    public PiesGamePrizeStruct(int prizeIndex = -1, int piesToUnlock = -1, string prizeName = "", Sprite sprite = null, float scale = -1)
    {
      this.prizeIndex = prizeIndex;
      this.piesToUnlock = piesToUnlock;
      this.prizeName = prizeName;
      this.prizeSprite = sprite;
      this.scale = scale;
    }
  }

  /// <summary>
  /// Thresholds rise from 50 to 5000 pies and each prizeIndex equals its array position. The
  /// initializer runs once when the type is first used, so the translated names and loaded sprites
  /// are fixed from then on.
  /// </summary>
  public static HalloweenData.PiesGamePrizeStruct[] PiesGamePrizes = new HalloweenData.PiesGamePrizeStruct[] 
  {
    // INDEXES ARE AS FOLLOWS
    //COINS,
    //GEMS,
    //OPERATING_TABLE_BACKGROUND,
    //DARK_CARRIAGE_BACKGROUND,
    //GOTIC_TABLE_SET_BACKGROUND,
    //CAFE 20
    //CAFE 21
    new HalloweenData.PiesGamePrizeStruct(0,    50,       "1000 " + Translator.Translate(Translator.WordType.COINS),                          Resources.Load <Sprite>("Source/PNG/Items/_exchange/exchange_coins"),           1),
    new HalloweenData.PiesGamePrizeStruct(1,    200,      "150 " + Translator.Translate(Translator.WordType.GEMS),                            Resources.Load <Sprite>("Source/PNG/Items/_exchange/exchange_gems"),            1),
    new HalloweenData.PiesGamePrizeStruct(2,    600,      Translator.TranslateItemName(96),                                                   ResourceLoader.GetResource(SpriteID.OperatingTable),                0.4f), // Operating Table
    new HalloweenData.PiesGamePrizeStruct(3,    1400,     Translator.TranslateItemName(97),                                                   ResourceLoader.GetResource(SpriteID.DarkCarriage),                  0.3f), // Dark Carriage
    new HalloweenData.PiesGamePrizeStruct(4,    2400,     Translator.TranslateItemName(95),                                                   ResourceLoader.GetResource(SpriteID.GothicTableSet),                0.7f), // Gothic table set
    new HalloweenData.PiesGamePrizeStruct(5,    3600,     Translator.CAFE_THEME_NAMES[19],                                                    ResourceLoader.GetResource(SpriteID.Cafe20),                        1),
    new HalloweenData.PiesGamePrizeStruct(6,    5000,     Translator.CAFE_THEME_NAMES[20],                                                    ResourceLoader.GetResource(SpriteID.Cafe21),                        1),
  };


  public static bool IsCostumeUnlocked(int senpaiIndex, bool isTrick = true)
  {
    if (DataManager.Instance == null) return false;

    // Disabling for release
    isTrick = false;

    // Check the flags that record if the costumes have already been unlocked
    if (isTrick)
    {
      return DataManager.Instance.GetSpecialOutfitState(senpaiIndex, 4) > 0;
    }
    else
    {
      // Any positive state counts as unlocked; zero or a negative state counts as locked.
      return DataManager.Instance.GetSpecialOutfitState(senpaiIndex, 5) > 0;
    }
  }


  public static PrefabID GetCostumePrefab(int senpaiIndex, bool isTrick)
  {
    // Disabling for release
    isTrick = false;
    // Uses the same index helper as UnlockCostume, so the prefab returned belongs to the costume
    // that unlocking gives a count of 1.
    return new CharacterCostume(_GetOutfitDBIndex(senpaiIndex, isTrick)).CostumeData.BodyPrefabID;
  }


  public static SVGAssetID GetHeadgearSVG(int senpaiIndex, bool isTrick, int specialIndex = 0)
  {
    // Disabling for release
    isTrick = false;

    // specialIndex must be a valid position in the costume's HeadGearAssetIDArray; the default 0
    // takes the first entry.
    return new CharacterCostume(_GetHeadgearDBIndex(senpaiIndex, isTrick)).CostumeData.HeadGearAssetIDArray[specialIndex];
  }


  public static void UnlockCostume(int senpaiIndex, bool isTrick = true)
  {
    if (DataManager.Instance == null) return;

    // Disabling for release
    isTrick = false;

    if (isTrick == true)
    {
      // Unlocks the special only prefabs (specificed by the VisitCount index)
      DataManager.Instance.SetSpecialOutfitState(senpaiIndex, 2, 4);

      DataManager.Instance.SetCostumeCount(_GetOutfitDBIndex(senpaiIndex,     isTrick), 1);
      DataManager.Instance.SetCostumeCount(_GetHeadgearDBIndex(senpaiIndex,   isTrick), 1);
    }
    else
    {
      // Unlocks the special only prefabs (specificed by the VisitCount index)
      DataManager.Instance.SetSpecialOutfitState(senpaiIndex, 2, 5);

      // Outfit and headgear counts come from the same helpers that GetCostumePrefab and
      // GetHeadgearSVG read, so the unlocked pieces match what those getters return.
      DataManager.Instance.SetCostumeCount(_GetOutfitDBIndex(senpaiIndex,     isTrick), 1);
      DataManager.Instance.SetCostumeCount(_GetHeadgearDBIndex(senpaiIndex,   isTrick), 1);
    }
  }

  //************* STATIC INTERNAL *************//

  static int _GetOutfitDBIndex(int senpaiIndex, bool isTrick)
  {
    // Index is a fixed base plus the senpai index, with 26 and 27 swapping places. The four bases
    // across both helpers are 32 apart, so indices 0 to 31 stay inside one block; other values are
    // not checked.
    int finalIndex = 0;
    if (isTrick == true)
    {
      finalIndex = 605 + senpaiIndex;

      if (senpaiIndex == 26)
      {
        finalIndex += 1;
      }   
      else if (senpaiIndex == 27)
      {
        finalIndex -= 1;
      }
      return finalIndex;
    }
    else
    {
      finalIndex = 637 + senpaiIndex;

      // Worked example: 26 gives 637 + 26 + 1 = 664 and 27 gives 637 + 27 - 1 = 663, the reverse
      // of plain order.
      if (senpaiIndex == 26)
      {
        finalIndex += 1;
      }   
      else if (senpaiIndex == 27)
      {
        finalIndex -= 1;
      }

      return finalIndex;
    }
  }


  static int _GetHeadgearDBIndex(int senpaiIndex, bool isTrick)
  {
    // Same scheme as _GetOutfitDBIndex with its own bases; for example, senpai 5 on this path maps
    // to 701 + 5 = 706.
    int finalIndex = 0;
    if (isTrick == true)
    {
      finalIndex = 669 + senpaiIndex;

      if (senpaiIndex == 26)
      {
        finalIndex += 1;
      }   
      else if (senpaiIndex == 27)
      {
        finalIndex -= 1;
      }

      return finalIndex;
    }
    else
    {
      finalIndex = 701 + senpaiIndex;

      if (senpaiIndex == 26)
      {
        finalIndex += 1;
      }   
      else if (senpaiIndex == 27)
      {
        finalIndex -= 1;
      }

      return finalIndex;
    }
  }

  static void _SaveInt(DatabaseManager.IntBoolID boolID, int newVal)
  {
    // Shared null guards: without a DatabaseManager, writes are dropped and reads return 0.
    if (DatabaseManager.Instance == null) return;

    DatabaseManager.Instance.SetIntegerValue(boolID, newVal);
  }

  static int _GetInt(DatabaseManager.IntBoolID boolID)
  {
    if (DatabaseManager.Instance == null) return 0;

    return DatabaseManager.Instance.GetIntegerValue(boolID);
  }

  //************* TRICK STATE SAVING *************//
  public static int GetTrickGuaranteeCounter()
  {
    return _GetInt(DatabaseManager.IntBoolID.HALLOWEEN_SLOT_1);
  }

  public static void SetTrickGuaranteeCounter(int counter)
  {
    _SaveInt(DatabaseManager.IntBoolID.HALLOWEEN_SLOT_1, counter);
  }

  public static int GetTrickPumpkins()
  {
    return _GetInt(DatabaseManager.IntBoolID.HALLOWEEN_SLOT_2);
  }

  public static void SetTrickPumpkins(int pumpkins)
  {
    // Pumpkins are held to 0..5, so 7 is saved as 5 and -2 as 0; the guarantee counters are saved
    // unclamped.
    pumpkins = Mathf.Clamp(pumpkins, 0, 5);
    _SaveInt(DatabaseManager.IntBoolID.HALLOWEEN_SLOT_2, pumpkins);
  }

  //************* TREAT STATE SAVING *************//
  public static int GetTreatGuaranteeCounter()
  {
    return _GetInt(DatabaseManager.IntBoolID.HALLOWEEN_SLOT_3);
  }

  public static void SetTreatGuaranteeCounter(int counter)
  {
    _SaveInt(DatabaseManager.IntBoolID.HALLOWEEN_SLOT_3, counter);
  }

  public static int GetTreatPumpkins()
  {
    return _GetInt(DatabaseManager.IntBoolID.HALLOWEEN_SLOT_4);
  }

  public static void SetTreatPumpkins(int pumpkins)
  {
    pumpkins = Mathf.Clamp(pumpkins, 0, 5);
    _SaveInt(DatabaseManager.IntBoolID.HALLOWEEN_SLOT_4, pumpkins);
  }

  public static bool isHalloweenNewVisit(int senpaiIndex)
  {
    if (senpaiIndex < 0 || senpaiIndex >= DataManager.MAN_NUMBER ||
      DataManager.Instance == null ||
      CharacterManager.Instance == null)
      return false;

    Character character = CharacterManager.Instance.CharacterList[senpaiIndex];
    if (character != null)
    {
      // A visit is new while the recorded number trails VisitCount; a stored 3 with VisitCount 4
      // returns true until SetHalloweenPlayed records 4.
      return (DataManager.Instance.GetHalloweenSenpaiLastVisitNum(senpaiIndex) < character.VisitCount);
    }
    return false;
  }

  public static void SetHalloweenPlayed(int senpaiIndex)
  {
    if (senpaiIndex < 0 || senpaiIndex >= DataManager.MAN_NUMBER ||
      DataManager.Instance == null ||
      CharacterManager.Instance == null)
      return;

    Character character = CharacterManager.Instance.CharacterList[senpaiIndex];
    if (character != null)
    {
      DataManager.Instance.SetHalloweenSenpaiLastVisitNum(senpaiIndex, character.VisitCount);
    }
  }

  public static int GetCurrentPumpkinPies()
  {
    int retVal = 0;
    if (DatabaseManager.Instance != null)
    {
      retVal = DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.MINI_HIGHSCORE_ONE);

      // Pies are stored as a negative number, so stored -120 returns 120 and any positive stored
      // value, such as 7, returns 0.
      if (retVal > 0) retVal = 0;
    }

    return -1 * retVal;
  }

  public static void SetCurrentPumpkinPies(int count)
  {
    // Negative counts are ignored; 120 is written as -120, the form GetCurrentPumpkinPies reads
    // back.
    if (count < 0) return;

    if (DatabaseManager.Instance != null)
    {
      DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.MINI_HIGHSCORE_ONE, count * -1);
    }
  }

  public static int GetHighScorePumpkinPies()
  {
    var retVal = 0;
    if (DatabaseManager.Instance != null)
    {
      retVal = DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.MINI_HIGHSCORE_TWO);

      if (retVal > 0)
      {
        retVal = 0;
      }
    }

    return -1 * retVal;
  }

  public static void SetHighScorePumpkinPies(int count)
  {
    // Same negated storage in MINI_HIGHSCORE_TWO; no comparison with the stored score is made, so
    // the caller decides whether the count is higher.
    if (count < 0) return;

    if (DatabaseManager.Instance != null)
    {
      DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.MINI_HIGHSCORE_TWO, count * -1);
    }
  }
}
