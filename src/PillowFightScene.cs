/*
 * Runs a timed tap minigame in which characters slide out of nine hiding spots, and tapping a
 * character's head while its hit window is open scores a pillow. _InitializeScene wires up the UI,
 * measures each spot's head bounds and builds the per-spot tables. _UpdateScene then drives the
 * State machine each frame: it calls _TrySpawnSenpai and _UpdateSenpai (or _UpdateSenpaiBonus) for
 * movement and attacks, and _UpdateInput or _UpdateInputBonus for taps. A character left out too
 * long raises its pillow, blocks taps while the pillow flies at the screen and adds three seconds
 * to the round timer. A 30 second round ending with more than TARGET_SCORE hits earns a 4 second
 * bonus in which all nine spots fill and no one attacks; _ShowResults then banks the score into
 * the pillow currency, and replay returns to Intro through _ResetGame.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using SVGImporter;
using PRIRORA.Animation;
using PRIRORA.UI;

public class PillowFightScene : Scene {
	/// <summary>
	/// Intro waits for a tap on the instruction cover, Ready plays the ready/go animation, Game
	/// runs the 30 s round, Bonus runs the 4 s bonus and Result shows the totals. Ending has no
	/// per-frame behaviour, and Size is the value held before initialization, which no update case
	/// handles.
	/// </summary>
	public enum State
    {
        Intro = 0,
        Ready,
        Game,
        Ending,
        Result,
        Bonus,
        Size
    }

    /// <summary>
    /// Round length in seconds. m_timer counts up from 0 toward it, and the circular timer shows
    /// m_timer / DEFAULT_TIME, so 15 s elapsed reads as 0.5.
    /// </summary>
    private const float DEFAULT_TIME = 30.0f;
    /// <summary>
    /// Bonus length in seconds; the bonus reuses m_timer, restarting it at 0 when the round ends.
    /// </summary>
    private const float BONUS_TIME = 4.0f;
    /// <summary>
    /// Serves two roles: a score strictly above it (11 or more) unlocks the bonus, and as the value
    /// of m_lockedSenpai it means no spot is attacking, since spot indices only run from 0 to 8.
    /// </summary>
    private const int TARGET_SCORE = 10;

    /// <summary>
    /// Stays Size, which no case in _UpdateScene handles, until _InitializeScene sets Intro.
    /// </summary>
    private State m_state = State.Size;

    /// <summary>
    /// Assigned at the end of _InitializeScene; _HasInitializeScene reports the scene ready only
    /// once this and m_rootObj are both set.
    /// </summary>
    private static PillowFightScene m_instance = null;
    public static PillowFightScene Instance
    {
        get
        {
            return m_instance;
        }
    }

    /// <summary>
    /// Instantiated PillowFightRoot prefab; every UI and spot lookup is a FindChild path beneath
    /// it.
    /// </summary>
    private GameObject m_rootObj;

    private Transform m_instructionsCover;
    private TextMeshPro m_instructionsText;

    /// <summary>
    /// Live hit counter in the HUD, rewritten after every accepted tap.
    /// </summary>
    private TextMeshPro m_hitCount;
    /// <summary>
    /// HUD pillow balance; it is rewritten with the new balance when results show.
    /// </summary>
    private TextMeshPro m_pillowCount;
    /// <summary>
    /// Results panel text showing only this round's score.
    /// </summary>
    private TextMeshPro m_pillowTotal;

    /// <summary>
    /// Hits this round, bonus hits included; it rises by at most one per tap.
    /// </summary>
    private int m_score;
    /// <summary>
    /// Level 0 to 3 derived from elapsed round time in _UpdateScene; it controls extra spawns,
    /// spawn delay and hit window length.
    /// </summary>
    private int m_difficulty;
    /// <summary>
    /// Pillow balance loaded from PajamaPillowData at init; _ShowResults adds the round score to it
    /// and saves it back.
    /// </summary>
    private int m_pillows;
    /// <summary>
    /// Elapsed seconds of the current round or bonus; attack hits add 3 to it.
    /// </summary>
    private float m_timer;

    private SVGAsset m_pillowHit;
    private SVGAsset m_pillowMiss;

    /// <summary>
    /// Collects the scene's TextMeshPro components as _InitializeScene finds them.
    /// </summary>
    private List<TextMeshPro> m_tmpList = new List<TextMeshPro>();

    private Transform m_resultsRoot;
    private Transform m_bonusRoot;
    private Transform m_pillowsRoot;
    private Transform m_ready;
    private Transform m_go;
    private Transform m_featherRoot;
    private Transform m_starRoot;

    /// <summary>
    /// All four stay hidden until _ShowResults, which shows either the open button or the locked
    /// one, never both.
    /// </summary>
    private Transform m_backButton;
    private Transform m_replayButton;
    private Transform m_openButton;
    private Transform m_lockedButton;

    /// <summary>
    /// The coloured glows flash in and out when an attack lands; the white glows fade in for the
    /// bonus and out when it ends.
    /// </summary>
    private SVGRenderer m_glowRight;
    private SVGRenderer m_glowLeft;
    private SVGRenderer m_whiteGlowRight;
    private SVGRenderer m_whiteGlowLeft;

    /// <summary>
    /// Character indices eligible to appear, built once in _InitializeScene.
    /// </summary>
    private List<int> m_senpaiList = new List<int>();
    /// <summary>
    /// Character indices currently placed at a spot. _AddSenpai picks only indices absent from this
    /// list, so no character appears twice at once; removing an index frees that character for
    /// reuse.
    /// </summary>
    private List<int> m_currentSenpai = new List<int>();
    /// <summary>
    /// Spots that have held a character. Entries are only ever added (once each, thanks to the
    /// Contains check), so the update loops visit every used spot each frame and skip it while it
    /// has no third child.
    /// </summary>
    private List<int> m_activeSpots = new List<int>();
    /// <summary>
    /// Spot transforms that slide between m_startingPoints and m_endingPoints. The code treats a
    /// third child (index 2) as the spot's character, so a child count below 3 means the spot is
    /// free.
    /// </summary>
    private List<Transform> m_senpaiSpots = new List<Transform>();
    /// <summary>
    /// Pillow under each spot, in the same order as m_senpaiSpots; it rises when the hit window
    /// runs low and flies at the screen during an attack.
    /// </summary>
    private List<Transform> m_pillowRoot = new List<Transform>();
    /// <summary>
    /// Pool of 12 tap effect items. An item counts as free while its local y is at or below -900,
    /// where it is parked again after its animation.
    /// </summary>
    private Transform[] m_itemsList = new Transform[12];
    private Transform[] m_warningList = new Transform[9];
    private SVGRenderer[] m_svgList = new SVGRenderer[12];
    /// <summary>
    /// Character index placed at each spot, kept so the index can be removed from m_currentSenpai
    /// when the character is destroyed.
    /// </summary>
    private int[] m_assignedSenpai = new int[9];
    /// <summary>
    /// Seconds until the next _TrySpawnSenpai call; on the first round the first spawn comes 0.5 s
    /// into Game.
    /// </summary>
    private float m_spawnDelay = 0.5f;
    /// <summary>
    /// Per-spot hit window and attack countdown in seconds. It is set to 1 (0.75 at difficulty 3)
    /// on a frame when the character moves while it is zero, and it only counts down once the
    /// character reaches its ending point. Below 0.5 the warning shows and the pillow rises, and
    /// below 0 the attack starts. A tap scores only while the value is above 0, and a hit sets it
    /// to 0.
    /// </summary>
    private float[] m_senpaiTimers = new float[9]; 

    private SenpaiState[] m_senpaiStates = new SenpaiState[9];

    /// <summary>
    /// World-space head bounds per spot, measured once in _InitializeScene and read by both tap
    /// handlers as hit rectangles.
    /// </summary>
    private List<float> m_minX = new List<float>();
    private List<float> m_maxX = new List<float>();
    private List<float> m_minY = new List<float>();
    private List<float> m_maxY = new List<float>();

    private AnimationBehavior[] m_senpaiPillowAnims = new AnimationBehavior[9];

    /// <summary>
    /// Per-spot attack phase, used only once a character sits at its ending point. Ready waits for
    /// the countdown and raises the pillow, Attacking flies the pillow at the player once the spot
    /// holds the lock, and Ending hides the spot and returns it to Ready.
    /// </summary>
    public enum SenpaiState
    {
        Ready = 0,
        Attacking,
        Ending,
        Size 
    }

    /// <summary>
    /// True sends a spot toward its ending point; false sends it back to its starting point, where
    /// its character is destroyed.
    /// </summary>
    private bool[] b_isSenpaiShowing = new bool[9];

    /// <summary>
    /// Spot whose pillow is currently flying at the player, or TARGET_SCORE when none is. Only one
    /// spot attacks at a time, and taps in Game are ignored while this holds a spot index.
    /// </summary>
    private int m_lockedSenpai = TARGET_SCORE;
    /// <summary>
    /// Slide speed in local units per second, applied separately to x and y. Spot 0 rises 160 units
    /// (y 100 to 260) in about 0.46 s. Spot 7 needs 360 units on y, about 1.03 s, while its 20 unit
    /// x move finishes in about 0.06 s.
    /// </summary>
    private float m_showSpeed = 350f;

    /// <summary>
    /// World position of a pillow at the moment it finished rising; the attack interpolates from
    /// here to the world origin.
    /// </summary>
    private Vector3 m_pillowPos = Vector3.zero;

    private Transform m_mainGameTimerRoot;
    private UILib.CircularTimer m_mainGameTimer;
    /// <summary>
    /// Prevents the final-seconds pulse on the timer from restarting every frame; _ResetGame clears
    /// it.
    /// </summary>
    private bool b_isTimerAnimating = false;

    private TapHandler.Touch m_touch;
    /// <summary>
    /// Seconds left before another tap is accepted; each accepted tap sets it to 0.25.
    /// </summary>
    private float m_tapDelay = 0.0f;
    /// <summary>
    /// Whether the tap being handled hit at least one character.
    /// </summary>
    private bool m_success = false;
    /// <summary>
    /// Elapsed seconds of the current 0.5 s pillow attack. It is reset to 0 when a pillow finishes
    /// rising.
    /// </summary>
    private float m_attackTimer;

    /// <summary>
    /// Index into m_itemsList and m_svgList of the item most recently returned by _GetReadyItem.
    /// </summary>
    private int m_itemIndex;

    /// <summary>
    /// Count of characters on screen. Spawns increment it and removals decrement it, clamped at
    /// zero; _TrySpawnSenpai compares it against 4 and 5 to cap extra spawns.
    /// </summary>
    private int m_totalSenpai = 0;

    /// <summary>
    /// Local positions for each spot transform, by spot index. STARTING is where a character begins
    /// and where it is removed, and ENDING is where it sits while it can attack. Spots 0 to 2 rise
    /// 160 units, spot 3 slides left 114 units, and the others move on both axes, for example spot
    /// 4 from (0, -300) to (33, -85).
    /// </summary>
    private Vector3 
    SPOT_0_STARTING = new Vector3(-250f, 100f, 0f),
    SPOT_0_ENDING = new Vector3(-250f, 260f, 0f),
    SPOT_1_STARTING = new Vector3(-115f, 100f, 0f),
    SPOT_1_ENDING = new Vector3(-115f, 260f, 0f),
    SPOT_2_STARTING = new Vector3(20f, 100f, 0f),
    SPOT_2_ENDING = new Vector3(20f, 260f, 0f),
    SPOT_3_STARTING = new Vector3(-220f, 47f, 0f),
    SPOT_3_ENDING = new Vector3(-334f, 47f, 0f),
    SPOT_4_STARTING = new Vector3(0f, -300f, 0f),
    SPOT_4_ENDING = new Vector3(33f, -85f, 0f),
    SPOT_5_STARTING = new Vector3(25f, -120f, 0f),
    SPOT_5_ENDING = new Vector3(25f, 60f, 0f),
    SPOT_6_STARTING = new Vector3(-80f, -250f, 0f),
    SPOT_6_ENDING = new Vector3(-150f, -50f, 0f),
    SPOT_7_STARTING = new Vector3(0f, -160f, 0f),
    SPOT_7_ENDING = new Vector3(20f, 200f, 0f),
    SPOT_8_STARTING = new Vector3(0f, -200f, 0f),
    SPOT_8_ENDING = new Vector3(140f, -50f, 0f);



    /// <summary>
    /// Filled in spot order in _InitializeScene, so index n holds SPOT_n's start and end.
    /// </summary>
    private List<Vector3> m_startingPoints = new List<Vector3>();
    private List<Vector3> m_endingPoints = new List<Vector3>();

    /// <summary>
    /// Requests nothing itself; HasLoadedResources reports readiness from ResourceLoader's shared
    /// loading state instead.
    /// </summary>
    public override void LoadResources()
    {
    
    }

    public override bool HasLoadedResources()
    {
        return ResourceLoader.HasFinishedLoading;
    }

    /// <summary>
    /// Each call starts the black fade-out transition. The scene counts as initialized once
    /// _InitializeScene has set both the static instance and the root object.
    /// </summary>
    protected override bool _HasInitializeScene()
    {
        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);

        if (m_instance != null && m_rootObj != null) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Builds the scene once: the candidate list, UI lookups with translated labels, the tap item
    /// pool, the spot tables and the timer. It then places a character at every spot to measure its
    /// head bounds, and hides them all again. Most lookups dereference their result directly, so
    /// each named child must exist in the prefab.
    /// </summary>
    protected override void _InitializeScene(params System.Object[] param)
    {
        // Every index below 9 qualifies even if unseen, so when DataManager.MAN_NUMBER is 9 or
        // more there are at least nine candidates, enough to fill all nine spots with distinct
        // characters. Higher indices join only once they have been seen.
        for (int i = 0; i < DataManager.MAN_NUMBER; ++i)
        {
            if (DataManager.Instance.IsSenpaiSeen(i) || i < 9)
            {
                m_senpaiList.Add(i);
            }
        }

        m_rootObj = ResourceLoader.GetResource(PrefabID.PillowFightRoot);
        if (m_rootObj != null)
        {
            UILib.AutoPositionOnScreen(m_rootObj);
            UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("bg"), new Vector3(Screen.width, Screen.height, 1));
            UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("cover"), new Vector3(Screen.width, Screen.height, 1));
            UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("instructionsCover"), new Vector3(Screen.width, Screen.height, 1));
            UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("classroomBG"), new Vector3(Screen.width, Screen.height, 1));
            UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("black"), new Vector3(Screen.width, Screen.height, 1));

            m_hitCount = m_rootObj.transform.FindChild("UPPER_RIGHT/Hits/count_text").GetComponent<TextMeshPro>();
            m_tmpList.Add(m_hitCount);
            m_resultsRoot = m_rootObj.transform.FindChild("MIDDLE_CENTER/resultsRoot");
            m_featherRoot = m_rootObj.transform.FindChild("MIDDLE_CENTER/featherRoot");
            m_starRoot = m_rootObj.transform.FindChild("MIDDLE_CENTER/starRoot");
            m_pillowsRoot = m_rootObj.transform.FindChild("UPPER_RIGHT/pillows");
            m_bonusRoot = m_rootObj.transform.FindChild("UPPER_CENTER/bonus");
            // The bonus banner stays hidden until the round ends with more than TARGET_SCORE hits.
            UtilityLib.SafeSetActive(m_bonusRoot.gameObject, false);

            m_glowLeft = m_rootObj.transform.FindChild("UPPER_LEFT/glow").GetComponent<SVGRenderer>();
            m_glowRight = m_rootObj.transform.FindChild("UPPER_RIGHT/glow").GetComponent<SVGRenderer>();
            m_whiteGlowLeft = m_rootObj.transform.FindChild("UPPER_LEFT/whiteGlow").GetComponent<SVGRenderer>();
            m_whiteGlowRight = m_rootObj.transform.FindChild("UPPER_RIGHT/whiteGlow").GetComponent<SVGRenderer>();

            // The balance shown in the HUD at the start is the stored currency, before this round
            // adds to it.
            m_pillows = PajamaPillowData.GetCurrentPillowCurrency();
            m_pillowCount = m_pillowsRoot.transform.FindChild("count_text").GetComponent<TextMeshPro>();
            if (m_pillowCount != null)
            {
                m_tmpList.Add(m_pillowCount);
                m_pillowCount.text = m_pillows.ToString();
            }
            m_pillowTotal = m_resultsRoot.transform.FindChild("bg/pillow/text").GetComponent<TextMeshPro>();
            if (m_pillowTotal != null)
            {
                m_tmpList.Add(m_pillowTotal);
            }

            m_instructionsCover = m_rootObj.transform.FindChild("instructionsCover");
            m_instructionsText = m_rootObj.transform.FindChild("MIDDLE_CENTER/instructions text").GetComponent<TextMeshPro>();
            // The instruction text is two translated lines separated by a blank line.
            m_instructionsText.text = Translator.Translate(Translator.WordType.EXTRA345) + "\n\n" + Translator.Translate(Translator.WordType.EXTRA346);
            m_tmpList.Add(m_instructionsText);

            m_backButton = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
            if (m_backButton != null)
            {
                // Back exits the scene. It is wired here but hidden until results show, so it
                // cannot be pressed mid-round.
                UIButton backBut = UILib.AddDefaultButton(m_backButton, _OnPressBack, true);
                backBut.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BackButtonPress));
            }
            UtilityLib.SafeSetActive(m_backButton.gameObject, false);

            m_replayButton = m_rootObj.transform.FindChild("LOWER_LEFT/replay");
            if (m_replayButton != null)
            {
                // Replay calls _ResetGame, which returns the scene to Intro without reloading it.
                UIButton replayBut = UILib.AddDefaultButton(m_replayButton, _ResetGame, true);
                replayBut.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));
            }
            TextMeshPro text1 = m_replayButton.FindChild("text").GetComponent<TextMeshPro>();
            m_tmpList.Add(text1);
                text1.text = Translator.Translate(Translator.WordType.SCHOOLFEST11);
            UtilityLib.SafeSetActive(m_replayButton.gameObject, false);

            m_openButton = m_rootObj.transform.FindChild("LOWER_RIGHT/open");
            if (m_openButton != null)
            {
                // Open leaves for the prize scene through _OpenPrize; _ShowResults shows it only
                // when the balance is 100 or more.
                UIButton openBut = UILib.AddDefaultButton(m_openButton, _OpenPrize, true);
                openBut.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress));
            }
            TextMeshPro text2 = m_openButton.FindChild("text").GetComponent<TextMeshPro>();
            m_tmpList.Add(text2);
                text2.text = Translator.Translate(Translator.WordType.EXTRA202);
            UtilityLib.SafeSetActive(m_openButton.gameObject, false);

            m_lockedButton = m_rootObj.transform.FindChild("LOWER_RIGHT/notEnough");
            TextMeshPro text3 = m_lockedButton.FindChild("text").GetComponent<TextMeshPro>();
            m_tmpList.Add(text3);
                // The label's (number) placeholder becomes 100, the same balance _ShowResults
                // requires before it shows the open button instead of this one.
                text3.text = Translator.Translate(Translator.WordType.EXTRA293).Replace("(number)", "100");
            UtilityLib.SafeSetActive(m_lockedButton.gameObject, false);

            // Both the ready root and its same-named child carry a TextMeshPro and receive the
            // same translated string; the go text below is handled the same way.
            m_ready = m_rootObj.transform.FindChild("MIDDLE_CENTER/ready text");
            TextMeshPro text4 = m_ready.GetComponent<TextMeshPro>();
            if (text4 != null)
            {
                m_tmpList.Add(text4);
                    UtilityLib.ChangeText(text4, Translator.Translate(Translator.WordType.EXTRA192) + "...");
            }
            TextMeshPro text5 = m_ready.FindChild("ready text").GetComponent<TextMeshPro>();
            if (text5 != null)
            {
                m_tmpList.Add(text5);
                    UtilityLib.ChangeText(text5, Translator.Translate(Translator.WordType.EXTRA192) + "...");
            }
            UtilityLib.SafeSetActive(m_ready.gameObject, false);

            m_go = m_rootObj.transform.FindChild("MIDDLE_CENTER/go text");
            TextMeshPro text6 = m_go.GetComponent<TextMeshPro>();
            if (text6 != null)
            {
                m_tmpList.Add(text6);
                    UtilityLib.ChangeText(text6, Translator.Translate(Translator.WordType.EXTRA193));
            }
            TextMeshPro text7 = m_go.FindChild("go text").GetComponent<TextMeshPro>();
            if (text7 != null)
            {
                m_tmpList.Add(text7);
                    UtilityLib.ChangeText(text7, Translator.Translate(Translator.WordType.EXTRA193));
            }
            UtilityLib.SafeSetActive(m_go.gameObject, false);

            // Graphics swapped onto a pooled tap item depending on whether the tap hit.
            m_pillowHit = ResourceLoader.GetResource(SVGAssetID.Pillow_Hit);
            m_pillowMiss = ResourceLoader.GetResource(SVGAssetID.Pillow_Miss);

            // The cover and instructions stay up through Intro; a touch that ends during Intro
            // hides them and starts the ready/go sequence.
            UtilityLib.SafeSetActive(m_instructionsCover, true);
            UtilityLib.SafeSetActive(m_instructionsText.gameObject, true);

            // Takes the first 12 children of itemRoot as the tap effect pool; _GetReadyItem hands
            // one out only while it sits at local y -900 or below.
            for (int j = 0; j < 12; j++)
            {
                m_itemsList[j] = m_rootObj.transform.FindChild("MIDDLE_CENTER/itemRoot").GetChild(j);
                m_svgList[j] = m_itemsList[j].GetComponent<SVGRenderer>();
            }

            // The order of these lookups fixes the spot index used by every per-spot array, the
            // SPOT vectors and the sorting switch in _UpdateSenpai. m_pillowRoot below lists the
            // same spots in the same order.
            m_senpaiSpots.Add(m_rootObj.transform.FindChild("classroom/cafe/bed/0"));
            m_senpaiSpots.Add(m_rootObj.transform.FindChild("classroom/cafe/bed/1"));
            m_senpaiSpots.Add(m_rootObj.transform.FindChild("classroom/cafe/bed/2"));
            m_senpaiSpots.Add(m_rootObj.transform.FindChild("classroom/cafe/bed/3"));
            m_senpaiSpots.Add(m_rootObj.transform.FindChild("classroom/cafe/desk/4"));
            m_senpaiSpots.Add(m_rootObj.transform.FindChild("classroom/cafe/duck/5"));
            m_senpaiSpots.Add(m_rootObj.transform.FindChild("classroom/cafe/animals/6"));
            m_senpaiSpots.Add(m_rootObj.transform.FindChild("classroom/cafe/animals/7"));
            m_senpaiSpots.Add(m_rootObj.transform.FindChild("classroom/cafe/animals/8"));

            m_pillowRoot.Add(m_rootObj.transform.FindChild("classroom/cafe/bed/0/pillow"));
            m_pillowRoot.Add(m_rootObj.transform.FindChild("classroom/cafe/bed/1/pillow"));
            m_pillowRoot.Add(m_rootObj.transform.FindChild("classroom/cafe/bed/2/pillow"));
            m_pillowRoot.Add(m_rootObj.transform.FindChild("classroom/cafe/bed/3/pillow"));
            m_pillowRoot.Add(m_rootObj.transform.FindChild("classroom/cafe/desk/4/pillow"));
            m_pillowRoot.Add(m_rootObj.transform.FindChild("classroom/cafe/duck/5/pillow"));
            m_pillowRoot.Add(m_rootObj.transform.FindChild("classroom/cafe/animals/6/pillow"));
            m_pillowRoot.Add(m_rootObj.transform.FindChild("classroom/cafe/animals/7/pillow"));
            m_pillowRoot.Add(m_rootObj.transform.FindChild("classroom/cafe/animals/8/pillow"));

            // Index n of each list must match spot n above, since movement reads
            // m_startingPoints[spot] and m_endingPoints[spot].
            m_startingPoints.Add(SPOT_0_STARTING);
            m_startingPoints.Add(SPOT_1_STARTING);
            m_startingPoints.Add(SPOT_2_STARTING);
            m_startingPoints.Add(SPOT_3_STARTING);
            m_startingPoints.Add(SPOT_4_STARTING);
            m_startingPoints.Add(SPOT_5_STARTING);
            m_startingPoints.Add(SPOT_6_STARTING);
            m_startingPoints.Add(SPOT_7_STARTING);
            m_startingPoints.Add(SPOT_8_STARTING);
            m_endingPoints.Add(SPOT_0_ENDING);
            m_endingPoints.Add(SPOT_1_ENDING);
            m_endingPoints.Add(SPOT_2_ENDING);
            m_endingPoints.Add(SPOT_3_ENDING);
            m_endingPoints.Add(SPOT_4_ENDING);
            m_endingPoints.Add(SPOT_5_ENDING);
            m_endingPoints.Add(SPOT_6_ENDING);
            m_endingPoints.Add(SPOT_7_ENDING);
            m_endingPoints.Add(SPOT_8_ENDING);

            Transform mainGame = m_rootObj.transform.FindChild("UPPER_LEFT");
            if (mainGame != null)
            {
                m_mainGameTimerRoot = mainGame.FindChild("timerRoot");
                if(m_mainGameTimerRoot != null)
                {
                    // Loads the circular timer graphic from Resources and parents it under the
                    // timer root with zero local offset and unit scale.
                    GameObject timerSVG = Instantiate(Resources.Load("Source/MiniGames/pillow fight/timerSVG")) as GameObject;
                    timerSVG.transform.parent = m_mainGameTimerRoot;
                    timerSVG.transform.localPosition = new Vector3(0f, 0f, 0f);
                    timerSVG.transform.localScale = new Vector3(1f, 1f, 1f);

                    SVGRenderer[] renderers = timerSVG.GetComponentsInChildren<SVGRenderer>(true);
                    for (int p = 0; p < renderers.Length; ++p)
                    {
                        // Adding 1000 keeps the timer above character parts and pillows, whose
                        // orders stay at 904 or below except during an attack, which uses 1800.
                        renderers[p].sortingOrder += 1000;
                    }

                    // CircularTimer wraps the graphic; _UpdateScene sets its Percentage every Game
                    // and Bonus frame.
                    m_mainGameTimer = new UILib.CircularTimer(timerSVG);
                }
            }

            // Places a character at each spot so its head renderer can be measured, which also
            // registers all nine spots in m_activeSpots. _HideAllSenpai at the end of this method
            // destroys these characters again. The bounds are world-space and captured once, at
            // each spot's placement at this moment.
            for (int i = 0; i < 9; ++i)
            {
                _AddSenpai(i);
                m_senpaiStates[i] = SenpaiState.Ready;

                // Both tap handlers read entries 0 to 8 of these lists by spot, so every spot must
                // yield a head here for the list indices to line up with spot indices.
                if (m_senpaiSpots[i].childCount > 2)
                {
                    Transform targetPart = m_senpaiSpots[i].GetChild(2).FindChild("torso/head");
                    if (targetPart != null)
                    {
                        m_minX.Add(targetPart.renderer.bounds.min.x);
                        m_maxX.Add(targetPart.renderer.bounds.max.x);
                        m_minY.Add(targetPart.renderer.bounds.min.y);
                        m_maxY.Add(targetPart.renderer.bounds.max.y);
                    }
                }
                    
                // Each spot's warning marker starts hidden and shows once that spot's countdown
                // drops below 0.5.
                m_warningList[i] = m_senpaiSpots[i].transform.FindChild("warning");
                UtilityLib.SafeSetActive(m_warningList[i].gameObject, false);
            }
        }

        // The score and hit display start at zero; _ResetGame repeats this for replays.
        m_score = 0;
        m_hitCount.text = m_score.ToString();

        // Set only after setup completes, so _HasInitializeScene cannot report the scene ready
        // while it is half built.
        m_instance = this;
        
        m_state = State.Intro;
        // Destroys the measuring characters, frees their indices and snaps every spot to its
        // starting point; m_totalSenpai, never raised during init, stays clamped at 0.
        _HideAllSenpai();
        b_isTimerAnimating = false;

        // The main game root is hidden while this scene runs and shown again in _DisposeScene.
        if (GameScene.Instance != null) {
            GameScene.Instance.Root.SetActive(false);
        }
    }

    /// <summary>
    /// Advances the state machine, then handles input every frame whatever the state:
    /// _UpdateInputBonus in Bonus, _UpdateInput otherwise. Ready, Ending, Result and Size do no
    /// work in the switch; Ready advances only through animation callbacks started by the intro
    /// tap.
    /// </summary>
    protected override void _UpdateScene(float dt)
    {
        switch(m_state)
        {
            case State.Intro:
                // Intro still runs character movement, although nothing spawns in this state.
                _UpdateSenpai(dt);
                break;
            case State.Game:
                if (m_timer < DEFAULT_TIME)
                {
                    m_timer += dt;
                    m_mainGameTimer.Percentage = m_timer/DEFAULT_TIME;

                    // Elapsed time sets the difficulty: 0 up to 10 s, 1 after 10 s, 2 after 20 s
                    // and 3 after 25 s. Because the spawn delay and hit window formulas use
                    // integer m_difficulty / 3, only level 3 shortens them. Level 1 and up allows
                    // a second spawn per cycle, and level 3 a third.
                    if(m_timer > 25f)
                    {
                        m_difficulty = 3;
                    }
                    else if(m_timer > 20f)
                    {
                        m_difficulty = 2;
                    }
                    else if(m_timer > 10f)
                    {
                        m_difficulty = 1;
                    }
                    else
                    {
                        m_difficulty = 0;
                    }

                    // Past 24 s, starts a single pulse on the timer; the flag keeps it from
                    // restarting every frame until _ResetGame clears it.
                    if(m_timer > 24f && !b_isTimerAnimating)
                    {
                        AnimationLib.PingPongLocalScaleGameObject(m_mainGameTimerRoot.gameObject, Vector3.one, 
                                       new Vector3(1.5f, 1.5f, 1f), 1.5f, false);
                        b_isTimerAnimating = true;
                    }
                    
                    // Counts the tap cooldown down only while the round runs; taps are refused
                    // while it is above zero.
                    if(m_tapDelay > 0f)
                    {
                        m_tapDelay -= dt;
                    }
                    
                    if(m_spawnDelay > 0f)
                    {
                        m_spawnDelay -= dt;
                    }
                    else
                    {
                        _TrySpawnSenpai();
                        // Integer division makes m_difficulty / 3 zero below level 3, so the next
                        // delay falls between 1 and 1.5 s. At level 3 it falls between 0.25 and
                        // 0.75 s.
                        m_spawnDelay = UnityEngine.Random.Range(1 - ((0.75f) * (m_difficulty / 3)), 1.5f - ((0.75f) * (m_difficulty / 3)));
                    }

                    // Moves characters and runs countdowns and attacks only while the round timer
                    // is running.
                    _UpdateSenpai(dt);
                }
                else if(m_score > TARGET_SCORE)
                {
                    // The round ended with 11 or more hits. m_timer restarts at 0 for the 4 s
                    // bonus, any attack lock is released, _SpawnAllSenpai fills every spot, and
                    // the bonus banner with sparkles and the white glows appear.
                    SoundManager.Instance.PlaySFX(SoundManager.SfxID.Sparkle);
                    m_timer = 0f;
                    m_lockedSenpai = TARGET_SCORE;
                    _SpawnAllSenpai();
                    UtilityLib.SafeSetActive(m_bonusRoot.gameObject, true);
                    AnimationLib.AddSparkleAnimations(m_bonusRoot.FindChild("sparkles").gameObject, 0.2f, 0.5f);
                    AnimationLib.LerpAlphaColorChange(m_whiteGlowLeft, 0f, 0.5f, 0.25f, false);
                    AnimationLib.LerpAlphaColorChange(m_whiteGlowRight, 0f, 0.5f, 0.25f, false);
                    m_state = State.Bonus;
                }
                else
                {
                    // The round ended with 10 hits or fewer, so it goes straight to results
                    // without a bonus.
                    _ShowResults();
                }
                break;
            case State.Ending:
                break;
            case State.Result:
                break;
            case State.Bonus:
                // The bonus spawns on a fixed 0.5 s cycle regardless of difficulty, refilling
                // spots freed by hits, and its timer display fills over BONUS_TIME instead of
                // DEFAULT_TIME.
                if(m_timer < BONUS_TIME)
                {
                    m_timer += dt;
                    m_mainGameTimer.Percentage = m_timer/BONUS_TIME;

                    if(m_tapDelay > 0f)
                    {
                        m_tapDelay -= dt;
                    }
                    
                    if(m_spawnDelay > 0f)
                    {
                        m_spawnDelay -= dt;
                    }
                    else
                    {
                        m_spawnDelay = 0.5f;
                        _TrySpawnSenpai();
                    }

                    _UpdateSenpaiBonus(dt);
                }
                else
                {
                    // When the bonus ends, the banner is hidden and the white glows fade back out
                    // before results show.
                    UtilityLib.SafeSetActive(m_bonusRoot.gameObject, false);
                    AnimationLib.LerpAlphaColorChange(m_whiteGlowLeft, 0.5f, 0f, 0.25f, false);
                    AnimationLib.LerpAlphaColorChange(m_whiteGlowRight, 0.5f, 0f, 0.25f, false);
                    _ShowResults();
                }
                break;
        }


        // Input runs after the state update, so a state change made this frame decides which
        // handler reads this frame's touch.
        if (m_state == State.Bonus)
        {
            _UpdateInputBonus(dt);
        }
        else
        {
            _UpdateInput(dt);
        }
    }

    protected override void _PauseScene()
    {

    }

    protected override void _UnpauseScene()
    {

    }

    /// <summary>
    /// Restores the main game root hidden in _InitializeScene.
    /// </summary>
    protected override void _DisposeScene()
    {
        if (GameScene.Instance != null) {
            GameScene.Instance.Root.SetActive(true);
        }
    }

    /// <summary>
    /// Places a random unused character at a spot. It records the character in m_currentSenpai and
    /// m_assignedSenpai, registers the spot in m_activeSpots, parents the character's first outfit
    /// prefab under the spot as child index 2, and marks the spot showing so the update loop slides
    /// it out. Callers set the spot's position and m_totalSenpai beforehand.
    /// </summary>
    private void _AddSenpai(int spot)
    {
        List<int> possibleSenpai = new List<int>();
        for (int i = 0; i < m_senpaiList.Count; ++i)
        {
            if (!m_currentSenpai.Contains(m_senpaiList[i]))
            {
                possibleSenpai.Add(m_senpaiList[i]);
            }
        }

        // If every candidate is already on screen it returns before touching the spot, which stays
        // empty.
        if (possibleSenpai.Count <= 0)
        {
            return;
        }

        int senpaiIndex = possibleSenpai[UnityEngine.Random.Range(0, possibleSenpai.Count)];
        m_currentSenpai.Add(senpaiIndex);

        // The Contains check keeps m_activeSpots free of duplicates, so the update loops move each
        // spot once per frame.
        if (!m_activeSpots.Contains(spot))
        {
            m_activeSpots.Add(spot);
        }
            
        if(m_senpaiSpots[spot].childCount > 2)
        {
            _ShowSenpai(spot);
        }
        m_assignedSenpai[spot] = senpaiIndex;

        // Always uses the character's first outfit and first headgear entry.
        PrefabID characterPrefab = CharacterManager.Instance.GetCharacterFromIndex(senpaiIndex).CharacterOutfitList[0];
        GameObject charobj = ResourceLoader.GetResource(characterPrefab);
        charobj.transform.parent = m_senpaiSpots[spot];

        SVGAssetID headgear = CharacterManager.Instance.GetCharacterFromIndex(senpaiIndex).CharacterHeadGearList[0][0];
        SVGAsset sasset = ResourceLoader.GetResource(headgear);
        // The same headgear graphic also replaces the face on the upper-right target display, so
        // that display shows the most recently added character.
        m_rootObj.transform.FindChild("UPPER_RIGHT/Target/face").GetComponent<SVGRenderer>().vectorGraphics = sasset;
        charobj.transform.FindChild("torso/head").GetComponent<SVGRenderer>().vectorGraphics = sasset;

        charobj.transform.localPosition = Vector3.zero;
        charobj.transform.localScale = Vector3.one;
        // Plays the PillowFight clip at speed 0, holding the character in that clip's pose instead
        // of animating it.
        charobj.GetComponent<Animator>().Play("PillowFight");
        charobj.GetComponent<Animator>().speed = 0;

        // Sorting base by spot: 845 for spots 0 to 4, 895 for spot 5 and 901 for spots 6 to 8, so
        // higher spots draw over lower ones. Each pillow's order is later set to match these
        // ranges.
        if(spot < 5)
        {
            _SenpaiLayer(charobj, 845);
        }
        else if (spot == 5) 
        {
            _SenpaiLayer(charobj, 895);
        }
        else
        {
            _SenpaiLayer(charobj, 901);
        }
        _ShowSenpai(spot);
    }

    /// <summary>
    /// Orders the four body parts from order (left shoulder, drawn behind) to order + 3 (right
    /// shoulder, drawn in front), so base 845 gives 845 to 848. It also moves them to the UI layer.
    /// </summary>
    private void _SenpaiLayer(GameObject charobj, int order)
    {
        int layer = LayerMask.NameToLayer("UI");

        charobj.transform.FindChild("torso").GetComponent<SVGRenderer>().sortingOrder = order + 1;
        charobj.transform.FindChild("torso/head").GetComponent<SVGRenderer>().sortingOrder = order + 2;
        charobj.transform.FindChild("torso/rightShoulder").GetComponent<SVGRenderer>().sortingOrder = order + 3;
        charobj.transform.FindChild("torso/leftShoulder").GetComponent<SVGRenderer>().sortingOrder = order;

        charobj.transform.FindChild("torso").gameObject.layer = layer;
        charobj.transform.FindChild("torso/head").gameObject.layer = layer;
        charobj.transform.FindChild("torso/rightShoulder").gameObject.layer = layer;
        charobj.transform.FindChild("torso/leftShoulder").gameObject.layer = layer;
    }

    /// <summary>
    /// Reads only the first touch. A touch ending during Intro starts the ready/go sequence. A
    /// touch beginning during Game or Bonus throws a pillow effect at the tap point, hits every
    /// character whose measured head rectangle contains it and whose timer is running, and starts a
    /// 0.25 s tap cooldown.
    /// </summary>
    private void _UpdateInput(float dt)
    {
        if(TapHandler.TouchCount > 0)
        {
            m_touch = TapHandler.GetTouch(0);
            // Timeline from the tap: the ready text slides in from x -800 over 0.5 s, shrinks to
            // 0.25 over 0.5 s and hides. The go text then grows from 0.1 to full size over 0.5 s,
            // holds for another 0.5 s (a lerp to the same scale) and hides. Only then does m_state
            // become Game, about 2 s after the tap; taps that begin in Ready are ignored.
            if(m_touch.phase == TouchPhase.Ended && m_state == State.Intro)
            {
                UtilityLib.SafeSetActive(m_instructionsCover, false);
                UtilityLib.SafeSetActive(m_instructionsText.gameObject, false);
                m_state = State.Ready;

                m_ready.localPosition = new Vector3(-800f, 150f, 0f);
                m_ready.localScale = new Vector3(1f, 1f, 1f);
                UtilityLib.SafeSetActive(m_ready.gameObject, true);
                AnimationBehavior ready = AnimationLib.LerpLocalPosGameObject(m_ready.gameObject, new Vector3(0f, 150f, 0f), 0.5f);
                    ready.onEnd = () => 
                    {
                        AnimationBehavior ready2 = AnimationLib.LerpLocalScaleGameObject(m_ready.gameObject, new Vector3(0.25f, 0.25f, 0.25f), 0.5f);
                            ready2.onEnd = () =>
                            {
                                UtilityLib.SafeSetActive(m_ready.gameObject, false);

                                m_go.localScale = new Vector3(0.1f, 0.1f, 1f);
                                UtilityLib.SafeSetActive(m_go.gameObject, true);
                                AnimationBehavior go = AnimationLib.LerpLocalScaleGameObject(m_go.gameObject, new Vector3(1f, 1f, 1f), 0.5f);
                                    go.onEnd = () =>
                                    {
                                        AnimationBehavior go1 = AnimationLib.LerpLocalScaleGameObject(m_go.gameObject, new Vector3(1f, 1f, 1f), 0.5f);
                                            go1.onEnd = () =>
                                            {
                                                UtilityLib.SafeSetActive(m_go.gameObject, false);
                                                UtilityLib.SafeSetActive(m_instructionsCover, false);
                                                m_state = State.Game;
                                            };
                                    };
                            };
                    };
            }
            if (m_touch.phase == TouchPhase.Began)
            {
                if (m_state == State.Game || m_state == State.Bonus)
                {
                    // Taps are dropped during the cooldown and while a spot's pillow attack holds
                    // the lock.
                    if (m_tapDelay > 0f || m_lockedSenpai != TARGET_SCORE)
                    {
                        return;
                    }

                    m_success = false;
                    // ScreenToWorldPoint converts the touch into world space so it can be compared
                    // with the world-space head bounds captured in _InitializeScene.
                    Vector3 tapPos = Camera.main.ScreenToWorldPoint(m_touch.position);

                    // Every spot is checked, so a tap where head rectangles overlap can hit
                    // several characters, yet the score rises by only one per tap. Only characters
                    // whose m_senpaiTimers entry is above zero count.
                    for(int i = 0; i < 9; i++)
                    {
                        if (tapPos.x > m_minX[i] && tapPos.x < m_maxX[i] && tapPos.y > m_minY[i] && tapPos.y < m_maxY[i])
                        {
                                if (m_senpaiTimers[i] > 0f)
                                {
                                    m_success = true;
                                    m_senpaiTimers[i] = 0f;
                                    // _DelayedHideSenpai sends the hit character back toward its
                                    // starting point after 0.25 s.
                                    _DelayedHideSenpai(i);
                                    SoundManager.Instance.PlaySFX(SoundManager.SfxID.PillowThrow);
                                }
                        }
                    }

                    // Takes a parked item from the pool. A 0.25 s tap cooldown and a 0.25 s
                    // animation that parks each item again mean few of the 12 are out at once.
                    Transform itemToSpawn = _GetReadyItem();
                    itemToSpawn.transform.position = new Vector3(tapPos.x, tapPos.y, 0f);
                    itemToSpawn.transform.rotation = Quaternion.Euler(Vector3.zero);
                    if (m_success)
                    {
                        m_svgList[m_itemIndex].vectorGraphics = m_pillowHit;
                    }
                    else
                    {
                        m_svgList[m_itemIndex].vectorGraphics = m_pillowMiss;
                    }

                    // Spins the item to a random angle within ±50 degrees and scales it to 1.5
                    // over 0.25 s. When the scaling ends it shows a feather burst, plus a star
                    // burst and the hit sound on a hit, then parks the item at y -900 with scale 2
                    // so _GetReadyItem can reuse it.
                    float randomZ = UnityEngine.Random.Range(-50f, 50f);
                    AnimationLib.LerpLocalRotationGameObject(itemToSpawn.gameObject, new Vector3(0f, 0f, randomZ), 0.25f);

                    AnimationBehavior item = AnimationLib.LerpLocalScaleGameObject(itemToSpawn.gameObject, new Vector3(1.5f, 1.5f, 1f), 0.25f);
                        item.onEnd = () =>
                        {
                            m_featherRoot.position = itemToSpawn.position;
                            m_featherRoot.localScale = Vector3.one * 0.25f;
                            UtilityLib.SafeSetActive(m_featherRoot.gameObject, true);
                            AnimationBehavior item1 = AnimationLib.LerpLocalScaleGameObject(m_featherRoot.gameObject, new Vector3(1f, 1f, 1f), 0.25f);
                                item1.onEnd = () =>
                                {
                                    m_featherRoot.localScale = Vector3.one * 0.25f;
                                    UtilityLib.SafeSetActive(m_featherRoot.gameObject, false);
                                };

                            if (m_svgList[m_itemIndex].vectorGraphics == m_pillowHit || m_success)
                            {
                                m_starRoot.position = itemToSpawn.position;
                                m_starRoot.localScale = Vector3.one * 0.25f;
                                UtilityLib.SafeSetActive(m_starRoot.gameObject, true);

                                AnimationBehavior item2 = AnimationLib.LerpLocalScaleGameObject(m_starRoot.gameObject, new Vector3(1.5f, 1.5f, 1f), 0.25f);
                                item2.onEnd = () =>
                                {
                                    m_starRoot.localScale = Vector3.one * 0.25f;
                                    UtilityLib.SafeSetActive(m_starRoot.gameObject, false);
                                };
                                SoundManager.Instance.PlaySFX(SoundManager.SfxID.PillowHit);
                            }

                            itemToSpawn.localScale = new Vector3(2f, 2f, 1f);
                            itemToSpawn.localPosition = new Vector3(0f, -900f, 0f);
                        };

                    // The cooldown is set whether or not the tap hit, so misses also limit the tap
                    // rate.
                    m_tapDelay = 0.25f;
                    if (m_success)
                    {
                        m_score++;
                    }
                    m_hitCount.text = m_score.ToString();
                }
                    
            }
        }
    }

    /// <summary>
    /// Bonus version of the tap handling: the same hit test and pillow effect, but with no lock
    /// check, since no spot attacks in the bonus, and no Intro handling. m_success is cleared again
    /// after scoring.
    /// </summary>
    private void _UpdateInputBonus(float dt)
    {
        if(TapHandler.TouchCount > 0)
        {
            m_touch = TapHandler.GetTouch(0);
            if (m_touch.phase == TouchPhase.Began)
            {
                if (m_state == State.Bonus)
                {
                    if (m_tapDelay > 0f)
                    {
                        return;
                    }

                    m_success = false;
                    Vector3 tapPos = Camera.main.ScreenToWorldPoint(m_touch.position);

                    for(int i = 0; i < 9; i++)
                    {
                        if (tapPos.x > m_minX[i] && tapPos.x < m_maxX[i] && tapPos.y > m_minY[i] && tapPos.y < m_maxY[i])
                        {
                                if (m_senpaiTimers[i] > 0f)
                                {
                                    m_success = true;
                                    m_senpaiTimers[i] = 0f;
                                    _DelayedHideSenpai(i);
                                    SoundManager.Instance.PlaySFX(SoundManager.SfxID.PillowThrow);
                                }
                        }
                    }

                    Transform itemToSpawn = _GetReadyItem();
                    itemToSpawn.transform.position = new Vector3(tapPos.x, tapPos.y, 0f);
                    itemToSpawn.transform.rotation = Quaternion.Euler(Vector3.zero);
                    if (m_success)
                    {
                        m_svgList[m_itemIndex].vectorGraphics = m_pillowHit;
                    }
                    else
                    {
                        m_svgList[m_itemIndex].vectorGraphics = m_pillowMiss;
                    }

                    float randomZ = UnityEngine.Random.Range(-50f, 50f);
                    AnimationLib.LerpLocalRotationGameObject(itemToSpawn.gameObject, new Vector3(0f, 0f, randomZ), 0.25f);

                    AnimationBehavior item = AnimationLib.LerpLocalScaleGameObject(itemToSpawn.gameObject, new Vector3(1.5f, 1.5f, 1f), 0.25f);
                        item.onEnd = () =>
                        {
                            m_featherRoot.position = itemToSpawn.position;
                            m_featherRoot.localScale = Vector3.one * 0.25f;
                            UtilityLib.SafeSetActive(m_featherRoot.gameObject, true);
                            AnimationBehavior item1 = AnimationLib.LerpLocalScaleGameObject(m_featherRoot.gameObject, new Vector3(1f, 1f, 1f), 0.25f);
                                item1.onEnd = () =>
                                {
                                    m_featherRoot.localScale = Vector3.one * 0.25f;
                                    UtilityLib.SafeSetActive(m_featherRoot.gameObject, false);
                                };

                            if (m_svgList[m_itemIndex].vectorGraphics == m_pillowHit || m_success)
                            {
                                m_starRoot.position = itemToSpawn.position;
                                m_starRoot.localScale = Vector3.one * 0.25f;
                                UtilityLib.SafeSetActive(m_starRoot.gameObject, true);

                                AnimationBehavior item2 = AnimationLib.LerpLocalScaleGameObject(m_starRoot.gameObject, new Vector3(1.5f, 1.5f, 1f), 0.25f);
                                item2.onEnd = () =>
                                {
                                    m_starRoot.localScale = Vector3.one * 0.25f;
                                    UtilityLib.SafeSetActive(m_starRoot.gameObject, false);
                                };

                                SoundManager.Instance.PlaySFX(SoundManager.SfxID.PillowHit);
                            }

                            itemToSpawn.localScale = new Vector3(2f, 2f, 1f);
                            itemToSpawn.localPosition = new Vector3(0f, -900f, 0f);
                        };

                    m_tapDelay = 0.25f;
                    if (m_success)
                    {
                        m_score++;
                    }
                    m_hitCount.text = m_score.ToString();
                    m_success = false;
                }
                
            }
        }
    }

    /// <summary>
    /// Uses the same sliding as _UpdateSenpai: showing spots move to their ending points, and
    /// hidden ones move back to their starting points, where the character is destroyed. Unlike
    /// _UpdateSenpai it never counts m_senpaiTimers down and has no attack phase, so a character
    /// that is out stays there and stays hittable until a tap sends it back.
    /// </summary>
    private void _UpdateSenpaiBonus(float dt)
    {
        for (int i = 0; i < m_activeSpots.Count; ++i)
        {
            int spot = m_activeSpots[i];
            if (m_senpaiSpots[spot].childCount > 2)
            {
                if(b_isSenpaiShowing[spot])
                {
                    // x and y each step by m_showSpeed * dt toward the target and clamp on
                    // overshoot, so the exact equality tests below are eventually met. The two
                    // axes move in the same frame, each finishing on its own.
                    if (m_senpaiSpots[spot].localPosition.x < m_endingPoints[spot].x)
                    {
                        if (m_senpaiTimers[spot] == 0f)
                        {
                            // Starts the hit window on a frame when the character moves; with
                            // integer m_difficulty / 3 this gives 1 below level 3 and 0.75 at
                            // level 3.
                            m_senpaiTimers[spot] = 1f - ((0.25f) * (m_difficulty / 3));
                        }
                        m_senpaiSpots[spot].localPosition = new Vector3(m_senpaiSpots[spot].localPosition.x + 
                                                            m_showSpeed * dt, m_senpaiSpots[spot].localPosition.y, 
                                                            m_senpaiSpots[spot].localPosition.z);
                        if (m_senpaiSpots[spot].localPosition.x > m_endingPoints[spot].x)
                        {
                            m_senpaiSpots[spot].localPosition = new Vector3(m_endingPoints[spot].x, m_senpaiSpots[spot].localPosition.y, 
                                                                m_senpaiSpots[spot].localPosition.z);
                        }
                    }
                    else if (m_senpaiSpots[spot].localPosition.x > m_endingPoints[spot].x)
                    {
                        if (m_senpaiTimers[spot] == 0f)
                        {
                            m_senpaiTimers[spot] = 1f - ((0.25f) * (m_difficulty / 3));
                        }
                        m_senpaiSpots[spot].localPosition = new Vector3(m_senpaiSpots[spot].localPosition.x - 
                                                            m_showSpeed * dt, m_senpaiSpots[spot].localPosition.y, 
                                                            m_senpaiSpots[spot].localPosition.z);
                        if (m_senpaiSpots[spot].localPosition.x < m_endingPoints[spot].x)
                        {
                            m_senpaiSpots[spot].localPosition = new Vector3(m_endingPoints[spot].x, m_senpaiSpots[spot].localPosition.y, 
                                                                m_senpaiSpots[spot].localPosition.z);
                        }
                    }

                    if (m_senpaiSpots[spot].localPosition.y < m_endingPoints[spot].y)
                    {
                        if (m_senpaiTimers[spot] == 0f)
                        {
                            m_senpaiTimers[spot] = 1f - ((0.25f) * (m_difficulty / 3));
                        }
                        m_senpaiSpots[spot].localPosition = new Vector3(m_senpaiSpots[spot].localPosition.x, m_senpaiSpots[spot].localPosition.y + m_showSpeed * dt, 
                                                            m_senpaiSpots[spot].localPosition.z);
                        if (m_senpaiSpots[spot].localPosition.y > m_endingPoints[spot].y)
                        {
                            m_senpaiSpots[spot].localPosition = new Vector3(m_senpaiSpots[spot].localPosition.x, m_endingPoints[spot].y, m_senpaiSpots[spot].localPosition.z);
                        }
                    }
                    else if (m_senpaiSpots[spot].localPosition.y > m_endingPoints[spot].y)
                    {
                        if (m_senpaiTimers[spot] == 0f)
                        {
                            m_senpaiTimers[spot] = 1f - ((0.25f) * (m_difficulty / 3));
                        }
                        m_senpaiSpots[spot].localPosition = new Vector3(m_senpaiSpots[spot].localPosition.x, m_senpaiSpots[spot].localPosition.y - m_showSpeed * dt, 
                                                            m_senpaiSpots[spot].localPosition.z);
                        if (m_senpaiSpots[spot].localPosition.y < m_endingPoints[spot].y)
                        {
                            m_senpaiSpots[spot].localPosition = new Vector3(m_senpaiSpots[spot].localPosition.x, m_endingPoints[spot].y, m_senpaiSpots[spot].localPosition.z);
                        }
                    }
                }
                else
                {
                    // A hidden character slides back toward its starting point at the same speed,
                    // with the same clamping.
                    if (m_senpaiSpots[spot].localPosition.x < m_startingPoints[spot].x)
                    {
                        m_senpaiSpots[spot].localPosition = new Vector3(m_senpaiSpots[spot].localPosition.x + 
                                                            m_showSpeed * dt, m_senpaiSpots[spot].localPosition.y, 
                                                            m_senpaiSpots[spot].localPosition.z);
                        if (m_senpaiSpots[spot].localPosition.x > m_startingPoints[spot].x)
                        {
                            m_senpaiSpots[spot].localPosition = new Vector3(m_startingPoints[spot].x, m_senpaiSpots[spot].localPosition.y, 
                                                                m_senpaiSpots[spot].localPosition.z);
                        }
                    }
                    else if (m_senpaiSpots[spot].localPosition.x > m_startingPoints[spot].x)
                    {
                        m_senpaiSpots[spot].localPosition = new Vector3(m_senpaiSpots[spot].localPosition.x - 
                                                            m_showSpeed * dt, m_senpaiSpots[spot].localPosition.y, 
                                                            m_senpaiSpots[spot].localPosition.z);
                        if (m_senpaiSpots[spot].localPosition.x < m_startingPoints[spot].x)
                        {
                            m_senpaiSpots[spot].localPosition = new Vector3(m_startingPoints[spot].x, m_senpaiSpots[spot].localPosition.y, 
                                                                m_senpaiSpots[spot].localPosition.z);
                        }
                    }

                    if (m_senpaiSpots[spot].localPosition.y < m_startingPoints[spot].y)
                    {
                        m_senpaiSpots[spot].localPosition = new Vector3(m_senpaiSpots[spot].localPosition.x, m_senpaiSpots[spot].localPosition.y + m_showSpeed * dt, 
                                                            m_senpaiSpots[spot].localPosition.z);
                        if (m_senpaiSpots[spot].localPosition.y > m_startingPoints[spot].y)
                        {
                            m_senpaiSpots[spot].localPosition = new Vector3(m_senpaiSpots[spot].localPosition.x, m_startingPoints[spot].y, m_senpaiSpots[spot].localPosition.z);
                        }
                    }
                    else if (m_senpaiSpots[spot].localPosition.y > m_startingPoints[spot].y)
                    {
                        m_senpaiSpots[spot].localPosition = new Vector3(m_senpaiSpots[spot].localPosition.x, m_senpaiSpots[spot].localPosition.y - m_showSpeed * dt, 
                                                            m_senpaiSpots[spot].localPosition.z);
                        if (m_senpaiSpots[spot].localPosition.y < m_startingPoints[spot].y)
                        {
                            m_senpaiSpots[spot].localPosition = new Vector3(m_senpaiSpots[spot].localPosition.x, m_startingPoints[spot].y, m_senpaiSpots[spot].localPosition.z);
                        }
                    }

                    // Back at its starting point, the character (child 2) is destroyed, its index
                    // is freed for reuse, its timer is cleared and its pillow is reset, so
                    // _TrySpawnSenpai can pick this spot again.
                    if (m_senpaiSpots[spot].localPosition.y == m_startingPoints[spot].y)
                    {
                        if (m_senpaiSpots[spot].localPosition.x == m_startingPoints[spot].x)
                        {
                            if(m_senpaiSpots[spot].childCount > 2)
                            {
                                m_totalSenpai--;
                                if (m_totalSenpai < 0)
                                {
                                    m_totalSenpai = 0;
                                }
                                m_senpaiTimers[spot] = 0f;
                                UtilityLib.SafeDestroy(m_senpaiSpots[spot].GetChild(2).gameObject);
                                m_currentSenpai.Remove(m_assignedSenpai[spot]);
                            }
                            if (m_pillowRoot[spot] != null)
                            {
                                UtilityLib.SafeSetActive(m_pillowRoot[spot].gameObject, false);
                                m_pillowRoot[spot].localPosition = Vector3.zero;
                                m_pillowRoot[spot].localScale = new Vector3 (2.5f, 2.5f, 1f);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs each frame for every active spot that has a character. A showing character slides to
    /// its ending point and then runs its SenpaiState countdown and attack; a hidden one slides
    /// back to its starting point and is removed. The branch on m_lockedSenpai separates the spot
    /// currently attacking from all the others.
    /// </summary>
    private void _UpdateSenpai(float dt)
    {
        for (int i = 0; i < m_activeSpots.Count; ++i)
        {
            int spot = m_activeSpots[i];
            if (m_senpaiSpots[spot].childCount > 2)
            {
                if(b_isSenpaiShowing[spot])
                {
                    if (m_senpaiSpots[spot].localPosition.x < m_endingPoints[spot].x)
                    {
                        if (m_senpaiTimers[spot] == 0f)
                        {
                            // The hit window starts on a frame when the character is still moving:
                            // 1 s up to level 2 and 0.75 s at level 3, because m_difficulty / 3 is
                            // integer division.
                            m_senpaiTimers[spot] = 1f - ((0.25f) * (m_difficulty / 3));
                        }
                        m_senpaiSpots[spot].localPosition = new Vector3(m_senpaiSpots[spot].localPosition.x + 
                                                            m_showSpeed * dt, m_senpaiSpots[spot].localPosition.y, 
                                                            m_senpaiSpots[spot].localPosition.z);
                        if (m_senpaiSpots[spot].localPosition.x > m_endingPoints[spot].x)
                        {
                            m_senpaiSpots[spot].localPosition = new Vector3(m_endingPoints[spot].x, m_senpaiSpots[spot].localPosition.y, 
                                                                m_senpaiSpots[spot].localPosition.z);
                        }
                    }
                    else if (m_senpaiSpots[spot].localPosition.x > m_endingPoints[spot].x)
                    {
                        if (m_senpaiTimers[spot] == 0f)
                        {
                            m_senpaiTimers[spot] = 1f - ((0.25f) * (m_difficulty / 3));
                        }
                        m_senpaiSpots[spot].localPosition = new Vector3(m_senpaiSpots[spot].localPosition.x - 
                                                            m_showSpeed * dt, m_senpaiSpots[spot].localPosition.y, 
                                                            m_senpaiSpots[spot].localPosition.z);
                        if (m_senpaiSpots[spot].localPosition.x < m_endingPoints[spot].x)
                        {
                            m_senpaiSpots[spot].localPosition = new Vector3(m_endingPoints[spot].x, m_senpaiSpots[spot].localPosition.y, 
                                                                m_senpaiSpots[spot].localPosition.z);
                        }
                    }

                    if (m_senpaiSpots[spot].localPosition.y < m_endingPoints[spot].y)
                    {
                        if (m_senpaiTimers[spot] == 0f)
                        {
                            m_senpaiTimers[spot] = 1f - ((0.25f) * (m_difficulty / 3));
                        }
                        m_senpaiSpots[spot].localPosition = new Vector3(m_senpaiSpots[spot].localPosition.x, m_senpaiSpots[spot].localPosition.y + m_showSpeed * dt, 
                                                            m_senpaiSpots[spot].localPosition.z);
                        if (m_senpaiSpots[spot].localPosition.y > m_endingPoints[spot].y)
                        {
                            m_senpaiSpots[spot].localPosition = new Vector3(m_senpaiSpots[spot].localPosition.x, m_endingPoints[spot].y, m_senpaiSpots[spot].localPosition.z);
                        }
                    }
                    else if (m_senpaiSpots[spot].localPosition.y > m_endingPoints[spot].y)
                    {
                        if (m_senpaiTimers[spot] == 0f)
                        {
                            m_senpaiTimers[spot] = 1f - ((0.25f) * (m_difficulty / 3));
                        }
                        m_senpaiSpots[spot].localPosition = new Vector3(m_senpaiSpots[spot].localPosition.x, m_senpaiSpots[spot].localPosition.y - m_showSpeed * dt, 
                                                            m_senpaiSpots[spot].localPosition.z);
                        if (m_senpaiSpots[spot].localPosition.y < m_endingPoints[spot].y)
                        {
                            m_senpaiSpots[spot].localPosition = new Vector3(m_senpaiSpots[spot].localPosition.x, m_endingPoints[spot].y, m_senpaiSpots[spot].localPosition.z);
                        }
                    }

                    // Exact equality is reached because the movement above clamps to the ending
                    // coordinates.
                    if (m_senpaiSpots[spot].localPosition.y == m_endingPoints[spot].y)
                    {
                        if (m_senpaiSpots[spot].localPosition.x == m_endingPoints[spot].x)
                        {
                            // Every spot except the attacking one counts down and advances through
                            // Ready, Attacking and Ending.
                            if (m_lockedSenpai != spot)
                            {
                                if (m_senpaiTimers[spot] > 0f)
                                {
                                    m_senpaiTimers[spot] -= dt;
                                }

                                switch(m_senpaiStates[spot])
                                {
                                    case SenpaiState.Ready:
                                            // With less than 0.5 s left the warning shows and the
                                            // pillow rises. The first frame activates it and
                                            // starts a 0.2 s lerp to local y 300. Later frames
                                            // also push it up at 3500 units per second
                                            // (m_showSpeed * 10). Once it passes 300 it snaps to
                                            // 300, its world position becomes the attack start
                                            // point, and the spot enters Attacking.
                                            if(m_senpaiTimers[spot] < 0.5f)
                                            {
                                                if(!m_warningList[spot].gameObject.activeSelf)
                                                {
                                                    UtilityLib.SafeSetActive(m_warningList[spot].gameObject, true);
                                                }
                                                if(!m_pillowRoot[spot].gameObject.activeSelf)
                                                {
                                                    // Pillow orders sit relative to each spot's
                                                    // character parts: 849 over 845 to 848 for spots 0
                                                    // to 3, 854 for spot 4, 899 over 895 to 898 for spot
                                                    // 5, and 904 for spots 6 to 8, equal to their
                                                    // topmost part.
                                                    switch(spot)
                                                    {
                                                        case 0: case 1: case 2: case 3:
                                                            m_pillowRoot[spot].GetComponent<SVGRenderer>().sortingOrder = 849;
                                                        break;
                                                        case 4:
                                                            m_pillowRoot[spot].GetComponent<SVGRenderer>().sortingOrder = 854;
                                                        break;
                                                        case 5:
                                                            m_pillowRoot[spot].GetComponent<SVGRenderer>().sortingOrder = 899;
                                                        break;
                                                        case 6: case 7: case 8:
                                                            m_pillowRoot[spot].GetComponent<SVGRenderer>().sortingOrder = 904;
                                                        break;
                                                    }
                                                    UtilityLib.SafeSetActive(m_pillowRoot[spot].gameObject, true);

                                                    AnimationLib.LerpLocalPosGameObject(m_pillowRoot[spot].gameObject, new Vector3(0f, 300f, 0f), 0.2f);
                                                }
                                                else
                                                {
                                                    m_pillowRoot[spot].localPosition = new Vector3(m_pillowRoot[spot].localPosition.x, 
                                                                                       m_pillowRoot[spot].localPosition.y + m_showSpeed * dt * 10, 
                                                                                       m_pillowRoot[spot].localPosition.z);
                                                    if (m_pillowRoot[spot].localPosition.y > 300f)
                                                    {
                                                        m_pillowRoot[spot].localPosition = new Vector3(0f, 300f, 0f);
                                                        m_pillowPos = m_pillowRoot[spot].position;
                                                        m_attackTimer = 0f;
                                                        m_senpaiStates[spot] = SenpaiState.Attacking;
                                                    }
                                                }
                                            }
                                        break;
                                    case SenpaiState.Attacking:
                                            // When the countdown passes zero, the first spot to
                                            // get there takes the lock. If another spot already
                                            // holds it, this spot skips its attack and goes to
                                            // Ending.
                                            if(m_senpaiTimers[spot] < 0)
                                            {
                                                m_senpaiTimers[spot] = 0;
                                                if(m_lockedSenpai == TARGET_SCORE)
                                                {
                                                    m_lockedSenpai = spot;
                                                }
                                                else
                                                {
                                                    m_senpaiStates[spot] = SenpaiState.Ending;
                                                }
                                            }

                                            // This runs only on the frame the lock is taken. From
                                            // the next frame the m_lockedSenpai != spot test
                                            // fails, and the else branch below continues the
                                            // attack.
                                            if(m_lockedSenpai == spot)
                                            {
                                                m_pillowRoot[m_lockedSenpai].GetComponent<SVGRenderer>().sortingOrder = 1800;
                                                if(m_attackTimer < 0.5f)
                                                {
                                                    m_attackTimer += dt;
                                                    // At m_attackTimer 0.25 s the pillow is at scale
                                                    // 6.25 (halfway from 2.5 to 10) and halfway from
                                                    // m_pillowPos to the world origin.
                                                    float amountToAdjust = Mathf.Lerp(2.5f, 10f, (m_attackTimer/0.5f));
                                                    Vector3 pos1 = Vector3.Lerp(m_pillowPos, Vector3.zero, (m_attackTimer/0.5f));
                                                    m_pillowRoot[m_lockedSenpai].localScale = new Vector3(amountToAdjust, amountToAdjust, 1);
                                                    m_pillowRoot[m_lockedSenpai].position = pos1;

                                                    if(m_attackTimer >= 0.5f)
                                                    {
                                                        m_lockedSenpai = TARGET_SCORE;
                                                        m_senpaiStates[spot] = SenpaiState.Ending;
                                                    }
                                                }
                                            }
                                        break;
                                    // Ending starts the retreat; the spot is Ready again for the
                                    // next time it is used.
                                    case SenpaiState.Ending:
                                            _HideSenpai(spot);
                                            m_senpaiStates[spot] = SenpaiState.Ready;
                                        break;
                                }
                            }
                            else
                            {
                                // The attacking spot continues its 0.5 s flight. When the flight
                                // ends it releases the lock, plays the hit sound and adds 3 s to
                                // m_timer, and both glows flash in and out. A hit landing at 27 s
                                // or later ends the round on the next frame.
                                if (m_senpaiTimers[spot] > 0f)
                                {
                                    m_senpaiTimers[spot] -= dt;
                                }

                                switch(m_senpaiStates[spot])
                                {
                                    case SenpaiState.Attacking:
                                            m_pillowRoot[m_lockedSenpai].GetComponent<SVGRenderer>().sortingOrder = 1800;
                                                if(m_attackTimer < 0.5f)
                                            {
                                                m_attackTimer += dt;
                                                float amountToAdjust = Mathf.Lerp(2.5f, 10f, (m_attackTimer/0.5f));
                                                Vector3 pos1 = Vector3.Lerp(m_pillowPos, Vector3.zero, (m_attackTimer/0.5f));
                                                m_pillowRoot[m_lockedSenpai].localScale = new Vector3(amountToAdjust, amountToAdjust, 1);
                                                m_pillowRoot[m_lockedSenpai].position = pos1;

                                                if(m_attackTimer >= 0.5f)
                                                {
                                                    m_lockedSenpai = TARGET_SCORE;
                                                    SoundManager.Instance.PlaySFX(SoundManager.SfxID.PillowHit);
                                                    m_senpaiStates[spot] = SenpaiState.Ending;
                                                    m_timer += 3f;
                                                    // Refreshes the timer display at once so the 3 s
                                                    // jump is visible.
                                                    m_mainGameTimer.Percentage = m_timer/DEFAULT_TIME;

                                                    AnimationBehavior glowLeft = AnimationLib.LerpAlphaColorChange(m_glowLeft, 0f, 0.5f, 0.25f, false);
                                                    glowLeft.onEnd = () =>
                                                    {
                                                        AnimationLib.LerpAlphaColorChange(m_glowLeft, 0.5f, 0f, 0.25f, false);
                                                    };
                                                    AnimationBehavior glowRight = AnimationLib.LerpAlphaColorChange(m_glowRight, 0f, 0.5f, 0.25f, false);
                                                    glowRight.onEnd = () =>
                                                    {
                                                        AnimationLib.LerpAlphaColorChange(m_glowRight, 0.5f, 0f, 0.25f, false);
                                                    };
                                                    
                                                }
                                            }
                                        break;
                                    case SenpaiState.Ending:
                                            _HideSenpai(spot);
                                            m_senpaiStates[spot] = SenpaiState.Ready;
                                        break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A hidden character slides back toward its starting point at the same speed,
                    // with the same clamping.
                    if (m_senpaiSpots[spot].localPosition.x < m_startingPoints[spot].x)
                    {
                        m_senpaiSpots[spot].localPosition = new Vector3(m_senpaiSpots[spot].localPosition.x + 
                                                            m_showSpeed * dt, m_senpaiSpots[spot].localPosition.y, 
                                                            m_senpaiSpots[spot].localPosition.z);
                        if (m_senpaiSpots[spot].localPosition.x > m_startingPoints[spot].x)
                        {
                            m_senpaiSpots[spot].localPosition = new Vector3(m_startingPoints[spot].x, m_senpaiSpots[spot].localPosition.y, 
                                                                m_senpaiSpots[spot].localPosition.z);
                        }
                    }
                    else if (m_senpaiSpots[spot].localPosition.x > m_startingPoints[spot].x)
                    {
                        m_senpaiSpots[spot].localPosition = new Vector3(m_senpaiSpots[spot].localPosition.x - 
                                                            m_showSpeed * dt, m_senpaiSpots[spot].localPosition.y, 
                                                            m_senpaiSpots[spot].localPosition.z);
                        if (m_senpaiSpots[spot].localPosition.x < m_startingPoints[spot].x)
                        {
                            m_senpaiSpots[spot].localPosition = new Vector3(m_startingPoints[spot].x, m_senpaiSpots[spot].localPosition.y, 
                                                                m_senpaiSpots[spot].localPosition.z);
                        }
                    }

                    if (m_senpaiSpots[spot].localPosition.y < m_startingPoints[spot].y)
                    {
                        m_senpaiSpots[spot].localPosition = new Vector3(m_senpaiSpots[spot].localPosition.x, m_senpaiSpots[spot].localPosition.y + m_showSpeed * dt, 
                                                            m_senpaiSpots[spot].localPosition.z);
                        if (m_senpaiSpots[spot].localPosition.y > m_startingPoints[spot].y)
                        {
                            m_senpaiSpots[spot].localPosition = new Vector3(m_senpaiSpots[spot].localPosition.x, m_startingPoints[spot].y, m_senpaiSpots[spot].localPosition.z);
                        }
                    }
                    else if (m_senpaiSpots[spot].localPosition.y > m_startingPoints[spot].y)
                    {
                        m_senpaiSpots[spot].localPosition = new Vector3(m_senpaiSpots[spot].localPosition.x, m_senpaiSpots[spot].localPosition.y - m_showSpeed * dt, 
                                                            m_senpaiSpots[spot].localPosition.z);
                        if (m_senpaiSpots[spot].localPosition.y < m_startingPoints[spot].y)
                        {
                            m_senpaiSpots[spot].localPosition = new Vector3(m_senpaiSpots[spot].localPosition.x, m_startingPoints[spot].y, m_senpaiSpots[spot].localPosition.z);
                        }
                    }

                    // Back at its starting point, the character is destroyed and its index freed,
                    // its timer and pillow are reset, and the spot becomes free for
                    // _TrySpawnSenpai.
                    if (m_senpaiSpots[spot].localPosition.y == m_startingPoints[spot].y)
                    {
                        if (m_senpaiSpots[spot].localPosition.x == m_startingPoints[spot].x)
                        {
                            if(m_senpaiSpots[spot].childCount > 2)
                            {
                                m_totalSenpai--;
                                if (m_totalSenpai < 0)
                                {
                                    m_totalSenpai = 0;
                                }
                                m_senpaiTimers[spot] = 0f;
                                UtilityLib.SafeDestroy(m_senpaiSpots[spot].GetChild(2).gameObject);
                                m_currentSenpai.Remove(m_assignedSenpai[spot]);
                            }
                            if (m_pillowRoot[spot] != null)
                            {
                                UtilityLib.SafeSetActive(m_pillowRoot[spot].gameObject, false);
                                m_pillowRoot[spot].localPosition = Vector3.zero;
                                m_pillowRoot[spot].localScale = new Vector3 (2.5f, 2.5f, 1f);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Attacks through animations instead of per-frame updates. It raises the locked spot's pillow
    /// to sorting order 1800, scales it to 10 and moves it to the world origin over 0.5 s, deleting
    /// any stored animation for that spot. When the move ends it hides the spot and releases the
    /// lock.
    /// </summary>
    private void _AttackPlayer()
    {
        m_pillowRoot[m_lockedSenpai].GetComponent<SVGRenderer>().sortingOrder = 1800;
        AnimationLib.LerpLocalScaleGameObject(m_pillowRoot[m_lockedSenpai].gameObject, new Vector3(10f, 10f, 1f), 0.5f);
        if (m_senpaiPillowAnims[m_lockedSenpai] != null)
        {
            m_senpaiPillowAnims[m_lockedSenpai].Delete();
            m_senpaiPillowAnims[m_lockedSenpai] = null;
        }
        AnimationBehavior pillowAttack = AnimationLib.LerpWorldPosGameObject(m_pillowRoot[m_lockedSenpai].gameObject, Vector3.zero, 0.5f, false);
            pillowAttack.onEnd = () =>
            {
                _HideSenpai(m_lockedSenpai);
                if (m_senpaiPillowAnims[m_lockedSenpai] != null)
                {
                    m_senpaiPillowAnims[m_lockedSenpai].Delete();
                    m_senpaiPillowAnims[m_lockedSenpai] = null;
                }
                m_lockedSenpai = TARGET_SCORE;
            };
    }

    /// <summary>
    /// A spot is free while it has fewer than three children. The first spawn happens whenever a
    /// spot is free. A second follows when m_difficulty is 1 or more and m_totalSenpai is still
    /// under 4, and a third when m_difficulty is 3 and it is under 5. For example, at difficulty 1
    /// with two characters on screen, the first spawn makes three and the second makes four.
    /// </summary>
    private void _TrySpawnSenpai()
    {
        List<int> possibleSpots = new List<int>();
        for (int i = 0; i < 9; ++i)
        {
            if (m_senpaiSpots[i].childCount < 3)
            {
                possibleSpots.Add(i);
            }
        }

        if (possibleSpots.Count <= 0)
        {
            return;
        }

        int spotIndex = UnityEngine.Random.Range(0, possibleSpots.Count);
        // Each spawn snaps the spot to its starting point and counts it in m_totalSenpai before
        // _AddSenpai places the character.
        m_senpaiSpots[possibleSpots[spotIndex]].localPosition = m_startingPoints[possibleSpots[spotIndex]];
        m_totalSenpai++;
        _AddSenpai(possibleSpots[spotIndex]);

        if(m_difficulty > 0 && m_totalSenpai < 4)
        {
            // Free spots are listed again because the previous spawn took one.
            possibleSpots.Clear();
            for (int i = 0; i < 9; ++i)
            {
                if (m_senpaiSpots[i].childCount < 3)
                {
                    possibleSpots.Add(i);
                }
            }

            if (possibleSpots.Count <= 0)
            {
                return;
            }

            int spotIndex2 = UnityEngine.Random.Range(0, possibleSpots.Count);
            m_senpaiSpots[possibleSpots[spotIndex2]].localPosition = m_startingPoints[possibleSpots[spotIndex2]];
            m_totalSenpai++;
            _AddSenpai(possibleSpots[spotIndex2]);
        }

        if (m_difficulty > 2 && m_totalSenpai < 5)
        {
            possibleSpots.Clear();
            for (int i = 0; i < 9; ++i)
            {
                if (m_senpaiSpots[i].childCount < 3)
                {
                    possibleSpots.Add(i);
                }
            }

            if (possibleSpots.Count <= 0)
            {
                return;
            }

            int spotIndex3 = UnityEngine.Random.Range(0, possibleSpots.Count);
            m_senpaiSpots[possibleSpots[spotIndex3]].localPosition = m_startingPoints[possibleSpots[spotIndex3]];
            m_totalSenpai++;
            _AddSenpai(possibleSpots[spotIndex3]);
        }
    }

    /// <summary>
    /// Clears every spot with _HideAllSenpai, then adds a character to each of the nine from its
    /// starting point, so the bonus opens with every spot filling at once.
    /// </summary>
    private void _SpawnAllSenpai()
    {
        _HideAllSenpai();
        for (int i = 0; i < 9; ++i)
        {
            if(i > 8)
            {
                return;
            }

            m_senpaiSpots[i].localPosition = m_startingPoints[i];

            m_totalSenpai++;
            _AddSenpai(i);
        }
    }

    /// <summary>
    /// Resets every spot at once: the pillow is hidden and returned to local origin at scale 2.5,
    /// the warning is turned off, the spot snaps to its starting point while keeping its z, the
    /// showing flag is cleared, and any character is destroyed with its index freed. Unlike the
    /// per-frame path, it skips the slide back.
    /// </summary>
    private void _HideAllSenpai()
    {
        for(int i = 0; i < 9; i++)
        {
            int k = i;
            if(m_pillowRoot[k] != null)
            {
                UtilityLib.SafeSetActive(m_pillowRoot[k].gameObject, false);
                m_pillowRoot[k].localPosition = Vector3.zero;
                m_pillowRoot[k].localScale = new Vector3 (2.5f, 2.5f, 1f);
            }
            b_isSenpaiShowing[k] = false;
            UtilityLib.SafeSetActive(m_warningList[k].gameObject, false);
            m_senpaiSpots[k].localPosition = new Vector3(m_startingPoints[k].x, m_startingPoints[k].y, m_senpaiSpots[k].localPosition.z);
            
            if(m_senpaiSpots[k].childCount > 2)
            {
                m_totalSenpai--;
                if (m_totalSenpai < 0)
                {
                    m_totalSenpai = 0;
                }
                m_senpaiTimers[k] = 0f;
                UtilityLib.SafeDestroy(m_senpaiSpots[k].GetChild(2).gameObject);
                m_currentSenpai.Remove(m_assignedSenpai[k]);
            }
        }
    }

    /// <summary>
    /// Starts a character's retreat by hiding its warning and pillow and clearing the showing flag.
    /// The update loop then slides the character to its starting point and destroys it there; the
    /// character, its timer and its m_currentSenpai entry are left for that loop.
    /// </summary>
    private void _HideSenpai(int spot)
    {
        int k = spot;

        UtilityLib.SafeSetActive(m_warningList[k].gameObject, false);
        if (m_pillowRoot[k] != null)
        {
            UtilityLib.SafeSetActive(m_pillowRoot[k].gameObject, false);
            m_pillowRoot[k].localPosition = Vector3.zero;
            m_pillowRoot[k].localScale = new Vector3 (2.5f, 2.5f, 1f);
        }

        b_isSenpaiShowing[k] = false;

    }

    /// <summary>
    /// Does the same reset as _HideSenpai and also sets the spot's state to Ready, but deferred by
    /// 0.25 s. It lerps the last pillow root to its own current scale, which changes nothing
    /// visible, and does the work in that animation's onEnd. number holds the spot for the
    /// callback.
    /// </summary>
    private void _DelayedHideSenpai(int spot)
    {
        int number = spot;
        AnimationBehavior HideSenpai = AnimationLib.LerpLocalScaleGameObject(m_pillowRoot[m_pillowRoot.Count - 1].gameObject, m_pillowRoot[m_pillowRoot.Count - 1].localScale, 0.25f);
            HideSenpai.onEnd = () =>
            {
                UtilityLib.SafeSetActive(m_warningList[number].gameObject, false);
                if (m_pillowRoot[number] != null)
                {
                    UtilityLib.SafeSetActive(m_pillowRoot[number].gameObject, false);
                    m_pillowRoot[number].localPosition = Vector3.zero;
                    m_pillowRoot[number].localScale = new Vector3 (2.5f, 2.5f, 1f);
                }

                b_isSenpaiShowing[number] = false;
                m_senpaiStates[number] = SenpaiState.Ready;
            };
    }

    /// <summary>
    /// Only sets the showing flag; the update loops do the actual slide toward the ending point.
    /// </summary>
    private void _ShowSenpai(int spot)
    {
        int k = spot;
        b_isSenpaiShowing[k] = true;
    }

    /// <summary>
    /// Returns the first pooled item parked at local y -900 or below, and records its index in
    /// m_itemIndex so the caller can set its graphic. Returns null when every item is in flight.
    /// </summary>
    private Transform _GetReadyItem()
    {
        for(int i = 0; i < 12; i++)
        {
            if(m_itemsList[i].transform.localPosition.y <= -900f)
            {
                m_itemIndex = i;
                return m_itemsList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Banks the round. It adds m_score to the pillow balance and saves it, shows this round's
    /// score and the new balance, and marks a new best only when the score beats the stored high
    /// score (a tie does not count). It then shows replay, back and either the pulsing open button
    /// (balance of 100 or more) or the locked one, and clears all spots before entering Result.
    /// Example: a balance of 95 plus 7 hits gives 102, so open is offered.
    /// </summary>
    private void _ShowResults()
    {
        m_pillows += m_score;
        PajamaPillowData.SetCurrentPillowCurrency(m_pillows);
        m_pillowTotal.text = m_score.ToString();
        m_pillowCount.text = m_pillows.ToString();
        if(m_score > PajamaPillowData.GetHighScorePillowFight())
        {
            PajamaPillowData.SetHighScorePillowFight(m_score);
            UtilityLib.SafeSetActive(m_resultsRoot.FindChild("bg/best").gameObject, true);
        }
        else
        {
            UtilityLib.SafeSetActive(m_resultsRoot.FindChild("bg/best").gameObject, false);
        }

        UtilityLib.SafeSetActive(m_pillowsRoot.gameObject, true);
        UtilityLib.SafeSetActive(m_resultsRoot.gameObject, true);
        UtilityLib.SafeSetActive(m_replayButton.gameObject, true);
        if(m_pillows >= 100)
        {
            UtilityLib.SafeSetActive(m_openButton.gameObject, true);
            AnimationLib.PingPongLocalScaleGameObject(m_openButton.gameObject, Vector3.one,
                       new Vector3(1.2f, 1.2f, 1f), 1.5f, false);
            UtilityLib.SafeSetActive(m_lockedButton.gameObject, false);
        }
        else
        {
            UtilityLib.SafeSetActive(m_openButton.gameObject, false);
            UtilityLib.SafeSetActive(m_lockedButton.gameObject, true);
        }
        UtilityLib.SafeSetActive(m_backButton.gameObject, true);

        _HideAllSenpai();
        m_state = State.Result;
    }

    /// <summary>
    /// Replay handler that returns to Intro with the instructions cover up. It clears every running
    /// animation through AnimationManager, hides the results UI, zeroes the score, timer, display
    /// and on-screen count, fades the hit glows out over 0.01 s, and sets every spot to Ready with
    /// its warning off. m_difficulty is left as it was, because the first Game frame recomputes it
    /// before any spawn.
    /// </summary>
    private void _ResetGame()
    {
        m_lockedSenpai = TARGET_SCORE;
        AnimationManager.ClearAllAnimations();
        b_isTimerAnimating = false;
        UtilityLib.SafeSetActive(m_pillowsRoot.gameObject, false);
        UtilityLib.SafeSetActive(m_resultsRoot.gameObject, false);
        UtilityLib.SafeSetActive(m_replayButton.gameObject, false);
        UtilityLib.SafeSetActive(m_openButton.gameObject, false);
        UtilityLib.SafeSetActive(m_lockedButton.gameObject, false);
        UtilityLib.SafeSetActive(m_backButton.gameObject, false);
        UtilityLib.SafeSetActive(m_hitCount.transform.parent.gameObject, true);

        m_score = 0;
        m_hitCount.text = m_score.ToString();
        m_timer = 0f;
        m_totalSenpai = 0;
        m_mainGameTimer.Percentage = m_timer/DEFAULT_TIME;

        UtilityLib.SafeSetActive(m_instructionsCover, true);
        UtilityLib.SafeSetActive(m_instructionsText.gameObject, true);

        AnimationLib.LerpAlphaColorChange(m_glowLeft, 0.5f, 0f, 0.01f, false);
        AnimationLib.LerpAlphaColorChange(m_glowRight, 0.5f, 0f, 0.01f, false);

        for(int i = 0; i < 9; i++)
        {
            m_senpaiStates[i] = SenpaiState.Ready;
            UtilityLib.SafeSetActive(m_warningList[i].gameObject, false);
        }
        m_state = State.Intro;
    }

    /// <summary>
    /// Leaves this scene first, then sets PajamaGachaScene as the current child scene.
    /// </summary>
    private void _OpenPrize()
    {
        SceneManager.Instance.ExitCurrentScene();
        SceneManager.Instance.SetCurrentSceneChild<PajamaGachaScene>();
    }

    /// <summary>
    /// Plays the cancel sound only when a SoundManager exists, then exits the scene.
    /// </summary>
    private void _OnPressBack()
    { 
        if(SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
        }

        SceneManager.Instance.ExitCurrentScene();
    }

    /// <summary>
    /// The device back button exits from any state, without the cancel sound that the on-screen
    /// back button plays.
    /// </summary>
    public override void OnDeviceBackButtonPress()
    {
        if(SceneManager.Instance != null)
        {
            SceneManager.Instance.ExitCurrentScene();
        }
    }
}
