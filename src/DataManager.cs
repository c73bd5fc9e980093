/*
 * Holds the game's save state in memory and keeps it in step with a database and two binary files
 * on disk. Three structs carry the state: Data has settings, currencies, equipped coffees and a
 * fallback clock stamp; ArrayData has per-character arrays, photos, inventory counts, table layout
 * and the sales log; PhotoData has a second bank of twenty photo slots per row. _Initialize fills
 * defaults and then calls _LoadData, which reads the photo file and then either moves an older
 * save file into DatabaseManager and deletes it, or loads from the database. After that, almost
 * every setter changes the in-memory field first and then writes the same value through
 * DatabaseManager.Instance when one exists. A new calendar day is detected in _SetDaysPlaying,
 * which resets daily flags, migrates by app version and copies the database file to a backup
 * folder.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Linq;
using System.Security.Cryptography;

using PRIRORA.Security;
using DamienG.Security.Cryptography;

/// <summary>
/// Acts as a singleton reached through Instance, which is set only when the Manager base runs
/// _Initialize; before that Instance is null.
/// </summary>
public class DataManager : Manager
{
    /// <summary>
    /// Byte capacity of every photo buffer. The byte SavePhoto rejects larger data, and the
    /// Texture2D SavePhoto lowers JPG quality until the encoding fits under it.
    /// </summary>
    public const int MAX_SPRITE_SIZE = 16384;
    /// <summary>
    /// Length of every per-character array, and the bound that _IsValidManIndex checks, so valid
    /// character indices are 0 to 33.
    /// </summary>
    public const int MAN_NUMBER = 34;
    /// <summary>
    /// Number of rows in the three sales-log arrays. SaveAreaLog always rewrites exactly this many
    /// rows.
    /// </summary>
    public const int MAX_LOG_COUNT = 300;
    public const int COSTUME_NUMBER = 1500;
    public const int COFFEE_NUMBER = 7;
    public const int THEME_NUMBER = 29;
    /// <summary>
    /// Bound for _IsValidItemIndex. itemCounts has five more entries than this, and an older save
    /// transfer reads those five as theme ownership.
    /// </summary>
    public const int ITEM_NUMBER = 169;
    /// <summary>
    /// Slots 0 to 19 of a character live in ArrayData. Slot numbers 20 to 39 refer to slots 0 to 19
    /// of the same row in PhotoData, so methods that take a slot index subtract this value to reach
    /// the second bank.
    /// </summary>
    public const int MAX_PHOTOS_PER_MAN = 20;

    /// <summary>
    /// File name of the older binary save. _LoadData moves it into the database and then deletes
    /// it.
    /// </summary>
    private const string FILE_NAME = "com.solrario.noticemesenpai.SaveData.bin";
    /// <summary>
    /// File name of the photo file that holds PhotoData. It is written even when the database is in
    /// use.
    /// </summary>
    private const string FILE_NAME_EXT = "com.solrario.noticemesenpai.Photos.bin";
    public const int EXT_PHOTOS_PER_MAN = 20;
    private const int SAVEDATA_VERSION = 1;

    /// <summary>
    /// Secret text mixed into the CRC32 input of redeem codes and into the SHA1 input of
    /// AppendStringToSave. Changing it invalidates every code and record hash made with the old
    /// text.
    /// </summary>
    private const string REDEEM_CODE_PASSWORD = "REDEEM_CODE_SECRET_PLACEHOLDER";

    // Device storage ("/sdcard" on the phone) lies in the sdcard/ folder of the save folder here.
    public static string SdcardPath { get { return Application.persistentDataPath + "/sdcard"; } }
    /// <summary>
    /// Backup folder used by _CreateSaveDataBackup and LoadSaveDataBackup. It holds a copy of the
    /// database file and a text file with the visit total at the time of that copy.
    /// </summary>
    private static string DEVICE_PATH { get { return SdcardPath + "/save data backup/Notice Me Senpai"; } }

    /// <summary>
    /// Scalar save values. Write and Read define the field order of its ISaveTool form, while
    /// _SaveData stores it as raw marshalled bytes. Adding, removing or reordering fields therefore
    /// changes both formats and makes older files read wrong.
    /// </summary>
    public struct Data: ILoadTool, ISaveTool
    {
        public bool bgmOn;
        public bool sfxOn;
        public bool hasDoneTutorial;
        public bool hasUpgradedCafe;
        public bool hasCompletedDailyRewards;

        /// <summary>
        /// SecureInt is assigned from int, compared with int and cast back to int in this file, so
        /// the currencies behave as plain ints in arithmetic while being held as SecureInt.
        /// </summary>
        public SecureInt coins;
        public SecureInt gems;

        public SecureInt coffeeEquip;
        public SecureInt coffeeEquip2;

        /// <summary>
        /// One fill level per equipped coffee slot. SaveCoffeeVolume updates them by slot index 0,
        /// 1 or 2.
        /// </summary>
        public float coffeeAmount;
        public float coffeeAmount2;

        public SecureInt themeEquip;
        /// <summary>
        /// Daily-reward day counter. -1 means no run has started: _SetDaysPlaying then forces a
        /// reward day. SetHasGotFirstReward sets 0, and each new calendar day adds one.
        /// </summary>
        public int daysPlaying;
        public SecureInt coffeeEquip3;
        public float coffeeAmount3;
        /// <summary>
        /// year through second form the fallback record of the last stamped time. They are used
        /// only when DatabaseManager has no parseable DATE_TIME string.
        /// </summary>
        public SecureInt year;
        public SecureInt month;
        public SecureInt day;
        public SecureInt hour;
        public SecureInt minute;
        public SecureInt second;

        /// <summary>
        /// Separate sales balances. Unlike coins and gems, they are decreased with clamping, so
        /// they never go below zero.
        /// </summary>
        public SecureInt salesCoins;
        public SecureInt salesGems;
        /// <summary>
        /// Read and written only through the BFVisit property. It is not part of Write, Read or any
        /// database call in this file.
        /// </summary>
        public int bfLastVisitNum;

        /// <summary>
        /// Default values for a new player: 1500 coins, coffee slot 0 holding coffee 0, the other
        /// two coffee slots empty (-1), and daysPlaying -1. The clock fields get the current time,
        /// so GetRecordedTime can build a valid DateTime before anything has been loaded.
        /// </summary>
        public void Init()
        {
            bgmOn = true;
            sfxOn = true;
            hasDoneTutorial = false;
            hasUpgradedCafe = false;
            hasCompletedDailyRewards = false;

            coins = 1500;
            gems = 0;

            coffeeEquip = 0;
            // -1 marks an empty coffee slot. GetEquippedCoffeeIndex leaves such a slot null.
            coffeeEquip2 = -1;
            coffeeAmount = 0f;
            coffeeAmount2 = 0f;

            themeEquip = 0;
            daysPlaying = -1;

            coffeeEquip3 = -1;
            coffeeAmount3 = 0f;
            bfLastVisitNum = 0;

            // Filling these fields matters. The DateTime constructor in GetRecordedTime throws if
            // month or day is zero, as they are in a default struct.
            DateTime myTime = DateTime.Now;
            year = myTime.Year;
            month = myTime.Month;
            day = myTime.Day;
            hour = myTime.Hour;
            minute = myTime.Minute;
            second = myTime.Second;
        }

        #region Serialize
        /// <summary>
        /// The field order written here is the binary layout, and Read must consume it in the same
        /// order. coffeeEquip3, coffeeAmount3 and bfLastVisitNum are not part of this layout.
        /// </summary>
        public void Write(BinaryWriter w)
        {
            SaveTool.Write(w, bgmOn);
            SaveTool.Write(w, sfxOn);
            SaveTool.Write(w, hasDoneTutorial);
            SaveTool.Write(w, hasUpgradedCafe);
            SaveTool.Write(w, hasCompletedDailyRewards);

            // SecureInt values are cast to int so the stream holds plain 32-bit integers, which
            // the SecureInt overloads of LoadTool.Read read back.
            SaveTool.Write(w, (int)coins);
            SaveTool.Write(w, (int)gems);

            SaveTool.Write(w, (int)coffeeEquip);
            SaveTool.Write(w, (int)coffeeEquip2);

            SaveTool.Write(w, coffeeAmount);
            SaveTool.Write(w, coffeeAmount2);

            SaveTool.Write(w, (int)themeEquip);
            SaveTool.Write(w, daysPlaying);

            // Writes .Value here rather than a cast. Both forms produce the int that Read's
            // SecureInt overload expects in this position.
            SaveTool.Write(w, year.Value);
            SaveTool.Write(w, month.Value);
            SaveTool.Write(w, day.Value);
            SaveTool.Write(w, hour.Value);
            SaveTool.Write(w, minute.Value);
            SaveTool.Write(w, second.Value);

            SaveTool.Write(w, (int)salesCoins);
            SaveTool.Write(w, (int)salesGems);
        }

        /// <summary>
        /// Mirror of Write. Each field is read in exactly the order Write emitted it, so any change
        /// to one method must be made to the other.
        /// </summary>
        public void Read(BinaryReader r)
        {
            LoadTool.Read(r, out bgmOn);
            LoadTool.Read(r, out sfxOn);
            LoadTool.Read(r, out hasDoneTutorial);
            LoadTool.Read(r, out hasUpgradedCafe);
            LoadTool.Read(r, out hasCompletedDailyRewards);

            LoadTool.Read(r, out coins);
            LoadTool.Read(r, out gems);

            LoadTool.Read(r, out coffeeEquip);
            LoadTool.Read(r, out coffeeEquip2);

            LoadTool.Read(r, out coffeeAmount);
            LoadTool.Read(r, out coffeeAmount2);

            LoadTool.Read(r, out themeEquip);
            LoadTool.Read(r, out daysPlaying);

            LoadTool.Read(r, out year);
            LoadTool.Read(r, out month);
            LoadTool.Read(r, out day);
            LoadTool.Read(r, out hour);
            LoadTool.Read(r, out minute);
            LoadTool.Read(r, out second);

            LoadTool.Read(r, out salesCoins);
            LoadTool.Read(r, out salesGems);
        }
        #endregion
    }

    /// <summary>
    /// Per-character and inventory arrays. Init must run before Read, because Read fills several
    /// arrays by ref and walks the per-character rows that Init allocated.
    /// </summary>
    public struct ArrayData : ILoadTool, ISaveTool
    {
        /// <summary>
        /// Indexed [character][slot][byte]. Each buffer is MAX_SPRITE_SIZE long, and only the first
        /// actualSizes[character][slot] bytes are the photo. A size of 0 marks an empty slot.
        /// </summary>
        public byte[][][] photoData;
        public int[][] actualSizes;

        /// <summary>
        /// Indexed [character][item], counting how often an item was used on that character.
        /// </summary>
        public int[][] itemUseCounts;

        public bool[] hasDoneHeartInteraction;

        public bool[] hasDoneHeartInteraction2;

        public bool[] hasDoneHeartCafe;

        /// <summary>
        /// Each of the five heartIntercationLastVisitCount arrays has its own getter/setter pair.
        /// The fifth is exposed as NewSLM hearts rather than a visit number.
        /// </summary>
        public int[] heartIntercationLastVisitCount;

        public int[] heartIntercationLastVisitCount2;

        public int[] heartIntercationLastVisitCount3;

        /// <summary>
        /// Allocated in Init but not read by any method in this file. Minigame completion is kept
        /// as bits of MINIGAME_COUNT in the database instead.
        /// </summary>
        public int[] hasMiniGame;

        /// <summary>
        /// Two entries per character, at 2*index and 2*index+1. Each is -1 for none, 0 to 19 for a
        /// main slot, or 20 to 39 for a PhotoData slot.
        /// </summary>
        public int[] favPhotoIndex; //favorite stuff

        public int[] costumeBodyIndex;
        public int[] costumeHeadIndex;
        public int[] costumeSpecialIndex;

        /// <summary>
        /// Values 0 to 3 are a chosen name. Adding 4 marks the character as not yet seen, so Init's
        /// 4 means "unseen, name 0". SaveNameIndex, SetToSeen and GetNameIndex keep the two
        /// meanings apart.
        /// </summary>
        public int[] nameIndex;

        /// <summary>
        /// These four strings and the two names below are padded by _PadString to fixed lengths
        /// (10, 50, 50, 50, 12 and 12). Get treats any value containing the run 0123456789 as
        /// unset.
        /// </summary>
        public string userID;
        public string screenName;
        public string token;
        public string tokenSecret;

        public string ownerName;
        public string cafeName;

        public int[] coffeeCounts;
        public int[] itemCounts;
        public int[] themeCounts;

        /// <summary>
        /// One entry per table: areaItems has an item index or -1 for an empty table, and areaChars
        /// has the character seated there.
        /// </summary>
        public int[] areaItems;
        public int[] areaChars;

        public int[] visitCounts;
        public int[] visitCountsTwo;
        public int[] charStates;
        public int[] charIntervals;
        public int[] charHeartSegments;
        public int[] charHeartSegments2;
        /// <summary>
        /// Values of 0 or less are reported as 1 by GetAutoPlayState, so 1 is the effective
        /// default.
        /// </summary>
        public int[] autoPlayState;
        public int[] autoPlayState2;

        public int[] costumeCounts;
        /// <summary>
        /// One 32-character digit string per character, with one digit per outfit slot, read by
        /// GetSpecialOutfitState. The summary above that method gives the meaning of the digits.
        /// </summary>
        public string[] costumeStates;

        public int[] areaItemsTwo;
        public int[] areaCharsTwo;

        /// <summary>
        /// 32 digit flags, one per large artwork index. A '1' unlocks that index in
        /// HasUnlockedBigCG when its special rule does not apply first.
        /// </summary>
        public string bigCGState;

        public int[] heartIntercationLastVisitCount4;
        public int[] heartIntercationLastVisitCount5;

        public int[] confessionHeartSegments;
        public bool[] confessionHasDone;

        /// <summary>
        /// Parallel log rows. A row with logChars -1 ends the list. logPayment carries coins as a
        /// negative number and gems as a positive number, so a single int holds both the currency
        /// and the amount.
        /// </summary>
        public int[] logItems;
        public int[] logChars;
        public int[] logPayment;

        /// <summary>
        /// Allocates every array at full size before any load, so loads and setters never meet a
        /// missing row. The photo buffers alone are 34 × 20 × 16384 = 11,141,120 bytes, each set to
        /// 0xff.
        /// </summary>
        public void Init()
        {
            photoData = new byte[MAN_NUMBER][][];
            actualSizes = new int[MAN_NUMBER][];
            itemUseCounts = new int[MAN_NUMBER][];

            favPhotoIndex = new int[MAN_NUMBER * 2];

            nameIndex = new int[MAN_NUMBER];

            hasDoneHeartInteraction = new bool[MAN_NUMBER];

            hasDoneHeartInteraction2 = new bool[MAN_NUMBER];

            heartIntercationLastVisitCount = new int[MAN_NUMBER];

            heartIntercationLastVisitCount2 = new int[MAN_NUMBER];

            hasMiniGame = new int[MAN_NUMBER];

            hasDoneHeartCafe = new bool[MAN_NUMBER];
            costumeBodyIndex = new int[MAN_NUMBER];
            costumeHeadIndex = new int[MAN_NUMBER];
            costumeSpecialIndex = new int[MAN_NUMBER];

            visitCounts = new int[MAN_NUMBER];
            visitCountsTwo = new int[MAN_NUMBER];
            charStates = new int[MAN_NUMBER];
            charIntervals = new int[MAN_NUMBER];
            charHeartSegments = new int[MAN_NUMBER];
            autoPlayState = new int[MAN_NUMBER];
            autoPlayState2 = new int[MAN_NUMBER];
            charHeartSegments2 = new int[MAN_NUMBER];
            costumeStates = new string[MAN_NUMBER];
            // 32 zeros: no large artwork is unlocked by flag.
            bigCGState = "00000000000000000000000000000000";
            heartIntercationLastVisitCount3 = new int[MAN_NUMBER];
            heartIntercationLastVisitCount4 = new int[MAN_NUMBER];
            heartIntercationLastVisitCount5 = new int[MAN_NUMBER];

            confessionHeartSegments = new int[MAN_NUMBER];
            confessionHasDone = new bool[MAN_NUMBER];

            logItems = new int[MAX_LOG_COUNT];
            logChars = new int[MAX_LOG_COUNT];
            // -1 in every character entry makes LoadAreaLog stop at row 0 and return an empty list
            // for a new save.
            for(int i = 0; i < logChars.Length; ++i)
            {
                logChars[i] = -1;
            }
            logPayment = new int[MAX_LOG_COUNT];

            for (int manIndex = 0; manIndex < MAN_NUMBER; ++manIndex)
            {
                // 4 means not seen yet, with name choice 0 (see nameIndex).
                nameIndex[manIndex] = 4;
                hasDoneHeartInteraction[manIndex] = false;
                hasDoneHeartInteraction2[manIndex] = false;
                costumeBodyIndex[manIndex] = 0;
                costumeHeadIndex[manIndex] = 0;
                costumeSpecialIndex[manIndex] = 0;
                autoPlayState[manIndex] = 1;
                autoPlayState2[manIndex] = 1;
                // 32 zeros, so every outfit slot starts hidden. Slot 1 still reads as unlocked
                // through the special case in GetSpecialOutfitState.
                costumeStates[manIndex] = "00000000000000000000000000000000";
                confessionHasDone[manIndex] = false;

                photoData[manIndex] = new byte[MAX_PHOTOS_PER_MAN][];
                actualSizes[manIndex] = new int[MAX_PHOTOS_PER_MAN];
                itemUseCounts[manIndex] = new int[ITEM_NUMBER];

                for (int photoIndex = 0; photoIndex < MAX_PHOTOS_PER_MAN; ++photoIndex)
                {
                    // Buffers are allocated at full capacity, because Write always emits exactly
                    // MAX_SPRITE_SIZE bytes per slot whatever the photo's real size.
                    photoData[manIndex][photoIndex] = new byte[MAX_SPRITE_SIZE];
                    for (int i = 0; i < MAX_SPRITE_SIZE; i++)
                        photoData[manIndex][photoIndex][i] = 0xff;
                }

                // Both favourites of each character start as none.
                favPhotoIndex[manIndex * 2] = -1;
                favPhotoIndex[(manIndex * 2) + 1] = -1;
                
            }


            // Each string's length equals its _PadString target, so the fixed-length layout holds
            // even before Save is called. The digit run makes Get report these as empty.
            userID = "0123456789";
            screenName = "01234567890123456789012345678901234567890123456789";
            token = "01234567890123456789012345678901234567890123456789";
            tokenSecret = "01234567890123456789012345678901234567890123456789";
            ownerName = "012345678912";
            cafeName = "012345678912";
            coffeeCounts = new int[COFFEE_NUMBER];
            themeCounts = new int[THEME_NUMBER];
            // The first theme is owned from the start.
            themeCounts[0] = 1;
            // The five extra entries after ITEM_NUMBER are not item counts. When an older save is
            // transferred, _CopyStructsToDatabase copies them into themeCounts 0 to 4, so setting
            // index ITEM_NUMBER to 1 matches themeCounts[0] = 1.
            itemCounts = new int[ITEM_NUMBER + 5];
            itemCounts[ITEM_NUMBER] = 1;
            costumeCounts = new int[COSTUME_NUMBER];

            // Fourteen tables, the count that SaveArea, GetArea and _CopyStructsToDatabase also
            // use.
            int numOfTables = 14;

            areaItems = new int[numOfTables];
            for(int i = 0; i < areaItems.Length; ++i)
            {
                areaItems[i] = -1;
            }

            areaChars = new int[numOfTables];
            for(int i = 0; i < areaChars.Length; ++i)
            {
                areaChars[i] = -1;
            }

            // Seven more areas, addressed as indices 14 to 20 by SaveArea and GetArea when the
            // cafe uses 21 areas.
            areaItemsTwo = new int[7];
            for(int i = 0; i < areaItemsTwo.Length; ++i)
            {
                areaItemsTwo[i] = -1;
            }

            areaCharsTwo = new int[7];
            for(int i = 0; i < areaCharsTwo.Length; ++i)
            {
                areaCharsTwo[i] = -1;
            }
        }

        #region Serialize

        /// <summary>
        /// For each character it writes photo sizes, item use counts, all twenty full-size photo
        /// buffers, both favourites, name index, state and interval; then the strings and the
        /// inventory, table, visit and log arrays. Other arrays such as costume states, hearts and
        /// visitCountsTwo are not in this file format.
        /// </summary>
        public void Write(BinaryWriter w)
        {
            for (int manIndex = 0; manIndex < MAN_NUMBER; ++manIndex)
            {
                SaveTool.Write(w, actualSizes[manIndex]);
                SaveTool.Write(w, itemUseCounts[manIndex]);
                for (int subPhotoIndex = 0; subPhotoIndex < MAX_PHOTOS_PER_MAN; ++subPhotoIndex)
                {
                    // Always writes the whole buffer, not just actualSizes bytes, so each
                    // character block has the same length and Read can take fixed-size chunks.
                    SaveTool.Write(w, photoData[manIndex][subPhotoIndex], 0, MAX_SPRITE_SIZE);
                }

                int toConvert = manIndex;

                SaveTool.Write(w, favPhotoIndex[toConvert * 2]);
                SaveTool.Write(w, favPhotoIndex[(toConvert * 2) + 1]);
                SaveTool.Write(w, nameIndex[manIndex]);
                SaveTool.Write(w, charStates[manIndex]);
                SaveTool.Write(w, charIntervals[manIndex]);
            }

            SaveTool.Write(w, userID);
            SaveTool.Write(w, screenName);
            SaveTool.Write(w, token);
            SaveTool.Write(w, tokenSecret);
            SaveTool.Write(w, ownerName);
            SaveTool.Write(w, cafeName);
            SaveTool.Write(w, coffeeCounts);
            SaveTool.Write(w, itemCounts);
            SaveTool.Write(w, areaItems);
            SaveTool.Write(w, areaChars);
            SaveTool.Write(w, visitCounts);

            SaveTool.Write(w, logItems);
            SaveTool.Write(w, logChars);
            SaveTool.Write(w, logPayment);
        }

        /// <summary>
        /// Mirror of Write. The per-character block must be read in the same order, and the arrays
        /// passed by ref are the ones Init allocated before _LoadData runs.
        /// </summary>
        public void Read(BinaryReader r)
        {
            for (int manIndex = 0; manIndex < MAN_NUMBER; ++manIndex)
            {
                LoadTool.Read(r, ref actualSizes[manIndex]);
                LoadTool.Read(r, ref itemUseCounts[manIndex]);

                for (int subPhotoIndex = 0; subPhotoIndex < MAX_PHOTOS_PER_MAN; ++subPhotoIndex)
                {
                    // Reads exactly MAX_SPRITE_SIZE bytes per slot, matching the full-buffer
                    // writes in Write.
                    LoadTool.Read(r, out photoData[manIndex][subPhotoIndex], MAX_SPRITE_SIZE);
                }

                int toConvert = manIndex;

                LoadTool.Read(r, out favPhotoIndex[toConvert * 2]);
                LoadTool.Read(r, out favPhotoIndex[(toConvert * 2) + 1]);
                LoadTool.Read(r, out nameIndex[manIndex]);
                LoadTool.Read(r, out charStates[manIndex]);
                LoadTool.Read(r, out charIntervals[manIndex]);
            }

            LoadTool.Read(r, out userID);
            LoadTool.Read(r, out screenName);
            LoadTool.Read(r, out token);
            LoadTool.Read(r, out tokenSecret);
            LoadTool.Read(r, out ownerName);
            LoadTool.Read(r, out cafeName);
            LoadTool.Read(r, ref coffeeCounts);
            LoadTool.Read(r, ref itemCounts);
            LoadTool.Read(r, ref areaItems);
            LoadTool.Read(r, ref areaChars);
            LoadTool.Read(r, ref visitCounts);

            LoadTool.Read(r, ref logItems);
            LoadTool.Read(r, ref logChars);
            LoadTool.Read(r, ref logPayment);
        }

        #endregion
    }

    /// <summary>
    /// Second bank of photo slots, addressed from outside as slot numbers 20 to 39. It is stored
    /// only in the photo file and is not sent to the database by any method here.
    /// </summary>
    public struct PhotoData : ILoadTool, ISaveTool
    {
        public byte[][][] photoData;
        public int[][] actualSizes;
        public void Init()
        {
            // 50 rows, more than MAN_NUMBER. Most callers still guard the character index with
            // _IsValidManIndex, so rows 34 to 49 are allocated and written to disk but reached
            // only through _DeletePhotoExt.
            photoData = new byte[50][][];
            actualSizes = new int[50][];
            // Together the rows take 50 × 20 × 16384 = 16,384,000 bytes of buffer, all preset to
            // 0xff like the main bank.
            for (int manIndex = 0; manIndex < 50; ++manIndex)
            {
                photoData[manIndex] = new byte[MAX_PHOTOS_PER_MAN][];
                actualSizes[manIndex] = new int[MAX_PHOTOS_PER_MAN];

                for (int photoIndex = 0; photoIndex < MAX_PHOTOS_PER_MAN; ++photoIndex)
                {
                    photoData[manIndex][photoIndex] = new byte[MAX_SPRITE_SIZE];
                    for (int i = 0; i < MAX_SPRITE_SIZE; i++)
                        photoData[manIndex][photoIndex][i] = 0xff;
                }

            }

        }
        /// <summary>
        /// For each of the 50 rows it writes the size array and then twenty full-size buffers, so
        /// the photo file has the same length on every save.
        /// </summary>
        public void Write(BinaryWriter w)
        {
            for (int manIndex = 0; manIndex < 50; ++manIndex)
            {
                SaveTool.Write(w, actualSizes[manIndex]);
                for (int subPhotoIndex = 0; subPhotoIndex < MAX_PHOTOS_PER_MAN; ++subPhotoIndex)
                {
                    SaveTool.Write(w, photoData[manIndex][subPhotoIndex], 0, MAX_SPRITE_SIZE);
                }
            }
        }

        /// <summary>
        /// Mirror of Write. It assumes Init allocated the size arrays passed by ref and that the
        /// file was written with the same 50 × 20 layout.
        /// </summary>
        public void Read(BinaryReader r)
        {
            for (int manIndex = 0; manIndex < 50; ++manIndex)
            {
                LoadTool.Read(r, ref actualSizes[manIndex]);

                for (int subPhotoIndex = 0; subPhotoIndex < MAX_PHOTOS_PER_MAN; ++subPhotoIndex)
                {
                    LoadTool.Read(r, out photoData[manIndex][subPhotoIndex], MAX_SPRITE_SIZE);
                }

            }
        }
    }

    // Outfit slot of GetSpecialOutfitState; TanabataScene writes the wish to slot 0.
    public enum SpecialOutfitCheck
    {
        TANABATA = 0
    }

    // Values of Character.InterestLevel (0..4).
    public enum InterestGroups
    {
        LIKE_4 = 3,
        LOVE_5 = 4
    }

    /// <summary>
    /// Keys for the generic Get and Save switches. ClothingCount and Size have no case in either,
    /// so Get returns false for them and Save ignores them.
    /// </summary>
    public enum DataID
    {
        BGM_On,
        SFX_On,
        Coins,
        Gems,
        HasDoneTutorial,
        HasUpgradedCafe,
        ClothingCount,
        TwitUserID,
        TwitScreenName,
        TwitToken,
        TwitTokenSecret,
        PlayerName,
        CafeName,
        SalesCoins,
        SalesGems,
        Size
    }

    /// <summary>
    /// Set at the end of _Initialize and reported by _HasInitialized. It stays false if _LoadData
    /// throws.
    /// </summary>
    private bool m_hasInitialized;

    /// <summary>
    /// The live copies of the three structs. Because they are structs, the setters below must
    /// assign through these fields directly, not through a local copy, for changes to stick.
    /// </summary>
    private Data s_data = new Data();
    private ArrayData s_arrayData = new ArrayData();
    private PhotoData s_photoData = new PhotoData();

    public DataManager()
    {
    }

    private static DataManager s_instance = null;
    public static DataManager Instance { get { return s_instance; } }

    #region Initialize
    /// <summary>
    /// The order matters. The structs are reset and Init allocates every array first, so _LoadData
    /// has buffers to read into; if nothing is found, these defaults remain the state of a new
    /// game.
    /// </summary>
    protected override void _Initialize(params object[] param)
    {
        s_instance = this;
        s_data = new Data(); //set to default
        s_arrayData = new ArrayData();
        s_photoData = new PhotoData();

        s_data.Init();
        s_arrayData.Init();
        s_photoData.Init();

        _LoadData(ref s_data, ref s_arrayData);
        m_hasInitialized = true;
    }

    protected override bool _HasInitialized()
    {
        return m_hasInitialized;
    }
    #endregion

    /// <summary>
    /// Before the tutorial is finished, it saves only at two tutorial states, and it first stores
    /// five newlines as the player name, which Save pads to twelve characters. After the tutorial
    /// it always saves. While DatabaseManager exists, _SaveData writes only the photo file.
    /// </summary>
    public void SaveToDevice()
    {
        if(!s_data.hasDoneTutorial)
        {
            if (GameParam.CurrentTutorialState == GameParam.TutorialState.SUSPEND_GAME_TEXT
               || GameParam.CurrentTutorialState == GameParam.TutorialState.DONE)
            {
                Save(DataID.PlayerName, "\n\n\n\n\n");
                _SaveData(_Dir);
            }
        }
        else
        {
            _SaveData(_Dir);
        }
    }

    public void SalesIncreaseCoins(int val)
    {
        // SecureInt arithmetic with an int. The updated total is then pushed through Save so the
        // database copy matches.
        s_data.salesCoins += val;
        Save(DataID.SalesCoins, s_data.salesCoins.Value);
    }

    public void SalesIncreaseGems(int val)
    {
        s_data.salesGems += val;
        Save(DataID.SalesGems, s_data.salesGems.Value);
    }

    /// <summary>
    /// Clamps instead of refusing. For example, a balance of 30 with val 50 takes away 30 and
    /// leaves 0.
    /// </summary>
    public void SalesDecreaseCoins(int val)
    {
        if (s_data.salesCoins < val)
        {
            val = s_data.salesCoins;
        }
        s_data.salesCoins -= val;
        Save(DataID.SalesCoins, s_data.salesCoins.Value);
    }

    public void SalesDecreaseGems(int val)
    {
        if (s_data.salesGems < val)
        {
            val = s_data.salesGems;
        }
        s_data.salesGems -= val;
        Save(DataID.SalesGems, s_data.salesGems.Value);
    }

    public void IncreaseCoins(int val)
    {
        s_data.coins += val;
        Save(DataID.Coins, s_data.coins.Value);
    }

    public void IncreaseGems(int val)
    {
        s_data.gems += val;
        Save(DataID.Gems, s_data.gems.Value);
    }

    /// <summary>
    /// Unlike SalesDecreaseCoins, this leaves the balance unchanged when it is too low, and gives
    /// the caller no signal. With 40 coins, DecreaseCoins(50) does nothing.
    /// </summary>
    public void DecreaseCoins(int val)
    {
        if (s_data.coins < val)
            return;

        s_data.coins -= val;
        Save(DataID.Coins, s_data.coins.Value);
    }

    public void DecreaseGems(int val)
    {
        if (s_data.gems < val)
            return;

        s_data.gems -= val;
        Save(DataID.Gems, s_data.gems.Value);
    }

    /// <summary>
    /// True when the clock now reads earlier than the last recorded stamp. Timestamp setters use it
    /// to refuse writes after the clock was turned back. Cheat builds never report it.
    /// </summary>
    public bool IsTimeNegative()
    {
        if(GameParam.IsCheatBuild)
        {
            return false;
        }

        return GetTimeDifference().TotalSeconds < 0;
    }

    public TimeSpan GetTimeDifference()
    {
        return DateTime.Now.Subtract(GetRecordedTime());
    }

    /// <summary>
    /// Prefers the DATE_TIME string from the database, written by SetTimeStamp with
    /// DateTime.ToString and parsed here with DateTime.TryParse, both in the current culture. If it
    /// is missing or unparseable, it falls back to the six clock fields in Data.
    /// </summary>
    public DateTime GetRecordedTime()
    {
        string timeStamp = string.Empty;
        if (DatabaseManager.Instance != null)
        {
            timeStamp = DatabaseManager.Instance.GetStringValue(DatabaseManager.StringID.DATE_TIME);
        }

        if (!string.IsNullOrEmpty(timeStamp))
        {
            DateTime myTime = new DateTime();
            if (DateTime.TryParse(timeStamp, out myTime))
            {
                return myTime;
            }
        }

        // Needs valid field values. Init and loaded saves provide them, but a zero month or day
        // would make this constructor throw ArgumentOutOfRangeException.
        return new DateTime(s_data.year, s_data.month, s_data.day,
                            s_data.hour, s_data.minute, s_data.second);
    }

    /// <summary>
    /// Without isOverride, the stamp is refused when the clock has gone backwards, and also when
    /// the last database stamp is less than five minutes old. For example, with a stamp of 10:00, a
    /// call at 10:03 is skipped and a call at 10:06 stores the new time. isOverride skips both
    /// checks.
    /// </summary>
    public void SetTimeStamp(bool isOverride = false)
    {
        if(!isOverride)
        {
            if (IsTimeNegative() && !GameParam.IsCheatBuild)
            {
                Debug.LogWarning("Your clock has reversed since your last play session. The game will not update until: " + GetRecordedTime().ToString());
                return;
            }

            string timeStamp = string.Empty;

            if (DatabaseManager.Instance != null)
            {
                timeStamp = DatabaseManager.Instance.GetStringValue(DatabaseManager.StringID.DATE_TIME);

                if (!string.IsNullOrEmpty(timeStamp))
                {
                    TimeSpan timeDiff = GetTimeDifference();


                    if (timeDiff.TotalMinutes < 5 && !GameParam.IsCheatBuild)
                    {
                        Debug.Log("time less than 5 minutes not saving time");
                        return;
                    }
                }
            }
        }
        

        DateTime myTime = DateTime.Now;


        // Where the time goes depends on whether DatabaseManager exists: the database string, or
        // the Data fields used by GetRecordedTime's fallback.
        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.SetStringValue(DatabaseManager.StringID.DATE_TIME, myTime.ToString());
        }
        else
        {
            s_data.year = myTime.Year;
            s_data.month = myTime.Month;
            s_data.day = myTime.Day;
            s_data.hour = myTime.Hour;
            s_data.minute = myTime.Minute;
            s_data.second = myTime.Second;
        }
    }

    /// <summary>
    /// Indices from 0 up to and including THEME_NUMBER pass this check. The value is stored in
    /// memory and written to the database.
    /// </summary>
    public void SetEquippedTheme(int themeIndex)
    {
        if (themeIndex < 0 || themeIndex > THEME_NUMBER)
            return;

        s_data.themeEquip = themeIndex;
        DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.THEME_EQUIP_INDEX, s_data.themeEquip);
    }

    public int GetEquippedTheme()
    {
        return s_data.themeEquip;
    }

    /// <summary>
    /// Without a database nothing changes, not even the in-memory value. Slot indices other than 0,
    /// 1 and 2 are ignored.
    /// </summary>
    public void SaveCoffeeVolume(int coffeeIndex, float volume)
    {
        if (DatabaseManager.Instance == null)
        {
            return;
        }

        if (coffeeIndex == 0)
        {
            s_data.coffeeAmount = volume;
            DatabaseManager.Instance.SetFloatValue(DatabaseManager.FloatingID.COFFEE_EQUIP_AMOUNT_1,
                s_data.coffeeAmount);
        }
        else if (coffeeIndex == 1)
        {
            s_data.coffeeAmount2 = volume;
            DatabaseManager.Instance.SetFloatValue(DatabaseManager.FloatingID.COFFEE_EQUIP_AMOUNT_2,
                s_data.coffeeAmount2);
        }
        else if (coffeeIndex == 2)
        {
            s_data.coffeeAmount3 = volume;
            DatabaseManager.Instance.SetFloatValue(DatabaseManager.FloatingID.COFFEE_EQUIP_AMOUNT_3,
                s_data.coffeeAmount3);
        }
    }

    /// <summary>
    /// Slot indices other than 0 to 2 read as an empty volume of 0.
    /// </summary>
    public float GetCoffeeVolume(int coffeeIndex)
    {
        if (coffeeIndex == 0)
        {
            return s_data.coffeeAmount;
        }

        if (coffeeIndex == 1)
        {
            return s_data.coffeeAmount2;
        }

        if (coffeeIndex == 2)
        {
            return s_data.coffeeAmount3;
        }

        return 0f;
    }

    public int GetSenpaiLastVisitNum(int charIndex)
    {
        if (_IsValidManIndex(charIndex) == false)
            return 0;

        return s_arrayData.heartIntercationLastVisitCount[charIndex];
    }

    /// <summary>
    /// SetCharDataTwo takes six per-character values at once. This setter and its siblings
    /// therefore resend all six from memory, so the in-memory arrays must stay current for every
    /// field the call carries.
    /// </summary>
    public void SetSenpaiLastVisitNum(int charIndex, int newLastVisitNum)
    {
        if (_IsValidManIndex(charIndex) == false)
            return;

        s_arrayData.heartIntercationLastVisitCount[charIndex] = newLastVisitNum;
        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.SetCharDataTwo(charIndex,
                                                 s_arrayData.hasDoneHeartCafe[charIndex],
                                                 s_arrayData.hasDoneHeartInteraction[charIndex],
                                                 s_arrayData.visitCountsTwo[charIndex],
                                                 s_arrayData.charHeartSegments[charIndex],
                                                 s_arrayData.heartIntercationLastVisitCount[charIndex],
                                                 s_arrayData.charHeartSegments2[charIndex]);
        }
    }

    /// <summary>
    /// MINIGAME_COUNT is a bit set where game 0 is 1, game 1 is 2 and game 2 is 4. Higher bits are
    /// removed by subtraction before comparing with 2^gameIndex. For a stored 5 (4+1): game 0 gives
    /// 5−4=1 ≥ 1, true; game 1 gives 1 &lt; 2, false; game 2 gives 5 ≥ 4, true. This works for
    /// stored values up to 7.
    /// </summary>
    public bool HasDoneMiniGame(int gameIndex)
    {
        int intResult = DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.MINIGAME_COUNT);

        int tempIntResult = intResult;

        if (gameIndex < 2)
        {
            // remove first four
            if (intResult >= 4)
            {
                tempIntResult -= 4;
            }
        }


        if (gameIndex < 1)
        {
            // remove first two
            if (tempIntResult >= 2)
            {
                tempIntResult -= 2;
            }
        }


        // 2^gameIndex through Mathf.Pow, cast back to int: 1, 2 or 4 for games 0 to 2.
        int thresholdValue = (int)Mathf.Pow(2, gameIndex);

        return (tempIntResult >= thresholdValue);
    }

    /// <summary>
    /// Same decoding as HasDoneMiniGame. The bit is added only when it is clear and removed only
    /// when it is set, so repeated calls leave the value unchanged. For a stored 2, marking game 0
    /// done strips the 2, sees 0 &lt; 1 and writes 3.
    /// </summary>
    public void SetHasDoneMiniGame(int gameIndex, bool hasDone)
    {
        // Only games 0 to 2 are encoded in this three-bit value, so other indices are ignored.
        if (gameIndex < 0 || gameIndex > 2)
        {
            return;
        }

        int intResult = DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.MINIGAME_COUNT);

        int tempIntResult = intResult;

        if (gameIndex < 2)
        {
            // remove first four
            if (intResult >= 4)
            {
                tempIntResult -= 4;
            }
        }


        if (gameIndex < 1)
        {
            // remove first two
            if (tempIntResult >= 2)
            {
                tempIntResult -= 2;
            }
        }


        int thresholdValue = (int)Mathf.Pow(2, gameIndex);

        if (hasDone && tempIntResult < thresholdValue)
        {
            intResult += thresholdValue;
        }
        else if (!hasDone && tempIntResult >= thresholdValue)
        {
            intResult -= thresholdValue;
        }

        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.MINIGAME_COUNT, intResult);
        }
    }


    public int GetSecondSenpaiLastVisitNum(int charIndex)
    {
        if (_IsValidManIndex(charIndex) == false)
            return 0;

        return s_arrayData.heartIntercationLastVisitCount2[charIndex];
    }

    public void SetSecondSenpaiLastVisitNum(int charIndex, int newLastVisitNum)
    {
        if (_IsValidManIndex(charIndex) == false)
            return;

        // This list writes only its own value to the database, unlike the first list, which
        // resends six values through SetCharDataTwo.
        s_arrayData.heartIntercationLastVisitCount2[charIndex] = newLastVisitNum;
        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.SetSecondSenpaiLastVisitNum(charIndex, s_arrayData.heartIntercationLastVisitCount2[charIndex]);
        }
    }

    public int GetHalloweenSenpaiLastVisitNum(int charIndex)
    {
        if (_IsValidManIndex(charIndex) == false)
            return 0;

        return s_arrayData.heartIntercationLastVisitCount3[charIndex];
    }

    public void SetHalloweenSenpaiLastVisitNum(int charIndex, int newLastVisitNum)
    {
        if (_IsValidManIndex(charIndex) == false)
            return;

        s_arrayData.heartIntercationLastVisitCount3[charIndex] = newLastVisitNum;
        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.SetHalloweenSenpaiLastVisitNum(charIndex, s_arrayData.heartIntercationLastVisitCount3[charIndex]);
        }
    }

    public int GetNewSLMSenpaiLastVisitNum(int charIndex)
    {
        if (_IsValidManIndex(charIndex) == false)
            return 0;

        return s_arrayData.heartIntercationLastVisitCount4[charIndex];
    }

    public void SetNewSLMSenpaiLastVisitNum(int charIndex, int newLastVisitNum)
    {
        if (_IsValidManIndex(charIndex) == false)
            return;

        s_arrayData.heartIntercationLastVisitCount4[charIndex] = newLastVisitNum;
        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.SetNewSLMSenpaiLastVisitNum(charIndex, s_arrayData.heartIntercationLastVisitCount4[charIndex]);
        }
    }

    public int GetNewSLMSenpaiHearts(int charIndex)
    {
        if (_IsValidManIndex(charIndex) == false)
            return 0;

        // Reads the fifth last-visit array, which this getter and its setter use as a heart count.
        return s_arrayData.heartIntercationLastVisitCount5[charIndex];
    }

    public void SetNewSLMSenpaiHearts(int charIndex, int newHearts)
    {
        if (_IsValidManIndex(charIndex) == false)
            return;

        s_arrayData.heartIntercationLastVisitCount5[charIndex] = newHearts;
        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.SetNewSLMSenpaiHearts(charIndex, s_arrayData.heartIntercationLastVisitCount5[charIndex]);
        }
    }

    public int GetConfessionHearts(int charIndex)
    {
        if (_IsValidManIndex(charIndex) == false)
            return 0;

        return s_arrayData.confessionHeartSegments[charIndex];
    }

    public void SetConfessionHearts(int charIndex, int newHearts)
    {
        if (_IsValidManIndex(charIndex) == false)
            return;

        s_arrayData.confessionHeartSegments[charIndex] = newHearts;
        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.SetConfessionHearts(charIndex, s_arrayData.confessionHeartSegments[charIndex]);
        }
    }

    public int GetSecondSenpaiHeartSegments(int charIndex)
    {
        if (_IsValidManIndex(charIndex) == false)
            return 0;

        return s_arrayData.charHeartSegments2[charIndex];
    }

    public void SetSecondSenpaiHeartSegments(int charIndex, int newHeartSegments)
    {
        if (_IsValidManIndex(charIndex) == false)
            return;

        // Clamped to 1..21 before storing, so 0 is stored as 1 and 25 as 21. The getter therefore
        // returns 0 only for an invalid index.
        s_arrayData.charHeartSegments2[charIndex] = Mathf.Clamp(newHeartSegments, 1, 21);
        //db
        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.SetCharDataTwo(charIndex,
                                                 s_arrayData.hasDoneHeartCafe[charIndex],
                                                 s_arrayData.hasDoneHeartInteraction[charIndex],
                                                 s_arrayData.visitCountsTwo[charIndex],
                                                 s_arrayData.charHeartSegments[charIndex],
                                                 s_arrayData.heartIntercationLastVisitCount[charIndex],
                                                 s_arrayData.charHeartSegments2[charIndex]);
        }
    }

    public int GetSenpaiHeartSegments(int charIndex)
    {
        if (_IsValidManIndex(charIndex) == false)
            return 0;

        return s_arrayData.charHeartSegments[charIndex];
    }

    public void SetSenpaiHeartSegments(int charIndex, int newHeartSegments)
    {
        if (_IsValidManIndex(charIndex) == false)
            return;

        s_arrayData.charHeartSegments[charIndex] = Mathf.Clamp(newHeartSegments, 1, 21);
        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.SetCharDataTwo(charIndex,
                                                 s_arrayData.hasDoneHeartCafe[charIndex],
                                                 s_arrayData.hasDoneHeartInteraction[charIndex],
                                                 s_arrayData.visitCountsTwo[charIndex],
                                                 s_arrayData.charHeartSegments[charIndex],
                                                 s_arrayData.heartIntercationLastVisitCount[charIndex],
                                                 s_arrayData.charHeartSegments2[charIndex]);
        }
    }

    /// <summary>
    /// An out-of-range index reads as already done, so callers that check before awarding a heart
    /// award nothing for it.
    /// </summary>
    public bool HasSenpaiInteractionHeart(int charIndex)
    {
        if (_IsValidManIndex(charIndex) == false)
            return true;

        return s_arrayData.hasDoneHeartInteraction[charIndex];
    }

    public void SetSenpaiInteractionHeart(int charIndex, bool hasInteracted)
    {
        if (_IsValidManIndex(charIndex) == false)
            return;

        s_arrayData.hasDoneHeartInteraction[charIndex] = hasInteracted;
        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.SetCharDataTwo(charIndex,
                                                 s_arrayData.hasDoneHeartCafe[charIndex],
                                                 s_arrayData.hasDoneHeartInteraction[charIndex],
                                                 s_arrayData.visitCountsTwo[charIndex],
                                                 s_arrayData.charHeartSegments[charIndex],
                                                 s_arrayData.heartIntercationLastVisitCount[charIndex],
                                                 s_arrayData.charHeartSegments2[charIndex]);
        }
    }

    public bool HasSecondSenpaiInteractionHeart(int charIndex)
    {
        if (_IsValidManIndex(charIndex) == false)
            return true;

        return s_arrayData.hasDoneHeartInteraction2[charIndex];
    }

    public void SetSecondSenpaiInteractionHeart(int charIndex, bool hasInteracted)
    {
        if (_IsValidManIndex(charIndex) == false)
            return;

        s_arrayData.hasDoneHeartInteraction2[charIndex] = hasInteracted;
        if (DatabaseManager.Instance != null)
        {
            // The second interaction flag goes through its own database call, not SetCharDataTwo.
            DatabaseManager.Instance.SetInteractionHeartTwo(charIndex, hasInteracted);
        }
    }

    public bool HasDoneConfession(int charIndex)
    {
        if (_IsValidManIndex(charIndex) == false)
            return true;

        return s_arrayData.confessionHasDone[charIndex];
    }

    public void SetHasDoneConfession(int charIndex, bool hasConfessed)
    {
        if (_IsValidManIndex(charIndex) == false)
            return;

        s_arrayData.confessionHasDone[charIndex] = hasConfessed;
        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.SetConfessionHasDone(charIndex, hasConfessed);
        }
    }

    public bool HasSenpaiInteractionCafe(int charIndex)
    {
        if (_IsValidManIndex(charIndex) == false)
            return true;

        return s_arrayData.hasDoneHeartCafe[charIndex];
    }

    public void SetSenpaiInteractionCafe(int charIndex, bool hasInteracted)
    {
        if (_IsValidManIndex(charIndex) == false)
            return;

        s_arrayData.hasDoneHeartCafe[charIndex] = hasInteracted;
        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.SetCharDataTwo(charIndex,
                                                 s_arrayData.hasDoneHeartCafe[charIndex],
                                                 s_arrayData.hasDoneHeartInteraction[charIndex],
                                                 s_arrayData.visitCountsTwo[charIndex],
                                                 s_arrayData.charHeartSegments[charIndex],
                                                 s_arrayData.heartIntercationLastVisitCount[charIndex],
                                                 s_arrayData.charHeartSegments2[charIndex]);
        }
    }

    public int GetSenpaiSecondVisitCount(int charIndex)
    {
        if (_IsValidManIndex(charIndex) == false)
            return 0;

        // Cheat builds report 999 second visits regardless of the stored count.
        if (GameParam.IsCheatBuild)
        {
            return 999;
        }

        return s_arrayData.visitCountsTwo[charIndex];
    }

    public void SetSenpaiSecondVisitCount(int charIndex, int newCount)
    {
        if (_IsValidManIndex(charIndex) == false)
            return;

        s_arrayData.visitCountsTwo[charIndex] = newCount;
        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.SetCharDataTwo(charIndex,
                                                 s_arrayData.hasDoneHeartCafe[charIndex],
                                                 s_arrayData.hasDoneHeartInteraction[charIndex],
                                                 s_arrayData.visitCountsTwo[charIndex],
                                                 s_arrayData.charHeartSegments[charIndex],
                                                 s_arrayData.heartIntercationLastVisitCount[charIndex],
                                                 s_arrayData.charHeartSegments2[charIndex]);
        }
    }

    /// <summary>
    /// Whole hours since the character's last stamp, with the fraction cut off. 11.9 hours gives 11
    /// and returns true, 12.0 gives false. A stamp in the future gives a negative value and also
    /// returns true.
    /// </summary>
    public bool IsSenpaiConsecutiveInteractionPlayer(int charIndex)
    {
        if (_IsValidManIndex(charIndex) == false)
            return false;

        DateTime lastInteractTime = DatabaseManager.Instance.GetCharTimeStamp(charIndex);
        TimeSpan timeDiff = DateTime.Now.Subtract(lastInteractTime);

        int totalHours = (int)timeDiff.TotalHours;
        return (totalHours < 12);
    }

    /// <summary>
    /// Refused when the clock has gone backwards, so a turned-back clock cannot set a stamp that
    /// makes later intervals look longer.
    /// </summary>
    public void SetSenpaiInteractionTimeStamp(int charIndex)
    {
        if (_IsValidManIndex(charIndex) == false || IsTimeNegative())
            return;

        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.SetCharTimeStamp(charIndex, DateTime.Now);
        }
    }

    public bool IsSecondSenpaiConsecutiveInteractionPlayer(int charIndex)
    {
        if (_IsValidManIndex(charIndex) == false)
            return false;

        DateTime lastInteractTime = DatabaseManager.Instance.GetSecondCharTimeStamp(charIndex);
        TimeSpan timeDiff = DateTime.Now.Subtract(lastInteractTime);

        int totalHours = (int)timeDiff.TotalHours;
        return (totalHours < 12);
    }

    public void SetSecondSenpaiInteractionTimeStamp(int charIndex)
    {
        if (_IsValidManIndex(charIndex) == false || IsTimeNegative())
            return;

        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.SetSecondCharTimeStamp(charIndex, DateTime.Now);
        }
    }

    /// <summary>
    /// A valid ID is exactly five characters. Anything else, including an empty string, is replaced
    /// with a new one derived from the device identifier. Redeem codes hash this ID, so a new ID
    /// changes which codes match.
    /// </summary>
    public string GetPlayerID()
    {
        string identifier = string.Empty;
        if (DatabaseManager.Instance == null)
        {
            return identifier;
        }

        identifier = DatabaseManager.Instance.GetStringValue(DatabaseManager.StringID.PLAYER_ID);
        if(string.IsNullOrEmpty(identifier) || identifier.Length != 5)
        {
            identifier = CreateNewPlayerID();
        }

        return identifier;
    }

    public string CreateNewPlayerID()
    {
        string identifier = ReferralScene.GetLengthFiveIdentifier(SystemInfo.deviceUniqueIdentifier);
        DatabaseManager.Instance.SetStringValue(DatabaseManager.StringID.PLAYER_ID, identifier);

        return identifier;
    }

    public int GetSenpaiCostumeBodyIndex(int charIndex)
    {
        if (_IsValidManIndex(charIndex) == false)
            return 0;

        return s_arrayData.costumeBodyIndex[charIndex];
    }

    /// <summary>
    /// Both indices are checked, so a costume index outside 0..1499 leaves the stored body costume
    /// unchanged.
    /// </summary>
    public void SetSenpaiCostumeBodyIndex(int charIndex, int costumeDatabaseIndex)
    {
        if (_IsValidManIndex(charIndex) == false || _IsValidCostumeIndex(costumeDatabaseIndex) == false)
            return;

        s_arrayData.costumeBodyIndex[charIndex] = costumeDatabaseIndex;
        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntArrayID.COSTUME_INDEX_BODY,
                        charIndex, costumeDatabaseIndex);
        }
    }

    public int GetSenpaiCostumeHeadIndex(int charIndex)
    {
        if (_IsValidManIndex(charIndex) == false)
            return 0;

        return s_arrayData.costumeHeadIndex[charIndex];
    }

    public void SetSenpaiCostumeHeadIndex(int charIndex, int costumeDatabaseIndex)
    {
        if (_IsValidManIndex(charIndex) == false || _IsValidCostumeIndex(costumeDatabaseIndex) == false)
            return;

        s_arrayData.costumeHeadIndex[charIndex] = costumeDatabaseIndex;
        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntArrayID.COSTUME_INDEX_HEAD,
                        charIndex, costumeDatabaseIndex);
        }
    }

    public int GetSenpaiCostumeSpecialIndex(int charIndex)
    {
        if (_IsValidManIndex(charIndex) == false)
            return 0;

        return s_arrayData.costumeSpecialIndex[charIndex];
    }

    public void SetSenpaiCostumeSpecialIndex(int charIndex, int costumeDatabaseIndex)
    {
        if (_IsValidManIndex(charIndex) == false || _IsValidCostumeIndex(costumeDatabaseIndex) == false)
            return;

        s_arrayData.costumeSpecialIndex[charIndex] = costumeDatabaseIndex;
        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntArrayID.COSTUME_INDEX_SPECIAL,
                        charIndex, costumeDatabaseIndex);
        }
    }

    /// <summary>
    /// Ownership is a flag rather than a count: buying again keeps the value at 1, and
    /// IsThemeBought checks for greater than 0.
    /// </summary>
    public void BuyTheme(int themeIndex)
    {
        if (themeIndex < 0 || themeIndex >= THEME_NUMBER)
            return;

        s_arrayData.themeCounts[themeIndex] = 1;
        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntArrayID.THEME_COUNTS, themeIndex, s_arrayData.themeCounts[themeIndex]);
        }
    }

    public bool IsThemeBought(int themeIndex)
    {
        if (themeIndex < 0 || themeIndex >= THEME_NUMBER)
            return false;

        return s_arrayData.themeCounts[themeIndex] > 0;
    }

    public void IncrementItemUseCount(int charIndex, int itemIndex)
    {
        if (_IsValidManIndex(charIndex) == false || _IsValidItemIndex(itemIndex) == false)
            return;

        // Increments in place. The database receives the new total, not a delta.
        ++s_arrayData.itemUseCounts[charIndex][itemIndex];
        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.SetItemUseCounts(charIndex, itemIndex, s_arrayData.itemUseCounts[charIndex][itemIndex]);
        }
    }

    /// <summary>
    /// Returns the stored array itself, not a copy. Writing into it changes the saved counts in
    /// memory without any database write.
    /// </summary>
    public int[] GetItemUseCount(int charIndex)
    {
        if (_IsValidManIndex(charIndex) == false)
            return null;

        return s_arrayData.itemUseCounts[charIndex];
    }

    public void SetVisitCount(int charIndex, int newValue)
    {
        if (_IsValidManIndex(charIndex) == false)
            return;

        s_arrayData.visitCounts[charIndex] = newValue;
        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntArrayID.VISIT_COUNTS, charIndex, s_arrayData.visitCounts[charIndex]);
        }
    }

    public int GetVisitCount(int charIndex)
    {
        if (_IsValidManIndex(charIndex) == false)
            return 0;

        // Cheat builds add 500 to every visit count.
        if (GameParam.IsCheatBuild)
        {
            return s_arrayData.visitCounts[charIndex] + 500;
        }

        return s_arrayData.visitCounts[charIndex];
    }

    /// <summary>
    /// Rewrites all 300 log rows. Rows covered by the list take its values, and the rest become -1,
    /// -1, 0 so LoadAreaLog stops after the last real row. A list longer than 300 entries is cut to
    /// 300.
    /// </summary>
    public void SaveAreaLog(List<Area> areaList)
    {
        if (areaList == null)
        {
            return;
        }

        for (int i = 0; i < MAX_LOG_COUNT; ++i)
        {
            if (areaList.Count > i)
            {
                s_arrayData.logChars[i] = areaList[i].CharacterIndexInArea;
                // When the area has no item, this row's logItems keeps whatever index it held
                // before.
                if (areaList[i].ItemInArea != null)
                {
                    s_arrayData.logItems[i] = areaList[i].ItemInArea.ItemIndex;
                }

                // Coins are stored negated and take precedence over gems. For example, 120 coins
                // is stored as -120, and no coins with 3 gems is stored as 3.
                if (areaList[i].CoinsInArea != 0)
                {
                    s_arrayData.logPayment[i] = -(areaList[i].CoinsInArea);
                }
                else
                {
                    s_arrayData.logPayment[i] = areaList[i].GemsInArea;
                }
            }
            else
            {
                s_arrayData.logChars[i] = -1;
                s_arrayData.logItems[i] = -1;
                s_arrayData.logPayment[i] = 0;
            }
            int subIndex = i;
            if (DatabaseManager.Instance != null)
            {
                DatabaseManager.Instance.SetLogValues(subIndex, s_arrayData.logChars[subIndex], s_arrayData.logItems[subIndex], s_arrayData.logPayment[subIndex]);
            }
        }
    }

    /// <summary>
    /// Rebuilds areas from the log up to the first row whose character is -1. Item indices are
    /// checked against the cafe's item list, and a payment above 0 becomes gems while 0 or less
    /// becomes that many coins.
    /// </summary>
    public List<Area> LoadAreaLog()
    {
        List<Area> returnThis = new List<Area>();
        for (int i = 0; i < MAX_LOG_COUNT; ++i)
        {
            if (s_arrayData.logChars[i] != -1)
            {
                Area newArea = new Area();
                newArea.CharacterIndexInArea = s_arrayData.logChars[i];

                // Without a GameManager, rows are read but not added, so the result is an empty
                // list.
                if (GameManager.Instance != null)
                {
                    if (s_arrayData.logItems[i] != -1 && s_arrayData.logItems[i] < GameManager.Instance.GetCafe.ItemList.Count)
                    {
                        newArea.ItemInArea = GameManager.Instance.GetCafe.ItemList[s_arrayData.logItems[i]];
                    }

                    if (s_arrayData.logPayment[i] > 0)
                    {
                        newArea.GemsInArea = s_arrayData.logPayment[i];
                    }
                    else
                    {
                        newArea.CoinsInArea = -(s_arrayData.logPayment[i]);
                    }

                    returnThis.Add(newArea);
                }
            }
            else
            {
                break;
            }
        }

        return returnThis;
    }

    public void SetCharacterState(int charIndex, Character.State state)
    {
        if (_IsValidManIndex(charIndex) == false)
            return;

        s_arrayData.charStates[charIndex] = (int)state;
        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntArrayID.CHAR_STATES, charIndex, s_arrayData.charStates[charIndex]);
        }
    }

    public int GetCharacterState(int charIndex)
    {
        if (_IsValidManIndex(charIndex) == false)
            return 0;

        return s_arrayData.charStates[charIndex];
    }

    public void SetCharacterInterval(int charIndex, int intervalCount)
    {
        if (_IsValidManIndex(charIndex) == false)
            return;

        s_arrayData.charIntervals[charIndex] = intervalCount;
        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntArrayID.CHAR_INTERVALS, charIndex, s_arrayData.charIntervals[charIndex]);
        }
    }

    public int GetCharacterIntervals(int charIndex)
    {
        if (_IsValidManIndex(charIndex) == false)
            return 0;

        return s_arrayData.charIntervals[charIndex];
    }


    /// <summary>
    /// Always returns three entries. An empty slot, or any slot when there is no GameManager, is
    /// null. Slot 0 is always looked up, while slots 1 and 2 are looked up only when they are not
    /// -1 and the cafe lists more than one coffee.
    /// </summary>
    public Coffee[] GetEquippedCoffeeIndex()
    {
        Coffee[] validCoffee = new Coffee[3];

        if (GameManager.Instance != null)
        {
            validCoffee[0] = GameManager.Instance.GetCafe.CoffeeList[s_data.coffeeEquip];

            if (GameManager.Instance.GetCafe.CoffeeList.Count > 1 && s_data.coffeeEquip2 != -1)
                validCoffee[1] = GameManager.Instance.GetCafe.CoffeeList[s_data.coffeeEquip2];

            if (GameManager.Instance.GetCafe.CoffeeList.Count > 1 && s_data.coffeeEquip3 != -1)
                validCoffee[2] = GameManager.Instance.GetCafe.CoffeeList[s_data.coffeeEquip3];
        }

        return validCoffee;
    }

    /// <summary>
    /// A null entry keeps that slot's current index, so this overload cannot empty a slot. The int
    /// overload with -1 does that. A non-null array must have at least three entries.
    /// </summary>
    public void SaveEquippedCoffeeIndex(Coffee[] equipped)
    {
        int index1 = s_data.coffeeEquip;
        int index2 = s_data.coffeeEquip2;
        int index3 = s_data.coffeeEquip3;

        if(equipped != null)
        {
            if(equipped[0] != null)
                index1 = equipped[0].CoffeeIndex;

            if (equipped[1] != null)
                index2 = equipped[1].CoffeeIndex;

            if (equipped[2] != null)
                index3 = equipped[2].CoffeeIndex;
        }

        SaveEquippedCoffeeIndex(index1, index2, index3);
    }

    /// <summary>
    /// Stores all three indices without checks and writes all three to the database.
    /// </summary>
    public void SaveEquippedCoffeeIndex(int equipped, int equippedTwo, int equipThree)
    {
        s_data.coffeeEquip = equipped;
        s_data.coffeeEquip2 = equippedTwo;
        s_data.coffeeEquip3 = equipThree;
        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.COFFEE_EQUIP_INDEX_1, s_data.coffeeEquip);
            DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.COFFEE_EQUIP_INDEX_2, s_data.coffeeEquip2);
            DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.COFFEE_EQUIP_INDEX_3, s_data.coffeeEquip3);
        }
    }

    /// <summary>
    /// The first fourteen areas are saved only when the array has at least fourteen entries. The
    /// extra seven are saved only when it has exactly 21, and they go to database area indices 14
    /// to 20. An empty table sets its item to -1 but keeps the previous character index.
    /// </summary>
    public void SaveArea(Area[] area)
    {
        if (area.Length >= 14)
        {
            for (int i = 0; i < 14; ++i)
            {
                if (area[i].ItemInArea != null)
                {
                    s_arrayData.areaItems[i] = area[i].ItemInArea.ItemIndex;
                    s_arrayData.areaChars[i] = area[i].CharacterIndexInArea;
                }
                else
                {
                    s_arrayData.areaItems[i] = -1;
                }
                int toInt = i;
                if (DatabaseManager.Instance != null)
                {
                    DatabaseManager.Instance.SetAreaValues(toInt, s_arrayData.areaChars[toInt], s_arrayData.areaItems[toInt]);
                }
            }
        }

        if (area.Length == 21)
        {
            for (int i = 0; i < 7; ++i)
            {
                if (area[i + 14].ItemInArea != null)
                {
                    s_arrayData.areaItemsTwo[i] = area[i + 14].ItemInArea.ItemIndex;
                    s_arrayData.areaCharsTwo[i] = area[i + 14].CharacterIndexInArea;
                }
                else
                {
                    s_arrayData.areaItemsTwo[i] = -1;
                }

                int toInt = i;
                if (DatabaseManager.Instance != null)
                {
                    DatabaseManager.Instance.SetAreaValues(toInt + 14, s_arrayData.areaCharsTwo[toInt], s_arrayData.areaItemsTwo[toInt]);
                }
            }
        }
    }

    /// <summary>
    /// The array has 14 or 21 entries, depending on Cafe.AREA_DATA_COUNT. An item index outside
    /// 0..ITEM_NUMBER-1, such as the -1 of an empty table, becomes a null item.
    /// GameManager.Instance must exist whenever a stored item index is in range.
    /// </summary>
    public Area[] GetArea()
    {
        Area[] area = null;
        if (Cafe.AREA_DATA_COUNT == 14)
        {
            area = new Area[14];
        }
        else
        {
            area = new Area[21];
        }

        for (int i = 0; i < 14; ++i)
        {
            area[i] = new Area();
            int itemIndex = s_arrayData.areaItems[i];
            if (itemIndex >= 0 && itemIndex < DataManager.ITEM_NUMBER)
            {
                area[i].ItemInArea = GameManager.Instance.GetCafe.ItemList[itemIndex];
            }
            else
            {
                area[i].ItemInArea = null;
            }
            area[i].CharacterIndexInArea = s_arrayData.areaChars[i];
        }

        if (Cafe.AREA_DATA_COUNT == 14)
            return area;

        for (int i = 0; i < 7; ++i)
        {
            area[i+14] = new Area();
            int itemIndex = s_arrayData.areaItemsTwo[i];
            if (itemIndex >= 0 && itemIndex < DataManager.ITEM_NUMBER)
            {
                area[i+14].ItemInArea = GameManager.Instance.GetCafe.ItemList[itemIndex];
            }
            else
            {
                area[i+14].ItemInArea = null;
            }
            area[i+14].CharacterIndexInArea = s_arrayData.areaCharsTwo[i];
        }

        return area;
    }

    /// <summary>
    /// Only indices 0..ITEM_NUMBER-1 are accepted, so the five extra entries after them cannot be
    /// reached here.
    /// </summary>
    public void SetItemCount(int itemIndex, int newCount)
    {
        if (_IsValidItemIndex(itemIndex) == false)
            return;

        s_arrayData.itemCounts[itemIndex] = newCount;
        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntArrayID.ITEM_COUNTS, itemIndex, s_arrayData.itemCounts[itemIndex]);
        }
    }

    public int GetItemCount(int itemIndex)
    {
        if (_IsValidItemIndex(itemIndex) == false)
            return 0;

        return s_arrayData.itemCounts[itemIndex];
    }

    public void SetCostumeCount(int costumeIndex, int newCount)
    {
        if (_IsValidCostumeIndex(costumeIndex) == false)
        {
            return;
        }

        s_arrayData.costumeCounts[costumeIndex] = newCount;
        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntArrayID.COSTUME_COUNTS, costumeIndex, newCount);
        }
    }

    public int GetCostumeCount(int costumeIndex)
    {
        if (_IsValidCostumeIndex(costumeIndex) == false)
        {
            return 0;
        }

        return s_arrayData.costumeCounts[costumeIndex];
    }

    public void SetCoffeeCount(int coffeeIndex, int newCount)
    {
        if (_IsValidCoffeeIndex(coffeeIndex) == false)
            return;

        s_arrayData.coffeeCounts[coffeeIndex] = newCount;
        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntArrayID.COFFEE_COUNTS, coffeeIndex, s_arrayData.coffeeCounts[coffeeIndex]);
        }
    }

    public int GetCoffeeCount(int coffeeIndex)
    {
        if (_IsValidCoffeeIndex(coffeeIndex) == false)
            return 0;

        return s_arrayData.coffeeCounts[coffeeIndex];
    }

    /// <summary>
    /// Keeps the unseen flag while replacing the name choice. A stored 6 (unseen, name 2) with
    /// nameIndex 1 becomes 4 + 1 = 5, and a stored 2 becomes 0 + 1 = 1. Every character's data is
    /// then resent.
    /// </summary>
    public void SaveNameIndex(int manIndex, int nameIndex)
    {
        if (_IsValidManIndex(manIndex) == false)
            return;

        if (nameIndex < 0 || nameIndex > 3)
            return;

        if (s_arrayData.nameIndex[manIndex] > 3)
            s_arrayData.nameIndex[manIndex] = 4;
        else
            s_arrayData.nameIndex[manIndex] = 0;

        s_arrayData.nameIndex[manIndex] += nameIndex;
        SaveCharacterData();
    }

    public bool IsSenpaiSeen(int manIndex)
    {
        if (_IsValidManIndex(manIndex) == false)
            return false;

        if (GameParam.IsCheatBuild)
            return true;

        // Below 4 means the unseen flag was cleared. Cheat builds report every valid character as
        // seen.
        return s_arrayData.nameIndex[manIndex] < 4;
    }

    public void SetToSeen(int manIndex)
    {
        if (_IsValidManIndex(manIndex) == false)
            return;

        // Clears the unseen flag and keeps the name choice, so 5 becomes 1. A character already
        // seen is unchanged.
        if (s_arrayData.nameIndex[manIndex] > 3)
            s_arrayData.nameIndex[manIndex] -= 4;

        SaveCharacterData();
    }

    public int GetAutoPlayState(int manIndex)
    {
        if (_IsValidManIndex(manIndex) == false)
            return 1;

        // Stored values of 0 or below are reported as 1, which is also the answer for an invalid
        // index.
        return (s_arrayData.autoPlayState[manIndex] > 0) ? s_arrayData.autoPlayState[manIndex] : 1;
    }

    public void SetAutoPlayState(int manIndex, int newState)
    {
        if (_IsValidManIndex(manIndex) == false)
            return;

        s_arrayData.autoPlayState[manIndex] = newState;

        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntArrayID.AUTO_PLAY_STATE, manIndex, newState);
        }
    }

    public int GetAutoPlayStateTwo(int manIndex)
    {
        if (_IsValidManIndex(manIndex) == false)
            return 1;

        return (s_arrayData.autoPlayState2[manIndex] > 0) ? s_arrayData.autoPlayState2[manIndex] : 1;
    }

    public void SetAutoPlayStateTwo(int manIndex, int newState)
    {
        if (_IsValidManIndex(manIndex) == false)
            return;

        s_arrayData.autoPlayState2[manIndex] = newState;

        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntArrayID.AUTO_PLAY_STATE_TWO, manIndex, newState);
        }
    }

    public int GetNameIndex(int manIndex)
    {
        if (_IsValidManIndex(manIndex) == false)
        {
            Debug.LogWarning("Illegal index");
            return 0;
        }

        // Removes the unseen flag so only the name choice 0 to 3 is returned.
        int toReturn = s_arrayData.nameIndex[manIndex];

        if (toReturn > 3)
            toReturn -= 4;

        return toReturn;
    }

    /// <summary>
    /// Indices outside the main range, including slot numbers 20 to 39 and invalid character
    /// indices, go to _DeletePhotoExt. For a main slot, the deleted slot is taken out of the
    /// favourite pair: with favourites 3 and 7, deleting 7 leaves 3 and -1.
    /// </summary>
    public void DeletePhoto(int manIndex, int slotIndex)
    {
        if (_IsValidManIndex(manIndex) == false || _IsValidSlotIndex(slotIndex) == false)
        {
            _DeletePhotoExt(manIndex, slotIndex);
            return;
        }
        int[] toReturn = GetFavPhotoIndices(manIndex);
        int[] toSet = new int[2];
        bool usedSecond = false;

        if (toReturn[0] != slotIndex)
        {
            toSet[0] = toReturn[0];
        }
        else
        {
            toSet[0] = toReturn[1];
            usedSecond = true;
        }

        if (toReturn[1] != slotIndex)
        {
            if (!usedSecond)
                toSet[1] = toReturn[1];
        }
        else
        {
            toSet[1] = -1;
        }

        SetFavPhotos(manIndex, toSet[0], toSet[1]);
        // A size of 0 marks the slot empty. The buffer bytes stay as they are, and the database
        // gets the zero size with null data.
        s_arrayData.actualSizes[manIndex][slotIndex] = 0;

        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.SetPhotoSizeData(manIndex, slotIndex, s_arrayData.actualSizes[manIndex][slotIndex], null);
        }
    }

    /// <summary>
    /// Converts slot numbers 20..39 to PhotoData slots 0..19. It updates memory only: the
    /// favourites are changed without willSave, and the zero size reaches disk at the next
    /// _SaveData.
    /// </summary>
    private void _DeletePhotoExt(int manIndex, int slotIndex)
    {
        int realSlotIndex = slotIndex - 20; //the actual one
        if (realSlotIndex >= 20)
            return;

        if (manIndex >= s_photoData.actualSizes.Length)
        {
            return;
        }

        int[] toReturn = GetFavPhotoIndices(manIndex);
        int[] toSet = new int[2];
        bool usedSecond = false;

        if (toReturn[0] != slotIndex)
        {
            toSet[0] = toReturn[0];
        }
        else
        {
            toSet[0] = toReturn[1];
            usedSecond = true;
        }

        if (toReturn[1] != slotIndex)
        {
            if (!usedSecond)
                toSet[1] = toReturn[1];
        }
        else
        {
            toSet[1] = -1;
        }

        SetFavPhotos(manIndex, toSet[0], toSet[1]);
        s_photoData.actualSizes[manIndex][realSlotIndex] = 0;
    }

    /// <summary>
    /// Packs a character's non-empty photos into the lowest slots. Main slots come first, then the
    /// PhotoData slots, each in order. Favourites follow their photo to the new position: if main
    /// slots 0 and 5 are filled and 5 is a favourite, it becomes slot 1.
    /// </summary>
    public void ArrangePhotos(int manIndex)
    {
        if (_IsValidManIndex(manIndex) == false)
            return;

        List<byte[]> newList = new List<byte[]>();

        int favIndex1 = -1;
        int favIndex2 = -1;

        for (int photoIndex = 0; photoIndex < MAX_PHOTOS_PER_MAN; ++photoIndex)
        {
            int size = s_arrayData.actualSizes[manIndex][photoIndex];

            if (size > 0)
            {
                // Copies only the valid bytes, so the packed photos carry their real lengths into
                // SavePhoto.
                byte[] newThing = new byte[size];
                for (int i = 0; i < newThing.Length; ++i)
                {
                    newThing[i] = s_arrayData.photoData[manIndex][photoIndex][i];
                }
                if (s_arrayData.favPhotoIndex[(manIndex * 2)] == photoIndex || s_arrayData.favPhotoIndex[(manIndex * 2) + 1] == photoIndex)
                {
                    if (favIndex1 == -1)
                    {
                        favIndex1 = newList.Count;
                    }
                    else if (favIndex2 == -1)
                    {
                        favIndex2 = newList.Count;
                    }
                }
                newList.Add(newThing);
            }
        }

        for (int photoIndex = 0; photoIndex < MAX_PHOTOS_PER_MAN; ++photoIndex)
        {
            int size = s_photoData.actualSizes[manIndex][photoIndex];

            if (size > 0)
            {
                byte[] newThing = new byte[size];
                for (int i = 0; i < newThing.Length; ++i)
                {
                    newThing[i] = s_photoData.photoData[manIndex][photoIndex][i];
                }
                // Favourites in the second bank are stored as slot + 20, so the comparison adds
                // MAX_PHOTOS_PER_MAN.
                if (s_arrayData.favPhotoIndex[(manIndex * 2)] == (photoIndex + DataManager.MAX_PHOTOS_PER_MAN) || s_arrayData.favPhotoIndex[(manIndex * 2) + 1] == (photoIndex + DataManager.MAX_PHOTOS_PER_MAN))
                {
                    if (favIndex1 == -1)
                    {
                        favIndex1 = newList.Count;
                    }
                    else if (favIndex2 == -1)
                    {
                        favIndex2 = newList.Count;
                    }
                }
                newList.Add(newThing);
            }
        }

        // The new favourite positions must be set before the slots are rewritten. SavePhoto on a
        // main slot fills an empty favourite entry with the slot it saves, so when fewer than two
        // favourites were marked, packed photos can become favourites.
        SetFavPhotos(manIndex, favIndex1, favIndex2);

        // The first twenty packed photos go to the main bank and the rest of that bank is cleared.
        // The size is set before SavePhoto so GetFavPhotoIndices sees the slot as filled.
        for (int i = 0; i < MAX_PHOTOS_PER_MAN; ++i)
        {
            if (i < newList.Count)
            {
                s_arrayData.actualSizes[manIndex][i] = newList[i].Length;
                SavePhoto(manIndex, i, newList[i]);
            }
            else
            {
                s_arrayData.actualSizes[manIndex][i] = 0;
            }
            if (DatabaseManager.Instance != null)
            {
                DatabaseManager.Instance.SetActualSizes(manIndex, i, s_arrayData.actualSizes[manIndex][i]);
                SaveCharacterData();
            }
        }

        // Packed photos 20 and up return to the second bank. SavePhoto with slot numbers 20..39
        // writes the photo file each time, and _SaveData at the end writes it once more.
        for (int photoIndex = 0; photoIndex < MAX_PHOTOS_PER_MAN; ++photoIndex)
        {
            int subIndex = photoIndex + DataManager.MAX_PHOTOS_PER_MAN;
            if (subIndex < newList.Count)
            {
                s_photoData.actualSizes[manIndex][photoIndex] = newList[subIndex].Length;
                SavePhoto(manIndex, subIndex, newList[subIndex]);
            }
            else
            {
                s_photoData.actualSizes[manIndex][photoIndex] = 0;
            }
        }

        _SaveData(_Dir);
    }


    /// <summary>
    /// Any slot outside 0..19, or an invalid character, reports taken, so second-bank slots cannot
    /// be checked here.
    /// </summary>
    public bool IsSlotIndexTaken(int manIndex, int slotIndex)
    {
        if (_IsValidManIndex(manIndex) == false
            || _IsValidSlotIndex(slotIndex) == false)
            return true;

        if (s_arrayData.actualSizes[manIndex][slotIndex] != 0)
            return true;

        return false;
    }

    /// <summary>
    /// Each favourite is accepted only as -1, 0..19 or 20..39; other values leave the old entry
    /// unchanged. Equal entries keep the first and clear the second. The database is written only
    /// when willSave is true; otherwise the values travel with the next SaveCharacterData.
    /// </summary>
    public void SetFavPhotos(int manIndex, int slotIndex1, int slotIndex2, bool willSave = false)
    {
        if (_IsValidManIndex(manIndex) == false)
            return;

        // -1 clears a slot (an unmarked or deleted favourite).
        if (slotIndex1 == -1 || _IsValidSlotIndex(slotIndex1) || _IsValidSlotIndex(slotIndex1 - DataManager.MAX_PHOTOS_PER_MAN))
            s_arrayData.favPhotoIndex[(manIndex * 2) + 0] = slotIndex1;

        if (slotIndex2 == -1 || _IsValidSlotIndex(slotIndex2) || _IsValidSlotIndex(slotIndex2 - DataManager.MAX_PHOTOS_PER_MAN))
            s_arrayData.favPhotoIndex[(manIndex * 2) + 1] = slotIndex2;

        //check for similar indices, if two are equal
        //toggle off one
        if (s_arrayData.favPhotoIndex[(manIndex * 2) + 0] == s_arrayData.favPhotoIndex[(manIndex * 2) + 1])
            s_arrayData.favPhotoIndex[(manIndex * 2) + 1] = -1;

        //save to database
        if (DatabaseManager.Instance != null && willSave)
        {
            DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntArrayID.FAV_PHOTO_INDEX1,
                manIndex, s_arrayData.favPhotoIndex[(manIndex * 2) + 0]);
            DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntArrayID.FAV_PHOTO_INDEX2,
                manIndex, s_arrayData.favPhotoIndex[(manIndex * 2) + 1]);
        }
    }

    /// <summary>
    /// Returns a new two-entry array rather than the stored pair. An entry pointing at an empty
    /// slot reads as -1, so a favourite of 25 is kept only when PhotoData slot 5 has a size of at
    /// least 1.
    /// </summary>
    public int[] GetFavPhotoIndices(int manIndex)
    {
        int[] toRet = new int[] { -1, -1 };

        if (_IsValidManIndex(manIndex) == false)
            return toRet;

        toRet[0] = s_arrayData.favPhotoIndex[(manIndex * 2) + 0];
        if (toRet[0] != -1)
        {
            int toTest = toRet[0];
            if (toTest >= DataManager.MAX_PHOTOS_PER_MAN)
            {
                if (s_photoData.actualSizes[manIndex][toTest - DataManager.MAX_PHOTOS_PER_MAN] < 1)
                {
                    toRet[0] = -1;
                }
            }
            else
            {
                if (s_arrayData.actualSizes[manIndex][toRet[0]] < 1)
                {
                    toRet[0] = -1;
                }
            }
        }

        toRet[1] = s_arrayData.favPhotoIndex[(manIndex * 2) + 1];
        if (toRet[1] != -1)
        {
            int toTest = toRet[1];
            if (toTest >= DataManager.MAX_PHOTOS_PER_MAN)
            {
                if (s_photoData.actualSizes[manIndex][toTest - DataManager.MAX_PHOTOS_PER_MAN] < 1)
                {
                    toRet[1] = -1;
                }
            }
            else
            {
                if (s_arrayData.actualSizes[manIndex][toRet[1]] < 1)
                {
                    toRet[1] = -1;
                }
            }
        }

        return toRet;
    }

    /// <summary>
    /// Counts filled slots in the main bank only. An invalid character reports all twenty as taken.
    /// </summary>
    public int GetSlotsTaken(int manIndex)
    {
        if (_IsValidManIndex(manIndex) == false)
            return MAX_PHOTOS_PER_MAN;

        int toRet = MAX_PHOTOS_PER_MAN;
        for (int i = 0; i < MAX_PHOTOS_PER_MAN; ++i)
        {
            if (s_arrayData.actualSizes[manIndex][i] == 0)
                --toRet;
        }

        return toRet;
    }

    /// <summary>
    /// Returns the first empty main slot. If there is none, it returns the first empty second-bank
    /// slot as 20 + index, and -1 when all forty are full.
    /// </summary>
    public int GetNextAvailableSlotIndex(int manIndex)
    {
        if (_IsValidManIndex(manIndex) == false)
            return -1;

        for (int i = 0; i < MAX_PHOTOS_PER_MAN; ++i)
        {
            if (s_arrayData.actualSizes[manIndex][i] <= 0)
            {
                return i;
            }
        }

        for (int i = 0; i < MAX_PHOTOS_PER_MAN; ++i)
        {
            if (s_photoData.actualSizes[manIndex][i] <= 0)
            {
                return (i + MAX_PHOTOS_PER_MAN);
            }
        }

        return -1;
    }

    /// <summary>
    /// Returns a copy of the valid bytes, or null for an empty slot or a bad index. A negative
    /// stored size is reset to 0 first, which also makes the slot read as empty.
    /// </summary>
    public byte[] GetPhoto(int manIndex, int slotIndex)
    {
        if (_IsValidManIndex(manIndex) == false)
            return null;

        if (_IsValidSlotIndex(slotIndex) == false)
        {
            int realSlotIndex = slotIndex - DataManager.MAX_PHOTOS_PER_MAN;
            if (_IsValidSlotIndex(realSlotIndex) == false)
                return null;

            if (s_photoData.actualSizes[manIndex][realSlotIndex] < 0)
                s_photoData.actualSizes[manIndex][realSlotIndex] = 0;

            byte[] reserved = new byte[s_photoData.actualSizes[manIndex][realSlotIndex]];
            if (reserved.Length == 0)
                return null;

            for (int i = 0; i < reserved.Length; ++i)
            {
                reserved[i] = s_photoData.photoData[manIndex][realSlotIndex][i];
            }

            return reserved;
        }

        if (s_arrayData.actualSizes[manIndex][slotIndex] < 0)
            s_arrayData.actualSizes[manIndex][slotIndex] = 0;

        byte[] toRet = new byte[s_arrayData.actualSizes[manIndex][slotIndex]];
        if (toRet.Length == 0)
            return null;

        for (int i = 0; i < toRet.Length; ++i)
        {
            toRet[i] = s_arrayData.photoData[manIndex][slotIndex][i];
        }

        return toRet;
    }

    /// <summary>
    /// Encodes as JPG, starting at quality 100 and going down by one until the result is under
    /// MAX_SPRITE_SIZE. If even quality 1 is too large, that last encoding goes to the byte
    /// overload, which drops it. The return value reflects only the argument checks.
    /// </summary>
    public bool SavePhoto(int manIndex, int slotIndex, Texture2D t)
    {
        if (t == null || _IsValidManIndex(manIndex) == false)
            return false;

        if (_IsValidSlotIndex(slotIndex) == false)
        {
            int realSlotIndex = slotIndex - DataManager.MAX_PHOTOS_PER_MAN;
            if (_IsValidSlotIndex(realSlotIndex) == false)
                return false;
        }

        byte[] tempoBytes = null;
        for (int i = 0; i < 100; ++i)
        {
            tempoBytes = t.EncodeToJPG(100 - i);
            if (tempoBytes.Length < MAX_SPRITE_SIZE)
            {
                break;
            }
        }
        SavePhoto(manIndex, slotIndex, tempoBytes);
        return true;
    }

    /// <summary>
    /// Data longer than MAX_SPRITE_SIZE or null is ignored. A second-bank slot is written into
    /// PhotoData and the photo file is saved at once. A main slot is copied into its buffer, may
    /// become a favourite, and is sent to the database together with the character data.
    /// </summary>
    public void SavePhoto(int manIndex, int slotIndex, byte[] data)
    {
        if (data == null || data.Length > MAX_SPRITE_SIZE || _IsValidManIndex(manIndex) == false)
            return;

        if (_IsValidSlotIndex(slotIndex) == false)
        {
            int realSlotIndex = slotIndex - DataManager.MAX_PHOTOS_PER_MAN;
            if (_IsValidSlotIndex(realSlotIndex) == false)
                return;

            // Only data.Length bytes are overwritten. Older bytes after them remain, but the new
            // actualSizes value limits every later read to the new photo.
            for (int index = 0; index < data.Length; ++index)
            {
                s_photoData.photoData[manIndex][realSlotIndex][index] = data[index];
            }
            s_photoData.actualSizes[manIndex][realSlotIndex] = data.Length;

            _SaveData(_Dir);
            return;
        }

        for (int index = 0; index < data.Length; ++index)
        {
            s_arrayData.photoData[manIndex][slotIndex][index] = data[index];
        }
        s_arrayData.actualSizes[manIndex][slotIndex] = data.Length;

        // If a favourite entry is free, the newly saved slot fills it, first entry before second.
        int[] refresh = GetFavPhotoIndices(manIndex);
        if (refresh != null)
        {
            if (refresh[0] == -1)
            {
                refresh[0] = slotIndex;
            }
            else if (refresh[1] == -1)
            {
                refresh[1] = slotIndex;
            }
            SetFavPhotos(manIndex, refresh[0], refresh[1]);
        }

        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.SetPhotoSizeData(manIndex, slotIndex,
                                                     s_arrayData.actualSizes[manIndex][slotIndex],
                                                     s_arrayData.photoData[manIndex][slotIndex]);
            SaveCharacterData();
        }
    }



    /// <summary>
    /// Codes 0..7 use REDEEM_CODE_STATE and codes 8..15 use REDEEM_CODE_STATE_2. Within each value,
    /// a code owns one prime (2, 3, 5 ... 19) and the stored value is the product of the primes of
    /// redeemed codes. A code counts as redeemed when the value is divisible by its prime. For
    /// example, 15 = 3 × 5 marks codes 1 and 2, or 9 and 10.
    /// </summary>
    private bool _HasRedeemedCode(int codeIndex)
    {
        // Out-of-range indices, or no database, count as redeemed, so ReedemCode skips them.
        if (codeIndex < 0 || codeIndex > 15 || DatabaseManager.Instance == null)
            return true;
        int redeemState = 0;
        if (codeIndex > 7)
        {
            codeIndex -= 8;
            redeemState = DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.REDEEM_CODE_STATE_2);
        }
        else
        {
            redeemState = DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.REDEEM_CODE_STATE);
        }

        // A stored 0 or negative value is treated as 1, the empty product, meaning no code
        // redeemed.
        if (redeemState < 1)
            redeemState = 1;
        int nthPrime = _GetNthPrime(codeIndex);
        if (nthPrime < 0)
            return true;

        return (redeemState % nthPrime) == 0;
    }

    /// <summary>
    /// Returns the code index 0..15 on success. Other results are -1 (no match), -2 (match already
    /// redeemed), -3 (no database or a code that is not eight characters) and -4 (no prime for the
    /// index). Each candidate is the CRC32 of player ID, secret and index, written as eight
    /// lowercase hex digits, and the input must match it exactly, case included.
    /// </summary>
    public int ReedemCode(string code)
    {
        if (DatabaseManager.Instance == null || code.Length != 8)
            return -3;

        for (int i = 0; i < 16; ++i)
        {
            if (_HasRedeemedCode(i))
                continue;

            string md5 = GetPlayerID() + REDEEM_CODE_PASSWORD + i.ToString();
            byte[] tempBytes = Encoding.UTF8.GetBytes(md5);
            Crc32 md5Hash = new Crc32();
            byte[] hash = md5Hash.ComputeHash(tempBytes);
            // The four CRC32 bytes become eight hex characters once the dashes from BitConverter
            // are removed, which is why ReedemCode requires exactly eight characters.
            string md5Str = BitConverter.ToString(hash).Replace("-", string.Empty).ToLower();


            if (md5Str.Equals(code))
            {
                int redeemState = 0;
                int index = i;
                if (index > 7)
                {
                    index -= 8;
                    redeemState = DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.REDEEM_CODE_STATE_2);
                }
                else
                {
                    redeemState = DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.REDEEM_CODE_STATE);
                }

                if (redeemState < 1)
                    redeemState = 1;
                int nthPrime = _GetNthPrime(index);
                if (nthPrime < 0)
                    return -4;
                // Marks the code redeemed by multiplying in its prime. Even with all eight codes
                // of one value redeemed, the product 9,699,690 fits in an int.
                if ((redeemState % nthPrime) != 0)
                {
                    if (i > 7)
                    {
                        DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.REDEEM_CODE_STATE_2, redeemState * nthPrime);
                    }
                    else
                    {
                        DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.REDEEM_CODE_STATE, redeemState * nthPrime);
                    }
                    return i;
                }

                return -2;
            }
        }

        return -1;
    }

    /// <summary>
    /// Returns the first eight primes for n = 0..7 and -1 for anything else. This limits each state
    /// value to eight codes.
    /// </summary>
    public int _GetNthPrime(int n)
    {
        switch (n)
        {
            case 0:
                {
                    return 2;
                }
            case 1:
                {
                    return 3;
                }
            case 2:
                {
                    return 5;
                }
            case 3:
                {
                    return 7;
                }
            case 4:
                {
                    return 11;
                }
            case 5:
                {
                    return 13;
                }
            case 6:
                {
                    return 17;
                }
            case 7:
                {
                    return 19;
                }
            default:
                {
                    break;
                }
        }

        return -1;
    }

    /// <summary>
    /// Copies Data's marshalled memory into a byte array of Marshal.SizeOf bytes. The older save
    /// file stores Data this way, so the byte count and layout follow the struct's fields.
    /// </summary>
    private byte[] _ConvertStructToBytes(Data myStruct)
    {
        int size = Marshal.SizeOf(myStruct);
        byte[] arr = new byte[size];

        IntPtr structAddress = Marshal.AllocHGlobal(size);
        Marshal.StructureToPtr(myStruct, structAddress, false);
        Marshal.Copy(structAddress, arr, 0, size);
        Marshal.FreeHGlobal(structAddress);

        return arr;
    }

    /// <summary>
    /// Needs at least Marshal.SizeOf(Data) bytes, because Marshal.Copy reads that many from
    /// myBytes.
    /// </summary>
    private Data _ConvertBytesToStructData(byte[] myBytes)
    {
        Data myStruct = new Data();
        int size = Marshal.SizeOf(typeof(Data));

        IntPtr intPtr = Marshal.AllocHGlobal(size);
        Marshal.Copy(myBytes, 0, intPtr, size);
        myStruct = (Data)Marshal.PtrToStructure(intPtr, myStruct.GetType());
        Marshal.FreeHGlobal(intPtr);

        return myStruct;
    }



    /// <summary>
    /// Returns boxed values. Coins, gems and the sales values come back boxed as SecureInt, not
    /// int, and the bools as bool. Unsupported ids return false.
    /// </summary>
    public object Get(DataID id, params object[] param)
    {
        switch (id)
        {
            case DataID.SalesCoins:
                return s_data.salesCoins;

            case DataID.SalesGems:
                return s_data.salesGems;

            case DataID.BGM_On:
                return s_data.bgmOn;

            case DataID.SFX_On:
                return s_data.sfxOn;

            case DataID.Coins:
                return s_data.coins;

            case DataID.Gems:
                return s_data.gems;

            case DataID.HasDoneTutorial:
                if(GameParam.IsCheatBuild)
                {
                    return true;
                }
                return s_data.hasDoneTutorial;

            case DataID.HasUpgradedCafe:
                return s_data.hasUpgradedCafe;


            case DataID.TwitUserID:
                // The digit run marks an unset value and yields an empty string. Otherwise every
                // space is removed, which strips the padding from _PadString along with any spaces
                // in the value itself.
                if (s_arrayData.userID.Contains("0123456789"))
                    return string.Empty;
                return s_arrayData.userID.Replace(" ", string.Empty);

            case DataID.TwitScreenName:
                if (s_arrayData.screenName.Contains("0123456789"))
                    return string.Empty;
                return s_arrayData.screenName.Replace(" ", string.Empty);

            case DataID.TwitToken:
                if (s_arrayData.token.Contains("0123456789"))
                    return string.Empty;
                return s_arrayData.token.Replace(" ", string.Empty);

            case DataID.TwitTokenSecret:
                if (s_arrayData.tokenSecret.Contains("0123456789"))
                    return string.Empty;
                return s_arrayData.tokenSecret.Replace(" ", string.Empty);

            case DataID.PlayerName:
                if (s_arrayData.ownerName.Contains("0123456789"))
                    return string.Empty;
                return s_arrayData.ownerName.Replace(" ", string.Empty);

            case DataID.CafeName:
                if (s_arrayData.cafeName.Contains("0123456789"))
                    return string.Empty;
                return s_arrayData.cafeName.Replace(" ", string.Empty);

            default:
                break;
        }

        return false;
    }

    /// <summary>
    /// newVal must already have the matching type (int, bool or string), or the cast throws
    /// InvalidCastException. Strings are kept padded in memory, while the database gets them with
    /// all spaces removed.
    /// </summary>
    public void Save(DataID id, object newVal, params object[] param)
    {
        switch (id)
        {
            case DataID.SalesCoins:
                s_data.salesCoins = (int)newVal;
                if (DatabaseManager.Instance != null)
                {
                    DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.SALES_COINS, s_data.salesCoins);
                }
                break;

            case DataID.SalesGems:
                s_data.salesGems = (int)newVal;
                if (DatabaseManager.Instance != null)
                {
                    DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.SALES_GEMS, s_data.salesGems);
                }
                break;

            case DataID.BGM_On:
                s_data.bgmOn = (bool)newVal;
                if (DatabaseManager.Instance != null)
                {
                    DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.IS_BGM_ON, s_data.bgmOn);
                }
                break;

            case DataID.SFX_On:
                s_data.sfxOn = (bool)newVal;
                if (DatabaseManager.Instance != null)
                {
                    DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.IS_SFX_ON, s_data.sfxOn);
                }
                break;

            case DataID.Coins:
                s_data.coins = (int)newVal;
                if (DatabaseManager.Instance != null)
                {
                    DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.COINS, s_data.coins);
                }
                break;

            case DataID.Gems:
                s_data.gems = (int)newVal;
                if (DatabaseManager.Instance != null)
                {
                    DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.GEMS, s_data.gems);
                }
                break;

            case DataID.HasDoneTutorial:
                s_data.hasDoneTutorial = (bool)newVal;
                if (DatabaseManager.Instance != null)
                {
                    DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.HAS_DONE_TUTORIAL, s_data.hasDoneTutorial);
                }
                break;

            case DataID.HasUpgradedCafe:
                s_data.hasUpgradedCafe = (bool)newVal;
                if (DatabaseManager.Instance != null)
                {
                    DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.HAS_UPGRADED_CAFE, s_data.hasUpgradedCafe);
                }
                break;

            case DataID.TwitUserID:
                {
                    // A null value is ignored for the four account strings. PlayerName and
                    // CafeName have no such check, and a null there throws in _PadString.
                    if (newVal != null)
                    {
                        s_arrayData.userID = _PadString((string)newVal, 10);
                        if (DatabaseManager.Instance != null)
                        {
                            DatabaseManager.Instance.SetStringValue(DatabaseManager.StringID.USER_ID, s_arrayData.userID.Replace(" ", string.Empty));
                        }
                    }
                    break;
                }

            case DataID.TwitScreenName:
                {
                    if (newVal != null)
                    {
                        // Values longer than fifty characters are cut to fifty.
                        s_arrayData.screenName = _PadString((string)newVal, 50);
                        if (DatabaseManager.Instance != null)
                        {
                            DatabaseManager.Instance.SetStringValue(DatabaseManager.StringID.SCREEN_NAME, s_arrayData.screenName.Replace(" ", string.Empty));
                        }
                    }
                    break;
                }

            case DataID.TwitToken:
                {
                    if (newVal != null)
                    {
                        s_arrayData.token = _PadString((string)newVal, 50);
                        if (DatabaseManager.Instance != null)
                        {
                            DatabaseManager.Instance.SetStringValue(DatabaseManager.StringID.TOKEN, s_arrayData.token.Replace(" ", string.Empty));
                        }
                    }
                    break;
                }


            case DataID.TwitTokenSecret:
                {
                    if (newVal != null)
                    {
                        s_arrayData.tokenSecret = _PadString((string)newVal, 50);
                        if (DatabaseManager.Instance != null)
                        {
                            DatabaseManager.Instance.SetStringValue(DatabaseManager.StringID.TOKEN_SECRET, s_arrayData.tokenSecret.Replace(" ", string.Empty));
                        }
                    }
                    break;
                }

            case DataID.PlayerName:
                {
                    s_arrayData.ownerName = _PadString((string)newVal, 12);
                    if (DatabaseManager.Instance != null)
                    {
                        DatabaseManager.Instance.SetStringValue(DatabaseManager.StringID.OWNER_NAME, s_arrayData.ownerName.Replace(" ", string.Empty));
                    }
                    break;
                }

            case DataID.CafeName:
                {
                    s_arrayData.cafeName = _PadString((string)newVal, 12);
                    if (DatabaseManager.Instance != null)
                    {
                        DatabaseManager.Instance.SetStringValue(DatabaseManager.StringID.CAFE_NAME, s_arrayData.cafeName.Replace(" ", string.Empty));
                    }
                    break;
                }
            default:
                break;
        }
    }

    /// <summary>
    /// Restarts the day counter at 0. _SetDaysPlaying then adds one on the same new day, so the run
    /// shows day 1.
    /// </summary>
    public void SetHasGotFirstReward()
    {
        s_data.daysPlaying = 0;
        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.DAYS_PLAYING, s_data.daysPlaying);
        }
    }

    /// <summary>
    /// Runs once per load and decides whether this launch is a new day. It compares the calendar
    /// date with the stored DATE_TIME; without one it compares only the day of the month from Data.
    /// On a new day it clears daily flags, advances daysPlaying, runs version migration and makes a
    /// backup of the database file.
    /// </summary>
    private void _SetDaysPlaying()
    {
        DateTime myTime = new DateTime();
        if (DatabaseManager.Instance != null
            && DateTime.TryParse(DatabaseManager.Instance.GetStringValue(DatabaseManager.StringID.DATE_TIME), out myTime))
        {           
            GameParam.IsNewDayRewards = (DateTime.Now.Date != myTime.Date);
        }
        else
        {
            // Fallback: only the day-of-month numbers are compared, so the 5th of one month and
            // the 5th of the next count as the same day.
            GameParam.IsNewDayRewards = (DateTime.Now.Day - s_data.day) != 0;
        }

        // Whole days since the recorded time, used for news separately from the calendar-date test
        // above.
        int daysPassed = DateTime.Now.Subtract(GetRecordedTime()).Days;
        GameParam.IsNewDayNews = daysPassed > 0;
        if (GameParam.IsNewDayRewards)
        {
            PlayerPrefs.SetInt("isGDautosaved", 0);
            PlayerPrefs.Save();

            if (GameParam.DaysLeftTanabata == 3)
            {
                DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.WILL_HIDE_POPUP, false);
            }
        }


        if (GameParam.IsNewDayRewards)
        {
            // A finished daily-reward run starts over at 0 here and is advanced to 1 a few lines
            // later.
            if (HasCompletedDailyRewards)
            {
                SetHasGotFirstReward();
            }
            if (DatabaseManager.Instance != null)
            {
                DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.HAS_SEEN_BDAY_NOTIF, false);
            }
        }


        if (GameParam.IsNewDayRewards)
        {
            if (DatabaseManager.Instance != null)
            {
                // Batch mode groups the per-character resets. ExecuteBatchCommands is called
                // further down, after the remaining writes.
                DatabaseManager.Instance.IsBatchCommit = true;
                for (int charIndex = 0; charIndex < MAN_NUMBER; ++charIndex)
                {
                    s_arrayData.hasDoneHeartCafe[charIndex] = false;
                    s_arrayData.hasDoneHeartInteraction[charIndex] = false;
                    s_arrayData.hasDoneHeartInteraction2[charIndex] = false;

                    DatabaseManager.Instance.SetCharCoin(charIndex, 0);
                    DatabaseManager.Instance.SetCharDataTwo(charIndex,
                                     s_arrayData.hasDoneHeartCafe[charIndex],
                                     s_arrayData.hasDoneHeartInteraction[charIndex],
                                     s_arrayData.visitCountsTwo[charIndex],
                                     s_arrayData.charHeartSegments[charIndex],
                                     s_arrayData.heartIntercationLastVisitCount[charIndex],
                                     s_arrayData.charHeartSegments2[charIndex]);
                    DatabaseManager.Instance.SetInteractionHeartTwo(charIndex, false);
                    SetHasDoneConfession(charIndex, false);
                }
            }
        }

        // The day test holds unless daysPassed is negative. If the clock went back by a whole day
        // or more, the counter does not advance and the new-day flag is cleared in the last
        // branch.
        if (GameParam.IsNewDayRewards && (daysPassed == 0 || daysPassed >= 1))
        {
            ++s_data.daysPlaying;
            GameParam.HasWatchedVideo = false;

            DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.HAS_RECEIVED_DAILY, false);
        }
        else if (s_data.daysPlaying == -1)
        {
            GameParam.IsNewDayRewards = true;
            DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.HAS_RECEIVED_DAILY, false);
        }
        else
        {
            GameParam.IsNewDayRewards = false;
        }

        // The stored save version drives migration. Any older version shows the popup again, and
        // versions below 2139 also reset the minigame high scores and event slots. The current
        // APP_VERSION is then stored in both the database and PlayerPrefs.
        int currentSaveVersion = DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.SAVE_VERSION);
        if(currentSaveVersion < GameParam.APP_VERSION)
        {
            DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.WILL_HIDE_POPUP, false);
        }
        if (currentSaveVersion != GameParam.APP_VERSION)
        {
            if(currentSaveVersion < 2139)
            {
                DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.MINI_HIGHSCORE_ONE, 0);
                DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.MINI_HIGHSCORE_TWO, 0);
                DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.HALLOWEEN_SLOT_1, 0);
                DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.HALLOWEEN_SLOT_2, 0);
                DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.HALLOWEEN_SLOT_3, 0);
                DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.HALLOWEEN_SLOT_4, 0);
                DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.XMAS_SLOT_1, 0);
                DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.XMAS_SLOT_2, 0);
            }

            DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.SAVE_VERSION, GameParam.APP_VERSION);
            PlayerPrefs.SetInt("saveAppVersion", GameParam.APP_VERSION);
            PlayerPrefs.Save();
        }

        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.DAYS_PLAYING, s_data.daysPlaying);
        }
        DatabaseManager.Instance.ExecuteBatchCommands();
        // Backs up only on a new day, after all of that day's resets have been written.
        if (GameParam.IsNewDayRewards)
        {
            _CreateSaveDataBackup();
        }
    }

    /// <summary>
    /// Clears the same per-character daily flags as a new day in _SetDaysPlaying. It also stamps
    /// the confession time 25 hours in the past (one day and one hour) for every character with
    /// confession hearts, so any 24-hour wait on that stamp has already passed.
    /// </summary>
    public void ResetInteractionData()
    {
        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.IsBatchCommit = true;
            for (int charIndex = 0; charIndex < MAN_NUMBER; ++charIndex)
            {
                s_arrayData.hasDoneHeartCafe[charIndex] = false;
                s_arrayData.hasDoneHeartInteraction[charIndex] = false;
                s_arrayData.hasDoneHeartInteraction2[charIndex] = false;

                DatabaseManager.Instance.SetCharCoin(charIndex, 0);
                DatabaseManager.Instance.SetCharDataTwo(charIndex,
                                 s_arrayData.hasDoneHeartCafe[charIndex],
                                 s_arrayData.hasDoneHeartInteraction[charIndex],
                                 s_arrayData.visitCountsTwo[charIndex],
                                 s_arrayData.charHeartSegments[charIndex],
                                 s_arrayData.heartIntercationLastVisitCount[charIndex],
                                 s_arrayData.charHeartSegments2[charIndex]);
                DatabaseManager.Instance.SetInteractionHeartTwo(charIndex, false);

                if (WinterChristmasData.GetConfessionHearts(charIndex) > 0)
                {
                    DateTime myTime = DateTime.Now;
                    TimeSpan diff;
                    // TimeSpan(1, 1, 0, 0) is one day and one hour, 25 hours in total.
                    diff = new TimeSpan(1, 1, 0, 0);
                    myTime -= diff;

                    Debug.Log(CharacterManager.Instance.GetCharacterFromIndex(charIndex).CharacterName);
                    Debug.Log(myTime);
                    DatabaseManager.Instance.SetConfessionCharTimeStamp(charIndex, myTime);
                }
                SetHasDoneConfession(charIndex, false);
            }
        }
        DatabaseManager.Instance.ExecuteBatchCommands();
    }

    /// <summary>
    /// Getter and setter of the daily-rewards flag. The setter writes to the database and assumes
    /// DatabaseManager.Instance exists.
    /// </summary>
    public bool HasCompletedDailyRewards
    {
        get
        {
            return s_data.hasCompletedDailyRewards;
        }
        set
        {
            s_data.hasCompletedDailyRewards = value;
            DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.HAS_COMPLETED_DAILY_REWARDS, s_data.hasCompletedDailyRewards);
        }
    }

    public int GetDaysPlaying()
    {
        return s_data.daysPlaying;
    }

    /// <summary>
    /// -1 makes the next _SetDaysPlaying offer rewards and start a new run.
    /// </summary>
    public void ResetDaysPlaying()
    {
        s_data.daysPlaying = -1;
        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.DAYS_PLAYING, s_data.daysPlaying);
        }
    }

    /// <summary>
    /// Sets the counter directly and marks rewards as not completed and not received, so the reward
    /// for the given day is offered on this launch.
    /// </summary>
    public void SpecialSetDaysPlaying(int days)
    {
        s_data.daysPlaying = days;
        s_data.hasCompletedDailyRewards = false;
        GameParam.IsNewDayRewards = true;

        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.HAS_COMPLETED_DAILY_REWARDS, s_data.hasCompletedDailyRewards);
            DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.DAYS_PLAYING, s_data.daysPlaying);
            DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.HAS_RECEIVED_DAILY, false);
        }
    }

    /// <summary>
    /// Kept in memory only. No database or file method in this file stores it.
    /// </summary>
    public int BFVisit
    {
        get
        {
            return s_data.bfLastVisitNum;
        }

        set
        {
            s_data.bfLastVisitNum = value;
        }
    }

    /// <summary>
    /// Truncates long input and pads short input with spaces to exactly targetLength. For example,
    /// "Cafe" with 12 becomes "Cafe" plus eight spaces, and a 15-character name is cut to its first
    /// 12. A null input throws.
    /// </summary>
    private string _PadString(string input, int targetLength)
    {
        if (input.Length > targetLength)
        {
            return input.Substring(0, targetLength);
        }
        else if (input.Length == targetLength)
        {
            return input;
        }
        else
        {
            for (int i = 0; i < targetLength; ++i)
            {
                if (input.Length < targetLength)
                {
                    input += " ";
                }
                else
                {
                    return input;
                }
            }
        }

        return input;
    }

    /// <summary>
    /// Slots 0..19 only. Second-bank numbers 20..39 fail here, and callers test them again after
    /// subtracting MAX_PHOTOS_PER_MAN.
    /// </summary>
    private bool _IsValidSlotIndex(int index)
    {
        if (index < 0 || index >= DataManager.MAX_PHOTOS_PER_MAN)
            return false;

        return true;
    }

    private bool _IsValidManIndex(int index)
    {
        if (index < 0 || index >= DataManager.MAN_NUMBER)
            return false;

        return true;
    }

    private bool _IsValidCostumeIndex(int index)
    {
        if (index < 0 || index >= COSTUME_NUMBER)
            return false;

        return true;
    }

    private bool _IsValidItemIndex(int index)
    {
        if (index < 0 || index >= ITEM_NUMBER)
            return false;

        return true;
    }

    private bool _IsValidCoffeeIndex(int index)
    {
        if (index < 0 || index >= COFFEE_NUMBER)
            return false;

        return true;
    }

    /// <summary>
    /// int returned: 0 -> hidden, 1 -> unlocked, 2 -> seen
    /// </summary>
    public int GetSpecialOutfitState(int charIndex, int outfitIndex = 0)
    {
        // Reads the digit at outfitIndex. A non-digit parses as 0 and an index past the string
        // also gives 0. Slot 1 with state 0 is reported as 1, so that slot always counts as at
        // least unlocked. With "0200…", slot 1 returns 2.
        int specialState = 0;

        if(!_IsValidManIndex(charIndex))
        {
            return specialState;
        }

        if (s_arrayData.costumeStates[charIndex].Length > outfitIndex)
        {
            int.TryParse(s_arrayData.costumeStates[charIndex][outfitIndex].ToString(), out specialState);
        }

        if (outfitIndex == 1 && specialState == 0)
        {
            return 1;
        }

        return specialState;
    }

    /// <summary>
    /// Rebuilds the 32-character string with one position replaced by the first digit of newState,
    /// so 12 is stored as '1'. The stored string must have at least 32 characters, as Init's
    /// strings do. The database is written even when outfitIndex is past the string and nothing
    /// changed.
    /// </summary>
    public void SetSpecialOutfitState(int charIndex, int newState, int outfitIndex = 0)
    {
        if(!_IsValidManIndex(charIndex))
        {
            return;
        }
        if (s_arrayData.costumeStates[charIndex].Length > outfitIndex)
        {
            char[] newArray = new char[32];
            for (int i = 0; i < newArray.Length; ++i)
            {
                if (i == outfitIndex)
                {
                    newArray[i] = newState.ToString()[0];
                }
                else
                {
                    newArray[i] = s_arrayData.costumeStates[charIndex][i];
                }
            }

            s_arrayData.costumeStates[charIndex] = new string(newArray);
        }

        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.SetCharCostumeState(charIndex, s_arrayData.costumeStates[charIndex]);
        }
    }

    //big CG

    /// <summary>
    /// 0 : default angel, 1 : nightmare, 2 : beauty
    /// </summary>
    public bool HasUnlockedBigCG(int CGindex)
    {
        // Cheat builds report every index as unlocked. Indices 0, 1 and 2 first try their own
        // rule, and index 0 returns that rule's answer directly. Indices 1 and 2 fall back to the
        // bigCGState flag when their rule fails, as do all other indices.
        if(GameParam.IsCheatBuild)
        {
            return true;
        }

        switch (CGindex)
        {
            case 0:
                // Index 0 counts characters whose outfit slot 0 is above 0 and needs at least
                // MAN_NUMBER − 6 = 28 of the 34.
                int confessionsDone = 0;
                for (int i = 0; i < DataManager.MAN_NUMBER; ++i)
                {
                    if (Instance.GetSpecialOutfitState(i, 0) > 0)
                    {
                        ++confessionsDone;
                    }
                }
                return confessionsDone >= DataManager.MAN_NUMBER - 6;
            case 1:
                // Index 1 is unlocked when MINI_PRIZE_INDEX is exactly 7 or at least 9; a value of
                // 8 does not unlock it.
                int hasBeatGameIndex = DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.MINI_PRIZE_INDEX);
                if (hasBeatGameIndex == 7 || hasBeatGameIndex >= 9)
                {
                    return true;
                }
                break;
            case 2:
                int allGamesCleared = DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.MINI_PRIZE_INDEX);
                if (allGamesCleared >= 8)
                {
                    return true;
                }
                break;
            default:
                break;
        }
        if (CGindex >= 0 && CGindex < s_arrayData.bigCGState.Length)
        {
            int isUnlockedBigCg = 0;
            int.TryParse(s_arrayData.bigCGState[CGindex].ToString(), out isUnlockedBigCg);
            return isUnlockedBigCg == 1;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Index 0 is unlocked by setting every character's outfit slot 0 to state 2, in one database
    /// batch, which makes the count rule in HasUnlockedBigCG pass. Other indices set their digit in
    /// bigCGState to '1' and store the string.
    /// </summary>
    public void UnlockBigCG(int CGindex)
    {
        switch (CGindex)
        {
            case 0:
                {
                    DatabaseManager.Instance.IsBatchCommit = true;
                    for (int i = 0; i < DataManager.MAN_NUMBER; ++i)
                    {
                        Instance.SetSpecialOutfitState(i, 2, 0);
                    }
                    DatabaseManager.Instance.ExecuteBatchCommands();
                }
                break;
            default:
                if (CGindex >= 0 && CGindex < s_arrayData.bigCGState.Length)
                {
                    char[] newArray = new char[32];
                    for (int i = 0; i < newArray.Length; ++i)
                    {
                        if (i == CGindex)
                        {
                            newArray[i] = '1';
                        }
                        else
                        {
                            newArray[i] = s_arrayData.bigCGState[i];
                        }
                    }

                    s_arrayData.bigCGState = new string(newArray);
                    DatabaseManager.Instance.SetStringValue(DatabaseManager.StringID.BIG_CG_STATE, s_arrayData.bigCGState);
                }
                break;
        }
    }
    //data stuff
    private string _Dir
    {
        get
        {
            // All three platform branches return the same path inside persistentDataPath.
            if (Application.platform == RuntimePlatform.Android)
            {
                return Application.persistentDataPath + "/" + FILE_NAME;
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return Application.persistentDataPath + "/" + FILE_NAME;
            }
            else
            {
                return Application.persistentDataPath + "/" + FILE_NAME;
            }
        }
    }

    private string _PhotoDir
    {
        get
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                return Application.persistentDataPath + "/" + FILE_NAME_EXT;
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return Application.persistentDataPath + "/" + FILE_NAME_EXT;
            }
            else
            {
                return Application.persistentDataPath + "/" + FILE_NAME_EXT;
            }
        }
    }

    /// <summary>
    /// The directory argument is not used. With DatabaseManager present, it writes only the photo
    /// file and returns true even if that write throws. Otherwise it writes the older format,
    /// ArrayData followed by Data's raw bytes. OpenOrCreate does not truncate, so the fixed-size
    /// buffers and padded strings keep each write the same length.
    /// </summary>
    private bool _SaveData(string directory)
    {
        if (DatabaseManager.Instance != null)
        {
            try
            {
                using (FileStream file = File.Open(_PhotoDir, FileMode.OpenOrCreate))
                {
                    using (BinaryWriter w = new BinaryWriter(file))
                    {
                        SaveTool.WriteStruct(w, ref s_photoData);
                        w.Close();
                    }
                    file.Close();
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return true;
        }


        if (_ValidateDirectoryFolder(_Dir, FILE_NAME))
        {
            try
            {
                using (FileStream file = File.Open(_Dir, FileMode.OpenOrCreate))
                {
                    using (BinaryWriter w = new BinaryWriter(file))
                    {
                        SaveTool.WriteStruct(w, ref s_arrayData);
                        // Data goes in as raw marshalled bytes, not through Data.Write, so
                        // _LoadData reads it back with _ConvertBytesToStructData.
                        SaveTool.Write(w, _ConvertStructToBytes(s_data));
                        w.Close();
                    }
                    file.Close();
                }
                return true;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Appends one record to the records file: the text, then the SHA1 of the text without newlines
    /// plus the secret as 40 lowercase hex characters, then a newline. For "abc", the stored string
    /// is "abc", then 40 hex characters, then "\n".
    /// </summary>
    public bool AppendStringToSave(string toSave)
    {
        string directory = Application.persistentDataPath + "/" + "records";
        byte[] tempBytes = Encoding.UTF8.GetBytes(toSave.Replace("\n", string.Empty) + REDEEM_CODE_PASSWORD);
        byte[] hashBytes = new byte[0];
        System.Security.Cryptography.SHA1 sha1 = new SHA1Managed();
        hashBytes = sha1.ComputeHash(tempBytes);

        toSave += System.BitConverter.ToString(hashBytes).Replace("-", string.Empty).ToLower() + "\n";
        try
        {
            using (FileStream file = File.Open(directory, FileMode.Append))
            {
                using (BinaryWriter w = new BinaryWriter(file))
                {
                    SaveTool.Write(w, toSave);
                    w.Close();
                }
                file.Close();
            }
            return true;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return false;
        }
    }

    /// <summary>
    /// Reads the length-prefixed strings that AppendStringToSave wrote, one after another, until
    /// the end of the file or 10,000 strings, and joins them. A missing file is logged and yields
    /// an empty string.
    /// </summary>
    public string GetIAPRecords()
    {
        string directory = Application.persistentDataPath + "/" + "records";
        string result = string.Empty;
        try
        {
            using (FileStream file = File.Open(directory, FileMode.Open))
            {
                using (BinaryReader r = new BinaryReader(file))
                {
                    int count = 0;
                    int maxCount = 10000;
                    while (count++ < maxCount)
                    {
                        if (file.Position < file.Length)
                        {
                            string temp = r.ReadString();
                            result += temp;
                        }
                        else
                        {
                            break;
                        }
                    }
                    r.Close();
                }
                file.Close();
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        return result;
    }

    /// <summary>
    /// Writes the bytes through SaveTool.Write at filePath, opening the file without truncating it.
    /// Failures are logged and return false.
    /// </summary>
    public bool SaveDataToSDcard(string filePath, byte[] toWrite)
    {
        try
        {
            using (FileStream file = File.Open(filePath, FileMode.OpenOrCreate))
            {
                using (BinaryWriter w = new BinaryWriter(file))
                {
                    SaveTool.Write(w, toWrite);
                    w.Close();
                }
                file.Close();
            }
            return true;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return false;
        }
    }

    /// <summary>
    /// Copies the database file into the backup folder, unless any line of the progress file holds
    /// a larger visit total than now. For example, a saved 120 against a current 80 leaves the
    /// older backup in place. The progress line is written before the database copy.
    /// </summary>
    private void _CreateSaveDataBackup()
    {
        if (DatabaseManager.Instance == null)
        {
            return;
        }

        try
        {
            byte[] toWrite = File.ReadAllBytes(DatabaseManager.Instance.DataPath);
            if (!Directory.Exists(DEVICE_PATH))
            {
                Directory.CreateDirectory(DEVICE_PATH);
            }


            if (toWrite != null)
            {
                int numOfTimesPlayed = DatabaseManager.Instance.GetTotalVisitNum();

                string[] currentNum = new string[1];
                if (File.Exists(DEVICE_PATH + "/NMSprogress.txt"))
                {
                    currentNum = File.ReadAllLines(DEVICE_PATH + "/NMSprogress.txt");
                    if (currentNum != null && currentNum.Length > 0)
                    {
                        for (int i = 0; i < currentNum.Length; ++i)
                        {
                            if (!string.IsNullOrEmpty(currentNum[i]))
                            {
                                int newVal = -1;
                                int.TryParse(currentNum[i], out newVal);
                                if (newVal > numOfTimesPlayed)
                                {
                                    return;
                                }
                            }
                        }
                    }
                }
                // Only the first line is replaced; any further lines read from the file are
                // written back unchanged.
                currentNum[0] = numOfTimesPlayed.ToString();

                File.WriteAllLines(DEVICE_PATH + "/NMSprogress.txt", currentNum);
                File.WriteAllBytes(DEVICE_PATH + "/NMS.db", toWrite);
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Overwrites the live database file with the backup copy. It returns false when the folder or
    /// DatabaseManager is missing, or when the read or write throws. The structs in memory are not
    /// reloaded here.
    /// </summary>
    public bool LoadSaveDataBackup()
    {
        if (!Directory.Exists(DEVICE_PATH))
        {
            return false;
        }

        if (DatabaseManager.Instance == null)
        {
            return false;
        }

        try
        {
            byte[] toLoad = File.ReadAllBytes(DEVICE_PATH + "/NMS.db");
            if (toLoad != null)
            {
                File.WriteAllBytes(DatabaseManager.Instance.DataPath, toLoad);
            }
            else
            {
                return false;
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return false;
        }

        return true;
    }

    public bool LoadData()
    {
        return _LoadData(ref s_data, ref s_arrayData);
    }

    /// <summary>
    /// Migrates the isAdsOn PlayerPrefs key into the database, loads the photo file, then looks for
    /// the older save file. If found, it is read, the day is rolled, its contents are copied into
    /// the database and the file is deleted. If it is missing, unreadable or truncated, the
    /// database state is loaded instead. Any other error is logged to analytics and the application
    /// quits.
    /// </summary>
    private bool _LoadData(ref Data unArrayed, ref ArrayData arrayed)
    {
        if(PlayerPrefs.HasKey("isAdsOn"))
        {
            GameParam.IsAdsOn = (PlayerPrefs.GetInt("isAdsOn") == 1);
            if (DatabaseManager.Instance != null)
            {
                try
                {
                    DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.IS_ADS_ON, GameParam.IsAdsOn);
                    // The key is deleted only after the database write succeeded, so a failed
                    // migration is tried again on the next load.
                    PlayerPrefs.DeleteKey("isAdsOn");
                    PlayerPrefs.Save();
                }
                catch(Exception e)
                {
                    Debug.Log(e);
                }
            }
        }

        try
        {
            using (FileStream file = File.Open(_PhotoDir, FileMode.Open))
            {
                using (BinaryReader r = new BinaryReader(file))
                {
                    LoadTool.ReadStruct(r, ref s_photoData);
                    r.Close();
                }
                file.Close();
            }
        }
        catch (Exception e)
        {
            // A missing photo file is created at once from the default PhotoData; with a database
            // present, _SaveData writes only that file.
            if (e is FileNotFoundException)
            {
                Debug.Log("create new data for photos");
                _SaveData(_Dir);
            }
            else
            {
                Debug.LogError(e);
            }
        }

        if (_ValidateDirectoryFolder(_Dir, FILE_NAME))
        {
            try
            {
                using (FileStream file = File.Open(_Dir, FileMode.Open))
                {
                    using (BinaryReader r = new BinaryReader(file))
                    {
                        LoadTool.ReadStruct(r, ref arrayed);

                        byte[] myBytes = null;
                        // Reads exactly as many bytes as the current Data marshals to. The older
                        // file therefore has to match the present field layout of Data.
                        LoadTool.Read(r, out myBytes, _ConvertStructToBytes(unArrayed).Length);
                        unArrayed = _ConvertBytesToStructData(myBytes);

                        r.Close();
                    }
                    file.Close();
                }

                // The day is rolled before the transfer, so the values copied into the database
                // already include today's reset.
                _SetDaysPlaying();
                try
                {
                    _CopyStructsToDatabase(true);
                    // Deleting the older file after the transfer makes every later load take the
                    // database path below.
                    File.Delete(_Dir);
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                }

                return true;
            }
            catch (Exception e)
            {
                if (e is FileNotFoundException || e is System.IO.IsolatedStorage.IsolatedStorageException || e is EndOfStreamException)
                {
                    // A truncated older file is deleted so the next load does not fail on it
                    // again.
                    if (e is EndOfStreamException)
                    {
                        File.Delete(_Dir);
                    }

                    if (DatabaseManager.Instance != null)
                    {
                        int daysEasterEvent = DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.DAYS_EASTER_EVENT);
                        int easterNoneBluePink = DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.EASTER_NONE_BLUE_PINK);

                        // At seven or more days of the Easter event, one of two costumes, index 4
                        // or 26, is granted depending on EASTER_NONE_BLUE_PINK. Setting a count of
                        // 1 means repeated loads grant nothing more.
                        if (daysEasterEvent >= 7)
                        {
                            if (easterNoneBluePink == 2)
                            {
                                SetCostumeCount(4, 1);
                            }
                            else
                            {
                                SetCostumeCount(26, 1);
                            }
                        }

                        _CopyStructsFromDatabase();
                        _SetDaysPlaying();
                        return true;
                    }

                    // No database and no file: the defaults from Init are saved as the new game.
                    Debug.Log("No data found. Creating new save file at " + _Dir);
                    SaveToDevice();
                }
                else
                {

                    if (GoogleAnalyticsV3.instance != null)
                        GoogleAnalyticsV3.instance.LogScreen("Error: " + e.ToString());
                    Debug.Log(e);
                    Application.Quit();
                }

                return false;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// DatabaseManager fills both structs by ref, replacing the defaults or values read earlier.
    /// </summary>
    private void _CopyStructsFromDatabase()
    {
        if (DatabaseManager.Instance != null)
        {
            DatabaseManager databa = DatabaseManager.Instance;

            databa.LoadData(ref s_data, ref s_arrayData);
        }
    }

    /// <summary>
    /// Sends the six per-character values of every one of the 34 characters, so one name or photo
    /// change costs 34 database calls.
    /// </summary>
    public void SaveCharacterData()
    {
        if (DatabaseManager.Instance != null)
        {
            DatabaseManager databa = DatabaseManager.Instance;
            for (int i = 0; i < MAN_NUMBER; ++i)
            {
                databa.SetCharData(i, s_arrayData.nameIndex[i], s_arrayData.visitCounts[i], s_arrayData.charStates[i], s_arrayData.charIntervals[i], s_arrayData.favPhotoIndex[i * 2], s_arrayData.favPhotoIndex[(i * 2) + 1]);
            }
        }
    }

    /// <summary>
    /// Copies the older save into the database in one batch. Only the main photo bank, the first
    /// fourteen tables, coffee slots 1 and 2 and the item counts below ITEM_NUMBER are sent.
    /// </summary>
    private void _CopyStructsToDatabase(bool isTransfer = false)
    {
        if (DatabaseManager.Instance != null)
        {
            DatabaseManager databa = DatabaseManager.Instance;

            databa.IsBatchCommit = true;

            databa.SetIntegerValue(DatabaseManager.IntBoolID.IS_BGM_ON, s_data.bgmOn);
            databa.SetIntegerValue(DatabaseManager.IntBoolID.IS_SFX_ON, s_data.sfxOn);
            databa.SetIntegerValue(DatabaseManager.IntBoolID.HAS_DONE_TUTORIAL, s_data.hasDoneTutorial);
            databa.SetIntegerValue(DatabaseManager.IntBoolID.HAS_UPGRADED_CAFE, s_data.hasUpgradedCafe);
            databa.SetIntegerValue(DatabaseManager.IntBoolID.HAS_COMPLETED_DAILY_REWARDS, s_data.hasCompletedDailyRewards);
            databa.SetIntegerValue(DatabaseManager.IntBoolID.COINS, s_data.coins);
            databa.SetIntegerValue(DatabaseManager.IntBoolID.GEMS, s_data.gems);
            databa.SetIntegerValue(DatabaseManager.IntBoolID.COFFEE_EQUIP_INDEX_1, s_data.coffeeEquip);
            databa.SetIntegerValue(DatabaseManager.IntBoolID.COFFEE_EQUIP_INDEX_2, s_data.coffeeEquip2);
            databa.SetFloatValue(DatabaseManager.FloatingID.COFFEE_EQUIP_AMOUNT_1, s_data.coffeeAmount);
            databa.SetFloatValue(DatabaseManager.FloatingID.COFFEE_EQUIP_AMOUNT_2, s_data.coffeeAmount2);
            databa.SetIntegerValue(DatabaseManager.IntBoolID.THEME_EQUIP_INDEX, s_data.themeEquip);
            databa.SetIntegerValue(DatabaseManager.IntBoolID.DAYS_PLAYING, s_data.daysPlaying);
            databa.SetStringValue(DatabaseManager.StringID.CAFE_NAME, s_arrayData.cafeName.Replace(" ", string.Empty));
            databa.SetStringValue(DatabaseManager.StringID.OWNER_NAME, s_arrayData.ownerName.Replace(" ", string.Empty));
            databa.SetStringValue(DatabaseManager.StringID.SCREEN_NAME, s_arrayData.screenName.Replace(" ", string.Empty));
            databa.SetStringValue(DatabaseManager.StringID.TOKEN, s_arrayData.token.Replace(" ", string.Empty));
            databa.SetStringValue(DatabaseManager.StringID.TOKEN_SECRET, s_arrayData.tokenSecret.Replace(" ", string.Empty));
            databa.SetStringValue(DatabaseManager.StringID.USER_ID, s_arrayData.userID.Replace(" ", string.Empty));

            for (int i = 0; i < MAN_NUMBER; ++i)
            {
                databa.SetCharData(i, s_arrayData.nameIndex[i], s_arrayData.visitCounts[i],
                    s_arrayData.charStates[i], s_arrayData.charIntervals[i],
                    s_arrayData.favPhotoIndex[i * 2], s_arrayData.favPhotoIndex[(i * 2) + 1]);

                for (int p = 0; p < MAX_PHOTOS_PER_MAN; ++p)
                {
                    databa.SetPhotoSizeData(i, p, s_arrayData.actualSizes[i][p], s_arrayData.photoData[i][p]);
                }

                for (int l = 0; l < ITEM_NUMBER; ++l)
                {
                    databa.SetItemUseCounts(i, l, s_arrayData.itemUseCounts[i][l]);
                }
            }

            for (int i = 0; i < ITEM_NUMBER; ++i)
            {
                databa.SetIntegerValue(DatabaseManager.IntArrayID.ITEM_COUNTS, i, s_arrayData.itemCounts[i]);
            }

            // In a transfer, the five extra itemCounts entries become themeCounts 0..4 before the
            // theme counts are written.
            if (isTransfer)
            {
                for (int i = 0; i < 5; ++i)
                {
                    s_arrayData.themeCounts[i] = s_arrayData.itemCounts[ITEM_NUMBER + i];
                }
            }

            for (int i = 0; i < THEME_NUMBER; ++i)
            {
                databa.SetIntegerValue(DatabaseManager.IntArrayID.THEME_COUNTS, i, s_arrayData.themeCounts[i]);
            }

            for (int i = 0; i < COFFEE_NUMBER; ++i)
            {
                databa.SetIntegerValue(DatabaseManager.IntArrayID.COFFEE_COUNTS, i, s_arrayData.coffeeCounts[i]);
            }

            for (int i = 0; i < 14; ++i)
            {
                databa.SetAreaValues(i, s_arrayData.areaChars[i], s_arrayData.areaItems[i]);
            }

            for (int i = 0; i < MAX_LOG_COUNT; ++i)
            {
                databa.SetLogValues(i, s_arrayData.logChars[i], s_arrayData.logItems[i], s_arrayData.logPayment[i]);
            }

            //end
            databa.ExecuteBatchCommands();
        }
    }

    /// <summary>
    /// Returns true for every input, so the save and load paths that test it always go ahead.
    /// </summary>
    private bool _ValidateDirectoryFolder(string fileDir, string fileName)
    {
        return true;
    }
}
