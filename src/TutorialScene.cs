/*
 * Shows a tutorial overlay whose content depends on GameParam.CurrentTutorialState. Each
 * initialization localizes every text under the passed root object, hides all sections and wires
 * the OK button. It then either activates one numbered popup page directly or runs a chain of
 * scale and flicker animations whose end callbacks reveal the page. The OK button and the delayed
 * coroutine both lead into _OnExitScene, which advances or keeps the tutorial state, hides the
 * root and asks SceneManager to leave the scene. In the FINAL state the first exit re-runs
 * initialization to show a second page, and only the second exit marks the tutorial DONE.
 */
using UnityEngine;
using System.Collections;
using PRIRORA.UI;

public class TutorialScene : Scene
{
    /// <summary>
    /// Count of numbered children "0".."6" under the popup; each page loop walks all of them and
    /// activates exactly the one whose index matches the current page.
    /// </summary>
    private const int POPUP_NUM = 7;
    
    /// <summary>
    /// Becomes true only in _OnExitScene while the state is FINAL. Nothing shown resets it, so the
    /// first FINAL pass shows page 5 with its animation and every later pass on this instance shows
    /// page 6.
    /// </summary>
    private bool m_hasSeenHint;
    /// <summary>
    /// Set at the end of _InitializeScene, including after the default branch has already exited.
    /// An empty param array returns before this, so it stays false.
    /// </summary>
    private bool m_hasInitialized;

    /// <summary>
    /// Root of the tutorial UI, taken from param[0]; _OnExitScene reuses it to hide the overlay and
    /// to run initialization again.
    /// </summary>
    private GameObject m_rootObj;

    /// <summary>
    /// Expects param[0] to be a GameObject; the cast throws if it is another type. Every call
    /// repeats the full setup, so it is safe to re-enter from _OnExitScene: texts are reassigned
    /// and all sections are hidden again before a state branch runs.
    /// </summary>
    protected override void _InitializeScene(params object[] param)
    {
        if (param.Length < 1)
        {
            return;
        }

        m_rootObj = (GameObject)param[0];
        GameParam.WillCloseMenu = true;
        m_rootObj.SetActive(true);

        Transform ribbonTrans = m_rootObj.transform.FindChild("UPPER_CENTER/ribbon");
        // Texts are looked up by slash-separated child paths from the root, so renaming a child in
        // the prefab silently breaks the matching lookup.
        UtilityLib.ChangeText(m_rootObj.transform.FindChild("UPPER_CENTER/ribbon/title"), Translator.Translate(Translator.WordType.TUTORIAL9));
        
        Transform okTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/ok button");
        UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/ok button/text"), Translator.Translate(Translator.WordType.OK));
        // The OK label and its nested child both receive the same translated string.
        UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/ok button/text/text"), Translator.Translate(Translator.WordType.OK));
        
        Transform popupTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/popup");
        // This sets the default popup title on every call; the FINAL, EQUIP_COFFEE_TEXT and
        // PART_ANIMATION2 branches overwrite it through popupTitle, and the next initialization
        // restores the default.
        UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/popup/title"), Translator.Translate(Translator.WordType.TUTORIAL10));
        UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/popup/0/text"), Translator.Translate(Translator.WordType.TUTORIAL11));
        UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/popup/1/text1"), Translator.Translate(Translator.WordType.TUTORIAL12));
        UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/popup/1/text2"), Translator.Translate(Translator.WordType.TUTORIAL13));
        UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/popup/2/text1"), Translator.Translate(Translator.WordType.TUTORIAL15));
        UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/popup/2/text2"), Translator.Translate(Translator.WordType.TUTORIAL16));
        UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/popup/3/text2"), Translator.Translate(Translator.WordType.TUTORIAL17));
        UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/popup/4/text1"), Translator.Translate(Translator.WordType.TUTORIAL18));

        UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/popup/5/ribbon/title"), Translator.Translate(Translator.WordType.TUTLABEL4));
        UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/popup/5/text1"), Translator.Translate(Translator.WordType.INTERACTION10));
        UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/popup/5/text2"), Translator.Translate(Translator.WordType.TUTORIAL8));
        // Page 6 gets only its body text here; its title comes from popupTitle in the second FINAL
        // pass.
        UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/popup/6/text2"), Translator.Translate(Translator.WordType.TUTORIAL20));

        // Kept so animation callbacks can replace the shared title per page: FAQ2_12 for page 2,
        // TUTORIAL14 for page 4, TUTORIAL19 for page 6.
        Transform popupTitle = popupTrans.FindChild("title");

        // The second popup acts as a three-row checklist. Rows "0".."2" each have a "check" child,
        // and the branches tick as many rows as steps completed, then move the star and flash to
        // the row being started.
        Transform secondPopup = m_rootObj.transform.FindChild("MIDDLE_CENTER/popup2");
        UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/popup2/0/text"), Translator.Translate(Translator.WordType.TUTORIAL10));
        UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/popup2/1/text"), Translator.Translate(Translator.WordType.FAQ2_12));
        UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/popup2/2/text"), Translator.Translate(Translator.WordType.TUTORIAL14));
        
        Transform secondStar = secondPopup.FindChild("star root");

        Transform bgTrans = m_rootObj.transform.FindChild("bg");
        // This star sits under the ribbon and is animated only in START_ANIMATION; the checklist
        // uses the separate secondStar.
        Transform starRoot = ribbonTrans.FindChild("star root");
        Transform pageNumberTrans = ribbonTrans.FindChild("page number");

        Transform flashTrans = secondPopup.FindChild("flash");
        SVGImporter.SVGRenderer flashRend = flashTrans.GetComponent<SVGImporter.SVGRenderer>();

        Transform indiTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/indicator");

        // Everything starts hidden so each state branch turns on only what it needs. In a repeated
        // FINAL call this also removes the first pass's ribbon and checklist. Indicator children
        // are not touched here, so their active states carry over between calls.
        UtilityLib.SafeSetActive(popupTrans, false);
        UtilityLib.SafeSetActive(ribbonTrans, false);
        UtilityLib.SafeSetActive(okTrans, false);
        UtilityLib.SafeSetActive(bgTrans, false);
        UtilityLib.SafeSetActive(secondPopup, false);
        UtilityLib.SafeSetActive(secondStar, false);
        UtilityLib.SafeSetActive(indiTrans, false);

        // Alpha 0 keeps the flash invisible until a flicker animation runs or a branch sets it to
        // opaque white.
        flashRend.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);

