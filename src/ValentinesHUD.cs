/*
 * Builds and drives the Valentine event overlay shown over the cafe: it loads the HUD prefab,
 * fills in the chocolate-box counter and countdown, and hangs a chocolate button under each senpai
 * object passed in. _InitializeScene expects exactly 21 GameObjects as parameters, one per cafe
 * area, and reads each area's character index to decide whether that button is live and which
 * frame it shows. While the scene is up, the senpai objects sit on the UI layer and their prop
 * renderers are hidden; _DisposeScene destroys the buttons and restores both. _UnpauseScene
 * refreshes the counter and frames on return, and a button press fades to black and opens
 * ValentinesChocolate for that character.
 */
using UnityEngine;

public class ValentinesHUD : Scene {
    /// <summary>
    /// Renderers from every senpai's "prop" child, appended one senpai after another during setup
    /// so _DisposeScene can switch them back on.
    /// </summary>
    private SVGImporter.SVGRenderer[] m_propRend;
    /// <summary>
    /// Renderers from each senpai's "Inflatable mini pool" child, gathered and restored the same
    /// way as m_propRend.
    /// </summary>
    private SVGImporter.SVGRenderer[] m_propRend2;
    /// <summary>
    /// Graphic read from countColor/complete; it replaces the counter's colour once all MAN_NUMBER
    /// boxes are given.
    /// </summary>
    private SVGImporter.SVGAsset m_counterAltColor;
    private SVGImporter.SVGRenderer m_counterColorRend;

    private UnityEngine.GameObject m_rootObj;
    private PRIRORA.UI.UIButton[] m_UIButtons;
    /// <summary>
    /// Prefab children named "0", "1" and so on, indexed by area; each is moved under its senpai
    /// object during setup.
    /// </summary>
    private UnityEngine.Transform[] m_buttonObjs;
    /// <summary>
    /// The senpai objects passed as scene parameters; left null when the parameter count is not 21.
    /// </summary>
    private UnityEngine.GameObject[] m_senpaiObjs;

    private UnityEngine.GameObject m_upperCenter;
    private UnityEngine.GameObject m_upperLeft;

    private TMPro.TextMeshPro m_eventCountDown;
    private TMPro.TextMeshPro m_counter;

    private UnityEngine.Transform m_backButton;
    private UnityEngine.Transform m_infoBtnTrans;

    //////////////////////////////////////////////////////////////////////
    protected override void _InitializeScene(params object[] param) {
        // A null parameter array leaves the prefab unloaded, so _HasInitializeScene reports false.
        if (param == null) return;

        //////////////////////////////////
        m_rootObj = Resources.Load<GameObject>("Prefabs/Feb Major/ValentinesHUD");
        if (m_rootObj != null) {
            // The loaded prefab is swapped for its instance, scaled for the screen's aspect and
            // parented under this scene's Root.
            m_rootObj = UnityEngine.Object.Instantiate(m_rootObj) as GameObject;
            m_rootObj.transform.localScale = Main.Instance.AspectScale;
            m_rootObj.transform.parent = this.Root.transform;
            UILib.AutoPositionOnScreen(m_rootObj);
        }

        // The bg child gets a world scale equal to the screen size, e.g. 1920 by 1080, so it
        // covers the display.
        UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("bg"), new UnityEngine.Vector3(Screen.width, Screen.height, 1));

        ///////////////////////////////////
        m_upperCenter = m_rootObj.transform.FindChild("UPPER_CENTER").gameObject;

        // A 21-element array is taken as the senpai objects; the cast works when the caller passes
        // a GameObject[] straight into the params slot, since C# then hands that same array over.
        if (param.Length == 21) {
            m_senpaiObjs = (GameObject[])param;
            //INFO
            m_infoBtnTrans = m_rootObj.transform.FindChild("UPPER_RIGHT/infoBtn");
            if (m_infoBtnTrans != null) {
                PRIRORA.UI.UIButton tempUIButton = UILib.AddDefaultButton(m_infoBtnTrans, () => {
                    string[] titleStuff = new string[] { Translator.Translate(Translator.WordType.EXTRA360) + "!" };
                    // The body ends with the days left in red, with GameParam.DaysLeftValentines
                    // put in place of "(number)".
                    string[] bodyStuff = new string[] { Translator.Translate(Translator.WordType.EXTRA363) + "\n\n<color=red>" + Translator.Translate(Translator.WordType.EXTRA41).Replace("(number)", GameParam.DaysLeftValentines.ToString()) + "</color>" };
                    SVGAssetID[] headSVGStuff = new SVGAssetID[] { SVGAssetID.Size, SVGAssetID.ValentinesCenter, SVGAssetID.Size };
                    // Opens a GenericScene child in GENERIC_TWO mode with one title, one body and
                    // a three-slot header whose middle slot is ValentinesCenter.
                    SceneManager.Instance.SetCurrentSceneChild<GenericScene>(new object[] { GenericScene.SetupType.GENERIC_TWO, titleStuff, bodyStuff, null, headSVGStuff, null });
                }, true);
                tempUIButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, UnityEngine.Resources.Load<SVGImporter.SVGAsset>("Source/UI/General/btn_info_pressed"));
            }

