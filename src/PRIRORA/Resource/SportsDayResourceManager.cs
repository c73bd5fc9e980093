/*
 * Does the same job as the Main manager, but for the Sports Day scene. Static ID-to-path tables
 * hold one prefab and six SVG assets, caches for each instance hold loaded objects, and the
 * overrides pass both to the ResourceManager base class. It reports the Tanabata pack rather than
 * a pack of its own. Its constructor sets only prefab and SVG ID bounds.
 */
using System.Collections.Generic;

using UnityEngine;

using SVGImporter;

namespace PRIRORA.Resource
{
  // The class for Sports Day scene, using the Tanabata resource pack.
  public class SportsDayResourceManager : ResourceManager
  {
    private static readonly Dictionary<PrefabID, string> s_prefabPathDictionary;
    private Dictionary<PrefabID, GameObject> m_prefabDictionary;
    
    private static readonly Dictionary<SpriteID, string> s_spritePathDictionary;
    private Dictionary<SpriteID, Sprite> m_spriteDictionary;
    
    private static readonly Dictionary<SpritesheetID, string> s_spritesheetPathDictionary;
    private Dictionary<SpritesheetID, Sprite[]> m_spritesheetDictionary;
    
    private static readonly Dictionary<MaterialID, string> s_materialPathDictionary;
    private Dictionary<MaterialID, Material> m_materialDictionary;
    
    private static readonly Dictionary<SVGAssetID, string> s_svgAssetPathDictionary;
    private Dictionary<SVGAssetID, SVGAsset> m_svgAssetDictionary;
    
    /// <summary>
    /// Only the prefab and SVG bounds are set, to the SPORTSDAY_START/SPORTSDAY_END range. The
    /// sprite, spritesheet and material bounds keep whatever the base constructor left in them.
    /// </summary>
    public SportsDayResourceManager() : base()
    {
      m_startPrefabID = PrefabID.SPORTSDAY_START;
      m_endPrefabID = PrefabID.SPORTSDAY_END;


      m_startSVGAssetID = SVGAssetID.SPORTSDAY_START;
      m_endSVGAssetID = SVGAssetID.SPORTSDAY_END;

      m_prefabDictionary = new Dictionary<PrefabID, GameObject>();
      m_spriteDictionary = new Dictionary<SpriteID, Sprite>();
      m_spritesheetDictionary = new Dictionary<SpritesheetID, Sprite[]>();
      m_svgAssetDictionary = new Dictionary<SVGAssetID, SVGAsset>();
    }
    
    static SportsDayResourceManager()
    {
      // A single prefab entry. As in the Main manager, a duplicate key in any of these
      // initializers would make the static constructor throw.
      s_prefabPathDictionary = new Dictionary<PrefabID, string>()
      {

        { PrefabID.SportsDayRoot, "Prefabs/Sports Day Root" }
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

      // Six SVG entries, split between "Source/Minigames/Sports Day" and "Source/UI/Sports Fest
      // UI".
      s_svgAssetPathDictionary = new Dictionary<SVGAssetID, string>()
      {
        {SVGAssetID.Button_Dark, "Source/Minigames/Sports Day/Btn_run_dark" }, 
        {SVGAssetID.Button_Left, "Source/Minigames/Sports Day/Btn_run_left" }, 
        {SVGAssetID.Button_Right, "Source/Minigames/Sports Day/Btn_run_right" }, 
        {SVGAssetID.PopUpLeftSports, "Source/UI/Sports Fest UI/leftPop" }, 
        {SVGAssetID.PopUpRightSports, "Source/UI/Sports Fest UI/rightPop" }, 
        {SVGAssetID.PopUpLogoSports, "Source/Minigames/Sports Day/icn_sportsfestival" }, 
      };
    }

    /// <summary>
    /// Reports Tanabata as this manager's pack, even though its IDs come from the SPORTSDAY range.
    /// </summary>
    public override ResourcePack GetResourcePack()
    {
      return ResourcePack.Tanabata;
    }
    
    /// <summary>
    /// Returns the shared static table itself, not a copy.
    /// </summary>
    protected override Dictionary<PrefabID, string> GetPrefabPathDictionary()
    {
      return s_prefabPathDictionary;
    }
    
    /// <summary>
    /// Returns the live cache field, which is null after _Destroy.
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
    /// Uses the same clear-then-null pattern as the Main manager, so a repeated call changes
    /// nothing for these three fields.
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
