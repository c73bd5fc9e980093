/*
 * Runs the in-game shop screen. It builds the UI from a prefab and shows either nine tiles per
 * page, drawn from a filtered list of coffees and decor items, or four tiles per page of cafe
 * themes. It reacts to taps, swipes and the page scroller. The current tab, page index and
 * selected index are shared fields, and every redraw reads them through _UpdateScreen and
 * _PopulateImages. Buying, unequipping and gem purchases open nested child scenes
 * (ShopConfirmPopupScene, IAPPopupScene and the theme confirm popup), which report back through
 * delegates or ShopScene.Instance. When the shop resumes, _UnpauseScene plays the purchase star
 * and moves the tutorial on.
 */
using UnityEngine;
using System.Collections.Generic;
using PRIRORA.Animation;
using PRIRORA.Ads;
using PRIRORA.UI;
using PRIRORA.Security;
using SVGImporter;
using TMPro;

/// <summary>
/// Scene subclass driven by the base lifecycle: _InitializeScene builds the UI, _HasInitializeScene
/// reports readiness, _UpdateScene runs each frame, _UnpauseScene restores the shop when it regains
/// focus, and _DisposeScene clears the tutorial highlight.
/// </summary>
public class ShopScene : Scene
{
    /// <summary>
    /// Draw scales for tile and popup images. Entries 0 to 6 belong to coffees and are read by
    /// coffee list position. Every decor item reads the entry at its ItemList index plus 7, so item
    /// 25 uses entry 32. An item added to ItemList needs an entry at that offset here, because
    /// _OnTabButtonPress and the confirm popup index this array directly.
    /// </summary>
    public static readonly float[] m_itemScales = new float[]
    {
            1.56f, //coffee
            1.17f,
            1.17f,
            1.17f,
            1.17f,
            1.105f,
            1.105f, //end coffee
    
            0.60969996f, //desk
            0.65f,
            0.78f,
            0.39f,
            0.39f,
            0.845f,
            1.04f,
            0.845f,
            0.845f,
            0.52f,
            0.52f,
            0.78f,
            0.78f,
            0.78f,
            0.455f,
            0.585f,
            0.65f, //end desk
    
            1.17f, //living room
            1.17f,
            1.17f,
            1.105f,
            1.105f,
            1.105f,
            1.105f,
            1.105f,
            0.9425f,
            0.975f,
            1.04f,
            0.65f, //end living room
    
            1.17f, //kitchen
            0.91f,
            0.91f,
            1.04f,
            1.04f,
            1.04f,
            1.17f, //end kitchen
    
            0.715f, //nature
            0.715f,
            0.715f,
            1.3f,
            1.3f,
            1.3f,
            0.715f, //end nature
            
            1.3065f, //plant
            0.975f,
            1.08875f,
            0.78f,
            1.04f,
            0.715f,
            0.95809996f, //end plants
            
            0.52f, //photo
            1.105f,
            0.52f,
            0.60969996f,
            0.975f,
            1.17f,
            0.65325f,
            0.845f,
            0.455f,
            0.845f,
            0.56614995f, //end photo
            
            0.910f, //plush
            0.910f,
            0.910f,
            0.910f,
            0.8775f,
            1.3f,
            0.52f,
            1.1374999f, //end plush
            
            0.52f, //pet
            1.04f,
            0.234f,
            0.52f,
            0.468f,
            0.468f,
            1.04f,
            0.351f,
            0.65f,
            0.351f,
            0.351f, //end pet
            
            0.52f,//toys
            0.455f,
            0.351f,
            0.52f,
            0.455f,
            0.3055f,
            1.1998999f, //end toys
            
            0.7995f, //flower
            0.4004f,
            0.4498f,
            0.6994f,
            0.4498f,
            1.0998f,
            0.34969997f, //end flower
            
            0.9996997f, //tea cups
            0.39f,
            0.30029997f,
            0.20019999f,
            0.975f,
            0.585f,
            0.91f,
            1.3f,
            1.56f,
            1.3f, //end tea cups
            
            0.715f, //utensils
            0.975f,
            1.3f,
            0.455f,
            0.39f,
            0.65f,
            0.325f,
            1.105f,
            1.3f,
            1.4949999f, //end utensils
            
            0.585f, //cake
            0.598f,
            0.494f,
            0.806f,
            1.3f,
            0.546f,
            0.351f,
            0.273f,
            0.585f,
            1.17f,
            1.3f,
            0.585f,
            1.3f,
            0.91f,
            1.3f, //end cake
            
            0.975f, //music
            0.845f,
            0.39f,
            0.455f,
            0.325f,
            0.325f,
            0.455f,
            1.3f,
            1.3f,
            0.91f, //end music
            
            0.845f,//decor
            0.65f,
            0.65f,
            0.325f,
            0.325f,
            0.455f,
            0.325f, //end decor
            
            0.26f,//book
            0.455f,
            0.585f,
            0.39f,
            1.3f, //end book
            
            1.17f,//clothes
            1.17f,
            1.17f,
            0.65f,
            0.91f,
            0.78f,
            0.39f,
            0.39f,
            0.325f,
            0.78f,
            0.65f,
            0.78f,
            0.78f,
            0.715f,
            0.78f,
            0.455f,
            0.78f,
            0.78f //end clothes
    };

	/// <summary>
	/// Set once _InitializeScene has loaded the root prefab, and never reset to null in this class.
	/// IAPPopupScene uses it to refresh the shop's coin and gem counters after a purchase.
	/// </summary>
	public static ShopScene Instance
	{
		get {
			return s_instance;
		}
	}
	private static ShopScene s_instance = null;
    /// <summary>
    /// Static, so the chosen filter survives closing and reopening the shop. ALL has no case of its
    /// own in s_itemOrder, so it falls to the default branch and shows the full tutorial order
    /// list.
    /// </summary>
    private static GameParam.FilterTypes s_currentFilter = GameParam.FilterTypes.ALL;
    /// <summary>
    /// Display order of ItemList indices for the ALL filter and any filter without its own list.
    /// ItemIndex 6, the only item the tutorial lets the player buy, sits at position 17.
    /// _CheckForAnimationChange relies on that position. With m_buffer 2 its combined index is 17 +
    /// 8 = 25, which lands on page 26 / 9 = 2, tile 8.
    /// </summary>
    private static readonly int[] s_itemOrderTut =
    {
        25,26,34,32,33,
        21,22,24,44,45,23,39,40,41,20,55,8,6,47,57,17,18,10,11,12,13,48,51,
        75,101,87,99,98,61,100,68,
        46,90,112,
        15,16,113, 143, 118, 122,
        28,111,117,65,115,136,
        29,38,92,155,164,105,
        35,125,139,162,165,
        36,37,62,91,154,163,
        30,31,129,137,
        63,74,150,72,104,89,160,82,148,153,141,
        83,76,70,
        19,43,27,
        14,5,7,42,2,
        59,9,0,3,50,64,54,66,
        4,1,49,73,102,
        60,93, 142,149,
        69,77,81,106,124,
        88,103,128,94,116,123,140,151,161,
        53,86,126,168,
        152,56,
        67,119,127,144,156,167,
        114,135,138,166,
        96,108,132,134,
        109,97,107,130,146,
        131,133,158,
        78,157,
        58,145,159,
        84, 147, 71,
        79, 85, 52,
        120,80, 121,
        95, 110
    };

    /// <summary>
    /// Order used when the coin and gem filters are both on without new. The coin part comes first,
    /// then the gem part, and the twelve items listed in s_itemOrderNew are left out.
    /// </summary>
    private static readonly int[] s_itemOrderCoinGem =
    {
        6,25,26,34,32,33,
        21,22,24,44,45,23,39,40,41,20,55,8,47,57,17,18,10,11,12,13,48,51,
        75,101,87,99,98,61,100,68,
        46,90,112,
        15,16,113, 143, 118, 122,
        28,111,117,65,115,136,
        29,38,92,155,105,
        35,125,139,
        36,37,62,91,154,
        30,31,129,137,
        63,74,150,72,104,89,82,148,153,141,
        83,76,70,
        19,43,27,
        14,5,7,42,2,
        59,9,0,3,50,64,54,66,
        4,1,49,73,102,
        60,93, 142,149,
        69,77,81,106,124,
        88,103,128,94,116,123,140,151,
        53,86,126,
        152,56,
        67,119,127,144,156,
        114,135,138,
        96,108,132,134,
        109,97,107,
        146,130,131,133,
        78,58,145,
        84, 147, 71,
        79, 85, 52,
        120,80, 121,
        95, 110
    };

    /// <summary>
    /// Coin-priced items without the ones in s_itemOrderCoinNew. The list has 81 entries, which
    /// gives ceil((81 + 2 + 7) / 9) = 10 pages when m_buffer is 2.
    /// </summary>
    private static readonly int[] s_itemOrderCoins =
    {
        6,25,26,34,32,33,
        21,22,24,44,45,23,39,40,41,20,55,8,47,57,17,18,10,11,12,13,48,51,
        75,101,87,99,98,61,100,68,
        46,90,112,
        15,16,113, 143, 118, 122,
        28,111,117,65,115,136,
        29,38,92,155,105,
        35,125,139,
        36,37,62,91,154,
        30,31,129,137,
        63,74,150,72,104,89,82,148,153,141,
        83,76,70
    };

   /// <summary>
   /// Gem-priced items without the ones in s_itemOrderGemNew. It is the gem half of
   /// s_itemOrderCoinGem, from position 81 onward.
   /// </summary>
   private static readonly int[] s_itemOrderGems =
   {
        19,43,27,
        14,5,7,42,2,
        59,9,0,3,50,64,54,66,
        4,1,49,73,102,
        60,93, 142,149,
        69,77,81,106,124,
        88,103,128,94,116,123,140,151,
        53,86,126,
        152,56,
        67,119,127,144,156,
        114,135,138,
        96,108,132,134,
        109,97,107,
        146,130,131,133,
        78,58,145,
        84, 147, 71,
        79, 85, 52,
        120,80, 121,
        95, 110
   };

    /// <summary>
    /// Items shown by the NEW filter: s_itemOrderCoinNew followed by s_itemOrderGemNew. Under this
    /// filter and its COIN_NEW and GEM_NEW variants every tile shows the new badge, whatever the
    /// item's IsNew flag says.
    /// </summary>
    private static readonly int[] s_itemOrderNew =
    {
        164, 162, 165, 163, 160, 161, 168, 167, 166, 158, 157, 159
    };

    /// <summary>
    /// Coin-priced entries of s_itemOrderNew, used by COIN_NEW.
    /// </summary>
    private static readonly int[] s_itemOrderCoinNew =
    {
        164, 162, 165, 163, 160,
    };

    /// <summary>
    /// Gem-priced entries of s_itemOrderNew, used by GEM_NEW.
    /// </summary>
    private static readonly int[] s_itemOrderGemNew =
    {
        161, 168, 167, 166, 158, 157, 159
    };

    /// <summary>
    /// Coin list with the new coin items merged into their places, used by ALL_COIN.
    /// </summary>
    private static readonly int[] s_itemOrderCoinAll =
    {
        6,25,26,34,32,33,
        21,22,24,44,45,23,39,40,41,20,55,8,47,57,17,18,10,11,12,13,48,51,
        75,101,87,99,98,61,100,68,
        46,90,112,
        15,16,113, 143, 118, 122,
        28,111,117,65,115,136,
        29,38,92,155,164,105,
        35,125,139,162,165,
        36,37,62,91,154,163,
        30,31,129,137,
        63,74,150,72,104,89,160,82,148,153,141,
        83,76,70
    };

    /// <summary>
    /// Gem list with the new gem items merged into their places, used by ALL_GEM.
    /// </summary>
    private static readonly int[] s_itemOrderGemAll =
    {
        19,43,27,
        14,5,7,42,2,
        59,9,0,3,50,64,54,66,
        4,1,49,73,102,
        60,93, 142,149,
        69,77,81,106,124,
        88,103,128,94,116,123,140,151,161,
        53,86,126,168,
        152,56,
        67,119,127,144,156,167,
        114,135,138,166,
        96,108,132,134,
        109,97,107,
        130,146,131,133,
        158,78,157,
        58,145,159,
        84, 147, 71,
        79, 85, 52,
        120,80, 121,
        95, 110
    };
   

    /// <summary>
    /// Picks the order list for s_currentFilter. Tile lookups, MAX_PAGES and the confirm popup all
    /// read through this property, so a combined index only points at the right item under the
    /// filter that was active when it was computed.
    /// </summary>
    private static int[] s_itemOrder
    {
        get {
            switch (s_currentFilter) { 
                case GameParam.FilterTypes.COIN:
                    return s_itemOrderCoins;
                case GameParam.FilterTypes.GEM:
                    return s_itemOrderGems;
                case GameParam.FilterTypes.NEW:
                    return s_itemOrderNew;
                case GameParam.FilterTypes.COIN_GEM:
                    return s_itemOrderCoinGem;
                case GameParam.FilterTypes.COIN_NEW:
                    return s_itemOrderCoinNew;
                case GameParam.FilterTypes.GEM_NEW:
                    return s_itemOrderGemNew;
                case GameParam.FilterTypes.ALL_COIN:
                    return s_itemOrderCoinAll;
                case GameParam.FilterTypes.ALL_GEM:
                    return s_itemOrderGemAll;
                default:
                    return s_itemOrderTut;
            }
        }
    }


    /// <summary>
    /// Page count, recomputed per tab. For items it is ceil((list length + m_buffer + 7) / 9): 81
    /// coin items with buffer 2 give 10 pages, where page 0 holds the conversions and coffees and
    /// pages 1 to 9 hold the items. For themes it is the theme page count. The value 15 only lasts
    /// until _InitializeScene computes the real count.
    /// </summary>
    private int MAX_PAGES = 15;
    /// <summary>
    /// When true, theme slot indices move down by one. The first tile on theme page 0 then becomes
    /// index -1, the cafe extension purchase, and real themes start at index 0.
    /// </summary>
    private bool IS_2ND_EXTENSION_AVAILABLE = true;
    /// <summary>
    /// Tiles per items page. Tile ii on page p shows combined index p * 9 + ii - 1.
    /// </summary>
    private const int MAX_ITEMS_PER_PAGE = 9;
    private const float BASE_ITEM_SCALE = 1.3f;

    private AnimationBehavior m_blackScreenAnim;

    private GameObject m_rootObj;
    /// <summary>
    /// Zero-based page. Items navigation keeps it at 1 or higher because page 0 is the coffee
    /// layout. The themes tab counts from 0.
    /// </summary>
    private int m_currentPageIndex = 0;
    private ImageUIObj[] m_imageObjs;
    private GameObject m_popupObj;
    private GameObject m_iapPopObj;
    private GameObject m_salesNotifObj;
    private GameObject m_notesNotifObj;
    private GameObject m_starRoot;
    private AnimationBehavior m_starAnim;
    private Transform m_iapTrans;

    /// <summary>
    /// Combined index of the selected tile, in the same numbering as the tiles; -1 means nothing is
    /// selected on the items tab. On the themes tab, -1 is the extension slot, so the themes route
    /// in _InitializeScene uses -2 to select nothing.
    /// </summary>
    private int m_currentSelectedIndex = -1;

    /// <summary>
    /// Count of leading currency-conversion tiles: 2 when conversion is available, else 0. It
    /// shifts every coffee and item index, so any code that turns a tile index into a list position
    /// subtracts it.
    /// </summary>
    private int m_buffer = 0;

    /// <summary>
    /// Detail panel for the selected tile. The populate methods fill it only for the tile whose
    /// index matches m_currentSelectedIndex.
    /// </summary>
    private ImageUIObj m_selectedUIObj;
    private GameObject m_selectedObj;
    private GameObject m_noSelectedObj;
    /// <summary>
    /// Extra content shown only on page 0 of the coffee layout. The themes tab always hides it.
    /// </summary>
    private GameObject m_firstPageObj;

    private TabTypes m_currTab = TabTypes.ITEMS;
    private Transform m_tabRoot;
    private GameObject m_filterRoot;

	private TextMeshPro m_shopText;
    private TextMeshPro m_confirmText;
    private TextMeshPro m_buyBufferText;
    private TextMeshPro m_buyLabelText;
    private TextMeshPro m_coffeeCountText;
    private TextMeshPro m_cancelButtonText;
    private TextMeshPro m_cancelButtonText2;
    private TextMeshPro m_buyButtonText;
    private TextMeshPro m_buyButtonText2;
    private TextMeshPro m_useButtonText;
    private TextMeshPro m_useButtonText2;
    private TextMeshPro m_barCountText;
    private TextMeshPro m_buyGemsButtonText;
    private TextMeshPro m_buyGemsButtonText2;
    private TextMeshPro m_itemNameText;
    private TextMeshPro m_itemCostText;
    private TextMeshPro m_coinGemConverterText;
    private TextMeshPro m_gemCostText;
    private TextMeshPro m_coinCostText;
    private TextMeshPro m_priceText;
    private TextMeshPro m_priceText2;
    private TextMeshPro m_priceText3;
    private TextMeshPro m_priceText4;
    private TextMeshPro m_priceText5;
    private TextMeshPro m_priceText6;
    private TextMeshPro m_priceText7;
    private TextMeshPro m_priceText8;
    private TextMeshPro m_priceText9;
    private TextMeshPro m_themePriceText;
    private TextMeshPro m_themePriceText2;
    private TextMeshPro m_themePriceText3;
    private TextMeshPro m_themePriceText4;
    private TextMeshPro m_unlockForText;
    private TextMeshPro m_unlockForText2;
    private TextMeshPro m_expandCafeText;
    private TextMeshPro m_confirmPurchaseText;
    private TextMeshPro m_buyThisThemeText;
    private TextMeshPro m_themeCostText;
    private TextMeshPro m_cancelButtonText3;
    private TextMeshPro m_cancelButtonText4;
    private TextMeshPro m_buyButtonText3;
    private TextMeshPro m_buyButtonText4;
    private TextMeshPro m_coffeeLabelText;
    private TextMeshPro m_decorLabelText;
    private TextMeshPro m_expandLabelText;
    private TextMeshPro m_coinText;
    private TextMeshPro m_gemText;
    private TextMeshPro m_buyGemsText;
    private TextMeshPro m_removeAdsText;
    private TextMeshPro m_appliesOnlyText;
    private TextMeshPro m_fewGemsText;
    private TextMeshPro m_fewGemsAmountText;
    private TextMeshPro m_fewGemsPriceText;
    private TextMeshPro m_fewGemsPriceText2;
    private TextMeshPro m_currentGemAmountText;
    private TextMeshPro m_lotGemsText;
    private TextMeshPro m_lotGemsAmountText;
    private TextMeshPro m_lotGemsPriceText;
    private TextMeshPro m_lotGemsPriceText2;
    private TextMeshPro m_pageText;
    private TextMeshPro m_filterNewText;
    private TextMeshPro m_filterCoinText;
    private TextMeshPro m_filterGemText;
    private TextMeshPro m_filterAllText;
    private GameObject m_filterNewObj;
    private GameObject m_filterCoinObj;
    private GameObject m_filterGemObj;
    private GameObject m_filterAllObj;

    private SVGAsset m_embossedButtonSVG;
    
    private UIButton m_coffeeButton;
    private UIButton m_decorButton;
    private UIButton m_themeButton;
    private Transform m_coffeeButtonTrans;
    private Transform m_decorButtonTrans;
    private Transform m_themeButtonTrans;
    private Transform m_coffeeIconTrans;
    private Transform m_decorIconTrans;
    private Transform m_themeIconTrans;
    private SVGRenderer m_coffeeRend;
    private SVGRenderer m_decorRend;
    private SVGRenderer m_themeRend;
    private Color m_unselectedTabColor = Color.white;

    private Transform m_leftButtonTrans;
    private Transform m_rightButtonTrans;
    private Transform m_scrollBGTrans;
    private Transform m_imageObjRoot;
    private Transform m_themeObjRoot;
    private ThemeScene.ThemeUIObj[] m_themeObjs;
    /// <summary>
    /// True until the cafe upgrade is bought. While true, theme swipes are ignored, theme arrows
    /// and the scroller are hidden, and the theme tile buttons stay disabled.
    /// </summary>
    private bool m_isThemeLocked = true;
    private GameObject m_themeLockObj;
    private GameObject m_themePopupObj;
    private UIButton[] m_themeButtons;
    private UIScrollerButton m_scrollButton;
    /// <summary>
    /// Set by _OnBuyItem and cleared by _AnimateBoughtItem on the next unpause, so the star plays
    /// once per confirmed purchase.
    /// </summary>
    private bool m_isItemBought;

    /// <summary>
    /// Arrow world positions captured at init. The tutorial later parents the finger under these
    /// arrows and uses these positions to place it.
    /// </summary>
    private Vector3 m_leftWorldPos = Vector3.zero;
    private Vector3 m_rightWorldPos = Vector3.zero;

    /// <summary>
    /// X position of the touch that began a swipe, or 0 while no swipe is being tracked. A touch
    /// that begins exactly at x = 0 therefore looks the same as no swipe.
    /// </summary>
    private float m_startSwipePos = 0f;

