/*
 * Maps minigame asset IDs to load paths and keeps a cache dictionary for each asset kind, handing
 * both to the ResourceManager base class through the overridden getters. The path tables are
 * static and read-only, so every instance shares them, while the caches are created per instance
 * in the constructor. The constructor also sets the prefab ID range this manager covers. _Destroy
 * clears and drops the prefab, sprite and spritesheet caches, after which their getters return
 * null.
 */
using UnityEngine;
using System.Collections.Generic;
using PRIRORA.Resource;
using PRIRORA;

namespace PRIRORA.Resource
{
    public class MinigameResourceManager : ResourceManager
    {
        /// <summary>
        /// Prefab ID to path table. MiniGameMenu's initialization fetches its root object through
        /// ResourceLoader.GetResource(PrefabID.MiniGameMenu), which matches the last entry here.
        /// The collection initializer calls Dictionary.Add, so a repeated key throws when the type
        /// is first initialized.
        /// </summary>
        private static readonly Dictionary<PrefabID, string> s_prefabPathDictionary = new Dictionary<PrefabID, string>()
        {
            { PrefabID.TargetShoot, "Prefabs/Target Minigame Root" },
            { PrefabID.FrappeGame, "Prefabs/Frappe Minigame Root" },
            { PrefabID.StageGame, "Prefabs/Stage Minigame Root" },
            { PrefabID.PrizeRoot, "Prefabs/Prizes Root" },
            { PrefabID.MiniGameMenu, "Prefabs/MiniGameRoot" },

        };

        /// <summary>
        /// This table is empty, so this manager supplies no sprite paths; the spritesheet and
        /// material tables below are empty in the same way.
        /// </summary>
        private static readonly Dictionary<SpriteID, string> s_spritePathDictionary = new Dictionary<SpriteID, string>()
        {
        };

        private static readonly Dictionary<SpritesheetID, string> s_spritesheetPathDictionary = new Dictionary<SpritesheetID, string>()
        {
        };

        private static readonly Dictionary<MaterialID, string> s_materialPathDictionary = new Dictionary<MaterialID, string>()
        {
        };

        /// <summary>
        /// SVG asset paths grouped by folder: the drama play, frappe game, stage game and prizes
        /// screen art. The colour names in the IDs do not match the file names, for example Art_Red
        /// maps to bucket_paint and Request_Yellow maps to icn_materials, so edit entries by their
        /// paths rather than by their names.
        /// </summary>
        private static readonly Dictionary<SVGAssetID, string> s_svgAssetPathDictionary = new Dictionary<SVGAssetID, string>()
        {
            { SVGAssetID.Action_Button_Pressed, "Source/Minigames/drama play/btn_action_pressed" },
            { SVGAssetID.Speech_Bubble_1, "Source/Minigames/drama play/SpeechBubble_teal1" },
            { SVGAssetID.Speech_Bubble_2, "Source/Minigames/drama play/SpeechBubble_teal2" },
            { SVGAssetID.Speech_Bubble_3, "Source/Minigames/drama play/SpeechBubble_teal3" },
            { SVGAssetID.Speech_Bubble_4, "Source/Minigames/drama play/SpeechBubble_teal4" },

            { SVGAssetID.Cue_O, "Source/Minigames/frappe game/Cue_O" },
            { SVGAssetID.Cue_X, "Source/Minigames/frappe game/Cue_X" },
            { SVGAssetID.Frappe_Coffee, "Source/Minigames/frappe game/Frappe_coffee" },
            { SVGAssetID.Frappe_Matcha, "Source/Minigames/frappe game/Frappe_matcha" },
            { SVGAssetID.Frappe_Strawberry, "Source/Minigames/frappe game/Frappe_strawberry" },
            { SVGAssetID.Request_Coffee, "Source/Minigames/frappe game/icn_coffee" },
            { SVGAssetID.Request_Matcha, "Source/Minigames/frappe game/icn_matcha" },
            { SVGAssetID.Request_Strawberry, "Source/Minigames/frappe game/icn_strawberry" },
    
            { SVGAssetID.Art_Blue, "Source/Minigames/stage game/bucket_colorpencils" },
            { SVGAssetID.Art_Yellow, "Source/Minigames/stage game/bucket_materials" },
            { SVGAssetID.Art_Red, "Source/Minigames/stage game/bucket_paint" },
            { SVGAssetID.Request_Blue, "Source/Minigames/stage game/icn_colorpencil" },
            { SVGAssetID.Request_Yellow, "Source/Minigames/stage game/icn_materials" },
            { SVGAssetID.Request_Red, "Source/Minigames/stage game/icn_materials_paint" },

            { SVGAssetID.Bubble_White, "Source/Minigames/frappe game/speechbubble_white" },
            { SVGAssetID.Bubble_Green, "Source/Minigames/frappe game/speechbubble_green" },
            { SVGAssetID.Bubble_Red, "Source/Minigames/frappe game/speechbubble_red" },
            { SVGAssetID.ConvertGemToImage, "Source/Minigames/prizesScreen/icn_Gemtoticket_plain" },
        };

