/*
 * Shows the cafe themes as pages of four tiles and lets the player select, equip or buy a theme
 * with gems, behind a one-off 200-gem unlock of the whole screen. _InitializeScene loads the root
 * prefab, fills its text meshes, wires the buttons and wraps each tile in a ThemeUIObj, then draws
 * everything through _UpdateCounts(true) and _UpdateScreen. Arrow presses and horizontal swipes,
 * checked each frame in _UpdateScene, change m_currentPageIndex and redraw. A first tap selects a
 * tile and a second tap equips it if bought, or else opens ThemeShopConfirmPopupScene as a child
 * scene on the prefab's "MIDDLE_CENTER/Popup" object. That popup charges the gems and calls back
 * into _OnBuyItem, which plays a star animation over the tile and redraws.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;
using PRIRORA.UI;
using PRIRORA.Animation;
using PRIRORA.Security;

public class ThemeScene : Scene {

	/// <summary>
	/// Tiles per page. The tile children "0" to "3" under "photo root" and the arrays
	/// m_themeButtons and m_imageObjs are all sized by this value.
	/// </summary>
	private const int MAX_ITEMS_PER_PAGE = 4;

    /// <summary>
    /// Replaced in _InitializeScene by ceil(kThemeMaxNum / 4). For example, 29 themes give
    /// ceil(7.25) = 8 pages.
    /// </summary>
    private int MAX_PAGES = 2;

	/// <summary>
	/// Absolute theme index (page * 4 + slot), not a tile slot. -1 means nothing is selected.
	/// _OnBuyItem takes it modulo 4 to find the tile on screen.
	/// </summary>
	private int m_currentSelectedIndex = -1;

	private GameObject m_rootObj;

	private List<TextMeshPro> m_tmpList = new List<TextMeshPro>();

	/// <summary>
	/// Zero-based page. _OnNextButtonPress and _OnPrevButtonPress wrap it within 0..MAX_PAGES-1.
	/// </summary>
	private int m_currentPageIndex;

	/// <summary>
	/// One wrapper per tile slot, with slot numbers 0..3 that repeat on every page.
	/// </summary>
	private ThemeUIObj[] m_imageObjs;

	// right
	GameObject m_salesNotifObj;
	GameObject m_notesNotifObj;

	/// <summary>
	/// The purchase popup, hidden at start. It is handed to ThemeShopConfirmPopupScene as that
	/// scene's root.
	/// </summary>
	GameObject m_popupObj;

	GameObject m_lockPopupObj;

	/// <summary>
	/// Mirrors the negated HasUpgradedCafe flag. While true, tile presses and paging are ignored.
	/// </summary>
	bool m_isLocked = true;

	/// <summary>
	/// Reparented onto the tile just bought. m_starAnim keeps the running scale animation so that a
	/// new purchase can delete it first.
	/// </summary>
	GameObject m_starRoot;
	AnimationBehavior m_starAnim;

	// all buttons
	UIButton[] m_themeButtons;

	TextMeshPro m_cafeThemeText;
	TextMeshPro m_coinText;
	TextMeshPro m_gemText;
	TextMeshPro m_costText;
	/// <summary>
	/// The numbered and "2" fields point at a text mesh and at its nested "text" child, and both
	/// get the same string.
	/// </summary>
	TextMeshPro m_costText2;
	TextMeshPro m_costText3;
	TextMeshPro m_costText4;
	TextMeshPro m_unlockText;
	TextMeshPro m_unlockText2;
	TextMeshPro m_expandAreaText;
	TextMeshPro m_confirmPurchaseText;
	TextMeshPro m_buyThisText;
	TextMeshPro m_amountText;
	TextMeshPro m_cancelButtonText;
	TextMeshPro m_cancelButtonText2;
	TextMeshPro m_priceButtonText;
	TextMeshPro m_priceButtonText2;
	TextMeshPro m_pageText;

	/// <summary>
	/// Wraps one tile's child objects, found by name. A missing child leaves its field null, and
	/// the matching setter then does nothing.
	/// </summary>
	public class ThemeUIObj {

		SpriteRenderer m_sRend;
		SVGImporter.SVGRenderer m_iconRend;
		SVGImporter.SVGRenderer m_frameRend;
		GameObject m_isInUseObj;

		GameObject m_costObjRoot;

		public Transform m_root;
		public TextMeshPro m_costText;

		int m_index = -1;

		GameObject m_newObj;
		GameObject m_extObj;
		GameObject m_moreObj;

		/// <summary>
		/// A null root returns at once, leaving every field null and the index at -1. isShop only
		/// picks the caption written on the "owned" marker.
		/// </summary>
		public ThemeUIObj(Transform root, int index, bool isShop = false) {
			if (root == null) {
				return;
			}

			m_root = root;
			m_index = index;

			Transform extTrans = root.FindChild("extension");
			if (extTrans != null) {
				m_extObj = extTrans.gameObject;
			}

			Transform sTrans = root.FindChild("sample");
			if (sTrans != null) {
				m_sRend = sTrans.GetComponent<SpriteRenderer>();
			}

			Transform somethingTrans = root.FindChild("owned");
			if (somethingTrans != null) {
				m_isInUseObj = somethingTrans.gameObject;

				if (isShop) {
					UtilityLib.ChangeText(somethingTrans.FindChild("text"), Translator.Translate(Translator.WordType.EXTRA132));
				}
				else {
					UtilityLib.ChangeText(somethingTrans.FindChild("text"), Translator.Translate(Translator.WordType.EQUIP6));
				}
			}

			Transform newTrans = root.FindChild("new");
			if (newTrans != null) {
				m_newObj = newTrans.gameObject;
				UtilityLib.ChangeText(newTrans.FindChild("text"), Translator.Translate(Translator.WordType.EXTRA133));
			}

			Transform moreTrans = root.FindChild("more");
			if (moreTrans != null) {

				m_moreObj = moreTrans.gameObject;

				Transform tTrans = moreTrans.FindChild("text");
				if (tTrans != null) {
					TextMeshPro mesh = tTrans.GetComponent<TextMeshPro>();
					UtilityLib.ChangeText(mesh, Translator.Translate(Translator.WordType.EXTRA187));
				}
			}
			

			// The child literally named "GameObject" holds the cost text and the currency icon.
			// SetIsOwned hides it as one block.
			Transform costObj = root.FindChild("GameObject");
			if (costObj != null) {
				m_costObjRoot = costObj.gameObject;

				if (m_costObjRoot != null) {
					Transform costTrans = m_costObjRoot.transform.FindChild("cost");
					if (costTrans != null) {
						m_costText = costTrans.GetComponent<TextMeshPro>();
					}
				}

				Transform iconTrans = costObj.FindChild("icon");
				if (iconTrans != null) {
					m_iconRend = iconTrans.GetComponent<SVGImporter.SVGRenderer>();
				}
			}

			// The frame renderer sits on the tile root itself, so SetActive hides or shows the
			// whole tile with all its children.
			m_frameRend = root.GetComponent<SVGImporter.SVGRenderer>();

			// Starts each tile with no preview sprite and the owned marker hidden.
			ResetAll();
		}

		/// <summary>
		/// Returns before doing anything when the helper reports the owned marker missing. Passing
		/// false keeps the preview sprite and only hides the marker.
		/// </summary>
		public void ResetAll(bool isSpriteIncluded = true) {
			if (UtilityLib.CheckIfOneIsNull(m_isInUseObj)) {
				return;
			}

			if (isSpriteIncluded) {
				if (m_sRend != null) {
					m_sRend.sprite = null;
				}
			}
			
			m_isInUseObj.SetActive(false);
		}

		public void SetIconSprite(SVGImporter.SVGAsset t) {
			if (m_iconRend != null) {
				m_iconRend.vectorGraphics = t;
			}
		}

		public int GetIndex() {
			return m_index;
		}

		public void SetIsEquipped(bool isEquipped) {
			if (m_isInUseObj != null) {
				m_isInUseObj.SetActive(isEquipped);
			}
		}

		public void SetExtensionActive(bool isActive) {
			if (m_extObj != null) {
				m_extObj.SetActive(isActive);
			}
		}

		public void SetMoreActive(bool isActive) {
			if (m_moreObj != null) {
				m_moreObj.SetActive(isActive);
			}
		}

		public void SetNewActive(bool isActive) {
			if (m_newObj != null) {
				m_newObj.SetActive(isActive);
			}
		}

		/// <summary>
		/// With isInventory true (the default, used by _PopulateImages), ownership hides the cost
		/// block. With false it drives the "owned" marker instead, which SetIsEquipped also writes,
		/// so whichever call runs last decides the marker.
		/// </summary>
		public void SetIsOwned(bool isOwned, bool isInventory = true) {
			if (!isInventory) {
				if (m_isInUseObj != null) {
					m_isInUseObj.SetActive(isOwned);
				}
			}
			else {
				if (m_costObjRoot != null) {
					m_costObjRoot.SetActive(!isOwned);
				}
			}
		}

		public void SetActive(bool isActive) {
			if (m_frameRend != null) {
				m_frameRend.gameObject.SetActive(isActive);
			}
		}

		public void SetCost(int cost) {
			if (m_costText != null) {
				m_costText.text = cost.ToString();
			}
		}

		public void SetFrameSprite(SVGImporter.SVGAsset t) {
			if (m_frameRend != null) {
				m_frameRend.vectorGraphics = t;
			}
		}

		public void SetSprite(Sprite t) {
			if (m_sRend != null) {
				m_sRend.sprite = t;
			}
		}
	}

	/// <summary>
	/// Child scene for one purchase, opened with three parameters: popup root Transform,
	/// OnDeleteDeleg callback and item index. A negative index buys the area extension for 500 gems
	/// instead of a theme. The first press on the buy button pays and shows a purchased state.
	/// Using the item happens on a second press for themes and right away for the extension.
	/// </summary>
	public class ThemeShopConfirmPopupScene : Scene {
		public delegate void OnDeleteDeleg();

		Transform m_root;
		OnDeleteDeleg m_deleg;

		TextMeshPro m_labelMesh;

		// buttons
		UIButton m_buyButton;
		TextMeshPro m_costTextMesh;

		TextMeshPro m_buyTextMesh;
		TextMeshPro m_buyTextMesh2;
		GameObject m_gemObj;

		/// <summary>
		/// Turns the buy button into two stages: pay on the first press, use on the next.
		/// </summary>
		bool m_hasPressed = false;
		int m_itemIndex = -1;

		bool m_isExtension = false;

		List<TextMeshPro> m_tmpList = new List<TextMeshPro>();

		protected override void _InitializeScene(params object[] param) {
			// Any other parameter count leaves m_root and m_deleg null, so _HasInitializeScene
			// reports false.
			if (param.Length != 3) {
				return;
			}

			m_hasPressed = false;

			m_root = (Transform)param[0];
			m_deleg = (OnDeleteDeleg)param[1];
			m_itemIndex = (int)param[2];

			if (m_root == null) {
				return;
			}

			// Any negative index, for example -1, selects the extension purchase.
			m_isExtension = m_itemIndex < 0;

			UtilityLib.SafeSetActive(m_root.FindChild("extension"), m_isExtension);

			Transform photoTrans = m_root.FindChild("spriteObj");

			// The "spriteObj" child must exist, because its renderer is used without a null check.
			SpriteRenderer sRend = photoTrans.GetComponent<SpriteRenderer>();

			bool hasChangedDeleg = false;
			// Keeps the caller's callback so it can be appended after the payment closure.
			OnDeleteDeleg origDeleg = m_deleg;

			if (m_isExtension) {
				sRend.sprite = null;
			}
			else {
				sRend.sprite = GetCafePreview(m_itemIndex);
			}

			// A negative index also passes this test, so the extension is handled inside it.
			// Indices at or past the price table length use the flat 80-gem branch.
			if (m_itemIndex < GameDatabase.CAFE_THEME_PRICES.Length) {
				if (m_isExtension) {
					// Affordability decides everything after this: the label text, whether the
					// price is shown, and whether the buy button works.
					hasChangedDeleg = (SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems) >= 500;
					if (hasChangedDeleg) {
						// The extension payment sets the HAS_UPGRADED_CAFE_2 flag and removes 500
						// gems.
						m_deleg = delegate {
							if (DatabaseManager.Instance != null) {
								DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.HAS_UPGRADED_CAFE_2, 1);
							}

							if (DataManager.Instance != null) {
								DataManager.Instance.DecreaseGems(500);
							}
						};
					}
				}
				else {
					// Example: with a table price of 100 and 120 gems in hand, the player can
					// afford the theme and the payment closure is installed.
					hasChangedDeleg = (SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems) >= GameDatabase.CAFE_THEME_PRICES[m_itemIndex];
					if (hasChangedDeleg) {
						// The closure captures this, so it reads m_itemIndex when it runs, not
						// when it is created.
						m_deleg = delegate {
							if (DataManager.Instance != null) {
								DataManager.Instance.DecreaseGems(GameDatabase.CAFE_THEME_PRICES[m_itemIndex]);
							}
						};
					}
				}
			}
			else {
				hasChangedDeleg = (SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems) >= 80;
				if (hasChangedDeleg) {
					m_deleg = delegate {
						if (DataManager.Instance != null) {
							DataManager.Instance.DecreaseGems(80);
						}
					};
				}
			}
		
			// When affordable, the multicast list runs the payment first and then the caller's
			// callback, so the callback sees the reduced gem count.
			m_deleg += origDeleg;

			m_root.gameObject.SetActive(true);
			
			Transform bg = m_root.FindChild("bg");
			// Stretches the dimming background to the screen size.
			UtilityLib.SetLossyScale(bg, new Vector3(Screen.width, Screen.height, 1.0f));

			// label stuff
			Transform labelTrans = m_root.FindChild("popup/label");
			if (labelTrans != null) {
				m_labelMesh = labelTrans.GetComponent<TextMeshPro>();
				m_tmpList.Add(m_labelMesh);

				if (hasChangedDeleg) {

					if (m_isExtension) {
						m_labelMesh.text = Translator.Translate(Translator.WordType.BUY) + " " + Translator.Translate(Translator.WordType.EXTRA160) + " ?";
					}
					else {
						m_labelMesh.text = Translator.Translate(Translator.WordType.THEME3);
					}
				}
				else {
					if (m_isExtension) {
						m_labelMesh.text = Translator.Translate(Translator.WordType.EXTRA160);
					}
					else {
						m_labelMesh.text = Translator.Translate(Translator.WordType.THEME4);
					}
				}

				// The price line and its icon are shown only when the player can afford the item.
				UtilityLib.SafeSetActive(m_root.FindChild("popup/label2"), hasChangedDeleg);
				UtilityLib.SafeSetActive(m_root.FindChild("popup/icon"), hasChangedDeleg);
			}

			Transform cost = m_root.FindChild("popup/label2");
			if (cost != null) {
				m_costTextMesh = cost.GetComponent<TextMeshPro>();
				m_tmpList.Add(m_costTextMesh);
				if (m_costTextMesh != null) {
					if (m_isExtension) {
						m_costTextMesh.text = "500?";
					}
					else {
						m_costTextMesh.text = GameDatabase.CAFE_THEME_PRICES[m_itemIndex].ToString() + "?";
					}
				}
			}

			// Cancel Button
			Transform cancelButtonTrans = m_root.FindChild("cancel button");
			if (cancelButtonTrans != null) {
				// Cancel reuses the back-button path, which hides the popup and leaves the child
				// scene.
				UIButton cancelButton = UILib.AddDefaultButton(cancelButtonTrans, OnDeviceBackButtonPress);
				cancelButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));

				Transform textTrans = cancelButtonTrans.FindChild("text");
				MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();

				// Hovering lowers the text from y 5 to -3.48 and turns off its own MeshRenderer.
				// The nested "text" child keeps its own renderer and moves with it.
				cancelButton.HoverOffDeleg = delegate {
					textTrans.localPosition = new Vector3(0.0f, 5.0f, 0.0f);
					textMesh.enabled = true;
				};

				cancelButton.HoverOverDeleg = delegate {
					textTrans.localPosition = new Vector3(0.0f, -3.48f, 0.0f);
					textMesh.enabled = false;
				};
			}

			// Buy button
			Transform buyButtonTrans = m_root.FindChild("buy button");
			if (buyButtonTrans != null) {
				m_buyButton = UILib.AddDefaultButton(buyButtonTrans, _OnConfirmButtonPress);
				m_buyButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress));

				Transform textTrans = buyButtonTrans.FindChild("text");
				// The x offset of 35.2 leaves room for the gem icon that is a child of this text.
				textTrans.localPosition = new Vector3(35.2f, 5.0f, 0.0f);

				MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();

				m_buyButton.HoverOffDeleg = delegate {
					textTrans.localPosition = new Vector3(35.2f, 5.0f, 0.0f);
					textMesh.enabled = true;
				};

				m_buyButton.HoverOverDeleg = delegate {
					textTrans.localPosition = new Vector3(35.2f, -3.48f, 0.0f);
					textMesh.enabled = false;
				};

				// The "icon" child is required here; the first press hides it.
				m_gemObj = textTrans.FindChild("icon").gameObject;
				m_gemObj.SetActive(true);

				m_buyTextMesh = textTrans.GetComponent<TextMeshPro>();
				m_tmpList.Add(m_buyTextMesh);
				if (m_buyTextMesh != null) {
					if (m_isExtension) {
						m_buyTextMesh.text = "500";
					}
					else {
						m_buyTextMesh.text = GameDatabase.CAFE_THEME_PRICES[m_itemIndex].ToString();
					}
				}

				Transform textTrans2 = textTrans.FindChild("text");
				if (textTrans2 != null) {
					m_buyTextMesh2 = textTrans2.GetComponent<TextMeshPro>();
					m_tmpList.Add(m_buyTextMesh2);
					if (m_buyTextMesh2 != null) {
						if (m_isExtension) {
							m_buyTextMesh2.text = "500";
						}
						else {
							m_buyTextMesh2.text = GameDatabase.CAFE_THEME_PRICES[m_itemIndex].ToString();
						}
					}
				}

				// When unaffordable, the button is frozen in its pressed look and disabled, so
				// _OnConfirmButtonPress cannot be reached.
				if (!hasChangedDeleg) {
					m_buyButton.SetPressedSprite();
					m_buyButton.IsEnabled = false;
					textTrans.localPosition = new Vector3(35.2f, -3.48f, 0.0f);
					textMesh.enabled = false;
				}
			}
		}

		/// <summary>
		/// Hides the popup before leaving the child scene, because the popup object belongs to the
		/// parent scene's prefab.
		/// </summary>
		public override void OnDeviceBackButtonPress() {
			m_root.gameObject.SetActive(false);

			if (SceneManager.Instance != null) {
				SceneManager.Instance.ExitCurrentScene();
			} 
		}

		/// <summary>
		/// Fails when root or callback is null, for example after a wrong parameter count.
		/// </summary>
		protected override bool _HasInitializeScene() {
			if (UtilityLib.CheckIfOneIsNull(m_root, m_deleg)) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// For a theme, equips it and reskins the game scene. For the extension, reskins with the
		/// cafe's current theme. In both cases the popup is hidden and the child scene is left.
		/// </summary>
		void _OnUseNowButtonPress() {
			m_root.gameObject.SetActive(false);
			if (!m_isExtension) {
				DataManager.Instance.SetEquippedTheme(m_itemIndex);
				GameScene.Instance.ResetTheme(m_itemIndex);
			}
			else {
				GameScene.Instance.ResetTheme(GameManager.Instance.GetCafe.CafeTheme);
			}
			

			if (SceneManager.Instance != null) {
				SceneManager.Instance.ExitCurrentScene();
			} 
		}

		/// <summary>
		/// On the first press, switches the button to the post-purchase caption and centres it,
		/// since the gem icon is hidden. It then records the purchase, runs m_deleg (payment, then
		/// the caller's callback) and saves. Calling BuyTheme before m_deleg means ThemeScene's
		/// _OnBuyItem redraw already sees the theme as bought.
		/// </summary>
		void _OnConfirmButtonPress() {
			if (!m_hasPressed) {
				m_buyButton.SetUnpressedSprite(null);
				if (m_buyTextMesh != null) {
					m_buyTextMesh.text = Translator.Translate(Translator.WordType.SHOP4);
					m_buyTextMesh.transform.localPosition = new Vector3(0.0f, 5.0f, 0.0f);
				}

				SoundManager.Instance.PlaySFX(SoundManager.SfxID.Buy);

				if (m_gemObj != null) {
					m_gemObj.SetActive(false);
				}

				MeshRenderer textMesh = m_buyTextMesh.transform.GetComponent<MeshRenderer>();

				// The hover positions are rebuilt with x 0 because the icon offset of 35.2 no
				// longer applies.
				m_buyButton.HoverOffDeleg = delegate {
					m_buyTextMesh.transform.localPosition = new Vector3(0.0f, 5.0f, 0.0f);
					textMesh.enabled = true;
				};

				m_buyButton.HoverOverDeleg = delegate {
					m_buyTextMesh.transform.localPosition = new Vector3(0.0f, -3.48f, 0.0f);
					textMesh.enabled = false;
				};

				if (m_buyTextMesh2 != null) {
					m_buyTextMesh2.text = Translator.Translate(Translator.WordType.SHOP4);
				}

				UtilityLib.SafeSetActive(m_root.FindChild("popup/label2"), false);
				UtilityLib.SafeSetActive(m_root.FindChild("popup/icon"), false);

				if (m_isExtension) {
					m_labelMesh.text = Translator.Translate(Translator.WordType.SHOP3) + " " + Translator.Translate(Translator.WordType.MENU5) + " 2!";
				}
				else {
					m_labelMesh.text = Translator.Translate(Translator.WordType.SHOP3) + " " + Translator.CAFE_THEME_NAMES[m_itemIndex];
					DataManager.Instance.BuyTheme(m_itemIndex);
				}

				if (m_deleg != null) {
					m_deleg();
				}

				DataManager.Instance.SaveToDevice();

				m_hasPressed = true;

				// The extension is used at once; a theme waits for a second press.
				if (m_isExtension) {
					_OnUseNowButtonPress();
				}
			}
			else {
				_OnUseNowButtonPress();
			}
		}
	}

	/// <summary>
	/// Builds the screen from the ThemeRoot prefab. If the prefab is missing it returns, and
	/// _HasInitializeScene then reports false.
	/// </summary>
	protected override void _InitializeScene(params object[] param) {
		m_rootObj = ResourceLoader.GetResource(PrefabID.ThemeRoot, false);
		if (m_rootObj == null) {
			return;
		}

		UILib.AutoPositionOnScreen(m_rootObj.transform);

		Transform bgTrans = m_rootObj.transform.FindChild("bg");
		UtilityLib.SetLossyScale(bgTrans, new Vector3(Screen.width, Screen.height, 1.0f));

		// HasUpgradedCafe is stored as a bool and is negated into the lock flag.
		m_isLocked = !(bool)DataManager.Instance.Get(DataManager.DataID.HasUpgradedCafe);

		int numThemes = GameConst.kThemeMaxNum;

		MAX_PAGES = Mathf.CeilToInt((numThemes) / (float)MAX_ITEMS_PER_PAGE);

		Transform titleTrans = m_rootObj.transform.FindChild("UPPER_CENTER/text");
		m_cafeThemeText = titleTrans.GetComponent<TextMeshPro>();
		if (m_cafeThemeText != null) {
			m_tmpList.Add(m_cafeThemeText);
			m_cafeThemeText.text = Translator.Translate(Translator.WordType.MENU4);
		}

		// Presets the four tile cost labels to "80". _PopulateImages later overwrites them through
		// ThemeUIObj.SetCost, which finds the same "GameObject/cost" children, for indices inside
		// the price table.
		Transform t = m_rootObj.transform.FindChild("MIDDLE_CENTER/photo root/0/GameObject/cost");
		m_costText = t.GetComponent<TextMeshPro>();
		if (m_costText != null) {
			m_tmpList.Add(m_costText);
			m_costText.text = "80";
		}

		Transform t2 = m_rootObj.transform.FindChild("MIDDLE_CENTER/photo root/1/GameObject/cost");
		m_costText2 = t2.GetComponent<TextMeshPro>();
		if (m_costText2 != null) {
			m_tmpList.Add(m_costText2);
			m_costText2.text = "80";
		}

		Transform t3 = m_rootObj.transform.FindChild("MIDDLE_CENTER/photo root/2/GameObject/cost");
		m_costText3 = t3.GetComponent<TextMeshPro>();
		if (m_costText3 != null) {
			m_tmpList.Add(m_costText3);
			m_costText3.text = "80";
		}

		Transform t4 = m_rootObj.transform.FindChild("MIDDLE_CENTER/photo root/3/GameObject/cost");
		m_costText4 = t4.GetComponent<TextMeshPro>();
		if (m_costText4 != null) {
			m_tmpList.Add(m_costText4);
			m_costText4.text = "80";
		}

		Transform unlockTextTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/lock popup/buy button/text");
		m_unlockText = unlockTextTrans.GetComponent<TextMeshPro>();
		if (m_unlockText != null) {
			m_tmpList.Add(m_unlockText);
			// The 200 matches the gem check in _OnUnlockThemeButtonPress.
			m_unlockText.text = Translator.Translate(Translator.WordType.THEME2) + "      " + 200;
		}

		Transform unlockTrans2 = m_rootObj.transform.FindChild("MIDDLE_CENTER/lock popup/buy button/text/text");
		m_unlockText2 = unlockTrans2.GetComponent<TextMeshPro>();
		if (m_unlockText2 != null) {
			m_tmpList.Add(m_unlockText2);
			m_unlockText2.text = Translator.Translate(Translator.WordType.THEME2) + "      " + 200;
		}

		Transform expandAreaTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/lock popup/label");
		m_expandAreaText = expandAreaTrans.GetComponent<TextMeshPro>();
		if (m_expandAreaText != null) {
			m_tmpList.Add(m_expandAreaText);
			m_expandAreaText.text = Translator.Translate(Translator.WordType.THEME1);
		}

		// Default popup texts. ThemeShopConfirmPopupScene rewrites the label, the price line and
		// the buy button captions each time it opens.
		Transform confirmPurchaseTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/Popup/popup/text/text");
		m_confirmPurchaseText = confirmPurchaseTrans.GetComponent<TextMeshPro>();

		if (m_confirmPurchaseText != null) {
			m_tmpList.Add(m_confirmPurchaseText);
			m_confirmPurchaseText.text = Translator.Translate(Translator.WordType.SHOPLABEL1);
		}

		Transform buyThisTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/Popup/popup/label");
		m_buyThisText = buyThisTrans.GetComponent<TextMeshPro>();
		if (m_buyThisText != null) {
			m_tmpList.Add(m_buyThisText);
			m_buyThisText.text = "Buy this\ntheme for";
		}

		Transform amtTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/Popup/popup/label2");
		m_amountText = amtTrans.GetComponent<TextMeshPro>();
		if (m_amountText != null) {
			m_tmpList.Add(m_amountText);
			m_amountText.text = "80 ?";
		}

		Transform cancelButtonTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/Popup/cancel button/text");
		m_cancelButtonText = cancelButtonTrans.GetComponent<TextMeshPro>();

		if (m_cancelButtonText != null) {
			m_tmpList.Add(m_cancelButtonText);
			m_cancelButtonText.text = Translator.Translate(Translator.WordType.CANCEL);
		}

		Transform cancelButtonTrans2 = m_rootObj.transform.FindChild("MIDDLE_CENTER/Popup/cancel button/text/text");
		m_cancelButtonText2 = cancelButtonTrans2.GetComponent<TextMeshPro>();

		if (m_cancelButtonText2 != null) {
			m_tmpList.Add(m_cancelButtonText2);
			m_cancelButtonText2.text = Translator.Translate(Translator.WordType.CANCEL);
		}

		Transform priceButtonTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/Popup/buy button/text");
		m_priceButtonText = priceButtonTrans.GetComponent<TextMeshPro>();

		if (m_priceButtonText != null) {
			m_tmpList.Add(m_priceButtonText);
			m_priceButtonText.text = "80";
		}

		Transform priceButtonTrans2 = m_rootObj.transform.FindChild("MIDDLE_CENTER/Popup/buy button/text/text");
		m_priceButtonText2 = priceButtonTrans2.GetComponent<TextMeshPro>();

		if (m_priceButtonText2 != null) {
			m_tmpList.Add(m_priceButtonText2);
			m_priceButtonText2.text = "80";
		}

		Transform popupTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/Popup");
		if (popupTrans != null) {
			m_popupObj = popupTrans.gameObject;
			m_popupObj.SetActive(false);
		}

		// right
		Transform salesButtonTrans = m_rootObj.transform.FindChild("LOWER_RIGHT/sales button");
		if (salesButtonTrans != null) {
			UIButton salesButton = UILib.AddDefaultButton(salesButtonTrans, _OnSalesButtonPress);
			salesButton.SetAnimation(UIButton.HoverAnimTypes.POPUP_SCALE);

			// GetChild(0) requires the button to have at least one child.
			m_salesNotifObj = salesButtonTrans.GetChild(0).gameObject;
			m_salesNotifObj.SetActive(true);
		}

		Transform notesButtonTrans = m_rootObj.transform.FindChild("LOWER_RIGHT/notes button");
		if (notesButtonTrans != null) {
			UIButton notesButton = UILib.AddDefaultButton(notesButtonTrans, _OnNotesButtonPress);
			notesButton.SetAnimation(UIButton.HoverAnimTypes.POPUP_SCALE);

			m_notesNotifObj = notesButtonTrans.GetChild(0).gameObject;
			m_notesNotifObj.SetActive(false);
		}

		// left
		Transform backButtonTrans = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
		if (backButtonTrans != null) {
			UIButton backButton = UILib.AddDefaultButton(backButtonTrans, _OnBackButtonPress);
			backButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BackButtonPress));
		}

		// arrow buttons
		Transform pageUpButtonTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/left arrow");
		if (pageUpButtonTrans != null) {
			UIButton pageUpButton = UILib.AddDefaultButton(pageUpButtonTrans, _OnPrevButtonPress);
			pageUpButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress));
		}

		Transform pageDownButtonTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/right arrow");
		if (pageDownButtonTrans != null) {
			UIButton pageDownButton = UILib.AddDefaultButton(pageDownButtonTrans, _OnNextButtonPress);
			pageDownButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress));
		}

		Transform bottomLeftTextTrans = m_rootObj.transform.FindChild("LOWER_LEFT/coin/text");
		if (bottomLeftTextTrans != null) {
			m_coinText = bottomLeftTextTrans.GetComponent<TextMeshPro>();
			m_tmpList.Add(m_coinText);
			AnimationLib.AddSparkleAnimations(bottomLeftTextTrans.parent.FindChild("sparkle root").gameObject, 1.0f, 3.0f);
		}

		Transform bottomLeftTextTrans2 = m_rootObj.transform.FindChild("LOWER_LEFT/gem/text");
		if (bottomLeftTextTrans2 != null) {
			m_gemText = bottomLeftTextTrans2.GetComponent<TextMeshPro>();
			m_tmpList.Add(m_gemText);
			AnimationLib.AddSparkleAnimations(bottomLeftTextTrans2.parent.FindChild("sparkle root").gameObject, 1.0f, 3.0f);
		}

		Transform pageNumberTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/page number");
		if (pageNumberTrans != null) {
			m_pageText = pageNumberTrans.GetComponent<TextMeshPro>();
			m_tmpList.Add(m_pageText);
		}

		// Created before the tile loop so that the lock branch below can disable every tile
		// button.
		m_themeButtons = new UIButton[MAX_ITEMS_PER_PAGE];

		// photo tiles
		Transform photoTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/photo root");
		if (photoTrans != null) {

			m_imageObjs = new ThemeUIObj[MAX_ITEMS_PER_PAGE];

			for (int i = 0; i < MAX_ITEMS_PER_PAGE; i++) {
				// A per-iteration copy, so each closure gets its own slot instead of the shared
				// loop variable, which would end at 4.
				int index = i;
				Transform theButtonTrans = photoTrans.FindChild(i.ToString());
				if (theButtonTrans != null) {

					UIButton theButton = UILib.AddDefaultButton(theButtonTrans, delegate {
						_OnEquipButtonPress(index);
					});

					theButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.NONE);

					m_themeButtons[i] = theButton;

					// Tiles are built with isShop false, so the "owned" marker uses the equipped
					// caption.
					m_imageObjs[i] = new ThemeUIObj(theButtonTrans, index, false);
				}
			}

			Transform starRootTrans = photoTrans.FindChild("star root");
			if (starRootTrans != null) {
				m_starRoot = starRootTrans.gameObject;
				// Zero scale keeps the star invisible until _OnBuyItem animates it.
				starRootTrans.localScale = Vector3.zero;
			}
		}

		Transform lockPopupTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/lock popup");
		if (lockPopupTrans != null) {
			m_lockPopupObj = lockPopupTrans.gameObject;
			// While locked, the lock popup stays visible with a full-screen background and a
			// working unlock button, and every tile button is disabled. Otherwise the lock popup
			// is hidden.
			if (m_isLocked) {
				UtilityLib.SetLossyScale(lockPopupTrans.FindChild("bg"), new Vector3(Screen.width, Screen.height, 1.0f));

				Transform buyButtonTrans = lockPopupTrans.FindChild("buy button");
				if (buyButtonTrans != null) {
					UIButton buyButton = UILib.AddDefaultButton(buyButtonTrans, _OnUnlockThemeButtonPress);
					buyButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedLongButtonPress));

					Transform textTrans = buyButtonTrans.FindChild("text");
					MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();

					buyButton.HoverOffDeleg = delegate {
						textTrans.localPosition = new Vector3(0.0f, 8.63f, 0.0f);
						textMesh.enabled = true;
					};

					buyButton.HoverOverDeleg = delegate {
						textTrans.localPosition = new Vector3(0.0f, 0.15f, 0.0f);
						textMesh.enabled = false;
					};
				}
			
				if (m_themeButtons != null) {
					foreach (UIButton button in m_themeButtons) {
						if (button != null) {
							button.IsEnabled = false;
						}
					}
				}
			}
			else {
				lockPopupTrans.gameObject.SetActive(false);
			}
		}

		// The first count pass writes the numbers without animation. The _UpdateCounts call inside
		// _UpdateScreen then finds nothing changed.
		_UpdateCounts(true);

		_UpdateScreen();
	}

	protected override bool _HasInitializeScene() {

		if (UtilityLib.CheckIfOneIsNull(m_rootObj)) {
			return false;
		}

		// Starting the fade-out is a side effect of a successful check.
		TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
		return true;
	}

	protected override void _UpdateScene(float dt) {
		_DetectSwipes(dt);
	}

	/// <summary>
	/// Runs when a child scene returns. It restores the root that the sales and notes handlers hid
	/// and re-enables the UI. It also redraws so the coin and gem counters animate to any changed
	/// totals.
	/// </summary>
	protected override void _UnpauseScene() {
		if (TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE) {
			TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
		}

		Root.SetActive(true);
		UIManager.IsActive = true;
		_UpdateScreen();
	}

	float m_startSwipePos;

	/// <summary>
	/// Records the x position when a touch begins. While the touch moves, a horizontal travel
	/// beyond 10% of the screen width turns one page. Example: on a 1080-wide screen the threshold
	/// is 108, so moving right by 150 goes to the previous page. Resetting the start to 0 blocks
	/// further paging until a new touch begins, and a touch that begins at exactly x 0 never pages.
	/// </summary>
	void _DetectSwipes(float dt) {
		if (TapHandler.TouchCount >= 1) {
			TapHandler.Touch touch = TapHandler.GetTouch(0);

			if (touch.phase == TouchPhase.Began) {
				m_startSwipePos = touch.position.x;
			}
			else if (touch.phase != TouchPhase.Ended && m_startSwipePos != 0) {
				float dis = (touch.position.x - m_startSwipePos);

				if (Mathf.Abs(dis) > Screen.width * 0.1f) {
					if (dis > 0) {
						_OnPrevButtonPress();
					}
					else {
						_OnNextButtonPress();
					}
					m_startSwipePos = 0;
				}
			}
		}
	}

	void _OnUnlockThemeButtonPress() {
		if (m_themeButtons != null) {
			// The tile buttons are re-enabled before the gem check, so this happens whether or not
			// the payment succeeds.
			foreach (UIButton button in m_themeButtons) {
				if (button != null) {
					button.IsEnabled = true;
				}
			}
		}

		if (DataManager.Instance != null) {
			// Under 200 gems, an error child scene opens and nothing is paid.
			if ((SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems) < 200) {
				{
					if (SceneManager.Instance != null) {
						SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE, Translator.Translate(Translator.WordType.ERROR), Translator.Translate(Translator.WordType.THEME4));
					}
				}
			}
			else {
				// Pays 200 gems, persists the unlock, hides the lock popup and sets the GameParam
				// flags. It then fades in and leaves this scene.
				DataManager.Instance.DecreaseGems(200);
				DataManager.Instance.Save(DataManager.DataID.HasUpgradedCafe, true);
				
				m_isLocked = false;

				DataManager.Instance.SaveToDevice();

				if (m_lockPopupObj != null) {
					m_lockPopupObj.SetActive(false);
				}

				GameParam.WillCenterToExpansion = true;
				GameParam.WillCloseMenu = true;
				TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, delegate {
					if (SceneManager.Instance != null) {
						SceneManager.Instance.ExitCurrentScene();
					} 
				});
			}
		}
	}

	/// <summary>
	/// Example: selected index 6 gives slot 6 % 4 = 2, the third tile. The popup opens only from
	/// the current page, so that slot is on screen.
	/// </summary>
	void _OnBuyItem() {
		int itemIndex = m_currentSelectedIndex % MAX_ITEMS_PER_PAGE;

		m_starRoot.transform.parent = m_imageObjs[itemIndex].m_root;

		m_starRoot.transform.localPosition = Vector3.zero;
		m_starRoot.transform.localScale = Vector3.zero;

		if (m_starAnim != null) {
			// Deleting the previous animation stops an earlier star from shrinking this one while
			// it is still growing.
			m_starAnim.Delete();
		}

		m_starAnim = AnimationLib.LerpLocalScaleGameObject(m_starRoot, Vector3.one, 1.0f);
		m_starAnim.onEnd = delegate {
			// When the scale-up ends, the star snaps back to zero scale and disappears.
			m_starRoot.transform.localScale = Vector3.zero;
		};

		_UpdateScreen();
	}

	/// <summary>
	/// Disables the UI and fades in, then hides the root and opens the sales child scene.
	/// _UnpauseScene undoes the hiding on return.
	/// </summary>
	void _OnSalesButtonPress() {
		UIManager.IsActive = false;
		TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, delegate {

			Root.SetActive(false);

			if (SceneManager.Instance != null) {
				SceneManager.Instance.SetCurrentSceneChild<SalesScene>();
			} 

		});
	}

	void _OnNotesButtonPress() {
		UIManager.IsActive = false;
		TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, delegate {
			Root.SetActive(false);

			if (SceneManager.Instance != null) {
				SceneManager.Instance.SetCurrentSceneChild<NotesScene>();
			} 
		});
	}

	/// <summary>
	/// Example: page 1, slot 2 gives index 6. A first tap on a tile only selects it. A second tap
	/// on the same index equips the theme if it is bought, returns without redrawing if it is
	/// already equipped, and otherwise opens the purchase popup with _OnBuyItem as the callback.
	/// Every path that does not return redraws the tiles so the selected frame moves.
	/// </summary>
	void _OnEquipButtonPress(int index) {
		if (m_isLocked) {
			return;
		}

		int newIndex = m_currentPageIndex * MAX_ITEMS_PER_PAGE + index;

		if (newIndex != m_currentSelectedIndex) {
			m_currentSelectedIndex = newIndex;
		}
		else {
			if (DataManager.Instance != null && GameScene.Instance != null) {
				if (DataManager.Instance.IsThemeBought(newIndex)) {
					if (DataManager.Instance.GetEquippedTheme() == newIndex) {
						return;
					}

					DataManager.Instance.SetEquippedTheme(newIndex);

					GameScene.Instance.ResetTheme(newIndex);
					DataManager.Instance.SaveToDevice();
				}
				else {
					if (SceneManager.Instance != null) {
						SceneManager.Instance.SetCurrentSceneChild<ThemeShopConfirmPopupScene>(m_popupObj.transform, new ThemeShopConfirmPopupScene.OnDeleteDeleg(_OnBuyItem), newIndex);
					} 
				}
			}
		}

		_PopulateImages();
	}

	public override void OnDeviceBackButtonPress() {
		_OnBackButtonPress();
	}

	/// <summary>
	/// Disables the UI so no further presses land during the fade, then leaves the scene once the
	/// fade-in completes.
	/// </summary>
	void _OnBackButtonPress() {

		UIManager.IsActive = false;
		TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, delegate { 
			if (SceneManager.Instance != null) {
				SceneManager.Instance.ExitCurrentScene();
			} 

		});
	}

	void _OnNextButtonPress() {
		if (m_isLocked) {
			return;
		}

		// Wraps forward. With 8 pages, page 7 becomes -1 and then 0.
		if (m_currentPageIndex >= MAX_PAGES - 1) {
			m_currentPageIndex = -1;
		}

		m_currentPageIndex++;

		_UpdateScreen();
	}

	void _OnPrevButtonPress() {
		if (m_isLocked) {
			return;
		}

		// Wraps backward. Page 0 becomes MAX_PAGES and then MAX_PAGES - 1.
		if (m_currentPageIndex <= 0) {
			m_currentPageIndex = MAX_PAGES;
		}

		m_currentPageIndex--;

		_UpdateScreen();
	}

	void _UpdateScreen() {
		_UpdatePageNumber(m_currentPageIndex + 1);
		_PopulateImages();

		_UpdateCounts();
	}

	/// <summary>
	/// Shows a one-based page over the total, for example "1/8".
	/// </summary>
	void _UpdatePageNumber(int newNumber) {
		if (m_pageText == null) {
			return;
		}

		m_pageText.text = newNumber.ToString() + "/" + MAX_PAGES.ToString();
	}

	/// <summary>
	/// Last values written to the counters. Starting at -1 makes sure the first call writes the
	/// text.
	/// </summary>
	int m_oldCoins = -1;
	int m_oldGems = -1;

	/// <summary>
	/// Clamps coins and gems to 0..the GameParam maximum. With isFirst the new value is written
	/// directly. Later calls animate from the old value to the new one, and only when it changed.
	/// It then shows the sales button when the cafe's SalesListArea has entries and hides it
	/// otherwise.
	/// </summary>
	public void _UpdateCounts(bool isFirst = false) {
		if (m_coinText != null) {
			int coins = Mathf.Clamp((int)(PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins), 0, GameParam.MAX_COINS);
			if (coins != m_oldCoins && !isFirst) {
				AnimationLib.CountAnimation(m_coinText, m_oldCoins, coins);
			}
			else if (coins != m_oldCoins) {
				m_coinText.text = coins.ToString();
			}

			m_oldCoins = coins;
		}

		if (m_gemText != null) {
			int gems = Mathf.Clamp((int)(PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems), 0, GameParam.MAX_GEMS);
			if (gems != m_oldGems && !isFirst) {
				AnimationLib.CountAnimation(m_gemText, m_oldGems, gems);
			}
			else if (gems != m_oldGems) {
				m_gemText.text = gems.ToString();
			}

			m_oldGems = gems;
		}

        if (GameManager.Instance != null) {
            if (GameManager.Instance.GetCafe.SalesListArea != null && GameManager.Instance.GetCafe.SalesListArea.Count > 0) {
                m_salesNotifObj.transform.parent.gameObject.SetActive(true);
            }
            else {
                m_salesNotifObj.transform.parent.gameObject.SetActive(false);
            }
        }
	}

	/// <summary>
	/// For each slot, computes the absolute theme index and hides tiles past kThemeMaxNum. It then
	/// sets the pressed or normal frame by selection, the preview sprite, and the cost block hidden
	/// once bought. The owned marker shows the equipped theme, and the "new" badge appears for
	/// indices above 10. A cost is written only for indices inside the price table.
	/// </summary>
	void _PopulateImages() {
		if (m_imageObjs == null || DataManager.Instance == null) {
			return;
		}

		int equippedIndex = DataManager.Instance.GetEquippedTheme();

		for (int i = 0; i < MAX_ITEMS_PER_PAGE; i++) {

			int index = m_currentPageIndex * MAX_ITEMS_PER_PAGE + i;

			bool isBought = DataManager.Instance.IsThemeBought(index);

			m_imageObjs[i].SetActive(index < GameConst.kThemeMaxNum);

			if (index == m_currentSelectedIndex) {
				m_imageObjs[i].SetFrameSprite(ResourceLoader.GetResource(SVGAssetID.InventoryFramePressed));
			}
			else {
				m_imageObjs[i].SetFrameSprite(ResourceLoader.GetResource(SVGAssetID.InventoryFrame));
			}

			m_imageObjs[i].SetSprite(GetCafePreview(index));
			m_imageObjs[i].SetIsOwned(isBought);
			m_imageObjs[i].SetIsEquipped(index == equippedIndex);
			m_imageObjs[i].SetNewActive(index > 10);

			if (index < GameDatabase.CAFE_THEME_PRICES.Length) {
				m_imageObjs[i].SetCost(GameDatabase.CAFE_THEME_PRICES[index]);
			}
		}
	}

	/// <summary>
	/// True for indices 28 and up. This is not the same threshold as the "new" badge in
	/// _PopulateImages, which uses indices above 10.
	/// </summary>
	public static bool IsThemeNew(int index) {
		return index > 27;
	}

	/// <summary>
	/// Maps indices 0..28 to the one-based sprite ids Cafe1..Cafe29. Any other index, including a
	/// negative one, returns null and leaves the renderer empty.
	/// </summary>
	public static Sprite GetCafePreview(int index) {
		switch (index) {
			case 0:
				return ResourceLoader.GetResource(SpriteID.Cafe1);
			case 1:
				return ResourceLoader.GetResource(SpriteID.Cafe2);
			case 2:
				return ResourceLoader.GetResource(SpriteID.Cafe3);
			case 3:
				return ResourceLoader.GetResource(SpriteID.Cafe4);
			case 4:
				return ResourceLoader.GetResource(SpriteID.Cafe5);
			case 5:
				return ResourceLoader.GetResource(SpriteID.Cafe6);
			case 6:
				return ResourceLoader.GetResource(SpriteID.Cafe7);
			case 7:
				return ResourceLoader.GetResource(SpriteID.Cafe8);
			case 8:
				return ResourceLoader.GetResource(SpriteID.Cafe9);
			case 9:
				return ResourceLoader.GetResource(SpriteID.Cafe10);
			case 10:
				return ResourceLoader.GetResource(SpriteID.Cafe11);
			case 11:
				return ResourceLoader.GetResource(SpriteID.Cafe12);
			case 12:
				return ResourceLoader.GetResource(SpriteID.Cafe13);
			case 13:
				return ResourceLoader.GetResource(SpriteID.Cafe14);
			case 14:
				return ResourceLoader.GetResource(SpriteID.Cafe15);
			case 15:
				return ResourceLoader.GetResource(SpriteID.Cafe16);
			case 16:
				return ResourceLoader.GetResource(SpriteID.Cafe17);
			case 17:
				return ResourceLoader.GetResource(SpriteID.Cafe18);
			case 18:
				return ResourceLoader.GetResource(SpriteID.Cafe19);
			case 19:
				return ResourceLoader.GetResource(SpriteID.Cafe20);
			case 20:
				return ResourceLoader.GetResource(SpriteID.Cafe21);
			case 21:
				return ResourceLoader.GetResource(SpriteID.Cafe22);
			case 22:
				return ResourceLoader.GetResource(SpriteID.Cafe23);
			case 23:
				return ResourceLoader.GetResource(SpriteID.Cafe24);
			case 24:
				return ResourceLoader.GetResource(SpriteID.Cafe25);
			case 25:
				return ResourceLoader.GetResource(SpriteID.Cafe26);
			case 26:
				return ResourceLoader.GetResource(SpriteID.Cafe27);
			case 27:
				return ResourceLoader.GetResource(SpriteID.Cafe28);
			case 28:
				return ResourceLoader.GetResource(SpriteID.Cafe29);
			default:
				return null;
		}
	}
}
