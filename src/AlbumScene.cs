/*
 * Shows one character's photo album as eight pages of five photo slots. The player can page
 * through it with the arrows or a horizontal swipe, select a photo and share it to Twitter or
 * Facebook, mark up to two favourites, and check photos for deletion in a separate delete mode.
 * _InitializeScene wires the buttons of the album prefab to the handlers below, ends delete mode
 * to set the starting state and fills page 0; page changes and unpausing redraw through
 * _UpdateScreen. Photos are addressed by a global index, page * 5 + slot, which links slot
 * presses, favourites, the delete list and the share calls to DataManager. The nested ImageUIObj
 * drives one slot's visuals, and AlbumConfirmPopupScene is a child scene that asks before deleting
 * and then calls back into _OnDeletePhotos.
 */
using UnityEngine;
using System.Collections.Generic;
using SVGImporter;
using PRIRORA.UI;
using Facebook.MiniJSON;

public class AlbumScene : Scene
{
    /// <summary>
    /// Limits next-page navigation and is the denominator of the page label. With five photos per
    /// page, the album covers global indices 0 to 39.
    /// </summary>
    private const int MAX_PAGES = 8;
    /// <summary>
    /// This is also the number of slot objects looked up under the photo root, which are named "0"
    /// to "4", and the multiplier in every page-to-global index conversion.
    /// </summary>
    private const int MAX_PHOTOS_PER_PAGE = 5;

    private GameObject m_rootObj;

    /// <summary>
    /// Character whose photos, favourites and shared posts this album handles. It comes from the
    /// scene's single parameter.
    /// </summary>
    private int m_charIndex;
    private ImageUIObj[] m_imageObjs;
    private UIButton[] m_buttonObjs;
    /// <summary>
    /// Two global photo indices marked as favourites, where -1 means the entry is empty.
    /// _OnPhotoPress edits the array in place and writes both entries back through
    /// DataManager.SetFavPhotos.
    /// </summary>
    private int[] m_favIndices;
    /// <summary>
    /// Global indices of photos checked for deletion, stored as strings. Checks survive page
    /// changes within one delete session, and _EndDeleteMode replaces the list with an empty one.
    /// </summary>
    private List<string> m_delList;
    private bool m_isInDelMode;
    /// <summary>
    /// Slot number (0 to 4, not a global index) of the highlighted photo, or -1 when nothing is
    /// selected. The share handlers combine it with the current page to find the photo.
    /// </summary>
    private int m_selectedPhotoIndex = -1;

    private TMPro.TextMeshPro m_pageTextMesh;
    private SVGRenderer m_trashRend;

    /// <summary>
    /// Four mode-dependent objects, filled by the setup blocks below: 0 is the delete button and 1
    /// the cancel button, both shown in delete mode. 2 is the Twitter button and 3 the Facebook
    /// button, shown once a photo is selected outside delete mode.
    /// </summary>
    private GameObject[] m_deleteModeObj;

    /// <summary>
    /// Zero-based page, kept between 0 and MAX_PAGES - 1 by the next and previous handlers. The
    /// label shows it plus one.
    /// </summary>
    private int m_currentPageIndex;

    private List<TMPro.TextMeshPro> m_TMPList;
    private TMPro.TextMeshPro m_screenTitleTMP;
    private TMPro.TextMeshPro m_cancelButtonTMP;
    private TMPro.TextMeshPro m_cancelButtonTMP2;
    private TMPro.TextMeshPro m_deleteButtonTMP;
    private TMPro.TextMeshPro m_deleteButtonTMP2;

    /// <summary>
    /// Requires exactly one parameter, the character index. If the parameters are wrong,
    /// DataManager is absent or the root prefab does not load, it returns early and leaves fields
    /// null, and _HasInitializeScene then reports the scene as not initialized.
    /// </summary>
    protected override void _InitializeScene(params object[] param)
    {
        m_TMPList = new List<TMPro.TextMeshPro>();

        // Check if more than 1 param is entered. Must contain index right now.
        if (param == null || param.Length != 1 || DataManager.Instance == null)
            return;

        // A direct unboxing cast, so the parameter must be a boxed int.
        m_charIndex = (int)param[0];

        m_favIndices = DataManager.Instance.GetFavPhotoIndices(m_charIndex);
        m_rootObj = ResourceLoader.GetResource(PrefabID.AlbumRoot);
        if (m_rootObj == null)
            return;

        //Setup bg
        Transform bg_trans = m_rootObj.transform.FindChild("bg");
        // Scales the background so its world size equals the screen's pixel width and height,
        // covering the whole view.
        UtilityLib.SetLossyScale(bg_trans, new Vector3(Screen.width, Screen.height, 1.0f));
        UILib.AutoPositionOnScreen(m_rootObj.transform);

        m_delList = new List<string>();

        //Initialize image selections
        Transform photoRootTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/photo root");
        if (photoRootTrans != null)
        {
            m_imageObjs = new ImageUIObj[MAX_PHOTOS_PER_PAGE];
            m_buttonObjs = new UIButton[MAX_PHOTOS_PER_PAGE];
            for (int i = 0; i < MAX_PHOTOS_PER_PAGE; i++)
            {
                Transform objTrans = photoRootTrans.FindChild(i.ToString());
                if (objTrans != null)
                {
                    // Copies the loop counter so each press delegate captures its own slot number
                    // instead of the final value of i.
                    int localIndex = i;

                    // Add new button
                    m_buttonObjs[i] = UILib.AddDefaultButton(objTrans, delegate () { _OnPhotoPress(localIndex); });
                    // Slot presses get no hover animation; the highlight object shows the
                    // selection instead.
                    m_buttonObjs[i].SetAnimation(UIButton.HoverAnimTypes.NONE, null, null, null);

                    // The slot index given here comes back from the slot's checkbox through
                    // _OnCheckButtonPress, so the scene knows which slot was toggled.
                    m_imageObjs[i] = new ImageUIObj(objTrans, localIndex, _OnCheckButtonPress);
                }
            }

            // Draws the stars for page 0 as soon as the slot wrappers exist.
            _UpdateShownFav();
        }

        // Setup upper center screen title text
        Transform screenTitleTrans = m_rootObj.transform.FindChild("UPPER_CENTER/text");
        if (screenTitleTrans != null)
        {
            m_screenTitleTMP = screenTitleTrans.GetComponent<TMPro.TextMeshPro>();
            UtilityLib.ChangeText(m_screenTitleTMP, Translator.Translate(Translator.WordType.SENPAILIST11));
			m_TMPList.Add(m_screenTitleTMP);
        }

        // Setup Back Button
        Transform backButtonTrans = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
        if (backButtonTrans != null)
        {
            // The back button saves and leaves the scene; the device back button takes the same
            // path through OnDeviceBackButtonPress.
            UIButton button = UILib.AddDefaultButton(backButtonTrans, _OnBackButtonPress);
            button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
                ResourceLoader.GetResource(SVGAssetID.BackButtonPress), null);
        }

