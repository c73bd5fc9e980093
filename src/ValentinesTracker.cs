/*
 * Drives a Valentine's event screen that shows the characters as a paged grid of chocolate boxes
 * and lets the player spend gems to give one of them a full box. _InitializeScene instantiates the
 * prefab, finds its parts by child path and wires every button, then fills page 0 and the gem
 * counter. The screen has three nested modes kept in isBuyMode and isConfirmMode: the normal view,
 * buy mode (boxes become clickable) and confirm mode (a purchase popup over buy mode). The back
 * button and _UnpauseScene unwind these one level at a time. A confirmed purchase deducts 200
 * gems, animates the gem counter, then saves level 3 for the chosen character and fades into the
 * ValentinesChocolate scene.
 */
using UnityEngine;
using SVGImporter;
using PRIRORA.Security;
using PRIRORA.Animation;
using PRIRORA.UI;
using TMPro;

public class ValentinesTracker : Scene
{
	#region Variables
	/// <summary>
	/// References to one grid slot: the slot transform, the renderer for the character face and
	/// three heart renderers that _SetSenpaiChocolates fills.
	/// </summary>
	private struct ChocolateBox
	{
		public Transform baseBox;
		public SVGRenderer headRend;
		public SVGRenderer[] heartRend;
	}
	#endregion	

	#region Fields
	private GameObject m_rootObj;

	/// <summary>
	/// Twelve slots per page; this length is also used as the page size when slot and page are
	/// turned into a character index.
	/// </summary>
	private ChocolateBox[] m_chocolateBoxes = new ChocolateBox[12];

	/// <summary>
	/// Current page, kept within 0..2 by the arrow handlers; with a slot index it gives the
	/// character index.
	/// </summary>
	private int m_pageNumber;

	private GameObject m_upperCenter;
	private GameObject m_upperLeft;

	private TextMeshPro m_eventCountDown;

	private Transform[] m_pagePegs;

	private Transform m_rightButton;
	private Transform m_leftButton;

	private TextMeshPro m_counter;
	private SVGRenderer m_counterColorRend;
	private SVGAsset m_counterAltColor;

	private Transform m_buyButton;
	private Transform m_bgOverlay;

	private TextMeshPro m_ribbonLabel;
	private Transform m_countBoard;

	private Transform m_popUpTrans;
	private Transform m_superOverlay;

	private TextMeshPro m_popUpText;
	private Transform m_confirmButton;
	private SVGRenderer m_characterFaceRend;
	private Transform m_lowerLeft;

	private TextMeshPro m_gemTextMesh;

	private Transform m_infoBtnTrans;

	private Transform m_backButton;


	/// <summary>
	/// One scale animation per slot, created paused during init and resumed by _ActivateAnimations
	/// only while in buy mode.
	/// </summary>
	private AnimationBehavior[] m_throbAnims = new AnimationBehavior[12];

	/// <summary>
	/// The box buttons are created on the first entry into buy mode; later entries only reset their
	/// hover animation.
	/// </summary>
	private bool areButtonsSet = false;
	private bool isBuyMode = false;
	/// <summary>
	/// Confirm mode is only entered from buy mode, so the back button and _UnpauseScene clear
	/// confirm mode before buy mode.
	/// </summary>
	private bool isConfirmMode = false;
	/// <summary>
	/// Stays null until _OnBuyingChocolates runs for the first time.
	/// </summary>
	private UIButton[] boxButtons;

	/// <summary>
	/// Last gem value written to the counter; -1 before the first read so the first comparison
	/// always differs.
	/// </summary>
	private int m_oldGems = -1;

	/// <summary>
	/// Heart images indexed 0..2, matching the three groups returned by _GetChocolateToRender.
	/// </summary>
	private SVGAsset[] m_chocoHeartAssets = new SVGAsset[3];
	#endregion