        // Plays the confirm sound only when a SoundManager exists, then routes through
        // _OnExitScene, which decides from the current state what closing means.
        UIButton okButt = UILib.AddDefaultButton(okTrans, delegate()
        {
            if (SoundManager.Instance != null)
            {
                SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
            }
            _OnExitScene();
        }, true);
        okButt.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress), null);

        Transform textTrans2 = okTrans.FindChild("text");
        MeshRenderer textMesh2 = textTrans2.GetComponent<MeshRenderer>();
        // Hover-off puts the label back at y = 5 and shows it. Hover-over drops it to y = -3.48
        // and hides its mesh while the button shows the BlueButtonPress sprite.
        okButt.HoverOffDeleg = delegate()
        {
            textTrans2.localPosition = new Vector3(0.0f, 5.0f, 0.0f);
            textMesh2.enabled = true;
        };
        okButt.HoverOverDeleg = delegate()
        {
            textTrans2.localPosition = new Vector3(0.0f, -3.48f, 0.0f);
            textMesh2.enabled = false;
        };

        UILib.AutoPositionOnScreen(m_rootObj);
        // The background's world scale is set to the screen size in pixels, after
        // AutoPositionOnScreen has placed the root.
        UtilityLib.SetLossyScale(bgTrans, new Vector3(Screen.width, Screen.height, 1.0f));
        // Each case chooses what this visit of the tutorial shows. Animated cases change state or
        // reveal the OK button only in onEnd callbacks, so nothing is clickable until the
        // animation chain finishes.
        switch (GameParam.CurrentTutorialState)
        {
            // The ribbon star grows from 0 to 1, then resets and the ribbon hides. The state
            // advances to SHOW_FIRST_TEXT, and DelayedExit runs on Main.Instance. That later
            // _OnExitScene call matches none of its state checks, so it only exits the scene.
            case GameParam.TutorialState.START_ANIMATION:
                UtilityLib.SafeSetActive(ribbonTrans, true);
                starRoot.localScale = Vector3.zero;

                PRIRORA.Animation.AnimationBehavior startAnim = AnimationLib.LerpLocalScaleGameObject(starRoot.gameObject, Vector3.one, 1.0f);
                startAnim.onEnd = new PRIRORA.Animation.AnimationBehavior.Action(delegate()
                {
                    starRoot.localScale = Vector3.zero;
                    UtilityLib.SafeSetActive(ribbonTrans, false);
                    GameParam.CurrentTutorialState = GameParam.TutorialState.SHOW_FIRST_TEXT;
                    Main.Instance.StartCoroutine(DelayedExit());
                });
                break;
            case GameParam.TutorialState.PART_ANIMATION1:
                // star, flicker, and then show proper popup

                UtilityLib.SafeSetActive(ribbonTrans, true);
                UtilityLib.SafeSetActive(bgTrans, true);

                UtilityLib.ChangeText(pageNumberTrans, Translator.Translate(Translator.WordType.TUTORIAL));
                UtilityLib.SafeSetActive(secondPopup, true);

                // No rows are ticked, because no step has been completed yet at this point.
                for (int i = 0; i < 3; i++)
                {
                    Transform temp1 = secondPopup.FindChild(i.ToString());
                    UtilityLib.SafeSetActive(temp1.FindChild("check"), false);
                }

                // The flash position is not set in this branch, so it flickers wherever an earlier
                // call left it.
                PRIRORA.Animation.AnimationBehavior colorAlpha1 = AnimationLib.FlickerColorAlpha(flashRend, 5.0f, 1.0f);
                colorAlpha1.onEnd = new PRIRORA.Animation.AnimationBehavior.Action(delegate()
                {
                    UtilityLib.SafeSetActive(ribbonTrans, false);
                    UtilityLib.SafeSetActive(secondPopup, false);

                    UtilityLib.SafeSetActive(popupTrans, true);
                    // Shows page 0 with the OK button. Pressing OK in this state moves it to
                    // WAIT_GO_TO_SHOP and hides the root.
                    for (int i = 0; i < POPUP_NUM; i++)
                    {
                        Transform temp1 = popupTrans.FindChild(i.ToString());
                        UtilityLib.SafeSetActive(temp1, (i == 0));
                    }
                    UtilityLib.SafeSetActive(okTrans, true);

                    UtilityLib.SafeSetActive(indiTrans, true);
                    // Only the indicator base is visible on page 0; children "1".."5" are cleared
                    // because they may still be on from an earlier visit.
                    UtilityLib.SafeSetActive(indiTrans.FindChild("1"), false);
                    UtilityLib.SafeSetActive(indiTrans.FindChild("2"), false);
                    UtilityLib.SafeSetActive(indiTrans.FindChild("3"), false);
                    UtilityLib.SafeSetActive(indiTrans.FindChild("4"), false);
                    UtilityLib.SafeSetActive(indiTrans.FindChild("5"), false);

                });
                break;
            // This shows page 1 directly, with no animation. Indicator children keep whatever
            // states an earlier call left. On exit this state matches no check in _OnExitScene, so
            // the root is not hidden before ExitCurrentScene.
            case GameParam.TutorialState.EQUIP_TEXT:
                UtilityLib.SafeSetActive(popupTrans, true);
                UtilityLib.SafeSetActive(bgTrans, true);

                for (int i = 0; i < POPUP_NUM; i++)
                {
                    Transform temp1 = popupTrans.FindChild(i.ToString());
                    UtilityLib.SafeSetActive(temp1, (i == 1));
                }
                UtilityLib.SafeSetActive(okTrans, true);

                UtilityLib.SafeSetActive(indiTrans, true);

                break;
            // Row 0 is ticked and the star appears on it. The star then jumps to row 1 and resets
            // to scale zero, and the flash flickers on row 1 before page 2 appears.
            case GameParam.TutorialState.EQUIP_COFFEE_TEXT:
                UtilityLib.SafeSetActive(ribbonTrans, true);
                UtilityLib.SafeSetActive(bgTrans, true);

                UtilityLib.SafeSetActive(secondPopup, true);
                UtilityLib.SafeSetActive(secondStar, true);
                flashRend.color = Color.white;
                // Only y changes, so the star keeps its own x and z. Example: if row 0 is at y =
                // 40 and row 1 at y = 0, the star grows at y = 40 and the flash flickers at y = 0.
                Vector3 newPos = secondStar.localPosition;
                float newYpos = 0.0f;

                for (int i = 0; i < 3; i++)
                {
                    Transform temp1 = secondPopup.FindChild(i.ToString());
                    UtilityLib.SafeSetActive(temp1.FindChild("check"), (i == 0));

                    if (i == 0)
                    {
                        newPos.y = temp1.localPosition.y;
                    }
                    else if (i == 1)
                    {
                        newYpos = temp1.localPosition.y;
                    }
                }
                // newPos and newYpos are captured by the callbacks below, so their values from
                // this loop are the ones used when the animation ends.
                secondStar.localPosition = newPos;

                // Multiplying Vector3.up zeroes x and z, so the flash stays centered horizontally
                // and only follows the row height.
                flashTrans.localPosition = Vector3.up * newPos.y;
                secondStar.localScale = Vector3.zero;
                PRIRORA.Animation.AnimationBehavior starOrder = AnimationLib.LerpLocalScaleGameObject(secondStar.gameObject, Vector3.one, 1.0f);
                starOrder.onEnd = new PRIRORA.Animation.AnimationBehavior.Action(delegate()
                {
                    newPos.y = newYpos;
                    secondStar.localPosition = newPos;
                    secondStar.localScale = Vector3.zero;

                    flashTrans.localPosition = Vector3.up * newYpos;
                    PRIRORA.Animation.AnimationBehavior colorAlpha = AnimationLib.FlickerColorAlpha(flashRend, 5.0f, 1.0f);
                    colorAlpha.onEnd = new PRIRORA.Animation.AnimationBehavior.Action(delegate()
                    {
                        UtilityLib.SafeSetActive(ribbonTrans, false);
                        UtilityLib.SafeSetActive(secondPopup, false);

                        UtilityLib.SafeSetActive(popupTrans, true);
                        for (int i = 0; i < POPUP_NUM; i++)
                        {
                            Transform temp1 = popupTrans.FindChild(i.ToString());
                            UtilityLib.SafeSetActive(temp1, (i == 2));
                        }

                        UtilityLib.SafeSetActive(okTrans, true);

                        UtilityLib.SafeSetActive(indiTrans, true);
                        Transform indi1 = indiTrans.FindChild("1");
                        UtilityLib.SafeSetActive(indi1, true);
                        UtilityLib.SafeSetActive(indiTrans.FindChild("3"), true);

                        // Resetting to 1 first makes the slight grow to 1.04 restart from the same
                        // size on each visit.
                        indi1.localScale = Vector3.one;
                        AnimationLib.LerpLocalScaleGameObject(indi1.gameObject, Vector3.one * 1.04f, 1.0f);
                        UtilityLib.ChangeText(popupTitle, Translator.Translate(Translator.WordType.FAQ2_12));
                    });
                });
                    
                break;
            // This shows page 3 directly. On exit this state hides the root before leaving the
            // scene.
            case GameParam.TutorialState.EQUIP_COFFEE_TEXT2:
                UtilityLib.SafeSetActive(popupTrans, true);
                UtilityLib.SafeSetActive(bgTrans, true);

                for (int i = 0; i < POPUP_NUM; i++)
                {
                    Transform temp1 = popupTrans.FindChild(i.ToString());
                    UtilityLib.SafeSetActive(temp1, (i == 3));
                }
                UtilityLib.SafeSetActive(okTrans, true);

                UtilityLib.SafeSetActive(indiTrans, true);
                
                break;
            // Rows 0 and 1 are ticked, the star grows on row 1, and the flash then flickers on row
            // 2 before page 4 appears. The OK button is not activated in this branch, so page 4
            // shows without it.
            case GameParam.TutorialState.PART_ANIMATION2:
                UtilityLib.SafeSetActive(ribbonTrans, true);
                UtilityLib.SafeSetActive(bgTrans, true);
                UtilityLib.SafeSetActive(secondPopup, true);
                UtilityLib.SafeSetActive(secondStar, true);
                flashRend.color = Color.white;
                Vector3 newPos2 = secondStar.localPosition;
                float newYpos2 = 0.0f;

                for (int i = 0; i < 3; i++)
                {
                    Transform temp1 = secondPopup.FindChild(i.ToString());
                    UtilityLib.SafeSetActive(temp1.FindChild("check"), (i < 2));

                    if (i == 1)
                    {
                        newPos2.y = temp1.localPosition.y;
                    }
                    else if (i == 2)
                    {
                        newYpos2 = temp1.localPosition.y;
                    }
                }
                secondStar.localPosition = newPos2;

                flashTrans.localPosition = Vector3.up * newPos2.y;

                secondStar.localScale = Vector3.zero;
                PRIRORA.Animation.AnimationBehavior starOrder2 = AnimationLib.LerpLocalScaleGameObject(secondStar.gameObject, Vector3.one, 1.0f);
                starOrder2.onEnd = new PRIRORA.Animation.AnimationBehavior.Action(delegate()
                {
                    newPos2.y = newYpos2;
                    secondStar.localPosition = newPos2;
                    secondStar.localScale = Vector3.zero;

                    flashTrans.localPosition = Vector3.up * newYpos2;
                    PRIRORA.Animation.AnimationBehavior colorAlpha = AnimationLib.FlickerColorAlpha(flashRend, 5.0f, 1.0f);
                    colorAlpha.onEnd = new PRIRORA.Animation.AnimationBehavior.Action(delegate()
                    {
                        UtilityLib.SafeSetActive(ribbonTrans, false);
                        UtilityLib.SafeSetActive(secondPopup, false);

                        UtilityLib.SafeSetActive(popupTrans, true);
                        for (int i = 0; i < POPUP_NUM; i++)
                        {
                            Transform temp1 = popupTrans.FindChild(i.ToString());
                            UtilityLib.SafeSetActive(temp1, (i == 4));
                        }

                        UtilityLib.SafeSetActive(indiTrans, true);
                        Transform indi1 = indiTrans.FindChild("2");
                        UtilityLib.SafeSetActive(indi1, true);
                        UtilityLib.SafeSetActive(indiTrans.FindChild("4"), true);

                        indi1.localScale = Vector3.one;
                        AnimationLib.LerpLocalScaleGameObject(indi1.gameObject, Vector3.one * 1.04f, 1.0f);

                        UtilityLib.ChangeText(popupTitle, Translator.Translate(Translator.WordType.TUTORIAL14));

                        // The state moves to SUSPEND_GAME_TEXT only after the animation chain
                        // completes, and before SaveToDevice is called. A close during the
                        // animations still sees PART_ANIMATION2, which matches no check in
                        // _OnExitScene.
                        GameParam.WillReset = true;
                        GameParam.CurrentTutorialState = GameParam.TutorialState.SUSPEND_GAME_TEXT;

                        if (DataManager.Instance != null)
                        {
                            DataManager.Instance.SaveToDevice();
                        }
                    });
                });
                break;
            // First pass: all three rows are ticked and the star grows on row 2 with the flash
            // left solid white there, with no flicker. Page 5 and its own ribbon star then appear.
            // Pressing OK sets m_hasSeenHint and re-runs initialization into the else branch.
            case GameParam.TutorialState.FINAL:
                if (!m_hasSeenHint)
                {
                    UtilityLib.SafeSetActive(ribbonTrans, true);
                    UtilityLib.SafeSetActive(bgTrans, true);

                    UtilityLib.ChangeText(pageNumberTrans, Translator.Translate(Translator.WordType.TUTORIAL));
                    if (starRoot != null)
                    {
                        starRoot.localScale = Vector3.zero;
                    }
                    UtilityLib.SafeSetActive(secondPopup, true);
                    UtilityLib.SafeSetActive(secondStar, true);
                    flashRend.color = Color.white;
                    // newPos3 is never changed after the loop, so the callback leaves the star on
                    // row 2 and only hides it by zeroing its scale.
                    Vector3 newPos3 = secondStar.localPosition;

                    for (int i = 0; i < 3; i++)
                    {
                        Transform temp1 = secondPopup.FindChild(i.ToString());
                        UtilityLib.SafeSetActive(temp1.FindChild("check"), true);

                        if (i == 2)
                        {
                            newPos3.y = temp1.localPosition.y;
                        }
                    }
                    secondStar.localPosition = newPos3;

                    flashTrans.localPosition = Vector3.up * newPos3.y;
                    secondStar.localScale = Vector3.zero;
                    PRIRORA.Animation.AnimationBehavior starOrder3 = AnimationLib.LerpLocalScaleGameObject(secondStar.gameObject, Vector3.one, 1.0f);
                    starOrder3.onEnd = new PRIRORA.Animation.AnimationBehavior.Action(delegate()
                    {
                        secondStar.localPosition = newPos3;
                        secondStar.localScale = Vector3.zero;

                        UtilityLib.SafeSetActive(ribbonTrans, false);
                        UtilityLib.SafeSetActive(secondPopup, false);
                        UtilityLib.SafeSetActive(popupTrans, true);
                        UtilityLib.SafeSetActive(okTrans, true);
                        for (int i = 0; i < POPUP_NUM; i++)
                        {
                            Transform temp1 = popupTrans.FindChild(i.ToString());
                            UtilityLib.SafeSetActive(temp1, (i == 5));

                            if (i == 5)
                            {
                                // Page 5 has its own ribbon star under its child path; it restarts
                                // from scale zero each time the page is revealed.
                                Transform starRoot2 = temp1.FindChild("ribbon/star root");
                                starRoot2.localScale = Vector3.zero;
                                AnimationLib.LerpLocalScaleGameObject(starRoot2.gameObject, Vector3.one, 1.0f);
                            }
                        }

                        UtilityLib.SafeSetActive(indiTrans, true);
                        UtilityLib.SafeSetActive(indiTrans.FindChild("5"), true);
                    });
                }
                else
                {
                    // Second pass: page 6 appears with the indicator hidden and the TUTORIAL19
                    // title. The next OK sets the state to DONE.
                    UtilityLib.SafeSetActive(popupTrans, true);
                    UtilityLib.SafeSetActive(okTrans, true);
                    UtilityLib.SafeSetActive(bgTrans, true);

                    for (int i = 0; i < POPUP_NUM; i++)
                    {
                        Transform temp1 = popupTrans.FindChild(i.ToString());
                        UtilityLib.SafeSetActive(temp1, (i == 6));
                    }

                    UtilityLib.SafeSetActive(indiTrans, false);
                    UtilityLib.ChangeText(popupTitle, Translator.Translate(Translator.WordType.TUTORIAL19));
                }
                break;
            // Any state without a case, including the WAIT_* states, closes immediately.
            // m_hasInitialized is still set afterward.
            default:
                _OnExitScene();
                break;
        }
        m_hasInitialized = true;
    }

    /// <summary>
    /// Reports whether _InitializeScene has run to its end; it stays false if the param array was
    /// empty.
    /// </summary>
    protected override bool _HasInitializeScene()
    {
        return m_hasInitialized;
    }

    /// <summary>
    /// This maps the current state to what closing does. PART_ANIMATION1 advances to
    /// WAIT_GO_TO_SHOP. The three listed waiting and coffee states only hide the root. FINAL either
    /// shows its second page or finishes the tutorial. Every other state just exits the scene.
    /// </summary>
    private void _OnExitScene()
    {
        if (GameParam.CurrentTutorialState == GameParam.TutorialState.PART_ANIMATION1)
        {
            GameParam.CurrentTutorialState = GameParam.TutorialState.WAIT_GO_TO_SHOP;
            UtilityLib.SafeSetActive(m_rootObj, false);
        }
        else if (GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_GO_TO_INVENTORY ||
            GameParam.CurrentTutorialState == GameParam.TutorialState.EQUIP_COFFEE_TEXT2 ||
            GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_PRESS_COFFEE_TAB)
        {
            UtilityLib.SafeSetActive(m_rootObj, false);
        }
        else if (GameParam.CurrentTutorialState == GameParam.TutorialState.FINAL)
        {
            // The first OK on FINAL returns before ExitCurrentScene, so the scene stays open and
            // initialization runs again to show page 6 in place.
            if (!m_hasSeenHint)
            {
                m_hasSeenHint = true;

                // m_rootObj becomes param[0] of the new call, so the same root is rebuilt.
                _InitializeScene(m_rootObj);
                return;
            }
            else
            {
                UtilityLib.SafeSetActive(m_rootObj, false);
                GameParam.CurrentTutorialState = GameParam.TutorialState.DONE;
            }
        }

        // Reached on every path except the first FINAL close. The null check lets the overlay
        // close without a SceneManager instance.
        if (SceneManager.Instance != null)
        {
            SceneManager.Instance.ExitCurrentScene();
        }
    }

    /// <summary>
    /// Started from the START_ANIMATION callback. WaitForSeconds uses scaled time, so a paused time
    /// scale also delays the exit.
    /// </summary>
    public IEnumerator DelayedExit()
    {
        yield return new WaitForSeconds(1.0f);
        _OnExitScene();
    }
}
