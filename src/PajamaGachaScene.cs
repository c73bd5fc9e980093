/*
 * Runs a prize draw in which the player spends 100 pillow currency to open a gift and receives a
 * random eyemask from indexes 0–32 that is still locked, or 20 gems once the unlocked count is
 * already 33. _InitializeScene instantiates the root prefab, caches the transforms, text meshes
 * and renderers it needs, wires the buttons, and splits the eyemask indexes into locked and
 * unlocked lists. _OnOpenButtonPress charges the price and then drives a chain of animation onEnd
 * callbacks that ends with the result popup and its buttons. _UpdateCounts keeps the last shown
 * coin, gem and pillow values in fields so that later calls can animate the change. Each way out
 * saves data and fades, then either exits the scene or replaces it with a fresh copy;
 * m_isKnobPressed blocks the back paths once a draw has begun.
 */
using UnityEngine;
using System.Collections.Generic;
using PRIRORA.Security;
using SVGImporter;
using PRIRORA.Animation;
using PRIRORA;
using TMPro;
using PRIRORA.UI;
using System;
using Facebook;
using System.Collections.Generic;
using UnityEngine;
using Facebook.MiniJSON;

public class PajamaGachaScene : Scene  {
	private GameObject m_rootObj = null;

	/// <summary>
	/// Filled from the children of "stars" and "starsPos". The open animation sends the star at
	/// index i to the position at the same i, so the positions list must hold at least as many
	/// entries as the stars list.
	/// </summary>
	private List<Transform> m_starsToMove = null;
	private List<Transform> m_starsPos = null;

	/// <summary>
	/// Same pairing for the result popup's "stars2" and "starsPos2". Both _OnOpenButtonPress and
	/// _OnShowFinalPrize index m_starsPos2 with the loop index over m_starsToMove2.
	/// </summary>
	private List<Transform> m_starsToMove2 = null;
	private List<Transform> m_starsPos2 = null;

	/// <summary>
	/// Parent of the next and use-now buttons. It is switched on only at the end of a reveal, after
	/// the prize label has faded in.
	/// </summary>
	private Transform m_hiddenLabelsResults = null;
	private Transform m_buyButtonTrans = null;
	private Transform m_convertButtonTrans = null;

	private Transform m_lowerLeftTrans = null;

	private Transform m_baseBearTrans = null;
	private Transform m_giftCoverTrans = null;
	private Transform m_giftCoverTargetTrans = null;

	private Transform m_headerCounter = null;
	private TextMeshPro m_headerLabelTMP = null;
	private TextMeshPro m_headerCountTMP = null;
	private SVGRenderer m_countColorRenderer = null;
	private SVGAsset    m_countColorComplete = null;

	private SVGRenderer m_smokeRenderer = null;

	private SVGRenderer m_prizeIconRenderer = null;
	private TextMeshPro m_prizeLabelTMP = null;

	private Transform m_ribbonTrans = null;
	private TextMeshPro m_ribbonTMP = null;

	/// <summary>
	/// Set during the reveal. It is true only when the drawn eyemask was newly unlocked and
	/// DataManager reports its senpai as seen, and it decides whether the use-now button appears
	/// next to next.
	/// </summary>
	private bool        m_isPrizeUsable = false;
	/// <summary>
	/// Stays at -1 until a draw picks an index from m_lockedSenpai. _OnUseNowButtonPress takes its
	/// inventory branch while the value is still -1, which is the case on the final-prize path.
	/// </summary>
	private int 		m_senpaiWinIndex = -1;
	/// <summary>
	/// Set in _InitializeScene when the tracker finds all 33 eyemasks unlocked on entry. Together
	/// with the party prize still being locked, it makes the scene open straight into
	/// _OnShowFinalPrize.
	/// </summary>
	private bool 		m_isPrizeCompleteInit = false;

	private UIButton m_nextButton = null;
	private UIButton m_useNowButton = null;
	private TextMeshPro m_nextTMP = null;
	private TextMeshPro m_nextTMP2 = null;
	private	TextMeshPro m_useTMP = null;
	private TextMeshPro m_useTMP2 = null;

	/// <summary>
	/// Graphics taken from child renderers under "prizeIcon" and later swapped onto
	/// m_prizeIconRenderer for the gem reward and the final prize.
	/// </summary>
	private SVGAsset m_gemPrizeSVG = null;
	private SVGAsset m_finalPrizeSVG = null;

	private TextMeshPro m_coinTextMesh = null;
	private TextMeshPro m_gemTextMesh = null;
	private TextMeshPro m_pillowTextMesh = null;

	private List<TextMeshPro> m_TMPList = null;
	
	/// <summary>
	/// Built once in _InitializeScene and not changed by a draw. After a draw the buy button is
	/// hidden, and both next and back rebuild or leave the scene, so no second draw reads stale
	/// lists.
	/// </summary>
	private List<int> m_unlockedSenpai = new List<int>();
	private List<int> m_lockedSenpai = new List<int>();