        // Setup Prev Button
        Transform leftArrowTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/left arrow");
        if (leftArrowTrans != null)
        {
            UIButton button = UILib.AddDefaultButton(leftArrowTrans, _OnPrevButtonPress);
            button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
                ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress), null);
        }

        // Setup Next Button
        Transform rightArrowTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/right arrow");
        if (rightArrowTrans != null)
        {
            UIButton button = UILib.AddDefaultButton(rightArrowTrans, _OnNextButtonPress);
            button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
                ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress), null);
        }

        // Setup Page Number Text
        Transform pageNumTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/page number");
        if (pageNumTrans != null)
        {
            m_pageTextMesh = pageNumTrans.GetComponent<TMPro.TextMeshPro>();
			m_TMPList.Add(m_pageTextMesh);
        }

        // Setup Trash Button Toggle
        Transform trashButtonTrans = m_rootObj.transform.FindChild("UPPER_RIGHT/trash button");
        if (trashButtonTrans != null)
        {
            UIButton button = UILib.AddDefaultButton(trashButtonTrans, _OnTrashButtonPress);
            button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
                ResourceLoader.GetResource(SVGAssetID.DeleteButtonPress), null);

            m_trashRend = trashButtonTrans.GetComponent<SVGRenderer>();
        }

        // Sized for the four mode buttons set up below. A button missing from the prefab leaves
        // its entry null.
        m_deleteModeObj = new GameObject[4];
        // The confirmation popup starts hidden. popupRoot is captured by the delete button's
        // delegate and handed to AlbumConfirmPopupScene, which shows it.
        Transform popupRoot = m_rootObj.transform.FindChild("MIDDLE_CENTER/Popup");
        if (popupRoot != null)
        {
            popupRoot.gameObject.SetActive(false);
        }
        
        // Setup Delete Button
        Transform deleteButtonTrans = m_rootObj.transform.FindChild("LOWER_RIGHT/delete button");
        if (deleteButtonTrans != null)
        {
            // Opens the confirmation popup as a child scene only when at least one photo is
            // checked. The popup receives its root object and _OnDeletePhotos, which it calls once
            // the player confirms.
            UIButton button = UILib.AddDefaultButton(deleteButtonTrans, delegate() { 
				if (SceneManager.Instance != null &&
					m_delList != null &&
					m_delList.Count > 0)
				{
					SceneManager.Instance.SetCurrentSceneChild<AlbumConfirmPopupScene>(new object[]{
						popupRoot, new AlbumConfirmPopupScene.OnDeleteDeleg(_OnDeletePhotos) });
				}
            });
			
            button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
                ResourceLoader.GetResource(SVGAssetID.RedButtonPress), null);
			
            // The button carries its label twice, on "text" and on the nested "text/text", and
            // both get the translated word.
            Transform textTrans = deleteButtonTrans.FindChild("text");
            m_deleteButtonTMP = textTrans.GetComponent<TMPro.TextMeshPro>();
            UtilityLib.ChangeText(m_deleteButtonTMP, Translator.Translate(Translator.WordType.DELETE));
            m_TMPList.Add(m_deleteButtonTMP);

            Transform textTransChild = deleteButtonTrans.FindChild("text/text");
            m_deleteButtonTMP2 = textTransChild.GetComponent<TMPro.TextMeshPro>();
            UtilityLib.ChangeText(m_deleteButtonTMP2, Translator.Translate(Translator.WordType.DELETE));
            m_TMPList.Add(m_deleteButtonTMP2);

            Transform icon = deleteButtonTrans.FindChild("icon");
            
            MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();
	        // Hover-off restores the raised text and icon positions and draws the outer label.
	        // Hover-over lowers both and disables only the outer label's renderer, so the nested
	        // copy keeps drawing at the pressed position.
	        button.HoverOffDeleg = delegate()
	        {
	            textTrans.localPosition = new Vector3(23.0f, 5.02002f, 0.0f);
                icon.localPosition = new Vector3(-67.5f, 9.5f, 0.0f);
	            textMesh.enabled = true;
	        };
	        
	        button.HoverOverDeleg = delegate()
	        {
	            textTrans.localPosition = new Vector3(23.0f, -3.48f, 0.0f);
                icon.localPosition = new Vector3(-67.5f, -2.5f, 0.0f);
	            textMesh.enabled = false;
	        };

            m_deleteModeObj[0] = deleteButtonTrans.gameObject;
        }

        // Setup Cancel Button
        Transform cancelButtonTrans = m_rootObj.transform.FindChild("LOWER_LEFT/cancel button");
        if (cancelButtonTrans != null)
        {
            // Cancel ends delete mode directly, which discards every checked photo.
            UIButton button = UILib.AddDefaultButton(cancelButtonTrans, _EndDeleteMode);
            button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, 
                ResourceLoader.GetResource(SVGAssetID.BlueButtonPress), null);

            Transform textTrans = cancelButtonTrans.FindChild("text");
            m_cancelButtonTMP = textTrans.GetComponent<TMPro.TextMeshPro>();
            UtilityLib.ChangeText(m_cancelButtonTMP, Translator.Translate(Translator.WordType.CANCEL));
			m_TMPList.Add(m_cancelButtonTMP);

            Transform textTransChild = cancelButtonTrans.FindChild("text/text");
            m_cancelButtonTMP2 = textTransChild.GetComponent<TMPro.TextMeshPro>();
            UtilityLib.ChangeText(m_cancelButtonTMP2, Translator.Translate(Translator.WordType.CANCEL));
			m_TMPList.Add(m_cancelButtonTMP2);

            MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();
	        // Same hover pattern as the delete button, without an icon to move.
	        button.HoverOffDeleg = delegate()
	        {
	            textTrans.localPosition = new Vector3(0, 5.0f, 0.0f);
	            textMesh.enabled = true;
	        };
	        
	        button.HoverOverDeleg = delegate()
	        {
	            textTrans.localPosition = new Vector3(0.0f, -3.48f, 0.0f);
	            textMesh.enabled = false;
	        };

            m_deleteModeObj[1] = cancelButtonTrans.gameObject;
        }
        
        // Setup Twitter Share
        Transform twitterButtonTrans = m_rootObj.transform.FindChild("LOWER_LEFT/twitter button");
        if (twitterButtonTrans != null)
        {
            UIButton button = UILib.AddDefaultButton(twitterButtonTrans, _OnTwitterButtonPress);
            button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
                ResourceLoader.GetResource(SVGAssetID.TwitterButtonPress), null);

            // Share buttons are hidden by _EndDeleteMode below and shown only when a photo is
            // selected.
            m_deleteModeObj[2] = twitterButtonTrans.gameObject;
        }

        // Setup FB Share
        Transform fbButtonTrans = m_rootObj.transform.FindChild("LOWER_LEFT/fb button");
        if (fbButtonTrans != null)
        {
            UIButton button = UILib.AddDefaultButton(fbButtonTrans, _OnFBButtonPress);
            button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
                ResourceLoader.GetResource(SVGAssetID.FBButtonPress), null);

            m_deleteModeObj[3] = fbButtonTrans.gameObject;
        }

        Transform finalPopupRoot = m_rootObj.transform.FindChild("MIDDLE_CENTER/Popup");
        if (finalPopupRoot != null)
        {
            finalPopupRoot.gameObject.SetActive(false);
        }

        // Sets the starting state: normal mode, unpressed trash icon, all four mode buttons
        // hidden, and stars and photos drawn for page 0.
        _EndDeleteMode();

        // Labels the first page as "1/8" before the photos are filled.
        _UpdatePageNumber(m_currentPageIndex + 1);
        _PopulateImages();

        // Routes the asynchronous share results to this scene. While it is registered, login,
        // upload and post results arrive in _FBCallback and _TwitterCallback.
        if (FacebookManager.Instance != null)
        {
            FacebookManager.Instance.SetFBDelegate(_FBCallback);
        }

        if (TwitterManager.Instance != null)
        {
            TwitterManager.Instance.SetTwitterCallback(_TwitterCallback);
        }

        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
    }

    /// <summary>
    /// Returns false when any piece the scene depends on is null, for example after an early return
    /// in _InitializeScene or when the prefab lacks the page text or trash button. On success it
    /// starts the fade-out from black.
    /// </summary>
    protected override bool _HasInitializeScene()
    {
        if (UtilityLib.CheckIfOneIsNull(m_rootObj, 
            m_imageObjs, 
            m_buttonObjs, 
            m_favIndices, 
            m_pageTextMesh, 
            m_trashRend, 
            m_deleteModeObj))
        {
            return false;
        }

        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);

        return true;
    }

    /// <summary>
    /// Redraws the current page when the scene resumes after a child scene such as the delete popup
    /// or a share message, because deletions may have changed the photos.
    /// </summary>
    protected override void _UnpauseScene()
    {
        _UpdateScreen();
    }

    protected override void _UpdateScene(float dt)
    {
        _DetectSwipes(dt);
    }

    /// <summary>
    /// X position where the current swipe began. Zero means no swipe is in progress, so one drag
    /// can turn at most one page.
    /// </summary>
    private float m_startSwipePos = 0f;
    /// <summary>
    /// Reads only the first touch. A page turns as soon as the finger has moved more than a tenth
    /// of the screen width from its start, without waiting for release. For example, on a
    /// 1080-pixel-wide screen, a drag from x 600 to x 480 gives -120, beyond 108, so it goes to the
    /// next page; a rightward drag goes back.
    /// </summary>
    private void _DetectSwipes(float dt)
    {
        if (TapHandler.TouchCount < 1)
            return;

        TapHandler.Touch touch = TapHandler.GetTouch(0);
        if (touch.phase == TouchPhase.Began)
        {
            m_startSwipePos = touch.position.x;
        }
        else if (touch.phase != TouchPhase.Canceled && m_startSwipePos != 0f)
        {
            float diff = touch.position.x - m_startSwipePos;
            if (Mathf.Abs(diff) > Screen.width * 0.1f)
            {
                if (diff > 0)
                    _OnPrevButtonPress();
                else
                    _OnNextButtonPress();

                // Clearing the start stops further movement in the same drag from turning more
                // pages.
                m_startSwipePos = 0f;
            }
        }
    }

    /// <summary>
    /// Shows a slot's star when its global index matches either favourite entry. For example, slot
    /// 2 on page 1 is index 7.
    /// </summary>
    private void _UpdateShownFav()
    {
        if (m_imageObjs == null)
            return;

        for (int i = 0; i < MAX_PHOTOS_PER_PAGE; i++)
        {
            int index = m_currentPageIndex * MAX_PHOTOS_PER_PAGE + i;
            m_imageObjs[i].SetFavoriteActive(index == m_favIndices[0] || index == m_favIndices[1]);
        }
    }

    /// <summary>
    /// Ignored in delete mode. A press on a new slot selects it: the old highlight is moved to it
    /// and the share buttons appear. A second press on the already selected slot toggles that photo
    /// as a favourite.
    /// </summary>
    private void _OnPhotoPress(int index)
    {
        if (m_imageObjs == null)
            return;
        if (m_isInDelMode)
            return;

        if (m_selectedPhotoIndex != index)
        {
            if (m_selectedPhotoIndex != -1)
            {
                m_imageObjs[m_selectedPhotoIndex].SetHighlightActive(false);
            }

            m_selectedPhotoIndex = index;
            m_imageObjs[m_selectedPhotoIndex].SetHighlightActive(true);

            if (m_deleteModeObj != null)
            {
                m_deleteModeObj[2].SetActive(true);
                m_deleteModeObj[3].SetActive(true);
            }
        }
        else
        {
            // Global index of the pressed photo, e.g. page 2 slot 3 gives 13.
            int photoIndex = m_currentPageIndex * MAX_PHOTOS_PER_PAGE + index;
            if (m_favIndices != null && DataManager.Instance != null)
            {
                // The photo is not a favourite yet, so it fills the first empty entry. When both
                // entries are taken the press does nothing and nothing is saved, so there are
                // never more than two favourites.
                if (m_favIndices[0] != photoIndex && m_favIndices[1] != photoIndex)
                {
                    if (m_favIndices[0] == -1)
                    {
                        m_favIndices[0] = photoIndex;
                    }
                    else if (m_favIndices[1] == -1)
                    {
                        m_favIndices[1] = photoIndex;
                    }
                    else
                    {
                        return;
                    }
                    m_imageObjs[index].SetFavoriteActive(true);
                }
                else
                {
                    // The photo is already a favourite, so it is removed by clearing whichever
                    // entry holds it.
                    if (m_favIndices[0] == photoIndex)
                    {
                        m_favIndices[0] = -1;
                    }
                    else if (m_favIndices[1] == photoIndex)
                    {
                        m_favIndices[1] = -1;
                    }
                    m_imageObjs[index].SetFavoriteActive(false);
                }

                // Persists both entries for this character after every change, including -1 for an
                // empty one.
                DataManager.Instance.SetFavPhotos(
                    m_charIndex, 
                    m_favIndices[0], 
                    m_favIndices[1], 
                    true);
            }
        }
    }

    /// <summary>
    /// For each slot, asks DataManager for the photo at the page's global index. Null means no
    /// photo, and the slot falls back to its prefab sprite; otherwise the bytes are decoded into a
    /// new texture and handed to the slot.
    /// </summary>
    private void _PopulateImages()
    {
        if (m_imageObjs == null || DataManager.Instance == null)
            return;

        Texture2D texture;
        for (int i = 0; i < m_imageObjs.Length; i++)
        {
            byte[] photo = DataManager.Instance.GetPhoto(m_charIndex, m_currentPageIndex * MAX_PHOTOS_PER_PAGE + i);
            if (photo == null)
            {
                m_imageObjs[i].SetSprite(null);
            }
            else
            {
                // The 0x0 size is only a starting value; Texture2D.LoadImage resizes the texture
                // to the decoded image.
                texture = new Texture2D(0, 0, TextureFormat.RGB24, false);
                texture.LoadImage(photo);
                texture.Apply();
                m_imageObjs[i].SetSprite(texture);
            }
        }
    }

    /// <summary>
    /// The trash button toggles between normal mode and delete mode.
    /// </summary>
    private void _OnTrashButtonPress()
    {
        if (m_isInDelMode)
            _EndDeleteMode();
        else
            _StartDeleteMode();
    }

    /// <summary>
    /// Hides stars, checks and highlights while keeping the photos, shows every slot's checkbox and
    /// drops the current selection. Only the delete and cancel buttons (entries 0 and 1) are shown,
    /// which hides the share buttons. The trash icon switches to its pressed art to mark the mode.
    /// </summary>
    private void _StartDeleteMode()
    {
		if (m_imageObjs == null)
			return;

        if (m_trashRend != null)
        {
            m_trashRend.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.DeleteButtonPress);
        }

        m_isInDelMode = true;
        foreach (ImageUIObj img in m_imageObjs)
        {
            img.ResetAll(false);
            img.SetButtonActive(true);
        }
        // ResetAll has already hidden the highlight, so the selection index is cleared to match.
        m_selectedPhotoIndex = -1;

        if (m_deleteModeObj != null)
        {
            for (int i = 0; i < m_deleteModeObj.Length; i++)
            {
                // The i < 2 test shows entries 0 and 1 (delete, cancel) and hides 2 and 3
                // (Twitter, Facebook).
                m_deleteModeObj[i].SetActive(i < 2);
            }
        }
    }

    /// <summary>
    /// Discards the checked list, restores the trash icon, and hides the checkboxes and all four
    /// mode buttons. It then redraws the photos and the stars that ResetAll hid. It also runs after
    /// a confirmed deletion.
    /// </summary>
    private void _EndDeleteMode()
    {
		if (m_imageObjs == null)
			return;

        m_delList = new List<string>();
        if (m_trashRend != null)
        {
            m_trashRend.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.DeleteButton);
        }

        m_isInDelMode = false;
        foreach (ImageUIObj img in m_imageObjs)
        {
            img.ResetAll(false);
        }

        if (m_deleteModeObj != null)
        {
            for (int i = 0; i < m_deleteModeObj.Length; i++)
            {
                m_deleteModeObj[i].SetActive(false);
            }
        }

        _PopulateImages();
        _UpdateShownFav();
    }

    /// <summary>
    /// Converts the slot to a global index and adds or removes its string. The Contains checks keep
    /// the list free of duplicates, so toggling the same photo twice leaves it absent. For example,
    /// slot 4 on page 1 adds "9".
    /// </summary>
    private void _OnCheckButtonPress(int index, bool isChosen)
    {
        if (m_delList == null)
            return;

        int objIndex = m_currentPageIndex * MAX_PHOTOS_PER_PAGE + index;
        if (isChosen)
        {
            if (!m_delList.Contains(objIndex.ToString()))
            {
                m_delList.Add(objIndex.ToString());
            }
        }
        else
        {
            if (m_delList.Contains(objIndex.ToString()))
            {
                m_delList.Remove(objIndex.ToString());
            }
        }
    }

    /// <summary>
    /// Called by the confirmation popup. It turns on batch commit so the database writes are
    /// grouped, deletes each checked photo by its parsed index, and lets ArrangePhotos run once
    /// after all of them. It then re-reads the favourites from DataManager instead of keeping the
    /// old pair, executes the batch, defragments, saves to the device, and ends delete mode.
    /// </summary>
    private void _OnDeletePhotos()
    {
        if (m_delList == null || DataManager.Instance == null)
            return;

        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.IsBatchCommit = true;
        }

        int photoIndex;
        foreach (string photoIndexStr in m_delList)
        {
            photoIndex = -1;
            int.TryParse(photoIndexStr, out photoIndex);
			DataManager.Instance.DeletePhoto(m_charIndex, photoIndex);
        }

		// ArrangePhotos runs only after every checked index has been deleted, so the indices in
		// m_delList are used as they were checked.
		DataManager.Instance.ArrangePhotos(m_charIndex);
        m_favIndices = DataManager.Instance.GetFavPhotoIndices(m_charIndex);

        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.ExecuteBatchCommands();
            DatabaseManager.Instance.Defragment();
        }

        DataManager.Instance.SaveToDevice();

        _EndDeleteMode();
    }

    /// <summary>
    /// Arrow presses and leftward swipes both land here. The press is ignored on the last page
    /// (index 7).
    /// </summary>
    private void _OnNextButtonPress()
    {
        if (m_currentPageIndex >= MAX_PAGES - 1)
            return;
        
        m_currentPageIndex++;
        _UpdateScreen();
    }

    /// <summary>
    /// Also reached by rightward swipes; the press is ignored on the first page.
    /// </summary>
    private void _OnPrevButtonPress()
    {
        if (m_currentPageIndex <= 0)
            return;

        m_currentPageIndex--;
        _UpdateScreen();
    }

    /// <summary>
    /// Full redraw of the current page: label, photos, stars and checkmarks. Checkmarks come from
    /// m_delList, so boxes checked on another page reappear when the player returns to it.
    /// </summary>
    private void _UpdateScreen()
    {
        _UpdatePageNumber(m_currentPageIndex + 1);
        _PopulateImages();
        _UpdateShownFav();
        _UpdateChosenImagesToDelete();
    }

    /// <summary>
    /// Ticks each slot whose global index is in the delete list, e.g. slot 2 on page 0 is looked up
    /// as "2".
    /// </summary>
    private void _UpdateChosenImagesToDelete()
    {
        for (int i = 0; i < MAX_PHOTOS_PER_PAGE; i++)
        {
            int index = m_currentPageIndex * MAX_PHOTOS_PER_PAGE + i;
            m_imageObjs[i].SetCheckActive(m_delList.Contains(index.ToString()));
        }
    }

    private void _UpdatePageNumber(int newNumber)
    {
        if (m_pageTextMesh == null)
            return;

        // For example, page index 2 shows "3/8".
        m_pageTextMesh.text = newNumber.ToString() + '/' + MAX_PAGES.ToString();
    }

    public override void OnDeviceBackButtonPress()
    {
        _OnBackButtonPress();
    }

    /// <summary>
    /// Saves data first, then disables UI input for the fade to black and exits the scene once the
    /// fade finishes.
    /// </summary>
    private void _OnBackButtonPress()
    {
        if (DataManager.Instance != null)
        {
            DataManager.Instance.SaveToDevice();
        }

        UIManager.IsActive = false;
        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, delegate() {

			if (SceneManager.Instance != null)
			{
				SceneManager.Instance.ExitCurrentScene();
			}
        });
    }

    /// <summary>
    /// Requires a selected slot from 0 to 4. It loads the stored credentials into TwitterManager;
    /// if user info is then present it uploads the selected photo directly, otherwise it starts
    /// authentication. Either way a loading screen is shown until _TwitterCallback reports.
    /// </summary>
    private void _OnTwitterButtonPress()
    {
        if (TwitterManager.Instance == null || m_selectedPhotoIndex < 0 || m_selectedPhotoIndex > 4)
            return;

        if (DataManager.Instance != null)
        {
            TwitterManager.Instance.LoadTwitterUserInfo(
                DataManager.Instance.Get(DataManager.DataID.TwitUserID).ToString(),
                DataManager.Instance.Get(DataManager.DataID.TwitScreenName).ToString(),
                DataManager.Instance.Get(DataManager.DataID.TwitToken).ToString(),
                DataManager.Instance.Get(DataManager.DataID.TwitTokenSecret).ToString());
        }


        if (TwitterManager.Instance.HasTwitterUserInfo())
        {
            TwitterManager.Instance.CallUploadMedia(DataManager.Instance.GetPhoto(m_charIndex, 
                m_selectedPhotoIndex + m_currentPageIndex * MAX_PHOTOS_PER_PAGE));
        }
        else
        {
            TwitterManager.Instance.CallTwitterAuthentication();
        }
        TransitionAnimationManager.CreateLoadingScreen();
    }

    /// <summary>
    /// Receives the result of the Twitter login popup opened in SHOW_AUTH_POPUP and passes it to
    /// CallTwitterLogin, showing a loading screen while the login runs.
    /// </summary>
    private void _PopupResult(string result)
    {
        if (TwitterManager.Instance != null)
        {
            TwitterManager.Instance.CallTwitterLogin(result);
            TransitionAnimationManager.CreateLoadingScreen();
        }
    }

    /// <summary>
    /// Any failed step shows the generic error popup and logs the message. The successful path is
    /// SHOW_AUTH_POPUP, which opens a popup that ends in _PopupResult, then LOGIN_USING_PIN, which
    /// stores the credentials and uploads the selected photo, then UPLOAD_MEDIA, which posts a
    /// tweet with the returned media id, and finally TWEET, which shows a success message.
    /// </summary>
    private void _TwitterCallback(Twitter.TwitterCallbackType type, Twitter.TwitterCallbackState state, string message)
    {
        if (state == Twitter.TwitterCallbackState.FAILED)
        {
            message = Translator.Translate(Translator.WordType.EXTRA13);
            if (SceneManager.Instance != null)
            {
                SceneManager.Instance.SetCurrentSceneChild<GenericScene>(new object[] 
                { 
                    GenericScene.SetupType.GENERIC_ONE,
                    Translator.Translate(Translator.WordType.ERROR),
                    message
                });
            }
            Debug.LogError(message);
            return;
        } 
        switch (type)
        {
            case Twitter.TwitterCallbackType.LOGIN_USING_PIN:
                if (DataManager.Instance != null)
                {
                    // Storing the four credentials lets the next share use LoadTwitterUserInfo and
                    // skip authentication.
                    DataManager.Instance.Save(DataManager.DataID.TwitUserID, TwitterManager.Instance.UserID);
                    DataManager.Instance.Save(DataManager.DataID.TwitScreenName, TwitterManager.Instance.ScreenName);
                    DataManager.Instance.Save(DataManager.DataID.TwitToken, TwitterManager.Instance.Token);
                    DataManager.Instance.Save(DataManager.DataID.TwitTokenSecret, TwitterManager.Instance.TokenSecret);
                }

                TwitterManager.Instance.CallUploadMedia(DataManager.Instance.GetPhoto(m_charIndex, 
                    m_selectedPhotoIndex + m_currentPageIndex * MAX_PHOTOS_PER_PAGE));
                TransitionAnimationManager.CreateLoadingScreen();
                break;
            case Twitter.TwitterCallbackType.SHOW_AUTH_POPUP:
				if (SceneManager.Instance != null)
				{
					SceneManager.Instance.SetCurrentSceneChild<GenericScene>(new object[] 
					{ 
						GenericScene.SetupType.TWITTER_LOGIN,
						Translator.Translate(Translator.WordType.ETC9),
						Translator.Translate(Translator.WordType.ETC10),
						(GenericScene.ResultDeleg)_PopupResult
					});
				}
				break;
            case Twitter.TwitterCallbackType.TWEET:
                if (SceneManager.Instance != null)
				{
					SceneManager.Instance.SetCurrentSceneChild<GenericScene>(new object[] 
					{ 
						GenericScene.SetupType.GENERIC_ONE,
						Translator.Translate(Translator.WordType.SUCCESS),
						Translator.Translate(Translator.WordType.EXTRA17)
					});
				}
                break;
            case Twitter.TwitterCallbackType.UPLOAD_MEDIA:
                // The response is parsed with MiniJSON. Only the "media_id_string" key is used; if
                // it is missing or the message is not a JSON object, no tweet is posted.
                var dict = Json.Deserialize(message) as Dictionary<string, object>;
                if (dict != null)
                {
                    foreach (string key in dict.Keys)
                    {
                        if (key == "media_id_string")
                        {
                            Character character = CharacterManager.Instance.CharacterList[m_charIndex];
                            // The tweet text starts with the character's name, and the media id
                            // attaches the uploaded photo.
                            TwitterManager.Instance.CallPostTweet(character.CharacterName + 
                                ", #NoticeMeSenpai! " +
                                "https://play.google.com/store/apps/details?id=com.solrario.NoticeMeSenpai", (string)dict[key]);
                            // This break leaves only the key loop; the switch's own break follows.
                            break;
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Any state other than SUCCESS shows the generic error popup. After a successful LOGIN the
    /// selected photo is published, after PUBLISH_POST a success message is shown, and other types
    /// are ignored.
    /// </summary>
    private void _FBCallback(FBCallbackType type, FBCallbackState state, string message)
    {
        if (state != FBCallbackState.SUCCESS)
        {
            message = Translator.Translate(Translator.WordType.EXTRA13);
            if (SceneManager.Instance != null)
            {
                SceneManager.Instance.SetCurrentSceneChild<GenericScene>(new object[] { GenericScene.SetupType.GENERIC_ONE, Translator.Translate(Translator.WordType.ERROR), message });
            }
            Debug.Log(message);
            return;
        }

        switch (type)
        {
            case FBCallbackType.LOGIN:
                FacebookManager.Instance.CallFBPublishWithScreenshot(DataManager.Instance.GetPhoto(m_charIndex, 
                    m_selectedPhotoIndex + m_currentPageIndex * MAX_PHOTOS_PER_PAGE));
                break;
            case FBCallbackType.PUBLISH_POST:
				if (SceneManager.Instance != null)
				{
					SceneManager.Instance.SetCurrentSceneChild<GenericScene>(new object[] 
					{ 
						GenericScene.SetupType.GENERIC_ONE,
						Translator.Translate(Translator.WordType.SUCCESS),
						Translator.Translate(Translator.WordType.EXTRA18)
					});
				}
                break;
			default:
				break;
        }
    }

    /// <summary>
    /// When the Facebook SDK is initialized and logged in, it publishes the selected photo right
    /// away. Otherwise it opens a Facebook login popup whose result handler requests login with the
    /// listed permissions, and the LOGIN case of _FBCallback then publishes the photo. The button
    /// is only shown after a photo has been selected in _OnPhotoPress.
    /// </summary>
    private void _OnFBButtonPress()
    {
        if (FacebookManager.Instance == null)
            return;

        if (FB.IsInitialized && FB.IsLoggedIn)
        {
            FacebookManager.Instance.CallFBPublishWithScreenshot(DataManager.Instance.GetPhoto(m_charIndex, 
                m_selectedPhotoIndex + m_currentPageIndex * MAX_PHOTOS_PER_PAGE));
            TransitionAnimationManager.CreateLoadingScreen();
        }
        else
        {
            if (SceneManager.Instance != null)
            {
                SceneManager.Instance.SetCurrentSceneChild<GenericScene>(new object[] 
                { 
                    GenericScene.SetupType.FACEBOOK_LOGIN,
                    Translator.Translate(Translator.WordType.ERROR),
                    Translator.Translate(Translator.WordType.ETC7),
                    (GenericScene.ResultDeleg)delegate(string result) {

                        FacebookManager.Instance.CallFBLogin("publish_actions, user_friends, email, public_profile", false);
                        TransitionAnimationManager.CreateLoadingScreen();
                } });
            }
        }
    }

    #region UTILITY CLASSES
    /// <summary>
    /// Wraps one photo slot's child objects: the "spriteObj" renderer, the "star", the "checkbox"
    /// with its nested "check", and the "highlight". The checkbox button flips the check and
    /// reports the slot index and new state to the scene's delegate.
    /// </summary>
    private class ImageUIObj
    {
        public delegate void CheckUncheckDelegate(int index, bool isChosen);

        private SpriteRenderer m_sRend;
        private GameObject m_starObj;
        private GameObject m_checkObj;
        private GameObject m_checkButtonObj;
        private GameObject m_highlightObj;

        /// <summary>
        /// Sprite assigned in the prefab. Empty slots show it again, and SetSprite never destroys
        /// it.
        /// </summary>
        private Sprite m_defaultSprite;

        private int m_index = -1;

        private CheckUncheckDelegate m_deleg;

        /// <summary>
        /// Prefab scale of the sprite object, restored with the default sprite because photo
        /// sprites change the scale.
        /// </summary>
        private Vector3 m_defaultScale = Vector3.one;

        /// <summary>
        /// A null root leaves every part null, and then each setter below does nothing.
        /// </summary>
        public ImageUIObj(Transform root, int index, CheckUncheckDelegate deleg)
        {
            if (root == null)
                return;

            m_index = index;
            m_deleg = deleg;

            Transform spriteTrans = root.FindChild("spriteObj");
            if (spriteTrans != null)
            {
                m_sRend = spriteTrans.GetComponent<SpriteRenderer>();
                m_defaultSprite = m_sRend.sprite;
                m_defaultScale = m_sRend.transform.localScale;
            }

            Transform starTrans = root.FindChild("star");
            if (starTrans != null)
            {
                m_starObj = starTrans.gameObject;
            }

            Transform checkTrans = root.FindChild("checkbox");
            if (checkTrans != null)
            {
                m_checkButtonObj = checkTrans.gameObject;
                UILib.AddDefaultButton(checkTrans, _OnButtonPress);

                Transform cTrans = checkTrans.FindChild("check");
                if (cTrans != null)
                {
                    m_checkObj = cTrans.gameObject;
                }
            }

            Transform highlightTrans = root.FindChild("highlight");
            if (highlightTrans != null)
            {
                m_highlightObj = highlightTrans.gameObject;
                m_highlightObj.SetActive(false);
            }

            ResetAll();
        }

        /// <summary>
        /// Hides the star, check, checkbox and highlight, and by default also blanks the sprite. It
        /// returns without changes if the renderer, star, check or checkbox is missing. The scene
        /// always passes false so photos stay visible.
        /// </summary>
        public void ResetAll(bool isSpriteIncluded = true)
        {
            if (UtilityLib.CheckIfOneIsNull(m_sRend, m_starObj, m_checkObj, m_checkButtonObj))
                return;

            if (isSpriteIncluded)
                m_sRend.sprite = null;
            m_starObj.SetActive(false);
            m_checkObj.SetActive(false);
            m_checkButtonObj.SetActive(false);
            m_highlightObj.SetActive(false);
        }

        /// <summary>
        /// Flips the tick and reports the new state, so the scene's delete list follows what the
        /// player sees.
        /// </summary>
        private void _OnButtonPress()
        {
            if (m_checkButtonObj == null || m_checkObj == null)
                return;

            m_checkObj.SetActive(!m_checkObj.activeSelf);
            if (m_deleg != null)
            {
                m_deleg(m_index, m_checkObj.activeSelf);
            }
        }

        public bool IsChecked()
        {
            if (m_checkObj == null)
                return false;

            // Uses activeInHierarchy, so a tick under a hidden checkbox reads as unchecked.
            return m_checkObj.activeInHierarchy;
        }

        public void SetCheckActive(bool isActive)
        {
            if (m_checkObj != null)
                m_checkObj.SetActive(isActive);
        }

        public void SetButtonActive(bool isActive)
        {
            if (m_checkButtonObj != null)
                m_checkButtonObj.SetActive(isActive);
        }

        public void SetHighlightActive(bool isActive)
        {
            if (m_highlightObj != null)
                m_highlightObj.SetActive(isActive);
        }

        public void SetFavoriteActive(bool isActive)
        {
            if (m_starObj != null)
                m_starObj.SetActive(isActive);
        }

        /// <summary>
        /// Destroys the previous runtime sprite and its texture (never the prefab default) so
        /// paging does not pile up textures. For a new texture it scales the renderer so the photo
        /// fills ScreenshotManager.TextureSize regardless of its resolution. For example, a
        /// 400-wide target and a 200-wide photo give an x scale of 2.
        /// </summary>
        public void SetSprite(Texture2D t)
        {
            if (m_sRend != null)
            {
                if (m_sRend.sprite != null && m_sRend.sprite != m_defaultSprite)
                {
                    UnityEngine.Object.Destroy(m_sRend.sprite.texture);
                    UnityEngine.Object.Destroy(m_sRend.sprite);
                }
                if (t != null)
                {
                    m_sRend.transform.localScale = 
                        new Vector3(ScreenshotManager.TextureSize.x / t.width, ScreenshotManager.TextureSize.y / t.height, 1.0f);
                    // Pivot at the centre with one pixel per unit, which the scale above relies
                    // on.
                    m_sRend.sprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), Vector2.one * 0.5f, 1.0f);
                }
                else
                {
                    // With no photo, the prefab look is restored exactly.
                    m_sRend.transform.localScale = m_defaultScale;
                    m_sRend.sprite = m_defaultSprite;
                }
            }
        }
    }

    /// <summary>
    /// Child scene driving the album's popup root. Page "0" asks for confirmation with cancel and
    /// delete buttons; page "1" confirms the result with an OK button. Cancel and OK both hide the
    /// popup and exit the scene, while delete runs the callback and switches to page "1".
    /// </summary>
    private class AlbumConfirmPopupScene : Scene
    {
        public delegate void OnDeleteDeleg();

        private Transform m_root;
        private OnDeleteDeleg m_deleg;

        private GameObject m_firstObj;
        private GameObject m_secondObj;

        private TMPro.TextMeshPro m_cancelButtonTMP;
        private TMPro.TextMeshPro m_cancelButtonTMP2;
        private TMPro.TextMeshPro m_okButtonTMP;
        private TMPro.TextMeshPro m_okButtonTMP2;

        private TMPro.TextMeshPro m_screenTitleTMP;
        private TMPro.TextMeshPro m_questionTitleTMP;

        private TMPro.TextMeshPro m_screenTitle2TMP;
        private TMPro.TextMeshPro m_ok2ButtonTMP;
        private TMPro.TextMeshPro m_ok2ButtonTMP2;
        private TMPro.TextMeshPro m_questionTitle2TMP;

        /// <summary>
        /// Expects exactly two parameters in the order the album's delete button passes them: the
        /// popup root and the delete callback.
        /// </summary>
        protected override void _InitializeScene(params object[] param)
        {
            if (param.Length != 2)
                return;

            m_root = (Transform)param[0];
            m_deleg = (OnDeleteDeleg)param[1];

            if (m_root == null)
                return;

            // The album hid this root during its own setup, so it is shown here.
            m_root.gameObject.SetActive(true);
            Transform bg_trans = m_root.FindChild("bg");
            UtilityLib.SetLossyScale(bg_trans, new Vector3(Screen.width, Screen.height, 1.0f));

            Transform zeroTrans = m_root.FindChild("0");
            if (zeroTrans != null)
            {
                m_firstObj = zeroTrans.gameObject;

                // Screen title
                Transform screenTitleTrans = zeroTrans.FindChild("popup/screenTitle");
                if (screenTitleTrans != null)
                {
                    m_screenTitleTMP = screenTitleTrans.GetComponent<TMPro.TextMeshPro>();
                    UtilityLib.ChangeText(m_screenTitleTMP, Translator.Translate(Translator.WordType.SENPAILIST12));
                }

                // Question text
                Transform questionTrans = zeroTrans.FindChild("popup/question");
                if (questionTrans != null)
                {
                    m_questionTitleTMP = questionTrans.GetComponent<TMPro.TextMeshPro>();
                    UtilityLib.ChangeText(m_questionTitleTMP, Translator.Translate(Translator.WordType.SENPAILIST13));
                }

                // Cancel button
                Transform cancelButtonTrans = zeroTrans.FindChild("cancel button");
                if (cancelButtonTrans != null)
                {
                    UIButton button = UILib.AddDefaultButton(cancelButtonTrans, _OnExitScene);
                    button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, 
                        ResourceLoader.GetResource(SVGAssetID.BlueButtonPress), null);

                    Transform textTrans = cancelButtonTrans.FindChild("text");
                    m_cancelButtonTMP = textTrans.GetComponent<TMPro.TextMeshPro>();
                    UtilityLib.ChangeText(m_cancelButtonTMP, Translator.Translate(Translator.WordType.CANCEL));

                    Transform textTransChild = cancelButtonTrans.FindChild("text/text");
                    m_cancelButtonTMP2 = textTransChild.GetComponent<TMPro.TextMeshPro>();
                    UtilityLib.ChangeText(m_cancelButtonTMP2, Translator.Translate(Translator.WordType.CANCEL));

                    MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();
                    // Same hover pattern as the album's buttons: the label drops and its outer
                    // renderer is hidden while pressed.
                    button.HoverOffDeleg = delegate()
                    {
                        textTrans.localPosition = new Vector3(0, 5.0f, 0.0f);
                        textMesh.enabled = true;
                    };
                    
                    button.HoverOverDeleg = delegate()
                    {
                        textTrans.localPosition = new Vector3(0.0f, -3.48f, 0.0f);
                        textMesh.enabled = false;
                    };
                }

                // Delete button
                Transform okButtonTrans = zeroTrans.FindChild("delete button");
                if (okButtonTrans != null)
                {
                    UIButton button = UILib.AddDefaultButton(okButtonTrans, _OnConfirmButtonPress);
                    button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, 
                        ResourceLoader.GetResource(SVGAssetID.RedButtonPress), null);

                    Transform textTrans = okButtonTrans.FindChild("text");
                    m_okButtonTMP = textTrans.GetComponent<TMPro.TextMeshPro>();
                    UtilityLib.ChangeText(m_okButtonTMP, Translator.Translate(Translator.WordType.OK));

                    Transform textTransChild = okButtonTrans.FindChild("text/text");
                    m_okButtonTMP2 = textTransChild.GetComponent<TMPro.TextMeshPro>();
                    UtilityLib.ChangeText(m_okButtonTMP2, Translator.Translate(Translator.WordType.OK));

                    MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();
                    button.HoverOffDeleg = delegate()
                    {
                        textTrans.localPosition = new Vector3(2.16f, 5.0f, 0.0f);
                        textMesh.enabled = true;
                    };

                    button.HoverOverDeleg = delegate()
                    {
                        textTrans.localPosition = new Vector3(0.0f, -3.48f, 0.0f);
                        textMesh.enabled = false;
                    };
                }
            }

            Transform oneTrans = m_root.FindChild("1");
            if (oneTrans != null)
            {
                m_secondObj = oneTrans.gameObject;

                // Screen title
                Transform screenTitleTrans = oneTrans.FindChild("popup/screenTitle");
                if (screenTitleTrans != null)
                {
                    m_screenTitle2TMP = screenTitleTrans.GetComponent<TMPro.TextMeshPro>();
                    UtilityLib.ChangeText(m_screenTitle2TMP, Translator.Translate(Translator.WordType.EXTRA15));
                }

                // Question text
                Transform questionTrans = oneTrans.FindChild("popup/text");
                if (questionTrans != null)
                {
                    m_questionTitle2TMP = questionTrans.GetComponent<TMPro.TextMeshPro>();
                    UtilityLib.ChangeText(m_questionTitle2TMP, Translator.Translate(Translator.WordType.EXTRA16));
                }

                // Ok button
                Transform okButtonTrans = oneTrans.FindChild("button");
                if (okButtonTrans != null)
                {
                    UIButton button = UILib.AddDefaultButton(okButtonTrans, _OnExitScene);
                    button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
                        ResourceLoader.GetResource(SVGAssetID.BlueButtonPress), null);

                    Transform textTrans = okButtonTrans.FindChild("text");
                    m_ok2ButtonTMP = textTrans.GetComponent<TMPro.TextMeshPro>();
                    UtilityLib.ChangeText(m_ok2ButtonTMP, Translator.Translate(Translator.WordType.OK));

                    Transform textTransChild = okButtonTrans.FindChild("text/text");
                    m_ok2ButtonTMP2 = textTransChild.GetComponent<TMPro.TextMeshPro>();
                    UtilityLib.ChangeText(m_ok2ButtonTMP2, Translator.Translate(Translator.WordType.OK));

                    MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();
                    button.HoverOffDeleg = delegate()
                    {
                        textTrans.localPosition = new Vector3(0, 5.0f, 0.0f);
                        textMesh.enabled = true;
                    };

                    button.HoverOverDeleg = delegate()
                    {
                        textTrans.localPosition = new Vector3(0.0f, -3.48f, 0.0f);
                        textMesh.enabled = false;
                    };
                }
            }

            // The popup always opens on the question page.
            m_firstObj.SetActive(true);
            m_secondObj.SetActive(false);

        }

        /// <summary>
        /// Reports not initialized when the root, the callback or either page is missing.
        /// </summary>
        protected override bool _HasInitializeScene()
        {
            if (UtilityLib.CheckIfOneIsNull(m_root, m_deleg, m_firstObj, m_secondObj))
                return false;

            return true;
        }

        private void _OnExitScene()
        {
            m_root.gameObject.SetActive(false);
			if (SceneManager.Instance != null)
			{
				SceneManager.Instance.ExitCurrentScene();
			}
        }

        /// <summary>
        /// The photos are deleted as soon as the player confirms; page "1" then stays up until its
        /// OK button exits the popup.
        /// </summary>
        private void _OnConfirmButtonPress()
        {
            // Activate confirm page
            if (m_deleg != null)
            {
                m_deleg();
            }
            m_firstObj.SetActive(false);
            m_secondObj.SetActive(true);
        }
    }
    #endregion
}
