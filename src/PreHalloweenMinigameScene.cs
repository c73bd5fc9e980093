/*
 * Runs a timed pumpkin-pie tapping minigame as a scene: the player taps a chopping board to break
 * a dropped pumpkin apart, drags the resulting goop onto the table to finish a pie, and a customer
 * head carries the pie away before the next pumpkin falls. _UpdateScene drives a small state
 * machine (Instructions, Ready, Play, Bonus, EndPlay), while the board tap callback and chains of
 * animation onEnd callbacks move the shared fields m_mainGameTapCount, m_canTap, m_isGolden and
 * m_mainGameCurrentPiesCount forward. Finishing the 30-second round with at least 13 pies opens a
 * 3.5-second golden-pumpkin bonus that needs twenty taps and adds extra pies along the way. Both
 * the normal time-up path and the bonus time-up path end in _SetResults, which saves a high score,
 * adds the round's pies to the stored pie total and fills a prize meter. The results button then
 * grants the next prize or leaves the scene.
 */
using UnityEngine;
using System.Collections.Generic;
using PRIRORA.Animation;
/// <summary>
/// A Scene subclass whose static Instance is only published at the end of _InitializeScene, after
/// every child lookup has run.
/// </summary>
public class PreHalloweenMinigameScene : Scene
{
    #region Fields
    /// <summary>
    /// Holds the loaded prefab first and is then overwritten with its instantiated clone;
    /// _HasInitializeScene treats a non-null value as part of its readiness test.
    /// </summary>
    private GameObject m_rootObj;
    private Transform m_crumbs;
    private SVGImporter.SVGRenderer m_crumbsRend1;
    private SVGImporter.SVGRenderer m_crumbsRend2;
    /// <summary>
    /// The three crumb animation handles are kept so the next board tap can delete any that are
    /// still running before it starts the effect again.
    /// </summary>
    private AnimationBehavior m_crumbScaleAnim;
    private AnimationBehavior m_crumbFadeAnim1;
    private AnimationBehavior m_crumbFadeAnim2;
    private SVGImporter.SVGAsset m_pieEmpty;
    private SVGImporter.SVGAsset m_pieEmptyReady;
    private SVGImporter.SVGAsset m_pieNormal;
    private SVGImporter.SVGAsset m_pieGolden;
    private Transform m_mainGameRoot;
    /// <summary>
    /// m_pieTrans1 is the pie that changes sprite as goop is added and is flown to the customer;
    /// m_pieTrans2 is only parked off to the side by _InitializeValues.
    /// </summary>
    private Transform m_pieTrans1;
    private SVGImporter.SVGRenderer m_pieRend1;
    private Transform m_pieTrans2;
    private SVGImporter.SVGRenderer m_pieRend2;
    private Transform m_piePos;
    private Transform m_pieStarTransform;
    private SVGImporter.SVGRenderer m_correctCircleRend;
    private Transform m_targetShadowTrans;
    private SVGImporter.SVGRenderer m_arrowRend;
    private Transform m_goldenGoopTrans;
    private SVGImporter.SVGRenderer m_goldenGoopRend;
    private Transform m_goldenGoopOutlineTrans;
    private Transform m_normalGoopTrans;
    private SVGImporter.SVGRenderer m_normalGoopRend;
    private Transform m_normalGoopOutlineTrans;
    private Transform m_goldenPumpkinTrans;
    private Transform m_goldenPumpkinPivotTrans;
    /// <summary>
    /// Nine parts per pumpkin, found under the pivot by the child names "0" to "8"; the tap
    /// sequence moves them by offsets and the saved start positions let them be restored when the
    /// pumpkin is reset.
    /// </summary>
    private Transform[] m_goldenPumpkinParts;
    private Vector3[] m_goldenPumpkinPartsInitPos;
    private Transform m_normalPumpkinTrans;
    private Transform m_normalPumpkinPivotTrans;
    private Transform[] m_normalPumpkinParts;
    private Vector3[] m_normalPumpkinPartsInitPos;
    /// <summary>
    /// Written only by _DropPumpkin; it selects which pumpkin, goop, meter and tap threshold (10
    /// normal, 20 golden) the tap and drag code works with.
    /// </summary>
    private bool m_isGolden;
    private Transform m_borderLeft;
    private Transform m_borderRight;
    private Transform m_borderTop;
    private Transform m_borderBot;
    private Transform m_mainGameUpperMeterRoot;
    private Transform m_mainGameUpperMeterFill;
    private Transform m_bonusMeterExtraTrans;
    private Transform m_bonusMeterExtraFill;
    private Transform m_bonusMeterExtraStar1;
    private Transform m_bonusMeterExtraStar2;
    private Transform m_bonusMeterExtraStar3;
    private Transform m_bonusMeterBonus1;
    private Transform m_bonusMeterBonus2;
    private Transform m_bonusMeterBonus3;
    private TMPro.TextMeshPro m_mainGameCurrentPiesTMP;
    /// <summary>
    /// Pie count shown on the upper meter icon; it counts one per delivered pie plus the
    /// golden-bonus additions and becomes the round score in _SetResults.
    /// </summary>
    private int m_mainGameCurrentPiesCount;
    private bool m_isPrizeUnlocked;
    /// <summary>
    /// Faces of characters the player has already seen; a random one is given to the customer head
    /// on the fourth normal tap.
    /// </summary>
    private List<SVGImporter.SVGAsset> m_headsToUse;
    private Transform m_customerHead;
    private SVGImporter.SVGRenderer m_customerHeadRend;
    private Transform m_mainGameTimerRoot;
    private UILib.CircularTimer m_mainGameTimer;
    /// <summary>
    /// Elapsed seconds shared by both timed phases: compared with m_mainGameMaxTime in Play and
    /// with m_bonusGameMaxTime in Bonus, and reset to zero whenever either limit is reached.
    /// </summary>
    private float m_mainGameCurrentTime;
    /// <summary>
    /// Taps applied to the pumpkin now on the board; it is capped at the pumpkin's threshold,
    /// unlocks goop dragging when it reaches it, and returns to zero after each delivered pie and
    /// when the bonus starts.
    /// </summary>
    private int m_mainGameTapCount;
    private Transform m_instructionsRoot;
    private TMPro.TextMeshPro m_instructionsTitleTMP;
    private TMPro.TextMeshPro m_instructionsTextTMP;
    private TMPro.TextMeshPro m_instructionsTextTMP2;
    private Transform m_readyCoverTrans;
    private Transform m_readyTrans;
    private TMPro.TextMeshPro m_readyTMP;
    private Transform m_goTrans;
    private TMPro.TextMeshPro m_goTMP;
    private TMPro.TextMeshPro m_goTMP2;
    private Transform m_timesUpRoot;
    private Transform m_timesUpFinalRoot;
    private TMPro.TextMeshPro m_timesUpTMP;
    private Transform m_bonusRoot;
    private TMPro.TextMeshPro m_bonusTMP;
    private Transform m_glowLeft;
    private Transform m_glowRight;
    private Transform m_bonusCover;
    private Transform m_resultsScreenRoot;
    private Transform m_resultsWebTrans1;
    private Transform m_resultsWebTrans2;
    private TMPro.TextMeshPro m_resultsTitleTMP;
    private TMPro.TextMeshPro m_resultsScoreTMP;
    private TMPro.TextMeshPro m_resultsHiScoreTMP;
    private Transform m_resultsButtonRoot;
    private Transform m_resultsButtonRoot2;
    private TMPro.TextMeshPro m_resultsButtonTMP;
    private TMPro.TextMeshPro m_resultsButtonTMP2;
    private Transform m_resultsMeterFill;
    private SpriteRenderer m_resultsPrizeMiniRend;
    private SVGImporter.SVGRenderer m_resultsPrizeCircleRend;
    private TMPro.TextMeshPro m_resultsPieRatioTMP;
    private TMPro.TextMeshPro m_resultsPrizeUnlockTMP;
    private int m_score;
    private Transform m_meterStars;
    private Transform m_prizeScreenRoot;
    private TMPro.TextMeshPro m_prizeScreenTitleTMP;
    private TMPro.TextMeshPro m_prizeScreenUpperTMP;
    private TMPro.TextMeshPro m_prizeScreenLowerTMP;
    private SpriteRenderer m_prizeScreenItemRend;
    private Transform m_prizeStars;
    /// <summary>
    /// Gates both the board taps and the clock: it is false while a pumpkin is falling and from the
    /// moment goop is dropped until the next pumpkin lands, so the round timer does not advance
    /// during these animations.
    /// </summary>
    private bool m_canTap;
    /// <summary>
    /// Created once when three quarters of the main round have passed and kept so it can be deleted
    /// when the time runs out.
    /// </summary>
    private AnimationBehavior m_timerPulseAnim;
    private States m_currentState;
    /// <summary>
    /// Local spot above the table where each pumpkin waits; _DropPumpkin slides it down to its
    /// target, and the golden pumpkin lands 100 units higher than the normal one (-50 against
    /// -150).
    /// </summary>
    private Vector3 m_pumpkinInitPos = new Vector3(0f, 1200f, 0f);
    private Vector3 m_normalPumpkinTargetPos = new Vector3(0f, -150f, 0f);
    private Vector3 m_goldenPumpkinTargetPos = new Vector3(0f, -50f, 0f);
    /// <summary>
    /// Off-screen entry point: a delivered pie is snapped here and slides back to m_piePos, and the
    /// normal goop and pumpkin are sent here when the bonus starts.
    /// </summary>
    private Vector3 m_pieInitPos = new Vector3(1000f, 370f, 0f);
    /// <summary>
    /// The customer head rises 300 units from its start to its final spot when a pie is nearly
    /// ready, and leaves by moving a further 500 units to the right of the final spot.
    /// </summary>
    private Vector3 m_customerHeadInitPos = new Vector3(250f, 200f, 1f);
    private Vector3 m_customerHeadFinalPos = new Vector3(250f, 500f, 1f);
    /// <summary>
    /// Round lengths in seconds; the timer dial shows m_mainGameCurrentTime divided by whichever
    /// limit applies to the current state.
    /// </summary>
    private float m_mainGameMaxTime = 30f;
    private float m_bonusGameMaxTime = 3.5f;
    /// <summary>
    /// Chosen in _SetResults as the next prize to aim for and read back by _OnResultsButtonPress
    /// when the prize is granted.
    /// </summary>
    private HalloweenData.PiesGamePrizeStruct m_prizeToWin = default(HalloweenData.PiesGamePrizeStruct);
    #endregion
    #region Instance
    /// <summary>
    /// Assigned at the end of _InitializeScene.
    /// </summary>
    private static PreHalloweenMinigameScene m_instance = null;
    public static PreHalloweenMinigameScene Instance
    {
        get
        {
            return m_instance;
        }
    }
    #endregion
    #region Resources
    public override void LoadResources()
    {
    }
    /// <summary>
    /// Readiness comes entirely from the shared ResourceLoader, since LoadResources queues nothing
    /// of its own.
    /// </summary>
    public override bool HasLoadedResources()
    {
        return ResourceLoader.HasFinishedLoading;
    }
    #endregion
    #region State-Machine
    /// <summary>
    /// Reports the scene as set up once both the instance and the instantiated root exist.
    /// </summary>
    protected override bool _HasInitializeScene()
    {
        if (m_instance != null && m_rootObj != null)
            return true;
        return false;
    }
    /// <summary>
    /// Loads the pie sprites, instantiates the prefab under Root and looks up every child it needs
    /// by path, filling in translated texts and wiring the button callbacks as it goes. Most
    /// lookups are null-checked and leave their field null when a child is absent, but the goop,
    /// pumpkin and pumpkin-part lookups near the end dereference their results directly, so the
    /// prefab must contain them.
    /// </summary>
    protected override void _InitializeScene(params object[] param)
    {
        m_currentState = States.Instructions;
        // Four pie stages swapped on m_pieRend1: empty, ready for goop after the last tap, filled
        // with normal goop, and filled with golden goop.
        m_pieEmpty = Resources.Load<SVGImporter.SVGAsset>("Source/PreHalloween/Pie_1_Empty");
        m_pieEmptyReady = Resources.Load<SVGImporter.SVGAsset>("Source/PreHalloween/Pie_2_ReadyToPutMush");
        m_pieNormal = Resources.Load<SVGImporter.SVGAsset>("Source/PreHalloween/Pie_3_WithPumpkin");
        m_pieGolden = Resources.Load<SVGImporter.SVGAsset>("Source/PreHalloween/Pie_4_Golden");
        m_rootObj = Resources.Load<GameObject>("Prefabs/PumpkinGameRoot");
        if (m_rootObj != null)
        {
            // The prefab reference is replaced by its live clone, so every later FindChild works
            // on the scene's own copy.
            m_rootObj = Object.Instantiate(m_rootObj) as GameObject;
            m_rootObj.transform.localScale = Main.Instance.AspectScale;
            m_rootObj.transform.parent = Root.transform;
        }
        if (m_rootObj != null)
        {
            UILib.AutoPositionOnScreen(m_rootObj);
            // The background and the full-screen covers are stretched to the screen's width and
            // height through SetLossyScale.
            UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("bg"), new Vector3(Screen.width, Screen.height, 1f));

            m_crumbs = m_rootObj.transform.FindChild("crumbs");
            if (m_crumbs != null)
            {
                // The crumb effect has two layered renderers, "1" and "2", which fade out
                // separately after each tap.
                Transform crumb1T = m_crumbs.FindChild("1");
                m_crumbsRend1 = crumb1T.GetComponent<SVGImporter.SVGRenderer>();
                Transform crumb2T = m_crumbs.FindChild("2");
                m_crumbsRend2 = crumb2T.GetComponent<SVGImporter.SVGRenderer>();
            }
            m_instructionsRoot = m_rootObj.transform.FindChild("instructionsRoot");
            if (m_instructionsRoot != null)
            {
                Transform cover = m_instructionsRoot.FindChild("cover");
                UtilityLib.SetLossyScale(cover, new Vector3(Screen.width, Screen.height, 1f));
                // Title
                Transform instructionsTitleT = m_instructionsRoot.FindChild("instructionsTitle");
                if(instructionsTitleT != null)
                {
                    m_instructionsTitleTMP = instructionsTitleT.GetComponent<TMPro.TextMeshPro>();
                    UtilityLib.ChangeText(m_instructionsTitleTMP, Translator.Translate(Translator.WordType.EXTRA209));
                }
                // Text
                Transform instructionsTextT = m_instructionsRoot.FindChild("instructionsText");
                if(instructionsTextT != null)
                {
                    m_instructionsTextTMP = instructionsTextT.GetComponent<TMPro.TextMeshPro>();
                    // The three translated instruction paragraphs are joined with blank lines into
                    // one text block.
                    UtilityLib.ChangeText(m_instructionsTextTMP, Translator.Translate(Translator.WordType.EXTRA188) + "\n\n" + Translator.Translate(Translator.WordType.EXTRA189) + "\n\n" + Translator.Translate(Translator.WordType.EXTRA190));
                }
                Transform instructionsText2T = m_instructionsRoot.FindChild("instructionsText2");
                if(instructionsText2T != null)
                {
                    m_instructionsTextTMP2 = instructionsText2T.GetComponent<TMPro.TextMeshPro>();
                    UtilityLib.ChangeText(m_instructionsTextTMP2, Translator.Translate(Translator.WordType.EXTRA191));
                }
            }
            Transform upperLeftT = m_rootObj.transform.FindChild("UPPER_LEFT");
            if (upperLeftT != null)
            {
                m_resultsWebTrans1 = upperLeftT.FindChild("web");
                m_mainGameTimerRoot = upperLeftT.FindChild("timerRoot");
                if (m_mainGameTimerRoot != null)
                {
                    // The timer prefab is placed at the centre of timerRoot at 0.3 scale, and
                    // every child SpriteRenderer, inactive ones included, has its sorting order
                    // raised by 1000 so the dial draws above the scene's other sprites.
                    GameObject timerPrefab = Object.Instantiate(Resources.Load("Source/MiniGames/test assets/timer")) as GameObject;
                    timerPrefab.transform.parent = m_mainGameTimerRoot;
                    timerPrefab.transform.localPosition = new Vector3(0f, 0f);
                    timerPrefab.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
                    SpriteRenderer[] timerPrefabRenderers = timerPrefab.GetComponentsInChildren<SpriteRenderer>(true);
                    for (int i = 0; i < timerPrefabRenderers.Length; i++)
                        timerPrefabRenderers[i].sortingOrder += 1000;
                    // The circular timer wraps the prefab; _UpdateScene sets its Percentage from 0
                    // to 1 each frame.
                    m_mainGameTimer = new UILib.CircularTimer(timerPrefab);
                }
            }
            Transform upperCenterT = m_rootObj.transform.FindChild("UPPER_CENTER");
            if (upperCenterT != null)
            {
                m_mainGameUpperMeterRoot = upperCenterT.FindChild("meter");
                if (m_mainGameUpperMeterRoot != null)
                {
                    // The bonus meter has three slits, each with a star and a bonus label: slit 1
                    // is revealed at golden tap 12, slit 2 at golden tap 18 and slit 3 when the
                    // golden pie is delivered.
                    m_bonusMeterExtraTrans = m_mainGameUpperMeterRoot.FindChild("bonus");
                    if(m_bonusMeterExtraTrans != null)
                    {
                        m_bonusMeterExtraFill = m_bonusMeterExtraTrans.FindChild("front");
                        m_bonusMeterExtraStar1 = m_bonusMeterExtraTrans.FindChild("slit1/base/star");
                        m_bonusMeterExtraStar2 = m_bonusMeterExtraTrans.FindChild("slit2/base/star");
                        m_bonusMeterExtraStar3 = m_bonusMeterExtraTrans.FindChild("slit3/base/star");
                        m_bonusMeterBonus1 = m_bonusMeterExtraTrans.FindChild("slit1/base/bonus");
                        m_bonusMeterBonus2 = m_bonusMeterExtraTrans.FindChild("slit2/base/bonus");
                        m_bonusMeterBonus3 = m_bonusMeterExtraTrans.FindChild("slit3/base/bonus");
                    }
                    m_mainGameUpperMeterFill = m_mainGameUpperMeterRoot.FindChild("front");
                    Transform currentPiesTextT = m_mainGameUpperMeterRoot.FindChild("icon/text");
                    if (currentPiesTextT != null)
                    {
                        m_mainGameCurrentPiesTMP = currentPiesTextT.GetComponent<TMPro.TextMeshPro>();
                        // Shows the current count, which is zero on a fresh scene.
                        UtilityLib.ChangeText(m_mainGameCurrentPiesTMP, m_mainGameCurrentPiesCount.ToString());
                    }
                }
            }
            Transform upperRightT = m_rootObj.transform.FindChild("UPPER_RIGHT");
            if (upperRightT != null)
            {
                m_resultsWebTrans2 = upperRightT.FindChild("web");
            }
            m_glowLeft = m_rootObj.transform.FindChild("MIDDLE_LEFT/glow");
            m_glowRight = m_rootObj.transform.FindChild("MIDDLE_RIGHT/glow");
            // Both side glows get sparkle animations; the glows themselves are only shown during
            // the bonus.
            GameObject sparkles = m_rootObj.transform.Find("MIDDLE_LEFT/glow/sparkles").gameObject;
            if (sparkles != null)
            {
                AnimationLib.AddSparkleAnimations(sparkles, 3f, 5f);
            }
            GameObject sparkles2 = m_rootObj.transform.Find("MIDDLE_RIGHT/glow/sparkles").gameObject;
            if (sparkles2 != null)
            {
                AnimationLib.AddSparkleAnimations(sparkles2, 3f, 5f);
            }
            // Full-screen cover shown only while the bonus round is running.
            m_bonusCover = m_rootObj.transform.FindChild("MIDDLE_CENTER/bonusCover");
            UtilityLib.SetLossyScale(m_bonusCover, new Vector3(Screen.width, Screen.height, 1f));

            Transform middleCenterT = m_rootObj.transform.FindChild("MIDDLE_CENTER");
            if (middleCenterT != null)
            {
                m_readyCoverTrans = middleCenterT.FindChild("readyCover");

                m_goTrans = middleCenterT.FindChild("go");
                if (m_goTrans != null)
                {
                    Transform goTextT = m_goTrans.FindChild("text");
                    if (goTextT != null)
                    {
                        m_goTMP = goTextT.GetComponent<TMPro.TextMeshPro>();
                        UtilityLib.ChangeText(m_goTMP, Translator.Translate(Translator.WordType.EXTRA193));
                        Transform goTextText = goTextT.FindChild("text");
                        if (goTextText != null)
                        {
                            m_goTMP2 = goTextText.GetComponent<TMPro.TextMeshPro>();
                            UtilityLib.ChangeText(m_goTMP2, Translator.Translate(Translator.WordType.EXTRA193));
                        }
                    }
                }
                m_readyTrans = middleCenterT.FindChild("ready");
                if (m_readyTrans != null)
                {
                    Transform readyTextT = m_readyTrans.FindChild("text");
                    if (readyTextT != null)
                    {
                        m_readyTMP = readyTextT.GetComponent<TMPro.TextMeshPro>();
                        // The ready text gets a trailing "..." after the translated word.
                        UtilityLib.ChangeText(m_readyTMP, Translator.Translate(Translator.WordType.EXTRA192) + "...");
                    }
                }

                m_timesUpRoot = middleCenterT.FindChild("timesUp");
                if (m_timesUpRoot != null)
                {
                    Transform cover = m_timesUpRoot.FindChild("cover");
                    UtilityLib.SetLossyScale(cover, new Vector3(Screen.width, Screen.height, 1f));
                    m_bonusRoot = m_timesUpRoot.FindChild("bonus");
                    if (m_bonusRoot != null)
                    {
                        Transform bonusTextT = m_bonusRoot.FindChild("text");
                        if (bonusTextT != null)
                        {
                            m_bonusTMP = bonusTextT.GetComponent<TMPro.TextMeshPro>();
                            UtilityLib.ChangeText(m_bonusTMP, Translator.Translate(Translator.WordType.EXTRA194));
                        }
                    }
                    m_timesUpFinalRoot = m_timesUpRoot.FindChild("timeUp");
                    if (m_timesUpFinalRoot != null)
                    {
                        Transform timeUpTextT = m_timesUpFinalRoot.FindChild("text");
                        if (timeUpTextT != null)
                        {
                            m_timesUpTMP = timeUpTextT.GetComponent<TMPro.TextMeshPro>();
                            UtilityLib.ChangeText(m_timesUpTMP, Translator.Translate(Translator.WordType.EXTRA195));
                        }
                    }
                }

                // Button label heights: the label sits at y 10 when not hovered and drops to y 5
                // while hovered; both buttons' hover lambdas capture these two vectors.
                Vector3 offButtonPos = new Vector3(0f, 10f, 0f);
                Vector3 onButtonPos = new Vector3(0f, 5f, 0f);
                m_resultsScreenRoot = middleCenterT.FindChild("results");
                if (m_resultsScreenRoot != null)
                {
                    m_resultsButtonRoot = m_resultsScreenRoot.FindChild("ok button");
                    if (m_resultsButtonRoot != null)
                    {
                        Transform okButtonText = m_resultsButtonRoot.FindChild("text");
                        if (okButtonText != null)
                        {
                            // Presses go to _OnResultsButtonPress; the button swaps to the blue
                            // pressed sprite on press.
                            PRIRORA.UI.UIButton okButton = UILib.AddDefaultButton(m_resultsButtonRoot, _OnResultsButtonPress, true);
                            okButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress), null);
                            m_resultsButtonTMP = okButtonText.GetComponent<TMPro.TextMeshPro>();
                            UtilityLib.ChangeText(m_resultsButtonTMP, Translator.Translate(Translator.WordType.EXTRA202));
                            // The label has a nested "text" child that receives the same
                            // translated word, so the pair must be kept in step when the label
                            // changes.
                            Transform okButtonTextText = okButtonText.FindChild("text");
                            if (okButtonTextText != null)
                            {
                                m_resultsButtonTMP2 = okButtonTextText.GetComponent<TMPro.TextMeshPro>();
                                UtilityLib.ChangeText(m_resultsButtonTMP2, Translator.Translate(Translator.WordType.EXTRA202));
                            }
                            // Hover callbacks move the label between the two heights so it follows
                            // the pressed look.
                            okButton.HoverOffDeleg = () => {
                                okButtonText.localPosition = offButtonPos;
                            };
                            okButton.HoverOverDeleg = () =>
                            {
                                okButtonText.localPosition = onButtonPos;
                            };
                        }
                    }
                    m_resultsButtonRoot2 = m_resultsScreenRoot.FindChild("replay button");
                    if (m_resultsButtonRoot2 != null)
                    {
                        Transform replayButtonText = m_resultsButtonRoot2.FindChild("text");
                        if (replayButtonText != null)
                        {
                            // Presses go to _OnReplayButtonPress; the same translated label is
                            // written to the outer text and to its nested copy.
                            PRIRORA.UI.UIButton replayButton = UILib.AddDefaultButton(m_resultsButtonRoot2, _OnReplayButtonPress, true);
                            replayButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress), null);
                            UtilityLib.ChangeText(replayButtonText, Translator.Translate(Translator.WordType.SCHOOLFEST11));
                            Transform okButtonTextText = replayButtonText.FindChild("text");
                            if (okButtonTextText != null)
                            {
                                UtilityLib.ChangeText(okButtonTextText, Translator.Translate(Translator.WordType.SCHOOLFEST11));
                            }
                            replayButton.HoverOffDeleg = () => {
                                replayButtonText.localPosition = offButtonPos;
                            };
                            replayButton.HoverOverDeleg = () =>
                            {
                                replayButtonText.localPosition = onButtonPos;
                            };
                        }
                    }
                    Transform titleTextT = m_resultsScreenRoot.FindChild("ribbon/text");
                    if (titleTextT != null)
                    {
                        m_resultsTitleTMP = titleTextT.GetComponent<TMPro.TextMeshPro>();
                        UtilityLib.ChangeText(m_resultsTitleTMP, Translator.Translate(Translator.WordType.EXTRA196));
                    }
                    Transform scoreTextT = m_resultsScreenRoot.FindChild("score");
                    if (scoreTextT != null)
                    {
                        m_resultsScoreTMP = scoreTextT.GetComponent<TMPro.TextMeshPro>();
                        UtilityLib.ChangeText(m_resultsScoreTMP, m_score.ToString());
                    }
                    Transform scoreTextLabel = m_resultsScreenRoot.FindChild("label");
                    if (scoreTextLabel != null)
                    {
                        UtilityLib.ChangeText(scoreTextLabel, Translator.Translate(Translator.WordType.SCHOOLFEST8));
                    }
                    Transform highScoreTextT = m_resultsScreenRoot.FindChild("highscore");
                    if (highScoreTextT != null)
                    {
                        m_resultsHiScoreTMP = highScoreTextT.GetComponent<TMPro.TextMeshPro>();
                        // Placeholder label built from the current score; _SetResults rewrites it
                        // with the saved high score.
                        UtilityLib.ChangeText(m_resultsHiScoreTMP, Translator.Translate(Translator.WordType.EXTRA197) + ": " + m_score.ToString());
                    }
                    Transform meterT = m_resultsScreenRoot.FindChild("meter");
                    if (meterT != null)
                    {
                        m_resultsMeterFill = meterT.FindChild("front");
                        Transform prizeCircle = meterT.FindChild("circle");
                        if (prizeCircle != null)
                        {
                            m_resultsPrizeCircleRend = prizeCircle.GetComponent<SVGImporter.SVGRenderer>();
                        }
                        Transform prizeItem = meterT.FindChild("circle/item");
                        if (prizeItem != null)
                        {
                            m_resultsPrizeMiniRend = prizeItem.GetComponent<SpriteRenderer>();
                        }
                        // Stars around the prize circle, scaled up by _SetResults when the prize
                        // is reached.
                        m_meterStars = meterT.FindChild("baseStars");
                        Transform pieRatio = meterT.FindChild("pieRatio");
                        if (pieRatio != null)
                        {
                            m_resultsPieRatioTMP = pieRatio.GetComponent<TMPro.TextMeshPro>();
                            // Left blank until _SetResults counts the pie ratio up.
                            UtilityLib.ChangeText(m_resultsPieRatioTMP, string.Empty);
                        }
                        Transform prizeUnlock = meterT.FindChild("text");
                        if (prizeUnlock != null)
                        {
                            m_resultsPrizeUnlockTMP = prizeUnlock.GetComponent<TMPro.TextMeshPro>();
                            UtilityLib.ChangeText(m_resultsPrizeUnlockTMP, Translator.Translate(Translator.WordType.EXTRA203));
                        }
                    }
                    // The prize screen is a child of the results screen, so it is only visible
                    // while results are shown, which the activeInHierarchy check in
                    // _OnResultsButtonPress relies on.
                    m_prizeScreenRoot = m_resultsScreenRoot.FindChild("prize");
                    if (m_prizeScreenRoot != null)
                    {
                        Transform cover = m_prizeScreenRoot.FindChild("cover");
                        UtilityLib.SetLossyScale(cover, new Vector3(Screen.width, Screen.height, 1f));
                        Transform prizeScreenTitleT = m_prizeScreenRoot.FindChild("ribbon/title");
                        if (prizeScreenTitleT != null)
                        {
                            m_prizeScreenTitleTMP = prizeScreenTitleT.GetComponent<TMPro.TextMeshPro>();
                            UtilityLib.ChangeText(m_prizeScreenTitleTMP, Translator.Translate(Translator.WordType.EXTRA203));
                        }
                        Transform prizeScreenUpperT = m_prizeScreenRoot.FindChild("ribbon/upperText");
                        if (prizeScreenUpperT != null)
                        {
                            m_prizeScreenUpperTMP = prizeScreenUpperT.GetComponent<TMPro.TextMeshPro>();
                            UtilityLib.ChangeText(m_prizeScreenUpperTMP, Translator.Translate(Translator.WordType.EXTRA204) + "!");
                        }
                        Transform prizeScreenLowerT = m_prizeScreenRoot.FindChild("ribbon/lowerText");
                        if (prizeScreenLowerT != null)
                        {
                            m_prizeScreenLowerTMP = prizeScreenLowerT.GetComponent<TMPro.TextMeshPro>();
                            UtilityLib.ChangeText(m_prizeScreenLowerTMP, Translator.Translate(Translator.WordType.EXTRA205));
                        }
                        Transform prizeScreenPrizeT = m_prizeScreenRoot.FindChild("ribbon/item");
                        if (prizeScreenPrizeT != null)
                        {
                            m_prizeScreenItemRend = prizeScreenPrizeT.GetComponent<SpriteRenderer>();
                        }
                        m_prizeStars = m_prizeScreenRoot.FindChild("ribbon/item/baseStars");
                    }
                }
            }
            // Builds the list of customer faces from every character the player has seen.
            m_headsToUse = new List<SVGImporter.SVGAsset>();
            for (int index = 0, len = CharacterManager.Instance.CharacterList.Count; index < len; index++)
            {
                // Unseen characters are skipped, so positions in m_headsToUse do not line up with
                // character indices.
                if (!DataManager.Instance.IsSenpaiSeen(index))
                {
                    continue;
                }

                m_headsToUse.Add(CharacterManager.Instance.GetCharacterFromIndex(index).GetCharacterFaceSVG());
            }

            Transform lowerCenterT = m_rootObj.transform.FindChild("LOWER_CENTER");
            if (lowerCenterT != null)
            {
                m_mainGameRoot = lowerCenterT.FindChild("table");
                if (m_mainGameRoot != null)
                {
                    m_customerHead = m_mainGameRoot.FindChild("head");
                    if (m_customerHead != null)
                    {
                        m_customerHeadRend = m_customerHead.GetComponent<SVGImporter.SVGRenderer>();
                    }
                    Transform choppingBoard = m_mainGameRoot.FindChild("choppingBoard");
                    if (choppingBoard != null)
                    {
                        // The whole chopping board is one button whose press runs
                        // _OnTapChoppingBoard; hover animation is turned off.
                        PRIRORA.UI.UIButton boardButton = UILib.AddDefaultButton(choppingBoard, _OnTapChoppingBoard, true);
                        boardButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.NONE, null, null, null);
                    }
                    // The four borders bound the table area where goop may be dropped;
                    // _UpdateGoopPos compares the goop's world position against their world
                    // positions.
                    m_borderLeft = m_mainGameRoot.FindChild("borderLeft");
                    m_borderRight = m_mainGameRoot.FindChild("borderRight");
                    m_borderTop = m_mainGameRoot.FindChild("borderTop");
                    m_borderBot = m_mainGameRoot.FindChild("borderBot");
                    // The shadow under a falling pumpkin, grown from zero to full size during each
                    // drop and hidden again when a pumpkin is reset.
                    m_targetShadowTrans = m_mainGameRoot.FindChild("target");
                    m_piePos = m_mainGameRoot.FindChild("piePos");
                    // Stars under the pie spot that pop outward after each delivered pie.
                    m_pieStarTransform = m_mainGameRoot.FindChild("piePos/baseStars");
                    Transform correctCircle = m_mainGameRoot.FindChild("piePos/circle");
                    if(correctCircle != null)
                    {
                        m_correctCircleRend = correctCircle.GetComponent<SVGImporter.SVGRenderer>();
                    }
                    m_pieTrans1 = m_mainGameRoot.FindChild("pie");
                    if (m_pieTrans1 != null)
                    {
                        m_pieRend1 = m_pieTrans1.GetComponent<SVGImporter.SVGRenderer>();
                    }
                    m_pieTrans2 = m_mainGameRoot.FindChild("pie2");
                    if (m_pieTrans2 != null)
                    {
                        m_pieRend2 = m_pieTrans2.GetComponent<SVGImporter.SVGRenderer>();
                    }
                    Transform arrow = m_mainGameRoot.FindChild("choppingBoard/arrow");
                    if (arrow != null)
                    {
                        m_arrowRend = arrow.GetComponent<SVGImporter.SVGRenderer>();
                    }

                    m_goldenGoopTrans = m_mainGameRoot.FindChild("choppingBoard/goldenGoop");
                    m_goldenGoopRend = m_goldenGoopTrans.GetComponent<SVGImporter.SVGRenderer>();
                    m_goldenGoopOutlineTrans = m_mainGameRoot.FindChild("choppingBoard/goldenGoop/outline");
                    m_normalGoopTrans = m_mainGameRoot.FindChild("choppingBoard/normalGoop");
                    m_normalGoopRend = m_normalGoopTrans.GetComponent<SVGImporter.SVGRenderer>();
                    m_normalGoopOutlineTrans = m_mainGameRoot.FindChild("choppingBoard/normalGoop/outline");

                    m_goldenPumpkinTrans = m_mainGameRoot.FindChild("goldenPumpkin");
                    m_goldenPumpkinPivotTrans = m_goldenPumpkinTrans.FindChild("pivot");
                    // Golden and normal pumpkins are read the same way: nine parts each, with
                    // start positions saved for later resets.
                    m_goldenPumpkinParts = new Transform[9];
                    m_goldenPumpkinPartsInitPos = new Vector3[9];
                    for (int i = 0; i < 9; i++)
                    {
                        m_goldenPumpkinParts[i] = m_goldenPumpkinPivotTrans.FindChild(i.ToString());
                        m_goldenPumpkinPartsInitPos[i] = m_goldenPumpkinParts[i].localPosition;
                    }
                    m_normalPumpkinTrans = m_mainGameRoot.FindChild("normalPumpkin");
                    m_normalPumpkinPivotTrans = m_normalPumpkinTrans.FindChild("pivot");
                    m_normalPumpkinParts = new Transform[9];
                    m_normalPumpkinPartsInitPos = new Vector3[9];
                    for (int i = 0; i < 9; i++)
                    {
                        m_normalPumpkinParts[i] = m_normalPumpkinPivotTrans.FindChild(i.ToString());
                        m_normalPumpkinPartsInitPos[i] = m_normalPumpkinParts[i].localPosition;
                    }
                   
                }
            }
        }
        UpdateCounts(true);
        // The instance is set only after all lookups have run, so _HasInitializeScene reports
        // ready only after setup is complete.
        m_instance = this;
        if(GameScene.Instance != null)
        {
            // Hides the main game scene while the minigame runs; _DisposeScene shows it again.
            GameScene.Instance.Root.SetActive(false);
        }
        // A black fade-out transition is started only when the previous transition was instant.
        if(TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.INSTANT)
        {
            TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT, null);
        }
    }
    protected override void _UpdateScene(float dt)
    {
        // Per-frame update of the state machine; Ready, EndPlay and Results do nothing here
        // because animation callbacks move the game out of them.
        switch(m_currentState)
        {
            case States.Instructions:
                // Only the first touch's Began phase leaves the instructions, so a held finger
                // does not fire again.
                if (TapHandler.TouchCount > 0)
                {
                    if(TapHandler.GetTouch(0).phase == TouchPhase.Began)
                    {
                        _OnTapToContinue();
                    }
                }
                break;
            case States.Ready:
                break;
            case States.Play:
                {
                    // The clock only runs while m_canTap is true, so time spent on pumpkin drops
                    // and pie deliveries is not counted against the player.
                    if(m_mainGameCurrentTime < m_mainGameMaxTime)
                    {
                        if(m_canTap)
                        {
                            m_mainGameCurrentTime += dt;
                        }
                        // At 0.75 × 30 = 22.5 seconds the timer starts pulsing; the null check
                        // keeps it to one pulse animation.
                        if(m_mainGameCurrentTime >= 0.75f * m_mainGameMaxTime)
                        {
                            if(m_timerPulseAnim == null)
                            {
                                m_timerPulseAnim = AnimationLib.PingPongLocalScaleGameObject(m_mainGameTimerRoot.gameObject, 
                                    Vector3.one, Vector3.one * 1.1f, 10f);
                            }
                        }
                        // Dial fill is elapsed over total, for example 15 of 30 seconds gives 0.5.
                        m_mainGameTimer.Percentage = m_mainGameCurrentTime / m_mainGameMaxTime;
                        _UpdateGoopPos();
                    }
                    else
                    {
                        // The pulse is stopped and the timer's scale reset, since the pulse may
                        // end midway between 1 and 1.1.
                        if(m_timerPulseAnim != null)
                        {
                            m_timerPulseAnim.Delete();
                            m_mainGameTimerRoot.localScale = Vector3.one;
                        }
                        m_mainGameTimer.Percentage = 1f;
                        // Clearing the time here means the bonus timer starts from zero if the
                        // bonus follows.
                        m_mainGameCurrentTime = 0f;
                        UtilityLib.SafeSetActive(m_timesUpRoot, true);
                        // Reaching at least 13 pies in the main round opens the golden bonus;
                        // fewer goes straight to the time's-up screen.
                        if(m_mainGameCurrentPiesCount >= 13)
                        {
                            // Close Pumpkin/Goop Game and Transition to Bonus Round
                            m_mainGameTapCount = 0;
                            m_mainGameUpperMeterFill.localScale = new Vector3(0f, 1f, 1f);

                            UtilityLib.SafeSetActive(m_arrowRend.gameObject, false);
                            AnimationLib.LerpAlphaColorChange(m_arrowRend, 1f, 0f, 0.2f);
                            // Dropping the golden pumpkin sets m_isGolden to true and m_canTap to
                            // false until it lands, and on landing sends the normal pumpkin back
                            // to its start spot.
                            _DropPumpkin(m_goldenPumpkinTrans, m_goldenPumpkinPivotTrans);
                            AnimationLib.LerpWorldPosGameObject(m_customerHead.gameObject, m_customerHeadInitPos, 0.1f);
                            // The pie flies off to the right of the customer's final spot and then
                            // returns to the pie spot, clearing the table for the golden pie.
                            AnimationBehavior pieMoveAnim = AnimationLib.LerpWorldPosGameObject(m_pieTrans1.gameObject, m_customerHeadFinalPos + Vector3.right * 500f, 0.1f);
                            pieMoveAnim.onEnd = () =>
                            {
                                AnimationLib.LerpWorldPosGameObject(m_pieTrans1.gameObject, m_piePos.position, 0.1f);
                            };
                            // Normal goop and the normal pumpkin slide out to the off-screen
                            // point.
                            AnimationLib.LerpLocalPosGameObject(m_normalGoopTrans.gameObject, m_pieInitPos, 0.2f);
                            AnimationLib.LerpLocalPosGameObject(m_normalPumpkinTrans.gameObject, m_pieInitPos, 0.2f);
                            // The bonus banner grows, pulses, and when the pulse ends the bonus
                            // meter, glows and cover are shown and the state becomes Bonus. Until
                            // then the state stays Play with the time at zero, so the Play branch
                            // keeps running.
                            AnimationBehavior bonusRootAnim = AnimationLib.LerpLocalScaleGameObject(m_bonusRoot.gameObject, Vector3.one, 0.3f);
                            bonusRootAnim.onEnd = () =>
                            {
                                AnimationBehavior animStuff = AnimationLib.PingPongLocalScaleGameObject(m_bonusRoot.gameObject, Vector3.one, Vector3.one * 1.1f, 10f, true);
                                animStuff.onEnd = () =>
                                {
                                    UtilityLib.SafeSetActive(m_timesUpRoot, false);
                                    UtilityLib.SafeSetActive(m_mainGameUpperMeterFill, false);
                                    m_bonusRoot.localScale = Vector3.zero;
                                    UtilityLib.SafeSetActive(m_bonusMeterExtraTrans, true);
                                    UtilityLib.SafeSetActive(m_glowLeft, true);
                                    UtilityLib.SafeSetActive(m_glowRight, true);
                                    UtilityLib.SafeSetActive(m_bonusCover, true);
                                    m_currentState = States.Bonus;
                                };
                            };
                        }
                        else
                        {
                            // Fewer than 13 pies: a ring plays, the time's-up banner grows, rocks
                            // between +12 and -12 degrees, settles back to zero rotation and then
                            // opens the results.
                            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Ring);
                            AnimationBehavior timeUpScaleAnim = AnimationLib.LerpLocalScaleGameObject(m_timesUpFinalRoot.gameObject, Vector3.one, 0.3f);
                            timeUpScaleAnim.onEnd = () =>
                            {
                                AnimationBehavior shakeAnim = AnimationLib.PingPongRotationGameObject(m_timesUpFinalRoot.gameObject, Vector3.forward * 12f, Vector3.forward * -12f, 10f);
                                shakeAnim.onEnd = () =>
                                {
                                    AnimationBehavior rotAnim = AnimationLib.LerpLocalRotationGameObject(m_timesUpFinalRoot.gameObject, Vector3.zero, 0.5f);
                                    rotAnim.onEnd = () =>
                                    {
                                        _SetResults();
                                    };
                                };
                            };
                            // EndPlay is set at once, so later frames do nothing while the
                            // time's-up animation runs.
                            m_currentState = States.EndPlay;
                        }
                    }
                    
                }
                break;
            case States.Bonus:
                {
                    // Same pattern as the main round but against the 3.5-second bonus limit and
                    // without the pulse.
                    if (m_mainGameCurrentTime < m_bonusGameMaxTime)
                    {
                        if (m_canTap)
                        {
                            m_mainGameCurrentTime += dt;
                        }
                        m_mainGameTimer.Percentage = m_mainGameCurrentTime / m_bonusGameMaxTime;
                        _UpdateGoopPos();
                    }
                    else
                    {
                        // When the bonus time ends, its glows and cover are hidden before the
                        // time's-up animation leads to the results.
                        m_mainGameTimer.Percentage = 1f;
                        m_mainGameCurrentTime = 0f;
                        UtilityLib.SafeSetActive(m_timesUpRoot, true);
                        UtilityLib.SafeSetActive(m_glowLeft, false);
                        UtilityLib.SafeSetActive(m_glowRight, false);
                        UtilityLib.SafeSetActive(m_bonusCover, false);
                        SoundManager.Instance.PlaySFX(SoundManager.SfxID.Ring);
                        AnimationBehavior timeUpScaleAnim = AnimationLib.LerpLocalScaleGameObject(m_timesUpFinalRoot.gameObject, Vector3.one, 0.3f);
                        timeUpScaleAnim.onEnd = () =>
                        {
                            AnimationBehavior shakeAnim = AnimationLib.PingPongRotationGameObject(m_timesUpFinalRoot.gameObject, Vector3.forward * 12f, Vector3.forward * -12f, 10f);
                            shakeAnim.onEnd = () =>
                            {
                                AnimationBehavior rotAnim = AnimationLib.LerpLocalRotationGameObject(m_timesUpFinalRoot.gameObject, Vector3.zero, 0.5f);
                                rotAnim.onEnd = () =>
                                {
                                    _SetResults();
                                };
                            };
                        };
                        m_currentState = States.EndPlay;
                    }
                }
                break;
            case States.EndPlay:
                break;
            case States.Results:
                break;
        }
    }
    /// <summary>
    /// Pausing and unpausing have no effect on this scene's timers or animations.
    /// </summary>
    protected override void _PauseScene()
    {
    }
    protected override void _UnpauseScene()
    {
    }
    /// <summary>
    /// Restores the main game scene hidden during initialization.
    /// </summary>
    protected override void _DisposeScene()
    {
        if(GameScene.Instance != null)
        {
            GameScene.Instance.Root.SetActive(true);
        }
    }
    #endregion
    #region Custom Functions
    /// <summary>
    /// Puts pumpkins, pies, visibility, counters and the timer back to the state that comes before
    /// the instructions tap and sets the state to Instructions.
    /// </summary>
    private void _InitializeValues()
    {
        for (int i = 0; i < 9; i++)
        {
            m_normalPumpkinParts[i].localPosition = m_normalPumpkinPartsInitPos[i];
            m_goldenPumpkinParts[i].localPosition = m_goldenPumpkinPartsInitPos[i];
        }
        // Pumpkins start tilted 12 degrees; _DropPumpkin rotates the pivot back to zero after
        // landing.
        m_normalPumpkinPivotTrans.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 12f));
        m_goldenPumpkinPivotTrans.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 12f));
        m_normalPumpkinTrans.localPosition = m_pumpkinInitPos;
        m_goldenPumpkinTrans.localPosition = m_pumpkinInitPos;

        m_pieRend1.vectorGraphics = m_pieEmpty;
        m_pieRend2.vectorGraphics = m_pieEmpty;
        UtilityLib.SafeSetActive(m_normalPumpkinTrans, true);
        UtilityLib.SafeSetActive(m_normalGoopTrans, false);
        UtilityLib.SafeSetActive(m_normalGoopOutlineTrans, false);
        UtilityLib.SafeSetActive(m_goldenPumpkinTrans, true);
        UtilityLib.SafeSetActive(m_goldenGoopTrans, false);
        UtilityLib.SafeSetActive(m_normalGoopOutlineTrans, false);

        // The drop shadow is hidden until a pumpkin falls.
        m_targetShadowTrans.localScale = new Vector3(0f, 0f, 0f);

        m_pieTrans1.localPosition = m_piePos.localPosition;
        m_pieTrans2.localPosition = new Vector3(1000f, m_piePos.localPosition.y, 0f);

        m_currentState = States.Instructions;

        UtilityLib.SafeSetActive(m_timesUpRoot, false);
        UtilityLib.SafeSetActive(m_resultsScreenRoot, false);
        UtilityLib.SafeSetActive(m_bonusRoot, false);
        UtilityLib.SafeSetActive(m_timesUpFinalRoot, false);
        UtilityLib.SafeSetActive(m_prizeScreenRoot, false);
        UtilityLib.SafeSetActive(m_mainGameTimerRoot, true);
        UtilityLib.SafeSetActive(m_mainGameUpperMeterRoot, true);

        // A zero x scale leaves the upper meter empty.
        m_mainGameUpperMeterFill.localScale = new Vector3(0f, 1f, 0f);
        m_mainGameCurrentPiesCount = 0;
        m_mainGameCurrentTime = 0f;
        UtilityLib.ChangeText(m_mainGameCurrentPiesTMP, m_mainGameCurrentPiesCount.ToString());

        UtilityLib.SafeSetActive(m_readyCoverTrans, true);
        UtilityLib.SafeSetActive(m_mainGameRoot, true);
        UtilityLib.SafeSetActive(m_bonusMeterExtraTrans, false);
        UtilityLib.SafeSetActive(m_bonusMeterExtraStar1, false);
        UtilityLib.SafeSetActive(m_bonusMeterExtraStar2, false);
        UtilityLib.SafeSetActive(m_bonusMeterExtraStar3, false);
    }
    /// <summary>
    /// Lets the player drag finished goop and drop it on the table; it runs every frame of Play and
    /// Bonus. Dropping inside the table borders completes a pie and starts the chain of delivery
    /// animations that leads to the next pumpkin or to the end of the bonus.
    /// </summary>
    private void _UpdateGoopPos()
    {
        int fullyFilledPumpkin = 10;
        if(m_isGolden)
            fullyFilledPumpkin = 20;

        // The goop can only be dragged once the pumpkin has taken all its taps: 10 for the normal
        // pumpkin, 20 for the golden one.
        if (m_mainGameTapCount < fullyFilledPumpkin)// not current chopping/squishing/putting down on pie
        {
            return;
        }

        if (TapHandler.TouchCount > 0)
        {
            TapHandler.Touch touch = TapHandler.GetTouch(0);
            // While the finger is down the goop follows it, with the world z forced to 0 so it
            // stays in the scene's plane.
            if(touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
            {
                // Moves the Goop
                if (!m_isGolden)
                {
                    m_normalGoopTrans.position = Camera.main.ScreenToWorldPoint(touch.position);
                    m_normalGoopTrans.position = new Vector3(m_normalGoopTrans.position.x, m_normalGoopTrans.position.y, 0f);
                }
                else
                {
                    m_goldenGoopTrans.position = Camera.main.ScreenToWorldPoint(touch.position);
                    m_goldenGoopTrans.position = new Vector3(m_goldenGoopTrans.position.x, m_goldenGoopTrans.position.y, 0f);
                }
            }
            // On release the goop must lie strictly inside all four borders; otherwise it stays
            // where it was released and can be picked up again, because the tap count is still at
            // its threshold.
            if(touch.phase == TouchPhase.Ended)
            {
                Vector3 currentGoopPos = m_normalGoopTrans.position;
                if(m_isGolden)
                    currentGoopPos = m_goldenGoopTrans.position;
                if(currentGoopPos.y < m_borderTop.position.y && currentGoopPos.y > m_borderBot.position.y && // can only drop it onto the table
                   currentGoopPos.x < m_borderRight.position.x && currentGoopPos.x > m_borderLeft.position.x)
                {
                    // Both goops and both outlines are hidden and moved back to their board
                    // positions, ready for the next pumpkin.
                    UtilityLib.SafeSetActive(m_normalGoopTrans, false);
                    UtilityLib.SafeSetActive(m_goldenGoopTrans, false);
                    UtilityLib.SafeSetActive(m_normalGoopOutlineTrans, false);
                    UtilityLib.SafeSetActive(m_goldenGoopOutlineTrans, false);
                    m_normalGoopTrans.localPosition = new Vector3(0f, -30f, 0f);
                    m_goldenGoopTrans.localPosition = new Vector3(0f, 0f, 0f);

                    // Meter Value is updated
                    if (!m_isGolden)
                    {
                        AnimationLib.LerpLocalScaleGameObject(m_mainGameUpperMeterFill.gameObject, Vector3.one, 0.2f);
                        m_pieRend1.vectorGraphics = m_pieNormal;
                    }
                    else
                    {
                        AnimationLib.LerpLocalScaleGameObject(m_bonusMeterExtraFill.gameObject, Vector3.one, 0.2f);
                        m_pieRend1.vectorGraphics = m_pieGolden;
                    }
                    SoundManager.Instance.PlaySFX(SoundManager.SfxID.TGCoinAward);

                    UtilityLib.SafeSetActive(m_arrowRend.gameObject, false);
                    // Blocking taps here also stops the clock; for the normal pumpkin _DropPumpkin
                    // turns it back on, while in the bonus the round is ended below instead.
                    m_canTap = false;
                    m_mainGameTapCount = 0;
                    // One pie per delivery, shown at once on the counter.
                    m_mainGameCurrentPiesCount++;
                    UtilityLib.ChangeText(m_mainGameCurrentPiesTMP, m_mainGameCurrentPiesCount.ToString());
                    // The golden pie also reveals slit 3, whose label flies to the counter and
                    // adds 10 pies when it arrives; with the +3 and +5 from taps 12 and 18, one
                    // golden pumpkin is worth 1 + 3 + 5 + 10 = 19 pies.
                    if (m_isGolden)
                    {
                        AnimationLib.LerpLocalScaleGameObject(m_bonusMeterExtraStar3.gameObject, Vector3.one, 0.3f);
                        AnimationBehavior bonusAddAnim = AnimationLib.LerpLocalScaleGameObject(m_bonusMeterBonus3.gameObject, Vector3.one, 0.3f);
                        bonusAddAnim.onEnd = () =>
                        {
                            AnimationLib.LerpLocalScaleGameObject(m_bonusMeterBonus3.gameObject, Vector3.zero, 0.5f);
                            AnimationBehavior bonusMoveAnim = AnimationLib.LerpWorldPosGameObject(m_bonusMeterBonus3.gameObject, m_mainGameCurrentPiesTMP.transform.position, 0.5f);
                            bonusMoveAnim.onEnd = () =>
                            {
                                m_mainGameCurrentPiesCount += 10;
                                UtilityLib.ChangeText(m_mainGameCurrentPiesTMP, m_mainGameCurrentPiesCount.ToString());
                            };
                        };
                    }
                    // Stars grow to ten times size over 2 seconds and are then snapped back to
                    // zero.
                    AnimationBehavior starPopUpAnim = AnimationLib.LerpLocalScaleGameObject(m_pieStarTransform.gameObject, Vector3.one * 10f, 2f);
                    starPopUpAnim.onEnd = () =>
                    {
                        m_pieStarTransform.localScale = Vector3.zero;
                    };
                    // The correct circle fades in over 0.25 seconds and back out over another
                    // 0.25.
                    AnimationBehavior correctCircleAlphaUp = AnimationLib.LerpAlphaColorChange(m_correctCircleRend, 0f, 1f, 0.25f);
                    correctCircleAlphaUp.onEnd = () =>
                    {
                        AnimationLib.LerpAlphaColorChange(m_correctCircleRend, 1f, 0f, 0.25f);
                    };

                    // The pie pulses up to 1.1 and back, then the meter empties while the pie
                    // flies into the customer's head.
                    AnimationBehavior pieScaleUp = AnimationLib.LerpLocalScaleGameObject(m_pieTrans1.gameObject, Vector3.one * 1.1f, 0.25f);
                    pieScaleUp.onEnd = () =>
                    {
                        AnimationBehavior pieScaleDown = AnimationLib.LerpLocalScaleGameObject(m_pieTrans1.gameObject, Vector3.one, 0.25f);
                        pieScaleDown.onEnd = () =>
                        {
                            AnimationLib.LerpLocalScaleGameObject(m_mainGameUpperMeterFill.gameObject, new Vector3(0f, 1f, 1f), 0.3f);
                            AnimationBehavior pieMoveAnim = AnimationLib.LerpWorldPosGameObject(m_pieTrans1.gameObject, m_customerHead.position, 0.3f);
                            pieMoveAnim.onEnd = () =>
                            {
                                // Pie goes in Customers Mouth
                                SoundManager.Instance.PlaySFX(SoundManager.SfxID.Swish);
                                // The head leaves to the right and is snapped back to its low
                                // start spot once off screen.
                                AnimationBehavior headExitAnim = AnimationLib.LerpLocalPosGameObject(m_customerHead.gameObject, m_customerHeadFinalPos + Vector3.right * 500f, 0.3f);
                                headExitAnim.onEnd = () =>
                                {
                                    m_customerHead.localPosition = m_customerHeadInitPos;
                                };
                                // The pie leaves 500 units to the right of the head, is reset to
                                // the empty sprite at the off-screen point and slides back to the
                                // pie spot.
                                AnimationBehavior pieExitAnim = AnimationLib.LerpWorldPosGameObject(m_pieTrans1.gameObject, m_customerHead.position + Vector3.right * 500f, 0.5f);
                                pieExitAnim.onEnd = () =>
                                {
                                    m_pieRend1.vectorGraphics = m_pieEmpty;
                                    m_pieTrans1.localPosition = m_pieInitPos;
                                    AnimationLib.LerpLocalPosGameObject(m_pieTrans1.gameObject, m_piePos.localPosition, 0.2f);
                                };
                                // A normal delivery drops the next pumpkin; a golden delivery ends
                                // the bonus.
                                if (!m_isGolden)
                                {
                                    _DropPumpkin(m_normalPumpkinTrans, m_normalPumpkinPivotTrans);
                                }
                                else
                                {
                                    // Setting the time to the bonus limit makes the Bonus branch
                                    // of _UpdateScene finish the round on the next frame.
                                    m_mainGameCurrentTime = m_bonusGameMaxTime;
                                }
                            };
                        };
                    };

                }
            }
        }
    }

    /// <summary>
    /// Handles one tap on the chopping board: plays the crumb effect at the touch point and
    /// advances the current pumpkin by one stage.
    /// </summary>
    private void _OnTapChoppingBoard()
    {
        // Taps only count in Play or Bonus and while a pumpkin is on the board and ready.
        if (m_currentState != States.Play && m_currentState != States.Bonus)
            return;
        if (!m_canTap)
            return;
        // Running crumb animations are deleted so a rapid tap restarts the effect from scale 0 and
        // full colour.
        if (m_crumbScaleAnim != null)
        {
            m_crumbScaleAnim.Delete();
        }
        if (m_crumbFadeAnim1 != null)
        {
            m_crumbFadeAnim1.Delete();
        }
        if (m_crumbFadeAnim2 != null)
        {
            m_crumbFadeAnim2.Delete();
        }
        if (TapHandler.TouchCount > 0)
        {
            TapHandler.Touch touch = TapHandler.GetTouch(0);
            // Crumbs are placed at the first touch's world point with z flattened to 0; with no
            // touch they stay where they were last shown.
            m_crumbs.position = Camera.main.ScreenToWorldPoint(touch.position);
            m_crumbs.position = new Vector3(m_crumbs.position.x, m_crumbs.position.y, 0f);
        }
        m_crumbs.localScale = Vector3.zero;
        m_crumbsRend1.color = Color.white;
        m_crumbsRend2.color = Color.white;
        // Crumbs grow from 0 to 1.2 in 0.15 seconds, then both layers fade out over 0.15 seconds,
        // after which the scale and colours are reset for the next tap.
        m_crumbScaleAnim = AnimationLib.LerpLocalScaleGameObject(m_crumbs.gameObject, Vector3.one * 1.2f, 0.15f);
        m_crumbScaleAnim.onEnd = () =>
        {
            m_crumbFadeAnim1 = AnimationLib.LerpAlphaColorChange(m_crumbsRend1, 1f, 0f, 0.15f);
            m_crumbFadeAnim1.onEnd = () =>
            {
                m_crumbs.localScale = Vector3.zero;
                m_crumbsRend1.color = Color.white;
            };
            m_crumbFadeAnim2 = AnimationLib.LerpAlphaColorChange(m_crumbsRend2, 1f, 0f, 0.15f);
            m_crumbFadeAnim2.onEnd = () =>
            {
                m_crumbsRend2.color = Color.white;
            };
        };
        if (!m_isGolden)
        {
            // Taps beyond 10 play the cancel sound and leave the pumpkin unchanged.
            if (m_mainGameTapCount < 10)
            {
                m_mainGameTapCount++;
                SoundManager.Instance.PlaySFX(SoundManager.SfxID.Crackle);
            }
            else
            {
                SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
            }
            // Meter width is taps over 12: six taps give 0.5 and the cap of 10 gives about 0.83;
            // dropping the goop fills it to 1.
            AnimationLib.LerpLocalScaleGameObject(m_mainGameUpperMeterFill.gameObject, new Vector3(m_mainGameTapCount / 12f, 1f, 1f), 0.2f);
            // Taps 1 and 2 apply the same offsets, so after tap 2 parts 1 and 2 are 34 units left,
            // parts 3 and 4 are 16 left and parts 7 and 8 are 16 right of their start.
            if (m_mainGameTapCount == 1) // Separate Head
            {
                UtilityLib.SafeSetActive(m_normalPumpkinParts[0], false);
                m_normalPumpkinParts[1].localPosition += Vector3.left * 17f;
                m_normalPumpkinParts[2].localPosition += Vector3.left * 17f;
                m_normalPumpkinParts[3].localPosition += Vector3.left * 8f;
                m_normalPumpkinParts[4].localPosition += Vector3.left * 8f;
                m_normalPumpkinParts[7].localPosition += Vector3.right * 8f;
                m_normalPumpkinParts[8].localPosition += Vector3.right * 8f;
            }
            if (m_mainGameTapCount == 2) // Separate Vertical Segments
            {
                UtilityLib.SafeSetActive(m_normalPumpkinParts[0], false);
                m_normalPumpkinParts[1].localPosition += Vector3.left * 17f;
                m_normalPumpkinParts[2].localPosition += Vector3.left * 17f;
                m_normalPumpkinParts[3].localPosition += Vector3.left * 8f;
                m_normalPumpkinParts[4].localPosition += Vector3.left * 8f;
                m_normalPumpkinParts[7].localPosition += Vector3.right * 8f;
                m_normalPumpkinParts[8].localPosition += Vector3.right * 8f;
            }
            // The odd parts 1, 3, 5 and 7 rise 14 units.
            if (m_mainGameTapCount == 3) // Separate Horizontal Segments
            {
                m_normalPumpkinParts[1].localPosition += Vector3.up * 14f;
                m_normalPumpkinParts[3].localPosition += Vector3.up * 14f;
                m_normalPumpkinParts[5].localPosition += Vector3.up * 14f;
                m_normalPumpkinParts[7].localPosition += Vector3.up * 14f;
            }
            // Parts tilt alternately by +5 and -5 degrees; a random seen face is put on the
            // customer, who rises to wait for the pie.
            if (m_mainGameTapCount == 4)// Separate Segment Rotation
            {
                m_normalPumpkinParts[1].localRotation = Quaternion.Euler(new Vector3(0f, 0f, 5f));
                m_normalPumpkinParts[2].localRotation = Quaternion.Euler(new Vector3(0f, 0f, -5f));
                m_normalPumpkinParts[3].localRotation = Quaternion.Euler(new Vector3(0f, 0f, 5f));
                m_normalPumpkinParts[4].localRotation = Quaternion.Euler(new Vector3(0f, 0f, -5f));
                m_normalPumpkinParts[5].localRotation = Quaternion.Euler(new Vector3(0f, 0f, 5f));
                m_normalPumpkinParts[6].localRotation = Quaternion.Euler(new Vector3(0f, 0f, -5f));
                m_normalPumpkinParts[7].localRotation = Quaternion.Euler(new Vector3(0f, 0f, 5f));
                m_normalPumpkinParts[8].localRotation = Quaternion.Euler(new Vector3(0f, 0f, -5f));
                m_customerHeadRend.vectorGraphics = m_headsToUse[Random.Range(0, m_headsToUse.Count)];
                AnimationLib.LerpLocalPosGameObject(m_customerHead.gameObject, m_customerHeadFinalPos, 0.3f);
            }
            // Tap 5 writes the same rotations as tap 4, so the part angles stay as they were.
            if (m_mainGameTapCount == 5) // Rotation
            {
                m_normalPumpkinParts[1].localRotation = Quaternion.Euler(new Vector3(0f, 0f, 5f));
                m_normalPumpkinParts[2].localRotation = Quaternion.Euler(new Vector3(0f, 0f, -5f));
                m_normalPumpkinParts[3].localRotation = Quaternion.Euler(new Vector3(0f, 0f, 5f));
                m_normalPumpkinParts[4].localRotation = Quaternion.Euler(new Vector3(0f, 0f, -5f));
                m_normalPumpkinParts[5].localRotation = Quaternion.Euler(new Vector3(0f, 0f, 5f));
                m_normalPumpkinParts[6].localRotation = Quaternion.Euler(new Vector3(0f, 0f, -5f));
                m_normalPumpkinParts[7].localRotation = Quaternion.Euler(new Vector3(0f, 0f, 5f));
                m_normalPumpkinParts[8].localRotation = Quaternion.Euler(new Vector3(0f, 0f, -5f));
            }
            // Taps 6 and 7 each lower the odd parts by 70 units, 140 in total.
            if (m_mainGameTapCount == 6) // Drop Segments
            {
                m_normalPumpkinParts[1].localPosition += Vector3.down * 70f;
                m_normalPumpkinParts[3].localPosition += Vector3.down * 70f;
                m_normalPumpkinParts[5].localPosition += Vector3.down * 70f;
                m_normalPumpkinParts[7].localPosition += Vector3.down * 70f;
            }
            if(m_mainGameTapCount == 7) // Drop Segments
            {
                m_normalPumpkinParts[1].localPosition += Vector3.down * 70f;
                m_normalPumpkinParts[3].localPosition += Vector3.down * 70f;
                m_normalPumpkinParts[5].localPosition += Vector3.down * 70f;
                m_normalPumpkinParts[7].localPosition += Vector3.down * 70f;
            }
            // Goop appears at half alpha and the pumpkin shrinks to 0.9; tap 9 shrinks it again to
            // 0.81 of its size and raises the goop to 0.75 alpha.
            if (m_mainGameTapCount == 8) // Vertical Scale Squeeze
            {
                UtilityLib.SafeSetActive(m_normalGoopTrans, true);
                m_normalPumpkinTrans.localScale *= 0.9f;
                m_normalGoopRend.color = new Color(1f, 1f, 1f, 0.5f);
            }
            if (m_mainGameTapCount == 9) // Vertical Scale Squeeze
            {
                m_normalPumpkinTrans.localScale *= 0.9f;
                m_normalGoopRend.color = new Color(1f, 1f, 1f, 0.75f);
            }
            // The chopped pumpkin is hidden, its parts, tilt, scale and position are restored at
            // the start spot above the table, the arrow fades in, and the goop outline and ready
            // pie sprite show that _UpdateGoopPos now accepts a drag.
            if (m_mainGameTapCount == 10) // Reset Pumpkin
            {
                UtilityLib.SafeSetActive(m_normalPumpkinTrans, false);
                for (int i = 0; i < 9; i++)
                {
                    m_normalPumpkinParts[i].localPosition = m_normalPumpkinPartsInitPos[i];
                    m_normalPumpkinParts[i].localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
                }
                m_normalPumpkinTrans.localPosition = m_pumpkinInitPos;
                m_normalPumpkinPivotTrans.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 12f));
                UtilityLib.SafeSetActive(m_normalPumpkinTrans, true);
                m_normalPumpkinTrans.localScale = new Vector3(1f, 1f, 1f);
                m_targetShadowTrans.localScale = new Vector3(0f, 0f, 0f);
                UtilityLib.SafeSetActive(m_arrowRend.gameObject, true);
                AnimationLib.LerpAlphaColorChange(m_arrowRend, 0f, 1f, 0.2f);

                UtilityLib.SafeSetActive(m_normalGoopOutlineTrans, true);
                m_pieRend1.vectorGraphics = m_pieEmptyReady;
                m_normalGoopRend.color = new Color(1f, 1f, 1f, 1f);
            }
        }
        else
        {
            // The golden pumpkin runs the same stages as the normal one but only on even taps,
            // with a cap of 20.
            if (m_mainGameTapCount < 20)
            {
                m_mainGameTapCount++;
                SoundManager.Instance.PlaySFX(SoundManager.SfxID.Crackle);
            }
            else
            {
                SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
            }
            // Meter width is taps over 24, so the cap of 20 gives about 0.83, the same as the
            // normal meter at its cap.
            AnimationLib.LerpLocalScaleGameObject(m_bonusMeterExtraFill.gameObject, new Vector3(m_mainGameTapCount / 24f, 1f, 1f), 0.2f);
            if (m_mainGameTapCount == 2) // Separate Head
            {
                UtilityLib.SafeSetActive(m_goldenPumpkinParts[0], false);
                m_goldenPumpkinParts[1].localPosition += Vector3.left * 17f;
                m_goldenPumpkinParts[2].localPosition += Vector3.left * 17f;
                m_goldenPumpkinParts[3].localPosition += Vector3.left * 8f;
                m_goldenPumpkinParts[4].localPosition += Vector3.left * 8f;
                m_goldenPumpkinParts[7].localPosition += Vector3.right * 8f;
                m_goldenPumpkinParts[8].localPosition += Vector3.right * 8f;
            }
            if (m_mainGameTapCount == 4) // Separate Vertical Segments
            {
                UtilityLib.SafeSetActive(m_goldenPumpkinParts[0], false);
                m_goldenPumpkinParts[1].localPosition += Vector3.left * 17f;
                m_goldenPumpkinParts[2].localPosition += Vector3.left * 17f;
                m_goldenPumpkinParts[3].localPosition += Vector3.left * 8f;
                m_goldenPumpkinParts[4].localPosition += Vector3.left * 8f;
                m_goldenPumpkinParts[7].localPosition += Vector3.right * 8f;
                m_goldenPumpkinParts[8].localPosition += Vector3.right * 8f;
            }
            if (m_mainGameTapCount == 6) // Separate Horizontal Segments
            {
                m_goldenPumpkinParts[1].localPosition += Vector3.up * 14f;
                m_goldenPumpkinParts[3].localPosition += Vector3.up * 14f;
                m_goldenPumpkinParts[5].localPosition += Vector3.up * 14f;
                m_goldenPumpkinParts[7].localPosition += Vector3.up * 14f;
            }
            if (m_mainGameTapCount == 8)// Separate Segment Rotation
            {
                m_goldenPumpkinParts[1].localRotation = Quaternion.Euler(new Vector3(0f, 0f, 5f));
                m_goldenPumpkinParts[2].localRotation = Quaternion.Euler(new Vector3(0f, 0f, -5f));
                m_goldenPumpkinParts[3].localRotation = Quaternion.Euler(new Vector3(0f, 0f, 5f));
                m_goldenPumpkinParts[4].localRotation = Quaternion.Euler(new Vector3(0f, 0f, -5f));
                m_goldenPumpkinParts[5].localRotation = Quaternion.Euler(new Vector3(0f, 0f, 5f));
                m_goldenPumpkinParts[6].localRotation = Quaternion.Euler(new Vector3(0f, 0f, -5f));
                m_goldenPumpkinParts[7].localRotation = Quaternion.Euler(new Vector3(0f, 0f, 5f));
                m_goldenPumpkinParts[8].localRotation = Quaternion.Euler(new Vector3(0f, 0f, -5f));
            }
            if (m_mainGameTapCount == 10) // Rotation
            {
                m_goldenPumpkinParts[1].localRotation = Quaternion.Euler(new Vector3(0f, 0f, 5f));
                m_goldenPumpkinParts[2].localRotation = Quaternion.Euler(new Vector3(0f, 0f, -5f));
                m_goldenPumpkinParts[3].localRotation = Quaternion.Euler(new Vector3(0f, 0f, 5f));
                m_goldenPumpkinParts[4].localRotation = Quaternion.Euler(new Vector3(0f, 0f, -5f));
                m_goldenPumpkinParts[5].localRotation = Quaternion.Euler(new Vector3(0f, 0f, 5f));
                m_goldenPumpkinParts[6].localRotation = Quaternion.Euler(new Vector3(0f, 0f, -5f));
                m_goldenPumpkinParts[7].localRotation = Quaternion.Euler(new Vector3(0f, 0f, 5f));
                m_goldenPumpkinParts[8].localRotation = Quaternion.Euler(new Vector3(0f, 0f, -5f));
            }
            // Tap 12 also reveals slit 1, whose label flies to the counter and adds 3 pies when it
            // arrives.
            if (m_mainGameTapCount == 12) // Drop Segments
            {
                m_goldenPumpkinParts[1].localPosition += Vector3.down * 70f;
                m_goldenPumpkinParts[3].localPosition += Vector3.down * 70f;
                m_goldenPumpkinParts[5].localPosition += Vector3.down * 70f;
                m_goldenPumpkinParts[7].localPosition += Vector3.down * 70f;
                SoundManager.Instance.PlaySFX(SoundManager.SfxID.TGCoinAward);
                AnimationLib.LerpLocalScaleGameObject(m_bonusMeterExtraStar1.gameObject, Vector3.one, 0.3f);
                AnimationBehavior bonusAddAnim = AnimationLib.LerpLocalScaleGameObject(m_bonusMeterBonus1.gameObject, Vector3.one, 0.3f);
                bonusAddAnim.onEnd = () =>
                {
                    AnimationLib.LerpLocalScaleGameObject(m_bonusMeterBonus1.gameObject, Vector3.zero, 0.5f);
                    AnimationBehavior bonusMoveAnim = AnimationLib.LerpWorldPosGameObject(m_bonusMeterBonus1.gameObject, m_mainGameCurrentPiesTMP.transform.position, 0.5f);
                    bonusMoveAnim.onEnd = () =>
                    {
                        m_mainGameCurrentPiesCount += 3;
                        UtilityLib.ChangeText(m_mainGameCurrentPiesTMP, m_mainGameCurrentPiesCount.ToString());
                    };
                };
            }
            if (m_mainGameTapCount == 14) // Drop Segments
            {
                m_goldenPumpkinParts[1].localPosition += Vector3.down * 70f;
                m_goldenPumpkinParts[3].localPosition += Vector3.down * 70f;
                m_goldenPumpkinParts[5].localPosition += Vector3.down * 70f;
                m_goldenPumpkinParts[7].localPosition += Vector3.down * 70f;
            }
            if (m_mainGameTapCount == 16) // Vertical Scale Squeeze
            {
                UtilityLib.SafeSetActive(m_goldenGoopTrans, true);
                m_goldenPumpkinTrans.localScale *= 0.9f;
                m_goldenGoopRend.color = new Color(1f, 1f, 1f, 0.5f);
            }
            // Tap 18 also reveals slit 2, adding 5 pies when its label reaches the counter.
            if (m_mainGameTapCount == 18) // Vertical Scale Squeeze
            {
                m_goldenPumpkinTrans.localScale *= 0.9f;
                m_goldenGoopRend.color = new Color(1f, 1f, 1f, 0.75f);
                SoundManager.Instance.PlaySFX(SoundManager.SfxID.TGCoinAward);
                AnimationLib.LerpLocalScaleGameObject(m_bonusMeterExtraStar2.gameObject, Vector3.one, 0.3f);
                AnimationBehavior bonusAddAnim = AnimationLib.LerpLocalScaleGameObject(m_bonusMeterBonus2.gameObject, Vector3.one, 0.3f);
                bonusAddAnim.onEnd = () =>
                {
                    AnimationLib.LerpLocalScaleGameObject(m_bonusMeterBonus2.gameObject, Vector3.zero, 0.5f);
                    AnimationBehavior bonusMoveAnim = AnimationLib.LerpWorldPosGameObject(m_bonusMeterBonus2.gameObject, m_mainGameCurrentPiesTMP.transform.position, 0.5f);
                    bonusMoveAnim.onEnd = () =>
                    {
                        m_mainGameCurrentPiesCount += 5;
                        UtilityLib.ChangeText(m_mainGameCurrentPiesTMP, m_mainGameCurrentPiesCount.ToString());
                    };
                };
            }
            // Tap 20 resets the golden pumpkin in the same way tap 10 resets the normal one and
            // opens the golden goop for dragging.
            if (m_mainGameTapCount == 20) // Reset Pumpkin
            {
                UtilityLib.SafeSetActive(m_goldenPumpkinTrans, false);
                for (int i = 0; i < 9; i++)
                {
                    m_goldenPumpkinParts[i].localPosition = m_goldenPumpkinPartsInitPos[i];
                    m_goldenPumpkinParts[i].localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
                }
                m_goldenPumpkinTrans.localPosition = m_pumpkinInitPos;
                m_goldenPumpkinPivotTrans.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 12f));
                UtilityLib.SafeSetActive(m_goldenPumpkinTrans, true);
                m_goldenPumpkinTrans.localScale = new Vector3(1f, 1f, 1f);
                m_targetShadowTrans.localScale = new Vector3(0f, 0f, 0f);
                UtilityLib.SafeSetActive(m_arrowRend.gameObject, true);
                AnimationLib.LerpAlphaColorChange(m_arrowRend, 0f, 1f, 0.2f);
                UtilityLib.SafeSetActive(m_goldenGoopOutlineTrans, true);
                m_pieRend1.vectorGraphics = m_pieEmptyReady;
                m_goldenGoopRend.color = new Color(1f, 1f, 1f, 1f);
            }
        }
    }

    /// <summary>
    /// Leaves the instructions: the first pumpkin falls while the ready/go banner plays, and moving
    /// to Ready stops further instruction taps. The drop takes 0.8 seconds while the banner takes
    /// 2.3, so the pumpkin is ready before taps are accepted in Play.
    /// </summary>
    private void _OnTapToContinue()
    {
        UtilityLib.SafeSetActive(m_instructionsRoot, false);
        _DropPumpkin(m_normalPumpkinTrans, m_normalPumpkinPivotTrans);
        _ReadyGoAnimation();
        m_currentState = States.Ready;
    }

    /// <summary>
    /// Drops a pumpkin onto the table and keeps taps blocked until it has landed and straightened.
    /// </summary>
    private void _DropPumpkin(Transform pumpkin, Transform pivot)
    {
        m_canTap = false;
        Vector3 dropTarget = new Vector3();
        // The choice is made by comparing with the normal pumpkin's transform, so any other
        // transform is treated as golden.
        if (pumpkin == m_normalPumpkinTrans)
        {
            dropTarget = m_normalPumpkinTargetPos;
            m_isGolden = false;
        }
        else
        {
            dropTarget = m_goldenPumpkinTargetPos;
            m_isGolden = true;
        }
        // Restores part 0 on both pumpkins, which earlier taps hide.
        UtilityLib.SafeSetActive(m_normalPumpkinParts[0], true);
        UtilityLib.SafeSetActive(m_goldenPumpkinParts[0], true);
        // The shadow grows over the same 0.5 seconds as the fall.
        AnimationLib.LerpLocalScaleGameObject(m_targetShadowTrans.gameObject, new Vector3(1f, 1f, 1f), 0.5f);
        AnimationBehavior dropAnim = AnimationLib.LerpLocalPosGameObject(pumpkin.gameObject, dropTarget, 0.5f);
        // After landing, the pivot untilts over 0.3 seconds before taps are allowed; for a golden
        // drop the normal pumpkin is also moved back to its start spot.
        dropAnim.onEnd = () =>
        {
            AnimationBehavior rotPivot = AnimationLib.LerpLocalRotationGameObject(pivot.gameObject, new Vector3(0f, 0f, 0f), 0.3f);
            rotPivot.onEnd = () =>
            {
                if(m_isGolden)
                {
                    m_normalPumpkinTrans.localPosition = m_pumpkinInitPos;
                }
                m_canTap = true;
            };
        };
    }
    /// <summary>
    /// Ready runs the ready/go banner, Play is the timed main round, Bonus the golden round, and
    /// EndPlay waits for the time's-up animation.
    /// </summary>
    private enum States
    {
        Instructions,
        Ready, // ready/go screen
        Play, // pie game
        EndPlay,
        Bonus, // pie bonus game
        Results // final results screen
    };

    /// <summary>
    /// Shows the results screen, saves the high score, adds this round's pies to the stored total,
    /// and fills the prize meter toward the next prize.
    /// </summary>
    private void _SetResults()
    {
        UtilityLib.SafeSetActive(m_resultsScreenRoot, true);
        UtilityLib.SafeSetActive(m_resultsWebTrans1, true);
        UtilityLib.SafeSetActive(m_resultsWebTrans2, true);

        UtilityLib.SafeSetActive(m_mainGameUpperMeterRoot, false);
        UtilityLib.SafeSetActive(m_mainGameRoot, false);
        UtilityLib.SafeSetActive(m_mainGameTimerRoot, false);
        UtilityLib.SafeSetActive(m_timesUpRoot, false);

        // HighScores For Pumpkin Pi Making
        int highScore = 0;
        // The first recorded round always becomes the high score; later rounds replace it only
        // when strictly higher.
        if (!PlayerPrefs.HasKey("pieHiScore"))
        {
            highScore = m_mainGameCurrentPiesCount;
            PlayerPrefs.SetInt("pieHiScore", m_mainGameCurrentPiesCount);
            PlayerPrefs.Save();
        }
        else
        {
            highScore = PlayerPrefs.GetInt("pieHiScore");
            if(m_mainGameCurrentPiesCount > highScore)
            {
                highScore = m_mainGameCurrentPiesCount;
                PlayerPrefs.SetInt("pieHiScore", highScore);
                PlayerPrefs.Save();
            }
        }

        UtilityLib.ChangeText(m_resultsScoreTMP, m_mainGameCurrentPiesCount.ToString());
        // Overwrites the translated label set during initialization with a fixed English prefix.
        UtilityLib.ChangeText(m_resultsHiScoreTMP, "Highscore: " + highScore.ToString());

        // Prizes Unlocked
        float totalPiesNeeded = -1f;
        int currentPies = HalloweenData.GetCurrentPumpkinPies();
        // Takes the first prize in PiesGamePrizes order whose threshold is at or above the stored
        // pie count before this round; for example, with thresholds 20 and 50 and a stored count
        // of 30, the prize needing 50 is chosen.
        for (int i = 0; i < HalloweenData.PiesGamePrizes.Length; i++)
        {
            if (currentPies <= HalloweenData.PiesGamePrizes[i].piesToUnlock)
            {
                m_prizeToWin = HalloweenData.PiesGamePrizes[i];
                totalPiesNeeded = HalloweenData.PiesGamePrizes[i].piesToUnlock;
                break;
            }
        }
        // Stored total plus this round's pies, for example 30 + 25 = 55.
        float totalPiesGot = currentPies + m_mainGameCurrentPiesCount;
        // No prize left: the meter is shown full, the prize icons are hidden, the total is saved
        // and the method returns before the count and meter animations. Since m_isPrizeUnlocked
        // was just set to false, the layout with both buttons and the OK button moved left is the
        // one used.
        if (totalPiesNeeded == -1f)
        {
            m_resultsMeterFill.localScale = Vector3.one;
            m_resultsPrizeCircleRend.enabled = false;
            m_resultsPrizeMiniRend.enabled = false;
            m_isPrizeUnlocked = false;
            UtilityLib.ChangeText(m_resultsPrizeUnlockTMP, "All Prizes Unlocked");
            UtilityLib.ChangeText(m_resultsButtonTMP, Translator.Translate(Translator.WordType.OK));
            UtilityLib.ChangeText(m_resultsButtonTMP2, Translator.Translate(Translator.WordType.OK));
            UtilityLib.ChangeText(m_resultsPieRatioTMP, "-/-");

            HalloweenData.SetCurrentPumpkinPies((int)totalPiesGot);
            if (m_isPrizeUnlocked)
            {
                UtilityLib.SafeSetActive(m_resultsButtonRoot, true);
                m_resultsButtonRoot.localPosition = new Vector3(0f, -492.34f, 0f);
            }
            else
            {
                UtilityLib.SafeSetActive(m_resultsButtonRoot, true);
                UtilityLib.SafeSetActive(m_resultsButtonRoot2, true);
                m_resultsButtonRoot.localPosition = new Vector3(-185f, -492.34f, 0f);
            }
            return;
        }
        else
        {
            m_resultsMeterFill.localScale = Vector3.zero;
            // The prize counts as won when the new total reaches its threshold, for example 55
            // against 50.
            m_isPrizeUnlocked = (totalPiesGot >= totalPiesNeeded);
            m_resultsPrizeMiniRend.sprite = m_prizeToWin.prizeSprite;
            m_resultsPrizeMiniRend.transform.localScale = Vector3.one * m_prizeToWin.scale * 0.2f;
            if (!m_isPrizeUnlocked)
            {
                // A locked prize is tinted grey.
                m_resultsPrizeMiniRend.color = new Color(125f / 255f, 125f / 255f, 125f / 255f, 1f);
            }
            else
            {
                m_resultsPrizeMiniRend.color = Color.white;
            }
        }
        SoundManager.Instance.PlaySFX(SoundManager.SfxID.SlideUp);
        // The numerator stops at the threshold, so 55 against 50 counts up to "50/50".
        int tempPieNum = (int)totalPiesGot;
        if (tempPieNum > totalPiesNeeded)
            tempPieNum = (int)totalPiesNeeded;
        AnimationLib.CountAnimation(m_resultsPieRatioTMP, 0, tempPieNum, 0.5f, "/" + totalPiesNeeded.ToString());
        // The fill is 0.91 times the ratio, clamped to 0 to 1: 30 of 50 gives 0.546, and it only
        // reaches full width once the ratio is about 1.1.
        AnimationBehavior meterAnim = AnimationLib.LerpLocalScaleGameObject(m_resultsMeterFill.gameObject, new Vector3(Mathf.Clamp((totalPiesGot / totalPiesNeeded) * 0.91f, 0f, 1f), 1f, 1f), 0.5f);
        // When the meter stops, the texts switch to the locked or unlocked wording; an unlocked
        // prize shows a single centred button, otherwise OK moves to x -185 beside the replay
        // button.
        meterAnim.onEnd = () =>
        {
            if(!m_isPrizeUnlocked)
            {
                UtilityLib.ChangeText(m_resultsPrizeUnlockTMP, Translator.Translate(Translator.WordType.EXTRA223));
                UtilityLib.ChangeText(m_resultsButtonTMP, Translator.Translate(Translator.WordType.OK));
                UtilityLib.ChangeText(m_resultsButtonTMP2, Translator.Translate(Translator.WordType.OK));
            }
            else
            {
                SoundManager.Instance.PlaySFX(SoundManager.SfxID.TGGemAward);
                AnimationLib.LerpLocalScaleGameObject(m_meterStars.gameObject, Vector3.one * 0.5f, 0.5f);
                UtilityLib.ChangeText(m_resultsPrizeUnlockTMP, Translator.Translate(Translator.WordType.EXTRA203));
                UtilityLib.ChangeText(m_resultsButtonTMP, Translator.Translate(Translator.WordType.EXTRA202));
                UtilityLib.ChangeText(m_resultsButtonTMP2, Translator.Translate(Translator.WordType.EXTRA202));
            }
            if (m_isPrizeUnlocked)
            {
                UtilityLib.SafeSetActive(m_resultsButtonRoot, true);
                m_resultsButtonRoot.localPosition = new Vector3(0f, -492.34f, 0f);
            }
            else
            {
                UtilityLib.SafeSetActive(m_resultsButtonRoot, true);
                UtilityLib.SafeSetActive(m_resultsButtonRoot2, true);
                m_resultsButtonRoot.localPosition = new Vector3(-185f, -492.34f, 0f);
            }
        };
        // The new total is saved whether or not the prize was reached.
        HalloweenData.SetCurrentPumpkinPies((int)totalPiesGot);
    }

    /// <summary>
    /// Plays the ready/go banner and moves the game into Play at its end; if either banner
    /// transform is missing it returns without starting anything.
    /// </summary>
    private void _ReadyGoAnimation()
    {
        if (m_readyTrans == null)
            return;
        if (m_goTrans == null)
            return;
        // Ready slides to the centre over 0.5 seconds, nudges 100 right over 0.3, leaves to -1000
        // over 0.5 and is parked at 1000 for next time.
        AnimationBehavior readyAnim = AnimationLib.LerpLocalPosGameObject(m_readyTrans.gameObject, new Vector3(0f, 0f, 0f), 0.5f);
        readyAnim.onEnd = () =>
        {
            AnimationBehavior readyAnim2 = AnimationLib.LerpLocalPosGameObject(m_readyTrans.gameObject, new Vector3(100f, 0f, 0f), 0.3f);
            readyAnim2.onEnd = () =>
            {
                AnimationBehavior readyAnim3 = AnimationLib.LerpLocalPosGameObject(m_readyTrans.gameObject, new Vector3(-1000f, 0f, 0f), 0.5f);
                readyAnim3.onEnd = () =>
                {
                    m_readyTrans.localPosition = new Vector3(1000f, m_readyTrans.localPosition.y, 0f);
                    AnimationBehavior goAnim1 = AnimationLib.LerpLocalScaleGameObject(m_goTrans.gameObject, new Vector3(1f, 1f, 1f), 0.5f);
                    goAnim1.onEnd = () =>
                    {
                        // Scaling to the size it already has holds "go" on screen for 0.5 seconds
                        // before it shrinks away over 0.2 and play begins.
                        AnimationBehavior goWaitAnim = AnimationLib.LerpLocalScaleGameObject(m_goTrans.gameObject, new Vector3(1f, 1f, 1f), 0.5f);
                        goWaitAnim.onEnd = () =>
                        {
                            AnimationLib.LerpLocalScaleGameObject(m_goTrans.gameObject, new Vector3(0f, 0f, 0f), 0.2f);
                            UtilityLib.SafeSetActive(m_readyCoverTrans, false);
                            m_currentState = States.Play;
                        };
                    };
                };
            };
        };
    }
    private void UpdateCounts(bool isFirst = true)
    {
    }

    /// <summary>
    /// Exits this scene and sets a new one of the same type as the current child, so replay starts
    /// again from the instructions.
    /// </summary>
    private void _OnReplayButtonPress()
    {
        if (SceneManager.Instance != null)
        {
            SceneManager.Instance.ExitCurrentScene();
            SceneManager.Instance.SetCurrentSceneChild<PreHalloweenMinigameScene>();
        }
    }
    /// <summary>
    /// With a prize won, the first press grants it and shows the prize screen, and the next press
    /// leaves the scene; without a prize, the press leaves at once.
    /// </summary>
    private void _OnResultsButtonPress()
    {
        if(m_isPrizeUnlocked)
        {
            // The prize screen being inactive marks the first press.
            if (!m_prizeScreenRoot.gameObject.activeInHierarchy)
            {
                m_prizeScreenItemRend.sprite = m_prizeToWin.prizeSprite;
                m_prizeScreenItemRend.transform.localScale = Vector3.one * m_prizeToWin.scale * 1.5f;
                AnimationLib.LerpLocalScaleGameObject(m_prizeStars.gameObject, Vector3.one, 0.5f);
                // The prize's name is put in place of the "(prizename)" placeholder in the
                // translated text.
                UtilityLib.ChangeText(m_prizeScreenUpperTMP, Translator.Translate(Translator.WordType.EXTRA204).Replace("(prizename)", m_prizeToWin.prizeName));
                UtilityLib.ChangeText(m_prizeScreenLowerTMP, Translator.Translate(Translator.WordType.EXTRA205));
                // Grants the prize by its index; the coin and gem prizes clear the lower line of
                // text.
                switch(m_prizeToWin.prizeIndex)
                {
                    case 0: // coins
                         DataManager.Instance.IncreaseCoins(1000);
                        UtilityLib.ChangeText(m_prizeScreenLowerTMP, string.Empty);
                        break;
                    case 1: // gems
                        DataManager.Instance.IncreaseGems(150);
                        UtilityLib.ChangeText(m_prizeScreenLowerTMP, string.Empty);
                        break;
                    case 2: // wheel
                        Item ferrisWheelItem = GameManager.Instance.GetCafe.ItemList[96];
                        ferrisWheelItem.UnlockItem(true);
                        break;
                    case 3: // statue
                        Item pumpkinStatueItem = GameManager.Instance.GetCafe.ItemList[97];
                        pumpkinStatueItem.UnlockItem(true);
                        break;
                    case 4: // scarecrow
                        Item scarecrowItem = GameManager.Instance.GetCafe.ItemList[95];
                        scarecrowItem.UnlockItem(true);
                        break;
                    case 5: // halloween theme
                        DataManager.Instance.BuyTheme(19);
                        break;
                    case 6: // christmas theme
                        DataManager.Instance.BuyTheme(20);
                        break;
                }

                // Both copies of the button label become OK for the closing press.
                UtilityLib.ChangeText(m_resultsButtonTMP, Translator.Translate(Translator.WordType.OK));
                UtilityLib.ChangeText(m_resultsButtonTMP2, Translator.Translate(Translator.WordType.OK));
                UtilityLib.SafeSetActive(m_prizeScreenRoot, true);
            }
            else
            {
                SceneManager.Instance.ExitCurrentScene();
            }
        }
        else
        {
            SceneManager.Instance.ExitCurrentScene();
        }
        // The confirm sound plays on every press, after any exit has been requested.
        SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
    }

    /// <summary>
    /// Plays the cancel sound when a sound manager exists and leaves the scene.
    /// </summary>
    private void _OnPressBack()
    {
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
        }
        SceneManager.Instance.ExitCurrentScene();
    }

   

    #endregion
}
