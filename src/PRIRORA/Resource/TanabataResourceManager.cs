/*
 * Supplies the Tanabata resource pack's asset tables to the ResourceManager base. For each asset
 * kind it pairs a static table of resource paths with a per-instance dictionary for loaded
 * objects, and returns both through overrides. Only prefabs and SVG assets have paths here; the
 * sprite, spritesheet and material path tables are empty. The constructor sets the ID ranges this
 * pack covers, and _Destroy releases the prefab, sprite and spritesheet caches.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PRIRORA.Resource
{

    public class TanabataResourceManager : ResourceManager
    {

        #region Prefab

        // prefabs
        private static readonly Dictionary<PrefabID, string> s_prefabPathDictionary = new Dictionary<PrefabID, string>()
        {
            { PrefabID.TanabataRoot, "Prefabs/Tanabata Root" },
            { PrefabID.TanabataListRoot, "Prefabs/Tanabata List Root" },
        };
        /// <summary>
        /// Each instance owns its own cache of loaded prefabs, kept apart from the static path
        /// table. That lets _Destroy clear and drop the cache while the paths stay shared by all
        /// instances.
        /// </summary>
        private Dictionary<PrefabID, GameObject> m_prefabDictionary = new Dictionary<PrefabID, GameObject>();
        protected override Dictionary<PrefabID, string> GetPrefabPathDictionary() { return s_prefabPathDictionary; }
        protected override Dictionary<PrefabID, GameObject> GetPrefabDictionary() { return m_prefabDictionary; }

        #endregion

        #region Sprite

        // sprites
        private static readonly Dictionary<SpriteID, string> s_spritePathDictionary = new Dictionary<SpriteID, string>()
        {
        };
        private Dictionary<SpriteID, Sprite> m_spriteDictionary = new Dictionary<SpriteID, Sprite>();
        protected override Dictionary<SpriteID, string> GetSpritePathDictionary() { return s_spritePathDictionary; }
        protected override Dictionary<SpriteID, Sprite> GetSpriteDictionary() { return m_spriteDictionary; }

        #endregion

        #region Spritesheet

        // spritesheeets
        private static readonly Dictionary<SpritesheetID, string> s_spritesheetPathDictionary = new Dictionary<SpritesheetID, string>()
        {
        };
        private Dictionary<SpritesheetID, Sprite[]> m_spritesheetDictionary = new Dictionary<SpritesheetID, Sprite[]>();
        protected override Dictionary<SpritesheetID, string> GetSpritesheetPathDictionary() { return s_spritesheetPathDictionary; }
        protected override Dictionary<SpritesheetID, Sprite[]> GetSpritesheetDictionary() { return m_spritesheetDictionary; }

        #endregion

        #region Material

        // materials
        private static readonly Dictionary<MaterialID, string> s_materialPathDictionary = new Dictionary<MaterialID, string>()
        {
        };
        private Dictionary<MaterialID, Material> m_materialDictionary;
        protected override Dictionary<MaterialID, string> GetMaterialPathDictionary() { return s_materialPathDictionary; }
        protected override Dictionary<MaterialID, Material> GetMaterialDictionary() { return m_materialDictionary; }

        #endregion

        #region SVGAsset

        // svg assets
        private static readonly Dictionary<SVGAssetID, string> s_svgAssetPathDictionary = new Dictionary<SVGAssetID, string>()
        {
            { SVGAssetID.Tanzaku1, "Source/UI/Tanabata/tanzaku_wishpaper_peach" },
            { SVGAssetID.Tanzaku2, "Source/UI/Tanabata/tanzaku_wishpaper_periwinkle" },
            { SVGAssetID.Tanzaku3, "Source/UI/Tanabata/tanzaku_wishpaper_red" },
            { SVGAssetID.Tanzaku4, "Source/UI/Tanabata/tanzaku_wishpaper_rose" },
            { SVGAssetID.Tanzaku5, "Source/UI/Tanabata/tanzaku_wishpaper_teal" },
            { SVGAssetID.Tanzaku6, "Source/UI/Tanabata/tanzaku_wishpaper_yellow" },
        };
        /// <summary>
        /// Cache for loaded SVG assets. Its keys come from the six Tanzaku IDs whose paths are
        /// listed above.
        /// </summary>
        private Dictionary<SVGAssetID, SVGImporter.SVGAsset> m_svgAssetDictionary = new Dictionary<SVGAssetID, SVGImporter.SVGAsset>();
        protected override Dictionary<SVGAssetID, string> GetSVGAssetPathDictionary() { return s_svgAssetPathDictionary; }
        protected override Dictionary<SVGAssetID, SVGImporter.SVGAsset> GetSVGAssetDictionary() { return m_svgAssetDictionary; }

        #endregion

        /// <summary>
        /// Runs after the base constructor and sets the start and end IDs for prefabs and SVG
        /// assets, marking this pack's slice of the shared ID enums. The sprite, spritesheet and
        /// material ranges are not set here.
        /// </summary>
        public TanabataResourceManager() : base()
        {
            m_startPrefabID = PrefabID.TANABATA_START;
            m_endPrefabID = PrefabID.TANABATA_END;
            m_startSVGAssetID = SVGAssetID.TANABATA_START;
            m_endSVGAssetID = SVGAssetID.TANABATA_END;
        }

        /// <summary>
        /// Identifies the pack that this manager's tables belong to.
        /// </summary>
        public override ResourcePack GetResourcePack() { return ResourcePack.Tanabata; }

        #region Destroy

        /// <summary>
        /// Each cache is cleared before its field is nulled. Any caller still holding the
        /// dictionary returned by a getter therefore sees it empty. The null checks make a second
        /// call do nothing.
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

        #endregion

    }
}
