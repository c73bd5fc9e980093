/*
 * Builds the game scene's HUD and menu from children found by name under m_root, caching
 * transforms, renderers and text meshes in fields and attaching button handlers that play sounds,
 * switch scenes or change saved data. Layout depends on global flags read during setup: ads, cheat
 * and demo builds, tutorial state, seasonal events and PlayerPrefs or database keys for "new"
 * ribbons. Most objects end hidden and are turned on by other members through the cached fields.
 * After the UI is built, a finished tutorial may route straight into a birthday scene and return
 * early; otherwise the counts and screen are refreshed.
 */
using UnityEngine;
using System;

using PRIRORA.UI;
using PRIRORA.Animation;

public partial class GameScene : Scene
{
    /// <summary>
    /// Indices into m_equipModeObjs, one per HUD corner; SIZE is the element count (3), used to
    /// size that array.
    /// </summary>
    private enum EquipModes
    {
        HORIZONTAL,
        VERTICAL,
        INTERACT,
        SIZE
    }

    /// <summary>
    /// Sets up every HUD and menu element in one pass; the order matters because cached fields and
    /// hidden states are set before _CheckCafeLoveMode, _UpdateCounts and _UpdateScreen run, and
    /// the birthday check at the end can return before those final updates.
    /// </summary>
    private void _InitializeUI()
    {
        // With no root nothing is cached or wired, and the final count and screen updates are
        // skipped as well.
        if(m_root == null) { return; }

        // Checked by the photo, daily, FAQ, options and backup buttons; when true it moves them to
        // y = -360 and hides the backup button.
        bool _isBdayCakeLayout = false;
        // The speech bubble starts hidden; its TextMesh is cached only if a "textMesh" child
        // exists.
        Transform _speechTrans = m_root.transform.FindChild("speech root");
        if(_speechTrans != null)
        {
            m_speechRoot = _speechTrans.gameObject;
            UtilityLib.SafeSetActive(m_speechRoot, false);
            Transform _speechChild = _speechTrans.FindChild("textMesh");
            if(_speechChild != null)
            {
                m_speechTMesh = _speechChild.GetComponent<TextMesh>();
            }
        }

        // Looked up only when not already cached, so a repeat call keeps the existing references
        // instead of searching again.
        if (m_coinHeartRoot == null)
        {
            Transform _coinHeartTransform = m_root.transform.FindChild("coinheart root");
            if (_coinHeartTransform != null)
            {
                m_coinHeartRoot = _coinHeartTransform.gameObject;
                m_heartInside = _coinHeartTransform.FindChild("heart");
                if(m_heartInside != null)
                {
                    // The heart renderer is fetched only when the "heart" child exists; the coin,
                    // gem and annoy children may each stay null.
                    m_heartInsideRend = m_heartInside.GetComponent<SVGImporter.SVGRenderer>();
                }
                m_coinInside = _coinHeartTransform.FindChild("coin");
                m_gemInside = _coinHeartTransform.FindChild("gem");
                m_annoyInside = _coinHeartTransform.FindChild("annoy");
                UtilityLib.SafeSetActive(m_coinHeartRoot, false);
            }
        }

        // POSITION ROOT ACORDINGLY
        UILib.AutoPositionOnScreen(m_root);
        // ADD THE HUD OBJS
        m_equipModeObjs = new GameObject[(int)EquipModes.SIZE];
        // These three corner lookups have no null check, so the children UPPER_RIGHT, LOWER_RIGHT
        // and LOWER_LEFT must exist or this throws a NullReferenceException.
        m_equipModeObjs[(int)EquipModes.HORIZONTAL] = m_root.transform.FindChild("UPPER_RIGHT").gameObject;
        m_equipModeObjs[(int)EquipModes.VERTICAL] = m_root.transform.FindChild("LOWER_RIGHT").gameObject;
        m_equipModeObjs[(int)EquipModes.INTERACT] = m_root.transform.FindChild("LOWER_LEFT").gameObject;

        m_starAnimTrans = m_root.transform.FindChild("star root");
        // Starts at zero scale, so the star is invisible until its scale is changed; the transform
        // must exist because it is used without a check.
        m_starAnimTrans.localScale = Vector3.zero;

        // BIRTHDAY BUTTON
        Transform _bdayButton = m_root.transform.FindChild("bday button");
        if(_bdayButton != null)
        {
            m_bdayButtonTrans = _bdayButton;

            // The icon is the button's first child; GetChild(0) needs at least one child to be
            // present.
            Transform _bdayIcon = _bdayButton.GetChild(0);

            // The icon pulses between 0.6 and 0.75 of its size with a 1 second setting.
            AnimationLib.PingPongLocalScaleGameObject(_bdayIcon.gameObject, Vector3.one * 0.6f, Vector3.one * 0.75f, 1f, false);

            // With no birthday character the button is hidden; otherwise it is reparented under
            // that character and placed at (-250, 550, 0) in the character's local space, so it
            // follows the character.
            if(m_bdayCharTrans == null)
            {
                _bdayButton.gameObject.SetActive(false);
            }
            else
            {
                m_bdayButtonTrans.parent = m_bdayCharTrans;
                m_bdayButtonTrans.localPosition = new Vector3(-250f, 550f, 0f);
            }
        }

        Transform _bfButton = m_root.transform.FindChild("bf button");
        if (_bfButton != null)
        {
            m_bfButtonTrans = _bfButton;
            // Pulses between 2 and 2.3 scale; it starts hidden and is shown only when reparented
            // to a character and WinterChristmasData.CanGetGemsFromBF() is true.
            AnimationLib.PingPongLocalScaleGameObject(m_bfButtonTrans.gameObject, Vector3.one * 2f, Vector3.one * 2.3f, 1f, false);
            m_bfButtonTrans.gameObject.SetActive(false);

            if (m_bfCharTrans != null)
            {
                m_bfButtonTrans.parent = m_bfCharTrans;
                m_bfButtonTrans.localPosition = new Vector3(-250f, 550f, 0f);
                m_bfButtonTrans.gameObject.SetActive(WinterChristmasData.CanGetGemsFromBF());
            }
        }

        // WHITE DAY BUTTONS
        Transform _whiteDayButton = m_root.transform.FindChild("whiteDayButtons");
        if (_whiteDayButton != null)
        {
            // One slot per white day character, filled from children named by index ("0", "1",
            // ...); a missing child leaves its slot null.
            m_whiteDayButtons = new Transform[(int)WhiteDayData.WhiteDayWinterChars.SIZE];
            for(int _i = 0; _i < m_whiteDayButtons.Length; ++_i)
            {
                m_whiteDayButtons[_i] = _whiteDayButton.FindChild(_i.ToString());
            }

            // Only the first m_whiteDayButtonCounter buttons are attached and shown; the counter
            // must not exceed the array length and m_whiteDayCharTrans needs at least that many
            // entries.
            for (int _i = 0; _i < m_whiteDayButtonCounter; ++_i)
            {
                m_whiteDayButtons[_i].parent = m_whiteDayCharTrans[_i];
                m_whiteDayButtons[_i].localPosition = new Vector3(-250f, 550f, 0f);
                UtilityLib.SafeSetActive(m_whiteDayButtons[_i], true);
            }
        }

        // INTERACTION BUTTPON
        Transform _interactionButton = m_root.transform.FindChild("UPPER_LEFT/interaction button");
        if(_interactionButton != null)
        {
            m_interactionObj = _interactionButton.gameObject;

            // Press goes to _OnInterActionButtonPress; the pressed look swaps the sprite to the
            // btn_interact_onpress SVG loaded from Resources.
            UIButton _interactButton = UILib.AddDefaultButton(_interactionButton, _OnInterActionButtonPress, true);
            _interactButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, Resources.Load<SVGImporter.SVGAsset>("Source/UI/HUD/btn_interact_onpress"));
            // The pulse from 1 to 1.2 scale is created here but paused immediately, and kept in a
            // field so it can be resumed later.
            m_interactionSpecialAnim = AnimationLib.PingPongLocalScaleGameObject(m_interactionObj, Vector3.one, Vector3.one * 1.2f, 1f, false);
            m_interactionSpecialAnim.Pause();

            // SPARKLE IF AVAIL
            Transform _sparkleAnim = _interactionButton.GetChild(0);
            if(_sparkleAnim != null)
            {
                m_interactionSparkle = _sparkleAnim.gameObject;
                // Sparkles use the 1 to 3 range and the object starts hidden.
                AnimationLib.AddSparkleAnimations(m_interactionSparkle, 1f, 3f);
                m_interactionSparkle.SetActive(false);
            }
        }
        // FLAG GIVE BUTTON
        Transform _flagGiveBtn = m_root.transform.FindChild("UPPER_LEFT/flagButton");
        if(_flagGiveBtn != null)
        {
            // The flag button starts hidden; its pulse animation is likewise created and paused,
            // kept in m_flagSpecialAnim.
            UtilityLib.SafeSetActive(_flagGiveBtn, false);

            m_flagGivingObj = _flagGiveBtn.gameObject;

            UIButton _flagButton = UILib.AddDefaultButton(_flagGiveBtn, _OnCafeFlagButtonPress, true);
            _flagButton.SetAnimation(UIButton.HoverAnimTypes.COLOR_CHANGE);
            m_flagSpecialAnim = AnimationLib.PingPongLocalScaleGameObject(m_flagGivingObj, Vector3.one, Vector3.one * 1.2f, 1f, false);
            m_flagSpecialAnim.Pause();
        }

