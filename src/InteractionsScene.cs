/*
 * Runs a character's interaction screen as a state machine. _InitializeScene reads the tutorial
 * flags and the character index from its parameters, loads the saved heart progress for the outfit
 * being worn, wires the prefab's buttons and texts, and picks a starting state; after that,
 * _UpdateScene dispatches on m_state every frame and then runs the shared effect, input and throb
 * updates. Rubbing the highlighted heart charges a 75-point bar: one visit fills one 25-point
 * segment, three segments make a filled heart, a bought cake adds a heart directly, and the
 * seventh heart switches to a love mode with its own rubbing bar, a character picture and a
 * closing line. Touch handling and button callbacks move m_state forward and write progress back
 * through DataManager or WinterChristmasData as a single count of segments plus three per heart.
 * The tutorial walks the same pieces with captions and OK presses, then pushes SenpaiScene and
 * leaves when this scene resumes.
 */
using UnityEngine;
using System.Collections.Generic;
using PRIRORA.Animation;
using PRIRORA.UI;

/// <summary>
/// A scene driven by the scene stack. HasLoadedResources and _HasInitializeScene gate start-up,
/// _UpdateScene receives the frame time, _UnpauseScene runs when a child scene returns, and
/// _DisposeScene undoes the changes made to the game scene at init. Every way out goes through
/// SceneManager.ExitCurrentScene, and it is called a second time when m_isFromGameScene is true.
/// </summary>
public class InteractionsScene : Scene
{
    /// <summary>
    /// Steps of the flow. The tutorial passes through TUTORIAL_START, TUTORIAL_BLUSH,
    /// TUTORIAL_REVISIT, TUTORIAL_HEARTS, TUTORIAL_HEARTBAR, TUTORIAL_CAFESPECIAL,
    /// TUTORIAL_CAFEBUY, TUTORIAL_EATINGDONE and TUTORIAL_FINISH in that order. A normal visit
    /// moves between MINIGAME_TAPPING, MINIGAME_BLUSH, MINIGAME_CAKEDRAG and MINIGAME_EATINGDONE.
    /// Love mode runs LOVEMODE_INTRO, then LOVEMODE_RUBBING, then LOVEMODE_TEXT. Size is the value
    /// before initialization, and _UpdateScene sends it to its default branch, so no state handler
    /// runs.
    /// </summary>
    private enum State
    {
        TUTORIAL_START = 0,
        TUTORIAL_TAPPING,
        TUTORIAL_EXPLODE,
        TUTORIAL_BLUSH,
        TUTORIAL_REVISIT,
        TUTORIAL_HEARTS,
        TUTORIAL_HEARTBAR,
        TUTORIAL_CAFESPECIAL,
        TUTORIAL_CAFEBUY,
        TUTORIAL_EATINGDONE,
        TUTORIAL_FINISH,

        MINIGAME_TAPPING,
        MINIGAME_BLUSH,
        MINIGAME_CAKEBUY,
        MINIGAME_CAKEDRAG,
        MINIGAME_EATINGDONE,

        LOVEMODE_INTRO,
        LOVEMODE_RUBBING,
        LOVEMODE_TEXT,

        Size,
    }

    /// <summary>
    /// A ray pulse shrinks the ray over TIME_PER_HEARTRAY_PULSE seconds and then holds for
    /// DELAY_PER_HEARTRAY_PULSE seconds. The 0.25-second delay constant has other uses: the
    /// scale-up time of the first burst, the grow-in time of the tutorial buy button, and the upper
    /// bound of the gap between rubbing-trail hearts.
    /// </summary>
    private const float TIME_PER_HEARTRAY_PULSE = 1f;
    private const float DELAY_PER_HEARTRAY_PULSE = 0.25f;

    /// <summary>
    /// Starts at Size and stays there if _InitializeScene returns early on short parameters. Every
    /// transition is a direct assignment in init, in a per-frame handler or in a button callback,
    /// so the places that assign m_state give the whole state graph.
    /// </summary>
    private InteractionsScene.State m_state = State.Size;
    private GameObject m_rootObj = null;
    /// <summary>
    /// Character entry at m_senpaiIndex. Its CurrentBody flags decide which saved-progress store is
    /// read and written: the Tanabata outfit uses the "Second" entries, the winter confession
    /// outfit uses the NewSLM entries and WinterChristmasData, and any other outfit uses the base
    /// entries.
    /// </summary>
    private Character m_charClass = null;
    private GameObject m_makeDokiTextObj = null;
    private GameObject m_blushTextObj = null;
    private GameObject m_toContinueTextObj = null;
    private GameObject m_oneADayTextObj = null;
    private GameObject m_7HeartsTextObj = null;
    private GameObject m_cafeSpecialTextObj = null;
    private GameObject m_SLMTextObj = null;
    /// <summary>
    /// Root of the character prefab instantiated under LOWER_CENTER/senpai_spot. Expressions, the
    /// blush, the head glow placement and the eating rotation all work on its torso/head child. The
    /// love-mode intro hides the whole object, and that hidden state is what moves _Transformation
    /// into its fade-out half.
    /// </summary>
    private Transform m_senpaiTransform = null;

    // ALIAS REFERENCES
    private Transform m_heartHeader = null;

    /// <summary>
    /// Parallel lists indexed by heart number: m_heartsToTap[i], m_heartRays[i] and
    /// m_heartsButtons[i] belong to the same heart. They are filled from the children of
    /// hearts_root and heartray_root in child order. _PickRandomHeart uses indices 0 to 11, so both
    /// roots need at least twelve children in matching order.
    /// </summary>
    private List<Transform> m_heartsToTap = new List<Transform>();
    private List<Transform> m_heartRays = new List<Transform>();
    private List<UIButton> m_heartsButtons = new List<UIButton>();
    /// <summary>
    /// The heart currently offered for rubbing, with its ray and button. These stay null until the
    /// first _PickRandomHeart call, which never happens on a completed day, on a visit that is not
    /// new, or when love mode is entered at start-up; the code using them checks for null or goes
    /// through SafeSetActive.
    /// </summary>
    private Transform m_activeHeartToTap = null;
    private Transform m_activeHeartRay = null;
    private UIButton m_activeHeartButton = null;
    private AnimationBehavior m_barMoveAnim = null;
    private AnimationBehavior m_heartScaleAnim = null;

    private Transform m_fingerGuide = null;
    /// <summary>
    /// Moving bar inside the normal header. While rubbing, its x scale is 1 minus charge /
    /// m_barChargeMax, so it shrinks as charge grows. It is set to 0 on a completed day and to 1
    /// when the seventh heart resets the bar for love mode.
    /// </summary>
    private Transform m_barMoving = null;
    /// <summary>
    /// Expression pieces now on show. _SwitchFace hides them and returns the mouth to its STORAGE
    /// folder before choosing new ones. After face 0 all three are null, and _CheckCakePosition
    /// uses a null m_activeSfx as the sign that the eating face has not been applied yet.
    /// </summary>
    private Transform m_activeFace = null;
    private Transform m_activeBubble = null;
    private Transform m_activeSfx = null;
    /// <summary>
    /// Full-screen cover behind the tutorial captions and the love-mode explanation. Each use sets
    /// its own sorting order: 830 for the blush, revisit and heart-bar screens, 859 for the cafe
    /// special screen, and 900 for the love-mode explanation.
    /// </summary>
    private Transform m_cover = null;
    private Transform m_okButton = null;
    private Transform m_okButtonPressed = null;
    private Transform m_heartsSparkles = null;
    private Transform m_buyButton = null;
    private Transform m_buyPopup = null;
    private Transform m_tutorialComplete = null;
    private UIButton m_infoButton = null;
    private Transform m_backButton = null;
    private Transform m_explosionRoot = null;
    private Transform m_explosion2Root = null;
    /// <summary>
    /// Full-screen white sprite, activated when the seventh heart is reached. _Transformation
    /// raises its alpha to 200/255 and lowers it again. The frame on which it goes inactive ends
    /// LOVEMODE_INTRO.
    /// </summary>
    private SpriteRenderer m_whiteCover = null;
    /// <summary>
    /// Lower text area for the character's lines. In love mode its active flag marks that the
    /// closing line is up: it gates the exit release, hides the finger guide and stops the
    /// completion effects in _RubbingAnimations from repeating.
    /// </summary>
    private Transform m_textSpace = null;
    private Transform m_superLoveMode = null;
    private Transform m_headerLoveMode = null;
    /// <summary>
    /// Moving bar of the love-mode header. Rubbing sets its x scale to 1 minus charge / 75, so 30
    /// points of charge gives 0.6.
    /// </summary>
    private Transform m_barMovingLoveMode = null;
    /// <summary>
    /// Pool of trail hearts under STORAGE/Hearts, reused in turn by _RubbingEffects. Children are
    /// switched on at the touch and switched off once faded out.
    /// </summary>
    private Transform m_heartsForRubbing = null;
    private Transform m_infoPopup = null;
    private Transform m_buyTextGroup = null;
    /// <summary>
    /// Two-page interaction info popup: the header button that opens it, its frame, its pages and
    /// its OK. While the frame is active _UpdateScene does nothing. m_senpaiIIPageNumber records
    /// which page the next OK press leaves.
    /// </summary>
    private UIButton m_senpaiIIButton = null;
    private Transform m_senpaiIIFrame = null;
    private Transform m_senpaiIIpage1 = null;
    private Transform m_senpaiIIpage2 = null;
    private Transform m_senpaiIIOKButton = null;
    /// <summary>
    /// Tutorial highlight sprites inside the header bar. The light and dark pair blinks while the
    /// bar is still empty at tutorial start, the two fuschia flashes blink on the revisit screen,
    /// and the fuschia fill loops on the hearts screen.
    /// </summary>
    private Transform m_lightFlash = null;
    private Transform m_darkFlash = null;
    private Transform m_fuschiaFlash = null;
    private Transform m_fuschiaFlash2 = null;
    private Transform m_fuschiaFill = null;
    /// <summary>
    /// Level badge in the normal header. Its label shows the level, it throbs for a second whenever
    /// a heart is added, it ping-pongs during the heart-bar tutorial, and it is the parent used by
    /// the second burst.
    /// </summary>
    private Transform m_barLevel = null;
    /// <summary>
    /// Glow marking where the cake must be dropped. A buy callback places it 150 units above the
    /// head (plus 20 to the right for the paid cake) and shows it. _CheckCakePosition measures its
    /// acceptance box from the glow's position.
    /// </summary>
    private Transform m_headGlow = null;

    /// <summary>
    /// Text meshes looked up once in _InitializeScene and filled from Translator. Of these, only
    /// the buy price, gem, coin, level and info popup labels are written again later.
    /// </summary>
    private TMPro.TextMeshPro m_starFestivalEventCostumeText = null;
    private TMPro.TextMeshPro m_enterPINText = null;
    private TMPro.TextMeshPro m_useThisOutfitText = null;
    private TMPro.TextMeshPro m_newSenpaiInteraction = null;
    private TMPro.TextMeshPro m_okButtonText = null;
    private TMPro.TextMeshPro m_okButtonText2 = null;
    private TMPro.TextMeshPro m_superLoveModeVersionText = null;
    private TMPro.TextMeshPro m_toContinueText = null;
    private TMPro.TextMeshPro m_oneADayText = null;
    private TMPro.TextMeshPro m_7HeartsText = null;
    private TMPro.TextMeshPro m_cafeSpecialText = null;
    private TMPro.TextMeshPro m_superLoveModeText = null;
    private TMPro.TextMeshPro m_effectLastsText = null;
    private TMPro.TextMeshPro m_okButtonText3 = null;
    private TMPro.TextMeshPro m_okButtonText4 = null;
    private TMPro.TextMeshPro m_buyButtonText = null;
    private TMPro.TextMeshPro m_buyButtonText1 = null;
    private TMPro.TextMeshPro m_cafeSpecialTitleText = null;
    private TMPro.TextMeshPro m_levelUpText = null;
    private TMPro.TextMeshPro m_feedSpecialText = null;
    private TMPro.TextMeshPro m_instantlyGivesText = null;
    private TMPro.TextMeshPro m_cancelButtonText = null;
    private TMPro.TextMeshPro m_cancelButtonText1 = null;
    private TMPro.TextMeshPro m_priceButtonText = null;
    private TMPro.TextMeshPro m_priceButtonText1 = null;
    private TMPro.TextMeshPro m_cafeSpecialTitleText2 = null;
    private TMPro.TextMeshPro m_buyCafeSpecialText = null;
    private TMPro.TextMeshPro m_okButtonText5 = null;
    private TMPro.TextMeshPro m_okButtonText6 = null;
    private TMPro.TextMeshPro m_tutorialCompleteText = null;
    private TMPro.TextMeshPro m_goodJobText = null;
    private TMPro.TextMeshPro m_checkOutText = null;
    private TMPro.TextMeshPro m_checkOutText2 = null;
    private TMPro.TextMeshPro m_senpaiInteractionLevelText = null;
    private TMPro.TextMeshPro m_playTheLoveInteractionText = null;
    private TMPro.TextMeshPro m_reachLevel8Text = null;
    private TMPro.TextMeshPro m_senpaiListLoveTabText = null;
    private TMPro.TextMeshPro m_okButtonText7 = null;
    private TMPro.TextMeshPro m_okButtonText8 = null;
    private TMPro.TextMeshPro m_tapToContinueText = null;
    private TMPro.TextMeshPro m_textSpaceText = null;
    private TMPro.TextMeshPro m_gemText = null;
    private TMPro.TextMeshPro m_coinText = null;
    private TMPro.TextMeshPro m_feedText = null;
    private TMPro.TextMeshPro m_makeDokiDokiText = null;
    private TMPro.TextMeshPro m_currentLevelText = null;
    private TMPro.TextMeshPro m_maxLevelText = null;
    private TMPro.TextMeshPro m_blushText = null;
    private TMPro.TextMeshPro m_buyTextTMP = null;
    private TMPro.TextMeshPro m_superLoveModeText1 = null;
    private TMPro.TextMeshPro m_superLoveModeText2 = null;
    private TMPro.TextMeshPro m_superLoveModeText3 = null;
    private List<TMPro.TextMeshPro> m_tmpList = new List<TMPro.TextMeshPro>();

    /// <summary>
    /// Set by the continue callback just before SenpaiScene is pushed. _UnpauseScene reads it when
    /// this scene resumes, so that the return from that scene ends the interaction instead of
    /// showing the finished tutorial again.
    /// </summary>
    private bool b_isTutorialEnd = false;
    /// <summary>
    /// From param[0] and param[1]. A replay runs the tutorial states with progress shown as zero,
    /// and _OnRubbingHearts skips every save while it is set. Back presses are ignored only when
    /// b_isTutorial is set.
    /// </summary>
    private bool b_isTutorial = false;
    private bool b_isReplayTutorial = false;

    /// <summary>
    /// Gem balance read when the tutorial buy popup opened, clamped to 0..MAX_GEMS. The paid
    /// purchase animates the gem label from this value to the new balance and then stores the new
    /// balance here. Its starting value is -1.
    /// </summary>
    private int m_oldGems = -1;
    private int m_senpaiIndex = 0;
    /// <summary>
    /// Segments of the current heart filled so far, 0 to 3, with three 25-point segments in the
    /// 75-point bar. It is loaded as the saved total % 3. Reaching 3 completes a heart, and outside
    /// replays the count is stored back as 0 in the same call.
    /// </summary>
    private int m_heartBarFilled = 0;
    private int m_totalHeartPoints = 0;
    private float m_heartRayTimer = 0f;
    private float m_heartRayDelay = 0f;
    private Vector3 m_senpaiHeadPos = new Vector3(2f, -227.8f, 1f);
    private Vector3 m_baseHeartScale = new Vector3(0.5f, 0.5f, 1f);
    private Vector3 m_maxHeartScale = new Vector3(1.5f, 1.5f, 1f);
    private Vector3 m_baseHeartRayScale = new Vector3(10f, 10f, 1f);
    private Vector3 m_maxHeartRayScale = new Vector3(60f, 60f, 1f);
    /// <summary>
    /// Bar charge in points. m_barChargeMax is the full bar, and m_barChargeTarget is the end of
    /// the segment being filled on this visit; for example, a saved remainder of 1 segment starts
    /// at 25 with target 50. Love mode reuses m_barChargeCurrent from 0 without a target, and there
    /// completion means m_barChargeCurrent &gt; m_barChargeMax.
    /// </summary>
    private float m_barChargeTarget = 0f;
    private float m_barChargeMax = 75f;
    private float m_barChargeCurrent = 0f;
    /// <summary>
    /// Charge one highlighted heart takes before it bursts and moves. At the default rate of 2 per
    /// second that is 2.5 seconds of rubbing. A 25-point segment therefore takes 12.5 seconds and
    /// about five hearts, because heart and bar charge grow by the same amount.
    /// </summary>
    private float m_chargePerHeart = 5f;
    private float m_currentHeartCharge = 0f;
    /// <summary>
    /// Seconds left in a blush pause, set to 2 when a segment fills or a completed day starts.
    /// _Transformation reuses it as the wait before the white fade, after clamping it to at most 1
    /// second.
    /// </summary>
    private float m_blushCountdown = 0f;
    /// <summary>
    /// The character's VisitCount at entry. After a session it is stored as the last visit number,
    /// so a later entry gets a new session only once VisitCount has grown past that stored value.
    /// </summary>
    private int m_newVisitNum = 0;
    /// <summary>
    /// One rubbing session per visit. It is true when the stored last visit number is below the
    /// current VisitCount, and forced true in cheat builds and replays. _OnRubbingHearts clears it
    /// when the segment fills; after that _PickRandomHeart does nothing, and cancel or the end of
    /// eating leave the heart hidden.
    /// </summary>
    private bool b_canPlayBecauseNewVisit = true;
    /// <summary>
    /// Optional param[3], defaulting to true. When it is true, every exit path calls
    /// ExitCurrentScene twice, removing the scene below this one as well.
    /// </summary>
    private bool m_isFromGameScene = true;
    /// <summary>
    /// True once the love-mode explanation has been shown for this character, read at init from the
    /// FirstSLM key. It decides whether the finger guide appears when love mode is entered at
    /// start-up, and whether a release after the closing line exits directly or first shows the
    /// explanation.
    /// </summary>
    private bool b_loveModeTutorialDone = false;
    /// <summary>
    /// Whether today's heart was already completed, read from the outfit's store. A true value
    /// starts the visit on the completed screen, and in MINIGAME_TAPPING it enables random
    /// expression changes while the screen is touched. Rubbing in this scene writes the stored flag
    /// but leaves this field unchanged.
    /// </summary>
    private bool b_hasCompletedHeartForToday = false;
    private bool b_isTanabataOutfit = false;
    private bool b_isConfessionOutfit = false;
    /// <summary>
    /// True when a Tanabata outfit has zero stored segments. On a playable visit it opens the
    /// costume popup, which pauses tapping input until its OK is pressed.
    /// </summary>
    private bool b_isFirstTimeTanabata = false;
    private Transform m_costumePopup = null;
    private Transform m_costumeCover = null;
    private Transform m_costumeStarRoot = null;
    private UIButton m_costumeOKButton = null;

    /// <summary>
    /// Countdown shared by both flash pairs, which run in different tutorial states. It is refilled
    /// to 0.5 seconds on each swap.
    /// </summary>
    private float m_flashTimer = 0f;
    /// <summary>
    /// Previous and current heart index for _PickRandomHeart. The previous index starts at 0, so a
    /// first random pick of 0 becomes 1.
    /// </summary>
    private int m_lastHeartIndex = 0;
    private int m_currentHeartIndex = 0;
    /// <summary>
    /// Latches the continue prompt so it is activated once. From then on any touch leaves the
    /// scene.
    /// </summary>
    private bool hasSetTapToExit = false;
    /// <summary>
    /// Seconds of held touch until the next random expression on a completed day. It is refilled
    /// with a random value from 1 to 2.5.
    /// </summary>
    private float m_changeFaceTimer = 1f;
    private Transform m_blushTrans = null;
    /// <summary>
    /// Loop timer for the fuschia fill on the hearts tutorial screen; it wraps after 1.5 seconds.
    /// </summary>
    private float m_fillHeartsTimer = 0f;
    private int m_filledHearts = 0;
    private AnimationBehavior m_scaleLevelAnim = null;
    /// <summary>
    /// Elapsed time of the tutorial buy button's grow-in from 0.5 to 0.8 scale over 0.25 seconds.
    /// </summary>
    private float m_scaleBuyTimer = 0f;
    /// <summary>
    /// Despite the names, these scales are only used for the 0.8-to-1.0 ping-pong of the buy button
    /// on the cafe special tutorial screen.
    /// </summary>
    private Vector3 m_cakeMinScale = new Vector3(0.8f, 0.8f, 1f);
    private Vector3 m_cakeMaxScale = new Vector3(1f, 1f, 1f);
    /// <summary>
    /// Guide copy of the cake (cake_alpha): it glides for 1 second using m_cakeTutorialTimer, then
    /// rests for 1 second using m_cakeTutorialRest, and repeats.
    /// </summary>
    private float m_cakeTutorialRest = 0f;
    private float m_cakeTutorialTimer = 0f;
    /// <summary>
    /// Last touch read from TapHandler, shared by _CakeDrag, _UpdateInput and _RubbingEffects. It
    /// keeps its last value while no finger is down. In the tapping and love states _RubbingEffects
    /// runs before _UpdateInput, so it sees the touch stored on the previous frame.
    /// </summary>
    private TapHandler.Touch m_touch;
    /// <summary>
    /// Set when the cake button reports a hover (_OnCakeOver) and cleared when the touch ends.
    /// While it is set, touch movement carries the cake.
    /// </summary>
    private bool b_isDragging = false;
    /// <summary>
    /// Starting values only. Both cake guide routines replace them with the cake's start position
    /// and the head glow's position before every use.
    /// </summary>
    private Vector3 m_cakeDragStartPos = new Vector3(-250f, -375f, 0f);
    private Vector3 m_cakeDragEndPos = new Vector3(-65f, -300f, 0f);
    /// <summary>
    /// Seconds of no dragging before the cake guide copy reappears on the paid cake. Every drag
    /// movement refills it to 1.
    /// </summary>
    private float m_cakeDragDelay = 1f;
    private AnimationBehavior m_eatingAnim = null;
    /// <summary>
    /// Seconds the cake must stay in the head zone, starting at 1.5. Leaving the zone does not
    /// refill it, so time already spent carries over. It is reset to 1.5 only after a cake is
    /// finished (tutorial, or fewer than seven hearts).
    /// </summary>
    private float m_eatingTime = 1.5f;
    /// <summary>
    /// Seconds since the cake was finished. _EatingDone waits for 3 before continuing.
    /// </summary>
    private float m_initialDoneAnim = 0f;

    /// <summary>
    /// The first burst scales 0.5 to 2 and the second 0.25 to 1. Each timer restarts when its burst
    /// finishes.
    /// </summary>
    private Vector3 m_explosionMin = new Vector3(0.5f, 0.5f, 1f);
    private Vector3 m_explosionMax = new Vector3(2f, 2f, 1f);
    private float m_explosionTimer = 0f;
    private Vector3 m_explosionMin2 = new Vector3(0.25f, 0.25f, 1f);
    private Vector3 m_explosionMax2 = new Vector3(1f, 1f, 1f);
    private float m_explosionTimer2 = 0f;
    /// <summary>
    /// One-second throbs for the level badge and the header's filled bubble. They are set to 1 when
    /// a heart is added and run down to 0 by _LevelThrob and _HeartThrob.
    /// </summary>
    private float m_throbTimer = 0f;
    private float m_throbTimer2 = 0f;
    private Vector3 m_throbMax = new Vector3(1.4f, 1.4f, 1f);
    private Vector3 m_throbMax2 = new Vector3(1.4f, 1.4f, 1f);
    /// <summary>
    /// Time in the white phase of the love-mode intro: 1.5 seconds fading in, then, after being
    /// reset, 1.5 seconds fading out.
    /// </summary>
    private float m_whiteCountdown = 0f;
    /// <summary>
    /// Scale range of the love-mode banner while the white cover fades in.
    /// </summary>
    private Vector3 m_loveModeMinScale = new Vector3(2f, 2f, 1f);
    private Vector3 m_loveModeMaxScale = new Vector3(3f, 3f, 1f);
    /// <summary>
    /// Grace time in seconds that the closed-eyes overlay stays after the finger leaves both
    /// love-mode rub zones. Rubbing in a zone refills it to 1.
    /// </summary>
    private float m_eyeCharge = 1f;
    /// <summary>
    /// World-space bounce box for the love-mode finger guide: x between 0 and 150, y between -200
    /// and 0. The direction fields hold +1 or -1.
    /// </summary>
    private int m_verticalDirection = 1;
    private float m_verticalMax = 0f;      // y direction
    private float m_verticalMin = -200f;
    private int m_horizontalDirection = 1;
    private float m_horizontalMax = 150f;
    private float m_horizontalMin = 0f;    // x direction
    /// <summary>
    /// After the love bar overflows, touch releases cannot close the closing line for 1.5 seconds.
    /// _RubbingAnimations counts this down.
    /// </summary>
    private float m_afterRubLock = 1.5f;
    /// <summary>
    /// Seconds since the last love-mode rub before the finger guide is shown again.
    /// </summary>
    private float m_rubTutorialDelay = 1f;
    /// <summary>
    /// Seconds since the last heart rub before the tapping finger guide is shown again.
    /// _OnRubbingHearts refills it to 1 on every counted rub.
    /// </summary>
    private float m_fingerGuideDelay = 1f;
    /// <summary>
    /// Sweep directions, +1 or -1, for the tapping finger guide around the highlighted heart.
    /// </summary>
    private float m_horizontalDirection2 = 1f;
    private float m_verticalDirection2 = 1f;

