/*
 * Runs a Unity scene in which a chosen character's paper wish is shown, read and then dragged onto
 * a tree to unlock a costume. The scene is a small state machine: _UpdateScene dispatches on
 * m_state each frame, and the button callbacks move it forward. View leads to NOTE_REVEAL, Next
 * leads to NOTE_DRAG, dropping the note on the tree leads to NOTE_LOCK, and _AnimateWish leads to
 * UNLOCK_OUTFIT. _InitializeScene must run first: it finds every child transform, text and button
 * the later methods use without null checks, and it sets the starting state. OK saves progress and
 * then leaves the scene or opens a follow-up scene.
 */
using System;
using System.Collections.Generic;
using PRIRORA.UI;
using SVGImporter;
using TMPro;
using UnityEngine;

/// <summary>
/// Scene subclass exposed through a static Instance. Instance is assigned only after
/// _InitializeScene gets its parameters, and the lower GameScene root is hidden while this scene is
/// alive.
/// </summary>
public class TanabataScene : Scene {
    /// <summary>
    /// Steps of the wish sequence, in the order the callbacks advance them. Size is a sentinel:
    /// while m_state holds it, _UpdateScene hits the default case and nothing animates.
    /// </summary>
    private enum State {
        NOTE_INTRO, // show character holding note with header, wait till the view button is pressed.
        NOTE_REVEAL, // note appears on top of character.
        NOTE_DRAG, // drag the note to the tree to let the wish.
        /// <summary>
        /// The note has been dropped on the tree. The tree stars burst, then the character is
        /// swapped for the unlocked costume.
        /// </summary>
        NOTE_LOCK,
        /// <summary>
        /// Costume shown. Only the OK button is left to press.
        /// </summary>
        UNLOCK_OUTFIT,

        Size
    }

    private GameObject m_rootObj;
    // BG, Cover, Lower_Center holder
    private Transform m_cover;
    // Character Holder
    private Transform m_senpaiSpot;
    // Note Holder
    private Transform m_wishSpot;
    // Headers (how many wishes, how many left, etc)
    private Transform m_header;
    // Tree
    private Transform m_tree;
    // Buttons
    private Transform m_backButton;
    private Transform m_viewButton;
    private Transform m_okButton;
    private Transform m_nextButton;
    // Stars
    private Transform m_wishStars;
    private Transform m_treeStars;
    private Transform m_starsSparkle;
    // Finger (for tutorial)
    private Transform m_finger;

    // Buttons
    private UIButton m_okBtn;
    private UIButton m_viewBtn;
    private UIButton m_nextBtn;

    // Texts
    private TextMeshPro m_collectedCount;
    private TextMeshPro m_youAskedText;
    private TextMeshPro m_wishText;
    private TextMeshPro m_dragText;
    private TextMeshPro m_unlockText;
    private TextMeshPro m_starFestivalText;
    private TextMeshPro m_wishesCollectedText;
    private TextMeshPro m_availableInClosetText;
    private TextMeshPro m_okButtonText;
    private TextMeshPro m_nextButtonText;
    private TextMeshPro m_viewWishButtonText;
    private TextMeshPro m_tapToContinueText;
    private TextMeshPro m_textSpaceText;
    // Senpai Wish Head
    private SVGRenderer m_wishHead;

    // List of texts to set the font for
    private List<TextMeshPro> m_tmpList = new List<TextMeshPro>();

    /// <summary>
    /// Starts at the sentinel, so updates before a successful initialization do nothing
    /// state-specific.
    /// </summary>
    private State m_state = State.Size;

    /// <summary>
    /// Defaults to true, so when only three parameters are passed, OK and Back exit two scenes
    /// instead of one.
    /// </summary>
    private bool b_isFromGameScene = true;
    private bool b_hasSenpaiWishBeenCollected = false;
    private bool b_isFromMainMenu = false;

    /// <summary>
    /// One index serves the character list, the tree children, the wish text array, the note style
    /// and the saved costume state, so all of them must share the same ordering.
    /// </summary>
    private int m_senpaiIndex = 0;
    private int m_wishesCount = 0;

    /// <summary>
    /// Seconds to wait in NOTE_REVEAL before the cover and wish text appear. It is never reset, so
    /// the wait happens once per scene instance.
    /// </summary>
    private float m_revealDelay = 0.5f;

    /// <summary>
    /// Typewriter state for the wish text. totalVisibleCharacters is the text length (0 means the
    /// text has not started), counter counts reveal steps, and visibleCount is the number of
    /// characters currently shown.
    /// </summary>
    private int totalVisibleCharacters = 0;
    private int counter = 0;
    private int visibleCount = 0;
    private float m_typeDelay = 0.005f;

    /// <summary>
    /// Seconds to wait after the full text is visible before the Next button appears.
    /// </summary>
    private float m_nextLock = 0.5f;

    /// <summary>
    /// Start and end of the tutorial finger's sweep. _DragTutorial refreshes them every frame from
    /// the note's and the tree's positions.
    /// </summary>
    private Vector3 m_fingerDragStartPos = Vector3.zero;
    private Vector3 m_fingerDragEndPos = Vector3.zero;
    
    private TapHandler.Touch m_touch;
    /// <summary>
    /// Rest is the idle time before the finger sweep is shown. Timer is the progress through one
    /// 1-second sweep.
    /// </summary>
    private float m_fingerTutorialRest = 0;
    private float m_fingerTutorialTimer = 0;

    /// <summary>
    /// Seconds between the tree stars vanishing and the costume swap in _AnimateWish.
    /// </summary>
    private float m_screenDarkDelay = 0.5f;


