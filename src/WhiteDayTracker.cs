/*
 * Builds and runs a scene with a three-page grid of character heads, a progress bar and count
 * toward a completion prize, and a purchase flow priced in gems. _InitializeScene loads the
 * prefab, finds child transforms by path, caches them in fields and wires button callbacks; the
 * later callbacks read and change those fields. Interaction moves through three states: normal
 * view, buy mode (isBuyMode, entered from the lower-right button) and confirm mode (isConfirmMode,
 * entered by tapping a box during buy mode). Page changes and unpausing rebuild the head grid and
 * throb animations from m_pageNumber. A purchase deducts 200 gems, animates the gem counter, then
 * fades into a WhiteDaySequence child scene for the chosen index.
 */
using UnityEngine;
using PRIRORA.Animation;
using SVGImporter;
using TMPro;
using PRIRORA.UI;
using PRIRORA.Security;

/// <summary>
/// Scene subclass; the Scene base drives the overridden _InitializeScene, _UnpauseScene,
/// _PauseScene and related hooks.
/// </summary>
public class WhiteDayTracker : Scene
{
    #region Interfaces
    /// <summary>
    /// The param array is not read. Every cached lookup must finish before _SetSenpaiChocolates and
    /// _UpdateCounts run at the end, because both read the cached slots, renderers and gem label.
    /// </summary>
    protected override void _InitializeScene(params object[] param)
    {
        string text = string.Empty;

        // This first holds the prefab asset, then is replaced by the instance; _HasInitializeScene
        // treats a non-null m_rootObj as initialized.
        m_rootObj = Resources.Load<GameObject>("Prefabs/March Major/WhiteDayTracker");
        if (m_rootObj != null)
        {
            m_rootObj = Instantiate(m_rootObj) as GameObject;
            // The scale is set before parenting. Assigning Transform.parent keeps the world
            // transform, so this aspect scale survives as the world scale under Root.
            m_rootObj.transform.localScale = Main.Instance.AspectScale;
            m_rootObj.transform.parent = this.Root.transform;
        }
        UILib.AutoPositionOnScreen(m_rootObj);

        m_backButton = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
        if(m_backButton != null)
        {
            UIButton back = UILib.AddDefaultButton(m_backButton, OnDeviceBackButtonPress, true);
            back.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BackButtonPress));
        }

        this.m_upperCenter = m_rootObj.transform.FindChild("UPPER_CENTER").gameObject;
        this.m_upperLeft = m_rootObj.transform.FindChild("UPPER_LEFT").gameObject;

        Transform cd = m_upperCenter.transform.FindChild("eventCountDown");
        if (cd != null)
        {
            this.m_eventCountDown = cd.GetComponent<TextMeshPro>();
            // The "(number)" placeholder in the translated string is replaced with the days left,
            // and the info popup builds its red countdown line the same way.
            UtilityLib.ChangeText(this.m_eventCountDown, Translator.Translate(Translator.WordType.EXTRA41).Replace("(number)", GameParam.DaysLeftWhiteDay.ToString()));
        }

        Transform infoText = this.m_upperCenter.transform.FindChild("infoText");
        if (infoText != null)
        {
            text = WhiteDayData.WhiteDayStrings(1);
            UtilityLib.ChangeText(infoText, text);
        }

        this.m_buyButton = m_rootObj.transform.FindChild("LOWER_RIGHT/ok button");
        if (this.m_buyButton != null)
        {
            text = Translator.Translate(Translator.WordType.EXTRA302);

            // The label and a nested child also named "text" both receive the same string, so the
            // two layers always match.
            Transform okText = this.m_buyButton.FindChild("text");
            if (okText != null)
            {
                TextMeshPro buttonLabel = okText.GetComponent<TextMeshPro>();
                UtilityLib.ChangeText(buttonLabel, text);

                Transform okTextChild = okText.FindChild("text");
                if (okTextChild != null)
                {
                    TextMeshPro buttonLabelBack = okTextChild.GetComponent<TextMeshPro>();
                    UtilityLib.ChangeText(buttonLabelBack, text);
                }
            }

            // The wrapper lambda defers the call, so each press enters buy mode through
            // _OnBuyingChocolates.
            UIButton okBtn = UILib.AddDefaultButton(this.m_buyButton, () => 
            {
                this._OnBuyingChocolates();
            }, true);
            okBtn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));
            // The label sits at y 10 in one hover state and at y 5 in the other, so it moves 5
            // units down with the press sprite.
            okBtn.HoverOffDeleg = () =>
            {
                okText.localPosition = new Vector3(0f, 10f, 0f);
            };
            okBtn.HoverOverDeleg = () =>
            {
                okText.localPosition = new Vector3(0f, 5f, 0f);
            };
        }

        this.m_infoBtnTrans = m_rootObj.transform.FindChild("UPPER_RIGHT/infoBtn");
        if (this.m_infoBtnTrans != null)
        {
            UIButton info = UILib.AddDefaultButton(this.m_infoBtnTrans, () =>
            {
                // Popup title is string 0 plus "!". The body is strings 1 and 2 and the countdown,
                // separated by blank lines, with the countdown wrapped in red rich-text tags.
                string[] messages = new string[] { WhiteDayData.WhiteDayStrings(0) + "!" };
                string[] messages2 = new string[] 
                {
                    WhiteDayData.WhiteDayStrings(1) + "\n\n" + WhiteDayData.WhiteDayStrings(2) + "\n\n<color=red>" + Translator.Translate(Translator.WordType.EXTRA41).Replace("(number)", GameParam.DaysLeftWhiteDay.ToString()) + "</color>"
                };
                // Three asset slots are passed, with the event graphic in the middle.
                SVGAssetID[] assets = new SVGAssetID[3]
                {
                    SVGAssetID.Size,
                    SVGAssetID.WhiteDayCenter,
                    SVGAssetID.Size
                };
                SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_TWO, messages, messages2, null, assets, null);
            }, true);
            info.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
            Resources.Load<SVGAsset>("Source/UI/General/btn_info_pressed"));
        }

        Transform ribbon = this.m_rootObj.transform.FindChild("UPPER_CENTER");
        if (ribbon != null)
        {
            this.m_brownMeter = ribbon.FindChild("barFrame/bar_brown");
            // The brown bar's width is 1 minus received/34, so it shrinks as gifts arrive. For
            // example, 0 gifts gives 1 (full), 17 gives 0.5 and 34 gives 0.
            this.m_brownMeter.localScale = new Vector3(1f - ((float)WhiteDayData.WhiteDayGiftsReceived() / 34f), 1f, 1f);

            Transform prize = ribbon.FindChild("barFrame/prize");
            if(prize != null)
            {
                this.m_actualPrize = prize;
                // The prize is only switched on when the received count equals
                // DataManager.MAN_NUMBER. Otherwise it keeps the prefab's active state.
                if(WhiteDayData.WhiteDayGiftsReceived() == DataManager.MAN_NUMBER)
                {
                    UtilityLib.SafeSetActive(this.m_actualPrize, true);
                }
                
                // The prize button is wired whatever the count, because _LaunchCGCheck checks the
                // count again before launching anything.
                UIButton start = UILib.AddDefaultButton(prize, () =>
                {
                    this._LaunchCGCheck();
                }, true);
                start.SetAnimation(UIButton.HoverAnimTypes.POPUP_SCALE);
            }

            this.m_ribbonLabel = ribbon.FindChild("title").GetComponent<TextMeshPro>();
            text = WhiteDayData.WhiteDayStrings(0);
            UtilityLib.ChangeText(this.m_ribbonLabel, text);

            this.m_countBoard = ribbon.FindChild("countBoard");
            if (this.m_countBoard != null)
            {
                Transform countLabel = this.m_countBoard.FindChild("countLabel");
                UtilityLib.ChangeText(countLabel, "Gifts Received");

                Transform count = this.m_countBoard.FindChild("countText");
                this.m_counter = count.GetComponent<TextMeshPro>();
                // The counter reads as received over a fixed 34, such as "12/34", and
                // _UnpauseScene rewrites it in the same format.
                UtilityLib.ChangeText(count, WhiteDayData.WhiteDayGiftsReceived().ToString() + "/34");

                Transform countColor = this.m_countBoard.FindChild("countColor");
                if(countColor != null)
                {
                    Transform completeColor = countColor.FindChild("complete");
                    if(completeColor != null)
                    {
                        // This keeps the "complete" child's vector graphic so it can later be
                        // swapped onto the counter's own renderer.
                        SVGRenderer test = completeColor.GetComponent<SVGRenderer>();
                        if(test != null)
                        {
                            this.m_counterAltColor = test.vectorGraphics;
                        }
                    }

                    this.m_counterColorRend = countColor.GetComponent<SVGRenderer>();
                    if(ValentinesData.ChocolateBoxesGiven() == DataManager.MAN_NUMBER)
                    {
                        this.m_counterColorRend.vectorGraphics = this.m_counterAltColor;
                    }
                }
            }
        }

        Transform mid = m_rootObj.transform.FindChild("MIDDLE_CENTER");
        if(mid != null)
        {
            this.m_popUpTrans = mid.FindChild("popup");
            if(this.m_popUpTrans != null)
            {
                Transform popTitle = this.m_popUpTrans.FindChild("title");
                TextMeshPro label = popTitle.GetComponent<TextMeshPro>();
                UtilityLib.ChangeText(label, "Gift Unlock?");

                this.m_popUpText = this.m_popUpTrans.FindChild("body").GetComponent<TextMeshPro>();
                this.m_characterFaceRend = this.m_popUpTrans.FindChild("icon1").GetComponent<SVGRenderer>();
                this.m_confirmButton = this.m_popUpTrans.FindChild("buyButton");
                if(this.m_confirmButton != null)
                {
                    // This label matches the 200-gem cost that BuyChocolates checks and deducts.
                    text = "200";

                    Transform okText = this.m_confirmButton.FindChild("text");
                    if (okText != null)
                    {
                        TextMeshPro buttonLabel = okText.GetComponent<TextMeshPro>();
                        UtilityLib.ChangeText(buttonLabel, text);

                        Transform okTextChild = okText.FindChild("text");
                        if (okTextChild != null)
                        {
                            TextMeshPro buttonLabelBack = okTextChild.GetComponent<TextMeshPro>();
                            UtilityLib.ChangeText(buttonLabelBack, text);
                        }
                    }

                    UIButton okBtn = UILib.AddDefaultButton(this.m_confirmButton, () =>
                    {
                        this.BuyChocolates();
                    }, true);
                    okBtn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress));
                    // Same hover movement as the main buy button, but at x 27 so the label stays
                    // offset inside this button.
                    okBtn.HoverOffDeleg = () =>
                    {
                        okText.localPosition = new Vector3(27f, 10f, 0f);
                    };
                    okBtn.HoverOverDeleg = () =>
                    {
                        okText.localPosition = new Vector3(27f, 5f, 0f);
                    };
                }
            }
        }
        this.m_bgOverlay = m_rootObj.transform.FindChild("bg");
        this.m_superOverlay = m_rootObj.transform.FindChild("bgOver");

        // Setting the lossy scale to the screen's pixel size makes both overlays cover the whole
        // view, whatever their parents' scale.
        UtilityLib.SetLossyScale(this.m_bgOverlay, new Vector3((float)Screen.width, (float)Screen.height, 1f));
        UtilityLib.SetLossyScale(this.m_superOverlay, new Vector3((float)Screen.width, (float)Screen.height, 1f));

        Transform bot = this.m_rootObj.transform.FindChild("BOTTOM_CENTER/innerFrame");
        if(bot != null)
        {
            // Children named "0" to "11" map to slot indices of the fixed 12-entry array. A
            // missing child leaves that slot's struct fields null.
            for(int i = 0; i < this.m_chocolateBoxes.Length; i++)
            {
                Transform menuBox = bot.FindChild(i.ToString());
                if(menuBox != null)
                {
                    this.m_chocolateBoxes[i].baseBox = menuBox;

                    Transform senpaiHead = menuBox.FindChild("head");
                    if(senpaiHead != null)
                    {
                        this.m_chocolateBoxes[i].headRend = senpaiHead.GetComponent<SVGRenderer>();
                        // Each head gets a ping-pong scale between 0.55 and 0.65, paused at once.
                        // _ActivateAnimations alone decides which ones resume.
                        this.m_throbAnims[i] = AnimationLib.PingPongLocalScaleGameObject(senpaiHead.gameObject, Vector3.one * 0.55f, Vector3.one * 0.65f, 3f, false);
                        this.m_throbAnims[i].Pause();
                    }

                    Transform giftBox = menuBox.FindChild("box");
                    if(giftBox != null)
                    {
                        this.m_chocolateBoxes[i].giftTrans = giftBox;
                    }
                }
            }
        }

        Transform leftButton = this.m_rootObj.transform.FindChild("BOTTOM_CENTER/frameLeft");
        if(leftButton != null)
        {
            this.m_leftButton = leftButton;
            UIButton left = UILib.AddDefaultButton(leftButton, this._OnPageChangeLeft, true);
            left.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress));
        }

        Transform rightButton = this.m_rootObj.transform.FindChild("BOTTOM_CENTER/frameRight");
        if(rightButton != null)
        {
            this.m_rightButton = rightButton;
            UIButton right = UILib.AddDefaultButton(rightButton, this._OnPageChangeRight, true);
            right.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress));
        }

        Transform tracker = this.m_rootObj.transform.FindChild("BOTTOM_CENTER/tracker");
        if(tracker != null)
        {
            // There is one peg per page, and the page-change handlers show only the peg for the
            // current page.
            this.m_pagePegs = new Transform[3];
            this.m_pagePegs[0] = tracker.FindChild("1");
            this.m_pagePegs[1] = tracker.FindChild("2");
            this.m_pagePegs[2] = tracker.FindChild("3");
        }

        this.m_lowerLeft = m_rootObj.transform.FindChild("LOWER_LEFT");
        if(this.m_lowerLeft != null)
        {
            Transform lowerText = this.m_lowerLeft.FindChild("gem/text");
            if(lowerText != null)
            {
                this.m_gemTextMesh = lowerText.GetComponent<TextMeshPro>();
                // The sparkle root is a sibling of the gem text under the same "gem" parent.
                AnimationLib.AddSparkleAnimations(lowerText.parent.FindChild("sparkle root").gameObject, 1f, 3f);
            }
        }

        // This fills the grid for page 0, then writes the gem label directly, with no count-up,
        // because isFirst is true.
        this._SetSenpaiChocolates();
        this._UpdateCounts(true);

        if (GameScene.Instance != null)
        {
            GameScene.Instance.Root.SetActive(false);
        }

        // The fade-out only starts when no transition is recorded as previous, so it does not
        // stack on one already running.
        if (TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE)
        {
            TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
        }
    }

    protected override bool _HasInitializeScene()
    {
        if (m_rootObj == null)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Runs when returning from a child scene such as the info popup or WhiteDaySequence. It resets
    /// both modes and refreshes everything that depends on the gift count, which may have changed.
    /// The back button hidden by BuyChocolates is shown again here.
    /// </summary>
    protected override void _UnpauseScene()
    {
        this.Root.SetActive(true);
        UtilityLib.SafeSetActive(this.m_upperCenter, true);
        UtilityLib.SafeSetActive(this.m_upperLeft, true);
        UtilityLib.SafeSetActive(this.m_backButton, true);


        // The order matters. _UnChooseSenpai sets box buttons to POPUP_SCALE, and _ExitBuyMode
        // then sets them to NONE; reversing the calls would leave the boxes scaling in the normal
        // view.
        if (this.isConfirmMode == true)
        {
            _UnChooseSenpai();
        }

        if (this.isBuyMode == true)
        {
            _ExitBuyMode();
        }

        _SetSenpaiChocolates();
        _ActivateAnimations();

        // This uses the same completion test as the prize, so the counter switches to the
        // "complete" graphic once received equals MAN_NUMBER.
        if (this.m_counterColorRend != null && WhiteDayData.WhiteDayGiftsReceived() == DataManager.MAN_NUMBER)
        {
            this.m_counterColorRend.vectorGraphics = m_counterAltColor;
        }

        if (this.m_brownMeter != null)
        {
            m_brownMeter.localScale = new Vector3(1f - ((float)WhiteDayData.WhiteDayGiftsReceived() / 34f), 1f, 1f);
        }

        if (WhiteDayData.WhiteDayGiftsReceived() == DataManager.MAN_NUMBER)
        {
            UtilityLib.SafeSetActive(this.m_actualPrize, true);
        }

        UtilityLib.ChangeText(m_counter, WhiteDayData.WhiteDayGiftsReceived().ToString() + "/34");

        if (TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE)
        {
            TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
        }
    }

    /// <summary>
    /// Hides the upper panels and the whole root while a child scene is on top. _UnpauseScene turns
    /// them back on.
    /// </summary>
    protected override void _PauseScene()
    {
        UtilityLib.SafeSetActive(this.m_upperCenter, false);
        UtilityLib.SafeSetActive(this.m_upperLeft, false);
        this.Root.SetActive(false);
    }

    protected override void _UpdateScene(float dt)
    {
    }

    protected override void _DisposeScene()
    {
    }

    /// <summary>
    /// Steps back one level per press: confirm mode goes back to buy mode, buy mode goes back to
    /// the normal view, and the normal view leaves the scene.
    /// </summary>
    public override void OnDeviceBackButtonPress()
    {
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }

        if (this.isConfirmMode == true)
        {
            _UnChooseSenpai();
        }
        else if (this.isBuyMode == true)
        {
            _ExitBuyMode();
        }
        else
        {
            if (SceneManager.Instance != null)
            {
                SceneManager.Instance.ExitCurrentScene();
            }
        }
    }
    #endregion

    #region Methods

    /// <summary>
    /// For each of the 12 slots, the global index is slot + page*12. For example, page 2 slot 3
    /// gives 27. Slots whose index reaches MAN_NUMBER are hidden, so the last page can be partly
    /// empty.
    /// </summary>
    private void _SetSenpaiChocolates()
    {
        for(int i = 0; i < 12; i++)
        {
            int j = i + (this.m_pageNumber * 12);
            if(j < DataManager.MAN_NUMBER)
            {
                if(DataManager.Instance.IsSenpaiSeen(j) == false)
                {
                    // Characters not yet seen are tinted dark grey (49/255 on each channel). Seen
                    // ones are drawn at full white.
                    this.m_chocolateBoxes[i].headRend.color = new UnityEngine.Color(49f / 255f, 49f / 255f, 49f / 255f, 1f);
                }
                else
                {
                    this.m_chocolateBoxes[i].headRend.color = new UnityEngine.Color(1f, 1f, 1f, 1f);
                }
                this.m_chocolateBoxes[i].headRend.vectorGraphics = CharacterManager.Instance.GetCharacterFromIndex(j).GetCharacterFaceSVG();
                UtilityLib.SafeSetActive(this.m_chocolateBoxes[i].baseBox, true);
                // The gift marker is shown only for characters whose gift has been received.
                UtilityLib.SafeSetActive(this.m_chocolateBoxes[i].giftTrans, WhiteDayData.IsGiftReceived(j));
            }
            else
            {
                UtilityLib.SafeSetActive(this.m_chocolateBoxes[i].baseBox, false);
            }
        }
    }

    /// <summary>
    /// Only heads whose gift is not yet received throb, and only in buy mode; all others are
    /// paused. Hidden slots past MAN_NUMBER are left as they are.
    /// </summary>
    private void _ActivateAnimations()
    {
        for(int i = 0; i < 12; i++)
        {
            int j = i + (this.m_pageNumber * 12);
            if(j < DataManager.MAN_NUMBER)
            {
                if(WhiteDayData.IsGiftReceived(j) == false && this.isBuyMode == true)
                {
                    this.m_throbAnims[i].Resume();
                }
                else
                {
                    this.m_throbAnims[i].Pause();
                }
            }
        }
    }

    /// <summary>
    /// Enters buy mode: the dim overlay goes on, the buy button and count board are hidden, and the
    /// ribbon text changes. Throbs are then updated for the new mode.
    /// </summary>
    private void _OnBuyingChocolates()
    {
        UtilityLib.SafeSetActive(this.m_bgOverlay, true);
        UtilityLib.SafeSetActive(this.m_buyButton, false);
        UtilityLib.SafeSetActive(this.m_countBoard, false);
        string text = Translator.Translate(Translator.WordType.EXTRA302);
        UtilityLib.ChangeText(this.m_ribbonLabel, text);

        this.isBuyMode = true;
        _ActivateAnimations();

        // The box buttons are created only on the first entry. Later entries return here, after
        // the mode and overlay changes.
        if (this.areButtonsSet == true) return;

        this.boxButtons = new UIButton[12];
        // Each callback passes a fixed slot index. _ChooseSenpai adds the page offset, so these 12
        // buttons serve all three pages.
        this.boxButtons[0] = UILib.AddDefaultButton(this.m_chocolateBoxes[0].baseBox, () =>
        {
            _ChooseSenpai(0);
        }, true);
        this.boxButtons[1] = UILib.AddDefaultButton(this.m_chocolateBoxes[1].baseBox, () =>
        {
            _ChooseSenpai(1);
        }, true);
        this.boxButtons[2] = UILib.AddDefaultButton(this.m_chocolateBoxes[2].baseBox, () =>
        {
            _ChooseSenpai(2);
        }, true);
        this.boxButtons[3] = UILib.AddDefaultButton(this.m_chocolateBoxes[3].baseBox, () =>
        {
            _ChooseSenpai(3);
        }, true);
        this.boxButtons[4] = UILib.AddDefaultButton(this.m_chocolateBoxes[4].baseBox, () =>
        {
            _ChooseSenpai(4);
        }, true);
        this.boxButtons[5] = UILib.AddDefaultButton(this.m_chocolateBoxes[5].baseBox, () =>
        {
            _ChooseSenpai(5);
        }, true);
        this.boxButtons[6] = UILib.AddDefaultButton(this.m_chocolateBoxes[6].baseBox, () =>
        {
            _ChooseSenpai(6);
        }, true);
        this.boxButtons[7] = UILib.AddDefaultButton(this.m_chocolateBoxes[7].baseBox, () =>
        {
            _ChooseSenpai(7);
        }, true);
        this.boxButtons[8] = UILib.AddDefaultButton(this.m_chocolateBoxes[8].baseBox, () =>
        {
            _ChooseSenpai(8);
        }, true);
        this.boxButtons[9] = UILib.AddDefaultButton(this.m_chocolateBoxes[9].baseBox, () =>
        {
            _ChooseSenpai(9);
        }, true);
        this.boxButtons[10] = UILib.AddDefaultButton(this.m_chocolateBoxes[10].baseBox, () =>
        {
            _ChooseSenpai(10);
        }, true);
        this.boxButtons[11] = UILib.AddDefaultButton(this.m_chocolateBoxes[11].baseBox, () =>
        {
            _ChooseSenpai(11);
        }, true);

        // On that first entry every box gets the pop-up scale hover. _ChooseSenpai and
        // _ExitBuyMode later switch it off.
        for(int i = 0; i < this.boxButtons.Length; i++)
        {
            this.boxButtons[i].SetAnimation(UIButton.HoverAnimTypes.POPUP_SCALE);
        }

        this.areButtonsSet = true;
    }

    /// <summary>
    /// Undoes _OnBuyingChocolates: throbs pause, and the ribbon, overlay, buy button and count
    /// board return to the normal view. boxButtons always exists here, because buy mode is only
    /// entered through _OnBuyingChocolates.
    /// </summary>
    private void _ExitBuyMode()
    {
        this.isBuyMode = false;
        _ActivateAnimations();
        string text = WhiteDayData.WhiteDayStrings(0);
        UtilityLib.ChangeText(this.m_ribbonLabel, text);
        UtilityLib.SafeSetActive(this.m_bgOverlay, false);
        UtilityLib.SafeSetActive(this.m_buyButton, true);
        UtilityLib.SafeSetActive(this.m_countBoard, true);

        for (int i = 0; i < this.boxButtons.Length; i++)
        {
            this.boxButtons[i].SetAnimation(UIButton.HoverAnimTypes.NONE);
        }
    }

    /// <summary>
    /// Box buttons stay attached after leaving buy mode, so the two guards make taps do nothing
    /// outside buy mode and while a popup is already open.
    /// </summary>
    private void _ChooseSenpai(int menuIndex)
    {
        if (this.isBuyMode == false) return;
        if (this.isConfirmMode == true) return;

        this.isConfirmMode = true;
        // The tapped slot becomes a global character index. For example, page 1 slot 5 gives 17,
        // which BuyChocolates later uses.
        int actualIndex = menuIndex + (this.m_pageNumber * 12);
        this.m_senpaiIndex = actualIndex;
        string text = WhiteDayData.WhiteDayStrings(8);
        // The "(name)" placeholder in string 8 is replaced with the chosen character's name.
        text = text.Replace("(name)", CharacterManager.Instance.GetCharacterFromIndex(actualIndex).CharacterName);
        
        UtilityLib.ChangeText(this.m_popUpText, text);
        this.m_characterFaceRend.vectorGraphics = CharacterManager.Instance.GetCharacterFromIndex(actualIndex).GetCharacterFaceSVG();
        UtilityLib.SafeSetActive(this.m_superOverlay, true);
        UtilityLib.SafeSetActive(this.m_popUpTrans, true);
        // The confirm button is turned on again here because the not-enough-gems path in
        // BuyChocolates hides it.
        UtilityLib.SafeSetActive(this.m_confirmButton, true);
        UtilityLib.SafeSetActive(this.m_lowerLeft, true);

        // Clearing hasPressed allows one purchase for each opening of the popup.
        this.hasPressed = false;

        for (int i = 0; i < this.boxButtons.Length; i++)
        {
            this.boxButtons[i].SetAnimation(UIButton.HoverAnimTypes.NONE);
        }
    }

    /// <summary>
    /// Closes the popup but stays in buy mode. Box hovers come back so another character can be
    /// picked.
    /// </summary>
    private void _UnChooseSenpai()
    {
        this.isConfirmMode = false;
        this.m_senpaiIndex = -1;
        UtilityLib.SafeSetActive(this.m_superOverlay, false);
        UtilityLib.SafeSetActive(this.m_popUpTrans, false);
        UtilityLib.SafeSetActive(this.m_lowerLeft, false);

        for (int i = 0; i < this.boxButtons.Length; i++)
        {
            this.boxButtons[i].SetAnimation(UIButton.HoverAnimTypes.POPUP_SCALE);
        }
    }

    /// <summary>
    /// hasPressed blocks repeated purchases from extra taps while the count animation runs. The gem
    /// total is read through a SecureInt cast and must be at least 200.
    /// </summary>
    private void BuyChocolates()
    {
        if(this.hasPressed == false)
        {
            if ((int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems) >= 200)
            {
                DataManager.Instance.DecreaseGems(200);

                if (this.m_gemTextMesh != null)
                {
                    // The new total is clamped to 0..MAX_GEMS before the count-up. For example,
                    // 350 gems minus 200 animates the label from 350 down to 150.
                    int newGems = Mathf.Clamp((SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems), 0, GameParam.MAX_GEMS);
                    if (newGems != m_oldGems)
                    {
                        AnimationBehavior cntAnim = AnimationLib.CountAnimation(m_gemTextMesh, m_oldGems, newGems, 1f, string.Empty);
                        // Only once the count animation ends does the code save the chosen index
                        // at level 3, fade to black, and then open WhiteDaySequence with that same
                        // index.
                        cntAnim.onEnd = new AnimationBehavior.Action(() =>
                        {
                            ValentinesData.SaveSenpaiChocolateLevel(this.m_senpaiIndex, 3);

                            TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, () =>
                            {
                                SceneManager.Instance.SetCurrentSceneChild<WhiteDaySequence>(this.m_senpaiIndex);
                            });
                        });
                    }
                    // Stores the new total so that the next count animation, here or in
                    // _UpdateCounts, starts from it.
                    m_oldGems = newGems;
                }

                this.hasPressed = true;
                // The on-screen back button stays hidden until _UnpauseScene shows it again.
                UtilityLib.SafeSetActive(this.m_backButton, false);
            }
            else
            {
                // If gems are short, the popup body is replaced with a translated message and
                // confirming is disabled until the next _ChooseSenpai.
                string text = Translator.Translate(Translator.WordType.EXTRA362);
                UtilityLib.ChangeText(this.m_popUpText, text);
                UtilityLib.SafeSetActive(this.m_confirmButton, false);
            }
        }
    }

    private void _LaunchCGCheck()
    {
        // The prize launches its scene only when received equals MAN_NUMBER.
        if (WhiteDayData.WhiteDayGiftsReceived() == DataManager.MAN_NUMBER)
        {
            WhiteDayData.LaunchWhiteDayCG();
        }
    }

    void _OnPageChangeRight()
    {
        // The page is clamped to 0..2. Pressing right on page 2 keeps it at 2 and runs that branch
        // again, which only refreshes the view.
        this.m_pageNumber = Mathf.Clamp(this.m_pageNumber + 1, 0, 2);

        if(this.m_pageNumber == 1)
        {
            UtilityLib.SafeSetActive(this.m_pagePegs[0], false);
            UtilityLib.SafeSetActive(this.m_pagePegs[1], true);
            UtilityLib.SafeSetActive(this.m_pagePegs[2], false);
            UtilityLib.SafeSetActive(this.m_rightButton, true);
            UtilityLib.SafeSetActive(this.m_leftButton, true);
            _SetSenpaiChocolates();
            _ActivateAnimations();
        }
        else if(this.m_pageNumber == 2)
        {
            UtilityLib.SafeSetActive(this.m_pagePegs[0], false);
            UtilityLib.SafeSetActive(this.m_pagePegs[1], false);
            UtilityLib.SafeSetActive(this.m_pagePegs[2], true);
            // The last page hides the right arrow. Page 1 shows both arrows.
            UtilityLib.SafeSetActive(this.m_rightButton, false);
            _SetSenpaiChocolates();
            _ActivateAnimations();
        }
    }

    void _OnPageChangeLeft()
    {
        // Mirror of the right handler: the page is clamped at 0, and page 0 hides the left arrow.
        this.m_pageNumber = Mathf.Clamp(this.m_pageNumber - 1, 0, 2);

        if (this.m_pageNumber == 1)
        {
            UtilityLib.SafeSetActive(this.m_pagePegs[0], false);
            UtilityLib.SafeSetActive(this.m_pagePegs[1], true);
            UtilityLib.SafeSetActive(this.m_pagePegs[2], false);
            UtilityLib.SafeSetActive(this.m_rightButton, true);
            UtilityLib.SafeSetActive(this.m_leftButton, true);
            _SetSenpaiChocolates();
            _ActivateAnimations();
        }
        else if (this.m_pageNumber == 0)
        {
            UtilityLib.SafeSetActive(this.m_pagePegs[0], true);
            UtilityLib.SafeSetActive(this.m_pagePegs[1], false);
            UtilityLib.SafeSetActive(this.m_pagePegs[2], false);
            UtilityLib.SafeSetActive(this.m_leftButton, false);
            _SetSenpaiChocolates();
            _ActivateAnimations();
        }
    }

    /// <summary>
    /// Counts up from the last shown total when gems change, unless isFirst, in which case the
    /// label is written directly. m_oldGems starts at -1 and the clamped count is at least 0, so
    /// the first call always writes the label.
    /// </summary>
    public void _UpdateCounts(bool isFirst = false)
    {
        if (this.m_gemTextMesh != null)
        {
            int newGemCount = Mathf.Clamp((SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems), 0, GameParam.MAX_GEMS);

            if (newGemCount != m_oldGems && !isFirst)
            {
                AnimationLib.CountAnimation(m_gemTextMesh, m_oldGems, newGemCount, 1f, string.Empty);
            }
            else if (newGemCount != m_oldGems)
            {
                m_gemTextMesh.text = newGemCount.ToString();
            }
            m_oldGems = newGemCount;
        }
    }
    #endregion

    #region Fields
    /// <summary>
    /// Cached parts of one grid slot: the clickable root, the gift marker and the head renderer.
    /// </summary>
    struct ChocolateBox
    {
        public Transform baseBox;
        public Transform giftTrans;
        public SVGRenderer headRend;
    }
    private GameObject m_rootObj;
    /// <summary>
    /// There are 12 slots per page, reused on every page through the page offset.
    /// </summary>
    private ChocolateBox[] m_chocolateBoxes = new ChocolateBox[12];
    /// <summary>
    /// Current page, from 0 to 2. It is changed only by the arrow handlers and is read by every
    /// slot-to-index conversion.
    /// </summary>
    private int m_pageNumber;
    private GameObject m_upperCenter;
    private GameObject m_upperLeft;

    private TextMeshPro m_eventCountDown;
    private Transform[] m_pagePegs;
    private Transform m_rightButton;
    private Transform m_leftButton;
    private Transform m_brownMeter;
    private Transform m_actualPrize;
    private TextMeshPro m_counter;
    private SVGRenderer m_counterColorRend;
    /// <summary>
    /// Graphic taken from the "complete" child, swapped onto m_counterColorRend once every gift is
    /// received.
    /// </summary>
    private SVGAsset m_counterAltColor;
    private Transform m_buyButton;
    private Transform m_bgOverlay;
    private TextMeshPro m_ribbonLabel;
    private Transform m_countBoard;
    private Transform m_popUpTrans;
    private Transform m_superOverlay;
    private TextMeshPro m_popUpText;
    private Transform m_confirmButton;
    private SVGRenderer m_characterFaceRend;
    private Transform m_lowerLeft;
    private TextMeshPro m_gemTextMesh;
    private Transform m_infoBtnTrans;
    private Transform m_backButton;
    /// <summary>
    /// Set after the box buttons are first created in _OnBuyingChocolates, so they are only added
    /// once.
    /// </summary>
    private bool areButtonsSet = false;
    private bool isBuyMode;
    private bool isConfirmMode;
    private UIButton[] boxButtons;
    /// <summary>
    /// True after a successful purchase, until _ChooseSenpai resets it.
    /// </summary>
    private bool hasPressed;
    /// <summary>
    /// -1 means no total shown yet. This makes the first _UpdateCounts call differ from any clamped
    /// count.
    /// </summary>
    private int m_oldGems = -1;
    /// <summary>
    /// One head-scale animation per slot, created paused during initialization.
    /// </summary>
    private AnimationBehavior[] m_throbAnims = new AnimationBehavior[12];
    /// <summary>
    /// Global index of the character in the open popup, or -1 when none is chosen.
    /// </summary>
    private int m_senpaiIndex = -1;
    #endregion
}
