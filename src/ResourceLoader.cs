using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// This class is responsible for starting the loading of resource packs; it also keeps track of those that have
/// finished loading, allowing them to be 'got' by other functions by sending the ID and getting the approriate
/// object back
/// </summary>
public class ResourceLoader : Manager
{
	private static System.Collections.Generic.List<PRIRORA.Resource.ResourceManager> s_resourceManagerLoadingList = null;
	private static System.Collections.Generic.Dictionary<ResourcePack, PRIRORA.Resource.ResourceManager> s_resourceManagerDictionary = null;

    private static float s_percentageLoaded = 0.0f;

	private static bool m_isLoading = false;
	private static int m_loadedNum = 0;

    bool m_isInitialized;

    public ResourceLoader()
    {
    }

    /// <summary>
    /// Convenience function to just ensure only one call needs to be made for loading in a resource pack
    /// </summary>
    private static void _LoadResourcePack(ResourcePack pack, bool isSkipInit = true, bool forceInit = false)
	{
		PRIRORA.Resource.ResourceManager manager = null;

		// Before _Initialize has run, the collections are null and loading requests are ignored.
		if (s_resourceManagerDictionary == null || s_resourceManagerLoadingList == null)
		{
			return;
		}

		// A pack that is already loaded is queued again only when forceInit is set. Otherwise the
		// call does nothing, and manager stays null, so Initialize is skipped.
		if (!s_resourceManagerDictionary.ContainsKey (pack)) {
			// A pack that already has a manager queued is not queued a second time.
			if (!s_resourceManagerLoadingList.Exists (m => m != null && m.GetResourcePack () == pack)) {
				manager = _GetManagerFromPack (pack);
			}
			if(manager != null && !s_resourceManagerLoadingList.Contains(manager)) {
				s_resourceManagerLoadingList.Add (manager);
			}
		} 
		else if (forceInit) {
			// The old manager is dropped from the dictionary without calling Destroy, unlike in
			// _UnloadResourcePack.
			s_resourceManagerDictionary.Remove(pack);

			manager = _GetManagerFromPack (pack);
			if(manager != null && !s_resourceManagerLoadingList.Contains(manager)) {
				s_resourceManagerLoadingList.Add (manager);
			}
		}

		if (manager != null) {
			// Once set, the loading flag is cleared only by the update loop, after the queue is
			// empty. Loading an already initialized manager leaves the flag as it was.
			m_isLoading = m_isLoading || !manager.IsInitialized;
			manager.Initialize (isSkipInit);
		}
	}

	private static PRIRORA.Resource.ResourceManager _GetManagerFromPack(ResourcePack rp)
	{
		PRIRORA.Resource.ResourceManager rm = null;

		switch (rp)
		{
		case ResourcePack.Main:
			rm = new PRIRORA.Resource.MainResourceManager ();
			break;
		case ResourcePack.Game:
			rm = new PRIRORA.Resource.GameResourceManager ();
			break;
		case ResourcePack.Options:
			rm = new PRIRORA.Resource.OptionsResourceManager ();
			break;
		case ResourcePack.Title:
			rm = new PRIRORA.Resource.TitleResourceManager ();
			break;
		case ResourcePack.Character:
			rm = new PRIRORA.Resource.CharacterResourceManager ();
			break;
		case ResourcePack.Item:
			rm = new PRIRORA.Resource.ItemResourceManager ();
			break;
		case ResourcePack.Interaction:
			rm = new PRIRORA.Resource.InteractionsResourceManager ();
			break;
		case ResourcePack.Tanabata:
			rm = new PRIRORA.Resource.TanabataResourceManager ();
			break;
		case ResourcePack.Minigames:
			rm = new PRIRORA.Resource.MinigameResourceManager ();
			break;
		case ResourcePack.SportsDay:
			rm = new PRIRORA.Resource.SportsDayResourceManager ();
			break;
		case ResourcePack.Christmas:
			rm = new PRIRORA.Resource.ChristmasResourceManager ();
			break;
		case ResourcePack.PillowFight:
			rm = new PRIRORA.Resource.PillowFightResourceManager ();
			break;
		// Egg and Size have no case here, so callers receive null for them.
		default:
			break;
		}

		return rm;
	}

