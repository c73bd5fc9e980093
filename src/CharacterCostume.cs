/*
 * Wraps one entry of GameDatabase.CostumeMasterList as a value: its position in that list, its
 * ordinal among the entries with the same character and costume type, and the entry's data. One
 * constructor starts from a list position and counts earlier matching entries to get the ordinal.
 * The other starts from a character, type and ordinal and walks the list to find the position, and
 * for SPECIAL it builds the entry data in place. The properties then work out ownership, price,
 * name and event grouping, mostly from the stored list position. Static helpers build closet
 * preview paths and sprites from character, type and ordinal alone.
 */
using UnityEngine;

public struct CharacterCostume
{
    public enum Types
    {
        BODY = 0,
        HEAD,
        SPECIAL
    }
    public enum OutfitType
    {
        Apron = 0,
        Cape,
        ShortTorso,
        SolidLegSkirt,
        Default
    }
    /// <summary>
    /// Ordinal of this costume among list entries that share its character and costume type,
    /// counting from 0. IsBought treats ordinal 0 as owned without any lookup.
    /// </summary>
    private int m_ccIndex;
    /// <summary>
    /// Position in GameDatabase.CostumeMasterList. The range checks in the properties below
    /// classify the costume from this number, and the first constructor sets it to -1 when it is
    /// given an out-of-range position.
    /// </summary>
    private int m_databaseIndex;

    private GameDatabase.CostumeInfo m_costumeData;

	/// <summary>
	/// Builds from a list position. The ordinal is the number of earlier entries with the same
	/// character and type: if entries 3, 7 and 10 are all HEAD entries for character 5, position 10
	/// gives ordinal 2. A null list or a position outside it leaves default entry data, position -1
	/// and ordinal 0.
	/// </summary>
	public CharacterCostume(int databaseIndex)
	{
        m_databaseIndex = databaseIndex;

        if (GameDatabase.CostumeMasterList != null &&
            databaseIndex >= 0 && databaseIndex < GameDatabase.CostumeMasterList.Length)
        {
            m_costumeData = GameDatabase.CostumeMasterList[m_databaseIndex];

            m_ccIndex = 0;
            for (int i = 0; i < GameDatabase.CostumeMasterList.Length; i++)
            {
                GameDatabase.CostumeInfo kSearchInfo = GameDatabase.CostumeMasterList[i];

                // Stops at this entry itself, so only the entries before it are counted.
                if (i == m_databaseIndex)
                    break;

                if (kSearchInfo.CharacterIndex == m_costumeData.CharacterIndex && kSearchInfo.CostumeType == m_costumeData.CostumeType)
                    m_ccIndex++;
            }
        }
        else
        {
            m_databaseIndex = -1;
            m_costumeData = new GameDatabase.CostumeInfo();
            m_ccIndex = 0;
        }
	}