            //COLLECTIBLE COUNTER
            UnityEngine.Transform counterTrans = m_rootObj.transform.FindChild("UPPER_CENTER");
            if (counterTrans != null) {
                TMPro.TextMeshPro tempText = counterTrans.FindChild("title").GetComponent<TMPro.TextMeshPro>();
                UtilityLib.ChangeText(tempText, Translator.Translate(Translator.WordType.EXTRA360));

                UnityEngine.Transform counterNodeTrans = counterTrans.FindChild("countBoard");
                if (counterNodeTrans != null) {
                    UnityEngine.Transform counterNode1 = counterNodeTrans.FindChild("countLabel");
                    UtilityLib.ChangeText(counterNode1, Translator.Translate(Translator.WordType.EXTRA358));

                    UnityEngine.Transform counterNode2 = counterNodeTrans.FindChild("countText");
                    m_counter = counterNode2.GetComponent<TMPro.TextMeshPro>();
                    // Shows boxes given against a fixed total of 34, e.g. "12/34".
                    UtilityLib.ChangeText(m_counter, ValentinesData.ChocolateBoxesGiven().ToString() + "/34");

                    UnityEngine.Transform counterNode3 = counterNodeTrans.FindChild("countColor");
                    if (counterNode3 != null) {
                        UnityEngine.Transform counterNode3Alt = counterNode3.FindChild("complete");
                        if (counterNode3Alt != null) {
                            SVGImporter.SVGRenderer tempRenderer = counterNode3Alt.GetComponent<SVGImporter.SVGRenderer>();
                            if (tempRenderer != null) m_counterAltColor = tempRenderer.vectorGraphics;
                        }

                        m_counterColorRend = counterNode3.GetComponent<SVGImporter.SVGRenderer>();
                        // Once every senpai has a full box the counter switches to the complete
                        // graphic; _UnpauseScene repeats this check.
                        if (ValentinesData.ChocolateBoxesGiven() == DataManager.MAN_NUMBER) m_counterColorRend.vectorGraphics = m_counterAltColor;
                    }
                }
            }