    /// <summary>
    /// Convenience function to just ensure only one call needs to be made for unloading a resource pack
    /// </summary>
    private static void _UnloadResourcePack(ResourcePack pack)
	{
		if (s_resourceManagerDictionary != null) {
			PRIRORA.Resource.ResourceManager manager = null;

			// Unloading only affects packs that have finished loading. A pack still in the loading
			// list is not touched.
			if (s_resourceManagerDictionary.TryGetValue (pack, out manager)) {
				if(manager != null) {
					manager.Destroy ();
				}

				s_resourceManagerDictionary.Remove (pack);
			}
		}
	}

    /// <summary>
    /// Called every frame to check which resource pack has finished loading
    /// </summary>
    private void _UpdateResourceLoading(float dt)
    {
		if (s_resourceManagerLoadingList != null && s_resourceManagerDictionary != null)
        {
			m_loadedNum = 0;

			for (int i = 0; i < s_resourceManagerLoadingList.Count; ++i)
            {
				PRIRORA.Resource.ResourceManager rm = s_resourceManagerLoadingList[i];

				if(rm != null) {
					rm.Update (dt);

					// Progress counts each finished manager as one whole unit plus the current
					// one's fraction. With 4 queued managers and the head at 0.5, this gives (0 +
					// 0.5) / 4 = 0.125. Because finished managers leave the list, i stays 0 here,
					// and the denominator shrinks as packs finish.
					s_percentageLoaded = (i + rm.LoadingPercentage) / s_resourceManagerLoadingList.Count;

					// We are only done loading a resource manager when it is initialized
					// Specifically for the Main ResourceManager we add the inventory root separately
					if(rm.IsInitialized) {
						if(rm is PRIRORA.Resource.MainResourceManager) 
						{
							PRIRORA.Resource.MainResourceManager mrm = (PRIRORA.Resource.MainResourceManager)rm;
							// This adds the inventory root once the main manager finishes.
							// Dictionary.Add throws if the key already exists, so the main manager
							// must not already hold PrefabID.InventoryRoot when it initializes.
							mrm.m_prefabDictionary.Add (PrefabID.InventoryRoot, Resources.Load<GameObject> ("Prefabs/Inventory Root"));
						}

						// Some special case code to handle the null logic for when the entire loading operation is finished
						if(i+1 == s_resourceManagerLoadingList.Count)
						{
							s_percentageLoaded = 1.0f;
						}
						
						// The manager's phase is cast to int and summed into m_loadedNum. The sum
						// is reset to zero at the start of each update.
						m_loadedNum += (int)rm.Phase;

						// Add throws on a duplicate key. A pack must not reach the dictionary
						// twice, which is why a forced reload removes the old entry before
						// queueing a new manager.
						s_resourceManagerDictionary.Add (rm.GetResourcePack (), rm);
						s_resourceManagerLoadingList.RemoveAt (i--);
					}

					// Only the first non-null manager is updated per frame, so packs load one at a
					// time in queue order. Removing it with i-- and then breaking leaves the next
					// manager to start on the following frame.
					break;
				}
			}

			if(m_isLoading && s_resourceManagerLoadingList.Count == 0)
			{
				m_isLoading = false;
			}
		}
    }

    /// <summary>
    /// Used to determine whether the application is still loading things
    /// </summary>
    public static bool HasFinishedLoading
    {
        get
        {
            return !m_isLoading;
        }
    }