    /// <summary>
    /// Builds from character, type and ordinal, the reverse of the constructor above. For BODY and
    /// HEAD it walks the list and counts matching entries from -1, so the first match is ordinal 0.
    /// It advances the position until the match whose count reaches the ordinal. If there are too
    /// few matches, the walk runs off the end, the position equals the list length and the entry
    /// data stays default.
    /// </summary>
    public CharacterCostume(int charIndex, Types costumeType, int costumeCharacterIndex = 0)
    {
        m_databaseIndex = 0;
        m_ccIndex = costumeCharacterIndex;

        if (GameDatabase.CostumeMasterList != null &&
            costumeType != Types.SPECIAL)
        {
            int count = -1;
            foreach (GameDatabase.CostumeInfo kSearchInfo in GameDatabase.CostumeMasterList)
            {
                if (kSearchInfo.CharacterIndex == charIndex && kSearchInfo.CostumeType == costumeType)
                {
                    count++;
                    // The position is not advanced on the entry that breaks the loop, so
                    // m_databaseIndex ends on that entry.
                    if (count >= m_ccIndex)
                        break;
                }

                m_databaseIndex++;
            }

            // The position reaches the list length only when the loop finishes without a break.
            if (m_databaseIndex < GameDatabase.CostumeMasterList.Length)
            {
                m_costumeData = GameDatabase.CostumeMasterList[m_databaseIndex];
            }
            else
            {
                m_costumeData = new GameDatabase.CostumeInfo();
            }
        }
        else
        {
            // SPECIAL entries are not looked up in the list. The position stays 0, and the data is
            // built here for characters 8, 11 and 15, while any other character keeps default
            // data. A null list with BODY or HEAD also lands in this branch and keeps default
            // data.
            m_costumeData = new GameDatabase.CostumeInfo();

            if (costumeType == Types.SPECIAL)
            {
                switch (charIndex)
                {
                    case 8:
                        if (costumeCharacterIndex == 0)
                        {
                            m_costumeData = new GameDatabase.CostumeInfo(PrefabID.Size,
                                                                        null,
                                                                        0,
                                                                        false,
                                                                        Types.SPECIAL,
                                                                        charIndex,
                                                                        OutfitType.Default);
                        }
                        else
                        {
                            m_costumeData = new GameDatabase.CostumeInfo(PrefabID.Size,
                                                                        null,
                                                                        0,
                                                                        false,
                                                                        Types.SPECIAL,
                                                                        charIndex,
                                                                        OutfitType.Default);
                        }
                        break;
                    case 11:
                        if (costumeCharacterIndex == 0)
                        {
                            m_costumeData = new GameDatabase.CostumeInfo(PrefabID.Size,
                                                                        null,
                                                                        0,
                                                                        false,
                                                                        Types.SPECIAL,
                                                                        charIndex,
                                                                        OutfitType.Default);
                        }
                        else
                        {
                            m_costumeData = new GameDatabase.CostumeInfo(PrefabID.Size,
                                                                        null,
                                                                        0,
                                                                        false,
                                                                        Types.SPECIAL,
                                                                        charIndex,
                                                                        OutfitType.Default);
                        }
                        break;
                    case 15:
                        if (costumeCharacterIndex == 0)
                        {
                            m_costumeData = new GameDatabase.CostumeInfo(PrefabID.Size,
                                                                        null,
                                                                        0,
                                                                        false,
                                                                        Types.SPECIAL,
                                                                        charIndex,
                                                                        OutfitType.Default);
                        }
                        else
                        {
                            m_costumeData = new GameDatabase.CostumeInfo(PrefabID.Size,
                                                                        null,
                                                                        0,
                                                                        false,
                                                                        Types.SPECIAL,
                                                                        charIndex,
                                                                        OutfitType.Default);
                        }
                        break;
                    default:
                        break;
                }
            }
        }
    }

    public int CharacterIndex
    { get { return m_costumeData.CharacterIndex; } }

    /// <summary>
    /// Loads a closet preview sprite into the renderer by starting a coroutine on Main.Instance,
    /// and does nothing for a null renderer. The filename is body, head or special followed by the
    /// ordinal, with the same adjustments as GetPreviewPath. SPECIAL with ordinal 0 falls back to
    /// the plain head image, and HEAD ordinal 0 with specialIndex 1 is redirected to special1.
    /// </summary>
    public static void SetPreview(SpriteRenderer sRend, int charIndex, Types type, int ccIndex, int specialIndex = 0)
    {
        if (sRend == null)
            return;

        if (type == Types.SPECIAL)
        {
            if (ccIndex == 0)
                type = Types.HEAD;
            specialIndex = 0;
        }
        else if (specialIndex == 1 && type == Types.HEAD && ccIndex == 0)
        {
            type = Types.SPECIAL;
            specialIndex = 0;
            ccIndex = 1;
        }

        // BODY ordinals are moved up by one above a cut-off that depends on the character. For
        // characters 26 and 27, ordinal 4 becomes body5; for 28 and 29, ordinal 2 becomes body3.
        // For other characters from 15 to 29, ordinals above 6 move up one.
        if (type == Types.BODY)
        {
            switch (charIndex)
            {
                case 26:
                case 27:
                    if (ccIndex > 3) ccIndex++;
                    break;

                case 28:
                case 29:
                    if (ccIndex > 1) ccIndex++;
                    break;

                default:
                    if (ccIndex > 6 && charIndex > 14 && charIndex < 30) ccIndex++;
                    break;
            }
        }

        string imageResourcePath = "Source/Closet Previews/" + charIndex.ToString() + "/" + (int)type + "/";
        string filename = string.Empty;
        if (type == Types.BODY)
            filename = "body" + ccIndex.ToString();
        else if (type == Types.HEAD)
            filename = "head" + ccIndex.ToString();
        else if (type == Types.SPECIAL)
            filename = "special" + ccIndex.ToString();
        // A positive specialIndex on a head adds a variant suffix, so head2 with specialIndex 3
        // becomes head2-3.
        if (specialIndex > 0 && type == Types.HEAD)
            filename += "-" + specialIndex.ToString();
        imageResourcePath += filename;

        Main.Instance.StartCoroutine(CLAssetBundleCreator.SetSprite(sRend, filename, charIndex));
    }

