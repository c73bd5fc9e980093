/*
 * Supplies the pillow-fight resource pack's lookup tables to the ResourceManager base class
 * through overrides. Each asset kind is served as a pair: a static table from ID to resource path,
 * shared by every instance, and a per-instance dictionary for loaded objects. The constructor
 * creates the per-instance dictionaries and sets the ID range for the pack. _Destroy later empties
 * and drops some of them.
 */
using System.Collections.Generic;

namespace PRIRORA.Resource
{
    public class PillowFightResourceManager : ResourceManager
    {
        #region Prefab path

        /// <summary>
        /// Only PillowFightRoot has a path here. The field is readonly, but that only fixes the
        /// reference. The returned dictionary can still be changed, and any change is seen by every
        /// instance.
        /// </summary>
        private static readonly Dictionary<PrefabID, string> s_prefabPathDictionary = new Dictionary<PrefabID, string> ()
        {
            {PrefabID.PillowFightRoot,               "Prefabs/Pillow Fight Root"  },
        };

        /// <summary>
        /// Holds loaded GameObjects per instance. It is created in the constructor and set to null
        /// by _Destroy, so GetPrefabDictionary returns null after teardown.
        /// </summary>
        private Dictionary<PrefabID, UnityEngine.GameObject> m_prefabDictionary;

        #endregion

        #region Sprite path

        /// <summary>
        /// Has no entries, so this pack defines no sprite paths.
        /// </summary>
        private static readonly Dictionary<SpriteID, string> s_spritePathDictionary = new Dictionary<SpriteID, string> ()
        {
        };

        private Dictionary<SpriteID, UnityEngine.Sprite> m_spriteDictionary;

        #endregion

        #region Spritesheet path

        /// <summary>
        /// Has no entries, so this pack defines no spritesheet paths. Each loaded value in
        /// m_spritesheetDictionary is an array of Sprites rather than one Sprite.
        /// </summary>
        private static readonly Dictionary<SpritesheetID, string> s_spritesheetPathDictionary = new Dictionary<SpritesheetID, string>()
        {
        };

        private Dictionary<SpritesheetID, UnityEngine.Sprite[]> m_spritesheetDictionary;

        #endregion

        #region Material path

        private static readonly Dictionary<MaterialID, string> s_materialPathDictionary = new Dictionary<MaterialID, string>()
        {
        };

        private Dictionary<MaterialID, UnityEngine.Material> m_materialDictionary;

        #endregion

        #region SVGFile path
        /// <summary>
        /// Three pillow asset IDs mapped to SVG source paths. The IDs are keys, so adding the same
        /// ID twice in this initializer throws when the type is first initialized.
        /// </summary>
        private static readonly Dictionary<SVGAssetID, string> s_svgAssetPathDictionary = new Dictionary<SVGAssetID, string>()
        {
            { SVGAssetID.Pillow_Hit,        "Source/Minigames/pillow fight/pillow_teal" },
            { SVGAssetID.Pillow_Miss,       "Source/Minigames/pillow fight/pillow_salmon" },
            { SVGAssetID.Pillow_Senpai,      "Source/Minigames/pillow fight/pillow_cream" },
        };

        /// <summary>
        /// Holds loaded SVGAssets per instance. It is created in the constructor, and _Destroy
        /// leaves it as it is.
        /// </summary>
        private Dictionary<SVGAssetID, SVGImporter.SVGAsset> m_svgAssetDictionary;
        #endregion

        #region 公開メソッド
        public PillowFightResourceManager()
            : base ()
        {
            // メンバ変数初期化
            m_startPrefabID = PrefabID.PILLOWFIGHT_START;
            // These start/end fields are not declared in this class, so they come from
            // ResourceManager. Each pair marks the PILLOWFIGHT_START to PILLOWFIGHT_END span of
            // IDs for this pack.
            m_endPrefabID = PrefabID.PILLOWFIGHT_END;
            m_startSVGAssetID = SVGAssetID.PILLOWFIGHT_START;
            m_endSVGAssetID = SVGAssetID.PILLOWFIGHT_END;
            // The per-instance dictionaries are created empty here, so their getters return empty
            // collections until something fills them.
            m_prefabDictionary = new Dictionary<PrefabID, UnityEngine.GameObject>();
            m_spriteDictionary = new Dictionary<SpriteID, UnityEngine.Sprite>();
            m_spritesheetDictionary = new Dictionary<SpritesheetID, UnityEngine.Sprite[]>();
            m_svgAssetDictionary = new Dictionary<SVGAssetID, SVGImporter.SVGAsset>();
        }
        #endregion