    /// <summary>
    /// Gets the percentage compled from a scale of 0f - 1f
    /// </summary>
    public static float LoadingPercentageComplete
    {
        get
        {
			// This reports 1 (complete) when nothing is loading or before initialization, so the
			// loading screen never waits on an empty queue.
			if(!m_isLoading || s_resourceManagerLoadingList == null || s_resourceManagerDictionary == null || s_resourceManagerLoadingList.Count == 0)
            {
                return 1.0f;
            }

            return s_percentageLoaded;
        }
    }

	/// <summary>
	/// Each branch uses exclusive bounds, so both ends of a range map elsewhere. For example, id 23
	/// falls through every branch. Any id outside all ranges returns ResourcePack.Size, which has
	/// no manager.
	/// </summary>
	private static ResourcePack _GetResourcePack(PrefabID id) {
		int prefabID = (int)id;
		
		if (prefabID > 0 && prefabID < 23) {
			return ResourcePack.Main;
		} else if (prefabID > 32 && prefabID < 64) {
			return ResourcePack.Game;
		} else if (prefabID > 27 && prefabID < 31) {
			return ResourcePack.Options;
		} else if (prefabID > 24 && prefabID < 26) {
			return ResourcePack.Title;
		} else if (prefabID > 65 && prefabID < 884) {
			return ResourcePack.Character;
		} else if (prefabID > 885 && prefabID < 886) {
			return ResourcePack.Item;
		} else if (prefabID > 887 && prefabID < 891) {
			return ResourcePack.Egg;
		} else if (prefabID > 892 && prefabID < 895) {
			return ResourcePack.Interaction;
		} else if (prefabID > 896 && prefabID < 899) {
			return ResourcePack.Tanabata;
		} else if (prefabID > 900 && prefabID < 906) {
			return ResourcePack.Minigames;
		} else if (prefabID > 907 && prefabID < 909) {
			return ResourcePack.SportsDay;
		} else if (prefabID > 910 && prefabID < 912) {
			return ResourcePack.Christmas;
		} else if (prefabID > 913 && prefabID < 915) {
			return ResourcePack.PillowFight;
		} else {
			return ResourcePack.Size;
		}
	}

	private static ResourcePack _GetResourcePack(SpriteID id) {
		int spriteID = (int)id;

		// Ranges with nothing between their bounds, such as (0, 1), (4, 5) and (2, 3), never
		// match. Those packs never receive sprites from this method.
		if (spriteID > 0 && spriteID < 1) {
			return ResourcePack.Main;
		} else if (spriteID > 6 && spriteID < 36) {
			return ResourcePack.Game;
		} else if (spriteID > 4 && spriteID < 5) {
			return ResourcePack.Options;
		} else if (spriteID > 2 && spriteID < 3) {
			return ResourcePack.Title;
		} else if (spriteID > 37 && spriteID < 229) {
			return ResourcePack.Item;
		} else if (spriteID > 230 && spriteID < 509) {
			return ResourcePack.Character;
		} else if (spriteID > 510 && spriteID < 675) {
			return ResourcePack.Interaction;
		} else {
			return ResourcePack.Size;
		}
	}

	private static ResourcePack _GetResourcePack(SpritesheetID id) {
		int spritesheedID = (int)id;
		
		if (spritesheedID > 0 && spritesheedID < 2) {
			return ResourcePack.Main;
		} else {
			return ResourcePack.Size;
		}
	}

	/// <summary>
	/// Every material id maps to Size, so GetResource(MaterialID) finds no manager in the
	/// dictionary and always returns null.
	/// </summary>
	private static ResourcePack _GetResourcePack(MaterialID id) {
		return ResourcePack.Size;
	}

