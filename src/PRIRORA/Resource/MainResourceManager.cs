/*
 * Maps the Main pack's asset IDs to resource paths and keeps a cache of loaded objects for each
 * instance. It hands both to the ResourceManager base class through the protected Get...Dictionary
 * overrides. The path tables are static readonly references shared by every instance and filled
 * once by the static constructor; the caches belong to each instance and are created in the
 * instance constructor. The instance constructor also sets the start and end ID bounds for this
 * pack's prefabs, sprites and SVG assets. GetResourcePack reports Main, and _Destroy clears the
 * prefab, sprite and spritesheet caches and sets them to null.
 */
using System.Collections.Generic;

using UnityEngine;

using SVGImporter;

namespace PRIRORA.Resource
{
  // The class for Main scene and Main resource pack.
  public class MainResourceManager : ResourceManager
  {
    /// <summary>
    /// Maps prefab IDs to paths. Readonly fixes only the reference: the dictionary is handed out by
    /// GetPrefabPathDictionary and can still be changed, and a change would show in every instance.
    /// </summary>
    private static readonly Dictionary<PrefabID, string> s_prefabPathDictionary;
    /// <summary>
    /// Cache of loaded prefabs keyed by ID. Unlike the other caches it is public, so code outside
    /// the class can read or change it directly.
    /// </summary>
    public Dictionary<PrefabID, GameObject> m_prefabDictionary;
    
    /// <summary>
    /// The static constructor leaves this table empty, so no sprite paths are listed for the Main
    /// pack.
    /// </summary>
    private static readonly Dictionary<SpriteID, string> s_spritePathDictionary;
    /// <summary>
    /// Sprite cache for this instance, created in the constructor and cleared and set to null by
    /// _Destroy.
    /// </summary>
    private Dictionary<SpriteID, Sprite> m_spriteDictionary;
    
    /// <summary>
    /// Also left empty. Each entry of the matching cache holds a Sprite array rather than a single
    /// sprite.
    /// </summary>
    private static readonly Dictionary<SpritesheetID, string> s_spritesheetPathDictionary;
    private Dictionary<SpritesheetID, Sprite[]> m_spritesheetDictionary;
    
    /// <summary>
    /// Material path table, empty after static construction.
    /// </summary>
    private static readonly Dictionary<MaterialID, string> s_materialPathDictionary;
    private Dictionary<MaterialID, Material> m_materialDictionary;
    
    /// <summary>
    /// Apart from prefabs, this is the only table with entries. Keys must be unique but paths need
    /// not be: PreHalloweenIconCenter and HalloweenIconCenter both point to
    /// "Source/Halloween/icn_halloween".
    /// </summary>
    private static readonly Dictionary<SVGAssetID, string> s_svgAssetPathDictionary;
    /// <summary>
    /// Cache of loaded SVG assets for this instance, created in the constructor.
    /// </summary>
    private Dictionary<SVGAssetID, SVGAsset> m_svgAssetDictionary;
    
    /// <summary>
    /// The base constructor runs first, so the assignments below replace any values it gave these
    /// fields.
    /// </summary>
    public MainResourceManager() : base()
    {
      // Sets the prefab, sprite and SVG ID bounds to this pack's MAIN_START/MAIN_END values; the
      // spritesheet and material bounds are not assigned here.
      m_startPrefabID = PrefabID.MAIN_START;
      m_endPrefabID = PrefabID.MAIN_END;

      m_startSpriteID = SpriteID.MAIN_START;
      m_endSpriteID = SpriteID.MAIN_END;

      m_startSVGAssetID = SVGAssetID.MAIN_START;
      m_endSVGAssetID = SVGAssetID.MAIN_END;

      // Each cache starts empty for every new manager, while the path tables stay shared.
      m_prefabDictionary = new Dictionary<PrefabID, GameObject>();
      m_spriteDictionary = new Dictionary<SpriteID, Sprite>();
      m_spritesheetDictionary = new Dictionary<SpritesheetID, Sprite[]>();
      m_svgAssetDictionary = new Dictionary<SVGAssetID, SVGAsset>();
    }
    
