/*
 * Runs the inventory menu, which shows coffees, unlocked decor items and bought themes on paged
 * grids of tiles and lets the player equip or unequip them. Initialization finds the UI nodes
 * under the loaded prefab, wires the buttons, and builds the sorted, filtered item list and the
 * theme list. _UpdateScreen then redraws through _PopulateImages, which sets up the chosen tab and
 * hands off to _OnTabButtonPress or _OnThemeTabButtonPress. Page and selection state live in
 * m_currentPageIndex and m_currentSelectedIndex, and the arrow, swipe, scroller and tile handlers
 * all read and change them. Tutorial progress is kept in GameParam.CurrentTutorialState, which
 * several handlers check and advance while a finger pointer and a highlight guide the player.
 * Equipping stores the choice in GameParam and exits the scene; unequipping goes through a nested
 * confirmation popup scene.
 */
using TMPro;
using UnityEngine;

using System;
using System.Collections.Generic;

using PRIRORA.UI;
using PRIRORA.Animation;
using SVGImporter;
using PRIRORA.Security;

/// <summary>
/// Coffee and item paging uses global tile indices. Page 0 is the coffee page, and item k of
/// m_unlockedItemList sits at index k + 9, so page 1 starts with the first item. The tile right
/// after the last item is a 'more' tile that leads to the shop.
/// </summary>
public class InventoryScene : Scene
{
    /// <summary>
    /// Builds the whole screen from the prefab in one pass. If the prefab can't be loaded it
    /// returns early with m_rootObj null, and _HasInitializeScene then reports a failed start. The
    /// filter text fields are fetched first because the filter setup further down recolors them.
    /// </summary>
    protected override void _InitializeScene(params object[] param)
    {
        // Runs before the item list is built, so items unlocked here can already appear in the
        // list built below.
        _UnlockHalloweenItems();
        if (GoogleAnalyticsV3.instance != null)
        {
            GoogleAnalyticsV3.instance.LogScreen("Inventory Screen");
        }

        m_rootObj = ResourceLoader.GetResource(PrefabID.InventoryRoot);
        if (m_rootObj == null)
        {
            return;
        }
        m_filterNewText = m_rootObj.transform.FindChild("MIDDLE_CENTER/filters/new filter/text").GetComponent<TextMeshPro>();
        if (m_filterNewText != null)
        {
            m_filterNewText.text = Translator.Translate(Translator.WordType.EXTRA133);
        }
        m_filterCoinText = m_rootObj.transform.FindChild("MIDDLE_CENTER/filters/coin filter/text").GetComponent<TextMeshPro>();
        if (m_filterCoinText != null)
        {
            m_filterCoinText.text = Translator.Translate(Translator.WordType.COINS);
        }
        m_filterGemText = m_rootObj.transform.FindChild("MIDDLE_CENTER/filters/gem filter/text").GetComponent<TextMeshPro>();
        if (m_filterGemText != null)
        {
            m_filterGemText.text = Translator.Translate(Translator.WordType.GEMS);
        }
        m_filterAllText = m_rootObj.transform.FindChild("MIDDLE_CENTER/filters/all filter/text").GetComponent<TextMeshPro>();
        if (m_filterAllText != null)
        {
            m_filterAllText.text = Translator.Translate(Translator.WordType.ALL);
        }

        UtilityLib.ChangeText(m_rootObj.transform.FindChild("UPPER_CENTER/text"), Translator.Translate(Translator.WordType.MENU3));
        UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/frame/first/cost"), Translator.Translate(Translator.WordType.SHOP9));

        UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/tabs/coffee tab/text"), Translator.Translate(Translator.WordType.COFFEE));
        UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/tabs/decor tab/text"), Translator.Translate(Translator.WordType.SHOP10));
        UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/tabs/theme tab/text"), Translator.Translate(Translator.WordType.MENU4));

        // Must run before the preselection loop below, which searches m_unlockedItemList. It also
        // sets MAX_PAGES, which the scroller setup uses for its segment count.
        _PopulateItemList();

        // A single parameter is treated as an item index to preselect. Its tile index is the list
        // position plus 9: coffee entries 0 to 6 and the two hidden tiles 7 and 8 come first on
        // page 0. For example, list position 10 gives index 19, which is on page 19 / 9 = 2.
        if (param != null && param.Length == 1)
        {
            for (int i = 0; i < m_unlockedItemList.Count; ++i)
            {
                Item item = m_unlockedItemList[i];
                if (item != null && ((SecureInt)item.ItemIndex == (SecureInt)param[0]))
                {
                    m_currentSelectedIndex = i + 7 + 2;
                    break;
                }
            }
            // If no item matched, m_currentSelectedIndex stays -1 and the tab keeps its current
            // value. The page then becomes -1 / 9, which is 0 under integer division.
            if (m_currentSelectedIndex >= 0)
            {
                m_currTab = ShopScene.TabTypes.ITEMS;
            }
            m_currentPageIndex = m_currentSelectedIndex / (MAX_ITEMS_PER_PAGE);
        }

        // Collects bought themes by probing theme ids 0 to 28 in order, so m_unlockedThemeList is
        // in ascending order.
        List<int> boughtThemeList = new List<int>();
        for (int i = 0; i < 29; ++i)
        {
            if (DataManager.Instance.IsThemeBought(i))
            {
                boughtThemeList.Add(i);
            }
        }
        const float ONE_PAGE_THEME_COUNT = 4.0f;
        // Counts one extra slot for the trailing 'more' tile, at four tiles per page. For example,
        // 7 bought themes give ceil(8 / 4) = 2 pages, and 8 give ceil(9 / 4) = 3.
        m_themeMaxPages = Mathf.CeilToInt((boughtThemeList.Count + 1) / ONE_PAGE_THEME_COUNT);
        m_unlockedThemeList = boughtThemeList.ToArray();

        UILib.AutoPositionOnScreen(m_rootObj.transform);

        Transform bgTrans = m_rootObj.transform.FindChild("bg");
        // Scales the background so its world scale matches the screen size in pixels.
        UtilityLib.SetLossyScale(bgTrans, new Vector3(Screen.width, Screen.height, 1));

        Transform scrollerTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/frame/scroller");
        if (scrollerTrans != null)
        {
            // The scroller reports page changes through _OnGoToPage. Its segment count starts at
            // the item page count set by _PopulateItemList, and _PopulateImages resets it whenever
            // the tab is redrawn.
            m_scrollButton = new UIScrollerButton(scrollerTrans, 0.0f, 453.6f * Main.Instance.AspectScale.x);
            m_scrollButton.Segments = MAX_PAGES;
            m_scrollButton.ChangeSegmentDelegate = _OnGoToPage;
            m_scrollButton.JumpClickTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/frame");
        }

        // The 'first' node is shown only on page 0, the coffee page, by _OnTabButtonPress. It is
        // always hidden on the theme tab.
        Transform firstTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/frame/first");
        if (firstTrans != null)
        {
            m_firstPageObj = firstTrans.gameObject;
        }

        m_scrollBGTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/frame/bg");

        // The select node shows a larger preview of the selected tile. The nonselect node is shown
        // whenever select is not active in the hierarchy after a redraw.
        Transform selectTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/select");
        if (selectTrans != null)
        {
            // Reuses the tile wrapper so the preview gets the same name and sprite setters as the
            // grid tiles.
            m_selectedUIObj = new ImageUIObj(selectTrans, 0);
            m_selectedObj = selectTrans.gameObject;
        }

        Transform nonSelectTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/nonselect");
        if (nonSelectTrans != null)
        {
            m_noSelectedObj = nonSelectTrans.gameObject;
        }

        Transform salesButtonTrans = m_rootObj.transform.FindChild("LOWER_RIGHT/sales button");
        if (salesButtonTrans != null)
        {
            // The first child of each lower-right button is its notification marker. Later,
            // _UpdateCounts shows or hides the whole sales button (the marker's parent) depending
            // on whether the cafe has sales.
            var salesButton = UILib.AddDefaultButton(salesButtonTrans, _OnSalesButtonPress);
            salesButton.SetAnimation(UIButton.HoverAnimTypes.POPUP_SCALE);
            m_salesNotifObj = salesButtonTrans.GetChild(0).gameObject;
            m_salesNotifObj.SetActive(true);
        }
        Transform notesButtonTrans = m_rootObj.transform.FindChild("LOWER_RIGHT/notes button");
        if (notesButtonTrans != null)
        {
            var notesButton = UILib.AddDefaultButton(notesButtonTrans, _OnNotesButtonPress);
            notesButton.SetAnimation(UIButton.HoverAnimTypes.POPUP_SCALE);
            m_notesNotifObj = notesButtonTrans.GetChild(0).gameObject;
            m_notesNotifObj.SetActive(false);
        }

        Transform backTrans = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
        if (backTrans != null)
        {
            UIButton backButton = UILib.AddDefaultButton(backTrans, _OnBackButtonPress);
            backButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BackButtonPress));
        }

        // The arrow world positions are cached at startup because _CheckForAnimationChange places
        // the tutorial finger at them.
        m_leftButtonTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/left arrow");
        if (m_leftButtonTrans != null)
        {
            m_leftWorldPos = m_leftButtonTrans.position;
            var leftButton = UILib.AddDefaultButton(m_leftButtonTrans, _OnPrevButtonPress);
            leftButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress));
        }
        m_rightButtonTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/right arrow");
        if (m_rightButtonTrans != null)
        {
            m_rightWorldPos = m_rightButtonTrans.position;
            var rightButton = UILib.AddDefaultButton(m_rightButtonTrans, _OnNextButtonPress);
            rightButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress));
        }

        Transform coinTextTrans = m_rootObj.transform.FindChild("LOWER_LEFT/coin/text");
        if (coinTextTrans != null)
        {
            m_coinTextMesh = coinTextTrans.GetComponent<TextMesh>();
        }
        Transform gemTextTrans = m_rootObj.transform.FindChild("LOWER_LEFT/gem/text");
        if (gemTextTrans != null)
        {
            m_gemTextMesh = gemTextTrans.GetComponent<TextMesh>();
        }
        Transform pageNumTextTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/page number");
        if (pageNumTextTrans != null)
        {
            m_pageTextMesh = pageNumTextTrans.GetComponent<TextMesh>();
        }

        // Label color used while a tab button is hovered. Each tab restores its own original label
        // color on hover-off.
        Color pressColor = new Color(0.7372549f, 0.18431373f, 0.18431373f, 1);
        // Builds one tile wrapper per grid slot from children named 0 to 8. The loop index is
        // copied into a local so each click lambda captures its own slot number rather than the
        // shared for-loop variable, which would read 9 for every tile.
        m_imageObjRoot = m_rootObj.transform.FindChild("MIDDLE_CENTER/photo root");
        if (m_imageObjRoot != null)
        {
            m_imageObjs = new ImageUIObj[MAX_ITEMS_PER_PAGE];
            for (int i = 0; i < MAX_ITEMS_PER_PAGE; ++i)
            {
                Transform objTrans = m_imageObjRoot.FindChild(i.ToString());
                if (objTrans != null)
                {
                    int index = i;
                    UIButton button = UILib.AddDefaultButton(objTrans, () =>
                    {
                        _OnEquipButtonPress(index);
                    } );
                    button.SetAnimation(UIButton.HoverAnimTypes.NONE);
                    m_imageObjs[i] = new ImageUIObj(objTrans, index);
                }
            }
        }
        // The theme grid has four slots per page, which matches the multiplier used in
        // _OnEquipThemeButtonPress and _OnThemeTabButtonPress. It stays hidden until the theme tab
        // is chosen.
        m_themeObjRoot = m_rootObj.transform.FindChild("MIDDLE_CENTER/theme root");
        if (m_themeObjRoot != null)
        {
            m_themeObjs = new ThemeScene.ThemeUIObj[4];
            for (int i = 0; i < m_themeObjs.Length; ++i)
            {
                Transform objTrans = m_themeObjRoot.FindChild(i.ToString());
                if (objTrans != null)
                {
                    int index = i;
                    UIButton button = UILib.AddDefaultButton(objTrans, () =>
                    {
                        _OnEquipThemeButtonPress(index);
                    } );
                    button.SetAnimation(UIButton.HoverAnimTypes.NONE);
                    m_themeObjs[i] = new ThemeScene.ThemeUIObj(objTrans, index);
                }
            }
            m_themeObjRoot.gameObject.SetActive(false);
        }

        // Every filter button starts with the unselected text color. _UpdateFilterObjs later
        // lights the buttons that make up the current filter.
        Transform filterTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/filters");
        if (filterTrans != null)
        {
            m_filterRoot = filterTrans.gameObject;
            Transform newFilterTrans = filterTrans.FindChild("new filter");
            if (newFilterTrans != null)
            {
                m_filterNewObj = newFilterTrans.FindChild("selected").gameObject;
                m_filterNewText.color = GameParam.TEXT_COLOR4;
                UIButton button = UILib.AddDefaultButton(newFilterTrans, _OnNewFilterButtonPress);
                button.SetAnimation(UIButton.HoverAnimTypes.NONE);
            }
            Transform allFilterTrans = filterTrans.FindChild("all filter");
            if (allFilterTrans != null)
            {
                m_filterAllObj = allFilterTrans.FindChild("selected").gameObject;
                m_filterAllText.color = GameParam.TEXT_COLOR4;
                UIButton button = UILib.AddDefaultButton(allFilterTrans, _OnAllFilterButtonPress);
                button.SetAnimation(UIButton.HoverAnimTypes.NONE);
            }
            Transform coinFilterTrans = filterTrans.FindChild("coin filter");
            if (coinFilterTrans != null)
            {
                m_filterCoinObj = coinFilterTrans.FindChild("selected").gameObject;
                m_filterCoinText.color = GameParam.TEXT_COLOR4;
                UIButton button = UILib.AddDefaultButton(coinFilterTrans, _OnCoinFilterButtonPress);
                button.SetAnimation(UIButton.HoverAnimTypes.NONE);
            }
            Transform gemFilterTrans = filterTrans.FindChild("gem filter");
            if (gemFilterTrans != null)
            {
                m_filterGemObj = gemFilterTrans.FindChild("selected").gameObject;
                m_filterGemText.color = GameParam.TEXT_COLOR4;
                UIButton button = UILib.AddDefaultButton(gemFilterTrans, _OnGemFilterButtonPress);
                button.SetAnimation(UIButton.HoverAnimTypes.NONE);
            }
        }

        // Each tab button switches the grid through _PopulateImages. The coffee tab's icon color
        // is stored as the shared unselected tint that _PopulateImages restores on all three tabs.
        // The embossed sprite loaded here is what the active tab switches to.
        Transform tabTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/tabs");
        if (tabTrans != null)
        {
            m_tabRoot = tabTrans;
            m_embossedButtonSVG = Resources.Load<SVGAsset>("Source/UI/Shop/svg/board_hole_current_embossed");
            {
                // Each tab is set up inside its own scoped block, so each tab's tMesh and defColor
                // are separate locals and each hover lambda restores its own label's color.
                m_coffeeButton = UILib.AddDefaultButton(tabTrans.FindChild("coffee tab"), () => { _PopulateImages(ShopScene.TabTypes.COFFEE); } );
                m_coffeeButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, Resources.Load<SVGAsset>("Source/UI/Shop/svg/board_hole_short_current"));
                Transform coffeeTextTrans = m_coffeeButton.transform.FindChild("text");
                m_coffeeButtonTrans = coffeeTextTrans;
                m_coffeeIconTrans = m_coffeeButton.transform.FindChild("icon");
                m_coffeeRend = m_coffeeIconTrans.GetChild(0).GetComponent<SVGRenderer>();
                m_unselectedTabColor = m_coffeeRend.color;
                TextMeshPro tMesh = coffeeTextTrans.GetComponent<TextMeshPro>();
                Color defColor = tMesh.color;
                m_coffeeButton.HoverOffDeleg = () =>
                {
                    tMesh.color = defColor;
                };
                m_coffeeButton.HoverOverDeleg = () =>
                {
                    tMesh.color = pressColor;
                };
            }
            {
                m_decorButton = UILib.AddDefaultButton(tabTrans.FindChild("decor tab"), () => { _PopulateImages(ShopScene.TabTypes.ITEMS); } );
                m_decorButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, Resources.Load<SVGAsset>("Source/UI/Shop/svg/board_hole_short_current"));
                Transform decorTextTrans = m_decorButton.transform.FindChild("text");
                m_decorButtonTrans = decorTextTrans;
                m_decorIconTrans = m_decorButton.transform.FindChild("icon");
                m_decorRend = m_decorIconTrans.GetChild(0).GetComponent<SVGRenderer>();
                TextMeshPro tMesh = decorTextTrans.GetComponent<TextMeshPro>();
                Color defColor = tMesh.color;
                m_decorButton.HoverOffDeleg = () =>
                {
                    tMesh.color = defColor;
                };
                m_decorButton.HoverOverDeleg = () =>
                {
                    tMesh.color = pressColor;
                };
            }
            {
                m_themeButton = UILib.AddDefaultButton(tabTrans.FindChild("theme tab"), () => { _PopulateImages(ShopScene.TabTypes.THEMES); } );
                m_themeButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, Resources.Load<SVGAsset>("Source/UI/Shop/svg/board_hole_short_current"));
                Transform themeTextTrans = m_themeButton.transform.FindChild("text");
                m_themeButtonTrans = themeTextTrans;
                m_themeIconTrans = m_themeButton.transform.FindChild("icon");
                m_themeRend = m_themeIconTrans.GetChild(0).GetComponent<SVGRenderer>();
                TextMeshPro tMesh = themeTextTrans.GetComponent<TextMeshPro>();
                Color defColor = tMesh.color;
                m_themeButton.HoverOffDeleg = () =>
                {
                    tMesh.color = defColor;
                };
                m_themeButton.HoverOverDeleg = () =>
                {
                    tMesh.color = pressColor;
                };
            }
        }

        // The Popup node starts hidden. InventoryConfirmUnequipScene receives its transform and
        // shows it.
        Transform popupTrans = m_rootObj.transform.FindChild("Popup");
        if (popupTrans != null)
        {
            m_popupObj = popupTrans.gameObject;
            m_popupObj.SetActive(false);
        }
        Transform bgTrans2 = m_rootObj.transform.FindChild("BG1");
        if (bgTrans2 != null)
        {
            m_bgObj = bgTrans2.gameObject;
            m_bgObj.SetActive(false);
        }

        // First full redraw. It passes willChangePage false, so the tutorial gating in
        // _PopulateImages does not block it and any preselected page and selection survive.
        _UpdateScreen();
        // On arriving for the inventory tutorial step, a text popup opens as a child scene and the
        // state moves to WAIT_PRESS_ITEM_TAB2. _UnpauseScene handles the finger placement for that
        // state.
        if (GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_GO_TO_INVENTORY)
        {
            SVGRenderer susSVG = GameScene.Instance.FingerObj.GetComponent<SVGRenderer>();
            susSVG.color = Color.white;
            SceneManager.Instance.SetCurrentSceneChild<GenericScene>(
                GenericScene.SetupType.GENERIC_ONE,
                Translator.Translate(Translator.WordType.TUTLABEL1),
                Translator.Translate(Translator.WordType.TUTORIAL4)
            );
            GameParam.CurrentTutorialState = GameParam.TutorialState.WAIT_PRESS_ITEM_TAB2;
        }
        else if (GameParam.CurrentTutorialState == GameParam.TutorialState.EQUIP_COFFEE_TEXT)
        {
            // The coffee-equip text step opens the tutorial child scene and moves to
            // EQUIP_COFFEE_TEXT2, which _UnpauseScene continues. It fades out first only if no
            // transition played before.
            SVGRenderer susSVG = GameScene.Instance.FingerObj.GetComponent<SVGRenderer>();
            susSVG.color = Color.white;
            if (TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE)
            {
                TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
            }
            SceneManager.Instance.SetCurrentSceneChild<TutorialScene>(
                GameScene.Instance.m_tutorialObj
            );
            GameParam.CurrentTutorialState = GameParam.TutorialState.EQUIP_COFFEE_TEXT2;
        }
    }
    /// <summary>
    /// Reports success only when the prefab root loaded. The opening fade-out starts here rather
    /// than in _InitializeScene.
    /// </summary>
    protected override bool _HasInitializeScene()
    {
        if (UtilityLib.CheckIfOneIsNull(m_rootObj))
        {
            return false;
        }
        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
        return true;
    }
    /// <summary>
    /// Each frame, the scroller is updated before swipe detection.
    /// </summary>
    protected override void _UpdateScene(float dt)
    {
        if (m_scrollButton != null)
        {
            m_scrollButton.Update(dt);
        }
        _DetectSwipes(dt);
    }
    /// <summary>
    /// Runs when the scene becomes current again after a child scene. It reactivates the root that
    /// the sales and notes transitions hid, turns UI input back on, resumes whichever tutorial step
    /// was waiting, and then redraws.
    /// </summary>
    protected override void _UnpauseScene()
    {
        if (TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE)
        {
            TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
        }
        Root.SetActive(true);
        UIManager.IsActive = true;
        // The swipe steps recompute which arrow or tile the finger points at for the current page.
        if (GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_SWIPE_TO_TEA2 ||
            GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_SWIPE_TO_COFFEE)
        {
            GameScene.Instance.FingerObj.SetActive(true);
            _CheckForAnimationChange(m_currentPageIndex);
        }
        else if (GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_PRESS_ITEM_TAB2)
        {
            // Parents the flickering finger to the decor tab at its origin. Any earlier
            // black-screen highlight is finished first, so only one highlight exists, and then a
            // new one is created around the tab.
            GameObject susObj = GameScene.Instance.FingerObj;
            susObj.SetActive(true);
            susObj.transform.parent = m_decorButton.transform;
            susObj.transform.localPosition = Vector3.zero;
            AnimationLib.FlickerColorAlpha(susObj.GetComponent<SVGRenderer>(), 7.0f, float.MaxValue);
            if (m_blackScreenAnim != null)
            {
                m_blackScreenAnim.Finish(true);
                m_blackScreenAnim = null;
            }
            m_blackScreenAnim = AnimationLib.BlackScreenHighlight(susObj.transform.parent.gameObject);
        }
        else if (GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_PRESS_COFFEE_TAB)
        {
            // Same as the decor-tab step, but the finger and the highlight target the coffee tab.
            GameObject susObj = GameScene.Instance.FingerObj;
            susObj.SetActive(true);
            susObj.transform.parent = m_coffeeButton.transform;
            susObj.transform.localPosition = Vector3.zero;
            AnimationLib.FlickerColorAlpha(susObj.GetComponent<SVGRenderer>(), 7.0f, float.MaxValue);
            if (m_blackScreenAnim != null)
            {
                m_blackScreenAnim.Finish(true);
                m_blackScreenAnim = null;
            }
            m_blackScreenAnim = AnimationLib.BlackScreenHighlight(susObj.transform.parent.gameObject);
        }
        else if (GameParam.CurrentTutorialState == GameParam.TutorialState.EQUIP_COFFEE_TEXT2)
        {
            // Shows the next tutorial panel, then waits for the coffee tab to be pressed.
            SceneManager.Instance.SetCurrentSceneChild<TutorialScene>(
                GameScene.Instance.m_tutorialObj
            );
            GameParam.CurrentTutorialState = GameParam.TutorialState.WAIT_PRESS_COFFEE_TAB;
        }
        _UpdateScreen();
    }
    /// <summary>
    /// Only the black-screen highlight is finished here.
    /// </summary>
    protected override void _DisposeScene()
    {
        if (m_blackScreenAnim != null)
        {
            m_blackScreenAnim.Finish(true);
            m_blackScreenAnim = null;
        }
    }
    /// <summary>
    /// Rebuilds m_unlockedItemList from the cafe's full item list. It keeps unlocked items, drops
    /// items that aren't new under the three NEW filters, and splits the rest by currency; anything
    /// that isn't COIN goes to the gem list. Each list is ordered by ascending cost, with coin
    /// items first. It also recomputes m_itemMaxPages and MAX_PAGES.
    /// </summary>
    private void _PopulateItemList()
    {
        m_unlockedItemList = new List<Item>();
        List<Item> coinItemList = new List<Item>();
        List<Item> gemItemList = new List<Item>();
        foreach (Item item in GameManager.Instance.GetCafe.ItemList)
        {
            if (item != null && item.IsUnlocked)
            {
                if ((GameParam.s_currentInventoryFilter == GameParam.FilterTypes.NEW ||
                     GameParam.s_currentInventoryFilter == GameParam.FilterTypes.COIN_NEW ||
                     GameParam.s_currentInventoryFilter == GameParam.FilterTypes.GEM_NEW) &&
                     !item.IsNew)
                {
                    continue;
                }
                // Insertion keeps each list in descending cost order: the new item goes before the
                // first entry that costs no more than it. For example, costs 50, 10 and 30 give
                // [50], then [50, 10], then [50, 30, 10]. After Reverse the list is ascending,
                // [10, 30, 50].
                int sortIndex = 0;
                if (item.Currency == Item.CurrencyType.COIN)
                {
                    foreach (Item coinItem in coinItemList)
                    {
                        if (item.ItemCost >= coinItem.ItemCost)
                        {
                            break;
                        }
                        else
                        {
                            ++sortIndex;
                        }
                    }
                    coinItemList.Insert(sortIndex, item);
                }
                else
                {
                    foreach (Item gemItem in gemItemList)
                    {
                        if (item.ItemCost >= gemItem.ItemCost)
                        {
                            break;
                        }
                        else
                        {
                            ++sortIndex;
                        }
                    }
                    gemItemList.Insert(sortIndex, item);
                }
            }
        }
        // Reversing also keeps ties in arrival order: A and B both costing 10 are stored as [B, A]
        // and come out as [A, B].
        coinItemList.Reverse();
        gemItemList.Reverse();
        // Coin items are appended before gem items, so when both currencies are shown every coin
        // item comes before every gem item. NEW shows both currencies, ALL_COIN shows only coins,
        // and ALL_GEM shows only gems.
        if (GameParam.s_currentInventoryFilter == GameParam.FilterTypes.COIN ||
            GameParam.s_currentInventoryFilter == GameParam.FilterTypes.COIN_NEW ||
            GameParam.s_currentInventoryFilter == GameParam.FilterTypes.COIN_GEM ||
            GameParam.s_currentInventoryFilter == GameParam.FilterTypes.ALL ||
            GameParam.s_currentInventoryFilter == GameParam.FilterTypes.ALL_COIN ||
            GameParam.s_currentInventoryFilter == GameParam.FilterTypes.NEW)
        {
            foreach (Item coinItem in coinItemList)
            {
                m_unlockedItemList.Add(coinItem);
            }
        }
        if (GameParam.s_currentInventoryFilter == GameParam.FilterTypes.GEM ||
            GameParam.s_currentInventoryFilter == GameParam.FilterTypes.GEM_NEW ||
            GameParam.s_currentInventoryFilter == GameParam.FilterTypes.COIN_GEM ||
            GameParam.s_currentInventoryFilter == GameParam.FilterTypes.ALL ||
            GameParam.s_currentInventoryFilter == GameParam.FilterTypes.ALL_GEM ||
            GameParam.s_currentInventoryFilter == GameParam.FilterTypes.NEW)
        {
            foreach (Item gemItem in gemItemList)
            {
                m_unlockedItemList.Add(gemItem);
            }
        }

        // Adds one extra slot for the 'more' tile. For example, 17 items need 18 slots, which fill
        // exactly 2 pages of 9, while 18 items need 3 pages. Page 0 is the coffee page, so item
        // pages run from 1 to m_itemMaxPages. An empty list still gives one page, which holds only
        // the 'more' tile.
        m_itemMaxPages = Mathf.CeilToInt((m_unlockedItemList.Count + 1) / (float)MAX_ITEMS_PER_PAGE);
        MAX_PAGES = m_itemMaxPages;
    }
    /// <summary>
    /// Toggles the new-only flag and keeps the currency choice: ALL and NEW swap, COIN and COIN_NEW
    /// swap, and GEM and GEM_NEW swap. COIN_GEM goes to NEW, and the ALL_ variants drop to their
    /// plain currency filter.
    /// </summary>
    private void _OnNewFilterButtonPress()
    {
        GameParam.FilterTypes newFilter = GameParam.s_currentInventoryFilter;
        switch (GameParam.s_currentInventoryFilter)
        {
            case (GameParam.FilterTypes.ALL):
                {
                    newFilter = GameParam.FilterTypes.NEW;
                    break;
                }
            case (GameParam.FilterTypes.COIN):
                {
                    newFilter = GameParam.FilterTypes.COIN_NEW;
                    break;
                }
            case (GameParam.FilterTypes.COIN_GEM):
                {
                    newFilter = GameParam.FilterTypes.NEW;
                    break;
                }
            case (GameParam.FilterTypes.COIN_NEW):
                {
                    newFilter = GameParam.FilterTypes.COIN;
                    break;
                }
            case (GameParam.FilterTypes.GEM):
                {
                    newFilter = GameParam.FilterTypes.GEM_NEW;
                    break;
                }
            case (GameParam.FilterTypes.GEM_NEW):
                {
                    newFilter = GameParam.FilterTypes.GEM;
                    break;
                }
            case (GameParam.FilterTypes.NEW):
                {
                    newFilter = GameParam.FilterTypes.ALL;
                    break;
                }
            case (GameParam.FilterTypes.ALL_COIN):
                {
                    newFilter = GameParam.FilterTypes.COIN;
                    break;
                }
            case (GameParam.FilterTypes.ALL_GEM):
                {
                    newFilter = GameParam.FilterTypes.GEM;
                    break;
                }
            default:
                {
                    break;
                }
        }
        _OnChangeFilter(newFilter);
    }
    /// <summary>
    /// Toggles coin items in or out. Adding coins turns GEM into COIN_GEM and GEM_NEW into NEW;
    /// removing them reverses that. ALL goes to ALL_COIN, and both ALL_ variants return to ALL.
    /// When coins are the only currency (COIN or COIN_NEW), the default case keeps the filter, so
    /// the press has no effect.
    /// </summary>
    private void _OnCoinFilterButtonPress()
    {
        GameParam.FilterTypes newFilter = GameParam.s_currentInventoryFilter;
        switch (GameParam.s_currentInventoryFilter)
        {
            case (GameParam.FilterTypes.ALL):
                {
                    newFilter = GameParam.FilterTypes.ALL_COIN;
                    break;
                }
            case (GameParam.FilterTypes.COIN_GEM):
                {
                    newFilter = GameParam.FilterTypes.GEM;
                    break;
                }
            case (GameParam.FilterTypes.GEM):
                {
                    newFilter = GameParam.FilterTypes.COIN_GEM;
                    break;
                }
            case (GameParam.FilterTypes.GEM_NEW):
                {
                    newFilter = GameParam.FilterTypes.NEW;
                    break;
                }
            case (GameParam.FilterTypes.NEW):
                {
                    newFilter = GameParam.FilterTypes.GEM_NEW;
                    break;
                }
            case (GameParam.FilterTypes.ALL_GEM):
                {
                    newFilter = GameParam.FilterTypes.ALL;
                    break;
                }
            case (GameParam.FilterTypes.ALL_COIN):
                {
                    newFilter = GameParam.FilterTypes.ALL;
                    break;
                }
            default:
                {
                    break;
                }
        }
        _OnChangeFilter(newFilter);
    }
    /// <summary>
    /// Mirror of the coin button for gems. COIN and COIN_GEM swap, COIN_NEW and NEW swap, ALL goes
    /// to ALL_GEM, and both ALL_ variants return to ALL. GEM and GEM_NEW are left unchanged.
    /// </summary>
    private void _OnGemFilterButtonPress()
    {
        GameParam.FilterTypes newFilter = GameParam.s_currentInventoryFilter;
        switch (GameParam.s_currentInventoryFilter)
        {
            case (GameParam.FilterTypes.ALL):
                {
                    newFilter = GameParam.FilterTypes.ALL_GEM;
                    break;
                }
            case (GameParam.FilterTypes.COIN):
                {
                    newFilter = GameParam.FilterTypes.COIN_GEM;
                    break;
                }
            case (GameParam.FilterTypes.COIN_GEM):
                {
                    newFilter = GameParam.FilterTypes.COIN;
                    break;
                }
            case (GameParam.FilterTypes.COIN_NEW):
                {
                    newFilter = GameParam.FilterTypes.NEW;
                    break;
                }
            case (GameParam.FilterTypes.NEW):
                {
                    newFilter = GameParam.FilterTypes.COIN_NEW;
                    break;
                }
            case (GameParam.FilterTypes.ALL_COIN):
                {
                    newFilter = GameParam.FilterTypes.ALL;
                    break;
                }
            case (GameParam.FilterTypes.ALL_GEM):
                {
                    newFilter = GameParam.FilterTypes.ALL;
                    break;
                }
            default:
                {
                    break;
                }
        }
        _OnChangeFilter(newFilter);
    }
    /// <summary>
    /// Only four states toggle: ALL_COIN with COIN_NEW, and ALL_GEM with GEM_NEW. Every other
    /// state, including ALL itself, resolves to ALL.
    /// </summary>
    private void _OnAllFilterButtonPress()
    {
        GameParam.FilterTypes newFilter = GameParam.s_currentInventoryFilter;
        switch (GameParam.s_currentInventoryFilter)
        {
            case (GameParam.FilterTypes.ALL_COIN):
                {
                    newFilter = GameParam.FilterTypes.COIN_NEW;
                    break;
                }
            case (GameParam.FilterTypes.ALL_GEM):
                {
                    newFilter = GameParam.FilterTypes.GEM_NEW;
                    break;
                }
            case (GameParam.FilterTypes.COIN_NEW):
                {
                    newFilter = GameParam.FilterTypes.ALL_COIN;
                    break;
                }
            case (GameParam.FilterTypes.GEM_NEW):
                {
                    newFilter = GameParam.FilterTypes.ALL_GEM;
                    break;
                }
            default:
                {
                    newFilter = GameParam.FilterTypes.ALL;
                    break;
                }
        }
        _OnChangeFilter(newFilter);
    }
    /// <summary>
    /// Clears every filter highlight and text color, then lights the buttons that make up the
    /// current filter. For example, NEW lights the new, coin and gem buttons together, and ALL_COIN
    /// lights new, all and coin.
    /// </summary>
    private void _UpdateFilterObjs()
    {
        UtilityLib.SafeSetActive(m_filterNewObj, false);
        UtilityLib.SafeSetActive(m_filterCoinObj, false);
        UtilityLib.SafeSetActive(m_filterGemObj, false);
        UtilityLib.SafeSetActive(m_filterAllObj, false);

        m_filterNewText.color = GameParam.TEXT_COLOR4;
        m_filterCoinText.color = GameParam.TEXT_COLOR4;
        m_filterGemText.color = GameParam.TEXT_COLOR4;
        m_filterAllText.color = GameParam.TEXT_COLOR4;
        switch (GameParam.s_currentInventoryFilter)
        {
            case (GameParam.FilterTypes.ALL):
                {
                    UtilityLib.SafeSetActive(m_filterAllObj, true);
                    m_filterAllText.color = GameParam.TEXT_COLOR5;
                    break;
                }
            case (GameParam.FilterTypes.COIN):
                {
                    UtilityLib.SafeSetActive(m_filterCoinObj, true);
                    m_filterCoinText.color = GameParam.TEXT_COLOR5;
                    break;
                }
            case (GameParam.FilterTypes.COIN_GEM):
                {
                    UtilityLib.SafeSetActive(m_filterCoinObj, true);
                    UtilityLib.SafeSetActive(m_filterGemObj, true);
                    m_filterCoinText.color = GameParam.TEXT_COLOR5;
                    m_filterGemText.color = GameParam.TEXT_COLOR5;
                    break;
                }
            case (GameParam.FilterTypes.COIN_NEW):
                {
                    UtilityLib.SafeSetActive(m_filterNewObj, true);
                    UtilityLib.SafeSetActive(m_filterCoinObj, true);
                    m_filterNewText.color = GameParam.TEXT_COLOR5;
                    m_filterCoinText.color = GameParam.TEXT_COLOR5;
                    break;
                }
            case (GameParam.FilterTypes.GEM):
                {
                    UtilityLib.SafeSetActive(m_filterGemObj, true);
                    m_filterGemText.color = GameParam.TEXT_COLOR5;
                    break;
                }
            case (GameParam.FilterTypes.GEM_NEW):
                {
                    UtilityLib.SafeSetActive(m_filterNewObj, true);
                    UtilityLib.SafeSetActive(m_filterGemObj, true);
                    m_filterGemText.color = GameParam.TEXT_COLOR5;
                    m_filterNewText.color = GameParam.TEXT_COLOR5;
                    break;
                }
            case (GameParam.FilterTypes.NEW):
                {
                    UtilityLib.SafeSetActive(m_filterNewObj, true);
                    UtilityLib.SafeSetActive(m_filterCoinObj, true);
                    UtilityLib.SafeSetActive(m_filterGemObj, true);
                    m_filterGemText.color = GameParam.TEXT_COLOR5;
                    m_filterNewText.color = GameParam.TEXT_COLOR5;
                    m_filterCoinText.color = GameParam.TEXT_COLOR5;
                    break;
                }
            case (GameParam.FilterTypes.ALL_COIN):
                {
                    UtilityLib.SafeSetActive(m_filterNewObj, true);
                    UtilityLib.SafeSetActive(m_filterAllObj, true);
                    UtilityLib.SafeSetActive(m_filterCoinObj, true);
                    m_filterCoinText.color = GameParam.TEXT_COLOR5;
                    m_filterAllText.color = GameParam.TEXT_COLOR5;
                    m_filterNewText.color = GameParam.TEXT_COLOR5;
                    break;
                }
            case (GameParam.FilterTypes.ALL_GEM):
                {
                    UtilityLib.SafeSetActive(m_filterNewObj, true);
                    UtilityLib.SafeSetActive(m_filterAllObj, true);
                    UtilityLib.SafeSetActive(m_filterGemObj, true);
                    m_filterGemText.color = GameParam.TEXT_COLOR5;
                    m_filterAllText.color = GameParam.TEXT_COLOR5;
                    m_filterNewText.color = GameParam.TEXT_COLOR5;
                    break;
                }
            default:
                {
                    break;
                }
        }
    }
    /// <summary>
    /// Skips the rebuild when the filter didn't change. The filter lives in static GameParam state,
    /// so it survives leaving and reopening the inventory. The redraw uses the default
    /// willChangePage true, which clears the selection and returns to item page 1.
    /// </summary>
    private void _OnChangeFilter(GameParam.FilterTypes newFilter)
    {
        if (newFilter == GameParam.s_currentInventoryFilter ||
            SceneManager.Instance == null)
        {
            return;
        }
        GameParam.s_currentInventoryFilter = newFilter;
        _PopulateItemList();
        _PopulateImages(ShopScene.TabTypes.ITEMS);
    }
    /// <summary>
    /// Grants every pumpkin pie prize whose threshold the current pie count meets. All grants run
    /// inside one database batch, and the batch executes only if nothing throws. Any exception is
    /// logged and the scene continues. The prizes are checked again every time this scene opens.
    /// </summary>
    private void _UnlockHalloweenItems()
    {
        try
        {
            DatabaseManager.Instance.IsBatchCommit = true;
            int numPiesEarned = HalloweenData.GetCurrentPumpkinPies();
            for (int i = 0; i < HalloweenData.PiesGamePrizes.Length; ++i)
            {
                // A prize is skipped while the pie count is below its threshold; a count equal to
                // the threshold unlocks it.
                if (numPiesEarned < HalloweenData.PiesGamePrizes[i].piesToUnlock)
                {
                    continue;
                }
                _UnlockPrize(HalloweenData.PiesGamePrizes[i].prizeIndex);
            }
            DatabaseManager.Instance.ExecuteBatchCommands();
        }
        catch (Exception ex)
        {
            Debug.LogError(ex);
        }
    }
    /// <summary>
    /// Maps prize indices to rewards. Indices 2, 3 and 4 unlock the cafe items at list positions
    /// 96, 97 and 95; indices 5 and 6 buy themes 19 and 20. Any other index grants nothing.
    /// </summary>
    private void _UnlockPrize(int index)
    {
        switch (index)
        {
            case 2:
                {
                    Item item = GameManager.Instance.GetCafe.ItemList[96];
                    item.UnlockItem();
                    break;
                }
            case 3:
                {
                    Item item = GameManager.Instance.GetCafe.ItemList[97];
                    item.UnlockItem();
                    break;
                }
            case 4:
                {
                    Item item = GameManager.Instance.GetCafe.ItemList[95];
                    item.UnlockItem();
                    break;
                }
            case 5:
                {
                    DataManager.Instance.BuyTheme(19);
                    break;
                }
            case 6:
                {
                    DataManager.Instance.BuyTheme(20);
                    break;
                }
            default:
                {
                    break;
                }
        }
    }
    /// <summary>
    /// Turns a horizontal drag into one page step, reading only the first touch. Touches are
    /// ignored on the coffee tab. A drag must start inside a middle band of the screen height, 20%
    /// to 70% with ads on and 25% to 75% otherwise, so drags on the top and bottom UI don't change
    /// pages.
    /// </summary>
    private void _DetectSwipes(float dt)
    {
        if (TapHandler.TouchCount < 1 || m_currTab == ShopScene.TabTypes.COFFEE)
        {
            return;
        }
        TapHandler.Touch tInfo = TapHandler.GetTouch(0);
        if (tInfo.phase == TouchPhase.Began)
        {
            if (GameParam.IsAdsOn)
            {
                if (tInfo.position.y > Screen.height * 0.7f)
                {
                    return;
                }
                if (tInfo.position.y < Screen.height * 0.2f)
                {
                    return;
                }
            }
            else
            {
                if (tInfo.position.y > Screen.height * 0.75f)
                {
                    return;
                }
                if (tInfo.position.y < Screen.height * 0.25f)
                {
                    return;
                }
            }
            // A nonzero m_startSwipePos marks a drag in progress. It is reset to 0 once a page
            // step fires, so one drag moves only one page.
            m_startSwipePos = tInfo.position.x;
        }
        else if (tInfo.phase != TouchPhase.Canceled && m_startSwipePos != 0.0f)
        {
            // Every phase except Canceled is checked, including Ended. A move wider than 10% of
            // the screen width triggers a step; on a 1080-pixel-wide screen that is 108 pixels.
            // Dragging right goes to the previous page and dragging left to the next.
            float diff = tInfo.position.x - m_startSwipePos;
            if (Mathf.Abs(diff) > Screen.width * 0.1f)
            {
                if (diff > 0)
                {
                    _OnPrevButtonPress();
                }
                else
                {
                    _OnNextButtonPress();
                }
                m_startSwipePos = 0;
            }
        }
    }
    #region BUTTON DELEGATES
    /// <summary>
    /// Opens the sales screen, but only after the tutorial is done. Input is turned off for the
    /// fade, and the callback passed to the fade hides the root before starting the child scene;
    /// _UnpauseScene reverses both.
    /// </summary>
    private void _OnSalesButtonPress()
    {
        if (DataManager.Instance != null &&
            !(bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial))
        {
            return;
        }
        UIManager.IsActive = false;
        TransitionAnimationManager.StartTransition(
            TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
            () =>
            {
                Root.SetActive(false);
                if (SceneManager.Instance != null)
                {
                    SceneManager.Instance.SetCurrentSceneChild<SalesScene>();
                }
            }
        );
    }
    /// <summary>
    /// Same flow as the sales button, but opens the notes screen.
    /// </summary>
    private void _OnNotesButtonPress()
    {
        if (DataManager.Instance != null &&
            !(bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial))
        {
            return;
        }
        UIManager.IsActive = false;
        TransitionAnimationManager.StartTransition(
            TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
            () =>
            {
                Root.SetActive(false);
                if (SceneManager.Instance != null)
                {
                    SceneManager.Instance.SetCurrentSceneChild<NotesScene>();
                }
            }
        );
    }
    /// <summary>
    /// Two-press theme selection. The first press on a slot selects it (global index page * 4 +
    /// slot, so slot 1 on page 2 is index 9); a second press on the same slot acts. Acting on a
    /// bought theme equips it, rebuilds the cafe theme and saves, unless it is already equipped.
    /// Acting on the slot past the last theme, the 'more' tile, closes the menu and opens the shop
    /// on its theme tab.
    /// </summary>
    private void _OnEquipThemeButtonPress(int index)
    {
        int newIndex = m_currentPageIndex * 4 + index;
        if (newIndex != m_currentSelectedIndex)
        {
            m_currentSelectedIndex = newIndex;
        }
        else
        {
            if (DataManager.Instance != null && GameScene.Instance != null)
            {
                if (newIndex < m_unlockedThemeList.Length)
                {
                    int cafeThemeIndex = m_unlockedThemeList[newIndex];
                    if (DataManager.Instance.GetEquippedTheme() == cafeThemeIndex)
                    {
                        return;
                    }
                    DataManager.Instance.SetEquippedTheme(cafeThemeIndex);
                    GameScene.Instance.ResetTheme(cafeThemeIndex);
                    DataManager.Instance.SaveToDevice();
                }
                else
                {
                    if (SceneManager.Instance != null)
                    {
                        TransitionAnimationManager.StartTransition(
                            TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
                            () =>
                            {
                                // Inside the fade callback, the inventory is exited first, the
                                // shop is then set as the current child, and the menu object is
                                // hidden.
                                GameParam.WillCloseMenu = true;
                                SceneManager.Instance.ExitCurrentScene();
                                SceneManager.Instance.SetCurrentSceneChild<ShopScene>(
                                    ShopScene.TabTypes.THEMES,
                                    false
                                );
                                UtilityLib.SafeSetActive(GameScene.Instance.MenuObj, false);
                            }
                        );
                    }
                    return;
                }
            }
        }
        // Redraws without changing the page (willChangePage false), so the new selection frame or
        // equipped marker shows.
        _PopulateImages(ShopScene.TabTypes.THEMES, false);

        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }
    }
    /// <summary>
    /// Two-press tile handling on the coffee and item grids. The first press selects tile page * 9
    /// + slot and redraws; a second press on the same tile equips it. Indices of 9 and above are
    /// items (list position = index - 9); lower indices are coffee slots on page 0. Equipping
    /// stores the choice in GameParam.s_equipItemIndex and s_isCoffeeEquip and exits the scene.
    /// </summary>
    private void _OnEquipButtonPress(int index)
    {
        int newIndex = m_currentPageIndex * MAX_ITEMS_PER_PAGE + index;
        if (newIndex != m_currentSelectedIndex)
        {
            m_currentSelectedIndex = newIndex;
            _PopulateImages(m_currTab, false);
        }
        else
        {
            // Subtracting 2 and then 7 gives the list position. For example, tile 20 becomes 18,
            // and 18 - 7 = 11, the twelfth unlocked item.
            if (newIndex >= 9)
            {
                newIndex -= 2;
                if (DataManager.Instance != null &&
                    (bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial))
                {
                    // A position at or past the end of the list is the 'more' tile, which exits to
                    // the shop's item tab.
                    if ((newIndex - 7) >= m_unlockedItemList.Count)
                    {
                        if (SceneManager.Instance != null)
                        {
                            TransitionAnimationManager.StartTransition(
                                TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
                                () =>
                                {
                                    SceneManager.Instance.ExitCurrentScene();
                                    SceneManager.Instance.SetCurrentSceneChild<ShopScene>(
                                        ShopScene.TabTypes.ITEMS,
                                        true
                                    );
                                    UtilityLib.SafeSetActive(GameScene.Instance.MenuObj, false);
                                }
                            );
                        }
                        return;
                    }
                    // An item already placed in the cafe is not equipped again. Instead its
                    // ItemIndex is stored in m_toUnEquipIndex and a confirmation popup opens. The
                    // popup receives newIndex (list position + 7) and the list, and it indexes the
                    // list the same way.
                    List<Item> itemsInCafe = GameManager.Instance.GetCafe.ItemsInCafe;
                    Item item = m_unlockedItemList[newIndex - 7];
                    foreach (var i in itemsInCafe)
                    {
                        if (i != null && i.ItemIndex == item.ItemIndex)
                        {
                            m_toUnEquipIndex = i.ItemIndex;
                            if (SceneManager.Instance != null)
                            {
                                SceneManager.Instance.SetCurrentSceneChild<InventoryConfirmUnequipScene>(
                                    m_popupObj.transform,
                                    new InventoryConfirmUnequipScene.OnUnequipDeleg(_OnUnEquip),
                                    newIndex,
                                    m_unlockedItemList
                                );
                            }
                            return;
                        }
                    }
                }
                else
                {
                    // During the tutorial, item equipping depends on the step. With an empty cafe
                    // it is allowed only in WAIT_SWIPE_TO_TEA2; once the cafe holds items it is
                    // refused while the coffee steps are pending.
                    List<Item> itemsInCafe = GameManager.Instance.GetCafe.ItemsInCafe;
                    if (itemsInCafe.Count == 0)
                    {
                        if (GameParam.CurrentTutorialState != GameParam.TutorialState.WAIT_SWIPE_TO_TEA2)
                        {
                            return;
                        }
                    }
                    else if (GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_SWIPE_TO_COFFEE ||
                        GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_PRESS_COFFEE_TAB)
                    {
                        return;
                    }
                }
                // Items not in the cafe, and any item during the tutorial, are equipped here. The
                // tea tutorial step moves on to WAIT_EQUIP_TEA.
                if ((newIndex - 7) < m_unlockedItemList.Count)
                {
                    if (GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_SWIPE_TO_TEA2)
                    {
                        GameParam.CurrentTutorialState = GameParam.TutorialState.WAIT_EQUIP_TEA;
                    }
                    GameParam.s_equipItemIndex = m_unlockedItemList[newIndex - 7].ItemIndex;
                    GameParam.s_isCoffeeEquip = false;
                    if (SceneManager.Instance != null)
                    {
                        SceneManager.Instance.ExitCurrentScene();
                    }
                }
            }
            else
            {
                // Before the tutorial ends, coffee equipping is allowed only in the
                // WAIT_SWIPE_TO_COFFEE step.
                if (DataManager.Instance != null &&
                    !(bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial) &&
                    GameParam.CurrentTutorialState != GameParam.TutorialState.WAIT_SWIPE_TO_COFFEE)
                {
                    return;
                }
                // Undoes the display order used by _OnTabButtonPress. After subtracting 2, values
                // 3, 4 and 5 are rotated, so slot 5 maps to coffee 5, slot 6 to coffee 3 and slot
                // 7 to coffee 4. Slots 2, 3, 4 and 8 map to coffees 0, 1, 2 and 6.
                newIndex -= 2;
                if (newIndex == 5)
                {
                    newIndex = 4;
                }
                else if (newIndex == 4)
                {
                    newIndex = 3;
                }
                else if (newIndex == 3)
                {
                    newIndex = 5;
                }
                // Coffee 0 can always be equipped; any other coffee needs a count of at least one.
                if (newIndex != 0)
                {
                    Coffee coffee = GameManager.Instance.GetCafe.CoffeeList[newIndex];
                    if (coffee.Count < 1)
                    {
                        return;
                    }
                }
                if (GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_SWIPE_TO_COFFEE)
                {
                    GameParam.CurrentTutorialState = GameParam.TutorialState.WAIT_EQUIP_COFFEE;
                }
                GameParam.s_isCoffeeEquip = true;
                GameParam.s_equipItemIndex = newIndex;
                if (SceneManager.Instance != null)
                {
                    SceneManager.Instance.ExitCurrentScene();
                }
                _UpdateScreen();
            }
        }
    }
    /// <summary>
    /// Callback from the confirmation popup. It removes the item stored by _OnEquipButtonPress from
    /// its cafe area. Indices outside 0 to 168, including the initial -1, are ignored. The popup
    /// saves after this returns.
    /// </summary>
    private void _OnUnEquip()
    {
        if (m_toUnEquipIndex < 0 ||
            m_toUnEquipIndex >= 169)
        {
            return;
        }
        Item item = GameManager.Instance.GetCafe.ItemList[m_toUnEquipIndex];
        GameManager.Instance.GetCafe.RemoveItemInArea(item);
        // A table fills two areas, and each call clears one.
        if (item.ItemSize == 2)
        {
            GameManager.Instance.GetCafe.RemoveItemInArea(item);
        }
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
        }
    }
    public override void OnDeviceBackButtonPress()
    {
        _OnBackButtonPress();
    }
    /// <summary>
    /// Leaving is allowed only in the NONE, WAIT_GO_TO_INVENTORY, DONE or SUSPEND_GAME_TEXT
    /// tutorial states. In any other state the press does nothing, and that includes the device
    /// back button.
    /// </summary>
    private void _OnBackButtonPress()
    {
        if (GameParam.CurrentTutorialState == GameParam.TutorialState.NONE ||
            GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_GO_TO_INVENTORY ||
            GameParam.CurrentTutorialState == GameParam.TutorialState.DONE ||
            GameParam.CurrentTutorialState == GameParam.TutorialState.SUSPEND_GAME_TEXT)
        {
            UIManager.IsActive = false;
            TransitionAnimationManager.StartTransition(
                TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
                () =>
                {
                    if (SceneManager.Instance != null)
                    {
                        SceneManager.Instance.ExitCurrentScene();
                    }
                }
            );
            if (SoundManager.Instance != null)
            {
                SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
            }
        }
    }
    /// <summary>
    /// Steps forward with wrap-around, and does nothing when there is only one page. Item pages run
    /// from 1 to MAX_PAGES, so from the last page the index is set to 0 and incremented to 1. Theme
    /// pages run from 0 to MAX_PAGES - 1 and wrap through -1 to 0. With 3 item pages the sequence
    /// is 1, 2, 3, then 1.
    /// </summary>
    private void _OnNextButtonPress()
    {
        if (m_currTab == ShopScene.TabTypes.ITEMS &&
            m_itemMaxPages < 2)
        {
            return;
        }
        else if (m_currTab == ShopScene.TabTypes.THEMES &&
            m_themeMaxPages < 2)
        {
            return;
        }
        if (m_currTab == ShopScene.TabTypes.ITEMS)
        {
            if (m_currentPageIndex >= MAX_PAGES)
            {
                m_currentPageIndex = 0;
            }
        }
        else
        {
            if (m_currentPageIndex >= MAX_PAGES - 1)
            {
                m_currentPageIndex = -1;
            }
        }
        ++m_currentPageIndex;
        _CheckForAnimationChange(m_currentPageIndex);
        _UpdateScreen();
    }
    /// <summary>
    /// Steps back with wrap-around. An item page of 1 or less is set to MAX_PAGES + 1, so the
    /// decrement lands on the last page. A theme page of 0 or less is set to MAX_PAGES, so it lands
    /// on MAX_PAGES - 1; with 3 theme pages, page 0 goes to page 2.
    /// </summary>
    private void _OnPrevButtonPress()
    {
        if (m_currTab == ShopScene.TabTypes.ITEMS &&
            m_itemMaxPages < 2)
        {
            return;
        }
        else if (m_currTab == ShopScene.TabTypes.THEMES &&
            m_themeMaxPages < 2)
        {
            return;
        }
        if (m_currTab == ShopScene.TabTypes.ITEMS &&
            m_currentPageIndex <= 1)
        {
            m_currentPageIndex = MAX_PAGES + 1;
        }
        else if (m_currTab == ShopScene.TabTypes.THEMES &&
            m_currentPageIndex <= 0)
        {
            m_currentPageIndex = MAX_PAGES;
        }
        --m_currentPageIndex;
        _CheckForAnimationChange(m_currentPageIndex);
        _UpdateScreen();
    }
    /// <summary>
    /// Scroller segments start at 0 while item pages start at 1, hence the increment. The result is
    /// clamped to the current tab's range: 0 to MAX_PAGES for items, 0 to MAX_PAGES - 1 for themes.
    /// </summary>
    private void _OnGoToPage(int newPageIndex)
    {
        if (m_currTab == ShopScene.TabTypes.ITEMS)
        {
            ++newPageIndex;
        }
        m_currentPageIndex = Mathf.Clamp(newPageIndex, 0, m_currTab == ShopScene.TabTypes.ITEMS ? MAX_PAGES : MAX_PAGES - 1);
        _CheckForAnimationChange(m_currentPageIndex);
        _UpdateScreen();
    }
    #endregion BUTTON DELEGATES
    /// <summary>
    /// Moves the tutorial finger to match the page. Above the step's start page it points at the
    /// left arrow, below it at the right arrow, and on it the finger bobs over a tile. The previous
    /// highlight is finished first. Each branch then deletes the other branches' animations and
    /// returns early if its own animation is already running, so repeated calls on the same side
    /// keep a single animation.
    /// </summary>
    private void _CheckForAnimationChange(int currentPage)
    {
        if (GameParam.CurrentTutorialState == GameParam.TutorialState.NONE)
        {
            return;
        }
        GameObject susObj = GameScene.Instance.FingerObj;
        if (m_tutSVGrend == null)
        {
            m_tutSVGrend = susObj.GetComponent<SVGRenderer>();
        }
        if (susObj == null || m_tutSVGrend == null)
        {
            return;
        }
        if (m_blackScreenAnim != null)
        {
            m_blackScreenAnim.Finish(true);
            m_blackScreenAnim = null;
        }
        susObj.transform.parent = null;
        int startPage = 0;
        // The start page is 0, except in the coffee swipe step on page 1, where page 1 counts as
        // the target.
        if (currentPage == 1 &&
            GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_SWIPE_TO_COFFEE)
        {
            startPage = currentPage;
        }
        if (currentPage > startPage)
        {
            if (m_rightAnimation != null)
            {
                m_rightAnimation.Delete();
                m_rightAnimation = null;
            }
            if (m_selectAnimation != null)
            {
                m_selectAnimation.Delete();
                m_selectAnimation = null;
            }
            if (m_leftAnimation != null)
            {
                return;
            }
            susObj.transform.position = m_leftWorldPos;
            susObj.transform.parent = m_leftButtonTrans;
            m_leftAnimation = AnimationLib.FlickerColorAlpha(m_tutSVGrend, 7.0f, float.MaxValue);
            m_blackScreenAnim = AnimationLib.BlackScreenHighlight(m_leftButtonTrans.gameObject);
        }
        else if (currentPage < startPage)
        {
            if (m_selectAnimation != null)
            {
                m_selectAnimation.Delete();
                m_selectAnimation = null;
            }
            if (m_leftAnimation != null)
            {
                m_leftAnimation.Delete();
                m_leftAnimation = null;
            }
            if (m_rightAnimation != null)
            {
                return;
            }
            susObj.transform.position = m_rightWorldPos;
            susObj.transform.parent = m_rightButtonTrans;
            m_rightAnimation = AnimationLib.FlickerColorAlpha(m_tutSVGrend, 7.0f, float.MaxValue);
            m_blackScreenAnim = AnimationLib.BlackScreenHighlight(m_rightButtonTrans.gameObject);
        }
        else
        {
            m_tutSVGrend.color = Color.white;
            if (m_rightAnimation != null)
            {
                m_rightAnimation.Delete();
                m_rightAnimation = null;
            }
            if (m_leftAnimation != null)
            {
                m_leftAnimation.Delete();
                m_leftAnimation = null;
            }
            if (m_selectAnimation != null)
            {
                return;
            }
            // In the coffee swipe step the finger goes to slot 2, where coffee 0 is drawn;
            // otherwise it goes to slot 0.
            if (GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_SWIPE_TO_COFFEE)
            {
                startPage = 2;
            }
            Transform imgTrans = m_imageObjs[startPage].m_root;
            Vector3 wPos = imgTrans.position;
            Vector3 wPosOffset = wPos;
            // The ping-pong runs between the tile's world position and a point 15 units below it.
            wPosOffset.y -= 15.0f;
            m_selectAnimation = AnimationLib.PingPongWorldPosGameObject(
                susObj,
                wPos,
                wPosOffset,
                1.0f
            );
            // The finger is parented to the tile only while the highlight is created, then
            // detached again.
            susObj.transform.parent = imgTrans;
            m_blackScreenAnim = AnimationLib.BlackScreenHighlight(imgTrans.gameObject);
            susObj.transform.parent = null;
        }
    }
    /// <summary>
    /// Full refresh in a fixed order: first the page label and scroller, then the grid for the
    /// current tab without resetting page or selection, then the currency counts and the sales
    /// button.
    /// </summary>
    private void _UpdateScreen()
    {
        _UpdatePageNumber(m_currentPageIndex + 1);
        _PopulateImages(m_currTab, false);
        _UpdateCounts();
    }
    /// <summary>
    /// Receives m_currentPageIndex + 1 from _UpdateScreen. On the item tab the scroller segment is
    /// set to that number minus 1, which is the page index; on the theme tab it is set to the
    /// number itself. The label shows the number over MAX_PAGES.
    /// </summary>
    private void _UpdatePageNumber(int newNumber)
    {
        if (m_scrollButton != null)
        {
            if (m_currTab == ShopScene.TabTypes.ITEMS)
            {
                m_scrollButton.CurrentSegment = newNumber - 1;
            }
            else if (m_currTab == ShopScene.TabTypes.THEMES)
            {
                m_scrollButton.CurrentSegment = newNumber;
            }
        }
        if (m_pageTextMesh == null)
        {
            return;
        }
        m_pageTextMesh.text = newNumber.ToString()  + "/" + MAX_PAGES.ToString();
    }
    /// <summary>
    /// Coins and gems are shown clamped to the range 0 to their GameParam maximum. The sales
    /// button, which is the parent of its notification marker, is visible only while the cafe's
    /// sales list has entries.
    /// </summary>
    private void _UpdateCounts()
    {
        if (m_coinTextMesh != null)
        {
            m_coinTextMesh.text = Mathf.Clamp(
                ((int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins)),
                0,
                GameParam.MAX_COINS
            ).ToString();
        }
        if (m_gemTextMesh != null)
        {
            m_gemTextMesh.text = Mathf.Clamp(
                ((int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems)),
                0,
                GameParam.MAX_GEMS
            ).ToString();
        }
        if (GameManager.Instance != null)
        {
            if (GameManager.Instance.GetCafe.SalesListArea != null &&
                GameManager.Instance.GetCafe.SalesListArea.Count > 0)
            {
                m_salesNotifObj.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                m_salesNotifObj.transform.parent.gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Central redraw for all tabs. willChangePage true means a tab switch or filter change: the
    /// selection clears and the page resets (coffee to 0, items to 1, themes to 0). While the
    /// tutorial is unfinished, the two tab-press steps accept only their own tab and advance when
    /// it is opened. In the other steps, page-changing calls are ignored, while refreshes with
    /// willChangePage false pass.
    /// </summary>
    private void _PopulateImages(
        ShopScene.TabTypes newTab,
        bool willChangePage = true)
    {
        if (DataManager.Instance != null &&
            !(bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial) &&
            GameParam.CurrentTutorialState != GameParam.TutorialState.NONE)
        {
            if (GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_PRESS_ITEM_TAB2)
            {
                if (newTab != ShopScene.TabTypes.ITEMS)
                {
                    return;
                }
                GameParam.CurrentTutorialState = GameParam.TutorialState.WAIT_SWIPE_TO_TEA2;
                _CheckForAnimationChange(m_currentPageIndex);
            }
            else if (GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_PRESS_COFFEE_TAB)
            {
                if (newTab != ShopScene.TabTypes.COFFEE)
                {
                    return;
                }
                GameParam.CurrentTutorialState = GameParam.TutorialState.WAIT_SWIPE_TO_COFFEE;
                _CheckForAnimationChange(m_currentPageIndex);
            }
            else if (willChangePage)
            {
                return;
            }
        }
        if (willChangePage)
        {
            // A selection index has no meaning on another tab or a rebuilt list, so it is cleared
            // on every page-changing redraw.
            m_currentSelectedIndex = -1;
        }
        // All three tabs are first reset to the unselected look and re-enabled. The chosen tab is
        // then enlarged, tinted white, disabled so it can't be pressed again, and given the
        // embossed sprite.
        m_coffeeButton.IsEnabled = true;
        m_decorButton.IsEnabled = true;
        m_themeButton.IsEnabled = true;
        m_coffeeIconTrans.localScale = Vector3.one;
        m_decorIconTrans.localScale = Vector3.one;
        m_themeIconTrans.localScale = Vector3.one;
        m_coffeeRend.color = m_unselectedTabColor;
        m_decorRend.color = m_unselectedTabColor;
        m_themeRend.color = m_unselectedTabColor;
        m_coffeeButton.SetUnpressedSprite();
        m_decorButton.SetUnpressedSprite();
        m_themeButton.SetUnpressedSprite();
        m_currTab = newTab;
        bool isOnTheme = (newTab == ShopScene.TabTypes.THEMES);

        UtilityLib.SafeSetActive(m_imageObjRoot, !isOnTheme);
        UtilityLib.SafeSetActive(m_themeObjRoot, isOnTheme);
        m_tabRoot.localPosition = Vector3.up * -32.58f;
        // The filters are hidden by default and shown only on the item tab.
        UtilityLib.SafeSetActive(m_filterRoot, false);
        switch (m_currTab)
        {
            // The coffee page is page 0, with a single scroller segment and no arrows.
            // _DetectSwipes also ignores swipes there.
            case (ShopScene.TabTypes.COFFEE):
                {
                    UtilityLib.SafeSetActive(m_leftButtonTrans, false);
                    UtilityLib.SafeSetActive(m_rightButtonTrans, false);
                    UtilityLib.SafeSetActive(m_scrollBGTrans, false);
                    UtilityLib.SafeSetActive(m_scrollButton.transform, false);
                    m_coffeeIconTrans.localScale = Vector3.one * 1.1f;
                    m_coffeeRend.color = Color.white;
                    m_coffeeButton.IsEnabled = false;
                    m_coffeeButton.SetPressedSprite();
                    m_coffeeButton.ChangeSVG(m_embossedButtonSVG);
                    m_scrollButton.Segments = 1;
                    m_scrollButton.CurrentSegment = 1;
                    m_currentPageIndex = 0;
                    _OnTabButtonPress(true);
                    break;
                }
            // The arrows and scroller appear only when there is more than one item page. MAX_PAGES
            // is switched to the item page count so the page handlers and the label use it.
            case (ShopScene.TabTypes.ITEMS):
                {
                    UtilityLib.SafeSetActive(m_filterRoot, true);
                    _UpdateFilterObjs();
                    UtilityLib.SafeSetActive(m_leftButtonTrans, m_itemMaxPages > 1);
                    UtilityLib.SafeSetActive(m_rightButtonTrans, m_itemMaxPages > 1);
                    UtilityLib.SafeSetActive(m_scrollBGTrans, m_itemMaxPages > 1);
                    UtilityLib.SafeSetActive(m_scrollButton.transform, m_itemMaxPages > 1);
                    MAX_PAGES = m_itemMaxPages;
                    m_decorIconTrans.localScale = Vector3.one * 1.1f;
                    m_decorRend.color = Color.white;
                    m_decorButton.IsEnabled = false;
                    m_decorButton.SetPressedSprite();
                    m_decorButton.ChangeSVG(m_embossedButtonSVG);
                    m_scrollButton.Segments = MAX_PAGES;
                    if (willChangePage)
                    {
                        m_scrollButton.CurrentSegment = 1;
                        m_currentPageIndex = 1;
                    }
                    _OnTabButtonPress(false);
                    break;
                }
            // Same as the item tab, but driven by m_themeMaxPages. The page resets to 0 only on a
            // tab change.
            case (ShopScene.TabTypes.THEMES):
                {
                    UtilityLib.SafeSetActive(m_leftButtonTrans, m_themeMaxPages > 1);
                    UtilityLib.SafeSetActive(m_rightButtonTrans, m_themeMaxPages > 1);
                    UtilityLib.SafeSetActive(m_scrollBGTrans, m_themeMaxPages > 1);
                    UtilityLib.SafeSetActive(m_scrollButton.transform, m_themeMaxPages > 1);
                    m_themeIconTrans.localScale = Vector3.one * 1.1f;
                    m_themeRend.color = Color.white;
                    MAX_PAGES = m_themeMaxPages;
                    m_themeButton.IsEnabled = false;
                    m_themeButton.SetPressedSprite();
                    m_themeButton.ChangeSVG(m_embossedButtonSVG);
                    m_scrollButton.Segments = MAX_PAGES;
                    if (willChangePage)
                    {
                        m_currentPageIndex = 0;
                        m_scrollButton.CurrentSegment = 1;
                    }
                    _OnThemeTabButtonPress();
                    break;
                }
            default:
                {
                    break;
                }
        }
    }
    /// <summary>
    /// Fills the four theme slots of the current page, where a slot's index is page * 4 + slot. An
    /// index below the bought-theme count shows that theme's preview and its equipped and new
    /// markers, an index equal to the count shows the 'more' tile, and a higher index hides the
    /// slot. For example, 6 themes on page 1 give indices 4, 5, 6 and 7: slots 0 and 1 show themes,
    /// slot 2 is 'more' and slot 3 is hidden.
    /// </summary>
    private void _OnThemeTabButtonPress()
    {
        if (m_themeObjs == null || DataManager.Instance == null)
        {
            return;
        }
        if (m_firstPageObj != null)
        {
            m_firstPageObj.SetActive(false);
        }
        if (m_selectedObj != null)
        {
            m_selectedObj.SetActive(false);
        }
        int equippedTheme = DataManager.Instance.GetEquippedTheme();
        for (int i = 0; i < m_themeObjs.Length; ++i)
        {
            int checkIndex = m_currentPageIndex * 4 + i;
            m_themeObjs[i].SetActive(checkIndex <= m_unlockedThemeList.Length);
            if (checkIndex >= 0 &&
                checkIndex < m_unlockedThemeList.Length)
            {
                int cafeThemeIndex = m_unlockedThemeList[checkIndex];
                // Only the selected theme gets the selected frame, and it also fills the preview
                // panel.
                if (checkIndex == m_currentSelectedIndex)
                {
                    m_themeObjs[i].SetFrameSprite(Resources.Load<SVGAsset>("Source/UI/Inventory/theme_selected-17"));
                    if (m_selectedObj != null)
                    {
                        m_selectedObj.SetActive(true);
                    }
                    if (m_selectedUIObj != null)
                    {
                        if (checkIndex < Translator.CAFE_THEME_NAMES.Length)
                        {
                            m_selectedUIObj.SetName(Translator.CAFE_THEME_NAMES[cafeThemeIndex]);
                        }
                        m_selectedUIObj.SetBitmapSprite(null, 0.7f);
                    }
                }
                else
                {
                    m_themeObjs[i].SetFrameSprite(ResourceLoader.GetResource(SVGAssetID.InventoryFrame));
                }
                m_themeObjs[i].SetSprite(ThemeScene.GetCafePreview(cafeThemeIndex));
                m_themeObjs[i].SetIsEquipped(cafeThemeIndex == equippedTheme);
                m_themeObjs[i].SetNewActive(ThemeScene.IsThemeNew(cafeThemeIndex));
                m_themeObjs[i].SetMoreActive(false);
            }
            else
            {
                if (checkIndex == m_currentSelectedIndex)
                {
                    m_themeObjs[i].SetFrameSprite(Resources.Load<SVGAsset>("Source/UI/Inventory/theme_selected-17"));
                }
                else
                {
                    m_themeObjs[i].SetFrameSprite(ResourceLoader.GetResource(SVGAssetID.InventoryFrame));
                }
                m_themeObjs[i].SetSprite(null);
                m_themeObjs[i].SetIsEquipped(false);
                m_themeObjs[i].SetNewActive(false);
                m_themeObjs[i].SetMoreActive(true);
            }
         }
        if (m_selectedObj != null && m_noSelectedObj != null)
        {
            m_noSelectedObj.SetActive(!m_selectedObj.activeInHierarchy);
        }
    }
    /// <summary>
    /// Fills the nine tiles of a coffee or item page, where each tile's global index is page * 9 +
    /// slot. Indices 0 to 6 are coffees drawn into rotated slots, and 7 and 8 hide tiles 0 and 1,
    /// so page 0 shows coffees only in slots 2 to 8. From index 9 on, index - 9 is the list
    /// position: inside the list the tile draws that item, at the count it draws the 'more' tile,
    /// and beyond that the tile is hidden.
    /// </summary>
    private void _OnTabButtonPress(bool isCoffee)
    {
        if (m_imageObjs == null || DataManager.Instance == null)
        {
            return;
        }
        if (m_firstPageObj != null)
        {
            m_firstPageObj.SetActive(m_currentPageIndex == 0);
        }
        if (m_selectedObj != null)
        {
            m_selectedObj.SetActive(false);
        }

        List<Item> itemsInCafe = GameManager.Instance.GetCafe.ItemsInCafe;
        for (int i = 0; i < m_imageObjs.Length; ++i)
        {
            int checkItemIndex = m_currentPageIndex * MAX_ITEMS_PER_PAGE + i;
            m_imageObjs[i].SetActive(true);
            // The 'more' label gets one text color when its tile is selected and another
            // otherwise.
            if (checkItemIndex == m_currentSelectedIndex)
            {
                m_imageObjs[i].SetFrameSprite(ResourceLoader.GetResource(SVGAssetID.InventoryFramePressed));
                int tempRealItemIndex = checkItemIndex - 7 - 2;
                if (tempRealItemIndex == m_unlockedItemList.Count)
                {
                    m_imageObjs[i].GetMoreTMP.color = new Color((float)50 / 255, (float)27 / 255, (float)52 / 255,1);
                }
            }
            else
            {
                m_imageObjs[i].SetFrameSprite(ResourceLoader.GetResource(SVGAssetID.InventoryFrame));
                int tempRealItemIndex = checkItemIndex - 7 - 2;
                if (tempRealItemIndex == m_unlockedItemList.Count)
                {
                    m_imageObjs[i].GetMoreTMP.color = new Color((float)254 / 255, (float)243 / 255, (float)214 / 255, 1);
                }
            }
            if (checkItemIndex < 9)
            {
                if (checkItemIndex >= 7)
                {
                    m_imageObjs[0].SetActive(false);
                    m_imageObjs[1].SetActive(false);
                }
                else
                {
                    // Coffee i is drawn into slot rotate(i) + 2, where rotate maps 3 to 4, 4 to 5
                    // and 5 to 3. So coffees 0 to 6 land in slots 2, 3, 4, 6, 7, 5 and 8.
                    // _OnEquipButtonPress applies the inverse mapping.
                    Coffee coffee = GameManager.Instance.GetCafe.CoffeeList[checkItemIndex];
                    int tempIndex = i;
                    if (tempIndex == 3)
                    {
                        tempIndex = 4;
                    }
                    else if (tempIndex == 4)
                    {
                        tempIndex = 5;
                    }
                    else if (tempIndex == 5)
                    {
                        tempIndex = 3;
                    }
                    tempIndex += 2;
                    m_imageObjs[tempIndex].SetName(coffee.CoffeeName);
                    float scale = 0.6f;
                    m_imageObjs[tempIndex].SetIsInUse(false);
                    m_imageObjs[tempIndex].SetBigActive(false);
                    m_imageObjs[tempIndex].SetNewActive(false);
                    m_imageObjs[tempIndex].SetMoreActive(false);
                    // Coffee 0 shows a translated label instead of a count and is drawn smaller:
                    // 0.45 of its shop scale instead of 0.6.
                    if (checkItemIndex != 0)
                    {
                        m_imageObjs[tempIndex].SetCountText(
                            "x" + coffee.Count.ToString());
                    }
                    else
                    {
                        scale = 0.45f;
                        m_imageObjs[tempIndex].SetCountText(
                            Translator.Translate(Translator.WordType.EXTRA130)
                        );
                    }
                    // Coffee scales are read from ShopScene.m_itemScales at the coffee index, and
                    // items at ItemIndex + 7, so coffees use the first seven entries of that
                    // table.
                    m_imageObjs[tempIndex].SetBitmapSprite(
                        coffee.GetSprite,
                        ShopScene.m_itemScales[checkItemIndex] * scale
                    );
                    m_imageObjs[tempIndex].SetSpritePos(Vector3.up * 13.0f);
                    if (tempIndex == m_currentSelectedIndex)
                    {
                        if (m_selectedObj != null)
                        {
                            m_selectedObj.SetActive(true);
                        }
                        if (m_selectedUIObj != null)
                        {
                            m_selectedUIObj.SetName(coffee.CoffeeName);
                            m_selectedUIObj.SetBitmapSprite(
                                coffee.GetSprite,
                                ShopScene.m_itemScales[checkItemIndex]
                            );
                        }
                    }
                }
            }
            else
            {
                // Item tiles first clear their count, in-use, big, new and more markers, so
                // nothing from the previous page stays on a reused tile.
                bool isInUse = false;
                int tempRealItemIndex = checkItemIndex - 7 - 2;
                m_imageObjs[i].SetCountText(string.Empty);
                m_imageObjs[i].SetIsInUse(isInUse);
                m_imageObjs[i].SetBigActive(false);
                m_imageObjs[i].SetNewActive(false);
                m_imageObjs[i].SetMoreActive(false);

                if (tempRealItemIndex > m_unlockedItemList.Count)
                {
                    m_imageObjs[i].SetActive(false);
                }
                else if (tempRealItemIndex == m_unlockedItemList.Count)
                {
                    m_imageObjs[i].SetMoreActive(true);
                    m_imageObjs[i].SetBitmapSprite(null, 0.7f);
                }
                else
                {
                    Item item = m_unlockedItemList[tempRealItemIndex];
                    // A tile is marked in use when any item placed in the cafe has the same
                    // ItemIndex.
                    if (itemsInCafe != null)
                    {
                        foreach (Item inUseItem in itemsInCafe)
                        {
                            if (inUseItem != null &&
                                inUseItem.ItemIndex == item.ItemIndex)
                            {
                                m_imageObjs[i].SetIsInUse(true);
                                break;
                            }
                        }
                    }
                    // Items of size 2 get the big marker.
                    m_imageObjs[i].SetBigActive(item.ItemSize == 2);
                    m_imageObjs[i].SetNewActive(item.IsNew);
                    m_imageObjs[i].SetName(item.ItemName);
                    m_imageObjs[i].SetBitmapSprite(
                        item.GetSprite,
                        ShopScene.m_itemScales[item.ItemIndex + 7] * 0.6f
                    );
                    m_imageObjs[i].SetSpritePos(Vector3.zero);

                    if (checkItemIndex == m_currentSelectedIndex)
                    {
                        if (m_selectedObj != null)
                        {
                            m_selectedObj.SetActive(true);
                        }
                        if (m_selectedUIObj != null)
                        {
                            m_selectedUIObj.SetName(item.ItemName);
                            m_selectedUIObj.SetBitmapSprite(
                                item.GetSprite,
                                ShopScene.m_itemScales[item.ItemIndex + 7]
                            );
                        }
                    }
                }
            }
        }
        if (m_selectedObj != null && m_noSelectedObj != null)
        {
            m_noSelectedObj.SetActive(!m_selectedObj.activeInHierarchy);
        }
    }

    /// <summary>
    /// Wraps one tile prefab: a frame SVG renderer on the root, a vector sprite child and a bitmap
    /// sprite child, plus name, count, in-use, big, new and more markers. Most setters skip a child
    /// node that wasn't found.
    /// </summary>
    private class ImageUIObj
    {
        /// <summary>
        /// A null root leaves every reference unset, so the null-checked setters do nothing. The
        /// marker labels are translated once here.
        /// </summary>
        public ImageUIObj(Transform root, int index)
        {
            if (root == null)
            {
                return;
            }
            m_root = root;
            m_index = index;
            Transform countBgTrans = root.FindChild("back");
            if (countBgTrans != null)
            {
                m_countBgObj = countBgTrans.gameObject;
            }
            Transform bigTrans = root.FindChild("big");
            if (bigTrans != null)
            {
                m_bigObj = bigTrans.gameObject;
                UtilityLib.ChangeText(bigTrans.FindChild("text"), Translator.Translate(Translator.WordType.EXTRA131));
            }
            Transform countTrans = root.FindChild("count");
            if (countTrans != null)
            {
                m_countMesh = countTrans.GetComponent<TextMesh>();
            }
            Transform spriteTrans = root.FindChild("spriteObj");
            if (spriteTrans != null)
            {
                m_sRend = spriteTrans.GetComponent<SVGRenderer>();
            }
            Transform spriteTrans2 = root.FindChild("spriteObj2");
            if (spriteTrans2 != null)
            {
                m_sRend2 = spriteTrans2.GetComponent<SpriteRenderer>();
            }
            Transform inUseTrans = root.FindChild("owned");
            if (inUseTrans != null)
            {
                m_isInUseObj = inUseTrans.gameObject;
                UtilityLib.ChangeText(inUseTrans.FindChild("text"),
                    Translator.Translate(Translator.WordType.EQUIP6));
            }
            Transform newTrans = root.FindChild("new");
            if (newTrans != null)
            {
                m_newObj = newTrans.gameObject;
                UtilityLib.ChangeText(newTrans.FindChild("text"), Translator.Translate(Translator.WordType.EXTRA133));
            }
            Transform moreTrans = root.FindChild("more");
            if (moreTrans != null)
            {
                m_moreObj = moreTrans.gameObject;
                Transform moreTextTrans = moreTrans.FindChild("text");
                if (moreTextTrans != null)
                {
                    m_moreTMP = moreTextTrans.GetComponent<TextMeshPro>();
                    UtilityLib.ChangeText(m_moreTMP, Translator.Translate(Translator.WordType.EXTRA186));
                }
            }
            Transform nameTrans = root.FindChild("name");
            if (nameTrans != null)
            {
                m_nameMesh = nameTrans.GetComponent<TextMeshPro>();
            }
            m_frameRend = root.GetComponent<SVGRenderer>();
            ResetAll();
        }
        /// <summary>
        /// Does nothing unless both the in-use marker and the name field exist. Otherwise it clears
        /// the vector graphic when asked and hides the in-use marker.
        /// </summary>
        public void ResetAll(bool isSpriteIncluded = true)
        {
            if (UtilityLib.CheckIfOneIsNull(m_isInUseObj, m_nameMesh))
            {
                return;
            }
            if (isSpriteIncluded && m_sRend != null)
            {
                m_sRend.vectorGraphics = null;
            }
            m_isInUseObj.SetActive(false);
        }
        public int GetIndex()
        {
            return m_index;
        }
        public void SetName(string name)
        {
            if (m_nameMesh != null)
            {
                m_nameMesh.text = name;
            }
        }
        public void SetNewActive(bool isActive)
        {
            if (m_newObj != null)
            {
                m_newObj.SetActive(isActive);
            }
        }
        public void SetMoreActive(bool isActive)
        {
            if (m_moreObj != null)
            {
                m_moreObj.SetActive(isActive);
            }
        }
        public void SetMoreText(string label)
        {
            UtilityLib.ChangeText(m_moreTMP, label);
        }
        public void SetBigActive(bool isActive)
        {
            if (m_bigObj != null)
            {
                m_bigObj.SetActive(isActive);
            }
        }
        public void SetIsInUse(bool isInUse)
        {
            if (m_isInUseObj != null)
            {
                m_isInUseObj.SetActive(isInUse);
            }
        }
        public void SetFrameSprite(SVGAsset t)
        {
            if (m_frameRend != null)
            {
                m_frameRend.vectorGraphics = t;
            }
        }
        /// <summary>
        /// m_frameRend lives on the root, so this shows or hides the whole tile.
        /// </summary>
        public void SetActive(bool isActive)
        {
            if (m_frameRend != null)
            {
                m_frameRend.gameObject.SetActive(isActive);
            }
        }
        /// <summary>
        /// The count background appears only for text longer than one character: 'x3' shows it, and
        /// an empty string hides it.
        /// </summary>
        public void SetCountText(string newText)
        {
            if (m_countBgObj != null)
            {
                m_countBgObj.SetActive(newText.Length > 1);
            }
            if (m_countMesh != null)
            {
                m_countMesh.text = newText;
            }
        }
        /// <summary>
        /// Showing the vector sprite hides and clears the bitmap child, and SetBitmapSprite does
        /// the reverse, so after either call the two don't show together.
        /// </summary>
        public void SetSprite(SVGAsset t, float scale = 0.7f)
        {
            if (m_sRend != null)
            {
                m_sRend.gameObject.SetActive(true);
                m_sRend.vectorGraphics = t;
                m_sRend.transform.localScale = Vector3.one * scale;
                if (m_sRend2 != null)
                {
                    m_sRend2.sprite = null;
                    m_sRend2.gameObject.SetActive(false);
                }
            }
        }
        public void SetBitmapSprite(Sprite s)
        {
            if (m_sRend2 != null)
            {
                m_sRend2.gameObject.SetActive(true);
                m_sRend2.sprite = s;
                if (m_sRend != null)
                {
                    m_sRend.gameObject.SetActive(false);
                }
            }
        }
        public void SetSpritePos(Vector3 pos)
        {
            if (m_sRend2 != null)
            {
                m_sRend2.transform.localPosition = pos;
            }
        }
        /// <summary>
        /// Same as the overload above, but also sets the bitmap child's uniform scale. A call with
        /// a single argument resolves to the one-argument overload, which leaves the scale
        /// unchanged.
        /// </summary>
        public void SetBitmapSprite(Sprite s, float scale = 0.7f)
        {
            if (m_sRend2 != null)
            {
                m_sRend2.gameObject.SetActive(true);
                m_sRend2.sprite = s;
                m_sRend2.transform.localScale = Vector3.one * scale;
                if (m_sRend != null)
                {
                    m_sRend.gameObject.SetActive(false);
                }
            }
        }
        public TextMeshPro GetMoreTMP
        {
            get { return m_moreTMP;  }
        }

        /// <summary>
        /// Stays -1 when the constructor got a null root.
        /// </summary>
        private int m_index = -1;
        private SVGRenderer m_sRend;
        private SpriteRenderer m_sRend2;
        private SVGRenderer m_frameRend;
        private GameObject m_isInUseObj;
        private TextMeshPro m_nameMesh;
        private GameObject m_countBgObj;
        private TextMesh m_countMesh;
        public Transform m_root;
        private GameObject m_bigObj;
        private GameObject m_newObj;
        private GameObject m_moreObj;
        private TextMeshPro m_moreTMP;
    }
    /// <summary>
    /// Child scene for the unequip confirmation. Its parameters are, in order: the popup transform,
    /// the callback, the tile index (below 7 for a coffee, otherwise list position + 7) and the
    /// unlocked item list. It reuses the popup node from the inventory prefab, shows it while open
    /// and hides it when either button is pressed.
    /// </summary>
    private class InventoryConfirmUnequipScene : Scene
    {
        public delegate void OnUnequipDeleg();

        protected override void _InitializeScene(params object[] param)
        {
            // Any other parameter count leaves m_root and m_deleg null, so _HasInitializeScene
            // reports failure.
            if (param.Length != 4)
            {
                return;
            }
            m_root = (Transform)param[0];
            m_deleg = (OnUnequipDeleg)param[1];
            int index = (int)param[2];

            if (m_root == null)
            {
                return;
            }
            UtilityLib.ChangeText(m_root.FindChild("popup/text"),
                Translator.Translate(Translator.WordType.UNEQUIP));
            UtilityLib.ChangeText(m_root.FindChild("cancel button/text"),
                Translator.Translate(Translator.WordType.CANCEL));
            UtilityLib.ChangeText(m_root.FindChild("cancel button/text/text"),
                Translator.Translate(Translator.WordType.CANCEL));
            UtilityLib.ChangeText(m_root.FindChild("unequip button/text"),
                Translator.Translate(Translator.WordType.UNEQUIP));
            UtilityLib.ChangeText(m_root.FindChild("unequip button/text/text"),
                Translator.Translate(Translator.WordType.UNEQUIP));

            Transform spriteTrans = m_root.FindChild("spriteObj");
            SVGRenderer sRend = spriteTrans.GetComponent<SVGRenderer>();
            sRend.gameObject.SetActive(true);
            Transform spriteTrans2 = m_root.FindChild("spriteObj2");
            SpriteRenderer sRend2 = spriteTrans2.GetComponent<SpriteRenderer>();
            sRend2.gameObject.SetActive(false);

            OnUnequipDeleg deleg = m_deleg;
            // Items switch to the bitmap child, scaled to 0.75 of their shop scale. Newlines in
            // the item name become spaces so the name fits the one-line question.
            if (index < 7)
            {
                Coffee coffee = GameManager.Instance.GetCafe.CoffeeList[index];
                m_itemName = coffee.CoffeeName;
                sRend2.sprite = coffee.GetSprite;
            }
            else
            {
                List<Item> unlockedItemList = ((List<Item>)param[3]);
                Item item = unlockedItemList[index - 7];
                m_itemName = item.ItemName.Replace("\n", " ");
                sRend.gameObject.SetActive(false);
                sRend2.gameObject.SetActive(true);
                sRend2.sprite = item.GetSprite;
                sRend2.transform.localScale = Vector3.one * ShopScene.m_itemScales[item.ItemIndex + 7] * 0.75f;
            }
            m_deleg = deleg;

            m_root.gameObject.SetActive(true);
            Transform bgTrans = m_root.FindChild("bg");
            UtilityLib.SetLossyScale(bgTrans, new Vector3(Screen.width, Screen.height, 1));

            Transform popupLabelTrans = m_root.FindChild("popup/label");
            if (popupLabelTrans != null)
            {
                m_labelMesh = popupLabelTrans.GetComponent<TextMeshPro>();
                m_labelMesh.text = Translator.Translate(Translator.WordType.UNEQUIP) + " " + m_itemName + "?";
            }

            Transform closeTrans = m_root.FindChild("cancel button");
            if (closeTrans != null)
            {
                // Cancel reuses the back-button handler, which hides the popup and exits this
                // child scene without calling the callback.
                UIButton closeButton = UILib.AddDefaultButton(closeTrans, OnDeviceBackButtonPress);
                closeButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));
                Transform closeTextTrans = closeTrans.FindChild("text");
                MeshRenderer closeTextMesh = closeTextTrans.GetComponent<MeshRenderer>();
                // Hovering moves the label down and hides its mesh renderer; hover-off restores
                // both. The unequip button below works the same way.
                closeButton.HoverOffDeleg = () =>
                {
                    closeTextTrans.localPosition = new Vector3(0, 5, 0);
                    closeTextMesh.enabled = true;
                };
                closeButton.HoverOverDeleg = () =>
                {
                    closeTextTrans.localPosition = new Vector3(0, -3.48f, 0);
                    closeTextMesh.enabled = false;
                };
            }

            Transform unequipTrans = m_root.FindChild("unequip button");
            if (unequipTrans != null)
            {
                UIButton unequipButton = UILib.AddDefaultButton(unequipTrans, _OnConfirmButtonPress);
                unequipButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress));
                Transform unequipTextTrans = unequipTrans.FindChild("text");
                MeshRenderer unequipTextMesh = unequipTextTrans.GetComponent<MeshRenderer>();
                unequipButton.HoverOffDeleg = () =>
                {
                    unequipTextTrans.localPosition = new Vector3(0, 5, 0);
                    unequipTextMesh.enabled = true;
                };
                unequipButton.HoverOverDeleg = () =>
                {
                    unequipTextTrans.localPosition = new Vector3(0, -3.48f, 0);
                    unequipTextMesh.enabled = false;
                };
            }
        }

        /// <summary>
        /// Hides the reused popup node before leaving, so the inventory underneath shows again.
        /// </summary>
        public override void OnDeviceBackButtonPress()
        {
            m_root.gameObject.SetActive(false);

            if (SceneManager.Instance != null)
            {
                SceneManager.Instance.ExitCurrentScene();
            }
        }
        protected override bool _HasInitializeScene()
        {
            if (UtilityLib.CheckIfOneIsNull(m_root, m_deleg))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// The callback removes the item before the scene exits, and the save runs after the
        /// removal.
        /// </summary>
        private void _OnConfirmButtonPress()
        {
            if (m_deleg != null)
            {
                m_deleg();
            }
            m_root.gameObject.SetActive(false);
            if (SceneManager.Instance != null)
            {
                SceneManager.Instance.ExitCurrentScene();
            }
            if (DataManager.Instance != null)
            {
                DataManager.Instance.SaveToDevice();
            }
        }

        private Transform m_root;
        private OnUnequipDeleg m_deleg;
        private TextMeshPro m_labelMesh;
        private string m_itemName = string.Empty;
    }

    #region TOP MENU VARIABLES
    private GameObject  m_firstPageObj;
    private UIButton    m_coffeeButton;
    private UIButton    m_decorButton;
    private UIButton    m_themeButton;
    private Transform   m_coffeeButtonTrans;
    private Transform    m_decorButtonTrans;
    private Transform   m_themeButtonTrans;
    private Transform   m_coffeeIconTrans;
    private Transform    m_decorIconTrans;
    private Transform   m_themeIconTrans;
    private SVGRenderer m_coffeeRend;
    private SVGRenderer m_decorRend;
    private SVGRenderer m_themeRend;
    #endregion TOP MENU VARIABLES
    private Transform m_tabRoot;
    private GameObject m_filterRoot;
    private TextMeshPro m_filterNewText;
    private TextMeshPro m_filterCoinText;
    private TextMeshPro m_filterGemText;
    private TextMeshPro m_filterAllText;
    private GameObject m_filterNewObj;
    private GameObject m_filterCoinObj;
    private GameObject m_filterGemObj;
    private GameObject m_filterAllObj;
    /// <summary>
    /// Current black-screen tutorial highlight. It is finished before a new one is created and when
    /// the scene is disposed.
    /// </summary>
    private AnimationBehavior m_blackScreenAnim;
    private SVGAsset        m_embossedButtonSVG;
    private GameObject  m_rootObj;
    /// <summary>
    /// Item pages run from 1 to MAX_PAGES, with page 0 the coffee page; theme pages run from 0 to
    /// MAX_PAGES - 1.
    /// </summary>
    private int         m_currentPageIndex = 0;
    /// <summary>
    /// Global index of the selected tile: page * 9 + slot for coffee and items, page * 4 + slot for
    /// themes. It is -1 when nothing is selected, and a second press on the selected tile acts on
    /// it.
    /// </summary>
    private int         m_currentSelectedIndex = -1;
    /// <summary>
    /// ItemIndex of the cafe item waiting for the unequip confirmation, or -1 when there is none.
    /// </summary>
    private int         m_toUnEquipIndex = -1;
    private TextMesh    m_pageTextMesh;
    private TextMesh    m_coinTextMesh;
    private TextMesh    m_gemTextMesh;
    /// <summary>
    /// Holds m_itemMaxPages or m_themeMaxPages depending on the open tab. The page handlers, the
    /// scroller and the page label all read it.
    /// </summary>
    private int         MAX_PAGES = 15; // this will be changed depending on the item count.
    /// <summary>
    /// Tint of an unselected tab icon, read from the coffee tab's icon at startup.
    /// </summary>
    private Color       m_unselectedTabColor = Color.white;


    private ImageUIObj[] m_imageObjs;
    /// <summary>
    /// Unlocked items after filtering and sorting. It is rebuilt on every filter change and passed
    /// to the unequip popup.
    /// </summary>
    private List<Item>    m_unlockedItemList;

    private GameObject m_popupObj;
    private GameObject m_bgObj;
    private GameObject m_salesNotifObj;
    private GameObject m_notesNotifObj;
    private ImageUIObj m_selectedUIObj;
    private GameObject m_selectedObj;
    private GameObject m_noSelectedObj;
    private UIScrollerButton m_scrollButton;

    /// <summary>
    /// World positions of the arrows, captured at startup so the tutorial finger can be placed on
    /// them.
    /// </summary>
    private Vector3 m_leftWorldPos = Vector3.zero;
    private Vector3 m_rightWorldPos = Vector3.zero;

    private Transform m_leftButtonTrans;
    private Transform m_rightButtonTrans;
    private Transform m_scrollBGTrans;
    private Transform m_imageObjRoot;
    private Transform m_themeObjRoot;
    private int m_itemMaxPages;
    private int m_themeMaxPages;
    /// <summary>
    /// Bought theme ids in ascending order, indexed by a theme slot's global index.
    /// </summary>
    private int[] m_unlockedThemeList;
    private ShopScene.TabTypes m_currTab;

    private ThemeScene.ThemeUIObj[] m_themeObjs;
    /// <summary>
    /// Screen x where the current drag started; 0 means no drag is being tracked.
    /// </summary>
    private float m_startSwipePos;

    // tutorials
    private AnimationBehavior           m_leftAnimation;
    /// <summary>
    /// Tutorial finger animations. After each call, _CheckForAnimationChange keeps at most one of
    /// left, right and select alive.
    /// </summary>
    private AnimationBehavior           m_rightAnimation;
    private AnimationBehavior           m_selectAnimation;
    /// <summary>
    /// Tiles per coffee or item page. On page 0 the first seven tile indices are coffees, and items
    /// start at index 9.
    /// </summary>
    private const int MAX_ITEMS_PER_PAGE = 9;
    /// <summary>
    /// Cached renderer of the shared tutorial finger.
    /// </summary>
    private SVGRenderer                 m_tutSVGrend;
}
