/*
 * Holds the main game scene's fixed lookup tables, its cached references to scene objects and UI,
 * and its Scene lifecycle overrides. The three item tables (sorting order, scale and local offset)
 * are parallel arrays of 169 entries each, so one item index selects one value from each. The
 * 18-entry area table and the background constant sit in lower sorting bands than the items.
 * _InitializeScene sets the top ad banner state when an AdManager exists, publishes the scene
 * through the static Instance, then runs manager, object and UI setup in that order before it
 * marks the state INITIALIZING and the scene initialized. _DisposeScene destroys the banner object
 * and clears Instance, so the two calls bracket the period in which Instance is non-null.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using SVGImporter;
using PRIRORA.Animation;
using PRIRORA.UI;
using TMPro;
using PRIRORA.Ads;

public partial class GameScene : Scene
{
    #region VARIABLE
    private const float SCROLL_SPEED = 21f;
    /// <summary>
    /// These three public counts are separate literals (10, 12 and 14) and no one of them is
    /// computed from another, so changing one leaves the other two as they are.
    /// </summary>
    public const int PREV_AREA_TABLE_COUNT = 10;
    public const int PREV_AREA_OBJECT_COUNT = 12;
    public const int PREV_AREA_DATA_COUNT = 14;
    /// <summary>
    /// Declared static readonly rather than const, so the 40 is read from the field at run time and
    /// is not copied into the code of the classes that use it.
    /// </summary>
    public static readonly float m_paintingHeightOverItem = 40f;
    /// <summary>
    /// This is the lowest sorting order in the file. It is below the lowest area value (-20000) and
    /// below every item value, so anything given this order draws behind areas and items on the
    /// same sorting layer.
    /// </summary>
    public static readonly int m_bgSortingOrder = -30000;
    /// <summary>
    /// Holds 18 entries, one per area index, and each is -20000, -15000 or -10000. All of them lie
    /// above the background's -30000 and below the lowest item value, -2000, so an area draws over
    /// the background and under any item on the same layer. The readonly only fixes the array
    /// reference: because the field is public, any code can still overwrite single elements.
    /// </summary>
    public static readonly int[] m_areaSortingOrder = new int[] {
                                                                    -20000, -20000, -15000, -10000, -10000, 
                                                                    -20000, -20000, -15000, -10000, -10000, 
                                                                    -10000, -10000, -20000, -20000, -15000, 
                                                                    -10000, -10000, -10000
                                                                };
    /// <summary>
    /// Holds 169 entries, which matches m_itemScale and m_itemLocalPos, so one item index reads all
    /// three tables. The values fall in a few bands: -2000 at the bottom, then -6, then -5, which
    /// draws one step above -6. The single positive entry, 10000 at index 130, puts that item above
    /// every other item, area and background order in this file. Adding an item means appending to
    /// all three tables at the same position.
    /// </summary>
    public static readonly int[] m_itemSortingOrder = new int[] {
                                                                    -2000, -2000, -5, -2000, -2000, 
                                                                    -5, -5, -5, -5, -2000, 
                                                                    -2000, -2000, -2000, -2000, -2000, 
                                                                    -2000, -2000, -2000, -2000, -2000, 
                                                                    -5, -5, -5, -5, -5, 
                                                                    -5, -5, -5, -5, -5, 
                                                                    -2000, -5, -5, -5, -5, 
                                                                    -5, -2000, -2000, -2000, -5, 
                                                                    -5, -5, -2000, -5, -5, 
                                                                    -5, -6, -6, -6, -6, 
                                                                    -6, -6, -6, -6, -6, 
                                                                    -6, -6, -6, -6, -2000, 
                                                                    -2000, -6, -6, -6, -6, 
                                                                    -6, -6, -6, -6, -2000, 
                                                                    -2000, -2000, -6, -6, -6, 
                                                                    -6, -6, -6, -2000, -2000, 
                                                                    -2000, -2000, -2000, -2000, -2000, 
                                                                    -2000, -6, -2000, -2000, -2000, 
                                                                    -2000, -2000, -6, -6, -6, 
                                                                    -2000, -2000, -2000, -6, -2000, 
                                                                    -2000, -6, -6, -6, -2000, 
                                                                    -6, -6, -2000, -2000, -2000, 
                                                                    -2000, -6, -6, -6, -2000, 
                                                                    -2000, -2000, -6, -6, -2000, 
                                                                    -2000, -2000, -6, -6, -6, 
                                                                    -6, -6, -6, -6, -6, 
                                                                    10000, -6, -6, -2000, -6, 
                                                                    -6, -6, -6, -2000, -6, 
                                                                    -2000, -6, -2000, -6, -2000, 
                                                                    -2000, -6, -2000, -2000, -2000, 
                                                                    -6, -6, -6, -6, -2000, 
                                                                    -6, -6, -2000, -2000, -2000, 
                                                                    -6, -2000, -2000, -6, -6, 
                                                                    -2000, -2000, -6, -6
                                                                };
    /// <summary>
    /// The per-item scale, with the same 169-entry length and indexing as m_itemSortingOrder. Most
    /// values lie between 0.3 and 1.1. Index 42 holds -1, the only negative entry, so code that
    /// reads this table can't assume every value is positive.
    /// </summary>
    public static readonly float[] m_itemScale = new float[] {
                                                                    0.57f, 1f, 0.8f, 1f, 0.66f, 
                                                                    0.5f, 0.5f, 0.5f, 0.5f, 1f, 
                                                                    1f, 1f, 1f, 1f, 1f, 
                                                                    1f, 1f, 0.8f, 0.8f, 0.8f, 
                                                                    0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 
                                                                    0.5f, 0.5f, 0.8f, 0.8f, 1f, 
                                                                    1f, 1f, 1f, 1f, 1f, 
                                                                    0.7f, 1f, 1f, 1f, 0.8f, 
                                                                    0.8f, 0.8f, -1f, 0.67f, 0.5f, 
                                                                    0.33f, 0.5f, 0.5f, 0.8f, 0.67f, 
                                                                    1f, 0.5f, 1f, 0.67f, 0.5f, 
                                                                    0.8f, 0.67f, 0.5f, 1f, 1f, 
                                                                    0.67f, 0.5f, 0.5f, 0.5f, 0.5f, 
                                                                    0.5f, 0.8f, 0.5f, 0.5f, 1f, 
                                                                    0.6f, 0.5f, 0.6f, 0.66f, 0.73f, 
                                                                    0.5f, 0.66f, 0.5f, 0.66f, 0.66f,
                                                                    0.66f, 0.66f, 0.66f, 0.75f, 1f, 
                                                                    1f, 0.9f, 1.1f, 0.65f, 0.75f,
                                                                    0.6f, 0.6f, 0.9f, 0.6f, 0.6f, 
                                                                    0.66f, 0.7f, 0.45f, 0.3f, 0.66f, 
                                                                    1f, 0.66f, 0.8f, 0.6f, 0.9f, 
                                                                    0.6f, 0.66f, 0.66f, 0.8f, 0.75f, 
                                                                    0.7f, 0.6f, 0.6f, 0.8f, 0.9f, 
                                                                    0.8f, 0.675f, 1f, 0.6f, 0.8f, 
                                                                    0.675f, 0.675f, 0.6f, 0.6f, 0.6f, 
                                                                    0.4f, 0.6f, 0.6f, 0.6f, 0.6f, 
                                                                    0.8f, 0.6f, 0.8f, 0.6f, 0.6f,
                                                                    0.6f, 0.8f, 0.8f, 0.6f, 0.6f, 
                                                                    0.6f, 0.6f, 0.6f, 0.6f, 0.6f, 
                                                                    0.8f, 0.8f, 1f, 0.7f, 0.6f, 
                                                                    0.6f, 0.6f, 0.6f, 0.6f, 0.8f, 
                                                                    0.6f, 0.6f, 0.6f, 0.8f, 0.7f, 
                                                                    0.6f, 0.6f, 0.6f, 0.6f, 0.7f, 
                                                                    0.6f, 0.6f, 0.6f, 0.6f
                                                                };
    /// <summary>
    /// Becomes true only as the last step of _InitializeScene, and _HasInitializeScene reports it.
    /// If any setup step throws first, the flag stays false.
    /// </summary>
    private bool m_hasInitialized = false;

    private UnityEngine.GameObject m_root;
    private UnityEngine.GameObject m_particlePetalRoot;

    /// <summary>
    /// Tracks one scene at a time. _InitializeScene overwrites it with the newest scene and
    /// _DisposeScene sets it to null, so Instance returns null before setup and after disposal.
    /// </summary>
    private static GameScene m_instance = null;
    public static GameScene Instance
    {
        get { return GameScene.m_instance; }
    }

    /// <summary>
    /// Starts as NONE. In the code here it changes to INITIALIZING only after all three setup steps
    /// have returned. CurrentState exposes it read-only, so outside code can't change the state
    /// through it.
    /// </summary>
    private GameScene.SceneState m_currState = GameScene.SceneState.NONE;
    public GameScene.SceneState CurrentState
    {
        get { return this.m_currState; }
    }

    private Transform m_sparklingSky;
    private Transform[] m_boatList;
    /// <summary>
    /// Created empty together with the scene object, so entries can be added without a null check
    /// before any setup has run.
    /// </summary>
    private List<PRIRORA.Animation.AnimationBehavior> m_boatMove = new List<PRIRORA.Animation.AnimationBehavior>();

    public Transform[] m_areaTransforms;
    private SVGRenderer[] m_areaCircleRenderers;
    public Transform[] m_areaItemTransforms;
    private SpriteRenderer[] m_areaItemRenderers;
    /// <summary>
    /// Returns the array reference itself, so a caller can replace elements and the change shows up
    /// here too. It stays null until the field is assigned.
    /// </summary>
    public SpriteRenderer[] AreaItemRenderers
    {
        get { return this.m_areaItemRenderers; }
    }
    private Transform[] m_areaCharacterSpots;
    public Transform[] AreaCharacterSpots
    {
        get { return this.m_areaCharacterSpots; }
    }
    public GameObject[] m_areaTables;
    public GameObject[] m_areaWaters;
    public GameObject[] m_areaSplashes;
    private Transform m_bgRoot;
    public GameObject m_bgThemeProper;

    private float m_maxX;
    public float m_fullX;
    public float m_partX;
    public float m_addX;

    private SVGRenderer m_hufferRendA;
    private SVGRenderer m_hufferRendB;
    private SVGRenderer m_hufferRendC;

    private GameObject m_newRibbonObj;
    private GameObject m_newRibbonObj2;
    private GameObject m_newRibbonObj3;
    private GameObject m_newRibbonObj4;

    public GameObject m_tutorialObj;

    private GameObject m_speechRoot;
    private List<Transform> m_charTransforms;

    private TextMesh m_speechTMesh;
    private float m_speechDuration;
    /// <summary>
    /// The speech limit starts at 5, while m_speechDuration starts at the float default of zero.
    /// </summary>
    private float m_speechTimeLimit = 5f;

    private Transform m_adButton;
    private GameObject m_wifiObject;
    public bool IsWifiObjectActive
    {
        // Checks for null before reading activeSelf, so the property returns false while no object
        // is assigned. activeSelf reflects only the object's own active flag, so it can be true
        // while an inactive parent keeps the object hidden.
        get { return this.m_wifiObject != null && this.m_wifiObject.activeSelf; }
    }

    private GameObject[] m_senpaiObjects;
    public GameObject[] SenpaiObjects
    {
        get { return this.m_senpaiObjects; }
    }
    private PrefabID[] m_senpaiPrefabIDs;

    public GameObject m_bounceBall;
    public GameObject m_maidCafeTable;
    public GameObject m_racePracticeArea;
    public GameObject m_gothicTableSet;
    public GameObject m_bigBucket;
    public GameObject m_smallBucket;
    public GameObject m_duck;
    public GameObject m_lilypad;
    public GameObject m_stool;
    public GameObject m_xmasTree;
    public GameObject m_gift;
    public GameObject m_santa;
    public GameObject m_kotatsu;
    public GameObject m_bell;

    public GameObject m_fort;
    public GameObject m_spa;
    public GameObject m_pillowFight;
    public GameObject m_gondola;
    public GameObject m_spaghetti;

    public GameObject m_swing;
    public GameObject m_vespa;
    public GameObject m_wrench;
    public GameObject m_bench;

    private GameObject m_coinHeartRoot;
    private Transform m_coinInside;
    private Transform m_heartInside;
    private Transform m_annoyInside;
    private Transform m_gemInside;
    private SVGRenderer m_heartInsideRend;

    /// <summary>
    /// Both cached currency values start at -1 rather than at the int default of zero.
    /// </summary>
    private int m_oldCoins = -1;
    private int m_oldGems = -1;
    private bool m_forceCurrencyRoll = false;
    /// <summary>
    /// A plain read/write flag: setting it stores the value and has no other effect.
    /// </summary>
    public bool ForceCurrencyRoll
    {
        get { return this.m_forceCurrencyRoll; }
        set { this.m_forceCurrencyRoll = value; }
    }

    private bool dragging = false;
    private Vector3 offset;

    private GameObject m_exclamationObj;
    private GameObject m_menuObj;
    private GameObject m_bannerObj;
    private Transform m_equipPopupTrans;

    private GameObject m_fingerObj;

    private AnimationBehavior m_blackScreenAnim;

    private Transform m_shopFingerPos;
    private Transform m_inventoryFingerPos;
    private Transform m_dataBackFingerPos;
    private Transform m_specialFingerPos;

    /// <summary>
    /// Starts at -1 rather than 0, which is the first valid array index.
    /// </summary>
    private int m_bdayCharIndex = -1;

    private Transform m_bdayCharTrans;
    private Transform m_bdayButtonTrans;

    private Transform m_bfCharTrans;
    private Transform m_bfButtonTrans;

    private Transform[] m_whiteDayCharTrans;
    private Transform[] m_whiteDayButtons;
    private int m_whiteDayButtonCounter;

    private GameObject m_backButtonObj;
    private UIButton m_menuButton;
    private UIButton m_salesButton;
    private UIButton m_dailyButton;
    private TextMeshPro m_coinTextMesh;
    private TextMeshPro m_gemTextMesh;
    private TextMeshPro m_themeButtonMesh;

    private Transform m_starAnimTrans;
    private Transform m_adButtonTransform;
    private SVGRenderer m_mailRenderer;
    private AnimationBehavior m_mailAnim;
    private GameObject m_salesNotifObj;

    private GameObject m_interactionObj;
    private GameObject m_tanabataObj;
    private GameObject m_interactionSparkle;
    private AnimationBehavior m_interactionSpecialAnim;

    private GameObject m_flagGivingObj;
    private AnimationBehavior m_flagSpecialAnim;

    private GameObject m_interLeftGlowObj;
    private GameObject m_interRightGlowObj;

    private GameObject[] m_equipModeObjs;
    private List<UIButton> m_areaButtons;
    private List<UIButton> m_smallAreaButtons;
    private List<UIButton> m_largeAreaButtons;
    private List<UIButton> m_splitAreaButtons;

    private TextMeshPro m_progressBtnTMP;
    private TextMeshPro m_redeemBtnTMP;
    private TextMeshPro m_saveBtnTMP;
    private TextMeshPro m_senpaiBtnTMP;
    private TextMeshPro m_shopBtnTMP;
    private TextMeshPro m_inventoryBtnTMP;
    private TextMeshPro m_photoBtnTMP;
    private TextMeshPro m_optionBtnTMP;
    private TextMeshPro m_dailyBtnTMP;
    private TextMeshPro m_faqBtnTMP;
    private TextMeshPro m_specialBtnTMP;
    private TextMeshPro m_specialBtnTMP2;

    private float m_willReturnSplitButtonParents = 1000f;

    private bool m_senpaiPress;
    private float m_senpaiPressDuration;

    private int m_charIndexProfile = -1;
    private int m_currentCoinTapCount;
    private int m_currentCoinTapIndex = -1;
    private float m_coinTapTimer;
    private float m_coinTapDuration = 0.15f;

    /// <summary>
    /// Sized to DataManager.MAN_NUMBER when the scene object is created. Every slot holds null
    /// until something assigns a Transform, so code reading by index must handle empty slots.
    /// </summary>
    private Transform[] m_charTransformsIndexed = new Transform[DataManager.MAN_NUMBER];
    /// <summary>
    /// Created empty and read/write, so lookups need TryGetValue or ContainsKey until entries are
    /// added.
    /// </summary>
    private Dictionary<int, int> m_senpaiToButtonDict = new Dictionary<int, int>();

    private AnimationBehavior m_heartFade;
    private AnimationBehavior m_heartShrink;
    private AnimationBehavior m_heartGrow;

    /// <summary>
    /// The per-item local offset, again 169 entries and indexed like the two tables above. Entries
    /// written as Vector3.zero.x and Vector3.zero.y are the same value as new Vector2(0f, 0f). For
    /// example, index 0 gives (-80, -20) together with scale 0.57 and sorting order -2000.
    /// </summary>
    public static readonly Vector2[] m_itemLocalPos = new Vector2[] {
                                                                       new Vector2(-80f, -20f), new Vector2(0f, 25f), new Vector2(-80f, 0f), new Vector2(0f, 60f), new Vector2(14f, 0f),
                                                                       new Vector2(0f, 8.75f), new Vector2(0f, 7.5f), new Vector2(0f, 14.5f), new Vector2(0f, 10.75f), new Vector2(100f, -20f),
                                                                       new UnityEngine.Vector2(Vector3.zero.x, Vector3.zero.y), new Vector2(0f, 0f), new Vector2(0f, 0f), new Vector2(0f, 30f), new Vector2(0f, 5f),

                                                                       new Vector2(36f, 17f), new Vector2(26.5f, 0f), new Vector2(0f, 20f), new Vector2(0f, 20f), new Vector2(0f, 20f),
                                                                       new UnityEngine.Vector2(Vector3.zero.x, Vector3.zero.y), new UnityEngine.Vector2(Vector3.zero.x, Vector3.zero.y), new UnityEngine.Vector2(Vector3.zero.x, Vector3.zero.y), new UnityEngine.Vector2(Vector3.zero.x, Vector3.zero.y), new UnityEngine.Vector2(Vector3.zero.x, Vector3.zero.y), 
                                                                       new Vector2(-40f, 30f), new Vector2(-40f, 30f), new Vector2(-25f, 50f), new Vector2(-70f, 50f), new Vector2(-85f, -43f), 
                                                                       new Vector2(-30f, -25f), new Vector2(-30f, -25f), new Vector2(0f, -30f), new Vector2(0f, -30f), new Vector2(0f, -30f), 
                                                                       new UnityEngine.Vector2(Vector3.zero.x, Vector3.zero.y), new Vector2(-45f, 35f), new Vector2(0f, 75f), new Vector2(-65f, 75f), new Vector2(0f, 8f),
                                                                       new Vector2(0f, 8f), new Vector2(0f, 8f), new Vector2(-85f, 35f), new Vector2(0f, -65f), new UnityEngine.Vector2(Vector3.zero.x, Vector3.zero.y),

                                                                       new UnityEngine.Vector2(Vector3.zero.x, Vector3.zero.y), new Vector2(0f, 10f), new UnityEngine.Vector2(Vector3.zero.x, Vector3.zero.y), new Vector2(-20f, 0f), new Vector2(0f, 30f),
                                                                       new Vector2(40f, 18f), new Vector2(-27f, 15f), new Vector2(-29f, 30.5f), new Vector2(-50f, 0f), new Vector2(-27f, 22f),
                                                                       new Vector2(-40f, 55f), new Vector2(-50f, 0f), new UnityEngine.Vector2(Vector3.zero.x, Vector3.zero.y), new Vector2(50f, 10f), new Vector2(0f, 5f),
                                                                       new UnityEngine.Vector2(Vector3.zero.x, Vector3.zero.y), new Vector2(0f, 15f), new Vector2(0f, 15f), new UnityEngine.Vector2(Vector3.zero.x, Vector3.zero.y), new UnityEngine.Vector2(Vector3.zero.x, Vector3.zero.y), 
                                                                       new UnityEngine.Vector2(Vector3.zero.x, Vector3.zero.y), new Vector2(0f, 15f), new Vector2(0f, -50f), new Vector2(0f, 15f), new Vector2(15f, -50f), 
                                                                       new Vector2(0f, 15f), new Vector2(0f, 15f), new Vector2(0f, -35f), new Vector2(0f, 20f), new Vector2(0f, 15f),
                                                                       new Vector2(0f, 15f), new Vector2(0f, 15f), new Vector2(0f, 15f), new Vector2(0f, 0f), new Vector2(0f, 0f),
                                                                       new Vector2(0f, 0f), new Vector2(0f, 0f), new Vector2(0f, 75f), new Vector2(0f, 0f), new Vector2(0f, 0f),
                                                                       new Vector2(0f, 0f), new Vector2(-20f, 53f), new Vector2(-80f, 40f), new Vector2(-80f, 60f), new Vector2(-20f, -40f),

                                                                       new Vector2(-50f, -10f), new Vector2(-40f, 30f), new Vector2(-20f, 31f), new Vector2(-50f, 30f), new Vector2(0f, 13f),
                                                                       new Vector2(0f, 0f), new Vector2(0f, 0f), new Vector2(0f, 0f), new Vector2(0f, 0f), new Vector2(0f, 0f),
                                                                       new Vector2(0f, -40f), new Vector2(0f, 0f), new Vector2(0f, 12f), new Vector2(0f, 0f), new Vector2(-30f, -30f),
                                                                       new Vector2(0f, 9f), new Vector2(0f, 0f), new Vector2(0f, -50f), new Vector2(0f, 0f), new Vector2(0f, 0f),
                                                                       new Vector2(0f, 100f), new Vector2(-45f, 20f), new Vector2(-45f, 15f), new Vector2(-45f, 15f), new Vector2(0f, -36.4f),

                                                                       new Vector2(-40f, 0f), new Vector2(-80f, 50f), new Vector2(-80f, 0f), new Vector2(-45f, 15f), new Vector2(0f, -59f),
                                                                       new Vector2(65f, 0f), new Vector2(0f, 40f), new Vector2(-80f, 0f), new Vector2(0f, 10f), new Vector2(0f, 10f), 
                                                                       new Vector2(-10f, 10f), new Vector2(-15f, 10f), new Vector2(0f, 10f), new Vector2(0f, 0f), new Vector2(0f, -40f),

                                                                       new Vector2(0f, -60f), new Vector2(0f, 0f), new Vector2(0f, 0f), new Vector2(0f, 0f), new Vector2(0f, 0f),
                                                                       new Vector2(0f, -20f), new Vector2(0f, 10f), new Vector2(0f, 10f), new Vector2(-40f, -50f), new Vector2(0f, -20f),
                                                                       new Vector2(-15f, 10f), new Vector2(0f, -60f), new Vector2(0f, 0f), new Vector2(0f, 0f), new Vector2(0f, 0f),
                                                                       new Vector2(0f, 0f), new Vector2(0f, 10f), new Vector2(0f, -20f), new Vector2(0f, 10f), new Vector2(0f, 70f),
                                                                       new Vector2(0f, 4f), new Vector2(0f, 10f), new Vector2(0f, 0f), new Vector2(0f, 10f), new Vector2(70f, 50f),

                                                                       new Vector2(0f, 0f), new Vector2(-72f, 0f), new Vector2(0f, 0f), new Vector2(-50f, -50f), new Vector2(0f, 0f),
                                                                       new Vector2(-50f, -50f), new Vector2(-80f, 0f), new Vector2(-50f, -20f), new Vector2(-50f, -25f), new Vector2(-80f, -10f),
                                                                       new Vector2(-60f, -45f), new Vector2(-90f, 40f), new Vector2(-20f, 20f), new Vector2(-60f, -60f)
                                                                };

    #endregion

    #region INITIALIZE
    /// <summary>
    /// The ad setting wins over the caller: when GameParam.IsAdsOn is false, the method hides the
    /// banner even if asked to show it, while a request to hide always goes through. The null check
    /// lets the method be called before m_bannerObj has been assigned.
    /// </summary>
    public void SetBannerObjActive(bool isActive)
    {
        if (!GameParam.IsAdsOn)
            isActive = false;

        if (this.m_bannerObj != null)
            this.m_bannerObj.SetActive(isActive);
    }

    /// <summary>
    /// Loads six packs one after another with the same pair of flags: Main, Title, Game, Options,
    /// Character, then Item.
    /// </summary>
    public override void LoadResources()
    {
        ResourceLoader.LoadResourcePack(ResourcePack.Main, true, false);
        ResourceLoader.LoadResourcePack(ResourcePack.Title, true, false);
        ResourceLoader.LoadResourcePack(ResourcePack.Game, true, false);
        ResourceLoader.LoadResourcePack(ResourcePack.Options, true, false);
        ResourceLoader.LoadResourcePack(ResourcePack.Character, true, false);
        ResourceLoader.LoadResourcePack(ResourcePack.Item, true, false);
    }

    /// <summary>
    /// Destroys the banner object if one is set, then clears the static instance. After this,
    /// Instance returns null until another scene runs _InitializeScene.
    /// </summary>
    protected override void _DisposeScene()
    {
        if (this.m_bannerObj != null)
            Destroy(m_bannerObj);
        GameScene.m_instance = null;
    }

    protected override bool _HasInitializeScene()
    {
        return this.m_hasInitialized;
    }

    /// <summary>
    /// When AdManager.Instance exists, shows the top banner or hides it according to
    /// GameParam.IsAdsOn. When it doesn't exist, the banner step is skipped without error. The
    /// param values are not read.
    /// </summary>
    protected override void _InitializeScene(params object[] param)
    {
        if(AdManager.Instance != null)
        {
            if (GameParam.IsAdsOn)
                AdManager.Instance.ShowBannerTop();
            else
                AdManager.Instance.HideBanner();
        }

        // Assigned before the three setup calls, so code run during manager, object or UI setup
        // can already reach this scene through GameScene.Instance.
        GameScene.m_instance = this;

        // Managers are created first, then scene objects, then UI. Each later step runs only after
        // the earlier one has returned.
        this._InitializeManagers();
        this._InitializeObjects();
        this._InitializeUI();

        // The state and the initialized flag are set last, so an exception in any setup step
        // leaves the state unchanged and _HasInitializeScene returning false.
        this.m_currState = GameScene.SceneState.INITIALIZING;

        this.m_hasInitialized = true;
    }

    /// <summary>
    /// Creates only GameManager, passing this scene to UtilityLib.CreateManager. It is called first
    /// in _InitializeScene, after Instance has been set.
    /// </summary>
    private void _InitializeManagers()
    {
        UtilityLib.CreateManager<GameManager>(this);
    }
    #endregion
}
