/*
 * Drives one configurable popup scene whose layout, buttons and behaviour all depend on the
 * SetupType passed as the first initialization parameter. The variants are name entry, redeem
 * code, account input, login, quit confirmation, gem exchanges, multi-page notices and check-box
 * notices. _InitializeScene loads the popup prefab, hides every optional part, picks which popup
 * subtree (rootString) supplies the title, label and image, and wires the OK, cancel, arrow and
 * check-box buttons for that type. The handlers then share state through fields: m_nameStateIndex
 * steps the name and redeem flows, m_arrayCount pages through the text arrays, and m_valueToSet
 * carries the check-box choice until OK stores it. _UpdateScene copies the on-screen keyboard into
 * the input label each frame, and each close path goes through _OnExitScene, which saves data and
 * leaves through SceneManager.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using SVGImporter;
using System;
using PRIRORA.Ads;
using PRIRORA.UI;
using PRIRORA.Security;

public class GenericScene : Scene
{
    /// <summary>
    /// Selects the popup variant; it is read from param[0] and checked again by the button
    /// handlers. _InitializeScene's final switch has no default branch, so a value added here gets
    /// no OK or cancel wiring unless it is given a case there. _OnOkButtonPress falls back to a
    /// confirm sound plus exit for any value it does not list.
    /// </summary>
    public enum SetupType
    {
        TWITTER_LOGIN,
        FACEBOOK_LOGIN,
        NAME_CHANGE,
        GENERIC_ONE,
        QUIT_APPLICATION,
        REDEEM_CODE,
        CLOSET_POPUP,
        REFERRAL_POPUP,
        REFERRAL_POPUP_ONE,
        REFERRAL_POPUP_TWO,
        GENERIC_TWO,
        GENERIC_TWO_CHECKBOX,
        GENERIC_WITHCHECKBOX,
        GENERIC_WITHCHECKBOX_TANABATA,
        CONFIRM_TICKET,
        CONFIRM_PIE,
        CONFIRM_CANDY,
        CONFIRM_PILLOW,
    }

    /// <summary>
    /// Chooses which image popup subtree replaces the default "MIDDLE_CENTER/popup/" one. With NONE
    /// the default popup stays, the star animation is skipped and no feature image is assigned.
    /// </summary>
    public enum ImagePlacementStyle
    {
        CENTER,
        LEFT,
        RIGHT,
        NONE
    }

    /// <summary>
    /// Receives the typed account text for TWITTER_LOGIN, or an empty string for FACEBOOK_LOGIN;
    /// _OnOkButtonPress invokes it only after _OnExitScene has started leaving the scene.
    /// </summary>
    public delegate void ResultDeleg(string result);
    /// <summary>
    /// Called with no arguments once the last page of a GENERIC_TWO or GENERIC_TWO_CHECKBOX popup
    /// is confirmed, right after the exit is started.
    /// </summary>
    public delegate void EndDelegate();

    /// <summary>
    /// Replaced from param[0] during initialization; the default only matters if initialization
    /// returns early.
    /// </summary>
    private SetupType m_currType = SetupType.GENERIC_ONE;

    /// <summary>
    /// The instantiated GenericRoot prefab. If it is still null (no parameters, or the resource
    /// failed to load), _HasInitializeScene reports false.
    /// </summary>
    private GameObject m_rootObj;

    /// <summary>
    /// Holds the name typed in NAME_CHANGE step 0. Going back from step 1 restores it into the
    /// input label, and step 2 saves it.
    /// </summary>
    private string m_playerName = string.Empty;
    /// <summary>
    /// Holds the cafe name typed in NAME_CHANGE step 1; going back from step 2 restores it, and
    /// step 2 saves it together with m_playerName.
    /// </summary>
    private string m_cafeName = string.Empty;

    private ResultDeleg m_rDeleg;
    /// <summary>
    /// The text label under the input root. _UpdateScene overwrites it with the keyboard text, and
    /// its contents are read as the redeem code, the player or cafe name, or the TWITTER_LOGIN
    /// account string.
    /// </summary>
    private TextMesh m_inputMesh;

    /// <summary>
    /// Step counter shared by two flows. NAME_CHANGE uses 0 for player name, 1 for cafe name and 2
    /// for the summary; REDEEM_CODE uses 0 for code entry and 1 for showing the result.
    /// </summary>
    private int m_nameStateIndex;

    /// <summary>
    /// Set from param[3] for GENERIC_WITHCHECKBOX or param[1] for GENERIC_WITHCHECKBOX_TANABATA;
    /// other types keep NONE.
    /// </summary>
    private ImagePlacementStyle m_imgPlaceStyle = ImagePlacementStyle.NONE;
    private TextMesh m_titleText;
    /// <summary>
    /// Found under the chosen popup only when an image style is set. Tanabata paging swaps its
    /// graphic per page, so those handlers null-check it.
    /// </summary>
    private SVGRenderer m_imageFeatureRend;
    /// <summary>
    /// SVGAssetID.Size serves as the "no image" value in the icon checks below. It is replaced from
    /// param[4] for GENERIC_WITHCHECKBOX with a style, or from the first Tanabata asset.
    /// </summary>
    private SVGAssetID m_svgAssetToPlace = SVGAssetID.Size;

    /// <summary>
    /// Icons inside the default popup that mark the NAME_CHANGE step: icon1 is shown in step 1 and
    /// icon2 in step 2, and both are hidden at start.
    /// </summary>
    private GameObject m_nameIconOneObj;
    private GameObject m_nameIconTwoObj;

    private UIButton m_okButton;
    private UIButton m_cancelButton;

    /// <summary>
    /// Coin and gem counter group; hidden during initialization and shown again only by
    /// REDEEM_CODE.
    /// </summary>
    private GameObject m_lowerLeftObj;
    /// <summary>
    /// Star group of the closet tutorial, scaled up when CLOSET_POPUP opens.
    /// </summary>
    private GameObject m_starRoot;

    /// <summary>
    /// Collects each TextMeshPro that initialization finds and fills, across all variants.
    /// </summary>
    private List<TextMeshPro> m_TMPList = new List<TextMeshPro>();

    /// <summary>
    /// Mirrors whether the check mark is visible after the last toggle; it starts false. OK writes
    /// it to WILL_HIDE_POPUP, or writes it to PlayerPrefs as 1 or 0 for GENERIC_TWO_CHECKBOX.
    /// </summary>
    private bool m_valueToSet;
    /// <summary>
    /// Optional key from param[3] of the GENERIC_TWO variants. It is compared with GameParam keys
    /// to pick popup parts and ribbons; for GENERIC_TWO_CHECKBOX it is also the PlayerPrefs key
    /// written on the final OK, and the empty default means nothing is written.
    /// </summary>
    private string m_playerPrefKey = string.Empty;

    /// <summary>
    /// Per-page image assets for the Tanabata popup, indexed by m_arrayCount like the text arrays
    /// below.
    /// </summary>
    private SVGAssetID[] m_svgAssetsToPlace;
    private string[] m_superTextToPlace;
    /// <summary>
    /// Page bodies. Their length sets the page count for both paging flows, so the titles, super
    /// texts and assets passed alongside must be at least as long, because they are indexed with
    /// the same counter.
    /// </summary>
    private string[] m_textsToPlace;
    private string[] m_titlesToPlace;
    /// <summary>
    /// Current page index, kept between 0 and m_textsToPlace.Length - 1 by the next, forward and
    /// backward handlers.
    /// </summary>
    private int m_arrayCount;
    private TextMeshPro m_subText;
    private TextMeshPro m_superText;
    private UIButton m_forwardButton;
    private UIButton m_backwardButton;
    /// <summary>
    /// Taken from param[7] for the Tanabata popup. It only hides the check-box group; the box is
    /// still wired to a button.
    /// </summary>
    private bool m_hideCheckBox;

    private SVGRenderer m_iconLeftRenderer;
    private SVGRenderer m_iconCenterRenderer;
    private SVGRenderer m_iconRightRenderer;
    /// <summary>
    /// Three icon slots for the GENERIC_TWO variants, read as left, center and right. An entry
    /// equal to SVGAssetID.Size hides that slot.
    /// </summary>
    private SVGAssetID[] m_iconsToRender;

    /// <summary>
    /// Stored from param[5] for the GENERIC_TWO variants; it stays null otherwise and is then
    /// skipped.
    /// </summary>
    private EndDelegate m_eDeleg;

    private TextMeshPro m_topTMP;
    private TextMeshPro m_botTMP;
    private TextMeshPro m_titleTextTMP;
    private TextMeshPro m_labelTextTMP;

    private TextMeshPro m_ref0Info0;
    private TextMeshPro m_ref0Info1;
    private TextMeshPro m_ref0Info2;

    private TextMeshPro m_ref2Info0;
    private TextMeshPro m_ref2Label0;
    private TextMeshPro m_ref2Label1;
    private TextMeshPro m_ref2List0;
    private TextMeshPro m_ref2List1;

    private TextMeshPro m_checkBoxMessage;

    private TextMeshPro m_coffeeFrameTitle;
    private TextMeshPro m_coffeeFrameInfo;
    /// <summary>
    /// Count labels for the six photo slots of the starter-pack coffee frame, filled in slot order.
    /// </summary>
    private TextMeshPro[] m_countTextTMPs = new TextMeshPro[6];
    /// <summary>
    /// Texts for the coffee frame count labels, matched by index: slot 0 shows "x3" and slot 5
    /// shows "x1".
    /// </summary>
    private string[] m_countStrings = new string[]
    {
        "x3",
        "x2",
        "x1",
        "x3",
        "x2",
        "x1"
    };

    private TextMeshPro m_okButtonTMP;
    private TextMeshPro m_okButtonTMP2;
    private TextMeshPro m_cancelButtonTMP;
    private TextMeshPro m_cancelButtonTMP2;
    private TextMeshPro m_loginButtonTMP;
    private TextMeshPro m_loginButtonTMP2;

    private TextMeshPro m_coinTextMesh;
    private TextMeshPro m_gemTextMesh;
    /// <summary>
    /// The -1 start cannot equal a clamped count, which is at least 0, so the first _UpdateCounts
    /// call always writes the label.
    /// </summary>
    private int m_oldCoins = -1;
    private int m_oldGems = -1;

    /// <summary>
    /// Non-null only while a keyboard opened by _ShowKeyboard is in use. _UpdateScene polls it each
    /// frame and clears it once the keyboard is no longer active.
    /// </summary>
    private TouchScreenKeyboard m_keyBoard;

    /// <summary>
    /// Builds the popup from positional parameters: param[0] is the SetupType, and the meaning of
    /// the following entries depends on that type (see the branches below). Parts are hidden first,
    /// then the popup subtree is chosen, and finally the per-type switch wires the buttons, so
    /// later steps rely on the transforms found at the top.
    /// </summary>
    protected override void _InitializeScene(params object[] param)
    {
        // Without at least the SetupType there is nothing to build. m_rootObj stays null, so
        // _HasInitializeScene keeps reporting false.
        if (param == null || param.Length < 1)
        {
            return;
        }

        // Loads the shared popup prefab; every later lookup is a path relative to it.
        m_rootObj = ResourceLoader.GetResource(PrefabID.GenericRoot);
        if (m_rootObj == null)
        {
            return;
        }

        Transform bgRoot = m_rootObj.transform.FindChild("bg");
        // Scales the background so its world size follows the screen's pixel width and height.
        bgRoot.SetLossyScale(new Vector3(Screen.width, Screen.height, 1.0f));
        UILib.AutoPositionOnScreen(m_rootObj);

       //RIGHT ARROW
        Transform trf = m_rootObj.transform.FindChild("MIDDLE_CENTER/arrowForward");
        if (trf != null)
        {
            // The forward arrow is used only by the Tanabata pages. It is wired here for every
            // type, and _OnForwardButtonPress ignores other types.
            m_forwardButton = trf.AddDefaultButton(_OnForwardButtonPress);
            m_forwardButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress));
        }

        //LEFT ARROW
        trf = m_rootObj.transform.FindChild("MIDDLE_CENTER/arrowBack");
        if (trf != null)
        {
            m_backwardButton = trf.AddDefaultButton(_OnBackwardButtonPress);
            m_backwardButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress));
            // The back arrow starts hidden because paging always begins on page 0;
            // _OnForwardButtonPress shows it again.
            trf.SafeSetActive(false);
        }
        Transform starRoot = m_rootObj.transform.FindChild("MIDDLE_CENTER/stars");
        Transform starPosRoot = m_rootObj.transform.FindChild("MIDDLE_CENTER/starsPos");
        Transform checkBoxRoot = m_rootObj.transform.FindChild("MIDDLE_CENTER/checkBoxRoot");
        // The check-box group starts hidden; only the check-box variants turn it back on.
        checkBoxRoot.SafeSetActive(false);

        //CANCEL BUTTON
        Transform cancelButton = m_rootObj.transform.FindChild("MIDDLE_CENTER/cancel button");
        Transform cancelButtonText = cancelButton.FindChild("text");

        // Each button label exists twice, as "text" and as a nested "text/text", and both get the
        // same translated string so the two layers match.
        if (cancelButtonText)
        {
            m_cancelButtonTMP = cancelButtonText.GetComponent<TextMeshPro>();
            m_cancelButtonTMP.ChangeText(Translator.Translate(Translator.WordType.CANCEL));
            m_TMPList.Add(m_cancelButtonTMP);
        }

        Transform cancelButtonText2 = cancelButton.FindChild("text/text");
        if (cancelButtonText2)
        {
            m_cancelButtonTMP2 = cancelButtonText2.GetComponent<TextMeshPro>();
            m_cancelButtonTMP2.ChangeText(Translator.Translate(Translator.WordType.CANCEL));
            m_TMPList.Add(m_cancelButtonTMP2);
        }

        //OK BUTTON
        Transform okButton = m_rootObj.transform.FindChild("MIDDLE_CENTER/ok button");
        Transform okButtonText = okButton.FindChild("text");
        if (okButtonText)
        {
            m_okButtonTMP = okButtonText.GetComponent<TextMeshPro>();
            // NEXT is only a starting label; most variants relabel the OK button in the switch
            // below.
            m_okButtonTMP.ChangeText(Translator.Translate(Translator.WordType.NEXT));
            m_TMPList.Add(m_okButtonTMP);
        }

        Transform okButtonText2 = okButton.FindChild("text/text");
        if (okButtonText2)
        {
            m_okButtonTMP2 = okButtonText2.GetComponent<TextMeshPro>();
            m_okButtonTMP2.ChangeText(Translator.Translate(Translator.WordType.NEXT));
            m_TMPList.Add(m_okButtonTMP2);
        }
        //INPUT ROOT
        Transform inputRoot = m_rootObj.transform.FindChild("MIDDLE_CENTER/input root");

        //LOGIN BUTTON
        Transform loginButton = m_rootObj.transform.FindChild("MIDDLE_CENTER/fb button");
        Transform loginButtonText = loginButton.FindChild("text");

        if (loginButtonText)
        {
            m_loginButtonTMP = loginButtonText.GetComponent<TextMeshPro>();
            // The login button's two label layers get the ETC8 text; the button is hidden by every
            // variant except FACEBOOK_LOGIN.
            m_loginButtonTMP.ChangeText(Translator.Translate(Translator.WordType.ETC8));
            m_TMPList.Add(m_loginButtonTMP);
        }

        Transform loginButtonText2 = loginButton.FindChild("text/text");
        if (loginButtonText2)
        {
            m_loginButtonTMP2 = loginButtonText2.GetComponent<TextMeshPro>();
            m_loginButtonTMP2.ChangeText(Translator.Translate(Translator.WordType.ETC8));
            m_TMPList.Add(m_loginButtonTMP2);
        }

        Transform lowerLeftRoot = m_rootObj.transform.FindChild("LOWER_LEFT");
        if (lowerLeftRoot != null)
        {
            m_lowerLeftObj = lowerLeftRoot.gameObject;
            // This lookup fills the coin counter (m_coinTextMesh) from "coin/text" and starts the
            // sparkle animation on that counter's "sparkle root" sibling.
            Transform gemTextTrf = lowerLeftRoot.FindChild("coin/text");
            if (gemTextTrf != null)
            {
                m_coinTextMesh = gemTextTrf.GetComponent<TextMeshPro>();
                gemTextTrf.parent.FindChild("sparkle root").gameObject.AddSparkleAnimations(1.0f, 3.0f);
            }
            // Mirror of the coin lookup: "gem/text" fills m_gemTextMesh.
            Transform coinTextTrf = lowerLeftRoot.FindChild("gem/text");
            if (coinTextTrf != null)
            {
                m_gemTextMesh = coinTextTrf.GetComponent<TextMeshPro>();
                coinTextTrf.parent.FindChild("sparkle root").gameObject.AddSparkleAnimations(1.0f, 3.0f);
            }
            // The counters stay hidden unless REDEEM_CODE turns the group back on.
            m_lowerLeftObj.SetActive(false);
        }

        // The three icon slots are captured and hidden; only the GENERIC_TWO variants with an icon
        // array show them again.
        Transform iconLeft = m_rootObj.transform.FindChild("MIDDLE_CENTER/iconLeft");
        if (iconLeft != null)
        {
            m_iconLeftRenderer = iconLeft.GetComponent<SVGRenderer>();
        }
        iconLeft.SafeSetActive(false);

        Transform iconCenter = m_rootObj.transform.FindChild("MIDDLE_CENTER/iconCenter");
        if (iconCenter != null)
        {
            m_iconCenterRenderer = iconCenter.GetComponent<SVGRenderer>();
        }
        iconCenter.SafeSetActive(false);

        Transform iconRight = m_rootObj.transform.FindChild("MIDDLE_CENTER/iconRight");
        if (iconRight != null)
        {
            m_iconRightRenderer = iconRight.GetComponent<SVGRenderer>();
        } iconRight.SafeSetActive(false);

        Transform iconOne = m_rootObj.transform.FindChild("MIDDLE_CENTER/popup/icon1");
        Transform iconTwo = m_rootObj.transform.FindChild("MIDDLE_CENTER/popup/icon2");

        // These lookups have no null check, so the default popup is expected to contain icon1 and
        // icon2.
        m_nameIconOneObj = iconOne.gameObject;
        m_nameIconTwoObj = iconTwo.gameObject;

        m_nameIconOneObj.SetActive(false);
        m_nameIconTwoObj.SetActive(false);

        // A boxed value that is not a SetupType throws an InvalidCastException here.
        m_currType = (SetupType)param[0];

        //For Generic Scene
        string title = string.Empty;
        string label = string.Empty;
        // Layout for the GENERIC_TWO variants: [1] string[] titles, [2] string[] texts, optional
        // [3] pref key, optional [4] three-slot SVGAssetID[] icons, optional [5] EndDelegate.
        if (m_currType == SetupType.GENERIC_TWO_CHECKBOX ||
           m_currType == SetupType.GENERIC_TWO)
        {
            m_titlesToPlace = (string[])param[1];
            m_textsToPlace = (string[])param[2];

            if (param.Length >= 4)
            {
                m_playerPrefKey = (string)param[3];
            }

            if (param.Length >= 5)
            {
                // Slots 0, 1 and 2 are read below, so a non-null array needs at least three
                // entries.
                m_iconsToRender = (SVGAssetID[])param[4];
                if (m_iconsToRender != null)
                {
                    if (m_iconLeftRenderer != null)
                    {
                        // The save-data extra images stay visible only for the auto-save key. For
                        // example, with the auto-save key and a Size entry in slot 0, extra1
                        // remains shown; a real icon in slot 0 hides it in either case.
                        if (m_playerPrefKey != GameParam.AutoSavePlayerPrefKey)
                        {
                            Transform extraImage1 = m_rootObj.transform.FindChild("MIDDLE_CENTER/popupSaveData/extra1");
                            extraImage1.SafeSetActive(false);
                        }
                        // SVGAssetID.Size marks an empty slot, which hides that icon instead of
                        // loading a graphic.
                        if (m_iconsToRender[0] != SVGAssetID.Size)
                        {
                            //Display the first image on left
                            m_iconLeftRenderer.vectorGraphics = ResourceLoader.GetResource(m_iconsToRender[0]);
                            m_iconLeftRenderer.transform.SafeSetActive(true);
                            Transform extraImage1 = m_rootObj.transform.FindChild("MIDDLE_CENTER/popupSaveData/extra1");
                            extraImage1.SafeSetActive(false);
                        }
                        else
                        {
                            m_iconLeftRenderer.transform.SafeSetActive(false);
                        }
                      
                    }
                    if (m_iconCenterRenderer != null)
                    {
                        if (m_iconsToRender[1] != SVGAssetID.Size)
                        {
                            //Display the second image in the center
                            m_iconCenterRenderer.vectorGraphics = ResourceLoader.GetResource(m_iconsToRender[1]);
                            m_iconCenterRenderer.transform.SafeSetActive(true);
                        }
                        else
                        {
                            m_iconCenterRenderer.transform.SafeSetActive(false);
                        }

                    }
                    if (m_iconRightRenderer != null)
                    {
                        // Same rule for the right slot and extra2 as for the left slot and extra1.
                        if (m_playerPrefKey != GameParam.AutoSavePlayerPrefKey)
                        {
                            Transform extraImage2 = m_rootObj.transform.FindChild("MIDDLE_CENTER/popupSaveData/extra2");
                            extraImage2.SafeSetActive(false);
                        }
                        if (m_iconsToRender[2] != SVGAssetID.Size)
                        {
                            //Display the third image on right
                            m_iconRightRenderer.vectorGraphics = ResourceLoader.GetResource(m_iconsToRender[2]);
                            m_iconRightRenderer.transform.SafeSetActive(true);
                            Transform extraImage2 = m_rootObj.transform.FindChild("MIDDLE_CENTER/popupSaveData/extra2");
                            extraImage2.SafeSetActive(false);
                        }
                        else
                        {
                            m_iconRightRenderer.transform.SafeSetActive(false);
                        }
                    }
                }
            }

            // The end delegate is optional; without it the final page simply closes.
            if (param.Length >= 6)
            {
                m_eDeleg = (EndDelegate)param[5];
            }
        }
        else if (m_currType != SetupType.GENERIC_WITHCHECKBOX_TANABATA)
        {
            // Layout for the remaining types except Tanabata: [1] title, [2] label. An optional
            // [3] is a ResultDeleg for the login types or an ImagePlacementStyle for
            // GENERIC_WITHCHECKBOX, which can add [4] an SVGAssetID.
            title = (string)param[1];
            label = (string)param[2];
            if (param.Length > 3)
            {
                switch (m_currType)
                {
                    case SetupType.TWITTER_LOGIN:
                    case SetupType.FACEBOOK_LOGIN:
                        m_rDeleg = (ResultDeleg)param[3];
                        break;
                    case SetupType.GENERIC_WITHCHECKBOX:
                        m_imgPlaceStyle = (ImagePlacementStyle)param[3];
                        // The asset is only read when a style other than NONE is given, because
                        // NONE shows no feature image.
                        if (param.Length > 4 && m_imgPlaceStyle != ImagePlacementStyle.NONE)
                        {
                            m_svgAssetToPlace = (SVGAssetID)param[4];
                        }
                        break;
                }
            }
        }
        else
        {
            Debug.Log("TEST IF TANABATA");
            // Tanabata layout: [1] ImagePlacementStyle, [2] string[] titles, [3] string[] texts,
            // [4] SVGAssetID[] page images, [5] string[] super texts, optional [7] bool that hides
            // the check box.
            m_imgPlaceStyle = (ImagePlacementStyle)param[1];
            m_titlesToPlace = (string[])param[2];
            m_textsToPlace = (string[])param[3];
            m_svgAssetsToPlace = (SVGAssetID[])param[4];
            m_superTextToPlace = (string[])param[5];

            // The first page image becomes the initial feature graphic, so the asset array must
            // not be empty.
            m_svgAssetToPlace = m_svgAssetsToPlace[0];

            if (param.Length > 7)
            {
                m_hideCheckBox = (bool)param[7];
            }

            // The forward arrow is only needed when there is a second page; with one text it stays
            // as set above.
            if (m_textsToPlace.Length > 1)
            {
                m_forwardButton.transform.SafeSetActive(true);
            }
        }

        // Default popup subtree. The branches below can swap it, and every later "title",
        // "textTMP" and similar lookup is made under whatever it ends up as.
        string rootString = "MIDDLE_CENTER/popup/";

        // Any image style swaps the default popup for the matching image popup and starts the star
        // animation.
        if (m_imgPlaceStyle != ImagePlacementStyle.NONE)
        {
            Transform centerImage = m_rootObj.transform.FindChild(rootString);
            centerImage.SafeSetActive(false);

            starRoot.SafeSetActive(true);

            switch (m_imgPlaceStyle)
            {
                case ImagePlacementStyle.LEFT:
                    rootString = "MIDDLE_CENTER/popupImageLeft/";
                    break;
                case ImagePlacementStyle.RIGHT:
                    rootString = "MIDDLE_CENTER/popupImageRight/";
                    break;
                case ImagePlacementStyle.CENTER:
                    rootString = "MIDDLE_CENTER/popupImageCenter/";
                    break;
            }

            Transform popup = m_rootObj.transform.FindChild(rootString);
            popup.SafeSetActive(true);

            if (starRoot != null && starPosRoot != null)
            {
                // GetComponentsInChildren includes the root itself at index 0, and the loop skips
                // it. Star i then glides over 0.4 to the local position of entry i of starsPos, so
                // both hierarchies must list their children in the same order and count.
                Transform[] startRootChildren = starRoot.GetComponentsInChildren<Transform>();
                Transform[] starPosRootChildren = starPosRoot.GetComponentsInChildren<Transform>();

                for (int ii = 0; ii < startRootChildren.Length; ii++)
                {
                    if (startRootChildren[ii] != null && startRootChildren[ii] != starRoot)
                    {
                        startRootChildren[ii].gameObject.LerpLocalPosGameObject(starPosRootChildren[ii].localPosition, 0.4f);
                    }
                }
            }
        }

        // Tanabata swaps the style popup for a Tanabata-specific one for LEFT or CENTER. For RIGHT
        // or NONE, rootString is unchanged, so the same subtree is hidden and then shown again.
        if (m_currType == SetupType.GENERIC_WITHCHECKBOX_TANABATA)
        {
            Transform centerImage = m_rootObj.transform.FindChild(rootString);
            centerImage.SafeSetActive(false);
            if (m_imgPlaceStyle == ImagePlacementStyle.LEFT)
            {
                rootString = "MIDDLE_CENTER/popupImageLeftTanabata/";
            }
            else if (m_imgPlaceStyle == ImagePlacementStyle.CENTER)
            {
                rootString = "MIDDLE_CENTER/popupImageCenterTanabata/";
            }
            Transform popup = m_rootObj.transform.FindChild(rootString);
            popup.SafeSetActive(true);

        }

        // GENERIC_TWO_CHECKBOX always uses the save-data popup, whatever rootString was before.
        if (m_currType == SetupType.GENERIC_TWO_CHECKBOX)
        {
            Transform centerImage = m_rootObj.transform.FindChild(rootString);
            centerImage.SafeSetActive(false);

            rootString = "MIDDLE_CENTER/popupSaveData/";
            Transform popup = m_rootObj.transform.FindChild(rootString);

            // For the auto-save key, the "popup" child replaces "popupNonData" inside the
            // save-data popup.
            if(m_playerPrefKey == GameParam.AutoSavePlayerPrefKey)
            {
                Transform popupMulti = popup.FindChild("popupNonData");
                popupMulti.SafeSetActive(false);

                Transform popupMulti2 = popup.FindChild("popup");
                popupMulti2.SafeSetActive(true);
            }
            // The PreChristmasReminderKey swaps the normal ribbon for the Christmas ribbon.
            if (m_playerPrefKey == GameParam.PreChristmasReminderKey)
            {
                Transform ribbon = popup.FindChild("ribbon");
                ribbon.SafeSetActive(false);

                Transform ribbonChristmas = popup.FindChild("ribbonChristmas");
                ribbonChristmas.SafeSetActive(true);
            }
            popup.SafeSetActive(true);
        }

        // GENERIC_TWO uses the multi-page popup subtree.
        if (m_currType == SetupType.GENERIC_TWO)
        {
            Transform centerImage = m_rootObj.transform.FindChild(rootString);
            centerImage.SafeSetActive(false);
            rootString = "MIDDLE_CENTER/popupMulti/";
            Transform popup = m_rootObj.transform.FindChild(rootString);
            popup.SafeSetActive(true);
        }

        //Init Generic Scene
        Transform label2Trf = m_rootObj.transform.FindChild(rootString + "textTMP");
        // The label, title, image, super text and sub text are all looked up under the final
        // rootString, so each popup subtree needs children with these names.
        Transform imageCenterTrf = m_rootObj.transform.FindChild(rootString + "centerImage");
        //Text Mesh
        if (label2Trf != null)
        {
            m_labelTextTMP = label2Trf.GetComponent<TextMeshPro>();
            m_TMPList.Add(m_labelTextTMP);
        }
        // For the GENERIC_TWO and Tanabata variants, label is still empty here; their switch cases
        // fill the label from the text arrays instead.
        if (m_labelTextTMP != null)
        {
            m_labelTextTMP.text = label;
        }
        // The same "title" child is read both as a legacy TextMesh and as a TextMeshPro, and both
        // get the title. A popup without a "title" child throws here.
        m_titleText = m_rootObj.transform.FindChild(rootString + "title").GetComponent<TextMesh>();
        m_titleTextTMP = m_rootObj.transform.FindChild(rootString + "title").GetComponent<TextMeshPro>();
        m_TMPList.Add(m_titleTextTMP);
        m_titleText.ChangeText(title);
        m_titleTextTMP.ChangeText(title);
        //Image Feature
        Transform imageFeatureTrf = m_rootObj.transform.FindChild(rootString + "imageFeature");
        // The feature graphic is assigned only for image styles, using the asset chosen above.
        if (m_imgPlaceStyle != ImagePlacementStyle.NONE)
        {
            m_imageFeatureRend = imageFeatureTrf.GetComponent<SVGRenderer>();
            if (m_imageFeatureRend != null)
            {
                m_imageFeatureRend.vectorGraphics = ResourceLoader.GetResource(m_svgAssetToPlace);
            }
        }

        //Super Text
        Transform superText = m_rootObj.transform.FindChild(rootString + "superText");
        // The super and sub texts are optional, so they are null-checked; only the Tanabata case
        // writes to them.
        if (superText != null)
        {
            m_superText = superText.GetComponent<TextMeshPro>();
            m_TMPList.Add(m_superText);
        }

        //Sub Text
        Transform subText = m_rootObj.transform.FindChild(rootString + "subText");
        if (subText != null)
        {
            m_subText = subText.GetComponent<TextMeshPro>();
            m_TMPList.Add(m_subText);
        }

      //Specific Inits
        switch (m_currType)
        {
            // Per-type wiring. Each case decides which of the cancel, input, login and OK buttons
            // stay visible, what they say and which handler each one calls.
            case SetupType.NAME_CHANGE:
                // GameParam flags for the name flow; WillReset is set back to true by
                // _OnExitScene.
                GameParam.WillShowName = false;
                GameParam.WillCloseMenu = true;
                loginButton.gameObject.SetActive(false);
                GameParam.WillReset = false;
                if (cancelButton != null)
                {
                    // In NAME_CHANGE, cancel means "back one step" (_OnPrevButtonPress), not exit,
                    // and plays the cancel sound first.
                    m_cancelButton = cancelButton.AddDefaultButton(() =>
                    {
                        if (SoundManager.Instance != null)
                        {
                            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
                        }

                        _OnPrevButtonPress();
                    });

                    m_cancelButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress));
                    Transform textTrans = cancelButton.FindChild("text");
                    MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();
                    // While the button is pressed, the outer label drops to y -3.48 and its
                    // renderer turns off; on release it returns to y 5 and shows again.
                    m_cancelButton.HoverOffDeleg = () =>
                    {
                        textTrans.localPosition = new Vector3(0f, 5f, 0f);
                        textMesh.enabled = true;
                    };
                    m_cancelButton.HoverOverDeleg = () =>
                    {
                        textTrans.localPosition = new Vector3(0f, -3.48f, 0f);
                        textMesh.enabled = false;
                    };
                    cancelButton.GetChild(0).ChangeText(Translator.Translate(Translator.WordType.BACK));
                    cancelButton.GetChild(0).GetChild(0).ChangeText(Translator.Translate(Translator.WordType.BACK));

                    // Hidden in step 0 because there is no earlier step; _OnOkButtonPress shows it
                    // on entering step 1.
                    cancelButton.gameObject.SetActive(false);
                }

                m_inputMesh = inputRoot.FindChild("text").GetComponent<TextMesh>();
                m_inputMesh.text = "Barista";
                if (DataManager.Instance != null)
                {
                    // The saved player name replaces the "Barista" placeholder, with newlines
                    // turned into spaces so the label stays on one line.
                    m_inputMesh.text = DataManager.Instance.Get(DataManager.DataID.PlayerName).ToString().Replace('\n', ' ');
                }
                okButton.GetChild(0).ChangeText(Translator.Translate(Translator.WordType.NEXT));
                okButton.GetChild(0).GetChild(0).ChangeText(Translator.Translate(Translator.WordType.NEXT));

                m_labelTextTMP.alignment = TextAlignmentOptions.Top;

                // With cancel hidden, OK is centred at x 0; step 1 moves it right to make room.
                Vector3 confirmPos = okButton.localPosition;
                confirmPos.x = 0f;
                okButton.localPosition = confirmPos;

                m_okButton = okButton.AddDefaultButton(() =>
                {
                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
                    }

                    _OnOkButtonPress();
                });

                m_okButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));
                Transform textTrans2 = okButton.FindChild("text");
                MeshRenderer textMesh2 = textTrans2.GetComponent<MeshRenderer>();
                m_okButton.HoverOffDeleg = () =>
                {
                    textTrans2.localPosition = new Vector3(0f, 5f, 0f);
                    textMesh2.enabled = true;
                };
                m_okButton.HoverOverDeleg = () =>
                {
                    textTrans2.localPosition = new Vector3(0f, -3.48f, 0f);
                    textMesh2.enabled = false;
                };

                // Tapping the input field opens the keyboard; _UpdateScene then copies what is
                // typed into m_inputMesh.
                Transform inputChild = inputRoot.FindChild("input");
                if (inputChild != null)
                {
                    inputChild.AddDefaultButton(() =>
                    {
                        _ShowKeyboard(string.Empty);
                    });
                }
                break;
            case SetupType.REDEEM_CODE:
                // The redeem flow reuses m_nameStateIndex: step 0 is code entry and step 1 shows
                // the result.
                GameParam.WillReset = false;
                loginButton.gameObject.SetActive(false);
                //LOWER LEFT
                m_lowerLeftObj.SetActive(true);
                // isFirst set to true writes the current counts directly instead of animating from
                // the -1 start values.
                _UpdateCounts(true);
                if (cancelButton != null)
                {

                    m_cancelButton = cancelButton.AddDefaultButton(_OnPrevButtonPress);
                    m_cancelButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress));
                    Transform textTrans = cancelButton.FindChild("text");
                    MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();
                    m_cancelButton.HoverOffDeleg = () =>
                    {
                        textTrans.localPosition = new Vector3(0f, 5f, 0f);
                        textMesh.enabled = true;
                    };
                    m_cancelButton.HoverOverDeleg = () =>
                    {
                        textTrans.localPosition = new Vector3(0f, -3.48f, 0f);
                        textMesh.enabled = false;
                    };
                    cancelButton.GetChild(0).ChangeText(Translator.Translate(Translator.WordType.BACK));
                    cancelButton.GetChild(0).GetChild(0).ChangeText(Translator.Translate(Translator.WordType.BACK));

                    // Cancel is wired but hidden, so leaving the redeem popup goes through OK on
                    // the result step.
                    cancelButton.gameObject.SetActive(false);
                }

                // Moves the input field down 18 units; EXTRA70 fills it as the initial text.
                inputRoot.localPosition += Vector3.down * 18f;
                m_inputMesh = inputRoot.FindChild("text").GetComponent<TextMesh>();
                m_inputMesh.text = Translator.Translate(Translator.WordType.EXTRA70);
                okButton.GetChild(0).ChangeText(Translator.Translate(Translator.WordType.NEXT));
                okButton.GetChild(0).GetChild(0).ChangeText(Translator.Translate(Translator.WordType.NEXT));

                Vector3 confirmPos2 = okButton.localPosition;
                confirmPos2.x = 0f;
                okButton.localPosition = confirmPos2;

                m_okButton = okButton.AddDefaultButton(_OnOkButtonPress);
                m_okButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));
                Transform redeemTextTrans = okButton.FindChild("text");
                MeshRenderer redeemTextMesh = redeemTextTrans.GetComponent<MeshRenderer>();
                m_okButton.HoverOffDeleg = () =>
                {
                    redeemTextTrans.localPosition = new Vector3(0f, 5f, 0f);
                    redeemTextMesh.enabled = true;
                };
                m_okButton.HoverOverDeleg = () =>
                {
                    redeemTextTrans.localPosition = new Vector3(0f, -3.48f, 0f);
                    redeemTextMesh.enabled = false;
                };

                Transform inputChilds = inputRoot.FindChild("input");
                if (inputChilds != null)
                {
                    inputChilds.AddDefaultButton(() =>
                    {
                        _ShowKeyboard(string.Empty);
                    });
                }
                break;
            // TWITTER_LOGIN keeps cancel visible as a way back (which exits) and OK sends the
            // typed text through m_rDeleg.
            case SetupType.TWITTER_LOGIN:
                loginButton.gameObject.SetActive(false);
                GameParam.WillReset = false;
                if (cancelButton != null)
                {
                    m_cancelButton = cancelButton.AddDefaultButton(_OnPrevButtonPress);
                    m_cancelButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress));
                    Transform textTrans = cancelButton.FindChild("text");
                    MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();
                    m_cancelButton.HoverOffDeleg = () =>
                    {
                        textTrans.localPosition = new Vector3(0f, 5f, 0f);
                        textMesh.enabled = true;
                    };
                    m_cancelButton.HoverOverDeleg = () =>
                    {
                        textTrans.localPosition = new Vector3(0f, -3.48f, 0f);
                        textMesh.enabled = false;
                    };
                }

                m_inputMesh = inputRoot.FindChild("text").GetComponent<TextMesh>();
                m_inputMesh.text = Translator.Translate(Translator.WordType.EXTRA71);
                okButton.GetChild(0).ChangeText(Translator.Translate(Translator.WordType.OK));
                okButton.GetChild(0).GetChild(0).ChangeText(Translator.Translate(Translator.WordType.OK));

                m_okButton = okButton.AddDefaultButton(_OnOkButtonPress);
                m_okButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));
                Transform textTrans4 = okButton.FindChild("text");
                MeshRenderer textMesh4 = textTrans4.GetComponent<MeshRenderer>();
                m_okButton.HoverOffDeleg = () =>
                {
                    textTrans4.localPosition = new Vector3(0f, 5f, 0f);
                    textMesh4.enabled = true;
                };
                m_okButton.HoverOverDeleg = () =>
                {
                    textTrans4.localPosition = new Vector3(0f, -3.48f, 0f);
                    textMesh4.enabled = false;
                };
                // Top alignment is set only when the label transform exists, since m_labelTextTMP
                // would otherwise be null.
                if (label2Trf != null)
                {
                    m_labelTextTMP.alignment = TextAlignmentOptions.Top;
                }


                Transform inputChildAccount = inputRoot.FindChild("input");
                if (inputChildAccount != null)
                {
                    inputChildAccount.AddDefaultButton(() =>
                    {
                        _ShowKeyboard(string.Empty);
                    });
                }
                break;
            // Cancel closes only the popup; OK in _OnOkButtonPress saves and quits the
            // application.
            case SetupType.QUIT_APPLICATION:
                GameParam.WillCloseMenu = true;
                if (cancelButton != null)
                {
                    m_cancelButton = cancelButton.AddDefaultButton(() =>
                    {
                        if (SoundManager.Instance != null)
                        {
                            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
                        }
                        _OnExitScene();
                    });
                    m_cancelButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress));

                    Transform textTrans = cancelButton.FindChild("text");
                    MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();
                    m_cancelButton.HoverOffDeleg = () =>
                    {
                        textTrans.localPosition = new Vector3(0f, 5f, 0f);
                        textMesh.enabled = true;
                    };
                    m_cancelButton.HoverOverDeleg = () =>
                    {
                        textTrans.localPosition = new Vector3(0f, -3.48f, 0f);
                        textMesh.enabled = false;
                    };
                }

                //Other buttons
                inputRoot.gameObject.SetActive(false);
                // The quit popup has no text input or login button.
                loginButton.gameObject.SetActive(false);

                okButton.GetChild(0).ChangeText(Translator.Translate(Translator.WordType.OK));
                okButton.GetChild(0).GetChild(0).ChangeText(Translator.Translate(Translator.WordType.OK));
                m_okButton = okButton.AddDefaultButton(_OnOkButtonPress);
                m_okButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));

                // During the SUSPEND_GAME_TEXT tutorial state the OK button is hidden, leaving
                // only cancel.
                if (GameParam.CurrentTutorialState == GameParam.TutorialState.SUSPEND_GAME_TEXT)
                {
                    okButton.gameObject.SetActive(false);
                }
                break;
            // Gem exchange confirmation: OK spends gems in _OnOkButtonPress and cancel closes with
            // no change.
            case SetupType.CONFIRM_TICKET:
                inputRoot.SafeSetActive(false);
                loginButton.SafeSetActive(false);

                okButton.GetChild(0).ChangeText(Translator.Translate(Translator.WordType.OK));
                okButton.GetChild(0).GetChild(0).ChangeText(Translator.Translate(Translator.WordType.OK));
                m_okButton = okButton.AddDefaultButton(_OnOkButtonPress);
                m_okButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));



                // The centre image shows the exchange graphic; the label moves down to y -200
                // below it.
                imageCenterTrf.SafeSetActive(true);
                if (imageCenterTrf != null)
                {
                    SVGRenderer ticketImgRend = imageCenterTrf.GetComponent<SVGRenderer>();
                    if (ticketImgRend != null)
                    {
                        ticketImgRend.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.ConvertGemToImage);
                    }
                }

                if (label2Trf != null)
                {
                    m_labelTextTMP.alignment = TextAlignmentOptions.Top;
                    Vector3 posTrf = label2Trf.localPosition;
                    posTrf.y = -200f;
                    label2Trf.localPosition = posTrf;
                }
                if (cancelButton != null)
                {
                    m_cancelButton = cancelButton.AddDefaultButton(_OnExitScene);

                    m_cancelButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress));

                    Transform textTrans = cancelButton.FindChild("text");
                    MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();
                    m_cancelButton.HoverOffDeleg = () =>
                    {
                        textTrans.localPosition = new Vector3(0f, 5f, 0f);
                        textMesh.enabled = true;
                    };
                    m_cancelButton.HoverOverDeleg = () =>
                    {
                        textTrans.localPosition = new Vector3(0f, -3.48f, 0f);
                        textMesh.enabled = false;
                    };
                }
                break;
            // Same layout as the ticket exchange, with an image loaded by resource path.
            case SetupType.CONFIRM_PIE:
                inputRoot.SafeSetActive(false);
                loginButton.SafeSetActive(false);

                okButton.GetChild(0).ChangeText(Translator.Translate(Translator.WordType.OK));
                okButton.GetChild(0).GetChild(0).ChangeText(Translator.Translate(Translator.WordType.OK));
                m_okButton = okButton.AddDefaultButton(_OnOkButtonPress);
                m_okButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));



                imageCenterTrf.SafeSetActive(true);
                if (imageCenterTrf != null)
                {
                    SVGRenderer ticketImgRend = imageCenterTrf.GetComponent<SVGRenderer>();
                    if (ticketImgRend != null)
                    {
                        ticketImgRend.vectorGraphics = Resources.Load<SVGAsset>("Source/PreHalloween/gemtopie");
                    }
                }

                if (label2Trf != null)
                {
                    m_labelTextTMP.alignment = TextAlignmentOptions.Top;
                    Vector3 posTrf = label2Trf.localPosition;
                    posTrf.y = -200f;
                    label2Trf.localPosition = posTrf;
                }
                if (cancelButton != null)
                {
                    m_cancelButton = cancelButton.AddDefaultButton(_OnExitScene); 

                    m_cancelButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress));

                    Transform textTrans = cancelButton.FindChild("text");
                    MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();
                    m_cancelButton.HoverOffDeleg = () =>
                    {
                        textTrans.localPosition = new Vector3(0f, 5f, 0f);
                        textMesh.enabled = true;
                    };
                    m_cancelButton.HoverOverDeleg = () =>
                    {
                        textTrans.localPosition = new Vector3(0f, -3.48f, 0f);
                        textMesh.enabled = false;
                    };
                }
                break;
            case SetupType.CONFIRM_CANDY:
                inputRoot.SafeSetActive(false);
                loginButton.SafeSetActive(false);

                okButton.GetChild(0).ChangeText(Translator.Translate(Translator.WordType.OK));
                okButton.GetChild(0).GetChild(0).ChangeText(Translator.Translate(Translator.WordType.OK));
                m_okButton = okButton.AddDefaultButton(_OnOkButtonPress);
                m_okButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));

                imageCenterTrf.SafeSetActive(true);

                if(imageCenterTrf != null)
                {
                    // The candy exchange image is drawn at 1.5 times scale.
                    imageCenterTrf.localScale = Vector2.one * 1.5f;

                    SVGRenderer ticketImgRend = imageCenterTrf.GetComponent<SVGRenderer>();
                    if(ticketImgRend != null)
                    {
                        ticketImgRend.vectorGraphics = Resources.Load<SVGAsset>("Source/PreChristmas Event/Gatcha Xmas/icn_GemToCandyCane");
                    }
                }

                if (label2Trf != null)
                {
                    m_labelTextTMP.alignment = TextAlignmentOptions.Top;
                    Vector3 posTrf = label2Trf.localPosition;
                    posTrf.y = -200f;
                    label2Trf.localPosition = posTrf;
                }
                if (cancelButton != null)
                {
                    m_cancelButton = cancelButton.AddDefaultButton(_OnExitScene);

                    m_cancelButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress));

                    Transform textTrans = cancelButton.FindChild("text");
                    MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();
                    m_cancelButton.HoverOffDeleg = () =>
                    {
                        textTrans.localPosition = new Vector3(0f, 5f, 0f);
                        textMesh.enabled = true;
                    };
                    m_cancelButton.HoverOverDeleg = () =>
                    {
                        textTrans.localPosition = new Vector3(0f, -3.48f, 0f);
                        textMesh.enabled = false;
                    };
                }
                break;
            // Same as the candy exchange, with the pillow graphic.
            case SetupType.CONFIRM_PILLOW:
                inputRoot.SafeSetActive(false);
                loginButton.SafeSetActive(false);

                okButton.GetChild(0).ChangeText(Translator.Translate(Translator.WordType.OK));
                okButton.GetChild(0).GetChild(0).ChangeText(Translator.Translate(Translator.WordType.OK));
                m_okButton = okButton.AddDefaultButton(_OnOkButtonPress);
                m_okButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));

                imageCenterTrf.SafeSetActive(true);

                if(imageCenterTrf != null)
                {
                    imageCenterTrf.localScale = Vector2.one * 1.5f;

                    SVGRenderer ticketImgRend = imageCenterTrf.GetComponent<SVGRenderer>();
                    if(ticketImgRend != null)
                    {
                        ticketImgRend.vectorGraphics = Resources.Load<SVGAsset>("Source/PajamaTracker/svg/icn_gem_to_pillow_ribbon");
                    }
                }

                if (label2Trf != null)
                {
                    m_labelTextTMP.alignment = TextAlignmentOptions.Top;
                    Vector3 posTrf = label2Trf.localPosition;
                    posTrf.y = -200f;
                    label2Trf.localPosition = posTrf;
                }
                if (cancelButton != null)
                {
                    m_cancelButton = cancelButton.AddDefaultButton(_OnExitScene);

                    m_cancelButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress));

                    Transform textTrans = cancelButton.FindChild("text");
                    MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();
                    m_cancelButton.HoverOffDeleg = () =>
                    {
                        textTrans.localPosition = new Vector3(0f, 5f, 0f);
                        textMesh.enabled = true;
                    };
                    m_cancelButton.HoverOverDeleg = () =>
                    {
                        textTrans.localPosition = new Vector3(0f, -3.48f, 0f);
                        textMesh.enabled = false;
                    };
                }
                break;
            // Single-button notices: cancel is wired but hidden, and OK closes through the default
            // branch of _OnOkButtonPress.
            case SetupType.GENERIC_ONE:
            case SetupType.CLOSET_POPUP:
            case SetupType.REFERRAL_POPUP:
            case SetupType.REFERRAL_POPUP_ONE:
            case SetupType.REFERRAL_POPUP_TWO:

                if (cancelButton != null)
                {
                    m_cancelButton = cancelButton.AddDefaultButton(_OnExitScene);
                    m_cancelButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress));

                    Transform textTrans = cancelButton.FindChild("text");
                    MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();
                    m_cancelButton.HoverOffDeleg = () =>
                    {
                        textTrans.localPosition = new Vector3(0f, 5f, 0f);
                        textMesh.enabled = true;
                    };
                    m_cancelButton.HoverOverDeleg = () =>
                    {
                        textTrans.localPosition = new Vector3(0f, -3.48f, 0f);
                        textMesh.enabled = false;
                    };
                }

                //Other buttons
                cancelButton.gameObject.SetActive(false);
                inputRoot.gameObject.SetActive(false);
                loginButton.gameObject.SetActive(false);
                // Sets the whole local position to (0, -337.8, 0), so OK is also centred
                // horizontally.
                okButton.localPosition = Vector3.down * 337.8f;

                // The closet tutorial shows an extra child with two texts and grows its stars to
                // 2.5 times over 0.5.
                if (m_currType == SetupType.CLOSET_POPUP)
                {
                    m_rootObj.transform.FindChild("MIDDLE_CENTER/popup/closet tutorial").gameObject.SetActive(true);
                    okButton.GetChild(0).ChangeText(Translator.Translate(Translator.WordType.EXTRA72));
                    okButton.GetChild(0).GetChild(0).ChangeText(Translator.Translate(Translator.WordType.EXTRA72));

                    m_starRoot = m_rootObj.transform.FindChild("MIDDLE_CENTER/popup/closet tutorial/star root").gameObject;

                    Transform topTmp = m_rootObj.transform.FindChild("MIDDLE_CENTER/popup/closet tutorial/topTMP");
                    if (topTmp != null)
                    {
                        m_topTMP = topTmp.GetComponent<TextMeshPro>();
                        m_topTMP.ChangeText(Translator.Translate(Translator.WordType.CLOSETUTORIAL1));
                        m_TMPList.Add(m_topTMP);
                    }

                    Transform botTmp = m_rootObj.transform.FindChild("MIDDLE_CENTER/popup/closet tutorial/botTMP");
                    if (botTmp != null)
                    {
                        m_botTMP = botTmp.GetComponent<TextMeshPro>();
                        m_botTMP.ChangeText(Translator.Translate(Translator.WordType.CLOSETUTORIAL2));
                        m_TMPList.Add(m_botTMP);
                    }

                    m_starRoot.LerpLocalScaleGameObject(Vector3.one * 2.5f, 0.5f);
                }
                else if (m_currType == SetupType.REFERRAL_POPUP)
                {
                    // REFERRAL_POPUP and REFERRAL_POPUP_ONE fill the same three "referral info"
                    // texts, with different word entries for the first two lines.
                    Transform referralInfoTrf = m_rootObj.transform.FindChild("MIDDLE_CENTER/popup/referral info");
                    referralInfoTrf.SafeSetActive(true);

                    Transform referralSmallInfo = referralInfoTrf.FindChild("0");
                    m_ref0Info0 = referralSmallInfo.GetComponent<TextMeshPro>();
                    m_ref0Info0.ChangeText(Translator.Translate(Translator.WordType.REFERRAL11));
                    m_TMPList.Add(m_ref0Info0);

                    Transform referralSmallInfo1 = referralInfoTrf.FindChild("1");
                    m_ref0Info1 = referralSmallInfo1.GetComponent<TextMeshPro>();
                    m_ref0Info1.ChangeText(Translator.Translate(Translator.WordType.REFERRAL12));
                    m_TMPList.Add(m_ref0Info1);

                    Transform referralSmallInfo2 = referralInfoTrf.FindChild("2");
                    m_ref0Info2 = referralSmallInfo2.GetComponent<TextMeshPro>();
                    m_ref0Info2.ChangeText(Translator.Translate(Translator.WordType.REFERRAL13));
                    m_TMPList.Add(m_ref0Info2);

                    okButton.GetChild(0).ChangeText(Translator.Translate(Translator.WordType.OK));
                    okButton.GetChild(0).GetChild(0).ChangeText(Translator.Translate(Translator.WordType.OK));
                }
                else if (m_currType == SetupType.REFERRAL_POPUP_ONE)
                {
                    Transform referralInfoTrf1 = m_rootObj.transform.FindChild("MIDDLE_CENTER/popup/referral info");
                    referralInfoTrf1.SafeSetActive(true);

                    Transform referralSmallInfo3 = referralInfoTrf1.FindChild("0");
                    m_ref0Info0 = referralSmallInfo3.GetComponent<TextMeshPro>();
                    m_ref0Info0.ChangeText(Translator.Translate(Translator.WordType.REFERRAL18));
                    m_TMPList.Add(m_ref0Info0);

                    Transform referralSmallInfo4 = referralInfoTrf1.FindChild("1");
                    m_ref0Info1 = referralSmallInfo4.GetComponent<TextMeshPro>();
                    m_ref0Info1.ChangeText(Translator.Translate(Translator.WordType.REFERRAL10));
                    m_TMPList.Add(m_ref0Info1);

                    Transform referralSmallInfo5 = referralInfoTrf1.FindChild("2");
                    m_ref0Info2 = referralSmallInfo5.GetComponent<TextMeshPro>();
                    m_ref0Info2.ChangeText(Translator.Translate(Translator.WordType.REFERRAL13));
                    m_TMPList.Add(m_ref0Info2);

                    okButton.GetChild(0).ChangeText(Translator.Translate(Translator.WordType.NEXT));
                    okButton.GetChild(0).GetChild(0).ChangeText(Translator.Translate(Translator.WordType.NEXT));
                }
                else if (m_currType == SetupType.REFERRAL_POPUP_TWO)
                {
                    // The second referral layout shows a text line plus two labelled columns.
                    Transform referralInfoTrf2 = m_rootObj.transform.FindChild("MIDDLE_CENTER/popup/referral info 2");
                    referralInfoTrf2.SafeSetActive(true);

                    Transform referralSmallInfoTrf = referralInfoTrf2.FindChild("0");
                    m_ref2Info0 = referralSmallInfoTrf.GetComponent<TextMeshPro>();
                    m_ref2Info0.ChangeText(Translator.Translate(Translator.WordType.REFERRAL20));
                    m_TMPList.Add(m_ref2Info0);

                    Transform referralSmallInfoTrf1 = referralInfoTrf2.FindChild("1");
                    m_ref2Label0 = referralSmallInfoTrf1.GetComponent<TextMeshPro>();
                    m_ref2Label0.ChangeText(Translator.Translate(Translator.WordType.EXTRA68));
                    m_TMPList.Add(m_ref2Label0);

                    Transform referralTrf0 = referralInfoTrf2.FindChild("1/0");
                    m_ref2List0 = referralTrf0.GetComponent<TextMeshPro>();
                    // The two column lists are paired by line, so the first row reads 1 against 50
                    // and the last row 100 against 5000; editing one list means keeping the
                    // other's line count equal.
                    m_ref2List0.ChangeText("1\n5\n10\n100");
                    m_TMPList.Add(m_ref2List0);

                    Transform referralSmallTrf2 = referralInfoTrf2.FindChild("2");
                    m_ref2Label1 = referralSmallTrf2.GetComponent<TextMeshPro>();
                    m_ref2Label1.ChangeText(Translator.Translate(Translator.WordType.GEMS));
                    m_TMPList.Add(m_ref2Label1);

                    Transform referralTrf1 = referralInfoTrf2.FindChild("2/0");
                    m_ref2List1 = referralTrf1.GetComponent<TextMeshPro>();
                    m_ref2List1.ChangeText("50\n250\n500\n5000");
                    m_TMPList.Add(m_ref2List1);

                    okButton.GetChild(0).ChangeText(Translator.Translate(Translator.WordType.OK));
                    okButton.GetChild(0).GetChild(0).ChangeText(Translator.Translate(Translator.WordType.OK));
                }
                else
                {
                    okButton.GetChild(0).ChangeText(Translator.Translate(Translator.WordType.OK));
                    okButton.GetChild(0).GetChild(0).ChangeText(Translator.Translate(Translator.WordType.OK));
                }

                // This OK is wired after the label choice for every notice type above.
                m_okButton = okButton.AddDefaultButton(_OnOkButtonPress);
                m_okButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));

                if (GameParam.CurrentTutorialState == GameParam.TutorialState.SUSPEND_GAME_TEXT)
                {
                    okButton.gameObject.SetActive(false);
                }

                // When the starter pack is due, a coffee frame prefab is placed on top of the
                // notice and OK moves further down to y -478 to clear it.
                if(GameParam.WillGiveStarterPack)
                {
                    GameObject coffeeFrame = Resources.Load("Prefabs/coffee frame") as GameObject;
                    if (coffeeFrame != null)
                    {
                        coffeeFrame = UnityEngine.Object.Instantiate(coffeeFrame) as GameObject;
                        // Slots "0" to "5" under "photo root 1" get the count strings in order; a
                        // missing slot is skipped and its entry in m_countTextTMPs stays null.
                        Transform[] photoPosOrder = new Transform[6];
                        for (int ii = 0; ii < photoPosOrder.Length; ii++)
                        {
                            photoPosOrder[ii] = coffeeFrame.transform.FindChild("photo root 1/" + ii + "/count");

                            if (photoPosOrder[ii] != null)
                            {
                                m_countTextTMPs[ii] = photoPosOrder[ii].GetComponent<TextMeshPro>();
                                m_countTextTMPs[ii].ChangeText(m_countStrings[ii]);
                                m_TMPList.Add(m_countTextTMPs[ii]);
                            }
                        }

                        Transform frameTitle = coffeeFrame.transform.FindChild("ribbon/frameTitle");
                        if (frameTitle != null)
                        {
                            m_coffeeFrameTitle = frameTitle.GetComponent<TextMeshPro>();
                            m_coffeeFrameTitle.ChangeText(Translator.Translate(Translator.WordType.TUTORIAL21));
                            m_TMPList.Add(m_coffeeFrameTitle);
                        }

                        Transform frameInfo = coffeeFrame.transform.FindChild("text");
                        if (frameInfo != null)
                        {
                            m_coffeeFrameInfo = frameInfo.GetComponent<TextMeshPro>();
                            m_coffeeFrameInfo.ChangeText(Translator.Translate(Translator.WordType.TUTORIAL22));
                            m_TMPList.Add(m_coffeeFrameInfo);
                        }

                        // Parenting it under the popup root ties the frame to the popup's objects;
                        // scale and world position are then set explicitly.
                        coffeeFrame.transform.parent = m_rootObj.transform;
                        coffeeFrame.transform.localScale = Vector3.one;
                        coffeeFrame.transform.position = Vector3.up* 32f;
                    }

                    okButton.localPosition = Vector3.down * 478f;
                }
                break;
            // Notice with a "don't show again" style check box; cancel is hidden, so OK is the
            // only way out.
            case SetupType.GENERIC_WITHCHECKBOX:
                checkBoxRoot.SafeSetActive(true);
                cancelButton.SafeSetActive(false);
                inputRoot.SafeSetActive(false);
                loginButton.SafeSetActive(false);

                if (checkBoxRoot != null)
                {
                    Transform checkMark = checkBoxRoot.FindChild("checkMark");

                    Transform checkBox = checkBoxRoot.FindChild("checkBox");
                    Transform checkBoxText = checkBoxRoot.FindChild("checkBoxText");

                    if (checkBoxText != null)
                    {
                        m_checkBoxMessage = checkBoxText.GetComponent<TextMeshPro>();
                        m_checkBoxMessage.ChangeText(Translator.Translate(Translator.WordType.MENU10));
                        m_TMPList.Add(m_checkBoxMessage);
                    }

                    // Each tap flips the check mark, records its new state in m_valueToSet, and
                    // plays the confirm sound when checked or the cancel sound when cleared.
                    // Nothing is stored until OK is pressed.
                    UIButton checkBoxButton = checkBox.AddDefaultButton(() =>
                    {
                        if (checkMark != null)
                        {
                            checkMark.SafeSetActive(!checkMark.gameObject.activeSelf);

                            m_valueToSet = checkMark.gameObject.activeSelf;

                            if(m_valueToSet)
                            {
                                SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
                            }
                            else
                            {
                                SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
                            }
                        }
                    });

                    if (checkBoxButton != null)
                    {
                        checkBoxButton.SetAnimation(UIButton.HoverAnimTypes.NONE);
                    }
                }

                // OK moves down to y -430, below the check box.
                if (okButton != null)
                {
                    okButton.localPosition = Vector3.down * 430f;
                }

                okButton.GetChild(0).ChangeText(Translator.Translate(Translator.WordType.OK));
                okButton.GetChild(0).GetChild(0).ChangeText(Translator.Translate(Translator.WordType.OK));
                m_okButton = okButton.AddDefaultButton(_OnOkButtonPress);
                m_okButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));
                break;
            // Paged notice: the arrows or OK step through the pages, and OK on the last page
            // stores the check-box value.
            case SetupType.GENERIC_WITHCHECKBOX_TANABATA:
                // The box is hidden when m_hideCheckBox is true, but its button is still wired
                // below.
                checkBoxRoot.SafeSetActive(!m_hideCheckBox);
                cancelButton.SafeSetActive(false);
                inputRoot.SafeSetActive(false);
                loginButton.SafeSetActive(false);

                if (checkBoxRoot != null)
                {
                    Transform checkMark = checkBoxRoot.FindChild("checkMark");

                    Transform checkBox = checkBoxRoot.FindChild("checkBox");

                    UIButton checkBoxButton = checkBox.AddDefaultButton(() =>
                    {
                        if (checkMark != null)
                        {
                            checkMark.SafeSetActive(!checkMark.gameObject.activeSelf);

                            m_valueToSet = checkMark.gameObject.activeSelf;

                            if (m_valueToSet)
                            {
                                SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
                            }
                            else
                            {
                                SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
                            }
                        }
                    });

                    if (checkBoxButton != null)
                    {
                        checkBoxButton.SetAnimation(UIButton.HoverAnimTypes.NONE);
                    }
                }

                // Shows page 0 from the parallel arrays; the same fields are refreshed by the
                // forward and backward handlers.
                m_labelTextTMP.ChangeText(m_textsToPlace[m_arrayCount]);
                m_titleText.ChangeText(m_titlesToPlace[m_arrayCount]);
                m_titleTextTMP.ChangeText(m_titlesToPlace[m_arrayCount]);
                m_superText.ChangeText(m_superTextToPlace[m_arrayCount]);
                // EXTRA41's "(number)" placeholder becomes the days left; for example, 3 days left
                // puts "3" in its place.
                if(GameParam.DaysLeftTanabata == 1)
                {
                    m_subText.ChangeText(Translator.Translate(Translator.WordType.EXTRA41).Replace("(number)", GameParam.DaysLeftTanabata.ToString()));
                }
                else
                {
                    m_subText.ChangeText(Translator.Translate(Translator.WordType.EXTRA41).Replace("(number)", GameParam.DaysLeftTanabata.ToString()));
                }

                if (m_imageFeatureRend != null)
                {
                    m_imageFeatureRend.vectorGraphics = ResourceLoader.GetResource(m_svgAssetsToPlace[m_arrayCount]);
                }

                if (okButton != null)
                {
                    okButton.localPosition = Vector3.down * 430f;
                }

                // With a single page, OK ends the popup at once, so it reads OK instead of NEXT.
                string zStr = Translator.Translate(Translator.WordType.NEXT);

                if(m_textsToPlace.Length == 1)
                {
                    zStr = Translator.Translate(Translator.WordType.OK);
                }

                okButton.GetChild(0).ChangeText(zStr);
                okButton.GetChild(0).GetChild(0).ChangeText(zStr);
                m_okButton = okButton.AddDefaultButton(_OnOkButtonPress);
                m_okButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));
                break;
            // FACEBOOK_LOGIN swaps OK for the login button and uses the long red cancel art.
            case SetupType.FACEBOOK_LOGIN:
                inputRoot.gameObject.SetActive(false);
                okButton.gameObject.SetActive(false);
                GameParam.WillReset = false;
                if (cancelButton != null)
                {
                    SVGRenderer cancelButtonRenderer = cancelButton.GetComponent<SVGRenderer>();
                    cancelButtonRenderer.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.RedLongButton);

                    m_cancelButton = cancelButton.AddDefaultButton(_OnExitScene);
                    m_cancelButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedLongButtonPress));

                    Transform textTrans = cancelButton.FindChild("text");
                    MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();
                    m_cancelButton.HoverOffDeleg = () =>
                    {
                        textTrans.localPosition = new Vector3(0f, 5f, 0f);
                        textMesh.enabled = true;
                    };
                    m_cancelButton.HoverOverDeleg = () =>
                    {
                        textTrans.localPosition = new Vector3(0f, -3.48f, 0f);
                        textMesh.enabled = false;
                    };
                }

                if (loginButton != null)
                {
                    // The login button calls _OnOkButtonPress but is not stored in m_okButton, so
                    // the closing hover block skips it and its own hover offsets (x 27.3) stay in
                    // place.
                    UIButton loginUIButton = loginButton.AddDefaultButton(_OnOkButtonPress);
                    loginUIButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.FBLongButtonPress));

                    Transform textTrans = loginButton.FindChild("text");
                    MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();
                    loginUIButton.HoverOffDeleg = () =>
                    {
                        textTrans.localPosition = new Vector3(27.3f, 7.6f, 0f);
                        textMesh.enabled = true;
                    };
                    loginUIButton.HoverOverDeleg = () =>
                    {
                        textTrans.localPosition = new Vector3(27.3f, -0.88f, 0f);
                        textMesh.enabled = false;
                    };
                }
                break;
            // Multi-page notice, with an optional check box for GENERIC_TWO_CHECKBOX; cancel is
            // wired but hidden, and OK advances through _OnNextButtonPress.
            case SetupType.GENERIC_TWO:
            case SetupType.GENERIC_TWO_CHECKBOX:
                if (cancelButton != null)
                {
                    m_cancelButton = cancelButton.AddDefaultButton(_OnExitScene);
                    m_cancelButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress));

                    Transform textTrans = cancelButton.FindChild("text");
                    MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();
                    m_cancelButton.HoverOffDeleg = () =>
                    {
                        textTrans.localPosition = new Vector3(0f, 5f, 0f);
                        textMesh.enabled = true;
                    };
                    m_cancelButton.HoverOverDeleg = () =>
                    {
                        textTrans.localPosition = new Vector3(0f, -3.48f, 0f);
                        textMesh.enabled = false;
                    };
                }
                if (okButton != null)
                {
                    okButton.localPosition = Vector3.down * 337.8f;
                }

                okButton.GetChild(0).ChangeText(Translator.Translate(Translator.WordType.OK));
                okButton.GetChild(0).GetChild(0).ChangeText(Translator.Translate(Translator.WordType.OK));

                // The check-box version repeats the toggle wiring and then moves OK down to y
                // -430, overriding the -337.8 set just above.
                if (m_currType == SetupType.GENERIC_TWO_CHECKBOX)
                {
                    if (checkBoxRoot != null)
                    {
                        checkBoxRoot.SafeSetActive(true);
                        Transform checkMark = checkBoxRoot.FindChild("checkMark");

                        Transform checkBox = checkBoxRoot.FindChild("checkBox");
                        Transform checkBoxText = checkBoxRoot.FindChild("checkBoxText");

                        if (checkBoxText != null)
                        {
                            m_checkBoxMessage = checkBoxText.GetComponent<TextMeshPro>();
                            m_checkBoxMessage.ChangeText(Translator.Translate(Translator.WordType.MENU10));
                            m_TMPList.Add(m_checkBoxMessage);
                        }
                        UIButton checkBoxButton = checkBox.AddDefaultButton(() =>
                        {
                            if (checkMark != null)
                            {
                                checkMark.SafeSetActive(!checkMark.gameObject.activeSelf);
                                m_valueToSet = checkMark.gameObject.activeSelf;

                                if (m_valueToSet)
                                {
                                    SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
                                }
                                else
                                {
                                    SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
                                }
                            }
                        });

                        if (checkBoxButton != null)
                        {
                            checkBoxButton.SetAnimation(UIButton.HoverAnimTypes.NONE);
                        }
                    }

                    if (okButton != null)
                    {
                        okButton.localPosition = Vector3.down * 430f;
                    }

                }

                // Shows page 0 of the titles and texts passed in param[1] and param[2].
                m_labelTextTMP.ChangeText(m_textsToPlace[m_arrayCount]);
                m_titleText.ChangeText(m_titlesToPlace[m_arrayCount]);
                m_titleTextTMP.ChangeText(m_titlesToPlace[m_arrayCount]);

                cancelButton.gameObject.SetActive(false);
                inputRoot.gameObject.SetActive(false);
                loginButton.gameObject.SetActive(false);
                // Labels OK as OK when page 0 is already the last page, for example with a
                // one-element text array; otherwise NEXT.
                if (m_arrayCount == m_textsToPlace.Length - 1)
                {
                    okButton.GetChild(0).ChangeText(Translator.Translate(Translator.WordType.OK));
                    okButton.GetChild(0).GetChild(0).ChangeText(Translator.Translate(Translator.WordType.OK));
                }
                else
                {
                    okButton.GetChild(0).ChangeText(Translator.Translate(Translator.WordType.NEXT));
                    okButton.GetChild(0).GetChild(0).ChangeText(Translator.Translate(Translator.WordType.NEXT));
                }

                // Unlike the other variants, OK here pages forward instead of closing right away.
                m_okButton = okButton.AddDefaultButton(_OnNextButtonPress);
                m_okButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));

                if (GameParam.CurrentTutorialState == GameParam.TutorialState.SUSPEND_GAME_TEXT)
                {
                    okButton.gameObject.SetActive(false);
                }


                // Same starter-pack frame as the single notices, added on top of the current page.
                if (GameParam.WillGiveStarterPack)
                {
                    GameObject coffeeFrame = Resources.Load("Prefabs/coffee frame") as GameObject;
                    if (coffeeFrame != null)
                    {
                        coffeeFrame = UnityEngine.Object.Instantiate(coffeeFrame) as GameObject;
                        Transform[] photoPosOrder = new Transform[6];
                        for (int ii = 0; ii < photoPosOrder.Length; ii++)
                        {
                            photoPosOrder[ii] = coffeeFrame.transform.FindChild("photo root 1/" + ii + "/count");

                            if (photoPosOrder[ii] != null)
                            {
                                m_countTextTMPs[ii] = photoPosOrder[ii].GetComponent<TextMeshPro>();
                                m_countTextTMPs[ii].ChangeText(m_countStrings[ii]);
                                m_TMPList.Add(m_countTextTMPs[ii]);
                            }
                        }

                        Transform frameTitle = coffeeFrame.transform.FindChild("ribbon/frameTitle");
                        if (frameTitle != null)
                        {
                            m_coffeeFrameTitle = frameTitle.GetComponent<TextMeshPro>();
                            m_coffeeFrameTitle.ChangeText(Translator.Translate(Translator.WordType.TUTORIAL21));
                            m_TMPList.Add(m_coffeeFrameTitle);
                        }

                        Transform frameInfo = coffeeFrame.transform.FindChild("text");
                        if (frameInfo != null)
                        {
                            m_coffeeFrameInfo = frameInfo.GetComponent<TextMeshPro>();
                            m_coffeeFrameInfo.ChangeText(Translator.Translate(Translator.WordType.TUTORIAL22));
                            m_TMPList.Add(m_coffeeFrameInfo);
                        }

                        coffeeFrame.transform.parent = m_rootObj.transform;
                        coffeeFrame.transform.localScale = Vector3.one;
                        coffeeFrame.transform.position = Vector3.up * 32f;
                    }

                    okButton.localPosition = Vector3.down * 478f;
                }
                break;
        }

        // Runs after the switch for whichever variant set m_okButton and replaces any OK hover
        // delegates set above with the standard offsets. The lookup itself runs for every type, so
        // the OK button needs a "text" child.
        Transform okButtonText3 = okButton.FindChild("text");
        MeshRenderer textMesh3 = okButtonText3.GetComponent<MeshRenderer>();

        if(m_okButton != null)
        {
            m_okButton.HoverOffDeleg = () =>
            {
                okButtonText3.localPosition = new Vector3(0f, 5f, 0f);
                textMesh3.enabled = true;
            };
            m_okButton.HoverOverDeleg = () =>
            {
                okButtonText3.localPosition = new Vector3(0f, -3.48f, 0f);
                textMesh3.enabled = false;
            };
        }
    }

    /// <summary>
    /// Reports readiness to the base Scene. It starts the fade-out only when no transition ran
    /// before, so a popup opened from an ongoing transition does not add a second fade.
    /// </summary>
    protected override bool _HasInitializeScene()
    {
        if (m_rootObj == null)
        {
            return false;
        }

        if (TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE)
        {
            TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
        }

        return true;
    }

    /// <summary>
    /// Runs every frame: closes any loading screen and, while a keyboard is open, copies its text
    /// into the input label.
    /// </summary>
    protected override void _UpdateScene(float dt)
    {
        TransitionAnimationManager.CloseLoadingScreen();
        if (m_keyBoard != null)
        {
            if (m_inputMesh != null)
            {
                if (m_currType == SetupType.NAME_CHANGE)
                {
                    // Names are cut to 12 characters; for example, a 15-character entry keeps its
                    // first 12. Newlines are replaced only when a cut happens.
                    if (m_keyBoard.text.Length > 12)
                    {
                        m_keyBoard.text = m_keyBoard.text.Substring(0, 12).Replace('\n', ' ');
                    }
                }
                else if (m_currType == SetupType.REDEEM_CODE)
                {
                    // Redeem codes are cut to 8 characters in the same way.
                    if (m_keyBoard.text.Length > 8)
                    {
                        m_keyBoard.text = m_keyBoard.text.Substring(0, 8).Replace('\n', ' ');
                    }
                }
                // For other types the keyboard text is copied unchanged.
                m_inputMesh.text = m_keyBoard.text;
            }

            // Once the keyboard closes, the close hook runs and the reference is dropped so the
            // copying stops.
            if (!m_keyBoard.active)
            {
                _OnKeyboardClose();
                m_keyBoard = null;
            }
        }
    }

    /// <summary>
    /// The device back button acts only for NAME_CHANGE, TWITTER_LOGIN and QUIT_APPLICATION; all
    /// other popups ignore it.
    /// </summary>
    public override void OnDeviceBackButtonPress()
    {
        if (m_currType == SetupType.NAME_CHANGE || m_currType == SetupType.TWITTER_LOGIN)
        {
            _OnPrevButtonPress();
        }
        else if (m_currType == SetupType.QUIT_APPLICATION)
        {
            _OnExitScene();
        }
    }
    //For name change
    private void _OnPrevButtonPress()
    {
        // Steps the name flow back one step, or leaves TWITTER_LOGIN. In NAME_CHANGE step 0 it
        // does nothing, because no case matches.
        switch (m_currType)
        {
            case SetupType.NAME_CHANGE:
                switch (m_nameStateIndex)
                {
                    // Step 1 back to 0: restores the typed player name, hides the cancel button
                    // again and recentres OK.
                    case 1:
                        m_nameIconOneObj.SetActive(false);
                        m_inputMesh.text = m_playerName;
                        m_rootObj.transform.FindChild("MIDDLE_CENTER/popup/title").ChangeText(Translator.Translate(Translator.WordType.EXTRA73));
                        m_labelTextTMP.text = Translator.Translate(Translator.WordType.NAME1);
                        m_labelTextTMP.alignment = TextAlignmentOptions.Top;

                        m_nameStateIndex = 0;
                        m_labelTextTMP.transform.SafeSetActive(true);
                        m_rootObj.transform.FindChild("MIDDLE_CENTER/popup/textMesh").ChangeText(string.Empty);
                        m_cancelButton.transform.gameObject.SetActive(false);
                        m_okButton.transform.localPosition = new Vector3(0f, -337.8f, 0f);
                        break;
                    // Step 2 back to 1: restores the cafe name, shows the input field and label
                    // again, and relabels OK as NEXT.
                    case 2:
                        m_nameIconOneObj.SetActive(true);
                        m_nameIconTwoObj.SetActive(false);
                        m_inputMesh.text = m_cafeName;
                        m_rootObj.transform.FindChild("MIDDLE_CENTER/popup/title").ChangeText(Translator.Translate(Translator.WordType.EXTRA74));
                        m_labelTextTMP.text = Translator.Translate(Translator.WordType.NAME2);
                        m_labelTextTMP.alignment = TextAlignmentOptions.Top;
                        m_labelTextTMP.transform.SafeSetActive(true);
                        m_rootObj.transform.FindChild("MIDDLE_CENTER/popup/textMesh").ChangeText(string.Empty);
                        m_nameStateIndex = 1;
                        m_inputMesh.transform.parent.gameObject.SetActive(true);
                        m_okButton.transform.GetChild(0).ChangeText(Translator.Translate(Translator.WordType.NEXT));
                        m_okButton.transform.GetChild(0).GetChild(0).ChangeText(Translator.Translate(Translator.WordType.NEXT));
                        break;
                }
                break;
            case SetupType.TWITTER_LOGIN:
                _OnExitScene();
                break;
        }
    }
    //FOR SCENES WITH TWO POPUPS
    private void _OnNextButtonPress()
    {
        // Advances one page of the GENERIC_TWO variants. For example, with two texts: the first
        // press moves to page 1 and relabels OK; the second press finishes.
        if (m_arrayCount < m_textsToPlace.Length - 1)
        {
            m_arrayCount++;
            m_labelTextTMP.ChangeText(m_textsToPlace[m_arrayCount]);
            m_titleText.ChangeText(m_titlesToPlace[m_arrayCount]);
            m_titleTextTMP.ChangeText(m_titlesToPlace[m_arrayCount]);

            if (m_arrayCount == m_textsToPlace.Length - 1)
            {
                m_okButton.transform.GetChild(0).ChangeText(Translator.Translate(Translator.WordType.OK));
                m_okButton.transform.GetChild(0).GetChild(0).ChangeText(Translator.Translate(Translator.WordType.OK));
            }
        }
        else
        {
            // On the final press, the check-box value is stored as 1 or 0 under the pref key, if a
            // key was given, before the scene exits.
            if(m_currType == SetupType.GENERIC_TWO_CHECKBOX)
            {
                if(m_playerPrefKey != string.Empty)
                {
                    if (m_valueToSet)
                    {
                        PlayerPrefs.SetInt(m_playerPrefKey, 1);
                    }
                    else
                    {
                        PlayerPrefs.SetInt(m_playerPrefKey, 0);
                    }

                    PlayerPrefs.Save();
                }
            }
            // The end delegate runs after the exit has been started, so it should not expect this
            // popup to remain in use.
            _OnExitScene();
            if (m_eDeleg != null)
            {
                m_eDeleg();
            }
        }

        // The confirm sound plays on every press, both when paging and when finishing.
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }
    }
    /// <summary>
    /// Tanabata page forward; on the last page it does nothing.
    /// </summary>
    private void _OnForwardButtonPress()
    {
        switch(m_currType)
        {
            case SetupType.GENERIC_WITHCHECKBOX_TANABATA:
                if (m_arrayCount < m_textsToPlace.Length - 1)
                {
                    m_arrayCount++;
                    m_labelTextTMP.ChangeText(m_textsToPlace[m_arrayCount]);
                    m_titleText.ChangeText(m_titlesToPlace[m_arrayCount]);
                    m_titleTextTMP.ChangeText(m_titlesToPlace[m_arrayCount]);
                    m_superText.ChangeText(m_superTextToPlace[m_arrayCount]);

                    if (GameParam.DaysLeftTanabata == 1)
                    {
                        m_subText.ChangeText(Translator.Translate(Translator.WordType.EXTRA41).Replace("(number)", GameParam.DaysLeftTanabata.ToString()));
                    }
                    else
                    {
                        m_subText.ChangeText(Translator.Translate(Translator.WordType.EXTRA41).Replace("(number)", GameParam.DaysLeftTanabata.ToString()));
                    }

                    if (m_imageFeatureRend != null)
                    {
                        m_imageFeatureRend.vectorGraphics = ResourceLoader.GetResource(m_svgAssetsToPlace[m_arrayCount]);
                    }
                    // Leaving page 0 always makes the back arrow visible.
                    m_backwardButton.transform.SafeSetActive(true);
                    // On reaching the last page, OK becomes the finishing action and the forward
                    // arrow hides.
                    if (m_arrayCount == m_textsToPlace.Length - 1)
                    {
                        m_okButton.transform.GetChild(0).ChangeText(Translator.Translate(Translator.WordType.OK));
                        m_okButton.transform.GetChild(0).GetChild(0).ChangeText(Translator.Translate(Translator.WordType.OK));
                        m_forwardButton.transform.SafeSetActive(false);
                    }

                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
                    }
                }
                break;
        }
    }
    /// <summary>
    /// Tanabata page back. For example, on page 2 of 3 it goes to page 1, relabels OK as NEXT and
    /// shows the forward arrow; reaching page 0 also hides the back arrow.
    /// </summary>
    private void _OnBackwardButtonPress()
    {
        switch(m_currType)
        {
            case SetupType.GENERIC_WITHCHECKBOX_TANABATA:
                {
                    if (m_arrayCount > 0)
                    {
                        m_arrayCount--;
                        m_labelTextTMP.ChangeText(m_textsToPlace[m_arrayCount]);
                        m_titleText.ChangeText(m_titlesToPlace[m_arrayCount]);
                        m_titleTextTMP.ChangeText(m_titlesToPlace[m_arrayCount]);
                        m_superText.ChangeText(m_superTextToPlace[m_arrayCount]);

                        if (GameParam.DaysLeftTanabata == 1)
                        {
                            m_subText.ChangeText(Translator.Translate(Translator.WordType.EXTRA41).Replace("(number)", GameParam.DaysLeftTanabata.ToString()));
                        }
                        else
                        {
                            m_subText.ChangeText(Translator.Translate(Translator.WordType.EXTRA41).Replace("(number)", GameParam.DaysLeftTanabata.ToString()));
                        }

                        if (m_imageFeatureRend != null)
                        {
                            m_imageFeatureRend.vectorGraphics = ResourceLoader.GetResource(m_svgAssetsToPlace[m_arrayCount]);
                        }
                        // The new index is always below the last page after a decrement, so the
                        // OK-label branch is the one that runs.
                        if (m_arrayCount == m_textsToPlace.Length - 1)
                        {
                            m_okButton.transform.GetChild(0).ChangeText(Translator.Translate(Translator.WordType.OK));
                            m_okButton.transform.GetChild(0).GetChild(0).ChangeText(Translator.Translate(Translator.WordType.OK));
                        }
                        else
                        {
                            m_okButton.transform.GetChild(0).ChangeText(Translator.Translate(Translator.WordType.NEXT));
                            m_okButton.transform.GetChild(0).GetChild(0).ChangeText(Translator.Translate(Translator.WordType.NEXT));
                            m_forwardButton.transform.SafeSetActive(true);
                            if(m_arrayCount == 0)
                            {
                                m_backwardButton.transform.SafeSetActive(false);
                            }
                        }

                        if (SoundManager.Instance != null)
                        {
                            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Main confirm action, chosen by m_currType; several variants run a step machine on
    /// m_nameStateIndex instead of closing right away.
    /// </summary>
    private void _OnOkButtonPress()
    {
        switch (m_currType)
        {
            // Saves device data before quitting the application.
            case SetupType.QUIT_APPLICATION:
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
                }
                if (DataManager.Instance != null)
                {
                    DataManager.Instance.SaveToDevice();
                }

                Application.Quit();
                break;
            case SetupType.REDEEM_CODE:

                // Step 0 redeems the typed code and shows the result; any later press closes the
                // popup.
                switch (m_nameStateIndex)
                {
                    case 0:
                        if (DataManager.Instance != null)
                        {
                            bool isGetSuccessful = false;

                            string zStr = "\n" + Translator.Translate(Translator.WordType.EXTRA75);
                            // A negative result means failure; values 0 to 7 choose a gem reward
                            // below.
                            int whichCase = DataManager.Instance.ReedemCode(m_inputMesh.text);
                            int rField = 0;

                            isGetSuccessful = (whichCase >= 0);

                            // Reward table. For example, result 2 gives 250 gems and result 6
                            // gives 300. Any other non-negative result gives 0 gems.
                            switch (whichCase)
                            {
                                case 0:
                                    rField = 35;
                                    break;
                                case 1:
                                    rField = 50;
                                    break;
                                case 2:
                                    rField = 250;
                                    break;
                                case 3:
                                    rField = 50;

                                    break;
                                case 4:
                                    rField = 250;

                                    break;
                                case 5:
                                    rField = 50;

                                    break;
                                case 6:
                                    rField = 300;

                                    break;
                                case 7:
                                    rField = 500;
                                    break;
                                default:
                                    break;
                            }

                            // Results above 3 also turn ads off: the banner is hidden and
                            // IS_ADS_ON is stored as false.
                            if(whichCase > 3)
                            {
                                if(PRIRORA.Ads.AdManager.Instance != null)
                                {
                                    PRIRORA.Ads.AdManager.Instance.HideBanner();
                                }

                                GameParam.IsAdsOn = false;

                                if (DatabaseManager.Instance != null)
                                {
                                    DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.IS_ADS_ON, false);
                                }
                            }

                            zStr = zStr + Translator.Translate(Translator.WordType.RECEIVE) + " "+ rField.ToString() + " "+ Translator.Translate(Translator.WordType.GEMS) +".";
                            // The reward is added in every case; on failure rField is still 0, so
                            // the gem count does not change.
                            DataManager.Instance.IncreaseGems(rField);
                            if (isGetSuccessful)
                            {
                                // On success, this popup's counters animate to the new values and
                                // the main game scene's counters refresh.
                                _UpdateCounts();
                                GameScene.Instance._UpdateCounts(true);
                                m_labelTextTMP.text = zStr;
                            }
                            else
                            {
                                // The error number is the absolute value of the result; for
                                // example, -3 shows error code 3.
                                m_labelTextTMP.text = "\nRedeem code failed. Error code - " + Mathf.Abs(whichCase).ToString();
                            }

                            
                            // The input field hides and OK reads OK, so the next press closes the
                            // popup.
                            m_inputMesh.transform.parent.gameObject.SetActive(false);
                            m_okButton.transform.GetChild(0).ChangeText(Translator.Translate(Translator.WordType.OK));
                            m_okButton.transform.GetChild(0).GetChild(0).ChangeText(Translator.Translate(Translator.WordType.OK));
                        }
                        // Set even when DataManager is missing, so the next press always exits.
                        m_nameStateIndex = 1;
                        break;
                    default:
                        _OnExitScene();
                        break;
                }
                break;
            case SetupType.TWITTER_LOGIN:
                _OnExitScene();
                // The typed text is sent only after the exit has started; a null delegate or input
                // label skips the callback.
                if (m_rDeleg != null && m_inputMesh != null)
                {
                    m_rDeleg(m_inputMesh.text);
                }
                break;
            case SetupType.FACEBOOK_LOGIN:
                _OnExitScene();
                if (m_rDeleg != null)
                {
                    m_rDeleg(String.Empty);
                }
                break;
            // Name flow: step 0 takes the player name, step 1 the cafe name, step 2 saves both and
            // exits.
            case SetupType.NAME_CHANGE:
                switch (m_nameStateIndex)
                {
                    // Records the player name and preloads the saved cafe name; the COFFEE word is
                    // used only when DataManager is absent.
                    case 0:
                        m_nameIconOneObj.SetActive(true);
                        m_playerName = m_inputMesh.text;
                        m_inputMesh.text = Translator.Translate(Translator.WordType.COFFEE);
                        if (DataManager.Instance != null)
                        {
                            m_inputMesh.text = DataManager.Instance.Get(DataManager.DataID.CafeName).ToString();
                        }
                        m_rootObj.transform.FindChild("MIDDLE_CENTER/popup/title").ChangeText(Translator.Translate(Translator.WordType.EXTRA74));
                        m_labelTextTMP.text = Translator.Translate(Translator.WordType.NAME2);
                        m_labelTextTMP.alignment = TextAlignmentOptions.Top;
                        m_nameStateIndex = 1;
                        m_rootObj.transform.FindChild("MIDDLE_CENTER/popup/textMesh").ChangeText(string.Empty);
                        m_cancelButton.transform.gameObject.SetActive(true);
                        // With cancel now visible, OK moves right to x 187.7; going back to step 0
                        // returns it to x 0.
                        m_okButton.transform.localPosition = new Vector3(187.7f, -337.8f, 0f);
                        break;
                    case 1:
                        m_nameIconOneObj.SetActive(false);
                        m_nameIconTwoObj.SetActive(true);
                        m_cafeName = m_inputMesh.text;
                        m_rootObj.transform.FindChild("MIDDLE_CENTER/popup/title").ChangeText(Translator.Translate(Translator.WordType.NAME3));
                        //International textmesh
                        if (Translator.APP_LANGUAGE == GameParam.Language.SPANISH)
                        {
                            // The summary shows both names. In Spanish the CAFE word comes before
                            // the cafe name; in other languages it follows it.
                            m_rootObj.transform.FindChild("MIDDLE_CENTER/popup/textMesh").ChangeText(Translator.Translate(Translator.WordType.EXTRA73) + ":\n" + m_playerName + "\n\n" + Translator.Translate(Translator.WordType.EXTRA74) + ":\n" + Translator.Translate(Translator.WordType.CAFE) + " " + m_cafeName);
                        }
                        else
                        {
                            m_rootObj.transform.FindChild("MIDDLE_CENTER/popup/textMesh").ChangeText(Translator.Translate(Translator.WordType.EXTRA73) + ":\n" + m_playerName + "\n\n" + Translator.Translate(Translator.WordType.EXTRA74) + ":\n"  + m_cafeName + " " + Translator.Translate(Translator.WordType.CAFE));
                        }
                        // The label and input field hide so the summary text stands alone, and OK
                        // reads DONE.
                        m_labelTextTMP.transform.SafeSetActive(false);
                        m_labelTextTMP.alignment = TextAlignmentOptions.Top;
                        m_nameStateIndex = 2;
                        m_inputMesh.transform.parent.gameObject.SetActive(false);
                        m_okButton.transform.GetChild(0).ChangeText(Translator.Translate(Translator.WordType.DONE));
                        m_okButton.transform.GetChild(0).GetChild(0).ChangeText(Translator.Translate(Translator.WordType.DONE));
                        break;
                    // Only this step writes both names to DataManager, so cancelling earlier
                    // leaves the saved names unchanged.
                    case 2:
                        if (DataManager.Instance != null)
                        {
                            DataManager.Instance.Save(DataManager.DataID.PlayerName, m_playerName);
                            DataManager.Instance.Save(DataManager.DataID.CafeName, m_cafeName);
                        }
                        _OnExitScene();
                        break;
                }
                break;
            // Stores the check-box value under WILL_HIDE_POPUP, then closes.
            case SetupType.GENERIC_WITHCHECKBOX:
                DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.WILL_HIDE_POPUP, m_valueToSet);

                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
                }

                _OnExitScene();
                break;
            // OK finishes only on the last page; before that it acts like the forward arrow.
            case SetupType.GENERIC_WITHCHECKBOX_TANABATA:
                if(m_arrayCount == m_textsToPlace.Length -1)
                {
                    DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.WILL_HIDE_POPUP, m_valueToSet);

                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
                    }

                    _OnExitScene();
                }
                else
                {
                    _OnForwardButtonPress();
                }
                break;
           // Exchanges 200 gems for 500 tickets when the player has at least 200 gems. For
           // example, 250 gems become 50 gems plus 500 more tickets.
           case SetupType.CONFIRM_TICKET:
                SecureInt gems = (SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems);
                if(gems >= 200)
                {
                    Debug.Log("REDUCE GEMS, ADD TICKETS");
                    int currentTick = DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.TICKET_COUNT);
                    DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.TICKET_COUNT, currentTick+500);

                    DataManager.Instance.DecreaseGems(200);

                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
                    }
                    _OnExitScene();
                }
                else
                {
                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
                    }
                    // Without enough gems, this popup exits and a GENERIC_ONE notice with the
                    // EXTRA77 title and EXTRA78 text opens as its replacement.
                    _OnExitScene();

                    SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE, Translator.Translate(Translator.WordType.EXTRA77), Translator.Translate(Translator.WordType.EXTRA78));
                }
                break;
            // Same exchange of 200 gems for 500 pumpkin pies; the shortfall notice fills
            // "(number1)" in EXTRA222 with 200.
            case SetupType.CONFIRM_PIE:
                gems = (SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems);
                if (gems >= 200)
                {
                    Debug.Log("REDUCE GEMS, ADD PIES");
                    int currentPies = HalloweenData.GetCurrentPumpkinPies();
                    HalloweenData.SetCurrentPumpkinPies(currentPies + 500);
                    DataManager.Instance.DecreaseGems(200);

                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
                    }
                    _OnExitScene();
                }
                else
                {
                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
                    }
                    _OnExitScene();

                    SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE, Translator.Translate(Translator.WordType.EXTRA77), Translator.Translate(Translator.WordType.EXTRA222).Replace("(number1)", "200"));
                }
                break;
            // Same exchange of 200 gems for 500 candy canes.
            case SetupType.CONFIRM_CANDY:
                gems = (SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems);
                if (gems >= 200)
                {
                    Debug.Log("REDUCE GEMS, ADD CANDY");
                    int currentCandy = ChristmasData.GetCurrentCandyCanes();
                    ChristmasData.SetCurrentCandyCanes(currentCandy + 500);
                    DataManager.Instance.DecreaseGems(200);

                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
                    }
                    _OnExitScene();
                }
                else
                {
                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
                    }
                    _OnExitScene();

                    // The shortfall message is a fixed string whose "(number1)" placeholder
                    // becomes 200.
                    string str = "You need at least (number1) gems to exchange for candy canes.";
                    SceneManager.Instance.SetCurrentSceneChild<GenericScene>
                        (GenericScene.SetupType.GENERIC_ONE, Translator.Translate(Translator.WordType.EXTRA77), str.Replace("(number1)", "200"));
                }
                break;
            // Same exchange of 200 gems for 500 units of pillow currency, with the shortfall text
            // taken from EXTRA342.
            case SetupType.CONFIRM_PILLOW:
                gems = (SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems);
                if (gems >= 200)
                {
                    Debug.Log("REDUCE GEMS, ADD Pillows");
                    int currentCandy = PajamaPillowData.GetCurrentPillowCurrency();
                    PajamaPillowData.SetCurrentPillowCurrency(currentCandy + 500);
                    DataManager.Instance.DecreaseGems(200);

                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
                    }
                    _OnExitScene();
                }
                else
                {
                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
                    }
                    _OnExitScene();

                    string str = Translator.Translate(Translator.WordType.EXTRA342);
                    SceneManager.Instance.SetCurrentSceneChild<GenericScene>
                        (GenericScene.SetupType.GENERIC_ONE, Translator.Translate(Translator.WordType.EXTRA77), str.Replace("(number1)", "200"));
                }
                break;
            // Every type not listed above closes with a confirm sound.
            default:
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
                }

                _OnExitScene();
                break;
        }
    }

    /// <summary>
    /// Called by _UpdateScene once the keyboard closes; it currently does nothing.
    /// </summary>
    private void _OnKeyboardClose()
    {
    }

    /// <summary>
    /// Opens the keyboard type that fits the popup: a number pad for TWITTER_LOGIN and a name/phone
    /// pad for names and codes, with autocorrection, multiline and secure input off. Other types
    /// leave m_keyBoard null.
    /// </summary>
    private void _ShowKeyboard(string text)
    {
        switch (m_currType)
        {
            case SetupType.TWITTER_LOGIN:
                m_keyBoard = TouchScreenKeyboard.Open(text, TouchScreenKeyboardType.NumberPad, false, false, false, true);
                break;
            case SetupType.NAME_CHANGE:
            case SetupType.REDEEM_CODE:
                m_keyBoard = TouchScreenKeyboard.Open(text, TouchScreenKeyboardType.NamePhonePad, false, false, false, true);
                break;
        }
    }

    /// <summary>
    /// Shared exit path: saves device data, marks GameParam.WillReset, deactivates UIManager, then
    /// leaves the scene.
    /// </summary>
    private void _OnExitScene()
    { 
        if (DataManager.Instance != null)
        {
            DataManager.Instance.SaveToDevice();
        }
        // NAME_CHANGE, REDEEM_CODE, TWITTER_LOGIN and FACEBOOK_LOGIN cleared this flag on entry;
        // it is set again here.
        GameParam.WillReset = true;

        if (SceneManager.Instance != null)
        {
            UIManager.IsActive = false;
            // When the popup sits over the main game scene, the exit waits for a black fade-in.
            // The quit popup and popups with other parents exit at once.
            if (SceneManager.Instance.CurrentScene.Parent is GameScene && m_currType != SetupType.QUIT_APPLICATION)
            {
                TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, () =>
                {
                    SceneManager.Instance.ExitCurrentScene();
                });
            }
            else
            {
                SceneManager.Instance.ExitCurrentScene();
            }
        }
    }
    /// <summary>
    /// Refreshes the coin and gem counters: the first call writes the numbers directly, and later
    /// calls animate from the previous value.
    /// </summary>
    public void _UpdateCounts(bool isFirst = false)
    {
        if (m_coinTextMesh != null)
        {
            // The count is clamped between 0 and GameParam.MAX_COINS before display, so a stored
            // value above the cap shows as the cap.
            int coins = Mathf.Clamp((SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins), 0, GameParam.MAX_COINS);
            // For example, old 100 and new 150 animate from 100 to 150; an unchanged value does
            // nothing.
            if (coins != m_oldCoins && !isFirst)
            {
                AnimationLib.CountAnimation(m_coinTextMesh, m_oldCoins, coins, 1f);
            }
            else if (coins != m_oldCoins)
            {
                m_coinTextMesh.text = coins.ToString();
            }
            // The shown value is remembered so the next call animates from it.
            m_oldCoins = coins;
        }
        if (m_gemTextMesh != null)
        {
            // Gems follow the same clamp and animation rule, capped at GameParam.MAX_GEMS.
            int gems = Mathf.Clamp((SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems), 0, GameParam.MAX_GEMS);
            if (gems != m_oldGems && !isFirst)
            {
                AnimationLib.CountAnimation(m_gemTextMesh, m_oldGems, gems, 1f);
            }
            else if (gems != m_oldGems)
            {
                m_gemTextMesh.text = gems.ToString();
            }
            m_oldGems = gems;
        }
    }
}
