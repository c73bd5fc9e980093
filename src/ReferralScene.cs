/*
 * Builds a four-page Unity screen for referral codes, player IDs and promo codes from an
 * instantiated prefab, and switches pages in _ChangePage by turning on only the matching upper and
 * middle children. While an on-screen keyboard is open, _UpdateScene copies its text into the
 * input of the current page every frame, so m_currPageIndex decides which field a keystroke
 * reaches. Codes and IDs are checked by recomputing CRC32 hex strings from the player ID, an index
 * or identifier and fixed salt constants, then comparing a four- or eight-character slice.
 * Accepted referral codes are appended to one persisted string of 8-character entries, which
 * drives both the duplicate check and the progress bar. The nested ReferralPopupScene reuses a
 * hidden child of the same prefab to collect up to five friend IDs for one prefilled email.
 */
using UnityEngine;
using PRIRORA.UI;
using TMPro;
using SVGImporter;

/// <summary>
/// Overrides the Scene lifecycle hooks; every UI reference below is filled by _InitializeScene and
/// stays null if the prefab fails to load, which is what _HasInitializeScene reports.
/// </summary>
public class ReferralScene : Scene
{
	/// <summary>
	/// Salt appended to the device identifier in GetLengthFiveIdentifier before the first CRC32
	/// pass; changing it changes every newly generated player ID.
	/// </summary>
	private const string PASSWORD_ONE = "SolraRio#8O5";
	/// <summary>
	/// Salt appended to every other hashed string (referral checks, friend codes, player ID
	/// checks); changing it invalidates all existing referral codes and player IDs at once.
	/// </summary>
	private const string PASSWORD_TWO = "8O5#SolraRio";
	/// <summary>
	/// Used both as the hash prefix in IsValidPlayerID and as the friend identifier in
	/// GetLengthFiveIdentifier; the two uses must share one value or generated IDs stop validating.
	/// </summary>
	private const string PASSSWORD_THREE = "sL8O5";
	/// <summary>
	/// Fill x scale at full progress. _UpdateBar multiplies a clamped 0..1 ratio by it, so 3 codes
	/// (ratio 0.3) give -186.3; the sign carries into the scale, so the fill is mirrored on x.
	/// </summary>
	private const float MAX_FILL_SCALE = -621f;

	/// <summary>
	/// Instantiated prefab root; stays null when loading fails, which _HasInitializeScene tests.
	/// </summary>
	private GameObject m_rootObj = null;

	/// <summary>
	/// Indexed by page number 0..3; _ChangePage activates only the entry equal to m_currPageIndex,
	/// here and in m_middleObjects.
	/// </summary>
	private GameObject[] m_upperObjects = null;
	private GameObject[] m_middleObjects = null;

	/// <summary>
	/// Three milestone markers under the bar; each sprite flips between the white and yellow assets
	/// as the redeemed-code count passes its milestone, and m_barCheckObjects holds each marker's
	/// check child at the same index.
	/// </summary>
	private SVGRenderer[] m_barObjects = null;
	private GameObject[] m_barCheckObjects = null;
	private GameObject m_playerIDObj = null;

	private GameObject m_barObj = null;
	/// <summary>
	/// Fill child whose x scale shows progress; see MAX_FILL_SCALE.
	/// </summary>
	private Transform m_barFillTrans = null;

	/// <summary>
	/// Coin and gem counter group; _ChangePage shows it only on pages 1 and 3.
	/// </summary>
	private GameObject m_lowerLeftObj = null;

	private TextMesh m_coinTextMesh = null;
	private TextMesh m_gemTextMesh = null;

	/// <summary>
	/// Hidden bulk-entry child of page 2, handed to ReferralPopupScene rather than instantiated
	/// again.
	/// </summary>
	private GameObject m_sendPopupObj = null;

	/// <summary>
	/// Page shown: 0 holds the three menu buttons, 1 the referral-code input, 2 the friend ID
	/// input, 3 the promo-code input. It picks the input _UpdateScene feeds and the popup
	/// _OnInfoButtonPress opens.
	/// </summary>
	private int m_currPageIndex = 0;
	/// <summary>
	/// Set when the first info popup opens on page 1, so that _UnpauseScene shows the second popup
	/// once and then clears it.
	/// </summary>
	private bool m_callPopup = false;

	/// <summary>
	/// Input labels for pages 3, 1 and 2; each shows placeholder text after _ChangePage and the
	/// live keyboard text while typing.
	/// </summary>
	private TextMeshPro m_promoInputMesh = null;
	private TextMeshPro m_referralInputMesh = null;

	private TextMeshPro m_sendInputMesh = null;
	/// <summary>
	/// Marker sprites loaded once in _InitializeScene: white for a milestone not yet reached,
	/// yellow for one reached.
	/// </summary>
	private SVGAsset m_whitePopup = null;
	private SVGAsset m_yellowPopup = null;

	/// <summary>
	/// Bar caption telling how many codes remain to the next milestone.
	/// </summary>
	private TextMeshPro m_rewardMesh = null;
	/// <summary>
	/// Check mark beside the page-2 input, shown only after the keyboard closes on a valid player
	/// ID.
	/// </summary>
	private GameObject m_sendCheckObj = null;

	/// <summary>
	/// Non-null only while a keyboard opened by an input press is in use; _UpdateScene polls it
	/// each frame and drops it once it is no longer active.
	/// </summary>
	private TouchScreenKeyboard m_keyBoard = null;

	/// <summary>
	/// Last counts shown; -1 can never equal a clamped count, so the first _UpdateCounts always
	/// writes both labels.
	/// </summary>
	private int m_oldCoins = -1;
	private int m_oldGems = -1;
	