	#region Methods
	/// <summary>
	/// Order matters here: the prefab must exist before any FindChild, and the slots must be filled
	/// before _SetSenpaiChocolates runs near the end.
	/// </summary>
	protected override void _InitializeScene (params object[] param)
	{
		m_chocoHeartAssets[0] = Resources.Load ("Source/Valentines/ValentinesTracker/choco_mini_milk") as SVGAsset;
		m_chocoHeartAssets[1] = Resources.Load ("Source/Valentines/ValentinesTracker/choco_mini_white") as SVGAsset;
		m_chocoHeartAssets[2] = Resources.Load ("Source/Valentines/ValentinesTracker/choco_mini_dark") as SVGAsset;

		// Load/Instantiate the prefab of the tracker
		m_rootObj = Resources.Load<GameObject>("Prefabs/Feb Major/ValentinesTracker");
		if(m_rootObj != null)
		{
			// Parenting under the scene Root means Root.SetActive in pause and unpause hides and
			// shows the whole tracker.
			m_rootObj = Instantiate(m_rootObj) as GameObject;
			m_rootObj.transform.localScale = Main.Instance.AspectScale;
			m_rootObj.transform.parent = Root.transform;
		}
		UILib.AutoPositionOnScreen(m_rootObj);

		m_backButton = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
		if (m_backButton != null)
		{
			UIButton backButton = UILib.AddDefaultButton(m_backButton, OnDeviceBackButtonPress, true);
			backButton.SetAnimation 
			(
				UIButton.HoverAnimTypes.SPRITE_SWAP, 
				null, 
				ResourceLoader.GetResource (SVGAssetID.BackButtonPress), 
				null
			);
		}

		m_upperCenter = m_rootObj.transform.FindChild ("UPPER_CENTER").gameObject;
		m_upperLeft = m_rootObj.transform.FindChild ("UPPER_LEFT").gameObject;

		Transform eventCountDown = m_upperCenter.transform.FindChild ("eventCountDown");
		if (eventCountDown != null) 
		{
			m_eventCountDown = eventCountDown.GetComponent<TextMeshPro>();
			// Fills the "(number)" placeholder with the days left, so 5 days gives the translated
			// sentence containing 5.
			UtilityLib.ChangeText (m_eventCountDown, Translator.Translate(Translator.WordType.EXTRA41).Replace("(number)", GameParam.DaysLeftValentines.ToString()));
		}

		Transform infoText = m_upperCenter.transform.FindChild ("infoText");
		if (infoText != null) 
		{
			UtilityLib.ChangeText (infoText, Translator.Translate(Translator.WordType.EXTRA366));
		}



		m_buyButton = m_rootObj.transform.FindChild ("LOWER_RIGHT/ok button");
		if (m_buyButton != null)
		{
			string okString = Translator.Translate(Translator.WordType.EXTRA357);
			Transform okText = m_buyButton.FindChild ("text");
			if (okText != null)
			{
				TextMeshPro text = okText.GetComponent<TextMeshPro>();
				UtilityLib.ChangeText (text, okString);

				Transform shadowText = okText.FindChild ("text");
				if (shadowText != null)
				{
					TextMeshPro shadow = shadowText.GetComponent<TextMeshPro> ();
					UtilityLib.ChangeText (shadow, okString);
				}
			}

			// This button only enters buy mode; the gem purchase happens on the popup's confirm
			// button.
			UIButton okButton = UILib.AddDefaultButton(m_buyButton, delegate () 
				{ 
					_OnBuyingChocolates ();
					
				}, true);
			okButton.SetAnimation 
			(
				UIButton.HoverAnimTypes.SPRITE_SWAP, 
				null, 
				ResourceLoader.GetResource (SVGAssetID.BlueButtonPress), 
				null
			);

			// While pressed the label drops from y 10 to y 5, following the pressed sprite swap,
			// and returns on release.
			okButton.HoverOffDeleg = delegate()
			{
				okText.localPosition = new Vector3(0,10,0);
			};

			okButton.HoverOverDeleg = delegate()
			{
				okText.localPosition = new Vector3(0,5,0);
			};
		}

		m_infoBtnTrans = m_rootObj.transform.FindChild ("UPPER_RIGHT/infoBtn");
		if (m_infoBtnTrans != null) 
		{
			// Opens a GenericScene child whose body appends the event countdown in red rich text
			// below the description.
			UIButton infoBtn = UILib.AddDefaultButton(m_infoBtnTrans, delegate()
			{
				string[] textDetail = { Translator.Translate(Translator.WordType.EXTRA360)+"!"};
				string[] details = {Translator.Translate(Translator.WordType.EXTRA363)+"\n\n<color=red>"+Translator.Translate(Translator.WordType.EXTRA41).Replace("(number)",GameParam.DaysLeftValentines.ToString())+"</color>"};
				
				SVGAssetID[] assets = { SVGAssetID.Size, SVGAssetID.ValentinesCenter, SVGAssetID.Size };
				SceneManager.Instance.SetCurrentSceneChild<GenericScene>(new object[]{ GenericScene.SetupType.GENERIC_TWO, textDetail, details, null, assets, null });
			}, true);

			infoBtn.SetAnimation
			(
				UIButton.HoverAnimTypes.SPRITE_SWAP, 
				null, 
				Resources.Load<SVGAsset>("Source/UI/General/btn_info_pressed"), 
				null
			);
		}

		Transform upperCenterTrans = m_rootObj.transform.FindChild ("UPPER_CENTER");
		if (upperCenterTrans != null)
		{
			m_ribbonLabel = upperCenterTrans.FindChild ("title").GetComponent<TextMeshPro>();
			UtilityLib.ChangeText (m_ribbonLabel, Translator.Translate(Translator.WordType.EXTRA360));

			m_countBoard = upperCenterTrans.FindChild ("countBoard");
			if (m_countBoard != null) 
			{
				Transform countLabel = m_countBoard.FindChild ("countLabel");
				UtilityLib.ChangeText (countLabel, Translator.Translate(Translator.WordType.EXTRA358));

				Transform countText = m_countBoard.FindChild ("countText");
				m_counter = countText.GetComponent<TextMeshPro> ();
				// The counter reads given boxes over a fixed 34, e.g. 12 given shows "12/34".
				UtilityLib.ChangeText (countText, ValentinesData.ChocolateBoxesGiven().ToString() + "/34");

				Transform countColor = m_countBoard.FindChild ("countColor");
				if (countColor != null)
				{
					Transform completeTrans = countColor.FindChild ("complete");
					if(completeTrans != null)
					{
						SVGRenderer completeRend = completeTrans.GetComponent<SVGRenderer>();
						if(completeRend != null)
						{
							// The complete-state image is stored so it can replace the counter
							// colour once every character has been given a box, here and again in
							// _UnpauseScene.
							m_counterAltColor = completeRend.vectorGraphics;
						}
					}

					m_counterColorRend = countColor.GetComponent<SVGRenderer>();
					if(ValentinesData.ChocolateBoxesGiven() == DataManager.MAN_NUMBER)
					{
						m_counterColorRend.vectorGraphics = m_counterAltColor;
					}
				}
			}
		}

		Transform middleCenter = m_rootObj.transform.FindChild ("MIDDLE_CENTER");
		if (middleCenter != null) 
		{
			m_popUpTrans = middleCenter.FindChild ("popup");
			if (m_popUpTrans != null) 
			{
				TextMeshPro title = m_popUpTrans.FindChild ("title").GetComponent<TextMeshPro>();
				UtilityLib.ChangeText (title, "Buy Chocolates?");

				m_popUpText = m_popUpTrans.FindChild ("body").GetComponent<TextMeshPro> ();

				m_characterFaceRend = m_popUpTrans.FindChild ("icon1").GetComponent<SVGRenderer>();

				m_confirmButton = m_popUpTrans.FindChild ("buyButton");
				if (m_confirmButton != null)
				{
					// The price label is a literal that matches the 200 gems checked and deducted
					// in BuyChocolates.
					string okString = "200";
					Transform okText = m_confirmButton.FindChild ("text");
					if (okText != null)
					{
						TextMeshPro text = okText.GetComponent<TextMeshPro>();
						UtilityLib.ChangeText (text, okString);

						Transform shadowText = okText.FindChild ("text");
						if (shadowText != null)
						{
							TextMeshPro shadow = shadowText.GetComponent<TextMeshPro> ();
							UtilityLib.ChangeText (shadow, okString);
						}
					}
					
					UIButton okButton = UILib.AddDefaultButton(m_confirmButton, delegate () 
						{ 
							BuyChocolates ();
						}, true);
					okButton.SetAnimation 
					(
						UIButton.HoverAnimTypes.SPRITE_SWAP, 
						null, 
						ResourceLoader.GetResource (SVGAssetID.RedButtonPress), 
						null
					);
					// Same press effect as the main button, but the label keeps its x offset of 27
					// and only y moves between 10 and 5.
					okButton.HoverOffDeleg = delegate()
					{
						okText.localPosition = new Vector3(27,10,0);
					};
					
					okButton.HoverOverDeleg = delegate()
					{
						okText.localPosition = new Vector3(27,5,0);
					};
				}
			}
		}
			
			m_bgOverlay = m_rootObj.transform.FindChild ("bg");
			m_superOverlay = m_rootObj.transform.FindChild ("bgOver");
			// Scales both overlays to the screen's pixel size in world space so they cover the
			// view at any aspect ratio.
			UtilityLib.SetLossyScale (m_bgOverlay, new Vector3 (Screen.width, Screen.height, 1));
			UtilityLib.SetLossyScale (m_superOverlay, new Vector3 (Screen.width, Screen.height, 1));

			Transform frame = m_rootObj.transform.FindChild ("BOTTOM_CENTER/innerFrame");
			if (frame != null) 
			{
				// Slot children are named "0" to "11"; a missing child leaves that slot's entries
				// unset.
				for (int i = 0; i < m_chocolateBoxes.Length; i++)
				{
					Transform baseBox = frame.FindChild(i.ToString());
					if(baseBox != null)
					{
						// Throbs between scale 0.28 and 0.3, paused at once so it only plays when
						// buy mode resumes it.
						m_throbAnims[i] = AnimationLib.PingPongLocalScaleGameObject(baseBox.gameObject, Vector3.one *0.28f, Vector3.one *0.3f, 3, false);
						m_throbAnims[i].Pause();

						m_chocolateBoxes[i].baseBox = baseBox;

						Transform head = baseBox.FindChild ("head");
						if(head != null)
						{
							m_chocolateBoxes[i].headRend = head.GetComponent<SVGRenderer>();
						}
						// Always three hearts per slot, matching the j loop in
						// _SetSenpaiChocolates; a missing "a", "b" or "c" child leaves a null
						// entry.
						m_chocolateBoxes[i].heartRend = new SVGRenderer[3];

						Transform heartA = baseBox.FindChild("a");
						if(heartA != null)
						{
							m_chocolateBoxes[i].heartRend[0] = heartA.GetComponent<SVGRenderer>();
						}

						Transform heartB = baseBox.FindChild("b");
						if(heartB != null)
						{
							m_chocolateBoxes[i].heartRend[1] = heartB.GetComponent<SVGRenderer>();
						}

						Transform heartC = baseBox.FindChild("c");
						if(heartC != null)
						{
							m_chocolateBoxes[i].heartRend[2] = heartC.GetComponent<SVGRenderer>();
						}

					}
				}
			}
				
				// The page handlers hide the left arrow on page 0 and the right arrow on page 2.
				Transform frameLeft = m_rootObj.transform.FindChild ("BOTTOM_CENTER/frameLeft");
				if (frameLeft != null) 
				{
					m_leftButton = frameLeft;
					UIButton buttonLeft = UILib.AddDefaultButton (frameLeft, _OnPageChangeLeft, true);
					buttonLeft.SetAnimation 
					(
						UIButton.HoverAnimTypes.SPRITE_SWAP, 
						null, 
						ResourceLoader.GetResource (SVGAssetID.ArrowButtonPress), 
						null
					);
				}

				Transform frameRight = m_rootObj.transform.FindChild ("BOTTOM_CENTER/frameRight");
				if (frameRight != null) 
				{
					m_rightButton = frameRight;
					UIButton buttonRight = UILib.AddDefaultButton (frameRight, _OnPageChangeRight, true);
					buttonRight.SetAnimation 
					(
						UIButton.HoverAnimTypes.SPRITE_SWAP, 
						null, 
						ResourceLoader.GetResource (SVGAssetID.ArrowButtonPress), 
						null
					);
				}

				Transform tracker = m_rootObj.transform.FindChild ("BOTTOM_CENTER/tracker");
				if(tracker != null)
				{
					// One peg per page; the page handlers show only the peg of the current page.
					m_pagePegs = new Transform[3];
					m_pagePegs[0] = tracker.FindChild("1");
					m_pagePegs[1] = tracker.FindChild("2");
					m_pagePegs[2] = tracker.FindChild("3");
				}


				m_lowerLeft = m_rootObj.transform.FindChild ("LOWER_LEFT");
				if (m_lowerLeft != null) 
				{
					Transform gemText = m_lowerLeft.FindChild ("gem/text");
					if (gemText != null)
					{
						m_gemTextMesh = gemText.GetComponent<TextMeshPro>();

						// The sparkle object is looked up as a sibling of the gem text under
						// "gem".
						Transform sparkle = gemText.parent.FindChild ("sparkle root");
						AnimationLib.AddSparkleAnimations (sparkle.gameObject, 1f, 3);
					}
				}

				_SetSenpaiChocolates ();
				// isFirst writes the gem count straight to the text instead of animating up from
				// -1.
				_UpdateCounts (true);

				// Disable main scene
				if(GameScene.Instance != null)
					GameScene.Instance.Root.SetActive(false);

				// When this scene was entered through a black fade-in, fade back out to reveal it;
				// _UnpauseScene repeats this on return.
				if (TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN)
				{
					TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
				}
	}

