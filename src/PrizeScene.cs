/*
 * Runs the prize exchange screen, where the player pages through eight posters and can claim each
 * one for a ticket cost. The posters change with arrow buttons or horizontal swipes.
 * _InitializeScene loads the root prefab, wires the buttons and localized texts, reads the stored
 * prize progress index and lays the posters out; after that, _UpdateScene only watches for swipes.
 * Paging changes m_currentPosterIndex, and ChangePoster slides posters between three anchor
 * transforms. _OnUnlockButton checks progress and tickets, writes the new progress index and
 * ticket count to the database, grants the reward, and refreshes lock overlays, unlock buttons and
 * the coin, gem and ticket counters.
 */
using PRIRORA.UI;
using UnityEngine;

public class PrizeScene : Scene
{
	#region Properties
	private UnityEngine.GameObject m_rootObj;

	private UIButton m_buyTicketsButtons;
    private UIButton m_nextButton;
    private UIButton m_prevButton;
    private UIButton[] m_unlockButtons;

    /// <summary>
    /// Ticket cost of each poster, indexed like m_posterObjects. The setup loop prints it on each
    /// unlock button, and _OnUnlockButton compares the ticket count against it and deducts it.
    /// Because it is public and static, every instance shares it and other classes can read it.
    /// </summary>
    public static int[] m_prizeRequirement = new int[10] { 100, 250, 500, 1000, 1500, 3000, 4000, 4000, 0, 0 };

    private Transform[] m_posterObjects;
    private Transform[] m_unlockLabels;
    private Transform[] m_lockOverlays;
    /// <summary>
    /// Index of the poster shown in the center slot. The paging handlers keep it within
    /// 0..m_posterObjects.Length-1, and the single unlock handler always acts on this poster.
    /// </summary>
    private int m_currentPosterIndex = 0;
    /// <summary>
    /// Stored progress from MINI_PRIZE_INDEX. Posters below this value count as claimed. The values
    /// 8 and 9 are written only by the special handling of posters 6 and 7 in _OnUnlockButton.
    /// </summary>
    private int m_latestPrizeUnlocked;

    /// <summary>
    /// Three anchors: 0 is left, 1 is center and 2 is right. Posters are moved onto the anchors'
    /// local positions.
    /// </summary>
    private Transform[] m_posterPositions;

    private Transform m_backButton;
    private UIButton m_backBtn;

    private TMPro.TextMeshPro[] m_lockTexts;
    private TMPro.TextMeshPro[] m_unlockPriceTexts;
    private TMPro.TextMeshPro[] m_unlockPriceTexts2;

    private TMPro.TextMeshPro m_coinTextMesh;
    private TMPro.TextMeshPro m_gemTextMesh;
    private TMPro.TextMeshPro m_ticketsTextMesh;
    /// <summary>
    /// These start at -1 so the first UpdateCounts always sees a change, since the clamped counts
    /// are never negative.
    /// </summary>
    private int m_oldCoins = -1;
    private int m_oldGems = -1;
    private int m_oldTickets = -1;

    private TMPro.TextMeshPro m_enterToPINText;
    private TMPro.TextMeshPro m_exchangeText;
    private TMPro.TextMeshPro m_exchangeTitleText;

    private TMPro.TextMeshPro m_okButtonText;
    private TMPro.TextMeshPro m_okButtonText2;
    private TMPro.TextMeshPro m_cancelButtonText;
    private TMPro.TextMeshPro m_cancelButtonText2;
    private TMPro.TextMeshPro m_gemToTicketButtonText;
    private TMPro.TextMeshPro m_gemToTicketButtonText2;

    private System.Collections.Generic.List<TMPro.TextMeshPro> m_tmpList = new System.Collections.Generic.List<TMPro.TextMeshPro>();

    
    /// <summary>
    /// Reward captions, one per poster, filled in _InitializeScene before the poster loop reads
    /// them.
    /// </summary>
    private string[] m_prizesText = new string[8];

    /// <summary>
    /// Screen x where the current swipe began; 0 also means no swipe is in progress, so a touch
    /// starting exactly at x=0 never pages.
    /// </summary>
    private float m_startSwipePos = 0f;

