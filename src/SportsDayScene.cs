/*
 * Runs a sports-day scene in which the player picks six characters and then plays one of three
 * mini-games: a drag-and-drop pyramid, an alternating-tap relay run, or a swipe-driven tug of war.
 * _InitializeScene finds each piece of the loaded prefab by child path, fills in translated labels
 * and wires up the buttons; _UpdateScene then runs a per-frame state machine keyed on the static
 * m_state. Picks build m_selectedSenpai, and the play button copies the roster models into
 * m_characterObjects. Each game starter reparents those same models into its own root and rebinds
 * m_senpai1..6 and their Animators. A finished game runs its END celebration, then
 * _OnScreenShotButtonPress shows a one-time prize or captures a screenshot whose callback opens
 * the nested PicturePopupScene, which calls back into SportsDayScene.Instance to return to the
 * menu or to selection.
 */
using System.Collections.Generic;
using UnityEngine;
using PRIRORA.UI;
using PRIRORA.Animation;
using SVGImporter;
using TMPro;
using Facebook.MiniJSON;

/// <summary>
/// Description: Scene that sets up the sports day.
/// </summary>
public class SportsDayScene : Scene 
{
    /// <summary>
    /// The different states of the scene.
    /// </summary>
    private enum State
    {
        /// <summary>
        /// Entry state set by _InitializeScene and by _OnGameSelectionChange and _OnPressPlayAgain;
        /// while it holds, _UpdateScene pulses the empty roster glows and slides the character
        /// panel back in if it is off to the left.
        /// </summary>
        SENPAI_SELECTION,
        /// <summary>
        /// Game-selection panel; reached from _OnSenpaiSelectionConfirm once six are picked, and
        /// from the LOCK states through _OnPressBack or the popup's back arrow.
        /// </summary>
        MENU,
        PYRAMID,
        /// <summary>
        /// Each game runs play, END, LOCK in that order: the END case plays a short celebration,
        /// calls _OnScreenShotButtonPress and moves to LOCK, and _UpdateScene has no case for the
        /// LOCK states, so nothing updates per frame until a button or the popup moves on.
        /// </summary>
        PYRAMID_END,
        PYRAMID_LOCK,
        TUGOFWAR,
        TUGOFWAR_END,
        TUGOFWAR_LOCK,
        RUNNING,
        RUNNING_END,
        RUNNING_LOCK,
        /// <summary>
        /// Set by the onEnd of the star animation in _ShowPrize; while it holds, any touch calls
        /// _EndShowPrize.
        /// </summary>
        PRIZE_LOCK,

        /// <summary>
        /// Not a real state; it is the starting value of m_state and m_prevState before
        /// initialization, and its value equals the number of entries above it.
        /// </summary>
        Size
    }

    /// <summary>
    /// Only m_currState reads this; _OnCaptureDone tells the popup to use the small photo only when
    /// it equals CHOOSING_SIZE_LOCATION.
    /// </summary>
    private enum PhotoState
    {
        CHOOSING_AREA = 0,
        CHOOSING_SIZE_LOCATION,
        NONE
    }

    /// <summary>
    /// Child scene shown over the game after a capture: it displays the photo, offers saving and
    /// sharing to Twitter or Facebook, and routes both exits back into SportsDayScene.Instance. Its
    /// init params must be exactly four, in order: popup root GameObject, small-photo bool,
    /// Texture2D, character index int.
    /// </summary>
    private class PicturePopupScene : Scene
    {
        /// <summary>
        /// Folder used by the full-screen save; it is rebuilt from DataManager.SdcardPath on every
        /// read and created on demand in _OnSaveButtonPress.
        /// </summary>
        private static string DEVICE_PATH { get { return DataManager.SdcardPath + "/screen shot/Notice Me Senpai"; } }

        /// <summary>
        /// The Popup child of the outer scene's prefab, passed in as param[0]; the same object is
        /// shown and hidden for every photo, so per-photo changes such as the hidden save button
        /// must be undone on exit.
        /// </summary>
        private GameObject m_rootObj;
        /// <summary>
        /// The captured image; shown in the popup and written out by _OnSaveButtonPress, while the
        /// social buttons upload UICamera.Instance.Screenshot instead.
        /// </summary>
        private Texture2D m_photoTexture;

        private TextMeshPro m_deleteTMP;
        private TextMeshPro m_deleteTMP2;
        private TextMeshPro m_saveTMP;
        private TextMeshPro m_saveTMP2;

        private TextMeshPro m_photoSavedTMP;
        private Transform m_savedObj;

        /// <summary>
        /// From param[3]; on the small-photo save it selects whose photo slots receive the image.
        /// </summary>
        private int m_charIndex = -1;
        /// <summary>
        /// From param[1]; true shows the framed small photo and saves it into the game's photo
        /// slots, false shows a full-screen photo and writes a PNG file.
        /// </summary>
        private bool m_isSmall = true;

        protected override void _InitializeScene(params object[] param)
        {
            // Any other array leaves every field unset and returns before m_rootObj is stored,
            // which is the one field _HasInitializeScene checks.
            if (param == null || param.Length != 4)
            {
                return;
            }

            // The casts throw InvalidCastException if values arrive in another order or type;
            // _OnCaptureDone passes them as root, bool, texture, int.
            m_rootObj = (GameObject)param[0];
            m_isSmall = (bool)param[1];
            m_photoTexture = (Texture2D)param[2];
            m_charIndex = (int)param[3];

            // Re-anchors the popup's screen-corner groups before their children are looked up and
            // positioned below.
            UILib.AutoPositionOnScreen(m_rootObj);

            Transform bgTransform = m_rootObj.transform.FindChild("bg");
            // Gives the backdrop a world scale equal to the screen's pixel size so it covers the
            // view at any resolution.
            UtilityLib.SetLossyScale(bgTransform, new Vector3(Screen.width, Screen.height, 1));

            Transform smallPhoto = m_rootObj.transform.FindChild("MIDDLE_CENTER/small photo");
            Transform bigPhoto = m_rootObj.transform.FindChild("MIDDLE_CENTER/big photo");
            Transform socialBtns = m_rootObj.transform.FindChild("MIDDLE_CENTER/social buttons");
            m_savedObj = m_rootObj.transform.FindChild("MIDDLE_CENTER/saved");

            // The root is made active before the photo and buttons are set up, since the children
            // below are toggled and positioned while it is showing.
            UtilityLib.SafeSetActive(m_rootObj, true);

            // Check if using small photo
            if (m_isSmall == true)
            {
                smallPhoto.gameObject.SetActive(true);
                bigPhoto.gameObject.SetActive(false);

                SpriteRenderer photoRend = smallPhoto.FindChild("spriteObj").GetComponent<SpriteRenderer>();
                // Scales the sprite by the ratio of ScreenshotManager.TextureSize to the texture's
                // own size, so the photo appears at that fixed size whatever the capture
                // resolution; Sprite.Create below uses one pixel per unit, so scale maps directly
                // to size.
                photoRend.transform.localScale = new Vector3(ScreenshotManager.TextureSize.x / m_photoTexture.width, ScreenshotManager.TextureSize.y / m_photoTexture.height, 1);
                // The centre pivot (0.5, 0.5) keeps the photo centred on its parent while it is
                // scaled.
                photoRend.sprite = Sprite.Create(m_photoTexture, new Rect(0, 0, m_photoTexture.width, m_photoTexture.height), Vector2.one * 0.5f, 1);
                
                // Social buttons sit at their parent's origin under the small photo and 80 units
                // lower under the full-screen one.
                socialBtns.localPosition = Vector3.zero;
            }
            else // If not, do full screen
            {
                smallPhoto.gameObject.SetActive(false);
                bigPhoto.gameObject.SetActive(true);

                SpriteRenderer photoRend = bigPhoto.FindChild("spriteObj").GetComponent<SpriteRenderer>();
                // Screen and texture sizes are whole numbers, so each ratio is a whole-number
                // division: a capture the same size as the screen gives 1 per axis and a final
                // world scale of 0.6, leaving a border around the photo.
                UtilityLib.SetLossyScale(photoRend.transform, new Vector3(Screen.width / m_photoTexture.width, Screen.height / m_photoTexture.height, 1) * 0.6f);
                photoRend.sprite = Sprite.Create(m_photoTexture, new Rect(0, 0, m_photoTexture.width, m_photoTexture.height), Vector2.one * 0.5f, 1);

                // Moved down 80 units so the buttons sit below the larger full-screen photo.
                socialBtns.localPosition = Vector3.down * 80;
            }

            // The back arrow is outside m_rootObj, under its parent's UPPER_LEFT group, so it is
            // found through transform.parent; pressing it leads to _OnPressBack here and then to
            // the game menu of the outer scene.
            UIButton backArrow = UILib.AddDefaultButton(m_rootObj.transform.parent.FindChild("UPPER_LEFT/back button"), _OnPressBack, true);
            UtilityLib.SafeSetActive(backArrow.transform.gameObject, true);

            Transform twitterButton = socialBtns.FindChild("twitter button");
            if (twitterButton != null)
            {
                UIButton twitter = UILib.AddDefaultButton(twitterButton, _OnTwitterButtonPress, true);
                // Hover swaps to the pressed sprite; each social button is optional in the prefab
                // and simply skipped if its child is missing.
                twitter.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.TwitterButtonPress));
            }

