/*
 * Runs a holiday gift sequence for one character. The character receives a cookie and a five-step
 * meter advances. Once the fifth cookie is reached, the player taps a gift that either unlocks a
 * random still-locked outfit out of 32 or pays out gems or coins. _InitializeScene builds the UI
 * from a prefab, wires the buttons, then either jumps straight to the gift (quick unlock) or
 * starts _OnGiveCookie. _UpdateScene polls for a touch while the gift is showing and calls
 * _OnOpenGift, whose shine fade ends in _ShowGiftResult. Progress (cookies given, outfits
 * unlocked, prize guarantee counter) lives in WinterChristmasData, while b_inputLock and
 * b_lockPrize keep the open and reward steps to one run per scene instance.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using SVGImporter;
using PRIRORA.UI;
using PRIRORA.Animation;
using PRIRORA.Security;

/// <summary>
/// Scene subclass driven through the overridden _InitializeScene, _UpdateScene, _UnpauseScene and
/// _DisposeScene hooks. Every UI reference below is looked up by child path in the instantiated
/// root prefab and stays null if that child is absent.
/// </summary>
public class WinterChristmasScene : Scene
		{
	    // // // VARIABLES // // //

			// INDEX (0,0)
			// OTHER
			private GameObject m_rootObj = null;
			/// <summary>
			/// Character index passed as the first scene parameter. It also selects the mouth
			/// offset in _AddSenpaiMouth and the idle animation name. It stays -1 until
			/// _InitializeScene reads it.
			/// </summary>
			private int m_charIndex = -1;
			/// <summary>
			/// Set by _OnGiveCookie when this cookie is the fifth (the stored count before it was
			/// 4). It swaps the OK button for the open button and selects the "gift unlocked"
			/// bottom text.
			/// </summary>
			private bool m_isGiftUnlocked = false;
			// SENPAI
			private GameObject m_charObj = null;

	        // INDEX (1,0)
			// OTHER
			private float[] m_meterXScales = new float[]{0f, 59f, 109f, 216.7f, 323.8f, 431.4f, 555f};
			private Color m_greenBar = new Color (155/255f, 193/255f, 88/255f);
			/// <summary>
			/// Starts true and is set true again whenever the gift is shown; _UpdateScene reacts to
			/// a tap only while it is true. Repeat taps are stopped by b_inputLock instead.
			/// </summary>
			private bool m_isWaitingForTapToOpen = true;

			// RECEIVE COOKIE
			private Transform m_senpaiReceiveTrans = null;
			private Transform m_senpaiReceiveStarRoot = null;
			private Transform m_meterFill = null;
			private Transform[] m_meterStars = null;
			private Transform m_meterIcon = null;
			private TextMeshPro m_senpaiReceiveTopText = null;
			private TextMeshPro m_senpaiReceiveBotText = null;
			private Transform m_senpaiReceiveOkBtn = null;
			private TextMeshPro m_senpaiReceiveOkText = null;
			private TextMeshPro m_senpaiReceiveOkText2 = null;
			private Transform m_senpaiReceiveCookie = null;
			private TextMeshPro m_unlockTMP = null;
			private TextMeshPro m_unlockTMP2 = null;
			private Transform m_openButton = null;

			// RECEIVE GIFT
			private Transform m_giftToOpenRoot = null;
			private Transform m_giftTopTrans = null;
			private Transform m_giftBotTrans = null;
			private TextMeshPro m_giftInstruction = null;

			// PRIZE RESULT
			private Transform m_prizeResultRoot = null;
			private TextMeshPro m_prizeResultBotText = null;
			private TextMeshPro m_prizeResultRibbonText = null;
				// TOP HEADER COUNTER
				private Transform m_costumeSet = null;
				private TextMeshPro m_headerCountLabel = null;
				private TextMeshPro m_headerCountNumber = null;
				private SVGRenderer m_headerCountColor = null;
				/// <summary>
				/// Graphic copied from the countBoard "doneRef" renderer; it replaces the
				/// countColor graphic once all 32 outfits are unlocked.
				/// </summary>
				private SVGAsset m_headerCountAlt = null;
				/// <summary>
				/// Unlocked outfit count, read once at scene start. _ShowGiftResult uses this
				/// snapshot, not the live count, to decide whether the prize is the last outfit and
				/// to set the prize guarantee counter.
				/// </summary>
				private int m_outfitsUnlocked = 0;
				/// <summary>
				/// Indices from 0 to 31 of the outfits still locked when the scene started; the
				/// outfit reward picks one of these at random. Each scene builds the list afresh in
				/// _InitializeScene.
				/// </summary>
				private List<int> m_lockedOufits = null;

				private Transform m_gemSet = null;	
				private Transform m_coinSet = null;
				private Transform m_prizeResultEquipBtn = null;
				private Transform m_prizeResultNextBtn = null;
					private TextMeshPro m_equipBtnText = null;
					private TextMeshPro m_equipBtnText2 = null;
					private TextMeshPro m_nextBtnText = null;
					private TextMeshPro m_nextBtnText2 = null;
					private TextMeshPro m_gemText = null;
					private TextMeshPro m_coinText = null;
					private SpriteRenderer m_shineRend = null;

			// CHARACTER EXPRESSION
			private GameObject m_expressionExclamation = null;
			private GameObject m_expressionDread = null;
			private GameObject m_expressionHappy = null;
			private GameObject m_expressionScared = null;
			private GameObject m_expressionMouth = null;
			/// <summary>
			/// Taken from the optional second scene parameter. When true, the cookie step is
			/// skipped and the gift shows at once. Any still-locked outfit is then granted, and the
			/// cookie count is not reset after an outfit prize.
			/// </summary>
			private bool m_quickUnlock = false;


			// CHRISTMAS CG
			private TextMeshPro m_cgTMP = null;
   			private Transform m_cgButtonTrans = null;
			/// <summary>
			/// Set by the CG button. When all 32 outfits are unlocked, _UnpauseScene leaves the
			/// scene only after this is true.
			/// </summary>
			private bool m_playedCG = false;
			/// <summary>
			/// Set on the first _OnOpenGift call, so the per-frame touch polling in _UpdateScene
			/// opens the gift only once.
			/// </summary>
			private bool b_inputLock = false;
			/// <summary>
			/// Stops _ShowGiftResult from granting a second reward if it is reached again.
			/// </summary>
			private bool b_lockPrize = false;

		// // // FUNCTIONS // // //
		protected override void _InitializeScene(params object[] param)
		{
			// Expects param[0] as the character index (int). Only when exactly two parameters are
			// passed is param[1] read as the quick-unlock flag (bool). With no parameters the
			// method returns before the root is built, so _HasInitializeScene reports false.
			if(param == null || param.Length < 1) return;
			GameParam.WillCloseMenu = true;
			m_charIndex = (int)param[0];
			if(param.Length == 2) m_quickUnlock = (bool)param[1];
			// Snapshot of the unlocked outfit count; see m_outfitsUnlocked.
			m_outfitsUnlocked = WinterChristmasData.UglySweaterUnlockedCount();
			// The prefab is loaded as an asset and then replaced by its instantiated copy. That
			// copy is scaled by the app's aspect scale and parented under this scene's root.
			m_rootObj = Resources.Load<GameObject>("Prefabs/WinterChristmasRoot");
			if(m_rootObj != null)
			{
				m_rootObj = Object.Instantiate(m_rootObj) as GameObject;
				m_rootObj.transform.localScale = Main.Instance.AspectScale;
				m_rootObj.transform.parent = this.Root.transform;
			}
			UILib.AutoPositionOnScreen(m_rootObj);

			// Records every outfit index from 0 to 31 that is still locked; with all 32 unlocked
			// the list ends up empty.
			m_lockedOufits = new List<int>();
			for(int i = 0;i<32;i++)
			{
				if(!WinterChristmasData.IsUglySweaterUnlocked(i)) m_lockedOufits.Add(i);
			}

			Transform bg = m_rootObj.transform.FindChild("bg");
			// The background is stretched to the full screen size by setting its lossy scale to
			// the screen's pixel dimensions.
			UtilityLib.SetLossyScale(bg,new Vector3(Screen.width, Screen.height, 1f));
			Transform backTrans = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
			if(backTrans != null)
			{
				// The back button calls OnDeviceBackButtonPress, which is empty here, so pressing
				// it only shows the pressed sprite.
				UIButton backButton = UILib.AddDefaultButton(backTrans, OnDeviceBackButtonPress);
				backButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BackButtonPress));	
			}

			Transform midCenterTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER");

				// SENPAI
				m_expressionExclamation = midCenterTrans.FindChild("Expressions/exclamation").gameObject;
				m_expressionScared = midCenterTrans.FindChild("Expressions/scared").gameObject;
				m_expressionHappy = midCenterTrans.FindChild("Expressions/happy").gameObject;
				m_expressionDread = midCenterTrans.FindChild("Expressions/dread").gameObject;
				m_expressionMouth = midCenterTrans.FindChild("Expressions/mouth").gameObject;
				// The character prefab for this index is fetched and placed under a new "charroot"
				// inside MIDDLE_CENTER.
				Character chara = CharacterManager.Instance.GetCharacterFromIndex(m_charIndex);
				PrefabID charPrefabID = chara.GetCharacterPrefabID();
				m_charObj = ResourceLoader.GetResource(charPrefabID);

				if(m_charObj != null)
				{
					GameObject charRoot = new GameObject("charroot");
					charRoot.transform.parent = midCenterTrans;
					charRoot.transform.localPosition = Vector3.zero;
					charRoot.transform.localScale = Vector3.one;

					m_charObj.transform.parent = charRoot.transform;
					m_charObj.transform.localPosition = Vector3.zero;
					// charroot's scale is first set to one and then to 0.5 after the character is
					// attached, so the character ends up at half size.
					charRoot.transform.localScale = Vector3.one * 0.5f;

					_AddSenpaiMouth(m_charObj);

					// Every SVG renderer in the character has its sorting order raised by 1000 and
					// its object moved to the "UI" layer; for example, an order of 5 becomes 1005.
					SVGRenderer[] svgRendList = m_charObj.GetComponentsInChildren<SVGRenderer>();
					if(svgRendList != null)
					{
						int newLayer = LayerMask.NameToLayer("UI");
						for(int k = 0;k<svgRendList.Length;k++)
						{
							if(svgRendList[k] != null)
							{
								svgRendList[k].sortingOrder += 1000;
								svgRendList[k].gameObject.layer = newLayer;
							}
						}
					}
					// The face is adjusted for the costume currently equipped before the idle clip
					// starts.
					GameScenePrefabAdjustments.AdjustCharFaceByCostumeEquipped(m_charObj, m_charIndex);

					Animator animator = m_charObj.GetComponent<Animator>();
					if(animator != null)
					{
						// Starts this character's idle clip from the per-character table;
						// _OnGiveCookie replaces it with "NerdIdle" unless quick unlock skips that
						// step.
						animator.Play(CharacterManager.m_characterIdleAnimation[m_charIndex]);			
					}
				}



			SVGAsset blueButtonPress = ResourceLoader.GetResource(SVGAssetID.BlueButtonPress);
			SVGAsset redButtonPress = ResourceLoader.GetResource(SVGAssetID.RedButtonPress);

				// RECEIVE RESULT
				m_senpaiReceiveTrans = midCenterTrans.FindChild("senpaiReceive");
				if(m_senpaiReceiveTrans != null)
				{
					m_senpaiReceiveCookie = m_senpaiReceiveTrans.FindChild("cookie");

					Transform topTextTrans = m_senpaiReceiveTrans.FindChild("topText");
					if(topTextTrans != null)
					{
						m_senpaiReceiveTopText = topTextTrans.GetComponent<TextMeshPro>();
						// The top and bottom texts start empty and are filled in by _OnGiveCookie.
						UtilityLib.ChangeText(m_senpaiReceiveTopText, string.Empty);
					}

					Transform botTextTrans = m_senpaiReceiveTrans.FindChild("bottomText");
					if(botTextTrans != null)
					{
						m_senpaiReceiveBotText = botTextTrans.GetComponent<TextMeshPro>();
						UtilityLib.ChangeText(m_senpaiReceiveBotText, string.Empty);
					}

					m_senpaiReceiveOkBtn = m_senpaiReceiveTrans.FindChild("ok button");
					if(m_senpaiReceiveOkBtn != null)
					{
						Transform okText = m_senpaiReceiveOkBtn.FindChild("text");
						if(okText != null)
						{
							m_senpaiReceiveOkText = okText.GetComponent<TextMeshPro>();
							UtilityLib.ChangeText(m_senpaiReceiveOkText, Translator.Translate(Translator.WordType.OK));
							Transform okText2 = okText.FindChild("text");
							if(okText2 != null)
							{
								m_senpaiReceiveOkText2 = okText2.GetComponent<TextMeshPro>();
								UtilityLib.ChangeText(m_senpaiReceiveOkText2, Translator.Translate(Translator.WordType.OK));
							}
						}

						// OK closes this scene and then triggers the game scene's cafe flag
						// handler; each call is skipped when its singleton instance is null.
						UIButton okbtn = UILib.AddDefaultButton(m_senpaiReceiveOkBtn, delegate {
							if(SceneManager.Instance != null) SceneManager.Instance.ExitCurrentScene();
							if(GameScene.Instance != null) GameScene.Instance._OnCafeFlagButtonPress();
						},true);
						okbtn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, blueButtonPress);
						// The hover handlers move the label from y 10 to y 5 while the button is
						// held, in step with the pressed sprite. Every button below uses the same
						// pattern with its own x offset.
						okbtn.HoverOffDeleg = delegate {
							okText.localPosition = new Vector3(0f, 10f, 0f);
						};
						okbtn.HoverOverDeleg = delegate {
							okText.localPosition = new Vector3(0f, 5f, 0f);
						};
					}

					m_openButton = m_senpaiReceiveTrans.FindChild("open button");
					if(m_openButton != null)
					{
						Transform okText = m_openButton.FindChild("text");
						if(okText != null)
						{
							m_unlockTMP = okText.GetComponent<TextMeshPro>();
							UtilityLib.ChangeText(m_unlockTMP, Translator.Translate(Translator.WordType.EXTRA305));
							Transform okText2 = okText.FindChild("text");
							if(okText2 != null)
							{
								m_unlockTMP2 = okText2.GetComponent<TextMeshPro>();
								UtilityLib.ChangeText(m_unlockTMP2, Translator.Translate(Translator.WordType.EXTRA305));
							}
						}

						// The open button performs the same switch as the quick-unlock path: it
						// hides the receive panel, the happy face and the character, then shows
						// the gift that _UpdateScene waits on.
						UIButton openBtn = UILib.AddDefaultButton(m_openButton , delegate {
							m_isWaitingForTapToOpen = true;
							UtilityLib.SafeSetActive(m_senpaiReceiveTrans, false);
							UtilityLib.SafeSetActive(m_expressionHappy, false);
							UtilityLib.SafeSetActive(m_charObj, false);
							UtilityLib.SafeSetActive(m_giftToOpenRoot, true);
						},true);
						openBtn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, blueButtonPress);
						openBtn.HoverOffDeleg = delegate {
							okText.localPosition = new Vector3(33f, 10f, 0f);
						};
						openBtn.HoverOverDeleg = delegate {
							okText.localPosition = new Vector3(33f, 5f, 0f);
						};
					}

					Transform meterTrans = m_senpaiReceiveTrans.FindChild("meter");
					if(meterTrans != null)
					{
						m_meterIcon = meterTrans.FindChild("giftIcon");
						// Before _OnGiveCookie runs, only star 0 is shown (starFilled is 1).
						int starFilled = 1;
						m_meterStars = new Transform[5];
						for(int i=0;i<m_meterStars.Length;i++)
						{
							// The stars are children named "0" to "4".
							m_meterStars[i] = meterTrans.FindChild(i.ToString());
							if(i <= starFilled-1) UtilityLib.SafeSetActive(m_meterStars[i], true);
						}

						m_meterFill = meterTrans.FindChild("fill");
						// The fill starts at the first meter width (x 0) with a fixed height of
						// 75; only x is animated later.
						m_meterFill.localScale = new Vector3(m_meterXScales[0],75f,0f);
					}

					m_senpaiReceiveStarRoot = m_senpaiReceiveTrans.FindChild("star root");
				}			

			Transform shineTrans = midCenterTrans.FindChild("shine");
			if(shineTrans != null)
			{
				// The shine is scaled to cover the screen. Its renderer's alpha is faded in by
				// _OnOpenGift and faded out by _ShowGiftResult.
				UtilityLib.SetLossyScale(shineTrans, new Vector3(Screen.width, Screen.height, 1f));
				m_shineRend = shineTrans.GetComponent<SpriteRenderer>();
			}

				// RECEIVE GIFT
				m_giftToOpenRoot = midCenterTrans.FindChild("giftToOpen");
				if(m_giftToOpenRoot != null)
				{
					Transform giftRoot = m_giftToOpenRoot.FindChild("giftRoot");
					if(giftRoot != null)
					{
						m_giftTopTrans = giftRoot.FindChild("top");
						m_giftBotTrans = giftRoot.FindChild("bottom");
					}
					Transform instructionTrans = m_giftToOpenRoot.FindChild("bottomText");
					if(instructionTrans != null)
					{
						m_giftInstruction = instructionTrans.GetComponent<TextMeshPro>();
						// This instruction is hidden as soon as the gift is opened.
						UtilityLib.ChangeText(m_giftInstruction, Translator.Translate(Translator.WordType.EXTRA306));
					}
				}

				// PRIZE RESULT
				m_prizeResultRoot = midCenterTrans.FindChild("showPrize");
				if(m_prizeResultRoot != null)
				{
					Transform ribbonTextTrans = m_prizeResultRoot.FindChild("ribbon/text");
					if(ribbonTextTrans != null) m_prizeResultRibbonText = ribbonTextTrans.GetComponent<TextMeshPro>();

					m_costumeSet = m_prizeResultRoot.FindChild("costumeSet");
					if(m_costumeSet != null)
					{
						Transform countBoard = m_costumeSet.FindChild("countBoard");
						if(countBoard != null)
						{
							Transform countLabel = countBoard.FindChild("countLabel");
							if(countLabel != null)
							{
								m_headerCountLabel = countLabel.GetComponent<TextMeshPro>();
								UtilityLib.ChangeText(m_headerCountLabel, Translator.Translate(Translator.WordType.EXTRA254));
							}
							Transform countText = countBoard.FindChild("countText");
							if(countText != null)
							{
								m_headerCountNumber = countText.GetComponent<TextMeshPro>();
								// The header shows the live unlocked count out of 32, for example
								// "17/32"; it is refreshed after an outfit prize.
								UtilityLib.ChangeText(m_headerCountNumber, WinterChristmasData.UglySweaterUnlockedCount().ToString()+"/32");

							}
							Transform doneGraphic = countBoard.FindChild("doneRef");
							if(doneGraphic != null)
							{
								SVGRenderer doneRend = doneGraphic.GetComponent<SVGRenderer>();
								if(doneRend != null)
								{
									m_headerCountAlt = doneRend.vectorGraphics;
								}
							}
							Transform colorGraphic = countBoard.FindChild("countColor");
							if(colorGraphic != null) m_headerCountColor = colorGraphic.GetComponent<SVGRenderer>();

							// With all 32 outfits unlocked, the counter's color graphic is swapped
							// for the "doneRef" graphic.
							if(WinterChristmasData.UglySweaterUnlockedCount() == 32 && m_headerCountColor != null) m_headerCountColor.vectorGraphics = m_headerCountAlt;
						}
					}
					m_gemSet = m_prizeResultRoot.FindChild("gemSet");
					Transform gemTextTrans = m_gemSet.transform.FindChild("gem/text");
					if(gemTextTrans != null) 
					{
						m_gemText = gemTextTrans.GetComponent<TextMeshPro>();
						// The gem and coin labels show the stored balances, clamped to between 0
						// and the game maximum; _ShowGiftResult animates one of them upward.
						UtilityLib.ChangeText(m_gemText, Mathf.Clamp((int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems), 0, GameParam.MAX_GEMS).ToString());
					}
					m_coinSet = m_prizeResultRoot.FindChild("coinSet");
					Transform coinTextTrans = m_coinSet.transform.FindChild("coin/text");
					if(coinTextTrans != null) 
					{
						m_coinText = coinTextTrans.GetComponent<TextMeshPro>();
						UtilityLib.ChangeText(m_coinText, Mathf.Clamp((int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins), 0, GameParam.MAX_COINS).ToString());
					}

					Transform botTextTrans = m_prizeResultRoot.FindChild("bottomText");
					if(botTextTrans != null)
					{
						m_prizeResultBotText = botTextTrans.GetComponent<TextMeshPro>();
						UtilityLib.ChangeText(m_prizeResultBotText, string.Empty);
					}

					m_prizeResultEquipBtn = m_prizeResultRoot.FindChild("equipNow button");
					if(m_prizeResultEquipBtn != null)
					{
						Transform equipBtnText = m_prizeResultEquipBtn.FindChild("text");
						if(equipBtnText != null)
						{
							m_equipBtnText = equipBtnText.GetComponent<TextMeshPro>();
							// The equip label is set here, but the button's press handler is added
							// only in _ShowGiftResult, once the prize outfit is known.
							m_equipBtnText.text = Translator.Translate(Translator.WordType.EXTRA257);
							Transform equipBtnText2 = equipBtnText.FindChild("text");
							if(equipBtnText2 != null)
							{
								m_equipBtnText2 = equipBtnText2.GetComponent<TextMeshPro>();
								m_equipBtnText2.text = Translator.Translate(Translator.WordType.EXTRA257);
							}
						}
					}

					m_prizeResultNextBtn = m_prizeResultRoot.FindChild("next button");
					if(m_prizeResultNextBtn != null)
					{
						Transform okText = m_prizeResultNextBtn.FindChild("text");
						if(okText != null)
						{
							m_nextBtnText = okText.GetComponent<TextMeshPro>();
							UtilityLib.ChangeText(m_nextBtnText, Translator.Translate(Translator.WordType.NEXT));
							Transform okText2 = okText.FindChild("text");
							if(okText2 != null)
							{
								m_nextBtnText2 = okText2.GetComponent<TextMeshPro>();
								UtilityLib.ChangeText(m_nextBtnText2, Translator.Translate(Translator.WordType.NEXT));
							}
						}

						// Next does the same as OK: it exits the scene and triggers the cafe flag
						// handler.
						UIButton nextBtn = UILib.AddDefaultButton(m_prizeResultNextBtn, delegate {
							if(SceneManager.Instance != null) SceneManager.Instance.ExitCurrentScene();
							if(GameScene.Instance != null) GameScene.Instance._OnCafeFlagButtonPress();
						},true);
						nextBtn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, blueButtonPress);
						nextBtn.HoverOffDeleg = delegate {
							okText.localPosition = new Vector3(0f, 10f, 0f);
						};
						nextBtn.HoverOverDeleg = delegate {
							okText.localPosition = new Vector3(0f, 5f, 0f);
						};
					}

					// The CG button is made visible only when the last outfit is granted; pressing
					// it goes through _OnCGButtonPress.
					m_cgButtonTrans = m_prizeResultRoot.FindChild("cg button");
					if(m_cgButtonTrans != null)
					{
						Transform okText = m_cgButtonTrans.FindChild("text");
						if(okText != null)
						{
							m_cgTMP = okText.GetComponent<TextMeshPro>();
							m_cgTMP.text = Translator.Translate(Translator.WordType.EXTRA258);
						}

						UIButton cgBtn = UILib.AddDefaultButton(m_cgButtonTrans, delegate {
							_OnCGButtonPress();
						},true);

						cgBtn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, redButtonPress);
						cgBtn.HoverOffDeleg = delegate {
							okText.localPosition = new Vector3(22f, 10f, 0f);
						};
						cgBtn.HoverOverDeleg = delegate {
							okText.localPosition = new Vector3(22f, 5f, 0f);
						};
					}
				}

			// Clearing both locks lets this scene instance open the gift and apply its reward once
			// each.
			b_lockPrize = false;
			b_inputLock = false;

			// Quick unlock performs the open button's switch directly, so the cookie hand-off
			// never plays.
			if(m_quickUnlock)
			{
				m_isWaitingForTapToOpen = true;
				UtilityLib.SafeSetActive(m_senpaiReceiveTrans, false);
				UtilityLib.SafeSetActive(m_expressionHappy, false);
				UtilityLib.SafeSetActive(m_charObj, false);
				UtilityLib.SafeSetActive(m_giftToOpenRoot, true);
			}
			else _OnGiveCookie();
			// The game scene's root is hidden while this scene shows. WillReset stays false until
			// _DisposeScene.
			UtilityLib.SafeSetActive(GameScene.Instance.Root, false);
			GameParam.WillReset = false;
		}
		/// <summary>
		/// Initialization counts as done once the root prefab instance exists.
		/// </summary>
		protected override bool _HasInitializeScene()
		{
			if(m_rootObj == null) return false;
			return true;
		}
		/// <summary>
		/// Polled every frame. Any touch while the gift root is active calls _OnOpenGift, which
		/// ignores every call after the first.
		/// </summary>
		protected override void _UpdateScene(float dt)
		{
			if(m_isWaitingForTapToOpen && m_giftToOpenRoot != null && m_giftToOpenRoot.gameObject.activeSelf && TapHandler.TouchCount > 0)
			{
				_OnOpenGift();
			}
		}
		/// <summary>
		/// Runs when this scene resumes. It hides the game scene root again, shows this root, and
		/// starts a black fade-out if the previous transition type was NONE.
		/// </summary>
		protected override void _UnpauseScene()
		{
			if(GameScene.Instance != null) UtilityLib.SafeSetActive(GameScene.Instance.Root, false);
			UtilityLib.SafeSetActive(this.Root, true);
			if(TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE) TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
			// With all 32 outfits unlocked, the scene exits only once the CG has been played, so
			// until then the prize screen with the CG button stays up. Otherwise it exits and
			// triggers the cafe flag handler, as OK does.
			if(WinterChristmasData.UglySweaterUnlockedCount() == 32)
			{
				if(m_playedCG)SceneManager.Instance.ExitCurrentScene();
			}
			else
			{
				SceneManager.Instance.ExitCurrentScene();
				if(GameScene.Instance != null) GameScene.Instance._OnCafeFlagButtonPress();
			}
		}
		/// <summary>
		/// Sets GameParam.WillReset back to true; _InitializeScene set it to false.
		/// </summary>
		protected override void _DisposeScene()
		{
			GameParam.WillReset = true;
		}
		/// <summary>
		/// Empty, so the device back button and the on-screen back button have no effect in this
		/// scene.
		/// </summary>
		public override void OnDeviceBackButtonPress()
		{
			
		}

		/// <summary>
		/// Attaches the shared mouth expression object to the character's "torso/head" child. Each
		/// character gets its own local position, and some also get a narrower x scale. Characters
		/// 5 and 11, and certain head costume indices, return early and get no mouth on the head;
		/// for example, character 14 with head costume 2 or 4, or character 16 with head costume 1.
		/// If the head child is missing, nothing is moved.
		/// </summary>
		private void _AddSenpaiMouth(GameObject charObj)
		{	
			
			if(m_charIndex == 5 || m_charIndex == 11) return;
			if(m_charIndex == 25 && DataManager.Instance.GetSenpaiCostumeHeadIndex(25) != 1) return;
			if(m_charIndex == 17 && DataManager.Instance.GetSenpaiCostumeHeadIndex(17) == 5) return;
			if(m_charIndex == 16 && DataManager.Instance.GetSenpaiCostumeHeadIndex(16) == 1) return; // no mouth
			if(m_charIndex == 14) { if(DataManager.Instance.GetSenpaiCostumeHeadIndex(14) == 2 || DataManager.Instance.GetSenpaiCostumeHeadIndex(14) == 4) return; }
			if(m_charIndex == 9 && DataManager.Instance.GetSenpaiCostumeHeadIndex(9) == 4)return;
			Transform head = charObj.transform.FindChild("torso/head");

			if(head != null)
			{
				m_expressionMouth.transform.parent = head;

				// Example: for character 1 the mouth sits at (-10, 15) with scale (0.8, 1.05, 1).
				// Cases 5 and 11 are not reached because of the early return above. Indices with
				// no case are parented to the head but get no offset.
				switch(m_charIndex)
				{
					case 0: m_expressionMouth.transform.localPosition = new Vector3(-8,	14.5f, 0);
							break;

					case 1: m_expressionMouth.transform.localPosition = new Vector3(-10,	15, 0);
							m_expressionMouth.transform.localScale = new Vector3(0.8f, 1.05f, 1);
							break;

					case 2: m_expressionMouth.transform.localPosition = new Vector3(-8,	14.5f, 0);
							break;

					case 3: m_expressionMouth.transform.localPosition = new Vector3(-10,	15, 0);
							break;

					case 4: m_expressionMouth.transform.localPosition = new Vector3(-6.5f,	16, 0);
							break;

					case 5: 
							break;

					case 6: m_expressionMouth.transform.localPosition = new Vector3(-6,	13.5f, 0);
							m_expressionMouth.transform.localScale = new Vector3(0.8f, 1, 1);
							break;

					case 7: m_expressionMouth.transform.localPosition = new Vector3(-7,	16, 0);
							break;

					case 8: m_expressionMouth.transform.localPosition = new Vector3(-7.5f,	13, 0);
							break;

					case 9: m_expressionMouth.transform.localPosition = new Vector3(-6.7f,	13, 0);
							break;

					case 10: m_expressionMouth.transform.localPosition = new Vector3(-7.4f,	12.4f, 0);
							break;

					case 11: 
							break;

					case 12: m_expressionMouth.transform.localPosition = new Vector3(-10,	14, 0);
							break;

					case 13: m_expressionMouth.transform.localPosition = new Vector3(-7,	15, 0);
							break;

					case 14: m_expressionMouth.transform.localPosition = new Vector3(-8,	14.4f, 0);
							break;

					case 15: m_expressionMouth.transform.localPosition = new Vector3(-10.5f,	16, 0);
							break;

					case 16: m_expressionMouth.transform.localPosition = new Vector3(-7,	15, 0);
							m_expressionMouth.transform.localScale = new Vector3(0.8f, 1, 1);
						break;
					case 17: m_expressionMouth.transform.localPosition = new Vector3(-4,	15, 0);
							break;

					case 18: m_expressionMouth.transform.localPosition = new Vector3(-5,	13.5f, 0);
							break;

					case 19: m_expressionMouth.transform.localPosition = new Vector3(-11,	12.5f, 0);
							break;

					case 20: m_expressionMouth.transform.localPosition = new Vector3(-9.4f,	12, 0);
							break;

					case 21: m_expressionMouth.transform.localPosition = new Vector3(-6,	12, 0);
							break;

					case 22: m_expressionMouth.transform.localPosition = new Vector3(-9,	12, 0);
							break;

					case 23: m_expressionMouth.transform.localPosition = new Vector3(-10.4f,	13.4f, 0);
							break;
					case 24: m_expressionMouth.transform.localPosition = new Vector3(-10,	15, 0);
							break;

					case 25: m_expressionMouth.transform.localPosition = new Vector3(-18,	14, 0);
							break;
					case 26: m_expressionMouth.transform.localPosition = new Vector3(-9,	15, 0);
							m_expressionMouth.transform.localScale = new Vector3(0.8f, 1, 1);
						break;

				case 27: m_expressionMouth.transform.localPosition = new Vector3(-11,	14, 0);
						break;

				case 28: m_expressionMouth.transform.localPosition = new Vector3(-6,	14, 0);
						break;

					case 29: m_expressionMouth.transform.localPosition = new Vector3(-7.7f,	14.6f, 0);
							break;
					
					case 30: m_expressionMouth.transform.localPosition = new Vector3(-5.6f,	16, 0);
							break;

					case 31: m_expressionMouth.transform.localPosition = new Vector3(-5,	14, 0);
						break;
				}
			}
		}

		/// <summary>
		/// Plays the cookie hand-off and advances the meter. The character is frozen on "NerdIdle"
		/// while the cookie flies in. The stored cookie count n is read and held within 0 to 4, and
		/// the fill grows from width n+1 to width n+2 of m_meterXScales. Reaching the fifth cookie
		/// (n = 4) unlocks the gift instead of storing a count of 5.
		/// </summary>
		private void _OnGiveCookie()
		{
			m_charObj.GetComponent<Animator>().Play("NerdIdle");
			m_charObj.GetComponent<Animator>().speed = 0;
			// Records that this character has received its cookie.
			WinterChristmasData.SetXmasCookiePlayed(m_charIndex);
			UtilityLib.SafeSetActive(m_senpaiReceiveTrans, true);

			Vector3 scaleTarget = new Vector3(0f, 75f, 0f);

			int numberOfCookiesGiven = WinterChristmasData.GetCookiesGiven();

			// Stored counts of 5 or more are reset to 0 when every outfit is unlocked and pulled
			// back to 4 otherwise. This keeps n+2 a valid index into the seven meter widths.
			if(numberOfCookiesGiven >= 5 && WinterChristmasData.UglySweaterUnlockedCount() == 32)
			{
				WinterChristmasData.SetCookiesGiven(0);
				numberOfCookiesGiven = 0;
			}

			if(numberOfCookiesGiven >= 5 && WinterChristmasData.UglySweaterUnlockedCount() != 32)
			{
				WinterChristmasData.SetCookiesGiven(4);
				numberOfCookiesGiven = 4;
			}

			// With n of 0 or 1, star 0 is hidden here. For n = 1 the loop below shows it again;
			// the star for this cookie appears after the fill animation.
			if(numberOfCookiesGiven == 0 || numberOfCookiesGiven == 1) UtilityLib.SafeSetActive(m_meterStars[0], false);

			m_meterFill.GetComponent<SpriteRenderer>().color = m_greenBar;
			Vector3 tempScale = m_meterFill.transform.localScale;
			// Example: with n = 2 the fill starts at x 216.7 and animates to 323.8. With n = 4 it
			// goes from 431.4 to 555 and the gift unlocks.
			tempScale.x = m_meterXScales[numberOfCookiesGiven+1];
			m_meterFill.localScale = tempScale;

			m_isGiftUnlocked = numberOfCookiesGiven + 1 == 5;

			// On the fifth cookie the stored count stays 4. _ShowGiftResult resets it to 0 after
			// the reward, except for outfit prizes under quick unlock.
			if(!m_isGiftUnlocked)WinterChristmasData.SetCookiesGiven(numberOfCookiesGiven + 1);
			
			scaleTarget.x = m_meterXScales[numberOfCookiesGiven+2];

			for(int i=0;i<m_meterStars.Length;i++)
			{
				// Shows stars 0 to n-1, one for each cookie given in earlier scenes.
				if(i <= numberOfCookiesGiven-1) UtilityLib.SafeSetActive(m_meterStars[i], true);
			}
			UtilityLib.SafeSetActive(m_senpaiReceiveTrans, true);
			UtilityLib.SafeSetActive(m_meterIcon, true);
			// Centers the OK button horizontally, keeping its y and z.
			m_senpaiReceiveOkBtn.localPosition = new Vector3(0, m_senpaiReceiveOkBtn.localPosition.y, m_senpaiReceiveOkBtn.localPosition.z);

			string senpai1 = Translator.Translate(Translator.WordType.EXTRA311);

			// The "(name)" placeholder in the translated line is replaced with the character's
			// name.
			m_senpaiReceiveTopText.text = senpai1.Replace("(name)", CharacterManager.Instance.GetCharacterFromIndex(m_charIndex).CharacterName);

			SoundManager.Instance.PlaySFX(SoundManager.SfxID.Sparkle);

			// The receive panel grows to full scale over 1 second. When it finishes, the character
			// is frozen again and the happy expression replaces the others. The bottom text then
			// says either that the gift is unlocked or how many cookies remain.
			AnimationBehavior expand = AnimationLib.LerpLocalScaleGameObject(m_senpaiReceiveTrans.gameObject, Vector3.one, 1f);	
				expand.onEnd = delegate {
				Animator anim = m_charObj.GetComponent<Animator>();
				if(anim != null) anim.speed = 0;
				UtilityLib.SafeSetActive(m_expressionHappy, true);
				UtilityLib.SafeSetActive(m_expressionExclamation, false);
				UtilityLib.SafeSetActive(m_expressionScared, false);
				UtilityLib.SafeSetActive(m_expressionDread, false);
				UtilityLib.SafeSetActive(m_expressionMouth, false);

				if(m_isGiftUnlocked) m_senpaiReceiveBotText.text = Translator.Translate(Translator.WordType.EXTRA307);
				else {
					// Example: n = 1 gives 4 - 1 = 3 more cookies, which replaces "(number)".
					int numberMore = 4 - numberOfCookiesGiven;
					m_senpaiReceiveBotText.text = Translator.Translate(Translator.WordType.EXTRA308).Replace("(number)", numberMore.ToString()); 
				}

				// The fill then animates to the target width over 0.3 seconds. Afterwards star n
				// is shown (star 0 when n is 0), and either the open button or the OK button is
				// offered.
				AnimationBehavior shrink = AnimationLib.LerpLocalScaleGameObject(m_meterFill.gameObject, scaleTarget, 0.3f);	
					shrink.onEnd = delegate {
						UtilityLib.SafeSetActive(m_senpaiReceiveBotText.transform, true);
						if(numberOfCookiesGiven > 0)
						{					
							if(numberOfCookiesGiven < m_meterStars.Length) UtilityLib.SafeSetActive(m_meterStars[numberOfCookiesGiven], true);

						}
						else  UtilityLib.SafeSetActive(m_meterStars[0], true);
							
						if(m_isGiftUnlocked) 
						{
							UtilityLib.SafeSetActive(m_senpaiReceiveOkBtn, false);
							UtilityLib.SafeSetActive(m_openButton, true);
							
						}
						else
						{
							UtilityLib.SafeSetActive(m_senpaiReceiveOkBtn, true);
							UtilityLib.SafeSetActive(m_openButton, false);
							

						}

						// At n = 4 the gift icon on the meter is tinted white.
						if(numberOfCookiesGiven == 4) m_meterIcon.GetComponent<SVGRenderer>().color = Color.white;
					};	
			};

			UtilityLib.SafeSetActive(m_senpaiReceiveCookie.gameObject, true);

			// The cookie moves to (-50, 40) over 0.5 seconds; on arrival the animator is resumed
			// and plays "CandyCatch".
			AnimationBehavior moveCookie = AnimationLib.LerpLocalPosGameObject(m_senpaiReceiveCookie.gameObject, new Vector3(-50f, 40f, 0f), 0.5f);
				moveCookie.onEnd = delegate {
					Animator animator = m_charObj.GetComponent<Animator>();
					if(animator != null)
					{
						animator.speed = 1f;
						animator.Play("CandyCatch");
					}
				};

		}

		/// <summary>
		/// Opens the gift: it hides the instruction and fades the full-screen shine in over 1
		/// second. Meanwhile the lid moves up and the base moves down by 50 units over the same
		/// second. The reward is chosen only when the shine fade ends.
		/// </summary>
		private void _OnOpenGift()
		{
			if(b_inputLock) return;
			b_inputLock = true;
			
			UtilityLib.SafeSetActive(m_giftInstruction.transform, false);

			AnimationBehavior shineFadeIn = AnimationLib.LerpAlphaColorChange(m_shineRend, 0f, 1f, 1f);
				shineFadeIn.onEnd = delegate {
				// A quick unlock grants an outfit whenever one was still locked at scene start.
				if(m_quickUnlock) _ShowGiftResult(m_lockedOufits.Count > 0);
				else _ShowGiftResult(_WillUnlockNewOutfit());
				
			};
				Vector3 topLerpTarget = m_giftTopTrans.localPosition;
				topLerpTarget.y += 50f;

				Vector3 botLerpTarget = m_giftBotTrans.localPosition;
				botLerpTarget.y -= 50f;
				AnimationBehavior topTweenUp = AnimationLib.LerpLocalPosGameObject(m_giftTopTrans.gameObject, topLerpTarget, 1f);
					topTweenUp.onEnd = delegate {
					
					};

				AnimationBehavior botTweenDown = AnimationLib.LerpLocalPosGameObject(m_giftBotTrans.gameObject, botLerpTarget, 1f);
					botTweenDown.onEnd = delegate {
					
					};

		}

		/// <summary>
		/// True while fewer than 32 outfits are unlocked, read live from WinterChristmasData, so a
		/// normal open grants an outfit whenever one is left.
		/// </summary>
		private bool _WillUnlockNewOutfit()
		{
			if(WinterChristmasData.UglySweaterUnlockedCount() >= 32) return false;
			else return true;
		}

		/// <summary>
		/// Shows the reward screen and applies the reward. An outfit prize picks a random index
		/// from m_lockedOufits, unlocks it, replaces the character with that outfit's prefab and
		/// sets the prize guarantee counter. Otherwise the player gets 5 gems (one chance in five)
		/// or 200 coins, and the counter drops by one.
		/// </summary>
		private void _ShowGiftResult(bool isNewOutfit)
		{
			if(b_lockPrize) return;

			b_lockPrize = true;

			// The shine fades back to zero over 0.2 seconds while the star root scales to one over
			// 0.3 seconds.
			AnimationBehavior shineFadeOut = AnimationLib.LerpAlphaColorChange(m_shineRend, 1f, 0f, 0.2f);
				
			AnimationBehavior starShrinkDown = AnimationLib.LerpLocalScaleGameObject(
			m_senpaiReceiveStarRoot.gameObject, Vector3.one, 0.3f);

			// The gift is swapped for the prize screen before the reward content is filled in.
			UtilityLib.SafeSetActive(m_giftToOpenRoot, false);
			UtilityLib.SafeSetActive(m_prizeResultRoot, true);

			if(isNewOutfit)
			{
				// The grandparent of the current character is the container that held its
				// charroot; the new outfit's charroot is placed there after the old character is
				// destroyed.
				Transform parent = m_charObj.transform.parent.parent;
				UtilityLib.SafeDestroy(m_charObj);
				int newOutfitIndex = 0;

				UtilityLib.SafeSetActive(m_costumeSet, true);
				// This branch uses the snapshot count. With 31 or more outfits unlocked at scene
				// start, this prize completes the set, so Next is replaced by the pulsing CG
				// button and the Christmas CG is unlocked.
				if(m_outfitsUnlocked+1 < 32)
				{
					// Random.Range with int arguments excludes the upper bound, so the result is a
					// valid position in the list.
					int random = Random.Range(0, m_lockedOufits.Count);			
					newOutfitIndex = m_lockedOufits[random];

					SoundManager.Instance.PlaySFX(SoundManager.SfxID.Sparkle);
					m_prizeResultBotText.text = Translator.Translate(Translator.WordType.EXTRA309);
					WinterChristmasData.UnlockUglySweater(newOutfitIndex);

					if(!m_quickUnlock) WinterChristmasData.SetCookiesGiven(0);
				}
				else
				{
					int random = Random.Range(0, m_lockedOufits.Count);			
					newOutfitIndex = m_lockedOufits[random];
					UtilityLib.SafeSetActive(m_prizeResultNextBtn, false);
					UtilityLib.SafeSetActive(m_cgButtonTrans, true);

					// The CG button pulses between its current scale and 1.1 times that scale over
					// 1 second.
					AnimationLib.PingPongLocalScaleGameObject(m_cgButtonTrans.gameObject, m_cgButtonTrans.localScale, m_cgButtonTrans.localScale*1.1f, 1f, false);
					SoundManager.Instance.PlaySFX(SoundManager.SfxID.Sparkle);
					m_prizeResultBotText.text = Translator.Translate(Translator.WordType.EXTRA309);
					WinterChristmasData.UnlockUglySweater(newOutfitIndex);
					WinterChristmasData.UnlockChristmasCG();
					if(!m_quickUnlock) WinterChristmasData.SetCookiesGiven(0);
				}

				UtilityLib.ChangeText(m_headerCountNumber, WinterChristmasData.UglySweaterUnlockedCount().ToString()+"/32");
				if(WinterChristmasData.UglySweaterUnlockedCount() == 32 && m_headerCountColor != null) m_headerCountColor.vectorGraphics = m_headerCountAlt;

				PrefabID prefabId = WinterChristmasData.GetUglySweaterPrefabID(newOutfitIndex);
				// The outfit index is also passed to GetCharacterFromIndex, to take the first
				// headgear asset of that character's current costume.
				SVGAssetID headgearId = CharacterManager.Instance.GetCharacterFromIndex(newOutfitIndex).CurrentHeadgear.CostumeData.HeadGearAssetIDArray[0];

				m_charObj = ResourceLoader.GetResource(prefabId, false);

				Transform equipNowBtnTrans = m_prizeResultRoot.FindChild("equipNow button");
				// Equip plays a confirm sound and fades to black. Then it hides this scene's root,
				// opens the closet on the new outfit and fades back.
				UIButton equipNowBtn = UILib.AddDefaultButton(equipNowBtnTrans, delegate {
					if(SoundManager.Instance != null) SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
					GameParam.WillCloseMenu = true;
					TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, delegate {				
						this.Root.SetActive(false);
							if(newOutfitIndex != -1) WinterChristmasData.OnGoToClosetUglySweater(newOutfitIndex);
						TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
					});
				},true);
		
				// When IsSenpaiSeen is false for the new index, the equip button is hidden and
				// Next and the CG button are centered; the head is also drawn black further below.
				if(!DataManager.Instance.IsSenpaiSeen(newOutfitIndex))
				{
					UtilityLib.SafeSetActive(equipNowBtnTrans.gameObject, false);
					m_prizeResultNextBtn.localPosition = new Vector3(0f, m_prizeResultNextBtn.localPosition.y, m_prizeResultNextBtn.localPosition.z);
					m_cgButtonTrans.localPosition= new Vector3(0f, m_cgButtonTrans.localPosition.y, m_cgButtonTrans.localPosition.z);
				}

				equipNowBtn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));
				Transform equipNowText = m_prizeResultRoot.FindChild("equipNow button/text");
				equipNowBtn.HoverOffDeleg = delegate {
					equipNowText.localPosition = new Vector3(19f, 10f, 0f);
				};
				equipNowBtn.HoverOverDeleg = delegate {
					equipNowText.localPosition = new Vector3(19f, 5f, 0f);
				};

				// The new prefab gets the same layer and sorting setup as in _InitializeScene but
				// sits 80 units lower. Its animator is frozen at the start of the idle clip.
				if(m_charObj != null)
				{			
					GameObject charRoot = new GameObject("charroot");
					charRoot.transform.parent = parent;
					charRoot.transform.localPosition = new Vector3(0f, -80f, 0f);
					charRoot.transform.localScale = Vector3.one;

					m_charObj.transform.parent = charRoot.transform;
					m_charObj.transform.localPosition = Vector3.zero;
					charRoot.transform.localScale = Vector3.one * 0.5f;

					SVGRenderer[] svgRendList = m_charObj.GetComponentsInChildren<SVGRenderer>();
					if(svgRendList != null)
					{
						int newLayer = LayerMask.NameToLayer("UI");
						for(int k = 0;k<svgRendList.Length;k++)
						{
							if(svgRendList[k] != null)
							{
								svgRendList[k].sortingOrder += 1000;
								svgRendList[k].gameObject.layer = newLayer;
							}
						}
					}

					GameScenePrefabAdjustments.AdjustCharFaceByCostumeEquipped(m_charObj, newOutfitIndex);
					if(DataManager.Instance.IsSenpaiSeen(newOutfitIndex))
					{
						m_charObj.transform.FindChild("torso/head").GetComponent<SVGRenderer>().color = Color.white;
						m_charObj.transform.FindChild("torso/head").GetComponent<SVGRenderer>().vectorGraphics = ResourceLoader.GetResource(headgearId);
					}
					else
					{
						m_charObj.transform.FindChild("torso/head").GetComponent<SVGRenderer>().color = Color.black;
						m_charObj.transform.FindChild("torso/head").GetComponent<SVGRenderer>().vectorGraphics = ResourceLoader.GetResource(headgearId);
					}
					Animator animator = m_charObj.GetComponent<Animator>();
					if(animator != null)
					{
						animator.Play(CharacterManager.m_characterIdleAnimation[newOutfitIndex]);
						animator.speed = 0;
					}

				}

				// Example: with 12 outfits unlocked at scene start, countNext is 13, which is
				// above 10, so the counter is set to 2. Values above 26 give 4, and 5 or fewer
				// give 0.
				int countNext = m_outfitsUnlocked+1;
				if(countNext > 26) WinterChristmasData.SetPrizeGuaranteeCounter(4);
				else if(countNext > 19) WinterChristmasData.SetPrizeGuaranteeCounter(3);
				else if(countNext > 10) WinterChristmasData.SetPrizeGuaranteeCounter(2);
				else if(countNext > 5) WinterChristmasData.SetPrizeGuaranteeCounter(1);
				else WinterChristmasData.SetPrizeGuaranteeCounter(0);
			}
			else
			{
				// Range(0, 5) returns 0 to 4, so gems are chosen one time in five.
				if(UnityEngine.Random.Range(0, 5) == 0) // Gems
				{
					UtilityLib.SafeSetActive(m_gemSet, true);
					// The label counts from the clamped balance to the balance plus 5, also
					// clamped. For example, 40 gems count up to 45 while IncreaseGems adds the 5.
					int gemBal = Mathf.Clamp((int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems), 0, GameParam.MAX_GEMS);
					int gemFinal = Mathf.Clamp((SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems) + 5, 0, GameParam.MAX_GEMS);
					AnimationLib.CountAnimation(m_gemText, gemBal, gemFinal, 0.5f);
					DataManager.Instance.IncreaseGems(5);

					m_prizeResultRibbonText.text = Translator.Translate(Translator.WordType.EXTRA282).Replace("(number)", "5");
				}
				else
				{
					UtilityLib.SafeSetActive(m_coinSet, true);
					int coinBal = Mathf.Clamp((int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins), 0, GameParam.MAX_COINS);
					// Same as the gem branch with 200 coins; for example, 1000 coins count up to
					// 1200.
					int coinFinal = Mathf.Clamp((SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins) + 200, 0, GameParam.MAX_COINS);
					AnimationLib.CountAnimation(m_coinText, coinBal, coinFinal, 0.5f);
					DataManager.Instance.IncreaseCoins(200);

					m_prizeResultRibbonText.text = Translator.Translate(Translator.WordType.EXTRA310).Replace("(number)", "200");
				}

				// A currency prize always resets the cookie count, hides the star root and the
				// equip button, and centers Next.
				WinterChristmasData.SetCookiesGiven(0);
				m_prizeResultBotText.text = Translator.Translate(Translator.WordType.EXTRA309);
				UtilityLib.SafeSetActive(m_prizeResultRoot.transform.FindChild("star root").gameObject, false);
				UtilityLib.SafeSetActive(m_prizeResultRoot.FindChild("equipNow button").gameObject, false);
				Transform nextBtnTrans = m_prizeResultRoot.FindChild("next button");
				nextBtnTrans.localPosition = new Vector3(0f, nextBtnTrans.localPosition.y, nextBtnTrans.localPosition.z);

				// The prize guarantee counter is lowered by one for each currency prize; for
				// example, 2 becomes 1.
				int countNext = WinterChristmasData.GetPrizeGuaranteeCounter();
				
				WinterChristmasData.SetPrizeGuaranteeCounter(countNext-1);
			}
		}

		/// <summary>
		/// Marks the CG as played, so _UnpauseScene leaves the scene when it resumes, and then
		/// launches the CG.
		/// </summary>
		private void _OnCGButtonPress()
		{
			m_playedCG = true;
			WinterChristmasData.LaunchChristmasCG();
		}
	}