    /// <summary>
    /// Set only at the very end of _InitializeScene, so _HasInitializeScene also treats it as the
    /// ready flag.
    /// </summary>
    private static PrizeScene m_instance = null;

    private enum Movement
    {
        VERTICAL = 0,
        HORIZONTAL,
        DIAGONAL_1,
        DIAGONAL_2,
        Size
    }
    #endregion

    #region Accessors
    public static PrizeScene Instance
    {
        get { return m_instance; }
    }
    #endregion

    #region Setup methods
    public override void LoadResources()
    {
    }
    public override bool HasLoadedResources()
    {
        return ResourceLoader.HasFinishedLoading;
    }
    protected override bool _HasInitializeScene()
    {
        // Starts a black fade-out when the scene was entered without a transition. It reports
        // ready only after _InitializeScene has set the instance and found the root prefab.
        if (TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE)
        {
            TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT, null);
        }

        if (m_instance != null && m_rootObj != null)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    protected override void _InitializeScene(params object[] param)
    {
        // Sized for three anchors and eight posters. The poster loop and later loops run to
        // m_posterObjects.Length, so these per-poster arrays must keep the same length as the
        // prize texts.
        m_posterPositions = new Transform[3];
        m_posterObjects = new Transform[8];
        m_unlockButtons = new UIButton[8];
        m_unlockLabels = new Transform[8];
        m_lockOverlays = new Transform[8];

        m_lockTexts = new TMPro.TextMeshPro[8];
        m_unlockPriceTexts = new TMPro.TextMeshPro[8];
        m_unlockPriceTexts2 = new TMPro.TextMeshPro[8];

        m_prizesText[0] = "1500 " + Translator.Translate(Translator.WordType.COINS);
        m_prizesText[1] = "4000 " + Translator.Translate(Translator.WordType.COINS);
        m_prizesText[2] = "250 " + Translator.Translate(Translator.WordType.GEMS);
        m_prizesText[3] = Translator.TranslateItemName(80);

        m_prizesText[4] = Translator.Translate(Translator.WordType.SCHOOLFEST18);
        m_prizesText[5] = Translator.Translate(Translator.WordType.SCHOOLFEST19);
        m_prizesText[6] = Translator.Translate(Translator.WordType.SCHOOLFEST20);
        m_prizesText[7] = Translator.Translate(Translator.WordType.SCHOOLFEST21);

        m_rootObj = ResourceLoader.GetResource(PrefabID.PrizeRoot, false);
        if (m_rootObj != null)
        {
            UILib.AutoPositionOnScreen(m_rootObj);



            // Stretches the background to the screen's pixel size in world scale, so it covers the
            // screen whatever the resolution.
            UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("bg"), new Vector3(Screen.width, Screen.height, 1f));

            m_backButton = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
            m_backBtn = UILib.AddDefaultButton(m_backButton, _OnPressBack, true);
            m_backBtn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BackButtonPress));

            m_enterToPINText = m_rootObj.transform.FindChild("MIDDLE_CENTER/prizespop/MIDDLE_CENTER/popup/buffer").GetComponent<TMPro.TextMeshPro>();
            if (m_enterToPINText != null)
            {
                m_tmpList.Add(m_enterToPINText);
                m_enterToPINText.text = Translator.Translate(Translator.WordType.ETC10);
            }

            m_exchangeText = m_rootObj.transform.FindChild("MIDDLE_CENTER/prizespop/MIDDLE_CENTER/popup/textTMP").GetComponent<TMPro.TextMeshPro>();
            if (m_exchangeText != null)
            {
                m_tmpList.Add(m_exchangeText);
                m_exchangeText.text = Translator.Translate(Translator.WordType.SCHOOLFEST16);
            }

            m_exchangeTitleText = m_rootObj.transform.FindChild("MIDDLE_CENTER/prizespop/MIDDLE_CENTER/popup/title").GetComponent<TMPro.TextMeshPro>();
            if (m_exchangeTitleText != null)
            {
                m_tmpList.Add(m_exchangeTitleText);
                m_exchangeTitleText.text = Translator.Translate(Translator.WordType.SCHOOLFEST5) + "?";
            }

            m_okButtonText = m_rootObj.transform.FindChild("MIDDLE_CENTER/prizespop/MIDDLE_CENTER/ok button/text").GetComponent<TMPro.TextMeshPro>();
            if (m_okButtonText != null)
            {
                m_tmpList.Add(m_okButtonText);
                m_okButtonText.text = Translator.Translate(Translator.WordType.OK);
            }

            // Each button label has a nested text child that receives the same string as its
            // parent.
            m_okButtonText2 = m_rootObj.transform.FindChild("MIDDLE_CENTER/prizespop/MIDDLE_CENTER/ok button/text/text").GetComponent<TMPro.TextMeshPro>();
            if (m_okButtonText2 != null)
            {
                m_tmpList.Add(m_okButtonText2);
                m_okButtonText2.text = Translator.Translate(Translator.WordType.OK);
            }

            m_cancelButtonText = m_rootObj.transform.FindChild("MIDDLE_CENTER/prizespop/MIDDLE_CENTER/cancel button/text").GetComponent<TMPro.TextMeshPro>();
            if (m_cancelButtonText != null)
            {
                m_tmpList.Add(m_cancelButtonText);
                m_cancelButtonText.text = Translator.Translate(Translator.WordType.CANCEL);
            }

            m_cancelButtonText2 = m_rootObj.transform.FindChild("MIDDLE_CENTER/prizespop/MIDDLE_CENTER/cancel button/text/text").GetComponent<TMPro.TextMeshPro>();
            if (m_cancelButtonText2 != null)
            {
                m_tmpList.Add(m_cancelButtonText2);
                m_cancelButtonText2.text = Translator.Translate(Translator.WordType.CANCEL);
            }

            m_gemToTicketButtonText = m_rootObj.transform.FindChild("LOWER_LEFT/buyTickets/text").GetComponent<TMPro.TextMeshPro>();
            if (m_gemToTicketButtonText != null)
            {
                m_tmpList.Add(m_gemToTicketButtonText);
                m_gemToTicketButtonText.text = Translator.Translate(Translator.WordType.SCHOOLFEST14);
            }

            m_gemToTicketButtonText2 = m_rootObj.transform.FindChild("LOWER_LEFT/buyTickets/text/text").GetComponent<TMPro.TextMeshPro>();
            if (m_gemToTicketButtonText2 != null)
            {
                m_tmpList.Add(m_gemToTicketButtonText2);
                m_gemToTicketButtonText2.text = Translator.Translate(Translator.WordType.SCHOOLFEST14);
            }

            Transform t_lowerLeft = m_rootObj.transform.FindChild("LOWER_LEFT");
            if (t_lowerLeft != null)
            {
                Transform t_butBtn = t_lowerLeft.FindChild("buyTickets");
                if (t_butBtn != null)
                {
                    // The buy-tickets button opens the ticket confirmation popup; see
                    // _OnBuyTicketsButton.
                    m_buyTicketsButtons = UILib.AddDefaultButton(t_butBtn, _OnBuyTicketsButton, true);
                    m_buyTicketsButtons.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
                        ResourceLoader.GetResource(SVGAssetID.RedButtonPress));
                }

                //Coins
                Transform t_coins = t_lowerLeft.FindChild("coin/text");
                if (t_coins != null)
                {
                    m_coinTextMesh = t_coins.GetComponent<TMPro.TextMeshPro>();
                    m_tmpList.Add(m_coinTextMesh);
                    // The sparkle root is looked up next to the text, under the same counter
                    // parent.
                    AnimationLib.AddSparkleAnimations(t_coins.parent.FindChild("sparkle root").gameObject, 1f, 3f);
                }



                //Gems
                Transform t_gems = t_lowerLeft.FindChild("gem/text");
                if (t_gems != null)
                {
                    m_gemTextMesh = t_gems.GetComponent<TMPro.TextMeshPro>();
                    m_tmpList.Add(m_gemTextMesh);
                    AnimationLib.AddSparkleAnimations(t_gems.parent.FindChild("sparkle root").gameObject, 1f, 3f);
                }
                //Tickets
                Transform t_tickets = t_lowerLeft.FindChild("ticket/text");
                if (t_tickets != null)
                {
                    m_ticketsTextMesh = t_tickets.GetComponent<TMPro.TextMeshPro>();
                    m_tmpList.Add(m_ticketsTextMesh);
                    AnimationLib.AddSparkleAnimations(t_tickets.parent.FindChild("sparkle root").gameObject, 1f, 3f);
                }
            }

            //Poster
            Transform t_middleCenter = m_rootObj.transform.FindChild("MIDDLE_CENTER");
            if( t_middleCenter != null)
            {
                Transform t_posPosition = t_middleCenter.FindChild("posterPositions");
                if (t_posPosition != null)
                {
                    // Anchors are looked up by child name; if posterPositions is missing, these
                    // stay null and poster placement would fail later.
                    m_posterPositions[0] = t_posPosition.FindChild("left");
                    m_posterPositions[1] = t_posPosition.FindChild("center");
                    m_posterPositions[2] = t_posPosition.FindChild("right");
                }

                Transform t_frameLeft = t_middleCenter.FindChild("frame/left");
                if(t_frameLeft != null) 
                {
                    m_prevButton = UILib.AddDefaultButton(t_frameLeft, _OnPrevButton, true);
                    m_prevButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
                        ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress));
                }
                Transform t_frameRight = t_middleCenter.FindChild("frame/right");
                if (t_frameRight != null)
                {
                    m_nextButton = UILib.AddDefaultButton(t_frameRight, _OnNextButton, true);
                    m_nextButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
                        ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress));
                }

                // Posters are children named "0" to "7". A missing poster leaves its slots null,
                // and most later accesses check for null first.
                for(int i = 0; i < m_posterObjects.Length; i++)
                {
                    m_posterObjects[i] = t_middleCenter.FindChild(i.ToString());
                    if(m_posterObjects[i] != null)
                    {
                        Transform t_poster = m_posterObjects[i];
                        
                        Transform t_unlocked = t_poster.FindChild("unlocked");
                        m_unlockLabels[i] = t_unlocked;
                        Transform t_unlockedText = t_poster.FindChild("unlocked/unlockedText");
                        if (t_unlockedText != null)
                        {                           
                            UtilityLib.ChangeText(t_unlockedText, Translator.Translate(Translator.WordType.EXTRA134));
                        }

                        Transform t_prizeText = t_poster.FindChild("prizeInfo/prizeText");
                        if (t_prizeText != null)
                        {
                            UtilityLib.ChangeText(t_prizeText, m_prizesText[i]);
                        }

                        Transform t_unlockBtn = t_poster.FindChild("unlockButton");
                        if (t_unlockBtn != null)
                        {
                            // Every unlock button shares _OnUnlockButton, which works on the
                            // centered poster rather than on the button that was pressed.
                            m_unlockButtons[i] = UILib.AddDefaultButton(t_unlockBtn, _OnUnlockButton, true);
                            m_unlockButtons[i].SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
                                ResourceLoader.GetResource(SVGAssetID.RedButtonPress));

                            Transform t_text = t_unlockBtn.FindChild("text");
                            if(t_text != null) 
                            {
                                m_unlockPriceTexts[i] = t_text.GetComponent<TMPro.TextMeshPro>();
                                if (m_unlockPriceTexts[i] != null)
                                {
                                    // The price label and its nested copy show m_prizeRequirement
                                    // for the same index.
                                    m_unlockPriceTexts[i].text = m_prizeRequirement[i].ToString();
                                    m_tmpList.Add(m_unlockPriceTexts[i]);
                                }

                                Transform t_text2 = t_text.FindChild("text");
                                if (t_text2 != null)
                                {
                                    m_unlockPriceTexts2[i] = t_text2.GetComponent<TMPro.TextMeshPro>();
                                    if (m_unlockPriceTexts2[i] != null)
                                    {
                                        m_unlockPriceTexts2[i].text = m_prizeRequirement[i].ToString();
                                        m_tmpList.Add(m_unlockPriceTexts2[i]);
                                    }
                                }
                            }
                        }

                        // The lock overlay covers posters the player cannot claim yet;
                        // InitializePosters hides it once progress allows.
                        m_lockOverlays[i] = t_poster.FindChild("preReqLock");
                        if (m_lockOverlays[i] != null)
                        {
                            m_lockTexts[i] = m_lockOverlays[i].GetComponent<TMPro.TextMeshPro>();
                            UtilityLib.ChangeText(m_lockTexts[i], Translator.Translate(Translator.WordType.SCHOOLFEST17));
                            m_tmpList.Add(m_lockTexts[i]);
                        }
                    }
                }
            }

        }

        m_latestPrizeUnlocked = DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.MINI_PRIZE_INDEX);

        // Progress can go past the last poster index (8 or 9 after the final prizes), so it is
        // clamped before it picks the start poster: a stored 9 opens on poster 7, and a stored 3
        // opens on poster 3.
        m_currentPosterIndex = Mathf.Clamp(m_latestPrizeUnlocked, 0, 7);

        Debug.Log(m_latestPrizeUnlocked);

        // The first pass writes the counts directly instead of animating from the -1 sentinels.
        UpdateCounts(true);
        InitializePosters();

        // Set last, so _HasInitializeScene does not report ready before the posters are laid out.
        m_instance = this;

        // The game scene's root is hidden while this screen is up; _DisposeScene shows it again.
        if (GameScene.Instance != null)
            GameScene.Instance.Root.SetActive(false);

    }

    protected override void _UpdateScene(float dt)
    {
        _DetectSwipes(dt);
    }
    protected override void _PauseScene()
    {

    }
    protected override void _UnpauseScene()
    {
        // Counts may have changed while paused, so they animate to their new values.
        UpdateCounts(false);
    }
	protected override void _DisposeScene()
	{
        if (GameScene.Instance != null)
            GameScene.Instance.Root.SetActive(true);
	}
    #endregion
    #region Main methods
    /// <summary>
    /// Pages on horizontal drags of the first touch. A drag starts only from the middle band of the
    /// screen, and it pages once its x distance passes 10% of the screen width.
    /// </summary>
    private void _DetectSwipes(float dt)
    {
        if (TapHandler.TouchCount < 1)
            return;
        TapHandler.Touch _touch = TapHandler.GetTouch(0);
        if (_touch.phase == TouchPhase.Began)
        {
            // Touches that begin near the top or bottom are ignored. The bands are larger when ads
            // are on: above 70% or below 20% of screen height, against 75% and 25% otherwise.
            if (GameParam.IsAdsOn)
            {
                if (_touch.position.y > Screen.height * 0.7f)
                    return;
                if (_touch.position.y < Screen.height * 0.2f)
                    return;
            }
            else
            {
                if (_touch.position.y > Screen.height * 0.75f)
                    return;
                if (_touch.position.y < Screen.height * 0.25f)
                    return;
            }
            
            m_startSwipePos = _touch.position.x;
        }
        else
        {
            // The check runs on Moved, Stationary and Ended phases. Example: on a 1080-pixel-wide
            // screen the threshold is 108 pixels, so a drag from x=500 to x=380 gives -120 and
            // shows the next poster.
            if (_touch.phase != TouchPhase.Canceled && m_startSwipePos != 0.0f)
            {
                float _swipeDelta = _touch.position.x - m_startSwipePos;
                if (Mathf.Abs(_swipeDelta) > Screen.width * 0.1f)
                {
                    // A rightward drag (positive delta) brings in the previous poster, and a
                    // leftward drag brings in the next one.
                    if (_swipeDelta > 0f)
                        _OnPrevButton();
                    else
                        _OnNextButton();
                    // The start is reset after one page, so a long drag moves only one poster.
                    m_startSwipePos = 0.0f;
                }
            }
            // Lifting the finger ends the swipe even if it never reached the threshold.
            if (_touch.phase == TouchPhase.Ended)
                m_startSwipePos = 0.0f;
        }
    }

    /// <summary>
    /// Refreshes the coin, gem and ticket labels. With isFirst, changed values are written straight
    /// into the text. Otherwise they animate over one second from the last shown value. Unchanged
    /// values are left alone, and each shown value is stored for the next comparison.
    /// </summary>
    private void UpdateCounts(bool isFirst = true)
    {
        if (m_coinTextMesh != null)
        {
            // Coins are clamped to 0..GameParam.MAX_COINS before display.
            int coin_num = Mathf.Clamp((int)(PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins), 0, GameParam.MAX_COINS);
            if (coin_num != m_oldCoins && !isFirst)
            {
                AnimationLib.CountAnimation(m_coinTextMesh, m_oldCoins, coin_num, 1f, string.Empty);
            }
            else if (coin_num != m_oldCoins)
            {
                m_coinTextMesh.text = coin_num.ToString();
            }
            m_oldCoins = coin_num;
        }
        if (m_gemTextMesh != null)
        {
            int gem_num = Mathf.Clamp((int)(PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems), 0, GameParam.MAX_GEMS);
            if (gem_num != m_oldGems && !isFirst)
            {
                AnimationLib.CountAnimation(m_gemTextMesh, m_oldGems, gem_num, 1f, string.Empty);
            }
            else if (gem_num != m_oldGems)
            {
                m_gemTextMesh.text = gem_num.ToString();
            }
            m_oldGems = gem_num;
        }
        if (m_ticketsTextMesh != null)
        {
            // The ticket count comes from DatabaseManager rather than DataManager, and it is
            // clamped to the same upper bound as gems.
            int tickets_num = Mathf.Clamp(DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.TICKET_COUNT), 0, GameParam.MAX_GEMS);
            if (tickets_num != m_oldTickets && !isFirst)
            {
                AnimationLib.CountAnimation(m_ticketsTextMesh, m_oldTickets, tickets_num, 1f, string.Empty);
            }
            else if (tickets_num != m_oldTickets)
            {
                m_ticketsTextMesh.text = tickets_num.ToString();
            }
            m_oldTickets = tickets_num;
        }
    }

    /// <summary>
    /// Sets the arrows and places every poster at once, without animation. The current poster goes
    /// to the center, lower indices to the left and higher indices to the right. It then applies
    /// the lock and claimed states from m_latestPrizeUnlocked.
    /// </summary>
    private void InitializePosters()
    {
        // The arrows are shown first and then hidden at the ends: the previous arrow on poster 0,
        // and the next arrow on the last poster.
        UtilityLib.SafeSetActive(m_prevButton.transform, true);
        UtilityLib.SafeSetActive(m_nextButton.transform, true);
        if (m_currentPosterIndex <= 0)
            UtilityLib.SafeSetActive(m_prevButton.transform, false);
        if (m_currentPosterIndex >= m_posterObjects.Length - 1)
            UtilityLib.SafeSetActive(m_nextButton.transform, false);

        for (int i = 0; i < m_posterObjects.Length; i++)
        {
            if (i == m_currentPosterIndex)
            {
                if (m_posterObjects[i] != null)
                    m_posterObjects[i].transform.localPosition = m_posterPositions[1].localPosition;
            }
            else if (i < m_currentPosterIndex)
            {
                if (m_posterObjects[i] != null)
                    m_posterObjects[i].transform.localPosition = m_posterPositions[0].localPosition;
            }
            else
            {
                if (m_posterObjects[i] != null)
                    m_posterObjects[i].transform.localPosition = m_posterPositions[2].localPosition;
            }

            // Overlays are hidden on posters up to the progress index, or on all posters once
            // progress passes 5. Example: progress 3 clears overlays on posters 0..3, while
            // posters 4..7 stay locked.
            if (i <= m_latestPrizeUnlocked || m_latestPrizeUnlocked > 5)
            {
                UtilityLib.SafeSetActive(m_lockOverlays[i], false);
            }

            // Posters below the progress index are claimed, so their unlock button is hidden and
            // the unlocked label shown. For example, progress 3 marks posters 0..2 as claimed.
            if (i <= m_latestPrizeUnlocked - 1)
            {
                // Progress 8 is reached by claiming poster 7 before poster 6, so poster 6 keeps
                // its button and can still be claimed.
                if (i == 6 && m_latestPrizeUnlocked == 8)
                {
                    //NOTHING!
                }
                else
                {
                    UtilityLib.SafeSetActive(m_unlockButtons[i].transform, false);
                    UtilityLib.SafeSetActive(m_unlockLabels[i], true);
                }
            }
        }
    }

    /// <summary>
    /// Called after m_currentPosterIndex has already moved one step. It slides the new current
    /// poster to the center over 0.2 seconds. It also slides the previously centered neighbour to
    /// the left (increase) or to the right (decrease). The other posters are already on their
    /// correct side and are not touched.
    /// </summary>
    private void ChangePoster(bool increase = false)
    {
        UtilityLib.SafeSetActive(m_prevButton.transform, true);
        UtilityLib.SafeSetActive(m_nextButton.transform, true);
        if (m_currentPosterIndex <= 0)
            UtilityLib.SafeSetActive(m_prevButton.transform, false);
        if (m_currentPosterIndex >= m_posterObjects.Length - 1)
            UtilityLib.SafeSetActive(m_nextButton.transform, false);

        if (m_posterObjects[m_currentPosterIndex] != null)
            AnimationLib.LerpLocalPosGameObject(m_posterObjects[m_currentPosterIndex].gameObject, m_posterPositions[1].localPosition, 0.2f);
        if (increase)
        {
            // When paging forward, the old center is at index-1 and moves to the left anchor.
            if (m_currentPosterIndex > 0 && m_posterObjects[m_currentPosterIndex - 1] != null)
                AnimationLib.LerpLocalPosGameObject(m_posterObjects[m_currentPosterIndex - 1].gameObject, m_posterPositions[0].localPosition, 0.2f);
        }
        else
        {
            // When paging back, the old center is at index+1 and moves to the right anchor.
            if (m_currentPosterIndex < m_posterObjects.Length - 1  && m_posterObjects[m_currentPosterIndex + 1] != null)
                AnimationLib.LerpLocalPosGameObject(m_posterObjects[m_currentPosterIndex + 1].gameObject, m_posterPositions[2].localPosition, 0.2f);
        }
    }

    /// <summary>
    /// Does nothing on the first poster; otherwise it steps back and animates.
    /// </summary>
    private void _OnPrevButton()
    {
        if (m_currentPosterIndex > 0)
        {
            m_currentPosterIndex--;
            ChangePoster();
        }
    }
    /// <summary>
    /// Does nothing on the last poster; otherwise it steps forward and animates.
    /// </summary>
    private void _OnNextButton()
    {
        if (m_currentPosterIndex < m_posterObjects.Length - 1)
        {
            m_currentPosterIndex++;
            ChangePoster(true);
        }
    }
    /// <summary>
    /// Opens the ticket confirmation child scene with two translated strings. It returns early when
    /// DataManager has no instance.
    /// </summary>
    private void _OnBuyTicketsButton()
    {
        if (DataManager.Instance == null)
            return;

        SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.CONFIRM_TICKET, Translator.Translate(Translator.WordType.SCHOOLFEST15),Translator.Translate(Translator.WordType.EXTRA116) );
    }
    /// <summary>
    /// Tries to claim the centered poster. It refuses while the poster is past the progress index.
    /// If tickets are enough, it advances MINI_PRIZE_INDEX, may start a CG scene, deducts the cost,
    /// grants the reward and refreshes the poster states and counters. Otherwise it shows a
    /// not-enough-tickets popup.
    /// </summary>
    private void _OnUnlockButton()
    {
        // Example: with progress 2, poster 4 is refused. Once progress is 6 or more, every poster
        // passes this check, which matches the overlay rule of progress above 5.
        if (m_currentPosterIndex > m_latestPrizeUnlocked && m_latestPrizeUnlocked < 6)
        {
            //Not unlocked
            Debug.Log("Prize Locked");
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
        }
        else
        {
            Debug.Log("Process current poster index");
            Debug.Log(m_currentPosterIndex);

            int tickets = DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.TICKET_COUNT);

            // The raw database count is compared here, not the clamped value that UpdateCounts
            // displays.
            if (tickets >= m_prizeRequirement[m_currentPosterIndex])
            {
                
                // Poster 6 after poster 7 (progress 8) completes the set at 9 and plays the school
                // play CG.
                if (m_currentPosterIndex == 6 && m_latestPrizeUnlocked == 8)
                {
                    //just to finish maid to the last prize
                    DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.MINI_PRIZE_INDEX, 9);
                    SceneManager.Instance.SetCurrentSceneChild<PanningCGScene>(PanningCGScene.BIGCGTYPE.SchoolPlayCG);
                }
                else if (m_currentPosterIndex == 7 )
                {
                    // Poster 7 before poster 6 stores 8, so poster 6 stays claimable; poster 7
                    // after poster 6 (progress 7) stores 9. Both cases play the maid cafe CG.
                    if (m_latestPrizeUnlocked < 7)
                    {
                        //watch maid ending first
                        DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.MINI_PRIZE_INDEX, 8);
                        SceneManager.Instance.SetCurrentSceneChild<PanningCGScene>(PanningCGScene.BIGCGTYPE.MaidCafeCG);
                    }
                    else {
                        DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.MINI_PRIZE_INDEX, 9);
                        SceneManager.Instance.SetCurrentSceneChild<PanningCGScene>(PanningCGScene.BIGCGTYPE.MaidCafeCG);
                    }


                }
                else
                {
                    // For posters 0..6 in order, progress becomes index+1. Claiming poster 6 from
                    // progress 6 stores 7 and plays the school play CG.
                    DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.MINI_PRIZE_INDEX, m_currentPosterIndex + 1);
                    if (m_currentPosterIndex == 6)
                    {
                        SceneManager.Instance.SetCurrentSceneChild<PanningCGScene>(PanningCGScene.BIGCGTYPE.SchoolPlayCG);
                    }
                }
                // The cost is taken only after the progress index has been written.
                DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.TICKET_COUNT, tickets - m_prizeRequirement[m_currentPosterIndex]);
                
                // Only posters 0..3 grant a reward here: 1500 coins, 4000 coins, 250 gems, and
                // item 80 from the cafe item list. The amounts match the captions built in
                // _InitializeScene.
                switch (m_currentPosterIndex)
                {
                    case 0:
                        DataManager.Instance.IncreaseCoins(1500);
                        break;
                    case 1:
                        DataManager.Instance.IncreaseCoins(4000);
                        break;
                    case 2:
                        DataManager.Instance.IncreaseGems(250);
                        break;
                    case 3:
                        
                        Item m_item = GameManager.Instance.GetCafe.ItemList[80];
                        m_item.UnlockItem(true);
                        break;
                    //Special prices here
                    case 4:
                        break;
                    default:
                        break;
                }
             
                Debug.Log("Exchange");
                // The button is hidden directly for the claimed poster, including poster 6 when
                // progress becomes 8, which the loop below would otherwise leave alone.
                UtilityLib.SafeSetActive(m_unlockButtons[m_currentPosterIndex].transform, false);
                UtilityLib.SafeSetActive(m_unlockLabels[m_currentPosterIndex], true);

                // Progress is re-read from the database, so the refresh below uses the value just
                // stored, including 8 or 9.
                m_latestPrizeUnlocked = DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.MINI_PRIZE_INDEX);

                // Same lock and claimed rules as InitializePosters, without moving any poster.
                for (int i = 0; i < m_posterObjects.Length; i++)
                {
                    if (i <= m_latestPrizeUnlocked || m_latestPrizeUnlocked > 5)
                    {
                        UtilityLib.SafeSetActive(m_lockOverlays[i], false);
                    }

                    if (i <= m_latestPrizeUnlocked - 1)
                    {
                        if (i == 6 && m_latestPrizeUnlocked == 8)
                        {
                            //NOTHING!
                        }
                        else
                        {
                            UtilityLib.SafeSetActive(m_unlockButtons[i].transform, false);
                            UtilityLib.SafeSetActive(m_unlockLabels[i], true);
                        }
                    }
                }

                // Animates the counters to the new ticket, coin or gem totals.
                UpdateCounts(false);
            }
            else
            {
                Debug.Log("Not enough tickets");
                // A generic one-button popup tells the player there are not enough tickets;
                // nothing is changed.
                SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE, Translator.Translate(Translator.WordType.EXTRA128), Translator.Translate(Translator.WordType.EXTRA129));
            }
        }
    }
    
    /// <summary>
    /// Plays the cancel sound if a sound manager exists, then leaves this scene and opens the
    /// mini-game menu as a child scene.
    /// </summary>
    private void _OnPressBack()
    {
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
        }

        SceneManager.Instance.ExitCurrentScene();
        SceneManager.Instance.SetCurrentSceneChild<MiniGameMenu>();
    }


    #endregion
    #region Utility methods
    #endregion

}