    /// <summary>
    /// Shared by both star bursts, which never run in the same state. A burst scales from (0.5,
    /// 0.5) to (2, 2) over 0.5 seconds.
    /// </summary>
    private float m_explosionTimer = 0.0f;
    private Vector3 m_explosionMin = new Vector3(0.5f,.5f,1f);
    private Vector3 m_explosionMax = new Vector3(2f,2f,1f);


    /// <summary>
    /// Assigned at the end of _InitializeScene once the parameter check passes, even when the root
    /// prefab failed to load.
    /// </summary>
    private static TanabataScene m_instance = null;
    public static TanabataScene Instance {
        get { return m_instance; }
    }

    public TanabataScene() {}

    public override void LoadResources() {}
    /// <summary>
    /// Loading is owned by ResourceLoader. LoadResources does nothing here, so this only reports
    /// the global loader's status.
    /// </summary>
    public override bool HasLoadedResources() {
        return ResourceLoader.HasFinishedLoading;
    }

    /// <summary>
    /// True only when both the instance and the root prefab were set. A short parameter list or a
    /// missing prefab leaves the scene reported as uninitialized.
    /// </summary>
    protected override bool _HasInitializeScene() {
        if (m_instance != null && m_rootObj != null) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Expects param[0] = wish already collected (bool), param[1] = opened from the main menu
    /// (bool), param[2] = character index (int), and an optional param[3] = opened from the game
    /// scene (bool). Casting a value of another type throws.
    /// </summary>
    protected override void _InitializeScene(params object[] param) {
        // With fewer than three parameters nothing is built: Instance stays unset and the game
        // scene root stays visible.
        if (param.Length < 3) {
            return;
        }

        b_hasSenpaiWishBeenCollected = (bool)param[0];
        b_isFromMainMenu = (bool)param[1];
        m_senpaiIndex = (int)param[2];
        if (param.Length > 3)
        {
            b_isFromGameScene = (bool)param[3];
        }

        // Everything below depends on this prefab. If it is null, the scene keeps the Size state
        // and only the instance and GameScene steps after the block run.
        m_rootObj = ResourceLoader.GetResource(PrefabID.TanabataRoot);

        if (m_rootObj != null) {
            UILib.AutoPositionOnScreen(m_rootObj);
            // The background and cover are stretched to the screen's pixel size through their
            // world scale, so they fill the screen at any resolution.
            UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("bg"), new Vector3(Screen.width, Screen.height, 1f));
            UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("cover"), new Vector3(Screen.width, Screen.height, 1f));

            // BG and Transitions
            m_cover = m_rootObj.transform.FindChild("cover");

            // Sprite Holder
            m_senpaiSpot = m_rootObj.transform.FindChild("MIDDLE_CENTER/senpai_spot");

            // Note
            m_wishSpot = m_rootObj.transform.FindChild("MIDDLE_CENTER/wish_spot");
            m_wishStars = m_wishSpot.transform.FindChild("starRoot");

            // Headers
            m_header = m_rootObj.transform.FindChild("UPPER_CENTER/header");

            // Tree
            m_tree = m_rootObj.transform.FindChild("MIDDLE_CENTER/tree");
            m_treeStars = m_tree.transform.FindChild("starRoot");

            m_starsSparkle = m_rootObj.transform.FindChild("MIDDLE_CENTER/star_root");

            // Finger
            m_finger = m_rootObj.transform.FindChild("MIDDLE_CENTER/finger");

            // Opened from the main menu, no character is spawned, so m_senpaiSpot stays empty and
            // the note graphic is set later in the main-menu branch.
            if (!b_isFromMainMenu)
            {
                _SetSenpaiAndWish();
            }

            // Initialize Tree: set the already collected wishes active.
            for (int i = 0; i < 28; i++) {
                if (DataManager.Instance.GetSpecialOutfitState(i, 0) > 0) {
                    UtilityLib.SafeSetActive(m_tree.GetChild(i), true);
                }
            }

            // Buttons
            m_backButton = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
            m_viewButton = m_rootObj.transform.FindChild("MIDDLE_CENTER/buttons/view");
            m_okButton = m_rootObj.transform.FindChild("MIDDLE_CENTER/buttons/ok");
            m_nextButton = m_rootObj.transform.FindChild("MIDDLE_CENTER/buttons/next");

            // Text
            m_collectedCount = m_rootObj.transform.FindChild("UPPER_CENTER/header/collectedBar/count_text").GetComponent<TextMeshPro>();
            if (m_collectedCount != null) {
                m_tmpList.Add(m_collectedCount);
            }

            m_youAskedText = m_rootObj.transform.FindChild("MIDDLE_CENTER/text_root/YouAsked").GetComponent<TextMeshPro>();
            if (m_youAskedText != null) {
                m_tmpList.Add(m_youAskedText);
                // This translated default is replaced further down with an English sentence naming
                // the character when not opened from the main menu.
                m_youAskedText.text = Translator.Translate(Translator.WordType.TANABATA5);
            }

            m_wishText = m_rootObj.transform.FindChild("MIDDLE_CENTER/text_root/WishText").GetComponent<TextMeshPro>();
            if (m_wishText != null) {
                m_tmpList.Add(m_wishText);
            }

            m_dragText = m_rootObj.transform.FindChild("MIDDLE_CENTER/text_root/Drag").GetComponent<TextMeshPro>();
            if (m_dragText != null) {
                m_tmpList.Add(m_dragText);
                m_dragText.text = Translator.Translate(Translator.WordType.EXTRA95);
            }

            m_unlockText = m_rootObj.transform.FindChild("MIDDLE_CENTER/text_root/Unlock").GetComponent<TextMeshPro>();
            if (m_unlockText != null) {
                m_tmpList.Add(m_unlockText);
                m_unlockText.text = Translator.Translate(Translator.WordType.TANABATA9);
            }

            m_starFestivalText = m_rootObj.transform.FindChild("UPPER_CENTER/header/ribbon/label").GetComponent<TextMeshPro>();
            if (m_starFestivalText != null) {
                m_tmpList.Add(m_starFestivalText);
                m_starFestivalText.text = Translator.Translate(Translator.WordType.TANABATA1);
            }

            m_wishesCollectedText = m_rootObj.transform.FindChild("UPPER_CENTER/header/collectedBar/label").GetComponent<TextMeshPro>();
            if (m_wishesCollectedText != null) {
                m_tmpList.Add(m_wishesCollectedText);
                m_wishesCollectedText.text = Translator.Translate(Translator.WordType.TANABATA6);
            }

            // Available in Closet
            m_availableInClosetText = m_rootObj.transform.FindChild("MIDDLE_CENTER/text_root/Unlock/closet").GetComponent<TextMeshPro>();
            if (m_availableInClosetText != null) {
                m_tmpList.Add(m_availableInClosetText);
                m_availableInClosetText.text = Translator.Translate(Translator.WordType.EXTRA96);
            }

            // OK Text
            m_okButtonText = m_rootObj.transform.FindChild("MIDDLE_CENTER/buttons/ok/text").GetComponent<TextMeshPro>();
            if (m_okButtonText != null) {
                m_tmpList.Add(m_okButtonText);
                m_okButtonText.text = Translator.Translate(Translator.WordType.OK);
            }

            // Next Text
            m_nextButtonText = m_rootObj.transform.FindChild("MIDDLE_CENTER/buttons/next/text").GetComponent<TextMeshPro>();
            if (m_nextButton != null) {
                m_tmpList.Add(m_nextButtonText);
                m_nextButtonText.text = Translator.Translate(Translator.WordType.NEXT);
            }

            // View Wish Text
            m_viewWishButtonText = m_rootObj.transform.FindChild("MIDDLE_CENTER/buttons/view/text").GetComponent<TextMeshPro>();
            if (m_viewWishButtonText != null) {
                m_tmpList.Add(m_viewWishButtonText);
                m_viewWishButtonText.text = Translator.Translate(Translator.WordType.EXTRA97);
            }

            // Continue Text
            m_tapToContinueText = m_rootObj.transform.FindChild("LOWER_CENTER/text_space/continue").GetComponent<TextMeshPro>();
            if (m_tapToContinueText != null) {
                m_tmpList.Add(m_tapToContinueText);
                m_tapToContinueText.text = Translator.Translate(Translator.WordType.SCHOOLFEST6);
            }

            // Text Box
            m_textSpaceText = m_rootObj.transform.FindChild("LOWER_CENTER/text_space/text").GetComponent<TextMeshPro>();
            if (m_textSpaceText != null) {
                m_tmpList.Add(m_textSpaceText);
            }

            // Wish Head' CharacterSpriteID
            m_wishHead = m_rootObj.transform.FindChild("MIDDLE_CENTER/text_root/WishText/head").GetComponent<SVGRenderer>();
            // The wish-text head graphic is the first entry of the character's first head-gear
            // list.
            SVGAssetID headSVGID = CharacterManager.Instance.GetCharacterFromIndex(m_senpaiIndex).CharacterHeadGearList[0][0];
            m_wishHead.vectorGraphics = ResourceLoader.GetResource(headSVGID);

            // Buttons.
            {
                // Back is wired for every entry path, but the branches below decide whether it is
                // shown.
                UIButton tempButton = UILib.AddDefaultButton(m_backButton, _OnPressBack, true);
                tempButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, 
                    ResourceLoader.GetResource(SVGAssetID.BackButtonPress));
            }

