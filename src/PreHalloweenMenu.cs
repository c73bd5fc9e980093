/*
 * Builds and runs the pre-Halloween event menu: it instantiates a prefab, wires its buttons, shows
 * coin, gem and pie counts, and fills a scrolling list of prizes that unlock at pie thresholds.
 * _InitializeScene clones one template panel per entry in HalloweenData.PiesGamePrizes, reverses
 * the panel array for the scroller and centers it on the first prize not yet reached. The convert
 * and info buttons store m_previousPieCount and hide the leaves before opening a GenericScene; on
 * resume, _UnpauseScene compares the new pie count with that value, grants each prize whose
 * threshold was crossed, animates the counters and queues those prizes. _TogglePrize then shows
 * that queue one entry per OK press, and the back button either leaves the prize list or exits the
 * scene.
 */
using UnityEngine;
using System.Collections.Generic;

using TMPro;
using PRIRORA.Security;

using SVGImporter;
using PRIRORA.UI;

using TransitionTypes = TransitionAnimationManager.TransitionTypes;

/// <summary>
/// This is the Pre-Halloween menu.
/// </summary>
public class PreHalloweenMenu : Scene 
{
    // "PreHalloweenMenuRoot"
    private GameObject m_rootObj;
    // the tmp text of the coin count
    private TextMeshPro m_coinTextMesh;
    // tmp text of the gem count
    private TextMeshPro m_gemTextMesh;
    // bottom left transform
    private Transform m_lowerLeft;
    // back button trans
    private Transform m_backButton;
    // back button ui
    private UIButton m_backBtn;
    // the transform of the prizes list
    private Transform m_prizeListRoot;
    // the Transform of the whole main menu UI (without the pies icon)
    private Transform m_mainMenuRoot;

    // pies count stuff
    // the root transform of the pie counter
    private Transform m_pieCounterTrans;
    // the svg renderer of the border for the pie counter
    private SVGRenderer m_piesCountBorderRend;
    // the svg renderer of the icon
    private SVGRenderer m_piesCountIconRend;
    // the tmp text
    private TextMeshPro m_piesCountTMP;
    // how many days left text
    private TextMeshPro m_daysLeft;
    // game label 
    private TextMeshPro m_gameLabelTMP;
    // prizes label
    private TextMeshPro m_prizesLabelTMP;
    // header label
    private TextMeshPro m_headerTMP;
    // convert label
    private TextMeshPro m_convertTMP;
    // true if first convert window is up, the confirm window
    private bool m_isSecondConvert;
    // the window for the second convert
    private Transform m_secondConvertSign;
    // tmp text for second convert
    private TextMeshPro m_convertTMP2;

    // the scroller for the prizes
    private UIScroller m_scroller;
    // leaves trans
    private Transform m_leavesTrans;
    // speech bubble
    private Transform m_ghostSpeechTrans;
    // upper ribbon
    private Transform m_upperRibbon;

    // the trans list for the scroller
    private Transform[] m_transList;
    // the previous pie count
    private int m_previousPieCount;
    // what is the current index
    private int m_currentListIndex;

    //////////////////
    // PRIZE SCREEN //
    //////////////////
    // the prize screen trans
    private Transform m_prizeScreenRoot;
    // the title tmp
    private TextMeshPro m_prizeScreenTitleTMP;
    // the upper tmp
    private TextMeshPro m_prizeScreenUpperTMP;
    // the lower tmp
    private TextMeshPro m_prizeScreenLowerTMP;
    // sprite renderer of the item
    private SpriteRenderer m_prizeScreenItemRend;
    // the star trans for the prize screen
    private Transform m_prizeStars;
    // the button to bring down the prize screen
    private Transform m_prizeOkButtonTrans;

    // the label for okay button
    private TextMeshPro m_prizeOkTMP;
    // second okay button
    private TextMeshPro m_prizeOkTMP2;

    // what prizes to unlock for now
    private List<HalloweenData.PiesGamePrizeStruct> m_prizesUnlocked;
    // delegate savior
    private static TransitionAnimationManager.OnFinishTransitionAnim aed;

    /// <summary>
    /// Last values written to the pie, coin and gem texts; -1 can never equal a count clamped to
    /// zero or more, so the first UpdateCounts call always writes all three texts.
    /// </summary>
    private int m_oldPies = -1;
    private int m_oldCoins = -1;
    private int m_oldGems = -1;
    /// <summary>
    /// Collects the coin, gem, pie and days-left text meshes as initialization finds them.
    /// </summary>
    private List<TextMeshPro> m_TMPList = new List<TextMeshPro>();

    //////////
    // SCENE
    //////////

    // singleton
    private static PreHalloweenMenu m_instance = null;
    /// <summary>
    /// Holds the instance that last finished _InitializeScene; it stays null until the very end of
    /// that method, and nothing in this class clears it.
    /// </summary>
    public static PreHalloweenMenu Instance
    {
        get
        {
            return m_instance;
        }
    }

    public override void LoadResources()
    {
    }

    public override bool HasLoadedResources()
    {
        // Resources come from the shared ResourceLoader, so readiness is its global flag;
        // LoadResources above starts nothing of its own.
        return ResourceLoader.HasFinishedLoading;
    }