        #region ResourceManagerの実装
        public override ResourcePack GetResourcePack()
        {
            // Returns the fixed pack tag that ties this manager to the pillow-fight content.
            return ResourcePack.PillowFight;
        }
        #endregion

        #region オーバーライドメソッド

        /// <summary>
        /// プレハブのパスの辞書を取得します。
        /// </summary>
        /// <returns>辞書</returns>
        protected override Dictionary<PrefabID, string> GetPrefabPathDictionary()
        {
            // Hands back the shared static table itself, not a copy.
            return s_prefabPathDictionary;
        }

        /// <summary>
        /// プレハブの辞書を取得します。
        /// </summary>
        /// <returns>辞書</returns>
        protected override Dictionary<PrefabID, UnityEngine.GameObject> GetPrefabDictionary()
        {
            // Returns the current field value, which is null once _Destroy has run.
            return m_prefabDictionary;
        }

        /// <summary>
        /// スプライトのパスの辞書を取得します。
        /// </summary>
        /// <returns>辞書</returns>
        protected override Dictionary<SpriteID, string> GetSpritePathDictionary()
        {
            return s_spritePathDictionary;
        }

        /// <summary>
        /// スプライトの辞書を取得します。
        /// </summary>
        /// <returns>辞書</returns>
        protected override Dictionary<SpriteID, UnityEngine.Sprite> GetSpriteDictionary()
        {
            return m_spriteDictionary;
        }


        /// <summary>
        /// スプライトシートのパス辞書を取得します。
        /// </summary>
        /// <returns>辞書</returns>
        protected override Dictionary<SpritesheetID, string> GetSpritesheetPathDictionary()
        {
            return s_spritesheetPathDictionary;
        }

        /// <summary>
        /// スプライトシートの辞書を取得します。
        /// </summary>
        /// <returns>辞書</returns>
        protected override Dictionary<SpritesheetID, UnityEngine.Sprite[]> GetSpritesheetDictionary()
        {
            return m_spritesheetDictionary;
        }


        /// <summary>
        /// マテリアルのパス辞書を取得します。
        /// </summary>
        /// <returns>辞書</returns>
        protected override Dictionary<MaterialID, string> GetMaterialPathDictionary()
        {
            return s_materialPathDictionary;
        }

        /// <summary>
        /// マテリアルの辞書を取得します。
        /// </summary>
        /// <returns>辞書</returns>
        protected override Dictionary<MaterialID, UnityEngine.Material> GetMaterialDictionary()
        {
            return m_materialDictionary;
        }

        /// <summary>
        /// SVGファイルパスの辞書を取得します。
        /// </summary>
        /// <returns>辞書</returns>
        protected override Dictionary<SVGAssetID, string> GetSVGAssetPathDictionary()
        {
            // Hands back the shared static SVG path table itself, not a copy.
            return s_svgAssetPathDictionary;
        }

        /// <summary>
        /// SVGファイルの辞書を取得します。
        /// </summary>
        /// <returns>辞書</returns>
        protected override Dictionary<SVGAssetID, SVGImporter.SVGAsset> GetSVGAssetDictionary()
        {
            return m_svgAssetDictionary;
        }

        /// <summary>
        /// 開放
        /// </summary>
        protected override void _Destroy()
        {
            // Each block first checks for null, so a second _Destroy call skips it instead of
            // throwing. Each dictionary is cleared before its reference is dropped.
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
            // Spritesheets are the last kind released here. The material and SVG dictionaries are
            // not touched by this method.
            if (m_spritesheetDictionary != null)
            {
                m_spritesheetDictionary.Clear();
                m_spritesheetDictionary = null;
            }
        }
        #endregion
    }
}
