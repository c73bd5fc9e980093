/*
 * Provides the Interaction resource pack's lookup data to the ResourceManager base. For each asset
 * kind (prefabs, sprites, spritesheets, materials and SVG assets) the class pairs a static table
 * of enum ID to path string with a per-instance cache keyed by the same ID. The overridden getters
 * hand both tables to the base, and GetResourcePack tags the pack as ResourcePack.Interaction. The
 * constructor sets the inherited prefab and sprite range fields and creates the caches. _Destroy
 * empties and drops the prefab, sprite and spritesheet caches.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PRIRORA.Resource {
  /// <summary>
  /// Adds no lookup logic of its own. It is a set of data tables and overrides that answer the base
  /// class's questions about which paths belong to the Interaction pack and where loaded objects
  /// are kept.
  /// </summary>
  public class InteractionsResourceManager : ResourceManager {
    #region Prefab ID-Path Dictionary
    /// <summary>
    /// Two prefab paths, keyed by PrefabID. Every table here is built by a collection initializer,
    /// which calls Add for each pair. A duplicated key would therefore throw inside the static
    /// initializer, and the first use of the class would fail with a TypeInitializationException.
    /// Paths are written without file extensions.
    /// </summary>
    private static readonly Dictionary<PrefabID, string> s_prefabPathDictionary = new Dictionary<PrefabID, string> {
      {PrefabID.InteractionRoot, "Prefabs/Interaction Root"},
      {PrefabID.ConfessionRoot, "Prefabs/Confession Root"}
    };
    /// <summary>
    /// Per-instance cache for prefabs, created empty in the constructor. It is handed out unchanged
    /// by GetPrefabDictionary, so anything stored through that reference stays until _Destroy
    /// clears it.
    /// </summary>
    private Dictionary<PrefabID, GameObject> m_prefabDictionary;
    #endregion

    #region Sprite ID-Path Dictionary
    /// <summary>
    /// Sprite paths. The 28 characters from ARCHERY to SWIMMER each have a base CG, an _Eyes
    /// variant whose path adds "_closed", and a Tanabata entry under "Tanabata CG" with the suffix
    /// "_tana". Villain, Director, Vampire, Ghost, Breakdance and Robo have base and _Eyes entries
    /// but no Tanabata one. Confession sprites pair a "_confe" image with a "_kiss_confe" one. File
    /// stems do not always follow the enum name; for example, TEA_Interaction_CG maps to
    /// "tea_ceremony" and Robo_Confession_CG_Kiss maps to "computer_kiss_confe".
    /// </summary>
    public static readonly Dictionary<SpriteID, string> s_spritePathDictionary = new Dictionary<SpriteID, string> {
      //INTERACTION
      {SpriteID.ARCHERY_Interaction_CG, "Source/UI/Interaction/CG/archery"},
      {SpriteID.ARCHERY_Interaction_CG_Eyes, "Source/UI/Interaction/CG/archery_closed"},
      {SpriteID.ART_Interaction_CG, "Source/UI/Interaction/CG/art"},
      {SpriteID.ART_Interaction_CG_Eyes, "Source/UI/Interaction/CG/art_closed"},
      {SpriteID.BASKETBALL_Interaction_CG, "Source/UI/Interaction/CG/basketball"},
      {SpriteID.BASKETBALL_Interaction_CG_Eyes, "Source/UI/Interaction/CG/basketball_closed"},
      {SpriteID.BUTLER_Interaction_CG, "Source/UI/Interaction/CG/butler"},
      {SpriteID.BUTLER_Interaction_CG_Eyes, "Source/UI/Interaction/CG/butler_closed"},
      {SpriteID.CALLIGRAPHY_Interaction_CG, "Source/UI/Interaction/CG/calligraphy"},
      {SpriteID.CALLIGRAPHY_Interaction_CG_Eyes, "Source/UI/Interaction/CG/calligraphy_closed"},
      {SpriteID.CHILDHOOD_Interaction_CG, "Source/UI/Interaction/CG/childhood"},
      {SpriteID.CHILDHOOD_Interaction_CG_Eyes, "Source/UI/Interaction/CG/childhood_closed"},
      {SpriteID.COUNCIL_Interaction_CG, "Source/UI/Interaction/CG/council"},
      {SpriteID.COUNCIL_Interaction_CG_Eyes, "Source/UI/Interaction/CG/council_closed"},
      {SpriteID.CRAMMER_Interaction_CG, "Source/UI/Interaction/CG/crammer"},
      {SpriteID.CRAMMER_Interaction_CG_Eyes, "Source/UI/Interaction/CG/crammer_closed"},
      {SpriteID.CUPID_Interaction_CG, "Source/UI/Interaction/CG/cupid"},
      {SpriteID.CUPID_Interaction_CG_Eyes, "Source/UI/Interaction/CG/cupid_closed"},
      {SpriteID.DELINQUENT_Interaction_CG, "Source/UI/Interaction/CG/delinquent"},
      {SpriteID.DELINQUENT_Interaction_CG_Eyes, "Source/UI/Interaction/CG/delinquent_closed"},
      {SpriteID.DOCSENSEI_Interaction_CG, "Source/UI/Interaction/CG/docsensei"},
      {SpriteID.DOCSENSEI_Interaction_CG_Eyes, "Source/UI/Interaction/CG/docsensei_closed"},
      {SpriteID.DRAMA_Interaction_CG, "Source/UI/Interaction/CG/drama"},
      {SpriteID.DRAMA_Interaction_CG_Eyes, "Source/UI/Interaction/CG/drama_closed"},
      {SpriteID.FESTIVAL_Interaction_CG, "Source/UI/Interaction/CG/festival"},
      {SpriteID.FESTIVAL_Interaction_CG_Eyes, "Source/UI/Interaction/CG/festival_closed"},
      {SpriteID.GAMER_Interaction_CG, "Source/UI/Interaction/CG/gamer"},
      {SpriteID.GAMER_Interaction_CG_Eyes, "Source/UI/Interaction/CG/gamer_closed"},
      {SpriteID.GOAT_Interaction_CG, "Source/UI/Interaction/CG/goat"},
      {SpriteID.GOAT_Interaction_CG_Eyes, "Source/UI/Interaction/CG/goat_closed"},
      {SpriteID.GOURMET_Interaction_CG, "Source/UI/Interaction/CG/gourmet"},
      {SpriteID.GOURMET_Interaction_CG_Eyes, "Source/UI/Interaction/CG/gourmet_closed"},
      {SpriteID.IDOL_Interaction_CG, "Source/UI/Interaction/CG/idol"},
      {SpriteID.IDOL_Interaction_CG_Eyes, "Source/UI/Interaction/CG/idol_closed"},
      {SpriteID.LAZY_Interaction_CG, "Source/UI/Interaction/CG/lazy"},
      {SpriteID.LAZY_Interaction_CG_Eyes, "Source/UI/Interaction/CG/lazy_closed"},
      {SpriteID.NERD_Interaction_CG, "Source/UI/Interaction/CG/nerd"},
      {SpriteID.NERD_Interaction_CG_Eyes, "Source/UI/Interaction/CG/nerd_closed"},
      {SpriteID.NINJA_Interaction_CG, "Source/UI/Interaction/CG/ninja"},
      {SpriteID.NINJA_Interaction_CG_Eyes, "Source/UI/Interaction/CG/ninja_closed"},
      {SpriteID.PLAYBOY_Interaction_CG, "Source/UI/Interaction/CG/playboy"},
      {SpriteID.PLAYBOY_Interaction_CG_Eyes, "Source/UI/Interaction/CG/playboy_closed"},
      {SpriteID.ROCKER_Interaction_CG, "Source/UI/Interaction/CG/rocker"},
      {SpriteID.ROCKER_Interaction_CG_Eyes, "Source/UI/Interaction/CG/rocker_closed"},
      {SpriteID.SCIENCE_Interaction_CG, "Source/UI/Interaction/CG/science"},
      {SpriteID.SCIENCE_Interaction_CG_Eyes, "Source/UI/Interaction/CG/science_closed"},
      {SpriteID.SENSEI_Interaction_CG, "Source/UI/Interaction/CG/sensei"},
      {SpriteID.SENSEI_Interaction_CG_Eyes, "Source/UI/Interaction/CG/sensei_closed"},
      {SpriteID.TEA_Interaction_CG, "Source/UI/Interaction/CG/tea_ceremony"},
      {SpriteID.TEA_Interaction_CG_Eyes, "Source/UI/Interaction/CG/tea_ceremony_closed"},
      {SpriteID.YOUNG_Interaction_CG, "Source/UI/Interaction/CG/young"},
      {SpriteID.YOUNG_Interaction_CG_Eyes, "Source/UI/Interaction/CG/young_closed"},
      {SpriteID.PARTTIME_Interaction_CG, "Source/UI/Interaction/CG/parttimer"},
      {SpriteID.PARTTIME_Interaction_CG_Eyes, "Source/UI/Interaction/CG/parttimer_closed"},
      {SpriteID.SWIMMER_Interaction_CG, "Source/UI/Interaction/CG/swimclub"},
      {SpriteID.SWIMMER_Interaction_CG_Eyes, "Source/UI/Interaction/CG/swimclub_closed"},

      {SpriteID.ARCHERY_Interaction_CG_Tanabata, "Source/UI/Interaction/Tanabata CG/archery_tana"},
      {SpriteID.ART_Interaction_CG_Tanabata, "Source/UI/Interaction/Tanabata CG/art_tana"},
      {SpriteID.BASKETBALL_Interaction_CG_Tanabata, "Source/UI/Interaction/Tanabata CG/basketball_tana"},
      {SpriteID.BUTLER_Interaction_CG_Tanabata, "Source/UI/Interaction/Tanabata CG/butler_tana"},
      {SpriteID.CALLIGRAPHY_Interaction_CG_Tanabata, "Source/UI/Interaction/Tanabata CG/calligraphy_tana"},
      {SpriteID.CHILDHOOD_Interaction_CG_Tanabata, "Source/UI/Interaction/Tanabata CG/childhood_tana"},
      {SpriteID.COUNCIL_Interaction_CG_Tanabata, "Source/UI/Interaction/Tanabata CG/council_tana"},
      {SpriteID.CRAMMER_Interaction_CG_Tanabata, "Source/UI/Interaction/Tanabata CG/crammer_tana"},
      {SpriteID.CUPID_Interaction_CG_Tanabata, "Source/UI/Interaction/Tanabata CG/cupid_tana"},
      {SpriteID.DELINQUENT_Interaction_CG_Tanabata, "Source/UI/Interaction/Tanabata CG/delinquent_tana"},
      {SpriteID.DOCSENSEI_Interaction_CG_Tanabata, "Source/UI/Interaction/Tanabata CG/docsensei_tana"},
      {SpriteID.DRAMA_Interaction_CG_Tanabata, "Source/UI/Interaction/Tanabata CG/drama_tana"},
      {SpriteID.FESTIVAL_Interaction_CG_Tanabata, "Source/UI/Interaction/Tanabata CG/festival_tana"},
      {SpriteID.GAMER_Interaction_CG_Tanabata, "Source/UI/Interaction/Tanabata CG/gamer_tana"},
      {SpriteID.GOAT_Interaction_CG_Tanabata, "Source/UI/Interaction/Tanabata CG/goat_tana"},
      {SpriteID.GOURMET_Interaction_CG_Tanabata, "Source/UI/Interaction/Tanabata CG/gourmet_tana"},
      {SpriteID.IDOL_Interaction_CG_Tanabata, "Source/UI/Interaction/Tanabata CG/idol_tana"},
      {SpriteID.LAZY_Interaction_CG_Tanabata, "Source/UI/Interaction/Tanabata CG/lazy_tana"},
      {SpriteID.NERD_Interaction_CG_Tanabata, "Source/UI/Interaction/Tanabata CG/nerd_tana"},
      {SpriteID.NINJA_Interaction_CG_Tanabata, "Source/UI/Interaction/Tanabata CG/ninja_tana"},
      {SpriteID.PLAYBOY_Interaction_CG_Tanabata, "Source/UI/Interaction/Tanabata CG/playboy_tana"},
      {SpriteID.ROCKER_Interaction_CG_Tanabata, "Source/UI/Interaction/Tanabata CG/rocker_tana"},
      {SpriteID.SCIENCE_Interaction_CG_Tanabata, "Source/UI/Interaction/Tanabata CG/science_tana"},
      {SpriteID.SENSEI_Interaction_CG_Tanabata, "Source/UI/Interaction/Tanabata CG/sensei_tana"},
      {SpriteID.TEA_Interaction_CG_Tanabata, "Source/UI/Interaction/Tanabata CG/tea_ceremony_tana"},
      {SpriteID.YOUNG_Interaction_CG_Tanabata, "Source/UI/Interaction/Tanabata CG/young_tana"},
      {SpriteID.PARTTIME_Interaction_CG_Tanabata, "Source/UI/Interaction/Tanabata CG/parttimer_tana"},
      {SpriteID.SWIMMER_Interaction_CG_Tanabata, "Source/UI/Interaction/Tanabata CG/swimclub_tana"},

      {SpriteID.Villain_Interaction_CG, "Source/UI/Interaction/CG/villain"},
      {SpriteID.Villain_Interaction_CG_Eyes, "Source/UI/Interaction/CG/villain_closed"},

      {SpriteID.Director_Interaction_CG, "Source/UI/Interaction/CG/director"},
      {SpriteID.Director_Interaction_CG_Eyes, "Source/UI/Interaction/CG/director_closed"},

      {SpriteID.Vampire_Interaction_CG, "Source/UI/Interaction/CG/vampire"},
      {SpriteID.Vampire_Interaction_CG_Eyes, "Source/UI/Interaction/CG/vampire_closed"},

      {SpriteID.Ghost_Interaction_CG, "Source/UI/Interaction/CG/ghost"},
      {SpriteID.Ghost_Interaction_CG_Eyes, "Source/UI/Interaction/CG/ghost_closed"},

      {SpriteID.Breakdance_Interaction_CG, "Source/UI/Interaction/CG/breakdance"},
      {SpriteID.Breakdance_Interaction_CG_Eyes, "Source/UI/Interaction/CG/breakdance_closed"},

      //CONFESSION
      {SpriteID.ARCHERY_Confession_CG, "Source/UI/Interaction/Confession CG/archery_confe"},
      {SpriteID.ARCHERY_Confession_CG_Kiss, "Source/UI/Interaction/Confession CG/archery_kiss_confe"},
      {SpriteID.ART_Confession_CG, "Source/UI/Interaction/Confession CG/art_confe"},
      {SpriteID.ART_Confession_CG_Kiss, "Source/UI/Interaction/Confession CG/art_kiss_confe"},
      {SpriteID.BASKETBALL_Confession_CG, "Source/UI/Interaction/Confession CG/basketball_confe"},
      {SpriteID.BASKETBALL_Confession_CG_Kiss, "Source/UI/Interaction/Confession CG/basketball_kiss_confe"},
      {SpriteID.BUTLER_Confession_CG, "Source/UI/Interaction/Confession CG/butler_confe"},
      {SpriteID.BUTLER_Confession_CG_Kiss, "Source/UI/Interaction/Confession CG/butler_kiss_confe"},
      {SpriteID.CALLIGRAPHY_Confession_CG, "Source/UI/Interaction/Confession CG/calligraphy_confe"},
      {SpriteID.CALLIGRAPHY_Confession_CG_Kiss, "Source/UI/Interaction/Confession CG/calligraphy_kiss_confe"},
      {SpriteID.CHILDHOOD_Confession_CG, "Source/UI/Interaction/Confession CG/childhood_confe"},
      {SpriteID.CHILDHOOD_Confession_CG_Kiss, "Source/UI/Interaction/Confession CG/childhood_kiss_confe"},
      {SpriteID.COUNCIL_Confession_CG, "Source/UI/Interaction/Confession CG/council_confe"},
      {SpriteID.COUNCIL_Confession_CG_Kiss, "Source/UI/Interaction/Confession CG/council_kiss_confe"},
      {SpriteID.CRAMMER_Confession_CG, "Source/UI/Interaction/Confession CG/crammer_confe"},
      {SpriteID.CRAMMER_Confession_CG_Kiss, "Source/UI/Interaction/Confession CG/crammer_kiss_confe"},
      {SpriteID.CUPID_Confession_CG, "Source/UI/Interaction/Confession CG/cupid_confe"},
      {SpriteID.CUPID_Confession_CG_Kiss, "Source/UI/Interaction/Confession CG/cupid_kiss_confe"},
      {SpriteID.DELINQUENT_Confession_CG, "Source/UI/Interaction/Confession CG/delinquent_confe"},
      {SpriteID.DELINQUENT_Confession_CG_Kiss, "Source/UI/Interaction/Confession CG/delinquent_kiss_confe"},
      {SpriteID.DOCSENSEI_Confession_CG, "Source/UI/Interaction/Confession CG/docsensei_confe"},
      {SpriteID.DOCSENSEI_Confession_CG_Kiss, "Source/UI/Interaction/Confession CG/docsensei_kiss_confe"},
      {SpriteID.DRAMA_Confession_CG, "Source/UI/Interaction/Confession CG/drama_confe"},
      {SpriteID.DRAMA_Confession_CG_Kiss, "Source/UI/Interaction/Confession CG/drama_kiss_confe"},
      {SpriteID.FESTIVAL_Confession_CG, "Source/UI/Interaction/Confession CG/festival_confe"},
      {SpriteID.FESTIVAL_Confession_CG_Kiss, "Source/UI/Interaction/Confession CG/festival_kiss_confe"},
      {SpriteID.GAMER_Confession_CG, "Source/UI/Interaction/Confession CG/gamer_confe"},
      {SpriteID.GAMER_Confession_CG_Kiss, "Source/UI/Interaction/Confession CG/gamer_kiss_confe"},
      {SpriteID.GOAT_Confession_CG, "Source/UI/Interaction/Confession CG/goat_confe"},
      {SpriteID.GOAT_Confession_CG_Kiss, "Source/UI/Interaction/Confession CG/goat_kiss_confe"},
      {SpriteID.GOURMET_Confession_CG, "Source/UI/Interaction/Confession CG/gourmet_confe"},
      {SpriteID.GOURMET_Confession_CG_Kiss, "Source/UI/Interaction/Confession CG/gourmet_kiss_confe"},
      {SpriteID.IDOL_Confession_CG, "Source/UI/Interaction/Confession CG/idol_confe"},
      {SpriteID.IDOL_Confession_CG_Kiss, "Source/UI/Interaction/Confession CG/idol_kiss_confe"},
      {SpriteID.LAZY_Confession_CG, "Source/UI/Interaction/Confession CG/lazy_confe"},
      {SpriteID.LAZY_Confession_CG_Kiss, "Source/UI/Interaction/Confession CG/lazy_kiss_confe"},
      {SpriteID.NERD_Confession_CG, "Source/UI/Interaction/Confession CG/nerd_confe"},
      {SpriteID.NERD_Confession_CG_Kiss, "Source/UI/Interaction/Confession CG/nerd_kiss_confe"},
      {SpriteID.NINJA_Confession_CG, "Source/UI/Interaction/Confession CG/ninja_confe"},
      {SpriteID.NINJA_Confession_CG_Kiss, "Source/UI/Interaction/Confession CG/ninja_kiss_confe"},
      {SpriteID.PLAYBOY_Confession_CG, "Source/UI/Interaction/Confession CG/playboy_confe"},
      {SpriteID.PLAYBOY_Confession_CG_Kiss, "Source/UI/Interaction/Confession CG/playboy_kiss_confe"},
      {SpriteID.ROCKER_Confession_CG, "Source/UI/Interaction/Confession CG/rocker_confe"},
      {SpriteID.ROCKER_Confession_CG_Kiss, "Source/UI/Interaction/Confession CG/rocker_kiss_confe"},
      {SpriteID.SCIENCE_Confession_CG, "Source/UI/Interaction/Confession CG/science_confe"},
      {SpriteID.SCIENCE_Confession_CG_Kiss, "Source/UI/Interaction/Confession CG/science_kiss_confe"},
      {SpriteID.SENSEI_Confession_CG, "Source/UI/Interaction/Confession CG/sensei_confe"},
      {SpriteID.SENSEI_Confession_CG_Kiss, "Source/UI/Interaction/Confession CG/sensei_kiss_confe"},
      {SpriteID.TEA_Confession_CG, "Source/UI/Interaction/Confession CG/tea_ceremony_confe"},
      {SpriteID.TEA_Confession_CG_Kiss, "Source/UI/Interaction/Confession CG/tea_ceremony_kiss_confe"},
      {SpriteID.YOUNG_Confession_CG, "Source/UI/Interaction/Confession CG/young_confe"},
      {SpriteID.YOUNG_Confession_CG_Kiss, "Source/UI/Interaction/Confession CG/young_kiss_confe"},
      {SpriteID.PARTTIME_Confession_CG, "Source/UI/Interaction/Confession CG/parttimer_confe"},
      {SpriteID.PARTTIME_Confession_CG_Kiss, "Source/UI/Interaction/Confession CG/parttimer_kiss_confe"},
      {SpriteID.SWIMMER_Confession_CG, "Source/UI/Interaction/Confession CG/swimclub_confe"},
      {SpriteID.SWIMMER_Confession_CG_Kiss, "Source/UI/Interaction/Confession CG/swimclub_kiss_confe"},

      {SpriteID.Villain_Confession_CG, "Source/UI/Interaction/Confession CG/villain_confe"},
      {SpriteID.Villain_Confession_CG_Kiss, "Source/UI/Interaction/Confession CG/villain_kiss_confe"},

      {SpriteID.Director_Confession_CG, "Source/UI/Interaction/Confession CG/director_confe"},
      {SpriteID.Director_Confession_CG_Kiss, "Source/UI/Interaction/Confession CG/director_kiss_confe"},

      {SpriteID.Vampire_Confession_CG, "Source/UI/Interaction/Confession CG/vampire_confe"},
      {SpriteID.Vampire_Confession_CG_Kiss, "Source/UI/Interaction/Confession CG/vampire_kiss_confe"},

      {SpriteID.Ghost_Confession_CG, "Source/UI/Interaction/Confession CG/ghost_confe"},
      {SpriteID.Ghost_Confession_CG_Kiss, "Source/UI/Interaction/Confession CG/ghost_kiss_confe"},

      {SpriteID.Breakdance_Confession_CG, "Source/UI/Interaction/Confession CG/breakdance_confe"},
      {SpriteID.Breakdance_Confession_CG_Kiss, "Source/UI/Interaction/Confession CG/breakdance_kiss_confe"},

      {SpriteID.Robo_Interaction_CG, "Source/UI/Interaction/CG/computer"},
      {SpriteID.Robo_Interaction_CG_Eyes, "Source/UI/Interaction/CG/computer_closed"},
      {SpriteID.Robo_Confession_CG, "Source/UI/Interaction/Confession CG/computer_confe"},
      {SpriteID.Robo_Confession_CG_Kiss, "Source/UI/Interaction/Confession CG/computer_kiss_confe"}
    };
    /// <summary>
    /// Per-instance sprite cache keyed by SpriteID, filled through the reference that
    /// GetSpriteDictionary returns. The public static readonly on s_spritePathDictionary fixes only
    /// the reference, so outside code can still add or remove path entries. Such a change would
    /// affect every manager instance.
    /// </summary>
    private Dictionary<SpriteID, Sprite> m_spriteDictionary;
    #endregion

    #region Spritesheet ID-Path Dictionary
    /// <summary>
    /// Has no entries, so a lookup of any SpritesheetID in this table finds nothing for the
    /// Interaction pack.
    /// </summary>
    private static readonly Dictionary<SpritesheetID, string> s_spritesheetPathDictionary = new Dictionary<SpritesheetID, string> {
    };
    /// <summary>
    /// Spritesheet cache, one Sprite array per ID. It is created in the constructor even though the
    /// path table above is empty.
    /// </summary>
    private Dictionary<SpritesheetID, Sprite[]> m_spritesheetDictionary;
    #endregion

    #region Material ID-Path Dictionary
    /// <summary>
    /// Like the spritesheet table, this material path table is empty.
    /// </summary>
    private static readonly Dictionary<MaterialID, string> s_materialPathDictionary = new Dictionary<MaterialID, string> {};
    private Dictionary<MaterialID, Material> m_materialDictionary;
    #endregion

    #region SVG Asset ID-Path Dictionary
    /// <summary>
    /// Four SVG asset paths. CakeBitten_1 to CakeBitten_4 map one to one onto dailyspecial_bitten_1
    /// to dailyspecial_bitten_4 in the mini game's svg folder.
    /// </summary>
    private static readonly Dictionary<SVGAssetID, string> s_svgAssetPathDictionary = new Dictionary<SVGAssetID, string> {
      {SVGAssetID.CakeBitten_1, "Source/UI/Interaction/Mini Game/svg/dailyspecial_bitten_1" },
      {SVGAssetID.CakeBitten_2, "Source/UI/Interaction/Mini Game/svg/dailyspecial_bitten_2" },
      {SVGAssetID.CakeBitten_3, "Source/UI/Interaction/Mini Game/svg/dailyspecial_bitten_3" },
      {SVGAssetID.CakeBitten_4, "Source/UI/Interaction/Mini Game/svg/dailyspecial_bitten_4" }
    };
    /// <summary>
    /// Per-instance cache of SVGImporter.SVGAsset objects, created in the constructor and returned
    /// by GetSVGAssetDictionary.
    /// </summary>
    private Dictionary<SVGAssetID, SVGImporter.SVGAsset> m_svgAssetDictionary;
    #endregion

    #region Ctor
    /// <summary>
    /// Takes no arguments, and all its work is field setup, so each new instance starts with empty
    /// caches that are not shared with other instances.
    /// </summary>
    public InteractionsResourceManager() {
      // These four statements set the inherited range fields to the INTERACTION_START and
      // INTERACTION_END markers of PrefabID and SpriteID. No such markers are set here for
      // spritesheet, material or SVG IDs.
      m_startPrefabID = PrefabID.INTERACTION_START;
      m_endPrefabID = PrefabID.INTERACTION_END;
      m_startSpriteID = SpriteID.INTERACTION_START;
      m_endSpriteID = SpriteID.INTERACTION_END;

      // The caches are created here rather than at declaration. Each instance gets its own
      // objects, while the path tables stay static and shared.
      m_prefabDictionary = new Dictionary<PrefabID, GameObject>();
      m_spriteDictionary = new Dictionary<SpriteID, Sprite>();
      m_spritesheetDictionary = new Dictionary<SpritesheetID, Sprite[]>();
      m_svgAssetDictionary = new Dictionary<SVGAssetID, SVGImporter.SVGAsset>();
    }
    #endregion

    #region Override Methods
    /// <summary>
    /// Identifies which pack this manager serves by always returning ResourcePack.Interaction.
    /// </summary>
    public override ResourcePack GetResourcePack() {
      return ResourcePack.Interaction;
    }

    /// <summary>
    /// Returns the shared static table itself, not a copy, so every instance sees the same two
    /// prefab paths.
    /// </summary>
    protected override Dictionary<PrefabID, string> GetPrefabPathDictionary() {
      return s_prefabPathDictionary;
    }
    /// <summary>
    /// Returns this instance's prefab cache. After _Destroy it returns null, because _Destroy sets
    /// the field to null.
    /// </summary>
    protected override Dictionary<PrefabID, GameObject> GetPrefabDictionary() {
      return m_prefabDictionary;
    }

    /// <summary>
    /// Returns the same public static sprite path table that other code can read directly as
    /// s_spritePathDictionary.
    /// </summary>
    protected override Dictionary<SpriteID, string> GetSpritePathDictionary() {
      return s_spritePathDictionary;
    }
    /// <summary>
    /// Returns this instance's sprite cache. After _Destroy it returns null.
    /// </summary>
    protected override Dictionary<SpriteID, Sprite> GetSpriteDictionary() {
      return m_spriteDictionary;
    }

    /// <summary>
    /// Returns the empty static spritesheet path table.
    /// </summary>
    protected override Dictionary<SpritesheetID, string> GetSpritesheetPathDictionary() {
      return s_spritesheetPathDictionary;
    }
    /// <summary>
    /// Returns this instance's spritesheet cache. After _Destroy it returns null.
    /// </summary>
    protected override Dictionary<SpritesheetID, Sprite[]> GetSpritesheetDictionary() {
      return m_spritesheetDictionary;
    }

    /// <summary>
    /// Returns the empty static material path table.
    /// </summary>
    protected override Dictionary<MaterialID, string> GetMaterialPathDictionary() {
      return s_materialPathDictionary;
    }
    /// <summary>
    /// Returns the material cache field as it currently stands.
    /// </summary>
    protected override Dictionary<MaterialID, Material> GetMaterialDictionary() {
      return m_materialDictionary;
    }

    /// <summary>
    /// Returns the static table holding the four cake SVG paths.
    /// </summary>
    protected override Dictionary<SVGAssetID, string> GetSVGAssetPathDictionary() {
      return s_svgAssetPathDictionary;
    }

    /// <summary>
    /// Returns this instance's SVG asset cache, the same object created in the constructor.
    /// </summary>
    protected override Dictionary<SVGAssetID, SVGImporter.SVGAsset> GetSVGAssetDictionary() {
      return m_svgAssetDictionary;
    }

    /// <summary>
    /// Releases three of the caches. For each one it first calls Clear, then sets the field to
    /// null. The getters for those caches return null afterwards.
    /// </summary>
    protected override void _Destroy() {
      // The null check lets a second call to _Destroy skip this block instead of throwing a
      // NullReferenceException on Clear.
      if (m_prefabDictionary != null) {
        // Clear runs before the field is nulled. Any other holder of this dictionary object, such
        // as a caller that kept the reference from GetPrefabDictionary, then sees it empty and no
        // longer keeps the cached GameObjects reachable through it.
        m_prefabDictionary.Clear();
        m_prefabDictionary = null;
      }

      // Same Clear-then-null sequence for the sprite cache, with the same guard against a repeated
      // call.
      if (m_spriteDictionary != null) {
        m_spriteDictionary.Clear();
        m_spriteDictionary = null;
      }

      // Same sequence for the spritesheet cache. Emptying it first drops the Sprite arrays for
      // anyone still holding the dictionary object.
      if (m_spritesheetDictionary != null) {
        m_spritesheetDictionary.Clear();
        m_spritesheetDictionary = null;
      }
    }
    #endregion
  }
}
