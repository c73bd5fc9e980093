/*
 * Shows a popup that offers a rewarded video for a prize and then shows the prize won.
 * _InitializeScene loads the popup prefab, fills its banner, question, button labels and prize
 * ribbon with translated text and the coin or gem icon, and wires three buttons. The ask part
 * offers cancel or watch: cancel resets the ad status and leaves, while watch turns off the game
 * audio listener and asks AdManager to play a rewarded video. The public OnFocusScene, reachable
 * through the static Instance, hides the ask part and shows the win part. That part's OK button
 * credits coins, sets GameParam flags and leaves through a black fade.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using PRIRORA.UI;
using SVGImporter;
using PRIRORA.Ads;

public class AdPopUpScene : Scene
{

    /// <summary>
    /// Selects which icon, banner text and ribbon number the popup shows; Coin is the enum's
    /// default value, so an unassigned field of this type reads as Coin.
    /// </summary>
    public enum CurrencyType
    {
        Coin,
        Gem,
        Size
    }

    /// <summary>
    /// Amounts written on the ribbon as "300!" or "3!"; only m_coinReward is ever credited, by the
    /// OK button.
    /// </summary>
    private const int m_coinReward = 300;
    private const int m_gemReward = 3;
    private GameObject m_rootObj;
    private Transform m_askPart;
    private Transform m_winPart;
    /// <summary>
    /// Private and assigned nowhere in this class, so it keeps its default, Coin, and every branch
    /// below that tests it takes the coin path.
    /// </summary>
    private CurrencyType m_prizeType;
    private TextMeshPro m_bannerTMP;
    private TextMeshPro m_questionTMP;
    private TextMeshPro m_noButtonTMP;
    private TextMeshPro m_noButtonTMP2;
    private TextMeshPro m_watchButtonTMP;
    private TextMeshPro m_watchButtonTMP2;
    private TextMeshPro m_okButtonTMP;
    private TextMeshPro m_okButtonTMP2;
    private TextMeshPro m_prizeNumberTMP;
    private TextMeshPro m_labelTMP;

    /// <summary>
    /// Gathers every text component found during setup, so the popup's labels can be reached
    /// together.
    /// </summary>
    private List<TextMeshPro> m_TMPList;
    private TouchScreenKeyboard m_keyBoard;

    /// <summary>
    /// Set by _InitializeScene and never cleared in this class, so Instance is null before the
    /// first popup initializes and afterwards points at the most recently created one, even after
    /// it exits.
    /// </summary>
    private static AdPopUpScene m_instance = null;
    public static AdPopUpScene Instance
    {
        get
        {
            return m_instance;
        }
    }

    /// <summary>
    /// Builds the popup from its prefab. Most child lookups are null-checked, so a missing node
    /// just skips its part. Inside a found button, however, the "text" and "text/text" children are
    /// read without checks, so every button needs both children.
    /// </summary>
    protected override void _InitializeScene(params object[] param)
    {
        // Assigned before the prefab load, so Instance is set even when loading fails and setup
        // stops below.
        m_instance = this;

        m_TMPList = new List<TextMeshPro>();
        // A null prefab ends setup here, and _HasInitializeScene then reports the scene as not
        // ready.
        m_rootObj = ResourceLoader.GetResource(PrefabID.AdPopUpRoot, false);
        if (m_rootObj == null)
        {
            return;
        }

        UILib.AutoPositionOnScreen(m_rootObj.transform);

        // Both the root and the inner popup node are positioned for the current screen.
        Transform middleCenter = m_rootObj.transform.FindChild("MIDDLE_CENTER/Popup");
        if (middleCenter != null)
        {
            UILib.AutoPositionOnScreen(middleCenter);

            Transform bgTrans = middleCenter.FindChild("bg");
            if (bgTrans != null)
            {
                // Scales the backdrop to the screen's pixel size in world scale, so it covers the
                // whole view behind the frame.
                UtilityLib.SetLossyScale(bgTrans, new Vector3(Screen.width, Screen.height, 1.0f));
            }

            Transform frameTrans = middleCenter.FindChild("frame");
            if (frameTrans != null)
            {

                Transform prizeTrans = frameTrans.FindChild("prize");
                if (prizeTrans != null)
                {
                    SVGRenderer prizeRenderer = prizeTrans.GetComponent<SVGRenderer>();
                    if (prizeRenderer != null)
                    {
                        // The frame icon and the ribbon icon below use the same coin-or-gem
                        // choice, so both always match.
                        if (m_prizeType == CurrencyType.Coin)
                        {
                            prizeRenderer.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.IconCoin);
                        }
                        else
                        {
                            prizeRenderer.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.IconGem);
                        }
                    }
                }

                Transform textTrans = frameTrans.FindChild("text");
                if (textTrans != null)
                {
                    m_bannerTMP = textTrans.GetComponent<TextMeshPro>();
                    if (m_bannerTMP != null)
                    {
                        m_TMPList.Add(m_bannerTMP);
                        // The banner and the question each use two text pairs, EXTRA6/EXTRA7 for
                        // gems and ETC4/ETC5 otherwise.
                        if (m_prizeType == CurrencyType.Gem)
                        {
                            m_bannerTMP.text = Translator.Translate(Translator.WordType.EXTRA6);
                        }
                        else
                        {
                            m_bannerTMP.text = Translator.Translate(Translator.WordType.ETC4);
                        }
                    }
                }

                m_askPart = frameTrans.FindChild("askPart");
                if (m_askPart != null)
                {

                    Transform questionTrans = m_askPart.FindChild("prompt");
                    if (questionTrans != null)
                    {
                        m_questionTMP = questionTrans.GetComponent<TextMeshPro>();
                        if (m_questionTMP != null)
                        {
                            m_TMPList.Add(m_questionTMP);
                            if (m_prizeType == CurrencyType.Gem)
                            {
                                m_questionTMP.text = Translator.Translate(Translator.WordType.EXTRA7);
                            }
                            else
                            {
                                m_questionTMP.text = Translator.Translate(Translator.WordType.ETC5);
                            }
                        }
                    }


                    Transform noButtonTrans = m_askPart.FindChild("cancel button");
                    if (noButtonTrans != null)
                    {
                        // Pressing runs _OnRefuseButtonPress, and the red pressed sprite is
                        // swapped in as the button's hover animation.
                        var button = UILib.AddDefaultButton(noButtonTrans, _OnRefuseButtonPress, true);
                        button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress), null);

                        Transform textTrans2 = noButtonTrans.FindChild("text");
                        m_noButtonTMP = textTrans2.GetComponent<TextMeshPro>();
                        m_TMPList.Add(m_noButtonTMP);

                        UtilityLib.ChangeText(m_noButtonTMP, Translator.Translate(Translator.WordType.CANCEL));

                        // "text/text" is a child of "text", so it moves along with its parent in
                        // the hover delegates below.
                        Transform innerTextTrans = noButtonTrans.FindChild("text/text");
                        m_noButtonTMP2 = innerTextTrans.GetComponent<TextMeshPro>();
                        m_TMPList.Add(m_noButtonTMP2);

                        UtilityLib.ChangeText(m_noButtonTMP2, Translator.Translate(Translator.WordType.CANCEL));
                        {

                            MeshRenderer textMesh2 = textTrans2.GetComponent<MeshRenderer>();
                            // The hover delegates fake a pressed look. Hover over drops the label
                            // from y=5 to y=-3.48, 8.48 units down, and hides only the outer
                            // text's own mesh, so the nested copy stays visible. Hover off
                            // restores both. The captured textTrans2 and textMesh2 are locals of
                            // this block, so each button's delegates change only its own label.
                            button.HoverOffDeleg = delegate ()
                            {
                                textTrans2.localPosition = new Vector3(0, 5, 0);

                                textMesh2.enabled = true;
                            };

                            button.HoverOverDeleg = delegate ()
                            {
                                textTrans2.localPosition = new Vector3(0, -3.48f, 0);
                                textMesh2.enabled = false;
                            };
                        }
                    }

                    // Same layout as the cancel button, but with the blue pressed sprite and the
                    // ETC6 label, and pressing starts the video through _OnWatchButtonPress.
                    Transform watchButtonTrans = m_askPart.FindChild("watchButton");
                    if (watchButtonTrans != null)
                    {
                        var button = UILib.AddDefaultButton(watchButtonTrans, _OnWatchButtonPress, true);
                        button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress), null);

                        Transform textTrans2 = watchButtonTrans.FindChild("text");
                        m_watchButtonTMP = textTrans2.GetComponent<TextMeshPro>();
                        m_TMPList.Add(m_watchButtonTMP);
                        UtilityLib.ChangeText(m_watchButtonTMP, Translator.Translate(Translator.WordType.ETC6));

                        Transform innerTextTrans = watchButtonTrans.FindChild("text/text");
                        m_watchButtonTMP2 = innerTextTrans.GetComponent<TextMeshPro>();
                        m_TMPList.Add(m_watchButtonTMP2);

                        UtilityLib.ChangeText(m_watchButtonTMP2, Translator.Translate(Translator.WordType.ETC6));
                        {
                            MeshRenderer textMesh2 = textTrans2.GetComponent<MeshRenderer>();
                            button.HoverOffDeleg = delegate ()
                            {
                                textTrans2.localPosition = new Vector3(0, 5, 0);

                                textMesh2.enabled = true;
                            };

                            button.HoverOverDeleg = delegate ()
                            {
                                textTrans2.localPosition = new Vector3(0, -3.48f, 0);

                                textMesh2.enabled = false;
                            };
                        }
                    }
                }

                // The win part is set up here and is only revealed later by _OnFocusScene.
                m_winPart = frameTrans.FindChild("winPart");
                if (m_winPart != null)
                {
                    Transform okButtonTrans = m_winPart.FindChild("okButton");
                    if (okButtonTrans != null)
                    {
                        var button = UILib.AddDefaultButton(okButtonTrans, _OnOKButtonPress, true);
                        button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress), null);

                        Transform textTrans2 = okButtonTrans.FindChild("text");
                        m_okButtonTMP = textTrans2.GetComponent<TextMeshPro>();
                        m_TMPList.Add(m_okButtonTMP);
                        UtilityLib.ChangeText(m_okButtonTMP, Translator.Translate(Translator.WordType.OK));

                        Transform innerTextTrans = okButtonTrans.FindChild("text/text");
                        m_okButtonTMP2 = innerTextTrans.GetComponent<TextMeshPro>();
                        m_TMPList.Add(m_okButtonTMP2);
                        UtilityLib.ChangeText(m_okButtonTMP2, Translator.Translate(Translator.WordType.OK));
                        {
                            MeshRenderer textMesh2 = textTrans2.GetComponent<MeshRenderer>();
                            button.HoverOffDeleg = delegate ()
                            {
                                textTrans2.localPosition = new Vector3(0, 5, 0);

                                textMesh2.enabled = true;
                            };

                            button.HoverOverDeleg = delegate ()
                            {
                                textTrans2.localPosition = new Vector3(0, -3.48f, 0);

                                textMesh2.enabled = false;
                            };
                        }
                    }

                    Transform labelTrans = m_winPart.FindChild("ribbon/label");
                    if (labelTrans != null)
                    {
                        m_labelTMP = labelTrans.GetComponent<TextMeshPro>();
                        m_TMPList.Add(m_labelTMP);
                        UtilityLib.ChangeText(m_labelTMP, Translator.Translate(Translator.WordType.RECEIVE));
                    }

                    Transform prizeNumTrans = m_winPart.FindChild("ribbon/number");
                    if (prizeNumTrans != null)
                    {
                        m_prizeNumberTMP = prizeNumTrans.GetComponent<TextMeshPro>();
                        if (m_prizeNumberTMP != null)
                        {
                            m_TMPList.Add(m_prizeNumberTMP);
                            // The ribbon shows the reward amount with an exclamation mark, e.g.
                            // "300!" for coins.
                            if (m_prizeType == CurrencyType.Coin)
                            {
                                m_prizeNumberTMP.text = m_coinReward + "!";
                            }
                            else
                            {
                                m_prizeNumberTMP.text = m_gemReward + "!";
                            }
                        }
                    }

                    Transform prizeIconTrans = m_winPart.FindChild("ribbon/prizeIcon");
                    if (prizeIconTrans != null)
                    {
                        SVGRenderer prizeRenderer = prizeIconTrans.GetComponent<SVGRenderer>();
                        if (prizeRenderer != null)
                        {
                            if (m_prizeType == CurrencyType.Coin)
                            {
                                prizeRenderer.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.IconCoin);
                            }
                            else
                            {
                                prizeRenderer.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.IconGem);
                            }
                        }

                    }
                }
            }
        }
    }

    /// <summary>
    /// Reports the scene ready only when the root prefab loaded, and starts the black fade-out on
    /// each call that succeeds.
    /// </summary>
    protected override bool _HasInitializeScene()
    {
        if (UtilityLib.CheckIfOneIsNull(m_rootObj))
        {
            return false;
        }

        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT, null);

        return true;
    }

    /// <summary>
    /// The popup has no per-frame work; everything is driven by button callbacks.
    /// </summary>
    protected override void _UpdateScene(float dt)
    {

    }


    /// <summary>
    /// Assumes _InitializeScene found both askPart and winPart, since neither is null-checked here.
    /// It re-enables the audio listener that the watch button turned off.
    /// </summary>
    void _OnFocusScene()
    {
        SoundManager.Instance.GameAudioListener.enabled = true;
        m_askPart.gameObject.SetActive(false);
        m_winPart.gameObject.SetActive(true);
    }

    /// <summary>
    /// Turns off UI input first, then exits the current scene only once the fade to black
    /// completes; the null check skips the exit if no SceneManager exists at that point.
    /// </summary>
    void _OnExitScene()
    {
        UIManager.IsActive = false;
        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, delegate ()
        {
            if (SceneManager.Instance != null)
            {
                SceneManager.Instance.ExitCurrentScene();
            }
        });
    }

    /// <summary>
    /// The public entry other code reaches through Instance to switch the popup to its win view.
    /// </summary>
    public void OnFocusScene()
    {
        _OnFocusScene();
        Debug.Log("CALL FOCUS SCENE");
    }

    #region BUTTON ACTION
    void _OnRefuseButtonPress()
    {
        // Resets the video ad status before leaving, just as the OK button does.
        AdManager.Instance.ResetVideoAdStatus();
        SoundManager.Instance.GameAudioListener.enabled = true;
        _OnExitScene();
    }
    void _OnWatchButtonPress()
    {
        // Cleared before the video plays; the OK button sets it back to true after the reward.
        GameParam.WillReset = false;
        SoundManager.Instance.GameAudioListener.enabled = false;
        AdManager.Instance.PlayRewardedVideo();
    }
    void _OnOKButtonPress()
    {
        AdManager.Instance.ResetVideoAdStatus();
        // Credits m_coinReward, 300, whatever m_prizeType holds, then marks the video as watched.
        GameManager.Instance.GetCafe.AddCoins(m_coinReward);
        GameParam.HasWatchedVideo = true;

        GameParam.WillReset = true;
        _OnExitScene();
    }
    #endregion
}