            //EVENT COUNTDOWN
            UnityEngine.Transform tempTrans = m_upperCenter.transform.FindChild("eventCountDown");
            if (tempTrans != null) {
                m_eventCountDown = tempTrans.GetComponent<TMPro.TextMeshPro>();
                UtilityLib.ChangeText(m_eventCountDown, Translator.Translate(Translator.WordType.EXTRA41).Replace("(number)", GameParam.DaysLeftValentines.ToString()));
            }
        }

        /////////////////////////////////
        m_buttonObjs = new UnityEngine.Transform[21];
        m_UIButtons = new PRIRORA.UI.UIButton[21];

        if (m_senpaiObjs != null) {
            // Every descendant, inactive ones included, moves to the UI layer for the life of this
            // scene; _DisposeScene moves them back to Default.
            foreach (UnityEngine.GameObject g in m_senpaiObjs) {
                if (g != null) {
                    Transform[] transforms = g.GetComponentsInChildren<Transform>(true);
                    if (transforms != null) {
                        foreach (Transform child in transforms) {
                            child.gameObject.layer = LayerMask.NameToLayer("UI");
                        }
                    }
                }
            }
        }

        // Assumes CurrentAreaArray has at most 21 entries.
        for (int i = 0; i < GameManager.Instance.GetCafe.CurrentAreaArray.Length; ++i) {
            // A per-iteration copy, so each button's closure keeps its own area index rather than
            // the loop variable's final value.
            int index = i;
            m_buttonObjs[i] = m_rootObj.transform.FindChild(i.ToString());

            // The character stationed in area i; it picks the idle animation, the chocolate level
            // and the visit check below.
            int charIndex = GameManager.Instance.GetCafe.CurrentAreaArray[i].CharacterIndexInArea;
            if (m_senpaiObjs != null && m_senpaiObjs[i] != null) {
                Animator anim = m_senpaiObjs[i].GetComponent<Animator>();
                if (anim != null) {
                    // A senpai currently in the MaidCafeMaid state has its parent moved to x = 100
                    // before the idle animation starts.
                    if (anim.GetCurrentAnimatorStateInfo(0).IsName("MaidCafeMaid")) { //hack to offset these fools
                        m_senpaiObjs[i].transform.parent.localPosition = new UnityEngine.Vector3(100, 0, 0);
                    }
                    anim.Play(CharacterManager.m_characterIdleAnimation[charIndex]);
                }

                UnityEngine.Transform tempTrans = m_senpaiObjs[i].transform.FindChild("prop");
                if (tempTrans != null) {
                    // The earlier array is kept and the new renderers appended to it, so after the
                    // loop m_propRend covers every senpai that has props.
                    SVGImporter.SVGRenderer[] prevRend = m_propRend;
                    m_propRend = tempTrans.GetComponentsInChildren<SVGImporter.SVGRenderer>(true);
                    if (m_propRend != null) {
                        // Each prop renderer is cycled off and on, then hidden; _DisposeScene
                        // enables them again from m_propRend and m_propRend2, which collect every
                        // character's props.
                        for (int j = 0; j < m_propRend.Length; ++j) {
                            m_propRend[j].gameObject.SetActive(false);
                            m_propRend[j].gameObject.SetActive(true);
                            m_propRend[j].enabled = false;
                        }
                    }
                    m_propRend = UtilityLib.AppendRenderers(prevRend, m_propRend);
                }

                tempTrans = m_senpaiObjs[i].transform.FindChild("Inflatable mini pool");
                if (tempTrans != null) {
                    SVGImporter.SVGRenderer[] prevRend2 = m_propRend2;
                    m_propRend2 = tempTrans.GetComponentsInChildren<SVGImporter.SVGRenderer>(true);
                    if (m_propRend2 != null) {
                        for (int j = 0; j < m_propRend2.Length; ++j) {
                            m_propRend2[j].gameObject.SetActive(false);
                            m_propRend2[j].gameObject.SetActive(true);
                            m_propRend2[j].enabled = false;
                        }
                    }
                    m_propRend2 = UtilityLib.AppendRenderers(prevRend2, m_propRend2);
                }

                // The button is parented to the senpai and placed 230 units below its origin, so
                // it moves with that character.
                m_buttonObjs[i].transform.parent = m_senpaiObjs[i].transform;
                m_buttonObjs[i].transform.localPosition = UnityEngine.Vector3.down * 230;
                SVGImporter.SVGFrameAnimator senpaiFrameAnim = m_buttonObjs[i].transform.GetComponent<SVGImporter.SVGFrameAnimator>();

                // With no new visit the button's frame is hidden and no press handler is attached;
                // otherwise the frame index shows the chocolate level, 0 to 3.
                if (!ValentinesData.isValentinesNewVisit(charIndex)) {
                    UtilityLib.SafeSetActive(senpaiFrameAnim.gameObject, false);
                } else {
                    senpaiFrameAnim.frameIndex = ValentinesData.SenpaiChocolateLevel(charIndex);
                    // The handler captures this area's index and character, so each button opens
                    // the chocolate scene for its own senpai.
                    m_UIButtons[i] = UILib.AddDefaultButton(m_buttonObjs[i], () => {
                        _OnSenpaiPress(index, charIndex);
                    }, true);
                    m_UIButtons[i].SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.POPUP_SCALE);
                    m_UIButtons[i].HoverOffDeleg = () => { };
                    m_UIButtons[i].HoverOverDeleg = () => { };
                }
            } else {
                // Areas with no senpai object, and every area when no objects were passed, get
                // their button hidden.
                m_buttonObjs[i].gameObject.SetActive(false);
            }
        }

        m_upperLeft = m_rootObj.transform.FindChild("UPPER_LEFT").gameObject;
        m_backButton = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
        if (m_backButton != null) {
            // The on-screen back button runs the same handler as the device back key: Cancel
            // sound, then exit.
            PRIRORA.UI.UIButton tempUIButton = UILib.AddDefaultButton(m_backButton, OnDeviceBackButtonPress, true);
            tempUIButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BackButtonPress));
        }
    }

    //////////////////////////////////////////////////////////////////////
    protected override bool _HasInitializeScene() {
        // The scene counts as built once the prefab instance exists.
        if (m_rootObj == null) {
            return false;
        }

        return true;
    }

    protected override void _UnpauseScene() {
        // Root and the back button are shown again because a senpai press hides them before the
        // chocolate scene opens.
        this.Root.SetActive(true);
        UtilityLib.SafeSetActive(m_backButton, true);
        UtilityLib.SafeSetActive(m_upperCenter, true);
        UtilityLib.SafeSetActive(m_upperLeft, true);

        //COLLECTIBLE COUNTER
        if (ValentinesData.ChocolateBoxesGiven() == DataManager.MAN_NUMBER) m_counterColorRend.vectorGraphics = m_counterAltColor;
        UtilityLib.ChangeText(m_counter, ValentinesData.ChocolateBoxesGiven().ToString() + "/34");

        //RESET
        for (int i = 0; i < GameManager.Instance.GetCafe.CurrentAreaArray.Length; ++i) {
            int charIndex = GameManager.Instance.GetCafe.CurrentAreaArray[i].CharacterIndexInArea;
            // Areas whose index falls outside 0..MAN_NUMBER-1 are skipped; every other button
            // frame re-reads the chocolate level, including buttons hidden at setup.
            if (charIndex >= 0 && charIndex < DataManager.MAN_NUMBER) {
                SVGImporter.SVGFrameAnimator senpaiFrameAnim = m_buttonObjs[i].transform.GetComponent<SVGImporter.SVGFrameAnimator>();
                senpaiFrameAnim.frameIndex = ValentinesData.SenpaiChocolateLevel(charIndex);
            }
        }

        if (TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE) {
            TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
        }
    }

    //////////////////////////////////////////////////////////////////////
    protected override void _DisposeScene() {
        // The buttons now live under the senpai objects, not under this scene's prefab, so each is
        // destroyed here.
        if (m_buttonObjs != null) {
            for (int i = 0; i < m_buttonObjs.Length; ++i) {
                if (m_buttonObjs[i] != null) {
                    UtilityLib.SafeDestroy(m_buttonObjs[i].gameObject);
                }
            }
        }

        if (m_senpaiObjs != null) {
            foreach (UnityEngine.GameObject g in m_senpaiObjs) {
                if (g != null) {
                    Transform[] transforms = g.GetComponentsInChildren<Transform>(true);
                    if (transforms != null) {
                        foreach (Transform child in transforms) {
                            child.gameObject.layer = LayerMask.NameToLayer("Default");
                        }
                    }
                }
            }
        }

        // Re-enables the renderers that setup turned off.
        if (m_propRend != null) {
            for (int i = 0; i < m_propRend.Length; ++i) {
                m_propRend[i].enabled = true;
            }
        }

        if (m_propRend2 != null) {
            for (int i = 0; i < m_propRend2.Length; ++i) {
                m_propRend2[i].enabled = true;
            }
        }
    }

    //////////////////////////////////////////////////////////////////////
    protected override void _UpdateScene(float dt) {
        // Each frame is passed on to the game scene's map scroll while this HUD is open.
        if (GameScene.Instance != null) GameScene.Instance.UpdateMapScroll();
    }

    /////////////////////////////////
    public override void OnDeviceBackButtonPress() {
        if (SoundManager.Instance != null) SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
        if (SceneManager.Instance != null) SceneManager.Instance.ExitCurrentScene();
    }

    /////////////////////////////////
    private void _OnSenpaiPress(int index, int charIndex) {
        if (SceneManager.Instance == null || GameManager.Instance == null || CharacterManager.Instance == null) return;
        // The press only goes ahead when the Valentine visit check that shows the button passes.
        if (!ValentinesData.isValentinesNewVisit(charIndex)) return;

        if (SoundManager.Instance != null) SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        // The pressed button is disabled and the back button hidden, so no second press or exit
        // can start during the fade.
        if (index < m_UIButtons.Length && m_UIButtons[index] != null) m_UIButtons[index].IsEnabled = false;
        UtilityLib.SafeSetActive(m_backButton, false);
        // Once the fade-in ends, the game scene and this HUD are hidden, this scene is exited and
        // then ValentinesChocolate is set as the child with the character index.
        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, () => {
            UtilityLib.SafeSetActive(GameScene.Instance.Root, false);
            this.Root.SetActive(false);
            SceneManager.Instance.ExitCurrentScene();

            GameParam.WillCloseMenu = true;
            SceneManager.Instance.SetCurrentSceneChild<ValentinesChocolate>(charIndex);
        });
    }
}
