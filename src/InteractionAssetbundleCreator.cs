/*
 * Loads one numbered asset bundle of CG sprites at a time, caches its sprites by SpriteID and then
 * switches to a requested scene. LoadBundle runs as a coroutine. It frees the previous bundle and
 * downloads the new one through a WWW request. It then starts one _SaveSprite coroutine per sprite
 * ID from _GetSprites and waits for all of them before the scene switch. The three static fields
 * are shared by every method, and GetSprite returns only what a finished LoadBundle has put in the
 * dictionary.
 */
using UnityEngine;
using PRIRORA.Resource;

using System.Collections.Generic;
using System.Collections;

public class InteractionAssetBundleCreator
{
    /// <summary>
    /// Index of the bundle whose sprites are cached. -1 means none; it is set only after a
    /// successful download and reset by _UnloadBundle, so a later call with the same index skips
    /// the download.
    /// </summary>
    private static int s_currentLoadedIndex = -1;
    /// <summary>
    /// Null until the first successful load. Each new load replaces it with a fresh dictionary,
    /// which the _SaveSprite coroutines fill while LoadBundle waits.
    /// </summary>
    private static Dictionary<SpriteID, Sprite> s_loadedSprites = null;
    /// <summary>
    /// The request is kept after the download because its assetBundle is the source for _SaveSprite
    /// and is what _UnloadBundle releases.
    /// </summary>
    private static WWW s_cgBundle = null;

    /// <summary>
    /// The bundle index is appended to this prefix, so index 3 gives the file name "interCG3".
    /// </summary>
    const string BASE_BUNDLE_NAME = "interCG";
    /// <summary>
    /// Maps each SpriteID to an asset path. Only the part after the last slash is used as the asset
    /// name inside the bundle.
    /// </summary>
    private static Dictionary<SpriteID, string> SPRITE_PATHS { get { return InteractionsResourceManager.s_spritePathDictionary; } }

    /// <summary>
    /// Only reads the cache and never starts a load. It returns null before any load and for IDs
    /// that the current bundle's list did not include.
    /// </summary>
    public static Sprite GetSprite(SpriteID sID)
    {
        if (s_loadedSprites != null && s_loadedSprites.ContainsKey(sID))
        {
            return s_loadedSprites[sID];
        }
        return null;
    }

    /// <summary>
    /// When there is no slash, LastIndexOf gives -1, so the +1 makes the start 0 and the whole name
    /// is returned. For example, "CG/Nerd/kiss" gives "kiss".
    /// </summary>
    private static string _GetFileName(string name)
    {
        return name.Substring(name.LastIndexOf("/") + 1);
    }

    /// <summary>
    /// T is the scene type passed to SetCurrentSceneChild, and param is forwarded to it unchanged.
    /// If the index is already loaded, the download and sprite loading are skipped and only the
    /// scene switch runs.
    /// </summary>
    public static IEnumerator LoadBundle<T>(int senpaiIndex, params object[] param) where T : Scene, new()
    {
        int indexToLoad = senpaiIndex;

        string bundleName = BASE_BUNDLE_NAME + indexToLoad;
        string bundlePath = "file://" + Application.dataPath + "/StreamingAssets/" + bundleName;
        bundlePath = "jar:file://" + Application.dataPath + "!/assets/" + bundleName;

        if (indexToLoad != s_currentLoadedIndex)
        {
            // The old bundle is freed before the new request is created, so only one bundle is
            // held at a time. This also resets the index to -1 until the new load succeeds.
            _UnloadBundle();
            s_cgBundle = new WWW(bundlePath);

            // Yielding a WWW suspends the coroutine until the request reports it is finished.
            yield return s_cgBundle;

            // If the request is still not done, two extra waits follow, 3 seconds and then 1
            // second. After that the state is checked only once more; there is no further retry.
            if (!s_cgBundle.isDone)
                yield return new WaitForSeconds(3f);

            if (!s_cgBundle.isDone)
                yield return new WaitForSeconds(1f);

            // If the request is still not done or has failed, the index stays at -1 and the previous
            // dictionary stays in place. The scene switch below happens anyway, so GetSprite may
            // return null or destroyed sprites.
            if (s_cgBundle.isDone && string.IsNullOrEmpty(s_cgBundle.error))
            {
                // The index is recorded only here, after a successful download, so a failed load
                // is attempted again on the next call with the same index.
                s_currentLoadedIndex = indexToLoad;
                s_loadedSprites = new Dictionary<SpriteID, Sprite>();

                // The list always has five slots. Slots the character does not use hold
                // SpriteID.Size.
                SpriteID[] sList = _GetSprites(senpaiIndex);
                // The Coroutine handles are kept so that the loop below can wait on each one.
                List<Coroutine> saves = new List<Coroutine>();

                foreach (SpriteID sID in sList)
                {
                    // Size marks an empty slot. Indices 28 to 33 start four loads, and an index
                    // outside 0 to 33 starts none, which leaves the dictionary empty. The
                    // coroutines are started on Main.Instance, so they all run side by side rather
                    // than one after another.
                    if (sID != SpriteID.Size)
                        saves.Add(Main.Instance.StartCoroutine(_SaveSprite(sID)));
                }

                // Waits for every sprite coroutine to finish before the scene switch.
                foreach (Coroutine save in saves)
                    yield return save;
            }
        }

        // This line is reached on every path, whether the bundle was cached, loaded successfully
        // or failed to load.
        SceneManager.Instance.SetCurrentSceneChild<T>(param);

        yield break;
    }

