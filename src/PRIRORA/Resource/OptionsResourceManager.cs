/*
 * Loads and caches the assets of the Options resource pack for the options, FAQ and save data
 * screens, giving ResourceManager the tables it reads. The path tables are static and built once
 * by the static constructor, while each instance owns its own caches. The base class calls the
 * Get...Dictionary overrides both when preloading in Update and when serving GetResource on
 * demand. Only three prefabs have paths, so every sprite, spritesheet, material and SVG lookup
 * returns null.
 */
using System.Collections.Generic;

using UnityEngine;

using SVGImporter;

namespace PRIRORA.Resource
{
  // The class for the options screens (options, FAQ and save data) and the Options resource pack.
  public class OptionsResourceManager : ResourceManager
  {
    private static readonly Dictionary<PrefabID, string> s_prefabPathDictionary;
    /// <summary>
    /// Holds the loaded prefab asset itself; GetResource instantiates a fresh copy of it on every
    /// call.
    /// </summary>
    private Dictionary<PrefabID, GameObject> m_prefabDictionary;

    private static readonly Dictionary<SpriteID, string> s_spritePathDictionary;
    private Dictionary<SpriteID, Sprite> m_spriteDictionary;

    private static readonly Dictionary<SpritesheetID, string> s_spritesheetPathDictionary;
    private Dictionary<SpritesheetID, Sprite[]> m_spritesheetDictionary;

    private static readonly Dictionary<MaterialID, string> s_materialPathDictionary;
    /// <summary>
    /// Never assigned, so GetMaterialDictionary returns null and the base class neither preloads
    /// nor keeps materials.
    /// </summary>
    private Dictionary<MaterialID, Material> m_materialDictionary;

    private static readonly Dictionary<SVGAssetID, string> s_svgAssetPathDictionary;
    private Dictionary<SVGAssetID, SVGAsset> m_svgAssetDictionary;

    public OptionsResourceManager() : base()
    {
      m_startPrefabID = PrefabID.OPTIONS_START;
      m_endPrefabID = PrefabID.OPTIONS_END;

      m_startSpriteID = SpriteID.OPTIONS_START;
      m_endSpriteID = SpriteID.OPTIONS_END;

      // The caches start empty. The first GetResource(PrefabID.OptionsRoot) loads "Prefabs/Options
      // Root" through Resources.Load and stores it here, so later calls skip the load.
      m_prefabDictionary = new Dictionary<PrefabID, GameObject>();
      m_spriteDictionary = new Dictionary<SpriteID, Sprite>();
      m_spritesheetDictionary = new Dictionary<SpritesheetID, Sprite[]>();
      m_svgAssetDictionary = new Dictionary<SVGAssetID, SVGAsset>();
    }

    static OptionsResourceManager()
    {
      // Only these three ids resolve; any other PrefabID finds no path, and GetResource returns
      // null for it.
      s_prefabPathDictionary = new Dictionary<PrefabID, string>()
      {
        { PrefabID.OptionsRoot,                 "Prefabs/Options Root" },
        { PrefabID.OptionsFaqRoot,              "Prefabs/Options FAQ Root" },
        { PrefabID.OptionsSaveData,             "Prefabs/Options Save Data" },
      };

      // Each empty table still costs a loading phase. After Initialize(false), five Update calls
      // pass before IsInitialized turns true, with LoadingPercentage stepping 0, 0.2, 0.4, 0.6,
      // 0.8 and then 1.
      s_spritePathDictionary = new Dictionary<SpriteID, string>()
      {
      };

      s_spritesheetPathDictionary = new Dictionary<SpritesheetID, string>()
      {
      };

      s_materialPathDictionary = new Dictionary<MaterialID, string>()
      {
      };

      s_svgAssetPathDictionary = new Dictionary<SVGAssetID, string>()
      {
      };
    }

    public override ResourcePack GetResourcePack()
    {
      return ResourcePack.Options;
    }

    protected override Dictionary<PrefabID, string> GetPrefabPathDictionary()
    {
      return s_prefabPathDictionary;
    }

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
    /// Clears each cache and sets it to null; the material cache never exists, so it is not
    /// touched. Afterwards GetResource reloads from the path on every call, and preloading does
    /// nothing.
    /// </summary>
    protected override void _Destroy()
    {
      if (m_prefabDictionary != null)
      {
        m_prefabDictionary.Clear();
        m_prefabDictionary = null;
      }

      if (m_spriteDictionary != null)
      {
        m_spriteDictionary.Clear();
        m_spriteDictionary = null;
      }

      if (m_spritesheetDictionary != null)
      {
        m_spritesheetDictionary.Clear();
        m_spritesheetDictionary = null;
      }

      if (m_svgAssetDictionary != null)
      {
        m_svgAssetDictionary.Clear();
        m_svgAssetDictionary = null;
      }
    }
  }
}