            {
                m_okBtn = UILib.AddDefaultButton(m_okButton, _OnPressOK, true);
                m_okBtn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
                    ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));
                // OK, Next and View start disabled. Each is enabled only when the flow reaches it:
                // View in NOTE_INTRO, Next after the text finishes, OK in _AnimateWish.
                m_okBtn.IsEnabled = false;
            }

            {
                m_nextBtn = UILib.AddDefaultButton(m_nextButton, _OnPressNext, true);
                m_nextBtn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
                    ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));
                m_nextBtn.IsEnabled = false;
            }

            {
                m_viewBtn = UILib.AddDefaultButton(m_viewButton, _OnPressViewWish, true);
                m_viewBtn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
                    ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));
                m_viewBtn.IsEnabled = false;
            }

            // From the main menu the intro is skipped: the note starts full size at the centre and
            // the wish text plays straight away.
            if (b_isFromMainMenu)
            {
                // Initialize the wish to just be a piece of paper on the table.
                m_state = State.NOTE_REVEAL;

                UtilityLib.SafeSetActive(m_wishSpot, true);
                _SetWishPaper();
                m_wishSpot.transform.localScale = new Vector3(1f, 1f, 1f);
                m_wishSpot.transform.localPosition = new Vector3(0f, 0f, 1f);
            }
            else
            {
                // Initialize state
                m_state = State.NOTE_INTRO;

                // Header
                UtilityLib.SafeSetActive(m_header, true);

                // You Asked Text
                UtilityLib.SafeSetActive(m_youAskedText.gameObject, true);

                // View Wish Button
                UtilityLib.SafeSetActive(m_viewButton, true);
                m_viewBtn.IsEnabled = true;

                // The Senpai
                UtilityLib.SafeSetActive(m_senpaiSpot, true);

                // Count how many are done.
                m_wishesCount = 0;
                // Counts every index with a slot-0 state above zero. For example, 5 collected
                // wishes show as "5/28".
                for (int i = 0; i < DataManager.MAN_NUMBER; i++)
                {
                    if (DataManager.Instance.GetSpecialOutfitState(i, 0) > 0)
                    {
                        m_wishesCount++;
                    }
                }
                m_collectedCount.text = m_wishesCount.ToString() + "/28";

                // A new wish: Back is hidden, so the player must finish the sequence. The note
                // starts at half size, 200 units right of centre, with its star burst playing.
                if (!b_hasSenpaiWishBeenCollected)
                {
                    // Back Arrow Off
                    UtilityLib.SafeSetActive(m_backButton.transform, false);

                    // Wish
                    UtilityLib.SafeSetActive(m_wishSpot, true);
                    m_wishSpot.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
                    m_wishSpot.transform.localPosition = new Vector3(200f, 0f, 1f);

                    // Starburst
                    UtilityLib.SafeSetActive(m_wishStars, true);

                    // You Asked Text
                    UtilityLib.SafeSetActive(m_youAskedText.gameObject, true);
                    // English text assigned directly, so this sentence is not translated.
                    m_youAskedText.text =
                        "You asked " +
                        CharacterManager.Instance.GetCharacterFromIndex(m_senpaiIndex).CharacterName +
                        " to\nwrite his wish on the Tanzaku!";
                }
                else
                {
                    // Back Arrow On
                    UtilityLib.SafeSetActive(m_backButton.transform, true);

                    // A wish already collected keeps Back visible. The flow still reaches
                    // NOTE_REVEAL, but Next is suppressed there, so the player can only read the
                    // wish and leave.
                    UtilityLib.SafeSetActive(m_youAskedText.gameObject, true);
                    m_youAskedText.text =
                        "You already got " +
                        CharacterManager.Instance.GetCharacterFromIndex(m_senpaiIndex).CharacterName +
                        "'s wish!";
                }
            }
        }

        // Set instance
        m_instance = this;

        // Hide lower scene if exists
        if (GameScene.Instance != null)
        {
            // The underlying game scene is hidden while this one shows. _DisposeScene turns it
            // back on.
            GameScene.Instance.Root.SetActive(false);
        }
    }

    /// <summary>
    /// Per-frame dispatch on m_state. _UpdateInput runs after the switch in every state, but it
    /// only moves the note in NOTE_DRAG.
    /// </summary>
    protected override void _UpdateScene(float dt) {
        switch (m_state) {
            case State.NOTE_INTRO: {

                // Just spin the star sparkles for some effect.
                _AnimateStars(dt, m_wishStars);

                } break;

            case State.NOTE_REVEAL: {
                // Delay before transitioning states.
                // Waits for Next button to be set active
                _RevealDelay(dt);

                // For a collected wish or a main-menu visit, the Next button that _RevealDelay has
                // just turned on is switched off again in the same frame. The player never sees it
                // and only Back remains.
                if (b_hasSenpaiWishBeenCollected || b_isFromMainMenu)
                {
                    if (m_nextButton.gameObject.activeSelf)
                    {
                        UtilityLib.SafeSetActive(m_nextButton, false);
                        m_nextBtn.IsEnabled = false;
                    }

                    if (!m_backButton.gameObject.activeSelf)
                    {
                        UtilityLib.SafeSetActive(m_backButton, true);
                    }
                }
                
                } break;

            // Hit test first, so a note already over the tree locks before this frame's drag moves
            // it. Then drag input, then the finger hint.
            case State.NOTE_DRAG: {
                // Check wish placement relative to tree.
                _CheckNotePosition(dt);

                // Touch Input
                _UpdateInput(dt);

                // Touch Animation
                _DragTutorial(dt);

                } break;

            // _AnimateWish does nothing until _AnimateStars has finished and hidden the tree
            // stars, which takes 0.5 seconds.
            case State.NOTE_LOCK: {
                // Wish being locked onto the tree.
                _AnimateWish(dt);

                // Stars Animation
                _AnimateStars(dt, m_treeStars);

                } break;

            // Nothing to animate. _OnPressOK leaves the scene from here.
            case State.UNLOCK_OUTFIT: {
                // OK Button enabled. Wait for user to press OK and exit scene.

                } break;

            default: {

                } break;
        }

        _UpdateInput(dt);
    }

    protected override void _PauseScene() { }
    protected override void _UnpauseScene() { }

    /// <summary>
    /// Undoes the hiding done at the end of _InitializeScene.
    /// </summary>
    protected override void _DisposeScene() {
        // Resume lower scene if exists
        if (GameScene.Instance != null) {
            GameScene.Instance.Root.SetActive(true);
        }
    }

    /// <summary>
    /// Spawns the character prefab with the face for its equipped costume. It is parented under
    /// m_senpaiSpot at half scale, 120 units up, and its Animator is frozen at speed 0 so it holds
    /// one pose. Then its draw order is fixed and the note graphic is picked.
    /// </summary>
    private void _SetSenpaiAndWish() {
        PrefabID charPrefID = CharacterManager.Instance.GetCharacterFromIndex(m_senpaiIndex).GetCharacterPrefabID();
        GameObject charObj = ResourceLoader.GetResource(charPrefID, true);
        GameScenePrefabAdjustments.AdjustCharFaceByCostumeEquipped(charObj, m_senpaiIndex);

        charObj.transform.parent = m_senpaiSpot;
        charObj.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
        charObj.transform.localPosition = new Vector3(0f, 120f, 1f);
        charObj.GetComponent<Animator>().speed = 0;
        _FixSenpaiLayering(charObj);
        _SetWishPaper();
    }

    /// <summary>
    /// Maps the character index to one of six note graphics. For example, index 9 gets Tanzaku3 and
    /// index 27 gets Tanzaku5. An index outside 0 to 27 matches no case and leaves the prefab's
    /// graphic in place.
    /// </summary>
    private void _SetWishPaper() {
        // Get the paper
        SVGRenderer wishSVG = m_wishSpot.FindChild("wish").GetComponent<SVGRenderer>();

        switch (m_senpaiIndex) {
            // Tanzaku Style 1
            case 0: case 11: case 12: case 23: case 24: {
                    wishSVG.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.Tanzaku1);
                } break;
            // Tanzaku Style 2
            case 1: case 10: case 13: case 22: case 25: {
                    wishSVG.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.Tanzaku2);
                } break;
            // Tanzaku Style 3
            case 2: case 9: case 14: case 21: case 26: {
                    wishSVG.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.Tanzaku3);
                } break;
            // Tanzaku Style 4
            case 3: case 8: case 15: case 20: {
                    wishSVG.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.Tanzaku4);
                } break;
            // Tanzaku Style 5
            case 4: case 7: case 16: case 19: case 27: {
                    wishSVG.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.Tanzaku5);
                } break;
            // Tanzaku Style 6
            case 5: case 6: case 17: case 18: {
                    wishSVG.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.Tanzaku6);
                } break;
        }
    }

    /// <summary>
    /// Gives each known body part a fixed sortingOrder and layer so the figure draws in a set
    /// order. The right shoulder, arm and hand (850 to 852) draw over the torso and head (848,
    /// 849). The left arm, legs and back piece (845 to 847) draw behind. Parts the prefab lacks are
    /// skipped, and a null object returns at once.
    /// </summary>
    private void _FixSenpaiLayering(GameObject charObj) {
        if (charObj == null) { return; }
        if (charObj.transform.FindChild("torso/head") != null)
        {
            charObj.transform.FindChild("torso").GetComponent<SVGRenderer>().sortingOrder = 848;
            charObj.transform.FindChild("torso").gameObject.layer = 5;
        }
        if (charObj.transform.FindChild("torso/head") != null)
        {
            charObj.transform.FindChild("torso/head").GetComponent<SVGRenderer>().sortingOrder = 849;
            charObj.transform.FindChild("torso/head").gameObject.layer = 5;
        }
        if (charObj.transform.FindChild("torso/rightShoulder") != null)
        {
            charObj.transform.FindChild("torso/rightShoulder").GetComponent<SVGRenderer>().sortingOrder = 850;
            charObj.transform.FindChild("torso/rightShoulder").gameObject.layer = 5;
        }
        if (charObj.transform.FindChild("torso/rightShoulder/rightArm") != null)
        {
            charObj.transform.FindChild("torso/rightShoulder/rightArm").GetComponent<SVGRenderer>().sortingOrder = 851;
            charObj.transform.FindChild("torso/rightShoulder/rightArm").gameObject.layer = 5;
        }
        if (charObj.transform.FindChild("torso/rightShoulder/rightArm/rightHand") != null)
        {
            charObj.transform.FindChild("torso/rightShoulder/rightArm/rightHand").GetComponent<SVGRenderer>().sortingOrder = 852;
            charObj.transform.FindChild("torso/rightShoulder/rightArm/rightHand").gameObject.layer = 5;
        }
        if (charObj.transform.FindChild("torso/leftShoulder") != null)
        {
            charObj.transform.FindChild("torso/leftShoulder").GetComponent<SVGRenderer>().sortingOrder = 847;
            charObj.transform.FindChild("torso/leftShoulder").gameObject.layer = 5;
        }
        if (charObj.transform.FindChild("torso/leftShoulder/leftArm") != null)
        {
            charObj.transform.FindChild("torso/leftShoulder/leftArm").GetComponent<SVGRenderer>().sortingOrder = 846;
            charObj.transform.FindChild("torso/leftShoulder/leftArm").gameObject.layer = 5;
        }
        if (charObj.transform.FindChild("torso/leftShoulder/leftArm/leftHand") != null)
        {
            charObj.transform.FindChild("torso/leftShoulder/leftArm/leftHand").GetComponent<SVGRenderer>().sortingOrder = 845;
            charObj.transform.FindChild("torso/leftShoulder/leftArm/leftHand").gameObject.layer = 5;
        }
        //  Short skirt
        if (charObj.transform.FindChild("rightThigh") != null)
        {
            charObj.transform.FindChild("rightThigh").GetComponent<SVGRenderer>().sortingOrder = 847;
            charObj.transform.FindChild("rightThigh").gameObject.layer = 5;
        }
        if (charObj.transform.FindChild("leftThigh") != null)
        {
            charObj.transform.FindChild("leftThigh").GetComponent<SVGRenderer>().sortingOrder = 846;
            charObj.transform.FindChild("leftThigh").gameObject.layer = 5;
        }
        if (charObj.transform.FindChild("rightThigh/rightFoot") != null)
        {
            charObj.transform.FindChild("rightThigh/rightFoot").GetComponent<SVGRenderer>().sortingOrder = 846;
            charObj.transform.FindChild("rightThigh/rightFoot").gameObject.layer = 5;
        }
        if (charObj.transform.FindChild("leftThigh/leftFoot") != null)
        {
            charObj.transform.FindChild("leftThigh/leftFoot").GetComponent<SVGRenderer>().sortingOrder = 845;
            charObj.transform.FindChild("leftThigh/leftFoot").gameObject.layer = 5;
        }
        if (charObj.transform.FindChild("torso/cupid back") != null)
        {
			charObj.transform.FindChild ("torso/cupid back").GetComponent<SVGRenderer> ().sortingOrder = 845;
			charObj.transform.FindChild ("torso/cupid back").gameObject.layer = 5;
		}
        // Long Skirt
        if (charObj.transform.FindChild("midThigh") != null)
        {
            charObj.transform.FindChild("midThigh").GetComponent<SVGRenderer>().sortingOrder = 847;
            charObj.transform.FindChild("midThigh").gameObject.layer = 5;
        }
        if (charObj.transform.FindChild("midThigh/midLeg") != null)
        {
            charObj.transform.FindChild("midThigh/midLeg").GetComponent<SVGRenderer>().sortingOrder = 846;
            charObj.transform.FindChild("midThigh/midLeg").gameObject.layer = 5;
        }
        if (charObj.transform.FindChild("midThigh/midLeg/rightFoot") != null)
        {
            charObj.transform.FindChild("midThigh/midLeg/rightFoot").GetComponent<SVGRenderer>().sortingOrder = 845;
            charObj.transform.FindChild("midThigh/midLeg/rightFoot").gameObject.layer = 5;
        }
        if (charObj.transform.FindChild("midThigh/midLeg/leftFoot") != null)
        {
            charObj.transform.FindChild("midThigh/midLeg/leftFoot").GetComponent<SVGRenderer>().sortingOrder = 845;
            charObj.transform.FindChild("midThigh/midLeg/leftFoot").gameObject.layer = 5;
        }
        if (charObj.transform.FindChild("midThigh/midLeg/rightLeg") != null)
        {
            charObj.transform.FindChild("midThigh/midLeg/rightLeg").GetComponent<SVGRenderer>().sortingOrder = 845;
            charObj.transform.FindChild("midThigh/midLeg/rightLeg").gameObject.layer = 5;
        }
        if (charObj.transform.FindChild("midThigh/midLeg/leftLeg") != null)
        {
            charObj.transform.FindChild("midThigh/midLeg/leftLeg").GetComponent<SVGRenderer>().sortingOrder = 845;
            charObj.transform.FindChild("midThigh/midLeg/leftLeg").gameObject.layer = 5;
        }
    }

    /// <summary>
    /// Drives NOTE_REVEAL in three phases: wait m_revealDelay, load the wish text with nothing
    /// visible, type it out, then show Next after m_nextLock. Once Next is active it returns at
    /// once, which is why the caller hiding Next makes this run again every frame.
    /// </summary>
    private void _RevealDelay(float dt) {
        // After Next button is set active, don't do anything.
        if (m_nextButton.gameObject.activeSelf) { return; }

        // Start
        if (totalVisibleCharacters == 0)
        {
            if (m_revealDelay > 0) {
                m_revealDelay -= dt;
            }
            else {
                // Set cover and texts active
                UtilityLib.SafeSetActive(m_cover, true);
                UtilityLib.SafeSetActive(m_wishText.gameObject, true);

                m_wishText.maxVisibleCharacters = 0;
                // If there is no wish text for this index, totalVisibleCharacters stays 0. Nothing
                // is typed and Next never appears.
                if (m_senpaiIndex < Translator.m_senpaiWishText.Length)
                {
                    m_wishText.text = Translator.m_senpaiWishText[m_senpaiIndex];
                    totalVisibleCharacters = Translator.m_senpaiWishText[m_senpaiIndex].Length;
                    m_wishText.enableWordWrapping = true;
                    // Rebuilds the text mesh now, so the new text and maxVisibleCharacters = 0
                    // take effect before the first reveal step.
                    m_wishText.ForceMeshUpdate();
                }
            }
        }

        // The condition stays true after the text is complete. Typing then keeps re-setting the
        // same full count, because the modulo step is skipped once visibleCount equals the total.
        if (totalVisibleCharacters > 0 &&
            visibleCount <= totalVisibleCharacters)
        {
            if (TapHandler.TouchCount > 0)
            {
                m_touch = TapHandler.GetTouch(0);
                // A fresh touch skips the typewriter and shows the whole text at once.
                if (m_touch.phase == TouchPhase.Began)
                {
                    visibleCount = totalVisibleCharacters;
                    m_wishText.maxVisibleCharacters = totalVisibleCharacters;
                    m_wishText.text = Translator.m_senpaiWishText[m_senpaiIndex];
                }
            }

            // Typewriter Text
            if (m_typeDelay > 0)
            {
                m_typeDelay -= dt;
            }
            else
            {
                if (visibleCount != totalVisibleCharacters)
                {
                    // With a 40-character text, counter 0 to 40 gives visibleCount 0 to 40. At 40
                    // the text is complete, so the wrap back to 0 at counter 41 is never reached.
                    visibleCount = counter % (totalVisibleCharacters + 1);
                }

                m_wishText.maxVisibleCharacters = visibleCount;

                if (visibleCount >= totalVisibleCharacters)
                {
                    m_wishText.text = Translator.m_senpaiWishText[m_senpaiIndex];
                }

                counter++;               
                // A new step is taken only on a frame where the delay has already gone below zero.
                // At 60 fps (dt of about 0.0167) that is one character every other frame, so 40
                // characters take about 1.3 seconds.
                m_typeDelay = 0.005f;
            }
        }

        // Complete
        if ((totalVisibleCharacters > 0 &&
             visibleCount >= totalVisibleCharacters)) {

            // Show the Next Button a bit later.
            if (m_nextLock > 0) {
                m_nextLock -= dt;
            }
            else {
                UtilityLib.SafeSetActive(m_nextButton, true);
                m_nextBtn.IsEnabled = true;
            }
        }
    }

    /// <summary>
    /// Reads only the first touch. In NOTE_DRAG, a moving touch places the note under the finger in
    /// world space with z forced to 0. It also hides the finger hint and restarts its 1-second
    /// rest, so the hint only plays while the player is idle.
    /// </summary>
    private void _UpdateInput(float dt) {
        // Touch Handling
        if (TapHandler.TouchCount > 0)
        {
            m_touch = TapHandler.GetTouch(0);

            // Drag the wish onto the tree.
            if (m_touch.phase == TouchPhase.Moved) {
                if (m_state == State.NOTE_DRAG) {
                    m_fingerTutorialRest = 1f;
                    m_fingerTutorialTimer = 0f;

                    if (m_finger.gameObject.activeSelf) {
                        UtilityLib.SafeSetActive(m_finger, false);
                    }
                    m_wishSpot.transform.position = Camera.main.ScreenToWorldPoint(m_touch.position);
                    m_wishSpot.transform.position = new Vector3(m_wishSpot.transform.position.x,
                                                                  m_wishSpot.transform.position.y,
                                                                  0f);
                }

            }
        }
    }

    /// <summary>
    /// Each frame, the sweep runs from the note's current position to the tree. After the rest
    /// ends, the finger is shown and lerped along that line over 1 second, then rests 1 second
    /// again. The rest starts at 0, so the hint plays as soon as dragging begins.
    /// </summary>
    private void _DragTutorial(float dt) {
        if (m_fingerDragStartPos != m_wishSpot.transform.position) {
            m_fingerDragStartPos = m_wishSpot.transform.position;
        }

        if (m_fingerDragEndPos != m_tree.transform.position) {
            m_fingerDragEndPos = m_tree.transform.position;
        }

        if (m_fingerTutorialRest > 0) {
            m_fingerTutorialRest -= dt;
        }
        else {
            if (!m_finger.gameObject.activeSelf) {
                UtilityLib.SafeSetActive(m_finger, true);
            }
            m_fingerTutorialTimer += dt;
            m_finger.position = Vector3.Lerp(m_fingerDragStartPos, m_fingerDragEndPos, m_fingerTutorialTimer / 1f);
            
            if (m_fingerTutorialTimer >= 1f) {
                m_fingerTutorialTimer = 0;
                m_fingerTutorialRest = 1f;
            }
        }   
    }

    /// <summary>
    /// The drop zone around the tree's world position spans ±100 in x, 100 above and 200 below. For
    /// a tree at (0, 50) it is x in (-100, 100) and y in (-150, 150). Without a tree all bounds are
    /// 0, and the strict comparisons can never pass.
    /// </summary>
    private void _CheckNotePosition(float dt) {
        float x_right = 0;
        float x_left = 0;
        float y_top = 0;
        float y_bottom = 0;

        if (m_tree != null) {
            x_right = m_tree.position.x + 100f;
            x_left = m_tree.position.x - 100f;
            y_top = m_tree.position.y + 100f;
            y_bottom = m_tree.position.y - 200f;
        }

        // Dropping inside the zone locks the wish at once: the loose note is hidden and the tree
        // child for this index is shown in its place.
        if ((m_wishSpot.transform.position.x > x_left && m_wishSpot.transform.position.x < x_right) &&
            (m_wishSpot.transform.position.y > y_bottom && m_wishSpot.transform.position.y < y_top)) {

            //Permantently Put it Up
            UtilityLib.SafeSetActive(m_wishSpot, false);

            UtilityLib.SafeSetActive(m_tree.GetChild(m_senpaiIndex), true);

            UtilityLib.SafeSetActive(m_treeStars, true);
            UtilityLib.SafeSetActive(m_dragText.transform, false);

            if (m_finger.gameObject.activeSelf) {
                UtilityLib.SafeSetActive(m_finger, false);
            }
            // Moving to NOTE_LOCK stops drag handling, so the note can no longer be moved.
            m_state = State.NOTE_LOCK;
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.TGCoinAward);
        }
    }

    /// <summary>
    /// Runs in NOTE_LOCK. It waits for the tree stars to finish, then counts down
    /// m_screenDarkDelay. Then it replaces the spawned character with the unlocked costume prefab
    /// in the same pose setup, shows the unlock text, updates the header count and enables OK, and
    /// moves to UNLOCK_OUTFIT.
    /// </summary>
    private void _AnimateWish(float dt) {
        if (m_treeStars.gameObject.activeSelf) {
            return;
        }

        // Screen darken delay
        if (m_screenDarkDelay > 0) {
            m_screenDarkDelay -= dt;
        }
        else {
            // Removes the character placed by _SetSenpaiAndWish, the first child of m_senpaiSpot,
            // before the costume version is added.
            UtilityLib.SafeDestroy(m_senpaiSpot.transform.GetChild(0).gameObject);

            UtilityLib.SafeSetActive(m_senpaiSpot, true);

            PrefabID charPrefID = CharacterCostume.GetUnlockableTanabataOutfitPrefabID(m_senpaiIndex);
            GameObject charObj = ResourceLoader.GetResource(charPrefID);
            Character thisChar = CharacterManager.Instance.GetCharacterFromIndex(m_senpaiIndex);

            // Index 26 also gets its last head-gear graphic on the costume's head, and its unlock
            // text mentions headgear.
            if (m_senpaiIndex == 26)
            {
                Transform headTran = charObj.transform.FindChild("torso/head");
                if (headTran != null)
                {
                    SVGRenderer headRen = headTran.GetComponent<SVGRenderer>();
                    if (headRen != null)
                    {
                        headRen.vectorGraphics = ResourceLoader.GetResource(thisChar.CharacterHeadGearList[thisChar.CharacterHeadGearList.Count - 1][0]);
                    }
                }
            }

            charObj.transform.parent = m_senpaiSpot;
            charObj.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
            charObj.transform.localPosition = new Vector3(0f, 120f, 1f);
            charObj.GetComponent<Animator>().speed = 0;
            
            _FixSenpaiLayering(charObj);

            SoundManager.Instance.PlaySFX(SoundManager.SfxID.TGGemAward);

            UtilityLib.SafeSetActive(m_cover, true);
            UtilityLib.SafeSetActive(m_unlockText.gameObject, true);

            if (m_senpaiIndex == 26)
            {
                m_unlockText.text =
                "You unlocked " +
                thisChar.CharacterName +
                "'s\nStar Festival\u200B outfit and headgear!";
            }
            else
            {
                m_unlockText.text =
                    "You unlocked " +
                    thisChar.CharacterName +
                    "'s\nStar Festival outfit!";
            }
            
            // Show Header
            UtilityLib.SafeSetActive(m_header, true);
            // The displayed count is bumped locally. The saved state is only written when OK is
            // pressed.
            m_wishesCount++;
            m_collectedCount.text = m_wishesCount.ToString() + "/28";

            // Show OK Button
            UtilityLib.SafeSetActive(m_okButton, true);
            m_okBtn.IsEnabled = true;

            // Show sparkles
            UtilityLib.SafeSetActive(m_starsSparkle, true);
            SpriteRenderer[] starSparkles = m_starsSparkle.GetComponentsInChildren<SpriteRenderer>();
            if (starSparkles != null) {
                foreach (SpriteRenderer spr in starSparkles) {
                    // Each sparkle flickers with its own random value between 0.25 and 1, so they
                    // do not pulse in sync.
                    AnimationLib.FlickerColorAlpha(spr, UnityEngine.Random.Range(0.25f, 1f));
                }
            }

            m_state = State.UNLOCK_OUTFIT;
        }

    }

    /// <summary>
    /// Plays one burst: the root scales from m_explosionMin toward m_explosionMax over 0.5 seconds.
    /// At 0.25 seconds the scale is (1.25, 1.25, 1). At the end it is reset to the minimum scale
    /// and deactivated, which ends the burst until something activates the root again.
    /// </summary>
    private void _AnimateStars(float dt, Transform starsRoot) {
        if (starsRoot.gameObject.activeSelf) {
            m_explosionTimer += dt;
            starsRoot.localScale = Vector3.Lerp(m_explosionMin, m_explosionMax, m_explosionTimer / 0.5f);
            if (m_explosionTimer >= 0.5f) {
                m_explosionTimer = 0f;
                starsRoot.localScale = m_explosionMin;
                UtilityLib.SafeSetActive(starsRoot.gameObject, false);
            }
        }
    }

    /// <summary>
    /// Acts only in NOTE_INTRO. It hides the intro text, stars, header and character, and enlarges
    /// the note to full size at the centre before NOTE_REVEAL starts the text.
    /// </summary>
    private void _OnPressViewWish() {
        if (m_state == State.NOTE_INTRO) {
            UtilityLib.SafeSetActive(m_youAskedText.gameObject, false);

            UtilityLib.SafeSetActive(m_wishStars, false);
            m_wishStars.localScale = m_explosionMin;

            UtilityLib.SafeSetActive(m_wishSpot, true);
            m_wishSpot.transform.localScale = new Vector3(1f, 1f, 1f);
            m_wishSpot.transform.localPosition = new Vector3(0f, 0f, 1f);

            UtilityLib.SafeSetActive(m_viewButton, false);
            m_viewBtn.IsEnabled = false;

            UtilityLib.SafeSetActive(m_senpaiSpot, false);
            UtilityLib.SafeSetActive(m_header, false);

            m_state = State.NOTE_REVEAL;
        }
    }

    /// <summary>
    /// Stores the state for m_senpaiIndex, then recounts the indices whose slot-0 state is above
    /// zero. At 28 or more, a star-festival CG scene opens as a child scene. Otherwise this scene
    /// exits, and the scene beneath it also exits when it came from the game scene.
    /// </summary>
    private void _OnPressOK() {
        if (DataManager.Instance != null) {
            DataManager.Instance.SetSpecialOutfitState(m_senpaiIndex, 1, 0);
        }
        if (SoundManager.Instance != null) {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }
        
        int wishesComplete = 0;
        for (int i = 0; i < DataManager.MAN_NUMBER; ++i)
        {
            if (DataManager.Instance.GetSpecialOutfitState(i, 0) > 0)
            {
                wishesComplete++;
            }
        }
        if (wishesComplete >= 28)
        {
            SceneManager.Instance.SetCurrentSceneChild<PanningCGScene>(new object[] { PanningCGScene.BIGCGTYPE.StarFestival });
        }
        else
        {
            // The second exit also closes the scene this one was opened from, when the flag says
            // that was the game scene.
            SceneManager.Instance.ExitCurrentScene();
            if (b_isFromGameScene)
            {
                SceneManager.Instance.ExitCurrentScene();
            }
        }
    }

    /// <summary>
    /// Acts only in NOTE_REVEAL. It hides the cover and wish text, shows the tree and drag hint,
    /// and sets the note to 0.75 scale, 250 units left of centre, ready to be dragged.
    /// </summary>
    private void _OnPressNext() {
        if (m_state == State.NOTE_REVEAL) {
            m_state = State.NOTE_DRAG;

            UtilityLib.SafeSetActive(m_nextButton, false);
            m_nextBtn.IsEnabled = false;

            UtilityLib.SafeSetActive(m_cover, false);
            UtilityLib.SafeSetActive(m_wishText.gameObject, false);
            UtilityLib.SafeSetActive(m_dragText.gameObject, true);

            UtilityLib.SafeSetActive(m_tree, true);
            m_wishSpot.transform.localScale = new Vector3(0.75f, 0.75f, 1f);
            m_wishSpot.transform.localPosition = new Vector3(-250f, 0f, 1f);
        }
    }

    /// <summary>
    /// Leaves without saving, so a wish abandoned here is not recorded. It uses the same one- or
    /// two-scene exit as OK.
    /// </summary>
    private void _OnPressBack() {
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
        }
        SceneManager.Instance.ExitCurrentScene();
        if (b_isFromGameScene)
        {
            SceneManager.Instance.ExitCurrentScene();
        }

    }
}
