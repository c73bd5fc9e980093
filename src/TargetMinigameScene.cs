/*
 * Runs a timed target-shooting minigame as a Scene. A target slides across a board in one of four
 * randomly chosen patterns, and each press of the shoot button scores a hit when the target is
 * within a fixed distance of the board's centre. _InitializeScene builds the UI from a prefab and
 * sets the state to Intro. _UpdateScene then drives a three-state machine: Intro waits for a tap,
 * Game counts down the timer and moves the target, and Result counts tickets and decides whether
 * the next prize is unlocked. Both hits and misses start a one-second character animation that
 * freezes the timer and target. Results are stored through DatabaseManager as a ticket total and a
 * best score, and the reset button returns to Intro for another round.
 */
using UnityEngine;
using PRIRORA.UI;
using SVGImporter;
using TMPro;
using System.Collections.Generic;
using System;
using Sprite = UnityEngine.Sprite;
using Texture = UnityEngine.Texture;

/// <summary>
/// Exposes itself through a static Instance that is assigned at the end of _InitializeScene, so
/// Instance stays null until the scene has been initialized once.
/// </summary>
public class TargetMinigameScene : Scene
{
    private static TargetMinigameScene m_instance = null;
    public static TargetMinigameScene Instance { get { return m_instance; } }

    /// <summary>
    /// Phases of one round, advanced by _UpdateScene: Intro goes to Game on a tap, Game goes to
    /// Result when the timer runs out, and _OnPressReset takes Result back to Intro. Size is not a
    /// phase; it is the initial value of m_state, which the update switch has no case for, so
    /// nothing runs before initialization.
    /// </summary>
    public enum State
    {
        Intro,
        Game,
        Result,
        Size,
    }

    /// <summary>
    /// Largest distance, in the target's local units from its parent's origin, at which a shot
    /// counts as a hit; _OnPressShoot compares it against Vector3.Distance to Vector3.zero.
    /// </summary>
    const float SWEET_SPOT_DISTANCE = 70f;
    /// <summary>
    /// Round length in seconds. It also sets the movement phase limits in _MoveTarget (30 / 6 = 5
    /// for the opening sweep, 10 for later sweeps) and is the ticket count above which the fourth
    /// pile piece rises in the Result state.
    /// </summary>
    const float GAME_TIME = 30f;
    /// <summary>
    /// Seconds taken off m_timer by a miss; the red bar then drains toward the yellow one to show
    /// the lost time.
    /// </summary>
    const float MISS_PENALTY = 2.5f;

    /// <summary>
    /// Instantiated prefab root; _HasInitializeScene treats it being non-null as proof that setup
    /// succeeded.
    /// </summary>
    GameObject m_rootObj = null;
    /// <summary>
    /// Anchor points under which _SetSenpai parents the two character prefabs, plus the character
    /// transforms and Animators it stores. The Animators switch between SwordIdle, SwordWin and
    /// SwordLose as shots land or miss.
    /// </summary>
    Transform m_dramaSpot = null;
    Transform m_dramaSenpai = null;
    Transform m_evilSpot = null;
    Transform m_evilSenpai = null;
    Animator m_dramaAnim = null;
    Animator m_evilAnim = null;
    /// <summary>
    /// Arm transform, rotated to 0 degrees on each shot and back to 45 degrees when the hit or miss
    /// animation ends.
    /// </summary>
    Transform m_actionArm = null;

    /// <summary>
    /// The moving target; its localPosition is what _MoveTarget writes and _OnPressShoot measures.
    /// </summary>
    Transform m_target = null;
    /// <summary>
    /// Hit overlay shown during the hit animation. Its SVGRenderer (m_animationSVG) is swapped
    /// through four speech bubble graphics while the child m_targetAction grows from scale 1 to
    /// 1.5.
    /// </summary>
    Transform m_targetAnimation = null;
    Transform m_targetAction = null;
    /// <summary>
    /// Miss overlay, shown after a missed shot until the animation ends.
    /// </summary>
    Transform m_targetMiss = null;
    SVGRenderer m_animationSVG = null;
    Transform m_shootButton = null;
    /// <summary>
    /// Timer bars scaled on x by remaining time over GAME_TIME; yellow follows m_timer directly,
    /// and red lags behind it after a miss penalty.
    /// </summary>
    Transform m_timerYellowBar = null;
    Transform m_timerRedBar = null;
    Transform m_backButton = null;
    /// <summary>
    /// Button components for shooting, replaying and going to the prize screen. Reset and prize
    /// start hidden and disabled, and only one of them is shown when a round's results are
    /// finalized.
    /// </summary>
    UIButton m_shootBtn = null;
    Transform m_resetButton = null;
    UIButton m_resetBtn = null;
    Transform m_prizeButton = null;
    UIButton m_prizeBtn = null;
    /// <summary>
    /// Full-screen cover and instruction text, shown during Intro and hidden when the first tap
    /// starts the game.
    /// </summary>
    Transform m_instructionCover = null;
    Transform m_instructions = null;

    /// <summary>
    /// Seconds left in the round. It decreases only while no hit or miss animation is playing, and
    /// a miss takes MISS_PENALTY off at once.
    /// </summary>
    float m_timer = GAME_TIME;
    /// <summary>
    /// Time shown by the red bar. It drains at normal speed plus an extra 5 units per second
    /// whenever it is above m_timer, so it catches up after a penalty.
    /// </summary>
    float m_timerRed = GAME_TIME;
    /// <summary>
    /// Hits this round; also the number of tickets awarded when the round ends.
    /// </summary>
    int m_hits = 0;
    /// <summary>
    /// True while the one-second hit or miss animation plays. It freezes the timer and target and
    /// makes _OnPressShoot ignore presses.
    /// </summary>
    bool m_senpaiAnimation = false;
    /// <summary>
    /// Displayed ticket count during Result, counted up from 0 toward m_hits at 5 per second. It is
    /// a float so fractional progress accumulates between frames; it is truncated for display.
    /// </summary>
    float m_ticketsCounted = 0;

    /// <summary>
    /// Result panel root. Its activeSelf flag doubles as the marker that the one-time result setup
    /// in _UpdateScene has already run.
    /// </summary>
    Transform m_ticketRoot = null;
    /// <summary>
    /// Parent of pile pieces named 1 to 4, which slide up from y -500 to 0 as the counted tickets
    /// pass 5, 10, 20 and GAME_TIME.
    /// </summary>
    Transform m_ticketPile = null;
    /// <summary>
    /// Two ticket strips scrolled downward in turn while tickets are counted; each jumps back above
    /// the other once it drops below y -700.
    /// </summary>
    Transform m_ticketsToAnimate = null;
    Transform m_ticketsToAnimate2 = null;
    /// <summary>
    /// Upper right panels: requirement shows how many tickets the next prize needs, and unlock
    /// announces that it has been reached. Exactly one of them is shown after a round.
    /// </summary>
    Transform m_requirement = null;
    Transform m_unlock = null;
    /// <summary>
    /// Sparkle effect shown while counting, and a burst effect that scales from 0.5 to 1 over half
    /// a second when counting finishes.
    /// </summary>
    Transform m_sparkleExplosion = null;
    Transform m_sparkleAnim = null;

