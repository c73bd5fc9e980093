/*
 * Runs the cafe scene's area buttons, tap positions, theme changes, video-ad reward, tap-for-coins
 * reaction and wifi indicator, and holds a nested popup scene for choosing which coffee fills an
 * equip slot. The area-button methods share one layout: expansion k owns small and split buttons
 * at 2k and 2k+1 and one large button at k. The coin-tap handler keeps a streak across calls in
 * m_currentCoinTapIndex and m_currentCoinTapCount, and uses m_coinTapTimer as a cooldown.
 * EquipCoffeeScene is set up by _InitializeScene, redrawn by _UpdateScreen after each arrow press
 * or swipe, and left through the equip or cancel button.
 */
using PRIRORA.Ads;
using PRIRORA.UI;
using System;
using UnityEngine;

public partial class GameScene : Scene
{
	public enum SceneState
	{
		LOADING_RESOURCES,
		INITIALIZING,
		PREGAME,
		RUNNING,
		ENDING,
		END,
		NONE
	}

	public void RefreshAreas()
	{
		this._UpdateCharactersAndItems(false);
	}

	/// <summary>
	/// Only the split buttons change here; small and large buttons keep their current state. The
	/// array is checked for null, but each element is used as is.
	/// </summary>
	public void DisableAllSplitButtons()
	{
		if (this.m_splitAreaButtons != null)
		{
			foreach (UIButton current in this.m_splitAreaButtons)
			{
				current.IsEnabled = false;
			}
		}
	}

	/// <summary>
	/// Small buttons and large-plus-split buttons are always set to opposite states. Example:
	/// expansionIndex 1 touches small and split buttons 2 and 3 and large button 1; switchToSmall
	/// true enables the two small buttons and disables the other three.
	/// </summary>
	public void SmallOrLargeAreaButtonsIndex(bool switchToSmall, int expansionIndex)
	{
		int index = expansionIndex * 2;
		this.m_smallAreaButtons[index].IsEnabled = switchToSmall;
		this.m_smallAreaButtons[index + 1].IsEnabled = switchToSmall;
		this.m_largeAreaButtons[expansionIndex].IsEnabled = !switchToSmall;
		this.m_splitAreaButtons[index].IsEnabled = !switchToSmall;
		this.m_splitAreaButtons[index + 1].IsEnabled = !switchToSmall;
	}

	/// <summary>
	/// Same result as SmallOrLargeAreaButtonsIndex with expansion index 0.
	/// </summary>
	public void SmallOrLargeAreaButtonsLeft(bool switchToSmall)
	{
		this.m_smallAreaButtons[0].IsEnabled = switchToSmall;
		this.m_smallAreaButtons[1].IsEnabled = switchToSmall;
		this.m_largeAreaButtons[0].IsEnabled = !switchToSmall;
		this.m_splitAreaButtons[0].IsEnabled = !switchToSmall;
		this.m_splitAreaButtons[1].IsEnabled = !switchToSmall;
	}

	/// <summary>
	/// Same result as SmallOrLargeAreaButtonsIndex with expansion index 1.
	/// </summary>
	public void SmallOrLargeAreaButtonsRight(bool switchToSmall)
	{
		this.m_smallAreaButtons[2].IsEnabled = switchToSmall;
		this.m_smallAreaButtons[3].IsEnabled = switchToSmall;
		this.m_largeAreaButtons[1].IsEnabled = !switchToSmall;
		this.m_splitAreaButtons[2].IsEnabled = !switchToSmall;
		this.m_splitAreaButtons[3].IsEnabled = !switchToSmall;
	}

	/// <summary>
	/// Both small buttons are always disabled, whatever split is. split true shows the pair of
	/// split buttons and hides the large one, and false does the reverse. Example: expansionIndex 2
	/// uses small and split buttons 4 and 5 and large button 2.
	/// </summary>
	public void SplitLargeAreaButtonsIndex(bool split, int expansionIndex)
	{
		int index = expansionIndex * 2;
		this.m_smallAreaButtons[index].IsEnabled = false;
		this.m_smallAreaButtons[index + 1].IsEnabled = false;
		this.m_largeAreaButtons[expansionIndex].IsEnabled = !split;
		this.m_splitAreaButtons[index].IsEnabled = split;
		this.m_splitAreaButtons[index + 1].IsEnabled = split;
	}

	/// <summary>
	/// Same result as SplitLargeAreaButtonsIndex with expansion index 0.
	/// </summary>
	public void SplitLargeAreaButtonsLeft(bool split)
	{
		this.m_smallAreaButtons[0].IsEnabled = false;
		this.m_smallAreaButtons[1].IsEnabled = false;
		this.m_largeAreaButtons[0].IsEnabled = !split;
		this.m_splitAreaButtons[0].IsEnabled = split;
		this.m_splitAreaButtons[1].IsEnabled = split;
	}

