/*
 * Runs a tap-driven White Day gift scene in which one character, chosen by the index passed in,
 * hands over a heart box whose lid slides off to show a charm and a note. _InitializeScene records
 * the gift and unlocks, builds the prefab UI, poses the character and places the box, and
 * _SceneUpdate then moves one step forward per tap through boolean flags. Those flags are set
 * mostly from animation onEnd callbacks. For the boyfriend character, a second stage pans in a new
 * background and offers to equip it. Every path ends by fading to black and exiting, and launches
 * the White Day CG once the received-gift count equals DataManager.MAN_NUMBER.
 */
using System;
using PRIRORA;
using PRIRORA.UI;
using PRIRORA.Animation;
using UnityEngine;
using SVGImporter;
using TMPro;


/// <summary>
/// White day sequence.
/// </summary>

public class WhiteDaySequence : Scene
{
    /// <summary>
    /// Holds the prefab returned by Resources.Load at first, then the instantiated copy, so a
    /// non-null value also means the prefab was found.
    /// </summary>
    GameObject m_rootObj = null;
    Transform m_senpaiTransform = null;
    Transform m_characterBase = null;
    Transform m_heartBox = null;
    Transform m_heartLid = null;
    SVGRenderer m_charmRend = null;

    Transform m_specialTextTrans = null;
    TextMeshPro m_specialTextTMP = null;

    SpriteRenderer m_overlay = null;

    Transform m_charmTrans = null;
    SpriteRenderer m_overlayX = null;

    Transform m_BGOption = null;
    Transform m_sfxRoot = null;
    Transform m_useButton = null;
    Transform m_cancelButton = null;

    Transform m_newBGTrans = null;

    /// <summary>
    /// One-shot flags that _SceneUpdate polls each frame; each is handled only while a touch is
    /// active.
    /// </summary>
    bool m_showTrigger = false;
    bool m_isNoteShow = false;
    bool m_isSecondGift = false;
    bool m_finalExit = false;

    /// <summary>
    /// Stays -1 unless the scene is opened with at least one parameter.
    /// </summary>
    int m_senpaiIndex = -1;
    string m_senpaiName = string.Empty;
    /// <summary>
    /// When true, the gift is revealed at once and the note tap exits the scene instead of going on
    /// to the follow-up steps.
    /// </summary>
    bool m_showCharmOnly = false;
    
    public WhiteDaySequence()
        : base()
    {
    }