	private static ResourcePack _GetResourcePack(SVGAssetID id) {
		int svgAssetID = (int)id;
		
		if (svgAssetID > 0 && svgAssetID < 80) {
			return ResourcePack.Main;
		} else if (svgAssetID > 81 && svgAssetID < 743) {
			return ResourcePack.Character;
		} else if (svgAssetID > 744 && svgAssetID < 773) {
			return ResourcePack.Item;
		} else if (svgAssetID > 774 && svgAssetID < 779) {
			return ResourcePack.Interaction;
		} else if (svgAssetID > 780 && svgAssetID < 787) {
			return ResourcePack.Tanabata;
		} else if (svgAssetID > 788 && svgAssetID < 812) {
			return ResourcePack.Minigames;
		} else if (svgAssetID > 813 && svgAssetID < 820) {
			return ResourcePack.SportsDay;
		} else if (svgAssetID > 821 && svgAssetID < 826) {
			return ResourcePack.Christmas;
		} else if (svgAssetID > 827 && svgAssetID < 831) {
			return ResourcePack.PillowFight;
		} else {
			return ResourcePack.Size;
		}
	}

    /// <summary>
    /// Loads a specified resource pack
    /// </summary>
    public static void LoadResourcePack(ResourcePack pack, bool isSkipInit = true, bool isForceInit = false)
	{ 
		_LoadResourcePack(pack, isSkipInit, isForceInit); 
	}

    /// <summary>
    /// Unloads a specified resource pack
    /// </summary>
    public static void UnloadResourcePack(ResourcePack pack) 
	{ 
		_UnloadResourcePack(pack); 
	}

	public static bool IsResourcePackInDictionary(ResourcePack pack) {
		if (s_resourceManagerDictionary != null && s_resourceManagerDictionary.ContainsKey (pack)) {
			return true;
		}

		return false;
	}

    /// <summary>
    /// Gets a resource of a specific type based on the enum passed; if you want to know the resource being associated with
    /// a particular enum added, go over to Game/ResourceLoading/Resource.cs
    /// </summary>
    public static GameObject GetResource(PrefabID id, bool isNoDelay = false)
	{
        GameObject obj = null;

        if (s_resourceManagerDictionary != null)
        {
			ResourcePack rp = _GetResourcePack (id);
			PRIRORA.Resource.ResourceManager rm = null;

			// Get the resource manager loaded; If its not loaded create it first
			if(s_resourceManagerDictionary.TryGetValue(rp, out rm)) {
				obj = rm.GetResource (id);
			} else {
				// If the pack is not loaded, a temporary manager is created and then discarded. It
				// is neither initialized nor queued. For ResourcePack.Size and Egg,
				// _GetManagerFromPack returns null, and obj stays null.
				rm = _GetManagerFromPack(rp);
				if (rm != null) {
					obj = rm.GetResource (id);
				}
			}
        }

		if (obj != null) {
			var tmlist = obj.GetComponentsInChildren<TextMesh>();
			foreach (var tm in tmlist) {
				if(tm != null) {
					// Forces every TextMesh under the object to be fully opaque (alpha 1) while
					// keeping its RGB.
					var col = tm.color; col.a = 1f; tm.color = col;
				}
			}
			// The scale is set to AspectScale before reparenting and to 0.91 × AspectScale after
			// it. Only the final value remains on the object.
			obj.transform.localScale = Main.Instance.AspectScale;
			if (SceneManager.Instance != null 
			    && SceneManager.Instance.CurrentScene != null 
			    && SceneManager.Instance.CurrentScene.Root != null) {
				Transform symphonyRoot = SceneManager.Instance.CurrentScene.Root.transform;
				// Assigning transform.parent keeps the world position, so the object's local
				// values change relative to the scene root.
				obj.transform.parent = symphonyRoot;
			}
			obj.transform.localScale = Main.Instance.AspectScale * 0.91f;
        }

		// The SVG coroutine starts even when obj is null, for example before initialization or
		// when the id is unmapped.
		Main.Instance.StartCoroutine (CharPrefabABC.LoadSVG(obj, id, isNoDelay));
        return obj;
    }

