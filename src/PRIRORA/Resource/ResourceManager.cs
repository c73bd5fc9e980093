using System.Collections.Generic;

using UnityEngine;

using SVGImporter;

namespace PRIRORA.Resource
{
	/// <summary>
	/// The base of the resource managers of each resource pack. A subclass gives its path tables
	/// (static, id to Resources path) and its caches (per instance). An asset is loaded with
	/// Resources.Load the first time it is asked for and then kept in the cache; an id with no
	/// path gives null. Initialize either marks the manager ready at once (isSkipInit) or has
	/// Update preload every table, one kind of asset a frame.
	/// </summary>
	public abstract class ResourceManager
	{
		public enum LoadingPhase
		{
			Prefabs,
			Sprites,
			Spritesheets,
			Materials,
			SVGAssets,
			Done
		}

		protected PrefabID m_startPrefabID;
		protected PrefabID m_endPrefabID;
		protected SpriteID m_startSpriteID;
		protected SpriteID m_endSpriteID;
		protected SVGAssetID m_startSVGAssetID;
		protected SVGAssetID m_endSVGAssetID;

		private LoadingPhase m_phase = LoadingPhase.Prefabs;
		private bool m_isLoading = false;
		private bool m_isInitialized = false;

		public ResourceManager()
		{
		}

		#region ABSTRACT FUNCTIONS
		public abstract ResourcePack GetResourcePack();

		protected abstract Dictionary<PrefabID, string> GetPrefabPathDictionary();
		protected abstract Dictionary<PrefabID, GameObject> GetPrefabDictionary();
		protected abstract Dictionary<SpriteID, string> GetSpritePathDictionary();
		protected abstract Dictionary<SpriteID, Sprite> GetSpriteDictionary();
		protected abstract Dictionary<SpritesheetID, string> GetSpritesheetPathDictionary();
		protected abstract Dictionary<SpritesheetID, Sprite[]> GetSpritesheetDictionary();
		protected abstract Dictionary<MaterialID, string> GetMaterialPathDictionary();
		protected abstract Dictionary<MaterialID, Material> GetMaterialDictionary();
		protected abstract Dictionary<SVGAssetID, string> GetSVGAssetPathDictionary();
		protected abstract Dictionary<SVGAssetID, SVGAsset> GetSVGAssetDictionary();

		protected abstract void _Destroy();
		#endregion

		#region LOADING
		public bool IsInitialized { get { return m_isInitialized; } }

		public LoadingPhase Phase { get { return m_phase; } }

		/// <summary>
		/// From 0 to 1 as the phases go by.
		/// </summary>
		public float LoadingPercentage { get { return (float)m_phase / (float)LoadingPhase.Done; } }

		/// <summary>
		/// With isSkipInit nothing is preloaded and the manager is ready at once; assets then load
		/// on demand. Calling it again on a ready manager changes nothing.
		/// </summary>
		public void Initialize(bool isSkipInit)
		{
			if (m_isInitialized || m_isLoading) return;

			if (isSkipInit)
			{
				m_phase = LoadingPhase.Done;
				m_isInitialized = true;
				return;
			}

			m_phase = LoadingPhase.Prefabs;
			m_isLoading = true;
		}

		/// <summary>
		/// Preloads one kind of asset each call until every table is cached.
		/// </summary>
		public void Update(float dt)
		{
			if (!m_isLoading) return;

			switch (m_phase)
			{
				case LoadingPhase.Prefabs:
					_Preload(GetPrefabPathDictionary(), GetPrefabDictionary(), _LoadPrefab);
					break;
				case LoadingPhase.Sprites:
					_Preload(GetSpritePathDictionary(), GetSpriteDictionary(), _LoadSprite);
					break;
				case LoadingPhase.Spritesheets:
					_Preload(GetSpritesheetPathDictionary(), GetSpritesheetDictionary(), _LoadSpritesheet);
					break;
				case LoadingPhase.Materials:
					_Preload(GetMaterialPathDictionary(), GetMaterialDictionary(), _LoadMaterial);
					break;
				case LoadingPhase.SVGAssets:
					_Preload(GetSVGAssetPathDictionary(), GetSVGAssetDictionary(), _LoadSVGAsset);
					break;
			}

			m_phase++;
			if (m_phase == LoadingPhase.Done)
			{
				m_isLoading = false;
				m_isInitialized = true;
			}
		}

		public void Destroy()
		{
			_Destroy();
		}
		#endregion

		#region GET RESOURCE
		/// <summary>
		/// Returns a new instance of the prefab, since callers reparent, rescale and destroy it.
		/// </summary>
		public GameObject GetResource(PrefabID id)
		{
			GameObject prefab = _GetCached(id, GetPrefabPathDictionary(), GetPrefabDictionary(), _LoadPrefab);
			if (prefab == null) return null;

			return (GameObject)Object.Instantiate(prefab);
		}

		public Sprite GetResource(SpriteID id)
		{
			return _GetCached(id, GetSpritePathDictionary(), GetSpriteDictionary(), _LoadSprite);
		}

		public Sprite[] GetResource(SpritesheetID id)
		{
			return _GetCached(id, GetSpritesheetPathDictionary(), GetSpritesheetDictionary(), _LoadSpritesheet);
		}

		public Material GetResource(MaterialID id)
		{
			return _GetCached(id, GetMaterialPathDictionary(), GetMaterialDictionary(), _LoadMaterial);
		}

		public SVGAsset GetResource(SVGAssetID id)
		{
			return _GetCached(id, GetSVGAssetPathDictionary(), GetSVGAssetDictionary(), _LoadSVGAsset);
		}
		#endregion

		#region HELPERS
		private delegate T LoadDelegate<T>(string path);

		private static GameObject _LoadPrefab(string path) { return Resources.Load<GameObject>(path); }
		private static Sprite _LoadSprite(string path) { return Resources.Load<Sprite>(path); }
		// A sheet is the sprites of one texture; Resources.Load gives one sprite, not the sheet, and
		// no table names a sheet, so a sheet is only found when already cached.
		private static Sprite[] _LoadSpritesheet(string path) { return null; }
		private static Material _LoadMaterial(string path) { return Resources.Load<Material>(path); }
		private static SVGAsset _LoadSVGAsset(string path) { return Resources.Load<SVGAsset>(path); }

		/// <summary>
		/// Looks the id up in the cache, else loads it from its path and caches it. A cache that
		/// the subclass never made (null) just means nothing is kept.
		/// </summary>
		private static T _GetCached<TID, T>(TID id, Dictionary<TID, string> paths, Dictionary<TID, T> cache, LoadDelegate<T> load) where T : class
		{
			T resource = null;
			if (cache != null && cache.TryGetValue(id, out resource) && resource != null)
			{
				return resource;
			}

			string path = null;
			if (paths == null || !paths.TryGetValue(id, out path)) return null;

			resource = load(path);
			if (resource != null && cache != null)
			{
				cache[id] = resource;
			}

			return resource;
		}

		private static void _Preload<TID, T>(Dictionary<TID, string> paths, Dictionary<TID, T> cache, LoadDelegate<T> load) where T : class
		{
			if (paths == null || cache == null) return;

			foreach (KeyValuePair<TID, string> entry in paths)
			{
				if (cache.ContainsKey(entry.Key)) continue;

				T resource = load(entry.Value);
				if (resource != null)
				{
					cache[entry.Key] = resource;
				}
			}
		}
		#endregion
	}
}