	/// <summary>
	/// Same result as SplitLargeAreaButtonsIndex with expansion index 1.
	/// </summary>
	public void SplitLargeAreaButtonsRight(bool split)
	{
		this.m_smallAreaButtons[2].IsEnabled = false;
		this.m_smallAreaButtons[3].IsEnabled = false;
		this.m_largeAreaButtons[1].IsEnabled = !split;
		this.m_splitAreaButtons[2].IsEnabled = split;
		this.m_splitAreaButtons[3].IsEnabled = split;
	}

	/// <summary>
	/// Moves tap targets onto the characters' torsos. In Unity, setting transform.parent keeps the
	/// world position. So parenting under "torso", zeroing local position and rotation, then
	/// re-parenting leaves each button at the torso's world pose under its own parent.
	/// </summary>
	private void _CorrectTapPositions()
	{
		if (this.m_areaButtons != null && this.m_senpaiObjects != null && this.m_areaTransforms != null)
		{
			// The first ten areas pair button i with character i and area transform i, so all
			// three arrays need at least ten entries.
			for (int i = 0; i < 10; i++)
			{
				if (this.m_areaButtons[i] != null && this.m_senpaiObjects[i] != null && this.m_areaTransforms[i] != null)
				{
					this.m_areaButtons[i].transform.parent = this.m_senpaiObjects[i].transform.FindChild("torso");
					this.m_areaButtons[i].transform.localPosition = Vector3.zero;
					this.m_areaButtons[i].transform.localRotation = Quaternion.Euler(Vector3.zero);
					this.m_areaButtons[i].transform.parent = this.m_areaTransforms[i];
				}
			}
		}
		// Split buttons map to characters out of order: 0→10, 1→12, 2→11, 3→13, 4→19, 5→20. Each
		// ends under the parent saved here, so its place in the hierarchy is unchanged and only
		// its world position and rotation follow the torso.
		Transform parent = null;
		if (this.m_splitAreaButtons[0] != null && this.m_senpaiObjects[10] != null && this.m_areaCharacterSpots[10] != null)
		{
			parent = this.m_splitAreaButtons[0].transform.parent;
			this.m_splitAreaButtons[0].transform.parent = this.m_senpaiObjects[10].transform.FindChild("torso");
			this.m_splitAreaButtons[0].transform.localPosition = Vector3.zero;
			this.m_splitAreaButtons[0].transform.localRotation = Quaternion.Euler(Vector3.zero);
			this.m_splitAreaButtons[0].transform.parent = this.m_areaCharacterSpots[10].parent;
			this.m_splitAreaButtons[0].transform.parent = parent;
		}
		if (this.m_splitAreaButtons[1] != null && this.m_senpaiObjects[12] != null && this.m_areaCharacterSpots[12] != null)
		{
			parent = this.m_splitAreaButtons[1].transform.parent;
			this.m_splitAreaButtons[1].transform.parent = this.m_senpaiObjects[12].transform.FindChild("torso");
			this.m_splitAreaButtons[1].transform.localPosition = Vector3.zero;
			this.m_splitAreaButtons[1].transform.localRotation = Quaternion.Euler(Vector3.zero);
			this.m_splitAreaButtons[1].transform.parent = this.m_areaCharacterSpots[12].parent;
			this.m_splitAreaButtons[1].transform.parent = parent;
		}
		if (this.m_splitAreaButtons[2] != null && this.m_senpaiObjects[11] != null && this.m_areaCharacterSpots[11] != null)
		{
			parent = this.m_splitAreaButtons[2].transform.parent;
			this.m_splitAreaButtons[2].transform.parent = this.m_senpaiObjects[11].transform.FindChild("torso");
			this.m_splitAreaButtons[2].transform.localPosition = Vector3.zero;
			this.m_splitAreaButtons[2].transform.localRotation = Quaternion.Euler(Vector3.zero);
			this.m_splitAreaButtons[2].transform.parent = this.m_areaCharacterSpots[11].parent;
			this.m_splitAreaButtons[2].transform.parent = parent;
		}
		if (this.m_splitAreaButtons[3] != null && this.m_senpaiObjects[13] != null && this.m_areaCharacterSpots[13] != null)
		{
			parent = this.m_splitAreaButtons[3].transform.parent;
			this.m_splitAreaButtons[3].transform.parent = this.m_senpaiObjects[13].transform.FindChild("torso");
			this.m_splitAreaButtons[3].transform.localPosition = Vector3.zero;
			this.m_splitAreaButtons[3].transform.localRotation = Quaternion.Euler(Vector3.zero);
			this.m_splitAreaButtons[3].transform.parent = this.m_areaCharacterSpots[13].parent;
			this.m_splitAreaButtons[3].transform.parent = parent;
		}
		if (this.m_splitAreaButtons[4] != null && this.m_senpaiObjects[19] != null && this.m_areaCharacterSpots[19] != null)
		{
			parent = this.m_splitAreaButtons[4].transform.parent;
			this.m_splitAreaButtons[4].transform.parent = this.m_senpaiObjects[19].transform.FindChild("torso");
			this.m_splitAreaButtons[4].transform.localPosition = Vector3.zero;
			this.m_splitAreaButtons[4].transform.localRotation = Quaternion.Euler(Vector3.zero);
			this.m_splitAreaButtons[4].transform.parent = this.m_areaCharacterSpots[19].parent;
			this.m_splitAreaButtons[4].transform.parent = parent;
		}
		if (this.m_splitAreaButtons[5] != null && this.m_senpaiObjects[20] != null && this.m_areaCharacterSpots[20] != null)
		{
			parent = this.m_splitAreaButtons[5].transform.parent;
			this.m_splitAreaButtons[5].transform.parent = this.m_senpaiObjects[20].transform.FindChild("torso");
			this.m_splitAreaButtons[5].transform.localPosition = Vector3.zero;
			this.m_splitAreaButtons[5].transform.localRotation = Quaternion.Euler(Vector3.zero);
			this.m_splitAreaButtons[5].transform.parent = this.m_areaCharacterSpots[20].parent;
			this.m_splitAreaButtons[5].transform.parent = parent;
		}
	}