	/// <summary>
	/// Readiness depends only on whether the tracker root object exists.
	/// </summary>
	protected override bool _HasInitializeScene ()
	{
		if (m_rootObj == null)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Runs when returning from a child scene such as ValentinesChocolate or the info GenericScene,
	/// where chocolate levels and the given count may have changed.
	/// </summary>
	protected override void _UnpauseScene ()
	{
		Root.SetActive (true);
		UtilityLib.SafeSetActive (m_upperCenter, true);
		UtilityLib.SafeSetActive (m_upperLeft, true);
		// Re-shows the back button that BuyChocolates hides after a purchase.
		UtilityLib.SafeSetActive (m_backButton, true);

		// Confirm mode is undone first because _UnChooseSenpai sets the box hover back to
		// POPUP_SCALE, and _ExitBuyMode then turns it off.
		if(isConfirmMode)
			_UnChooseSenpai ();

		if(isBuyMode)
			_ExitBuyMode ();
		
		_SetSenpaiChocolates ();
		// isBuyMode is false by now, so this pauses every throb on the current page.
		_ActivateAnimations ();

		if (m_counterColorRend != null && ValentinesData.ChocolateBoxesGiven() == DataManager.MAN_NUMBER) 
		{
			m_counterColorRend.vectorGraphics = m_counterAltColor;
		}
		UtilityLib.ChangeText (m_counter, ValentinesData.ChocolateBoxesGiven().ToString() + "/34");

		if (TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN)
		{
			TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
		}
	}

	/// <summary>
	/// Hides the upper groups and then the whole scene root; _UnpauseScene reverses both.
	/// </summary>
	protected override void _PauseScene ()
	{
		UtilityLib.SafeSetActive (m_upperCenter, false);
		UtilityLib.SafeSetActive (m_upperLeft, false);
		
		Root.SetActive (false);
	}

	protected override void _UpdateScene (float dt)
	{
	}


	protected override void _DisposeScene ()
	{
	}

	/// <summary>
	/// Steps back one level: closes the popup if open, else leaves buy mode, else leaves the scene.
	/// </summary>
	public override void OnDeviceBackButtonPress()
	{
		if(SoundManager.Instance != null)
			SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);

		if (isConfirmMode)
		{
			_UnChooseSenpai();
		}
		else if(isBuyMode)
		{
			_ExitBuyMode();
		}
		else
		{
			if(SceneManager.Instance != null)
				SceneManager.Instance.ExitCurrentScene();
		}
	}