    protected override bool _HasInitializeScene()
    {
        // Both checks are needed: m_instance is assigned only at the end of _InitializeScene, and
        // m_rootObj stays null if the prefab failed to load.
        if( m_instance != null && m_rootObj != null)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Builds the whole menu from the prefab; the handlers below read the fields assigned here, and
    /// a child path that no longer matches leaves its field null.
    /// </summary>
    protected override void _InitializeScene(params object[] param)
    {
        // set in game param first
        GameParam.WillGuideToSpecial = false;

        // load the root
        m_rootObj = Resources.Load<GameObject>("Prefabs/PreHalloweenMenuRoot");
        // Resources.Load returns the prefab asset itself; the instance then replaces it in
        // m_rootObj, scaled by the aspect factor and parented under this scene's Root.
        if( m_rootObj != null )
		{
			m_rootObj = Instantiate( m_rootObj ) as GameObject;
			m_rootObj.transform.localScale = Main.Instance.AspectScale;
			m_rootObj.transform.parent = Root.transform;
		}

        // THEN HERE stuff 
        if( m_rootObj != null )
		{
            // uilib auto position
            UILib.AutoPositionOnScreen( m_rootObj );
            // The background is stretched to the screen size in pixels through its world scale.
            UtilityLib.SetLossyScale( m_rootObj.transform.FindChild("bg"), new Vector3( Screen.width, Screen.height, 1.0f ) );

            // back button
            m_backButton = m_rootObj.transform.FindChild( "UPPER_LEFT/back button" );
            // The back button uses the sprite-swap hover animation with the pressed back graphic;
            // its handler either leaves the prize list or exits the scene.
            m_backBtn = UILib.AddDefaultButton( m_backButton, 
                new UIButton.ButtonDelegate(_OnPressBack), true );
            m_backBtn.SetAnimation( UIButton.HoverAnimTypes.SPRITE_SWAP, null,
                ResourceLoader.GetResource(SVGAssetID.BackButtonPress), null );

            // coin and gem count
            var bottomLeft = m_rootObj.transform.FindChild("LOWER_LEFT");
            // Coin and gem texts are optional; when missing, UpdateCounts skips them.
            if( bottomLeft != null )
            {
                m_lowerLeft = bottomLeft;
                var currencyCount = bottomLeft.FindChild( "coin/text" );
                if( currencyCount != null )
                {
                    m_coinTextMesh = currencyCount.GetComponent<TextMeshPro>();
                    m_TMPList.Add( m_coinTextMesh );
                }
                currencyCount = bottomLeft.FindChild( "gem/text" );
                if( currencyCount != null )
                {
                    m_gemTextMesh = currencyCount.GetComponent<TextMeshPro>();
                    m_TMPList.Add( m_gemTextMesh );
                }
            }

            // upper right (limited time)
            var upperRight = m_rootObj.transform.FindChild("UPPER_RIGHT");
            if( upperRight != null )
            {
                // pies
                m_pieCounterTrans = upperRight.FindChild( "pies" );
                // The pies node itself carries the border renderer and its icon child carries the
                // icon renderer; both are later raised or lowered by
                // _AdjustPieCounterSortingOrder.
                m_piesCountBorderRend = m_pieCounterTrans.GetComponent<SVGRenderer>();
                m_piesCountIconRend = m_pieCounterTrans.FindChild( "icon" ).GetComponent<SVGRenderer>();

                var pieCount = upperRight.FindChild( "pies/text" );
                if(pieCount != null)
                {
                    m_piesCountTMP = pieCount.GetComponent<TextMeshPro>();
                    m_TMPList.Add( m_piesCountTMP );
                }
            }

            // upper center
            var upperCenter = m_rootObj.transform.FindChild("UPPER_CENTER");
            if( upperCenter != null )
            {
                // prizes
                m_prizeListRoot = upperCenter.FindChild( "prizes" );
                if( m_prizeListRoot != null )
                {
                    // clip
                    var topClip = m_prizeListRoot.FindChild( "top clip" );
                    if( topClip != null )
                    {
                        var meshRend = topClip.GetComponent<MeshRenderer>();

                        // The top clip is put in the Default layer at order 800, between the 750
                        // and 9010 orders that _AdjustPieCounterSortingOrder gives the pie
                        // counter.
                        meshRend.sortingLayerName = "Default";
                        meshRend.sortingOrder = 800; 
                        topClip.gameObject.SetActive( true );
                    }

                    // scroller count
                    int listCount = HalloweenData.PiesGamePrizes.Length;
                    // +1!!!! ADD THE TITLE PANEL YO
                    listCount += 1;
                    // One extra slot is reserved because index 0 holds the template panel and each
                    // prize i goes to slot i + 1; with three prizes the array is four long.
                    var scrollRoot = m_prizeListRoot.FindChild("Scroll Root");
                    if( scrollRoot != null )
                    {
                        // dynamically add the number of objects
                        m_transList = new Transform[listCount];

                        // add the first one
                        var panel = scrollRoot.FindChild("panel");
                        m_transList[0] = panel;

                        // do the loop
                        int firstNot = -1;
                        // The current pie total decides, for each prize, whether it shows as
                        // unlocked and which prize is the current target.
                        int currentPie = HalloweenData.GetCurrentPumpkinPies();
                        // Starting at -1 only skips the template slot; iterations 0 to listCount -
                        // 2 cover every entry in HalloweenData.PiesGamePrizes.
                        for(int i = -1; i < listCount - 1; ++i)
                        {
                            if(i == -1)
                            {
                                continue;
                            }

                            string myName = HalloweenData.PiesGamePrizes[i].prizeName;
                            int neededPies = HalloweenData.PiesGamePrizes[i].piesToUnlock;
                            Sprite mySprite = HalloweenData.PiesGamePrizes[i].prizeSprite;
                            float myScale = HalloweenData.PiesGamePrizes[i].scale;

                            // The first prize in array order that needs more pies than are owned
                            // becomes the highlighted target and the index the list centers on; if
                            // all are reached, m_currentListIndex keeps its earlier value, zero on
                            // a first build.
                            if(neededPies > currentPie && firstNot == -1)
                            {
                                // found the first! save it
                                firstNot = i;
                                m_currentListIndex = i;
                            }

                            // Each prize gets a clone of the template panel, parented beside it
                            // with the same local scale so the scroller lays them out alike.
                            m_transList[i + 1] = (Instantiate(panel.gameObject) as GameObject).transform;
                            m_transList[i + 1].parent = m_transList[0].parent;
                            m_transList[i + 1].localScale = m_transList[0].localScale;

                            // The last two arguments are the unlocked flag, true when the
                            // threshold is at or below the current pies, and whether this prize is
                            // the target found above.
                            _SetPanelInfo( m_transList[i + 1], myName, neededPies, mySprite, myScale, neededPies <= currentPie ,i == firstNot);
                        }
                        // The template itself is hidden but stays in the array.
                        m_transList[0].gameObject.SetActive( false );

                        // Reversing puts the last prize first and the template last: prizes P0,
                        // P1, P2 stored as [template, P0, P1, P2] become [P2, P1, P0, template].
                        // _UnpauseScene reverses again before indexing by i + 1, then restores
                        // this order.
                        System.Array.Reverse( m_transList );

                        // Items are spaced 180 units apart, top to bottom, and the list then opens
                        // centered on the current target.
                        m_scroller = new UIScroller( scrollRoot, m_transList, UIScroller.ScrollTypes.TOP_TO_BOTTOM, 0, null );
                        m_scroller.ItemSpacing = 180.0f;

                        _CenterListToIndex( m_currentListIndex );
                    }
                }

                // upper ribbon
                m_upperRibbon = upperCenter.FindChild( "ribbon" );
                if( m_upperRibbon != null )
                {
                    // The ribbon's info button opens an explanatory GenericScene.
                    var infoButton = m_upperRibbon.FindChild("infoButton");
                    if( infoButton != null )
                    {
                        var newBtn = UILib.AddDefaultButton( infoButton, 
                            new UIButton.ButtonDelegate(() => {
                                // A huge previous count means no threshold below it can look newly
                                // crossed when the scene resumes, so returning from the info
                                // screen unlocks nothing.
                                m_previousPieCount = 9999999;
                                UtilityLib.SafeSetActive( m_leavesTrans, false );

                                // The body joins two translated paragraphs and the days-left line,
                                // which is wrapped in a red rich-text color tag with (number)
                                // replaced by the days left.
                                string[] words = {Translator.Translate(Translator.WordType.EXTRA213)};
								string[] text = { Translator.Translate(Translator.WordType.EXTRA214) +"\n\n"
									+Translator.Translate(Translator.WordType.EXTRA215)+"\n\n <color=red>"
									+ Translator.Translate(Translator.WordType.EXTRA41).Replace("(number)",GameParam.DaysLeftHalloween.ToString())+"</color>"};

								SVGAssetID[] myAssetArr = { SVGAssetID.PreHalloweenIconLeft, 
                                                            SVGAssetID.Size,
                                                            SVGAssetID.PreHalloweenIconRight };
                               
                                // The info screen uses the GENERIC_TWO layout with the translated
                                // title, the body text and three SVG assets; the leaves stay
                                // hidden until _UnpauseScene shows them again.
                                SceneManager.Instance.SetCurrentSceneChild<GenericScene>( GenericScene.SetupType.GENERIC_TWO,
                                    words, text, null, myAssetArr, null);
                            }), true );
                        // The info button swaps to its pressed graphic, loaded directly from
                        // Resources.
                        newBtn.SetAnimation( UIButton.HoverAnimTypes.SPRITE_SWAP, null,
                            Resources.Load<SVGAsset>("Source/UI/General/btn_info_pressed"), null );
                    }

                    var titleText = m_upperRibbon.FindChild( "title" );
                    if( titleText != null )
                    {
                        m_headerTMP = titleText.GetComponent<TextMeshPro>();
                        UtilityLib.ChangeText( m_headerTMP, Translator.Translate(Translator.WordType.EXTRA207) );
                    }

                    var countDown = m_upperRibbon.FindChild( "eventCountDown" );
                    if( countDown != null )
                    {
                        m_daysLeft = countDown.GetComponent<TextMeshPro>();
                        if( m_daysLeft != null )
                        {
                            m_TMPList.Add( m_daysLeft );
                            // More than one day uses the template with (number) filled in; one
                            // day, zero or a negative value all fall back to the single EXTRA42
                            // text.
                            int days = (GameParam.DaysLeftHalloween);

                            if(days > 1)
                            {
                                m_daysLeft.text = Translator.Translate(Translator.WordType.EXTRA41).Replace("(number)",days.ToString());
                            }
                            else
                            {
                                m_daysLeft.text = Translator.Translate(Translator.WordType.EXTRA42);
                            }
                        }
                    }
                }
            }

            // lower center
            var lowerCenter = m_rootObj.transform.FindChild("LOWER_CENTER");
            if( lowerCenter != null)
            {
                // The leaves group holds the second convert sign and the speech bubble; hiding it
                // while a GenericScene is open hides the menu, and _UnpauseScene shows it again.
                m_leavesTrans = lowerCenter.FindChild("PumpkinAndLeaves");

                // second convert sign
                m_secondConvertSign = m_leavesTrans.FindChild( "sign2" );
                if( m_secondConvertSign != null )
                {
                    var convertBtnTrans = m_secondConvertSign.FindChild( "convert" );
                    if( convertBtnTrans != null )
                    {
                        // This sign2 convert button passes true, marking a convert started from
                        // the prize list so _UnpauseScene restores that list afterwards.
                        var newBtn = UILib.AddDefaultButton( convertBtnTrans,
                            new UIButton.ButtonDelegate(() => {
                                _OnConvertButtonPress(true);
                            }), true );
                        newBtn.SetAnimation( UIButton.HoverAnimTypes.SPRITE_SWAP, null, 
                            Resources.Load<SVGAsset>("Source/PreHalloween/Smash Pumpkin Menu/Poster_GemtoPie_OnTap"), null );

                        // The sign2 convert label uses the same EXTRA211 text as the main convert
                        // sign.
                        m_convertTMP2 = convertBtnTrans.FindChild( "text" ).GetComponent<TextMeshPro>();
                        UtilityLib.ChangeText( m_convertTMP2, Translator.Translate( Translator.WordType.EXTRA211 ));
                    }
                }

                // speech bubble trans
                m_ghostSpeechTrans = lowerCenter.FindChild("PumpkinAndLeaves/speechbubble");
                if( m_ghostSpeechTrans != null )
                {
                    // The bubble shows only while days remain before the event and it is not yet
                    // available; its renderer and the coming-soon text both lerp alpha from 1 to 0
                    // over two seconds. Otherwise the bubble is hidden.
                    if(GameParam.DaysTilHalloween > 0 && !GameParam.IsHalloweenAvailable)
                    {
                        var bRend = m_ghostSpeechTrans.GetComponent<SVGRenderer>();
                        AnimationLib.LerpAlphaColorChange( bRend, 1.0f, 0.0f, 2.0f, true );
                        // tmp
                        TextMeshPro comingTMP = m_ghostSpeechTrans.FindChild( "comingSoon" ).GetComponent<TextMeshPro>();
                        UtilityLib.ChangeText( comingTMP, Translator.Translate( Translator.WordType.EXTRA212 ));
                        AnimationLib.LerpAlphaColorChange( comingTMP, 1.0f, 0.0f, 2.0f, true );
                    }
                    else
                    {
                        // remove
                        UtilityLib.SafeSetActive( m_ghostSpeechTrans, false );
                    }
                }

                // the whole main menu
                m_mainMenuRoot = lowerCenter.FindChild( "signs" );
                if( m_mainMenuRoot != null )
                {
                    // play
                    var playButton = m_mainMenuRoot.FindChild( "game" );
                    if( playButton != null )
                    {
                        // tmp
                        var tmp = playButton.FindChild( "text" );
                        if( tmp != null )
                        {
                            m_gameLabelTMP = tmp.GetComponent<TextMeshPro>();
                            // The play sign label is two translated lines joined with a newline.
                            UtilityLib.ChangeText( m_gameLabelTMP, Translator.Translate(Translator.WordType.EXTRA209) +"\n"+ Translator.Translate(Translator.WordType.EXTRA210) );
                        }
                        // button
                        var newBtn = UILib.AddDefaultButton( playButton, 
                            new UIButton.ButtonDelegate(_OnMiniGamePress), true );
                        newBtn.SetAnimation( UIButton.HoverAnimTypes.SPRITE_SWAP, null,
                            Resources.Load<SVGAsset>("Source/PreHalloween/Smash Pumpkin Menu/Poster_PumpkinGame_OnTap"), null );
                    }

                    // prizes
                    var prizeBtnTrans = m_mainMenuRoot.FindChild( "prizes" );
                    if( prizeBtnTrans != null )
                    {
                        // tmp
                        var tmp = prizeBtnTrans.FindChild( "text" );
                        if( tmp != null )
                        {
                            m_prizesLabelTMP = tmp.GetComponent<TextMeshPro>();
                            UtilityLib.ChangeText( m_prizesLabelTMP, Translator.Translate(Translator.WordType.EXTRA200));
                        }

                        // button
                        var newBtn = UILib.AddDefaultButton( prizeBtnTrans,
                            new UIButton.ButtonDelegate(_OnPrizeButtonPress), true );
                        newBtn.SetAnimation( UIButton.HoverAnimTypes.SPRITE_SWAP, null, 
                            Resources.Load<SVGAsset>("Source/PreHalloween/Smash Pumpkin Menu/Poster_Prizes_OnTap"), null);
                    }

                    // convert
                    var convertBtn = m_mainMenuRoot.FindChild( "convert" );
                    if( convertBtn != null )
                    {
                        // tmp
                        var tmp = convertBtn.FindChild( "text" );
                        if( tmp != null )
                        {
                            m_convertTMP = tmp.GetComponent<TextMeshPro>();
                            UtilityLib.ChangeText( m_convertTMP, Translator.Translate( Translator.WordType.EXTRA211 ));
                        }

                        // The main convert button passes false, so no prize-list state is restored
                        // on resume.
                        var newBtn = UILib.AddDefaultButton( convertBtn,
                            new UIButton.ButtonDelegate(() => {
                                _OnConvertButtonPress();
                            }), true );
                        newBtn.SetAnimation( UIButton.HoverAnimTypes.SPRITE_SWAP, null, 
                            Resources.Load<SVGAsset>("Source/PreHalloween/Smash Pumpkin Menu/Poster_GemtoPie_OnTap"), null );
                    }
                }
            }

            // prize screen
            var middleCenter = m_rootObj.transform.FindChild("MIDDLE_CENTER");
            if( middleCenter != null)
            {
                m_prizeScreenRoot = middleCenter.FindChild("prize");
                if( m_prizeScreenRoot != null )
                {
                    // okay button
                    m_prizeOkButtonTrans = m_prizeScreenRoot.FindChild( "ok button" );
                    if( m_prizeOkButtonTrans != null )
                    {
                        // The OK label sits at y 10 normally and at y 5 while hovered, set by the
                        // hover delegates below.
                        var offButtonPos = new Vector3(0.0f, 10.0f, 0.0f);
                        var onButtonPos = new Vector3(0.0f, 5.0f, 0.0f);
                        var okButtonText = m_prizeOkButtonTrans.FindChild( "text" );
                        if(okButtonText != null)
                        {
                            // Pressing OK calls _TogglePrize, which shows the next queued prize
                            // or, once the queue is empty, hides the prize screen.
                            var newBtn = UILib.AddDefaultButton( m_prizeOkButtonTrans, 
                                new UIButton.ButtonDelegate(() => {
                                    _TogglePrize();
                                }), true );
                            newBtn.SetAnimation( UIButton.HoverAnimTypes.SPRITE_SWAP, null,
                                ResourceLoader.GetResource(SVGAssetID.BlueButtonPress), null );

                            m_prizeOkTMP = okButtonText.GetComponent<TextMeshPro>();
                            UtilityLib.ChangeText( m_prizeOkTMP, Translator.Translate(Translator.WordType.OK) );

                            // A nested text under the label gets the same OK string.
                            var ok2 = okButtonText.FindChild( "text" );
                            if(ok2 != null)
                            {
                                m_prizeOkTMP2 = ok2.GetComponent<TextMeshPro>();
                                UtilityLib.ChangeText( m_prizeOkTMP2, Translator.Translate(Translator.WordType.OK) );
                            }

                            newBtn.HoverOffDeleg = () => {
                                okButtonText.localPosition = offButtonPos;
                            };
                            newBtn.HoverOverDeleg = () => {
                                okButtonText.localPosition = onButtonPos;
                            };
                        }
                    }

                    // cover
                    var cover = m_prizeScreenRoot.FindChild( "cover" );
                    // The cover is stretched to screen size like the background, so the prize
                    // screen spans the whole view.
                    UtilityLib.SetLossyScale( cover, new Vector3( Screen.width, Screen.height, 1.0f ) );

                    // title tmp
                    var titleTrans = m_prizeScreenRoot.FindChild( "ribbon/title" );
                    if( titleTrans != null )
                    {
                        m_prizeScreenTitleTMP = titleTrans.GetComponent<TextMeshPro>();
                        UtilityLib.ChangeText( m_prizeScreenTitleTMP, Translator.Translate(Translator.WordType.EXTRA203) );
                    }

                    // upper tmp
                    var upperTrans = m_prizeScreenRoot.FindChild( "ribbon/upperText" );
                    if( upperTrans != null )
                    {
                        m_prizeScreenUpperTMP = upperTrans.GetComponent<TextMeshPro>();
                        UtilityLib.ChangeText( m_prizeScreenUpperTMP, Translator.Translate(Translator.WordType.EXTRA204) + "!" );
                    }

                    // lower tmp
                    var lowerTrans = m_prizeScreenRoot.FindChild( "ribbon/lowerText" );
                    if( lowerTrans != null )
                    {
                        m_prizeScreenLowerTMP = lowerTrans.GetComponent<TextMeshPro>();
                        UtilityLib.ChangeText( m_prizeScreenLowerTMP, Translator.Translate(Translator.WordType.EXTRA205) );
                    }

                    var iconTrans = m_prizeScreenRoot.FindChild( "ribbon/item" );
                    if( iconTrans != null )
                    {
                        m_prizeScreenItemRend = iconTrans.GetComponent<SpriteRenderer>();
                    }

                    // The stars are lerped to unit scale by _TogglePrize each time a prize is
                    // shown.
                    m_prizeStars = m_prizeScreenRoot.FindChild( "ribbon/item/baseStars" );
                }
            }
        }

        // UPDATE COUNTS so no need to update in unpause
        this.UpdateCounts();

        // The singleton is published only after the whole build, so _HasInitializeScene reports
        // false until then; the game scene's root is hidden while this menu is up and reactivated
        // in _DisposeScene.
        m_instance = this;
        if( GameScene.Instance != null)
        {
            GameScene.Instance.Root.SetActive( false );
        }
        // When no transition ran before, this scene starts a black fade-out itself.
        if(TransitionAnimationManager.PreviousAnimation == TransitionTypes.NONE )
        {
            TransitionAnimationManager.StartTransition( TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT, null );
        }
    }

    protected override void _UpdateScene(float dt)
    {
        // The scroller is advanced with this scene's frame time; nothing else in the class calls
        // its Update.
        if(m_scroller != null)
        {
            // keep udpating scroller
            m_scroller.Update( dt );
        }
    }

    protected override void _PauseScene()
    {
    }

    /// <summary>
    /// Runs each time the scene resumes; before that, the convert and info handlers have hidden the
    /// leaves and stored m_previousPieCount, which this method compares against.
    /// </summary>
    protected override void _UnpauseScene()
    {
        // second convert?
        if(m_isSecondConvert)
        {
            Debug.Log( "INSIDE" );
            // Undoes what _OnConvertButtonPress did for a convert started from the prize list:
            // lowers the pie counter's sorting order, hides the coin and gem counters, shows the
            // list again and clears the flag.
            _AdjustPieCounterSortingOrder( false );
            UtilityLib.SafeSetActive( m_lowerLeft, false );
            UtilityLib.SafeSetActive( m_prizeListRoot, true );
            m_isSecondConvert = false;
        }

        // show back the main menu
        UtilityLib.SafeSetActive( m_leavesTrans, true );

        // check if now higher than previous value
        m_prizesUnlocked = new List<HalloweenData.PiesGamePrizeStruct>();
        // A prize is granted only if its threshold lies above the previous count and at or below
        // the new one. With previous 10, new 25 and thresholds 5, 20 and 30, only the 20 prize is
        // granted: 5 was reached before and 30 is not reached yet.
        int newPieCount = HalloweenData.GetCurrentPumpkinPies();
        for(int i = 0; i < HalloweenData.PiesGamePrizes.Length; ++i)
        {
            if(newPieCount >= HalloweenData.PiesGamePrizes[i].piesToUnlock)
            {
                if(m_previousPieCount < HalloweenData.PiesGamePrizes[i].piesToUnlock)
                {
                    // unlock prize 
                    _UnlockPrize( HalloweenData.PiesGamePrizes[i].prizeIndex );
                    // Granted prizes are queued in array order for the prize screen that
                    // _TogglePrize shows at the end of this method.
                    m_prizesUnlocked.Add( HalloweenData.PiesGamePrizes[i] );
                }
            }
        }

        // Storing the new count keeps these prizes from being granted again on the next resume
        // unless m_previousPieCount is changed first.
        m_previousPieCount = newPieCount;

        // Passing false animates any change, from the last shown value to the new one, such as
        // gems spent on a conversion; after the prizes, so their coins and gems show too.
        UpdateCounts( false );

        // reset the list
        // first get the name & upper tmp ready (don't change lockted/unlocked state)
        int firstNot = -1;

        // GONNA VERY IMPORTANT REVERSE THE LIST AGAIN OTHERWISE VERY BAD SHIT
        System.Array.Reverse( m_transList );
        // After that reverse the template is at index 0 again and prize i at i + 1, matching how
        // the panels were built.
        for(int i = 0; i < HalloweenData.PiesGamePrizes.Length; ++i)
        {
            string myName = HalloweenData.PiesGamePrizes[i].prizeName;
            int neededPies = HalloweenData.PiesGamePrizes[i].piesToUnlock;
            Sprite mySprite = HalloweenData.PiesGamePrizes[i].prizeSprite;
            float myScale = HalloweenData.PiesGamePrizes[i].scale;

            // The target is recomputed from the new pie count, so the highlight and centering move
            // to the first prize still out of reach.
            if(neededPies > newPieCount && firstNot == -1)
            {
                // found the first! save it
                firstNot = i;
                m_currentListIndex = i;
            }

            // Panels are refilled in place rather than recreated, so the same transforms stay in
            // the list.
            _SetPanelInfo( m_transList[i + 1], myName, neededPies, mySprite, myScale, neededPies <= newPieCount ,i == firstNot);
        }
        // GONNA VERY IMPORTANT REVERSE THE LIST AGAIN OTHERWISE VERY BAD SHIT
        System.Array.Reverse( m_transList );

        // scroller scroll to index
        _CenterListToIndex( m_currentListIndex );

        // try toggle the prize
        _TogglePrize();
    }

    protected override void _DisposeScene()
    {
        // Shows the game scene's root again, undoing the hide at the end of _InitializeScene.
        if( GameScene.Instance != null)
        {
            GameScene.Instance.Root.SetActive( true );
        }
    }

    /// <summary>
    /// Maps the target prize index to a scroll position between 1.0 and 0.0, the end the case
    /// comment calls the bottom. Indices 5 and 6 give 0.0, 4 gives 0.173, 3 gives 0.431, 2 gives
    /// 0.669, and 0, 1 or any other value give 1.0; for example a target of index 3 sets 0.431.
    /// </summary>
    private void _CenterListToIndex(int index)
    {
        // Does nothing before the scroller exists, such as when the prize list nodes were not
        // found.
        if(m_scroller == null) return;

        // THE MAX IS 8
        switch(index)
        {
            case 5:
            case 6:
            {
                // bottom
                m_scroller.PositionPercentage = 0.0f;
            }
            break;

            case 4:
            {
                m_scroller.PositionPercentage = 0.173f;
            }
            break;

            case 3:
            {
                m_scroller.PositionPercentage = 0.431f;
            }
            break;

            case 2:
            {
                m_scroller.PositionPercentage = 0.669f;
            }
            break;

            default:
            {
                m_scroller.PositionPercentage = 1.0f;
            }
            break;
        }
    }

    /// <summary>
    /// Grants the reward for a prize's prizeIndex, not its list position: 0 adds 1000 coins, 1 adds
    /// 150 gems, 2 to 4 unlock cafe items at fixed ItemList positions, 5 and 6 pass themes 19 and
    /// 20 to BuyTheme, and any other index only logs.
    /// </summary>
    private void _UnlockPrize(int index)
    {
        Debug.Log( "unlocked: "+ index );
        switch(index)
        {
            // coins
            case 0:
            {
                DataManager.Instance.IncreaseCoins( 1000 );
            }
            break;

            // gems
            case 1:
            {
                DataManager.Instance.IncreaseGems( 150);
            }
            break;

            // lollipop hat
            case 2:
            {
                Item item = GameManager.Instance.GetCafe.ItemList[96];
                item.UnlockItem( true );
            }
            break;

            // moustache
            case 3:
            {
                Item item2 = GameManager.Instance.GetCafe.ItemList[97];
                item2.UnlockItem( true );
            }
            break;

            // candy cane
            case 4:
            {
                Item candyItem = GameManager.Instance.GetCafe.ItemList[95];
                candyItem.UnlockItem( true );
            }
            break;

            // BG theme
            case 5:
            {
                DataManager.Instance.BuyTheme( 19 );// the background
            }
            break;

            // star theme
            case 6:
            {
                DataManager.Instance.BuyTheme( 20 );// the star
            }
            break;

            // no prize
            default:
            {
                Debug.Log( "NO PRIZE TO UNLOCK" );
            }
            break;
        }
    }

    /// <summary>
    /// Fills one prize panel: locked prizes show ??? for the name and a grey icon, the current
    /// target gets purple cost text and the current board graphic, and every other panel gets
    /// near-white cost text and the plain board.
    /// </summary>
    private void _SetPanelInfo(Transform panel, string prizeName, int cost, Sprite icon, float scale,
        bool isUnlocked, bool isCurrent)
    {
        var panelName = panel.FindChild("prizeName");
        if( panelName != null )
        {
            if( isUnlocked )
            {
                UtilityLib.ChangeText( panelName, prizeName );
            }
            else
            {
                UtilityLib.ChangeText( panelName, "???" );
            }
        }

        var costTrans = panel.FindChild("cost");
        if( costTrans != null )
        {
            UtilityLib.ChangeText( costTrans, cost.ToString() );
            var textMesh = costTrans.GetComponent<TextMeshPro>();
            // hmm CHANGE COLOR
            if( isCurrent )
            {
                // Purple
                textMesh.color = new Color( 56.0f / 255.0f, 27.0f / 255.0f, 57.0f / 255.0f );
            }
            else
            {
                // white
                textMesh.color = new Color( 255.0f / 255.0f, 250.0f / 255.0f, 220.0f / 255.0f );
            }
        }

        // enable/disable check 
        var checkTrans = panel.FindChild("check");
        // The check mark is shown exactly when the prize is unlocked.
        UtilityLib.SafeSetActive( checkTrans, isUnlocked );

        var itemIcon = panel.FindChild("paper/item");
        if( itemIcon != null )
        {
            // The icon's uniform scale comes from the prize's own scale value.
            itemIcon.localScale = Vector3.one * scale;

            var iconRend = itemIcon.GetComponent<SpriteRenderer>();
            iconRend.sprite = icon;

            // dark or light
            if(!isUnlocked)
            {
                // Locked icons are tinted to mid grey, unlocked ones drawn untinted.
                iconRend.color = new Color(125.0f/255.0f,125.0f/255.0f,125.0f/255.0f);
            }
            else
            {
                iconRend.color = Color.white;
            }
        }

        // current or not
        var bgSprite = panel.FindChild("bg");
        if( bgSprite != null )
        {
            // get svg rend
            var rend = bgSprite.GetComponent<SVGRenderer>();

            if(isCurrent)
            {
                // The board graphic is loaded from Resources on every call, for the current panel
                // and the others alike.
                rend.vectorGraphics = Resources.Load<SVGAsset>("Source/PreHalloween/Prize Screen/PrizeBoard_Current");
            }
            else
            {
                rend.vectorGraphics = Resources.Load<SVGAsset>("Source/PreHalloween/Prize Screen/PrizeBoard");
            }
        }
    }

    /// <summary>
    /// With isFirst true each text is set directly, and only when its value changed; with false
    /// each changed value counts from the last shown value to the new one over one second. Pies are
    /// clamped to 0..GameParam.MAX_GEMS, coins to 0..MAX_COINS and gems to 0..MAX_GEMS; for example
    /// gems dropping from 300 to 100 animate 300 down to 100.
    /// </summary>
    private void UpdateCounts( bool isFirst = true)
    {
        // pumpkin pies count
        if( m_piesCountTMP != null )
        {
            int pieCount = Mathf.Clamp(HalloweenData.GetCurrentPumpkinPies(), 0, GameParam.MAX_GEMS);
            if(pieCount != m_oldPies && !isFirst)
            {
                AnimationLib.CountAnimation( m_piesCountTMP, m_oldPies, pieCount, 1.0f, string.Empty );
            }
            else
            {
                // count animation
                if(pieCount != m_oldPies)
                {
                    m_piesCountTMP.text = pieCount.ToString();
                }
            }

            // The stored value is updated even when nothing changed, so the next call compares
            // against what the text now shows.
            m_oldPies = pieCount;
        }

        if( m_coinTextMesh != null)
        {
            // Coins and gems are read from DataManager as a SecureInt before clamping.
            int coinCount = Mathf.Clamp((SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins), 0, GameParam.MAX_COINS);
            if(coinCount != m_oldCoins && !isFirst)
            {
                AnimationLib.CountAnimation( m_coinTextMesh, m_oldCoins, coinCount, 1.0f, string.Empty );
            }
            else
            {
                // count animation
                if(coinCount != m_oldCoins)
                {
                    m_coinTextMesh.text = coinCount.ToString();
                }
            }

            m_oldCoins = coinCount;
        }

        if( m_gemTextMesh != null)
        {
            int gemCount = Mathf.Clamp((SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems), 0, GameParam.MAX_GEMS);
            if(gemCount != m_oldGems && !isFirst)
            {
                AnimationLib.CountAnimation( m_gemTextMesh, m_oldGems, gemCount, 1.0f, string.Empty );
            }
            else
            {
                // count animation
                if(gemCount != m_oldGems)
                {
                    m_gemTextMesh.text = gemCount.ToString();
                }
            }
            m_oldGems = gemCount;
        }
    }

    // give pies maximum sorting order
    private void _AdjustPieCounterSortingOrder( bool isDefault )
    {
        // pie counter
        if(isDefault)
        {
            // True sets orders 9010 and 9011, used when leaving the prize list and when converting
            // from it; false sets 750 and 751 while the list shows. The icon and text share the
            // higher order of each pair, one above the border.
            if(m_piesCountBorderRend != null)
            {
                m_piesCountBorderRend.sortingOrder = 9010;
            }
            if(m_piesCountIconRend != null)
            {
                m_piesCountIconRend.sortingOrder = 9011;
            }
            if(m_piesCountTMP != null)
            {
                m_piesCountTMP.sortingOrder = 9011;
            }
        }
        else
        {
            if(m_piesCountBorderRend != null)
            {
                m_piesCountBorderRend.sortingOrder = 750;
            }
            if(m_piesCountIconRend != null)
            {
                m_piesCountIconRend.sortingOrder = 751;
            }
            if(m_piesCountTMP != null)
            {
                m_piesCountTMP.sortingOrder = 751;
            }
        }

        // The pie text's mesh is regenerated after its sorting order changes.
        m_piesCountTMP.ForceMeshUpdate();
    }

    /// <summary>
    /// Shows the head of m_prizesUnlocked and removes it, or restores the normal view when the
    /// queue is null or empty. With two prizes queued, resuming shows the first, one OK press shows
    /// the second, and the next press hides the screen.
    /// </summary>
    private void _TogglePrize()
    {
        bool ret = false;
        if(m_prizesUnlocked != null)
        {
            if(m_prizesUnlocked.Count > 0)
            {
                ret = true;
            }
        }

        if(ret)
        {
                // show
            // set the icon and stuff
            var tempStruct = m_prizesUnlocked[0];
            m_prizeScreenItemRend.sprite = tempStruct.prizeSprite;
            // The prize image is drawn at 1.5 times the scale used in its list panel.
            m_prizeScreenItemRend.transform.localScale = Vector3.one * tempStruct.scale * 1.5f;

            // star scale animation
            AnimationLib.LerpLocalScaleGameObject( m_prizeStars.gameObject, Vector3.one, 0.5f );

            // The upper line fills (prizename) into the translated template; coins and gems,
            // prizeIndex 0 and 1, get an empty lower line, other prizes the EXTRA205 text.
            UtilityLib.ChangeText( m_prizeScreenUpperTMP, Translator.Translate(Translator.WordType.EXTRA204).Replace( "(prizename)", tempStruct.prizeName ) );

            switch(tempStruct.prizeIndex)
            {
                case 0:// coins
                case 1:// gems
                {
                    UtilityLib.ChangeText( m_prizeScreenLowerTMP, string.Empty );
                }
                break;

                default:
                {
                    UtilityLib.ChangeText( m_prizeScreenLowerTMP, Translator.Translate(Translator.WordType.EXTRA205));
                }
                break;
            }

            // then remove this struct
            m_prizesUnlocked.RemoveAt(0);

            // While a prize shows, the pie counter and the coin and gem counters are hidden; the
            // else branch brings them back.
            UtilityLib.SafeSetActive( m_prizeScreenRoot, true );
            UtilityLib.SafeSetActive( m_pieCounterTrans, false );
            UtilityLib.SafeSetActive( m_lowerLeft, false );
        }
        else
        {
            UtilityLib.SafeSetActive( m_prizeScreenRoot, false );
            UtilityLib.SafeSetActive( m_pieCounterTrans, true );
            UtilityLib.SafeSetActive( m_lowerLeft, true );
        }
    }

    private void _OnMiniGamePress()
    {
        // Exits this scene first, then fades to black and opens the minigame scene from the
        // transition's finish callback, checking that SceneManager still exists by then.
        SceneManager.Instance.ExitCurrentScene();
        TransitionAnimationManager.StartTransition( TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, () => {
            if( SceneManager.Instance != null )
            {
                SceneManager.Instance.SetCurrentSceneChild<PreHalloweenMinigameScene>();
            }
        } );
        SoundManager.Instance.PlaySFX( SoundManager.SfxID.Confirm );
    }

    private void _OnPrizeButtonPress()
    {
        // Switches to the prize list: the pie counter drops to the lower sorting order, the
        // ribbon, counters and main signs hide, and sign2 with its convert button appears.
        _AdjustPieCounterSortingOrder( false );
        UtilityLib.SafeSetActive( m_prizeListRoot, true );
        UtilityLib.SafeSetActive( m_upperRibbon, false );
        UtilityLib.SafeSetActive( m_lowerLeft, false );
        UtilityLib.SafeSetActive( m_mainMenuRoot, false );
        UtilityLib.SafeSetActive( m_secondConvertSign, true );

        // make sure to center it towards what it is now
        _CenterListToIndex( m_currentListIndex );

        SoundManager.Instance.PlaySFX( SoundManager.SfxID.Confirm );
    }

    /// <summary>
    /// Opens a CONFIRM_PIE GenericScene whose translated text has 200 and 500 inserted for
    /// (number1) and (number2).
    /// </summary>
    private void _OnConvertButtonPress(bool isSecond = false)
    {
        // The flag lasts until _UnpauseScene, which undoes the prize-list changes below only when
        // it is true.
        m_isSecondConvert = isSecond;

        // if branched by second convert, set horizontal pie counter, hide prize trans
        if(m_isSecondConvert)
        {
            Debug.Log( "HIDE LIST" );
            _AdjustPieCounterSortingOrder( true );
            // The list hides and the coin and gem counters show during the conversion;
            // _UnpauseScene reverses both.
            UtilityLib.SafeSetActive( m_prizeListRoot, false );
            UtilityLib.SafeSetActive( m_lowerLeft, true );
        }

        // starting the convert, hide the main menu first
        UtilityLib.SafeSetActive( m_leavesTrans, false );
        // The pie count before the confirm scene becomes the baseline _UnpauseScene compares
        // against to find prizes crossed by the conversion.
        m_previousPieCount = HalloweenData.GetCurrentPumpkinPies();

        SoundManager.Instance.PlaySFX( SoundManager.SfxID.Confirm );
        // start convert scene
        SceneManager.Instance.SetCurrentSceneChild<GenericScene>( 
            GenericScene.SetupType.CONFIRM_PIE,
            Translator.Translate(Translator.WordType.EXTRA219), 
            Translator.Translate(Translator.WordType.EXTRA220).Replace("(number1)","200").Replace("(number2)","500"));
    }

    /// <summary>
    /// While the prize list is active, Back restores the main menu layout, the reverse of
    /// _OnPrizeButtonPress, and returns; otherwise it exits the scene.
    /// </summary>
    private void _OnPressBack()
    {
        if(SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX( SoundManager.SfxID.Cancel );
        }

        // if inside prize list, reset the state back
        if(m_prizeListRoot != null)
        {
            // activeInHierarchy is also false when a parent is inactive, so the list counts as
            // closed whenever any ancestor is hidden.
            if(m_prizeListRoot.gameObject.activeInHierarchy)
            {
                _AdjustPieCounterSortingOrder( true );
                // sign2 is hidden again because it is shown only with the list.
                UtilityLib.SafeSetActive( m_secondConvertSign, false );
                UtilityLib.SafeSetActive( m_prizeListRoot, false );
                UtilityLib.SafeSetActive( m_upperRibbon, true );
                UtilityLib.SafeSetActive( m_lowerLeft, true );
                UtilityLib.SafeSetActive( m_mainMenuRoot, true );
                return;
            }
        }

        SceneManager.Instance.ExitCurrentScene();
    }
}