    /// <summary>
    /// Runs once, before the type is first used. Collection initializers call Add for each pair, so
    /// a repeated key would throw ArgumentException here, and any later use of the class would then
    /// fail with TypeInitializationException.
    /// </summary>
    static MainResourceManager()
    {
      // Most prefab paths sit under "Prefabs/", but GAnalytics uses "GAv3/GAv3", so not every path
      // shares one folder.
      s_prefabPathDictionary = new Dictionary<PrefabID, string>()
      {
        { PrefabID.AlbumRoot,                   "Prefabs/Album Root" },
        { PrefabID.PhotoRoot,                   "Prefabs/Photo Root" },
        { PrefabID.SenpaiRoot,                  "Prefabs/Senpai Root" },
        { PrefabID.SalesRoot,                   "Prefabs/Sales Root" },
        { PrefabID.ShopRoot,                    "Prefabs/Shop Root" },
        { PrefabID.InventoryRoot,               "Prefabs/Inventory Root" },
        { PrefabID.ThemeRoot,                   "Prefabs/Theme Root" },
        { PrefabID.CollectionRoot,              "Prefabs/Collection Root" },
        { PrefabID.AdPopUpRoot,                 "Prefabs/AdRoot" },
        { PrefabID.CGCollectionRoot,            "Prefabs/CG Collection Root" },
        { PrefabID.NotesRoot,                   "Prefabs/Notes Root" },
        { PrefabID.GenericRoot,                 "Prefabs/Generic Root" },
        { PrefabID.CGEventRoot,                 "Prefabs/cg event root" },
        { PrefabID.CGPanningRoot,               "Prefabs/cg panning root" },
        { PrefabID.NoteEventRoot,               "Prefabs/note event root" }, 
        { PrefabID.GAnalytics,                  "GAv3/GAv3" },
        { PrefabID.DailyRoot,                   "Prefabs/Daily Root" },
        { PrefabID.GachaRoot,                   "Prefabs/Gacha Root" },
        { PrefabID.ValentineRoot,               "Prefabs/Valen Root" },
        { PrefabID.ValentinePopupRoot,          "Prefabs/valen popup root" },
        { PrefabID.ValentineInfoRoot,           "Prefabs/name popup" },
        { PrefabID.AprilFoolsPopupRoot,         "Prefabs/aprilfools popup root" },
      };

      s_spritePathDictionary = new Dictionary<SpriteID, string>()
      {
      };

      s_spritesheetPathDictionary = new Dictionary<SpritesheetID, string>()
      {
        
      };
      
      s_materialPathDictionary = new Dictionary<MaterialID, string>()
      {
      
      };

      // Most SVG paths sit under "Source/UI/"; later entries use other roots such as
      // "Source/Halloween", "Source/MiniGames/menu assets" and "Source/WinterChristmas".
      s_svgAssetPathDictionary = new Dictionary<SVGAssetID, string>()
      {
        { SVGAssetID.WhiteDayGift,                         "Source/UI/General/WhiteDay_Gift" },
        { SVGAssetID.WhiteDayRibbon,                       "Source/UI/General/WhiteDay_Ribbon" },
        { SVGAssetID.ShopExchangeGem,                       "Source/UI/General/exchange_gems" },
        { SVGAssetID.ShopExchangeCoin,                      "Source/UI/General/exchange_coins" },
        { SVGAssetID.ValentineCircle,                       "Source/UI/Valentines/selected_valentine" },
        { SVGAssetID.AprilPieCircle,           "Source/UI/AprilFools/_selected_victim" },
        { SVGAssetID.BackButtonPress,           "Source/UI/General/btn_back_pressed" },
        { SVGAssetID.BlueButtonPress,           "Source/UI/General/btn_blue_med_pressed" },
        { SVGAssetID.BlueLongButtonPress,       "Source/UI/General/btn_blue_large_pressed" },
        { SVGAssetID.RedButtonPress,            "Source/UI/General/btn_red_med_pressed" },
        { SVGAssetID.RedLongButton,             "Source/UI/General/btn_red_large" },
        { SVGAssetID.RedLongButtonPress,        "Source/UI/General/btn_red_large_pressed" },
        { SVGAssetID.MenuButtonPress,           "Source/UI/HUD/btn_menu_pressed" },
        { SVGAssetID.DeleteButton,              "Source/UI/Senpai List/Album/btn_trash" },
        { SVGAssetID.DeleteButtonPress,         "Source/UI/Senpai List/Album/btn_trash_pressed" },
        { SVGAssetID.IconGem,                   "Source/UI/General/icn_gem" },
        { SVGAssetID.IconCoin,                  "Source/UI/General/icn_coin" },
        { SVGAssetID.ArrowButtonPress,          "Source/UI/General/btn_arrow_pressed" },
        { SVGAssetID.FBButtonPress,             "Source/UI/General/btn_fb_pressed" },
        { SVGAssetID.FBLongButtonPress,         "Source/UI/General/btn_fb_long_pressed" },
        { SVGAssetID.FBPageButtonPress,         "Source/UI/FAQ/btn_fb_nms_pressed" },
        { SVGAssetID.TwitterButtonPress,        "Source/UI/General/btn_twitter_pressed" },
        { SVGAssetID.InventoryFrame,            "Source/UI/Inventory/frame_inventory" },
        { SVGAssetID.InventoryFrameInUse,       "Source/UI/Inventory/frame_inventory_inuse" },
        { SVGAssetID.InventoryFramePressed,     "Source/UI/Inventory/frame_inventory_pressed" },
        { SVGAssetID.CGFrame,                   "Source/UI/Collection/frame_cgalbum_empty" },
        { SVGAssetID.CGFramePressed,            "Source/UI/Collection/frame_cgalbum_filled" },
        { SVGAssetID.ShopFrame,                 "Source/UI/Shop/shop_paper" },
        { SVGAssetID.ShopFramePressed,          "Source/UI/Shop/shop_paper_pressed" },
        { SVGAssetID.SalesPanelFrame,           "Source/UI/Sales/board_sales_2" },
        { SVGAssetID.MenuLongButtonPress,       "Source/UI/Menu/btn_woodenboard_pressed" },
        { SVGAssetID.OblongButtonUnpress,       "Source/UI/General/btn_woodenoblong" },
        { SVGAssetID.OblongButtonPress,         "Source/UI/General/btn_woodenoblong_pressed" },
        { SVGAssetID.ChangeButtonPress,         "Source/UI/Senpai List/List/btn_change_Pressed" },
        { SVGAssetID.ChickButton,		          	"Source/UI/Senpai List/List/btn_costume_chick" },
        { SVGAssetID.ChickButtonPress,	        "Source/UI/Senpai List/List/btn_costume_chick_p" },
        { SVGAssetID.BunnyButton,		            "Source/UI/Senpai List/List/btn_costume_bunny" },
        { SVGAssetID.BunnyButtonPress,	        "Source/UI/Senpai List/List/btn_costume_bunny_p" },
        { SVGAssetID.OvalButtonPress,           "Source/UI/Senpai List/List/btn_oval_pressed" },
        { SVGAssetID.CollectionViewButtonPress, "Source/UI/Collection/btn_view_pressed" },
        { SVGAssetID.NameChangeButton,          "Source/UI/Senpai List/PopUp/area_nickname" },
        { SVGAssetID.NameChangeButtonPress,     "Source/UI/Senpai List/PopUp/area_nicknameboard" },
        { SVGAssetID.CGNextButtonPress,         "Source/UI/CG Text/svg/btn_next_cg_presed" },
        {SVGAssetID.EggBunnyHUD,                "Source/UI/Easter/btn_egg_bunny_HUD" },
        {SVGAssetID.EggBunnyHUDClicked,         "Source/UI/Easter/btn_egg_bunny_HUD_clicked" },
        {SVGAssetID.EggChickHUD,                "Source/UI/Easter/btn_egg_chick_HUD" },
        {SVGAssetID.EggChickHUDClicked,         "Source/UI/Easter/btn_egg_chick_HUD_clicked" },
        {SVGAssetID.ClosetCostumePress,         "Source/UI/Senpai List/Closet/icn_outfitt_clicked" },
        {SVGAssetID.ClosetHeadPress,            "Source/UI/Senpai List/Closet/icn_headgear_clicked" },
        {SVGAssetID.ClosetStarPress,            "Source/UI/Senpai List/Closet/icn_star_clicked" },
        {SVGAssetID.ClosetLongButtonPress,      "Source/UI/Senpai List/Closet/SenpaiList_tab_active" },
        
        {SVGAssetID.TapGame_PopUpImage,         "Source/UI/PopUp/tapGame" },      
        {SVGAssetID.BdayIcon,                   "Source/UI/General/bdaycakeCircled" },
        
        {SVGAssetID.TanabataIcon,               "Source/UI/Tanabata/btn_tanabata" },
        {SVGAssetID.TanabataIcon_Pressed,       "Source/UI/Tanabata/btn_tanabata_pressed" },
        {SVGAssetID.ShadowTanabata,             "Source/UI/Tanabata/silhouette_tanabata" },
        {SVGAssetID.TanabataCGIcon,             "Source/UI/Tanabata/icn_phototanabata" },
        {SVGAssetID.TanabataOutfitSample,       "Source/UI/Tanabata/illu_nerd_SLMoutfit" },
        {SVGAssetID.PurpleCountBGForTanabata,   "Source/UI/Tanabata/Area_WishCollected_Number_purple" },
        {SVGAssetID.ZoomOutPressed,             "Source/UI/Tanabata/btn_zoomout_pressed"},
        {SVGAssetID.DataSaveIcon,               "Source/UI/Save Data/icn_savecloud"},
        {SVGAssetID.ScaredIcon,                   "Source/UI/Senpai List/PopUp/chf_ohno"},
        {SVGAssetID.MiniGameIconLeft,            "Source/MiniGames/menu assets/popupimg_left"},
        {SVGAssetID.MiniGameIconCenter,          "Source/MiniGames/menu assets/icn_bunkasai"},
        {SVGAssetID.MiniGameIconRight,           "Source/MiniGames/menu assets/popupimg_right"},
        {SVGAssetID.PreHalloweenIconLeft,        "Source/PreHalloween/popup_img_pumpkin"},
        {SVGAssetID.PreHalloweenIconRight,       "Source/PreHalloween/popup_img_gourmet"},
        {SVGAssetID.PreHalloweenIconCenter,       "Source/Halloween/icn_halloween"},
        {SVGAssetID.HalloweenIconLeft,          "Source/Halloween/popup_img_nerd"},
        {SVGAssetID.HalloweenIconRight,         "Source/Halloween/popup_img_yuu"},
        {SVGAssetID.HalloweenIconCenter,         "Source/Halloween/icn_halloween"},
        {SVGAssetID.PreChristmasIconLeft,        "Source/PreChristmas Event/PopUp_SciLab"},
        {SVGAssetID.PreChristmasIconRight,       "Source/PreChristmas Event/PopUp_Lazy"},
        {SVGAssetID.PreChristmasIconCenter,       "Source/PreChristmas Event/icn_xmasprep"},
        {SVGAssetID.WinterChristmasIconLeft,        "Source/WinterChristmas/rocker"},
        {SVGAssetID.WinterChristmasIconRight,       "Source/WinterChristmas/idol"},
        {SVGAssetID.WinterChristmasIconCenter,       "Source/WinterChristmas/icn_xmasgift"},
        {SVGAssetID.ValentinesCenter,       "Source/Valentines/ValentinesTracker/icn_valentines"},
        {SVGAssetID.WhiteDayCenter,       "Source/WhiteDay/Tracker/icn_whiteday"},
      };
    }
    