	//=================================================================================================================
	// INITIALIZE / DESTROY
	//=================================================================================================================
	protected override void _InitializeScene(params object[] param)  {
		// Cleared while the scene builds and cleared again just before the final-prize check.
		// _DisposeScene and every exit path set it back to true.
		GameParam.WillReset = false;

		m_TMPList = new List<TextMeshPro>();

		// The loaded prefab reference is overwritten with its instance. If loading fails,
		// m_rootObj stays null and _HasInitializeScene reports the scene as not initialized.
		m_rootObj = Resources.Load<GameObject>("Prefabs/PajamaGachaRoot");
		if(m_rootObj != null)    {
			m_rootObj = (GameObject)GameObject.Instantiate(m_rootObj);
			m_rootObj.transform.localScale = Main.Instance.AspectScale;
			m_rootObj.transform.parent = Root.transform;
		}
		
		// Without a DataManager the root instance still exists but nothing below is wired, so
		// _HasInitializeScene will still return true.
		if(m_rootObj == null || DataManager.Instance == null)    {
			return;
		}

		UILib.AutoPositionOnScreen(m_rootObj);
		// Scales the background so its world size matches the screen size in pixels on x and y.
		UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("bg"), new Vector3(Screen.width, Screen.height, 1f));

		UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("UPPER_LEFT"), true);

		m_lowerLeftTrans = m_rootObj.transform.FindChild("LOWER_LEFT");
		if(m_lowerLeftTrans != null) {
			Transform coinTextTrans = m_rootObj.transform.FindChild("LOWER_LEFT/coin/text");
			if(coinTextTrans != null) {
				m_coinTextMesh = coinTextTrans.GetComponent<TextMeshPro>();
				m_TMPList.Add(m_coinTextMesh);
				AnimationLib.AddSparkleAnimations(coinTextTrans.parent.FindChild("sparkle root").gameObject, 1f, 3f);
			}				

			Transform gemTextTrans = m_rootObj.transform.FindChild("LOWER_LEFT/gem/text");
			if(gemTextTrans != null) {
				m_gemTextMesh = gemTextTrans.GetComponent<TextMeshPro>();
				m_TMPList.Add(m_gemTextMesh);
				AnimationLib.AddSparkleAnimations(gemTextTrans.parent.FindChild("sparkle root").gameObject, 1f, 3f);
			}
		}

		Transform pillowTextTrans = m_rootObj.transform.FindChild("UPPER_RIGHT/candy/text");
		if(pillowTextTrans != null) {
			m_pillowTextMesh = pillowTextTrans.GetComponent<TextMeshPro>();
			m_TMPList.Add(m_pillowTextMesh);
		}

		m_convertButtonTrans = m_rootObj.transform.FindChild("LOWER_RIGHT/convertButton");
		if(m_convertButtonTrans != null) {
			// Opens the conversion popup. _UnpauseScene later uses m_fromConversion to refresh
			// counts instead of rebuilding the scene.
			UIButton convertButton = UILib.AddDefaultButton(m_convertButtonTrans, new UIButton.ButtonDelegate(_OnConvertPress), true);
			convertButton.SetAnimation(UIButton.HoverAnimTypes.COLOR_CHANGE);
		}

		// The first call writes the counter texts directly. The m_old fields start at -1, so every
		// present counter differs and is set without a count animation.
		_UpdateCounts(true);

		Transform frameTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/frame");
		if(frameTrans != null) {				
			m_baseBearTrans = frameTrans.FindChild("baseBear");
			m_giftCoverTrans = frameTrans.FindChild("baseBear/cover");
			m_giftCoverTargetTrans = frameTrans.FindChild("baseBear/target");

			Transform starsToMove = frameTrans.FindChild("stars");
			if(starsToMove != null){
				m_starsToMove = new List<Transform>();
				
				// GetComponentsInChildren also returns the parent itself, which the loop filters
				// out. Passing true includes inactive stars, which start hidden and are activated
				// when a draw begins; the positions list below collects only active children.
				Transform[] starsToMoveArr = starsToMove.GetComponentsInChildren<Transform>(true);
				foreach(Transform t in starsToMoveArr) {
					if(starsToMove != t) {
						m_starsToMove.Add(t);
					}
				}
			}

			Transform starPoses = frameTrans.FindChild("starsPos");
			if(starPoses!= null){
				m_starsPos = new List<Transform>();
				
				Transform[] starPosesArr = starPoses.GetComponentsInChildren<Transform>();
				foreach(Transform t in starPosesArr) {
					if(starPoses != t) {
						m_starsPos.Add(t);
					}
				}
			}

			m_buyButtonTrans = frameTrans.FindChild("buyButton");
			if(m_buyButtonTrans != null){
				// The price label is fixed at "100", matching the check and the deduction in
				// _OnOpenButtonPress.
				UIButton openButton = UILib.AddDefaultButton(m_buyButtonTrans, new UIButton.ButtonDelegate(() => { _OnOpenButtonPress(); }), true);
				openButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedLongButtonPress));
				
				Transform textA = m_buyButtonTrans.FindChild("text");
				Transform textB = m_buyButtonTrans.FindChild("text2");
				Transform iconA = m_buyButtonTrans.FindChild("icon");

				TextMeshPro openTMPA = textA.GetComponent<TextMeshPro>();
				UtilityLib.ChangeText(openTMPA, "100");
				TextMeshPro openTMPB = textB.GetComponent<TextMeshPro>();
				UtilityLib.ChangeText(openTMPB, Translator.Translate(Translator.WordType.EXTRA334));

				// The hover handlers lower the labels and icon while the pressed sprite shows, for
				// example moving the text from y 11 to 3.48, and restore them when the hover ends.
				openButton.HoverOffDeleg = delegate() {
					textA.localPosition = new Vector3(98, 11, 0);
					textB.localPosition = new Vector3(-70, 6, 0);
					iconA.localPosition = new Vector3(31.5f, 3.8f, 0f);
				};
				openButton.HoverOverDeleg = delegate() {
					textA.localPosition = new Vector3(98, 3.48f, 0);
					textB.localPosition = new Vector3(-70, -2.48f, 0);
					iconA.localPosition = new Vector3(31.5f, 0f, 0f);
				};
			}
		}

		Transform resultPopUp = m_rootObj.transform.FindChild("MIDDLE_CENTER/resultPopup");
		if(resultPopUp != null) {
			Transform resultPopUpBgTrans = resultPopUp.FindChild("bg");
			if(resultPopUpBgTrans != null) {
				UtilityLib.SetLossyScale(resultPopUpBgTrans, new Vector3(Screen.width, Screen.height, 1f));
			}

			Transform starsToMove2 = resultPopUp.FindChild("stars2");
			if(starsToMove2 != null){
				m_starsToMove2 = new List<Transform>();
				
				Transform[] starsToMoveArr2 = starsToMove2.GetComponentsInChildren<Transform>(true);
				foreach(Transform t in starsToMoveArr2) {
					if(starsToMove2 != t) {
						m_starsToMove2.Add(t);
					}
				}
			}
			
			Transform starPoses2 = resultPopUp.FindChild("starsPos2");
			if(starPoses2!= null){
				m_starsPos2 = new List<Transform>();
				
				Transform[] starPosesArr2 = starPoses2.GetComponentsInChildren<Transform>();
				foreach(Transform t in starPosesArr2) {
					if(starPoses2 != t) {
						m_starsPos2.Add(t);
					}
				}
			}

			Transform iconSmoke = resultPopUp.FindChild("prizeSmoke");
			if(iconSmoke != null){
				m_smokeRenderer = iconSmoke.GetComponent<SVGRenderer>();
			}

			Transform iconPrize = resultPopUp.FindChild("prizeIcon");
			if(iconPrize != null){
				m_prizeIconRenderer = iconPrize.GetComponent<SVGRenderer>();

				Transform gemIcon = iconPrize.FindChild("gems");
				if(gemIcon != null) {
					m_gemPrizeSVG = gemIcon.GetComponent<SVGRenderer>().vectorGraphics;
				}

				Transform finalIcon = iconPrize.FindChild("final");
				if(finalIcon != null) {
					m_finalPrizeSVG = finalIcon.GetComponent<SVGRenderer>().vectorGraphics;
				}
			}

			Transform prizeLabel = resultPopUp.FindChild("prizeLabel");
			if(prizeLabel != null){
				m_prizeLabelTMP = prizeLabel.GetComponent<TextMeshPro>();
			}

			// The tracker shows the unlocked count out of 33. m_countColorRenderer is assigned
			// only when a "countColor" child exists, and both the reveal and this block write to
			// it once the count reaches 33.
			m_headerCounter = resultPopUp.FindChild("tracker");
			if(m_headerCounter != null) {
				Transform headerLabel = m_headerCounter.FindChild("label");
				if(headerLabel != null) {
					m_headerLabelTMP = headerLabel.GetComponent<TextMeshPro>();
					UtilityLib.ChangeText(m_headerLabelTMP, "Eyemasks Unlocked");
				}

				Transform headerCount = m_headerCounter.FindChild("countText");
				if(headerCount != null) {
					m_headerCountTMP = headerCount.GetComponent<TextMeshPro>();
					UtilityLib.ChangeText(m_headerCountTMP, PajamaPillowData.EyemaskUnlockedCount().ToString() + "/33");
				}

				Transform headerColor = m_headerCounter.FindChild("countColor");
				if(headerColor != null) {
					Transform completeIcon = headerColor.FindChild("complete");
					if(completeIcon != null) {
						SVGRenderer completeRenderSVG = completeIcon.GetComponent<SVGRenderer>();
						if(completeRenderSVG != null) {
							m_countColorComplete = completeRenderSVG.vectorGraphics;
						}
					}

					m_countColorRenderer = headerColor.GetComponent<SVGRenderer>();
					// When exactly 33 eyemasks are already unlocked, the tracker switches to the
					// complete graphic and the final-prize flag is set for the check at the end of
					// this method.
					if(PajamaPillowData.EyemaskUnlockedCount() == 33) {
						m_countColorRenderer.vectorGraphics = m_countColorComplete;
						m_isPrizeCompleteInit = true;
					}
				}
			}

			m_ribbonTrans = resultPopUp.FindChild("ribbon");
			if(m_ribbonTrans != null) {
				m_ribbonTMP = m_ribbonTrans.FindChild("text").GetComponent<TextMeshPro>();
				UtilityLib.ChangeText(m_ribbonTMP, Translator.Translate(Translator.WordType.EXTRA335));
			}

			m_hiddenLabelsResults = resultPopUp.FindChild("hiddenLabels");
			if(m_hiddenLabelsResults != null) {
				// Each result button has a nested second text under its label. Hovering hides that
				// renderer and moves the label from y 5 to -3.48; ending the hover reverses both.
				Transform nextTrans = m_hiddenLabelsResults.FindChild("nextButton");
				if(nextTrans != null) {
					m_nextButton = UILib.AddDefaultButton(nextTrans, new UIButton.ButtonDelegate(_OnNextButtonPress), true);
					m_nextButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress));

					Transform textTrans = nextTrans.FindChild("text");
					m_nextTMP = textTrans.GetComponent<TextMeshPro>();
					m_TMPList.Add(m_nextTMP);
					UtilityLib.ChangeText(m_nextTMP, Translator.Translate(Translator.WordType.NEXT));

					Transform buttonText2Trans = textTrans.FindChild("text");
					m_nextTMP2 = buttonText2Trans.GetComponent<TextMeshPro>();
					m_TMPList.Add(m_nextTMP2);
					UtilityLib.ChangeText(m_nextTMP2, Translator.Translate(Translator.WordType.NEXT));
					MeshRenderer textMesh2 = textTrans.GetComponent<MeshRenderer>();

					m_nextButton.HoverOffDeleg = delegate() {
						textTrans.localPosition = new Vector3(0f, 5f, 0f);
						textMesh2.enabled = true;
					};
					m_nextButton.HoverOverDeleg = delegate() {
						textTrans.localPosition = new Vector3(0f, -3.48f, 0f);
						textMesh2.enabled = false;
					};
				}

				Transform useTrans = m_hiddenLabelsResults.FindChild("useButton");
				if(useTrans != null) {
					m_useNowButton = UILib.AddDefaultButton(useTrans, new UIButton.ButtonDelegate(_OnUseNowButtonPress), true);
					m_useNowButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));

					Transform textTrans = useTrans.FindChild("text");
					m_useTMP = textTrans.GetComponent<TextMeshPro>();
					m_TMPList.Add(m_useTMP);
					UtilityLib.ChangeText(m_useTMP, Translator.Translate(Translator.WordType.EXTRA257));

					Transform buttonText2Trans = textTrans.FindChild("text");
					m_useTMP2 = buttonText2Trans.GetComponent<TextMeshPro>();
					m_TMPList.Add(m_useTMP2);
					UtilityLib.ChangeText(m_useTMP2, Translator.Translate(Translator.WordType.EXTRA257));
					MeshRenderer textMesh2 = textTrans.GetComponent<MeshRenderer>();

					m_useNowButton.HoverOffDeleg = delegate() {
						textTrans.localPosition = new Vector3(0f, 5f, 0f);
						textMesh2.enabled = true;
					};
					m_useNowButton.HoverOverDeleg = delegate() {
						textTrans.localPosition = new Vector3(0f, -3.48f, 0f);
						textMesh2.enabled = false;
					};
				}
			}
		}

		Transform backTrans = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
		if(backTrans != null) {
			UIButton backButton = UILib.AddDefaultButton(backTrans, new UIButton.ButtonDelegate(_OnExitScene), true);
			backButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BackButtonPress));
		}

		// Splits indexes 0–32 by unlocked state. Only m_lockedSenpai is drawn from in the shown
		// code.
		for(int i = 0; i < 33; i++) {
			if(PajamaPillowData.IsEyemaskUnlocked(i)) {
				m_unlockedSenpai.Add(i);
			}
			else {
				m_lockedSenpai.Add(i);
			}
		}

		// Hides the game scene's root while this scene is shown.
		if(GameScene.Instance != null){
			GameScene.Instance.Root.SetActive(false);
		}		

		// A fade-out starts only when PreviousAnimation is NONE, the same check that follows each
		// scene change in this class.
		if(TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE){
			TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT, null);
		}

		GameParam.WillReset = false;
		// Shows the final prize at once only if all 33 were unlocked on entry and the party prize
		// has not been granted yet.
		if(m_isPrizeCompleteInit && PajamaPillowData.IsPajamaPartyPrizeUnlocked() == false) {
			_OnShowFinalPrize();
		}
	}
	//=================================================================================================================	
	private void _OnShowFinalPrize() {
		// The prize is marked unlocked before anything is shown, so the condition in
		// _InitializeScene will not fire again on a later visit.
		PajamaPillowData.UnlockPajamaPartyPrize();

		string prizeName = "Bed";
		// Uses the name of item 133 when the cafe item list has more than 133 entries; otherwise
		// the label keeps the default "Bed".
		if(GameManager.Instance != null && GameManager.Instance.GetCafe.ItemList.Count > 133) {
			Item item = GameManager.Instance.GetCafe.ItemList[133];
			prizeName = item.ItemName;
		}

		string labelText1 = Translator.Translate(Translator.WordType.EXTRA204).Replace("(prizename)", prizeName);
		string labelText2 = Translator.Translate(Translator.WordType.EXTRA205);
		m_prizeLabelTMP.text = labelText1 + "\n" + labelText2;

		// Places the final-prize graphic at unit scale, 55 units above the popup centre.
		m_prizeIconRenderer.vectorGraphics = m_finalPrizeSVG;
		m_prizeIconRenderer.transform.localScale = Vector3.one;
		m_prizeIconRenderer.transform.localPosition = Vector3.up * 55f;

		// The popup stars fly to their positions and grow over 0.3 s. When the first star finishes
		// growing, every star shrinks to zero over 0.15 s.
		if(m_starsToMove2 != null){
			for(int i = 0; i < m_starsToMove2.Count; i++) {
				m_starsToMove2[i].gameObject.SetActive(true);
				AnimationLib.LerpWorldPosGameObject(m_starsToMove2[i].gameObject, m_starsPos2[i].position, 0.3f, false);

				if(i == 0) {
					AnimationBehavior anim = AnimationLib.LerpLocalScaleGameObject(m_starsToMove2[i].gameObject, m_starsPos2[i].localScale, 0.3f);
					anim.onEnd = delegate() {
						for(int j = 0; j < m_starsToMove2.Count; j++) {
							AnimationLib.LerpLocalScaleGameObject(m_starsToMove2[j].gameObject, Vector2.zero, 0.15f);
						}
					};
				}
				else {
					AnimationLib.LerpLocalScaleGameObject(m_starsToMove2[i].gameObject, m_starsPos2[i].localScale, 0.3f);
				}
			}
		}

		// The smoke grows for 0.3 s. When it finishes, the smoke fades out while the icon and
		// label fade in, and the result buttons and ribbon are shown. m_senpaiWinIndex is still -1
		// here, so use-now takes its inventory branch.
		AnimationBehavior anim2 = AnimationLib.LerpLocalScaleGameObject(m_smokeRenderer.gameObject, Vector3.one, 0.3f);
		anim2.onEnd = delegate() {
			AnimationLib.LerpAlphaColorChange(m_smokeRenderer, 1f, 0f, 0.15f);
			AnimationLib.LerpAlphaColorChange(m_prizeIconRenderer, 0f, 1f, 0.2f);

			AnimationLib.LerpAlphaColorChange(m_prizeLabelTMP, 0f, 1f, 0.2f);
			UtilityLib.SafeSetActive(m_hiddenLabelsResults, true);
			UtilityLib.SafeSetActive(m_ribbonTrans, true);
		};

		// Hides the currency panel, the convert and buy buttons, the gift bear and the tracker.
		UtilityLib.SafeSetActive(m_lowerLeftTrans, false);
		UtilityLib.SafeSetActive(m_convertButtonTrans, false);
		UtilityLib.SafeSetActive(m_buyButtonTrans, false);
		UtilityLib.SafeSetActive(m_baseBearTrans, false);

		UtilityLib.SafeSetActive(m_headerCounter, false);
	}

	//=================================================================================================================	
	protected override void _DisposeScene() {
		// Sets the reset flag back to true when the scene is disposed.
		GameParam.WillReset = true;
	}

	//=================================================================================================================
	// DEVICE BUTTON
	//=================================================================================================================
	public override void OnDeviceBackButtonPress() {
		// The device back key takes the same path as the on-screen back button, so it is also
		// ignored once a draw has begun.
		_OnExitScene();
	}

	//=================================================================================================================
	// SCENE
	//=================================================================================================================
	protected override bool _HasInitializeScene()     {
		// The scene counts as initialized only when the root instance was created.
		if(UtilityLib.CheckIfOneIsNull(m_rootObj)) {
			return false;
		}
		
		return true;
	}
	
	//=================================================================================================================
	protected override void _UnpauseScene()  {
		// Once all 33 are unlocked, returning from a child scene changes nothing.
		if(PajamaPillowData.EyemaskUnlockedCount() == 33) {
			return;
		}

		// After any child popup other than conversion, including the "not enough pillows" popup,
		// the scene is replaced by a fresh instance. After conversion only the counters are
		// refreshed, with animation, and the flag is cleared.
		if(m_fromConversion == false) {
			SceneManager.Instance.ReplaceCurrentScene<PajamaGachaScene>();
			if(TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE){
				TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT, null);
			}
		}
		else {
			_UpdateCounts(false);
			m_fromConversion = false;
		}
	}
	
	//=================================================================================================================
	// UPDATE
	//=================================================================================================================
	protected override void _UpdateScene(float dt)    {
	}

	//=================================================================================================================
	// NEW SENPAI PRIZE
	//=================================================================================================================
	private void _OnOpenButtonPress() {		
		// With fewer than 100 pillows, a generic popup opens and the method returns before any
		// currency or state changes.
		int currentPillow = PajamaPillowData.GetCurrentPillowCurrency();
		if(currentPillow < 100) {
			string labelText1 = Translator.Translate(Translator.WordType.EXTRA336);
			string labelText2 = Translator.Translate(Translator.WordType.EXTRA337);
			SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE, labelText1, labelText2);

			return;
		}

		// For example, 250 pillows become 150. The result is clamped to the range 0 to
		// GameParam.MAX_GEMS.
		currentPillow = Mathf.Clamp(currentPillow - 100, 0, GameParam.MAX_GEMS);
		PajamaPillowData.SetCurrentPillowCurrency(currentPillow);
		// Called without isFirst, so the pillow counter animates from its previous value to the
		// new one.
		_UpdateCounts();
		// Back stays closed until the result's next or use-now button leaves the scene.
		m_isKnobPressed = true;
		
		UtilityLib.SafeSetActive(m_lowerLeftTrans, false);
		UtilityLib.SafeSetActive(m_convertButtonTrans, false);
		UtilityLib.SafeSetActive(m_buyButtonTrans, false);

		// Picks uniformly among the locked indexes. If none are locked, m_senpaiWinIndex keeps its
		// earlier value, which is -1 on a fresh scene.
		if(m_lockedSenpai.Count > 0) {
			m_senpaiWinIndex = m_lockedSenpai[UnityEngine.Random.Range(0, m_lockedSenpai.Count)];
		}

		// The stars fly out at the same time as the cover rotates and moves to the target
		// transform. All of these tweens take 0.3 s.
		if(m_starsToMove != null){
			for(int i = 0; i < m_starsToMove.Count; i++) {
				m_starsToMove[i].gameObject.SetActive(true);
				AnimationLib.LerpWorldPosGameObject(m_starsToMove[i].gameObject, m_starsPos[i].position, 0.3f, false);
				AnimationLib.LerpLocalScaleGameObject(m_starsToMove[i].gameObject, m_starsPos[i].localScale, 0.3f);
			}
		}

		AnimationLib.LerpLocalRotationGameObject(m_giftCoverTrans.gameObject, m_giftCoverTargetTrans.localRotation.eulerAngles, 0.3f);
		AnimationBehavior anim = AnimationLib.LerpLocalPosGameObject(m_giftCoverTrans.gameObject, m_giftCoverTargetTrans.localPosition, 0.3f);

		// The callbacks run in order: the cover finishes opening, the smoke grows, then this block
		// hides the frame stars, bursts the popup stars, hides the bear, fades the smoke and
		// decides the result.
		anim.onEnd = delegate() {
			AnimationBehavior anim2 = AnimationLib.LerpLocalScaleGameObject(m_smokeRenderer.gameObject, Vector3.one, 0.3f);
			anim2.onEnd = delegate() {

				if(m_starsToMove != null){
					for(int i = 0; i < m_starsToMove.Count; i++) {
						m_starsToMove[i].gameObject.SetActive(false);
					}
				}

				if(m_starsToMove2 != null){
					for(int i = 0; i < m_starsToMove2.Count; i++) {
						m_starsToMove2[i].gameObject.SetActive(true);
						AnimationLib.LerpWorldPosGameObject(m_starsToMove2[i].gameObject, m_starsPos2[i].position, 0.3f, false);

						if(i == 0) {
							AnimationBehavior anim1 = AnimationLib.LerpLocalScaleGameObject(m_starsToMove2[i].gameObject, m_starsPos2[i].localScale, 0.3f);
							anim1.onEnd = delegate() {
								for(int j = 0; j < m_starsToMove2.Count; j++) {
									AnimationLib.LerpLocalScaleGameObject(m_starsToMove2[j].gameObject, Vector2.zero, 0.15f);
								}
							};
						}
						else {
							AnimationLib.LerpLocalScaleGameObject(m_starsToMove2[i].gameObject, m_starsPos2[i].localScale, 0.3f);
						}
					}
				}

				UtilityLib.SafeSetActive(m_baseBearTrans, false);
				AnimationLib.LerpAlphaColorChange(m_smokeRenderer, 1f, 0f, 0.3f);

				// While fewer than 33 are unlocked, the drawn index is granted. A senpai already
				// seen gives a usable prize and a white icon; an unseen one gives a dark gray icon
				// (49/255 per channel) and no use-now button. Both icons start at alpha 0 for the
				// fade-in.
				if(PajamaPillowData.EyemaskUnlockedCount() < 33) {
					if(PajamaPillowData.IsEyemaskUnlocked(m_senpaiWinIndex) == false) {
						if(DataManager.Instance.IsSenpaiSeen(m_senpaiWinIndex)) {
							m_isPrizeUsable = true;
							string labelText = Translator.Translate(Translator.WordType.EXTRA338);
							m_prizeLabelTMP.text = labelText.Replace("(name)", CharacterManager.Instance.GetCharacterFromIndex(m_senpaiWinIndex).CharacterName);
							m_prizeIconRenderer.color = new Color(1f, 1f, 1f, 0f);
						}
						else {
							string labelText = Translator.Translate(Translator.WordType.EXTRA339);
							m_prizeLabelTMP.text = labelText;
							m_prizeIconRenderer.color = new Color(49f/255f, 49f/255f, 49f/255f, 0f);
							m_isPrizeUsable = false;
						}

						// Unlocks the eyemask after the label is chosen, then updates the tracker
						// text. If this unlock brings the count to 33, the tracker switches to its
						// complete graphic.
						PajamaPillowData.UnlockEyemask(m_senpaiWinIndex);

						UtilityLib.ChangeText(m_headerCountTMP, PajamaPillowData.EyemaskUnlockedCount().ToString() + "/33");
						if(PajamaPillowData.EyemaskUnlockedCount() == 33) {
							m_countColorRenderer.vectorGraphics = m_countColorComplete;
						}
					}

					// The icon always shows the headgear graphic for m_senpaiWinIndex on this
					// branch, whether or not the unlock step above ran.
					m_prizeIconRenderer.vectorGraphics = ResourceLoader.GetResource(PajamaPillowData.GetHeadgearSVG(m_senpaiWinIndex));
				}
				else {
					m_prizeLabelTMP.text = Translator.Translate(Translator.WordType.EXTRA282).Replace("(number)", "20");
					m_prizeIconRenderer.vectorGraphics = m_gemPrizeSVG;
					m_isPrizeUsable = false;

					UtilityLib.SafeSetActive(m_lowerLeftTrans, true);
					DataManager.Instance.IncreaseGems(20);
					_UpdateCounts();
				}

				AnimationLib.LerpAlphaColorChange(m_prizeIconRenderer, 0f, 1f, 0.2f);
				AnimationBehavior anim3 = AnimationLib.LerpAlphaColorChange(m_prizeLabelTMP, 0f, 1f, 0.2f);
				// After the label fade, a usable prize puts use-now at x -170 and next at x 170,
				// both at y -390. Otherwise next is centred at x 0 and use-now is hidden.
				anim3.onEnd = delegate() {
					if(m_isPrizeUsable) {
						m_useNowButton.transform.localPosition = new Vector2(-170f, -390f);
						m_nextButton.transform.localPosition = new Vector2(170f, -390f);

						UtilityLib.SafeSetActive(m_useNowButton.transform, true);
						UtilityLib.SafeSetActive(m_nextButton.transform, true);
					}
					else {
						m_nextButton.transform.localPosition = new Vector2(0f, -390f);
						UtilityLib.SafeSetActive(m_useNowButton.transform, false);
						UtilityLib.SafeSetActive(m_nextButton.transform, true);
					}

					UtilityLib.SafeSetActive(m_hiddenLabelsResults, true);
				};
			};
		};
	}

	//=================================================================================================================
	private void _OnOkButtonPress() {
		// Plays the confirm sound, saves, and disables the UI, then exits the current scene after
		// the fade-in. It matches _OnExitScene except for the sound and the m_isKnobPressed check.
		if(SoundManager.Instance != null){
			SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
		}
		
		if(SceneManager.Instance == null){
			return;
		}
		
		GameParam.WillReset = true;
		if(DataManager.Instance != null) {
			DataManager.Instance.SaveToDevice();
		}
		
		// The UI is switched off for the length of the transition.
		UIManager.IsActive = false;
		TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, delegate() {
			SceneManager.Instance.ExitCurrentScene();
			if(TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE) {
				TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT, null);
			}
		}
		);
	}

	//=================================================================================================================
	bool m_fromConversion = false;
	/// <summary>
	/// Set by the open button and checked by _OnExitScene. No shown code clears it; replacing the
	/// scene creates a fresh instance where it starts false.
	/// </summary>
	bool m_isKnobPressed = false;
	private void _OnConvertPress() {
		Debug.Log("Convert Popup");
		// Marks the next unpause as a return from conversion. The popup text has its two
		// placeholders filled with 200 and 500.
		m_fromConversion = true;

		SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
		string labelText2 = Translator.Translate(Translator.WordType.EXTRA340);
		SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.CONFIRM_PILLOW, Translator.Translate(Translator.WordType.EXTRA341), labelText2.Replace("(number1)", "200").Replace("(number2)", "500"));
	}

	//=================================================================================================================
	private void _OnNextButtonPress() {
		if(SoundManager.Instance != null){
			SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
		}

		if(SceneManager.Instance == null){
			return;
		}

		// Saves, then replaces this scene with a fresh PajamaGachaScene. The new instance rebuilds
		// the locked lists, the counters and the flags for another draw.
		GameParam.WillReset = true;
		if(DataManager.Instance != null) {
			DataManager.Instance.SaveToDevice();
		}

		UIManager.IsActive = false;
		TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, delegate() {
			SceneManager.Instance.ReplaceCurrentScene<PajamaGachaScene>();
			if(TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE){
				TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT, null);
			}
		}
		);
	}

	//=================================================================================================================
	private void _OnUseNowButtonPress() {
		if(SoundManager.Instance != null){
			SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
		}

		// Sets WillCloseMenu before fading in. This handler does not change WillReset or call
		// SaveToDevice.
		GameParam.WillCloseMenu = true;
		
		TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, delegate() {
			// After the fade-in, this scene's root is hidden. A drawn index goes to the closet for
			// that eyemask; otherwise the current scene is exited twice before the inventory is
			// highlighted for the party prize.
			Root.SetActive(false);

			if(m_senpaiWinIndex != -1) {
				PajamaPillowData.OnGoToClosetEyemask(m_senpaiWinIndex);
			}
			else {
				SceneManager.Instance.ExitCurrentScene();
				SceneManager.Instance.ExitCurrentScene();

				PajamaPillowData.GoToInventoryHighlightPajamaPartyPrize();
			}

			TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT, null);
		}
		);
	}

	//=================================================================================================================
	int m_oldCoins = -1;
	int m_oldGems = -1;
	int m_oldPillow = -1;
	public void _UpdateCounts(bool isFirst = false)
	{
		// coins
		if(m_coinTextMesh != null)
		{
			// Coins are read through a SecureInt cast and clamped to the range 0 to
			// GameParam.MAX_COINS.
			int currCoins = Mathf.Clamp((int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins), 0, GameParam.MAX_COINS) ;

			// change text
			if(currCoins != m_oldCoins && isFirst == false)
			{
				AnimationLib.CountAnimation(m_coinTextMesh, m_oldCoins, currCoins, 1f, string.Empty);
			}
			else if(currCoins != m_oldCoins)
			{
				m_coinTextMesh.text = currCoins.ToString() ;
			}


			m_oldCoins = currCoins;
		}
		
		// gems
		if(m_gemTextMesh != null)
		{
			int currGems = Mathf.Clamp((int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems), 0, GameParam.MAX_GEMS) ;
			
			// change text
			if(currGems != m_oldGems && isFirst == false)
			{
				AnimationLib.CountAnimation(m_gemTextMesh, m_oldGems, currGems, 1f, string.Empty);
			}
			else if(currGems != m_oldGems)
			{
				m_gemTextMesh.text = currGems.ToString() ;
			}
			
			m_oldGems = currGems;
		}
		
		// pillows
		if(m_pillowTextMesh != null)
		{
			// Pillows are clamped by the gem maximum, the same limit used when they are spent.
			int currPillow = Mathf.Clamp(PajamaPillowData.GetCurrentPillowCurrency(), 0, GameParam.MAX_GEMS) ;
			
			// change text
			if(currPillow != m_oldPillow && isFirst == false)
			{
				AnimationLib.CountAnimation(m_pillowTextMesh, m_oldPillow, currPillow, 1f, string.Empty);
			}
			else if(currPillow != m_oldPillow)
			{
				m_pillowTextMesh.text = currPillow.ToString() ;
			}
			
			m_oldPillow = currPillow;
		}
	}

	//=================================================================================================================
	private void _ResultAnimation()
	{
	}

	//=================================================================================================================
	private void _RevealOptions()
	{
	}
	
	//=================================================================================================================
	private void _OnExitScene()
	{
		// Once a draw has started, back is ignored.
		if(m_isKnobPressed == true){ return; }

		if(SceneManager.Instance == null){
			return;
		}
		
		if(SoundManager.Instance != null){
			SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
		}
		
		// Sets the reset flag and saves before the fade-in. The scene is exited inside the
		// transition callback, and a fade-out follows only when PreviousAnimation is NONE.
		GameParam.WillReset = true;
		if(DataManager.Instance != null) {
			DataManager.Instance.SaveToDevice();
		}
		
		UIManager.IsActive = false;
		TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, delegate() {
			SceneManager.Instance.ExitCurrentScene();
			if(TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE) {
				TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT, null);
			}
		}
		);
	}

	private delegate void AddReward();
}
