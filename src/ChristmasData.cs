/*
 * Static helpers for a Christmas event: they read and grant a per-senpai Santa hat through
 * DataManager, unlock and locate the cafe item at index 110, and switch scenes through
 * SceneManager. Event counters are kept in DatabaseManager integer slots and always pass through
 * _SaveInt and _GetInt, which store the values negated. Most methods first check their manager
 * singleton for null, then return a default or do nothing.
 */
using UnityEngine;
using PRIRORA.Security;

public class ChristmasData {
    public static bool IsSantaHatUnlocked(int senpaiIndex) {
        if (DataManager.Instance == null) {
            return false;
        }

        return (DataManager.Instance.GetSpecialOutfitState(senpaiIndex, 6) > 0);
    }
    #region has Santa Hat counter
    public static int SantaHatUnlockedCount() {
        // A result of -1 marks a missing DataManager, so it differs from a real count of 0.
        // Otherwise senpai indices 0 through 31 are checked.
        int count = -1;
        if (DataManager.Instance == null) {
            return count;
        }

        count = 0;
        for (int i = 0; i < 32; i++) {
            if (IsSantaHatUnlocked(i)) {
                count++;
            }
        }

        return count;
    }
    #endregion

    public static SVGAssetID GetHeadgearSVG(int senpaiIndex, int specialIndex = 0) {
        CharacterCostume costume = new CharacterCostume(_GetHeadgearDBIndex(senpaiIndex));
        // specialIndex picks an entry of the costume's headgear asset array, and the default 0
        // takes the first one.
        return costume.CostumeData.HeadGearAssetIDArray[specialIndex];
    }

    public static void UnlockSantaHat(int senpaiIndex) {
        if (DataManager.Instance == null) {
            return;
        }

        DataManager.Instance.SetSpecialOutfitState(senpaiIndex, 2, 6);
        // Also sets the matching headgear costume's count to 1, using the same index mapping as
        // GetHeadgearSVG.
        DataManager.Instance.SetCostumeCount(_GetHeadgearDBIndex(senpaiIndex), 1);
    }

    #region Christmas Tree
    public static void UnlockChristmasTree() {
        // The Count > 110 check keeps index 110 in range before the list is read.
        if(GameManager.Instance != null && GameManager.Instance.GetCafe.ItemList.Count > 110) {
            Item christmasTree = GameManager.Instance.GetCafe.ItemList[110];
            christmasTree.UnlockItem(true);
        }
    }
    public static bool IsChristmasTreeUnlocked() {
        bool isUnlocked = false;
        if(DataManager.Instance != null) {
            isUnlocked = DataManager.Instance.GetItemCount(110) > 0;
        }

        return isUnlocked;
    }

    public static void GoToInventoryHighlightTree() {
        if(SceneManager.Instance != null) {
            SceneManager.Instance.SetCurrentSceneChild<InventoryScene>(new SecureInt(110));
        }
    }
    #endregion

    public static void OnGoToClosetSantaHat(int senpaiIndex) {
        if(SceneManager.Instance != null) {
            // The scene switches to the senpai scene before its instance is asked to open that
            // senpai's headgear closet.
            SceneManager.Instance.SetCurrentSceneChild<SenpaiScene>(senpaiIndex);
            SenpaiScene.Instance.ShowSenpaiHeadgearCloset(senpaiIndex);
        }
    }
    #region Internal Functions
    private static int _GetHeadgearDBIndex(int senpaiIndex) {
        int index = 0;
        // Maps to 829 plus senpaiIndex, except that 26 and 27 swap: 26 gives 856 and 27 gives 855.
        index = 829 + senpaiIndex;
        if (senpaiIndex == 26) {
            index++;
        }
        else if (senpaiIndex == 27) {
            index--;
        }

        return index;
    }

    private static void _SaveInt(DatabaseManager.IntBoolID boolID, int newVal) {
        if (DatabaseManager.Instance == null)
            return;

        if (newVal < 0) {
            Debug.LogError("cannot save negative number consult me about this");
            return;
        }

        // Values are stored negated, so saving 5 writes -5, and _GetInt reverses this.
        DatabaseManager.Instance.SetIntegerValue(boolID, newVal * -1);
    }

    private static int _GetInt(DatabaseManager.IntBoolID boolID) {
        int retVal = 0;
        if (DatabaseManager.Instance != null) {
            retVal = DatabaseManager.Instance.GetIntegerValue(boolID);
            // A positive stored value counts as unset and reads back as 0. A stored -5 returns 5,
            // and a missing DatabaseManager returns 0.
            if (retVal > 0) {
                retVal = 0;
            }
        }

        return -1 * retVal;
    }
    #endregion

    #region Santa Hat Counter
    public static int GetPrizeGuaranteeCounter() {
        // The guarantee counter shares slot HALLOWEEN_SLOT_1 with its setter. The candy cane
        // counters below use slots 2 and 3 in the same way.
        return _GetInt(DatabaseManager.IntBoolID.HALLOWEEN_SLOT_1);
    }
    public static void SetPrizeGuaranteeCounter(int counter) {
        _SaveInt(DatabaseManager.IntBoolID.HALLOWEEN_SLOT_1, counter);
    }
    #endregion

    #region Daily Candy Cane Counter
    public static int GetCurrentCandyCanes() {
        return _GetInt(DatabaseManager.IntBoolID.HALLOWEEN_SLOT_2);
    }
    public static void SetCurrentCandyCanes(int count) {
        _SaveInt(DatabaseManager.IntBoolID.HALLOWEEN_SLOT_2, count);
    }
    #endregion

    #region Highscore Candy Cane Counter
    public static int GetHighScoreCandyCanes() {
        return _GetInt(DatabaseManager.IntBoolID.HALLOWEEN_SLOT_3);
    }
    public static void SetHighScoreCandyCanes(int count) {
        _SaveInt(DatabaseManager.IntBoolID.HALLOWEEN_SLOT_3, count);
    }
    #endregion
}
