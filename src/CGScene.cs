/*
 * Runs the CG gallery screen. Three tabs (story, birthday and special) page through their entries
 * nine at a time, using one shared set of CGUIObj slot views, and each slot shows as locked or
 * unlocked from character and save data. Before the first tab is shown, the static index tables
 * are filtered once to the effective characters, and offset tables are kept so that sprites stay
 * tied to each entry's original position. Arrow buttons, swipes and the scroller all move
 * m_currPageIndex and then call _PopulateImages. Pressing an unlocked slot fades to CGEventScene,
 * or starts a coroutine into PanningCGScene for special entries; pressing a purchasable locked
 * slot opens a buy popup, and its stored price later decides in _UnlockSelectedCG what gets
 * unlocked and how many gems are taken.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using PRIRORA.UI;
using SVGImporter;

public class CGScene : Scene
{
    /// <summary>
    /// A page holds nine slots, matching the children named "0" to "8" that _InitializeScene looks
    /// up under the middle root.
    /// </summary>
    private const int MAX_ITEMS_PER_PAGE = 9;
    /// <summary>
    /// The three prices double as purchase kinds: _UnlockSelectedCG compares m_currentCost against
    /// them to choose what to unlock, so they must stay distinct from one another.
    /// </summary>
    private const int BDAY_PRICE = 250;
    private const int HALFCG_PRICE = 350;
    private const int FULLCG_PRICE = 500;

    /// <summary>
    /// Set in _InitializeScene, so Instance stays null until the scene has been initialized at
    /// least once.
    /// </summary>
    private static CGScene m_instance = null;
    public static CGScene Instance
    {
        get { return m_instance; }
    }

    private int m_currPageIndex;
    /// <summary>
    /// Holds the list position (birthday tab) or BIGCGTYPE value (special tab) chosen in the buy
    /// popup; -1 means nothing is selected, and _UnlockSelectedCG does nothing while it is
    /// negative.
    /// </summary>
    private int m_CGIndexSelected = -1;
    private GameObject m_rootObj;
    /// <summary>
    /// Not a constant: _OnCGTabPress recomputes it from the active tab's entry count, and the value
    /// 10 only seeds the scroller before the first tab press.
    /// </summary>
    private int MAX_PAGES = 10;

    /// <summary>
    /// One view per on-screen slot, indexed by slot number 0 to 8 and reused for every tab and
    /// page.
    /// </summary>
    private CGUIObj[] m_cgSpriteRends;
    private UIScrollerButton m_scrollButton;
    private GameObject m_leftButtonObj;
    private GameObject m_rightButtonObj;
    private GameObject m_scrollBgObj;

    private UIButton m_storyButton;
    private UIButton m_bdayButton;
    private UIButton m_specialButton;
    private SVGAsset m_tabPressed;

    private Transform m_buyPopup;
    private TextMeshPro m_popTitle;
    private Transform m_popBG;
    private TextMeshPro m_mainTextTMP;
    private TextMeshPro m_cancelTMP;
    private TextMeshPro m_cancelTMP2;
    private TextMeshPro m_okTMP;
    private TextMeshPro m_okTMP2;
    /// <summary>
    /// Price of the CG currently offered in the buy popup; it also selects the unlock branch in
    /// _UnlockSelectedCG.
    /// </summary>
    private int m_currentCost;

    /// <summary>
    /// The active tab, which decides both how slots are filled (_PopulateImages) and how presses
    /// are handled (_OnCGPress).
    /// </summary>
    private CGType m_cgtype;

    public enum CGType
    {
        FIRST,
        BDAY,
        SPECIAL,
        NONE
    }

    /// <summary>
    /// The shown code never reads this table.
    /// </summary>
    public readonly static int[] m_textIndexArray = {   0, 1, 2,
                                                        3, 4, 5,
                                                        6, 7, 8,
                                                        9, 10, 11,
                                                        12, 13, 14,
                                                        15, 15, 16,
                                                        16, 17, 17,
                                                        18, 18, 19,
                                                        19, 20, 20,
                                                        21, 21, 22,
                                                        23, 24, 25,
                                                        26, 26, 27,
                                                        27, 28, 28,
                                                        29, 29, 30,
                                                        30, 31, 31,
                                                        32, 32, 33,
                                                        33 };

    /// <summary>
    /// Parallel to m_realIndexArray: 0 marks a character's first CG, and a value n above 0 marks
    /// second-visit CG n - 1 (see IsSecondCGUnlocked in _OnCGpressFirst). After reduction, both
    /// arrays are filtered by the same test, so the same position still refers to the same entry.
    /// </summary>
    public static int[] m_basisIndexArray = { 0, 1, 2, 0, 1, 2, 
                                                0, 1, 2, 0, 1, 0, 
                                                1, 0, 1, 0, 1, 0, 
                                                1, 0, 1, 0, 1, 2, 
                                                0, 1, 0, 1, 2, 0, 
                                                1, 0, 1, 0, 1, 0, 
                                                0, 1, 0, 0, 1, 0, 
                                                0, 1, 0, 0, 1, 0,
                                                0, 1, 0, 0, 1, 0,
                                                0, 1, 0, 1, 0, 1, 
                                                2, 0, 1, 2, 0, 1, 
                                                2, 0, 0, 1, 2, 0, 
                                                0, 1, 2, 0, 0, 1, 
                                                0, 0, 1, 0, 0, 1, 
                                                0, 0, 1, 0, 0, 1, 
                                                0, 0, 1, 0, 0, 1 };

    /// <summary>
    /// Story-tab list: each entry is an index into CharacterManager.CharacterList, and a character
    /// that repeats in neighbouring entries has several CGs. An entry counts as a later version
    /// when its left neighbour names the same character.
    /// </summary>
    public static int[] m_realIndexArray = { 0, 0, 0, 1, 1, 1, 
                                             2, 2, 2, 3, 3, 4, 
                                             4, 5, 5, 6, 6, 7,
                                             7, 8, 8, 9, 9, 9,
                                             10, 10, 11, 11, 11, 12,
                                             12, 13, 13, 14, 14, 15,
                                             15, 15, 16, 16, 16, 17, 
                                             17, 17, 18, 18, 18, 19, 
                                             19, 19, 20, 20, 20, 21, 
                                             21, 21, 22, 22, 23, 23,
                                             23, 24, 24, 24, 25, 25, 
                                             25, 26, 26, 26, 26,  27,
                                             27, 27, 27, 28, 28, 28,
                                             29, 29, 29, 30, 30, 30,
                                             31, 31, 31, 32, 32, 32,
                                             33, 33, 33 };

    /// <summary>
    /// One entry per second-visit CG. It stays whole: CGEventScene counts its entries below a
    /// character to find that character's story CG sprite.
    /// </summary>
    public static int[] m_realIndexArray2 = { 23, 24, 25, 
                                              3, 9, 19, 
                                              2, 26, 27, 
                                              0, 11, 21, 
                                              1, 10, 12, 
                                              14, 22, 28, 
                                              4, 7, 13, 
                                              17, 20, 25,
                                              6, 18, 30, 
                                              31, 5, 8, 
                                              9, 15, 16, 
                                              0, 2, 23, 
                                              24, 29, 32, 
                                              33, 1, 11,
                                              26, 27 };

    /// <summary>
    /// Birthday-tab list of character indices, one slot per entry, in display order.
    /// </summary>
    public static int[] m_realIndexArray3 = { 18, 2, 7,
                                              15, 5, 8,
                                              16, 6, 0,
                                              10, 29, 17,
                                              23, 21, 4,
                                              3, 11, 12,
                                              26, 20, 14,
                                              22, 25, 9,
                                              19, 13, 27,
                                              32, 1, 33,
                                              28, 30, 31 };


    /// <summary>
    /// Static, so the tables are reduced once per run, and later visits to the scene reuse the
    /// already reduced arrays.
    /// </summary>
    private static bool s_hasReduced = false;
    /// <summary>
    /// For each entry of the reduced m_realIndexArray, this holds that entry's position in the
    /// unreduced array, which is the offset added to SpriteID.CGFirstPictoStart.
    /// </summary>
    private static int[] m_realIndexSpriteCorrector = null;
    /// <summary>
    /// Same as the story corrector, but for m_realIndexArray3 and SpriteID.CGBdayStart.
    /// </summary>
    private static int[] m_bdaySpriteCorrector = null;

    /// <summary>
    /// Wraps one slot of the prefab. It expects a "text" child, an optional "unlocked" subtree
    /// holding "special" and "sprite", and an optional "locked" subtree holding "face" and
    /// "unlockButton". It switches between the locked and unlocked looks.
    /// </summary>
    private class CGUIObj
    {
        private GameObject m_root;
        private SpriteRenderer m_rend;
        private TextMeshPro m_tmp;
        private SVGRenderer m_icon;
        private Vector3 m_defaultIconPos = Vector3.zero;

        private GameObject m_unlockedRoot;
        private GameObject m_specialRoot;

        private SVGAsset m_defaultIcon;
        private SVGRenderer m_specialIcon;
        private TextMeshPro m_specialText;

        private TextMeshPro m_priceText;
        private Transform m_unlockBtnTrans;

        /// <summary>
        /// Set by SetFunctionDeleg; together with m_fDeleg it lets the unlock button report which
        /// slot it belongs to.
        /// </summary>
        private int m_indexToCall = -1;

        public delegate void FunctionDeleg(int index);
        private FunctionDeleg m_fDeleg;

        public CGUIObj(Transform root)
        {
            // With a null root every field stays null; the Safe* helpers then quietly skip
            // SetActive and the unlocked/locked toggles.
            if (root == null)
            {
                return;
            }

            m_root = root.gameObject;

            m_tmp = root.FindChild("text").GetComponent<TextMeshPro>();
            var uRoot = root.FindChild("unlocked");
            if (uRoot != null)
            {
                m_unlockedRoot = uRoot.gameObject;

                m_specialRoot = uRoot.FindChild("special").gameObject;
                m_specialText = m_specialRoot.transform.FindChild("locked/text").GetComponent<TextMeshPro>();
                m_specialIcon = m_specialRoot.transform.FindChild("icon").GetComponent<SVGRenderer>();

                m_rend = uRoot.FindChild("sprite").GetComponent<SpriteRenderer>();
            }

            var lRoot = root.FindChild("locked");
            if (lRoot != null)
            {
                m_icon = lRoot.FindChild("face").GetComponent<SVGRenderer>();
                // The icon and position from the prefab are captured here so ShowLocked can
                // restore them after a replacement face has been shown.
                m_defaultIcon = m_icon.vectorGraphics;
                m_defaultIconPos = m_icon.transform.localPosition;

                m_unlockBtnTrans = lRoot.FindChild("unlockButton");
                if (m_unlockBtnTrans != null)
                {
                    // The unlock button forwards to the same handler as pressing the slot itself,
                    // so a purchase goes through _OnCGPress and its per-tab checks.
                    UIButton uButton = UILib.AddDefaultButton(m_unlockBtnTrans, () => { m_fDeleg(m_indexToCall); }, true);
                    uButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
                                                       ResourceLoader.GetResource(SVGAssetID.RedLongButtonPress), null);

                    var priceTrans = m_unlockBtnTrans.FindChild("text");
                    if (priceTrans != null)
                    {
                        m_priceText = priceTrans.GetComponent<TextMeshPro>();
                    }

                    // While hovered, the price label drops 5 units and is hidden; leaving restores
                    // it at y = 10 and shows it again.
                    uButton.HoverOffDeleg = () =>
                    {
                        if (m_priceText != null)
                        {
                            m_priceText.transform.localPosition = new Vector3(-65.0f, 10.0f, 0.0f);
                            m_priceText.enabled = true;
                        }
                    };
                    uButton.HoverOverDeleg = () =>
                    {
                        if (m_priceText != null)
                        {
                            m_priceText.transform.localPosition = new Vector3(-65.0f, 5.0f, 0.0f);
                            m_priceText.enabled = false;
                        }
                    };
                }
            }
        }

        /// <summary>
        /// Write-only; ignored when the slot has no "unlocked/sprite" renderer.
        /// </summary>
        public Sprite sprite
        {
            set
            {
                if (m_rend != null)
                {
                    m_rend.sprite = value;
                }
            }
        }

        public void SetActive(bool isActive)
        {
            UtilityLib.SafeSetActive(m_root, isActive);
        }

        public void SetFunctionDeleg(FunctionDeleg deleg, int index)
        {
            m_fDeleg = deleg;
            m_indexToCall = index;
        }

        /// <summary>
        /// The label text is always replaced. A non-null replacement face is drawn at a fixed
        /// offset, otherwise the captured default icon and position return. An empty price hides
        /// the unlock button; any other string shows the button with that price. This relies on
        /// "locked/face" existing, because m_icon is used without a check.
        /// </summary>
        public void ShowLocked(string text, SVGAsset replacement = null, string price = "")
        {
            if (m_tmp != null)
            {
                m_tmp.text = text;
            }
            UtilityLib.SafeSetActive(m_unlockedRoot, false);
            

            if (replacement != null)
            {
                m_icon.vectorGraphics = replacement;
                m_icon.transform.localPosition = new Vector3(-10.7f, 22.0f, 0.0f);
            }
            else
            {
                m_icon.vectorGraphics = m_defaultIcon;
                m_icon.transform.localPosition = m_defaultIconPos;
            }

            if (price != string.Empty)
            {
                UtilityLib.SafeSetActive(m_unlockBtnTrans, true);
                UtilityLib.ChangeText(m_priceText, price);
            }
            else
            {
                UtilityLib.SafeSetActive(m_unlockBtnTrans, false);
            }
        }

        /// <summary>
        /// The special overlay shows only when isSpecial is true. The title is written even when
        /// isSpecial is false, so story and birthday slots get the default text on a hidden label.
        /// </summary>
        public void ShowUnlocked(bool isSpecial = false, string title = "Star Festival", SVGAsset newIcon = null)
        {
            UtilityLib.SafeSetActive(m_unlockedRoot, true);

            UtilityLib.SafeSetActive(m_specialRoot, isSpecial);
            if (newIcon != null && m_specialIcon != null)
            {
                m_specialIcon.vectorGraphics = newIcon;
            }
            if (m_specialText != null)
            {
                m_specialText.text = title;
            }
        }
    }

    /// <summary>
    /// Filters the story and birthday tables down to the characters in EffectiveCharacterList, and
    /// records each kept entry's original position so the sprite lookups still line up. For
    /// example, if unreduced entries 0 to 2 stay and entry 3 is dropped, the next kept entry lands
    /// at reduced position 3 with corrector 4. m_realIndexArray2 is left whole.
    /// </summary>
    private void _UpdateListsToEffective()
    {
        if (s_hasReduced)
        {
            return;
        }

        List<int> newBasis = new List<int>();
        List<int> newInd1 = new List<int>();
        List<int> newInd3 = new List<int>();
        List<int> correctList = new List<int>();
        List<int> bdayCorrect = new List<int>();

        // iN and jN step on every entry, kept or not, so they always equal the loop index, which
        // is the original position being recorded.
        int iN = 0;
        int jN = 0;

        List<int> uList = CharacterManager.Instance.EffectiveCharacterList;
        for (int i = 0; i < m_realIndexArray.Length; i++)
        {
            if (uList.Contains(m_realIndexArray[i]))
            {
                newInd1.Add(m_realIndexArray[i]);
                newBasis.Add(m_basisIndexArray[i]);
                correctList.Add(iN);
            }
            iN += 1;
        }
        for (int i = 0; i < m_realIndexArray3.Length; i++)
        {
            if (uList.Contains(m_realIndexArray3[i]))
            {
                newInd3.Add(m_realIndexArray3[i]);
                bdayCorrect.Add(jN);
            }
            jN += 1;
        }

        m_realIndexSpriteCorrector = correctList.ToArray();
        m_bdaySpriteCorrector = bdayCorrect.ToArray();

        // The arrays are swapped only after both loops finish, because the loops read the
        // unreduced arrays. m_basisIndexArray and m_realIndexArray are filtered by the same
        // condition, so they stay parallel.
        m_basisIndexArray = newBasis.ToArray();
        m_realIndexArray = newInd1.ToArray();
        m_realIndexArray3 = newInd3.ToArray();
        s_hasReduced = true;
    }

    #region Scene Functions
    /// <summary>
    /// Builds the whole screen from the CGCollectionRoot prefab: scroller, buy popup, back button,
    /// arrows, the nine slots and the tabs. It then selects the story tab and sets the translated
    /// labels. If the prefab fails to load it returns at once, and _HasInitializeScene then reports
    /// false.
    /// </summary>
    protected override void _InitializeScene(params object[] param)
    {
        m_instance = this;

        if (GoogleAnalyticsV3.instance != null)
        {
            GoogleAnalyticsV3.instance.LogScreen("CG Screen");
        }

        m_rootObj = ResourceLoader.GetResource(PrefabID.CGCollectionRoot);
        if (m_rootObj == null)
        {
            return;
        }

        // This must run before _OnCGTabPress below, because page counts and slot lookups use the
        // reduced array lengths.
        _UpdateListsToEffective();

        UILib.AutoPositionOnScreen(m_rootObj);
        Transform middleRoot = m_rootObj.transform.FindChild("MIDDLE_CENTER/root");
        Transform bgTrans = m_rootObj.transform.FindChild("bg");

        m_tabPressed = Resources.Load<SVGAsset>("Source/UI/Shop/svg/board_hole_current_embossed");

        UtilityLib.SetLossyScale(bgTrans, new Vector3(Screen.width, Screen.height, 1.0f));

        #region ScrollInit
        Transform scrollTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/frame/scroller");
        if (scrollTrans != null)
        {
            // The scroller's range is 0 to 432 scaled by the horizontal aspect scale; its segment
            // count is replaced once a tab is pressed.
            m_scrollButton = new UIScrollerButton(scrollTrans, 0.0f, 432.0f * Main.Instance.AspectScale.x);
            m_scrollButton.Segments = MAX_PAGES;
            m_scrollButton.ChangeSegmentDelegate = _OnGoToPage;
            m_scrollButton.JumpClickTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/frame");
        }
        m_scrollBgObj = m_rootObj.transform.FindChild("MIDDLE_CENTER/frame/bg").gameObject;
        #endregion

        #region BuyPopup
        m_buyPopup = m_rootObj.transform.FindChild("MIDDLE_CENTER/buyPop");
        if (m_buyPopup != null)
        {
            m_popBG = m_buyPopup.FindChild("bg");
            // The popup's dim background is stretched to the screen size and moved to the world
            // origin so it covers the whole view behind the dialog.
            UtilityLib.SetLossyScale(m_popBG, new Vector3(Screen.width, Screen.height, 1.0f));
            if (m_popBG != null)
            {
                m_popBG.position = Vector3.zero;
            }
            m_popTitle = m_buyPopup.FindChild("root/title").GetComponent<TextMeshPro>();
            m_mainTextTMP = m_buyPopup.FindChild("root/textTMP").GetComponent<TextMeshPro>();
            var cancelTrans = m_buyPopup.FindChild("root/cancel");
            if (cancelTrans != null)
            {
                // Cancel only hides the popup; the selected index and cost stay set but are not
                // used until another lock press overwrites them.
                var cButton = UILib.AddDefaultButton(cancelTrans, () =>
                {
                    UtilityLib.SafeSetActive(m_buyPopup, false);
                }, true);
                cButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
                                                   ResourceLoader.GetResource(SVGAssetID.RedButtonPress), null);

                var tTrans = cancelTrans.FindChild("text");
                m_cancelTMP = tTrans.GetComponent<TextMeshPro>();
                UtilityLib.ChangeText(m_cancelTMP, Translator.Translate(Translator.WordType.CANCEL));
                var tTrans2 = tTrans.FindChild("text");
                if (tTrans2 != null)
                {
                    m_cancelTMP2 = tTrans2.GetComponent<TextMeshPro>();
                    UtilityLib.ChangeText(m_cancelTMP2, Translator.Translate(Translator.WordType.CANCEL));
                }
                // Same hover behaviour as the slot price label: the caption drops 5 units and is
                // hidden while hovered.
                cButton.HoverOffDeleg = () =>
                {
                    if (m_cancelTMP != null)
                    {
                        m_cancelTMP.transform.localPosition = new Vector3(0.0f, 13.0f, 0.0f);
                        m_cancelTMP.enabled = true;
                    }
                };
                cButton.HoverOverDeleg = () =>
                {
                    if (m_cancelTMP != null)
                    {
                        m_cancelTMP.transform.localPosition = new Vector3(0.0f, 8.0f, 0.0f);
                        m_cancelTMP.enabled = false;
                    }
                };
            }
            
            var okTrans = m_buyPopup.FindChild("root/confirm");
            if (okTrans != null)
            {
                var oButton = UILib.AddDefaultButton(okTrans, () =>
                {
                    // Confirming hides the popup and runs the purchase for whatever _OnCGLockPress
                    // last stored.
                    _UnlockSelectedCG();
                }, true);
                oButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
                                                   ResourceLoader.GetResource(SVGAssetID.BlueButtonPress), null);

                var tTrans = okTrans.FindChild("text");
                m_okTMP = tTrans.GetComponent<TextMeshPro>();
                UtilityLib.ChangeText(m_okTMP, Translator.Translate(Translator.WordType.OK));

                var tTrans2 = tTrans.FindChild("text");
                if (tTrans2 != null)
                {
                    m_okTMP2 = tTrans2.GetComponent<TextMeshPro>();
                    UtilityLib.ChangeText(m_okTMP2, Translator.Translate(Translator.WordType.OK));
                }
                oButton.HoverOffDeleg = () =>
                {
                    if (m_okTMP != null)
                    {
                        m_okTMP.transform.localPosition = new Vector3(32.0f, 13.0f, 0.0f);
                        m_okTMP.enabled = true;
                    }
                };
                oButton.HoverOverDeleg = () =>
                {
                    if (m_okTMP != null)
                    {
                        m_okTMP.transform.localPosition = new Vector3(32.0f, 8.0f, 0.0f);
                        m_okTMP.enabled = false;
                    }
                };
            }
            
        } 
        #endregion

        var backButtonTrans = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
        if (backButtonTrans != null)
        {
            var backButton = UILib.AddDefaultButton(backButtonTrans, _OnBackButtonPress, true);
            backButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
                                                ResourceLoader.GetResource(SVGAssetID.BackButtonPress), null);
        }

        #region Arrows
        if (middleRoot != null)
		{
            var leftTrans = middleRoot.FindChild("left arrow");
		if (leftTrans != null)
		{
            var uButton = UILib.AddDefaultButton(leftTrans, _OnPrevButtonPress, true);
            uButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
                                    ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress), null);
			m_leftButtonObj = leftTrans.gameObject;
		}

            var rightTrans = middleRoot.FindChild("right arrow");
		if (rightTrans != null)
		{
            var uButton = UILib.AddDefaultButton(rightTrans, _OnNextButtonPress, true);
            uButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
                                    ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress), null);
			m_rightButtonObj = rightTrans.gameObject;
		}

            // The array is always nine long, but an entry stays null if its child is missing, and
            // the populate methods would then fail on it.
            m_cgSpriteRends = new CGUIObj[MAX_ITEMS_PER_PAGE];
            for(int i = 0; i<MAX_ITEMS_PER_PAGE; i++)
            {
                var spriteRend = middleRoot.FindChild("" + i);
                if (spriteRend != null)
                {
                    // The locked caption is set to the collection text before the CGUIObj is
                    // built; ShowLocked later overwrites it per entry.
                    UtilityLib.ChangeText(spriteRend.FindChild("locked/text"), 
                                          Translator.Translate(Translator.WordType.COLLECTION1));
                    m_cgSpriteRends[i] = new CGUIObj(spriteRend);
				    // The loop variable is copied into a fresh local so each lambda captures its
				    // own slot number; capturing i directly would share one variable, and every
				    // slot would report the final value.
				    int index = i;
                    var uButton = UILib.AddDefaultButton(spriteRend, () => { _OnCGPress(index); }, true);
				    uButton.SetAnimation(UIButton.HoverAnimTypes.NONE, null, null);
                    // The same handler is also passed to the slot's unlock button with the same
                    // slot number.
                    m_cgSpriteRends[i].SetFunctionDeleg(_OnCGPress, index);
                }
            }
        }
        #endregion

        var tabsTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/tabs");
        if (tabsTrans != null)
        {
            // Tab hover colour (188, 47, 47 on the 0–255 scale). Each tab restores the text colour
            // it had at setup when the hover ends.
            Color pressColor = new Color(188.0f / 255.0f, 47.0f / 255.0f, 47.0f / 255.0f);

            var storyTrans = tabsTrans.FindChild("story tab");
            if (storyTrans != null)
            {
                // Tab indices are 0 (story), 2 (birthday) and 3 (special); _OnCGTabPress has no
                // case for 1.
                m_storyButton = UILib.AddDefaultButton(storyTrans, ()=>{_OnCGTabPress(0);}, true);
                m_storyButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
                                                    Resources.Load<SVGAsset>("Source/UI/Shop/svg/board_hole_short_current"), null);

                TextMeshPro tMesh = storyTrans.FindChild("text").GetComponent<TextMeshPro>();
                Color defColor = tMesh.color;

                m_storyButton.HoverOffDeleg = () =>
                {
                    tMesh.color = defColor;
                };
                m_storyButton.HoverOverDeleg = () =>
                {
                    tMesh.color = pressColor;
                };
            }

            var bdayTrans = tabsTrans.FindChild("bday tab");
            if (bdayTrans != null)
            {
                m_bdayButton = UILib.AddDefaultButton(bdayTrans, () => { _OnCGTabPress(2); }, true);
                m_bdayButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
                                                    Resources.Load<SVGAsset>("Source/UI/Shop/svg/board_hole_short_current"), null);

                TextMeshPro tMesh = bdayTrans.FindChild("text").GetComponent<TextMeshPro>();
                Color defColor = tMesh.color;

                m_bdayButton.HoverOffDeleg = () =>
                {
                    tMesh.color = defColor;
                };
                m_bdayButton.HoverOverDeleg = () =>
                {
                    tMesh.color = pressColor;
                };
            }

            var specialTrans = tabsTrans.FindChild("special tab");
            if (specialTrans != null)
            {
                m_specialButton = UILib.AddDefaultButton(specialTrans, () => { _OnCGTabPress(3); }, true);
                m_specialButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
                                                    Resources.Load<SVGAsset>("Source/UI/Shop/svg/board_hole_short_current"), null);

                TextMeshPro tMesh = specialTrans.FindChild("text").GetComponent<TextMeshPro>();
                Color defColor = tMesh.color;

                m_specialButton.HoverOffDeleg = () =>
                {
                    tMesh.color = defColor;
                };
                m_specialButton.HoverOverDeleg = () =>
                {
                    tMesh.color = pressColor;
                };
            }
        }
        // Starts on the story tab, which also sets MAX_PAGES and fills the first page.
        _OnCGTabPress(0);

        UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/frame/text"), 
                              Translator.Translate(Translator.WordType.CG) + " " + Translator.Translate(Translator.WordType.MENU6));
        UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/tabs/story tab/text"),
                              Translator.Translate(Translator.WordType.STORY_1));
        UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/tabs/bday tab/text"),
                              Translator.Translate(Translator.WordType.SENPAILIST14));
        UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/tabs/special tab/text"),
                              Translator.Translate(Translator.WordType.SPECIAL));
    }

    /// <summary>
    /// Runs on return from a child scene such as CGEventScene, PanningCGScene or the error popup.
    /// It fades back in if the screen was left with a fade-to-black, then repopulates so that newly
    /// unlocked or bought CGs appear, and turns UI input back on.
    /// </summary>
    protected override void _UnpauseScene()
    {
        if (TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN)
        {
            TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
        }
        _PopulateImages();

        UIManager.IsActive = true;
    }

    /// <summary>
    /// Reports initialization as failed while the root object is missing; otherwise it starts the
    /// opening fade and reports success.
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
    /// The scroller needs a per-frame update for dragging; swipe paging is checked every frame as
    /// well.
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
    /// Left empty here, so nothing created in _InitializeScene is released by this method.
    /// </summary>
    protected override void _DisposeScene()
    {
    }
    #endregion

    /// <summary>
    /// Switches tabs. It first resets all three tabs to enabled and unpressed, then marks the
    /// chosen one pressed and disables it so it cannot be pressed again. It recomputes MAX_PAGES as
    /// the ceiling of entries / 9: for example, 40 entries give ceil(4.44) = 5 pages. It returns to
    /// the first page, hides the arrows and scroller when there is only one page, and repopulates.
    /// It relies on the three tab buttons and the scroller having been created in _InitializeScene.
    /// </summary>
    private void _OnCGTabPress(int index)
    {
        m_storyButton.IsEnabled = true;
        m_bdayButton.IsEnabled = true;
        m_specialButton.IsEnabled = true;

        m_storyButton.SetUnpressedSprite();
        m_bdayButton.SetUnpressedSprite();
        m_specialButton.SetUnpressedSprite();
        switch (index)
        {
            case 0:
                m_cgtype = CGType.FIRST;
                MAX_PAGES = Mathf.CeilToInt(m_realIndexArray.Length / (float)MAX_ITEMS_PER_PAGE);
                m_storyButton.SetPressedSprite();
                m_storyButton.ChangeSVG(m_tabPressed);
                m_storyButton.IsEnabled = false;
                break;
            case 2:
                m_cgtype = CGType.BDAY;
                MAX_PAGES = Mathf.CeilToInt(m_realIndexArray3.Length / (float)MAX_ITEMS_PER_PAGE);
                m_bdayButton.SetPressedSprite();
                m_bdayButton.ChangeSVG(m_tabPressed);
                m_bdayButton.IsEnabled = false;
                break;
            case 3:
                m_cgtype = CGType.SPECIAL;
                // The special tab has one entry per BIGCGTYPE value, from 0 through BIG_ENUM_MAX.
                MAX_PAGES = Mathf.CeilToInt((float)(PanningCGScene.BIG_ENUM_MAX + 1)/ (float)MAX_ITEMS_PER_PAGE);
                m_specialButton.SetPressedSprite();
                m_specialButton.ChangeSVG(m_tabPressed);
                m_specialButton.IsEnabled = false;
                break;
            default:
                break;
        }
        m_currPageIndex = 0;
        m_scrollButton.Segments = MAX_PAGES;
        // Scroller segments are 1-based, while m_currPageIndex is 0-based.
        m_scrollButton.CurrentSegment = 1;

        bool showScroll = MAX_PAGES > 1;
        UtilityLib.SafeSetActive(m_leftButtonObj, showScroll);
        UtilityLib.SafeSetActive(m_rightButtonObj, showScroll);
        UtilityLib.SafeSetActive(m_scrollBgObj, showScroll);
        // The scroller is hidden through its transform, unlike the other three objects, which use
        // the SafeSetActive helper.
        m_scrollButton.transform.gameObject.SetActive(showScroll);

        _PopulateImages();
    }

    /// <summary>
    /// Turns a horizontal drag of more than 10% of the screen width into one page turn: for a
    /// 1080-pixel-wide screen, 108 pixels. A drag to the right goes back a page, a drag to the left
    /// goes forward. Swipes are ignored while the buy popup is open.
    /// </summary>
    private void _DetectSwipes(float dt)
    {
        if (m_buyPopup != null && m_buyPopup.gameObject.activeInHierarchy)
        {
            return;
        }
        if (TapHandler.TouchCount < 1)
        {
            return;
        }

        var touch = TapHandler.GetTouch(0);
        if (touch.phase == TouchPhase.Began)
        {
            m_startSwipePos = touch.position.x;
        }
        else if (touch.phase != TouchPhase.Ended && m_startSwipePos != 0.0f)
        {
            float diff = touch.position.x - m_startSwipePos;
            if (Mathf.Abs(diff) > (Screen.width * 0.1f))
            {
                if (diff > 0.0f)
                {
                    _OnPrevButtonPress();
                }
                else
                {
                    _OnNextButtonPress();
                }
                // Resetting to 0 stops the same drag from turning more pages until a new touch
                // begins; a start position of 0 is read as no swipe in progress.
                m_startSwipePos = 0.0f;
            }
        }
    }

    /// <summary>
    /// The device back key behaves exactly like the on-screen back button.
    /// </summary>
    public override void OnDeviceBackButtonPress()
    {
        _OnBackButtonPress();
    }

    #region Button Callbacks

    /// <summary>
    /// Touch x position where the current swipe began; _DetectSwipes uses 0 to mean unset.
    /// </summary>
    private float m_startSwipePos = 0.0f;
    /// <summary>
    /// Blocks UI input, fades to black and leaves this scene in the fade callback; the cancel sound
    /// plays at once rather than after the fade.
    /// </summary>
    private void _OnBackButtonPress()
    {
        UIManager.IsActive = false;

        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, 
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

    /// <summary>
    /// Wraps around: from the last page (MAX_PAGES - 1) it goes to page 0. The -1 is set so that
    /// the following increment lands on 0.
    /// </summary>
    private void _OnNextButtonPress()
    {
        if (m_buyPopup != null && m_buyPopup.gameObject.activeInHierarchy)
        {
            return;
        }

        if (m_currPageIndex >= MAX_PAGES - 1)
        {
            m_currPageIndex = -1;
        }
        m_currPageIndex++;
        _UpdateScreen();
    }

    /// <summary>
    /// Wraps the other way: from page 0 it moves to MAX_PAGES - 1, by setting MAX_PAGES and then
    /// decrementing.
    /// </summary>
    private void _OnPrevButtonPress()
    {
        if (m_buyPopup != null && m_buyPopup.gameObject.activeInHierarchy)
        {
            return;
        }

        if (m_currPageIndex <= 0)
        {
            m_currPageIndex = MAX_PAGES;
        }
        m_currPageIndex--;
        _UpdateScreen();
    }

    /// <summary>
    /// Called by the scroller when its segment changes; out-of-range values are clamped, for
    /// example 12 becomes 4 when there are 5 pages.
    /// </summary>
    private void _OnGoToPage(int newPageIndex)
    {
        m_currPageIndex = Mathf.Clamp(newPageIndex, 0, MAX_PAGES - 1);
        _UpdateScreen();
    }

    public void OnCGPress(int index)
    {
        _OnCGPress(index);
    }

    /// <summary>
    /// Routes a slot press to the active tab's handler; it does nothing when there is no
    /// CharacterManager.
    /// </summary>
    private void _OnCGPress(int index)
    {
        if (CharacterManager.Instance == null)
        {
            return;
        }

        switch (m_cgtype)
        {
            case CGType.FIRST:
                _OnCGpressFirst(index);
                break;
            case CGType.BDAY:
                _OnCGpressBday(index);
                break;
            case CGType.SPECIAL:
                _OnCGpressSpecial(index);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Opens a story CG if its slot is unlocked, using the same lock rules as _PopulateFirst. The
    /// list position is page × 9 + slot, so slot 4 on page 1 is entry 13. Second-visit entries
    /// follow IsSecondCGUnlocked; first-CG entries open at interest level 4, or when CG 0 is
    /// unlocked and the entry is the character's first one in the list. Locked story slots offer no
    /// purchase.
    /// </summary>
    private void _OnCGpressFirst(int index)
    {
        int realIndex = m_currPageIndex * MAX_ITEMS_PER_PAGE + index;
        Character currC = CharacterManager.Instance.CharacterList[m_realIndexArray[realIndex]];

        bool isLocked = true;

        if (currC != null)
        {
            if (m_basisIndexArray[realIndex] != 0)
            {
                isLocked = !currC.IsSecondCGUnlocked(m_basisIndexArray[realIndex] - 1);
            }
            else if (currC.InterestLevel == 4)
            {
                isLocked = false;
            }
            else if (currC.IsCGUnlocked(0) && (realIndex == 0 ||
                     m_realIndexArray[realIndex - 1] != m_realIndexArray[realIndex]))
            {
                isLocked = false;
            }
        }

        if (isLocked)
        {
            return;
        }
        UIManager.IsActive = false;

        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
            () =>
            {
                if (SceneManager.Instance != null)
                {
                    int version = 0;
                    // Version is 1 when the entry before it names the same character. For example,
                    // with entries {0, 0, 0} and basis {0, 1, 2}, position 0 opens as version 0
                    // through the two-argument call, and position 1 opens as version 1 with third
                    // argument 2 (basis + 1).
                    if (realIndex > 0 && m_realIndexArray[realIndex - 1] == m_realIndexArray[realIndex])
                    {
                        version = 1;
                    }

                    if (m_basisIndexArray[realIndex] != 0)
                    {
                        SceneManager.Instance.SetCurrentSceneChild<CGEventScene>(m_realIndexArray[realIndex], version, m_basisIndexArray[realIndex] + 1);
                    }
                    else
                    {
                        SceneManager.Instance.SetCurrentSceneChild<CGEventScene>(m_realIndexArray[realIndex], version);
                    }
                }
            }
        );
    }

    /// <summary>
    /// For a locked birthday CG, nothing happens while OldDaysBeforeBday is 0 or more, or while the
    /// character has not been seen; otherwise the buy popup opens at BDAY_PRICE with the list
    /// position as the selection. An unlocked one fades to CGEventScene for that character.
    /// </summary>
    private void _OnCGpressBday(int index)
    {
        int realIndex = m_currPageIndex * MAX_ITEMS_PER_PAGE + index;
        Character currC = CharacterManager.Instance.CharacterList[m_realIndexArray3[realIndex]];

        bool isLocked = !DatabaseManager.Instance.GetCanSeeBdayCG(currC.CharacterIndex);

        // SPECIAL CASE FOR AURORA
        if (currC.CharacterIndex == 23 && isLocked)
        {
            isLocked = !DatabaseManager.Instance.GetCanSeeBdayCG(24);
        }


        if (isLocked)
        {
            if (currC.OldDaysBeforeBday >= 0)
            {
                return;
            }
            if (!DataManager.Instance.IsSenpaiSeen(currC.CharacterIndex))
            {
                return;
            }
            _OnCGLockPress(realIndex, BDAY_PRICE, currC.CharacterName + " " + Translator.Translate(Translator.WordType.SENPAILIST14) + " CG");
            return;
        }

        // This check comes after the locked branch, whose own popup guard sits in _OnCGLockPress.
        if (m_buyPopup != null && m_buyPopup.gameObject.activeInHierarchy)
        {
            return;
        }

        UIManager.IsActive = false;

        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
            () =>
            {
                if (SceneManager.Instance != null)
                {
                    // 0 = dress, 1 == bday
                    SceneManager.Instance.SetCurrentSceneChild<CGEventScene>(m_realIndexArray3[realIndex], 0, 1);
                }
            }
        );
    }

    /// <summary>
    /// The slot number is cast straight to BIGCGTYPE, so slot order must match the enum order,
    /// which _PopulateSpecial also assumes. Seasonal entries (Halloween, Christmas, White Day)
    /// cannot be bought while their days-left counter is 0 or more, which matches _PopulateSpecial
    /// showing no price then.
    /// </summary>
    private void _OnCGpressSpecial(int index)
    {
        if (DatabaseManager.Instance == null)
        {
            return;
        }

        if (m_buyPopup != null && m_buyPopup.gameObject.activeInHierarchy)
        {
            return;
        }

        PanningCGScene.BIGCGTYPE type = (PanningCGScene.BIGCGTYPE)index;
        switch (type)
        {
            case PanningCGScene.BIGCGTYPE.StarFestival:
                
                // The Star Festival CG unlocks once at least MAN_NUMBER - 6 characters have outfit
                // 0 in a state above 0: for example, 24 of 30. Cheat builds always unlock it.
                int totalValue = 0;
                for (int i = 0; i < DataManager.MAN_NUMBER; i++)
                {
                    if (DataManager.Instance.GetSpecialOutfitState(i, 0) > 0)
                    {
                        totalValue += 1;
                    }
                }

                bool isUnlockedSF = (totalValue >= (DataManager.MAN_NUMBER - 6));
                if (GameParam.IsCheatBuild)
                {
                    isUnlockedSF = true;
                }

                if (isUnlockedSF)
                {
                    Main.Instance.StartCoroutine(RunBigCG(PanningCGScene.BIGCGTYPE.StarFestival));
                }
                else
                {
                    // Bought at FULLCG_PRICE; the selection stored is the slot number, 0.
                    _OnCGLockPress(index, FULLCG_PRICE, Translator.Translate(Translator.WordType.TANABATA1) + " CG");
                }

                

                break;
            case PanningCGScene.BIGCGTYPE.SchoolPlayCG:

                // HasUnlockedBigCG takes the same number as the slot and enum value (1 to 6);
                // _UnlockSelectedCG passes that number back to UnlockBigCG after purchase.
                if (!DataManager.Instance.HasUnlockedBigCG(1))
                {
                    _OnCGLockPress(index, HALFCG_PRICE, Translator.Translate(Translator.WordType.SCHOOLFEST20) + " CG");
                }
                else
                {
                    Main.Instance.StartCoroutine(RunBigCG(PanningCGScene.BIGCGTYPE.SchoolPlayCG));
                }
                break;
            case PanningCGScene.BIGCGTYPE.MaidCafeCG:
                if (!DataManager.Instance.HasUnlockedBigCG(2))
                {
                    _OnCGLockPress(index, HALFCG_PRICE, Translator.Translate(Translator.WordType.SCHOOLFEST21) + " CG");
                }
                else
                {
                    Main.Instance.StartCoroutine(RunBigCG(PanningCGScene.BIGCGTYPE.MaidCafeCG));
                }
                break;
            case PanningCGScene.BIGCGTYPE.TrickCG:
                if (!DataManager.Instance.HasUnlockedBigCG(3))
                {
                    if (GameParam.DaysLeftHalloween >= 0)
                    {
                        return;
                    }
                    _OnCGLockPress(index, HALFCG_PRICE, Translator.Translate(Translator.WordType.EXTRA235) + " CG");
                }
                else
                {
                    Main.Instance.StartCoroutine(RunBigCG(PanningCGScene.BIGCGTYPE.TrickCG));
                }
                break;
            case PanningCGScene.BIGCGTYPE.TreatCG:
                if (!DataManager.Instance.HasUnlockedBigCG(4))
                {
                    if (GameParam.DaysLeftHalloween >= 0)
                    {
                        return;
                    }
                    _OnCGLockPress(index, HALFCG_PRICE, Translator.Translate(Translator.WordType.EXTRA236) + " CG");
                }
                else
                {
                    Main.Instance.StartCoroutine(RunBigCG(PanningCGScene.BIGCGTYPE.TreatCG));
                }
                break;
            case PanningCGScene.BIGCGTYPE.ChristmasCG:
                if (!DataManager.Instance.HasUnlockedBigCG(5))
                {
                    if (GameParam.DaysLeftWinterChristmas >= 0)
                    {
                        return;
                    }
                    _OnCGLockPress(index, HALFCG_PRICE, Translator.Translate(Translator.WordType.EXTRA331) + " CG");
                }
                else
                {
                    Main.Instance.StartCoroutine(RunBigCG(PanningCGScene.BIGCGTYPE.ChristmasCG));
                }
                break;
            case PanningCGScene.BIGCGTYPE.WhiteDayCG:
                if (!DataManager.Instance.HasUnlockedBigCG(6))
                {
                    if (GameParam.DaysLeftWhiteDay >= 0)
                    {
                        return;
                    }
                    _OnCGLockPress(index, HALFCG_PRICE, Translator.Translate(Translator.WordType.EXTRA331) + " CG");
                }
                else
                {
                    Main.Instance.StartCoroutine(RunBigCG(PanningCGScene.BIGCGTYPE.WhiteDayCG));
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Opens the purchase dialog unless it is already open. The body text fills in its "(CG NAME)"
    /// and "(XX)" placeholders, and both OK captions show the price. The index and cost are stored
    /// for _UnlockSelectedCG.
    /// </summary>
    private void _OnCGLockPress(int index, int cost = 500, string name = "")
    {
        if (m_buyPopup != null && m_buyPopup.gameObject.activeInHierarchy)
        {
            return;
        }
        UtilityLib.SafeSetActive(m_buyPopup, true);

        UtilityLib.ChangeText(m_popTitle, Translator.Translate(Translator.WordType.EXTRA184));
        string str = Translator.Translate(Translator.WordType.EXTRA185).Replace("(CG NAME)", name);
        str = str.Replace("(XX)", cost.ToString());
        UtilityLib.ChangeText(m_mainTextTMP, str);

        UtilityLib.ChangeText(m_okTMP, cost.ToString());
        UtilityLib.ChangeText(m_okTMP2, cost.ToString());

        m_CGIndexSelected = index;
        m_currentCost = cost;
    }

    /// <summary>
    /// Runs when OK is pressed. It hides the popup, shows an error scene if the gem total is below
    /// the stored cost, and otherwise branches on the cost: birthday unlock, a single big CG, or
    /// the Star Festival unlock for every character. The cost comparison is the only thing that
    /// tells these purchases apart.
    /// </summary>
    private void _UnlockSelectedCG()
    {
        UtilityLib.SafeSetActive(m_buyPopup, false);

        if (m_CGIndexSelected < 0 ||
            DataManager.Instance == null ||
            DatabaseManager.Instance == null)
        {
            return;
        }

        // The gem value is stored as a SecureInt and converted to int before comparing.
        int totalGems = (int)(PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems);
        if (m_currentCost > totalGems)
        {
            if (SceneManager.Instance != null)
            {
                SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE, 
                                                                         Translator.Translate(Translator.WordType.ERROR),
                                                                         Translator.Translate(Translator.WordType.EXTRA77));
            }
            return;
        }

        // For birthdays, m_CGIndexSelected is a position in m_realIndexArray3. The flag write and
        // the gem deduction happen inside the fade callback, so they only take effect once the
        // fade completes and SceneManager exists.
        if (m_currentCost == BDAY_PRICE)
        {
            UIManager.IsActive = false;
            TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
                () =>
                {
                    if (SceneManager.Instance != null)
                    {
                        DatabaseManager.Instance.SetCanSeeBdayCG(m_realIndexArray3[m_CGIndexSelected], true);
                        DataManager.Instance.DecreaseGems(m_currentCost);

                        // 0 = dress, 1 == bday
                        SceneManager.Instance.SetCurrentSceneChild<CGEventScene>(m_realIndexArray3[m_CGIndexSelected], 0, 1);
                    }
                }
            );
          
        }
        else if (m_currentCost == HALFCG_PRICE)
        {
            // Here m_CGIndexSelected is the BIGCGTYPE value from the special tab, so it is both
            // the unlock id and the switch key below.
            DataManager.Instance.UnlockBigCG(m_CGIndexSelected);
            DataManager.Instance.DecreaseGems(m_currentCost);
            switch (m_CGIndexSelected)
            {
                case 1:
                    Main.Instance.StartCoroutine(RunBigCG(PanningCGScene.BIGCGTYPE.SchoolPlayCG));
                    break;
                case 2:
                    Main.Instance.StartCoroutine(RunBigCG(PanningCGScene.BIGCGTYPE.MaidCafeCG));
                    break;
                case 3:
                    Main.Instance.StartCoroutine(RunBigCG(PanningCGScene.BIGCGTYPE.TrickCG));
                    break;
                case 4:
                    Main.Instance.StartCoroutine(RunBigCG(PanningCGScene.BIGCGTYPE.TreatCG));
                    break;
                case 5:
                    Main.Instance.StartCoroutine(RunBigCG(PanningCGScene.BIGCGTYPE.ChristmasCG));
                    break;
                case 6:
                    Main.Instance.StartCoroutine(RunBigCG(PanningCGScene.BIGCGTYPE.WhiteDayCG));
                    break;
                default:
                    break;
            }
        }
        else if (m_currentCost == FULLCG_PRICE)
        {
            // The outfit writes and the gem deduction are batched so they are applied together by
            // ExecuteBatchCommands. Setting every character's special outfit state to 2 meets the
            // MAN_NUMBER - 6 threshold checked for Star Festival.
            DatabaseManager.Instance.IsBatchCommit = true;

            for (int i = 0; i < DataManager.MAN_NUMBER; i++)
            {
                DataManager.Instance.SetSpecialOutfitState(i, 2);
            }

            DataManager.Instance.DecreaseGems(m_currentCost);

            DatabaseManager.Instance.ExecuteBatchCommands();


            Main.Instance.StartCoroutine(RunBigCG(PanningCGScene.BIGCGTYPE.StarFestival));
        }
    }

    /// <summary>
    /// Blocks UI input, shows the loading popup and waits 2 seconds before opening PanningCGScene.
    /// Callers start it on Main.Instance.
    /// </summary>
    private IEnumerator RunBigCG(PanningCGScene.BIGCGTYPE type)
    {
        UIManager.IsActive = false;
        TransitionAnimationManager.SetLoadingPopupActive(true);
        yield return new WaitForSeconds(2.0f);
        if (SceneManager.Instance != null)
        {
            SceneManager.Instance.SetCurrentSceneChild<PanningCGScene>(type);
        }
    }
    #endregion
    #region Data Methods
    /// <summary>
    /// Fills the nine slots for the current tab and page; it does nothing without a
    /// CharacterManager.
    /// </summary>
    private void _PopulateImages()
    {
        if (CharacterManager.Instance == null)
        {
            return;
        }

        switch (m_cgtype)
        {
            case CGType.FIRST:
                _PopulateFirst();
                break;
            case CGType.BDAY:
                _PopulateBday();
                break;
            case CGType.SPECIAL:
                _PopulateSpecial();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// For each slot, page × 9 + slot picks an entry. Slots past the end of the list are hidden. A
    /// seen character's face is used as the locked icon. Unlocked entries take their sprite from
    /// the corrector offset, so the same CG keeps the same picture however many entries were
    /// filtered out.
    /// </summary>
    private void _PopulateFirst()
    {
        for (int i = 0; i < MAX_ITEMS_PER_PAGE; i++)
        {
            int realIndex = m_currPageIndex * MAX_ITEMS_PER_PAGE + i;

            string lText = string.Empty;
            SVGAsset outfitIcon = null;

            Character currC = null;
            if (realIndex < m_realIndexArray.Length)
            {
                m_cgSpriteRends[i].SetActive(true);
                currC = CharacterManager.Instance.CharacterList[m_realIndexArray[realIndex]];
                if (DataManager.Instance != null && 
                    DataManager.Instance.IsSenpaiSeen(currC.CharacterIndex))
				{
                    outfitIcon = currC.GetCharacterFaceSVG();
                }
            }
            else
            {
                m_cgSpriteRends[i].SetActive(false);
                continue;
            }
  
            bool isLocked = true;

            if (currC != null)
            {
                if (m_basisIndexArray[realIndex] != 0)
                {
                    // Progress toward second-visit CG n is the visit count minus counter × n,
                    // clamped to 0..counter. With counter 5 and 7 visits, CG 0 reads 5/5 and CG 1
                    // reads 2/5. The text appears only when the CG is locked and interest is at
                    // level 4.
                    int counter = GameDatabase.GetBaseCountForNewCG(currC.RarityIndex);
                    int visitCount = DataManager.Instance.GetSenpaiSecondVisitCount(currC.CharacterIndex);
                    int cgIndex = m_basisIndexArray[realIndex] - 1;
                    visitCount -= counter * cgIndex;

                    int visitCountR = Mathf.Clamp(visitCount, 0, counter);
                    isLocked = !currC.IsSecondCGUnlocked(cgIndex);
                    if (isLocked && currC.InterestLevel == 4)
                    {
                        lText = visitCountR + "/" + counter + "\n" + Translator.Translate(Translator.WordType.COLLECTION3);
                    }
                }
                else if (currC.InterestLevel == 4)
                {
                    isLocked = false;
                }
                else if (currC.IsCGUnlocked(0) && (realIndex == 0 ||
                         m_realIndexArray[realIndex - 1] != m_realIndexArray[realIndex]))
                {
                    isLocked = false;
                }
            }
            
            // locked CG
            if (currC == null || isLocked)
            {
                m_cgSpriteRends[i].ShowLocked(lText, outfitIcon);
            }
            else
            {
                m_cgSpriteRends[i].sprite = ResourceLoader.GetResource(SpriteID.CGFirstPictoStart + 
                                                                       m_realIndexSpriteCorrector[realIndex]);
                m_cgSpriteRends[i].ShowUnlocked();
            }
        }
    }

    /// <summary>
    /// Same paging as the story tab, over m_realIndexArray3. Locked slots show the birthday text,
    /// and they show a price only once OldDaysBeforeBday is negative; otherwise the unlock button
    /// is hidden. Unlocked slots use the birthday sprite at the corrector offset.
    /// </summary>
    private void _PopulateBday()
    {
        for (int i = 0; i < MAX_ITEMS_PER_PAGE; i++)
        {
            int realIndex = m_currPageIndex * MAX_ITEMS_PER_PAGE + i;

            SVGAsset outfitIcon = null;

            Character currC = null;
            if (realIndex < m_realIndexArray3.Length)
            {
                m_cgSpriteRends[i].SetActive(true);
                currC = CharacterManager.Instance.CharacterList[m_realIndexArray3[realIndex]];
                if (DataManager.Instance != null &&
                    DataManager.Instance.IsSenpaiSeen(currC.CharacterIndex))
                {
                    outfitIcon = currC.GetCharacterFaceSVG();
                }
            }
            else
            {
                m_cgSpriteRends[i].SetActive(false);
                continue;
            }

            bool isLocked = true;

            if (currC != null)
            {
                isLocked = !DatabaseManager.Instance.GetCanSeeBdayCG(currC.CharacterIndex);
            }

            // SPECIAL CASE FOR AURORA
            if (currC.CharacterIndex == 23 && isLocked)
            {
                isLocked = !DatabaseManager.Instance.GetCanSeeBdayCG(24);
            }

            if (currC == null || isLocked)
            {
                string priceText = string.Empty;
                if (currC.OldDaysBeforeBday >= 0)
                {
                    priceText = string.Empty;
                }
                else
                {
                    priceText = BDAY_PRICE.ToString();
                }

                m_cgSpriteRends[i].ShowLocked(currC.CharacterBday, outfitIcon, priceText);
            }
            else
            {
                m_cgSpriteRends[i].sprite = ResourceLoader.GetResource(SpriteID.CGBdayStart + m_bdaySpriteCorrector[realIndex]);
                m_cgSpriteRends[i].ShowUnlocked();
            }
        }
    }

    /// <summary>
    /// The special tab always fills seven slots (0 to 6) and hides the rest, independent of the
    /// page index. Each slot's lock state mirrors the checks in _OnCGpressSpecial: Star Festival
    /// uses the outfit count, the others use HasUnlockedBigCG with the slot number.
    /// </summary>
    private void _PopulateSpecial()
    {
        if (DatabaseManager.Instance == null)
        {
            return;
        }

        int cgsExist = 7;

        for (int i = 0; i < MAX_ITEMS_PER_PAGE; i++)
        {
            if (i < cgsExist)
            {
                m_cgSpriteRends[i].SetActive(true);
            }
            else
            {
                m_cgSpriteRends[i].SetActive(false);
                continue;
            }
            switch (i)
            {
                case 0:
                    int totalValue = 0;
                    for (int j = 0; j < DataManager.MAN_NUMBER; j++)
                    {
                        if (DataManager.Instance.GetSpecialOutfitState(j, 0) > 0)
                        {
                            totalValue += 1;
                        }
                    }

                    bool isUnlockedSF = (totalValue >= (DataManager.MAN_NUMBER - 6));
                    if (GameParam.IsCheatBuild)
                    {
                        isUnlockedSF = true;
                    }

                    if (isUnlockedSF)
                    {
                        m_cgSpriteRends[i].ShowUnlocked(true, Translator.Translate(Translator.WordType.TANABATA1));
                    }
                    else
                    {
                        m_cgSpriteRends[i].ShowLocked(Translator.Translate(Translator.WordType.TANABATA1) + "\n" +
                                                      Translator.Translate(Translator.WordType.CG),
                                                      null, FULLCG_PRICE.ToString());
                    }

                    break;
                case 1:
                case 2:
                    if (!DataManager.Instance.HasUnlockedBigCG(i))
                    {
                        m_cgSpriteRends[i].ShowLocked(Translator.Translate(Translator.WordType.MENU11) + "\n" +
                                                      Translator.Translate(Translator.WordType.SCHOOLFEST1),
                                                      null, HALFCG_PRICE.ToString());
                    }
                    else
                    {
                        if (i == 1)
                        {
                            m_cgSpriteRends[i].ShowUnlocked(true, Translator.Translate(Translator.WordType.SCHOOLFEST20));
                        }
                        else
                        {
                            m_cgSpriteRends[i].ShowUnlocked(true, Translator.Translate(Translator.WordType.SCHOOLFEST21));
                        }
                    }
                    break;
                case 3:
                case 4:
                    if (!DataManager.Instance.HasUnlockedBigCG(i))
                    {
                        string priceText = string.Empty;
                        // The price, and with it the unlock button, appears only after the
                        // Halloween counter goes negative; before that the slot shows as locked
                        // and cannot be bought.
                        if (GameParam.DaysLeftHalloween < 0)
                        {
                            priceText = HALFCG_PRICE.ToString();
                        }

                        if (i == 3)
                        {
                            m_cgSpriteRends[i].ShowLocked(Translator.Translate(Translator.WordType.EXTRA235) + " CG",
                                                      null, priceText);
                        }
                        else if (i == 4)
                        {
                            m_cgSpriteRends[i].ShowLocked(Translator.Translate(Translator.WordType.EXTRA236) + " CG",
                                                      null, priceText);
                        }
                    }
                    else
                    {
                        if (i == 3)
                        {
                            m_cgSpriteRends[i].ShowUnlocked(true, Translator.Translate(Translator.WordType.EXTRA235) + " CG");
                        }
                        else
                        {
                            m_cgSpriteRends[i].ShowUnlocked(true, Translator.Translate(Translator.WordType.EXTRA236) + " CG");
                        }
                    }
                    break;
                case 5:
                    if (!DataManager.Instance.HasUnlockedBigCG(i))
                    {
                        string priceText = string.Empty;
                        if (GameParam.DaysLeftWinterChristmas < 0)
                        {
                            priceText = HALFCG_PRICE.ToString();
                        }

                        m_cgSpriteRends[i].ShowLocked(Translator.Translate(Translator.WordType.EXTRA331) + " CG",
                                                    null, priceText);
                    }
                    else
                    {
                        m_cgSpriteRends[i].ShowUnlocked(true, Translator.Translate(Translator.WordType.EXTRA331) + " CG");
                    }
                    break;
                case 6:
                    if (!DataManager.Instance.HasUnlockedBigCG(i))
                    {
                        string priceText = string.Empty;
                        if (GameParam.DaysLeftWhiteDay < 0)
                        {
                            priceText = HALFCG_PRICE.ToString();
                        }

                        m_cgSpriteRends[i].ShowLocked("White day CG",
                                                    null, priceText);
                    }
                    else
                    {
                        m_cgSpriteRends[i].ShowUnlocked(true, "White day CG");
                    }
                    break;
                default:
                    break;
            }
        }
    }
    /// <summary>
    /// Keeps the scroller handle in step with the page (1-based segment) before redrawing the
    /// slots.
    /// </summary>
    private void _UpdateScreen()
    {
        if (m_scrollButton != null)
        {
            m_scrollButton.CurrentSegment = m_currPageIndex + 1;
        }
        _PopulateImages();
    }
    #endregion
}