    /// <summary>
    /// Last values written to the counters. The -1 start makes the first _UpdateCounts write the
    /// text, since clamped balances are never negative.
    /// </summary>
    private int m_oldCoins = -1;
    private int m_oldGems = -1;
    /// <summary>
    /// Tutorial finger animations, one per target. _CheckForAnimationChange treats a non-null field
    /// as "already pointing here" and does not restart that animation.
    /// </summary>
    private AnimationBehavior m_leftAnimation;
    private AnimationBehavior m_rightAnimation;
    private AnimationBehavior m_selectAnimation;

    private SVGRenderer m_tutSVGrend;
    private List<TextMeshPro> m_tmpList = new List<TextMeshPro>();

	/// <summary>
	/// Optional params. With one value, that item is preselected; the value is counted without the
	/// conversion tiles. With two values, the bool at position 1 picks the tab (true: items page 1;
	/// false: themes page 0), and position 0 is not read.
	/// </summary>
	protected override void _InitializeScene (params object[] param)
	{
        if (GoogleAnalyticsV3.instance != null)
            GoogleAnalyticsV3.instance.LogScreen("Shop Screen");

        // Without the root prefab the method stops here, and _HasInitializeScene keeps returning
        // false.
        m_rootObj = ResourceLoader.GetResource(PrefabID.ShopRoot);

        if (m_rootObj == null)
        {
            return;
        }

		// Set after the root check, so a shop whose prefab failed to load is not published through
		// Instance.
		s_instance = this;

        if (GameParam.IsConversionAvailable)
            m_buffer = 2;

        try
        {
            // Resets the willShowShopNew preference to 0. A storage exception is only logged, so
            // the scene goes on building.
            PlayerPrefs.SetInt("willShowShopNew", 0);
            PlayerPrefs.Save();
        }
        catch (System.Exception ex)
        {
            Debug.Log(ex);
        }

        // Themes stay locked until the cafe-upgrade flag is stored as true.
        m_isThemeLocked = !(bool)DataManager.Instance.Get(DataManager.DataID.HasUpgradedCafe);

        // First page count, for the current filter's list. The items tab recomputes it on every
        // redraw, and the themes tab replaces it with the theme count.
        MAX_PAGES = Mathf.CeilToInt((s_itemOrder.Length + m_buffer + 7) / ((float)MAX_ITEMS_PER_PAGE));

        if (param != null && param.Length >= 1)
        {
            if (param.Length == 2)
            {
                // true reopens the items tab on page 1, its first item page.
                if ((bool)param[1])
                {
                    m_currTab = TabTypes.ITEMS;
                    m_currentPageIndex = 1;
                }
                else
                {
                    m_currTab = TabTypes.THEMES;
                    m_currentPageIndex = 0;
                    // -2 matches no theme tile, because theme slot indices start at -1.
                    m_currentSelectedIndex = -2;
                }
            }
            else
            {
                m_currTab = TabTypes.ITEMS;
                // The caller's index excludes the leading slot offset, so it is added back. Tiles
                // are numbered page * 9 + tile - 1: param 10 with buffer 2 gives 12, on page 13 / 9 = 1.
                m_currentSelectedIndex = (int)param[0] + m_buffer;
                m_currentPageIndex = (m_currentSelectedIndex + 1) / MAX_ITEMS_PER_PAGE;
            }
        }

        UILib.AutoPositionOnScreen(m_rootObj.transform);

        {
            Transform bgTrans = m_rootObj.transform.FindChild("bg");
            // Scales the background so its world size equals the screen size in pixels, covering
            // the whole screen.
            UtilityLib.SetLossyScale(bgTrans, new Vector3(Screen.width, Screen.height, 1f));
        }

        {
			Transform sTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/frame/scroller");
            if (sTrans != null)
            {
                // Page scroller: each segment change calls _OnGoToPage. The width argument is
                // scaled by the horizontal aspect scale. The frame is set as the jump-click area.
                m_scrollButton = new UIScrollerButton(sTrans, 0f, 453.6f * Main.Instance.AspectScale.x, null);
                m_scrollButton.Segments = MAX_PAGES;
                m_scrollButton.ChangeSegmentDelegate = _OnGoToPage;
                m_scrollButton.JumpClickTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/frame");
            }
        }

        m_scrollBGTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/frame/bg");
        
        {

            Transform trans = m_rootObj.transform.FindChild("MIDDLE_CENTER/frame/first");

            if (trans != null)
            {
                m_firstPageObj = trans.gameObject;
            }
        }

        {
            Transform trans = m_rootObj.transform.FindChild("MIDDLE_CENTER/select");

            if (trans != null)
            {
                // The selection panel reuses the tile wrapper with index 0. ImageUIObj looks up
                // children by name and skips any that are missing.
                m_selectedUIObj = new ImageUIObj(trans, 0);
                m_selectedObj = trans.gameObject;
            }
        }

        {
            Transform trans = m_rootObj.transform.FindChild("MIDDLE_CENTER/nonselect");

            if (trans != null)
            {
                m_noSelectedObj = trans.gameObject;
            }
        }

        {
            Transform trans = m_rootObj.transform.FindChild("LOWER_RIGHT/sales button");

            if (trans != null)
            {
				UIButton button = UILib.AddDefaultButton(trans, _OnSalesButtonPress);

				button.SetAnimation(UIButton.HoverAnimTypes.POPUP_SCALE);
                // The first child is the notification badge, shown at start. _UpdateCounts hides
                // this button's parent whenever the game manager exists.
                m_salesNotifObj = trans.GetChild(0).gameObject;
                m_salesNotifObj.SetActive(true);
            }
        }

        {
            Transform trans = m_rootObj.transform.FindChild("LOWER_RIGHT/iap button");

            if (trans != null)
            {
                m_iapTrans = trans;
				UIButton button = UILib.AddDefaultButton(trans, _OnIAPButtonPress);

				button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, 
                                    ResourceLoader.GetResource(SVGAssetID.RedButtonPress));
                // Hover swap: pressing moves the label down by 8.48 units and hides the outer text
                // mesh, so only its child copy shows; releasing restores both. Every two-layer
                // button below repeats this pattern with its own offsets.
                Transform textTrans = trans.FindChild("text");
                MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();

                button.HoverOffDeleg = delegate
                {
                    textTrans.localPosition = new Vector3(0f, 5f, 0f);
                    textMesh.enabled = true;
                };

                button.HoverOverDeleg = delegate
                {
                    textTrans.localPosition = new Vector3(0f, -3.48f, 0f);
                    textMesh.enabled = false;
                };

                AnimationLib.AddSparkleAnimations(trans.FindChild("sparkle root").gameObject, 1f, 3f);
            }
        }

        {
            Transform trans = m_rootObj.transform.FindChild("LOWER_RIGHT/notes button");

            if (trans != null)
            {
                UIButton button = UILib.AddDefaultButton(trans, _OnNotesButtonPress);

                button.SetAnimation(UIButton.HoverAnimTypes.POPUP_SCALE);
                m_notesNotifObj = trans.GetChild(0).gameObject;
                // The notes badge starts hidden and nothing shown here turns it on.
                m_notesNotifObj.SetActive(false);
            }
        }