    /// <summary>
    /// Loads one sprite from the current bundle and stores it under its ID. It relies on LoadBundle
    /// having created s_loadedSprites first. The SPRITE_PATHS indexer throws KeyNotFoundException
    /// for an ID that has no path entry.
    /// </summary>
    private static IEnumerator _SaveSprite(SpriteID sID)
    {
        string assetName = _GetFileName(SPRITE_PATHS[sID]);

        // When the request is gone or the name is empty, nothing is stored, so GetSprite returns
        // null for that ID.
        if (s_cgBundle == null || string.IsNullOrEmpty(assetName))
            yield break;

        // Asks for the asset by name, restricted to the Sprite type, as an asynchronous request.
        AssetBundleRequest abr = s_cgBundle.assetBundle.LoadAsync(assetName, typeof(Sprite));

        // Yielding the AssetBundleRequest resumes only after the asset has finished loading.
        yield return abr;

        // If the asset is missing or is not a Sprite, "as" yields null. That null is still stored,
        // so the key exists, but GetSprite returns null for it.
        s_loadedSprites.Add(sID, abr.asset as Sprite);

        yield break;
    }

    /// <summary>
    /// Does nothing when no request is held. Unload(true) also destroys every object already loaded
    /// from the bundle, including the sprites still referenced by s_loadedSprites.
    /// </summary>
    private static void _UnloadBundle()
    {
        if (s_cgBundle != null)
        {
            if (s_cgBundle.assetBundle != null)
                s_cgBundle.assetBundle.Unload(true);
            // Releases the WWW request itself once its bundle has been unloaded.
            s_cgBundle.Dispose();
            s_cgBundle = null;
            // Resetting the index here makes the next LoadBundle download again, even for the same
            // index.
            s_currentLoadedIndex = -1;
        }
    }

