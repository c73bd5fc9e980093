using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Loads per-outfit vector parts for a character and swaps them in while the renderers are hidden,
/// so a half-loaded outfit is never shown.
/// </summary>
public class CharPrefabABC
{
	private enum Part
	{
		_back_arm = 0,
		_back_hand = 1,
		_back_leg = 2,
		_back_shoulder = 3,
		_back_thigh = 4,
		_front_arm = 5,
		_front_hand = 6,
		_front_leg = 7,
		_front_shoulder = 8,
		_front_thigh = 9,
		_torso = 10,
		SIZE = 11
	}

	private const string BASE_BUNDLE_NAME = "CharPrefab";

	/// <summary>
	/// Each character keeps only this many outfit bundles; the oldest is unloaded when a new one is
	/// added.
	/// </summary>
	private const int MAX_LOADED_PER_CHARACTER = 1;

	private static Dictionary<PrefabID, WWW>[] s_cgBundle;
	private static int s_loadingNumber = 0;

	private static PrefabID START_ID3 = PrefabID.Character_Nerd_Oufit15;
	private static PrefabID END_ID3 = PrefabID.Character_Ghost_Oufit16;

	private static PrefabID START_ID2 = PrefabID.Character_Nerd_Outfit22;
	private static PrefabID END_ID2 = PrefabID.Character_Robo_Outfit22;

	private static PrefabID START_ID = PrefabID.Character_Nerd_Outfit19;
	private static PrefabID END_ID = PrefabID.Character_Robo_Outfit20;

	public static bool IsLoading
	{
		get { return s_loadingNumber > 0; }
	}

	public static void ResetCounter()
	{
		s_loadingNumber = 0;
	}

	public static void Initialize()
	{
		if(s_cgBundle != null)
		{
			return;
		}

		// One cache slot per character index; _GetSenpaiIndex must stay within 0..33.
		s_cgBundle = new Dictionary<PrefabID, WWW>[DataManager.MAN_NUMBER];

		for(int i =0 ;i < DataManager.MAN_NUMBER ;i ++)
		{
			s_cgBundle[i] = new Dictionary<PrefabID, WWW>();
		}

		if(CharacterManager.Instance == null)
		{
			return;
		}
	}