    /// <summary>
    /// Returns the resource path of a preview image, with the same type and ordinal adjustments as
    /// SetPreview. For example, character 27, BODY, ordinal 5 gives Source/Closet
    /// Previews/27/0/body6; the folder number is the integer value of the type after adjustment.
    /// </summary>
    public static string GetPreviewPath(int charIndex, Types type, int ccIndex, int specialIndex = 0)
    {
        if (type == Types.SPECIAL)
        {
            if (ccIndex == 0)
                type = Types.HEAD;
            specialIndex = 0;
        }
        else if (specialIndex == 1 && type == Types.HEAD && ccIndex == 0)
        {
            type = Types.SPECIAL;
            specialIndex = 0;
            ccIndex = 1;
        }
        if (type == Types.BODY)
        {
            switch (charIndex)
            {
                case 26:
                case 27:
                    if (ccIndex > 3) ccIndex++;
                    break;

                case 28:
                case 29:
                    if (ccIndex > 1) ccIndex++;
                    break;

                default:
                    if (ccIndex > 6 && charIndex > 14 && charIndex < 30) ccIndex++;
                    break;
            }
        }

        string imageResourcePath = "Source/Closet Previews/" + charIndex.ToString() + "/" + (int)type + "/";
        string filename = string.Empty;
        if (type == Types.BODY)
            filename = "body" + ccIndex.ToString();
        else if (type == Types.HEAD)
            filename = "head" + ccIndex.ToString();
        else if (type == Types.SPECIAL)
            filename = "special" + ccIndex.ToString();
        if (specialIndex > 0 && type == Types.HEAD)
            filename += "-" + specialIndex.ToString();
        imageResourcePath += filename;

        return imageResourcePath;
    }

    /// <summary>
    /// Reads the body prefab at list position 273 plus twice the character index, so character 4
    /// reads position 281. It returns PrefabID.Size when the list is null. These are the odd
    /// positions in the 272 to 327 range that Cost can make free.
    /// </summary>
    public static PrefabID GetUnlockableTanabataOutfitPrefabID(int charIndex)
    {
        int index = 273 + (charIndex * 2);
        if (GameDatabase.CostumeMasterList != null)
            return GameDatabase.CostumeMasterList[index].BodyPrefabID;
        return PrefabID.Size;
    }

	public int CostumeCharacterIndex
	{ get { return m_ccIndex; } }
	
	/// <summary>
	/// Ordinal 0 of each character and type counts as owned without a lookup. Any other costume is
	/// owned when the data manager reports a count above zero for its list position, and counts as
	/// not owned when there is no data manager.
	/// </summary>
	public bool IsBought
	{
		get
        {
            if (m_ccIndex == 0)
                return true;

            if (DataManager.Instance != null)
                return DataManager.Instance.GetCostumeCount(m_databaseIndex) > 0;
            
            return false;
        }
	}
	
	public bool IsGemBuyable
	{ get { return m_costumeData.IsCurrencyGem; } }
	
	/// <summary>
	/// SPECIAL costumes are named by character and ordinal, all others by list position. In
	/// Portuguese, the name Cartola for character 9 is replaced with Chapéu Coco.
	/// </summary>
	public string CostumeName
	{ 
		get 
        {
            if (m_costumeData.CostumeType != Types.SPECIAL)
            {
                if (Translator.APP_LANGUAGE == GameParam.Language.PORTUGUESE)
                {
                    string name = Translator.TranslateCostumeName(m_databaseIndex);
                    if (CharacterIndex == 9 && name == "Cartola")
                        return "Chapéu Coco";
                    return name;
                }
                return Translator.TranslateCostumeName(m_databaseIndex);
            }
            return Translator.TranslateSpecialCostumeName(m_costumeData.CharacterIndex, m_ccIndex);
        }
	}

