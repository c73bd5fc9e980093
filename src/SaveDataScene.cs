/*
 * Runs the save-data options screen: it builds the UI from a prefab, reflects the account login
 * state and the auto-save setting, and drives recover (download) and back-up (upload) transfers
 * through GoogleDriveManager. Pressing recover or back up opens a shared confirmation popup and
 * rebinds its OK button to the matching confirm handler. That handler hides the main panel, shows
 * a loading screen and starts the transfer with _GoogleDriveCallback as the completion callback.
 * The callback shows the success or fail popup. If the message reports lower progress, it instead
 * reopens the confirmation, and confirming that second round turns off the matching warning flag.
 * m_isDownloadData carries the transfer direction between these steps, and a successful download
 * sets m_willRestart and reloads level 0 when its OK button is pressed.
 */
using UnityEngine;
using System.Collections.Generic;
using PRIRORA.UI;
using PRIRORA.Animation;

public class SaveDataScene : Scene
{
    /// <summary>
    /// Root of the loaded prefab; stays null when loading fails, which makes _HasInitializeScene
    /// report the scene as not initialized.
    /// </summary>
    private GameObject m_rootObj = null;
    /// <summary>
    /// m_startTrans is child "0" holding the main options; the recover and backup panels start
    /// hidden and _GoogleDriveCallback shows the one matching the last transfer direction.
    /// </summary>
    private Transform m_startTrans = null, m_recoverTrans = null, m_backupTrans = null;
    /// <summary>
    /// Result popups: child "2" for success and child "1" for failure, both hidden at start and
    /// opened only by _GoogleDriveCallback.
    /// </summary>
    private Transform m_successTrans = null, m_failTrans = null;
    /// <summary>
    /// m_confirmTrans is child "3", the confirmation popup shared by both transfer directions;
    /// m_backTrans is hidden while a transfer runs and restored by _OnFailButtonPress.
    /// </summary>
    private Transform m_backTrans = null, m_confirmTrans = null;
    private GameObject m_fingerObj = null;
    private AnimationBehavior m_fingerAnim = null;
    /// <summary>
    /// OK button of the confirmation popup from the latest recover/back-up press, removed from
    /// UIManager before a new one is created on the same transform.
    /// </summary>
    private UIButton m_previousButton = null;
    /// <summary>
    /// Both start true and each is set to false only when the user accepts the lower-progress
    /// confirmation for that direction; read through WillShowDLwarning and WillShowUPwarning.
    /// </summary>
    private bool m_willShowDownloadWarning = true, m_willShowUploadWarning = true;
    /// <summary>
    /// Direction of the current transfer, set by the confirm handlers; it picks which result panel
    /// is shown and what the success OK button does.
    /// </summary>
    private bool m_isDownloadData = false;
    /// <summary>
    /// Set after a successful download; from then on OnDeviceBackButtonPress does nothing, so the
    /// success OK button's reload is the way out.
    /// </summary>
    private bool m_willRestart = false;
    /// <summary>
    /// True while the confirmation popup is showing a second-round prompt raised by a
    /// lower-progress message from the transfer callback; cleared on confirm or cancel.
    /// </summary>
    private bool m_isFromUploadCallback = false, m_isFromDownloadCallback = false;

    /// <summary>
    /// Knob of the auto-save slider: local x is 105 when on and 175 when off.
    /// </summary>
    private Transform m_autoSaveCircle = null;
    private SVGImporter.SVGRenderer m_circleRenderer;
    /// <summary>
    /// Both graphics are taken from the prefab at init: off from the "sliderCircleOff" child, on
    /// from the knob's own starting graphic.
    /// </summary>
    private SVGImporter.SVGAsset m_circleOn, m_circleOff;
    /// <summary>
    /// Copied from the stored IS_AUTOSAVE_ON value whenever _UpdateLoginStatus finds the player
    /// logged in, then flipped by _ToggleAutoSave.
    /// </summary>
    private bool m_toggleAutoSave = true;

    /// <summary>
    /// Slider frame renderer, drawn at alpha 0.5 while logged out and at full alpha while logged
    /// in.
    /// </summary>
    private SVGImporter.SVGRenderer m_autoSaveChoicesRend;

    /// <summary>
    /// Account button icon, switched between the two captured icons by _UpdateLoginStatus.
    /// </summary>
    private SVGImporter.SVGRenderer m_loginIconRend = null;
    private SVGImporter.SVGAsset m_googleIcon;
    private SVGImporter.SVGAsset m_logOutIcon;

    private List<TMPro.TextMeshPro> m_TMPList = null;

    private TMPro.TextMeshPro m_screenTitleTMP, m_backUpLabelTMP, m_backUpButtonTMP, m_backUpButtonTMP2;
    private TMPro.TextMeshPro m_recoverLabelTMP, m_recoverButtonTMP, m_recoverButtonTMP2;
    private TMPro.TextMeshPro m_disclaimerTMP, m_accountButtonTMP;

    private TMPro.TextMeshPro m_autoSaveLabelTMP;
    private TMPro.TextMeshPro m_autoSaveDateTimeTMP;

    private TMPro.TextMeshPro m_failText, m_okButton1TMP, m_okButton1TMP2;
    private TMPro.TextMeshPro m_successText, m_okButton2TMP, m_okButton2TMP2;

    private TMPro.TextMeshPro m_confirmTitle, m_confirmInfo, m_okButton3TMP, m_okButton3TMP2, m_cancelButton3TMP, m_cancelButton3TMP2;

