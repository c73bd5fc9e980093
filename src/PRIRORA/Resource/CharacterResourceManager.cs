/*
 * Keeps lookup tables for character assets. Static dictionaries map each asset ID to a path and
 * are shared by every instance, while each instance keeps its own dictionaries of loaded prefabs,
 * sprites, spritesheets, materials and SVG assets. The constructor sets the inherited ID ranges to
 * the character span.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PRIRORA.Resource
{
    public partial class CharacterResourceManager : ResourceManager
    {
        /// <summary>
        /// Because this table is static, all instances read the same paths, but each fills its own
        /// m_prefabDictionary.
        /// </summary>
        public static readonly Dictionary<PrefabID, string> s_prefabPathDictionary = new Dictionary<PrefabID, string>(new PrefabIDComparer());
        private Dictionary<PrefabID, GameObject> m_prefabDictionary = new Dictionary<PrefabID, GameObject>();

        public static readonly Dictionary<SpriteID, string> s_spritePathDictionary = new Dictionary<SpriteID, string>(new SpriteIDComparer());
        private Dictionary<SpriteID, Sprite> m_spriteDictionary = new Dictionary<SpriteID, Sprite>();

        private static readonly Dictionary<SpritesheetID, string> s_spritesheetPathDictionary = new Dictionary<SpritesheetID, string>(new SpritesheetIDComparer());
        /// <summary>
        /// A spritesheet ID maps to a whole array of sprites rather than a single one.
        /// </summary>
        private Dictionary<SpritesheetID, Sprite[]> m_spritesheetDictionary = new Dictionary<SpritesheetID, Sprite[]>();

        private static readonly Dictionary<MaterialID, string> s_materialPathDictionary = new Dictionary<MaterialID, string>(new MaterialIDComparer());
        private Dictionary<MaterialID, Material> m_materialDictionary;

        private static readonly Dictionary<SVGAssetID, string> s_svgAssetPathDictionary = new Dictionary<SVGAssetID, string>(new SVGAssetIDComparer());
        private Dictionary<SVGAssetID, SVGImporter.SVGAsset> m_svgAssetDictionary = new Dictionary<SVGAssetID, SVGImporter.SVGAsset>();


        #region Constructors
        /// <summary>
        /// Only prefab, sprite and SVG asset ranges are set to CHAR_START through CHAR_END;
        /// spritesheet and material ranges are not assigned here.
        /// </summary>
        public CharacterResourceManager()
        {
            m_startPrefabID = PrefabID.CHAR_START;
            m_endPrefabID = PrefabID.CHAR_END;
            m_startSpriteID = SpriteID.CHAR_START;
            m_endSpriteID = SpriteID.CHAR_END;
            m_startSVGAssetID = SVGAssetID.CHAR_START;
            m_endSVGAssetID = SVGAssetID.CHAR_END;
        }
        #endregion Constructors

    }

}
