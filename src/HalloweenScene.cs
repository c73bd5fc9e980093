/*
 * Runs a Halloween trick-or-treat screen for one character. The player picks trick or treat, fills
 * a five-step pumpkin meter, opens a pumpkin and gets either a new costume or, when that category
 * has none left to unlock, a duplicate that turns into coins or gems. _InitializeScene builds
 * everything from one prefab and caches its parts. Button delegates then drive the flow through
 * _OnTrickOrTreatCheck, _OnTrickOrTreat, _OnWaitTapToOpenPumpkin or the gem unlock path,
 * _OnAfterTreatOrTreat and _ShowPumpkinResult, each stage shown by toggling the first, second,
 * third and fourth child groups. The fields carry state between these steps, and lasting progress
 * is read and written through HalloweenData and DataManager.
 */
using UnityEngine;
using System.Collections.Generic;
using PRIRORA.UI;
using PRIRORA.Animation;
using PRIRORA.Security;

public class HalloweenScene : Scene
{
    /// <summary>
    /// Instantiated copy of the HalloweenRoot prefab. Every other transform field is found beneath
    /// it, and _HasInitializeScene reports success only once it is set.
    /// </summary>
    GameObject m_rootObj;

    /// <summary>
    /// Character index passed as the first scene parameter. It selects the character shown, its
    /// idle animation, the mouth placement in _AddSenpaiMouth and the name put into texts. It stays
    /// -1 until initialization reads the parameter.
    /// </summary>
    int m_charIndex = -1;

    /// <summary>
    /// Confirmation popup shown instead of the second stage when the chosen category already has
    /// all 16 costumes. Its OK button still plays the round, and Cancel leaves through the back
    /// handler.
    /// </summary>
    Transform m_noticePop;
    Transform m_noticeIconTreat;
    Transform m_noticeIconTrick;
    Transform m_noticeIconTreat2;
    Transform m_noticeIconTrick2;
    TMPro.TextMeshPro m_noticeText;
    TMPro.TextMeshPro m_noticeTitleText;
    TMPro.TextMeshPro m_noticeCancelTMP;
    TMPro.TextMeshPro m_noticeCancelTMP2;
    TMPro.TextMeshPro m_noticeOKTMP;
    TMPro.TextMeshPro m_noticeOKTMP2;

    /// <summary>
    /// Category of the current round, true for treat. It is set from the first-stage choice, and
    /// _OnInstantUnlockPumpkin may flip it to the other category when the chosen one is full. Later
    /// steps read it to pick the pumpkin art, the outfit lists and the CG.
    /// </summary>
    bool m_isActionTreat = false;
    /// <summary>
    /// True when this round filled the last meter step, that is when the stored pumpkin count read
    /// in _OnTrickOrTreat was 5. Together with the trick flag it decides whether the second-stage
    /// OK opens a pumpkin or leaves the scene.
    /// </summary>
    bool m_isTreatPumpkinUnlocked = false;
    bool m_isTrickPumpkinUnlocked = false;

    Transform m_firstStage;
    TMPro.TextMeshPro m_firstBotText;
    TMPro.TextMeshPro m_firstTrickText;
    TMPro.TextMeshPro m_firstTreatText;

    GameObject m_charObj;

    Transform m_secondStage;
    Transform m_secondOkBtnTrans;
    TMPro.TextMeshPro m_secondTopText;
    TMPro.TextMeshPro m_secondBotText;
    TMPro.TextMeshPro m_secondOkText;
    TMPro.TextMeshPro m_secondOkText2;
    Transform m_secondTreatTrans;
    Transform m_secondStarRoot;
    Transform m_secondTrickTrans;
    SVGImporter.SVGRenderer m_meanLookRend;
    SVGImporter.SVGRenderer[] m_ghostsRends;

    /// <summary>
    /// Meter fill sprite. Its local x scale is animated between entries of m_meterXScales, and its
    /// y scale stays at 75.
    /// </summary>
    Transform m_meterFill;
    Transform m_meterIconTrick;
    Transform m_meterIconTreat;
    Transform m_meterIconTrick2;
    Transform m_meterIconTreat2;
    /// <summary>
    /// Five star markers, found under the meter by the child names "0" to "4".
    /// </summary>
    Transform[] m_meterStars;
    /// <summary>
    /// X scale of the meter fill for each pumpkin count, indexed 0 to 6. A round that reads count n
    /// starts the bar at entry n and animates it to entry n+1, so for n = 3 the bar grows from
    /// 216.7 to 323.8. Entry 6 (555) is reached only when n = 5, the round that unlocks a pumpkin.
    /// </summary>
    private float[] m_meterXScales = new float[]{
        0f,
        59f,
        109f,
        216.7f,
        323.8f,
        431.4f,
        555f
    };

    /// <summary>
    /// Gates the tap-to-open check in _UpdateScene. It starts true, and _OnWaitTapToOpenPumpkin
    /// sets it true again before showing the third stage.
    /// </summary>
    bool m_thirdStageIntro = true;
    Transform m_thirdStage;
    Transform m_thirdTrickTrans;
    Transform m_trickTopTrans;
    Transform m_trickBotTrans;
    Transform m_trickGhostTrans;
    Transform m_thirdTreatTrans;
    Transform m_treatTopTrans;
    Transform m_treatBotTrans;
    SpriteRenderer m_shineRend;

    Transform m_fourthStage;
    TMPro.TextMeshPro m_fourthBotText;

    TMPro.TextMeshPro m_equipBtnText;
    TMPro.TextMeshPro m_equipBtnText2;
    TMPro.TextMeshPro m_nextBtnText;

    Transform m_webLine;
    Transform m_spiderPosTrans;
    Transform m_spiderTrans;

    /// <summary>
    /// Character indices whose costumes belong to the treat category. The trick list below has the
    /// same shape: each list holds 16 entries, no index appears in both, and together they cover 0
    /// to 31. The literal 16 used throughout as the "category full" count matches these sizes.
    /// </summary>
    List<int> m_treatOutfitSenpai = new List<int>() {
        3,
        4,
        6,
        2,
        28,
        29,
        1,
        22,
        12,
        27,
        19,
        11,
        8,
        0,
        18,
        20
    };

    List<int> m_trickOutfitSenpai = new List<int>() {
        23,
        24,
        17,
        30,
        9,
        16,
        15,
        31,
        26,
        13,
        21,
        10,
        25,
        7,
        5,
        14
    };

    /// <summary>
    /// Number of indices in each category already unlocked when the scene started. They are counted
    /// once in _InitializeScene and not updated after an unlock, so the result counters show the
    /// rewarded category's total plus one.
    /// </summary>
    int m_treatOutfitTotal = 0;
    int m_trickOutfitTotal = 0;

    /// <summary>
    /// Each category list split into locked and unlocked indices, built once at initialization. A
    /// new-costume result draws at random from the locked list, and a duplicate result draws from
    /// the unlocked list.
    /// </summary>
    List<int> m_treatLockedOutfits = new List<int>();
    List<int> m_treatUnlockedOutfits = new List<int>();
    List<int> m_trickLockedOutfits = new List<int>();
    List<int> m_trickUnlockedOutfits = new List<int>();

    GameObject m_treatHeader;
    GameObject m_trickHeader;
    GameObject m_duplicateHeader;
    TMPro.TextMeshPro m_headerTitleText;
    TMPro.TextMeshPro m_treatCounterText;
    TMPro.TextMeshPro m_trickCounterText;
    TMPro.TextMeshPro m_descriptionText;
    GameObject m_smoke;
    GameObject m_gemSet;
    TMPro.TextMeshPro m_gemText;
    GameObject m_coinSet;
    TMPro.TextMeshPro m_coinText;

    GameObject m_expressionExclamation;
    GameObject m_expressionDread;
    GameObject m_expressionHappy;
    GameObject m_expressionSweat;
    GameObject m_expressionScared;
    GameObject m_expressionMouth;

    Transform m_treatCandy;

    TMPro.TextMeshPro m_unlockTMP;
    TMPro.TextMeshPro m_unlockTMP2;
    Transform m_unlockButtonTrans;
    GameObject m_unlockTreat;
    GameObject m_unlockTrick;

    TMPro.TextMeshPro m_unlockGemsTMP;
    Transform m_unlockGemsButtonTrans;
    GameObject m_gemsObject;
    TMPro.TextMeshPro m_gemsTMP;
    GameObject m_coinsObject;
    TMPro.TextMeshPro m_coinsTMP;

    TMPro.TextMeshPro m_openPumpkinTMP;

    TMPro.TextMeshPro m_cgTMP;
    Transform m_cgButtonTrans;
    Transform m_nextButtonTrans;

    /// <summary>
    /// Meter fill colors. _OnTrickOrTreat applies purple for trick rounds and orange for treat
    /// rounds before the fill animates.
    /// </summary>
    Color m_purpleBar = new Color(0.6039216f, 0.44705883f, 0.8392157f);
    Color m_orangeBar = new Color(0.9529412f, 0.6039216f, 0.22352941f);

    public HalloweenScene() {}