    /// <summary>
    /// Gets a sprite of a specific type based on the enum passed; if you want to know the resource being associated with
    /// a particular enum added, go over to Game/ResourceLoading/Resource.cs
    /// </summary>
    public static Sprite GetResource(SpriteID id)
    {
        Sprite spr = null;

        if (s_resourceManagerDictionary != null)
        {
			ResourcePack rp = _GetResourcePack (id);
			PRIRORA.Resource.ResourceManager rm = null;

			// Get the resource manager loaded; If its not loaded create it first
			if(s_resourceManagerDictionary.TryGetValue(rp, out rm)) {
				spr = rm.GetResource (id);
			} else {
				rm = _GetManagerFromPack(rp);
				if (rm != null) {
					spr = rm.GetResource (id);
				}
			}
        }

        return spr;
    }

    /// <summary>
    /// Gets a spritesheet of a specific type based on the enum passed; if you want to know the resource being associated with
    /// a particular enum added, go over to Game/ResourceLoading/Resource.cs
    /// </summary>
    public static Sprite[] GetResource(SpritesheetID id)
    {
        Sprite[] spr = null;

        if (s_resourceManagerDictionary != null)
        {
			ResourcePack rp = _GetResourcePack (id);
			PRIRORA.Resource.ResourceManager rm = null;
			
			// Get the resource manager if it is loaded
			if(s_resourceManagerDictionary.TryGetValue(rp, out rm)) {
				spr = rm.GetResource (id);
			}
        }

        return spr;
    }

    /// <summary>
    /// Gets a material of a specific type based on the enum passed; if you want to know the resource being associated with
    /// a particular enum added, go over to Game/ResourceLoading/Resource.cs
    /// </summary>
    public static Material GetResource(MaterialID id)
    {
        Material mat = null;

        if (s_resourceManagerDictionary != null)
        {
			ResourcePack rp = _GetResourcePack (id);
			PRIRORA.Resource.ResourceManager rm = null;
			
			// Get the resource manager if it is loaded
			if(s_resourceManagerDictionary.TryGetValue(rp, out rm)) {
				mat = rm.GetResource (id);
			}
		}

		return mat;
	}

    /// <summary>
    /// Gets a SVG asset of a specific type based on the enum passed; if you want to know the resource being associated with
    /// a particular enum added, go over to Game/ResourceLoading/Resource.cs
    /// </summary>
    public static SVGImporter.SVGAsset GetResource(SVGAssetID id)
    {
        SVGImporter.SVGAsset ass = null;

        if (s_resourceManagerDictionary != null)
        {
			ResourcePack rp = _GetResourcePack (id);
			PRIRORA.Resource.ResourceManager rm = null;
			
			// Get the resource manager loaded; If its not loaded create it first
			if(s_resourceManagerDictionary.TryGetValue(rp, out rm)) {
				ass = rm.GetResource (id);
			} else {
				rm = _GetManagerFromPack(rp);
				if (rm != null) {
					ass = rm.GetResource (id);
				}
			}
        }

        return ass;
    }

    /// <summary>
    /// Overridden to initialize all resource lists properly
    /// </summary>
    protected override void _Initialize(params object[] param)
    {
		s_resourceManagerLoadingList = new System.Collections.Generic.List<PRIRORA.Resource.ResourceManager> ();
		s_resourceManagerDictionary = new Dictionary<ResourcePack, PRIRORA.Resource.ResourceManager>();
		// Shaders are warmed up once, during initialization, ahead of any pack loading.
		Shader.WarmupAllShaders();
        
		m_isInitialized = true;
    }

    /// <summary>
    /// Overridden to check which resource pack has finished loading
    /// </summary>
    protected override void _Update(float dt)
    {
        _UpdateResourceLoading(dt);
    }

    /// <summary>
    /// Overridden to return whether we are done initializing
    /// </summary>
    protected override bool _HasInitialized()
    {
        return m_isInitialized;
    }
}
