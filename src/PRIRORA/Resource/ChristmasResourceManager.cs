/*
 * Supplies the Christmas resource pack's tables to the ResourceManager base class: static maps
 * from resource IDs to asset paths, and per-instance dictionaries that serve as caches for loaded
 * assets. The protected getter overrides hand each map and cache to the base class. The
 * constructor also sets the start and end IDs that bound the Christmas entries in the shared
 * PrefabID and SVGAssetID enums. _Destroy empties and releases the caches.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PRIRORA.Resource
{
	public class ChristmasResourceManager : ResourceManager
	{
		/// <summary>
		/// base() runs before this body, and these cache fields have no initializers, so any getter
		/// call made from the base constructor would still see null caches.
		/// </summary>
		public ChristmasResourceManager() : base() 
		{
			m_startPrefabID = PrefabID.CHRISTMAS_START;
			m_endPrefabID = PrefabID.CHRISTMAS_END;
			m_startSVGAssetID = SVGAssetID.CHRISTMAS_START;
			m_endSVGAssetID = SVGAssetID.CHRISTMAS_END;

			m_prefabDictionary = new Dictionary<PrefabID,GameObject>();
			m_spriteDictionary = new Dictionary<SpriteID, Sprite>();
			m_spritesheetDictionary = new Dictionary<SpritesheetID, Sprite[]>();
			m_svgAssetDictionary = new Dictionary<SVGAssetID, SVGImporter.SVGAsset>();
		}
		
		#region Prefabs
		/// <summary>
		/// The map is static and readonly, so one instance is shared by every
		/// ChristmasResourceManager. Only the ChristmasPrepRoot prefab has a path here.
		/// </summary>
		private static readonly Dictionary<PrefabID, string> s_prefabPathDictionary = new Dictionary<PrefabID, string>()
		{
			{PrefabID.ChristmasPrepRoot, "Prefabs/Christmas Prep Root"},
		};

		private Dictionary<PrefabID, GameObject> m_prefabDictionary;
		#endregion

		#region Sprites
		/// <summary>
		/// The sprite, spritesheet and material path maps are empty, so this pack defines no paths
		/// for those kinds.
		/// </summary>
		private static readonly Dictionary<SpriteID, string> s_spritePathDictionary = new Dictionary<SpriteID, string>()
		{
		};
		private Dictionary<SpriteID, Sprite> m_spriteDictionary;
		#endregion

		#region Spritesheets
		private static readonly Dictionary<SpritesheetID, string> s_spritesheetPathDictionary = new Dictionary<SpritesheetID, string>()
		{
		};
		private Dictionary<SpritesheetID, Sprite[]> m_spritesheetDictionary;
		#endregion

		#region Materials
		private static readonly Dictionary<MaterialID, string> s_materialPathDictionary = new Dictionary<MaterialID, string>()
		{
		};
		private Dictionary<MaterialID, Material> m_materialDictionary;
		#endregion

		#region SVGAssets
		/// <summary>
		/// There are four SVG entries. The x3 and x5 candy cane variants each map to their own
		/// asset path rather than reusing the single candycane path.
		/// </summary>
		private static readonly Dictionary<SVGAssetID, string> s_svgAssetPathDictionary = new Dictionary<SVGAssetID, string>()
		{
			{SVGAssetID.CandyCane, "Source/Minigames/chrismas game/candycane"},
			{SVGAssetID.CandyCaneX3, "Source/Minigames/chrismas game/candycane_x3"},
			{SVGAssetID.CandyCaneX5, "Source/Minigames/chrismas game/candycane_x5"},
			{SVGAssetID.Coal, "Source/Minigames/chrismas game/coal"}
		};
		private Dictionary<SVGAssetID, SVGImporter.SVGAsset> m_svgAssetDictionary;
		#endregion

		#region ResourcePack
		/// <summary>
		/// Tags this manager as the Christmas pack.
		/// </summary>
		public override ResourcePack GetResourcePack()
		{
			return ResourcePack.Christmas;
		}
		#endregion

		#region Begin Overrides
		/// <summary>
		/// Path getters return the shared static maps, while cache getters return this instance's
		/// own dictionaries.
		/// </summary>
		protected override Dictionary<PrefabID, string> GetPrefabPathDictionary ()
		{
			return ChristmasResourceManager.s_prefabPathDictionary;
		}

		protected override Dictionary<PrefabID,GameObject> GetPrefabDictionary ()
		{
			return m_prefabDictionary;
		}

		protected override Dictionary<SpriteID, string> GetSpritePathDictionary ()
		{
			return ChristmasResourceManager.s_spritePathDictionary;
		}

		protected override Dictionary<SpriteID, Sprite> GetSpriteDictionary ()
		{
			return m_spriteDictionary;
		}
		
		protected override Dictionary<SpritesheetID, string> GetSpritesheetPathDictionary ()
		{
			return ChristmasResourceManager.s_spritesheetPathDictionary;
		}

		protected override Dictionary<SpritesheetID, Sprite[]> GetSpritesheetDictionary ()
		{
			return m_spritesheetDictionary;
		}
		
		protected override Dictionary<MaterialID, string> GetMaterialPathDictionary ()
		{
			return ChristmasResourceManager.s_materialPathDictionary;
		}

		protected override Dictionary<MaterialID, Material> GetMaterialDictionary ()
		{
			return m_materialDictionary;
		}

		protected override Dictionary<SVGAssetID, string> GetSVGAssetPathDictionary()
		{
			return ChristmasResourceManager.s_svgAssetPathDictionary;
		}

		protected override Dictionary<SVGAssetID, SVGImporter.SVGAsset> GetSVGAssetDictionary()
		{
			return m_svgAssetDictionary;
		}

		/// <summary>
		/// Each cache is cleared before being nulled, so callers still holding the dictionary
		/// reference from a getter see it emptied. The null checks make a repeated call do nothing.
		/// </summary>
		protected override void _Destroy ()
		{
			// Prefabs
			if (m_prefabDictionary != null)
			{
				m_prefabDictionary.Clear();
				m_prefabDictionary = null;
			}
			
			// Sprites
			if (m_spriteDictionary != null)
			{
				m_spriteDictionary.Clear();
				m_spriteDictionary = null;
			}
			
			// Spritesheets
			if (m_spritesheetDictionary != null)
			{
				m_spritesheetDictionary.Clear();
				m_spritesheetDictionary = null;
			}
		}
		#endregion
	}
}
