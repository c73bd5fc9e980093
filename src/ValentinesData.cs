/// <summary>
/// Keeps each senpai's Valentine chocolate level, from 0 to 3, in a static array sized by
/// DataManager.MAN_NUMBER, and answers the event screens' questions about it. InitializeLocalData
/// resets the array to zeros and UpdateLocalData fills it with clamped values, while
/// SaveSenpaiChocolateLevel also pushes the level to DatabaseManager when one exists. Level 3
/// counts as a full chocolate box, and cheat builds report level 3 and a new visit. Headgear
/// lookups map a senpai index onto costume entries counted from Valentines_Kirino, with indices 26
/// and 27 swapped.
/// </summary>
public class ValentinesData {
    private static int[] chocolateLevels = new int[DataManager.MAN_NUMBER];

    //////////////////////////////////////////////////////////////////////
    //	LOCAL DATA
    //////////////////////////////////////////////////////////////////////
    public static void InitializeLocalData() {
        chocolateLevels = new int[DataManager.MAN_NUMBER];
    }

    public static void UpdateLocalData(int index, int intVal) {
        if (chocolateLevels == null) return;
        if (index < 0 || index >= chocolateLevels.Length) return;

        // Bad indices and a null array were dropped above; levels outside 0..3 are pulled in, so 5
        // is stored as 3 and -2 as 0.
        intVal = UnityEngine.Mathf.Clamp(intVal, 0, 3);
        chocolateLevels[index] = intVal;
    }

    //////////////////////////////////////////////////////////////////////
    //	SENPAI CHOCOLATE DATA
    //////////////////////////////////////////////////////////////////////
    public static int SenpaiChocolateLevel(int senpaiIndex) {
        if (DataManager.Instance == null) return 0;

        // Cheat builds report a full level for any index; otherwise the index must lie in
        // 0..MAN_NUMBER-1.
        if (GameParam.IsCheatBuild) return 3;
        return chocolateLevels[senpaiIndex];
    }

    public static void SaveSenpaiChocolateLevel(int senpaiIndex, int chocolateCount) {
        int tempInt = chocolateCount;
        // Counts above 3 are capped, so 7 becomes 3, and the capped value goes to both the local
        // array and the database.
        if (tempInt > 3) tempInt = 3;
        chocolateLevels[senpaiIndex] = tempInt;

        if (DatabaseManager.Instance != null) DatabaseManager.Instance.SetValentinesHearts(senpaiIndex, tempInt);
    }

    public static int ChocolateBoxesGiven() {
        int number = 0;
        if (DataManager.Instance == null) return number;
        number = 0;
        for (int i = 0; i < DataManager.MAN_NUMBER; ++i) {
            // Only level 3 counts, so levels of 3, 2 and 3 give 2 boxes.
            if (SenpaiChocolateLevel(i) >= 3) ++number;
        }

        return number;
    }

    //////////////////////////////////////////////////////////////////////
    //	SENPAI NEW VISIT DATA
    //////////////////////////////////////////////////////////////////////
    public static bool isValentinesNewVisit(int senpaiIndex) {
        if (senpaiIndex < 0 || senpaiIndex >= DataManager.MAN_NUMBER || DataManager.Instance == null || CharacterManager.Instance == null) return false;

        if (GameParam.IsCheatBuild) return true;
        Character tempChar = CharacterManager.Instance.CharacterList[senpaiIndex];
        if (tempChar != null) {
            // A visit is new while the stored last-visit number trails VisitCount, e.g. 4 stored
            // against 5 visits; SetValentinesPlayed stores the current count, which makes this
            // false until the next visit.
            return DataManager.Instance.GetHalloweenSenpaiLastVisitNum(senpaiIndex) < tempChar.VisitCount;
        }

        return false;
    }

    public static void SetValentinesPlayed(int senpaiIndex) {
        if (senpaiIndex < 0 || senpaiIndex >= DataManager.MAN_NUMBER || DataManager.Instance == null || CharacterManager.Instance == null) return;

        Character tempChar = CharacterManager.Instance.CharacterList[senpaiIndex];
        if (tempChar != null) {
            DataManager.Instance.SetHalloweenSenpaiLastVisitNum(senpaiIndex, tempChar.VisitCount);
        }
    }

    //////////////////////////////////////////////////////////////////////
    //	SENPAI NOTE TEXT
    //////////////////////////////////////////////////////////////////////
    public static bool FromMiniGameIntro = false;
    public static string GetSenpaiNoteText(int senpaiIndex) {
        // Indices 0..33 read the Valentine text table directly; any other index gives an empty
        // string.
        if (senpaiIndex < 0 || senpaiIndex > 33) return string.Empty;

        return Translator.m_valentines_text[senpaiIndex];
    }

    //////////////////////////////////////////////////////////////////////
    //	HEADGEAR METHODS
    //////////////////////////////////////////////////////////////////////
    public static SVGAssetID GetHeadgearSVG(int senpaiIndex, int specialIndex = 0) {
        CharacterCostume tempCC = new CharacterCostume(_GetHeadgearDBIndex(senpaiIndex));
        return tempCC.CostumeData.HeadGearAssetIDArray[specialIndex];
    }

    private static int _GetHeadgearDBIndex(int senpaiIndex) {
        int dbIndex = 0;
        dbIndex = ((int)DatabaseLib.CostumeID.Valentines_Kirino) + senpaiIndex;

        // Indices 26 and 27 trade places, so 26 reads Valentines_Kirino + 27 and 27 reads
        // Valentines_Kirino + 26; every other index is a plain offset.
        if (senpaiIndex == 26) dbIndex += 1;
        else if (senpaiIndex == 27) dbIndex -= 1;

        return dbIndex;
    }

    //////////////////////////////////////////////////////////////////////
    //	INTERNALS
    //////////////////////////////////////////////////////////////////////
    private static void _SaveInt(DatabaseManager.IntBoolID boolID, int newVal) {
        if (DatabaseManager.Instance == null) return;

        if (newVal < 0) {
            UnityEngine.Debug.LogError("cannot save negative number consult me about this");
            return;
        }

        DatabaseManager.Instance.SetIntegerValue(boolID, newVal * -1);
    }

    private static int _GetInt(DatabaseManager.IntBoolID boolID) {
        int retVal = 0;
        if (DatabaseManager.Instance != null) {
            retVal = DatabaseManager.Instance.GetIntegerValue(boolID);
            if (retVal > 0) retVal = 0;
        }

        return -1 * retVal;
    }
}
