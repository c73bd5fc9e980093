/*
 * Replays the time since the saved timestamp as a simulation of a three-room cafe, then lets the
 * player change the cafe. Initialize loads the coffee, item and preference tables from the game
 * database and restores the saved areas and equipped coffees. It then runs up to 100 five-minute
 * loops in which characters come in, sit at items, leave and pay coins or gems into the sales
 * list. The shared state is the 21-entry area array, the three coffee slots and the sales list,
 * and it is saved through DataManager. Initialize must run first; CollectSales, SetCoffee,
 * SetItemInArea and RemoveItemInArea all work on the arrays it builds.
 */
using PRIRORA.Security;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Areas map to rooms by index: room A is areas 0-4, 10 and 12, room B is 5-9, 11 and 13, and room
/// C is 14-20. Coffee slot 0, 1 or 2 serves room A, B or C. Pairs such as 10 and 12 are the same
/// large item spread over two areas, and SetItemInArea keeps both filled together.
/// </summary>
public class Cafe
{
    /// <summary>
    /// This class uses the value only as a heart-segment count.
    /// _CheckInteractionConsecutivePerCharacter checks for 18 + 3 = 21 stored segments and resets
    /// the count to 18.
    /// </summary>
    public const Int32 AREA_OBJECT_COUNT = 18;

    #region Fields

    /// <summary>
    /// This sets the length of m_areaArray and bounds the free-item scan in
    /// _ProcessCharacterChance. The room switches name indices up to 20 directly, so any other
    /// value must agree with them.
    /// </summary>
    public static Int32 AREA_DATA_COUNT = 21;

    /// <summary>
    /// Elapsed minutes are divided by this value to get the loop count. For example, 37 minutes
    /// gives floor(7.4) = 7 loops, and 600 minutes gives 120, which is clamped to 100.
    /// </summary>
    private const float MINUTES_PER_LOOP = 5.0f;

    /// <summary>
    /// Only RenameCafe changes this name, and nothing in this class saves it.
    /// </summary>
    private String m_cafeName = "Cafe Ikemen";


    /// <summary>
    /// Holds one coffee per room slot. Volume is read and written with the slot index
    /// (GetVolume(i), SetVolume(i, v)), so the same Coffee object in two slots keeps a separate
    /// volume for each slot.
    /// </summary>
    private Coffee[] m_coffeeSet;
    /// <summary>
    /// Holds one Area per index, built by _LoadAreaComponents. CharacterIndexInArea is -1 when the
    /// area is free. ItemInArea is null when the area is empty.
    /// </summary>
    private Area[] m_areaArray;
    /// <summary>
    /// Holds one entry per paid visit. Entries come from the saved log at start-up, from characters
    /// leaving during the loops, and from RemoveItemInArea evicting a character. CollectSales pays
    /// them out and empties the list.
    /// </summary>
    private List<Area> m_salesList = new List<Area>();
    /// <summary>
    /// Built from the coffee table, so a coffee's position in the list equals the CoffeeIndex
    /// passed to its constructor.
    /// </summary>
    private List<Coffee> m_coffeeList;
    /// <summary>
    /// Built from the item table, so a position equals the ItemIndex. _LoadAreaComponents relies on
    /// this to turn saved item indices back into objects.
    /// </summary>
    private List<Item> m_itemList;
    /// <summary>
    /// Items currently placed in any area. SetItemInArea and RemoveItemInArea rebuild it from
    /// m_areaArray after every change.
    /// </summary>
    private List<Item> m_itemsInCafe;

    /// <summary>
    /// Filled by _ProcessItemComparison with the item of every area in each room, including nulls
    /// for empty areas. _CalculateChanceToChange reads them for the favourite-item check.
    /// </summary>
    private List<Item> m_itemsInA = new List<Item>();
    private List<Item> m_itemsInB = new List<Item>();
    private List<Item> m_itemsInC = new List<Item>();

    /// <summary>
    /// Only stored and returned through CafeTheme; no logic in this class reads it.
    /// </summary>
    private Int32 m_cafeTheme;

    /// <summary>
    /// Counts the loops that ended with slot A's volume at 0 (B and C likewise). Once a count
    /// reaches 24, characters inside that room leave on every roll. Nothing in this class sets
    /// these counts back to zero.
    /// </summary>
    private int loopCountsWithoutCoffeeA;
    private int loopCountsWithoutCoffeeB;
    private int loopCountsWithoutCoffeeC;

    /// <summary>
    /// Each _Load...FromDB method reassigns this from GameManager before reading its table.
    /// </summary>
    private GameDatabase m_database;

    /// <summary>
    /// When set to an index, RemoveItemInArea clears only that area. At -1 it clears the first area
    /// holding the item. SetItemInArea sets it around a single call and resets it to -1 afterwards.
    /// </summary>
    private int m_removeTargetArea = -1;
    #endregion

    #region Properties

    public String CafeName
    {
        get { return m_cafeName; }
    }

    public Coffee[] CoffeeSet
    {
        get { return m_coffeeSet; }
    }

    public Area[] CurrentAreaArray
    {
        get { return m_areaArray; }
    }

    /// <summary>
    /// The setter replaces the whole list. Later loop runs and CollectSales then work on the new
    /// list, and the log is not saved until one of them calls SaveAreaLog.
    /// </summary>
    public List<Area> SalesListArea
    {
        get { return m_salesList; }
        set
        {
            m_salesList = value;
        }
    }

    //Used by the Coffee Shop
    public List<Coffee> CoffeeList
    {
        get { return m_coffeeList; }
    }

    //Used by the Supply Shop
    public List<Item> ItemList
    {
        get { return m_itemList; }
    }

    public List<Item> ItemsInCafe
    {
        get { return m_itemsInCafe; }
    }

    public Int32 CafeTheme
    {
        get { return m_cafeTheme; }
        set { m_cafeTheme = value; }
    }

    public Boolean IsCafeExpanded
    {
        // Reads the persisted upgrade flag, and returns false when DataManager is not yet
        // available. The simulation checks the same flag before running room B.
        get
        {
            if (DataManager.Instance != null)
               return (bool)DataManager.Instance.Get(DataManager.DataID.HasUpgradedCafe);
            return false;
        }
        // Writes go straight to DataManager storage; without an instance the value is dropped.
        set
        {
            if (DataManager.Instance != null)
                DataManager.Instance.Save(DataManager.DataID.HasUpgradedCafe, value);
        }
    }

    #endregion

    #region Class Methods

    /// <summary>
    /// Must run once before any other public member, because it builds m_areaArray and m_coffeeSet.
    /// A second call would append the saved log and the short-list characters again, since neither
    /// list is cleared first.
    /// </summary>
    public void Initialize()
    {
        _InitializeCafe();
    }

    #endregion

    #region Private Methods

    #region Initialization

    private void _InitializeCafe()
    {
        // Slots start null and are filled from the saved equipment below. Slots 1 and 2 get a
        // fallback coffee when nothing is saved for them.
        m_coffeeSet = new Coffee[3];

        // The order matters: preferences are resolved against m_itemList, so items must load
        // before preferences, and _LoadAreaComponents also needs m_itemList.
        _LoadCoffeeFromDB();
        _LoadItemsFromDB();
        _LoadItemPreferenceFromDB();

        // _LoadAreaComponents adds to this list, so it must exist before that call.
        if (m_itemsInCafe == null)
        {
            m_itemsInCafe = new List<Item>();
        }

        for (int i = 0; i < m_coffeeSet.Length; i++)
        {
            // GetEquippedCoffeeIndex is called once per slot and indexed by slot, so it must
            // return at least three entries.
            m_coffeeSet[i] = DataManager.Instance.GetEquippedCoffeeIndex()[i];
        }

        // Each coffee in the list reached through GameManager's cafe loads its own saved count
        // here.
        foreach (Coffee coffee in GameManager.Instance.GetCafe.CoffeeList)
        {
            coffee.LoadCount();
        }

        // An empty slot 1 or 2 is filled with the first coffee at volume 0. Room checks such as
        // GetVolume(1) > 0 then fail instead of reading a null slot. Slot 0 gets no such fallback.
        if (m_coffeeSet[1] == null)
        {
            m_coffeeSet[1] = m_coffeeList[0];
            m_coffeeSet[1].SetVolume(1, 0.0f); 
        }

        if (m_coffeeSet[2] == null)
        {
            m_coffeeSet[2] = m_coffeeList[0];
            m_coffeeSet[2].SetVolume(2, 0.0f);
        }

        // Runs after the coffee and item tables are loaded, because it indexes m_itemList with
        // saved item indices.
        _LoadAreaComponents();

        if (m_salesList != null)
        {
            // Only logged visits with both an item and a non-zero coin or gem amount are restored,
            // which is the same rule used when new visits are logged.
            foreach (Area areaData in DataManager.Instance.LoadAreaLog())
            {
                if ((areaData.CoinsInArea != 0 && areaData.ItemInArea != null) ||
                (areaData.GemsInArea != 0 && areaData.ItemInArea != null))
                {
                    m_salesList.Add(areaData);
                }
            }

            // A SalesCoins value of -1 marks totals that were never built. The stored area log is
            // then summed into the sales counters once, from 0.
            if ((SecureInt)DataManager.Instance.Get(DataManager.DataID.SalesCoins) == -1)
            {
              Debug.Log("ONLY ONCE");
              DataManager.Instance.Save(DataManager.DataID.SalesCoins, 0);
              DataManager.Instance.Save(DataManager.DataID.SalesGems, 0);
              foreach (Area areaData in DataManager.Instance.LoadAreaLog())
              {
                if ((areaData.CoinsInArea != 0 && areaData.ItemInArea != null) ||
                (areaData.GemsInArea != 0 && areaData.ItemInArea != null))
                {
                  DataManager.Instance.SalesIncreaseCoins(areaData.CoinsInArea);
                  DataManager.Instance.SalesIncreaseGems(areaData.GemsInArea);
                }
              }
            }
        }
        

        // Batch mode is switched on before the short lists, the simulation and the heart checks
        // write data. ExecuteBatchCommands at the end sends those writes together.
        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.IsBatchCommit = true;
        }
        
        // The order matters: the short lists must exist before _ProcessItemComparison filters
        // them, and the simulation then runs over the filtered lists.
        _SetUpCharacterShortLists();
        _ProcessItemComparison();
        _ProcessCharacterChance();
        _CheckInteractionConsecutivePerCharacter();

        if (DataManager.Instance != null)
        {
            DataManager.Instance.SaveCharacterData();
            DataManager.Instance.SaveToDevice();
        }

