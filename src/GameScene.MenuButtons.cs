/*
 * Drives the in-game menu of GameScene: opening and closing it, and routing each menu button to a
 * child scene. `_OnMenuButtonPress` shows the menu and hides the play HUD and interaction buttons.
 * `_OnBackToGameButtonPress` reverses this and rebuilds the interaction and event-flag buttons
 * from the cafe's occupied areas. Almost every button goes through `_OnChangeScreen`, which only
 * acts while the scene is RUNNING. It admits targets by tutorial state and by the
 * `WillGuideToDataBackup` and `WillGuideToSpecial` flags, then opens the child scene behind a
 * black fade. The reminder delegates set those guide flags once, by PlayerPrefs keys, so the menu
 * opens with a finger pointing at the required button.
 */
using System;
using System.Linq;
using UnityEngine;
using PRIRORA.Animation;
using Ads = PRIRORA.Ads;
using PRIRORA.UI;

public partial class GameScene : Scene
{
    // State-related Methods ----
    private void _OnMenuButtonPress()
    {
        // The analytics singleton may not exist, so the screen log is skipped rather than failing.
        if (GoogleAnalyticsV3.instance != null)
        {
            GoogleAnalyticsV3.instance.LogScreen("Menu Screen");
        }
        // At most one guide branch runs, in priority order: tutorial shop step, then data backup,
        // then special. Each branch moves `m_fingerObj` under the target button's marker and
        // darkens the screen around that button's parent.
        if (GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_GO_TO_SHOP)
        {
            if (m_fingerObj != null)
            {
                m_fingerObj.transform.parent = m_shopFingerPos;
            }

            // The previous highlight is finished and cleared before a new one is created, so
            // `m_blackScreenAnim` only ever holds the current overlay.
            if (m_blackScreenAnim != null)
            {
                m_blackScreenAnim.Finish(true);
                m_blackScreenAnim = null;
            }

            m_blackScreenAnim = AnimationLib.BlackScreenHighlight(m_shopFingerPos.parent.gameObject);
        }
        else if (GameParam.WillGuideToDataBackup)
        {
            UtilityLib.SafeSetActive(m_fingerObj, true);

            m_fingerObj.transform.parent = m_dataBackFingerPos;

            // The finger bobs between 60 and 45 units below its marker every second and flickers
            // its alpha. The flicker runs for `float.MaxValue`, so it only stops when the finger
            // is hidden or the highlight is finished in `_OnChangeScreen`.
            AnimationLib.PingPongLocalPosGameObject(m_fingerObj, Vector3.down * 60, Vector3.down * 45, 1f);
            AnimationLib.FlickerColorAlpha(m_fingerObj.GetComponent<SVGImporter.SVGRenderer>(), 7f, float.MaxValue);

            if (m_blackScreenAnim != null)
            {
                m_blackScreenAnim.Finish(true);
                m_blackScreenAnim = null;
            }

            m_blackScreenAnim = AnimationLib.BlackScreenHighlight(m_dataBackFingerPos.parent.gameObject);
        }
        else if (GameParam.WillGuideToSpecial)
        {
            UtilityLib.SafeSetActive(m_fingerObj, true);

            m_fingerObj.transform.parent = m_specialFingerPos;

            AnimationLib.PingPongLocalPosGameObject(m_fingerObj, Vector3.down * 60, Vector3.down * 45, 1f);
            AnimationLib.FlickerColorAlpha(m_fingerObj.GetComponent<SVGImporter.SVGRenderer>(), 7f, float.MaxValue);

            if (m_blackScreenAnim != null)
            {
                m_blackScreenAnim.Finish(true);
                m_blackScreenAnim = null;
            }

            m_blackScreenAnim = AnimationLib.BlackScreenHighlight(m_specialFingerPos.parent.gameObject);
        }


        if (m_menuObj != null)
        {
            m_menuObj.SetActive(true);

            // Index 2 is touched only when the array has at least three entries. The same object
            // is re-shown in `_OnBackToGameButtonPress` when the menu closes.
            if (m_equipModeObjs != null && m_equipModeObjs.Length > 2)
            {
                UtilityLib.SafeSetActive(m_equipModeObjs[2], false);
            }

            // Area buttons under the menu are disabled so taps do not reach the cafe while the
            // menu is open. `_OnChangeScreen`'s fade callback and `_OnBackToGameButtonPress`
            // enable them again.
            foreach (UIButton areaButton in m_areaButtons)
            {
                areaButton.IsEnabled = false;
            }
        }

        if (m_mailAnim != null)
        {
            m_mailAnim.Resume();
        }
        // The exclamation mark starts hidden and is shown only when a daily reward is pending:
        // either a new reward day, or the database flag for the received daily is 0. The device
        // time check must also pass. `_OnDailyButtonPress` uses the same condition to decide
        // between the reward screen and the daily menu.
        UtilityLib.SafeSetActive(m_exclamationObj, false);
        if (GameParam.IsNewDayRewards || DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.HAS_RECEIVED_DAILY) == 0)
        {

            if (SceneManager.Instance != null)
            {
                // Check time is negative
                if (!DataManager.Instance.IsTimeNegative())
                {
                    UtilityLib.SafeSetActive(m_exclamationObj, true);
                }
            }
            
        }