    /// <summary>
    /// Maps a bundle index to its sprite IDs in a fixed order: confession, confession kiss,
    /// interaction, interaction eyes and Tanabata.
    /// </summary>
    private static SpriteID[] _GetSprites(int senpaiIndex)
    {
        // The array is filled with Size first, so any slot a case does not set stays marked as
        // empty and is skipped by LoadBundle.
        SpriteID[] sList = new SpriteID[5];
        for (int i = 0; i < sList.Length; ++i)
            sList[i] = SpriteID.Size;

        switch (senpaiIndex)
        {
            // Cases 0 to 27 fill all five slots.
            case 0:
                sList[0] = SpriteID.NERD_Confession_CG;
                sList[1] = SpriteID.NERD_Confession_CG_Kiss;
                sList[2] = SpriteID.NERD_Interaction_CG;
                sList[3] = SpriteID.NERD_Interaction_CG_Eyes;
                sList[4] = SpriteID.NERD_Interaction_CG_Tanabata;
                break;

            case 1:
                sList[0] = SpriteID.YOUNG_Confession_CG;
                sList[1] = SpriteID.YOUNG_Confession_CG_Kiss;
                sList[2] = SpriteID.YOUNG_Interaction_CG;
                sList[3] = SpriteID.YOUNG_Interaction_CG_Eyes;
                sList[4] = SpriteID.YOUNG_Interaction_CG_Tanabata;
                break;

            case 2:
                sList[0] = SpriteID.LAZY_Confession_CG;
                sList[1] = SpriteID.LAZY_Confession_CG_Kiss;
                sList[2] = SpriteID.LAZY_Interaction_CG;
                sList[3] = SpriteID.LAZY_Interaction_CG_Eyes;
                sList[4] = SpriteID.LAZY_Interaction_CG_Tanabata;
                break;

            case 3:
                sList[0] = SpriteID.ART_Confession_CG;
                sList[1] = SpriteID.ART_Confession_CG_Kiss;
                sList[2] = SpriteID.ART_Interaction_CG;
                sList[3] = SpriteID.ART_Interaction_CG_Eyes;
                sList[4] = SpriteID.ART_Interaction_CG_Tanabata;
                break;

            case 4:
                sList[0] = SpriteID.FESTIVAL_Confession_CG;
                sList[1] = SpriteID.FESTIVAL_Confession_CG_Kiss;
                sList[2] = SpriteID.FESTIVAL_Interaction_CG;
                sList[3] = SpriteID.FESTIVAL_Interaction_CG_Eyes;
                sList[4] = SpriteID.FESTIVAL_Interaction_CG_Tanabata;
                break;

            case 5:
                sList[0] = SpriteID.SCIENCE_Confession_CG;
                sList[1] = SpriteID.SCIENCE_Confession_CG_Kiss;
                sList[2] = SpriteID.SCIENCE_Interaction_CG;
                sList[3] = SpriteID.SCIENCE_Interaction_CG_Eyes;
                sList[4] = SpriteID.SCIENCE_Interaction_CG_Tanabata;
                break;

            case 6:
                sList[0] = SpriteID.GAMER_Confession_CG;
                sList[1] = SpriteID.GAMER_Confession_CG_Kiss;
                sList[2] = SpriteID.GAMER_Interaction_CG;
                sList[3] = SpriteID.GAMER_Interaction_CG_Eyes;
                sList[4] = SpriteID.GAMER_Interaction_CG_Tanabata;
                break;

            case 7:
                sList[0] = SpriteID.GOURMET_Confession_CG;
                sList[1] = SpriteID.GOURMET_Confession_CG_Kiss;
                sList[2] = SpriteID.GOURMET_Interaction_CG;
                sList[3] = SpriteID.GOURMET_Interaction_CG_Eyes;
                sList[4] = SpriteID.GOURMET_Interaction_CG_Tanabata;
                break;

            case 8:
                sList[0] = SpriteID.DELINQUENT_Confession_CG;
                sList[1] = SpriteID.DELINQUENT_Confession_CG_Kiss;
                sList[2] = SpriteID.DELINQUENT_Interaction_CG;
                sList[3] = SpriteID.DELINQUENT_Interaction_CG_Eyes;
                sList[4] = SpriteID.DELINQUENT_Interaction_CG_Tanabata;
                break;

            case 9:
                sList[0] = SpriteID.BASKETBALL_Confession_CG;
                sList[1] = SpriteID.BASKETBALL_Confession_CG_Kiss;
                sList[2] = SpriteID.BASKETBALL_Interaction_CG;
                sList[3] = SpriteID.BASKETBALL_Interaction_CG_Eyes;
                sList[4] = SpriteID.BASKETBALL_Interaction_CG_Tanabata;
                break;

            case 10:
                sList[0] = SpriteID.DRAMA_Confession_CG;
                sList[1] = SpriteID.DRAMA_Confession_CG_Kiss;
                sList[2] = SpriteID.DRAMA_Interaction_CG;
                sList[3] = SpriteID.DRAMA_Interaction_CG_Eyes;
                sList[4] = SpriteID.DRAMA_Interaction_CG_Tanabata;
                break;

            case 11:
                sList[0] = SpriteID.GOAT_Confession_CG;
                sList[1] = SpriteID.GOAT_Confession_CG_Kiss;
                sList[2] = SpriteID.GOAT_Interaction_CG;
                sList[3] = SpriteID.GOAT_Interaction_CG_Eyes;
                sList[4] = SpriteID.GOAT_Interaction_CG_Tanabata;
                break;

            case 12:
                sList[0] = SpriteID.CALLIGRAPHY_Confession_CG;
                sList[1] = SpriteID.CALLIGRAPHY_Confession_CG_Kiss;
                sList[2] = SpriteID.CALLIGRAPHY_Interaction_CG;
                sList[3] = SpriteID.CALLIGRAPHY_Interaction_CG_Eyes;
                sList[4] = SpriteID.CALLIGRAPHY_Interaction_CG_Tanabata;
                break;

            case 13:
                sList[0] = SpriteID.BUTLER_Confession_CG;
                sList[1] = SpriteID.BUTLER_Confession_CG_Kiss;
                sList[2] = SpriteID.BUTLER_Interaction_CG;
                sList[3] = SpriteID.BUTLER_Interaction_CG_Eyes;
                sList[4] = SpriteID.BUTLER_Interaction_CG_Tanabata;
                break;

            case 14:
                sList[0] = SpriteID.COUNCIL_Confession_CG;
                sList[1] = SpriteID.COUNCIL_Confession_CG_Kiss;
                sList[2] = SpriteID.COUNCIL_Interaction_CG;
                sList[3] = SpriteID.COUNCIL_Interaction_CG_Eyes;
                sList[4] = SpriteID.COUNCIL_Interaction_CG_Tanabata;
                break;

            case 15:
                sList[0] = SpriteID.CRAMMER_Confession_CG;
                sList[1] = SpriteID.CRAMMER_Confession_CG_Kiss;
                sList[2] = SpriteID.CRAMMER_Interaction_CG;
                sList[3] = SpriteID.CRAMMER_Interaction_CG_Eyes;
                sList[4] = SpriteID.CRAMMER_Interaction_CG_Tanabata;
                break;

            case 16:
                sList[0] = SpriteID.IDOL_Confession_CG;
                sList[1] = SpriteID.IDOL_Confession_CG_Kiss;
                sList[2] = SpriteID.IDOL_Interaction_CG;
                sList[3] = SpriteID.IDOL_Interaction_CG_Eyes;
                sList[4] = SpriteID.IDOL_Interaction_CG_Tanabata;
                break;

            case 17:
                sList[0] = SpriteID.ROCKER_Confession_CG;
                sList[1] = SpriteID.ROCKER_Confession_CG_Kiss;
                sList[2] = SpriteID.ROCKER_Interaction_CG;
                sList[3] = SpriteID.ROCKER_Interaction_CG_Eyes;
                sList[4] = SpriteID.ROCKER_Interaction_CG_Tanabata;
                break;

            case 18:
                sList[0] = SpriteID.SENSEI_Confession_CG;
                sList[1] = SpriteID.SENSEI_Confession_CG_Kiss;
                sList[2] = SpriteID.SENSEI_Interaction_CG;
                sList[3] = SpriteID.SENSEI_Interaction_CG_Eyes;
                sList[4] = SpriteID.SENSEI_Interaction_CG_Tanabata;
                break;

            case 19:
                sList[0] = SpriteID.CHILDHOOD_Confession_CG;
                sList[1] = SpriteID.CHILDHOOD_Confession_CG_Kiss;
                sList[2] = SpriteID.CHILDHOOD_Interaction_CG;
                sList[3] = SpriteID.CHILDHOOD_Interaction_CG_Eyes;
                sList[4] = SpriteID.CHILDHOOD_Interaction_CG_Tanabata;
                break;

            case 20:
                sList[0] = SpriteID.DOCSENSEI_Confession_CG;
                sList[1] = SpriteID.DOCSENSEI_Confession_CG_Kiss;
                sList[2] = SpriteID.DOCSENSEI_Interaction_CG;
                sList[3] = SpriteID.DOCSENSEI_Interaction_CG_Eyes;
                sList[4] = SpriteID.DOCSENSEI_Interaction_CG_Tanabata;
                break;

            case 21:
                sList[0] = SpriteID.PLAYBOY_Confession_CG;
                sList[1] = SpriteID.PLAYBOY_Confession_CG_Kiss;
                sList[2] = SpriteID.PLAYBOY_Interaction_CG;
                sList[3] = SpriteID.PLAYBOY_Interaction_CG_Eyes;
                sList[4] = SpriteID.PLAYBOY_Interaction_CG_Tanabata;
                break;

            case 22:
                sList[0] = SpriteID.CUPID_Confession_CG;
                sList[1] = SpriteID.CUPID_Confession_CG_Kiss;
                sList[2] = SpriteID.CUPID_Interaction_CG;
                sList[3] = SpriteID.CUPID_Interaction_CG_Eyes;
                sList[4] = SpriteID.CUPID_Interaction_CG_Tanabata;
                break;

            case 23:
                sList[0] = SpriteID.TEA_Confession_CG;
                sList[1] = SpriteID.TEA_Confession_CG_Kiss;
                sList[2] = SpriteID.TEA_Interaction_CG;
                sList[3] = SpriteID.TEA_Interaction_CG_Eyes;
                sList[4] = SpriteID.TEA_Interaction_CG_Tanabata;
                break;

            case 24:
                sList[0] = SpriteID.ARCHERY_Confession_CG;
                sList[1] = SpriteID.ARCHERY_Confession_CG_Kiss;
                sList[2] = SpriteID.ARCHERY_Interaction_CG;
                sList[3] = SpriteID.ARCHERY_Interaction_CG_Eyes;
                sList[4] = SpriteID.ARCHERY_Interaction_CG_Tanabata;
                break;

            case 25:
                sList[0] = SpriteID.NINJA_Confession_CG;
                sList[1] = SpriteID.NINJA_Confession_CG_Kiss;
                sList[2] = SpriteID.NINJA_Interaction_CG;
                sList[3] = SpriteID.NINJA_Interaction_CG_Eyes;
                sList[4] = SpriteID.NINJA_Interaction_CG_Tanabata;
                break;

            case 26:
                sList[0] = SpriteID.PARTTIME_Confession_CG;
                sList[1] = SpriteID.PARTTIME_Confession_CG_Kiss;
                sList[2] = SpriteID.PARTTIME_Interaction_CG;
                sList[3] = SpriteID.PARTTIME_Interaction_CG_Eyes;
                sList[4] = SpriteID.PARTTIME_Interaction_CG_Tanabata;
                break;

            case 27:
                sList[0] = SpriteID.SWIMMER_Confession_CG;
                sList[1] = SpriteID.SWIMMER_Confession_CG_Kiss;
                sList[2] = SpriteID.SWIMMER_Interaction_CG;
                sList[3] = SpriteID.SWIMMER_Interaction_CG_Eyes;
                sList[4] = SpriteID.SWIMMER_Interaction_CG_Tanabata;
                break;

            // Cases 28 to 33 set only the first four slots, so slot 4 keeps Size and no Tanabata
            // sprite is loaded for these indices.
            case 28:
                sList[0] = SpriteID.Villain_Confession_CG;
                sList[1] = SpriteID.Villain_Confession_CG_Kiss;
                sList[2] = SpriteID.Villain_Interaction_CG;
                sList[3] = SpriteID.Villain_Interaction_CG_Eyes;
                break;

            case 29:
                sList[0] = SpriteID.Director_Confession_CG;
                sList[1] = SpriteID.Director_Confession_CG_Kiss;
                sList[2] = SpriteID.Director_Interaction_CG;
                sList[3] = SpriteID.Director_Interaction_CG_Eyes;
                break;

            case 30:
                sList[0] = SpriteID.Vampire_Confession_CG;
                sList[1] = SpriteID.Vampire_Confession_CG_Kiss;
                sList[2] = SpriteID.Vampire_Interaction_CG;
                sList[3] = SpriteID.Vampire_Interaction_CG_Eyes;
                break;

            case 31:
                sList[0] = SpriteID.Ghost_Confession_CG;
                sList[1] = SpriteID.Ghost_Confession_CG_Kiss;
                sList[2] = SpriteID.Ghost_Interaction_CG;
                sList[3] = SpriteID.Ghost_Interaction_CG_Eyes;
                break;

            case 32:
                sList[0] = SpriteID.Breakdance_Confession_CG;
                sList[1] = SpriteID.Breakdance_Confession_CG_Kiss;
                sList[2] = SpriteID.Breakdance_Interaction_CG;
                sList[3] = SpriteID.Breakdance_Interaction_CG_Eyes;
                break;

            case 33:
                sList[0] = SpriteID.Robo_Confession_CG;
                sList[1] = SpriteID.Robo_Confession_CG_Kiss;
                sList[2] = SpriteID.Robo_Interaction_CG;
                sList[3] = SpriteID.Robo_Interaction_CG_Eyes;
                break;

            // An unknown index returns five Size entries. LoadBundle then loads no sprites, but
            // still marks the index as loaded and switches the scene.
            default:
                break;
        }

        return sList;
    }
}