    /// <summary>
    /// param[0] must be an int character index; an optional bool in param[1] selects charm-only
    /// mode.
    /// </summary>
    protected override void _InitializeScene(params object[] param)
    {
        GameParam.WillCloseMenu = true;
        
        if (param != null)
        {
            m_senpaiIndex = (int) param[0];
            m_senpaiName = CharacterManager.Instance.GetCharacterFromIndex(m_senpaiIndex).CharacterName;

            if (param.Length >= 2)
            {
                m_showCharmOnly = (bool) param[1];
            }
        }

        // Marks the gift as received before the count check below, so the gift that completes the
        // set unlocks the CG in this same call.
        WhiteDayData.SetReceivedGift(m_senpaiIndex);
        WhiteDayData.UnlockWhiteDayOutfit(m_senpaiIndex);
        WhiteDayData.SetOutfitToWhiteDay(m_senpaiIndex);
        if (WhiteDayData.WhiteDayGiftsReceived() == DataManager.MAN_NUMBER)
        {
            WhiteDayData.UnlockWhiteDayCG();
        }

        // Only the character whose index matches the boyfriend index from the Christmas data
        // unlocks the background; the same comparison picks the branch in _AfterCharm.
        if (m_senpaiIndex == WinterChristmasData.GetBoyfriendIndex())
        {
            WhiteDayData.UnlockWhiteDayBG();
        }

        m_rootObj = Resources.Load<GameObject>("Prefabs/March Major/WhiteDayRoot");
        if (m_rootObj != null)
        {
            m_rootObj = Instantiate(m_rootObj) as GameObject;
            m_rootObj.transform.localScale = Main.Instance.AspectScale;
            // Parents the instance to the scene Root, so _PauseScene and _UnpauseScene hide and
            // show it together with the rest of the scene.
            m_rootObj.transform.parent = Root.transform;
        }

        UILib.AutoPositionOnScreen(m_rootObj);

        Transform tempTrans1 = m_rootObj.transform.FindChild("overlay");
        // Scales the overlay sprite to the screen size in pixels so that it covers the whole view;
        // overlayX and the useBG overlay get the same treatment.
        UtilityLib.SetLossyScale(tempTrans1, new Vector3(Screen.width, Screen.height, 1.0f));
        if (tempTrans1 != null)
        {
            m_overlay = tempTrans1.GetComponent<SpriteRenderer>();
        }

        Transform tempTrans4 = m_rootObj.transform.FindChild("overlayX");
        UtilityLib.SetLossyScale(tempTrans4, new Vector3(Screen.width, Screen.height, 1.0f));
        if (tempTrans4 != null)
        {
            m_overlayX = tempTrans4.GetComponent<SpriteRenderer>();
        }

        m_BGOption = m_rootObj.transform.FindChild("useBG");
        if (m_BGOption != null)
        {
            Transform overlay = m_BGOption.FindChild("overlay");
            UtilityLib.SetLossyScale(overlay, new Vector3(Screen.width, Screen.height, 1.0f));

            Transform noteText = m_BGOption.FindChild("ribbon/noteText");
            UtilityLib.ChangeText(noteText, WhiteDayData.WhiteDayStrings(7));

            // sfxRoot is the part that _SceneUpdate shrinks to 0.8 before the use and cancel
            // buttons appear.
            m_sfxRoot = m_BGOption.FindChild("cafe29/sfxRoot");

            m_useButton = m_BGOption.FindChild("ok button");
            if (m_useButton != null)
            {
                string okStr = Translator.Translate(Translator.WordType.EXTRA280);
                
                Transform okText = m_useButton.FindChild("text");
                if (okText != null)
                {
                    TextMeshPro tempOkText = okText.GetComponent<TextMeshPro>();
                    UtilityLib.ChangeText(tempOkText, okStr);
                    
                    Transform shadowText = okText.FindChild("text");
                    if (shadowText != null)
                    {
                        TextMeshPro tempShadow = shadowText.GetComponent<TextMeshPro>();
                        UtilityLib.ChangeText(tempShadow, okStr);
                    }
                }
                
                // Equips theme 28 in saved data, applies it to the game scene, then either
                // launches the CG or fades out and exits, using the same test as _AfterCharm.
                UIButton okButt = UILib.AddDefaultButton(m_useButton, delegate()
                {
                    if (DataManager.Instance != null)
                    {
                        DataManager.Instance.SetEquippedTheme(28);
                    }

                    GameScene.Instance.ResetTheme(28);

                    if (WhiteDayData.WhiteDayGiftsReceived() == DataManager.MAN_NUMBER)
                    {
                        _LaunchWhiteDayCG();
                    }
                    else
                    {
                        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, delegate()
                        {
                            SceneManager.Instance.ExitCurrentScene();
                        });
                    }
                }, true);

                okButt.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
                    ResourceLoader.GetResource(SVGAssetID.BlueButtonPress), null);

                // The label sits at y = 10 when not hovered and drops to y = 5 while hovered, for
                // a press effect.
                okButt.HoverOffDeleg = delegate()
                {
                    okText.localPosition = new Vector3(0.0f, 10.0f, 0.0f);
                };

                okButt.HoverOverDeleg = delegate()
                {
                    okText.localPosition = new Vector3(0.0f, 5.0f, 0.0f);
                };
            }