	/// <summary>
	/// Loads and instantiates the prefab, localizes every label, wires each button to its handler,
	/// caches the meshes used later, validates or regenerates the player ID, then opens page 3.
	/// Either early return leaves m_rootObj null, so the scene reports itself uninitialized.
	/// </summary>
	protected override void _InitializeScene(params object[] param)
	{
		m_rootObj = Resources.Load<GameObject>("Prefabs/Redeem Root");
		if (m_rootObj == null)
		{
			return;
		}
		m_rootObj = Instantiate(m_rootObj) as GameObject;
		if (m_rootObj == null)
		{
			return;
		}

		// Setting transform.parent keeps the world transform, so the aspect scale applied while
		// unparented survives the reparent.
		m_rootObj.transform.localScale = Main.Instance.AspectScale;
		m_rootObj.transform.parent = Root.transform;

		// Tab captions: child index 0..3 of UPPER_CENTER matches the page index.
		UtilityLib.ChangeText(m_rootObj.transform.FindChild("UPPER_CENTER/0/text"), 
			Translator.Translate(Translator.WordType.REFERRAL1));
		UtilityLib.ChangeText(m_rootObj.transform.FindChild("UPPER_CENTER/1/text"), 
			Translator.Translate(Translator.WordType.REFERRAL4));
		UtilityLib.ChangeText(m_rootObj.transform.FindChild("UPPER_CENTER/2/text"), 
			Translator.Translate(Translator.WordType.REFERRAL3));
		UtilityLib.ChangeText(m_rootObj.transform.FindChild("UPPER_CENTER/3/text"), 
			Translator.Translate(Translator.WordType.REFERRAL5));
		
		UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/0/refer button/text"), 
			Translator.Translate(Translator.WordType.REFERRAL3));
		UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/0/redeem button/text"), 
			Translator.Translate(Translator.WordType.REFERRAL4));
		UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/0/promo button/text"), 
			Translator.Translate(Translator.WordType.REFERRAL5));
		UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/id frame/text"), 
			Translator.Translate(Translator.WordType.REFERRAL2));

		UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/1/text"), 
			Translator.Translate(Translator.WordType.REFERRAL15));
		UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/1/input/text"), 
			Translator.Translate(Translator.WordType.REFERRAL16));
		// Buttons carry the label twice, as text and text/text; the hover delegates hide only the
		// outer renderer and move it, so the nested copy stays visible as the pressed label and
		// both need the same string.
		UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/1/ok button/text"), 
			Translator.Translate(Translator.WordType.REFERRAL17));
		UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/1/ok button/text/text"), 
			Translator.Translate(Translator.WordType.REFERRAL17));

		UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/2/title"), 
			Translator.Translate(Translator.WordType.GEM_REWARDS));
		UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/2/text"), 
			Translator.Translate(Translator.WordType.REFERRAL6));
		UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/2/add more button/text"), 
			Translator.Translate(Translator.WordType.REFERRAL8));
		UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/2/add more button/text/text"), 
			Translator.Translate(Translator.WordType.REFERRAL8));
		UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/2/input/text"), 
			Translator.Translate(Translator.WordType.REFERRAL7));
		UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/2/ok button/text"), 
			Translator.Translate(Translator.WordType.REFERRAL9));
		UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/2/ok button/text/text"), 
			Translator.Translate(Translator.WordType.REFERRAL9));

		// bulk popup
		UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/2/Bulk Popup/MIDDLE_CENTER/popup/title"), 
			Translator.Translate(Translator.WordType.GEM_REWARDS));
		UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/2/Bulk Popup/MIDDLE_CENTER/0/text"), 
			Translator.Translate(Translator.WordType.REFERRAL7));
		UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/2/Bulk Popup/MIDDLE_CENTER/1/text"), 
			Translator.Translate(Translator.WordType.REFERRAL7));
		UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/2/Bulk Popup/MIDDLE_CENTER/2/text"), 
			Translator.Translate(Translator.WordType.REFERRAL7));
		UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/2/Bulk Popup/MIDDLE_CENTER/3/text"), 
			Translator.Translate(Translator.WordType.REFERRAL7));
		UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/2/Bulk Popup/MIDDLE_CENTER/4/text"), 
			Translator.Translate(Translator.WordType.REFERRAL7));
		UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/2/Bulk Popup/MIDDLE_CENTER/send button/text"), 
			Translator.Translate(Translator.WordType.REFERRAL9));
		UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/2/Bulk Popup/MIDDLE_CENTER/send button/text/text"), 
			Translator.Translate(Translator.WordType.REFERRAL9));

		UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/3/input/text"), 
			Translator.Translate(Translator.WordType.REFERRAL16));
		UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/3/ok button/text"), 
			Translator.Translate(Translator.WordType.REFERRAL17));
		UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/3/ok button/text/text"), 
			Translator.Translate(Translator.WordType.REFERRAL17));
		UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/3/text"), 
			Translator.Translate(Translator.WordType.REFERRAL21));

		m_whitePopup = Resources.Load<SVGAsset>("Source/UI/Redeem Code/Friend ID Code/popup_white");
		m_yellowPopup = Resources.Load<SVGAsset>("Source/UI/Redeem Code/Friend ID Code/popup_yellow");

		UILib.AutoPositionOnScreen(m_rootObj);
		// Stretches the background to the screen's pixel size in world units.
		UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("bg"), 
			new Vector3(Screen.width, Screen.height, 1f));

		Transform lowerLeftTrans = m_rootObj.transform.FindChild("LOWER_LEFT");
		Transform mainTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER");
		Transform upperTrans = m_rootObj.transform.FindChild("UPPER_CENTER");

		Transform backButtonTrans = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
		if (backButtonTrans != null)
		{
			// The on-screen back button shares OnDeviceBackButtonPress with the device back key.
			UIButton butt = UILib.AddDefaultButton(backButtonTrans, OnDeviceBackButtonPress, true);
			butt.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, 
				null, 
				ResourceLoader.GetResource(SVGAssetID.BackButtonPress), 
				null);
		}

		if (lowerLeftTrans != null)
		{
			m_lowerLeftObj = lowerLeftTrans.gameObject;
			Transform coinText = lowerLeftTrans.FindChild("coin/text");
			if (coinText != null)
			{
				m_coinTextMesh = coinText.GetComponent<TextMesh>();
				// coinText.parent is the coin group; its sparkle root child must exist or reading
				// .gameObject throws.
				AnimationLib.AddSparkleAnimations(coinText.parent.FindChild("sparkle root").gameObject, 1f, 3f);
			}
			
			Transform gemText = lowerLeftTrans.FindChild("gem/text");
			if (gemText != null)
			{
				m_gemTextMesh = gemText.GetComponent<TextMesh>();
				AnimationLib.AddSparkleAnimations(gemText.parent.FindChild("sparkle root").gameObject, 1f, 3f);
			}
			// isFirst writes the counts directly instead of animating from -1; the group then
			// stays hidden until _ChangePage shows it.
			_UpdateCounts(true);
			m_lowerLeftObj.SetActive(false);
		}

		// Children named 0..3 must all exist; a null from FindChild makes .gameObject throw and
		// stops initialization midway.
		m_upperObjects = new GameObject[4];
		if (upperTrans != null)
		{
			for (int id = 0; id < 4; id++)
			{
				m_upperObjects[id] = upperTrans.FindChild(id.ToString()).gameObject;
				// Only the referral and send-ID headers have an info button.
				if (id == 2 || id == 1)
				{
					Transform infoButtontrans = m_upperObjects[id].transform.FindChild("info button");
					if (infoButtontrans != null)
					{
						UILib.AddDefaultButton(infoButtontrans, _OnInfoButtonPress, true);
					}
				}
			}
		}

		m_middleObjects = new GameObject[4];
		if (mainTrans != null)
		{
			for (int id = 0; id < 4; id++)
			{
				m_middleObjects[id] = mainTrans.FindChild(id.ToString()).gameObject;
				if (id == 0)
				{
					Transform buttTrans = m_middleObjects[id].transform.FindChild("promo button");
					if (buttTrans != null)
					{
						// The promo, redeem and refer buttons jump to pages 3, 1 and 2 in that
						// order; each hover delegate captures its own tMesh, so the label colour
						// follows only its own button.
						UIButton butt = UILib.AddDefaultButton(buttTrans, delegate
						{
							if (SoundManager.Instance != null)
								SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
							_ChangePage(3);
						}, true);
						butt.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, 
							null, 
							ResourceLoader.GetResource(SVGAssetID.MenuLongButtonPress), 
							null);
						TextMeshPro tMesh = butt.transform.FindChild("text").GetComponent<TextMeshPro>();
						butt.HoverOffDeleg = delegate
						{
							tMesh.color = GameParam.TEXT_COLOR;
						};
						butt.HoverOverDeleg = delegate
						{
							tMesh.color = GameParam.TEXT_COLOR2;
						};
					}

					buttTrans = m_middleObjects[id].transform.FindChild("redeem button");
					if (buttTrans != null)
					{
						UIButton butt = UILib.AddDefaultButton(buttTrans, delegate
						{
							if (SoundManager.Instance != null)
								SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
							_ChangePage(1);
						}, true);
						butt.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, 
							null, 
							ResourceLoader.GetResource(SVGAssetID.MenuLongButtonPress), 
							null);
						TextMeshPro tMesh = butt.transform.FindChild("text").GetComponent<TextMeshPro>();
						butt.HoverOffDeleg = delegate
						{
							tMesh.color = GameParam.TEXT_COLOR;
						};
						butt.HoverOverDeleg = delegate
						{
							tMesh.color = GameParam.TEXT_COLOR2;
						};
					}

					buttTrans = m_middleObjects[id].transform.FindChild("refer button");
					if (buttTrans != null)
					{
						UIButton butt = UILib.AddDefaultButton(buttTrans, delegate
						{
							if (SoundManager.Instance != null)
								SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
							_ChangePage(2);
						}, true);
						butt.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, 
							null, 
							ResourceLoader.GetResource(SVGAssetID.MenuLongButtonPress), 
							null);
						TextMeshPro tMesh = butt.transform.FindChild("text").GetComponent<TextMeshPro>();
						butt.HoverOffDeleg = delegate
						{
							tMesh.color = GameParam.TEXT_COLOR;
						};
						butt.HoverOverDeleg = delegate
						{
							tMesh.color = GameParam.TEXT_COLOR2;
						};
					}
				}
				else if (id == 1)
				{
					// Page 1: OK redeems the typed referral code; tapping the input field opens
					// the keyboard.
					Transform buttTrans = m_middleObjects[id].transform.FindChild("ok button");
					if (buttTrans != null)
					{
						UIButton butt = UILib.AddDefaultButton(buttTrans, _OnRedeemReferCodeButtonPress, true);
						butt.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, 
							null, 
							ResourceLoader.GetResource(SVGAssetID.BlueLongButtonPress), 
							null);
						Transform textTrans = buttTrans.FindChild("text");
						MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();
						butt.HoverOffDeleg = delegate
						{
							// Hover moves the label down by 8.48 units and hides its renderer,
							// revealing the nested copy as a pressed look; hover off restores
							// both.
							textTrans.localPosition = new Vector3(2.16f, 6.91f, 0f);
							textMesh.enabled = true;
						};
						butt.HoverOverDeleg = delegate
						{
							textTrans.localPosition = new Vector3(2.16f, -1.57f, 0f);
							textMesh.enabled = false;
						};
					}

					buttTrans = m_middleObjects[id].transform.FindChild("input");
					if (buttTrans != null)
					{
						UILib.AddDefaultButton(buttTrans, _OnInputSpacePress, true);
						m_referralInputMesh = buttTrans.FindChild("text").GetComponent<TextMeshPro>();
					}
				}
				else if (id == 2)
				{
					// Page 2: the bulk popup starts hidden and is shown only by
					// ReferralPopupScene.
					m_sendPopupObj = m_middleObjects[id].transform.FindChild("Bulk Popup").gameObject;
					m_sendPopupObj.SetActive(false);
					Transform buttTrans = m_middleObjects[id].transform.FindChild("input");
					if (buttTrans != null)
					{
						UILib.AddDefaultButton(buttTrans, _OnInputSpacePress, true);
						m_sendInputMesh = buttTrans.FindChild("text").GetComponent<TextMeshPro>();
						m_sendCheckObj = buttTrans.FindChild("check").gameObject;
						m_sendCheckObj.SetActive(false);
					}

					buttTrans = m_middleObjects[id].transform.FindChild("add more button");
					if (buttTrans != null)
					{
						UIButton butt = UILib.AddDefaultButton(buttTrans, _OnSendManyPlayerIDButtonPress, true);
						butt.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, 
							null, 
							ResourceLoader.GetResource(SVGAssetID.BlueLongButtonPress), 
							null);
						Transform textTrans = buttTrans.FindChild("text");
						// The plus icon is a child also named add more button and moves with the
						// label on hover.
						Transform plusTrans = buttTrans.FindChild("add more button");
						MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();
						butt.HoverOffDeleg = delegate
						{
							textTrans.localPosition = new Vector3(28.4f, 6.91f, 0f);
							plusTrans.localPosition = new Vector3(-97.94f, 9.73f, 0f);
							textMesh.enabled = true;
						};

						butt.HoverOverDeleg = delegate
						{
							textTrans.localPosition = new Vector3(28.4f, -1.57f, 0f);
							plusTrans.localPosition = new Vector3(-97.94f, 1.25f, 0f);
							textMesh.enabled = false;
						};
					}

					buttTrans = m_middleObjects[id].transform.FindChild("ok button");
					if (buttTrans != null)
					{
						UIButton butt = UILib.AddDefaultButton(buttTrans, _OnSendPlayerIDButtonPress, true);
						butt.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, 
							null, 
							ResourceLoader.GetResource(SVGAssetID.RedLongButtonPress), 
							null);
						Transform textTrans = buttTrans.FindChild("text");
						MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();
						butt.HoverOffDeleg = delegate
						{
							textTrans.localPosition = new Vector3(2.16f, 6.91f, 0f);
							textMesh.enabled = true;
						};
						butt.HoverOverDeleg = delegate
						{
							textTrans.localPosition = new Vector3(2.16f, -1.57f, 0f);
							textMesh.enabled = false;
						};
					}
				}
				else if (id == 3)
				{
					// Page 3: OK runs the promo-code chain.
					Transform buttTrans = m_middleObjects[id].transform.FindChild("ok button");
					if (buttTrans != null)
					{
						UIButton butt = UILib.AddDefaultButton(buttTrans, _OnRedeemPromoCodeButtonPress, true);
						butt.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, 
							null, 
							ResourceLoader.GetResource(SVGAssetID.BlueLongButtonPress), 
							null);
						Transform textTrans = buttTrans.FindChild("text");
						MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();
						butt.HoverOffDeleg = delegate
						{
							textTrans.localPosition = new Vector3(2.16f, 6.91f, 0f);
							textMesh.enabled = true;
						};
						butt.HoverOverDeleg = delegate
						{
							textTrans.localPosition = new Vector3(2.16f, -1.57f, 0f);
							textMesh.enabled = false;
						};
					}

					buttTrans = m_middleObjects[id].transform.FindChild("input");
					if (buttTrans != null)
					{
						UILib.AddDefaultButton(buttTrans, _OnInputSpacePress, true);
						m_promoInputMesh = buttTrans.FindChild("text").GetComponent<TextMeshPro>();
					}
				}
			}

			Transform barTrans = mainTrans.FindChild("bar");
			Transform playerIDTrans = mainTrans.FindChild("id frame");

			if (barTrans != null)
			{
				m_barObj = barTrans.gameObject;
				m_rewardMesh = barTrans.FindChild("text").GetComponent<TextMeshPro>();
				// Markers 0..2 and their check children must exist; _UpdateBar runs here once so
				// the bar is correct before the first page change.
				m_barObjects = new SVGRenderer[3];
				m_barCheckObjects = new GameObject[3];
				for (int id = 0; id < 3; id++)
				{
					m_barObjects[id] = barTrans.FindChild(id.ToString()).GetComponent<SVGRenderer>();
					m_barCheckObjects[id] = m_barObjects[id].transform.FindChild("check").gameObject;
				}
				m_barFillTrans = barTrans.FindChild("fill");
				_UpdateBar();
			}

			if (playerIDTrans != null)
			{
				m_playerIDObj = playerIDTrans.gameObject;
				Transform copyButtTrans = playerIDTrans.transform.FindChild("copy button");
				if (copyButtTrans != null)
				{
					UIButton butt = UILib.AddDefaultButton(copyButtTrans, _OnCopyIdPress, true);
					butt.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, 
						null, 
						ResourceLoader.GetResource(SVGAssetID.BlueButtonPress), 
						null);
					Transform textTrans = copyButtTrans.FindChild("text");
					MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();
					butt.HoverOffDeleg = delegate
					{
						textTrans.localPosition = new Vector3(2.16f, 6.91f, 0f);
						textMesh.enabled = true;
					};
					butt.HoverOverDeleg = delegate
					{
						textTrans.localPosition = new Vector3(2.16f, -1.57f, 0f);
						textMesh.enabled = false;	
					};
				}

				// An invalid stored ID triggers CreateNewPlayerID. If that returns the same
				// string, a support email is prefilled with the ID and the device identifier;
				// either way the returned value is what gets displayed.
				string playerID = DataManager.Instance.GetPlayerID();
				if (!IsValidPlayerID(playerID))
				{
					string newPlayerID = DataManager.Instance.CreateNewPlayerID();
					if (playerID == newPlayerID)
					{
						string escapedEmail = _EscapeStringURL("support@studio.example");
						string escapedSubject = _EscapeStringURL("Report Player ID invalid");
						string escapedBody = "My Player ID: <" + newPlayerID + ">\n";
						escapedBody += "Device Unique Identifier: " + SystemInfo.deviceUniqueIdentifier;
						escapedBody += "\n\nPlease do not alter the contents of this email.";
						string newURLLink = "mailto:" + escapedEmail + "?subject=";
						newURLLink += escapedSubject + "&body=" + _EscapeStringURL(escapedBody);		
						Application.OpenURL(newURLLink);
					}

					playerID = newPlayerID;
				}

				UtilityLib.ChangeText(playerIDTrans.FindChild("playerid"), playerID);
			}

		}

		// Page 3 is the starting page; _ChangePage dereferences the three input meshes,
		// m_lowerLeftObj, m_playerIDObj and m_barObj without checks, so they must be set by now.
		_ChangePage(3);

		// Fades in from black only when no transition animation preceded this scene.
		if (TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE)
		{
			TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT, null);
		}
	}

	/// <summary>
	/// Only the prefab instance is checked; references to missing children can still be null.
	/// </summary>
	protected override bool _HasInitializeScene()
	{
		if (m_rootObj == null)
			return false;
		return true;
	}

	/// <summary>
	/// Mirrors the open keyboard into the current page's input each frame, trimming first: 8
	/// characters for referral and promo codes, 6 for a friend's player ID. Typing ABCDEFGHIJ on
	/// page 1 writes ABCDEFGH back into the keyboard and the label; newlines become spaces only
	/// when trimming occurs.
	/// </summary>
	protected override void _UpdateScene(float dt)
	{
		if (m_keyBoard != null)
		{
			if (m_currPageIndex == 1)
			{
				if (m_referralInputMesh != null)
				{
					if (m_keyBoard.text.Length > 8)
						m_keyBoard.text = m_keyBoard.text.Substring(0, 8).Replace('\n', ' ');
					m_referralInputMesh.text = m_keyBoard.text;
				}
			}
			else if (m_currPageIndex == 2)
			{
				if (m_sendInputMesh != null)
				{
					if (m_keyBoard.text.Length > 6)
						m_keyBoard.text = m_keyBoard.text.Substring(0, 6).Replace('\n', ' ');
					m_sendInputMesh.text = m_keyBoard.text;
				}
			}
			else if (m_currPageIndex == 3)
			{
				if (m_promoInputMesh != null)
				{
					if (m_keyBoard.text.Length > 8)
						m_keyBoard.text = m_keyBoard.text.Substring(0, 8).Replace('\n', ' ');
					m_promoInputMesh.text = m_keyBoard.text;
				}
			}

			// After the keyboard closes, only page 2 shrinks the font from the 315 placeholder
			// size to 70 and shows the check mark when the typed text passes IsValidPlayerID.
			if (!m_keyBoard.active)
			{
				m_keyBoard = null;
				if (m_currPageIndex == 2)
				{
					m_sendInputMesh.fontSize = 70f;
					UtilityLib.SafeSetActive(m_sendCheckObj, IsValidPlayerID(m_sendInputMesh.text));
				}
			}
		}
	}

	/// <summary>
	/// Restores WillReset to false and, if page 1's first info popup was opened, shows the second
	/// one and clears m_callPopup so it appears once.
	/// </summary>
	protected override void _UnpauseScene()
	{
		GameParam.WillReset = false;
		if (m_callPopup && SceneManager.Instance != null)
		{
			SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.REFERRAL_POPUP_TWO, 
				Translator.Translate(Translator.WordType.EXTRA69), 
				string.Empty);
			m_callPopup = false;
		}
	}

	/// <summary>
	/// Sets WillReset back to true; page changes, keyboard opens and unpausing clear it, and only
	/// page 0 sets it otherwise.
	/// </summary>
	protected override void _DisposeScene()
	{
		GameParam.WillReset = true;
	}

	/// <summary>
	/// Disables UI input first so no button fires during the fade; the scene exits only in the fade
	/// callback, while the cancel sound plays at once.
	/// </summary>
	public override void OnDeviceBackButtonPress()
	{
		UIManager.IsActive = false;
		TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, delegate {
			if (SceneManager.Instance != null)
				SceneManager.Instance.ExitCurrentScene();
		});
		if (SoundManager.Instance != null)
			SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
	}

	/// <summary>
	/// Copies through a throwaway TextEditor, which writes the selection to the system clipboard;
	/// the ID is read from DataManager, not from the label.
	/// </summary>
	private void _OnCopyIdPress()
	{
		TextEditor textEditor = new TextEditor();
		textEditor.content = new GUIContent(DataManager.Instance.GetPlayerID());
		textEditor.SelectAll();
		textEditor.Copy();
	}

	/// <summary>
	/// Page 1 opens the first of two chained popups and sets m_callPopup; page 2 opens a single
	/// popup; other pages only play the sound.
	/// </summary>
	private void _OnInfoButtonPress()
	{
		if (SoundManager.Instance != null)
			SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
		if (m_currPageIndex == 1)
		{
			if (SceneManager.Instance != null)
			{
				SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.REFERRAL_POPUP_ONE, 
					Translator.Translate(Translator.WordType.EXTRA69), 
					string.Empty);
				m_callPopup = true;
			}
		}
		else if (m_currPageIndex == 2)
		{
			if (SceneManager.Instance != null)
			{
				SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.REFERRAL_POPUP,
					Translator.Translate(Translator.WordType.REFERRAL10),
					string.Empty);
			}
		}
	}

	/// <summary>
	/// Opens a name-phone-pad keyboard with empty text; _UpdateScene routes what is typed to the
	/// current page's input, so which field was tapped does not matter.
	/// </summary>
	private void _OnInputSpacePress()
	{
		GameParam.WillReset = false;
		m_keyBoard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.NamePhonePad, false, false, false, true);
	}

	/// <summary>
	/// Checks the typed code against a fixed chain and stops at the first match: debug restore,
	/// birthday CG unlocks, four special unlocks, a one-time gem code, then DataManager.ReedemCode.
	/// Each hash-based stage includes the current player ID, so a code made for one player fails
	/// for another.
	/// </summary>
	private void _OnRedeemPromoCodeButtonPress()
	{
		if (m_promoInputMesh == null)
			return;
		
		if (DataManager.Instance != null)
		{
			string playerName = (string)DataManager.Instance.Get(DataManager.DataID.PlayerName);
			// Only players whose name contains debug reach the restore path, which loads the save
			// backup and quits the application.
			if (playerName.Contains("debug") && _LoadSecretData(m_promoInputMesh.text))
			{
				TransitionAnimationManager.CreateLoadingScreen(null, false, "Loading");
				DataManager.Instance.LoadSaveDataBackup();
				Application.Quit();
				return;
			}

			bool correctCode = false;
			string finalMessage = Translator.Translate(Translator.WordType.OPTIONS6) + " " + Translator.Translate(Translator.WordType.SUCCESS);

			// A birthday match returns an index below MAN_NUMBER, used to pick the character and
			// set its CG flag.
			int bdayUnlock = _RedeemBdayUnlock(m_promoInputMesh.text);
			if (bdayUnlock >= 0 && bdayUnlock < DataManager.MAN_NUMBER)
			{
				Character unlockedChar = CharacterManager.Instance.CharacterList[bdayUnlock];
				finalMessage = "Unlocked " + unlockedChar.CharacterName + " Birthday CG!";
				DatabaseManager.Instance.SetCanSeeBdayCG(bdayUnlock, true);
				SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE, 
					Translator.Translate(Translator.WordType.SUCCESS), 
					finalMessage);
				return;
			}

			int specialunlock = _RedeemSpecialUnlock(m_promoInputMesh.text);
			if (specialunlock >= 0)
			{
				// 0 resets the day count to 15, 1 writes special outfit state (2, 0) for every
				// character, 2 asks GoogleDriveManager for the auto save when an instance exists,
				// 3 sets the mini prize index to 9 and unlocks cafe item 80.
				switch (specialunlock)
				{
				case 0:
					finalMessage = "Daily Rewards reset to day 15";
					DataManager.Instance.SpecialSetDaysPlaying(15);
					break;
				case 1:
					finalMessage = "All Star Festival wishes collected!";
					// Batching wraps the MAN_NUMBER writes so ExecuteBatchCommands commits them
					// together.
					DatabaseManager.Instance.IsBatchCommit = true;
					for (int i = 0; i < DataManager.MAN_NUMBER; i++)
					{
						DataManager.Instance.SetSpecialOutfitState(i, 2, 0);
					}
					DatabaseManager.Instance.ExecuteBatchCommands();
					break;
				case 2:
					finalMessage = "Trying to load auto save. please wait.";
					if (GoogleDriveManager.Instance != null)
					{
						GoogleDriveManager.Instance.LoadAutoSaveData();
					}
					break;
				case 3:
					finalMessage = "School festival prizes unlocked";
					if (DatabaseManager.Instance != null)
					{
						DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.MINI_PRIZE_INDEX, 9);
					}
					Item item = GameManager.Instance.GetCafe.ItemList[80];
					item.UnlockItem(true);
					break;
				}
				SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE, 
					Translator.Translate(Translator.WordType.SUCCESS), 
					finalMessage);
				return;
			}

			// The stored state works as a flag: odd means the gem code is unused. A stored 0 is
			// lifted to 1, accepted and saved as 2; from then on the state is even and the code
			// falls through to ReedemCode.
			int redeemState = DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.REDEEM_CODE_STATE_3);
			if (redeemState < 1)
				redeemState = 1;

			if (m_promoInputMesh.text == "NoTiCeMe" && (redeemState % 2) != 0)
			{
				DataManager.Instance.IncreaseGems(100);
				_UpdateCounts(); 
				GameScene.Instance._UpdateCounts(true); 
				DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.REDEEM_CODE_STATE_3, redeemState * 2);
				SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE, 
					Translator.Translate(Translator.WordType.SUCCESS), 
					"Special code accepted! You got 100 gems!");
				if (SoundManager.Instance != null)
					SoundManager.Instance.PlaySFX(SoundManager.SfxID.Buy);
				return;
			}

			// A negative result marks an unknown code; reward stays 0 for it and for any result
			// the switch does not list.
			int result = DataManager.Instance.ReedemCode(m_promoInputMesh.text);
			int reward = 0;

			correctCode = result >= 0;

			switch (result)
			{
			case 0:
				reward = 1;
				DataManager.Instance.SetTimeStamp(true);
				break;
			case 1:
				reward = 50;
				break;
			case 2:
				reward = 250;
				break;
			case 3:
				reward = 50;
				break;
			case 4:
				reward = 250;
				break;
			case 5:
				reward = 50;
				break;
			case 6:
				reward = 300;
				break;
			case 7:
				reward = 500;
				break;
			case 8:
				reward = 1000;
				break;
			case 9:
				reward = 1000;
				break;
			case 10:
				reward = 2000;
				break;
			case 11:
				reward = 2000;
				break;
			case 12:
				reward = 3000;
				break;
			case 13:
				reward = 4000;
				break;
			case 14:
				reward = 5000;
				break;
			case 15:
				reward = 6000;
				break;
			}

			// Results 4 through 7 also switch off ads, hide the banner and persist the flag.
			if (result > 3 && result < 8)
			{
                if (PRIRORA.Ads.AdManager.Instance != null)
    				PRIRORA.Ads.AdManager.Instance.HideBanner();
				GameParam.IsAdsOn = false;
				if (DatabaseManager.Instance != null)
				{
					DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.IS_ADS_ON, false);
				}
			}

			finalMessage = finalMessage + Translator.Translate(Translator.WordType.RECEIVE) + " " + reward.ToString() + " " + Translator.Translate(Translator.WordType.GEMS);
			// Called for failures too, where reward is 0, so only correctCode decides which popup
			// and sound follow.
			DataManager.Instance.IncreaseGems(reward);
			if (correctCode)
			{
				_UpdateCounts(); 
				GameScene.Instance._UpdateCounts(true); 
				SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE, 
					Translator.Translate(Translator.WordType.SUCCESS), 
					finalMessage);
				if (SoundManager.Instance != null)
					SoundManager.Instance.PlaySFX(SoundManager.SfxID.Buy);
			}
			else
			{
				SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE, 
					Translator.Translate(Translator.WordType.FAILED), 
					Translator.Translate(Translator.WordType.EXTRA119));
				if (SoundManager.Instance != null)
					SoundManager.Instance.PlaySFX(SoundManager.SfxID.Error);
			}
		}
	}

	/// <summary>
	/// Accepts a code equal to the 8 lowercase hex digits of the CRC32 of a fixed prefix, the
	/// player ID and -1. The comparison is case-sensitive, and the 8-character input limit matches
	/// the hash length.
	/// </summary>
	private bool _LoadSecretData(string code)
	{
		string finalPassword = "805ssl" + DataManager.Instance.GetPlayerID() + "-1";
		byte[] finalData = System.Text.Encoding.UTF8.GetBytes(finalPassword);
		DamienG.Security.Cryptography.Crc32 crc32 = new DamienG.Security.Cryptography.Crc32();
		byte[] hash = crc32.ComputeHash(finalData);
		string hashString = System.BitConverter.ToString(hash).Replace("-", string.Empty).ToLower();
		if (hashString.Equals(code))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Tries each character index from 0 to MAN_NUMBER - 1, hashing prefix + player ID + index, and
	/// returns the first index whose hash equals the code, or -1. A code matching the hash for
	/// index 2 returns 2 after three hashes.
	/// </summary>
	private int _RedeemBdayUnlock(string code)
	{
		int result = -1;
		for (int i = 0; i < DataManager.MAN_NUMBER; i++)
		{
			string finalPassword = "805ssl" + DataManager.Instance.GetPlayerID() + i.ToString();
			byte[] finalData = System.Text.Encoding.UTF8.GetBytes(finalPassword);
			DamienG.Security.Cryptography.Crc32 crc32 = new DamienG.Security.Cryptography.Crc32();
			byte[] hash = crc32.ComputeHash(finalData);
			string hashString = System.BitConverter.ToString(hash).Replace("-", string.Empty).ToLower();
			if (hashString.Equals(code))
			{
				result = i;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Same scheme as _RedeemBdayUnlock with another prefix and exactly four indices, so the result
	/// is -1 or 0..3, matching the switch cases in the promo handler.
	/// </summary>
	private int _RedeemSpecialUnlock(string code)
	{
		int result = -1;
		for (int i = 0; i < 4; i++)
		{
			string finalPassword = "805sslspecial" + DataManager.Instance.GetPlayerID() + i.ToString();
			byte[] finalData = System.Text.Encoding.UTF8.GetBytes(finalPassword);
			DamienG.Security.Cryptography.Crc32 crc32 = new DamienG.Security.Cryptography.Crc32();
			byte[] hash = crc32.ComputeHash(finalData);
			string hashString = System.BitConverter.ToString(hash).Replace("-", string.Empty).ToLower();
			if (hashString.Equals(code))
			{
				result = i;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Validates the code against this player's ID, rejects one already stored, pays a bonus when
	/// the current count hits a milestone, then appends the code and refreshes the bar.
	/// </summary>
	private void _OnRedeemReferCodeButtonPress()
	{
		if (m_referralInputMesh == null)
			return;
		
		if (_CheckIfReferral(m_referralInputMesh.text))
		{
			// FRIEND_CODES is every accepted code concatenated; each is exactly 8 characters
			// because _CheckIfReferral rejects other lengths, so Length / 8 is the count and slot
			// i is Substring(8 * i, 8).
			string currCodes = DatabaseManager.Instance.GetStringValue(DatabaseManager.StringID.FRIEND_CODES);
			int currLength = currCodes.Length / 8;
			for (int i = 0; i < currLength; i++)
			{
				if (currCodes.Substring(8 * i, 8) == m_referralInputMesh.text)
				{
					SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE, 
						Translator.Translate(Translator.WordType.FAILED), 
						Translator.Translate(Translator.WordType.EXTRA120));
					if (SoundManager.Instance != null)
						SoundManager.Instance.PlaySFX(SoundManager.SfxID.Error);
					return;
				}
			}

			string finalMessage = "Referral code success!";
			int reward = 0;
			// The count is taken before appending, so 0, 4, 9 and 99 reward the 1st, 5th, 10th and
			// 100th code with 50, 250, 500 and 5000 gems; other counts still succeed with no gems.
			if (currLength == 0)
			{
				reward = 50;
			}
			else if (currLength == 4)
			{
				reward = 250;
			}
			else if (currLength == 9)
			{
				reward = 500;
			}
			else if (currLength == 99)
			{
				reward = 5000;
			}
			
			if (reward > 0)
			{
				finalMessage = finalMessage + Translator.Translate(Translator.WordType.RECEIVE) + " " + reward.ToString() + " " + Translator.Translate(Translator.WordType.GEMS);
				DataManager.Instance.IncreaseGems(reward);
				_UpdateCounts();
				GameScene.Instance._UpdateCounts(true);

				if (SoundManager.Instance != null)
					SoundManager.Instance.PlaySFX(SoundManager.SfxID.Buy);
			}

			// Stored after the reward so that _UpdateBar, called next, counts the new code.
			DatabaseManager.Instance.SetStringValue(DatabaseManager.StringID.FRIEND_CODES, currCodes + m_referralInputMesh.text);
			_UpdateBar();
			SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE, 
				Translator.Translate(Translator.WordType.SUCCESS), 
				finalMessage);

			if (SoundManager.Instance != null)
				SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);

		}
		else
		{
			SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE, 
				Translator.Translate(Translator.WordType.FAILED), 
				Translator.Translate(Translator.WordType.EXTRA119));
			if (SoundManager.Instance != null)
				SoundManager.Instance.PlaySFX(SoundManager.SfxID.Error);
		}
	}

	/// <summary>
	/// Emails the player's own ID and the typed friend ID; an invalid friend ID instead shows an
	/// error with the (pid) placeholder emptied.
	/// </summary>
	private void _OnSendPlayerIDButtonPress()
	{
		if (!IsValidPlayerID(m_sendInputMesh.text))
		{
			SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE, 
				Translator.Translate(Translator.WordType.ERROR), 
				Translator.Translate(Translator.WordType.EXTRA121).Replace("(pid)", string.Empty));
			if (SoundManager.Instance != null)
				SoundManager.Instance.PlaySFX(SoundManager.SfxID.Error);
			return;
		}

		if (SoundManager.Instance != null)
			SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
		string escapedEmail = _EscapeStringURL("promo@studio.example");
		string escapedSubject = _EscapeStringURL("Referral Code Request");
		string escapedBody = "My Player ID: <" + DataManager.Instance.GetPlayerID() + ">\n" + "My Friend's Player ID: <" + m_sendInputMesh.text + ">";
		escapedBody += "\n\nPlease do not alter the contents of this email.";
		string newURLLink = "mailto:" + escapedEmail + "?subject=";
		newURLLink += escapedSubject + "&body=" + _EscapeStringURL(escapedBody);
		Application.OpenURL(newURLLink);
	}

	/// <summary>
	/// Opens the bulk popup, passing the hidden popup object and the current page-2 text, which
	/// fills slot 0 when it is a valid ID.
	/// </summary>
	private void _OnSendManyPlayerIDButtonPress()
	{
		if (SceneManager.Instance != null)
		{
			SceneManager.Instance.SetCurrentSceneChild<ReferralPopupScene>(m_sendPopupObj, m_sendInputMesh.text);
		}

		if (SoundManager.Instance != null)
			SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
	}

	private string _EscapeStringURL(string s)
	{
		if (string.IsNullOrEmpty(s))
		{
			return string.Empty;
		}
		return WWW.EscapeURL(s).Replace("+", "%20");
	}

	/// <summary>
	/// Resets every input to its placeholder, so text typed on another page is lost, then shows
	/// only the chosen page and sets the shared widgets: page 0 shows the ID frame at y 283.88,
	/// page 1 the wallet and bar, page 2 the ID frame at y 364.36, page 3 that frame plus the
	/// wallet. The bar shows only on page 1.
	/// </summary>
	private void _ChangePage(int newPage)
	{
		if (m_upperObjects == null || m_middleObjects == null)
			return;
		m_currPageIndex = newPage;
		// 315 is the placeholder size; _UpdateScene shrinks it to 70 once real text is entered.
		m_sendInputMesh.fontSize = 315f;
		m_sendInputMesh.text = Translator.Translate(Translator.WordType.REFERRAL7);
		UtilityLib.SafeSetActive(m_sendCheckObj, false);

		m_referralInputMesh.text = Translator.Translate(Translator.WordType.REFERRAL16);
		m_promoInputMesh.text = Translator.Translate(Translator.WordType.REFERRAL16);

		// Cleared on every page change and set back to true only for page 0.
		GameParam.WillReset = false;
		for (int i = 0; i < 4; i++)
		{
			m_upperObjects[i].SetActive(i == m_currPageIndex);
			m_middleObjects[i].SetActive(i == m_currPageIndex);
		}
		m_lowerLeftObj.SetActive(false);
		m_playerIDObj.SetActive(false);
		
		m_barObj.SetActive(true);
		switch (m_currPageIndex)
		{
		case 0:
			GameParam.WillReset = true;
			m_playerIDObj.SetActive(true);
			m_barObj.SetActive(false);
			m_playerIDObj.transform.localPosition = Vector3.up * 283.88f;
			break;
		case 1:
			m_lowerLeftObj.SetActive(true);
			break;
		case 2:
			m_playerIDObj.SetActive(true);
			m_playerIDObj.transform.localPosition = Vector3.up * 364.36f;
			m_barObj.SetActive(false);
			break;
		case 3:
			m_playerIDObj.SetActive(true);
			m_lowerLeftObj.SetActive(true);
			m_barObj.SetActive(false);
			m_playerIDObj.transform.localPosition = Vector3.up * 364.36f;
			break;
		}
	}

	/// <summary>
	/// Turns the stored code count into marker sprites, check marks, a remaining-codes caption and
	/// a fill scale. Below 10 codes the bar spans 0..10 with milestones at 1, 5 and 10; from 10 on
	/// it spans 0..100, hides the middle marker and relabels the ends 500 and 5000.
	/// </summary>
	private void _UpdateBar()
	{
		if (DatabaseManager.Instance == null || m_barFillTrans == null || 
			m_barObjects == null)
			return;
		string currCodes = DatabaseManager.Instance.GetStringValue(DatabaseManager.StringID.FRIEND_CODES);
		int currLength = currCodes.Length / 8;
		float amt = 0f;
		// left ends as the smallest gap to an unreached milestone; 100 remains only when none
		// applies.
		int left = 100;
		for (int i = 0; i < 3; i++)
		{
			m_barCheckObjects[i].SetActive(false);
		}
		// Example, 3 codes: amt 0.3, marker 0 yellow with check, marker 1 white, left = min(100, 5
		// - 3) = 2, and 10 - 3 = 7 is not smaller, so the caption says 2. With 0 codes left is 1;
		// with 7 it is 3.
		if (currLength < 10)
		{
			amt = (float)(currLength) / 10f;
			if (currLength < 1)
			{
				m_barObjects[0].vectorGraphics = m_whitePopup;
				left = 1 - currLength;
			}
			else
			{
				m_barObjects[0].vectorGraphics = m_yellowPopup;
				m_barCheckObjects[0].SetActive(true);
			}
			
			if (currLength < 5)
			{
				m_barObjects[1].vectorGraphics = m_whitePopup;
				if (5 - currLength < left)
					left = 5 - currLength;
			}
			else
			{
				m_barObjects[1].vectorGraphics = m_yellowPopup;
				m_barCheckObjects[1].SetActive(true);
			}

			if (currLength < 10)
			{
				if (10 - currLength < left)
					left = 10 - currLength;
			}
		}
		else
		{
			// Example, 25 codes: amt 0.25 and left 75. At 100 or more the last marker turns yellow
			// and left keeps its starting 100.
			amt = (float)(currLength) / 100f;
			m_barObjects[0].vectorGraphics = m_yellowPopup;
			m_barCheckObjects[0].SetActive(true);
			m_barObjects[1].gameObject.SetActive(false);
			if (currLength < 100)
			{
				m_barObjects[2].vectorGraphics = m_whitePopup;
				left = 100 - currLength;
			}
			else
			{
				m_barObjects[2].vectorGraphics = m_yellowPopup;
				m_barCheckObjects[2].SetActive(true);
			}
			UtilityLib.ChangeText(m_barObjects[0].transform.FindChild("text"), "500");
			UtilityLib.ChangeText(m_barObjects[2].transform.FindChild("text"), "5000");
		}

		// Replace swaps every 5 in the translated caption for left, including any 5 that belongs
		// to other text.
		UtilityLib.ChangeText(m_rewardMesh, Translator.Translate(Translator.WordType.REFERRAL14).Replace("5", left.ToString()));
		
		Vector3 fillScale = m_barFillTrans.localScale;
		// amt can pass 1 only beyond 100 codes; the clamp holds the fill at full length.
		fillScale.x = Mathf.Clamp(amt, 0f, 1f) * MAX_FILL_SCALE;
		m_barFillTrans.localScale = fillScale;
	}

	/// <summary>
	/// Reads coins and gems, clamps them to 0..MAX, and either animates from the previous value or,
	/// on the first call, sets the text directly; unchanged values are left alone. Callers refresh
	/// GameScene's counts separately.
	/// </summary>
	private void _UpdateCounts(bool isFirst = false)
	{
		if (m_coinTextMesh != null)
		{
			// The stored value is a SecureInt, cast to int before clamping.
			int newCoin = Mathf.Clamp((int)(PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins), 0, GameParam.MAX_COINS);
			if (newCoin != m_oldCoins && !isFirst)
			{
				AnimationLib.CountAnimation(m_coinTextMesh, 
				                          m_oldCoins,
				                          newCoin,
				                          1f);
			}
			else if (newCoin != m_oldCoins)
			{
				m_coinTextMesh.text = newCoin.ToString();
			}
			m_oldCoins = newCoin;
		}

		if (m_gemTextMesh != null)
		{

			int newGem = Mathf.Clamp((int)(PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems), 0, GameParam.MAX_GEMS);
			if (newGem != m_oldGems && !isFirst)
			{
				AnimationLib.CountAnimation(m_gemTextMesh, 
				                          m_oldGems,
				                          newGem,
				                          1f);
			}
			else if (newGem != m_oldGems)
			{
				m_gemTextMesh.text = newGem.ToString();
			}
			m_oldGems = newGem;

		}
	}

	/// <summary>
	/// A referral code is 8 characters: a 4-character identifier, then the first 4 hex digits of
	/// the CRC32 of this player's ID + identifier + salt. A code made by _GenerateNewFriendCode(X,
	/// Y) passes only for the player whose ID is X.
	/// </summary>
	private bool _CheckIfReferral(string code)
	{
		if (string.IsNullOrEmpty(code) || code.Length != 8)
			return false;
		string friendIdentifier = code.Substring(0, 4);
		string checkString = code.Substring(4);
		string generatedHash = _HashString(DataManager.Instance.GetPlayerID() + friendIdentifier + PASSWORD_TWO);
		return generatedHash.Substring(0, 4) == checkString;
	}

	/// <summary>
	/// Builds A + B, where A is the first 4 hex digits of hash(yourIdentifier + salt) and B the
	/// first 4 of hash(friendIdentifier + A + salt). An empty friend identifier gives an empty
	/// string.
	/// </summary>
	private static string _GenerateNewFriendCode(string friendIdentifier, string yourIdentifier)
	{
		if (string.IsNullOrEmpty(friendIdentifier))
			return string.Empty;
		string generatedHash = _HashString(yourIdentifier + PASSWORD_TWO);

		string friendConfirmation = _HashString(friendIdentifier + generatedHash.Substring(0,4) + PASSWORD_TWO);
		return generatedHash.Substring(0,4) + friendConfirmation.Substring(0,4);
	}

	/// <summary>
	/// Player IDs are base 60 text holding a hex checksum pair. The alphabet has no o or O, so
	/// either is read as zero; the number is converted to at least 8 hex digits, whose first 4 must
	/// hash, with both salts, to the rest. Unknown characters parse to 0, which converts to the
	/// unpadded string 0; its Substring(0, 4) throws and the catch returns false.
	/// </summary>
	public static bool IsValidPlayerID(string playerID)
	{
		if (string.IsNullOrEmpty(playerID)) return false;
		try
		{
			playerID = playerID.Replace("O", "0").Replace("o", "0");
			long decPlayerID = _ArbitraryToDecimalSystem(playerID, 60);
			string hexPlayerID = _DecimalToArbitrarySystem(decPlayerID, 16);
			string identifier = hexPlayerID.Substring(0, 4);
			string checkID = hexPlayerID.Substring(4);
			string generatedHash = _HashString(PASSSWORD_THREE + identifier + PASSWORD_TWO);
			return generatedHash.Substring(0, 4) == checkID;
		}
		catch (System.Exception exp)
		{
			Debug.LogError(exp);
		}
		return false;
	}

	/// <summary>
	/// Hashes the device identifier with PASSWORD_ONE, builds a friend code from that hash with
	/// PASSSWORD_THREE as the friend side, reads the 8 hex digits as a number and prints it in base
	/// 60, left-padded with 0 to 5 characters. IsValidPlayerID undoes these steps. A 32-bit value
	/// can need 6 base-60 digits, since 60^5 is 777,600,000, so IDs are 5 or 6 characters.
	/// </summary>
	public static string GetLengthFiveIdentifier(string devUniIden)
	{
		if (string.IsNullOrEmpty(devUniIden)) return string.Empty;
		string generatedHash = _HashString(devUniIden + PASSWORD_ONE);
		generatedHash = _GenerateNewFriendCode(PASSSWORD_THREE, generatedHash);
		long decPlayerID = _ArbitraryToDecimalSystem(generatedHash, 16);
		string charPlayerID = _DecimalToArbitrarySystem(decPlayerID, 60);
		int padNum = 5 - charPlayerID.Length;
		string suffix = string.Empty;
		if (padNum > 0)
		{
			for (int i = 0; i < padNum; i++)
			{
				suffix += "0";
			}
		}
		return suffix + charPlayerID;
	}

	/// <summary>
	/// Subtracts limit until the value is no longer above it: (25, 10) gives 15, then 5; (10, 10)
	/// stays 10.
	/// </summary>
	private static long _LimitDecValue(long longVal, long limit)
	{
		while (longVal > limit)
		{
			longVal = longVal - limit;
		}
		return longVal;
	}

	/// <summary>
	/// CRC32 as 8 lowercase hex digits in the byte order ComputeHash returns; null or empty input
	/// gives an empty string.
	/// </summary>
	private static string _HashString(string toHash)
	{
		string returnHash = string.Empty;
		if (string.IsNullOrEmpty(toHash))
			return returnHash;
		byte[] toHashByte = System.Text.Encoding.UTF8.GetBytes(toHash);
		DamienG.Security.Cryptography.Crc32 crc32 = new DamienG.Security.Cryptography.Crc32();
		byte[] hashed = crc32.ComputeHash(toHashByte);
		returnHash = System.BitConverter.ToString(hashed).Replace("-", string.Empty).ToLower();
		return returnHash;
	}

	/// <summary>
	/// Digits come from a 60-symbol alphabet (digits, then lowercase and uppercase letters without
	/// o and O), so radix must be 2..60. Each step takes the remainder and divides without
	/// flooring; the int cast drops the fraction, so it never changes a later digit. Example, 255
	/// in base 16: 255 gives f, 15.9375 gives f, 0.996 ends the loop, giving ff, padded to
	/// 000000ff. Zero returns 0 before any padding.
	/// </summary>
	private static string _DecimalToArbitrarySystem(double decimalNumber, double radix)
	{
		if (radix < 2 || radix > "0123456789abcdefghijklmnpqrstuvwxyzABCDEFGHIJKLMNPQRSTUVWXYZ".Length)
		{
			Debug.Log("unsupported radix");
			return string.Empty;
		}

		if (decimalNumber == 0) 
			return "0";

		// Digits are written right to left into a 64-slot buffer; index ends one before the first
		// digit.
		int index = 63;
		double currentNumber = decimalNumber;
		char[] charArray = new char[64];
		while (((int)currentNumber) != 0)
		{
			int remainder = (int)(currentNumber % radix);
			charArray[index--] = "0123456789abcdefghijklmnpqrstuvwxyzABCDEFGHIJKLMNPQRSTUVWXYZ"[remainder];
			currentNumber = currentNumber / radix;
		}
		
		string result = new string(charArray, index + 1, 64 - index - 1);
		if (decimalNumber < 0)
			result = "-" + result;

		string prefix = string.Empty;
		if ((int)radix == 16 && result.Length < 8)
		{
			int padNum = 8 - result.Length;
			if (padNum > 0)
			{
				for (int i = 0; i < padNum; i++)
				{
					prefix += "0";
				}
			}
		}

		return prefix + result;
	}

	/// <summary>
	/// Reads digits right to left, adding each alphabet index times a growing power of radix: 1a in
	/// base 16 is 10 * 1 + 1 * 16 = 26. A leading - negates the sum; any symbol outside the
	/// alphabet logs and returns 0.
	/// </summary>
	private static long _ArbitraryToDecimalSystem(string number, int radix)
	{
		if (radix < 2 || radix > "0123456789abcdefghijklmnpqrstuvwxyzABCDEFGHIJKLMNPQRSTUVWXYZ".Length)
		{
			Debug.Log("unsupported radix");
			return 0;
		}

		if (string.IsNullOrEmpty(number)) return 0;
		long result = 0;
		long power = 1;
		for (int i = number.Length - 1; i >= 0; i--)
		{
			char ch = number[i];
			if (i == 0 && ch == '-')
			{ 
				result = -result;
				break;
			}
			int index = "0123456789abcdefghijklmnpqrstuvwxyzABCDEFGHIJKLMNPQRSTUVWXYZ".IndexOf(ch);
			if (index == -1) // char not in system
			{
				Debug.Log("char not in system");
				return 0; 
			}
			result += index * power;
			power *= radix;
		}

		return result;
	}

	/// <summary>
	/// Child scene that borrows the bulk popup under page 2 instead of instantiating its own, shows
	/// it, and lets the player type up to five friend IDs for one email. Its back button only hides
	/// the borrowed object and exits, leaving it for the next opening.
	/// </summary>
	private class ReferralPopupScene : Scene
	{
		/// <summary>
		/// Translated once when the instance is created; used as placeholder text and as the refill
		/// for emptied fields.
		/// </summary>
		private string DEFAULT_INPUT = Translator.Translate(Translator.WordType.REFERRAL7);

		private GameObject m_rootObj = null;
		private TextMeshPro[] m_meshArray = null;

		private GameObject[] m_checkArray = null;
		private TouchScreenKeyboard m_keyBoard = null;

		/// <summary>
		/// Slot fed by the keyboard; -1 until an input is pressed, and _OnInputButtonPress sets it
		/// before opening the keyboard, so _UpdateScene indexes a real slot.
		/// </summary>
		private int m_meshIndex = -1;

		/// <summary>
		/// Expects exactly the popup object and an initial text; any other count returns early,
		/// leaving m_rootObj null and the scene uninitialized.
		/// </summary>
		protected override void _InitializeScene(params object[] param)
		{
			if (param.Length != 2)
				return;
			m_rootObj = (GameObject)param[0];
			string autoInput = (string)param[1];

			m_rootObj.SetActive(true);
			UILib.AutoPositionOnScreen(m_rootObj);
			UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("bg"), 
				new Vector3(Screen.width, Screen.height, 1f));

			Transform backButtonTrans = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
		if (backButtonTrans != null)
			{
				UIButton butt = UILib.AddDefaultButton(backButtonTrans, OnDeviceBackButtonPress, true);
				butt.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, 
					null, 
					ResourceLoader.GetResource(SVGAssetID.BackButtonPress), 
					null);
			}

			Transform sendButtonTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/send button");
			if (sendButtonTrans != null)
			{
				UIButton butt = UILib.AddDefaultButton(sendButtonTrans, _SendEmail, true);
				butt.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, 
					null, 
					ResourceLoader.GetResource(SVGAssetID.RedLongButtonPress), 
					null);
				Transform textTrans = sendButtonTrans.FindChild("text");
				MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();
				butt.HoverOffDeleg = delegate
				{
					textTrans.localPosition = new Vector3(2.16f, 6.91f, 0f);
					textMesh.enabled = true;
				};
				butt.HoverOverDeleg = delegate
				{
					textTrans.localPosition = new Vector3(2.16f, -1.57f, 0f);
					textMesh.enabled = false;
				};
			}

			m_meshArray = new TextMeshPro[5];
			m_checkArray = new GameObject[5];
			for (int i = 0; i < 5; i++)
			{
				Transform buttTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/" + i.ToString());
				if (buttTrans != null)
				{
					// A copy per iteration so each delegate captures its own slot number rather
					// than the loop variable.
					int index = i;
					UILib.AddDefaultButton(buttTrans, delegate {
						_OnInputButtonPress(index);
					}, true);
					m_meshArray[i] = buttTrans.FindChild("text").GetComponent<TextMeshPro>();
					m_meshArray[i].fontSize = 315f;
					m_meshArray[i].text = DEFAULT_INPUT;

					m_checkArray[i] = buttTrans.FindChild("check").gameObject;
					m_checkArray[i].SetActive(false);

					// The page-2 text fills slot 0 only when valid, shown with its check mark at
					// the larger 450 font.
					if (i == 0 && ReferralScene.IsValidPlayerID(autoInput))
					{
						m_meshArray[i].text = autoInput;
						m_checkArray[i].SetActive(true);
						m_meshArray[i].fontSize = 450f;
					}
				}
			}

		}

		/// <summary>
		/// Same mirroring as the outer scene, with a 6-character limit for the selected slot. On
		/// close an empty slot gets the placeholder back at font 40; non-empty text drops to 70 and
		/// its check mark follows IsValidPlayerID.
		/// </summary>
		protected override void _UpdateScene(float dt)
		{
			if (m_keyBoard != null)
			{
				TextMeshPro mesh = null;
				if (m_meshArray != null)
				{
					mesh = m_meshArray[m_meshIndex];
				}

				if (mesh != null)
				{
					if (m_keyBoard.text.Length > 6)
						m_keyBoard.text = m_keyBoard.text.Substring(0, 6).Replace('\n', ' ');
					mesh.text = m_keyBoard.text;
				}

				if (!m_keyBoard.active)
				{
					m_keyBoard = null;

					if (string.IsNullOrEmpty(mesh.text))
					{
						mesh.text = DEFAULT_INPUT;
						mesh.fontSize = 40f;
					}
					else
					{
						mesh.fontSize = 70f;

						UtilityLib.SafeSetActive(m_checkArray[m_meshIndex], ReferralScene.IsValidPlayerID(mesh.text));
					}
				}
			}
		}

		protected override bool _HasInitializeScene()
		{
			if (m_rootObj == null)
				return false;

			return true;
		}
		
		/// <summary>
		/// The popup belongs to the outer prefab, so it is hidden, not destroyed, before leaving.
		/// </summary>
		public override void OnDeviceBackButtonPress()
		{
			if (SceneManager.Instance != null)
			{
				m_rootObj.SetActive(false);
				SceneManager.Instance.ExitCurrentScene();
			}
		}

		/// <summary>
		/// Records which slot the keyboard will fill before opening it, the order _UpdateScene
		/// relies on.
		/// </summary>
		private void _OnInputButtonPress(int index)
		{
			GameParam.WillReset = false;
			m_meshIndex = index;
			m_keyBoard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.NamePhonePad, false, false, false, true);
		}

		/// <summary>
		/// Builds one email listing every slot whose text is 5 or 6 characters, the lengths
		/// GetLengthFiveIdentifier produces. Such a slot failing IsValidPlayerID stops with an
		/// error naming it; if no slot qualifies, nothing opens.
		/// </summary>
		private void _SendEmail()
		{
			string escapedEmail = _EscapeStringURL("promo@studio.example");
			string escapedSubject = _EscapeStringURL("Referral Code Request");
			string escapedBody = "My Player ID: <" + DataManager.Instance.GetPlayerID() + ">";
			bool hadCorrectInput = false;
			if (m_meshArray != null)
			{
				for (int i = 0; i < 5; i++)
				{
					if (m_meshArray[i] != null)
					{
						if (m_meshArray[i].text.Length == 5 || m_meshArray[i].text.Length == 6)
						{
							if (!ReferralScene.IsValidPlayerID(m_meshArray[i].text))
							{
								SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE, 
									Translator.Translate(Translator.WordType.ERROR), 
									Translator.Translate(Translator.WordType.EXTRA121).Replace("(pid)", m_meshArray[i].text));
								return;
							}
							escapedBody += "\nMy Friend's Player ID: <" + m_meshArray[i].text + ">";
							hadCorrectInput = true;
						}
					}
				}
			}

			if (!hadCorrectInput)
				return;

			escapedBody += "\n\nPlease do not alter the contents of this email.";
			string newURLLink = "mailto:" + escapedEmail + "?subject=";
			newURLLink += escapedSubject + "&body=" + _EscapeStringURL(escapedBody);
			Application.OpenURL(newURLLink);
		}

		/// <summary>
		/// Own copy of the outer helper, which is an instance method of ReferralScene and so not
		/// callable here without an instance.
		/// </summary>
		private string _EscapeStringURL(string s)
		{
			if (string.IsNullOrEmpty(s))
			{
				return string.Empty;
			}
			return WWW.EscapeURL(s).Replace("+", "%20");
		}
	}
}