    /// <summary>
    /// True only when GoogleDriveManager returns both a non-empty account string and a non-empty
    /// access token.
    /// </summary>
    private bool m_isPlayerLoggedIn = false;

    private static TransitionAnimationManager.OnFinishTransitionAnim agt;

    private static SaveDataScene s_instance = null;
    public static SaveDataScene Instance
    {
        get { return s_instance; }
    }

    public bool WillShowDLwarning
    {
        get { return m_willShowDownloadWarning; }
    }

    public bool WillShowUPwarning
    {
        get { return m_willShowUploadWarning; }
    }

    /// <summary>
    /// Builds the whole screen in one pass. Each element is looked up by child path and is skipped
    /// when missing, except for the button "text" children and the popup texts, which are
    /// dereferenced directly. The login-state refresh runs after the account and auto-save lookups
    /// because it uses their fields without null checks.
    /// </summary>
    protected override void _InitializeScene(params object[] param)
    {
        // Cleared on entry; _OnExitScene and the download-success path set it back to true.
        GameParam.WillReset = false;
        // Set before the prefab check, so Instance points at this scene even when loading fails.
        s_instance = this;

        m_rootObj = ResourceLoader.GetResource(PrefabID.OptionsSaveData);
        if (m_rootObj == null)
        {
            // Nothing else is wired, leaving m_rootObj null so _HasInitializeScene returns false.
            return;
        }

        if (GoogleDriveManager.Instance != null)
        {
            // Registers _UpdateLoginStatus so authorize and unauthorize results refresh the
            // account button and the auto-save toggle.
            GoogleDriveManager.Instance.SetAuthCallback(_UpdateLoginStatus);
        }

        try
        {
            // Stores 1 under "willShowSaveNew" every time this scene opens; failures are only
            // logged so they do not stop the rest of the setup.
            PlayerPrefs.SetInt("willShowSaveNew", 1);
            PlayerPrefs.Save();
        }
        catch (System.Exception e)
        {
            Debug.Log(e);
        }

        m_TMPList = new List<TMPro.TextMeshPro>();

        // stretch background
        UILib.AutoPositionOnScreen(m_rootObj.transform);
        Transform bgTrans = m_rootObj.transform.FindChild("bg");
        // Scales the background to the screen's pixel width and height in world (lossy) scale so
        // it fills the view.
        UtilityLib.SetLossyScale(bgTrans, new Vector3(Screen.width, Screen.height, 1f));

        // screen title
        Transform screenTitleTrans = m_rootObj.transform.FindChild("popup/screenTitle");
        if (screenTitleTrans != null)
        {
            m_screenTitleTMP = screenTitleTrans.GetComponent<TMPro.TextMeshPro>();
            UtilityLib.ChangeText(m_screenTitleTMP, Translator.Translate(Translator.WordType.OPTIONS7));
            m_TMPList.Add(m_screenTitleTMP);
        }

        // back button
        m_backTrans = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
        if (m_backTrans != null)
        {
            var button = UILib.AddDefaultButton(m_backTrans, _OnExitScene);
            // Swaps to the pressed back-button graphic while the button is held; the first asset
            // argument is null.
            button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BackButtonPress));
        }

        // login button
        Transform accountButtonTrans = m_rootObj.transform.FindChild("0/UPPER_RIGHT/accountButton");
        if (accountButtonTrans != null)
        {
            var button = UILib.AddDefaultButton(accountButtonTrans, _OnAccountButtonPress);
            button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.MenuLongButtonPress));

            // The logout icon is read from the "iconAlt" child and the Google icon from the "icon"
            // renderer's initial graphic, so _UpdateLoginStatus can swap between the two either
            // way.
            Transform logOutIconTrans = accountButtonTrans.FindChild("iconAlt");
            if (logOutIconTrans != null)
            {
                SVGImporter.SVGRenderer renderer = logOutIconTrans.GetComponent<SVGImporter.SVGRenderer>();
                if (renderer != null)
                {
                    m_logOutIcon = renderer.vectorGraphics;
                }
            }

            Transform loginIconTrans = accountButtonTrans.FindChild("icon");
            if (loginIconTrans != null)
            {
                m_loginIconRend = loginIconTrans.GetComponent<SVGImporter.SVGRenderer>();
                if (m_loginIconRend != null)
                {
                    m_googleIcon = m_loginIconRend.vectorGraphics;
                }
            }

            Transform loginTextTrans = accountButtonTrans.FindChild("text");
            if (loginTextTrans != null)
            {
                m_accountButtonTMP = loginTextTrans.GetComponent<TMPro.TextMeshPro>();
                m_TMPList.Add(m_accountButtonTMP);
            }
        }

        // auto save
        Transform autoSaveTrans = m_rootObj.transform.FindChild("0/UPPER_RIGHT/autosave");
        if (autoSaveTrans != null)
        {
            // The off graphic comes from a separate child; the visible knob's starting graphic is
            // treated as the on state.
            Transform circleOffTrans = autoSaveTrans.FindChild("sliderCircleOff");
            if (circleOffTrans != null)
            {
                SVGImporter.SVGRenderer renderer = circleOffTrans.GetComponent<SVGImporter.SVGRenderer>();
                if (renderer != null)
                {
                    m_circleOff = renderer.vectorGraphics;
                }
            }
            m_autoSaveCircle = autoSaveTrans.FindChild("sliderCircle");
            if (m_autoSaveCircle != null)
            {
                m_circleRenderer = m_autoSaveCircle.GetComponent<SVGImporter.SVGRenderer>();
                if (m_circleRenderer != null)
                {
                    m_circleOn = m_circleRenderer.vectorGraphics;
                }
            }
            Transform sliderFrameTrans = autoSaveTrans.FindChild("sliderFrame");
            if (sliderFrameTrans != null)
            {
                m_autoSaveChoicesRend = sliderFrameTrans.GetComponent<SVGImporter.SVGRenderer>();
            }
            Transform circleRectTrans = autoSaveTrans.FindChild("toggleButton");
            if (circleRectTrans != null)
            {
                // The clickable area is the separate "toggleButton" child, not the knob that
                // moves.
                UILib.AddDefaultButton(circleRectTrans, _ToggleAutoSave);
            }
            Transform labelTextTrans = autoSaveTrans.FindChild("text");
            if (labelTextTrans != null)
            {
                m_autoSaveLabelTMP = labelTextTrans.GetComponent<TMPro.TextMeshPro>();
                UtilityLib.ChangeText(m_autoSaveLabelTMP, Translator.Translate(Translator.WordType.EXTRA139));
            }
            Transform dateTimeTextTrans = autoSaveTrans.FindChild("dateText");
            if (dateTimeTextTrans != null)
            {
                m_autoSaveDateTimeTMP = dateTimeTextTrans.GetComponent<TMPro.TextMeshPro>();
            }
        }

        if (GoogleDriveManager.Instance != null)
        {
            // Sets the initial account text, icon, knob position and alpha; the two arguments are
            // ignored by _UpdateLoginStatus.
            _UpdateLoginStatus(true, string.Empty);
        }

        Transform infoButtonTrans = m_rootObj.transform.FindChild("0/UPPER_RIGHT/infoButton");
        UtilityLib.SafeSetActive(infoButtonTrans, false);

        // Same child "0" that contains the UPPER_RIGHT elements found above; it is the panel that
        // is hidden during transfers and restored afterward.
        m_startTrans = m_rootObj.transform.FindChild("0");
        if (m_startTrans != null)
        {
            UILib.AutoPositionOnScreen(m_startTrans);

            Transform recoverMessageTrans = m_startTrans.FindChild("recover/label");
            if (recoverMessageTrans != null)
            {
                m_recoverLabelTMP = recoverMessageTrans.GetComponent<TMPro.TextMeshPro>();
                UtilityLib.ChangeText(m_recoverLabelTMP, Translator.Translate(Translator.WordType.EXTRA32));
                m_TMPList.Add(m_recoverLabelTMP);
            }

            Transform downloadButtonTrans = m_startTrans.FindChild("recover/actionButton");
            if (downloadButtonTrans != null)
            {
                var button = UILib.AddDefaultButton(downloadButtonTrans, _OnDownloadButtonPress);
                button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));
                Transform textTrans = downloadButtonTrans.FindChild("text");
                // The "text" and "text/text" children are required here because GetComponent is
                // called on them without a null check.
                m_recoverButtonTMP = textTrans.GetComponent<TMPro.TextMeshPro>();
                UtilityLib.ChangeText(m_recoverButtonTMP, Translator.Translate(Translator.WordType.OPTIONS9));
                m_TMPList.Add(m_recoverButtonTMP);

                Transform textTrans2 = downloadButtonTrans.FindChild("text/text");
                m_recoverButtonTMP2 = textTrans2.GetComponent<TMPro.TextMeshPro>();
                UtilityLib.ChangeText(m_recoverButtonTMP2, Translator.Translate(Translator.WordType.OPTIONS9));
                m_TMPList.Add(m_recoverButtonTMP2);

                var textMesh = textTrans.GetComponent<MeshRenderer>();
                // Hover-off restores the outer label at y 5 and shows its mesh again.
                button.HoverOffDeleg = () =>
                {
                    textTrans.localPosition = new Vector3(0f, 5f, 0f);
                    textMesh.enabled = true;
                };

                // Hover-over hides only the outer label's own mesh and moves it to y -3.48; the
                // nested "text/text" label still renders and moves with it, so the visible text
                // drops 8.48 units while pressed. The same pair of handlers is repeated on every
                // button below.
                button.HoverOverDeleg = () =>
                {
                    textTrans.localPosition = new Vector3(0f, -3.48f, 0f);
                    textMesh.enabled = false;
                };
            }

            Transform backUpMessageTrans = m_startTrans.FindChild("back up/label");
            if (backUpMessageTrans != null)
            {
                m_backUpLabelTMP = backUpMessageTrans.GetComponent<TMPro.TextMeshPro>();
                UtilityLib.ChangeText(m_backUpLabelTMP, Translator.Translate(Translator.WordType.EXTRA33));
                m_TMPList.Add(m_backUpLabelTMP);
            }

            Transform backUpButtonTrans = m_startTrans.FindChild("back up/actionButton");
            if (backUpButtonTrans != null)
            {
                var button = UILib.AddDefaultButton(backUpButtonTrans, _OnUploadButtonPress);
                button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress));
                Transform textTrans = backUpButtonTrans.FindChild("text");
                m_backUpButtonTMP = textTrans.GetComponent<TMPro.TextMeshPro>();
                UtilityLib.ChangeText(m_backUpButtonTMP, Translator.Translate(Translator.WordType.OPTIONS8));
                m_TMPList.Add(m_backUpButtonTMP);

                Transform textTrans2 = backUpButtonTrans.FindChild("text/text");
                m_backUpButtonTMP2 = textTrans2.GetComponent<TMPro.TextMeshPro>();
                UtilityLib.ChangeText(m_backUpButtonTMP2, Translator.Translate(Translator.WordType.OPTIONS8));
                m_TMPList.Add(m_backUpButtonTMP2);

                var textMesh = textTrans.GetComponent<MeshRenderer>();
                button.HoverOffDeleg = () =>
                {
                    textTrans.localPosition = new Vector3(0f, 5f, 0f);
                    textMesh.enabled = true;
                };

                button.HoverOverDeleg = () =>
                {
                    textTrans.localPosition = new Vector3(0f, -3.48f, 0f);
                    textMesh.enabled = false;
                };
            }

            Transform fingerTrans = m_startTrans.FindChild("back up/finger");
            if (fingerTrans != null)
            {
                m_fingerObj = fingerTrans.gameObject;
            }

            // The pointing finger is hidden by default and shown only when the game asked to guide
            // the player to backup.
            UtilityLib.SafeSetActive(m_fingerObj, false);

            if (GameParam.WillGuideToDataBackup)
            {
                UtilityLib.SafeSetActive(m_fingerObj, true);
                // Keeps the flicker handle so _OnUploadButtonPress can delete it; the flag is
                // cleared so the guide appears once per request.
                m_fingerAnim = AnimationLib.FlickerColorAlpha(m_fingerObj.GetComponent<SVGImporter.SVGRenderer>(), 7f, float.MaxValue);
                GameParam.WillGuideToDataBackup = false;
            }

            // disclaimer
            Transform disclaimerTrans = m_startTrans.FindChild("text");
            if (disclaimerTrans != null)
            {
                m_disclaimerTMP = disclaimerTrans.GetComponent<TMPro.TextMeshPro>();
                // Joins two translated paragraphs with a blank line between them.
                UtilityLib.ChangeText(m_disclaimerTMP, Translator.Translate(Translator.WordType.OPTIONS11) + "\n\n" + Translator.Translate(Translator.WordType.OPTIONS18));
            }
        }

        m_recoverTrans = m_rootObj.transform.FindChild("recover");
        m_backupTrans = m_rootObj.transform.FindChild("backup");

        // Both result panels start hidden; _GoogleDriveCallback activates the one matching
        // m_isDownloadData.
        UtilityLib.SafeSetActive(m_recoverTrans, false);
        UtilityLib.SafeSetActive(m_backupTrans, false);

        m_failTrans = m_rootObj.transform.FindChild("1");
        if (m_failTrans != null)
        {
            // The fail popup's "text" child is required; its text is replaced by the raw callback
            // message on failure.
            m_failText = m_failTrans.FindChild("text").GetComponent<TMPro.TextMeshPro>();
            m_TMPList.Add(m_failText);
            m_failTrans.gameObject.SetActive(false);
            Transform oKButtonTrans = m_failTrans.FindChild("ok button");
            if (oKButtonTrans != null)
            {
                var button = UILib.AddDefaultButton(oKButtonTrans, _OnFailButtonPress);
                button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));
                Transform textTrans = oKButtonTrans.FindChild("text");
                m_okButton1TMP = textTrans.GetComponent<TMPro.TextMeshPro>();
                UtilityLib.ChangeText(m_okButton1TMP, Translator.Translate(Translator.WordType.OK));
                m_TMPList.Add(m_okButton1TMP);

                Transform textTrans2 = oKButtonTrans.FindChild("text/text");
                m_okButton1TMP2 = textTrans2.GetComponent<TMPro.TextMeshPro>();
                UtilityLib.ChangeText(m_okButton1TMP2, Translator.Translate(Translator.WordType.OK));
                m_TMPList.Add(m_okButton1TMP2);

                var textMesh = textTrans.GetComponent<MeshRenderer>();
                button.HoverOffDeleg = () =>
                {
                    textTrans.localPosition = new Vector3(0f, 5f, 0f);
                    textMesh.enabled = true;
                };

                button.HoverOverDeleg = () =>
                {
                    textTrans.localPosition = new Vector3(0f, -3.48f, 0f);
                    textMesh.enabled = false;
                };
            }
        }

        m_successTrans = m_rootObj.transform.FindChild("2");
        if (m_successTrans != null)
        {
            m_successText = m_successTrans.FindChild("text").GetComponent<TMPro.TextMeshPro>();
            // Placeholder text only: _GoogleDriveCallback overwrites it with the download- or
            // upload-specific message.
            UtilityLib.ChangeText(m_successText, Translator.Translate(Translator.WordType.OPTIONS11));
            m_TMPList.Add(m_successText);
            m_successTrans.gameObject.SetActive(false);
            Transform oKButtonTrans = m_successTrans.FindChild("ok button");
            if (oKButtonTrans != null)
            {
                var button = UILib.AddDefaultButton(oKButtonTrans, _OnSuccessButtonPress);
                button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));
                Transform textTrans = oKButtonTrans.FindChild("text");
                m_okButton2TMP = textTrans.GetComponent<TMPro.TextMeshPro>();
                UtilityLib.ChangeText(m_okButton2TMP, Translator.Translate(Translator.WordType.OK));
                m_TMPList.Add(m_okButton2TMP);

                Transform textTrans2 = oKButtonTrans.FindChild("text/text");
                m_okButton2TMP2 = textTrans2.GetComponent<TMPro.TextMeshPro>();
                UtilityLib.ChangeText(m_okButton2TMP2, Translator.Translate(Translator.WordType.OK));
                m_TMPList.Add(m_okButton2TMP2);

                var textMesh = textTrans.GetComponent<MeshRenderer>();
                button.HoverOffDeleg = () =>
                {
                    textTrans.localPosition = new Vector3(0f, 5f, 0f);
                    textMesh.enabled = true;
                };

                button.HoverOverDeleg = () =>
                {
                    textTrans.localPosition = new Vector3(0f, -3.48f, 0f);
                    textMesh.enabled = false;
                };
            }
        }

        m_confirmTrans = m_rootObj.transform.FindChild("3");
        if (m_confirmTrans != null)
        {
            // Title and info texts are filled in each time the popup opens, by the press handlers
            // or by the callback.
            m_confirmTitle = m_confirmTrans.FindChild("text").GetComponent<TMPro.TextMeshPro>();
            m_TMPList.Add(m_confirmTitle);
            m_confirmInfo = m_confirmTrans.FindChild("info").GetComponent<TMPro.TextMeshPro>();
            m_TMPList.Add(m_confirmInfo);
            // Stretches the popup's "bg2" backdrop to the screen size, as done for the main
            // background.
            UtilityLib.SetLossyScale(m_confirmTrans.FindChild("bg2"), new Vector3(Screen.width, Screen.height, 1f));
        }

        UtilityLib.SafeSetActive(m_confirmTrans, false);

        if (GoogleDriveManager.Instance == null)
        {
            // Without a drive manager the screen cannot work, so it leaves at once through the
            // normal exit fade.
            _OnExitScene();
        }
        else if (TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE)
        {
            // Fades the screen in only when no transition was running before this scene.
            TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
        }
    }   

    /// <summary>
    /// Initialization counts as done exactly when the prefab was loaded.
    /// </summary>
    protected override bool _HasInitializeScene()
    {
        if (m_rootObj == null)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Device back acts like the back button, except after a successful download when m_willRestart
    /// blocks it.
    /// </summary>
    public override void OnDeviceBackButtonPress()
    {
        if (m_willRestart)
        {
            return;
        }

        _OnExitScene();

        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
        }
    }

    /// <summary>
    /// The arguments are ignored; the state is read from GoogleDriveManager each call. When logged
    /// in, a stored IS_AUTOSAVE_ON of 1 puts the knob at x 105 with the on graphic, and any other
    /// value puts it at x 175 with the off graphic. When logged out, the knob is forced off and
    /// everything is dimmed to alpha 0.5, but m_toggleAutoSave and the stored value are left
    /// unchanged.
    /// </summary>
    private void _UpdateLoginStatus(bool isSuccess, string message)
    {
        string jsonstring = GoogleDriveManager.Instance.GetUserAccount();
        string accesstoken = GoogleDriveManager.Instance.GetAccessToken();

        m_isPlayerLoggedIn = !string.IsNullOrEmpty(jsonstring) && !string.IsNullOrEmpty(accesstoken);

        Vector3 circleCoor = m_autoSaveCircle.localPosition;
        if (m_isPlayerLoggedIn)
        {
            // The account button shows the returned account string in place of the sign-in label.
            UtilityLib.ChangeText(m_accountButtonTMP, jsonstring);
            m_loginIconRend.vectorGraphics = m_logOutIcon;

            bool wasAutosaveOn = DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.IS_AUTOSAVE_ON) == 1;
            m_toggleAutoSave = wasAutosaveOn;
            if (wasAutosaveOn)
            {
                circleCoor.x = 105f;
                m_autoSaveCircle.localPosition = circleCoor;
                m_circleRenderer.vectorGraphics = m_circleOn;
            }
            else
            {
                circleCoor.x = 175f;
                m_autoSaveCircle.localPosition = circleCoor;
                m_circleRenderer.vectorGraphics = m_circleOff;
            }

            m_circleRenderer.color = new Color(1f, 1f, 1f, 1f);

            // Only the alpha channel of the label colour is changed, so its configured tint is
            // kept.
            Color c = m_autoSaveLabelTMP.color;
            c.a = 1f;
            m_autoSaveLabelTMP.color = c;

            m_autoSaveChoicesRend.color = new Color(1f, 1f, 1f, 1f);
        }
        else
        {
            UtilityLib.ChangeText(m_accountButtonTMP, Translator.Translate(Translator.WordType.EXTRA140));
            m_loginIconRend.vectorGraphics = m_googleIcon;

            circleCoor.x = 175f;
            m_autoSaveCircle.localPosition = circleCoor;
            m_circleRenderer.vectorGraphics = m_circleOff;

            m_circleRenderer.color = new Color(1f, 1f, 1f, 0.5f);

            Color c = m_autoSaveLabelTMP.color;
            c.a = 0.5f;
            m_autoSaveLabelTMP.color = c;

            m_autoSaveChoicesRend.color = new Color(1f, 1f, 1f, 0.5f);
        }

        // The date line is updated only when the "GDsavedatetime" key exists; otherwise the prefab
        // text stays.
        if (PlayerPrefs.HasKey("GDsavedatetime"))
        {
            // Replaces the literal "(Date)" placeholder in the translated template with the stored
            // string.
            UtilityLib.ChangeText(m_autoSaveDateTimeTMP, Translator.Translate(Translator.WordType.EXTRA143).Replace("(Date)", PlayerPrefs.GetString("GDsavedatetime")));
        }
    }

    /// <summary>
    /// Used by the back button, device back, the missing-manager case and the upload-success OK
    /// button.
    /// </summary>
    private void _OnExitScene()
    {
        GameParam.WillReset = true;

        // Turns off UI input so no button fires during the fade.
        UIManager.IsActive = false;

        // The scene is left only in the fade-in completion callback, after the screen has gone
        // black.
        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, delegate()
        {
            if (SceneManager.Instance != null)
            {
                SceneManager.Instance.ExitCurrentScene();
            }
        });

        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
        }
    }

    /// <summary>
    /// Logging out shows a loading screen with its bar disabled before unauthorizing; logging in
    /// calls AuthorizeDrive directly. Either result reaches _UpdateLoginStatus through the auth
    /// callback registered at init.
    /// </summary>
    private void _OnAccountButtonPress()
    {
        if (m_isPlayerLoggedIn)
        {
            TransitionAnimationManager.CreateLoadingScreen();
            TransitionAnimationManager.IsBarActive = false;

            GoogleDriveManager.Instance.UnauthorizeDrive();
        }
        else
        {
            GoogleDriveManager.Instance.AuthorizeDrive();
        }
    }

    /// <summary>
    /// Forwards the given string to GoogleDriveManager as the auth code, and does nothing when
    /// there is no manager.
    /// </summary>
    private void _PopupResult(string result)
    {
        if (GoogleDriveManager.Instance != null)
        {
            GoogleDriveManager.Instance.SetAuthCode(result);
        }
    }

    /// <summary>
    /// Ignored while logged out, so the dimmed toggle cannot change the stored setting. When logged
    /// in it flips the flag, slides the knob to x 105 (on) or 175 (off) over 0.1, plays confirm or
    /// cancel, and stores the new value.
    /// </summary>
    private void _ToggleAutoSave()
    {
        if (!m_isPlayerLoggedIn)
        {
            return;
        }

        m_toggleAutoSave = !m_toggleAutoSave;

        if (m_autoSaveCircle != null)
        {
            Vector3 coor = m_autoSaveCircle.localPosition;
            if (m_toggleAutoSave)
            {
                coor.x = 105f;
                m_circleRenderer.vectorGraphics = m_circleOn;

                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
                }
            }
            else
            {
                coor.x = 175f;
                m_circleRenderer.vectorGraphics = m_circleOff;

                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
                }
            }
            AnimationLib.LerpLocalPosGameObject(m_autoSaveCircle.gameObject, coor, 0.1f);

            // Runs only when the knob exists, so without it the flag flips but nothing is stored.
            DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.IS_AUTOSAVE_ON, m_toggleAutoSave);
        }
    }

    /// <summary>
    /// Opens the confirmation popup for a recover. OK is rebound to _OnDownloadConfirmPress and
    /// Cancel is given _OnConfirmCancel; both buttons are recreated on every press.
    /// </summary>
    private void _OnDownloadButtonPress()
    {
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }

        UtilityLib.SafeSetActive(m_confirmTrans, true);
        m_confirmTitle.text = Translator.Translate(Translator.WordType.EXTRA34);
        // The warning line is wrapped in a TextMeshPro rich-text colour tag so it shows in red.
        m_confirmInfo.text = Translator.Translate(Translator.WordType.OPTIONS21) + "\n\n<color=red>" + Translator.Translate(Translator.WordType.OPTIONS22) + "</color>";

        Transform okButtonTrans = m_confirmTrans.FindChild("ok button");
        if (okButtonTrans != null)
        {
            // Removes the OK button registered by the previous recover or back-up press before a
            // new one is created on the same transform.
            if (m_previousButton != null)
            {
                UIManager.RemoveButton(m_previousButton);
            }
            m_previousButton = UILib.AddDefaultButton(okButtonTrans, _OnDownloadConfirmPress);
            m_previousButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));
            Transform textTrans = okButtonTrans.FindChild("text");
            m_okButton3TMP = textTrans.GetComponent<TMPro.TextMeshPro>();
            UtilityLib.ChangeText(m_okButton3TMP, Translator.Translate(Translator.WordType.OK));
            m_TMPList.Add(m_okButton3TMP);

            Transform textTrans2 = okButtonTrans.FindChild("text/text");
            m_okButton3TMP2 = textTrans2.GetComponent<TMPro.TextMeshPro>();
            UtilityLib.ChangeText(m_okButton3TMP2, Translator.Translate(Translator.WordType.OK));
            m_TMPList.Add(m_okButton3TMP2);

            var textMesh = textTrans.GetComponent<MeshRenderer>();
            m_previousButton.HoverOffDeleg = () =>
            {
                textTrans.localPosition = new Vector3(0f, 5f, 0f);
                textMesh.enabled = true;
            };

            m_previousButton.HoverOverDeleg = () =>
            {
                textTrans.localPosition = new Vector3(0f, -3.48f, 0f);
                textMesh.enabled = false;
            };
        }

        Transform cancelButtonTrans = m_confirmTrans.FindChild("cancel button");
        if (cancelButtonTrans != null)
        {
            var button = UILib.AddDefaultButton(cancelButtonTrans, _OnConfirmCancel);
            button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress));
            Transform textTrans = cancelButtonTrans.FindChild("text");
            m_cancelButton3TMP = textTrans.GetComponent<TMPro.TextMeshPro>();
            UtilityLib.ChangeText(m_cancelButton3TMP, Translator.Translate(Translator.WordType.CANCEL));
            m_TMPList.Add(m_cancelButton3TMP);

            Transform textTrans2 = cancelButtonTrans.FindChild("text/text");
            m_cancelButton3TMP2 = textTrans2.GetComponent<TMPro.TextMeshPro>();
            UtilityLib.ChangeText(m_cancelButton3TMP2, Translator.Translate(Translator.WordType.CANCEL));
            m_TMPList.Add(m_cancelButton3TMP2);

            var textMesh = textTrans.GetComponent<MeshRenderer>();
            button.HoverOffDeleg = () =>
            {
                textTrans.localPosition = new Vector3(0f, 5f, 0f);
                textMesh.enabled = true;
            };

            button.HoverOverDeleg = () =>
            {
                textTrans.localPosition = new Vector3(0f, -3.48f, 0f);
                textMesh.enabled = false;
            };
        }
    }

    /// <summary>
    /// Starts the download. When this is the answer to a lower-progress prompt, the download
    /// warning is turned off and both round flags are cleared first.
    /// </summary>
    private void _OnDownloadConfirmPress()
    {
        if (m_isFromDownloadCallback)
        {
            m_willShowDownloadWarning = false;
            m_isFromUploadCallback = false;
            m_isFromDownloadCallback = false;
        }

        // Hides the popup, the main panel and the back button so nothing can be pressed while the
        // transfer runs.
        UtilityLib.SafeSetActive(m_confirmTrans, false);
        UtilityLib.SafeSetActive(m_startTrans, false);
        UtilityLib.SafeSetActive(m_backTrans, false);

        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }

        if (GoogleDriveManager.Instance != null)
        {
            // Must be set before DownloadData, because _GoogleDriveCallback and
            // _OnSuccessButtonPress read it to handle a download result.
            m_isDownloadData = true;
            TransitionAnimationManager.CreateLoadingScreen();
            TransitionAnimationManager.IsBarActive = false;

            GoogleDriveManager.Instance.DownloadData(_GoogleDriveCallback);
        }
    }

    /// <summary>
    /// Same popup setup as the recover press, but with the back-up texts and _OnUploadConfirmPress.
    /// It also stops and hides the backup guide finger and clears the guide flag so the finger does
    /// not come back.
    /// </summary>
    private void _OnUploadButtonPress()
    {
        if (m_fingerAnim != null)
        {
            m_fingerAnim.Delete();
        }

        UtilityLib.SafeSetActive(m_fingerObj, false);
        GameParam.WillGuideToDataBackup = false;

        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }

        UtilityLib.SafeSetActive(m_confirmTrans, true);
        m_confirmTitle.text = Translator.Translate(Translator.WordType.EXTRA36);
        m_confirmInfo.text = Translator.Translate(Translator.WordType.OPTIONS20) + "\n\n<color=red>" + Translator.Translate(Translator.WordType.OPTIONS22) + "</color>";

        Transform okButtonTrans = m_confirmTrans.FindChild("ok button");
        if (okButtonTrans != null)
        {
            if (m_previousButton != null)
            {
                UIManager.RemoveButton(m_previousButton);
            }
            m_previousButton = UILib.AddDefaultButton(okButtonTrans, _OnUploadConfirmPress);
            m_previousButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));
            Transform textTrans = okButtonTrans.FindChild("text");
            m_okButton3TMP = textTrans.GetComponent<TMPro.TextMeshPro>();
            UtilityLib.ChangeText(m_okButton3TMP, Translator.Translate(Translator.WordType.OK));
            m_TMPList.Add(m_okButton3TMP);

            Transform textTrans2 = okButtonTrans.FindChild("text/text");
            m_okButton3TMP2 = textTrans2.GetComponent<TMPro.TextMeshPro>();
            UtilityLib.ChangeText(m_okButton3TMP2, Translator.Translate(Translator.WordType.OK));
            m_TMPList.Add(m_okButton3TMP2);

            var textMesh = textTrans.GetComponent<MeshRenderer>();
            m_previousButton.HoverOffDeleg = () =>
            {
                textTrans.localPosition = new Vector3(0f, 5f, 0f);
                textMesh.enabled = true;
            };

            m_previousButton.HoverOverDeleg = () =>
            {
                textTrans.localPosition = new Vector3(0f, -3.48f, 0f);
                textMesh.enabled = false;
            };
        }

        Transform cancelButtonTrans = m_confirmTrans.FindChild("cancel button");
        if (cancelButtonTrans != null)
        {
            var button = UILib.AddDefaultButton(cancelButtonTrans, _OnConfirmCancel);
            button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress));
            Transform textTrans = cancelButtonTrans.FindChild("text");
            m_cancelButton3TMP = textTrans.GetComponent<TMPro.TextMeshPro>();
            UtilityLib.ChangeText(m_cancelButton3TMP, Translator.Translate(Translator.WordType.CANCEL));
            m_TMPList.Add(m_cancelButton3TMP);

            Transform textTrans2 = cancelButtonTrans.FindChild("text/text");
            m_cancelButton3TMP2 = textTrans2.GetComponent<TMPro.TextMeshPro>();
            UtilityLib.ChangeText(m_cancelButton3TMP2, Translator.Translate(Translator.WordType.CANCEL));
            m_TMPList.Add(m_cancelButton3TMP2);

            var textMesh = textTrans.GetComponent<MeshRenderer>();
            button.HoverOffDeleg = () =>
            {
                textTrans.localPosition = new Vector3(0f, 5f, 0f);
                textMesh.enabled = true;
            };

            button.HoverOverDeleg = () =>
            {
                textTrans.localPosition = new Vector3(0f, -3.48f, 0f);
                textMesh.enabled = false;
            };
        }
    }

    /// <summary>
    /// Upload counterpart of _OnDownloadConfirmPress: it turns off the upload warning when
    /// answering a lower-progress prompt, then hides the UI and starts the upload.
    /// </summary>
    private void _OnUploadConfirmPress()
    {
        if (m_isFromUploadCallback)
        {
            m_willShowUploadWarning = false;
            m_isFromUploadCallback = false;
            m_isFromDownloadCallback = false;
        }

        UtilityLib.SafeSetActive(m_confirmTrans, false);
        UtilityLib.SafeSetActive(m_startTrans, false);
        UtilityLib.SafeSetActive(m_backTrans, false);

        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }

        if (GoogleDriveManager.Instance != null)
        {
            // Marks the transfer as an upload so the callback shows the backup panel and the
            // success OK button exits normally.
            m_isDownloadData = false;
            // This loading screen carries a translated message, unlike the download's plain
            // loading screen.
            TransitionAnimationManager.CreateLoadingScreen(null, false, Translator.Translate(Translator.WordType.EXTRA35));
            TransitionAnimationManager.IsBarActive = false;

            GoogleDriveManager.Instance.UploadData(_GoogleDriveCallback);
        }
    }

    /// <summary>
    /// Closes the popup. When it was a second-round prompt, the transfer was already abandoned with
    /// the main panel hidden, so the fail-OK handler is reused to bring the main panel and back
    /// button back.
    /// </summary>
    private void _OnConfirmCancel()
    {
        UtilityLib.SafeSetActive(m_confirmTrans, false);

        if (m_isFromUploadCallback || m_isFromDownloadCallback)
        {
            _OnFailButtonPress();
        }

        // Cleared on every cancel so a later confirm press is not treated as answering a
        // lower-progress prompt.
        m_isFromUploadCallback = false;
        m_isFromDownloadCallback = false;
    }

    /// <summary>
    /// Returns from any result or abandoned prompt to the main panel: it shows the start panel and
    /// back button and hides the fail popup and both result panels.
    /// </summary>
    private void _OnFailButtonPress()
    {
        UtilityLib.SafeSetActive(m_startTrans, true);
        UtilityLib.SafeSetActive(m_failTrans, false);
        UtilityLib.SafeSetActive(m_backTrans, true);

        UtilityLib.SafeSetActive(m_backupTrans, false);
        UtilityLib.SafeSetActive(m_recoverTrans, false);

        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }
    }

    /// <summary>
    /// After a download the game reloads level 0 with WillReset set so the recovered data takes
    /// effect; after an upload the screen exits normally.
    /// </summary>
    private void _OnSuccessButtonPress()
    {
        if (m_isDownloadData)
        {
            GameParam.WillReset = true;
            Application.LoadLevel(0);
        }
        else
        {
            _OnExitScene();
        }
    }

    /// <summary>
    /// Completion callback for both transfers. It first shows the result panel for m_isDownloadData
    /// and closes the loading screen. It then opens success, a lower-progress confirmation, or the
    /// fail popup; with no SceneManager instance none of these is shown.
    /// </summary>
    private void _GoogleDriveCallback(bool isSuccess, string message)
    {
        UtilityLib.SafeSetActive(m_backupTrans, !m_isDownloadData);
        UtilityLib.SafeSetActive(m_recoverTrans, m_isDownloadData);
        TransitionAnimationManager.CloseLoadingScreen();

        if (SceneManager.Instance != null)
        {
            if (isSuccess)
            {
                UtilityLib.SafeSetActive(m_successTrans, true);
                if (m_isDownloadData)
                {
                    UtilityLib.ChangeText(m_successText, Translator.Translate(Translator.WordType.EXTRA37));
                    // From here the device back button is ignored until the success OK button
                    // reloads the game.
                    m_willRestart = true;
                }
                else
                {
                    UtilityLib.ChangeText(m_successText, Translator.Translate(Translator.WordType.EXTRA38));
                    // Refreshes the status so the saved-date line reflects the upload that just
                    // finished.
                    _UpdateLoginStatus(true, string.Empty);
                }
            }
            else
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.PlaySFX(SoundManager.SfxID.Error);
                }

                // The prompt is chosen by substring matching on the message. For example, a
                // message containing "upload" and the lower-progress phrase sets only
                // m_isFromUploadCallback and shows the upload wording. The OK button is not
                // rebound here, so it still runs the confirm handler bound by the last recover or
                // back-up press.
                if (message.Contains("lower progress. Are you sure you want to continue?"))
                {
                    m_isFromUploadCallback = message.Contains("upload");
                    m_isFromDownloadCallback = message.Contains("download");
                    UtilityLib.SafeSetActive(m_confirmTrans, true);
                    m_confirmTitle.text = Translator.Translate(Translator.WordType.EXTRA36);
                    if (m_isFromUploadCallback)
                    {
                        m_confirmInfo.text = Translator.Translate(Translator.WordType.EXTRA39) + "\n\n <color=red>" + Translator.Translate(Translator.WordType.EXTRA76) + "</color>";
                    }
                    else
                    {
                        // Used when "upload" is absent from the message, including when neither
                        // direction word appears.
                        m_confirmInfo.text = Translator.Translate(Translator.WordType.EXTRA40) + "\n\n <color=red>" + Translator.Translate(Translator.WordType.EXTRA76) + "</color>";
                    }
                }
                else
                {
                    UtilityLib.SafeSetActive(m_failTrans, true);
                    if (m_failText != null)
                    {
                        // Any other failure shows the raw callback message, untranslated, in the
                        // fail popup.
                        m_failText.text = message;
                    }
                }
            }
        }
    }
}
