/*
 * Shows a paged grid of character notes, five slots per page, with arrow buttons and horizontal
 * swipes that wrap around the pages. Each slot pairs a note renderer with a hidden child overlay
 * in m_noteRends, plus a sparkle object for notes flagged as new. _UpdateScreen refreshes the page
 * label, refills the slots through _PopulateImages and cancels any zoom. Tapping an unlocked note
 * first selects it and shows its overlay; tapping it again runs _ZoomIn, which enlarges the note
 * and, when the scale animation ends, opens NoteEventScene for that character.
 */
using UnityEngine;
using PRIRORA.UI;
using PRIRORA.Animation;

public class NotesScene : Scene
{
    //PRIVATE VARIABLES.-----------------------
    private int MAX_PAGES = 7;
    private int m_currPageIndex;
    private GameObject m_rootObj;
    private TextMesh m_pageTextMesh;
    private SVGImporter.SVGRenderer[] m_noteRends;
    private GameObject[] m_sparkleObjs;

    /// <summary>
    /// Screen x where the current touch began; 0 also means no swipe is in progress after a page
    /// turn.
    /// </summary>
    private float m_startSwipePos;

    /// <summary>
    /// Index into EffectiveCharacterClassList of the selected note across all pages, or -1; it is
    /// kept across page changes.
    /// </summary>
    private int m_selectedPhotoIndex = -1;
    private int m_prevSorting;
    private Vector3 m_prevPos = Vector3.zero;
    private Vector3 m_prevScale = Vector3.one;
    /// <summary>
    /// Slot 0 to 4 of the zoomed note on the current page, or -1 when nothing is zoomed; m_prevPos,
    /// m_prevScale and m_prevSorting hold that slot's state from before the zoom.
    /// </summary>
    private int m_indexZoomed = -1;

    private AnimationBehavior m_zoomAnim;
    private AnimationBehavior m_scaleAnim;