	/// <summary>
	/// m_tutorialObj first holds the loaded prefab asset and is then overwritten with its instance.
	/// The instance is placed under m_root, with its scale reset to one after re-parenting.
	/// </summary>
	private void _CreateTutorialPrefab()
	{
		this.m_tutorialObj = Resources.Load<GameObject>("Prefabs/Main Tutorial Root");
		this.m_tutorialObj = (UnityEngine.Object.Instantiate(this.m_tutorialObj) as GameObject);
		this.m_tutorialObj.transform.parent = this.m_root.transform;
		this.m_tutorialObj.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Runs when the scene regains focus. A finished video ad grants 300 coins once, because
	/// ResetVideoAdStatus clears the flag before the next focus.
	/// </summary>
	public void OnFocusScene()
	{
		if (SoundManager.Instance != null)
		{
			SoundManager.Instance.GameAudioListener.enabled = true;
		}
		if (AdManager.Instance.FinishedVideoAd)
		{
			SoundManager.Instance.PlaySFX(SoundManager.SfxID.Buy);
			AdManager.Instance.ResetVideoAdStatus();
			GameManager.Instance.GetCafe.AddCoins(300);
			GameParam.HasWatchedVideo = true;
			GameParam.WillReset = true;
			// Refreshes the on-screen counts so the 300 added coins show at once.
			this._UpdateCounts(false);
		}
	}

	/// <summary>
	/// Themes outside 0–29 are ignored entirely: nothing changes and CafeTheme keeps its old value.
	/// </summary>
	public void ResetTheme(int themeIndex)
	{
		if (themeIndex >= 0 && themeIndex <= 29)
		{
			if (this.m_particlePetalRoot != null)
			{
				// Petal particles run only for themes 9, 10, 23 and 29. The material below is
				// chosen separately from this on/off state.
				this.m_particlePetalRoot.SetActive(themeIndex == 9 || themeIndex == 10 || themeIndex == 23 || themeIndex == 29);
				if (themeIndex == 23)
				{
					this.m_particlePetalRoot.particleSystem.renderer.material = (Resources.Load("Source/UI/General/Snow") as Material);
				}
				else if (themeIndex == 28)
				{
					this.m_particlePetalRoot.particleSystem.renderer.material = (Resources.Load("Source/UI/General/RosePetal") as Material);
				}
				else
				{
					this.m_particlePetalRoot.particleSystem.renderer.material = (Resources.Load("Source/UI/General/Petal") as Material);
				}
			}
			if (this.m_coinHeartRoot != null)
			{
				// Takes the heart/coin indicator back from whichever character
				// _OnSenpaiPressForCoins last parented it to.
				this.m_coinHeartRoot.transform.parent = this.m_root.transform;
			}
			// CafeTheme is stored before _ResetTheme runs.
			GameManager.Instance.GetCafe.CafeTheme = themeIndex;
			this._ResetTheme();
		}
	}

	/// <summary>
	/// Tapping a character builds a heart streak and pays out on every tenth tap. The first tap on
	/// a new character sets the count to 1. Taps two to nine raise it to 9. The tenth tap resets it
	/// to 0 and may grant a reward. Taps during the m_coinTapTimer cooldown, or with an index
	/// outside 0..MAN_NUMBER-1, are ignored.
	/// </summary>
	private void _OnSenpaiPressForCoins(int charIndex, Transform heartParent = null)
	{
		if (charIndex >= 0 && charIndex < DataManager.MAN_NUMBER)
		{
			if (this.m_coinTapTimer <= 0f)
			{
				SoundManager.SfxID sfxID = SoundManager.SfxID.Swipe;
				// coinTotal is a per-character running total kept in the database. It rises by 10
				// on each reward tap that pays.
				int coinTotal = DatabaseManager.Instance.GetCharCoin(charIndex);
				if (charIndex == this.m_currentCoinTapIndex)
				{
					if (this.m_currentCoinTapCount < 9)
					{
						this.m_currentCoinTapCount++;
						UtilityLib.SafeSetActive(this.m_heartInside, true);
						UtilityLib.SafeSetActive(this.m_coinInside, false);
						UtilityLib.SafeSetActive(this.m_gemInside, false);
						UtilityLib.SafeSetActive(this.m_annoyInside, false);
						if (this.m_heartInsideRend != null)
						{
							if (this.m_heartFade != null)
							{
								this.m_heartFade.Delete();
							}
							// The old fade is deleted before a new one starts, so only the latest
							// fade chain runs. When its fade-out ends, the streak count drops to
							// 0. A streak is therefore lost if the heart finishes fading before
							// the next tap.
							this.m_heartFade = AnimationLib.LerpAlphaColorChange(this.m_heartInsideRend, 1f, 1f, 1f, false);
							this.m_heartFade.onEnd = delegate()
							{
								this.m_heartFade = AnimationLib.LerpAlphaColorChange(this.m_heartInsideRend, 1f, 0f, 1f, false);
								this.m_heartFade.onEnd = delegate()
								{
									this.m_currentCoinTapCount = 0;
								};
							};
						}
					}
					else
					{
						InteractionHUD.AddBlushForCoin(this.m_charTransformsIndexed[charIndex].gameObject, charIndex, "blush" + charIndex.ToString());
						this.m_currentCoinTapCount = 0;
						// Example: a total of 0 pays 10 coins and becomes 10. Totals 0 to 90 give
						// ten coin awards. At 100 the reward is one gem and the total becomes 110.
						// From then on this character gives no reward.
						if (coinTotal < 110)
						{
							Transform toUse = null;
							if (coinTotal < 100)
							{
								sfxID = SoundManager.SfxID.TGCoinAward;
								DataManager.Instance.IncreaseCoins(10);
								UtilityLib.SafeSetActive(this.m_coinInside, true);
								toUse = this.m_coinInside;
							}
							else
							{
								sfxID = SoundManager.SfxID.TGGemAward;
								DataManager.Instance.IncreaseGems(1);
								UtilityLib.SafeSetActive(this.m_gemInside, true);
								toUse = this.m_gemInside;
							}
							this._UpdateCounts(false);
							coinTotal += 10;
							DatabaseManager.Instance.SetCharCoin(charIndex, coinTotal);
							UtilityLib.SafeSetActive(this.m_heartInside, false);
							UtilityLib.SafeSetActive(this.m_annoyInside, false);
							// rend and toUse are captured by the callbacks below. Each tap's
							// animation therefore works on the icon chosen for that tap.
							SVGImporter.SVGRenderer rend = toUse.GetComponent<SVGImporter.SVGRenderer>();
							if (rend != null)
							{
								PRIRORA.Animation.AnimationBehavior iconFade = AnimationLib.LerpAlphaColorChange(rend, 1f, 1f, 0.5f, false);
								iconFade.onEnd = delegate()
								{
									AnimationLib.LerpAlphaColorChange(rend, 1f, 0f, 0.5f, false);
								};
							}
							// The icon rises 60 units in local y. The end callback moves it back
							// to zero and hides it, ready for the next award.
							Vector3 localPosition = toUse.localPosition;
							localPosition.y += 60f;
							PRIRORA.Animation.AnimationBehavior iconRise = AnimationLib.LerpLocalPosGameObject(toUse.gameObject, localPosition, 1f);
							iconRise.onEnd = delegate()
							{
								toUse.localPosition = Vector3.zero;
								UtilityLib.SafeSetActive(toUse, false);
							};
						}
						else
						{
							sfxID = SoundManager.SfxID.TGNoAward;
							UtilityLib.SafeSetActive(this.m_heartInside, false);
							UtilityLib.SafeSetActive(this.m_coinInside, false);
							UtilityLib.SafeSetActive(this.m_gemInside, false);
							UtilityLib.SafeSetActive(this.m_annoyInside, false);
						}
					}
				}
				else
				{
					// Switching characters restarts the streak at 1. Unlike the same-character
					// branch, this fade chain does not reset the count when it ends.
					this.m_currentCoinTapIndex = charIndex;
					this.m_currentCoinTapCount = 1;
					UtilityLib.SafeSetActive(this.m_heartInside, true);
					UtilityLib.SafeSetActive(this.m_coinInside, false);
					UtilityLib.SafeSetActive(this.m_gemInside, false);
					UtilityLib.SafeSetActive(this.m_annoyInside, false);
					if (this.m_heartInsideRend != null)
					{
						if (this.m_heartFade != null)
						{
							this.m_heartFade.Delete();
						}
						this.m_heartFade = AnimationLib.LerpAlphaColorChange(this.m_heartInsideRend, 1f, 1f, 1f, false);
						this.m_heartFade.onEnd = delegate()
						{
							this.m_heartFade = AnimationLib.LerpAlphaColorChange(this.m_heartInsideRend, 1f, 0f, 1f, false);
						};
					}
				}
				// The indicator is placed 120 units above the head using the head's rotation, then
				// re-parented to the character with its world position kept. Its world rotation is
				// zeroed, so it stays upright even when the head is tilted.
				Transform headTrans = this.m_charTransformsIndexed[charIndex].FindChild("torso/head");
				if (this.m_coinHeartRoot != null)
				{
					UtilityLib.SafeSetActive(this.m_coinHeartRoot, true);
					this.m_coinHeartRoot.transform.parent = headTrans;
					this.m_coinHeartRoot.transform.localRotation = Quaternion.Euler(Vector3.zero);
					this.m_coinHeartRoot.transform.localPosition = Vector3.up * 120f;
					this.m_coinHeartRoot.transform.parent = this.m_charTransformsIndexed[charIndex];
					this.m_coinHeartRoot.transform.rotation = Quaternion.Euler(Vector3.zero);
					// Scale grows by 0.2 per tap, times 3. Example: count 3 starts at 3 × 1.4 =
					// 4.2 and grows to 3 × 1.6 = 4.8. After a reward (count 0) it starts at 2.4
					// and grows to 3.
					this.m_coinHeartRoot.transform.localScale = Vector3.one * (1f + (float)(this.m_currentCoinTapCount - 1) * 0.2f) * 3f;
					if (this.m_heartShrink != null)
					{
						this.m_heartShrink.Delete();
					}
					if (this.m_heartGrow != null)
					{
						this.m_heartGrow.Delete();
					}
					this.m_heartGrow = AnimationLib.LerpLocalScaleGameObject(this.m_coinHeartRoot.gameObject, Vector3.one * (1f + (float)this.m_currentCoinTapCount * 0.2f) * 3f, 0.2f);
					// The shrink target reads m_currentCoinTapCount when the grow animation ends,
					// not when the tap happened. A later tap or reset changes where it shrinks to.
					this.m_heartGrow.onEnd = delegate()
					{
						if (this.m_heartShrink != null)
						{
							this.m_heartShrink.Delete();
						}
						this.m_heartShrink = AnimationLib.LerpLocalScaleGameObject(this.m_coinHeartRoot.gameObject, Vector3.one * (1f + (float)(this.m_currentCoinTapCount - 1) * 0.2f) * 3f, 1.8f);
					};
				}
				// Restarts the cooldown. sfxID stays Swipe unless a reward branch changed it.
				this.m_coinTapTimer = this.m_coinTapDuration;
				SoundManager.Instance.PlaySFX(sfxID);
			}
		}
	}

	/// <summary>
	/// Shows the wifi object only after daily rewards are completed. The "wifiOn" animation plays
	/// only when the internet is available. This method never hides the object.
	/// </summary>
	public void SetWifiObjectEnable()
	{
		if (this.m_wifiObject != null && DataManager.Instance != null && DataManager.Instance.HasCompletedDailyRewards)
		{
			this.m_wifiObject.SetActive(true);
			if (GameParam.IsInternetAvailable)
			{
				Animator wifiAnimator = this.m_wifiObject.GetComponent<Animator>();
				if (wifiAnimator != null)
				{
					wifiAnimator.Play("wifiOn");
				}
			}
		}
	}

	/// <summary>
	/// Popup that cycles through the cafe's coffees and equips the chosen one into slot
	/// m_equipIndex. If the player has none of that coffee, it sends them to the shop instead.
	/// </summary>
	private class EquipCoffeeScene : Scene
	{
		private Transform m_root;

		/// <summary>
		/// Coffee currently in the slot being edited, or CoffeeList[0] when the slot is empty.
		/// </summary>
		private Coffee m_toChange;

		/// <summary>
		/// Coffee currently displayed, always CoffeeList[m_currIndex] after _UpdateScreen.
		/// </summary>
		private Coffee m_showing;

		private TMPro.TextMeshPro m_labelMesh;

		private TMPro.TextMeshPro m_titleMesh;

		/// <summary>
		/// Index into CoffeeList. It wraps within 0–6, so the list must hold at least seven
		/// coffees.
		/// </summary>
		private int m_currIndex;

		private SpriteRenderer m_rend;

		private TMPro.TextMeshPro m_countMesh;

		private PRIRORA.UI.UIButton m_equipButton;

		private int m_equipIndex;

		private Transform m_volumeTrans;

		/// <summary>
		/// Set by _UpdateScreen: coffee 0 is always equippable, and any other coffee only while its
		/// Count is above zero.
		/// </summary>
		private bool m_canEquip;

		/// <summary>
		/// Both equip text meshes always hold the same text. _OnEquipButtonPress reads
		/// m_equipMesh1's text to tell re-equipping from replacing.
		/// </summary>
		private TMPro.TextMeshPro m_equipMesh1;

		private TMPro.TextMeshPro m_equipMesh2;

		private TMPro.TextMeshPro m_cancelBtn;

		private TMPro.TextMeshPro m_cancelBtn2;

		/// <summary>
		/// Screen x where the current swipe began. 0 means no swipe is being tracked.
		/// </summary>
		private float m_startSwipePos;

		/// <summary>
		/// Expects exactly two parameters: the popup root Transform and the int slot index. Any
		/// other count returns early with m_root still null, so _HasInitializeScene reports false.
		/// The analytics screen log still fires in that case.
		/// </summary>
		protected override void _InitializeScene(params object[] param)
		{
			if (GoogleAnalyticsV3.instance != null)
			{
				GoogleAnalyticsV3.instance.LogScreen("Cafe Screen");
			}
			if (param == null || param.Length != 2)
			{
				return;
			}
			GameParam.WillCloseMenu = true;
			this.m_root = (Transform)param[0];
			this.m_equipIndex = (int)param[1];
			this.m_toChange = DataManager.Instance.GetEquippedCoffeeIndex()[this.m_equipIndex];
			if (this.m_toChange == null)
			{
				this.m_toChange = GameManager.Instance.GetCafe.CoffeeList[0];
			}
			this.m_currIndex = this.m_toChange.CoffeeIndex;
			this.m_root.gameObject.SetActive(true);
			// Stretches the background to the full screen size.
			UtilityLib.SetLossyScale(this.m_root.FindChild("bg"), new Vector3((float)Screen.width, (float)Screen.height, 1f));
			Transform titleTrans = this.m_root.FindChild("popup/text");
			if (titleTrans != null)
			{
				this.m_titleMesh = titleTrans.GetComponent<TMPro.TextMeshPro>();
				UtilityLib.ChangeText(this.m_titleMesh, Translator.Translate(Translator.WordType.EQUIP1));
			}
			Transform labelTrans = this.m_root.FindChild("popup/label");
			if (labelTrans != null)
			{
				this.m_labelMesh = labelTrans.GetComponent<TMPro.TextMeshPro>();
			}
			Transform countTrans = this.m_root.FindChild("popup/count");
			if (countTrans != null)
			{
				this.m_countMesh = countTrans.GetComponent<TMPro.TextMeshPro>();
			}
			this.m_volumeTrans = this.m_root.FindChild("loading/loading bar");
			Transform spriteObjTrans = this.m_root.FindChild("spriteObj");
			if (spriteObjTrans != null)
			{
				this.m_rend = spriteObjTrans.GetComponent<SpriteRenderer>();
			}
			Transform leftArrowTrans = this.m_root.FindChild("left arrow");
			if (leftArrowTrans != null)
			{
				PRIRORA.UI.UIButton leftArrowButton = UILib.AddDefaultButton(leftArrowTrans, new PRIRORA.UI.UIButton.ButtonDelegate(this._OnPrevButtonPress), true);
				leftArrowButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress), null);
			}
			Transform rightArrowTrans = this.m_root.FindChild("right arrow");
			if (rightArrowTrans != null)
			{
				PRIRORA.UI.UIButton rightArrowButton = UILib.AddDefaultButton(rightArrowTrans, new PRIRORA.UI.UIButton.ButtonDelegate(this._OnNextButtonPress), true);
				rightArrowButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress), null);
			}
			Transform cancelButtonTrans = this.m_root.FindChild("cancel button");
			if (cancelButtonTrans != null)
			{
				// Cancel shares OnDeviceBackButtonPress, so it closes exactly like the device back
				// button.
				PRIRORA.UI.UIButton cancelButton = UILib.AddDefaultButton(cancelButtonTrans, new PRIRORA.UI.UIButton.ButtonDelegate(this.OnDeviceBackButtonPress), true);
				cancelButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress), null);
				Transform cancelTextTrans = cancelButtonTrans.FindChild("text");
				this.m_cancelBtn = cancelTextTrans.GetComponent<TMPro.TextMeshPro>();
				UtilityLib.ChangeText(this.m_cancelBtn, Translator.Translate(Translator.WordType.CANCEL));
				Transform cancelInnerTextTrans = cancelButtonTrans.FindChild("text/text");
				this.m_cancelBtn2 = cancelInnerTextTrans.GetComponent<TMPro.TextMeshPro>();
				UtilityLib.ChangeText(this.m_cancelBtn2, Translator.Translate(Translator.WordType.CANCEL));
				MeshRenderer cancelTextRenderer = cancelTextTrans.GetComponent<MeshRenderer>();
				// While the button is held, the outer text drops and its renderer hides, leaving
				// the inner copy visible. Hovering off restores both.
				cancelButton.HoverOffDeleg = delegate
				{
					cancelTextTrans.localPosition = new Vector3(0f, 5f, 0f);
					cancelTextRenderer.enabled = true;
				};
				cancelButton.HoverOverDeleg = delegate
				{
					cancelTextTrans.localPosition = new Vector3(0f, -3.48f, 0f);
					cancelTextRenderer.enabled = false;
				};
			}
			Transform equipButtonTrans = this.m_root.FindChild("equip button");
			if (equipButtonTrans != null)
			{
				this.m_equipButton = UILib.AddDefaultButton(equipButtonTrans, new PRIRORA.UI.UIButton.ButtonDelegate(this._OnEquipButtonPress), true);
				this.m_equipButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress), null);
				Transform equipTextTrans = equipButtonTrans.FindChild("text");
				MeshRenderer equipTextRenderer = equipTextTrans.GetComponent<MeshRenderer>();
				this.m_equipMesh1 = equipTextTrans.GetComponent<TMPro.TextMeshPro>();
				this.m_equipMesh2 = equipTextTrans.GetChild(0).GetComponent<TMPro.TextMeshPro>();
				this.m_equipButton.HoverOffDeleg = delegate
				{
					equipTextTrans.localPosition = new Vector3(0f, 5f, 0f);
					equipTextRenderer.enabled = true;
				};
				this.m_equipButton.HoverOverDeleg = delegate
				{
					equipTextTrans.localPosition = new Vector3(0f, -3.48f, 0f);
					equipTextRenderer.enabled = false;
				};
			}
			// _UpdateScreen uses the sprite renderer, label, count, volume bar and equip meshes
			// without null checks. The prefab must contain all of them.
			this._UpdateScreen();
		}

		protected override void _UpdateScene(float dt)
		{
			this._DetectSwipes(dt);
		}

		/// <summary>
		/// Reacts only after a BLACK_FADE_IN transition, such as the one _OnEquipButtonPress starts
		/// before opening ShopScene. It re-enables the UI, redraws in case counts changed, then
		/// fades back out.
		/// </summary>
		protected override void _UnpauseScene()
		{
			if (TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN)
			{
				UIManager.IsActive = true;
				this.m_root.gameObject.SetActive(true);
				this._UpdateScreen();
				TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT, null);
			}
		}

		/// <summary>
		/// Clears the equip button's hover and pressed state before closing, so it does not look
		/// pressed the next time the popup opens.
		/// </summary>
		public override void OnDeviceBackButtonPress()
		{
			this.m_root.gameObject.SetActive(false);
			this.m_equipButton.NotifyButtonDownIsHovering(false);
			this.m_equipButton.SetUnpressedSprite(null);
			if (SceneManager.Instance != null)
			{
				SceneManager.Instance.ExitCurrentScene();
			}
		}

		protected override bool _HasInitializeScene()
		{
			return !(this.m_root == null);
		}

		/// <summary>
		/// Redraws the popup for m_currIndex and decides m_canEquip.
		/// </summary>
		private void _UpdateScreen()
		{
			this.m_showing = GameManager.Instance.GetCafe.CoffeeList[this.m_currIndex];
			this.m_rend.sprite = this.m_showing.GetSprite;
			if (this.m_showing.CoffeeIndex == 0)
			{
				this.m_countMesh.text = string.Empty;
				this.m_canEquip = true;
			}
			else
			{
				this.m_countMesh.text = "x " + this.m_showing.Count;
				if (this.m_showing.Count == 0)
				{
					this.m_canEquip = false;
				}
				else
				{
					this.m_canEquip = true;
				}
			}
			// Viewing the slot's own coffee shows the remaining-volume bar and the EQUIP2 wording.
			// Any other coffee hides the bar and uses EQUIP3 and EQUIP4. Either case shows EXTRA79
			// when the coffee cannot be equipped.
			if (this.m_showing.CoffeeIndex == this.m_toChange.CoffeeIndex)
			{
				this.m_labelMesh.text = Translator.Translate(Translator.WordType.EQUIP2) + " " + this.m_showing.CoffeeName + "?";
				this.m_volumeTrans.parent.gameObject.SetActive(true);
				// The bar covers the part not yet used. With 30 of 120 volume left, volumeLeftRatio is
				// 0.25 and the bar width is 500 × 0.75 = 375.
				float volumeLeftRatio = Mathf.Clamp(this.m_toChange.GetVolume(this.m_equipIndex) / this.m_toChange.FullVolume, 0f, 1f);
				this.m_volumeTrans.localScale = new Vector3(500f * (1f - volumeLeftRatio), 39.34f, 1f);
				if (this.m_canEquip)
				{
					this.m_equipMesh1.text = Translator.Translate(Translator.WordType.EQUIP2);
					this.m_equipMesh2.text = Translator.Translate(Translator.WordType.EQUIP2);
				}
				else
				{
					this.m_equipMesh1.text = Translator.Translate(Translator.WordType.EXTRA79);
					this.m_equipMesh2.text = Translator.Translate(Translator.WordType.EXTRA79);
				}
			}
			else
			{
				this.m_labelMesh.text = Translator.Translate(Translator.WordType.EQUIP3) + " " + this.m_showing.CoffeeName + "?";
				this.m_volumeTrans.parent.gameObject.SetActive(false);
				if (this.m_canEquip)
				{
					this.m_equipMesh1.text = Translator.Translate(Translator.WordType.EQUIP4);
					this.m_equipMesh2.text = Translator.Translate(Translator.WordType.EQUIP4);
				}
				else
				{
					this.m_equipMesh1.text = Translator.Translate(Translator.WordType.EXTRA79);
					this.m_equipMesh2.text = Translator.Translate(Translator.WordType.EXTRA79);
				}
			}
		}

		/// <summary>
		/// Only the first touch counts. A swipe fires once its horizontal travel exceeds a tenth of
		/// the screen width. Example: on a 1080-pixel-wide screen it needs more than 108 pixels.
		/// Right moves to the previous coffee and left to the next.
		/// </summary>
		private void _DetectSwipes(float dt)
		{
			if (TapHandler.TouchCount >= 1)
			{
				TapHandler.Touch touch = TapHandler.GetTouch(0);
				if (touch.phase == TouchPhase.Began)
				{
					this.m_startSwipePos = touch.position.x;
				}
				else if (touch.phase != TouchPhase.Canceled)
				{
					// A touch that begins exactly at x = 0 looks the same as no tracked swipe, so
					// it never fires.
					if (this.m_startSwipePos != 0f)
					{
						float swipeDelta = touch.position.x - this.m_startSwipePos;
						if (Mathf.Abs(swipeDelta) > (float)Screen.width * 0.1f)
						{
							if (swipeDelta > 0f)
							{
								this._OnPrevButtonPress();
							}
							else
							{
								this._OnNextButtonPress();
							}
							// Clearing the start means one gesture changes the coffee once, until
							// a new touch begins.
							this.m_startSwipePos = 0f;
						}
					}
				}
			}
		}

		/// <summary>
		/// Wraps from 6 back to 0.
		/// </summary>
		private void _OnNextButtonPress()
		{
			this.m_currIndex++;
			if (this.m_currIndex > 6)
			{
				this.m_currIndex = 0;
			}
			this._UpdateScreen();
		}

		/// <summary>
		/// Wraps from 0 up to 6.
		/// </summary>
		private void _OnPrevButtonPress()
		{
			this.m_currIndex--;
			if (this.m_currIndex < 0)
			{
				this.m_currIndex = 6;
			}
			this._UpdateScreen();
		}

		/// <summary>
		/// Without stock, it fades to black and opens ShopScene as a child. _UnpauseScene later
		/// restores the popup. With stock, it equips, spends one count, saves and closes.
		/// </summary>
		private void _OnEquipButtonPress()
		{
			if (!this.m_canEquip)
			{
				UIManager.IsActive = false;
				TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, delegate
				{
					this.m_root.gameObject.SetActive(false);
					if (SceneManager.Instance != null)
					{
						SceneManager.Instance.SetCurrentSceneChild<ShopScene>(new object[0]);
					}
				});
			}
			else
			{
				SoundManager.Instance.PlaySFX(SoundManager.SfxID.Coffee);
				this.m_equipButton.SetUnpressedSprite(null);
				if (GameManager.Instance != null)
				{
					// The EQUIP2 text means the player is re-equipping the slot's current coffee.
					// If that coffee's volume, floored, equals FullVolume, an error popup opens
					// and this returns. No count is spent, nothing is saved, and the equip popup
					// stays open.
					if (this.m_equipMesh1 != null && this.m_equipMesh1.text == Translator.Translate(Translator.WordType.EQUIP2))
					{
						Coffee[] coffeeSet = GameManager.Instance.GetCafe.CoffeeSet;
						if (coffeeSet != null && coffeeSet[this.m_equipIndex] != null && Mathf.FloorToInt(coffeeSet[this.m_equipIndex].GetVolume(this.m_equipIndex)) == coffeeSet[this.m_equipIndex].FullVolume)
						{
							if (SceneManager.Instance != null)
							{
								SceneManager.Instance.SetCurrentSceneChild<GenericScene>(new object[]
								{
									GenericScene.SetupType.GENERIC_ONE,
									Translator.Translate(Translator.WordType.ERROR),
									Translator.Translate(Translator.WordType.EQUIP5)
								});
							}
							return;
						}
					}
					// SetCoffee runs before SubCount, and the device save comes after both, so the
					// saved state includes the new slot and the reduced count.
					GameManager.Instance.GetCafe.SetCoffee(this.m_showing, this.m_equipIndex);
					this.m_showing.SubCount();
				}
				if (DataManager.Instance != null)
				{
					DataManager.Instance.SaveToDevice();
				}
				this.m_root.gameObject.SetActive(false);
				if (SceneManager.Instance != null)
				{
					SceneManager.Instance.ExitCurrentScene();
				}
			}
		}
	}
}