	/// <summary>
	/// Odd positions from 273 to 327 cost nothing once the data manager reports a positive
	/// special-outfit state for this character at slot 0. Positions 393 to 450 get a fixed price of
	/// 80, and 451 to 481 a price of 160. That happens when the mini game is unavailable and the
	/// prize index is below 5 or 6 respectively, or whenever IsTimeNegative is true. Otherwise the
	/// entry's own cost is used.
	/// </summary>
	public int Cost
	{
		get 
		{
            if (m_databaseIndex >= 272 && m_databaseIndex < 328)
            {
                if (m_databaseIndex % 2 == 1)
                {
                    if (DataManager.Instance != null && DataManager.Instance.GetSpecialOutfitState(m_costumeData.CharacterIndex, 0) > 0)
                        return 0;
                }
            }

            // School Idol Mini Game Prize Cost removal
            try
            {
                int prizeUnlockIdx = DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.MINI_PRIZE_INDEX);
                
                if (m_databaseIndex >= 393 && m_databaseIndex < 451)
                {
                    if ((!GameParam.IsMiniGameAvailable && prizeUnlockIdx < 5) || DataManager.Instance.IsTimeNegative())
                        return 80;
                }

                if (m_databaseIndex >= 451 && m_databaseIndex < 482)
                {
                    if ((!GameParam.IsMiniGameAvailable && prizeUnlockIdx < 6) || DataManager.Instance.IsTimeNegative())
                        return 160;
                }
            }
            catch (System.Exception ex)
            {
                // Any exception in the price overrides, such as a null manager instance, is
                // logged, and the entry's own cost is returned.
                Debug.LogError(ex);
            }

            return m_costumeData.Cost; 
		}
	}

	public Types CostumeType
	{ get { return m_costumeData.CostumeType; } }
    public OutfitType GetOutfitType
    { get { return m_costumeData.OutfitType; } }

    #region Custom Methods
    /// <summary>
    /// True for positions 863 to 894 inclusive and for the single positions 960 and 1064.
    /// </summary>
    public bool IsWinterConfessionOutfit
    {
        get
        {
            if (m_databaseIndex >= 863 && m_databaseIndex <= 894)
                return true;
            if (m_databaseIndex == 960)
                return true;
            if (m_databaseIndex == 1064)
                return true;

            return false;
        }
    }

    public bool IsTanabataOutfit
    {
        get
        {
            // Only even positions in 272 to 327 count, so their odd neighbours, which Cost can
            // make free, are left out.
            if (m_databaseIndex >= 272 && m_databaseIndex < 328)
                return m_databaseIndex % 2 == 0;

            return false;
        }
    }

    public bool IsOnsenOutfit
    {
        get
        {
            if (m_databaseIndex >= 765 && m_databaseIndex <= 828)
                return true;

            return false;
        }
    }

    /// <summary>
    /// Covers positions 483 to 497 and 588 to 602. With isSecondHalfOnly set, only the second range
    /// counts.
    /// </summary>
    public bool IsBaristaOutfit(bool isSecondHalfOnly = false)
    {
        if (!isSecondHalfOnly && m_databaseIndex >= 483 && m_databaseIndex < 498)
            return true;

        if (m_databaseIndex >= 588 && m_databaseIndex < 603)
            return true;

        return false;
    }

    public bool IsHalloweenCostume
    {
        get
        {
            if (m_databaseIndex >= 605 && m_databaseIndex < 734)
                return true;

            return false;
        }
    }

    public bool IsNew
    {
        get
        {
            // Any position after 1202 counts, so the -1 given to an invalid position is never new.
            return m_databaseIndex > 1202;
        }
    }
    #endregion

    public int DatabaseIndex
    { get { return m_databaseIndex; } }

    public GameDatabase.CostumeInfo CostumeData
    { get { return m_costumeData; } }

    /// <summary>
    /// Reads every property, so it runs the Cost overrides and can log from them in the same way.
    /// </summary>
    public override string ToString()
    {
        return string.Format("[CharacterCostume: CharacterIndex={0}, CostumeCharacterIndex={1}, IsBought={2}, IsGemBuyable={3}, CostumeName={4}, Cost={5}, CostumeType={6}, DatabaseIndex={7}]", 
                             CharacterIndex, CostumeCharacterIndex, IsBought, IsGemBuyable, CostumeName, Cost, CostumeType, DatabaseIndex);
    }
}
