/*
 * Builds and runs a winter holiday event overlay over the game scene. On initialisation it loads a
 * prefab and, when handed 21 character objects, moves them to the UI layer and puts a button under
 * each one. The button is green and clickable for a character with a new visit, and brown
 * otherwise. Pressing a green button plays a star burst, hides the game and this overlay, and then
 * switches to a WinterChristmasScene for that character. A quick unlock popup either spends 250
 * gems and opens the event scene, or offers only a back action when gems are short. Dispose
 * reverses the layer, button and renderer changes made on the characters.
 */
using PRIRORA.Animation;
using PRIRORA.Security;
using PRIRORA.UI;
using System.Collections.Generic;
using SVGImporter;
using TMPro;
using UnityEngine;



/// <summary>
/// A Scene whose lifecycle overrides below are called by the scene framework. _InitializeScene must
/// run before the others can find anything, because every field is filled there.
/// </summary>
public class WinterChristmasHUD : Scene
{
    /// <summary>
    /// RGB 127,73,50 and 155,193,88 from the 0–255 range, divided by 255 into Unity's 0–1 colour
    /// range.
    /// </summary>
    private Color m_colorBrown = new Color(127f/255, 73f/255, 50f/255);
    private Color m_colorGreen = new Color(155f/255, 193f/255, 88f/255);
	/// <summary>
	/// Accumulates the prop renderers of every character across the button loop, so they can be
	/// re-enabled on dispose.
	/// </summary>
	private SVGRenderer[] m_propRend = null;

	private SVGRenderer[] m_propRend2 = null;

	
	
    /// <summary>
    /// Vector graphic taken from the prefab's doneReference node. It is used as the pressed sprite
    /// for every character button.
    /// </summary>
    private SVGAsset m_highlightOnSelect;
    
    private GameObject m_rootObj;
    
    /// <summary>
    /// Indexed by area slot, sized 21 in _InitializeScene. An entry stays null for a slot whose
    /// character has no new visit.
    /// </summary>
    private UIButton[] m_UIButtons;
    private Transform[] m_buttonObjs;
    private GameObject[] m_senpaiObjs;
    private GameObject m_upperCenter;
    private GameObject m_upperLeft;
	
    private Transform m_starsRoot;
    /// <summary>
    /// Star sprites under baseStars. They are faded together after a character press, and the first
    /// one's fade drives the scene switch.
    /// </summary>
    private SpriteRenderer[] m_starRends;

    
    private TextMeshPro m_eventCountDown;
    private TextMeshPro m_titleText;
    private TextMeshPro m_givenCountText;
    private TextMeshPro m_costumeCountText;
    private Transform m_infoBtnTrans;

    private Transform m_quickUnlockTrans;
    private TextMeshPro m_quickUnlockLabel;
    /// <summary>
    /// Number of unlocked sweaters, shown as "n/32". A value of 32 or more marks the collection
    /// complete.
    /// </summary>
    private int m_costumeTotal;

    //PopUp
    private Transform m_popUpConfirm;
    private TextMeshPro m_popUpTitle;
    private TextMeshPro m_popUpMessage;
    private Transform m_buyButton;
    private Transform m_exitButton;
    private Transform m_gemCounter;
    private TextMeshPro m_gemTextMesh;
    private List<TextMeshPro> m_tmpList = new List<TextMeshPro>();
    /// <summary>
    /// Starts at -1, which the clamped gem count can never equal. Because of this the first
    /// _UpdateCounts call always writes the text.
    /// </summary>
    private int m_oldGems = -1;

