/*
 * Plugs the character pack into the shared ResourceManager: each override hands the base class
 * either a static ID-to-path table or this instance's dictionary of assets for that ID type. The
 * path tables are static, so every instance shares them, while _Destroy empties and drops three of
 * the asset dictionaries.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PRIRORA.Resource
{
    public partial class CharacterResourceManager : ResourceManager
    {
        public override ResourcePack GetResourcePack()
        {
            // Fixed value naming the pack this manager serves.
            return ResourcePack.Character;
        }

        protected override Dictionary<PrefabID, string> GetPrefabPathDictionary()
        {
            // Returns the static table itself rather than a copy, so changes made through it reach
            // every instance.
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
        
        protected override void _Destroy()
        {
            // The null check lets _Destroy run more than once, because later calls skip the block.
            if (m_prefabDictionary != null)
            {
                m_prefabDictionary.Clear();
                // Once this is null, GetPrefabDictionary returns null instead of an empty
                // dictionary.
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