        // Left and right glows are set up the same way: sparkles added to a "heartsSparkles" child
        // if present, then the glow is hidden.
        Transform _cafeGlowLeft = m_root.transform.FindChild("UPPER_LEFT/interaction glow");
        if(_cafeGlowLeft != null)
        {
            m_interLeftGlowObj = _cafeGlowLeft.gameObject;
            if(m_interLeftGlowObj != null)
            {
                Transform _sparkles = m_interLeftGlowObj.transform.FindChild("heartsSparkles");
                if(_sparkles != null)
                {
                    AnimationLib.AddSparkleAnimations(_sparkles.gameObject, 2f, 3.5f);
                }
            }
            m_interLeftGlowObj.SetActive(false);
        }

        Transform _cafeGlowRight = m_root.transform.FindChild("UPPER_RIGHT/interaction glow");
        if (_cafeGlowRight != null)
        {
            m_interRightGlowObj = _cafeGlowRight.gameObject;
            if (m_interRightGlowObj != null)
            {
                Transform _sparkles = m_interRightGlowObj.transform.FindChild("heartsSparkles");
                if (_sparkles != null)
                {
                    AnimationLib.AddSparkleAnimations(_sparkles.gameObject, 2f, 3.5f);
                }
            }
            m_interRightGlowObj.SetActive(false);
        }

        // Runs after both glow objects are assigned and hidden.
        _CheckCafeLoveMode();

        // BANNER
        Transform _banner = m_root.transform.FindChild("BANNER");
        if(_banner != null)
        {
            // Positioned for the top ad before being detached, so the computed placement is kept
            // in world space once the parent is cleared.
            UILib.PositionForAdTop(_banner);
            m_bannerObj = _banner.gameObject;
            // With no parent, later changes to m_root's transform or active state no longer affect
            // the banner.
            m_bannerObj.transform.parent = null; // unparent from parent
            m_bannerObj.SetActive(GameParam.IsAdsOn);

            Transform _space = _banner.FindChild("bannerSpace");
            if(_space != null)
            {
                // The space spans full screen width and a tenth of its height; on a 1080 by 1920
                // screen that is a lossy scale of 1080 by 192.
                UtilityLib.SetLossyScale(_space, new Vector3(Screen.width, Screen.height / 10f, 1f));
            }

            // Whatever the ads-based setting did, the banner ends this setup inactive.
            m_bannerObj.SetActive(false);
        }

        Transform _backButton = m_root.transform.FindChild("UPPER_LEFT/back button");
        if(_backButton != null)
        {
            m_backButtonObj = _backButton.gameObject;
        }