	private static bool _IsPrefabInRange(PrefabID pID)
	{
		int idValue = (int) pID;
		if(idValue >= (int)START_ID && idValue <= (int)END_ID)
		{
			return true;
		}
		if(idValue >= (int)START_ID2 && idValue <= (int)END_ID2)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Maps an outfit ID to a character index by subtracting the first ID of its outfit block. The
	/// last outfit of a block sits 34 (or 32) IDs further on and is shifted back by that much.
	/// </summary>
	private static int _GetSenpaiIndex(PrefabID pID)
	{
		int idValue = (int) pID;
		int factor = 0;
		if(idValue >= 677)
		{
			factor = 677;

			if(_GetOutfitIndex(idValue) == 22)
			{
				idValue -= 34;
			}

		}
		else if(idValue >= (int) START_ID)
		{
			factor = (int) START_ID;

			if(_GetOutfitIndex(idValue) == 20)
			{
				idValue -= 34;
			}

		}
		else if(idValue >= (int) START_ID3)
		{
			factor = (int) START_ID3;

			if(_GetOutfitIndex(idValue) == 16)
			{
				idValue -= 32;
			}
		}
		return idValue - factor;
	}

	private static int _GetOutfitIndex(PrefabID pID)
	{
		return _GetOutfitIndex((int) pID);
	}
	/// <summary>
	/// The thresholds are ranges of PrefabID values; they must change together with the enum order.
	/// </summary>
	private static int _GetOutfitIndex(int pIDIndex)
	{
		if(pIDIndex > 710)
		{
			return 22;
		}
		if(pIDIndex > 649)
		{
			return 21;
		}
		if(pIDIndex > 615)
		{
			return 20;
		}
		if(pIDIndex > 581 )
		{
			return 19;
		}
		if(pIDIndex > 481)
		{
			return 16;
		}
		return 15;
	}

	// This function makes us delay for x seconds until the load is done
	public static IEnumerator LoadSVG(GameObject obj, PrefabID pID, bool isNoDelay)
	{
		if(obj == null)
		{
			// OOP Errors, return immediately
			yield break;
		}

		if(s_cgBundle == null)
		{
			// Not init, INIT!!!
			Initialize();
		}

		//Corner Case, somewhere its loaded something wrong
		if((int) pID < 66 || (int) pID > 834)
		{
			yield break;
		}

		yield return Main.Instance.StartCoroutine(LoadBundle(pID, obj, isNoDelay));
	}

	public static IEnumerator LoadBundle(PrefabID pID, GameObject obj, bool isNoDelay)
	{
		// The parameter is always overwritten, so IDs outside the loaded ranges always return
		// early without showing a default.
		isNoDelay = true;

		if(s_loadingNumber < 0)
		{
			s_loadingNumber = 0;
		}

		// Select which Bundle to open by loc of index
		int indexToLoad = _GetSenpaiIndex(pID);
		string bundleName = BASE_BUNDLE_NAME + pID.ToString();
		
		// Get a different path for app publication
		string bundlePath = "file://" + Application.dataPath + "/StreamingAssets/" + bundleName;
		bundlePath = "jar:file://" + Application.dataPath + "!/assets/"+ bundleName;

		bool isInBundle = _IsPrefabInRange(pID);
		WWW newBundle = null;

		if(isInBundle == false)
		{
			if(isNoDelay == true) // Was not here, but why show non-loaded assets
			{
				yield break;
			}

			// Set outfit1 as a default when loading character not in bundle
			indexToLoad = 0;

			// First one.
			foreach(PrefabID ids in s_cgBundle[0].Keys)
			{
				// this way we can get the first key value
				newBundle = s_cgBundle[0][ids];
				break;
			}

		}
		else
		{	
			// Counted only for IDs in range; SetSVG decrements it when it finishes, and
			// ResetCounter clears a count that is left stuck.
			s_loadingNumber++;
			// Loading number helps us know how many show up here.

			//Find bundle, check if it exists
			if(s_cgBundle[indexToLoad].ContainsKey(pID) == true)
			{
				// If it does retrieve it from memory quickly
				newBundle = s_cgBundle[indexToLoad][pID];
			}
			else
			{
				// Open new Bundle
				newBundle = new WWW(bundlePath);
				
				yield return newBundle;

				// Dispose of the last element of the previous bundle set
				if(s_cgBundle[indexToLoad].Count >= MAX_LOADED_PER_CHARACTER)
				{
					foreach(PrefabID dpid in s_cgBundle[indexToLoad].Keys)
					{	// Get first ky
						_UnloadBundle(s_cgBundle[indexToLoad][dpid]);
						s_cgBundle[indexToLoad].Remove(dpid);
						break;
					}
				}

				s_cgBundle[indexToLoad].Add(pID, newBundle);
			}
		}
		
		// Once bundle is done
		Main.Instance.StartCoroutine(SetSVG(obj.transform, newBundle, pID, isInBundle));
	}

	private static string _GetPath(Part part)
	{
		switch(part)
		{
		case Part._back_arm:
			return "torso/leftShoulder/leftArm";			
		case Part._back_hand:
			return "torso/leftShoulder/leftArm/leftHand";
		case Part._back_leg:
			return "leftThigh/leftFoot";
		case Part._back_shoulder:
			return "torso/leftShoulder";
		case Part._back_thigh:
			return "leftThigh";
		case Part._front_arm:
			return "torso/rightShoulder/rightArm";
		case Part._front_hand:
			return "torso/rightShoulder/rightArm/rightHand";
		case Part._front_leg:
			return "rightThigh/rightFoot";
		case Part._front_shoulder:
			return "torso/rightShoulder";
		case Part._front_thigh:
			return "rightThigh";
		case Part._torso:
			return "torso";
		}

		return string.Empty;
	}
	
	public static IEnumerator SetSVG(Transform root, WWW Bundle, PrefabID pID, bool isInBundle)
	{
		int outfitIndex = _GetOutfitIndex((int)pID);
		string header = "outfit" + outfitIndex;
		SVGImporter.SVGRenderer[] toSet = new SVGImporter.SVGRenderer[(int) Part.SIZE];
		SVGImporter.SVGAsset[] set = new SVGImporter.SVGAsset[(int) Part.SIZE];
		
		// These two go together so it loads a solid layer w / out glitch in between
		MeshRenderer bRend = null;
		// Head and back are hidden together with the parts so the whole layer appears at once,
		// with no half-swapped frame.
		Transform backTrans = root.FindChild("torso/back");
		if(backTrans != null)
		{
			bRend = backTrans.GetComponent<MeshRenderer>();
			if(bRend != null)
			{
				bRend.enabled = false;
			}
		}
		
		// These two go together so it loads a solid layer w / out glitch in between
		MeshRenderer hRend = null;
		Transform headTrans = root.FindChild("torso/head");
		if(headTrans != null)
		{
			hRend = headTrans.GetComponent<MeshRenderer>();
			if(hRend != null)
			{
				hRend.enabled = false;
			}
		}
		
		// Turn all the SVK Renderers off
		for(int i=(int) Part.SIZE - 1; i >= 0;i--)
		{
			Part p = (Part) i;
			Transform trans = root.FindChild(_GetPath(p));
			if(trans == null)
			{
				continue;
			}
			
			SVGImporter.SVGRenderer sRend = trans.GetComponent<SVGImporter.SVGRenderer>();
			toSet[i] = sRend;
			sRend.enabled = false;
		}
		
		// Load in the back part forst
		for(int i=(int) Part.SIZE - 1; i >= 0;i--)
		{
			Part p = (Part) i;
			string assetName = header + p.ToString();
			// With no usable bundle, the renderers come back after a short delay and the old
			// graphics are kept. s_loadingNumber is not decremented on this path.
			if(Bundle == null || string.IsNullOrEmpty(assetName) == true || Bundle.assetBundle == null)
			{
				// We only need the ones inside the bundle to disappear
				yield return new WaitForSeconds(0.4f);
				for(int j=(int) Part.SIZE - 1; j >= 0;j--)
				{
					if(toSet[j] != null)
					{
						toSet[j].enabled = true;
					}
				}
				if(hRend != null)
				{
					hRend.enabled = true;
				}
				if(bRend != null)
				{
					bRend.enabled = true;
				}
				yield break;
			}
			
			AssetBundleRequest abr = Bundle.assetBundle.LoadAsync(assetName, typeof(SVGImporter.SVGAsset));

			// This works as long as the res is still downloading
			yield return abr;
			
			try
			{
				if(Bundle != null && Bundle.assetBundle != null && abr != null && abr.asset != null)
				{
					set[i] = abr.asset as SVGImporter.SVGAsset;
				}
			}
			catch(System.Exception e)
			{
				// We LoadSVGed but we answered a question and aborted a previous call. aborted so we need to wait here.
				Debug.Log("aborting previous call: " + e.Message);
				// Reading the asset can throw once its bundle has been evicted by another load;
				// the counter is reset and the parts are shown again unchanged.
				s_loadingNumber = 0;
				// Turn back on
				for(int j=(int) Part.SIZE - 1; j >= 0;j--)
				{
					if(toSet[j] != null)
					{
						toSet[j].enabled = true;
					}
				}
				if(hRend != null)
				{
					hRend.enabled = true;
				}
				if(bRend != null)
				{
					bRend.enabled = true;
				}
				yield break;
			}
			
		}
		
		if(toSet != null && set != null)
		{
			for(int i=(int) Part.SIZE - 1; i >= 0;i--)
			{
				if(toSet[i] != null)
				{
					toSet[i].enabled = true;// Fixes the glitch that appears when loading parts of a prefab
					
					// Only set the renderer when its in the bundle
					if(isInBundle == true)
					{
						// Parts whose asset was missing get null here and render nothing.
						toSet[i].vectorGraphics = set[i];
					}
				}
			}
		}
		if(hRend != null)
		{
			hRend.enabled = true;
		}
		if(bRend != null)
		{
			bRend.enabled = true;
		}
		s_loadingNumber--;
	}

	private static void _UnloadBundle(WWW Bundle)
	{
		if(Bundle != null)
		{
			if(Bundle.assetBundle != null)
			{
				Bundle.assetBundle.Unload(true);
			}
			Bundle.Dispose();
		}
	}

}
