/*
 * Runs a Valentine's chocolate-making scene in several stages: an intro screen, a mini game where
 * the player picks the chocolate and then the milk a character asks for and stirs a bowl, an
 * optional box-decorating stage, a handover animation, and a snapshot that can be saved as a
 * photo. _InitializeScene instantiates one prefab, caches every transform it needs and decides the
 * requested chocolate. After that, _UpdateScene dispatches on m_currentStage, but most progress is
 * driven by chains of animation onEnd callbacks and button delegates rather than by the update
 * loop. m_currentStep counts progress toward Total_Steps and drives the bar; reaching it drops the
 * prize heart into the box. The stored chocolate level, capped at 3, decides whether the scene
 * exits after mixing or goes on to decorating and delivery.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The Scene hooks (_InitializeScene, _UpdateScene, pause, unpause, dispose) are the only outside
/// entry points. Every other method is reached from them, from a button delegate registered during
/// setup, or from an animation or coroutine callback.
/// </summary>
[Serializable]
public class ValentinesChocolate : Scene
{
    // Transitions integrated to switch between phases

    // Give Valentines chocolate to senpai
    // Mini Game:
    // 		-Choco / Milk type choice
    //		-Mixing Mechanic
    // Box making

    [Serializable]
    public enum Stage
    {
        /// <summary>
        /// Intro is the starting value. Snapshot has no per-frame work; it only takes the scene out
        /// of Ending, so a tap there no longer triggers another capture.
        /// </summary>
        Intro,
        Ending,
        MiniGame,
        Design,
        Snapshot
    }
    [Serializable]
    public enum MiniGameStage
    {
        /// <summary>
        /// The mini game moves through these in declaration order. MilkChoose is entered from the
        /// chocolate round's crossfade callback, Mixing from StartMixPhase, and PostMix from
        /// EndMixing, which uses it as a run-once guard.
        /// </summary>
        ChocoChoose,
        MilkChoose,
        Mixing,
        PostMix,
        
        Size
    }
    [Serializable]
    public enum ChocolateType
    {
        /// <summary>
        /// The integer values 0 to 2 are used directly as indexes into m_chocoHeartAssets and as
        /// frame indexes of the request bubble. Size, which is 3, stands for "nothing picked" in
        /// m_chocOrder and in CheckChoice.
        /// </summary>
        Milk,
        White,
        Dark,
        
        Size
    }
    [Serializable]
    public enum MilkType
    {
        /// <summary>
        /// Milk values start at 3 so they follow the chocolate values. UpdateItemNeeded uses the
        /// integer as the request-bubble frame, so frames 0 to 2 show chocolates and frames 3 to 5
        /// show milks. Size becomes 6.
        /// </summary>
        Moomoo = 3,
        Cream,
        LightM,
        
        Size
    }

    /// <summary>
    /// Taken from the optional second init parameter. When true, the intro stage skips the mini
    /// game and opens the decorating stage directly.
    /// </summary>
    [NonSerialized]
    private bool m_isShortCut = false;

    /// <summary>
    /// Number of progress steps the bar shows: one for each of the two correct choices, plus one
    /// for each mixing frame advanced.
    /// </summary>
    private const int Total_Steps = 7;

    /// <summary>
    /// At first this holds the loaded prefab asset, and then the instance created from it.
    /// _HasInitializeScene reports success only when it is non-null.
    /// </summary>
    private GameObject m_rootObj = null;

    /// <summary>
    /// Drives the switch in SceneUpdate. Sequences and callbacks change it; the update loop itself
    /// only reads it.
    /// </summary>
    private Stage m_currentStage = Stage.Intro;
    /// <summary>
    /// Only matters while m_currentStage is MiniGame. CheckChoice uses it to decide which order a
    /// tapped button is compared against.
    /// </summary>
    private MiniGameStage m_currentMinigameStage = MiniGameStage.ChocoChoose;

    // intro
    private Transform m_introTrans = null;
    /// <summary>
    /// The intro counter and the top, middle and bottom texts are filled once during initialization
    /// from translated strings.
    /// </summary>
    private TMPro.TextMeshPro m_introCounter = null;
    private TMPro.TextMeshPro m_introTopText = null;
    private TMPro.TextMeshPro m_introMidText = null;
    private TMPro.TextMeshPro m_introBotText = null;
    /// <summary>
    /// The three heart renderers in the intro box. The first m_chocolateCount of them are switched
    /// on.
    /// </summary>
    private SVGImporter.SVGRenderer[] m_introChocoHearts = null;
    /// <summary>
    /// Indexed by ChocolateType: 0 is milk, 1 is white, 2 is dark. Filled at the start of
    /// _InitializeScene, before anything reads m_chocOrder as an index.
    /// </summary>
    [NonSerialized]
    private SVGImporter.SVGAsset[] m_chocoHeartAssets = new SVGImporter.SVGAsset[3];

    /// <summary>
    /// Character index from the first init parameter. It is used for the name, the saved chocolate
    /// level, the character prefab and the photo slot.
    /// </summary>
    private int m_senpaiIndex = -1;
    private string m_senpaiName = "Senpai";

    /// <summary>
    /// The chocolate type the character asks for, set by CreateChocolateOrder from the character
    /// index. It is compared with the tapped button in CheckChoice.
    /// </summary>
    private ChocolateType m_chocOrder = ChocolateType.Size;
    /// <summary>
    /// The milk the character asks for, picked at random in CreateChocolateOrder.
    /// </summary>
    private MilkType m_milkOrder = MilkType.Size;

    /// <summary>
    /// Progress from 0 to Total_Steps. It is raised by CorrectChoice and by each mixing frame, and
    /// read by UpdateBar and RemoveBowl.
    /// </summary>
    private int m_currentStep = 0;
    /// <summary>
    /// Saved chocolate level for this character. It sets how many hearts are already visible and is
    /// raised by at most one, to no more than 3, in CheckChocolate.
    /// </summary>
    private int m_chocolateCount = 0;

    // delivery
    private Transform m_deliveryRoot = null;
    /// <summary>
    /// The board tapped to hand the box over; tapping it starts the handover animation in
    /// GiveToSenpai.
    /// </summary>
    private Transform m_giveBoard = null;
    /// <summary>
    /// World position the heart box is placed at before the handover.
    /// </summary>
    private Transform m_giftOrigin = null;
    /// <summary>
    /// The blush object is later reparented onto the character's head. It carries a child bubble
    /// whose frame switches once the box is caught.
    /// </summary>
    private Transform m_blush = null;
    private SVGImporter.SVGRenderer m_blushRend = null;

    // final
    private Transform m_finalTrans = null;
    /// <summary>
    /// Ribbon, middle and bottom texts of the final panel, set to fixed strings at initialization.
    /// </summary>
    private TMPro.TextMeshPro m_finalRibbonText = null;
    private TMPro.TextMeshPro m_finalMidText = null;
    private TMPro.TextMeshPro m_finalBotText = null;
    /// <summary>
    /// Three heart renderers from the final panel's box, cached at initialization.
    /// </summary>
    private SVGImporter.SVGRenderer[] m_finalChocoHearts = null;

    // mini game
    private Transform m_miniGameRoot = null;
    /// <summary>
    /// Index 0 is the left edge glow and index 1 the right. Both flicker on a wrong choice. The
    /// array is reallocated in _InitializeScene before it is filled.
    /// </summary>
    private SVGImporter.SVGRenderer[] m_redGlows = new SVGImporter.SVGRenderer[2];

    // mini game mix choice
    private Transform m_bgSettingAnchor = null;

    /// <summary>
    /// The live character instance. It is created in _InitializeScene, then destroyed and recreated
    /// in GiveToSenpai.
    /// </summary>
    private Transform m_senpaiTransform = null;

    /// <summary>
    /// The three chocolate buttons and the three milk buttons each sit under their own root. Each
    /// root grows in and pulses while its round is active.
    /// </summary>
    private Transform m_chocoButtonRoot = null;
    private Transform m_milkChocoButton = null;
    private Transform m_whiteChocoButton = null;
    private Transform m_darkChocoButton = null;
    private Transform m_milkButtonRoot = null;
    private Transform m_moomooMilkButton = null;
    private Transform m_creamMilkButton = null;
    private Transform m_lightMilkButton = null;

    /// <summary>
    /// Local position a correct button slides to before it enlarges, when it is not already centred
    /// horizontally.
    /// </summary>
    private readonly Vector3 m_midChoicePos = new Vector3(0, 62f, 0);
    /// <summary>
    /// The hands slide in and out under the bowl during MoveBowl and RemoveBowl. The arrow only
    /// shows during mixing.
    /// </summary>
    private Transform m_outerBowl = null;
    private Transform m_hands = null;
    private Transform m_arrow = null;

    /// <summary>
    /// Instruction board shown, then pulsed, for the length of the mixing phase.
    /// </summary>
    private Transform m_mixInstructionBoard = null;

    /// <summary>
    /// Sparkle effect root. It is moved between the bowl, the box lid, a chocolate slot and the
    /// delivery root, depending on where the next burst should appear.
    /// </summary>
    private Transform m_bowlSFXRoot = null;

    /// <summary>
    /// The main and sub renderers form a crossfade pair. The main renderer fades in showing the new
    /// mixture frame while the sub fades out; the alphas are then swapped back so the sub shows the
    /// current frame at rest.
    /// </summary>
    private SVGImporter.SVGRenderer m_coreMixtureRend = null;
    private SVGImporter.SVGFrameAnimator m_coreMixtureFrames = null;
    private SVGImporter.SVGRenderer m_coreMixtureSubRend = null;
    private SVGImporter.SVGFrameAnimator m_coreMixtureSubFrames = null;

    /// <summary>
    /// The character moves between the origin's and the destination's local positions under this
    /// base. The milk round mirrors the base horizontally.
    /// </summary>
    private Transform m_characterBase = null;
    private Transform m_characterDestination = null;
    private Transform m_characterOrigin = null;

    /// <summary>
    /// Speech bubble whose frame animator shows the requested item, using the enum values as frame
    /// indexes.
    /// </summary>
    private Transform m_bubbleRequestTrans = null;
    private SVGImporter.SVGRenderer m_itemRequestRend = null;
    private SVGImporter.SVGFrameAnimator m_itemRequestFrames = null;

    /// <summary>
    /// Current mixture frame. The milk round sets it to 1, each third stirring turn pushes it up by
    /// one, and it tops out at the animator's last frame.
    /// </summary>
    private int m_mixtureCurrentFrame = 0;

    private Transform m_heartBox = null;
    private Transform m_heartBoxLid = null;
    /// <summary>
    /// The three chocolate slots inside the heart box. StartDesignPhase caches their world-space
    /// bounds in the Mins and Maxs arrays for the sticker drop test.
    /// </summary>
    private Transform[] m_chocoSlots = null;
    private Vector3[] m_chocoSlotsMins = null;
    private Vector3[] m_chocoSlotsMaxs = null;
    /// <summary>
    /// Ribbon on the box. Its text first shows which chocolate this will be, and later the
    /// character's name after decorating.
    /// </summary>
    private Transform m_ribbonForBox = null;
    private TMPro.TextMeshPro m_ribbonForBoxText = null;
    private Transform m_decorateInstructionBoard = null;
    private Transform m_clearButton = null;


    // mini game design
    private Transform m_stickerBoard = null;
    /// <summary>
    /// The four sticker buttons on the design board. Their vector assets are cached in
    /// m_stickerAssets by the same index.
    /// </summary>
    private Transform[] m_stickers = null;
    /// <summary>
    /// The single drag object. Hovering a sticker loads that sticker's art into it and shows it;
    /// dropping it hides it again.
    /// </summary>
    private Transform m_stickerToDrag = null;
    [NonSerialized]
    private SVGImporter.SVGAsset[] m_stickerAssets = null;
    private SVGImporter.SVGRenderer m_stickerToDragRend = null;
    /// <summary>
    /// Copies of stickers dropped onto slots. The clear button destroys them and replaces the list.
    /// </summary>
    private List<Transform> m_stickersPlaced = null;
    private Transform m_finishButton = null;
    /// <summary>
    /// The bar filling whose x scale shrinks as m_currentStep grows. Its parent is the bar frame
    /// that hides and shows as a whole.
    /// </summary>
    private Transform m_brownBarTrans = null;
    /// <summary>
    /// The prize heart at the end of the bar. It flies into the box once every step is done.
    /// </summary>
    private SVGImporter.SVGRenderer m_barEndIcon = null;

    // Snapshot
    private Transform m_photoTrans = null;
    /// <summary>
    /// Sprite renderer inside the small photo panel. It shows the captured screenshot.
    /// </summary>
    private SpriteRenderer m_photoRend = null;
    private Transform m_photoSFX = null;
    /// <summary>
    /// Captured texture kept until the OK button saves it. It is cleared after saving.
    /// </summary>
    private Texture2D m_photoToSave = null;
    /// <summary>
    /// The tap-to-continue popup with the character's name and note. Activating it is what lets the
    /// Ending stage react to taps.
    /// </summary>
    private Transform m_specialTextTrans = null;

    protected override void _InitializeScene(params object[] param)
    {
        // param[0] must be a boxed int and param[1], if present, a boxed bool; the casts throw for
        // any other type. With null params every default above stays as declared.
        if (param != null)
        {
            m_senpaiIndex = (int)param[0];
            // Must run before the heart renderers, slots and bar icon below index
            // m_chocoHeartAssets with m_chocOrder.
            CreateChocolateOrder();
            m_senpaiName = CharacterManager.Instance.GetCharacterFromIndex(m_senpaiIndex).CharacterName;
            m_chocolateCount = ValentinesData.SenpaiChocolateLevel(m_senpaiIndex);

            if (param.Length > 1)
            {
                m_isShortCut = (bool)param[1];
            }
        }
        // Records whether the scene started through the full intro path, i.e. true unless the
        // shortcut flag was passed.
        ValentinesData.FromMiniGameIntro = !m_isShortCut;
        // Load order has to match ChocolateType, because later lookups index this array with
        // (int)m_chocOrder.
        m_chocoHeartAssets[0] = Resources.Load("Source/Valentines/ValentinesGame/choco_heart_milk") as SVGImporter.SVGAsset;
        m_chocoHeartAssets[1] = Resources.Load("Source/Valentines/ValentinesGame/choco_heart_white") as SVGImporter.SVGAsset;
        m_chocoHeartAssets[2] = Resources.Load("Source/Valentines/ValentinesGame/choco_heart_dark") as SVGImporter.SVGAsset;

        // Get the prefab
        m_rootObj = Resources.Load<GameObject>("Prefabs/Feb Major/ValentinesRoot");
        // If the prefab fails to load, m_rootObj stays null and _HasInitializeScene reports false.
        if (m_rootObj != null)
        {
            // instantiate game objects
            m_rootObj = GameObject.Instantiate(m_rootObj) as GameObject;

            // scale to the aspect scale of the screen
            m_rootObj.transform.localScale = Main.Instance.AspectScale;

            // set base on scene root
            m_rootObj.transform.parent = Root.transform;
        }

        // Adjust anchors
        UILib.AutoPositionOnScreen(m_rootObj);

        // The back button is wired to the same handler as the device back button, so it exits from
        // any stage.
        Transform buttonTrans = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
        if (buttonTrans != null)
        {
            PRIRORA.UI.UIButton defaultButton = UILib.AddDefaultButton(buttonTrans, OnDeviceBackButtonPress, true);
            defaultButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null,
                ResourceLoader.GetResource(SVGAssetID.BackButtonPress));
        }

        //
        // intro
        //
        Transform middleCenter = m_rootObj.transform.FindChild("MIDDLE_CENTER");
        // MIDDLE_CENTER holds every stage's content: the popup, intro, delivery, final panel and
        // core game. Most of them are toggled on and off as the scene advances.
        if (middleCenter != null)
        {
            // This popup is switched on at the end of the handover animation. Until then the
            // Ending stage ignores taps.
            m_specialTextTrans = middleCenter.FindChild("specialText");
            if(m_specialTextTrans != null)
            {
                // name
                TMPro.TextMeshPro senpaiNameText = m_specialTextTrans.FindChild("popup/name").GetComponent<TMPro.TextMeshPro>();
                UtilityLib.ChangeText(senpaiNameText, m_senpaiName);

                // note text
                TMPro.TextMeshPro noteText = m_specialTextTrans.FindChild("noteText").GetComponent<TMPro.TextMeshPro>();
                UtilityLib.ChangeText(noteText, ValentinesData.GetSenpaiNoteText(m_senpaiIndex));

                // tap text
                TMPro.TextMeshPro tapText = m_specialTextTrans.FindChild("popup/tap").GetComponent<TMPro.TextMeshPro>();
                UtilityLib.ChangeText(tapText, "Tap to Continue.");
            }

            m_introTrans = middleCenter.FindChild("intro");
            if (m_introTrans != null)
            {
                Transform introBox = m_introTrans.FindChild("box");
                if(introBox != null)
                {
                    // Slot i is shown when i <= m_chocolateCount - 1, which means i <
                    // m_chocolateCount. For a count of 2, hearts 0 and 1 are switched on and heart
                    // 2 keeps whatever state the prefab gave it.
                    m_introChocoHearts = new SVGImporter.SVGRenderer[3];
                    for (int i = 0; i < m_introChocoHearts.Length; i++)
                    {
                        m_introChocoHearts[i] = introBox.FindChild(i.ToString()).GetComponent<SVGImporter.SVGRenderer>();
                        m_introChocoHearts[i].vectorGraphics = m_chocoHeartAssets[(int)m_chocOrder];
                        if (i <= m_chocolateCount - 1)
                        {
                            UtilityLib.SafeSetActive(m_introChocoHearts[i].gameObject, true);
                        }
                    }
                }

                Transform introCounter = m_introTrans.FindChild("counter");
                if(introCounter != null)
                {
                    m_introCounter = introCounter.GetComponent<TMPro.TextMeshPro>();
                    // The translated counter string has its "(number)" placeholder replaced with
                    // the saved chocolate count.
                    string replacement = Translator.Translate(Translator.WordType.EXTRA347).Replace("(number)", m_chocolateCount.ToString());
                    UtilityLib.ChangeText(m_introCounter, replacement);
                }

                Transform topTextTrans = m_introTrans.FindChild("topText");
                if(topTextTrans != null)
                {
                    m_introTopText = topTextTrans.GetComponent<TMPro.TextMeshPro>();
                    // The top and middle intro strings each have their "(name)" placeholder
                    // replaced with the character's name.
                    string introTopTextReplacement = Translator.Translate(Translator.WordType.EXTRA348);
                    introTopTextReplacement = introTopTextReplacement.Replace("(name)", m_senpaiName);
                    UtilityLib.ChangeText(m_introTopText, introTopTextReplacement);
                }

                Transform midTextTrans = m_introTrans.FindChild("midText");
                if (midTextTrans != null)
                {
                    m_introMidText = midTextTrans.GetComponent<TMPro.TextMeshPro>();
                    string introMidTextReplacement = Translator.Translate(Translator.WordType.EXTRA349);
                    introMidTextReplacement = introMidTextReplacement.Replace("(name)", m_senpaiName);
                    UtilityLib.ChangeText(m_introMidText, introMidTextReplacement);
                }

                Transform botTextTrans = m_introTrans.FindChild("botText");
                if (botTextTrans != null)
                {
                    m_introBotText = botTextTrans.GetComponent<TMPro.TextMeshPro>();
                    UtilityLib.ChangeText(m_introBotText, Translator.Translate(Translator.WordType.EXTRA350));
                    // The bottom prompt flickers its alpha continuously while the intro waits for
                    // a tap.
                    AnimationLib.FlickerColorAlpha(m_introBotText, 4f, 2f, true);
                }
            }
            
            //
            // delivery
            //
            m_deliveryRoot = middleCenter.FindChild("delivery");
            if(m_deliveryRoot != null)
            {
                m_blush = m_deliveryRoot.FindChild("blush");
                if(m_blush != null)
                {
                    m_blushRend = m_blush.GetComponent<SVGImporter.SVGRenderer>();
                }

                // The small photo panel is switched on only after a snapshot is taken. Its OK
                // button saves the photo and leaves the scene.
                m_photoTrans = m_deliveryRoot.FindChild("small photo");
                m_photoRend = m_photoTrans.FindChild("spriteObj").GetComponent<SpriteRenderer>();
                Transform okButtonTrans = m_photoTrans.FindChild("ok button");
                if (okButtonTrans != null)
                {
                    string okWord = Translator.Translate(Translator.WordType.OK);

                    Transform okText = okButtonTrans.FindChild("text");
                    if (okText != null)
                    {
                        TMPro.TextMeshPro okTextTMP = okText.GetComponent<TMPro.TextMeshPro>();
                        UtilityLib.ChangeText(okTextTMP, okWord);

                        // The glow label is a child of the label that has the same name, and it
                        // gets the same word.
                        Transform okGlow = okText.FindChild("text");
                        if (okGlow != null)
                        {
                            TMPro.TextMeshPro okGlowTmp = okGlow.GetComponent<TMPro.TextMeshPro>();
                            UtilityLib.ChangeText(okGlowTmp, okWord);
                        }
                    }

                    // On press the screen fades to black first. Inside the fade callback the
                    // captured texture is halved with bilinear scaling (for example 640x480
                    // becomes 320x240), saved into the character's next free photo slot, and then
                    // the scene exits.
                    PRIRORA.UI.UIButton okButton = UILib.AddDefaultButton(okButtonTrans, delegate
                    {
                        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
                            delegate
                            {
                                // save it
                                if (m_photoToSave != null)
                                {
                                    TextureScale.Bilinear(m_photoToSave,
                                        Mathf.RoundToInt(m_photoToSave.width * 0.5f),
                                        Mathf.RoundToInt(m_photoToSave.height * 0.5f));

                                    if(DatabaseManager.Instance != null)
                                    {
                                        // The save is bracketed between enabling batch mode and
                                        // executing the batched commands. Both steps are skipped
                                        // when no database manager exists.
                                        DatabaseManager.Instance.IsBatchCommit = true;
                                    }

                                    DataManager.Instance.SavePhoto(m_senpaiIndex,
                                            DataManager.Instance.GetNextAvailableSlotIndex(m_senpaiIndex),
                                            m_photoToSave);

                                    if (DatabaseManager.Instance != null)
                                    {
                                        DatabaseManager.Instance.ExecuteBatchCommands();
                                    }

                                    // Cleared so that a second callback cannot save the same
                                    // texture again.
                                    m_photoToSave = null;
                                }

                                SceneManager.Instance.ExitCurrentScene();
                            });
                    }, true);
                    okButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null,
                        ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));

                    // The label drops from y 10 to y 5 while the button is held, and returns to y
                    // 10 on release.
                    okButton.HoverOffDeleg = delegate
                    {
                        okText.localPosition = new Vector3(0, 10, 0);
                    };
                    okButton.HoverOverDeleg = delegate {
                        okText.localPosition = new Vector3(0, 5, 0);
                    };
                }
            }

            //
            // final
            //
            m_finalTrans = middleCenter.FindChild("final");
            // The final panel's texts get fixed strings and its three heart renderers are cached
            // here.
            if(m_finalTrans != null)
            {
                // ribbon text
                Transform ribbonTextTrans = m_finalTrans.FindChild("ribbon/text");
                if (ribbonTextTrans != null)
                {
                    m_finalRibbonText = ribbonTextTrans.GetComponent<TMPro.TextMeshPro>();
                    UtilityLib.ChangeText(m_finalRibbonText, "RIBBONTEXT");
                }

                // mid text
                Transform midTextTrans = m_finalTrans.FindChild("midText");
                if (midTextTrans != null)
                {
                    m_finalMidText = midTextTrans.GetComponent<TMPro.TextMeshPro>();
                    UtilityLib.ChangeText(m_finalMidText, "MIDTEXT");
                }

                // bot text
                Transform botTextTrans = m_finalTrans.FindChild("botText");
                if (botTextTrans != null)
                {
                    m_finalBotText = botTextTrans.GetComponent<TMPro.TextMeshPro>();
                    UtilityLib.ChangeText(m_finalBotText, "BOTTEXT");
                }

                // box trans
                Transform boxTrans = m_finalTrans.FindChild("box");
                if (boxTrans != null)
                {
                    m_finalChocoHearts = new SVGImporter.SVGRenderer[3];
                    for (int i = 0; i < m_finalChocoHearts.Length; i++)
                    {
                        m_finalChocoHearts[i] = boxTrans.FindChild(i.ToString()).GetComponent<SVGImporter.SVGRenderer>();
                    }
                }
            }

            //
            // mini game
            //
            m_miniGameRoot = middleCenter.FindChild("coreGame");
            // coreGame holds the counter background with the heart box, the character, the bowl,
            // the bar and the mix instructions.
            if(m_miniGameRoot != null)
            {
                m_bgSettingAnchor = m_miniGameRoot.FindChild("bgSetting");
                if (m_bgSettingAnchor != null)
                {
                    // heart box
                    m_heartBox = m_bgSettingAnchor.FindChild("bg_counter/heartBox");
                    if(m_heartBox != null)
                    {
                        m_heartBoxLid = m_heartBox.FindChild("lid");
                        // Every slot is given the requested chocolate's heart art. As in the
                        // intro, only the first m_chocolateCount slots are switched on here.
                        m_chocoSlots = new Transform[3];
                        for (int i = 0; i < m_chocoSlots.Length; i++)
                        {
                            m_chocoSlots[i] = m_heartBox.FindChild(i.ToString());
                            SVGImporter.SVGRenderer chocoRend = m_chocoSlots[i].GetComponent<SVGImporter.SVGRenderer>();
                            if (chocoRend != null)
                            {
                                chocoRend.vectorGraphics = m_chocoHeartAssets[(int)m_chocOrder];
                            }
                            if (i <= m_chocolateCount - 1)
                            {
                                UtilityLib.SafeSetActive(m_chocoSlots[i], true);
                            }
                        }
                        m_ribbonForBox = m_heartBox.FindChild("ribbon");
                        if (m_ribbonForBox != null)
                        {
                            m_ribbonForBoxText = m_ribbonForBox.FindChild("text").GetComponent<TMPro.TextMeshPro>();

                            string ribbonPreWord = Translator.Translate(Translator.WordType.EXTRA351);
                            // Shows the number of the chocolate being made, capped at 3. A count
                            // of 0 shows 1, a count of 2 shows 3, and a count of 3 also shows 3.
                            ribbonPreWord = ribbonPreWord.Replace("(number)",
                            Mathf.Clamp(m_chocolateCount + 1, 0, 3).ToString());
                            UtilityLib.ChangeText(m_ribbonForBoxText, ribbonPreWord);
                        }
                        // The drag object lives inside the heart box, so dropped copies become
                        // children of the box. Its sorting order 920 is higher than the 845 to 852
                        // given to the character parts.
                        m_stickerToDrag = m_heartBox.FindChild("sticker");
                        m_stickerToDragRend = m_stickerToDrag.GetComponent<SVGImporter.SVGRenderer>();
                        m_stickerToDragRend.sortingOrder = 920;
                    }

                    //decorateInstructionBoard
                    m_decorateInstructionBoard = m_bgSettingAnchor.FindChild("bg_counter/instructionsBoard");
                    if(m_decorateInstructionBoard != null)
                    {
                        TMPro.TextMeshPro decorateInstruction = m_decorateInstructionBoard.FindChild("text").GetComponent<TMPro.TextMeshPro>();
                        UtilityLib.ChangeText(decorateInstruction, Translator.Translate(Translator.WordType.EXTRA352));
                    }
                }

                // char
                m_characterBase = m_miniGameRoot.FindChild("charBase");
                if (m_characterBase != null)
                {
                    // bubbleTrans
                    m_bubbleRequestTrans = m_characterBase.FindChild("bubbleRequest");
                    if (m_bubbleRequestTrans != null)
                    {
                        // itemRequest
                        Transform itemRequest = m_bubbleRequestTrans.FindChild("itemRequest");
                        if (itemRequest != null)
                        {
                            m_itemRequestRend = itemRequest.GetComponent<SVGImporter.SVGRenderer>();
                            m_itemRequestFrames = itemRequest.GetComponent<SVGImporter.SVGFrameAnimator>();
                        }
                    }

                    // charRoot is the off-stage pose the character starts from and walks back to.
                    // charTarget is where it walks to when asking for an item.
                    m_characterOrigin = m_characterBase.FindChild("charRoot");
                    m_characterDestination = m_characterBase.FindChild("charTarget");

                    // A fresh character instance is created. Its Animator is stopped so the pose
                    // stays frozen, and it copies the origin's local scale, position and rotation.
                    m_senpaiTransform = ResourceLoader.GetResource(
                        CharacterManager.Instance.GetCharacterFromIndex(m_senpaiIndex).GetCharacterPrefabID(),
                        true).transform;

                    GameScenePrefabAdjustments.AdjustCharFaceByCostumeEquipped(m_senpaiTransform.gameObject, m_senpaiIndex);

                    // stop all animations
                    Animator anim = (m_senpaiTransform.GetComponent<Animator>());
                    if (anim != null)
                    {
                        anim.speed = 0;
                        anim.enabled = false;
                    }
                    m_senpaiTransform.parent = m_characterBase;
                    m_senpaiTransform.localScale = m_characterOrigin.localScale;
                    m_senpaiTransform.localPosition = m_characterOrigin.localPosition;
                    m_senpaiTransform.localRotation = m_characterOrigin.localRotation;
                    // Sets sorting orders on the character's body parts so they stack correctly in
                    // this scene.
                    _FixSenpaiLayering(m_senpaiTransform.gameObject);
                }

                // mixInstructionsBoard
                m_mixInstructionBoard = m_miniGameRoot.FindChild("instructionsBoard");
                if(m_mixInstructionBoard != null)
                {
                    TMPro.TextMeshPro mixInstruction = m_mixInstructionBoard.FindChild("text").GetComponent<TMPro.TextMeshPro>();
                    UtilityLib.ChangeText(mixInstruction, Translator.Translate(Translator.WordType.EXTRA353));
                }

                // brownbar
                m_brownBarTrans = m_miniGameRoot.FindChild("bar_frame/bar_filling_back");

                Transform barEndIconTrans = m_miniGameRoot.FindChild("bar_frame/prize");
                if (barEndIconTrans != null)
                {
                    m_barEndIcon = barEndIconTrans.GetComponent<SVGImporter.SVGRenderer>();
                    // The prize icon shows the same heart type that was ordered.
                    m_barEndIcon.vectorGraphics = m_chocoHeartAssets[(int)m_chocOrder];
                }

                // bowl
                m_outerBowl = m_miniGameRoot.FindChild("bowl_outer");
                if (m_outerBowl != null)
                {
                    m_arrow = m_outerBowl.FindChild("bowl_inner/arrow");
                    m_hands = m_outerBowl.FindChild("bowl_inner/hands");

                    // The bowl holds one mixture subtree for each chocolate type. The prefix
                    // selects it, and the default "milk/" covers any value the switch does not
                    // list.
                    string orderPathPrefix = "milk/";
                    switch (m_chocOrder)
                    {
                        case ChocolateType.Milk:
                            orderPathPrefix = "milk/";
                            break;
                        case ChocolateType.White:
                            orderPathPrefix = "white/";
                            break;
                        case ChocolateType.Dark:
                            orderPathPrefix = "dark/";
                            break;
                    }

                    Transform coreMixtureTrans = m_outerBowl.FindChild(orderPathPrefix + "coreMixture");
                    if (coreMixtureTrans != null)
                    {
                        m_coreMixtureRend = coreMixtureTrans.GetComponent<SVGImporter.SVGRenderer>();
                        m_coreMixtureFrames = coreMixtureTrans.GetComponent<SVGImporter.SVGFrameAnimator>();
                    }

                    Transform coreMixtureSubTrans = m_outerBowl.FindChild(orderPathPrefix + "coreMixtureSub");
                    if (coreMixtureSubTrans != null)
                    {
                        m_coreMixtureSubRend = coreMixtureSubTrans.GetComponent<SVGImporter.SVGRenderer>();
                        m_coreMixtureSubFrames = coreMixtureSubTrans.GetComponent<SVGImporter.SVGFrameAnimator>();
                    }

                    // Sparkle root. ActivateBowlSFX grows it from whatever parent it currently
                    // has.
                    m_bowlSFXRoot = m_outerBowl.FindChild("sfxRoot");

                    // Buttons are only looked up here. Click handlers are added later in
                    // StartMiniGamePhase, after each root has grown in.
                    m_chocoButtonRoot = m_outerBowl.FindChild("buttonsChoco");
                    if (m_chocoButtonRoot != null)
                    {
                        // milk button
                        m_milkChocoButton = m_chocoButtonRoot.FindChild("milk");

                        // white button
                        m_whiteChocoButton = m_chocoButtonRoot.FindChild("white");

                        // dark button
                        m_darkChocoButton = m_chocoButtonRoot.FindChild("dark");
                    }

                    m_milkButtonRoot = m_outerBowl.FindChild("buttonsMilk");
                    if (m_milkButtonRoot != null)
                    {
                        // moomoo button
                        m_moomooMilkButton = m_milkButtonRoot.FindChild("moomoo");

                        // cream button
                        m_creamMilkButton = m_milkButtonRoot.FindChild("cream");

                        // light button
                        m_lightMilkButton = m_milkButtonRoot.FindChild("light");
                    }
                }
            }
        }

        //
        // mini game design
        //
        m_finishButton = m_rootObj.transform.FindChild("LOWER_RIGHT/finishButton");
        if(m_finishButton != null)
        {
            TMPro.TextMeshPro finishText = m_finishButton.FindChild("text").GetComponent<TMPro.TextMeshPro>();
            UtilityLib.ChangeText(finishText, Translator.Translate(Translator.WordType.EXTRA354));

            PRIRORA.UI.UIButton okButton = UILib.AddDefaultButton(m_finishButton, delegate
            {
                FinishDesignPhase();
            }, true);
            okButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null,
                ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));
        }

        // Clear destroys every placed sticker copy and starts a new empty list. Nothing happens
        // before decorating has created the list.
        m_clearButton = m_rootObj.transform.FindChild("UPPER_RIGHT/clearButton");
        if (m_clearButton != null)
        {
            UILib.AddDefaultButton(m_clearButton, delegate
            {
                if (m_stickersPlaced != null)
                {
                    // i holds the count, fixed before the loop, and j walks the indexes 0 to count
                    // - 1.
                    for (int i = m_stickersPlaced.Count, j = 0; j < i; j++)
                    {
                        UtilityLib.SafeDestroy(m_stickersPlaced[j].gameObject);
                    }
                    m_stickersPlaced = new List<Transform>();
                }
            }, true);
        }

        // Sticker children are named "0" to "3". Each child's vector asset is cached by index so a
        // hover can copy it into the drag object.
        m_stickerBoard = m_rootObj.transform.FindChild("LOWER_LEFT/designBoard");
        if (m_stickerBoard != null)
        {
            m_stickers = new Transform[4];
            m_stickerAssets = new SVGImporter.SVGAsset[4];

            for (int i = 0; i < m_stickers.Length; i++)
            {
                m_stickers[i] = m_stickerBoard.FindChild(i.ToString());
                m_stickerAssets[i] = m_stickers[i].GetComponent<SVGImporter.SVGRenderer>().vectorGraphics;
            }

            // Each sticker has no click action and reacts on hover-over instead. Touching a
            // sticker arms the drag object with that sticker's art at the sticker's position.
            PRIRORA.UI.UIButton strawberryButton = UILib.AddDefaultButton(m_stickers[0], null, true);
            strawberryButton.HoverOverDeleg = _OnOverStrawberry;

            PRIRORA.UI.UIButton darkHeartButton = UILib.AddDefaultButton(m_stickers[1], null, true);
            darkHeartButton.HoverOverDeleg = _OnOverDarkHeart;

            PRIRORA.UI.UIButton lightHeartButton = UILib.AddDefaultButton(m_stickers[2], null, true);
            lightHeartButton.HoverOverDeleg = _OnOverLightHeart;

            PRIRORA.UI.UIButton creamButton = UILib.AddDefaultButton(m_stickers[3], null, true);
            creamButton.HoverOverDeleg = _OnOverCream;
        }


        // Reallocated before filling. A glow that is missing leaves a null entry, which
        // WrongChoice skips.
        m_redGlows = new SVGImporter.SVGRenderer[2];
        Transform leftRedGlow = m_rootObj.transform.FindChild("MIDDLE_LEFT/redGlow");
        if(leftRedGlow != null)
        {
            m_redGlows[0] = leftRedGlow.GetComponent<SVGImporter.SVGRenderer>();
        }

        Transform rightRedGlow = m_rootObj.transform.FindChild("MIDDLE_RIGHT/redGlow");
        if (rightRedGlow != null)
        {
            m_redGlows[1] = rightRedGlow.GetComponent<SVGImporter.SVGRenderer>();
        }

        //
        // delivery
        //
        m_giveBoard = m_rootObj.transform.FindChild("LOWER_LEFT/giveBoard");
        if(m_giveBoard != null)
        {
            TMPro.TextMeshPro giveText = m_giveBoard.FindChild("text").GetComponent<TMPro.TextMeshPro>();
            UtilityLib.ChangeText(giveText, Translator.Translate(Translator.WordType.EXTRA355));

            m_giftOrigin = m_giveBoard.FindChild("origin");
        }

        // BACKGROUND
        Transform bgTrans = m_rootObj.transform.FindChild("bg");
        // The background and the white flash are stretched to the screen's pixel size as lossy
        // scale, so they cover the whole screen.
        UtilityLib.SetLossyScale(bgTrans, new Vector3(Screen.width, Screen.height, 1));

        // WHITE!!
        m_photoSFX = m_rootObj.transform.FindChild("whiteSFX");
        if (m_photoSFX != null)
        {
            UtilityLib.SetLossyScale(m_photoSFX, new Vector3(Screen.width, Screen.height, 1));
        }

        // The main game's root is hidden while this scene runs.
        if (GameScene.Instance != null)
        {
            GameScene.Instance.Root.SetActive(false);
        }

        // Fades in from black only when the previous transition was NONE.
        if (TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE)
        {
            TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT, null);
        }
    }

    /// <summary>
    /// The base class uses this to tell whether initialization succeeded; it is true once the
    /// prefab instance exists.
    /// </summary>
    protected override bool _HasInitializeScene()
    {
        if (m_rootObj == null)
            return false;
        return true;
    }

    /// <summary>
    /// Pausing and unpausing only toggle the scene root. Running animations and state stay as they
    /// were.
    /// </summary>
    protected override void _UnpauseScene()
    {
        Root.SetActive(true);
    }

    protected override void _PauseScene()
    {
        Root.SetActive(false);
    }

    protected override void _UpdateScene(float dt)
    {
        SceneUpdate();
    }

    /// <summary>
    /// Nothing is released here.
    /// </summary>
    protected override void _DisposeScene()
    {
        return;
    }

    /// <summary>
    /// Plays the confirm sound and leaves the scene straight away, whatever stage it is in. Each
    /// manager call is skipped when that manager is absent.
    /// </summary>
    public override void OnDeviceBackButtonPress()
    {
        if (SoundManager.Instance != null) { SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm); }
        if (SceneManager.Instance != null) { SceneManager.Instance.ExitCurrentScene(); }
    }

    //
    // all updates of the stages
    //
    private void SceneUpdate()
    {
        // Only Intro, Mixing, Design and Ending read input every frame. The choice rounds run on
        // button delegates, and everything between stages runs on animation callbacks.
        switch (m_currentStage)
        {
            case Stage.Intro:
                // The intro advances when the first touch is released. TouchCount is checked first
                // so that GetTouch(0) is only called when a touch exists.
                if (TapHandler.TouchCount > 0)
                {
                    if (TapHandler.GetTouch(0).phase == TouchPhase.Ended)
                    {
                        IntroToMiniGameSequence();
                    }
                }

                // With the shortcut flag set, the first update goes to decorating.
                // StartDesignPhase changes the stage, so this runs once.
                if (m_isShortCut)
                {
                    IntroToDesignSequence();
                }
                break;

            case Stage.MiniGame:
                // MixPhaseUpdate runs only during Mixing, not during the choice rounds or after
                // PostMix is reached.
                if (m_currentMinigameStage == MiniGameStage.Mixing)
                    MixPhaseUpdate();
                break;

            case Stage.Design:
                DesignPhaseUpdate();
                break;

            case Stage.Ending:
                // Ending waits until the handover animation has shown the popup. A released tap
                // then takes the snapshot, which hides the popup so it cannot fire again.
                if (m_specialTextTrans.gameObject.activeSelf)
                {
                    if (TapHandler.TouchCount > 0)
                    {
                        if (TapHandler.GetTouch(0).phase == TouchPhase.Ended)
                        {
                            SnapshotSequence();
                            Debug.Log("Snapshot");
                        }
                    }
                }
                break;

            case Stage.Snapshot:
                break;
        }
    }

    //
    // All the Triggers for the Sequences!
    //

    #region SEQUENCES
    private void IntroToMiniGameSequence()
    {
        // The intro is swapped for the mini game while the screen is black. The screen then fades
        // back, and the chocolate round starts.
        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
            delegate
            {
                // disable intro GameObj
                UtilityLib.SafeSetActive(m_introTrans, false);

                // enable miniGame GameObj
                UtilityLib.SafeSetActive(m_miniGameRoot, true);

                TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT, null);

                m_currentStage = Stage.MiniGame;
                StartMiniGamePhase(true);
            });
    }

    /// <summary>
    /// Used by the shortcut path. The decorating stage starts with no fade.
    /// </summary>
    private void IntroToDesignSequence()
    {
        Debug.Log("Intro to Design");
        StartDesignPhase();
    }

    /// <summary>
    /// Guards MiniGameToDesignSequence so that decorating is started at most once from the mini
    /// game.
    /// </summary>
    private bool singleTriggerMiniGameToDesign = false;
    private void MiniGameToDesignSequence()
    {
        if (!singleTriggerMiniGameToDesign)
        {
            Debug.Log("Minigame to Design");
            StartDesignPhase();
            singleTriggerMiniGameToDesign = true;
        }
    }

    /// <summary>
    /// Only the stage changes here. Ending's tap handling stays idle until GiveToSenpai's animation
    /// switches on the popup.
    /// </summary>
    private void DesignToEndingSequence()
    {
        m_currentStage = Stage.Ending;
    }

    #endregion

    //
    // designPhase
    //
    #region DESIGN_PHASE

    private void StartDesignPhase()
    {
        // Setting the stage first makes SceneUpdate call DesignPhaseUpdate from the next frame
        // onward.
        m_currentStage = Stage.Design;

        // hide ribbon
        AnimationLib.LerpLocalScaleGameObject(m_ribbonForBox.gameObject, Vector3.zero, 0.5f);

        // Both toggles are needed because this can be reached from the intro (shortcut) or from
        // the mini game.
        UtilityLib.SafeSetActive(m_introTrans, false);
        UtilityLib.SafeSetActive(m_miniGameRoot, true);

        UtilityLib.SafeSetActive(m_heartBox, true);
        UtilityLib.SafeSetActive(m_outerBowl, false);
        // Hides the bar frame along with the bowl.
        UtilityLib.SafeSetActive(m_brownBarTrans.parent, false);

        // reset heart
        for (int i = 0; i < m_chocoSlots.Length; i++)
        {
            UtilityLib.SafeSetActive(m_chocoSlots[i], true);
        }

        // cache choco slots bounds
        m_chocoSlotsMins = new Vector3[3];
        m_chocoSlotsMaxs = new Vector3[3];
        for (int i = 0; i < m_chocoSlots.Length; i++)
        {
            m_chocoSlots[i] = m_heartBox.FindChild(i.ToString());
            SVGImporter.SVGRenderer chocoRend = m_chocoSlots[i].GetComponent<SVGImporter.SVGRenderer>();
            if (chocoRend != null)
            {
                m_chocoSlotsMins[i] = chocoRend.renderer.bounds.min;
                m_chocoSlotsMaxs[i] = chocoRend.renderer.bounds.max;
            }
        }

        // show
        AnimationLib.LerpLocalScaleGameObject(m_clearButton.gameObject, Vector3.one, 0.4f);
        AnimationLib.LerpLocalScaleGameObject(m_finishButton.gameObject, Vector3.one * 0.8f, 0.4f);
        // Once the board has grown, a slow breathing pulse starts. Its handle is kept so
        // FinishDesignPhase can delete it.
        var animBeh = AnimationLib.LerpLocalScaleGameObject(m_stickerBoard.gameObject, Vector3.one, 0.4f);
        animBeh.onEnd = delegate
        {
            m_designBoardAnim = AnimationLib.PingPongLocalScaleGameObject(m_stickerBoard.gameObject, Vector3.one, Vector3.one * 1.03f, 3f);
        };

        animBeh = AnimationLib.LerpLocalScaleGameObject(m_decorateInstructionBoard.gameObject, Vector3.one, 0.4f);
        animBeh.onEnd = delegate
        {
            m_designInstructionsAnim = AnimationLib.PingPongLocalScaleGameObject(m_decorateInstructionBoard.gameObject, Vector3.one, Vector3.one * 1.2f, 3f);
        };

        // A new list for placed copies. The clear button and the drop handler both rely on it
        // existing.
        m_stickersPlaced = new List<Transform>();
    }

    private void DesignPhaseUpdate()
    {
        // Dragging only happens while the drag object is active, that is, after a sticker hover
        // and before the touch is released.
        if (m_stickerToDrag.gameObject.activeSelf)
        {
            if (TapHandler.TouchCount > 0)
            {
                TapHandler.Touch touch = TapHandler.GetTouch(0);

                switch (touch.phase)
                {
                    case TouchPhase.Began:
                    case TouchPhase.Moved:
                    case TouchPhase.Stationary:
                        // The sticker follows the finger in world space. z is flattened to 0 so
                        // the copy keeps the box's depth.
                        m_stickerToDrag.transform.position = Camera.main.ScreenToWorldPoint(touch.position);
                        m_stickerToDrag.transform.position = new Vector3(m_stickerToDrag.transform.position.x, m_stickerToDrag.transform.position.y, 0);
                        break;
                    // On release the drag object hides, and its position is tested against each
                    // slot's cached rectangle in x and y only. With min (10, 20) and max (50, 60),
                    // a drop at (30, 40) is inside, while a drop at (55, 40) misses and the
                    // sticker is discarded.
                    case TouchPhase.Ended:
                        UtilityLib.SafeSetActive(m_stickerToDrag, false);

                        bool isInSlot = false;
                        for(int i = 0; i < m_chocoSlots.Length; i++)
                        {
                            if (m_stickerToDrag.position.x >= m_chocoSlotsMins[i].x &&
                                m_stickerToDrag.position.x <= m_chocoSlotsMaxs[i].x &&

                                m_stickerToDrag.position.y >= m_chocoSlotsMins[i].y &&
                                m_stickerToDrag.position.y <= m_chocoSlotsMaxs[i].y)
                            {
                                isInSlot = true;
                            }
                        }

                        if (isInSlot)
                        {
                            // The copy becomes a sibling of the drag object with the same local
                            // position and scale, and it is tracked so that Clear can remove it.
                            GameObject copy = GameObject.Instantiate(m_stickerToDrag.gameObject) as GameObject;
                            copy.transform.parent = m_stickerToDrag.parent;
                            copy.transform.localPosition = m_stickerToDrag.localPosition;
                            copy.transform.localScale = m_stickerToDrag.localScale;
                            copy.SetActive(true);
                            m_stickersPlaced.Add(copy.transform);
                        }
                        break;
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// The four hover handlers differ only in the index they use: each copies sticker i's art and
    /// position into the drag object and shows it.
    /// </summary>
    void _OnOverStrawberry()
    {
        m_stickerToDragRend.vectorGraphics = m_stickerAssets[0];
        m_stickerToDrag.transform.position = m_stickers[0].position;
        UtilityLib.SafeSetActive(m_stickerToDragRend.gameObject, true);

    }

    void _OnOverDarkHeart()
    {
        m_stickerToDragRend.vectorGraphics = m_stickerAssets[1];
        m_stickerToDrag.transform.position = m_stickers[1].position;
        UtilityLib.SafeSetActive(m_stickerToDragRend.gameObject, true);
    }

    void _OnOverLightHeart()
    {
        m_stickerToDragRend.vectorGraphics = m_stickerAssets[2];
        m_stickerToDrag.transform.position = m_stickers[2].position;
        UtilityLib.SafeSetActive(m_stickerToDragRend.gameObject, true);
    }

    void _OnOverCream()
    {
        m_stickerToDragRend.vectorGraphics = m_stickerAssets[3];
        m_stickerToDrag.transform.position = m_stickers[3].position;
        UtilityLib.SafeSetActive(m_stickerToDragRend.gameObject, true);
    }

    /// <summary>
    /// Sets the stage to Ending first. Then it renames the ribbon, stops the two pulses, shrinks
    /// and switches off the design controls, and starts the lid animation that leads to the
    /// handover.
    /// </summary>
    private void FinishDesignPhase()
    {
        DesignToEndingSequence();

        // update the written text
        string ribbonPreWord = Translator.Translate(Translator.WordType.EXTRA356);
        ribbonPreWord = ribbonPreWord.Replace("(name)", m_senpaiName);
        UtilityLib.ChangeText(m_ribbonForBoxText, ribbonPreWord);

        // stop stuff and remove them
        if (m_designBoardAnim != null)
        {
            m_designBoardAnim.Delete();
        }
        if (m_designInstructionsAnim != null)
        {
            m_designInstructionsAnim.Delete();
        }
        AnimationLib.LerpLocalScaleGameObject(m_clearButton.gameObject, Vector3.zero, 0.4f);
        AnimationLib.LerpLocalScaleGameObject(m_finishButton.gameObject, Vector3.zero, 0.4f);
        AnimationLib.LerpLocalScaleGameObject(m_stickerBoard.gameObject, Vector3.zero, 0.4f);
        AnimationLib.LerpLocalScaleGameObject(m_decorateInstructionBoard.gameObject, Vector3.zero, 0.4f);

        UtilityLib.SafeSetActive(m_stickerBoard, false);
        UtilityLib.SafeSetActive(m_finishButton, false);
        UtilityLib.SafeSetActive(m_clearButton, false);

        AnimationLib.LerpLocalScaleGameObject(m_ribbonForBox.gameObject, Vector3.one, 0.5f);
        // The lid lifts 50 units. The second lerp targets the same position, so it only waits 1.5
        // seconds before the fade to black.
        var beh = AnimationLib.LerpLocalPosGameObject(m_heartBoxLid.gameObject, Vector3.up * 50, 0.5f);
        beh.onEnd = delegate
        {
            // The sparkle root moves onto the lid at zero scale, so the burst grows from the lid.
            m_bowlSFXRoot.localScale = Vector3.zero;
            m_bowlSFXRoot.parent = m_heartBoxLid;
            m_bowlSFXRoot.localPosition = Vector3.zero;
            ActivateBowlSFX();

            var beh2 = AnimationLib.LerpLocalPosGameObject(m_heartBoxLid.gameObject, Vector3.up * 50, 1.5f);
            beh2.onEnd = delegate
            {
                // transition
                TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, delegate
                {
                    GiveToSenpai();
                });
            };
        };
    }

    /// <summary>
    /// Runs while the screen is black. It swaps the mini game for the delivery root and moves the
    /// sparkle root and heart box into it. The box is tilted 15 degrees about z.
    /// </summary>
    private void GiveToSenpai()
    {
        UtilityLib.SafeSetActive(m_deliveryRoot, true);
        UtilityLib.SafeSetActive(m_miniGameRoot, false);
        UtilityLib.SafeSetActive(m_ribbonForBox, false);

        // SFX
        m_bowlSFXRoot.parent = m_deliveryRoot;
        m_bowlSFXRoot.localScale = Vector3.zero;
        m_bowlSFXRoot.localPosition = Vector3.zero;

        // Reset heart box
        m_heartBox.parent = m_deliveryRoot;
        m_heartBox.localEulerAngles = Vector3.forward * 15;

        // remove senpai
        UtilityLib.SafeDestroy(m_senpaiTransform.gameObject);
        m_senpaiTransform = ResourceLoader.GetResource(
            CharacterManager.Instance.GetCharacterFromIndex(m_senpaiIndex).GetCharacterPrefabID(),
            true).transform;

        GameScenePrefabAdjustments.AdjustCharFaceByCostumeEquipped(m_senpaiTransform.gameObject, m_senpaiIndex);

        _FixSenpaiLayering(m_senpaiTransform.gameObject);

        // Character
        m_senpaiTransform.parent = m_deliveryRoot.FindChild("charBase");
        m_senpaiTransform.localScale = Vector3.one;
        m_senpaiTransform.localPosition = Vector3.zero;
        m_senpaiTransform.localEulerAngles = Vector3.zero;

        // Blush
        m_blush.parent = m_senpaiTransform.FindChild("torso/head");
        m_blush.localPosition = new Vector3(-10, 22, 0);
        m_blush.localScale = Vector3.one * 0.2f;
        Transform bubble = m_blush.FindChild("bubble");
        SVGImporter.SVGFrameAnimator bubbleFrames = bubble.FindChild("itemRequest").GetComponent<SVGImporter.SVGFrameAnimator>();

        Animator anim = m_senpaiTransform.GetComponent<Animator>();

        // BoxCatch is requested while the animator is disabled and at speed 0. It only plays once
        // the give-board tap enables it.
        if (anim != null)
        {
            anim.enabled = false;
            anim.speed = 0;
            anim.Play("BoxCatch");
        }

        if (m_giveBoard != null)
        {
            // The board pulses until tapped. Tapping slides it off to x -300 and starts the
            // handover.
            m_giveBoard.localScale = Vector3.one;
            AnimationLib.PingPongLocalScaleGameObject(m_giveBoard.gameObject, Vector3.one, Vector3.one * 1.05f, 4f);
            UILib.AddDefaultButton(m_giveBoard, delegate
            {
                AnimationLib.LerpLocalPosGameObject(m_giveBoard.gameObject, new Vector3(-300, m_giveBoard.localPosition.y, 0), 0.4f);

                // start his animation
                if (anim != null)
                {
                    anim.enabled = true;
                    anim.speed = 1f;
                }

                AnimationLib.LerpLocalScaleGameObject(m_heartBox.gameObject, Vector3.one * 0.4f, 0.4f);
                AnimationLib.LerpLocalScaleGameObject(bubble.gameObject, new Vector3(-1.5f, 1.5f, 1), 0.4f);

                Transform torsoTrans = m_senpaiTransform.FindChild("torso");
                Vector3 targetPos = torsoTrans.position;
                // The box flies to 120 units left of the torso, scaled by the aspect x, and
                // shrinks to 0.4 on the way.
                targetPos.x -= 120 * Main.Instance.AspectScale.x;
                var animBeh = AnimationLib.LerpWorldPosGameObject(m_heartBox.gameObject, targetPos, 0.4f, false);
                animBeh.onEnd = delegate {

                    // stop his animation
                    if (anim != null)
                    {
                        // When the box arrives the animation freezes again, and the bubble
                        // switches frame.
                        anim.enabled = false;
                        anim.speed = 0;
                    }
                    bubbleFrames.frameIndex = 1;

                    // The lid flies 800 aspect-scaled units left. After that the blush fades in
                    // and then the popup appears, which is what enables the Ending tap.
                    var animBeh2 = AnimationLib.LerpWorldPosGameObject(m_heartBoxLid.gameObject, Vector3.left * 800 * Main.Instance.AspectScale.x, 1f, false);
                    animBeh2.onEnd = delegate
                    {
                        var animBeh3 = AnimationLib.LerpAlphaColorChange(m_blushRend, 0, 1, 0.4f);
                        animBeh3.onEnd = delegate
                        {
                            UtilityLib.SafeSetActive(m_specialTextTrans, true);
                        };
                    };
                    ActivateBowlSFX();
                };
            }, true);
        }

        // The box's starting size and place, set after the button is registered but before the
        // screen fades back in.
        m_heartBox.localScale = Vector3.one * 0.3f;
        m_heartBox.position = m_giftOrigin.position;

        // As in initialization, the fade from black only starts when the previous transition was
        // NONE.
        if (TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE)
        {
            TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT, null);
        }
    }

    private void CreateChocolateOrder()
    {
        // milk is random
        m_milkOrder = (MilkType)UnityEngine.Random.Range(3, 6);

        // chocolate depends on senpai
        switch (m_senpaiIndex)
        {
            case 1:
            case 4:
            case 5:
            case 7:
            case 8:
            case 9:
            case 15:
            case 16:
            case 19:
            case 20:
            case 22:
            case 25:
            case 27:
            case 29:
            case 31:
                m_chocOrder = ChocolateType.Milk;
                break;

            case 0:
            case 3:
            case 10:
            case 11:
            case 13:
            case 23:
            case 32:
            case 33:
                m_chocOrder = ChocolateType.White;
                break;

            case 2:
            case 6:
            case 12:
            case 14:
            case 17:
            case 18:
            case 21:
            case 24:
            case 26:
            case 28:
            case 30:
                m_chocOrder = ChocolateType.Dark;
                break;

            default:
                m_chocOrder = ChocolateType.Milk;
                break;
        }
    }

    /// <summary>
    /// The bubble's frame is the enum's integer value: chocolates use 0 to 2 and milks use 3 to 5.
    /// The bubble is zeroed and grown to 0.8 each time, so it pops in again for the second request.
    /// </summary>
    private void UpdateItemNeeded(bool forChoco = true)
    {
        // we set the item needed request picture
        if (m_itemRequestFrames != null)
        {
            if (forChoco)
                m_itemRequestFrames.frameIndex = (int)m_chocOrder;
            else
                m_itemRequestFrames.frameIndex = (int)m_milkOrder;
        }

        // because of the bounce the bubble needs to be reset in size
        if (m_bubbleRequestTrans != null)
        {
            m_bubbleRequestTrans.localScale = Vector3.zero;
            AnimationLib.LerpLocalScaleGameObject(m_bubbleRequestTrans.gameObject, Vector3.one * 0.8f, 0.4f);
        }

        // Displaying the Request
        UtilityLib.SafeSetActive(m_bubbleRequestTrans, true);
    }

    /// <summary>
    /// Target x scale is 1 - step/7. Step 2 gives about 0.714, and step 7 gives 0, at which point
    /// the prize icon fades from its current alpha to fully opaque.
    /// </summary>
    private void UpdateBar()
    {
        var beh = AnimationLib.LerpLocalScaleGameObject(m_brownBarTrans.gameObject, new Vector3((1 - ((float)m_currentStep / (float)Total_Steps)), 1, 1), 0.5f);
        beh.onEnd = delegate
        {
            if (m_currentStep == Total_Steps)
            {
                var beh2 = AnimationLib.LerpAlphaColorChange(m_barEndIcon, m_barEndIcon.color.a, 1f, 0.2f);
                beh2.onEnd = delegate {
                };
            }
        };
    }

    private void StartMiniGamePhase(bool forChoco = true)
    {
        // For the milk round the character base is mirrored by setting its x scale to -1. The
        // bubble's x scale is negated as well, so its picture is not shown mirrored.
        if (!forChoco)
        {
            Vector3 newScale = m_characterBase.localScale;
            newScale.x = -1;
            m_characterBase.localScale = newScale;

            Transform request = m_itemRequestRend.transform;
            newScale = request.localScale;
            newScale.x *= -1;
            request.localScale = newScale;
        }

        // move in senpai
        if (m_senpaiTransform != null)
        {
            // The character walks from wherever it is to the destination. The request bubble
            // appears only after it arrives, showing the chocolate or the milk.
            var beh = AnimationLib.LerpLocalPosGameObject(m_senpaiTransform.gameObject, m_characterDestination.localPosition, 0.5f);

            if (forChoco)
            {
                beh.onEnd = delegate
                {
                    UpdateItemNeeded();
                };
            }
            else
            {
                beh.onEnd = delegate
                {
                    UpdateItemNeeded(false);
                };
            }
        }

        // chocolate type
        if (forChoco)
        {
            // Buttons get their click handlers only after the root has finished growing, in the
            // same callback that starts the options pulse. Taps during the grow do nothing.
            m_currentMinigameStage = MiniGameStage.ChocoChoose;
            var beh2 = AnimationLib.LerpLocalScaleGameObject(m_chocoButtonRoot.gameObject, Vector3.one, 1f);
            beh2.onEnd = delegate
            {
                m_pingpongOptionsAnim = AnimationLib.PingPongLerpLocalScaleGameObject(m_chocoButtonRoot.gameObject, Vector3.one * 1.05f, 0.5f);

                if (m_milkChocoButton != null)
                {
                    var ui = UILib.AddDefaultButton(m_milkChocoButton, delegate
                    {
                        // Each button passes itself as the choice and the other two as the ones to
                        // fade out if it is correct.
                        CheckChoice(m_milkChocoButton, new Transform[] { m_darkChocoButton, m_whiteChocoButton });
                    }, true);
                    ui.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.POPUP_SCALE);
                }

                if (m_whiteChocoButton != null)
                {
                    var ui = UILib.AddDefaultButton(m_whiteChocoButton, delegate
                    {
                        CheckChoice(m_whiteChocoButton, new Transform[] { m_darkChocoButton, m_milkChocoButton });
                    }, true);
                    ui.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.POPUP_SCALE);
                }

                if (m_darkChocoButton != null)
                {
                    var ui = UILib.AddDefaultButton(m_darkChocoButton, delegate
                    {
                        CheckChoice(m_darkChocoButton, new Transform[] { m_milkChocoButton, m_whiteChocoButton });
                    }, true);
                    ui.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.POPUP_SCALE);
                }
            };
        }
        // milk type
        else
        {
            // The milk round mirrors the chocolate round: the stage changes, the milk root grows
            // in, then the pulse starts and the handlers are wired.
            m_currentMinigameStage = MiniGameStage.MilkChoose;
            var beh2 = AnimationLib.LerpLocalScaleGameObject(m_milkButtonRoot.gameObject, Vector3.one, 1f);
            beh2.onEnd = delegate
            {
                m_pingpongOptionsAnim = AnimationLib.PingPongLerpLocalScaleGameObject(m_milkButtonRoot.gameObject, Vector3.one * 1.05f, 0.5f);

                if (m_moomooMilkButton != null)
                {
                    var ui = UILib.AddDefaultButton(m_moomooMilkButton, delegate
                    {
                        CheckChoice(m_moomooMilkButton, new Transform[] { m_creamMilkButton, m_lightMilkButton });
                    }, true);
                    ui.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.POPUP_SCALE);
                }

                if (m_creamMilkButton != null)
                {
                    var ui = UILib.AddDefaultButton(m_creamMilkButton, delegate
                    {
                        CheckChoice(m_creamMilkButton, new Transform[] { m_moomooMilkButton, m_lightMilkButton });
                    }, true);
                    ui.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.POPUP_SCALE);
                }

                if (m_lightMilkButton != null)
                {
                    var ui = UILib.AddDefaultButton(m_lightMilkButton, delegate
                    {
                        CheckChoice(m_lightMilkButton, new Transform[] { m_moomooMilkButton, m_creamMilkButton });
                    }, true);
                    ui.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.POPUP_SCALE);
                }
            };
        }
    }

    /// <summary>
    /// Once a round's correct answer is taken, its flag blocks any further taps in that round,
    /// correct or wrong.
    /// </summary>
    private bool hasChosenChoco = false;
    private bool hasChosenMilk = false;

    private void CheckChoice(Transform choice, Transform[] others)
    {
        // Size means "not this kind of button". A milk button in the chocolate round would leave
        // the chocolate choice at Size.
        MilkType myMilkChoice = MilkType.Size;
        ChocolateType myChocoChoice = ChocolateType.Size;

        #region checking the inputs
        if (choice == m_darkChocoButton)
        {
            myChocoChoice = ChocolateType.Dark;
        }
        else if (choice == m_whiteChocoButton)
        {
            myChocoChoice = ChocolateType.White;
        }
        else if (choice == m_milkChocoButton)
        {
            myChocoChoice = ChocolateType.Milk;
        }


        if (choice == m_moomooMilkButton)
        {
            myMilkChoice = MilkType.Moomoo;
        }
        else if (choice == m_creamMilkButton)
        {
            myMilkChoice = MilkType.Cream;
        }
        else if (choice == m_lightMilkButton)
        {
            myMilkChoice = MilkType.LightM;
        }
        #endregion

        // Only the current round's choice is compared. A match calls CorrectChoice once; a
        // mismatch calls WrongChoice every time until the round is won.
        if (m_currentMinigameStage == MiniGameStage.ChocoChoose)
        {
            if (myChocoChoice == m_chocOrder)
            {
                if (!hasChosenChoco)
                {
                    CorrectChoice(choice, others);
                    hasChosenChoco = true;
                }
            }
            else
            {
                if (!hasChosenChoco)
                {
                    WrongChoice(choice);
                }
            }
        }
        else if (m_currentMinigameStage == MiniGameStage.MilkChoose)
        {
            if (myMilkChoice == m_milkOrder)
            {
                if (!hasChosenMilk)
                {
                    CorrectChoice(choice, others);
                    hasChosenMilk = true;
                }
            }
            else
            {
                if (!hasChosenMilk)
                {
                    WrongChoice(choice);
                }
            }
        }
    }

    /// <summary>
    /// Plays the error sound, flickers both edge glows and wobbles the chosen button by plus or
    /// minus 5 degrees. The options pulse pauses during the wobble and resumes when it ends.
    /// </summary>
    private void WrongChoice(Transform choice)
    {

        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Error);
        }

        if (choice != null)
        {
            if (m_redGlows[0] != null)
            {
                AnimationLib.FlickerColorAlpha(m_redGlows[0], 5f, 1f);
            }

            if (m_redGlows[1] != null)
            {
                AnimationLib.FlickerColorAlpha(m_redGlows[1], 5f, 1f);
            }

            // The pulse handle is set before any choice button exists, because the handlers are
            // added in the same callback that creates it.
            m_pingpongOptionsAnim.Pause();
            var beh = AnimationLib.PingPongRotationGameObject(choice.gameObject, Vector3.forward * 5f, Vector3.forward * -5f, 10f);
            beh.onEnd = delegate
            {
                m_pingpongOptionsAnim.Resume();
            };
        }
    }

    /// <summary>
    /// Handles of looping animations. They are kept so the code can pause, resume or delete them
    /// when their phase ends.
    /// </summary>
    private PRIRORA.Animation.AnimationBehavior m_designInstructionsAnim = null;
    private PRIRORA.Animation.AnimationBehavior m_designBoardAnim = null;
    private PRIRORA.Animation.AnimationBehavior m_pingpongOptionsAnim = null;

    /// <summary>
    /// Counts a step and updates the bar, stops the options pulse, sends the character back to its
    /// origin, hides the bubble and fades the other two buttons. The chosen button is then enlarged
    /// and crossfaded into the bowl.
    /// </summary>
    private void CorrectChoice(Transform choice, Transform[] others)
    {
        m_currentStep++;
        UpdateBar();

        if (m_pingpongOptionsAnim != null)
        {
            m_pingpongOptionsAnim.Delete();
        }

        // senpai walk out
        if (m_senpaiTransform != null)
        {
            AnimationLib.LerpLocalPosGameObject(m_senpaiTransform.gameObject, m_characterOrigin.localPosition, 0.5f);
        }

        // hide request, it can be recalled
        UtilityLib.SafeSetActive(m_bubbleRequestTrans, false);

        // move the others out
        if (others != null)
        {
            for (int i = 0; i < others.Length; i++)
            {
                if (others[i] == null)
                {
                    continue;
                }
                SVGImporter.SVGRenderer otherRend = others[i].GetComponent<SVGImporter.SVGRenderer>();
                if (otherRend != null)
                {
                    // just slip away
                    AnimationLib.LerpAlphaColorChange(otherRend, 1f, 0f, 0.5f);
                }
            }
        }

        if (choice != null)
        {
            // The 1.5x enlargement is created paused. An off-centre button first slides to
            // m_midChoicePos and resumes it on arrival; a centred button resumes it at once.
            PRIRORA.Animation.AnimationBehavior enlarge =
            AnimationLib.LerpLocalScaleGameObject(choice.gameObject, Vector3.one * 1.5f, 0.5f);

            enlarge.Pause();
            // The center button just gets bigger
            if (choice.localPosition.x != 0)
            {
                var beh = AnimationLib.LerpLocalPosGameObject(choice.gameObject, m_midChoicePos, 0.5f);
                beh.onEnd = delegate
                {
                    enlarge.Resume();
                    ActivateBowlSFX(true);
                };
            }
            else
            {
                enlarge.Resume();
                ActivateBowlSFX(true);
            }

            if (enlarge != null)
            {
                #region CROSSFADE
                // After the enlargement, the chocolate round shows frame 0 on both mixture
                // renderers. The milk round shows frame 1 on the main renderer and frame 0 on the
                // sub, so the crossfade moves the mixture from 0 to 1.
                enlarge.onEnd = delegate
                {
                    // choc!
                    if (m_coreMixtureFrames != null)
                    {
                        if (m_currentMinigameStage == MiniGameStage.ChocoChoose)
                        {
                            m_coreMixtureFrames.frameIndex = m_mixtureCurrentFrame;
                            m_coreMixtureSubFrames.frameIndex = 0;
                        }
                        else
                        {
                            m_mixtureCurrentFrame = 1;
                            m_coreMixtureFrames.frameIndex = m_mixtureCurrentFrame;
                            m_coreMixtureSubFrames.frameIndex = m_mixtureCurrentFrame - 1;
                        }
                    }

                    // CrossFade
                    AnimationLib.LerpLocalScaleGameObject(choice.gameObject, Vector3.zero, 0.5f);
                    AnimationLib.LerpAlphaColorChange(m_coreMixtureSubRend, 1, 0, 0.5f);
                    // The chosen button shrinks away while the main renderer fades in and the sub
                    // fades out over half a second.
                    var beh = AnimationLib.LerpAlphaColorChange(m_coreMixtureRend, 0, 1, 0.5f);
                    beh.onEnd = delegate
                    {
                        // In the chocolate round the alphas are swapped back so the sub shows the
                        // frame at rest, and the milk round starts. In the milk round the buttons
                        // hide and the bowl moves into place for mixing.
                        if (m_currentMinigameStage == MiniGameStage.ChocoChoose)
                        {
                            UnityEngine.Color halfColor = m_coreMixtureRend.color;
                            halfColor.a = 0;
                            m_coreMixtureRend.color = halfColor;

                            halfColor = m_coreMixtureSubRend.color;
                            halfColor.a = 1;
                            m_coreMixtureSubRend.color = halfColor;

                            UtilityLib.SafeSetActive(m_chocoButtonRoot, false);
                            StartMiniGamePhase(false);
                        }
                        else
                        {
                            UtilityLib.SafeSetActive(m_milkButtonRoot, false);
                            MoveBowl();
                        }
                    };
                    #endregion
                };
            }
        }
    }

    /// <summary>
    /// A chain of steps: the hands slide in, the bowl bumps to 1.05, the background slides 900
    /// left, the bowl returns to full size, the hands drop 500, and then mixing starts.
    /// </summary>
    private void MoveBowl()
    {
        if (m_hands != null)
        {
            var animBeh = AnimationLib.LerpLocalPosGameObject(m_hands.gameObject, Vector3.zero, 0.5f);

            animBeh.onEnd = delegate
            {
                var animBeh2 = AnimationLib.LerpLocalScaleGameObject(m_outerBowl.gameObject, Vector3.one * 1.05f, 0.3f);
                animBeh2.onEnd = delegate {
                    var animBeh3 = AnimationLib.LerpLocalPosGameObject(m_bgSettingAnchor.gameObject, Vector3.left * 900, 0.3f);
                    animBeh3.onEnd = delegate
                    {
                        var animBeh4 = AnimationLib.LerpLocalScaleGameObject(m_outerBowl.gameObject, Vector3.one * 1, 0.3f);
                        animBeh4.onEnd = delegate {
                            var animBeh5 = AnimationLib.LerpLocalPosGameObject(m_hands.gameObject, Vector3.down * 500, 0.5f);
                            animBeh5.onEnd = delegate {
                                StartMixPhase();
                            };
                        };
                    };
                };
            };
        }
    }

    private PRIRORA.Animation.AnimationBehavior m_mixInstructionsAnim = null;
    private PRIRORA.Animation.AnimationBehavior m_arrowRotateAnim = null;

    /// <summary>
    /// Stirring state. turns counts completed sweeps across the left side, and the two angles hold
    /// the touch direction around the bowl in this frame and the last one.
    /// </summary>
    private int turns = 0;
    private float currentAngle = 0f;
    private float lastCurrentAngle = 0f;
    private Vector2 currInputPos = Vector2.zero;

    /// <summary>
    /// Setting Mixing makes SceneUpdate start calling MixPhaseUpdate. The arrow grows in and spins
    /// at -300.
    /// </summary>
    private void StartMixPhase()
    {
        m_currentMinigameStage = MiniGameStage.Mixing;
        if (m_mixInstructionBoard != null)
        {
            var animBeh = AnimationLib.LerpLocalScaleGameObject(m_mixInstructionBoard.gameObject, Vector3.one, 0.5f);
            animBeh.onEnd = delegate
            {
                m_mixInstructionsAnim = AnimationLib.PingPongLocalScaleGameObject(m_mixInstructionBoard.gameObject, Vector3.one, Vector3.one * 1.1f, 5f);
            };
        }

        if (m_arrow != null)
        {
            AnimationLib.LerpLocalScaleGameObject(m_arrow.gameObject, Vector3.one, 0.5f);
            m_arrowRotateAnim = AnimationLib.Rotate2DGameObject(m_arrow.gameObject, -300f);
        }
    }

    private void MixPhaseUpdate()
    {
        // The stirring centre is 100 aspect-scaled units above the bowl's pivot.
        Vector2 bowlPos = m_outerBowl.transform.position;
        bowlPos.y += 100f * Main.Instance.AspectScale.y;
        if (TapHandler.TouchCount > 0)
        {
            var touch = TapHandler.GetTouch(0);

            Vector2 gamePos = (Vector2)Camera.main.ScreenToWorldPoint(touch.position);
            // Began leaves the last offset in place. Moved and Stationary take the finger's offset
            // from the centre. Ended resets the offset to zero, which gives an angle of 0.
            switch (touch.phase)
            {
                case TouchPhase.Began:
                    break;

                case TouchPhase.Moved:
                case TouchPhase.Stationary:

                    currInputPos = new Vector2(gamePos.x - bowlPos.x, gamePos.y - bowlPos.y);
                    break;

                case TouchPhase.Ended:
                    currInputPos = Vector2.zero;
                    break;
            }

            Vector2 posDifToBowl = currInputPos;

            // Atan2 in degrees gives an angle in the range -180 to 180, measured from the positive
            // x axis.
            currentAngle = Mathf.Atan2(posDifToBowl.y, posDifToBowl.x) * Mathf.Rad2Deg;
        }

        // A turn counts when the angle's sign flips while its size is over 90, which means
        // crossing the left side near plus or minus 180. For example, going from 170 to -175
        // counts, but going from 10 to -5 near 0 does not.
        if (Mathf.Sign(currentAngle) != Mathf.Sign(lastCurrentAngle) && Mathf.Abs(currentAngle) > 90)
        {
            if (SoundManager.Instance != null)
            {
                SoundManager.Instance.PlaySFX(SoundManager.SfxID.Swish);
            }
            turns++;
        }

        lastCurrentAngle = currentAngle;

        // The target frame is turns/3 + 1: 0 to 2 turns give 1, 3 to 5 give 2, and so on. The
        // frame advances by at most one per update. Pressing the A key also advances it by one.
        if ((turns / 3) + 1 > m_mixtureCurrentFrame || Input.GetKeyDown(KeyCode.A))
        {
            // Stops at the animator's last frame. The step count never goes above Total_Steps.
            if (m_mixtureCurrentFrame < m_coreMixtureFrames.frames.Length - 1)
            {
                m_mixtureCurrentFrame++;
                m_coreMixtureFrames.frameIndex = m_mixtureCurrentFrame;
                if (m_currentStep < Total_Steps)
                {
                    m_currentStep++;
                }
                UpdateBar();

                // The sparkle root is zeroed so that the terminating burst grows to 5 and resets.
                m_bowlSFXRoot.localScale = Vector3.zero;
                ActivateBowlSFX(true);

                // The same crossfade as the choice rounds, with a faster fade-in of 0.2 seconds.
                // When the sub's fade ends, it takes the new frame and the alphas swap back.
                // Mixing ends once the last frame is reached.
                var animBeh = AnimationLib.LerpAlphaColorChange(m_coreMixtureSubRend, 1, 0, 0.5f);
                AnimationLib.LerpAlphaColorChange(m_coreMixtureRend, 0, 1, 0.2f);
                animBeh.onEnd = delegate
                {
                    m_coreMixtureSubFrames.frameIndex = m_mixtureCurrentFrame;

                    Color halfColor = m_coreMixtureRend.color;
                    halfColor.a = 0;
                    m_coreMixtureRend.color = halfColor;

                    halfColor = m_coreMixtureSubRend.color;
                    halfColor.a = 1;
                    m_coreMixtureSubRend.color = halfColor;

                    if (m_mixtureCurrentFrame >= m_coreMixtureFrames.frames.Length - 1)
                    {
                        EndMixing();
                    }
                };
            }
        }
    }

    private void EndMixing()
    {
        // Several pending fade callbacks can reach this. The PostMix check makes sure only the
        // first one proceeds.
        if (m_currentMinigameStage == MiniGameStage.PostMix)
            return;

        m_currentMinigameStage = MiniGameStage.PostMix;

        if (m_mixInstructionsAnim != null)
        {
            m_mixInstructionsAnim.Delete();
        }
        if (m_arrowRotateAnim != null)
        {
            m_arrowRotateAnim.Delete();
        }

        AnimationLib.LerpLocalScaleGameObject(m_mixInstructionBoard.gameObject, Vector3.zero, 0.3f);
        AnimationLib.LerpLocalScaleGameObject(m_arrow.gameObject, Vector3.zero, 0.3f);

        RemoveBowl();
    }

    /// <summary>
    /// Mirrors MoveBowl: the hands come in, the bowl bumps and then drops 1000, the sparkles hide,
    /// the heart box appears, and the background slides back.
    /// </summary>
    private void RemoveBowl()
    {
        if (m_hands != null)
        {
            var animBeh = AnimationLib.LerpLocalPosGameObject(m_hands.gameObject, Vector3.zero, 0.5f);

            animBeh.onEnd = delegate
            {
                var animBeh2 = AnimationLib.LerpLocalScaleGameObject(m_outerBowl.gameObject, Vector3.one * 1.05f, 0.3f);
                animBeh2.onEnd = delegate {
                    var animBeh3 = AnimationLib.LerpLocalPosGameObject(m_outerBowl.gameObject, Vector3.down * 1000, 0.7f);
                    animBeh3.onEnd = delegate
                    {
                        UtilityLib.SafeSetActive(m_bowlSFXRoot, false);
                        UtilityLib.SafeSetActive(m_heartBox, true);

                        var animBeh4 = AnimationLib.LerpLocalPosGameObject(m_bgSettingAnchor.gameObject, Vector3.zero, 0.3f);
                        animBeh4.onEnd = delegate {
                            // The prize sequence and CheckChocolate only run when the step count
                            // has reached Total_Steps.
                            if (m_currentStep == Total_Steps)
                            {
                                // show
                                m_barEndIcon.transform.parent = m_heartBox;
                                AnimationLib.LerpLocalScaleGameObject(m_brownBarTrans.parent.gameObject, Vector3.zero, 0.3f);
                                m_barEndIcon.sortingOrder = 895;
                                m_bowlSFXRoot.localScale = Vector3.zero;
                                // Setting parent keeps world position, so the sparkle root is
                                // first zeroed under the target slot and then moved up to the
                                // slot's parent. It sits on the slot as its sibling.
                                m_bowlSFXRoot.parent = m_chocoSlots[Mathf.Clamp(m_chocolateCount, 0, 2)];
                                m_bowlSFXRoot.localPosition = Vector3.zero;
                                m_bowlSFXRoot.parent = m_chocoSlots[Mathf.Clamp(m_chocolateCount, 0, 2)].parent;

                                var animBeh5 =
                                AnimationLib.LerpWorldPosGameObject(m_barEndIcon.gameObject, m_chocoSlots[Mathf.Clamp(m_chocolateCount, 0, 2)].position, 0.3f);
                                animBeh5.onEnd = delegate {
                                    ActivateBowlSFX(true);
                                    if (SoundManager.Instance != null)
                                    {
                                        SoundManager.Instance.PlaySFX(SoundManager.SfxID.Sparkle);
                                    }
                                };

                                // The icon settles at 0.9, then the ribbon grows back, and only
                                // after that is the chocolate counted and saved.
                                var animBeh6 = AnimationLib.LerpLocalScaleGameObject(m_barEndIcon.gameObject, Vector3.one * 0.9f, 0.3f);
                                animBeh6.onEnd = delegate {
                                    var animBeh7 = AnimationLib.LerpLocalScaleGameObject(m_ribbonForBox.gameObject, Vector3.one, 0.3f);
                                    animBeh7.onEnd = delegate {
                                        CheckChocolate();
                                    };
                                };
                            }
                        };
                    };
                };
            };
        }
    }

    /// <summary>
    /// With no argument the burst grows to full size and stays.
    /// </summary>
    private void ActivateBowlSFX()
    {
        ActivateBowlSFX(false);
    }

    /// <summary>
    /// A terminating burst grows to 5 over a second and then snaps back to zero scale. A
    /// non-terminating burst grows to 1 in half a second.
    /// </summary>
    private void ActivateBowlSFX(bool willTerminate)
    {
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Sparkle);
        }
        PRIRORA.Animation.AnimationBehavior beh = null;
        if (m_bowlSFXRoot != null)
        {
            UtilityLib.SafeSetActive(m_bowlSFXRoot, true);
            AnimationLib.AddSparkleAnimations(m_bowlSFXRoot.gameObject, 1f, 2f);
            if (!willTerminate)
                beh = AnimationLib.LerpLocalScaleGameObject(m_bowlSFXRoot.gameObject, Vector3.one * 1f, 0.5f);
            else
            {
                beh = AnimationLib.LerpLocalScaleGameObject(m_bowlSFXRoot.gameObject, Vector3.one * 5f, 1f);
                beh.onEnd = delegate
                {
                    m_bowlSFXRoot.localScale = Vector3.zero;
                };
            }
        }
    }

    /// <summary>
    /// Set once CheckChocolate has run, so a later call only returns.
    /// </summary>
    bool hasCheckedChocolate = false;
    private void CheckChocolate()
    {
        if (hasCheckedChocolate)
            return;

        // The count is raised by one and capped at 3, then saved together with the played flag.
        // For example, 2 becomes 3 and leads to decorating, 0 becomes 1 and leads to exit, and 3
        // stays 3 and leads to decorating.
        if (m_chocolateCount < 3)
        {
            ++m_chocolateCount;
        }

        ValentinesData.SaveSenpaiChocolateLevel(m_senpaiIndex, m_chocolateCount);
        ValentinesData.SetValentinesPlayed(m_senpaiIndex);

        bool willDesign = (m_chocolateCount == 3);

        if (!willDesign)
        {
            // Both coroutines are started through Main.Instance.
            Main.Instance.StartCoroutine(FadeOutExit());
        }
        else
        {
            Main.Instance.StartCoroutine(WaitToDesign());
        }

        hasCheckedChocolate = true;
    }

    private System.Collections.IEnumerator FadeOutExit()
    {
        // Waits two seconds, fades to black, and exits the scene inside the fade callback.
        yield return new UnityEngine.WaitForSeconds(2f);
        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
            delegate
            {
                SceneManager.Instance.ExitCurrentScene();
            });
    }

    private System.Collections.IEnumerator WaitToDesign()
    {
        // Waits one second, then hands over to MiniGameToDesignSequence, which is guarded so that
        // decorating starts only once.
        yield return new UnityEngine.WaitForSeconds(1f);
        MiniGameToDesignSequence();
    }

    private void SnapshotSequence()
    {
        // Hide after done
        UtilityLib.SafeSetActive(m_specialTextTrans, false);
        Transform bubble = m_blush.FindChild("bubble");
        UtilityLib.SafeSetActive(bubble, false);

        // Capture position and size come from fractions of the screen. On a 1080x1920 screen this
        // gives position (619.92, 1056) and a square of 756 pixels.
        Vector2 photoPos = new Vector2(Screen.width * 0.574f, Screen.height * 0.55f);
        float photoSize = Screen.width * 0.7f;

        UILib.CreateScreenshot(photoPos, Vector2.one * photoSize, _OnCaptureDone);
    }

    private void _OnCaptureDone(Texture2D photoTexture)
    {
        // Setting Snapshot ends Ending's tap handling. Then a white flash plays (up, a brief hold,
        // down) and the photo panel with its OK button appears.
        m_currentStage = Stage.Snapshot;

        if (m_photoSFX != null)
        {
            SpriteRenderer sRend = m_photoSFX.GetComponent<SpriteRenderer>();
            var beh = AnimationLib.LerpAlphaColorChange(sRend, 0, 1, 0.2f);
            beh.onEnd = delegate
            {
                var beh2 = AnimationLib.LerpAlphaColorChange(sRend, 1, 0.99f, 0.2f);
                beh2.onEnd = delegate
                {
                    var beh3 = AnimationLib.LerpAlphaColorChange(sRend, 1, 0, 0.2f);
                    beh3.onEnd = delegate {
                        UtilityLib.SafeSetActive(m_photoTrans, true);
                    };
                };
            };
        }

        if (m_photoRend != null)
        {
            // The sprite is built at one pixel per unit and scaled so the texture spans
            // ScreenshotManager.TextureSize. For example, a 512-wide texture with a size of 256
            // gets an x scale of 0.5.
            m_photoRend.transform.localScale = new Vector3((float)ScreenshotManager.TextureSize.x / (float)photoTexture.width, (float)ScreenshotManager.TextureSize.y / (float)photoTexture.height, 1f);
            m_photoRend.sprite = Sprite.Create(photoTexture, new Rect(0, 0, photoTexture.width, photoTexture.height), Vector2.one * 0.5f, 1f);
        }

        // Held for the OK button, which halves it, saves it and clears it.
        m_photoToSave = photoTexture;
    }

    private void _FixSenpaiLayering(GameObject charObj)
    {
        // Every body part that exists gets a fixed sorting order and layer 5. Parts that are
        // missing are skipped, so different character rigs go through the same checks.
        if (charObj == null)
            return;

        if (charObj.transform.FindChild("torso/head") != null)
        {
            charObj.transform.FindChild("torso").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 848;
            charObj.transform.FindChild("torso").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("torso/head") != null)
        {
            // Head 849 sits over torso 848. The right shoulder, arm and hand rise from 850 to 852
            // in front, while the left side falls from 847 to 845 behind.
            charObj.transform.FindChild("torso/head").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 849;
            charObj.transform.FindChild("torso/head").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("torso/rightShoulder") != null)
        {
            charObj.transform.FindChild("torso/rightShoulder").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 850;
            charObj.transform.FindChild("torso/rightShoulder").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("torso/rightShoulder/rightArm") != null)
        {
            charObj.transform.FindChild("torso/rightShoulder/rightArm").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 851;
            charObj.transform.FindChild("torso/rightShoulder/rightArm").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("torso/rightShoulder/rightArm/rightHand") != null)
        {
            charObj.transform.FindChild("torso/rightShoulder/rightArm/rightHand").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 852;
            charObj.transform.FindChild("torso/rightShoulder/rightArm/rightHand").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("torso/leftShoulder") != null)
        {
            charObj.transform.FindChild("torso/leftShoulder").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 847;
            charObj.transform.FindChild("torso/leftShoulder").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("torso/leftShoulder/leftArm") != null)
        {
            charObj.transform.FindChild("torso/leftShoulder/leftArm").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 846;
            charObj.transform.FindChild("torso/leftShoulder/leftArm").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("torso/leftShoulder/leftArm/leftHand") != null)
        {
            charObj.transform.FindChild("torso/leftShoulder/leftArm/leftHand").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 845;
            charObj.transform.FindChild("torso/leftShoulder/leftArm/leftHand").gameObject.layer = 5;
        }

        // Legs and feet share the lower range from 845 to 847, keeping them behind the torso and
        // the front arm.
        if (charObj.transform.FindChild("rightThigh") != null)
        {
            charObj.transform.FindChild("rightThigh").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 847;
            charObj.transform.FindChild("rightThigh").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("leftThigh") != null)
        {
            charObj.transform.FindChild("leftThigh").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 846;
            charObj.transform.FindChild("leftThigh").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("rightThigh/rightFoot") != null)
        {
            charObj.transform.FindChild("rightThigh/rightFoot").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 846;
            charObj.transform.FindChild("rightThigh/rightFoot").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("leftThigh/leftFoot") != null)
        {
            charObj.transform.FindChild("leftThigh/leftFoot").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 845;
            charObj.transform.FindChild("leftThigh/leftFoot").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("torso/cupid back") != null)
        {
            charObj.transform.FindChild("torso/cupid back").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 845;
            charObj.transform.FindChild("torso/cupid back").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("midThigh") != null)
        {
            charObj.transform.FindChild("midThigh").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 847;
            charObj.transform.FindChild("midThigh").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("midThigh/midLeg") != null)
        {
            charObj.transform.FindChild("midThigh/midLeg").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 846;
            charObj.transform.FindChild("midThigh/midLeg").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("midThigh/midLeg/rightFoot") != null)
        {
            charObj.transform.FindChild("midThigh/midLeg/rightFoot").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 845;
            charObj.transform.FindChild("midThigh/midLeg/rightFoot").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("midThigh/midLeg/leftFoot") != null)
        {
            charObj.transform.FindChild("midThigh/midLeg/leftFoot").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 845;
            charObj.transform.FindChild("midThigh/midLeg/leftFoot").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("midThigh/midLeg/rightLeg") != null)
        {
            charObj.transform.FindChild("midThigh/midLeg/rightLeg").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 845;
            charObj.transform.FindChild("midThigh/midLeg/rightLeg").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("midThigh/midLeg/leftLeg") != null)
        {
            charObj.transform.FindChild("midThigh/midLeg/leftLeg").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 845;
            charObj.transform.FindChild("midThigh/midLeg/leftLeg").gameObject.layer = 5;
        }
    }
}