        // The menu and sales buttons are disabled while the menu is up, which prevents reopening
        // it or jumping to sales over it.
        m_menuButton.IsEnabled = false;
        m_salesButton.IsEnabled = false;
        m_interactionObj.SetActive(false);
        UtilityLib.SafeSetActive(m_flagGivingObj, false);
        UtilityLib.SafeSetActive(m_tanabataObj, false);
        if (m_adButtonTransform != null)
		{
            // Each opening resets the ad button to y 90. `_OnAdButtonPress` compares against 215,
            // so the first press after every menu open slides the button up and only a second
            // press opens the ad pop-up.
            Vector3 ab;
            ab = m_adButtonTransform.localPosition;
            ab.y = 90;

            m_adButtonTransform.localPosition = ab;

			if(Ads.AdManager.Instance.IsInterstitialAdAvailable() || Ads.AdManager.Instance.IsRewardedVideoAvailable())
            {
 	            ab = m_adButtonTransform.localPosition;
                ab.x += 5;
            
                // With an ad ready, the button is visible only outside the tutorial, where
                // `CurrentTutorialState` is NONE.
                m_adButtonTransform.gameObject.SetActive((GameParam.CurrentTutorialState == GameParam.TutorialState.NONE));
                UIButton adButton = UILib.AddDefaultButton(m_adButtonTransform, _OnAdButtonPress);
                adButton.SetAnimation(UIButton.HoverAnimTypes.NONE);
            }
            else
            {
                // Without any ad, the button is hidden and both ad types are requested, so a later
                // menu opening can find one ready.
                m_adButtonTransform.gameObject.SetActive(false);
                
                Ads.AdManager.Instance.FetchInterstitialAd();
                Ads.AdManager.Instance.FetchRewardedVideo();
            }
		}

