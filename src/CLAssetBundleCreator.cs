using UnityEngine;
using System.Collections;

/// <summary>
/// Keeps one closet preview bundle per character, named ClosetPreview plus the character index.
/// </summary>
public class CLAssetBundleCreator
{

	private const string BASE_BUNDLE_NAME = "ClosetPreview";
	
	private static WWW s_cgBundle;
	private static int s_currentLoadedIndex = -1;

	/// <summary>
	/// This is -1 while nothing is loaded or while a load is in progress after an unload.
	/// </summary>
	public static int GetLoadedIndex
	{
		get
		{
			return s_currentLoadedIndex;
		}
	}

	public static IEnumerator LoadBundle(int senpaiIndex)
	{
		int indexToLoad = senpaiIndex;
		string bundleName = BASE_BUNDLE_NAME + indexToLoad;
		
		string bundlePath = "file://" + Application.dataPath + "/StreamingAssets/" + bundleName;
		bundlePath = "jar:file://" + Application.dataPath + "!/assets/"+ bundleName;

		// A failed load leaves the index at -1, so calling again retries.
		if(indexToLoad != s_currentLoadedIndex)
		{
			// Unload the bundle of the old CG
			_UnloadBundle();

			// Open new Bundle
			WWW bundle = s_cgBundle = new WWW(bundlePath);
			yield return bundle;
			if(s_cgBundle.isDone == false)
			{
				// If not finish click again later
				yield return new WaitForSeconds(3.0f);
			}

			// This works as long as the res is still downloading
			if (s_cgBundle.isDone == false)
			{
				yield return new WaitForSeconds(1.0f);
			}
			
			if(s_cgBundle == bundle && s_cgBundle.isDone == true && string.IsNullOrEmpty(s_cgBundle.error))
			{
				s_currentLoadedIndex = indexToLoad;
			}
		}
	}

	/// <summary>
	/// Waits up to three seconds for LoadBundle(charIndex) to finish. After that it uses whatever
	/// bundle is open, which can belong to another character.
	/// </summary>
	public static IEnumerator SetSprite(SpriteRenderer sRend, string assetName, int charIndex)
	{
		// Until its done just wait
		if (s_currentLoadedIndex != charIndex)
		{
			yield return new WaitForSeconds(1.0f);
		}
		if (s_currentLoadedIndex != charIndex)
		{
			yield return new WaitForSeconds(1.0f);
		}
		if (s_currentLoadedIndex != charIndex)
		{
			yield return new WaitForSeconds(1.0f);
		}

		if(s_cgBundle == null  || sRend == null || s_cgBundle.assetBundle == null)
		{
			// If its null, or no sprite ID, or no sprite renderer, return
			yield break;
		}
		if(string.IsNullOrEmpty(assetName) == true)
		{
			// Just return, nothing is loaded.
			yield break;
		}
		
		// Just find the asset we are looking for within the asset bundle
		AssetBundleRequest abr = s_cgBundle.assetBundle.LoadAsync(assetName, typeof(Sprite));
		yield return abr;
		// Assigns the sprite directly, so a missing asset sets the sprite to null.
		sRend.sprite = abr.asset as Sprite;
	}

	private static void _UnloadBundle()
	{
		if(s_cgBundle != null)
		{
			if(s_cgBundle.assetBundle != null)
			{
				s_cgBundle.assetBundle.Unload(true);
			}
			s_cgBundle.Dispose();
			s_cgBundle = null;
			s_currentLoadedIndex = -1;
		}
	}

	/// <summary>
	/// One BODY path per costume, then one HEAD path for each headgear and each special variant,
	/// with one extra for variant 0. Example: 2 headgear and 3 specials give 8 head paths. Returns
	/// null when CharacterManager is absent.
	/// </summary>
	private static string[] _GetSprites(int senpaiIndex)
	{
		System.Collections.Generic.List<string> result = null;

		if(CharacterManager.Instance == null)
		{
			return null;
		}
		Character c = CharacterManager.Instance.CharacterList[senpaiIndex];
		int numCos = c.GetAvailableCostumes;
		int numHead = c.GetAvailableHeadgear;
		int numSpec = c.GetAvailableSpecial;

		result = new System.Collections.Generic.List<string>();

		for(int i=0 ;i < numCos; i++)
		{
			result.Add(CharacterCostume.GetPreviewPath( senpaiIndex, CharacterCostume.Types.BODY, i, 0));
		}

		for(int i=0;i < numHead; i++)
		{
			for(int j=0;j < numSpec + 1; j++)
			{
				result.Add(CharacterCostume.GetPreviewPath( senpaiIndex, CharacterCostume.Types.HEAD, i, j));
			}
		}
		return result.ToArray();
	}

}