        if (DatabaseManager.Instance != null)
        {
            // The timestamp is set before the batch runs, so it is written with the same commit.
            // The next start-up measures elapsed time from it.
            DataManager.Instance.SetTimeStamp(false);
            DatabaseManager.Instance.ExecuteBatchCommands();
        }
    }

    /// <summary>
    /// Rebuilds every area from the saved copy. An area keeps its saved character only when it also
    /// had an item and that character is still Inside. Every restored item is added to
    /// m_itemsInCafe.
    /// </summary>
    private void _LoadAreaComponents()
    {
        m_areaArray = new Area[AREA_DATA_COUNT];

        // The saved array may be shorter than AREA_DATA_COUNT. Indices past its end become fresh
        // empty areas.
        Area[] oldArea = DataManager.Instance.GetArea();

        for (int i = 0; i < m_areaArray.Length; i++)
        {
            m_areaArray[i] = new Area(i, GameDatabase.GetAreaName(i));

            int itemIndex = -1;

            if (i < oldArea.Length)
            {
                if (oldArea[i].ItemInArea != null)
                {
                    // The saved character index is used directly as a position in CharacterList,
                    // so the character list must be ordered by CharacterIndex.
                    m_areaArray[i].CharacterIndexInArea = oldArea[i].CharacterIndexInArea;

                    if (m_areaArray[i].CharacterIndexInArea > -1)
                    {
                        // A character saved as seated but no longer Inside is dropped from the
                        // area. One that is still Inside has its AreaIndex pointed back at this
                        // area.
                        if (CharacterManager.Instance.CharacterList[m_areaArray[i].CharacterIndexInArea].CurrentState == Character.State.Inside)
                        {
                            CharacterManager.Instance.CharacterList[m_areaArray[i].CharacterIndexInArea].AreaIndex = i;
                        }
                        else
                        {
                            m_areaArray[i].CharacterIndexInArea = -1;
                        }
                    }

                    itemIndex = oldArea[i].ItemInArea.ItemIndex;
                }
            }            

            if (itemIndex >= 0)
            {
                // The saved item index is looked up by position in m_itemList. A saved index of -1
                // or a missing item leaves the area empty.
                m_areaArray[i].ItemInArea = m_itemList[itemIndex];
            }

            if (m_areaArray[i].ItemInArea != null)
            {
                m_itemsInCafe.Add(m_areaArray[i].ItemInArea);
            }
        }
    }

    /// <summary>
    /// Each character whose index is in EffectiveCharacterList is copied into all three room short
    /// lists. The lists are not cleared here, so every call appends.
    /// </summary>
    private void _SetUpCharacterShortLists()
    {
        foreach (Character character in CharacterManager.Instance.CharacterList)
        {
            if (CharacterManager.Instance.EffectiveCharacterList.Contains(character.CharacterIndex))
            {
                CharacterManager.Instance.CharacterShortListA.Add(character);
                CharacterManager.Instance.CharacterShortListB.Add(character);
                CharacterManager.Instance.CharacterShortListC.Add(character);
            }
        }
    }

    /// <summary>
    /// Groups each area's item by room, then removes from each room's short list every character
    /// who likes none of that room's items. Characters without a liked item in a room are never
    /// simulated there.
    /// </summary>
    private void _ProcessItemComparison()
    {
        if (CharacterManager.Instance == null) return;

        // The lists are rebuilt from scratch, so items removed since the last call do not linger.
        m_itemsInA = new List<Item>();
        m_itemsInB = new List<Item>();
        m_itemsInC = new List<Item>();

        //Organize set of items per room
        foreach (Area area in m_areaArray)
        {
            if (area == null) continue;

            // Empty areas add a null entry. Contains below never matches null against a real
            // preference, so the nulls have no effect on the result.
            switch (area.AreaIndex)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                case 4:
                case 10:
                case 12:
                    m_itemsInA.Add(area.ItemInArea);
                    break;
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 11:
                case 13:
                    m_itemsInB.Add(area.ItemInArea);
                    break;
                case 14:
                case 15:
                case 16:
                case 17:
                case 18:
                case 19:
                case 20:
                    m_itemsInC.Add(area.ItemInArea);
                    break;
                default:
                    break;
            }
        }

        //Check if the items in the area matched to the character's favorite items might be inside the cafe
        foreach (Character character in CharacterManager.Instance.CharacterShortListA.ToList())
        {
            // The walk runs over a ToList copy, so the Remove below can change the short list
            // while it is being walked.
            bool isItemMatched = false;

            // A character whose ItemPreferences is null ends the whole method at once. Later
            // characters and the B and C lists are then left unfiltered.
            if (character.ItemPreferences == null)
            {
                return;
            }

            foreach (Item item in character.ItemPreferences)
            {
                if (m_itemsInA.Contains(item))
                {
                    isItemMatched = true;
                    break;
                }
            }

            // One matching item is enough to keep the character. For example, preferences {item 4,
            // item 9} with item 9 placed in room A keeps the character in list A.
            if (!isItemMatched)
            {
                CharacterManager.Instance.CharacterShortListA.Remove(character);
            }
        }

        // Same filter as room A, tested against m_itemsInB.
        foreach (Character character in CharacterManager.Instance.CharacterShortListB.ToList())
        {
            bool isItemMatched = false;

            if (character.ItemPreferences == null)
            {
                return;
            }

            foreach (Item item in character.ItemPreferences)
            {
                if (m_itemsInB.Contains(item))
                {
                    isItemMatched = true;
                    break;
                }
            }

            if (!isItemMatched)
            {
                CharacterManager.Instance.CharacterShortListB.Remove(character);
            }
        }

        // Same filter as room A, tested against m_itemsInC.
        foreach (Character character in CharacterManager.Instance.CharacterShortListC.ToList())
        {
            bool isItemMatched = false;

            if (character.ItemPreferences == null)
            {
                return;
            }

            foreach (Item item in character.ItemPreferences)
            {
                if (m_itemsInC.Contains(item))
                {
                    isItemMatched = true;
                    break;
                }
            }

            if (!isItemMatched)
            {
                CharacterManager.Instance.CharacterShortListC.Remove(character);
            }
        }
    }

    /// <summary>
    /// Compares by ItemIndex rather than by reference, skipping null entries. It returns true as
    /// soon as any item in the list is the character's favourite.
    /// </summary>
    private bool _FavoriteItemCheck(Character person, List<Item> itemList)
    {
        foreach (Item item in itemList)
        {
            if (item != null && item.ItemIndex == person.FavoriteItemIndex)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Preference 3 accepts coffees 3, 4 and 6, and preference 1 accepts coffees 1, 2 and 5. Any
    /// other preference needs an exact CoffeeIndex match. For example, preference 1 with coffee 5
    /// returns true, and preference 2 with coffee 5 returns false.
    /// </summary>
    private bool _FavoriteCoffeeCheck(Character person, Coffee coffee)
    {
        if (person.CoffeePreference == 3)
        {
            if (coffee.CoffeeIndex == 3 || 
                coffee.CoffeeIndex == 4 ||
                coffee.CoffeeIndex == 6)
            {
                return true;
            }
        }

        if (person.CoffeePreference == 1)
        {
            if (coffee.CoffeeIndex == 1 ||
                coffee.CoffeeIndex == 2 ||
                coffee.CoffeeIndex == 5)
            {
                return true;
            }
        }

        if (person.CoffeePreference == coffee.CoffeeIndex)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns a threshold that the caller compares to a roll from 0.00 to 0.99 with &lt;=. A
    /// result of 1 always passes. A result of 0 still passes when the roll is exactly 0, one time
    /// in 100. Some branches draw their own random value and return 0 or 1 from it.
    /// </summary>
    private float _CalculateChanceToChange(Character person, int roomIndex)
    {
        List<Item> itemListInRoom = null;
        Coffee coffeeInRoom = null;

        switch (roomIndex)
        {
            case 0:
                itemListInRoom = m_itemsInA;
                break;
            case 1:
                itemListInRoom = m_itemsInB;
                break;
            case 2:
                itemListInRoom = m_itemsInC;
                break;
            default:
                break;
        }

        // The slot is read by roomIndex, so only 0, 1 and 2 are valid arguments.
        coffeeInRoom = m_coffeeSet[roomIndex];

        switch (person.CurrentState)
        {
            case Character.State.ToVisit:
                
                //Chance to return to the cafe
                float chanceToGo = person.PowerLevel * 0.002f;
                
                // The base chance is PowerLevel × 0.002, so power 250 gives 0.5. A favourite item
                // in the room's list or a favourite coffee in the room's slot raises it to 1. This
                // path uses no random value of its own.
                if (_FavoriteItemCheck(person, itemListInRoom))
                {
                    chanceToGo = 1.0f;
                }

                if (_FavoriteCoffeeCheck(person, coffeeInRoom))
                {
                    chanceToGo = 1.0f;
                }

                return chanceToGo;
            case Character.State.Inside:
                //Chance to leave the cafe
                float chanceToLeave = UnityEngine.Random.Range(0.0f, 1.0f);

                // Rare characters leave deterministically once TimeFramesElapsed exceeds 6, and
                // never before.
                if (person.RarityIndex == Character.Rarity.Rare)
                {
                    if (person.TimeFramesElapsed > 6)
                    {
                        return 1.0f;
                    }
                    else
                    {
                        return 0.0f;
                    }
                }
                else
                {
                    if (person.RarityIndex == Character.Rarity.Uncommon)
                    {
                        // Uncommon characters stay for at least 9 frames and then leave with
                        // chance frames / 12. At 9 frames that is 0.75, and from 12 frames on the
                        // check always passes.
                        if (person.TimeFramesElapsed > 8 &&
                        chanceToLeave < (float)person.TimeFramesElapsed / 12.0f)
                        {
                            return 1f;
                        }
                    }
                    else //Commons
                    {
                        // Common characters stay for at least 10 frames and then leave with chance
                        // frames / 18. At 10 frames that is about 0.56; from 18 frames on the
                        // check always passes.
                        if (person.TimeFramesElapsed > 9 &&
                        chanceToLeave < (float)person.TimeFramesElapsed / 18.0f)
                        {
                            return 1f;
                        }
                    }
                }

                return 0.0f;
            case Character.State.Left:
                //Chance to roam again on the map
                float chanceToRoam = UnityEngine.Random.Range(0.0f, 1.0f);

                if (person.RarityIndex == Character.Rarity.Rare)
                {
                    // A rare character who has left comes back to ToVisit after more than 12
                    // frames, with chance frames / 36. At 13 frames that is about 0.36.
                    if (person.TimeFramesElapsed > 12 && chanceToRoam < (float)person.TimeFramesElapsed / 36.0f)
                    {
                        return 1.0f;
                    }
                    else
                    {
                        return 0.0f;
                    }
                }
                else
                {
                    if (person.RarityIndex == Character.Rarity.Uncommon)
                    {
                        // Uncommon characters wait more than 12 frames, then return with chance
                        // frames / 24, which is about 0.54 at 13 frames.
                        if (person.TimeFramesElapsed > 12 && chanceToRoam < (float)person.TimeFramesElapsed / 24.0f)
                        {
                            return 1.0f;
                        }
                    }
                    else //Commons
                    {
                        // Common characters wait more than 4 frames, then return with chance
                        // frames / 18. At 5 frames that is about 0.28.
                        if (person.TimeFramesElapsed > 4 && chanceToRoam < (float)person.TimeFramesElapsed / 18.0f)
                        {
                            return 1.0f;
                        }
                    }
                }

                return 0;
            default:
                return 0;
        }
    }

    /// <summary>
    /// True when the character is inside but seated in another room than roomIndex, or paired
    /// with an item that roomIndex's room does not hold.
    /// </summary>
    private bool _IsInsideOtherRoom(Character person, int roomIndex, Dictionary<Character, int> charAreaPair, List<Item> roomItems)
    {
        if (person.CurrentState != Character.State.Inside) return false;
        // A character who was just paired this run but not yet seated has AreaIndex -1. Its room
        // is then judged by whether this room's free items include the paired item index.
        if (person.AreaIndex < 0) return charAreaPair.ContainsKey(person) && !roomItems.Exists(item => item.ItemIndex == charAreaPair[person]);
        int areaIndex = person.AreaIndex;
        // This uses the same room mapping as the class: areas 0-4, 10 and 12 are room 0, and 5-9,
        // 11 and 13 are room 1. Every other index, 14-20, is room 2. For example, area 11 gives
        // room 1.
        int room = (areaIndex <= 4 || areaIndex == 10 || areaIndex == 12) ? 0 : ((areaIndex <= 9 || areaIndex == 11 || areaIndex == 13) ? 1 : 2);
        return room != roomIndex;
    }

    /// <summary>
    /// Replays the time since the recorded timestamp. Characters already inside are aged first, and
    /// the free items are grouped by room. Then, in each five-minute loop, rooms A, B and C decide
    /// who enters and who leaves and pay out sales. Seats are assigned, and coffee drains by 50 per
    /// slot. Afterwards a coffee notification is scheduled, and states, areas and the sales log are
    /// saved.
    /// </summary>
    private void _ProcessCharacterChance()
    {
        // With a negative time gap nothing is simulated or saved by this method, and characters
        // keep their stored states.
        if (DataManager.Instance != null && DataManager.Instance.IsTimeNegative())
        {
            Debug.Log("not computing time negative");
            return;
        }

        DateTime dateTimeNow = DateTime.Now;
        DateTime recordedTime = DataManager.Instance.GetRecordedTime();

        DateTime date1 = dateTimeNow;
        // dt works out to recordedTime itself, so the seed below is the number of whole seconds
        // elapsed. The same gap always gives the same sequence of rolls.
        DateTime dt = dateTimeNow.Subtract(date1.Subtract(recordedTime));


        UnityEngine.Random.seed = (int)dateTimeNow.Subtract(dt).TotalSeconds;

        TimeSpan t = dateTimeNow - recordedTime;

        // Abs and Clamp keep the loop count between 0 and 100. For example, a gap of 23 minutes
        // gives floor(4.6) = 4 loops.
        int maxLoop = Mathf.Clamp(Mathf.Abs(Mathf.FloorToInt((float)t.TotalMinutes / MINUTES_PER_LOOP)), 0, 100);

        if (DataManager.Instance != null)
        {
            // When the player name equals GameParam.ADMIN_PASS, no loops run. The block near the
            // end of this method then seats a character in every filled area.
            if(DataManager.Instance.Get(DataManager.DataID.PlayerName).ToString() == GameParam.ADMIN_PASS)
            {
               maxLoop = 0;
            }
        }

        foreach (Character character in CharacterManager.Instance.CharacterList)
        {
            // Each character already inside ages one frame before the loops. Past 25 frames, or
            // when no longer in EffectiveCharacterList, the character is cleared from every area
            // and marked Left without a sale.
            if (character.CurrentState == Character.State.Inside)
            {
                character.TimeFramesElapsed++;

                if (character.TimeFramesElapsed > 25 || !CharacterManager.Instance.EffectiveCharacterList.Contains(character.CharacterIndex))
                {
                    //check if really inside
                    foreach (Area area in m_areaArray)
                    {
                        if (area != null)
                        {
                            if (area.CharacterIndexInArea == character.CharacterIndex)
                            {
                                area.CharacterIndexInArea = -1;
                            }
                        }
                    }
                                        
                    character.CurrentState = Character.State.Left;
                    character.VisitedCafe();
                    character.TimeFramesElapsed = 0;
                }
            }
        }

        // charAreaPair maps a character to the ItemIndex it was given this run. It lives across
        // all loops, and an entry is removed only when the character leaves.
        Dictionary<Character, int> charAreaPair = new Dictionary<Character, int>();
        List<Character> charCandidates = new List<Character>();
        List<Item> itemsInRoomA = new List<Item>();
        List<Item> itemsInRoomB = new List<Item>();
        List<Item> itemsInRoomC = new List<Item>();
        List<Character> charStage = new List<Character>();

        // Only areas with an item and no seated character offer a seat. Areas 12, 13 and 20 fall
        // to the default case and are never added to a room list, so seats in them come only from
        // the pairing in Step 1.
        for (int i = 0; i < AREA_DATA_COUNT; i++)
        {
            if (m_areaArray[i].ItemInArea != null &&
                m_areaArray[i].CharacterIndexInArea == -1)
            {
                //Organize set of items per room
                switch (i)
                {
             
                    case 0:
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 10:
                        itemsInRoomA.Add(m_areaArray[i].ItemInArea);
                        break;
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                    case 11:
                        itemsInRoomB.Add(m_areaArray[i].ItemInArea);
                        break;
                    case 14:
                    case 15:
                    case 16:
                    case 17:
                    case 18:
                    case 19:
                        itemsInRoomC.Add(m_areaArray[i].ItemInArea);
                        break;
                    default:
                        break;
                }
            }
        }

        List<Character> charLeft = new List<Character>();
        List<Character> charToEnter = new List<Character>();
        float randomChance = 0.0f;

        // Each loop stands for five minutes. The loop ends early once no slot has coffee left and
        // nobody is inside.
        for (int loop = 0; loop < maxLoop; loop++)
        {
            // The per-loop lists start empty each time, so entry candidates never carry over
            // between loops.
            charCandidates = new List<Character>();
            charStage = new List<Character>();
            charLeft = new List<Character>();
            charToEnter = new List<Character>();

            // The count is kept for each room but is not read anywhere in this method.
            int insideCounter = 0;

            //----------------------Loop Process---------------------------//
            foreach (Character entry in CharacterManager.Instance.CharacterShortListA)
            {
                // Characters seated or paired in another room are skipped, so each character is
                // judged for only one room.
                if (_IsInsideOtherRoom(entry, 0, charAreaPair, itemsInRoomA))
                {
                    continue;
                }

                // The roll is an integer from 0 to 99 divided by 100, giving 0.00 to 0.99 in steps
                // of 0.01.
                randomChance = UnityEngine.Random.Range(0, 100) / 100.0f;
                
                switch (entry.CurrentState)
                {
                    case Character.State.ToVisit:

                        // Entry needs both a passing roll and coffee left in slot 0. An empty slot
                        // stops all new arrivals in room A.
                        if (randomChance <= _CalculateChanceToChange(entry, 0) && m_coffeeSet[0].GetVolume(0) > 0)
                        {

                            // Character 15 can only enter when GameParam.IsInternetAvailable is
                            // true and the daily rewards are complete. Every other index passes
                            // this check.
                            Boolean canEnterCafe = entry.CharacterIndex != 15 || (GameParam.IsInternetAvailable && DataManager.Instance.HasCompletedDailyRewards);

                            Boolean isCoffeeContentSuitable = false;

                            Int32 currentCoffeeIndex = m_coffeeSet[0].CoffeeIndex;

                            // Rare and uncommon characters refuse coffee index 0, and commons
                            // accept any coffee. A preference equal to the slot's coffee lets a
                            // character enter in either case.
                            switch (entry.RarityIndex)
                            {

                                case Character.Rarity.Rare:

                                    if (currentCoffeeIndex != 0)
                                    {

                                        isCoffeeContentSuitable = true;

                                    }

                                    break;

                                case Character.Rarity.Uncommon:

                                    if (currentCoffeeIndex != 0)
                                    {

                                        isCoffeeContentSuitable = true;

                                    }

                                    break;
                    
                                case Character.Rarity.Common:

                                    isCoffeeContentSuitable = true;

                                    break;

                            }


                            if (isCoffeeContentSuitable || entry.CoffeePreference == m_coffeeSet[0].CoffeeIndex)
                            {
                                if (canEnterCafe)
                                {
                                    // Entering resets the frame counter. The character is only
                                    // staged in charToEnter here and becomes Inside only if it
                                    // wins an item below.
                                    entry.TimeFramesElapsed = 0;
                                    charToEnter.Add(entry);
                                }
                            }
                        }
                        else
                        {
                            //Character will be available to enter sooner
                            entry.TimeFramesElapsed++;
                        }
                        break;
                    case Character.State.Inside:
                        insideCounter++;
                        // A character who fails this check while inside still leaves once slot A
                        // has spent 24 loops empty.
                        if (randomChance <= _CalculateChanceToChange(entry, 0) || 
                             loopCountsWithoutCoffeeA >= 24)
                        {
                            entry.CurrentState = Character.State.Left;
                            charLeft.Add(entry);
                        }
                        else
                        {
                            //Spend more time inside
                            entry.TimeFramesElapsed++;
                        }
                        break;
                    case Character.State.Left:
                        // Success sends the character back to ToVisit with a fresh counter, so it
                        // can enter again in a later loop.
                        if (randomChance <= _CalculateChanceToChange(entry, 0))
                        {
                            entry.CurrentState = Character.State.ToVisit;
                            entry.TimeFramesElapsed = 0;
                        }
                        else
                        {
                            //Character is away for at least five minutes
                            entry.TimeFramesElapsed++;
                        }
                        break;
                }
            }

            foreach (Character entry in charLeft)
            {
                // The log entry is built before the AreaIndex test, but a character never seated
                // (AreaIndex -1) is skipped without a sale and stays in charAreaPair.
                Area area = new Area();

                area.CharacterIndexInArea = entry.CharacterIndex;

                if (entry.AreaIndex == -1)
                {
                    continue;
                }

                // The entry records the item in the seat being left. Its ItemInArea can be null if
                // the area was emptied, and then the entry is not logged.
                area.ItemInArea =  m_areaArray[entry.AreaIndex].ItemInArea;

                bool isRare = false;

                float randomness = UnityEngine.Random.Range(0.0f, 1.0f);
                
                // Coffees 3, 4 and 6 add 0.1 to the roll, making a gem payout more likely.
                if (m_coffeeSet[0].CoffeeIndex == 3 || m_coffeeSet[0].CoffeeIndex == 4 || m_coffeeSet[0].CoffeeIndex == 6)
                {
                    randomness += 0.1f;
                }

                // A gem payout needs more than 0.5 for rare characters, more than 0.75 for
                // uncommon and more than 0.90 for common. For example, a common at 0.85 with
                // coffee 4 gets 0.95 and pays gems.
                switch (entry.RarityIndex)
                {
                    case Character.Rarity.Rare:
                        isRare = randomness > 0.5f ? true : false;
                        break;
                    case Character.Rarity.Uncommon:
                        isRare = randomness > 0.75f ? true : false;
                        break;
                    case Character.Rarity.Common:
                        isRare = randomness > 0.90f ? true : false;
                        break;
                    default:
                        break;
                }

                // A coin payout is 5 per frame spent, capped at 50. Seven frames pay 35, and
                // twelve frames would make 60, which is capped at 50.
                if (isRare == false)
                {
                    area.CoinsInArea = Mathf.Clamp(
                     (5 * entry.TimeFramesElapsed), 0, 50);
                }
                else
                {
                    // Gem counts use the integer Random.Range, which excludes its upper bound:
                    // rare pays 2-5, uncommon 1-3 and common 1-2.
                    switch (entry.RarityIndex)
                    {
                        case Character.Rarity.Rare:
                            area.GemsInArea = UnityEngine.Random.Range(2, 6);
                            break;
                        case Character.Rarity.Uncommon:
                            area.GemsInArea = UnityEngine.Random.Range(1, 4);
                            break;
                        case Character.Rarity.Common:
                            area.GemsInArea = UnityEngine.Random.Range(1, 3);
                            break;
                        default:
                            break;
                    }
                }

                entry.VisitedCafe();

                //Negate the addition to the sales display of null items to correct the blank row display
                if ((area.CoinsInArea != 0 && area.ItemInArea != null) || 
                    (area.GemsInArea != 0 && area.ItemInArea != null))
                {
                    // The entry is added to the sales list and to the persisted running totals
                    // together, so the totals match the list until CollectSales.
                    m_salesList.Add(area);
                    DataManager.Instance.SalesIncreaseCoins(area.CoinsInArea);
                    DataManager.Instance.SalesIncreaseGems(area.GemsInArea);
                }

                //Character visit loop again

                entry.TimeFramesElapsed = 0;

                // Removing the pair lets the character be matched to an item again in a later
                // loop.
                if (charAreaPair.ContainsKey(entry))
                {
                    charAreaPair.Remove(entry);
                }

                // The seat is freed in m_areaArray and on the character, so the two stay in step.
                m_areaArray[entry.AreaIndex].CharacterIndexInArea = -1;
                entry.AreaIndex = -1;
            }
            
            // Each item offers ItemSize seats, and each seat runs one selection round over the
            // staged characters. An item of size 2 can take two different characters in one loop.
            for (int j = 0; j < itemsInRoomA.Count; j++)
            {
                for (int k = 0; k < itemsInRoomA[j].ItemSize; k++)
                {
                    //One character per item size
                    charCandidates = new List<Character>();
                    // charStage refers to the same list as charToEnter, not a copy.
                    charStage = charToEnter;

                    foreach (Character entry in charStage)
                    {
                        if (charAreaPair.ContainsKey(entry))
                        {
                            continue;
                        }

                        // Only staged characters not yet paired whose preferences include this
                        // exact item are candidates.
                        if (entry.ItemPreferences.Contains(itemsInRoomA[j]))
                        {
                            charCandidates.Add(entry);
                        }
                    }

                    //Character with highest PPM gets to eat the treat
                    Character highPwrLvChar = null;

                    // The default pick is the candidate with the highest PowerLevel. With coffee
                    // 3, 4 or 6 in slot 0 the lowest PowerLevel wins instead, and on a tie the
                    // earlier candidate stays.
                    foreach (Character entry in charCandidates)
                    {
                        if (charAreaPair.ContainsKey(entry))
                        {
                            continue;
                        }

                        if (highPwrLvChar == null)
                        {
                            highPwrLvChar = entry;
                        }
                        else if (m_coffeeSet[0].CoffeeIndex == 3 || m_coffeeSet[0].CoffeeIndex == 4 || m_coffeeSet[0].CoffeeIndex == 6)
                        {
                            if (entry.PowerLevel < highPwrLvChar.PowerLevel)
                            {
                                highPwrLvChar = entry;
                            }
                        }
                        else if (highPwrLvChar.PowerLevel < entry.PowerLevel)
                        {
                            highPwrLvChar = entry;
                        }

                        //Favorite Item gives a priority
                        if (entry.RarityIndex == Character.Rarity.Rare)
                        {
                            // A rare candidate whose favourite is this item takes the seat
                            // outright under coffee 3, 4 or 6, and on a coin flip under coffee 1,
                            // 2 or 5. Under any other coffee the favourite gives no priority.
                            if (entry.FavoriteItemIndex == itemsInRoomA[j].ItemIndex)
                            {
                                if (m_coffeeSet[0].CoffeeIndex == 3 || m_coffeeSet[0].CoffeeIndex == 4 || m_coffeeSet[0].CoffeeIndex == 6)
                                {
                                    highPwrLvChar = entry;
                                }
                                else if (m_coffeeSet[0].CoffeeIndex == 1 || m_coffeeSet[0].CoffeeIndex == 2 || m_coffeeSet[0].CoffeeIndex == 5)
                                {
                                    float ro = UnityEngine.Random.Range(0.0f, 1.0f);

                                    if (ro > 0.5f)
                                    {
                                        highPwrLvChar = entry;
                                    }
                                }
                            }
                            else
                            {
                                // A rare candidate without this favourite clears the current pick
                                // unless the coffee is 3, 4 or 6. The next candidate then becomes
                                // the pick, so the last candidate's rarity can decide the result.
                                if (m_coffeeSet[0].CoffeeIndex != 3 && m_coffeeSet[0].CoffeeIndex != 4 && m_coffeeSet[0].CoffeeIndex != 6)
                                {
                                    highPwrLvChar = null;
                                }
                            }
                        }
                    }
                    
                    //Insert chars into the cafe
                    if (highPwrLvChar != null
                     && !charAreaPair.ContainsKey(highPwrLvChar)
                     && highPwrLvChar.CurrentState == Character.State.ToVisit)
                    {
                        // Pairing marks the character Inside at once, so later seats skip it. The
                        // actual area is chosen after all rooms, in the Step 1 assignment.
                        charAreaPair.Add(highPwrLvChar, itemsInRoomA[j].ItemIndex);
                        highPwrLvChar.CurrentState = Character.State.Inside;
                    }
                }
            }

            //Room B Execution
            if ((bool)DataManager.Instance.Get(DataManager.DataID.HasUpgradedCafe))
            {
                // Room B runs only when the cafe upgrade flag is set. It repeats room A's steps
                // against coffee slot 1, its own short list and items, and
                // loopCountsWithoutCoffeeB.
                charToEnter = new List<Character>();
                charLeft = new List<Character>();

                insideCounter = 0;

                foreach (Character entry in CharacterManager.Instance.CharacterShortListB)
                {
                    // Room B also skips characters already paired but sent back to ToVisit by a
                    // swap, so they are not staged twice.
                    if ((charAreaPair.ContainsKey(entry) && entry.CurrentState == Character.State.ToVisit) ||
                        _IsInsideOtherRoom(entry, 1, charAreaPair, itemsInRoomB))
                    {
                        continue;
                    }

                    randomChance = UnityEngine.Random.Range(0, 100) / 100.0f;

                    switch (entry.CurrentState)
                    {
                        case Character.State.ToVisit:

                            if (randomChance <= _CalculateChanceToChange(entry, 1) && m_coffeeSet[1].GetVolume(1) > 0)
                            {

                                Boolean canEnterCafe = entry.CharacterIndex != 15 || (GameParam.IsInternetAvailable && DataManager.Instance.HasCompletedDailyRewards);

                                Boolean isCoffeeContentSuitable = false;

                                Int32 currentCoffeeIndex = m_coffeeSet[1].CoffeeIndex;

                                switch (entry.RarityIndex)
                                {

                                    case Character.Rarity.Rare:

                                        if (currentCoffeeIndex != 0)
                                        {

                                            isCoffeeContentSuitable = true;

                                        }

                                        break;

                                    case Character.Rarity.Uncommon:

                                        if (currentCoffeeIndex != 0)
                                        {

                                            isCoffeeContentSuitable = true;

                                        }

                                        break;
                    
                                    case Character.Rarity.Common:

                                        isCoffeeContentSuitable = true;

                                        break;

                                }


                                if (isCoffeeContentSuitable || entry.CoffeePreference == m_coffeeSet[1].CoffeeIndex)
                                {
                                    if (canEnterCafe)
                                    {
                                        entry.TimeFramesElapsed = 0;
                                        charToEnter.Add(entry);
                                    }
                                }
                            }
                            else
                            {
                                //Character will be available to enter sooner
                                entry.TimeFramesElapsed++;
                            }
                            break;
                        case Character.State.Inside:
                            insideCounter++;
                            if (randomChance <= _CalculateChanceToChange(entry, 1) 
                             || loopCountsWithoutCoffeeB >= 24)
                            {
                                entry.CurrentState = Character.State.Left;
                                charLeft.Add(entry);
                            }
                            else
                            {
                                //Spend more time inside
                                entry.TimeFramesElapsed++;
                            }
                            break;
                        case Character.State.Left:
                            if (randomChance <= _CalculateChanceToChange(entry, 1))
                            {
                                entry.CurrentState = Character.State.ToVisit;
                                entry.TimeFramesElapsed = 0;
                            }
                            else
                            {
                                //Character is away for at least five minutes
                                entry.TimeFramesElapsed++;
                            }
                            break;
                    }
                }

                foreach (Character entry in charLeft)
                {
                    Area area = new Area();

                    area.CharacterIndexInArea = entry.CharacterIndex;

                    if (entry.AreaIndex == -1)
                    {
                        continue;
                    }

                    // As in room A, the leaving character's seat gives the logged item and is then
                    // cleared.
                    area.ItemInArea = m_areaArray[entry.AreaIndex].ItemInArea;

                    bool isRare = false;

                    float randomness = UnityEngine.Random.Range(0.0f, 1.0f);
                
                    if (m_coffeeSet[1].CoffeeIndex == 3 || m_coffeeSet[1].CoffeeIndex == 4 || m_coffeeSet[1].CoffeeIndex == 6)
                    {
                        randomness += 0.1f;
                    }

                    switch (entry.RarityIndex)
                    {
                        case Character.Rarity.Rare:
                            isRare = randomness > 0.5f ? true : false;
                            break;
                        case Character.Rarity.Uncommon:
                            isRare = randomness > 0.75f ? true : false;
                            break;
                        case Character.Rarity.Common:
                            isRare = randomness > 0.90f ? true : false;
                            break;
                        default:
                            break;
                    }

                    if (isRare == false)
                    {
                        area.CoinsInArea = Mathf.Clamp(
                         (5 * entry.TimeFramesElapsed), 0, 50);
                    }
                    else
                    {
                        switch (entry.RarityIndex)
                        {
                            case Character.Rarity.Rare:
                                area.GemsInArea = UnityEngine.Random.Range(2, 6);
                                break;
                            case Character.Rarity.Uncommon:
                                area.GemsInArea = UnityEngine.Random.Range(1, 4);
                                break;
                            case Character.Rarity.Common:
                                area.GemsInArea = UnityEngine.Random.Range(1, 3);
                                break;
                            default:
                                break;
                        }
                    }

                    entry.VisitedCafe();

                    //Negate the addition to the sales display of null items to correct the blank row display
                    if ((area.CoinsInArea != 0 && area.ItemInArea != null) || 
                        (area.GemsInArea != 0 && area.ItemInArea != null))
                    {
                        m_salesList.Add(area);
                        DataManager.Instance.SalesIncreaseCoins(area.CoinsInArea);
                        DataManager.Instance.SalesIncreaseGems(area.GemsInArea);
                    }

                    //Character visit loop again

                    entry.TimeFramesElapsed = 0;

                    if (charAreaPair.ContainsKey(entry))
                    {
                        charAreaPair.Remove(entry);
                    }

                    m_areaArray[entry.AreaIndex].CharacterIndexInArea = -1;
                    entry.AreaIndex = -1;
                }

                // Seats are filled as in room A, but coffee slot 1 sets the power and favourite
                // rules.
                for (int j = 0; j < itemsInRoomB.Count; j++)
                {
                    for (int k = 0; k < itemsInRoomB[j].ItemSize; k++)
                    {
                        //One character per item size
                        charCandidates = new List<Character>();
                        charStage = charToEnter;

                        foreach (Character entry in charStage)
                        {
                            if (charAreaPair.ContainsKey(entry))
                            {
                                continue;
                            }

                            if (entry.ItemPreferences.Contains(itemsInRoomB[j]))
                            {
                                charCandidates.Add(entry);
                            }
                        }

                        //Character with highest PPM gets to eat the treat
                        Character highPwrLvChar = null;

                        foreach (Character entry in charCandidates)
                        {
                            if (charAreaPair.ContainsKey(entry))
                            {
                                continue;
                            }

                            if (highPwrLvChar == null)
                            {
                                highPwrLvChar = entry;
                            }
                            else if (m_coffeeSet[1].CoffeeIndex == 3 || m_coffeeSet[1].CoffeeIndex == 4 || m_coffeeSet[1].CoffeeIndex == 6)
                            {
                                if (entry.PowerLevel < highPwrLvChar.PowerLevel)
                                {
                                    highPwrLvChar = entry;
                                }
                            }
                            else if (highPwrLvChar.PowerLevel < entry.PowerLevel)
                            {
                                highPwrLvChar = entry;
                            }

                            //Favorite Item gives a priority
                            if (entry.RarityIndex == Character.Rarity.Rare)
                            {
                                if (entry.FavoriteItemIndex == itemsInRoomB[j].ItemIndex)
                                {
                                    if (m_coffeeSet[1].CoffeeIndex == 3 || m_coffeeSet[1].CoffeeIndex == 4 || m_coffeeSet[1].CoffeeIndex == 6)
                                    {
                                        highPwrLvChar = entry;
                                    }
                                    else if (m_coffeeSet[1].CoffeeIndex == 1 || m_coffeeSet[1].CoffeeIndex == 2 || m_coffeeSet[1].CoffeeIndex == 5)
                                    {
                                        float ro = UnityEngine.Random.Range(0.0f, 1.0f);
                                    
                                        if (ro > 0.5f)
                                        {
                                            highPwrLvChar = entry;
                                        }
                                    }
                                }
                                else
                                {
                                    if (m_coffeeSet[1].CoffeeIndex != 3 && m_coffeeSet[1].CoffeeIndex != 4 && m_coffeeSet[1].CoffeeIndex != 6)
                                    {
                                        highPwrLvChar = null;
                                    }
                                }
                            }
                        }

                        //Insert chars into the cafe
                        if (highPwrLvChar != null
                         && !charAreaPair.ContainsKey(highPwrLvChar)
                         && highPwrLvChar.CurrentState == Character.State.ToVisit)
                        {
                            charAreaPair.Add(highPwrLvChar, itemsInRoomB[j].ItemIndex);
                            highPwrLvChar.CurrentState = Character.State.Inside;
                        }
                    }
                }

                //Room C Exection
                if ((DatabaseManager.Instance != null) && DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.HAS_UPGRADED_CAFE_2) == 1)
                {
                    // Room C runs only inside room B's upgrade check and also needs
                    // HAS_UPGRADED_CAFE_2 to be 1, so it never runs on an unexpanded cafe.
                    charToEnter = new List<Character>();
                    charLeft = new List<Character>();

                    insideCounter = 0;
                    foreach (Character entry in CharacterManager.Instance.CharacterShortListC)
                    {
                        if ((charAreaPair.ContainsKey(entry) && entry.CurrentState == Character.State.ToVisit) ||
                            _IsInsideOtherRoom(entry, 2, charAreaPair, itemsInRoomC))
                        {
                            continue;
                        }

                        randomChance = UnityEngine.Random.Range(0, 100) / 100.0f;

                        switch (entry.CurrentState)
                        {
                            case Character.State.ToVisit:

                                // Room C's entry and exit rolls use coffee slot 2's volume and
                                // loopCountsWithoutCoffeeC.
                                if (randomChance <= _CalculateChanceToChange(entry, 2) && m_coffeeSet[2].GetVolume(2) > 0)
                                {

                                    Boolean canEnterCafe = entry.CharacterIndex != 15 || (GameParam.IsInternetAvailable && DataManager.Instance.HasCompletedDailyRewards);

                                    Boolean isCoffeeContentSuitable = false;

                                    Int32 currentCoffeeIndex = m_coffeeSet[2].CoffeeIndex;

                                    switch (entry.RarityIndex)
                                    {

                                        case Character.Rarity.Rare:

                                            if (currentCoffeeIndex != 0)
                                            {

                                                isCoffeeContentSuitable = true;

                                            }

                                            break;

                                        case Character.Rarity.Uncommon:

                                            if (currentCoffeeIndex != 0)
                                            {

                                                isCoffeeContentSuitable = true;

                                            }

                                            break;
                    
                                        case Character.Rarity.Common:

                                            isCoffeeContentSuitable = true;

                                            break;

                                    }


                                    if (isCoffeeContentSuitable || entry.CoffeePreference == m_coffeeSet[2].CoffeeIndex)
                                    {
                                        if (canEnterCafe)
                                        {
                                            entry.TimeFramesElapsed = 0;
                                            charToEnter.Add(entry);
                                        }
                                    }
                                }
                                else
                                {
                                    //Character will be available to enter sooner
                                    entry.TimeFramesElapsed++;
                                }
                                break;
                            case Character.State.Inside:
                                insideCounter++;
                                if (randomChance <= _CalculateChanceToChange(entry, 2) || loopCountsWithoutCoffeeC >= 24)
                                {
                                    entry.CurrentState = Character.State.Left;
                                    charLeft.Add(entry);
                                }
                                else
                                {
                                    //Spend more time inside
                                    entry.TimeFramesElapsed++;
                                }
                                break;
                            case Character.State.Left:
                                if (randomChance <= _CalculateChanceToChange(entry, 2))
                                {
                                    entry.CurrentState = Character.State.ToVisit;
                                    entry.TimeFramesElapsed = 0;
                                }
                                else
                                {
                                    //Character is away for at least five minutes
                                    entry.TimeFramesElapsed++;
                                }
                                break;
                        }
                    }

                    foreach (Character entry in charLeft)
                    {
                        Area area = new Area();

                        area.CharacterIndexInArea = entry.CharacterIndex;

                        if (entry.AreaIndex == -1)
                        {
                            continue;
                        }

                         area.ItemInArea =  m_areaArray[entry.AreaIndex].ItemInArea;

                        bool isRare = false;

                        float randomness = UnityEngine.Random.Range(0.0f, 1.0f);
                
                        if (m_coffeeSet[2].CoffeeIndex == 3 || m_coffeeSet[2].CoffeeIndex == 4 || m_coffeeSet[2].CoffeeIndex == 6)
                        {
                            randomness += 0.1f;
                        }

                        switch (entry.RarityIndex)
                        {
                            case Character.Rarity.Rare:
                                isRare = randomness > 0.5f ? true : false;
                                break;
                            case Character.Rarity.Uncommon:
                                isRare = randomness > 0.75f ? true : false;
                                break;
                            case Character.Rarity.Common:
                                isRare = randomness > 0.90f ? true : false;
                                break;
                            default:
                                break;
                        }

                        if (isRare == false)
                        {
                            area.CoinsInArea = Mathf.Clamp(
                            (5 * entry.TimeFramesElapsed), 0, 50);
                        }
                        else
                        {
                            switch (entry.RarityIndex)
                            {
                                case Character.Rarity.Rare:
                                    area.GemsInArea = UnityEngine.Random.Range(2, 6);
                                    break;
                                case Character.Rarity.Uncommon:
                                    area.GemsInArea = UnityEngine.Random.Range(1, 4);
                                    break;
                                case Character.Rarity.Common:
                                    area.GemsInArea = UnityEngine.Random.Range(1, 3);
                                    break;
                                default:
                                    break;
                            }
                        }

                        entry.VisitedCafe();

                        //Negate the addition to the sales display of null items to correct the blank row display
                        if ((area.CoinsInArea != 0 && area.ItemInArea != null) || 
                            (area.GemsInArea != 0 && area.ItemInArea != null))
                        {
                            m_salesList.Add(area);
                            DataManager.Instance.SalesIncreaseCoins(area.CoinsInArea);
                            DataManager.Instance.SalesIncreaseGems(area.GemsInArea);
                        }

                        //Character visit loop again

                        entry.TimeFramesElapsed = 0;

                        if (charAreaPair.ContainsKey(entry))
                        {
                            charAreaPair.Remove(entry);
                        }

                        m_areaArray[entry.AreaIndex].CharacterIndexInArea = -1;
                        entry.AreaIndex = -1;
                    }

                    // Seats are filled as in room A, but coffee slot 2 sets the power and
                    // favourite rules.
                    for (int j = 0; j < itemsInRoomC.Count; j++)
                    {
                        for (int k = 0; k < itemsInRoomC[j].ItemSize; k++)
                        {
                            //One character per item size
                            charCandidates = new List<Character>();
                            charStage = charToEnter;

                            foreach (Character entry in charStage)
                            {
                                if (charAreaPair.ContainsKey(entry))
                                {
                                    continue;
                                }

                                if (entry.ItemPreferences.Contains(itemsInRoomC[j]))
                                {
                                    charCandidates.Add(entry);
                                }
                            }

                            //Character with highest PPM gets to eat the treat
                            Character highPwrLvChar = null;

                            foreach (Character entry in charCandidates)
                            {
                                if (charAreaPair.ContainsKey(entry))
                                {
                                    continue;
                                }

                                if (highPwrLvChar == null)
                                {
                                    highPwrLvChar = entry;
                                }
                                else if (m_coffeeSet[2].CoffeeIndex == 3 || m_coffeeSet[2].CoffeeIndex == 4 || m_coffeeSet[2].CoffeeIndex == 6)
                                {
                                    if (entry.PowerLevel < highPwrLvChar.PowerLevel)
                                    {
                                        highPwrLvChar = entry;
                                    }
                                }
                                else if (highPwrLvChar.PowerLevel < entry.PowerLevel)
                                {
                                    highPwrLvChar = entry;
                                }

                                //Favorite Item gives a priority
                                if (entry.RarityIndex == Character.Rarity.Rare)
                                {
                                    if (entry.FavoriteItemIndex == itemsInRoomC[j].ItemIndex)
                                    {
                                        if (m_coffeeSet[2].CoffeeIndex == 3 || m_coffeeSet[2].CoffeeIndex == 4 || m_coffeeSet[2].CoffeeIndex == 6)
                                        {
                                            highPwrLvChar = entry;
                                        }
                                        else if (m_coffeeSet[2].CoffeeIndex == 1 || m_coffeeSet[2].CoffeeIndex == 2 || m_coffeeSet[2].CoffeeIndex == 5)
                                        {
                                            float ro = UnityEngine.Random.Range(0.0f, 1.0f);
                                    
                                            if (ro > 0.5f)
                                            {
                                                highPwrLvChar = entry;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (m_coffeeSet[2].CoffeeIndex != 3 && m_coffeeSet[2].CoffeeIndex != 4 && m_coffeeSet[2].CoffeeIndex != 6)
                                        {
                                            highPwrLvChar = null;
                                        }
                                    }
                                }
                            }

                            //Insert chars into the cafe
                            if (highPwrLvChar != null
                             && !charAreaPair.ContainsKey(highPwrLvChar)
                             && highPwrLvChar.CurrentState == Character.State.ToVisit)
                            {
                                charAreaPair.Add(highPwrLvChar, itemsInRoomC[j].ItemIndex);
                                highPwrLvChar.CurrentState = Character.State.Inside;
                            }
                        }
                    }
                }
            }

            //Character Area Assignment STEP 1 - Shown to user
            List<Character> pairedCharA = new List<Character>();
            // These lists gather characters whose paired item sits in one of the large-item areas
            // (10-13, 19, 20). Those seats are handed out by the favourite rules below rather than
            // directly.
            List<Character> pairedCharB = new List<Character>();
            List<Character> pairedCharC = new List<Character>();

            // This step runs every loop for every pair still in charAreaPair. A seated character's
            // item use count therefore rises once per loop it stays.
            for (int i = 0; i < m_areaArray.Length; i++)
            {
                switch (i)
                {
                    case 0: //Room A
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 5: //Room B
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                    case 14: //Room C
                    case 15:
                    case 16:
                    case 17:
                    case 18:
                        // A small-item area is given to every pair whose item index matches. When
                        // two characters share one item, the later pair overwrites
                        // CharacterIndexInArea, while both keep this AreaIndex.
                        for (int k = 0; k < charAreaPair.Count; k++)
                        {
                            if (m_areaArray[i].ItemInArea != null)
                            {
                                if (m_areaArray[i].ItemInArea.ItemIndex == charAreaPair.Values.ElementAt(k))
                                {
                                    DataManager.Instance.IncrementItemUseCount(charAreaPair.Keys.ElementAt(k).CharacterIndex, charAreaPair.Values.ElementAt(k));
                                    m_areaArray[i].CharacterIndexInArea = charAreaPair.Keys.ElementAt(k).CharacterIndex;
                                    charAreaPair.Keys.ElementAt(k).AreaIndex = i;
                                }
                            }
                        }

                        break;
                    case 10: //Room A
                    case 11:
                    case 12:
                    case 13:
                    case 19: //Room C
                    case 20:
                        // Matching pairs are only collected here; area 10 or 12 goes to list A, 11
                        // or 13 to list B, and 19 or 20 to list C. Duplicates are ignored.
                        for (int k = 0; k < charAreaPair.Count; k++)
                        {
                            if (m_areaArray[i].ItemInArea != null)
                            {
                                if (m_areaArray[i].ItemInArea.ItemIndex == charAreaPair.Values.ElementAt(k))
                                {
                                    if (i == 10 || i == 12)
                                    {
                                        if (!pairedCharA.Contains(charAreaPair.Keys.ElementAt(k)))
                                        {
                                            pairedCharA.Add(charAreaPair.Keys.ElementAt(k));
                                        }
                                    }
                                    else if (i == 11 || i == 13)
                                    {
                                        if (!pairedCharB.Contains(charAreaPair.Keys.ElementAt(k)))
                                        {
                                            pairedCharB.Add(charAreaPair.Keys.ElementAt(k));
                                        }
                                    }
                                    else if (i == 19 || i == 20)
                                    {
                                        if (!pairedCharC.Contains(charAreaPair.Keys.ElementAt(k)))
                                        {
                                            pairedCharC.Add(charAreaPair.Keys.ElementAt(k));
                                        }
                                    }
                                }
                            }
                        }

                        break;
                    default:
                        break;
                }
            }

            // Each flag records that a favourite took the front area of its pair (10, 11 or 19).
            // The second area of that pair is then left as is.
            bool isFavTaken12 = false;
            bool isFavTaken13 = false;
            bool isFavTaken20 = false;

            foreach (Character person in pairedCharA)
            {
                // The character is looked up through CharacterList by CharacterIndex, which again
                // needs the list to be ordered by index. When several favourites match, the last
                // one keeps the front area.
                if (charAreaPair[CharacterManager.Instance.CharacterList[person.CharacterIndex]] == CharacterManager.Instance.CharacterList[person.CharacterIndex].FavoriteItemIndex)
                {
                    DataManager.Instance.IncrementItemUseCount(person.CharacterIndex, charAreaPair[CharacterManager.Instance.CharacterList[person.CharacterIndex]]);
                    m_areaArray[10].CharacterIndexInArea = person.CharacterIndex;
                    CharacterManager.Instance.CharacterList[person.CharacterIndex].AreaIndex = 10;
                    isFavTaken12 = true;
                }
            }

            foreach (Character person in pairedCharB)
            {
                if (charAreaPair[CharacterManager.Instance.CharacterList[person.CharacterIndex]] == CharacterManager.Instance.CharacterList[person.CharacterIndex].FavoriteItemIndex)
                {
                    DataManager.Instance.IncrementItemUseCount(person.CharacterIndex, charAreaPair[CharacterManager.Instance.CharacterList[person.CharacterIndex]]);
                    m_areaArray[11].CharacterIndexInArea = person.CharacterIndex;
                    CharacterManager.Instance.CharacterList[person.CharacterIndex].AreaIndex = 11;
                    isFavTaken13 = true;
                }
            }

            foreach (Character person in pairedCharC)
            {
                if (charAreaPair[CharacterManager.Instance.CharacterList[person.CharacterIndex]] == CharacterManager.Instance.CharacterList[person.CharacterIndex].FavoriteItemIndex)
                {
                    DataManager.Instance.IncrementItemUseCount(person.CharacterIndex, charAreaPair[CharacterManager.Instance.CharacterList[person.CharacterIndex]]);
                    m_areaArray[19].CharacterIndexInArea = person.CharacterIndex;
                    CharacterManager.Instance.CharacterList[person.CharacterIndex].AreaIndex = 19;
                    isFavTaken20 = true;
                }
            }

            int favCharIndex = -1;

            // Without a favourite, the first collected character takes the front area and the
            // second takes the back area (12, 13 or 20). Any further characters stay paired but
            // unseated.
            if (!isFavTaken12)
            {
                if (pairedCharA.Count > 0 && pairedCharA[0] != null)
                {
                    favCharIndex = pairedCharA[0].CharacterIndex;
                    DataManager.Instance.IncrementItemUseCount(favCharIndex, charAreaPair[CharacterManager.Instance.CharacterList[favCharIndex]]);
                    m_areaArray[10].CharacterIndexInArea = favCharIndex;
                    CharacterManager.Instance.CharacterList[favCharIndex].AreaIndex = 10;
                }

                if (pairedCharA.Count > 1 && pairedCharA[1] != null)
                {
                    favCharIndex = pairedCharA[1].CharacterIndex;
                    DataManager.Instance.IncrementItemUseCount(favCharIndex, charAreaPair[CharacterManager.Instance.CharacterList[favCharIndex]]);
                    m_areaArray[12].CharacterIndexInArea = favCharIndex;
                    CharacterManager.Instance.CharacterList[favCharIndex].AreaIndex = 12;
                }
            }

            if (!isFavTaken13)
            {
                if (pairedCharB.Count > 0 && pairedCharB[0] != null)
                {
                    favCharIndex = pairedCharB[0].CharacterIndex;
                    DataManager.Instance.IncrementItemUseCount(favCharIndex, charAreaPair[CharacterManager.Instance.CharacterList[favCharIndex]]);
                    m_areaArray[11].CharacterIndexInArea = favCharIndex;
                    CharacterManager.Instance.CharacterList[favCharIndex].AreaIndex = 11;
                }

                if (pairedCharB.Count > 1 && pairedCharB[1] != null)
                {
                    favCharIndex = pairedCharB[1].CharacterIndex;
                    DataManager.Instance.IncrementItemUseCount(favCharIndex, charAreaPair[CharacterManager.Instance.CharacterList[favCharIndex]]);
                    m_areaArray[13].CharacterIndexInArea = favCharIndex;
                    CharacterManager.Instance.CharacterList[favCharIndex].AreaIndex = 13;
                }
            }

            if (!isFavTaken20)
            {
                if (pairedCharC.Count > 0 && pairedCharC[0] != null)
                {
                    favCharIndex = pairedCharC[0].CharacterIndex;
                    DataManager.Instance.IncrementItemUseCount(favCharIndex, charAreaPair[CharacterManager.Instance.CharacterList[favCharIndex]]);
                    m_areaArray[19].CharacterIndexInArea = favCharIndex;
                    CharacterManager.Instance.CharacterList[favCharIndex].AreaIndex = 19;
                }

                if (pairedCharC.Count > 1 && pairedCharC[1] != null)
                {
                    favCharIndex = pairedCharC[1].CharacterIndex;
                    DataManager.Instance.IncrementItemUseCount(favCharIndex, charAreaPair[CharacterManager.Instance.CharacterList[favCharIndex]]);
                    m_areaArray[20].CharacterIndexInArea = favCharIndex;
                    CharacterManager.Instance.CharacterList[favCharIndex].AreaIndex = 20;
                }
            }

            //Character Area Assignment STEP 2 - For more random program run
            if (m_areaArray[10] != null && m_areaArray[12] != null)
            {
                // When both halves of the 10/12 pair are occupied, only one character is kept. If
                // area 10's item is the first character's favourite, the second is sent back to
                // ToVisit. If it is the second's favourite, the second moves into 10 and the first
                // is sent back.
                if (m_areaArray[10].CharacterIndexInArea != -1 &&
                m_areaArray[12].CharacterIndexInArea != -1)
                {
                    int charIndex01 = m_areaArray[10].CharacterIndexInArea;
                    int charIndex02 = m_areaArray[12].CharacterIndexInArea;

                    if (m_areaArray[10].ItemInArea != null)
                    {
                        // The sent-back character stays in charAreaPair, so it is neither staged
                        // nor matched again while that entry exists.
                        if (m_areaArray[10].ItemInArea.ItemIndex == CharacterManager.Instance.GetCharacterFromIndex(charIndex01).FavoriteItemIndex)
                        {
                            m_areaArray[12].CharacterIndexInArea = -1;
                            CharacterManager.Instance.CharacterList[charIndex02].AreaIndex = -1;
                            CharacterManager.Instance.CharacterList[charIndex02].CurrentState = Character.State.ToVisit;
                        }
                        else
                        {
                            if (m_areaArray[10].ItemInArea.ItemIndex == CharacterManager.Instance.GetCharacterFromIndex(charIndex02).FavoriteItemIndex)
                            {
                                m_areaArray[10].CharacterIndexInArea = charIndex02;
                                CharacterManager.Instance.CharacterList[charIndex02].AreaIndex = 10;

                                m_areaArray[12].CharacterIndexInArea = -1;
                                CharacterManager.Instance.CharacterList[charIndex01].AreaIndex = -1;
                                CharacterManager.Instance.CharacterList[charIndex01].CurrentState = Character.State.ToVisit;
                            }
                        }
                    }
                }
            }

            //Character Area Assignment STEP 3 - For more random program run
            if (m_areaArray[11] != null && m_areaArray[13] != null)
            {
                // The 11/13 pair is resolved the same way as 10/12. Here the second character's
                // favourite is checked against area 13's item.
                if (m_areaArray[11].CharacterIndexInArea != -1 &&
                m_areaArray[13].CharacterIndexInArea != -1)
                {
                    int charIndex01 = m_areaArray[11].CharacterIndexInArea;
                    int charIndex02 = m_areaArray[13].CharacterIndexInArea;

                    if (m_areaArray[11].ItemInArea != null)
                    {
                        if (m_areaArray[11].ItemInArea.ItemIndex == CharacterManager.Instance.GetCharacterFromIndex(charIndex01).FavoriteItemIndex)
                        {
                            m_areaArray[13].CharacterIndexInArea = -1;
                            CharacterManager.Instance.CharacterList[charIndex02].AreaIndex = -1;
                            CharacterManager.Instance.CharacterList[charIndex02].CurrentState = Character.State.ToVisit;
                        }
                        else
                        {
                            if (m_areaArray[13].ItemInArea.ItemIndex == CharacterManager.Instance.GetCharacterFromIndex(charIndex02).FavoriteItemIndex)
                            {
                                m_areaArray[11].CharacterIndexInArea = charIndex02;
                                CharacterManager.Instance.CharacterList[charIndex02].AreaIndex = 11;

                                m_areaArray[13].CharacterIndexInArea = -1;
                                CharacterManager.Instance.CharacterList[charIndex01].AreaIndex = -1;
                                CharacterManager.Instance.CharacterList[charIndex01].CurrentState = Character.State.ToVisit;
                            }
                        }
                    }
                }
            }

            //Character Area Assignment STEP 4 - For more random program run
            if (m_areaArray[19] != null && m_areaArray[20] != null)
            {
                // The 19/20 pair is resolved the same way. Here the second character's favourite
                // is checked against area 20's item.
                if (m_areaArray[19].CharacterIndexInArea != -1 &&
                m_areaArray[20].CharacterIndexInArea != -1)
                {
                    int charIndex01 = m_areaArray[19].CharacterIndexInArea;
                    int charIndex02 = m_areaArray[20].CharacterIndexInArea;

                    if (m_areaArray[19].ItemInArea != null)
                    {
                        if (m_areaArray[19].ItemInArea.ItemIndex == CharacterManager.Instance.GetCharacterFromIndex(charIndex01).FavoriteItemIndex)
                        {
                            m_areaArray[20].CharacterIndexInArea = -1;
                            CharacterManager.Instance.CharacterList[charIndex02].AreaIndex = -1;
                            CharacterManager.Instance.CharacterList[charIndex02].CurrentState = Character.State.ToVisit;
                        }
                        else
                        {
                            if (m_areaArray[20].ItemInArea.ItemIndex == CharacterManager.Instance.GetCharacterFromIndex(charIndex02).FavoriteItemIndex)
                            {
                                m_areaArray[19].CharacterIndexInArea = charIndex02;
                                CharacterManager.Instance.CharacterList[charIndex02].AreaIndex = 19;

                                m_areaArray[20].CharacterIndexInArea = -1;
                                CharacterManager.Instance.CharacterList[charIndex01].AreaIndex = -1;
                                CharacterManager.Instance.CharacterList[charIndex01].CurrentState = Character.State.ToVisit;
                            }
                        }
                    }
                }
            }

            //Coffee volume drain
            bool isACoffeeStillHasVolume = false;

            for (int i = 0; i < m_coffeeSet.Length; i++)
            {
                if (m_coffeeSet[i] != null)
                {
                    // Every loop drains 50 from each slot, held between 0 and 9999. A volume of
                    // 120 goes to 70, then 20, then 0, and every later loop at 0 adds to that
                    // room's empty counter.
                    m_coffeeSet[i].SetVolume(i, Mathf.Clamp(m_coffeeSet[i].GetVolume(i) - 50.0f, 0, 9999.0f));
                    if (m_coffeeSet[i].GetVolume(i) > 0)
                    {
                        isACoffeeStillHasVolume = true;
                    }
                    else
                    {
                        if(i == 0)
                        {
                          loopCountsWithoutCoffeeA++;
                        }
                        else if(i == 1)
                        {
                          loopCountsWithoutCoffeeB++;
                        }
                        else if(i == 2)
                        {
                          loopCountsWithoutCoffeeC++;
                        }
                    }
                }
            }

            // Any character inside anywhere keeps the loop running even when all coffee is gone,
            // so leaving can still finish.
            bool isAnyCharacterInside = false;

            for (int j = 0; j < CharacterManager.Instance.CharacterList.Count; j++)
            {
                if (CharacterManager.Instance.CharacterList[j].CurrentState == Character.State.Inside)
                {
                    isAnyCharacterInside = true;
                    break;
                }
            }

            if (!isACoffeeStillHasVolume && !isAnyCharacterInside)
            {
                break;
            }
        }

        if (NotificationManager.Instance != null && NotificationManager.Instance.IsNotificationsOn)
        {
            // Both values are the stored volume × 6; a volume of 50 gives 300. The number passed
            // to ShowNotification is the smaller of the two that is above zero.
            float volA = DataManager.Instance.GetCoffeeVolume(0) * 0.1f * 60;
            float volB = DataManager.Instance.GetCoffeeVolume(1) * 0.1f * 60;
            if ((bool)DataManager.Instance.Get(DataManager.DataID.HasUpgradedCafe))
            {
                // When expanded, the smaller positive value is used: volumes A 300 and B 120 pass
                // 120, and A 300 and B 0 pass 300. When both are 0, 0 is passed.
                if (volB < volA)
                {
                    if (volB > 0)
                    {
                        NotificationManager.Instance.ShowNotification(Translator.NOTIF_TITLES[0], Translator.NOTIF_TITLES[0], Translator.NOTIF_TEXTS[0],
                                                          "icon", (int)volB);
                    }
                    else
                    {
                        NotificationManager.Instance.ShowNotification(Translator.NOTIF_TITLES[0], Translator.NOTIF_TITLES[0], Translator.NOTIF_TEXTS[0],
                                                      "icon", (int)volA);
                    }

                }
                else
                {
                    if (volA > 0)
                    {
                        NotificationManager.Instance.ShowNotification(Translator.NOTIF_TITLES[0], Translator.NOTIF_TITLES[0], Translator.NOTIF_TEXTS[0],
                                                      "icon", (int)volA);
                    }
                    else
                    {
                        NotificationManager.Instance.ShowNotification(Translator.NOTIF_TITLES[0], Translator.NOTIF_TITLES[0], Translator.NOTIF_TEXTS[0],
                                                      "icon", (int)volB);
                    }
                }
            }
            else
            {
                // Without the upgrade, only slot A's value is used.
                NotificationManager.Instance.ShowNotification(Translator.NOTIF_TITLES[0], Translator.NOTIF_TITLES[0], Translator.NOTIF_TEXTS[0],
                                                 "icon", (int)volA);
            }
            
        }

        
        // In this mode the sales list is replaced with an empty one. The first character in
        // CharacterList is then seated in every area holding an item, so its AreaIndex ends as the
        // last such area.
        if (DataManager.Instance != null && DataManager.Instance.Get(DataManager.DataID.PlayerName).ToString() == GameParam.ADMIN_PASS)
        {
            //Put Characters in cafe if this computes after an adminpass is used
            m_salesList = new List<Area>();

            for (int i = 0; i < m_areaArray.Length; i++)
            {
                // Pre Generate a possible character on room on adminpass

                if (m_areaArray[i].ItemInArea != null)
                {
                    Character areaChar = CharacterManager.Instance.CharacterList[0];

                    m_areaArray[i].CharacterIndexInArea = areaChar.CharacterIndex;
                    areaChar.AreaIndex = i;

                    DataManager.Instance.SetToSeen(areaChar.CharacterIndex);

                    areaChar.CurrentState = Character.State.Inside;
                    areaChar.TimeFramesElapsed = 0;

                    DataManager.Instance.IncrementItemUseCount(areaChar.CharacterIndex, m_areaArray[i].ItemInArea.ItemIndex);
                }

            }
        }

        //Save elapsed the time
        DataManager.Instance.SaveAreaLog(m_salesList);

        // Every character's state and frame counter is written back, including those the loops
        // never touched.
        foreach (Character person in CharacterManager.Instance.CharacterList)
        {
            DataManager.Instance.SetCharacterState(person.CharacterIndex, person.CurrentState);
            DataManager.Instance.SetCharacterInterval(person.CharacterIndex, person.TimeFramesElapsed);
        }

        //Check for double entry corruption from remote data
        List<Character> sittingChars = new List<Character>();
        // This pass runs after the sales log and character states are saved and before the areas
        // are saved. An area whose character is not Inside is cleared. When one character sits in
        // several areas, only the first area keeps that character.
        foreach (Area area in m_areaArray)
        {
            if (area.CharacterIndexInArea != -1)
            {
                if (CharacterManager.Instance.GetCharacterFromIndex(area.CharacterIndexInArea).CurrentState != Character.State.Inside)
                {
                    area.CharacterIndexInArea = -1;
                }
                else if (CharacterManager.Instance.GetCharacterFromIndex(area.CharacterIndexInArea).CurrentState == Character.State.Inside)
                {
                    if (!sittingChars.Contains(CharacterManager.Instance.GetCharacterFromIndex(area.CharacterIndexInArea)))
                    {
                        sittingChars.Add(CharacterManager.Instance.GetCharacterFromIndex(area.CharacterIndexInArea));
                    }
                    else
                    {
                        area.CharacterIndexInArea = -1;
                    }
                }
            }
        }

        // The area array is saved only after that pass, so a character is never stored as seated
        // in two areas.
        DataManager.Instance.SaveArea(m_areaArray);

        // Every character ending inside is marked as seen, including ones seated in earlier
        // sessions.
        foreach (Character person in CharacterManager.Instance.CharacterList)
        {
            if (person.CurrentState == Character.State.Inside)
            {
                DataManager.Instance.SetToSeen(person.CharacterIndex);
            }
        }
    }

    /// <summary>
    /// Runs once per start-up after the simulation. It lowers stored heart counts for characters
    /// whose consecutive-interaction check fails.
    /// </summary>
    private void _CheckInteractionConsecutivePerCharacter()
    {
        if (DataManager.Instance == null) return;

        foreach (Character currentCharacter in CharacterManager.Instance.CharacterList)
        {
            // A count of exactly 21 is reset to 18 when the check fails; any other count is left
            // alone. The second heart track below follows the same rule.
            if (DataManager.Instance.GetSenpaiHeartSegments(currentCharacter.CharacterIndex) == (AREA_OBJECT_COUNT + 3) &&
               !DataManager.Instance.IsSenpaiConsecutiveInteractionPlayer(currentCharacter.CharacterIndex))
            {
                DataManager.Instance.SetSenpaiHeartSegments(currentCharacter.CharacterIndex, AREA_OBJECT_COUNT);
            }

            if (DataManager.Instance.GetSecondSenpaiHeartSegments(currentCharacter.CharacterIndex) == (AREA_OBJECT_COUNT + 3) &&
               !DataManager.Instance.IsSecondSenpaiConsecutiveInteractionPlayer(currentCharacter.CharacterIndex))
            {
                DataManager.Instance.SetSecondSenpaiHeartSegments(currentCharacter.CharacterIndex, AREA_OBJECT_COUNT);
            }

            if (DataManager.Instance.GetNewSLMSenpaiHearts(currentCharacter.CharacterIndex) == (AREA_OBJECT_COUNT + 3) &&
               !WinterChristmasData.IsSenpaiConsecutiveInteractionPlayer48HR(currentCharacter.CharacterIndex))
            {
                // This skips only the current character; the pass continues with the rest.
                if(WinterChristmasData.GetBoyfriendIndex() == currentCharacter.CharacterIndex)
                    continue;

                // Confession hearts drop one step per start-up while the check keeps failing: 3 to
                // 2, 2 to 1, then 1 to 0. Only once they are 0 does the heart count itself reset
                // to 18.
                switch(WinterChristmasData.GetConfessionHearts(currentCharacter.CharacterIndex))
                {
                  case 3:
                    DataManager.Instance.SetConfessionHearts(currentCharacter.CharacterIndex, 2);
                    break;
                  case 2:
                    DataManager.Instance.SetConfessionHearts(currentCharacter.CharacterIndex, 1);
                    break;
                  case 1:
                    DataManager.Instance.SetConfessionHearts(currentCharacter.CharacterIndex, 0);
                    break;
                  case 0:
                    DataManager.Instance.SetNewSLMSenpaiHearts(currentCharacter.CharacterIndex, AREA_OBJECT_COUNT);
                    break;
                }
            }

        }
    }

    #endregion

    #region Cafe Management

    /// <summary>
    /// Adds the coin and gem totals of every logged visit to the player's balances, then empties
    /// the sales list and saves the empty log.
    /// </summary>
    public void CollectSales()
    {
        if (m_salesList == null) return;

        // Batch mode groups the balance changes and the log save into one commit.
        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.IsBatchCommit = true;
        }

        int coinsToAdd = 0;
        int gemsToAdd = 0;
        

        // Null entries are skipped. A list of entries paying 35 coins, 20 coins and 3 gems adds 55
        // coins and 3 gems.
        foreach (Area area in m_salesList)
        {
            if (area == null) continue;
            coinsToAdd += area.CoinsInArea;
            gemsToAdd += area.GemsInArea;

        }
        // AddCoins and AddGems ignore amounts of 0 or less, so an all-gem list makes no coin
        // write.
        AddCoins(coinsToAdd);
        AddGems(gemsToAdd);
        
        m_salesList = new List<Area>();

        DataManager.Instance.SaveAreaLog(m_salesList);

        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.ExecuteBatchCommands();
        }
    }

    /// <summary>
    /// A linear scan over all areas. An index of -1 returns true whenever any area is free.
    /// </summary>
    public Boolean IsCharacterInCafe(int index)
    {
        foreach (Area area in m_areaArray)
        {
            if (area.CharacterIndexInArea == index)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Amounts of 0 or less are ignored, as are calls made before DataManager exists.
    /// </summary>
    public void AddCoins(int coins)
    {
        if (coins <= 0)
        {
            return;
        }

        if (DataManager.Instance != null)
        {
            DataManager.Instance.IncreaseCoins(coins);
        }
    }

    /// <summary>
    /// Non-positive amounts are ignored; any check of the balance is left to
    /// DataManager.DecreaseCoins.
    /// </summary>
    public void SubCoins(int coins)
    {
        if (coins <= 0)
        {
            return;
        }

        if (DataManager.Instance != null)
        {
            DataManager.Instance.DecreaseCoins(coins);
        }
    }

    /// <summary>
    /// Non-positive amounts are ignored, and without a DataManager nothing is written.
    /// </summary>
    public void AddGems(int gems)
    {
        if (gems <= 0)
        {
            return;
        }

        if (DataManager.Instance != null)
        {
            DataManager.Instance.IncreaseGems(gems);
        }
    }

    /// <summary>
    /// Non-positive amounts are ignored; any check of the balance is left to
    /// DataManager.DecreaseGems.
    /// </summary>
    public void SubGems(int gems)
    {
        if (gems <= 0)
        {
            return;
        }

        if (DataManager.Instance != null)
        {
            DataManager.Instance.DecreaseGems(gems);
        }
    }

    /// <summary>
    /// Equips a coffee in slot 0, 1 or 2, fills it to FullVolume for that slot and saves all three
    /// slots. Null coffees and out-of-range slots are ignored.
    /// </summary>
    public void SetCoffee(Coffee coffee, int index)
    {
        if (coffee == null || index < 0)
        {
            return;
        }

        if (index >= m_coffeeSet.Length)
        {
            return;
        }

        m_coffeeSet[index] = coffee;
        m_coffeeSet[index].SetVolume(index, m_coffeeSet[index].FullVolume);

        if (DataManager.Instance != null)
        {
            DataManager.Instance.SaveEquippedCoffeeIndex(m_coffeeSet);
        }

        if (NotificationManager.Instance == null) return;

        // The notification uses the same selection as the end of _ProcessCharacterChance, computed
        // from the stored volumes after the refill.
        if (NotificationManager.Instance.IsNotificationsOn)
        {
            float volA = DataManager.Instance.GetCoffeeVolume(0) * 0.1f * 60;
            float volB = DataManager.Instance.GetCoffeeVolume(1) * 0.1f * 60;
            if ((bool)DataManager.Instance.Get(DataManager.DataID.HasUpgradedCafe))
            {
                if (volB < volA)
                {
                    if (volB > 0)
                    {
                        NotificationManager.Instance.ShowNotification(Translator.NOTIF_TITLES[0], Translator.NOTIF_TITLES[0], Translator.NOTIF_TEXTS[0],
                                                          "icon", (int)volB);
                    }
                    else
                    {
                        NotificationManager.Instance.ShowNotification(Translator.NOTIF_TITLES[0], Translator.NOTIF_TITLES[0], Translator.NOTIF_TEXTS[0],
                                                      "icon", (int)volA);
                    }

                }
                else
                {
                    if (volA > 0)
                    {
                        NotificationManager.Instance.ShowNotification(Translator.NOTIF_TITLES[0], Translator.NOTIF_TITLES[0], Translator.NOTIF_TEXTS[0],
                                                      "icon", (int)volA);
                    }
                    else
                    {
                        NotificationManager.Instance.ShowNotification(Translator.NOTIF_TITLES[0], Translator.NOTIF_TITLES[0], Translator.NOTIF_TEXTS[0],
                                                      "icon", (int)volB);
                    }
                }
            }
            else
            {
                NotificationManager.Instance.ShowNotification(Translator.NOTIF_TITLES[0], Translator.NOTIF_TITLES[0], Translator.NOTIF_TEXTS[0],
                                                 "icon", (int)volA);
            }
        }
    }

    /// <summary>
    /// Empty names and the current name are ignored. A null name gets past both checks and is
    /// stored.
    /// </summary>
    public void RenameCafe(String newName)
    {
        if (newName == String.Empty || newName == m_cafeName)
        {
            return;
        }

        m_cafeName = newName;
    }

    /// <summary>
    /// Empties the first area holding this item, matched by reference. When m_removeTargetArea is
    /// set, only that area is emptied. A character seated there is paid 1 to 10 coins into the
    /// sales log and sent away. Then the item list and the areas are saved.
    /// </summary>
    public void RemoveItemInArea(Item item)
    {
        if (item == null)
        {
            return;
        }

        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.IsBatchCommit = true;
        }

        //Give the character awarded sales and leave the cafe if they are inside
        foreach (Area area in m_areaArray)
        {
            // A caller that leaves m_removeTargetArea at -1 clears the lowest-indexed area holding
            // this item, not necessarily the one the caller has in mind.
            if (area != null && area.ItemInArea == item &&
                (m_removeTargetArea < 0 || area == m_areaArray[m_removeTargetArea]))
            {
                if (area.CharacterIndexInArea > -1)
                {
                    Area areaLog = new Area();
                    areaLog.ItemInArea = area.ItemInArea;
                    areaLog.CharacterIndexInArea = area.CharacterIndexInArea;
                    // The integer Range excludes 11, so the eviction payout is 1 to 10 coins
                    // whatever the time spent.
                    areaLog.CoinsInArea = UnityEngine.Random.Range(1, 11);

                    m_salesList.Add(areaLog);

                    DataManager.Instance.SalesIncreaseCoins(areaLog.CoinsInArea);

                    // The state is changed on the live character and in storage at once, so a
                    // later reload agrees with memory.
                    CharacterManager.Instance.CharacterList[area.CharacterIndexInArea].CurrentState = Character.State.Left;
                    CharacterManager.Instance.CharacterList[area.CharacterIndexInArea].TimeFramesElapsed = 0;

                    CharacterManager.Instance.CharacterList[area.CharacterIndexInArea].VisitedCafe();

                    DataManager.Instance.SetCharacterState(area.CharacterIndexInArea, Character.State.Left);
                    DataManager.Instance.SetCharacterInterval(area.CharacterIndexInArea, 0);
                }
                
                area.ItemInArea = null;
                area.CharacterIndexInArea = -1;

                // Only one area is cleared per call, even when the same item object sits in
                // several areas.
                break;
            }
        }

        DataManager.Instance.SaveAreaLog(m_salesList);

        // The placed-item list is rebuilt from the areas rather than edited, so it matches
        // m_areaArray after any removal.
        m_itemsInCafe = new List<Item>();

        for (int i = 0; i < m_areaArray.Length; i++)
        {
            if (m_areaArray[i].ItemInArea != null)
            {
                m_itemsInCafe.Add(m_areaArray[i].ItemInArea);
            }
        }

        DataManager.Instance.SaveArea(m_areaArray);
        DataManager.Instance.SaveCharacterData();

        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.ExecuteBatchCommands();
        }
    }

    /// <summary>
    /// Puts an item in an area. Any item already there is removed first. Items that overlap a large
    /// item's footprint are removed too, and the large item is copied into its partner area. The
    /// areas are then saved.
    /// </summary>
    public void SetItemInArea(int areaIndex, Item item)
    {
        if (areaIndex >= m_areaArray.Length)
        {
            return;
        }

        if (m_areaArray[areaIndex] == null)
        {
            return;
        }

        if (item == null)
        {
            return;
        }

        if (m_areaArray[areaIndex].ItemInArea != null)
        {
            // Targeting this exact area stops RemoveItemInArea from clearing another area that
            // holds the same item object.
            m_removeTargetArea = areaIndex;
            RemoveItemInArea(m_areaArray[areaIndex].ItemInArea);
            m_removeTargetArea = -1;
        }

        //Remove overlapping big items
        if (areaIndex == 10)
        {
            // Area 10 is a large item over areas 12, 3 and 4, so those are emptied. The same item
            // then also fills 12, with no character in either.
            if (m_areaArray[12].ItemInArea != null)
            {
                RemoveItemInArea(m_areaArray[12].ItemInArea);
            }

            if (m_areaArray[3].ItemInArea != null)
            {
                RemoveItemInArea(m_areaArray[3].ItemInArea);
            }

            if (m_areaArray[4].ItemInArea != null)
            {
                RemoveItemInArea(m_areaArray[4].ItemInArea);
            }

            m_areaArray[12].ItemInArea = item;
            m_areaArray[12].CharacterIndexInArea = -1;
        }

        // A small item at 3 or 4 breaks the large item, so both halves, 10 and 12, are removed.
        if (areaIndex == 3 || areaIndex == 4)
        {
            if (m_areaArray[10].ItemInArea != null)
            {
                    RemoveItemInArea(m_areaArray[10].ItemInArea);
            }

            if (m_areaArray[12].ItemInArea != null)
            {
                    RemoveItemInArea(m_areaArray[12].ItemInArea);
            }
        }


        // Area 11 works like 10 for room B: it clears 13, 8 and 9, and copies the item into 13.
        if (areaIndex == 11)
        {
            if (m_areaArray[13].ItemInArea != null)
            {
                RemoveItemInArea(m_areaArray[13].ItemInArea);
            }

            if (m_areaArray[8].ItemInArea != null)
            {
                RemoveItemInArea(m_areaArray[8].ItemInArea);
            }

            if (m_areaArray[9].ItemInArea != null)
            {
                RemoveItemInArea(m_areaArray[9].ItemInArea);
            }

            m_areaArray[13].ItemInArea = item;
            m_areaArray[13].CharacterIndexInArea = -1;
        }

        // A small item at 8 or 9 removes both halves of the room B large item, 11 and 13.
        if (areaIndex == 8 || areaIndex == 9)
        {
            if (m_areaArray[11].ItemInArea != null)
            {
                    RemoveItemInArea(m_areaArray[11].ItemInArea);
            }

            if (m_areaArray[13].ItemInArea != null)
            {
                    RemoveItemInArea(m_areaArray[13].ItemInArea);
            }
        }

        // Area 19 works like 10 for room C: it clears 20, 17 and 18, and copies the item into 20.
        if (areaIndex == 19)
        {
            if (m_areaArray[20].ItemInArea != null)
            {
                RemoveItemInArea(m_areaArray[20].ItemInArea);
            }

            if (m_areaArray[17].ItemInArea != null)
            {
                RemoveItemInArea(m_areaArray[17].ItemInArea);
            }

            if (m_areaArray[18].ItemInArea != null)
            {
                RemoveItemInArea(m_areaArray[18].ItemInArea);
            }

            m_areaArray[20].ItemInArea = item;
            m_areaArray[20].CharacterIndexInArea = -1;
        }

        // A small item at 17 or 18 removes both halves of the room C large item, 19 and 20.
        if (areaIndex == 18 || areaIndex == 17)
        {
            if (m_areaArray[19].ItemInArea != null)
            {
                    RemoveItemInArea(m_areaArray[19].ItemInArea);
            }

            if (m_areaArray[20].ItemInArea != null)
            {
                    RemoveItemInArea(m_areaArray[20].ItemInArea);
            }
        }
        

        // The new item always starts with no character. Seats are handed out only by the next
        // simulation run.
        m_areaArray[areaIndex].ItemInArea = item;
        m_areaArray[areaIndex].CharacterIndexInArea = -1;

        // The list is rebuilt after every removal above, so it matches the final area contents.
        m_itemsInCafe = new List<Item>();

        for (int i = 0; i < m_areaArray.Length; i++)
        {
            if (m_areaArray[i].ItemInArea != null)
            {
                m_itemsInCafe.Add(m_areaArray[i].ItemInArea);
            }
        }

        DataManager.Instance.SaveArea(m_areaArray);

        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }            
    }

    #endregion

    #region Database

    /// <summary>
    /// Builds m_coffeeList from the database's coffee rows, one Coffee per row, with the row
    /// position as CoffeeIndex. A missing database or table leaves the list null.
    /// </summary>
    private void _LoadCoffeeFromDB()
    {
        String[] coffeeEntries = null;

        m_database = GameManager.Instance.GetDatabase;

        if (m_database != null)
        {
            coffeeEntries = m_database.CoffeeData;
        }

        if (coffeeEntries != null)
        {
            m_coffeeList = new List<Coffee>();

            if (m_coffeeList != null)
            {
                for (int i = 0; i < coffeeEntries.Length; i++)
                {
                    // Column 1 is read but then replaced by the translated name for index i, so
                    // the table's own name text is not used.
                    string coffeeName = _GetStringInRow(1, coffeeEntries[i]);
                    coffeeName = Translator.TranslateCoffeeName(i);
                    // Columns 2 and 3 must hold integers; int.Parse throws on anything else and
                    // stops the loading.
                    int coffeeCost = int.Parse(_GetStringInRow(2, coffeeEntries[i]));
                    int coffeeFillTime = int.Parse(_GetStringInRow(3, coffeeEntries[i]));
                    String coffeeCurrency = _GetStringInRow(4, coffeeEntries[i]);

                    Coffee.CurrencyType handledCurrency = Coffee.CurrencyType.NONE;
                    // Only the exact text "coin" makes a coin price; every other value, including
                    // an empty column, becomes gems.
                    if (coffeeCurrency == "coin")
                    {
                        handledCurrency = Coffee.CurrencyType.COIN;
                    }
                    else
                    {
                        handledCurrency = Coffee.CurrencyType.GEM;
                    }

                    m_coffeeList.Add(new Coffee(i, coffeeName,  coffeeFillTime, 
                        coffeeCost, handledCurrency));
                }
            }
        }

    }

    /// <summary>
    /// Builds m_itemList from the item rows the same way coffees are built. Column 3 gives the item
    /// size, which is the number of seats used in the simulation. Column 5 sets the last
    /// constructor flag when it equals 1.
    /// </summary>
    private void _LoadItemsFromDB()
    {
        String[] itemEntries = null;

        m_database = GameManager.Instance.GetDatabase;

        if (m_database != null)
        {
            itemEntries = m_database.ItemData;
        }
        if (itemEntries != null)
        {
              m_itemList = new List<Item>();

              if (m_itemList != null)
              {
                  for (int i = 0; i < itemEntries.Length; i++)
                  {
                      String itemName = _GetStringInRow(1, itemEntries[i]);
                      itemName = Translator.TranslateItemName(i);
                      int itemCost = int.Parse(_GetStringInRow(2, itemEntries[i]));
                      int itemSize = int.Parse(_GetStringInRow(3, itemEntries[i]));
                      String itemCurrency = _GetStringInRow(4, itemEntries[i]);

                      int isThreeBit = int.Parse(_GetStringInRow(5, itemEntries[i]));

                      Item.CurrencyType handledCurrency = Item.CurrencyType.NONE;

                      if (itemCurrency == "coin")
                      {
                          handledCurrency = Item.CurrencyType.COIN;
                      }
                      else
                      {
                          handledCurrency = Item.CurrencyType.GEM;
                      }

                      // The row position is the item's index, which the saved area data and the
                      // preference table both refer to.
                      Item entry = new Item(i, itemName, itemSize, itemCost, handledCurrency, isThreeBit == 1);

                      m_itemList.Add(entry);
                  }
              }
        }
    }

    /// <summary>
    /// Row i of the preference table belongs to CharacterList[i], and column j+1 holds "1" when
    /// that character likes item j. The table needs at least as many rows as there are characters,
    /// and m_itemList must already be loaded.
    /// </summary>
    private void _LoadItemPreferenceFromDB()
    {
        String[] itemPreferenceEntries = null;

        m_database = GameManager.Instance.GetDatabase;

        if (m_database != null)
        {
            itemPreferenceEntries = m_database.ItemPreferenceData;
        }
        
        if (itemPreferenceEntries != null)
        {
            for (int i = 0; i < CharacterManager.Instance.CharacterList.Count; i++)
            {
                Character currentCharacter = CharacterManager.Instance.CharacterList[i];
                currentCharacter.ItemPreferences = new List<Item>();

                if (currentCharacter.ItemPreferences != null)
                {
                    for (int j = 0; j < m_itemList.Count; j++)
                    {
                        // Any value other than exactly "1", such as "0", " 1" or an empty column,
                        // is read as not liked.
                        if (_GetStringInRow(j + 1, itemPreferenceEntries[i]) == "1")
                        {
                            currentCharacter.ItemPreferences.Add(m_itemList[j]);
                        }
                    }
                }
            }
        }
    }

    #endregion

    #region Global Helper Method

    /// <summary>
    /// Returns column colNum (1-based) of a '|'-separated row. A column starting with a quote
    /// returns the text up to the last quote in the remaining row. For example, column 2 of
    /// a|"b|c"|d is b|c, and column 3 of a|b|c is c.
    /// </summary>
    private String _GetStringInRow(int colNum, String row)
    {
        for (int i = 1; i < colNum; i++)
        {
            // When no separator is left, IndexOf returns -1 and the row is kept as is. A column
            // past the end therefore returns the last column.
            row = row.Substring(row.IndexOf('|') + 1);
        }

        if (row.Length > 0 && row[0] == '"')
        {
            // LastIndexOf searches the whole remaining row, so a later quoted column would be
            // included in this result.
            row = row.Substring(1, row.LastIndexOf('"') - 1);
            return row;
        }

        if (row.IndexOf('|') >= 0)
        {
            // This keeps only the text before the next separator; the last column has none and is
            // returned whole.
            row = row.Substring(0, row.IndexOf('|'));
        }

        return row;
    }

    private void DebugLogEditor(String log)
    {
    }

    private void DebugLogEditor(int log)
    {
    }

    #endregion

    #endregion
}