    /// <summary>
    /// Builds the whole overlay. A null param returns before the prefab loads, so m_rootObj stays
    /// null and _HasInitializeScene keeps reporting false.
    /// </summary>
    protected override void _InitializeScene(params object[] param)
    {
        if (param == null)
        {
            return;
        }

        // The loaded prefab asset is replaced by its instance in the same field, so every later
        // lookup searches the live copy under Root.
        m_rootObj = Resources.Load<GameObject>("Prefabs/WinterChristmasHUD");
        if (m_rootObj != null)
        {
            m_rootObj = Object.Instantiate(m_rootObj) as GameObject;
            m_rootObj.transform.localScale = Main.Instance.AspectScale;
            m_rootObj.transform.parent = Root.transform;

            m_starsRoot = m_rootObj.transform.FindChild("baseStars");
            if(m_starsRoot != null)
            {
                m_starRends = m_starsRoot.GetComponentsInChildren<SpriteRenderer>();
            }
            
            UILib.AutoPositionOnScreen(m_rootObj);
        }
        // Stretches the background to the screen's pixel size in world scale, whatever the aspect
        // scale applied to the root.
        UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("bg"), new Vector3(Screen.width, Screen.height, 1));

        // TOP SIDE
        m_upperCenter = m_rootObj.transform.FindChild("UPPER_CENTER").gameObject;