        {
            Transform trans = m_rootObj.transform.FindChild("UPPER_LEFT/back button");

            if (trans != null)
            {
				UIButton button = UILib.AddDefaultButton(trans, _OnBackButtonPress);

                button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, 
                                    ResourceLoader.GetResource(SVGAssetID.BackButtonPress));
            }
        }

        {
            m_leftButtonTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/left arrow");

            if (m_leftButtonTrans != null)
            {
                // Captured before the tutorial reparents the finger under this arrow.
                m_leftWorldPos = m_leftButtonTrans.position;
                UIButton button = UILib.AddDefaultButton(m_leftButtonTrans, _OnPrevButtonPress);

                button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, 
                                    ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress));
            }
        }

        {
            m_rightButtonTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/right arrow");

            if (m_rightButtonTrans != null)
            {
                m_rightWorldPos = m_rightButtonTrans.position;
                UIButton button = UILib.AddDefaultButton(m_rightButtonTrans, _OnNextButtonPress);

                button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, 
                                    ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress));
            }
        }

        {
            Transform trans = m_rootObj.transform.FindChild("LOWER_LEFT/coin/text");


            if (trans != null)
            {
                
                // Coin and gem counters, filled by _UpdateCounts; both add sparkles on their
                // parent.
                m_coinText = trans.GetComponent<TextMeshPro>();
                m_tmpList.Add(m_coinText);
                AnimationLib.AddSparkleAnimations(trans.parent.FindChild("sparkle root").gameObject, 1f, 3f);
                    
            }

            trans = m_rootObj.transform.FindChild("LOWER_LEFT/gem/text");

            if (trans != null)
            {
                m_gemText = trans.GetComponent<TextMeshPro>();
                m_tmpList.Add(m_gemText);
                AnimationLib.AddSparkleAnimations(trans.parent.FindChild("sparkle root").gameObject, 1f, 3f);
                    
            }
        }

        {
            Transform trans = m_rootObj.transform.FindChild("MIDDLE_CENTER/page number");

            if (trans != null)
            {
                m_pageText = trans.GetComponent<TextMeshPro>();
                m_tmpList.Add(m_pageText);
            }
        }

 

        // Localised labels for the main screen, the popups and the tabs. Where a label has a
        // text/text child, the two TextMeshPro objects receive the same string, and the hover
        // handlers toggle only the outer one.
        m_shopText = m_rootObj.transform.FindChild("UPPER_CENTER/text").GetComponent<TextMeshPro>();

        if (m_shopText != null)
        {
            m_tmpList.Add(m_shopText);
            m_shopText.text = Translator.Translate(Translator.WordType.MENU2);
        }

        m_confirmText = m_rootObj.transform.FindChild("Popup/popup/text").GetComponent<TextMeshPro>();

        if (m_confirmText != null)
        {
            m_tmpList.Add(m_confirmText);
            m_confirmText.text = Translator.Translate(Translator.WordType.SHOPLABEL1);
        }

        m_buyBufferText = m_rootObj.transform.FindChild("Popup/popup/buffer").GetComponent<TextMeshPro>();

        if (m_buyBufferText != null)
        {
            m_tmpList.Add(m_buyBufferText);
            m_buyBufferText.text = "Buy Pink Frilly Table Cloth?";
        }

        m_buyLabelText = m_rootObj.transform.FindChild("Popup/popup/label").GetComponent<TextMeshPro>();

        if (m_buyLabelText != null)
        {
            m_tmpList.Add(m_buyLabelText);
            m_buyLabelText.text = "Buy Pink Frilly Table Cloth?";
        }

        m_coffeeCountText = m_rootObj.transform.FindChild("Popup/popup/coffee/text").GetComponent<TextMeshPro>();

        if (m_coffeeCountText != null)
        {
            m_tmpList.Add(m_coffeeCountText);
            m_coffeeCountText.text = "999";
        }

        m_cancelButtonText = m_rootObj.transform.FindChild("Popup/cancel button/text").GetComponent<TextMeshPro>();

        if (m_cancelButtonText != null)
        {
            m_tmpList.Add(m_cancelButtonText);
            m_cancelButtonText.text = Translator.Translate(Translator.WordType.CANCEL);
        }

        m_cancelButtonText2 = m_rootObj.transform.FindChild("Popup/cancel button/text/text").GetComponent<TextMeshPro>();

        if (m_cancelButtonText2 != null)
        {
            m_tmpList.Add(m_cancelButtonText2);
            m_cancelButtonText2.text = Translator.Translate(Translator.WordType.CANCEL);
        }

        m_buyButtonText = m_rootObj.transform.FindChild("Popup/buy button/text").GetComponent<TextMeshPro>();

        if (m_buyButtonText != null)
        {
            m_tmpList.Add(m_buyButtonText);
            m_buyButtonText.text = "80";
        }

        m_buyButtonText2 = m_rootObj.transform.FindChild("Popup/buy button/text/text").GetComponent<TextMeshPro>();

        if (m_buyButtonText2 != null)
        {
            m_tmpList.Add(m_buyButtonText2);
            m_buyButtonText2.text = "80";
        }

        m_useButtonText = m_rootObj.transform.FindChild("Popup/use now button/text").GetComponent<TextMeshPro>();

        if (m_useButtonText != null)
        {
            m_tmpList.Add(m_useButtonText);
            m_useButtonText.text = Translator.Translate(Translator.WordType.SHOP4);
        }

        m_useButtonText2 = m_rootObj.transform.FindChild("Popup/use now button/text/text").GetComponent<TextMeshPro>();

        if (m_useButtonText2 != null)
        {
            m_tmpList.Add(m_useButtonText2);
            m_useButtonText2.text = Translator.Translate(Translator.WordType.SHOP4);
        }

        m_barCountText = m_rootObj.transform.FindChild("Popup/bar/text").GetComponent<TextMeshPro>();

        if (m_barCountText != null)
        {
            m_tmpList.Add(m_barCountText);
            m_barCountText.text = "99999";
        }

        m_buyGemsButtonText = m_rootObj.transform.FindChild("LOWER_RIGHT/iap button/text").GetComponent<TextMeshPro>();

        if (m_buyGemsButtonText != null)
        {
            m_tmpList.Add(m_buyGemsButtonText);
            m_buyGemsButtonText.text = Translator.Translate(Translator.WordType.BUY) + " " + Translator.Translate(Translator.WordType.GEMS);
        }

        m_buyGemsButtonText2 = m_rootObj.transform.FindChild("LOWER_RIGHT/iap button/text/text").GetComponent<TextMeshPro>();

        if (m_buyGemsButtonText2 != null)
        {
            m_tmpList.Add(m_buyGemsButtonText2);
            m_buyGemsButtonText2.text =  Translator.Translate(Translator.WordType.BUY) + " " + Translator.Translate(Translator.WordType.GEMS);
        }

        m_itemNameText = m_rootObj.transform.FindChild("MIDDLE_CENTER/select/name").GetComponent<TextMeshPro>();

        if (m_itemNameText != null)
        {
            m_tmpList.Add(m_itemNameText);
            m_itemNameText.text = "Alpaca Man";
        }

        m_itemCostText = m_rootObj.transform.FindChild("MIDDLE_CENTER/select/cost").GetComponent<TextMeshPro>();

        if (m_itemCostText != null)
        {
            m_tmpList.Add(m_itemCostText);
            m_itemCostText.text = "80";
        }

        m_coinGemConverterText = m_rootObj.transform.FindChild("MIDDLE_CENTER/frame/first/coin_gem").GetComponent<TextMeshPro>();

        if (m_coinGemConverterText != null)
        {
            m_tmpList.Add(m_coinGemConverterText);
            m_coinGemConverterText.text = Translator.Translate(Translator.WordType.SHOP1);
        }

        m_gemCostText = m_rootObj.transform.FindChild("MIDDLE_CENTER/frame/first/gem_cost").GetComponent<TextMeshPro>();

        if (m_gemCostText != null)
        {
            m_tmpList.Add(m_gemCostText);
            m_gemCostText.text = "x20";
        }

        m_coinCostText = m_rootObj.transform.FindChild("MIDDLE_CENTER/frame/first/coin_cost").GetComponent<TextMeshPro>();

        if (m_coinCostText != null)
        {
            m_tmpList.Add(m_coinCostText);
            m_coinCostText.text = "x500";
        }

        m_priceText = m_rootObj.transform.FindChild("MIDDLE_CENTER/photo root/0/cost").GetComponent<TextMeshPro>();

        if (m_priceText != null)
        {
            m_tmpList.Add(m_priceText);
            m_priceText.text = "80";
        }

        m_priceText2 = m_rootObj.transform.FindChild("MIDDLE_CENTER/photo root/1/cost").GetComponent<TextMeshPro>();

        if (m_priceText2 != null)
        {
            m_tmpList.Add(m_priceText2);
            m_priceText2.text = "80";
        }

        m_priceText3 = m_rootObj.transform.FindChild("MIDDLE_CENTER/photo root/2/cost").GetComponent<TextMeshPro>();

        if (m_priceText3 != null)
        {
            m_tmpList.Add(m_priceText3);
            m_priceText3.text = "80";
        }

        m_priceText4 = m_rootObj.transform.FindChild("MIDDLE_CENTER/photo root/3/cost").GetComponent<TextMeshPro>();

        if (m_priceText4 != null)
        {
            m_tmpList.Add(m_priceText4);
            m_priceText4.text = "80";
        }

        m_priceText5 = m_rootObj.transform.FindChild("MIDDLE_CENTER/photo root/4/cost").GetComponent<TextMeshPro>();

        if (m_priceText5 != null)
        {
            m_tmpList.Add(m_priceText5);
            m_priceText5.text = "80";
        }

        m_priceText6 = m_rootObj.transform.FindChild("MIDDLE_CENTER/photo root/5/cost").GetComponent<TextMeshPro>();

        if (m_priceText6 != null)
        {
            m_tmpList.Add(m_priceText6);
            m_priceText6.text = "80";
        }

        m_priceText7 = m_rootObj.transform.FindChild("MIDDLE_CENTER/photo root/6/cost").GetComponent<TextMeshPro>();

        if (m_priceText7 != null)
        {
            m_tmpList.Add(m_priceText7);
            m_priceText7.text = "80";
        }

        m_priceText8 = m_rootObj.transform.FindChild("MIDDLE_CENTER/photo root/7/cost").GetComponent<TextMeshPro>();

        if (m_priceText8 != null)
        {
            m_tmpList.Add(m_priceText8);
            m_priceText8.text = "80";
        }

        m_priceText9 = m_rootObj.transform.FindChild("MIDDLE_CENTER/photo root/8/cost").GetComponent<TextMeshPro>();

        if (m_priceText9 != null)
        {
            m_tmpList.Add(m_priceText9);
            m_priceText9.text = "80";
        }

        m_themePriceText = m_rootObj.transform.FindChild("MIDDLE_CENTER/theme root/0/GameObject/cost").GetComponent<TextMeshPro>();

        if (m_themePriceText != null)
        {
            m_tmpList.Add(m_themePriceText);
            m_themePriceText.text = "80";
        }

        m_themePriceText2 = m_rootObj.transform.FindChild("MIDDLE_CENTER/theme root/1/GameObject/cost").GetComponent<TextMeshPro>();

        if (m_themePriceText2 != null)
        {
            m_tmpList.Add(m_themePriceText2);
            m_themePriceText2.text = "80";
        }

        m_themePriceText3 = m_rootObj.transform.FindChild("MIDDLE_CENTER/theme root/2/GameObject/cost").GetComponent<TextMeshPro>();

        if (m_themePriceText3 != null)
        {
            m_tmpList.Add(m_themePriceText3);
            m_themePriceText3.text = "80";
        }

        m_themePriceText4 = m_rootObj.transform.FindChild("MIDDLE_CENTER/theme root/3/GameObject/cost").GetComponent<TextMeshPro>();

        if (m_themePriceText4 != null)
        {
            m_tmpList.Add(m_themePriceText4);
            m_themePriceText4.text = "80";
        }

        m_unlockForText = m_rootObj.transform.FindChild("MIDDLE_CENTER/theme root/lock popup/buy button/text").GetComponent<TextMeshPro>();

        if (m_unlockForText != null)
        {
            m_tmpList.Add(m_unlockForText);
            // The 200 shown here matches the gem check in _OnUnlockThemeButtonPress.
            m_unlockForText.text = Translator.Translate(Translator.WordType.THEME2) + "      200";
        }

        m_unlockForText2 = m_rootObj.transform.FindChild("MIDDLE_CENTER/theme root/lock popup/buy button/text/text").GetComponent<TextMeshPro>();

        if (m_unlockForText2 != null)
        {
            m_tmpList.Add(m_unlockForText2);
            m_unlockForText2.text = Translator.Translate(Translator.WordType.THEME2) + "      200";
        }

        Transform iconTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/theme root/lock popup/buy button/text/icon");

        // For these four languages the gem icon on the unlock button is moved and scaled to 0.4.
        // Chinese and every other language keep the prefab layout.
        switch (Translator.APP_LANGUAGE)
        {
            case GameParam.Language.INDONESIAN:
            case GameParam.Language.SPANISH:
            case GameParam.Language.FRENCH:
            case GameParam.Language.PORTUGUESE:
                iconTrans.localPosition = new Vector3(52.63f, -16.2f, 0f);
                iconTrans.localScale = Vector3.one * 0.4f;
                break;
            case GameParam.Language.CHINESE:
            default:
                break;
        }

        m_expandCafeText = m_rootObj.transform.FindChild("MIDDLE_CENTER/theme root/lock popup/label").GetComponent<TextMeshPro>();

        if (m_expandCafeText != null)
        {
            m_tmpList.Add(m_expandCafeText);
            m_expandCafeText.text = Translator.Translate(Translator.WordType.THEME1);
        }

        m_confirmPurchaseText = m_rootObj.transform.FindChild("MIDDLE_CENTER/theme root/Theme Popup/popup/text").GetComponent<TextMeshPro>();

        if (m_confirmPurchaseText != null)
        {
            m_tmpList.Add(m_confirmPurchaseText);
            m_confirmPurchaseText.text = Translator.Translate(Translator.WordType.SHOPLABEL1);
        }

        m_buyThisThemeText = m_rootObj.transform.FindChild("MIDDLE_CENTER/theme root/Theme Popup/popup/label").GetComponent<TextMeshPro>();

        if (m_buyThisThemeText != null)
        {
            m_tmpList.Add(m_buyThisThemeText);
            // The "(number)" placeholder is removed, so the sentence reads without a count.
            m_buyThisThemeText.text = Translator.Translate(Translator.WordType.EXTRA110).Replace("(number)", string.Empty); 
        }

        m_themeCostText = m_rootObj.transform.FindChild("MIDDLE_CENTER/theme root/Theme Popup/popup/label2").GetComponent<TextMeshPro>();

        if (m_themeCostText != null)
        {
            m_tmpList.Add(m_themeCostText);
            m_themeCostText.text = "80 ?";
        }

        m_cancelButtonText3 = m_rootObj.transform.FindChild("MIDDLE_CENTER/theme root/Theme Popup/cancel button/text").GetComponent<TextMeshPro>();

        if (m_cancelButtonText3 != null)
        {
            m_tmpList.Add(m_cancelButtonText3);
            m_cancelButtonText3.text = Translator.Translate(Translator.WordType.CANCEL);
        }

        m_cancelButtonText4 = m_rootObj.transform.FindChild("MIDDLE_CENTER/theme root/Theme Popup/cancel button/text/text").GetComponent<TextMeshPro>();

        if (m_cancelButtonText4 != null)
        {
            m_tmpList.Add(m_cancelButtonText4);
            m_cancelButtonText4.text = Translator.Translate(Translator.WordType.CANCEL);
        }

        m_buyButtonText3 = m_rootObj.transform.FindChild("MIDDLE_CENTER/theme root/Theme Popup/buy button/text").GetComponent<TextMeshPro>();

        if (m_buyButtonText3 != null)
        {
            m_tmpList.Add(m_buyButtonText3);
            m_buyButtonText3.text = "80";
        }

        m_buyButtonText4 = m_rootObj.transform.FindChild("MIDDLE_CENTER/theme root/Theme Popup/buy button/text/text").GetComponent<TextMeshPro>();

        if (m_buyButtonText4 != null)
        {
            m_tmpList.Add(m_buyButtonText4);
            m_buyButtonText4.text = "80";
        }

        m_filterNewText = m_rootObj.transform.FindChild("MIDDLE_CENTER/filters/new filter/text").GetComponent<TextMeshPro>();

        if (m_filterNewText != null)
        {
            m_tmpList.Add(m_filterNewText);
            m_filterNewText.text = Translator.Translate(Translator.WordType.EXTRA133);
        }

        m_filterCoinText = m_rootObj.transform.FindChild("MIDDLE_CENTER/filters/coin filter/text").GetComponent<TextMeshPro>();

        if (m_filterCoinText != null)
        {
            m_tmpList.Add(m_filterCoinText);
            m_filterCoinText.text = Translator.Translate(Translator.WordType.COINS);
        }

        m_filterGemText = m_rootObj.transform.FindChild("MIDDLE_CENTER/filters/gem filter/text").GetComponent<TextMeshPro>();

        if (m_filterGemText != null)
        {
            m_tmpList.Add(m_filterGemText);
            m_filterGemText.text = Translator.Translate(Translator.WordType.GEMS);
        }

        m_filterAllText = m_rootObj.transform.FindChild("MIDDLE_CENTER/filters/all filter/text").GetComponent<TextMeshPro>();

        if (m_filterAllText != null)
        {
            m_tmpList.Add(m_filterAllText);
            m_filterAllText.text = Translator.Translate(Translator.WordType.ALL);
        }

        m_coffeeLabelText = m_rootObj.transform.FindChild("MIDDLE_CENTER/tabs/coffee tab/text").GetComponent<TextMeshPro>();

        if (m_coffeeLabelText != null)
        {
            m_tmpList.Add(m_coffeeLabelText);
            m_coffeeLabelText.text = Translator.Translate(Translator.WordType.COFFEE);
        }

        m_decorLabelText = m_rootObj.transform.FindChild("MIDDLE_CENTER/tabs/decor tab/text").GetComponent<TextMeshPro>();

        if (m_decorLabelText != null)
        {
            m_tmpList.Add(m_decorLabelText);
            m_decorLabelText.text = Translator.Translate(Translator.WordType.SHOP10);
        }

        m_expandLabelText = m_rootObj.transform.FindChild("MIDDLE_CENTER/tabs/theme tab/text").GetComponent<TextMeshPro>();

        if (m_expandLabelText != null)
        {
            m_tmpList.Add(m_expandLabelText);
            m_expandLabelText.text = Translator.Translate(Translator.WordType.EXTRA111);
        }

        m_buyGemsText = m_rootObj.transform.FindChild("iap popup/popup/text").GetComponent<TextMeshPro>();

        if (m_buyGemsText != null)
        {
            m_tmpList.Add(m_buyGemsText);
            m_buyGemsText.text = Translator.Translate(Translator.WordType.BUY) + " " + Translator.Translate(Translator.WordType.GEMS);
        }

        m_removeAdsText = m_rootObj.transform.FindChild("iap popup/popup/text2").GetComponent<TextMeshPro>();

        if (m_removeAdsText != null)
        {
            m_tmpList.Add(m_removeAdsText);
            m_removeAdsText.text = Translator.Translate(Translator.WordType.SHOP7);
        }

        m_appliesOnlyText = m_rootObj.transform.FindChild("iap popup/popup/text3").GetComponent<TextMeshPro>();

        if (m_appliesOnlyText != null)
        {
            m_tmpList.Add(m_appliesOnlyText);
            m_appliesOnlyText.text = Translator.Translate(Translator.WordType.SHOP8);
        }

        m_fewGemsText = m_rootObj.transform.FindChild("iap popup/few gems/name").GetComponent<TextMeshPro>();

        if (m_fewGemsText != null)
        {
            m_tmpList.Add(m_fewGemsText);
            m_fewGemsText.text = Translator.Translate(Translator.WordType.SHOP5);
        }

        m_fewGemsAmountText = m_rootObj.transform.FindChild("iap popup/few gems/cost").GetComponent<TextMeshPro>();

        if (m_fewGemsAmountText != null)
        {
            m_tmpList.Add(m_fewGemsAmountText);
            m_fewGemsAmountText.text = "50";
        }

        m_fewGemsPriceText = m_rootObj.transform.FindChild("iap popup/few gems/buy button/text").GetComponent<TextMeshPro>();

        if (m_fewGemsPriceText != null)
        {
            m_tmpList.Add(m_fewGemsPriceText);
            m_fewGemsPriceText.text = "$0.99";
        }

        m_fewGemsPriceText2 = m_rootObj.transform.FindChild("iap popup/few gems/buy button/text/text").GetComponent<TextMeshPro>();

        if (m_fewGemsPriceText2 != null)
        {
            m_tmpList.Add(m_fewGemsPriceText2);
            m_fewGemsPriceText2.text = "$0.99";
        }

        m_currentGemAmountText = m_rootObj.transform.FindChild("iap popup/gem/text").GetComponent<TextMeshPro>();

        if (m_currentGemAmountText != null)
        {
            m_tmpList.Add(m_currentGemAmountText);
            m_currentGemAmountText.text = "999999";
        }

        m_lotGemsText = m_rootObj.transform.FindChild("iap popup/many gems/name").GetComponent<TextMeshPro>();

        if (m_lotGemsText != null)
        {
            m_tmpList.Add(m_lotGemsText);
            m_lotGemsText.text = Translator.Translate(Translator.WordType.SHOP6);
        }

        m_lotGemsAmountText = m_rootObj.transform.FindChild("iap popup/many gems/cost").GetComponent<TextMeshPro>();

        if (m_lotGemsAmountText != null)
        {
            m_tmpList.Add(m_lotGemsAmountText);
            m_lotGemsAmountText.text = "250";
        }

        m_lotGemsPriceText = m_rootObj.transform.FindChild("iap popup/many gems/buy button/text").GetComponent<TextMeshPro>();

        if (m_lotGemsPriceText != null)
        {
            m_tmpList.Add(m_lotGemsPriceText);
            m_lotGemsPriceText.text = "$2.99";
        }

        m_lotGemsPriceText2 = m_rootObj.transform.FindChild("iap popup/many gems/buy button/text/text").GetComponent<TextMeshPro>();

        if (m_lotGemsPriceText2 != null)
        {
            m_tmpList.Add(m_lotGemsPriceText2);
            m_lotGemsPriceText2.text = "$2.99";
        }

        Color pressColor = new Color(188f/255f, 47f/255f, 47f/255f);

        m_imageObjRoot = m_rootObj.transform.FindChild("MIDDLE_CENTER/photo root");

        if (m_imageObjRoot != null)
        {
            // One wrapper per tile 0 to 8. Tiles missing from the prefab leave a null slot.
            m_imageObjs = new ImageUIObj[MAX_ITEMS_PER_PAGE];

            for (int ii = 0; ii < MAX_ITEMS_PER_PAGE; ii++)
            {
                Transform root = m_imageObjRoot.FindChild(ii.ToString());

                if (root != null)
                {
                    // Copying ii gives each button's closure its own tile number; a for-loop
                    // variable is shared by every iteration's closure.
                    int index = ii;
                    UIButton button = UILib.AddDefaultButton(root, delegate
                                                              {
                        _OnBuyButtonPress(index);
                    });

					button.SetAnimation(UIButton.HoverAnimTypes.NONE);
                    m_imageObjs[ii] = new ImageUIObj(root, index);
                }
            }

            Transform starRootTrans = m_imageObjRoot.FindChild("star root");

            if (starRootTrans != null)
            {
                m_starRoot = starRootTrans.gameObject;
                // The star effect starts hidden at zero scale. _AnimateBoughtItem reparents it
                // onto the bought tile and grows it.
                starRootTrans.localScale = Vector3.zero;
            }
        }

        // Four theme tiles per page; the buttons are kept so the lock can disable and enable them.
        m_themeButtons = new UIButton[4];

        m_themeObjRoot = m_rootObj.transform.FindChild("MIDDLE_CENTER/theme root");


        if (m_themeObjRoot != null)
        {
            m_themeObjs = new ThemeScene.ThemeUIObj[4];

            for (int ii = 0; ii < m_themeObjs.Length; ii++)
            {
                Transform root = m_themeObjRoot.FindChild(ii.ToString());

                if (root != null)
                {
                    int index = ii;
                    UIButton button = UILib.AddDefaultButton(root, delegate
                                                              {
                        _OnBuyThemeButtonPress(index);
                    });

                    button.SetAnimation(UIButton.HoverAnimTypes.NONE);

                    m_themeButtons[ii] = button;

                    m_themeObjs[ii] = new ThemeScene.ThemeUIObj(root, index, true);
                }
            }

            {
                Transform root = m_themeObjRoot.FindChild("Theme Popup");

                if (root != null)
                {
                    m_themePopupObj = root.gameObject;
                    m_themePopupObj.SetActive(false);
                }
            }
            
            {
                Transform root = m_themeObjRoot.FindChild("lock popup");

                if (root != null)
                {
                    m_themeLockObj = root.gameObject;

                    // While locked, a full-screen lock overlay with the unlock button covers the
                    // themes, and every theme tile button is disabled until
                    // _OnUnlockThemeButtonPress.
                    if (m_isThemeLocked)
                    {
                        UtilityLib.SetLossyScale(root.FindChild("bg"), 
                                                 new Vector3(Screen.width, Screen.height, 1f));
                        Transform trans = root.FindChild("buy button");

                        if (trans != null)
                        {
                            UIButton button = UILib.AddDefaultButton(trans, _OnUnlockThemeButtonPress);

                            button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, 
                                                ResourceLoader.GetResource(SVGAssetID.RedLongButtonPress));

                            Transform textTrans = trans.FindChild("text");
                            MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();

                            button.HoverOffDeleg = delegate
                            {
                                textTrans.localPosition = new Vector3(0f, 8.63f, 0f);
                                textMesh.enabled = true;
                            };

                            button.HoverOverDeleg = delegate
                            {
                                textTrans.localPosition = new Vector3(0f, 0.15f, 0f);
                                textMesh.enabled = false;
                            };
                        }

                        if (m_themeButtons != null)
                        {
                            foreach (UIButton button in m_themeButtons)
                            {
                                if (button != null)
                                    button.IsEnabled = false;
                            }
                        }
                    }
                    else
                        root.gameObject.SetActive(false);

                    // The theme root starts hidden; _PopulateImages shows it only on the themes
                    // tab.
                    m_themeObjRoot.gameObject.SetActive(false);
                }
            }
        }

        {
            Transform root = m_rootObj.transform.FindChild("MIDDLE_CENTER/filters");

            if (root != null)
            {
                m_filterRoot = root.gameObject;

                // Each filter button owns a "selected" child. _UpdateFilterObjs shows those
                // children and sets the text colours from s_currentFilter.
                Transform f = root.FindChild("new filter");

                if (f != null)
                {
                    m_filterNewObj = f.FindChild("selected").gameObject;
                    m_filterNewText.color = GameParam.TEXT_COLOR4;
                    UIButton button = UILib.AddDefaultButton(f, _OnNewFilterButtonPress);
                    button.SetAnimation(UIButton.HoverAnimTypes.NONE);
                }

                f = root.FindChild("all filter");

                if (f != null)
                {
                    m_filterAllObj = f.FindChild("selected").gameObject;
                    m_filterAllText.color = GameParam.TEXT_COLOR4;
                    UIButton button = UILib.AddDefaultButton(f, _OnAllFilterButtonPress);
                    button.SetAnimation(UIButton.HoverAnimTypes.NONE);
                }

                f = root.FindChild("coin filter");

                if (f != null)
                {
                    m_filterCoinObj = f.FindChild("selected").gameObject;
                    m_filterCoinText.color = GameParam.TEXT_COLOR4;
                    UIButton button = UILib.AddDefaultButton(f, _OnCoinFilterButtonPress);
                    button.SetAnimation(UIButton.HoverAnimTypes.NONE);
                }

                f = root.FindChild("gem filter");

                if (f != null)
                {
                    m_filterGemObj = f.FindChild("selected").gameObject;
                    m_filterCoinText.color = GameParam.TEXT_COLOR4;
                    UIButton button = UILib.AddDefaultButton(f, _OnGemFilterButtonPress);
                    button.SetAnimation(UIButton.HoverAnimTypes.NONE);
                }
            }
        }

        {
            Transform root = m_rootObj.transform.FindChild("MIDDLE_CENTER/tabs");

            if (root != null)
            {
                m_tabRoot = root;
                // Embossed frame swapped onto whichever tab is current.
                m_embossedButtonSVG = Resources.Load<SVGAsset>("Source/UI/Shop/svg/board_hole_current_embossed");

                //coffee
                {
                    Transform t = root.FindChild("coffee tab");
                    
                    // Tab presses call _PopulateImages with willChangePage at its default of true,
                    // which clears the selection and moves to the tab's first page.
                    m_coffeeButton = UILib.AddDefaultButton(t, delegate
                                                            {
                        _PopulateImages(TabTypes.COFFEE);
                    });

                    m_coffeeButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, 
                                                Resources.Load<SVGAsset>("Source/UI/Shop/svg/board_hole_short_current"));
                    m_coffeeButtonTrans = m_coffeeButton.transform.FindChild("text");
                    m_coffeeIconTrans = m_coffeeButton.transform.FindChild("icon");
                    m_coffeeRend = m_coffeeIconTrans.GetChild(0).GetComponent<SVGRenderer>();
                    // The coffee icon's prefab colour becomes the colour for every unselected tab
                    // icon; the selected tab turns white.
                    m_unselectedTabColor = m_coffeeRend.color;

                    TextMeshPro tMesh = m_coffeeButtonTrans.GetComponent<TextMeshPro>();
                    Color defColor = tMesh.color;

                    m_coffeeButton.HoverOffDeleg = delegate
                    {
                        tMesh.color = defColor;
                    };

                    m_coffeeButton.HoverOverDeleg = delegate
                    {
                        tMesh.color = pressColor;
                    };
                }

                //decor
                {
                    Transform t = root.FindChild("decor tab");

                    m_decorButton = UILib.AddDefaultButton(t, delegate
                                                           {
                        _PopulateImages(TabTypes.ITEMS);
                    });

                    m_decorButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, 
                                               Resources.Load<SVGAsset>("Source/UI/Shop/svg/board_hole_short_current"));
                    m_decorButtonTrans = m_decorButton.transform.FindChild("text");
                    m_decorIconTrans = m_decorButton.transform.FindChild("icon");
                    m_decorRend = m_decorIconTrans.GetChild(0).GetComponent<SVGRenderer>();

                    TextMeshPro tMesh = m_decorButtonTrans.GetComponent<TextMeshPro>();
                    Color defColor = tMesh.color;

                    m_decorButton.HoverOffDeleg = delegate
                    {
                        tMesh.color = defColor;
                    };

                    m_decorButton.HoverOverDeleg = delegate
                    {
                        tMesh.color = pressColor;
                    };
                }

                //theme
                {
                    Transform t = root.FindChild("theme tab");

                    m_themeButton = UILib.AddDefaultButton(t, delegate
                                                           {
                        _PopulateImages(TabTypes.THEMES);
                    });

					m_themeButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, 
                                               Resources.Load<SVGAsset>("Source/UI/Shop/svg/board_hole_short_current"));
                    m_themeButtonTrans = m_themeButton.transform.FindChild("text");
                    m_themeIconTrans = m_themeButton.transform.FindChild("icon");
                    Transform upgradeTrans = m_themeButton.transform.FindChild("upgradeIcon");
                    m_themeRend = m_themeIconTrans.GetChild(0).GetComponent<SVGRenderer>();
                    m_expandLabelText = m_themeButtonTrans.GetComponent<TextMeshPro>();
                    m_tmpList.Add(m_expandLabelText);

                    // Before the cafe upgrade the theme tab shows the "expand" label and the
                    // upgrade icon. After it, the tab shows the themes label and hides the icon.
                    if (!(bool)DataManager.Instance.Get(DataManager.DataID.HasUpgradedCafe))
                    {
                        m_expandLabelText.text = Translator.Translate(Translator.WordType.EXTRA111);
                        UtilityLib.SafeSetActive(upgradeTrans, true);
                    }
                    else
                    {
                        m_expandLabelText.text = Translator.Translate(Translator.WordType.MENU4);
                        UtilityLib.SafeSetActive(upgradeTrans, false);
                    }

                    Color defColor = m_expandLabelText.color;

                    m_themeButton.HoverOffDeleg = delegate
                    {
                        m_expandLabelText.color = defColor;
                    };
                }

                // Sets the theme tab's hover colour. It reads m_expandLabelText when the hover
                // fires, so it uses the text component found above.
                m_themeButton.HoverOverDeleg = delegate
                {
                    m_expandLabelText.color = pressColor;
                };


            }
        }

        {
            Transform root = m_rootObj.transform.FindChild("Popup");

            if (root != null)
            {
                m_popupObj = root.gameObject;
                // Hidden until a confirm popup scene takes it over.
                m_popupObj.SetActive(false);
            }
        }

        {
            Transform root = m_rootObj.transform.FindChild("iap popup");

            if (root != null)
            {
                m_iapPopObj = root.gameObject;
                m_iapPopObj.SetActive(false);
            }
        }

        // The first count update writes the values without animation. _UpdateScreen then draws the
        // page for the tab and page chosen above.
        _UpdateCounts(true);

        _UpdateScreen();

        // Tutorial step: the finger is made fully visible and a message popup opens. Once that
        // popup closes, _UnpauseScene sees WAIT_PRESS_ITEM_TAB and points the finger at the decor
        // tab.
        if (GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_GO_TO_SHOP)
        {
            SVGRenderer rend = GameScene.Instance.FingerObj.GetComponent<SVGRenderer>();
            rend.color = Color.white;

            SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE,
                                                                     Translator.Translate(Translator.WordType.TUTLABEL1),
                                                                     Translator.Translate(Translator.WordType.TUTORIAL2));

            GameParam.CurrentTutorialState = GameParam.TutorialState.WAIT_PRESS_ITEM_TAB;
        }
	}

    /// <summary>
    /// Returns false while the root is missing; otherwise starts the fade out of black and reports
    /// the scene ready.
    /// </summary>
    protected override bool _HasInitializeScene()
    {
        if (UtilityLib.CheckIfOneIsNull(m_rootObj))
        {
            return false;
        }

        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
        return true;
    }

    /// <summary>
    /// Each frame: advances the scroller's drag state, then checks for a page swipe.
    /// </summary>
    protected override void _UpdateScene(float dt)
    {
        if (m_scrollButton != null)
        {
            m_scrollButton.Update(dt);
        }

        _DetectSwipes(dt);
    }

    /// <summary>
    /// Runs when the shop regains focus. It first plays the purchase star if a buy was confirmed,
    /// then re-shows the root that the sales and notes transitions hid, then moves the tutorial on
    /// by its current step. Finally it redraws, so counts and owned badges reflect whatever the
    /// child scene changed.
    /// </summary>
    protected override void _UnpauseScene()
    {
        _AnimateBoughtItem();

        if (TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.LOADING_SCREEN)
            TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);

        Root.SetActive(true);
        UIManager.IsActive = true;

        if (GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_SWIPE_TO_TEA)
        {
            // Re-points the swipe finger, because a child scene may have been opened on another
            // page.
            _CheckForAnimationChange(m_currentPageIndex);
        }
        else if (GameParam.CurrentTutorialState == GameParam.TutorialState.EQUIP_TEXT)
        {
            // EQUIP_TEXT is set by the confirm popup when the tutorial purchase finishes; the
            // tutorial child opens and the next step waits for the inventory.
            SceneManager.Instance.SetCurrentSceneChild<TutorialScene>(GameScene.Instance.m_tutorialObj);
            GameParam.CurrentTutorialState = GameParam.TutorialState.WAIT_GO_TO_INVENTORY;
        }
        else if (GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_PRESS_ITEM_TAB)
        {
            GameObject fingerObj = GameScene.Instance.FingerObj;
            fingerObj.SetActive(true);
            // The finger sits on the decor tab, which is highlighted; _PopulateImages advances the
            // step when that tab is pressed.
            fingerObj.transform.parent = m_decorButton.transform;
            fingerObj.transform.localPosition = Vector3.zero;
            AnimationLib.FlickerColorAlpha(fingerObj.GetComponent<SVGRenderer>());
            m_blackScreenAnim = AnimationLib.BlackScreenHighlight(m_decorButton.transform.gameObject);
        }
        else if (GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_GO_TO_INVENTORY)
        {
            // The swipe-step pointers are removed before the finger moves to the exit.
            if (m_rightAnimation != null)
            {
                m_rightAnimation.Delete();
            }

            if (m_selectAnimation != null)
            {
                m_selectAnimation.Delete();
            }

            if (m_leftAnimation != null)
            {
                m_leftAnimation.Delete();
            }

            GameObject fingerObj = GameScene.Instance.FingerObj;
            fingerObj.SetActive(true);
            // The finger is parented to the UPPER_LEFT anchor that holds the back button and bobs
            // 15 units up and down there. _OnBackButtonPress accepts this step.
            fingerObj.transform.parent = m_rootObj.transform.FindChild("UPPER_LEFT");
            AnimationLib.PingPongLocalPosGameObject(fingerObj, new Vector3(60f, -120f, 0f), 
                                                    new Vector3(60f, -105f, 0f), 1f);

            if (m_blackScreenAnim != null)
            {
                m_blackScreenAnim.Finish(true);
                m_blackScreenAnim = null;
            }

            m_blackScreenAnim = AnimationLib.BlackScreenHighlight(fingerObj.transform.parent.gameObject);

        }

        _UpdateScreen();
    }

    /// <summary>
    /// Finishes any tutorial highlight so the darkening overlay does not outlive the shop.
    /// </summary>
    protected override void _DisposeScene()
    {
        if (m_blackScreenAnim != null)
        {
            m_blackScreenAnim.Finish(true);
            m_blackScreenAnim = null;
        }
    }

    /// <summary>
    /// Turns a horizontal drag of the first touch into one page step. The coffee tab and the locked
    /// themes tab have no pages to swipe.
    /// </summary>
    private void _DetectSwipes(float dt)
    {
        if (TapHandler.TouchCount < 1 || m_currTab == TabTypes.COFFEE)
        {
            return;
        }

        if (m_currTab == TabTypes.THEMES && m_isThemeLocked)
        {
            return;
        }

        TapHandler.Touch touch0 = TapHandler.GetTouch(0);

        if (touch0.phase == TouchPhase.Began)
        {
            // With ads on, a drag must start between 20% and 70% of the screen height, otherwise
            // between 25% and 75%. Touches outside that band leave m_startSwipePos at 0 and are
            // never tracked.
            m_startSwipePos = 0f;

            if (GameParam.IsAdsOn)
            {
                if (touch0.position.y > Screen.height * 0.7f)
                    return;

                if (touch0.position.y < Screen.height * 0.2f)
                    return;
            }
            else
            {
                if (touch0.position.y > Screen.height * 0.75f)
                    return;

                if (touch0.position.y < Screen.height * 0.25f)
                    return;
            }

            m_startSwipePos = touch0.position.x;
        }
        else if (touch0.phase != TouchPhase.Canceled && 
                 m_startSwipePos != 0f)
        {
            float distance = touch0.position.x - m_startSwipePos;

            // The threshold is 10% of the screen width, 108 pixels on a 1080-wide screen. Dragging
            // right goes to the previous page and dragging left to the next. The start is then
            // cleared, so one drag moves only one page.
            if (Mathf.Abs(distance) > (Screen.width * 0.1f))
            {
                if (distance > 0f)
                {
                    _OnPrevButtonPress();
                }
                else
                {
                    _OnNextButtonPress();
                }

                m_startSwipePos = 0f;
            }
            else if (touch0.phase == TouchPhase.Ended)
            {
                m_startSwipePos = 0f;
            }
        }
    }

    /// <summary>
    /// Confirm popup for one shop tile. The tile can be a currency conversion, a coffee with a
    /// quantity bar, or a decor item to buy or unequip. ShopScene passes the popup root, a
    /// callback, the tile's combined index and, for unequip, a fourth value whose mere presence
    /// turns unequip mode on.
    /// </summary>
    class ShopConfirmPopupScene : Scene
    {
        public delegate void OnDeleteDeleg();

        private Transform m_root;
        /// <summary>
        /// Called after an item purchase so ShopScene plays its star; conversions and coffees do
        /// not call it.
        /// </summary>
        private OnDeleteDeleg m_deleg;
        /// <summary>
        /// Deferred charge for the item case; it is set only when the player can pay.
        /// </summary>
        private OnDeleteDeleg m_delegDecrease;
        private string m_itemName = string.Empty;
        private int m_itemIndex = -1;
        /// <summary>
        /// Combined tile index as passed in. For page-0 coffees, _InitializeScene remaps 4, 5 and 6
        /// to match the tile order.
        /// </summary>
        private int m_realIndex = -1;
        private GameObject m_firstObj;
        private GameObject m_secondObj;
        private UIButton m_buyButton;

        private List<TextMeshPro> m_tmpList = new List<TextMeshPro>();
        private bool m_isUnequip = false;
        private int m_buffer = 0;

        private GameObject m_coffeeCountObj;
        private GameObject m_coffeeCountObj2;
        private TextMeshPro m_toBuyCoffeeMesh;
        private TextMeshPro m_buttonCostMesh;
        private TextMeshPro m_buttonCostMesh2;
        /// <summary>
        /// Units chosen on the quantity bar; always at least 1.
        /// </summary>
        private int m_numberToBuy = 1;
        private Coffee m_toBuyCoffee;
        /// <summary>
        /// Running total for the quantity bar. For conversions it holds the amount paid, in coins
        /// or gems.
        /// </summary>
        private int m_totalCoffeeCost;
        
        private UIButton m_leftButton;
        private UIButton m_rightButton;

        private SVGRenderer m_leftButtonRend;
        private SVGRenderer m_rightButtonRend;
        private SVGAsset m_unpressedSVG;
        private SVGAsset m_disabledSVG;
        /// <summary>
        /// Hold-to-repeat timers for the quantity arrows, run by _UpdateScene.
        /// </summary>
        private float m_leftButtonTimer = 0f;
        private float m_rightButtonTimer = 0f;

        private bool m_isConversionBuy = false;
        /// <summary>
        /// Direction of a conversion: true means coins are paid for gems, false means gems are paid
        /// for coins.
        /// </summary>
        private bool m_isConvertToGem = false;
        private TextMeshPro m_conversionText;
        private TextMeshPro m_conversionText2;
        private TextMeshPro m_labelTMP;

        protected override void _InitializeScene(params object[] param)
        {
            if (param.Length < 3)
            {
                return;
            }

            m_root = (Transform)param[0];
            m_deleg = (OnDeleteDeleg)param[1];
            m_realIndex = (int)param[2];
            // Any fourth argument, even false, selects unequip mode.
            m_isUnequip = param.Length == 4;

            if (m_root == null)
            {
                return;
            }

            // Must match ShopScene.m_buffer, since the index it receives is counted in the shop's
            // numbering.
            if (GameParam.IsConversionAvailable)
                m_buffer = 2;

            {
                Transform trans = m_root.FindChild("popup/text");

                if (trans != null)
                {
                    TextMeshPro tmp = trans.GetComponent<TextMeshPro>();

                    if (m_isUnequip)
                    {
                        tmp.text = Translator.Translate(Translator.WordType.UNEQUIP);
                    }
                    else
                    {
                        tmp.text = Translator.Translate(Translator.WordType.BUY);
                    }
                }
            }

            {
                Transform trans = m_root.FindChild("bar");

                if (trans != null)
                {
                    m_coffeeCountObj = trans.gameObject;
                }

                trans = m_root.FindChild("popup/coffee");

                if (trans != null)
                {
                    m_coffeeCountObj2 = trans.gameObject;
                }

                // The quantity bar and the coffee-stock display start hidden; only the affordable
                // conversion and coffee cases below show them again.
                m_coffeeCountObj.SetActive(false);
                m_coffeeCountObj2.SetActive(false);
            }

            bool enoughCash = false;

            {
                Transform sTrans = m_root.FindChild("spriteObj");
                SVGRenderer rend = sTrans.GetComponent<SVGRenderer>();

                // Preview scale. Items use the scale entry s_itemOrder[m_realIndex - 6 - m_buffer]
                // + 7; coffee tiles use the coffee entries. The popup shrinks these to 75% for the
                // SVG and 80% for the bitmap. Indices 0 and 1 keep the prefab scale.
                if (m_realIndex > 1)
                {
                    if (m_realIndex >= (6 + m_buffer))
                        rend.transform.localScale = Vector3.one * ShopScene.m_itemScales[ShopScene.s_itemOrder[m_realIndex - 7 + 1 - m_buffer] + 7] * 0.75f;
                    else
                        rend.transform.localScale = Vector3.one * ShopScene.m_itemScales[m_realIndex + 1 - m_buffer] * 0.75f;
                }

                rend.gameObject.SetActive(true);

                sTrans = m_root.FindChild("spriteObj2");
                sTrans.localPosition = Vector3.up * 51.45f;
                SpriteRenderer rend2 = sTrans.GetComponent<SpriteRenderer>();

                if (m_realIndex > 1)
                {
                    if (m_realIndex >= (6 + m_buffer))
                        rend2.transform.localScale = Vector3.one * ShopScene.m_itemScales[ShopScene.s_itemOrder[m_realIndex - 7 + 1 - m_buffer] + 7] * 0.8f;
                    else
                        rend2.transform.localScale = Vector3.one * ShopScene.m_itemScales[m_realIndex + 1 - m_buffer] * 0.8f;
                }

                rend2.gameObject.SetActive(false);

                Transform rendTrans = m_root.FindChild("buy button/text/icon");
                SVGRenderer iconRend = rendTrans.GetComponent<SVGRenderer>();

                // Unequipping costs nothing, so the currency icon is hidden.
                iconRend.gameObject.SetActive(!m_isUnequip);

                {
                    Transform textTrans = m_root.FindChild("buy button/text");

                    m_conversionText = textTrans.GetComponent<TextMeshPro>();
                    m_conversionText2 = textTrans.GetChild(0).GetComponent<TextMeshPro>();
                }

                {
                    Transform textTrans = m_root.FindChild("popup/label");
                    m_labelTMP = textTrans.GetComponent<TextMeshPro>();
                    textTrans.localPosition = Vector3.down * 129.8f;
                }
                {
                    Transform textTrans = m_root.FindChild("bar/text");
                    m_toBuyCoffeeMesh = textTrans.GetComponent<TextMeshPro>();
                    m_tmpList.Add(m_toBuyCoffeeMesh);
                }

                {
                    Transform leftButtonTrans = m_root.FindChild("bar/left button");
                    Transform rightButtonTrans = m_root.FindChild("bar/right button");

                    // Three arrow looks: normal, pressed and maxed out. The left arrow starts
                    // disabled because the quantity starts at 1.
                    m_unpressedSVG = Resources.Load<SVGAsset>("Source/UI/Shop/btn_arrow");
                    SVGAsset pressedSVG = Resources.Load<SVGAsset>("Source/UI/Shop/btn_arrow_pressed");
                    m_disabledSVG = Resources.Load<SVGAsset>("Source/UI/Shop/btn_arrow_max");

                    if (leftButtonTrans != null)
                    {
                        m_leftButtonRend = leftButtonTrans.GetComponent<SVGRenderer>();
                        m_leftButtonRend.vectorGraphics = m_unpressedSVG;
                        m_leftButton = UILib.AddDefaultButton(leftButtonTrans, _OnDecreaseCoffeeBuy);
                        m_leftButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, pressedSVG);
                        m_leftButton.IsEnabled = false;
                        m_leftButtonRend.vectorGraphics = m_disabledSVG;
                    }

                    if (rightButtonTrans != null)
                    {
                        m_rightButtonRend = rightButtonTrans.GetComponent<SVGRenderer>();
                        m_rightButtonRend.vectorGraphics = m_unpressedSVG;
                        m_rightButton = UILib.AddDefaultButton(rightButtonTrans, _OnIncreaseCoffeeBuy);
                        m_rightButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, pressedSVG);
                    }
                }

                m_isConversionBuy = false;

                // Indices below 6 + m_buffer are the page-0 tiles. With buffer 2, index 0 trades
                // 1000 coins for 20 gems, index 1 trades 15 gems for 500 coins, and indices 2 to 7
                // are coffees.
                if (m_realIndex < (6 + m_buffer))
                {
                    m_numberToBuy = 1;

                    if (m_realIndex == 0 && GameParam.IsConversionAvailable)
                    {
                        m_itemName = "20 " + Translator.Translate(Translator.WordType.GEMS);
                        rend.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.ShopExchangeGem);
                        iconRend.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.IconCoin);

                        // An affordable conversion shows the quantity bar, moves the label down
                        // and lifts the image. The right arrow is disabled at once if a second
                        // batch, 2000 coins in total, is out of reach.
                        enoughCash = 
                            (int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins) >= 1000;

                        if (enoughCash)
                        {
                            m_delegDecrease = delegate
                            {
                                if (DataManager.Instance != null)
                                {
                                    DataManager.Instance.DecreaseCoins(1000);
                                    DataManager.Instance.IncreaseGems(20);
                                }
                            };
                            Transform textTrans = m_root.FindChild("popup/label");
                            textTrans.localPosition = Vector3.down * 159f;
                            rend.transform.localPosition = Vector3.up * 6f;

                            if (!_IsTotalCoffeeAffordable(2000, Coffee.CurrencyType.COIN))
                            {
                                m_rightButton.IsEnabled = false;
                                m_rightButtonRend.vectorGraphics = m_disabledSVG;
                            }
                        }
                        else
                        {
                            Transform textTrans = m_root.FindChild("popup/label");
                            textTrans.localPosition = Vector3.down * 129.8f;
                            rend.transform.localPosition = Vector3.up * 51f;
                        }

                        m_isConvertToGem = true;
                        m_isConversionBuy = true;
                        m_coffeeCountObj.SetActive(enoughCash);
                        m_totalCoffeeCost = 1000;
                        _OnCoffeeNumberChange();
                    }
                    else if (m_realIndex == 1 && GameParam.IsConversionAvailable)
                    {
                        m_itemName = "500 " + Translator.Translate(Translator.WordType.COINS);
                        rend.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.ShopExchangeCoin);
                        iconRend.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.IconGem);
                        enoughCash =
                            (int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems) >= 15;

                        // Same layout for the gem-to-coin trade. Here the second batch costs 30
                        // gems in total.
                        if (enoughCash)
                        {
                            m_delegDecrease = delegate
                            {
                                if (DataManager.Instance != null)
                                {
                                    DataManager.Instance.IncreaseCoins(500);
                                    DataManager.Instance.DecreaseGems(15);
                                }
                            };
                            Transform textTrans = m_root.FindChild("popup/label");
                            textTrans.localPosition = Vector3.down * 159f;
                            rend.transform.localPosition = Vector3.up * 6f;

                            if (!_IsTotalCoffeeAffordable(30, Coffee.CurrencyType.GEM))
                            {
                                m_rightButton.IsEnabled = false;
                                m_rightButtonRend.vectorGraphics = m_disabledSVG;
                            }
                        }
                        else
                        {
                            Transform textTrans = m_root.FindChild("popup/label");
                            textTrans.localPosition = Vector3.down * 129.8f;
                            rend.transform.localPosition = Vector3.up * 51f;
                        }

                        m_isConvertToGem = false;
                        m_isConversionBuy = true;
                        m_coffeeCountObj.SetActive(enoughCash);
                        m_totalCoffeeCost = 15;
                        _OnCoffeeNumberChange();
                    }
                    else
                    {
                        // Page-0 tiles 5, 6 and 7 show coffees in a rotated order (see
                        // _OnTabButtonPress), so the index is remapped the same way. With buffer
                        // 2, tile 5 has index 4, which becomes 6 and reads CoffeeList[5], the
                        // coffee drawn on that tile.
                        if (m_realIndex == 4)
                        {
                            m_realIndex = 6;
                        }
                        else if (m_realIndex == 5)
                        {
                            m_realIndex = 4;
                        }
                        else if (m_realIndex == 6)
                        {
                            m_realIndex = 5;
                        }

                        // Coffee list position is index + 1 - m_buffer, so with buffer 2 indices 2
                        // to 7 read CoffeeList 1 to 6.
                        m_toBuyCoffee = GameManager.Instance.GetCafe.CoffeeList[m_realIndex + 1 - m_buffer];

                        Transform textTrans = m_root.FindChild("popup/coffee/text");
                        int coffeeCount = m_toBuyCoffee.Count;
                        UtilityLib.ChangeText(textTrans, coffeeCount.ToString());
                        UtilityLib.ChangeSprite(m_root.FindChild("popup/coffee/gem"),
                                                _GetCoffeeSprite(m_toBuyCoffee.CoffeeIndex));

                        m_coffeeCountObj.SetActive(true);
                        m_coffeeCountObj2.SetActive(true);

                        _OnCoffeeNumberChange();

                        m_itemName = m_toBuyCoffee.CoffeeName;
                        rend.gameObject.SetActive(false);
                        rend2.sprite = m_toBuyCoffee.GetSprite;
                        rend2.gameObject.SetActive(true);

                        // m_itemIndex becomes 0 only for the coffee at index 5 + m_buffer after
                        // the remap; every other coffee keeps -1.
                        if (m_realIndex == 5 + m_buffer)
                        {
                            m_itemIndex = 0;
                        }

                        m_totalCoffeeCost = (int)m_toBuyCoffee.Cost;

                        if (m_toBuyCoffee.Currency == Coffee.CurrencyType.COIN)
                        {
                            iconRend.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.IconCoin);
                            enoughCash = (int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins) >= m_totalCoffeeCost;
                        }
                        else
                        {
                            iconRend.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.IconGem);
                            enoughCash = (int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems) >= m_totalCoffeeCost;
                        }

                        // When the coffee is unaffordable, the bar and the stock display are
                        // hidden. Otherwise the label and bitmap move apart to make room for the
                        // bar, and the right arrow is disabled if two units cannot be paid.
                        if (!enoughCash)
                        {
                            m_coffeeCountObj.SetActive(false);
                            m_coffeeCountObj2.SetActive(false);
                        }
                        else
                        {
                            Transform labelTrans = m_root.FindChild("popup/label");

                            labelTrans.localPosition = Vector3.down * 159f;
                            Transform rendTrans2 = m_root.FindChild("spriteObj2");
                            rendTrans2.localPosition = Vector3.up * 6f;

                            if (!_IsTotalCoffeeAffordable(m_totalCoffeeCost +
                                                          (int)m_toBuyCoffee.Cost,
                                                          m_toBuyCoffee.Currency))
                            {
                                m_rightButton.IsEnabled = false;
                                m_rightButtonRend.vectorGraphics = m_disabledSVG;
                            }
                        }

                        m_buttonCostMesh = m_root.FindChild("buy button/text").GetComponent<TextMeshPro>();
                        m_tmpList.Add(m_buttonCostMesh);
                        m_buttonCostMesh2 = m_root.FindChild("buy button/text/text").GetComponent<TextMeshPro>();
                        m_tmpList.Add(m_buttonCostMesh2);
                        UtilityLib.ChangeText(m_buttonCostMesh, m_totalCoffeeCost.ToString());
                        UtilityLib.ChangeText(m_buttonCostMesh2, m_totalCoffeeCost.ToString());
                    }
                }
                else
                {
                    // Item case: index - 6 - m_buffer is the position in the current filter's
                    // order list, which gives the ItemList index.
                    Item it = GameManager.Instance.GetCafe.ItemList[ShopScene.s_itemOrder[m_realIndex - 7 + 1 - m_buffer]];
                    m_itemIndex = it.ItemIndex;

                    Transform textTrans = m_root.FindChild("buy button/text");

                    if (m_isUnequip)
                    {
                        UtilityLib.ChangeText(textTrans, Translator.Translate(Translator.WordType.UNEQUIP));
                        UtilityLib.ChangeText(textTrans.FindChild("text"), Translator.Translate(Translator.WordType.UNEQUIP));
                    }
                    else
                    {
                        UtilityLib.ChangeText(textTrans, it.ItemCost.ToString());
                        UtilityLib.ChangeText(textTrans.FindChild("text"), it.ItemCost.ToString());
                    }

                    // Line breaks in item names become spaces for the one-line label.
                    m_itemName = it.ItemName.Replace("\n", " ");

                    rend.gameObject.SetActive(false);
                    rend2.gameObject.SetActive(true);
                    rend2.sprite = it.GetSprite;

                    if (it.Currency == Item.CurrencyType.COIN)
                    {
                        iconRend.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.IconCoin);
                        enoughCash = (int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins) >= it.ItemCost;

                        if (enoughCash)
                        {
                            // The charge and unlock wait until confirm, and the delegate is set
                            // only when the player can pay. Otherwise the buy button is disabled
                            // further down.
                            m_delegDecrease = delegate
                            {
                                if (DataManager.Instance != null)
                                {
                                    DataManager.Instance.DecreaseCoins(it.ItemCost);
                                }

                                it.UnlockItem(true);
                            };
                        }
                    }
                    else
                    {
                        iconRend.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.IconGem);
                        enoughCash = (int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems) >= it.ItemCost;

                        if (enoughCash)
                        {
                            m_delegDecrease = delegate
                            {
                                if (DataManager.Instance != null)
                                {
                                    DataManager.Instance.DecreaseGems(it.ItemCost);
                                }

                                it.UnlockItem(true);
                            };
                        }
                    }
                }
            }

            m_root.gameObject.SetActive(true);

            {
                {
                    Transform trans = m_root.FindChild("bg");
                    UtilityLib.SetLossyScale(trans, new Vector3(Screen.width, Screen.height, 1f));
                }

                // Label text: "unequip name?" in unequip mode, "buy name?" when affordable, and
                // otherwise the SHOP2 text followed by the name.
                if (m_labelTMP != null)
                {
                    if (m_isUnequip)
                    {
                        m_labelTMP.text = Translator.Translate(Translator.WordType.UNEQUIP) + " " + 
                                          m_itemName + "?";
                    }
                    else
                    {
                        if (enoughCash)
                        {
                            m_labelTMP.text = Translator.Translate(Translator.WordType.BUY) + " " +
                                              m_itemName + "?";
                        }
                        else
                        {
                            m_labelTMP.text = Translator.Translate(Translator.WordType.SHOP2) + " " +
                                              m_itemName;
                        }
                    }
                }



                {
                    Transform trans = m_root.FindChild("cancel button");

                    if (trans != null)
                    {
                        // Cancel reuses the device-back handler, so it follows the same tutorial
                        // gate.
                        UIButton button = UILib.AddDefaultButton(trans, OnDeviceBackButtonPress);

                        button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
                                            ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));

                        Transform textTrans = trans.FindChild("text");
                        MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();

                        button.HoverOffDeleg = delegate
                        {
                            textTrans.localPosition = new Vector3(0f, 5f, 0f);
                            textMesh.enabled = true;
                        };

                        button.HoverOverDeleg = delegate
                        {
                            textTrans.localPosition = new Vector3(0f, -3.48f, 0f);
                            textMesh.enabled = false;
                        };
                    }
                }


                {
                    Transform trans = m_root.FindChild("buy button");

                    if (trans != null)
                    {
                        m_buyButton = UILib.AddDefaultButton(trans, _OnConfirmButtonPress);

                        m_buyButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
                            ResourceLoader.GetResource(SVGAssetID.RedButtonPress));

                        Transform textTrans = trans.FindChild("text");
                        MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();

                        // The price label sits at x 35.2, beside the currency icon. In unequip
                        // mode the icon is hidden and the text is centred.
                        if (!m_isUnequip)
                        {
                            textTrans.localPosition = new Vector3(35.2f, 5f, 0f);
                            textMesh.enabled = true;

                            m_buyButton.HoverOffDeleg = delegate
                            {
                                textTrans.localPosition = new Vector3(35.2f, 5f, 0f);
                                textMesh.enabled = true;
                            };

                            m_buyButton.HoverOverDeleg = delegate
                            {
                                textTrans.localPosition = new Vector3(35.2f, -3.48f, 0f);
                                textMesh.enabled = false;
                            };

                            // An unaffordable buy shows the button in its pressed look and
                            // disables it, so confirm cannot fire.
                            if (!enoughCash)
                            {
                                m_buyButton.SetPressedSprite();
                                m_buyButton.IsEnabled = false;
                                textTrans.localPosition = new Vector3(35.2f, -3.48f, 0f);
                                textMesh.enabled = false;
                            }
                        }
                        else
                        {
                            textTrans.localPosition = new Vector3(0f, 5f, 0f);
                            textMesh.enabled = true;

                            m_buyButton.HoverOffDeleg = delegate
                            {
                                textTrans.localPosition = new Vector3(0f, 5f, 0f);
                                textMesh.enabled = true;
                            };

                            m_buyButton.HoverOverDeleg = delegate
                            {
                                textTrans.localPosition = new Vector3(0f, -3.48f, 0f);
                                textMesh.enabled = false;
                            };
                        }
                        
                        m_firstObj = trans.gameObject;
                    }
                }

                {
                    Transform trans = m_root.FindChild("use now button");

                    if (trans != null)
                    {
                        UIButton button = UILib.AddDefaultButton(trans, _OnUseNow);

                        button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
                            ResourceLoader.GetResource(SVGAssetID.RedButtonPress));

                        Transform textTrans = trans.FindChild("text");
                        MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();

                        button.HoverOffDeleg = delegate
                        {
                            textTrans.localPosition = new Vector3(0f, 5f, 0f);
                            textMesh.enabled = true;
                        };

                        button.HoverOverDeleg = delegate
                        {
                            textTrans.localPosition = new Vector3(0f, -3.48f, 0f);
                            textMesh.enabled = false;
                        };

                        m_secondObj = trans.gameObject;
                    }
                }
            }

            // The buy button shows first. The use-now button replaces it after a completed item
            // purchase.
            m_firstObj.SetActive(true);
            m_secondObj.SetActive(false);
        }

        /// <summary>
        /// Closes only in tutorial states NONE, DONE or SUSPEND_GAME_TEXT. The cancel sound plays
        /// in every state, so during other tutorial steps the popup stays open.
        /// </summary>
        public override void OnDeviceBackButtonPress()
        {
            if (GameParam.CurrentTutorialState == GameParam.TutorialState.NONE ||
                GameParam.CurrentTutorialState == GameParam.TutorialState.DONE ||
                GameParam.CurrentTutorialState == GameParam.TutorialState.SUSPEND_GAME_TEXT)
            {
                m_buyButton.SetUnpressedSprite();
                m_root.gameObject.SetActive(false);

                if (SceneManager.Instance != null)
                    SceneManager.Instance.ExitCurrentScene();
            }

            if (SoundManager.Instance != null)
                SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
        }

        /// <summary>
        /// All four must exist. The root and the callback come from the arguments, and the two
        /// buttons come from the prefab lookups above.
        /// </summary>
        protected override bool _HasInitializeScene()
        {
            if (UtilityLib.CheckIfOneIsNull(m_root, m_deleg, m_firstObj, m_secondObj))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Hold-to-repeat for the quantity arrows. While a button is held and enabled, the timer
        /// passes 0.6 s, fires one step and drops back to 0.5 s. After the first step at 0.6 s,
        /// another follows roughly every 0.1 s. Releasing the button, or the button being disabled,
        /// resets its timer.
        /// </summary>
        protected override void _UpdateScene(float dt)
        {
            if (m_rightButton != null)
            {
                if (m_rightButton.IsEnabled && m_rightButton.IsTouchOnButton)
                {
                    m_rightButtonTimer += dt;

                    if (m_rightButtonTimer > 0.5f)
                    {
                        if (m_rightButtonTimer > 0.6f)
                        {
                            _OnIncreaseCoffeeBuy();
                            m_rightButtonTimer = 0.5f;
                        }
                    }
                }
                else
                {
                    m_rightButtonTimer = 0f;
                }
            }

            if (m_leftButton != null)
            {
                if (m_leftButton.IsEnabled && m_leftButton.IsTouchOnButton)
                {
                    m_leftButtonTimer += dt;

                    if (m_leftButtonTimer > 0.5f)
                    {
                        if (m_leftButtonTimer > 0.6f)
                        {
                            _OnDecreaseCoffeeBuy();
                            m_leftButtonTimer = 0.5f;
                        }
                    }
                }
                else
                {
                    m_leftButtonTimer = 0f;
                }
            }
        }

        /// <summary>
        /// Refreshes the quantity text and the price. For conversions the button shows the total
        /// paid and the label the total received: three gem batches show 3000 on the button and a
        /// label built from the Buy word, 60 and the Gems word.
        /// </summary>
        private void _OnCoffeeNumberChange()
        {
            if (m_toBuyCoffeeMesh == null)
            {
                return;
            }

            UtilityLib.ChangeText(m_toBuyCoffeeMesh, m_numberToBuy.ToString());

            if (m_isConversionBuy)
            {
                UtilityLib.ChangeText(m_conversionText, m_totalCoffeeCost.ToString());
                UtilityLib.ChangeText(m_conversionText2, m_totalCoffeeCost.ToString());

                if (m_isConvertToGem)
                {
                    m_itemName = (20 * m_numberToBuy).ToString() + " " + Translator.Translate(Translator.WordType.GEMS);
                }
                else
                {
                    m_itemName = (500 * m_numberToBuy).ToString() + " " + Translator.Translate(Translator.WordType.COINS);
                }

                m_labelTMP.text = Translator.Translate(Translator.WordType.BUY) + " " + m_itemName + "?";
            }
            else
            {
                UtilityLib.ChangeText(m_buttonCostMesh, m_totalCoffeeCost.ToString());
                UtilityLib.ChangeText(m_buttonCostMesh2, m_totalCoffeeCost.ToString());
            }
        }

        /// <summary>
        /// Adds one unit, recomputes the total and re-enables the left arrow. It disables the right
        /// arrow when one more unit would pass the balance. With a 50-coin coffee and 120 coins:
        /// total 50, next 100 affordable; after a press, total 100, next 150 not, so the right
        /// arrow turns off.
        /// </summary>
        private void _OnIncreaseCoffeeBuy()
        {
            // Guard for an empty popup, or for a press that arrives through the hold timer while
            // the arrow is disabled.
            if ((!m_isConversionBuy && m_toBuyCoffee == null) ||
                !m_rightButton.IsEnabled)
            {
                m_rightButton.IsEnabled = false;
                m_rightButtonRend.vectorGraphics = m_disabledSVG;
                return;
            }

            m_numberToBuy++;

            if (m_isConversionBuy)
            {
                if (m_isConvertToGem)
                {
                    m_totalCoffeeCost = m_numberToBuy * 1000;
                    m_leftButton.IsEnabled = true;
                    m_leftButtonRend.vectorGraphics = m_unpressedSVG;

                    if (!_IsTotalCoffeeAffordable(m_totalCoffeeCost + 1000, Coffee.CurrencyType.COIN))
                    {
                        m_rightButton.IsEnabled = false;
                        m_rightButtonRend.vectorGraphics = m_disabledSVG;
                    }
                }
                else
                {
                    m_totalCoffeeCost = m_numberToBuy * 15;
                    m_leftButton.IsEnabled = true;
                    m_leftButtonRend.vectorGraphics = m_unpressedSVG;

                    if (!_IsTotalCoffeeAffordable(m_totalCoffeeCost + 15, Coffee.CurrencyType.GEM))
                    {
                        m_rightButton.IsEnabled = false;
                        m_rightButtonRend.vectorGraphics = m_disabledSVG;
                    }
                }
            }
            else
            {
                m_totalCoffeeCost = m_numberToBuy * (int)m_toBuyCoffee.Cost;
                m_leftButton.IsEnabled = true;
                m_leftButtonRend.vectorGraphics = m_unpressedSVG;

                if (!_IsTotalCoffeeAffordable(m_totalCoffeeCost + (int)m_toBuyCoffee.Cost,
                                              m_toBuyCoffee.Currency))
                {
                    m_rightButton.IsEnabled = false;
                    m_rightButtonRend.vectorGraphics = m_disabledSVG;
                }
            }

            _OnCoffeeNumberChange();
        }

        /// <summary>
        /// Removes one unit but never goes below 1. Back at 1 the left arrow is disabled. The right
        /// arrow is re-enabled without checking the balance again.
        /// </summary>
        private void _OnDecreaseCoffeeBuy()
        {
            if ((!m_isConversionBuy && m_toBuyCoffee == null) ||
                m_numberToBuy == 1 ||
                !m_leftButton.IsEnabled)
            {
                m_leftButton.IsEnabled = false;
                m_leftButtonRend.vectorGraphics = m_disabledSVG;
                return;
            }

            m_numberToBuy--;

            if (m_isConversionBuy)
            {
                if (m_isConvertToGem)
                {
                    m_totalCoffeeCost = m_numberToBuy * 1000;
                }
                else
                {
                    m_totalCoffeeCost = m_numberToBuy * 15;
                }
                m_rightButton.IsEnabled = true;
                m_rightButtonRend.vectorGraphics = m_unpressedSVG;

                if (m_numberToBuy < 2)
                {
                    m_leftButton.IsEnabled = false;
                    m_leftButtonRend.vectorGraphics = m_disabledSVG;
                }
            }
            else
            {
                m_totalCoffeeCost = m_numberToBuy * (int)m_toBuyCoffee.Cost;
                m_rightButton.IsEnabled = true;
                m_rightButtonRend.vectorGraphics = m_unpressedSVG;

                if (m_numberToBuy < 2)
                {
                    m_leftButton.IsEnabled = false;
                    m_leftButtonRend.vectorGraphics = m_disabledSVG;
                }
            }

            _OnCoffeeNumberChange();
        }

        /// <summary>
        /// Checks the coin balance for COIN, and the gem balance for any other currency value.
        /// </summary>
        private bool _IsTotalCoffeeAffordable(int cost, Coffee.CurrencyType type)
        {
            bool enoughCash = false;

            if (type == Coffee.CurrencyType.COIN)
            {
                enoughCash = (int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins) >= cost;
            }
            else
            {
                enoughCash = (int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems) >= cost;
            }

            return enoughCash;
        }

        /// <summary>
        /// Reachable only after a completed buy has swapped in the use-now button. The fade
        /// callback records what to equip in GameParam: a coffee's list position index + 1 -
        /// m_buffer, or an item's ItemIndex. It then exits twice, closing this popup and then the
        /// shop.
        /// </summary>
        private void _OnUseNow()
        {
            if (m_secondObj.activeSelf && SceneManager.Instance != null)
            {
                UIManager.IsActive = false;

                TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
                                                           delegate
                                                           {
                    // m_realIndex - m_buffer below 6 marks a coffee. Conversion tiles close the
                    // popup on confirm and so never show use-now.
                    if (m_realIndex - m_buffer < 6)
                    {
                        GameParam.s_isCoffeeEquip = true;
                        GameParam.s_equipItemIndex = (SecureInt)((m_realIndex + 1) - m_buffer);
                        GameParam.s_shopSelectedIndex = m_realIndex  - m_buffer;
                    }
                    else
                    {
                        GameParam.s_isCoffeeEquip = false;
                        GameParam.s_equipItemIndex = (SecureInt)m_itemIndex;
                        GameParam.s_shopSelectedIndex = m_realIndex - m_buffer;
                    }

                    SceneManager.Instance.ExitCurrentScene();
                    SceneManager.Instance.ExitCurrentScene();                       
                });

                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
                }
            }
        }

        /// <summary>
        /// Applies the purchase or unequip, then decides where to go. Coffee adds m_numberToBuy to
        /// stock and charges the total. A conversion moves currency in batches: three gem batches
        /// cost 3000 coins and give 60 gems. An item runs the deferred charge and unlock.
        /// </summary>
        private void _OnConfirmButtonPress()
        {
            if (!m_isUnequip)
            {
                if (m_toBuyCoffee != null)
                {
                    m_toBuyCoffee.AddCount(m_numberToBuy);

                    if (m_toBuyCoffee.Currency == Coffee.CurrencyType.COIN)
                    {
                        DataManager.Instance.DecreaseCoins(m_totalCoffeeCost);
                    }
                    else
                    {
                        DataManager.Instance.DecreaseGems(m_totalCoffeeCost);
                    }
                }
                else
                {
                    if (m_isConversionBuy)
                    {
                        if (m_isConvertToGem)
                        {
                            if (DataManager.Instance != null)
                            {
                                DataManager.Instance.DecreaseCoins(1000 * m_numberToBuy);
                                DataManager.Instance.IncreaseGems(20 * m_numberToBuy);
                            }
                        }
                        else
                        {
                            if (DataManager.Instance != null)
                            {
                                DataManager.Instance.IncreaseCoins(500 * m_numberToBuy);
                                DataManager.Instance.DecreaseGems(15 * m_numberToBuy);
                            }
                        }
                    }
                    else if (m_delegDecrease != null)
                    {
                        m_delegDecrease();
                    }

                    // Tells ShopScene about the purchase so the star plays on return; indices 0
                    // and 1 skip this.
                    if (m_deleg != null && m_realIndex > 1)
                        m_deleg();
                }
            }

            m_buyButton.SetUnpressedSprite();

            if (!m_isUnequip)
            {
                SoundManager.Instance.PlaySFX(SoundManager.SfxID.Buy);
            }
            else
            {
                // Unequip removes the item from its area in the cafe, closes the popup and saves.
                // No purchase sound plays.
                GameManager.Instance.GetCafe.RemoveItemInArea(GameManager.Instance.GetCafe.ItemList[m_itemIndex]);
                m_root.gameObject.SetActive(false);
                SceneManager.Instance.ExitCurrentScene();

                if (DataManager.Instance != null)
                {
                    DataManager.Instance.SaveToDevice();
                }

                return;
            }

            // Coffee and conversion purchases close the popup at once.
            if (m_realIndex - m_buffer < 6)
            {
                m_root.gameObject.SetActive(false);
                SceneManager.Instance.ExitCurrentScene();
                return;
            }

            // The first item purchase during the tutorial closes the popup and sets EQUIP_TEXT,
            // which ShopScene._UnpauseScene then picks up.
            if (DataManager.Instance != null && 
                !(bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial))
            {
                m_root.gameObject.SetActive(false);
                GameParam.CurrentTutorialState = GameParam.TutorialState.EQUIP_TEXT;
                SceneManager.Instance.ExitCurrentScene();
                return;
            }

            // Otherwise the purchase is saved and the popup switches to use-now with the SHOP3
            // label.
            if (DataManager.Instance != null)
            {
                DataManager.Instance.SaveToDevice();
            }

            m_firstObj.SetActive(false);
            m_secondObj.SetActive(true);
            m_labelTMP.text = Translator.Translate(Translator.WordType.SHOP3) + 
                              " " + m_itemName + "!";
        }

        /// <summary>
        /// Bean icon for coffee indices 1 to 6; any other index gives null.
        /// </summary>
        private Sprite _GetCoffeeSprite(int coffeeIndex)
        {
            switch (coffeeIndex)
            {  
                case 1:
                    return Resources.Load<Sprite>("Source/UI/Shop/premiumbeans");
                case 2:
                    return Resources.Load<Sprite>("Source/UI/Shop/gourmetbeans");
                case 3:
                    return Resources.Load<Sprite>("Source/UI/Shop/goldenbeans");
                case 4:
                    return Resources.Load<Sprite>("Source/UI/Shop/magicbeans");
                case 5:
                    return Resources.Load<Sprite>("Source/UI/Shop/megagourmetbeans");
                case 6:
                    return Resources.Load<Sprite>("Source/UI/Shop/megamagicbeans");
                default:
                    return null;
            }
        }
    }

    /// <summary>
    /// Gem-pack purchase popup. Its only argument is the popup root GameObject. Any other argument
    /// count leaves the root null, so _HasInitializeScene stays false.
    /// </summary>
    class IAPPopupScene : Scene
    {
        public delegate void OnDeleteDeleg();

        private GameObject m_root;
        private TextMeshPro m_gemCountMesh;

        protected override void _InitializeScene(params object[] param)
        {
            if (param.Length != 1)
            {
                return;
            }

            m_root = (GameObject)param[0];

            if (m_root == null)
            {
                return;
            }

            m_root.SetActive(true);
            // Anchors the popup's screen-corner groups before the background is stretched to the
            // screen size.
            UILib.AutoPositionOnScreen(m_root);

            {
                Transform trans = m_root.transform.FindChild("bg");
                UtilityLib.SetLossyScale(trans, new Vector3(Screen.width, Screen.height, 1f));
            }


            {
                Transform trans = m_root.transform.FindChild("UPPER_LEFT/back button");

                if (trans != null)
                {
                    UIButton button = UILib.AddDefaultButton(trans, OnDeviceBackButtonPress);
                    
                    button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, 
                                        ResourceLoader.GetResource(SVGAssetID.BackButtonPress));
                }
            }


            {
                Transform trans = m_root.transform.FindChild("gem");

                if (trans != null)
                {
                    AnimationLib.AddSparkleAnimations(trans.FindChild("sparkle root").gameObject, 1f, 3f);

                    m_gemCountMesh = trans.FindChild("text").GetComponent<TextMeshPro>();
                    // The first fill writes the clamped gem count directly, without animation.
                    _UpdateGemCount(true);
                }
            }


            {
                Transform trans = m_root.transform.FindChild("few gems/buy button");

                if (trans != null)
                {
                    UIButton button = UILib.AddDefaultButton(trans, _OnTryBuyFewGems);

                    button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, 
                                        ResourceLoader.GetResource(SVGAssetID.RedButtonPress));
                    Transform textTrans = trans.FindChild("text");
                    Transform textTrans2 = textTrans.GetChild(0);
                    MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();

                    button.HoverOffDeleg = delegate
                    {
                        textTrans.localPosition = new Vector3(0f, 5f, 0f);
                        textMesh.enabled = true;
                    };

                    button.HoverOverDeleg = delegate
                    {
                        textTrans.localPosition = new Vector3(0f, -3.48f, 0f);
                        textMesh.enabled = false;
                    };

                    // The price labels are fixed strings written here; they are not read from the
                    // store.
                    string val = "$0.99";

                    UtilityLib.ChangeText(textTrans, val);
                    UtilityLib.ChangeText(textTrans2, val);
                }
            }

            {
                Transform trans = m_root.transform.FindChild("many gems/buy button");

                if (trans != null)
                {
                    UIButton button = UILib.AddDefaultButton(trans, _OnTryBuyManyGems);

                    button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, 
                                        ResourceLoader.GetResource(SVGAssetID.RedButtonPress));

                    Transform textTrans = trans.FindChild("text");
                    Transform textTrans2 = textTrans.GetChild(0);
                    MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();

                    button.HoverOffDeleg = delegate
                    {
                        textTrans.localPosition = new Vector3(0f, 5f, 0f);
                        textMesh.enabled = true;
                    };

                    button.HoverOverDeleg = delegate
                    {
                        textTrans.localPosition = new Vector3(0f, -3.48f, 0f);
                        textMesh.enabled = false;
                    };

                    string val = "$2.99";

                    UtilityLib.ChangeText(textTrans, val);
                    UtilityLib.ChangeText(textTrans2, val);
                }
            }
        }

        /// <summary>
        /// Plays the cancel sound, hides the popup and returns to the shop. No tutorial gate
        /// applies here.
        /// </summary>
        public override void OnDeviceBackButtonPress()
        {
            if (SoundManager.Instance != null)
                SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);

            m_root.gameObject.SetActive(false);
            
            if (SceneManager.Instance != null)
                SceneManager.Instance.ExitCurrentScene();
        }

        /// <summary>
        /// Also starts the fade out of black when the previous transition was the loading screen.
        /// </summary>
        protected override bool _HasInitializeScene()
        {
            if (UtilityLib.CheckIfOneIsNull(m_root))
            {
                return false;
            }

            if (TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.LOADING_SCREEN)
                TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);

            return true;
        }

        /// <summary>
        /// Animates from the number currently shown to the balance clamped to 0..MAX_GEMS. On the
        /// first call, or when the shown text is not a number, it writes the value directly.
        /// </summary>
        private void _UpdateGemCount(bool isFirst = false)
        {
            if (m_gemCountMesh != null)
            {
                int val = -1;

                if (int.TryParse(m_gemCountMesh.text, out val) && !isFirst)
                {
                    AnimationLib.CountAnimation(m_gemCountMesh, val, Mathf.Clamp((int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems), 0, GameParam.MAX_GEMS), 1f, string.Empty);
                }
                else
                {
                    m_gemCountMesh.text = Mathf.Clamp((int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems), 0, GameParam.MAX_GEMS).ToString();                    
                }
            }
        }

        /// <summary>
        /// Starts the purchase of the small pack. There is one success callback, and every one of
        /// the four failure callbacks uses the same handler. A loading overlay with an empty
        /// completion callback covers the screen. WillReset is cleared before the purchase starts.
        /// </summary>
        private void _OnTryBuyFewGems()
        {
            if (SoomlaIAPManager.Instance != null)
            {
                GameParam.WillReset = false;
                SoomlaIAPManager.Instance.PurchaseItem(ProductID.FewGems, null, _OnBuyFewGemsSuccess, _OnPurchaseFailed, _OnPurchaseFailed, _OnPurchaseFailed, _OnPurchaseFailed);
                TransitionAnimationManager.CreateLoadingScreen(delegate
                                                               {

                }, false);
            }

        }

        /// <summary>
        /// Same flow as the small pack, for the large gem product.
        /// </summary>
        private void _OnTryBuyManyGems()
        {
            if (SoomlaIAPManager.Instance != null)
            {
                GameParam.WillReset = false;
                SoomlaIAPManager.Instance.PurchaseItem(ProductID.LotsOfGems, null, _OnBuyManyGemsSuccess, _OnPurchaseFailed, _OnPurchaseFailed, _OnPurchaseFailed, _OnPurchaseFailed);
                TransitionAnimationManager.CreateLoadingScreen(delegate
                                                               {

                }, false);
            }
        }

        /// <summary>
        /// Shared by every failure path; shows a generic failure popup over the current scene.
        /// </summary>
        private void _OnPurchaseFailed(ProductID productBought = ProductID.Size)
        {
            if (SceneManager.Instance != null)
            {
                SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE,
                                                                         Translator.Translate(Translator.WordType.FAILED),
                                                                         Translator.Translate(Translator.WordType.BUY) + " " + Translator.Translate(Translator.WordType.FAILED));
            }
        }

        /// <summary>
        /// Credits 50 gems and refreshes both this popup's counter and the shop's counters. Any gem
        /// purchase also turns ads off: the banner is hidden and IsAdsOn is cleared in memory and
        /// in the database. A timestamped line is appended to the save log.
        /// </summary>
        private void _OnBuyFewGemsSuccess(ProductID productBought)
        {
            if (DataManager.Instance != null)
            {
                DataManager.Instance.IncreaseGems(50);
                _UpdateGemCount(false);

                if (ShopScene.Instance != null)
                {
                    ShopScene.Instance._UpdateCounts(false);
                }

                if (AdManager.Instance != null)
                {
                    AdManager.Instance.HideBanner();
                }

                if (DataManager.Instance != null)
                {
                    Debug.Log(DataManager.Instance.AppendStringToSave("50gems " + System.DateTime.Now.ToString() + "\n"));
                }

                GameParam.IsAdsOn = false;

                if (DatabaseManager.Instance != null)
                {
                    DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.IS_ADS_ON, false);
                }

                if (SceneManager.Instance != null)
                {
                    SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE,
                                                                             Translator.Translate(Translator.WordType.SUCCESS),
                                                                             Translator.Translate(Translator.WordType.BUY) + " " + Translator.Translate(Translator.WordType.SUCCESS));
                }
            }
        }

        /// <summary>
        /// Same as the small pack but credits 250 gems; it also turns ads off and logs.
        /// </summary>
        private void _OnBuyManyGemsSuccess(ProductID productBought)
        {
            if (DataManager.Instance != null)
            {
                DataManager.Instance.IncreaseGems(250);
                _UpdateGemCount(false);

                if (ShopScene.Instance != null)
                {
                    ShopScene.Instance._UpdateCounts(false);
                }

                if (AdManager.Instance != null)
                {
                    AdManager.Instance.HideBanner();
                }

                if (DataManager.Instance != null)
                {
                    Debug.Log(DataManager.Instance.AppendStringToSave("250gems " + System.DateTime.Now.ToString() + "\n"));
                }

                GameParam.IsAdsOn = false;

                if (DatabaseManager.Instance != null)
                {
                    DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.IS_ADS_ON, false);
                }

                if (SceneManager.Instance != null)
                {
                    SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE,
                                                                             Translator.Translate(Translator.WordType.SUCCESS),
                                                                             Translator.Translate(Translator.WordType.BUY) + " " + Translator.Translate(Translator.WordType.SUCCESS));
                }
            }
        }
    }

    private enum BuyState
    {
        BUYING_FEW,
        BUYING_MANY,
        NONE
    }

    /// <summary>
    /// The three shop tabs; _PopulateImages switches the layout on these values.
    /// </summary>
    public enum TabTypes
    {
        COFFEE = 0,
        ITEMS,
        THEMES
    }

    /// <summary>
    /// The first tap on a theme tile selects it. A second tap on the selected tile opens the theme
    /// confirm popup if that theme is not bought yet. Slot index is page * 4 + tile, minus one with
    /// the extension on, so page 1 tile 2 gives 5. Nothing happens while themes are locked.
    /// </summary>
    private void _OnBuyThemeButtonPress(int index)
    {
        if (m_isThemeLocked)
        {
            return;
        }

        int newIndex = (m_currentPageIndex * 4) + index;

        if (IS_2ND_EXTENSION_AVAILABLE)
            --newIndex;

        if (newIndex != m_currentSelectedIndex)
        {
            m_currentSelectedIndex = newIndex;
        }
        else if (DataManager.Instance != null && 
                 GameScene.Instance != null && 
                 (!DataManager.Instance.IsThemeBought(newIndex) || 
                  newIndex < 0))
        {
            // Slot -1, the extension, opens the popup only while HAS_UPGRADED_CAFE_2 is not 1.
            // Real theme slots open it whenever they are not bought.
            if (newIndex >= 0 || 
                DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.HAS_UPGRADED_CAFE_2) != 1)
            {
                if (SceneManager.Instance != null)
                {
                    SceneManager.Instance.SetCurrentSceneChild<ThemeScene.ThemeShopConfirmPopupScene>(m_themePopupObj.transform,
                                                                                       new ThemeScene.ThemeShopConfirmPopupScene.OnDeleteDeleg(this._OnBuyItem), newIndex);
                }
            }
        }

        // Redraws without changing the page, so the new selection frame and detail panel show.
        _PopulateImages(TabTypes.THEMES, false);
    }

    /// <summary>
    /// Unlocks the themes for 200 gems. It re-enables the theme tile buttons, then checks the
    /// balance. Below 200 an error popup opens. Otherwise it charges, stores the upgrade flag and
    /// saves, hides the lock, sets WillCenterToExpansion and WillCloseMenu, and fades out of the
    /// shop.
    /// </summary>
    private void _OnUnlockThemeButtonPress()
    {
        if (m_themeButtons != null)
        {
            foreach (UIButton button in m_themeButtons)
            {
                if (button != null)
                {
                    button.IsEnabled = true;
                }
            }
        }

        if (DataManager.Instance != null)
        {
            if ((int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems) < 200)
            {
                if (SceneManager.Instance != null)
                {
                    SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE,
                                                                             Translator.Translate(Translator.WordType.ERROR),
                                                                             Translator.Translate(Translator.WordType.EXTRA77));
                }
            }
            else
            {
                DataManager.Instance.DecreaseGems(200);
                DataManager.Instance.Save(DataManager.DataID.HasUpgradedCafe, true);
                m_isThemeLocked = false;
                DataManager.Instance.SaveToDevice();

                if (m_themeLockObj != null)
                    m_themeLockObj.SetActive(false);

                GameParam.WillCenterToExpansion = true;
                GameParam.WillCloseMenu = true;

                TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
                                                           delegate
                {
                    if (SceneManager.Instance != null)
                        SceneManager.Instance.ExitCurrentScene();
                });
            }
        }
    }

    /// <summary>
    /// Tile tap on the coffee or items layout. The first tap moves the selection and redraws.
    /// Tapping the selected tile again acts on it: owned items go to _OnUseNow, and anything else
    /// opens ShopConfirmPopupScene. Page 2, tile 4 gives 2 * 9 + 4 - 1 = 21.
    /// </summary>
    private void _OnBuyButtonPress(int index)
    {
        int newIndex = (m_currentPageIndex * MAX_ITEMS_PER_PAGE) + index - 1;

        if (newIndex != m_currentSelectedIndex)
        {
            m_currentSelectedIndex = newIndex;
            _PopulateImages(m_currTab, false);
        }
        else
        {
            if (newIndex >= (6 + m_buffer))
            {
                // Before the tutorial is done, only ItemIndex 6 passes, and the tutorial finger is
                // hidden when it does.
                Item toBuy = GameManager.Instance.GetCafe.ItemList[ShopScene.s_itemOrder[newIndex - 7 + 1 - m_buffer]];

                if (DataManager.Instance != null &&
                    !(bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial))
                {
                    if (toBuy.ItemIndex != 6)
                        return;
                    else
                    {
                        if (GameScene.Instance != null)
                        {
                            GameScene.Instance.FingerObj.SetActive(false);
                        }
                    }
                }

                if (toBuy.IsUnlocked)
                {
                    _OnUseNow(newIndex, toBuy.ItemIndex);
                    return;
                }
            }
            else if (DataManager.Instance != null &&
                     !(bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial))
            {
                return;
            }


            // Ends the tutorial highlight before the popup covers the screen.
            if (m_blackScreenAnim != null)
            {
                m_blackScreenAnim.Finish(true);
                m_blackScreenAnim = null;
            }

            if (SceneManager.Instance != null)
            {
                SceneManager.Instance.SetCurrentSceneChild<ShopConfirmPopupScene>(m_popupObj.transform,
                                                                                       new ShopConfirmPopupScene.OnDeleteDeleg(this._OnBuyItem), newIndex);
            }
        }
    }

    /// <summary>
    /// Equips an owned item. If an item with the same ItemIndex is already placed in the cafe, it
    /// opens the confirm popup in unequip mode through the extra true argument. Otherwise it fades
    /// out, stores the equip target in GameParam and leaves the shop. It does nothing before the
    /// tutorial is done.
    /// </summary>
    private void _OnUseNow(int realIndex, int itemIndex = -1)
    {
        if (DataManager.Instance != null &&
            !(bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial))
        {
            return;
        }

        if (GameManager.Instance != null && itemIndex >= 0)
        {
            List<Item> items = GameManager.Instance.GetCafe.ItemsInCafe;

            if (items != null)
            {
                for (int ii = 0; ii < items.Count; ii++)
                {
                    if (items[ii] != null && items[ii].ItemIndex == itemIndex)
                    {
                        if (SceneManager.Instance != null)
                        {
                            SceneManager.Instance.SetCurrentSceneChild<ShopConfirmPopupScene>(m_popupObj.transform,
                                                                                               new ShopConfirmPopupScene.OnDeleteDeleg(this._OnBuyItem),
                                                                                               realIndex, true);
                        }
                        return;
                    }
                } 
            }
        }

        if (SceneManager.Instance != null)
        {
            UIManager.IsActive = false;

            TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
                                                       delegate
            {
                // Same coffee-or-item split as the popup's use-now, so both paths leave GameParam
                // in the same form.
                if (realIndex - m_buffer < 6)
                {
                    GameParam.s_isCoffeeEquip = true;
                    GameParam.s_equipItemIndex = (SecureInt)((realIndex + 1) - m_buffer);
                    GameParam.s_shopSelectedIndex = realIndex - m_buffer;
                }
                else
                {
                    GameParam.s_isCoffeeEquip = false;
                    GameParam.s_equipItemIndex = (SecureInt)itemIndex;
                    GameParam.s_shopSelectedIndex = realIndex - m_buffer;
                }

                SceneManager.Instance.ExitCurrentScene();
            });
        }
    }

    /// <summary>
    /// Callback from the confirm popups. It flags the star for _UnpauseScene and redraws so the
    /// owned badges update.
    /// </summary>
    private void _OnBuyItem()
    {
        m_isItemBought = true;
        _UpdateScreen();
    }

    /// <summary>
    /// Finds the tile of the selected index on the current page and grows the star on it over 0.5
    /// s, then hides it. For items the tile is (selected + 1) % 9, so index 12 lands on tile 4. For
    /// themes, with the extension on, -1 lands on tile 0.
    /// </summary>
    private void _AnimateBoughtItem()
    {
        if (!m_isItemBought)
            return;


        if (m_currTab == TabTypes.THEMES)
        {
            int imageIndex = m_currentSelectedIndex % 4;

            if (IS_2ND_EXTENSION_AVAILABLE)
                imageIndex = (m_currentSelectedIndex + 1) % 4;

            m_starRoot.transform.parent = m_themeObjs[imageIndex].m_root;
        }
        else
        {
            int imageIndex = (m_currentSelectedIndex + 1) % 9;
            m_starRoot.transform.parent = m_imageObjs[imageIndex].m_root;
        }

        m_starRoot.transform.localPosition = Vector3.zero;
        m_starRoot.transform.localScale = Vector3.zero;

        // Drops an unfinished star animation so two cannot run on the same object.
        if (m_starAnim != null)
            m_starAnim.Delete();

        m_starAnim = AnimationLib.LerpLocalScaleGameObject(m_starRoot, Vector3.one, 0.5f);
        m_starAnim.onEnd = delegate
        {
            m_starRoot.transform.localScale = Vector3.zero;
        };

        m_isItemBought = false;
    }

   

    public override void OnDeviceBackButtonPress()
    {
        _OnBackButtonPress();
    }

    /// <summary>
    /// Leaves the shop in the tutorial states that allow it, including WAIT_GO_TO_INVENTORY, where
    /// the finger points here. Input is switched off before the fade. The cancel sound plays in
    /// every state.
    /// </summary>
    private void _OnBackButtonPress()
    {
        if (GameParam.CurrentTutorialState == GameParam.TutorialState.NONE ||
            GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_GO_TO_INVENTORY ||
            GameParam.CurrentTutorialState == GameParam.TutorialState.DONE ||
            GameParam.CurrentTutorialState == GameParam.TutorialState.SUSPEND_GAME_TEXT)
        {
            UIManager.IsActive = false;

            TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
                                                       delegate
            {
                if (SceneManager.Instance != null)
                    SceneManager.Instance.ExitCurrentScene();
            });


        }

        if (SoundManager.Instance != null)
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
    }


    /// <summary>
    /// Next page with wrap-around. Past the last page the items tab returns to page 1, never page
    /// 0, and the themes tab returns to page 0.
    /// </summary>
    private void _OnNextButtonPress()
    {
        if (m_currentPageIndex >= (MAX_PAGES - 1))
        {
            if (m_currTab == TabTypes.ITEMS)
                m_currentPageIndex = 0;
            else
                m_currentPageIndex = -1;
        }

        m_currentPageIndex++;

        _CheckForAnimationChange(m_currentPageIndex);

        _UpdateScreen();
    }

    /// <summary>
    /// Previous page with wrap-around. From items page 1 or themes page 0 it jumps to the last
    /// page, MAX_PAGES - 1.
    /// </summary>
    private void _OnPrevButtonPress()
    {
        if ((m_currTab == TabTypes.ITEMS && m_currentPageIndex <= 1) ||
            (m_currTab == TabTypes.THEMES && m_currentPageIndex <= 0))
        {
            m_currentPageIndex = MAX_PAGES;
        }

        m_currentPageIndex--;

        _CheckForAnimationChange(m_currentPageIndex);

        _UpdateScreen();
    }

    /// <summary>
    /// Scroller callback. On the items tab, segment s maps to page s + 1, which keeps page 0 out of
    /// reach. The result is clamped to the page range.
    /// </summary>
    private void _OnGoToPage(int newPageIndex)
    {
        if (m_currTab == TabTypes.ITEMS)
            newPageIndex++;

        m_currentPageIndex = Mathf.Clamp(newPageIndex, 0, MAX_PAGES - 1);
        _CheckForAnimationChange(m_currentPageIndex);
        _UpdateScreen();
    }

    /// <summary>
    /// Acts only in the WAIT_SWIPE_TO_TEA tutorial step. It moves the finger to the left arrow when
    /// the page is past the tea page, to the right arrow when it is before, and bobs it over the
    /// tea tile when on it. Each branch deletes the other pointers and keeps an existing one of its
    /// own kind instead of restarting it.
    /// </summary>
    private void _CheckForAnimationChange(int currentPage)
    {
        if (GameParam.CurrentTutorialState != GameParam.TutorialState.WAIT_SWIPE_TO_TEA)
        {
            return;
        }

        GameObject fingerObj = GameScene.Instance.FingerObj;

        if (m_tutSVGrend == null)
        {
            m_tutSVGrend = fingerObj.GetComponent<SVGRenderer>();
        }

        if (fingerObj == null || m_tutSVGrend == null)
        {
            return;
        }

        if (m_blackScreenAnim != null)
        {
            m_blackScreenAnim.Finish(true);
            m_blackScreenAnim = null;
        }

        fingerObj.transform.parent = null;

        // 17 is the tutorial item's position in s_itemOrderTut. With buffer 2, floor(19 / 9) = 2,
        // the page that holds combined index 25.
        int teaPage = Mathf.FloorToInt((m_buffer + 17) / 9f);

        if (currentPage > teaPage)
        {
            if (m_rightAnimation != null)
            {
                m_rightAnimation.Delete();
                m_rightAnimation = null;
            }

            if (m_selectAnimation != null)
            {
                m_selectAnimation.Delete();
                m_selectAnimation = null;
            }

            if (m_leftAnimation != null)
            {
                return;
            }

            fingerObj.transform.position = m_leftWorldPos;
            fingerObj.transform.parent = m_leftButtonTrans;
            m_leftAnimation = AnimationLib.FlickerColorAlpha(m_tutSVGrend);
            m_blackScreenAnim = AnimationLib.BlackScreenHighlight(m_leftButtonTrans.gameObject);
        }
        else if (currentPage < teaPage)
        {
            if (m_selectAnimation != null)
            {
                m_selectAnimation.Delete();
                m_selectAnimation = null;
            }
            if (m_leftAnimation != null)
            {
                m_leftAnimation.Delete();
                m_leftAnimation = null;
            }
            if (m_rightAnimation != null)
            {
                return;
            }

            fingerObj.transform.position = m_rightWorldPos;
            fingerObj.transform.parent = m_rightButtonTrans;
            m_rightAnimation = AnimationLib.FlickerColorAlpha(m_tutSVGrend);
            m_blackScreenAnim = AnimationLib.BlackScreenHighlight(m_rightButtonTrans.gameObject);
        }
        else
        {
            m_tutSVGrend.color = Color.white;

            if (m_rightAnimation != null)
            {
                m_rightAnimation.Delete();
                m_rightAnimation = null;
            }

            if (m_leftAnimation != null)
            {
                m_leftAnimation.Delete();
                m_leftAnimation = null;
            }

            if (m_selectAnimation != null)
            {
                return;
            }

            //place arrow on tea
            Transform itemTrans = m_imageObjs[(6 + m_buffer) % 9].m_root;

            Vector3 temp = itemTrans.position;
            Vector3 temp2 = temp;
            temp2.y -= 15f;
            // The finger bobs 15 units down from the tile's position and back over one second.
            m_selectAnimation = AnimationLib.PingPongWorldPosGameObject(fingerObj, temp, temp2, 1f);

            fingerObj.transform.parent = itemTrans;

            m_blackScreenAnim = AnimationLib.BlackScreenHighlight(itemTrans.gameObject);
        }
    }

    /// <summary>
    /// Full redraw: page label, the tiles of the current tab without resetting the page or
    /// selection, then the counters.
    /// </summary>
    private void _UpdateScreen()
    {
        _UpdatePageNumber(m_currentPageIndex + 1);

        _PopulateImages(m_currTab, false);
        _UpdateCounts();
    }

    /// <summary>
    /// Takes the one-based page number. The scroller gets the zero-based page on the items tab and
    /// the one-based number on the themes tab. The label reads number/MAX_PAGES, so items page 1
    /// with 10 pages shows 2/10.
    /// </summary>
    private void _UpdatePageNumber(int newNumber)
    {
        if (m_scrollButton != null)
        {
            if (m_currTab == TabTypes.ITEMS)
            {
                m_scrollButton.CurrentSegment = newNumber - 1;
            }
            else if (m_currTab == TabTypes.THEMES)
            {
                m_scrollButton.CurrentSegment = newNumber;
            }
        }

        if (m_pageText == null)
        {
            return;
        }

        m_pageText.text = newNumber.ToString() + "/" + MAX_PAGES.ToString();
    }

    /// <summary>
    /// Clamps coins and gems to 0..MAX and animates from the last shown value to the new one,
    /// except on the first call, which writes directly. An unchanged value is left alone. Public so
    /// IAPPopupScene can refresh it after a purchase.
    /// </summary>
    public void _UpdateCounts(bool isFirst = false)
    {
        {
            if (m_coinText != null)
            {
                int newVal =
                    Mathf.Clamp((int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins), 0, GameParam.MAX_COINS);

                if (newVal != m_oldCoins && !isFirst)
                {
                    AnimationLib.CountAnimation(m_coinText, m_oldCoins, newVal, 1f, string.Empty);
                }
                else if (newVal != m_oldCoins)
                {
                    m_coinText.text = newVal.ToString();
                }

                m_oldCoins = newVal;
            }
        }

        {
            if (m_gemText != null)
            {
                int newVal =
                    Mathf.Clamp((int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems), 0, GameParam.MAX_GEMS);

                if (newVal != m_oldGems && !isFirst)
                {
                    AnimationLib.CountAnimation(m_gemText, m_oldGems, newVal, 1f, string.Empty);
                }
                else if (newVal != m_oldGems)
                {
                    m_gemText.text = newVal.ToString();
                }

                m_oldGems = newVal;
            }
        }

        if (GameManager.Instance != null)
        {
            // Whenever the game manager exists, the sales button's parent is hidden and the IAP
            // button moves to a fixed position.
            m_salesNotifObj.transform.parent.gameObject.SetActive(false);

            if (m_iapTrans != null)
            {
                m_iapTrans.localPosition = new Vector3(-91.71f, 65.94f, 0f);
            }
        }
    }

    /// <summary>
    /// Switches to the given tab or redraws the current one. willChangePage true clears the
    /// selection and moves to the tab's first page, whose number it shows. During the tutorial only the decor tab press is
    /// accepted. At other tutorial steps, any call that would change the page is ignored.
    /// </summary>
    private void _PopulateImages(TabTypes newTab, bool willChangePage = true)
    {
        if (DataManager.Instance != null && 
            !(bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial) &&
            GameParam.CurrentTutorialState != GameParam.TutorialState.NONE)
        {
            if (GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_PRESS_ITEM_TAB)
            {
                if (newTab != TabTypes.ITEMS)
                {
                    return;
                }

                // Pressing the decor tab at WAIT_PRESS_ITEM_TAB starts the swipe step and moves
                // the highlight to the right arrow.
                GameParam.CurrentTutorialState = GameParam.TutorialState.WAIT_SWIPE_TO_TEA;
                _CheckForAnimationChange(m_currentPageIndex);

                if (m_blackScreenAnim != null)
                {
                    m_blackScreenAnim.Finish(true);
                    m_blackScreenAnim = null;
                }

                m_blackScreenAnim = AnimationLib.BlackScreenHighlight(m_rightButtonTrans.gameObject);
            }
            else
            {
                if (willChangePage)
                    return;
            }
        }
                              

        if (willChangePage)
            m_currentSelectedIndex = -1;

        // Resets every tab to unselected and shows the navigation. The chosen tab below then marks
        // itself selected and hides what it does not use.
        m_coffeeButton.IsEnabled = true;
        m_decorButton.IsEnabled = true;
        m_themeButton.IsEnabled = true;

        m_coffeeIconTrans.localScale = Vector3.one;
        m_decorIconTrans.localScale = Vector3.one;
        m_themeIconTrans.localScale = Vector3.one;

        m_coffeeRend.color = m_unselectedTabColor;
        m_decorRend.color = m_unselectedTabColor;
        m_themeRend.color = m_unselectedTabColor;

        m_coffeeButton.SetUnpressedSprite();
        m_decorButton.SetUnpressedSprite();
        m_themeButton.SetUnpressedSprite();

        UtilityLib.SafeSetActive(m_leftButtonTrans, true);
        UtilityLib.SafeSetActive(m_rightButtonTrans, true);
        UtilityLib.SafeSetActive(m_scrollBGTrans, true);
        UtilityLib.SafeSetActive(m_scrollButton.transform, true);

        m_currTab = newTab;

        bool isTheme = newTab == TabTypes.THEMES;

        UtilityLib.SafeSetActive(m_imageObjRoot, !isTheme);
        UtilityLib.SafeSetActive(m_themeObjRoot, isTheme);
        UtilityLib.SafeSetActive(m_themeLockObj, isTheme && m_isThemeLocked);
        m_tabRoot.localPosition = Vector3.zero;
        UtilityLib.SafeSetActive(m_filterRoot, false);

        switch (m_currTab)
        {
            case TabTypes.COFFEE:
                {
                    UtilityLib.SafeSetActive(m_leftButtonTrans, false);
                    UtilityLib.SafeSetActive(m_rightButtonTrans, false);
                    UtilityLib.SafeSetActive(m_scrollBGTrans, false);
                    UtilityLib.SafeSetActive(m_scrollButton.transform, false);

                    m_coffeeIconTrans.localScale = Vector3.one * 1.1f;
                    m_coffeeRend.color = Color.white;
                    m_coffeeButton.IsEnabled = false;
                    m_coffeeButton.SetPressedSprite();
                    m_coffeeButton.ChangeSVG(m_embossedButtonSVG);
                    // The coffee tab shows only page 0, with the scroller reduced to one segment.
                    m_scrollButton.Segments = 1;
                    m_scrollButton.CurrentSegment = 1;
                    m_currentPageIndex = 0;
                    _OnTabButtonPress(true);
                }
                break;
            case TabTypes.ITEMS:
                {
                    UtilityLib.SafeSetActive(m_filterRoot, true);
                    _UpdateFilterObjs();

                    // Recomputed here because a filter change may have changed the list length.
                    if (GameParam.IsConversionAvailable)
                        m_buffer = 2;

                    MAX_PAGES = Mathf.CeilToInt((s_itemOrder.Length + m_buffer + 7) / ((float)MAX_ITEMS_PER_PAGE));

                    m_decorIconTrans.localScale = Vector3.one * 1.1f;
                    m_decorRend.color = Color.white;
                    m_decorButton.IsEnabled = false;
                    m_decorButton.SetPressedSprite();
                    m_decorButton.ChangeSVG(m_embossedButtonSVG);
                    // Page 0 belongs to the coffee tab, so the items scroller has one segment
                    // fewer than MAX_PAGES.
                    m_scrollButton.Segments = MAX_PAGES - 1;

                    if (willChangePage)
                    {
                        m_scrollButton.CurrentSegment = 1;
                        m_currentPageIndex = 1;
                    }

                    _OnTabButtonPress(false);
                }
                break;
            case TabTypes.THEMES:
                {
                    UtilityLib.SafeSetActive(m_leftButtonTrans, !m_isThemeLocked);
                    UtilityLib.SafeSetActive(m_rightButtonTrans, !m_isThemeLocked);
                    UtilityLib.SafeSetActive(m_scrollBGTrans, !m_isThemeLocked);
                    UtilityLib.SafeSetActive(m_scrollButton.transform, !m_isThemeLocked);

                    m_themeIconTrans.localScale = Vector3.one * 1.1f;
                    m_themeRend.color = Color.white;

                    // Theme pages hold four slots, and the extension adds one more slot, so a
                    // theme count of 11 gives ceil(12 / 4) = 3 pages.
                    if (IS_2ND_EXTENSION_AVAILABLE)
                        MAX_PAGES = Mathf.CeilToInt(((float)(GameConst.kThemeMaxNum + 1) / 4f));
                    else
                        MAX_PAGES = Mathf.CeilToInt(((float)GameConst.kThemeMaxNum / 4f));

                    m_themeButton.IsEnabled = false;
                    m_themeButton.SetPressedSprite();
                    m_themeButton.ChangeSVG(m_embossedButtonSVG);
                    m_scrollButton.Segments = MAX_PAGES;

                    if (willChangePage)
                    {
                        m_currentPageIndex = 0;
                        m_scrollButton.CurrentSegment = 1;
                    }

                    _OnThemeTabButtonPress();
                }
                break;
            default:
                break;
        }

        if (willChangePage)
            _UpdatePageNumber(m_currentPageIndex + 1);
    }

    /// <summary>
    /// Fills the four theme tiles for the current page, with slot indices counted as in
    /// _OnBuyThemeButtonPress. Slot -1 is drawn as the extension: 500 gems, owned when
    /// HAS_UPGRADED_CAFE_2 is 1. Other slots come from the theme tables, and their name and price
    /// are set only when the index lies inside those arrays.
    /// </summary>
    private void _OnThemeTabButtonPress()
    {
        if (m_themeObjs == null || DataManager.Instance == null)
        {
            return;
        }

        if (m_firstPageObj != null)
        {
            m_firstPageObj.SetActive(false);
        }
        
        if (m_selectedObj != null)
            m_selectedObj.SetActive(false);

        for (int ii = 0; ii < m_themeObjs.Length; ii++)
        {
            int index = (m_currentPageIndex * 4) + ii;

            if (IS_2ND_EXTENSION_AVAILABLE)
                --index;

            // Slots 29 and above are hidden, and slot 28 is also hidden while DaysLeftWhiteDay is
            // 0 or more.
            m_themeObjs[ii].SetActive(index < 29);

            if (index + 1 == 29 && GameParam.DaysLeftWhiteDay >= 0)
            {
                m_themeObjs[ii].SetActive(false);
            }

            if (index == m_currentSelectedIndex)
            {
                m_themeObjs[ii].SetFrameSprite(ResourceLoader.GetResource(SVGAssetID.ShopFramePressed));

                if (m_selectedObj != null)
                    m_selectedObj.SetActive(true);
            }
            else
            {
                m_themeObjs[ii].SetFrameSprite(ResourceLoader.GetResource(SVGAssetID.ShopFrame));
            }

            if (index < 0)
            {
                bool isOwned = DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.HAS_UPGRADED_CAFE_2) == 1;

                if (m_selectedObj != null)
                {
                    m_selectedUIObj.SetIsOwned(isOwned);
                    m_selectedUIObj.SetIconSprite(ResourceLoader.GetResource(SVGAssetID.IconGem));
                    m_selectedUIObj.SetBitmapSprite(null, 0.7f);
                    m_selectedUIObj.SetName(Translator.Translate(Translator.WordType.EXTRA160));
                    m_selectedUIObj.SetCost(500);
                }

                m_themeObjs[ii].SetSprite(null);
                m_themeObjs[ii].SetExtensionActive(true);
                m_themeObjs[ii].SetIsOwned(isOwned, false);
                m_themeObjs[ii].SetNewActive(false);
                m_themeObjs[ii].SetIconSprite(ResourceLoader.GetResource(SVGAssetID.IconGem));
                m_themeObjs[ii].SetCost(500);
            }
            else
            {
                bool isOwned = DataManager.Instance.IsThemeBought(index);

                if (index == m_currentSelectedIndex  && 
                    m_selectedUIObj != null)
                {
                    if (index < Translator.CAFE_THEME_NAMES.Length)
                        m_selectedUIObj.SetName(Translator.CAFE_THEME_NAMES[index]);
                    
                    if (index < GameDatabase.CAFE_THEME_PRICES.Length)
                        m_selectedUIObj.SetCost(GameDatabase.CAFE_THEME_PRICES[index]);
                    
                    m_selectedUIObj.SetIsOwned(isOwned);
                    m_selectedUIObj.SetIconSprite(ResourceLoader.GetResource(SVGAssetID.IconGem));
                    m_selectedUIObj.SetBitmapSprite(null, 0.7f);
                }

                m_themeObjs[ii].SetExtensionActive(false);
                m_themeObjs[ii].SetSprite(ThemeScene.GetCafePreview(index));
                m_themeObjs[ii].SetIsOwned(isOwned, false);
                m_themeObjs[ii].SetNewActive(ThemeScene.IsThemeNew(index));
                m_themeObjs[ii].SetIconSprite(ResourceLoader.GetResource(SVGAssetID.IconGem));

                if (index < GameDatabase.CAFE_THEME_PRICES.Length)
                    m_themeObjs[ii].SetCost(GameDatabase.CAFE_THEME_PRICES[index]);
            }
        }

        // The "nothing selected" panel shows exactly when the selection panel does not.
        if (m_selectedObj != null && m_noSelectedObj != null)
            m_noSelectedObj.SetActive(!m_selectedObj.activeInHierarchy);
    }

    /// <summary>
    /// Fills the nine tiles for the coffee or items layout. Each tile's combined index p * 9 + ii -
    /// 1 decides what it shows: below m_buffer a conversion, below 6 + m_buffer a coffee, else the
    /// item at s_itemOrder[index - 6 - m_buffer]. Items past the end of the list are hidden, which
    /// leaves gaps on a short last page.
    /// </summary>
    private void _OnTabButtonPress(bool isCoffee)
    {
        if (m_imageObjs == null || DataManager.Instance == null)
        {
            return;
        }

        if (m_firstPageObj != null)
        {
            m_firstPageObj.SetActive(m_currentPageIndex == 0);
        }
        
        if (m_selectedObj != null)
            m_selectedObj.SetActive(false);

        for (int ii = 0; ii < m_imageObjs.Length; ii++)
        {
            m_imageObjs[ii].SetActive(true);

            int index = (m_currentPageIndex * MAX_ITEMS_PER_PAGE) + ii - 1;

            if (index == m_currentSelectedIndex)
            {
                m_imageObjs[ii].SetFrameSprite(ResourceLoader.GetResource(SVGAssetID.ShopFramePressed));
            }
            else
            {
                m_imageObjs[ii].SetFrameSprite(ResourceLoader.GetResource(SVGAssetID.ShopFrame));
            }

            if (index < (6 + m_buffer))
            {
                
                // With buffer 2, index 0 is the coins-to-gems trade and index 1 the gems-to-coins
                // trade; index -1 on page 0 is hidden.
                if (index < m_buffer && GameParam.IsConversionAvailable)
                {
                    m_imageObjs[ii].SetIsOwned(false);
                    m_imageObjs[ii].SetBigActive(false);
                    m_imageObjs[ii].SetNewActive(false);

                    if (index == 0)
                    {
                        m_imageObjs[ii].SetName("20 " + Translator.Translate(Translator.WordType.GEMS));
                        m_imageObjs[ii].SetCost(1000);
                        m_imageObjs[ii].SetIconSprite(ResourceLoader.GetResource(SVGAssetID.IconCoin));
                        m_imageObjs[ii].SetSprite(ResourceLoader.GetResource(SVGAssetID.ShopExchangeGem), 1f);
                    }
                    else if (index == 1)
                    {
                        m_imageObjs[ii].SetName("500 " + Translator.Translate(Translator.WordType.COINS));
                        m_imageObjs[ii].SetCost(15);
                        m_imageObjs[ii].SetIconSprite(ResourceLoader.GetResource(SVGAssetID.IconGem));
                        m_imageObjs[ii].SetSprite(ResourceLoader.GetResource(SVGAssetID.ShopExchangeCoin), 1f);
                    }
                    else
                    {
                        m_imageObjs[ii].SetActive(false);
                    }
                }
                else
                {
                    Coffee toBuy = GameManager.Instance.GetCafe.CoffeeList[index + 1 - m_buffer];

                    // Page-0 coffees from tiles 5, 6 and 7 are drawn on tiles 6, 7 and 5. With
                    // buffer 2 those tiles show CoffeeList 5, 3 and 4, and ShopConfirmPopupScene
                    // applies the matching remap when opening one. Frames still use ii while the
                    // content uses actualIndex.
                    int actualIndex = ii;

                    if (actualIndex == 5)
                        actualIndex = 6;
                    else if (actualIndex == 6)
                        actualIndex = 7;
                    else if (actualIndex == 7)
                        actualIndex = 5;

                    m_imageObjs[actualIndex].SetName(toBuy.CoffeeName);
                    m_imageObjs[actualIndex].SetCost((int)toBuy.Cost);
                    m_imageObjs[actualIndex].SetIsOwned(false);
                    m_imageObjs[actualIndex].SetBigActive(false);
                    m_imageObjs[actualIndex].SetNewActive(false);

                    if (toBuy.Currency == Coffee.CurrencyType.COIN)
                    {
                        m_imageObjs[actualIndex].SetIconSprite(ResourceLoader.GetResource(SVGAssetID.IconCoin));
                    }
                    else
                    {
                        m_imageObjs[actualIndex].SetIconSprite(ResourceLoader.GetResource(SVGAssetID.IconGem));
                    }

                    m_imageObjs[actualIndex].SetBitmapSprite(toBuy.GetSprite, m_itemScales[index + 1 - m_buffer]);

                    // The selection check uses the drawn tile's own index, actualIndex - 1, which
                    // is the combined index on page 0.
                    if (actualIndex - 1 == m_currentSelectedIndex)
                    {
                        if (m_selectedObj != null)
                            m_selectedObj.SetActive(true);

                        if (m_selectedUIObj != null)
                        {
                            m_selectedUIObj.SetName(toBuy.CoffeeName);
                            m_selectedUIObj.SetCost((int)toBuy.Cost);
                            m_selectedUIObj.SetIsOwned(false);

                            if (toBuy.Currency == Coffee.CurrencyType.COIN)
                            {
                                m_selectedUIObj.SetIconSprite(ResourceLoader.GetResource(SVGAssetID.IconCoin));
                            }
                            else
                            {
                                m_selectedUIObj.SetIconSprite(ResourceLoader.GetResource(SVGAssetID.IconGem));
                            } 

                            m_selectedUIObj.SetBitmapSprite(toBuy.GetSprite, m_itemScales[index + 1 - m_buffer]);
                        }
                    }
                }
            }
            else
            {
                // Items start after the conversion and coffee slots: with buffer 2, index 8 (page
                // 1, tile 0) is order position 0.
                int realIndex = index - 7 + 1 - m_buffer;

               if (realIndex >= GameManager.Instance.GetCafe.ItemList.Count ||
                   realIndex >= ShopScene.s_itemOrder.Length)
               {
                    m_imageObjs[ii].SetActive(false);
               }
               else
               {
                   m_imageObjs[ii].SetActive(true);

                   Item toBuy = GameManager.Instance.GetCafe.ItemList[ShopScene.s_itemOrder[realIndex]];
                   m_imageObjs[ii].SetName(toBuy.ItemName);
                   m_imageObjs[ii].SetCost(toBuy.ItemCost);
                   m_imageObjs[ii].SetIsOwned(toBuy.IsUnlocked);
                   m_imageObjs[ii].SetBigActive(toBuy.ItemSize == 2);
                   // The new badge is forced on under the NEW, COIN_NEW and GEM_NEW filters;
                   // otherwise it follows IsNew.
                   m_imageObjs[ii].SetNewActive(s_currentFilter == GameParam.FilterTypes.NEW || s_currentFilter == GameParam.FilterTypes.COIN_NEW || s_currentFilter == GameParam.FilterTypes.GEM_NEW || toBuy.IsNew);

                if (toBuy.Currency == Item.CurrencyType.COIN)
                    {
                        m_imageObjs[ii].SetIconSprite(ResourceLoader.GetResource(SVGAssetID.IconCoin));
                    }
                    else
                    {
                        m_imageObjs[ii].SetIconSprite(ResourceLoader.GetResource(SVGAssetID.IconGem));
                    }

                    // The same order position as realIndex; its scale entry sits 7 past the
                    // ItemList index.
                    m_imageObjs[ii].SetBitmapSprite(toBuy.GetSprite, m_itemScales[(ShopScene.s_itemOrder[index + 1 - m_buffer - 7] + 7)]);

                    if (index == m_currentSelectedIndex)
                    {
                        if (m_selectedObj != null)
                            m_selectedObj.SetActive(true);

                        if (m_selectedUIObj != null)
                        {
                            m_selectedUIObj.SetName(toBuy.ItemName);
                            m_selectedUIObj.SetCost(toBuy.ItemCost);
                            m_selectedUIObj.SetIsOwned(toBuy.IsUnlocked);

                            if (toBuy.Currency == Item.CurrencyType.COIN)
                            {
                                m_selectedUIObj.SetIconSprite(ResourceLoader.GetResource(SVGAssetID.IconCoin));
                            }
                            else
                            {
                                m_selectedUIObj.SetIconSprite(ResourceLoader.GetResource(SVGAssetID.IconGem));
                            }

                            m_selectedUIObj.SetBitmapSprite(toBuy.GetSprite, m_itemScales[(ShopScene.s_itemOrder[index + 1 - m_buffer - 7] + 7)]);
                        }
                    }
                }
            }
        }

        if (m_selectedObj != null && m_noSelectedObj != null)
            m_noSelectedObj.SetActive(!m_selectedObj.activeInHierarchy);
    }

    /// <summary>
    /// A press that leaves the filter unchanged does nothing. Otherwise the items tab redraws from
    /// page 1 with the selection cleared.
    /// </summary>
    private void _OnFilterChange(GameParam.FilterTypes newFilter)
    {
        if (newFilter == s_currentFilter)
            return;

        s_currentFilter = newFilter;

        _PopulateImages(TabTypes.ITEMS);
    }

    /// <summary>
    /// Blocked until the tutorial is done. It fades out, hides the shop root (which _UnpauseScene
    /// shows again) and opens the sales screen.
    /// </summary>
    private void _OnSalesButtonPress()
    {
        if (DataManager.Instance != null &&
            !(bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial))
        {
            return;
        }

        UIManager.IsActive = false;

        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
                                                   delegate
        {
            Root.SetActive(false);

            if (SceneManager.Instance != null)
                SceneManager.Instance.SetCurrentSceneChild<SalesScene>();
        });
    }

    /// <summary>
    /// Blocked until the tutorial is done. It turns input off and opens the gem popup as a child
    /// scene.
    /// </summary>
    private void _OnIAPButtonPress()
    {
        if (DataManager.Instance != null &&
            !(bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial))
        {
            return;
        }

        if (SceneManager.Instance != null)
        {
            UIManager.IsActive = false;
            SceneManager.Instance.SetCurrentSceneChild<IAPPopupScene>(m_iapPopObj);
        }
    }

    /// <summary>
    /// Blocked until the tutorial is done. It fades out, hides the shop root and opens the notes
    /// screen.
    /// </summary>
    private void _OnNotesButtonPress()
    {
        if (DataManager.Instance != null &&
            !(bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial))
        {
            return;
        }

        UIManager.IsActive = false;

        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
                                                   delegate
        {
            Root.SetActive(false);

            if (SceneManager.Instance != null)
                SceneManager.Instance.SetCurrentSceneChild<NotesScene>();
        });
    }

    /// <summary>
    /// Toggles the "new" part of the filter: ALL and NEW swap, COIN and COIN_NEW swap, GEM and
    /// GEM_NEW swap. COIN_GEM becomes NEW, ALL_COIN becomes COIN and ALL_GEM becomes GEM.
    /// </summary>
    private void _OnNewFilterButtonPress()
    {
        GameParam.FilterTypes newFilter = s_currentFilter;

        switch (s_currentFilter)
        {
            case GameParam.FilterTypes.ALL:
                newFilter = GameParam.FilterTypes.NEW;
                break;
            case GameParam.FilterTypes.COIN:
                newFilter = GameParam.FilterTypes.COIN_NEW;
                break;
            case GameParam.FilterTypes.COIN_GEM:
                newFilter = GameParam.FilterTypes.NEW;
                break;
            case GameParam.FilterTypes.COIN_NEW:
                newFilter = GameParam.FilterTypes.COIN;
                break;
            case GameParam.FilterTypes.GEM:
                newFilter = GameParam.FilterTypes.GEM_NEW;
                break;
            case GameParam.FilterTypes.GEM_NEW:
                newFilter = GameParam.FilterTypes.GEM;
                break;
            case GameParam.FilterTypes.NEW:
                newFilter = GameParam.FilterTypes.ALL;
                break;
            case GameParam.FilterTypes.ALL_COIN:
                newFilter = GameParam.FilterTypes.COIN;
                break;
            case GameParam.FilterTypes.ALL_GEM:
                newFilter = GameParam.FilterTypes.GEM;
                break;
            default:
                break;
        }

        _OnFilterChange(newFilter);
    }

    /// <summary>
    /// Toggles the coin part: ALL goes to ALL_COIN, GEM and COIN_GEM swap, NEW and GEM_NEW swap,
    /// and ALL_COIN and ALL_GEM go to ALL. COIN and COIN_NEW have no case, so they stay as they are
    /// and this press makes no change.
    /// </summary>
    private void _OnCoinFilterButtonPress()
    {
        GameParam.FilterTypes newFilter = s_currentFilter;

        switch (s_currentFilter)
        {
            case GameParam.FilterTypes.ALL:
                newFilter = GameParam.FilterTypes.ALL_COIN;
                break;
            case GameParam.FilterTypes.COIN_GEM:
                newFilter = GameParam.FilterTypes.GEM;
                break;
            case GameParam.FilterTypes.GEM:
                newFilter = GameParam.FilterTypes.COIN_GEM;
                break;
            case GameParam.FilterTypes.GEM_NEW:
                newFilter = GameParam.FilterTypes.NEW;
                break;
            case GameParam.FilterTypes.NEW:
                newFilter = GameParam.FilterTypes.GEM_NEW;
                break;
            case GameParam.FilterTypes.ALL_GEM:
                newFilter = GameParam.FilterTypes.ALL;
                break;
            case GameParam.FilterTypes.ALL_COIN:
                newFilter = GameParam.FilterTypes.ALL;
                break;
            default:
                break;
        }

        _OnFilterChange(newFilter);
    }

    /// <summary>
    /// Toggles the gem part: ALL goes to ALL_GEM, COIN and COIN_GEM swap, COIN_NEW and NEW swap,
    /// and ALL_COIN and ALL_GEM go to ALL. GEM and GEM_NEW have no case, so they stay as they are.
    /// </summary>
    private void _OnGemFilterButtonPress()
    {
        GameParam.FilterTypes newFilter = s_currentFilter;

        switch (s_currentFilter)
        {
            case GameParam.FilterTypes.ALL:
                newFilter = GameParam.FilterTypes.ALL_GEM;
                break;
            case GameParam.FilterTypes.COIN:
                newFilter = GameParam.FilterTypes.COIN_GEM;
                break;
            case GameParam.FilterTypes.COIN_GEM:
                newFilter = GameParam.FilterTypes.COIN;
                break;
            case GameParam.FilterTypes.COIN_NEW:
                newFilter = GameParam.FilterTypes.NEW;
                break;
            case GameParam.FilterTypes.NEW:
                newFilter = GameParam.FilterTypes.COIN_NEW;
                break;
            case GameParam.FilterTypes.ALL_COIN:
                newFilter = GameParam.FilterTypes.ALL;
                break;
            case GameParam.FilterTypes.ALL_GEM:
                newFilter = GameParam.FilterTypes.ALL;
                break;
            default:
                break;
        }

        _OnFilterChange(newFilter);
    }

    /// <summary>
    /// ALL_COIN and COIN_NEW swap, and ALL_GEM and GEM_NEW swap; every other state goes to ALL.
    /// </summary>
    private void _OnAllFilterButtonPress()
    {
        GameParam.FilterTypes newFilter = s_currentFilter;

        switch (s_currentFilter)
        {
            case GameParam.FilterTypes.ALL_COIN:
                newFilter = GameParam.FilterTypes.COIN_NEW;
                break;
            case GameParam.FilterTypes.ALL_GEM:
                newFilter = GameParam.FilterTypes.GEM_NEW;
                break;
            case GameParam.FilterTypes.COIN_NEW:
                newFilter = GameParam.FilterTypes.ALL_COIN;
                break;
            case GameParam.FilterTypes.GEM_NEW:
                newFilter = GameParam.FilterTypes.ALL_GEM;
                break;
            default:
                newFilter = GameParam.FilterTypes.ALL;
                break;
        }

        _OnFilterChange(newFilter);
    }

    /// <summary>
    /// Clears all four highlights, then lights the buttons that make up the current filter. NEW
    /// lights new, coin and gem together; ALL_COIN lights all, coin and new.
    /// </summary>
    private void _UpdateFilterObjs()
    {
        UtilityLib.SafeSetActive(m_filterNewObj, false);
        UtilityLib.SafeSetActive(m_filterCoinObj, false);
        UtilityLib.SafeSetActive(m_filterGemObj, false);
        UtilityLib.SafeSetActive(m_filterAllObj, false);

        m_filterNewText.color = GameParam.TEXT_COLOR4;
        m_filterCoinText.color = GameParam.TEXT_COLOR4;
        m_filterGemText.color = GameParam.TEXT_COLOR4;
        m_filterAllText.color = GameParam.TEXT_COLOR4;

        switch (s_currentFilter)
        {
            case GameParam.FilterTypes.ALL:
                UtilityLib.SafeSetActive(m_filterAllObj, true);
                m_filterAllText.color = GameParam.TEXT_COLOR5;
                break;
            case GameParam.FilterTypes.COIN:
                UtilityLib.SafeSetActive(m_filterCoinObj, true);
                m_filterCoinText.color = GameParam.TEXT_COLOR5;
                break;
            case GameParam.FilterTypes.COIN_GEM:
                UtilityLib.SafeSetActive(m_filterCoinObj, true);
                UtilityLib.SafeSetActive(m_filterGemObj, true);
                m_filterCoinText.color = GameParam.TEXT_COLOR5;
                m_filterGemText.color = GameParam.TEXT_COLOR5;
                break;
            case GameParam.FilterTypes.COIN_NEW:
                UtilityLib.SafeSetActive(m_filterNewObj, true);
                UtilityLib.SafeSetActive(m_filterCoinObj, true);
                m_filterNewText.color = GameParam.TEXT_COLOR5;
                m_filterCoinText.color = GameParam.TEXT_COLOR5;
                break;
            case GameParam.FilterTypes.GEM:
                UtilityLib.SafeSetActive(m_filterGemObj, true);
                m_filterGemText.color = GameParam.TEXT_COLOR5;
                break;
            case GameParam.FilterTypes.GEM_NEW:
                UtilityLib.SafeSetActive(m_filterNewObj, true);
                UtilityLib.SafeSetActive(m_filterGemObj, true);
                m_filterGemText.color = GameParam.TEXT_COLOR5;
                m_filterNewText.color = GameParam.TEXT_COLOR5;
                break;
            case GameParam.FilterTypes.NEW:
                UtilityLib.SafeSetActive(m_filterNewObj, true);
                UtilityLib.SafeSetActive(m_filterCoinObj, true);
                UtilityLib.SafeSetActive(m_filterGemObj, true);
                m_filterGemText.color = GameParam.TEXT_COLOR5;
                m_filterNewText.color = GameParam.TEXT_COLOR5;
                m_filterCoinText.color = GameParam.TEXT_COLOR5;
                break;
            case GameParam.FilterTypes.ALL_COIN:
                UtilityLib.SafeSetActive(m_filterAllObj, true);
                UtilityLib.SafeSetActive(m_filterCoinObj, true);
                UtilityLib.SafeSetActive(m_filterNewObj, true);
                m_filterCoinText.color = GameParam.TEXT_COLOR5;
                m_filterAllText.color = GameParam.TEXT_COLOR5;
                m_filterNewText.color = GameParam.TEXT_COLOR5;
                break;
            case GameParam.FilterTypes.ALL_GEM:
                UtilityLib.SafeSetActive(m_filterAllObj, true);
                UtilityLib.SafeSetActive(m_filterGemObj, true);
                UtilityLib.SafeSetActive(m_filterNewObj, true);
                m_filterGemText.color = GameParam.TEXT_COLOR5;
                m_filterAllText.color = GameParam.TEXT_COLOR5;
                m_filterNewText.color = GameParam.TEXT_COLOR5;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Wrapper over one tile's child renderers and texts, found by name. Missing children are
    /// skipped, and their setters then do nothing. A tile has an SVG image (spriteObj) and a bitmap
    /// image (spriteObj2), and the sprite setters show one and hide the other.
    /// </summary>
    private class ImageUIObj
    {
        private SVGRenderer m_sRend;

        private SpriteRenderer m_sRend2;

        private SVGRenderer m_iconRend;

        private SVGRenderer m_frameRend;

        private GameObject m_highlightObj;
        private GameObject m_isOwnedObj;

        private List<TextMeshPro> m_tmpList = new List<TextMeshPro>();
        private TextMeshPro m_nameMesh;
        private TextMeshPro m_costMesh;
        public Transform m_root;

        private int m_index = -1;

        private GameObject m_bigObj;
        private GameObject m_newObj;

        /// <summary>
        /// A null root leaves the wrapper empty, and every setter then does nothing. Otherwise it
        /// translates the big, new and owned badge texts once, then clears the tile.
        /// </summary>
        public ImageUIObj(Transform root, int index)
        {
            if (root == null)
            {
                return;
            }

            m_index = index;

            m_root = root;

            Transform sTrans = root.FindChild("spriteObj");

            if (sTrans != null)
            {
                m_sRend = sTrans.GetComponent<SVGRenderer>();
            }

            {
                Transform bigTrans = root.FindChild("big");

                if (bigTrans != null)
                {
                    m_bigObj = bigTrans.gameObject;
                    UtilityLib.ChangeText(bigTrans.FindChild("text"), Translator.Translate(Translator.WordType.EXTRA131));
                }

                Transform newTrans = root.FindChild("new");
                if (newTrans != null)
                {
                    m_newObj = newTrans.gameObject;
                    UtilityLib.ChangeText(newTrans.FindChild("text"), Translator.Translate(Translator.WordType.EXTRA133));
                }
            }

            sTrans = root.FindChild("spriteObj2");

            if (sTrans != null)
            {
                m_sRend2 = sTrans.GetComponent<SpriteRenderer>();
            }

            sTrans = root.FindChild("owned");

            if (sTrans != null)
            {
                m_isOwnedObj = sTrans.gameObject;
                UtilityLib.ChangeText(sTrans.FindChild("text"), Translator.Translate(Translator.WordType.EXTRA132));
            }

            sTrans = root.FindChild("name");

            if (sTrans != null)
            {
                m_nameMesh = sTrans.GetComponent<TextMeshPro>();
                m_tmpList.Add(m_nameMesh);
            }

            sTrans = root.FindChild("cost");

            if (sTrans != null)
            {
                m_costMesh = sTrans.GetComponent<TextMeshPro>();
                m_tmpList.Add(m_costMesh);
            }

            sTrans = root.FindChild("highlight");

            if (sTrans != null)
            {
                m_highlightObj = sTrans.gameObject;
                m_highlightObj.SetActive(false);
            }

            sTrans = root.FindChild("icon");

            if (sTrans != null)
            {
                m_iconRend = sTrans.GetComponent<SVGRenderer>();
            }

            // The frame renderer sits on the root itself, so SetActive hides or shows the whole
            // tile.
            m_frameRend = root.GetComponent<SVGRenderer>();
            ResetAll();
        }

        /// <summary>
        /// Returns without changes unless the cost, highlight, owned and name children all exist.
        /// Otherwise it hides the highlight and the owned badge and, by default, clears the SVG
        /// image.
        /// </summary>
        public void ResetAll(bool isSpriteIncluded = true)
        {
            if (UtilityLib.CheckIfOneIsNull(m_costMesh, m_highlightObj, m_isOwnedObj, m_nameMesh))
            {
                return;
            }

            if (isSpriteIncluded && m_sRend != null)
            {
                m_sRend.vectorGraphics = null;
            }

            m_highlightObj.SetActive(false);
            m_isOwnedObj.SetActive(false);
        }

        public int GetIndex()
        {
            return m_index;
        }

        public void SetBigActive(bool isActive)
        {
            if (m_bigObj != null)
                m_bigObj.SetActive(isActive);
        }

        public void SetNewActive(bool isActive)
        {
            if (m_newObj != null)
                m_newObj.SetActive(isActive);
        }

        public void SetActive(bool isActive)
        {
            if (m_frameRend != null)
                m_frameRend.gameObject.SetActive(isActive);
        }
        
        public void SetFrameSprite(SVGAsset t)
        {
            if (m_frameRend != null)
                m_frameRend.vectorGraphics = t;
        }

        public void SetCost(int cost)
        {
            if (m_costMesh != null)
                m_costMesh.text = cost.ToString();
        }

        public void SetName(string name)
        {
            if (m_nameMesh != null)
                m_nameMesh.text = name;
        }

        public void SetIsOwned(bool isOwned)
        {
            if (m_isOwnedObj != null)
                m_isOwnedObj.SetActive(isOwned);
        }

        public void SetHighlightActive(bool isActive)
        {
            if (m_highlightObj != null)
                m_highlightObj.SetActive(isActive);
        }

        public void SetIconSprite(SVGAsset t)
        {
            if (m_iconRend != null)
                m_iconRend.vectorGraphics = t;
        }

        /// <summary>
        /// Shows the SVG image at the given scale and clears and hides the bitmap, but only when
        /// the SVG renderer exists.
        /// </summary>
        public void SetSprite(SVGAsset t, float scale = 0.7f)
        {
            if (m_sRend != null)
            {
                m_sRend.gameObject.SetActive(true);
                m_sRend.vectorGraphics = t;
                m_sRend.transform.localScale = Vector3.one * scale;

                if (m_sRend2 != null)
                {
                    m_sRend2.sprite = null;
                    m_sRend2.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Keeps the bitmap's current scale. A one-argument call binds to this overload rather than
        /// to the one with a default scale.
        /// </summary>
        public void SetBitmapSprite(Sprite s)
        {
            if (m_sRend2 != null)
            {
                m_sRend2.gameObject.SetActive(true);
                m_sRend2.sprite = s;

                if (m_sRend != null)
                    m_sRend.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Shows the bitmap at the given scale and hides the SVG image; without a bitmap renderer
        /// it does nothing.
        /// </summary>
        public void SetBitmapSprite(Sprite s, float scale = 0.7f)
        {
            if (m_sRend2 != null)
            {
                m_sRend2.gameObject.SetActive(true);
                m_sRend2.sprite = s;
                m_sRend2.transform.localScale = Vector3.one * scale;

                if (m_sRend != null)
                    m_sRend.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Debug helper. It logs the ItemList indices of new gem items in rising cost, then an
    /// error-level reminder about the tutorial item's position 17. Insertion keeps the list in
    /// falling cost: costs 30, 10, 20 build [30], [30, 10], [30, 20, 10], and the reverse prints
    /// 10, 20, 30.
    /// </summary>
    public static void _PrintSortedItems()
    {
        List<Item> items = GameManager.Instance.GetCafe.ItemList;
        List<Item> gemItems = new List<Item>();

        foreach (Item item in items)
        {
            if (item.Currency != Item.CurrencyType.GEM)
            {
                continue;
            }

            if (!item.IsNew)
            {
                continue;
            }

            int index = 0;

            foreach (Item temp in gemItems)
            {
                // Equal costs stop the scan, so a later item with the same cost is inserted before
                // the earlier one.
                if (item.ItemCost < temp.ItemCost)
                {
                    ++index;
                }
                else
                {
                    break;
                }
            }

            gemItems.Insert(index, item);
        }

        gemItems.Reverse();

        string print = string.Empty;

        foreach (Item item in gemItems)
        {
            print += item.ItemIndex + ",";
        }

        Debug.Log(print);
        Debug.LogError("Cute tea set must be index 17 because of tutorial");
    }
}