    /// <summary>
    /// Text components found in _InitializeScene; each one that is found is also added to
    /// m_tmpList.
    /// </summary>
    TextMeshPro m_hitCount = null;
    TextMeshPro m_ticketTotal = null;
    TextMeshPro m_ticketEarned = null;
    TextMeshPro m_score = null;
    TextMeshPro m_highScore = null;
    TextMeshPro m_reachText = null;
    TextMeshPro m_ticketsToUnlockText = null;
    TextMeshPro m_toUnlockText = null;
    TextMeshPro m_youUnlockedText = null;
    TextMeshPro m_prizeText = null;
    TextMeshPro m_instructionsText = null;
    TextMeshPro m_scoreText = null;
    TextMeshPro m_scoreText2 = null;
    TextMeshPro m_ticketsWonText = null;
    TextMeshPro m_replayButtonText = null;
    TextMeshPro m_getPrizeButtonText = null;
    /// <summary>
    /// Elapsed time of the current hit or miss animation, from 0 to 1 second.
    /// </summary>
    float m_senpaiAnimationTimer = 0f;
    /// <summary>
    /// Elapsed rise time of each pile piece; a piece reaches y 0 once its value reaches 0.25
    /// seconds.
    /// </summary>
    float m_ticketRise1 = 0f;
    float m_ticketRise2 = 0f;
    float m_ticketRise3 = 0f;
    float m_ticketRise4 = 0f;
    /// <summary>
    /// Elapsed time of the burst effect, reset to 0 when the effect finishes at 0.5 seconds.
    /// </summary>
    float m_explosionAnim = 0f;

    List<TextMeshPro> m_tmpList = new List<TextMeshPro>();

    /// <summary>
    /// Target movement patterns, picked by Random.Range(0, (int)Movement.Size). Its integer upper
    /// bound is exclusive, so Size itself is never chosen and only gives the count of four.
    /// </summary>
    enum Movement
    {
        VERTICAL,
        HORIZONTAL,
        DIAGONAL_1,
        DIAGONAL_2,
        Size
    }

    /// <summary>
    /// Current pattern; holds the Size sentinel until _InitializeScene picks one.
    /// </summary>
    Movement m_movement = Movement.Size;
    /// <summary>
    /// Phase within the pattern: 0 sweeps out from the centre, then 1 and 2 alternate as the
    /// back-and-forth sweeps.
    /// </summary>
    int m_direction = 0;
    /// <summary>
    /// Progress within the current phase, advanced by dt times the pattern's speed. It starts at a
    /// random value up to 4.5, so the first sweep begins part of the way along.
    /// </summary>
    float m_movementTimer = 0f;
    /// <summary>
    /// Rate multipliers for each pattern. At 15, the vertical opening sweep (limit 5) lasts about
    /// 0.33 seconds and each later sweep (limit 10) about 0.67 seconds. At 10, the diagonal 2
    /// pattern takes 0.5 and 1 second.
    /// </summary>
    float m_verticalSpeed = 15f;
    float m_horizontalSpeed = 14f;
    float m_diagonal1Speed = 12f;
    float m_diagonal2Speed = 10f;


    State m_state = State.Size;

    /// <summary>
    /// Nothing to load here; the prefab and assets are fetched from ResourceLoader in
    /// _InitializeScene.
    /// </summary>
    public override void LoadResources()
    {
        return;
    }

    //Waits until the resources are loaded, but does not block.
    public override bool HasLoadedResources()
    {
        // Reports the shared loader's state, so this is true once ResourceLoader has finished
        // whatever it was loading.
        return ResourceLoader.HasFinishedLoading;
    }

    //Waits until initialization finished, but does not block.
    protected override bool _HasInitializeScene()
    {
        // Both conditions are needed: m_instance is set at the end of _InitializeScene even when
        // the prefab lookup returned null, so a failed lookup keeps this false.
        if (m_instance != null && m_rootObj != null)
        {
            return true;
        }
        return false;
    }

