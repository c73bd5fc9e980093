/*
 * Singleton manager that builds the table of Character objects from the game database's
 * pipe-separated character rows, then attaches names and costume assets and keeps several lists of
 * characters. _Initialize sets the static instance and then runs the build. The build sizes the
 * table, parses each row, adds four translated names per character, and files every BODY and HEAD
 * costume-list entry under its character. It then creates empty shortlists and per-side previous
 * and current cafe lists, turns the effective character indices from the database into Character
 * objects, and finally initialises CharPrefabABC. The static arrays map each character index to
 * idle and special animation names.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class CharacterManager : Manager
{
    private static CharacterManager m_instance = null;
    public static CharacterManager Instance { get { return m_instance; } }

    /// <summary>
    /// Indexed by character index, and several characters share an idle animation name.
    /// </summary>
    public static readonly string[] m_characterIdleAnimation = 
        {               "NerdIdle", "YoungIdle", "LazyIdle", "ArtIdle",
                        "MatsuriIdle", "ScienceIdle", "GamerIdle", "GourmetIdle",
                        "DelinquentIdle", "BballIdle", "DramaIdle", "GoatIdle",
                        "CalligraphyIdle", "ButlerIdle", "CouncilIdle", "CrammerIdle",
                        "IdolIdle" ,"RockerIdle", "CouncilIdle", "ChildhoodIdle",
                        "ChildhoodIdle", "ButlerIdle", "LazyIdle", "CalligraphyIdle", 
                        "CalligraphyIdle", "LazyIdle", "GourmetIdle", "BballIdle", 
                        "GourmetIdle", "BballIdle", "ChildhoodIdle", "LazyIdle",
                        "BreakdanceIdleA", "RobotIdle"
        };

    /// <summary>
    /// Runs parallel to the idle array with the same indexing. Some entries reuse an idle animation
    /// rather than a special one.
    /// </summary>
    public static readonly string[] m_characterSpecialAnimation =
        {               "NerdSpecial", "YoungSpecial", "LazySpecial", "ArtIdle",
                        "MatsuriSpecial", "ScienceSpecial", "GamerSpecial", "GourmetSpecial",
                        "DelinquentSpecial", "BballSpecial", "DramaSpecial", "GoatIdle",
                        "CalligraphySpecial", "ButlerSpecial", "CouncilSpecial", "CrammerSpecial",
                        "IdolSpecial" ,"RockerSpecial", "SenseiSpecial", "ChildhoodSpecial",
                        "InfirmarySpecial", "PlayboySpecial1", "CupidSpecial", "TeaSpecial", 
                        "ArcherySpecial", "NinjaSpecial", "PartTimeSpecial", "SwimmerSpecial", 
                        "VillainSpecial", "DirectorSpecial", "VampireSpecial", "GhostSpecial",
                        "BreakdanceIdle", "RobotSpecial"
        };
    
    private GameDatabase m_database;
    private Character[] m_characterTable;

    private List<Character> m_characterShortListA;
    private List<Character> m_characterShortListB;
    private List<Character> m_characterShortListC;
    private List<Character> m_charactersInCafePrevA;
    private List<Character> m_charactersInCafePrevB;
    private List<Character> m_charactersInCafePrevC;
    private List<Character> m_charactersInCafeCurrSideA;
    private List<Character> m_charactersInCafeCurrSideB;
    private List<Character> m_charactersInCafeCurrSideC;
    private List<int> m_effectiveCharacterList;
    private List<Character> m_effectiveCharacterClassList;

    /// <summary>
    /// Copies the array into a new list on each call, so adding or removing on the result leaves
    /// the table unchanged, and calls inside a loop allocate every time.
    /// </summary>
    public List<Character> CharacterList  { get { return m_characterTable.ToList(); } }
    public List<Character> CharacterShortListA  { get { return m_characterShortListA; } }
    public List<Character> CharacterShortListB  { get { return m_characterShortListB; } }
    public List<Character> CharacterShortListC  { get { return m_characterShortListC; } }
    public List<Character> PreviousCharacterListSideA { get { return m_charactersInCafePrevA; } }
    public List<Character> PreviousCharacterListSideB { get { return m_charactersInCafePrevB; } }
    public List<Character> PreviousCharacterListSideC { get { return m_charactersInCafePrevC; } }
    public List<Character> CurrentCharacterListSideA { get { return m_charactersInCafeCurrSideA; } }
    public List<Character> CurrentCharacterListSideB { get { return m_charactersInCafeCurrSideB; } }
    public List<Character> CurrentCharacterListSideC { get { return m_charactersInCafeCurrSideC; } }
    public List<int> EffectiveCharacterList { get { return m_effectiveCharacterList; } }
    public List<Character> EffectiveCharacterClassList { get { return m_effectiveCharacterClassList; } }
    
    protected override bool _HasInitialized()
    {
        return true;
    }

    protected override void _Initialize(params object[] param)
    {
        // Instance is assigned before the build runs, so it is non-null from this point even if
        // the build throws.
        m_instance = this;
        _InitializeCharacterManager();
    }

    private void _InitializeCharacterManager()
    {
        m_characterTable = new Character[GameManager.Instance.GetDatabase.CharacterData.Length];

        _LoadCharactersFromDB();

        m_charactersInCafeCurrSideA = new List<Character>();
        m_charactersInCafeCurrSideB = new List<Character>();
        m_charactersInCafeCurrSideC = new List<Character>();

        m_charactersInCafePrevA = new List<Character>();
        m_charactersInCafePrevB = new List<Character>();
        m_charactersInCafePrevC = new List<Character>();

        m_characterShortListA = new List<Character>();
        m_characterShortListB = new List<Character>();
        m_characterShortListC = new List<Character>();

        m_effectiveCharacterList = GameDatabase.EffectiveCharacterList();
        m_effectiveCharacterClassList = new List<Character>();

        // Each effective index is turned into its Character through CharacterList, and an index
        // outside the table throws here.
        foreach (int index in m_effectiveCharacterList)
        {
            m_effectiveCharacterClassList.Add(CharacterList[index]);
        }

        CharPrefabABC.Initialize();
    }

    /// <summary>
    /// Returns null instead of throwing for an index outside the table or before the table exists.
    /// </summary>
    public Character GetCharacterFromIndex(int i)
    {
        if (m_characterTable == null || i < 0 || i >= m_characterTable.Length)
            return null;
        
        return CharacterList[i];
    }

    /// <summary>
    /// Reads each row by column number with '|' as the separator. Column 2 is the romanized title
    /// and column 4 the model prefab. Column 5 is a digit string: its first digit is the detail
    /// size and the remaining digits form the detail list. Columns 6 to 12 hold numbers and the
    /// cost group. Title and description come from the translator by row index, not from the row.
    /// </summary>
    private void _LoadCharactersFromDB()
    {
        string[] data = null;

        m_database = GameManager.Instance.GetDatabase;
        if (m_database != null)
            data = m_database.CharacterData;

        if (data != null)
        {
            m_characterTable = new Character[GameManager.Instance.GetDatabase.CharacterData.Length];
            if (m_characterTable != null)
            {
                for (int i = 0; i < data.Length; i++)
                {
                    string titleRomanji = _GetStringInRow(2, data[i]);
                    string title = Translator.TranslateCharacterInfo(Translator.CharInfoType.TITLE, i);
                    string description = Translator.TranslateCharacterInfo(Translator.CharInfoType.DESCRIPTION, i);
                    string modelPrefab = _GetStringInRow(4, data[i]);
                    string birthday = _GetStringInRow(5, data[i]);
                    // Each character after the first is parsed on its own as a single digit, so
                    // 3120 gives size 3 and details 1, 2, 0, and non-digit characters are skipped.
                    int detailDataSize = int.Parse(birthday[0].ToString());

                    List<int> charDetails = new List<int>();
                    for (int d = 1; d < birthday.Length; d++)
                    {
                        int details = -1;
                        if (int.TryParse(birthday[d].ToString(), out details) && details != -1)
                        {
                            charDetails.Add(details);
                        }
                    }

                    // int.Parse throws on a non-numeric cell, which stops the loading of the
                    // remaining rows.
                    int topCAS = int.Parse(_GetStringInRow(6, data[i]));
                    int bottomCAS = int.Parse(_GetStringInRow(7, data[i]));
                    int level = int.Parse(_GetStringInRow(8, data[i]));
                    int bpm = int.Parse(_GetStringInRow(9, data[i]));
                    int spawnDelay = int.Parse(_GetStringInRow(10, data[i]));
                    Character.Rarity rarity = (Character.Rarity)(int.Parse(_GetStringInRow(11, data[i])));
                    string costGroup = _GetStringInRow(12, data[i]);

                    m_characterTable[i] = new Character(i, title, titleRomanji, description, modelPrefab, detailDataSize, charDetails, topCAS, bottomCAS, level, bpm,
                                                        spawnDelay, rarity, costGroup);
                }
            }
        }

        for (int i = 0; i < m_characterTable.Length; i++)
        {
            // Four translated names are stored per character, with name indices 0 to 3.
            string nick0 = Translator.TranslateCharacterName(i, 0);
            string nick1 = Translator.TranslateCharacterName(i, 1);
            string nick2 = Translator.TranslateCharacterName(i, 2);
            string nick3 = Translator.TranslateCharacterName(i, 3);
            m_characterTable[i].CharacterNames = new string[] { nick0, nick1, nick2, nick3 };	
        }

        // Entries whose character index is past the table are skipped, and SPECIAL entries add
        // nothing. Entries are appended in list order, so each character's head gear and outfit
        // lists follow the same order as the ordinals that CharacterCostume counts.
        for (int i = 0; i < GameDatabase.CostumeMasterList.Length; i++)
        {
            int masterListIdx = GameDatabase.CostumeMasterList[i].CharacterIndex;
            if (masterListIdx >= m_characterTable.Length)
                continue;

            Character ch = m_characterTable[GameDatabase.CostumeMasterList[i].CharacterIndex];
            if (GameDatabase.CostumeMasterList[i].CostumeType == CharacterCostume.Types.HEAD)
            {
                ch.CharacterHeadGearList.Add(GameDatabase.CostumeMasterList[i].HeadGearAssetIDArray);
            }
            else if (GameDatabase.CostumeMasterList[i].CostumeType == CharacterCostume.Types.BODY)
            {
                ch.CharacterOutfitList.Add(GameDatabase.CostumeMasterList[i].BodyPrefabID);
            }
        }
    }
    
    /// <summary>
    /// Returns the colNum-th '|'-separated field, counting from 1, by dropping everything up to
    /// each earlier separator, so column 2 of a|b|c gives b. A field that opens with a quote
    /// returns the text between that quote and the last quote in the rest of the row, which can run
    /// over later fields. A row with too few separators keeps returning its last field.
    /// </summary>
    private string _GetStringInRow(int colNum, string row)
    {
        for (int i = 1; i < colNum; i++)
        {
            row = row.Substring(row.IndexOf('|') + 1);
        }

        if (row.Length > 0 && row[0] == '"')
        {
            row = row.Substring(1, row.LastIndexOf('"') - 1);
            return row;
        }

        if (row.IndexOf('|') >= 0)
        {
            row = row.Substring(0, row.IndexOf('|'));
        }
        return row;
    }

    /// <summary>
    /// Same field extraction as _GetStringInRow, with ',' as the separator.
    /// </summary>
    private string _GetStringInRowOTHER(int colNum, string row)
    {
        for (int i = 1; i < colNum; i++)
        {
            row = row.Substring(row.IndexOf(',') + 1);
        }

        if (row.Length > 0 && row[0] == '"')
        {
            row = row.Substring(1, row.LastIndexOf('"') - 1);
            return row;
        }

        if (row.IndexOf(',') >= 0)
        {
            row = row.Substring(0, row.IndexOf(','));
        }
        return row;
    }
}
