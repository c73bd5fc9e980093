/*
 * Builds a screen that lists pending cafe sales as scrolling cards and lets the player collect the
 * stored sales totals, either once or doubled after a rewarded video. _InitializeScene turns the
 * cafe's sales-list areas into SaleData entries and clones one prefab panel per entry. It reads
 * the coin and gem totals from stored counters and wires every button through hover and press
 * delegates. The double button runs _TryShowVideoReward. When a finished video is seen through
 * OnFocusScene, the success pop-up appears, and its confirm calls _CollectSales(true). Both
 * collect paths end in _CollectSales, which moves the totals into the wallet, clears the sales
 * list, saves and exits the scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PRIRORA;
using PRIRORA.UI;
using PRIRORA.Ads;
using PRIRORA.Security;

/// <summary>
/// A Scene whose static Instance is set during initialization, so outside code can reach the live
/// sales screen through the public OnFocusScene.
/// </summary>
public class SalesScene : Scene
{
    /// <summary>
    /// Root of the loaded SalesRoot prefab. _HasInitializeScene reports the scene as ready only
    /// once this is non-null.
    /// </summary>
    private GameObject m_rootObj = null;

    /// <summary>
    /// The scroller and its button are built only when at least one sale exists and stay null
    /// otherwise, so every later use checks them for null first.
    /// </summary>
    private UIScroller m_scroller = null;
    private UIScrollerButton m_scrollButton = null;

    private TMPro.TextMeshPro m_coinTextMesh = null;
    private TMPro.TextMeshPro m_gemTextMesh = null;

    /// <summary>
    /// One entry per qualifying area, in the order the cafe's sales list holds them. Each entry
    /// becomes one card, and index i of this list fills card i.
    /// </summary>
    private List<SaleData> m_saleList = null;

    /// <summary>
    /// Set to the number of cards built and left at 0 when there are none. _UpdateScene runs
    /// scrolling only when this is 6 or more.
    /// </summary>
    private int m_listCount = 0;

    /// <summary>
    /// The collect button. _CollectSales hides it, and it is centred at x = 0 when there is no
    /// internet.
    /// </summary>
    private Transform m_collectTrans = null;

    /// <summary>
    /// Icon of the single-currency layout. It shows the coin or the gem depending on which total is
    /// larger.
    /// </summary>
    private SVGImporter.SVGRenderer m_singleOnlyRend = null;

    /// <summary>
    /// Each label pair shows the same text, and the second is a child named "text" under the first.
    /// The hover delegates move and hide only the first of each pair.
    /// </summary>
    private TMPro.TextMeshPro m_singleOnlyTMP = null;
    private TMPro.TextMeshPro m_singleOnlyTMP2 = null;
    private TMPro.TextMeshPro m_coinsTMP = null;
    private TMPro.TextMeshPro m_coinsTMP2 = null;
    private TMPro.TextMeshPro m_gemsTMP = null;
    private TMPro.TextMeshPro m_gemsTMP2 = null;

    /// <summary>
    /// The double-loot button, which starts the rewarded-video flow. It is hidden when there is no
    /// internet and after collecting.
    /// </summary>
    private Transform m_doubleTrans = null;
    private TMPro.TextMeshPro m_doubleTMP = null;
    private TMPro.TextMeshPro m_doubleTMP2 = null;

    /// <summary>
    /// These three buttons are disabled whenever a pop-up opens and enabled again when it closes.
    /// Those paths use them directly, so the prefab must contain the back, collect and double
    /// buttons.
    /// </summary>
    private UIButton m_collectBtn = null;
    private UIButton m_doubleBtn = null;
    private UIButton m_backBtn = null;

    /// <summary>
    /// Read from the stored SalesCoins and SalesGems counters, not summed from the cards.
    /// _CollectSales(true) doubles them in place before they are paid out.
    /// </summary>
    private int m_totalCoins = 0;
    private int m_totalGems = 0;

    /* ad pop up reward section */
    private Transform m_popUpTrans = null;
    /// <summary>
    /// The pop-up panel shown when no rewarded video can be played. Its confirm button only closes
    /// the pop-up.
    /// </summary>
    private Transform m_failTrans = null;
    private TMPro.TextMeshPro m_failTitleTMP = null;
    private TMPro.TextMeshPro m_failButtonTMP = null;
    private TMPro.TextMeshPro m_failButtonTMP2 = null;

    /// <summary>
    /// The pop-up panel shown after a finished video. Its amounts are the doubled totals, filled in
    /// once at initialization.
    /// </summary>
    private Transform m_successTrans = null;
    private TMPro.TextMeshPro m_successTextTMP1 = null;
    private TMPro.TextMeshPro m_successTextTMP2 = null;
    private TMPro.TextMeshPro m_successCoinTMP = null;
    private TMPro.TextMeshPro m_successGemTMP = null;
    private TMPro.TextMeshPro m_successButtonTMP = null;
    private TMPro.TextMeshPro m_successButtonTMP2 = null;

    /// <summary>
    /// The scroll root and the two clip meshes are hidden while a pop-up is showing and shown again
    /// when it closes or a doubled collect begins.
    /// </summary>
    private Transform m_scrollRoot = null;
    private Transform m_clipTop = null;
    private Transform m_clipBot = null;

    /* instances */
    private static SalesScene m_instance = null;
    /// <summary>
    /// Returns the SalesScene whose initializer ran most recently. It is null before the first one,
    /// and nothing in this class clears it afterwards.
    /// </summary>
    public static SalesScene Instance
    {
        get
        {
            return m_instance;
        }
    }

    /* variables */
    private int m_oldCoins = -1;
    /// <summary>
    /// -1 can never equal a clamped wallet value, which is always at least 0. This guarantees the
    /// first _UpdateCounts call sees a change and writes the label text.
    /// </summary>
    private int m_oldGems = -1;

    /* constructor */
    public SalesScene() { }

    /* initializer */
    protected override void _InitializeScene(params object[] param)
    {
        // The list is recreated on every initialization, so cards never carry over from an earlier
        // visit. The senpai animations turned off here are turned back on only by the back button
        // path.
        m_saleList = new List<SaleData>();
        m_instance = this;
        GameScene.Instance.SetSenpaiAnimations(false);
        SoundManager.Instance.PlaySFX(SoundManager.SfxID.SaleCheck);

        // An area qualifies only when it holds an item and a non-zero coin or gem amount. Coins
        // take priority: an area with 5 coins and 2 gems becomes one coin card showing 5, and its
        // gems get no card.
        if (GameManager.Instance.GetCafe.SalesListArea != null)
        {
            foreach (Area a in GameManager.Instance.GetCafe.SalesListArea)
            {
                if ((a.CoinsInArea != 0 && a.ItemInArea != null) ||
                    (a.GemsInArea != 0 && a.ItemInArea != null))
                {
                    if (a.CoinsInArea != 0)
                        m_saleList.Add(new SaleData(a.CharacterIndexInArea, a.ItemInArea.ItemIndex, a.CoinsInArea, true));

                    else if (a.GemsInArea != 0)
                        m_saleList.Add(new SaleData(a.CharacterIndexInArea, a.ItemInArea.ItemIndex, a.GemsInArea, false));
                }
            }
        }

        // Stored values are clamped into range. For example, a stored -3 becomes 0, and anything
        // above GameParam.MAX_COINS becomes that maximum. The gem total follows the same rule with
        // MAX_GEMS.
        m_totalCoins = Mathf.Clamp((SecureInt)DataManager.Instance.Get(DataManager.DataID.SalesCoins), 0, GameParam.MAX_COINS);
        m_totalGems = Mathf.Clamp((SecureInt)DataManager.Instance.Get(DataManager.DataID.SalesGems), 0, GameParam.MAX_GEMS);

        // Local copy of the card count, used to size the panel array and decide whether any cards
        // are built.
        int listCount = m_saleList.Count;

        m_rootObj = ResourceLoader.GetResource(PrefabID.SalesRoot, false);
        // The buy button's nested "text/text" label gets the same translated string as its parent
        // label.
        UtilityLib.ChangeText(m_rootObj.transform.FindChild("UPPER_CENTER/text"), Translator.Translate(Translator.WordType.ETC1));
        UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/buy button/text"), Translator.Translate(Translator.WordType.ETC2));
        UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/buy button/text/text"), Translator.Translate(Translator.WordType.ETC2));

        Transform bgTrans = m_rootObj.transform.FindChild("bg");
        // Scales the background so its world size equals the screen's width and height in pixels.
        UtilityLib.SetLossyScale(bgTrans, new Vector3(Screen.width, Screen.height, 1f));

        UILib.AutoPositionOnScreen(m_rootObj);

        /* pop up window */
        m_popUpTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/adPop");
        // The pop-up and every part inside it are optional. Each lookup is null-checked, and a
        // missing part just leaves its field null.
        if (m_popUpTrans != null)
        {
            /* bg */
            Transform bg = m_popUpTrans.FindChild("bg");
            if (bg != null)
            {
                // The pop-up background is moved to the world origin, then scaled to the screen
                // size like the main background.
                bg.transform.position = Vector3.zero;
            }
            UtilityLib.SetLossyScale(bg, new Vector3(Screen.width, Screen.height, 1f));

            /* fail section */
            m_failTrans = m_popUpTrans.FindChild("fail");
            if (m_failTrans != null)
            {
                Transform popUpTitle = m_failTrans.FindChild("title");
                if (popUpTitle != null)
                {
                    m_failTitleTMP = popUpTitle.GetComponent<TMPro.TextMeshPro>();
                    UtilityLib.ChangeText(m_failTitleTMP, Translator.Translate(Translator.WordType.EXTRA177));
                }

                Transform popUpText = m_failTrans.FindChild("textTMP");
                if (popUpText != null)
                {
                    UtilityLib.ChangeText(popUpText, Translator.Translate(Translator.WordType.EXTRA178) + "\n" + Translator.Translate(Translator.WordType.EXTRA179));
                }

                Transform failConfirm = m_failTrans.FindChild("confirm");
                if (failConfirm != null)
                {
                    // Cancel closes the fail pop-up and restores exactly what _ShowNoAdResult hid:
                    // the card list, both clips and the three buttons. Nothing is collected.
                    UIButton failBtn = UILib.AddDefaultButton(failConfirm, delegate ()
                    {
                        UtilityLib.SafeSetActive(m_popUpTrans, false);
                        UtilityLib.SafeSetActive(m_scrollRoot, true);
                        UtilityLib.SafeSetActive(m_clipTop, true);
                        UtilityLib.SafeSetActive(m_clipBot, true);

                        m_backBtn.IsEnabled = true;
                        m_collectBtn.IsEnabled = true;
                        m_doubleBtn.IsEnabled = true;
                    }, true);

                    // On press, the button swaps to the red pressed sprite. The label hover
                    // offsets below match that pressed look.
                    failBtn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedLongButtonPress));

                    Transform failText = failConfirm.FindChild("text");
                    m_failButtonTMP = failText.GetComponent<TMPro.TextMeshPro>();
                    UtilityLib.ChangeText(m_failButtonTMP, Translator.Translate(Translator.WordType.CANCEL));

                    Transform failText2= failText.FindChild("text");
                    if (failText2 != null)
                    {
                        m_failButtonTMP2 = failText2.GetComponent<TMPro.TextMeshPro>();
                        UtilityLib.ChangeText(m_failButtonTMP2, Translator.Translate(Translator.WordType.CANCEL));
                    }

                    // When not hovered, the label sits at y = 13 and is visible. HoverOverDeleg
                    // moves it to y = 8 and hides it. Every button in this scene follows this
                    // pattern, with its own x position.
                    failBtn.HoverOffDeleg = delegate ()
                    {
                        if (m_failButtonTMP != null)
                        {
                            m_failButtonTMP.transform.localPosition = new Vector3(0f, 13f, 0f);
                            m_failButtonTMP.enabled = true;
                        }
                    };

                    failBtn.HoverOverDeleg = delegate ()
                    {
                        if (m_failButtonTMP != null)
                        {
                            m_failButtonTMP.transform.localPosition = new Vector3(0f, 8f, 0f);
                            m_failButtonTMP.enabled = false;
                        }
                    };
                }
            }

            /* successful section */
            m_successTrans = m_popUpTrans.FindChild("success");
            if (m_successTrans != null)
            {
                Transform popUpTitle = m_successTrans.FindChild("title");
                if (popUpTitle != null)
                {
                    UtilityLib.ChangeText(popUpTitle, Translator.Translate(Translator.WordType.EXTRA180));
                }

                Transform textTMP1 = m_successTrans.FindChild("textTMP1");
                if (textTMP1 != null)
                {
                    m_successTextTMP1 = textTMP1.GetComponent<TMPro.TextMeshPro>();
                    UtilityLib.ChangeText(m_successTextTMP1, Translator.Translate(Translator.WordType.EXTRA181));
                }

                Transform textTMP2 = m_successTrans.FindChild("textTMP2");
                if (textTMP2 != null)
                {
                    m_successTextTMP2 = textTMP2.GetComponent<TMPro.TextMeshPro>();
                    UtilityLib.ChangeText(m_successTextTMP2, Translator.Translate(Translator.WordType.EXTRA182));
                }

                Transform successCoinTrans = m_successTrans.FindChild("comboCurrency/coinText");
                if (successCoinTrans != null)
                {
                    m_successCoinTMP = successCoinTrans.GetComponent<TMPro.TextMeshPro>();
                    // Shows twice the clamped total as it was at initialization. For example, 120
                    // stored coins show "240". This matches what _CollectSales(true) pays, because
                    // it doubles the same field.
                    UtilityLib.ChangeText(m_successCoinTMP, (m_totalCoins * 2).ToString());
                }

                Transform successGemTrans = m_successTrans.FindChild("comboCurrency/gemText");
                if (successGemTrans != null)
                {
                    m_successGemTMP = successGemTrans.GetComponent<TMPro.TextMeshPro>();
                    UtilityLib.ChangeText(m_successGemTMP, (m_totalGems * 2).ToString());
                }

                Transform successConfirm = m_successTrans.FindChild("confirm");
                if (successConfirm != null)
                {
                    // Confirming the success pop-up collects the doubled totals and leaves the
                    // scene.
                    UIButton successBtn = UILib.AddDefaultButton(successConfirm, delegate ()
                    {
                        _CollectSales(true);
                    }, true);

                    successBtn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedLongButtonPress));

                    Transform successText = successConfirm.FindChild("text");
                    m_successButtonTMP = successText.GetComponent<TMPro.TextMeshPro>();
                    UtilityLib.ChangeText(m_successButtonTMP, Translator.Translate(Translator.WordType.EXTRA183));

                    Transform successText2 = successText.FindChild("text");
                    if (successText2 != null)
                    {
                        m_successButtonTMP2 = successText2.GetComponent<TMPro.TextMeshPro>();
                        UtilityLib.ChangeText(m_successButtonTMP2, Translator.Translate(Translator.WordType.EXTRA183));
                    }

                    successBtn.HoverOffDeleg = delegate ()
                    {
                        if (m_successButtonTMP != null)
                        {
                            m_successButtonTMP.transform.localPosition = new Vector3(0f, 13f, 0f);
                            m_successButtonTMP.enabled = true;
                        }
                    };

                    successBtn.HoverOverDeleg = delegate ()
                    {
                        if (m_successButtonTMP != null)
                        {
                            m_successButtonTMP.transform.localPosition = new Vector3(0f, 8f, 0f);
                            m_successButtonTMP.enabled = false;
                        }
                    };
                }
            }
        }

        Transform topTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/top clip");
        if (topTrans != null)
        {
            m_clipTop = topTrans;
            MeshRenderer mesh = topTrans.GetComponent<MeshRenderer>();
            mesh.sortingLayerName = "Default";
            // Both clip meshes go on the Default sorting layer at order 355 and are forced active,
            // whatever state the prefab saved them in.
            mesh.sortingOrder = 355;
            topTrans.gameObject.SetActive(true);
        }
        Transform lowerTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/bottom clip");
        if (lowerTrans != null)
        {
            m_clipBot = lowerTrans;
            MeshRenderer mesh = lowerTrans.GetComponent<MeshRenderer>();
            mesh.sortingLayerName = "Default";
            mesh.sortingOrder = 355;
            lowerTrans.gameObject.SetActive(true);
        }

        /* initialize cards */
        Transform iter = m_rootObj.transform.FindChild("MIDDLE_CENTER/Scroll Root");
        // Stored even when null, because the pop-up paths toggle it through SafeSetActive.
        m_scrollRoot = iter;
        Transform iterTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/scroller");
        if (iter != null)
        {
            // With no sales, the scroll root and scroller are hidden and no scroller is created.
            // m_listCount then stays 0.
            if (listCount > 0)
            {
                // Slot 0 is the panel already in the prefab. Every other slot is a clone of it
                // made later in the loop, after slot 0 is filled, so each clone starts with card
                // 0's content until its own lookups overwrite it.
                Transform[] childTrans = new Transform[listCount];
                childTrans[0] = iter.FindChild("panel");

                // SaleData.charIndex indexes the character manager's list, and itemIndex indexes
                // the cafe's item list. Both are used without a range check.
                List<Character> charList = CharacterManager.Instance.CharacterList;
                List<Item> itemList = GameManager.Instance.GetCafe.ItemList;

                for (int i = 0; i < listCount; i++)
                {
                    if (i == 0)
                    {
                        Transform nameTrans = childTrans[i].FindChild("nameTMP");
                        if (nameTrans != null)
                        {
                            // Hyphens in the character name become line breaks, so a name like
                            // "A-B" shows on two lines.
                            UtilityLib.ChangeText(nameTrans, charList[m_saleList[i].charIndex].CharacterName.Replace("-", "\n"));
                        }

                        Transform costTrans = childTrans[i].FindChild("costTMP");
                        if (costTrans != null)
                        {
                            // SaleData.coins holds the amount for either currency. For gem cards
                            // it is the gem count, and the icon set next tells which one it is.
                            UtilityLib.ChangeText(costTrans, m_saleList[i].coins.ToString());
                        }

                        Transform iconTrans = childTrans[i].FindChild("icon");
                        if (iconTrans != null)
                        {
                            SVGImporter.SVGRenderer iconRend = iconTrans.GetComponent<SVGImporter.SVGRenderer>();
                            if (m_saleList[i].isCoins)
                            {
                                iconRend.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.IconCoin);
                            }
                            else
                            {
                                iconRend.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.IconGem);
                            }
                        }

                        Transform headTrans = childTrans[i].FindChild("head");
                        if (headTrans != null)
                        {
                            SVGImporter.SVGRenderer headRend = headTrans.GetComponent<SVGImporter.SVGRenderer>();
                            headRend.vectorGraphics = charList[m_saleList[i].charIndex].GetCharacterFaceSVG();

                            // The face is drawn in full colour for a senpai already seen and
                            // greyed out otherwise.
                            if (DataManager.Instance.IsSenpaiSeen(m_saleList[i].charIndex))
                            {
                                headRend.color = Color.white;
                            }
                            else
                            {
                                headRend.color = Color.grey;
                            }
                        }

                        /* item handling */
                        Transform itemTrans = childTrans[i].FindChild("item");
                        // When an "item2" child exists, it replaces "item". Its scale is
                        // ShopScene.m_itemScales at itemIndex + 7, halved. For example, itemIndex
                        // 2 reads entry 9 and multiplies it by 0.5.
                        Transform item2Trans = childTrans[i].FindChild("item2");
                        if (item2Trans != null)
                        {
                            itemTrans.gameObject.SetActive(false);
                            item2Trans.gameObject.SetActive(true);

                            item2Trans.localScale = ShopScene.m_itemScales[m_saleList[i].itemIndex + 7] * 0.5f * Vector3.one;
                            SpriteRenderer rend = item2Trans.GetComponent<SpriteRenderer>();
                            rend.sprite = itemList[m_saleList[i].itemIndex].GetSprite;
                        }
                    }
                    else
                    {
                        // Setting the parent through Transform.parent keeps the clone's world
                        // transform. Because of this, its local scale is copied back from the
                        // original panel afterwards.
                        childTrans[i] = (GameObject.Instantiate(childTrans[0].gameObject) as GameObject).transform;
                        childTrans[i].parent = childTrans[0].parent;
                        childTrans[i].localScale = childTrans[0].localScale;

                        Transform nameTrans = childTrans[i].FindChild("nameTMP");
                        if (nameTrans != null)
                        {
                            UtilityLib.ChangeText(nameTrans, charList[m_saleList[i].charIndex].CharacterName.Replace("-", "\n"));
                        }

                        Transform costTrans = childTrans[i].FindChild("costTMP");
                        if (costTrans != null)
                        {
                            UtilityLib.ChangeText(costTrans, m_saleList[i].coins.ToString());
                        }


                        Transform iconTrans = childTrans[i].FindChild("icon");
                        if (iconTrans != null)
                        {
                            SVGImporter.SVGRenderer iconRend = iconTrans.GetComponent<SVGImporter.SVGRenderer>();
                            if (m_saleList[i].isCoins)
                            {
                                iconRend.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.IconCoin);
                            }
                            else
                            {
                                iconRend.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.IconGem);
                            }
                        }

                        Transform headTrans = childTrans[i].FindChild("head");
                        if (headTrans != null)
                        {
                            SVGImporter.SVGRenderer headRend = headTrans.GetComponent<SVGImporter.SVGRenderer>();
                            headRend.vectorGraphics = charList[m_saleList[i].charIndex].GetCharacterFaceSVG();

                            if (DataManager.Instance.IsSenpaiSeen(m_saleList[i].charIndex))
                            {
                                headRend.color = Color.white;
                            }
                            else
                            {
                                headRend.color = Color.grey;
                            }
                        }

                        /* item handling */
                        Transform itemTrans = childTrans[i].FindChild("item");
                        Transform item2Trans = childTrans[i].FindChild("item2");
                        if (item2Trans != null)
                        {
                            itemTrans.gameObject.SetActive(false);
                            item2Trans.gameObject.SetActive(true);

                            item2Trans.localScale = ShopScene.m_itemScales[m_saleList[i].itemIndex + 7] * 0.5f * Vector3.one;
                            SpriteRenderer rend = item2Trans.GetComponent<SpriteRenderer>();
                            rend.sprite = itemList[m_saleList[i].itemIndex].GetSprite;
                        }
                    }

                    // Odd-indexed cards (the second, fourth and so on) get the SalesPanelFrame
                    // background. Even-indexed cards keep the prefab's background, which
                    // alternates the look down the list.
                    if ((i % 2) == 1)
                    {
                        Transform bgTrans2 = childTrans[i].FindChild("bg");
                        SVGImporter.SVGRenderer bgRend = bgTrans2.GetComponent<SVGImporter.SVGRenderer>();
                        bgRend.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.SalesPanelFrame);
                    }
                }

                // The scroller receives the cards in the same order as m_saleList.
                m_scroller = new UIScroller(iter, childTrans, UIScroller.ScrollTypes.TOP_TO_BOTTOM);

                // With ads off, the scroller's first child is raised by 150 - 82 = 68 units.
                if (!GameParam.IsAdsOn)
                {
                    Vector3 pos = iterTrans.GetChild(0).localPosition;
                    pos.y += 150f - 82f;
                    iterTrans.GetChild(0).localPosition = pos;
                }

                // The scroll button is given a vertical value of -412.2 times the screen aspect's
                // y scale.
                m_scrollButton = new UIScrollerButton(iterTrans, 0f, -412.2f * Main.Instance.AspectScale.y, m_scroller);
                m_listCount = childTrans.Length;
            }
            else
            {
                iter.gameObject.SetActive(false);
                iterTrans.gameObject.SetActive(false);
            }
        }

        Transform trans = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
        if (trans != null)
        {
            // Both the on-screen back button and the device back key run _OnBackButtonPress.
            UIButton btn = UILib.AddDefaultButton(trans, _OnBackButtonPress);
            m_backBtn = btn;
            btn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BackButtonPress));
        }

        m_collectTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/collectButton");
        if (m_collectTrans != null)
        {
            // The plain collect pays the totals once. The double path pays them through the same
            // method with isDouble set.
            UIButton btn = UILib.AddDefaultButton(m_collectTrans, delegate () { _CollectSales(false); });
            m_collectBtn = btn;
            btn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueLongButtonPress));

            Transform singleOnly = m_collectTrans.FindChild("singleCurrencyOnly");
            Transform comboTrans = m_collectTrans.FindChild("comboCurrency");

            // If either total is zero, the single-currency layout shows whichever total is larger,
            // with its icon. A tie can only be 0 and 0, which falls to the gem side and shows "0"
            // with a gem icon. For example, 50 coins and 0 gems show "50" with a coin.
            if ((m_totalCoins == 0) || (m_totalGems == 0))
            {
                if (singleOnly != null)
                {
                    UtilityLib.SafeSetActive(singleOnly, true);
                    UtilityLib.SafeSetActive(comboTrans, false);

                    Transform singleText = singleOnly.FindChild("singleText");
                    if (singleText != null)
                    {
                        m_singleOnlyTMP = singleText.GetComponent<TMPro.TextMeshPro>();

                        if (m_totalCoins > m_totalGems)
                        {
                            UtilityLib.ChangeText(m_singleOnlyTMP, m_totalCoins.ToString());
                        }
                        else
                        {
                            UtilityLib.ChangeText(m_singleOnlyTMP, m_totalGems.ToString());
                        }

                        Transform compareText = singleText.FindChild("text");
                        if (compareText != null)
                        {
                            m_singleOnlyTMP2 = compareText.GetComponent<TMPro.TextMeshPro>();
                            UtilityLib.ChangeText(m_singleOnlyTMP2, m_singleOnlyTMP.text);
                        }
                    }

                    Transform iconTrans = singleOnly.FindChild("icon");
                    if (iconTrans != null)
                    {
                        m_singleOnlyRend = iconTrans.GetComponent<SVGImporter.SVGRenderer>();
                        if (m_totalCoins > m_totalGems)
                        {
                            m_singleOnlyRend.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.IconCoin);
                        }
                        else
                        {
                            m_singleOnlyRend.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.IconGem);
                        }
                    }
                }
            }
            else
            {
                // The combo layout shows both totals side by side, with coins at x = -45 and gems
                // at x = 115 in the hover delegates below.
                if (comboTrans != null)
                {
                    UtilityLib.SafeSetActive(comboTrans, true);
                    UtilityLib.SafeSetActive(singleOnly, false);

                    Transform coinText = comboTrans.FindChild("coinText");
                    if (coinText != null)
                    {
                        m_coinsTMP = coinText.GetComponent<TMPro.TextMeshPro>();
                        UtilityLib.ChangeText(m_coinsTMP, m_totalCoins.ToString());

                        Transform compareText = coinText.FindChild("text");
                        if (compareText != null)
                        {
                            m_coinsTMP2 = compareText.GetComponent<TMPro.TextMeshPro>();
                            UtilityLib.ChangeText(m_coinsTMP2, m_totalCoins.ToString());
                        }
                    }

                    Transform gemText = comboTrans.FindChild("gemText");
                    if (gemText != null)
                    {
                        m_gemsTMP = gemText.GetComponent<TMPro.TextMeshPro>();
                        UtilityLib.ChangeText(m_gemsTMP, m_totalGems.ToString());

                        Transform compareText = gemText.FindChild("text");
                        if (compareText != null)
                        {
                            m_gemsTMP2 = compareText.GetComponent<TMPro.TextMeshPro>();
                            UtilityLib.ChangeText(m_gemsTMP2, m_totalGems.ToString());
                        }
                    }
                }
            }

            // The delegates touch only the labels that were found. The unused layout's fields stay
            // null and are skipped, so one pair of delegates serves both layouts.
            btn.HoverOffDeleg = delegate()
            {
                if (m_coinsTMP != null)
                {
                    m_coinsTMP.transform.localPosition = new Vector3(-45f, 13f, 0f);
                    m_coinsTMP.enabled = true;
                }

                if (m_gemsTMP != null)
                {
                    m_gemsTMP.transform.localPosition = new Vector3(115f, 13f, 0f);
                    m_gemsTMP.enabled = true;
                }

                if (m_singleOnlyTMP != null)
                {
                    m_singleOnlyTMP.transform.localPosition = new Vector3(50f, 13f, 0f);
                    m_singleOnlyTMP.enabled = true;
                }
            };

            btn.HoverOverDeleg = delegate()
            {
                if (m_coinsTMP != null)
                {
                    m_coinsTMP.transform.localPosition = new Vector3(-45f, 8f, 0f);
                    m_coinsTMP.enabled = false;
                }

                if (m_gemsTMP != null)
                {
                    m_gemsTMP.transform.localPosition = new Vector3(115f, 8f, 0f);
                    m_gemsTMP.enabled = false;
                }

                if (m_singleOnlyTMP != null)
                {
                    m_singleOnlyTMP.transform.localPosition = new Vector3(50f, 8f, 0f);
                    m_singleOnlyTMP.enabled = false;
                }
            };
        }

        /* DOUBLE LOOT BUTTON */
        m_doubleTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/doubleButton");
        // The double button expects a "sparkle root" child. Its scale ping-pongs between the
        // original and 1.1 times the original, using a 0.5 timing value.
        if (m_doubleTrans != null)
        {
            Transform sparkleRoot = m_doubleTrans.FindChild("sparkle root");
            AnimationLib.AddSparkleAnimations(sparkleRoot.gameObject, 1f, 3f);

            Vector3 origVec = m_doubleTrans.localScale;
            AnimationLib.PingPongLerpLocalScaleGameObject(m_doubleTrans.gameObject, origVec * 1.1f, 0.5f);

            // Pressing it tries to play a rewarded video rather than collecting right away.
            UIButton btn = UILib.AddDefaultButton(m_doubleTrans, _TryShowVideoReward);
            m_doubleBtn = btn;
            btn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedLongButtonPress));

            Transform doubleTrans = m_doubleTrans.FindChild("double");
            if (doubleTrans != null)
            {
                Transform textTrans = doubleTrans.FindChild("doubleText");
                if (textTrans != null)
                {
                    m_doubleTMP = textTrans.GetComponent<TMPro.TextMeshPro>();
                    UtilityLib.ChangeText(m_doubleTMP, Translator.Translate(Translator.WordType.EXTRA176));

                    Transform compareText = textTrans.FindChild("text");
                    if (compareText != null)
                    {
                        m_doubleTMP2 = compareText.GetComponent<TMPro.TextMeshPro>();
                        UtilityLib.ChangeText(m_doubleTMP2, Translator.Translate(Translator.WordType.EXTRA176));
                    }
                }
            }

            btn.HoverOffDeleg = delegate()
            {
                if (m_doubleTMP != null)
                {
                    m_doubleTMP.transform.localPosition = new Vector3(31f, 13f, 0f);
                    m_doubleTMP.enabled = true;
                }
            };

            btn.HoverOverDeleg = delegate ()
            {
                if (m_doubleTMP != null)
                {
                    m_doubleTMP.transform.localPosition = new Vector3(31f, 8f, 0f);
                    m_doubleTMP.enabled = false;
                }
            };
        }

        // Without internet, there is no double option. The collect button moves to the horizontal
        // centre so the lone button is not off to one side.
        if (!GameParam.IsInternetAvailable)
        {
            UtilityLib.SafeSetActive(m_doubleTrans, false);
            if (m_collectTrans != null)
            {
                Vector3 pos = m_collectTrans.localPosition;
                pos.x = 0;
                m_collectTrans.localPosition = pos;
            }
        }

        /* NORMAL CURRENCY TEXT HANDLING */
        Transform coinTrans = m_rootObj.transform.FindChild("LOWER_LEFT/coin/textTMP");
        // The wallet labels in the lower-left corner each expect a sibling "sparkle root" next to
        // the text.
        if (coinTrans != null)
        {
            m_coinTextMesh = coinTrans.GetComponent<TMPro.TextMeshPro>();
            AnimationLib.AddSparkleAnimations(coinTrans.parent.FindChild("sparkle root").gameObject, 1f, 3f);
        }

        Transform gemTrans = m_rootObj.transform.FindChild("LOWER_LEFT/gem/textTMP");
        if (gemTrans != null)
        {
            m_gemTextMesh = gemTrans.GetComponent<TMPro.TextMeshPro>();
            AnimationLib.AddSparkleAnimations(gemTrans.parent.FindChild("sparkle root").gameObject, 1f, 3f);
        }

        // The first update writes the wallet values directly. Later updates animate the change.
        _UpdateCounts(true);
    }

    /// <summary>
    /// Returns false until the root prefab exists. Each call that finds it starts the black
    /// fade-out and returns true.
    /// </summary>
    protected override bool _HasInitializeScene()
    {
        /* first set of checking */
        if (UtilityLib.CheckIfOneIsNull(new object[]
        {
            m_rootObj,
        }))
        {
            return false;
        }

        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);

        return true;
    }

    /// <summary>
    /// With fewer than 6 cards, the scroll button is hidden on every frame and nothing scrolls. At
    /// 6 or more, both the scroller and its button are updated with the frame time.
    /// </summary>
    protected override void _UpdateScene(float dt)
    {
        if (m_listCount < 6)
        {
            if (m_scrollButton != null)
            {
                m_scrollButton.transform.gameObject.SetActive(false);
            }

            return;
        }

        if (m_scroller != null)
        {
            m_scroller.Update(dt);
        }

        if (m_scrollButton != null)
        {
            m_scrollButton.Update(dt);
        }
    }

    /* platform methods */
    public override void OnDeviceBackButtonPress()
    {
        // The device back key behaves exactly like the on-screen back button.
        _OnBackButtonPress();
    }

    /// <summary>
    /// Leaves without collecting. It turns the senpai animations back on and sets
    /// UIManager.IsActive to false before the fade starts. The scene exits only when the black
    /// fade-in finishes and a SceneManager exists.
    /// </summary>
    private void _OnBackButtonPress()
    {
        GameScene.Instance.SetSenpaiAnimations(true);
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
    /// Reads the wallet, clamps it, and compares it with the last value shown. For example, with
    /// 100 shown and 340 stored, a later call animates from 100 to 340 over 1 second, while the
    /// first call writes "340" directly. An unchanged value does nothing.
    /// </summary>
    private void _UpdateCounts(bool isFirst = false)
    {
        if (m_coinTextMesh != null)
        {
            int newCoin = Mathf.Clamp((SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins), 0, GameParam.MAX_COINS);
            if ((newCoin != m_oldCoins) && !isFirst)
            {
                AnimationLib.CountAnimation(m_coinTextMesh, m_oldCoins, newCoin, 1f);
            }
            else if (newCoin != m_oldCoins)
            {
                m_coinTextMesh.text = newCoin.ToString();
            }

            m_oldCoins = newCoin;
        }

        if (m_gemTextMesh != null)
        {
            int newGem = Mathf.Clamp((SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems), 0, GameParam.MAX_GEMS);
            if ((newGem != m_oldGems) && !isFirst)
            {
                AnimationLib.CountAnimation(m_gemTextMesh, m_oldGems, newGem, 1f);
            }
            else if (newGem != m_oldGems)
            {
                m_gemTextMesh.text = newGem.ToString();
            }

            m_oldGems = newGem;
        }
    }

    /// <summary>
    /// Asks the cafe to collect its sales, hides the list and scroll button, plays the buy sound
    /// and saves to the device. Unlike _CollectSales, it does not move the totals, clear the list
    /// or exit the scene.
    /// </summary>
    private void _OnCollectButtonPress()
    {
        if (GameManager.Instance != null)
        {
            GameManager.Instance.GetCafe.CollectSales();
        }

        if (m_scroller != null)
        {
            m_scroller.transform.gameObject.SetActive(false);
        }

        if (m_scrollButton != null)
        {
            m_scrollButton.transform.gameObject.SetActive(false);
        }

        SoundManager.Instance.PlaySFX(SoundManager.SfxID.Buy);

        if (DataManager.Instance != null)
        {
            DataManager.Instance.SaveToDevice();
        }
    }

    /// <summary>
    /// Turns back on the game audio that _TryShowVideoReward turned off. The success pop-up opens
    /// only if the ad manager reports a finished video, and the status is reset first so the same
    /// video cannot trigger it twice.
    /// </summary>
    private void _OnFocusScene()
    {
        SoundManager.Instance.GameAudioListener.enabled = true;
        if (AdManager.Instance.FinishedVideoAd)
        {
            AdManager.Instance.ResetVideoAdStatus();
            _ShowDoubleResult();
        }
    }

    /// <summary>
    /// Opens the success pop-up. It hides the fail panel, the card list and both clips, and
    /// disables the back, collect and double buttons until the pop-up's confirm runs
    /// _CollectSales(true).
    /// </summary>
    private void _ShowDoubleResult()
    {
        UtilityLib.SafeSetActive(m_successTrans, true);
        UtilityLib.SafeSetActive(m_failTrans, false);

        UtilityLib.SafeSetActive(m_scrollRoot, false);
        UtilityLib.SafeSetActive(m_clipTop, false);
        UtilityLib.SafeSetActive(m_clipBot, false);

        UtilityLib.SafeSetActive(m_popUpTrans, true);

        m_backBtn.IsEnabled = false;
        m_collectBtn.IsEnabled = false;
        m_doubleBtn.IsEnabled = false;
    }

    /// <summary>
    /// Opens the fail pop-up with the same hiding and button locking as the success case. Only its
    /// cancel button undoes that.
    /// </summary>
    private void _ShowNoAdResult()
    {
        UtilityLib.SafeSetActive(m_successTrans, false);
        UtilityLib.SafeSetActive(m_failTrans, true);

        UtilityLib.SafeSetActive(m_scrollRoot, false);
        UtilityLib.SafeSetActive(m_clipTop, false);
        UtilityLib.SafeSetActive(m_clipBot, false);

        UtilityLib.SafeSetActive(m_popUpTrans, true);

        m_backBtn.IsEnabled = false;
        m_collectBtn.IsEnabled = false;
        m_doubleBtn.IsEnabled = false;
    }

    /// <summary>
    /// Without an ad manager, the fail pop-up opens straight away and the audio is left untouched.
    /// </summary>
    private void _TryShowVideoReward()
    {
        if (AdManager.Instance != null)
        {
            // Game audio is muted before the ad plays. _OnFocusScene turns it back on after a
            // video, and the no-ad path turns it back on straight away.
            SoundManager.Instance.GameAudioListener.enabled = false;

            // WillReset is cleared before the video plays. _CollectSales sets it back to true once
            // the rewards are paid.
            if (AdManager.Instance.IsRewardedVideoAvailable())
            {
                GameParam.WillReset = false;
                AdManager.Instance.PlayRewardedVideo();
            }
            else
            {
                // Asks for a new video for a later try. This attempt then ends with the fail
                // pop-up.
                AdManager.Instance.FetchRewardedVideo();
                SoundManager.Instance.GameAudioListener.enabled = true;
                _ShowNoAdResult();
            }
        }
        else
        {
            _ShowNoAdResult();
        }
    }

    /// <summary>
    /// Pays out and leaves. For example, with totals of 120 coins and 3 gems, a doubled collect
    /// makes them 240 and 6. The wallet then gains those amounts, and the sales counters are
    /// decreased by the same 240 and 6.
    /// </summary>
    private void _CollectSales(bool isDouble)
    {
        // The doubled path closes the success pop-up and enables the buttons again before the
        // shared steps hide the collect and double buttons anyway.
        if (isDouble)
        {
            m_totalCoins *= 2;
            m_totalGems *= 2;

            UtilityLib.SafeSetActive(m_popUpTrans, false);
            UtilityLib.SafeSetActive(m_scrollRoot, true);
            UtilityLib.SafeSetActive(m_clipTop, true);
            UtilityLib.SafeSetActive(m_clipBot, true);

            m_backBtn.IsEnabled = true;
            m_collectBtn.IsEnabled = true;
            m_doubleBtn.IsEnabled = true;
        }

        if (m_scroller != null)
        {
            m_scroller.transform.gameObject.SetActive(false);
        }

        if (m_scrollButton != null)
        {
            m_scrollButton.transform.gameObject.SetActive(false);
        }

        SoundManager.Instance.PlaySFX(SoundManager.SfxID.Buy);

        UtilityLib.SafeSetActive(m_collectTrans, false);
        UtilityLib.SafeSetActive(m_doubleTrans, false);

        // IsBatchCommit is set before the wallet, sales-counter and area-log writes.
        // ExecuteBatchCommands runs once after all of them.
        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.IsBatchCommit = true;
        }

        if (DataManager.Instance != null)
        {
            DataManager.Instance.IncreaseCoins(m_totalCoins);
            DataManager.Instance.IncreaseGems(m_totalGems);
            DataManager.Instance.SalesDecreaseCoins(m_totalCoins);
            DataManager.Instance.SalesDecreaseGems(m_totalGems);
        }

        GameParam.WillReset = true;
        // The cafe's sales list is replaced with an empty one and logged, so the next visit builds
        // no cards.
        GameManager.Instance.GetCafe.SalesListArea = new List<Area>();

        DataManager.Instance.SaveAreaLog(GameManager.Instance.GetCafe.SalesListArea);

        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.ExecuteBatchCommands();
        }

        // This is not the first update, so the wallet labels animate from the old values to the
        // new ones.
        _UpdateCounts();
        GameScene.Instance.ForceCurrencyRoll = true;

        if (DataManager.Instance != null)
        {
            DataManager.Instance.SaveToDevice();
        }

        // Exits right away with no fade, unlike the back button. GameScene is flagged to roll its
        // currency display.
        SceneManager.Instance.ExitCurrentScene();
    }

    /* sales struct */
    private struct SaleData
    {
        /// <summary>
        /// Holds the amount for either currency: isCoins is true for coins and false for gems.
        /// </summary>
        public int coins;
        public int itemIndex;
        public int charIndex;
        public bool isCoins;

        public SaleData(int charIndex, int itemIndex, int coins, bool isCoins)
        {
            this.charIndex = charIndex;
            this.itemIndex = itemIndex;
            this.coins = coins;
            this.isCoins = isCoins;
        }
    }

    /// <summary>
    /// Public entry that forwards to _OnFocusScene, which checks for a finished rewarded video.
    /// </summary>
    public void OnFocusScene()
    {
        _OnFocusScene();
    }
}
