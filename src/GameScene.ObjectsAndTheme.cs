/*
 * Builds and re-skins the cafe game screen. _InitializeObjects loads the root prefab, parents it
 * under the scene root and reads the equipped theme, or 0 if there is no DataManager. _ResetTheme,
 * which dereferences m_root, reallocates the per-area arrays, swaps the theme background and
 * derives the horizontal scroll limits. _HasUIInitialized reports readiness from m_root and the
 * internet-check flag. The remaining helpers drive the special button's looping text fade and the
 * mail icon.
 */
using UnityEngine;
using PRIRORA.Animation;
using SVGImporter;
using TMPro;

public partial class GameScene : Scene {

    /// <summary>
    /// Chains seven alpha tweens through onEnd callbacks: 1→1 steps act as holds, text is swapped
    /// only while alpha sits at 0, and the last step calls this method again, so the cycle repeats
    /// indefinitely.
    /// </summary>
    private void _SpecialTextFadeAnimation()
    {
        // The null check runs only at the start of each cycle, not between the chained steps.
        if (m_specialBtnTMP2 == null)
        {
            return;
        }

        var animation1 = AnimationLib.LerpAlphaColorChange(m_specialBtnTMP2, 1f, 1f, 0.5f);
        animation1.onEnd = () =>
        {
            var animation2 = AnimationLib.LerpAlphaColorChange(m_specialBtnTMP2, 1f, 0f, 0.5f);
            animation2.onEnd = () =>
            {
                UtilityLib.ChangeText(m_specialBtnTMP2, Translator.Translate(Translator.WordType.EXTRA216));

                var animation3 = AnimationLib.LerpAlphaColorChange(m_specialBtnTMP2, 0f, 1f, 1f);
                animation3.onEnd = () =>
                {
                    var animation4 = AnimationLib.LerpAlphaColorChange(m_specialBtnTMP2, 1f, 1f, 0.5f);
                    animation4.onEnd = () =>
                    {
                        var animation5 = AnimationLib.LerpAlphaColorChange(m_specialBtnTMP2, 1f, 0f, 0.5f);
                        animation5.onEnd = () =>
                        {
                            UtilityLib.ChangeText(m_specialBtnTMP2, Translator.Translate(Translator.WordType.EXTRA201));

                            var animation6 = AnimationLib.LerpAlphaColorChange(m_specialBtnTMP2, 0f, 1f, 1f);
                            animation6.onEnd = () =>
                            {
                                var animation7 = AnimationLib.LerpAlphaColorChange(m_specialBtnTMP2, 1f, 1f, 0.5f);
                                animation7.onEnd = () =>
                                {
                                    _SpecialTextFadeAnimation();
                                };
                            };
                        };
                    };
                };
            };
        };
    }


    // --------
    // ----
    // --

    private void _UpdateMailSprite()
    {
        if (m_mailRenderer != null)
        {
            // Resetting to the plain icon first keeps an earlier mail_new sprite from lingering
            // once the news is marked viewed.
            m_mailRenderer.vectorGraphics = Resources.Load<SVGAsset>("Source/UI/Menu/mail");

            // The new-mail icon shows when the key is missing or stored as 0; a stored 1 keeps the
            // plain icon.
            if (GameParam.HasNewTumblrURL)
            {
                // PlayerPrefs won't store bool, so 0 is false; 1 is true
                // Can't delete the key after read and write, because they might change the URL

                // Check if viewed news
                if (PlayerPrefs.HasKey("hasViewedNews"))
                {
                    // Check if false
                    if (PlayerPrefs.GetInt("hasViewedNews") == 0)
                    {
                        m_mailRenderer.vectorGraphics = Resources.Load<SVGAsset>("Source/UI/Menu/mail_new");
                    }
                }
                else
                {
                    m_mailRenderer.vectorGraphics = Resources.Load<SVGAsset>("Source/UI/Menu/mail_new");
                }

                // Fixed image doesn't rotate correctly
                m_mailAnim = AnimationLib.PingPongRotationGameObject(m_mailRenderer.transform.gameObject, Vector3.forward * 2.5f, Vector3.forward * -2.5f, 20f);
                // The wiggle is created paused and only moves once other code resumes m_mailAnim.
                m_mailAnim.Pause();
            }
        }
    }

    private void _RepositionTakePhotoButton()
    {
    }


    // --------
    // ----
    // --

    private bool _HasUIInitialized()
    {
        // UI counts as ready only when the root prefab loaded and no internet check is in
        // progress.
        if (m_root == null)
        {
            return false;
        }

        if (GameParam.IsCheckingInternet)
        {
            return false;
        }

        return true;
    }

