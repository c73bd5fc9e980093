using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Holds at most one CG bundle open at a time; loading a sprite from another bundle unloads the
/// current one first.
/// </summary>
public class CGassetBundleCreator
{	
	public static readonly SpriteID START_SPRITE = SpriteID.Nerd_Senpai_CG;
	public static readonly SpriteID END_SPRITE = SpriteID.Twin_Senpai_CG_Birthday2;

	private const string BASE_BUNDLE_NAME = "cgAssetBundle";

	/// <summary>
	/// Shared by both LoadBundle overloads, so a panoramic load replaces whatever single-CG bundle
	/// was open.
	/// </summary>
	private static WWW s_cgBundle;
	private static int s_currentLoadedIndex = -1;

	private static System.Collections.Generic.Dictionary<SpriteID, string> SPRITE_PATHS
	{
		get
		{
			return PRIRORA.Resource.CharacterResourceManager.s_spritePathDictionary;
		}
	}

	/// <summary>
	/// toApply must hold at least one renderer, and two for Twin_Senpai_CG_Birthday. IDs outside
	/// [START_SPRITE, END_SPRITE) do nothing, so END_SPRITE itself is never loaded on its own.
	/// </summary>
	public static IEnumerator LoadBundle(SpriteID sID, SpriteRenderer[] toApply)
	{
		// Manual Checks
		if(toApply == null || sID < START_SPRITE || sID >= END_SPRITE)
		{
			yield break;
		}

		// Select which Bundle to open by loc of index
		int indexToLoad = _GetAssetBundleIndex(sID);
		string bundleName = BASE_BUNDLE_NAME + indexToLoad;
		
		// Get a different path for app publication
		string bundlePath = "file://" + Application.dataPath + "/StreamingAssets/" + bundleName;
		// The jar:file path overwrites the StreamingAssets path, so only the packaged Android
		// location is used.
		bundlePath = "jar:file://" + Application.dataPath + "!/assets/"+ bundleName;

		// If its a different bundle, replace the current bundle
		if(indexToLoad != s_currentLoadedIndex)
		{
			// Unload the bundle of the old CG
			_UnloadBundle();

			// Open new Bundle
			s_cgBundle = new WWW(bundlePath);
			yield return s_cgBundle;
			// The waits here do not retry; a bundle still unfinished after them is silently
			// skipped by the isDone check below.
			if(s_cgBundle.isDone == false)
			{
				// If not finish click again later
				yield return new WaitForSeconds(3.0f);
			}
		}

		// Until its done just wait
		if (s_cgBundle.isDone == false)
		{
			yield return new WaitForSeconds(1.0f);
		}

		// Once bundle is done
		if(s_cgBundle.isDone == true)
		{
			// The index is recorded only on success, so a failed load is tried again on the next
			// call.
			s_currentLoadedIndex = string.IsNullOrEmpty(s_cgBundle.error) ? indexToLoad : -1;
			
			// Set the current prefab with the new bundle
			Dictionary<SpriteID,string> spriteDictionary = SPRITE_PATHS;
			Main.Instance.StartCoroutine(_SetSprite(toApply[0],_GetFileName(spriteDictionary[sID])));

			// Its for the birthday cg only
			if(sID == SpriteID.Twin_Senpai_CG_Birthday)
			{
				// The birthday CG is two sprites; the second part is loaded into toApply[1] from
				// the same bundle.
				Main.Instance.StartCoroutine(_SetSprite(toApply[1],_GetFileName(spriteDictionary[SpriteID.Twin_Senpai_CG_Birthday2])));
			}
		}
	}