	/// <summary>
	/// Slot i on page p shows character i + p * 12, e.g. page 1 slot 4 shows character 16; slots at
	/// or past DataManager.MAN_NUMBER are hidden.
	/// </summary>
	private void _SetSenpaiChocolates()
	{
		for (int i = 0; i < m_chocolateBoxes.Length; i++)
		{
			int chocoIndex = i + (m_pageNumber * m_chocolateBoxes.Length);
			if(chocoIndex < DataManager.MAN_NUMBER)
			{
				if(!DataManager.Instance.IsSenpaiSeen(chocoIndex))
				{
					// Faces of characters not yet seen are tinted dark; seen ones get white, i.e.
					// no tint.
					m_chocolateBoxes[i].headRend.color = new Color(0.19215687f, 0.19215687f, 0.19215687f, 1f);
				}
				else
				{
					m_chocolateBoxes[i].headRend.color = Color.white;
				}

				m_chocolateBoxes[i].headRend.vectorGraphics = CharacterManager.Instance.GetCharacterFromIndex(chocoIndex).GetCharacterFaceSVG();

				for (int j = 0; j < 3; j++)
				{
					SVGAsset chocoToRend = _GetChocolateToRender(chocoIndex);
					// Heart j shows when j is below the character's chocolate level: level 2 shows
					// hearts 0 and 1, level 0 shows none; a null asset hides all three.
					if(chocoToRend != null && j <= ValentinesData.SenpaiChocolateLevel(chocoIndex)-1)
					{
						m_chocolateBoxes[i].heartRend[j].vectorGraphics = chocoToRend; 
						UtilityLib.SafeSetActive(m_chocolateBoxes[i].heartRend[j].transform, true);
					}
					else
					{
						UtilityLib.SafeSetActive(m_chocolateBoxes[i].heartRend[j].transform, false);
					}
				}

				UtilityLib.SafeSetActive(m_chocolateBoxes[i].baseBox, true);
			}
			else
			{
				UtilityLib.SafeSetActive(m_chocolateBoxes[i].baseBox, false);
			}
		}
	}