        public MinigameResourceManager() : base()
        {
            // Bounds the prefab IDs this manager covers, from MINIGAMES_START to MINIGAMES_END,
            // which the base class reads through these fields.
            m_startPrefabID = PrefabID.MINIGAMES_START;
            m_endPrefabID = PrefabID.MINIGAMES_END;

            // Each instance starts with its own empty caches, while the path tables above stay
            // shared across all instances.
            m_prefabDictionary = new Dictionary<PrefabID, GameObject>();
            m_spriteDictionary = new Dictionary<SpriteID, Sprite>();
            m_spritesheetDictionary = new Dictionary<SpritesheetID, Sprite[]>();
            m_svgAssetDictionary = new Dictionary<SVGAssetID, SVGImporter.SVGAsset>();
        }

        public override ResourcePack GetResourcePack()
        {
            // Reports which resource pack this manager belongs to; it returns the same pack value
            // on every call.
            return ResourcePack.Tanabata;
        }

        protected override Dictionary<PrefabID, string> GetPrefabPathDictionary()
        {
            return s_prefabPathDictionary;
        }

        /// <summary>
        /// Instance cache for loaded prefabs, returned by the getter below and emptied by _Destroy.
        /// </summary>
        private Dictionary<PrefabID, GameObject> m_prefabDictionary;
        protected override Dictionary<PrefabID, GameObject> GetPrefabDictionary()
        {
            return m_prefabDictionary;
        }

        protected override Dictionary<SpriteID, string> GetSpritePathDictionary()
        {
            return s_spritePathDictionary;
        }

        private Dictionary<SpriteID, Sprite> m_spriteDictionary;
        protected override Dictionary<SpriteID, Sprite> GetSpriteDictionary()
        {
            return m_spriteDictionary;
        }

        protected override Dictionary<SpritesheetID, string> GetSpritesheetPathDictionary()
        {
            return s_spritesheetPathDictionary;
        }

        private Dictionary<SpritesheetID, Sprite[]> m_spritesheetDictionary;
        protected override Dictionary<SpritesheetID, Sprite[]> GetSpritesheetDictionary()
        {
            return m_spritesheetDictionary;
        }

        protected override Dictionary<MaterialID, string> GetMaterialPathDictionary()
        {
            return s_materialPathDictionary;
        }

        private Dictionary<MaterialID, Material> m_materialDictionary;
        protected override Dictionary<MaterialID, Material> GetMaterialDictionary()
        {
            return m_materialDictionary;
        }

        protected override Dictionary<SVGAssetID, string> GetSVGAssetPathDictionary()
        {
            return s_svgAssetPathDictionary;
        }

        /// <summary>
        /// Instance cache for loaded SVG assets, created in the constructor and returned by the
        /// getter below.
        /// </summary>
        private Dictionary<SVGAssetID, SVGImporter.SVGAsset> m_svgAssetDictionary;
        protected override Dictionary<SVGAssetID, SVGImporter.SVGAsset> GetSVGAssetDictionary()
        {
            return m_svgAssetDictionary;
        }

        /// <summary>
        /// Clears each of the three caches before nulling it, so other references to the same
        /// dictionary also see it empty. The null checks let a second call do nothing.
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
