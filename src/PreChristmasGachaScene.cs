/*
 * Runs a capsule-machine draw paid with candy canes: setup builds the screen from a prefab, shows
 * the coin, gem and candy balances, and records which of the 32 hats are unlocked. A knob press
 * spends 100 canes and starts a chain of animations: the knob turns, the machine shakes for a time
 * counted down in _UpdateScene, the ball drops, and _ResultAnimation opens it, calling _GachaRoll
 * midway to decide the prize. _GachaRoll favours new hats with odds that fall as more are owned,
 * plus a guarantee counter kept in ChristmasData; an owned hat becomes 10 gems, and if all 32 were
 * held at setup, draws give the tree while it is locked and 10 gems otherwise. The prize flags it
 * sets are read by the animation callbacks and by _RevealOptions, which lays out the result
 * buttons. Next replaces the scene with a fresh instance for another draw, Use Now leaves for the
 * closet or inventory, and back is ignored once the knob has been pressed.
 */
using PRIRORA.UI;
using UnityEngine;
using System.Collections.Generic;
using System;
using PRIRORA;
using TMPro;
using SVGImporter;

public class PreChristmasGachaScene : Scene
{
    /// <summary>The loaded root of the scene</summary>
    private GameObject m_rootObj;
    private GameObject m_errorObj;

    /// <summary>
    /// Every Transform found under the machine's balls node during setup; _OnKnobPress gives each
    /// entry its own shake animation, choosing the axis by index.
    /// </summary>
    private List<Transform> m_ballsInMachine;
    /// <summary>
    /// Shake animations for the balls; non-null only from the end of the knob turn until
    /// _UpdateScene ends the shake, so it doubles as the flag for that phase.
    /// </summary>
    private List<PRIRORA.Animation.AnimationBehavior> m_ballShake;
    /// <summary>
    /// Star objects inside the prize ball, collected even when inactive; each is switched on and
    /// flown to the same-index entry of m_starsPos when the ball opens.
    /// </summary>
    private List<Transform> m_starsToMove;
    /// <summary>
    /// Target points for the stars, paired with m_starsToMove by index, so it needs at least as
    /// many entries as there are stars.
    /// </summary>
    private List<Transform> m_starsPos;
    /// <summary>
    /// Seconds of shake left; set to 0.75 when the shake starts and counted down each frame by
    /// _UpdateScene.
    /// </summary>
    private float m_timeShake;

    /// <summary>
    /// The capsule that falls and opens; its top and bottom halves spread apart while the glow
    /// fades in behind them.
    /// </summary>
    private Transform m_ballPrize;
    private Transform m_ballPrizeTop;
    private SVGRenderer m_ballPrizeGlowRend;
    private Transform m_ballPrizeBot;
    /// <summary>
    /// Point the prize ball falls to after the shake, before _ResultAnimation scales it up and
    /// moves it to the reveal position.
    /// </summary>
    private Transform m_ballPrizeTargetPos1;

    private Transform m_knob;
    private UIButton m_knobButton;

    private Transform m_hiddenLabelsResults;
    private SVGRenderer m_fingerRend;

    private Transform m_buyButtonTrans;
    private Transform m_convertButtonTrans;

    private Transform m_lowerLeftTrans;

    private TextMeshPro m_screenTitleTMP;
    private Transform m_headerCounter;
    private TextMeshPro m_headerLabelTMP;
    private TextMeshPro m_headerCountTMP;
    private SVGRenderer m_countColorRenderer;
    /// <summary>
    /// Artwork put on the counter once all 32 hats are unlocked, read from a 'complete' child
    /// renderer during setup.
    /// </summary>
    private SVGAsset m_countColorComplete;

    private SVGRenderer m_smokeRenderer;
    private SpriteRenderer m_resultBG;
    private TextMeshPro m_prizeLabel;
    private SVGRenderer m_prizeIcon;
    /// <summary>
    /// When true, _RevealOptions shows Use Now beside Next; when false, Next is shown alone and
    /// centred.
    /// </summary>
    private bool m_isPrizeUsable;
    /// <summary>
    /// True when the rolled hat was already owned; the result chain then plays a smoke swap that
    /// replaces it with 10 gems.
    /// </summary>
    private bool m_isPrizeRepeated;
    /// <summary>
    /// True when all 32 hats were unlocked at setup; _GachaRoll then gives the tree or gems and
    /// skips the hat logic.
    /// </summary>
    private bool m_isPrizeCompleteInit;
    /// <summary>
    /// Makes _RevealOptions play the tree reveal, as long as the tree is still locked when it runs.
    /// </summary>
    private bool m_forceTreePresent;

    private UIButton m_nextButton;
    private UIButton m_useNowButton;
    private TextMeshPro m_nextTMP;
    private TextMeshPro m_nextTMP2;
    private TextMeshPro m_useTMP;
    private TextMeshPro m_useTMP2;

    private Transform m_ribbonTrans;
    private TextMeshPro m_ribbonTMP;

    /// <summary>
    /// Icon artwork read from child renderers of the prize icon and assigned when a prize turns out
    /// to be gems or the tree.
    /// </summary>
    private SVGAsset m_gemPrizeSVG;
    private SVGAsset m_treePrizeSVG;

    // Candy Canes
    private TextMeshPro m_coinTextMesh;
    private TextMeshPro m_gemTextMesh;
    private TextMeshPro m_candyTextMesh;
    private TextMeshPro m_drawText;
    /// <summary>
    /// Collects each TextMeshPro found during setup.
    /// </summary>
    private List<TextMeshPro> m_TMPList;
    /// <summary>
    /// Set when the convert popup opens, so _UnpauseScene only refreshes the balances instead of
    /// rebuilding the scene.
    /// </summary>
    private bool m_fromConversion;

    /// <summary>
    /// Latches on the first accepted knob press and is never cleared in this instance; it blocks
    /// further presses and the back button.
    /// </summary>
    private bool m_isKnobPressed;

    /// <summary>
    /// Index of the won hat used by Use Now; -1 sends Use Now to the inventory tree path instead of
    /// the closet.
    /// </summary>
    private int m_senpaiWinIndex = -1;
    /// <summary>
    /// Hat indices 0 to 31 split by unlock state at setup; they are not updated after a roll, so
    /// each draw depends on the scene being rebuilt by Next.
    /// </summary>
    private List<int> m_unlockedSenpai = new List<int>();
    private List<int> m_lockedSenpai = new List<int>();

    /// <summary>
    /// Last balances shown; since clamped values are never below 0, the -1 start guarantees the
    /// first _UpdateCounts call writes each label.
    /// </summary>
    private int m_oldCoins = -1;
    private int m_oldGems = -1;
    private int m_oldCandy = -1;

