/*
 * Drives a festival wish screen with two switchable views of per-character wish state read from
 * DataManager. The list view pages through 8 face-and-tag slots per page. The tree view shows a
 * branch for each character whose wish state is above zero. A double tap on the tree enlarges it
 * 3.5 times, hides the surrounding UI and lets the player drag it, and back, zoom out or Escape
 * return to the normal tree. _InitializeScene wires the buttons, fills the texts and the first
 * list page, then publishes the instance, while _UpdateScene runs the tap, drag and tutorial
 * timers.
 */
using UnityEngine;
using SVGImporter;
using System.Collections.Generic;
using TMPro;
using PRIRORA.UI;
using PRIRORA.Animation;

/// <summary>
/// Scene subclass whose instance is published through Instance only at the end of _InitializeScene,
/// so Instance stays null until the first initialization finishes.
/// </summary>
public class TanabataListScene : Scene
{
    /// <summary>
    /// Decides which input _UpdateScene handles. Double taps count only in TreeView, and dragging,
    /// the tap delay and Escape only in MagnifiedTreeView; ListView uses just its buttons.
    /// </summary>
    private enum CurrentState
    {
        TreeView = 0,
        ListView = 1,
        MagnifiedTreeView = 2
    }

	private static TanabataListScene m_instance = null;
	public static TanabataListScene Instance { 	get { return m_instance; } }
	
	/// <summary>
	/// Instantiated prefab root. Every other Transform here is found under it by path, so renaming
	/// prefab children makes those lookups return null.
	/// </summary>
	private GameObject m_root;
    /// <summary>
    /// The list board and the tree are toggled as opposites by the two view tabs.
    /// </summary>
    private Transform m_listRoot;
    private Transform m_treeRoot;

    //When the Currentstate is Listview, the pages are used.
    private int m_pageCount;

    //CurrentState refers to which scene state we are in.
    private CurrentState m_currentState = CurrentState.ListView;
    
    /// <summary>
    /// The next three arrays have 8 entries, one per on-screen list slot, filled in
    /// _InitializeScene; slot i shows character i + 8 * page.
    /// </summary>
    private SVGRenderer[] m_senpaiHeads;
    private Transform[] m_wishTags;
    private UIButton[] m_wishTagButton;
    /// <summary>
    /// Indexed by character, not by slot. Holds the branch buttons made in _MagnifyTreeView, so
    /// each can be removed before a new one is added.
    /// </summary>
    private UIButton[] m_senpaiBranchButtons = new UIButton[DataManager.MAN_NUMBER];
    /// <summary>
    /// Page arrows; each is hidden at its end of the page range.
    /// </summary>
    private UIButton m_fwdButton;
    private UIButton m_bckButton;
    /// <summary>
    /// View tabs whose pressed look is set by swapping their unpressed sprite in the view handlers,
    /// not through a button animation.
    /// </summary>
    private UIButton m_treeViewButton;
    private UIButton m_listViewButton;

    //Tanabata achievement.
    private bool m_hasSparkedAnim = false;

    /// <summary>
    /// Each text found during initialization is also added to m_tmpList.
    /// </summary>
    private TextMeshPro m_daysLeftText;
    private TextMeshPro m_titleText;
    private TextMeshPro m_wishesCollectedText;
    private TextMeshPro m_wishCountText;
    private TextMeshPro m_instructionsText;
    private TextMeshPro m_treeViewText;
    private TextMeshPro m_listViewText;

    private List<TextMeshPro> m_tmpList = new List<TextMeshPro>();

    //Time in seconds to grant player a double tap. 
    private float m_doubleTapDuration = 0.5f;
    /// <summary>
    /// Counts down from m_doubleTapDuration after a first touch. A second touch that begins while
    /// it is above zero counts as a double tap.
    /// </summary>
    private float m_doubleTapTime;

    //Touch starting pos for sliding.
    private float m_touchStartPosX;
    private float m_touchStartPosY;

    /// <summary>
    /// Tree position when the current drag began. The drag offset is added to this and not to the
    /// current position, so the tree follows the finger without drifting.
    /// </summary>
    private float m_bgStartPosX;
    private float m_bgStartPosY;

    /// <summary>
    /// Reset on each touch start and advanced during the drag.
    /// </summary>
    private float m_scrollTime;