        // Senpai and beach-ball animators are stopped while the menu covers the scene.
        // `_OnBackToGameButtonPress` restarts them at its end.
        SetSenpaiAnimations(false);
    }
    public override void OnDeviceBackButtonPress()
    {
        // The device back key takes the same path as the back-to-game button with `isUnpause`
        // false. Pressed with no menu open, it can therefore open the equip screen or the quit
        // dialog.
        _OnBackToGameButtonPress();
    }
    /// <summary>
    /// Closes the menu and restores the play HUD, or handles "back" when no menu is open. It then
    /// recomputes which interaction and event-flag buttons to show. With `isUnpause` true, as
    /// `_OnDailyButtonPress` calls it, only the restoring part runs: no quit dialog, equip redirect
    /// or cancel sound.
    /// </summary>
    private void _OnBackToGameButtonPress(bool isUnpause=false)
    {
        // Back does nothing before the tutorial is done or while a data-backup or special guide is
        // pending. The player must leave the menu through the guided button.
        if (DataManager.Instance != null && !(bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial)) {
            return;
        }

        if (GameParam.WillGuideToDataBackup || GameParam.WillGuideToSpecial) { 
            return;
        }

        // This is a one-shot pop for the ad button: scale 0.5 grows to 1.1 over 0.5 s, then
        // settles to 1.0 over 0.3 s. Clearing the flag stops it from replaying on the next close.
        if (GameParam.TriggerForAdAnim)
        {
            m_adButton.localScale = Vector3.one * 0.5f;
            AnimationBehavior adTriggerAnim = AnimationLib.LerpLocalScaleGameObject(m_adButton.gameObject, Vector3.one * 1.1f, 0.5f);
            adTriggerAnim.onEnd = () => {
                AnimationLib.LerpLocalScaleGameObject(m_adButton.gameObject, Vector3.one * 1f, 0.3f);
            };

            GameParam.TriggerForAdAnim = false;
        }
        // The ad button shows only when a rewarded video is ready and the internet flag is set.
        UtilityLib.SafeSetActive(m_adButton, Ads.AdManager.Instance.IsRewardedVideoAvailable() && GameParam.IsInternetAvailable);

        if (m_menuObj != null)
        {
            // This is true only when back is pressed with the menu already closed, meaning the
            // player is on the plain cafe view.
            if (!isUnpause && !m_menuObj.activeInHierarchy)
            {
                // A pending `s_equipItemIndex`, anything other than -1, sends the player back into
                // equip mode instead of quitting. With `s_shopSelectedIndex` -1 the item goes to
                // InventoryScene. Otherwise it goes to ShopScene with the shop index, which is
                // then reset. Both indices end at -1, so the redirect happens once.
                if (GameParam.s_equipItemIndex != -1)
                {
                    m_backButtonObj.SetActive(false);

                    if (m_areaCircleRenderers != null)
                    {
                        foreach (var item in m_areaCircleRenderers)
                        {
                            if (item != null)
                                item.enabled = false;
                        }
                    }

                    // UI input is turned off here because the screen change that follows starts a
                    // transition. `_OnChangeScreen` also sets it off before fading.
                    UIManager.IsActive = false;

                    if (m_equipModeObjs != null)
                    {
                        foreach (var item in m_equipModeObjs)
                        {
                            if (item != null)
                                item.SetActive(true);
                        }
                    }

                    if (GameParam.s_shopSelectedIndex == -1)
                        _OnChangeScreen<InventoryScene>(GameParam.s_equipItemIndex);
                    else
                    {
                        _OnChangeScreen<ShopScene>(GameParam.s_shopSelectedIndex);
                        GameParam.s_shopSelectedIndex = -1;
                    }

                    GameParam.s_equipItemIndex = -1;
                }
                else
                {
                    if(SceneManager.Instance != null)
                    {
                        // No pending equip item means back on the cafe view asks to quit.
                        // `WillCloseMenu` is set before the quit dialog opens.
                        GameParam.WillCloseMenu = true;
                        SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.QUIT_APPLICATION, Translator.Translate(Translator.WordType.EXTRA85), Translator.Translate(Translator.WordType.EXTRA86));
                        
                        if(SoundManager.Instance != null) {
                            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
                        }
                    }
                }
            }

            // If the menu was open then play a sfx
            if (m_menuObj.activeSelf && !isUnpause && SoundManager.Instance != null )
            {
                SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
            }
            m_menuObj.SetActive(false);

            if (m_equipModeObjs != null && m_equipModeObjs.Length > 2)
            {
                UtilityLib.SafeSetActive(m_equipModeObjs[2], true);
            }
        }

        // From here on the HUD is restored in every path that got past the early returns,
        // including the unpause path.
        foreach (UIButton areaButton in m_areaButtons)
        {
            areaButton.IsEnabled = true;
        }
        m_coinTextMesh.transform.parent.gameObject.SetActive(true);
        m_gemTextMesh.transform.parent.gameObject.SetActive(true);
        m_menuButton.transform.gameObject.SetActive(true);

        // The sales button's parent is re-shown only when the cafe has at least one sales entry.
        // It is not hidden here otherwise, so it keeps whatever state it had.
        if (GameManager.Instance != null && GameManager.Instance.GetCafe.SalesListArea != null && GameManager.Instance.GetCafe.SalesListArea.Count > 0)
        {
            m_salesButton.transform.parent.gameObject.SetActive(true);
        }

        m_menuButton.IsEnabled = true;
        m_salesButton.IsEnabled = true;

        // These four flags are filled by one pass over the cafe's current areas. `hasValentines`
        // means any area holds a character found by `CharacterManager`. `isSenpaiInArea` means one
        // of them has `InterestLevel` 4. `hasHeartSparkle` means such a character has 0 heart
        // segments. `hasSpecialSenpai` means any character is a new Valentine's visit with
        // chocolate level below 3.
        bool isSenpaiInArea = false;
        bool hasValentines = false;
        bool hasSpecialSenpai = false;
        bool hasHeartSparkle = false;

        if(m_interactionObj != null)
        {
            if(GameManager.Instance != null)
            {
                foreach(Area area in GameManager.Instance.GetCafe.CurrentAreaArray)
                {
                    if (area != null && area.CharacterIndexInArea != -1)
                    {
                        Character targetChar = CharacterManager.Instance.GetCharacterFromIndex(area.CharacterIndexInArea);
                        if (targetChar != null)
                        {
                            hasValentines = true;
                            if (targetChar.InterestLevel == 4)
                            {
                                isSenpaiInArea = true;

                                int heartSegment = -1;
                                // Characters in the Tanabata outfit read the second heart-segment
                                // counter, and all others read the normal one. A result of 0 turns
                                // on the sparkle.
                                if (targetChar.CurrentBody.IsTanabataOutfit)
                                {
                                    heartSegment = DataManager.Instance.GetSecondSenpaiHeartSegments(targetChar.CharacterIndex);
                                }
                                else
                                {
                                    heartSegment = DataManager.Instance.GetSenpaiHeartSegments(targetChar.CharacterIndex);
                                }

                                if (heartSegment == 0)
                                    hasHeartSparkle = true;
                            }

                            if(ValentinesData.isValentinesNewVisit(targetChar.CharacterIndex) && ValentinesData.SenpaiChocolateLevel(targetChar.CharacterIndex) < 3)
                            {
                                hasSpecialSenpai = true;
                            }
                            
                        }
                    }
                }
            }

            // The interaction button shows only when at least one level-4 character is in an area.
            // The sparkle animation is resumed or paused to match `hasHeartSparkle`.
            m_interactionObj.SetActive(isSenpaiInArea);

            if (hasHeartSparkle)
            {
                m_interactionSparkle.SetActive(true);

                m_interactionSpecialAnim.Resume();
            }
            else
            {
                m_interactionSparkle.SetActive(false);

                m_interactionSpecialAnim.Pause();
            }
        }
        
        if (m_flagGivingObj != null)
        {
            // The flag button sits at x 195 beside a visible interaction button. With no level-4
            // character it moves left to x 69, where the interaction button would have been.
            Vector3 newPos = new Vector3(195, -69, 0);
            if(!isSenpaiInArea)
            {
                newPos.x = 69;
            }
            m_flagGivingObj.transform.localPosition = newPos;
            // The flag needs an occupied area and at least one running event: Valentine's, White
            // Day, Halloween, winter Christmas days left, sports festival days left, or Tanabata.
            m_flagGivingObj.SetActive(hasValentines && (GameParam.IsValentinesAvailable || GameParam.IsWhiteDayAvailable || GameParam.IsHalloweenAvailable || GameParam.DaysLeftWinterChristmas > 0 || GameParam.DaysLeftSportsFest > 0 || GameParam.IsTanabataEvent));

            // The flag's special animation runs only when the flag is actually shown and some
            // character qualifies as `hasSpecialSenpai`.
            if(m_flagGivingObj.activeInHierarchy && hasSpecialSenpai)
            {
                m_flagSpecialAnim.Resume();
            }
            else
            {
                m_flagSpecialAnim.Pause();
            }
        }
        
    	SetSenpaiAnimations(true);       
    }

    /// <summary>
    /// This is a two-step ad button. Below y 215 a press slides it up to 215 over 0.5 s. At or
    /// above 215 a press opens AdPopUpScene. Because `_OnMenuButtonPress` resets y to 90, the first
    /// press after each menu open only moves the button.
    /// </summary>
    private void _OnAdButtonPress() {

        if(m_adButtonTransform == null)
        {
            return;
        }

        if(m_adButtonTransform.localPosition.y < 215)
        {
			Vector3 ab;
            ab = m_adButtonTransform.localPosition;
            ab.y = 215;
            
            AnimationLib.LerpLocalPosGameObject(m_adButtonTransform.gameObject, ab, 0.5f);
        }
        else
        {
            _OnChangeScreen<AdPopUpScene>();
        }
	}

    private void _OnTanabataButtonPress()
    {
        // The `willShowTanabataNew` preference is set to 1 and saved at once before the screen
        // change starts.
        PlayerPrefs.SetInt("willShowTanabataNew", 1);
        PlayerPrefs.Save();

        _OnChangeScreen<TanabataListScene>();
        
        if(SoundManager.Instance != null) {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }
    }

    /// <summary>
    /// The event button opens the first screen that matches in a fixed order: Valentine's, White
    /// Day, then the chain below. Valentine's and White Day also mark their "new" preference and
    /// play the confirm sound before returning.
    /// </summary>
    private void _OnMiniGameButtonPress()
    {
        if (GameParam.IsValentinesAvailable)
        {
            PlayerPrefs.SetInt("willShowValentinesNew", 1);
            PlayerPrefs.Save();

            if(SoundManager.Instance != null) {
                SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
            }

            _OnChangeScreen<ValentinesTracker>();
            return;
        }

        if (GameParam.IsWhiteDayAvailable)
        {
            PlayerPrefs.SetInt("willShowWhiteDayNew", 1);
            PlayerPrefs.Save();

            if(SoundManager.Instance != null) {
                SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
            }

            _OnChangeScreen<WhiteDayTracker>();
            return;
        }

        // The other events' menus and trackers open from here too, by the switch that is on. The
        // special guide lets only MiniGameMenu through, from this button.
        if (GameParam.IsHalloweenAvailable) { _OnChangeScreen<HalloweenTracker>(); }
        else if (GameParam.DaysTilHalloween > 0) { _OnChangeScreen<PreHalloweenMenu>(); }
        else if (GameParam.DaysLeftChristmas > 0) { _OnChangeScreen<PreChristmasMenu>(); }
        else if (GameParam.DaysLeftWinterChristmas > 0) { _OnChangeScreen<WinterChristmasTracker>(); }
        else if (GameParam.IsPajamaPartyAvailable) { _OpenPajamaTracker(); return; }
        else if (GameParam.DaysLeftSportsFest > 0)
        {
            // Below the 10 flags that the first game needs, the festival's lock screen shows instead.
            int flags = 0;
            // This counts, over indices 0 to 29, how many have a positive special-outfit state in
            // slot 3. For example, 12 such indices open SportsDayScene and 9 open the block
            // screen.
            for (int i = 0; i < 30; i++) { if (DataManager.Instance.GetSpecialOutfitState(i, 3) > 0) flags++; }
            if (flags < 10) { _OnChangeScreen<SportsDayBlockScene>(); } else { _OnChangeScreen<SportsDayScene>(); }
        }
        else if (GameParam.IsMiniGameAvailable) { _OnChangeScreen<MiniGameMenu>(); }

        // The confirm sound plays after any branch of the chain except the pajama one, which
        // returned after `_OpenPajamaTracker` played its own.
        if(SoundManager.Instance != null) {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }
    }

    /// <summary>
    /// The pajama tracker opens directly as a child scene, not through `_OnChangeScreen`. So it has
    /// no fade and no tutorial or guide gating, and it plays the confirm sound even when the event
    /// check fails.
    /// </summary>
    private void _OpenPajamaTracker()
    {
        if(SoundManager.Instance != null) {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }

        if (GameParam.IsPajamaPartyAvailable)
        {
            PlayerPrefs.SetInt("willShowPajamaTrackerNew", 1);
            PlayerPrefs.Save();

            SceneManager.Instance.SetCurrentSceneChild<PajamaTracker>();
        }
    }
    
    /// <summary>
    /// Builds the Tanabata reminder pop-up. The page arrays are parallel: entry i of each title,
    /// text, icon and button array belongs to page i.
    /// </summary>
    private void _CallGenericPopUpForTanabata()
    {
        string[] title0 = {
            "Star Festival",
            "Star Festival",
            "Star Festival"
        };
        
        string[] contents0 = {
            "Star Festival Mini Game!",
            "Star Festival Mini Game!",
            "New Closet Outfits!!"
        };
        
        string[] buttonText0 = {
            "!",
            "!",
            "!"
        };
        
        string[] title1 = {
            "Star Festival",
            "Star Festival",
            "Star Festival"
        };
        
        string[] contents1 = {
            "Collect wishes to unlock Star Festival costumes for senpai!",
            "Collect wishes from ALL senpais before Star Festival Event ends to unlock a special Star Festival CG.",
            "New outfits are available at the closet! These can be equipped during senpai interactions and super love mode."
        };
        
        SVGAssetID[] icons = {
            SVGAssetID.ShadowTanabata,
            SVGAssetID.TanabataCGIcon,
            SVGAssetID.TanabataOutfitSample
        };
        
        string[] title2 = {
            "Star Festival "
        };

        string[] contents2 = {
            string.Empty
        };

        string[] buttonText2 = {
            "!"
        };

        string[] contents3 = {
            "Collect everyone's wishes to unlock the special Star Festival CG before the event ends!"
        };
        
        SVGAssetID[] icons3 = {
            SVGAssetID.TanabataCGIcon
        };

        // Counts characters up to `DataManager.MAN_NUMBER` whose Tanabata outfit state, slot 0, is
        // positive. No pop-up is shown once the count reaches 34.
        int tanabataTotalRemaining = 0;

        for(int i = 0; i < DataManager.MAN_NUMBER; i++)
        {
            if(DataManager.Instance.GetSpecialOutfitState(i, 0) > 0)
            {
                tanabataTotalRemaining++;
            }
        }

        if(tanabataTotalRemaining < 34)
        {
            // With more than 4 days left, the three-page, left-aligned pop-up explains the event.
            // With 4 or fewer, a single centred page with an empty secondary text urges finishing
            // the collection.
            if (GameParam.DaysLeftTanabata > 4)
            {
                SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_WITHCHECKBOX_TANABATA, GenericScene.ImagePlacementStyle.LEFT, title0, contents1, icons, contents0, buttonText0);
            }
            else
            {
                SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_WITHCHECKBOX_TANABATA, GenericScene.ImagePlacementStyle.CENTER, title2, contents3, icons3, contents2, buttonText2);
            }
        }
    }
    /// <summary>
    /// Shows the White Day reminder only while White Day runs and its reminder setting is on. The
    /// two-checkbox pop-up stores its choice under `ValentinesReminderKey`.
    /// </summary>
    private void _CallGenericPopUpForSpecial()
    {
        if(GameParam.IsWhiteDayAvailable && GameParam.ShowReminderForWhiteDay)
        {
            string[] title = {
                WhiteDayData.WhiteDayStrings(0) + "!"
            };
            
            // The days-left count replaces `(number)` in the translated line, which is shown in
            // red rich text. For example, 3 days left turns `(number)` into `3`.
            string[] contents = {
                WhiteDayData.WhiteDayStrings(1) + "\n\n" + WhiteDayData.WhiteDayStrings(2) + "\n\n<color=red>" + Translator.Translate(Translator.WordType.EXTRA41).Replace("(number)", GameParam.DaysLeftWhiteDay.ToString()) + "</color>"
            };
            
            SVGAssetID[] icons = {
                SVGAssetID.Size,
                SVGAssetID.WhiteDayCenter,
                SVGAssetID.Size
            };
            
            SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_TWO_CHECKBOX, title, contents, GameParam.ValentinesReminderKey, icons);
        }
    }
    

    /// <summary>
    /// Runs after the special-event reminder closes. It records the reminder time, then once per
    /// install, guarded by the `hasForcedSpecial` key, opens the menu and starts the guide to the
    /// special button.
    /// </summary>
    private void _PostSpecialDelegate()
    {
        if(SceneManager.Instance != null)
        {
            // Nothing happens while a CG scene is current, so the menu is not forced open over it.
            if ((SceneManager.Instance.CurrentScene as CGScene) != null)
            {
                return;
            }
        }

        if (GameParam.IsMiniGameAvailable)
        {

            // The timestamp is stored as the string form of `DateTime.ToBinary`, so readers must
            // parse it back with `DateTime.FromBinary`.
            PlayerPrefs.SetString("lastMinigameReminder", System.DateTime.Now.ToBinary().ToString());
            PlayerPrefs.Save();

            if (PlayerPrefs.HasKey("hasForcedSpecial"))
            {
                return;
            }
            
            PlayerPrefs.SetInt("hasForcedSpecial", 1);
            PlayerPrefs.Save();
            
            // The menu is opened before `WillGuideToSpecial` is set. Once set, the flag makes back
            // and daily presses return early and lets `_OnChangeScreen` admit only MiniGameMenu.
            _OnMenuButtonPress();

            GameParam.WillCloseMenu = false;

            GameParam.WillGuideToSpecial = true;
        }
    }
    
    /// <summary>
    /// Shows the save-data reminder pop-up. `_PostReminderDelegate` is passed as its end delegate,
    /// so the backup guide logic runs when the pop-up closes.
    /// </summary>
    private void _ReminderToSave() {
        string[] title = { Translator.Translate(Translator.WordType.MENU12) };
        string[] contents = { Translator.Translate(Translator.WordType.MENU13) + "\n\n" + Translator.Translate(Translator.WordType.MENU14) };

        SVGAssetID[] icons = { SVGAssetID.ScaredIcon, SVGAssetID.DataSaveIcon, SVGAssetID.Size };

        UnityEngine.Debug.Log("CALL");

        SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_TWO, title, contents, null, icons, (GenericScene.EndDelegate)_PostReminderDelegate);
    }

    /// <summary>
    /// Mirrors `_PostSpecialDelegate` for data backup. It skips CG scenes, always records the
    /// reminder time, and only the first time, guarded by `hasShownDataBackupGuide`, opens the menu
    /// with `WillGuideToDataBackup` set.
    /// </summary>
    private void _PostReminderDelegate()
    {
        if (SceneManager.Instance != null)
        {
            if ((SceneManager.Instance.CurrentScene as CGScene) != null)
            {
                return;
            }
        }

        PlayerPrefs.SetString("lastSaveReminder", System.DateTime.Now.ToBinary().ToString());
        PlayerPrefs.Save();

        if (PlayerPrefs.HasKey("hasShownDataBackupGuide"))
        {
            return;
        }

        PlayerPrefs.SetInt("hasShownDataBackupGuide", 1);
        PlayerPrefs.Save();

        _OnMenuButtonPress();

        GameParam.WillCloseMenu = false;

        GameParam.WillGuideToDataBackup = true;
    }

    /// <summary>
    /// This is the shared route from menu buttons to child scenes, and `param` is passed to the
    /// child scene unchanged. Outside the RUNNING state every call is ignored, which also drops
    /// repeated taps during a transition. The interaction, flag and Tanabata buttons are hidden
    /// before any gating, so they stay hidden even when the target is refused.
    /// </summary>
    private void _OnChangeScreen<T>(params object[] param) where T : Scene, new()
    {
        if (m_currState != SceneState.RUNNING) { return; }

        m_interactionObj.SetActive(false);
        UtilityLib.SafeSetActive(m_flagGivingObj, false);
        UtilityLib.SafeSetActive(m_tanabataObj, false);

        // After the tutorial every target is allowed unless a guide is pending. The data-backup
        // guide admits only SaveDataScene and the special guide only MiniGameMenu. The special
        // check runs second, so it decides when both flags are set. A throwaway `new T()` is used
        // only for the type test.
        if ((bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial)) {
            bool hasDoneRequirements = true;

            if (GameParam.WillGuideToDataBackup) {
                hasDoneRequirements = new T() is SaveDataScene;
            }

            if(GameParam.WillGuideToSpecial) {
                hasDoneRequirements = new T() is MiniGameMenu;
            }

            if (hasDoneRequirements) {
                UIManager.IsActive = false;
                // The screen swap happens in the fade callback: the menu closes, area buttons come
                // back, the finger and highlight go, and only then is the child scene set.
                TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, () => {
                    if (m_menuObj != null) {
                        m_menuObj.SetActive(false);
                        foreach (UIButton areaButton in m_areaButtons) {
                            areaButton.IsEnabled = true;
                        }
                    }

                    UtilityLib.SafeSetActive(m_fingerObj, false);
                    if (m_blackScreenAnim != null) {
                        m_blackScreenAnim.Finish(true);
                        m_blackScreenAnim = null;
                    }

                    if (SceneManager.Instance != null) {
                        SceneManager.Instance.SetCurrentSceneChild<T>(param);
                    }
                });
            }
        }

        else {
            // During the tutorial only the step's target is let through: ShopScene while waiting
            // to go to the shop, and InventoryScene while waiting for the inventory or the
            // coffee-equip text. Anything else is silently ignored. This branch does not hide
            // `m_fingerObj`.
            if ((GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_GO_TO_SHOP && (new T() as ShopScene) != null) ||
                (GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_GO_TO_INVENTORY && (new T() as InventoryScene) != null) || 
                (GameParam.CurrentTutorialState == GameParam.TutorialState.EQUIP_COFFEE_TEXT && (new T() as InventoryScene) != null)) {
            
                UIManager.IsActive = false;
                TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, () => {
                    if (m_menuObj != null) {
                        m_menuObj.SetActive(false);
                        foreach (UIButton areaButton in m_areaButtons) {
                            areaButton.IsEnabled = true;
                        }
                    }

                    if (m_blackScreenAnim != null) {
                        m_blackScreenAnim.Finish(true);
                        m_blackScreenAnim = null;
                    }

                    if (SceneManager.Instance != null) {
                        SceneManager.Instance.SetCurrentSceneChild<T>(param);
                    }
                });
            }
        }
    }

    private void _OnSalesButtonPress()
    {
        // `WillCloseMenu` is set before changing screen, for both sales and notes.
        GameParam.WillCloseMenu = true;
        _OnChangeScreen<SalesScene>();
        
    }

    // --- Button presses ---
    private void _OnNotesButtonPress()
    {
        GameParam.WillCloseMenu = true;
		_OnChangeScreen<NotesScene>();
    }
    private void _OnPhotoButtonPress()
    {
        // The screen change is requested first. Then, only after the tutorial, the coin, gem, menu
        // and sales HUD is hidden together with the event buttons. `_OnBackToGameButtonPress`
        // shows them again.
        _OnChangeScreen<PictureSaveScene>();

        if (!(bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial)) {
            return;
        }

        m_coinTextMesh.transform.parent.gameObject.SetActive(false);
        m_gemTextMesh.transform.parent.gameObject.SetActive(false);
        m_menuButton.transform.gameObject.SetActive(false);
        m_salesButton.transform.parent.gameObject.SetActive(false);

        m_interactionObj.SetActive(false);
        UtilityLib.SafeSetActive(m_flagGivingObj, false);
        UtilityLib.SafeSetActive(m_tanabataObj, false);

        if(SoundManager.Instance != null) {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }
    }

    private void _OnDailyButtonPress()
    {
        // Uses the same early returns as the back button: nothing before the tutorial ends or
        // while a guide is pending.
        if (DataManager.Instance != null && !(bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial)) {
            return;
        }

        if (GameParam.WillGuideToDataBackup || GameParam.WillGuideToSpecial) { 
            return;
        }

        if(SoundManager.Instance != null) {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }

        // The reward-pending condition matches `_OnMenuButtonPress`'s exclamation check. When the
        // device time check fails, the press only plays the confirm sound.
        if (GameParam.IsNewDayRewards || DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.HAS_RECEIVED_DAILY) == 0)
        {

            if(SceneManager.Instance != null)
            {
                // Check time is negative
                if(!DataManager.Instance.IsTimeNegative())
                {
                    // The menu is closed in unpause mode, which skips the quit dialog and the
                    // cancel sound, before the reward screen opens.
                    _OnBackToGameButtonPress(true);

                    // Mitigation
                    if (!GameParam.IsInternetAvailable && Main.Instance!=null)
                    {
                        // When the app believes it is offline, a connectivity check is started on
                        // Main's coroutine runner without waiting for its result.
                        Main.Instance.StartCoroutine(Main.Instance.CheckIfInternetAvailable());
                    }

                    // Players who completed the daily rewards and have played fewer than
                    // `PREV_AREA_DATA_COUNT` days go to GachaScene through the gated fade.
                    // Otherwise DailyScene opens directly as a child, with no fade or gating.
                    if (DataManager.Instance.HasCompletedDailyRewards && DataManager.Instance.GetDaysPlaying() < PREV_AREA_DATA_COUNT)
                    {
                        _OnChangeScreen<GachaScene>();
                    }
                    else
                    {
                        SceneManager.Instance.SetCurrentSceneChild<DailyScene>();
                    }
                }
            }
            
        }
        else
        {
            // With no reward pending, the same condition picks a one-button notice pop-up instead
            // of the daily menu screen.
            if (DataManager.Instance.HasCompletedDailyRewards && DataManager.Instance.GetDaysPlaying() < PREV_AREA_DATA_COUNT)
            {
                SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE, Translator.Translate(Translator.WordType.EXTRA87), Translator.Translate(Translator.WordType.EXTRA88));
            }
            else
            {
               _OnChangeScreen<DailyMenuScene>();
            }
        }
    }

    private void _OnSenpaiButtonPress()
    {
        if (DatabaseManager.Instance != null && m_newRibbonObj != null)
        {
	        // The costume tutorial flag mirrors whether the "new" ribbon is currently shown, and
	        // is set before SenpaiScene opens.
	        GameParam.IsCostumeTutorial = m_newRibbonObj.activeSelf;
        }
        
        _OnChangeScreen<SenpaiScene>();
        if(SoundManager.Instance != null) {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }
    }

    private void _OnShopButtonPress()
    {
        
        _OnChangeScreen<ShopScene>();
        if(SoundManager.Instance != null) {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }
    }

    private void _OnInventoryButtonPress()
    {
        _OnChangeScreen<InventoryScene>();
        if(SoundManager.Instance != null) {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }
    }

    private void _OnThemeButtonPress()
    {
        _OnChangeScreen<ThemeScene>();
        if(SoundManager.Instance != null) {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }
    }

    private void _OnProgressButtonPress()
    {
        _OnChangeScreen<CollectionScene>();
        if(SoundManager.Instance != null) {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }
    }

    private void _OnRedeemButtonPress()
    {
        _OnChangeScreen<FriendInviteScene>();

        if(SoundManager.Instance != null) {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }
    }
    private void _OnSaveBackupButtonPress()
    {
        _OnChangeScreen<SaveDataScene>();
        if(SoundManager.Instance != null) {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }
    }

    private void _OnOptionsPress()
    {
        _OnChangeScreen<OptionsScene>();
        if(SoundManager.Instance != null) {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }
    }

    private void _OnFAQButtonPress()
    {
        _OnChangeScreen<OptionsScene.FAQScene>();
        if(SoundManager.Instance != null) {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }
    }

    /// <summary>
    /// Turns the Animator of every non-null senpai object on or off, then the Animator on the
    /// bounce ball's child named "Beach Volleyball".
    /// </summary>
    public void SetSenpaiAnimations(bool play)
    {
        if (m_senpaiObjects != null)
        {
            foreach (GameObject senpaiObj in m_senpaiObjects)
            {
                if (senpaiObj != null)
                {
                    Animator anim = senpaiObj.GetComponent<Animator>();
                    if(anim != null)
                    {
                        anim.enabled = play;
                    }
                }
            }
        }

        if (m_bounceBall != null)
        {
            Animator anim = m_bounceBall.transform.FindChild("Beach Volleyball").GetComponent<Animator>();
            if(anim != null)
            {
                anim.enabled = play;
            }
        }
    }
}