    /// <summary>
    /// Love-mode picture, its closed-eyes overlay and the picture's blush, chosen per character by
    /// _AddSenpaiCG or _AddSenpaiTanabataCG.
    /// </summary>
    private Sprite m_CG = null;
    private Sprite m_CGEyes = null;
    private Transform m_CGblush = null;

    /// <summary>
    /// Star effects. The tutorial completion stars loop 1 to 1.3 with a 0.5-second pause; the
    /// costume popup stars grow 1 to 1.5 once.
    /// </summary>
    private Transform m_starRoot = null;
    private Vector3 m_starAnimationMin = Vector3.one;
    private Vector3 m_starAnimationMax = new Vector3(1.3f, 1.3f, 1f);
    private Vector3 m_starAnimationMin2 = Vector3.one;
    private Vector3 m_starAnimationMax2 = new Vector3(1.5f, 1.5f, 1f);
    private float m_starDelay = 0f;
    private float m_starAnimTimer = 0f;
    private float m_starAnimTimer2 = 0f;
    /// <summary>
    /// Alpha, in 255ths, that each rubbing-trail heart loses per second.
    /// </summary>
    private float m_effectSpeed = 250f;
    /// <summary>
    /// Gap before the next trail heart may appear, and the index of the pooled heart to use next
    /// (cycles 0 to 9).
    /// </summary>
    private float m_draggingEffectDelay = 0f;
    private int m_itemToAppearIndex = 0;

    private Transform m_buyPopupButton = null;
    private Transform m_cancelPopupButton = null;
    /// <summary>
    /// Page of the interaction info popup that the next OK press leaves: 1 moves on to page 2, 2
    /// closes the popup.
    /// </summary>
    private int m_senpaiIIPageNumber = 1;
    private Transform m_cakeRoot = null;
    private Transform m_cakeToDrag = null;
    private Transform m_cakeAlpha = null;
    /// <summary>
    /// Charge per second added while rubbing a highlighted heart. Cheat builds set it to
    /// m_barChargeMax, so one second of rubbing would fill the whole bar.
    /// </summary>
    private float m_rubbingChargeRate = 2f;
    /// <summary>
    /// Half-size of the square around the highlighted heart that counts as rubbing, also used as
    /// the sweep range of the finger guide. With AspectScale.x of 1, touches within 150 world units
    /// on both axes count. The field initializer reads Main.Instance when the scene object is
    /// constructed, so Main must exist by then.
    /// </summary>
    private float m_rubbingSpace = 150f * Main.Instance.AspectScale.x;

    private UIButton m_cakeButton = null;
    /// <summary>
    /// Minimum gap between swipe sounds, shared by heart rubbing and the rubbing trail.
    /// </summary>
    private float m_swipeSoundTimer = 0.5f;
    private UIButton m_uiBuyPopup = null;
    private UIButton m_uiClosePopup = null;
    /// <summary>
    /// World position of the cake recorded at init. The cake is put back here when a drag is
    /// released, when a buy popup opens and after a cake is finished.
    /// </summary>
    private Vector3 m_cakeButtonInitPos = Vector3.zero;

    /// <summary>
    /// Assigned near the end of _InitializeScene. Instance stays null until then, which
    /// _HasInitializeScene relies on.
    /// </summary>
    private static InteractionsScene m_instance = null;
    public static InteractionsScene Instance
    {
        get
        {
            return m_instance;
        }
    }

    public override void LoadResources()
    {
    }

    /// <summary>
    /// The scene's prefabs come from ResourceLoader, so readiness is just whether that loader has
    /// finished.
    /// </summary>
    public override bool HasLoadedResources()
    {
        return (ResourceLoader.HasFinishedLoading);
    }

    /// <summary>
    /// Ready only after _InitializeScene has loaded the root prefab and then, as one of its last
    /// steps, set m_instance. An early return on short parameters leaves both unset, so this keeps
    /// reporting false.
    /// </summary>
    protected override bool _HasInitializeScene()
    {
        if (m_instance != null && m_rootObj != null)
            return true;

        return false;
    }