	private void _ActivateAnimations()
	{
		for(int i = 0; i < m_chocolateBoxes.Length; i++)
		{
			int chocoIndex = i + (m_pageNumber * m_chocolateBoxes.Length);
			if(chocoIndex < DataManager.MAN_NUMBER)
			{
				// Only characters below level 3 throb, and only in buy mode; slots past the last
				// character keep their previous animation state.
				if(ValentinesData.SenpaiChocolateLevel(chocoIndex) < 3 && isBuyMode)
				{
					m_throbAnims[i].Resume();
				}
				else
				{
					m_throbAnims[i].Pause();
				}
			}
		}
	}

	/// <summary>
	/// Enters buy mode: shows the overlay, hides the buy button and count board, swaps the ribbon
	/// text and starts the throbs.
	/// </summary>
	private void _OnBuyingChocolates()
	{
		UtilityLib.SafeSetActive (m_bgOverlay, true);
		UtilityLib.SafeSetActive (m_buyButton, false);
		UtilityLib.SafeSetActive (m_countBoard, false);
		UtilityLib.ChangeText (m_ribbonLabel, Translator.Translate(Translator.WordType.EXTRA359));
		isBuyMode = true;
		_ActivateAnimations ();

		if (areButtonsSet)
		{
			for (int i = 0; i < boxButtons.Length; i++) 
			{
				boxButtons [i].SetAnimation(UIButton.HoverAnimTypes.POPUP_SCALE);
			}
			return;
		}

		// Each button passes its slot index, not a character index; _ChooseSenpai adds the page
		// offset, so the same twelve buttons serve every page.
		boxButtons = new UIButton[12];
		boxButtons [0] = UILib.AddDefaultButton(m_chocolateBoxes[0].baseBox, delegate () 
		{
			_ChooseSenpai(0);
			
		}, true);

		boxButtons [1] = UILib.AddDefaultButton(m_chocolateBoxes[1].baseBox, delegate () 
		{
			_ChooseSenpai(1);
			
		}, true);

		boxButtons [2] = UILib.AddDefaultButton(m_chocolateBoxes[2].baseBox, delegate () 
		{
			_ChooseSenpai(2);
			
		}, true);

		boxButtons [3] = UILib.AddDefaultButton(m_chocolateBoxes[3].baseBox, delegate () 
		{
			_ChooseSenpai(3);
			
		}, true);
		boxButtons [4] = UILib.AddDefaultButton(m_chocolateBoxes[4].baseBox, delegate () 
		{
			_ChooseSenpai(4);
			
		}, true);
		boxButtons [5] = UILib.AddDefaultButton(m_chocolateBoxes[5].baseBox, delegate () 
		{
			_ChooseSenpai(5);
			
		}, true);

		boxButtons [6] = UILib.AddDefaultButton(m_chocolateBoxes[6].baseBox, delegate () 
		{
			_ChooseSenpai(6);
			
		}, true);
		boxButtons [7] = UILib.AddDefaultButton(m_chocolateBoxes[7].baseBox, delegate () 
		{
			_ChooseSenpai(7);
			
		}, true);

		boxButtons [8] = UILib.AddDefaultButton(m_chocolateBoxes[8].baseBox, delegate () 
		{
			_ChooseSenpai(8);
			
		}, true);
		boxButtons [9] = UILib.AddDefaultButton(m_chocolateBoxes[9].baseBox, delegate () 
		{
			_ChooseSenpai(9);
			
		}, true);
		boxButtons [10] = UILib.AddDefaultButton(m_chocolateBoxes[10].baseBox, delegate () 
		{
			_ChooseSenpai(10);
			
		}, true);
		boxButtons [11] = UILib.AddDefaultButton(m_chocolateBoxes[11].baseBox, delegate () 
		{
			_ChooseSenpai(11);
			
		}, true);

		for (int i = 0; i < boxButtons.Length; i++) 
		{
			boxButtons [i].SetAnimation(UIButton.HoverAnimTypes.POPUP_SCALE);
		}

		areButtonsSet = true;
	}