    //Tutorial finger to double tap.
    private Transform m_fingerTut;
    /// <summary>
    /// Target of the flicker animation started by the tutorial.
    /// </summary>
    private SVGRenderer m_fingerRend;
    /// <summary>
    /// Created once when the idle timer runs out, and deleted on the first magnify.
    /// </summary>
    private AnimationBehavior m_fingerAnim;
    /// <summary>
    /// Counts down only in tree view before the first magnify and is never reset, so the finger
    /// appears after 2 seconds of tree view in total.
    /// </summary>
    private float m_idleTime = 2.0f; //Time it takes for finger tutorial to start

    //Magnify tree view code
    private bool m_hasEnteredMagnify = false;
    //Is there a delay between entering magnify mode and exiting.
    private float m_delayToTap = 0;

    //To adjust the position of the text for when in onclick.
    private Transform m_textTrans;
    /// <summary>
    /// m_textTrans and m_pos are scratch values shared by the two view-tab handlers.
    /// </summary>
    private Vector2 m_pos;

    private void _OnForwardButtonPress()
    {
        // Pages run from 0 to 4. Each arrow is hidden when its end is reached, and the opposite
        // arrow is shown again once a move away from it succeeds.
        if(m_pageCount < 4)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
            m_pageCount++;
            _SetFacesAndTags();

            // Any successful forward move leaves page 0, so the back arrow can be shown.
            UtilityLib.SafeSetActive(m_bckButton.transform, true);

            //Deactivate forward button.
            if (m_pageCount == 4)
            {
                UtilityLib.SafeSetActive(m_fwdButton.transform, false);
            }
        }
    }

    private void _OnBackwardButtonPress()
    {
        if (m_pageCount > 0)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
            m_pageCount--;
            _SetFacesAndTags();

            // Any successful backward move leaves the last page, so the forward arrow can be
            // shown.
            UtilityLib.SafeSetActive(m_fwdButton.transform, true);

            //Deactivate back button.
            if (m_pageCount == 0)
            {
                UtilityLib.SafeSetActive(m_bckButton.transform, false);
            }
        }
    }

    /// <summary>
    /// Opens TanabataScene as a child scene with two true flags and the character index as
    /// parameters; the tree's branch buttons pass a fourth false flag.
    /// </summary>
    private void _OnWishTagPress(int charIndex)
    {
        SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
            
		SceneManager.Instance.SetCurrentSceneChild<TanabataScene>(new object[] { true, true, charIndex });

		Debug.Log(CharacterManager.Instance.GetCharacterFromIndex(charIndex).CharacterName);
	}

    /// <summary>
    /// Shows the list board and marks the list tab as pressed and the tree tab as unpressed.
    /// </summary>
    private void _OnListViewPress()
    {
        m_currentState = CurrentState.ListView;

        SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);

        UtilityLib.SafeSetActive(m_listRoot, true);
        UtilityLib.SafeSetActive(m_treeRoot, false);

        m_listViewButton.SetUnpressedSprite(ResourceLoader.GetResource(SVGAssetID.OblongButtonPress));
        // The label sits at y 4 on the pressed tab and at y 8 on the unpressed one.
        m_textTrans = m_listViewButton.transform.FindChild("text");
        m_pos = m_textTrans.localPosition;
        m_pos.y = 4.0f;
        m_textTrans.localPosition = m_pos;

        m_treeViewButton.SetUnpressedSprite(ResourceLoader.GetResource(SVGAssetID.OblongButtonUnpress));
        m_textTrans = m_treeViewButton.transform.FindChild("text");
        m_pos = m_textTrans.localPosition;
        m_pos.y = 8.0f;
        m_textTrans.localPosition = m_pos;
    }

    /// <summary>
    /// Shows the tree, swaps the tab looks the same way as _OnListViewPress, then reveals the
    /// branch of each character whose wish state is above zero.
    /// </summary>
    private void _OnTreeViewPress()
    {
        m_currentState = CurrentState.TreeView;
        Debug.Log(m_currentState);
        SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);

        UtilityLib.SafeSetActive(m_treeRoot, true);
        UtilityLib.SafeSetActive(m_listRoot, false);

        m_treeViewButton.SetUnpressedSprite(ResourceLoader.GetResource(SVGAssetID.OblongButtonPress));
        m_textTrans = m_treeViewButton.transform.FindChild("text");
        m_pos = m_textTrans.localPosition;
        m_pos.y = 4.0f;
        m_textTrans.localPosition = m_pos;

        m_listViewButton.SetUnpressedSprite(ResourceLoader.GetResource(SVGAssetID.OblongButtonUnpress));
        m_textTrans = m_listViewButton.transform.FindChild("text");
        m_pos = m_textTrans.localPosition;
        m_pos.y = 8.0f;
        m_textTrans.localPosition = m_pos;

        // Branches are only switched on here, never off, so a branch stays visible once shown; the
        // tree child named by the index string is the branch.
        int wishCount = 0;

        for (int i = 0; i < DataManager.MAN_NUMBER;i++)
		{
            bool wasWished = false;

            wasWished = DataManager.Instance.GetSpecialOutfitState(i, (int)DataManager.SpecialOutfitCheck.TANABATA) > 0;

            if(wasWished)
            {
                wishCount++;

                UtilityLib.SafeSetActive(m_treeRoot.FindChild(i.ToString()), true);
            }
        }

        // The star sparkles only when the count is exactly 28, and only on the first such visit in
        // this scene instance, because m_hasSparkedAnim is never reset.
        if(wishCount == 28)
        {
            Transform star = m_treeRoot.FindChild("starRoot");

            if (star != null)
            {
                if (!m_hasSparkedAnim)
                {
                    UtilityLib.SafeSetActive(star, true);
                    AnimationLib.AddSparkleAnimations(star.gameObject, 2.0f, 3.5f);
                    m_hasSparkedAnim = true;
                }   
            }
        }
    }

    private void _OnInfoButtonPress()
    {
        // Opens a GenericScene child with the checkbox setup, left image placement, these asset
        // ids and these English texts.
        SVGAssetID[] svgAssetIds = { SVGAssetID.ShadowTanabata, SVGAssetID.TanabataCGIcon, SVGAssetID.TanabataOutfitSample};
        string[] topTitles = { "Star Festival", "Star Festival"};
        string[] titles = { "Star Festival Mini Game!", "Star Festival Mini Game!"};
        string[] levelTexts = { "!", "!"};
        string[] descriptions = { "Collect wishes to unlock Star Festival costumes for senpai!", 

                                  "Collect wishes from ALL senpais before Star Festival Event ends to unlock a special Star Festival CG."};

        SceneManager.Instance.SetCurrentSceneChild<GenericScene>(new object[] { GenericScene.SetupType.GENERIC_WITHCHECKBOX_TANABATA, GenericScene.ImagePlacementStyle.LEFT, topTitles, descriptions, svgAssetIds, titles, levelTexts, true });
    }

    //Functions related to pressing the back button.
    private void _OnBackToGameButtonPress()
    {
        // Shared by the back and zoom out buttons. In magnified view it only zooms out; in the
        // other views it leaves the scene.
        if (m_currentState == CurrentState.MagnifiedTreeView)
        {
            _DemagnifyTreeView();                       
        }
        else
        {
            SceneManager.Instance.ExitCurrentScene();
        }
    }
	
	/// <summary>
	/// Nothing is loaded here; readiness comes from ResourceLoader's static HasFinishedLoading
	/// flag.
	/// </summary>
	public override void LoadResources()
	{	
	}
	
	public override bool HasLoadedResources()
	{	
		return ResourceLoader.HasFinishedLoading;
	}

    /// <summary>
    /// Rebuilds the 8 list slots for m_pageCount. Called once during initialization and after each
    /// page change.
    /// </summary>
    private void _SetFacesAndTags()
    {
        for (int i = 0; i < m_senpaiHeads.Length; i++)
        {
            // The previous button on this tag is removed first, so repeated page changes do not
            // stack handlers on the same tag.
            SceneManager.Instance.CurrentScene.UIManager.RemoveButton(m_wishTagButton[i]);

            // Maps an on-screen slot to a character index. For example, page 2, slot 5 gives 5 +
            // 16 = 21. On the last page (4), only slots 0 and 1 map to real characters (32 and
            // 33); slots 2 to 7 give 34 to 39 and are hidden.
            int targetSenpaiIndex = i + 8 * m_pageCount;

            if (targetSenpaiIndex < DataManager.MAN_NUMBER)
            {
                // The head's parent is the slot object that also holds the tag, so hiding it hides
                // both for slots past the last character.
                UtilityLib.SafeSetActive(m_senpaiHeads[i].transform.parent, true);

                m_senpaiHeads[i].vectorGraphics = CharacterManager.Instance.GetCharacterFromIndex(i + 8 * m_pageCount).GetCharacterFaceSVG();
            }
            else
            {
                UtilityLib.SafeSetActive(m_senpaiHeads[i].transform.parent, false);
            }

            // targetSenpaiIndex is declared inside the loop body, so each handler keeps its own
            // slot's index. Slots past the last character still get a button, but it sits under a
            // hidden slot.
            m_wishTagButton[i] = UILib.AddDefaultButton(m_wishTags[i], new UIButton.ButtonDelegate(() =>
            {
                _OnWishTagPress(targetSenpaiIndex);

            }), true);

            //Set sprite swap animation for that wish tag button.
            m_wishTagButton[i].SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.TanabataIcon_Pressed));

            //De-activate the wish tag's wish outfit.
            if (targetSenpaiIndex < DataManager.MAN_NUMBER)
            {
                // The tag is shown only when this character's wish state is above zero. Slots past
                // the last character keep whatever active state their tag had.
                UtilityLib.SafeSetActive(m_wishTags[i], DataManager.Instance.GetSpecialOutfitState(targetSenpaiIndex, (int)DataManager.SpecialOutfitCheck.TANABATA) > 0 ? true : false);
            }
        }
    }
    
    /// <summary>
    /// Enters magnified view. It ends the tutorial for good, hides the framing UI, shows zoom out,
    /// enlarges the tree and attaches a button to each visible branch.
    /// </summary>
    private void _MagnifyTreeView()
    {
        if(m_fingerAnim != null)
        {
            m_fingerAnim.Delete();
        }

        //Stop the finger and just set if inactive.
        UtilityLib.SafeSetActive(m_fingerTut, false);

        //Indicates that player has interacted with the game before.
        m_hasEnteredMagnify = true;

        m_currentState = CurrentState.MagnifiedTreeView;
        // Restarting the delay makes branch taps do nothing for the first second in this view; see
        // the check in the handler below.
        m_delayToTap = 0;

        UtilityLib.SafeSetActive(m_root.transform.FindChild("MIDDLE_CENTER/treeViewButton"), false);
        UtilityLib.SafeSetActive(m_root.transform.FindChild("MIDDLE_CENTER/listViewButton"), false);
        UtilityLib.SafeSetActive(m_root.transform.FindChild("MIDDLE_CENTER/infoButton"), false);
        UtilityLib.SafeSetActive(m_root.transform.FindChild("MIDDLE_CENTER/daysLeft"), false);
        UtilityLib.SafeSetActive(m_root.transform.FindChild("MIDDLE_CENTER/ribbon"), false);
        UtilityLib.SafeSetActive(m_root.transform.FindChild("MIDDLE_CENTER/wishCountBoard"), false);
        UtilityLib.SafeSetActive(m_root.transform.FindChild("UPPER_LEFT/back button"), false);

        UtilityLib.SafeSetActive(m_root.transform.FindChild("UPPER_LEFT/zoomOutButton"), true);

        // Scale is set absolutely, so repeated calls do not compound. Position is left as is until
        // a drag starts.
        m_treeRoot.localScale = ((Vector3.one) * 3.5f);

        for (int i = 0; i < DataManager.MAN_NUMBER; i++)
        {
            Transform senpaiBranch = m_treeRoot.FindChild(i.ToString());

            // Only branches switched on by _OnTreeViewPress are active, so only they get heads and
            // buttons.
            if(senpaiBranch.gameObject.activeInHierarchy)
            {
                string headStr = i.ToString() + "/head";

                Transform head = m_treeRoot.FindChild(headStr);
                UtilityLib.SafeSetActive(head, true);

                SVGRenderer headSvg = head.GetComponent<SVGRenderer>();

                if (headSvg != null)
                {
                    headSvg.vectorGraphics = CharacterManager.Instance.GetCharacterFromIndex(i).GetCharacterFaceSVG();
                }

                // The for loop's i is one variable shared by every pass, so the handler captures
                // this copy to keep the character index.
                int tempInt = i;

                // Removing the button from the last visit keeps each branch at one handler across
                // repeated magnifies; on the first visit the slot still holds null.
                SceneManager.Instance.CurrentScene.UIManager.RemoveButton(m_senpaiBranchButtons[i]);

                UIButton senpaiBranchButton = UILib.AddDefaultButton(senpaiBranch, new UIButton.ButtonDelegate(() =>
                {
                    // The handler stays registered after zooming out, so this state check keeps
                    // taps in the normal tree view from opening the scene.
                    if (m_currentState == CurrentState.MagnifiedTreeView && m_delayToTap >= 1.0f)
                    {
                        SceneManager.Instance.SetCurrentSceneChild<TanabataScene>(new object[] { true, true, tempInt, false });
                    }

                }), true);

                //Set sprite swap animation for that wish tag button.
                senpaiBranchButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.NONE, null, null, null);
                m_senpaiBranchButtons[i] = senpaiBranchButton;

            }
        }
    }

    /// <summary>
    /// Restores the normal tree view and resets any drag offset. It undoes each change of
    /// _MagnifyTreeView except the branch buttons.
    /// </summary>
    private void _DemagnifyTreeView()
    {
        m_currentState = CurrentState.TreeView;

        UtilityLib.SafeSetActive(m_root.transform.FindChild("MIDDLE_CENTER/treeViewButton"), true);
        UtilityLib.SafeSetActive(m_root.transform.FindChild("MIDDLE_CENTER/listViewButton"), true);
        UtilityLib.SafeSetActive(m_root.transform.FindChild("MIDDLE_CENTER/infoButton"), true);
        UtilityLib.SafeSetActive(m_root.transform.FindChild("MIDDLE_CENTER/daysLeft"), true);
        UtilityLib.SafeSetActive(m_root.transform.FindChild("MIDDLE_CENTER/ribbon"), true);
        UtilityLib.SafeSetActive(m_root.transform.FindChild("MIDDLE_CENTER/wishCountBoard"), true);
        UtilityLib.SafeSetActive(m_root.transform.FindChild("UPPER_LEFT/back button"), true);

        UtilityLib.SafeSetActive(m_root.transform.FindChild("UPPER_LEFT/zoomOutButton"), false);

        m_treeRoot.localScale = Vector3.one;
        m_treeRoot.localPosition = Vector3.zero;

        for (int i = 0; i < DataManager.MAN_NUMBER; i++)
        {
            // Heads are hidden only for visible branches, which are the ones whose heads were
            // shown on magnify.
            if (m_treeRoot.FindChild(i.ToString()).gameObject.activeInHierarchy)
            {
                string headStr = i.ToString() + "/head";

                Transform head = m_treeRoot.FindChild(headStr);

                UtilityLib.SafeSetActive(head, false);
            }
        }
    }
    
    protected override bool _HasInitializeScene()
	{
		// Both must be set. m_instance is assigned last in _InitializeScene, so a setup that stops
		// partway reads as not initialized.
		if(m_instance != null && m_root != null)
		{
			return true;
		}
			
		return false;
	}
	
	protected override void _InitializeScene(params object[] param )
	{
		// m_currentState starts as ListView and m_pageCount at 0, so the scene opens on list page
		// 0 with the back arrow hidden.
		m_root = ResourceLoader.GetResource(PrefabID.TanabataListRoot);
        m_root.transform.parent = Root.transform;

        UILib.AutoPositionOnScreen(m_root);

        // Stretches the background to the screen size in world scale.
        UtilityLib.SetLossyScale(m_root.transform.FindChild("bg"), new Vector3(Screen.width, Screen.height, 1.0f));

        //Back button.
        Transform backButton = m_root.transform.FindChild("UPPER_LEFT/back button");

        if (backButton != null)
        {
            // Back and zoom out both play the cancel sound and share one handler, which decides
            // from the state whether to zoom out or exit.
            UIButton button = UILib.AddDefaultButton(backButton, new UIButton.ButtonDelegate(() =>
            {
                if(SoundManager.Instance != null)
                {
                    SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
                }

                _OnBackToGameButtonPress();

            }), true);

            button.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BackButtonPress));
        }

        Transform zoomOutButton = m_root.transform.FindChild("UPPER_LEFT/zoomOutButton");

        if (zoomOutButton != null)
        {
            UIButton button = UILib.AddDefaultButton(zoomOutButton, new UIButton.ButtonDelegate(() =>
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
                }

                _OnBackToGameButtonPress();

            }), true);

            button.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.ZoomOutPressed));

            // Zoom out stays hidden until the tree is magnified.
            UtilityLib.SafeSetActive(zoomOutButton, false);
        }

        Transform listViewButton = m_root.transform.FindChild("MIDDLE_CENTER/listViewButton");

        if (listViewButton != null)
        {
            // The view tabs get no SetAnimation call; their pressed look comes from the sprite
            // swaps in the view handlers.
            m_listViewButton = UILib.AddDefaultButton(listViewButton, new UIButton.ButtonDelegate(_OnListViewPress), true);
        }

        Transform treeViewButton = m_root.transform.FindChild("MIDDLE_CENTER/treeViewButton");

        if (treeViewButton != null)
        {
            m_treeViewButton = UILib.AddDefaultButton(treeViewButton, new UIButton.ButtonDelegate(_OnTreeViewPress), true);
        }
        
        m_listRoot = m_root.transform.FindChild("MIDDLE_CENTER/listBoard");
        m_treeRoot = m_root.transform.FindChild("MIDDLE_CENTER/tree");

        // The tutorial finger lives under the tree, so it is hidden with the tree in list view.
        m_fingerTut = m_root.transform.FindChild("MIDDLE_CENTER/tree/finger");

        if(m_fingerTut != null)
        {
            m_fingerRend = m_fingerTut.GetComponent<SVGImporter.SVGRenderer>();

            Transform background = m_fingerTut.FindChild("bg");

            // The finger's background child is stretched to the screen size.
            UtilityLib.SetLossyScale(background, new Vector3(Screen.width, Screen.height, 1.0f));
        }

        Transform infoButton = m_root.transform.FindChild("MIDDLE_CENTER/infoButton");

        if (infoButton != null)
        {
            UIButton button = UILib.AddDefaultButton(infoButton, new UIButton.ButtonDelegate(_OnInfoButtonPress), true);

            button.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.NONE);
        }

        // Counts characters whose wish state is above zero. The result fills the count text and
        // picks the board colour.
        int wishCount = 0;

        for (int i = 0; i < DataManager.MAN_NUMBER; i++)
        {
            if (DataManager.Instance.GetSpecialOutfitState(i, (int)DataManager.SpecialOutfitCheck.TANABATA) > 0)
            {
                wishCount++;
            }
        }

        //Texts.
        m_titleText = (m_root.transform.FindChild("MIDDLE_CENTER/ribbon/title").GetComponent<TextMeshPro>());

        if (m_titleText != null)
        {
            m_tmpList.Add(m_titleText);
            m_titleText.text = Translator.Translate(Translator.WordType.TANABATA1);
        }

        m_wishesCollectedText = (m_root.transform.FindChild("MIDDLE_CENTER/wishCountBoard/wishCountLabel").GetComponent<TextMeshPro>());

        if (m_wishesCollectedText != null)
        {
            m_tmpList.Add(m_wishesCollectedText);
            m_wishesCollectedText.text = Translator.Translate(Translator.WordType.TANABATA6);
        }

        m_instructionsText = (m_root.transform.FindChild("MIDDLE_CENTER/tree/finger/instruction").GetComponent<TextMeshPro>());

        if (m_instructionsText != null)
        {
            m_tmpList.Add(m_instructionsText);
            m_instructionsText.text = Translator.Translate(Translator.WordType.EXTRA112);
        }

        m_treeViewText = (m_root.transform.FindChild("MIDDLE_CENTER/treeViewBottom/text").GetComponent<TextMeshPro>());

        if (m_treeViewText != null)
        {
            m_tmpList.Add(m_treeViewText);
            m_treeViewText.text = Translator.Translate(Translator.WordType.TANABATA8);
        }

        m_listViewText = (m_root.transform.FindChild("MIDDLE_CENTER/listViewBottom/text").GetComponent<TextMeshPro>());

        if (m_listViewText != null)
        {
            m_tmpList.Add(m_listViewText);
            m_listViewText.text = Translator.Translate(Translator.WordType.TANABATA7);
        }

        Transform daysLeft = m_root.transform.FindChild("MIDDLE_CENTER/daysLeft");

        if (daysLeft != null)
        {
            m_daysLeftText = daysLeft.GetComponent<TextMeshPro>();

            m_tmpList.Add(m_daysLeftText);

            if (GameParam.DaysLeftTanabata == 1) //Using Singular sentence structure.
            {
			    // The "(number)" placeholder in the translated text is replaced with the days
			    // left.
			    m_daysLeftText.text = Translator.Translate(Translator.WordType.EXTRA41).Replace("(number)", GameParam.DaysLeftTanabata.ToString());
            }
            else
            {
			    m_daysLeftText.text = Translator.Translate(Translator.WordType.EXTRA41).Replace("(number)", GameParam.DaysLeftTanabata.ToString());
            }
            
        }

        Transform wishCountText = m_root.transform.FindChild("MIDDLE_CENTER/wishCountBoard/wishCountText");

        if (wishCountText != null)
        {
            m_wishCountText = wishCountText.GetComponent<TextMeshPro>();

            if (m_wishCountText != null)
            {
                // Shown as the count over 28, for example 12/28.
                m_wishCountText.text = wishCount.ToString() + "/28";
                m_tmpList.Add(m_wishCountText);
            }
        }

        // Only an exact count of 28 switches the board background to the purple asset.
        bool hasCollectedAll = wishCount == 28;

        if (hasCollectedAll)
        {
            Transform wishCountBoardBG = m_root.transform.FindChild("MIDDLE_CENTER/wishCountBoard/countColor");

            if (wishCountBoardBG != null)
            {
                SVGRenderer countRenderer = wishCountBoardBG.GetComponent<SVGRenderer>();

                if(countRenderer != null)
                {
                    countRenderer.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.PurpleCountBGForTanabata);
                }
            }
        }

        Transform forwardArrow = m_root.transform.FindChild("MIDDLE_CENTER/listBoard/forwardArrow");

        if (forwardArrow != null)
        {
            m_fwdButton = UILib.AddDefaultButton(forwardArrow, new UIButton.ButtonDelegate(_OnForwardButtonPress), true);

            m_fwdButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress));
        }

        Transform backArrow = m_root.transform.FindChild("MIDDLE_CENTER/listBoard/backArrow");

        if (backArrow != null)
        {
            m_bckButton = UILib.AddDefaultButton(backArrow, new UIButton.ButtonDelegate(_OnBackwardButtonPress), true);

            m_bckButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress));

            // The back arrow starts hidden because the list opens on page 0.
            UtilityLib.SafeSetActive(backArrow, false);
        }
        
        // Each of the 8 slots under buttonsToMap is a child named by its index, holding a
        // senpaiHead and a tanabataTag child.
        Transform buttons = m_root.transform.FindChild("MIDDLE_CENTER/listBoard/buttonsToMap");

		m_senpaiHeads = new SVGRenderer[8];
		m_wishTags = new Transform[8];
        m_wishTagButton = new UIButton[8];

        for (int i = 0; i < m_senpaiHeads.Length; i++)
        {	
			Transform face = buttons.FindChild(i.ToString() + "/senpaiHead");

			if(face != null)
            {
				m_senpaiHeads[i] = face.GetComponent<SVGRenderer>();
			}

			m_wishTags[i] = buttons.FindChild(i.ToString()+"/tanabataTag");
		}

        //Places faces and tags based on page count. By default, always at 1st slide.
		_SetFacesAndTags();

        // Published only after setup, so _HasInitializeScene reports true only for a finished
        // scene.
        m_instance = this;

        if (GameScene.Instance != null)
        {
            // GameScene's root is set active both here and on dispose.
            GameScene.Instance.Root.SetActive(true);
        }

        if (TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE) 
        {
            // A black fade-out runs only when no previous transition animation is recorded.
            TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
        }
    }

    /// <summary>
    /// Handles per-frame input. Tree view gets the tutorial timing and double-tap detection;
    /// magnified view gets the tap delay, the drag and Escape.
    /// </summary>
    protected override void _UpdateScene(float dt)
    {
        //Double tap mechanics.
        if(m_doubleTapTime > 0.0f)
        {
            // The double-tap window counts down in every state and can drop below zero, which is
            // why the Began check uses <= 0.
            m_doubleTapTime -= dt;
        }
        
        //Mechanics when in the tree view page.
        if(m_currentState == CurrentState.TreeView)
        {
            // The finger tutorial appears once m_idleTime runs out and shows until the first
            // magnify.
            if(!m_hasEnteredMagnify)
            {
                if(m_idleTime > 0.0f)
                {
                    m_idleTime -= dt;
                }
                else
                {
                    UtilityLib.SafeSetActive(m_fingerTut, true);

                    if(m_fingerAnim == null)
                    {
                        // Created once; later frames only keep the finger active.
                        m_fingerAnim = AnimationLib.FlickerColorAlpha(m_fingerRend, 4.0f);
                    }
                }
            }

            // Only the first touch is read, and only its Began phase matters here.
            if (TapHandler.TouchCount > 0)
            {
                TapHandler.Touch touch = TapHandler.GetTouch(0);

                switch (touch.phase)
                {
                    case TouchPhase.Began:
                    {
                            // Touches beginning 0.3 s apart magnify, since 0.5 - 0.3 = 0.2
                            // remains. At 0.6 s apart the timer has reached zero, so the second
                            // touch opens a new window.
                            if (m_doubleTapTime <= 0.0f)
                            {
                                m_doubleTapTime = m_doubleTapDuration;
                            }
                            else
                            {
                            //Double call back
                                m_doubleTapTime = 0.0f;
                                // Magnifying switches the state, so the magnified block below runs
                                // in this same frame and records this touch as the drag start.
                                _MagnifyTreeView();
                            }
                        }
                        break;
                }
            }
        }

        //When in the magnified tree view page.
        if (m_currentState == CurrentState.MagnifiedTreeView)
        {
            //Set delay before player can tap stuff.
            if(m_delayToTap < 3.0f)
            {
                // Stops growing once it reaches 3 s; branch buttons need at least 1 s.
                m_delayToTap += dt;
            }
          
			// The tree's position is read every frame, and the dragged result is written back at
			// the end of this block.
			Vector3 localpos = m_treeRoot.transform.localPosition;

            if (TapHandler.TouchCount > 0)
			{			
				TapHandler.Touch touch = TapHandler.GetTouch(0);

                Vector3 worldTouchPos = UILib.ScreenToWorldPos(touch.position);

                switch(touch.phase)
                {
                    //When user presses and drags finger.
                    case TouchPhase.Began:
                        {
							// A new touch fixes the drag origin in world units and the tree's
							// position at that moment.
							m_touchStartPosX = worldTouchPos.x;
							m_touchStartPosY = worldTouchPos.y;

                            m_bgStartPosX = localpos.x;
                            m_bgStartPosY = localpos.y;

                            m_scrollTime = 0.0f;
                        }

                        break;
                }

                // Offset of the finger from where this touch began.
                float dx = worldTouchPos.x - m_touchStartPosX;
                float dy = worldTouchPos.y - m_touchStartPosY;

                float posX = localpos.x;
                float posY = localpos.y;

                if (m_scrollTime < 0.15f)
                {
                    if (Mathf.Abs(dx) > 50)
                    {
                        m_scrollTime = 0.2f;
                    }
                    else
                    {
                        m_scrollTime += Time.deltaTime;
                    }
                }

                // The tree moves twice the finger offset, scaled by AspectScale.x on both axes.
                // With AspectScale.x 1, start x 100 and the finger 40 to the right, this gives 100
                // + 80 = 180, which is then clamped to 160.
                localpos.x = m_bgStartPosX + (dx * 2.0f) * Main.Instance.AspectScale.x;
                localpos.y = m_bgStartPosY + (dy * 2.0f) * Main.Instance.AspectScale.x;

                // Limits are ±160 on x and ±320 on y in the tree's local units.
                if (localpos.x > 160)
                {
                    localpos.x = 160;
                }

                if (localpos.x < -160)
                {
                    localpos.x = -160;
                }

                if (localpos.y > 320)
                {
                    localpos.y = 320;
                }

                if (localpos.y < -320)
                {
                    localpos.y = -320;
                }

                posX = posX - localpos.x;
                posY = posY - localpos.y;
				
                m_treeRoot.transform.localPosition = localpos;
			}

            //Mac native keyboard back function.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Escape zooms out only here; in the other states this scene ignores it.
                _DemagnifyTreeView();
            }
        }
    }

    /// <summary>
    /// Pausing and unpausing need no work in this scene.
    /// </summary>
    protected override void _PauseScene()
    {
    }
	
    protected override void _UnpauseScene()
    {
    }
	
    protected override void _DisposeScene()
    {
        // Leaves GameScene's root active when this scene is disposed.
        if(GameScene.Instance != null)
        {
		    GameScene.Instance.Root.SetActive(true);
        }
  	}
}
