/*
 * Runs the senpai list screen and its sub-views: a paged grid of character portraits, an info
 * panel, a closet for buying and equipping costumes, and a love panel with a heart meter, CG tiles
 * and note icons. _InitializeScene loads one root prefab, caches its children by hierarchy path
 * and wires their buttons. The _Show methods then switch which panel is active and rebuild the
 * shared character object. Two nested popup scenes, pushed through SceneManager, read and write
 * the outer class's static fields. A TutorialState machine steps through the costume tutorial, and
 * _UnpauseScene refreshes the visible panel whenever a child scene closes.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using SVGImporter;
using PRIRORA.Animation;
using PRIRORA.UI;
using PRIRORA.Security;

/// <summary>
/// The running instance is exposed through Instance. All panels share one character object,
/// m_charObj. The info and closet views destroy and reload it, re-parent it under m_charRoot or
/// m_closetCharRoot, and disable its Animator so the figure stays still.
/// </summary>
public class SenpaiScene : Scene
{
	// ========== NESTED CLASSES ========== //

	public enum CGType
	{
		EXTRAVISIT,
		BDAY,
		SPECIAL,
	}

	/// <summary>
	/// One entry of the per-senpai CG list built by _CGSetupPerSenpai. label is the tile caption
	/// and enabled picks full or faded tile colour. countForType is the entry's position among
	/// entries of its own type, later passed to _OnSecondCGPress as the CG number.
	/// </summary>
	private struct CGStruct
	{
		public CGType cgType;
		public string label;
		public bool enabled;
		public int countForType;
	}

	/// <summary>
	/// Child popup for picking one of four names for the selected senpai. It receives the name
	/// popup transform and reads the names of the character at the static m_currSelectedIndex.
	/// While open it moves the static m_charObj to the popup's "new char pos" marker. On close it
	/// saves the chosen index through DataManager and puts the character back.
	/// </summary>
	private class ChangeSenpaiNameScene : Scene
	{
		/// <summary>
		/// Root of the name popup passed in as the only parameter. It doubles as the initialisation
		/// flag checked by _HasInitializeScene.
		/// </summary>
		private Transform m_popupTrans = null;

		private SVGRenderer m_nameOneRend = null;
		private SVGRenderer m_nameTwoRend = null;
		private SVGRenderer m_nameThreeRend = null;
		private SVGRenderer m_nameFourRend = null;

		private TMPro.TextMeshPro m_nameOneTMP = null;
		private TMPro.TextMeshPro m_nameTwoTMP = null;
		private TMPro.TextMeshPro m_nameThreeTMP = null;
		private TMPro.TextMeshPro m_nameFourTMP = null;

		private TMPro.TextMeshPro m_doneButtonTMP;
		private TMPro.TextMeshPro m_doneButtonTMP2;

		/// <summary>
		/// Slot number 0 to 3 of the highlighted name. It stays -1 until _OnNameChangePress runs,
		/// and _OnCloseNameChange saves whatever value it holds.
		/// </summary>
		private int m_selectedNameIndex = -1;
		/// <summary>
		/// World position of the popup's "new char pos" marker. The character is moved there while
		/// the popup is open.
		/// </summary>
		private Vector3 m_popupCharPos = Vector3.zero;

		/************************************/
		//		CONSTRUCTORS
		/************************************/

		public ChangeSenpaiNameScene() {}

		/************************************/
		//		PROTECTED FUNCTIONS
		/************************************/

		protected override void _InitializeScene(params object[] param)
		{
			// Expects exactly one argument, the popup transform sent by _OnChangeNameButtonPress.
			// Any other count leaves m_popupTrans null, so _HasInitializeScene reports the scene
			// as not initialised.
			if(param == null || param.Length != 1)
				return;

			m_popupTrans = (Transform)param[0];

			// The four name slots are children named "0" to "3". Each gets a button that passes
			// its own slot number to _OnNameChangePress, and each slot's background renderer and
			// text label are cached for highlighting.
			Transform name0 = m_popupTrans.FindChild("0");
			if(name0 != null)
			{
				UIButton btn = UILib.AddDefaultButton(name0, 
					delegate()
					{
						_OnNameChangePress(0);
					},
					true);
				// Hover animation is turned off because selection feedback comes only from
				// _OnNameChangePress swapping the slot graphic and text colour.
				btn.SetAnimation(UIButton.HoverAnimTypes.NONE);

				m_nameOneRend = name0.GetComponent<SVGRenderer>();
				m_nameOneTMP = name0.FindChild("text").GetComponent<TMPro.TextMeshPro>();
			}

			Transform name1 = m_popupTrans.FindChild("1");
			if(name1 != null)
			{
				UIButton btn = UILib.AddDefaultButton(name1, 
					delegate()
					{
						_OnNameChangePress(1);
					},
					true);
				btn.SetAnimation(UIButton.HoverAnimTypes.NONE);

				m_nameTwoRend = name1.GetComponent<SVGRenderer>();
				m_nameTwoTMP = name1.FindChild("text").GetComponent<TMPro.TextMeshPro>();
			}

			Transform name2 = m_popupTrans.FindChild("2");
			if(name2 != null)
			{
				UIButton btn = UILib.AddDefaultButton(name2, 
					delegate()
					{
						_OnNameChangePress(2);
					},
					true);
				btn.SetAnimation(UIButton.HoverAnimTypes.NONE);

				m_nameThreeRend = name2.GetComponent<SVGRenderer>();
				m_nameThreeTMP = name2.FindChild("text").GetComponent<TMPro.TextMeshPro>();
			}

			Transform name3 = m_popupTrans.FindChild("3");
			if(name3 != null)
			{
				UIButton btn = UILib.AddDefaultButton(name3, 
					delegate()
					{
						_OnNameChangePress(3);
					},
					true);
				btn.SetAnimation(UIButton.HoverAnimTypes.NONE);

				m_nameFourRend = name3.GetComponent<SVGRenderer>();
				m_nameFourTMP = name3.FindChild("text").GetComponent<TMPro.TextMeshPro>();
			}

			// Read once here. _OnCloseNameChange later resets the character to local zero under
			// its parent rather than to any saved position.
			m_popupCharPos = m_popupTrans.FindChild("new char pos").position;
			Transform doneBtn = m_popupTrans.FindChild("cancel button");
			if(doneBtn != null)
			{
				// The "cancel button" child acts as Done. Pressing it saves the selection and
				// closes, the same path the device back button takes.
				UIButton btn = UILib.AddDefaultButton(doneBtn, _OnCloseNameChange);
				btn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
								 btn_unpressed: ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));
				// The button carries two stacked labels, the outer "text" and the nested
				// "text/text". Both get the translated DONE word so either one can be the visible
				// one.
				Transform trans = doneBtn.FindChild("text");
				m_doneButtonTMP = trans.GetComponent<TMPro.TextMeshPro>();
				UtilityLib.ChangeText(m_doneButtonTMP, Translator.Translate(Translator.WordType.DONE));

				Transform trans2 = doneBtn.FindChild("text/text");
				m_doneButtonTMP2 = trans2.GetComponent<TMPro.TextMeshPro>();
				UtilityLib.ChangeText(m_doneButtonTMP2, Translator.Translate(Translator.WordType.DONE));

				MeshRenderer textMesh = trans.GetComponent<MeshRenderer>();

				// While pressed, the outer label drops from y 22.1 to 13.62, a shift of about 8.5,
				// and its mesh is hidden so only the nested label shows. Releasing restores the
				// position and the mesh.
				btn.HoverOffDeleg = delegate()
				{
					trans.localPosition = new Vector3(0f, 22.1f, 0f);
					textMesh.enabled = true;
				};

				btn.HoverOverDeleg = delegate()
				{
					trans.localPosition = new Vector3(0f, 13.62f, 0f);
					textMesh.enabled = false;
				};
			}

			// The character comes from the outer static selection. CharacterNames is read at
			// indices 0 to 3, one per slot that was found.
			Character character = CharacterManager.Instance.GetCharacterFromIndex(m_currSelectedIndex);
			if(m_nameOneTMP != null)
				m_nameOneTMP.text = character.CharacterNames[0];

			if(m_nameTwoTMP != null)
				m_nameTwoTMP.text = character.CharacterNames[1];

			if(m_nameThreeTMP != null)
				m_nameThreeTMP.text = character.CharacterNames[2];

			if(m_nameFourTMP != null)
				m_nameFourTMP.text = character.CharacterNames[3];

			// The shared character object is moved beside the popup while the names are chosen.
			m_charObj.transform.position = m_popupCharPos;

			// Pre-highlights the name already saved for this senpai. A saved value outside 0 to 3
			// falls to the switch's default case, so no slot is highlighted, but the value is
			// still stored.
			if(DataManager.Instance != null)
				_OnNameChangePress( DataManager.Instance.GetNameIndex(m_currSelectedIndex));

			// The popup is shown only after its labels and highlight are set, so the first visible
			// frame is complete.
			UtilityLib.SafeSetActive(m_popupObj, true);
		}

		/// <summary>
		/// Initialised means a popup transform was received. The slot and button fields may still
		/// be null if their children were missing.
		/// </summary>
		protected override bool _HasInitializeScene()
		{
			if(m_popupTrans == null)
				return false;

			return true;
		}

		/************************************/
		//		PRIVATE FUNCTIONS
		/************************************/

		/**
		 * Sets highlight coloring for the selected name. 
		 * 
		 * @param	index	The clicked name index.
		 */
		private void _OnNameChangePress(int index)
		{
			// Every slot is first reset to the plain graphic and normal text colour. After the
			// switch, exactly one slot is highlighted, or none for an index outside 0 to 3.
			m_nameOneRend.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.NameChangeButton);
			m_nameTwoRend.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.NameChangeButton);
			m_nameThreeRend.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.NameChangeButton);
			m_nameFourRend.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.NameChangeButton);

			m_nameOneTMP.color = GameParam.TEXT_COLOR;
			m_nameTwoTMP.color = GameParam.TEXT_COLOR;
			m_nameThreeTMP.color = GameParam.TEXT_COLOR;
			m_nameFourTMP.color = GameParam.TEXT_COLOR;

			switch(index)
			{
			case 0:
				{
					m_nameOneRend.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.NameChangeButtonPress);
					m_nameOneTMP.color = GameParam.TEXT_COLOR3;
					break;
				}
			case 1:
				{
					m_nameTwoRend.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.NameChangeButtonPress);
					m_nameTwoTMP.color = GameParam.TEXT_COLOR3;
					break;
				}
			case 2:
				{
					m_nameThreeRend.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.NameChangeButtonPress);
					m_nameThreeTMP.color = GameParam.TEXT_COLOR3;
					break;
				}
			case 3:
				{
					m_nameFourRend.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.NameChangeButtonPress);
					m_nameFourTMP.color = GameParam.TEXT_COLOR3;
					break;
				}
			default:
				break;
			}

			// Stored even when no slot matched, so the value saved on close is the last index
			// requested, not necessarily a highlighted one.
			m_selectedNameIndex = index;
		}

		/**
		* Do what the done button does.
		* 
		*/
		public override void OnDeviceBackButtonPress()
		{
			// Plays the cancel sound, then runs the same save-and-close path as Done. A back press
			// therefore also plays the confirm sound from _OnCloseNameChange and keeps the
			// highlighted name.
			if(SoundManager.Instance != null)
				SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
			_OnCloseNameChange();
		}

		/**
		 * Saves the chosen name and closes the popup.
		 * 
		 */
		private void _OnCloseNameChange()
		{
			// Saves the name index against the outer class's selected senpai before anything is
			// hidden. This runs for both Done and the device back button.
			DataManager.Instance.SaveNameIndex(m_currSelectedIndex, m_selectedNameIndex);
			UtilityLib.SafeSetActive(m_popupObj, false);
			// Puts the character back at local zero under its parent, which is the info panel's
			// char root when the popup was opened from the change-name button.
			m_charObj.transform.localPosition = Vector3.zero;
			
			Character character = CharacterManager.Instance.GetCharacterFromIndex(m_currSelectedIndex);

			// Refreshes the outer screen's name label from the character after the save, when that
			// TextMesh is present.
			if(m_nameTextMesh != null)
				m_nameTextMesh.text = character.CharacterName;

			// Pops this popup scene, which leads SceneManager to unpause the senpai screen
			// underneath.
			if(SceneManager.Instance != null)
				SceneManager.Instance.ExitCurrentScene();

			if(SoundManager.Instance != null)
				SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
		}
	}

	/// <summary>
	/// Child popup that confirms a costume purchase. It receives the closet popup root, the
	/// CharacterCostume being bought and its costume index. Confirming deducts gems or coins,
	/// records the costume count as 1 and sets the outer static m_isPurchase flag so _UnpauseScene
	/// plays the star animation. It then closes through the cancel path.
	/// </summary>
	private class ClosetConfirmPopupScene:Scene
	{
		/************************************/
		//		NESTED CLASSES
		/************************************/
		public delegate void OnDeleteDeleg();

		/************************************/
		//		PRIVATE MEMBERS
		/************************************/
		GameObject m_root = null;
		/// <summary>
		/// Default-constructed placeholder, replaced by the costume passed in param[1] during
		/// initialisation.
		/// </summary>
		CharacterCostume m_charCos = new CharacterCostume();

		TMPro.TextMeshPro m_frameTitle = null;

		/************************************/
		//		CONSTRUCTORS
		/************************************/

		public ClosetConfirmPopupScene() {}

		/************************************/
		//		PROTECTED FUNCTIONS
		/************************************/
		protected override void _InitializeScene(params object[] param)
		{
			// Expects exactly the three arguments _OnClosetBuyButtonPress passes: the popup
			// GameObject, the CharacterCostume and the int costume index. Any other count leaves
			// m_root null and the scene uninitialised.
			if(param.Length != 3)
				return;

			m_root = (GameObject)param[0];
			m_charCos = (CharacterCostume)param[1];
			// The costume index is used only to pick the preview image passed to
			// CharacterCostume.SetPreview below.
			int equippIndicies = (int)param[2];

			if(m_root == null)
				return;
			
			Transform frameTitle = m_root.transform.FindChild("popup/text");
			if(frameTitle != null)
			{
				m_frameTitle = frameTitle.GetComponent<TMPro.TextMeshPro>();
				UtilityLib.ChangeText(m_frameTitle, Translator.Translate(Translator.WordType.SHOPLABEL1));
			}

			Transform tr = m_root.transform.FindChild("spriteObj");
			SpriteRenderer ren = tr.GetComponent<SpriteRenderer>();

			if(ren != null)
			{
				// Head previews sit 20 units higher than body previews, at 59 rather than 79 below
				// the preview's parent origin.
				if(m_charCos.CostumeType == CharacterCostume.Types.HEAD)
					tr.localPosition = Vector3.down*59f;
				else
					tr.localPosition = Vector3.down*79f;

				CharacterCostume.SetPreview(ren,
											m_charCos.CharacterIndex, 
											m_charCos.CostumeType, 
											equippIndicies, 
											0);
			}

			Transform priceIcon = m_root.transform.FindChild("buy button/text/icon");
			SVGRenderer iconRend = priceIcon.GetComponent<SVGRenderer>();
			TMPro.TextMeshPro cancelText = m_root.transform.FindChild ("cancel button/text").GetComponent<TMPro.TextMeshPro> ();
			UtilityLib.ChangeText(cancelText, Translator.Translate(Translator.WordType.CANCEL));
			TMPro.TextMeshPro cancelText2 = m_root.transform.FindChild ("cancel button/text/text").GetComponent<TMPro.TextMeshPro> ();
			UtilityLib.ChangeText(cancelText2, Translator.Translate(Translator.WordType.CANCEL));

			TMPro.TextMeshPro priceText = m_root.transform.FindChild("buy button/text").GetComponent<TMPro.TextMeshPro>();
			TMPro.TextMeshPro priceText2 = m_root.transform.FindChild("buy button/text/text").GetComponent<TMPro.TextMeshPro>();
			// The price is written to both stacked labels so either one can be showing.
			if(priceText != null)
				priceText.text = m_charCos.Cost.ToString();
			
			if(priceText2 != null)
				priceText2.text = m_charCos.Cost.ToString();

			// The body label hangs under the preview sprite. Its translated template contains a
			// "(costume name)" placeholder that is replaced with the costume's name.
			TMPro.TextMeshPro bodyLabel = ren.transform.FindChild("label").GetComponent<TMPro.TextMeshPro>();

			if(bodyLabel != null)
			{
				bodyLabel.text = Translator.Translate(Translator.WordType.EXTRA67)
					.Replace("(costume name)", m_charCos.CostumeName);
			}

			// The currency icon follows IsGemBuyable, the same flag _OnConfirmButtonPress uses to
			// choose between gems and coins.
			if(!m_charCos.IsGemBuyable)
				iconRend.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.IconCoin);
			else
				iconRend.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.IconGem);

			m_root.gameObject.SetActive(true);

			// The background is scaled to the full screen size so it covers everything behind the
			// popup.
			Transform bg = m_root.transform.FindChild ("bg");
			UtilityLib.SetLossyScale (bg, 
										new Vector3 (UnityEngine.Screen.width, UnityEngine.Screen.height, 1f));

			// cancelTrans holds the "buy button" child and doneTrans the "cancel button" child.
			// The cancel child closes through OnDeviceBackButtonPress; the buy child confirms
			// through _OnConfirmButtonPress.
			Transform cancelTrans = m_root.transform.FindChild("buy button");
			Transform doneTrans = m_root.transform.FindChild("cancel button");

			if(doneTrans != null)
			{
				UIButton btn = UILib.AddDefaultButton(doneTrans, OnDeviceBackButtonPress);
				btn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
					btn_unpressed: ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));
				Transform textTrans = doneTrans.FindChild("text");
				MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();

				// While pressed, the label drops from y 21 to 13.48 and its mesh hides so the
				// nested label shows. Releasing restores both.
				btn.HoverOffDeleg = delegate()
				{
					textTrans.localPosition = new Vector3(0f, 21f, 0f);
					textMesh.enabled = true;
				};

				btn.HoverOverDeleg = delegate()
				{
					textTrans.localPosition = new Vector3(0f, 13.48f, 0f);
					textMesh.enabled = false;
				};

				// During the costume tutorial the cancel button is drawn held down and disabled,
				// so only buy can be pressed. The outer screen's static finger flickers and glides
				// to the buy button, and the blinker jumps there.
				if(GameParam.IsCostumeTutorial)
				{
					btn.NotifyButtonDownIsHovering(true);
					btn.IsEnabled = false;

					AnimationLib.FlickerColorAlpha(m_fingerObj.GetComponent<SVGRenderer>(), 7f, float.MaxValue);
					AnimationLib.LerpWorldPosGameObject(m_fingerObj, cancelTrans.transform.position, 1f, false);
					AnimationLib.FlickerColorAlpha(m_blinkerObj.GetComponent<SpriteRenderer>(), 7f);
					m_blinkerObj.transform.position = cancelTrans.transform.position;
				}
			}
			if(cancelTrans != null)
			{
				UIButton btn = UILib.AddDefaultButton(cancelTrans, _OnConfirmButtonPress);
				btn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
					btn_unpressed: ResourceLoader.GetResource(SVGAssetID.RedButtonPress));
				Transform textTrans = cancelTrans.FindChild("text");
				MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();

				// Same press shift as the cancel label, from y 21 to 13.48, but at x 35.2, where
				// this label sits on the buy button.
				btn.HoverOffDeleg = delegate()
				{
					textTrans.localPosition = new Vector3(35.2f, 21f, 0f);
					textMesh.enabled = true;
				};

				btn.HoverOverDeleg = delegate()
				{
					textTrans.localPosition = new Vector3(35.2f, 13.48f, 0f);
					textMesh.enabled = false;
				};
			}
		}

		/**
		* Do what the cancel button does.
		* 
		*/
		public override void OnDeviceBackButtonPress()
		{
			// Shared by the cancel button, the device back button and the end of a confirmed
			// purchase. It hides the popup root and pops this scene.
			if(SoundManager.Instance != null)
				SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
			m_root.gameObject.SetActive(false);

			if(SceneManager.Instance != null)
				SceneManager.Instance.ExitCurrentScene();
		}

		/// <summary>
		/// Only the popup root is required. Missing children are skipped or dereferenced during
		/// _InitializeScene itself.
		/// </summary>
		protected override bool _HasInitializeScene()
		{
			if(UtilityLib.CheckIfOneIsNull(new object[]{	m_root}))
				return false;
			
			return true;
		}

		/************************************/
		//		PRIVATE FUNCTIONS
		/************************************/

		/**
		* Pays for the costume, marks it as owned and closes the popup.
		* 
		*/
		private void _OnConfirmButtonPress()
		{
			// Raised before any currency changes. The outer _UnpauseScene reads it after this
			// popup exits, plays the star animation on the selected slot and clears it.
			m_isPurchase = true;

			// Deducts the currency that matches the costume's icon, gems when IsGemBuyable is set
			// and coins otherwise, by the costume's Cost.
			if(m_charCos.IsGemBuyable)
				DataManager.Instance.DecreaseGems(m_charCos.Cost);
			else
				DataManager.Instance.DecreaseCoins(m_charCos.Cost);

			// Records a count of 1 for the costume's database index in DataManager.
			DataManager.Instance.SetCostumeCount(m_charCos.DatabaseIndex, 1);
			
			SoundManager.Instance.PlaySFX(SoundManager.SfxID.Buy);

			// Closes through the cancel path, so a purchase plays the Buy sound followed by the
			// Cancel sound.
			OnDeviceBackButtonPress();
		}
	}

	/************************************/
	//		PRIVATE CLASS
	/************************************/
	private class ImageUIObj
	{
		/// <summary>
		/// Public so the outer scene can use the cell's position for the tutorial finger and parent
		/// the boyfriend marker under it.
		/// </summary>
		public Transform m_trans;
		private SVGRenderer m_iconRend;
		private GameObject m_highlightObj;
		private SVGRenderer m_heartRend;

		/// <summary>
		/// The icon graphic the prefab starts with, captured in the constructor before any SetIcon
		/// call. SetIcon(null) restores it for senpai the player has not met.
		/// </summary>
		private SVGAsset m_unknownIcon;
		private TMPro.TextMeshPro m_nameTMP;
		private TMPro.TextMeshPro m_labelTMP;

		/// <summary>
		/// Zero-based cell position on the page, fixed at construction. It stays -1 when the
		/// constructor got a null root.
		/// </summary>
		private int m_index = -1;

		/************************************/
		//		PUBLIC FUNCTIONS
		/************************************/

		public ImageUIObj(Transform root, int index)
		{
			// With a null root the object keeps only its default null fields; the null-checked
			// setters below then do nothing.
			if(root == null)
				return;

			m_trans = root;
			m_index = index;
			m_iconRend = root.FindChild("icon").GetComponent<SVGRenderer>();
			m_unknownIcon = m_iconRend.vectorGraphics;
			m_highlightObj = root.FindChild("onselect").gameObject;
			m_heartRend = root.FindChild("GameObject/heart").GetComponent<SVGRenderer>();
			m_nameTMP = root.FindChild("GameObject/nameTMP").GetComponent<TMPro.TextMeshPro>();
			m_labelTMP = root.FindChild("GameObject/labelTMP").GetComponent<TMPro.TextMeshPro>();
			
			// Clears the cell's texts, highlight and heart colour right after the children are
			// cached.
			ResetToDefault(true);
		}

		/// <summary>
		/// Clears the highlight, name and label and sets the heart to the tier-0 colour. The icon
		/// is left untouched; isIconIncluded is not read.
		/// </summary>
		public void ResetToDefault(bool isIconIncluded = true)
		{
			m_highlightObj.SetActive(false);
			m_heartRend.color = GameParam.GetHeartColor(0);
			m_nameTMP.text = string.Empty;
			m_labelTMP.text = string.Empty;
		}

		public int GetIndex()
		{
			return m_index;
		}

		public void SetActive(bool isActive)
		{
			if(m_trans != null)
				m_trans.gameObject.SetActive(isActive);
		}

		public void SetIconColor(Color newColor)
		{
			if(m_iconRend != null)
				m_iconRend.color = newColor;
		}

		/**
		 * Sets new icon. If null is passed in, then it assumes user does not know the senpai. Passing in an asset means the label will have normal positioning
		 * to adjust for longer names. Passing null, assumes unknown and readjust accordingly.
		 * 
		 * @param	asset 	Incoming asset.
		 */
		public void SetIcon(SVGAsset asset)
		{
			// Known faces are shrunk to 0.75 and moved down to y -20.57 so the face sits low in
			// the frame. The unknown placeholder goes back to full scale at y 28.25.
			if(m_iconRend == null)
				return;

			if(asset == null)
			{
				m_iconRend.transform.localPosition = Vector3.up*28.25f;
				m_iconRend.transform.localScale = Vector3.one;
				m_iconRend.vectorGraphics = m_unknownIcon;
			}
			else
			{
				m_iconRend.transform.localPosition = Vector3.down*20.57f;
				m_iconRend.transform.localScale = Vector3.one*0.75f;
				m_iconRend.vectorGraphics = asset;
			}
		}

		public void SetName(string newName)
		{
			if(m_nameTMP != null)
				m_nameTMP.text = newName;
		}

		public void SetLabel(string newLabel)
		{
			if(m_labelTMP != null)
				m_labelTMP.text = newLabel;
		}

		public void SetHighlightActive(bool isActive)
		{
			if(m_highlightObj != null)
				m_highlightObj.SetActive(isActive);
		}

		/// <summary>
		/// activeInHierarchy is false whenever the cell or a parent is hidden, so this reports
		/// false for a hidden cell even if its highlight flag is set.
		/// </summary>
		public bool IsHighlightActive()
		{
			if(m_highlightObj != null)
				return m_highlightObj.activeInHierarchy;

			return false;
		}

		/**
		 * Sets heart color.
		 * 
		 * @param	level	The heart tier index.
		 */
		public void SetHeartLevel(int level)
		{
			// Tier colours come from GameParam.GetHeartColor; _PopulateImages passes the
			// character's InterestLevel.
			if(m_heartRend != null)
				m_heartRend.color = GameParam.GetHeartColor(level);
		}
	}

	/// <summary>
	/// Costume tutorial steps in the order they are reached. NONE means no tutorial. END is set by
	/// the use button, and END2 once the tutorial is recorded as done and the scene starts exiting.
	/// </summary>
	private enum TutorialState
	{
		POPUP_1,
		POINT_TO_FIRST,
		POINT_TO_CLOSET,
		POINT_TO_OUTFIT,
		POINT_TO_BUY,
		POINT_TO_USE,
		END,
		END2,
		NONE,
	}
	/********************************/
	//		CONST
	/********************************/
	private const int SENPAI_PER_PAGE = 8;
	/// <summary>
	/// Local x range of the love meter's clip mask. _ShowLove maps a fill fraction from 0 to 1
	/// linearly into it: 0.5 gives (383.2 - 72.4) * 0.5 + 72.4 = 227.8.
	/// </summary>
	private const float CLIP_MIN_POS = 72.4f;
	private const float CLIP_MAX_POS = 383.2f;

	/********************************/
	//		MEMBERS
	/********************************/
	private static SenpaiScene m_instance = null;
	/// <summary>
	/// Static so both nested popups can read it. It holds a CharacterIndex, not a list position,
	/// and keeps its value between instances of this scene.
	/// </summary>
	private static int m_currSelectedIndex = -1;

	/// <summary>
	/// Set to POPUP_1 at initialisation when GameParam.IsCostumeTutorial is on and SceneManager
	/// exists. Most handlers check it first and return early outside the expected step.
	/// </summary>
	private TutorialState m_currState = TutorialState.NONE;

	// TOP LEVEL
	private int m_currPageIndex = 0;
	/// <summary>
	/// Overwritten at initialisation with the ceiling of the effective character count over
	/// SENPAI_PER_PAGE: 17 characters give ceil(2.125) = 3 pages.
	/// </summary>
	private int MAX_PAGES = 3;
	private GameObject m_rootObj = null;
	private GameObject m_infoObj = null;
	private GameObject m_listObj = null;

	// LOVE VARS
	private GameObject m_loveObj = null;
	private GameObject m_nonLoveObj = null;
	private GameObject m_superLoveObj = null;
	private TMPro.TextMeshPro m_superLoveTMP = null;
	private GameObject m_normalLoveObj = null;
	private GameObject m_bgRedObj = null;
	private Transform m_loveClipTrans = null;
	private SVGRenderer m_loveMeterHeart = null;
	private SVGRenderer m_loveMeterFill = null;
	/// <summary>
	/// Bronze, silver and gold heart graphics at indices 0, 1 and 2, captured from hidden children
	/// of the meter so _ShowLove can swap tiers by index.
	/// </summary>
	private SVGAsset[] m_loveMeterHearts = new SVGAsset[3];
	/// <summary>
	/// Fill graphics in the same bronze, silver, gold order as m_loveMeterHearts.
	/// </summary>
	private SVGAsset[] m_loveMeterFills = new SVGAsset[3];
	
	// CLOSET VARS
	private GameObject m_closetPopupObj = null;
	/// <summary>
	/// Event popup shown over the closet until its OK button stores the PlayerPrefs flag. While it
	/// is active, _OnClosetItemPress ignores every press.
	/// </summary>
	private GameObject m_closetTanabataPopup = null;
	private GameObject m_closetObj = null;
	private GameObject m_closetInfoObjs = null;
	/// <summary>
	/// Six closet slots per page, filled from root children "0" to "5". The preview, ribbon and tag
	/// arrays run in parallel to it.
	/// </summary>
	private SVGRenderer[] m_closetItemList = null;
	private SpriteRenderer[] m_closetItemPreviewList = null;
	private Transform[] m_closetItemNewRibbon = null;
	private Transform[] m_closetItemInterTag = null;
	private GameObject m_closetStar = null;
	private GameObject m_closetMultiplePage = null;
	private Transform m_closetPageCircle = null;
	private GameObject m_closetPage3 = null;
	private GameObject m_closetPage4 = null;

	/// <summary>
	/// Current closet page. _PopulateCloset adds its pageIndex argument to it and wraps the result
	/// into 0 to numPages - 1.
	/// </summary>
	private int m_closetPageIndex = 0;
	/// <summary>
	/// Selected slot 0 to 5 on the current page, or -1 for none. _OnClosetItemPress compares a
	/// press against it to tell a second press on the same slot from a new selection.
	/// </summary>
	private int m_currClosetSelIndex = -1;
	/// <summary>
	/// Tag with two alternative buttons, "btn_interact" and "alt". The closet code shows one or the
	/// other depending on which kind of outfit is selected or equipped.
	/// </summary>
	private GameObject m_closetOuterInterTag = null;

	/// <summary>
	/// -1 when idle. ShowSenpaiCloset sets it to -2, and _PopulateCloset then stores the first
	/// matching slot index in it. Any value of 0 or more makes the back button leave the whole
	/// scene.
	/// </summary>
	private int m_halloweenToCenter = -1;
	/// <summary>
	/// Same -1, -2 and slot protocol as m_halloweenToCenter, used by ShowSenpaiHeadgearCloset for
	/// head costumes.
	/// </summary>
	private int m_halloweenToCenter2 = -1;

	/// <summary>
	/// Costume index of the equipped item for the kind being shown. The slot is this value mod 6
	/// and the page is this value divided by 6.
	/// </summary>
	private int m_closetEquipIndex = 0;
	/// <summary>
	/// Last coin count written to the label. -1 ensures the first _UpdateCounts call writes a
	/// value.
	/// </summary>
	private int m_oldCoins = -1;
	private int m_oldGems = -1;

	/// <summary>
	/// Highlight graphic for the selected slot, loaded by resource path. The unpressed graphic is
	/// whatever slot 0 started with.
	/// </summary>
	private SVGAsset m_closetPressedSVG = null;
	private SVGAsset m_closetUnpressedSVG = null;

	private CharacterCostume.Types m_currClosetShown = CharacterCostume.Types.BODY;

	/// <summary>
	/// Star burst played over a slot after a purchase. It is kept at scale zero except during the
	/// animation started in _UnpauseScene.
	/// </summary>
	private GameObject m_starAnimObj = null;
	private AnimationBehavior m_starAnim = null;
	
	private UIButton m_closetCostumeButton = null;
	private UIButton m_closetHeadButton = null;
	private UIButton m_closetStarButton = null;
	private UIButton m_closetBuyButton = null;
	private SVGRenderer m_closetBuyIconRend = null;
	private UIButton m_closetUseBuyButton = null;

	/// <summary>
	/// Unpressed and pressed graphics shared by the info, closet and love tabs. The closet tab's
	/// own starting graphic serves as the unpressed state for all three.
	/// </summary>
	private SVGAsset m_unpressedSVG = null;
	private SVGAsset m_pressedSVG = null;
	private SVGRenderer m_closetButtonRend = null;
	private SVGRenderer m_infoButtonRend = null;
	private SVGRenderer m_loveButtonRend = null;

	private UIButton m_interactionButton = null;

	private SVGRenderer m_noCGRend = null;
	private SVGRenderer m_noNoteRend = null;

	/// <summary>
	/// Zero-based page of the love panel's CG tiles, four per page.
	/// </summary>
	private int m_newCGPageNumber = 0;
	private Transform m_newCGRightBtn = null;
	private Transform m_newCGLeftBtn = null;
	private SVGRenderer[] m_newCGRenderers = null;
	private SVGRenderer[] m_newCGRendererSubIcons = null;
	private TMPro.TextMeshPro[] m_newCGLabels = null;
	private UIButton[] m_newCGButtons = null;
	private SVGRenderer[] m_newNoteRenderers = null;
	private UIButton[] m_newNoteButtons = null;

	/// <summary>
	/// Number of entries in m_CGStructArray for the current senpai, set by _CGSetupPerSenpai.
	/// </summary>
	private int m_CGCountForCurrSenpai = 0;
	private CGStruct[] m_CGStructArray = null;
	private Transform m_closetCharRoot = null;

	/// <summary>
	/// Static tutorial pointer, shared with ClosetConfirmPopupScene so that popup can point at its
	/// own buy button.
	/// </summary>
	public static GameObject m_fingerObj = null;
	public static GameObject m_blinkerObj = null;
	/// <summary>
	/// Set by ClosetConfirmPopupScene on a confirmed purchase and consumed by _UnpauseScene.
	/// </summary>
	public static bool m_isPurchase = false;
	private SpriteRenderer m_tutBGRend = null;
	private GameObject m_changeNameButtonObj = null;
	/// <summary>
	/// Static so ChangeSenpaiNameScene can move it. There is at most one instance at a time; every
	/// rebuild destroys the previous one first.
	/// </summary>
	private static GameObject m_charObj = null;
	private SVGRenderer[] m_charRends = null;

	/// <summary>
	/// Eight reusable portrait cells. Paging re-fills them through _PopulateImages instead of
	/// creating new ones.
	/// </summary>
	private ImageUIObj[] m_uiObjs = null;
	/// <summary>
	/// Button per cell. During the tutorial only cell 0 gets one and the others stay null.
	/// </summary>
	private UIButton[] m_uiButtons = null;
	private Transform m_boyFriendMarker = null;
	private TMPro.TextMeshPro m_pageTextTMP = null;

	private TMPro.TextMeshPro m_nameFrameTitleTMP = null;
	private TMPro.TextMeshPro m_loveMeterRibbonTMP = null;
	private TMPro.TextMeshPro m_CGRibbonTMP = null;
	private TMPro.TextMeshPro m_noCGLabelTMP = null;
	private TMPro.TextMeshPro m_noNotesLabelTMP = null;
	private TMPro.TextMeshPro m_instructionForNoLoveTMP = null;

	private SpriteRenderer m_photoOneRend = null;
	private SpriteRenderer m_photoTwoRend = null;
	/// <summary>
	/// Static so ChangeSenpaiNameScene can update it. Every use is guarded by a null check.
	/// </summary>
	private static TextMesh m_nameTextMesh = null;
	private Transform m_charRoot = null;
	private SVGRenderer[] m_heartRends = null;
	private SVGRenderer[] m_collRends = null;
	private UIButton[] m_collButtons = null;
	private SpriteRenderer[] m_favItemRends = null;
	private TMPro.TextMeshPro m_descriptionTextTMP = null;
	private TMPro.TextMeshPro m_birthdayTextTMP = null;
	private TMPro.TextMeshPro m_heightTextTMP = null;
	private TMPro.TextMeshPro m_classTextTMP = null;
	private TMPro.TextMeshPro m_nameTextTMP = null;
	private TMPro.TextMeshPro m_visitCountTextTMP = null;
	private Transform m_bfIcon = null;
	private TMPro.TextMeshPro m_loveTimeTMP = null;
	private TMPro.TextMeshPro m_loveLevelTMP = null;
	/// <summary>
	/// Set from the second initialisation parameter. While true, most navigation handlers return
	/// early so the player can only follow the pointer.
	/// </summary>
	private bool m_isLoveTutorial = false;

	private TMPro.TextMeshPro m_closetBuyButtonTMP = null;
	private TMPro.TextMeshPro m_closetBuyButtonTMP2 = null;
	private TMPro.TextMeshPro m_closetUseButtonTMP = null;
	private TMPro.TextMeshPro m_closetUseButtonTMP2 = null;
	private TMPro.TextMeshPro m_closetCostumeNameTMP = null;
	private TMPro.TextMeshPro m_closetTitleTMP = null;
	private TMPro.TextMeshPro m_coinTextTMP = null;
	private TMPro.TextMeshPro m_gemTextTMP = null;

	private static GameObject m_popupObj = null;

	private TMPro.TextMeshPro m_screenTitleTMP = null;

	// CONTENT
	private TMPro.TextMeshPro m_bdayLabelTMP = null;
	private TMPro.TextMeshPro m_nameLabelTMP = null;
	private TMPro.TextMeshPro m_heightLabelTMP = null;
	private TMPro.TextMeshPro m_itemsLabelTMP = null;
	private TMPro.TextMeshPro m_collectibleLabelTMP = null;
	private TMPro.TextMeshPro m_snapshotsLabelTMP = null;
	private TMPro.TextMeshPro m_visitsLabelTMP = null;
	private TMPro.TextMeshPro m_viewMoreTMP = null;

	/// <summary>
	/// Collects the screen's TextMeshPro labels as they are found. A null can be added when an
	/// editable-text child is missing, because those adds are not guarded.
	/// </summary>
	private List<TMPro.TextMeshPro> m_TMPList = new List<TMPro.TextMeshPro>();

	/// <summary>
	/// Screen x where the current touch began. 0 means no swipe is being tracked.
	/// </summary>
	private float m_startSwipePos = 0f;

	/********************************/
	//		PROPERTIES
	/********************************/
	public static SenpaiScene Instance
	{
		get { return m_instance; }
	}

	/********************************/
	//		PROTECTED FUNCTIONS
	/********************************/
	protected override void _InitializeScene(params object[] param)
	{
		// Set before anything can fail, so Instance is valid even if the root prefab does not
		// load.
		m_instance = this;

		if(GoogleAnalyticsV3.instance != null)
		{
			GoogleAnalyticsV3.instance.LogScreen("Senpai List Screen");
		}

		// Every other lookup hangs off this prefab. If it is missing the method stops, and
		// _HasInitializeScene keeps reporting false.
		m_rootObj = ResourceLoader.GetResource(PrefabID.SenpaiRoot);

		if(m_rootObj == null)
			return;

		#region INTRO TUT
		// Game Objects
		Transform fingerTrans = m_rootObj.transform.FindChild("finger");
		
		if(fingerTrans != null)
			m_fingerObj = fingerTrans.gameObject;

		Transform blinkerTrans = m_rootObj.transform.FindChild("blinker");
		
		if(blinkerTrans != null)
			m_blinkerObj = blinkerTrans.gameObject;
		// Start tutorial if IsTutorial in GameParams is active
		bool tutActive = GameParam.IsCostumeTutorial;

		// The tutorial starts only when SceneManager exists, because the first step pushes a popup
		// scene at the end of this method.
		if(tutActive && SceneManager.Instance != null)
		{
			m_currState = TutorialState.POPUP_1;
		}
		#endregion

		#region GLOBALS
		// Param
		int charIndicesToDisplay = -1;

		// One parameter is a CharacterIndex whose info panel opens at once. Two parameters add the
		// love-tutorial flag.
		if(param != null && param.Length == 1)
			charIndicesToDisplay = (int)param[0];

		if(param != null && param.Length == 2)
		{
			charIndicesToDisplay = (int)param[0];
			m_isLoveTutorial = (bool)param[1];
		}
		#endregion

		#region SENPAI LIST
		// Top Level
		MAX_PAGES = Mathf.CeilToInt(CharacterManager.Instance.EffectiveCharacterList.Count / (float)SENPAI_PER_PAGE);

		UILib.AutoPositionOnScreen(m_rootObj);

		Transform titleLabel = m_rootObj.transform.FindChild("UPPER_CENTER/label");
		
		if(titleLabel != null)
		{
			m_screenTitleTMP = titleLabel.GetComponent<TMPro.TextMeshPro>();
			UtilityLib.ChangeText(m_screenTitleTMP, Translator.Translate(Translator.WordType.MENU1));
			m_TMPList.Add(m_screenTitleTMP);
		}

		Transform infoTrans = m_rootObj.transform.FindChild("Info");
		Transform listObjTrans = m_rootObj.transform.FindChild("List");
		Transform closetTrans = m_rootObj.transform.FindChild("Closet");
		Transform loveTrans = m_rootObj.transform.FindChild("Love");
		Transform noLoveTrans = m_rootObj.transform.FindChild("No Love");
		Transform infoClosetObjs = m_rootObj.transform.FindChild("Info Closet");
		Transform bgTrans = m_rootObj.transform.FindChild("bg");
		Transform bgtutTrans = m_rootObj.transform.FindChild("bgtut");

		// Tutorial dimmer scaled to cover the full screen. _UnpauseScene fades it in to 0.8 alpha
		// at the first tutorial step.
		if(bgtutTrans != null)
		{
			UtilityLib.SetLossyScale(bgtutTrans,new Vector3(UnityEngine.Screen.width, UnityEngine.Screen.height, 1f));
			m_tutBGRend = bgtutTrans.GetComponent<SpriteRenderer>();
		}
		
		// Holder for the character on the info panel. _ShowLove moves it into the love panel and
		// _ShowInfo moves it back.
		m_charRoot = infoTrans.FindChild("char prefab root");

		UtilityLib.SetLossyScale(bgTrans, new Vector3(UnityEngine.Screen.width, UnityEngine.Screen.height, 1f));

		// True once the player dismissed the event popup. It is forced true outside the event.
		// When it stays false, the popup is shown and the closet is opened for character 0 at the
		// end of this method.
		bool hasClosetInter = PlayerPrefs.HasKey("hasShownTanabataCostumePop") &&
			PlayerPrefs.GetInt("hasShownTanabataCostumePop") == 1;

		if(closetTrans != null)
		{
			Transform popup = closetTrans.FindChild("costumePopUp");
			m_closetTanabataPopup = popup.gameObject;
			Transform bg = popup.FindChild("bg");

			UtilityLib.SetLossyScale(bg, new Vector3(UnityEngine.Screen.width, UnityEngine.Screen.height, 1f));

			Transform okButton = popup.FindChild("ok button");

			if(okButton != null)
			{
				// Dismissing the popup hides it and stores the flag in PlayerPrefs immediately, so
				// the popup is not shown again.
				UIButton btn = UILib.AddDefaultButton(okButton, delegate()
				{
					UtilityLib.SafeSetActive(m_closetTanabataPopup, false);
					PlayerPrefs.SetInt("hasShownTanabataCostumePop", 1);
					PlayerPrefs.Save();
				});
				btn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
					btn_unpressed: ResourceLoader.GetResource(SVGAssetID.BlueLongButtonPress));
			}

			if(!GameParam.IsTanabataEvent)
				hasClosetInter = true;

			UtilityLib.SafeSetActive(popup, !hasClosetInter);

			// The tutorial's own intro popup takes priority, so the event popup stays hidden
			// during it.
			if(m_currState == TutorialState.POPUP_1)
				UtilityLib.SafeSetActive(popup, false);

			// Confirmation popup root, later handed to ClosetConfirmPopupScene as its first
			// parameter.
			Transform popupTrans = closetTrans.FindChild("Popup");
			m_closetPopupObj = popupTrans.gameObject;
			m_closetPopupObj.SetActive(false);

			// UI Positioning
			UILib.PositionOnScreen(closetTrans, UILib.ScreenPosition.MIDDLE_CENTER);

			UILib.AutoPositionOnScreen(closetTrans);

			m_closetCharRoot = closetTrans.FindChild("char prefab root");
			m_coinTextTMP = closetTrans.FindChild("LOWER_LEFT/coin/text").GetComponent<TMPro.TextMeshPro>();
			m_gemTextTMP = closetTrans.FindChild("LOWER_LEFT/gem/text").GetComponent<TMPro.TextMeshPro>();
			AnimationLib.AddSparkleAnimations(closetTrans.FindChild("LOWER_LEFT/coin/sparkle root").gameObject, 1f, 3f);
			AnimationLib.AddSparkleAnimations(closetTrans.FindChild("LOWER_LEFT/gem/sparkle root").gameObject, 1f, 3f);
			// The first call writes the coin and gem counts directly instead of running the
			// counting animation.
			_UpdateCounts(true);

			m_closetCostumeNameTMP = closetTrans.FindChild("itemName").GetComponent<TMPro.TextMeshPro>();
			m_TMPList.Add(m_closetCostumeNameTMP);
			m_closetTitleTMP = closetTrans.FindChild("ribbon/text").GetComponent<TMPro.TextMeshPro>();
			m_TMPList.Add(m_closetTitleTMP);

			// Hidden until a tagged outfit is selected. Its "btn_interact" button opens a fixed
			// info popup, and its "alt" button opens a popup with texts from WinterChristmasData.
			m_closetOuterInterTag = closetTrans.FindChild("interactionTag").gameObject;
			m_closetOuterInterTag.SetActive(false);
			UILib.AddDefaultButton(m_closetOuterInterTag.transform.FindChild("btn_interact"), delegate()
			{
				SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE,
					Translator.Translate(Translator.WordType.EXTRA48), Translator.Translate(Translator.WordType.EXTRA49));
			});
			UILib.AddDefaultButton(m_closetOuterInterTag.transform.FindChild("alt"), delegate()
			{
			SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE,
					WinterChristmasData.GetConfessionInfoPopUpText(0), WinterChristmasData.GetConfessionInfoPopUpText(1));
			});

			m_closetMultiplePage = closetTrans.FindChild("multiple page").gameObject;
			
			if(m_closetMultiplePage != null)
			{
				m_closetPageCircle = m_closetMultiplePage.transform.FindChild("page circle");
				m_closetPage3 = m_closetMultiplePage.transform.FindChild("circle3").gameObject;
				m_closetPage4 = m_closetMultiplePage.transform.FindChild("circle4").gameObject;

				Transform leftArrow = m_closetMultiplePage.transform.FindChild("left arrow");
				
				if(leftArrow != null)
				{
					// Arrows clear the selection and step the page by -1 or +1. _PopulateCloset
					// wraps past either end.
					UIButton btn = UILib.AddDefaultButton(leftArrow, delegate()
					{
						m_currClosetSelIndex = -1;
						UtilityLib.SafeSetActive(m_closetOuterInterTag, false);
						_PopulateCloset(m_currSelectedIndex, m_currClosetShown, -1);
					});
					btn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
						btn_unpressed: ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress));
				}

				Transform rightArrow = m_closetMultiplePage.transform.FindChild("right arrow");
				
				if(rightArrow != null)
				{
					UIButton btn = UILib.AddDefaultButton(rightArrow, delegate()
					{
						m_currClosetSelIndex = -1;
						UtilityLib.SafeSetActive(m_closetOuterInterTag, false);
						_PopulateCloset(m_currSelectedIndex, m_currClosetShown, 1);
					});
					btn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
						btn_unpressed: ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress));
				}
				
				m_closetMultiplePage.SetActive(false);
			}

			Transform root = closetTrans.FindChild("root");
			
			if(root != null)
			{
				// The star burst starts at scale zero so it is invisible until a purchase plays
				// it.
				m_starAnimObj = root.FindChild("anim root").gameObject;
				m_starAnimObj.transform.localScale = Vector3.zero;
				m_closetStar = root.FindChild("star root").gameObject;
				m_closetItemList = new SVGRenderer[6];
				m_closetItemPreviewList = new SpriteRenderer[6];
				m_closetItemNewRibbon = new Transform[6];
				m_closetItemInterTag = new Transform[6];

				for(int i = 0; i < m_closetItemList.Length; ++i)
				{
					Transform trans = root.FindChild(i.ToString());
					m_closetItemList[i] = trans.gameObject.GetComponent<SVGRenderer>();
					
					// Child "0" of each slot is the SpriteRenderer that shows the costume preview.
					m_closetItemPreviewList[i] = trans.FindChild("0").gameObject.GetComponent<SpriteRenderer>();
					m_closetItemNewRibbon[i] = trans.FindChild("newRibbon");
					UtilityLib.ChangeText(m_closetItemNewRibbon[i].FindChild("text"), Translator.Translate(Translator.WordType.EXTRA133));
					m_closetItemInterTag[i] = trans.FindChild("interactionTag");
					m_closetItemNewRibbon[i].gameObject.SetActive(false);
					m_closetItemInterTag[i].gameObject.SetActive(false);

					if(i == 0)
					{
						// Slot 0's starting graphic is taken as the shared unpressed look for all
						// six slots.
						m_closetUnpressedSVG = m_closetItemList[i].vectorGraphics;
						m_closetPressedSVG = Resources.Load<SVGAsset>("Source/UI/Senpai List/Closet/closet_hole_highlight");
					}

					// Copied per iteration because a C# for loop shares one variable across
					// iterations; without the copy, every delegate would see the final value 6.
					int index = i;
					
					UILib.AddDefaultButton(m_closetItemList[i].transform, delegate()
					{
						_OnClosetItemPress(index);
					});
				}
			}
			
			// The buy and use buttons share one screen spot. _OnClosetItemPress and
			// _PopulateCloset show exactly one of them depending on ownership.
			m_closetBuyButton = UILib.AddDefaultButton(closetTrans.FindChild("buy button"), _OnClosetBuyButtonPress);
			m_closetBuyButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
				btn_unpressed: ResourceLoader.GetResource(SVGAssetID.RedButtonPress));
			
			m_closetBuyIconRend = closetTrans.FindChild("buy button/text/icon").GetComponent<SVGRenderer>();
			Transform textTrans = closetTrans.FindChild("buy button").FindChild("text");
			m_closetBuyButtonTMP = textTrans.GetComponent<TMPro.TextMeshPro>();
			m_TMPList.Add(m_closetBuyButtonTMP);

			// First child of the label, the second stacked text, which also receives the price.
			Transform trans2 = textTrans.GetChild(0);
			m_closetBuyButtonTMP2 = trans2.GetComponent<TMPro.TextMeshPro>();
			m_TMPList.Add(m_closetBuyButtonTMP2);

			MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();

			// While pressed, the buy label drops from y 5 to -3.48 and its mesh hides so the
			// nested label shows.
			m_closetBuyButton.HoverOffDeleg = delegate()
			{
				textTrans.localPosition = new Vector3(35.2f, 5f, 0f);
				textMesh.enabled = true;
			};
			
			m_closetBuyButton.HoverOverDeleg = delegate()
			{
				textTrans.localPosition = new Vector3(35.2f, -3.48f, 0f);
				textMesh.enabled = false;
			};

			m_closetUseBuyButton = UILib.AddDefaultButton(closetTrans.FindChild("use button"), _OnClosetUseButtonPress);
			m_closetUseBuyButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
				btn_unpressed: ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));

			Transform textTrans2 = closetTrans.FindChild("use button").FindChild("text");
			m_closetUseButtonTMP = textTrans2.GetComponent<TMPro.TextMeshPro>();
			m_TMPList.Add(m_closetUseButtonTMP);

			Transform trans3 = textTrans2.GetChild(0);
			m_closetUseButtonTMP2 = trans3.GetComponent<TMPro.TextMeshPro>();
			m_TMPList.Add(m_closetUseButtonTMP2);

			MeshRenderer textMesh2 = textTrans2.GetComponent<MeshRenderer>();

			m_closetUseBuyButton.HoverOffDeleg = delegate()
			{
				textTrans2.localPosition = new Vector3(0f, 5f, 0f);
				textMesh2.enabled = true;
			};
			
			m_closetUseBuyButton.HoverOverDeleg = delegate()
			{
				textTrans2.localPosition = new Vector3(0f, -3.48f, 0f);
				textMesh2.enabled = false;
			};
			
			// The outfit, hat and special tab buttons exist only outside the tutorial.
			// _PopulateCloset touches them only when the state is NONE.
			if(!tutActive)
			{
				m_closetCostumeButton = UILib.AddDefaultButton(closetTrans.FindChild("outfit button"), 
				delegate()
				{
					m_closetPageIndex = 0;
					_PopulateCloset(m_currSelectedIndex, CharacterCostume.Types.BODY);
				});
				m_closetCostumeButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
					btn_unpressed: ResourceLoader.GetResource(SVGAssetID.ClosetCostumePress));

				m_closetHeadButton = UILib.AddDefaultButton(closetTrans.FindChild("hat button"),
				delegate()
				{
					m_closetPageIndex = 0;
					_PopulateCloset(m_currSelectedIndex, CharacterCostume.Types.HEAD);
				});
				m_closetHeadButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
					btn_unpressed: ResourceLoader.GetResource(SVGAssetID.ClosetHeadPress));

				m_closetStarButton = UILib.AddDefaultButton(closetTrans.FindChild("special button"),
				delegate()
				{
					m_closetPageIndex = 0;
					_PopulateCloset(m_currSelectedIndex, CharacterCostume.Types.SPECIAL);
				});
				m_closetStarButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
					btn_unpressed: ResourceLoader.GetResource(SVGAssetID.ClosetStarPress));
			}
			else
				closetTrans.FindChild("special button").gameObject.SetActive(false);

			// With the selection still -1, this press matches the same-slot branch and does
			// nothing there. It only hides the outer interaction tag, unless the event popup or a
			// tutorial step returns first.
			_OnClosetItemPress(-1);
			m_closetObj = closetTrans.gameObject;
			m_closetObj.SetActive(false);
		}

		// Instruction panel shown instead of the love panel when interest is 3 or less.
		if(noLoveTrans != null)
		{
			Transform label = noLoveTrans.FindChild("label");

			if(label != null)
			{
				m_instructionForNoLoveTMP = label.GetComponent<TMPro.TextMeshPro>();
				UtilityLib.ChangeText(m_instructionForNoLoveTMP, Translator.Translate(Translator.WordType.EXTRA50));
				m_TMPList.Add(m_instructionForNoLoveTMP);
			}

			UILib.PositionOnScreen(noLoveTrans, UILib.ScreenPosition.MIDDLE_CENTER);
			m_nonLoveObj = noLoveTrans.gameObject;
			m_nonLoveObj.SetActive(false);
		}

		if(loveTrans != null)
		{
			UILib.PositionOnScreen(loveTrans, UILib.ScreenPosition.MIDDLE_CENTER);

			// Ribbon, CG and note labels are translated once here; their texts do not change per
			// senpai.
			Transform ribbon = loveTrans.FindChild("ribbon/label");

			if(ribbon != null)
			{
				m_loveMeterRibbonTMP = ribbon.GetComponent<TMPro.TextMeshPro>();
				UtilityLib.ChangeText(m_loveMeterRibbonTMP, Translator.Translate(Translator.WordType.INTERACTION14));
				m_TMPList.Add(m_loveMeterRibbonTMP);
			}

			Transform CGRibbon = loveTrans.FindChild("cgRoot/ribbon/label");
			
			if(CGRibbon != null)
			{
				m_CGRibbonTMP = CGRibbon.GetComponent<TMPro.TextMeshPro>();
				UtilityLib.ChangeText(m_CGRibbonTMP, Translator.Translate(Translator.WordType.EXTRA51));
				m_TMPList.Add(m_CGRibbonTMP);
			}

			Transform noCGLabel = loveTrans.FindChild("cgRoot/noCG/label");
			
			if(noCGLabel != null)
			{
				m_noCGLabelTMP = noCGLabel.GetComponent<TMPro.TextMeshPro>();
				UtilityLib.ChangeText(m_noCGLabelTMP, Translator.Translate(Translator.WordType.INTERACTION15));
				m_TMPList.Add(m_noCGLabelTMP);
			}

			Transform noteRibbon = loveTrans.FindChild("noteRoot/ribbon/label");
			
			if(noteRibbon != null)
			{
				// Reuses the m_CGRibbonTMP field, so afterwards it refers to the note ribbon
				// label. Both labels are already in m_TMPList.
				m_CGRibbonTMP = noteRibbon.GetComponent<TMPro.TextMeshPro>();
				UtilityLib.ChangeText(m_CGRibbonTMP, Translator.Translate(Translator.WordType.EXTRA52));
				m_TMPList.Add(m_CGRibbonTMP);
			}

			Transform noNoteLabel = loveTrans.FindChild("noteRoot/noNote/label");
			
			if(noNoteLabel != null)
			{
				m_noNotesLabelTMP = noNoteLabel.GetComponent<TMPro.TextMeshPro>();
				UtilityLib.ChangeText(m_noNotesLabelTMP, Translator.Translate(Translator.WordType.EXTRA53));
				m_TMPList.Add(m_noNotesLabelTMP);
			}

			Transform superLoveRoot = loveTrans.FindChild("super love root");

			if(superLoveRoot != null)
			{
				Transform heartTrans = superLoveRoot.FindChild("heart");

				if(heartTrans != null)
				{
					// The visible heart renderer. Its bronze, silver and gold children only supply
					// graphics for the tier arrays.
					m_loveMeterHeart = heartTrans.GetComponent<SVGRenderer>();

					Transform bronze = heartTrans.FindChild("bronze");

					if(bronze != null)
					{
						SVGRenderer rend = bronze.GetComponent<SVGRenderer>();

						if(rend != null)
							m_loveMeterHearts[0] = rend.vectorGraphics;
					}

					Transform silver = heartTrans.FindChild("silver");

					if(silver != null)
					{
						SVGRenderer rend = silver.GetComponent<SVGRenderer>();
						
						if(rend != null)
							m_loveMeterHearts[1] = rend.vectorGraphics;
					}

					Transform gold = heartTrans.FindChild("gold");
					
					if(gold != null)
					{
						SVGRenderer rend = gold.GetComponent<SVGRenderer>();
						
						if(rend != null)
							m_loveMeterHearts[2] = rend.vectorGraphics;
					}
				}

				Transform fillTrans = superLoveRoot.FindChild("fill");

				if(fillTrans != null)
				{
					m_loveMeterFill = fillTrans.GetComponent<SVGRenderer>();

					Transform bronze = fillTrans.FindChild("bronze");
					
					if(bronze != null)
					{
						SVGRenderer rend = bronze.GetComponent<SVGRenderer>();
						
						if(rend != null)
							m_loveMeterFills[0] = rend.vectorGraphics;
					}
					
					Transform silver = fillTrans.FindChild("silver");
					
					if(silver != null)
					{
						SVGRenderer rend = silver.GetComponent<SVGRenderer>();
						
						if(rend != null)
							m_loveMeterFills[1] = rend.vectorGraphics;
					}
					
					Transform gold = fillTrans.FindChild("gold");
					
					if(gold != null)
					{
						SVGRenderer rend = gold.GetComponent<SVGRenderer>();
						
						if(rend != null)
							m_loveMeterFills[2] = rend.vectorGraphics;
					}
				}

				// Mask whose x position shows the meter's fill. It is forced onto the Default
				// sorting layer at order 150, and _PauseScene hides it while a child scene is on
				// top.
				m_loveClipTrans = loveTrans.FindChild("clip");

				if(m_loveClipTrans != null)
				{
					m_loveClipTrans.gameObject.SetActive(true);
					MeshRenderer rend = m_loveClipTrans.GetComponent<MeshRenderer>();
					rend.sortingLayerName = "Default";
					rend.sortingOrder = 150;
				}

				m_loveTimeTMP = superLoveRoot.FindChild("timeTMP").GetComponent<TMPro.TextMeshPro>();
				m_TMPList.Add(m_loveTimeTMP);
				
				m_superLoveObj = superLoveRoot.gameObject;

				AnimationLib.AddSparkleAnimations(superLoveRoot.FindChild("sparkle root").gameObject, 1f, 3f);
				// The super love text pulses between its scale and 1.5 times it.
				AnimationLib.PingPongLerpLocalScaleGameObject(superLoveRoot.FindChild("text").gameObject, 
																Vector3.one*1.5f, 0.5f);
				Transform sprTMP = superLoveRoot.FindChild("text/SLMTMP");
				
				if(sprTMP != null) 
				{
					m_superLoveTMP = sprTMP.GetComponent<TMPro.TextMeshPro>();
					UtilityLib.ChangeText(sprTMP, Translator.Translate(Translator.WordType.EXTRA135));
				}

				m_superLoveObj.SetActive(false);
			}

			// Normal meter, shown whenever the super love heart is not reached.
			m_normalLoveObj = loveTrans.FindChild("heart meter/normal").gameObject;
			m_bgRedObj = loveTrans.FindChild("heart meter/normal/bgred").gameObject;

			Transform loveLevel = loveTrans.FindChild("heart meter");

			if(loveLevel != null)
			{
				m_loveLevelTMP = loveLevel.FindChild("level/label").GetComponent<TMPro.TextMeshPro>();
				m_TMPList.Add(m_loveLevelTMP);
			}

			Transform heartButton = loveTrans.FindChild("heart root");

			if(heartButton != null)
			{
				Transform infoButton = heartButton.FindChild("info button");

				if(infoButton != null)
				{
					UILib.AddDefaultButton(infoButton, 
					delegate()
					{
						if(SoundManager.Instance != null)
							SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
						if(SceneManager.Instance != null)
						{
							// Builds two title and two body entries for the GENERIC_TWO popup.
							// Both titles use the same INTERACTION16 text.
							string[] arr0 = new string[]{Translator.Translate(Translator.WordType.INTERACTION16),
								Translator.Translate(Translator.WordType.INTERACTION16),};
							string[] arr1 = new string[]{Translator.Translate(Translator.WordType.INTERACTION17),
								Translator.Translate(Translator.WordType.INTERACTION18)};
							SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_TWO,
								arr0, arr1);
						}
					});
				}
				
				Transform cgRoot = loveTrans.FindChild("cgRoot");
				if(cgRoot != null)
				{
					// Four CG tiles per page. Their buttons are created and removed by
					// _UpdateCGlist as pages change.
					m_newCGRenderers = new SVGRenderer[4];
					m_newCGRendererSubIcons = new SVGRenderer[4];
					m_newCGLabels = new TMPro.TextMeshPro[4];
					m_newCGButtons = new UIButton[4];

					m_newCGRightBtn = cgRoot.FindChild("rightArrow");
					m_newCGLeftBtn = cgRoot.FindChild("leftArrow");

					SVGAsset pressedAsset = Resources.Load<SVGAsset>("Source/UI/Shop/btn_arrow_pressed");

					// Right and left arrows step the CG page up or down. _UpdateCGlist ignores
					// steps past either end.
					UIButton btn = UILib.AddDefaultButton(m_newCGRightBtn, delegate()
					{
						_UpdateCGlist(false, true);
					});
					btn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
						btn_unpressed: pressedAsset);

					UIButton btn2 = UILib.AddDefaultButton(m_newCGLeftBtn, delegate()
					{
						_UpdateCGlist(false, false);
					});
					btn2.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
						btn_unpressed: pressedAsset);

					Transform zero = cgRoot.FindChild("0");
					Transform one = cgRoot.FindChild("1");
					Transform two = cgRoot.FindChild("2");
					Transform three = cgRoot.FindChild("3");
					Transform noCg = cgRoot.FindChild("noCG");

					m_noCGRend = noCg.GetComponent<SVGRenderer>();

					m_newCGRenderers[0] = zero.GetComponent<SVGRenderer>();
					m_newCGRendererSubIcons[0] = zero.FindChild("subIcon").GetComponent<SVGRenderer>();
					m_newCGLabels[0] = zero.FindChild("label").GetComponent<TMPro.TextMeshPro>();

					m_newCGRenderers[1] = one.GetComponent<SVGRenderer>();
					m_newCGRendererSubIcons[1] = one.FindChild("subIcon").GetComponent<SVGRenderer>();
					m_newCGLabels[1] = one.FindChild("label").GetComponent<TMPro.TextMeshPro>();

					m_newCGRenderers[2] = two.GetComponent<SVGRenderer>();
					m_newCGRendererSubIcons[2] = two.FindChild("subIcon").GetComponent<SVGRenderer>();
					m_newCGLabels[2] = two.FindChild("label").GetComponent<TMPro.TextMeshPro>();

					m_newCGRenderers[3] = three.GetComponent<SVGRenderer>();
					m_newCGRendererSubIcons[3] = three.FindChild("subIcon").GetComponent<SVGRenderer>();
					m_newCGLabels[3] = three.FindChild("label").GetComponent<TMPro.TextMeshPro>();
				}

				Transform noteRoot =  loveTrans.FindChild("noteRoot");
				if(noteRoot != null)
				{
					// Four note icons. _ShowLove fills the buttons for unlocked notes, in order
					// from slot 0.
					m_newNoteRenderers = new SVGRenderer[4];
					m_newNoteButtons = new UIButton[4];
					
					Transform zero = noteRoot.FindChild("0");
					Transform one = noteRoot.FindChild("1");
					Transform two = noteRoot.FindChild("2");
					Transform three = noteRoot.FindChild("3");
					Transform noNoteTrans = noteRoot.FindChild("noNote");

					m_noNoteRend = noNoteTrans.GetComponent<SVGRenderer>();

					m_newNoteRenderers[0] = zero.GetComponent<SVGRenderer>();
					m_newNoteRenderers[1] = one.GetComponent<SVGRenderer>();
					m_newNoteRenderers[2] = two.GetComponent<SVGRenderer>();
					m_newNoteRenderers[3] = three.GetComponent<SVGRenderer>();
				}

					Transform interactionButton = loveTrans.FindChild("interaction button");
				if(interactionButton != null)
				{
					// The interaction button pulses gently, to 1.02 times its scale. _ShowLove
					// decides whether it is visible.
					m_interactionButton = UILib.AddDefaultButton(interactionButton, _OnInterActionButtonPress);
					m_interactionButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
						btn_unpressed: Resources.Load<SVGAsset>("Source/UI/HUD/btn_interact_onpress"));
					AnimationLib.PingPongLerpLocalScaleGameObject(interactionButton.gameObject, 
						                                               Vector3.one*1.02f, 0.5f);
				}
			}

			m_loveObj = loveTrans.gameObject;
			m_loveObj.SetActive(false);
		}
		#endregion

		#region INFO CLOSET MENU LINE
		// CLOSET INFO MENU LINE
		if(infoClosetObjs != null)
		{
			UILib.PositionOnScreen(infoClosetObjs, 
									UILib.ScreenPosition.MIDDLE_CENTER);

			Transform closetButton = infoClosetObjs.FindChild("closet button");

			if(closetButton != null)
			{
				// Only the closet tab supplies the unpressed graphic, and every tab uses the same
				// pressed graphic.
				m_closetButtonRend = closetButton.GetComponent<SVGRenderer>();

				if(m_closetButtonRend != null)
				{
					m_unpressedSVG = m_closetButtonRend.vectorGraphics;
					m_pressedSVG = ResourceLoader.GetResource(SVGAssetID.ClosetLongButtonPress);
				}

				UILib.AddDefaultButton(closetButton,
				delegate()
				{
					_ShowCloset(m_currSelectedIndex);
				});
			}

			Transform loveButton = infoClosetObjs.FindChild("love button");

			if(loveButton != null)
			{
				m_loveButtonRend = loveButton.GetComponent<SVGRenderer>();

				UILib.AddDefaultButton(loveButton,
				delegate()
				{
					_ShowLove(m_currSelectedIndex);
				});
			}

			Transform infoButton = infoClosetObjs.FindChild("info button");

			// During the tutorial the info tab gets no button and m_infoButtonRend stays null, so
			// its graphic is never swapped.
			if(infoButton != null && !tutActive)
			{
				m_infoButtonRend = infoButton.GetComponent<SVGRenderer>();

				UILib.AddDefaultButton(infoButton,
				delegate()
				{
					_ShowInfo(m_currSelectedIndex);
				});
			}

			m_closetInfoObjs = infoClosetObjs.gameObject;
			m_closetInfoObjs.SetActive(false);
		}
		#endregion

		#region EACH MENU BACK BUTTON
		// INFO BACK BUTTON
		Transform backButton = m_rootObj.transform.FindChild("UPPER_LEFT/back button");

		if(backButton != null)
		{
			UIButton btn = UILib.AddDefaultButton(backButton, _OnBackButtonPress);
			btn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
				btn_unpressed: ResourceLoader.GetResource(SVGAssetID.BackButtonPress));
		}
		#endregion

		#region NAME POPUP
		// NAME POPUP
		Transform popTrans = m_rootObj.transform.FindChild("name popup");
		
		if(popTrans != null)
		{
			Transform textTrans = popTrans.FindChild("popup/label");

			if(textTrans != null)
			{
				m_nameFrameTitleTMP = textTrans.GetComponent<TMPro.TextMeshPro>();
				UtilityLib.ChangeText(m_nameFrameTitleTMP, Translator.Translate(Translator.WordType.SENPAILIST6));
				m_TMPList.Add(m_nameFrameTitleTMP);
			}

			// Lifts every renderer in the name popup by 1500 so it draws above the character,
			// whose renderers are also raised by 1500 in the info and closet views.
			SVGRenderer[] rends = popTrans.GetComponentsInChildren<SVGRenderer>();
	
			foreach(SVGRenderer rend in rends)
			{
				if(rend != null)
					rend.sortingOrder += 1500;
			}
			
			Renderer[] allThings = popTrans.GetComponentsInChildren<Renderer>();
			
			foreach(Renderer thing in allThings)
			{
				// Second pass over all Renderers, skipping the full-screen bg child by name so the
				// dimmer keeps its order.
				if(thing != null && thing.name != "bg")
					thing.sortingOrder += 1500;
			}

			UILib.PositionOnScreen(popTrans, UILib.ScreenPosition.MIDDLE_CENTER);
			Transform bg = popTrans.FindChild("bg");
			UtilityLib.SetLossyScale(bg, new Vector3(UnityEngine.Screen.width, UnityEngine.Screen.height, 1f));
			// Static so ChangeSenpaiNameScene can show and hide it. _OnBackButtonPress does
			// nothing while it is active.
			m_popupObj = popTrans.gameObject;
			m_popupObj.SetActive(false);
		}
		#endregion

		#region INDEX LIST MENU
		// LIST MENU
		if(listObjTrans != null)
		{
			UILib.PositionOnScreen(listObjTrans, UILib.ScreenPosition.MIDDLE_CENTER);
			m_listObj = listObjTrans.gameObject;
			m_listObj.SetActive(true);
			UILib.AutoPositionOnScreen(m_listObj);
			m_boyFriendMarker = listObjTrans.FindChild("bfIcon");

			m_uiObjs = new ImageUIObj[SENPAI_PER_PAGE];
			m_uiButtons = new UIButton[SENPAI_PER_PAGE];

			for(int i = 0; i < SENPAI_PER_PAGE; ++i)
			{
				int index = i;

				Transform imageBox = listObjTrans.FindChild(i.ToString());
				m_uiObjs[i] = new ImageUIObj(imageBox, index);

				UIButton btn = null;
				
				// During the tutorial only cell 0 is clickable. The other buttons stay null, and
				// _PopulateImages stops after the first cell, so those null buttons are not read.
				if(m_currState == TutorialState.NONE || index == 0)
				{
					btn = UILib.AddDefaultButton(imageBox, 
					delegate() 
					{
						_OnSenpaiPress(index);
					});

					btn.SetAnimation(UIButton.HoverAnimTypes.NONE);

					// Hover on a cell toggles that cell's highlight. The captured index picks the
					// cell.
					btn.HoverOffDeleg = delegate()
					{
						if(m_uiObjs != null && m_uiObjs[index] != null)
							m_uiObjs[index].SetHighlightActive(false);
					};
					
					btn.HoverOverDeleg = delegate()
					{
						if(m_uiObjs != null && m_uiObjs[index] != null)
							m_uiObjs[index].SetHighlightActive(true);
					};
				}
				
				m_uiButtons[i] = btn;
			}

			Transform leftArrow = listObjTrans.FindChild("left arrow");
			
			// Page arrows are left without buttons during the tutorial, keeping the grid on page
			// 0.
			if(leftArrow != null && !tutActive) 
			{
				UIButton btn = UILib.AddDefaultButton(leftArrow, _OnPrevButtonPress);
				btn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
					btn_unpressed: ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress));
			}
			
			Transform rightArrow = listObjTrans.FindChild("right arrow");
			
			if(rightArrow != null && !tutActive) 
			{
				UIButton btn = UILib.AddDefaultButton(rightArrow, _OnNextButtonPress);
				btn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
					btn_unpressed: ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress));
			}

			Transform clipRootTrans = listObjTrans.FindChild("clip root");

			if(clipRootTrans != null && !tutActive)
			{
				// Clip children are forced onto the Default layer at order 130 and switched on.
				for(int i = 0; i < clipRootTrans.childCount; ++i)
				{
					Transform curr = clipRootTrans.GetChild(i);
					
					if(curr != null)
					{
						MeshRenderer ren = curr.GetComponent<MeshRenderer>();
						ren.sortingLayerName = "Default";
						ren.sortingOrder = 130;
						curr.gameObject.SetActive(true);
					}
				}
			}

			m_pageTextTMP = listObjTrans.FindChild("page numberTMP").GetComponent<TMPro.TextMeshPro>();
			// The grid starts on page 0, shown as "1/MAX_PAGES".
			_UpdatePageNumber(1);
		}
		#endregion

		#region SENPAI INFO MENU
		// INFO PANEL
		if(infoTrans != null)
		{
			m_infoObj = infoTrans.gameObject;
			m_infoObj.SetActive(false);

			UILib.PositionOnScreen(m_infoObj, UILib.ScreenPosition.MIDDLE_CENTER);

			Transform changeButton = infoTrans.FindChild("btn change");

			// The change-name button is wired only outside the tutorial. _ShowInfo later shows or
			// hides it by interest level.
			if(changeButton != null && !tutActive)
			{
				m_changeNameButtonObj = changeButton.gameObject;
				UIButton btn = UILib.AddDefaultButton(changeButton, _OnChangeNameButtonPress);
				btn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
					btn_unpressed: ResourceLoader.GetResource(SVGAssetID.ChangeButtonPress));
			}

			Transform photoOneClip = infoTrans.FindChild("photo 1");
			
			if(photoOneClip != null)
				m_photoOneRend = photoOneClip.FindChild("spriteObj").GetComponent<SpriteRenderer>();

			Transform photoTwoClip = infoTrans.FindChild("photo 2");

			if(photoTwoClip != null)
			{
				m_photoTwoRend = photoTwoClip.FindChild("spriteObj").GetComponent<SpriteRenderer>();

				Transform ovalOverlayLabel = photoTwoClip.FindChild("btn oval/label");
				
				if(ovalOverlayLabel != null)
				{
					m_viewMoreTMP = ovalOverlayLabel.GetComponent<TMPro.TextMeshPro>();
					UtilityLib.ChangeText(m_viewMoreTMP, Translator.Translate(Translator.WordType.EXTRA144));
					m_TMPList.Add(m_viewMoreTMP);
				}

				Transform ovalOverlay = photoTwoClip.FindChild("btn oval");

				// The oval over the second photo opens the album for the selected senpai.
				if(ovalOverlay != null && !tutActive)
				{
					UIButton btn = UILib.AddDefaultButton(ovalOverlay, _OnGoToAlbumScene);
					btn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, btn_unpressed: ResourceLoader.GetResource(SVGAssetID.OvalButtonPress));
				}
			}

			Transform infoButton = infoTrans.FindChild("info");

			if(infoButton != null && !tutActive)
			{
				UILib.AddDefaultButton(infoButton, 
				delegate()
				{
					// The character is hidden before the help popup opens so it does not draw over
					// it. _UnpauseScene shows it again.
					if(m_charObj != null)
						m_charObj.SetActive(false);
					if(SceneManager.Instance != null)
					{
						if(SoundManager.Instance != null)
							SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
						
						SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE,
							Translator.Translate(Translator.WordType.SENPAILIST7), Translator.Translate(Translator.WordType.SENPAILIST8));
					}
				});
			}

			// Three collectible slots: slot 0 opens notes, and slots 1 and 2 open CGs 0 and 1.
			m_collRends = new SVGRenderer[3];
			m_collButtons = new UIButton[3];
			Transform collTrans = infoTrans.FindChild("collectibles");

			if(collTrans != null && !tutActive)
			{
				for(int i = 0; i < 3; ++i)
				{
					Transform curr = collTrans.FindChild(i.ToString());
					m_collRends[i] = curr.GetComponent<SVGRenderer>();

					if(i == 0)
					{
						m_collButtons[i] = UILib.AddDefaultButton(curr, 
						delegate()
						{

							if(m_isLoveTutorial)
								return;
							
							if(m_charObj != null)
								m_charObj.SetActive(false);

							// Notes open only above interest level 1. Otherwise an explanatory
							// popup opens. CharacterList is indexed by the selected
							// CharacterIndex, as in _ShowInfo.
							if(CharacterManager.Instance != null && 
								CharacterManager.Instance.CharacterList[m_currSelectedIndex].InterestLevel > 1)
							{
								if(SceneManager.Instance != null)
									SceneManager.Instance.SetCurrentSceneChild<NoteEventScene>(m_currSelectedIndex, true);
							}
							else
							{
								if(SceneManager.Instance != null)
									SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE,
										Translator.Translate(Translator.WordType.EXTRA54), Translator.Translate(Translator.WordType.SENPAILIST9));
							}
						});
					}
					else
					{
						// Slot 1 maps to CG 0 and slot 2 to CG 1. An unlocked CG plays after a
						// fade to black; a locked one shows a popup titled with the literal text
						// "Special CG".
						int index = i;
						m_collButtons[i] = UILib.AddDefaultButton(curr, delegate()
						{
							if(m_isLoveTutorial)
								return;
							
							if(m_charObj != null)
								m_charObj.SetActive(false);

							if(CharacterManager.Instance != null && 
								CharacterManager.Instance.CharacterList[m_currSelectedIndex].IsCGUnlocked(index-1))
							{
								TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
									delegate()
								    {
										if(SceneManager.Instance != null)
											SceneManager.Instance.SetCurrentSceneChild<CGEventScene>(m_currSelectedIndex, index-1);

								    });
							}
							else
							{
								if(SceneManager.Instance != null)
									SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE,
										"Special CG", Translator.Translate(Translator.WordType.SENPAILIST10));
							}

						});
					}

					m_collButtons[i].SetAnimation(UIButton.HoverAnimTypes.POPUP_SCALE);
				}
			}

			m_favItemRends = new SpriteRenderer[3];
			Transform favItemTrans = infoTrans.FindChild("favorite items");

			if(favItemTrans != null)
			{
				for(int i = 0; i < 3; ++i)
				{
					Transform curr = favItemTrans.FindChild(i.ToString());
					m_favItemRends[i] = curr.GetComponent<SpriteRenderer>();
				}
			}

			// Five heart icons, coloured by _ShowInfo from the senpai's interest level.
			Transform heartTrans = infoTrans.FindChild("hearts");

			if(heartTrans != null)
			{
				m_heartRends = new SVGRenderer[5];

				for(int i = 0; i < 5; ++i)
				{
					Transform curr = heartTrans.FindChild(i.ToString());

					if(curr != null)
						m_heartRends[i] = curr.GetComponent<SVGRenderer>();
				}
			}

			Transform textTrans = infoTrans.FindChild("texts");

			// Each static label is translated once here. ChangeText and the list add run even when
			// the child was missing and the field is still null.
			if(textTrans != null)
			{
				Transform bday = textTrans.FindChild("bdayLabel");

				if(bday != null)
					m_bdayLabelTMP = bday.GetComponent<TMPro.TextMeshPro>();
				UtilityLib.ChangeText(m_bdayLabelTMP, Translator.Translate(Translator.WordType.SENPAILIST14));
				m_TMPList.Add(m_bdayLabelTMP);

				Transform height = textTrans.FindChild("heightLabel");

				if(height != null)
					m_heightLabelTMP = height.GetComponent<TMPro.TextMeshPro>();
				UtilityLib.ChangeText(m_heightLabelTMP, Translator.Translate(Translator.WordType.SENPAILIST2));
				m_TMPList.Add(m_heightLabelTMP);

				Transform name = textTrans.FindChild("nameLabel");

				if(name != null)
					m_nameLabelTMP = name.GetComponent<TMPro.TextMeshPro>();
				UtilityLib.ChangeText(m_nameLabelTMP, Translator.Translate(Translator.WordType.NAME));
				m_TMPList.Add(m_nameLabelTMP);

				Transform items = textTrans.FindChild("itemsLabel");
				
				if(items != null)
					m_itemsLabelTMP = items.GetComponent<TMPro.TextMeshPro>();
				UtilityLib.ChangeText(m_itemsLabelTMP, Translator.Translate(Translator.WordType.SENPAILIST3));
				m_TMPList.Add(m_itemsLabelTMP);

				Transform coll = textTrans.FindChild("collectibleLabel");
				
				if(coll != null)
					m_collectibleLabelTMP = coll.GetComponent<TMPro.TextMeshPro>();
				UtilityLib.ChangeText(m_collectibleLabelTMP, Translator.Translate(Translator.WordType.SENPAILIST4));
				m_TMPList.Add(m_collectibleLabelTMP);

				Transform snapshot = textTrans.FindChild("snapshotsLabel");
				
				if(snapshot != null)
					m_snapshotsLabelTMP = snapshot.GetComponent<TMPro.TextMeshPro>();
				UtilityLib.ChangeText(m_snapshotsLabelTMP, Translator.Translate(Translator.WordType.SENPAILIST5));
				m_TMPList.Add(m_snapshotsLabelTMP);

				Transform visit = textTrans.FindChild("visitLabel");
				
				if(visit != null)
					m_visitsLabelTMP = visit.GetComponent<TMPro.TextMeshPro>();
				UtilityLib.ChangeText(m_visitsLabelTMP, Translator.Translate(Translator.WordType.SENPAILIST1));
				m_TMPList.Add(m_visitsLabelTMP);
			}

			Transform editableTrans = infoTrans.FindChild("editable texts");

			if(editableTrans != null)
			{
				Transform visitCount = editableTrans.FindChild("visit CountTMP");

				if(visitCount != null)
					m_visitCountTextTMP = visitCount.GetComponent<TMPro.TextMeshPro>();
				
				m_TMPList.Add(m_visitCountTextTMP);
				
				Transform senpaiClass = editableTrans.FindChild("classTMP");
		
				if(senpaiClass != null)
					m_classTextTMP = senpaiClass.GetComponent<TMPro.TextMeshPro>();
				
				m_TMPList.Add(m_classTextTMP);
				
				Transform name = editableTrans.FindChild("nameTMP");
				
				if(name != null)
					m_nameTextTMP = name.GetComponent<TMPro.TextMeshPro>();
				
				m_TMPList.Add(m_nameTextTMP);
				
				Transform height = editableTrans.FindChild("heightTMP");
				
				if(height != null)
					m_heightTextTMP = height.GetComponent<TMPro.TextMeshPro>();
				
				m_TMPList.Add(m_heightTextTMP);
				
				Transform desc = editableTrans.FindChild("descriptionTMP");
				
				if(desc != null)
					m_descriptionTextTMP = desc.GetComponent<TMPro.TextMeshPro>();
				
				m_TMPList.Add(m_descriptionTextTMP);
				
				Transform birthday = editableTrans.FindChild("birthdayTMP");
				
				if(birthday != null)
					m_birthdayTextTMP = birthday.GetComponent<TMPro.TextMeshPro>();
				
				m_TMPList.Add(m_birthdayTextTMP);
			}

			m_bfIcon = infoTrans.FindChild("bfIcon");
		}
		#endregion

		// Fills the portrait grid for page 0 before any direct jump to an info panel.
		_PopulateImages();

		// A CharacterIndex passed in opens that senpai's info panel straight away, skipping the
		// grid.
		if(charIndicesToDisplay != -1)
		{
			m_currSelectedIndex = charIndicesToDisplay;
			_ShowInfo(m_currSelectedIndex);
		}
		
		// Love tutorial: the finger flickers and glides to the love tab, and the blinker sits on
		// it.
		if(m_isLoveTutorial)
		{
			m_fingerObj.SetActive(true);
			AnimationLib.FlickerColorAlpha(m_fingerObj.GetComponent<SVGRenderer>(), 7f, float.MaxValue);
			m_blinkerObj.SetActive(true);
			AnimationLib.FlickerColorAlpha(m_blinkerObj.GetComponent<SpriteRenderer>(), 7f);
			AnimationLib.LerpWorldPosGameObject(m_fingerObj, m_loveButtonRend.transform.position, 1f, false);
			m_blinkerObj.transform.position = m_loveButtonRend.transform.position;
		}
		
		// The tutorial's intro popup is pushed as a child scene. When it closes, _UnpauseScene
		// advances the state to POINT_TO_FIRST.
		if(m_currState == TutorialState.POPUP_1)
		{
			SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.CLOSET_POPUP,
				Translator.Translate(Translator.WordType.EXTRA55), Translator.Translate(Translator.WordType.EXTRA56));
		}

		if(!hasClosetInter)
		{
			// Force closet open.
			m_currSelectedIndex = 0;
			// _ShowCloset still returns early if character 0 has not been seen or visited.
			_ShowCloset(m_currSelectedIndex);
		}
	}

	protected override void _PauseScene()
	{
		// The clip mask is hidden while a child scene is on top and shown again by _UnpauseScene.
		UtilityLib.SafeSetActive(m_loveClipTrans, false);
	}

	protected override void _UnpauseScene()
	{
		UtilityLib.SafeSetActive(m_loveClipTrans, true);

		// After a confirmed purchase, the star burst is re-parented to the selected slot and grows
		// from scale 0 to 1 over 0.5 seconds, then snaps back to zero. Any running star animation
		// is deleted first.
		if(m_isPurchase)
		{
			int i = m_currClosetSelIndex;
			// Reset anim.
			m_starAnimObj.transform.parent = m_closetItemList[i].transform;
			m_starAnimObj.transform.localPosition = Vector3.zero;
			m_starAnimObj.transform.localScale = Vector3.zero;

			if(m_starAnim != null)
				m_starAnim.Delete();

			m_starAnim = AnimationLib.LerpLocalScaleGameObject(m_starAnimObj, 
							Vector3.one, 0.5f);
			m_starAnim.onEnd = delegate()
			{
				m_starAnimObj.transform.localScale = Vector3.zero;
			};

			m_isPurchase = false;
		}

		// Undoes the hiding done before popups such as the buy confirmation and the help texts.
		if(m_charObj != null)
			m_charObj.SetActive(true);

		if(m_currState == TutorialState.NONE)
		{
			if(m_infoObj != null && m_infoObj.activeInHierarchy)
				_ShowPhotoInfo(m_currSelectedIndex);

			// The selection is reset to -1 before re-pressing the same slot. Otherwise
			// _OnClosetItemPress would treat it as a repeat press and trigger the buy or use
			// button. The coin and gem counts animate to their new values.
			if(m_closetObj != null && m_closetObj.activeInHierarchy)
			{
				int i = m_currClosetSelIndex;
				m_currClosetSelIndex = -1;
				_OnClosetItemPress(i);
				_UpdateCounts();
			}
			else
				_ShowPhotoInfo(m_currSelectedIndex);
			
			Root.SetActive(true);
			UIManager.IsActive = true;

			// The screen fades back in only when the last transition recorded is NONE.
			if(TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE)
			{
				TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT, 
				                  delegate()
				                  {
					
				                  });
			}
		}
		else
		{
			switch(m_currState)
			{
			case TutorialState.POPUP_1:
				{
					// First tutorial step: the dimmer fades to 0.8 alpha and the finger and
					// blinker point at portrait 0.
					m_currState = TutorialState.POINT_TO_FIRST;
					m_fingerObj.SetActive(true);
					AnimationLib.FlickerColorAlpha(m_fingerObj.GetComponent<SVGRenderer>(), 7f, float.MaxValue);
					m_blinkerObj.SetActive(true);
					AnimationLib.FlickerColorAlpha(m_blinkerObj.GetComponent<SpriteRenderer>(), 7f);
					AnimationLib.LerpAlphaColorChange(m_tutBGRend, 0f, 0.8f, 1f);
					AnimationLib.LerpWorldPosGameObject(m_fingerObj, m_uiObjs[0].m_trans.position, 1f, false);
					m_blinkerObj.transform.position = m_uiObjs[0].m_trans.position;

					// Bring the first senpai above the tutorial background.
					SVGRenderer[] svgRends = m_uiObjs[0].m_trans.GetComponentsInChildren<SVGRenderer>();

					foreach(SVGRenderer rend in svgRends)
						rend.sortingOrder += 200;

					TextMesh[] textMeshes = m_uiObjs[0].m_trans.GetComponentsInChildren<TextMesh>();

					foreach(TextMesh textMesh in textMeshes)
						textMesh.renderer.sortingOrder += 200;

					TMPro.TextMeshPro[] tmps = m_uiObjs[0].m_trans.GetComponentsInChildren<TMPro.TextMeshPro>();

					foreach(TMPro.TextMeshPro tmp in tmps)
						tmp.renderer.sortingOrder += 200;

					break;
				}
			// Returning from the purchase popup in the tutorial moves the pointer to the use
			// button that _OnClosetBuyButtonPress just revealed.
			case TutorialState.POINT_TO_USE:
				AnimationLib.LerpWorldPosGameObject(m_fingerObj, m_closetUseBuyButton.transform.position, 1f, false);
				m_blinkerObj.transform.position = m_closetUseBuyButton.transform.position;
				break;
			default:
				break;
			}
		}

		// Rebuilds the love panel when it is the open panel, so hearts and timers reflect changes
		// made in the child scene.
		if(m_loveObj != null && m_loveObj.gameObject.activeSelf)
			_ShowLove(m_currSelectedIndex);
	}

	protected override void _UpdateScene(float dt)
	{
		_DetectSwipes(dt);
	}

	/// <summary>
	/// Besides checking the required objects, each call that succeeds starts a fade-out transition.
	/// </summary>
	protected override bool _HasInitializeScene()
	{
		if(UtilityLib.CheckIfOneIsNull(new object[]{m_rootObj, m_infoObj, m_listObj, m_uiObjs}))
			return false;

		TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT, null);

		return true;
	}

	private void _DetectSwipes(float dt)
	{
		// Swiping is disabled during the tutorial and whenever the grid is not visible.
		if(m_currState != TutorialState.NONE)
			return;
		
		if(TapHandler.TouchCount < 1)
			return;

		if(m_listObj != null && !m_listObj.activeInHierarchy)
			return;

		// Get that first touch.
		TapHandler.Touch touch = TapHandler.GetTouch(0);

		if(touch.phase == TouchPhase.Began)
		{
			// Only the first touch counts. Its start x is recorded when it begins.
			m_startSwipePos = touch.position.x;
		}
		else if(touch.phase != TouchPhase.Ended && m_startSwipePos != 0f)
		{
			float delta = touch.position.x-m_startSwipePos;

			// A drag wider than 10% of the screen changes the page. On a 1080-pixel-wide screen
			// that is 108 pixels. Dragging right goes to the previous page and dragging left to
			// the next.
			if(Mathf.Abs(delta) > Screen.width*0.1f)
			{
				if(delta > 0f)
					_OnPrevButtonPress();
				else
					_OnNextButtonPress();

				// Reset to 0 so one drag changes at most one page. A touch starting at exactly x 0
				// is therefore not tracked.
				m_startSwipePos = 0f;
			}
		}
	}

	private void _UpdateCounts(bool isFirst = false)
	{
		if(m_coinTextTMP != null)
		{
			// The stored coin value is unwrapped from SecureInt to int and clamped to 0 through
			// GameParam.MAX_COINS before display.
			int targValue = Mathf.Clamp((int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins), 0, GameParam.MAX_COINS);

			// After the first call, a changed value counts up or down from the last shown number.
			// The first call writes the number directly.
			if(targValue != m_oldCoins && !isFirst)
				AnimationLib.CountAnimation(m_coinTextTMP, m_oldCoins, targValue);
			else if(targValue != m_oldCoins)
				m_coinTextTMP.text = targValue.ToString();

			m_oldCoins = targValue;
		}
		
		if(m_gemTextTMP != null)
		{
			// Same clamp and display rules as coins, using GameParam.MAX_GEMS.
			int targValue = Mathf.Clamp((int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems), 0, GameParam.MAX_GEMS);
			
			if(targValue != m_oldGems && !isFirst)
				AnimationLib.CountAnimation(m_gemTextTMP, m_oldGems, targValue);
			else if(targValue != m_oldGems)
				m_gemTextTMP.text = targValue.ToString();
			
			m_oldGems = targValue;
		}
	}

	/**
	 * Goes to album scene.
	 * 
	 */
	private void _OnGoToAlbumScene()
	{
		// During the love tutorial the album is blocked so the player follows the pointer.
		if(m_isLoveTutorial)
			return;
		
		// Input is switched off for the fade. The root is hidden before the album scene is pushed,
		// and _UnpauseScene shows it and re-enables input later.
		UIManager.IsActive = false;
		TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
		 delegate()
		 {
			Root.SetActive(false);
			if(SceneManager.Instance != null)
				SceneManager.Instance.SetCurrentSceneChild<AlbumScene>(m_currSelectedIndex);
		});
	}

	/**
	 * What the android back button...does.
	 * 
	 */
	public override void OnDeviceBackButtonPress()
	{
		// The device back button shares the on-screen back button's logic.
		_OnBackButtonPress();
	}

	/**
	 * Goes back out of senpai closet menu.
	 * 
	 */
	private void _OnBackButtonPress()
	{
		// The checks run in order. A closet opened by ShowSenpaiCloset or ShowSenpaiHeadgearCloset
		// leaves the whole scene; the tutorial and an open name popup block the press; an open
		// sub-view returns to the grid unless a special entry route applies; on the grid itself
		// the scene exits.
		if(SoundManager.Instance != null)
			SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);

		// A closet opened through ShowSenpaiCloset or ShowSenpaiHeadgearCloset leaves straight
		// back to the caller instead of to the grid.
		if(m_halloweenToCenter >= 0 || m_halloweenToCenter2 >= 0)
		{
			TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
			  delegate()
				{
					if(SceneManager.Instance != null)
						SceneManager.Instance.ExitCurrentScene();
				});

			return;
		}

		if(m_currState != TutorialState.NONE)
			return;

		if(m_popupObj != null && m_popupObj.activeSelf)
			return;

		if(m_closetInfoObjs.activeInHierarchy || m_infoObj.activeInHierarchy)
		{
			// The love tutorial leaves the scene from any sub-view.
			if(m_isLoveTutorial)
			{
				TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
				  delegate()
					{
						if(SceneManager.Instance != null)
							SceneManager.Instance.ExitCurrentScene();
					});

				return;
			}

			// When the screen was opened from the cafe, back leaves the scene and sets
			// WillCloseMenu instead of showing the grid.
			if(GameParam.IsFromCafe)
			{
				GameParam.IsFromCafe = false;
				GameParam.WillCloseMenu = true;
				
				TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
				  delegate()
				  {
					if(SceneManager.Instance != null)
						SceneManager.Instance.ExitCurrentScene();
				  });
				return;
			}

			// Hides every sub-view, shows the grid and re-fills the current page.
			m_closetObj.SetActive(false);
			m_closetInfoObjs.SetActive(false);
			m_infoObj.SetActive(false);
			m_loveObj.SetActive(false);
			m_nonLoveObj.SetActive(false);

			m_listObj.SetActive(true);
			_UpdateScreen();
		}
		else
		{
			// Leaving from the grid disables input for the fade. When the screen came from
			// collections, the collection scene is pushed again right after exiting.
			UIManager.IsActive = false;
			TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
				delegate()
				{
				if(SceneManager.Instance != null)
				{
					if(GameParam.IsFromCollections)
					{
						GameParam.WillCloseMenu = true;
						GameParam.IsFromCollections = false;
						SceneManager.Instance.ExitCurrentScene();
						
						SceneManager.Instance.SetCurrentSceneChild<CollectionScene>();
					}
					else
						SceneManager.Instance.ExitCurrentScene();
				}
			});
		}
	}

	/**
	 * Called on senpai clicked.
	 * 
	 * @param	index	The senpai index in the 8 per page list.
	 */
	private void _OnSenpaiPress(int index)
	{
		if(m_uiObjs == null)
			return;
		
		// Tutorial: pressing the first portrait moves the pointer to the closet tab and removes
		// the dimmer.
		if(m_currState == TutorialState.POINT_TO_FIRST)
		{
			m_currState = TutorialState.POINT_TO_CLOSET;
			AnimationLib.LerpWorldPosGameObject(m_fingerObj, m_closetButtonRend.transform.position, 1f, false);
			m_blinkerObj.transform.position = m_closetButtonRend.transform.position;
			m_tutBGRend.gameObject.SetActive(false);
		}
		
		List<Character> container = CharacterManager.Instance.EffectiveCharacterClassList;
		// Converts the cell to a position in the effective list, then to a CharacterIndex. Page 1,
		// cell 3 reads container[8 * 1 + 3] = container[11].
		m_currSelectedIndex = SENPAI_PER_PAGE*m_currPageIndex+index;
		m_currSelectedIndex = container[m_currSelectedIndex].CharacterIndex;
		_ShowInfo(m_currSelectedIndex);
	}

	/**
	 * Brings up a change name panel.
	 * 
	 */
	private void _OnChangeNameButtonPress()
	{
		if(m_isLoveTutorial)
			return;
		
		// Passes the name popup's transform, the single parameter ChangeSenpaiNameScene expects.
		if(SceneManager.Instance != null)
			SceneManager.Instance.SetCurrentSceneChild<ChangeSenpaiNameScene>(m_popupObj.transform);
	}

	/**
	 * Shows the love interaction scene if it is unlocked.
	 * 
	 * @param	charIndex	The char index of the character you want information from.
	 */
	private void _ShowLove(int charIndex)
	{
		if(m_currState != TutorialState.NONE)
			return;

		// The index must lie in 0 to DataManager.MAN_NUMBER - 1 and both managers must exist.
		if(CharacterManager.Instance == null || DataManager.Instance == null || 
			charIndex < 0 || charIndex >= DataManager.MAN_NUMBER)
			return;

		// Love tutorial: the pointer moves on to the back button, even if the panel below does not
		// open.
		if(m_isLoveTutorial)
		{
			Transform backButtonTrans = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
			AnimationLib.LerpWorldPosGameObject(m_fingerObj, backButtonTrans.position, 1f, false);
			m_blinkerObj.transform.position = backButtonTrans.position;
		}

		Character chara = CharacterManager.Instance.CharacterList[charIndex];

		bool isCharSeen = DataManager.Instance.IsSenpaiSeen(chara.CharacterIndex);
		bool hasHeart = DataManager.Instance.HasSenpaiInteractionHeart(charIndex);

		// Characters wearing the tagged outfit read their heart from the second set of interaction
		// data.
		if(CharacterManager.Instance.GetCharacterFromIndex(charIndex).CurrentBody.IsTanabataOutfit)
			hasHeart = DataManager.Instance.HasSecondSenpaiInteractionHeart(charIndex);

		// An unseen senpai leaves every panel unchanged.
		if(!isCharSeen)
			return;

		// The closet's character may show a previewed outfit rather than the equipped one, so it
		// is destroyed and a fresh prefab is loaded below.
		if(m_closetObj.activeSelf && m_charObj != null)
		{
			UnityEngine.Object.Destroy(m_charObj);
			m_charObj = null;
		}

		m_infoObj.SetActive(false);
		m_closetInfoObjs.SetActive(true);
		m_closetObj.SetActive(false);
		m_listObj.SetActive(false);
		// The love panel needs interest above 3. At 3 or below only the instruction panel shows,
		// and the method stops after the tab graphics are set.
		m_loveObj.SetActive(chara.InterestLevel > 3);
		m_nonLoveObj.SetActive(chara.InterestLevel <= 3);

		if(m_infoButtonRend != null)
			m_infoButtonRend.vectorGraphics = m_unpressedSVG;
		if(m_closetButtonRend != null)
			m_closetButtonRend.vectorGraphics = m_unpressedSVG;
		if(m_loveButtonRend != null)
			m_loveButtonRend.vectorGraphics = m_pressedSVG;

		if(chara.InterestLevel <= 3)
			return;
		
		if(m_charObj == null)
		{
			// The character object is reused when it already exists, for example coming from the
			// info panel, and loaded fresh otherwise.
			m_charObj = ResourceLoader.GetResource(chara.GetCharacterPrefabID());

			GameScenePrefabAdjustments.AdjustCharFaceByCostumeEquipped(m_charObj, charIndex);

			Animator ani = m_charObj.GetComponent<Animator>();

			if(ani != null)
				ani.enabled = false;
		}

		m_charRends = m_charObj.GetComponentsInChildren<SVGRenderer>(true);

		// The actuall parenting.
		m_charObj.transform.parent = m_charRoot;
		m_charObj.transform.localPosition = Vector3.zero;
		m_charObj.transform.localScale = Vector3.one;
		m_charRoot.transform.parent = m_loveObj.transform;
		// The char root moves into the love panel at (-190, 78). _ShowInfo moves it back to the
		// info panel.
		m_charRoot.transform.localPosition = new Vector3(-190f, 78f, 0f);
		
		if(m_charRends != null)
		{
			foreach(SVGRenderer rend in m_charRends)
			{
				if(rend != null)
				{
					// Set the order to that of UI and layer.
					if(rend.sortingOrder > 100)
						rend.sortingOrder -= 1500;

					rend.gameObject.layer = LayerMask.NameToLayer("UI");
				}
			}
		}

		bool hasWBILoveHeart = DataManager.Instance.HasSenpaiInteractionHeart(chara.CharacterIndex);
		if(CharacterManager.Instance.GetCharacterFromIndex(charIndex).CurrentBody.IsTanabataOutfit)
			hasWBILoveHeart = DataManager.Instance.HasSecondSenpaiInteractionHeart(chara.CharacterIndex);	

		// The interaction button appears only when the senpai is inside and has its interaction
		// heart; its inner interest check is already met here.
		if(chara.CurrentState == Character.State.Inside && hasWBILoveHeart)
			m_interactionButton.transform.gameObject.SetActive(chara.InterestLevel > 3);
		else
			m_interactionButton.transform.gameObject.SetActive(false);
		
		// Three segments make one day. The count comes from the second data set for the tagged
		// outfit and from WinterChristmasData for the confession outfit, the later check taking
		// precedence.
		int heartSegments = DataManager.Instance.GetSenpaiHeartSegments(charIndex);
		if(chara.CurrentBody.IsTanabataOutfit)
			heartSegments = DataManager.Instance.GetSecondSenpaiHeartSegments(charIndex);
		if(chara.CurrentBody.IsWinterConfessionOutfit)
			heartSegments = WinterChristmasData.GetNewSLMHearts(charIndex);

		// Worked case with 14 segments: 14 / 3 = 4 days and 14 % 3 = 2 filled segments, so the
		// meter shows 2/3 and the level reads 5 over 8.
		int interactionHeartsFilled = heartSegments%3;
		float normHeartSegments = 0f;
		// 21 or more segments reach the super love heart and switch the meter to a countdown.
		bool hasSLMHeart = heartSegments >= 21;
		int daysCount = heartSegments/3;
		UtilityLib.SafeSetActive(m_bgRedObj, false);
		if(hasSLMHeart)
		{
			DateTime when = DateTime.Now;

			if(chara.CurrentBody.IsTanabataOutfit)
				when = DatabaseManager.Instance.GetSecondCharTimeStamp(charIndex);
			else if(chara.CurrentBody.IsWinterConfessionOutfit)
				when = WinterChristmasData.GetConfessionCharTimeStamp(charIndex);
			else
				when = DatabaseManager.Instance.GetCharTimeStamp(charIndex);
			
			// Countdown window of 12 hours, or 48 for the confession outfit. restValue is the
			// window minus the time since the stored timestamp.
			TimeSpan ts = new TimeSpan(12, 0, 0);

			if(chara.CurrentBody.IsWinterConfessionOutfit)
				ts = new TimeSpan(48, 0, 0);

			TimeSpan delta = DateTime.Now.Subtract(when);
			TimeSpan restValue = ts - delta;
			int hours = delta.Hours;
			Debug.Log(hours);
			int days = restValue.Days;
			// Whole hours left, counting full days. With 5 h 30 m elapsed in a 12 h window,
			// restValue is 6:30, giving "6" hours and "30" minutes.
			int hoursLeft = restValue.Hours+days*24;
			string timeLeft = hoursLeft.ToString();
			string minLeft = restValue.Minutes.ToString();
			// Pads single-digit minutes so 5 minutes prints as "05".
			if(minLeft.Length == 1)
				minLeft = "0"+minLeft;
			// The fill uses whole elapsed hours: 5 h 30 m elapsed gives 1 - 5/12, about 0.583. The
			// confession outfit uses the remaining hours over 48 instead, so 1 day 6 h left gives
			// 30/48 = 0.625.
			normHeartSegments = 1f-(hours/12f);
			if(chara.CurrentBody.IsWinterConfessionOutfit)
				normHeartSegments = ((float)restValue.Hours + (float)(days*24))/48f;
			// Three confession hearts fill the meter with the gold tier, clear the timer and
			// replace the super love text with a literal English string.
			if(chara.CurrentBody.IsWinterConfessionOutfit && WinterChristmasData.GetConfessionHearts(chara.CharacterIndex) == 3)
			{
				normHeartSegments = 1f;
				if(m_loveTimeTMP != null)
					m_loveTimeTMP.text = string.Empty;
				if(m_loveMeterFill != null && m_loveMeterFills != null)
				{
					m_loveMeterFill.transform.localScale = Vector3.one;
					m_loveMeterFill.vectorGraphics = m_loveMeterFills[2];
				}
				if(m_loveMeterHeart != null && m_loveMeterHearts != null)
				{
					m_loveMeterHeart.vectorGraphics = m_loveMeterHearts[2];
				}
				TMPro.TextMeshPro superLoveModeTMP = m_superLoveTMP;
				UtilityLib.ChangeText(superLoveModeTMP, "Ultimate Love Mode");
			}
			else if(chara.CurrentBody.IsWinterConfessionOutfit)
			{
				// Two confession hearts show the silver tier and one shows bronze, with the
				// countdown text. Any other count keeps whatever tier graphics were last set.
				if(WinterChristmasData.GetConfessionHearts(chara.CharacterIndex) == 2)
				{
					if(m_loveMeterFill != null && m_loveMeterFills != null)
					{
						m_loveMeterFill.transform.localScale = Vector3.one;
						m_loveMeterFill.vectorGraphics = m_loveMeterFills[1];
					}
					if(m_loveMeterHeart != null && m_loveMeterHearts != null)
						m_loveMeterHeart.vectorGraphics = m_loveMeterHearts[1];
				}
				else if(WinterChristmasData.GetConfessionHearts(chara.CharacterIndex) == 1)
				{
					if(m_loveMeterFill != null && m_loveMeterFills != null)
					{
						m_loveMeterFill.transform.localScale = Vector3.one;
						m_loveMeterFill.vectorGraphics = m_loveMeterFills[0];
					}
					if(m_loveMeterHeart != null && m_loveMeterHearts != null)
						m_loveMeterHeart.vectorGraphics = m_loveMeterHearts[0];
				}
				if(m_loveTimeTMP != null)
				{
					m_loveTimeTMP.text = Translator.Translate(Translator.WordType.EXTRA57)
						.Replace("(hours)", timeLeft)
							.Replace("(minutes)", minLeft);
				}
			}
			else if(m_loveTimeTMP != null)
			{
				m_loveTimeTMP.text = Translator.Translate(Translator.WordType.EXTRA57)
									.Replace("(hours)", timeLeft)
									.Replace("(minutes)", minLeft);
			}
		}
		else
		{
			normHeartSegments = (float)interactionHeartsFilled/3f;

			if(hasHeart)
				Debug.Log("CHANGE THIS");
		}

		// Level text is days + 1 over a literal 8, so 4 days reads "5" of "8".
		UtilityLib.ChangeText(m_loveLevelTMP, Translator.Translate(Translator.WordType.EXTRA58)
							.Replace("(number1)", (daysCount+1).ToString())
							.Replace("(number2)", "8"));

		if(m_loveClipTrans != null)
		{
			Vector3 currPos = m_loveClipTrans.localPosition;
			// Moves the clip mask to the fill fraction inside the CLIP_MIN_POS to CLIP_MAX_POS
			// range.
			currPos.x = (CLIP_MAX_POS-CLIP_MIN_POS)*normHeartSegments+CLIP_MIN_POS;
			m_loveClipTrans.localPosition = currPos;
		}

		UtilityLib.SafeSetActive(m_normalLoveObj, !hasSLMHeart);
		UtilityLib.SafeSetActive(m_superLoveObj, hasSLMHeart);

		Color unableToAccessColor = new Color(1f, 1f, 1f, 0.3f);
		
		// All CG tiles and their buttons are cleared and the "no CG" placeholder shown before the
		// list is rebuilt.
		for(int i = 0; i < m_newCGRenderers.Length; ++i)
		{
			UtilityLib.SafeSetActive(m_newCGRenderers[i].gameObject, false);
			SceneManager.Instance.CurrentScene.UIManager.RemoveButton(m_newCGButtons[i]);
		}
		UtilityLib.SafeSetActive(m_noCGRend.gameObject, true);

		// Both calls use the stored selection. Every caller of this method passes that same value
		// as charIndex.
		_CGSetupPerSenpai(m_currSelectedIndex);
		_UpdateCGlist(true, true);
		// The CG arrows are hidden whenever the "no CG" placeholder is showing.
		if(m_newCGRightBtn.gameObject.activeInHierarchy)
			UtilityLib.SafeSetActive(m_newCGRightBtn, !m_noCGRend.gameObject.activeInHierarchy);
		if(m_newCGLeftBtn.gameObject.activeInHierarchy)
			UtilityLib.SafeSetActive(m_newCGLeftBtn, !m_noCGRend.gameObject.activeInHierarchy);

		// Note slots are cleared the same way, and filled in order from slot 0 below.
		for(int i = 0; i < m_newNoteRenderers.Length; ++i)
		{
			UtilityLib.SafeSetActive(m_newNoteRenderers[i].gameObject, false);
			SceneManager.Instance.CurrentScene.UIManager.RemoveButton(m_newNoteButtons[i]);
		}
		UtilityLib.SafeSetActive(m_noNoteRend.gameObject, true);

		#region NOTE HANDLER

		int counterForNotes = 0;
		
		// Indices below 28 get a note slot with the event icon. The placeholder is hidden first.
		// The slot is made clickable and counted only when special outfit state 0 is above 0;
		// otherwise it is hidden and faded.
		if(m_currSelectedIndex < 28)
		{
			UtilityLib.SafeSetActive(m_noNoteRend.gameObject, false);
			UtilityLib.SafeSetActive(m_newNoteRenderers[counterForNotes].gameObject, true);
			if(m_newNoteRenderers[counterForNotes] != null)
			{
				m_newNoteRenderers[counterForNotes].vectorGraphics = ResourceLoader.GetResource(SVGAssetID.TanabataIcon);
				UtilityLib.SafeSetActive(m_newNoteRenderers[counterForNotes].gameObject, true);
			}
			if(DataManager.Instance.GetSpecialOutfitState(m_currSelectedIndex, 0) > 0)
			{
				UtilityLib.SafeSetActive(m_newNoteRenderers[counterForNotes].transform, true);
				m_newNoteRenderers[counterForNotes].color = Color.white;
				m_newNoteRenderers[counterForNotes].transform.localScale = Vector3.one;
				m_newNoteButtons[counterForNotes] = UILib.AddDefaultButton(m_newNoteRenderers[counterForNotes].transform, _OnTanabataNotePress);
				m_newNoteButtons[counterForNotes].SetAnimation(UIButton.HoverAnimTypes.POPUP_SCALE);
				counterForNotes++;
			}
			else
			{
				UtilityLib.SafeSetActive(m_newNoteRenderers[counterForNotes].transform, false);
				m_newNoteRenderers[counterForNotes].color = unableToAccessColor;
			}
		}

		// A received gift adds its charm in the next free slot: slot 0 when no event note was
		// counted, otherwise slot 1.
		if(WhiteDayData.IsGiftReceived(m_currSelectedIndex))
		{
			UtilityLib.SafeSetActive(m_noNoteRend.gameObject, false);
			UtilityLib.SafeSetActive(m_newNoteRenderers[counterForNotes].gameObject, true);
			if(m_newNoteRenderers[counterForNotes] != null)
			{
				m_newNoteRenderers[counterForNotes].vectorGraphics = WhiteDayData.GetWhiteDayCharm(m_currSelectedIndex);
				m_newNoteRenderers[counterForNotes].color = Color.white;
				m_newNoteRenderers[counterForNotes].transform.localScale = Vector3.one;
				m_newNoteButtons[counterForNotes] = UILib.AddDefaultButton(m_newNoteRenderers[counterForNotes].transform, _OnWhiteDayCharmPress);
				m_newNoteButtons[counterForNotes].SetAnimation(UIButton.HoverAnimTypes.POPUP_SCALE);
				counterForNotes++;
			}
		}
		#endregion
	}

	/// <summary>
	/// Builds m_CGStructArray for one senpai: birthday entries first, then extra-visit entries,
	/// with counts taken from GameDatabase.
	/// </summary>
	private void _CGSetupPerSenpai(int charIndex)
	{
		if(m_newCGRenderers == null)
			return;
		m_CGCountForCurrSenpai = 0;

		m_CGCountForCurrSenpai += GameDatabase.CHAR_BIRTHDAY_CG[charIndex].Count;
		m_CGCountForCurrSenpai += GameDatabase.CHAR_NEW_VISIT_CG[charIndex].Count;

		// The placeholder follows the summed count before the index-24 adjustment below.
		UtilityLib.SafeSetActive(m_noCGRend.gameObject, m_CGCountForCurrSenpai <= 0);

		int charIndex1 = charIndex;
		// Index 24 reads its birthday entries from index 23 and reserves one extra array slot. The
		// extra-visit entries still use charIndex.
		if(charIndex1 == 24)
		{
			charIndex1 = 23;
			m_CGCountForCurrSenpai++;
		}

		m_CGStructArray = new CGStruct[m_CGCountForCurrSenpai];

		int counter = 0;

		if(GameDatabase.CHAR_BIRTHDAY_CG[charIndex1].Count != 0)
		{
			int maxRange = GameDatabase.CHAR_BIRTHDAY_CG[charIndex1].Count;
			for(int i = 0; i < maxRange; ++i)
			{
				m_CGStructArray[counter] = new CGStruct();
				m_CGStructArray[counter].cgType = CGType.BDAY;
				m_CGStructArray[counter].label = Translator.Translate(Translator.WordType.SENPAILIST14);
				// Birthday entries unlock through DatabaseManager. Index 23 also accepts index
				// 24's unlock.
				m_CGStructArray[counter].enabled = DatabaseManager.Instance.GetCanSeeBdayCG(charIndex1);
				if(charIndex1 == 23 && !m_CGStructArray[counter].enabled)
					m_CGStructArray[counter].enabled = DatabaseManager.Instance.GetCanSeeBdayCG(24);
				m_CGStructArray[counter].countForType = i;
				counter++;
			}
		}

		if(GameDatabase.CHAR_NEW_VISIT_CG[charIndex].Count != 0)
		{
			int maxRange = GameDatabase.CHAR_NEW_VISIT_CG[charIndex].Count;
			int senpaiSecondVisitCount = DataManager.Instance.GetSenpaiSecondVisitCount(charIndex);

			// Base number of second visits per extra CG, chosen by the senpai's rarity.
			int extraCGThreshold = GameDatabase.GetBaseCountForNewCG(CharacterManager.Instance.GetCharacterFromIndex(charIndex).RarityIndex);
			int threshold = extraCGThreshold;
			int cgExtraCount = senpaiSecondVisitCount;
			for(int i = 0; i < maxRange; ++i)
			{
				threshold = extraCGThreshold;
				cgExtraCount = senpaiSecondVisitCount;

				// Progress shown for entry i is visits minus base * i, clamped to 0 through base.
				// With base 50 and 120 visits: entry 0 shows 50/50, entry 1 shows 50/50 and entry
				// 2 shows 20/50.
				cgExtraCount = Mathf.Clamp(cgExtraCount-(extraCGThreshold*i), 0, threshold);

				m_CGStructArray[counter] = new CGStruct();
				m_CGStructArray[counter].cgType = CGType.EXTRAVISIT;
				m_CGStructArray[counter].label = cgExtraCount+"/"+threshold+"\n"+	
					Translator.Translate(Translator.WordType.SENPAILIST1);
				// Compares the total against the single base value for every entry.
				// _OnSecondCGPress applies the per-entry threshold when a tile is pressed.
				m_CGStructArray[counter].enabled = senpaiSecondVisitCount >= threshold;
				m_CGStructArray[counter].countForType = i;
				counter++;
			}
		}
	}

	private void _UpdateCGlist(bool init, bool increase = true)
	{
		// Index of the last CG page: ceil(count / 4) - 1, so 6 entries give page index 1 and 0
		// entries give -1.
		int maxCGPages = Mathf.CeilToInt(m_CGCountForCurrSenpai/4f)-1;
		// A step past either end returns without redrawing. init redraws the current page without
		// stepping.
		if(!init)
		{
			if(increase)
			{
				if(m_newCGPageNumber >= maxCGPages)
					return;
				m_newCGPageNumber++;
			}
			else
			{
				if(m_newCGPageNumber <= 0)
					return;
				m_newCGPageNumber--;
			}
		}
		
		// The right arrow hides on the last page and the left arrow on the first.
		if(m_newCGPageNumber == maxCGPages)
			UtilityLib.SafeSetActive(m_newCGRightBtn, false);
		else
			UtilityLib.SafeSetActive(m_newCGRightBtn, true);
		if(m_newCGPageNumber == 0)
			UtilityLib.SafeSetActive(m_newCGLeftBtn, false);
		else
			UtilityLib.SafeSetActive(m_newCGLeftBtn, true);
		
		Color unableToAccessColor = new Color(1f, 1f, 1f, 0.3f);
		for(int i = 0; i < 4; ++i)
		{
			// The tile's old button is removed before any new one is added, so repeated redraws do
			// not stack handlers.
			SceneManager.Instance.CurrentScene.UIManager.RemoveButton(m_newCGButtons[i]);
			// Tile i shows entry i + 4 * page. On page 1 tile 2 shows entry 6, and tiles past the
			// end of the array are hidden.
			if(i+4*m_newCGPageNumber >= m_CGStructArray.Length)
				UtilityLib.SafeSetActive(m_newCGRenderers[i].gameObject, false);
			else
			{
				CGStruct structRef = m_CGStructArray[i+4*m_newCGPageNumber];
				UtilityLib.SafeSetActive(m_newCGRenderers[i].gameObject, true);
				m_newCGRenderers[i].transform.localScale = Vector3.one;
				UtilityLib.ChangeText(m_newCGLabels[i], structRef.label);
				if(m_newCGRendererSubIcons[i] != null)
				{
					switch(structRef.cgType)
					{
					case CGType.BDAY:
						{
						m_newCGRendererSubIcons[i].vectorGraphics = ResourceLoader.GetResource(SVGAssetID.BdayIcon);
						UtilityLib.SafeSetActive(m_newCGRendererSubIcons[i].gameObject, true);

						// The unlock is re-read here with the 23 and 24 pairing in both
						// directions, and captured for the button.
						bool isUnlocked = DatabaseManager.Instance.GetCanSeeBdayCG(m_currSelectedIndex);
						if(!isUnlocked && m_currSelectedIndex == 23)
							isUnlocked = DatabaseManager.Instance.GetCanSeeBdayCG(24);
						else if(!isUnlocked && m_currSelectedIndex == 24)
							isUnlocked = DatabaseManager.Instance.GetCanSeeBdayCG(23);

						// structRef is a struct declared inside the loop, so each delegate
						// captures its own copy of the entry.
						m_newCGButtons[i] = UILib.AddDefaultButton(m_newCGRenderers[i].transform, delegate()
						{
							_OnCGPress(CGType.BDAY, structRef.countForType, isUnlocked);
						});
						m_newCGButtons[i].SetAnimation(UIButton.HoverAnimTypes.POPUP_SCALE);
						}
						break;
					case CGType.EXTRAVISIT:
						m_newCGButtons[i] = UILib.AddDefaultButton(m_newCGRenderers[i].transform, delegate()
						{
							_OnCGPress(CGType.EXTRAVISIT, structRef.countForType, structRef.enabled);
						});
						m_newCGButtons[i].SetAnimation(UIButton.HoverAnimTypes.POPUP_SCALE);
						break;
					case CGType.SPECIAL:
						m_newCGRendererSubIcons[i].vectorGraphics = ResourceLoader.GetResource(SVGAssetID.TanabataIcon);
						UtilityLib.SafeSetActive(m_newCGRendererSubIcons[i].gameObject, true);
						m_newCGButtons[i] = UILib.AddDefaultButton(m_newCGRenderers[i].transform, delegate()
						{
							_OnCGPress(structRef.cgType, structRef.countForType, structRef.enabled);
						});
						m_newCGButtons[i].SetAnimation(UIButton.HoverAnimTypes.POPUP_SCALE);
						break;
					}
				}
				
				// Locked tiles keep their button but draw at 30% alpha.
				if(structRef.enabled)
				{
					m_newCGRenderers[i].color = Color.white;

				}
				else
				{
					m_newCGRenderers[i].color = unableToAccessColor;
				}
			}
		}
	}
	
	/**
	 * Goes to interactions if you are allowed to interact.
	 * 
	 */
	private void _OnInterActionButtonPress()
	{
		// Blocked during the love tutorial and when either manager is missing.
		if(m_isLoveTutorial)
			return;
		
		if(SceneManager.Instance == null || GameManager.Instance == null)
			return;

		bool hasInteractionTutorial = false;
		
		// A missing or zero "hasLoveTutorial" key means the interaction tutorial runs. The key is
		// set to 1 at once so it runs only once.
		if(!PlayerPrefs.HasKey("hasLoveTutorial"))
		{
			hasInteractionTutorial = true;
		}
		else
		{
			hasInteractionTutorial = PlayerPrefs.GetInt("hasLoveTutorial") == 0;
		}

		if(hasInteractionTutorial)
		{
			PlayerPrefs.SetInt("hasLoveTutorial", 1);
			PlayerPrefs.Save();
		}

		// The screen root is hidden before InteractionsScene is pushed. _UnpauseScene shows it
		// again.
		Root.SetActive(false);
		SceneManager.Instance.SetCurrentSceneChild<InteractionsScene>(hasInteractionTutorial, false, m_currSelectedIndex, false);
	}

	/**
	 * Calls the appropriate CG on-press function based on the first param.
	 * 
	 * @param	cgType			CGType decides which on-press function is called.
	 * @param	cgCountForType	Count needed to get information about which item in the array being accessed.
	 * @param	isUnlocked		Boolean flag on if items has been paid for or reached a certain threshhold.
	 */
	private void _OnCGPress(CGType cgType, int cgCountForType, bool isUnlocked)
	{
		// SPECIAL entries do nothing here, and the EXTRAVISIT entry's enabled flag is not passed
		// on.
		switch(cgType)
		{
		case CGType.BDAY:
			_OnBdayCGPress(isUnlocked);
			break;
		case CGType.EXTRAVISIT:
			_OnSecondCGPress(cgCountForType);
			break;
		case CGType.SPECIAL:
			break;
		}
	}

	/**
	 * Shows the CG if it has been seen, else a dialog box explains why it can't be played.
	 * 
	 * @param	isUnlocked	Boolean flag in regards to whether or not this item has been unlocked.
	 */
	private void _OnBdayCGPress(bool isUnlocked)
	{
		if(m_isLoveTutorial)
			return;
		
		if(SceneManager.Instance == null)
			return;

		if(SoundManager.Instance != null)
			SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
		
		int charIndex = m_currSelectedIndex;

		// The isUnlocked argument is replaced by a fresh lookup, with 23 and 24 accepting each
		// other's unlock.
		isUnlocked = DatabaseManager.Instance.GetCanSeeBdayCG(charIndex);

		if(!isUnlocked && charIndex == 24)
			isUnlocked = DatabaseManager.Instance.GetCanSeeBdayCG(23);
		else if(!isUnlocked && charIndex == 23)
			isUnlocked = DatabaseManager.Instance.GetCanSeeBdayCG(24);

		// Index 24 plays index 23's birthday CG.
		if(charIndex == 24)
			charIndex = 23;

		if(!isUnlocked)
		{
			SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE,
			                                                         Translator.Translate(Translator.WordType.SENPAILIST14) + Translator.Translate(Translator.WordType.CG),
			                                                         Translator.Translate(Translator.WordType.EXTRA59));
			return;
		}

		// The CG plays only when birthday text exists for the index. Otherwise a popup explains
		// instead.
		if(Translator.s_cgBirthdayText[charIndex].Length > 0)
			SceneManager.Instance.SetCurrentSceneChild<CGEventScene>(charIndex, 0, 1);
		else
			SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE,
			   														 Translator.Translate(Translator.WordType.EXTRA25),
			                                                         Translator.Translate(Translator.WordType.EXTRA26));
	}

	/**
	 * If the threshold has been met, then go to the CG scene, else let the user know they need to visit more.
	 * 
	 */
	private void _OnSecondCGPress(int counter = 0)
	{
		if(m_isLoveTutorial)
			return;

		if(SceneManager.Instance == null)
			return;
		
		if(SoundManager.Instance != null)
			SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);

		// The 150 is overwritten on the next line by base * (counter + 1). With base 50 and
		// counter 1 the threshold is 100.
		int threshold = 150;

		threshold = GameDatabase.GetBaseCountForNewCG(CharacterManager.Instance.GetCharacterFromIndex(m_currSelectedIndex).RarityIndex)*(counter+1);

		// With 70 visits against 100 this is 30. The popup then shows 70 - 50 = 20 of 50 and asks
		// for 30 more.
		int needMoreVisits = threshold-DataManager.Instance.GetSenpaiSecondVisitCount(m_currSelectedIndex);

		if(needMoreVisits > 0)
		{
			int extraCGThreshold = GameDatabase.GetBaseCountForNewCG(CharacterManager.Instance.GetCharacterFromIndex(m_currSelectedIndex).RarityIndex);
			int cgExtraCount = DataManager.Instance.GetSenpaiSecondVisitCount(m_currSelectedIndex)-extraCGThreshold*counter;
			threshold = threshold-extraCGThreshold*counter;

			string infoText = Translator.Translate(Translator.WordType.EXTRA61)
				.Replace("(number1)", cgExtraCount.ToString())
					.Replace("(number2)", threshold.ToString())
						.Replace("(number3)", needMoreVisits.ToString());
			SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE,
				Translator.Translate(Translator.WordType.EXTRA62), infoText);
		}
		else
			SceneManager.Instance.SetCurrentSceneChild<CGEventScene>(m_currSelectedIndex, 0, 2+counter);
	}

	/**
	 * Shows the star festival CG once at least 28 senpai have their special outfit, else a dialog box.
	 * 
	 */
	private void _OnTanabataCGPress()
	{
		if(m_isLoveTutorial)
			return;

		if(SceneManager.Instance == null)
			return;
		
		if(SoundManager.Instance != null)
			SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);

		// Counter
		int counter = 0;

		// Counts how many of the DataManager.MAN_NUMBER senpai have special outfit state 0 above
		// 0. 28 or more unlocks the panning CG.
		for(int i = 0; i < DataManager.MAN_NUMBER; ++i)
		{
			if(DataManager.Instance.GetSpecialOutfitState(i, 0) > 0)
				counter++;
		}

		bool isUnlocked = counter >= 28;
		if(!isUnlocked)
		{
			string infoText = Translator.Translate(Translator.WordType.EXTRA63);
			SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE, 
			                                                         Translator.Translate(Translator.WordType.TANABATA1) + " CG", infoText);
		}
		else
			SceneManager.Instance.SetCurrentSceneChild<PanningCGScene>(PanningCGScene.BIGCGTYPE.StarFestival);
	}

	/**
	 * Does the tanabata message sequence.
	 * 
	 */
	private void _OnTanabataNotePress()
	{
		if(m_isLoveTutorial)
			return;

		if(SceneManager.Instance == null)
			return;
		
		if(SoundManager.Instance != null)
			SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);

		// isLocked is false here, so the press opens TanabataScene for the selected senpai.
		bool isLocked = false;
		
		if(isLocked)
		{
			string infoText = Translator.Translate(Translator.WordType.EXTRA64);
			SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE,
																	 Translator.Translate(Translator.WordType.EXTRA65), infoText);
		}
		else
			SceneManager.Instance.SetCurrentSceneChild<TanabataScene>(true,true,m_currSelectedIndex, false);
	}

	/**
	 * Goes to the white day sequence of the selected senpai.
	 * 
	 */
	private void _OnWhiteDayCharmPress()
	{
		if(m_isLoveTutorial)
			return;
		
		if(SceneManager.Instance == null)
			return;
		
		if(SoundManager.Instance != null)
			SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);

		// Opens the sequence for the selected senpai with a second argument of true.
		SceneManager.Instance.SetCurrentSceneChild<WhiteDaySequence>(m_currSelectedIndex, true);
	}

	/**
	 * Shows closet information of a character given the index of the character.
	 * 
	 * @param	charIndex 	Character index.
	 */
	public void ShowSenpaiCloset(int charIndex)
	{
		// Arms the slot marker with -2 and opens the closet. _ShowCloset scans page 0. Each
		// _PopulateCloset call then adds 2 to the page with wrap-around and scans again, recording
		// the first slot whose database index lies strictly between 927 and 959. The last line
		// selects the recorded slot.
		m_halloweenToCenter = -2;
		_ShowCloset(charIndex);
		_PopulateCloset(charIndex, CharacterCostume.Types.BODY, 2);
		_PopulateCloset(charIndex, CharacterCostume.Types.BODY, 2);
		_PopulateCloset(charIndex, CharacterCostume.Types.BODY, 2);
		_OnClosetItemPress(m_halloweenToCenter);
	}

	/// <summary>
	/// Same steps as ShowSenpaiCloset for head costumes, using m_halloweenToCenter2 and database
	/// indices strictly between 1022 and 1055.
	/// </summary>
	public void ShowSenpaiHeadgearCloset(int charIndex)
	{
		m_halloweenToCenter2 = -2;
		_ShowCloset(charIndex);
		_PopulateCloset(charIndex, CharacterCostume.Types.HEAD, 2);
		_PopulateCloset(charIndex, CharacterCostume.Types.HEAD, 2);
		_PopulateCloset(charIndex, CharacterCostume.Types.HEAD, 2);
		_OnClosetItemPress(m_halloweenToCenter2);
	}

	/**
	 * Shows closet information of a character given the index of the character.
	 * 
	 * @param	charIndex 	Character index.
	 */
	private void _ShowCloset(int charIndex)
	{
		// Blocked during the love tutorial.
		if(m_isLoveTutorial)
			return;

		// In the tutorial only the POINT_TO_CLOSET step passes. It advances to POINT_TO_OUTFIT and
		// points at slot 1.
		if(m_currState != TutorialState.NONE)
		{
			if(m_currState == TutorialState.POINT_TO_CLOSET)
			{
				m_currState = TutorialState.POINT_TO_OUTFIT;
				AnimationLib.LerpWorldPosGameObject(m_fingerObj, m_closetItemList[1].transform.position, 1f, false);
				m_blinkerObj.transform.position = m_closetItemList[1].transform.position;
			}
			else
				return;
		}

		if(CharacterManager.Instance == null)
			return;

		Character chara = CharacterManager.Instance.CharacterList[charIndex];
		bool isCharSeen = DataManager.Instance.IsSenpaiSeen(chara.CharacterIndex);

		if(!isCharSeen)
		    return;

		// The closet opens only for senpai that have visited at least once or are in the cafe now.
		if(chara.VisitCount < 1 && !GameManager.Instance.GetCafe.IsCharacterInCafe(chara.CharacterIndex))
			return;

		m_infoObj.SetActive(false);
		m_closetInfoObjs.SetActive(true);
		m_closetObj.SetActive(true);
		m_listObj.SetActive(false);
		m_loveObj.SetActive(false);
		m_nonLoveObj.SetActive(false);

		if(m_closetCostumeNameTMP != null)
			m_closetCostumeNameTMP.text = Translator.Translate(Translator.WordType.EXTRA66);

		if(m_charObj != null)
			UnityEngine.Object.Destroy(m_charObj);

		// Loads the equipped prefab and lifts its renderers by 1500 onto the UI layer so it draws
		// above the closet panel.
		m_charObj = ResourceLoader.GetResource(chara.GetCharacterPrefabID());

		GameScenePrefabAdjustments.AdjustCharFaceByCostumeEquipped(m_charObj, charIndex);

		m_charRends = m_charObj.GetComponentsInChildren<SVGRenderer>(true);
		
		foreach(SVGRenderer rend in m_charRends)
		{
			if(rend != null)
			{
				rend.sortingOrder += 1500;
				rend.gameObject.layer = LayerMask.NameToLayer("UI");
			}
		}
		
		m_charObj.transform.parent = m_closetCharRoot;
		m_charObj.transform.localPosition = Vector3.zero;
		m_charObj.transform.localScale = Vector3.one;

		if(m_charObj != null)
		{
			Animator ani = m_charObj.GetComponent<Animator>();
			
			if(ani != null)
				ani.enabled = false;
		}
		
		if(m_currState == TutorialState.NONE)
		{
			// The special tab appears only at interest level 4 when the senpai has special
			// costumes.
			UtilityLib.SafeSetActive(m_closetStarButton.transform, 
			                            chara.InterestLevel == 4 && chara.GetAvailableSpecial > 0);
		}

		if(m_infoButtonRend != null)
			m_infoButtonRend.vectorGraphics = m_unpressedSVG;
		if(m_closetButtonRend != null)
			m_closetButtonRend.vectorGraphics = m_pressedSVG;
		if(m_loveButtonRend != null)
			m_loveButtonRend.vectorGraphics = m_unpressedSVG;

		// Opening always starts on page 0 of body costumes for the stored selection.
		m_closetPageIndex = 0;
		_PopulateCloset(m_currSelectedIndex, CharacterCostume.Types.BODY);
	}

	/**
	 * Do actions on purchase button.
	 * 
	 */
	private void _OnClosetBuyButtonPress()
	{
		if(DataManager.Instance == null)
			return;

		// Tutorial: pressing buy swaps in an enabled use button labelled with the SHOP4 text, then
		// the purchase flow below continues as usual.
		if(m_currState == TutorialState.POINT_TO_BUY)
		{
			m_currState = TutorialState.POINT_TO_USE;
			m_closetBuyButton.transform.gameObject.SetActive(false);
			m_closetUseBuyButton.transform.gameObject.SetActive(true);
			m_closetUseBuyButton.IsEnabled = true;
			m_closetUseBuyButton.NotifyButtonDownIsHovering(false);
			
			if(m_closetUseButtonTMP != null)
				m_closetUseButtonTMP.text = Translator.Translate(Translator.WordType.SHOP4);
			if(m_closetUseButtonTMP2 != null)
				m_closetUseButtonTMP2.text = Translator.Translate(Translator.WordType.SHOP4);
		}

		// Costume index = slot + 6 * page: slot 2 on page 1 is costume 8.
		int index = m_currClosetSelIndex + 6*m_closetPageIndex;
		CharacterCostume chk = new CharacterCostume(m_currSelectedIndex, m_currClosetShown, index);

		// When the matching balance covers the cost, the confirmation popup opens; otherwise an
		// error popup opens. The character is hidden in both cases and shown again by
		// _UnpauseScene.
		if(chk.IsGemBuyable)
		{
			int currGemCount = (int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems);

			if(currGemCount >= chk.Cost)
			{
				if(SceneManager.Instance != null)
				{
					UtilityLib.SafeSetActive(m_charObj, false);
					if(SoundManager.Instance != null)
						SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);

					SceneManager.Instance.SetCurrentSceneChild<ClosetConfirmPopupScene>(m_closetPopupObj,
						chk, index);
				}
			}
			else
			{
				if(SceneManager.Instance != null)
				{
					UtilityLib.SafeSetActive(m_charObj, false);
					if(SoundManager.Instance != null)
						SoundManager.Instance.PlaySFX(SoundManager.SfxID.Error);
					SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE,
						Translator.Translate(Translator.WordType.ERROR), Translator.Translate(Translator.WordType.SHOP2));
				}
			}
		}
		else
		{
			int currCoinCount = (int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins);
			
			if(currCoinCount >= chk.Cost)
			{
				if(SceneManager.Instance != null)
				{
					UtilityLib.SafeSetActive(m_charObj, false);
					if(SoundManager.Instance != null)
						SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
					SceneManager.Instance.SetCurrentSceneChild<ClosetConfirmPopupScene>(m_closetPopupObj,
						chk, index);
				}
			}
			else
			{
				if(SceneManager.Instance != null)
				{
					UtilityLib.SafeSetActive(m_charObj, false);
					if(SoundManager.Instance != null)
						SoundManager.Instance.PlaySFX(SoundManager.SfxID.Error);
					SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE,
						Translator.Translate(Translator.WordType.ERROR), Translator.Translate(Translator.WordType.SHOP2));
				}
			}
		}
	}

	/**
	 * Does actions for the use button.
	 * 
	 */
	private void _OnClosetUseButtonPress()
	{
		if(CharacterManager.Instance == null)
			return;

		// Tutorial: pressing use moves to END, which _OnClosetItemPress turns into completion
		// below.
		if(m_currState == TutorialState.POINT_TO_USE)
			m_currState = TutorialState.END;

		Character chara = CharacterManager.Instance.CharacterList[m_currSelectedIndex];
		
		// Body and head store a new CharacterCostume, while special stores only the costume index.
		// The index is slot + 6 * page.
		switch(m_currClosetShown)
		{
		case CharacterCostume.Types.BODY:
			{
				chara.CurrentBody = new CharacterCostume(m_currSelectedIndex, 
					                                     m_currClosetShown, 
					                                     m_currClosetSelIndex+6*m_closetPageIndex);
				break;
			}
		case CharacterCostume.Types.HEAD:
			{
				chara.CurrentHeadgear = new CharacterCostume(m_currSelectedIndex, 
					                                         m_currClosetShown, 
					                                         m_currClosetSelIndex+6*m_closetPageIndex);
				break;
			}
		case CharacterCostume.Types.SPECIAL:
			{
				chara.CurrentSpecial = m_currClosetSelIndex+6*m_closetPageIndex;
				break;
			}
		default:
			break;
		}

		// The equipped star moves to the selected slot when a slot is selected.
		if(m_currClosetSelIndex > -1 && m_currClosetSelIndex < 6)
		{
			m_closetStar.transform.localPosition = m_closetItemList[m_currClosetSelIndex].transform.localPosition;

			if(SoundManager.Instance != null)
				SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
		}

		// Re-presses the same slot with the selection cleared, so the use button refreshes and now
		// shows as equipped.
		int i = m_currClosetSelIndex;
		m_currClosetSelIndex = -1;
		_OnClosetItemPress(i);
	}
	
	/**
	 * When the closet item is pressed, populate the cloet item preview, and the outfit name. Also
	 * change whether or not you can buy or use it.
	 * 
	 * @param	index	The clicked off item.
	 */
	private void _OnClosetItemPress(int index)
	{
		if(m_closetTanabataPopup.activeSelf)
			return;

		// In the tutorial only slot 1 at POINT_TO_OUTFIT, or any call at END, gets through.
		if(m_currState != TutorialState.NONE)
		{
			if(m_currState != TutorialState.POINT_TO_OUTFIT || index != 1)
			{
				if(m_currState != TutorialState.END)
					return;
			}
		}

		UtilityLib.SafeSetActive(m_closetOuterInterTag, false);

		// Pressing the already selected slot acts like pressing whichever of buy or use is
		// visible.
		if(index == m_currClosetSelIndex)
		{
			if(index >= 0)
			{
				if(m_closetBuyButton.IsGameObjectActiveInHeirarchy)
					m_closetBuyButton.NotifyButtonPressSuccess();
				else if(m_closetUseBuyButton.IsGameObjectActiveInHeirarchy)
					m_closetUseBuyButton.NotifyButtonPressSuccess();
			}
		}
		else if(m_closetItemList != null)
		{
			if(CharacterManager.Instance == null)
				return;

			Character chara = CharacterManager.Instance.CharacterList[m_currSelectedIndex];
			// The outer tag mirrors the pressed slot's own tag.
			UtilityLib.SafeSetActive(m_closetOuterInterTag, m_closetItemInterTag[index].gameObject.activeInHierarchy);
			if(m_currClosetSelIndex > -1 && m_currClosetSelIndex < 6)
				m_closetItemList[m_currClosetSelIndex].vectorGraphics = m_closetUnpressedSVG;

			m_currClosetSelIndex = index;
			m_closetItemList[m_currClosetSelIndex].vectorGraphics = m_closetPressedSVG;
			// From here index is the costume index across pages, no longer the slot.
			index += 6*m_closetPageIndex;
			
			CharacterCostume reqCost = new CharacterCostume(m_currSelectedIndex, m_currClosetShown, index);

			if(m_closetCostumeNameTMP != null)
				m_closetCostumeNameTMP.text = reqCost.CostumeName;

			bool hasCostume = reqCost.IsBought;

			// Tutorial ownership is fixed: END treats the costume as owned, and other steps treat
			// it as unowned so buy shows. POINT_TO_OUTFIT also advances to POINT_TO_BUY.
			if(m_currState != TutorialState.NONE)
			{
				if(m_currState == TutorialState.END)
				{
					hasCostume = true;
				}
				else
				{
					hasCostume = false;
					
					if(m_currState == TutorialState.POINT_TO_OUTFIT)
					{
						m_currState = TutorialState.POINT_TO_BUY;
						AnimationLib.LerpWorldPosGameObject(m_fingerObj, m_closetBuyButton.transform.position, 1f, false);
						m_blinkerObj.transform.position = m_closetBuyButton.transform.position;
					}
				}
			}

			bool equip = false;

			switch(m_currClosetShown)
			{
			case CharacterCostume.Types.BODY:
				equip = reqCost.DatabaseIndex == chara.CurrentBody.DatabaseIndex;
				break;
			case CharacterCostume.Types.HEAD:
				equip = reqCost.DatabaseIndex == chara.CurrentHeadgear.DatabaseIndex;
				break;
			case CharacterCostume.Types.SPECIAL:
				// Special costumes are always treated as owned. Equipped means the index matches
				// DataManager's stored special index.
				hasCostume = true;
				equip = index == DataManager.Instance.GetSenpaiCostumeSpecialIndex(m_currSelectedIndex);
				break;
			default:
				break;
			}

			if(m_charObj != null)
				UnityEngine.Object.Destroy(m_charObj);

			// Body previews load the outfit prefab itself. Head and special previews keep the
			// current body, except for three listed character and costume pairs that load outfit
			// 0.
			if(m_currClosetShown == CharacterCostume.Types.BODY)
			{
				m_charObj = ResourceLoader.GetResource(chara.CharacterOutfitList[index]);
			}
			else
			{
				if((chara.CharacterIndex == 1 && chara.CurrentBody.CostumeCharacterIndex == 1) ||
					(chara.CharacterIndex == 8 && chara.CurrentBody.CostumeCharacterIndex == 1) ||
					(chara.CharacterIndex == 18 && chara.CurrentBody.CostumeCharacterIndex == 11))
					m_charObj = ResourceLoader.GetResource(chara.CharacterOutfitList[0]);
				else
					m_charObj = ResourceLoader.GetResource(chara.GetCharacterPrefabID());
			}

			Transform faceTrans = m_charObj.transform.FindChild("torso/head");
			
			if(faceTrans != null)
			{
				SVGRenderer faceRend = faceTrans.GetComponent<SVGRenderer>();
					
				if(faceRend != null)
				{
					// Head previews take the face from the headgear list at [costume][current
					// special]. Special previews use [current headgear][costume]. Body previews
					// reset the face unless one of the three listed pairs applies.
					if(m_currClosetShown == CharacterCostume.Types.HEAD)
						faceRend.vectorGraphics = ResourceLoader.GetResource(
							chara.CharacterHeadGearList[index][chara.CurrentSpecial]);
					else if(m_currClosetShown == CharacterCostume.Types.SPECIAL)
						faceRend.vectorGraphics = ResourceLoader.GetResource(
							chara.CharacterHeadGearList[chara.CurrentHeadgear.CostumeCharacterIndex][index]);
					else if(!((chara.CharacterIndex == 1 && index == 1) ||
					        (chara.CharacterIndex == 8 && index == 1) ||
					        (chara.CharacterIndex == 18 && index == 11)))
						faceRend.vectorGraphics = chara.GetCharacterFaceSVG();
				}
			}

			SVGRenderer[] m_closetCharRenders = m_charObj.GetComponentsInChildren<SVGRenderer>();

			foreach(SVGRenderer rend in m_closetCharRenders)
			{
				if(rend != null)
				{
					// Lifted by 1500 onto the UI layer to draw above the closet panel, as in
					// _ShowCloset.
					rend.sortingOrder += 1500;
					rend.gameObject.layer = LayerMask.NameToLayer("UI");
				}
			}

			m_charObj.transform.parent = m_closetCharRoot;
			m_charObj.transform.localPosition = Vector3.zero;
			m_charObj.transform.localScale = Vector3.one;

			if(m_charObj != null)
			{
				Animator ani = m_charObj.GetComponent<Animator>();
				
				if(ani != null)
					ani.enabled = false;
			}

			// Exactly one of buy or use shows. Use is disabled and held down with the EQUIP6 text
			// when the costume is already equipped.
			UtilityLib.SafeSetActive(m_closetBuyButton.transform, !hasCostume);
			UtilityLib.SafeSetActive(m_closetUseBuyButton.transform, hasCostume);

			if(hasCostume)
			{
				m_closetUseBuyButton.IsEnabled = !equip;

				if(equip)
				{
					if(m_closetUseButtonTMP != null)
						m_closetUseButtonTMP.text = Translator.Translate(Translator.WordType.EQUIP6);
					if(m_closetUseButtonTMP2 != null)
						m_closetUseButtonTMP2.text = Translator.Translate(Translator.WordType.EQUIP6);

					m_closetUseBuyButton.NotifyButtonDownIsHovering(true);
				}
				else
				{
					if(m_closetUseButtonTMP != null)
						m_closetUseButtonTMP.text = Translator.Translate(Translator.WordType.SHOP4);
					if(m_closetUseButtonTMP2 != null)
						m_closetUseButtonTMP2.text = Translator.Translate(Translator.WordType.SHOP4);

					m_closetUseBuyButton.NotifyButtonDownIsHovering(false);
				}
			}
			else
			{
				// The price is written to both stacked buy labels, with the gem or coin icon.
				if(m_closetBuyButtonTMP != null)
					m_closetBuyButtonTMP.text = "" + reqCost.Cost;
				if(m_closetBuyButtonTMP2 != null)
					m_closetBuyButtonTMP2.text = "" + reqCost.Cost;

				if(reqCost.IsGemBuyable)
					m_closetBuyIconRend.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.IconGem);
				else
					m_closetBuyIconRend.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.IconCoin);
			}
		}

		// After the tutorial's use press, the tutorial is marked done in DatabaseManager and in
		// GameParam and the scene exits after a fade. END2 blocks repeats.
		if(m_currState == TutorialState.END)
		{
			m_currState = TutorialState.END2;

			if(DatabaseManager.Instance != null)
				DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.HAS_DONE_CLOSET_TUTORIAL, 1);

			GameParam.IsCostumeTutorial = false;

			TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
				delegate()
				{
					if(SceneManager.Instance != null)
						SceneManager.Instance.ExitCurrentScene();
				});
		}
	}

	/**
	 * Populates each of the closet items with the proper data.
	 * 
	 * @param	charIndex 	Character index.
	 * @param	toShow		Which set of clothes to show. 
	 */
	private void _PopulateCloset(int charIndex, CharacterCostume.Types toShow, int pageIndex = 0)
	{
		// The tutorial allows only body costumes.
		if(m_currState != TutorialState.NONE && toShow != CharacterCostume.Types.BODY)
			return;

		if(CharacterManager.Instance == null)
			return;

		UtilityLib.SafeSetActive(m_closetOuterInterTag, false);

		Character chara = CharacterManager.Instance.CharacterList[charIndex];
		int availSet = 0;
		
		if(m_currState == TutorialState.NONE)
		{
			m_closetCostumeButton.SetUnpressedSprite();
			m_closetHeadButton.SetUnpressedSprite();
			m_closetStarButton.SetUnpressedSprite();
		}

		m_currClosetShown = toShow;
		
		CharacterCostume reqCost = new CharacterCostume();
		
		if(m_closetCostumeNameTMP != null && reqCost.CostumeName != null)
			m_closetCostumeNameTMP.text = reqCost.CostumeName;

		bool isNotEquippIndex = false;
		bool isOkayToBuy = false;
		// Special outfit state 10 is read for the body list. It is forced to 2 when the outfit is
		// unlocked or the event is off; a value of 0 removes one costume from the count.
		int localWhiteDayIndex = DataManager.Instance.GetSpecialOutfitState(charIndex, 10);
		if(WhiteDayData.IsWhiteDayOutfitUnlocked(charIndex) || 
			!GameParam.IsWhiteDayAvailable)
			localWhiteDayIndex = 2;

		switch(toShow)
		{
		case CharacterCostume.Types.BODY:
			{
				availSet = chara.GetAvailableCostumes;
				m_closetEquipIndex = chara.CurrentBody.CostumeCharacterIndex;
				// Builds the equipped costume. Both flags compare it with itself, so the use
				// button shows as equipped and disabled.
				reqCost = new CharacterCostume(charIndex, toShow, m_closetEquipIndex);
				isOkayToBuy = reqCost.IsBought;
				isNotEquippIndex = reqCost.DatabaseIndex == chara.CurrentBody.DatabaseIndex;
				// On the first page load the outer tag shows for an equipped tagged outfit, using
				// "btn_interact" or "alt" by outfit kind.
				if(pageIndex == 0)
				{
					if(chara.CurrentBody.IsTanabataOutfit)
					{
						UtilityLib.SafeSetActive(m_closetOuterInterTag, true);
						Transform trans = m_closetOuterInterTag.transform.FindChild("btn_interact");
						UtilityLib.SafeSetActive(trans, true);
						Transform trans2 = m_closetOuterInterTag.transform.FindChild("alt");
						UtilityLib.SafeSetActive(trans2, false);
					}
					if(chara.CurrentBody.IsWinterConfessionOutfit)
					{
						UtilityLib.SafeSetActive(m_closetOuterInterTag, true);
						Transform trans = m_closetOuterInterTag.transform.FindChild("btn_interact");
						UtilityLib.SafeSetActive(trans, false);
						Transform trans2 = m_closetOuterInterTag.transform.FindChild("alt");
						UtilityLib.SafeSetActive(trans2, true);
					}
				}
				// During the tutorial the equipped index is forced to 0 and the name reads as
				// DEFAULT.
				if(m_currState != TutorialState.NONE)
				{
					m_closetEquipIndex = 0;
					
					if(m_closetCostumeNameTMP != null)
						m_closetCostumeNameTMP.text = Translator.Translate(Translator.WordType.DEFAULT);
				}
				else
				{
					if(m_closetCostumeNameTMP != null)
						m_closetCostumeNameTMP.text = chara.CurrentBody.CostumeName;
					
					m_closetCostumeButton.SetPressedSprite();
				}

				if(m_closetTitleTMP != null)
					m_closetTitleTMP.text = Translator.Translate(Translator.WordType.SENPAILIST15);

				if(localWhiteDayIndex == 0)
					availSet -= 1;

				break;
			}
		case CharacterCostume.Types.HEAD:
			{
				availSet = chara.GetAvailableHeadgear;
				m_closetEquipIndex = chara.CurrentHeadgear.CostumeCharacterIndex;
				reqCost = new CharacterCostume(charIndex, toShow, m_closetEquipIndex);
				isOkayToBuy = reqCost.IsBought;
				isNotEquippIndex = reqCost.DatabaseIndex == chara.CurrentHeadgear.DatabaseIndex;

				if(m_closetCostumeNameTMP != null)
					m_closetCostumeNameTMP.text = chara.CurrentHeadgear.CostumeName;
				
				if(m_currState == TutorialState.NONE)
					m_closetHeadButton.SetPressedSprite();

				if(m_closetTitleTMP != null)
					m_closetTitleTMP.text = Translator.Translate(Translator.WordType.SENPAILIST16);

				break;
			}
		case CharacterCostume.Types.SPECIAL:
			{
				isOkayToBuy = true;
				availSet = chara.GetAvailableSpecial;
				m_closetEquipIndex = chara.CurrentSpecial;
				isNotEquippIndex = m_closetEquipIndex == DataManager.Instance.GetSenpaiCostumeSpecialIndex(m_currSelectedIndex);
				
				if(m_closetCostumeNameTMP != null)
					m_closetCostumeNameTMP.text = new CharacterCostume(chara.CharacterIndex, 
						               CharacterCostume.Types.SPECIAL, m_closetEquipIndex).CostumeName;
				
				if(m_currState == TutorialState.NONE)
					m_closetStarButton.SetPressedSprite();

				if(m_closetTitleTMP != null)
					m_closetTitleTMP.text = Translator.Translate(Translator.WordType.SPECIAL);

				break;
			}
		default:
			break;
		}

		// Page count: 14 costumes give ceil(14 / 6) = 3 pages. The third and fourth page dots show
		// only when there are that many pages.
		int numPages = Mathf.CeilToInt(availSet/6f);
		UtilityLib.SafeSetActive(m_closetPage3, numPages > 2);
		UtilityLib.SafeSetActive(m_closetPage4, numPages > 3);

		UtilityLib.SafeSetActive(m_closetMultiplePage, availSet > 6 && m_currState == TutorialState.NONE);

		if(availSet > 6)
		{
			// The step wraps: -1 from page 0 goes to the last page, and one past the last returns
			// to 0.
			m_closetPageIndex += pageIndex;

			if(m_closetPageIndex < 0)
				m_closetPageIndex = numPages-1;
			else if(m_closetPageIndex >= numPages)
				m_closetPageIndex = 0;

			if(m_closetPageCircle != null)
			{
				Vector3 pos = m_closetPageCircle.localPosition;
				
				// The page dot moves 35.4 units right per page, from -175.6 for page 0 to -69.4
				// for page 3 or later.
				if(m_closetPageIndex == 0)
					pos.x = -175.6f;
				else if(m_closetPageIndex == 1)
					pos.x = -140.2f;
				else if(m_closetPageIndex == 2)
					pos.x = -104.8f;
				else
					pos.x = -69.4f;
				
				m_closetPageCircle.localPosition = pos;
			}
		}

		UtilityLib.SafeSetActive(m_closetBuyButton.transform, !isOkayToBuy);
		UtilityLib.SafeSetActive(m_closetUseBuyButton.transform, isOkayToBuy);

		m_closetUseBuyButton.NotifyButtonDownIsHovering(isNotEquippIndex);
		m_closetUseBuyButton.IsEnabled = !isNotEquippIndex;

		if(isNotEquippIndex)
		{
			if(m_closetUseButtonTMP != null)
				m_closetUseButtonTMP.text = Translator.Translate(Translator.WordType.EQUIP6);
			if(m_closetUseButtonTMP2 != null)
				m_closetUseButtonTMP2.text = Translator.Translate(Translator.WordType.EQUIP6);
		}
		else
		{
			if(m_closetUseButtonTMP != null)
				m_closetUseButtonTMP.text = Translator.Translate(Translator.WordType.SHOP4);
			if(m_closetUseButtonTMP2 != null)
				m_closetUseButtonTMP2.text = Translator.Translate(Translator.WordType.SHOP4);
		}

		m_currClosetSelIndex = -1;

		if(m_closetItemList != null)
		{
			for(int i = 0; i < m_closetItemList.Length; ++i)
			{
				// The slot of the equipped costume is its index mod 6.
				if(i == m_closetEquipIndex%6)
				{
					m_closetStar.gameObject.SetActive(false);

					if(availSet < 7)
					{
						m_closetStar.gameObject.SetActive(true);
						m_closetStar.transform.localPosition = m_closetItemList[i].transform.localPosition;
						// The selected index is set to the equipped index, which is the slot when
						// there is only one page.
						m_currClosetSelIndex = m_closetEquipIndex;
					}
					else
					{
						// With several pages the star shows only on the page that holds the
						// equipped costume, for costumes 0 to 23: equipped costume 8 shows on page
						// 1, slot 2.
						if((m_closetEquipIndex > -1 && m_closetEquipIndex <= 5 && m_closetPageIndex == 0) ||
						   (m_closetEquipIndex > 5 && m_closetEquipIndex <= 11 && m_closetPageIndex == 1) ||
						   (m_closetEquipIndex > 11 && m_closetEquipIndex <= 17 && m_closetPageIndex == 2) ||
						   (m_closetEquipIndex > 17 && m_closetEquipIndex <= 23 && m_closetPageIndex == 3))
						{
							int starLoc = 0;

							m_closetStar.gameObject.SetActive(true);
							m_closetStar.transform.localPosition = m_closetItemList[i+starLoc].transform.localPosition;
							m_currClosetSelIndex = i;
						}
					}
				}

				if(i == m_currClosetSelIndex)
					m_closetItemList[i].vectorGraphics = m_closetPressedSVG;
				else
					m_closetItemList[i].vectorGraphics = m_closetUnpressedSVG;

				int additionalCosCount = 0;

				m_closetItemPreviewList[i].sprite = null;

				CharacterCostume.SetPreview(m_closetItemPreviewList[i],
											charIndex,
											toShow,
											i+m_closetPageIndex*6+additionalCosCount,
											chara.CurrentSpecial);

				// Slot i shows costume i + 6 * page.
				CharacterCostume closetCostume = new CharacterCostume(charIndex, toShow, i+m_closetPageIndex*6+additionalCosCount);

				// A partial last page shows only availSet % 6 slots: 14 costumes on page 2 show
				// slots 0 and 1.
				if(numPages == m_closetPageIndex+1 && availSet%6 != 0) 
				{
					m_closetItemList[i].gameObject.SetActive(i < availSet%6);
				}
				else
				{
					m_closetItemList[i].gameObject.SetActive(true);
				}

				m_closetItemNewRibbon[i].gameObject.SetActive(closetCostume.IsNew);

				// While armed at -2, the first slot on the scanned page whose database index lies
				// strictly between 927 and 959 is recorded, and later scans leave it alone.
				if(closetCostume.DatabaseIndex > 927 && closetCostume.DatabaseIndex < 959 && m_halloweenToCenter == -2)
				{
					if(m_halloweenToCenter == -2)
					{
						m_halloweenToCenter = i;
					} else if(numPages == m_closetPageIndex+1 && availSet%6 != 0 && i < availSet%6)
					{
						m_halloweenToCenter = i;
					}
				}
				if(closetCostume.DatabaseIndex > 1022 && closetCostume.DatabaseIndex < 1055 && m_halloweenToCenter2 == -2)
				{
					if(m_halloweenToCenter2 == -2)
					{
						m_halloweenToCenter2 = i;
					} else if(numPages == m_closetPageIndex+1 && availSet%6 != 0 && i < availSet%6)
					{
						m_halloweenToCenter2 = i;
					}
				}
				// Body slots holding a tagged outfit show their own tag. The outer tag's buttons
				// are switched to match the last such slot scanned.
				if(toShow == CharacterCostume.Types.BODY)
				{
					CharacterCostume closetCostume2 = new CharacterCostume(charIndex, CharacterCostume.Types.BODY, i+m_closetPageIndex*6);
					if(closetCostume2.IsTanabataOutfit)
					{
						m_closetItemInterTag[i].gameObject.SetActive(true);
						Transform trans = m_closetOuterInterTag.transform.FindChild("btn_interact");
						UtilityLib.SafeSetActive(trans, true);
						Transform trans2 = m_closetOuterInterTag.transform.FindChild("alt");
						UtilityLib.SafeSetActive(trans2, false);
					}
					else if (closetCostume2.IsWinterConfessionOutfit)
					{
						m_closetItemInterTag[i].gameObject.SetActive(true);
						Transform trans = m_closetOuterInterTag.transform.FindChild("btn_interact");
						UtilityLib.SafeSetActive(trans, false);
						Transform trans2 = m_closetOuterInterTag.transform.FindChild("alt");
						UtilityLib.SafeSetActive(trans2, true);
					}
					else
						m_closetItemInterTag[i].gameObject.SetActive(false);
				}
				else 
					m_closetItemInterTag[i].gameObject.SetActive(false);
			}
		}

		if(m_charObj != null)
			UnityEngine.Object.Destroy(m_charObj);

		// After the scan the equipped outfit is reloaded, replacing any preview left by an earlier
		// slot press.
		m_charObj = ResourceLoader.GetResource(chara.GetCharacterPrefabID());

		GameScenePrefabAdjustments.AdjustCharFaceByCostumeEquipped(m_charObj, charIndex);
		
		SVGRenderer[] m_closetCharRenders = m_charObj.GetComponentsInChildren<SVGRenderer>();
		
		foreach(SVGRenderer rend in m_closetCharRenders)
		{
			if(rend != null)
			{
				rend.sortingOrder += 1500;
				rend.gameObject.layer = LayerMask.NameToLayer("UI");
			}
		}
		
		m_charObj.transform.parent = m_closetCharRoot;
		m_charObj.transform.localPosition = Vector3.zero;
		m_charObj.transform.localScale = Vector3.one;
		
		if(m_charObj != null)
		{
			Animator ani = m_charObj.GetComponent<Animator>();
			
			if(ani != null)
				ani.enabled = false;
		}
	}

	/**
	 * Shows information of a character given the index of the character.
	 * 
	 * @param	charIndex 	Character index.
	 */
	private void _ShowInfo(int charIndex)
	{
		// Opening info drops any closet selection, so returning to the closet starts unselected.
		m_currClosetSelIndex = -1;

		if(CharacterManager.Instance == null || 
			charIndex < 0 || charIndex >= DataManager.MAN_NUMBER)
			return;

		Character chara = CharacterManager.Instance.CharacterList[charIndex];
		
		// Senpai that never visited and are not in the cafe cannot be opened.
		if(chara.VisitCount < 1 && !GameManager.Instance.GetCafe.IsCharacterInCafe(chara.CharacterIndex))
			return;

		// Starts loading the senpai's asset bundle in a coroutine on Main. The rest of the panel
		// does not wait for it.
		Main.Instance.StartCoroutine(CLAssetBundleCreator.LoadBundle(charIndex));

		if(GoogleAnalyticsV3.instance != null)
		{
			GoogleAnalyticsV3.instance.LogScreen("Senpai Info Screen");
		}

		// The char root returns from the love panel to the info panel at (-190, -11.1).
		m_charRoot.transform.parent = m_infoObj.transform;
		m_charRoot.transform.localPosition = new Vector3(-190f, -11.1f, 0f);
		m_infoObj.SetActive(true);
		m_closetInfoObjs.SetActive(true);
		m_closetObj.SetActive(false);
		m_listObj.SetActive(false);
		m_loveObj.SetActive(false);
		m_nonLoveObj.SetActive(false);

		if(m_infoButtonRend != null)
			m_infoButtonRend.vectorGraphics = m_pressedSVG;
		if(m_loveButtonRend != null)
			m_loveButtonRend.vectorGraphics = m_unpressedSVG;
		if(m_closetButtonRend != null)
			m_closetButtonRend.vectorGraphics = m_unpressedSVG;

		if(m_charObj != null)
			UnityEngine.Object.Destroy(m_charObj);

		m_charObj = ResourceLoader.GetResource(chara.GetCharacterPrefabID());

		GameScenePrefabAdjustments.AdjustCharFaceByCostumeEquipped(m_charObj, charIndex);

		m_charRends = m_charObj.GetComponentsInChildren<SVGRenderer>(true);
		
		bool isCharSeen = DataManager.Instance.IsSenpaiSeen(chara.CharacterIndex);

		if(m_heartRends == null || m_photoOneRend == null || m_photoTwoRend == null ||
			chara == null || m_charObj == null)
				return;

		int interestLevel = chara.InterestLevel;

		if(m_changeNameButtonObj != null)
		{
			// Index 31 needs interest 3 to rename, while the others need interest above 0. Either
			// way the senpai must have been seen.
			if(chara.CharacterIndex == 31)
				m_changeNameButtonObj.SetActive(interestLevel >= 3 && isCharSeen);
			else
				m_changeNameButtonObj.SetActive(interestLevel > 0 && isCharSeen);
		}

		// Hearts 0 through interestLevel take that level's colour and the rest take the -1 colour.
		// Level 2 colours hearts 0, 1 and 2.
		for(int i = 0; i < 5; ++i)
		{
			if(i <= interestLevel)
				m_heartRends[i].color = GameParam.GetHeartColor(interestLevel);
			else
				m_heartRends[i].color = GameParam.GetHeartColor(-1);
		}
		
		Color unableToAccessColor = new Color(1f, 1f, 1f, 0.3f);
		
		// Locked collectibles are faded and show their first child as an overlay. Notes need
		// interest above 1.
		if(m_currState == TutorialState.NONE)
		{
			if(interestLevel > 1)
			{
				m_collRends[0].color = Color.white;
				m_collRends[0].transform.GetChild(0).gameObject.SetActive(false);
			}
			else
			{
				m_collRends[0].color = unableToAccessColor;
				m_collRends[0].transform.GetChild(0).gameObject.SetActive(true);
			}

			// With one CG, slot 1 needs level 4 and slot 2 is hidden. With more, slot 1 needs
			// level 3 or more and slot 2 needs level 4.
			if(chara.CGNum == 1)
			{
				if(interestLevel == 4)
				{
					m_collRends[1].color = Color.white;
					m_collRends[1].transform.GetChild(0).gameObject.SetActive(false);
				}
				else
				{
					m_collRends[1].color = unableToAccessColor;
					m_collRends[1].transform.GetChild(0).gameObject.SetActive(true);
				}
				
				m_collRends[2].gameObject.SetActive(false);
			}
			else
			{
				if(interestLevel > 2)
				{
					m_collRends[1].color = Color.white;
					m_collRends[1].transform.GetChild(0).gameObject.SetActive(false);
				}
				else
				{
					m_collRends[1].color = unableToAccessColor;
					m_collRends[1].transform.GetChild(0).gameObject.SetActive(true);
				}
				
				m_collRends[2].gameObject.SetActive(true);

				if(interestLevel == 4)
				{
					m_collRends[2].color = Color.white;
					m_collRends[2].transform.GetChild(0).gameObject.SetActive(false);
				}
				else
				{
					m_collRends[2].color = unableToAccessColor;
					m_collRends[2].transform.GetChild(0).gameObject.SetActive(true);
				}
			}
		}

		if(m_favItemRends != null)
		{
			int favIndex1 = -1;
			int favIndex2 = -1;
			int maxCount1 = -1;
			int maxCount2 = -1;
			int favIndex = chara.FavoriteItemIndex;
			int[] count = DataManager.Instance.GetItemUseCount(chara.CharacterIndex);
			
			if(count != null)
			{
				// The fixed favourite item's use count is zeroed so it cannot also be picked as
				// the most-used item. Strict comparisons keep the lower index on ties.
				for(int i = 0; i < count.Length; ++i)
				{
					if(i == favIndex)
						count[i] = 0;
					
					if(count[i] > 0 && count[i] > maxCount1)
					{
						favIndex1 = i;
						maxCount1 = count[i];
					}
				}
				
				// The second pass skips the first pick and finds the next most-used item with a
				// positive count.
				for(int i = 0; i < count.Length; ++i)
				{
					if(favIndex1 == i)
						continue;
					
					if(count[i] > 0 && count[i] > maxCount2)
					{
						favIndex2 = i;
						maxCount2 = count[i];
					}
				}

				m_favItemRends[0].gameObject.SetActive(false);
				m_favItemRends[1].gameObject.SetActive(false);
				m_favItemRends[2].gameObject.SetActive(false);

				// The favourite shows only for indices 0 to 168. A locked favourite draws as a
				// dark silhouette.
				if(favIndex >= 0 && favIndex < 169) // NEW ITEMS NO FAVORITING
				{
					m_favItemRends[0].gameObject.SetActive(true);
					Item item = GameManager.Instance.GetCafe.ItemList[favIndex];
					m_favItemRends[0].sprite = item.GetSprite;
					// Item scale comes from ShopScene.m_itemScales at the item index plus 7, times
					// 0.4.
					m_favItemRends[0].transform.localScale = ShopScene.m_itemScales[favIndex+7]*Vector3.one*0.4f;
					
					if(item.IsUnlocked)
						m_favItemRends[0].color = Color.white;
					else
						m_favItemRends[0].color = new Color(0f, 0f, 0f, 0.75f);
				}

				// Most-used items appear only once unlocked.
				if(favIndex1 != -1)
				{
					Item item = GameManager.Instance.GetCafe.ItemList[favIndex1];
					
					if(item.IsUnlocked)
					{
						m_favItemRends[1].gameObject.SetActive(true);
						m_favItemRends[1].sprite = item.GetSprite;
						m_favItemRends[1].transform.localScale = ShopScene.m_itemScales[favIndex1+7]*Vector3.one*0.4f;
					}
				}

				if(favIndex2 != -1)
				{
					Item item = GameManager.Instance.GetCafe.ItemList[favIndex2];
					
					if(item.IsUnlocked)
					{
						m_favItemRends[2].gameObject.SetActive(true);
						m_favItemRends[2].sprite = item.GetSprite;
						m_favItemRends[2].transform.localScale = ShopScene.m_itemScales[favIndex2+7]*Vector3.one*0.4f;
					}
				}
			}
		}

		SVGRenderer[] rends = m_charObj.GetComponentsInChildren<SVGRenderer>();
		
		foreach(SVGRenderer rend in rends)
		{
			if(rend != null)
			{
				rend.sortingOrder += 1500;
				rend.gameObject.layer = LayerMask.NameToLayer("UI");
				
				// An unseen senpai is drawn as a black silhouette.
				if(!isCharSeen)
					rend.color = Color.black;
			}
		}

		m_charObj.transform.parent = m_charRoot;
		m_charObj.transform.localPosition = Vector3.zero;
		m_charObj.transform.localScale = Vector3.one;

		_ShowPhotoInfo(charIndex);
		
		if(m_charObj != null)
		{
			Animator ani = m_charObj.GetComponent<Animator>();
			
			if(ani != null)
				ani.enabled = false;
		}

		UtilityLib.SafeSetActive(m_bfIcon, WinterChristmasData.GetBoyfriendIndex() == chara.CharacterIndex);

		if(m_visitCountTextTMP != null)
		{
			int visits = chara.VisitCount;
			string visitString = visits.ToString();
			
			// Five-digit counts keep one decimal unless it is zero: 12345 prints "12.3k" and 12045
			// prints "12k".
			if(visits > 9999)
			{
				if(visitString[2] == '0')
					visitString = visitString[0].ToString()+visitString[1]+"k";
				else
					visitString = visitString[0].ToString()+visitString[1]+"."+	
						visitString[2]+"k";
			}
			else if(visits > 999)
			{
				// Four-digit counts keep two digits: 1500 prints "1.50k", 1050 prints "1.05k" and
				// 1000 prints "1k".
				if(visitString[1] == '0' && visitString[2] == '0')
					visitString = visitString[0]+"k";
				else
					visitString = visitString[0]+"."+visitString[1]+	
						visitString[2]+"k";
			}

			if(m_visitCountTextTMP != null)
				m_visitCountTextTMP.text = visitString;
		}

		if(m_nameTextMesh != null)
		{
			if(isCharSeen)
				m_nameTextMesh.text = chara.CharacterName;
			else
				m_nameTextMesh.text = "???";
		}	

		if(m_nameTextTMP != null)
		{
			if(isCharSeen)
				m_nameTextTMP.text = chara.CharacterName;
			else
				m_nameTextTMP.text = "???";
		}
		
		if(m_classTextTMP != null)
			m_classTextTMP.text = chara.CharacterType;

		if(m_heightTextTMP != null)
			m_heightTextTMP.text = chara.CharacterHeight;
		
		if(m_descriptionTextTMP != null)
		{
			if(isCharSeen)
				m_descriptionTextTMP.text = chara.CharacterDescription;
			else
				m_descriptionTextTMP.text = string.Empty;
		}
		
		if(m_birthdayTextTMP != null)
			m_birthdayTextTMP.text = chara.CharacterBday;
	}

	/**
	 * Shows the photo information given the goiven index.
	 * 
	 * @param	charIndex	The index of the char.
	 */
	private void _ShowPhotoInfo(int charIndex)
	{
		// Shows up to two favourite photos. A null index array leaves the frames as they were.
		int[] indices = DataManager.Instance.GetFavPhotoIndices(charIndex);
		
		if(indices == null)
		    return;
		
		if(m_nameTextTMP != null)
		{
			Character chara = CharacterManager.Instance.CharacterList[charIndex];

			if(chara != null) 
				m_nameTextTMP.text = chara.CharacterName;
		}
		
		int photosExist = 0;
		
		// Each photo texture starts at ScreenshotManager.BASE_SIZE. LoadImage then resizes it to
		// the stored image, and the scale maps it to TextureSize.
		Texture2D photoOne = new Texture2D((int)ScreenshotManager.BASE_SIZE.x, (int)ScreenshotManager.BASE_SIZE.y,
		                                   TextureFormat.RGB24, false);
		byte[] photoOneData = DataManager.Instance.GetPhoto(charIndex, indices[0]);
		
		if(photoOneData != null)
		{
			photoOne.LoadImage(photoOneData);
			photoOne.Apply();
			photosExist++;
		}
		
		m_photoOneRend.transform.localScale = new Vector3(ScreenshotManager.TextureSize.x/photoOne.width,
			ScreenshotManager.TextureSize.y/photoOne.height, 1f);
		m_photoOneRend.sprite = Sprite.Create(photoOne, new Rect(0f, 0f, 
		           photoOne.width, photoOne.height),
		           Vector2.one*0.5f, 1f);
		
		Texture2D photoTwo = new Texture2D((int)ScreenshotManager.BASE_SIZE.x, (int)ScreenshotManager.BASE_SIZE.y,
		                                   TextureFormat.RGB24, false);
		byte[] photoTwoData = DataManager.Instance.GetPhoto(charIndex, indices[1]);
		
		// A second index equal to the first counts as no second photo.
		if(photoTwoData != null && indices[1] != indices[0])
		{
			photoTwo.LoadImage(photoTwoData);
			photoTwo.Apply();
			photosExist++;
		}
		
		m_photoTwoRend.transform.localScale = new Vector3(ScreenshotManager.TextureSize.x/photoTwo.width,
			ScreenshotManager.TextureSize.y/photoTwo.height, 1f);
		m_photoTwoRend.sprite = Sprite.Create(photoTwo, new Rect(0f, 0f, 
		        photoTwo.width, photoTwo.height),
		        Vector2.one*0.5f, 1f);
		
		// No photos hide both frames. One photo shows only the second frame at (-148.2, -445.6),
		// copying the first photo's sprite and scale. Two photos show both, with the second frame
		// at (52.1, -445.6).
		if(photosExist == 0)
		{
			m_photoOneRend.transform.parent.gameObject.SetActive(false);
			m_photoTwoRend.transform.parent.gameObject.SetActive(false);
		}
		else if(photosExist == 1)
		{
			m_photoOneRend.transform.parent.gameObject.SetActive(false);
			m_photoTwoRend.transform.parent.gameObject.SetActive(true);
			m_photoTwoRend.transform.parent.localPosition = new Vector3(-148.2f, -445.6f, 0f);
			m_photoTwoRend.transform.localScale = m_photoOneRend.transform.localScale;
			m_photoTwoRend.sprite = m_photoOneRend.sprite;
		}
		else
		{
			m_photoOneRend.transform.parent.gameObject.SetActive(true);
			m_photoTwoRend.transform.parent.gameObject.SetActive(true);
			m_photoTwoRend.transform.parent.localPosition = new Vector3(52.1f, -445.6f, 0f);
		}
	}

	/**
	 * Shows the next page if there is one.
	 * 
	 */
	private void _OnNextButtonPress()
	{
		// Wraps from the last page to the first. With 3 pages, index 2 becomes -1 and then 0.
		if(m_currPageIndex >= MAX_PAGES-1)
			m_currPageIndex = -1;

		m_currPageIndex++;
		_UpdateScreen();
	}

	/**
	 * Shows the previous page if there is one.
	 * 
	 */
	private void _OnPrevButtonPress()
	{
		// Wraps from the first page to the last. With 3 pages, index 0 becomes 3 and then 2.
		if(m_currPageIndex <= 0)
			m_currPageIndex = MAX_PAGES;

		m_currPageIndex--;
		_UpdateScreen();
	}

	/**
	 * Updates the page number on the list screen.
	 * 
	 * @param	newNumber	The new updated number.
	 */
	private void _UpdatePageNumber(int newNumber)
	{
		// Shows a 1-based page number: index 1 of 3 pages prints "2/3".
		if(m_pageTextTMP != null)
			m_pageTextTMP.text = newNumber+"/"+MAX_PAGES;
	}

	/**
	 * Populates the image UI with relevant information.
	 * 
	 */
	private void _PopulateImages()
	{
		if(m_uiObjs == null || DataManager.Instance == null)
			return;
		
		// The boyfriend marker is hidden first and re-attached only when its senpai is on this
		// page.
		UtilityLib.SafeSetActive(m_boyFriendMarker.gameObject, false);
		
		List<Character> container = CharacterManager.Instance.EffectiveCharacterClassList;
		
		for(int i = 0; i < m_uiObjs.Length; ++i)
		{
			// Cell i shows entry page * 8 + i of the effective list. Cells past the end are
			// hidden.
			int charIndex = m_currPageIndex*SENPAI_PER_PAGE+i;
			
			if(charIndex >= container.Count)
			{
				m_uiObjs[i].SetActive(false);
				continue;
			}
			
			Character curr = container[charIndex];

			if(WinterChristmasData.GetBoyfriendIndex() == curr.CharacterIndex && m_boyFriendMarker != null)
			{
				m_boyFriendMarker.parent = m_uiObjs[i].m_trans;
				// The marker sits 85 units left of the boyfriend's cell centre.
				m_boyFriendMarker.localPosition = new Vector3(-85f, 0f, 0f);
				UtilityLib.SafeSetActive(m_boyFriendMarker.gameObject, true);
			}

			m_uiObjs[i].SetActive(true);

			// A cell is clickable for senpai who visited or are in the cafe now.
			m_uiButtons[i].IsEnabled = curr.VisitCount > 0 || GameManager.Instance.GetCafe.IsCharacterInCafe(curr.CharacterIndex);
			
			if(GameManager.Instance.GetCafe.IsCharacterInCafe(curr.CharacterIndex) ||
				curr.VisitCount > 0)
    		{
				bool isSeen = DataManager.Instance.IsSenpaiSeen(curr.CharacterIndex);
				m_uiObjs[i].SetIcon(curr.GetCharacterFaceSVG());
				m_uiObjs[i].SetLabel(curr.CharacterType);
				
				// Met but unseen senpai show a black face and "????"; unmet senpai show the
				// placeholder icon.
				if(isSeen)
				{
					m_uiObjs[i].SetIconColor(Color.white);
					m_uiObjs[i].SetName(curr.CharacterName);
				}
				else
				{
					m_uiObjs[i].SetIconColor(Color.black);
					m_uiObjs[i].SetName("????");
				}
			}
			else
			{
				m_uiObjs[i].SetIconColor(Color.white);
				m_uiObjs[i].SetIcon(null);
				m_uiObjs[i].SetName("????");
				m_uiObjs[i].SetLabel("????????");
			}

			m_uiObjs[i].SetHeartLevel(curr.InterestLevel);

			// Only the first senpai is shown during the tutorial.
			if(m_currState != TutorialState.NONE)
				break;
		}
	}

	/**
	 * Updates the page numbers and positon and orientation of the page root.
	 * 
	 */
	private void _UpdateScreen()
	{
		// Get pageIndex and update.
		_UpdatePageNumber(m_currPageIndex+1);
		
		// Get that root.
		_PopulateImages();
	}
}
