/*
 * Runs a timed drag-and-deliver minigame in one of two skins that share one flow. _InitializeScene
 * loads the skin's prefab and art, builds a pool of characters under STORAGE and seats three
 * customers. _UpdateScene then steps a state machine each frame, from Intro to Game to Ending to
 * Result. During Game, hovering a drink button spawns a draggable drink, and releasing it over a
 * customer column scores or penalises through the _Check*Drink methods while each column recycles
 * its customer. Result counts up and saves tickets and the high score, then offers replay through
 * _OnPressReset or an exit. The shared clock m_timer loses PENALTY_AMOUNT seconds for every wrong
 * or expired order.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

/// <summary>
/// A Scene whose static Instance is assigned at the end of _InitializeScene. All gameplay state
/// lives in instance fields that _UpdateScene, the input handler and the button callbacks read and
/// write.
/// </summary>
public class FrappeMinigameScene : Scene 
{
    /// <summary>
    /// Chosen by the first _InitializeScene parameter. Frappe uses the drink request and drink art
    /// with the m_frappeIndices characters. Stage uses the colour request and art assets with the
    /// m_stageIndices characters.
    /// </summary>
    public enum GameSkin
    {
        Frappe,
        Stage
    }
    /// <summary>
    /// m_state starts at Size, which has no case in _UpdateScene's switch, so nothing updates until
    /// _InitializeScene sets Intro.
    /// </summary>
    public enum State
    {
        Intro,
        Game,
        Ending,
        Result,
        Size
    }
    /// <summary>
    /// Values index m_requestArray and are what m_drinkFlavor and m_senpaiRequest_* hold.
    /// m_deliverArray uses a different order: slot 0 is Matcha, slot 1 is Strawberry and slot 2 is
    /// Coffee.
    /// </summary>
    private enum Flavors
    {
        Coffee,
        Matcha,
        Strawberry
    }
    /// <summary>
    /// Used only as case labels in _SetSenpai*. Its values 0, 1 and 2 coincide with Coffee, Matcha
    /// and Strawberry, so a random request number doubles as a Flavors value.
    /// </summary>
    private enum PositionIndex
    {
        Left,
        Middle,
        Right
    }

    /// <summary>
    /// Stays null until _InitializeScene has run far enough to assign it.
    /// </summary>
    public static FrappeMinigameScene Instance
    {
        get{return m_instance;}
    }

    /// <summary>
    /// Nothing to queue here; readiness is left entirely to ResourceLoader's shared finished flag.
    /// </summary>
    public override void LoadResources () {

    }
    public override bool HasLoadedResources () {
        return ResourceLoader.HasFinishedLoading;
    }
    /// <summary>
    /// Starts the black fade-out transition on every call. It reports readiness only after
    /// _InitializeScene has set both m_instance and m_rootObj, so a missing prefab keeps this
    /// returning false.
    /// </summary>
    protected override bool _HasInitializeScene () 
	{
        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
        if(m_instance != null && m_rootObj != null)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// param[0] must be a GameSkin. With no parameters the method returns at once, leaving
    /// m_instance null and m_state at Size, so the scene never reports ready and never updates.
    /// </summary>
    protected override void _InitializeScene (params object[] param) {
        if(param.Length < 1)
        {
            return;
        }
        m_gameSkin = (GameSkin)param[0];
        // One slot per flavor. Both arrays are filled before the drink buttons use the delivery
        // art as their pressed sprites further down.
        m_requestArray = new SVGImporter.SVGAsset[3];
        m_deliverArray = new SVGImporter.SVGAsset[3];
        if(m_gameSkin == GameSkin.Frappe)
        {
            if(m_requestArray != null)
            {
                // Request art is stored by Flavors index, so _SetSenpai* can look it up straight
                // from a random request number.
                m_requestArray[(int)Flavors.Coffee] = ResourceLoader.GetResource(SVGAssetID.Request_Coffee);
                m_requestArray[(int)Flavors.Matcha] = ResourceLoader.GetResource(SVGAssetID.Request_Matcha);
                m_requestArray[(int)Flavors.Strawberry] = ResourceLoader.GetResource(SVGAssetID.Request_Strawberry);
            }
            if(m_deliverArray != null)
            {
                // Delivery art follows the on-screen button order rather than Flavors: the left
                // button shows slot 0 and maps to Matcha in _OnOverLeft, the middle shows slot 1
                // for Strawberry and the right shows slot 2 for Coffee.
                m_deliverArray[0] = ResourceLoader.GetResource(SVGAssetID.Frappe_Matcha);
                m_deliverArray[1] = ResourceLoader.GetResource(SVGAssetID.Frappe_Strawberry);
                m_deliverArray[2] = ResourceLoader.GetResource(SVGAssetID.Frappe_Coffee);
            }
        }
        else if(m_gameSkin == GameSkin.Stage)
        {
            if(m_requestArray != null)
            {
                // The Stage skin reuses the flavor slots as colours: the Coffee slot is red,
                // Matcha is blue and Strawberry is yellow. These line up with delivery slots 2
                // (red), 0 (blue) and 1 (yellow), so a red request is met by the right-hand
                // button.
                m_requestArray[(int)Flavors.Coffee] = ResourceLoader.GetResource(SVGAssetID.Request_Red);
                m_requestArray[(int)Flavors.Matcha] = ResourceLoader.GetResource(SVGAssetID.Request_Blue);
                m_requestArray[(int)Flavors.Strawberry] = ResourceLoader.GetResource(SVGAssetID.Request_Yellow);
            }
            if(m_deliverArray != null)
            {
                m_deliverArray[0] = ResourceLoader.GetResource(SVGAssetID.Art_Blue);
                m_deliverArray[1] = ResourceLoader.GetResource(SVGAssetID.Art_Yellow);
                m_deliverArray[2] = ResourceLoader.GetResource(SVGAssetID.Art_Red);
            }
        }
        // Any skin other than Frappe falls through to the Stage prefab.
        if(m_gameSkin == GameSkin.Frappe)
        {
            m_rootObj = ResourceLoader.GetResource(PrefabID.FrappeGame);
        }
        else
        {
            m_rootObj = ResourceLoader.GetResource(PrefabID.StageGame);
        }
        // Every lookup below assumes the prefab's fixed child paths. If the root is missing the
        // whole block is skipped, but m_instance is still set after it.
        if(m_rootObj != null)
        {
            // The full-screen backdrops are given a lossy scale equal to the screen size in
            // pixels, so they cover the screen on any resolution.
            UILib.AutoPositionOnScreen(m_rootObj);
            UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("bg"), new Vector3(Screen.width, Screen.height, 1));
            UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("cover"), new Vector3(Screen.width, Screen.height, 1));
            UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("instructionsCover"), new Vector3(Screen.width, Screen.height, 1));
            UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("classroom"), new Vector3(Screen.width, Screen.height, 1));
            UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("MIDDLE_CENTER/ticketRoot/bg"), new Vector3(Screen.width, Screen.height, 1));
            // The sparkle loop is set up now but is only switched on in Result, when the ticket
            // panel appears.
            m_sparkleAnim = m_rootObj.transform.FindChild("MIDDLE_CENTER/ticketRoot/base/ticketSparkles");
            AnimationLib.AddSparkleAnimations(m_sparkleAnim.gameObject, 0.5f, 1.0f);
            m_sparkleExplosion = m_rootObj.transform.FindChild("MIDDLE_CENTER/ticketRoot/base/ticketExplosion");
            m_ticketRoot = m_rootObj.transform.FindChild("MIDDLE_CENTER/ticketRoot");
            m_ticketsToAnimate = m_ticketRoot.transform.FindChild("base/tickets");
            m_ticketsToAnimate2 = m_ticketRoot.transform.FindChild("base/tickets2");
            m_ticketPile = m_ticketRoot.transform.FindChild("base/ticketPile");
            m_ticketTotal = m_ticketRoot.transform.FindChild("base/totalTickets/totalTicketsText").GetComponent<TextMeshPro>();
            // Every TextMeshPro found is also collected in m_tmpList.
            m_tmpList.Add(m_ticketTotal);
            m_ticketEarned = m_ticketRoot.transform.FindChild("base/ticketCount").GetComponent<TextMeshPro>();
            m_tmpList.Add(m_ticketEarned);
            m_score = m_ticketRoot.transform.FindChild("base/score").GetComponent<TextMeshPro>();
            m_tmpList.Add(m_score);
            m_highScore = m_ticketRoot.transform.FindChild("base/highScoreText").GetComponent<TextMeshPro>();
            m_tmpList.Add(m_highScore);
            // STORAGE is the character pool. Every body built below is parented here, and
            // _SetSenpai* draw random children out of it and later return them.
            m_storage = m_rootObj.transform.FindChild("STORAGE");
            if(m_gameSkin == GameSkin.Frappe)
            {
                // Picks an outfit and a head slot for each character index. Indices 1 and 8 take
                // Diko with the default head, 26 and 27 take TrainingJacket for both, 28 and 29
                // take LewderWear for both, and every other index takes RightStorm with the
                // default head. For example, index 27 gets the TrainingJacket outfit and the
                // TrainingJacket head.
                for(int i=0; i < m_frappeIndices.Length; ++i)
                {
                    int outfitIndex = (int)CharacterOutfitIndex.RightStorm;
                    if(m_frappeIndices[i] == 1 || m_frappeIndices[i] == 8)
                    {
                        outfitIndex = (int)CharacterOutfitIndex.Diko;
                    }
                    else if(m_frappeIndices[i] == 26 || m_frappeIndices[i] == 27)
                    {
                        outfitIndex = (int)CharacterOutfitIndex.TrainingJacket;
                    }
                    else if(m_frappeIndices[i] == 28 || m_frappeIndices[i] == 29)
                    {
                        outfitIndex = (int)CharacterOutfitIndex.LewderWear;
                    }
                    int headIndex = (int)CharacterHeadIndex.Default;
                    if(m_frappeIndices[i] == 26 || m_frappeIndices[i] == 27)
                    {
                        headIndex = (int)CharacterHeadIndex.TrainingJacket;
                    }
                    else if(m_frappeIndices[i] == 28 || m_frappeIndices[i] == 29)
                    {
                        headIndex = (int)CharacterHeadIndex.LewderWear;
                    }
                    // Reads the chosen outfit's PrefabID from the character's list, then gets the
                    // object for it from ResourceLoader.
                    PrefabID outfitID = CharacterManager.Instance.GetCharacterFromIndex(m_frappeIndices[i]).CharacterOutfitList[outfitIndex];
                    GameObject charObj = ResourceLoader.GetResource(outfitID);
                    // Parks the body in STORAGE at the shared customer scale, with z at 1 and its
                    // local x and y at 0.
                    charObj.transform.parent = m_storage;
                    charObj.transform.localScale = m_senpaiSize;
                    charObj.transform.localPosition = new Vector3(0f,0f,1f);
                    // An Animator speed of 0 freezes the body in a still pose.
                    charObj.GetComponent<Animator>().speed = 0f;
                    // Uses the first head-gear asset for the chosen head slot and puts it on the
                    // torso/head renderer.
                    SVGAssetID headID = CharacterManager.Instance.GetCharacterFromIndex(m_frappeIndices[i]).CharacterHeadGearList[headIndex][0];
                    charObj.transform.FindChild("torso/head").GetComponent<SVGImporter.SVGRenderer>().vectorGraphics = ResourceLoader.GetResource(headID);
                    // Moves the body's parts onto layer 5 with fixed sorting orders so the
                    // customer draws correctly over the scene UI.
                    _FixSenpaiLayering(charObj);
                }
            }
            else
            {
                // The loop bound reads m_frappeIndices.Length while the body reads m_stageIndices.
                // Both arrays hold 15 entries, so each stage index is visited once.
                for(int i=0; i < m_frappeIndices.Length; ++i)
                {
                    int outfitIndex = (int)CharacterOutfitIndex.RightStorm;
                    if(m_stageIndices[i] == 1 || m_stageIndices[i] == 8)
                    {
                        outfitIndex = (int)CharacterOutfitIndex.Diko;
                    }
                    else if(m_stageIndices[i] == 26 || m_stageIndices[i] == 27)
                    {
                        outfitIndex = (int)CharacterOutfitIndex.TrainingJacket;
                    }
                    else if(m_stageIndices[i] == 28 || m_stageIndices[i] == 29)
                    {
                        outfitIndex = (int)CharacterOutfitIndex.LewderWear;
                    }
                    int headIndex = (int)CharacterHeadIndex.Default;
                    if(m_stageIndices[i] == 26 || m_stageIndices[i] == 27)
                    {
                        headIndex = (int)CharacterHeadIndex.TrainingJacket;
                    }
                    else if(m_stageIndices[i] == 28 || m_stageIndices[i] == 29)
                    {
                        headIndex = (int)CharacterHeadIndex.LewderWear;
                    }
                    PrefabID outfitID = CharacterManager.Instance.GetCharacterFromIndex(m_stageIndices[i]).CharacterOutfitList[outfitIndex];
                    GameObject charObj = ResourceLoader.GetResource(outfitID);
                    charObj.transform.parent = m_storage;
                    charObj.transform.localScale = m_senpaiSize;
                    charObj.transform.localPosition = new Vector3(0f,0f,1f);
                    charObj.GetComponent<Animator>().speed = 0f;
                    SVGAssetID headID = CharacterManager.Instance.GetCharacterFromIndex(m_stageIndices[i]).CharacterHeadGearList[headIndex][0];
                    charObj.transform.FindChild("torso/head").GetComponent<SVGImporter.SVGRenderer>().vectorGraphics = ResourceLoader.GetResource(headID);
                    _FixSenpaiLayering(charObj);
                }
            }
            // The requirement and unlocked panels sit in the upper right; Result shows one or the
            // other.
            m_requirement = m_rootObj.transform.FindChild("UPPER_RIGHT/ticketRequirement");
            m_unlock = m_rootObj.transform.FindChild("UPPER_RIGHT/unlocked");
            m_senpaiSpot_l = m_rootObj.transform.FindChild("MIDDLE_CENTER/senpai_spot_l");
            m_senpaiSpot_m = m_rootObj.transform.FindChild("MIDDLE_CENTER/senpai_spot_m");
            m_senpaiSpot_r = m_rootObj.transform.FindChild("MIDDLE_CENTER/senpai_spot_r");
            m_request_l = m_rootObj.transform.FindChild("MIDDLE_CENTER/request_l");
            m_request_m = m_rootObj.transform.FindChild("MIDDLE_CENTER/request_m");
            m_request_r = m_rootObj.transform.FindChild("MIDDLE_CENTER/request_r");
            m_result_l = m_rootObj.transform.FindChild("MIDDLE_CENTER/result_l");
            m_result_m = m_rootObj.transform.FindChild("MIDDLE_CENTER/result_m");
            m_result_r = m_rootObj.transform.FindChild("MIDDLE_CENTER/result_r");
            // The drink sprite that follows the finger while dragging. Its visibility is the flag
            // that _UpdateInput checks.
            m_drinkToDeliver= m_rootObj.transform.FindChild("MIDDLE_CENTER/drink_to_deliver");
            m_instructionCover = m_rootObj.transform.FindChild("instructionsCover");
            m_instructions = m_rootObj.transform.FindChild("MIDDLE_CENTER/text_root/instructions");
            // The tap icon and the finger pose are toggled by the Intro blink timer.
            m_tap = m_instructions.transform.FindChild("tap_icon");
            m_finger = m_instructions.transform.FindChild("finger");
            m_timeLeft = m_rootObj.transform.FindChild("UPPER_CENTER/header/Timer/count_text").GetComponent<TextMeshPro>();
            m_tmpList.Add(m_timeLeft);
            m_hitCount = m_rootObj.transform.FindChild("UPPER_LEFT/Hits/count_text").GetComponent<TextMeshPro>();
            m_tmpList.Add(m_hitCount);
            
            // Each label found is registered in m_tmpList, and the fixed ones get their translated
            // text once, here.
            m_reachText = m_rootObj.transform.FindChild("UPPER_RIGHT/ticketRequirement/reach").GetComponent<TextMeshPro>();
            if(m_reachText != null)
            {
                m_tmpList.Add(m_reachText);
                m_reachText.text = Translator.Translate(Translator.WordType.EXTRA117);
            }
            m_ticketsToUnlockText = m_rootObj.transform.FindChild("UPPER_RIGHT/ticketRequirement/Hits/tickets").GetComponent<TextMeshPro>();
            if(m_ticketsToUnlockText != null)
            {
                m_tmpList.Add(m_ticketsToUnlockText);
            }
            m_toUnlockText = m_rootObj.transform.FindChild("UPPER_RIGHT/ticketRequirement/to unlock").GetComponent<TextMeshPro>();
            if(m_toUnlockText != null)
            {
                m_tmpList.Add(m_toUnlockText); 
            }
            m_youUnlockedText = m_rootObj.transform.FindChild("UPPER_RIGHT/unlocked/unlocked").GetComponent<TextMeshPro>();
            if(m_youUnlockedText != null)
            {
                m_tmpList.Add(m_youUnlockedText);
                m_youUnlockedText.text = Translator.Translate(Translator.WordType.EXTRA91);
            }
            m_prizeText = m_rootObj.transform.FindChild("UPPER_RIGHT/unlocked/prize").GetComponent<TextMeshPro>();
            if(m_prizeText != null)
            {
                m_tmpList.Add(m_prizeText);
            }
            m_instructionsText = m_rootObj.transform.FindChild("MIDDLE_CENTER/text_root/instructions").GetComponent<TextMeshPro>();
            if(m_instructionsText != null)
            {
                m_tmpList.Add(m_instructionsText);
                // The instruction and intro wording depend on the skin.
                if(m_gameSkin == GameSkin.Frappe)
                {
                    m_instructionsText.text = Translator.Translate(Translator.WordType.SCHOOLFEST5);
                }
                else
                {
                    m_instructionsText.text = Translator.Translate(Translator.WordType.SCHOOLFEST13);
                }
            }
            m_introText = m_rootObj.transform.FindChild("MIDDLE_CENTER/text_root/instructions/intro").GetComponent<TextMeshPro>();
            if(m_introText != null)
            {
                m_tmpList.Add(m_introText);
                if(m_gameSkin == GameSkin.Frappe)
                {
                    m_introText.text = Translator.Translate(Translator.WordType.SCHOOLFEST4);
                }
                else
                {
                    m_introText.text = Translator.Translate(Translator.WordType.SCHOOLFEST12);
                }
            }
            m_tapToContinueText = m_rootObj.transform.FindChild("MIDDLE_CENTER/text_root/instructions/tap").GetComponent<TextMeshPro>();
            if(m_tapToContinueText != null)
            {
                m_tmpList.Add(m_tapToContinueText);
                // The tap-to-continue hint is shown inside parentheses.
                m_tapToContinueText.text = "(" + Translator.Translate(Translator.WordType.SCHOOLFEST6) + ")";
            }
            m_scoreText = m_rootObj.transform.FindChild("MIDDLE_CENTER/ticketRoot/base/scoreLabel").GetComponent<TextMeshPro>();
            if(m_scoreText != null)
            {
                m_tmpList.Add(m_scoreText);
                m_scoreText.text = Translator.Translate(Translator.WordType.SCHOOLFEST8);
            }
            m_scoreText2 = m_rootObj.transform.FindChild("MIDDLE_CENTER/ticketRoot/base/scoreLabel/scoreLabel").GetComponent<TextMeshPro>();
            if(m_scoreText2 != null)
            {
                m_tmpList.Add(m_scoreText2);
                m_scoreText2.text = Translator.Translate(Translator.WordType.SCHOOLFEST8);
            }
            m_ticketsWonText = m_rootObj.transform.FindChild("MIDDLE_CENTER/ticketRoot/base/ticketsWon").GetComponent<TextMeshPro>();
            if(m_ticketsWonText != null)
            {
                m_tmpList.Add(m_ticketsWonText);
                m_ticketsWonText.text = Translator.Translate(Translator.WordType.SCHOOLFEST10);
            }
            m_replayButtonText = m_rootObj.transform.FindChild("MIDDLE_CENTER/ticketRoot/base/reset/text").GetComponent<TextMeshPro>();
            if(m_replayButtonText != null)
            {
                m_tmpList.Add(m_replayButtonText);
                m_replayButtonText.text = Translator.Translate(Translator.WordType.SCHOOLFEST11);
            }
            m_getPrizeButtonText = m_rootObj.transform.FindChild("MIDDLE_CENTER/ticketRoot/base/prize/text").GetComponent<TextMeshPro>();
            if(m_getPrizeButtonText != null)
            {
                m_tmpList.Add(m_getPrizeButtonText);
                m_getPrizeButtonText.text = Translator.Translate(Translator.WordType.EXTRA94);
            }
            m_timerRedBar = m_rootObj.transform.FindChild("UPPER_CENTER/header/TimerBar/red");
            m_timerYellowBar = m_rootObj.transform.FindChild("UPPER_CENTER/header/TimerBar/yellow");

            // The back, reset and prize buttons all swap to a pressed sprite while held.
            m_backButton = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
            PRIRORA.UI.UIButton backBtn = UILib.AddDefaultButton(m_backButton, _OnPressBack);
            backBtn.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BackButtonPress), null);
            
            m_resetButton = m_ticketRoot.transform.FindChild("base/reset");
            m_resetBtn = UILib.AddDefaultButton(m_resetButton, _OnPressReset);
            m_resetBtn.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress), null);

            m_prizeButton = m_ticketRoot.transform.FindChild("base/prize");
            m_prizeBtn = UILib.AddDefaultButton(m_prizeButton, _OnPressPrize);
            m_prizeBtn.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress), null);
            
            // The three end-of-round buttons start hidden and disabled. Result later reveals them,
            // and the end-of-round block in Result waits on the reset and prize buttons still
            // being inactive.
            UtilityLib.SafeSetActive(m_backButton.gameObject, false);
            UtilityLib.SafeSetActive(m_resetButton.gameObject, false);
            m_resetBtn.IsEnabled = false;
            UtilityLib.SafeSetActive(m_prizeButton.gameObject, false);
            m_prizeBtn.IsEnabled = false;

            // Dragging starts from the hover callbacks: each button's HoverOverDeleg sets the
            // flavor and shows the drag sprite. The press handler passed for all three is the
            // empty _OnPressLeftDrink.
            m_drink_l = UILib.AddDefaultButton(m_rootObj.transform.FindChild("MIDDLE_CENTER/drink_l"), _OnPressLeftDrink);
            // While pressed, each button swaps to its own delivery-art slot: 0, 1 and 2 from left
            // to right.
            m_drink_l.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, m_deliverArray[0], null);
            m_drink_l.HoverOverDeleg = _OnOverLeft;
            m_drink_m = UILib.AddDefaultButton(m_rootObj.transform.FindChild("MIDDLE_CENTER/drink_m"), _OnPressLeftDrink);
            m_drink_m.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, m_deliverArray[1], null);
            m_drink_m.HoverOverDeleg = _OnOverMiddle;
            m_drink_r = UILib.AddDefaultButton(m_rootObj.transform.FindChild("MIDDLE_CENTER/drink_r"), _OnPressLeftDrink);
            m_drink_r.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, m_deliverArray[2], null);
            m_drink_r.HoverOverDeleg = _OnOverRight;

            // Renderers are cached because their colour and graphics are swapped every frame or on
            // every delivery.
            m_drinkToDeliverSVG = m_drinkToDeliver.GetComponent<SVGImporter.SVGRenderer>();
            
            m_request_l_svg = m_request_l.GetComponent<SVGImporter.SVGRenderer>();
            m_request_m_svg = m_request_m.GetComponent<SVGImporter.SVGRenderer>();
            m_request_r_svg = m_request_r.GetComponent<SVGImporter.SVGRenderer>();
            m_result_l_svg = m_result_l.GetComponent<SVGImporter.SVGRenderer>();
            m_result_m_svg = m_result_m.GetComponent<SVGImporter.SVGRenderer>();
            m_result_r_svg = m_result_r.GetComponent<SVGImporter.SVGRenderer>();
            
            // Each customer spot holds a drink sprite, shown after any delivery, and a reaction
            // sprite, shown on a wrong or expired order.
            m_leftDrink = m_senpaiSpot_l.FindChild("drink");
            m_leftReaction = m_senpaiSpot_l.FindChild("reaction");
            m_middleDrink = m_senpaiSpot_m.FindChild("drink");
            m_middleReaction = m_senpaiSpot_m.FindChild("reaction");
            m_rightDrink = m_senpaiSpot_r.FindChild("drink");
            m_rightReaction = m_senpaiSpot_r.FindChild("reaction");
            
            m_leftDrinkSVG = m_leftDrink.GetComponent<SVGImporter.SVGRenderer>();
            m_middleDrinkSVG = m_middleDrink.GetComponent<SVGImporter.SVGRenderer>();
            m_rightDrinkSVG = m_rightDrink.GetComponent<SVGImporter.SVGRenderer>();

            // Four pile stages that rise one after another in Result as the counted tickets pass
            // 5, 10, 20 and 30.
            m_ticketPile1 = m_ticketPile.FindChild("1");
            m_ticketPile2 = m_ticketPile.FindChild("2");
            m_ticketPile3 = m_ticketPile.FindChild("3");
            m_ticketPile4 = m_ticketPile.FindChild("4");
            
            // Seats the first three customers. Each request bubble appears straight away only if
            // its spot already sits at the seated height of -50.
            _SetSenpaiL();
            _SetSenpaiM();
            _SetSenpaiR();
            
            // Enters Intro with the instruction overlay up; the first finished touch starts play.
            m_state = State.Intro;
            UtilityLib.SafeSetActive(m_instructionCover.gameObject, true);
            UtilityLib.SafeSetActive(m_instructions.gameObject, true);
        }
        m_instance = this;
        if(GameScene.Instance != null)
        {
            // Hides the main game's root while the minigame runs; _DisposeScene shows it again.
            GameScene.Instance.Root.SetActive(false);
        }
    }
    /// <summary>
    /// Each frame runs the switch for the current state. After the switch, a block that runs only
    /// in Game handles the bubble reset timers and the slide animation of each column. Because it
    /// checks m_state after the switch, the frame that moves to Ending skips that block.
    /// </summary>
    protected override void _UpdateScene (float dt) {
        switch(m_state)
        {
            case State.Intro:
            {
                // The tap icon blinks, visible for 0.5 s and hidden for 1 s, so one cycle takes
                // 1.5 s. m_tapTimer is shared by both phases and is zeroed on every flip.
                if(m_tap.gameObject.activeSelf)
                {
                    if(m_tapTimer < 0.5f)
                    {
                        m_tapTimer += dt;
                        if(m_tapTimer >= 0.5f)
                        {
                            UtilityLib.SafeSetActive(m_tap, false);
                            m_finger.localRotation = Quaternion.Euler(Vector3.zero);
                            m_tapTimer = 0f;
                        }
                    }
                }
                else
                {
                    if(m_tapTimer < 1f)
                    {
                        m_tapTimer += dt;
                        if(m_tapTimer >= 1f)
                        {
                            UtilityLib.SafeSetActive(m_tap, true);
                            // While the icon is shown, the finger tilts about z by GAME_TIME
                            // degrees, which is 30. It returns to 0 when the icon hides.
                            m_finger.localRotation = Quaternion.Euler(new Vector3(0f,0f,GAME_TIME));
                            m_tapTimer = 0f;
                        }
                    }
                }
                // Any touch that ends, anywhere on screen, leaves Intro. It hides the overlay and
                // starts the clock on the next frame.
                if(TapHandler.TouchCount > 0)
                {
                    TapHandler.Touch touch = TapHandler.GetTouch(0);
                    if(touch.phase == TouchPhase.Ended)
                    {
                        m_state = State.Game;
                        SoundManager.Instance.PlaySFX(SoundManager.SfxID.SaleCheck);
                        UtilityLib.SafeSetActive(m_instructionCover.gameObject, false);
                        UtilityLib.SafeSetActive(m_instructions.gameObject, false);
                    }
                }
            }break;
            case State.Game:
            {
                // The yellow bar's x scale is the remaining fraction times 0.89, so it is 0.89
                // when full; at 15 s left it is 0.445. Input is only read while time remains.
                if(m_timer > 0f)
                {
                    m_timer -= dt;
                    m_timerYellowBar.localScale = new Vector3(m_timer/GAME_TIME*.89f,1.05f,1);
                    // The red bar trails the yellow one. It falls 1 unit per second, plus
                    // PENALTY_AMOUNT per second while it is above the clock. After a 5 s penalty
                    // drops the clock from 20 to 15, the gap closes at 5 per second, so the red
                    // bar catches up in about 1 s.
                    m_timerRed -= dt;
                    if(m_timerRed > m_timer)
                    {
                        m_timerRed -= PENALTY_AMOUNT*dt;
                    }
                    m_timerRedBar.localScale = new Vector3(m_timerRed/GAME_TIME*.89f,1.05f,1);
                    _UpdateInput(dt);
                }
                else
                {
                    // When the clock runs out, the yellow bar empties and the state moves to
                    // Ending.
                    m_timerYellowBar.localScale = new Vector3(0f,1.05f,1);
                    m_state = State.Ending;
                }
                // Patience for the left column. The bubble tints from white to red over
                // m_senpaiTimeLimit (5 s), so after 2.5 s it is half red. The counter stops once
                // it reaches the limit, and it is zeroed again when a new customer arrives or a
                // drink is delivered.
                if(m_timeLimit_l < m_senpaiTimeLimit)
                {
                    m_timeLimit_l += dt;
                    Color col = Color.Lerp(Color.white, Color.red, m_timeLimit_l/m_senpaiTimeLimit);
                    m_request_l_svg.color = col;
                    // On expiry the column shows a red bubble, the X cue and the reaction, costs 5
                    // s of clock and starts the slide-out. The bubble reset timer restores white
                    // after RESET_DURATION.
                    if(m_timeLimit_l >= m_senpaiTimeLimit)
                    {
                        m_request_l_svg.color = Color.white;
                        m_request_l_svg.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.Bubble_Red);
                        m_result_l_svg.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.Cue_X);
                        UtilityLib.SafeSetActive(m_result_l, true);
                        UtilityLib.SafeSetActive(m_leftReaction.gameObject, true);
                        m_timer -= PENALTY_AMOUNT;
                        SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
                        m_cycleSenpai_l = true;
                        m_leftReset = RESET_DURATION;
                    }
                }
                // The middle column uses the same patience rules as the left.
                if(m_timeLimit_m < m_senpaiTimeLimit)
                {
                    m_timeLimit_m += dt;
                    Color col = Color.Lerp(Color.white, Color.red, m_timeLimit_m/m_senpaiTimeLimit);
                    m_request_m_svg.color = col;
                    if(m_timeLimit_m >= m_senpaiTimeLimit)
                    {
                        m_request_m_svg.color = Color.white;
                        m_request_m_svg.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.Bubble_Red);
                        m_result_m_svg.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.Cue_X);
                        UtilityLib.SafeSetActive(m_result_m, true);
                        UtilityLib.SafeSetActive(m_middleReaction.gameObject, true);
                        m_timer -= PENALTY_AMOUNT;
                        SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
                        m_cycleSenpai_m = true;
                        m_middleReset = RESET_DURATION;
                    }
                }
                // The right column uses the same patience rules as the left.
                if(m_timeLimit_r < m_senpaiTimeLimit)
                {
                    m_timeLimit_r += dt;
                    Color col = Color.Lerp(Color.white, Color.red, m_timeLimit_r/m_senpaiTimeLimit);
                    m_request_r_svg.color = col;
                    if(m_timeLimit_r >= m_senpaiTimeLimit)
                    {
                        m_request_r_svg.color = Color.white;
                        m_request_r_svg.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.Bubble_Red);
                        m_result_r_svg.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.Cue_X);
                        UtilityLib.SafeSetActive(m_result_r, true);
                        UtilityLib.SafeSetActive(m_rightReaction.gameObject, true);
                        m_timer -= PENALTY_AMOUNT;
                        SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
                        m_cycleSenpai_r = true;
                        m_rightReset = RESET_DURATION;
                    }
                }
            }break;
            // Ending hides all requests and drains the red bar at 5 units per second down to 0. It
            // then slides every spot down off screen and parks its character, one column at a time
            // per frame.
            case State.Ending:
            {
                UtilityLib.SafeSetActive(m_request_r.gameObject, false);
                UtilityLib.SafeSetActive(m_request_l.gameObject, false);
                UtilityLib.SafeSetActive(m_request_m.gameObject, false);
                if(m_timerRed > 0f)
                {
                    m_timerRed -= PENALTY_AMOUNT*dt;
                    if(m_timerRed < 0f)
                    {
                        m_timerRed = 0f;
                    }
                }
                m_timerRedBar.localScale = new Vector3(m_timerRed/GAME_TIME*.89f,1.05f,1);
                if(m_senpaiSpot_l.localPosition.y > -600f)
                {
                    // The sweep runs at 0.75 times normal speed, so the fraction m_senpaiTimer_l /
                    // 0.5 reaches 1 after about 0.67 s when starting from 0. The lerp always
                    // begins at -50, so a spot caught mid-cycle jumps to that path.
                    m_senpaiTimer_l += .75f*dt;
                    m_senpaiSpot_l.localPosition = new Vector3(m_senpaiSpot_l.localPosition.x, Mathf.Lerp(-50f, -600f, m_senpaiTimer_l/m_senpaiResetTimer), m_senpaiSpot_l.localPosition.z);
                    if(m_senpaiTimer_l >= m_senpaiResetTimer)
                    {
                        UtilityLib.SafeSetActive(m_leftDrink.gameObject, false);
                        m_cycleSenpai_l = false;
                        m_senpaiTimer_l = 0f;
                        m_senpai_l.parent = m_storage;
                        m_senpai_l.localPosition = new Vector3(0f,0f,1f);
                        m_senpai_l = null;
                    }
                }
                else if(m_senpai_l != null)
                {
                    m_senpai_l.parent = m_storage;
                    m_senpai_l.localPosition = new Vector3(0f,0f,1f);
                    m_senpai_l = null;
                }
                if(m_senpaiSpot_m.localPosition.y > -600f)
                {
                    m_senpaiTimer_m += .75f*dt;
                    m_senpaiSpot_m.localPosition = new Vector3(m_senpaiSpot_m.localPosition.x, Mathf.Lerp(-50f, -600f, m_senpaiTimer_m/m_senpaiResetTimer), m_senpaiSpot_m.localPosition.z);
                    if(m_senpaiTimer_m >= m_senpaiResetTimer)
                    {
                        UtilityLib.SafeSetActive(m_middleDrink.gameObject, false);
                        m_cycleSenpai_m = false;
                        m_senpaiTimer_m = 0f;
                        m_senpai_m.parent = m_storage;
                        m_senpai_m.localPosition = new Vector3(0f,0f,1f);
                        m_senpai_m = null;
                    }
                }
                else if(m_senpai_m != null)
                {
                    m_senpai_m.parent = m_storage;
                    m_senpai_m.localPosition = new Vector3(0f,0f,1f);
                    m_senpai_m = null;
                }
                if(m_senpaiSpot_r.localPosition.y > -600f)
                {
                    m_senpaiTimer_r += .75f*dt;
                    m_senpaiSpot_r.localPosition = new Vector3(m_senpaiSpot_r.localPosition.x, Mathf.Lerp(-50f, -600f, m_senpaiTimer_r/m_senpaiResetTimer), m_senpaiSpot_r.localPosition.z);
                    if(m_senpaiTimer_r >= m_senpaiResetTimer)
                    {
                        UtilityLib.SafeSetActive(m_rightDrink.gameObject, false);
                        m_cycleSenpai_r = false;
                        m_senpaiTimer_r = 0f;
                        m_senpai_r.parent = m_storage;
                        m_senpai_r.localPosition = new Vector3(0f,0f,1f);
                        m_senpai_r = null;
                    }
                }
                else if(m_senpai_r != null)
                {
                    m_senpai_r.parent = m_storage;
                    m_senpai_r.localPosition = new Vector3(0f,0f,1f);
                    m_senpai_r = null;
                }
                // Once all three characters are back in STORAGE, the cues and drink buttons are
                // hidden and the state moves to Result.
                if(m_senpai_l == null && m_senpai_m == null && m_senpai_r == null)
                {
                    UtilityLib.SafeSetActive(m_result_l.gameObject, false);
                    UtilityLib.SafeSetActive(m_result_m.gameObject, false);
                    UtilityLib.SafeSetActive(m_result_r.gameObject, false);
                    m_timerRedBar.localScale = new Vector3(0f,1.05f,1);
                    UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("MIDDLE_CENTER/drink_l"), false);
                    UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("MIDDLE_CENTER/drink_m"), false);
                    UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("MIDDLE_CENTER/drink_r"), false);
                    m_state = State.Result;
                }
            }break;
            case State.Result:
            {
                // Runs once, on Result's first frame, because the panel becomes active here. It
                // shows the saved ticket total before this round's hits are added.
                if(m_ticketRoot.gameObject.activeSelf == false)
                {
                    UtilityLib.SafeSetActive(m_ticketRoot.gameObject, true);
                    m_ticketTotal.text = DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.TICKET_COUNT).ToString();
                    m_score.text = m_hits.ToString();
                    // A stored high score above this round's hits is shown as it is. A tie or a
                    // better round writes m_hits: with a stored 12 and 12 hits, 12 is written
                    // again.
                    if(DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.MINI_HIGHSCORE_ONE) > m_hits)
                    {
                        m_highScore.text = Translator.Translate(Translator.WordType.SCHOOLFEST9) + ": " + DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.MINI_HIGHSCORE_ONE).ToString();
                    }
                    else
                    {
                        m_highScore.text = Translator.Translate(Translator.WordType.SCHOOLFEST9) + ": " + m_hits.ToString();
                        DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.MINI_HIGHSCORE_ONE, m_hits);
                    }
                    UtilityLib.SafeSetActive(m_sparkleAnim.gameObject, true);
                }
                // Counts up at 5 tickets per second and clamps to m_hits, so 17 hits take 3.4 s.
                // Meanwhile two ticket strips scroll down 500 units per second. Whenever one
                // passes -700, it is placed 550 above the other, so together they form an endless
                // fall.
                if(m_ticketsCounted < m_hits)
                {
                    m_ticketsCounted += 5*dt;
                    if(m_ticketsCounted > m_hits)
                    {
                        m_ticketsCounted = m_hits;
                    }
                    m_ticketEarned.text = ((int)m_ticketsCounted).ToString();
                    m_ticketsToAnimate.localPosition = new Vector3(m_ticketsToAnimate.localPosition.x, m_ticketsToAnimate.localPosition.y - 500*dt, m_ticketsToAnimate.localPosition.z);
                    if(m_ticketsToAnimate.localPosition.y < -700)
                    {
                        // Adds 500*dt here because the next line moves this strip down by the same
                        // amount, which leaves a net 550 above the other.
                        m_ticketsToAnimate2.localPosition = new Vector3(m_ticketsToAnimate2.localPosition.x, m_ticketsToAnimate.localPosition.y + 550 + 500*dt, m_ticketsToAnimate2.localPosition.z);
                    }
                    m_ticketsToAnimate2.localPosition = new Vector3(m_ticketsToAnimate2.localPosition.x, m_ticketsToAnimate2.localPosition.y - 500*dt, m_ticketsToAnimate2.localPosition.z);
                    if(m_ticketsToAnimate2.localPosition.y < -700)
                    {
                        m_ticketsToAnimate.localPosition = new Vector3(m_ticketsToAnimate.localPosition.x, m_ticketsToAnimate2.localPosition.y + 550, m_ticketsToAnimate.localPosition.z);
                    }
                }
                // Pile 4 appears above 30 counted tickets; GAME_TIME doubles as this threshold.
                // Each pile lerps from -600 up to -175 over 0.25 s. The lerp holds at -175, which
                // stays below 0, so the branch keeps running. A skip tap sets y to 0, which ends
                // it.
                if(m_ticketsCounted > GAME_TIME)
                {
                    if(m_ticketPile4.localPosition.y < 0f)
                    {
                        m_ticketRise4 += dt;
                        UtilityLib.SafeSetActive(m_ticketPile4.gameObject, true);
                        m_ticketPile4.localPosition = new Vector3(m_ticketPile4.localPosition.x, Mathf.Lerp(-600f, -175f, m_ticketRise4/.25f), m_ticketPile4.localPosition.z);
                    }
                }
                if(m_ticketsCounted > 20f)
                {
                    if(m_ticketPile3.localPosition.y < 0f)
                    {
                        m_ticketRise3 += dt;
                        UtilityLib.SafeSetActive(m_ticketPile3.gameObject, true);
                        m_ticketPile3.localPosition = new Vector3(m_ticketPile3.localPosition.x, Mathf.Lerp(-600f, -175f, m_ticketRise3/.25f), m_ticketPile3.localPosition.z);
                    }
                }
                if(m_ticketsCounted > 10f)
                {
                    if(m_ticketPile2.localPosition.y < 0f)
                    {
                        m_ticketRise2 += dt;
                        UtilityLib.SafeSetActive(m_ticketPile2.gameObject, true);
                        m_ticketPile2.localPosition = new Vector3(m_ticketPile2.localPosition.x, Mathf.Lerp(-600f, -175f, m_ticketRise2/.25f), m_ticketPile2.localPosition.z);
                    }
                }
                if(m_ticketsCounted > 5f)
                {
                    if(m_ticketPile1.localPosition.y < 0f)
                    {
                        m_ticketRise1 += dt;
                        UtilityLib.SafeSetActive(m_ticketPile1.gameObject, true);
                        m_ticketPile1.localPosition = new Vector3(m_ticketPile1.localPosition.x, Mathf.Lerp(-600f, -175f, m_ticketRise1/.25f), m_ticketPile1.localPosition.z);
                    }
                }
                // A finished touch during Result skips the count-up to m_hits and snaps every pile
                // that qualifies straight to y 0.
                if(TapHandler.TouchCount > 0)
                {
                    TapHandler.Touch touch = TapHandler.GetTouch(0);
                    if(touch.phase == TouchPhase.Ended)
                    {
                        m_ticketsCounted = m_hits;
                        m_ticketEarned.text = ((int)m_ticketsCounted).ToString();
                        if(m_ticketsCounted > GAME_TIME)
                        {
                            UtilityLib.SafeSetActive(m_ticketPile4.gameObject, true);
                            m_ticketPile4.localPosition = new Vector3(m_ticketPile4.localPosition.x, 0f, m_ticketPile4.localPosition.z);
                        }
                        if(m_ticketsCounted > 20f)
                        {
                            UtilityLib.SafeSetActive(m_ticketPile3.gameObject, true);
                            m_ticketPile3.localPosition = new Vector3(m_ticketPile3.localPosition.x, 0f, m_ticketPile3.localPosition.z);
                        }
                        if(m_ticketsCounted > 10f)
                        {
                            UtilityLib.SafeSetActive(m_ticketPile2.gameObject, true);
                            m_ticketPile2.localPosition = new Vector3(m_ticketPile2.localPosition.x, 0f, m_ticketPile2.localPosition.z);
                        }
                        if(m_ticketsCounted > 5f)
                        {
                            UtilityLib.SafeSetActive(m_ticketPile1.gameObject, true);
                            m_ticketPile1.localPosition = new Vector3(m_ticketPile1.localPosition.x, 0f, m_ticketPile1.localPosition.z);
                        }
                    }
                }
                // Runs once, when the count-up ends. Every path through it activates the reset
                // button, which fails this guard on later frames.
                if(m_ticketsCounted >= m_hits && (m_resetButton.gameObject.activeSelf == false && m_prizeButton.gameObject.activeSelf == false))
                {
                    UtilityLib.SafeSetActive(m_sparkleAnim.gameObject, false);
                    UtilityLib.SafeSetActive(m_sparkleExplosion.gameObject, true);
                    // Adds this round's hits to the saved ticket total and shows the new total.
                    int totalCount = DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.TICKET_COUNT);
                    DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.TICKET_COUNT, totalCount+m_hits);
                    m_ticketTotal.text = DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.TICKET_COUNT).ToString();
                    
                    // prizeCount is one below the saved prize index and is clamped to -1, so
                    // prizeCount+1 indexes the next prize's requirement. A saved index of 0 gives
                    // -1 and reads entry 0; an index of 3 gives 2 and reads entry 3.
                    int prizeCount = DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.MINI_PRIZE_INDEX)-1;
                    if(prizeCount < -1)
                    {
                        prizeCount = -1;
                    }
                    // When the next prize is reached, the unlocked panel, the back button and the
                    // prize button are shown. For prizeCount 8 and above the unlocked panel is
                    // hidden again.
                    if(DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.TICKET_COUNT) >= PrizeScene.m_prizeRequirement[prizeCount+1])
                    {
                        UtilityLib.SafeSetActive(m_backButton.gameObject, true);
                        UtilityLib.SafeSetActive(m_unlock.gameObject, true);
                        UtilityLib.SafeSetActive(m_requirement.gameObject, false);
                        Debug.Log(prizeCount);
                        if(prizeCount >= 8)
                        {
                            UtilityLib.SafeSetActive(m_unlock.gameObject, false);
                        }
                        // The prize name counts down with prizeCount: -1 gives the 7th prize, 0
                        // the 6th, and so on to 5 and 6, which both give the 1st. Spanish appends
                        // "N° n" while other languages prefix an English ordinal. Values outside
                        // -1..6 leave the text unchanged.
                        if(Translator.APP_LANGUAGE == GameParam.Language.SPANISH)
                        {
                            switch(prizeCount)
                            {
                                case -1:
                                {
                                    m_prizeText.text = Translator.Translate(Translator.WordType.EXTRA90) + " N° 7";
                                }break;
                                case 0:
                                {
                                    m_prizeText.text = Translator.Translate(Translator.WordType.EXTRA90) + " N° 6";
                                }break;
                                case 1:
                                {
                                    m_prizeText.text = Translator.Translate(Translator.WordType.EXTRA90) + " N° 5";
                                }break;
                                case 2:
                                {
                                    m_prizeText.text = Translator.Translate(Translator.WordType.EXTRA90) + " N° 4";
                                }break;
                                case 3:
                                {
                                    m_prizeText.text = Translator.Translate(Translator.WordType.EXTRA90) + " N° 3";
                                }break;
                                case 4:
                                {
                                    m_prizeText.text = Translator.Translate(Translator.WordType.EXTRA90) + " N° 2";
                                }break;
                                case 5:
                                {
                                    m_prizeText.text = Translator.Translate(Translator.WordType.EXTRA90) + " N° 1";
                                }break;
                                case 6:
                                {
                                    m_prizeText.text = Translator.Translate(Translator.WordType.EXTRA90) + " N° 1";
                                }break;
                            }
                        }
                        else
                        {
                            switch(prizeCount)
                            {
                                case -1:
                                {
                                    m_prizeText.text = "7th " + Translator.Translate(Translator.WordType.EXTRA90);
                                }break;
                                case 0:
                                {
                                    m_prizeText.text = "6th " + Translator.Translate(Translator.WordType.EXTRA90);
                                }break;
                                case 1:
                                {
                                    m_prizeText.text = "5th " + Translator.Translate(Translator.WordType.EXTRA90);
                                }break;
                                case 2:
                                {
                                    m_prizeText.text = "4th " + Translator.Translate(Translator.WordType.EXTRA90);
                                }break;
                                case 3:
                                {
                                    m_prizeText.text = "3rd " + Translator.Translate(Translator.WordType.EXTRA90);
                                }break;
                                case 4:
                                {
                                    m_prizeText.text = "2nd " + Translator.Translate(Translator.WordType.EXTRA90);
                                }break;
                                case 5:
                                {
                                    m_prizeText.text = "1st " + Translator.Translate(Translator.WordType.EXTRA90);
                                }break;
                                case 6:
                                {
                                    m_prizeText.text = "1st " + Translator.Translate(Translator.WordType.EXTRA90);
                                }break;
                            }
                        }
                        // With both buttons showing, reset moves to x -175 so it sits beside the
                        // prize button.
                        UtilityLib.SafeSetActive(m_prizeButton.gameObject, true);
                        m_prizeBtn.IsEnabled = true;
                        UtilityLib.SafeSetActive(m_resetButton.gameObject, true);
                        m_resetButton.localPosition = new Vector3(-175f, m_resetButton.localPosition.y, m_resetButton.localPosition.z);
                        m_resetBtn.IsEnabled = true;
                    }
                    else
                    {
                        // Not enough tickets: the requirement panel shows the next prize's ticket
                        // total and only reset is offered, centred at x 0. A total above 999 uses
                        // the smaller font, so 1200 is drawn at size 250.
                        UtilityLib.SafeSetActive(m_backButton.gameObject, true);
                        UtilityLib.SafeSetActive(m_requirement.gameObject, true);
                        UtilityLib.SafeSetActive(m_unlock.gameObject, false);
                        m_ticketsToUnlockText.text = PrizeScene.m_prizeRequirement[prizeCount+1].ToString();
                        if(PrizeScene.m_prizeRequirement[prizeCount+1] > 999)
                        {
                            m_ticketsToUnlockText.fontSize = 250;
                        }
                        else
                        {
                            m_ticketsToUnlockText.fontSize = 300;
                        }
                        // Same countdown mapping as the unlocked text, with "to unlock" wording
                        // placed before the prize name.
                        if(Translator.APP_LANGUAGE == GameParam.Language.SPANISH)
                        {
                            switch(prizeCount)
                            {
                                case -1:
                                {
                                    m_toUnlockText.text = Translator.Translate(Translator.WordType.EXTRA118) + " N° 7";
                                }break;
                                case 0:
                                {
                                    m_toUnlockText.text = Translator.Translate(Translator.WordType.EXTRA118) + " N° 6";
                                }break;
                                case 1:
                                {
                                    m_toUnlockText.text = Translator.Translate(Translator.WordType.EXTRA118) + " N° 5";
                                }break;
                                case 2:
                                {
                                    m_toUnlockText.text = Translator.Translate(Translator.WordType.EXTRA118) + " N° 4";
                                }break;
                                case 3:
                                {
                                    m_toUnlockText.text = Translator.Translate(Translator.WordType.EXTRA118) + " N° 3";
                                }break;
                                case 4:
                                {
                                    m_toUnlockText.text = Translator.Translate(Translator.WordType.EXTRA118) + "N° 2";
                                }break;
                                case 5:
                                {
                                    m_toUnlockText.text = Translator.Translate(Translator.WordType.EXTRA118) + " N° 1";
                                }break;
                                case 6:
                                {
                                    m_toUnlockText.text = Translator.Translate(Translator.WordType.EXTRA118) + " N° 1";
                                }break;
                            }
                        }
                        else
                        {
                            switch(prizeCount)
                            {
                                case -1:
                                {
                                    m_toUnlockText.text = Translator.Translate(Translator.WordType.EXTRA118) + " 7th " + Translator.Translate(Translator.WordType.EXTRA90);
                                }break;
                                case 0:
                                {
                                    m_toUnlockText.text = Translator.Translate(Translator.WordType.EXTRA118) + " 6th " + Translator.Translate(Translator.WordType.EXTRA90);
                                }break;
                                case 1:
                                {
                                    m_toUnlockText.text = Translator.Translate(Translator.WordType.EXTRA118) + " 5th " + Translator.Translate(Translator.WordType.EXTRA90);
                                }break;
                                case 2:
                                {
                                    m_toUnlockText.text = Translator.Translate(Translator.WordType.EXTRA118) + " 4th " + Translator.Translate(Translator.WordType.EXTRA90);
                                }break;
                                case 3:
                                {
                                    m_toUnlockText.text = Translator.Translate(Translator.WordType.EXTRA118) + " 3rd " + Translator.Translate(Translator.WordType.EXTRA90);
                                }break;
                                case 4:
                                {
                                    m_toUnlockText.text = Translator.Translate(Translator.WordType.EXTRA118) + " 2nd " + Translator.Translate(Translator.WordType.EXTRA90);
                                }break;
                                case 5:
                                {
                                    m_toUnlockText.text = Translator.Translate(Translator.WordType.EXTRA118) + " 1st " + Translator.Translate(Translator.WordType.EXTRA90);
                                }break;
                                case 6:
                                {
                                    m_toUnlockText.text = Translator.Translate(Translator.WordType.EXTRA118) + " 1st " + Translator.Translate(Translator.WordType.EXTRA90);
                                }break;
                            }
                        }
                        UtilityLib.SafeSetActive(m_resetButton.gameObject, true);
                        m_resetButton.localPosition = new Vector3(0f, m_resetButton.localPosition.y, m_resetButton.localPosition.z);
                        m_resetBtn.IsEnabled = true;
                    }
                }
                // The burst grows from half scale to full over 0.5 s, then hides and zeroes its
                // timer.
                if(m_sparkleExplosion.gameObject.activeSelf)
                {
                    m_explosionAnim += dt;
                    m_sparkleExplosion.localScale = Vector3.Lerp(new Vector3(.5f,.5f,1), Vector3.one, m_explosionAnim/.5f);
                    if(m_explosionAnim >= .5f)
                    {   
                        m_explosionAnim = 0f;
                        UtilityLib.SafeSetActive(m_sparkleExplosion.gameObject, false);
                    }
                }
            }break;
        }
        // Game-only column logic runs after the switch. Each reset timer restores the white bubble
        // after RESET_DURATION (0.5 s) and hides that column's result cue and reaction.
        if(m_state == State.Game)
        {
            if(m_leftReset > 0f)
            {
                m_leftReset -= dt;
                if(m_leftReset <= 0)
                {
                    m_request_l.GetComponent<SVGImporter.SVGRenderer>().vectorGraphics = ResourceLoader.GetResource(SVGAssetID.Bubble_White);
                    UtilityLib.SafeSetActive(m_result_l, false);
                    UtilityLib.SafeSetActive(m_leftReaction.gameObject, false);
                }
            }
            if(m_rightReset > 0f)
            {
                m_rightReset -= dt;
                if(m_rightReset <= 0)
                {
                    m_request_r.GetComponent<SVGImporter.SVGRenderer>().vectorGraphics = ResourceLoader.GetResource(SVGAssetID.Bubble_White);
                    UtilityLib.SafeSetActive(m_result_r, false);
                    UtilityLib.SafeSetActive(m_rightReaction.gameObject, false);
                }
            }
            if(m_middleReset > 0f)
            {
                m_middleReset -= dt;
                if(m_middleReset <= 0)
                {
                    m_request_m.GetComponent<SVGImporter.SVGRenderer>().vectorGraphics = ResourceLoader.GetResource(SVGAssetID.Bubble_White);
                    UtilityLib.SafeSetActive(m_result_m, false);
                    UtilityLib.SafeSetActive(m_middleReaction.gameObject, false);
                }
            }
            // While cycling, the spot slides from -50 down to -400 over m_senpaiResetTimer (0.5
            // s). The old character then goes back to STORAGE and _SetSenpaiL seats a new one. Its
            // request stays hidden because the spot is not at -50.
            if(m_cycleSenpai_l)
            {
                if(m_senpaiSpot_l.localPosition.y > -400f)
                {
                    m_senpaiTimer_l += dt;
                    m_senpaiSpot_l.localPosition = new Vector3(m_senpaiSpot_l.localPosition.x, Mathf.Lerp(-50f, -400f, m_senpaiTimer_l/m_senpaiResetTimer), m_senpaiSpot_l.localPosition.z);
                    if(m_senpaiTimer_l >= m_senpaiResetTimer)
                    {
                        UtilityLib.SafeSetActive(m_leftDrink.gameObject, false);
                        m_cycleSenpai_l = false;
                        m_senpaiTimer_l = 0f;
                        m_senpai_l.parent = m_storage;
                        m_senpai_l.localPosition = new Vector3(0f,0f,1f);
                        m_senpai_l = null;
                        _SetSenpaiL();
                    }
                }
            }
            else 
            {
                // When not cycling and below the seat, the spot slides back up from -400 to -50.
                // On arrival it shows the request, plays Confirm and restarts patience. Because
                // the lerp stops exactly at -50, the branch stops too, and the seated-height check
                // in _SetSenpai* can match it.
                if(m_senpaiSpot_l.localPosition.y < -50f)
                {
                    m_senpaiTimer_l += dt;
                    m_senpaiSpot_l.localPosition = new Vector3(m_senpaiSpot_l.localPosition.x, Mathf.Lerp(-400f, -50f, m_senpaiTimer_l/m_senpaiResetTimer), m_senpaiSpot_l.localPosition.z);
                    if(m_senpaiTimer_l >= m_senpaiResetTimer)
                    {
                        UtilityLib.SafeSetActive(m_request_l, true);
                        SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
                        m_senpaiTimer_l = 0f;
                        m_timeLimit_l = 0f;
                    }
                }
            }
            // The middle column cycles the same way as the left.
            if(m_cycleSenpai_m)
            {
                if(m_senpaiSpot_m.localPosition.y > -400f)
                {
                    m_senpaiTimer_m += dt;
                    m_senpaiSpot_m.localPosition = new Vector3(m_senpaiSpot_m.localPosition.x, Mathf.Lerp(-50f, -400f, m_senpaiTimer_m/m_senpaiResetTimer), m_senpaiSpot_m.localPosition.z);
                    if(m_senpaiTimer_m >= m_senpaiResetTimer)
                    {
                        UtilityLib.SafeSetActive(m_middleDrink.gameObject, false);
                        m_cycleSenpai_m = false;
                        m_senpaiTimer_m = 0f;
                        m_senpai_m.parent = m_storage;
                        m_senpai_m.localPosition = new Vector3(0f,0f,1f);
                        m_senpai_m = null;
                        _SetSenpaiM();
                    }
                }
            }
            else 
            {
                if(m_senpaiSpot_m.localPosition.y < -50f)
                {
                    m_senpaiTimer_m += dt;
                    m_senpaiSpot_m.localPosition = new Vector3(m_senpaiSpot_m.localPosition.x, Mathf.Lerp(-400f, -50f, m_senpaiTimer_m/m_senpaiResetTimer), m_senpaiSpot_m.localPosition.z);
                    if(m_senpaiTimer_m >= m_senpaiResetTimer)
                    {
                        UtilityLib.SafeSetActive(m_request_m, true);
                        SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
                        m_senpaiTimer_m = 0f;
                        m_timeLimit_m = 0f;
                    }
                }
            }
            // The right column cycles the same way as the left.
            if(m_cycleSenpai_r)
            {
                if(m_senpaiSpot_r.localPosition.y > -400f)
                {
                    m_senpaiTimer_r += dt;
                    m_senpaiSpot_r.localPosition = new Vector3(m_senpaiSpot_r.localPosition.x, Mathf.Lerp(-50f, -400f, m_senpaiTimer_r/m_senpaiResetTimer), m_senpaiSpot_r.localPosition.z);
                    if(m_senpaiTimer_r >= m_senpaiResetTimer)
                    {
                        UtilityLib.SafeSetActive(m_rightDrink.gameObject, false);
                        m_cycleSenpai_r = false;
                        m_senpaiTimer_r = 0f;
                        m_senpai_r.parent = m_storage;
                        m_senpai_r.localPosition = new Vector3(0f,0f,1f);
                        m_senpai_r = null;
                        _SetSenpaiR();
                    }
                }
            }
            else 
            {
                if(m_senpaiSpot_r.localPosition.y < -50f)
                {
                    m_senpaiTimer_r += dt;
                    m_senpaiSpot_r.localPosition = new Vector3(m_senpaiSpot_r.localPosition.x, Mathf.Lerp(-400f, -50f, m_senpaiTimer_r/m_senpaiResetTimer), m_senpaiSpot_r.localPosition.z);
                    if(m_senpaiTimer_r >= m_senpaiResetTimer)
                    {
                        UtilityLib.SafeSetActive(m_request_r, true);
                        SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
                        m_senpaiTimer_r = 0f;
                        m_timeLimit_r = 0f;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Pausing and resuming do nothing; the game relies on dt alone.
    /// </summary>
    protected override void _PauseScene () {

    }
    protected override void _UnpauseScene () {

    }
    /// <summary>
    /// Shows the main game's root again, which _InitializeScene hid.
    /// </summary>
    protected override void _DisposeScene () 
	{
        if(GameScene.Instance != null)
        {
            GameScene.Instance.Root.SetActive(true);
        }
    }
    /// <summary>
    /// Works only while a hover callback has made the drag sprite visible. While the touch is down,
    /// the sprite follows it in world space with z pinned to 0.
    /// </summary>
    private void _UpdateInput(float dt)
    {
        if(m_drinkToDeliver.gameObject.activeSelf && TapHandler.TouchCount > 0)
        {
            m_touch = TapHandler.GetTouch(0);
            if(m_touch.phase == TouchPhase.Began || m_touch.phase == TouchPhase.Moved || m_touch.phase == TouchPhase.Stationary)
            {
                m_drinkToDeliver.transform.position = Camera.main.ScreenToWorldPoint(m_touch.position);
                m_drinkToDeliver.transform.position = new Vector3(m_drinkToDeliver.transform.position.x, m_drinkToDeliver.transform.position.y, 0);
            }
            // On release, the drop is hit-tested against viewport bands. Height must fall between
            // 0.43 and 0.65 of the screen. Width picks a column: below 0.34 is left, below 0.66 is
            // middle, the rest is right. A release at viewport (0.5, 0.5) serves the middle
            // column.
            if(m_touch.phase == TouchPhase.Ended)
            {
                UtilityLib.SafeSetActive(m_drinkToDeliver, false);
                if(m_drinkToDeliver.position.y < Camera.main.ViewportToWorldPoint(new Vector3(0,.65f,0)).y)
                {
                    if(m_drinkToDeliver.position.y > Camera.main.ViewportToWorldPoint(new Vector3(0,.43f,0)).y)
                    {
                        if(m_drinkToDeliver.position.x < Camera.main.ViewportToWorldPoint(new Vector3(.34f,0,0)).x)
                        {
                            // A column whose patience has run out refuses the drink. The
                            // correctness flag compares the dragged flavor with that customer's
                            // request.
                            if(m_timeLimit_l < m_senpaiTimeLimit)
                            {
                                _CheckLeftDrink((m_drinkFlavor == m_senpaiRequest_l), m_drinkFlavor);
                            }
                        }
                        else if(m_drinkToDeliver.position.x < Camera.main.ViewportToWorldPoint(new Vector3(.66f,0,0)).x)
                        {
                            if(m_timeLimit_m < m_senpaiTimeLimit)
                            {
                                _CheckMiddleDrink((m_drinkFlavor == m_senpaiRequest_m), m_drinkFlavor);
                            }
                        }
                        else
                        {
                            if(m_timeLimit_r < m_senpaiTimeLimit)
                            {
                                _CheckRightDrink((m_drinkFlavor == m_senpaiRequest_r), m_drinkFlavor);
                            }
                        }
                    }
                }
                // Parked far below the screen so the next drag starts away from any column.
                m_drinkToDeliver.transform.position = new Vector3(0,-1000f,0);
            }
        }
    }
    /// <summary>
    /// Random.Range with integer bounds excludes the upper bound, so any current child of STORAGE
    /// can be drawn. The request is 0, 1 or 2, the same values as Flavors, and is shown through the
    /// Flavors-indexed request art.
    /// </summary>
    private void _SetSenpaiL()
    {
        m_senpai_l = m_storage.GetChild(UnityEngine.Random.Range(0,m_storage.childCount));
        m_senpai_l.parent = m_senpaiSpot_l;
        m_senpai_l.localScale = m_senpaiSize;
        m_senpai_l.localPosition = new Vector3(0f,0f,1f);
        m_senpaiRequest_l = UnityEngine.Random.Range(0,3);
        SVGImporter.SVGAsset svg = null;
        switch(m_senpaiRequest_l)
        {
            case (int)PositionIndex.Left:
            {
                svg = m_requestArray[(int)Flavors.Coffee];
            }break;
            case (int)PositionIndex.Middle:
            {
                svg = m_requestArray[(int)Flavors.Matcha];
            }break;
            case (int)PositionIndex.Right:
            {
                svg = m_requestArray[(int)Flavors.Strawberry];
            }break;
        }
        m_request_l.transform.FindChild("flavor").GetComponent<SVGImporter.SVGRenderer>().vectorGraphics = svg;
        // The bubble appears only if the spot is already seated at -50, as at start or replay.
        // After a slide-out the slide-in shows it instead.
        if(m_senpaiSpot_l.localPosition.y == -50f)
        {
            UtilityLib.SafeSetActive(m_request_l.gameObject, true);
        }
        // The new customer never starts with a leftover reaction showing.
        UtilityLib.SafeSetActive(m_leftReaction.gameObject, false);
    }
    /// <summary>
    /// Same as _SetSenpaiL, for the middle spot.
    /// </summary>
    private void _SetSenpaiM()
    {
        m_senpai_m = m_storage.GetChild(UnityEngine.Random.Range(0,m_storage.childCount));
        m_senpai_m.parent = m_senpaiSpot_m;
        m_senpai_m.localScale = m_senpaiSize;
        m_senpai_m.localPosition = new Vector3(0f,0f,1f);
        m_senpaiRequest_m = UnityEngine.Random.Range(0,3);
        SVGImporter.SVGAsset svg = null;
        switch(m_senpaiRequest_m)
        {
            case (int)PositionIndex.Left:
            {
                svg = m_requestArray[(int)Flavors.Coffee];
            }break;
            case (int)PositionIndex.Middle:
            {
                svg = m_requestArray[(int)Flavors.Matcha];
            }break;
            case (int)PositionIndex.Right:
            {
                svg = m_requestArray[(int)Flavors.Strawberry];
            }break;
        }
        m_request_m.transform.FindChild("flavor").GetComponent<SVGImporter.SVGRenderer>().vectorGraphics = svg;
        if(m_senpaiSpot_m.localPosition.y == -50f)
        {
            UtilityLib.SafeSetActive(m_request_m.gameObject, true);
        }
        UtilityLib.SafeSetActive(m_middleReaction.gameObject, false);
    }
    /// <summary>
    /// Same as _SetSenpaiL, for the right spot.
    /// </summary>
    private void _SetSenpaiR()
    {
        m_senpai_r = m_storage.GetChild(UnityEngine.Random.Range(0,m_storage.childCount));
        m_senpai_r.parent = m_senpaiSpot_r;
        m_senpai_r.localScale = m_senpaiSize;
        m_senpai_r.localPosition = new Vector3(0f,0f,1f);
        m_senpaiRequest_r = UnityEngine.Random.Range(0,3);
        SVGImporter.SVGAsset svg = null;
        switch(m_senpaiRequest_r)
        {
            case (int)PositionIndex.Left:
            {
                svg = m_requestArray[(int)Flavors.Coffee];
            }break;
            case (int)PositionIndex.Middle:
            {
                svg = m_requestArray[(int)Flavors.Matcha];
            }break;
            case (int)PositionIndex.Right:
            {
                svg = m_requestArray[(int)Flavors.Strawberry];
            }break;
        }
        m_request_r.transform.FindChild("flavor").GetComponent<SVGImporter.SVGRenderer>().vectorGraphics = svg;
        if(m_senpaiSpot_r.localPosition.y == -50f)
        {
            UtilityLib.SafeSetActive(m_request_r.gameObject, true);
        }
        UtilityLib.SafeSetActive(m_rightReaction.gameObject, false);
    }
    /// <summary>
    /// Moves each body part that exists onto layer 5, Unity's built-in UI layer, with sorting
    /// orders from 845 to 852. The right shoulder, arm and hand draw in front at 850 to 852, with
    /// the head at 849 and the torso at 848. Left-side limbs and the legs fall behind at 845 to
    /// 847. Any part the rig lacks is skipped.
    /// </summary>
    private void _FixSenpaiLayering(GameObject charObj)
    {
        if(charObj == null)
        {
            return;
        }
        if(charObj.transform.FindChild("torso/head") != null)
        {
            charObj.transform.FindChild("torso").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 848;
            charObj.transform.FindChild("torso").gameObject.layer = 5;
        }
        if(charObj.transform.FindChild("torso/head") != null)
        {
            charObj.transform.FindChild("torso/head").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 849;
            charObj.transform.FindChild("torso/head").gameObject.layer = 5;
        }
        if(charObj.transform.FindChild("torso/rightShoulder") != null)
        {
            charObj.transform.FindChild("torso/rightShoulder").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 850;
            charObj.transform.FindChild("torso/rightShoulder").gameObject.layer = 5;
        }
        if(charObj.transform.FindChild("torso/rightShoulder/rightArm") != null)
        {
            charObj.transform.FindChild("torso/rightShoulder/rightArm").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 851;
            charObj.transform.FindChild("torso/rightShoulder/rightArm").gameObject.layer = 5;
        }
        if(charObj.transform.FindChild("torso/rightShoulder/rightArm/rightHand") != null)
        {
            charObj.transform.FindChild("torso/rightShoulder/rightArm/rightHand").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 852;
            charObj.transform.FindChild("torso/rightShoulder/rightArm/rightHand").gameObject.layer = 5;
        }
        if(charObj.transform.FindChild("torso/leftShoulder") != null)
        {
            charObj.transform.FindChild("torso/leftShoulder").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 847;
            charObj.transform.FindChild("torso/leftShoulder").gameObject.layer = 5;
        }
        if(charObj.transform.FindChild("torso/leftShoulder/leftArm") != null)
        {
            charObj.transform.FindChild("torso/leftShoulder/leftArm").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 846;
            charObj.transform.FindChild("torso/leftShoulder/leftArm").gameObject.layer = 5;
        }
        if(charObj.transform.FindChild("torso/leftShoulder/leftArm/leftHand") != null)
        {
            charObj.transform.FindChild("torso/leftShoulder/leftArm/leftHand").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 845;
            charObj.transform.FindChild("torso/leftShoulder/leftArm/leftHand").gameObject.layer = 5;
        }
        if(charObj.transform.FindChild("rightThigh") != null)
        {
            charObj.transform.FindChild("rightThigh").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 847;
            charObj.transform.FindChild("rightThigh").gameObject.layer = 5;
        }
        if(charObj.transform.FindChild("leftThigh") != null)
        {
            charObj.transform.FindChild("leftThigh").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 846;
            charObj.transform.FindChild("leftThigh").gameObject.layer = 5;
        }
        if(charObj.transform.FindChild("rightThigh/rightFoot") != null)
        {
            charObj.transform.FindChild("rightThigh/rightFoot").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 846;
            charObj.transform.FindChild("rightThigh/rightFoot").gameObject.layer = 5;
        }
        if(charObj.transform.FindChild("leftThigh/leftFoot") != null)
        {
            charObj.transform.FindChild("leftThigh/leftFoot").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 845;
            charObj.transform.FindChild("leftThigh/leftFoot").gameObject.layer = 5;
        }
        if(charObj.transform.FindChild("torso/cupid back") != null)
        {
            charObj.transform.FindChild("torso/cupid back").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 845;
            charObj.transform.FindChild("torso/cupid back").gameObject.layer = 5;
        }
        if(charObj.transform.FindChild("midThigh") != null)
        {
            charObj.transform.FindChild("midThigh").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 847;
            charObj.transform.FindChild("midThigh").gameObject.layer = 5;
        }
        if(charObj.transform.FindChild("midThigh/midLeg") != null)
        {
            charObj.transform.FindChild("midThigh/midLeg").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 846;
            charObj.transform.FindChild("midThigh/midLeg").gameObject.layer = 5;
        }
        if(charObj.transform.FindChild("midThigh/midLeg/rightFoot") != null)
        {
            charObj.transform.FindChild("midThigh/midLeg/rightFoot").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 845;
            charObj.transform.FindChild("midThigh/midLeg/rightFoot").gameObject.layer = 5; 
        }
        if(charObj.transform.FindChild("midThigh/midLeg/leftFoot") != null)
        {
            charObj.transform.FindChild("midThigh/midLeg/leftFoot").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 845;
            charObj.transform.FindChild("midThigh/midLeg/leftFoot").gameObject.layer = 5;
        }
        if(charObj.transform.FindChild("midThigh/midLeg/rightLeg") != null)
        {
            charObj.transform.FindChild("midThigh/midLeg/rightLeg").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 845;
            charObj.transform.FindChild("midThigh/midLeg/rightLeg").gameObject.layer = 5;
        }
        if(charObj.transform.FindChild("midThigh/midLeg/leftLeg") != null)
        {
            charObj.transform.FindChild("midThigh/midLeg/leftLeg").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 845;
            charObj.transform.FindChild("midThigh/midLeg/leftLeg").gameObject.layer = 5;
        }
    }
    /// <summary>
    /// Ignores the drop if the left request is not showing, for example while the customer is
    /// sliding away. Otherwise it zeroes patience before judging.
    /// </summary>
    private void _CheckLeftDrink(bool isCorrect, int flavor)
    {
        if(m_request_l.gameObject.activeSelf == false)
        {
            return;
        }
        m_timeLimit_l = 0f;
        // A correct drink shows a green bubble, the O cue and the drink in hand, hides the
        // request, adds one hit and plays Buy.
        if(isCorrect)
        {
            m_request_l_svg.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.Bubble_Green);
            m_result_l_svg.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.Cue_O);
            UtilityLib.SafeSetActive(m_result_l, true);
            UtilityLib.SafeSetActive(m_leftReaction.gameObject, false);
            // Maps the flavor to delivery art by button order: Coffee uses slot 2, Matcha slot 0
            // and Strawberry slot 1.
            switch(flavor)
            {
                case (int)Flavors.Coffee:
                {
                    m_leftDrinkSVG.vectorGraphics = m_deliverArray[2];
                }break;
                case (int)Flavors.Matcha:
                {
                    m_leftDrinkSVG.vectorGraphics = m_deliverArray[0];
                }break;
                case (int)Flavors.Strawberry:
                {
                    m_leftDrinkSVG.vectorGraphics = m_deliverArray[1];
                }break;
            }
            UtilityLib.SafeSetActive(m_leftDrink.gameObject, true);
            UtilityLib.SafeSetActive(m_request_l, false);
            m_hits += 1;
            m_hitCount.text = m_hits.ToString();
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Buy);
        }
        else
        {
            // A wrong drink shows a red bubble, the X cue, the drink in hand and the reaction,
            // costs 5 s of clock and plays Error.
            m_request_l_svg.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.Bubble_Red);
            m_result_l_svg.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.Cue_X);
            UtilityLib.SafeSetActive(m_result_l, true);
            switch(flavor)
            {
                case (int)Flavors.Coffee:
                {
                    m_leftDrinkSVG.vectorGraphics = m_deliverArray[2];
                }break;
                case (int)Flavors.Matcha:
                {
                    m_leftDrinkSVG.vectorGraphics = m_deliverArray[0];
                }break;
                case (int)Flavors.Strawberry:
                {
                    m_leftDrinkSVG.vectorGraphics = m_deliverArray[1];
                }break;
            }
            UtilityLib.SafeSetActive(m_leftDrink.gameObject, true);
            UtilityLib.SafeSetActive(m_leftReaction.gameObject, true);
            m_timer -= PENALTY_AMOUNT;
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Error);
        }
        // Either outcome starts the slide-out and the 0.5 s bubble reset.
        m_cycleSenpai_l = true;
        m_leftReset = RESET_DURATION;
    }
    /// <summary>
    /// Same rules as _CheckLeftDrink, for the middle column.
    /// </summary>
    private void _CheckMiddleDrink(bool isCorrect, int flavor)
    {
        if(m_request_m.gameObject.activeSelf == false)
        {
            return;
        }
        m_timeLimit_m = 0f;
        if(isCorrect)
        {
            m_request_m_svg.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.Bubble_Green);
            m_result_m_svg.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.Cue_O);
            UtilityLib.SafeSetActive(m_result_m, true);
            UtilityLib.SafeSetActive(m_middleReaction.gameObject, false);
            switch(flavor)
            {
                case (int)Flavors.Coffee:
                {
                    m_middleDrinkSVG.vectorGraphics = m_deliverArray[2];
                }break;
                case (int)Flavors.Matcha:
                {
                    m_middleDrinkSVG.vectorGraphics = m_deliverArray[0];
                }break;
                case (int)Flavors.Strawberry:
                {
                    m_middleDrinkSVG.vectorGraphics = m_deliverArray[1];
                }break;
            }
            UtilityLib.SafeSetActive(m_middleDrink.gameObject, true);
            UtilityLib.SafeSetActive(m_request_m, false);
            m_hits += 1;
            m_hitCount.text = m_hits.ToString();
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Buy);
        }
        else
        {
            m_request_m_svg.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.Bubble_Red);
            m_result_m_svg.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.Cue_X);
            UtilityLib.SafeSetActive(m_result_m, true);
            switch(flavor)
            {
                case (int)Flavors.Coffee:
                {
                    m_middleDrinkSVG.vectorGraphics = m_deliverArray[2];
                }break;
                case (int)Flavors.Matcha:
                {
                    m_middleDrinkSVG.vectorGraphics = m_deliverArray[0];
                }break;
                case (int)Flavors.Strawberry:
                {
                    m_middleDrinkSVG.vectorGraphics = m_deliverArray[1];
                }break;
            }
            UtilityLib.SafeSetActive(m_middleDrink.gameObject, true);
            UtilityLib.SafeSetActive(m_middleReaction.gameObject, true);
            m_timer -= PENALTY_AMOUNT;
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Error);
        }
        m_cycleSenpai_m = true;
        m_middleReset = RESET_DURATION;
    }
    /// <summary>
    /// Same rules as _CheckLeftDrink, for the right column.
    /// </summary>
    private void _CheckRightDrink(bool isCorrect, int flavor)
    {
        if(m_request_r.gameObject.activeSelf == false)
        {
            return;
        }
        m_timeLimit_r = 0f;
        if(isCorrect)
        {
            m_request_r_svg.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.Bubble_Green);
            m_result_r_svg.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.Cue_O);
            UtilityLib.SafeSetActive(m_result_r, true);
            UtilityLib.SafeSetActive(m_rightReaction.gameObject, false);
            switch(flavor)
            {
                case (int)Flavors.Coffee:
                {
                    m_rightDrinkSVG.vectorGraphics = m_deliverArray[2];
                }break;
                case (int)Flavors.Matcha:
                {
                    m_rightDrinkSVG.vectorGraphics = m_deliverArray[0];
                }break;
                case (int)Flavors.Strawberry:
                {
                    m_rightDrinkSVG.vectorGraphics = m_deliverArray[1];
                }break;
            }
            UtilityLib.SafeSetActive(m_rightDrink.gameObject, true);
            UtilityLib.SafeSetActive(m_request_r, false);
            m_hits += 1;
            m_hitCount.text = m_hits.ToString();
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Buy);
        }
        else
        {
            m_request_r_svg.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.Bubble_Red);
            m_result_r_svg.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.Cue_X);
            UtilityLib.SafeSetActive(m_result_r, true);
            switch(flavor)
            {
                case (int)Flavors.Coffee:
                {
                    m_rightDrinkSVG.vectorGraphics = m_deliverArray[2];
                }break;
                case (int)Flavors.Matcha:
                {
                    m_rightDrinkSVG.vectorGraphics = m_deliverArray[0];
                }break;
                case (int)Flavors.Strawberry:
                {
                    m_rightDrinkSVG.vectorGraphics = m_deliverArray[1];
                }break;
            }
            UtilityLib.SafeSetActive(m_rightDrink.gameObject, true);
            UtilityLib.SafeSetActive(m_rightReaction.gameObject, true);
            m_timer -= PENALTY_AMOUNT;
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Error);
        }
        m_cycleSenpai_r = true;
        m_rightReset = RESET_DURATION;
    }
    private void _OnPressLeftDrink()
    {
    }
    /// <summary>
    /// Hovering the left button shows delivery slot 0 as the drag sprite and marks the dragged
    /// flavor as Matcha.
    /// </summary>
    private void _OnOverLeft()
    {
        m_drinkToDeliverSVG.vectorGraphics = m_deliverArray[0];
        UtilityLib.SafeSetActive(m_drinkToDeliver.gameObject, true);
        m_drinkFlavor = (int)Flavors.Matcha;
    }
    private void _OnPressMiddleDrink()
    {
    }
    /// <summary>
    /// Hovering the middle button shows slot 1 and marks the flavor as Strawberry.
    /// </summary>
    private void _OnOverMiddle()
    {
        m_drinkToDeliverSVG.vectorGraphics = m_deliverArray[1];
        UtilityLib.SafeSetActive(m_drinkToDeliver.gameObject, true);
        m_drinkFlavor = (int)Flavors.Strawberry;
    }
    private void _OnPressRightDrink()
    {
    }
    /// <summary>
    /// Hovering the right button shows slot 2 and marks the flavor as Coffee.
    /// </summary>
    private void _OnOverRight()
    {
        m_drinkToDeliverSVG.vectorGraphics = m_deliverArray[2];
        UtilityLib.SafeSetActive(m_drinkToDeliver.gameObject, true);
        m_drinkFlavor = (int)Flavors.Coffee;
    }
    /// <summary>
    /// Replays the round by returning every round-scoped field to its state after initialisation,
    /// then entering Intro. Timers go back to 30 s and counts to zero. The result UI and buttons
    /// are hidden, and the drink buttons that Ending hid are shown again.
    /// </summary>
    private void _OnPressReset()
    {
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
        UtilityLib.SafeSetActive(m_prizeButton.gameObject, false);
        
        m_resetBtn.IsEnabled = false;
        m_prizeBtn.IsEnabled = false;
        // All three characters are returned to STORAGE before new ones are drawn, so they are back
        // in the pool for the draw.
        if(m_senpai_r != null)
        {
            m_senpai_r.parent = m_storage;
            m_senpai_r.localPosition = new Vector3(0f,0f,1f);
            m_senpai_r = null;
        }
        if(m_senpai_m != null)
        {
            m_senpai_m.parent = m_storage;
            m_senpai_m.localPosition = new Vector3(0f,0f,1f);
            m_senpai_m = null;
        }
        if(m_senpai_l != null)
        {
            m_senpai_l.parent = m_storage;
            m_senpai_l.localPosition = new Vector3(0f,0f,1f);
            m_senpai_l = null;
        }
        UtilityLib.SafeSetActive(m_drinkToDeliver.gameObject, false);
        UtilityLib.SafeSetActive(m_result_r.gameObject, false);
        UtilityLib.SafeSetActive(m_result_l.gameObject, false);
        UtilityLib.SafeSetActive(m_result_m.gameObject, false);
        UtilityLib.SafeSetActive(m_request_r.gameObject, false);
        UtilityLib.SafeSetActive(m_request_l.gameObject, false);
        UtilityLib.SafeSetActive(m_request_m.gameObject, false);
        UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("MIDDLE_CENTER/drink_l"), true);
        UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("MIDDLE_CENTER/drink_m"), true);
        UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("MIDDLE_CENTER/drink_r"), true);

        m_cycleSenpai_l = false;
        m_cycleSenpai_r = false;
        m_cycleSenpai_m = false;
        UtilityLib.SafeSetActive(m_middleDrink.gameObject, false);
        UtilityLib.SafeSetActive(m_middleReaction.gameObject, false);
        UtilityLib.SafeSetActive(m_leftDrink.gameObject, false);
        UtilityLib.SafeSetActive(m_leftReaction.gameObject, false);
        UtilityLib.SafeSetActive(m_rightDrink.gameObject, false);
        UtilityLib.SafeSetActive(m_rightReaction.gameObject, false);

        // Spots go back to the seated height before _SetSenpai* run. The requests hidden just
        // above then reappear at once for the new customers.
        m_senpaiSpot_l.localPosition = new Vector3(m_senpaiSpot_l.localPosition.x, -50f, m_senpaiSpot_l.localPosition.z);
        m_senpaiSpot_r.localPosition = new Vector3(m_senpaiSpot_r.localPosition.x, -50f, m_senpaiSpot_r.localPosition.z);
        m_senpaiSpot_m.localPosition = new Vector3(m_senpaiSpot_m.localPosition.x, -50f, m_senpaiSpot_m.localPosition.z);
        _SetSenpaiL();
        _SetSenpaiM();
        _SetSenpaiR();
        
        m_state = State.Intro;
        UtilityLib.SafeSetActive(m_instructionCover.gameObject, true);
        UtilityLib.SafeSetActive(m_instructions.gameObject, true);

        m_senpaiTimer_l = 0f;
        m_senpaiTimer_m = 0f;
        m_senpaiTimer_r = 0f;

        m_timeLimit_l = 0f;
        m_timeLimit_m = 0f;
        m_timeLimit_r = 0f;
        m_request_l_svg.color = Color.white;
        m_request_m_svg.color = Color.white;
        m_request_r_svg.color = Color.white;
        m_request_l.GetComponent<SVGImporter.SVGRenderer>().vectorGraphics = ResourceLoader.GetResource(SVGAssetID.Bubble_White);
        m_request_m.GetComponent<SVGImporter.SVGRenderer>().vectorGraphics = ResourceLoader.GetResource(SVGAssetID.Bubble_White);
        m_request_r.GetComponent<SVGImporter.SVGRenderer>().vectorGraphics = ResourceLoader.GetResource(SVGAssetID.Bubble_White);

        // The slide duration and patience limit are recomputed from the constants: 0.5 s and 30/6
        // = 5 s.
        m_senpaiResetTimer = RESET_DURATION;
        m_senpaiTimeLimit = GAME_TIME/6f;
        m_ticketRise1 = 0f;
        m_ticketRise2 = 0f;
        m_ticketRise3 = 0f;
        m_ticketRise4 = 0f;
        // Piles drop to -500; in Result they rise along the -600 to -175 lerp.
        m_ticketPile1.localPosition = new Vector3(m_ticketPile1.localPosition.x, -500f, m_ticketPile1.localPosition.z);
        m_ticketPile2.localPosition = new Vector3(m_ticketPile2.localPosition.x, -500f, m_ticketPile2.localPosition.z);
        m_ticketPile3.localPosition = new Vector3(m_ticketPile3.localPosition.x, -500f, m_ticketPile3.localPosition.z);
        m_ticketPile4.localPosition = new Vector3(m_ticketPile4.localPosition.x, -500f, m_ticketPile4.localPosition.z);
    }
    /// <summary>
    /// Leaves through SceneManager, like the back button but without the Cancel sound.
    /// </summary>
    private void _OnPressPrize()
    {
        SceneManager.Instance.ExitCurrentScene();
    }
    private void _OnPressBack()
    {
        if(SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
        }
        SceneManager.Instance.ExitCurrentScene();
    }
    /// <summary>
    /// Shared reference behind Instance; assigned in _InitializeScene.
    /// </summary>
    private static FrappeMinigameScene m_instance = null;
    private GameObject m_rootObj;

    private Transform m_storage;
    private Transform m_senpaiSpot_l;
    private Transform m_senpaiSpot_m;
    private Transform m_senpaiSpot_r;
    /// <summary>
    /// The character currently seated at each spot. It is null once parked back in STORAGE, and
    /// Ending waits for all three to be null.
    /// </summary>
    private Transform m_senpai_l;
    private Transform m_senpai_m;
    private Transform m_senpai_r;
    private Transform m_request_l;
    private Transform m_request_m;
    private Transform m_request_r;
    private Transform m_result_l;
    private Transform m_result_m;
    private Transform m_result_r;
    private Transform m_instructionCover;
    private Transform m_instructions;
    private Transform m_drinkToDeliver;
    private Transform m_timerYellowBar;
    private Transform m_timerRedBar;
    private Transform m_resetButton;
    private Transform m_backButton;
    private PRIRORA.UI.UIButton m_resetBtn;
    private Transform m_prizeButton;
    private PRIRORA.UI.UIButton m_prizeBtn;
    private PRIRORA.UI.UIButton m_drink_l;
    private PRIRORA.UI.UIButton m_drink_m;
    private PRIRORA.UI.UIButton m_drink_r;

    /// <summary>
    /// Correct deliveries this round; it is the score and also the tickets added to the saved
    /// total.
    /// </summary>
    private int m_hits;

    /// <summary>
    /// A float so the Result count-up can advance by 5*dt per frame.
    /// </summary>
    private float m_ticketsCounted;
    private Transform m_ticketRoot;
    private Transform m_ticketPile;
    private Transform m_ticketsToAnimate;
    private Transform m_ticketsToAnimate2;
    private Transform m_requirement;
    private Transform m_unlock;
    private Transform m_sparkleExplosion;
    private Transform m_sparkleAnim;

    private TMPro.TextMeshPro m_timeLeft;
    private TMPro.TextMeshPro m_hitCount;
    private TMPro.TextMeshPro m_ticketTotal;
    private TMPro.TextMeshPro m_ticketEarned;
    private TMPro.TextMeshPro m_score;
    private TMPro.TextMeshPro m_highScore;
    private TMPro.TextMeshPro m_reachText;
    private TMPro.TextMeshPro m_ticketsToUnlockText;
    private TMPro.TextMeshPro m_toUnlockText;
    private TMPro.TextMeshPro m_youUnlockedText;
    private TMPro.TextMeshPro m_prizeText;
    private TMPro.TextMeshPro m_instructionsText;
    private TMPro.TextMeshPro m_introText;
    private TMPro.TextMeshPro m_tapToContinueText;
    private TMPro.TextMeshPro m_scoreText;
    private TMPro.TextMeshPro m_scoreText2;
    private TMPro.TextMeshPro m_ticketsWonText;
    private TMPro.TextMeshPro m_replayButtonText;
    private TMPro.TextMeshPro m_getPrizeButtonText;
    private Transform m_tap;
    private Transform m_finger;
    /// <summary>
    /// Every TextMeshPro label found during initialisation.
    /// </summary>
    private List<TextMeshPro> m_tmpList = new List<TextMeshPro>();

    private GameSkin m_gameSkin;
    private SVGImporter.SVGAsset[] m_requestArray;
    private SVGImporter.SVGAsset[] m_deliverArray;
    private Transform m_ticketPile1;
    private Transform m_ticketPile2;
    private Transform m_ticketPile3;
    private Transform m_ticketPile4;
    private Transform m_leftDrink;
    private Transform m_leftReaction;
    private Transform m_rightDrink;
    private Transform m_rightReaction;
    private Transform m_middleDrink;
    private Transform m_middleReaction;
    private float m_senpaiTimer_l;
    private float m_senpaiTimer_m;
    private float m_senpaiTimer_r;
    private float m_ticketRise1;
    private float m_ticketRise2;
    private float m_ticketRise3;
    private float m_ticketRise4;
    private float m_explosionAnim;
    /// <summary>
    /// Shared by both phases of the Intro blink and zeroed at each flip.
    /// </summary>
    private float m_tapTimer;
    private SVGImporter.SVGRenderer m_request_l_svg;
    private SVGImporter.SVGRenderer m_request_m_svg;
    private SVGImporter.SVGRenderer m_request_r_svg;
    private SVGImporter.SVGRenderer m_result_l_svg;
    private SVGImporter.SVGRenderer m_result_m_svg;
    private SVGImporter.SVGRenderer m_result_r_svg;
    private SVGImporter.SVGRenderer m_leftDrinkSVG;
    private SVGImporter.SVGRenderer m_middleDrinkSVG;
    private SVGImporter.SVGRenderer m_rightDrinkSVG;
    /// <summary>
    /// Patience per column in seconds. Once it reaches m_senpaiTimeLimit the order has expired and
    /// drops to that column are refused.
    /// </summary>
    private float m_timeLimit_l;
    private float m_timeLimit_m;
    private float m_timeLimit_r;
    /// <summary>
    /// The main clock. Penalties subtract from it directly; m_timerRed is the red bar trailing
    /// behind it.
    /// </summary>
    private float m_timer = GAME_TIME;
    private float m_timerRed = GAME_TIME;
    /// <summary>
    /// True while a column is sliding its customer out, set by any delivery or expiry. False means
    /// the column slides in or stays seated.
    /// </summary>
    private bool m_cycleSenpai_l;
    private bool m_cycleSenpai_m;
    private bool m_cycleSenpai_r;
    private TapHandler.Touch m_touch;
    /// <summary>
    /// Each customer's requested flavor, 0 to 2 as in Flavors.
    /// </summary>
    private int m_senpaiRequest_l;
    private int m_senpaiRequest_m;
    private int m_senpaiRequest_r;
    /// <summary>
    /// Countdowns, in seconds, after which each bubble returns to white and its cue and reaction
    /// hide.
    /// </summary>
    private float m_leftReset;
    private float m_middleReset;
    private float m_rightReset;
    /// <summary>
    /// Size acts as "not started": _UpdateScene does nothing in it.
    /// </summary>
    private State m_state = State.Size;
    /// <summary>
    /// The flavor of the drink being dragged, set by the hover callbacks and compared at release.
    /// </summary>
    private int m_drinkFlavor;
    private SVGImporter.SVGRenderer m_drinkToDeliverSVG;
    /// <summary>
    /// CharacterManager indices for each skin's customer pool, 15 entries each; _InitializeScene
    /// builds one body per entry.
    /// </summary>
    private int[] m_frappeIndices = new int[]{0,1,2,4,5,6,9,12,13,14,16,17,18,19,20};
    private int[] m_stageIndices = new int[]{3,7,8,10,11,15,21,22,23,24,25,26,27,28,29};
    /// <summary>
    /// Duration in seconds of each slide, 0.5.
    /// </summary>
    private float m_senpaiResetTimer = RESET_DURATION;
    /// <summary>
    /// Patience per order, GAME_TIME/6 = 5 s.
    /// </summary>
    private float m_senpaiTimeLimit = GAME_TIME/6f;
    /// <summary>
    /// Scale given to each body in STORAGE and again when seated.
    /// </summary>
    private Vector3 m_senpaiSize = new Vector3(.6f,.6f,1f);

    /// <summary>
    /// The round lasts 30 s. GAME_TIME is also the 30-ticket threshold for pile 4 and the finger
    /// tilt in degrees.
    /// </summary>
    private const float GAME_TIME = 30f;
    /// <summary>
    /// Seconds taken off the clock for each wrong or expired order. It is also the per-second rate
    /// at which the red bar drains.
    /// </summary>
    private const float PENALTY_AMOUNT = 5f;
    /// <summary>
    /// Length in seconds of the bubble reset and the initial slide duration.
    /// </summary>
    private const float RESET_DURATION = .5f;
}