	/// <summary>
	/// Always unloads and reopens, even for the same scene type, and never sets
	/// s_currentLoadedIndex. That value stays -1 after the unload, so the next single-CG load
	/// reopens its bundle. The bundle name is the enum name, and toApply must hold as many
	/// renderers as the chosen case uses: up to six.
	/// </summary>
	public static IEnumerator LoadBundle(PanningCGScene.BIGCGTYPE cgType, SpriteRenderer[] toApply)
	{
		PanningCGScene.BIGCGTYPE isLoading = cgType;
		string bundleName = isLoading.ToString();
		
		// Make a path for asset bundle
		string bundlePath = "file://" + Application.dataPath + "/StreamingAssets/" + bundleName;
		bundlePath = "jar:file://" + Application.dataPath + "!/assets/"+ bundleName;

		// Unload the bundle of the old CG
		_UnloadBundle();
		
		// Open new Bundle
		s_cgBundle = new WWW(bundlePath);
		// Checked before the WWW is yielded, so this wait almost always runs and adds three
		// seconds before the load.
		if(s_cgBundle.isDone == false)
		{
			// If not finish click again later
			yield return new WaitForSeconds(3.0f);
		}
		yield return s_cgBundle;

		// Until its done just wait
		if (s_cgBundle.isDone == false)
		{
			yield return new WaitForSeconds(1.0f);
		}
		// Once bundle is done
		if(s_cgBundle.isDone == true)
		{
			// Generic names and stuff, set the CG
			Dictionary<SpriteID,string> spriteDictionary = SPRITE_PATHS;

			// Scene types with no case here load the bundle but set no sprites.
			switch(isLoading)
			{
				case PanningCGScene.BIGCGTYPE.StarFestival:
				{
					Main.Instance.StartCoroutine(_SetSprite(toApply[0],_GetFileName(spriteDictionary[SpriteID.TanabataCG1])));
					Main.Instance.StartCoroutine(_SetSprite(toApply[1],_GetFileName(spriteDictionary[SpriteID.TanabataCG2])));
					Main.Instance.StartCoroutine(_SetSprite(toApply[2],_GetFileName(spriteDictionary[SpriteID.TanabataCG3])));
					Main.Instance.StartCoroutine(_SetSprite(toApply[3],_GetFileName(spriteDictionary[SpriteID.TanabataBG])));
					break;
				}
				case PanningCGScene.BIGCGTYPE.SchoolPlayCG:
				{
					Main.Instance.StartCoroutine(_SetSprite(toApply[0],_GetFileName(spriteDictionary[SpriteID.PlayCG1])));
					Main.Instance.StartCoroutine(_SetSprite(toApply[1],_GetFileName(spriteDictionary[SpriteID.PlayCG2])));
					Main.Instance.StartCoroutine(_SetSprite(toApply[2],_GetFileName(spriteDictionary[SpriteID.PlayCG3])));
					break;
				}
				case PanningCGScene.BIGCGTYPE.MaidCafeCG:
				{
					Main.Instance.StartCoroutine(_SetSprite(toApply[0],_GetFileName(spriteDictionary[SpriteID.MaidCG1])));
					Main.Instance.StartCoroutine(_SetSprite(toApply[1],_GetFileName(spriteDictionary[SpriteID.MaidCG2])));
					Main.Instance.StartCoroutine(_SetSprite(toApply[2],_GetFileName(spriteDictionary[SpriteID.MaidCG3])));
					break;
				}
				case PanningCGScene.BIGCGTYPE.TrickCG:
				{
					Main.Instance.StartCoroutine(_SetSprite(toApply[0],_GetFileName(spriteDictionary[SpriteID.TrickCG1])));
					Main.Instance.StartCoroutine(_SetSprite(toApply[1],_GetFileName(spriteDictionary[SpriteID.TrickCG2])));
					Main.Instance.StartCoroutine(_SetSprite(toApply[2],_GetFileName(spriteDictionary[SpriteID.TrickCG3])));
					Main.Instance.StartCoroutine(_SetSprite(toApply[3],_GetFileName(spriteDictionary[SpriteID.TrickCG4])));
					Main.Instance.StartCoroutine(_SetSprite(toApply[4],_GetFileName(spriteDictionary[SpriteID.TrickCG5])));
					Main.Instance.StartCoroutine(_SetSprite(toApply[5],_GetFileName(spriteDictionary[SpriteID.TrickCG6])));	
					break;
				}
				case PanningCGScene.BIGCGTYPE.TreatCG:
				{
					Main.Instance.StartCoroutine(_SetSprite(toApply[0],_GetFileName(spriteDictionary[SpriteID.TreatCG1])));
					Main.Instance.StartCoroutine(_SetSprite(toApply[1],_GetFileName(spriteDictionary[SpriteID.TreatCG2])));
					Main.Instance.StartCoroutine(_SetSprite(toApply[2],_GetFileName(spriteDictionary[SpriteID.TreatCG3])));
					Main.Instance.StartCoroutine(_SetSprite(toApply[3],_GetFileName(spriteDictionary[SpriteID.TreatCG4])));
					Main.Instance.StartCoroutine(_SetSprite(toApply[4],_GetFileName(spriteDictionary[SpriteID.TreatCG5])));
					Main.Instance.StartCoroutine(_SetSprite(toApply[5],_GetFileName(spriteDictionary[SpriteID.TreatCG6])));	
					break;
				}
				case PanningCGScene.BIGCGTYPE.WhiteDayCG:
				{
					Main.Instance.StartCoroutine(_SetSprite(toApply[0],_GetFileName(spriteDictionary[SpriteID.WhiteCG1])));
					Main.Instance.StartCoroutine(_SetSprite(toApply[1],_GetFileName(spriteDictionary[SpriteID.WhiteCG2])));
					Main.Instance.StartCoroutine(_SetSprite(toApply[2],_GetFileName(spriteDictionary[SpriteID.WhiteCG3])));
					break;
				}
			}
		}
	}

