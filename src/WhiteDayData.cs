/// <summary>
/// Reads and writes White Day event progress through DataManager: a per-senpai gift flag and outfit
/// flag kept as special-outfit state 2 under the arguments 9 and 10, plus a theme and a big CG
/// unlocked by fixed ids. Outfit, note and charm lookups map a senpai index onto per-senpai tables
/// and costume ids counted from WhiteDay_Kirino, with indices 26 and 27 swapped. Costume changes
/// apply only to senpais whose Valentine chocolate level in ValentinesData is 3. Many calls do
/// nothing or return a default when DataManager, CharacterManager or SceneManager is missing.
/// </summary>
public class WhiteDayData {
    // Only the count is read: it sizes the button array, the same 15 as m_whiteDayCharTrans.
    public enum WhiteDayWinterChars { SIZE = 15 }

    //////////////////////////////////////////////////////////////////////
    //	SENPAI WHITE DAY GIFT DATA
    //////////////////////////////////////////////////////////////////////
    public static bool IsGiftReceived(int senpaiIndex) {
        // Indices outside 0..33 count as not received.
        if (senpaiIndex < 0 || senpaiIndex > 33) return false;

        if (DataManager.Instance != null) {
            // Only state 2 counts as received, the value SetReceivedGift writes.
            if (DataManager.Instance.GetSpecialOutfitState(senpaiIndex, 9) == 2) return true;
            else return false;
        } else return false;
    }

    public static void SetReceivedGift(int senpaiIndex) {
        if (DataManager.Instance != null) {
            DataManager.Instance.SetSpecialOutfitState(senpaiIndex, 2, 9);
        }
    }

    public static int WhiteDayGiftsReceived() {
        int number = 0;
        if (DataManager.Instance == null) return number;

        number = 0;
        for (int i = 0; i < DataManager.MAN_NUMBER; ++i) {
            // Counts senpais in 0..MAN_NUMBER-1 whose gift state is 2.
            if (IsGiftReceived(i)) ++number;
        }

        return number;
    }

    public static void UnlockWhiteDayBG() {
        if (DataManager.Instance != null) DataManager.Instance.BuyTheme(28);
    }

    public static bool IsWhiteDayBGUnlocked() {
        if (DataManager.Instance != null) return DataManager.Instance.IsThemeBought(28);
        else return false;
    }

    //////////////////////////////////////////////////////////////////////
    //	WHITE DAY CG DATA
    //////////////////////////////////////////////////////////////////////
    public static void UnlockWhiteDayCG() {
        if (DataManager.Instance != null) {
            DataManager.Instance.UnlockBigCG(6);
        }
    }

    public static bool IsWhiteDayCGUnlocked() {
        if (DataManager.Instance != null) {
            return DataManager.Instance.HasUnlockedBigCG(6);
        }
        return false;
    }

    public static void LaunchWhiteDayCG() {
        if (SceneManager.Instance != null) {
            SceneManager.Instance.SetCurrentSceneChild<PanningCGScene>(new object[] { PanningCGScene.BIGCGTYPE.WhiteDayCG });
        }
    }

    //////////////////////////////////////////////////////////////////////
    //	WHITE DAY TEXT
    //////////////////////////////////////////////////////////////////////
    public static string WhiteDayStrings(int index) {
        // Indices 0 to 8 map in order to EXTRA367 through EXTRA375; any other index gives an empty
        // string.
        switch (index) {
            case 0: return Translator.Translate(Translator.WordType.EXTRA367);
            case 1: return Translator.Translate(Translator.WordType.EXTRA368);
            case 2: return Translator.Translate(Translator.WordType.EXTRA369);
            case 3: return Translator.Translate(Translator.WordType.EXTRA370);
            case 4: return Translator.Translate(Translator.WordType.EXTRA371);
            case 5: return Translator.Translate(Translator.WordType.EXTRA372);
            case 6: return Translator.Translate(Translator.WordType.EXTRA373);
            case 7: return Translator.Translate(Translator.WordType.EXTRA374);
            case 8: return Translator.Translate(Translator.WordType.EXTRA375);
            default: return string.Empty;
        }
    }

    //////////////////////////////////////////////////////////////////////
    //	WHITE DAY OUTFIT DATA
    //////////////////////////////////////////////////////////////////////
    public static PrefabID GetWhiteDayOutfit(int senpaiIndex) {
        int tempInd = ((int)DatabaseLib.CostumeID.WhiteDay_Kirino) + senpaiIndex;
        // Indices 26 and 27 swap costume entries, so 26 uses WhiteDay_Kirino + 27 and 27 uses
        // WhiteDay_Kirino + 26; the same swap recurs in each lookup below.
        if (senpaiIndex == 26) tempInd += 1;
        else if (senpaiIndex == 27) tempInd -= 1;

        // Ids outside 0..1270, or a missing master list, fall back to
        // Character_Matsuri_SportsFest.
        if (GameDatabase.CostumeMasterList != null && tempInd >= 0 && tempInd < 1271) return GameDatabase.CostumeMasterList[tempInd].BodyPrefabID;
        else return PrefabID.Character_Matsuri_SportsFest;
    }