        // Only a 21-element call sets up the characters and the top texts. Any other length leaves
        // m_senpaiObjs null, so every slot's button is hidden in the loop below.
        if (param.Length == 21)
        {
            // The cast succeeds only if the caller's params array really is a GameObject[]. An
            // object[] holding GameObjects would throw here.
            m_senpaiObjs = (GameObject[])param;

            // info button
            m_infoBtnTrans = m_upperCenter.transform.FindChild("infoBtn");
            if (m_infoBtnTrans != null)
            {
                // Hides the top sections and opens the info page as a child scene. _UnpauseScene
                // shows those sections again when this scene resumes.
                UIButton infoButton = UILib.AddDefaultButton(m_infoBtnTrans, () =>
                {
                    UtilityLib.SafeSetActive(m_upperCenter, false);
                    UtilityLib.SafeSetActive(m_upperLeft, false);
                    string[] titles = new string[] { WinterChristmasData.GetGameScenePopUpText(0) };
                    string[] messages = new string[] { WinterChristmasData.GetGameScenePopUpText(1) };
                    SVGAssetID[] icons = new SVGAssetID[] { SVGAssetID.WinterChristmasIconLeft, SVGAssetID.WinterChristmasIconCenter, SVGAssetID.WinterChristmasIconRight };
                    SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_TWO, titles, messages, null, icons, null);
                });
                infoButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, Resources.Load<SVGAsset>("Source/UI/General/btn_info_pressed"));
            }

            // event count down
            Transform eventCountDown = m_upperCenter.transform.FindChild("eventCountDown");
            if (eventCountDown != null)
            {
                m_eventCountDown = eventCountDown.GetComponent<TextMeshPro>();
                m_tmpList.Add(m_eventCountDown);
            }

            // ribbon
            Transform titleText = m_upperCenter.transform.FindChild("ribbon/title");
            if (titleText != null)
            {
                m_titleText = titleText.GetComponent<TextMeshPro>();
                m_tmpList.Add(m_titleText);
            }

            // costume counter
            Transform givenCountText = m_upperCenter.transform.FindChild("countBoard/countLabel");
            if(givenCountText != null)
            {
                m_givenCountText = givenCountText.GetComponent<TextMeshPro>();
                m_tmpList.Add(m_givenCountText);
            }

            Transform costumeCountText = m_upperCenter.transform.FindChild("countBoard/countText");
            if(costumeCountText != null)
            {
                m_costumeCountText = costumeCountText.GetComponent<TextMeshPro>();
                m_tmpList.Add(m_costumeCountText);
            }

            // Fills the "(number)" placeholder of the translated text with the days left. For
            // example, 5 days turns "(number) days" into "5 days".
            UtilityLib.ChangeText(m_eventCountDown, Translator.Translate(Translator.WordType.EXTRA41).Replace("(number)", GameParam.DaysLeftWinterChristmas.ToString()));
            UtilityLib.ChangeText(m_titleText, Translator.Translate(Translator.WordType.EXTRA301));
            UtilityLib.ChangeText(m_givenCountText, Translator.Translate(Translator.WordType.EXTRA254));

            m_costumeTotal = WinterChristmasData.UglySweaterUnlockedCount();
            UtilityLib.ChangeText(m_costumeCountText, m_costumeTotal + "/32");

            // Shows the done marker once every sweater is unlocked. The count is read once here,
            // so it does not refresh while the scene is open.
            if(m_costumeTotal >= 32)
            {
                UtilityLib.SafeSetActive(m_upperCenter.transform.FindChild("countBoard/doneRef").gameObject, true);
            }
        }

        
        // Read before the button loop because the green buttons take this asset as their pressed
        // sprite.
        Transform highlightOnSelect = m_rootObj.transform.FindChild("doneReference");
        if (highlightOnSelect != null)
        {
            SVGRenderer asset = highlightOnSelect.GetComponent<SVGRenderer>();
            if (asset != null)
            {
                m_highlightOnSelect = asset.vectorGraphics;
            }
        }
        

        // Both arrays have 21 slots. The loop below indexes them by area position, so the cafe's
        // area array must not be longer than 21.
        m_buttonObjs = new Transform[21];
        m_UIButtons = new UIButton[21];

        // Set layer of senpai objects to UI
        if (m_senpaiObjs != null)
        {
            foreach (GameObject obj in m_senpaiObjs)
            {
                if (obj != null)
                {
                    Transform[] transformList = obj.GetComponentsInChildren<Transform>(true);
                    if (transformList != null)
                    {
                        foreach (Transform tr in transformList)
                        {
                            // Moves every descendant, inactive ones included, onto the UI layer so
                            // the HUD camera draws them. _DisposeScene sets them to Default
                            // afterwards rather than to whatever layer they had before.
                            tr.gameObject.layer = LayerMask.NameToLayer("UI");
                        }
                    }
                }
            }
        }

        // set up senpai buttons
        for (int i = 0; i < GameManager.Instance.GetCafe.CurrentAreaArray.Length; i++)
        {
			// A copy is made because a lambda would otherwise capture the single for-loop variable
			// and see its final value. charIndex is declared inside the body, so it is fresh on
			// each pass already.
			int index = i;
            // Button objects in the prefab are named by slot number: "0", "1" and so on.
            m_buttonObjs[i] = m_rootObj.transform.FindChild(i.ToString());
            int charIndex = GameManager.Instance.GetCafe.CurrentAreaArray[i].CharacterIndexInArea;
            if (m_senpaiObjs != null && m_senpaiObjs[i] != null)
            {
                Animator objAnimator = m_senpaiObjs[i].GetComponent<Animator>();
                if (objAnimator != null)
                {
                    AnimatorStateInfo animState = objAnimator.GetCurrentAnimatorStateInfo(0);
                    // A character in the MaidCafeMaid state has its parent shifted 100 units along
                    // x so the HUD layout fits.
                    if (animState.IsName("MaidCafeMaid"))
                    {
                        m_senpaiObjs[i].transform.parent.localPosition = new Vector3(100, 0f, 0f);
                    }

                    // Uses the character's own index, not the slot, to choose its idle animation.
                    objAnimator.Play(CharacterManager.m_characterIdleAnimation[charIndex]);

                }
                
                // hide stuff
                Transform prop = m_senpaiObjs[i].transform.FindChild("prop");
                if (prop != null)
                {
                    // The renderers found so far are kept and merged after this character's
                    // renderers are processed. Without that, each pass would overwrite the earlier
                    // characters' lists.
                    SVGRenderer[] prevRend = m_propRend;
                    m_propRend = prop.GetComponentsInChildren<SVGRenderer>(true);
                    if(m_propRend != null)
                    {
                        // Each prop renderer is hidden while its GameObject stays active. The
                        // renderer is re-enabled in _DisposeScene, from m_propRend and m_propRend2,
                        // which collect every character's props.
                        for(int j = 0; j < m_propRend.Length; j++)
                        {
                            m_propRend[j].gameObject.SetActive(false);
                            m_propRend[j].gameObject.SetActive(true);
                            m_propRend[j].enabled = false;
                        }
                    }
                    m_propRend = UtilityLib.AppendRenderers(prevRend, m_propRend);
                }
                // Second prop node handled the same way, collected separately into m_propRend2.
                Transform prop2 = m_senpaiObjs[i].transform.FindChild("Inflatable mini pool");
                if(prop2 != null)
                {
                    SVGRenderer[] prevRend2 = m_propRend2;
                    m_propRend2 = prop2.GetComponentsInChildren<SVGRenderer>(true);
                    if (m_propRend2 != null)
                    {
                        for (int j = 0; j < m_propRend2.Length; j++)
                        {
                            m_propRend2[j].gameObject.SetActive(false);
                            m_propRend2[j].gameObject.SetActive(true);
                            m_propRend2[j].enabled = false;
                        }

                        
                    }
                    m_propRend2 = UtilityLib.AppendRenderers(prevRend2, m_propRend2);
                }


                

                // align buttons
                m_buttonObjs[i].transform.parent = m_senpaiObjs[i].transform;
                // Reparents the button onto the character so it follows the character, 230 units
                // below its origin in local space.
                m_buttonObjs[i].transform.localPosition = Vector3.down * 230;

                // set up buttons
                SVGRenderer button = m_buttonObjs[i].transform.GetComponent<SVGRenderer>();
                // A character without a new visit gets a brown button and no UIButton, so it never
                // responds to presses.
                if(!WinterChristmasData.isXmasCookieNewVisit(charIndex))
                {//change to brown color for used button
                    button.color = m_colorBrown;
                }
                else
                {//if visitor has new visit, green and functional
                    button.color = m_colorGreen;
                    m_UIButtons[i] = UILib.AddDefaultButton(m_buttonObjs[i],() => _OnSenpaiPress(index,charIndex));
                    m_UIButtons[i].SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, m_highlightOnSelect);

                    // Hover colours stop changing while the quick unlock popup is open, so the
                    // buttons behind it stay green.
                    m_UIButtons[i].HoverOffDeleg = () =>
                    {
                        if (m_popUpConfirm != null && m_popUpConfirm.gameObject.activeSelf)
                        {
                            return;
                        }
                        if (button != null)
                        {
                            button.color = m_colorGreen; 
                        }
                    };

                    // White on hover over and green on hover off give the hover highlight. The
                    // pressed sprite comes from m_highlightOnSelect.
                    m_UIButtons[i].HoverOverDeleg = () =>
                    {
                        if (m_popUpConfirm != null && m_popUpConfirm.gameObject.activeSelf)
                        {
                            return;
                        }
                        if (button != null)
                        {
                            button.color = Color.white;
                        }
                    };
                }

                

            }
            else
            {
                // A slot without a character object, or any slot when no objects were passed, has
                // its button hidden instead of left floating in the prefab.
                m_buttonObjs[i].gameObject.SetActive(false);
            }
        }
        
        // Top Left Button
        m_upperLeft = m_rootObj.transform.FindChild("UPPER_LEFT").gameObject;
        Transform backButtonTrans = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
        if (backButtonTrans != null)
        {
            // The on-screen back button shares its handler with the device back key, so both first
            // close the popup.
            UIButton backButton = UILib.AddDefaultButton(backButtonTrans, OnDeviceBackButtonPress);
            backButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BackButtonPress));
        }

        

        
        // Bottom Center
        Transform bottomCenter = m_rootObj.transform.FindChild("LOWER_CENTER");
        if(bottomCenter != null)
        {
            // Quick unlock
            m_quickUnlockTrans = bottomCenter.FindChild("specialButton");
            if(m_quickUnlockTrans != null)
            {
                // With all 32 sweaters unlocked there is nothing to quick unlock, so the button is
                // hidden.
                if(WinterChristmasData.UglySweaterUnlockedCount() >= 32)
                {
                    UtilityLib.SafeSetActive(m_quickUnlockTrans, false);
                }

                Transform quickUnlockText = m_quickUnlockTrans.FindChild("text");
                if(quickUnlockText != null)
                {
                    m_quickUnlockLabel = quickUnlockText.GetComponent<TextMeshPro>();
                    UtilityLib.ChangeText(m_quickUnlockLabel, Translator.Translate(Translator.WordType.EXTRA302));
                }
                

                // Opening the popup also shows the gem counter and hides this button. The exit
                // button and the back handler reverse all three.
                UIButton quickUnlockButton = UILib.AddDefaultButton(m_quickUnlockTrans, () => 
                {
                    if (m_popUpConfirm != null && m_popUpConfirm.gameObject.activeSelf)
                    {
                        return;
                    }
                    UtilityLib.SafeSetActive(m_quickUnlockTrans, false);
                    UtilityLib.SafeSetActive(m_popUpConfirm, true);
                        UtilityLib.SafeSetActive(m_gemCounter, true);
                    });
                quickUnlockButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.OblongButtonPress));

                // The label sits at y 10 normally and drops to y 5 while hovered, following the
                // pressed sprite. Both changes are skipped while the popup is open.
                quickUnlockButton.HoverOffDeleg = () =>
                {
                    if (m_popUpConfirm != null && m_popUpConfirm.gameObject.activeSelf)
                    {
                        return;
                    }
                    m_quickUnlockLabel.color = GameParam.TEXT_COLOR;
                    m_quickUnlockLabel.transform.localPosition = new Vector3(15f, 10f, 0f);
                };

                quickUnlockButton.HoverOverDeleg = () =>
                {
                    if (m_popUpConfirm != null && m_popUpConfirm.gameObject.activeSelf)
                    {
                        return;
                    }
                    m_quickUnlockLabel.color = GameParam.TEXT_COLOR2;
                    m_quickUnlockLabel.transform.localPosition = new Vector3(15f, 5f, 0f);
                };

            }
        }

        // Gem counter
        m_gemCounter = m_rootObj.transform.FindChild("LOWER_LEFT/gem");
        if (m_gemCounter != null)
        {
            Transform gemText = m_gemCounter.FindChild("text");
            if (gemText != null)
            {
                m_gemTextMesh = gemText.GetComponent<TextMeshPro>();
            }
        }
        // The threshold of 250 gems matches the price shown and deducted by the buy button. It is
        // checked once here, so the popup's content is fixed for the scene's lifetime.
        bool enoughGems = (int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems) >= 250;

        // PopUp
        m_popUpConfirm = m_rootObj.transform.FindChild("MIDDLE_CENTER/popup");
        if(m_popUpConfirm != null)
        {
            Transform popUpBg = m_popUpConfirm.FindChild("bg");
            UtilityLib.SetLossyScale(popUpBg, new Vector3(Screen.width, Screen.height, 1));

            Transform popUpTitle = m_popUpConfirm.FindChild("title");
            if (popUpTitle != null)
            {
                m_popUpTitle = popUpTitle.GetComponent<TextMeshPro>();

                // Literal text, unlike the other labels, which go through Translator.
                UtilityLib.ChangeText(m_popUpTitle, "Quick Unlock");

            }

            Transform popUpMessage = m_popUpConfirm.FindChild("textTMP");
            if (popUpMessage != null)
            {
                m_popUpMessage = popUpMessage.GetComponent<TextMeshPro>();
                // The message depends on affordability: one translated text when 250 gems are
                // available, another when they are not.
                if (enoughGems)
                {
                    UtilityLib.ChangeText(m_popUpMessage, Translator.Translate(Translator.WordType.EXTRA303));
                }
                else
                {
                    UtilityLib.ChangeText(m_popUpMessage, Translator.Translate(Translator.WordType.EXTRA304));
                }
            }



            SVGAsset redPress = ResourceLoader.GetResource(SVGAssetID.RedButtonPress);

            m_buyButton = m_popUpConfirm.FindChild("buyButton");
            if (m_buyButton != null)
            {
                // With enough gems, only the buy button is set up and the exit button is hidden.
                // Otherwise it is the reverse, so the popup holds exactly one of the two.
                if (enoughGems)
                {
                    Transform buyText = m_buyButton.FindChild("text");
                    if (buyText != null)
                    {
                        TextMeshPro buyLabel = buyText.GetComponent<TextMeshPro>();
                        // Both the label and its nested shadow copy get the price, so they stay
                        // identical.
                        UtilityLib.ChangeText(buyLabel, "250");
                        Transform buyText2 = buyText.FindChild("text");
                        if (buyText2 != null)
                        {
                            TextMeshPro buyLabelShadow = buyText2.GetComponent<TextMeshPro>();
                            UtilityLib.ChangeText(buyLabelShadow, "250");
                        }
                    }

                    // Deducts the gems, hides the buy button so it cannot be pressed twice, and
                    // rolls the counter from the last shown value to the new one.
                    UIButton buyButton = UILib.AddDefaultButton(m_buyButton, () =>
                    {
                        SoundManager.Instance.PlaySFX(SoundManager.SfxID.Buy);
                        DataManager.Instance.DecreaseGems(250);
                        UtilityLib.SafeSetActive(m_buyButton, false);

                        if (m_gemTextMesh != null)
                        {
                            // Clamped to 0..MAX_GEMS, as in _UpdateCounts, so the display never
                            // goes negative or past the cap.
                            int actualGems = Mathf.Clamp((int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems), 0, GameParam.MAX_GEMS);
                            if (actualGems != m_oldGems)
                            {
                                AnimationBehavior bhvr = AnimationLib.CountAnimation(m_gemTextMesh, m_oldGems, actualGems, 1f);

                                // The scene switch waits for the counter animation to end. For
                                // example, it rolls from 300 to 50 over one second and then leaves
                                // for the event scene.
                                bhvr.onEnd = () =>
                                {
                                    SceneManager.Instance.ExitCurrentScene();
                                    SceneManager.Instance.SetCurrentSceneChild<WinterChristmasScene>(0, true);
                                    UtilityLib.SafeSetActive(GameScene.Instance.Root, false);
                                };



                            }
                            // Keeps the shown value in step so a later _UpdateCounts does not
                            // animate the same change again.
                            m_oldGems = actualGems;
                        }
                    });
                    buyButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, redPress);
                    buyButton.HoverOffDeleg = () =>
                    {
                        // Same press effect as the quick unlock label: y 10 normally, y 5 while
                        // hovered.
                        buyText.localPosition = new Vector3(24f, 10f, 0f);
                    };

                    buyButton.HoverOverDeleg = () =>
                    {
                        buyText.localPosition = new Vector3(24f, 5f, 0f);
                    };
                }
                else
                {
                    UtilityLib.SafeSetActive(m_buyButton, false);
                }

                
            }

            m_exitButton = m_popUpConfirm.FindChild("exitButton");
            if (m_exitButton != null)
            {
                if (!enoughGems)
                {
                    Transform backText = m_exitButton.FindChild("text");
                    if (backText != null)
                    {
                        TextMeshPro exitLabel = backText.GetComponent<TextMeshPro>();
                        UtilityLib.ChangeText(exitLabel, Translator.Translate(Translator.WordType.BACK));
                        Transform backText2 = backText.FindChild("text");
                        if (backText2 != null)
                        {
                            TextMeshPro exitLabelShadow = backText2.GetComponent<TextMeshPro>();
                            UtilityLib.ChangeText(exitLabelShadow, Translator.Translate(Translator.WordType.BACK));
                        }
                    }

                    // Returns to the state before the popup opened: quick unlock visible, popup
                    // and gem counter hidden.
                    UIButton exitButton = UILib.AddDefaultButton(m_exitButton, () =>
                    {
                        UtilityLib.SafeSetActive(m_quickUnlockTrans, true);
                        UtilityLib.SafeSetActive(m_popUpConfirm, false);
                        UtilityLib.SafeSetActive(m_gemCounter, false);
                    });
                    exitButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, redPress);
                    exitButton.HoverOffDeleg = () =>
                    {
                        backText.localPosition = new Vector3(0f, 10f, 0f);
                    };

                    exitButton.HoverOverDeleg = () =>
                    {
                        backText.localPosition = new Vector3(0f, 5f, 0f);
                    };
                }
                else
                {
                    UtilityLib.SafeSetActive(m_exitButton, false);
                }
                
            }
        }

		// The first call writes the gem text directly instead of animating it from the -1 start
		// value.
		_UpdateCounts(true);
		}
	
	/// <summary>
	/// Reports initialisation purely by whether the prefab instance exists.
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
	/// Shows the root again, plus the top sections that the info button hid before opening its
	/// child scene.
	/// </summary>
	protected override void _UnpauseScene()
	{
        Root.SetActive(true);
        UtilityLib.SafeSetActive(m_upperCenter, true);
        UtilityLib.SafeSetActive(m_upperLeft, true);
	}
	
	/// <summary>
	/// Reverses the changes made on objects this scene does not own. The character objects outlive
	/// the HUD, so their layers and renderers have to be restored here.
	/// </summary>
	protected override void _DisposeScene()
	{
        // Reset layer of senpais
        if (m_senpaiObjs != null)
        {
            foreach (GameObject obj in m_senpaiObjs)
            {
                if (obj != null)
                {
                    Transform[] transformList = obj.GetComponentsInChildren<Transform>(true);
                    if (transformList != null)
                    {
                        foreach (Transform tr in transformList)
                        {
                            // Every descendant is set to Default, whatever layer it had before
                            // initialisation.
                            tr.gameObject.layer = LayerMask.NameToLayer("Default");
                        }
                    }
                }
            }
        }

        if (m_buttonObjs != null)
        {
            for (int i = 0; i < m_buttonObjs.Length; i++)
            {
                if (m_buttonObjs[i] != null)
                {
                    // The buttons were reparented under the characters, so destroying the HUD root
                    // alone would leave them behind. They are destroyed here one by one.
                    UtilityLib.SafeDestroy(m_buttonObjs[i].gameObject);
                }
            }
        }

        // Shows the prop renderers again that initialisation disabled on the characters.
        if (m_propRend != null)
		{
			for(int  i = 0; i < m_propRend.Length; i++)
			{
				m_propRend[i].enabled = true;
			}
		}

		if (m_propRend2 != null)
		{
			for (int i = 0; i < m_propRend2.Length; i++)
			{
				m_propRend2[i].enabled = true;
			}
		}
	}
	
	/// <summary>
	/// Map scrolling is frozen while the popup is open, so dragging over it does not move the game
	/// map.
	/// </summary>
	protected override void _UpdateScene(float dt)
	{
        if (m_popUpConfirm != null && m_popUpConfirm.gameObject.activeSelf)
        {
            return;
        }

        if (GameScene.Instance != null)
        {
            GameScene.Instance.UpdateMapScroll();
        }
    }

    /// <summary>
    /// Refreshes the gem label. On the first call it writes the text directly. On later calls it
    /// animates from the last shown value, and it does nothing when the value has not changed. For
    /// example, -1 to 300 on the first call sets "300", and a later 300 to 50 animates.
    /// </summary>
    public void _UpdateCounts(bool isFirst = false)
    {
        if(m_gemTextMesh != null)
        {
            int actualGems = Mathf.Clamp((int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems), 0, GameParam.MAX_GEMS);
            
            if (actualGems != m_oldGems && !isFirst)
            {
                AnimationLib.CountAnimation(m_gemTextMesh, m_oldGems, actualGems, 1f);
            }
            else if (actualGems != m_oldGems)
            {
                m_gemTextMesh.text = actualGems.ToString();
            }
            m_oldGems = actualGems;
        }
    }

	/// <summary>
	/// Closes the popup if it is open and stays in this scene. Only when the popup is closed does
	/// it leave the scene.
	/// </summary>
	public override void OnDeviceBackButtonPress()
	{
		if (SoundManager.Instance != null)
		{
			SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
		}

        if (m_popUpConfirm != null && m_popUpConfirm.gameObject.activeSelf)
        {
            UtilityLib.SafeSetActive(m_quickUnlockTrans, true);
            UtilityLib.SafeSetActive(m_popUpConfirm, false);
            UtilityLib.SafeSetActive(m_gemCounter, false);
            return;
        }


        if (SceneManager.Instance != null)
		{
			SceneManager.Instance.ExitCurrentScene();
		}
	}

    /// <summary>
    /// Runs from a green button's click. It checks the visit state again, so a character already
    /// used does nothing.
    /// </summary>
    private void _OnSenpaiPress(int index, int charIndex)
    {
        if (SceneManager.Instance == null || GameManager.Instance == null || CharacterManager.Instance == null)
        {
            return;
        }
        if (m_popUpConfirm != null && m_popUpConfirm.gameObject.activeSelf)
        {
            return;
        }
        if(!WinterChristmasData.isXmasCookieNewVisit(charIndex))
        {
            return;
        }
        UtilityLib.SafeSetActive(m_quickUnlockTrans, false);
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }

		// Turns the button brown and disables it immediately, so a second press during the
		// animation cannot start another transition.
		var button = m_buttonObjs[index].transform.GetComponent<SVGRenderer>();
		button.color = m_colorBrown;
        if (index < m_UIButtons.Length && m_UIButtons[index] != null)
        {
            m_UIButtons[index].IsEnabled = false;

        }

        // Moves the star group under the pressed button, so the burst centres on that character.
        m_starsRoot.parent = button.transform;
        m_starsRoot.localPosition = Vector3.zero;

        // Grows the stars to half scale over 0.5 s, then collapses them to zero and fades every
        // star from alpha 1 to 0 over 0.3 s.
        var bhvr = AnimationLib.LerpLocalScaleGameObject(m_starsRoot.gameObject, Vector3.one * 0.5f, 0.5f);
        bhvr.onEnd = () =>
        {
	        m_starsRoot.localScale = Vector3.zero;
	        if (m_starRends != null)
	        {
		        for (int i = 0; i < m_starRends.Length; i++)
		        {
			        // Only the first star's fade carries the continuation, so the transition
			        // starts once instead of once per star.
			        if (i == 0)
			        {
				        var litBhvr = AnimationLib.LerpAlphaColorChange(m_starRends[i], 1f, 0f, 0.3f);
				        litBhvr.onEnd = () =>
				        {
					        for (int j = 0; j < m_starRends.Length; j++)
					        {
						        // All stars are reset to opaque white while the group's scale is
						        // zero. The reset is invisible, and the next burst starts fully
						        // lit.
						        m_starRends[j].color = new Color(1f, 1f, 1f, 1f);
					        }

					        // Hides the game scene and this HUD, then defers the scene switch to a
					        // coroutine run on Main.Instance.
					        UtilityLib.SafeSetActive(GameScene.Instance.Root, false);
					        Root.SetActive(false);
					        Main.Instance.StartCoroutine(_GoToChristmasScene(charIndex));
				        };
			        }
			        else
			        {
				        AnimationLib.LerpAlphaColorChange(m_starRends[i], 1f, 0f, 0.3f);
			        }
		        }
	        }
        };
    }

    /// <summary>
    /// Waits 0.1 s after the HUD is hidden, then exits this scene and opens the event scene for the
    /// pressed character's index.
    /// </summary>
    private System.Collections.IEnumerator _GoToChristmasScene(int charIndex)
    {
	    yield return new WaitForSeconds(0.1f);
	    SceneManager.Instance.ExitCurrentScene();
	    SceneManager.Instance.SetCurrentSceneChild<WinterChristmasScene>(charIndex);
    }
}