	// Because we still want the String name to make it easier to determine CG_Spirt
	private static string _GetFileName(string name)
	{
		// Start at the last index on /
		return name.Substring(name.LastIndexOf("/") + 1);
	}

	/// <summary>
	/// Loads one sprite by its asset name, not its full path, from the bundle open at call time. If
	/// another load swaps the bundle first, this can read from the wrong one.
	/// </summary>
	private static IEnumerator _SetSprite(SpriteRenderer sRend, string assetName)
	{
		if(s_cgBundle == null || sRend == null  || string.IsNullOrEmpty(assetName) == true)
		{
			// If its null, or no sprite ID, or no sprite renderer, return
			yield break;
		}

		// Just find the asset we are looking for within the asset bundle
		AssetBundleRequest abr = s_cgBundle.assetBundle.LoadAsync(assetName, typeof(Sprite));
		yield return abr;
		UtilityLib.ChangeSprite(sRend,abr.asset as Sprite);
	}

	private static void _UnloadBundle()
	{
		// A WWW whose assetBundle is null is neither disposed nor cleared here, so it stays in
		// s_cgBundle until overwritten.
		if(s_cgBundle != null && s_cgBundle.assetBundle != null)
		{
			s_cgBundle.assetBundle.Unload(true);
			s_cgBundle.Dispose();
			s_cgBundle = null;
			s_currentLoadedIndex = -1;
		}
	}

	/// <summary>
	/// Splits the sprite range into four chunks of equal width. Example: with START 100 and END
	/// 141, the width is Ceil(40/4) = 10, so sprite 125 gives Ceil(126/10) = 13. The raw ID is
	/// used, not its offset from START.
	/// </summary>
	private static int _GetAssetBundleIndex(SpriteID sID)
	{
		// Where all CharacterPrefab ID start
		int START = (int)START_SPRITE;
		int END = (int)END_SPRITE;

		// THis is the monolith number
		float MONOLITH_COUNT = (END - START - 1);

		// OK since we are going to chunk this things, we need to go by how many
		// loop it would take
		return Mathf.CeilToInt((((int) sID) + 1) / Mathf.Ceil(MONOLITH_COUNT/4.0f));
	}

}