    /// <summary>
    /// Expects param[0] as the tutorial flag, param[1] as the replay flag, param[2] as the
    /// character index, and optionally param[3] as the from-game-scene flag. The order of steps
    /// matters: saved progress is read and capped first, because the bar's starting charge and the
    /// choice of state come from it; the UI is looked up next; the starting state is chosen last,
    /// because the love-mode and revisit branches change the face and hide the character.
    /// </summary>
    protected override void _InitializeScene(params object[] param)
    {
        // Nothing is set up without the three required parameters. Because m_rootObj then stays
        // null, the scene never reports itself initialized.
        if (param.Length < 3)
            return;

        b_isTutorial = (bool)param[0];
        b_isReplayTutorial = (bool)param[1];
        m_senpaiIndex = (int)param[2];
        // The love-mode explanation is stored once per character under "FirstSLM" (see the rubbing input).
        b_loveModeTutorialDone = PlayerPrefs.HasKey("FirstSLM" + m_senpaiIndex.ToString());

		// A missing fourth parameter keeps the default of true, so exits also remove the scene
		// below.
		if(param.Length > 3)
			m_isFromGameScene = (bool)param[3];

        m_rootObj = ResourceLoader.GetResource(PrefabID.InteractionRoot, false);
        // Whether the cafe special was already bought for this character, always read from the
        // base store whatever the outfit. A true value keeps the buy button hidden at start-up.
        // Cheat builds and replays force it to false.
        bool senpaiHasCafeSpecial = DataManager.Instance.HasSenpaiInteractionCafe(m_senpaiIndex);
        m_charClass = CharacterManager.Instance.CharacterList[m_senpaiIndex];
        m_newVisitNum = m_charClass.VisitCount;

        // Today's completion flag and whether a new visit has happened both come from the store
        // for the outfit worn. A visit counts as new when the stored last visit number is below
        // the character's current VisitCount.
        if (m_charClass.CurrentBody.IsTanabataOutfit)
        {
            b_hasCompletedHeartForToday = DataManager.Instance.HasSecondSenpaiInteractionHeart(m_senpaiIndex);
            b_canPlayBecauseNewVisit = (DataManager.Instance.GetSecondSenpaiLastVisitNum(m_senpaiIndex) < m_newVisitNum);
        }
        else if (m_charClass.CurrentBody.IsWinterConfessionOutfit)
        {
            b_hasCompletedHeartForToday = WinterChristmasData.GetHasDoneConfession(m_senpaiIndex);
            b_canPlayBecauseNewVisit = WinterChristmasData.NewSLMisNewVisit(m_senpaiIndex);
        }
        else
        {
            b_hasCompletedHeartForToday = DataManager.Instance.HasSenpaiInteractionHeart(m_senpaiIndex);
            b_canPlayBecauseNewVisit = (DataManager.Instance.GetSenpaiLastVisitNum(m_senpaiIndex) < m_newVisitNum);
        }

        b_isTanabataOutfit = m_charClass.CurrentBody.IsTanabataOutfit;
        b_isConfessionOutfit = m_charClass.CurrentBody.IsWinterConfessionOutfit;

        if (GameParam.IsCheatBuild) // cheat fill up hearts immediately for testing
        {
            b_hasCompletedHeartForToday = false;
            senpaiHasCafeSpecial = false;
            b_canPlayBecauseNewVisit = true;
            // Setting the rate to the full bar means a 25-point segment needs a third of a second
            // of rubbing, and a single heart's 5 points about a fifteenth of a second.
            m_rubbingChargeRate = m_barChargeMax;
        }

        // Saved progress is one count of segments: three for each filled heart plus the segments
        // of the unfinished heart. The Tanabata and winter confession outfits each keep their own
        // count in place of the base one.
        int heartBarTotal = DataManager.Instance.GetSenpaiHeartSegments(m_senpaiIndex);
        if (m_charClass.CurrentBody.IsTanabataOutfit)
        {
            heartBarTotal = DataManager.Instance.GetSecondSenpaiHeartSegments(m_senpaiIndex);
            if (heartBarTotal == 0)
                b_isFirstTimeTanabata = true;
        }
        if (m_charClass.CurrentBody.IsWinterConfessionOutfit)
        {
            heartBarTotal = DataManager.Instance.GetNewSLMSenpaiHearts(m_senpaiIndex);
        }
        // 21 segments is seven full hearts, the love-mode threshold. If the player does not count
        // as a consecutive interaction player for this outfit (for the confession outfit, also
        // with no confession hearts left), the count drops to 18, six hearts with an empty bar,
        // and the lowered value is saved at once so the seventh heart has to be earned again.
        if (heartBarTotal >= 21)
        {
            if (m_charClass.CurrentBody.IsTanabataOutfit && !DataManager.Instance.IsSecondSenpaiConsecutiveInteractionPlayer(m_senpaiIndex))
            {
                heartBarTotal = 18;
                DataManager.Instance.SetSecondSenpaiHeartSegments(m_senpaiIndex, heartBarTotal);
            }
            else if (m_charClass.CurrentBody.IsWinterConfessionOutfit && !WinterChristmasData.IsSenpaiConsecutiveInteractionPlayer48HR(m_senpaiIndex) && WinterChristmasData.GetConfessionHearts(m_senpaiIndex)<= 0)
            {
                heartBarTotal = 18;
                DataManager.Instance.SetNewSLMSenpaiHearts(m_senpaiIndex, heartBarTotal);
            }
            else if (!m_charClass.CurrentBody.IsTanabataOutfit && !(m_charClass.CurrentBody.IsWinterConfessionOutfit) && !DataManager.Instance.IsSenpaiConsecutiveInteractionPlayer(m_senpaiIndex))
            {
                heartBarTotal = 18;
                DataManager.Instance.SetSenpaiHeartSegments(m_senpaiIndex, heartBarTotal);
            }
        }
        // Integer division splits the count. For example, 11 segments give 3 filled hearts here,
        // and below, 11 % 3 = 2 segments in the current bar; 21 gives 7 hearts and 0 segments,
        // which sends a non-tutorial visit into love mode.
        int heartBarFilled = heartBarTotal / 3;

        // A replay shows an empty bar, ignores today's flag and the cafe purchase, and allows
        // rubbing whatever the visit count. These locals feed the setup below, and nothing is
        // saved here.
        if (b_isReplayTutorial)
        {
            b_hasCompletedHeartForToday = false;
            senpaiHasCafeSpecial = false;
            b_canPlayBecauseNewVisit = true;
            heartBarTotal = 0;
            heartBarFilled = 0;
        }

        if (m_rootObj != null)
        {
            // Backgrounds and covers are scaled to Screen.width by Screen.height so they fill the
            // view after the root has been positioned for the screen.
            UILib.AutoPositionOnScreen(m_rootObj);

            UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("bg"), new Vector3(Screen.width, Screen.height, 1));
            UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("cover"), new Vector3(Screen.width, Screen.height, 1));
            UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("whiteCover"), new Vector3(Screen.width, Screen.height, 1));
            UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("MIDDLE_CENTER/Complete/cover"), new Vector3(Screen.width, Screen.height, 1));
            UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("MIDDLE_CENTER/Info Popup/bg"), new Vector3(Screen.width, Screen.height, 1));
            UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("costumeCover"), new Vector3(Screen.width, Screen.height, 1));

            // Caption objects for the tutorial screens and the love-mode explanation. They are
            // toggled as the flow moves on, with their strings filled from the text meshes below.
            Transform textRoot = m_rootObj.transform.FindChild("MIDDLE_CENTER/text_root");
            m_makeDokiTextObj = m_rootObj.transform.FindChild("UPPER_CENTER/MakeDokiDokiTMP").gameObject;
            m_blushTextObj = m_rootObj.transform.FindChild("UPPER_CENTER/BlushTMP").gameObject;
            m_toContinueTextObj = textRoot.FindChild("ToContinueTMP").gameObject;
            m_oneADayTextObj = textRoot.FindChild("OneADayTMP").gameObject;
            m_7HeartsTextObj = textRoot.FindChild("7HeartsTMP").gameObject;
            m_cafeSpecialTextObj = textRoot.FindChild("CafeSpecialTMP").gameObject;
            m_SLMTextObj = textRoot.FindChild("SuperLoveModeTMP").gameObject;

            m_heartHeader = m_rootObj.transform.FindChild("UPPER_CENTER/header");

            m_costumePopup = m_rootObj.transform.FindChild("MIDDLE_CENTER/costumePopUp");
            m_costumeStarRoot = m_costumePopup.transform.FindChild("starRoot");
            // The costume OK button stays disabled until the first-time Tanabata popup is opened
            // further down.
            m_costumeOKButton = UILib.AddDefaultButton(m_costumePopup.transform.FindChild("ok button"), _OnPressCostumeOK);
            m_costumeOKButton.IsEnabled = false;
            m_costumeCover = m_rootObj.transform.FindChild("costumeCover");
            Transform tempCostumeBG = m_costumePopup.FindChild("bg");
            UtilityLib.SetLossyScale(tempCostumeBG, new Vector3(Screen.width, Screen.height, 1));

            var currentLevelTrans = m_rootObj.transform.FindChild("UPPER_CENTER/header/level/text");

            if (currentLevelTrans != null)
            {
                m_currentLevelText = currentLevelTrans.GetComponent<TMPro.TextMeshPro>();
            }

            m_lightFlash = m_heartHeader.FindChild("bar/tutorial_stuff/light_flash");
            m_darkFlash = m_heartHeader.FindChild("bar/tutorial_stuff/dark_flash");
            m_fuschiaFlash = m_heartHeader.FindChild("bar/tutorial_stuff/fuschia_flash");
            m_fuschiaFlash2 = m_heartHeader.FindChild("bar/tutorial_stuff/fuschia_flash2");
            m_fuschiaFill = m_heartHeader.FindChild("bar/tutorial_stuff/fuschia_fill");
            m_barLevel = m_heartHeader.FindChild("level");

            // Each text mesh below is found by path, added to m_tmpList and given its translated
            // string. GetComponent is called directly on the FindChild result, so every path must
            // exist in the InteractionRoot prefab.
            m_starFestivalEventCostumeText = m_rootObj.transform.FindChild("MIDDLE_CENTER/costumePopUp/title").GetComponent<TMPro.TextMeshPro>();
            if (null != m_starFestivalEventCostumeText)
            {
                m_tmpList.Add(m_starFestivalEventCostumeText);
                m_starFestivalEventCostumeText.text = Translator.Translate(Translator.WordType.TANABATA11);
            }
            m_enterPINText = m_rootObj.transform.FindChild("MIDDLE_CENTER/costumePopUp/buffer").GetComponent<TMPro.TextMeshPro>();
            if (null != m_enterPINText)
            {
                m_tmpList.Add(m_enterPINText);

                m_enterPINText.text = Translator.Translate(Translator.WordType.ETC10);
            }
            m_useThisOutfitText = m_rootObj.transform.FindChild("MIDDLE_CENTER/costumePopUp/textTMP").GetComponent<TMPro.TextMeshPro>();
            if (null != m_useThisOutfitText)
            {
                m_tmpList.Add(m_useThisOutfitText);
                m_useThisOutfitText.text = Translator.Translate(Translator.WordType.EXTRA49);
            }
            m_newSenpaiInteraction = m_rootObj.transform.FindChild("MIDDLE_CENTER/costumePopUp/subText").GetComponent<TMPro.TextMeshPro>();
            if (null != m_newSenpaiInteraction)
            {
                m_tmpList.Add(m_newSenpaiInteraction);
                m_newSenpaiInteraction.text = Translator.Translate(Translator.WordType.TANABATA12);
            }
            m_okButtonText = m_rootObj.transform.FindChild("MIDDLE_CENTER/costumePopUp/ok button/text").GetComponent<TMPro.TextMeshPro>();
            if (null != m_okButtonText)
            {
                m_tmpList.Add(m_okButtonText);
                m_okButtonText.text = Translator.Translate(Translator.WordType.OK);
            }
            m_okButtonText2 = m_rootObj.transform.FindChild("MIDDLE_CENTER/costumePopUp/ok button/text/text").GetComponent<TMPro.TextMeshPro>();
            if (null != m_okButtonText2)
            {
                m_tmpList.Add(m_okButtonText2);
                m_okButtonText2.text = Translator.Translate(Translator.WordType.OK);
            }
            m_superLoveModeVersionText = m_rootObj.transform.FindChild("MIDDLE_CENTER/costumePopUp/subText2").GetComponent<TMPro.TextMeshPro>();
            if (null != m_superLoveModeVersionText)
            {
                m_tmpList.Add(m_superLoveModeVersionText);
                m_superLoveModeVersionText.text = Translator.Translate(Translator.WordType.EXTRA98);
            }
            m_toContinueText = m_rootObj.transform.FindChild("MIDDLE_CENTER/text_root/ToContinueTMP").GetComponent<TMPro.TextMeshPro>();
            if (null != m_toContinueText)
            {
                m_tmpList.Add(m_toContinueText);
                m_toContinueText.text = Translator.Translate(Translator.WordType.INTERACTION3);
            }
            m_oneADayText = m_rootObj.transform.FindChild("MIDDLE_CENTER/text_root/OneADayTMP").GetComponent<TMPro.TextMeshPro>();
            if (null != m_oneADayText)
            {
                m_tmpList.Add(m_oneADayText);
                m_oneADayText.text = Translator.Translate(Translator.WordType.INTERACTION4);
            }
            m_7HeartsText = m_rootObj.transform.FindChild("MIDDLE_CENTER/text_root/7HeartsTMP").GetComponent<TMPro.TextMeshPro>();
            if (null != m_7HeartsText)
            {
                m_tmpList.Add(m_7HeartsText);
                m_7HeartsText.text = Translator.Translate(Translator.WordType.INTERACTION5);
            }
            m_cafeSpecialText = m_rootObj.transform.FindChild("MIDDLE_CENTER/text_root/CafeSpecialTMP").GetComponent<TMPro.TextMeshPro>();
            if (null != m_cafeSpecialText)
            {
                m_tmpList.Add(m_cafeSpecialText);
                m_cafeSpecialText.text = Translator.Translate(Translator.WordType.INTERACTION6);
            }
            m_superLoveModeText = m_rootObj.transform.FindChild("MIDDLE_CENTER/text_root/SuperLoveModeTMP").GetComponent<TMPro.TextMeshPro>();
            if (null != m_superLoveModeText)
            {
                m_tmpList.Add(m_superLoveModeText);
                m_superLoveModeText.text = Translator.Translate(Translator.WordType.EXTRA99);
            }
            m_effectLastsText = m_rootObj.transform.FindChild("MIDDLE_CENTER/text_root/SuperLoveModeTMP/effectText").GetComponent<TMPro.TextMeshPro>();
            if (null != m_effectLastsText)
            {
                m_tmpList.Add(m_effectLastsText);
                m_effectLastsText.text = Translator.Translate(Translator.WordType.EXTRA100);
            }
            m_okButtonText3 = m_rootObj.transform.FindChild("MIDDLE_CENTER/buttons/ok/text").GetComponent<TMPro.TextMeshPro>();
            if (null != m_okButtonText3)
            {
                m_tmpList.Add(m_okButtonText3);
                m_okButtonText3.text = Translator.Translate(Translator.WordType.OK);
            }
            m_okButtonText4 = m_rootObj.transform.FindChild("MIDDLE_CENTER/buttons/ok_pressed/text").GetComponent<TMPro.TextMeshPro>();
            if (null != m_okButtonText4)
            {
                m_tmpList.Add(m_okButtonText4);
                m_okButtonText4.text = Translator.Translate(Translator.WordType.OK);
            }
            m_buyButtonText = m_rootObj.transform.FindChild("MIDDLE_CENTER/buttons/buy button/text").GetComponent<TMPro.TextMeshPro>();
            if (null != m_buyButtonText)
            {
                m_tmpList.Add(m_buyButtonText);
                // The tutorial popup shows a price of 0. The priced popup rewrites these two
                // labels to 80 when it opens, matching the 80 gems _OnPressBuy checks and deducts.
                m_buyButtonText.text = "0";
            }
            m_buyButtonText1 = m_rootObj.transform.FindChild("MIDDLE_CENTER/buttons/buy button/text/text").GetComponent<TMPro.TextMeshPro>();
            if (null != m_buyButtonText1)
            {
                m_tmpList.Add(m_buyButtonText1);
                m_buyButtonText1.text = "0";
            }
            m_cafeSpecialTitleText = m_rootObj.transform.FindChild("MIDDLE_CENTER/Popup/popup/text").GetComponent<TMPro.TextMeshPro>();
            if (null != m_cafeSpecialTitleText)
            {
                m_tmpList.Add(m_cafeSpecialTitleText);
                m_cafeSpecialTitleText.text = Translator.Translate(Translator.WordType.INTERACTION9);
            }
            m_levelUpText = m_rootObj.transform.FindChild("MIDDLE_CENTER/Popup/popup/lvltext").GetComponent<TMPro.TextMeshPro>();
            if (null != m_levelUpText)
            {
                m_tmpList.Add(m_levelUpText);
                m_levelUpText.text = Translator.Translate(Translator.WordType.EXTRA101);
            }
            m_feedSpecialText = m_rootObj.transform.FindChild("MIDDLE_CENTER/Popup/popup/buyTextGroup/buyText").GetComponent<TMPro.TextMeshPro>();
            if (null != m_feedSpecialText)
            {
                m_tmpList.Add(m_feedSpecialText);
                m_feedSpecialText.text = Translator.Translate(Translator.WordType.EXTRA102);
            }
            m_instantlyGivesText = m_rootObj.transform.FindChild("MIDDLE_CENTER/Popup/popup/buyTextGroup/buyText1").GetComponent<TMPro.TextMeshPro>();
            if (null != m_instantlyGivesText)
            {
                m_tmpList.Add(m_instantlyGivesText);
                m_instantlyGivesText.text = "\n" + Translator.Translate(Translator.WordType.EXTRA103);
            }
            m_cancelButtonText = m_rootObj.transform.FindChild("MIDDLE_CENTER/Popup/cancel button/text").GetComponent<TMPro.TextMeshPro>();
            if (null != m_cancelButtonText)
            {
                m_tmpList.Add(m_cancelButtonText);
                m_cancelButtonText.text = Translator.Translate(Translator.WordType.CANCEL);
            }
            m_cancelButtonText1 = m_rootObj.transform.FindChild("MIDDLE_CENTER/Popup/cancel button/text/text").GetComponent<TMPro.TextMeshPro>();
            if (null != m_cancelButtonText1)
            {
                m_tmpList.Add(m_cancelButtonText1);
                m_cancelButtonText1.text = Translator.Translate(Translator.WordType.CANCEL);
            }
            m_priceButtonText = m_rootObj.transform.FindChild("MIDDLE_CENTER/Popup/buy button/text").GetComponent<TMPro.TextMeshPro>();
            if (null != m_priceButtonText)
            {
                m_tmpList.Add(m_priceButtonText);
                // Fixed label matching the 80-gem check and charge in _OnPressBuy.
                m_priceButtonText.text = "80";
            }
            m_priceButtonText1 = m_rootObj.transform.FindChild("MIDDLE_CENTER/Popup/buy button/text/text").GetComponent<TMPro.TextMeshPro>();
            if (null != m_priceButtonText1)
            {
                m_tmpList.Add(m_priceButtonText1);
                m_priceButtonText1.text = "80";
            }
            m_cafeSpecialTitleText2 = m_rootObj.transform.FindChild("MIDDLE_CENTER/Info Popup/popup/text/text").GetComponent<TMPro.TextMeshPro>();
            if (null != m_cafeSpecialTitleText2)
            {
                m_tmpList.Add(m_cafeSpecialTitleText2);
                m_cafeSpecialTitleText2.text = Translator.Translate(Translator.WordType.INTERACTION9);
            }
            m_buyCafeSpecialText = m_rootObj.transform.FindChild("MIDDLE_CENTER/Info Popup/popup/label").GetComponent<TMPro.TextMeshPro>();
            if (null != m_buyCafeSpecialText)
            {
                m_tmpList.Add(m_buyCafeSpecialText);
                m_buyCafeSpecialText.text = Translator.Translate(Translator.WordType.BUY) + " " + Translator.Translate(Translator.WordType.CAFE) + " " + Translator.Translate(Translator.WordType.SPECIAL) + "?";
            }
            m_okButtonText5 = m_rootObj.transform.FindChild("MIDDLE_CENTER/Info Popup/ok button/text").GetComponent<TMPro.TextMeshPro>();
            if (null != m_okButtonText5)
            {
                m_tmpList.Add(m_okButtonText5);
                m_okButtonText5.text = Translator.Translate(Translator.WordType.OK);
            }
            m_okButtonText6 = m_rootObj.transform.FindChild("MIDDLE_CENTER/Info Popup/ok button/text/text").GetComponent<TMPro.TextMeshPro>();
            if (null != m_okButtonText6)
            {
                m_tmpList.Add(m_okButtonText6);
                m_okButtonText6.text = Translator.Translate(Translator.WordType.OK);
            }
            m_tutorialCompleteText = m_rootObj.transform.FindChild("MIDDLE_CENTER/Complete/popup/text").GetComponent<TMPro.TextMeshPro>();
            if (null != m_tutorialCompleteText)
            {
                m_tmpList.Add(m_tutorialCompleteText);
                m_tutorialCompleteText.text = Translator.Translate(Translator.WordType.INTERACTION10);
            }
            m_goodJobText = m_rootObj.transform.FindChild("MIDDLE_CENTER/Complete/popup/label").GetComponent<TMPro.TextMeshPro>();
            if (null != m_goodJobText)
            {
                m_tmpList.Add(m_goodJobText);
                m_goodJobText.text = Translator.Translate(Translator.WordType.INTERACTION11) + "\n\n" + Translator.Translate(Translator.WordType.INTERACTION12);
            }
            m_checkOutText = m_rootObj.transform.FindChild("MIDDLE_CENTER/Complete/continue button/text").GetComponent<TMPro.TextMeshPro>();
            if (null != m_checkOutText)
            {
                m_tmpList.Add(m_checkOutText);
                m_checkOutText.text = Translator.Translate(Translator.WordType.INTERACTION13);
            }
            m_checkOutText2 = m_rootObj.transform.FindChild("MIDDLE_CENTER/Complete/continue button/text/text").GetComponent<TMPro.TextMeshPro>();
            if (null != m_checkOutText2)
            {
                m_tmpList.Add(m_checkOutText2);
                m_checkOutText2.text = Translator.Translate(Translator.WordType.INTERACTION13);
            }
            m_senpaiInteractionLevelText = m_rootObj.transform.FindChild("MIDDLE_CENTER/SenpaiInteractionInfo/popup/text/text").GetComponent<TMPro.TextMeshPro>();
            if (null != m_senpaiInteractionLevelText)
            {
                m_tmpList.Add(m_senpaiInteractionLevelText);
                m_senpaiInteractionLevelText.text = Translator.Translate(Translator.WordType.EXTRA104);
            }
            m_playTheLoveInteractionText = m_rootObj.transform.FindChild("MIDDLE_CENTER/SenpaiInteractionInfo/popup/page1/labelA").GetComponent<TMPro.TextMeshPro>();
            if (null != m_playTheLoveInteractionText)
            {
                m_tmpList.Add(m_playTheLoveInteractionText);
                m_playTheLoveInteractionText.text = Translator.Translate(Translator.WordType.EXTRA105) + "\n" + Translator.Translate(Translator.WordType.EXTRA106) + "\n" + Translator.Translate(Translator.WordType.EXTRA107);
            }
            m_reachLevel8Text = m_rootObj.transform.FindChild("MIDDLE_CENTER/SenpaiInteractionInfo/popup/page2/labelB").GetComponent<TMPro.TextMeshPro>();
            if (null != m_reachLevel8Text)
            {
                m_tmpList.Add(m_reachLevel8Text);
                m_reachLevel8Text.text = Translator.Translate(Translator.WordType.EXTRA108);
            }
            m_senpaiListLoveTabText = m_rootObj.transform.FindChild("MIDDLE_CENTER/SenpaiInteractionInfo/popup/page2/labelButton").GetComponent<TMPro.TextMeshPro>();
            if (null != m_senpaiListLoveTabText)
            {
                m_tmpList.Add(m_senpaiListLoveTabText);
            }
            m_okButtonText7 = m_rootObj.transform.FindChild("MIDDLE_CENTER/SenpaiInteractionInfo/ok button/text").GetComponent<TMPro.TextMeshPro>();
            if (null != m_okButtonText7)
            {
                m_tmpList.Add(m_okButtonText7);
                m_okButtonText7.text = Translator.Translate(Translator.WordType.OK);
            }
            m_okButtonText8 = m_rootObj.transform.FindChild("MIDDLE_CENTER/SenpaiInteractionInfo/ok button/text/text").GetComponent<TMPro.TextMeshPro>();
            if (null != m_okButtonText8)
            {
                m_tmpList.Add(m_okButtonText8);
                m_okButtonText8.text = Translator.Translate(Translator.WordType.OK);
            }
            m_tapToContinueText = m_rootObj.transform.FindChild("LOWER_CENTER/text_space/continue").GetComponent<TMPro.TextMeshPro>();
            if (null != m_tapToContinueText)
            {
                m_tmpList.Add(m_tapToContinueText);
                m_tapToContinueText.text = Translator.Translate(Translator.WordType.SCHOOLFEST6);
            }
            m_textSpaceText = m_rootObj.transform.FindChild("LOWER_CENTER/text_space/text").GetComponent<TMPro.TextMeshPro>();
            if (null != m_textSpaceText)
            {
                m_tmpList.Add(m_textSpaceText);
                // Placeholder text. The character's lines are later set through a UIText wrapper
                // on this same text object.
                m_textSpaceText.text = "[insert senpai text]";
            }
            m_gemText = m_rootObj.transform.FindChild("LOWER_LEFT/gem/text").GetComponent<TMPro.TextMeshPro>();
            if (null != m_gemText)
            {
                m_tmpList.Add(m_gemText);
                // Placeholder. The buy popups replace it with the gem and coin balances, each
                // clamped to its GameParam maximum.
                m_gemText.text = "9999999";

            }
            m_coinText = m_rootObj.transform.FindChild("LOWER_LEFT/coin/text").GetComponent<TMPro.TextMeshPro>();
            if (null != m_coinText)
            {
                m_tmpList.Add(m_coinText);
                m_coinText.text = "9999999";

            }
            m_feedText = m_rootObj.transform.FindChild("UPPER_RIGHT/buttons/buy button/text").GetComponent<TMPro.TextMeshPro>();
            if (null != m_feedText)
            {
                m_tmpList.Add(m_feedText);
                m_feedText.text = Translator.Translate(Translator.WordType.INTERACTION7);
            }
            m_makeDokiDokiText = m_rootObj.transform.FindChild("UPPER_CENTER/MakeDokiDokiTMP").GetComponent<TMPro.TextMeshPro>();
            if (null != m_makeDokiDokiText)
            {
                m_tmpList.Add(m_makeDokiDokiText);
                m_makeDokiDokiText.text = Translator.Translate(Translator.WordType.INTERACTION1);
            }
            m_currentLevelText = m_rootObj.transform.FindChild("UPPER_CENTER/header/level/text").GetComponent<TMPro.TextMeshPro>();
            if (null != m_currentLevelText)
            {
                m_tmpList.Add(m_currentLevelText);

                // (number1) and (number2) are placeholders in the translated template: the level
                // shown is filled hearts + 1, and the maximum is 8. _UpdateLevelCount rewrites the
                // label with the real count right after the text setup.
                m_currentLevelText.text = Translator.Translate(Translator.WordType.EXTRA58).Replace("(number1)", "1").Replace("(number2)", "8");
            }
            m_maxLevelText = m_rootObj.transform.FindChild("UPPER_CENTER/headerLoveMode/level/text").GetComponent<TMPro.TextMeshPro>();
            if (null != m_maxLevelText)
            {
                m_tmpList.Add(m_maxLevelText);

                m_maxLevelText.text = Translator.Translate(Translator.WordType.EXTRA109);
            }
            m_blushText = m_rootObj.transform.FindChild("UPPER_CENTER/BlushTMP").GetComponent<TMPro.TextMeshPro>();
            if (null != m_blushText)
            {
                m_tmpList.Add(m_blushText);
                m_blushText.text = Translator.Translate(Translator.WordType.INTERACTION2);
            }
            m_superLoveModeText1 = m_rootObj.transform.FindChild("MIDDLE_CENTER/text_root/SuperLoveModeTMP/headerIcon/text").GetComponent<TMPro.TextMeshPro>();
            if (null != m_superLoveModeText1)
            {
                m_tmpList.Add(m_superLoveModeText1);
                m_superLoveModeText1.text = Translator.Translate(Translator.WordType.EXTRA135);
            }
            m_superLoveModeText2 = m_rootObj.transform.FindChild("MIDDLE_CENTER/SuperLoveMode").GetComponent<TMPro.TextMeshPro>();
            if (null != m_superLoveModeText2)
            {
                m_tmpList.Add(m_superLoveModeText2);
                m_superLoveModeText2.text = Translator.Translate(Translator.WordType.EXTRA135);
            }
            m_superLoveModeText3 = m_rootObj.transform.FindChild("UPPER_CENTER/headerLoveMode/headerIcon/text").GetComponent<TMPro.TextMeshPro>();
            if (null != m_superLoveModeText3)
            {
                m_tmpList.Add(m_superLoveModeText3);
                m_superLoveModeText3.text = Translator.Translate(Translator.WordType.EXTRA135);
            }

            // _UpdateLevelCount reads m_filledHearts, so the heart count is assigned first.
            // m_heartBarFilled then gets the segments of the unfinished heart.
            m_filledHearts = heartBarFilled;
            _UpdateLevelCount();

            m_heartBarFilled = (heartBarTotal % 3);

            Transform heartsRoot = m_rootObj.transform.FindChild("MIDDLE_CENTER/hearts_root");
            // Each heart gets a UIButton with no press callback and a sprite swap to its own
            // graphic. Hearts respond to rubbing through _UpdateInput, not to presses, and all
            // buttons stay disabled until _PickRandomHeart enables the chosen one.
            for (int i = 0; i < heartsRoot.childCount; i++)
            {
                m_heartsToTap.Add(heartsRoot.GetChild(i));
                UIButton tempHeartButton = UILib.AddDefaultButton(heartsRoot.GetChild(i), null);
                SVGImporter.SVGRenderer heartSVG = heartsRoot.GetChild(i).GetComponent<SVGImporter.SVGRenderer>();
                if (heartSVG != null)
                {
                    tempHeartButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, heartSVG.vectorGraphics, null);
                }
                m_heartsButtons.Add(tempHeartButton);
            }

            Transform heartRaysRoot = m_rootObj.transform.FindChild("MIDDLE_CENTER/heartray_root");
            for (int i = 0; i < heartRaysRoot.childCount; i++)
            {
                m_heartRays.Add(heartRaysRoot.GetChild(i));
            }

            for (int i = 0; i < m_heartsButtons.Count; i++)
            {
                m_heartsButtons[i].IsEnabled = false;
            }

            m_fingerGuide = m_rootObj.transform.FindChild("MIDDLE_CENTER/fingerGuide");
            m_barMoving = m_rootObj.transform.FindChild("UPPER_CENTER/header/bar/bar_inner_moving");
            // Target for an empty bar: the end of the first 25-point segment.
            m_barChargeTarget = 25;

            // Resumes a partly filled heart. With 1 or 2 saved segments, charge starts at segments
            // * 25 and the target is the next multiple of 25; 2 segments give 50 and 75. The
            // moving bar's prefab x scale is reduced by segments/3 and, for 2, forced to 0.3, the
            // same limit _OnRubbingHearts keeps while charging. Seven or more hearts skip this,
            // because love mode uses its own bar.
            if (m_heartBarFilled > 0 && m_heartBarFilled < 3 && heartBarFilled < 7)
            {
                m_barChargeCurrent = m_heartBarFilled * 25;
                m_barChargeTarget = (m_heartBarFilled + 1) * 25;

                UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("UPPER_CENTER/header/bar/bar_inner"), false);

                float part = (float)m_heartBarFilled;

                m_barMoving.localScale = new Vector3(m_barMoving.localScale.x - (m_barMoving.localScale.x * (part / 3)), 1.015f, 1);
                if (m_heartBarFilled == 2)
                {
                    m_barMoving.localScale = new Vector3(0.3f, 1.015f, 1f);
                }
            }
            m_cover = m_rootObj.transform.FindChild("cover");
            m_okButton = m_rootObj.transform.FindChild("MIDDLE_CENTER/buttons/ok");
            m_okButtonPressed = m_rootObj.transform.FindChild("MIDDLE_CENTER/buttons/ok_pressed");
            // Only ok_pressed gets a button. Hovering hides the plain ok sprite and leaving shows
            // it again; the love-mode explanation sets ok above ok_pressed (1010 against 1005), so
            // the pressed graphic is what shows while the finger is on it.
            UIButton tempButton = UILib.AddDefaultButton(m_okButtonPressed, _OnPressOk);
            tempButton.HoverOverDeleg = _OnHoverOk;
            tempButton.HoverOffDeleg = _OnOffOk;
            m_heartsSparkles = m_rootObj.transform.FindChild("MIDDLE_CENTER/heartsSparkles");
            m_buyButton = m_rootObj.transform.FindChild("UPPER_RIGHT/buttons/buy button");
            UIButton tempButton2 = UILib.AddDefaultButton(m_buyButton, _OnPressBuy);
            // Pressed sprite for the header buy button, loaded from Resources by path.
            SVGImporter.SVGAsset svga = (Resources.Load("Source/UI/General/btn_wooden_square_pressed") as SVGImporter.SVGAsset);
            tempButton2.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, svga);

            m_buyPopup = m_rootObj.transform.FindChild("MIDDLE_CENTER/Popup");
            // The popup is positioned for the screen and its background is stretched to the screen
            // and centred at the world origin, so it covers everything behind the popup.
            UILib.AutoPositionOnScreen(m_buyPopup);
            UtilityLib.SetLossyScale(m_buyPopup.transform.FindChild("bg"), new Vector3(Screen.width, Screen.height, 1));
            m_buyPopup.transform.FindChild("bg").position = Vector3.zero;

            m_infoButton = UILib.AddDefaultButton(m_buyPopup.FindChild("info button"), _OnCakeInfoPress);

            m_infoPopup = m_rootObj.transform.FindChild("MIDDLE_CENTER/Info Popup");
            UILib.AddDefaultButton(m_infoPopup.FindChild("ok button"), _OnPressInfoOK);
            UtilityLib.SetLossyScale(m_infoPopup.transform.FindChild("bg"), new Vector3(Screen.width, Screen.height, 1));
            m_infoPopup.transform.FindChild("bg").position = Vector3.zero;
            UtilityLib.SafeSetActive(m_infoPopup, false);

            m_buyTextGroup = m_rootObj.transform.FindChild("MIDDLE_CENTER/Popup/popup/buyTextGroup");
            Transform tempBuyTextTrans = m_buyTextGroup.FindChild("buyText");
            if (tempBuyTextTrans != null)
            {
                m_buyTextTMP = tempBuyTextTrans.GetComponent<TMPro.TextMeshPro>();
                m_tmpList.Add(m_buyTextTMP);
                // Replaces the text given earlier to the same buyText object with a three-line
                // description whose middle line is wrapped in red rich-text tags.
                UtilityLib.ChangeText(m_buyTextTMP, Translator.Translate(Translator.WordType.EXTRA102) + "\n <color=red>" + Translator.Translate(Translator.WordType.EXTRA103) + "</color> \n" + Translator.Translate(Translator.WordType.EXTRA104));
            }

            m_cakeRoot = m_rootObj.transform.FindChild("MIDDLE_CENTER/cake");
            // The cake's button and m_cakeToDrag are the same transform, MIDDLE_CENTER/cake/cake.
            // Its world position is recorded as the return point, and its hover callback is what
            // starts a drag.
            m_cakeButton = UILib.AddDefaultButton(m_cakeRoot.FindChild("cake"), _OnCakePress);
            m_cakeButtonInitPos = m_cakeButton.transform.position;
            m_cakeButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, m_cakeButton.transform.GetComponent<SVGImporter.SVGRenderer>().vectorGraphics, null);
            m_cakeButton.HoverOverDeleg = _OnCakeOver;
            m_cakeButton.HoverOffDeleg = _OnCakeOff;
            m_cakeToDrag = m_rootObj.transform.FindChild("MIDDLE_CENTER/cake/cake");
            m_cakeAlpha = m_rootObj.transform.FindChild("MIDDLE_CENTER/cake/cake_alpha");

            m_tutorialComplete = m_rootObj.transform.FindChild("MIDDLE_CENTER/Complete");
            // The tutorial's continue button hands off to SenpaiScene with isTutorial true.
            UILib.AddDefaultButton(m_tutorialComplete.FindChild("continue button"), () =>
            {
                _OnContinuePress(true);
            });

            m_backButton = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
            UIButton backButton = UILib.AddDefaultButton(m_backButton, _OnPressBack);
            backButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BackButtonPress));

            m_explosionRoot = m_rootObj.transform.FindChild("MIDDLE_CENTER/explosion");
            m_explosion2Root = m_rootObj.transform.FindChild("MIDDLE_CENTER/explosion2");

            m_whiteCover = m_rootObj.transform.FindChild("whiteCover").GetComponent<SpriteRenderer>();
            m_textSpace = m_rootObj.transform.FindChild("LOWER_CENTER/text_space");
            m_superLoveMode = m_rootObj.transform.FindChild("MIDDLE_CENTER/SuperLoveMode");
            m_headerLoveMode = m_rootObj.transform.FindChild("UPPER_CENTER/headerLoveMode");
            m_barMovingLoveMode = m_headerLoveMode.transform.FindChild("bar/bar_inner_moving");
            // Pool of trail hearts used while rubbing on a completed day and in love mode.
            m_heartsForRubbing = m_rootObj.transform.FindChild("STORAGE/Hearts");
        }

        if (GameManager.Instance == null)
        {
            UtilityLib.CreateManager<GameManager>(this);
        }

        if (CharacterManager.Instance == null)
        {
            UtilityLib.CreateManager<CharacterManager>(this);
        }

        // Outfit prefab: the first entry of the character's outfit list, or the character's
        // current prefab ID when an event outfit is worn.
        PrefabID currIDOutfit = CharacterManager.Instance.GetCharacterFromIndex(m_senpaiIndex).CharacterOutfitList[0];

        if (m_charClass.CurrentBody.IsTanabataOutfit || m_charClass.CurrentBody.IsWinterConfessionOutfit)
        {
            currIDOutfit = CharacterManager.Instance.GetCharacterFromIndex(m_senpaiIndex).GetCharacterPrefabID();
        }

        GameObject senpaiObj = ResourceLoader.GetResource(currIDOutfit, true);
        senpaiObj.transform.parent = m_rootObj.transform.FindChild("LOWER_CENTER/senpai_spot");
        senpaiObj.transform.localScale = new Vector3(1.3f, 1.3f, 1f);
        // Animator speed 0 holds the character still, so the head rotation during eating comes
        // only from the AnimationLib ping-pong.
        senpaiObj.GetComponent<Animator>().speed = 0f;
        m_senpaiTransform = senpaiObj.transform;

        // The first head gear entry is used, except that three character types take the second
        // entry of the same list.
        SVGAssetID currIDHeadGear = CharacterManager.Instance.GetCharacterFromIndex(m_senpaiIndex).CharacterHeadGearList[0][0];

        if (m_senpaiIndex == (int)HEROINE_TYPE.DELINQUENT || m_senpaiIndex == (int)HEROINE_TYPE.HORNY_GOAT || m_senpaiIndex == (int)HEROINE_TYPE.CRAMMER)
        {
            currIDHeadGear = CharacterManager.Instance.GetCharacterFromIndex(m_senpaiIndex).CharacterHeadGearList[0][1];
        }

        m_senpaiTransform.transform.FindChild("torso/head").GetComponent<SVGImporter.SVGRenderer>().vectorGraphics = ResourceLoader.GetResource(currIDHeadGear);

        // NOTE: Hand layers may have to be fixed as well. 
        _FixSenpaiLayering(senpaiObj);

        // The glow is looked up once and hidden until a buy callback places it above the head.
        if (m_headGlow == null)
        {
            m_headGlow = m_rootObj.transform.FindChild("LOWER_CENTER/senpai_spot/glow");
            UtilityLib.SafeSetActive(m_headGlow, false);
        }

        // Both the first tutorial and its replay start at TUTORIAL_START with a random heart, the
        // finger guide and the rubbing caption, and with no back button.
        if (b_isTutorial || b_isReplayTutorial)
        {
            m_state = InteractionsScene.State.TUTORIAL_START;

            // Random.Range with int arguments excludes the upper bound, so this asks for 0 to 11.
            _PickRandomHeart(UnityEngine.Random.Range(0, 12));

            UtilityLib.SafeSetActive(m_fingerGuide, true);
            UtilityLib.SafeSetActive(m_makeDokiTextObj, true);
            UtilityLib.SafeSetActive(m_backButton, false);
        }

        // Non-tutorial start. With seven or more hearts, love mode begins directly, or for the
        // winter confession outfit control passes to ConfessionScene. Otherwise the tapping
        // minigame starts in one of three setups: a completed day, an old visit, or a playable
        // visit.
        if (!b_isTutorial)
        {
            if (m_filledHearts >= 7)
            {

                // Exits this scene (and the one below when entered from the game scene), then
                // opens ConfessionScene as a child with the character index.
                if (b_isConfessionOutfit)
                {
                    SceneManager.Instance.ExitCurrentScene();
					if(m_isFromGameScene)
						SceneManager.Instance.ExitCurrentScene();

                    GameParam.WillCloseMenu = true;
                    SceneManager.Instance.SetCurrentSceneChild<ConfessionScene>(new object[] { m_senpaiIndex });

                }
                else{
                    // Entering love mode directly: the bar is cleared, the love header replaces
                    // the normal one, and the character is hidden in favour of the love-mode
                    // picture, skipping LOVEMODE_INTRO.
                    m_heartBarFilled = 0;
                    m_barChargeCurrent = 0f;

                    UtilityLib.SafeSetActive(m_headerLoveMode, true);
                    UtilityLib.SafeSetActive(m_heartHeader, false);
                    UtilityLib.SafeSetActive(m_senpaiTransform.gameObject, false);

                    // Raises the first coloured segment of the love bar's sorting order to 891.
                    m_headerLoveMode.FindChild("bar/colored_bars/0").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 891;
                    _SwitchFace(0, false, false);
                    if (b_isTanabataOutfit)
                    {
                        _AddSenpaiTanabataCG();
                    }
                    else
                    {
                        _AddSenpaiCG();
                    }

                    if (!b_loveModeTutorialDone)
                        UtilityLib.SafeSetActive(m_fingerGuide, true);

                    m_state = State.LOVEMODE_RUBBING;
                }
            }
            else
            {
                m_state = State.MINIGAME_TAPPING;
                // revisited
                if (b_hasCompletedHeartForToday || (heartBarTotal > 20))
                {
                    // Today's heart already done (or a stored total above 20). The screen shows
                    // the completed look: sparkles, smile with blush, bar_inner hidden, moving bar
                    // at 0 and the filled bubble. No heart is picked, so only the rubbing trail
                    // and expression changes react to touch.
                    UtilityLib.SafeSetActive(m_heartsSparkles, true);
                    UtilityLib.SafeSetActive(m_heartHeader, true);

                    if (!senpaiHasCafeSpecial)
                        UtilityLib.SafeSetActive(m_buyButton, true);

                    AnimationLib.AddSparkleAnimations(m_heartsSparkles.gameObject, 2f, 2.5f);
                    _SwitchFace(1, true, true);

                    UtilityLib.SafeSetActive(m_activeHeartToTap, false);
                    UtilityLib.SafeSetActive(m_activeHeartRay, false);

                    m_barMoving.localScale = new Vector3(0, 1.015f, 1f);
                    UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("UPPER_CENTER/header/bar/bar_inner"), false);
                    UtilityLib.SafeSetActive(m_heartHeader.transform.FindChild("bar/bubble/filled"), true);
                    m_blushCountdown = 2f;
                }
                else if (!b_canPlayBecauseNewVisit)
                {
                    // No new visit since the last session. The smiling idle screen is shown, but
                    // no heart is picked, so nothing can be charged; the cafe special can still be
                    // bought if it has not been.
                    UtilityLib.SafeSetActive(m_heartsSparkles, true);
                    AnimationLib.AddSparkleAnimations(m_heartsSparkles.gameObject, 2f, 2.5f);
                    _SwitchFace(1, true, true);
                    UtilityLib.SafeSetActive(m_activeHeartToTap, false);
                    UtilityLib.SafeSetActive(m_activeHeartRay, false);
                    UtilityLib.SafeSetActive(m_heartHeader, true);

                    if (!senpaiHasCafeSpecial)
                        UtilityLib.SafeSetActive(m_buyButton, true);
                }
                else
                {
                    // Playable visit. The first Tanabata visit opens the costume popup first, and
                    // a heart is picked straight away but only reacts once the popup is closed.
                    if (b_isFirstTimeTanabata)
                    {
                        UtilityLib.SafeSetActive(m_costumePopup, true);
                        UtilityLib.SafeSetActive(m_costumeCover, true);
                        m_costumeOKButton.IsEnabled = true;
                    }
                    UtilityLib.SafeSetActive(m_heartHeader, true);

                    if (!senpaiHasCafeSpecial)
                        UtilityLib.SafeSetActive(m_buyButton, true);

                    _PickRandomHeart(UnityEngine.Random.Range(0, 12)); // start tapping
                }
            }
        }

        // Header info button that opens the two-page interaction info popup.
        Transform infoButton = m_rootObj.transform.FindChild("UPPER_CENTER/header/bar/infoButton");
        if (infoButton != null)
        {
            m_senpaiIIButton = UILib.AddDefaultButton(infoButton, _ShowInteractionInfoPopUp);
        }
        m_senpaiIIFrame = m_rootObj.transform.FindChild("MIDDLE_CENTER/SenpaiInteractionInfo");

        if (m_senpaiIIFrame != null)
        {
            m_senpaiIIOKButton = m_senpaiIIFrame.FindChild("ok button");
            UIButton iiBasedOKButton = UILib.AddDefaultButton(m_senpaiIIOKButton, _SenpaiIIOKButton);
            if (iiBasedOKButton != null)
            {
                iiBasedOKButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));
            }

            m_senpaiIIpage1 = m_senpaiIIFrame.FindChild("popup/page1");
            m_senpaiIIpage2 = m_senpaiIIFrame.FindChild("popup/page2");

            Transform senpaiListButton = m_senpaiIIFrame.FindChild("popup/page2/labelButton");
            if (senpaiListButton != null)
            {
                UILib.AddDefaultButton(senpaiListButton, _ProceedToSenpaiPage);
            }
            Transform iconA = m_senpaiIIFrame.FindChild("popup/page2/iconA");
            if (iconA != null)
            {
                UILib.AddDefaultButton(iconA, _ProceedToSenpaiPage);
            }
            Transform iconB = m_senpaiIIFrame.FindChild("popup/page2/iconB");
            if (iconB != null)
            {
                UILib.AddDefaultButton(iconB, _ProceedToSenpaiPage);
            }

            // The popup always opens on page 1; the frame itself starts hidden.
            UtilityLib.SafeSetActive(m_senpaiIIpage1, true);
            UtilityLib.SafeSetActive(m_senpaiIIpage2, false);
            UtilityLib.SafeSetActive(m_senpaiIIFrame, false);
        }
        // The info button is hidden during the first tutorial and whenever love mode is entered at
        // start-up.
        if (b_isTutorial || m_filledHearts >= 7)
        {
            UtilityLib.SafeSetActive(m_senpaiIIButton.transform, false);
        }

        if (TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE)
        {
            TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
        }

        // Set after all the setup above, so _HasInitializeScene only reports ready once this point
        // is reached.
        m_instance = this;

        // The game scene's root is hidden while this scene is up; _DisposeScene shows it again.
        if (GameScene.Instance != null)
            GameScene.Instance.Root.SetActive(false);

        // GameParam.WillReset is held false while this scene is open and set back to true in
        // _DisposeScene.
        GameParam.WillReset = false;
        TransitionAnimationManager.SetLoadingPopupActive(false);
    }

    /// <summary>
    /// Per-frame driver. While the interaction info popup is open the whole update is skipped,
    /// freezing timers and input. Otherwise the state's handlers run first, then the shared bursts,
    /// input, finger guide and throbs. The costume-popup case of MINIGAME_TAPPING and the buy-popup
    /// case of MINIGAME_CAKEDRAG return early and skip those shared calls as well.
    /// </summary>
    protected override void _UpdateScene(float dt)
    {
        if (m_senpaiIIFrame != null && m_senpaiIIFrame.gameObject.activeSelf)
        {
            return;
        }
        switch (m_state)
        {
            case InteractionsScene.State.TUTORIAL_START:
                // Tutorial rubbing. The bar blinks while empty and the ray pulses; the rubbing
                // itself arrives through _UpdateInput below.
                _LightDarkFlash(dt);
                _AdjustSenpaiPosition();
                _HeartRaysAnimation(dt);
                break;
            case InteractionsScene.State.TUTORIAL_TAPPING:
                break;
            case InteractionsScene.State.TUTORIAL_EXPLODE:
                break;
            case InteractionsScene.State.TUTORIAL_BLUSH:

                _BlushCountdown(dt);
                break;
            case InteractionsScene.State.TUTORIAL_REVISIT:
                _FuschiaFlash(dt);
                break;
            case InteractionsScene.State.TUTORIAL_HEARTS:
                _FillHearts(dt);
                break;
            case InteractionsScene.State.TUTORIAL_HEARTBAR:
                _HeaderTutorial(dt);
                break;
            case InteractionsScene.State.TUTORIAL_CAFESPECIAL:
                _BuyTutorial(dt);
                break;
            case InteractionsScene.State.TUTORIAL_CAFEBUY:
                _CakeTutorial(dt);
                // In the tutorial cake step the guide copy loops continuously, while _CakeDrag and
                // _CheckCakePosition handle the actual drag and eating.
                _CakeDrag(dt);
                _CheckCakePosition(dt);
                break;
            case InteractionsScene.State.TUTORIAL_EATINGDONE:
                _EatingDone(dt);
                break;
            case InteractionsScene.State.TUTORIAL_FINISH:
                _StarAnimation(dt);
                break;

            case InteractionsScene.State.MINIGAME_TAPPING:
                // While the first-time costume popup is open, only its star animation runs; rays,
                // exit checks and input wait for its OK press.
                if (m_costumePopup.gameObject.activeSelf)
                {
                    _StarRootAnimation(dt);
                    return;
                }
                _AdjustSenpaiPosition();
                _HeartRaysAnimation(dt);
                _CheckExitScene();
                // The buy button is switched back on whenever it is found hidden in this state.
                // This undoes the hiding done when a segment filled or a cake was eaten, once the
                // flow returns here.
                if (m_buyButton != null)
                {
                    if (!m_buyButton.gameObject.activeSelf)
                        UtilityLib.SafeSetActive(m_buyButton, true);
                }
                // On a day already completed, touching leaves rubbing trails. Every 1 to 2.5
                // seconds of held touch a random expression is picked: 0 neutral, 1 smile, 2 pout,
                // 3 gasp, all but neutral with blush and sound graphic. The timer only runs down
                // while a finger is down.
                if (b_hasCompletedHeartForToday)
                {
                    // change faces
                    _RubbingEffects(dt);
                    if (TapHandler.TouchCount > 0)
                    {
                        if (m_changeFaceTimer > 0)
                        {
                            m_changeFaceTimer -= dt;
                        }
                        else
                        {
                            switch (UnityEngine.Random.Range(0, 4))
                            {
                                case 0:
                                    _SwitchFace(0, true, false);
                                    break;
                                case 1:
                                    _SwitchFace(1, true, true);
                                    break;
                                case 2:
                                    _SwitchFace(2, true, true);
                                    break;
                                case 3:
                                    _SwitchFace(3, true, true);
                                    break;
                            }
                            m_changeFaceTimer = UnityEngine.Random.Range(1f, 2.5f);
                        }
                    }

                }
                break;
            case InteractionsScene.State.MINIGAME_BLUSH:

                _BlushCountdown(dt);
                break;
            case InteractionsScene.State.MINIGAME_CAKEDRAG:
                // While the priced popup is still open, the cake cannot be dragged or eaten.
                if (m_buyPopup!=null&&m_buyPopup.gameObject.activeSelf)
                {
                    return;
                }
                _CakeDrag(dt);
                _CheckCakePosition(dt);
                break;
            case InteractionsScene.State.MINIGAME_EATINGDONE:
                _EatingDone(dt);
                break;
            case InteractionsScene.State.LOVEMODE_INTRO:
                _Transformation(dt);
                break;
            case InteractionsScene.State.LOVEMODE_RUBBING:
                _RubbingTutorial(dt);
                _RubbingAnimations(dt);
                _RubbingEffects(dt);
                break;
            case InteractionsScene.State.LOVEMODE_TEXT:
                break;
            default:
                break;
        }

        // Shared per-frame work for every state that reaches this point. Each helper checks its
        // own active flags or timers, so in most states it does nothing.
        _ExplosionAnimation(dt);
        _ExplosionAnimation2(dt);
        _UpdateInput(dt);
        _ShowFingerGuide(dt);
        _LevelThrob(dt);
        _HeartThrob(dt);

    }

    protected override void _PauseScene()
    {

    }

    /// <summary>
    /// Runs when a child scene returns. If the tutorial handed off to SenpaiScene, the root hidden
    /// by the continue callback is shown again, _OnTutorialFinish leaves this scene, and the flag
    /// is cleared.
    /// </summary>
    protected override void _UnpauseScene()
    {
        UIManager.IsActive = true;

        if (b_isTutorialEnd)
        {
            Root.SetActive(true);
            _OnTutorialFinish();
            b_isTutorialEnd = false;

            if (TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE)
            {
                TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
            }
        }
    }

    /// <summary>
    /// Reverses what _InitializeScene did to the game scene: its root is shown again and
    /// GameParam.WillReset goes back to true.
    /// </summary>
    protected override void _DisposeScene()
    {
        if (GameScene.Instance != null)
            GameScene.Instance.Root.SetActive(true);

        GameParam.WillReset = true;
    }

    /// <summary>
    /// While the bar is empty, the light and dark flashes alternate every 0.5 seconds: when the
    /// timer runs out, whichever flash is off is switched on and the other off. As soon as there is
    /// any charge, both are hidden. m_flashTimer is shared with _FuschiaFlash, which runs in a
    /// later tutorial state.
    /// </summary>
    private void _LightDarkFlash(float dt)
    {
        if (m_barChargeCurrent == 0f)
        {
            if (!m_lightFlash.gameObject.activeSelf && m_flashTimer <= 0f)
            {
                UtilityLib.SafeSetActive(m_lightFlash, true);
                UtilityLib.SafeSetActive(m_darkFlash, false);
                m_flashTimer = 0.5f;
            }
            else if (!m_darkFlash.gameObject.activeSelf && m_flashTimer <= 0f)
            {
                UtilityLib.SafeSetActive(m_lightFlash, false);
                UtilityLib.SafeSetActive(m_darkFlash, true);
                m_flashTimer = 0.5f;
            }
        }
        else
        {
            UtilityLib.SafeSetActive(m_darkFlash, false);
            UtilityLib.SafeSetActive(m_lightFlash, false);
        }

        if (m_flashTimer > 0f)
        {
            m_flashTimer -= dt;
        }
    }

    /// <summary>
    /// The same 0.5-second alternation for the two fuschia flashes on the revisit screen, with no
    /// stop condition of its own; _OnPressOk hides both when leaving TUTORIAL_REVISIT.
    /// </summary>
    private void _FuschiaFlash(float dt)
    {
        if (!m_fuschiaFlash.gameObject.activeSelf && m_flashTimer <= 0f)
        {
            UtilityLib.SafeSetActive(m_fuschiaFlash, true);
            UtilityLib.SafeSetActive(m_fuschiaFlash2, false);
            m_flashTimer = 0.5f;
        }
        else if (!m_fuschiaFlash2.gameObject.activeSelf && m_flashTimer <= 0f)
        {
            UtilityLib.SafeSetActive(m_fuschiaFlash, false);
            UtilityLib.SafeSetActive(m_fuschiaFlash2, true);
            m_flashTimer = 0.5f;
        }

        if (m_flashTimer > 0f)
        {
            m_flashTimer -= dt;
        }
    }

    /// <summary>
    /// Puts each body part of the character prefab on layer 5 with a fixed sorting order: torso
    /// 803, head 804, the right shoulder, arm and hand 805 to 807 in front, the left shoulder, arm
    /// and hand 802 down to 800 behind, and thighs and feet between 800 and 802. Every listed part
    /// must exist; the cupid back piece is optional and only adjusted when present.
    /// </summary>
    private void _FixSenpaiLayering(GameObject charObj)
    {
        if (charObj == null)
            return;

        charObj.transform.FindChild("torso").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 803;
        charObj.transform.FindChild("torso").gameObject.layer = 5;

        charObj.transform.FindChild("torso/head").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 804;
        charObj.transform.FindChild("torso/head").gameObject.layer = 5;

        charObj.transform.FindChild("torso/rightShoulder").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 805;
        charObj.transform.FindChild("torso/rightShoulder").gameObject.layer = 5;

        charObj.transform.FindChild("torso/rightShoulder/rightArm").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 806;
        charObj.transform.FindChild("torso/rightShoulder/rightArm").gameObject.layer = 5;

        charObj.transform.FindChild("torso/rightShoulder/rightArm/rightHand").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 807;
        charObj.transform.FindChild("torso/rightShoulder/rightArm/rightHand").gameObject.layer = 5;

        charObj.transform.FindChild("torso/leftShoulder").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 802;
        charObj.transform.FindChild("torso/leftShoulder").gameObject.layer = 5;

        charObj.transform.FindChild("torso/leftShoulder/leftArm").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 801;
        charObj.transform.FindChild("torso/leftShoulder/leftArm").gameObject.layer = 5;

        charObj.transform.FindChild("torso/leftShoulder/leftArm/leftHand").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 800;
        charObj.transform.FindChild("torso/leftShoulder/leftArm/leftHand").gameObject.layer = 5;

        charObj.transform.FindChild("rightThigh").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 802;
        charObj.transform.FindChild("rightThigh").gameObject.layer = 5;

        charObj.transform.FindChild("leftThigh").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 801;
        charObj.transform.FindChild("leftThigh").gameObject.layer = 5;

        charObj.transform.FindChild("rightThigh/rightFoot").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 801;
        charObj.transform.FindChild("rightThigh/rightFoot").gameObject.layer = 5;

        charObj.transform.FindChild("leftThigh/leftFoot").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 800;
        charObj.transform.FindChild("leftThigh/leftFoot").gameObject.layer = 5;

        if (charObj.transform.FindChild("torso/cupid back") != null)
        {
            charObj.transform.FindChild("torso/cupid back").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 800;
            charObj.transform.FindChild("torso/cupid back").gameObject.layer = 5;
        }
    }

    /// <summary>
    /// Highlights heart index, or the next one if index equals the previous pick (11 wraps to 0),
    /// so the same heart is never offered twice in a row. With a previous index of 4, a pick of 4
    /// becomes 5 and a pick of 7 stays 7. The old heart is reset to base scale, hidden and
    /// disabled, and the new heart, ray and button are switched on with the finger guide moved onto
    /// it.
    /// </summary>
    private void _PickRandomHeart(int index)
    {
        // Once the visit's session is used up, no new heart is offered.
        if (!b_canPlayBecauseNewVisit)
            return;

        if (index == m_lastHeartIndex)
        {
            m_currentHeartIndex = index + 1;
            if (m_currentHeartIndex > 11)
            {
                m_currentHeartIndex = 0;
            }
        }
        else
        {
            m_currentHeartIndex = index;
        }
        m_lastHeartIndex = m_currentHeartIndex;

        if (m_heartScaleAnim != null)
        {
            m_heartScaleAnim.Delete();
            m_heartScaleAnim = null;
        }

        if (m_activeHeartToTap != null)
        {
            m_activeHeartToTap.localScale = m_baseHeartScale;
            UtilityLib.SafeSetActive(m_activeHeartToTap, false);
            m_activeHeartButton.IsEnabled = false;
        }
        if (m_activeHeartRay != null)
        {
            UtilityLib.SafeSetActive(m_activeHeartRay, false);
        }

        UtilityLib.SafeSetActive(m_heartsToTap[m_currentHeartIndex], true);
        m_heartsToTap[m_currentHeartIndex].localScale = m_baseHeartScale;
        UtilityLib.SafeSetActive(m_heartRays[m_currentHeartIndex], true);

        m_activeHeartToTap = m_heartsToTap[m_currentHeartIndex];
        m_activeHeartRay = m_heartRays[m_currentHeartIndex];
        m_activeHeartButton = m_heartsButtons[m_currentHeartIndex];
        m_activeHeartButton.IsEnabled = true;

        m_fingerGuide.localPosition = m_activeHeartToTap.localPosition;
    }

    /// <summary>
    /// Pulses the active ray. The factor (1 - timer) / 1 falls from 1 to 0 as m_heartRayTimer
    /// climbs, so the ray shrinks from 60 to 10. After the timer passes 1 second, a 0.25-second
    /// hold starts; during it the factor is negative, Vector3.Lerp clamps it to 0, and the ray
    /// stays at 10. When the hold ends the timer resets, and the next frame shows the ray at full
    /// size again.
    /// </summary>
    private void _HeartRaysAnimation(float dt)
    {
        if (m_activeHeartRay == null)
            return;

        if (m_heartRayDelay <= 0f)
        {
            m_heartRayTimer += dt;

            if (m_heartRayTimer > TIME_PER_HEARTRAY_PULSE)
            {
                m_heartRayDelay = DELAY_PER_HEARTRAY_PULSE;
            }
        }
        else
        {
            m_heartRayDelay -= dt;

            if (m_heartRayDelay <= 0f)
            {
                m_heartRayTimer = 0f;
            }
        }

        m_activeHeartRay.localScale = Vector3.Lerp(m_baseHeartRayScale, m_maxHeartRayScale, (TIME_PER_HEARTRAY_PULSE - m_heartRayTimer) / TIME_PER_HEARTRAY_PULSE);
    }

    /// <summary>
    /// Once m_heartBarFilled reaches 3, the continue prompt is shown, and from then on any touch
    /// leaves the scene. Outside replays, _OnRubbingHearts sets that count back to 0 in the same
    /// call that raised it to 3.
    /// </summary>
    private void _CheckExitScene()
    {
        if (!hasSetTapToExit && m_heartBarFilled >= 3)
        {
            UtilityLib.SafeSetActive(m_textSpace.FindChild("continue"), true);
            hasSetTapToExit = true;
        }
        if (TapHandler.TouchCount > 0 && hasSetTapToExit)
        {
            SceneManager.Instance.ExitCurrentScene();
			if(m_isFromGameScene)
				SceneManager.Instance.ExitCurrentScene();
        }
    }

    /// <summary>
    /// Plays the first burst at the active heart's position and resets that heart's charge. The
    /// guide is hidden until _ShowFingerGuide's delay runs out. The next heart is picked only while
    /// the bar charge is at most the maximum, and _PickRandomHeart refuses once the session is
    /// spent.
    /// </summary>
    private void _HeartExplosion()
    {
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Sparkle);
        }
        m_explosionRoot.localPosition = m_activeHeartToTap.transform.localPosition;
        UtilityLib.SafeSetActive(m_explosionRoot.gameObject, true);

        m_currentHeartCharge = 0f;
        UtilityLib.SafeSetActive(m_fingerGuide, false);
        if (m_barChargeCurrent <= m_barChargeMax)
        {
            _PickRandomHeart(UnityEngine.Random.Range(0, 12));
        }
    }

    /// <summary>
    /// Moves the second burst under the given transform (the level badge in all calls here) and
    /// centres it there; _ExplosionAnimation2 then scales it up and hides it.
    /// </summary>
    private void _HeartExplosion2(Transform heart)
    {
        m_explosion2Root.parent = heart;
        m_explosion2Root.localPosition = Vector3.zero;
        UtilityLib.SafeSetActive(m_explosion2Root.gameObject, true);
    }

    /// <summary>
    /// Shows expression face on the character's head: 0 none, 1 smile, 2 pout, 3 gasp, 4 eating.
    /// blush toggles the blush and sfx the sound-effect graphic. The pieces are borrowed from
    /// STORAGE/Expressions: the old mouth is hidden and put back in its storage folder, the old
    /// bubble and sfx are hidden, and the new mouth is parented to torso/head at a per-character
    /// offset.
    /// </summary>
    private void _SwitchFace(int face, bool blush, bool sfx)       // 0 is default face
    {
        if (m_blushTrans == null)
        {
            m_blushTrans = m_rootObj.transform.FindChild("STORAGE/Expressions/blush");
        }

        UtilityLib.SafeSetActive(m_blushTrans, blush);
        // The blush is parented to the head even for face 0, but only repositioned when a mouth is
        // shown.
        m_blushTrans.parent = m_senpaiTransform.transform.FindChild("torso/head");

        if (m_activeFace != null)
        {
            UtilityLib.SafeSetActive(m_activeFace, false);
            string add = string.Empty;
            // Storage subfolder the outgoing mouth goes back to. Characters without an entry here,
            // including 28 and 29, go back to the shared mouths folder.
            switch (m_senpaiIndex)
            {
                case 0: // nerd
                    add = "/nerd";
                    break;
                case 3: // artist
                    add = "/art";
                    break;
                case 4:// festival
                    add = "/matsuri";
                    break;
                case 5: // scientist
                    add = "/science";
                    break;
                case 9:
                    add = "/basketball";
                    break;
                case 11: // goat
                    add = "/goat";
                    break;
                case 27: // swimmer
                    add = "/swimmer";
                    break;
                case 30: // vampire
                    add = "/vampire";
                    break;
                case 31: // ghost
                    add = "/ghost";
                    break;

                case 28:
                    break;
                case 29:
                    break;
            }
            m_activeFace.parent = m_rootObj.transform.FindChild("STORAGE/Expressions/mouths" + add);
        }

        UtilityLib.SafeSetActive(m_activeBubble, false);
        UtilityLib.SafeSetActive(m_activeSfx, false);

        // Generic mouth, bubble and sfx for the expression. Face 0 clears all three, so only the
        // blush setting remains.
        switch (face)
        {
            case 0:
                m_activeFace = null;
                m_activeBubble = null;
                m_activeSfx = null;
                break;
            case 1:
                m_activeFace = m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/smile");
                m_activeBubble = m_rootObj.transform.FindChild("STORAGE/Expressions/bubbles/smile");
                m_activeSfx = m_rootObj.transform.FindChild("STORAGE/Expressions/sfx/smile");
                break;
            case 2:
                m_activeFace = m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/pout");
                m_activeBubble = m_rootObj.transform.FindChild("STORAGE/Expressions/bubbles/pout");
                m_activeSfx = m_rootObj.transform.FindChild("STORAGE/Expressions/sfx/pout");
                break;
            case 3:
                m_activeFace = m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/gasp");
                m_activeBubble = m_rootObj.transform.FindChild("STORAGE/Expressions/bubbles/gasp");
                m_activeSfx = m_rootObj.transform.FindChild("STORAGE/Expressions/sfx/gasp");
                break;
            case 4:
                m_activeFace = m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/eating");
                m_activeBubble = m_rootObj.transform.FindChild("STORAGE/Expressions/bubbles/eating");
                m_activeSfx = m_rootObj.transform.FindChild("STORAGE/Expressions/sfx/eating");
                break;
        }

        // Characters with their own mouth set swap the generic mouth for the same expression from
        // their subfolder, while bubble and sfx stay generic. Character 29 takes the nerd set.
        // Face 0 matches no inner case and leaves the mouth null.
        switch (m_senpaiIndex)
        {
            case 0: // nerd
                switch (face)
                {
                    case 1:
                        m_activeFace = m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/nerd/smile");
                        break;
                    case 2:
                        m_activeFace = m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/nerd/pout");
                        break;
                    case 3:
                        m_activeFace = m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/nerd/gasp");
                        break;
                    case 4:
                        m_activeFace = m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/nerd/eating");
                        break;
                }
                break;
            case 3: // artist
                switch (face)
                {
                    case 1:
                        m_activeFace = m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/art/smile");
                        break;
                    case 2:
                        m_activeFace = m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/art/pout");
                        break;
                    case 3:
                        m_activeFace = m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/art/gasp");
                        break;
                    case 4:
                        m_activeFace = m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/art/eating");
                        break;
                }
                break;
            case 4: // festival
                switch (face)
                {
                    case 1:
                        m_activeFace = m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/matsuri/smile");
                        break;
                    case 2:
                        m_activeFace = m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/matsuri/pout");
                        break;
                    case 3:
                        m_activeFace = m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/matsuri/gasp");
                        break;
                    case 4:
                        m_activeFace = m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/matsuri/eating");
                        break;
                }
                break;
            case 5: // scientist
                switch (face)
                {
                    case 1:
                        m_activeFace = m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/science/smile");
                        break;
                    case 2:
                        m_activeFace = m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/science/pout");
                        break;
                    case 3:
                        m_activeFace = m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/science/gasp");
                        break;
                    case 4:
                        m_activeFace = m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/science/eating");
                        break;
                }
                break;
            case 9: // basketball
                switch (face)
                {
                    case 1:
                        m_activeFace = m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/basketball/smile");
                        break;
                    case 2:
                        m_activeFace = m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/basketball/pout");
                        break;
                    case 3:
                        m_activeFace = m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/basketball/gasp");
                        break;
                    case 4:
                        m_activeFace = m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/basketball/eating");
                        break;
                }
                break;
            case 11: // goat
                switch (face)
                {
                    case 1:
                        m_activeFace = m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/goat/smile");
                        break;
                    case 2:
                        m_activeFace = m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/goat/pout");
                        break;
                    case 3:
                        m_activeFace = m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/goat/gasp");
                        break;
                    case 4:
                        m_activeFace = m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/goat/eating");
                        break;
                }
                break;
            case 27: // swimmer
                switch (face)
                {
                    case 1:
                        m_activeFace = m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/swimmer/smile");
                        break;
                    case 2:
                        m_activeFace = m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/swimmer/pout");
                        break;
                    case 3:
                        m_activeFace = m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/swimmer/gasp");
                        break;
                    case 4:
                        m_activeFace = m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/swimmer/eating");
                        break;
                }
                break;
            case 29: // director
                switch (face)
                {
                    case 1:
                        m_activeFace = m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/nerd/smile");
                        break;
                    case 2:
                        m_activeFace = m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/nerd/pout");
                        break;
                    case 3:
                        m_activeFace = m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/nerd/gasp");
                        break;
                    case 4:
                        m_activeFace = m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/nerd/eating");
                        break;
                }
                break;
            case 30: // vampire
                switch (face)
                {
                    case 1:
                        m_activeFace = m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/vampire/smile");
                        break;
                    case 2:
                        m_activeFace = m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/vampire/pout");
                        break;
                    case 3:
                        m_activeFace = m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/vampire/gasp");
                        break;
                    case 4:
                        m_activeFace = m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/vampire/eating");
                        break;
                }
                break;
            case 31: // ghost
                switch (face)
                {
                    case 1:
                        m_activeFace = m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/ghost/smile");
                        break;
                    case 2:
                        m_activeFace = m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/ghost/pout");
                        break;
                    case 3:
                        m_activeFace = m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/ghost/gasp");
                        break;
                    case 4:
                        m_activeFace = m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/ghost/eating");
                        break;
                }
                break;
        }

        // Default placement, then per-character offsets for the mouth and blush. HORNY_GOAT and
        // NINJA hide the mouth again after placing it, so only blush, bubble and sfx show for
        // them.
        if (m_activeFace != null)
        {
            UtilityLib.SafeSetActive(m_activeFace, true);
            m_activeFace.parent = m_senpaiTransform.transform.FindChild("torso/head");
            m_activeFace.localScale = new Vector3(1f, 1f, 1f);
            m_activeFace.localPosition = new Vector3(-10f, 15f, 1f);
            m_blushTrans.localScale = new Vector3(0.8f, 0.8f, 1f);
            m_blushTrans.localPosition = new Vector3(0f, 0f, 1f);

            switch (m_senpaiIndex)
            {
                case (int)HEROINE_TYPE.YANDERE: // virgo yandere
                    {
                        m_activeFace.localPosition = new Vector3(-8f, 14f, 1f);
                        m_blushTrans.localPosition = new Vector3(-5f, 18f, 1f);
                    }
                    break;
                case (int)HEROINE_TYPE.YOUNG: // aries young
                    {
                        m_activeFace.localPosition = new Vector3(-10f, 18f, 1f);
                        m_blushTrans.localPosition = new Vector3(-7f, 22f, 1f);
                    }
                    break;
                case (int)HEROINE_TYPE.LAZY: // pisces lazy
                    {
                        m_blushTrans.localPosition = new Vector3(-9f, 18f, 1f);
                    }
                    break;
                case (int)HEROINE_TYPE.ARTIST: // taurus artist
                    {
                        m_blushTrans.localPosition = new Vector3(-8f, 20f, 1f);
                    }
                    break;
                case (int)HEROINE_TYPE.MAGICAL_MATSURI: // capricorn magical matsuri
                    {
                        m_activeFace.localPosition = new Vector3(-8f, 18f, 1f);
                        m_blushTrans.localPosition = new Vector3(-6f, 20f, 1f);
                    }
                    break;
                case (int)HEROINE_TYPE.SCIENTIST: // leo scientist
                    {
                        m_activeFace.localPosition = new Vector3(-8f, 16f, 1f);
                        m_blushTrans.localPosition = new Vector3(-5f, 18f, 1f);
                    }
                    break;
                case (int)HEROINE_TYPE.GAMERGIRL: // gemini gamer
                    {
                        m_activeFace.localPosition = new Vector3(-5f, 15f, 1f);
                        m_blushTrans.localPosition = new Vector3(-6f, 20f, 1f);
                    }
                    break;
                case (int)HEROINE_TYPE.GOURMET: // cancer gourmet
                    {
                        m_activeFace.localPosition = new Vector3(-7f, 15f, 1f);
                        m_blushTrans.localPosition = new Vector3(-5f, 20f, 1f);
                    }
                    break;
                case (int)HEROINE_TYPE.DELINQUENT: // libra delinquent
                    {
                        m_activeFace.localPosition = new Vector3(-6.5f, 14f, 1f);
                        m_blushTrans.localPosition = new Vector3(-7f, 20f, 1f);
                    }
                    break;
                case (int)HEROINE_TYPE.BASKETBALL: // sag basketball
                    {
                        m_activeFace.localPosition = new Vector3(-8f, 15f, 1f);
                        m_blushTrans.localPosition = new Vector3(-6f, 19f, 1f);
                    }
                    break;
                case (int)HEROINE_TYPE.DRAMA: // scorp drama
                    {
                        m_activeFace.localPosition = new Vector3(-7f, 14f, 1f);
                        m_blushTrans.localPosition = new Vector3(-7f, 19f, 1f);
                    }
                    break;
                case (int)HEROINE_TYPE.HORNY_GOAT: // goat
                    {
                        UtilityLib.SafeSetActive(m_activeFace, false);
                        m_blushTrans.localPosition = new Vector3(-8f, 18f, 1f);
                    }
                    break;
                case (int)HEROINE_TYPE.CALLIGRAPHY: // calligraphy
                    {
                        m_blushTrans.localPosition = new Vector3(-8f, 18f, 1f);
                    }
                    break;
                case (int)HEROINE_TYPE.BUTLER: // butler
                    {
                        m_activeFace.localPosition = new Vector3(-7f, 15f, 1f);
                        m_blushTrans.localPosition = new Vector3(-5f, 18f, 1f);
                    }
                    break;
                case (int)HEROINE_TYPE.COUNCIL: // council
                    {
                        m_activeFace.localPosition = new Vector3(-7f, 15f, 1f);
                        m_blushTrans.localPosition = new Vector3(-3f, 17f, 1f);
                    }
                    break;
                case (int)HEROINE_TYPE.CRAMMER: // crammer
                    {
                        m_activeFace.localPosition = new Vector3(-11f, 17f, 1f);
                        m_blushTrans.localPosition = new Vector3(-8f, 20f, 1f);
                    }
                    break;
                case (int)HEROINE_TYPE.IDOL: // idol
                    {
                        m_activeFace.localPosition = new Vector3(-6f, 16f, 1f);
                        m_blushTrans.localPosition = new Vector3(-5f, 20f, 1f);
                    }
                    break;
                case (int)HEROINE_TYPE.ROCKER: // rocker
                    {
                        m_activeFace.localPosition = new Vector3(-6f, 14f, 1f);
                        m_blushTrans.localPosition = new Vector3(-3f, 16f, 1f);
                    }
                    break;
                case (int)HEROINE_TYPE.SENSEI: // sensei
                    {
                        m_activeFace.localPosition = new Vector3(-6f, 15f, 1f);
                        m_blushTrans.localPosition = new Vector3(-4f, 18f, 1f);
                    }
                    break;
                case (int)HEROINE_TYPE.CHILDHOOD: // childhood
                    {
                        m_blushTrans.localPosition = new Vector3(-9f, 18f, 1f);
                    }
                    break;
                case (int)HEROINE_TYPE.DOCSENSEI: // doctor sensei
                    {
                        m_blushTrans.localPosition = new Vector3(-7f, 16f, 1f);
                    }
                    break;
                case (int)HEROINE_TYPE.PLAYBOY: // playboy
                    {
                        m_activeFace.localPosition = new Vector3(-8f, 14f, 1f);
                        m_blushTrans.localPosition = new Vector3(-6f, 16f, 1f);
                    }
                    break;
                case (int)HEROINE_TYPE.CUPID: // cupid
                    {
                        m_blushTrans.localPosition = new Vector3(-8f, 18f, 1f);
                    }
                    break;
                case (int)HEROINE_TYPE.TEA: // tea
                    {
                        m_blushTrans.localPosition = new Vector3(-8f, 20f, 1f);
                    }
                    break;
                case (int)HEROINE_TYPE.ARCHERY: // archery dojo
                    {
                        m_blushTrans.localPosition = new Vector3(-8f, 20f, 1f);
                    }
                    break;
                case (int)HEROINE_TYPE.NINJA: // ninja
                    {
                        UtilityLib.SafeSetActive(m_activeFace, false);
                        m_blushTrans.localPosition = new Vector3(-16f, 18f, 1f);
                    }
                    break;
                case (int)HEROINE_TYPE.PARTTIME: // part-timer
                    {
                        m_activeFace.localPosition = new Vector3(-9f, 17f, 1f);
                        m_blushTrans.localPosition = new Vector3(-9f, 19f, 1f);
                    }
                    break;
                case (int)HEROINE_TYPE.SWIMMER: // swimmer
                    {
                        m_activeFace.localPosition = new Vector3(-10f, 14f, 1f);
                        m_blushTrans.localPosition = new Vector3(-11f, 20f, 1f);
                    }
                    break;
                case 28: // villain
                    {
                        m_activeFace.localPosition = new Vector3(-6f, 13f, 1f);
                        m_blushTrans.localPosition = new Vector3(-5f, 18f, 1f);
                    }
                    break;
                case 29: // director
                    {
                        m_activeFace.localPosition = new Vector3(-8f, 13f, 1f);
                        m_blushTrans.localPosition = new Vector3(-5f, 18f, 1f);
                    }
                    break;
                case 30: // vampire
                    {
                        m_activeFace.localPosition = new Vector3(-7f, 15f, 1f);
                        m_blushTrans.localPosition = new Vector3(-6f, 20f, 1f);
                    }
                    break;
                case 31: // ghost
                    {
                        m_activeFace.localPosition = new Vector3(-7f, 16f, 1f);
                        m_blushTrans.localPosition = new Vector3(-7f, 19f, 1f);
                    }
                    break;
                case 32: // breakdance
                    {
                        m_activeFace.localPosition = new Vector3(-6f, 15f, 1f);
                        m_blushTrans.localPosition = new Vector3(-7f, 19f, 1f);
                    }
                    break;
                case 33: // robo
                    {
                        m_activeFace.localPosition = new Vector3(-6f, 15f, 1f);
                        m_blushTrans.localPosition = new Vector3(-7f, 19f, 1f);
                    }
                    break;
                default:
                    break;
            }
        }

        // The bubble always shows with a mouth expression; the sfx graphic only when sfx is true.
        if (m_activeBubble != null)
        {
            UtilityLib.SafeSetActive(m_activeBubble, true);
        }
        if (m_activeSfx != null)
        {
            UtilityLib.SafeSetActive(m_activeSfx, sfx);
        }
    }

    private void _AdjustSenpaiPosition()
    {
        if (m_senpaiTransform.FindChild("torso/head").position.y != m_senpaiHeadPos.y)
        {
        }
    }

    /// <summary>
    /// Counts down the 2-second blush after a segment fills. When it runs out in the tutorial, the
    /// neutral face returns and the cover, the continue caption and OK open TUTORIAL_REVISIT. In
    /// MINIGAME_BLUSH the sparkles stop and the state goes back to MINIGAME_TAPPING, where no heart
    /// is left to rub because the session has been used.
    /// </summary>
    private void _BlushCountdown(float dt)
    {
        if (m_blushCountdown > 0f)
        {
            m_blushCountdown -= dt;
        }
        else if (m_state == InteractionsScene.State.TUTORIAL_BLUSH)
        {
            _SwitchFace(0, false, false);
            UtilityLib.SafeSetActive(m_heartsSparkles, false);
            UtilityLib.SafeSetActive(m_blushTextObj, false);
            UtilityLib.SafeSetActive(m_cover, true);
            UtilityLib.SafeSetActive(m_toContinueTextObj, true);
            UtilityLib.SafeSetActive(m_okButton, true);
            UtilityLib.SafeSetActive(m_okButtonPressed, true);
            m_cover.GetComponent<SpriteRenderer>().sortingOrder = 830;
            m_state = State.TUTORIAL_REVISIT;
        }
        else
        {
            UtilityLib.SafeSetActive(m_heartsSparkles, false);
            _SwitchFace(0, false, false);
            m_state = State.MINIGAME_TAPPING;
        }
    }

    /// <summary>
    /// Loops the fuschia fill's x scale from 0 to 0.7 every 1.5 seconds while the one-a-day caption
    /// is up. Lerp clamps factors above 1, and the timer then wraps to 0 so the fill starts again
    /// from empty.
    /// </summary>
    private void _FillHearts(float dt)
    {
        m_fillHeartsTimer += dt;
        m_fuschiaFill.localScale = Vector3.Lerp(new Vector3(0f, 1.01f, 1f), new Vector3(0.7f, 1.01f, 1f), m_fillHeartsTimer / 1.5f);

        if (m_fillHeartsTimer > 1.5f)
        {
            m_fillHeartsTimer = 0f;
        }
    }

    /// <summary>
    /// Rewrites the level label from the translated template: the level is filled hearts + 1 out of
    /// 8, so 0 hearts reads level 1 and 7 hearts reads level 8.
    /// </summary>
    private void _UpdateLevelCount()
    {
        if (m_currentLevelText == null)
            return;

        m_currentLevelText.text = Translator.Translate(Translator.WordType.EXTRA58).Replace("(number1)", (m_filledHearts + 1).ToString()).Replace("(number2)", "8");
    }

    /// <summary>
    /// On the first TUTORIAL_HEARTBAR frame, opens the cover, the seven-hearts caption and OK, and
    /// starts a ping-pong scale on the level badge up to 1.4. The cover's active flag stops this
    /// repeating, and _OnPressOk deletes the animation when leaving the state.
    /// </summary>
    private void _HeaderTutorial(float dt)
    {
        if (!m_cover.gameObject.activeSelf)
        {
            UtilityLib.SafeSetActive(m_cover, true);
            m_cover.GetComponent<SpriteRenderer>().sortingOrder = 830;
            UtilityLib.SafeSetActive(m_7HeartsTextObj, true);
            UtilityLib.SafeSetActive(m_okButton, true);
            UtilityLib.SafeSetActive(m_okButtonPressed, true);
            m_scaleLevelAnim = AnimationLib.PingPongLerpLocalScaleGameObject(m_barLevel.gameObject, Vector3.one * 1.4f, 0.75f);
        }
    }

    /// <summary>
    /// Grows the buy button from 0.5 to 0.8 over 0.25 seconds; _OnPressOk set it to 0.5 when this
    /// state began. Once it reaches 0.8, the cover is shown once at sorting order 859 with the cafe
    /// caption, and a 0.8-to-1.0 scale ping-pong starts on the button.
    /// </summary>
    private void _BuyTutorial(float dt)
    {
        if (m_buyButton.localScale.x < 0.8f)
        {
            m_scaleBuyTimer += dt;
            m_buyButton.localScale = Vector3.Lerp(new Vector3(0.5f, 0.5f, 1f), new Vector3(0.8f, 0.8f, 1f), m_scaleBuyTimer / DELAY_PER_HEARTRAY_PULSE);
        }
        else if (!m_cover.gameObject.activeSelf)
        {
            UtilityLib.SafeSetActive(m_cover, true);
            m_cover.GetComponent<SpriteRenderer>().sortingOrder = 859;
            UtilityLib.SafeSetActive(m_cafeSpecialTextObj, true);
            AnimationLib.PingPongLocalScaleGameObject(m_buyButton.gameObject, m_cakeMinScale, m_cakeMaxScale, 1f, false);
        }
    }

    /// <summary>
    /// Guides the first cake feeding: the cake_alpha copy glides from the cake's start position to
    /// the head glow in 1 second, rests for 1 second, and repeats. Start and end are refreshed
    /// every frame, so the path follows the glow.
    /// </summary>
    private void _CakeTutorial(float dt)
    {
        if (m_cakeDragStartPos != m_cakeButtonInitPos)
        {
            m_cakeDragStartPos = m_cakeButtonInitPos;
        }
        if (m_cakeDragEndPos != m_headGlow.position)
        {
            m_cakeDragEndPos = m_headGlow.position;
        }

        if (m_cakeTutorialRest > 0f)
        {
            m_cakeTutorialRest -= dt;
        }
        else
        {
            m_cakeTutorialTimer += dt;
            m_cakeAlpha.position = Vector3.Lerp(m_cakeDragStartPos, m_cakeDragEndPos, m_cakeTutorialTimer / 1f);

            if (m_cakeTutorialTimer >= 1f)
            {
                m_cakeTutorialTimer = 0f;
                m_cakeTutorialRest = 1f;
            }
        }
    }

    /// <summary>
    /// Cake touch handling. Any touch hides the finger guide. While b_isDragging is set, movement
    /// places the cake at the touch's world point, hides the guide copy and refills the 1-second
    /// idle delay. Releasing ends the drag and puts the cake back at its start. In
    /// MINIGAME_CAKEDRAG an idle cake brings the guide copy back after 1 second and repeats the
    /// glide used by _CakeTutorial.
    /// </summary>
    private void _CakeDrag(float dt)
    {
        if (TapHandler.TouchCount > 0)
        {
            if (m_fingerGuide.gameObject.activeSelf)
            {
                UtilityLib.SafeSetActive(m_fingerGuide, false);
            }
            m_touch = TapHandler.GetTouch(0);

            if (m_touch.phase == TouchPhase.Moved)
            {
                if (b_isDragging)
                {
                    m_cakeButton.transform.position = Camera.main.ScreenToWorldPoint(m_touch.position);
                    m_cakeDragDelay = 1f;
                    UtilityLib.SafeSetActive(m_cakeAlpha, false);
                }
            }

            if (m_touch.phase == TouchPhase.Ended)
            {
                b_isDragging = false;
                // m_cakeToDrag is the cake button's own transform, so this undoes the drag. The
                // neutral face is restored only while some eating time remains.
                m_cakeToDrag.transform.position = m_cakeButtonInitPos;
                if (m_eatingTime > 0f)
                {
                    _SwitchFace(0, false, false);
                }
            }
        }
        if (!b_isDragging && m_state == InteractionsScene.State.MINIGAME_CAKEDRAG)
        {
            if (m_cakeDragDelay > 0f)
            {
                m_cakeDragDelay -= dt;
            }
            else if (!m_cakeAlpha.gameObject.activeSelf)
            {
                m_cakeTutorialTimer = 0f;
                m_cakeTutorialRest = 1f;
                UtilityLib.SafeSetActive(m_cakeAlpha, true);
                m_cakeAlpha.position = m_cakeButtonInitPos;
            }
            else
            {
                if (m_cakeDragStartPos != m_cakeButtonInitPos)
                {
                    m_cakeDragStartPos = m_cakeButtonInitPos;
                }
                if (m_cakeDragEndPos != m_headGlow.position)
                {
                    m_cakeDragEndPos = m_headGlow.position;
                }

                if (m_cakeTutorialRest > 0f)
                {
                    m_cakeTutorialRest -= dt;
                }
                else
                {
                    m_cakeTutorialTimer += dt;
                    m_cakeAlpha.position = Vector3.Lerp(m_cakeDragStartPos, m_cakeDragEndPos, m_cakeTutorialTimer / 1f);

                    if (m_cakeTutorialTimer >= 1f)
                    {
                        m_cakeTutorialTimer = 0f;
                        m_cakeTutorialRest = 1f;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The target is a box around the head glow, from x - 100 to x + 100 and from y - 200 to y +
    /// 100. With the glow at (0, 100), a cake at (50, -50) counts and one at (0, -150) does not.
    /// Without a glow all bounds stay 0 and nothing qualifies. Inside the box the eating face and
    /// head rock start and m_eatingTime runs down; outside it the face and head rotation reset.
    /// </summary>
    private void _CheckCakePosition(float dt)
    {
        float validX1 = 0f;
        float validX0 = 0f;
        float validY1 = 0f;
        float validY0 = 0f;

        if (m_headGlow != null)
        {
            validX1 = m_headGlow.position.x + 100f;
            validX0 = m_headGlow.position.x - 100f;
            validY1 = m_headGlow.position.y + 100f;
            validY0 = m_headGlow.position.y - 200f;
        }

        if (m_cakeButton.transform.position.x > validX0)
        {
            if (m_cakeButton.transform.position.x < validX1)
            {
                if (m_cakeButton.transform.position.y > validY0)
                {
                    if (m_cakeButton.transform.position.y < validY1)
                    {
                        // Applies the eating face only on entry: after face 0 m_activeSfx is null,
                        // and once the eating face is set it is not.
                        if (m_activeSfx == null)
                        {
                            _SwitchFace(4, false, true);
                        }
                        // Rocks the head between 0 and 10 degrees. The reference is kept so that
                        // leaving the box can delete the animation and straighten the head.
                        m_eatingAnim = AnimationLib.PingPongRotationGameObject(m_senpaiTransform.FindChild("torso/head").gameObject, Vector3.zero, new Vector3(0f, 0f, 10f), 1f);
                        m_eatingTime -= dt;

                        // Bite stages by remaining time, starting from 1.5: below 1.2 the first
                        // bitten sprite with a bite sound, below 0.9 the second, below 0.6 the
                        // third with a bite, below 0.3 the fourth. The sprite comparison makes
                        // each change and each sound happen once.
                        if (m_eatingTime < 0.3f)
                        {
                            if (m_cakeButton.transform.GetComponent<SVGImporter.SVGRenderer>().vectorGraphics != ResourceLoader.GetResource(SVGAssetID.CakeBitten_4))
                            {
                                m_cakeButton.transform.GetComponent<SVGImporter.SVGRenderer>().vectorGraphics = ResourceLoader.GetResource(SVGAssetID.CakeBitten_4);
                            }
                        }
                        else if (m_eatingTime < 0.6f)
                        {
                            if (m_cakeButton.transform.GetComponent<SVGImporter.SVGRenderer>().vectorGraphics != ResourceLoader.GetResource(SVGAssetID.CakeBitten_3))
                            {
                                m_cakeButton.transform.GetComponent<SVGImporter.SVGRenderer>().vectorGraphics = ResourceLoader.GetResource(SVGAssetID.CakeBitten_3);

                                SoundManager.Instance.PlaySFX(SoundManager.SfxID.Bite);
                            }
                        }
                        else if (m_eatingTime < 0.9f)
                        {
                            if (m_cakeButton.transform.GetComponent<SVGImporter.SVGRenderer>().vectorGraphics != ResourceLoader.GetResource(SVGAssetID.CakeBitten_2))
                            {
                                m_cakeButton.transform.GetComponent<SVGImporter.SVGRenderer>().vectorGraphics = ResourceLoader.GetResource(SVGAssetID.CakeBitten_2);
                            }
                        }
                        else if (m_eatingTime < 1.2f)
                        {
                            if (m_cakeButton.transform.GetComponent<SVGImporter.SVGRenderer>().vectorGraphics != ResourceLoader.GetResource(SVGAssetID.CakeBitten_1))
                            {
                                m_cakeButton.transform.GetComponent<SVGImporter.SVGRenderer>().vectorGraphics = ResourceLoader.GetResource(SVGAssetID.CakeBitten_1);

                                SoundManager.Instance.PlaySFX(SoundManager.SfxID.Bite);
                            }
                        }

                        if (m_eatingTime <= 0f)
                        {
                            // Tutorial cake: no progress is saved. The gasp face, sparkles and
                            // header mark the end, and TUTORIAL_EATINGDONE waits before the
                            // completion popup.
                            if (m_state == InteractionsScene.State.TUTORIAL_CAFEBUY)
                            {
                                m_eatingTime = 1.5f;
                                _SwitchFace(3, true, false);
                                UtilityLib.SafeSetActive(m_cakeRoot, false);

                                UtilityLib.SafeSetActive(m_heartsSparkles, true);
                                AnimationLib.AddSparkleAnimations(m_heartsSparkles.gameObject, 1.5f, 2.5f);
                                m_state = State.TUTORIAL_EATINGDONE;
                                UtilityLib.SafeSetActive(m_heartHeader, true);
                                if (SoundManager.Instance != null)
                                {
                                    SoundManager.Instance.PlaySFX(SoundManager.SfxID.Sparkle);
                                }
                            }
                            else
                            {
                                // Paid cake: a full heart is added without touching the partial
                                // segments, and segments + hearts * 3 is saved to the outfit's
                                // store. For example, 2 segments and 4 hearts become 5 hearts,
                                // stored as 2 + 5 * 3 = 17.
                                _HeartExplosion2(m_barLevel);
                                m_filledHearts++;
                                m_throbTimer = 1f;
                                _UpdateLevelCount();

                                if (b_isTanabataOutfit)
                                {
                                    DataManager.Instance.SetSecondSenpaiHeartSegments(m_senpaiIndex, m_heartBarFilled + (m_filledHearts * 3));
                                }
                                else if (b_isConfessionOutfit)
                                {
                                    DataManager.Instance.SetNewSLMSenpaiHearts(m_senpaiIndex, m_heartBarFilled + (m_filledHearts * 3));
                                }
                                else
                                {
                                    DataManager.Instance.SetSenpaiHeartSegments(m_senpaiIndex, m_heartBarFilled + (m_filledHearts * 3));

                                }
                                UtilityLib.SafeSetActive(m_cakeRoot, false);

                                UtilityLib.SafeSetActive(m_heartsSparkles, true);
                                AnimationLib.AddSparkleAnimations(m_heartsSparkles.gameObject, 1.5f, 2.5f);
                                UtilityLib.SafeSetActive(m_buyButton, false);
                                m_state = State.MINIGAME_EATINGDONE;
                                if (SoundManager.Instance != null)
                                {
                                    SoundManager.Instance.PlaySFX(SoundManager.SfxID.Sparkle);
                                }

                                UtilityLib.SafeSetActive(m_heartHeader, true);
                                // The seventh heart leaves the cake flow for the love-mode intro
                                // with the white cover up. The full count of 21 and the
                                // interaction timestamp are stored for the outfit.
                                if (m_filledHearts >= 7)
                                {
                                    UtilityLib.SafeSetActive(m_heartHeader, false);
                                    UtilityLib.SafeSetActive(m_buyButton, false);
                                    UtilityLib.SafeSetActive(m_infoButton.transform, false);
                                    UtilityLib.SafeSetActive(m_whiteCover.gameObject, true);
                                    if (b_isTanabataOutfit)
                                    {
                                        DataManager.Instance.SetSecondSenpaiHeartSegments(m_senpaiIndex, 21); // 21 = segments for this state of love
                                        DataManager.Instance.SetSecondSenpaiInteractionTimeStamp(m_senpaiIndex);
                                    }
                                    else if (b_isConfessionOutfit)
                                    {
                                        DataManager.Instance.SetNewSLMSenpaiHearts(m_senpaiIndex, 21); // 21 = segments for this state of love
                                        WinterChristmasData.SetConfessionTimestamp(m_senpaiIndex, System.DateTime.Now);
                                    }
                                    else
                                    {
                                        DataManager.Instance.SetSenpaiHeartSegments(m_senpaiIndex, 21); // 21 = segments for this state of love
                                        DataManager.Instance.SetSenpaiInteractionTimeStamp(m_senpaiIndex);
                                    }

                                    m_state = State.LOVEMODE_INTRO;
                                }
                                else
                                {
                                    // Fewer than seven hearts: the eating time and the 3-second
                                    // wait in _EatingDone are reset, and the cake is put back for
                                    // a possible next purchase.
                                    m_eatingTime = 1.5f;
                                    m_initialDoneAnim = 0f;

                                    if (m_cakeButton != null)
                                    {
                                        m_cakeButton.transform.position = m_cakeButtonInitPos;
                                    }

                                    if (m_cakeToDrag != null)
                                    {
                                        m_cakeToDrag.transform.position = m_cakeButtonInitPos;
                                    }
                                }
                            }

                            UtilityLib.SafeSetActive(m_headGlow, false);
                        }
                        return;
                    }
                }
                // Cake outside the box: the face and head rotation reset, but the remaining eating
                // time is kept.
                _SwitchFace(0, false, false);
                if (m_eatingAnim != null)
                {
                    m_eatingAnim.Delete();
                    m_senpaiTransform.FindChild("torso/head").rotation = Quaternion.Euler(Vector3.zero);
                }
            }
            else
            {
                _SwitchFace(0, false, false);
                if (m_eatingAnim != null)
                {
                    m_eatingAnim.Delete();
                    m_senpaiTransform.FindChild("torso/head").rotation = Quaternion.Euler(Vector3.zero);
                }
            }
        }
        else
        {
            _SwitchFace(0, false, false);

            if (m_eatingAnim != null)
            {
                m_eatingAnim.Delete();
                m_senpaiTransform.FindChild("torso/head").rotation = Quaternion.Euler(Vector3.zero);
            }
        }
    }

    /// <summary>
    /// Waits 3 seconds after the cake is finished. In the tutorial, the completion popup opens with
    /// its cover stretched to the screen and the state moves to TUTORIAL_FINISH. Otherwise the
    /// sparkles and face are cleared, the active heart, ray and button return only if the visit can
    /// still be played, and the state goes back to MINIGAME_TAPPING.
    /// </summary>
    private void _EatingDone(float dt)
    {
        m_initialDoneAnim += dt;

        if (m_initialDoneAnim > 3f)
        {
            if (m_state == State.TUTORIAL_EATINGDONE)
            {
                UtilityLib.SafeSetActive(m_tutorialComplete, true);
                UtilityLib.SetLossyScale(m_tutorialComplete.FindChild("cover"), new Vector3(Screen.width, Screen.height, 1));
                m_tutorialComplete.FindChild("cover").position = Vector3.zero;

                m_state = State.TUTORIAL_FINISH;
            }
            else
            {
                UtilityLib.SafeSetActive(m_heartsSparkles, false);
                _SwitchFace(0, false, false);
                if (b_canPlayBecauseNewVisit)
                {
                    UtilityLib.SafeSetActive(m_activeHeartToTap, true);
                    if (m_activeHeartButton != null)
                    {
                        m_activeHeartButton.IsEnabled = true;
                    }
                    UtilityLib.SafeSetActive(m_activeHeartRay, true);
                }

                UtilityLib.SafeSetActive(m_activeHeartToTap, b_canPlayBecauseNewVisit);
                if (m_activeHeartButton != null)
                {
                    m_activeHeartButton.IsEnabled = b_canPlayBecauseNewVisit;
                }
                UtilityLib.SafeSetActive(m_activeHeartRay, b_canPlayBecauseNewVisit);

                m_state = InteractionsScene.State.MINIGAME_TAPPING;
            }


        }
    }

    /// <summary>
    /// While the first burst is active, it scales from 0.5 to 2 over 0.25 seconds, stays at 2 until
    /// 0.3 seconds, then resets to 0.5 and hides. Switching it on again starts a fresh cycle.
    /// </summary>
    private void _ExplosionAnimation(float dt)
    {
        if (m_explosionRoot == null)
            return;

        if (m_explosionRoot.gameObject.activeSelf)
        {
            m_explosionTimer += dt;
            m_explosionRoot.localScale = Vector3.Lerp(m_explosionMin, m_explosionMax, m_explosionTimer / DELAY_PER_HEARTRAY_PULSE);

            if (m_explosionTimer >= 0.3f)
            {
                m_explosionTimer = 0f;
                m_explosionRoot.localScale = m_explosionMin;
                UtilityLib.SafeSetActive(m_explosionRoot.gameObject, false);
            }
        }
    }

    /// <summary>
    /// While the second burst is active, it scales from 0.25 to 1 over 0.5 seconds, then resets and
    /// hides.
    /// </summary>
    private void _ExplosionAnimation2(float dt)
    {
        if (m_explosion2Root == null)
            return;

        if (m_explosion2Root.gameObject.activeSelf)
        {
            m_explosionTimer2 += dt;
            m_explosion2Root.localScale = Vector3.Lerp(m_explosionMin2, m_explosionMax2, m_explosionTimer2 / 0.5f);

            if (m_explosionTimer2 >= 0.5f)
            {
                m_explosionTimer2 = 0f;
                m_explosion2Root.localScale = m_explosionMin2;
                UtilityLib.SafeSetActive(m_explosion2Root.gameObject, false);
            }
        }
    }

    /// <summary>
    /// One-second throb of the level badge. With the timer running down from 1: above 0.5 the
    /// factor (t - 0.5) / 0.5 goes from 1 to 0 and the scale from 1 to 1.4; below 0.5 the factor t
    /// / 0.5 goes from 1 to 0 and the scale from 1.4 back to 1. At t = 0.75 the badge is at 1.2.
    /// </summary>
    private void _LevelThrob(float dt)
    {
        if (m_throbTimer > 0f)
        {
            m_throbTimer -= dt;
            if (m_throbTimer > 0.5f)
            {
                m_barLevel.localScale = Vector3.Lerp(m_throbMax, Vector3.one, (m_throbTimer - 0.5f) / 0.5f);
            }
            else
            {
                m_barLevel.localScale = Vector3.Lerp(Vector3.one, m_throbMax, (m_throbTimer) / 0.5f);
            }
        }
    }

    /// <summary>
    /// The same one-second throb on the header's filled bubble, which is looked up by path every
    /// frame while the throb runs.
    /// </summary>
    private void _HeartThrob(float dt)
    {
        if (m_throbTimer2 > 0f)
        {
            m_throbTimer2 -= dt;
            if (m_throbTimer2 > 0.5f)
            {
                m_heartHeader.transform.FindChild("bar/bubble/filled").localScale = Vector3.Lerp(m_throbMax2, Vector3.one, (m_throbTimer2 - 0.5f) / 0.5f);
            }
            else
            {
                m_heartHeader.transform.FindChild("bar/bubble/filled").localScale = Vector3.Lerp(Vector3.one, m_throbMax2, (m_throbTimer2) / 0.5f);
            }
        }
    }

    /// <summary>
    /// Love-mode intro. The blush countdown, clamped to 1 second, shows the banner and waits. Over
    /// 1.5 seconds the white cover then fades in to 200/255 while the banner grows from 2x to 3x.
    /// At its peak, the confession outfit moves to ConfessionScene, while other outfits swap the
    /// character for the love-mode picture, which sends the next 1.5 seconds into the fade-out.
    /// Once the cover is inactive, LOVEMODE_RUBBING starts.
    /// </summary>
    private void _Transformation(float dt)
    {
        if (m_blushCountdown > 1f)
        {
            m_blushCountdown = 1f;
            UtilityLib.SafeSetActive(m_superLoveMode, true);
        }

        if (m_blushCountdown > 0f)
        {
            m_blushCountdown -= dt;
        }
        else if (m_whiteCountdown < 1.5f)
        {
            m_whiteCountdown += dt;

            if (m_senpaiTransform.gameObject.activeSelf)
            {
                Color tempColor = m_whiteCover.color;
                tempColor.a = Mathf.Lerp(0f, 200 / 255f, m_whiteCountdown / 1.5f);
                m_whiteCover.color = tempColor;
                if (!m_superLoveMode.gameObject.activeSelf)
                {
                    UtilityLib.SafeSetActive(m_superLoveMode, true);
                }

                m_superLoveMode.localScale = Vector3.Lerp(m_loveModeMinScale, m_loveModeMaxScale, m_whiteCountdown / 1.5f);

                if (m_whiteCountdown > 1.5f)
                {
                    // Confession outfit: the visit number and 21 hearts are stored, the confession
                    // heart count is reset to 0, and this scene is replaced by ConfessionScene.
                    if (b_isConfessionOutfit)
                    {
                        DataManager.Instance.SetNewSLMSenpaiLastVisitNum(m_senpaiIndex, m_newVisitNum); // can only play cafe until the next move
                        DataManager.Instance.SetNewSLMSenpaiHearts(m_senpaiIndex, 21);

                        SceneManager.Instance.ExitCurrentScene();
						if(m_isFromGameScene)
							SceneManager.Instance.ExitCurrentScene();

                        GameParam.WillCloseMenu = true;
                        WinterChristmasData.SetConfessionHearts(m_senpaiIndex,0);
                        SceneManager.Instance.SetCurrentSceneChild<ConfessionScene>(new object[] { m_senpaiIndex });
                    }
                    else{
                        // Other outfits swap the character for the love-mode picture and header at
                        // peak whiteness and restart m_whiteCountdown; with the character hidden,
                        // later frames take the fade-out branch.
                        UtilityLib.SafeSetActive(m_senpaiTransform.gameObject, false);
                        _SwitchFace(0, false, false);

                        UtilityLib.SafeSetActive(m_headerLoveMode, true);
                        UtilityLib.SafeSetActive(m_heartHeader, false);

                        if (b_isTanabataOutfit)
                        {
                            _AddSenpaiTanabataCG();
                        }
                        else
                        {
                            _AddSenpaiCG();
                        }

                        UtilityLib.SafeSetActive(m_backButton, true);

                        m_whiteCountdown = 0f;
                    }
                }
            }
            else
            {
                // Fade-out: alpha goes from 200/255 back to 0 over 1.5 seconds with the banner
                // hidden, then the cover is switched off, which ends the intro below.
                Color tempColor = m_whiteCover.color;
                tempColor.a = Mathf.Lerp(200 / 255f, 0, m_whiteCountdown / 1.5f);
                m_whiteCover.color = tempColor;

                UtilityLib.SafeSetActive(m_superLoveMode, false);

                if (m_whiteCountdown > 1.5f)
                {
                    UtilityLib.SafeSetActive(m_whiteCover.gameObject, false);
                }
            }
        }

        // The cover goes inactive only at the end of the fade-out. The normal bar is cleared and
        // the interaction timestamp stored for the outfit before rubbing starts.
        if (!m_whiteCover.gameObject.activeSelf)
        {
            m_heartBarFilled = 0;
            m_barChargeCurrent = 0f;

            if (b_isTanabataOutfit)
            {
                DataManager.Instance.SetSecondSenpaiInteractionTimeStamp(m_senpaiIndex);
            }
            else if (b_isConfessionOutfit)
            {
                WinterChristmasData.SetConfessionTimestamp(m_senpaiIndex, System.DateTime.Now);
            }
            else
            {
                DataManager.Instance.SetSenpaiInteractionTimeStamp(m_senpaiIndex);
            }

            m_state = InteractionsScene.State.LOVEMODE_RUBBING;
        }
    }

    /// <summary>
    /// Loads the love-mode picture and its closed-eyes overlay for m_senpaiIndex, and moves the
    /// picture's blush for some characters. Both the blush and the closed eyes start hidden;
    /// rubbing and completion show them. An index with no case leaves m_CG and m_CGEyes as they
    /// were.
    /// </summary>
    private void _AddSenpaiCG()
    {
        if (m_CGblush == null)
        {
            m_CGblush = m_rootObj.transform.FindChild("LOWER_CENTER/cg_spot/blush");
        }
        UtilityLib.SafeSetActive(m_CGblush, false);


        switch (m_senpaiIndex)
        {
            case 0:
                m_CG = ResourceLoader.GetResource(SpriteID.NERD_Interaction_CG);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.NERD_Interaction_CG_Eyes);
                break;
            case 1:
                m_CG = ResourceLoader.GetResource(SpriteID.YOUNG_Interaction_CG);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.YOUNG_Interaction_CG_Eyes);
                m_CGblush.localPosition = new Vector3(5f, 240f, 0f);
                break;
            case 2:
                m_CG = ResourceLoader.GetResource(SpriteID.LAZY_Interaction_CG);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.LAZY_Interaction_CG_Eyes);
                break;
            case 3:
                m_CG = ResourceLoader.GetResource(SpriteID.ART_Interaction_CG);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.ART_Interaction_CG_Eyes);
                break;
            case 4:
                m_CG = ResourceLoader.GetResource(SpriteID.FESTIVAL_Interaction_CG);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.FESTIVAL_Interaction_CG_Eyes);
                break;
            case 5:
                m_CG = ResourceLoader.GetResource(SpriteID.SCIENCE_Interaction_CG);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.SCIENCE_Interaction_CG_Eyes);
                break;
            case 6:
                m_CG = ResourceLoader.GetResource(SpriteID.GAMER_Interaction_CG);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.GAMER_Interaction_CG_Eyes);
                break;
            case 7:
                m_CG = ResourceLoader.GetResource(SpriteID.GOURMET_Interaction_CG);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.GOURMET_Interaction_CG_Eyes);
                m_CGblush.localPosition = new Vector3(15f, 250f, 0f);
                break;
            case 8:
                m_CG = ResourceLoader.GetResource(SpriteID.DELINQUENT_Interaction_CG);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.DELINQUENT_Interaction_CG_Eyes);
                break;
            case 9:
                m_CG = ResourceLoader.GetResource(SpriteID.BASKETBALL_Interaction_CG);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.BASKETBALL_Interaction_CG_Eyes);
                break;
            case 10:
                m_CG = ResourceLoader.GetResource(SpriteID.DRAMA_Interaction_CG);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.DRAMA_Interaction_CG_Eyes);
                break;
            case 11:
                m_CG = ResourceLoader.GetResource(SpriteID.GOAT_Interaction_CG);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.GOAT_Interaction_CG_Eyes);
                break;
            case 12:
                m_CG = ResourceLoader.GetResource(SpriteID.CALLIGRAPHY_Interaction_CG);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.CALLIGRAPHY_Interaction_CG_Eyes);
                break;
            case 13:
                m_CG = ResourceLoader.GetResource(SpriteID.BUTLER_Interaction_CG);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.BUTLER_Interaction_CG_Eyes);
                break;
            case 14:
                m_CG = ResourceLoader.GetResource(SpriteID.COUNCIL_Interaction_CG);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.COUNCIL_Interaction_CG_Eyes);
                break;
            case 15:
                m_CG = ResourceLoader.GetResource(SpriteID.CRAMMER_Interaction_CG);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.CRAMMER_Interaction_CG_Eyes);
                break;
            case 16:
                m_CG = ResourceLoader.GetResource(SpriteID.IDOL_Interaction_CG);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.IDOL_Interaction_CG_Eyes);
                break;
            case 17:
                m_CG = ResourceLoader.GetResource(SpriteID.ROCKER_Interaction_CG);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.ROCKER_Interaction_CG_Eyes);
                break;
            case 18:
                m_CG = ResourceLoader.GetResource(SpriteID.SENSEI_Interaction_CG);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.SENSEI_Interaction_CG_Eyes);
                break;
            case 19:
                m_CG = ResourceLoader.GetResource(SpriteID.CHILDHOOD_Interaction_CG);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.CHILDHOOD_Interaction_CG_Eyes);
                break;
            case 20:
                m_CG = ResourceLoader.GetResource(SpriteID.DOCSENSEI_Interaction_CG);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.DOCSENSEI_Interaction_CG_Eyes);
                break;
            case 21:
                m_CG = ResourceLoader.GetResource(SpriteID.PLAYBOY_Interaction_CG);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.PLAYBOY_Interaction_CG_Eyes);
                break;
            case 22:
                m_CG = ResourceLoader.GetResource(SpriteID.CUPID_Interaction_CG);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.CUPID_Interaction_CG_Eyes);
                break;
            case 23:
                m_CG = ResourceLoader.GetResource(SpriteID.TEA_Interaction_CG);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.TEA_Interaction_CG_Eyes);
                m_CGblush.localPosition = new Vector3(0f, 250f, 0f);
                break;
            case 24:
                m_CG = ResourceLoader.GetResource(SpriteID.ARCHERY_Interaction_CG);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.ARCHERY_Interaction_CG_Eyes);
                m_CGblush.localPosition = new Vector3(0f, 250f, 0f);
                break;
            case 25:
                m_CG = ResourceLoader.GetResource(SpriteID.NINJA_Interaction_CG);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.NINJA_Interaction_CG_Eyes);
                m_CGblush.localPosition = new Vector3(0f, 250f, 0f);
                break;
            case 26:
                m_CG = ResourceLoader.GetResource(SpriteID.PARTTIME_Interaction_CG);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.PARTTIME_Interaction_CG_Eyes);
                m_CGblush.localPosition = new Vector3(0f, 250f, 0f);
                break;
            case 27:
                m_CG = ResourceLoader.GetResource(SpriteID.SWIMMER_Interaction_CG);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.SWIMMER_Interaction_CG_Eyes);
                m_CGblush.localPosition = new Vector3(0f, 260f, 0f);
                break;
            case 28:
                m_CG = ResourceLoader.GetResource(SpriteID.Villain_Interaction_CG);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.Villain_Interaction_CG_Eyes);
                m_CGblush.localPosition = new Vector3(0f, 250f, 0f);
                break;
            case 29:
                m_CG = ResourceLoader.GetResource(SpriteID.Director_Interaction_CG);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.Director_Interaction_CG_Eyes);
                m_CGblush.localPosition = new Vector3(0f, 240f, 0f);
                break;
            case 30:
                m_CG = ResourceLoader.GetResource(SpriteID.Vampire_Interaction_CG);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.Vampire_Interaction_CG_Eyes);
                m_CGblush.localPosition = new Vector3(0f, 260f, 0f);
                break;
            case 31:
                m_CG = ResourceLoader.GetResource(SpriteID.Ghost_Interaction_CG);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.Ghost_Interaction_CG_Eyes);
                m_CGblush.localPosition = new Vector3(0f, 250f, 0f);
                break;
            case 32:
                m_CG = ResourceLoader.GetResource(SpriteID.Breakdance_Interaction_CG);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.Breakdance_Interaction_CG_Eyes);
                m_CGblush.localPosition = new Vector3(0f, 260f, 0f);
                break;
            case 33:
                m_CG = ResourceLoader.GetResource(SpriteID.Robo_Interaction_CG);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.Robo_Interaction_CG_Eyes);
                m_CGblush.localPosition = new Vector3(0f, 260f, 0f);
                break;
            default:
                break;
        }

        m_rootObj.transform.FindChild("LOWER_CENTER/cg_spot").GetComponent<SpriteRenderer>().sprite = m_CG;
        m_rootObj.transform.FindChild("LOWER_CENTER/cg_spot/eyes_closed").GetComponent<SpriteRenderer>().sprite = m_CGEyes;
        UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("LOWER_CENTER/cg_spot/eyes_closed").gameObject, false);
    }

    /// <summary>
    /// Like _AddSenpaiCG but with each character's Tanabata picture. The closed-eyes overlays are
    /// the regular ones, and the blush offsets are the same.
    /// </summary>
    private void _AddSenpaiTanabataCG()
    {
        if (m_CGblush == null)
        {
            m_CGblush = m_rootObj.transform.FindChild("LOWER_CENTER/cg_spot/blush");
        }
        UtilityLib.SafeSetActive(m_CGblush, false);

        switch (m_senpaiIndex)
        {
            case 0:
                m_CG = ResourceLoader.GetResource(SpriteID.NERD_Interaction_CG_Tanabata);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.NERD_Interaction_CG_Eyes);
                break;
            case 1:
                m_CG = ResourceLoader.GetResource(SpriteID.YOUNG_Interaction_CG_Tanabata);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.YOUNG_Interaction_CG_Eyes);
                m_CGblush.localPosition = new Vector3(5f, 240f, 0f);
                break;
            case 2:
                m_CG = ResourceLoader.GetResource(SpriteID.LAZY_Interaction_CG_Tanabata);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.LAZY_Interaction_CG_Eyes);
                break;
            case 3:
                m_CG = ResourceLoader.GetResource(SpriteID.ART_Interaction_CG_Tanabata);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.ART_Interaction_CG_Eyes);
                break;
            case 4:
                m_CG = ResourceLoader.GetResource(SpriteID.FESTIVAL_Interaction_CG_Tanabata);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.FESTIVAL_Interaction_CG_Eyes);
                break;
            case 5:
                m_CG = ResourceLoader.GetResource(SpriteID.SCIENCE_Interaction_CG_Tanabata);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.SCIENCE_Interaction_CG_Eyes);
                break;
            case 6:
                m_CG = ResourceLoader.GetResource(SpriteID.GAMER_Interaction_CG_Tanabata);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.GAMER_Interaction_CG_Eyes);
                break;
            case 7:
                m_CG = ResourceLoader.GetResource(SpriteID.GOURMET_Interaction_CG_Tanabata);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.GOURMET_Interaction_CG_Eyes);
                m_CGblush.localPosition = new Vector3(15f, 250f, 0f);
                break;
            case 8:
                m_CG = ResourceLoader.GetResource(SpriteID.DELINQUENT_Interaction_CG_Tanabata);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.DELINQUENT_Interaction_CG_Eyes);
                break;
            case 9:
                m_CG = ResourceLoader.GetResource(SpriteID.BASKETBALL_Interaction_CG_Tanabata);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.BASKETBALL_Interaction_CG_Eyes);
                break;
            case 10:
                m_CG = ResourceLoader.GetResource(SpriteID.DRAMA_Interaction_CG_Tanabata);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.DRAMA_Interaction_CG_Eyes);
                break;
            case 11:
                m_CG = ResourceLoader.GetResource(SpriteID.GOAT_Interaction_CG_Tanabata);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.GOAT_Interaction_CG_Eyes);
                break;
            case 12:
                m_CG = ResourceLoader.GetResource(SpriteID.CALLIGRAPHY_Interaction_CG_Tanabata);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.CALLIGRAPHY_Interaction_CG_Eyes);
                break;
            case 13:
                m_CG = ResourceLoader.GetResource(SpriteID.BUTLER_Interaction_CG_Tanabata);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.BUTLER_Interaction_CG_Eyes);
                break;
            case 14:
                m_CG = ResourceLoader.GetResource(SpriteID.COUNCIL_Interaction_CG_Tanabata);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.COUNCIL_Interaction_CG_Eyes);
                break;
            case 15:
                m_CG = ResourceLoader.GetResource(SpriteID.CRAMMER_Interaction_CG_Tanabata);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.CRAMMER_Interaction_CG_Eyes);
                break;
            case 16:
                m_CG = ResourceLoader.GetResource(SpriteID.IDOL_Interaction_CG_Tanabata);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.IDOL_Interaction_CG_Eyes);
                break;
            case 17:
                m_CG = ResourceLoader.GetResource(SpriteID.ROCKER_Interaction_CG_Tanabata);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.ROCKER_Interaction_CG_Eyes);
                break;
            case 18:
                m_CG = ResourceLoader.GetResource(SpriteID.SENSEI_Interaction_CG_Tanabata);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.SENSEI_Interaction_CG_Eyes);
                break;
            case 19:
                m_CG = ResourceLoader.GetResource(SpriteID.CHILDHOOD_Interaction_CG_Tanabata);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.CHILDHOOD_Interaction_CG_Eyes);
                break;
            case 20:
                m_CG = ResourceLoader.GetResource(SpriteID.DOCSENSEI_Interaction_CG_Tanabata);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.DOCSENSEI_Interaction_CG_Eyes);
                break;
            case 21:
                m_CG = ResourceLoader.GetResource(SpriteID.PLAYBOY_Interaction_CG_Tanabata);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.PLAYBOY_Interaction_CG_Eyes);
                break;
            case 22:
                m_CG = ResourceLoader.GetResource(SpriteID.CUPID_Interaction_CG_Tanabata);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.CUPID_Interaction_CG_Eyes);
                break;
            case 23:
                m_CG = ResourceLoader.GetResource(SpriteID.TEA_Interaction_CG_Tanabata);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.TEA_Interaction_CG_Eyes);
                m_CGblush.localPosition = new Vector3(0f, 250f, 0f);
                break;
            case 24:
                m_CG = ResourceLoader.GetResource(SpriteID.ARCHERY_Interaction_CG_Tanabata);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.ARCHERY_Interaction_CG_Eyes);
                m_CGblush.localPosition = new Vector3(0f, 250f, 0f);
                break;
            case 25:
                m_CG = ResourceLoader.GetResource(SpriteID.NINJA_Interaction_CG_Tanabata);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.NINJA_Interaction_CG_Eyes);
                m_CGblush.localPosition = new Vector3(0f, 250f, 0f);
                break;
            case 26:
                m_CG = ResourceLoader.GetResource(SpriteID.PARTTIME_Interaction_CG_Tanabata);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.PARTTIME_Interaction_CG_Eyes);
                m_CGblush.localPosition = new Vector3(0f, 250f, 0f);
                break;
            case 27:
                m_CG = ResourceLoader.GetResource(SpriteID.SWIMMER_Interaction_CG_Tanabata);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.SWIMMER_Interaction_CG_Eyes);
                m_CGblush.localPosition = new Vector3(0f, 260f, 0f);
                break;
            case 28:
                m_CG = ResourceLoader.GetResource(SpriteID.PARTTIME_Interaction_CG_Tanabata);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.PARTTIME_Interaction_CG_Eyes);
                m_CGblush.localPosition = new Vector3(0f, 250f, 0f);
                break;
            case 29:
                m_CG = ResourceLoader.GetResource(SpriteID.SWIMMER_Interaction_CG_Tanabata);
                m_CGEyes = ResourceLoader.GetResource(SpriteID.SWIMMER_Interaction_CG_Eyes);
                m_CGblush.localPosition = new Vector3(0f, 260f, 0f);
                break;
            default:
                break;
        }

        m_rootObj.transform.FindChild("LOWER_CENTER/cg_spot").GetComponent<SpriteRenderer>().sprite = m_CG;
        m_rootObj.transform.FindChild("LOWER_CENTER/cg_spot/eyes_closed").GetComponent<SpriteRenderer>().sprite = m_CGEyes;
        UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("LOWER_CENTER/cg_spot/eyes_closed").gameObject, false);
    }

    /// <summary>
    /// Reads the first touch each frame, except while the costume popup is open. Movement drags the
    /// cake, feeds _OnRubbingHearts in the tapping and tutorial-start states, and charges the love
    /// bar in LOVEMODE_RUBBING. A release in love mode shows the closing line, the explanation or
    /// the exit, and a new touch in LOVEMODE_TEXT leaves the scene.
    /// </summary>
    private void _UpdateInput(float dt)
    {
        if (m_costumePopup.gameObject.activeSelf)
        {
            return;
        }
        if (m_swipeSoundTimer > 0)
        {
            m_swipeSoundTimer -= dt;
        }

        if (TapHandler.TouchCount > 0)
        {
            m_touch = TapHandler.GetTouch(0);

            if (m_touch.deltaPosition.sqrMagnitude != 0)
            {
                if (b_isDragging)
                {
                    // Adds the raw screen-pixel movement to the cake's local position. In the cake
                    // states this runs after _CakeDrag has already set the world position for the
                    // same frame.
                    m_cakeButton.transform.localPosition = new Vector3(m_cakeButton.transform.localPosition.x + m_touch.deltaPosition.x, m_cakeButton.transform.localPosition.y + m_touch.deltaPosition.y, 0f);
                }

                if (m_state == InteractionsScene.State.MINIGAME_TAPPING || m_state == InteractionsScene.State.TUTORIAL_START)
                {
                    _OnRubbingHearts(dt, Camera.main.ScreenToWorldPoint(m_touch.position));
                }

                // Rub zones are fractions of the screen in touch pixels, whose origin is the
                // bottom-left. The bar strip is x between 0.078 and 0.742 of the width with y
                // below 0.220 of the height; the face zone is x between 0.195 and 0.586 with y
                // below 0.462. On a 1000 by 2000 screen the strip is x 78 to 742 with y under 440.
                if (m_state == State.LOVEMODE_RUBBING)
                {
                    // heart bar
                    float validX1 = 0.7421875f;
                    float validX0 = 0.078125f;
                    float validY1 = 0.22007042f;

                    // face
                    float validX3 = 0.5859375f;
                    float validX2 = 0.1953125f;
                    float validY3 = 0.4621479f;

                    // bar + face
                    if (m_touch.position.y < (validY1 * Screen.height) && m_touch.position.x < (validX1 * Screen.width) && m_touch.position.x > (validX0 * Screen.width))
                    {
                        // First charge of the love bar: the love header's bar_inner is hidden,
                        // m_barMoving is set to full width, and the first coloured segment is
                        // raised to sorting order 891.
                        if (m_barChargeCurrent == 0f)
                        {
                            UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("UPPER_CENTER/headerLoveMode/bar/bar_inner"), false);
                            m_barMoving.localScale = new Vector3(1f, 1.01f, 1f);
                            m_rootObj.transform.FindChild("UPPER_CENTER/headerLoveMode/bar/colored_bars").GetChild(0).GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 891;
                        }
                        if (!m_rootObj.transform.FindChild("LOWER_CENTER/cg_spot/eyes_closed").gameObject.activeSelf)
                        {
                            UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("LOWER_CENTER/cg_spot/eyes_closed").gameObject, true);
                        }
                        // 15 points per second of rubbing in either zone, so the 75-point love bar
                        // fills after 5 seconds. The bar shows 1 minus the fraction, so 30 points
                        // gives 0.6. Each rub also closes the eyes, refills the eye grace time and
                        // delays the finger guide.
                        m_barChargeCurrent += 15 * dt;
                        m_eyeCharge = 1f;
                        float loadPercent = Mathf.Lerp(1f, 0f, m_barChargeCurrent / m_barChargeMax);
                        if (m_barMoveAnim != null)
                        {
                            m_barMoveAnim.Delete();
                        }
                        m_barMovingLoveMode.localScale = new Vector3(loadPercent, 1.015f, 1f);

                        m_rubTutorialDelay = 1f;
                        if (m_fingerGuide.gameObject.activeSelf)
                        {
                            UtilityLib.SafeSetActive(m_fingerGuide, false);
                        }
                    }
                    else if (m_touch.position.y < (validY3 * Screen.height) && m_touch.position.x < (validX3 * Screen.width) && m_touch.position.x > (validX2 * Screen.width))
                    {
                        if (m_barChargeCurrent == 0f)
                        {
                            UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("UPPER_CENTER/headerLoveMode/bar/bar_inner"), false);
                            m_barMoving.localScale = new Vector3(1f, 1.01f, 1f);
                            m_rootObj.transform.FindChild("UPPER_CENTER/headerLoveMode/bar/colored_bars").GetChild(0).GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 891;
                        }
                        if (!m_rootObj.transform.FindChild("LOWER_CENTER/cg_spot/eyes_closed").gameObject.activeSelf)
                        {
                            UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("LOWER_CENTER/cg_spot/eyes_closed").gameObject, true);
                        }
                        m_barChargeCurrent += 15 * dt;
                        m_eyeCharge = 1f;
                        float loadPercent = Mathf.Lerp(1f, 0f, m_barChargeCurrent / m_barChargeMax);
                        if (m_barMoveAnim != null)
                        {
                            m_barMoveAnim.Delete();
                        }
                        m_barMovingLoveMode.localScale = new Vector3(loadPercent, 1.015f, 1f);

                        m_rubTutorialDelay = 1f;
                        if (m_fingerGuide.gameObject.activeSelf)
                        {
                            UtilityLib.SafeSetActive(m_fingerGuide, false);
                        }
                    }
                    else if (m_eyeCharge > 0f)
                    {
                        m_eyeCharge -= dt;
                    }
                    else if (m_rootObj.transform.FindChild("LOWER_CENTER/cg_spot/eyes_closed").gameObject.activeSelf)
                    {
                        UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("LOWER_CENTER/cg_spot/eyes_closed").gameObject, false);
                    }
                }
            }

            // A release always reopens the eyes in love mode. The closing line, explanation and
            // exit are all driven by releases, not presses.
            if (m_touch.phase == TouchPhase.Ended)
            {
                switch (m_state)
                {
                    case State.LOVEMODE_INTRO:
                        break;
                    case State.LOVEMODE_RUBBING:
                        if (m_rootObj.transform.FindChild("LOWER_CENTER/cg_spot/eyes_closed").gameObject.activeSelf)
                        {
                            UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("LOWER_CENTER/cg_spot/eyes_closed").gameObject, false);
                        }
                        // Releases within 1.5 seconds of completion are ignored here, through
                        // m_afterRubLock. If the love-mode explanation was seen before, the
                        // release exits. Otherwise the explanation, cover and OK are shown once,
                        // the FirstSLM key is saved, and the state becomes LOVEMODE_TEXT.
                        if (m_textSpace.gameObject.activeSelf && m_afterRubLock < 0f)
                        {
                            if (b_loveModeTutorialDone)
                            {
                                SceneManager.Instance.ExitCurrentScene();
								if(m_isFromGameScene)
									SceneManager.Instance.ExitCurrentScene();
                            }
                            else if (!PlayerPrefs.HasKey("FirstSLM" + m_senpaiIndex.ToString()))
                            {
                                if ((m_textSpace.gameObject.activeSelf) && (!m_SLMTextObj.gameObject.activeSelf))
                                {
                                    UtilityLib.SafeSetActive(m_textSpace, false);
                                    UtilityLib.SafeSetActive(m_SLMTextObj, true);
                                    UtilityLib.SafeSetActive(m_okButton, true);
                                    UtilityLib.SafeSetActive(m_okButtonPressed, true);
                                    UtilityLib.SafeSetActive(m_cover, true);
                                    m_cover.GetComponent<SpriteRenderer>().sortingOrder = 900;
                                    // Sorting orders for the explanation: cover 900, pressed OK
                                    // 1005, plain OK 1010, its label 1015, so the plain sprite and
                                    // its label draw above the pressed one.
                                    m_okButton.gameObject.GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 1010;
                                    m_okButton.FindChild("text").GetComponent<MeshRenderer>().sortingOrder = 1015;
                                    m_okButtonPressed.gameObject.GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 1005;
                                    PlayerPrefs.SetInt("FirstSLM" + m_senpaiIndex.ToString(), 1);
                                    m_state = State.LOVEMODE_TEXT;

                                }
                            }
                        }
                        // After the love bar overflows, the first release shows the character's
                        // line: one of three random lines for this index, from the Tanabata set
                        // when that outfit is worn. The continue prompt inside the text area stays
                        // hidden.
                        if ((m_barChargeCurrent > m_barChargeMax) && (!m_textSpace.gameObject.activeSelf))
                        {
                            UtilityLib.SafeSetActive(m_textSpace, true);
                            UtilityLib.SafeSetActive(m_textSpace.FindChild("continue"), false);
                            PRIRORA.UI.UIText textMsg = null;
                            if (b_isTanabataOutfit)
                            {
                                switch (UnityEngine.Random.Range(0, 3))
                                {
                                    case 0:
                                        textMsg = new PRIRORA.UI.UIText(m_textSpace.FindChild("text"), PRIRORA.UI.UIText.AnimType.NONE);
                                        textMsg.SetText(Translator.m_tanabataText1[m_senpaiIndex]);
                                        break;
                                    case 1:
                                        textMsg = new PRIRORA.UI.UIText(m_textSpace.FindChild("text"), PRIRORA.UI.UIText.AnimType.NONE);
                                        textMsg.SetText(Translator.m_tanabataText2[m_senpaiIndex]);
                                        break;
                                    case 2:
                                        textMsg = new PRIRORA.UI.UIText(m_textSpace.FindChild("text"), PRIRORA.UI.UIText.AnimType.NONE);
                                        textMsg.SetText(Translator.m_tanabataText3[m_senpaiIndex]);
                                        break;
                                    default:
                                        break;
                                }
                            }
                            else{
                                switch (UnityEngine.Random.Range(0, 3))
                                {
                                    case 0:
                                        textMsg = new PRIRORA.UI.UIText(m_textSpace.FindChild("text"), PRIRORA.UI.UIText.AnimType.NONE);
                                        textMsg.SetText(Translator.m_bigText1[m_senpaiIndex]);
                                        break;
                                    case 1:
                                        textMsg = new PRIRORA.UI.UIText(m_textSpace.FindChild("text"), PRIRORA.UI.UIText.AnimType.NONE);
                                        textMsg.SetText(Translator.m_bigText2[m_senpaiIndex]);
                                        break;
                                    case 2:
                                        textMsg = new PRIRORA.UI.UIText(m_textSpace.FindChild("text"), PRIRORA.UI.UIText.AnimType.NONE);
                                        textMsg.SetText(Translator.m_bigText3[m_senpaiIndex]);
                                        break;
                                    default:
                                        break;
                                }
                            }
                           
                        }
                        break;
                }

            }
            // A new touch on the explanation leaves the scene; the OK button has no case for
            // LOVEMODE_TEXT.
            if (m_touch.phase == TouchPhase.Began)
            {
                switch (m_state)
                {
                    case State.LOVEMODE_RUBBING:
                        break;
                    case State.LOVEMODE_TEXT:
                        SceneManager.Instance.ExitCurrentScene();
						if(m_isFromGameScene)
							SceneManager.Instance.ExitCurrentScene();
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Sweeps the love-mode finger guide in world space at 150 units per second along x between 0
    /// and 150 and 25 units per second along y between 0 and -200, reversing at each bound. It is
    /// hidden once the closing line is up, and it only moves while shown.
    /// </summary>
    private void _RubbingTutorial(float dt)
    {
        if (m_textSpace.gameObject.activeSelf)
        {
            UtilityLib.SafeSetActive(m_fingerGuide, false);
        }

        if (!m_fingerGuide.gameObject.activeSelf)
        {
            return;
        }

        if (m_horizontalDirection > 0)  // right
        {
            m_fingerGuide.position = new Vector3(m_fingerGuide.position.x + (150f * dt), m_fingerGuide.position.y, m_fingerGuide.position.z);
            if (m_fingerGuide.position.x > m_horizontalMax)
            {
                m_horizontalDirection = -1;
            }
        }
        else
        {
            m_fingerGuide.position = new Vector3(m_fingerGuide.position.x - (150f * dt), m_fingerGuide.position.y, m_fingerGuide.position.z);
            if (m_fingerGuide.position.x < m_horizontalMin)
            {
                m_horizontalDirection = 1;
            }
        }
        if (m_verticalDirection > 0)
        {
            m_fingerGuide.position = new Vector3(m_fingerGuide.position.x, m_fingerGuide.position.y + (25 * dt), m_fingerGuide.position.z);
            if (m_fingerGuide.position.y > m_verticalMax)
            {
                m_verticalDirection = -1;
            }
        }
        else
        {
            m_fingerGuide.position = new Vector3(m_fingerGuide.position.x, m_fingerGuide.position.y - (25 * dt), m_fingerGuide.position.z);
            if (m_fingerGuide.position.y < m_verticalMin)
            {
                m_verticalDirection = 1;
            }
        }
    }

    /// <summary>
    /// Brings the finger guide back 1 second after the last love-mode rub while the bar is not yet
    /// full. Once full, and until the closing line appears, each frame hides the guide, shows the
    /// picture's blush, the sparkles and the header's heart icon, and stores the interaction
    /// timestamp. m_afterRubLock counts down from that point.
    /// </summary>
    private void _RubbingAnimations(float dt)
    {
        if (m_rubTutorialDelay > 0f)
        {
            m_rubTutorialDelay -= dt;
        }
        else
        {
            if (!(m_barChargeCurrent > m_barChargeMax))
                UtilityLib.SafeSetActive(m_fingerGuide, true);
        }

        if (m_barChargeCurrent > m_barChargeMax)
        {
            if (!m_textSpace.gameObject.activeSelf)
            {
                UtilityLib.SafeSetActive(m_fingerGuide, false);
                UtilityLib.SafeSetActive(m_CGblush, true);

                UtilityLib.SafeSetActive(m_heartsSparkles, true);
                AnimationLib.AddSparkleAnimations(m_heartsSparkles.gameObject, 2f, 2.5f);

                UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("UPPER_CENTER/headerLoveMode/bar/heart").GetChild(0), true);
                if (b_isTanabataOutfit)
                {
                    DataManager.Instance.SetSecondSenpaiInteractionTimeStamp(m_senpaiIndex);
                }
                else if (b_isConfessionOutfit)
                {
                    WinterChristmasData.SetConfessionTimestamp(m_senpaiIndex, System.DateTime.Now);
                }
                else
                {
                    DataManager.Instance.SetSenpaiInteractionTimeStamp(m_senpaiIndex);
                }
            }
            m_afterRubLock -= dt;


        }
    }

    /// <summary>
    /// Rubbing hint for the highlighted heart. Each counted rub sets a 1-second delay that keeps
    /// the guide hidden. After that it appears on the heart and sweeps at 150 units per second
    /// horizontally and 25 vertically, turning at plus or minus m_rubbingSpace from the heart's
    /// centre, with the lower bound raised by 20. It runs in every state, but only while a
    /// highlighted heart is visible.
    /// </summary>
    private void _ShowFingerGuide(float dt)
    {
        if (m_activeHeartToTap != null && m_activeHeartToTap.gameObject.activeSelf)
        {
            if (m_fingerGuideDelay > 0f)
            {
                UtilityLib.SafeSetActive(m_fingerGuide, false);
                m_fingerGuideDelay -= dt;
            }
            else
            {
                if (!m_fingerGuide.gameObject.activeSelf)
                {
                    UtilityLib.SafeSetActive(m_fingerGuide, true);
                    m_fingerGuide.position = m_activeHeartToTap.position;
                }

                if (m_horizontalDirection2 > 0)  // right
                {
                    m_fingerGuide.position = new Vector3(m_fingerGuide.position.x + (150f * dt), m_fingerGuide.position.y, m_fingerGuide.position.z);
                    if (m_fingerGuide.position.x > m_activeHeartToTap.position.x + m_rubbingSpace)
                    {
                        m_horizontalDirection2 = -1;
                    }
                }
                else
                {
                    m_fingerGuide.position = new Vector3(m_fingerGuide.position.x - (150f * dt), m_fingerGuide.position.y, m_fingerGuide.position.z);
                    if (m_fingerGuide.position.x < m_activeHeartToTap.position.x - m_rubbingSpace)
                    {
                        m_horizontalDirection2 = 1;
                    }
                }
                if (m_verticalDirection2 > 0)
                {
                    m_fingerGuide.position = new Vector3(m_fingerGuide.position.x, m_fingerGuide.position.y + (25 * dt), m_fingerGuide.position.z);
                    if (m_fingerGuide.position.y > m_activeHeartToTap.position.y + m_rubbingSpace)
                    {
                        m_verticalDirection2 = -1;
                    }
                }
                else
                {
                    m_fingerGuide.position = new Vector3(m_fingerGuide.position.x, m_fingerGuide.position.y - (25 * dt), m_fingerGuide.position.z);
                    if (m_fingerGuide.position.y < (m_activeHeartToTap.position.y - m_rubbingSpace) + 20f)
                    {
                        m_verticalDirection2 = 1;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Loops the completion popup's stars: they grow from 1 to 1.3 over 1 second, hide, wait 0.5
    /// seconds, and show again at scale 1.
    /// </summary>
    private void _StarAnimation(float dt)
    {
        if (m_starRoot == null)
        {
            m_starRoot = m_tutorialComplete.FindChild("StarRoot");
        }

        if (m_starDelay > 0f)
        {
            m_starDelay -= dt;
        }
        else if (!m_starRoot.gameObject.activeSelf)
        {
            m_starAnimTimer = 0f;
            m_starRoot.localScale = m_starAnimationMin;
            UtilityLib.SafeSetActive(m_starRoot, true);
        }

        if (m_starRoot.gameObject.activeSelf)
        {
            m_starAnimTimer += dt;
            m_starRoot.localScale = Vector3.Lerp(m_starAnimationMin, m_starAnimationMax, m_starAnimTimer / 1f);

            if (m_starAnimTimer >= 1f)
            {
                m_starAnimTimer = 0f;
                m_starDelay = 0.5f;
                UtilityLib.SafeSetActive(m_starRoot, false);
            }
        }
    }

    /// <summary>
    /// Grows the costume popup's stars from 1 to 1.5 over 1 second once, then hides them.
    /// </summary>
    private void _StarRootAnimation(float dt)
    {
        if (m_costumeStarRoot.gameObject.activeSelf)
        {
            m_starAnimTimer2 += dt;
            m_costumeStarRoot.localScale = Vector3.Lerp(m_starAnimationMin2, m_starAnimationMax2, m_starAnimTimer2 / 1f);

            if (m_starAnimTimer2 >= 1f)
            {
                m_starAnimTimer2 = 0f;
                UtilityLib.SafeSetActive(m_costumeStarRoot, false);
            }
        }
    }

    /// <summary>
    /// Rubbing trail. On a moving touch, once the spawn gap has passed and the next pooled heart is
    /// free, that heart is placed at the touch with up to 25 units of random offset; the gap
    /// becomes 0.1 to 0.25 seconds, and the index cycles 0 to 9, so the pool needs at least ten
    /// children. Each active heart loses 250/255 alpha per second and grows by 1 per second, so it
    /// fades in about 1.02 seconds and is then reset and hidden.
    /// </summary>
    private void _RubbingEffects(float dt)
    {
        if (m_touch.phase == TouchPhase.Moved)
        {
            if (m_draggingEffectDelay <= 0f && !(m_heartsForRubbing.GetChild(m_itemToAppearIndex).gameObject.activeSelf))
            {
                Transform tempChild = m_heartsForRubbing.GetChild(m_itemToAppearIndex);
                tempChild.position = Camera.main.ScreenToWorldPoint(m_touch.position);
                tempChild.localPosition = new Vector3(tempChild.localPosition.x + UnityEngine.Random.Range(-25f, 25f), tempChild.localPosition.y + UnityEngine.Random.Range(-25f, 25f), 1f);
                UtilityLib.SafeSetActive(tempChild.gameObject, true);
                m_draggingEffectDelay = UnityEngine.Random.Range(0.1f, DELAY_PER_HEARTRAY_PULSE);
                m_itemToAppearIndex++;
                if (m_itemToAppearIndex > 9)
                {
                    m_itemToAppearIndex = 0;
                }
            }
            // The swipe sound plays at most once per 0.5 seconds; the gap is shared with heart
            // rubbing.
            if (m_swipeSoundTimer <= 0f)
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.PlaySFX(SoundManager.SfxID.Swipe);
                }
                m_swipeSoundTimer = 0.5f;
            }
        }

        if (m_draggingEffectDelay > 0f)
        {
            m_draggingEffectDelay -= dt;
            if (m_draggingEffectDelay < 0f)
            {
                m_draggingEffectDelay = 0f;
            }
        }

        for (int i = 0; i < m_heartsForRubbing.childCount; i++)
        {
            Transform testChild = m_heartsForRubbing.GetChild(i);
            if (testChild != null && testChild.gameObject.activeSelf == true)
            {
                Color newColor = testChild.GetComponent<SVGImporter.SVGRenderer>().color;
                newColor.a = newColor.a - (dt * m_effectSpeed / 255f);
                testChild.GetComponent<SVGImporter.SVGRenderer>().color = newColor;
                testChild.localScale = new Vector3(testChild.localScale.x + dt, testChild.localScale.y + dt, testChild.localScale.z);

                if (newColor.a < 0f)
                {
                    testChild.localScale = new Vector3(1.5f, 1.5f, 1f);
                    Color resetColor = testChild.GetComponent<SVGImporter.SVGRenderer>().color;
                    resetColor.a = 1f;
                    testChild.GetComponent<SVGImporter.SVGRenderer>().color = resetColor;
                    UtilityLib.SafeSetActive(testChild.gameObject, false);
                }
            }
        }
    }

    /// <summary>
    /// Puts message on the info popup's label and shows the popup with the confirm sound.
    /// </summary>
    private void _CreateInfoPanel(string title, string message)
    {
        m_buyCafeSpecialText.text = message;
        UtilityLib.SafeSetActive(m_infoPopup, true);
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }
    }

    /// <summary>
    /// Opening this frame pauses _UpdateScene until its OK button closes it on the second press.
    /// </summary>
    private void _ShowInteractionInfoPopUp()
    {
        UtilityLib.SafeSetActive(m_senpaiIIFrame, true);
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }
    }

    /// <summary>
    /// The first OK moves to page 2. The second resets to page 1 and closes the frame, so the popup
    /// opens on page 1 next time.
    /// </summary>
    private void _SenpaiIIOKButton()
    {
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }
        if (m_senpaiIIPageNumber == 1)
        {
            UtilityLib.SafeSetActive(m_senpaiIIpage1, false);
            UtilityLib.SafeSetActive(m_senpaiIIpage2, true);
            m_senpaiIIPageNumber = 2;
        }
        else
        {
            m_senpaiIIPageNumber = 1;
            UtilityLib.SafeSetActive(m_senpaiIIpage1, true);
            UtilityLib.SafeSetActive(m_senpaiIIpage2, false);
            UtilityLib.SafeSetActive(m_senpaiIIFrame, false);
        }
    }

    /// <summary>
    /// The links on page 2 leave through the same path as the tutorial's continue button, but pass
    /// isTutorial false to SenpaiScene.
    /// </summary>
    private void _ProceedToSenpaiPage()
    {
        _OnContinuePress(false);
    }

    #region Button OnClicks

    /// <summary>
    /// OK advances the tutorial screens: from TUTORIAL_REVISIT to the one-a-day caption and fill
    /// loop in TUTORIAL_HEARTS, then to the header in TUTORIAL_HEARTBAR, then to
    /// TUTORIAL_CAFESPECIAL with the buy button at half scale ready to grow. In either love-mode
    /// rubbing or intro state it leaves the scene; other states ignore it.
    /// </summary>
    private void _OnPressOk()
    {
        switch (m_state)
        {
            case InteractionsScene.State.TUTORIAL_REVISIT:
                UtilityLib.SafeSetActive(m_toContinueTextObj, false);
                m_cover.GetComponent<SpriteRenderer>().sortingOrder = 830;
                UtilityLib.SafeSetActive(m_oneADayTextObj, true);
                UtilityLib.SafeSetActive(m_fuschiaFill, true);
                UtilityLib.SafeSetActive(m_fuschiaFlash, false);
                UtilityLib.SafeSetActive(m_fuschiaFlash2, false);
                m_state = State.TUTORIAL_HEARTS;
                break;
            case InteractionsScene.State.TUTORIAL_HEARTS:
                UtilityLib.SafeSetActive(m_oneADayTextObj, false);
                UtilityLib.SafeSetActive(m_okButton, false);
                UtilityLib.SafeSetActive(m_okButtonPressed, false);
                UtilityLib.SafeSetActive(m_cover, false);
                UtilityLib.SafeSetActive(m_fuschiaFill, false);
                UtilityLib.SafeSetActive(m_heartHeader, true);
                m_state = State.TUTORIAL_HEARTBAR;
                break;
            case InteractionsScene.State.TUTORIAL_HEARTBAR:
                UtilityLib.SafeSetActive(m_7HeartsTextObj, false);
                UtilityLib.SafeSetActive(m_okButton, false);
                UtilityLib.SafeSetActive(m_okButtonPressed, false);
                UtilityLib.SafeSetActive(m_cover, false);
                UtilityLib.SafeSetActive(m_buyButton, true);
                m_buyButton.localScale = new Vector3(0.5f, 0.5f, 1f);
                // Created on the first TUTORIAL_HEARTBAR frame by _HeaderTutorial; the badge goes
                // back to scale 1 after the animation is deleted.
                m_scaleLevelAnim.Delete();
                m_barLevel.localScale = Vector3.one;
                m_state = State.TUTORIAL_CAFESPECIAL;
                break;
            case InteractionsScene.State.LOVEMODE_INTRO:
                SceneManager.Instance.ExitCurrentScene();
				if(m_isFromGameScene)
					SceneManager.Instance.ExitCurrentScene();
                break;

            case InteractionsScene.State.LOVEMODE_RUBBING:
                SceneManager.Instance.ExitCurrentScene();
				if(m_isFromGameScene)
					SceneManager.Instance.ExitCurrentScene();
                break;
            default:
                break;
        }
    }

    private void _OnHoverOk()
    {
        UtilityLib.SafeSetActive(m_okButton, false);
    }

    private void _OnOffOk()
    {
        UtilityLib.SafeSetActive(m_okButton, true);
    }

    /// <summary>
    /// Called with the touch's world position for every moving touch in MINIGAME_TAPPING and
    /// TUTORIAL_START. Only touches inside the square of half-size m_rubbingSpace around the
    /// visible highlighted heart count. Each call adds rate * dt to both the heart's charge and the
    /// bar; at rate 2 and 60 frames per second that is about 0.033 points a frame. The heart grows
    /// toward 1.5x and bursts at 5 points.
    /// </summary>
    private void _OnRubbingHearts(float dt, Vector3 touchWorldPos)
    {
        if (m_activeHeartToTap == null || !m_activeHeartToTap.gameObject.activeSelf)
        {
            return;
        }

        if (touchWorldPos.x > m_activeHeartToTap.position.x + m_rubbingSpace || touchWorldPos.x < m_activeHeartToTap.position.x - m_rubbingSpace)
        {
            return;
        }

        if (touchWorldPos.y > m_activeHeartToTap.position.y + m_rubbingSpace || touchWorldPos.y < m_activeHeartToTap.position.y - m_rubbingSpace)
        {
            return;
        }

        if (m_swipeSoundTimer <= 0f)
        {
            if (SoundManager.Instance != null)
            {
                SoundManager.Instance.PlaySFX(SoundManager.SfxID.Swipe);
            }
            m_swipeSoundTimer = 0.5f;
        }

        if (m_barChargeCurrent == 0f)
        {
            UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("UPPER_CENTER/header/bar/bar_inner"), false);
            m_rootObj.transform.FindChild("UPPER_CENTER/header/bar/colored_bars").GetChild(0).GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 835;
        }
        m_currentHeartCharge += m_rubbingChargeRate * dt;
        m_barChargeCurrent += m_rubbingChargeRate * dt;
        m_fingerGuideDelay = 1f;

        // The bar shows 1 minus charge / 75, kept at no more than 0.3 while the third segment is
        // filling; for example 52 points would give 0.307, shown as 0.3.
        float tempPercent = Mathf.Lerp(1f, 0f, m_barChargeCurrent / m_barChargeMax);
        if (m_heartBarFilled == 2 && tempPercent > 0.3f)
        {
            tempPercent = 0.3f;
        }
        m_barMoving.localScale = new Vector3(tempPercent, 1f, 1f);

        m_activeHeartToTap.localScale = Vector3.Lerp(m_baseHeartScale, m_maxHeartScale, m_currentHeartCharge / m_chargePerHeart);

        if (m_currentHeartCharge >= m_chargePerHeart)
        {
            _HeartExplosion();
        }

        // Reaching this segment's target ends the visit's session. The charge is clamped to the
        // target, and b_canPlayBecauseNewVisit goes false after the burst has already picked one
        // more heart. The state moves to the blush pause of the tutorial or the minigame, and the
        // segment count rises by one.
        if (m_barChargeCurrent >= m_barChargeTarget)
        {
            _HeartExplosion();
            m_barChargeCurrent = m_barChargeTarget;
            b_canPlayBecauseNewVisit = false;
            if (m_state == InteractionsScene.State.TUTORIAL_START)
            {
                m_state = InteractionsScene.State.TUTORIAL_BLUSH;
                UtilityLib.SafeSetActive(m_lightFlash, false);
                UtilityLib.SafeSetActive(m_darkFlash, false);
                UtilityLib.SafeSetActive(m_makeDokiTextObj, false);
                UtilityLib.SafeSetActive(m_blushTextObj, true);
            }
            else
            {
                m_state = InteractionsScene.State.MINIGAME_BLUSH;
            }

            UtilityLib.SafeSetActive(m_heartsSparkles, true);
            AnimationLib.AddSparkleAnimations(m_heartsSparkles.gameObject, 2f, 2.5f);
            m_heartBarFilled++;
            if (m_heartBarFilled == 2)
            {
                m_barMoving.localScale = new Vector3(0.3f, 1f, 1f);
            }
            // The third segment completes a heart: the filled bubble shows, the badge throbs and
            // gains a level, and today's completion flag is stored for the outfit, except in
            // replays.
            if (m_heartBarFilled >= 3)
            {
                UtilityLib.SafeSetActive(m_heartHeader.transform.FindChild("bar/bubble/filled"), true);
                _HeartExplosion2(m_barLevel);
                m_filledHearts++;
                m_throbTimer = 1f;
                m_throbTimer2 = 1f;
                _UpdateLevelCount();

                if (!b_isReplayTutorial)
                {
                    if (m_charClass.CurrentBody.IsTanabataOutfit)
                    {
                        DataManager.Instance.SetSecondSenpaiInteractionHeart(m_senpaiIndex, true);
                    }
                    else if (m_charClass.CurrentBody.IsWinterConfessionOutfit)
                    {
                        DataManager.Instance.SetHasDoneConfession(m_senpaiIndex, true);
                    }
                    else
                    {
                        DataManager.Instance.SetSenpaiInteractionHeart(m_senpaiIndex, true);
                    }
                }
                // Seventh heart: the buttons are hidden, the white cover is raised, 21 segments
                // and the timestamp are stored, and the normal bar is reset before LOVEMODE_INTRO.
                if (m_filledHearts >= 7)
                {
                    UtilityLib.SafeSetActive(m_buyButton, false);
                    UtilityLib.SafeSetActive(m_infoButton.transform, false);
                    UtilityLib.SafeSetActive(m_backButton, false);
                    UtilityLib.SafeSetActive(m_whiteCover.gameObject, true);
                    if (b_isTanabataOutfit)
                    {
                        DataManager.Instance.SetSecondSenpaiHeartSegments(m_senpaiIndex, 21); // 21 = segments for completed love type
                        DataManager.Instance.SetSecondSenpaiInteractionTimeStamp(m_senpaiIndex);
                    }
                    else if (m_charClass.CurrentBody.IsWinterConfessionOutfit)
                    {
                        DataManager.Instance.SetNewSLMSenpaiHearts(m_senpaiIndex, 21); // 21 = segments for completed love type
                        WinterChristmasData.SetConfessionTimestamp(m_senpaiIndex, System.DateTime.Now);
                    }
                    else
                    {
                        DataManager.Instance.SetSenpaiHeartSegments(m_senpaiIndex, 21); // 21 = segments for completed love type
                        DataManager.Instance.SetSenpaiInteractionTimeStamp(m_senpaiIndex);
                    }
                    m_state = State.LOVEMODE_INTRO;
                    m_heartBarFilled = 0;
                    m_barChargeCurrent = 0f;
                    UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("UPPER_CENTER/header/bar/bar_inner"), true);
                    m_barMoving.localScale = new Vector3(1f, 1.015f, 1f);
                }
                else
                {
                    // Fewer than seven hearts: the text area shows one of three random short lines
                    // for this character, and the buy button is hidden until tapping resumes.
                    UtilityLib.SafeSetActive(m_textSpace, true);
                    UtilityLib.SafeSetActive(m_textSpace.FindChild("continue"), false);
                    UtilityLib.SafeSetActive(m_buyButton, false);
                    PRIRORA.UI.UIText textMsg = null;
                    switch (UnityEngine.Random.Range(0, 3))
                    {
                        case 0:
                            textMsg = new PRIRORA.UI.UIText(m_textSpace.FindChild("text"), PRIRORA.UI.UIText.AnimType.NONE);
                            textMsg.SetText(Translator.m_smallText1[m_senpaiIndex]);
                            break;
                        case 1:
                            textMsg = new PRIRORA.UI.UIText(m_textSpace.FindChild("text"), PRIRORA.UI.UIText.AnimType.NONE);
                            textMsg.SetText(Translator.m_smallText2[m_senpaiIndex]);
                            break;
                        case 2:
                            textMsg = new PRIRORA.UI.UIText(m_textSpace.FindChild("text"), PRIRORA.UI.UIText.AnimType.NONE);
                            textMsg.SetText(Translator.m_smallText3[m_senpaiIndex]);
                            break;
                        default:
                            break;
                    }
                }

            }

            // Outside replays, progress is saved after every segment: the visit number, which
            // blocks another session until VisitCount rises, and segments + hearts * 3, where a
            // completed heart's segments are written as 0. For example, 2 segments and 3 hearts,
            // after filling the last segment, become 4 hearts and a stored 0 + 4 * 3 = 12.
            if (!b_isReplayTutorial)
            {
                if (m_heartBarFilled >= 3)
                {
                    m_heartBarFilled = 0;
                }
                if (b_isTanabataOutfit)
                {
                    DataManager.Instance.SetSecondSenpaiLastVisitNum(m_senpaiIndex, m_newVisitNum); // can only play cafe until the next move
                    DataManager.Instance.SetSecondSenpaiHeartSegments(m_senpaiIndex, m_heartBarFilled + (m_filledHearts * 3));
                }
                else if (b_isConfessionOutfit)
                {
                    DataManager.Instance.SetNewSLMSenpaiLastVisitNum(m_senpaiIndex, m_newVisitNum); // can only play cafe until the next move
                    DataManager.Instance.SetNewSLMSenpaiHearts(m_senpaiIndex, m_heartBarFilled + (m_filledHearts * 3));
                }
                else
                {
                    DataManager.Instance.SetSenpaiLastVisitNum(m_senpaiIndex, m_newVisitNum); // can only play cafe until the next move
                    DataManager.Instance.SetSenpaiHeartSegments(m_senpaiIndex, m_heartBarFilled + (m_filledHearts * 3));
                }
            }

            m_totalHeartPoints++;
            _SwitchFace(1, true, true);

            // The heart picked by the burst above is hidden and disabled, so nothing remains to
            // rub, and the 2-second blush starts.
            m_activeHeartToTap.localScale = m_baseHeartScale;
            UtilityLib.SafeSetActive(m_activeHeartToTap, false);
            m_activeHeartButton.IsEnabled = false;
            UtilityLib.SafeSetActive(m_activeHeartRay, false);
            m_blushCountdown = 2f;
        }
    }

    /// <summary>
    /// Handles both the header buy button and the popup's buy button, choosing by state, and
    /// ignores presses while the info or costume popup is open. TUTORIAL_CAFESPECIAL opens the free
    /// tutorial popup, and TUTORIAL_CAFEBUY closes it and shows the cake. MINIGAME_TAPPING opens
    /// the priced popup and moves to MINIGAME_CAKEDRAG; there, a press with at least 80 gems pays
    /// and reveals the cake.
    /// </summary>
    private void _OnPressBuy()
    {
        if (m_senpaiIIFrame.gameObject.activeSelf)
        {
            return;
        }
        if (m_costumePopup.gameObject.activeSelf)
        {
            return;
        }

        switch (m_state)
        {
            case InteractionsScene.State.TUTORIAL_CAFESPECIAL:
                UtilityLib.SafeSetActive(m_cafeSpecialTextObj, false);
                UtilityLib.SafeSetActive(m_cover, false);
                UtilityLib.SafeSetActive(m_buyButton, false);
                UtilityLib.SafeSetActive(m_buyPopup, true);
                m_buyPopupButton = m_buyPopup.FindChild("buy button");
                // The popup's buy button is wired once and reused by both the tutorial and the
                // paid flow. Its hover callbacks lower the label and hide it while pressed, and
                // restore both on release.
                if (m_uiBuyPopup==null)
                {
                    m_uiBuyPopup = UILib.AddDefaultButton(m_buyPopupButton, _OnPressBuy);
                    m_uiBuyPopup.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress), null);
                    Transform textTrans = m_buyPopupButton.FindChild("text");
                    MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();
                    m_uiBuyPopup.HoverOffDeleg = () =>
                    {
                        textTrans.localPosition = new Vector3(35.2f, 5.02002f, 0);
                        textMesh.enabled = true;
                    };
                    m_uiBuyPopup.HoverOverDeleg = () =>
                    {
                        textTrans.localPosition = new Vector3(35.2f, -3.48f, 0);
                        textMesh.enabled = false;
                    };
                }
                m_buyButtonText.text = "0";
                m_buyButtonText1.text = "0";
                UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("LOWER_LEFT/gem").gameObject, true);
                UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("LOWER_LEFT/coin").gameObject, true);
                // Gem and coin labels show balances clamped to their GameParam maximums. The
                // clamped gem value is kept as the starting point of the count animation.
                m_gemText.text = Mathf.Clamp((int)(PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems), 0, GameParam.MAX_GEMS).ToString();
                m_oldGems = Mathf.Clamp((int)(PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems), 0, GameParam.MAX_GEMS);
                m_coinText.text = Mathf.Clamp((int)(PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins), 0, GameParam.MAX_COINS).ToString();

                m_state = InteractionsScene.State.TUTORIAL_CAFEBUY;

                if(m_cakeButton != null)
                {
                    m_cakeButton.transform.position = m_cakeButtonInitPos;
                }

                if(m_cakeToDrag != null)
                {
                    m_cakeToDrag.transform.position = m_cakeButtonInitPos;
                }

                UtilityLib.SafeSetActive(m_heartHeader, false);


                // The drop target sits 150 units above the character's head.
                Vector3 tempGlowPos1 = m_senpaiTransform.transform.FindChild("torso/head").position;
                tempGlowPos1.y += 150f;
                m_headGlow.transform.position = tempGlowPos1;
                UtilityLib.SafeSetActive(m_headGlow, true);

                break;
            case InteractionsScene.State.TUTORIAL_CAFEBUY:
                UtilityLib.SafeSetActive(m_buyPopup, false);
                UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("LOWER_LEFT/gem").gameObject, false);
                UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("LOWER_LEFT/coin").gameObject, false);
                UtilityLib.SafeSetActive(m_cakeRoot, true);
                break;
            case InteractionsScene.State.MINIGAME_TAPPING:
                UtilityLib.SafeSetActive(m_cafeSpecialTextObj, false);
                UtilityLib.SafeSetActive(m_cover, false);
                UtilityLib.SafeSetActive(m_buyButton, false);
                UtilityLib.SafeSetActive(m_buyPopup, true);
                UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("LOWER_LEFT/gem").gameObject, true);
                UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("LOWER_LEFT/coin").gameObject, true);
                UtilityLib.SafeSetActive(m_activeHeartToTap, false);
                if (m_activeHeartButton != null)
                {
                    m_activeHeartButton.IsEnabled = false;
                }
                UtilityLib.SafeSetActive(m_activeHeartRay, false);
                m_buyPopupButton = m_buyPopup.FindChild("buy button");
                if (m_uiBuyPopup == null)
                {
                    m_uiBuyPopup = UILib.AddDefaultButton(m_buyPopupButton, _OnPressBuy);
                    m_uiBuyPopup.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress), null);
                    Transform textTrans = m_buyPopupButton.FindChild("text");
                    MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();
                    m_uiBuyPopup.HoverOffDeleg = () =>
                    {
                        textTrans.localPosition = new Vector3(35.2f, 5.02002f, 0);
                        textMesh.enabled = true;
                    };
                    m_uiBuyPopup.HoverOverDeleg = () =>
                    {
                        textTrans.localPosition = new Vector3(35.2f, -3.48f, 0);
                        textMesh.enabled = false;
                    };
                }
                
                // Below 80 gems, the popup's buy button is shown pressed and disabled with its
                // label hidden, and the description group is left as it was. Otherwise the
                // description group is shown.
                if ((int)(PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems) < 80)
                {
                    m_uiBuyPopup.SetPressedSprite();
                    m_uiBuyPopup.IsEnabled = false;
                    Transform textTrans = m_buyPopupButton.FindChild("text");
                    MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();
                    textTrans.localPosition = new Vector3(35.2f, -3.48f, 0);
                    textMesh.enabled = false;
                }
                else
                {
                    UtilityLib.SafeSetActive(m_buyTextGroup, true);
                }

                m_cancelPopupButton = m_buyPopup.FindChild("cancel button");
                if (m_uiClosePopup==null)
                {
                    m_uiClosePopup = UILib.AddDefaultButton(m_cancelPopupButton, _OnPressCancel);
                    m_uiClosePopup.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress), null);
                    Transform textTrans = m_cancelPopupButton.FindChild("text");
                    MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();
                    m_uiClosePopup.HoverOffDeleg = () =>
                    {
                        textTrans.localPosition = new Vector3(0, 5, 0);
                        textMesh.enabled = true;
                    };
                    m_uiClosePopup.HoverOverDeleg = () =>
                    {
                        textTrans.localPosition = new Vector3(0, -3.48f, 0);
                        textMesh.enabled = false;
                    };
                }
                m_buyButtonText.text = "80";
                m_buyButtonText1.text = "80";
                UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("LOWER_LEFT/gem").gameObject, true);
                UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("LOWER_LEFT/coin").gameObject, true);
                m_gemText.text = Mathf.Clamp((int)(PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems), 0, GameParam.MAX_GEMS).ToString();
                m_coinText.text = Mathf.Clamp((int)(PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins), 0, GameParam.MAX_COINS).ToString();

                m_state = InteractionsScene.State.MINIGAME_CAKEDRAG;

                if (m_cakeButton != null)
                {
                    m_cakeButton.transform.position = m_cakeButtonInitPos;
                }

                if (m_cakeToDrag != null)
                {
                    m_cakeToDrag.transform.position = m_cakeButtonInitPos;
                }

                UtilityLib.SafeSetActive(m_heartHeader, false);

                // For the paid cake the drop target sits 150 units above the head and 20 to the
                // right.
                Vector3 tempGlowPos = m_senpaiTransform.transform.FindChild("torso/head").position;
                tempGlowPos.y += 150f;
                tempGlowPos.x += 20f;
                m_headGlow.transform.position = tempGlowPos;
                UtilityLib.SafeSetActive(m_headGlow, true);
                break;
            case InteractionsScene.State.MINIGAME_CAKEDRAG:
                // The balance is checked again when the button is pressed. After 80 gems are
                // deducted, the popup's buttons are hidden, and the gem label counts from
                // m_oldGems to the new clamped balance over 1 second. The purchase flag is saved
                // and the cake appears only in that animation's end callback, which is attached
                // only when the two values differ.
                if ((int)(PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems) >= 80)
                {
                    SoundManager.Instance.PlaySFX(SoundManager.SfxID.Buy);
					DataManager.Instance.DecreaseGems(80);
                    UtilityLib.SafeSetActive(m_buyPopupButton, false);
                    UtilityLib.SafeSetActive(m_cancelPopupButton, false);
                    if (m_gemText != null)
                    {
                        int tempNewGems = Mathf.Clamp((int)(PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems), 0, GameParam.MAX_GEMS);

                        if (tempNewGems != m_oldGems)
                        {
                            AnimationBehavior tempGems = AnimationLib.CountAnimation(m_gemText, m_oldGems, tempNewGems, 1f, string.Empty);
                            tempGems.onEnd = () =>
                            {
                                DataManager.Instance.SetSenpaiInteractionCafe(m_senpaiIndex, true);
                                DataManager.Instance.SaveToDevice();
                                UtilityLib.SafeSetActive(m_buyPopup, false);
                                UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("LOWER_LEFT/gem").gameObject, false);
                                UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("LOWER_LEFT/coin").gameObject, false);
                                UtilityLib.SafeSetActive(m_cakeRoot, true);
                                UtilityLib.SafeSetActive(m_cakeAlpha, false);
                                UtilityLib.SafeSetActive(m_buyPopupButton, true);
                                UtilityLib.SafeSetActive(m_cancelPopupButton, true);
                            };
                        }

                        m_oldGems = tempNewGems;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Closes the priced popup and returns to tapping. The heart, ray and button come back only if
    /// the visit can still be played.
    /// </summary>
    private void _OnPressCancel()
    {
        UtilityLib.SafeSetActive(m_buyButton, true);
        UtilityLib.SafeSetActive(m_buyPopup, false);
        UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("LOWER_LEFT/gem").gameObject, false);
        UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("LOWER_LEFT/coin").gameObject, false);
        UtilityLib.SafeSetActive(m_activeHeartToTap, b_canPlayBecauseNewVisit);
        if (m_activeHeartButton != null)
        {
            m_activeHeartButton.IsEnabled = b_canPlayBecauseNewVisit;
        }
        UtilityLib.SafeSetActive(m_activeHeartRay, b_canPlayBecauseNewVisit);
        UtilityLib.SafeSetActive(m_heartHeader, true);
        UtilityLib.SafeSetActive(m_headGlow, false);

        m_state = InteractionsScene.State.MINIGAME_TAPPING;
    }

    private void _OnCakePress()
    {
    }

    /// <summary>
    /// Hovering the cake starts a drag; _CakeDrag ends it when the touch is released.
    /// </summary>
    private void _OnCakeOver()
    {
        b_isDragging = true;
    }

    private void _OnCakeOff()
    {
    }

    /// <summary>
    /// Fades to black, then hides this scene's root, sets b_isTutorialEnd and pushes SenpaiScene
    /// with the character index and isTutorial. When that scene returns, _UnpauseScene completes
    /// the exit.
    /// </summary>
    private void _OnContinuePress(bool isTutorial = true)
    {
        if (SceneManager.Instance != null)
        {
            TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, () =>
           {
               Root.SetActive(false);
               b_isTutorialEnd = true;

               SceneManager.Instance.SetCurrentSceneChild<SenpaiScene>(new object[] { m_senpaiIndex, isTutorial });
           });

        }
    }

    private void _OnTutorialFinish()
    {
        SceneManager.Instance.ExitCurrentScene();
		if(m_isFromGameScene)
			SceneManager.Instance.ExitCurrentScene();
    }

    public override void OnDeviceBackButtonPress()
    {
        _OnPressBack();
    }
    /// <summary>
    /// Back is ignored during the first tutorial but works in a replay. Otherwise it plays the
    /// cancel sound and leaves the scene.
    /// </summary>
    private void _OnPressBack()
    {
        if (b_isTutorial)
        {
            return;
        }
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
        }
        SceneManager.Instance.ExitCurrentScene();
		if(m_isFromGameScene)
			SceneManager.Instance.ExitCurrentScene();
    }

    /// <summary>
    /// Shows the info popup with the cafe special description, built from the same two translated
    /// strings as the buy popup's text.
    /// </summary>
    private void _OnCakeInfoPress()
    {
        _CreateInfoPanel(Translator.Translate(Translator.WordType.INTERACTION9), Translator.Translate(Translator.WordType.EXTRA102) + " " + Translator.Translate(Translator.WordType.EXTRA103));
    }

    private void _OnPressInfoOK()
    {
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }
        UtilityLib.SafeSetActive(m_infoPopup, false);
    }

    /// <summary>
    /// Closes the first-time costume popup and its cover, which lets tapping-state input and the
    /// heart rays run again.
    /// </summary>
    private void _OnPressCostumeOK()
    {
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }
        UtilityLib.SafeSetActive(m_costumePopup, false);
        UtilityLib.SafeSetActive(m_costumeCover, false);
        m_costumeOKButton.IsEnabled = false;
    }

    #endregion
}