    //PROPERTIES.------------------------------
    //INHERIT METHODS.-------------------------
    protected override void _InitializeScene(params object[] param)
    {
        if (GoogleAnalyticsV3.instance != null)
        {
            GoogleAnalyticsV3.instance.LogScreen("Notes/Collectibles Screen");
        }

        //Generate the resources...
        m_rootObj = ResourceLoader.GetResource(PrefabID.NotesRoot);
        if (m_rootObj == null)
        {
            return;
        }

        UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/popup/text"), Translator.Translate(Translator.WordType.NOTES));

        //Allow this object to be child to gamescreen...
        UILib.AutoPositionOnScreen(m_rootObj);

        Transform imageHolder = m_rootObj.transform.FindChild("MIDDLE_CENTER");
        Transform bg = m_rootObj.transform.FindChild("bg");

        // MAX_PAGES is replaced by the number of five-slot pages needed, e.g. 12 characters give
        // ceil(2.4) = 3. This runs before _UpdatePageNumber(1) below, so the label reads "1/3" and
        // not the initial 7.
        MAX_PAGES = Mathf.CeilToInt(CharacterManager.Instance.EffectiveCharacterList.Count / 5.0f);

        //Change bg to fit the screen space...
        UtilityLib.SetLossyScale(bg, new Vector3(Screen.width, Screen.height, 1));

        //Create the buttons for this screen...
        Transform backButton = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
        if(backButton != null)
        {
            UIButton backButtonUI = UILib.AddDefaultButton(backButton, _OnBackButtonPress);
            backButtonUI.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BackButtonPress));
        }

        if(imageHolder != null)
        {
            Transform leftArrow = imageHolder.FindChild("left arrow");
            if(leftArrow != null)
            {
                UIButton leftButton = UILib.AddDefaultButton(leftArrow, _OnPrevButtonPress);
                leftButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress));
            }

            Transform rightArrow = imageHolder.FindChild("right arrow");
            if (rightArrow != null)
            {
                UIButton rightButton = UILib.AddDefaultButton(rightArrow, _OnNextButtonPress);
                rightButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress));
            }

            m_pageTextMesh = imageHolder.FindChild("page number").GetComponent<TextMesh>();
            _UpdatePageNumber(1);
        }


        // Slot i uses index i*2 for the note and i*2+1 for the note's first child, the overlay, so
        // five slots need ten entries.
        m_noteRends = new SVGImporter.SVGRenderer[10];
        m_sparkleObjs = new GameObject[5];

        //Get components...
        Transform noteRoot = m_rootObj.transform.FindChild("MIDDLE_CENTER/note root");
        if(noteRoot != null)
        {
            for (int i = 0; i < 5; ++i)
            {
                //Local variable for lambda expressions....
                int index = i;

                //Get the notes and cgs...
                m_noteRends[i * 2] = noteRoot.FindChild(i.ToString()).GetComponent<SVGImporter.SVGRenderer>();
                m_noteRends[i * 2 + 1] = m_noteRends[i * 2].transform.GetChild(0).GetComponent<SVGImporter.SVGRenderer>();
                m_noteRends[i * 2 + 1].gameObject.SetActive(false);

                //Get the sparkle effect...
                m_sparkleObjs[i] = noteRoot.FindChild(i.ToString()).FindChild("sparkle root").gameObject;
                // The sparkle root lives under the note object, so it is hidden with the note
                // whenever that note is deactivated.
                AnimationLib.AddSparkleAnimations(m_sparkleObjs[i], 1, 3);
                m_sparkleObjs[i].SetActive(false);

                //Add a button to each of the note layers(GET YOUR MIND OUT OF THE GUTTER!)
                Transform super = m_noteRends[i * 2].transform;
                // The callback passes only the slot number, so _OnNotePress works out the
                // character from the page shown at the time of the tap.
                UIButton button = UILib.AddDefaultButton(super, () => {_OnNotePress(index);}, true);
                button.SetAnimation(UIButton.HoverAnimTypes.NONE, null, null, null);
            }
        }

        Transform cgRoot = m_rootObj.transform.FindChild("MIDDLE_CENTER/cg root");
        if(cgRoot != null)
        {
            cgRoot.gameObject.SetActive(false);
        }

        _PopulateImages();
    }

    protected override void _UnpauseScene()
    {
    }

    protected override bool _HasInitializeScene()
    {
        // The scene counts as initialized only once both the root and the page label exist; the
        // black fade-out starts on that successful check.
        if (UtilityLib.CheckIfOneIsNull(m_rootObj, m_pageTextMesh))
        {
            return false;
        }

        //Start the black fade out...
        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT, null);
        return true;
    }

    protected override void _UpdateScene(float dt)
    {
        _DetectSwipes(dt);
    }

    //HELPER METHODS.--------------------------
    private void _DetectSwipes(float dt)
    {
        // Only the first touch is tracked.
        if (TapHandler.TouchCount >= 1)
        {
            TapHandler.Touch touch = TapHandler.GetTouch(0);

            if (touch.phase == TouchPhase.Began)
            {
                m_startSwipePos = touch.position.x;
            }
            else if (touch.phase != TouchPhase.Canceled && m_startSwipePos != 0)
            {
                float dist = touch.position.x - m_startSwipePos;

                // A swipe needs more than a tenth of the screen width, e.g. 108 pixels on a
                // 1080-wide screen; a drag from x 500 to 380 moves -120 and turns to the next
                // page.
                if (Mathf.Abs(dist) > Screen.width * 0.1f)
                {
                    if (dist > 0)
                    {
                        _OnPrevButtonPress();
                    }
                    else
                    {
                        _OnNextButtonPress();
                    }

                    // Resetting to 0 means one drag turns at most one page until a new touch
                    // begins.
                    m_startSwipePos = 0;
                }
            }
        }
    }

    //CALLBACK METHODS.------------------------
    public override void OnDeviceBackButtonPress()
    {
        //Treat it as a normal back button since it only goes back one scene...
        _OnBackButtonPress();
    }

    //USER INTERFACE EVENTS.-------------------
    private void _OnBackButtonPress()
    {
        UIManager.IsActive = false;
        // UIManager is deactivated first, and the scene exits only from the fade-in completion
        // callback; the cancel sound below plays at once, not after the fade.
        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, delegate() 
        {
            if(SceneManager.Instance != null)
            {
                SceneManager.Instance.ExitCurrentScene();
            }
        });

        //Play sfx...
        if(SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
        }
    }

    private void _OnNextButtonPress()
    {
        // Wraps from the last page to the first: with 3 pages, index 2 is set to -1 and the
        // increment makes it 0.
        if(m_currPageIndex >= MAX_PAGES-1)
        {
            m_currPageIndex = -1;
        }

        m_currPageIndex++;
        _UpdateScreen();
    }

    private void _OnPrevButtonPress()
    {
        // Wraps from the first page to the last: with 3 pages, index 0 is set to 3 and the
        // decrement makes it 2.
        if(m_currPageIndex <= 0)
        {
            m_currPageIndex = MAX_PAGES;
        }

        m_currPageIndex--;
        _UpdateScreen();
    }

    //MORE HELPER METHODS.---------------------
    private void _UpdatePageNumber(int newNumber)
    {
        if(m_pageTextMesh == null)
        {
            return;
        }

        // Shows a 1-based page number against the total, e.g. "2/3".
        m_pageTextMesh.text = newNumber.ToString() + "/" + MAX_PAGES.ToString();
    }

    private void _OnNotePress(int index)
    {
        if(CharacterManager.Instance == null)
        {
            return;
        }

        // Converts the slot to an index across all pages, e.g. page 2, slot 3 gives 13.
        int realIndex = m_currPageIndex*5 + index;

        if(m_selectedPhotoIndex != realIndex)
        {
            // Any zoom is undone before the lock check, so tapping a different note, even a locked
            // one, cancels a zoom in progress.
            _UndoZoom();
            Character curChar = CharacterManager.Instance.EffectiveCharacterClassList[realIndex];
            // Locked notes, at interest level 1 or lower, leave the current selection unchanged.
            if(curChar.InterestLevel <= 1)
            {
                //Cannot see this character using this method...
                return;
            }

            //Cleanup the previously selected photo...
            if (m_selectedPhotoIndex != -1)
            {
                // The previous selection is reduced to its slot, e.g. 13 gives slot 3 and overlay
                // entry 7, on whatever page is shown now.
                m_noteRends[(m_selectedPhotoIndex%5) * 2 + 1].gameObject.SetActive(false);
            }

            //Set current selected photo...
            m_selectedPhotoIndex = realIndex;

            //Zoom it...
            if(m_selectedPhotoIndex != -1)
            {
                m_noteRends[(index) * 2 + 1].gameObject.SetActive(true);
            }
        }
        else
        {
            // A second tap on the note that is already selected zooms it.
            _ZoomIn(index);
        }
    }

    //Zooming in and out of the notes...
    private void _ZoomIn(int index)
    {
        if(index < 0 || index >= 5)
        {
            return;
        }

        // Tapping the zoomed slot again, before the scale animation ends, restores its overlay and
        // cancels the zoom instead of restarting it.
        if (m_indexZoomed == index)
        {
            m_noteRends[m_indexZoomed * 2 + 1].gameObject.SetActive(true);
            _UndoZoom();
            return;
        }
        else
        {
            m_indexZoomed = index;
        }

        //Zoom the image...
        m_noteRends[m_indexZoomed * 2 + 1].gameObject.SetActive(false);
        GameObject photoObj = m_noteRends[m_indexZoomed * 2 + 0].gameObject;
        m_prevPos = photoObj.transform.position;
        m_prevScale = photoObj.transform.localScale;
        m_prevSorting = m_noteRends[m_indexZoomed * 2 + 0].sortingOrder;

        // The character index is read now and captured by the onEnd callback, so it does not
        // depend on the page shown when the animation ends. The sorting order is then raised 30
        // above the saved value, which _UndoZoom restores.
        int realIndex = CharacterManager.Instance.EffectiveCharacterClassList[m_currPageIndex*5 + index].CharacterIndex;

        //Up the shading order to make it appear above the texts...
        m_noteRends[m_indexZoomed * 2 + 0].sortingOrder = m_prevSorting + 30;

        //Do animations...
        m_zoomAnim = AnimationLib.LerpWorldPosGameObject(photoObj, UILib.ScreenToWorldPos(Screen.width*0.5f, Screen.height*0.5f), 0.35f, false);
        // Both animations run 0.35 seconds: the note moves to the screen center and grows to three
        // times unit scale.
        m_scaleAnim = AnimationLib.LerpLocalScaleGameObject(photoObj, Vector3.one * 3, 0.35f);

        // Only the scale animation's end opens NoteEventScene. It passes the character index as
        // the single parameter, which keeps that scene out of the menu case.
        m_scaleAnim.onEnd = delegate() 
        { 
            if(SceneManager.Instance != null) 
            {
                SceneManager.Instance.SetCurrentSceneChild<NoteEventScene>(realIndex);
            }
        };
    }

    private void _UndoZoom()
    {
        if(m_indexZoomed == -1)
        {
            return;
        }

        //Undo zoom...
        GameObject photoObj = m_noteRends[m_indexZoomed * 2 + 0].gameObject;
        // Restores the position, scale and sorting order saved by _ZoomIn; the early return above
        // means these are only applied after a real zoom.
        photoObj.transform.position = m_prevPos;
        photoObj.transform.localScale = m_prevScale;
        m_noteRends[m_indexZoomed * 2 + 0].sortingOrder = m_prevSorting;

        // The animations are deleted and their references cleared, so a later call does not delete
        // them a second time.
        if (m_zoomAnim != null)
        {
            m_zoomAnim.Delete();
            m_zoomAnim = null;
        }

        if (m_scaleAnim != null)
        {
            m_scaleAnim.Delete();
            m_scaleAnim = null;
        }

        m_indexZoomed = -1;
    }

    //Update the screen
    private void _PopulateImages()
    {
        if(m_noteRends == null || CharacterManager.Instance == null)
        {
            return;
        }

        //Screen's stuffs...
        for(int i=0; i<5; ++i)
        {
            int charIndex = m_currPageIndex * 5 + i;

            //Check if we are out of range...
            if(charIndex >= CharacterManager.Instance.EffectiveCharacterList.Count)
            {
                // Slots past the end of the list are hidden, which also hides their overlay and
                // sparkle, since both are children of the note object.
                m_noteRends[i*2 + 0].gameObject.SetActive(false);
                continue;
            }

            Character curChar = CharacterManager.Instance.EffectiveCharacterClassList[charIndex];
            if(curChar.InterestLevel > 1)
            {
                // The note and its overlay share one asset, picked by CharacterIndex offset from
                // NOTE_CHAR_BROCOLI.
                SVGImporter.SVGAsset asset = ResourceLoader.GetResource(SVGAssetID.NOTE_CHAR_BROCOLI + curChar.CharacterIndex);
                m_noteRends[i*2 + 0].gameObject.SetActive(true);
                m_noteRends[i*2 + 0].vectorGraphics = asset;
                m_noteRends[i*2 + 1].vectorGraphics = asset;

                //Renders the sparks...
                m_sparkleObjs[i].SetActive(curChar.IsNoteNew);
            }
            else
            {
                // Locked characters' slots are hidden the same way as empty ones.
                m_noteRends[i * 2 + 0].gameObject.SetActive(false);

            }

            //If this character is selected, show cg and not note...
            if (m_selectedPhotoIndex != -1)
            {
                // With a selection active, only the matching slot shows its overlay, e.g.
                // selection 13 shows it in slot 3 on page 2 and in no slot on other pages.
                m_noteRends[i * 2 + 1].gameObject.SetActive(m_selectedPhotoIndex == charIndex);
            }
        }
    }

    private void _UpdateScreen()
    {
        //Update page number...
        _UpdatePageNumber(m_currPageIndex + 1);

        //Populate the images...
        _PopulateImages();

        // The zoom is undone after repopulating, which puts the zoomed note back at its saved
        // position, scale and sorting order.
        _UndoZoom();
    }
}