            Transform fbButton = socialBtns.FindChild("fb button");
            if (fbButton != null)
            {
                UIButton fb = UILib.AddDefaultButton(fbButton, _OnFBButtonPress, true);
                fb.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.FBButtonPress));
            }

            // The saved notice's label is set here; _OnSaveButtonPress makes the notice visible
            // after a save.
            m_photoSavedTMP = m_savedObj.FindChild("text").GetComponent<TextMeshPro>();
            m_photoSavedTMP.text = Translator.Translate(Translator.WordType.EXTRA155);

            Transform deleteButton = m_rootObj.transform.FindChild("LOWER_RIGHT/delete button");
            if (deleteButton != null)
            {
                // This button closes the popup through _OnExitScene, which sends the player back
                // to character selection rather than to the game menu.
                UIButton closePhoto = UILib.AddDefaultButton(deleteButton, _OnExitScene, true);
                closePhoto.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress));

                Transform textTrans = deleteButton.FindChild("text");
                m_deleteTMP = textTrans.GetComponent<TextMeshPro>();
                m_deleteTMP.text = Translator.Translate(Translator.WordType.EXTRA146);

                // text/text is a second TextMeshPro nested under the first; both receive the same
                // translated string so they read the same in either pose.
                Transform textTrans2 = deleteButton.FindChild("text/text");
                m_deleteTMP2 = textTrans2.GetComponent<TextMeshPro>();
                m_deleteTMP2.text = Translator.Translate(Translator.WordType.EXTRA146);

                MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();
                // Hovering hides the outer label's mesh and drops its transform from y 5 to y
                // -3.48, carrying the nested label down with the pressed sprite; hover off puts
                // the outer label back at y 5 and shows it again.
                closePhoto.HoverOffDeleg = delegate
                {
                    textTrans.localPosition = new Vector3(0, 5, 0);
                    textMesh.enabled = true;
                };

                closePhoto.HoverOverDeleg = delegate
                {
                    textTrans.localPosition = new Vector3(0, -3.48f, 0);
                    textMesh.enabled = false;
                };
            }

            Transform saveButton = m_rootObj.transform.FindChild("LOWER_LEFT/save button");
            if (saveButton != null)
            {
                UIButton savePhoto = UILib.AddDefaultButton(saveButton, _OnSaveButtonPress, true);
                savePhoto.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));

                Transform textTrans = saveButton.FindChild("text");
                m_saveTMP = textTrans.GetComponent<TextMeshPro>();
                // Same two-label setup as the delete button, using the save text.
                UtilityLib.ChangeText(m_saveTMP, Translator.Translate(Translator.WordType.PHOTO3));

                Transform textTrans2 = saveButton.FindChild("text/text");
                m_saveTMP2 = textTrans2.GetComponent<TextMeshPro>();
                UtilityLib.ChangeText(m_saveTMP2, Translator.Translate(Translator.WordType.PHOTO3));

                MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();
                // Same hover pair as the delete button: y 5 with the outer mesh shown, y -3.48
                // with it hidden.
                savePhoto.HoverOffDeleg = delegate
                {
                    textTrans.localPosition = new Vector3(0, 5, 0);
                    textMesh.enabled = true;
                };
                savePhoto.HoverOverDeleg = delegate
                {
                    textTrans.localPosition = new Vector3(0, -3.48f, 0);
                    textMesh.enabled = false;
                };
            }

            // Camera-flash effect on the parent's white overlay: alpha rises 0 to 1 in 0.2 s,
            // holds near white (1 to 0.99) for another 0.2 s, then the popup root is set active
            // again and the overlay fades from 1 to 0 over 0.2 s, so the popup is revealed from
            // under full white.
            Transform whiteSFX = m_rootObj.transform.parent.FindChild("whiteSFX");
            if(whiteSFX != null)
            {
                SpriteRenderer sRend = whiteSFX.GetComponent<SpriteRenderer>();
                AnimationBehavior sLatA = AnimationLib.LerpAlphaColorChange(sRend, 0, 1, 0.2f);
                sLatA.onEnd = delegate
                {
                    AnimationBehavior ableLat = AnimationLib.LerpAlphaColorChange(sRend, 1, 0.99f, 0.2f);
                    ableLat.onEnd = delegate
                    {
                        m_rootObj.SetActive(true);
                        AnimationLib.LerpAlphaColorChange(sRend, 1, 0, 0.2f);
                    };
                };
            }

            // Set fb and twitter delegates
            if (FacebookManager.Instance != null)
            {
                // Registers this popup's handlers with the shared managers so the results of
                // login, publish, upload and tweet calls arrive in _FBCallback and
                // _TwitterCallback.
                FacebookManager.Instance.SetFBDelegate(_FBCallback);
            }

            if (TwitterManager.Instance != null)
            {
                TwitterManager.Instance.SetTwitterCallback(_TwitterCallback);
            }
        }

        protected override bool _HasInitializeScene()
        {
            // Counts as initialized once param[0] has been stored in m_rootObj.
            if(UtilityLib.CheckIfOneIsNull(new object[] { m_rootObj }) == true)
            {
                return false;
            }
            return true;
        }

        public override void OnDeviceBackButtonPress()
        {
            // The device back key behaves like the delete button and returns to selection, not
            // like the back arrow that returns to the game menu.
            _OnExitScene();
        }

        /// <summary>
        /// Exits the scene and makes the popups go away.
        /// </summary>
        private void _OnPressBack()
        {
            // Hides the popup and re-shows its save button for the next photo, exits this child
            // scene, and then asks the outer scene to return to its game menu with the same team.
            m_rootObj.SetActive(false);
            // Undoes the hide done by _OnSaveButtonPress, because the popup root is reused for
            // every photo.
            UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("LOWER_LEFT/save button").gameObject, true);

            // Exit scene
            if(SceneManager.Instance != null)
            {
                SceneManager.Instance.ExitCurrentScene();
            }

            // Depends on SportsDayScene.Instance, which the outer scene's _InitializeScene sets.
            SportsDayScene.Instance._OnPressScreenshotBack();
        }

        /// <summary>
        /// Exits the scene and makes the popups go away.
        /// </summary>
        private void _OnExitScene()
        {
            // Same hide and restore as _OnPressBack, but the outer scene goes back to character
            // selection.
            m_rootObj.SetActive(false);
            UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("LOWER_LEFT/save button").gameObject, true);

            // Exit scene
            if(SceneManager.Instance != null)
            {
                SceneManager.Instance.ExitCurrentScene();
            }

            // Rebuilds the roster models and switches the outer scene to SENPAI_SELECTION.
            SportsDayScene.Instance._OnPressPlayAgain();

            // Play SFX
            if (SoundManager.Instance != null)
            {
                // The cancel sound plays after the scene change has been requested.
                SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
            }
        }

        /// <summary>
        /// Called when the player wants to save the photo.
        /// </summary>
        private void _OnSaveButtonPress()
        {
            // Play SFX
            if (SoundManager.Instance != null)
            {
                // The confirm sound plays even when no save happens because DataManager.Instance
                // is missing.
                SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
            }

            if (DataManager.Instance != null)
            {
                // The small photo goes into the character's in-game photo slots: IsBatchCommit is
                // turned on before SavePhoto and ExecuteBatchCommands runs after it, so the
                // database work from the save is run together at that point.
                if (m_isSmall == true)
                {
                    if (DatabaseManager.Instance != null)
                    {
                        DatabaseManager.Instance.IsBatchCommit = true;
                    }

                    // The slot index comes from GetNextAvailableSlotIndex for the same character
                    // index passed in as param[3].
                    DataManager.Instance.SavePhoto(m_charIndex, DataManager.Instance.GetNextAvailableSlotIndex(m_charIndex), m_photoTexture);

                    if (DatabaseManager.Instance != null)
                    {
                        DatabaseManager.Instance.ExecuteBatchCommands();
                    }
                }
                else
                {
                    // If devive path doesn't exist, create it
                    if (System.IO.Directory.Exists(DEVICE_PATH) == false)
                    {
                        // CreateDirectory also creates any missing parent folders; the file name
                        // that follows is the current UTC time's default text with '/' and ':'
                        // turned into '-' and every 'A', 'M' and 'P' removed, so a 12-hour AM or
                        // PM suffix drops out of the name.
                        System.IO.Directory.CreateDirectory(DEVICE_PATH);
                    }

                    // Save to roll
                    DataManager.Instance.SaveDataToSDcard(DEVICE_PATH + "/" + System.DateTime.UtcNow.ToString().Replace("/", "-").Replace(":", "-").Replace("A", string.Empty).Replace("M", string.Empty).Replace("P", string.Empty) + ".png", m_photoTexture.EncodeToPNG());
                }
            }

            // Runs after either kind of save, and also when DataManager.Instance is null: the save
            // button hides and the saved notice shows, and the button stays hidden until
            // _OnPressBack or _OnExitScene re-enables it.
            UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("LOWER_LEFT/save button").gameObject, false);
            UtilityLib.SafeSetActive(m_savedObj.gameObject, true);
        }

        /// <summary>
        /// Bring up the twitter post scene
        /// </summary>
        private void _OnTwitterButtonPress()
        {
            // Without a TwitterManager nothing happens, not even the loading screen.
            if (TwitterManager.Instance == null)
            {
                return;
            }

            if (DataManager.Instance != null)
            {
                // Pushes the four stored Twitter values (user id, screen name, token and token
                // secret) into the manager on every press, before testing HasTwitterUserInfo.
                TwitterManager.Instance.LoadTwitterUserInfo(DataManager.Instance.Get(DataManager.DataID.TwitUserID).ToString(), DataManager.Instance.Get(DataManager.DataID.TwitScreenName).ToString(), DataManager.Instance.Get(DataManager.DataID.TwitToken).ToString(), DataManager.Instance.Get(DataManager.DataID.TwitTokenSecret).ToString());
            }

            // With stored user info the screen image is uploaded straight away; otherwise
            // authentication starts, and _TwitterCallback continues the chain: auth popup, PIN
            // login, upload, then tweet. The upload encodes UICamera.Instance.Screenshot, not
            // m_photoTexture.
            if (TwitterManager.Instance.HasTwitterUserInfo() == true)
            {
                TwitterManager.Instance.CallUploadMedia(UICamera.Instance.Screenshot.EncodeToPNG());
            }
            else
            {
                TwitterManager.Instance.CallTwitterAuthentication();
            }

            // The loading screen is created on both branches after the request has been started.
            TransitionAnimationManager.CreateLoadingScreen(null, false, "Loading");
        }

        /// <summary>
        /// Called with the result of the twitter login popup.
        /// </summary>
        private void _PopupResult(string result)
        {
            // Receives the text typed into the TWITTER_LOGIN popup and passes it to
            // CallTwitterLogin; a LOGIN_USING_PIN callback then follows in _TwitterCallback.
            if (TwitterManager.Instance != null)
            {
                TwitterManager.Instance.CallTwitterLogin(result);

                TransitionAnimationManager.CreateLoadingScreen(null, false, "Loading");
            }
        }

        /// <summary>
        /// Advances the Twitter flow one step per manager callback. A FAILED state ends the flow
        /// whatever the type, with an error dialog; any other state is handled by type below.
        /// </summary>
        private void _TwitterCallback(Twitter.TwitterCallbackType type, Twitter.TwitterCallbackState state, string message)
        {
            // If failed
            if (state == Twitter.TwitterCallbackState.FAILED)
            {
                // The incoming message is replaced, so the dialog and the error log both show the
                // same translated generic text.
                message = Translator.Translate(Translator.WordType.EXTRA13);

                if (SceneManager.Instance != null)
                {
                    SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE, Translator.Translate(Translator.WordType.ERROR), message);
                }

                Debug.LogError(message);
            }
            else // If not then check what the type was and act accordingly
            {
                switch (type)
                {
                    // After a successful PIN login the four credentials are stored so the next
                    // share skips authentication, and the upload of the screen image starts at
                    // once.
                    case Twitter.TwitterCallbackType.LOGIN_USING_PIN:
                        if (DataManager.Instance != null)
                        {
                            DataManager.Instance.Save(DataManager.DataID.TwitUserID, TwitterManager.Instance.UserID);
                            DataManager.Instance.Save(DataManager.DataID.TwitScreenName, TwitterManager.Instance.ScreenName);
                            DataManager.Instance.Save(DataManager.DataID.TwitToken, TwitterManager.Instance.Token);
                            DataManager.Instance.Save(DataManager.DataID.TwitTokenSecret, TwitterManager.Instance.TokenSecret);
                        }

                        TwitterManager.Instance.CallUploadMedia(UICamera.Instance.Screenshot.EncodeToPNG());

                        TransitionAnimationManager.CreateLoadingScreen(null, false, "Loading");
                        break;
                    // The manager asks for the login popup; its result goes to _PopupResult.
                    case Twitter.TwitterCallbackType.SHOW_AUTH_POPUP:
                        if (SceneManager.Instance != null)
                        {
                            SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.TWITTER_LOGIN, Translator.Translate(Translator.WordType.ETC9), Translator.Translate(Translator.WordType.ETC10), (GenericScene.ResultDeleg)_PopupResult);
                        }
                        break;
                    // The tweet was posted; only a success dialog remains.
                    case Twitter.TwitterCallbackType.TWEET:
                        if (SceneManager.Instance != null)
                        {
                            SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE, Translator.Translate(Translator.WordType.SUCCESS), Translator.Translate(Translator.WordType.EXTRA17));
                        }
                        break;
                    case Twitter.TwitterCallbackType.UPLOAD_MEDIA:
                        // The upload response is parsed as a JSON object; a non-object result
                        // leaves responseDict null and nothing further happens.
                        Dictionary<string, object> responseDict = Json.Deserialize(message) as Dictionary<string, object>;
                        if (responseDict != null)
                        {
                            // Only the media_id_string key triggers the tweet; every other key and
                            // any null key are skipped, so a response without that key posts
                            // nothing.
                            foreach (string key in responseDict.Keys)
                            {
                                if(key == null)
                                {
                                    continue;
                                }

                                switch (key)
                                {
                                    case "media_id_string":
                                        // The key's value is cast to string and attached as the
                                        // media id of a fixed tweet text.
                                        TwitterManager.Instance.CallPostTweet("#NoticeMeSenpai! https://play.google.com/store/apps/details?id=com.solrario.NoticeMeSenpai", (string)responseDict[key]);
                                        break;
                                }
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Called when fb is done.
        /// </summary>
        private void _FBCallback(FBCallbackType type, FBCallbackState state, string message)
        {
            // If failed
            if (state != FBCallbackState.SUCCESS)
            {
                // Any state other than SUCCESS counts as failure here, whereas _TwitterCallback
                // checks only for FAILED; the message is replaced by the translated generic error.
                message = Translator.Translate(Translator.WordType.EXTRA13);

                if (SceneManager.Instance != null)
                {
                    SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE, Translator.Translate(Translator.WordType.ERROR), message);
                }

                Debug.Log(message);
            }
            else // If not then proceed to do the action
            {
                switch (type)
                {
                    // A successful login publishes the UICamera screenshot right away, so the
                    // login prompt from _OnFBButtonPress leads straight into posting.
                    case FBCallbackType.LOGIN:
                        FacebookManager.Instance.CallFBPublishWithScreenshot(UICamera.Instance.Screenshot);
                        break;
                    // The post went through; only the success dialog is shown.
                    case FBCallbackType.PUBLISH_POST:
                        if (SceneManager.Instance != null)
                        {
                            SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE, Translator.Translate(Translator.WordType.SUCCESS), Translator.Translate(Translator.WordType.EXTRA18));
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Called when you want login to facebook and post.
        /// </summary>
        private void _OnFBButtonPress()
        {
            // Without a FacebookManager instance the press does nothing.
            if (FacebookManager.Instance == null)
            {
                return;
            }

            // Check if already logged-in
            if (FB.IsInitialized == true && FB.IsLoggedIn == true)
            {
                // When FB.IsInitialized and FB.IsLoggedIn are both true the screenshot is
                // published directly; otherwise a FACEBOOK_LOGIN popup is shown first, and its
                // result delegate starts the login.
                FacebookManager.Instance.CallFBPublishWithScreenshot(UICamera.Instance.Screenshot);
                TransitionAnimationManager.CreateLoadingScreen(null, false, "Loading");
            }
            else
            {
                // If not then prompt for login first
                if (SceneManager.Instance != null)
                {
                    SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.FACEBOOK_LOGIN, Translator.Translate(Translator.WordType.ERROR), Translator.Translate(Translator.WordType.ETC7),
                        new GenericScene.ResultDeleg(delegate (string result)
                        {
                            // The popup's result string is not used; the login call gets a fixed
                            // comma-separated permission string and false, and the LOGIN callback
                            // then publishes.
                            FacebookManager.Instance.CallFBLogin("publish_actions, user_friends, email, public_profile", false);
                            TransitionAnimationManager.CreateLoadingScreen(null, false, "Loading");
                        }));
                }
            }
        }
    }

    // Instance
    private static SportsDayScene m_instance;

    /// <summary>
    /// Static, so the value outlives a single instance; _InitializeScene sets SENPAI_SELECTION only
    /// when the root prefab loads.
    /// </summary>
    private static State m_state = State.Size;
    /// <summary>
    /// Holds the game state while a prize is on screen so _EndShowPrize can put it back before the
    /// capture.
    /// </summary>
    private State m_prevState = State.Size;

    // Root
    private GameObject m_rootObj;
    /// <summary>
    /// Collects the TextMeshPro labels this scene fills with text during initialization.
    /// </summary>
    private List<TextMeshPro> m_tmpList = new List<TextMeshPro>();

    // Finger instructions
    private static Transform m_instructionsCover;
    /// <summary>
    /// Dark cover behind the pre-game instructions; the countdown fades its alpha from 0.8 to 0,
    /// and the end of the countdown restores it to black at 0.8 for the next game.
    /// </summary>
    private static SpriteRenderer m_preCoverRend;
    /// <summary>
    /// Pre-game instructions overlay; while it is active, the PYRAMID, RUNNING and TUGOFWAR cases
    /// in _UpdateScene handle only the tap that dismisses it and then return.
    /// </summary>
    private static Transform m_preScreen;
    private static Transform m_instructionsRoot;
    private static TextMeshPro m_instructionsText;
    private static TextMeshPro m_gameTitleText;
    private static TextMeshPro m_tapToContinueText;
    private static TextMeshPro m_readyText;
    private static TextMeshPro m_goText;
    /// <summary>
    /// The ready label slides to the centre and shrinks away while the go label grows from zero;
    /// the end of the countdown resets ready to x 626 at scale one and go to scale zero.
    /// </summary>
    private static Transform m_readyTransform;
    private static Transform m_goTransform;

    // Prize
    private static Transform m_prizeStars;
    /// <summary>
    /// Prize panel shown by _ShowPrize; its name, image and stars grow from scale zero and are set
    /// back to zero by _EndShowPrize.
    /// </summary>
    private static Transform m_prizeTransform;
    private static Transform m_prizeCover;
    private static SpriteRenderer m_prizeImage;
    private static TextMeshPro m_prizeLabel;
    private static TextMeshPro m_prizeName;
    private static TextMeshPro m_prizeTitle;
    private static TextMeshPro m_prizeTaptoCont;

    // Menu
    private Transform m_tugOfWarObj;
    /// <summary>
    /// Direct game-start buttons on the menu; each game starter hides all three.
    /// </summary>
    private Transform m_pyramidObj;
    private Transform m_runningObj;

    // Back
    private UIButton m_backButton;

    // Selection
    private UIButton m_senpaiSelectionBtn1;
    private UIButton m_senpaiSelectionBtn2;
    private UIButton m_senpaiSelectionBtn3;
    private UIButton m_senpaiSelectionBtn4;
    private UIButton m_senpaiSelectionBtn5;
    private UIButton m_senpaiSelectionBtn6;
    private UIButton m_senpaiSelectionBtn7;
    private UIButton m_senpaiSelectionBtn8;
    private UIButton m_senpaiSelectionBtn9;
    private UIButton m_senpaiSelectionBtn10;
    private UIButton m_senpaiSelectionBtn11;
    private UIButton m_senpaiSelectionBtn12;
    private UIButton m_senpaiSelectionBtn13;
    private UIButton m_senpaiSelectionBtn14;
    private UIButton m_senpaiSelectionBtn15;

    /// <summary>
    /// The 15 face buttons in child-name order 1 to 15; list index i is the button's position on
    /// the current page.
    /// </summary>
    private List<UIButton> m_senpaiSelectionBtnList = new List<UIButton>();
    private UIButton m_senpaiSelectionLeft;
    private UIButton m_senpaiSelectionRight;
    /// <summary>
    /// 0 or 1; each page holds 15 characters, so the character index is button position + page *
    /// 15, e.g. button 3 on page 1 is character 18.
    /// </summary>
    private int m_senpaiSelectionPage = 0;

    private Transform m_lockPage1;
    private Transform m_lockPage2;
    private Transform m_lockPage3;
    /// <summary>
    /// Number of characters 0 to 29 whose GetSpecialOutfitState(i, 3) is above zero; it unlocks
    /// game pages at 10, 20 and 30 and is shown as a count out of 30.
    /// </summary>
    private int m_totalFlags;

    private Transform m_roster1;
    private Transform m_roster2;
    private Transform m_roster3;
    private Transform m_roster4;
    private Transform m_roster5;
    private Transform m_roster6;
    /// <summary>
    /// Six roster slots; index i shows the model for m_selectedSenpai[i], and each slot keeps a
    /// GameObject child for the model plus shadow and glow children.
    /// </summary>
    private List<Transform> m_rosterList = new List<Transform>();
    private UIButton m_rosterConfirmBtn;

    private List<SVGRenderer> m_glowList = new List<SVGRenderer>();
    /// <summary>
    /// Glow pulse: with direction 0 the timer falls to 0, with 1 it climbs back to 1, and the timer
    /// is used directly as the glow alpha, so one pulse takes about two seconds.
    /// </summary>
    private float m_glowTimer = 1.0f;
    private float m_glowDirection = 0;

    private Transform m_rosterStars;
    private Transform m_baseStars;
    /// <summary>
    /// Star bursts last 0.5 s: roster stars grow 0.5 to 1 after a pick, base stars 1 to 1.5 after
    /// play.
    /// </summary>
    private float m_rosterStarsTime = 0;
    private float m_baseStarsTime = 0;

    /// <summary>
    /// The six model instances taken from the roster by _OnGameSelectionPlay; every game start
    /// reparents these same objects, and _ReturnToRoster destroys them and loads fresh ones into
    /// the roster.
    /// </summary>
    private List<GameObject> m_characterObjects = new List<GameObject>();

    /// <summary>
    /// Flickering hint on the pointing finger while nothing is picked; created once in the
    /// SENPAI_SELECTION case and deleted by the first pick.
    /// </summary>
    private PRIRORA.Animation.AnimationBehavior m_fingerFlicker;
    private Transform m_selectionCover;
    /// <summary>
    /// Shared timer for the 0.25 s slide between the character panel and the game panel; reset at
    /// each switch and when a slide finishes.
    /// </summary>
    private float m_selectionTransition = 0;

    private TextMeshPro m_selectionInstructions;
    private Transform m_senpaiSelectionFinger;
    private SVGRenderer m_fingerRend;

    private GameObject m_senpaiSelectionBase;
    private GameObject m_senpaiSelectionRibbon;

    private GameObject m_gameSelectionBase;
    private GameObject m_gameSelectionRibbon;

    private TextMeshPro m_senpaiPyraLabel;
    private TextMeshPro m_senpaiDashLabel;
    private TextMeshPro m_senpaiTugLabel;

    private UIButton m_changeTeamButton;
    private UIButton m_playButton;
    private UIButton m_gameSelectionLeft;
    private UIButton m_gameSelectionRight;
    private SVGRenderer m_playButtonRend;
    /// <summary>
    /// 0 pyramid, 1 running, 2 tug of war; the MENU case uses it to choose which game the play
    /// button starts.
    /// </summary>
    private int m_gameSelectionPage = 0;

    /// <summary>
    /// Global character indices in pick order, at most six; adding a seventh drops the oldest at
    /// index 0.
    /// </summary>
    private List<int> m_selectedSenpai = new List<int>();

    /// <summary>
    /// Pick count after the previous press; roster stars play only when the count did not go down.
    /// </summary>
    private int m_lastCount = 0;
    /// <summary>
    /// Passed to the popup as its character index for the small-photo save.
    /// </summary>
    private int m_saveIndex = 0;

    // Character animators
    private Transform m_senpai1;
    private Transform m_senpai2;
    private Transform m_senpai3;
    private Transform m_senpai4;
    private Transform m_senpai5;
    private Transform m_senpai6;
    /// <summary>
    /// The six current model transforms and their Animators, rebound by each game start to the
    /// models in that game's start slots; the order is roster order, so runner k in the relay is
    /// pick k.
    /// </summary>
    private Animator m_senpai1anim;
    private Animator m_senpai2anim;
    private Animator m_senpai3anim;
    private Animator m_senpai4anim;
    private Animator m_senpai5anim;
    private Animator m_senpai6anim;

    // Local positions
    private Transform m_pyramidRoot;
    /// <summary>
    /// Roots of the three games, each holding its own start slots, buttons and effects;
    /// _OnPressBack and the popup exits hide all three.
    /// </summary>
    private Transform m_tugOfWarRoot;
    private Transform m_runningRoot;

    // Pyramid dragging
    private Transform m_sourceSpot;
    /// <summary>
    /// Set by a face button's hover delegate when a drag begins; _UpdateInputPyramid moves it with
    /// the touch and clears it and m_sourceSpot on release, so only one drag runs at a time.
    /// </summary>
    private Transform m_senpaiBeingDragged;
    /// <summary>
    /// Pyramid slots: bottom right, middle and left, middle right and left, and top; a placed model
    /// becomes the slot's only child, so childCount is how occupancy is tested.
    /// </summary>
    private Transform m_bottomRight;
    private Transform m_bottomMiddle;
    private Transform m_bottomLeft;
    private Transform m_middleRight;
    private Transform m_middleLeft;
    private Transform m_top;

    // Pyramid face buttons
    private UIButton m_senpaiBtn1;
    private UIButton m_senpaiBtn2;
    private UIButton m_senpaiBtn3;
    private UIButton m_senpaiBtn4;
    private UIButton m_senpaiBtn5;
    private UIButton m_senpaiBtn6;

    // Pyramid Menu buttons
    private static Transform m_pyramidMenuObj;
    /// <summary>
    /// End-of-game buttons start disabled and hidden; menu goes through _OnPressBack, reset
    /// restarts the same game and screenshot runs the capture flow.
    /// </summary>
    private UIButton m_pyramidMenu;
    private static Transform m_pyramidResetObj;
    private UIButton m_pyramidReset;
    private static Transform m_pyramidScreenshotObj;
    private UIButton m_pyramidScreenshot;

    // Pyramid Components
    private Transform m_pyramidStars;
    private GameObject m_pyramidLogo;
    private Transform m_pyramidGuide;
    /// <summary>
    /// One renderer per child of the pyramid guide; they cross-fade while m_animateSilhouette is
    /// true.
    /// </summary>
    private List<SVGRenderer> m_silhouetteList = new List<SVGRenderer>();
    
    /// <summary>
    /// True from the start of the pyramid until the first bottom placement.
    /// </summary>
    private bool m_animateSilhouette = false;
    /// <summary>
    /// Idle delay before a tutorial finger reappears, shared by all three games; input pushes it
    /// back (one second in the pyramid, two in running and tug of war).
    /// </summary>
    private float m_fingerTimer = 1.0f;
    private Transform m_pyramidFinger;
    private GameObject m_pyramidFingerGuide;
    /// <summary>
    /// Pyramid finger phase timer: counts down 0.5 s in the upright pose, then up to 1 s while
    /// sliding.
    /// </summary>
    private float m_pyramidFingerTimer = 0.5f;
    private Vector3 m_startRotation = Vector3.zero;
    /// <summary>
    /// Tutorial finger poses: a press is a tilt from 0 to 40 degrees about z, and the pyramid
    /// finger then slides from (-150, -400) to (0, -80).
    /// </summary>
    private Vector3 m_endRotation = new Vector3(0, 0, 40);
    private Vector3 m_startPosition = new Vector3(-150, -400, 0);
    private Vector3 m_endPosition = new Vector3(0, -80, 0);

    // Running Components
    private Transform m_runningBar;
    /// <summary>
    /// Progress-bar marker carrying the current runner's head graphic; the graphic is swapped at
    /// each hand-off.
    /// </summary>
    private Transform m_head;
    private SVGRenderer m_headRenderer;
    private Transform m_runningFinger;
    /// <summary>
    /// Time left in the current running-finger pose; each of the two poses lasts 0.5 s.
    /// </summary>
    private float m_runningFingerTimer = 0.5f;

    private static Transform m_runningResetObj;
    private static Transform m_runningMenuObj;
    private UIButton m_runningReset;
    private UIButton m_runningMenu;
    private static Transform m_runningScreenshotObj;
    private UIButton m_runningScreenshot;

    // Running player inputs
    private Transform m_runningRunLeftObj;
    private Transform m_runningRunRightObj;
    private UIButton m_runningRunLeft;
    private UIButton m_runningRunRight;
    /// <summary>
    /// A covered run button ignores presses; each press covers its own side and uncovers the other,
    /// so only alternating left and right taps count.
    /// </summary>
    private GameObject m_runningRunLeftCover;
    private GameObject m_runningRunRightCover;

    private Transform m_runningBG;
    private Transform m_finishLine;
    private Transform m_runningStars;
    private GameObject m_runningLogo;

    // Tug Of War Components
    private Transform m_tugOfWarBar;
    private Transform m_tugOfWarFinger;

    private static Transform m_tugOfWarResetObj;
    private static Transform m_tugOfWarMenuObj;
    private UIButton m_tugOfWarReset;
    private static Transform m_tugOfWarScreenshotObj;
    private UIButton m_tugOfWarScreenshot;
    private UIButton m_tugOfWarMenu;

    // Tug Of War inputs and rope visuals
    private float m_ropeLock = 0;
    /// <summary>
    /// Rope shake: m_ropeDirection flips every m_ropeShakeRate seconds and m_ropeTimer drives the
    /// lerp inside each half, with an amplitude of 20 times m_ropeModifier.
    /// </summary>
    private float m_ropeDirection = 0;
    private float m_ropeTimer = 0.5f;
    private float m_ropeModifier = 1;
    private float m_ropeShakeRate = 0.01f;
    /// <summary>
    /// Remaining pull strength: a swipe sets it to 2, and while above zero it adds itself per
    /// second to the bar and decays by 1 per second.
    /// </summary>
    private float m_ropeAcceleration = 0;
    private Transform m_tugOfWarRope;
    private Transform m_tugOfWarRopeToPull;
    private Transform m_tugOfWarStars;
    private GameObject m_tugOfWarLogo;
    /// <summary>
    /// The ropeHighlight renderer followed by each of its direct children; alpha follows the pull
    /// strength.
    /// </summary>
    private List<SVGRenderer> m_tugOfWarHighlightRenderer = new List<SVGRenderer>();

    // runner to animate
    private Animator m_currentRunnerAnimation;
    private Animator m_previousRunnerAnimation;
    /// <summary>
    /// Time since the current runner began sprinting; during the first 0.5 s the start clip plays
    /// at normal speed.
    /// </summary>
    private float m_currentRunnerTimer;

    // Team selection bottom
    private TextMeshPro m_mySportsTeam;
    private TextMeshPro m_sportsTeamSelection;
    private TextMeshPro m_confirmText;

    // Popup
    private GameObject m_popupObj;
    private TextMeshPro m_playAgainText;
    private TextMeshPro m_gameSelectText;
    private TextMeshPro m_playText;
    private TextMeshPro m_changeTeamText;

    // Flag
    private TextMeshPro m_flagsGivenText;
    private TextMeshPro m_flagCountText;
    private SVGRenderer m_countRend;
    /// <summary>
    /// Graphic taken from the doneRef child; the count board switches to it when all 30 flags are
    /// collected.
    /// </summary>
    private SVGAsset m_doneColorAsset;

    // CDown
    private TextMeshPro m_eventCountDownTMP;
    /// <summary>
    /// Days-left strip at the bottom; shown on the selection screens and hidden by each game start.
    /// </summary>
    private Transform m_eventCountTrans;

    public SportsDayScene() { }

    /// <summary>
    /// Set at the end of _InitializeScene even when the prefab fails to load; the popup calls back
    /// through it.
    /// </summary>
    public static SportsDayScene Instance
    {
        get { return m_instance; }
    }

    /// <summary>
    /// Swipe latch for tug of war: a fast leftward move sets b_tugflag, _UpdateInputTugOfWar turns
    /// it into one pull and sets b_tuglock, and only a touch end clears the lock, so each swipe
    /// counts once.
    /// </summary>
    bool b_tugflag = false;
    bool b_tuglock = false;
    /// <summary>
    /// Sweep timer of the tug-of-war finger; at -1 the finger waits one second at its start before
    /// the next sweep.
    /// </summary>
    float m_tugOfWarFingerTimer = 0.0f;

    Vector3 m_tugOfWarStartPos = new Vector3(200, -450, 0);

    // Current bar
    private float m_currentBar = 10;
    /// <summary>
    /// Progress bar shared by running and tug of war: tug of war starts at 10 of 20 (centre) and
    /// ends at 0 or 20; running starts at 0 of 90.
    /// </summary>
    private float m_maxBar = 20;

    private TapHandler.Touch m_touch;
    /// <summary>
    /// Seconds of sprint left; a run press sets it to 1 and sprinting frames add 4 per second to
    /// the bar, so the 90 of a race needs at least 22.5 seconds of sprint.
    /// </summary>
    private float m_sprint = 0;

    private float m_transitionNext = 0;
    /// <summary>
    /// Hand-off timers: the next runner slides in over one second, and once that passes 0.9 the
    /// previous runner slides out over another second.
    /// </summary>
    private float m_transitionPrev = 0;
    private Transform m_senpaiNext;
    private Transform m_senpaiPrev;

    /// <summary>
    /// Time spent in the current END state; reset to zero when the END state finishes.
    /// </summary>
    private float m_endAnimationTime = 0;

    /// <summary>
    /// Set to NONE at each capture; _OnCaptureDone compares it with CHOOSING_SIZE_LOCATION to
    /// choose the popup's photo mode.
    /// </summary>
    private PhotoState m_currState = PhotoState.NONE;

    /// <summary>
    /// Pyramid root scale saved before it is enlarged to 1.2 for the capture, and put back in
    /// _OnCaptureDone.
    /// </summary>
    private Vector3 m_pyramidScale = Vector3.one;

    public override void LoadResources()
    {
    }

    public override bool HasLoadedResources()
    {
        // Resources come from ResourceLoader, so the scene is ready once that loader reports it
        // has finished.
        return ResourceLoader.HasFinishedLoading;
    }

    protected override bool _HasInitializeScene()
    {
        // m_instance is set even if the prefab is missing, so the root is what decides
        // initialization.
        if (m_instance != null
            && m_rootObj != null)
        {
            return true;
        }

        return false;
    }

    protected override void _InitializeScene(params object[] param)
    {
        // Everything below depends on the prefab's child paths: FindChild returns null for a
        // missing child, so paths that are null-checked are optional and the rest must exist or
        // the lookups that follow throw.
        m_rootObj = ResourceLoader.GetResource(PrefabID.SportsDayRoot, false);

        if (m_rootObj != null)
        {
            UILib.AutoPositionOnScreen(m_rootObj);

            // Full-screen backdrops get a world scale equal to the screen's pixel size.
            UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("bg"), new Vector3(Screen.width, Screen.height, 1));
            UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("cover"), new Vector3(Screen.width, Screen.height, 1));
            UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/bg"), new Vector3(Screen.width, Screen.height, 1));

            UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/bg"), new Vector3(Screen.width, Screen.height, 1));

            m_eventCountTrans = m_rootObj.transform.FindChild("BOTTOM_CENTER/eventCountDown");
            if (m_eventCountTrans != null)
            {
                m_eventCountDownTMP = m_eventCountTrans.GetComponent<TextMeshPro>();
                m_tmpList.Add(m_eventCountDownTMP);

                // The (number) marker in the translated text is replaced with the days left, e.g.
                // 5 puts 5 in its place.
                UtilityLib.ChangeText(m_eventCountDownTMP, Translator.Translate(Translator.WordType.EXTRA41).Replace("(number)", GameParam.DaysLeftSportsFest.ToString()));

                Transform cover = m_eventCountTrans.FindChild("cover");
                if(cover != null)
                {
                    // The strip's cover keeps its current height but is widened to the screen
                    // width.
                    float height = cover.transform.lossyScale.y;
                    UtilityLib.SetLossyScale(cover, new Vector3(Screen.width, height, 1));
                }
            }

            // prize
            m_prizeTransform = m_rootObj.transform.FindChild("prizeShow");
            // Prize panel parts; the name is filled in per game by _ShowPrize, while the title,
            // label and tap text are fixed here.
            if(m_prizeTransform != null)
            {
                m_prizeCover = m_prizeTransform.FindChild("prizeCover");

                UtilityLib.SetLossyScale(m_prizeCover, new Vector3(Screen.width, Screen.height, 1));

                Transform prizeTitle = m_prizeTransform.FindChild("ribbon/text");
                if (prizeTitle != null)
                {
                    m_prizeTitle = prizeTitle.GetComponent<TextMeshPro>();
                    UtilityLib.ChangeText(m_prizeTitle, Translator.Translate(Translator.WordType.EXTRA150));
                    m_tmpList.Add(m_prizeTitle);
                }

                Transform tapTrans = m_prizeTransform.FindChild("prizeRoot/tapToContinue");
                if (tapTrans != null)
                {
                    m_prizeTaptoCont = tapTrans.GetComponent<TextMeshPro>();
                    UtilityLib.ChangeText(m_prizeTaptoCont, Translator.Translate(Translator.WordType.SCHOOLFEST6));
                    m_tmpList.Add(m_prizeTaptoCont);
                }

                Transform prizeLabel = m_prizeTransform.FindChild("prizeRoot/label");
                if (prizeLabel != null)
                {
                    m_prizeLabel = prizeLabel.GetComponent<TextMeshPro>();
                    UtilityLib.ChangeText(m_prizeLabel, Translator.Translate(Translator.WordType.RECEIVE));
                    m_tmpList.Add(m_prizeLabel);
                }

                Transform prizeName = m_prizeTransform.FindChild("prizeRoot/prizeName");
                if (prizeName != null)
                {
                    m_prizeName = prizeName.GetComponent<TextMeshPro>();
                    m_tmpList.Add(m_prizeName);
                }

                Transform prizeImage = m_prizeTransform.FindChild("prizeRoot/prizeImage");
                if (prizeImage != null)
                {
                    m_prizeImage = prizeImage.GetComponent<SpriteRenderer>();
                }

                m_prizeStars = m_prizeTransform.FindChild("baseStars");
            }

            // Shared instruction overlay used by all three games; each game start sets its title
            // and instruction text.
            m_preScreen = m_rootObj.transform.FindChild("instructions");

            if (m_preScreen != null)
            {
                m_readyTransform = m_preScreen.FindChild("ready");
                if(m_readyTransform != null)
                {
                    Transform readyTrans = m_readyTransform.FindChild("text");
                    if(readyTrans != null)
                    {
                        m_readyText = readyTrans.GetComponent<TextMeshPro>();
                        UtilityLib.ChangeText(m_readyText, Translator.Translate(Translator.WordType.EXTRA161));
                        m_tmpList.Add(m_readyText);
                    }
                }

                m_goTransform = m_preScreen.FindChild("go");
                if(m_goTransform != null)
                {
                    Transform goTrans = m_goTransform.FindChild("text");
                    if(goTrans != null)
                    {
                        m_goText = goTrans.GetComponent<TextMeshPro>();
                        UtilityLib.ChangeText(m_goText, Translator.Translate(Translator.WordType.EXTRA162));
                        m_tmpList.Add(m_goText);
                    }
                }

                m_instructionsCover = m_preScreen.FindChild("instructionsCover");
                if (m_instructionsCover != null)
                {
                    m_preCoverRend = m_instructionsCover.GetComponent<SpriteRenderer>();
                }

                m_instructionsRoot = m_preScreen.FindChild("insRoot");
                if (m_instructionsRoot != null)
                {
                    // The cover is scaled to the screen here, inside the check for insRoot.
                    UtilityLib.SetLossyScale(m_instructionsCover, new Vector3(Screen.width, Screen.height, 1));
                    
                    Transform tutorialtextTrans = m_instructionsRoot.FindChild("text");
                    if (tutorialtextTrans != null)
                    {
                        m_instructionsText = tutorialtextTrans.GetComponent<TextMeshPro>();
                        m_tmpList.Add(m_instructionsText);
                    }

                    Transform taptoContTrans = m_instructionsRoot.FindChild("tapToContinue");
                    if (taptoContTrans != null)
                    {
                        m_tapToContinueText = taptoContTrans.GetComponent<TextMeshPro>();
                        UtilityLib.ChangeText(m_tapToContinueText, Translator.Translate(Translator.WordType.SCHOOLFEST6));
                        m_tmpList.Add(m_tapToContinueText);
                    }

                    Transform titleTrans = m_instructionsRoot.FindChild("title");
                    if (titleTrans != null)
                    {
                        m_gameTitleText = titleTrans.GetComponent<TextMeshPro>();
                        m_tmpList.Add(m_gameTitleText);
                    }
                }
            }

            // Menu
            m_tugOfWarObj = m_rootObj.transform.FindChild("MIDDLE_CENTER/buttons/tug");
            // Each menu button starts its game directly, and the starter hides all three buttons.
            UILib.AddDefaultButton(m_tugOfWarObj, _OnPressTugOfWar);

            m_pyramidObj = m_rootObj.transform.FindChild("MIDDLE_CENTER/buttons/pyramid");
            UILib.AddDefaultButton(m_pyramidObj, _OnPressPyramid);

            m_runningObj = m_rootObj.transform.FindChild("MIDDLE_CENTER/buttons/running");
            UILib.AddDefaultButton(m_runningObj, _OnPressRunning);

            // Back button
            m_backButton = UILib.AddDefaultButton(m_rootObj.transform.FindChild("UPPER_LEFT/back button"), _OnPressBack);

            // Senpai Selection
            m_senpaiSelectionBtn1 = UILib.AddDefaultButton(m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/base/1"), () => { _OnSenpaiSelectionPress(0); });
            // Button k (child name k) calls _OnSenpaiSelectionPress with k - 1, its position on
            // the page; the list order must match because the press handler and
            // _SetSenpaiSelectionFaces index into it.
            m_senpaiSelectionBtnList.Add(m_senpaiSelectionBtn1);
                                
            m_senpaiSelectionBtn2 = UILib.AddDefaultButton(m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/base/2"), () => { _OnSenpaiSelectionPress(1); });
            m_senpaiSelectionBtnList.Add(m_senpaiSelectionBtn2);
                                
            m_senpaiSelectionBtn3 = UILib.AddDefaultButton(m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/base/3"), () => { _OnSenpaiSelectionPress(2); });
            m_senpaiSelectionBtnList.Add(m_senpaiSelectionBtn3);
                                
            m_senpaiSelectionBtn4 = UILib.AddDefaultButton(m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/base/4"), () => { _OnSenpaiSelectionPress(3); });
            m_senpaiSelectionBtnList.Add(m_senpaiSelectionBtn4);
                                
            m_senpaiSelectionBtn5 = UILib.AddDefaultButton(m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/base/5"), () => { _OnSenpaiSelectionPress(4); });
            m_senpaiSelectionBtnList.Add(m_senpaiSelectionBtn5);
                                
            m_senpaiSelectionBtn6 = UILib.AddDefaultButton(m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/base/6"), () => { _OnSenpaiSelectionPress(5); });
            m_senpaiSelectionBtnList.Add(m_senpaiSelectionBtn6);
                                
            m_senpaiSelectionBtn7 = UILib.AddDefaultButton(m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/base/7"), () => { _OnSenpaiSelectionPress(6); });
            m_senpaiSelectionBtnList.Add(m_senpaiSelectionBtn7);
                                
            m_senpaiSelectionBtn8 = UILib.AddDefaultButton(m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/base/8"), () => { _OnSenpaiSelectionPress(7); });
            m_senpaiSelectionBtnList.Add(m_senpaiSelectionBtn8);
                                
            m_senpaiSelectionBtn9 = UILib.AddDefaultButton(m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/base/9"), () => { _OnSenpaiSelectionPress(8); });
            m_senpaiSelectionBtnList.Add(m_senpaiSelectionBtn9);
                                
            m_senpaiSelectionBtn10 = UILib.AddDefaultButton(m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/base/10"), () => { _OnSenpaiSelectionPress(9); });
            m_senpaiSelectionBtnList.Add(m_senpaiSelectionBtn10);
                                
            m_senpaiSelectionBtn11 = UILib.AddDefaultButton(m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/base/11"), () => { _OnSenpaiSelectionPress(10); });
            m_senpaiSelectionBtnList.Add(m_senpaiSelectionBtn11);
                                
            m_senpaiSelectionBtn12 = UILib.AddDefaultButton(m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/base/12"), () => { _OnSenpaiSelectionPress(11); });
            m_senpaiSelectionBtnList.Add(m_senpaiSelectionBtn12);
                                
            m_senpaiSelectionBtn13 = UILib.AddDefaultButton(m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/base/13"), () => { _OnSenpaiSelectionPress(12); });
            m_senpaiSelectionBtnList.Add(m_senpaiSelectionBtn13);
                                
            m_senpaiSelectionBtn14 = UILib.AddDefaultButton(m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/base/14"), () => { _OnSenpaiSelectionPress(13); });
            m_senpaiSelectionBtnList.Add(m_senpaiSelectionBtn14);
                                
            m_senpaiSelectionBtn15 = UILib.AddDefaultButton(m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/base/15"), () => { _OnSenpaiSelectionPress(14); });
            m_senpaiSelectionBtnList.Add(m_senpaiSelectionBtn15);

            for (int i = 0; i < m_senpaiSelectionBtnList.Count; i++)
            {
                // Face buttons have no hover animation; their look comes only from colour and
                // check marks.
                m_senpaiSelectionBtnList[i].SetAnimation(UIButton.HoverAnimTypes.NONE);
            }

            m_senpaiSelectionFinger = m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/finger");

            m_selectionCover = m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/selectionCover");
            // Dark cover shown behind the first-time instructions while nothing is picked.
            UtilityLib.SetLossyScale(m_selectionCover, new Vector3(Screen.width, Screen.height, 1));

            Transform instructions = m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/instructionText");
            if(instructions != null)
            {
                m_selectionInstructions = instructions.GetComponent<TextMeshPro>();
                UtilityLib.ChangeText(m_selectionInstructions, Translator.Translate(Translator.WordType.EXTRA166));
            }

            // Both arrows call the same toggle and only one is shown at a time; the left arrow
            // starts hidden because page 0 comes first.
            m_senpaiSelectionLeft = UILib.AddDefaultButton(m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/base/left"), _OnSenpaiSelectionPage);
            UtilityLib.SafeSetActive(m_senpaiSelectionLeft.transform.gameObject, false);

            m_senpaiSelectionRight = UILib.AddDefaultButton(m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/base/right"), _OnSenpaiSelectionPage);

            // Has to run after the buttons and the finger are found, since it recolours and
            // enables each button and may reparent the finger.
            _SetSenpaiSelectionFaces();

            // Senpai Confirmation
            m_roster1 = m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/roster/1");
            // Roster children 1 to 6 become list indices 0 to 5, matching the order of
            // m_selectedSenpai.
            m_rosterList.Add(m_roster1);
            m_roster2 = m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/roster/2");
            m_rosterList.Add(m_roster2);
            m_roster3 = m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/roster/3");
            m_rosterList.Add(m_roster3);
            m_roster4 = m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/roster/4");
            m_rosterList.Add(m_roster4);
            m_roster5 = m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/roster/5");
            m_rosterList.Add(m_roster5);
            m_roster6 = m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/roster/6");
            m_rosterList.Add(m_roster6);

            // Glows mark empty slots; _OnSenpaiSelectionPress turns a slot's glow off when it
            // fills.
            m_glowList.Add(m_roster1.FindChild("glow").GetComponent<SVGRenderer>());
            m_glowList.Add(m_roster2.FindChild("glow").GetComponent<SVGRenderer>());
            m_glowList.Add(m_roster3.FindChild("glow").GetComponent<SVGRenderer>());
            m_glowList.Add(m_roster4.FindChild("glow").GetComponent<SVGRenderer>());
            m_glowList.Add(m_roster5.FindChild("glow").GetComponent<SVGRenderer>());
            m_glowList.Add(m_roster6.FindChild("glow").GetComponent<SVGRenderer>());

            m_rosterStars = m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/stars");
            m_baseStars = m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/baseStars");
            // Both star groups stay hidden until a pick or the play button shows them.
            UtilityLib.SafeSetActive(m_rosterStars.gameObject, false);
            UtilityLib.SafeSetActive(m_baseStars.gameObject, false);
            // Confirm changes state only at exactly six picks, and _OnSenpaiSelectionPress hides
            // it at any other count.
            m_rosterConfirmBtn = UILib.AddDefaultButton(m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/confirm"), _OnSenpaiSelectionConfirm);
            m_rosterConfirmBtn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress));

            // Character-side objects (base, ribbon) and game-side objects (base2, ribbon2) slide
            // in opposite directions during the 0.25 s panel switch.
            m_senpaiSelectionBase = m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/base").gameObject;
            m_senpaiSelectionRibbon = m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/ribbon").gameObject;
            m_gameSelectionBase = m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/base2").gameObject;
            m_gameSelectionRibbon = m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/ribbon2").gameObject;

            // game selection
            m_lockPage1 = m_gameSelectionBase.transform.FindChild("page1/lock");
            m_lockPage2 = m_gameSelectionBase.transform.FindChild("page2/lock");
            m_lockPage3 = m_gameSelectionBase.transform.FindChild("page3/lock");

            // Counts flags over character indices 0 to 29 with outfit-state slot 3, the same 30
            // characters the two selection pages show.
            for(int i = 0; i < 30; i++)
            {
                if(DataManager.Instance.GetSpecialOutfitState(i, 3) > 0)
                {
                    m_totalFlags++;
                }
            }

            // Each game page's lock hides once its threshold is met; e.g. 14 flags opens page 1
            // (pyramid) while pages 2 and 3 stay locked.
            if(m_totalFlags >= 10)
            {
                UtilityLib.SafeSetActive(m_lockPage1.gameObject, false);
            }

            if (m_totalFlags >= 20)
            {
                UtilityLib.SafeSetActive(m_lockPage2.gameObject, false);
            }

            if (m_totalFlags >= 30)
            {
                UtilityLib.SafeSetActive(m_lockPage3.gameObject, false);
            }

            Transform lpInfo1 = m_lockPage1.transform.FindChild("insRoot/text");
            if(lpInfo1 != null)
            {
                TextMeshPro text = lpInfo1.GetComponent<TextMeshPro>();
                // Each lock's message gets its own threshold in place of (number): 10, 20 and 30.
                UtilityLib.ChangeText(text, Translator.Translate(Translator.WordType.EXTRA170).Replace("(number)", "10"));
                m_tmpList.Add(text);
            }

            Transform lpInfo2 = m_lockPage2.transform.FindChild("insRoot/text");
            if (lpInfo1 != null)
            {
                TextMeshPro text = lpInfo2.GetComponent<TextMeshPro>();
                UtilityLib.ChangeText(text, Translator.Translate(Translator.WordType.EXTRA170).Replace("(number)", "20"));
                m_tmpList.Add(text);
            }

            Transform lpInfo3 = m_lockPage3.transform.FindChild("insRoot/text");
            if (lpInfo1 != null)
            {
                TextMeshPro text = lpInfo3.GetComponent<TextMeshPro>();
                UtilityLib.ChangeText(text, Translator.Translate(Translator.WordType.EXTRA170).Replace("(number)", "30"));
                m_tmpList.Add(text);
            }

            Transform lpFlags1 = m_lockPage1.transform.FindChild("insRoot/flagCount/text");
            if (lpInfo1 != null)
            {
                TextMeshPro text = lpFlags1.GetComponent<TextMeshPro>();
                // Lock counters read collected / needed, e.g. 14/20.
                UtilityLib.ChangeText(text, m_totalFlags + "/10");
                m_tmpList.Add(text);
            }

            Transform lpFlags2 = m_lockPage2.transform.FindChild("insRoot/flagCount/text");
            if (lpInfo1 != null)
            {
                TextMeshPro text = lpFlags2.GetComponent<TextMeshPro>();
                UtilityLib.ChangeText(text, m_totalFlags + "/20");
                m_tmpList.Add(text);
            }

            Transform lpFlags3 = m_lockPage3.transform.FindChild("insRoot/flagCount/text");
            if (lpInfo1 != null)
            {
                TextMeshPro text = lpFlags3.GetComponent<TextMeshPro>();
                UtilityLib.ChangeText(text, m_totalFlags + "/30");
                m_tmpList.Add(text);
            }

            Transform senpaiPyramid = m_gameSelectionBase.transform.FindChild("page1/text");
            if(senpaiPyramid != null)
            {
                m_senpaiPyraLabel = senpaiPyramid.GetComponent<TextMeshPro>();
                // Page titles: page1 pyramid, page2 running, page3 tug of war, matching
                // m_gameSelectionPage 0, 1 and 2.
                UtilityLib.ChangeText(m_senpaiPyraLabel, Translator.Translate(Translator.WordType.EXTRA159));
                m_tmpList.Add(m_senpaiPyraLabel);
            }

            Transform senpaiDash = m_gameSelectionBase.transform.FindChild("page2/text");
            if (senpaiDash != null)
            {
                m_senpaiDashLabel = senpaiDash.GetComponent<TextMeshPro>();
                UtilityLib.ChangeText(m_senpaiDashLabel, Translator.Translate(Translator.WordType.EXTRA157));
                m_tmpList.Add(m_senpaiDashLabel);
            }

            Transform senpaiTug = m_gameSelectionBase.transform.FindChild("page3/text");
            if (senpaiTug != null)
            {
                m_senpaiTugLabel = senpaiTug.GetComponent<TextMeshPro>();
                UtilityLib.ChangeText(m_senpaiTugLabel, Translator.Translate(Translator.WordType.EXTRA158));
                m_tmpList.Add(m_senpaiTugLabel);
            }

            // Change goes back to character picking; play starts the star burst that leads into
            // the game on the current page.
            m_changeTeamButton = UILib.AddDefaultButton(m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/change"), _OnGameSelectionChange);
            m_changeTeamButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));

            m_playButton = UILib.AddDefaultButton(m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/play"), _OnGameSelectionPlay);
            m_playButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress));

            if(m_playButton.transform != null)
            {
                // The renderer is kept so the play button can be dimmed or restored when pages
                // change.
                m_playButtonRend = m_playButton.transform.GetComponent<SVGRenderer>();
            }
            
            if(m_lockPage1.gameObject.activeSelf == true)
            {
                // Play starts disabled and dimmed to half grey while the first page's lock is
                // showing; the locked label is also applied where m_playText is looked up further
                // down.
                m_playButton.IsEnabled = false;
                UtilityLib.ChangeText(m_playText, Translator.Translate(Translator.WordType.COLLECTION1));
                m_playButtonRend.color = new Color(0.5f, 0.5f, 0.5f, 1);
            }

            // Game page arrows: left hidden on page 0, right shown; _OnGameSelectionLeft and
            // _OnGameSelectionRight swap them at the ends.
            m_gameSelectionLeft = UILib.AddDefaultButton(m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/base2/left"), _OnGameSelectionLeft);
            UtilityLib.SafeSetActive(m_gameSelectionLeft.transform.gameObject, false);

            m_gameSelectionRight = UILib.AddDefaultButton(m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/base2/right"), _OnGameSelectionRight);
            UtilityLib.SafeSetActive(m_gameSelectionRight.transform.gameObject, true);

            // Resets the page here because the page objects and arrows start in their page-0
            // state.
            m_gameSelectionPage = 0;

            // Pyramid
            m_pyramidRoot = m_rootObj.transform.FindChild("PyramidGame");

            // Slot children br, bm, bl, ml, mr and t are the six places a model can be dropped.
            m_bottomRight = m_pyramidRoot.transform.FindChild("MIDDLE_CENTER/pyramid/br");
            m_bottomMiddle = m_pyramidRoot.transform.FindChild("MIDDLE_CENTER/pyramid/bm");
            m_bottomLeft = m_pyramidRoot.transform.FindChild("MIDDLE_CENTER/pyramid/bl");
            m_middleLeft = m_pyramidRoot.transform.FindChild("MIDDLE_CENTER/pyramid/ml");
            m_middleRight = m_pyramidRoot.transform.FindChild("MIDDLE_CENTER/pyramid/mr");
            m_pyramidStars = m_pyramidRoot.transform.FindChild("MIDDLE_CENTER/stars");
            m_pyramidFinger = m_pyramidRoot.transform.FindChild("MIDDLE_CENTER/finger");
            m_pyramidFingerGuide = m_pyramidFinger.FindChild("guide").gameObject;
            m_pyramidLogo = m_pyramidRoot.transform.FindChild("MIDDLE_CENTER/logo").gameObject;

            m_top = m_pyramidRoot.transform.FindChild("MIDDLE_CENTER/pyramid/t");

            m_pyramidMenuObj = m_pyramidRoot.transform.FindChild("MIDDLE_CENTER/buttons/menu");
            // These buttons start disabled.
            m_pyramidMenu = UILib.AddDefaultButton(m_pyramidMenuObj, _OnPressBack);
            m_pyramidMenu.IsEnabled = false;
            m_pyramidResetObj = m_pyramidRoot.transform.FindChild("MIDDLE_CENTER/buttons/reset");
            m_pyramidReset = UILib.AddDefaultButton(m_pyramidResetObj, _OnPressPyramid);
            m_pyramidReset.IsEnabled = false;
            m_pyramidScreenshotObj = m_pyramidRoot.transform.FindChild("MIDDLE_CENTER/buttons/screenshot");
            m_pyramidScreenshot = UILib.AddDefaultButton(m_pyramidScreenshotObj, _OnScreenShotButtonPress);
            m_pyramidScreenshot.IsEnabled = false;

            // Dragging starts from HoverOverDeleg, which picks up the button's model as soon as
            // the pointer is over it.
            m_senpaiBtn1 = UILib.AddDefaultButton(m_pyramidRoot.transform.FindChild("MIDDLE_CENTER/start/0"), _OnPressSenpai1);
            m_senpaiBtn1.HoverOverDeleg = _OnOverSenpai1;

            m_senpaiBtn2 = UILib.AddDefaultButton(m_pyramidRoot.transform.FindChild("MIDDLE_CENTER/start/1"), _OnPressSenpai2);
            m_senpaiBtn2.HoverOverDeleg = _OnOverSenpai2;

            m_senpaiBtn3 = UILib.AddDefaultButton(m_pyramidRoot.transform.FindChild("MIDDLE_CENTER/start/2"), _OnPressSenpai3);
            m_senpaiBtn3.HoverOverDeleg = _OnOverSenpai3;

            m_senpaiBtn4 = UILib.AddDefaultButton(m_pyramidRoot.transform.FindChild("MIDDLE_CENTER/start/3"), _OnPressSenpai4);
            m_senpaiBtn4.HoverOverDeleg = _OnOverSenpai4;

            m_senpaiBtn5 = UILib.AddDefaultButton(m_pyramidRoot.transform.FindChild("MIDDLE_CENTER/start/4"), _OnPressSenpai5);
            m_senpaiBtn5.HoverOverDeleg = _OnOverSenpai5;

            m_senpaiBtn6 = UILib.AddDefaultButton(m_pyramidRoot.transform.FindChild("MIDDLE_CENTER/start/5"), _OnPressSenpai6);
            m_senpaiBtn6.HoverOverDeleg = _OnOverSenpai6;

            m_pyramidGuide = m_pyramidRoot.transform.FindChild("MIDDLE_CENTER/pyramidGuide");
            for (int i = 0; i < m_pyramidGuide.childCount; i++)
            {
                // Every child of the guide counts as a silhouette.
                m_silhouetteList.Add(m_pyramidGuide.GetChild(i).GetComponent<SVGRenderer>());
            }

            // Running
            m_runningRoot = m_rootObj.transform.FindChild("RunningGame");

            // Running pieces: the inner bar grows with progress, the head marker slides along it,
            // and the cafe background scrolls.
            m_runningBar = m_runningRoot.transform.FindChild("MIDDLE_CENTER/inner");
            m_head = m_runningRoot.transform.FindChild("MIDDLE_CENTER/head");
            m_headRenderer = m_head.GetComponent<SVGRenderer>();
            m_runningFinger = m_runningRoot.transform.FindChild("MIDDLE_CENTER/finger");

            m_runningResetObj = m_runningRoot.transform.FindChild("MIDDLE_CENTER/buttons/reset");
            m_runningReset = UILib.AddDefaultButton(m_runningResetObj, _OnPressRunning);
            m_runningReset.IsEnabled = false;
            m_runningMenuObj = m_runningRoot.transform.FindChild("MIDDLE_CENTER/buttons/menu");
            m_runningMenu = UILib.AddDefaultButton(m_runningMenuObj, _OnPressBack);
            m_runningMenu.IsEnabled = false;
            m_runningScreenshotObj = m_runningRoot.transform.FindChild("MIDDLE_CENTER/buttons/screenshot");
            m_runningScreenshot = UILib.AddDefaultButton(m_runningScreenshotObj, _OnScreenShotButtonPress);
            m_runningScreenshot.IsEnabled = false;

            m_runningBG = m_runningRoot.transform.FindChild("classroom/counter/cafe");
            m_finishLine = m_runningRoot.transform.FindChild("MIDDLE_CENTER/finishLine");
            m_runningStars = m_runningRoot.transform.FindChild("MIDDLE_CENTER/stars");
            m_runningLogo = m_runningRoot.transform.FindChild("MIDDLE_CENTER/logo").gameObject;

            m_runningRunLeftObj = m_runningRoot.transform.FindChild("MIDDLE_CENTER/buttons/left");
            m_runningRunLeftCover = m_runningRunLeftObj.transform.FindChild("left").gameObject;
            UtilityLib.SafeSetActive(m_runningRunLeftCover, false);
            // The finger starts over the left button, which has to be pressed first because the
            // right cover starts on.
            m_runningFinger.position = m_runningRunLeftObj.position;
            m_runningRunLeft = UILib.AddDefaultButton(m_runningRunLeftObj, _OnPressRunLeft);
            m_runningRunLeft.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.Button_Left));
            m_runningRunLeft.IsEnabled = true;

            m_runningRunRightObj = m_runningRoot.transform.FindChild("MIDDLE_CENTER/buttons/right");
            m_runningRunRightCover = m_runningRunRightObj.transform.FindChild("right").gameObject;
            // With the right side covered only a left press counts first.
            UtilityLib.SafeSetActive(m_runningRunRightCover, true);
            m_runningRunRight = UILib.AddDefaultButton(m_runningRunRightObj, _OnPressRunRight);
            m_runningRunRight.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.Button_Right));
            m_runningRunRight.IsEnabled = true;

            // Tug of War
            m_tugOfWarRoot = m_rootObj.transform.FindChild("TugOfWarGame");

            // Tug of war pieces: the inner bar, the finger that demonstrates the swipe, and the
            // end buttons below.
            m_tugOfWarBar = m_tugOfWarRoot.transform.FindChild("MIDDLE_CENTER/inner");
            m_tugOfWarFinger = m_tugOfWarRoot.transform.FindChild("MIDDLE_CENTER/finger");

            m_tugOfWarResetObj = m_tugOfWarRoot.transform.FindChild("MIDDLE_CENTER/buttons/reset");
            m_tugOfWarReset = UILib.AddDefaultButton(m_tugOfWarResetObj, _OnPressTugOfWar);
            m_tugOfWarReset.IsEnabled = false;
            m_tugOfWarMenuObj = m_tugOfWarRoot.transform.FindChild("MIDDLE_CENTER/buttons/menu");
            m_tugOfWarMenu = UILib.AddDefaultButton(m_tugOfWarMenuObj, _OnPressBack);
            m_tugOfWarMenu.IsEnabled = false;
            m_tugOfWarScreenshotObj = m_tugOfWarRoot.transform.FindChild("MIDDLE_CENTER/buttons/screenshot");
            m_tugOfWarScreenshot = UILib.AddDefaultButton(m_tugOfWarScreenshotObj, _OnScreenShotButtonPress);
            m_tugOfWarScreenshot.IsEnabled = false;

            m_tugOfWarRope = m_tugOfWarRoot.transform.FindChild("MIDDLE_CENTER/rope");
            m_tugOfWarRopeToPull = m_tugOfWarRoot.transform.FindChild("MIDDLE_CENTER/ropeToPull");
            m_tugOfWarStars = m_tugOfWarRoot.transform.FindChild("MIDDLE_CENTER/stars");
            m_tugOfWarLogo = m_tugOfWarRoot.transform.FindChild("MIDDLE_CENTER/logo").gameObject;

            // The highlight itself and each of its direct children make up the list; all start
            // fully transparent and light up during a pull.
            m_tugOfWarHighlightRenderer.Add(m_tugOfWarRopeToPull.transform.FindChild("ropeHighlight").GetComponent<SVGRenderer>());

            Transform highlighters = m_tugOfWarRopeToPull.transform.FindChild("ropeHighlight");

            foreach(Transform child in highlighters)
            {
                m_tugOfWarHighlightRenderer.Add(child.GetComponent<SVGRenderer>());
            }

            for (int i = 0; i < m_tugOfWarHighlightRenderer.Count; i++)
            {
                Color temp = m_tugOfWarHighlightRenderer[i].color;
                temp.a = 0;
                m_tugOfWarHighlightRenderer[i].color = temp;
            }

            // Popup object
            Transform popup = m_rootObj.transform.FindChild("Popup");

            if (popup != null)
            {
                UtilityLib.SetLossyScale(popup.FindChild("bg"), new Vector3(Screen.width, Screen.height, 1));

                m_popupObj = popup.gameObject;
                // The popup root stays hidden until PicturePopupScene shows it.
                m_popupObj.SetActive(false);
            }

            // Get Texts
            m_flagsGivenText = m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/ribbon/flagCountBoard/flagCountLabel").GetComponent<TextMeshPro>();
            // The child path must exist; the null check covers only a missing TextMeshPro
            // component.
            if(m_flagsGivenText != null)
            {
                m_tmpList.Add(m_flagsGivenText);
                m_flagsGivenText.text = Translator.Translate(Translator.WordType.EXTRA151);
            }
            

            m_flagCountText = m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/ribbon/flagCountBoard/flagCountText").GetComponent<TextMeshPro>();
            if (m_flagCountText != null)
            {
                m_tmpList.Add(m_flagCountText);
                // Shown as collected out of 30, e.g. 14/30.
                UtilityLib.ChangeText(m_flagCountText, (m_totalFlags) + "/30");
            }

            // color board
            Transform sportDoneRef = m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/ribbon/flagCountBoard/doneRef");
            if (sportDoneRef != null)
            {
                SVGRenderer sRend = sportDoneRef.GetComponent<SVGRenderer>();
                if (sRend != null)
                {
                    m_doneColorAsset = sRend.vectorGraphics;
                }
            }

            Transform cRendTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/ribbon/flagCountBoard/countColor");
            if (cRendTrans != null)
            {
                m_countRend = cRendTrans.GetComponent<SVGRenderer>();
                if(m_countRend != null)
                {
                    // The board switches to the done graphic only at exactly 30, the highest count
                    // the loop can reach.
                    if(m_totalFlags == 30)
                    {
                        m_countRend.vectorGraphics = m_doneColorAsset;
                    }
                }
            }

            Transform infoButton = m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/header/infoButton");
            if(infoButton != null)
            {
                // Opens a two-page GENERIC_TWO popup: both headers use the same translation, and
                // each body is a bold coloured heading, a description and the days-left line with
                // the number in red.
                UILib.AddDefaultButton(infoButton, delegate()
                {
                    string[] howTexts = new string[2];
                    howTexts[0] = Translator.Translate(Translator.WordType.EXTRA150);
                    howTexts[1] = Translator.Translate(Translator.WordType.EXTRA150);

                    string[] infoTexts = new string[2];
                    infoTexts[0] = "<b><#378678>" + Translator.Translate(Translator.WordType.EXTRA172)
                        + "</color></b>\n\n " + Translator.Translate(Translator.WordType.EXTRA173) + "\n\n "
                        + Translator.Translate(Translator.WordType.EXTRA41).Replace("(number)", "<color=red>" + GameParam.DaysLeftSportsFest.ToString() + " </color>");
                    infoTexts[1] = "<b><#378678>" + Translator.Translate(Translator.WordType.EXTRA174)
                        + "</color></b>\n\n" + Translator.Translate(Translator.WordType.EXTRA175) + "\n\n "
                        + Translator.Translate(Translator.WordType.EXTRA41).Replace("(number)", "<color=red>" + GameParam.DaysLeftSportsFest.ToString() + " </color>");

                    SVGAssetID[] assets = new SVGAssetID[] { SVGAssetID.PopUpLeftSports, SVGAssetID.PopUpLogoSports, SVGAssetID.PopUpRightSports };
                    SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_TWO, howTexts, infoTexts, null, assets);
                });
            }

            // Mini game selection
            m_mySportsTeam = m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/header/text").GetComponent<TextMeshPro>();
            // Header, ribbon and button labels below each take a fixed translation and are added
            // to m_tmpList.
            if(m_mySportsTeam != null)
            {
                m_tmpList.Add(m_mySportsTeam);
                m_mySportsTeam.text = Translator.Translate(Translator.WordType.EXTRA152);
            }

            // can be for changing teams
            m_sportsTeamSelection = m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/ribbon/text").GetComponent<TextMeshPro>();
            if(m_sportsTeamSelection != null)
            {
                m_tmpList.Add(m_sportsTeamSelection);
                m_sportsTeamSelection.text = Translator.Translate(Translator.WordType.EXTRA142);
            }

            m_confirmText = m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/confirm/text").GetComponent<TextMeshPro>();
            if(m_confirmText != null)
            {
                m_tmpList.Add(m_confirmText);
                m_confirmText.text = Translator.Translate(Translator.WordType.EXTRA149);
            }

            m_playAgainText = m_rootObj.transform.FindChild("Popup/LOWER_RIGHT/delete button/text").GetComponent<TextMeshPro>();
            if (m_playAgainText != null)
            {
                m_tmpList.Add(m_playAgainText);
                m_playAgainText.text = Translator.Translate(Translator.WordType.EXTRA146);
                // The popup's delete button has a nested second label, set to the same text as in
                // PicturePopupScene.
                TextMeshPro delText = m_rootObj.transform.FindChild("Popup/LOWER_RIGHT/delete button/text/text").GetComponent<TextMeshPro>();
                m_tmpList.Add(delText);
                delText.text = Translator.Translate(Translator.WordType.EXTRA146);
            }

            m_gameSelectText = m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/ribbon2/text").GetComponent<TextMeshPro>();
            if (m_gameSelectText != null)
            {
                m_tmpList.Add(m_gameSelectText);
                m_gameSelectText.text = Translator.Translate(Translator.WordType.EXTRA149);
            }

            m_playText = m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/play/text").GetComponent<TextMeshPro>();
            if (m_playText != null)
            {
                m_tmpList.Add(m_playText);
                m_playText.text = Translator.Translate(Translator.WordType.EXTRA153);
                // On a locked first page the play label shows the locked text instead.
                if (m_lockPage1.gameObject.activeSelf == true)
                {
                    UtilityLib.ChangeText(m_playText, Translator.Translate(Translator.WordType.COLLECTION1));
                }
            }

            m_changeTeamText = m_rootObj.transform.FindChild("MIDDLE_CENTER/selection/change/text").GetComponent<TextMeshPro>();
            if (m_changeTeamText != null)
            {
                m_tmpList.Add(m_changeTeamText);
                m_changeTeamText.text = Translator.Translate(Translator.WordType.EXTRA154);
            }

            // The entry state is set only when the prefab loaded; otherwise the static m_state
            // keeps its previous value.
            m_state = State.SENPAI_SELECTION;
            UtilityLib.SafeSetActive(m_eventCountTrans, true);
        }

        // Set outside the load check, so Instance is assigned even when the prefab is missing.
        m_instance = this;

        if (GameScene.Instance != null)
        {
            // The main game root is hidden while this scene runs and shown again in _DisposeScene.
            GameScene.Instance.Root.SetActive(false);
        }

        // start fade out
        if (TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE)
        {
            // Fades in from black only when no transition came before this scene.
            TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
        }
    }

    protected override void _UpdateScene(float dt)
    {
        // The LOCK states have no case, so they do nothing per frame; leaving them takes a button
        // or the popup.
        switch(m_state)
        {
            // prize lock screen, while prize is shown
            case State.PRIZE_LOCK:

                // check if tap
                if(TapHandler.TouchCount > 0)
                {
                    // Any touch at all ends the prize screen on that frame.
                    _EndShowPrize();
                }

                break;
            // Case where player is selecting from senpai
            case State.SENPAI_SELECTION:

                // Direction 0 counts down to 0, then direction 1 counts back up to 1, giving a
                // triangle wave of about two seconds.
                if (m_glowDirection == 0)
                {
                    m_glowTimer -= dt;

                    if (m_glowTimer <= 0)
                    {
                        m_glowDirection = 1;
                    }
                }
                else
                {
                    m_glowTimer += dt;

                    if (m_glowTimer >= 1f)
                    {
                        m_glowDirection = 0;
                    }
                }

                for (int i = 0; i < m_glowList.Count; i++)
                {
                    Color temp = m_glowList[i].color;
                    // Lerp(0, 1, t) is t clamped to 0..1, so alpha follows the timer, and the
                    // clamp absorbs a one-frame overshoot below 0 or above 1.
                    temp.a = Mathf.Lerp(0, 1, m_glowTimer / 1f);
                    m_glowList[i].color = temp;
                }

                // While nothing is picked, the finger flicker, dark cover and instructions start
                // once; the null checks stop a new flicker from being made every frame, and the
                // first pick deletes it.
                if (m_selectedSenpai != null && m_selectedSenpai.Count <= 0)
                {
                    if (m_fingerRend == null || m_fingerFlicker == null)
                    {
                        m_fingerRend = m_senpaiSelectionFinger.GetComponent<SVGRenderer>();
                        m_fingerFlicker = AnimationLib.FlickerColorAlpha(m_fingerRend, 2, float.MaxValue);
                        UtilityLib.SafeSetActive(m_selectionCover, true);
                        UtilityLib.SafeSetActive(m_selectionInstructions.transform, true);
                    }
                }

                // Slide back to character selection, run while the character base is left of 0:
                // both panels move right together over 0.25 s; e.g. at 0.125 s the character base
                // is at Lerp(-850, 10, 0.5) = -420 and the game base at 425.
                if (m_senpaiSelectionBase.transform.localPosition.x < 0)
                {
                    m_selectionTransition += dt;
                    float transDist = 850;
                    // Lerping toward 10 instead of 0 lets x reach 0 or more, which ends the slide
                    // at the x < 0 test.
                    m_senpaiSelectionBase.transform.localPosition = new Vector3(Mathf.Lerp(-transDist, 10, m_selectionTransition / 0.25f), m_senpaiSelectionBase.transform.localPosition.y, 0);
                    m_senpaiSelectionRibbon.transform.localPosition = new Vector3(Mathf.Lerp(-transDist, 10, m_selectionTransition / 0.25f), m_senpaiSelectionRibbon.transform.localPosition.y, 0);
                    m_rosterConfirmBtn.transform.localPosition = new Vector3(Mathf.Lerp(-transDist, 10, m_selectionTransition / 0.25f), m_rosterConfirmBtn.transform.localPosition.y, 0);
                    m_gameSelectionBase.transform.localPosition = new Vector3(Mathf.Lerp(0, transDist, m_selectionTransition / 0.25f), m_gameSelectionBase.transform.localPosition.y, 0);
                    m_gameSelectionRibbon.transform.localPosition = new Vector3(Mathf.Lerp(0, transDist, m_selectionTransition / 0.25f), m_gameSelectionRibbon.transform.localPosition.y, 0);
                    m_changeTeamButton.transform.localPosition = new Vector3(Mathf.Lerp(0, transDist, m_selectionTransition / 0.25f) - 200, m_changeTeamButton.transform.localPosition.y, 0);
                    m_playButton.transform.localPosition = new Vector3(Mathf.Lerp(0, transDist, m_selectionTransition / 0.25f) + 200, m_playButton.transform.localPosition.y, 0);

                    // At 0.25 s or later everything snaps to its final place, and the timer resets
                    // for the next switch.
                    if (m_selectionTransition >= 0.25f)
                    {
                        m_senpaiSelectionBase.transform.localPosition = new Vector3(0, m_senpaiSelectionBase.transform.localPosition.y, 0);
                        m_senpaiSelectionRibbon.transform.localPosition = new Vector3(0, m_senpaiSelectionRibbon.transform.localPosition.y, 0);
                        m_rosterConfirmBtn.transform.localPosition = new Vector3(0, m_rosterConfirmBtn.transform.localPosition.y, 0);
                        m_gameSelectionBase.transform.localPosition = new Vector3(850, m_gameSelectionBase.transform.localPosition.y, 0);
                        m_gameSelectionRibbon.transform.localPosition = new Vector3(850, m_gameSelectionRibbon.transform.localPosition.y, 0);
                        m_changeTeamButton.transform.localPosition = new Vector3(transDist - 200, m_changeTeamButton.transform.localPosition.y, 0);
                        m_playButton.transform.localPosition = new Vector3(transDist + 200, m_playButton.transform.localPosition.y, 0);

                        m_selectionTransition = 0;
                    }
                }

                // Roster stars grow from 0.5 to 1 over 0.5 s, then hide and return to 0.5 scale
                // for the next pick.
                if (m_rosterStars.gameObject.activeSelf == true)
                {
                    if (m_rosterStarsTime < 0.5f)
                    {
                        m_rosterStarsTime += dt;
                        m_rosterStars.localScale = Vector3.Lerp(new Vector3(0.5f, 0.5f, 1), new Vector3(1, 1, 1), m_rosterStarsTime / 0.5f);
                    }
                    else
                    {
                        m_rosterStarsTime = 0;
                        UtilityLib.SafeSetActive(m_rosterStars.gameObject, false);
                        m_rosterStars.localScale = new Vector3(0.5f, 0.5f, 1);
                    }
                }
                break;
            case State.MENU:

                // Slide to the game panel, run while the game base is right of 0: the mirror of
                // the selection slide, e.g. at 0.125 s the game base is at Lerp(850, 10, 0.5) =
                // 430 and the character base at -425.
                if (m_gameSelectionBase.transform.localPosition.x > 0)
                {
                    m_selectionTransition += dt;
                    float transDist = 850;
                    m_senpaiSelectionBase.transform.localPosition = new Vector3(Mathf.Lerp(0, -transDist, m_selectionTransition / 0.25f), m_senpaiSelectionBase.transform.localPosition.y, 0);
                    m_senpaiSelectionRibbon.transform.localPosition = new Vector3(Mathf.Lerp(0, -transDist, m_selectionTransition / 0.25f), m_senpaiSelectionRibbon.transform.localPosition.y, 0);
                    m_rosterConfirmBtn.transform.localPosition = new Vector3(Mathf.Lerp(0, -transDist, m_selectionTransition / 0.25f), m_rosterConfirmBtn.transform.localPosition.y, 0);
                    m_gameSelectionBase.transform.localPosition = new Vector3(Mathf.Lerp(transDist, 10, m_selectionTransition / 0.25f), m_gameSelectionBase.transform.localPosition.y, 0);
                    m_gameSelectionRibbon.transform.localPosition = new Vector3(Mathf.Lerp(transDist, 10, m_selectionTransition / 0.25f), m_gameSelectionRibbon.transform.localPosition.y, 0);
                    m_changeTeamButton.transform.localPosition = new Vector3(Mathf.Lerp(transDist, 10, m_selectionTransition / 0.25f) - 200, m_changeTeamButton.transform.localPosition.y, 0);
                    m_playButton.transform.localPosition = new Vector3(Mathf.Lerp(transDist, 10, m_selectionTransition / 0.25f) + 200, m_playButton.transform.localPosition.y, 0);

                    // At 0.25 s or later the character side snaps to x -850 and the game side to
                    // 0; the buttons sit at -200 and 200.
                    if (m_selectionTransition >= 0.25f)
                    {
                        m_senpaiSelectionBase.transform.localPosition = new Vector3(transDist * -1, m_senpaiSelectionBase.transform.localPosition.y, 0);
                        m_senpaiSelectionRibbon.transform.localPosition = new Vector3(transDist * -1, m_senpaiSelectionRibbon.transform.localPosition.y, 0);
                        m_rosterConfirmBtn.transform.localPosition = new Vector3(transDist * -1, m_rosterConfirmBtn.transform.localPosition.y, 0);
                        m_gameSelectionBase.transform.localPosition = new Vector3(0, m_gameSelectionBase.transform.localPosition.y, 0);
                        m_gameSelectionRibbon.transform.localPosition = new Vector3(0, m_gameSelectionRibbon.transform.localPosition.y, 0);
                        m_changeTeamButton.transform.localPosition = new Vector3(-200, m_changeTeamButton.transform.localPosition.y, 0);
                        m_playButton.transform.localPosition = new Vector3(200, m_playButton.transform.localPosition.y, 0);

                        m_selectionTransition = 0;
                    }
                }

                // Base stars from _OnGameSelectionPlay grow from 1 to 1.5 over 0.5 s; when they
                // finish, the selection UI hides and the game on the current page starts.
                if (m_baseStars.gameObject.activeSelf == true)
                {
                    if (m_baseStarsTime < 0.5f)
                    {
                        m_baseStarsTime += dt;
                        m_baseStars.localScale = Vector3.Lerp(new Vector3(1, 1, 1), new Vector3(1.5f, 1.5f, 1), m_baseStarsTime / 0.5f);
                    }
                    else
                    {
                        m_baseStarsTime = 0;
                        UtilityLib.SafeSetActive(m_baseStars.gameObject, false);
                        m_baseStars.localScale = new Vector3(1, 1, 1);

                        UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("MIDDLE_CENTER/selection").gameObject, false);

                        switch (m_gameSelectionPage)
                        {
                            case 0: _OnPressPyramid(); break;
                            case 1: _OnPressRunning(); break;
                            case 2: _OnPressTugOfWar(); break;
                        }
                    }
                }

                break;
            case State.PYRAMID:

                // The pyramid has no countdown: any touch just hides the instructions, and nothing
                // else updates on that frame.
                if (m_preScreen.gameObject.activeInHierarchy == true)
                {
                    // Check if tapped anywhere in the screen
                    if (TapHandler.TouchCount > 0)
                    {
                        UtilityLib.SafeSetActive(m_preScreen, false);
                    }

                    return;
                }

                if(m_animateSilhouette == true)
                {
                    // Only silhouettes with alpha exactly 1 or 0 get a new two-second fade toward
                    // the other end, so a fade already in progress is not restarted every frame.
                    for (int i = 0; i < m_silhouetteList.Count; i++)
                    {
                        if(m_silhouetteList[i].color.a == 1)
                        {
                            AnimationLib.LerpAlphaColorChange(m_silhouetteList[i], 1, 0, 2, false);
                        }
                        else if(m_silhouetteList[i].color.a == 0)
                        {
                            AnimationLib.LerpAlphaColorChange(m_silhouetteList[i], 0, 1, 2, false);
                        }
                    }
                }
                else if(m_pyramidGuide.gameObject.activeSelf == true)
                {
                    // After the first bottom placement clears m_animateSilhouette, the guide is
                    // hidden once.
                    UtilityLib.SafeSetActive(m_pyramidGuide.gameObject, false);
                }

                // Tutorial runs before input, so a touch this frame resets the finger delay for
                // the next frame.
                _UpdatePyramidTutorial(dt);
                _UpdateInputPyramid(dt);
                break;
            case State.PYRAMID_END:

                // For one second every model plays the celebration and the stars grow from 1 to
                // 1.5.
                if (m_endAnimationTime < 1.0f)
                {
                    m_endAnimationTime += dt;

                    m_senpai1anim.Play("PyramidCelebrate");
                    m_senpai2anim.Play("PyramidCelebrate");
                    m_senpai3anim.Play("PyramidCelebrate");
                    m_senpai4anim.Play("PyramidCelebrate");
                    m_senpai5anim.Play("PyramidCelebrate");
                    m_senpai6anim.Play("PyramidCelebrate");

                    UtilityLib.SafeSetActive(m_pyramidStars, true);
                    m_pyramidStars.transform.localScale = new Vector3(Mathf.Lerp(1, 1.5f, m_endAnimationTime / 1.0f), Mathf.Lerp(1, 1.5f, m_endAnimationTime / 1.0f), 1);
                }

                if (m_endAnimationTime > 1.0f)
                {
                    m_endAnimationTime = 0;
                    
                    // The capture runs before the state change because _OnScreenShotButtonPress
                    // picks the game's objects from m_state, and it stores PYRAMID_END in
                    // m_prevState if a prize is shown.
                    _OnScreenShotButtonPress();
                    m_state = State.PYRAMID_LOCK;
                }

                break;
            case State.RUNNING:

                if (m_preScreen.gameObject.activeInHierarchy == true)
                {
                    // While the instructions are up, the first runner holds its start pose.
                    m_currentRunnerAnimation.Play("RunningStart");

                    // Check if tapped anywhere in the screen
                    if (m_gameTitleText.gameObject.activeInHierarchy == true
                        && TapHandler.TouchCount > 0)
                    {
                        UtilityLib.SafeSetActive(m_gameTitleText.transform, false);
                        UtilityLib.SafeSetActive(m_instructionsText.transform, false);
                        UtilityLib.SafeSetActive(m_tapToContinueText.transform, false);

                        AnimationLib.LerpAlphaColorChange(m_preCoverRend, 0.8f, 0, 0.8f);

                        AnimationBehavior ready1a = AnimationLib.LerpLocalPosGameObject(m_readyTransform.gameObject, Vector3.zero, 0.5f);
                        ready1a.onEnd = delegate
                        {
                            AnimationBehavior ready2a = AnimationLib.LerpLocalPosGameObject(m_readyTransform.gameObject, Vector3.zero, 0.3f);
                            ready2a.onEnd = delegate
                            {
                                AnimationLib.LerpLocalScaleGameObject(m_readyTransform.gameObject, Vector3.zero, 0.2f);

                                AnimationBehavior oneGoa = AnimationLib.LerpLocalScaleGameObject(m_goTransform.gameObject, Vector3.one, 0.4f);
                                oneGoa.onEnd = delegate
                                {
                                    AnimationBehavior secGoa = AnimationLib.LerpLocalScaleGameObject(m_goTransform.gameObject, Vector3.one, 0.4f);
                                    secGoa.onEnd = delegate
                                    {
                                        // Set to false and reset local values
                                        UtilityLib.SafeSetActive(m_preScreen, false);
                                        m_goTransform.localScale = Vector3.zero;
                                        m_readyTransform.localScale = Vector3.one;
                                        m_readyTransform.localPosition = Vector3.right * 626;
                                        m_preCoverRend.color = new Color(0, 0, 0, 0.8f);
                                    };
                                };
                            };
                        };
                    }

                    // The race does not update until the overlay closes.
                    return;
                }

                if (m_sprint > 0)
                {
                    m_sprint -= dt;
                    // Each sprinting frame adds 4 per second, so a full one-second sprint moves
                    // the bar 4 of 90.
                    m_currentBar += 4 * dt;
          
                    // Animate fast
                    m_currentRunnerAnimation.speed = 1.75f;

                    // During the first 0.5 s of a runner's sprinting the start clip plays at speed
                    // 1, and the Running clip at 1.75 after that; the timer advances only while
                    // sprinting.
                    if (m_currentRunnerTimer < 0.5f)
                    {
                        // Play start animation
                        m_currentRunnerAnimation.speed = 1;
                        m_currentRunnerAnimation.Play("RunningStart");
                        m_currentRunnerTimer += dt;
                    }
                    else
                    {
                        m_currentRunnerAnimation.Play("Running");
                    }
                }
                else
                {
                    // Without sprint the runner freezes mid-pose at speed 0 instead of switching
                    // clips.
                    m_currentRunnerAnimation.speed = 0;
                }

                // Need to transition between characters
                if (m_currentBar > (m_maxBar / 6) * 5)
                {
                    // The bar is split into sixths of m_maxBar, one per runner: with 90, a bar of
                    // 50 is above 45 (three sixths) but not 60, so runner 4 takes over from runner
                    // 3 through _TransitionRunner(3). These fields are set again every frame; once
                    // a hand-off is done the previous runner is at x 600 and further calls do
                    // nothing.
                    m_senpaiNext = m_senpai6.parent;
                    m_senpaiPrev = m_senpai5.parent;
                    _TransitionRunner(5, dt);
                }
                else if (m_currentBar > (m_maxBar / 6) * 4)
                {
                    m_senpaiNext = m_senpai5.parent;
                    m_senpaiPrev = m_senpai4.parent;
                    _TransitionRunner(4, dt);
                }
                else if (m_currentBar > (m_maxBar / 6) * 3)
                {
                    m_senpaiNext = m_senpai4.parent;
                    m_senpaiPrev = m_senpai3.parent;
                    _TransitionRunner(3, dt);
                }
                else if (m_currentBar > (m_maxBar / 6) * 2)
                {
                    m_senpaiNext = m_senpai3.parent;
                    m_senpaiPrev = m_senpai2.parent;
                    _TransitionRunner(2, dt);
                }
                else if (m_currentBar > (m_maxBar / 6) * 1)
                {
                    m_senpaiNext = m_senpai2.parent;
                    m_senpaiPrev = m_senpai1.parent;
                    _TransitionRunner(1, dt);
                }

                // Check if excess is there
                if (m_currentBar > m_maxBar)
                {
                    // Clamps overshoot so the visuals stop exactly at the end.
                    m_currentBar = m_maxBar;
                }

                // Move bg to the left
                m_runningBar.transform.localScale = new Vector3(Mathf.Lerp(1, 42, m_currentBar / m_maxBar), 1, 1);
                // All three visuals follow bar / max: at 45 of 90 (0.5) the inner bar's x scale is
                // 21.5, the background x is 0 and the head marker x is 0.
                m_runningBG.transform.localPosition = new Vector3(Mathf.Lerp(80, -80, m_currentBar / m_maxBar), 740, 0);
                m_head.localPosition = new Vector3(Mathf.Lerp(-300, 300, m_currentBar / m_maxBar), 370, 0);

                // Reaching the max ends the race: the stars start fading, the last runner's
                // animator runs again, and both run buttons and covers hide so no more presses
                // arrive.
                if (m_currentBar >= m_maxBar)
                {
                    UtilityLib.SafeSetActive(m_tugOfWarFinger.gameObject, false);
                    m_endAnimationTime = 0;

                    for (int i = 0; i < m_runningStars.childCount; i++)
                    {
                        AnimationLib.LerpAlphaColorChange(m_runningStars.GetChild(i).GetComponent<SpriteRenderer>(), 1, 0, 1);
                    }

                    m_state = State.RUNNING_END;
                    m_senpai6anim.speed = 1;
                    UtilityLib.SafeSetActive(m_runningRunLeftCover, false);
                    UtilityLib.SafeSetActive(m_runningRunRightCover, false);

                    UtilityLib.SafeSetActive(m_runningRunLeftObj.gameObject, false);
                    UtilityLib.SafeSetActive(m_runningRunRightObj.gameObject, false);
                }

                _UpdateRunningTutorial(dt);

                break;
            case State.RUNNING_END:

                // Two-second finish: in the first second the finish line slides from x 620 to 0,
                // and star fades restart every frame once it is within 20 of 0; in the second, the
                // last runner plays its win clip while the stars grow from 0.5 to 1.
                if (m_endAnimationTime < 2.0f)
                {
                    m_endAnimationTime += dt;

                    if (m_endAnimationTime <= 1.0f)
                    {
                        m_finishLine.transform.localPosition = new Vector3(Mathf.Lerp(620, 0, m_endAnimationTime / 1.0f), 125, 0);

                        // Start randomizing stars
                        if (m_finishLine.transform.localPosition.x < 20)
                        {
                            for (int i = 0; i < m_runningStars.childCount; i++)
                            {
                                AnimationLib.LerpAlphaColorChange(m_runningStars.GetChild(i).GetComponent<SpriteRenderer>(), 1, 0, 1);
                            }
                        }
                    }
                    else
                    {
                        m_senpai6anim.Play("RunningWin");
                        UtilityLib.SafeSetActive(m_runningStars.gameObject, true);
                        m_runningStars.localScale = new Vector3(Mathf.Lerp(0.5f, 1, m_endAnimationTime - 1.0f), Mathf.Lerp(0.5f, 1, m_endAnimationTime - 1.0f), 1);
                    }
                }

                if (m_endAnimationTime > 2.0f)
                {
                    // Every runner freezes before the capture, which runs while the state is still
                    // RUNNING_END so the running objects are the ones used.
                    m_endAnimationTime = 0;
                    
                    m_senpai1anim.speed = 0;
                    m_senpai2anim.speed = 0;
                    m_senpai3anim.speed = 0;
                    m_senpai4anim.speed = 0;
                    m_senpai5anim.speed = 0;
                    m_senpai6anim.speed = 0;
                    _OnScreenShotButtonPress();
                    m_state = State.RUNNING_LOCK;
                }

                break;
            case State.TUGOFWAR:

                if (m_preScreen.gameObject.activeInHierarchy == true)
                {
                    // Check if tapped anywhere in the screen
                    if (m_gameTitleText.gameObject.activeInHierarchy == true
                        && TapHandler.TouchCount > 0)
                    {
                        UtilityLib.SafeSetActive(m_gameTitleText.transform, false);
                        UtilityLib.SafeSetActive(m_instructionsText.transform, false);
                        UtilityLib.SafeSetActive(m_tapToContinueText.transform, false);

                        AnimationLib.LerpAlphaColorChange(m_preCoverRend, 0.8f, 0, 0.8f);

                        AnimationBehavior ready1a = AnimationLib.LerpLocalPosGameObject(m_readyTransform.gameObject, Vector3.zero, 0.5f);
                        ready1a.onEnd = delegate
                        {
                            AnimationBehavior ready2a = AnimationLib.LerpLocalPosGameObject(m_readyTransform.gameObject, Vector3.zero, 0.3f);
                            ready2a.onEnd = delegate
                            {
                                AnimationLib.LerpLocalScaleGameObject(m_readyTransform.gameObject, Vector3.zero, 0.2f);

                                AnimationBehavior oneGoa = AnimationLib.LerpLocalScaleGameObject(m_goTransform.gameObject, Vector3.one, 0.4f);
                                oneGoa.onEnd = delegate
                                {
                                    AnimationBehavior secGoa = AnimationLib.LerpLocalScaleGameObject(m_goTransform.gameObject, Vector3.one, 0.4f);
                                    secGoa.onEnd = delegate
                                    {
                                        // Set to false and reset local values
                                        UtilityLib.SafeSetActive(m_preScreen, false);
                                        m_goTransform.localScale = Vector3.zero;
                                        m_readyTransform.localScale = Vector3.one;
                                        m_readyTransform.localPosition = Vector3.right * 626;
                                        m_preCoverRend.color = new Color(0, 0, 0, 0.8f);
                                    };
                                };
                            };
                        };
                    }

                    return;
                }

                // With no pull in progress, a one-second grace runs before the bar slips toward 0
                // at 2 per second; from the starting 10, an idle player loses after the grace plus
                // 5 s.
                if (m_ropeAcceleration <= 0)
                {
                    if (m_ropeLock < 1)
                    {
                        m_ropeLock += dt;
                    }
                    else
                    {
                        m_currentBar -= 2 * dt;
                    }
                }

                // Shakes the rope between y -420 and -380 (amplitude 20 times m_ropeModifier),
                // flipping every m_ropeShakeRate seconds; during a pull the modifier is 0.1,
                // narrowing the shake to plus or minus 2.
                if (m_ropeDirection == 0)
                {
                    if (m_ropeTimer < m_ropeShakeRate)
                    {
                        m_ropeTimer += dt;
                        float ropeMove = Mathf.Lerp(-400 - 20 * m_ropeModifier, -400 + 20 * m_ropeModifier, m_ropeTimer / m_ropeShakeRate);
                        m_tugOfWarRopeToPull.localPosition = new Vector3(m_tugOfWarRopeToPull.localPosition.x, ropeMove, m_tugOfWarRopeToPull.localPosition.z);
                    }
                    else
                    {
                        m_ropeDirection = 1;
                        m_ropeTimer = 0;
                    }
                }
                else
                {
                    if (m_ropeTimer < m_ropeShakeRate)
                    {
                        m_ropeTimer += dt;
                        float ropeMove = Mathf.Lerp(-400 + 20 * m_ropeModifier, -400 - 20 * m_ropeModifier, m_ropeTimer / m_ropeShakeRate);
                        m_tugOfWarRopeToPull.localPosition = new Vector3(m_tugOfWarRopeToPull.localPosition.x, ropeMove, m_tugOfWarRopeToPull.localPosition.z);
                    }
                    else
                    {
                        m_ropeDirection = 0;
                        m_ropeTimer = 0;
                    }
                } // End if ropeDirection


                // At rest the idle clip is frozen during the grace period and plays at speed 1
                // once the bar starts slipping.
                if (m_ropeAcceleration <= 0)
                {
                    m_ropeModifier = 1;
                    // Animate idle
                    m_senpai1anim.Play("TugOfWarIdle");
                    m_senpai2anim.Play("TugOfWarIdle");
                    m_senpai3anim.Play("TugOfWarIdle");
                    m_senpai4anim.Play("TugOfWarIdle");
                    m_senpai5anim.Play("TugOfWarIdle");
                    m_senpai6anim.Play("TugOfWarIdle");

                    if (m_ropeLock < 1)
                    {
                        m_senpai1anim.speed = 0;
                        m_senpai2anim.speed = 0;
                        m_senpai3anim.speed = 0;
                        m_senpai4anim.speed = 0;
                        m_senpai5anim.speed = 0;
                        m_senpai6anim.speed = 0;
                    }
                    else
                    {
                        m_senpai1anim.speed = 1;
                        m_senpai2anim.speed = 1;
                        m_senpai3anim.speed = 1;
                        m_senpai4anim.speed = 1;
                        m_senpai5anim.speed = 1;
                        m_senpai6anim.speed = 1;
                    }
                }
                else
                {
                    // A pull adds its current strength per second while that strength drops by 1
                    // per second, so one pull starting at 2 adds about 2 to the bar over two
                    // seconds; highlight alpha follows strength / 2.
                    m_currentBar += m_ropeAcceleration * dt;

                    for (int i = 0; i < m_tugOfWarHighlightRenderer.Count; i++)
                    {
                        Color temp = m_tugOfWarHighlightRenderer[i].color;
                        temp.a = Mathf.Lerp(0, 1, m_ropeAcceleration / 2);
                        m_tugOfWarHighlightRenderer[i].color = temp;
                    }

                    m_ropeAcceleration -= dt;
                    m_ropeModifier = 0.1f;
                    // Resets the grace, so slipping waits a full second after the pull ends.
                    m_ropeLock = 0;
                    // Animate pull
                    m_senpai1anim.Play("TugOfWarPulling");
                    m_senpai2anim.Play("TugOfWarPulling");
                    m_senpai3anim.Play("TugOfWarPulling");
                    m_senpai4anim.Play("TugOfWarPulling");
                    m_senpai5anim.Play("TugOfWarPulling");
                    m_senpai6anim.Play("TugOfWarPulling");
                    m_senpai1anim.speed = 1;
                    m_senpai2anim.speed = 1;
                    m_senpai3anim.speed = 1;
                    m_senpai4anim.speed = 1;
                    m_senpai5anim.speed = 1;
                    m_senpai6anim.speed = 1;
                }

                // Move bg to the left
                m_tugOfWarBar.transform.localPosition = new Vector3(Mathf.Lerp(220, -220, m_currentBar / m_maxBar), m_tugOfWarBar.transform.localPosition.y, 0);
                // Bar and rope move from x 220 to -220 and the pull rope from 1530 to -1530 by bar
                // / max; the starting 10 of 20 puts all three at x 0.
                m_tugOfWarRope.transform.localPosition = new Vector3(Mathf.Lerp(220, -220, m_currentBar / m_maxBar), m_tugOfWarRope.transform.localPosition.y, 0);
                m_tugOfWarRopeToPull.transform.localPosition = new Vector3(Mathf.Lerp(1530, -1530, m_currentBar / m_maxBar), m_tugOfWarRopeToPull.localPosition.y, 0);

                // Finger Directions
                _UpdateInputTugOfWar(dt);
                // Input runs first, so a swipe's two-second finger delay is already set when the
                // tutorial checks it.
                _UpdateTugOfWarTutorial(dt);

                // Reaching the max is a win and starts the star fades; dropping to 0 or below is a
                // loss. Both go to TUGOFWAR_END, which decides win or loss from the bar again.
                if (m_currentBar >= m_maxBar)
                {
                    UtilityLib.SafeSetActive(m_tugOfWarFinger.gameObject, false);

                    for (int i = 0; i < m_tugOfWarStars.childCount; i++)
                    {
                        AnimationLib.LerpAlphaColorChange(m_tugOfWarStars.GetChild(i).GetComponent<SpriteRenderer>(), 1, 0, 1);
                    }

                    m_state = State.TUGOFWAR_END;
                }

                if (m_currentBar <= 0)
                {
                    UtilityLib.SafeSetActive(m_tugOfWarFinger.gameObject, false);
                    m_state = State.TUGOFWAR_END;
                }

                break;
            case State.TUGOFWAR_END:

                // For one second, a bar at or above max plays the win clip with the stars growing
                // from 1 to 2; otherwise the lose clip plays with the stars hidden.
                if (m_endAnimationTime < 1.0f)
                {
                    m_endAnimationTime += dt;

                    // Animate win
                    if (m_currentBar >= m_maxBar)
                    {
                        m_senpai1anim.Play("TugOfWarWin");
                        m_senpai2anim.Play("TugOfWarWin");
                        m_senpai3anim.Play("TugOfWarWin");
                        m_senpai4anim.Play("TugOfWarWin");
                        m_senpai5anim.Play("TugOfWarWin");
                        m_senpai6anim.Play("TugOfWarWin");

                        UtilityLib.SafeSetActive(m_tugOfWarStars, true);
                        m_tugOfWarStars.transform.localScale = new Vector3(Mathf.Lerp(1, 2, m_endAnimationTime / 1.0f), Mathf.Lerp(1, 2, m_endAnimationTime / 1.0f), 1);
                    }
                    else
                    {
                        m_senpai1anim.Play("TugOfWarLose");
                        m_senpai2anim.Play("TugOfWarLose");
                        m_senpai3anim.Play("TugOfWarLose");
                        m_senpai4anim.Play("TugOfWarLose");
                        m_senpai5anim.Play("TugOfWarLose");
                        m_senpai6anim.Play("TugOfWarLose");

                        UtilityLib.SafeSetActive(m_tugOfWarStars, false);
                    }
                }

                if (m_endAnimationTime > 1.0f)
                {
                    m_endAnimationTime = 0;

                    // All animators freeze before the capture, which runs while the state is still
                    // TUGOFWAR_END.
                    m_senpai1anim.speed = 0;
                    m_senpai2anim.speed = 0;
                    m_senpai3anim.speed = 0;
                    m_senpai4anim.speed = 0;
                    m_senpai5anim.speed = 0;
                    m_senpai6anim.speed = 0;
                    _OnScreenShotButtonPress();
                    m_state = State.TUGOFWAR_LOCK;
                }

                break;
        }
    }

    protected override void _PauseScene()
    {
    }

    protected override void _UnpauseScene()
    {
    }

    protected override void _DisposeScene()
    {
        // Shows again the main game root hidden by _InitializeScene.
        if (GameScene.Instance != null)
        {
            GameScene.Instance.Root.SetActive(true);
        }
    }

    /// <summary>
    /// Turns one leftward swipe into one pull: a moved touch with a delta x below -40 sets the flag
    /// and resets the grace, and any rightward delta clears it. On the next call a set flag with no
    /// lock becomes a pull of strength 2 and sets the lock, which stays until the touch ends; e.g.
    /// a steady left drag at 50 units a frame pulls once.
    /// </summary>
    private void _UpdateInputTugOfWar(float dt)
    {
        if (b_tugflag == true && b_tuglock == false)
        {
            b_tugflag = false;
            b_tuglock = true;
            m_ropeAcceleration = 2;

            for (int i = 0; i < m_tugOfWarHighlightRenderer.Count; i++)
            {
                Color temp = m_tugOfWarHighlightRenderer[i].color;
                temp.a = 1;
                m_tugOfWarHighlightRenderer[i].color = temp;
            }

            // A pull hides the tutorial finger for two seconds.
            UtilityLib.SafeSetActive(m_tugOfWarFinger.gameObject, false);
            m_fingerTimer = 2.0f;
        }
        
        if (TapHandler.TouchCount > 0)
        {
            m_touch = TapHandler.GetTouch(0);
            if (m_touch.phase == TouchPhase.Moved)
            {
                if (m_touch.deltaPosition.x < -40)
                {
                    b_tugflag = true;
                    m_ropeLock = 0;
                }

                if (m_touch.deltaPosition.x > 0)
                {
                    b_tugflag = false;
                }
            }
            
            if(m_touch.phase == TouchPhase.Ended)
            {
                b_tuglock = false;
            }
        }
    }

    /// <summary>
    /// After the idle delay the finger reappears at its start and sweeps left from x 200 to -200 in
    /// one second, then jumps back and waits one second (timer -1 to 0) before sweeping again.
    /// </summary>
    private void _UpdateTugOfWarTutorial(float dt)
    {
        if (m_fingerTimer > 0)
        {
            m_fingerTimer -= dt;
        }
        else if (m_tugOfWarFinger.gameObject.activeSelf == false)
        {
            UtilityLib.SafeSetActive(m_tugOfWarFinger.gameObject, true);
            m_tugOfWarFinger.localPosition = m_tugOfWarStartPos;
            m_tugOfWarFingerTimer = 0;
        }

        if (m_tugOfWarFinger.gameObject.activeSelf == true)
        {
            m_tugOfWarFingerTimer += dt;

            if (m_tugOfWarFingerTimer > 0f)
            {
                m_tugOfWarFinger.localPosition = new Vector3(Mathf.Lerp(200, -200, m_tugOfWarFingerTimer / 1f), -450, 0f);
            }

            if (m_tugOfWarFingerTimer > 1)
            {
                m_tugOfWarFinger.localPosition = m_tugOfWarStartPos;
                m_tugOfWarFingerTimer = -1;
            }
        }
    }

    /// <summary>
    /// After the idle delay the finger appears and switches between 0 and 40 degrees about z,
    /// holding each pose 0.5 s; it sits over whichever run button is to be pressed next, moved
    /// there by the press handlers.
    /// </summary>
    private void _UpdateRunningTutorial(float dt)
    {
        if(m_fingerTimer > 0)
        {
            m_fingerTimer -= dt;
        }
        else if(m_runningFinger.gameObject.activeSelf == false)
        {
            UtilityLib.SafeSetActive(m_runningFinger.gameObject, true);
            m_runningFingerTimer = 0.5f;
        }

        if(m_runningFinger.gameObject.activeSelf == true)
        {
            if (m_runningFinger.rotation.eulerAngles.z == 0)
            {
                if(m_runningFingerTimer > 0)
                {
                    m_runningFingerTimer -= dt;
                }
                else
                {
                    m_runningFingerTimer = 0;
                    m_runningFinger.rotation = Quaternion.Euler(m_endRotation);
                }
            }
            else
            {
                if(m_runningFingerTimer < 0.5f)
                {
                    m_runningFingerTimer += dt;
                }
                else
                {
                    m_runningFingerTimer = 0.5f;
                    m_runningFinger.rotation = Quaternion.Euler(m_startRotation);
                }
            }
        }
    }

    /// <summary>
    /// Hands the race from runner i to runner i + 1; i picks the animator pair (1 gives runners 2
    /// and 1, up to 5 giving 6 and 5), and any other value keeps the current pair. It returns at
    /// once if either transform is null.
    /// </summary>
    private void _TransitionRunner(int i, float dt)
    {
        if(m_senpaiNext == null || m_senpaiPrev == null)
        {
            return;
        }

        switch (i)
        {
            case 1:
                m_currentRunnerAnimation = m_senpai2anim;
                m_previousRunnerAnimation = m_senpai1anim;
                break;
            case 2:
                m_currentRunnerAnimation = m_senpai3anim;
                m_previousRunnerAnimation = m_senpai2anim;
                break;
            case 3:
                m_currentRunnerAnimation = m_senpai4anim;
                m_previousRunnerAnimation = m_senpai3anim;
                break;
            case 4:
                m_currentRunnerAnimation = m_senpai5anim;
                m_previousRunnerAnimation = m_senpai4anim;
                break;
            case 5:
                m_currentRunnerAnimation = m_senpai6anim;
                m_previousRunnerAnimation = m_senpai5anim;
                break;
        }

        // Works only until the previous runner reaches x 600, which marks the hand-off as
        // complete.
        if (m_senpaiPrev.localPosition.x < 600)
        {
            // Over one second the next runner slides from x -600 to 0 frozen on its start pose,
            // while the previous runner plays the tag clip.
            if (m_transitionNext < 1)
            {
                m_transitionNext += dt;

                m_senpaiNext.localPosition = new Vector3(Mathf.Lerp(-600, 0, m_transitionNext / 1.0f), -150, 0);
                
                m_currentRunnerAnimation.Play("RunningStart");
                m_currentRunnerAnimation.speed = 0;
                m_currentRunnerTimer = 0;
                m_previousRunnerAnimation.Play("RunningTag");
                m_previousRunnerAnimation.speed = 1;

                // On arrival the progress marker takes the new runner's head graphic (from its
                // first child's torso/head), and the start clip resumes at speed 1.
                if (m_transitionNext > 1f)
                {
                    m_transitionNext = 1.0f;
                    m_senpaiNext.localPosition = new Vector3(0, -150, 0);
                    SVGAsset sa = m_senpaiNext.GetChild(0).FindChild("torso/head").GetComponent<SVGRenderer>().vectorGraphics;
                    m_headRenderer.vectorGraphics = sa;
                    m_currentRunnerTimer = 0;
                    m_currentRunnerAnimation.Play("RunningStart");
                    m_currentRunnerAnimation.speed = 1;
                }
            }

            // From 0.9 s into the slide-in, the previous runner freezes on its tag pose and slides
            // out from x 0 to 600 over one second; when done, both timers reset and the transform
            // fields are cleared.
            if (m_transitionNext > 0.9f)
            {
                m_previousRunnerAnimation.Play("RunningTag");
                m_previousRunnerAnimation.speed = 0;
                m_transitionPrev += dt;
                m_senpaiPrev.localPosition = new Vector3(Mathf.Lerp(0, 600, m_transitionPrev / 1.0f), -150, 0);

                if (m_transitionPrev > 1f)
                {
                    m_senpaiPrev.localPosition = new Vector3(600, -150, 0);
                    m_transitionPrev = 0;
                    m_transitionNext = 0;
                    m_senpaiPrev = null;
                    m_senpaiNext = null;
                }
            }
        }
    }

    private void _UpdatePyramidTutorial(float dt)
    {
        // While any bottom slot holds a model, the guide and finger stay hidden; otherwise the
        // finger loops: wait out m_fingerTimer, appear upright and hold 0.5 s, tilt to 40 degrees
        // and show the guide, slide from start to end over one second, then hide and wait 0.5 s.
        if (m_bottomLeft != null && m_bottomLeft.childCount > 0)
        {
            
            UtilityLib.SafeSetActive(m_pyramidGuide.gameObject, false);
            UtilityLib.SafeSetActive(m_pyramidFinger.gameObject.gameObject, false);
        }
        else if (m_bottomMiddle != null && m_bottomMiddle.childCount > 0)
        {
            UtilityLib.SafeSetActive(m_pyramidGuide.gameObject, false);
            UtilityLib.SafeSetActive(m_pyramidFinger.gameObject.gameObject, false);
        }
        else if (m_bottomRight != null && m_bottomRight.childCount > 0)
        {
            UtilityLib.SafeSetActive(m_pyramidGuide.gameObject, false);
            UtilityLib.SafeSetActive(m_pyramidFinger.gameObject.gameObject, false);
        }
        else
        {

            if (m_fingerTimer > 0)
            {
                m_fingerTimer -= dt;
            }
            else if (m_pyramidFinger.gameObject.activeSelf == false)
            {
                UtilityLib.SafeSetActive(m_pyramidFinger.gameObject, true);
                m_pyramidFingerTimer = 0.5f;
                m_pyramidFinger.rotation = Quaternion.Euler(m_startRotation);
            }

            if (m_pyramidFinger.gameObject.activeSelf == true)
            {
                if (m_pyramidFinger.rotation.eulerAngles.z == 0)
                {
                    if (m_pyramidFingerTimer > 0)
                    {
                        m_pyramidFingerTimer -= dt;
                    }
                    else
                    {
                        m_pyramidFingerTimer = 0;
                        m_pyramidFinger.rotation = Quaternion.Euler(m_endRotation);
                        UtilityLib.SafeSetActive(m_pyramidFingerGuide, true);
                    }
                }
                else
                {
                    if (m_pyramidFingerTimer < 1)
                    {
                        m_pyramidFingerTimer += dt;
                        m_pyramidFinger.transform.localPosition = Vector3.Lerp(m_startPosition, m_endPosition, m_pyramidFingerTimer / 1.0f);
                    }
                    else
                    {
                        m_pyramidFingerTimer = 0.5f;
                        m_fingerTimer = 0.5f;
                        UtilityLib.SafeSetActive(m_pyramidFingerGuide, false);
                        UtilityLib.SafeSetActive(m_pyramidFinger, false);
                        m_pyramidFinger.rotation = Quaternion.Euler(m_startRotation);
                        m_pyramidFinger.transform.localPosition = m_startPosition;
                    }
                }
            }

        }
    }

    /// <summary>
    /// Drops are tested from the top row down by screen height, and each slot needs the slots under
    /// it filled: the top needs both middles, middle-left needs bottom-left and bottom-middle,
    /// middle-right needs bottom-middle and bottom-right. A drop that fits no slot snaps back to
    /// its face button.
    /// </summary>
    private void _UpdateInputPyramid(float dt)
    {
        if(m_senpaiBeingDragged == null)
        {
            return;
        }

        if (TapHandler.TouchCount > 0)
        {
            m_touch = TapHandler.GetTouch(0);
            // Any touch while dragging pushes the pyramid finger delay back to one second.
            m_fingerTimer = 1f;

            if (m_touch.phase == TouchPhase.Began || m_touch.phase == TouchPhase.Moved || m_touch.phase == TouchPhase.Stationary)
            {
                // The dragged object follows the touch in world space, with z forced to 0.
                m_senpaiBeingDragged.transform.position = Camera.main.ScreenToWorldPoint(m_touch.position);
                m_senpaiBeingDragged.transform.position = new Vector3(m_senpaiBeingDragged.transform.position.x, m_senpaiBeingDragged.transform.position.y, 0);
            }

            if (m_touch.phase == TouchPhase.Ended)
            {
                // Above 60% of viewport height and between 40% and 60% of width is the top slot;
                // filling it completes the pyramid.
                if (m_senpaiBeingDragged.position.y > Camera.main.ViewportToWorldPoint(new Vector3(0, 0.6f, 0)).y)
                {
                    // Check top slot
                    if (m_top.childCount == 0 && m_middleRight.childCount > 0 && m_middleLeft.childCount > 0 && Camera.main.WorldToViewportPoint(m_senpaiBeingDragged.position).x > 0.4f && Camera.main.WorldToViewportPoint(m_senpaiBeingDragged.position).x < 0.6f)
                    {
                        m_senpaiBeingDragged.parent = m_top;
                        m_senpaiBeingDragged.localPosition = Vector3.zero;
                        m_senpaiBeingDragged.GetChild(0).GetComponent<Animator>().Play("PyramidLift");
                        m_sourceSpot = null;
                        m_senpaiBeingDragged = null;
                        // Completing the top resumes all six animators, starts the star fades and
                        // moves to PYRAMID_END.
                        m_senpai1anim.speed = 1;
                        m_senpai2anim.speed = 1;
                        m_senpai3anim.speed = 1;
                        m_senpai4anim.speed = 1;
                        m_senpai5anim.speed = 1;
                        m_senpai6anim.speed = 1;

                        for (int i = 0; i < m_pyramidStars.childCount; i++)
                        {
                            AnimationLib.LerpAlphaColorChange(m_pyramidStars.GetChild(i).GetComponent<SpriteRenderer>(), 1, 0, 1);
                        }

                        m_state = State.PYRAMID_END;
                        return;
                    }
                }

                // The middle row needs height above 45%; x between 0.35 and 0.5 for the left slot,
                // between 0.5 and 0.65 for the right. A drop above 60% that missed the top still
                // falls through to these tests.
                if (m_senpaiBeingDragged.position.y > Camera.main.ViewportToWorldPoint(new Vector3(0, 0.45f, 0)).y)
                {
                    // Check middle slot
                    if (m_middleLeft.childCount == 0 && m_bottomMiddle.childCount > 0 && m_bottomLeft.childCount > 0 && Camera.main.WorldToViewportPoint(m_senpaiBeingDragged.position).x > 0.35f && Camera.main.WorldToViewportPoint(m_senpaiBeingDragged.position).x < 0.5f)
                    {
                        m_senpaiBeingDragged.parent = m_middleLeft;
                        m_senpaiBeingDragged.localPosition = Vector3.zero;
                        m_senpaiBeingDragged.GetChild(0).GetComponent<Animator>().Play("PyramidLift");
                        m_sourceSpot = null;
                        m_senpaiBeingDragged = null;
                        return;
                    }                    
                    
                    // Check middle right slot
                    if (m_middleRight.childCount == 0 && m_bottomMiddle.childCount > 0 && m_bottomRight.childCount > 0 && Camera.main.WorldToViewportPoint(m_senpaiBeingDragged.position).x > 0.5f && Camera.main.WorldToViewportPoint(m_senpaiBeingDragged.position).x < 0.65f)
                    {
                        m_senpaiBeingDragged.parent = m_middleRight;
                        m_senpaiBeingDragged.localPosition = Vector3.zero;
                        m_senpaiBeingDragged.GetChild(0).GetComponent<Animator>().Play("PyramidLift");
                        m_sourceSpot = null;
                        m_senpaiBeingDragged = null;
                        return;
                    }
                }

                // The bottom row needs height above 35%; its x windows (0.3 to 0.45, 0.4 to 0.6,
                // 0.55 to 0.7) overlap and are tried left to right, e.g. x 0.42 lands bottom-left
                // if that is empty, otherwise bottom-middle. Bottom placements also stop the
                // silhouette animation.
                if (m_senpaiBeingDragged.position.y > Camera.main.ViewportToWorldPoint(new Vector3(0, 0.35f, 0)).y)
                {
                    // Check bot left slot
                    if (m_bottomLeft.childCount == 0 && Camera.main.WorldToViewportPoint(m_senpaiBeingDragged.position).x > 0.3f && Camera.main.WorldToViewportPoint(m_senpaiBeingDragged.position).x < 0.45f)
                    {
                        m_senpaiBeingDragged.parent = m_bottomLeft;
                        m_senpaiBeingDragged.localPosition = Vector3.zero;
                        m_senpaiBeingDragged.GetChild(0).GetComponent<Animator>().Play("PyramidLift");
                        m_animateSilhouette = false;
                        m_sourceSpot = null;
                        m_senpaiBeingDragged = null;
                        return;
                    }

                    // Check bot middle slot
                    if (m_bottomMiddle.childCount == 0 && Camera.main.WorldToViewportPoint(m_senpaiBeingDragged.position).x > 0.4f && Camera.main.WorldToViewportPoint(m_senpaiBeingDragged.position).x < 0.6f)
                    {
                        m_senpaiBeingDragged.parent = m_bottomMiddle;
                        m_senpaiBeingDragged.localPosition = Vector3.zero;
                        m_senpaiBeingDragged.GetChild(0).GetComponent<Animator>().Play("PyramidLift");
                        m_animateSilhouette = false;
                        m_sourceSpot = null;
                        m_senpaiBeingDragged = null;
                        return;
                    }

                    // Check bot right slot
                    if (m_bottomRight.childCount == 0 && Camera.main.WorldToViewportPoint(m_senpaiBeingDragged.position).x > 0.55f && Camera.main.WorldToViewportPoint(m_senpaiBeingDragged.position).x < 0.7f)
                    {
                        m_senpaiBeingDragged.parent = m_bottomRight;
                        m_senpaiBeingDragged.localPosition = Vector3.zero;
                        m_senpaiBeingDragged.GetChild(0).GetComponent<Animator>().Play("PyramidLift");
                        m_animateSilhouette = false;
                        m_sourceSpot = null;
                        m_senpaiBeingDragged = null;
                        return;
                    }
                }

                // No slot matched: the object goes back to the origin of its face button, which is
                // still its parent.
                m_senpaiBeingDragged.localPosition = Vector3.zero;
                m_sourceSpot = null;
                m_senpaiBeingDragged = null;
            }
        }
    }

    private void _MoveToLayer(GameObject obj, int layer)
    {
        // Recursively puts every descendant of obj on layer 5; obj itself keeps its layer.
        foreach (Transform child in obj.transform)
        {
            child.gameObject.layer = 5;

            if (child.childCount > 0)
            {
                _MoveToLayer(child.gameObject, layer);
            }
        }
    }

    private void _AddPyramidSenpai()
    {
        // The i-th model goes under start/i/GameObject at scale 0.3 and local origin; the face
        // buttons are start/0 to start/5, so each button's first child is that GameObject holder,
        // which is what gets dragged.
        for (int i = 0; i < m_characterObjects.Count; i++)
        {            
            m_characterObjects[i].transform.parent = m_pyramidRoot.transform.FindChild("MIDDLE_CENTER/start/" + i.ToString() + "/GameObject");
            m_characterObjects[i].transform.localScale = new Vector3(0.3f, 0.3f, 1);
            m_characterObjects[i].transform.localPosition = Vector3.zero;
        }
    }

    private void _AddRunningSenpai()
    {
        for (int i = 0; i < m_characterObjects.Count; i++)
        {
            // Running slots are start/0 to start/5 directly, at scale 0.3.
            m_characterObjects[i].transform.parent = m_runningRoot.transform.FindChild("MIDDLE_CENTER/start/" + i.ToString());
            m_characterObjects[i].transform.localScale = new Vector3(0.3f, 0.3f, 1);
            m_characterObjects[i].transform.localPosition = Vector3.zero;
        }
    }

    private void _AddTugOfWarSenpai()
    {
        for (int i = 0; i < m_characterObjects.Count; i++)
        {
            // Tug of war slots are start/0 to start/5 at the larger scale 0.4.
            m_characterObjects[i].transform.parent = m_tugOfWarRoot.transform.FindChild("MIDDLE_CENTER/start/" + i.ToString());
            m_characterObjects[i].transform.localScale = new Vector3(0.4f, 0.4f, 1);
            m_characterObjects[i].transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Return the outfit gameobjects to their respective roster spots
    /// </summary>
    private void _ReturnToRoster()
    {
        // Destroys the six models used in the game and loads new ones into the roster slots in
        // pick order, frozen at animator speed 0 and moved to layer 5; m_selectedSenpai and
        // m_characterObjects must each hold six entries.
        for(int i = 0; i < 6; i++)
        {
            PrefabID id = CharacterManager.Instance.GetCharacterFromIndex(m_selectedSenpai[i]).CharacterOutfitList[0];
            // The prefab is chosen by adding the character index to a fixed PrefabID base.
            id = (PrefabID)745 + m_selectedSenpai[i];
            GameObject newObj = ResourceLoader.GetResource(id, false);

            UtilityLib.SafeDestroy(m_characterObjects[i]);


            UtilityLib.SafeSetActive(m_rosterList[i].FindChild("shadow").gameObject , true);
            UtilityLib.SafeSetActive(m_rosterList[i].FindChild("glow").gameObject, false);
            newObj.transform.parent = m_rosterList[i].FindChild("GameObject");
            newObj.transform.localPosition = Vector3.zero;
            newObj.GetComponent<Animator>().speed = 0;
            _MoveToLayer(newObj,5);
        }
    }

    private void _FixSenpaiLayering(GameObject charObj)
    {
        // Puts named body parts on layer 5 with fixed sorting orders, from 90 (left hand, cupid
        // back) up to 170 (right shoulder); right-side limbs get higher orders than left-side
        // ones. Missing parts are skipped, and the torso is changed only when torso/head exists.
        if (charObj == null)
        {
            return;
        }

        if (charObj.transform.FindChild("torso/head") != null)
        {
            charObj.transform.FindChild("torso").GetComponent<SVGRenderer>().sortingOrder = 140;
            charObj.transform.FindChild("torso").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("torso/head") != null)
        {
            charObj.transform.FindChild("torso/head").GetComponent<SVGRenderer>().sortingOrder = 150;
            charObj.transform.FindChild("torso/head").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("torso/rightShoulder") != null)
        {
            charObj.transform.FindChild("torso/rightShoulder").GetComponent<SVGRenderer>().sortingOrder = 170;
            charObj.transform.FindChild("torso/rightShoulder").gameObject.layer = 5;
        }
        if (charObj.transform.FindChild("torso/rightShoulder/rightArm") != null)
        {
            charObj.transform.FindChild("torso/rightShoulder/rightArm").GetComponent<SVGRenderer>().sortingOrder = 160;
            charObj.transform.FindChild("torso/rightShoulder/rightArm").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("torso/rightShoulder/rightArm/rightHand") != null)
        {
            charObj.transform.FindChild("torso/rightShoulder/rightArm/rightHand").GetComponent<SVGRenderer>().sortingOrder = 150;
            charObj.transform.FindChild("torso/rightShoulder/rightArm/rightHand").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("torso/leftShoulder") != null)
        {
            charObj.transform.FindChild("torso/leftShoulder").GetComponent<SVGRenderer>().sortingOrder = 100;
            charObj.transform.FindChild("torso/leftShoulder").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("torso/leftShoulder/leftArm") != null)
        {
            charObj.transform.FindChild("torso/leftShoulder/leftArm").GetComponent<SVGRenderer>().sortingOrder = 95;
            charObj.transform.FindChild("torso/leftShoulder/leftArm").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("torso/leftShoulder/leftArm/leftHand") != null)
        {
            charObj.transform.FindChild("torso/leftShoulder/leftArm/leftHand").GetComponent<SVGRenderer>().sortingOrder = 90;
            charObj.transform.FindChild("torso/leftShoulder/leftArm/leftHand").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("rightThigh") != null)
        {
            charObj.transform.FindChild("rightThigh").GetComponent<SVGRenderer>().sortingOrder = 130;
            charObj.transform.FindChild("rightThigh").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("leftThigh") != null)
        {
            charObj.transform.FindChild("leftThigh").GetComponent<SVGRenderer>().sortingOrder = 110;
            charObj.transform.FindChild("leftThigh").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("rightThigh/rightFoot") != null)
        {
            charObj.transform.FindChild("rightThigh/rightFoot").GetComponent<SVGRenderer>().sortingOrder = 120;
            charObj.transform.FindChild("rightThigh/rightFoot").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("leftThigh/leftFoot") != null)
        {
            charObj.transform.FindChild("leftThigh/leftFoot").GetComponent<SVGRenderer>().sortingOrder = 100;
            charObj.transform.FindChild("leftThigh/leftFoot").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("torso/cupid back") != null)
        {
            charObj.transform.FindChild("torso/cupid back").GetComponent<SVGRenderer>().sortingOrder = 90;
            charObj.transform.FindChild("torso/cupid back").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("midThigh") != null)
        {
            charObj.transform.FindChild("midThigh").GetComponent<SVGRenderer>().sortingOrder = 120;
            charObj.transform.FindChild("midThigh").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("midThigh/midLeg") != null)
        {
            charObj.transform.FindChild("midThigh/midLeg").GetComponent<SVGRenderer>().sortingOrder = 110;
            charObj.transform.FindChild("midThigh/midLeg").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("midThigh/midLeg/rightFoot") != null)
        {
            charObj.transform.FindChild("midThigh/midLeg/rightFoot").GetComponent<SVGRenderer>().sortingOrder = 100;
            charObj.transform.FindChild("midThigh/midLeg/rightFoot").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("midThigh/midLeg/leftFoot") != null)
        {
            charObj.transform.FindChild("midThigh/midLeg/leftFoot").GetComponent<SVGRenderer>().sortingOrder = 100;
            charObj.transform.FindChild("midThigh/midLeg/leftFoot").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("midThigh/midLeg/rightLeg") != null)
        {
            charObj.transform.FindChild("midThigh/midLeg/rightLeg").GetComponent<SVGRenderer>().sortingOrder = 100;
            charObj.transform.FindChild("midThigh/midLeg/rightLeg").gameObject.layer = 5;
        }

        if (charObj.transform.FindChild("midThigh/midLeg/leftLeg") != null)
        {
            charObj.transform.FindChild("midThigh/midLeg/leftLeg").GetComponent<SVGRenderer>().sortingOrder = 100;
            charObj.transform.FindChild("midThigh/midLeg/leftLeg").gameObject.layer = 5;
        }
    }

    private void _SetSenpaiSelectionFaces()
    {
        // Refreshes the 15 face buttons for the current page: the character index is i + page *
        // 15, e.g. button 0 on page 1 shows character 15. Characters with outfit state 3 above
        // zero are white and enabled, others black and disabled; check marks follow
        // m_selectedSenpai.
        int offset = 0 + (m_senpaiSelectionPage * 15);

        UtilityLib.SafeSetActive(m_senpaiSelectionFinger, false);

        for (int i = 0; i < m_senpaiSelectionBtnList.Count; i++)
        {
            // Get sprites
            int index = i + offset;
            // The face graphic is the first entry of the character's first head-gear list.
            SVGAssetID sprite = CharacterManager.Instance.GetCharacterFromIndex(index).CharacterHeadGearList[0][0];

            m_senpaiSelectionBtnList[i].transform.GetComponent<SVGRenderer>().vectorGraphics = ResourceLoader.GetResource(sprite);
            bool senpaiBypass = (DataManager.Instance.GetSpecialOutfitState(index, 3) > 0);
        
            // Check here
            if (senpaiBypass == true)
            {
                m_senpaiSelectionBtnList[i].transform.GetComponent<SVGRenderer>().color = Color.white;
                m_senpaiSelectionBtnList[i].IsEnabled = true;

                // The finger was hidden above, so it attaches to the first enabled button found,
                // at offset (105, -80).
                if (m_senpaiSelectionFinger.gameObject.activeInHierarchy == false)
                {
                    m_senpaiSelectionFinger.transform.parent = m_senpaiSelectionBtnList[i].transform;
                    m_senpaiSelectionFinger.transform.localPosition = new Vector2(105, -80);
                    UtilityLib.SafeSetActive(m_senpaiSelectionFinger, true);
                }
            }
            else
            {
                m_senpaiSelectionBtnList[i].transform.GetComponent<SVGRenderer>().color = Color.black;
                m_senpaiSelectionBtnList[i].IsEnabled = false;
            }

            if (m_selectedSenpai.Contains(i + offset))
            {
                UtilityLib.SafeSetActive(m_senpaiSelectionBtnList[i].transform.FindChild("check").gameObject, true);
            }
            else
            {
                UtilityLib.SafeSetActive(m_senpaiSelectionBtnList[i].transform.FindChild("check").gameObject, false);
            }
        }
    }

    private void _OnGameSelectionChange()
    {
        // Back to character picking; the SENPAI_SELECTION case slides the panels back because the
        // character base sits at x -850.
        m_state = State.SENPAI_SELECTION;
        UtilityLib.SafeSetActive(m_eventCountTrans, true);
        m_selectionTransition = 0;
    }

    private void _OnGameSelectionPlay()
    {
        // Copies the model under each roster slot, in order, into m_characterObjects; each slot
        // must hold one, as it does after six picks and after _ReturnToRoster.
        m_characterObjects.Clear();
        for (int i = 0; i < 6; i++)
        {
            m_characterObjects.Add(m_rosterList[i].FindChild("GameObject").GetChild(0).gameObject);
        }

        // Hides back and starts the base star burst; when it finishes, the MENU case hides the
        // selection UI and starts the game on the current page.
        UtilityLib.SafeSetActive(m_backButton.transform.gameObject, false);
        UtilityLib.SafeSetActive(m_baseStars.gameObject, true);
        
        for (int i = 0; i < m_baseStars.childCount; i++)
        {
            AnimationLib.LerpAlphaColorChange(m_baseStars.GetChild(i).GetComponent<SpriteRenderer>(), 1, 0, 1);
        }
    }

    private void _OnGameSelectionLeft()
    {
        // Moves one page left (nothing on page 0), swaps the visible page and arrows, then enables
        // play or marks it locked from the new page's lock.
        switch (m_gameSelectionPage)
        {
            case 0:
                break;
            case 1:
                m_gameSelectionPage = 0;
                UtilityLib.SafeSetActive(m_gameSelectionBase.transform.FindChild("page1").gameObject, true);
                UtilityLib.SafeSetActive(m_gameSelectionBase.transform.FindChild("page2").gameObject, false);
                UtilityLib.SafeSetActive(m_gameSelectionLeft.transform.gameObject, false);

                // A locked page disables play, shows the locked label and dims the button to half
                // grey; an unlocked one restores the play text and white.
                if (m_lockPage1.gameObject.activeSelf == true)
                {
                    m_playButton.IsEnabled = false;
                    UtilityLib.ChangeText(m_playText, Translator.Translate(Translator.WordType.COLLECTION1));
                    m_playButtonRend.color = new Color(0.5f, 0.5f, 0.5f, 1);
                }
                else
                {
                    m_playButton.IsEnabled = true;
                    UtilityLib.ChangeText(m_playText, Translator.Translate(Translator.WordType.EXTRA153));
                    m_playButtonRend.color = new Color(1, 1, 1, 1);
                }

                break;
            case 2:
                m_gameSelectionPage = 1;
                UtilityLib.SafeSetActive(m_gameSelectionBase.transform.FindChild("page2").gameObject, true);
                UtilityLib.SafeSetActive(m_gameSelectionBase.transform.FindChild("page3").gameObject, false);
                UtilityLib.SafeSetActive(m_gameSelectionRight.transform.gameObject, true);

                if (m_lockPage2.gameObject.activeSelf == true)
                {
                    m_playButton.IsEnabled = false;
                    UtilityLib.ChangeText(m_playText, Translator.Translate(Translator.WordType.COLLECTION1));
                    m_playButtonRend.color = new Color(0.5f, 0.5f, 0.5f, 1);
                }
                else
                {
                    m_playButton.IsEnabled = true;
                    UtilityLib.ChangeText(m_playText, Translator.Translate(Translator.WordType.EXTRA153));
                    m_playButtonRend.color = new Color(1, 1, 1, 1);
                }

                break;
        }
    }

    private void _OnGameSelectionRight()
    {
        // Moves one page right (nothing on page 2), with the same page swap and lock handling as
        // the left arrow.
        switch (m_gameSelectionPage)
        {
            case 0:
                m_gameSelectionPage = 1;
                UtilityLib.SafeSetActive(m_gameSelectionBase.transform.FindChild("page1").gameObject, false);
                UtilityLib.SafeSetActive(m_gameSelectionBase.transform.FindChild("page2").gameObject, true);
                UtilityLib.SafeSetActive(m_gameSelectionLeft.transform.gameObject, true);

                if (m_lockPage2.gameObject.activeSelf == true)
                {
                    m_playButton.IsEnabled = false;
                    UtilityLib.ChangeText(m_playText, Translator.Translate(Translator.WordType.COLLECTION1));
                    m_playButtonRend.color = new Color(0.5f, 0.5f, 0.5f, 1);
                }
                else
                {
                    m_playButton.IsEnabled = true;
                    UtilityLib.ChangeText(m_playText, Translator.Translate(Translator.WordType.EXTRA153));
                    m_playButtonRend.color = new Color(1, 1, 1, 1);
                }

                break;
            case 1:
                m_gameSelectionPage = 2;
                UtilityLib.SafeSetActive(m_gameSelectionBase.transform.FindChild("page2").gameObject, false);
                UtilityLib.SafeSetActive(m_gameSelectionBase.transform.FindChild("page3").gameObject, true);
                UtilityLib.SafeSetActive(m_gameSelectionRight.transform.gameObject, false);

                if (m_lockPage3.gameObject.activeSelf == true)
                {
                    m_playButton.IsEnabled = false;
                    UtilityLib.ChangeText(m_playText, Translator.Translate(Translator.WordType.COLLECTION1));
                    m_playButtonRend.color = new Color(0.5f, 0.5f, 0.5f, 1);
                }
                else
                {
                    m_playButton.IsEnabled = true;
                    UtilityLib.ChangeText(m_playText, Translator.Translate(Translator.WordType.EXTRA153));
                    m_playButtonRend.color = new Color(1, 1, 1, 1);
                }

                break;
            case 2:
                break;
        }
    }

    private void _OnSenpaiSelectionConfirm()
    {
        // Confirm does nothing unless exactly six are picked.
        if (m_selectedSenpai.Count == 6)
        {
            m_state = State.MENU;
            m_selectionTransition = 0;
        }
    }

    private void _OnSenpaiSelectionPage()
    {
        // Flips between the two pages and the arrows, then redraws the faces so colours and checks
        // match the new page.
        if (m_senpaiSelectionPage == 0)
        {
            m_senpaiSelectionPage = 1;
            UtilityLib.SafeSetActive(m_senpaiSelectionRight.transform.gameObject, false);
            UtilityLib.SafeSetActive(m_senpaiSelectionLeft.transform.gameObject, true);
            _SetSenpaiSelectionFaces();
        }
        else
        {
            m_senpaiSelectionPage = 0;
            UtilityLib.SafeSetActive(m_senpaiSelectionRight.transform.gameObject, true);
            UtilityLib.SafeSetActive(m_senpaiSelectionLeft.transform.gameObject, false);
            _SetSenpaiSelectionFaces();
        }
    }

    private void _OnSenpaiSelectionPress(int index)
    {
        // Converts the button position to a character index (position + page * 15) and rejects
        // locked characters, only recolouring them black.
        int offset = index + (m_senpaiSelectionPage * 15);
        bool senpaiBypass = (DataManager.Instance.GetSpecialOutfitState(offset, 3) > 0);

        if (senpaiBypass == true)
        {
            m_senpaiSelectionBtnList[index].transform.GetComponent<SVGRenderer>().color = Color.white;
        }
        else
        {
            m_senpaiSelectionBtnList[index].transform.GetComponent<SVGRenderer>().color = Color.black;
            return;
        }

        // Behaviour
        if (m_selectedSenpai.Contains(offset))
        {
            // Deselecting shifts later picks down one slot, since the roster below is rebuilt from
            // list order.
            m_selectedSenpai.Remove(offset);
            UtilityLib.SafeSetActive(m_senpaiSelectionBtnList[index].transform.FindChild("check").gameObject, false);
        }
        else
        {
            m_selectedSenpai.Add(offset);
            UtilityLib.SafeSetActive(m_senpaiSelectionBtnList[index].transform.FindChild("check").gameObject, true);

            // Any new pick ends the first-time hint: the flicker is deleted, the finger made
            // transparent, and the cover and instructions hidden.
            if (m_fingerFlicker != null)
            {
                m_fingerFlicker.Delete();
            }

            if (m_fingerRend != null)
            {
                m_fingerRend.color = new Color(1, 1, 1, 0);
            }

            UtilityLib.SafeSetActive(m_selectionCover, false);
            UtilityLib.SafeSetActive(m_selectionInstructions.transform, false);

            Debug.Log("CALLED");
        }

        // Check if 6 already have been selected
        if (m_selectedSenpai.Count > 6)
        {
            // The oldest pick is index 0; on page 1 its button is its character index minus 15,
            // e.g. character 17 is button 2. Its check is cleared only when it is on the current
            // page; _SetSenpaiSelectionFaces redraws the other page when that page is opened.
            int temp = m_selectedSenpai[0];

            if ((temp < 15 && m_senpaiSelectionPage == 0) || (temp > 14 && m_senpaiSelectionPage == 1))
            {
                if(temp > 14)
                {
                    temp -= 15;
                }

                UtilityLib.SafeSetActive(m_senpaiSelectionBtnList[temp].transform.FindChild("check").gameObject, false);
            }
            
            m_selectedSenpai.RemoveAt(0);
        }

        // Replacing model
        for (int i = 0; i < 6; i++)
        {
            // Slots past the pick count are emptied and glow to show they are open.
            if (i >= m_selectedSenpai.Count)
            {
                UtilityLib.SafeSetActive(m_rosterList[i].FindChild("shadow").gameObject, false);
                UtilityLib.SafeSetActive(m_rosterList[i].FindChild("glow").gameObject, true);

                if (m_rosterList[i].FindChild("GameObject").childCount > 0)
                {
                    UtilityLib.SafeDestroy(m_rosterList[i].FindChild("GameObject").GetChild(0).gameObject);
                }
            }
            else
            {
                // Each filled slot's model is destroyed and reloaded on every press, so slot
                // contents always follow list order.
                PrefabID id = CharacterManager.Instance.GetCharacterFromIndex(m_selectedSenpai[i]).CharacterOutfitList[0];
                id = (PrefabID)745 + m_selectedSenpai[i];
                GameObject newObj = ResourceLoader.GetResource(id, false);

                // Removing model
                if (m_rosterList[i].FindChild("GameObject").childCount > 0)
                {
                    UtilityLib.SafeDestroy(m_rosterList[i].FindChild("GameObject").GetChild(0).gameObject);
                }

                UtilityLib.SafeSetActive(m_rosterList[i].FindChild("shadow").gameObject, true);
                UtilityLib.SafeSetActive(m_rosterList[i].FindChild("glow").gameObject, false);
                newObj.transform.parent = m_rosterList[i].FindChild("GameObject");
                newObj.transform.localPosition = Vector3.zero;
                newObj.GetComponent<Animator>().speed = 0;
                _MoveToLayer(newObj, 5);

                // Stars play on the newest slot only when the count did not drop: going from 3 to
                // 4 picks stars slot 4, going from 4 to 3 shows none, and replacing the oldest at
                // six stars slot 6.
                if (i == m_selectedSenpai.Count - 1 && m_selectedSenpai.Count >= m_lastCount)
                {
                    m_rosterStars.parent = m_rosterList[i];
                    m_rosterStars.localPosition = Vector3.zero;
                    m_rosterStars.localScale = new Vector3(0.5f, 0.5f, 1);
                    UtilityLib.SafeSetActive(m_rosterStars.gameObject, true);

                    for (int j = 0; j < m_rosterStars.childCount; j++)
                    {
                        AnimationLib.LerpAlphaColorChange(m_rosterStars.GetChild(j).GetComponent<SpriteRenderer>(), 1, 0, 0.5f);
                    }

                    m_rosterStarsTime = 0;
                }
            }
        }

        // Enable/disable based on size
        if (m_selectedSenpai.Count == 6)
        {
            // Confirm appears and pulses to 1.1 scale only at exactly six picks.
            UtilityLib.SafeSetActive(m_rosterConfirmBtn.transform.gameObject, true);
            AnimationLib.PingPongLerpLocalScaleGameObject(m_rosterConfirmBtn.transform.gameObject, new Vector3(1.1f, 1.1f, 1), 1);
            m_rosterConfirmBtn.IsEnabled = true;
        }
        else
        {
            UtilityLib.SafeSetActive(m_rosterConfirmBtn.transform.gameObject, false);
            m_rosterConfirmBtn.IsEnabled = false;
        }

        // Stored for the star check on the next press.
        m_lastCount = m_selectedSenpai.Count;
    }

    private void _OnPressTugOfWar()
    {
        // Starts or restarts (from the reset button) a tug of war: the models are reparented at
        // scale 0.4, the animators bound, the bar and rope state reset, the end buttons hidden and
        // the instructions opened.
        UtilityLib.SafeSetActive(m_eventCountTrans, false);

        UtilityLib.SafeSetActive(m_tugOfWarObj.gameObject, false);
        UtilityLib.SafeSetActive(m_runningObj.gameObject, false);
        UtilityLib.SafeSetActive(m_pyramidObj.gameObject, false);
        UtilityLib.SafeSetActive(m_tugOfWarStars, false);
        UtilityLib.SafeSetActive(m_tugOfWarLogo, false);
        UtilityLib.SafeSetActive(m_tugOfWarRopeToPull, true);
        _AddTugOfWarSenpai();

        m_senpai1 = m_tugOfWarRoot.transform.FindChild("MIDDLE_CENTER/start/0").GetChild(0);
        m_senpai1anim = m_senpai1.GetComponent<Animator>();
        m_senpai2 = m_tugOfWarRoot.transform.FindChild("MIDDLE_CENTER/start/1").GetChild(0);
        m_senpai2anim = m_senpai2.GetComponent<Animator>();
        m_senpai3 = m_tugOfWarRoot.transform.FindChild("MIDDLE_CENTER/start/2").GetChild(0);
        m_senpai3anim = m_senpai3.GetComponent<Animator>();
        m_senpai4 = m_tugOfWarRoot.transform.FindChild("MIDDLE_CENTER/start/3").GetChild(0);
        m_senpai4anim = m_senpai4.GetComponent<Animator>();
        m_senpai5 = m_tugOfWarRoot.transform.FindChild("MIDDLE_CENTER/start/4").GetChild(0);
        m_senpai5anim = m_senpai5.GetComponent<Animator>();
        m_senpai6 = m_tugOfWarRoot.transform.FindChild("MIDDLE_CENTER/start/5").GetChild(0);
        m_senpai6anim = m_senpai6.GetComponent<Animator>();

        if(m_senpai1anim.animation == null || m_senpai1anim.animation.name != "TugOfWarIdle")
        {
            // Starts the idle clip at a random point up to 0.15 of its length, so the six models
            // are not in step.
            m_senpai1anim.Play("TugOfWarIdle", 0, Random.Range(0f, 0.15f));
        }

        if (m_senpai2anim.animation == null || m_senpai2anim.animation.name != "TugOfWarIdle")
        {
            m_senpai2anim.Play("TugOfWarIdle", 0, Random.Range(0f, 0.15f));
        }

        if (m_senpai3anim.animation == null || m_senpai3anim.animation.name != "TugOfWarIdle")
        {
            m_senpai3anim.Play("TugOfWarIdle", 0, Random.Range(0f, 0.15f));
        }

        if (m_senpai4anim.animation == null || m_senpai4anim.animation.name != "TugOfWarIdle")
        {
            m_senpai4anim.Play("TugOfWarIdle", 0, Random.Range(0f, 0.15f));
        }

        if (m_senpai5anim.animation == null || m_senpai5anim.animation.name != "TugOfWarIdle")
        {
            m_senpai5anim.Play("TugOfWarIdle", 0, Random.Range(0f, 0.15f));
        }

        if (m_senpai6anim.animation == null || m_senpai6anim.animation.name != "TugOfWarIdle")
        {
            m_senpai6anim.Play("TugOfWarIdle", 0, Random.Range(0f, 0.15f));
        }

        m_senpai1anim.speed = 1;
        m_senpai2anim.speed = 1;
        m_senpai3anim.speed = 1;
        m_senpai4anim.speed = 1;
        m_senpai5anim.speed = 1;
        m_senpai6anim.speed = 1;

        // The bar starts centred at 10 of 20 and the rope returns to its starting shake state.
        m_currentBar = 10;
        m_maxBar = 20;
        m_ropeLock = 0;
        m_ropeDirection = 0;
        m_ropeTimer = 0.5f;
        m_ropeModifier = 1;

        UtilityLib.SafeSetActive(m_tugOfWarMenuObj.gameObject, false);
        m_tugOfWarMenu.IsEnabled = false;

        UtilityLib.SafeSetActive(m_tugOfWarResetObj.gameObject, false);
        m_tugOfWarReset.IsEnabled = false;

        UtilityLib.SafeSetActive(m_tugOfWarScreenshotObj.gameObject, false);
        m_tugOfWarScreenshot.IsEnabled = false;

        m_state = State.TUGOFWAR;

        // Tutorial Update
        UtilityLib.SafeSetActive(m_tapToContinueText.transform, true);
        UtilityLib.SafeSetActive(m_gameTitleText.transform, true);
        UtilityLib.SafeSetActive(m_instructionsText.transform, true);
        UtilityLib.ChangeText(m_gameTitleText, Translator.Translate(Translator.WordType.EXTRA158));
        UtilityLib.ChangeText(m_instructionsText, Translator.Translate(Translator.WordType.EXTRA163));

        UtilityLib.SafeSetActive(m_preScreen, true);
        UtilityLib.SafeSetActive(m_tugOfWarRoot.gameObject, true);
    }

    private void _OnPressPyramid()
    {
        // Starts or restarts a pyramid; any model still in a slot goes back to a face button
        // first: top to button 1, middle-left 2, middle-right 3, bottom-left 4, bottom-middle 5,
        // bottom-right 6.
        UtilityLib.SafeSetActive(m_eventCountTrans, false);

        UtilityLib.SafeSetActive(m_pyramidStars, false);
        UtilityLib.SafeSetActive(m_pyramidLogo, false);
        UtilityLib.SafeSetActive(m_tugOfWarObj.gameObject, false);
        UtilityLib.SafeSetActive(m_runningObj.gameObject, false);
        UtilityLib.SafeSetActive(m_pyramidObj.gameObject, false);

        // Reset senpai buttons
        if (m_top.childCount > 0)
        {
            m_top.GetChild(0).parent = m_senpaiBtn1.transform;
            m_senpaiBtn1.transform.GetChild(0).localPosition = Vector3.zero;
        }

        if (m_middleLeft.childCount > 0)
        {
            m_middleLeft.GetChild(0).parent = m_senpaiBtn2.transform;
            m_senpaiBtn2.transform.GetChild(0).localPosition = Vector3.zero;
        }

        if (m_middleRight.childCount > 0)
        {
            m_middleRight.GetChild(0).parent = m_senpaiBtn3.transform;
            m_senpaiBtn3.transform.GetChild(0).localPosition = Vector3.zero;
        }

        if (m_bottomLeft.childCount > 0)
        {
            m_bottomLeft.GetChild(0).parent = m_senpaiBtn4.transform;
            m_senpaiBtn4.transform.GetChild(0).localPosition = Vector3.zero;
        }

        if (m_bottomMiddle.childCount > 0)
        {
            m_bottomMiddle.GetChild(0).parent = m_senpaiBtn5.transform;
            m_senpaiBtn5.transform.GetChild(0).localPosition = Vector3.zero;
        }

        if (m_bottomRight.childCount > 0)
        {
            m_bottomRight.GetChild(0).parent = m_senpaiBtn6.transform;
            m_senpaiBtn6.transform.GetChild(0).localPosition = Vector3.zero;
        }   

        UtilityLib.SafeSetActive(m_pyramidMenuObj.gameObject, false);
        UtilityLib.SafeSetActive(m_pyramidScreenshotObj.gameObject, false);
        UtilityLib.SafeSetActive(m_pyramidResetObj.gameObject, false);
        // The models are then placed under the start slots, and each animator begins on the lift
        // clip.
        _AddPyramidSenpai();

        m_senpai1 = m_pyramidRoot.transform.FindChild("MIDDLE_CENTER/start/0/GameObject").GetChild(0);
        m_senpai1anim = m_senpai1.GetComponent<Animator>();
        m_senpai1anim.Play("PyramidLift");

        m_senpai2 = m_pyramidRoot.transform.FindChild("MIDDLE_CENTER/start/1/GameObject").GetChild(0);
        m_senpai2anim = m_senpai2.GetComponent<Animator>();
        m_senpai2anim.Play("PyramidLift");

        m_senpai3 = m_pyramidRoot.transform.FindChild("MIDDLE_CENTER/start/2/GameObject").GetChild(0);
        m_senpai3anim = m_senpai3.GetComponent<Animator>();
        m_senpai3anim.Play("PyramidLift");

        m_senpai4 = m_pyramidRoot.transform.FindChild("MIDDLE_CENTER/start/3/GameObject").GetChild(0);
        m_senpai4anim = m_senpai4.GetComponent<Animator>();
        m_senpai4anim.Play("PyramidLift");

        m_senpai5 = m_pyramidRoot.transform.FindChild("MIDDLE_CENTER/start/4/GameObject").GetChild(0);
        m_senpai5anim = m_senpai5.GetComponent<Animator>();
        m_senpai5anim.Play("PyramidLift");

        m_senpai6 = m_pyramidRoot.transform.FindChild("MIDDLE_CENTER/start/5/GameObject").GetChild(0);
        m_senpai6anim = m_senpai6.GetComponent<Animator>();
        m_senpai6anim.Play("PyramidLift");


        // The silhouettes cross-fade until the first bottom placement.
        m_animateSilhouette = true;
        UtilityLib.SafeSetActive(m_pyramidGuide, true);

        m_state = State.PYRAMID;

        // Tutorial Update
        UtilityLib.SafeSetActive(m_tapToContinueText.transform, true);
        UtilityLib.SafeSetActive(m_gameTitleText.transform, true);
        UtilityLib.SafeSetActive(m_instructionsText.transform, true);
        UtilityLib.ChangeText(m_gameTitleText, Translator.Translate(Translator.WordType.EXTRA159));
        UtilityLib.ChangeText(m_instructionsText, Translator.Translate(Translator.WordType.EXTRA164));

        UtilityLib.SafeSetActive(m_preScreen, true);
        UtilityLib.SafeSetActive(m_pyramidRoot.gameObject, true);
    }

    private void _OnPressRunning()
    {

        // Starts or restarts a race: runner 1 stands at x 0 and runners 2 to 6 wait at x -600, all
        // frozen on the start pose.
        UtilityLib.SafeSetActive(m_eventCountTrans, false);

        UtilityLib.SafeSetActive(m_tugOfWarObj.gameObject, false);
        UtilityLib.SafeSetActive(m_runningObj.gameObject, false);
        UtilityLib.SafeSetActive(m_pyramidObj.gameObject, false);
        UtilityLib.SafeSetActive(m_runningStars.gameObject, false);
        UtilityLib.SafeSetActive(m_runningLogo, false);
        _AddRunningSenpai();

        m_senpai1 = m_runningRoot.transform.FindChild("MIDDLE_CENTER/start/0").GetChild(0);
        m_senpai1.parent.localPosition = new Vector3(0, -150, 0);
        m_senpai1anim = m_senpai1.GetComponent<Animator>();
        m_senpai2 = m_runningRoot.transform.FindChild("MIDDLE_CENTER/start/1").GetChild(0);
        m_senpai2.parent.localPosition = new Vector3(-600, -150, 0);
        m_senpai2anim = m_senpai2.GetComponent<Animator>();
        m_senpai3 = m_runningRoot.transform.FindChild("MIDDLE_CENTER/start/2").GetChild(0);
        m_senpai3.parent.localPosition = new Vector3(-600, -150, 0);
        m_senpai3anim = m_senpai3.GetComponent<Animator>();
        m_senpai4 = m_runningRoot.transform.FindChild("MIDDLE_CENTER/start/3").GetChild(0);
        m_senpai4.parent.localPosition = new Vector3(-600, -150, 0);
        m_senpai4anim = m_senpai4.GetComponent<Animator>();
        m_senpai5 = m_runningRoot.transform.FindChild("MIDDLE_CENTER/start/4").GetChild(0);
        m_senpai5.parent.localPosition = new Vector3(-600, -150, 0);
        m_senpai5anim = m_senpai5.GetComponent<Animator>();
        m_senpai6 = m_runningRoot.transform.FindChild("MIDDLE_CENTER/start/5").GetChild(0);
        m_senpai6.parent.localPosition = new Vector3(-600, -150, 0);
        m_senpai6anim = m_senpai6.GetComponent<Animator>();

        m_senpai1anim.Play("RunningStart");
        m_senpai2anim.Play("RunningStart");
        m_senpai3anim.Play("RunningStart");
        m_senpai4anim.Play("RunningStart");
        m_senpai5anim.Play("RunningStart");
        m_senpai6anim.Play("RunningStart");
        m_senpai1anim.speed = 0;
        m_senpai2anim.speed = 0;
        m_senpai3anim.speed = 0;
        m_senpai4anim.speed = 0;
        m_senpai5anim.speed = 0;
        m_senpai6anim.speed = 0;
        m_currentRunnerAnimation = m_senpai1anim;

        // Bar 0 of 90, so each runner covers 15 before the next takes over.
        m_currentBar = 0;
        m_maxBar = 90;

        UtilityLib.SafeSetActive(m_runningRunLeftObj.gameObject, true);
        UtilityLib.SafeSetActive(m_runningRunRightObj.gameObject, true);

        UtilityLib.SafeSetActive(m_runningMenuObj.gameObject, false);
        m_runningMenu.IsEnabled = false;

        UtilityLib.SafeSetActive(m_runningResetObj.gameObject, false);
        m_runningReset.IsEnabled = false;

        UtilityLib.SafeSetActive(m_runningScreenshotObj.gameObject, false);
        m_runningScreenshot.IsEnabled = false;

        UtilityLib.SafeSetActive(m_runningRunLeftCover, false);
        // The right side starts covered, so the first counted press has to be on the left.
        UtilityLib.SafeSetActive(m_runningRunRightCover, true);

        // Set head properly
        SVGAsset sa = m_senpai1.FindChild("torso/head").GetComponent<SVGRenderer>().vectorGraphics;
        // The progress marker starts with the first runner's head graphic.
        m_headRenderer.vectorGraphics = sa;

        // The finish line is parked off to the right at x 620 until RUNNING_END slides it in.
        m_finishLine.transform.localPosition = new Vector3(620, 50, 0);
        m_state = State.RUNNING;

        // Tutorial Update
        UtilityLib.SafeSetActive(m_tapToContinueText.transform, true);
        UtilityLib.SafeSetActive(m_gameTitleText.transform, true);
        UtilityLib.SafeSetActive(m_instructionsText.transform, true);
        UtilityLib.ChangeText(m_gameTitleText, Translator.Translate(Translator.WordType.EXTRA157));
        UtilityLib.ChangeText(m_instructionsText, Translator.Translate(Translator.WordType.EXTRA165));

        UtilityLib.SafeSetActive(m_preScreen, true);
        UtilityLib.SafeSetActive(m_runningRoot.gameObject, true);
    }

    private void _OnPressRun()
    {
        // Sets one second of sprint and a two-second finger delay; it does not check or swap the
        // covers.
        m_sprint = 1;
        m_fingerTimer = 2f;
        UtilityLib.SafeSetActive(m_runningFinger.gameObject, false);
    }

    private void _OnPressRunLeft()
    {
        // Accepted only while the left side is uncovered; it then covers left, uncovers right and
        // moves the finger to the right button, so pressing left twice counts once and left then
        // right counts twice.
        if (m_runningRunLeftCover.activeSelf == true)
        {
            return;
        }

        UtilityLib.SafeSetActive(m_runningRunLeftCover, true);
        UtilityLib.SafeSetActive(m_runningRunRightCover, false);

        m_runningFinger.position = m_runningRunRightObj.position;

        m_sprint = 1;
        m_fingerTimer = 2f;
        UtilityLib.SafeSetActive(m_runningFinger.gameObject, false);
    }

    private void _OnPressRunRight()
    {
        // Mirror of the left handler: accepted only while the right side is uncovered.
        if (m_runningRunRightCover.activeSelf == true)
        {
            return;
        }

        UtilityLib.SafeSetActive(m_runningRunLeftCover, false);
        UtilityLib.SafeSetActive(m_runningRunRightCover, true);

        m_runningFinger.position = m_runningRunLeftObj.position;

        m_sprint = 1;
        m_fingerTimer = 2f;
        UtilityLib.SafeSetActive(m_runningFinger.gameObject, false);
    }

    private void _OnPressSenpai1()
    {

    }
    
    private void _OnOverSenpai1()
    {
        // Picks up button 1's first child, the GameObject holder carrying the model, but only when
        // the button still holds it and no drag is already running; _UpdateInputPyramid clears
        // m_sourceSpot on release.
        if (m_senpaiBtn1.transform.childCount == 0)
        {
            return;
        }

        if (m_sourceSpot == null)
        {
            m_sourceSpot = m_senpaiBtn1.transform;
            m_senpaiBeingDragged = m_senpaiBtn1.transform.GetChild(0);
        }
    }

    private void _OnPressSenpai2()
    {

    }

    private void _OnOverSenpai2()
    {
        // Same pick-up as button 1, for button 2.
        if (m_senpaiBtn2.transform.childCount == 0)
        {
            return;
        }

        if (m_sourceSpot == null)
        {
            m_sourceSpot = m_senpaiBtn2.transform;
            m_senpaiBeingDragged = m_senpaiBtn2.transform.GetChild(0);
        }
    }

    private void _OnPressSenpai3()
    {

    }

    private void _OnOverSenpai3()
    {
        // Same pick-up as button 1, for button 3.
        if (m_senpaiBtn3.transform.childCount == 0)
        {
            return;
        }

        if (m_sourceSpot == null)
        {
            m_sourceSpot = m_senpaiBtn3.transform;
            m_senpaiBeingDragged = m_senpaiBtn3.transform.GetChild(0);
        }
    }

    private void _OnPressSenpai4()
    {

    }

    private void _OnOverSenpai4()
    {
        // Same pick-up as button 1, for button 4.
        if (m_senpaiBtn4.transform.childCount == 0)
        {
            return;
        }

        if (m_sourceSpot == null)
        {
            m_sourceSpot = m_senpaiBtn4.transform;
            m_senpaiBeingDragged = m_senpaiBtn4.transform.GetChild(0);
        }
    }

    private void _OnPressSenpai5()
    {

    }

    private void _OnOverSenpai5()
    {
        // Same pick-up as button 1, for button 5.
        if (m_senpaiBtn5.transform.childCount == 0)
        {
            return;
        }

        if (m_sourceSpot == null)
        {
            m_sourceSpot = m_senpaiBtn5.transform;
            m_senpaiBeingDragged = m_senpaiBtn5.transform.GetChild(0);
        }
    }

    private void _OnPressSenpai6()
    {

    }

    private void _OnOverSenpai6()
    {
        // Same pick-up as button 1, for button 6.
        if (m_senpaiBtn6.transform.childCount == 0)
        {
            return;
        }

        if (m_sourceSpot == null)
        {
            m_sourceSpot = m_senpaiBtn6.transform;
            m_senpaiBeingDragged = m_senpaiBtn6.transform.GetChild(0);
        }
    }

    private void _OnPressOK()
    {

    }

    private void _OnPressNext()
    {

    }

    /// <summary>
    /// Called when the player wants to exit the scene.
    /// </summary>
    public void _OnPressBack()
    {
        // Used by the scene's back arrow and each game's menu button; it hides the instructions
        // and all three game roots, then reopens the selection UI in MENU from a LOCK state or
        // exits the scene from any other state.
        UtilityLib.SafeSetActive(m_preScreen, false);

        // Reset everything
        UtilityLib.SafeSetActive(m_tugOfWarRoot.gameObject, false);
        UtilityLib.SafeSetActive(m_pyramidRoot.gameObject, false);
        UtilityLib.SafeSetActive(m_runningRoot.gameObject, false);

        switch (m_state)
        {
            case(State.PYRAMID_LOCK):
            case (State.TUGOFWAR_LOCK):
            case (State.RUNNING_LOCK):
                UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("MIDDLE_CENTER/selection").gameObject, true);
                m_state = State.MENU;
                break;
            default:
                SceneManager.Instance.ExitCurrentScene();
                break;
        }
    }

    /// <summary>
    /// Called when the screenshot has been click and the player just wants to exit the screen
    /// </summary>
    public void _OnPressScreenshotBack()
    {
        // Called from the popup's back arrow: hides the game roots, shows the selection UI,
        // rebuilds the roster models and lands on MENU, the game panel, keeping the same team.
        _UnpauseScene();

        // Reset everything
        UtilityLib.SafeSetActive(m_tugOfWarRoot.gameObject, false);
        UtilityLib.SafeSetActive(m_runningRoot.gameObject, false);
        UtilityLib.SafeSetActive(m_pyramidRoot.gameObject, false);

        UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("MIDDLE_CENTER/selection").gameObject, true);

        _ReturnToRoster();

        m_state = State.MENU;
    }

    /// <summary>
    /// Called when the screenshot has been click and the player just wants to play again
    /// </summary>
    public void _OnPressPlayAgain()
    {
        // Called from the popup's delete button and device back key: like _OnPressScreenshotBack,
        // but it shows the days-left strip and lands on SENPAI_SELECTION, whose case slides the
        // character panel back in.
        _UnpauseScene();

        // Reset everything
        UtilityLib.SafeSetActive(m_tugOfWarRoot.gameObject, false);
        UtilityLib.SafeSetActive(m_runningRoot.gameObject, false);
        UtilityLib.SafeSetActive(m_pyramidRoot.gameObject, false);

        UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("MIDDLE_CENTER/selection").gameObject, true);

        UtilityLib.SafeSetActive(m_eventCountTrans, true);

        _ReturnToRoster();

        m_state = State.SENPAI_SELECTION;
    }

    private void _OnScreenShotButtonPress()
    {
        // End-of-game step: UIManager.IsActive is set to false here and back to true in
        // _OnCaptureDone, and the instructions are hidden.
        m_currState = PhotoState.NONE;
        UIManager.IsActive = false;

        UtilityLib.SafeSetActive(m_preScreen, false);

        int prizeIndex = -1;
        bool doPrize = false;

        // The current state chooses the game: its logo shows, its buttons, stars and finger hide,
        // and its prize index is 0 pyramid, 1 running or 2 tug of war; any other state keeps index
        // -1 and no prize, going straight to the capture.
        switch (m_state)
        {
            case State.PYRAMID:
            case State.PYRAMID_END:
            case State.PYRAMID_LOCK:
                UtilityLib.SafeSetActive(m_pyramidLogo, true);
                UtilityLib.SafeSetActive(m_pyramidResetObj.gameObject, false);
                UtilityLib.SafeSetActive(m_pyramidScreenshotObj.gameObject, false);
                UtilityLib.SafeSetActive(m_pyramidMenuObj.gameObject, false);
                UtilityLib.SafeSetActive(m_pyramidStars.gameObject, false);
                UtilityLib.SafeSetActive(m_pyramidFinger.gameObject, false);
                UtilityLib.SafeSetActive(m_pyramidFingerGuide.gameObject, false);
                prizeIndex = 0;
                doPrize = !DataManager.Instance.HasDoneMiniGame(0);
                break;
            case State.RUNNING:
            case State.RUNNING_END:
            case State.RUNNING_LOCK:
                UtilityLib.SafeSetActive(m_runningLogo, true);
                UtilityLib.SafeSetActive(m_runningResetObj.gameObject, false);
                UtilityLib.SafeSetActive(m_runningScreenshotObj.gameObject, false);
                UtilityLib.SafeSetActive(m_runningMenuObj.gameObject, false);
                UtilityLib.SafeSetActive(m_runningStars.gameObject, false);
                UtilityLib.SafeSetActive(m_runningFinger.gameObject, false);
                prizeIndex = 1;
                doPrize = !DataManager.Instance.HasDoneMiniGame(1);
                break;
            case State.TUGOFWAR:
            case State.TUGOFWAR_END:
            case State.TUGOFWAR_LOCK:
                UtilityLib.SafeSetActive(m_tugOfWarLogo, true);
                UtilityLib.SafeSetActive(m_tugOfWarResetObj.gameObject, false);
                UtilityLib.SafeSetActive(m_tugOfWarScreenshotObj.gameObject, false);
                UtilityLib.SafeSetActive(m_tugOfWarMenuObj.gameObject, false);
                UtilityLib.SafeSetActive(m_tugOfWarRopeToPull.gameObject, false);
                UtilityLib.SafeSetActive(m_tugOfWarStars.gameObject, false);
                UtilityLib.SafeSetActive(m_tugOfWarFinger.gameObject, false);
                prizeIndex = 2;
                doPrize = !DataManager.Instance.HasDoneMiniGame(2);
                break;
        }

        // Check if display prize
        if (doPrize == true)
        {
            // A first finish of this game shows its prize before the capture.
            Debug.Log("I BLOCK YOU!");
            _ShowPrize(prizeIndex);
            // Written after _ShowPrize returns; the switch to PRIZE_LOCK happens later in an
            // animation callback, so the saved value is still the game state.
            m_prevState = m_state;
        }
        else
        {
            // The pyramid root is enlarged to 1.2 for the capture whichever game ran, and restored
            // in _OnCaptureDone.
            m_pyramidScale = m_pyramidRoot.localScale;
            m_pyramidRoot.localScale = new Vector3(1.2f, 1.2f, 1);

            // Capture screenshot
            UILib.CreateScreenshot(_OnCaptureDone);
        }
    }

    private void _ShowPrize(int index)
    {
        UtilityLib.SafeSetActive(m_prizeTransform, true);
        // The game is marked done before anything else, so its prize appears once.
        DataManager.Instance.SetHasDoneMiniGame(index, true);

        // Each index unlocks a fixed cafe item (list entries 83, 84 and 85) and shows its name and
        // picture; other indexes show no item.
        switch (index)
        {
            case 0:
                Item a = GameManager.Instance.GetCafe.ItemList[83];
                UtilityLib.ChangeText(m_prizeName, a.ItemName);
                UtilityLib.ChangeSprite(m_prizeImage, ResourceLoader.GetResource(SpriteID.FirstAidStation));
                a.UnlockItem(true);
                break;
            case 1:
                Item b = GameManager.Instance.GetCafe.ItemList[84];
                UtilityLib.ChangeText(m_prizeName, b.ItemName);
                UtilityLib.ChangeSprite(m_prizeImage, ResourceLoader.GetResource(SpriteID.StretchingMat));
                b.UnlockItem(true);
                break;
            case 2:
                Item c = GameManager.Instance.GetCafe.ItemList[85];
                UtilityLib.ChangeText(m_prizeName, c.ItemName);
                UtilityLib.ChangeSprite(m_prizeImage, ResourceLoader.GetResource(SpriteID.RacePracticeArea));
                c.UnlockItem(true);
                break;
            default:
                break;
        }

        // Name, image (to 0.6) and stars grow over 0.5 s; when the stars finish, tap-to-continue
        // appears and PRIZE_LOCK starts.
        AnimationLib.LerpLocalScaleGameObject(m_prizeName.gameObject, Vector3.one, 0.5f);
        AnimationLib.LerpLocalScaleGameObject(m_prizeImage.gameObject, Vector3.one * 0.6f, 0.5f);
        AnimationBehavior abE = AnimationLib.LerpLocalScaleGameObject(m_prizeStars.gameObject, Vector3.one, 0.5f);
        abE.onEnd = delegate
        {
            UtilityLib.SafeSetActive(m_prizeTaptoCont.transform, true);
            m_state = State.PRIZE_LOCK;
        };
    }

    private void _EndShowPrize()
    {
        // After the prize closes, the state saved before the prize comes back and the screenshot is
        // taken the same way as on the no-prize path in _OnScreenShotButtonPress.
        m_state = m_prevState;

        // The prize pieces go back to scale zero so the next _ShowPrize can grow them again.
        UtilityLib.SafeSetActive(m_prizeTransform, false);
        UtilityLib.SafeSetActive(m_prizeTaptoCont.transform, false);
        m_prizeStars.localScale = Vector3.zero;
        m_prizeName.transform.localScale = Vector3.zero;
        m_prizeImage.transform.localScale = Vector3.zero;

        // Same capture preparation as the no-prize path: the pyramid scale is saved before it is
        // enlarged.
        m_pyramidScale = m_pyramidRoot.localScale;
        m_pyramidRoot.localScale = new Vector3(1.2f, 1.2f, 1);

        UILib.CreateScreenshot(_OnCaptureDone);

    }

    private void _OnCaptureDone(Texture2D t)
    {
        // Without a SceneManager it returns before restoring the pyramid scale and
        // UIManager.IsActive.
        if (SceneManager.Instance == null)
        {
            return;
        }

        m_pyramidRoot.localScale = m_pyramidScale;
        UIManager.IsActive = true;
        // Passes the four params PicturePopupScene expects, in order: popup root, small-photo flag
        // (true only in CHOOSING_SIZE_LOCATION), captured texture and m_saveIndex.
        SceneManager.Instance.SetCurrentSceneChild<PicturePopupScene>(m_popupObj, m_currState == PhotoState.CHOOSING_SIZE_LOCATION, t, m_saveIndex);
    }
}
