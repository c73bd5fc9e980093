using UnityEngine;
using System.Collections.Generic;
using TMPro;

/// <summary>
/// Main menu for video alert mini-games
/// </summary>
public class MiniGameMenu : Scene
{
    /// <summary>
    /// Private static instance of this scene
    /// </summary>
    private static MiniGameMenu m_instance = null;
    /// <summary>
    /// Public Static instance of this scene
    /// </summary>
    public static MiniGameMenu Instance { get { return m_instance; } }
    /// <summary>
    /// Root obj of this scene
    /// </summary>
    private GameObject m_rootObj;
    /// <summary>
    /// Back button
    /// </summary>
    private Transform m_backButton;
    /// <summary>
    /// Back button object
    /// </summary>
    private PRIRORA.UI.UIButton m_backBtn;
    /// <summary>
    /// Tickets text mesh
    /// </summary>
    private TextMeshPro m_ticketsTextMesh;
    /// <summary>
    /// Old tickets number
    /// </summary>
    private int m_oldTickets = -1;
    /// <summary>
    /// Time left for first minigame
    /// </summary>
    private TextMeshPro m_daysLeft;
    /// <summary>
    /// Text meshes with Translator components attached
    /// </summary>
    private List<TextMeshPro> m_TMPList = new List<TextMeshPro>();
    /// <summary>
    /// The play now Text Mesh Pro
    /// </summary>
    private TextMeshPro m_playNow1TMP, m_playNow2TMP;
    /// <summary>
    /// The prize button text mesh pro
    /// </summary>
    private TextMeshPro m_prizeButtonTMP;
    /// <summary>
    /// The header text mesh pro
    /// </summary>
    private TextMeshPro m_headerTMP;

    /// <summary>
    /// Implementation of loading scene resources
    /// </summary>
    public override void LoadResources()
    {
    }

    /// <summary>
    /// Implementation of has scene loaded resources
    /// </summary>
    /// <returns></returns>
    public override bool HasLoadedResources()
    {
        return ResourceLoader.HasFinishedLoading;
    }

    /// <summary>
    /// Determines whether this instance has initialized scene
    /// </summary>
    /// <returns>
    ///   <c>true</c> if this instance has initialize scene; otherwise, <c>false</c>.
    /// </returns>
    protected override bool _HasInitializeScene()
    {
        // The scene counts as initialized only after both the static instance and the root object
        // are set; a missing prefab leaves m_rootObj null and this stays false.
        if (m_instance != null && m_rootObj != null)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Implementation of initialize scene
    /// </summary>
    /// <param name="param">Optional parameters</param>
    protected override void _InitializeScene(params object[] param)
    {
        // Set value to false
        GameParam.WillGuideToSpecial = false;

        // Get the root obj for this screen
        m_rootObj = ResourceLoader.GetResource(PrefabID.MiniGameMenu);

        // When the prefab is missing, every lookup below is skipped, yet the ticket update, the
        // instance assignment and the game scene hiding still run.
        if (m_rootObj != null)
        {
            // Position on screen
            UILib.AutoPositionOnScreen(m_rootObj);

            // Re-Scale the bg
            UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("bg"), new Vector3(Screen.width, Screen.height, 1));

            // Find back button
            m_backButton = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
            // Set back button click function
            m_backBtn = UILib.AddDefaultButton(m_backButton, _OnPressBack);
            // Set Animation
            m_backBtn.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BackButtonPress));

            // Find ticket text
            Transform ticketTextTransform = m_rootObj.transform.FindChild("LOWER_LEFT");
            // Each child lookup is null-checked, so a prefab without one of these parts loses only
            // that element instead of throwing.
            if (ticketTextTransform != null)
            {
                Transform ticketText = ticketTextTransform.FindChild("ticket/text");
                if (ticketText != null)
                {
                    m_ticketsTextMesh = ticketText.GetComponent<TextMeshPro>();
                    // The text meshes that are found go into m_TMPList; since each is added only
                    // when its transform exists, the list may hold fewer than six entries.
                    m_TMPList.Add(m_ticketsTextMesh);

                    // Sparkles
                    AnimationLib.AddSparkleAnimations(ticketText.parent.FindChild("sparkle root").gameObject, 1, 3.0f);
                }
            }

