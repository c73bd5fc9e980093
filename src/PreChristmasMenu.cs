/*
 * Builds the pre-Christmas event hub menu from a prefab and wires its back, gacha, collection and
 * mini-game buttons. It also shows coin, gem and candy-cane counts and a days-left countdown.
 * _InitializeScene instantiates the root prefab, finds each child by path to fill the label and
 * button fields, then calls UpdateCounts and sets the static instance; _HasInitializeScene reports
 * done only once both the instance and the root exist. While the menu is up, GameScene's root is
 * hidden, and _DisposeScene shows it again. Each of the three menu buttons fades to black, hides
 * this scene's root and pushes a child scene; _UnpauseScene shows the root again and refreshes the
 * counts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Security.Cryptography;

using PRIRORA.Security;

using PRIRORA.UI;
using TMPro;
using SVGImporter;



public class PreChristmasMenu : Scene
{
    //====================Members
    private static PreChristmasMenu m_instance = null;

    private GameObject m_rootObj = null;
    private TextMeshPro m_coinTextMesh = null;
    private TextMeshPro m_gemTextMesh = null;
    private Transform m_backButton = null;
    private UIButton m_backBtn = null;
    private TextMeshPro m_candyCountTMP = null;
    private TextMeshPro m_daysLeft = null;
    private Transform m_upperRibbon = null;
    private TextMeshPro m_titleTMP = null;

    private TextMeshPro m_gameLabel = null;
    private TextMeshPro m_gameSublabel = null;
    private TextMeshPro m_gachaLabel = null;
    private TextMeshPro m_collectionLabel = null;

    /// <summary>
    /// Gathers the coin, gem, candy and countdown text meshes in the order they are found; a label
    /// whose child is missing is not added.
    /// </summary>
    private List<TextMeshPro> m_TMPList = new List<TextMeshPro>();
    /// <summary>
    /// Pressed-state graphics read from each button's "tapped" child and passed to SPRITE_SWAP;
    /// they stay null when that child is absent.
    /// </summary>
    private SVGAsset m_tappedPaper = null;
    private SVGAsset m_tappedGacha = null;
    private SVGAsset m_tappedCollection = null;

    /// <summary>
    /// Starts at -1 because UpdateCounts clamps every value to at least 0, so the first call always
    /// sees a difference and writes the label text.
    /// </summary>
    private int m_oldCandy = -1;
    private int m_oldCoins = -1;
    private int m_oldGems = -1;
    //====================Function
    public static PreChristmasMenu Instance
    {
        get { return m_instance; }
    }

    //------------------------------
    public override void LoadResources()
    {
    }
    //------------------------------
    public override bool HasLoadedResources()
    {
        // LoadResources loads nothing itself, so readiness depends only on the global
        // ResourceLoader flag.
        return ResourceLoader.HasFinishedLoading;
    }
    //------------------------------
    protected override bool _HasInitializeScene()
    {
        // Both are needed because m_instance is set at the very end of _InitializeScene, while
        // m_rootObj stays null if the prefab failed to load; that failure makes this return false
        // even after init ran.
        if ((m_instance != null) && (m_rootObj != null))
        {
            return true;
        }
        return false;
    }
    //------------------------------
    protected override void _InitializeScene(params object[] param)
    {
        GameParam.WillGuideToSpecial = false;
        // Resources.Load returns the prefab asset, and the next block replaces the field with the
        // instantiated copy. The copy is parented under Root, so toggling Root shows or hides the
        // whole menu.
        m_rootObj = Resources.Load<GameObject>("Prefabs/PreChristmasMenuRoot");
        if (m_rootObj != null)
        {
            m_rootObj = Instantiate(m_rootObj) as GameObject;
            m_rootObj.transform.localScale = Main.Instance.AspectScale;
            m_rootObj.transform.parent = Root.transform;
        }

        // If loading failed, all child lookups are skipped, but UpdateCounts still runs (it does
        // nothing while the text fields are null) and the instance is still set.
        if (m_rootObj != null)
        {
            UILib.AutoPositionOnScreen(m_rootObj);
            // Stretches the background so its world scale matches the screen size in pixels.
            UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("bg"), new Vector3(Screen.width, Screen.height, 1));
            m_backButton = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
            m_backBtn = UILib.AddDefaultButton(m_backButton, _OnPressBack);
            m_backBtn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BackButtonPress));

            Transform lowerLeftTransforms = m_rootObj.transform.FindChild("LOWER_LEFT");
            if (lowerLeftTransforms != null)
            {
                Transform coinTM = lowerLeftTransforms.FindChild("coin/text");
                if (coinTM != null)
                {
                    m_coinTextMesh = coinTM.GetComponent<TextMeshPro>();
                    m_TMPList.Add(m_coinTextMesh);
                }

                Transform gemTM = lowerLeftTransforms.FindChild("gem/text");
                if (gemTM != null)
                {
                    m_gemTextMesh = gemTM.GetComponent<TextMeshPro>();
                    m_TMPList.Add(m_gemTextMesh);
                }
            }

            Transform upperRightTransforms = m_rootObj.transform.FindChild("UPPER_RIGHT");
            if (upperRightTransforms != null)
            {
                Transform candyTM = upperRightTransforms.FindChild("candy/text");
                if (candyTM != null)
                {
                    m_candyCountTMP = candyTM.GetComponent<TextMeshPro>();
                    m_TMPList.Add(m_candyCountTMP);
                }
            }

            Transform upperCenterTransforms = m_rootObj.transform.FindChild("UPPER_CENTER");
            if (upperCenterTransforms != null)
            {
                m_upperRibbon = upperCenterTransforms.FindChild("ribbon");
                if (m_upperRibbon != null)
                {
                    Transform eventCount = m_upperRibbon.FindChild("eventCountDown");
                    if (eventCount != null)
                    {
                        m_daysLeft = eventCount.GetComponent<TextMeshPro>();
                        if (m_daysLeft != null)
                        {
                            m_TMPList.Add(m_daysLeft);
                            // A value above 1 uses the EXTRA41 text with "(number)" replaced, so 5
                            // days shows the placeholder as "5". A value of 1, 0 or less falls to
                            // the fixed EXTRA42 text, which has no number.
                            int daysTillChristmas = GameParam.DaysLeftChristmas;
                            if (daysTillChristmas > 1)
                            {
                                m_daysLeft.text = Translator.Translate(Translator.WordType.EXTRA41).Replace("(number)", daysTillChristmas.ToString());
                            }
                            else
                            {
                                m_daysLeft.text = Translator.Translate(Translator.WordType.EXTRA42);
                            }
                        }
                    }
                    //END OF DAYSTILLCHRISTMAS

                    Transform title = m_upperRibbon.FindChild("title");
                    if (title != null)
                    {
                        m_titleTMP = title.GetComponent<TextMeshPro>();
                        UtilityLib.ChangeText(m_titleTMP, Translator.Translate(Translator.WordType.EXTRA273));
                    }
                }
            }

            Transform lowerCenterTransforms = m_rootObj.transform.FindChild("LOWER_CENTER");
            if (lowerCenterTransforms != null)
            {
                Transform baseBod = lowerCenterTransforms.FindChild("base");
                if (baseBod != null)
                {
                    Transform gacha = baseBod.FindChild("gacha");
                    if (gacha != null)
                    {
                        Transform gachaTapped = gacha.FindChild("tapped");
                        if (gachaTapped != null)
                        {
                            SVGRenderer gt = gachaTapped.GetComponent<SVGRenderer>();
                            m_tappedGacha = gt.vectorGraphics;
                        }

                        // The button is added even when no "tapped" child exists, in which case
                        // SetAnimation receives a null pressed graphic.
                        UIButton gachaButton = UILib.AddDefaultButton(gacha, _OnPrizeGachaPress);
                        gachaButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, m_tappedGacha);

                        Transform gachaText = gacha.FindChild("text");
                        if (gachaText != null)
                        {
                            m_gachaLabel = gachaText.GetComponent<TextMeshPro>();
                            UtilityLib.ChangeText(m_gachaLabel, Translator.Translate(Translator.WordType.EXTRA276));
                        }
                    }

                    Transform collection = baseBod.FindChild("collection");
                    if (collection != null)
                    {
                        Transform collectionTapped = collection.FindChild("tapped");
                        if (collectionTapped != null)
                        {
                            SVGRenderer ct = collectionTapped.GetComponent<SVGRenderer>();
                            m_tappedCollection = ct.vectorGraphics;
                        }

                        UIButton collectionButton = UILib.AddDefaultButton(collection, _OnCollectionPress);
                        collectionButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, m_tappedCollection);

                        Transform collectionText = collection.FindChild("text");
                        if (collectionText != null)
                        {
                            m_collectionLabel = collectionText.GetComponent<TextMeshPro>();
                            UtilityLib.ChangeText(m_collectionLabel, Translator.Translate(Translator.WordType.EXTRA277));
                        }
                    }

                    // The mini-game entry is the "paper" object under "board"; its own title and
                    // subtitle children are filled below.
                    Transform board = baseBod.FindChild("board/paper");
                    if (board != null)
                    {
                        Transform tapped = board.FindChild("tapped");
                        if (tapped != null)
                        {
                            SVGRenderer svgR = tapped.GetComponent<SVGRenderer>();
                            m_tappedPaper = svgR.vectorGraphics;
                        }
                        UIButton boardButton = UILib.AddDefaultButton(board, _OnMiniGamePress);
                        boardButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, m_tappedPaper);

                        Transform gameTitleTransform = board.FindChild("title");
                        if (gameTitleTransform != null)
                        {
                            m_gameLabel = gameTitleTransform.GetComponent<TextMeshPro>();
                            UtilityLib.ChangeText(m_gameLabel, Translator.Translate(Translator.WordType.EXTRA274));
                        }

                        Transform gameSubTransform = board.FindChild("subtitle");
                        if (gameSubTransform != null)
                        {
                            m_gameSublabel = gameSubTransform.GetComponent<TextMeshPro>();
                            UtilityLib.ChangeText(m_gameSublabel, Translator.Translate(Translator.WordType.EXTRA275));
                        }
                    }
                }
            }

            Transform middleCenterTransforms = m_rootObj.transform.FindChild("MIDDLE_CENTER");
            if (middleCenterTransforms != null)
            {
            }
        }
        // Called with the default isFirst = true, so the labels are written directly without a
        // count animation.
        UpdateCounts();
        m_instance = this;

        // Hides the game scene underneath while this menu is open; _DisposeScene makes it visible
        // again.
        if (GameScene.Instance != null)
        {
            GameScene.Instance.Root.SetActive(false);
        }
        // Starts a fade-out from black only when no earlier transition is recorded; otherwise the
        // transition state is left as it is.
        if (TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE)
        {
            TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
        }
    }
    //------------------------------
    protected override void _UpdateScene(float dt)
    {
    }
    //------------------------------
    protected override void _PauseScene()
    {
    }
    //------------------------------
    protected override void _UnpauseScene()
    {
        // Returning from a child scene: the button callbacks hid Root before pushing it, so Root
        // is shown again here. The counts are refreshed because a child scene may have changed
        // them.
        if (GameScene.Instance != null) GameScene.Instance.Root.SetActive(false);
        Root.SetActive(true);
        // Uses the default isFirst = true, so changed values are written directly rather than
        // animated.
        UpdateCounts();
    }

    //------------------------------
    protected override void _DisposeScene()
    {
        if (GameScene.Instance != null)
        {
            GameScene.Instance.Root.SetActive(true);
        }
    }

    /// <summary>
    /// For each label that exists, this reads the current value, clamps it and compares it with the
    /// last value shown. When the value differs, it either animates from the old number to the new
    /// one (isFirst false) or sets the text directly (isFirst true). An unchanged value leaves the
    /// label untouched. The new value is stored as the old one in all cases.
    /// </summary>
    private void UpdateCounts( bool isFirst = true )
    {
        if ( m_candyCountTMP != null )
        {
            // Clamped to 0..GameParam.MAX_GEMS, so a negative result shows as 0. On the first
            // call, 0 differs from the initial -1 and is written.
            int newCandy = Mathf.Clamp( ChristmasData.GetCurrentCandyCanes(), 0, GameParam.MAX_GEMS);
            if ( newCandy != m_oldCandy && !isFirst )
            {
                AnimationLib.CountAnimation( m_candyCountTMP, m_oldCandy, newCandy,1, string.Empty );
            }else if ( newCandy != m_oldCandy)
            {
                m_candyCountTMP.text = newCandy.ToString();
            }
            m_oldCandy = newCandy;
        }
        if ( m_coinTextMesh != null )
        {
            // The stored coin value is a SecureInt, which is cast first to SecureInt and then to
            // int before being clamped to 0..GameParam.MAX_COINS.
            int newCoinsCount = Mathf.Clamp((int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins), 0, GameParam.MAX_COINS);
            if ( newCoinsCount != m_oldCoins && !isFirst)
            {
                AnimationLib.CountAnimation(m_coinTextMesh, m_oldCoins, newCoinsCount, 1,string.Empty);
            }else if ( newCoinsCount != m_oldCoins)
            {
                m_coinTextMesh.text = newCoinsCount.ToString();
            }
            m_oldCoins = newCoinsCount;
        }
        if (m_gemTextMesh != null)
        {
            int newGemsCount = Mathf.Clamp((int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems), 0, GameParam.MAX_GEMS);
            if (newGemsCount != m_oldGems && !isFirst)
            {
                AnimationLib.CountAnimation(m_gemTextMesh, m_oldGems, newGemsCount, 1, string.Empty);
            }
            else if (newGemsCount != m_oldGems)
            {
                m_gemTextMesh.text = newGemsCount.ToString();
            }
            m_oldGems = newGemsCount;
        }
    }

    private void _OnMiniGamePress()
    {
        // The scene switch happens inside the fade callback: Root is hidden and then
        // ChristmasPrepScene is pushed with argument 0. The sound plays right away, after the
        // transition starts and without waiting for it.
        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, () =>
        {
            Root.SetActive(false);
            if (SceneManager.Instance != null)
            {
                SceneManager.Instance.SetCurrentSceneChild<ChristmasPrepScene>(0);
            }
        });
        SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
    }

    /// <summary>
    /// Public route for other code to open the gacha exactly as a tap on the gacha button would.
    /// </summary>
    public void EnterGacha ()
    {
        _OnPrizeGachaPress();
    }

    /// <summary>
    /// Same fade-then-push sequence as the mini-game button, but it opens PreChristmasGachaScene
    /// with no argument.
    /// </summary>
    private void _OnPrizeGachaPress()
    {
        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, () =>
        {
            Root.SetActive(false);
            if (SceneManager.Instance != null)
            {
                SceneManager.Instance.SetCurrentSceneChild<PreChristmasGachaScene>();
            }
        });
        SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
    }

    /// <summary>
    /// Same fade-then-push sequence, but it opens PreChristmasTracker, the hat collection screen.
    /// </summary>
    private void _OnCollectionPress()
    {
        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, () =>
        {
            Root.SetActive(false);
            if (SceneManager.Instance != null)
            {
                SceneManager.Instance.SetCurrentSceneChild<PreChristmasTracker>();
            }
        });
        SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
    }

    /// <summary>
    /// Unlike the other buttons, this uses no fade here: it plays the Cancel sound when a
    /// SoundManager exists and exits the current scene at once.
    /// </summary>
    private void _OnPressBack()
    {
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
        }
        SceneManager.Instance.ExitCurrentScene();
    }
}
