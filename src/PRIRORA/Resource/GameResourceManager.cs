/*
 * Supplies the Game resource pack's lookup tables to the ResourceManager base class. Static
 * dictionaries map prefab and sprite IDs to path strings; the spritesheet, material and SVG path
 * tables are empty. Instance dictionaries serve as caches for loaded objects of each kind. The
 * base class reaches both kinds of table only through the protected getter overrides. The
 * constructor sets the pack's prefab and sprite ID ranges and creates the caches, and _Destroy
 * clears and releases them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PRIRORA.Resource
{
    public class GameResourceManager : ResourceManager
    {
        #region Prefab Data

        /// <summary>
        /// Path strings for each PrefabID in this pack. BG1 to BG29 follow the pattern
        /// "Prefabs/BGs/BG" plus the number, and Counter also lives in that folder under the name
        /// coffeeSet.
        /// </summary>
        private static readonly Dictionary<PrefabID, string> s_prefabPathDictionary = new Dictionary<PrefabID, string>
        {
  
            { PrefabID.GameRoot                     , "Prefabs/GameRoot"            },

            { PrefabID.BG1           , "Prefabs/BGs/BG1" },
            { PrefabID.BG2           , "Prefabs/BGs/BG2" },
            { PrefabID.BG3           , "Prefabs/BGs/BG3" },
            { PrefabID.BG4           , "Prefabs/BGs/BG4" },
            { PrefabID.BG5           , "Prefabs/BGs/BG5" },
            { PrefabID.BG6           , "Prefabs/BGs/BG6" },
            { PrefabID.BG7           , "Prefabs/BGs/BG7" },
            { PrefabID.BG8           , "Prefabs/BGs/BG8" },
            { PrefabID.BG9           , "Prefabs/BGs/BG9" },
            { PrefabID.BG10           , "Prefabs/BGs/BG10" },
            { PrefabID.BG11           , "Prefabs/BGs/BG11" },
            { PrefabID.BG12           , "Prefabs/BGs/BG12" },
            { PrefabID.BG13           , "Prefabs/BGs/BG13" },
            { PrefabID.BG14           , "Prefabs/BGs/BG14" },
            { PrefabID.BG15           , "Prefabs/BGs/BG15" },
            { PrefabID.BG16           , "Prefabs/BGs/BG16" },
            { PrefabID.BG17           , "Prefabs/BGs/BG17" },
            { PrefabID.BG18           , "Prefabs/BGs/BG18" },
            { PrefabID.BG19           , "Prefabs/BGs/BG19" },
            { PrefabID.BG20           , "Prefabs/BGs/BG20" },
            { PrefabID.BG21           , "Prefabs/BGs/BG21" },
            { PrefabID.BG22           , "Prefabs/BGs/BG22" },
            { PrefabID.BG23           , "Prefabs/BGs/BG23" },
            { PrefabID.BG24           , "Prefabs/BGs/BG24" },
            { PrefabID.BG25           , "Prefabs/BGs/BG25" },
            { PrefabID.BG26           , "Prefabs/BGs/BG26" },
            { PrefabID.BG27           , "Prefabs/BGs/BG27" },
            { PrefabID.BG28           , "Prefabs/BGs/BG28" },
            { PrefabID.BG29           , "Prefabs/BGs/BG29" },

            { PrefabID.Counter           , "Prefabs/BGs/coffeeSet" },
        };

        /// <summary>
        /// Starts empty for each instance and is handed to the base class through
        /// GetPrefabDictionary.
        /// </summary>
        private Dictionary<PrefabID, GameObject> m_prefabDictionary;

        #endregion

        #region Sprite Data

        /// <summary>
        /// Cafe1 to Cafe29 map to cafe1 to cafe29 in the same theme folder. For example,
        /// SpriteID.Cafe7 maps to "Source/UI/Cafe Theme/cafe7".
        /// </summary>
        private static readonly Dictionary<SpriteID, string> s_spritePathDictionary = new Dictionary<SpriteID, string>
        {
            { SpriteID.Cafe1, "Source/UI/Cafe Theme/cafe1" },
            { SpriteID.Cafe2, "Source/UI/Cafe Theme/cafe2" },
            { SpriteID.Cafe3, "Source/UI/Cafe Theme/cafe3" },
            { SpriteID.Cafe4, "Source/UI/Cafe Theme/cafe4" },
            { SpriteID.Cafe5, "Source/UI/Cafe Theme/cafe5" },
            { SpriteID.Cafe6, "Source/UI/Cafe Theme/cafe6" },
            { SpriteID.Cafe7, "Source/UI/Cafe Theme/cafe7" },
            { SpriteID.Cafe8, "Source/UI/Cafe Theme/cafe8" },
            { SpriteID.Cafe9, "Source/UI/Cafe Theme/cafe9" },
            { SpriteID.Cafe10, "Source/UI/Cafe Theme/cafe10" },
            { SpriteID.Cafe11, "Source/UI/Cafe Theme/cafe11" },
            { SpriteID.Cafe12, "Source/UI/Cafe Theme/cafe12" },
            { SpriteID.Cafe13, "Source/UI/Cafe Theme/cafe13" },
            { SpriteID.Cafe14, "Source/UI/Cafe Theme/cafe14" },
            { SpriteID.Cafe15, "Source/UI/Cafe Theme/cafe15" },
            { SpriteID.Cafe16, "Source/UI/Cafe Theme/cafe16" },
            { SpriteID.Cafe17, "Source/UI/Cafe Theme/cafe17" },
            { SpriteID.Cafe18, "Source/UI/Cafe Theme/cafe18" },
            { SpriteID.Cafe19, "Source/UI/Cafe Theme/cafe19" },
            { SpriteID.Cafe20, "Source/UI/Cafe Theme/cafe20" },
            { SpriteID.Cafe21, "Source/UI/Cafe Theme/cafe21" },
            { SpriteID.Cafe22, "Source/UI/Cafe Theme/cafe22" },
            { SpriteID.Cafe23, "Source/UI/Cafe Theme/cafe23" },
            { SpriteID.Cafe24, "Source/UI/Cafe Theme/cafe24" },
            { SpriteID.Cafe25, "Source/UI/Cafe Theme/cafe25" },
            { SpriteID.Cafe26, "Source/UI/Cafe Theme/cafe26" },
            { SpriteID.Cafe27, "Source/UI/Cafe Theme/cafe27" },
            { SpriteID.Cafe28, "Source/UI/Cafe Theme/cafe28" },
            { SpriteID.Cafe29, "Source/UI/Cafe Theme/cafe29" },
        };

        private Dictionary<SpriteID, Sprite> m_spriteDictionary;

        #endregion

        #region Spritesheet Data

        /// <summary>
        /// Empty, so this pack defines no spritesheet paths; lookups through this table find no
        /// entry.
        /// </summary>
        private static readonly Dictionary<SpritesheetID, string> s_spritesheetPathDictionary = new Dictionary<SpritesheetID, string>
        {
        };

        private Dictionary<SpritesheetID, Sprite[]> m_spritesheetDictionary;

        #endregion

        #region Material Data

        /// <summary>
        /// Empty, so this pack defines no material paths.
        /// </summary>
        private static readonly Dictionary<MaterialID, string> s_materialPathDictionary = new Dictionary<MaterialID, string>
        {
        };

        private Dictionary<MaterialID, Material> m_materialDictionary;

        #endregion

        #region SVGAsset Data

        /// <summary>
        /// Empty, so this pack defines no SVG asset paths.
        /// </summary>
        private static readonly Dictionary<SVGAssetID, string> s_svgAssetPathDictionary = new Dictionary<SVGAssetID, string>
        {
        };

        private Dictionary<SVGAssetID, SVGImporter.SVGAsset> m_svgAssetDictionary;

        #endregion

        public GameResourceManager()
        {
            // The first and last prefab IDs of this pack's range are stored in fields of the base
            // class.
            m_startPrefabID = PrefabID.GAME_START;
            m_endPrefabID = PrefabID.GAME_END;

            // The sprite ID range is stored the same way as the prefab range.
            m_startSpriteID = SpriteID.GAME_START;
            m_endSpriteID = SpriteID.GAME_END; 

            m_prefabDictionary = new Dictionary<PrefabID, GameObject>();
            m_spriteDictionary = new Dictionary<SpriteID, Sprite>();
            m_spritesheetDictionary = new Dictionary<SpritesheetID, Sprite[]>();
            m_svgAssetDictionary = new Dictionary<SVGAssetID, SVGImporter.SVGAsset>();
        }

        /// <summary>
        /// Identifies these tables as belonging to the Game resource pack.
        /// </summary>
        public override ResourcePack GetResourcePack()
        {
            return ResourcePack.Game;
        }

        #region Dictionary Getter Functions

        /// <summary>
        /// The path tables are static and shared by every instance, while the object caches below
        /// belong to each instance.
        /// </summary>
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

        protected override Dictionary<SVGAssetID, SVGImporter.SVGAsset> GetSVGAssetDictionary()
        {
            return m_svgAssetDictionary;
        }
        #endregion

        /// <summary>
        /// Each cache is cleared and then set to null, so getter calls made after destruction
        /// return null instead of stale objects.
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
        }
    }
}