            Transform b_root = m_rootObj.transform.FindChild("MIDDLE_CENTER");
            if (b_root != null)
            {
                // Ribbon Header
                Transform b_ribbonHeader = b_root.Find("newRibbon/label");
                if (b_ribbonHeader != null)
                {
                    m_headerTMP = b_ribbonHeader.GetComponent<TextMeshPro>();
                    m_TMPList.Add(m_headerTMP);
                    UtilityLib.ChangeText(m_headerTMP, Translator.Translate(Translator.WordType.MENU11));
                }

                // Days left
                Transform daysLeftTransform = b_root.FindChild("daysLeft");
                if (daysLeftTransform != null)
                {
                    m_daysLeft = daysLeftTransform.GetComponent<TextMeshPro>();
                    if (m_daysLeft != null)
                    {
                        m_TMPList.Add(m_daysLeft);
                        int days = GameParam.DaysLeftMiniGame;
                        // Counts above one use the template with "(number)" replaced, for example
                        // 3 gives the EXTRA41 text with 3; one, zero or a negative value all show
                        // the single EXTRA42 text.
                        if (days > 1)
                        {
                            m_daysLeft.text = Translator.Translate(Translator.WordType.EXTRA41).Replace("(number)", 
                                days.ToString());
                        }
                        else
                        {
                            m_daysLeft.text = Translator.Translate(Translator.WordType.EXTRA42);
                        }
                    }
                }

                Transform minigameRoot = b_root.FindChild("base");
                if (minigameRoot != null)
                {
                    // Guide into the frappe minigame
                    Transform poster = minigameRoot.FindChild("frappePoster");
                    if (poster != null)
                    {
                        // Movie poster BG
                        Transform bg = poster.FindChild("bg");
                        if (bg != null)
                        {
                            // Set button
                            PRIRORA.UI.UIButton button = UILib.AddDefaultButton(bg, _OnFrappeGamePress);
                            // The RGB values are divided by 255 to give 0..1 floats, so 245, 242
                            // and 133 become about 0.96, 0.95 and 0.52.
                            button.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.COLOR_CHANGE, null, null, new float[] { 245.0f / 255.0f, 242.0f / 255.0f, 133.0f / 255.0f });
                        }

                        // Play button
                        Transform play = poster.FindChild("playButton");
                        if (play != null)
                        {
                            // Find play now text
                            Transform playNow = play.FindChild("text");
                            if (playNow != null)
                            {
                                m_playNow1TMP = playNow.GetComponent<TextMeshPro>();
                                UtilityLib.ChangeText(m_playNow1TMP, Translator.Translate(Translator.WordType.SCHOOLFEST2));
                                m_TMPList.Add(m_playNow1TMP);
                            }

                            // Set button press
                            PRIRORA.UI.UIButton button = UILib.AddDefaultButton(play, _OnFrappeGamePress);
                            // Both the poster background and the play button call the same
                            // handler, so a tap on either one starts the frappe game.
                            button.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress));
                        }
                    }

                    // Guide into the stage minigame
                    poster = minigameRoot.FindChild("stagePoster");
                    if (poster != null)
                    {
                        // Movie poster BG
                        Transform bg = poster.FindChild("bg");
                        if (bg != null)
                        {
                            // Set button
                            PRIRORA.UI.UIButton button = UILib.AddDefaultButton(bg, _OnStageGamePress);
                            // This uses the same hover tint as the frappe poster so the two
                            // posters stay visually matched.
                            button.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.COLOR_CHANGE, null, null, new float[] { 245.0f / 255.0f, 242.0f / 255.0f, 133.0f / 255.0f });
                        }

                        // Play button
                        Transform play = poster.FindChild("playButton");
                        if (play != null)
                        {
                            // Find play now text
                            Transform playNow = play.FindChild("text");
                            if (playNow != null)
                            {
                                m_playNow2TMP = playNow.GetComponent<TextMeshPro>();
                                UtilityLib.ChangeText(m_playNow2TMP, Translator.Translate(Translator.WordType.SCHOOLFEST2));
                                m_TMPList.Add(m_playNow2TMP);
                            }

                            // Set button press
                            PRIRORA.UI.UIButton button = UILib.AddDefaultButton(play, _OnStageGamePress);
                            // Both targets start the stage game, which is the same
                            // FrappeMinigameScene loaded with the Stage skin.
                            button.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress));
                        }
                    }

                    // Prizes
                    Transform prizes = minigameRoot.FindChild("prizesButton");
                    if (prizes != null)
                    {
                        // Find prize text
                        Transform prizeText = prizes.FindChild("text");
                        if (prizeText != null)
                        {
                            m_prizeButtonTMP = prizeText.GetComponent<TextMeshPro>();
                            UtilityLib.ChangeText(m_prizeButtonTMP, Translator.Translate(Translator.WordType.SCHOOLFEST3));
                            m_TMPList.Add(m_prizeButtonTMP);
                        }

                        // Set button press
                        PRIRORA.UI.UIButton button = UILib.AddDefaultButton(prizes, _OnPrizeButtonPress);
                        button.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.MenuLongButtonPress));
                    }

                }
            }
        }

        // Update ticket thing
        UpdateCounts(true);

        // Set static instance
        m_instance = this;

        // If GameScene not dispose yet, hide the game scene first
        if (GameScene.Instance != null)
        {
            // The game scene is hidden rather than disposed, and _DisposeScene turns it back on,
            // so the two calls must stay paired.
            GameScene.Instance.Root.SetActive(false);
        }

        // If coming in from somewhere else
        if (TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE)
        {
            // Play static transition thing
            TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
        }
    }

    /// <summary>
    /// Update ticket counts
    /// </summary>
    /// <param name="isFirst">Is it the first call</param>
    private void UpdateCounts(bool isFirst = true)
    {
        // Update number
        if (m_ticketsTextMesh != null)
        {
            // The count is clamped to 0..GameParam.MAX_GEMS before display, so a stored value of
            // -5 shows as 0 and one above the cap shows as the cap.
            int checkTicketCount = Mathf.Clamp(DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.TICKET_COUNT), 0, GameParam.MAX_GEMS);
            // Only later calls animate from the previous value; on the first call m_oldTickets is
            // still -1, so counting up from it would start at a negative number.
            if (checkTicketCount != m_oldTickets && !isFirst)
            {
                // Start animation
                AnimationLib.CountAnimation(m_ticketsTextMesh, m_oldTickets, checkTicketCount);
            }
            // First call, then just set the value
            else if (checkTicketCount != m_oldTickets)
            {
                // The first call writes the number directly with no animation, and the text is
                // left untouched when the count has not changed.
                m_ticketsTextMesh.text = checkTicketCount.ToString();
            }

            // Update old
            m_oldTickets = checkTicketCount;
        }
    }

    /// <summary>
    /// Called when scene is updated
    /// </summary>
    /// <param name="dt">Delta Time</param>
    protected override void _UpdateScene(float dt)
    {
    }

    /// <summary>
    /// Pause this scene
    /// </summary>
    protected override void _PauseScene()
    {
    }

    /// <summary>
    /// Unpause this scene
    /// </summary>
    protected override void _UnpauseScene()
    {
    }

    /// <summary>
    /// Dispose this scene
    /// </summary>
    protected override void _DisposeScene()
    {
        // Show game scene
        if (GameScene.Instance != null)
        {
            // This undoes the SetActive(false) from _InitializeScene so the game scene is visible
            // again once this menu closes.
            GameScene.Instance.Root.SetActive(true);
        }
    }

    #region BUTTON CALLBACKS

    /// <summary>
    /// Button callback for frappe game button presses.
    /// </summary>
    private void _OnFrappeGamePress()
    {
        // Exit this scene
        SceneManager.Instance.ExitCurrentScene();

        // Transition anim
        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, delegate ()
        {
            if (SceneManager.Instance != null)
            {
                // The next scene is chosen only after the fade-in has finished, and the null check
                // protects against the manager having been torn down during the fade.
                SceneManager.Instance.SetCurrentSceneChild<FrappeMinigameScene>(FrappeMinigameScene.GameSkin.Frappe);
            }
        });

        // Confirm sound
        SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
    }

    /// <summary>
    /// Button callback for stage game button presses.
    /// </summary>
    private void _OnStageGamePress()
    {
        // Exit this scene
        SceneManager.Instance.ExitCurrentScene();

        // Transition anim
        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, delegate ()
        {
            if (SceneManager.Instance != null)
            {
                // This is the same scene type as the frappe game, with only the skin argument
                // differing between the two.
                SceneManager.Instance.SetCurrentSceneChild<FrappeMinigameScene>(FrappeMinigameScene.GameSkin.Stage);
            }
        });

        // Confirm sound
        SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
    }

    /// <summary>
    /// Button callback for Prize Button presses.
    /// </summary>
    private void _OnPrizeButtonPress()
    {
        // Exit this scene
        SceneManager.Instance.ExitCurrentScene();

        // Go to prize scene
        if (SceneManager.Instance != null)
        {
            // Unlike the two game buttons, the prize scene is set right away rather than inside
            // the transition callback, and the fade callback does nothing.
            SceneManager.Instance.SetCurrentSceneChild<PrizeScene>();
        }

        // Transition anim
        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, delegate ()
        {
        });

        // Confirm sound
        SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
    }

    /// <summary>
    /// Callback for Back Button
    /// </summary>
    private void _OnPressBack()
    {
        // Cancel
        if (SoundManager.Instance != null)
        {
            // The sound is guarded against a missing SoundManager here, but the confirm handlers
            // call it without that guard.
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
        }

        // Exit
        SceneManager.Instance.ExitCurrentScene();
    }

    #endregion
}