            m_cancelButton = m_BGOption.FindChild("cancel button");
            if (m_cancelButton != null)
            {
                string cancelStr = Translator.Translate(Translator.WordType.BACK);

                Transform okText = m_cancelButton.FindChild("text");
                if (okText != null)
                {
                    TextMeshPro tempOkText = okText.GetComponent<TextMeshPro>();
                    UtilityLib.ChangeText(tempOkText, cancelStr);
                    
                    Transform shadowText = okText.FindChild("text");
                    if (shadowText != null)
                    {
                        TextMeshPro tempShadow = shadowText.GetComponent<TextMeshPro>();
                        UtilityLib.ChangeText(tempShadow, cancelStr);
                    }
                }

                // Behaves like the use button but leaves the theme unchanged.
                UIButton cancelButt = UILib.AddDefaultButton(m_cancelButton, delegate()
                {
                    if (WhiteDayData.WhiteDayGiftsReceived() == DataManager.MAN_NUMBER)
                    {
                        _LaunchWhiteDayCG();
                    }
                    else
                    {
                        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, delegate()
                        {
                            SceneManager.Instance.ExitCurrentScene();
                        });
                    }
                }, true);

                cancelButt.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
                    ResourceLoader.GetResource(SVGAssetID.RedButtonPress), null);

                // This okText is the cancel button's own label, a separate local from the one in
                // the use-button block, so each closure moves only its own text.
                cancelButt.HoverOffDeleg = delegate()
                {
                    okText.localPosition = new Vector3(0.0f, 10.0f, 0.0f);
                };

                cancelButt.HoverOverDeleg = delegate()
                {
                    okText.localPosition = new Vector3(0.0f, 5.0f, 0.0f);
                };
            }

            // Both buttons stay hidden until the final tap after the background pan.
            UtilityLib.SafeSetActive(m_useButton, false);
            UtilityLib.SafeSetActive(m_cancelButton, false);
        }

        m_charmTrans = m_rootObj.transform.FindChild("noteCharm");
        if (m_charmTrans != null)
        {
            Transform greetingText = m_charmTrans.FindChild("greetingText");
            // Index 0 of the note text gives the greeting and index 1 gives the body.
            UtilityLib.ChangeText(greetingText, WhiteDayData.GetSenpaiNoteWhiteDay(m_senpaiIndex, 0));

            Transform messageText = m_charmTrans.FindChild("noteText");
            UtilityLib.ChangeText(messageText, WhiteDayData.GetSenpaiNoteWhiteDay(m_senpaiIndex, 1));

            Transform sigText = m_charmTrans.FindChild("nameText");
            UtilityLib.ChangeText(sigText, m_senpaiName);

            SVGRenderer tempLogo = m_charmTrans.FindChild("head").GetComponent<SVGRenderer>();
            tempLogo.vectorGraphics = CharacterManager.Instance.GetCharacterFromIndex(m_senpaiIndex).GetCharacterFaceSVG();
        }

        Transform backButt = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
        if (backButt != null)
        {
            // The on-screen back button reuses the device back handler, which exits at once
            // without a fade.
            UIButton backButtConv = UILib.AddDefaultButton(backButt, OnDeviceBackButtonPress, true);
            backButtConv.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
                ResourceLoader.GetResource(SVGAssetID.BackButtonPress), null);
        }

        m_newBGTrans = m_rootObj.transform.FindChild("UPPER_LEFT/BGRoot/newBG");

        Transform midCenter = m_rootObj.transform.FindChild("MIDDLE_CENTER");
        if (midCenter != null)
        {
            m_specialTextTrans = midCenter.FindChild("specialText");
            if (m_specialTextTrans != null)
            {
                m_specialTextTMP = m_specialTextTrans.FindChild("noteText").GetComponent<TextMeshPro>();

                string giftString = string.Empty;
                // String 4 is used for the boyfriend character and string 3 for everyone else,
                // with "(name)" replaced by the character's name.
                if (m_senpaiIndex != WinterChristmasData.GetBoyfriendIndex())
                {
                    giftString = WhiteDayData.WhiteDayStrings(3).Replace("(name)", m_senpaiName);
                }
                else
                {
                    giftString = WhiteDayData.WhiteDayStrings(4).Replace("(name)", m_senpaiName);
                }

                UtilityLib.ChangeText(m_specialTextTMP, giftString);

                TextMeshPro distText = m_specialTextTrans.FindChild("popup/tap").GetComponent<TextMeshPro>();
                UtilityLib.ChangeText(distText, Translator.Translate(Translator.WordType.EXTRA191));
            }

            Transform deliveryRoot = midCenter.FindChild("delivery");
            if (deliveryRoot != null)
            {
                m_characterBase = deliveryRoot.FindChild("charBase");
                m_heartBox = deliveryRoot.FindChild("heartBox");

                if (m_heartBox != null)
                {
                    Transform charmObj = m_heartBox.FindChild("charm");
                    if (charmObj != null)
                    {
                        m_charmRend = charmObj.GetComponent<SVGRenderer>();

                        if (m_charmRend != null)
                        {
                            m_charmRend.vectorGraphics = WhiteDayData.GetWhiteDayCharm(m_senpaiIndex);
                        }
                    }

                    m_heartLid = m_heartBox.FindChild("lid");
                }
            }
        }

        // Loads the character prefab for the White Day outfit set during this initialisation and
        // parents it under charBase at identity scale, position and rotation.
        m_senpaiTransform = ResourceLoader.GetResource(WhiteDayData.GetWhiteDayOutfit(m_senpaiIndex), false).transform;
        GameScenePrefabAdjustments.AdjustCharFaceByCostumeEquipped(m_senpaiTransform.gameObject, m_senpaiIndex);

        Animator tempAnim = m_senpaiTransform.GetComponent<Animator>();
        m_senpaiTransform.parent = m_characterBase;
        m_senpaiTransform.localScale = Vector3.one;
        m_senpaiTransform.localPosition = Vector3.zero;
        m_senpaiTransform.localEulerAngles = Vector3.zero;
        // Called without padding, so the body parts get sorting orders from 845 to 852.
        _FixSenpaiLayering(m_senpaiTransform.gameObject);
        if (tempAnim != null)
        {
            // Starts BoxCatch at 90% of its normalized time and sets speed to 0, so the character
            // holds that single frame.
            tempAnim.Play("BoxCatch", 0, 0.9f);
            tempAnim.speed = 0.0f;
        }

        // Places the box at the torso's world position, shifted left by 120 units times the
        // horizontal aspect scale; for example, at AspectScale.x = 1.5 it sits 180 units left.
        Transform transTrans = m_senpaiTransform.FindChild("torso");
        Vector3 tempBoxPos = transTrans.position;
        tempBoxPos.x -= (120.0f*Main.Instance.AspectScale.x);
        m_heartBox.position = tempBoxPos;

        if (GameScene.Instance != null && !m_showCharmOnly)
        {
            // The game scene underneath is hidden for the full sequence but stays visible in
            // charm-only mode.
            GameScene.Instance.Root.SetActive(false);
        }

        if (m_showCharmOnly)
        {
            _RevealGift();
        }

        // Fades back in only when the scene was entered through a black fade-in.
        if (TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN)
        {
            TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
        }
    }

    /// <summary>
    /// Reports the scene as initialised once the root prefab has loaded.
    /// </summary>
    protected override bool _HasInitializeScene()
    {
        if (m_rootObj == null)
        {
            return false;
        }

        return true;
    }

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
        _SceneUpdate();
    }

    protected override void _DisposeScene()
    {
    }

    /// <summary>
    /// Plays the confirm sound and exits immediately, skipping the reveal and any CG launch.
    /// </summary>
    public override void OnDeviceBackButtonPress()
    {
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }

        if (SceneManager.Instance != null)
        {
            SceneManager.Instance.ExitCurrentScene();
        }
    }

    /// <summary>
    /// Advances one step per tap. Each flag is cleared before its step runs, so a touch held over
    /// several frames does not repeat it; m_isNoteShow is set only at the end of the reveal
    /// animations, so taps during them do nothing.
    /// </summary>
    void _SceneUpdate()
    {
        if (!m_showTrigger && TapHandler.TouchCount > 0)
        {
            m_showTrigger = true;

            _RevealGift();
        }

        if (m_isNoteShow && TapHandler.TouchCount > 0)
        {
            // In charm-only mode the note tap fades out and exits, skipping the boyfriend
            // background and the CG check.
            if (m_showCharmOnly)
            {
                TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, delegate()
                {
                    SceneManager.Instance.ExitCurrentScene();
                });
            }
            else
            {
                m_isNoteShow = false;

                _AfterCharm();
            }
        }

        if (m_isSecondGift && TapHandler.TouchCount > 0)
        {
            m_isSecondGift = false;

            _PresentBG();
        }

        // Set when the background pan finishes; the tap shrinks sfxRoot, hides the caption and
        // shows the useBG panel, and the buttons appear only after the 0.15 s shrink ends.
        if (m_finalExit && TapHandler.TouchCount > 0)
        {
            m_finalExit = false;

            AnimationBehavior tempBehav = AnimationLib.LerpLocalScaleGameObject(m_sfxRoot.gameObject, Vector3.one*0.8f,
                0.15f);
            tempBehav.onEnd = delegate()
            {
                UtilityLib.SafeSetActive(m_useButton, true);
                UtilityLib.SafeSetActive(m_cancelButton, true);
            };
            
            UtilityLib.SafeSetActive(m_specialTextTrans, false);
            UtilityLib.SafeSetActive(m_BGOption, true);
        }
    }

    /// <summary>
    /// Chains its animations through onEnd so they run in order: the overlay fades to alpha 0.647
    /// while the box moves to its local origin and scales to 0.8 over 0.5 s; then the lid moves for
    /// 1 s; then overlayX fades in over 0.1 s; finally the charm note is shown and the note-tap
    /// step is armed.
    /// </summary>
    void _RevealGift()
    {
        UtilityLib.SafeSetActive(m_specialTextTrans, false);

        AnimationLib.LerpAlphaColorChange(m_overlay, 0.0f, 0.647058824f, 0.5f);
        AnimationLib.LerpLocalPosGameObject(m_heartBox.gameObject, Vector3.zero, 0.5f);

        AnimationBehavior tempBehav1 = AnimationLib.LerpLocalScaleGameObject(m_heartBox.gameObject, Vector3.one*0.8f, 0.5f);
        tempBehav1.onEnd = delegate()
        {
            // The lid's target world position is Vector3.left times 800 times the horizontal
            // aspect scale, which gives x = -800 at scale 1.
            AnimationBehavior tempBehav2 = AnimationLib.LerpWorldPosGameObject(m_heartLid.gameObject,
                Vector3.left * 800.0f * Main.Instance.AspectScale.x, 1.0f, false);
            tempBehav2.onEnd = delegate()
            {
                AnimationBehavior tempBehav3 = AnimationLib.LerpAlphaColorChange(m_overlayX, 0.0f,
                    0.784313725f, 0.1f);
                tempBehav3.onEnd = delegate()
                {
                    UtilityLib.SafeSetActive(m_charmTrans, true);

                    m_isNoteShow = true;
                };
            };
        };
    }

    /// <summary>
    /// For the boyfriend character, removes the charm, lid and box and fades overlayX out over 0.1
    /// s, then shows string 5 and arms the second-gift tap. For the others, it launches the CG when
    /// every gift has been received and otherwise fades out and exits.
    /// </summary>
    void _AfterCharm()
    {
        if (m_senpaiIndex == WinterChristmasData.GetBoyfriendIndex())
        {
            UtilityLib.SafeSetActive(m_charmTrans, false);
            UtilityLib.SafeSetActive(m_heartLid, false);

            AnimationLib.LerpLocalScaleGameObject(m_heartBox.gameObject, Vector3.zero, 0.1f);

            AnimationBehavior tempBehav = AnimationLib.LerpAlphaColorChange(m_overlayX, 0.784313725f,
                0.0f, 0.1f);
            tempBehav.onEnd = delegate()
            {
                UtilityLib.ChangeText(m_specialTextTMP,
                    WhiteDayData.WhiteDayStrings(5).Replace("(name)", m_senpaiName));
                UtilityLib.SafeSetActive(m_specialTextTrans, true);

                m_isSecondGift = true;
            };
        }
        else if (WhiteDayData.WhiteDayGiftsReceived() == DataManager.MAN_NUMBER)
        {
            _LaunchWhiteDayCG();
        }
        else
        {
            TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, delegate()
            {
                SceneManager.Instance.ExitCurrentScene();
            });
        }
    }

    /// <summary>
    /// The background is scaled to 1.07 when ads are on and 1.16 otherwise, placed at local (0, 80)
    /// and panned to x = -1605 over 5 s; the final tap is armed and the tap prompt shown only when
    /// the pan ends.
    /// </summary>
    void _PresentBG()
    {
        if (GameParam.IsAdsOn)
        {
            m_newBGTrans.localScale = Vector3.one*1.07f;
        }
        else
        {
            m_newBGTrans.localScale = Vector3.one*1.16f;
        }

        Vector3 tempPos1 = m_newBGTrans.localPosition;
        tempPos1.y = 80.0f;
        tempPos1.x = 0.0f;
        m_newBGTrans.localPosition = tempPos1;
        
        Vector3 tempPos2 = m_newBGTrans.localPosition;
        tempPos2.x = -1605.0f;
        AnimationBehavior tempBehav = AnimationLib.LerpLocalPosGameObject(m_newBGTrans.gameObject, tempPos2, 5.0f);
        tempBehav.onEnd = delegate()
        {
            m_finalExit = true;

            UtilityLib.SafeSetActive(m_specialTextTrans.FindChild("popup/tap"), true);
        };

        Animator tempAnim = m_senpaiTransform.GetComponent<Animator>();
        if (tempAnim != null)
        {
            // Rewinds BoxCatch to its start, freezes it and disables the Animator, so the manual
            // pose set below is not overwritten.
            tempAnim.Play("BoxCatch", 0, 0.0f);
            tempAnim.speed = 0.0f;
            tempAnim.enabled = false;
        }

        m_senpaiTransform.localScale = Vector3.one*0.8f;
        m_senpaiTransform.localPosition = new Vector3(175.0f, -340.0f, 0.0f);
        // A padding of 970 lifts every body part above the new background, so the torso moves from
        // 848 to 1818.
        _FixSenpaiLayering(m_senpaiTransform.gameObject, 970);

        UtilityLib.SafeSetActive(m_newBGTrans, true);

        // The prompt is hidden here and shown again by the pan's onEnd callback.
        UtilityLib.SafeSetActive(m_specialTextTrans.FindChild("popup/tap"), false);
        UtilityLib.ChangeText(m_specialTextTMP, WhiteDayData.WhiteDayStrings(6));
    }

    /// <summary>
    /// Exits the current scene before launching the CG, both inside the fade-in callback, so the CG
    /// opens only after the screen is black.
    /// </summary>
    void _LaunchWhiteDayCG()
    {
        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, delegate()
        {
            SceneManager.Instance.ExitCurrentScene();

            WhiteDayData.LaunchWhiteDayCG();
        });
    }

    /// <summary>
    /// Gives each body-part renderer that is found a fixed sortingOrder plus padding and puts it on
    /// layer 5. With padding 0, the right arm chain is drawn in front (850 to 852), the head at 849
    /// sits above the torso at 848, and the left arm chain, legs and cupid back sit behind it (847
    /// down to 845). A null object is ignored, and parts that are not found are skipped.
    /// </summary>
    void _FixSenpaiLayering(GameObject charObj, int padding = 0)
    {
        if (charObj == null)
        {
            return;
        }

        // The torso block runs only when torso/head exists.
        if (charObj.transform.FindChild("torso/head") != null)
        {
            charObj.transform.FindChild("torso").GetComponent<SVGRenderer>().sortingOrder = 848 + padding;
            charObj.transform.FindChild("torso").gameObject.layer = 5; //UI layer so it is always on top;
        }

        if (charObj.transform.FindChild("torso/head") != null)
        {
            charObj.transform.FindChild("torso/head").GetComponent<SVGRenderer>().sortingOrder = 849 + padding;
            charObj.transform.FindChild("torso/head").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("torso/rightShoulder") != null)
        {
            charObj.transform.FindChild("torso/rightShoulder").GetComponent<SVGRenderer>().sortingOrder = 850 + padding;
            charObj.transform.FindChild("torso/rightShoulder").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("torso/rightShoulder/rightArm") != null)
        {
            charObj.transform.FindChild("torso/rightShoulder/rightArm").GetComponent<SVGRenderer>().sortingOrder =
                851 + padding;
            charObj.transform.FindChild("torso/rightShoulder/rightArm").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("torso/rightShoulder/rightArm/rightHand") != null)
        {
            charObj.transform.FindChild("torso/rightShoulder/rightArm/rightHand").GetComponent<SVGRenderer>().
                sortingOrder = 852 + padding;
            charObj.transform.FindChild("torso/rightShoulder/rightArm/rightHand").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("torso/leftShoulder") != null)
        {
            charObj.transform.FindChild("torso/leftShoulder").GetComponent<SVGRenderer>().sortingOrder = 847 + padding;
            charObj.transform.FindChild("torso/leftShoulder").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("torso/leftShoulder/leftArm") != null)
        {
            charObj.transform.FindChild("torso/leftShoulder/leftArm").GetComponent<SVGRenderer>().sortingOrder = 846 + padding;
            charObj.transform.FindChild("torso/leftShoulder/leftArm").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("torso/leftShoulder/leftArm/leftHand") != null)
        {
            charObj.transform.FindChild("torso/leftShoulder/leftArm/leftHand").GetComponent<SVGRenderer>().
                sortingOrder = 845 + padding;
            charObj.transform.FindChild("torso/leftShoulder/leftArm/leftHand").gameObject.layer = 5;
        }

        // Thighs and feet hang directly under the character root, not under the torso.
        if (charObj.transform.FindChild("rightThigh") != null)
        {
            charObj.transform.FindChild("rightThigh").GetComponent<SVGRenderer>().sortingOrder = 847 + padding;
            charObj.transform.FindChild("rightThigh").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("leftThigh") != null)
        {
            charObj.transform.FindChild("leftThigh").GetComponent<SVGRenderer>().sortingOrder = 846 + padding;
            charObj.transform.FindChild("leftThigh").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("rightThigh/rightFoot") != null)
        {
            charObj.transform.FindChild("rightThigh/rightFoot").GetComponent<SVGRenderer>().sortingOrder = 846 + padding;
            charObj.transform.FindChild("rightThigh/rightFoot").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("leftThigh/leftFoot") != null)
        {
            charObj.transform.FindChild("leftThigh/leftFoot").GetComponent<SVGRenderer>().sortingOrder = 845 + padding;
            charObj.transform.FindChild("leftThigh/leftFoot").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("torso/cupid back") != null)
        {
            charObj.transform.FindChild("torso/cupid back").GetComponent<SVGRenderer>().sortingOrder = 845 + padding;
            charObj.transform.FindChild("torso/cupid back").gameObject.layer = 5;
        }

        // The midThigh paths cover an outfit rig with one central thigh, and each of its leg and
        // foot parts is set to 845.
        if (charObj.transform.FindChild("midThigh") != null)
        {
            charObj.transform.FindChild("midThigh").GetComponent<SVGRenderer>().sortingOrder = 847 + padding;
            charObj.transform.FindChild("midThigh").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("midThigh/midLeg") != null)
        {
            charObj.transform.FindChild("midThigh/midLeg").GetComponent<SVGRenderer>().sortingOrder = 846 + padding;
            charObj.transform.FindChild("midThigh/midLeg").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("midThigh/midLeg/rightFoot") != null)
        {
            charObj.transform.FindChild("midThigh/midLeg/rightFoot").GetComponent<SVGRenderer>().sortingOrder =
                845 + padding;
            charObj.transform.FindChild("midThigh/midLeg/rightFoot").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("midThigh/midLeg/leftFoot") != null)
        {
            charObj.transform.FindChild("midThigh/midLeg/leftFoot").GetComponent<SVGRenderer>().sortingOrder = 845 + padding;
            charObj.transform.FindChild("midThigh/midLeg/leftFoot").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("midThigh/midLeg/rightLeg") != null)
        {
            charObj.transform.FindChild("midThigh/midLeg/rightLeg").GetComponent<SVGRenderer>().sortingOrder = 845 + padding;
            charObj.transform.FindChild("midThigh/midLeg/rightLeg").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("midThigh/midLeg/leftLeg") != null)
        {
            charObj.transform.FindChild("midThigh/midLeg/leftLeg").GetComponent<SVGRenderer>().sortingOrder = 845 + padding;
            charObj.transform.FindChild("midThigh/midLeg/leftLeg").gameObject.layer = 5;
        }
    }
}
