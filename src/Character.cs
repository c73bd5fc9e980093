/*
 * Models one character. The fixed profile data comes from the constructor. The visit count, state,
 * costume choices and special index are loaded from DataManager.Instance when it exists, and the
 * costume and special setters write their changes back. InterestLevel is derived from visits over
 * the max visit count, and it decides which notes and CG images unlock. VisitedCafe is where the
 * count advances and the "new" flags are raised. The costume setters reset the other costume part
 * for some character and costume combinations before saving, and the birthday properties turn the
 * stored date string into day counts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Contains Character Stats
/// </summary>
[Serializable]
public class Character {
    /// <summary>
    /// CurrentState is cast from an int that DataManager stores, so the order of these members
    /// decides how saved values map back to states.
    /// </summary>
    public enum State
    {
        ToVisit,
        Inside,
        Left
    }

    /// <summary>
    /// The explicit values 1 to 3 mean a cast from these numbers gives the matching rarity.
    /// </summary>
    public enum Rarity
    {
        Common      = 1,
        Uncommon    = 2,
        Rare        = 3
    }

    /*************************************************************
        Properties
    /************************************************************/
    #region Properties
    
    //-------------------------------------------------------------------------------------
    // Character specific static data
    //-------------------------------------------------------------------------------------

    private int m_charIndex = -1;
    private string m_type = "Nerd";
    private string m_bday = "September 30";
    private int m_bdayMonthIndex = -1;
    private int m_bdayDayIndex = -1;
    private string m_name = "John Doe";
    private string m_desc = "Boring";
    private string m_height = "Boring";
    /// <summary>
    /// CharacterName indexes this array with the saved name index, so that index must stay within
    /// the array's length.
    /// </summary>
    private string[] m_names = new string[] { "-senpai", "-pyon", "-poo", string.Empty };

	private int m_coffeePreference = -1;
    private List<int>      m_otherCoffee;
    private int m_itemPreferencesIndex = -1;
    private List<Item>     m_itemPreferences;
    private int[] m_itemUseCount;

    /// <summary>
    /// InterestLevel divides the visit count by this value.
    /// </summary>
    private int m_maxVisitCount = 1000;
    private int m_stayDurationMinutes = 500;
    private int m_collectibleCount;
    private int m_powerLevel;
    private int m_coffeeConsumption;
    private Rarity m_rarityIndex = Rarity.Common;

    /// <summary>
    /// Each entry is an array of SVG ids. GetCharacterFaceSVG picks the entry by the headgear
    /// costume index and then the element by the current special index.
    /// </summary>
    private List<SVGAssetID[]> m_characterHeadGear;
    /// <summary>
    /// GetCharacterPrefabID picks an entry by the body costume index, and
    /// GetDefaultCharacterPrefabID uses entry 0.
    /// </summary>
    private List<PrefabID> m_characterOutfits;
    
    public int AreaIndex = -1;
    private CharacterCostume m_currentBody = new CharacterCostume(0);
    private CharacterCostume m_currentHeadgear = new CharacterCostume(0);


    //-------------------------------------------------------------------------------------
    // State
    //-------------------------------------------------------------------------------------

    public State CurrentState;

    /// <summary>
    /// Filled from DataManager.GetCharacterIntervals in the constructor.
    /// </summary>
    public int TimeFramesElapsed;

    //-------------------------------------------------------------------------------------
    // Counters
    //-------------------------------------------------------------------------------------

    private int m_visitCount;

    /// <summary>
    /// These flags are set only by VisitedCafe and are read through IsNoteNew and IsCGNewByIndex.
    /// None of them is saved through DataManager.
    /// </summary>
    private bool m_isNoteNew;
    private bool m_isCGNew;
    private bool m_isCGNew2;
    private bool m_isCGNew3;
    private int m_currentSpecial;

    #endregion

    //-------------------------------------------------------------------------------------
    // Constructor 
    //-------------------------------------------------------------------------------------

    /// <summary>
    /// Create new character
    /// </summary>
    public Character(int charIndex, 
                     string type, 
                     string name, 
                     string desc, 
                     string height, 
                     int coffeeP, 
                     List<int> otherCoffeeP, 
                     int itemP,
                     int maxCount,
                     int duration, 
                     int collectibleCount,
                     int powerLevel, 
                     Rarity rarityIndex, 
                     string bday)
    {
        m_charIndex = charIndex;
        m_type = type;
        m_name = name;
        m_desc = desc;
        m_height = height;
        m_coffeePreference = coffeeP;
        m_otherCoffee = otherCoffeeP;
        m_itemPreferencesIndex = itemP;
        m_maxVisitCount = maxCount;
        m_stayDurationMinutes = duration;
        m_collectibleCount = collectibleCount;
        m_powerLevel = powerLevel;
        m_rarityIndex = rarityIndex;
        m_bday = bday;
        // The month comes from UtilityLib, and the day comes from the last two characters of the
        // string, so "September 30" gives day 30.
        m_bdayMonthIndex = UtilityLib.GetMonthIndex(m_bday);
        m_bdayDayIndex = _GetDayFromDateString(m_bday);
        
        // Without a DataManager the visit count stays 0, the state stays the first enum member,
        // and both costumes keep index 0.
        if (DataManager.Instance != null) 
        {
            m_visitCount = DataManager.Instance.GetVisitCount(m_charIndex);

            CurrentState = (State)DataManager.Instance.GetCharacterState(m_charIndex);

            TimeFramesElapsed = DataManager.Instance.GetCharacterIntervals(m_charIndex);
            
            m_currentBody = new CharacterCostume(DataManager.Instance.GetSenpaiCostumeBodyIndex(m_charIndex));
            // A negative saved index means no costume was chosen, so the character's own default
            // body is used instead.
            if (m_currentBody.DatabaseIndex < 0) m_currentBody = new CharacterCostume(charIndex, CharacterCostume.Types.BODY);

            m_currentHeadgear = new CharacterCostume(DataManager.Instance.GetSenpaiCostumeHeadIndex(m_charIndex));
            if (m_currentHeadgear.DatabaseIndex < 0) m_currentHeadgear = new CharacterCostume(charIndex, CharacterCostume.Types.HEAD);

            m_currentSpecial = DataManager.Instance.GetSenpaiCostumeSpecialIndex(m_charIndex);
            // A negative saved special index is stored as 0 so it can index the headgear arrays.
            if (m_currentSpecial < 0) m_currentSpecial = 0;
        }

        // Both costume lists start empty here. The face and prefab getters throw on an empty list
        // until entries are added through CharacterHeadGearList and CharacterOutfitList.
        m_characterHeadGear = new List<SVGAssetID[]>();

        m_characterOutfits = new List<PrefabID>();
    }

    #region Day/Month/Calendar
    public int CharacterIndex 
    {
        get { return m_charIndex; }
    }

    public string CharacterType
    {
        get { return m_type; }
    }

    public string CharacterBday
    {
        get
        {
            // For Portuguese the translated date is split on spaces and its first two parts are
            // swapped around a slash, so "A B" becomes "B/A". Fewer than two parts makes the index
            // throw. English returns the raw string, and other languages return the translation.
            switch (Translator.APP_LANGUAGE)
            {
                case GameParam.Language.PORTUGUESE:
                    {
                        string[] newString = Translator.TranslateBday(m_bday).Split(' ');
                        return newString[1] + "/" + newString[0];
                    }
                case GameParam.Language.ENGLISH:
                    return m_bday;
                default:
                    return Translator.TranslateBday(m_bday);
            }
        }
    }

    public int CharacterMonthIndex
    {
        get { return m_bdayMonthIndex; }
    }

    public int CharacterDayIndex
    {
        get { return m_bdayDayIndex; }
    }

    public int DaysBeforeBday
    {
        get
        {
            System.DateTime currentDate = DateTime.Now;
            System.DateTime currentDateZeroTime = new DateTime(currentDate.Year, currentDate.Month, currentDate.Day);
            // The year 2016 is a leap year, so a February 29 birthday can be built. The month
            // index is shifted by one and clamped to 1..12, and the day is clamped to 1..31.
            System.DateTime birthdate = new DateTime(2016, Mathf.Clamp(CharacterMonthIndex + 1, 1, 12), Mathf.Clamp(CharacterDayIndex, 1, 31));

            if(CharacterIndex == 25)
            {
                birthdate = birthdate.AddDays(-1);
            }

            // Because 2016 is in the past, this is usually negative and is moved forward below. A
            // birthday of today gives 0.
            int dayCount = birthdate.Subtract(currentDateZeroTime).Days;

            // Example, today March 10 2025 and birthday April 5: the year moves to 2025 and gives
            // 26 days. For January 5 the 2025 date has passed, so it moves to 2026.
            if (dayCount < 0)
            {
                // The birthday moves to this year, or to the next once this year's has passed.
                birthdate = birthdate.AddYears(currentDateZeroTime.Year - birthdate.Year);
                if (birthdate < currentDateZeroTime) birthdate = birthdate.AddYears(1);
                dayCount = birthdate.Subtract(currentDateZeroTime).Days;
            }

            return dayCount;
        }
    }

    /// <summary>
    /// Uses the same base date and the same one-day shift for index 25, but it never moves the date
    /// to the current year. Listed indexes only gain one year, so the result becomes more negative
    /// as time passes.
    /// </summary>
    public int OldDaysBeforeBday
    {
        get
        {
            System.DateTime currentDate = DateTime.Now;
            System.DateTime currentDateZeroTime = new System.DateTime(currentDate.Year, currentDate.Month, currentDate.Day);
            System.DateTime birthdate = new System.DateTime(2016, Mathf.Clamp(CharacterMonthIndex + 1, 1, 12), Mathf.Clamp(CharacterDayIndex, 1, 31));

            switch (CharacterIndex)
            {
                // Integer literals with leading zeros are still decimal in C#, so 025 is 25.
                case 025:
                    birthdate = birthdate.AddDays(-1);
                    break;
                case 027:
                case 028:
                case 030:
                case 031:
                case 032:
                case 033:
                case 001:
                case 013:
                    birthdate = birthdate.AddYears(1);
                    break;
                default:
                    break;
            }

            return birthdate.Subtract(currentDateZeroTime).Days;
        }
    }
    #endregion

    public string CharacterName
    {
        get
        {
            // Index 31 shows a translated placeholder name until interest level 3.
            if (m_charIndex == 31 && InterestLevel < 3)
            {
                return Translator.Translate(Translator.WordType.EXTRA221);
            }
            // With a DataManager the saved name index picks from m_names. m_name is returned only
            // when there is no DataManager or the array is null.
            if (m_names != null && DataManager.Instance != null)
            {
                return m_names[DataManager.Instance.GetNameIndex(m_charIndex)];
            }
            return m_name;
        }
    }

    public string CharacterDescription
    {
        get
        {
            // Under the same condition as CharacterName, the translated name inside the
            // description is replaced with the placeholder.
            if (m_charIndex == 31 && InterestLevel < 3)
                return m_desc.Replace(Translator.TranslateCharacterName(31, 0), Translator.Translate(Translator.WordType.EXTRA221));
            return m_desc;
        }
    }

    public string CharacterHeight
    {
        get { return m_height; }
    }

    public string[] CharacterNames {
        get { return m_names; }
        set { m_names = value; }
    }

    public int CoffeePreference {
        get { return m_coffeePreference; }
    }

    public List<int> OtherCoffeePreference
    {
        get { return m_otherCoffee; }
    }

    public int FavoriteItemIndex {
        get { return m_itemPreferencesIndex; }
    }

    /// <summary>
    /// The item the Senpai wants the Most
    /// </summary>
    public List<Item> ItemPreferences {
        get { return m_itemPreferences; }
        set { m_itemPreferences = value; }
    }

    public int[] ItemsMostUsed {
        get { return m_itemUseCount; }
    }

    public int MaxVisitCount {
        get { return m_maxVisitCount; }
    }

    public int StayDurationMinutes {
        get { return m_stayDurationMinutes; }
    }

    public int CollectibleCount {
        get { return m_collectibleCount; }
    }

    public int PowerLevel {
        get { return m_powerLevel; }
        set { m_powerLevel = value; }
    }

    public int CoffeeConsumption {
        get { return m_coffeeConsumption; }
    }

    public Rarity RarityIndex {
        get { return m_rarityIndex; }
    }

    public List<SVGAssetID[]> CharacterHeadGearList {
        get { return m_characterHeadGear; }
    }

    public List<PrefabID> CharacterOutfitList {
        get { return m_characterOutfits; }
    }

    public int VisitCount {
        get 
        {
            // While the cafe reports the character as present, the result is one more than the
            // stored count. InterestLevel and VisitedCafe use the stored count without that extra
            // visit.
            int tempVisitCount = m_visitCount;
            if (GameManager.Instance.GetCafe.IsCharacterInCafe(m_charIndex))
            {
                tempVisitCount++;
            }
            return tempVisitCount;
        }
    }

    public bool IsNoteNew
    {
        get { return m_isNoteNew; }
        set { m_isNoteNew = value; }
    }

    /// <summary>
    /// Index 0 is the first CG flag. Indexes 1 and 2 always return false in cheat builds, and any
    /// other index returns false.
    /// </summary>
    public bool IsCGNewByIndex(int index)
    {
        switch (index)
        {
            case 0:
                return m_isCGNew;
            case 1:
                if (GameParam.IsCheatBuild)
                {
                    return false;
                }
                return m_isCGNew2;
            case 2:
                if (GameParam.IsCheatBuild)
                {
                    return false;
                }
                return m_isCGNew3;
            default:
                break;
        }
        return false;
    }

    public int InterestLevel
    {
        get
        {
            // Example with a max of 1000: 200 visits give 1, 400 give 2, 650 give 3 and 1000 give
            // 4. With a max of 0, float division gives infinity, so any visit gives 4, and 0
            // visits give NaN, where every comparison fails and the result is 0.
            float visitToMax = (float)m_visitCount / (float)m_maxVisitCount;

            if (visitToMax >= 1.0f)
                return 4;
            if (visitToMax >= 0.65f)
                return 3;
            if (visitToMax >= 0.4f)
                return 2;
            if (visitToMax >= 0.2f)
                return 1;
            return 0;
        }
    }

    public bool IsCGUnlocked(int index)
    {
        // Characters with one CG unlock CG 0 only at level 4. Characters with two unlock CG 0 at
        // level 3 and CG 1 at level 4.
        if (CGNum == 1)
        {
            if (index == 0 && InterestLevel == 4 )
            {
                return true;
            }
        }
        else
        {
            if (index == 1 && InterestLevel == 4)
            {
                return true;
            }
            if (index == 0 && InterestLevel >= 3)
            {
                return true;
            }
        }
        return false;
    }

    public bool HasSecondCG(int index)
    {
        // Checks that the lookup table exists and that the index is in range, then reports whether
        // this character's collection has at least index+1 entries.
        if (GameDatabase.CHAR_NEW_VISIT_CG != null && m_charIndex >= 0 && m_charIndex < GameDatabase.CHAR_NEW_VISIT_CG.Length)
        {
            return GameDatabase.CHAR_NEW_VISIT_CG[m_charIndex].Count >= index + 1;
        }
        return false;
    }

    /// <summary>
    /// Each entry's key is the required second-visit count. This returns whether the saved count
    /// has reached the key of the entry at position index in enumeration order. It has no bounds
    /// check, so it needs DataManager.Instance and a valid character index.
    /// </summary>
    public bool IsSecondCGUnlocked(int index)
    {
        int currentVisit = DataManager.Instance.GetSenpaiSecondVisitCount(m_charIndex);
        int i = 0;
        for (int pass = 0; pass < GameDatabase.CHAR_NEW_VISIT_CG[m_charIndex].Count; pass++)
        {
            foreach (var kVp in GameDatabase.CHAR_NEW_VISIT_CG[m_charIndex])
            {
                i++;
                int req = kVp.Key;
                // i keeps growing across passes, so a matching position can only be found during
                // the first pass.
                if (i - 1 == index)
                {
                    return currentVisit >= req;
                }
            }
        }
        return false;
    }

    public int CGNum
    {
        get
        {
            // Indexes 26 to 33 and 15 to 21 have two CGs, and every other character has one.
            if (m_charIndex >= 26 && m_charIndex <= 33)
                return 2;

            if (m_charIndex >= 15 && m_charIndex <= 21)
                return 2;

            return 1;
        }
    }


    /*************************************************************
        Public Method
    /************************************************************/

    /// <summary>
    /// When u visit my cafe , the visit count is updated
    /// </summary>
    public void VisitedCafe()
    {
        // Visits stop counting at 9999. The code after this block still runs at the cap.
        if (m_visitCount < 9999)
        {
            // The level is taken before the increment so that each threshold is detected only on
            // the visit that crosses it. For example, with a max of 1000, visit 399 becoming 400
            // raises the note flag.
            int oldInterest = InterestLevel;
            m_visitCount += 1;
            if (DataManager.Instance != null)
            {
                DataManager.Instance.SetVisitCount(m_charIndex, m_visitCount);
            }

            if (oldInterest < 2 && InterestLevel == 2)
            {
                m_isNoteNew = true;
            }
            
            // The first CG flag is raised when a two-CG character first reaches level 3, or when
            // any character first reaches level 4.
            if (oldInterest < 3 && InterestLevel == 3 && CGNum == 2)
            {
                m_isCGNew = true;
            }
            else if (oldInterest < 4 && InterestLevel == 4)
            {
                m_isCGNew = true;
            }
        }

        // Indexes the table without a bounds check. This block runs on every visit once interest
        // is at level 4.
        if (GameDatabase.CHAR_NEW_VISIT_CG[m_charIndex].Count > 0)
        {
            if (InterestLevel == 4)
            {
                int currentVisit = DataManager.Instance.GetSenpaiSecondVisitCount(m_charIndex);
                int i = 0;
                int maxReq = 0;
                // Position i is tested against DataManager._GetNthPrime(i-1). The flag for that
                // position is raised only when this count is not a multiple of the returned value.
                int count = DataManager.Instance.GetAutoPlayStateTwo(m_charIndex);

                for (int pass = 0; pass < GameDatabase.CHAR_NEW_VISIT_CG[m_charIndex].Count; pass++)
                {
                    foreach (var kVp in GameDatabase.CHAR_NEW_VISIT_CG[m_charIndex])
                    {
                        i++;
                        if(kVp.Key > maxReq)
                            maxReq = kVp.Key;
                        int req = kVp.Key;
                        // currentVisit + 1 is compared because the saved counter is only
                        // incremented after this loop. Only positions 1 and 2 map to flags, so
                        // later positions and later passes can raise nothing.
                        if (currentVisit + 1 >= req && count % DataManager.Instance._GetNthPrime(i-1) != 0)
                        {
                            if (i == 1)
                                m_isCGNew2 = true;
                            else if (i == 2)
                                m_isCGNew3 = true;

                        }
                    }
                }

                // The second-visit counter stops growing once it reaches the largest key in the
                // table.
                if (DataManager.Instance != null && currentVisit < maxReq)
                {
                    DataManager.Instance.SetSenpaiSecondVisitCount(m_charIndex, currentVisit + 1);
                }
            }
        }
    }

    /// <summary>
    /// Helper function that returns the date
    /// </summary>
    private int _GetDayFromDateString(string dString)
    {
        // Format must be "MM DD" e.g. June 01
        int dayNumber = -1;

        // Strings shorter than two characters give -1, and a null string throws.
        if (dString.Length < 2)
        {
            return dayNumber;
        }

        // "June 5" ends in " 5", which Int32.TryParse accepts because leading whitespace is
        // allowed. A failed parse sets dayNumber to 0, so non-numeric endings give 0, not -1.
        Int32.TryParse(dString.Substring(dString.Length - 2), out dayNumber);

        return dayNumber;
    }


    /*************************************************************
        Costume
    /************************************************************/

    public SVGImporter.SVGAsset GetCharacterFaceSVG()
    {
        // Throws if either index is outside the lists filled after construction.
        return ResourceLoader.GetResource(m_characterHeadGear[m_currentHeadgear.CostumeCharacterIndex][m_currentSpecial]);
    }

    public PrefabID GetCharacterPrefabID()
    {
        return m_characterOutfits[m_currentBody.CostumeCharacterIndex];
    }

    /// <summary>
    /// Get the default (0th outfit) prefab ID.
    /// </summary>
    /// <returns></returns>
    public PrefabID GetDefaultCharacterPrefabID()
    {
        return m_characterOutfits[0];
    }

    public CharacterCostume CurrentBody
    {
        get { return m_currentBody; }
        set
        {
            m_currentBody = value;

            // When the new body has costume index 1 for these characters, the headgear is reset to
            // the character's default and saved.
            if (m_charIndex == 1 || m_charIndex == 8) // Toro and Tama must always be rice ball when wearing the Rice Ball outfit
            {
                if (m_currentBody.CostumeCharacterIndex == 01) // Anyone that uses this ID is a Rice Ball outfit
                {
                    m_currentHeadgear = new CharacterCostume(m_charIndex, CharacterCostume.Types.HEAD); // Default headgear
                    if (DataManager.Instance != null) DataManager.Instance.SetSenpaiCostumeHeadIndex(m_charIndex, m_currentHeadgear.DatabaseIndex);
                }      
            }

            // Costume index 11 on character 18 also resets and saves the headgear.
            if (m_charIndex == 18 && m_currentBody.CostumeCharacterIndex == 11) // Maya must always be RMBC with Samurai Outfit
            {
                m_currentHeadgear = new CharacterCostume(m_charIndex, CharacterCostume.Types.HEAD);
                if (DataManager.Instance != null) DataManager.Instance.SetSenpaiCostumeHeadIndex(m_charIndex, m_currentHeadgear.DatabaseIndex);
            }
            
            // The body is saved last, after any headgear reset.
            if (DataManager.Instance != null)
                DataManager.Instance.SetSenpaiCostumeBodyIndex(m_charIndex, m_currentBody.DatabaseIndex);
        }
    }

    public CharacterCostume CurrentHeadgear
    {
        get { return m_currentHeadgear; }
        set
        {
            m_currentHeadgear = value;

            // These checks look at the current body, not the new headgear. If the body matches, it
            // is replaced by the default body and saved before the new headgear is saved.
            if (m_charIndex == 1 || m_charIndex == 8) // Toro and Tama must always be rice ball when wearing the Rice Ball outfit
            {
                if (m_currentBody.CostumeCharacterIndex == 01) // Anyone that uses this ID is a Rice Ball outfit
                {
                    m_currentBody = new CharacterCostume(m_charIndex, CharacterCostume.Types.BODY); // Default Body
                    if (DataManager.Instance != null) DataManager.Instance.SetSenpaiCostumeBodyIndex(m_charIndex, m_currentBody.DatabaseIndex);
                }
            }

            if (m_charIndex == 18 && m_currentBody.CostumeCharacterIndex == 11) // Maya must always be RMBC with Samurai Outfit
            {
                m_currentBody = new CharacterCostume(m_charIndex, CharacterCostume.Types.BODY);
                if (DataManager.Instance != null) DataManager.Instance.SetSenpaiCostumeBodyIndex(m_charIndex, m_currentBody.DatabaseIndex);
            }
            
            if (DataManager.Instance != null)
                DataManager.Instance.SetSenpaiCostumeHeadIndex(m_charIndex, m_currentHeadgear.DatabaseIndex);
        }
    }

    public int CurrentSpecial
    {
        get { return m_currentSpecial; }
        set
        {
            // The value is stored and saved as given. GetCharacterFaceSVG later uses it as an
            // index into the chosen headgear array.
            m_currentSpecial = value;
            if (DataManager.Instance != null) DataManager.Instance.SetSenpaiCostumeSpecialIndex(m_charIndex, m_currentSpecial);
        }
    }

    public int GetAvailableCostumes
    {
        // Returns 0 when the list is null.
        get { return m_characterOutfits == null ? 0 : m_characterOutfits.Count; }
    }

    public int GetAvailableHeadgear
    {
        get { return m_characterHeadGear == null ? 0 : m_characterHeadGear.Count; }
    }

    public int GetAvailableSpecial
    {
        get
        {
            // Three character indexes report two specials, and all others report 0.
            switch (m_charIndex)
            {
                case 8: {return 2;} // Tama
                case 11: {return 2;} // Koharu
                case 15: {return 2;} // Kimi
                default:
                break;
            }
            return 0;
        }
    }
}