    /// <summary>
    /// Builds the screen from the prefab, wires the buttons, snapshots hat unlock state and, when
    /// every hat is already owned but the tree is not, goes straight to the tree reveal without a
    /// draw.
    /// </summary>
    protected override void _InitializeScene(params object[] param)
    {
        GameParam.WillReset = false;

        m_TMPList = new List<TextMeshPro>();
        // The prefab is instantiated only when it loaded; the copy is scaled by the global aspect
        // factor and parented under the scene Root.
        m_rootObj = Resources.Load<GameObject>("Prefabs/PreChristmasGachaRoot");
        if (m_rootObj != null)
        {
            m_rootObj = UnityEngine.Object.Instantiate(m_rootObj) as GameObject;
            m_rootObj.transform.localScale = Main.Instance.AspectScale;
            m_rootObj.transform.parent = Root.transform;
        }

        // Null checks
        if (m_rootObj == null || DataManager.Instance == null) { return; }

        // Positions the anchored groups for the current screen, then stretches the background to
        // the screen size in pixels by setting its world scale.
        UILib.AutoPositionOnScreen(m_rootObj);
        UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("bg"), new Vector3(Screen.width, Screen.height, 1));

        // ENABLE BUTTONS
        UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("UPPER_LEFT"), true);

        m_lowerLeftTrans = m_rootObj.transform.FindChild("LOWER_LEFT");
        if(m_lowerLeftTrans != null)
        {
            // Coin and gem labels are looked up only when LOWER_LEFT exists; each label's parent
            // must hold a 'sparkle root' child, which is used without a check.
            Transform coinTextTrans = m_rootObj.transform.FindChild("LOWER_LEFT/coin/text");
            if(coinTextTrans != null)
            {
                m_coinTextMesh = coinTextTrans.GetComponent<TextMeshPro>();
                m_TMPList.Add(m_coinTextMesh);
                AnimationLib.AddSparkleAnimations(coinTextTrans.parent.FindChild("sparkle root").gameObject, 1.0f, 3.0f);
            }

            Transform gemTextTrans = m_rootObj.transform.FindChild("LOWER_LEFT/gem/text");
            if (gemTextTrans != null)
            {
                m_gemTextMesh = gemTextTrans.GetComponent<TextMeshPro>();
                m_TMPList.Add(m_gemTextMesh);
                AnimationLib.AddSparkleAnimations(gemTextTrans.parent.FindChild("sparkle root").gameObject, 1.0f, 3.0f);
            }
        }

        // Create candy cane label
        Transform candyTextTrans = m_rootObj.transform.FindChild("UPPER_RIGHT/candy/text");
        if (candyTextTrans != null)
        {
            m_candyTextMesh = candyTextTrans.GetComponent<TextMeshPro>();
            m_TMPList.Add(m_candyTextMesh);
        }
        // The convert button opens the candy conversion popup through _OnConvertPress and has no
        // hover animation.
        m_convertButtonTrans = m_rootObj.transform.FindChild("LOWER_RIGHT/convertButton");
        if (m_convertButtonTrans != null)
        {
            UIButton convertButton = UILib.AddDefaultButton(m_convertButtonTrans, _OnConvertPress);
            convertButton.SetAnimation(UIButton.HoverAnimTypes.NONE);
        }
        // isFirst true writes the balances directly instead of counting up from the -1
        // placeholders.
        _UpdateCounts(true);

        // Create tutorial main frame
        Transform m_mainFrameTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/frame");
        if (m_mainFrameTrans != null)
        {
            Transform drawTextTrans = m_mainFrameTrans.FindChild("label/drawText");
            if(drawTextTrans != null)
            {
                m_drawText = drawTextTrans.GetComponent<TextMeshPro>();
                // The draw cost shown on the frame, matching the 100 canes checked and deducted in
                // _OnKnobPress.
                UtilityLib.ChangeText(m_drawText, "100");
                m_TMPList.Add(m_drawText);
            }

            Transform screenTitleTrans = m_mainFrameTrans.FindChild("ribbon/screenTitle");
            if(screenTitleTrans != null)
            {
                m_screenTitleTMP = screenTitleTrans.GetComponent<TextMeshPro>();
                m_TMPList.Add(m_screenTitleTMP);
                UtilityLib.ChangeText(m_screenTitleTMP, Translator.Translate(Translator.WordType.EXTRA11));
            }

            Transform handTrans = m_mainFrameTrans.FindChild("fingerTut");
            if(handTrans != null)
            {
                // Tutorial finger, hidden by setting its alpha to zero on the first accepted knob
                // press.
                m_fingerRend = handTrans.GetComponent<SVGRenderer>();
            }

            Transform ballsMachineTrans = m_mainFrameTrans.FindChild("balls");
            if(ballsMachineTrans != null)
            {
                m_ballsInMachine = new List<Transform>();
                // GetComponentsInChildren also returns the balls node itself and skips inactive
                // children, so the container gets a shake animation like each ball.
                Transform[] ballsInMachine = ballsMachineTrans.GetComponentsInChildren<Transform>();
                foreach (Transform t in ballsInMachine)
                {
                    m_ballsInMachine.Add(t);
                }
            }

            m_knob = m_mainFrameTrans.FindChild("knob");
            if (m_knob != null)
            {
                // The knob is the draw trigger; the press flag starts cleared for each new scene
                // instance.
                m_isKnobPressed = false;
                m_knobButton = UILib.AddDefaultButton(m_knob, _OnKnobPress);
                m_knobButton.SetAnimation(UIButton.HoverAnimTypes.NONE);
            }

            Transform starPosTrans = m_mainFrameTrans.FindChild("starsPos");
            if (starPosTrans != null)
            {
                m_starsPos = new List<Transform>();
                // Only active children are collected, and the parent itself is filtered out so the
                // indices line up with m_starsToMove.
                Transform[] starsPos = starPosTrans.GetComponentsInChildren<Transform>();
                foreach (Transform t in starsPos)
                {
                    if(starPosTrans != t)
                    {
                        m_starsPos.Add(t);
                    }
                }
            }
            
            
            m_ballPrize = m_mainFrameTrans.FindChild("ballPrize");
            if(m_ballPrize != null)
            {
                // Each half may have a 'spare' child whose graphic is an alternate look for that
                // half.
                m_ballPrizeTop = m_ballPrize.FindChild("top");
                m_ballPrizeBot = m_ballPrize.FindChild("bottom");

                SVGRenderer rendTop = null;
                SVGRenderer rendBot = null;
                SVGAsset assetTop = null;
                SVGAsset assetBot = null;

                if(m_ballPrizeTop != null)
                {
                    Transform topSpareTrans = m_ballPrizeTop.FindChild("spare");
                    if(topSpareTrans != null)
                    {
                        SVGRenderer spareRend = topSpareTrans.GetComponent<SVGRenderer>();
                        if(spareRend != null)
                        {
                            assetTop = spareRend.vectorGraphics;
                        }
                    }
                    rendTop = m_ballPrizeTop.GetComponent<SVGRenderer>();
                }

                if (m_ballPrizeBot != null)
                {
                    Transform botSpareTrans = m_ballPrizeBot.FindChild("spare");
                    if (botSpareTrans != null)
                    {
                        SVGRenderer spareRend = botSpareTrans.GetComponent<SVGRenderer>();
                        if (spareRend != null)
                        {
                            assetBot = spareRend.vectorGraphics;
                        }
                    }
                    rendBot = m_ballPrizeBot.GetComponent<SVGRenderer>();
                }

                // Random.Range with int bounds excludes the maximum, so flipBall is 0 or 1 and the
                // spare artwork is used on about half the visits.
                int flipBall = UnityEngine.Random.Range(0, 2);
                if(flipBall == 0)
                {
                    rendTop.vectorGraphics = assetTop;
                    rendBot.vectorGraphics = assetBot;
                }


                // The glow is faded in when the ball opens and faded out together with the two
                // halves.
                Transform ballPrizeGlowTrans = m_ballPrize.FindChild("glow");
                if (ballPrizeGlowTrans != null)
                {
                    m_ballPrizeGlowRend = ballPrizeGlowTrans.GetComponent<SVGRenderer>();
                }

                Transform starsPos = m_ballPrize.FindChild("stars");
                if (starsPos != null)
                {
                    m_starsToMove = new List<Transform>();
                    // Passing true includes inactive stars; they stay hidden until the ball opens
                    // and each is activated.
                    Transform[] starsInMachine = starsPos.GetComponentsInChildren<Transform>(true);
                    foreach (Transform t in starsInMachine)
                    {
                        if (starsPos != t)
                        {
                            m_starsToMove.Add(t);
                        }
                    }
                }
            }
            m_ballPrizeTargetPos1 = m_mainFrameTrans.FindChild("ballPrizeTargetPos1");
        }

        // Reward screen
        Transform resultsPopUpTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/resultPopup");
        if (resultsPopUpTrans != null)
        {
            // The result backdrop is stretched to the screen and later faded up to alpha 220/255
            // (about 86%) behind the prize.
            Transform resultSlideBGTrans = resultsPopUpTrans.FindChild("bg");
            if(resultSlideBGTrans != null)
            {
                UtilityLib.SetLossyScale(resultSlideBGTrans, new Vector3((float)Screen.width, (float)Screen.height, 1.0f));
                m_resultBG = resultSlideBGTrans.GetComponent<SpriteRenderer>();
            }

            Transform prizeLabelTrans = resultsPopUpTrans.FindChild("prizeLabel");
            if(prizeLabelTrans != null)
            {
                m_prizeLabel = prizeLabelTrans.GetComponent<TextMeshPro>();
                m_TMPList.Add(m_prizeLabel);
                // The prize label starts fully transparent; the result chain fades it in after the
                // halves have spread.
                Color prizeTextColor = m_prizeLabel.color;
                prizeTextColor.a = 0.0f;
                m_prizeLabel.color = prizeTextColor;
            }

            Transform prizeIconTrans = resultsPopUpTrans.FindChild("prizeIcon");
            if(prizeIconTrans != null)
            {
                m_prizeIcon = prizeIconTrans.GetComponent<SVGRenderer>();
                // The gems and tree children only hold assets; their graphics are copied into
                // fields for later icon swaps.
                Transform iconGemTrans = prizeIconTrans.FindChild("gems");
                if(iconGemTrans != null)
                {
                    m_gemPrizeSVG = iconGemTrans.GetComponent<SVGRenderer>().vectorGraphics;
                }

                Transform iconTreeTrans = prizeIconTrans.FindChild("tree");
                if(iconTreeTrans != null)
                {
                    m_treePrizeSVG = iconTreeTrans.GetComponent<SVGRenderer>().vectorGraphics;
                }
            }

            Transform prizeSmokeTrans = resultsPopUpTrans.FindChild("prizeSmoke");
            if(prizeSmokeTrans != null)
            {
                m_smokeRenderer = prizeSmokeTrans.GetComponent<SVGRenderer>();
            }

            m_headerCounter = resultsPopUpTrans.FindChild("tracker");
            if(m_headerCounter != null)
            {
                Transform labelTrans = m_headerCounter.FindChild("label");
                if(labelTrans != null)
                {
                    m_headerLabelTMP = labelTrans.GetComponent<TextMeshPro>();
                    UtilityLib.ChangeText(m_headerLabelTMP, Translator.Translate(Translator.WordType.EXTRA278));
                }

                Transform countTrans = m_headerCounter.FindChild("countText");
                if(countTrans != null)
                {
                    m_headerCountTMP = countTrans.GetComponent<TextMeshPro>();
                    // Shows the unlocked hat count out of 32, for example '12/32'.
                    UtilityLib.ChangeText(m_headerCountTMP, ChristmasData.SantaHatUnlockedCount().ToString() + "/32");
                }

                Transform countColorTrans = m_headerCounter.FindChild("countColor");
                if(countColorTrans != null)
                {
                    Transform completeTrans = countColorTrans.FindChild("complete");
                    if(completeTrans != null)
                    {
                        SVGRenderer rend = completeTrans.GetComponent<SVGRenderer>();
                        if(rend != null)
                        {
                            m_countColorComplete = rend.vectorGraphics;
                        }
                    }

                    m_countColorRenderer = countColorTrans.GetComponent<SVGRenderer>();
                    // With all 32 unlocked at setup, the counter gets the complete art and the
                    // scene switches to the post-collection prize mode.
                    if(ChristmasData.SantaHatUnlockedCount() == 32)
                    {
                        m_countColorRenderer.vectorGraphics = m_countColorComplete;
                        m_isPrizeCompleteInit = true;
                    }
                }
            }

            // The ribbon is switched on during the tree reveal in _RevealOptions.
            m_ribbonTrans = resultsPopUpTrans.FindChild("ribbon");
            if(m_ribbonTrans != null)
            {
                m_ribbonTMP = m_ribbonTrans.FindChild("text").GetComponent<TextMeshPro>();
                UtilityLib.ChangeText(m_ribbonTMP, Translator.Translate(Translator.WordType.EXTRA279));
            }

            m_hiddenLabelsResults = resultsPopUpTrans.FindChild("hiddenLabels");
            if(m_hiddenLabelsResults != null)
            {
                Transform nextButtonTrans = m_hiddenLabelsResults.FindChild("nextButton");
                if(nextButtonTrans != null)
                {
                    // Next reloads this scene for another draw; its pressed state swaps to the red
                    // pressed sprite.
                    m_nextButton = UILib.AddDefaultButton(nextButtonTrans, _OnNextButtonPress);
                    m_nextButton.SetAnimation(
                            UIButton.HoverAnimTypes.SPRITE_SWAP,
                            null,
                            ResourceLoader.GetResource(SVGAssetID.RedButtonPress),
                            null
                            );

                    Transform textTrans = nextButtonTrans.FindChild("text");
                    m_nextTMP = textTrans.GetComponent<TextMeshPro>();
                    m_TMPList.Add(m_nextTMP);
                    UtilityLib.ChangeText(m_nextTMP, Translator.Translate(Translator.WordType.EXTRA299));

                    // The button text has a nested copy of itself as a child, given the same
                    // string.
                    Transform textOtherTrans = textTrans.FindChild("text");
                    m_nextTMP2 = textOtherTrans.GetComponent<TextMeshPro>();
                    m_TMPList.Add(m_nextTMP2);
                    UtilityLib.ChangeText(m_nextTMP2, Translator.Translate(Translator.WordType.EXTRA299));

                    MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();
                    // Hovering drops the outer label to y -3.48 and hides only its own mesh; the
                    // nested copy is its child, so it moves down with it and stays drawn. Hover
                    // off restores y 5 and shows the outer mesh again.
                    m_nextButton.HoverOffDeleg = delegate
                    {
                        textTrans.localPosition = new Vector3(0.0f, 5.0f, 0.0f);
                        textMesh.enabled = true;
                    };
                    m_nextButton.HoverOverDeleg = delegate
                    {
                        textTrans.localPosition = new Vector3(0.0f, -3.48f, 0.0f);
                        textMesh.enabled = false;
                    };
                }

                Transform useButtonTrans = m_hiddenLabelsResults.FindChild("useButton");
                if (useButtonTrans != null)
                {
                    // Use Now leaves for the closet or the inventory depending on
                    // m_senpaiWinIndex; it uses the same two-label hover layout as Next.
                    m_useNowButton = UILib.AddDefaultButton(useButtonTrans, _OnUseNowButtonPress);
                    m_useNowButton.SetAnimation(
                            UIButton.HoverAnimTypes.SPRITE_SWAP,
                            null,
                            ResourceLoader.GetResource(SVGAssetID.BlueButtonPress),
                            null
                            );

                    Transform textTrans = useButtonTrans.FindChild("text");
                    m_useTMP = textTrans.GetComponent<TextMeshPro>();
                    m_TMPList.Add(m_useTMP);
                    UtilityLib.ChangeText(m_useTMP, Translator.Translate(Translator.WordType.EXTRA280));

                    Transform textOtherTrans = textTrans.FindChild("text");
                    m_useTMP2 = textOtherTrans.GetComponent<TextMeshPro>();
                    m_TMPList.Add(m_useTMP2);
                    UtilityLib.ChangeText(m_useTMP2, Translator.Translate(Translator.WordType.EXTRA280));

                    MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();
                    m_useNowButton.HoverOffDeleg = delegate
                    {
                        textTrans.localPosition = new Vector3(0.0f, 5.0f, 0.0f);
                        textMesh.enabled = true;
                    };
                    m_useNowButton.HoverOverDeleg = delegate
                    {
                        textTrans.localPosition = new Vector3(0.0f, -3.48f, 0.0f);
                        textMesh.enabled = false;
                    };
                }

            }
        }

        // Create close button
        Transform closeButton = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
        if (closeButton != null)
        {
            // The back button goes through _OnExitScene, which ignores presses once a draw has
            // started.
            UIButton button = UILib.AddDefaultButton(closeButton, _OnExitScene);
            button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BackButtonPress), null);
        }

        // Splits indices 0 to 31, the same total as the '/32' counter, into unlocked and locked
        // lists for _GachaRoll.
        for (int i = 0; i < 32; i++)
        {
            if (ChristmasData.IsSantaHatUnlocked(i))
            {
                m_unlockedSenpai.Add(i);
            }
            else {
                m_lockedSenpai.Add(i);
            }
        }

        if (GameScene.Instance != null)
        {
            // Hides the main game scene's root while this screen is up.
            GameScene.Instance.Root.SetActive(false);
        }

        if (TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE)
        {
            TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
        }

        // Entering with every hat owned and the tree still locked skips the draw: the backdrop
        // fades up and _RevealOptions runs the tree reveal right away.
        if (m_isPrizeCompleteInit && ChristmasData.IsChristmasTreeUnlocked() == false)
        {
            if (m_resultBG != null)
            {
                AnimationLib.LerpAlphaColorChange(m_resultBG, 0.0f, 220.0f / 255.0f, 0.75f);
            }

            m_forceTreePresent = true;
            _RevealOptions();
        }
        // WillReset is cleared at both the start and end of setup; _DisposeScene and the leave
        // handlers set it back to true.
        GameParam.WillReset = false;
    }

    /// <summary>
    /// Only sets the reset flag; nothing else is torn down here.
    /// </summary>
    protected override void _DisposeScene()
    {
        GameParam.WillReset = true;
    }

    /// <summary>
    /// The device back button takes the same path as the on-screen back button, so it is also
    /// ignored mid-draw.
    /// </summary>
    public override void OnDeviceBackButtonPress()
    {
        _OnExitScene();
    }

    /// <summary>
    /// Setup counts as done when the root was instantiated; a missing DataManager makes setup
    /// return early but still leaves the root set, so this returns true.
    /// </summary>
    protected override bool _HasInitializeScene()
    {
        if (UtilityLib.CheckIfOneIsNull(new object[]{
            m_rootObj
        }))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Runs when the scene resumes. After the convert popup only the balances refresh and the flag
    /// clears; any other resume, such as after the low-candy message from _OnKnobPress, replaces
    /// the scene with a fresh instance, rebuilding the UI and hat lists.
    /// </summary>
    protected override void _UnpauseScene()
    {
        if (m_fromConversion == false)
        {
            SceneManager.Instance.ReplaceCurrentScene<PreChristmasGachaScene>();
            if (TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE)
            {
                TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
            }
        }
        else
        {
            _UpdateCounts();
            m_fromConversion = false;
        }
    }

    /// <summary>
    /// Drives the shake phase only; every later step runs from animation end callbacks.
    /// </summary>
    protected override void _UpdateScene(float dt)
    {
        // If we're in the middle of running through the check
        if (m_ballShake != null)
        {
            // The countdown runs first, and the shake ends on the first frame that finds the
            // remaining time at zero or below.
            if (m_timeShake > 0)
            {
                m_timeShake -= dt;
            }
            else
            {
                for (int i = 0; i < m_ballShake.Count; i++)
                {
                    if(m_ballShake[i] != null)
                    {
                        m_ballShake[i].Delete();
                    }
                }

                // Second animation
                if (m_ballPrize != null)
                {
                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.PlaySFX(SoundManager.SfxID.Swish);
                    }
                    // The prize ball falls to its target in 0.5 s; the end handler snaps it onto
                    // the target exactly before starting the reveal.
                    PRIRORA.Animation.AnimationBehavior ballFall = AnimationLib.LerpLocalPosGameObject(m_ballPrize.gameObject, m_ballPrizeTargetPos1.localPosition, 0.5f);
                    ballFall.onEnd = delegate
                    {
                        m_ballPrize.transform.localPosition = m_ballPrizeTargetPos1.localPosition;
                        ballFall.Delete();
                        _ResultAnimation();
                    };
                }
                // Clearing the list ends the shake phase, so the fall is started only once.
                m_ballShake = null;
            }
        }
    }

    /// <summary>
    /// Decides whether this roll gives a new hat. An exhausted guarantee counter forces a win, and
    /// otherwise the odds depend on how many hats are owned: under 6 always, under 11 80%, under 20
    /// 60%, under 27 40%, otherwise 20%.
    /// </summary>
    private bool _WillUnlockNewHat()
    {
        int unlockedCount = ChristmasData.SantaHatUnlockedCount();
        if(ChristmasData.GetPrizeGuaranteeCounter() <= 0)
        {
            return true;
        }
        else if (unlockedCount < 6)
        {
            return true;
        }
        else if (unlockedCount < 11)
        {
            // Random.Range(0, 5) yields 0 to 4, so '> 0' passes 4 of 5 rolls; the later thresholds
            // pass 3, 2 and 1 of 5.
            if(UnityEngine.Random.Range(0, 5) > 0)
            {
                return true;
            }
        }
        else if (unlockedCount < 20)
        {
            if (UnityEngine.Random.Range(0, 5) > 1)
            {
                return true;
            }
        }
        else if (unlockedCount < 27)
        {
            if (UnityEngine.Random.Range(0, 5) > 2)
            {
                return true;
            }
        }
        else
        {
            if (UnityEngine.Random.Range(0, 5) > 3)
            {
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// Picks the hat index, updates the guarantee counter and sets the prize label, icon and flags.
    /// The icon colour is given alpha 0 so it stays hidden until _ResultAnimation fades it in.
    /// </summary>
    private void _GachaRoll()
    {
        // The count after this roll's unlock, used to choose the next guarantee window; for
        // example, 10 owned gives 11, which sets the counter to 3.
        int unlockedCount = ChristmasData.SantaHatUnlockedCount() + 1;
        
        int senpaiWinIndex = 0;
        // _WillUnlockNewHat runs first even in post-collection mode, so its random roll and
        // counter check still happen there.
        if (_WillUnlockNewHat() == true && m_isPrizeCompleteInit == false)
        {
            // Hat
            senpaiWinIndex = m_lockedSenpai[UnityEngine.Random.Range(0, m_lockedSenpai.Count)];
            
            // After a win the counter sets how many misses may follow: each miss lowers it by one
            // and zero or less forces the next win. For example, 3 allows at most three misses in
            // a row. Up to 5 owned after this roll sets 0, so the next roll wins as well.
            if (unlockedCount > 26)
            {
                ChristmasData.SetPrizeGuaranteeCounter(5);
            }
            else if (unlockedCount > 19)
            {
                ChristmasData.SetPrizeGuaranteeCounter(4);
            }
            else if (unlockedCount > 10)
            {
                ChristmasData.SetPrizeGuaranteeCounter(3);
            }
            else if(unlockedCount > 5)
            {
                ChristmasData.SetPrizeGuaranteeCounter(2);
            }
            else
            {
                ChristmasData.SetPrizeGuaranteeCounter(0);
            }
        }
        else
        {
            // Gems
            senpaiWinIndex = m_unlockedSenpai[UnityEngine.Random.Range(0, m_unlockedSenpai.Count)];

            // A miss picks an already owned hat, which the check below marks as repeated and the
            // result chain converts to gems.
            int guaranteeCount = ChristmasData.GetPrizeGuaranteeCounter();
            ChristmasData.SetPrizeGuaranteeCounter(guaranteeCount - 1);
        }
        m_senpaiWinIndex = senpaiWinIndex;

        // Post-collection mode: the tree if it is still locked, otherwise 10 gems, and the method
        // returns before the hat logic.
        if(m_isPrizeCompleteInit == true)
        {
            if(ChristmasData.IsChristmasTreeUnlocked() == false)
            {
                // Christmas tree prize
                m_isPrizeRepeated = false;
                m_isPrizeUsable = true;
                m_prizeLabel.text = Translator.Translate(Translator.WordType.EXTRA281);
                m_prizeIcon.vectorGraphics = ResourceLoader.GetResource(ChristmasData.GetHeadgearSVG(senpaiWinIndex, 0));
                if (DataManager.Instance.IsSenpaiSeen(senpaiWinIndex) == false)
                {
                    // A dark grey tint marks a hat whose character has not been seen; alpha 0
                    // keeps it hidden until the reveal fade.
                    m_prizeIcon.color = new Color(49.0f / 255.0f, 49.0f / 255.0f, 49.0f / 255.0f, 0.0f);
                }

                ChristmasData.UnlockChristmasTree();
                m_forceTreePresent = true;
            }
            else
            {
                // Gem prize
                m_isPrizeRepeated = false;
                m_isPrizeUsable = false;
                m_prizeIcon.color = new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f, 0.0f);
                m_prizeIcon.vectorGraphics = m_gemPrizeSVG;
                m_prizeLabel.text = Translator.Translate(Translator.WordType.EXTRA282).Replace("(number)", "10");
                // The gems are granted at once and the gem counter animates up by 10.
                DataManager.Instance.IncreaseGems(10);
                _UpdateCounts(false);
            }
            return;
        }

        // New hat: it is usable only when its character has been seen, and is tinted dark
        // otherwise.
        if (ChristmasData.IsSantaHatUnlocked(senpaiWinIndex) == false)
        {
            m_isPrizeRepeated = false;
            if (DataManager.Instance.IsSenpaiSeen(senpaiWinIndex) == true)
            {
                m_isPrizeUsable = true;
                m_prizeLabel.text = Translator.Translate(Translator.WordType.EXTRA283).Replace("(name)", CharacterManager.Instance.GetCharacterFromIndex(senpaiWinIndex).CharacterName);
                m_prizeIcon.color = new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f, 0.0f);
            }
            else
            {
                m_prizeLabel.text = Translator.Translate(Translator.WordType.EXTRA284);
                m_prizeIcon.color = new Color(49.0f / 255.0f, 49.0f / 255.0f, 49.0f / 255.0f, 0.0f);
                m_isPrizeUsable = false;
            }

            // The hat is unlocked before the header refresh so the count includes it; reaching 32
            // swaps in the complete art.
            ChristmasData.UnlockSantaHat(senpaiWinIndex);
            UtilityLib.ChangeText(m_headerCountTMP, ChristmasData.SantaHatUnlockedCount().ToString() + "/32");
            if(ChristmasData.SantaHatUnlockedCount() == 32)
            {
                m_countColorRenderer.vectorGraphics = m_countColorComplete;
            }
        }
        else
        {
            // Owned hat: it is shown as a repeat and later replaced by 10 gems in
            // _ResultAnimation.
            if (DataManager.Instance.IsSenpaiSeen(senpaiWinIndex) == false)
            {
                m_prizeIcon.color = new Color(49.0f / 255.0f, 49.0f / 255.0f, 49.0f / 255.0f, 0.0f);
            }
            m_prizeLabel.text = Translator.Translate(Translator.WordType.EXTRA285);
            m_isPrizeRepeated = true;
            m_isPrizeUsable = false;
        }
        // Sets the icon for both hat branches; post-collection rolls returned earlier with their
        // own icon.
        m_prizeIcon.vectorGraphics = ResourceLoader.GetResource(ChristmasData.GetHeadgearSVG(senpaiWinIndex, 0));
    }
    
    /// <summary>
    /// Plays the confirm sound and returns when there is no SceneManager; otherwise saves, clears
    /// UIManager.IsActive, fades to black and exits this scene, fading back in when
    /// PreviousAnimation is NONE.
    /// </summary>
    private void _OnOkButtonPress()
    {
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }

        if (SceneManager.Instance == null) { return; }
        GameParam.WillReset = true;
        
        if (DataManager.Instance != null)
        {
            DataManager.Instance.SaveToDevice();
        }

        UIManager.IsActive = false;
        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, delegate
        {
            SceneManager.Instance.ExitCurrentScene();
            if (TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE)
            {
                TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
            }
        });
    }
    
    /// <summary>
    /// Marks the coming resume as a return from conversion, then opens the candy confirm popup as a
    /// child of this scene.
    /// </summary>
    private void _OnConvertPress()
    {
        Debug.Log("Convert Popup");
        m_fromConversion = true;
        SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);

        string popUpText = Translator.Translate(Translator.WordType.EXTRA287);
        // The popup text has 200 and 500 substituted into its two placeholders.
        SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.CONFIRM_CANDY,
            Translator.Translate(Translator.WordType.EXTRA286),
            popUpText.Replace("(number1)", "200").Replace("(number2)", "500"));
    }
    
    /// <summary>
    /// Same save and fade sequence as leaving, but it replaces this scene with a fresh instance,
    /// which resets the knob and rebuilds the hat lists for the next draw.
    /// </summary>
    private void _OnNextButtonPress()
    {
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }

        if (SceneManager.Instance == null) { return; }
        GameParam.WillReset = true;

        if (DataManager.Instance != null)
        {
            DataManager.Instance.SaveToDevice();
        }

        UIManager.IsActive = false;
        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, delegate
        {
            SceneManager.Instance.ReplaceCurrentScene<PreChristmasGachaScene>();
            if (TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE)
            {
                TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
            }
        });
    }

    /// <summary>
    /// Fades to black, hides this scene's root and then leaves for the reward: the closet with the
    /// won hat, or the inventory with the tree highlighted when no hat index is set.
    /// </summary>
    private void _OnUseNowButtonPress()
    {
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }
        GameParam.WillCloseMenu = true;
        TransitionAnimationManager.OnFinishTransitionAnim addReward = delegate
        {
            Root.SetActive(false);
            if(m_senpaiWinIndex != -1)
            {
                ChristmasData.OnGoToClosetSantaHat(m_senpaiWinIndex);
            }
            else
            {
                // Two scenes are exited before going to the inventory with the tree highlighted.
                SceneManager.Instance.ExitCurrentScene();
                SceneManager.Instance.ExitCurrentScene();
                ChristmasData.GoToInventoryHighlightTree();
            }
            TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
        };
        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, addReward);
    }
    
    /// <summary>
    /// Starts a draw. It ignores repeat presses and shows a message instead when fewer than 100
    /// canes are held; otherwise it latches the knob, spends 100 canes and plays the knob turn,
    /// whose end starts the shake that _UpdateScene times.
    /// </summary>
    private void _OnKnobPress()
    {
        if (m_isKnobPressed == true) { return; }
        // With too few canes a message popup opens and the knob stays unlatched, so the player can
        // try again.
        if (ChristmasData.GetCurrentCandyCanes() < 100)
        {
            string noGemsText = Translator.Translate(Translator.WordType.EXTRA288);
            string confirmText = Translator.Translate(Translator.WordType.EXTRA289);
            SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE, noGemsText, confirmText);
            return;
        }

        // The purchase and convert buttons are hidden for the rest of the draw.
        UtilityLib.SafeSetActive(m_buyButtonTrans, false);
        UtilityLib.SafeSetActive(m_convertButtonTrans, false);

        m_isKnobPressed = true;
        
        if(m_fingerRend != null)
        {
            Color col = m_fingerRend.color;
            col.a = 0.0f;
            m_fingerRend.color = col;
        }

        if(m_errorObj != null && m_errorObj.activeSelf == true) { return; }

        int currCandy = ChristmasData.GetCurrentCandyCanes();
        // 100 canes are deducted before any animation, and the candy label counts down from its
        // old value.
        ChristmasData.SetCurrentCandyCanes(currCandy - 100);
        _UpdateCounts(false);
        
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Knob);
        }
        if (m_knob != null)
        {
            // The knob turns to -90 degrees about Z in 0.25 s; the ball shake starts when the turn
            // finishes.
            PRIRORA.Animation.AnimationBehavior knobRotate = AnimationLib.LerpLocalRotationGameObject(m_knob.gameObject, Vector3.forward * -90.0f, 0.25f);
            knobRotate.onEnd = delegate
            {
                // First animation
                m_ballShake = new List<PRIRORA.Animation.AnimationBehavior>();
                for (int i = 0; i < m_ballsInMachine.Count; i++)
                {
                    if (m_ballsInMachine[i] != null)
                    {
                        Vector3 startPos = m_ballsInMachine[i].localPosition;
                        Vector3 endPos = startPos;
                        // Axes alternate by index: even entries move 5 units on x and odd entries
                        // 2 units on y, ping-ponging between the start and end positions.
                        if(i % 2 == 0)
                        {
                            endPos.x += 5;
                        }
                        else
                        {
                            endPos.y += 2;
                        }

                        PRIRORA.Animation.AnimationBehavior ballShake = AnimationLib.PingPongLocalPosGameObject(m_ballsInMachine[i].gameObject, startPos, endPos, 50.0f);
                        m_ballShake.Add(ballShake);
                    }
                }

                if(SoundManager.Instance != null)
                {
                    SoundManager.Instance.PlaySFX(SoundManager.SfxID.Shake);
                }

                // 0.75 s of shaking; from here _UpdateScene moves on to the ball fall.
                m_timeShake = 0.75f;
            };
        }
    }

    /// <summary>
    /// Refreshes the coin, gem and candy labels from stored values clamped to 0 and a maximum. With
    /// isFirst true a changed value is written directly, otherwise a 1 s count animation runs from
    /// the last shown value, e.g. candy 250 to 150 after a draw; unchanged values are left alone.
    /// </summary>
    public void _UpdateCounts(bool isFirst = false)
    {
        if (m_coinTextMesh != null)
        {
            // Coins are read as a SecureInt, cast to int and clamped to 0..MAX_COINS.
            int currCoins = Mathf.Clamp((int)(PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins), 0, GameParam.MAX_COINS);
            if (currCoins != m_oldCoins && isFirst == false)
            {
                AnimationLib.CountAnimation(m_coinTextMesh, m_oldCoins, currCoins, 1.0f, string.Empty);
            }
            else if (currCoins != m_oldCoins)
            {
                m_coinTextMesh.text = currCoins.ToString();
            }
            m_oldCoins = currCoins;
        }

        if (m_gemTextMesh != null)
        {
            int currGems = Mathf.Clamp((int)(PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems), 0, GameParam.MAX_GEMS);
            if (currGems != m_oldGems && isFirst == false)
            {
                AnimationLib.CountAnimation(m_gemTextMesh, m_oldGems, currGems, 1.0f, string.Empty);
            }
            else if (currGems != m_oldGems)
            {
                m_gemTextMesh.text = currGems.ToString();
            }
            m_oldGems = currGems;
        }
        
        // Create candy cane label
        if (m_candyTextMesh != null)
        {
            // Candy is clamped to 0..GameParam.MAX_GEMS.
            int currCandy = Mathf.Clamp(ChristmasData.GetCurrentCandyCanes(), 0, GameParam.MAX_GEMS);
            if (currCandy != m_oldCandy && isFirst == false)
            {
                AnimationLib.CountAnimation(m_candyTextMesh, m_oldCandy, currCandy, 1.0f, string.Empty);
            }
            else if (currCandy != m_oldCandy)
            {
                m_candyTextMesh.text = currCandy.ToString();
            }
            m_oldCandy = currCandy;
        }
    }

    /// <summary>
    /// Opens the prize ball: it brings the halves and glow forward, fades up the backdrop, enlarges
    /// the ball and, once it arrives, spreads it open, decides the prize and fades the prize in,
    /// with a smoke swap to gems for a repeat before the buttons appear.
    /// </summary>
    private void _ResultAnimation()
    {
        SVGRenderer rendTop = null;
        SVGRenderer rendBot = null;
        if(m_ballPrizeTop != null)
        {
            rendTop = m_ballPrizeTop.GetComponent<SVGRenderer>();
            if(rendTop != null)
            {
                // The halves go to order 821 and the glow just below at 820, so the glow draws
                // behind the halves.
                rendTop.sortingOrder = 821;
            }
        }
        if (m_ballPrizeBot != null)
        {
            rendBot = m_ballPrizeBot.GetComponent<SVGRenderer>();
            if (rendBot != null)
            {
                rendBot.sortingOrder = 821;
            }
        }

        if (m_ballPrizeGlowRend != null)
        {
            m_ballPrizeGlowRend.sortingOrder = 820;
        }

        if(m_resultBG != null)
        {
            // The backdrop fades from transparent to 220/255 alpha in 0.75 s, in step with the
            // ball's move.
            AnimationLib.LerpAlphaColorChange(m_resultBG, 0.0f, 220.0f / 255.0f, 0.75f);
        }

        // The ball scales to 2.5 times its size while moving to local (0, 125), both over 0.75 s.
        AnimationLib.LerpLocalScaleGameObject(m_ballPrize.gameObject, Vector3.one * 2.5f, 0.75f);
        Vector3 targetPos = (new Vector3(0, 125.0f));
        PRIRORA.Animation.AnimationBehavior ballFall = AnimationLib.LerpLocalPosGameObject(m_ballPrize.gameObject, targetPos, 0.75f);

        ballFall.onEnd = delegate 
        {
            // Glow
            AnimationLib.LerpAlphaColorChange(m_ballPrizeGlowRend, 0.0f, 1.0f, 0.75f, false);

            // Top Spread
            Vector3 newPos = m_ballPrizeTop.localPosition;
            // The halves move 80 units up and down from their current positions over 0.75 s.
            newPos.y += 80;
            PRIRORA.Animation.AnimationBehavior topSpread = AnimationLib.LerpLocalPosGameObject(m_ballPrizeTop.gameObject, newPos, 0.75f);

            // Bottom Spread
            Vector3 newBotPos = m_ballPrizeBot.localPosition;
            newBotPos.y -= 80;
            AnimationLib.LerpLocalPosGameObject(m_ballPrizeBot.gameObject, newBotPos, 0.75f);

            // STAR SPREAD
            if (m_starsToMove != null)
            {
                for (int i = 0; i < m_starsToMove.Count; i++)
                {
                    m_starsToMove[i].gameObject.SetActive(true);
                    // Each star flies to the world position of the same-index target in m_starsPos
                    // over 1 s.
                    AnimationLib.LerpWorldPosGameObject(m_starsToMove[i].gameObject, m_starsPos[i].position, 1.0f, false);
                }
            }
            // The prize is decided mid-animation, so its label and icon are set, still at alpha 0,
            // before the spread ends and they fade in.
            _GachaRoll();
            if (SoundManager.Instance != null)
            {
                SoundManager.Instance.PlaySFX(SoundManager.SfxID.Sparkle);
            }


            // When the top half finishes, the halves and glow fade out while the prize label and
            // icon fade in, each over 0.25 s.
            topSpread.onEnd = delegate
            {
                PRIRORA.Animation.AnimationBehavior fadeOut = AnimationLib.LerpAlphaColorChange(rendTop, 1.0f, 0.0f, 0.25f, false);
                AnimationLib.LerpAlphaColorChange(rendBot, 1.0f, 0.0f, 0.25f, false);
                AnimationLib.LerpAlphaColorChange(m_ballPrizeGlowRend, 1.0f, 0.0f, 0.25f, false);

                AnimationLib.LerpAlphaColorChange(m_prizeLabel, 0.0f, 1.0f, 0.25f, false);
                AnimationLib.LerpAlphaColorChange(m_prizeIcon, 0.0f, 1.0f, 0.25f, false);

                // A repeated hat gets the smoke swap to gems; any other prize goes straight to the
                // buttons.
                fadeOut.onEnd = delegate
                {
                    if(m_isPrizeRepeated == true)
                    {
                        // The smoke shrinks to nothing in 0.5 s, then fades in while growing back
                        // to full size in 0.2 s, covering the icon swap.
                        PRIRORA.Animation.AnimationBehavior smokeScaleSmall = AnimationLib.LerpLocalScaleGameObject(m_smokeRenderer.gameObject, Vector3.zero, 0.5f);
                        smokeScaleSmall.onEnd = delegate
                        {
                            AnimationLib.LerpAlphaColorChange(m_smokeRenderer, 0.0f, 1.0f, 0.2f, false);
                            PRIRORA.Animation.AnimationBehavior smokeLarge = AnimationLib.LerpLocalScaleGameObject(m_smokeRenderer.gameObject, Vector3.one, 0.2f);
                            smokeLarge.onEnd = delegate
                            {
                                // Do stuff with the icons
                                m_prizeIcon.color = new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f, 1.0f);
                                // The icon becomes the gem graphic at full alpha, 10 gems are
                                // granted and the counter animates, then the smoke fades out and
                                // the buttons are revealed.
                                m_prizeIcon.vectorGraphics = m_gemPrizeSVG;
                                m_prizeLabel.text = Translator.Translate(Translator.WordType.EXTRA290).Replace("(number)", "10");
                                DataManager.Instance.IncreaseGems(10);
                                _UpdateCounts(false);

                                PRIRORA.Animation.AnimationBehavior smokeFadeOut = AnimationLib.LerpAlphaColorChange(m_smokeRenderer, 1.0f, 0.0f, 0.25f, false);
                                smokeFadeOut.onEnd = delegate
                                {
                                    _RevealOptions();
                                };
                            };
                        };



                    }
                    else
                    {
                        _RevealOptions();
                    }
                    
                };
            };
        };
    }

    /// <summary>
    /// Shows the result buttons. While the tree is locked and the reveal is forced, a smoke
    /// transition first turns the icon into the tree and unlocks it; otherwise the buttons are laid
    /// out from m_isPrizeUsable.
    /// </summary>
    private void _RevealOptions()
    {
        if(ChristmasData.IsChristmasTreeUnlocked() == false && m_forceTreePresent == true)
        {
            // Do smoke transition and change to a tree icon
            PRIRORA.Animation.AnimationBehavior smokeScaleSmall = AnimationLib.LerpLocalScaleGameObject(m_smokeRenderer.gameObject, Vector3.zero, 0.5f);
            smokeScaleSmall.onEnd = delegate
            {
                AnimationLib.LerpAlphaColorChange(m_smokeRenderer, 0.0f, 1.0f, 0.2f, false);
                PRIRORA.Animation.AnimationBehavior smokeLarge = AnimationLib.LerpLocalScaleGameObject(m_smokeRenderer.gameObject, Vector3.one, 0.2f);
                smokeLarge.onEnd = delegate
                {
                    // -1 makes Use Now take the inventory tree path instead of the closet.
                    m_senpaiWinIndex = -1;
                    UtilityLib.SafeSetActive(m_ribbonTrans, true);
                    // The icon scale is reset to one before the tree graphic fades in.
                    m_prizeIcon.transform.localScale = Vector3.one;

                    m_prizeIcon.vectorGraphics = m_treePrizeSVG;
                    AnimationLib.LerpAlphaColorChange(m_prizeIcon, 0.0f, 1.0f, 0.25f, false);
                    m_prizeLabel.text = string.Empty;
                    ChristmasData.UnlockChristmasTree();
                    _UpdateCounts(false);

                    PRIRORA.Animation.AnimationBehavior smokeFadeOut = AnimationLib.LerpAlphaColorChange(m_smokeRenderer, 1.0f, 0.0f, 0.25f, false);
                    smokeFadeOut.onEnd = delegate
                    {
                        // The tree is usable, so both buttons sit side by side at x -170 and 170,
                        // y -390.
                        m_useNowButton.transform.localPosition = new Vector2(-170.0f, -390.0f);
                        m_nextButton.transform.localPosition = new Vector2(170.0f, -390.0f);
                        UtilityLib.SafeSetActive(m_useNowButton.transform, true);
                        UtilityLib.SafeSetActive(m_nextButton.transform, true);
                        m_hiddenLabelsResults.gameObject.SetActive(true);

                        if (m_starsToMove != null)
                        {
                            for (int i = 0; i < m_starsToMove.Count; i++)
                            {
                                SVGRenderer starRend = m_starsToMove[i].GetComponent<SVGRenderer>();
                                if(starRend != null)
                                {
                                    AnimationLib.LerpAlphaColorChange(starRend, 1.0f, 0.0f, 0.25f, false);
                                }
                                
                            }
                        }
                    };
                
                };

            };


        }
        else
        {
            // A usable prize gets both buttons side by side; otherwise Next is centred at x 0 and
            // Use Now is hidden.
            if (m_isPrizeUsable)
            {
                m_useNowButton.transform.localPosition = new Vector2(-170.0f, -390.0f);
                m_nextButton.transform.localPosition = new Vector2(170.0f, -390.0f);
                UtilityLib.SafeSetActive(m_useNowButton.transform, true);
                UtilityLib.SafeSetActive(m_nextButton.transform, true);
            }
            else
            {
                m_nextButton.transform.localPosition = new Vector2(0.0f, -390.0f);
                UtilityLib.SafeSetActive(m_useNowButton.transform, false);
                UtilityLib.SafeSetActive(m_nextButton.transform, true);
            }
            m_hiddenLabelsResults.gameObject.SetActive(true);
            // The hat counter is hidden in post-collection mode and shown otherwise.
            if (m_isPrizeCompleteInit == true)
            {
                m_headerCounter.gameObject.SetActive(false);
            }
            else
            {
                m_headerCounter.gameObject.SetActive(true);
            }

            if (m_starsToMove != null)
            {
                for (int i = 0; i < m_starsToMove.Count; i++)
                {
                    SVGRenderer starRend = m_starsToMove[i].GetComponent<SVGRenderer>();
                    if (starRend != null)
                    {
                        AnimationLib.LerpAlphaColorChange(starRend, 1.0f, 0.0f, 0.25f, false);
                    }

                }
            }
            // With isFirst false, any balance that changed since it was last shown is animated.
            _UpdateCounts();
        }
    }
    
    /// <summary>
    /// Leaves the gacha screen: ignored once the knob has been pressed or when there is no
    /// SceneManager; otherwise saves, clears UIManager.IsActive and fades out before exiting the
    /// scene.
    /// </summary>
    private void _OnExitScene()
    {
        if (m_isKnobPressed == true) { return; }
        if (SceneManager.Instance == null) { return; }
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
        }

        GameParam.WillReset = true;

        if (DataManager.Instance != null)
        {
            DataManager.Instance.SaveToDevice();
        }

        UIManager.IsActive = false;
        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, delegate
        {
            SceneManager.Instance.ExitCurrentScene();
            if (TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE)
            {
                TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
            }
        });
    }

    private delegate void AddReward();
}