    protected override void _InitializeScene(params object[] param)
    {
        // Every lookup below depends on this resource. If it is null, the whole setup block is
        // skipped and only m_instance is assigned.
        m_rootObj = ResourceLoader.GetResource(PrefabID.TargetShoot);
        if (m_rootObj != null)
        {
            UILib.AutoPositionOnScreen(m_rootObj);

            // Stretches the full-screen layers so their world scale matches the screen's pixel
            // width and height.
            UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("bg"), new Vector3(Screen.width, Screen.height, 1));
            UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("cover"), new Vector3(Screen.width, Screen.height, 1));
            UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("instructionsCover"), new Vector3(Screen.width, Screen.height, 1));
            UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("classroom"), new Vector3(Screen.width, Screen.height, 1));
            UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("MIDDLE_CENTER/ticketRoot/bg"), new Vector3(Screen.width, Screen.height, 1));

            m_sparkleAnim = m_rootObj.transform.FindChild("MIDDLE_CENTER/ticketRoot/base/ticketSparkles");
            m_sparkleExplosion = m_rootObj.transform.FindChild("MIDDLE_CENTER/ticketRoot/base/ticketExplosion");

            m_ticketRoot = m_rootObj.transform.FindChild("MIDDLE_CENTER/ticketRoot");
            // The scrolling strips and the pile sit under the ticket panel, so they are shown and
            // hidden with it.
            m_ticketsToAnimate = m_ticketRoot.transform.FindChild("base/tickets");
            m_ticketsToAnimate2 = m_ticketRoot.transform.FindChild("base/tickets2");
            m_ticketPile = m_ticketRoot.transform.FindChild("base/ticketPile");
            // Each TextMeshPro found is added to m_tmpList. These first ones are used without a
            // null check, so the prefab has to contain them.
            m_ticketTotal = m_ticketRoot.transform.FindChild("base/totalTickets/totalTicketsText").GetComponent<TextMeshPro>();
            m_tmpList.Add(m_ticketTotal);
            m_ticketEarned = m_ticketRoot.transform.FindChild("base/ticketCount").GetComponent<TextMeshPro>();
            m_tmpList.Add(m_ticketEarned);
            m_score = m_ticketRoot.transform.FindChild("base/score").GetComponent<TextMeshPro>();
            m_tmpList.Add(m_score);
            m_highScore = m_ticketRoot.transform.FindChild("base/highScoreText").GetComponent<TextMeshPro>();
            m_tmpList.Add(m_highScore);

            m_requirement = m_rootObj.transform.FindChild("UPPER_RIGHT/ticketRequirement");
            m_unlock = m_rootObj.transform.FindChild("UPPER_RIGHT/unlocked");

            m_actionArm = m_rootObj.transform.FindChild("MIDDLE_CENTER/action/arm");

            m_dramaSpot = m_rootObj.transform.FindChild("UPPER_CENTER/drama_spot");
            m_evilSpot = m_rootObj.transform.FindChild("UPPER_CENTER/evil_spot");

            m_target = m_rootObj.transform.FindChild("MIDDLE_CENTER/dartboard/target");
            m_targetAnimation = m_rootObj.transform.FindChild("MIDDLE_CENTER/dartboard/animation");
            m_targetAction = m_rootObj.transform.FindChild("MIDDLE_CENTER/dartboard/animation/action");
            m_targetMiss = m_rootObj.transform.FindChild("MIDDLE_CENTER/dartboard/miss");
            m_animationSVG = m_targetAnimation.GetComponent<SVGRenderer>();

            m_backButton = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
            m_shootButton = m_rootObj.transform.FindChild("MIDDLE_CENTER/buttons/ok");
            m_hitCount = m_rootObj.transform.FindChild("UPPER_LEFT/Hits/count_text").GetComponent<TextMeshPro>();
            m_tmpList.Add(m_hitCount);

            m_reachText = m_rootObj.transform.FindChild("UPPER_RIGHT/ticketRequirement/reach").GetComponent<TextMeshPro>();
            // Optional texts are null-checked, and those present get a translated string from
            // Translator. The ticket count, score and prize texts are filled in at the end of a
            // round.
            if (m_reachText != null)
            {
                m_tmpList.Add(m_reachText);
                m_reachText.text = Translator.Translate(Translator.WordType.EXTRA89);
            }
            m_ticketsToUnlockText = m_rootObj.transform.FindChild("UPPER_RIGHT/ticketRequirement/Hits/tickets").GetComponent<TextMeshPro>();
            if (m_ticketsToUnlockText != null)
            {
                m_tmpList.Add(m_ticketsToUnlockText);
            }
            m_toUnlockText = m_rootObj.transform.FindChild("UPPER_RIGHT/ticketRequirement/to unlock").GetComponent<TextMeshPro>();
            if (m_toUnlockText != null)
            {
                m_tmpList.Add(m_toUnlockText);
            }
            m_youUnlockedText = m_rootObj.transform.FindChild("UPPER_RIGHT/unlocked/unlocked").GetComponent<TextMeshPro>();
            if (m_youUnlockedText != null)
            {
                m_tmpList.Add(m_youUnlockedText);
                m_youUnlockedText.text = Translator.Translate(Translator.WordType.EXTRA91);
            }
            m_prizeText = m_rootObj.transform.FindChild("UPPER_RIGHT/unlocked/prize").GetComponent<TextMeshPro>();
            if (m_prizeText != null)
            {
                m_tmpList.Add(m_prizeText);
            }
            m_instructionsText = m_rootObj.transform.FindChild("MIDDLE_CENTER/text_root/instructions").GetComponent<TextMeshPro>();
            if (m_instructionsText != null)
            {
                m_tmpList.Add(m_instructionsText);
                m_instructionsText.text = Translator.Translate(Translator.WordType.EXTRA92);
            }
            m_scoreText = m_rootObj.transform.FindChild("MIDDLE_CENTER/ticketRoot/base/scoreLabel").GetComponent<TextMeshPro>();
            if (m_scoreText != null)
            {
                m_tmpList.Add(m_scoreText);
                m_scoreText.text = Translator.Translate(Translator.WordType.SCHOOLFEST8);
            }
            m_scoreText2 = m_rootObj.transform.FindChild("MIDDLE_CENTER/ticketRoot/base/scoreLabel/scoreLabel").GetComponent<TextMeshPro>();
            if (m_scoreText2 != null)
            {
                m_tmpList.Add(m_scoreText2);
                m_scoreText2.text = Translator.Translate(Translator.WordType.SCHOOLFEST8);
            }
            m_ticketsWonText = m_rootObj.transform.FindChild("MIDDLE_CENTER/ticketRoot/base/ticketsWon").GetComponent<TextMeshPro>();
            if (m_ticketsWonText != null)
            {
                m_tmpList.Add(m_ticketsWonText);
                m_ticketsWonText.text = Translator.Translate(Translator.WordType.EXTRA93);
            }
            m_replayButtonText = m_rootObj.transform.FindChild("MIDDLE_CENTER/ticketRoot/base/reset/text").GetComponent<TextMeshPro>();
            if (m_replayButtonText != null)
            {
                m_tmpList.Add(m_replayButtonText);
                m_replayButtonText.text = Translator.Translate(Translator.WordType.SCHOOLFEST11);
            }
            m_getPrizeButtonText = m_rootObj.transform.FindChild("MIDDLE_CENTER/ticketRoot/base/prize/text").GetComponent<TextMeshPro>();
            if (m_getPrizeButtonText != null)
            {
                m_tmpList.Add(m_getPrizeButtonText);
                m_getPrizeButtonText.text = Translator.Translate(Translator.WordType.EXTRA94);
            }
            m_timerRedBar = m_rootObj.transform.FindChild("UPPER_CENTER/header/TimerBar/red");
            m_timerYellowBar = m_rootObj.transform.FindChild("UPPER_CENTER/header/TimerBar/yellow");
            m_backButton = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
            // Back, reset and prize buttons all start hidden; back appears only when a round ends
            // without unlocking a prize.
            UIButton backBtn = UILib.AddDefaultButton(m_backButton, _OnPressBack, true);
            backBtn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BackButtonPress));

            m_resetButton = m_ticketRoot.transform.FindChild("base/reset");
            m_resetBtn = UILib.AddDefaultButton(m_resetButton, _OnPressReset, true);
            m_resetBtn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress));
            UtilityLib.SafeSetActive(m_backButton.gameObject, false);
            UtilityLib.SafeSetActive(m_resetButton.gameObject, false);
            // Disabled as well as hidden, so a press cannot reach _OnPressReset before results are
            // finalized.
            m_resetBtn.IsEnabled = false;

            m_prizeButton = m_ticketRoot.transform.FindChild("base/prize");
            m_prizeBtn = UILib.AddDefaultButton(m_prizeButton, _OnPressPrize, true);
            m_prizeBtn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress));
            UtilityLib.SafeSetActive(m_prizeButton.gameObject, false);
            m_prizeBtn.IsEnabled = false;

            m_instructionCover = m_rootObj.transform.FindChild("instructionsCover");
            m_instructions = m_rootObj.transform.FindChild("MIDDLE_CENTER/text_root/instructions");

            // The shoot button stays active throughout; _OnPressShoot itself ignores presses
            // outside the Game state or during an animation.
            m_shootBtn = UILib.AddExternalLinkButton(m_shootButton, _OnPressShoot);
            m_shootBtn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.Action_Button_Pressed));

            // The first pattern, phase and starting progress are random, the same way a hit picks
            // the next ones.
            m_movement = (Movement)UnityEngine.Random.Range(0, (int)Movement.Size);
            m_direction = 0;
            m_movementTimer = UnityEngine.Random.Range(0f, 4.5f);
            // Characters are loaded before the state becomes Intro, because the update and shoot
            // code call their Animators.
            _SetSenpai();

            // Starts the round in Intro with the instructions shown. Until this line m_state is
            // Size and _UpdateScene does nothing.
            m_state = State.Intro;
            UtilityLib.SafeSetActive(m_instructionCover.gameObject, true);
            UtilityLib.SafeSetActive(m_instructions.gameObject, true);
        }
        m_instance = this;

        // Hides the main game scene's root while this scene is up; _DisposeScene makes it active
        // again.
        if (GameScene.Instance != null)
        {
            GameScene.Instance.Root.SetActive(false);
        }
    }

    /******************************************************************
   Description - Main update function.
    ******************************************************************/
    protected override void _UpdateScene(float dt)
    {
        switch (m_state)
        {
            case State.Intro:
                {
                    // Only the first touch is checked, and the game starts when that touch ends,
                    // so holding a finger down does not start the round.
                    if (TapHandler.TouchCount > 0)
                    {
                        var touch = TapHandler.GetTouch(0);
                        if (touch.phase == TouchPhase.Ended)
                        {
                            m_state = State.Game;
                            SoundManager.Instance.PlaySFX(SoundManager.SfxID.SaleCheck);
                            UtilityLib.SafeSetActive(m_instructionCover.gameObject, false);
                            UtilityLib.SafeSetActive(m_instructions.gameObject, false);
                        }
                    }
                }
                break;
            case State.Game:
                {
                    // Game stays in this branch until m_timer reaches 0 or below, including when a
                    // miss penalty takes it there.
                    if (m_timer > 0)
                    {
                        if (!m_senpaiAnimation)
                        {
                            // The timer and target advance only when no animation is playing, so
                            // animation time is not counted against the player.
                            m_timer -= dt;
                            // The yellow bar's x scale is remaining time over 30; for example, 15
                            // seconds left gives 0.5.
                            m_timerYellowBar.localScale = new Vector3(m_timer / GAME_TIME, 1, 1);
                            m_timerRed -= dt;
                            // The red bar drains 6 units per second in total while above the
                            // yellow one. After a 2.5 second penalty, the gap closes at 5 per
                            // second, in 0.5 seconds.
                            if (m_timerRed > m_timer )
                            {
                                m_timerRed -= 5f * dt;
                            }
                            m_timerRedBar.localScale = new Vector3(m_timerRed / GAME_TIME, 1, 1);

                            _MoveTarget(dt);
                        }
                        else
                        {
                            // The animation lasts one second: the action child scales from 1 to
                            // 1.5 and the graphic steps through four bubbles, one per quarter
                            // second. For example, at 0.6 seconds bubble 3 is shown.
                            if (m_senpaiAnimationTimer < 1f)
                            {
                                m_senpaiAnimationTimer += dt;
                                m_targetAction.localScale = Vector3.Lerp(Vector3.one, new Vector3(1.5f, 1.5f, 1f), m_senpaiAnimationTimer / 1f);
                                if (m_senpaiAnimationTimer > 0.75f)
                                {
                                    m_animationSVG.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.Speech_Bubble_4);
                                }
                                else if (m_senpaiAnimationTimer > 0.50f)
                                {
                                    m_animationSVG.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.Speech_Bubble_3);
                                }
                                else if (m_senpaiAnimationTimer > 0.25f)
                                {
                                    m_animationSVG.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.Speech_Bubble_2);
                                }
                                else
                                {
                                    m_animationSVG.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.Speech_Bubble_1);
                                }
                            }
                            else
                            {
                                // At the end of the animation, the arm returns to 45 degrees, the
                                // overlays are hidden and both characters go back to idle, with
                                // the second again offset halfway through its clip. The timer
                                // resumes on the next frame.
                                m_actionArm.localRotation = Quaternion.Euler(0f, 0f, 45f);
                                m_senpaiAnimation = false;
                                m_senpaiAnimationTimer = 0f;
                                UtilityLib.SafeSetActive(m_targetAnimation, false);
                                UtilityLib.SafeSetActive(m_targetMiss, false);
                                m_dramaAnim.Play("SwordIdle");
                                m_evilAnim.Play("SwordIdle", 0, 0.5f);
                            }
                        }
                    }
                    else
                    {
                        // Result setup happens on the next frame, in the Result case.
                        m_state = State.Result;
                    }
                }
                break;
            case State.Result:
                {
                    // Runs once per round: the ticket panel's active flag marks that the setup has
                    // already run, and _OnPressReset hides the panel again.
                    if (!m_ticketRoot.gameObject.activeSelf)
                    {
                        UtilityLib.SafeSetActive(m_ticketRoot.gameObject, true);
                        // The total shown here is the stored count before this round's tickets; it
                        // is updated once counting finishes.
                        m_ticketTotal.text = DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.TICKET_COUNT).ToString();
                        m_score.text = m_hits.ToString();

                        // The stored best wins only when strictly greater. On a tie or a new
                        // record, the current hits are shown and saved.
                        if (DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.MINI_HIGHSCORE_TWO) > m_hits)
                        {
                            m_highScore.text = "Best: " + DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.MINI_HIGHSCORE_TWO);
                        }
                        else
                        {
                            m_highScore.text = "Best: " + m_hits;
                            DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.MINI_HIGHSCORE_TWO, m_hits);
                        }

                        UtilityLib.SafeSetActive(m_sparkleAnim.gameObject, true);
                        AnimationLib.AddSparkleAnimations(m_sparkleAnim.gameObject, 0.5f, 1);
                    }

                    // Counts up at 5 tickets per second, clamped to m_hits; for 12 hits it takes
                    // 2.4 seconds. With 0 hits this branch never runs and results are finalized
                    // right away.
                    if (m_ticketsCounted < m_hits)
                    {
                        m_ticketsCounted += 5f * dt;

                        if (m_ticketsCounted > m_hits)
                        {
                            m_ticketsCounted = m_hits;
                        }
                        m_ticketEarned.text = ((int)m_ticketsCounted).ToString();
                        // Strips move down 500 units per second. When one passes y -700, the other
                        // is placed 550 above it, so the two alternate into a continuous fall.
                        m_ticketsToAnimate.localPosition = new Vector3(m_ticketsToAnimate.localPosition.x, m_ticketsToAnimate.localPosition.y - 500f * dt, m_ticketsToAnimate.localPosition.z);
                        if (m_ticketsToAnimate.localPosition.y < -700f)
                        {
                            m_ticketsToAnimate2.localPosition = new Vector3(m_ticketsToAnimate2.localPosition.x, m_ticketsToAnimate.localPosition.y + 550f + (500f * dt), m_ticketsToAnimate2.localPosition.z);
                        }
                        m_ticketsToAnimate2.localPosition = new Vector3(m_ticketsToAnimate2.localPosition.x, m_ticketsToAnimate2.localPosition.y - 500f * dt, m_ticketsToAnimate2.localPosition.z);
                        if (m_ticketsToAnimate2.localPosition.y < -700f)
                        {
                            m_ticketsToAnimate.localPosition = new Vector3(m_ticketsToAnimate.localPosition.x, m_ticketsToAnimate2.localPosition.y + 550f, m_ticketsToAnimate.localPosition.z);
                        }
                    }

                    // Pile pieces appear by count: above GAME_TIME (30) piece 4, above 20 piece 3,
                    // above 10 piece 2, above 5 piece 1. Each rises from -500 to 0 over 0.25
                    // seconds and stops once its y is no longer below 0. For 12 hits, only pieces
                    // 1 and 2 appear.
                    if (m_ticketsCounted > GAME_TIME)
                    {
                        if (m_ticketPile.FindChild("4").localPosition.y < 0)
                        {
                            m_ticketRise4 += dt;
                            UtilityLib.SafeSetActive(m_ticketPile.FindChild("4").gameObject, true);
                            m_ticketPile.FindChild("4").localPosition = new Vector3(m_ticketPile.FindChild("4").localPosition.x, Mathf.Lerp(-500f, 0f, m_ticketRise4 / 0.25f), m_ticketPile.FindChild("4").localPosition.z);
                        }
                    }
                    if (m_ticketsCounted > 20)
                    {
                        if (m_ticketPile.FindChild("3").localPosition.y < 0)
                        {
                            m_ticketRise3 += dt;
                            UtilityLib.SafeSetActive(m_ticketPile.FindChild("3").gameObject, true);
                            m_ticketPile.FindChild("3").localPosition = new Vector3(m_ticketPile.FindChild("3").localPosition.x, Mathf.Lerp(-500f, 0f, m_ticketRise3 / 0.25f), m_ticketPile.FindChild("3").localPosition.z);
                        }
                    }
                    if (m_ticketsCounted > 10)
                    {
                        if (m_ticketPile.FindChild("2").localPosition.y < 0)
                        {
                            m_ticketRise2 += dt;
                            UtilityLib.SafeSetActive(m_ticketPile.FindChild("2").gameObject, true);
                            m_ticketPile.FindChild("2").localPosition = new Vector3(m_ticketPile.FindChild("2").localPosition.x, Mathf.Lerp(-500f, 0f, m_ticketRise2 / 0.25f), m_ticketPile.FindChild("2").localPosition.z);
                        }
                    }

                    if( m_ticketsCounted > 5)
                    {
                        if (m_ticketPile.FindChild("1").localPosition.y < 0)
                        {
                            m_ticketRise1 += dt;
                            UtilityLib.SafeSetActive(m_ticketPile.FindChild("1").gameObject, true);
                            m_ticketPile.FindChild("1").localPosition = new Vector3(m_ticketPile.FindChild("1").localPosition.x, Mathf.Lerp(-500f, 0f, m_ticketRise1 / 0.25f), m_ticketPile.FindChild("1").localPosition.z);
                        }
                    }

                    // Ending a tap skips the count-up: the count jumps to m_hits and each earned
                    // pile piece snaps to y 0. The finalize block below then runs in the same
                    // frame.
                    if (TapHandler.TouchCount > 0)
                    {
                        var touch = TapHandler.GetTouch(0);
                        if (touch.phase == TouchPhase.Ended)
                        {
                            m_ticketsCounted = m_hits;
                            m_ticketEarned.text = ((int)m_ticketsCounted).ToString();

                            if (m_ticketsCounted > GAME_TIME)
                            {
                                UtilityLib.SafeSetActive(m_ticketPile.FindChild("4").gameObject, true);
                                m_ticketPile.FindChild("4").localPosition = new Vector3(m_ticketPile.FindChild("4").localPosition.x, 0f, m_ticketPile.FindChild("4").localPosition.z);
                            }
                            if (m_ticketsCounted > 20)
                            {
                                UtilityLib.SafeSetActive(m_ticketPile.FindChild("3").gameObject, true);
                                m_ticketPile.FindChild("3").localPosition = new Vector3(m_ticketPile.FindChild("3").localPosition.x, 0f, m_ticketPile.FindChild("3").localPosition.z);
                            }
                            if (m_ticketsCounted > 10)
                            {
                                UtilityLib.SafeSetActive(m_ticketPile.FindChild("2").gameObject, true);
                                m_ticketPile.FindChild("2").localPosition = new Vector3(m_ticketPile.FindChild("2").localPosition.x, 0f, m_ticketPile.FindChild("2").localPosition.z);
                            }
                            if (m_ticketsCounted > 5)
                            {
                                UtilityLib.SafeSetActive(m_ticketPile.FindChild("1").gameObject, true);
                                m_ticketPile.FindChild("1").localPosition = new Vector3(m_ticketPile.FindChild("1").localPosition.x, 0f, m_ticketPile.FindChild("1").localPosition.z);
                            }
                        }
                    }

                    // Finalizes once per round. After the count reaches m_hits, either the reset
                    // or the prize button is shown, and an active button keeps this block from
                    // running again.
                    if (m_ticketsCounted >= m_hits && !m_resetButton.gameObject.activeSelf && !m_prizeButton.gameObject.activeSelf)
                    {
                        UtilityLib.SafeSetActive(m_sparkleAnim.gameObject, false);
                        UtilityLib.SafeSetActive(m_sparkleExplosion.gameObject, true);
                        // This round's tickets are added to the stored total only here, so each
                        // round's hits are credited once.
                        int ticketCount = DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.TICKET_COUNT);
                        DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.TICKET_COUNT, ticketCount + m_hits);
                        m_ticketTotal.text = DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.TICKET_COUNT).ToString();

                        // MINI_PRIZE_INDEX is the next prize to exchange (PrizeScene saves one past
                        // the poster taken), as in the frappe game.
                        int index = DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.MINI_PRIZE_INDEX);

                        // Compares the new total with the requirement for the prize at the stored
                        // index. Reaching it shows the unlock panel and the prize button;
                        // otherwise the requirement panel is shown with the reset and back
                        // buttons.
                        if (DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.TICKET_COUNT) >= PrizeScene.m_prizeRequirement[index])
                        {
                            UtilityLib.SafeSetActive(m_unlock.gameObject, true);
                            UtilityLib.SafeSetActive(m_requirement.gameObject, false);
                            // Index 0 names the 8th prize and index 7 the 1st, counting down; an
                            // index outside 0 to 7 leaves the text unchanged.
                            switch (index)
                            {
                                case 0:
                                    m_unlock.FindChild("prize").GetComponent<TextMeshPro>().text = "the 8th Prize";
                                    break;
                                case 1:
                                    m_unlock.FindChild("prize").GetComponent<TextMeshPro>().text = "the 7th Prize";
                                    break;
                                case 2:
                                    m_unlock.FindChild("prize").GetComponent<TextMeshPro>().text = "the 6th Prize";
                                    break;
                                case 3:
                                    m_unlock.FindChild("prize").GetComponent<TextMeshPro>().text = "the 5th Prize";
                                    break;
                                case 4:
                                    m_unlock.FindChild("prize").GetComponent<TextMeshPro>().text = "the 4th Prize";
                                    break;
                                case 5:
                                    m_unlock.FindChild("prize").GetComponent<TextMeshPro>().text = "the 3rd Prize";
                                    break;
                                case 6:
                                    m_unlock.FindChild("prize").GetComponent<TextMeshPro>().text = "the 2nd Prize";
                                    break;
                                case 7:
                                    m_unlock.FindChild("prize").GetComponent<TextMeshPro>().text = "the 1st Prize";
                                    break;
                            }
                            // The prize button is both shown and enabled; the reset button stays
                            // hidden on this path.
                            UtilityLib.SafeSetActive(m_prizeButton.gameObject, true);
                            m_prizeBtn.IsEnabled = true;
                        }
                        else
                        {
                            // Back appears only on this path, so a player who unlocks a prize
                            // leaves through the prize button.
                            UtilityLib.SafeSetActive(m_backButton.gameObject, true);
                            UtilityLib.SafeSetActive(m_requirement.gameObject, true);
                            UtilityLib.SafeSetActive(m_unlock.gameObject, false);

                            // A requirement of exactly 1000 gets font size 250 instead of 300.
                            m_requirement.FindChild("Hits/tickets").GetComponent<TextMeshPro>().text = PrizeScene.m_prizeRequirement[index].ToString();
                            if (PrizeScene.m_prizeRequirement[index] == 1000)
                            {
                                m_requirement.FindChild("Hits/tickets").GetComponent<TextMeshPro>().fontSize = 250f;
                            }
                            else
                            {
                                m_requirement.FindChild("Hits/tickets").GetComponent<TextMeshPro>().fontSize = 300f;
                            }

                            // Same index-to-prize mapping as above, from 0 for the 8th through 7
                            // for the 1st.
                            switch (index)
                            {
                                case 0:
                                    m_requirement.FindChild("to unlock").GetComponent<TextMeshPro>().text = "to unlock 8th Prize";
                                    break;
                                case 1:
                                    m_requirement.FindChild("to unlock").GetComponent<TextMeshPro>().text = "to unlock 7th Prize";
                                    break;
                                case 2:
                                    m_requirement.FindChild("to unlock").GetComponent<TextMeshPro>().text = "to unlock 6th Prize";
                                    break;
                                case 3:
                                    m_requirement.FindChild("to unlock").GetComponent<TextMeshPro>().text = "to unlock 5th Prize";
                                    break;
                                case 4:
                                    m_requirement.FindChild("to unlock").GetComponent<TextMeshPro>().text = "to unlock 4th Prize";
                                    break;
                                case 5:
                                    m_requirement.FindChild("to unlock").GetComponent<TextMeshPro>().text = "to unlock 3rd Prize";
                                    break;
                                case 6:
                                    m_requirement.FindChild("to unlock").GetComponent<TextMeshPro>().text = "to unlock 2nd Prize";
                                    break;
                                case 7:
                                    m_requirement.FindChild("to unlock").GetComponent<TextMeshPro>().text = "to unlock 1st Prize";
                                    break;
                            }

                            UtilityLib.SafeSetActive(m_resetButton.gameObject, true);
                            m_resetBtn.IsEnabled = true;
                        }
                        // Resets the arm, overlays and character idles the same way the end of a
                        // hit or miss animation does. This matters when a miss penalty ended the
                        // round before its animation finished.
                        m_actionArm.localRotation = Quaternion.Euler(0, 0, 45);
                        m_senpaiAnimation = false;
                        m_senpaiAnimationTimer = 0f;
                        UtilityLib.SafeSetActive(m_targetAnimation, false);
                        UtilityLib.SafeSetActive(m_targetMiss, false);
                        m_dramaAnim.Play("SwordIdle");
                        m_evilAnim.Play("SwordIdle", 0, 0.5f);
                    }

                    // The burst effect grows from 0.5 to full scale over 0.5 seconds, then hides
                    // and resets its timer.
                    if (m_sparkleExplosion.gameObject.activeSelf)
                    {
                        m_explosionAnim += dt;
                        m_sparkleExplosion.localScale = Vector3.Lerp(new Vector3(0.5f, 0.5f, 1f), Vector3.one, m_explosionAnim / 0.5f);
                        if (m_explosionAnim >= 0.5f)
                        {
                            m_explosionAnim = 0f;
                            UtilityLib.SafeSetActive(m_sparkleExplosion.gameObject, false);
                        }
                    }
                }
                break;
        }
    }

    /******************************************************************
       Description - Pauses and unpauses this scene.
    ******************************************************************/
    protected override void _PauseScene() { }
    protected override void _UnpauseScene() { }

    /******************************************************************
        Description - Shows the main game scene again when this scene is disposed.
    ******************************************************************/
    protected override void _DisposeScene()
    {
        if (GameScene.Instance != null)
        {
            GameScene.Instance.Root.SetActive(true);
        }
    }

    /// <summary>
    /// Loads the first outfit prefab of each of the two characters from CharacterManager, parents
    /// it at its spot with zero local offset and 0.3 scale, stores its Animator and raises its
    /// sorting. The first one's negative x scale mirrors it horizontally. The second starts its
    /// idle at normalized time 0.5, so the two idles are out of step.
    /// </summary>
    void _SetSenpai()
    {
        PrefabID prefabID = CharacterManager.Instance.GetCharacterFromIndex((int)PRIRORA.Game.CharacterID.ClubOfDramaPresident).CharacterOutfitList[0];
        GameObject senpai = ResourceLoader.GetResource(prefabID);
        m_dramaSenpai = senpai.transform;
        m_dramaSenpai.parent = m_dramaSpot;
        m_dramaSenpai.localPosition = Vector3.zero;
        m_dramaSenpai.localScale = new Vector3(-0.3f, 0.3f, 1f);
        m_dramaAnim = senpai.GetComponent<Animator>();
        m_dramaAnim.Play("SwordIdle");
        _FixSenpaiLayering(senpai);

        prefabID = CharacterManager.Instance.GetCharacterFromIndex((int)PRIRORA.Game.CharacterID.DisciplineCommitteeHead).CharacterOutfitList[0];
        senpai = ResourceLoader.GetResource(prefabID);
        m_evilSenpai = senpai.transform;
        m_evilSenpai.parent = m_evilSpot;
        m_evilSenpai.localPosition = Vector3.zero;
        m_evilSenpai.localScale = new Vector3(0.3f, 0.3f, 1f);
        m_evilAnim = senpai.GetComponent<Animator>();
        m_evilAnim.Play("SwordIdle", 0, 0.5f);
        _FixSenpaiLayering(senpai);
    }
    
    /// <summary>
    /// Lifts a character's body parts above the rest of the scene: each part that exists gets its
    /// LAYER sorting order plus 500 and Unity layer 5, the built-in UI layer. Parts missing from a
    /// prefab are skipped, and a null object returns at once.
    /// </summary>
    void _FixSenpaiLayering(GameObject charObj)
    {
        if(charObj == null)
        {
            return;
        }

        if (charObj.transform.FindChild("torso/head") != null)
        {
            charObj.transform.FindChild("torso").GetComponent<SVGRenderer>().sortingOrder = (int)LAYER.Torso + 500;
            charObj.transform.FindChild("torso").gameObject.layer = 5;
        }
        if (charObj.transform.FindChild("torso/head") != null)
        {
            charObj.transform.FindChild("torso/head").GetComponent<SVGRenderer>().sortingOrder = (int)LAYER.Head + 500;
            charObj.transform.FindChild("torso/head").gameObject.layer = 5;
        }
        if (charObj.transform.FindChild("torso/rightShoulder") != null)
        {
            charObj.transform.FindChild("torso/rightShoulder").GetComponent<SVGRenderer>().sortingOrder = (int)LAYER.RShoulder + 500;
            charObj.transform.FindChild("torso/rightShoulder").gameObject.layer = 5;
        }
        if (charObj.transform.FindChild("torso/rightShoulder/rightArm") != null)
        {
            charObj.transform.FindChild("torso/rightShoulder/rightArm").GetComponent<SVGRenderer>().sortingOrder = (int)LAYER.RArm + 500;
            charObj.transform.FindChild("torso/rightShoulder/rightArm").gameObject.layer = 5;
        }
        if (charObj.transform.FindChild("torso/rightShoulder/rightArm/rightHand") != null)
        {
            charObj.transform.FindChild("torso/rightShoulder/rightArm/rightHand").GetComponent<SVGRenderer>().sortingOrder = (int)LAYER.RHand + 500;
            charObj.transform.FindChild("torso/rightShoulder/rightArm/rightHand").gameObject.layer = 5;
        }
        if (charObj.transform.FindChild("torso/leftShoulder") != null)
        {
            charObj.transform.FindChild("torso/leftShoulder").GetComponent<SVGRenderer>().sortingOrder = (int)LAYER.LShoulder + 500;
            charObj.transform.FindChild("torso/leftShoulder").gameObject.layer = 5;
        }
        if (charObj.transform.FindChild("torso/leftShoulder/leftArm") != null)
        {
            charObj.transform.FindChild("torso/leftShoulder/leftArm").GetComponent<SVGRenderer>().sortingOrder = (int)LAYER.LArm + 500;
            charObj.transform.FindChild("torso/leftShoulder/leftArm").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("torso/leftShoulder/leftArm/leftHand") != null)
        {
            charObj.transform.FindChild("torso/leftShoulder/leftArm/leftHand").GetComponent<SVGRenderer>().sortingOrder = (int)LAYER.LHand + 500;
            charObj.transform.FindChild("torso/leftShoulder/leftArm/leftHand").gameObject.layer = 5;
        }
        if (charObj.transform.FindChild("rightThigh") != null)
        {
            charObj.transform.FindChild("rightThigh").GetComponent<SVGRenderer>().sortingOrder = (int)LAYER.RThigh + 500;
            charObj.transform.FindChild("rightThigh").gameObject.layer = 5;
        }
        if (charObj.transform.FindChild("leftThigh") != null)
        {
            charObj.transform.FindChild("leftThigh").GetComponent<SVGRenderer>().sortingOrder = (int)LAYER.LThigh + 500;
            charObj.transform.FindChild("leftThigh").gameObject.layer = 5;
        }
        if (charObj.transform.FindChild("rightThigh/rightFoot") != null)
        {
            charObj.transform.FindChild("rightThigh/rightFoot").GetComponent<SVGRenderer>().sortingOrder = (int)LAYER.RFoot + 500;
            charObj.transform.FindChild("rightThigh/rightFoot").gameObject.layer = 5;
        }
        if (charObj.transform.FindChild("leftThigh/leftFoot") != null)
        {
            charObj.transform.FindChild("leftThigh/leftFoot").GetComponent<SVGRenderer>().sortingOrder = (int)LAYER.LFoot + 500;
            charObj.transform.FindChild("leftThigh/leftFoot").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("torso/cupid back") != null)
        {
            charObj.transform.FindChild("torso/cupid back").GetComponent<SVGRenderer>().sortingOrder = (int)LAYER.LFoot + 500;
            charObj.transform.FindChild("torso/cupid back").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("midThigh") != null)
        {
            charObj.transform.FindChild("midThigh").GetComponent<SVGRenderer>().sortingOrder = (int)LAYER.RThigh + 500;
            charObj.transform.FindChild("midThigh").gameObject.layer = 5;
        }
        if (charObj.transform.FindChild("midThigh/midLeg") != null)
        {
            charObj.transform.FindChild("midThigh/midLeg").GetComponent<SVGRenderer>().sortingOrder = (int)LAYER.LThigh + 500;
            charObj.transform.FindChild("midThigh/midLeg").gameObject.layer = 5;
        }
        if (charObj.transform.FindChild("midThigh/midLeg/rightFoot") != null)
        {
            charObj.transform.FindChild("midThigh/midLeg/rightFoot").GetComponent<SVGRenderer>().sortingOrder = (int)LAYER.LFoot + 500;
            charObj.transform.FindChild("midThigh/midLeg/rightFoot").gameObject.layer = 5;
        }
        if (charObj.transform.FindChild("midThigh/midLeg/leftFoot") != null)
        {
            charObj.transform.FindChild("midThigh/midLeg/leftFoot").GetComponent<SVGRenderer>().sortingOrder = (int)LAYER.LFoot + 500;
            charObj.transform.FindChild("midThigh/midLeg/leftFoot").gameObject.layer = 5;
        }
        if (charObj.transform.FindChild("midThigh/midLeg/rightLeg") != null)
        {
            charObj.transform.FindChild("midThigh/midLeg/rightLeg").GetComponent<SVGRenderer>().sortingOrder = (int)LAYER.LFoot + 500;
            charObj.transform.FindChild("midThigh/midLeg/rightLeg").gameObject.layer = 5;
        }
        if (charObj.transform.FindChild("midThigh/midLeg/leftLeg") != null)
        {
            charObj.transform.FindChild("midThigh/midLeg/leftLeg").GetComponent<SVGRenderer>().sortingOrder = (int)LAYER.LFoot + 500;
            charObj.transform.FindChild("midThigh/midLeg/leftLeg").gameObject.layer = 5;
        }
    }

    /// <summary>
    /// Writes the target's localPosition for the current pattern and phase. Phase 0 lerps from the
    /// centre to one edge while progress is below GAME_TIME / 6 (5), dividing by 5 so t runs 0 to
    /// 1. Phases 1 and 2 lerp across between the edges while progress is below 10, dividing by 10,
    /// and swap when done. The frame that passes a limit only changes phase and resets progress,
    /// leaving the target where it was.
    /// </summary>
    void _MoveTarget(float dt)
    {
        switch (m_movement)
        {
            case Movement.HORIZONTAL:
                {
                    switch (m_direction)
                    {
                        case 0:
                            {
                                m_movementTimer += dt * m_horizontalSpeed;
                                if (m_movementTimer < GAME_TIME / 6f)
                                {
                                    // Phase 0 starts at the centre, but with progress seeded up to
                                    // 4.5 it can begin as far out as Lerp(0, 325, 0.9) = 292.5.
                                    m_target.localPosition = new Vector3(Mathf.Lerp(0f, 325f, m_movementTimer / 5f), 0f, 0f);
                                }
                                else
                                {
                                    m_direction = 1;
                                    m_movementTimer = 0f;
                                }
                            }
                            break;
                        case 1:
                            {
                                m_movementTimer += dt * m_horizontalSpeed;
                                if (m_movementTimer < (GAME_TIME / 6f) * 2)
                                {
                                    // For example, progress 4 gives Lerp(300, -275, 0.4) = 70,
                                    // exactly SWEET_SPOT_DISTANCE from the origin, so a shot at
                                    // that moment misses.
                                    m_target.localPosition = new Vector3(Mathf.Lerp(300f, -275f, m_movementTimer / 10f), 0f, 0f);
                                }
                                else
                                {
                                    m_direction = 2;
                                    m_movementTimer = 0f;
                                }
                            }
                            break;
                        case 2:
                            {
                                m_movementTimer += dt * m_horizontalSpeed;
                                if (m_movementTimer < (GAME_TIME / 6f) * 2)
                                {
                                    m_target.localPosition = new Vector3(Mathf.Lerp(-300f, 325f, m_movementTimer / 10f), 0f, 0f);
                                }
                                else
                                {
                                    m_direction = 1;
                                    m_movementTimer = 0f;
                                }
                            }
                            break;
                    }
                }
                break;
            case Movement.VERTICAL:
                {
                    // Same three phases as the horizontal pattern, but along y.
                    switch (m_direction)
                    {
                        case 0:
                            {
                                m_movementTimer += dt * m_verticalSpeed;
                                if (m_movementTimer < GAME_TIME / 6f)
                                {
                                    m_target.localPosition = new Vector3(0f, Mathf.Lerp(0f, 325f, m_movementTimer / 5f), 0f);
                                }
                                else
                                {
                                    m_direction = 1;
                                    m_movementTimer = 0f;
                                }
                            }
                            break;
                        case 1:
                            {
                                m_movementTimer += dt * m_verticalSpeed;
                                if (m_movementTimer < (GAME_TIME / 6f) * 2)
                                {
                                    m_target.localPosition = new Vector3(0f, Mathf.Lerp(300f, -275f, m_movementTimer / 10f), 0f);
                                }
                                else
                                {
                                    m_direction = 2;
                                    m_movementTimer = 0f;
                                }
                            }
                            break;
                        case 2:
                            {
                                m_movementTimer += dt * m_verticalSpeed;
                                if (m_movementTimer < (GAME_TIME / 6f) * 2)
                                {
                                    m_target.localPosition = new Vector3(0f, Mathf.Lerp(-300f, 325f, m_movementTimer / 10f), 0f);
                                }
                                else
                                {
                                    m_direction = 1;
                                    m_movementTimer = 0f;
                                }
                            }
                            break;
                    }
                }
                break;
            case Movement.DIAGONAL_1:
                {
                    switch (m_direction)
                    {
                        case 0:
                            {
                                m_movementTimer += dt * m_diagonal1Speed;
                                if (m_movementTimer < GAME_TIME / 6f)
                                {
                                    // Both axes move together, so the target runs along the line x
                                    // = y.
                                    m_target.localPosition = new Vector3(Mathf.Lerp(0f, 250f, m_movementTimer / 5f), Mathf.Lerp(0f, 250f, m_movementTimer / 5f), 0f);
                                }
                                else
                                {
                                    m_direction = 1;
                                    m_movementTimer = 0f;
                                }
                            }
                            break;
                        case 1:
                            {
                                m_movementTimer += dt * m_diagonal1Speed;
                                if (m_movementTimer < (GAME_TIME / 6f) * 2)
                                {
                                    m_target.localPosition = new Vector3(Mathf.Lerp(225f, -200f, m_movementTimer / 10f), Mathf.Lerp(225f, -200f, m_movementTimer / 10f), 0f);
                                }
                                else
                                {
                                    m_direction = 2;
                                    m_movementTimer = 0f;
                                }
                            }
                            break;
                        case 2:
                            {
                                m_movementTimer += dt * m_diagonal1Speed;
                                if (m_movementTimer < (GAME_TIME / 6f) * 2)
                                {
                                    m_target.localPosition = new Vector3(Mathf.Lerp(-225f, 250f, m_movementTimer / 10f), Mathf.Lerp(-225f, 250f, m_movementTimer / 10f), 0f);
                                }
                                else
                                {
                                    m_direction = 1;
                                    m_movementTimer = 0f;
                                }
                            }
                            break;
                    }
                }
                break;
            case Movement.DIAGONAL_2:
                {
                    switch (m_direction)
                    {
                        case 0:
                            {
                                m_movementTimer += dt * m_diagonal2Speed;
                                if (m_movementTimer < GAME_TIME / 6f)
                                {
                                    // x and y move in opposite directions, so the path runs along
                                    // the other diagonal.
                                    m_target.localPosition = new Vector3(Mathf.Lerp(0f, 250f, m_movementTimer / 5f), Mathf.Lerp(0f, -200f, m_movementTimer / 5f), 0f);
                                }
                                else
                                {
                                    m_direction = 1;
                                    m_movementTimer = 0f;
                                }
                            }
                            break;
                        case 1:
                            {
                                m_movementTimer += dt * m_diagonal2Speed;
                                if (m_movementTimer < (GAME_TIME / 6f) * 2)
                                {
                                    m_target.localPosition = new Vector3(Mathf.Lerp(225f, -200f, m_movementTimer / 10f), Mathf.Lerp(-225f, 250f, m_movementTimer / 10f), 0f);
                                }
                                else
                                {
                                    m_direction = 2;
                                    m_movementTimer = 0f;
                                }
                            }
                            break;
                        case 2:
                            {
                                m_movementTimer += dt * m_diagonal2Speed;
                                if (m_movementTimer < (GAME_TIME / 6f) * 2)
                                {
                                    m_target.localPosition = new Vector3(Mathf.Lerp(-225f, 250f, m_movementTimer / 10f), Mathf.Lerp(225f, -200f, m_movementTimer / 10f), 0f);
                                }
                                else
                                {
                                    m_direction = 1;
                                    m_movementTimer = 0f;
                                }
                            }
                            break;
                    }
                }
                break;
        }
    }

    void _OnPressShoot()
    {
        // Ignored outside Game or while an animation plays, so a press can count only once per
        // animation.
        if(m_state != State.Game || m_senpaiAnimation)
        {
            return;
        }

        // The arm is shown thrown at 0 degrees; the end of the animation puts it back to 45.
        m_actionArm.localRotation = Quaternion.Euler(0, 0, 0);
        // A hit is when the target is less than SWEET_SPOT_DISTANCE from the origin: at (50, 40)
        // the distance is about 64 and hits, while at (60, 40) it is about 72.1 and misses.
        if (Vector3.Distance(m_target.localPosition, Vector3.zero) < SWEET_SPOT_DISTANCE)
        {
            m_senpaiAnimation = true;
            m_hits++;
            m_hitCount.text = m_hits.ToString();
            UtilityLib.SafeSetActive(m_targetAnimation, true);

            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Victory);
            m_dramaAnim.Play("SwordWin");
            m_evilAnim.Play("SwordLose");
            // A hit also starts a fresh random pattern from phase 0; a miss leaves the movement as
            // it was.
            m_movement = (Movement)UnityEngine.Random.Range(0, (int)Movement.Size);
            m_direction = 0;
            m_movementTimer = UnityEngine.Random.Range(0f, 4.5f);
        }
        else
        {
            m_senpaiAnimation = true;
            // The penalty can push m_timer to 0 or below. The next Game update then moves to
            // Result without waiting for the miss animation to finish.
            m_timer -= MISS_PENALTY;
            m_timerYellowBar.localScale = new Vector3(m_timer / GAME_TIME, 1, 1);
            UtilityLib.SafeSetActive(m_targetMiss, true);

            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Defeat);
            m_evilAnim.Play("SwordWin");
            m_dramaAnim.Play("SwordLose");
        }
    }

    /// <summary>
    /// Prepares another round: zeroes hits, the timer and the count, recentres the target with a
    /// new random pattern, hides the result panels and buttons, and goes back to Intro with the
    /// instructions shown.
    /// </summary>
    void _OnPressReset()
    {
        m_timer = GAME_TIME;
        m_timerYellowBar.localScale = new Vector3(m_timer / GAME_TIME, 1, 1);
        m_hits = 0;
        m_target.localPosition = Vector3.zero;
        m_direction = 0;
        m_movement = (Movement)UnityEngine.Random.Range(0, (int)Movement.Size);
        m_movementTimer = UnityEngine.Random.Range(0f, 4.5f);
        m_hitCount.text = m_hits.ToString();

        m_timer = GAME_TIME;
        m_timerRed = GAME_TIME;
        m_ticketsCounted = 0;
        m_hits = 0;
        m_hitCount.text = m_hits.ToString();
        UtilityLib.SafeSetActive(m_ticketRoot.gameObject, false);
        UtilityLib.SafeSetActive(m_requirement.gameObject, false);
        UtilityLib.SafeSetActive(m_unlock.gameObject, false);

        UtilityLib.SafeSetActive(m_backButton.gameObject, false);
        UtilityLib.SafeSetActive(m_resetButton.gameObject, false);
        m_resetBtn.IsEnabled = false;
        m_prizeBtn.IsEnabled = false;

        m_state = State.Intro;
        UtilityLib.SafeSetActive(m_instructionCover.gameObject, true);
        UtilityLib.SafeSetActive(m_instructions.gameObject, true);

        // Pile pieces are pushed back to y -500 and their rise timers cleared, so they animate
        // again after the next round.
        m_ticketRise1 = 0f;
        m_ticketRise2 = 0f;
        m_ticketRise3 = 0f;
        m_ticketRise4 = 0f;
        m_ticketPile.FindChild("1").localPosition = new Vector3(m_ticketPile.FindChild("1").localPosition.x, -500f, m_ticketPile.FindChild("1").localPosition.z);
        m_ticketPile.FindChild("2").localPosition = new Vector3(m_ticketPile.FindChild("2").localPosition.x, -500f, m_ticketPile.FindChild("2").localPosition.z);
        m_ticketPile.FindChild("3").localPosition = new Vector3(m_ticketPile.FindChild("3").localPosition.x, -500f, m_ticketPile.FindChild("3").localPosition.z);
        m_ticketPile.FindChild("4").localPosition = new Vector3(m_ticketPile.FindChild("4").localPosition.x, -500f, m_ticketPile.FindChild("4").localPosition.z);
    }

    void _OnPressPrize()
    {
        // Leaves this scene and opens PrizeScene as the current child.
        SceneManager.Instance.ExitCurrentScene();
        SceneManager.Instance.SetCurrentSceneChild<PrizeScene>();
    }

    void _OnPressBack()
    {
        // Plays the cancel sound only when a SoundManager exists, then leaves the scene.
        if (SoundManager.Instance != null)
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);

        SceneManager.Instance.ExitCurrentScene();
    }
}