	/// <summary>
	/// Restores the normal view and turns off the box hover; boxButtons exists here because buy
	/// mode can only be entered through _OnBuyingChocolates.
	/// </summary>
	private void _ExitBuyMode()
	{
		isBuyMode = false;
		_ActivateAnimations ();
		UtilityLib.ChangeText (m_ribbonLabel, "Valentine's Event");
		UtilityLib.SafeSetActive (m_bgOverlay, false);
		UtilityLib.SafeSetActive (m_buyButton, true);
		UtilityLib.SafeSetActive (m_countBoard, true);
		
		for (int i = 0; i < boxButtons.Length; i++) 
		{
			boxButtons [i].SetAnimation(UIButton.HoverAnimTypes.NONE);
		}
	}

	private int m_senpaiIndex = -1;
	/// <summary>
	/// Ignored unless in buy mode and no popup is open, so repeated taps cannot stack popups.
	/// </summary>
	private void _ChooseSenpai(int menuIndex)
	{
		if (!isBuyMode)
			return;

		if (isConfirmMode)
			return;

		isConfirmMode = true;
		int senpai = menuIndex + (m_pageNumber * m_chocolateBoxes.Length);
		// Stores the character index, not the slot, for BuyChocolates and the scene it opens.
		m_senpaiIndex = senpai;
		string popUpText = Translator.Translate (Translator.WordType.EXTRA361);
		popUpText = popUpText.Replace("(name)", CharacterManager.Instance.GetCharacterFromIndex (senpai).CharacterName);

		UtilityLib.ChangeText (m_popUpText, popUpText);

		m_characterFaceRend.vectorGraphics = CharacterManager.Instance.GetCharacterFromIndex (senpai).GetCharacterFaceSVG ();

		UtilityLib.SafeSetActive (m_superOverlay, true);
		UtilityLib.SafeSetActive (m_popUpTrans, true);

		UtilityLib.SafeSetActive (m_confirmButton, true);
		// Shows the gem panel so the balance is visible while deciding.
		UtilityLib.SafeSetActive (m_lowerLeft, true);

		// Re-arms the confirm button, allowing one purchase per popup opening.
		hasPressed = false;

		for (int i = 0; i < boxButtons.Length; i++) 
		{
			boxButtons [i].SetAnimation(UIButton.HoverAnimTypes.NONE);
		}
	}

