/*
 * Reads and writes the pajama-party event's save state: per-senpai eyemask unlocks held as special
 * outfit states in DataManager, a prize item at inventory index 133, and two integers (pillow
 * currency and pillow-fight high score) kept in DatabaseManager slots. Senpai indices run 0 to 32,
 * and headgear lookups go through _GetHeadgearDBIndex to turn a senpai index into a costume index.
 * Most methods do nothing or return a default when their manager singleton is missing.
 */
using UnityEngine;
using System.Linq;
using SVGImporter;
public class PajamaPillowData
{
    /// <summary>
    /// Any state above zero counts as unlocked; UnlockEyemask writes 2.
    /// </summary>
    public static bool IsEyemaskUnlocked(int senpaiIndex)
    {
        if(DataManager.Instance != null)
        {
            int unlockedValue = DataManager.Instance.GetSpecialOutfitState(senpaiIndex, (int)CostumeSpecial.EYE_MASK);
            return unlockedValue > 0;
        }
        return false;
    }
    public static int EyemaskUnlockedCount()
    {
        // Starts at -1 so a caller can tell a missing DataManager apart from zero unlocks;
        // otherwise it counts the unlocked indices 0 to 32.
        int count = -1;
        if(DataManager.Instance != null)
        {
            count = 0;
            for(int i = 0; i < 33; i ++)
            {
                if(IsEyemaskUnlocked(i) == true)
                {
                    count ++;
                }
            }
        }
        return count;
    }
    
    public static SVGAssetID GetHeadgearSVG(int senpaiIndex, int specialIndex = 0)
    {
        // Uses the mapped costume index, not senpaiIndex directly; specialIndex must lie within
        // HeadGearAssetIDArray or the array lookup throws.
        int senpaiDBIndex = _GetHeadgearDBIndex(senpaiIndex);
        CharacterCostume headgearClass = new CharacterCostume(senpaiDBIndex);
        return headgearClass.CostumeData.HeadGearAssetIDArray[specialIndex];
    }

    public static void UnlockEyemask(int senpaiIndex)
    {
        if(DataManager.Instance != null)
        {
            // Marks the eyemask state, then sets the matching costume's count to 1, using the same
            // mapped index that GetHeadgearSVG reads.
            DataManager.Instance.SetSpecialOutfitState(senpaiIndex, 2, (int) CostumeSpecial.EYE_MASK);
            int senpaiDBIndex = _GetHeadgearDBIndex(senpaiIndex);
            DataManager.Instance.SetCostumeCount(senpaiDBIndex, 1);
        }
    }

    public static void UnlockPajamaPartyPrize()
    {
        //inventory index is 133
        if(GameManager.Instance != null && GameManager.Instance.GetCafe.ItemList.Count > 133)
        {
            Item eyemask = GameManager.Instance.GetCafe.ItemList[133];
            eyemask.UnlockItem(true);
        }
    }
    public static bool IsPajamaPartyPrizeUnlocked()
    {
        bool isUnlocked = false;
        if(DataManager.Instance != null)
        {
            // Unlocked means a positive item count at the same index 133 that
            // UnlockPajamaPartyPrize unlocks.
            isUnlocked = DataManager.Instance.GetItemCount(133) > 0;
        }
        return isUnlocked;
    }
    //link to eyemask page from inventory or cafe
    public static void GoToInventoryHighlightPajamaPartyPrize()
    {
        if(SceneManager.Instance != null)
        {
            SceneManager.Instance.SetCurrentSceneChild<InventoryScene>(new PRIRORA.Security.SecureInt(133));
        }
    }
    //link to closet for a particular unlocked eyemask outfit! :D
    public static void OnGoToClosetEyemask(int senpaiIndex)
    {
        if(SceneManager.Instance != null)
        {
            SceneManager.Instance.SetCurrentSceneChild<SenpaiScene>(senpaiIndex);
            SenpaiScene.Instance.ShowSenpaiHeadgearCloset(senpaiIndex);
        }
    }
    //private section
    private static int _GetHeadgearDBIndex(int senpaiIndex)
    {
        int senpaiDBIndex = 0;
        // Example: senpai 26 maps to CHARACTER_COSTUME_1 + 27 and senpai 27 to CHARACTER_COSTUME_1
        // + 26, so these two swap slots; every other index is a plain offset.
        senpaiDBIndex = (int)CostumeData.Costumes.CHARACTER_COSTUME_1 + senpaiIndex;
        if(senpaiIndex == 26)
        {
            senpaiDBIndex ++;//miku is the only case where an extra skip is required
        }else if(senpaiIndex == 27)
        {
            senpaiDBIndex --;
        }
        
        return senpaiDBIndex;
    }

    private static void _SaveInt(DatabaseManager.IntBoolID boolID, int newVal)
    {
        if(DatabaseManager.Instance == null)
        {
            return;
        }
        // Values are stored negated, so only non-negative counts are accepted.
        if(newVal < 0)
        {
            Debug.LogError("cannot save negative number consult me about this");
            return;
        }
        // Saving 5 writes -5; _GetInt negates it back to 5.
        DatabaseManager.Instance.SetIntegerValue(boolID, -1 * newVal);
    }
    private static int _GetInt(DatabaseManager.IntBoolID boolID)
    {
        int result = 0;
        if(DatabaseManager.Instance != null)
        {
            result = DatabaseManager.Instance.GetIntegerValue(boolID);
            // A stored value above zero cannot have come from _SaveInt, so it reads as 0: stored
            // -5 reads 5, stored 7 reads 0.
            if(result > 0)
            {
                result = 0;//protects from altering of DB value
            }
        }    
        return -1 * result;//reverses to come out positive
    }
    
    
    
    public static int GetCurrentPillowCurrency()
    {
        // Currency and high score share this negated storage through separate slots.
        return _GetInt(DatabaseManager.IntBoolID.NEWYEAR_SLOT_1);
    }
    
    public static void SetCurrentPillowCurrency(int count)
    {
        _SaveInt(DatabaseManager.IntBoolID.NEWYEAR_SLOT_1, count);
    }
    
    public static int GetHighScorePillowFight()
    {
        return _GetInt(DatabaseManager.IntBoolID.NEWYEAR_SLOT_2);
    }
    
    public static void SetHighScorePillowFight(int count)
    {
        _SaveInt(DatabaseManager.IntBoolID.NEWYEAR_SLOT_2, count);
    }
}
