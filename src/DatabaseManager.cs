/*
 * Loads and saves a game's persistent state in a local SQLite file and upgrades older files in
 * place before anything reads them. The manager lifecycle drives it: `_Initialize` resets state,
 * then `_HasInitialized` is polled until `DbAccess.VerifyDatabases` succeeds. On the first poll
 * after that, `_UpdateDatabase` probes which seed rows, tables and columns are missing and queues
 * the fixes as one batched transaction. After that, public getters and setters turn each call into
 * a single SQL statement. Every statement goes through `_SqlCommand`, `_SqlCountCommand` or
 * `_SqlSelectCommand`, and each of these opens its own connection to `_Dir`. `_SqlCommand` either
 * runs its statement at once or adds it to `m_commandQueue` while batch mode is on.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using Mono.Data.Sqlite;

public class DatabaseManager : Manager
{
    #region Member Variables
    /// <summary>
    /// Source file names handed to `DbAccess.VerifyDatabases`. Its length sets the size of
    /// `m_perDataPaths` in `_Initialize`.
    /// </summary>
    private string[] m_dataPaths = {"NMS.db"};

    private enum DbType {GAME};
    /// <summary>
    /// Migration flags, one per schema change. `_SetBooleans` sets each flag to true when the
    /// matching `characters` column is absent. `m_willCreateCostumeTable` is set when the
    /// `costumes` table is absent. `_RunUpdates` reads the flags to decide which `CREATE`/`ALTER`
    /// statements to run.
    /// </summary>
    private bool m_willAddInterHeartColumn = false, m_willAddCostumeBodyColumn = false, m_willAddCostumeHeadColumn = false, m_willAddCostumeSpecialColumn = false, m_willAddAutoStateColumn = false, m_willAddAutoStateColumn2 = false, m_willCreateCostumeTable = false, m_willAddNewHeartColumn = false, m_willAddNewVisitCount = false, m_willAddHeartSegments = false, m_willAddBdayCGUnlock = false, m_willAddHeartLastVisitNum = false, m_willAddInteractionTimeStamp = false, m_willAddCoinIndexColumn = false, m_willAddHeartSegments2 = false, m_willAddCostumeStateColumn = false, m_willAddInterHeartColumn2 = false, m_willAddInteractionTimeStamp2 = false, m_willAddHeartLastVisitNum2 = false, m_willAddMiniGameColumn = false, m_willAddHeartLastVisitNum3 = false, m_willAddNewSLMVisitNum = false, m_willAddNewSLMHeartNum = false, m_willAddNewConfessionHearts = false, m_willAddConfessionTimeStamp = false, m_willAddConfessionHasDone = false, m_willAddValentinesHearts = false;
    /// <summary>
    /// Number of rows found in `logvalues` during `_SetBooleans`. `_RunUpdates` appends rows from
    /// this count up to 300 (10*30), so an existing log of 120 rows gets L_id 120 to 299 added.
    /// </summary>
    private int m_logCount = 0;
    /// <summary>
    /// Guards `_OnMailErrorButtonPress` so only the first SQL error after `_Initialize` opens a
    /// mail draft; later errors are only logged.
    /// </summary>
    private bool m_isMailOpen = false;
    /// <summary>
    /// Parallel to `m_checkUpdateStrings` and `m_updateStrings`. Entry i is true when check query i
    /// found no rows, so insert i must run. It stays null until the databases are verified, and its
    /// creation marks that migration has started.
    /// </summary>
    private bool[] m_willRunString;
    /// <summary>
    /// Seed rows added by later schema versions. Entry i is run only when entry i of
    /// `m_checkUpdateStrings` counts zero rows, so both arrays must keep the same length and order.
    /// The ids follow the enum ordinals: IB_id 11 to 44 match `IntBoolID` values `IS_ADS_ON`
    /// through `NEWYEAR_SLOT_2`, S_id 6 to 11 match `StringID` `DATE_TIME` through `FB_INVITES`,
    /// and F_id 2 is `FloatingID.COFFEE_EQUIP_AMOUNT_3`.
    /// </summary>
    private readonly String[] m_updateStrings = {
        "INSERT INTO areas " + "(A_id, C_id, I_id) VALUES (12, -1, -1)",
        "INSERT INTO areas " + "(A_id, C_id, I_id) VALUES (13, -1, -1)",
        "INSERT INTO areas " + "(A_id, C_id, I_id) VALUES (14, -1, -1)",
        "INSERT INTO areas " + "(A_id, C_id, I_id) VALUES (15, -1, -1)",
        "INSERT INTO areas " + "(A_id, C_id, I_id) VALUES (16, -1, -1)",
        "INSERT INTO areas " + "(A_id, C_id, I_id) VALUES (17, -1, -1)",
        "INSERT INTO areas " + "(A_id, C_id, I_id) VALUES (18, -1, -1)",
        "INSERT INTO areas " + "(A_id, C_id, I_id) VALUES (19, -1, -1)",
        "INSERT INTO areas " + "(A_id, C_id, I_id) VALUES (20, -1, -1)",

        "INSERT INTO integersandbooleans " + "(IB_id, val) VALUES (11, 1)",
        "INSERT INTO integersandbooleans " + "(IB_id, val) VALUES (12, 0)",
        "INSERT INTO integersandbooleans " + "(IB_id, val) VALUES (13, 0)",
        "INSERT INTO integersandbooleans " + "(IB_id, val) VALUES (14, 0)",
        "INSERT INTO integersandbooleans " + "(IB_id, val) VALUES (15, 0)",
        "INSERT INTO integersandbooleans " + "(IB_id, val) VALUES (16, 0)",
        "INSERT INTO integersandbooleans " + "(IB_id, val) VALUES (17, 0)",
        "INSERT INTO integersandbooleans " + "(IB_id, val) VALUES (18, 0)",
        "INSERT INTO integersandbooleans " + "(IB_id, val) VALUES (19, 0)",
        "INSERT INTO integersandbooleans " + "(IB_id, val) VALUES (20, 0)",
        "INSERT INTO integersandbooleans " + "(IB_id, val) VALUES (21, 0)",
        "INSERT INTO integersandbooleans " + "(IB_id, val) VALUES (22, 0)",
        "INSERT INTO integersandbooleans " + "(IB_id, val) VALUES (23, 0)",
        "INSERT INTO integersandbooleans " + "(IB_id, val) VALUES (24, 0)",
        "INSERT INTO integersandbooleans " + "(IB_id, val) VALUES (25, 0)",
        "INSERT INTO integersandbooleans " + "(IB_id, val) VALUES (26, 0)",
        "INSERT INTO integersandbooleans " + "(IB_id, val) VALUES (27, 0)",
        "INSERT INTO integersandbooleans " + "(IB_id, val) VALUES (28, 0)",
        "INSERT INTO integersandbooleans " + "(IB_id, val) VALUES (29, 0)",
        "INSERT INTO integersandbooleans " + "(IB_id, val) VALUES (30, 0)",
        "INSERT INTO integersandbooleans " + "(IB_id, val) VALUES (31, 0)",
        "INSERT INTO integersandbooleans " + "(IB_id, val) VALUES (32, 0)",
        "INSERT INTO integersandbooleans " + "(IB_id, val) VALUES (33, 0)",
        "INSERT INTO integersandbooleans " + "(IB_id, val) VALUES (34, 0)",
        "INSERT INTO integersandbooleans " + "(IB_id, val) VALUES (35, 0)",
        "INSERT INTO integersandbooleans " + "(IB_id, val) VALUES (36, 0)",
        "INSERT INTO integersandbooleans " + "(IB_id, val) VALUES (37, -1)",
        "INSERT INTO integersandbooleans " + "(IB_id, val) VALUES (38, -1)",
        "INSERT INTO integersandbooleans " + "(IB_id, val) VALUES (39, -1)",
        "INSERT INTO integersandbooleans " + "(IB_id, val) VALUES (40, 0)",
        "INSERT INTO integersandbooleans " + "(IB_id, val) VALUES (41, 0)",
        "INSERT INTO integersandbooleans " + "(IB_id, val) VALUES (42, 0)",
        "INSERT INTO integersandbooleans " + "(IB_id, val) VALUES (43, 0)",
        "INSERT INTO integersandbooleans " + "(IB_id, val) VALUES (44, 0)",
        
        "INSERT INTO coffee " + "(Co_id, countVal) VALUES (5, 0)",
        "INSERT INTO coffee " + "(Co_id, countVal) VALUES (6, 0)",

        "INSERT INTO strings " + "(S_id, val) VALUES (6, \"\")",
        "INSERT INTO strings " + "(S_id, val) VALUES (7, \"\")",
        "INSERT INTO strings " + "(S_id, val) VALUES (8, \"\")",
        "INSERT INTO strings " + "(S_id, val) VALUES (9, \"\")",
        "INSERT INTO strings " + "(S_id, val) VALUES (10, \"\")",
        "INSERT INTO strings " + "(S_id, val) VALUES (11, \"\")",

        "INSERT INTO floating " + "(F_id, val) VALUES (2, 0)",
    };

    /// <summary>
    /// Existence probes paired index-for-index with `m_updateStrings`. `_SqlCountCommand` wraps
    /// each one in a `COUNT(*)`, and a count below 1 marks the matching insert to run. No entry
    /// mentions `costumes`, so the costume-table skip in `_SetBooleans` never applies to the
    /// current entries.
    /// </summary>
    private readonly String[] m_checkUpdateStrings = {
        "SELECT * FROM areas WHERE (A_id=12)",
        "SELECT * FROM areas WHERE (A_id=13)",
        "SELECT * FROM areas WHERE (A_id=14)",
        "SELECT * FROM areas WHERE (A_id=15)",
        "SELECT * FROM areas WHERE (A_id=16)",
        "SELECT * FROM areas WHERE (A_id=17)",
        "SELECT * FROM areas WHERE (A_id=18)",
        "SELECT * FROM areas WHERE (A_id=19)",
        "SELECT * FROM areas WHERE (A_id=20)",

        "SELECT * FROM integersandbooleans WHERE (IB_id=11)",
        "SELECT * FROM integersandbooleans WHERE (IB_id=12)",
        "SELECT * FROM integersandbooleans WHERE (IB_id=13)",
        "SELECT * FROM integersandbooleans WHERE (IB_id=14)",
        "SELECT * FROM integersandbooleans WHERE (IB_id=15)",
        "SELECT * FROM integersandbooleans WHERE (IB_id=16)",
        "SELECT * FROM integersandbooleans WHERE (IB_id=17)",
        "SELECT * FROM integersandbooleans WHERE (IB_id=18)",
        "SELECT * FROM integersandbooleans WHERE (IB_id=19)",
        "SELECT * FROM integersandbooleans WHERE (IB_id=20)",
        "SELECT * FROM integersandbooleans WHERE (IB_id=21)",
        "SELECT * FROM integersandbooleans WHERE (IB_id=22)",
        "SELECT * FROM integersandbooleans WHERE (IB_id=23)",
        "SELECT * FROM integersandbooleans WHERE (IB_id=24)",
        "SELECT * FROM integersandbooleans WHERE (IB_id=25)",
        "SELECT * FROM integersandbooleans WHERE (IB_id=26)",
        "SELECT * FROM integersandbooleans WHERE (IB_id=27)",
        "SELECT * FROM integersandbooleans WHERE (IB_id=28)",
        "SELECT * FROM integersandbooleans WHERE (IB_id=29)",
        "SELECT * FROM integersandbooleans WHERE (IB_id=30)",
        "SELECT * FROM integersandbooleans WHERE (IB_id=31)",
        "SELECT * FROM integersandbooleans WHERE (IB_id=32)",
        "SELECT * FROM integersandbooleans WHERE (IB_id=33)",
        "SELECT * FROM integersandbooleans WHERE (IB_id=34)",
        "SELECT * FROM integersandbooleans WHERE (IB_id=35)",
        "SELECT * FROM integersandbooleans WHERE (IB_id=36)",
        "SELECT * FROM integersandbooleans WHERE (IB_id=37)",
        "SELECT * FROM integersandbooleans WHERE (IB_id=38)",
        "SELECT * FROM integersandbooleans WHERE (IB_id=39)",
        "SELECT * FROM integersandbooleans WHERE (IB_id=40)",
        "SELECT * FROM integersandbooleans WHERE (IB_id=41)",
        "SELECT * FROM integersandbooleans WHERE (IB_id=42)",
        "SELECT * FROM integersandbooleans WHERE (IB_id=43)",
        "SELECT * FROM integersandbooleans WHERE (IB_id=44)",

        "SELECT * FROM coffee WHERE (Co_id=5)",
        "SELECT * FROM coffee WHERE (Co_id=6)",

        "SELECT * FROM strings WHERE (S_id=6)",
        "SELECT * FROM strings WHERE (S_id=7)",
        "SELECT * FROM strings WHERE (S_id=8)",
        "SELECT * FROM strings WHERE (S_id=9)",
        "SELECT * FROM strings WHERE (S_id=10)",
        "SELECT * FROM strings WHERE (S_id=11)",

        "SELECT * FROM floating WHERE (F_id=2)",
    };

    /// <summary>
    /// Each ordinal is used directly as `S_id` in the `strings` table, so `USER_ID` is row 0 and
    /// `FB_INVITES` is row 11. A new member needs a seeded row with the same id, and `SIZE` must
    /// stay last.
    /// </summary>
    public enum StringID
    {
      USER_ID,
      SCREEN_NAME,
      TOKEN,
      TOKEN_SECRET,
      OWNER_NAME,
      CAFE_NAME,
      DATE_TIME,
      LATEST_URL,
      PLAYER_ID,
      FRIEND_CODES,
      BIG_CG_STATE,
      FB_INVITES,
      SIZE
    };

    /// <summary>
    /// Each ordinal is the `IB_id` of a row in `integersandbooleans`, for example `COINS` is 5 and
    /// `IS_NEW_PLAYER` is 35. `LoadData` also reads the first twelve by position, so members must
    /// never be reordered, only appended before `SIZE` together with a new seed insert and probe.
    /// </summary>
    public enum IntBoolID
    {
      IS_BGM_ON,
      IS_SFX_ON,
      HAS_DONE_TUTORIAL,
      HAS_UPGRADED_CAFE,
      HAS_COMPLETED_DAILY_REWARDS,
      COINS,
      GEMS,
      COFFEE_EQUIP_INDEX_1,
      COFFEE_EQUIP_INDEX_2,
      THEME_EQUIP_INDEX,
      DAYS_PLAYING,
      IS_ADS_ON,
      DAYS_EASTER_EVENT,
      EASTER_NONE_BLUE_PINK,
      REDEEM_CODE_STATE,
      HAS_DONE_CLOSET_TUTORIAL,
      REDEEM_CODE_STATE_2,
      HAS_SEEN_BDAY_NOTIF,
      HAS_RECEIVED_DAILY,
      WILL_HIDE_POPUP,
      IS_NOTIF_ON,
      TICKET_COUNT,
      MINI_HIGHSCORE_ONE,
      MINI_HIGHSCORE_TWO,
      MINI_PRIZE_INDEX,
      REDEEM_CODE_STATE_3,
      IS_AUTOSAVE_ON,
      HAS_UPGRADED_CAFE_2,
      /// <summary>
      /// Ordinal 28. `LoadData` reads it as `row[28]` and only when the table holds more than 28
      /// rows, which keeps files without this row loadable.
      /// </summary>
      COFFEE_EQUIP_INDEX_3,
      MINIGAME_COUNT,
      SAVE_VERSION,
      HALLOWEEN_SLOT_1,
      HALLOWEEN_SLOT_2,
      HALLOWEEN_SLOT_3,
      HALLOWEEN_SLOT_4,
      IS_NEW_PLAYER,
      FB_INVITE_COUNT,
      SALES_COINS,
      SALES_GEMS,
      BF_INDEX,
      XMAS_SLOT_1,
      XMAS_SLOT_2,
      BF_LASTVISITCOUNT,
      NEWYEAR_SLOT_1,
      NEWYEAR_SLOT_2,
      SIZE
    };

    /// <summary>
    /// Ordinals are `F_id` values in the `floating` table. `COFFEE_EQUIP_AMOUNT_3` (2) is the row
    /// seeded by migration.
    /// </summary>
    public enum FloatingID
    {
      COFFEE_EQUIP_AMOUNT_1,
      COFFEE_EQUIP_AMOUNT_2,
      COFFEE_EQUIP_AMOUNT_3,
      SIZE
    };

    /// <summary>
    /// Selects which table and column the `IntArrayID` overload of `SetIntegerValue` writes.
    /// `VISIT_COUNTS`, `CHAR_STATES` and `CHAR_INTERVALS` have no case there and fall through to
    /// `default`, which writes nothing.
    /// </summary>
    public enum IntArrayID
    {
      FAV_PHOTO_INDEX1,
      FAV_PHOTO_INDEX2,
      COFFEE_COUNTS,
      ITEM_COUNTS,
      THEME_COUNTS,
      AREA_ITEMS,
      AREA_CHARS,
      VISIT_COUNTS,
      CHAR_STATES,
      CHAR_INTERVALS,
      LOG_ITEMS,
      LOG_CHARS,
      LOG_PAYMENT,
      COSTUME_INDEX_BODY,
      AUTO_PLAY_STATE,
      AUTO_PLAY_STATE_TWO,
      COSTUME_INDEX_HEAD,
      COSTUME_INDEX_SPECIAL,
      COSTUME_COUNTS,
      SIZE
    };

    /// <summary>
    /// Per-platform database locations. `_Initialize` replaces this with an array sized like
    /// `m_dataPaths`, and it is passed by ref to `DbAccess.VerifyDatabases`. `DataPath` exposes
    /// entry 0, while the SQL helpers use `_Dir` instead.
    /// </summary>
    private string[] m_perDataPaths = {Application.persistentDataPath + "/NMS.db"};

    /// <summary>
    /// Set in `_Initialize` and cleared in `_Dispose`, so `Instance` is null before initialization
    /// and after disposal.
    /// </summary>
    private static DatabaseManager s_instance = null;
    /// <summary>
    /// Becomes true only at the end of `_UpdateDatabase`. `_HasInitialized` keeps reporting false
    /// until then.
    /// </summary>
    private bool m_hasFinishedUpdating = false;
    /// <summary>
    /// Progress counter owned by `DbAccess.VerifyDatabases` across polls. It is passed by ref and
    /// reset to 0 in `_Initialize`.
    /// </summary>
    private int m_verificationIndex = 0;
    /// <summary>
    /// Download handle shared with `DbAccess.VerifyDatabases` by ref and disposed in `_Dispose`.
    /// </summary>
    private WWW m_dbWWW;

    /// <summary>
    /// One deferred write: the SQL text plus at most one named parameter. Queued while batch mode
    /// is on and replayed by the list overload of `_SqlCommand`.
    /// </summary>
    private struct CommandStruct
    {
        public String command;
        public SqliteParameter param;

        public CommandStruct(String command, SqliteParameter param)
        {
            this.command = command;
            this.param = param;
        }
    };
    #endregion

    #region Accessors
    /// <summary>
    /// Get static instance of this class
    /// </summary>
    public static DatabaseManager Instance
    {
        get
        {
            return s_instance;
        }
    }

    /// <summary>
    /// Gets the data path.
    /// </summary>
    /// <value>The data path.</value>
    public string DataPath 
    {
      get
      {
        // Returns whatever sits in slot 0 after `_Initialize` resized the array, so it depends on
        // `DbAccess.VerifyDatabases` having filled it.
        return m_perDataPaths[0];
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is batch commit.
    /// </summary>
    /// <value><c>true</c> if this instance is batch commit; otherwise, <c>false</c>.</value>
    public bool IsBatchCommit
    {
      get
      {
        return this.m_isBatchCommit;
      }
      // Creating the queue here guarantees `_SqlCommand` has a list to append to as soon as
      // batching is switched on, even if the queue was never allocated.
      set
      {
        this.m_isBatchCommit = value;

        if (this.m_commandQueue == null)
        {
          this.m_commandQueue = new List<CommandStruct>();
        }
      }
    }
    #endregion

    #region Batch SQL Commands
    /// <summary>
    /// While true, `_SqlCommand(String, SqliteParameter)` appends to `m_commandQueue` instead of
    /// executing. `ExecuteBatchCommands` and a failed batch both clear it.
    /// </summary>
    private bool m_isBatchCommit;
    /// <summary>
    /// Pending batched writes. Replaced with a fresh list after each batch run, so commands are
    /// never replayed twice.
    /// </summary>
    private List<CommandStruct> m_commandQueue;
    #endregion

    #region Overrides
    /// <summary>
    /// Initialize this manager
    /// </summary>
    /// <param name="param"></param>
    protected override void _Initialize(params object[] param)
    {
        // Re-arms the error mail so one report can be opened per initialization.
        m_isMailOpen = false;
        // Publishes the instance before verification finishes, so `Instance` is non-null while
        // `_HasInitialized` still returns false.
        s_instance = this;
        this.m_commandQueue = new List<CommandStruct>();
        // Replaces the field initializer with an array of the same length, so any path in it must
        // come from `DbAccess.VerifyDatabases`.
        m_perDataPaths = new String[m_dataPaths.Length];
        m_verificationIndex = 0;
    }

    /// <summary>
    /// Updates at fixed intervals
    /// </summary>
    /// <param name="dt"></param>
    protected override void _Update(float dt)
    {
    }  

    /// <summary>
    /// Dispose of this manager
    /// </summary>
    protected override void _Dispose()
    {
        s_instance = null;
        m_dbWWW.Dispose();
    }  

    /// <summary>
    /// Determine if manager has finished initializing or not
    /// </summary>
    /// <returns></returns>
    protected override bool _HasInitialized()
    {
      // Polled each frame by the manager framework. Any call before verification succeeds returns
      // false, so no SQL runs against an unverified file.
      if(!DbAccess.VerifyDatabases(ref m_dbWWW, ref m_verificationIndex, m_dataPaths, ref m_perDataPaths))
      {
          return false;
      }

      // `m_willRunString` is null only before the first successful verification, so migration runs
      // once per instance lifetime even though this method keeps being polled.
      if(m_willRunString == null)
      {
        m_willRunString = new bool[m_checkUpdateStrings.Length];
        // Runs synchronously. The probe queries and the whole batched migration finish inside this
        // single poll.
        _UpdateDatabase();
      }

      if(!m_hasFinishedUpdating)
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Unpauses this manager after it's been paused
    /// </summary>
    protected override void _Unpause()
    {
    }
    #endregion


    #region Load/Save Methods
    /// <summary>
    /// Loads data from database
    /// </summary>
    /// <param name="dataStruct"></param>
    /// <param name="arrDataStruct"></param>
    public void LoadData(ref DataManager.Data dataStruct, ref DataManager.ArrayData arrDataStruct)
    {
      // Reads every table into the two data structs in a fixed order. Whenever a query returns
      // null, meaning a `SqliteException` was reported, it logs and returns early, leaving later
      // fields unset. Most tables are indexed by row position after `ORDER BY` id, so row i is
      // assumed to hold id i; this holds only while ids run contiguously from 0.
      object[][] row;

      //IB
      row = _SqlSelectCommand("SELECT val FROM integersandbooleans ORDER BY (IB_id) ASC");
      if (row == null)
      {
        Debug.Log ("no result");
        return;
      }
      else
      {
        // Row index equals `IB_id` because of the ascending order: `row[0]` is `IS_BGM_ON`,
        // `row[6]` is `GEMS`. Any value other than 1, including the -1 used for a NULL integer,
        // becomes false.
        dataStruct.bgmOn = (int)row[0][0] == 1 ? true : false;
        dataStruct.sfxOn = (int)row[1][0] == 1 ? true : false;
        dataStruct.hasDoneTutorial = (int)row[2][0] == 1 ? true : false;
        dataStruct.hasUpgradedCafe = (int)row[3][0] == 1 ? true : false;
        dataStruct.hasCompletedDailyRewards = (int)row[4][0] == 1 ? true : false;
        // Currency and equip values are wrapped in `SecureInt` as soon as they leave the database.
        dataStruct.coins = new PRIRORA.Security.SecureInt((int)row[5][0]);
        dataStruct.gems = new PRIRORA.Security.SecureInt((int)row[6][0]);
        // In cheat builds the loaded coins and gems are replaced after the read, relying on
        // `SecureInt` accepting a plain int; the stored values are not touched.
        if(GameParam.IsCheatBuild)
        {
          dataStruct.coins = 999999;
          dataStruct.gems = 999999;
        }

        dataStruct.coffeeEquip = new PRIRORA.Security.SecureInt((int)row[7][0]);
        dataStruct.coffeeEquip2 = new PRIRORA.Security.SecureInt((int)row[8][0]);
        dataStruct.themeEquip = new PRIRORA.Security.SecureInt((int)row[9][0]);
        dataStruct.daysPlaying = (int)row[10][0];
        // The ads flag goes straight into a static `GameParam` setting rather than into
        // `dataStruct`.
        GameParam.IsAdsOn = (int)row[11][0] == 1 ? true : false;

        // Older files may lack IB_id 28 (`COFFEE_EQUIP_INDEX_3`). A table of 28 rows or fewer
        // leaves `coffeeEquip3` unchanged.
        if(row.Length > 28)
        {
          dataStruct.coffeeEquip3 = new PRIRORA.Security.SecureInt((int)row[28][0]);
        }
      }

      // These three values use `GetIntegerValue`, so each opens its own connection. A failed query
      // stores -1.
      dataStruct.salesCoins = new PRIRORA.Security.SecureInt(GetIntegerValue(IntBoolID.SALES_COINS));
      dataStruct.salesGems = new PRIRORA.Security.SecureInt(GetIntegerValue(IntBoolID.SALES_GEMS));
      dataStruct.bfLastVisitNum = GetIntegerValue(IntBoolID.BF_LASTVISITCOUNT);

      //Strings
      row = _SqlSelectCommand("SELECT val FROM strings ORDER BY (S_id) ASC");
      if (row == null)
      {
        Debug.Log ("no result");
        return;
      }
      else
      {
        // String rows are indexed by `S_id`. A NULL `TEXT` value arrives as null, so these fields
        // can be null rather than empty.
        arrDataStruct.userID = (string)row[0][0];
        arrDataStruct.screenName = (string)row[1][0];
        arrDataStruct.token = (string)row[2][0];
        arrDataStruct.tokenSecret = (string)row[3][0];
        arrDataStruct.ownerName = (string)row[4][0];
        arrDataStruct.cafeName = (string)row[5][0];

        // Unless the tutorial is done or this is a cheat build, loading stops here whenever the
        // owner name differs from the fixed literal below. Floats, photos, characters, counts,
        // areas and logs are then left as the caller supplied them.
        if(!dataStruct.hasDoneTutorial && !GameParam.IsCheatBuild)
        {
          if(arrDataStruct.ownerName != "\n\n\n\n\n")
          {
            return;
          }
        }
      }

      //Floats
      row = _SqlSelectCommand("SELECT val FROM floating ORDER BY (F_id) ASC");
      if (row == null)
      {
        Debug.Log ("no result");
        return;
      }
      else
      {
        // `REAL` columns arrive boxed as float, and NULL ones as -1f, so the cast holds.
        // `coffeeAmount3` is read only when F_id 2 exists.
        dataStruct.coffeeAmount = (float)row[0][0];
        dataStruct.coffeeAmount2 = (float)row[1][0];

        if(row.Length > 2)
        {
          dataStruct.coffeeAmount3 = (float)row[2][0];
        }
      }

      row = _SqlSelectCommand("SELECT C_id, slotIndex, byteData, actualSize FROM photos");
      if (row == null)
      {
        Debug.Log ("no result");
        return;
      }
      else
      {
        // Allocates a full `PhotoSize` by `kPhotoMaxCount` grid up front, so slots with no
        // matching row keep a null byte array and a size of 0.
        arrDataStruct.photoData = new byte[GameParam.PhotoSize][][];
        arrDataStruct.actualSizes = new int[GameParam.PhotoSize][];
        for(int i = 0; i < GameParam.PhotoSize; ++i)
        {
          arrDataStruct.actualSizes[i] = new int[GameConst.kPhotoMaxCount];
          arrDataStruct.photoData[i] = new byte[GameConst.kPhotoMaxCount][];
        }

        for(int i = 0; i < row.Length; ++i)
        {
          object[] columns = row[i];
          // Rows missing any of the four selected values are skipped, as are ids outside the grid
          // in the check below.
          if(columns.Length == 4)
          {
            int charID = (int)columns[0];
            int charSlotID = (int)columns[1];
            byte[] actualByteData = (byte[])columns[2];
            int actualSize = (int)columns[3];
            if(charID >= 0 && charID < GameParam.PhotoSize && charSlotID >= 0 && charSlotID < GameConst.kPhotoMaxCount)
            {
              arrDataStruct.actualSizes[charID][charSlotID] = actualSize;

              // A size of zero or less, such as the -1 written when photo rows are created, yields
              // a fresh zeroed 16384-byte (1024*16) buffer instead of the stored blob.
              if(actualSize <= 0)
              {
                arrDataStruct.photoData[charID][charSlotID] = new byte[1024*16];
              }
              else
              {
                arrDataStruct.photoData[charID][charSlotID] = actualByteData;
              }
            }
          }
        }
      }

      row = _SqlSelectCommand("SELECT C_id, I_id, countVal FROM itemusages");
      if (row == null)
      {
        Debug.Log ("no result");
        return;
      }
      else
      {
        // Usage counts form a character-by-item grid. Rows are placed by their own `C_id` and
        // `I_id`, not by position, so row order does not matter here.
        arrDataStruct.itemUseCounts = new int[GameParam.PhotoSize][];
        for(int i = 0; i < GameParam.PhotoSize; ++i)
        {
          arrDataStruct.itemUseCounts[i] = new int[GameConst.kItemMaxNum];
        }

        for(int i = 0; i < row.Length; ++i)
        {
          object[] columns = row[i];
          if(columns.Length == 3)
          {
            int charID = (int)columns[0];
            int itemID = (int)columns[1];
            int countVal = (int)columns[2];
            if(charID >= 0 && charID < GameParam.PhotoSize && itemID >= 0 && itemID < GameConst.kItemMaxNum)
            {
              arrDataStruct.itemUseCounts[charID][itemID] = countVal;
            }
          }
        }
      }
      
      //CHARACTERS
      row = _SqlSelectCommand("SELECT nameIndex, visitCountVal, stateIndex, intervalVal, favPhotoIndexOne, favPhotoIndexTwo, cosIndex, autoPlayState, autoPlayStateTwo, cosIndexOne, cosIndexTwo, valentineHearts FROM characters ORDER BY (C_id) ASC");
      if (row == null)
      {
        Debug.Log ("no result");
        return;
      }
      else
      {
        // Two favourite-photo slots per character, stored flat: character 3 uses entries 6 and 7.
        arrDataStruct.favPhotoIndex = new int[GameParam.PhotoSize*2];

        arrDataStruct.nameIndex = new int[GameParam.PhotoSize];
        arrDataStruct.visitCounts = new int[GameParam.PhotoSize];
        arrDataStruct.charStates = new int[GameParam.PhotoSize];
        arrDataStruct.charIntervals = new int[GameParam.PhotoSize];

        // `ValentinesData` is reset before the loop, then fed each character's `valentineHearts`
        // value by index through `UpdateLocalData`.
        ValentinesData.InitializeLocalData();
        
        // Walks exactly `PhotoSize` rows by position. The character table must hold at least that
        // many rows, which `_AddLoopCommands` tops up during migration.
        for(int i = 0; i < GameParam.PhotoSize; ++i)
        {
          object[] qValues = row[i];
          if(qValues != null)
          {
            arrDataStruct.nameIndex[i] = (int)qValues[0];
            arrDataStruct.visitCounts[i] = (int)qValues[1];
            arrDataStruct.charStates[i] = (int)qValues[2];
            arrDataStruct.charIntervals[i] = (int)qValues[3];
            arrDataStruct.favPhotoIndex[i*2] = (int)qValues[4];
            arrDataStruct.favPhotoIndex[i*2+1] = (int)qValues[5];
            // `costumeBodyIndex`, `autoPlayState`, `autoPlayState2`, `costumeHeadIndex` and
            // `costumeSpecialIndex` are not allocated here. The caller's struct must already hold
            // arrays of at least `PhotoSize` entries, as must the arrays written from the second
            // character query.
            arrDataStruct.costumeBodyIndex[i] = (int)qValues[6];
            arrDataStruct.autoPlayState[i] = (int)qValues[7];
            arrDataStruct.autoPlayState2[i] = (int)qValues[8];

            arrDataStruct.costumeHeadIndex[i] = (int)qValues[9];
            arrDataStruct.costumeSpecialIndex[i] = (int)qValues[10];

            ValentinesData.UpdateLocalData(i, (int)qValues[11]);
          }
        }
      }

      // A second pass over the same ordered `characters` rows for the columns added by migration.
      // Row i again maps to character i.
      row = _SqlSelectCommand("SELECT hasCafeSpecial, hasGivenChoco, visitCountValTwo, heartLastVisit, heartCountVal, heartCountValTwo, costumeStates, hasInteracted, heartLastVisitTwo, hasPlayedMinigame, heartLastVisitThree, lastInteractionXmas, heartLastVisitXmas, heartConfession, hasDoneConfession FROM characters ORDER BY (C_id) ASC");
      if (row == null)
      {
        Debug.Log ("no result");
        return;
      }
      else
      {
        for(int i = 0; i < GameParam.PhotoSize; ++i)
        {
          object[] qValues = row[i];
          if(qValues != null)
          {
            // Integer flags become booleans only when equal to 1, so 0 and the NULL marker -1 both
            // read as false.
            arrDataStruct.hasDoneHeartCafe[i] = (int)qValues[0] == 1 ? true : false;
            arrDataStruct.hasDoneHeartInteraction[i] = (int)qValues[1] == 1 ? true : false;
            arrDataStruct.visitCountsTwo[i] = (int)qValues[2];
            arrDataStruct.heartIntercationLastVisitCount[i] = (int)qValues[3];
            arrDataStruct.charHeartSegments[i] = (int)qValues[4];
            arrDataStruct.charHeartSegments2[i] = (int)qValues[5];
            arrDataStruct.costumeStates[i] = (string)qValues[6];
            arrDataStruct.hasDoneHeartInteraction2[i] = (int)qValues[7] == 1 ? true : false;
            arrDataStruct.heartIntercationLastVisitCount2[i] = (int)qValues[8];
            arrDataStruct.hasMiniGame[i] = (int)qValues[9];
            arrDataStruct.heartIntercationLastVisitCount3[i] = (int)qValues[10];
            arrDataStruct.heartIntercationLastVisitCount4[i] = (int)qValues[11];
            arrDataStruct.heartIntercationLastVisitCount5[i] = (int)qValues[12];
            arrDataStruct.confessionHeartSegments[i] = (int)qValues[13];
            arrDataStruct.confessionHasDone[i] = (int)qValues[14] == 1 ? true : false;

            // A NULL or empty `costumeStates` column, as left by the `ALTER TABLE` that adds it
            // without a default, becomes a 32-character string of zeros.
            if(String.IsNullOrEmpty(arrDataStruct.costumeStates[i]))
            {
              arrDataStruct.costumeStates[i] = "00000000000000000000000000000000";
            }
          }
        }
      }

      // Uses `GetStringValue`, so a query failure yields `String.Empty`, which the next check
      // replaces with 32 zeros.
      arrDataStruct.bigCGState = GetStringValue(StringID.BIG_CG_STATE);
      if(String.IsNullOrEmpty(arrDataStruct.bigCGState))
      {
        arrDataStruct.bigCGState = "00000000000000000000000000000000";
      }

      //COFFEE
      row = _SqlSelectCommand("SELECT countVal FROM coffee ORDER BY (Co_id) ASC");
      if (row == null)
      {
        Debug.Log ("no result");
        return;
      }
      else
      {
        // Coffee, item, costume and theme counts are each read by row position up to their
        // `GameConst` size. Each table's ids must therefore run from 0 without gaps.
        arrDataStruct.coffeeCounts = new int[GameConst.kItemTypeNum];

        for(int i = 0; i < GameConst.kItemTypeNum; ++i)
        {
          object[] qValues = row[i];
          if(qValues != null)
          {
            arrDataStruct.coffeeCounts[i] = (int)qValues[0];
          }
        }
      }

      //ITEMS
      row = _SqlSelectCommand("SELECT countVal FROM items ORDER BY (I_id) ASC");
      if (row == null)
      {
        Debug.Log ("no result");
        return;
      }
      else
      {
        arrDataStruct.itemCounts = new int[GameConst.kItemMaxNum];

        for(int i = 0; i < GameConst.kItemMaxNum; ++i)
        {
          object[] qValues = row[i];
          if(qValues != null)
          {
            arrDataStruct.itemCounts[i] = (int)qValues[0];
          }
        }
      }

      //COSTUME
      row = _SqlSelectCommand("SELECT countVal FROM costumes ORDER BY (Cos_id) ASC");
      if (row == null)
      {
        Debug.Log ("no result");
        return;
      }
      else
      {
        arrDataStruct.costumeCounts = new int[GameConst.kCosMaxNum];

        for(int i = 0; i < GameConst.kCosMaxNum; ++i)
        {
          object[] qValues = row[i];
          if(qValues != null)
          {
            arrDataStruct.costumeCounts[i] = (int)qValues[0];
          }
        }
      }

      //THEMES
      row = _SqlSelectCommand("SELECT countVal FROM themes ORDER BY (T_id) ASC");
      if (row == null)
      {
        Debug.Log ("no result");
        return;
      }
      else
      {
        arrDataStruct.themeCounts = new int[GameConst.kThemeMaxNum];

        for(int i = 0; i < GameConst.kThemeMaxNum; ++i)
        {
          object[] qValues = row[i];
          if(qValues != null)
          {
            arrDataStruct.themeCounts[i] = (int)qValues[0];
          }
        }
      }
      
      //AREAS
      row = _SqlSelectCommand("SELECT C_id, I_id FROM areas ORDER BY (A_id) ASC");
      if (row == null)
      {
        Debug.Log ("no result");
        return;
      }
      else
      {
        // Area rows split across two arrays: the first 14 rows by `A_id` go into
        // `areaChars`/`areaItems`, and the rest into the half-size `areaCharsTwo`/`areaItemsTwo`.
        arrDataStruct.areaItems = new int[GameConst.kMaxCharacters];
        arrDataStruct.areaChars = new int[GameConst.kMaxCharacters];

        arrDataStruct.areaItemsTwo = new int[GameConst.kMaxCharacters/2];
        arrDataStruct.areaCharsTwo = new int[GameConst.kMaxCharacters/2];

        // The bound is a double, `kMaxCharacters*1.5`, compared against the int counter. The loop
        // reads exactly as many rows as the two arrays hold together.
        for(int i = 0; i < GameConst.kMaxCharacters*1.5; ++i)
        {
          object[] qValues = row[i];
          if(qValues != null)
          {
            if(i < 14)
            {
              arrDataStruct.areaChars[i] = (int)qValues[0];
              arrDataStruct.areaItems[i] = (int)qValues[1];
            }
            else
            {
              // Offset by 14, so `A_id` 15 lands in `areaCharsTwo[1]`.
              arrDataStruct.areaCharsTwo[i-14] = (int)qValues[0];
              arrDataStruct.areaItemsTwo[i-14] = (int)qValues[1];
            }
          }
        }
      }
      
      //LOG
      row = _SqlSelectCommand("SELECT paymentVal, C_id, I_id FROM logvalues ORDER BY (L_id) ASC");
      if (row == null)
      {
        Debug.Log ("no result");
        return;
      }
      else
      {
        // The log is a fixed ring of 300 (10*30) entries. `_RunUpdates` pads `logvalues` to this
        // many rows so the positional read below has them.
        arrDataStruct.logChars = new int[10*30];
        arrDataStruct.logItems = new int[10*30];
        arrDataStruct.logPayment = new int[10*30];

        for(int i = 0; i < 10*30; ++i)
        {
          object[] qValues = row[i];

          if(qValues != null)
          {
            arrDataStruct.logPayment[i] = (int)qValues[0];
            arrDataStruct.logChars[i] = (int)qValues[1];
            arrDataStruct.logItems[i] = (int)qValues[2];
          }
        }
      }
    }
    #endregion

    #region Defragment Database
    /// <summary>
    /// Defragment database.  Good to do daily to improve performance and disk space usage
    /// </summary>
    public void Defragment()
    {
      // Opens a dedicated connection rather than the shared helpers, because `VACUUM` rebuilds the
      // whole file and returns no rows.
      SqliteConnection conn = new SqliteConnection("URI=file:" + this._Dir);

      try
      {
        conn.Open();

        // `VACUUM` copies the database into a compacted file, so it needs free disk space roughly
        // equal to the database size while it runs.
        SqliteCommand sqlcommand = new SqliteCommand("VACUUM", conn);
        sqlcommand.ExecuteNonQuery();
      }
      catch(UnityException e)
      {
        Debug.Log (e);
        TransitionAnimationManager.ShowError(e.ToString());
      }
      finally
      {
        conn.Close();
        conn = null; 
      }
    }
    #endregion

    #region Level3 Methods
    /// <summary>
    /// Get total visit number for all characters
    /// </summary>
    /// <returns></returns>
    public int GetTotalVisitNum()
    {
      // `SUM` collapses all characters into one row. `row[0][0]` holds the total, and -1 signals a
      // failed query.
      object[][] row = _SqlSelectCommand("SELECT SUM(visitCountVal) FROM characters");
      if (row == null)
      {
        Debug.Log ("no result");
        return -1;
      }
      else
      {
        return (int)row[0][0];
      }
      
    }

    /// <summary>
    /// Sets the item use counts.
    /// </summary>
    /// <param name="charID">Char I.</param>
    /// <param name="itemID">Item I.</param>
    /// <param name="countVal">Count value.</param>
    public void SetItemUseCounts(int charID, int itemID, int countVal)
    {
      // Values are formatted into the SQL text rather than bound as parameters. That works here
      // because all three are ints.
      String column = "UPDATE itemusages SET " + 
        String.Format("countVal={0}",countVal) + " WHERE (" +
        String.Format("C_id={0} AND ",charID) +
        String.Format("I_id={0})", itemID);

      _SqlCommand(column, (SqliteParameter)null);
    }

    /// <summary>
    /// Sets the photo size data.
    /// </summary>
    /// <param name="charID">Char I.</param>
    /// <param name="photoIndex">Photo index.</param>
    /// <param name="sizeVal">Size value.</param>
    /// <param name="byteVal">Byte value.</param>
    public void SetPhotoSizeData(int charID, int photoIndex, int sizeVal, byte[] byteVal)
    {
      // The photo bytes are bound as the `@byteArray` parameter, so the blob is never turned into
      // SQL text. The size and keys are formatted inline as ints.
      SqliteParameter param = new SqliteParameter("byteArray", byteVal);
      String column = "UPDATE photos SET " + 
        "byteData=@byteArray, " +
        String.Format("actualSize={0}",sizeVal) + " WHERE (" +
        String.Format("C_id={0} AND ",charID) +
        String.Format("slotIndex={0})", photoIndex);

      _SqlCommand(column, param);
    }

    /// <summary>
    /// Sets the actual sizes.
    /// </summary>
    /// <param name="charID">Char I.</param>
    /// <param name="photoIndex">Photo index.</param>
    /// <param name="sizeVal">Size value.</param>
    public void SetActualSizes(int charID, int photoIndex, int sizeVal)
    {
      String column = "UPDATE photos SET " + 
        String.Format("actualSize={0}",sizeVal) + " WHERE (" +
        String.Format("C_id={0} AND ",charID) +
        String.Format("slotIndex={0})", photoIndex);

      _SqlCommand(column, (SqliteParameter)null);
    }

    /// <summary>
    /// Sets the photo data.
    /// </summary>
    /// <param name="charID">Char I.</param>
    /// <param name="photoIndex">Photo index.</param>
    /// <param name="byteVal">Byte value.</param>
    public void SetPhotoData(int charID, int photoIndex, byte[] byteVal)
    {
      SqliteParameter param = new SqliteParameter("byteArray", byteVal);
      String column = "UPDATE photos SET " + 
        "byteData=@byteArray WHERE (" +
        String.Format("C_id={0} AND ",charID) +
        String.Format("slotIndex={0})", photoIndex);

      _SqlCommand(column, param);
    }

    /// <summary>
    /// Sets the char data.
    /// </summary>
    /// <param name="index">Index.</param>
    /// <param name="nameIndex">Name index.</param>
    /// <param name="visitCount">Visit count.</param>
    /// <param name="stateIndex">State index.</param>
    /// <param name="intervalIndex">Interval index.</param>
    public void SetCharData(int index, int nameIndex, int visitCount, int stateIndex, int intervalIndex, int favIndexOne, int favIndexTwo)
    {
      // Writes are dropped silently for character indices outside 0 to `PhotoSize-1`. Most
      // per-character setters below follow the same rule.
      if(index >= 0 && index < GameParam.PhotoSize)
      {
        String column = "UPDATE characters SET " + 
          String.Format("nameIndex={0}, ",nameIndex) +
          String.Format("visitCountVal={0}, ",visitCount) +
          String.Format("stateIndex={0}, ",stateIndex) +
          String.Format("intervalVal={0}, ",intervalIndex) +
          String.Format("favPhotoIndexOne={0}, ",favIndexOne) +
          String.Format("favPhotoIndexTwo= {0}", favIndexTwo) + " WHERE (" +
          String.Format("C_id={0})", index);

        _SqlCommand(column, (SqliteParameter)null);
      }
    }

    /// <summary>
    /// Sets can see bday C.
    /// </summary>
    /// <param name="index">Index.</param>
    /// <param name="hasSeenBdayCG">If set to <c>true</c> has seen bday C.</param>
    public void SetCanSeeBdayCG(int index, bool hasSeenBdayCG)
    {
      if(index >= 0 && index < GameParam.PhotoSize)
      {
        int val = 0;
        if(hasSeenBdayCG)
        {
            val = 1;
        }

        String column = "UPDATE characters SET " + 
          String.Format("hasUnlockBdayCG={0}", val) + " WHERE (" +
          String.Format("C_id={0})", index);

        _SqlCommand(column, (SqliteParameter)null);
      }
    }

    /// <summary>
    /// Gets can see bday C.
    /// </summary>
    /// <returns><c>true</c>, if can see bday C was gotten, <c>false</c> otherwise.</returns>
    /// <param name="charIndex">Char index.</param>
    public bool GetCanSeeBdayCG(int charIndex)
    {
      if(GameParam.IsCheatBuild)
      {
        return true;
      }

      // Character 18 bypasses the stored flag unless `IS_NEW_PLAYER` reads exactly 1. Because
      // `GetIntegerValue` returns -1 on failure, a failed read also returns true here.
      if(charIndex == 18) //special case senpai
      {
        bool hasSkip = GetIntegerValue(IntBoolID.IS_NEW_PLAYER) == 1 ? true : false;
        if(!hasSkip)
        {
          return true;
        }
      }

      // This getter does not range-check `charIndex` the way the setters do.
      String column = "SELECT hasUnlockBdayCG FROM characters WHERE (C_id=" + charIndex + ")";
      object[][] row = _SqlSelectCommand(column);
      if (row == null)
      {
        Debug.Log ("no result");
        return false;
      }
      else
      {
        // Returns true only for a stored 1. A NULL column reads as -1 and so gives false.
        return (int)row[0][0] == 1 ? true : false;
      }
    }

    /// <summary>
    /// Sets the second senpai last visit number.
    /// </summary>
    /// <param name="index">Index.</param>
    /// <param name="secondHeartVisitNum">Second heart visit number.</param>
    public void SetSecondSenpaiLastVisitNum(int index, int secondHeartVisitNum)
    {
      if(index >= 0 && index < GameParam.PhotoSize)
      {
        String column = "UPDATE characters SET " + 
          String.Format("heartLastVisitTwo={0}", secondHeartVisitNum) + " WHERE (" +
          String.Format("C_id={0})", index);

        _SqlCommand(column, (SqliteParameter)null);
      }
    }

    public void SetHalloweenSenpaiLastVisitNum(int index, int secondHeartVisitNum)
    {
      if(index >= 0 && index < GameParam.PhotoSize)
      {
        String column = "UPDATE characters SET " + 
          String.Format("heartLastVisitThree={0}", secondHeartVisitNum) + " WHERE (" +
          String.Format("C_id={0})", index);

        _SqlCommand(column, (SqliteParameter)null);
      }
    }

    public void SetNewSLMSenpaiLastVisitNum(int index, int visitNum)
    {
      if(index >= 0 && index < GameParam.PhotoSize)
      {
        String column = "UPDATE characters SET " + 
          String.Format("lastInteractionXmas={0}", visitNum) + " WHERE (" +
          String.Format("C_id={0})", index);

        _SqlCommand(column, (SqliteParameter)null);
      }
    }

    public void SetNewSLMSenpaiHearts(int index, int newHearts)
    {
      if(index >= 0 && index < GameParam.PhotoSize)
      {
        String column = "UPDATE characters SET " + 
          String.Format("heartLastVisitXmas={0}", newHearts) + " WHERE (" +
          String.Format("C_id={0})", index);

        _SqlCommand(column, (SqliteParameter)null);
      }
    }

    public void SetConfessionHearts(int index, int newHearts)
    {
      if(index >= 0 && index < GameParam.PhotoSize)
      {
        String column = "UPDATE characters SET " + 
          String.Format("heartConfession={0}", newHearts) + " WHERE (" +
          String.Format("C_id={0})", index);

        _SqlCommand(column, (SqliteParameter)null);
      }
    }

    /// <summary>
    /// Sets the has done minigame.
    /// </summary>
    /// <param name="index">Index.</param>
    /// <param name="intVal">Int value.</param>
    public void SetHasDoneMinigame(int index, int intVal)
    {
      if(index >= 0 && index < GameParam.PhotoSize)
      {
        String column = "UPDATE characters SET " + 
          String.Format("hasPlayedMinigame={0}", intVal) + " WHERE (" +
          String.Format("C_id={0})", index);

        _SqlCommand(column, (SqliteParameter)null);
      }
    }

    /// <summary>
    /// Sets the char data two.
    /// </summary>
    /// <param name="index">Index.</param>
    /// <param name="hasCafeHeart">If set to <c>true</c> has cafe heart.</param>
    /// <param name="hasInteractHeart">If set to <c>true</c> has interact heart.</param>
    /// <param name="newVisitCount">New visit count.</param>
    /// <param name="heartSegments">Heart segments.</param>
    /// <param name="heartVisitNum">Heart visit number.</param>
    /// <param name="secondHeartSegments">Second heart segments.</param>
    public void SetCharDataTwo(int index, bool hasCafeHeart, bool hasInteractHeart, int newVisitCount, int heartSegments, int heartVisitNum, int secondHeartSegments)
    {
      if(index >= 0 && index < GameParam.PhotoSize)
      {
        int cafeHeart = 0;
        if(hasCafeHeart)
        {
          cafeHeart = 1;
        }

        int interHeart = 0;
        if(hasInteractHeart)
        {
          interHeart = 1;
        }

        String column = "UPDATE characters SET " + 
          String.Format("hasCafeSpecial={0}, ",cafeHeart) +
          String.Format("hasGivenChoco={0}, ",interHeart) +
          String.Format("visitCountValTwo={0}, ",newVisitCount) +
          String.Format("heartLastVisit={0}, ",heartVisitNum) +
          String.Format("heartCountVal={0}, ",heartSegments) +
          String.Format("heartCountValTwo={0}",secondHeartSegments) + " WHERE (" +
          String.Format("C_id={0})", index);

        _SqlCommand(column, (SqliteParameter)null);
      }
    }

    /// <summary>
    /// Sets the char costume state.
    /// </summary>
    /// <param name="index">Index.</param>
    /// <param name="costumeState">Costume state.</param>
    public void SetCharCostumeState(int index, String costumeState)
    {
      if(index >= 0 && index < GameParam.PhotoSize)
      {
        String column = "UPDATE characters SET " + 
          "costumeStates=" + "@stringValue" + " WHERE (" +
          String.Format("C_id={0})", index);

        // The costume state string is bound as a parameter, so quotes inside it cannot break the
        // statement.
        SqliteParameter param = new SqliteParameter("stringValue", costumeState);
        
        _SqlCommand(column, param);
      }
    }

    /// <summary>
    /// Sets the interaction heart two.
    /// </summary>
    /// <param name="index">Index.</param>
    /// <param name="hasInteracted">If set to <c>true</c> has interacted.</param>
    public void SetInteractionHeartTwo(int index, bool hasInteracted)
    {
      if(index >= 0 && index < GameParam.PhotoSize)
      {
        int val = 0;
        if(hasInteracted)
        {
          val = 1;
        }

        String column = "UPDATE characters SET " + 
          String.Format("hasInteracted={0}", val) + " WHERE (" +
          String.Format("C_id={0})", index);

        _SqlCommand(column, (SqliteParameter)null);
      }
    }

    /// <summary>
    /// Sets the char coin.
    /// </summary>
    /// <param name="charIndex">Char index.</param>
    /// <param name="intVal">Int value.</param>
    public void SetCharCoin(int charIndex, int intVal)
    {
      if(charIndex >= 0 && charIndex < GameParam.PhotoSize)
      {
        String column = "UPDATE characters SET " + 
          String.Format("giveCoinIndex={0}", intVal) + " WHERE (" +
          String.Format("C_id={0})", charIndex);

        _SqlCommand(column, (SqliteParameter)null);
      }
    }

    /// <summary>
    /// Gets the char coin.
    /// </summary>
    /// <returns>The char coin.</returns>
    /// <param name="charIndex">Char index.</param>
    public int GetCharCoin(int charIndex)
    {
      String column = "SELECT giveCoinIndex FROM characters WHERE (C_id=" + charIndex + ")";
      object[][] row = _SqlSelectCommand(column);
      if (row == null)
      {
        Debug.Log ("no result");
        return 0;
      }
      else
      {
        return (int)row[0][0];
      }
    }

    public void SetValentinesHearts(int charIndex, int intVal)
    {
      if(charIndex >= 0 && charIndex < GameParam.PhotoSize)
      {
        String column = "UPDATE characters SET " + 
          String.Format("valentineHearts={0}", intVal) + " WHERE (" +
          String.Format("C_id={0})", charIndex);

        _SqlCommand(column, (SqliteParameter)null);
      }
    }

    public void SetConfessionHasDone(int charIndex, bool hasDone)
    {
      // The conversion happens before the range check, but nothing is written when the index is
      // out of range.
      int hasD = 0;
      if(hasDone)
      {
        hasD = 1;
      }

      if(charIndex >= 0 && charIndex < GameParam.PhotoSize)
      {
        String column = "UPDATE characters SET " + 
          String.Format("hasDoneConfession={0}", hasD) + " WHERE (" +
          String.Format("C_id={0})", charIndex);

        _SqlCommand(column, (SqliteParameter)null);
      }
    }

    /// <summary>
    /// Sets the char timestamp.
    /// </summary>
    /// <param name="charIndex">Char index.</param>
    /// <param name="stringVal">String value.</param>
    public void SetConfessionCharTimeStamp(int charIndex, DateTime stringVal)
    {
      if(charIndex >= 0 && charIndex < GameParam.PhotoSize)
      {
        String column = "UPDATE characters SET " + 
          "lastConfession" + "=" + "@stringValue" + " WHERE (" +
          String.Format("C_id={0})", charIndex);

        // The timestamp is stored as `DateTime.ToString()` text in the current culture. The
        // matching getter parses it with `DateTime.TryParse` in the same culture, so the pair
        // round-trips only while the culture does not change.
        SqliteParameter param = new SqliteParameter("stringValue", stringVal.ToString());
        
        _SqlCommand(column, param);
      }
    }

    /// <summary>
    /// Gets the char timestamp.
    /// </summary>
    /// <returns>The char timestamp.</returns>
    /// <param name="charIndex">Char index.</param>
    public DateTime GetConfessionCharTimeStamp(int charIndex)
    {
      // `DateTime.Now` is returned only for an out-of-range index or a failed query. A NULL or
      // unparsable column makes `TryParse` set the result to `DateTime.MinValue`.
      DateTime timeStamp = DateTime.Now;

      if(charIndex >= 0 && charIndex < GameParam.PhotoSize)
      {
        String column = "SELECT lastConfession FROM characters WHERE (C_id=" + charIndex + ")";
        object[][] row = _SqlSelectCommand(column);
        if (row == null)
        {
          Debug.Log ("no result");
          return timeStamp;
        }
        else
        {
          String tStamp = (string)row[0][0];
          // The `bool` result is ignored. On failure the out value has already been overwritten
          // with `DateTime.MinValue`, so the `Now` default is lost.
          DateTime.TryParse(tStamp, out timeStamp);
          
          return timeStamp;
        }
      }
      return timeStamp;
    }

    /// <summary>
    /// Sets the char timestamp.
    /// </summary>
    /// <param name="charIndex">Char index.</param>
    /// <param name="stringVal">String value.</param>
    public void SetCharTimeStamp(int charIndex, DateTime stringVal)
    {
      if(charIndex >= 0 && charIndex < GameParam.PhotoSize)
      {
        String column = "UPDATE characters SET " + 
          "lastInteraction" + "=" + "@stringValue" + " WHERE (" +
          String.Format("C_id={0})", charIndex);

        SqliteParameter param = new SqliteParameter("stringValue", stringVal.ToString());
        
        _SqlCommand(column, param);
      }
    }

    /// <summary>
    /// Gets the char timestamp.
    /// </summary>
    /// <returns>The char timestamp.</returns>
    /// <param name="charIndex">Char index.</param>
    public DateTime GetCharTimeStamp(int charIndex)
    {
      DateTime timeStamp = DateTime.Now;

      if(charIndex >= 0 && charIndex < GameParam.PhotoSize)
      {
        String column = "SELECT lastInteraction FROM characters WHERE (C_id=" + charIndex + ")";
        object[][] row = _SqlSelectCommand(column);
        if (row == null)
        {
          Debug.Log ("no result");
          return timeStamp;
        }
        else
        {
          String tStamp = (string)row[0][0];
          // Same parsing rules as the confession timestamp: the column added by migration has no
          // default, so a character never written reads back as `DateTime.MinValue`.
          DateTime.TryParse(tStamp, out timeStamp);
          
          return timeStamp;
        }
      }
      return timeStamp;
    }

    /// <summary>
    /// Sets the second char timestamp.
    /// </summary>
    /// <param name="charIndex">Char index.</param>
    /// <param name="stringVal">String value.</param>
    public void SetSecondCharTimeStamp(int charIndex, DateTime stringVal)
    {
      if(charIndex >= 0 && charIndex < GameParam.PhotoSize)
      {
        String column = "UPDATE characters SET " + 
          "lastInteractionTwo" + "=" + "@stringValue" + " WHERE (" +
          String.Format("C_id={0})", charIndex);

        SqliteParameter param = new SqliteParameter("stringValue", stringVal.ToString());
        
        _SqlCommand(column, param);
      }
    }

    /// <summary>
    /// Gets the second char timestamp.
    /// </summary>
    /// <returns>The second char timestamp.</returns>
    /// <param name="charIndex">Char index.</param>
    public DateTime GetSecondCharTimeStamp(int charIndex)
    {
      DateTime timeStamp = DateTime.Now;

      if(charIndex >= 0 && charIndex < GameParam.PhotoSize)
      {
        String column = "SELECT lastInteractionTwo FROM characters WHERE (C_id=" + charIndex + ")";
        object[][] row = _SqlSelectCommand(column);
        if (row == null)
        {
          Debug.Log ("no result");
          return timeStamp;
        }
        else
        {
          String tStamp = (string)row[0][0];
          DateTime.TryParse(tStamp, out timeStamp);
          
          return timeStamp;
        }
      }
      return timeStamp;
    }

    /// <summary>
    /// Sets the area values.
    /// </summary>
    /// <param name="index">Index.</param>
    /// <param name="charInt">Char int.</param>
    /// <param name="itemInt">Item int.</param>
    public void SetAreaValues(int index, int charInt, int itemInt)
    {
      // Out-of-range ids are stored as -1, the same marker the seed rows use for an empty area, so
      // character 999 is saved as -1.
      if(charInt < 0 || charInt >= GameParam.PhotoSize)
      {
        charInt = -1;
      }
      if(itemInt < 0 || itemInt >= GameConst.kItemMaxNum)
      {
        itemInt = -1;
      }

      // The area index itself is not range-checked. An `A_id` with no row updates nothing.
      String column = "UPDATE areas SET I_id= " + itemInt + ", C_id=" + charInt + " WHERE (A_id=" + index + ")";
      _SqlCommand(column, (SqliteParameter)null);
    }

    /// <summary>
    /// Sets the log values.
    /// </summary>
    /// <param name="index">Index.</param>
    /// <param name="charInt">Char int.</param>
    /// <param name="itemInt">Item int.</param>
    /// <param name="paymentInt">Payment int.</param>
    public void SetLogValues(int index, int charInt, int itemInt, int paymentInt)
    {
      // Only the log position is bounded to 0 to 299. Character and item ids are stored as given,
      // unlike the -1 clamping in the `LOG_CHARS` and `LOG_ITEMS` cases below.
      if(index >= 0 && index < 10*30)
      {
        String column = "UPDATE logvalues SET C_id=" + charInt + ", I_id=" + itemInt + ", paymentVal=" + paymentInt + " WHERE (L_id=" + index + ")";
        _SqlCommand(column, (SqliteParameter)null);
      }
    }

    /// <summary>
    /// Sets the integer value.
    /// </summary>
    /// <param name="intArrID">Int arr I.</param>
    /// <param name="index">Index.</param>
    /// <param name="intVal">Int value.</param>
    public void SetIntegerValue(IntArrayID intArrID, int index, int intVal)
    {
      // Dispatches on the array kind to a table and column. Area cases always write, with -1 for
      // out-of-range values, while the other cases skip the write when the index is out of range.
      switch(intArrID)
      {
      case IntArrayID.AREA_CHARS:
      {
        if(intVal >= 0 && intVal < GameParam.PhotoSize)
        {
          String column = "UPDATE areas SET " + String.Format("C_id={0} WHERE (A_id={1})", intVal, index);
          _SqlCommand(column, (SqliteParameter)null);
        }
        else
        {
          String column = "UPDATE areas SET " + String.Format("C_id=-1 WHERE (A_id={0})", index);
          _SqlCommand(column, (SqliteParameter)null);
        }
        break;
      }
      case IntArrayID.AREA_ITEMS:
      {
        if(intVal >= 0 && intVal < GameConst.kItemMaxNum)
        {
          String column = "UPDATE areas SET " + String.Format("I_id={0} WHERE (A_id={1})", intVal, index);
          _SqlCommand(column, (SqliteParameter)null);
        }
        else
        {
          String column = "UPDATE areas SET " + String.Format("I_id=-1 WHERE (A_id={0})", index);
          _SqlCommand(column, (SqliteParameter)null);
        }
        break;
      }
      // The three costume cases each write a different column (`cosIndex`, `cosIndexOne`,
      // `cosIndexTwo`) of the same character row, and none validates `intVal`.
      case IntArrayID.COSTUME_INDEX_BODY:
        {
          if(index >= 0 && index < GameParam.PhotoSize)
          {
            String column = "UPDATE characters SET " + String.Format("cosIndex={0} WHERE (C_id={1})", intVal, index);
            _SqlCommand(column, (SqliteParameter)null);
          }
          break;
        }
      case IntArrayID.COSTUME_INDEX_HEAD:
        {
          if(index >= 0 && index < GameParam.PhotoSize)
          {
            String column = "UPDATE characters SET " + String.Format("cosIndexOne={0} WHERE (C_id={1})", intVal, index);
            _SqlCommand(column, (SqliteParameter)null);
          }
          break;
        }
      case IntArrayID.COSTUME_INDEX_SPECIAL:
        {
          if(index >= 0 && index < GameParam.PhotoSize)
          {
            String column = "UPDATE characters SET " + String.Format("cosIndexTwo={0} WHERE (C_id={1})", intVal, index);
            _SqlCommand(column, (SqliteParameter)null);
          }
          break;
        }
      case IntArrayID.AUTO_PLAY_STATE:
        {
          if(index >= 0 && index < GameParam.PhotoSize)
          {
            String column = "UPDATE characters SET " + String.Format("autoPlayState={0} WHERE (C_id={1})", intVal, index);
            _SqlCommand(column, (SqliteParameter)null);
          }
          break;
        }
      case IntArrayID.AUTO_PLAY_STATE_TWO:
        {
          if(index >= 0 && index < GameParam.PhotoSize)
          {
            String column = "UPDATE characters SET " + String.Format("autoPlayStateTwo={0} WHERE (C_id={1})", intVal, index);
            _SqlCommand(column, (SqliteParameter)null);
          }
          break;
        }
      case IntArrayID.COFFEE_COUNTS:
      {
        if(index >= 0 && index < GameConst.kItemTypeNum)
        {
          String column = "UPDATE coffee SET " + String.Format("countVal={0} WHERE (Co_id={1})", intVal, index);
          _SqlCommand(column, (SqliteParameter)null);
        }
        break;
      }
      case IntArrayID.FAV_PHOTO_INDEX1:
      {
        if(index >= 0 && index < GameParam.PhotoSize)
        {
          String column = "UPDATE characters SET " + String.Format("favPhotoIndexOne={0} WHERE (C_id={1})", intVal, index);
          _SqlCommand(column, (SqliteParameter)null);
        }
        break;
      }
      case IntArrayID.FAV_PHOTO_INDEX2:
        {
          if(index >= 0 && index < GameParam.PhotoSize)
          {
            String column = "UPDATE characters SET " + String.Format("favPhotoIndexTwo={0} WHERE (C_id={1})", intVal, index);
            _SqlCommand(column, (SqliteParameter)null);
          }
          break;
        }
      case IntArrayID.COSTUME_COUNTS:
      {
        if(index >= 0 && index < GameConst.kCosMaxNum)
        {
          String column = "UPDATE costumes SET " + String.Format("countVal={0} WHERE (Cos_id={1})", intVal, index);
          _SqlCommand(column, (SqliteParameter)null);
        }
        break;
      }
      //SHOP
      case IntArrayID.ITEM_COUNTS:
      {
        if(index >= 0 && index < GameConst.kItemMaxNum)
        {
          String column = "UPDATE items SET " + String.Format("countVal={0} WHERE (I_id={1})", intVal, index);
          _SqlCommand(column, (SqliteParameter)null);
        }
        break;
      }
      case IntArrayID.THEME_COUNTS:
      {
        if(index >= 0 && index < GameConst.kThemeMaxNum)
        {
          String column = "UPDATE themes SET " + String.Format("countVal={0} WHERE (T_id={1})", intVal, index);
          _SqlCommand(column, (SqliteParameter)null);
        }
        break;
      }
      //LOGGING
      case IntArrayID.LOG_CHARS:
      {
        // The stored value is clamped to -1 as in `SetAreaValues`, but the position must still lie
        // within the 300-entry log or nothing is written.
        if(intVal < 0 || intVal >= GameParam.PhotoSize)
        {
          intVal = -1;
        }
        if(index >= 0 && index < 10*30)
        {
          String column = "UPDATE logvalues SET " + String.Format("C_id={0} WHERE (L_id={1})", intVal, index);
          _SqlCommand(column, (SqliteParameter)null);
        }
        break;
      }
      case IntArrayID.LOG_ITEMS:
      {
        if(intVal < 0 || intVal >= GameConst.kItemMaxNum)
        {
          intVal = -1;
        }
        if(index >= 0 && index < 10*30)
        {
          String column = "UPDATE logvalues SET " + String.Format("I_id={0} WHERE (L_id={1})", intVal, index);
          _SqlCommand(column, (SqliteParameter)null);
        }
        break;
      }
      case IntArrayID.LOG_PAYMENT:
      {
        if(index >= 0 && index < 10*30)
        {
          String column = "UPDATE logvalues SET " + String.Format("paymentVal={0} WHERE (L_id={1})", intVal, index);
          _SqlCommand(column, (SqliteParameter)null);
        }
        break;
      }
      // Kinds without a case, such as `VISIT_COUNTS`, reach here and write nothing.
      default:
        break;
      }
    }

    /// <summary>
    /// Gets the integer value.
    /// </summary>
    /// <returns>The integer value.</returns>
    /// <param name="boolID">Bool I.</param>
    public int GetIntegerValue(IntBoolID boolID)
    {
      // The enum ordinal is the row id, so `GetIntegerValue(COINS)` selects `IB_id=5`. The `ORDER
      // BY` has no effect on a single-id filter.
      String column = "SELECT val FROM integersandbooleans WHERE (IB_id=" + (int)boolID + ") ORDER BY (IB_id) ASC";
      object[][] row = _SqlSelectCommand(column);
      if (row == null)
      {
        Debug.Log ("no result");
        return -1;
      }
      else
      {
        // The stored prize index is clamped to the range 0 to `kNumPowerUps-1`, so a stored -1
        // reads as 0.
        if(boolID == IntBoolID.MINI_PRIZE_INDEX)
        {
          return Mathf.Clamp((int)row[0][0], 0, MiniGameUtils.kNumPowerUps-1);
        }
        return (int)row[0][0];
      }
    }

    /// <summary>
    /// Sets the integer value.
    /// </summary>
    /// <param name="boolID">Bool I.</param>
    /// <param name="boolVal">If set to <c>true</c> bool val.</param>
    public void SetIntegerValue(IntBoolID boolID, bool boolVal)
    {
      // Booleans are stored as integers 1 and 0, the same encoding `LoadData` decodes with `== 1`.
      if(boolVal)
      {
        String column = "UPDATE integersandbooleans SET " + "val=1 WHERE (IB_id=" + (int)boolID + ")";
        _SqlCommand(column, (SqliteParameter)null);
      }
      else
      {
        String column = "UPDATE integersandbooleans SET " + "val=0 WHERE (IB_id=" + (int)boolID + ")";
        _SqlCommand(column, (SqliteParameter)null);
      }
    }

    /// <summary>
    /// Sets the integer value.
    /// </summary>
    /// <param name="boolID">Bool I.</param>
    /// <param name="intVal">Int value.</param>
    public void SetIntegerValue(IntBoolID boolID, PRIRORA.Security.SecureInt intVal)
    {
      // Unwraps the `SecureInt` and forwards to the plain-int overload, so the stored column holds
      // the plain value.
      SetIntegerValue(boolID, intVal.Value);
    }

    /// <summary>
    /// Sets the integer value.
    /// </summary>
    /// <param name="boolID">Bool I.</param>
    /// <param name="intVal">Int value.</param>
    public void SetIntegerValue(IntBoolID boolID, int intVal)
    {
      String column = "UPDATE integersandbooleans SET " + String.Format("val={0}", intVal) + " WHERE (IB_id=" + (int)boolID + ")";
      _SqlCommand(column, (SqliteParameter)null);
    }

    /// <summary>
    /// Gets the float value.
    /// </summary>
    /// <returns>The float value.</returns>
    /// <param name="boolID">Bool I.</param>
    public float GetFloatValue(FloatingID boolID)
    {
      String column = "SELECT val FROM floating WHERE (F_id=" + (int)boolID + ") ORDER BY (F_id) ASC";
      object[][] row = _SqlSelectCommand(column);
      if (row == null)
      {
        Debug.Log ("no result");
        return -1;
      }
      else
      {
        return (float)row[0][0];
      }
    }

    /// <summary>
    /// Sets the float value.
    /// </summary>
    /// <param name="boolID">Bool I.</param>
    /// <param name="floatVal">Float value.</param>
    public void SetFloatValue(FloatingID boolID, float floatVal)
    {
      // The invariant culture keeps a dot as the decimal separator: 2.5 becomes `val=2.5`, not
      // `val=2,5`, which SQL would misread in comma cultures.
      String column = "UPDATE floating SET " + String.Format(CultureInfo.InvariantCulture, "val={0}", floatVal) + " WHERE (F_id=" + (int)boolID + ")";
      _SqlCommand(column, (SqliteParameter)null);
    }

    /// <summary>
    /// Gets the string value.
    /// </summary>
    /// <returns>The string value.</returns>
    /// <param name="boolID">Bool I.</param>
    public String GetStringValue(StringID boolID)
    {
      String column = "SELECT val FROM strings WHERE (S_id=" + (int)boolID + ") ORDER BY (S_id) ASC";
      object[][] row = _SqlSelectCommand(column);
      if (row == null)
      {
        Debug.Log ("no result");
        // A failed query yields an empty string. A NULL stored value yields null, because `TEXT`
        // NULLs are converted to null.
        return String.Empty;
      }
      else
      {
        return (string)row[0][0];
      }
    }

    /// <summary>
    /// Sets the string value.
    /// </summary>
    /// <param name="boolID">Bool I.</param>
    /// <param name="stringVal">String value.</param>
    public void SetStringValue(StringID boolID, String stringVal)
    {
      // Bound as the `@stringValue` parameter, so any text, including quotes, is stored verbatim.
      String column = "UPDATE strings SET " + "val=" + "@stringValue" + " WHERE (S_id=" + (int)boolID + ")";
      SqliteParameter param = new SqliteParameter("stringValue", stringVal);
      
      _SqlCommand(column, param);
    }

    /// <summary>
    /// Executes the batch commands.
    /// </summary>
    public void ExecuteBatchCommands()
    {
      // Runs every queued command in one transaction. The list overload resets `m_commandQueue`
      // afterwards.
      _SqlCommand(ref this.m_commandQueue);
      // Goes through the property, so the queue is re-created if null. Writes after this point
      // execute immediately.
      this.IsBatchCommit = false;
    }
    #endregion

    #region Update database unhandled changes
    /// <summary>
    /// Updates the database.
    /// </summary>
    private void _UpdateDatabase()
    {
      // All probing runs before any write is queued, so every decision reflects the file as it was
      // on disk.
      _SetBooleans();

      _RunUpdates();

      // Set even when `_SetBooleans` or `_RunUpdates` bailed out early, so initialization
      // completes either way.
      m_hasFinishedUpdating = true;
    }

    /// <summary>
    /// Test case to see if certain rows exist
    /// m_willRunString variable determines if string should be run
    /// </summary>
    private void _SetBooleans()
    {
      // Guards the index-for-index pairing. A length mismatch aborts the probing and leaves every
      // flag false, so no migration runs.
      if(this.m_checkUpdateStrings == null || this.m_willRunString == null || this.m_checkUpdateStrings.Length != this.m_willRunString.Length)
      {
        Debug.LogError("cannot update check database manager");
        return;
      }

      m_willCreateCostumeTable = !_HasTableInDatabase("costumes");

      for(int i = 0; i < this.m_checkUpdateStrings.Length; i ++)
      {
        // Probing a table that does not yet exist would fail, so such checks are marked not to
        // run. The new table is instead filled by the insert loop in `_RunUpdates`.
        if(m_willCreateCostumeTable && m_checkUpdateStrings[i].Contains("costumes"))
        {
          this.m_willRunString[i] = false;
        }
        else
        {
          // A failed count returns -1, which is below 1, so a probe error also schedules the
          // matching insert.
          int rows = _SqlCountCommand(this.m_checkUpdateStrings[i]);
          this.m_willRunString[i] = rows < 1 ? true : false;
        }
      }

      m_logCount = _SqlCountCommand("SELECT * FROM logvalues");

      m_willAddInterHeartColumn = !_HasColumnInTable("characters", "hasGivenChoco");
      m_willAddCostumeBodyColumn = !_HasColumnInTable("characters", "cosIndex");
      m_willAddCostumeHeadColumn = !_HasColumnInTable("characters", "cosIndexOne");
      m_willAddCostumeSpecialColumn = !_HasColumnInTable("characters", "cosIndexTwo");
      m_willAddAutoStateColumn = !_HasColumnInTable("characters", "autoPlayState");
      m_willAddAutoStateColumn2 = !_HasColumnInTable("characters", "autoPlayStateTwo");
      m_willAddNewHeartColumn = !_HasColumnInTable("characters", "hasCafeSpecial");
      m_willAddNewVisitCount = !_HasColumnInTable("characters", "visitCountValTwo");
      m_willAddHeartSegments = !_HasColumnInTable("characters", "heartCountVal");
      m_willAddBdayCGUnlock = !_HasColumnInTable("characters", "hasUnlockBdayCG");
      m_willAddHeartLastVisitNum = !_HasColumnInTable("characters", "heartLastVisit");
      m_willAddInteractionTimeStamp = !_HasColumnInTable("characters", "lastInteraction");
      m_willAddCoinIndexColumn = !_HasColumnInTable("characters", "giveCoinIndex");
      m_willAddHeartSegments2 = !_HasColumnInTable("characters", "heartCountValTwo");
      m_willAddCostumeStateColumn = !_HasColumnInTable("characters", "costumeStates");
      m_willAddInterHeartColumn2 = !_HasColumnInTable("characters", "hasInteracted");
      m_willAddInteractionTimeStamp2 = !_HasColumnInTable("characters", "lastInteractionTwo");
      m_willAddHeartLastVisitNum2 = !_HasColumnInTable("characters", "heartLastVisitTwo");
      m_willAddMiniGameColumn = !_HasColumnInTable("characters", "hasPlayedMinigame");
      m_willAddHeartLastVisitNum3 = !_HasColumnInTable("characters", "heartLastVisitThree");
      m_willAddNewSLMVisitNum = !_HasColumnInTable("characters", "lastInteractionXmas");
      m_willAddNewSLMHeartNum = !_HasColumnInTable("characters", "heartLastVisitXmas");
      m_willAddNewConfessionHearts = !_HasColumnInTable("characters", "heartConfession");
      m_willAddConfessionTimeStamp = !_HasColumnInTable("characters", "lastConfession");
      m_willAddConfessionHasDone = !_HasColumnInTable("characters", "hasDoneConfession");
      m_willAddValentinesHearts = !_HasColumnInTable("characters", "valentineHearts");
    }

    /// <summary>
    /// Determines whether this instance has table in database the specified tableName.
    /// </summary>
    /// <returns><c>true</c> if this instance has table in database the specified tableName; otherwise, <c>false</c>.</returns>
    /// <param name="tableName">Table name.</param>
    private bool _HasTableInDatabase(string tableName)
    {
      bool hasColumn = false;

      String column = "PRAGMA table_info(" + tableName +")";
      object[][] row = _SqlSelectCommand(column, 25);
      if(row != null)
      {
        for(int i = 0; i < row.Length; i ++)
        {
          object[] columns = row[i];
          if(columns != null)
          {
            // Overwritten on each row, but any returned row has fields, so one row is enough to
            // report the table as present.
            hasColumn = columns.Length > 0;
          }
        }
      }

      return hasColumn;
    }

    /// <summary>
    /// Determines whether this instance has column in table the specified tableName columnName.
    /// </summary>
    /// <returns><c>true</c> if this instance has column in table the specified tableName columnName; otherwise, <c>false</c>.</returns>
    /// <param name="tableName">Table name.</param>
    /// <param name="columnName">Column name.</param>
    private bool _HasColumnInTable(string tableName, string columnName)
    {
      bool hasColumn = false;

      String column = "PRAGMA table_info(" + tableName +")";
      // Capacity 34 rows: the probed table must have at most 34 columns, because
      // `_SqlSelectCommand` stores rows by index into an array of that size.
      object[][] row = _SqlSelectCommand(column, 34);
      if(row != null)
      {
        for(int i = 0; i < row.Length; i ++)
        {
          object[] columns = row[i];
          if(columns != null)
          {
            for(int j = 0; j < columns.Length; j ++)
            {
              if(columns[j] != null && columns[j].ToString().Contains(columnName))
              {
                hasColumn = true;
                break;
              }
            }
          }
        }
      }

      return hasColumn;
    }

    /// <summary>
    /// Runs the updates.
    /// Conditional updates happen due to added columns to specific tables
    /// Batch commit is used to make write operations faster
    /// </summary>
    private void _RunUpdates()
    {
      // Same pairing guard as `_SetBooleans`, here between the run flags and the insert
      // statements.
      if(this.m_willRunString == null || this.m_updateStrings == null || this.m_willRunString.Length != this.m_updateStrings.Length)
      {
        Debug.LogError("cannot update check database manager");
        return;
      }

      if(m_willCreateCostumeTable)
      {
        // Issued before batch mode is switched on, so the table is created immediately and is not
        // part of the batch transaction that queues its rows.
        _SqlCommand("CREATE TABLE costumes (Cos_id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,"+"countVal INTEGER NOT NULL)");
      }
      
      // From here on every `_SqlCommand` call is queued. Count queries in `_AddLoopCommands` still
      // read the file directly and do not see queued rows.
      this.IsBatchCommit = true;

      if(m_willCreateCostumeTable)
      {
        for (int i = 0; i < GameConst.kCosMaxNum; ++i)
        {
          // Costume ids run from 0 to `kCosMaxNum-1`, so `LoadData` can read them by position.
          _SqlCommand("INSERT INTO costumes " + "(Cos_id, countVal) VALUES (" + i + ", 0)");
        }
      }

      for(int i = 0; i < this.m_updateStrings.Length; i ++)
      {
        if(this.m_willRunString[i])
        {
          _SqlCommand(this.m_updateStrings[i]);
        }
      }
      
      // Tops up rows for content added after the schema was first made. Its count probes run now,
      // against the pre-batch file.
      _AddLoopCommands();
      
      // Example: with 250 existing log rows, L_id 250 to 299 are queued with payment 0 and no
      // character or item (-1).
      if(m_logCount < 10*30)
      {
        for(int i = m_logCount; i < 10*30; ++i)
        {
        int index = i;
          _SqlCommand("INSERT INTO logvalues " + "(L_id, paymentVal, C_id, I_id) VALUES (" + index + ", 0, -1, -1)");
        }
      }
      
      // Column additions are queued after the row inserts in the same batch. `ADD COLUMN ...
      // DEFAULT` fills the default into existing rows and into those inserted earlier in the
      // batch.
      if(m_willAddInterHeartColumn)
      {
        _SqlCommand("ALTER TABLE characters ADD COLUMN hasGivenChoco INTEGER DEFAULT 0");
      }
      if(m_willAddCostumeBodyColumn)
      {
        _SqlCommand("ALTER TABLE characters ADD COLUMN cosIndex INTEGER DEFAULT -1");
      }
      if(m_willAddCostumeHeadColumn)
      {
        _SqlCommand("ALTER TABLE characters ADD COLUMN cosIndexOne INTEGER DEFAULT -1");
      }
      if(m_willAddCostumeSpecialColumn)
      {
        _SqlCommand("ALTER TABLE characters ADD COLUMN cosIndexTwo INTEGER DEFAULT -1");

         // When the last costume column is added, `cosIndex` is also reset to -1 for every
         // character id, overriding any body costume value already stored.
         for(int i = 0; i < GameParam.PhotoSize; ++i)
        {
          int index = i;
          _SqlCommand("UPDATE characters SET cosIndex=-1 WHERE (C_id=" + index + ")");
        }
          
      }
      if(m_willAddAutoStateColumn)
      {
        _SqlCommand("ALTER TABLE characters ADD COLUMN autoPlayState INTEGER DEFAULT 1");
      }
      if(m_willAddAutoStateColumn2)
      {
        _SqlCommand("ALTER TABLE characters ADD COLUMN autoPlayStateTwo INTEGER DEFAULT 1");
      }
      if(m_willAddNewHeartColumn)
      {
        _SqlCommand("ALTER TABLE characters ADD COLUMN hasCafeSpecial INTEGER DEFAULT 0");
      }
      if(m_willAddNewVisitCount)
      {
        _SqlCommand("ALTER TABLE characters ADD COLUMN visitCountValTwo INTEGER DEFAULT 0");
      }
      if(m_willAddHeartSegments)
      {
        _SqlCommand("ALTER TABLE characters ADD COLUMN heartCountVal INTEGER DEFAULT 0");
      }
      if(m_willAddBdayCGUnlock)
      {
        _SqlCommand("ALTER TABLE characters ADD COLUMN hasUnlockBdayCG INTEGER DEFAULT 0");
      }
      if(m_willAddHeartLastVisitNum)
      {
        _SqlCommand("ALTER TABLE characters ADD COLUMN heartLastVisit INTEGER DEFAULT 0");
      }
      if(m_willAddInteractionTimeStamp)
      {
        _SqlCommand("ALTER TABLE characters ADD COLUMN lastInteraction TEXT");
      }
      if(m_willAddCoinIndexColumn)
      {
        _SqlCommand("ALTER TABLE characters ADD COLUMN giveCoinIndex INTEGER DEFAULT 0");
      }
      if(m_willAddHeartSegments2)
      {
        _SqlCommand("ALTER TABLE characters ADD COLUMN heartCountValTwo INTEGER DEFAULT 0");
      }
      if(m_willAddCostumeStateColumn)
      {
        _SqlCommand("ALTER TABLE characters ADD COLUMN costumeStates TEXT");
      }
      if(m_willAddInterHeartColumn2)
      {
        _SqlCommand("ALTER TABLE characters ADD COLUMN hasInteracted INTEGER DEFAULT 0");
      }
      if(m_willAddInteractionTimeStamp2)
      {
        _SqlCommand("ALTER TABLE characters ADD COLUMN lastInteractionTwo TEXT");
      }
      if(m_willAddHeartLastVisitNum2)
      {
        _SqlCommand("ALTER TABLE characters ADD COLUMN heartLastVisitTwo INTEGER DEFAULT 0");
      }
      if(m_willAddMiniGameColumn)
      {
        _SqlCommand("ALTER TABLE characters ADD COLUMN hasPlayedMinigame INTEGER DEFAULT 0");
      }
      if(m_willAddHeartLastVisitNum3)
      {
        _SqlCommand("ALTER TABLE characters ADD COLUMN heartLastVisitThree INTEGER DEFAULT 0");
      }
      if(m_willAddNewSLMVisitNum)
      {
        _SqlCommand("ALTER TABLE characters ADD COLUMN lastInteractionXmas INTEGER DEFAULT 0");
      }
      if(m_willAddNewSLMHeartNum)
      {
        _SqlCommand("ALTER TABLE characters ADD COLUMN heartLastVisitXmas INTEGER DEFAULT 0");
      }
      if(m_willAddNewConfessionHearts)
      {
        _SqlCommand("ALTER TABLE characters ADD COLUMN heartConfession INTEGER DEFAULT 0");
      }
      if(m_willAddConfessionTimeStamp)
      {
        _SqlCommand("ALTER TABLE characters ADD COLUMN lastConfession TEXT");
      }
      if(m_willAddConfessionHasDone)
      {
        _SqlCommand("ALTER TABLE characters ADD COLUMN hasDoneConfession INTEGER DEFAULT 0");
      }
      if(m_willAddValentinesHearts)
      {
        _SqlCommand("ALTER TABLE characters ADD COLUMN valentineHearts INTEGER DEFAULT 0");
      }

      // Commits the whole queue in one transaction. If any statement fails, the batch is rolled
      // back and each statement is retried on its own.
      ExecuteBatchCommands();
    }

    /// <summary>
    /// Adds the loop commands.
    /// Unique situation where new characters are released after
    /// the game has already been released, so it requires a somewhat
    /// manual override to the database
    /// Generalized case is not worth it
    /// </summary>
    private void _AddLoopCommands()
    {
      // The insert loops below begin at fixed ids (20 for characters and photos, 56 for items, 5
      // for themes and costumes). Ids below those are expected to exist already, and only the
      // missing ones above are added.
      int rows = _SqlCountCommand("SELECT * FROM characters");

      if(rows < GameParam.PhotoSize)
      {
        // New character rows set only the original seven columns, with `nameIndex` 4 and no
        // favourite photos (-1). Later columns take their defaults.
        for(int i = 20; i < GameParam.PhotoSize; i ++)
        {
          int rows2 = _SqlCountCommand("SELECT * FROM characters WHERE (C_id=" + i + ")");
          if(rows2 == 0)
          {
            String column = "INSERT INTO characters (C_id, nameIndex, visitCountVal, stateIndex, intervalVal, favPhotoIndexOne, favPhotoIndexTwo) VALUES (" + i + ", 4, 0, 0, 0, -1, -1)";
            _SqlCommand(column);
          }
        }
      }
      
      int rows3 = _SqlCountCommand("SELECT * FROM photos");
      // A character whose photo row count differs from `kPhotoMaxCount` has all its photos deleted
      // and recreated empty, with `actualSize` -1, so partial sets never survive.
      if(rows3 < GameConst.kPhotoMaxCount*GameParam.PhotoSize)
      {
        for(int i = 20; i < GameParam.PhotoSize; i ++)
        {
          int rows2 = _SqlCountCommand("SELECT * FROM photos WHERE (C_id=" + i + ")");
          if(rows2 != GameConst.kPhotoMaxCount)
          {
            String column = "DELETE FROM photos WHERE (C_id=" + i + ")";
            _SqlCommand(column);
            
            for(int j = 0; j < GameConst.kPhotoMaxCount; ++j)
            {
              column = "INSERT INTO photos (C_id, slotIndex, actualSize) VALUES (" + i + ", " + j + ", -1)";
              _SqlCommand(column);
            }
          }
        }
      }
      
      int rows4 = _SqlCountCommand("SELECT * FROM items");
      if(rows4 < GameConst.kItemMaxNum)
      {
        for(int i = 56; i < GameConst.kItemMaxNum; i ++)
        {
          int index = i;
          int rows2 = _SqlCountCommand("SELECT * FROM items WHERE (I_id=" + index + ")");
          if(rows2 == 0)
          {
            String column = "INSERT INTO items (I_id, countVal) VALUES (" + index + ", 0)";
            _SqlCommand(column);
          }
        }
      }
      
      int rows5 = _SqlCountCommand("SELECT * FROM themes");
      // The theme top-up is gated on the row count versus `kItemMaxNum`, while the loop itself
      // runs up to `kThemeMaxNum`.
      if(rows5 < GameConst.kItemMaxNum)
      {
        for(int i = 5; i < GameConst.kThemeMaxNum; i ++)
        {
          int index = i;
          int rows2 = _SqlCountCommand("SELECT * FROM themes WHERE (T_id=" + index + ")");
          if(rows2 == 0)
          {
            String column = "INSERT INTO themes (T_id, countVal) VALUES (" + index + ", 0)";
            _SqlCommand(column);
          }
        }
      }

      // Skipped when the table is being created, because `_RunUpdates` already queues every
      // costume row and this probe could not see the new table.
      if(!m_willCreateCostumeTable)
      {
        int rows6 = _SqlCountCommand("SELECT * FROM costumes");
        if(rows6 < GameConst.kCosMaxNum)
        {
          for(int i = 5; i < GameConst.kCosMaxNum; i ++)
          {
            int index = i;
            int rows2 = _SqlCountCommand("SELECT * FROM costumes WHERE (Cos_id=" + index + ")");
            if(rows2 == 0)
            {
              String column = "INSERT INTO costumes (Cos_id, countVal) VALUES (" + index + ", 0)";
              _SqlCommand(column);
            }
          }
        }
      }
      
      int rows7 = _SqlCountCommand("SELECT * FROM itemusages");
      if(rows7 < GameParam.PhotoSize*GameConst.kItemMaxNum)
      {
        // Checks every (character, item) pair and inserts only the missing ones, giving the full
        // `PhotoSize` by `kItemMaxNum` grid `LoadData` expects. This costs one count query per
        // pair.
        for(int i = 0; i < GameConst.kItemMaxNum; i ++)
        {
          for(int j = 0; j < GameParam.PhotoSize; ++j)
          {
            int index = i;
            int index2 = j;
            int rows2 = _SqlCountCommand("SELECT * FROM itemusages WHERE (C_id=" + index2 + " AND I_id=" + index + ")");
            if(rows2 == 0)
            {
              String column = "INSERT INTO itemusages (C_id, I_id, countVal) VALUES (" + index2 + ", " + index + ", 0)";
              _SqlCommand(column);
            }
          }
        }
      }
    }
    #endregion

    #region Low Level Methods
    /// <summary>
    /// Sql file directory structure determined here
    /// Players data stored in the persistantPath location
    /// </summary>
    private string _Dir
    {
      get
      {
        // All three branches build the same path under `Application.persistentDataPath`.
        if(Application.platform == RuntimePlatform.IPhonePlayer)
        {
          return Application.persistentDataPath + "/NMS.db";
        }
        else if(Application.platform == RuntimePlatform.Android)
        {
          return Application.persistentDataPath + "/NMS.db";
        }
        else
        {
          return Application.persistentDataPath + "/NMS.db";
        }
          
      }
    }

    /// <summary>
    /// Batch sql command.  This makes write operations happen faster
    /// </summary>
    /// <param name="sqlQryList">Sql qry list.</param>
    private void _SqlCommand(ref List<CommandStruct> sqlQryList)
    {
      // An empty or missing queue does nothing. The caller still switches batch mode off
      // afterwards.
      if(sqlQryList == null || sqlQryList.Count < 1)
      {
        return;
      }

      bool hasError = false;
      
      SqliteConnection conn = new SqliteConnection("URI=file:" + _Dir);
      conn.Open(); 
      // One transaction for the whole queue, so either all queued statements commit together or
      // none do.
      using (SqliteTransaction tr = conn.BeginTransaction())
      {
        try
        {
          for(int i = 0; i < sqlQryList.Count; i ++)
          {
              String strVal = sqlQryList[i].command;
              // Each statement gets a fresh command bound to the shared connection and
              // transaction, with its own parameter if one was queued.
              using (SqliteCommand sqlcommand = new SqliteCommand(strVal, conn, tr))
              {
                if(sqlQryList[i].param != null)
                {
                  sqlcommand.Parameters.Add(sqlQryList[i].param);
                }
                sqlcommand.ExecuteNonQuery();
                sqlcommand.Dispose();
              }
          }

          tr.Commit();
        }  
        catch(SqliteException e)
        {
          Debug.Log ("here: " + this._Dir);
          Debug.LogError (e);
          // A `SqliteException` undoes every statement in the batch, including those that had
          // succeeded.
          tr.Rollback();
          hasError = true;
        }
        finally
        {
          tr.Dispose();
        }
      }

      conn.Close(); 
      conn = null;

      // After a failed batch each command is replayed one at a time, so every statement that can
      // succeed alone is applied. Any failing statement then goes through the single-command error
      // path.
      if(hasError)
      {
        // Cleared on the field, not the property, so the replay below executes immediately instead
        // of re-queuing into the list being iterated.
        m_isBatchCommit = false;
        for(int i = 0; i < sqlQryList.Count; i ++)
        {
          String strVal = sqlQryList[i].command;
          SqliteParameter param = sqlQryList[i].param;
          _SqlCommand(strVal, param);
        }
      }

      //Retrieve queue guts again
      this.m_commandQueue = new List<CommandStruct>();
    }

    /// <summary>
    /// Low level sql command
    /// </summary>
    /// <param name="sqlQry">Sql qry.</param>
    /// <param name="SQLparam">SQ lparam.</param>
    private void _SqlCommand(String sqlQry, SqliteParameter SQLparam = null)
    {
      // In batch mode the statement is only recorded, so nothing is written until
      // `ExecuteBatchCommands` runs the queue.
      if(this.m_isBatchCommit && this.m_commandQueue != null)
      {
        this.m_commandQueue.Add(new CommandStruct(sqlQry, SQLparam));
        return;
      }

      // Each immediate write opens a new connection and its own transaction, committing or rolling
      // back that one statement.
      SqliteConnection conn = new SqliteConnection("URI=file:" + _Dir);
      conn.Open(); 
      using (SqliteTransaction trans = conn.BeginTransaction())
      {
        using (SqliteCommand sqlcommand = new SqliteCommand(sqlQry, conn, trans))
        {         
          try
          {
            if(SQLparam != null)
            {
              sqlcommand.Parameters.Add(SQLparam);
            }
            sqlcommand.ExecuteNonQuery();
            
            trans.Commit();
          }
          catch(SqliteException e)
          {
            // The first SQL error after `_Initialize` opens a prefilled mail draft. Rollback and
            // cleanup still follow.
            this._OnMailErrorButtonPress(e.ToString());
            Debug.LogError(e);
            trans.Rollback();
          }
          finally
          {
            trans.Dispose();
            sqlcommand.Dispose();

            conn.Close(); 
            conn = null;
          }
        }
      }
    }

    /// <summary>
    /// Low level countr command
    /// </summary>
    /// <param name="sqlQry">Sql qry.</param>
    private int _SqlCountCommand(String sqlQry)
    {
      // Returns -1 when the count query fails, which `_SetBooleans` treats the same as zero rows
      // found.
      int rows = -1;

      SqliteConnection conn = new SqliteConnection("URI=file:" + _Dir);
      conn.Open(); 

      // Wraps the caller's query so SQLite returns a single count. `SELECT * FROM items` becomes
      // `SELECT COUNT(*) FROM (SELECT * FROM items) mySubQuery`.
      string query = _CreateCountQuery(sqlQry);

      SqliteCommand sqlcommand = new SqliteCommand(query, conn);
      SqliteDataReader sqlreader = sqlcommand.ExecuteReader();

      try
      {
        while (sqlreader.Read()) 
        {
          // `COUNT(*)` yields exactly one row, so this runs once and stores the total.
          rows = sqlreader.GetInt32(0);
        }
      } 
      catch(SqliteException e)
      {
        this._OnMailErrorButtonPress(e.ToString());
        Debug.LogError(e);
        sqlreader.Close();
        sqlreader = null;
        sqlcommand.Dispose();
        sqlcommand = null;
        conn.Close(); 
        conn = null;
        return -1;
      }
      finally
      {
        // Cleanup runs here only on the success path. On error the catch block has already closed
        // everything and nulled the reader.
        if(sqlreader != null)
        {
          sqlreader.Close();
          sqlreader = null;
          sqlcommand.Dispose();
          sqlcommand = null;
          conn.Close(); 
          conn = null;
        }
      }
      
      return rows;
    }

    /// <summary>
    /// Low level sqlq ry command
    /// </summary>
    /// <param name="sqlQry">Sql qry.</param>
    /// <param name="num">Number.</param>
    private object[][] _SqlSelectCommand(String sqlQry, int num = 0)
    {
      // Returns null only when a `SqliteException` occurred. An empty result gives a zero-length
      // array.
      object[][] rows = null;

      SqliteConnection conn = new SqliteConnection("URI=file:" + this._Dir);

      try
      {
        conn.Open(); 

        // With `num` at 0, a `COUNT(*)` wrapper first sizes the result array exactly. A positive
        // `num` skips that round trip but must be at least the row count, because rows are stored
        // by index.
        if(num == 0)
        {
          string query = _CreateCountQuery(sqlQry);

          SqliteCommand sqlcommand = new SqliteCommand(query, conn);
          SqliteDataReader sqlreader = sqlcommand.ExecuteReader();

          try
          {
            while (sqlreader.Read()) 
            {
              num = sqlreader.GetInt32(0);
              // Allocated inside the read loop, which runs once because the count query returns
              // one row.
              rows = new object[num][];
            }
          } 
          catch(SqliteException e)
          {
            this._OnMailErrorButtonPress(e.ToString());
            Debug.LogError(e);
            sqlreader.Close();
            sqlreader = null;
            sqlcommand.Dispose();
            sqlcommand = null;
            conn.Close(); 
            conn = null;
            return null;
          }
          finally
          {
            if(sqlreader != null)
            {
              sqlreader.Close();
              sqlreader = null;
              sqlcommand.Dispose();
              sqlcommand = null;
            }
          }
        }
        else
        {
          // Fixed capacity from the caller. Unused trailing slots stay null.
          rows = new object[num][];
        }

        SqliteCommand sqlcommand2 = new SqliteCommand(sqlQry, conn);
        SqliteDataReader sqlreader2 = sqlcommand2.ExecuteReader();
        
        try
        {
          int index = 0;
          while(sqlreader2.Read()) 
          {
            // Each row gets one slot per selected field. Values are boxed according to SQLite's
            // declared type name for that field.
            rows[index] = new object[sqlreader2.FieldCount];
            
            for(int i = 0; i < rows[index].Length; ++i) 
            {
              // The type name decides the box type, and callers cast accordingly: INTEGER becomes
              // int, REAL becomes float, TEXT becomes string. A name not listed leaves the slot
              // null.
              switch(sqlreader2.GetDataTypeName(i))
              {
              case "INTEGER":
                  if(sqlreader2.IsDBNull(i))
                  {
                    // NULL integers become -1, so a missing numeric value is indistinguishable
                    // from a stored -1.
                    rows[index][i] = -1;
                  }
                  else
                  {
                    rows[index][i] = sqlreader2.GetInt32(i);
                  }
                break;
              case "REAL":
                  if(sqlreader2.IsDBNull(i))
                  {
                    // NULL reals become -1f, matching the integer convention, and the float cast
                    // in `LoadData` still works.
                    rows[index][i] = -1f;
                  }
                  else
                  {
                    rows[index][i] = sqlreader2.GetFloat(i);
                  }
                break;
              case "TEXT":
                if(sqlreader2.IsDBNull(i))
                {
                  rows[index][i] = null;
                }
                else
                {
                  rows[index][i] = sqlreader2.GetString(i);
                }
                break;
              case "BLOB":
                {
                  // BLOB values are kept as `byte[]` or `string`, depending on what the provider
                  // returns. Any other object leaves the slot null.
                  object o = sqlreader2.GetValue(i);
                  if (o is byte[])
                    rows[index][i] = (byte[]) o;
                  else if (o is string)
                    rows[index][i] = (string) o;
                }
                break;
              case "NULL":
                rows[index][i] = null;
                break;
              case "Int64":
                if(sqlreader2.IsDBNull(i))
                {
                  rows[index][i] = -1;
                }
                else
                {
                  // 64-bit values are cast down to int so callers can unbox with `(int)`. Values
                  // beyond the int range wrap.
                  rows[index][i] = (int)sqlreader2.GetInt64(i);
                }
                break;
              case "String":
                if(sqlreader2.IsDBNull(i))
                {
                  // A NULL in a `String`-typed field is boxed as the int -1, not null, so a
                  // `(string)` cast on it would throw.
                  rows[index][i] = -1;
                }
                else
                {
                  rows[index][i] = sqlreader2.GetString(i);
                }
                break;
              default:
                break;
              }
            }
            // Advances only after a row is fully converted. The next row then uses the next slot
            // of the preallocated array.
            index += 1;
          }
        }
        catch(SqliteException e)
        {
          this._OnMailErrorButtonPress(e.ToString());
          Debug.LogError(e);
          sqlreader2.Close();
          sqlreader2 = null;
          sqlcommand2.Dispose();
          sqlcommand2 = null;
          conn.Close(); 
          conn = null;
          return null;
        }
        finally
        {
          if(sqlreader2 != null)
          {
            sqlreader2.Close();
            sqlreader2 = null;
            sqlcommand2.Dispose();
            sqlcommand2 = null;
            conn.Close(); 
            conn = null;
          }
        }
      }
      catch(SqliteException e)
      {
        // Catches failures from opening the connection or running the reader, reports them once by
        // mail, and returns null to the caller.
        this._OnMailErrorButtonPress(e.ToString());
        Debug.LogError(e);
        conn.Close(); 
        conn = null;
        return null;
      }
      
      return rows;
    }

    /// <summary>
    /// Raises the mail error button press event.
    /// </summary>
    private void _OnMailErrorButtonPress(string error)
    {
      // Only the first error after `_Initialize` opens a mail draft, so bursts of failures, such
      // as a batch replay, do not spawn repeated drafts.
      if(m_isMailOpen)
      {        
          return;
      }

      m_isMailOpen = true;
      string email = _EscapeStringURL("support@studio.example");
      string subject = _EscapeStringURL("Report Error");
      string body = error;
      // The fixed notice is appended straight after the exception text, with no separator between
      // them.
      body += "Please do not alter the contents of this email.";

      // The body is escaped once, after the notice is appended, so the exception text and notice
      // travel as one encoded query value.
      Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + _EscapeStringURL (body));
    }

    /// <summary>
    /// Escapes the string URL.
    /// </summary>
    /// <returns>The string URL.</returns>
    /// <param name="s">S.</param>
    private string _EscapeStringURL(string s)
    {
      // Null and empty input both produce an empty string, so the URL is still well formed.
      if(String.IsNullOrEmpty(s))
      {
        return String.Empty;
      }
      
      return WWW.EscapeURL(s).Replace("+","%20");
    }

    /// <summary>
    /// Creates the count query.
    /// </summary>
    /// <returns>The count query.</returns>
    /// <param name="query">Query.</param>
    private static string _CreateCountQuery(string query)
    {
        string retval = String.Empty;
        retval += "SELECT COUNT(*) FROM (" + query + ") mySubQuery";
        
        return retval;
    }
    #endregion
}