    /// <summary>
    /// Identifies Main as the pack this manager serves.
    /// </summary>
    public override ResourcePack GetResourcePack()
    {
      return ResourcePack.Main;
    }
    
    /// <summary>
    /// Each Get...PathDictionary override returns the shared static table itself, not a copy, so
    /// the caller and every instance work on the same object.
    /// </summary>
    protected override Dictionary<PrefabID, string> GetPrefabPathDictionary()
    {
      return s_prefabPathDictionary;
    }
    
    /// <summary>
    /// Each cache getter returns the field as it currently stands. After _Destroy, the prefab,
    /// sprite and spritesheet getters return null.
    /// </summary>
    protected override Dictionary<PrefabID, GameObject> GetPrefabDictionary()
    {
      return m_prefabDictionary;
    }
    
    protected override Dictionary<SpriteID, string> GetSpritePathDictionary()
    {
      return s_spritePathDictionary;
    }
    
    protected override Dictionary<SpriteID, Sprite> GetSpriteDictionary()
    {
      return m_spriteDictionary;
    }
    
    protected override Dictionary<SpritesheetID, string> GetSpritesheetPathDictionary()
    {
      return s_spritesheetPathDictionary;
    }
    
    protected override Dictionary<SpritesheetID, Sprite[]> GetSpritesheetDictionary()
    {
      return m_spritesheetDictionary;
    }
    
    protected override Dictionary<MaterialID, string> GetMaterialPathDictionary()
    {
      return s_materialPathDictionary;
    }
    
    protected override Dictionary<MaterialID, Material> GetMaterialDictionary()
    {
      return m_materialDictionary;
    }
    
    protected override Dictionary<SVGAssetID, string> GetSVGAssetPathDictionary()
    {
      return s_svgAssetPathDictionary;
    }
    
    protected override Dictionary<SVGAssetID, SVGAsset> GetSVGAssetDictionary()
    {
      return m_svgAssetDictionary;
    }
    
    /// <summary>
    /// Clears each cache before dropping the reference. The null checks mean a second call does
    /// nothing to these three fields.
    /// </summary>
    protected override void _Destroy()
    {
      if(m_prefabDictionary != null)
      {
        m_prefabDictionary.Clear();
        m_prefabDictionary = null;
      }

      if( m_spriteDictionary != null )
      {
        m_spriteDictionary.Clear();
        m_spriteDictionary = null;
      }

      if(m_spritesheetDictionary != null)
      {
        m_spritesheetDictionary.Clear();
        m_spritesheetDictionary = null;
      }
    }
  }
}