    /// <summary>
    /// Builds the whole screen from the HalloweenRoot prefab and caches references for the later
    /// steps. With no parameters it returns at once and leaves m_rootObj null, so
    /// _HasInitializeScene reports failure. The order matters: the locked and unlocked lists must
    /// be filled before the second-stage block, which reads the totals to decide whether the unlock
    /// button is wired.
    /// </summary>
    protected override void _InitializeScene(params object[] param)
    {
        if (param == null || param.Length < 1)
        {
            return;
        }

        GameParam.WillCloseMenu = true;

        // The unboxing cast expects param[0] to be a boxed int; any other type throws here.
        m_charIndex = (int)param[0];

        // Splits the trick list using HalloweenData.IsCostumeUnlocked with the flag true; the
        // treat loop below passes false. For example, if 5 of the 16 trick indices are unlocked,
        // the total becomes 5, the unlocked list gets those 5 and the locked list gets the other
        // 11.
        m_trickOutfitTotal = 0;
        for (int i = 0; i < m_trickOutfitSenpai.Count; i++)
        {
            if (HalloweenData.IsCostumeUnlocked(m_trickOutfitSenpai[i], true))
            {
                m_trickOutfitTotal++;
                m_trickUnlockedOutfits.Add(m_trickOutfitSenpai[i]);
            }
            else
            {
                m_trickLockedOutfits.Add(m_trickOutfitSenpai[i]);
            }
        }

        m_treatOutfitTotal = 0;
        for (int i = 0; i < m_treatOutfitSenpai.Count; i++)
        {
            if (HalloweenData.IsCostumeUnlocked(m_treatOutfitSenpai[i], false))
            {
                m_treatOutfitTotal++;
                m_treatUnlockedOutfits.Add(m_treatOutfitSenpai[i]);
            }
            else
            {
                m_treatLockedOutfits.Add(m_treatOutfitSenpai[i]);
            }
        }

        // Loads the prefab, then replaces m_rootObj with its instance, scaled by the app's aspect
        // scale and parented under this scene's Root.
        m_rootObj = Resources.Load<GameObject>("Prefabs/HalloweenRoot");
        if (m_rootObj != null)
        {
            m_rootObj = UnityEngine.Object.Instantiate(m_rootObj) as GameObject;
            m_rootObj.transform.localScale = Main.Instance.AspectScale;
            m_rootObj.transform.parent = Root.transform;
        }
        UILib.AutoPositionOnScreen(m_rootObj);

        // Stretches the background to the screen size in pixels through its lossy (world) scale,
        // so it covers the screen whatever scale its parents have.
        Transform bg = m_rootObj.transform.FindChild("bg");
        UtilityLib.SetLossyScale(bg, new Vector3((float)Screen.width, (float)Screen.height, 1.0f));

        Transform backButtonTrans = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
        if (backButtonTrans != null)
        {
            // The back button goes through OnDeviceBackButtonPress, so it obeys the same input
            // lock as the device back key.
            UIButton backButton = UILib.AddDefaultButton(backButtonTrans, OnDeviceBackButtonPress, true);
            backButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BackButtonPress), null);
        }

        // The web line ping-pongs its local scale indefinitely. The spider is not a child of the
        // line, so _UpdateScene copies spiderPos's world position, which moves with the line, onto
        // the spider every frame.
        m_webLine = m_rootObj.transform.FindChild("UPPER_LEFT/web/webLine");
        m_spiderPosTrans = m_rootObj.transform.FindChild("UPPER_LEFT/web/webLine/spiderPos");
        m_spiderTrans = m_rootObj.transform.FindChild("UPPER_LEFT/web/spider");
        AnimationLib.PingPongLerpLocalScaleGameObject(m_webLine.gameObject, new Vector3(0.30f, 1.0f, 0.0f), 1.2f);

        Transform genericStage = m_rootObj.transform.FindChild("MIDDLE_CENTER");
        // Expression overlays that later steps toggle to show the character's reaction. Only the
        // mouth gets reparented, onto the character's head, in _AddSenpaiMouth.
        m_expressionExclamation = genericStage.FindChild("Expressions/exclamation").gameObject;
        m_expressionScared = genericStage.FindChild("Expressions/scared").gameObject;
        m_expressionHappy = genericStage.FindChild("Expressions/happy").gameObject;
        m_expressionDread = genericStage.FindChild("Expressions/dread").gameObject;
        m_expressionSweat = genericStage.FindChild("Expressions/sweat").gameObject;
        m_expressionMouth = genericStage.FindChild("Expressions/mouth").gameObject;

        // Loads the character prefab and nests it under a new "charroot" at the stage center at
        // half scale. The mouth is attached before the renderer pass below, so it moves with the
        // head.
        Character characterToAdd = CharacterManager.Instance.GetCharacterFromIndex(m_charIndex);
        PrefabID charPrefabID = characterToAdd.GetCharacterPrefabID();
        m_charObj = ResourceLoader.GetResource(charPrefabID, true);
        if (m_charObj != null)
        {
            GameObject charRoot = new GameObject("charroot");
            charRoot.transform.parent = genericStage;
            charRoot.transform.localPosition = Vector3.zero;
            charRoot.transform.localScale = Vector3.one;
            m_charObj.transform.parent = charRoot.transform;
            m_charObj.transform.localPosition = Vector3.zero;
            charRoot.transform.localScale = Vector3.one * 0.5f;
            _AddSenpaiMouth(m_charObj);

            // Raises each of the character's SVG renderers by 1000 in sorting order and moves it
            // to the UI layer, so the character draws above stage art with lower order.
            // _ShowPumpkinResult repeats the same pass for costume characters.
            SVGImporter.SVGRenderer[] SVG = m_charObj.GetComponentsInChildren<SVGImporter.SVGRenderer>();
            if (SVG != null)
            {
                int uiLayer = LayerMask.NameToLayer("UI");
                for (int i = 0; i < SVG.Length; i++)
                {
                    if (SVG[i] != null)
                    {
                        SVG[i].sortingOrder += 1000;
                        SVG[i].gameObject.layer = uiLayer;
                    }
                }
            }

            // Applies the face adjustments for the character's equipped costume, then starts the
            // idle animation that CharacterManager lists for this index.
            GameScenePrefabAdjustments.AdjustCharFaceByCostumeEquipped(m_charObj, m_charIndex);

            // Start Idle Anim
            Animator charAnim = m_charObj.GetComponent<Animator>();
            if (charAnim != null)
            {
                charAnim.Play(CharacterManager.m_characterIdleAnimation[m_charIndex]);
            }
        }

        // 1st Page
        SVGImporter.SVGAsset oblongButtonPress = ResourceLoader.GetResource(SVGAssetID.OblongButtonPress);
        // Pressed-state button art, shared by the buttons of every stage below.
        SVGImporter.SVGAsset blueButtonPress = ResourceLoader.GetResource(SVGAssetID.BlueButtonPress);
        SVGImporter.SVGAsset redButtonPress = ResourceLoader.GetResource(SVGAssetID.RedButtonPress);
        m_firstStage = genericStage.FindChild("first");
        if (m_firstStage != null)
        {
            UtilityLib.SafeSetActive(m_firstStage, true);

            Transform firstBot = m_firstStage.FindChild("bottomText");
            if (firstBot != null)
            {
                m_firstBotText = firstBot.GetComponent<TMPro.TextMeshPro>();
                // The bottom text fills "(name)" in one translation with the character's name,
                // then appends a second translation after a blank line.
                m_firstBotText.text = Translator.Translate(Translator.WordType.EXTRA233).Replace("(name)", CharacterManager.Instance.GetCharacterFromIndex(m_charIndex).CharacterName) + " " + "\n\n" + " " + Translator.Translate(Translator.WordType.EXTRA234);
            }

            // Label positions shared by both first-stage buttons. The label drops 5 units while
            // the pressed sprite shows and returns when hover ends. Buttons further down use the
            // same 10-to-5 shift at their own x.
            Vector3 offButtonPos = new Vector3(51.0f, 10.0f, 0.0f);
            Vector3 onButtonPos = new Vector3(51.0f, 5.0f, 0.0f);

            Transform trickBtn = m_firstStage.FindChild("trickBtn");
            if (trickBtn != null)
            {
                Transform trickText = trickBtn.FindChild("text");
                if (trickText != null)
                {
                    m_firstTrickText = trickText.GetComponent<TMPro.TextMeshPro>();
                    m_firstTrickText.text = Translator.Translate(Translator.WordType.EXTRA235);
                }

                // The trick button passes false and the treat button passes true.
                // _OnTrickOrTreatCheck stores the value in m_isActionTreat.
                UIButton trickButton = UILib.AddDefaultButton(trickBtn, delegate () {
                    _OnTrickOrTreatCheck(false);
                }, true);
                trickButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, oblongButtonPress, null);
                trickButton.HoverOffDeleg = delegate() {
                    trickText.localPosition = offButtonPos;
                };
                trickButton.HoverOverDeleg = delegate() {
                    trickText.localPosition = onButtonPos;
                };
            }

            Transform treatBtn = m_firstStage.FindChild("treatBtn");
            if (treatBtn != null)
            {
                Transform treatText = treatBtn.FindChild("text");
                if (treatText != null)
                {
                    m_firstTreatText = treatText.GetComponent<TMPro.TextMeshPro>();
                    m_firstTreatText.text = Translator.Translate(Translator.WordType.EXTRA236);
                }

                UIButton treatButton = UILib.AddDefaultButton(treatBtn, delegate () {
                    _OnTrickOrTreatCheck(true);
                }, true);
                treatButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, oblongButtonPress, null);
                treatButton.HoverOffDeleg = delegate() {
                    treatText.localPosition = offButtonPos;
                };
                treatButton.HoverOverDeleg = delegate() {
                    treatText.localPosition = onButtonPos;
                };
            }
        }

        // Notice popup parts. The title and text start empty and _OnTrickOrTreatCheck fills them;
        // the icons are switched on for the chosen category.
        m_noticePop = genericStage.FindChild("noticePop");
        if (m_noticePop != null)
        {
            m_noticeIconTreat = m_noticePop.FindChild("root/icon_treat");
            m_noticeIconTrick = m_noticePop.FindChild("root/icon_trick");
            m_noticeIconTreat2 = m_noticePop.FindChild("root/icon_treat2");
            m_noticeIconTrick2 = m_noticePop.FindChild("root/icon_trick2");

            Transform titleText = m_noticePop.FindChild("root/title");
            if (titleText != null)
            {
                m_noticeTitleText = titleText.GetComponent<TMPro.TextMeshPro>();
                UtilityLib.ChangeText(m_noticeTitleText, string.Empty);
            }

            Transform descText = m_noticePop.FindChild("root/textTMP");
            if (descText != null)
            {
                m_noticeText = descText.GetComponent<TMPro.TextMeshPro>();
                UtilityLib.ChangeText(m_noticeText, string.Empty);
            }

            Transform cancelBtn = m_noticePop.FindChild("root/cancel");
            if (cancelBtn != null)
            {
                Transform cancelText = cancelBtn.FindChild("text");
                if (cancelText != null)
                {
                    m_noticeCancelTMP = cancelText.GetComponent<TMPro.TextMeshPro>();
                    UtilityLib.ChangeText(m_noticeCancelTMP, Translator.Translate(Translator.WordType.CANCEL));

                    // Each label has a nested child also named "text" that receives the same
                    // string. Both are set so the two layers always match.
                    Transform cancelTextOutline = cancelText.FindChild("text");
                    if (cancelTextOutline != null)
                    {
                        m_noticeCancelTMP2 = cancelTextOutline.GetComponent<TMPro.TextMeshPro>();
                        UtilityLib.ChangeText(m_noticeCancelTMP2, Translator.Translate(Translator.WordType.CANCEL));
                    }
                }

                UIButton cancelButton = UILib.AddDefaultButton(cancelBtn, delegate () {
                    OnDeviceBackButtonPress();
                }, true);
                cancelButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, redButtonPress, null);
                cancelButton.HoverOffDeleg = delegate () {
                    cancelText.localPosition = new Vector3(0.0f, 10.0f, 0.0f);
                };
                cancelButton.HoverOverDeleg = delegate () {
                    cancelText.localPosition = new Vector3(0.0f, 5.0f, 0.0f);
                };
            }

            Transform okBtn = m_noticePop.FindChild("root/confirm");
            if (okBtn != null)
            {
                Transform okText = okBtn.FindChild("text");
                if (okText != null)
                {
                    m_noticeOKTMP = okText.GetComponent<TMPro.TextMeshPro>();
                    UtilityLib.ChangeText(m_noticeOKTMP, Translator.Translate(Translator.WordType.OK));

                    Transform okTextOutline = okText.FindChild("text");
                    if (okTextOutline != null)
                    {
                        m_noticeOKTMP2 = okTextOutline.GetComponent<TMPro.TextMeshPro>();
                        UtilityLib.ChangeText(m_noticeOKTMP2, Translator.Translate(Translator.WordType.OK));
                    }
                }

                // OK reads m_isActionTreat when pressed, so it continues the category chosen in
                // the first stage even though that category is full.
                UIButton okButton = UILib.AddDefaultButton(okBtn, delegate () {
                    _OnTrickOrTreat(m_isActionTreat);
                }, true);
                okButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, blueButtonPress, null);
                okButton.HoverOffDeleg = delegate () {
                    okText.localPosition = new Vector3(0.0f, 10.0f, 0.0f);
                };
                okButton.HoverOverDeleg = delegate () {
                    okText.localPosition = new Vector3(0.0f, 5.0f, 0.0f);
                };
            }
        }

        // 2nd Page
        m_secondStage = genericStage.FindChild("second");
        // Second stage: shows the meter, the candy or ghosts animation and the buttons to open or
        // instantly unlock a pumpkin.
        if (m_secondStage != null)
        {
            m_treatCandy = m_secondStage.FindChild("candy");

            Transform secondTop = m_secondStage.FindChild("topText");
            if (secondTop != null)
            {
                m_secondTopText = secondTop.GetComponent<TMPro.TextMeshPro>();
                UtilityLib.ChangeText(m_secondTopText, string.Empty);
            }

            Transform secondBot = m_secondStage.FindChild("bottomText");
            if (secondBot != null)
            {
                m_secondBotText = secondBot.GetComponent<TMPro.TextMeshPro>();
                UtilityLib.ChangeText(m_secondBotText, string.Empty);
            }

            // The second-stage OK moves on to the pumpkin, or leaves the scene when this round
            // unlocked no pumpkin (see _OnWaitTapToOpenPumpkin).
            m_secondOkBtnTrans = m_secondStage.FindChild("ok button");
            if (m_secondOkBtnTrans != null)
            {
                Transform okText = m_secondOkBtnTrans.FindChild("text");
                if (okText != null)
                {
                    m_secondOkText = okText.GetComponent<TMPro.TextMeshPro>();
                    UtilityLib.ChangeText(m_secondOkText, Translator.Translate(Translator.WordType.OK));

                    Transform secondOkTextOutline = okText.FindChild("text");
                    if (secondOkTextOutline != null)
                    {
                        m_secondOkText2 = secondOkTextOutline.GetComponent<TMPro.TextMeshPro>();
                        UtilityLib.ChangeText(m_secondOkText2, Translator.Translate(Translator.WordType.OK));
                    }
                }

                UIButton okButton = UILib.AddDefaultButton(m_secondOkBtnTrans, delegate () {
                    _OnWaitTapToOpenPumpkin();
                }, true);
                okButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, blueButtonPress, null);
                okButton.HoverOffDeleg = delegate () {
                    okText.localPosition = new Vector3(0.0f, 10.0f, 0.0f);
                };
                okButton.HoverOverDeleg = delegate () {
                    okText.localPosition = new Vector3(0.0f, 5.0f, 0.0f);
                };
            }

            m_unlockButtonTrans = m_secondStage.FindChild("unlock button");
            // The unlock button is wired only while at least one category still has locked
            // costumes. When both totals are 16 it is hidden and OK is moved to x = 0, so it sits
            // centered on its own.
            if (m_treatOutfitTotal < 16 || m_trickOutfitTotal < 16)
            {
                if (m_unlockButtonTrans != null)
                {
                    Transform unlockText = m_unlockButtonTrans.FindChild("text");
                    if (unlockText != null)
                    {
                        m_unlockTMP = unlockText.GetComponent<TMPro.TextMeshPro>();
                        m_unlockTMP.text = Translator.Translate(Translator.WordType.EXTRA256);

                        Transform unlockTextOutline = unlockText.FindChild("text");
                        if (unlockTextOutline != null)
                        {
                            m_unlockTMP2 = unlockTextOutline.GetComponent<TMPro.TextMeshPro>();
                            m_unlockTMP2.text = Translator.Translate(Translator.WordType.EXTRA256);
                        }
                    }

                    UIButton unlockButton = UILib.AddDefaultButton(m_unlockButtonTrans, delegate () {
                        _OnInstantUnlockPumpkin();
                    }, true);
                    unlockButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, redButtonPress, null);
                    unlockButton.HoverOffDeleg = delegate () {
                        unlockText.localPosition = new Vector3(0.0f, 10.0f, 0.0f);
                    };
                    unlockButton.HoverOverDeleg = delegate () {
                        unlockText.localPosition = new Vector3(0.0f, 5.0f, 0.0f);
                    };

                    m_unlockTreat = m_unlockButtonTrans.FindChild("icon_treat").gameObject;
                    m_unlockTrick = m_unlockButtonTrans.FindChild("icon_trick").gameObject;
                }
            }
            else
            {
                UtilityLib.SafeSetActive(m_unlockButtonTrans.gameObject, false);
                m_secondOkBtnTrans.localPosition = new Vector3(0.0f, m_secondOkBtnTrans.localPosition.y, m_secondOkBtnTrans.localPosition.z);
            }

            Transform meter = m_secondStage.FindChild("meter");
            if (meter != null)
            {
                m_meterIconTreat = meter.FindChild("icon_treat");
                m_meterIconTrick = meter.FindChild("icon_trick");
                m_meterIconTreat2 = meter.FindChild("icon_treat2");
                m_meterIconTrick2 = meter.FindChild("icon_trick2");

                // Only star 0 is switched on here; _OnTrickOrTreat switches it off or lights more
                // according to the stored count. The fill starts at scale 0 with y fixed at 75.
                int totalStars = 1;
                m_meterStars = new Transform[5];
                for (int i = 0; i < m_meterStars.Length; i++)
                {
                    m_meterStars[i] = meter.FindChild(i.ToString());

                    if (i <= totalStars-1)
                    {
                        UtilityLib.SafeSetActive(m_meterStars[i], true);
                    }
                }

                m_meterFill = meter.FindChild("fill");
                m_meterFill.localScale = new Vector3(m_meterXScales[0], 75.0f, 0.0f);
            }

            m_secondTreatTrans = m_secondStage.FindChild("treatRoot");
            if (m_secondTreatTrans != null)
            {
                m_secondStarRoot = m_secondTreatTrans.FindChild("star root");
            }

            m_secondTrickTrans = m_secondStage.FindChild("trickRoot");
            if (m_secondTrickTrans != null)
            {
                Transform meanLookRend = m_secondTrickTrans.FindChild("meanlook");
                if (meanLookRend != null)
                {
                    m_meanLookRend = meanLookRend.GetComponent<SVGImporter.SVGRenderer>();
                }

                // Ghost renderers are collected including inactive children. The trick animation
                // uses the first three in child order.
                m_trickGhostTrans = m_secondTrickTrans.FindChild("ghosts");
                if (m_trickGhostTrans != null)
                {
                    m_ghostsRends = m_trickGhostTrans.GetComponentsInChildren<SVGImporter.SVGRenderer>(true);
                }
            }
        }

        // General Page
        Transform shineTrans = genericStage.FindChild("shine");
        // Full-screen shine sprite, stretched to the screen. It fades in when a pumpkin opens and
        // fades out when the result shows.
        if (shineTrans != null)
        {
            UtilityLib.SetLossyScale(shineTrans, new Vector3((float)Screen.width, (float)Screen.height, 1.0f));
            m_shineRend = shineTrans.GetComponent<SpriteRenderer>();
        }

        // 3rd Page
        m_thirdStage = genericStage.FindChild("third");
        // Third stage: the closed pumpkin for each category, the gem unlock offer and the balances
        // shown beside it.
        if (m_thirdStage != null)
        {
            m_thirdTreatTrans = m_thirdStage.FindChild("treatRoot");
            if (m_thirdTreatTrans != null)
            {
                m_treatTopTrans = m_thirdTreatTrans.FindChild("top");
                m_treatBotTrans = m_thirdTreatTrans.FindChild("bottom");
            }

            m_thirdTrickTrans = m_thirdStage.FindChild("trickRoot");
            if (m_thirdTrickTrans != null)
            {
                m_trickTopTrans = m_thirdTrickTrans.FindChild("top");
                m_trickBotTrans = m_thirdTrickTrans.FindChild("bottom");
            }

            // The third-stage unlock button costs 350 gems. Its label shows that price, and
            // _CheckInstantUnlock charges the same amount.
            m_unlockGemsButtonTrans = m_thirdStage.FindChild("unlock button");
            if (m_secondOkBtnTrans != null)
            {
                Transform unlockText = m_unlockGemsButtonTrans.FindChild("text");
                if (unlockText != null)
                {
                    m_unlockGemsTMP = unlockText.GetComponent<TMPro.TextMeshPro>();
                    UtilityLib.ChangeText(m_unlockGemsTMP, "350");
                }

                UIButton unlockButton = UILib.AddDefaultButton(m_unlockGemsButtonTrans, delegate () {
                    _CheckInstantUnlock();
                }, true);
                unlockButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, redButtonPress, null);
                unlockButton.HoverOffDeleg = delegate () {
                    unlockText.localPosition = new Vector3(21.0f, 10.0f, 0.0f);
                };
                unlockButton.HoverOverDeleg = delegate () {
                    unlockText.localPosition = new Vector3(21.0f, 5.0f, 0.0f);
                };
            }

            // Gem and coin balances shown beside the gem offer, clamped to the range 0 to the
            // maximum for display.
            m_gemsObject = m_rootObj.transform.FindChild("LOWER_LEFT/gem").gameObject;
            Transform gemText = m_gemsObject.transform.FindChild("text");
            if (gemText != null)
            {
                m_gemsTMP = gemText.GetComponent<TMPro.TextMeshPro>();
                UtilityLib.ChangeText(m_gemsTMP, Mathf.Clamp((SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems), 0, GameParam.MAX_GEMS).ToString());
            }

            m_coinsObject = m_rootObj.transform.FindChild("LOWER_LEFT/coin").gameObject;
            Transform coinText = m_coinsObject.transform.FindChild("text");
            if (coinText != null)
            {
                m_coinsTMP = coinText.GetComponent<TMPro.TextMeshPro>();
                UtilityLib.ChangeText(m_coinsTMP, Mathf.Clamp((SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins), 0, GameParam.MAX_COINS).ToString());
            }

            Transform openPumpkinBotTMP = m_thirdStage.FindChild("bottomText");
            if (openPumpkinBotTMP != null)
            {
                m_openPumpkinTMP = openPumpkinBotTMP.GetComponent<TMPro.TextMeshPro>();
                m_openPumpkinTMP.text = Translator.Translate(Translator.WordType.EXTRA243);
            }
        }

        // 4th Page
        m_fourthStage = genericStage.FindChild("fourth");
        // Result stage parts: smoke plus gem and coin sets for duplicate rewards, and three
        // headers of which _ShowPumpkinResult activates one. The balances shown here are the start
        // values of the count-up animation.
        if (m_fourthStage != null)
        {
            m_smoke = m_fourthStage.FindChild("smoke").gameObject;
            m_gemSet = m_fourthStage.FindChild("gemSet").gameObject;
            Transform gemText = m_gemSet.transform.FindChild("gem/text");
            if (gemText != null)
            {
                m_gemText = gemText.GetComponent<TMPro.TextMeshPro>();
                UtilityLib.ChangeText(m_gemText, Mathf.Clamp((SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems), 0, GameParam.MAX_GEMS).ToString());
            }

            m_coinSet = m_fourthStage.FindChild("coinSet").gameObject;
            Transform coinText = m_coinSet.transform.FindChild("coin/text");
            if (coinText != null)
            {
                m_coinText = coinText.GetComponent<TMPro.TextMeshPro>();
                UtilityLib.ChangeText(m_coinText, Mathf.Clamp((SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins), 0, GameParam.MAX_COINS).ToString());
            }

            Transform fourthStageBotText = m_fourthStage.FindChild("bottomText");
            if (fourthStageBotText != null)
            {
                m_fourthBotText = fourthStageBotText.GetComponent<TMPro.TextMeshPro>();
                UtilityLib.ChangeText(m_fourthBotText, string.Empty);
            } 

            m_treatHeader = m_fourthStage.FindChild("treatHeader").gameObject;
            m_trickHeader = m_fourthStage.FindChild("trickHeader").gameObject;
            m_duplicateHeader = m_fourthStage.FindChild("duplicateHeader").gameObject;

            Transform equipBtn = m_fourthStage.FindChild("equipNow button");
            if (equipBtn != null)
            {
                Transform equipBtnText = equipBtn.FindChild("text");
                if (equipBtnText != null)
                {
                    m_equipBtnText = equipBtnText.GetComponent<TMPro.TextMeshPro>();
                    m_equipBtnText.text = Translator.Translate(Translator.WordType.EXTRA257);

                    Transform equipBtnTextOutline = equipBtnText.FindChild("text");
                    if (equipBtnTextOutline != null)
                    {
                        m_equipBtnText2 = equipBtnTextOutline.GetComponent<TMPro.TextMeshPro>();
                        m_equipBtnText2.text = Translator.Translate(Translator.WordType.EXTRA257);
                    }
                }
            }

            // Next leaves the scene through the back handler. On a final costume it is hidden and
            // the CG button is shown instead.
            m_nextButtonTrans = m_fourthStage.FindChild("next button");
            if (m_nextButtonTrans != null)
            {
                Transform okText = m_nextButtonTrans.FindChild("text");
                if (okText != null)
                {
                    m_nextBtnText = okText.GetComponent<TMPro.TextMeshPro>();
                    UtilityLib.ChangeText(m_nextBtnText, Translator.Translate(Translator.WordType.NEXT));

                    Transform okTextOutline = okText.FindChild("text");
                    if (okTextOutline != null)
                    {
                        m_nextBtnText = okTextOutline.GetComponent<TMPro.TextMeshPro>();
                        UtilityLib.ChangeText(m_nextBtnText, Translator.Translate(Translator.WordType.NEXT));
                    }
                }

                UIButton okButton = UILib.AddDefaultButton(m_nextButtonTrans, delegate () {
                    OnDeviceBackButtonPress();
                }, true);
                okButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, blueButtonPress, null);
                okButton.HoverOffDeleg = delegate () {
                    okText.localPosition = new Vector3(0.0f, 10.0f, 0.0f);
                };
                okButton.HoverOverDeleg = delegate () {
                    okText.localPosition = new Vector3(0.0f, 5.0f, 0.0f);
                };
            }

            m_cgButtonTrans = m_fourthStage.FindChild("cg button");
            if (m_cgButtonTrans != null)
            {
                Transform okText = m_cgButtonTrans.FindChild("text");
                if (okText != null)
                {
                    m_cgTMP = okText.GetComponent<TMPro.TextMeshPro>();
                    m_cgTMP.text = Translator.Translate(Translator.WordType.EXTRA258);
                }

                UIButton okButton = UILib.AddDefaultButton(m_cgButtonTrans, delegate () {
                    _OnCGButtonPress();
                }, true);
                okButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, redButtonPress, null);
                okButton.HoverOffDeleg = delegate () {
                    okText.localPosition = new Vector3(0.0f, 10.0f, 0.0f);
                };
                okButton.HoverOverDeleg = delegate () {
                    okText.localPosition = new Vector3(0.0f, 5.0f, 0.0f);
                };
            }
        }

        // Clears both locks, so the back button and the opening step start unlocked in a fresh
        // scene.
        b_lockPrize = false;
        b_inputLock = false;
    }

    /// <summary>
    /// Reports whether the root prefab was loaded and instantiated. It is false when parameters
    /// were missing or the prefab was not found.
    /// </summary>
    protected override bool _HasInitializeScene()
    {
        if (m_rootObj == null)
        {
            return false;
        }
        
        return true;
    }

    /// <summary>
    /// Runs every frame. It keeps the spider on the moving web and, on the third stage, opens the
    /// pumpkin on any touch, but only while the gem unlock button is hidden, so the gem offer is
    /// taken through its button rather than a tap. _OnAfterTreatOrTreat's own lock keeps repeated
    /// touches from opening the pumpkin twice.
    /// </summary>
    protected override void _UpdateScene(float dt)
    {
        if (m_spiderTrans != null && m_spiderPosTrans != null)
        {
            Vector3 spiderPos = m_spiderPosTrans.position;
            m_spiderTrans.position = spiderPos;
        }

        if (m_thirdStageIntro && m_thirdStage != null && m_thirdStage.gameObject.activeSelf && !m_unlockGemsButtonTrans.gameObject.activeSelf && TapHandler.TouchCount > 0)
        {
            _OnAfterTreatOrTreat();
        }
    }

    /// <summary>
    /// From the third stage, back returns to the second stage and restores the character. From any
    /// other stage it exits the scene and calls the game scene's cafe handler.
    /// </summary>
    public override void OnDeviceBackButtonPress()
    {
        // While a pumpkin opens and its result is not shown yet, back does nothing, so leaving
        // cannot drop a prize that is already paid for.
        if (b_inputLock && !b_lockPrize)
        {
            return;
        }
        // Hides the gem offer along with the third stage, so the balances and the 350-gem button
        // do not stay on screen over the second stage.
        if (m_thirdStage.gameObject.activeSelf)
        {
            UtilityLib.SafeSetActive(m_gemsObject, false);
            UtilityLib.SafeSetActive(m_coinsObject, false);
            UtilityLib.SafeSetActive(m_unlockGemsButtonTrans.gameObject, false);
            UtilityLib.SafeSetActive(m_secondStage, true);
            UtilityLib.SafeSetActive(m_charObj, true);
            UtilityLib.SafeSetActive(m_thirdStage, false);
            UtilityLib.SafeSetActive(m_thirdTreatTrans, false);
            UtilityLib.SafeSetActive(m_thirdTrickTrans, false);

            return;
        }


        if (SceneManager.Instance != null)
        {
            SceneManager.Instance.ExitCurrentScene();
            GameScene.Instance._OnCafeFlagButtonPress();
        }
    }

    /// <summary>
    /// Attaches the mouth overlay to the character's head at a per-character offset. It returns
    /// without moving the mouth for indices 5 and 11 and for the listed costume-head combinations,
    /// which leaves the mouth under the Expressions group. The trick animation hides the mouth for
    /// the same combinations, so the two lists must be changed together.
    /// </summary>
    private void _AddSenpaiMouth(GameObject charObj)
    {
        if (m_charIndex == 5  || 
            m_charIndex == 11)
        {
            return;
        }

        if (m_charIndex == 25 && DataManager.Instance.GetSenpaiCostumeHeadIndex(25) != 1) // Hana (2nd+)
        {
            return;
        }

        if (m_charIndex == 17 && DataManager.Instance.GetSenpaiCostumeHeadIndex(17) == 5) // Miho (Mask)
        {
            return;
        }

        if (m_charIndex == 16 && DataManager.Instance.GetSenpaiCostumeHeadIndex(16) == 1) // Hikari (Mask)
        {
            return;
        }

        if (m_charIndex == 14)
        {
            if (DataManager.Instance.GetSenpaiCostumeHeadIndex(14) == 2 || // Muse (Face Cover 1)
                DataManager.Instance.GetSenpaiCostumeHeadIndex(14) == 4)  // Muse (Face Cover 3)
            {
                return;
            }
        }

        if (m_charIndex == 9 && DataManager.Instance.GetSenpaiCostumeHeadIndex(9) == 4) // Misaki Sports+ Hair|Hat
        {
            return;
        }

        // If the head is not found, nothing moves. Cases 5 and 11 cannot be reached after the
        // early returns and set nothing. Cases that set no scale keep the mouth's prefab scale.
        Transform headTrans = charObj.transform.FindChild("torso/head");
        if (headTrans != null)
        {
            m_expressionMouth.transform.parent = headTrans;
            switch (m_charIndex)
            {
                case 0:  // Ayane
                    m_expressionMouth.transform.localPosition = new Vector3(-8f, 14.5f, 0f);
                    break;
                case 1:  // Ayano
                    m_expressionMouth.transform.localPosition = new Vector3(-10f, 15f, 0f);
                    m_expressionMouth.transform.localScale = new Vector3(0.8f, 1.05f, 1f);
                    break;
                case 2:  // Chiharu
                    m_expressionMouth.transform.localPosition = new Vector3(-8f, 14.5f, 0f);
                    break;
                case 3:  // Ema
                    m_expressionMouth.transform.localPosition = new Vector3(-10f, 15f, 0f);
                    break;
                case 4:  // Hanako
                    m_expressionMouth.transform.localPosition = new Vector3(-6.5f, 16f, 0f);
                    break;
                case 5:  // Hina
                    break;
                case 6:  // Horo
                    m_expressionMouth.transform.localPosition = new Vector3(-6f, 13.5f, 0f);
                    m_expressionMouth.transform.localScale = new Vector3(0.8f, 1f, 1f);
                    break;
                case 7:  // Kagome
                    m_expressionMouth.transform.localPosition = new Vector3(-7f, 16f, 0f);
                    break;
                case 8:  // Kasumi
                    m_expressionMouth.transform.localPosition = new Vector3(-7.5f, 13f, 0f);
                    break;
                case 9:  // Misaki
                    m_expressionMouth.transform.localPosition = new Vector3(-6.7f, 13f, 0f);
                    break;
                case 10: // Osana
                    m_expressionMouth.transform.localPosition = new Vector3(-7.4f, 12.4f, 0f);
                    break;
                case 11: // Raibaru
                    break;
                case 12: // Rin
                    m_expressionMouth.transform.localPosition = new Vector3(-10f, 14f, 0f);
                    break;
                case 13: // Haruna1
                    m_expressionMouth.transform.localPosition = new Vector3(-7f, 15f, 0f);
                    break;
                case 14: // Muse
                    m_expressionMouth.transform.localPosition = new Vector3(-8f, 14.4f, 0f);
                    break;
                case 15: // Hasegawa
                    m_expressionMouth.transform.localPosition = new Vector3(-10.5f, 16f, 0f);
                    break;
                case 16: // Hikari
                    m_expressionMouth.transform.localPosition = new Vector3(-7f, 15f, 0f);
                    m_expressionMouth.transform.localScale = new Vector3(0.8f, 1f, 1f);
                    break;
                case 17: // Miho
                    m_expressionMouth.transform.localPosition = new Vector3(-4f, 15f, 0f);
                    break;
                case 18: // Mina
                    m_expressionMouth.transform.localPosition = new Vector3(-5f, 13.5f, 0f);
                    break;
                case 19: // Miyako
                    m_expressionMouth.transform.localPosition = new Vector3(-11f, 12.5f, 0f);
                    break;
                case 20: // Misono
                    m_expressionMouth.transform.localPosition = new Vector3(-9.4f, 12f, 0f);
                    break;
                case 21: // Kanojo
                    m_expressionMouth.transform.localPosition = new Vector3(-6f, 12f, 0f);
                    break;
                case 22: // Haruki
                    m_expressionMouth.transform.localPosition = new Vector3(-9f, 12f, 0f);
                    break;
                case 23: // Kotomi
                    m_expressionMouth.transform.localPosition = new Vector3(-10.4f, 13.4f, 0f);
                    break;
                case 24: // Monika
                    m_expressionMouth.transform.localPosition = new Vector3(-10f, 15f, 0f);
                    break;
                case 25: // Hanako2
                    m_expressionMouth.transform.localPosition = new Vector3(-18f, 14f, 0f);
                    break;
                case 26: // Suisei
                    m_expressionMouth.transform.localPosition = new Vector3(-9f, 15f, 0f);
                    m_expressionMouth.transform.localScale = new Vector3(0.8f, 1f, 1f);
                    break;
                case 27: // Mio
                    m_expressionMouth.transform.localPosition = new Vector3(-11f, 14f, 0f);
                    break;
                case 28: // Anna
                    m_expressionMouth.transform.localPosition = new Vector3(-6f, 14f, 0f);
                    break;
                case 29: // Hiromi
                    m_expressionMouth.transform.localPosition = new Vector3(-7.7f, 14.6f, 0f);
                    break;
                case 30: // Miku
                    m_expressionMouth.transform.localPosition = new Vector3(-5.6f, 16f, 0f);
                    break;
                case 31: // Izumi
                    m_expressionMouth.transform.localPosition = new Vector3(-5f, 14f, 0f);
                    break;
            }
        }
    }

    ///// PHASE 1 -> 2
    private void _OnTrickOrTreatCheck(bool treat)
    {
        // Entry point of the first-stage buttons. It freezes the character's animator on the
        // "NerdIdle" state at speed 0 and records the category. If that category already has all
        // 16 costumes it shows the notice popup, whose OK still calls _OnTrickOrTreat with the
        // same choice; otherwise it plays the round at once.
        bool isMaxOutfit = false;
        m_charObj.GetComponent<Animator>().Play("NerdIdle");
        m_charObj.GetComponent<Animator>().playbackTime = 0f;
        m_charObj.GetComponent<Animator>().speed = 0f;

        m_isActionTreat = treat;
        if (treat)
        {
            isMaxOutfit = m_treatOutfitTotal >= 16;
            if (!isMaxOutfit)
            {
                _OnTrickOrTreat(treat);
            }
            else
            {
                UtilityLib.SafeSetActive(m_firstStage, false);
                UtilityLib.SafeSetActive(m_noticeIconTreat, true);
                // The popup text fills "(action)" in two translations with the category's word,
                // joined by a blank line.
                m_noticeTitleText.text = Translator.Translate(Translator.WordType.EXTRA236);
                m_noticeText.text = Translator.Translate(Translator.WordType.EXTRA241).Replace("(action)", Translator.Translate(Translator.WordType.EXTRA236))
                                    + "\n\n"
                                    + Translator.Translate(Translator.WordType.EXTRA242).Replace("(action)", Translator.Translate(Translator.WordType.EXTRA236));
                UtilityLib.SafeSetActive(m_noticePop, true);
            }
        }
        else
        {
            isMaxOutfit = m_trickOutfitTotal >= 16;
            if (!isMaxOutfit)
            {
                _OnTrickOrTreat(treat);
            }
            else
            {
                UtilityLib.SafeSetActive(m_firstStage, false);
                UtilityLib.SafeSetActive(m_noticeIconTrick, true);
                m_noticeTitleText.text = Translator.Translate(Translator.WordType.EXTRA235);
                m_noticeText.text = Translator.Translate(Translator.WordType.EXTRA241).Replace("(action)", Translator.Translate(Translator.WordType.EXTRA235))
                                    + "\n\n"
                                    + Translator.Translate(Translator.WordType.EXTRA242).Replace("(action)", Translator.Translate(Translator.WordType.EXTRA235));
                UtilityLib.SafeSetActive(m_noticePop, true);
            }
        }
    }

    /// <summary>
    /// Plays one trick or treat round: marks the character as played, advances the category's
    /// stored pumpkin count and animates the meter from the old step to the new one. A count below
    /// 1 is read as 1, so a fresh category starts the bar at entry 1 (59) and grows it to 109. When
    /// the count read is 5, the round unlocks a pumpkin, the meter reaches 555 and the unlock
    /// button is hidden.
    /// </summary>
    private void _OnTrickOrTreat(bool treat)
    {
        HalloweenData.SetHalloweenPlayed(m_charIndex);

        UtilityLib.SafeSetActive(m_firstStage, false);
        UtilityLib.SafeSetActive(m_noticePop, false);
        UtilityLib.SafeSetActive(m_secondStage, true);
        
        Vector3 scaleTarget = new Vector3(0.0f, 75.0f, 0.0f);
        if (treat)
        {
            UtilityLib.SafeSetActive(m_unlockTreat, true);

            // Example with a stored count of 3: the fill starts at 216.7, the stored count becomes
            // 4 and the target is 323.8. Stars 0 and 1 light at once, star 2 lights after the
            // meter animation, and the text reports 5 - 3 = 2 steps left.
            int treatPumpkins = HalloweenData.GetTreatPumpkins();
            if (treatPumpkins < 1)
            {
                treatPumpkins = 1;
            }

            if (treatPumpkins == 0     ||
                treatPumpkins == 1)
            {
                UtilityLib.SafeSetActive(m_meterStars[0], false);
            }

            m_meterFill.GetComponent<SpriteRenderer>().color = m_orangeBar;
            Vector3 meterFillCurrentScale = m_meterFill.transform.localScale;
            meterFillCurrentScale.x = m_meterXScales[treatPumpkins];
            m_meterFill.localScale = meterFillCurrentScale;

            HalloweenData.SetTreatPumpkins(treatPumpkins+1);

            // Compares the value read before the increment, so the step from entry 5 to entry 6 is
            // the one that unlocks.
            m_isTreatPumpkinUnlocked = treatPumpkins == 5;

            scaleTarget.x = m_meterXScales[treatPumpkins+1];  

            UtilityLib.SafeSetActive(m_noticeIconTreat, true);
            if (treatPumpkins < 5)
            {
                UtilityLib.SafeSetActive(m_noticeIconTreat2, true);
                UtilityLib.SafeSetActive(m_noticeIconTreat, false);
            }
            
            // Lights stars 0 through count - 2, the steps finished in earlier rounds. The star for
            // this round waits for the meter animation.
            for (int i = 0; i < m_meterStars.Length; i++)
            {
                if (i <= treatPumpkins-2)
                {
                    UtilityLib.SafeSetActive(m_meterStars[i], true);
                }
            }

            UtilityLib.SafeSetActive(m_secondTreatTrans, true);
            if (m_isTreatPumpkinUnlocked)
            {
                UtilityLib.SafeSetActive(m_meterIconTreat, true);
                UtilityLib.SafeSetActive(m_unlockButtonTrans, false);
                m_secondOkBtnTrans.localPosition = new Vector3(0.0f, m_secondOkBtnTrans.localPosition.y, m_secondOkBtnTrans.localPosition.z);
            }
            else
            {
                UtilityLib.SafeSetActive(m_meterIconTreat2, true);
            }

            m_secondTopText.text = Translator.Translate(Translator.WordType.EXTRA237).Replace("(name)", CharacterManager.Instance.GetCharacterFromIndex(m_charIndex).CharacterName);

            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Sparkle);
            // Treat sequence. The candy slides in over 0.5 s, then restarts the animator with
            // "CandyCatch". In parallel the stars scale up over 1 s. When they finish, the
            // animator is frozen again, the happy face shows and the bottom text is chosen. The
            // meter then animates for 0.3 s, and its end reveals the text, the new star, OK and,
            // while costumes remain, the unlock button.
            AnimationBehavior starsAnimation = AnimationLib.LerpLocalScaleGameObject(m_secondStarRoot.gameObject, Vector3.one, 1f);
            starsAnimation.onEnd = delegate ()
            {
                Animator charAnim = m_charObj.GetComponent<Animator>();
                if (charAnim != null)
                {
                    charAnim.speed = 0f;
                }

                UtilityLib.SafeSetActive(m_expressionHappy, true);
                UtilityLib.SafeSetActive(m_expressionExclamation, false);
                UtilityLib.SafeSetActive(m_expressionScared, false);
                UtilityLib.SafeSetActive(m_expressionDread, false);
                UtilityLib.SafeSetActive(m_expressionMouth, false);

                // Bottom text has three forms: the pumpkin is ready; the steps left in the
                // category, with "(number)" = 5 - count; or a separate message when the category
                // is already full.
                if (m_isTreatPumpkinUnlocked)
                {
                    m_secondBotText.text = Translator.Translate(Translator.WordType.EXTRA259).Replace("(action)", Translator.Translate(Translator.WordType.EXTRA236));
                }
                else if (m_treatOutfitTotal < 16)
                {
                    m_secondBotText.text = Translator.Translate(Translator.WordType.EXTRA238).Replace("(number)", (5 - treatPumpkins).ToString())
                                            .Replace("(action)", Translator.Translate(Translator.WordType.EXTRA236));

                }
                else
                {
                    m_secondBotText.text = Translator.Translate(Translator.WordType.EXTRA269).Replace("(number)", (5 - treatPumpkins).ToString());;
                }

                AnimationBehavior meterAnimation = AnimationLib.LerpLocalScaleGameObject(m_meterFill.gameObject, scaleTarget, 0.3f);
                meterAnimation.onEnd = delegate ()
                {

                    // The star index is count - 1, the step this round completed, e.g. star 2 for
                    // a count of 3.
                    UtilityLib.SafeSetActive(m_secondBotText.transform, true);
                    if (treatPumpkins > 0)
                    {
                        UtilityLib.SafeSetActive(m_meterStars[treatPumpkins-1], true);
                    }
                    else
                    {
                         UtilityLib.SafeSetActive(m_meterStars[0], true);
                    }
                    UtilityLib.SafeSetActive(m_secondOkBtnTrans, true);

                    if (!m_isTreatPumpkinUnlocked && m_treatOutfitTotal < 16)
                    {
                        UtilityLib.SafeSetActive(m_unlockButtonTrans, true);
                    }

                    // Sets the treat meter icon and its first child to a white tint once the bar
                    // has finished.
                    m_meterIconTreat.GetComponent<SVGImporter.SVGRenderer>().color = Color.white;
                    m_meterIconTreat.GetChild(0).GetComponent<SVGImporter.SVGRenderer>().color = Color.white;
                };
            };

            UtilityLib.SafeSetActive(m_treatCandy.gameObject, true);
            AnimationBehavior candyAnimation = AnimationLib.LerpLocalPosGameObject(m_treatCandy.gameObject, new Vector3(-50f, 40.0f, 0.0f), 0.5f);
            candyAnimation.onEnd = delegate ()
            {
                Animator charAnim = m_charObj.GetComponent<Animator>();
                if (charAnim != null)
                {
                    charAnim.speed = 1f;
                    charAnim.Play("CandyCatch");
                }
            };
        }
        else
        {
            // Trick mirrors the treat branch, with the purple bar, the trick counts and icons, and
            // an evil laugh plus ghosts in place of the candy.
            UtilityLib.SafeSetActive(m_unlockTrick, true);

            int trickPumpkins = HalloweenData.GetTrickPumpkins();
            if (trickPumpkins < 1)
            {
                trickPumpkins = 1;
            }

            if (trickPumpkins == 0     ||
                trickPumpkins == 1)
            {
                UtilityLib.SafeSetActive(m_meterStars[0], false);
            }

            m_meterFill.GetComponent<SpriteRenderer>().color = m_purpleBar;
            Vector3 meterFillCurrentScale = m_meterFill.transform.localScale;
            meterFillCurrentScale.x = m_meterXScales[trickPumpkins];
            m_meterFill.localScale = meterFillCurrentScale;

            HalloweenData.SetTrickPumpkins(trickPumpkins+1);

            m_isTrickPumpkinUnlocked = trickPumpkins == 5;

            scaleTarget.x = m_meterXScales[trickPumpkins+1];
            UtilityLib.SafeSetActive(m_noticeIconTrick, true);
            if (HalloweenData.GetTrickPumpkins() < 5)
            {
                UtilityLib.SafeSetActive(m_noticeIconTrick2, true);
                UtilityLib.SafeSetActive(m_noticeIconTrick, false);
            }

            for (int i = 0; i < m_meterStars.Length; i++)
            {
                if (i <= trickPumpkins-2)
                {
                    UtilityLib.SafeSetActive(m_meterStars[i], true);
                }
            }

            // The exclamation face shows while the mean look and ghosts play. When the last ghost
            // finishes, the scared, dread and mouth overlays replace it.
            UtilityLib.SafeSetActive(m_expressionHappy, false);
            UtilityLib.SafeSetActive(m_expressionExclamation, true);
            UtilityLib.SafeSetActive(m_expressionScared, false);
            UtilityLib.SafeSetActive(m_expressionDread, false);
            UtilityLib.SafeSetActive(m_expressionMouth, false);

            SoundManager.Instance.PlaySFX(SoundManager.SfxID.EvilLaugh);
            UtilityLib.SafeSetActive(m_secondTrickTrans, true);
            if (m_isTrickPumpkinUnlocked)
            {
                UtilityLib.SafeSetActive(m_meterIconTrick, true);
                UtilityLib.SafeSetActive(m_unlockButtonTrans, false);
                m_secondOkBtnTrans.localPosition = new Vector3(0.0f, m_secondOkBtnTrans.localPosition.y, m_secondOkBtnTrans.localPosition.z);
            }
            else
            {
                UtilityLib.SafeSetActive(m_meterIconTrick2, true);
            }

            m_secondTopText.text = Translator.Translate(Translator.WordType.EXTRA239).Replace("(name)", CharacterManager.Instance.GetCharacterFromIndex(m_charIndex).CharacterName);

            // Trick sequence. The mean look fades to alpha 0.741 over 0.5 s while it scales in.
            // Then the ghosts scale in: ghost 1 fades in over 0.5 s and ghosts 2 and 3 over 1 s,
            // each fading out afterwards. Ghost 3's end fades the look, sets the text and
            // expressions, and starts the 0.3 s meter animation, whose end reveals the text, star
            // and buttons. m_ghostsRends needs at least three renderers.
            AnimationBehavior meanLookFadeIn = AnimationLib.LerpAlphaColorChange(m_meanLookRend, 0f, 0.7411765f, 0.5f, false);
            meanLookFadeIn.onEnd = delegate ()
            {
                AnimationBehavior ghostsScale = AnimationLib.LerpLocalScaleGameObject(m_trickGhostTrans.gameObject, Vector3.one, 0.5f);
                ghostsScale.onEnd = delegate ()
                {
                };

                //Fade in ghost 1
                AnimationBehavior ghost1FadeIn = AnimationLib.LerpAlphaColorChange(m_ghostsRends[0], 0f, 0.7411765f, 0.5f, false);
                ghost1FadeIn.onEnd = delegate ()
                {
                    AnimationLib.LerpAlphaColorChange(m_ghostsRends[0], 0.7411765f, 0f, 0.5f, false);
                };

                //Fade in ghost 2
                AnimationBehavior ghost2FadeIn = AnimationLib.LerpAlphaColorChange(m_ghostsRends[1], 0f, 0.7411765f, 1f, false);
                ghost2FadeIn.onEnd = delegate ()
                {
                    AnimationLib.LerpAlphaColorChange(m_ghostsRends[1], 0.7411765f, 0f, 0.5f, false);
                };

                //Fade in ghost 3
                AnimationBehavior ghost3FadeIn = AnimationLib.LerpAlphaColorChange(m_ghostsRends[2], 0f, 0.7411765f, 1f, false);
                ghost3FadeIn.onEnd = delegate ()
                {
                    AnimationLib.LerpAlphaColorChange(m_ghostsRends[2], 0.7411765f, 0f, 0.5f, false); //Fade out ghosts
                    AnimationLib.LerpAlphaColorChange(m_meanLookRend, 0.7411765f, 0f, 1f, false); //Fade out meanlook

                    if (m_isTrickPumpkinUnlocked)
                    {
                        m_secondBotText.text = Translator.Translate(Translator.WordType.EXTRA259).Replace("(action)", Translator.Translate(Translator.WordType.EXTRA235));
                    }
                    else if (m_trickOutfitTotal < 16)
                    {
                        m_secondBotText.text = Translator.Translate(Translator.WordType.EXTRA240).Replace("(number)", (5 - trickPumpkins).ToString())
                                                .Replace("(action)", Translator.Translate(Translator.WordType.EXTRA235));
                    }
                    else
                    {
                        m_secondBotText.text = Translator.Translate(Translator.WordType.EXTRA270).Replace("(number)", (5 - trickPumpkins).ToString());
                    }

                    UtilityLib.SafeSetActive(m_expressionHappy, false);
                    UtilityLib.SafeSetActive(m_expressionExclamation, false);
                    UtilityLib.SafeSetActive(m_expressionScared, true);
                    UtilityLib.SafeSetActive(m_expressionDread, true);
                    UtilityLib.SafeSetActive(m_expressionMouth, true);

                    // Same exclusions as _AddSenpaiMouth: wherever that method left the mouth
                    // unattached, it stays hidden here.
                    if (m_charIndex == 5  || 
                        m_charIndex == 11)
                    {
                        UtilityLib.SafeSetActive(m_expressionMouth, false);
                    }

                    if (m_charIndex == 25 && DataManager.Instance.GetSenpaiCostumeHeadIndex(25) != 1) // Hana (2nd+)
                    {
                        UtilityLib.SafeSetActive(m_expressionMouth, false);
                    }

                    if (m_charIndex == 17 && DataManager.Instance.GetSenpaiCostumeHeadIndex(17) == 5) // Miho (Mask)
                    {
                        UtilityLib.SafeSetActive(m_expressionMouth, false);
                    }

                    if (m_charIndex == 16 && DataManager.Instance.GetSenpaiCostumeHeadIndex(16) == 1) // Hikari (Mask)
                    {
                        UtilityLib.SafeSetActive(m_expressionMouth, false);
                    }

                    if (m_charIndex == 14)
                    {
                        if (DataManager.Instance.GetSenpaiCostumeHeadIndex(14) == 2 || // Muse (Face Cover 1)
                            DataManager.Instance.GetSenpaiCostumeHeadIndex(14) == 4)  // Muse (Face Cover 3)
                        {
                            UtilityLib.SafeSetActive(m_expressionMouth, false);
                        }
                    }
                    
                    if (m_charIndex == 9 && DataManager.Instance.GetSenpaiCostumeHeadIndex(9) == 4) // Misaki Sports+ Hair|Hat
                    {
                        UtilityLib.SafeSetActive(m_expressionMouth, false);
                    }

                    AnimationBehavior meterAnimation = AnimationLib.LerpLocalScaleGameObject(m_meterFill.gameObject, scaleTarget, 0.3f);
                    meterAnimation.onEnd = delegate ()
                    {
                        UtilityLib.SafeSetActive(m_secondBotText.transform, true);
                        if (trickPumpkins > 0)
                        {
                            UtilityLib.SafeSetActive(m_meterStars[trickPumpkins-1], true);
                        }
                        else
                        {
                            UtilityLib.SafeSetActive(m_meterStars[0], true);
                        }
                        UtilityLib.SafeSetActive(m_secondOkBtnTrans, true);
                        if (!m_isTrickPumpkinUnlocked && m_trickOutfitTotal < 16)
                        {
                            UtilityLib.SafeSetActive(m_unlockButtonTrans, true);
                        }

                        m_meterIconTrick.GetComponent<SVGImporter.SVGRenderer>().color = Color.white;
                        m_meterIconTrick.GetChild(0).GetComponent<SVGImporter.SVGRenderer>().color = Color.white;
                    };
                };
            };
            AnimationBehavior meanLookScaleIn = AnimationLib.LerpLocalScaleGameObject(m_meanLookRend.gameObject, Vector3.one, 0.5f);
            meanLookScaleIn.onEnd = delegate ()
            {
            };
        }
    }

    /// <summary>
    /// Handler for the second-stage unlock button. It clears the expressions, shows the balances
    /// and the 350-gem button, and moves to the third stage with the pumpkin of a category that
    /// still has locked costumes. If the chosen category is full, m_isActionTreat flips to the
    /// other one, so the opened pumpkin and the result use that category.
    /// </summary>
    private void _OnInstantUnlockPumpkin()
    {
        UtilityLib.SafeSetActive(m_expressionHappy, false);
        UtilityLib.SafeSetActive(m_expressionExclamation, false);
        UtilityLib.SafeSetActive(m_expressionScared, false);
        UtilityLib.SafeSetActive(m_expressionDread, false);
        UtilityLib.SafeSetActive(m_expressionMouth, false);
        
        UtilityLib.SafeSetActive(m_gemsObject, true);
        UtilityLib.SafeSetActive(m_coinsObject, true);

        if (m_isActionTreat)
        {
            // no more treat, so start on trick
            if (m_treatOutfitTotal < 16)
            {
                m_openPumpkinTMP.text = Translator.Translate(Translator.WordType.EXTRA260).Replace("(action)", Translator.Translate(Translator.WordType.EXTRA236));
            }
            else
            {
                m_isActionTreat = false;
                m_openPumpkinTMP.text = Translator.Translate(Translator.WordType.EXTRA261).Replace("(action)", Translator.Translate(Translator.WordType.EXTRA236));
            }
        }
        else
        {
            if (m_trickOutfitTotal < 16)
            {
                m_openPumpkinTMP.text = Translator.Translate(Translator.WordType.EXTRA260).Replace("(action)", Translator.Translate(Translator.WordType.EXTRA235));
            }
            else
            {
                m_isActionTreat = true;
                m_openPumpkinTMP.text = Translator.Translate(Translator.WordType.EXTRA261).Replace("(action)", Translator.Translate(Translator.WordType.EXTRA235));
            }
        }

        UtilityLib.SafeSetActive(m_unlockGemsButtonTrans.gameObject, true);

        UtilityLib.SafeSetActive(m_secondStage, false);
        UtilityLib.SafeSetActive(m_charObj, false);
        UtilityLib.SafeSetActive(m_thirdStage, true);
        if (m_isActionTreat)
        {
            UtilityLib.SafeSetActive(m_thirdTreatTrans, true);
        }
        else
        {
            UtilityLib.SafeSetActive(m_thirdTrickTrans, true);
        }
    }

    /// <summary>
    /// Set when a pumpkin is opened with gems. _ShowPumpkinResult clears it and, in that case,
    /// keeps the stored pumpkin count instead of resetting it to 0, so meter progress survives a
    /// paid opening.
    /// </summary>
    bool b_instantUnlock = false;
    /// <summary>
    /// Hides the gem offer first. If the balance allows, it charges 350 gems (for example, 400
    /// becomes 50) and opens the pumpkin straight away through _OnAfterTreatOrTreat. Otherwise it
    /// returns to the second stage without charging.
    /// </summary>
    private void _CheckInstantUnlock()
    {
        UtilityLib.SafeSetActive(m_gemsObject, false);
        UtilityLib.SafeSetActive(m_coinsObject, false);
        UtilityLib.SafeSetActive(m_unlockGemsButtonTrans.gameObject, false);

        SecureInt currentGemCount = (SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems);
        if (currentGemCount >= 350)
        {
            DataManager.Instance.DecreaseGems(350);
            b_instantUnlock = true;
            _OnAfterTreatOrTreat();
        }
        else
        {
            UtilityLib.SafeSetActive(m_secondStage, true);
            UtilityLib.SafeSetActive(m_charObj, true);
            UtilityLib.SafeSetActive(m_thirdStage, false);
            UtilityLib.SafeSetActive(m_thirdTreatTrans, false);
            UtilityLib.SafeSetActive(m_thirdTrickTrans, false);
        }
    }

    /// PHASE 2 -> 3
    private void _OnWaitTapToOpenPumpkin()
    {
        // Second-stage OK. If this round unlocked no pumpkin, the scene exits through the back
        // handler. Otherwise it clears the expressions, hides the character and shows the third
        // stage with the category's closed pumpkin, which _UpdateScene opens on the next touch.
        if (!m_isTreatPumpkinUnlocked && !m_isTrickPumpkinUnlocked)
        {
            OnDeviceBackButtonPress();
            return;
        }

        UtilityLib.SafeSetActive(m_expressionHappy, false);
        UtilityLib.SafeSetActive(m_expressionExclamation, false);
        UtilityLib.SafeSetActive(m_expressionScared, false);
        UtilityLib.SafeSetActive(m_expressionDread, false);
        UtilityLib.SafeSetActive(m_expressionMouth, false);

        m_thirdStageIntro = true;

        UtilityLib.SafeSetActive(m_secondStage, false);
        UtilityLib.SafeSetActive(m_charObj, false);
        UtilityLib.SafeSetActive(m_thirdStage, true);
        if (m_isActionTreat)
        {
            UtilityLib.SafeSetActive(m_thirdTreatTrans, true);
        }
        else
        {
            UtilityLib.SafeSetActive(m_thirdTrickTrans, true);
        }
    }

    /// <summary>
    /// Set once a pumpkin starts opening and cleared only by _InitializeScene, so a second touch or
    /// call returns early. Together with b_lockPrize it blocks the back button until the result
    /// shows.
    /// </summary>
    bool b_inputLock = false;
    /// <summary>
    /// Opens the pumpkin. The shine fades in over 1 s and, when it ends, shows the result: a new
    /// costume if the category's locked list has entries, otherwise a duplicate. Meanwhile the
    /// pumpkin's two halves move 50 units up and down over 1 s, and the top half's end hides that
    /// pumpkin.
    /// </summary>
    private void _OnAfterTreatOrTreat()
    {
        if (b_inputLock)
        {
            return;
        }
        b_inputLock = true;

        AnimationBehavior lightAnim = AnimationLib.LerpAlphaColorChange(m_shineRend, 0f, 1f, 1f);
        lightAnim.onEnd = delegate ()
        {
            _ShowPumpkinResult(_WillUnlockNewOutfit());
        };

        // The open offsets are taken from the treat halves' positions and applied to whichever
        // pumpkin opens.
        Vector3 topOpenOffset = m_treatTopTrans.localPosition;
        topOpenOffset.y += 50f;
        Vector3 botOpenOffset = m_treatBotTrans.localPosition;
        botOpenOffset.y -= 50f;

        if (m_isActionTreat)
        {
            AnimationBehavior topAnimTreat = AnimationLib.LerpLocalPosGameObject(m_treatTopTrans.gameObject, topOpenOffset, 1f);
            topAnimTreat.onEnd = delegate ()
            {
                UtilityLib.SafeSetActive(m_thirdTreatTrans, false);
            };

            AnimationBehavior botAnimTreat = AnimationLib.LerpLocalPosGameObject(m_treatBotTrans.gameObject, botOpenOffset, 1f);
            botAnimTreat.onEnd = delegate ()
            {
            };
        }
        else
        {
            AnimationBehavior topAnimTrick = AnimationLib.LerpLocalPosGameObject(m_trickTopTrans.gameObject, topOpenOffset, 1f);
            topAnimTrick.onEnd = delegate ()
            {
                UtilityLib.SafeSetActive(m_thirdTrickTrans, false);
            };

            AnimationBehavior botAnimTrick = AnimationLib.LerpLocalPosGameObject(m_trickBotTrans.gameObject, botOpenOffset, 1f);
            botAnimTrick.onEnd = delegate ()
            {
            };
        }
    }

    /// <summary>
    /// True when the current category had at least one locked costume when the scene started. Treat
    /// with 3 locked indices gives true; trick with 0 locked gives false.
    /// </summary>
    private bool _WillUnlockNewOutfit()
    {
        if (m_isActionTreat && m_treatLockedOutfits.Count <= 0 ||
            !m_isActionTreat && m_trickLockedOutfits.Count <= 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Set on the first result, so any repeated call does nothing; once set, the back button works
    /// again.
    /// </summary>
    bool b_lockPrize = false;
    /// <summary>
    /// Shows the fourth stage with the outcome. A new costume picks a random locked index, unlocks
    /// it, shows the category header with counts, loads the costume character, wires the equip
    /// button and sets the guarantee counter from the new total. A duplicate shows its header,
    /// removes the character under smoke, pays coins or gems and lowers the counter by one. Unless
    /// the opening was paid with gems, the category's pumpkin count resets to 0 either way.
    /// </summary>
    private void _ShowPumpkinResult(bool isNewOutfit)
    {
        if (b_lockPrize)
        {
            return;
        }
        b_lockPrize = true;

        AnimationLib.LerpAlphaColorChange(m_shineRend, 1f, 0f, 0.2f);

        UtilityLib.SafeSetActive(m_thirdStage, false);
        UtilityLib.SafeSetActive(m_fourthStage, true);

        if (isNewOutfit)
        {
            // Keeps the stage-center parent of the old charroot, so the costume character is
            // placed in the same spot after the old one is destroyed.
            Transform charCenterParent = m_charObj.transform.parent.parent;
            UtilityLib.SafeDestroy(m_charObj);

            int randomIndex = 0;
            if (m_isActionTreat)
            {
                // Treat case: a total that stays below 16 after this unlock is a normal result;
                // reaching 16 is the final one, which swaps Next for a pulsing CG button and
                // unlocks big CG 4. For example, 14 unlocked shows "15/16", while 15 unlocked
                // shows "16/16" on the final path.
                if (m_treatOutfitTotal + 1 < 16)
                {
                    int randomOutfit = UnityEngine.Random.Range(0, m_treatLockedOutfits.Count);
                    randomIndex = m_treatLockedOutfits[randomOutfit];

                    SoundManager.Instance.PlaySFX(SoundManager.SfxID.Sparkle);

                    UtilityLib.SafeSetActive(m_treatHeader, true);
                    m_headerTitleText = m_treatHeader.transform.FindChild("ribbon/countLabel").GetComponent<TMPro.TextMeshPro>();
                    m_headerTitleText.text = Translator.Translate(Translator.WordType.EXTRA262).Replace("(action)", Translator.Translate(Translator.WordType.EXTRA236));

                    m_treatCounterText = m_treatHeader.transform.FindChild("countBoard/treat/countText").GetComponent<TMPro.TextMeshPro>();
                    // The counters show the rewarded category's start-of-scene total plus one and
                    // the other category's total unchanged; the plus marker is switched on next to
                    // the rewarded one.
                    UtilityLib.ChangeText(m_treatCounterText, (m_treatOutfitTotal+1).ToString() + "/16");
                    m_treatCounterText.color = Color.white;
                    UtilityLib.SafeSetActive(m_treatHeader.transform.FindChild("countBoard/treat/plusColor").gameObject, true);
                    m_trickCounterText = m_treatHeader.transform.FindChild("countBoard/trick/countText").GetComponent<TMPro.TextMeshPro>();
                    UtilityLib.ChangeText(m_trickCounterText, m_trickOutfitTotal.ToString() + "/16");

                    m_descriptionText = m_fourthStage.transform.FindChild("bottomText").GetComponent<TMPro.TextMeshPro>();
                    m_descriptionText.text = Translator.Translate(Translator.WordType.EXTRA263);

                    HalloweenData.UnlockCostume(randomIndex, false);
                    if (b_instantUnlock)
                    {
                        b_instantUnlock = false;
                    }
                    else
                    {
                        HalloweenData.SetTreatPumpkins(0);
                    }
                }
                else
                {
                    int randomOutfit = UnityEngine.Random.Range(0, m_treatLockedOutfits.Count);
                    randomIndex = m_treatLockedOutfits[randomOutfit];

                    // Next is replaced by the CG button, which pulses between its scale and 1.1
                    // times that scale to draw attention.
                    UtilityLib.SafeSetActive(m_nextButtonTrans, false);
                    UtilityLib.SafeSetActive(m_cgButtonTrans, true);
                    AnimationLib.PingPongLocalScaleGameObject(m_cgButtonTrans.gameObject, m_cgButtonTrans.localScale, m_cgButtonTrans.localScale * 1.1f, 1f, false);

                    SoundManager.Instance.PlaySFX(SoundManager.SfxID.Sparkle);

                    UtilityLib.SafeSetActive(m_treatHeader, true);
                    m_headerTitleText = m_treatHeader.transform.FindChild("ribbon/countLabel").GetComponent<TMPro.TextMeshPro>();
                    m_headerTitleText.text = Translator.Translate(Translator.WordType.EXTRA264).Replace("(action)", Translator.Translate(Translator.WordType.EXTRA236));

                    m_treatCounterText = m_treatHeader.transform.FindChild("countBoard/treat/countText").GetComponent<TMPro.TextMeshPro>();
                    UtilityLib.ChangeText(m_treatCounterText, "16/16");
                    m_treatCounterText.color = Color.white;
                    UtilityLib.SafeSetActive(m_treatHeader.transform.FindChild("countBoard/treat/plusColor").gameObject, true);
                    m_trickCounterText = m_treatHeader.transform.FindChild("countBoard/trick/countText").GetComponent<TMPro.TextMeshPro>();
                    UtilityLib.ChangeText(m_trickCounterText, m_trickOutfitTotal.ToString() + "/16");

                    m_descriptionText = m_fourthStage.transform.FindChild("bottomText").GetComponent<TMPro.TextMeshPro>();
                    m_descriptionText.text = Translator.Translate(Translator.WordType.EXTRA265).Replace("(action)", Translator.Translate(Translator.WordType.EXTRA236));
                    HalloweenData.UnlockCostume(randomIndex, false);
                    DataManager.Instance.UnlockBigCG(4); 

                    if (b_instantUnlock)
                    {
                        b_instantUnlock = false;
                    }
                    else
                    {
                        HalloweenData.SetTreatPumpkins(0);
                    }
                }
            }
            else
            {
                // The trick case checks the final condition first: 15 or more unlocked before this
                // reward makes it the final result with big CG 3; otherwise it is a normal result.
                if (m_trickOutfitTotal + 1 >= 16)
                {
                    int randomOutfit = UnityEngine.Random.Range(0, m_trickLockedOutfits.Count);
                    randomIndex = m_trickLockedOutfits[randomOutfit];

                    UtilityLib.SafeSetActive(m_nextButtonTrans, false);
                    UtilityLib.SafeSetActive(m_cgButtonTrans, true);
                    AnimationLib.PingPongLocalScaleGameObject(m_cgButtonTrans.gameObject, m_cgButtonTrans.localScale, m_cgButtonTrans.localScale * 1.1f, 1f, false);

                    SoundManager.Instance.PlaySFX(SoundManager.SfxID.Sparkle);

                    UtilityLib.SafeSetActive(m_trickHeader, true);
                    m_headerTitleText = m_trickHeader.transform.FindChild("ribbon/countLabel").GetComponent<TMPro.TextMeshPro>();
                    m_headerTitleText.text = Translator.Translate(Translator.WordType.EXTRA264).Replace("(action)", Translator.Translate(Translator.WordType.EXTRA235));

                    m_treatCounterText = m_trickHeader.transform.FindChild("countBoard/treat/countText").GetComponent<TMPro.TextMeshPro>();
                    UtilityLib.ChangeText(m_treatCounterText, m_treatOutfitTotal.ToString() + "/16");

                    m_trickCounterText = m_trickHeader.transform.FindChild("countBoard/trick/countText").GetComponent<TMPro.TextMeshPro>();
                    UtilityLib.ChangeText(m_trickCounterText, (m_trickOutfitTotal+1).ToString() + "/16");
                    m_trickCounterText.color = Color.white;
                    UtilityLib.SafeSetActive(m_trickHeader.transform.FindChild("countBoard/trick/plusColor").gameObject, true);

                    m_descriptionText = m_fourthStage.transform.FindChild("bottomText").GetComponent<TMPro.TextMeshPro>();
                    m_descriptionText.text = Translator.Translate(Translator.WordType.EXTRA265).Replace("(action)", Translator.Translate(Translator.WordType.EXTRA235));

                    HalloweenData.UnlockCostume(randomIndex, true);
                    DataManager.Instance.UnlockBigCG(3);
                    if (b_instantUnlock)
                    {
                        b_instantUnlock = false;
                    }
                    else
                    {
                        HalloweenData.SetTrickPumpkins(0);
                    }
                }
                else
                {
                    int randomOutfit = UnityEngine.Random.Range(0, m_trickLockedOutfits.Count);
                    randomIndex = m_trickLockedOutfits[randomOutfit];

                    SoundManager.Instance.PlaySFX(SoundManager.SfxID.Sparkle);

                    UtilityLib.SafeSetActive(m_trickHeader, true);
                    m_headerTitleText = m_trickHeader.transform.FindChild("ribbon/countLabel").GetComponent<TMPro.TextMeshPro>();
                    m_headerTitleText.text = Translator.Translate(Translator.WordType.EXTRA262).Replace("(action)", Translator.Translate(Translator.WordType.EXTRA235));

                    m_treatCounterText = m_trickHeader.transform.FindChild("countBoard/treat/countText").GetComponent<TMPro.TextMeshPro>();
                    UtilityLib.ChangeText(m_treatCounterText, m_treatOutfitTotal.ToString() + "/16");

                    m_trickCounterText = m_trickHeader.transform.FindChild("countBoard/trick/countText").GetComponent<TMPro.TextMeshPro>();
                    UtilityLib.ChangeText(m_trickCounterText, (m_trickOutfitTotal+1).ToString() + "/16");
                    m_trickCounterText.color = Color.white;
                    UtilityLib.SafeSetActive(m_trickHeader.transform.FindChild("countBoard/trick/plusColor").gameObject, true);

                    m_descriptionText = m_fourthStage.transform.FindChild("bottomText").GetComponent<TMPro.TextMeshPro>();
                    m_descriptionText.text = Translator.Translate(Translator.WordType.EXTRA263);
                    HalloweenData.UnlockCostume(randomIndex, true);

                    if (b_instantUnlock)
                    {
                        b_instantUnlock = false;
                    }
                    else
                    {
                        HalloweenData.SetTrickPumpkins(0);
                    }
                }
            }

            // Loads the costume character for the drawn index, passing true for the trick
            // category. The equip button exits to the character scene for that index and opens its
            // closet.
            PrefabID charPrefabID = HalloweenData.GetCostumePrefab(randomIndex, !m_isActionTreat);
            SVGAssetID headgearSprite = HalloweenData.GetHeadgearSVG(randomIndex, !m_isActionTreat, 0);
            m_charObj = ResourceLoader.GetResource(charPrefabID, false);

            Transform btnTrans = m_fourthStage.FindChild("equipNow button");
            UIButton equipButton = UILib.AddDefaultButton(btnTrans, delegate ()
            {
                SceneManager.Instance.ExitCurrentScene();
                SceneManager.Instance.SetCurrentSceneChild<SenpaiScene>(randomIndex);
                SenpaiScene.Instance.ShowSenpaiCloset(randomIndex);
            }, true);

            // For a character not yet seen, the equip button is hidden and Next and CG are moved
            // to x = 0. Below, that character's head is also tinted black instead of white.
            if (!DataManager.Instance.IsSenpaiSeen(randomIndex))
            {
                UtilityLib.SafeSetActive(btnTrans.gameObject, false);
                m_nextButtonTrans.localPosition = new Vector3(0.0f, m_nextButtonTrans.localPosition.y, m_nextButtonTrans.localPosition.z);
                m_cgButtonTrans.localPosition = new Vector3(0.0f, m_cgButtonTrans.localPosition.y, m_cgButtonTrans.localPosition.z);
            }
            equipButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress), null);

            Transform equipNowText = m_fourthStage.FindChild("equipNow button/text");
            equipButton.HoverOffDeleg = delegate ()
            {
                equipNowText.localPosition = new Vector3(36.0f, 10.0f, 0.0f);
            };
            equipButton.HoverOverDeleg = delegate ()
            {
                equipNowText.localPosition = new Vector3(36.0f, 5.0f, 0.0f);
            };

            if (m_charObj != null)
            {
                GameObject charRoot = new GameObject("charroot");
                charRoot.transform.parent = charCenterParent;
                charRoot.transform.localPosition = Vector3.zero;
                charRoot.transform.localScale = Vector3.one;
                m_charObj.transform.parent = charRoot.transform;
                m_charObj.transform.localPosition = Vector3.zero;
                charRoot.transform.localScale = Vector3.one * 0.5f;

                SVGImporter.SVGRenderer[] SVG = m_charObj.GetComponentsInChildren<SVGImporter.SVGRenderer>();
                if (SVG != null)
                {
                    int uiLayer = LayerMask.NameToLayer("UI");
                    for (int i = 0; i < SVG.Length; i++)
                    {
                        if (SVG[i] != null)
                        {
                            SVG[i].sortingOrder += 1000;
                            SVG[i].gameObject.layer = uiLayer;
                        }
                    }
                }

                GameScenePrefabAdjustments.AdjustCharFaceByCostumeEquipped(m_charObj, randomIndex);

                // In both branches the head receives the costume's headgear art (variant 0); only
                // the tint differs.
                if (DataManager.Instance.IsSenpaiSeen(randomIndex))
                {
                    m_charObj.transform.FindChild("torso/head").GetComponent<SVGImporter.SVGRenderer>().color = Color.white;
                    m_charObj.transform.FindChild("torso/head").GetComponent<SVGImporter.SVGRenderer>().vectorGraphics = ResourceLoader.GetResource(headgearSprite);
                }
                else
                {
                    m_charObj.transform.FindChild("torso/head").GetComponent<SVGImporter.SVGRenderer>().color = Color.black;
                    m_charObj.transform.FindChild("torso/head").GetComponent<SVGImporter.SVGRenderer>().vectorGraphics = ResourceLoader.GetResource(headgearSprite);
                }

                // Plays the idle animation of the scene's starting character index, not the drawn
                // one, and freezes it at speed 0.
                Animator charAnim = m_charObj.GetComponent<Animator>();
                if (charAnim != null)
                {
                    charAnim.Play(CharacterManager.m_characterIdleAnimation[m_charIndex]);
                    charAnim.speed = 0f;
                }
            }

            // Sets the category's guarantee counter from the total unlocked across both categories
            // after this reward: above 26 gives 4, above 19 gives 3, above 10 gives 2, above 5
            // gives 1, otherwise 0. For example, 7 trick + 4 treat + 1 = 12 sets 2.
            int totalOutfits = m_trickOutfitTotal + m_treatOutfitTotal + 1;
            if (totalOutfits > 26)
            {
                if (m_isActionTreat)
                {
                    HalloweenData.SetTreatGuaranteeCounter(4);
                }
                else
                {
                    HalloweenData.SetTrickGuaranteeCounter(4);
                }
            }
            else if (totalOutfits > 19)
            {
                if (m_isActionTreat)
                {
                    HalloweenData.SetTreatGuaranteeCounter(3);
                }
                else
                {
                    HalloweenData.SetTrickGuaranteeCounter(3);
                }
            }
            else if (totalOutfits > 10)
            {
                if (m_isActionTreat)
                {
                    HalloweenData.SetTreatGuaranteeCounter(2);
                }
                else
                {
                    HalloweenData.SetTrickGuaranteeCounter(2);
                }
            }
            else if (totalOutfits > 5)
            {
                if (m_isActionTreat)
                {
                    HalloweenData.SetTreatGuaranteeCounter(1);
                }
                else
                {
                    HalloweenData.SetTrickGuaranteeCounter(1);
                }
            }
            else
            {
                if (m_isActionTreat)
                {
                    HalloweenData.SetTreatGuaranteeCounter(0);
                }
                else
                {
                    HalloweenData.SetTrickGuaranteeCounter(0);
                }
            }
        }
        else
        {
            // Duplicate result: no costume is unlocked, and the header counters show the unchanged
            // totals.
            Transform charCenterParent = m_charObj.transform.parent.parent;
            UtilityLib.SafeDestroy(m_charObj);
            
            UtilityLib.SafeSetActive(m_duplicateHeader, true);
            m_headerTitleText = m_duplicateHeader.transform.FindChild("countLabel").GetComponent<TMPro.TextMeshPro>();
            m_headerTitleText.text = Translator.Translate(Translator.WordType.EXTRA266);

            m_treatCounterText = m_duplicateHeader.transform.FindChild("countBoard/treat/countText").GetComponent<TMPro.TextMeshPro>();
            UtilityLib.ChangeText(m_treatCounterText, m_treatOutfitTotal.ToString() + "/16");

            m_trickCounterText = m_duplicateHeader.transform.FindChild("countBoard/trick/countText").GetComponent<TMPro.TextMeshPro>();
            UtilityLib.ChangeText(m_trickCounterText, m_trickOutfitTotal.ToString() + "/16");

            if (m_isActionTreat)
            {
                if (b_instantUnlock)
                {
                    b_instantUnlock = false;
                }
                else
                {
                    HalloweenData.SetTreatPumpkins(0);
                }
            }
            else
            {
                if (b_instantUnlock)
                {
                    b_instantUnlock = false;
                }
                else
                {
                    HalloweenData.SetTrickPumpkins(0);
                }
            }

            m_descriptionText = m_fourthStage.transform.FindChild("bottomText").GetComponent<TMPro.TextMeshPro>();
            // The description depends on whether any costume is still locked in either category.
            if (m_treatOutfitTotal < 16 || m_trickOutfitTotal < 16)
            {
                m_descriptionText.text = Translator.Translate(Translator.WordType.EXTRA263);
            }
            else
            {
                m_descriptionText.text = Translator.Translate(Translator.WordType.EXTRA271);
            }

            // Hides the star, light and equip parts for a duplicate and moves Next to x = 0.
            UtilityLib.SafeSetActive(m_fourthStage.FindChild("star root").gameObject, false);
            UtilityLib.SafeSetActive(m_fourthStage.FindChild("light").gameObject, false);
            UtilityLib.SafeSetActive(m_fourthStage.FindChild("equipNow button").gameObject, false);

            Transform okBtn = m_fourthStage.FindChild("next button");
            okBtn.localPosition = new Vector3(0.0f, okBtn.localPosition.y, okBtn.localPosition.z);

            // Duplicate sequence. The sweat drop moves over 0.75 s, then the smoke scales in over
            // 0.75 s while fading from alpha 0.39 to 1. When the scale ends, the character is
            // destroyed, the reward is paid and the smoke fades out. The callback reads m_charObj
            // when it runs, so it removes the duplicate costume loaded further down.
            UtilityLib.SafeSetActive(m_expressionSweat, true);
            AnimationBehavior anim = AnimationLib.LerpLocalPosGameObject(m_expressionSweat, new Vector3(-100f, 100f, 0f), 0.75f);
            anim.onEnd = delegate ()
            {
                UtilityLib.SafeSetActive(m_smoke, true);
                AnimationBehavior smokeAnimScale = AnimationLib.LerpLocalScaleGameObject(m_smoke, Vector3.one, 0.75f);
                smokeAnimScale.onEnd = delegate ()
                {
                    UtilityLib.SafeDestroy(m_charObj);
                    UtilityLib.SafeSetActive(m_expressionSweat, false);

                    // Random.Range with int bounds excludes the upper bound, so it returns 0 to 4,
                    // and only 0, one case in five, pays gems; the rest pay 200 coins.
                    if (Random.Range(0, 5) == 0) // 20% Chance
                    {
                        UtilityLib.SafeSetActive(m_gemSet, true);
                        // The count-up runs from the clamped balance to the balance plus 5, also
                        // clamped to the maximum, e.g. 120 to 125 when the maximum is higher.
                        // IncreaseGems then adds 5 to the stored value.
                        int before = Mathf.Clamp((SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems), 0, GameParam.MAX_GEMS);
                        int goal = Mathf.Clamp((SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems) + 5, 0, GameParam.MAX_GEMS);
                        AnimationLib.CountAnimation(m_gemText, before, goal, 0.50f);
                        DataManager.Instance.IncreaseGems(5);
                    }
                    else
                    {
                        UtilityLib.SafeSetActive(m_coinSet, true);
                        int before = Mathf.Clamp((SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins), 0, GameParam.MAX_COINS);
                        int goal = Mathf.Clamp((SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins) + 200, 0, GameParam.MAX_COINS);
                        AnimationLib.CountAnimation(m_coinText, before, goal, 0.50f);
                        DataManager.Instance.IncreaseCoins(200);
                    }

                    AnimationBehavior smokeAnimAlpha = AnimationLib.LerpAlphaColorChange(m_smoke.GetComponent<SVGImporter.SVGRenderer>(), 1f, 0f, 0.5f);
                    smokeAnimAlpha.onEnd = delegate ()
                    {
                    };
                };

                AnimationBehavior smokeAnimAlpha = AnimationLib.LerpAlphaColorChange(m_smoke.GetComponent<SVGImporter.SVGRenderer>(), 0.39215687f, 1f, 0.5f);
                smokeAnimAlpha.onEnd = delegate ()
                {
                };
            };

            // Picks a random already-unlocked costume of the category to show before it disappears
            // in smoke.
            int randomIndex = 0;
            if (m_isActionTreat)
            {
                int randomOutfit = UnityEngine.Random.Range(0, m_treatUnlockedOutfits.Count);
                randomIndex = m_treatUnlockedOutfits[randomOutfit];                
            }
            else
            {
                int randomOutfit = UnityEngine.Random.Range(0, m_trickUnlockedOutfits.Count);
                randomIndex = m_trickUnlockedOutfits[randomOutfit];
            }

            PrefabID charPrefabID = HalloweenData.GetCostumePrefab(randomIndex, !m_isActionTreat);
            SVGAssetID headgearSprite = HalloweenData.GetHeadgearSVG(randomIndex, !m_isActionTreat, 0);
            // Same loading, equip wiring, placement and head tint as for a new costume, applied to
            // the drawn duplicate.
            m_charObj = ResourceLoader.GetResource(charPrefabID, false);

            Transform btnTrans = m_fourthStage.FindChild("equipNow button");
            UIButton equipButton = UILib.AddDefaultButton(btnTrans, delegate ()
            {
                SceneManager.Instance.ExitCurrentScene();
                SceneManager.Instance.SetCurrentSceneChild<SenpaiScene>(randomIndex);
                SenpaiScene.Instance.ShowSenpaiCloset(randomIndex);
            }, true);

            if (!DataManager.Instance.IsSenpaiSeen(randomIndex))
            {
                UtilityLib.SafeSetActive(btnTrans.gameObject, false);
                m_nextButtonTrans.localPosition = new Vector3(0.0f, m_nextButtonTrans.localPosition.y, m_nextButtonTrans.localPosition.z);
                m_cgButtonTrans.localPosition = new Vector3(0.0f, m_cgButtonTrans.localPosition.y, m_cgButtonTrans.localPosition.z);
            }
            equipButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress), null);

            Transform equipNowText = m_fourthStage.FindChild("equipNow button/text");
            equipButton.HoverOffDeleg = delegate ()
            {
                equipNowText.localPosition = new Vector3(36.0f, 10.0f, 0.0f);
            };
            equipButton.HoverOverDeleg = delegate ()
            {
                equipNowText.localPosition = new Vector3(36.0f, 5.0f, 0.0f);
            };

            if (m_charObj != null)
            {
                GameObject charRoot = new GameObject("charroot");
                charRoot.transform.parent = charCenterParent;
                charRoot.transform.localPosition = Vector3.zero;
                charRoot.transform.localScale = Vector3.one;
                m_charObj.transform.parent = charRoot.transform;
                m_charObj.transform.localPosition = Vector3.zero;
                charRoot.transform.localScale = Vector3.one * 0.5f;

                SVGImporter.SVGRenderer[] SVG = m_charObj.GetComponentsInChildren<SVGImporter.SVGRenderer>();
                if (SVG != null)
                {
                    int uiLayer = LayerMask.NameToLayer("UI");
                    for (int i = 0; i < SVG.Length; i++)
                    {
                        if (SVG[i] != null)
                        {
                            SVG[i].sortingOrder += 1000;
                            SVG[i].gameObject.layer = uiLayer;
                        }
                    }
                }

                GameScenePrefabAdjustments.AdjustCharFaceByCostumeEquipped(m_charObj, randomIndex);

                if (DataManager.Instance.IsSenpaiSeen(randomIndex))
                {
                    m_charObj.transform.FindChild("torso/head").GetComponent<SVGImporter.SVGRenderer>().color = Color.white;
                    m_charObj.transform.FindChild("torso/head").GetComponent<SVGImporter.SVGRenderer>().vectorGraphics = ResourceLoader.GetResource(headgearSprite);
                }
                else
                {
                    m_charObj.transform.FindChild("torso/head").GetComponent<SVGImporter.SVGRenderer>().color = Color.black;
                    m_charObj.transform.FindChild("torso/head").GetComponent<SVGImporter.SVGRenderer>().vectorGraphics = ResourceLoader.GetResource(headgearSprite);
                }

                Animator charAnim = m_charObj.GetComponent<Animator>();
                if (charAnim != null)
                {
                    charAnim.Play(CharacterManager.m_characterIdleAnimation[m_charIndex]);
                    charAnim.speed = 0f;
                }
            }

            // A duplicate lowers the category's guarantee counter by one; no lower bound is
            // applied here.
            if (m_isActionTreat)
            {
                int treatGuarantee = HalloweenData.GetTreatGuaranteeCounter();
                HalloweenData.SetTreatGuaranteeCounter(treatGuarantee - 1);
            }
            else
            {
                int trickGuarantee = HalloweenData.GetTrickGuaranteeCounter();
                HalloweenData.SetTrickGuaranteeCounter(trickGuarantee - 1);
            }
        }
    }

    private void _OnOkButtonPress()
    {
    }

    ///// CG
    private void _OnCGButtonPress()
    {
        // Shown only on a final result. It leaves the scene and opens the panning CG scene with
        // the treat or trick CG, according to m_isActionTreat. The third-stage branch mirrors the
        // back button's return to the second stage.
        if (m_thirdStage.gameObject.activeSelf)
        {
            UtilityLib.SafeSetActive(m_gemsObject, false);
            UtilityLib.SafeSetActive(m_coinsObject, false);
            UtilityLib.SafeSetActive(m_unlockGemsButtonTrans.gameObject, false);

            UtilityLib.SafeSetActive(m_secondStage, true);
            UtilityLib.SafeSetActive(m_charObj, true);
            UtilityLib.SafeSetActive(m_thirdStage, false);
            UtilityLib.SafeSetActive(m_thirdTreatTrans, false);
            UtilityLib.SafeSetActive(m_thirdTrickTrans, false);

            return;
        }

        if (SceneManager.Instance != null)
        {
            SceneManager.Instance.ExitCurrentScene();
            if (m_isActionTreat)
            {
                SceneManager.Instance.SetCurrentSceneChild<PanningCGScene>(PanningCGScene.BIGCGTYPE.TreatCG);
            }
            else
            {
                SceneManager.Instance.SetCurrentSceneChild<PanningCGScene>(PanningCGScene.BIGCGTYPE.TrickCG);
            }
        }
    }
}
