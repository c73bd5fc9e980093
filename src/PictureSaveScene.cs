/*
 * Runs a photo screen with two capture modes and a popup that keeps or shares the result. In the
 * profile mode the player picks an occupied character area, and a capture rectangle is placed over
 * it. In the cafe mode the whole view is captured, and the texture is rotated when the cafe is
 * upgraded. Either capture ends in _OnCaptureDone, which restores the hidden UI groups. It then
 * opens PicturePopupScene as a child with four values in a fixed order: popup root, small-photo
 * flag, texture and character index. The popup saves small shots to the database and large ones to
 * a PNG file, or posts the screen capture to Twitter or Facebook through callback chains.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using Facebook.MiniJSON;

public class PictureSaveScene : Scene
{
	/// <summary>
	/// Number of numbered child boxes read under "area root"; it is also the length of
	/// m_areaPosList and the number of entries read from AreaCharacterSpots and CurrentAreaArray.
	/// </summary>
	private const int MAX_SENPAI_AREAS = 21;

	private GameObject m_rootObj = null;
	private GameObject m_capRectObj = null;
	private GameObject m_areaRootObj = null;
	/// <summary>
	/// Area box transforms indexed like CurrentAreaArray, so _OnAreaButtonPress can place the
	/// capture rectangle over the box the player pressed.
	/// </summary>
	private Transform[] m_areaPosList = null;
	private GameObject m_popupObj = null;
	/// <summary>
	/// Three screen groups (lower centre, upper centre, upper left) that are hidden while a capture
	/// is taken and shown again in _OnCaptureDone.
	/// </summary>
	private GameObject[] m_disableObjs = null;
	private ScreenshotManager m_sManager = null;

	/// <summary>
	/// CharacterIndexInArea of the last pressed area box; it becomes the popup's fourth parameter
	/// and, for small photos, decides whose photo slots the picture is saved to.
	/// </summary>
	private int m_saveIndex = 0;

	private List<TMPro.TextMeshPro> m_TMPList = null;
	private TMPro.TextMeshPro m_screenTitleTMP = null;
	private TMPro.TextMeshPro m_profilePicTMP = null;
	private TMPro.TextMeshPro m_profilePicTMP2 = null;
	private TMPro.TextMeshPro m_cafePicTMP = null;
	private TMPro.TextMeshPro m_cafePicTMP2 = null;

	/// <summary>
	/// Starts true and is cleared only when the database flag is not 1; it decides whether the cafe
	/// button asks for a whole-cafe shot or a plain screenshot.
	/// </summary>
	private bool m_hasUpgradedCafe = true;
	/// <summary>
	/// Set only by the cafe button on the upgraded path, and cleared by the profile button; when
	/// set, _OnCaptureDone rotates the captured texture before showing it.
	/// </summary>
	private bool m_isWholeCafe = false;

	/// <summary>
	/// NONE means no area flow is active, so updates scroll the area boxes. CHOOSING_AREA shows the
	/// boxes. CHOOSING_SIZE_LOCATION hands updates to the screenshot manager and makes the popup
	/// treat the shot as small.
	/// </summary>
	private enum PhotoState
	{
		CHOOSING_AREA = 0,
		CHOOSING_SIZE_LOCATION = 1,
		NONE = 2,
	}
	private PhotoState m_currState = PhotoState.NONE;

	public PictureSaveScene() : base() {}

	protected override void _InitializeScene(params object[] param)
	{
		// The senpai animations are switched on so the characters shown in the captures are
		// animated.
		if(GameScene.Instance != null) GameScene.Instance.SetSenpaiAnimations(true);

		m_rootObj = ResourceLoader.GetResource(PrefabID.PhotoRoot);
		if(m_rootObj == null) return;

		// Any stored value other than 1, including 0, counts as not upgraded.
		if(DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.HAS_UPGRADED_CAFE) != 1)
		{
			m_hasUpgradedCafe = false;
		}

		m_TMPList = new List<TMPro.TextMeshPro>();

		m_disableObjs = new GameObject[3];
		m_disableObjs[0] = m_rootObj.transform.FindChild("LOWER_CENTER").gameObject;
		m_disableObjs[1] = m_rootObj.transform.FindChild("UPPER_CENTER").gameObject;
		m_disableObjs[2] = m_rootObj.transform.FindChild("UPPER_LEFT").gameObject;

		// Runs after the three groups are looked up and before the remaining children are
		// searched.
		UILib.AutoPositionOnScreen(m_rootObj.transform);

		var tTrans = m_rootObj.transform.FindChild("UPPER_CENTER/screenTitle");
		if(tTrans != null)
		{
			m_screenTitleTMP = tTrans.GetComponent<TMPro.TextMeshPro>();
			UtilityLib.ChangeText(m_screenTitleTMP, Translator.Translate(Translator.WordType.MENU8));
			m_TMPList.Add(m_screenTitleTMP);
		}

		var wTrans = m_rootObj.transform.FindChild("whiteSFX");
		// Stretches the white flash sprite to the screen size in pixels; the popup later fades
		// this sprite in and out as a camera flash.
		UtilityLib.SetLossyScale(wTrans, new Vector3((float)Screen.width, (float)Screen.height, 1.0f));

		var capRectTrans = m_rootObj.transform.FindChild("capRect");
		if(capRectTrans != null)
		{
			m_capRectObj = capRectTrans.gameObject;

			m_sManager = new ScreenshotManager();
			// Captures taken by the screenshot manager end in _OnCaptureDone, the same handler the
			// cafe capture uses, so both modes share one finishing path.
			m_sManager.Initialize(new PRIRORA.UI.UICamera.OnScreenShotDone(_OnCaptureDone), capRectTrans);
			// Hides the UI groups as a capture starts, so they do not show in the picture;
			// _OnCaptureDone turns them back on.
			m_sManager.StartDelegate = delegate ()
			{
				if(m_disableObjs != null)
				{
					foreach(var obj in m_disableObjs)
					{
						obj.SetActive(false);
					}
				}
			};
			// The capture rectangle stays hidden until an area is chosen.
			m_capRectObj.SetActive(false);
		}

		var areaTrans = m_rootObj.transform.FindChild("area root");
		if(areaTrans != null)
		{
			// Each box named "0" to "20" is stored at the index of its name, matching the area
			// array's order.
			m_areaPosList = new Transform[MAX_SENPAI_AREAS];

			for(int i = 0; i < MAX_SENPAI_AREAS; ++i)
			{
				// A copy of the loop variable, so each button delegate keeps its own area index
				// instead of the loop's final value.
				int index = i;

				var tAreaTrans = areaTrans.FindChild(i.ToString());

				// Put object in proper position
				var spots = GameScene.Instance.AreaCharacterSpots;
				if(spots != null)
				{
					// An empty spot gives its own position; otherwise its first child is used, so
					// the box follows the character placed there.
					if(spots[i].childCount < 1) tAreaTrans.transform.position = spots[i].position;
					else tAreaTrans.transform.position = spots[i].GetChild(0).position;
				}

				// Offsetting
				var pos = tAreaTrans.transform.localPosition;
				// Raises each box by a fixed local offset above the spot it was moved to.
				pos.y += 111.23f;
				tAreaTrans.transform.localPosition = pos;

				// Disable the unused boxes
				if(GameManager.Instance.GetCafe.CurrentAreaArray[i].CharacterIndexInArea == -1)
				{
					// An area whose CharacterIndexInArea is -1 holds no character, so its box is
					// hidden and cannot be pressed.
					tAreaTrans.gameObject.SetActive(false);
				}

				if(tAreaTrans != null)
				{
					m_areaPosList[i] = tAreaTrans;
					// The press first places the capture rectangle, then records the character in
					// that area for the popup's save step.
					var button = UILib.AddDefaultButton(tAreaTrans, delegate() { _OnAreaButtonPress(index); m_saveIndex = GameManager.Instance.GetCafe.CurrentAreaArray[index].CharacterIndexInArea; }, true);
					button.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.NONE);
				}
			}

			m_areaRootObj = areaTrans.gameObject;
			m_areaRootObj.SetActive(false);
		}

		var profileButtonTrans = m_rootObj.transform.FindChild("LOWER_CENTER/profile button");
		if(profileButtonTrans != null)
		{
			var button = UILib.AddDefaultButton(profileButtonTrans, _OnProfileButtonPress, true);
			button.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.OblongButtonPress));

			var textObjTrans = button.transform.FindChild("text");
			var textTrans2 = button.transform.FindChild("text/text");
			var disObj = textObjTrans.GetChild(0).gameObject;

			m_profilePicTMP = textObjTrans.GetComponent<TMPro.TextMeshPro>();
			UtilityLib.ChangeText(m_profilePicTMP, Translator.Translate(Translator.WordType.PHOTO1));
			m_TMPList.Add(m_profilePicTMP);

			m_profilePicTMP2 = textTrans2.GetComponent<TMPro.TextMeshPro>();
			UtilityLib.ChangeText(m_profilePicTMP2, Translator.Translate(Translator.WordType.PHOTO1));
			m_TMPList.Add(m_profilePicTMP2);

			// Hover swaps move the label and switch its colour and child object between the
			// pressed and released looks; the cafe button below repeats this with its own offsets.
			button.HoverOffDeleg = delegate()
			{
				textObjTrans.localPosition = new Vector3(20.0f, 11.9f, 0.0f);
				m_profilePicTMP.color = GameParam.TEXT_COLOR;

				disObj.SetActive(true);
			};

			button.HoverOverDeleg = delegate()
			{
				textObjTrans.localPosition = new Vector3(20.0f, 2.42f, 0.0f);
				m_profilePicTMP.color = Color.white;

				disObj.SetActive(false);
			};
		}

		var cafeButtonTrans = m_rootObj.transform.FindChild("LOWER_CENTER/cafe button");
		if(cafeButtonTrans != null)
		{
			var button = UILib.AddDefaultButton(cafeButtonTrans, _OnCafeButtonPress, true);
			button.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.OblongButtonPress));

			var textObjTrans = button.transform.FindChild("text");
			var textTrans2 = button.transform.FindChild("text/text");
			var disObj = textObjTrans.GetChild(0).gameObject;

			m_cafePicTMP = textObjTrans.GetComponent<TMPro.TextMeshPro>();
			UtilityLib.ChangeText(m_cafePicTMP, Translator.Translate(Translator.WordType.PHOTO2));
			m_TMPList.Add(m_cafePicTMP);

			m_cafePicTMP2 = textTrans2.GetComponent<TMPro.TextMeshPro>();
			UtilityLib.ChangeText(m_cafePicTMP2, Translator.Translate(Translator.WordType.PHOTO2));
			m_TMPList.Add(m_cafePicTMP2);

			button.HoverOffDeleg = delegate()
			{
				textObjTrans.localPosition = new Vector3(27.2f, 11.9f, 0.0f);
				m_cafePicTMP.color = GameParam.TEXT_COLOR;

				disObj.SetActive(true);
			};

			button.HoverOverDeleg = delegate()
			{
				textObjTrans.localPosition = new Vector3(27.2f, 5.42f, 0.0f);
				m_cafePicTMP.color = Color.white;

				disObj.SetActive(false);
			};
		}

		var backButtonTrans = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
		if(backButtonTrans != null)
		{
			var button = UILib.AddDefaultButton(backButtonTrans, _OnExitScene, true);
			button.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BackButtonPress));
		}

		var popupTrans = m_rootObj.transform.FindChild("Popup");
		if(popupTrans != null)
		{
			UtilityLib.SetLossyScale(popupTrans.FindChild("bg"), new Vector3((float)Screen.width, (float)Screen.height, 1.0f));

			m_popupObj = popupTrans.gameObject;
			m_popupObj.SetActive(false);
		}
	}

	/// <summary>
	/// Returns false until every required object exists and the screenshot manager reports ready;
	/// only a true result starts the fade-out transition.
	/// </summary>
	protected override bool _HasInitializeScene()
	{
		if(UtilityLib.CheckIfOneIsNull(m_rootObj, m_capRectObj, m_areaRootObj, m_areaPosList, m_popupObj, m_disableObjs))
		{
			return false;
		}

		if(!m_sManager.HasInitialized())
		{
			return false;
		}

		TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT, null);
		return true;
	}

	protected override void _UpdateScene(float dt)
	{
		// While a rectangle is being sized or placed, the screenshot manager gets the frame time.
		// Otherwise the area boxes move against the map scroll amount so they stay over their
		// spots.
		if(m_currState == PhotoState.CHOOSING_SIZE_LOCATION)
		{
			m_sManager.Update(dt);
		}
		else if(GameScene.Instance != null && m_areaRootObj != null)
		{
			var tPos = m_areaRootObj.transform.localPosition;
			tPos.x -= GameScene.Instance.UpdateMapScroll();
			m_areaRootObj.transform.localPosition = tPos;
		}
	}

	/// <summary>
	/// Returning to this scene, for example after the popup child exits, resets the state to NONE,
	/// so updates scroll the area boxes again.
	/// </summary>
	protected override void _UnpauseScene()
	{
		m_currState = PhotoState.NONE;
	}

	public override void OnDeviceBackButtonPress()
	{
		_OnExitScene();
	}
	//============================================================

	private void _OnExitScene()
	{
		// UI input is switched off before the fade, so no other button can be pressed while the
		// scene is leaving; the scene exits only when the fade-in finishes.
		UIManager.IsActive = false;
		TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, delegate() { if(SceneManager.Instance != null) SceneManager.Instance.ExitCurrentScene(); });
		if(SoundManager.Instance != null) SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
	}

	//============================================================

	// Take photos
	private void _OnAreaButtonPress(int index)
	{
		// This state makes _UpdateScene pass frames to the screenshot manager and makes the popup
		// treat the capture as a small photo.
		m_currState = PhotoState.CHOOSING_SIZE_LOCATION;

		// Converts the box's world position to screen space and back, which gives the rectangle a
		// position in the UI's own world space; its scale is fixed at 260.
		m_capRectObj.transform.position = UILib.ScreenToWorldPos(UILib.WorldToScreenPos(m_areaPosList[index].position));
		m_capRectObj.transform.localScale = Vector3.one * 260.0f;
		m_capRectObj.SetActive(true);

		m_areaRootObj.SetActive(false);
	}

	private void _OnProfileButtonPress()
	{
		// Reject button press when there are no characters in any area
		if(GameManager.Instance.GetCafe.CurrentAreaArray != null)
		{
			// Only a CharacterIndexInArea between 0 and DataManager.MAN_NUMBER - 1 counts as a
			// character; -1 or a larger index does not. If the area array is null, the check is
			// skipped and the press goes ahead.
			bool existChar = false;

			foreach(var area in GameManager.Instance.GetCafe.CurrentAreaArray)
			{
				if(area != null && area.CharacterIndexInArea > -1 && area.CharacterIndexInArea < DataManager.MAN_NUMBER)
				{
					existChar = true;
				}
			}

			if(!existChar)
			{
				return;
			}
		}

		m_currState = PhotoState.CHOOSING_AREA;

		m_capRectObj.SetActive(false);
		m_areaRootObj.SetActive(true);
		// Index 2 is the upper-left group, which holds the back button, so the player can still
		// leave while choosing an area.
		if(m_disableObjs != null && m_disableObjs[2] != null) m_disableObjs[2].SetActive(true);
		m_isWholeCafe = false;
	}
	/// <summary>
	/// Captures the whole view at once; there is no area choice, so the state is NONE and the popup
	/// gets false for its small-photo flag.
	/// </summary>
	private void _OnCafeButtonPress()
	{
		m_currState = PhotoState.NONE;

		m_capRectObj.SetActive(false);
		m_areaRootObj.SetActive(false);
		// UI input stays off until _OnCaptureDone turns it on again.
		UIManager.IsActive = false;

		if(m_disableObjs != null)
		{
			foreach(var obj in m_disableObjs)
			{
				obj.SetActive(false);
			}
		}

		// On the upgraded path the texture is marked for rotation; on the plain path m_isWholeCafe
		// keeps its current value.
		if(m_hasUpgradedCafe)
		{
			m_isWholeCafe = true;
			UILib.CreateWholeCafeScreenShot(new PRIRORA.UI.UICamera.OnScreenShotDone(this._OnCaptureDone));
		}
		else
		{
			UILib.CreateScreenshot(new PRIRORA.UI.UICamera.OnScreenShotDone(this._OnCaptureDone));
		}
	}

	private void _OnCaptureDone(Texture2D t)
	{
		if(m_disableObjs != null)
		{
			foreach(var obj in m_disableObjs)
			{
				obj.SetActive(true);
			}
		}

		// The UI groups come back before this check, but UI input and the popup are restored only
		// when a scene manager exists.
		if(SceneManager.Instance == null)
		{
			return;
		}

		UIManager.IsActive = true;

		m_capRectObj.SetActive(false);
		Texture2D screenShot = t;
		// A whole-cafe texture is turned a quarter turn, so its width and height swap before it
		// reaches the popup.
		if(m_isWholeCafe) screenShot = rotateTexture(t);
		SceneManager.Instance.SetCurrentSceneChild<PicturePopupScene>(new object[]
		{
			m_popupObj,
			m_currState == PhotoState.CHOOSING_SIZE_LOCATION,
			screenShot,
			m_saveIndex,
		});
	}

	public Texture2D rotateTexture(Texture2D image)
	{
		// The new texture's width is the source height and its height is the source width; it has
		// no mipmaps.
		Texture2D rotImage = new Texture2D(image.height, image.width, image.format, false);
		Color32[] pixels = image.GetPixels32(0);
		pixels = rotateTextureGrid(pixels, image.width, image.height);
		rotImage.SetPixels32(pixels);

		rotImage.Apply();

		return rotImage;
	}

	/// <summary>
	/// Rotates a row-by-row pixel array by a quarter turn. The result is hi pixels wide and wid
	/// pixels tall, and source pixel (x, y) lands in row x, column hi - 1 - y.
	/// </summary>
	public Color32[] rotateTextureGrid(Color32[] tex, int wid, int hi)
	{
		Color32[] rotatedTexture = new Color32[wid * hi];

		// Example with wid 3 and hi 2: source index 0, at (0, 0), goes to 2 - 1 - 0 + 0 = 1.
		// Source index 5, at (2, 1), goes to 2 - 1 - 1 + 2 * 2 = 4, which is row 2, column 0 of
		// the 2-wide result.
		for (int y = 0; y < hi; y++)
			for (int x = 0; x < wid; x++)
				rotatedTexture[hi - 1 - y + x * hi] = tex[x + y * wid];

		return rotatedTexture;
	}

	//============================================================
	// PICTURE SAVE POPUP CHILD SCENE
	//============================================================
	private class PicturePopupScene : Scene
	{
		/// <summary>
		/// Rebuilt from DataManager.SdcardPath on every read; large photos are written into this
		/// folder.
		/// </summary>
		private static string DEVICE_PATH { get { return DataManager.SdcardPath + "/screen shot/Notice Me Senpai"; } }

		private int m_charIndex = -1;
		private bool m_isSmall = true;
		private GameObject m_rootObj = null;
		private Texture2D m_photoTexture = null;
		private TMPro.TextMeshPro m_deleteTMP = null;
		private TMPro.TextMeshPro m_deleteTMP2 = null;
		private TMPro.TextMeshPro m_saveTMP = null;
		private TMPro.TextMeshPro m_saveTMP2 = null;

		public PicturePopupScene() : base() {}

		protected override void _InitializeScene(params object[] param)
		{
			// Any other parameter count leaves m_rootObj null, so _HasInitializeScene keeps
			// returning false.
			if(param == null || param.Length != 4)
			{
				return;
			}

			m_rootObj = param[0] as GameObject;
			// The parameters must arrive in the order _OnCaptureDone builds them; the casts on the
			// flag and the index throw if the types differ.
			m_isSmall = (bool)param[1];
			m_photoTexture = param[2] as Texture2D;
			m_charIndex = (int)param[3];

			UILib.AutoPositionOnScreen(m_rootObj);

			var bgTrans = m_rootObj.transform.FindChild("bg");
			UtilityLib.SetLossyScale(bgTrans, new Vector3((float)Screen.width, (float)Screen.height, 1.0f));

			var smallTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/small photo");
			var bigTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/big photo");
			var socialButTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/social buttons");
			
			if(m_isSmall)
			{
				smallTrans.gameObject.SetActive(true);
				bigTrans.gameObject.SetActive(false);

				var tSpriteRend = smallTrans.FindChild("spriteObj").GetComponent<SpriteRenderer>();
				// The sprite is created at one pixel per unit, so it is width by height units.
				// This scale makes it ScreenshotManager.TextureSize in size; a 520-pixel-wide
				// texture with a TextureSize.x of 260 gets an x scale of 0.5.
				tSpriteRend.transform.localScale = new Vector3(ScreenshotManager.TextureSize.x / (float)m_photoTexture.width, ScreenshotManager.TextureSize.y / (float)m_photoTexture.height, 1.0f);
				tSpriteRend.sprite = Sprite.Create(m_photoTexture, new Rect(0.0f, 0.0f, (float)m_photoTexture.width, (float)m_photoTexture.height), Vector2.one * 0.5f, 1.0f);

				socialButTrans.localPosition = Vector3.zero;
			}
			else
			{
				smallTrans.gameObject.SetActive(false);
				bigTrans.gameObject.SetActive(true);

				var tSpriteRend = bigTrans.FindChild("spriteObj").GetComponent<SpriteRenderer>();
				// Large photos use a fixed scale, with the frame's SVG renderer switched off, and
				// the share buttons sit 80 units lower than for small photos.
				tSpriteRend.transform.localScale = new Vector3(0.6f, 0.4f, 0.0f);

				var tSVGRend = bigTrans.GetComponent<SVGImporter.SVGRenderer>();
				tSVGRend.enabled = false;
				
				tSpriteRend.sprite = Sprite.Create(m_photoTexture, new Rect(0.0f, 0.0f, (float)m_photoTexture.width, (float)m_photoTexture.height), Vector2.one * 0.5f, 1.0f);

				socialButTrans.localPosition = Vector3.down * 80.0f;
			}

			var twitterTrans = socialButTrans.FindChild("twitter button");
			if(twitterTrans != null)
			{
				var button = UILib.AddDefaultButton(twitterTrans, _OnTwitterButtonPress, true);
				button.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.TwitterButtonPress));
			}

			var facebookTrans = socialButTrans.FindChild("fb button");
			if(facebookTrans != null)
			{
				var button = UILib.AddDefaultButton(facebookTrans, _OnFBButtonPress, true);
				button.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.FBButtonPress));
			}

			var deleteButTrans = m_rootObj.transform.FindChild("LOWER_LEFT/delete button");
			if(deleteButTrans != null)
			{
				var button = UILib.AddDefaultButton(deleteButTrans, _OnExitScene, true);
				button.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress));

				var textTrans = deleteButTrans.FindChild("text");
				var textTrans2 = deleteButTrans.FindChild("text/text");
				var iconTrans = deleteButTrans.FindChild("icon");

				m_deleteTMP = textTrans.GetComponent<TMPro.TextMeshPro>();
				UtilityLib.ChangeText(m_deleteTMP, Translator.Translate(Translator.WordType.DELETE));

				m_deleteTMP2 = textTrans2.GetComponent<TMPro.TextMeshPro>();
				UtilityLib.ChangeText(m_deleteTMP2, Translator.Translate(Translator.WordType.DELETE));

				var textMesh = textTrans.GetComponent<MeshRenderer>();

				button.HoverOffDeleg = delegate()
				{
					textTrans.localPosition = new Vector3(23.66f, 5.0f, 0.0f);
					iconTrans.localPosition = new Vector3(-67.5f, 9.5f, 0.0f);

					textMesh.enabled = true;
				};

				button.HoverOverDeleg = delegate()
				{
					textTrans.localPosition = new Vector3(23.66f, -3.48f, 0.0f);
					iconTrans.localPosition = new Vector3(-67.5f, -2.5f, 0.0f);

					textMesh.enabled = false;
				};
			}

			var saveButTrans = m_rootObj.transform.FindChild("LOWER_RIGHT/save button");
			if(saveButTrans != null)
			{
				var button = UILib.AddDefaultButton(saveButTrans, _OnSaveButtonPress, true);
				button.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));

				var textTrans = saveButTrans.FindChild("text");
				var textTrans2 = saveButTrans.FindChild("text/text");

				m_saveTMP = textTrans.GetComponent<TMPro.TextMeshPro>();
				UtilityLib.ChangeText(m_saveTMP, Translator.Translate(Translator.WordType.PHOTO3));

				m_saveTMP2 = textTrans2.GetComponent<TMPro.TextMeshPro>();
				UtilityLib.ChangeText(m_saveTMP2, Translator.Translate(Translator.WordType.PHOTO3));

				var textMesh = textTrans.GetComponent<MeshRenderer>();

				button.HoverOffDeleg = delegate()
				{
					textTrans.localPosition = new Vector3(0.0f, 5.0f, 0.0f);

					textMesh.enabled = true;
				};

				button.HoverOverDeleg = delegate()
				{
					textTrans.localPosition = new Vector3(0.0f, -3.48f, 0.0f);

					textMesh.enabled = false;
				};
			}

			var whiteSFX = m_rootObj.transform.parent.FindChild("whiteSFX");
			if(whiteSFX != null)
			{
				var sRend = whiteSFX.GetComponent<SpriteRenderer>();
				// The flash fades the white sprite in over 0.2 seconds, holds it almost opaque for
				// another 0.2 seconds, and then shows the popup root.
				var fadeAnim = AnimationLib.LerpAlphaColorChange(sRend, 0.0f, 1.0f, 0.2f);
				fadeAnim.onEnd = delegate()
				{
					var fadeAnim2 = AnimationLib.LerpAlphaColorChange(sRend, 1.0f, 0.99f, 0.2f);
					fadeAnim2.onEnd = delegate()
					{
						// The popup appears while the screen is white, and the white layer then
						// fades out over 0.2 seconds.
						m_rootObj.SetActive(true);
						AnimationLib.LerpAlphaColorChange(sRend, 1.0f, 0.0f, 0.2f);
					};
				};
			}

			// Routes the social services' results to this popup's callbacks, so the upload and
			// login flows continue in _FBCallback and _TwitterCallback.
			if(FacebookManager.Instance != null) FacebookManager.Instance.SetFBDelegate(_FBCallback);
			if(TwitterManager.Instance != null) TwitterManager.Instance.SetTwitterCallback(_TwitterCallback);
		}

		protected override bool _HasInitializeScene()
		{ 
			if(UtilityLib.CheckIfOneIsNull(m_rootObj))
			{
				return false;
			}

			return true;
		}

		public override void OnDeviceBackButtonPress()
		{
			_OnExitScene();
		}
		//============================================================

		private void _OnExitScene()
		{
			m_rootObj.SetActive(false);

			if(SceneManager.Instance != null) SceneManager.Instance.ExitCurrentScene();
			if(SoundManager.Instance != null) SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
		}

		private void _OnSaveButtonPress()
		{
			if(SoundManager.Instance != null) SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);

			if(DataManager.Instance != null)
			{
				// If photo is small, save it in the DB
				if(m_isSmall)
				{
					// Batch save so that both the blob and the update DB tells are committed at once
					if(DatabaseManager.Instance != null) DatabaseManager.Instance.IsBatchCommit = true;
					// IsBatchCommit is set before the save and ExecuteBatchCommands runs after it,
					// so the photo and its database updates are committed together. The slot is
					// the next free one for the character recorded from the area press.
					DataManager.Instance.SavePhoto(m_charIndex, DataManager.Instance.GetNextAvailableSlotIndex(m_charIndex), m_photoTexture);
					if(DatabaseManager.Instance != null) DatabaseManager.Instance.ExecuteBatchCommands();
				}
				// Else save it in the SD card
				else
				{
					// The folder is created if it is missing, so the PNG write has a folder to go
					// into.
					if(!Directory.Exists(DEVICE_PATH))
					{
						Directory.CreateDirectory(DEVICE_PATH);
					}

					// The file name is the current UTC time as text. Slashes and colons become
					// dashes, and every letter A, M and P is removed, which drops an AM or PM
					// marker.
					DataManager.Instance.SaveDataToSDcard(DEVICE_PATH + "/" + DateTime.UtcNow.ToString().Replace("/", "-").Replace(":", "-").Replace("A", string.Empty).Replace("M", string.Empty).Replace("P", string.Empty) + ".png",
						 								  m_photoTexture.EncodeToPNG());
				}
			}

			_OnExitScene();
		}

		//============================================================

		private void _OnTwitterButtonPress()
		{
			// Stored Twitter credentials are loaded first; if they form a usable login, the screen
			// capture is uploaded, otherwise authentication starts. Both paths show a loading
			// screen and continue in _TwitterCallback.
			if(TwitterManager.Instance == null) return;

			// Load user info from local data
			if(DataManager.Instance != null)
			{
				TwitterManager.Instance.LoadTwitterUserInfo(DataManager.Instance.Get(DataManager.DataID.TwitUserID).ToString(), 
															DataManager.Instance.Get(DataManager.DataID.TwitScreenName).ToString(),
															DataManager.Instance.Get(DataManager.DataID.TwitToken).ToString(),
															DataManager.Instance.Get(DataManager.DataID.TwitTokenSecret).ToString());
			}

			if(TwitterManager.Instance.HasTwitterUserInfo())
			{
				TwitterManager.Instance.CallUploadMedia(PRIRORA.UI.UICamera.Instance.Screenshot.EncodeToPNG());
			}
			else
			{
				TwitterManager.Instance.CallTwitterAuthentication();
			}

			TransitionAnimationManager.CreateLoadingScreen(null, false, "Loading");
		}

		/// <summary>
		/// Receives the entry from the Twitter login popup and passes it to CallTwitterLogin; the
		/// result comes back to _TwitterCallback as LOGIN_USING_PIN.
		/// </summary>
		private void _PopupResult(string result)
		{
			if(TwitterManager.Instance != null)
			{
				TwitterManager.Instance.CallTwitterLogin(result);
				TransitionAnimationManager.CreateLoadingScreen(null, false, "Loading");
			}
		}

		private void _TwitterCallback(Twitter.TwitterCallbackType type, Twitter.TwitterCallbackState state, string message)
		{
			// Failed
			if(state == Twitter.TwitterCallbackState.FAILED)
			{
				// On failure the incoming message is replaced with a translated error text, which
				// is both shown and logged.
				message = Translator.Translate(Translator.WordType.EXTRA13);

				if(SceneManager.Instance != null)
				{
					SceneManager.Instance.SetCurrentSceneChild<GenericScene>(new object[] { GenericScene.SetupType.GENERIC_ONE, Translator.Translate(Translator.WordType.ERROR), message });
				}
				UnityEngine.Debug.LogError(message);

				return;
			}

			// Success steps chain in this order: SHOW_AUTH_POPUP asks for login input,
			// LOGIN_USING_PIN stores the credentials and uploads, UPLOAD_MEDIA posts a tweet with
			// the returned media id, and TWEET shows success.
			switch(type)
			{
			case Twitter.TwitterCallbackType.LOGIN_USING_PIN:
				if(DataManager.Instance != null)
				{
					DataManager.Instance.Save(DataManager.DataID.TwitUserID, TwitterManager.Instance.UserID);
					DataManager.Instance.Save(DataManager.DataID.TwitScreenName, TwitterManager.Instance.ScreenName);
					DataManager.Instance.Save(DataManager.DataID.TwitToken, TwitterManager.Instance.Token);
					DataManager.Instance.Save(DataManager.DataID.TwitTokenSecret, TwitterManager.Instance.TokenSecret);
				}

				// The credentials are saved before the upload, so the next Twitter press can skip
				// authentication.
				TwitterManager.Instance.CallUploadMedia(PRIRORA.UI.UICamera.Instance.Screenshot.EncodeToPNG());
				TransitionAnimationManager.CreateLoadingScreen(null, false, "Loading");
				break;
			case Twitter.TwitterCallbackType.SHOW_AUTH_POPUP:
				if(SceneManager.Instance != null)
				{
					SceneManager.Instance.SetCurrentSceneChild<GenericScene>(new object[] { GenericScene.SetupType.TWITTER_LOGIN, Translator.Translate(Translator.WordType.ETC9), Translator.Translate(Translator.WordType.ETC10), new GenericScene.ResultDeleg(this._PopupResult) });
				}
				break;
			case Twitter.TwitterCallbackType.TWEET:
				if(SceneManager.Instance != null)
				{
					SceneManager.Instance.SetCurrentSceneChild<GenericScene>(new object[] { GenericScene.SetupType.GENERIC_ONE, Translator.Translate(Translator.WordType.SUCCESS), Translator.Translate(Translator.WordType.EXTRA17) });
				}
				break;
			case Twitter.TwitterCallbackType.UPLOAD_MEDIA:
				// If the reply does not parse to a JSON object, or has no "media_id_string" key,
				// no tweet is posted.
				var dict = Json.Deserialize(message) as Dictionary<string, object>;
				if(dict != null)
				{
					foreach(var key in dict.Keys)
					{
						if(key != null && key == "media_id_string")
						{
							TwitterManager.Instance.CallPostTweet("#NoticeMeSenpai! https://play.google.com/store/apps/details?id=com.solrario.NoticeMeSenpai", dict[key] as string);
							break;
						}
					}
				}
				break;
			}
		}

		private void _FBCallback(FBCallbackType type, FBCallbackState state, string message)
		{
			// Failed
			if(state != FBCallbackState.SUCCESS)
			{
				// Any state other than SUCCESS shows the translated error popup and stops the
				// flow.
				message = Translator.Translate(Translator.WordType.EXTRA13);

				if(SceneManager.Instance != null)
				{
					SceneManager.Instance.SetCurrentSceneChild<GenericScene>(new object[] { GenericScene.SetupType.GENERIC_ONE, Translator.Translate(Translator.WordType.ERROR), message });
				}
				UnityEngine.Debug.Log(message);

				return;
			}

			switch(type)
			{
			// A completed login goes straight on to publishing the screen capture, which then
			// returns here as PUBLISH_POST.
			case FBCallbackType.LOGIN:
				FacebookManager.Instance.CallFBPublishWithScreenshot(PRIRORA.UI.UICamera.Instance.Screenshot);
				break;
			case FBCallbackType.PUBLISH_POST:
				if(SceneManager.Instance != null)
				{
					SceneManager.Instance.SetCurrentSceneChild<GenericScene>(new object[] { GenericScene.SetupType.GENERIC_ONE, Translator.Translate(Translator.WordType.SUCCESS), Translator.Translate(Translator.WordType.EXTRA18) });
				}
				break;
			}
		}

		private void _OnFBButtonPress()
		{
			if(FacebookManager.Instance == null) return;

			// If the SDK is both initialized and logged in, the capture is published at once.
			// Otherwise a login popup runs CallFBLogin with the listed permissions, and its LOGIN
			// result publishes the capture.
			if(FB.IsInitialized && FB.IsLoggedIn)
			{
				FacebookManager.Instance.CallFBPublishWithScreenshot(PRIRORA.UI.UICamera.Instance.Screenshot);
				TransitionAnimationManager.CreateLoadingScreen(null, false, "Loading");
			}
			else
			{
				// Show dialog that user should login.
				if(SceneManager.Instance != null)
				{
					SceneManager.Instance.SetCurrentSceneChild<GenericScene>(new object[] { GenericScene.SetupType.FACEBOOK_LOGIN, Translator.Translate(Translator.WordType.ERROR), Translator.Translate(Translator.WordType.ETC7), new GenericScene.ResultDeleg(delegate(string result)
					{
						FacebookManager.Instance.CallFBLogin("publish_actions, user_friends, email, public_profile", false);
						TransitionAnimationManager.CreateLoadingScreen(null, false, "Loading");
					})});
				}
			}
		}
	}
}