    public static void UnlockWhiteDayOutfit(int senpaiIndex) {
        if (DataManager.Instance != null) {
            int tempInd = ((int)DatabaseLib.CostumeID.WhiteDay_Kirino) + senpaiIndex;
            if (senpaiIndex == 26) tempInd += 1;
            else if (senpaiIndex == 27) tempInd -= 1;

            // Grants one of the costume and sets outfit state 2 under 10, which
            // IsWhiteDayOutfitUnlocked reads back.
            DataManager.Instance.SetCostumeCount(tempInd, 1);
            DataManager.Instance.SetSpecialOutfitState(senpaiIndex, 2, 10);
        }
    }

    public static bool IsWhiteDayOutfitUnlocked(int senpaiIndex) {
        if (DataManager.Instance == null) return false;
        if (DataManager.Instance.GetSpecialOutfitState(senpaiIndex, 10) == 2) return true;
        else return false;
    }

    public static void SetOutfitToWhiteDay(int senpaiIndex) {
        if (CharacterManager.Instance == null) return;

        Character tempChar = CharacterManager.Instance.CharacterList[senpaiIndex];
        if (tempChar == null) return;

        int tempInd = ((int)DatabaseLib.CostumeID.WhiteDay_Kirino) + senpaiIndex;
        if (senpaiIndex == 26) tempInd += 1;
        else if (senpaiIndex == 27) tempInd -= 1;

        // The White Day body is put on only when the Valentine chocolate level is 3; otherwise the
        // current body stays.
        if (ValentinesData.SenpaiChocolateLevel(senpaiIndex) == 3) {
            tempChar.CurrentBody = new CharacterCostume(tempInd);
        }
    }

    //////////////////////////////////////////////////////////////////////
    //	WHITE DAY SENPAI TEXT
    //////////////////////////////////////////////////////////////////////
    public static string GetSenpaiNoteWhiteDay(int senpaiIndex, int stringIndex) {
        if (senpaiIndex < 0 || senpaiIndex > 33) return string.Empty;

        int whitedayIndex = senpaiIndex;
        if (senpaiIndex == 26) whitedayIndex += 1;
        else if (senpaiIndex == 27) whitedayIndex -= 1;

        // The swapped index picks the text, while the name filled in below comes from the
        // unswapped senpai index.
        string text = Translator.m_whitedayText[whitedayIndex];

        // In the stored text, "_" is replaced by the player's name and "@" by the senpai's name.
        text = text.Replace("_", (DataManager.Instance.Get(DataManager.DataID.PlayerName) as string));
        text = text.Replace("@", CharacterManager.Instance.GetCharacterFromIndex(senpaiIndex).CharacterName);

        // Paragraphs split on blank lines: stringIndex 0 returns the first, any other value joins
        // the rest, each followed by a blank line, so "A\n\nB\n\nC" yields "A" or "B\n\nC\n\n".
        string[] textArray = text.Split(new string[] { "\n\n" }, System.StringSplitOptions.None);
        UnityEngine.Debug.Log(textArray.Length);

        if (stringIndex == 0) {
            return textArray[0];
        } else {
            string ret = string.Empty;
            for (int j = 1; j < textArray.Length; ++j) {
                ret += textArray[j] + "\n\n";
            }

            return ret;
        }
    }

    public static void SetCostumesToWhiteDay() {
        if (CharacterManager.Instance == null) return;

        Character tempChar = null;
        for (int i = 0; i < DataManager.MAN_NUMBER; i++) {
            tempChar = CharacterManager.Instance.CharacterList[i];
            int tempInd = ((int)DatabaseLib.CostumeID.WhiteDay_Kirino) + i;
            if (i == 26) tempInd += 1;
            else if (i == 27) tempInd -= 1;

            // Same level-3 rule as SetOutfitToWhiteDay, applied to every senpai in
            // 0..MAN_NUMBER-1.
            if (ValentinesData.SenpaiChocolateLevel(i) == 3) {
                tempChar.CurrentBody = new CharacterCostume(tempInd);
            }
        }
    }

    //////////////////////////////////////////////////////////////////////
    //	WHITE DAY CHARM
    //////////////////////////////////////////////////////////////////////
    public static SVGImporter.SVGAsset GetWhiteDayCharm(int i) {
        // Indices above 33 give null; the swapped index names the asset, so 26 loads charm 27.
        if (i > 33) return null;

        if (i == 26) i++;
        else if (i == 27) i--;

        return UnityEngine.Resources.Load<SVGImporter.SVGAsset>("Source/WhiteDay/White Day Charms/" + i);
    }
}