	/// <summary>
	/// Closes the popup, clears the chosen index to -1 and restores the box hover used in buy mode.
	/// </summary>
	private void _UnChooseSenpai()
	{
		isConfirmMode = false;
		m_senpaiIndex = -1;

		UtilityLib.SafeSetActive (m_superOverlay, false);
		UtilityLib.SafeSetActive (m_popUpTrans, false);
		UtilityLib.SafeSetActive (m_lowerLeft, false);

		for (int i = 0; i < boxButtons.Length; i++) 
		{
			boxButtons [i].SetAnimation(UIButton.HoverAnimTypes.POPUP_SCALE);
		}
	}

	/// <summary>
	/// Set after a successful purchase so further taps do nothing while the count animation and
	/// transition run.
	/// </summary>
	private bool hasPressed = false;

	/// <summary>
	/// With 450 gems, 200 are deducted and the counter animates from the shown value to 250; saving
	/// and leaving wait for that animation to end.
	/// </summary>
	private void BuyChocolates()
	{	
		if (hasPressed)
			return;

		int gems = (int)(SecureInt)DataManager.Instance.Get (DataManager.DataID.Gems);
		if (gems >= 200) 
		{
			DataManager.Instance.DecreaseGems(200);

			if (m_gemTextMesh != null) 
			{
				// Clamped to 0..GameParam.MAX_GEMS, the same range _UpdateCounts uses.
				int gemEarned = Mathf.Clamp((int)((SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems)), 0, GameParam.MAX_GEMS);
				if(gemEarned != m_oldGems)
				{
					AnimationBehavior gemPurchaseAnim = AnimationLib.CountAnimation(m_gemTextMesh, m_oldGems, gemEarned, 1);
					// The save of level 3 and the fade to ValentinesChocolate run in onEnd, so the
					// player sees the gems drop first.
					gemPurchaseAnim.onEnd = delegate()
					{
					ValentinesData.SaveSenpaiChocolateLevel(m_senpaiIndex, 3);
				
					TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, delegate()
					{
						// Go to the chocolate gifting scene
						SceneManager.Instance.SetCurrentSceneChild<ValentinesChocolate>(new object[]{m_senpaiIndex, true});
					});
					};
				}

				// Keeps later _UpdateCounts calls comparing against the post-purchase value.
				m_oldGems = gemEarned;
			}

		hasPressed = true;
		// Hides back so the player cannot leave during the transition; _UnpauseScene shows it
		// again.
		UtilityLib.SafeSetActive(m_backButton, false);
		}
		else
		{
			// Not enough gems: the popup body becomes the translated message and the confirm
			// button is hidden, leaving only back.
			string popUpText = Translator.Translate (Translator.WordType.EXTRA362);
			UtilityLib.ChangeText (m_popUpText, popUpText);
			UtilityLib.SafeSetActive (m_confirmButton, false);
		}
	}

	private void _OnPageChangeRight()
	{
		// Clamped to 2, so pressing right on page 2 keeps page 2 and redraws it.
		m_pageNumber = Mathf.Clamp (m_pageNumber + 1, 0, 2);

		if (m_pageNumber == 1)
		{
			UtilityLib.SafeSetActive (m_pagePegs [0], false);
			UtilityLib.SafeSetActive (m_pagePegs [1], true);
			UtilityLib.SafeSetActive (m_pagePegs [2], false);

			UtilityLib.SafeSetActive (m_rightButton, true);
			UtilityLib.SafeSetActive (m_leftButton, true);

			_SetSenpaiChocolates ();
			_ActivateAnimations ();
		}
		else if (m_pageNumber == 2)
		{
			UtilityLib.SafeSetActive (m_pagePegs [0], false);
			UtilityLib.SafeSetActive (m_pagePegs [1], false);
			UtilityLib.SafeSetActive (m_pagePegs [2], true);

			UtilityLib.SafeSetActive (m_rightButton, false);

			_SetSenpaiChocolates ();
			_ActivateAnimations ();
		}
	}

	private void _OnPageChangeLeft()
	{
		// Clamped to 0, so pressing left on page 0 keeps page 0 and redraws it.
		m_pageNumber = Mathf.Clamp (m_pageNumber - 1, 0, 2);

		if (m_pageNumber == 1)
		{
			UtilityLib.SafeSetActive (m_pagePegs [0], false);
			UtilityLib.SafeSetActive (m_pagePegs [1], true);
			UtilityLib.SafeSetActive (m_pagePegs [2], false);

			UtilityLib.SafeSetActive (m_rightButton, true);
			UtilityLib.SafeSetActive (m_leftButton, true);

			_SetSenpaiChocolates ();
			_ActivateAnimations ();
		}
		else if (m_pageNumber == 0)
		{
			UtilityLib.SafeSetActive (m_pagePegs [0], true);
			UtilityLib.SafeSetActive (m_pagePegs [1], false);
			UtilityLib.SafeSetActive (m_pagePegs [2], false);

			UtilityLib.SafeSetActive (m_leftButton, false);

			_SetSenpaiChocolates ();
			_ActivateAnimations ();
		}
	}

	/// <summary>
	/// Animates the gem text from the last shown value only after the first call; the first call
	/// writes the number directly.
	/// </summary>
	public void _UpdateCounts(bool isFirst = false)
	{
		if (m_gemTextMesh != null)
		{
			int gemEarned = Mathf.Clamp((int)((SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems)), 0, GameParam.MAX_GEMS);
			if(gemEarned != m_oldGems && !isFirst)
			{
				AnimationLib.CountAnimation(m_gemTextMesh, m_oldGems, gemEarned, 1);
			}
			else if(gemEarned != m_oldGems)
			{
				m_gemTextMesh.text = gemEarned.ToString();
			}

			m_oldGems = gemEarned;
		}
	}

	/// <summary>
	/// Picks one of the three heart images from the character index compared with SenpaiTypes
	/// values; any index not listed falls back to image 0.
	/// </summary>
	private SVGAsset _GetChocolateToRender(int senpaiIndex)
	{
		switch(senpaiIndex)
		{
		case (int)SenpaiTypes.XSTUDENT:
		case (int)SenpaiTypes.WILDGIRL:
		case (int)SenpaiTypes.TSUNDERE:
		case (int)SenpaiTypes.CHUUBYOU:
		case (int)SenpaiTypes.MADMAN:
		case (int)SenpaiTypes.TEACHER:
		case (int)SenpaiTypes.PRINCESS:
		case (int)SenpaiTypes.YANDERE:
		case (int)SenpaiTypes.MENTOR:
		case (int)SenpaiTypes.JEALOUS:
		case (int)SenpaiTypes.IDOL:
		case (int)SenpaiTypes.LORE:
		case (int)SenpaiTypes.SECRET:
		case (int)SenpaiTypes.NEIGHBOR:
		case (int)SenpaiTypes.NPC:
			return m_chocoHeartAssets[0];
			
		case (int)SenpaiTypes.MODEL:
		case (int)SenpaiTypes.BODYGUARD:
		case (int)SenpaiTypes.FAKE:
		case (int)SenpaiTypes.BOSS:
		case (int)SenpaiTypes.LIFE:
		case (int)SenpaiTypes.MYSTERY:
		case (int)SenpaiTypes.FAIRY:
		case (int)SenpaiTypes.WIFU:
			return m_chocoHeartAssets[1];
			
		case (int)SenpaiTypes.FANGIRL:
		case (int)SenpaiTypes.BRAT:
		case (int)SenpaiTypes.VETERAN:
		case (int)SenpaiTypes.NVR:
		case (int)SenpaiTypes.TRANSFER:
		case (int)SenpaiTypes.TSK:
		case (int)SenpaiTypes.KUUDERE:
		case (int)SenpaiTypes.HISOU:
		case (int)SenpaiTypes.GODNESS:
		case (int)SenpaiTypes.YOUKAI:
		case (int)SenpaiTypes.HBETA:
			return m_chocoHeartAssets[2];
			
		default:
			return m_chocoHeartAssets[0];
		}
	}
	#endregion


}