    private void _InitializeObjects()
    {
        m_root = ResourceLoader.GetResource(PrefabID.GameRoot);
        if (m_root == null)
        {
            // On a failed load m_root stays null, so _HasUIInitialized keeps returning false.
            return;
        }
        m_root.transform.parent = this.Root.transform;
        UILib.AutoPositionOnScreen(m_root);


        var cafeTheme = 0;

        if (DataManager.Instance != null)
        {
            cafeTheme = DataManager.Instance.GetEquippedTheme();
        }

        // Transform.FindChild returns null for a missing child, so .gameObject would throw here if
        // the prefab lacks it.
        m_particlePetalRoot = m_root.transform.FindChild("Particle System").gameObject;

        this.ResetTheme(cafeTheme);
    }

    private void _ResetTheme()
    {
        // Table-indexed arrays get 18 slots, character-related ones 21, tables 15; all are
        // reallocated on every reset, dropping earlier references.
        var tableAmt = 18;

        m_areaTransforms = new Transform[tableAmt];
        m_areaItemTransforms = new Transform[tableAmt];
        m_areaCharacterSpots = new Transform[tableAmt + 3];
        m_areaItemRenderers = new SpriteRenderer[tableAmt];

        m_senpaiObjects = new GameObject[tableAmt + 3];
        m_senpaiPrefabIDs = new PrefabID[tableAmt + 3];
        m_areaCircleRenderers = new SVGRenderer[tableAmt + 3];
        m_areaTables = new GameObject[15];
        // Water and splash arrays exist only for theme 22; elsewhere they are null, so users must
        // null-check.
        if (GameManager.Instance.GetCafe.CafeTheme == 22)
        {
            m_areaWaters = new GameObject[18];
            m_areaSplashes = new GameObject[18];
        }
        else
        {
            m_areaWaters = null;
            m_areaSplashes = null;
        }

        // Requires m_root, so this must run only after _InitializeObjects succeeded.
        m_backButtonObj = m_root.transform.FindChild("UPPER_LEFT/back button").gameObject;

        // ------ Activate theme
        m_bgRoot = m_root.transform.FindChild("UPPER_LEFT/BGRoot");
        if (m_bgRoot != null)
        {
            // The background prefab is offset from IMG_CAFE_0 by the theme index (theme 3 gives
            // IMG_CAFE_0 + 3), which relies on contiguous enum values.
            var cafePrefabId = (PrefabID)((int)PrefabID.IMG_CAFE_0 + GameManager.Instance.GetCafe.CafeTheme);

            if (m_bgThemeProper != null)
            {
                // Destroying the old background first keeps themes from stacking when switched.
                GameObject.Destroy(m_bgThemeProper);
            }

            m_bgThemeProper = ResourceLoader.GetResource(cafePrefabId);

            if (m_bgThemeProper != null)
            {
                // Not all BG object is a SVG type
                // Sort with the rest of areas
                var bgSVG = m_bgThemeProper.GetComponent<SVGRenderer>();
                if (bgSVG != null)
                {
                    bgSVG.sortingOrder = m_bgSortingOrder;
                }
                else
                {
                    var bgSP = m_bgThemeProper.GetComponent<SpriteRenderer>();
                    if (bgSP != null)
                    {
                        bgSP.sortingOrder = m_bgSortingOrder;
                    }
                }
                m_bgThemeProper.transform.parent = m_bgRoot;
                m_bgThemeProper.transform.localPosition = Vector3.zero;

                if (GameParam.IsAdsOn)
                {
                    m_bgThemeProper.transform.localScale = Vector3.one * 1.07f;
                }
                else
                {
                    m_bgThemeProper.transform.localScale = Vector3.one * 1.16f;
                }

                // Fixed left side scrolling movement
                var upperRightBGRoot = m_root.transform.FindChild("UPPER_RIGHT");
                // UPPER_RIGHT is briefly parented under m_bgRoot so its localPosition is read in
                // background space; it is moved back under m_root afterwards.
                upperRightBGRoot.parent = m_bgRoot;
                var multiplier = 1f;

                if (DatabaseManager.Instance != null
                    && DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.HAS_UPGRADED_CAFE_2) == 1)
                {
                    multiplier = 1.5f;
                }

                m_addX = upperRightBGRoot.localPosition.x;

                if (GameParam.IsAdsOn)
                {
                    // With ads on, no upgrade and m_addX = 100: m_maxX = -1505 and m_fullX =
                    // -2307.5; with the upgrade, -1605 × 1.5 = -2407.5 equals m_partX, so m_maxX
                    // equals m_fullX (the no-ads pair matches the same way).
                    m_maxX = -1605 * multiplier + m_addX;
                    m_partX = -2407.5f;
                }
                else
                {
                    m_maxX = -1739.82f * multiplier + m_addX;
                    m_partX = -2609.73f;
                }

                m_fullX = m_partX + m_addX;
                upperRightBGRoot.parent = m_root.transform;
            }

            // Add areas
            if (m_bgThemeProper != null)
            {
                // Area references are gathered only from a loaded background; otherwise the
                // freshly allocated arrays stay empty.
                this._InitializeAreaReferences(m_bgThemeProper.transform);
            }
        }

        // Runs even when BGRoot or the background is missing.
        SetWifiObjectEnable();
    }
}