        // MENU BUTTON
        Transform _menuButton = m_root.transform.FindChild("UPPER_RIGHT/menu button");
        if (_menuButton != null)
        {
            // The lambda plays the confirm sound only if a SoundManager exists, then opens the
            // menu through _OnMenuButtonPress.
            m_menuButton = UILib.AddDefaultButton(_menuButton, () =>
            {
                if(SoundManager.Instance != null)
                {
                    SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
                }
                _OnMenuButtonPress();
            }, true);
            m_menuButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.MenuButtonPress));

            // The pointing finger under the menu button starts hidden and is cached for later use.
            Transform _finger = _menuButton.FindChild("finger");
            if(_finger != null)
            {
                m_fingerObj = _finger.gameObject;
                m_fingerObj.SetActive(false);
            }
        }

        // CHEAT BUTTON
        Transform _rebootButton = m_root.transform.FindChild("UPPER_RIGHT/cheat button");
        // Only cheat builds enable this button; demo builds hide it again, though the handler is
        // still attached.
        if (_rebootButton != null && GameParam.IsCheatBuild)
        {
            _rebootButton.gameObject.SetActive(true);

            if(GameParam.IsDemoBuild) {
                _rebootButton.gameObject.SetActive(false);
            }

            UIButton _button = UILib.AddDefaultButton(_rebootButton, () =>
            {
                if(SoundManager.Instance != null)
                {
                    SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
                }

                // Stores the current time minus six minutes (TimeSpan days, hours, minutes,
                // seconds = 0, 0, 6, 0) under DATE_TIME, then resets the game; at 12:00 the stored
                // value reads 11:54.
                DateTime _now = DateTime.Now;
                _now -= new TimeSpan(0, 0, 6, 0);
                if(DatabaseManager.Instance != null)
                {
                    DatabaseManager.Instance.SetStringValue(DatabaseManager.StringID.DATE_TIME, _now.ToString());
                }
                Main.Instance.CallReset();
            }, true);
            _button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.MenuButtonPress));
        }

        // ONE DAY CHEAT BUTTON
        Transform _dayCheatButton = m_root.transform.FindChild("UPPER_RIGHT/day cheat button");
        if (_dayCheatButton != null && GameParam.IsCheatBuild)
        {
            _dayCheatButton.gameObject.SetActive(true);

            if (GameParam.IsDemoBuild)
            {
                _dayCheatButton.gameObject.SetActive(false);
            }

            UIButton _button = UILib.AddDefaultButton(_dayCheatButton, () =>
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
                }

                // Subtracts one day and one second (TimeSpan 1, 0, 0, 1), so at 12:00:00 the
                // stored value is the previous day at 11:59:59; interaction data is also cleared
                // before the reset.
                DateTime _now = DateTime.Now;
                _now -= new TimeSpan(1, 0, 0, 1);
                if (DatabaseManager.Instance != null)
                {
                    DatabaseManager.Instance.SetStringValue(DatabaseManager.StringID.DATE_TIME, _now.ToString());
                }
                if(DataManager.Instance != null)
                {
                    DataManager.Instance.ResetInteractionData();
                }
                Main.Instance.CallReset();
            }, true);
            _button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.MenuButtonPress));
        }

        // SALES BUTTON
        Transform _salesButton = m_root.transform.FindChild("LOWER_RIGHT/exclamation/sales button");
        if(_salesButton != null)
        {
            m_salesButton = UILib.AddDefaultButton(_salesButton, _OnSalesButtonPress, true);
            m_salesButton.SetAnimation(UIButton.HoverAnimTypes.COLOR_CHANGE);
            // The clickable part is a child of the "exclamation" node, so the parent is the
            // notification object that is cached and shown.
            m_salesNotifObj = _salesButton.parent.gameObject;
            m_salesNotifObj.SetActive(true);

            AnimationLib.PingPongLocalScaleGameObject(_salesButton.gameObject, Vector3.one * 0.9f, Vector3.one, 1f, false);
        }

        // FREE GACHA BUTTTON
        Transform _freeGachaBtn = m_root.transform.FindChild("UPPER_RIGHT/menu button/exclamation/daily button");
        if (_freeGachaBtn != null)
        {
            // Swaps the icon to the gacha SVG only when daily rewards are completed and days
            // played is below PREV_AREA_DATA_COUNT.
            if(DataManager.Instance != null && DataManager.Instance.HasCompletedDailyRewards && DataManager.Instance.GetDaysPlaying() < PREV_AREA_DATA_COUNT)
            {
                SVGImporter.SVGRenderer _freeGachaRend = _freeGachaBtn.GetComponent<SVGImporter.SVGRenderer>();
                if (_freeGachaRend != null)
                {
                    _freeGachaRend.vectorGraphics = Resources.Load<SVGImporter.SVGAsset>("Source/gacha/icn_gacha");
                }
            }

            // WillCloseMenu is set after _OnDailyButtonPress has run.
            m_dailyButton = UILib.AddDefaultButton(_freeGachaBtn, () =>
            {
                _OnDailyButtonPress();
                GameParam.WillCloseMenu = true;
            }, true);
            m_dailyButton.SetAnimation(UIButton.HoverAnimTypes.COLOR_CHANGE);
            AnimationLib.PingPongLocalScaleGameObject(_freeGachaBtn.gameObject, Vector3.one * 0.9f, Vector3.one, 1f, false);
        }

        // AD BUTTON
        m_adButton = m_root.transform.FindChild("LOWER_LEFT/adButton");
        if(m_adButton != null)
        {
            // Visible only when a rewarded video is ready and the internet flag is set;
            // AdManager.Instance is dereferenced without a null check here.
            UtilityLib.SafeSetActive(m_adButton, PRIRORA.Ads.AdManager.Instance.IsRewardedVideoAvailable() && GameParam.IsInternetAvailable);

            Transform _text = m_adButton.FindChild("text2");
            UtilityLib.ChangeText(_text, Translator.Translate(Translator.WordType.EXTRA365));

            // ANIM, WE TRIGGER IT
            if(GameParam.TriggerForAdAnim)
            {
                // One-shot intro: scale jumps to 0.5, grows to 1.1 over 0.5 seconds, then the
                // onEnd callback settles it to 1.0 over 0.3 seconds; clearing the flag keeps it
                // from replaying until it is set again.
                m_adButton.localScale = Vector3.one * 0.5f;
                AnimationBehavior _anim2 = AnimationLib.LerpLocalScaleGameObject(m_adButton.gameObject, Vector3.one * 1.1f, 0.5f);
                _anim2.onEnd = () => {
                    AnimationLib.LerpLocalScaleGameObject(m_adButton.gameObject, Vector3.one * 1f, 0.3f);
                };
                GameParam.TriggerForAdAnim = false;
            }

            UIButton _adsBtn = UILib.AddDefaultButton(m_adButton, () => {
                    // Before the video plays, WillReset is cleared and the game's audio listener
                    // is disabled.
                    GameParam.WillReset = false;
                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.GameAudioListener.enabled = false;
                    }

                    if (PRIRORA.Ads.AdManager.Instance != null)
                    {
                        PRIRORA.Ads.AdManager.Instance.PlayRewardedVideo();
                    }
                }, true);
                _adsBtn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, Resources.Load<SVGImporter.SVGAsset>("Source/UI/General/WatchAdsFreeCoin_Teal_OnPress"));
                // The ad button needs a "text" child with a TextMeshPro; hover-off restores the
                // fixed resting color and hover-over switches to GameParam.TEXT_COLOR.
                TMPro.TextMeshPro _tMesh = _adsBtn.transform.FindChild("text").GetComponent<TMPro.TextMeshPro>();
                _tMesh.text = Translator.Translate(Translator.WordType.EXTRA364);
                _adsBtn.HoverOffDeleg = () => { _tMesh.color = new Color(1f, 0.98039216f, 0.8627451f); };
                _adsBtn.HoverOverDeleg = () => { _tMesh.color = GameParam.TEXT_COLOR; };
        }

        // COIN TEXT
        Transform _coinText = m_root.transform.FindChild("LOWER_LEFT/coin/text");
        if(_coinText != null)
        {
            m_coinTextMesh = _coinText.GetComponent<TMPro.TextMeshPro>();
            // The sparkle root is a sibling of the text under the coin node and must exist, since
            // .gameObject is read without a check; the gem block below follows the same rule.
            AnimationLib.AddSparkleAnimations(_coinText.parent.FindChild("sparkle root").gameObject, 1f, 3f);
        }
        // GEM TEXT
        Transform _gemText = m_root.transform.FindChild("LOWER_LEFT/gem/text");
        if(_gemText != null)
        {
            m_gemTextMesh = _gemText.GetComponent<TMPro.TextMeshPro>();
            AnimationLib.AddSparkleAnimations(_gemText.parent.FindChild("sparkle root").gameObject, 1f, 3f);
        }

        // EQUIP POP UP
        m_equipPopupTrans = m_root.transform.FindChild("equip popup");
        m_equipPopupTrans.gameObject.SetActive(false);

        // MENU POP UP
        Transform _menuPopup = m_root.transform.FindChild("menu popup");
        if (_menuPopup != null)
        {
            // The menu popup is positioned on screen like the root before its children are
            // arranged.
            UILib.AutoPositionOnScreen(_menuPopup);

            m_menuObj = _menuPopup.gameObject;

            // Without ads the info root is moved to local y = 25.
            if(m_menuObj != null && !GameParam.IsAdsOn)
            {
                Transform _infoRoot = m_menuObj.transform.FindChild("info root");
                if(_infoRoot != null) {
                    _infoRoot.localPosition = Vector3.up * 25f;
                }
            }

            Transform _menuBG = _menuPopup.FindChild("bg");
            // The background is scaled to cover the whole screen in world units, e.g. 1080 by 1920
            // for that resolution.
            UtilityLib.SetLossyScale(_menuBG, new Vector3(Screen.width, Screen.height, 1f));

            // SEEK TANABATO BUTTON
            Transform _tanaBtn = _menuPopup.FindChild("info root/tanabataButton");
            // Outside the Tanabata event the button is hidden; during it the button gets a handler
            // and text colors swapping between TEXT_COLOR and TEXT_COLOR2 on hover.
            if(!GameParam.IsTanabataEvent)
            {
                UtilityLib.SafeSetActive(_tanaBtn, false);
            }
            else
            {
                if(_tanaBtn != null)
                {
                    UIButton _btn2 = UILib.AddDefaultButton(_tanaBtn, _OnTanabataButtonPress, true);
                    _btn2.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.OblongButtonPress));
                    TMPro.TextMeshPro _textMesh = _btn2.transform.FindChild("text").GetComponent<TMPro.TextMeshPro>();
                    _btn2.HoverOffDeleg = () => { _textMesh.color = GameParam.TEXT_COLOR; };
                    _btn2.HoverOverDeleg = () => { _textMesh.color = GameParam.TEXT_COLOR2; };
                }
            }

            // PUMPKIN BUTTON
            Transform _pumpkinBtn = _menuPopup.FindChild("info root/pumpkinButton");
            if (_pumpkinBtn != null)
            {
                UIButton _btn2 = UILib.AddDefaultButton(_pumpkinBtn, () =>
                {
                    // Each event button starts a black fade and switches the child scene inside
                    // the transition callback; the confirm sound is played right after the
                    // transition starts, and SoundManager.Instance is used without a null check.
                    TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, () =>
                    {
                        // START HALLOWEEN MINIGAME
                        if (SceneManager.Instance != null)
                        {
                            SceneManager.Instance.SetCurrentSceneChild<PreHalloweenMinigameScene>();
                        }
                    });
                    SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
                }, true);
                TMPro.TextMeshPro _tMesh = _btn2.transform.FindChild("text").GetComponent<TMPro.TextMeshPro>();
                _btn2.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.OblongButtonPress));
                _btn2.HoverOffDeleg = () => { _tMesh.color = GameParam.TEXT_COLOR; };
                _btn2.HoverOverDeleg = () => { _tMesh.color = GameParam.TEXT_COLOR2; };
            }

            // CANDY CANE BUTTON
            Transform _candyBtn = _menuPopup.FindChild("info root/candyCaneButton");
            if (_candyBtn != null)
            {
                UIButton _btn2 = UILib.AddDefaultButton(_candyBtn, () =>
                {
                    TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, () =>
                    {
                        // START CHRISTMAS PREP
                        Root.SetActive(false);
                        if (SceneManager.Instance != null)
                        {
                            SceneManager.Instance.SetCurrentSceneChild<ChristmasPrepScene>((object)0);
                        }
                    });
                    SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
                }, true);
                TMPro.TextMeshPro _tMesh = _btn2.transform.FindChild("text").GetComponent<TMPro.TextMeshPro>();
                _btn2.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.OblongButtonPress));
                _btn2.HoverOffDeleg = () => { _tMesh.color = GameParam.TEXT_COLOR; };
                _btn2.HoverOverDeleg = () => { _tMesh.color = GameParam.TEXT_COLOR2; };
            }

            // FRAPPE BUTTON
            Transform _frappeButton = _menuPopup.FindChild("info root/frappeButton");
            if (_frappeButton != null)
            {
                UIButton _btn2 = UILib.AddDefaultButton(_frappeButton, () =>
                {
                    TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, () =>
                    {
                        if (SceneManager.Instance != null)
                        {
                            // The skin enum value is boxed to object, which is the argument type
                            // this call takes here.
                            SceneManager.Instance.SetCurrentSceneChild<FrappeMinigameScene>((object)FrappeMinigameScene.GameSkin.Frappe);
                        }
                    });
                    SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
                }, true);
                TMPro.TextMeshPro _tMesh = _btn2.transform.FindChild("text").GetComponent<TMPro.TextMeshPro>();
                _btn2.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.OblongButtonPress));
                _btn2.HoverOffDeleg = () => { _tMesh.color = GameParam.TEXT_COLOR; };
                _btn2.HoverOverDeleg = () => { _tMesh.color = GameParam.TEXT_COLOR2; };
            }

            // IF NOT DEMO SO NOTHING IS ABOVE, ADJUST FOR FB
            if (!GameParam.IsDemoBuild)
            {
                // Non-demo builds hide the pumpkin, candy cane and frappe buttons after their
                // handlers are attached, and center the info root horizontally at x = 0.
                UtilityLib.SafeSetActive(_pumpkinBtn, false);
                UtilityLib.SafeSetActive(_candyBtn, false);
                UtilityLib.SafeSetActive(_frappeButton, false);

                Transform _infoRoot = _menuPopup.FindChild("info root");
                if (_infoRoot != null)
                {
                    Vector3 _pos = _infoRoot.localPosition;
                    _pos.x = 0f;
                    _infoRoot.localPosition = _pos;
                }
            }

            // VALENTINE BIRTHDAY BTN
            Transform _specialBtn1 = _menuPopup.FindChild("info root/specialButton1");
            // The special guide points its finger at this button, so it shows for the other events' menus too.
            if (!GameParam.IsValentinesAvailable && !GameParam.IsMiniGameAvailable && !GameParam.IsHalloweenAvailable && !GameParam.IsPajamaPartyAvailable && GameParam.DaysTilHalloween <= 0 && GameParam.DaysLeftChristmas <= 0 && GameParam.DaysLeftWinterChristmas <= 0 && GameParam.DaysLeftSportsFest <= 0)
            {
                // Hidden only when every listed event flag is off and every countdown is at or
                // below zero; any one active event or positive countdown shows it.
                UtilityLib.SafeSetActive(_specialBtn1, false);
            }
            else
            {
                UtilityLib.SafeSetActive(_specialBtn1, true);
                if (_specialBtn1 != null)
                {
                    // The button is centered at x = 0 while keeping its y and z.
                    Vector3 _pos = _specialBtn1.localPosition;
                    _pos.x = 0f;
                    _specialBtn1.localPosition = _pos;

                    UIButton _btn = UILib.AddDefaultButton(_specialBtn1, _OnMiniGameButtonPress, true);
                    _btn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.OblongButtonPress));
                    m_specialBtnTMP = _btn.transform.FindChild("text").GetComponent<TMPro.TextMeshPro>();
                    UtilityLib.ChangeText(m_specialBtnTMP, Translator.Translate(Translator.WordType.EXTRA360));
                    _btn.HoverOffDeleg = () => { m_specialBtnTMP.color = GameParam.TEXT_COLOR; };
                    _btn.HoverOverDeleg = () => { m_specialBtnTMP.color = GameParam.TEXT_COLOR2; };

                    // NEW BUTTON RIBBON
                    bool _showValentinesNew = false;
                    // The ribbon shows when the key has never been saved or when it holds 0; a
                    // stored 1 hides it.
                    if(!PlayerPrefs.HasKey("willShowValentinesNew"))
                    {
                        _showValentinesNew = true;
                    }
                    else
                    {
                        _showValentinesNew = PlayerPrefs.GetInt("willShowValentinesNew") == 0;
                    }
                    Transform _specialNew3 = _specialBtn1.FindChild("new");
                    if (_specialNew3 != null)
                    {
                        m_newRibbonObj3 = _specialNew3.gameObject;
                        AnimationLib.PingPongLerpLocalScaleGameObject(m_newRibbonObj3, Vector3.one * 1.2f, 0.5f);
                        m_newRibbonObj3.SetActive(_showValentinesNew);
                        UtilityLib.ChangeText(_specialNew3.FindChild("text"), Translator.Translate(Translator.WordType.EXTRA133));
                    }

                    // Finger anchor for guiding; if the second special button is also set up, its
                    // anchor overwrites this one.
                    m_specialFingerPos = _specialBtn1.FindChild("fingerTrans");
                }
            }

            // WHITE DAY BTN
            Transform _specialBtn2 = _menuPopup.FindChild("info root/specialButton2");
            // Shown when either White Day or the pajama party is available; hidden only when both
            // are off.
            if (!GameParam.IsWhiteDayAvailable && !GameParam.IsPajamaPartyAvailable)
            {
                UtilityLib.SafeSetActive(_specialBtn2, false);
            }
            else
            {
                UtilityLib.SafeSetActive(_specialBtn2, true);
                if (_specialBtn2 != null)
                {
                    Vector3 _pos = _specialBtn2.localPosition;
                    _pos.x = 0f;
                    _specialBtn2.localPosition = _pos;

                    // The pajama party's second button opens its minigame, the pillow fight (button one opens its tracker).
                    UIButton _btn = UILib.AddDefaultButton(_specialBtn2, GameParam.IsWhiteDayAvailable ? (UIButton.ButtonDelegate)_OnMiniGameButtonPress : () => _OnChangeScreen<PillowFightScene>(), true);
                    _btn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.OblongButtonPress));
                    // The text mesh field is shared with the first special button, so whichever
                    // one is set up last leaves its text here.
                    m_specialBtnTMP = _btn.transform.FindChild("text").GetComponent<TMPro.TextMeshPro>();
                    UtilityLib.ChangeText(m_specialBtnTMP, WhiteDayData.WhiteDayStrings(0));
                    _btn.HoverOffDeleg = () => { m_specialBtnTMP.color = GameParam.TEXT_COLOR; };
                    _btn.HoverOverDeleg = () => { m_specialBtnTMP.color = GameParam.TEXT_COLOR2; };

                    // NEW BUTTON RIBBON
                    bool _showWhiteDayNew = false;
                    // Same ribbon rule as the first special button, keyed on
                    // "willShowWhiteDayNew": missing or 0 shows it.
                    if (!PlayerPrefs.HasKey("willShowWhiteDayNew"))
                    {
                        _showWhiteDayNew = true;
                    }
                    else
                    {
                        _showWhiteDayNew = PlayerPrefs.GetInt("willShowWhiteDayNew") == 0;
                    }
                    Transform _specialNew4 = _specialBtn2.FindChild("new");
                    if (_specialNew4 != null)
                    {
                        m_newRibbonObj4 = _specialNew4.gameObject;
                        AnimationLib.PingPongLerpLocalScaleGameObject(m_newRibbonObj4, Vector3.one * 1.2f, 0.5f);
                        m_newRibbonObj4.SetActive(_showWhiteDayNew);
                        UtilityLib.ChangeText(_specialNew4.FindChild("text"), Translator.Translate(Translator.WordType.EXTRA133));
                    }

                    m_specialFingerPos = _specialBtn2.FindChild("fingerTrans");
                }
            }

            // AD BUTTON
            m_adButtonTransform = _menuPopup.FindChild("LOWER_RIGHT/ad button");
            if(m_adButtonTransform != null)
            {
                // Shown only when an interstitial or rewarded video is available and no tutorial
                // is running; in every other case it is hidden.
                if (PRIRORA.Ads.AdManager.Instance.IsInterstitialAdAvailable() || PRIRORA.Ads.AdManager.Instance.IsRewardedVideoAvailable())
                {
                    // AD BUTTON ONLY APPEARS IF NOT PLAYING TUTORIAL.
                    if (GameParam.CurrentTutorialState == GameParam.TutorialState.NONE)
                    {
                        m_adButtonTransform.gameObject.SetActive(true);

                        // The position copy is changed but never assigned back, so the button's
                        // placement stays as it is.
                        Vector3 _pos = m_adButtonTransform.localPosition;
                        _pos.x += 5f;

                        UIButton _btn2 = UILib.AddDefaultButton(m_adButtonTransform, _OnAdButtonPress, true);
                        _btn2.SetAnimation(UIButton.HoverAnimTypes.NONE);
                    }
                    else
                    {
                        m_adButtonTransform.gameObject.SetActive(false);
                    }
                }
                else
                {
                    m_adButtonTransform.gameObject.SetActive(false);
                }
            }

            // ANNOUNCEMENT
            Transform _mailButton = _menuPopup.FindChild("LOWER_LEFT/news button");
            if(_mailButton != null)
            {
                // The sprite is updated once now and again through the callback if a new-URL check
                // is started, which happens only when no new URL is known and it is a new news
                // day.
                m_mailRenderer = _mailButton.GetComponent<SVGImporter.SVGRenderer>();
                _UpdateMailSprite();
                if (!GameParam.HasNewTumblrURL && GameParam.IsNewDayNews)
                {
                    AnnouncementsScene.CheckForNewURL(_UpdateMailSprite);
                }
                UILib.AddDefaultButton(_mailButton, () => {
                        // Opens announcements only after the tutorial is done and while no guide
                        // to data backup or the special button is active; otherwise the press does
                        // nothing.
                        if (SceneManager.Instance != null && DataManager.Instance != null && (bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial) && !GameParam.WillGuideToDataBackup && !GameParam.WillGuideToSpecial)
                        {
                            SceneManager.Instance.SetCurrentSceneChild<AnnouncementsScene>();
                        }
                    }, true);
            }

            // BACK BUTTON
            Transform _backButton2 = _menuPopup.FindChild("UPPER_LEFT/back button");
            if (_backButton2 != null)
            {
                UIButton _btn2 = UILib.AddDefaultButton(_backButton2, () =>
                {
                    if(SoundManager.Instance != null)
                    {
                        SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
                    }
                    // Plays the cancel sound, then returns to the game with false.
                    _OnBackToGameButtonPress(false);
                }, true);
                _btn2.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BackButtonPress));
            }

            // Pressed sprite shared by the photo, daily, FAQ and options buttons.
            SVGImporter.SVGAsset _resAsset = Resources.Load<SVGImporter.SVGAsset>("Source/UI/General/btn_wooden_square_pressed");

            // PHOTO BUTTON
            Transform _photoButton = _menuPopup.FindChild("info root/photo button");
            if(_photoButton != null)
            {
                UIButton _btn = UILib.AddDefaultButton(_photoButton, _OnPhotoButtonPress, true);
                _btn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, _resAsset);
                m_photoBtnTMP = _btn.transform.FindChild("text").GetComponent<TMPro.TextMeshPro>();
                UtilityLib.ChangeText(m_photoBtnTMP, Translator.Translate(Translator.WordType.MENU8));
                _btn.HoverOffDeleg = () => { m_photoBtnTMP.color = GameParam.TEXT_COLOR; };
                _btn.HoverOverDeleg = () => { m_photoBtnTMP.color = GameParam.TEXT_COLOR2; };

                // BIRTHDAY CAKE SCENE IS AVAIL, PHOTO BUTTON IS 2ND
                if (_isBdayCakeLayout)
                {
                    Vector3 _pos = _photoButton.localPosition;
                    _pos.y = -360f;
                    _photoButton.localPosition = _pos;
                }
            }

            // SENPAI BUTTON
            Transform _senpaiButton = _menuPopup.FindChild("info root/senpai button");
            if(_senpaiButton != null)
            {
                UIButton _btn = UILib.AddDefaultButton(_senpaiButton, _OnSenpaiButtonPress, true);
                _btn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.MenuLongButtonPress));
                m_senpaiBtnTMP = _btn.transform.FindChild("text").GetComponent<TMPro.TextMeshPro>();
                UtilityLib.ChangeText(m_senpaiBtnTMP, Translator.Translate(Translator.WordType.MENU1));
                _btn.HoverOffDeleg = () => { m_senpaiBtnTMP.color = GameParam.TEXT_COLOR; };
                _btn.HoverOverDeleg = () => { m_senpaiBtnTMP.color = GameParam.TEXT_COLOR2; };

                // NEW BUTTON RIBBON
                bool _showSenpaiNew = false;
                if(DatabaseManager.Instance != null)
                {
                    // The senpai ribbon shows while HAS_DONE_CLOSET_TUTORIAL is 0; with no
                    // DatabaseManager it stays hidden.
                    _showSenpaiNew = DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.HAS_DONE_CLOSET_TUTORIAL) == 0;
                }
                Transform _specialNew = _senpaiButton.FindChild("new");
                if(_specialNew != null)
                {
                    m_newRibbonObj = _specialNew.gameObject;
                    AnimationLib.PingPongLerpLocalScaleGameObject(m_newRibbonObj, Vector3.one * 1.2f, 0.5f);
                    m_newRibbonObj.SetActive(_showSenpaiNew);
                    UtilityLib.ChangeText(_specialNew.FindChild("text"), Translator.Translate(Translator.WordType.EXTRA133));
                }
            }

            // SHOP BUTTON
            Transform _shopButton = _menuPopup.FindChild("info root/shop button");
            if(_shopButton != null)
            {
                UIButton _btn = UILib.AddDefaultButton(_shopButton,_OnShopButtonPress, true);
                _btn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.MenuLongButtonPress));
                m_shopBtnTMP = _btn.transform.FindChild("text").GetComponent<TMPro.TextMeshPro>();
                UtilityLib.ChangeText(m_shopBtnTMP, Translator.Translate(Translator.WordType.MENU2));
                _btn.HoverOffDeleg = () => { m_shopBtnTMP.color = GameParam.TEXT_COLOR; };
                _btn.HoverOverDeleg = () => { m_shopBtnTMP.color = GameParam.TEXT_COLOR2; };

                bool _showShopNew = false;
                // Unlike the special buttons, the shop ribbon shows when the key is missing or
                // equals 1; a stored 0 hides it.
                if(!PlayerPrefs.HasKey("willShowShopNew"))
                {
                    _showShopNew = true;
                }
                else
                {
                    _showShopNew = PlayerPrefs.GetInt("willShowShopNew") == 1;
                }
                Transform _specialNew2 = _shopButton.FindChild("new");
                if(_specialNew2 != null)
                {
                    m_newRibbonObj2 = _specialNew2.gameObject;
                    AnimationLib.PingPongLerpLocalScaleGameObject(m_newRibbonObj2, Vector3.one * 1.2f, 0.5f);
                    m_newRibbonObj2.SetActive(_showShopNew);
                    UtilityLib.ChangeText(_specialNew2.FindChild("text"), Translator.Translate(Translator.WordType.EXTRA133));
                }

                // Finger anchors for the shop, inventory and backup buttons are cached so a guide
                // can point at them.
                m_shopFingerPos = _shopButton.FindChild("fingerTrans");
            }

            // INVENTORY BUTTON
            Transform _inventoryButton = _menuPopup.FindChild("info root/inventory button");
            if(_inventoryButton != null)
            {
                UIButton _btn = UILib.AddDefaultButton(_inventoryButton, _OnInventoryButtonPress, true);
                _btn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.MenuLongButtonPress));
                m_inventoryBtnTMP = _btn.transform.FindChild("text").GetComponent<TMPro.TextMeshPro>();
                UtilityLib.ChangeText(m_inventoryBtnTMP, Translator.Translate(Translator.WordType.MENU3));
                _btn.HoverOffDeleg = () => { m_inventoryBtnTMP.color = GameParam.TEXT_COLOR; };
                _btn.HoverOverDeleg = () => { m_inventoryBtnTMP.color = GameParam.TEXT_COLOR2; };

                m_inventoryFingerPos = _inventoryButton.FindChild("fingerTrans");
            }

            // THEME BUTTON
            Transform _themeButton = _menuPopup.FindChild("info root/theme button");
            if (_themeButton != null)
            {
                UIButton _btn = UILib.AddDefaultButton(_themeButton , _OnThemeButtonPress, true);
                _btn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.MenuLongButtonPress));
                m_themeButtonMesh = _btn.transform.FindChild("text").GetComponent<TMPro.TextMeshPro>();
                _btn.HoverOffDeleg = () => { m_themeButtonMesh.color = GameParam.TEXT_COLOR; };
                _btn.HoverOverDeleg = () => { m_themeButtonMesh.color = GameParam.TEXT_COLOR2; };
            }

            // DAILY BUTTON
            Transform _dailyButton = _menuPopup.FindChild("info root/daily button");
            if(_dailyButton != null)
            {
                // Same gacha icon rule as the HUD daily button, applied to the "icon" child, which
                // must exist.
                if (DataManager.Instance != null && DataManager.Instance.HasCompletedDailyRewards && DataManager.Instance.GetDaysPlaying() < PREV_AREA_DATA_COUNT)
                {
                    SVGImporter.SVGRenderer _freeGachaRend = _dailyButton.FindChild("icon").GetComponent<SVGImporter.SVGRenderer>();
                    if (_freeGachaRend != null)
                    {
                        _freeGachaRend.vectorGraphics = Resources.Load<SVGImporter.SVGAsset>("Source/gacha/icn_gacha");
                    }
                }

                UIButton _btn = UILib.AddDefaultButton(_dailyButton, _OnDailyButtonPress, true);
                _btn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, _resAsset);
                m_dailyBtnTMP = _btn.transform.FindChild("text").GetComponent<TMPro.TextMeshPro>();
                // Spanish puts DAILY2 before DAILY1; every other language joins them as DAILY1, a
                // space, then DAILY2.
                if(Translator.APP_LANGUAGE == GameParam.Language.SPANISH)
                {
                    UtilityLib.ChangeText(m_dailyBtnTMP, Translator.Translate(Translator.WordType.DAILY2) + " " + Translator.Translate(Translator.WordType.DAILY1));
                }
                else
                {
                    UtilityLib.ChangeText(m_dailyBtnTMP, Translator.Translate(Translator.WordType.DAILY1) + " " + Translator.Translate(Translator.WordType.DAILY2));
                }
                _btn.HoverOffDeleg = () => { m_dailyBtnTMP.color = GameParam.TEXT_COLOR; };
                _btn.HoverOverDeleg = () => { m_dailyBtnTMP.color = GameParam.TEXT_COLOR2; };

                // BIRTHDAY CAKE SCENE IS AVAIL, DAILY
                if (_isBdayCakeLayout)
                {
                    Vector3 _pos = _dailyButton.localPosition;
                    _pos.y = -360f;
                    _dailyButton.localPosition = _pos;
                }

                // The "exclamation" child is required; it is cached for later show or hide.
                m_exclamationObj = _dailyButton.FindChild("exclamation").gameObject;
            }

            // PROGRESS BUTTON
            Transform _progressButton = _menuPopup.FindChild("info root/progress button");
            if(_progressButton != null)
            {
                UIButton _btn = UILib.AddDefaultButton(_progressButton, _OnProgressButtonPress, true);
                _btn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.MenuLongButtonPress));
                m_progressBtnTMP = _btn.transform.FindChild("text").GetComponent<TMPro.TextMeshPro>();
                UtilityLib.ChangeText(m_progressBtnTMP, Translator.Translate(Translator.WordType.MENU6));
                _btn.HoverOffDeleg = () => { m_progressBtnTMP.color = GameParam.TEXT_COLOR; };
                _btn.HoverOverDeleg = () => { m_progressBtnTMP.color = GameParam.TEXT_COLOR2; };
            }

            // DATA BACKUP BUTTON
            Transform _dataBackupButton = _menuPopup.FindChild("info root/save button");
            if(_dataBackupButton != null)
            {
                UIButton _btn = UILib.AddDefaultButton(_dataBackupButton, _OnSaveBackupButtonPress, true);
                _btn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.MenuLongButtonPress));
                m_saveBtnTMP = _btn.transform.FindChild("text").GetComponent<TMPro.TextMeshPro>();
                UtilityLib.ChangeText(m_saveBtnTMP, Translator.Translate(Translator.WordType.OPTIONS7));
                _btn.HoverOffDeleg = () => { m_saveBtnTMP.color = GameParam.TEXT_COLOR; };
                _btn.HoverOverDeleg = () => { m_saveBtnTMP.color = GameParam.TEXT_COLOR2; };

                m_dataBackFingerPos = _dataBackupButton.FindChild("fingerTrans");

                // The backup ribbon starts hidden, and it is stored in the same field as the White
                // Day ribbon, overwriting it when both exist.
                bool _showBackupNew = false;
                Transform _specialNew5 = _dataBackupButton.FindChild("new");
                if (_specialNew5 != null)
                {
                    m_newRibbonObj4 = _specialNew5.gameObject;
                    AnimationLib.PingPongLerpLocalScaleGameObject(m_newRibbonObj4, Vector3.one * 1.2f, 0.5f);
                    m_newRibbonObj4.SetActive(_showBackupNew);
                    UtilityLib.ChangeText(_specialNew5.FindChild("text"), Translator.Translate(Translator.WordType.EXTRA133));
                }

                // The backup button is hidden in the birthday-cake layout and shown otherwise.
                UtilityLib.SafeSetActive(_dataBackupButton, !_isBdayCakeLayout);
            }

            // REDEEM CODE BUTTON
            Transform _redeemCodeButton = _menuPopup.FindChild("info root/redeem button");
            if(_redeemCodeButton != null)
            {
                UIButton _btn = UILib.AddDefaultButton(_redeemCodeButton, _OnRedeemButtonPress, true);
                _btn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.MenuLongButtonPress));
                m_redeemBtnTMP = _btn.transform.FindChild("text").GetComponent<TMPro.TextMeshPro>();
                UtilityLib.ChangeText(m_redeemBtnTMP, Translator.Translate(Translator.WordType.EXTRA272));
                _btn.HoverOffDeleg = () => { m_redeemBtnTMP.color = GameParam.TEXT_COLOR; };
                _btn.HoverOverDeleg = () => { m_redeemBtnTMP.color = GameParam.TEXT_COLOR2; };
            }

            // FAQ BUTTON
            Transform _faqButton = _menuPopup.FindChild("info root/faq button");
            if(_faqButton != null)
            {
                UIButton _btn = UILib.AddDefaultButton(_faqButton, _OnFAQButtonPress, true);
                _btn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, _resAsset);
                m_faqBtnTMP = _btn.transform.FindChild("text").GetComponent<TMPro.TextMeshPro>();
                UtilityLib.ChangeText(m_faqBtnTMP, Translator.Translate(Translator.WordType.OPTIONS5));
                _btn.HoverOffDeleg = () => { m_faqBtnTMP.color = GameParam.TEXT_COLOR; };
                _btn.HoverOverDeleg = () => { m_faqBtnTMP.color = GameParam.TEXT_COLOR2; };

                // BIRTHDAY CAKE SCENE IS AVAIL, DAILY
                if (_isBdayCakeLayout)
                {
                    Vector3 _pos = _faqButton.localPosition;
                    _pos.y = -360f;
                    _faqButton.localPosition = _pos;
                }
            }

            // OPTIONS BUTTON
            Transform _optionsButton = _menuPopup.FindChild("info root/options button");
            if(_optionsButton != null)
            {
                UIButton _btn = UILib.AddDefaultButton(_optionsButton, _OnOptionsPress, true);
                _btn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, _resAsset);
                m_optionBtnTMP = _btn.transform.FindChild("text").GetComponent<TMPro.TextMeshPro>();
                UtilityLib.ChangeText(m_optionBtnTMP, Translator.Translate(Translator.WordType.MENU7));
                _btn.HoverOffDeleg = () => { m_optionBtnTMP.color = GameParam.TEXT_COLOR; };
                _btn.HoverOverDeleg = () => { m_optionBtnTMP.color = GameParam.TEXT_COLOR2; };

                // In the birthday-cake layout the options button moves to y = -360 and the whole
                // info root is lifted to y = -45.
                if (_isBdayCakeLayout)
                {
                    Vector3 _pos = _optionsButton.localPosition;
                    _pos.y = -360f;
                    _optionsButton.localPosition = _pos;

                    Transform _infoRoot = _menuPopup.FindChild("info root");
                    _pos = _infoRoot.localPosition;
                    _pos.y = -45f;
                    _infoRoot.localPosition = _pos;
                }
            }

            // The menu is built fully but left inactive.
            m_menuObj.SetActive(false);
        }

        // PROGRESSION REWARD
        if (DataManager.Instance != null && (bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial))
        {
            // LET'S CHECK IF ANY OF THE CHARACTERS HAD A BDAY, THEN LET'S SHOW THAT
            if(SceneManager.Instance != null && DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.HAS_SEEN_BDAY_NOTIF) == 0)
            {
                bool _foundCharWBday = false;
                for(int _i = 0; _i < CharacterManager.Instance.CharacterList.Count; ++_i)
                {
                    Character _character = CharacterManager.Instance.CharacterList[_i];
                    int _bday = _character.DaysBeforeBday;
                    // A character qualifies when 0 to 3 days remain: DaysBeforeBday 2 matches, 4
                    // and -1 do not. The first match sets the seen flag, opens BirthdayScene for
                    // that character and stops the loop.
                    if(_bday < 4 && _bday >= 0)
                    {
                        DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.HAS_SEEN_BDAY_NOTIF, 1);
                        SceneManager.Instance.SetCurrentSceneChild<BirthdayScene>(_character.CharacterIndex, true);
                        _foundCharWBday = true;
                        break;
                    }
                }

                if(_foundCharWBday)
                {
                    // Returning here skips _UpdateCounts and _UpdateScreen.
                    return;
                }
            }

            // In cheat builds the birthday scene for index 0 opens once per session flag, and the
            // final updates are skipped on that pass.
            if(GameParam.IsCheatBuild && !GameParam.IsCheatBdayComp)
            {
                GameParam.IsCheatBdayComp = true;
                SceneManager.Instance.SetCurrentSceneChild<BirthdayScene>(0, true);
                return;
            }
        }

        // Reached only when no birthday scene was opened; refreshes counts with true, then the
        // screen.
        _UpdateCounts(true);
        _UpdateScreen();
    }
}
