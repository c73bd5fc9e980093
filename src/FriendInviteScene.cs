/*
 * Builds a full-screen friend-invite screen. It loads a prefab, hides the game scene root, wires
 * the back, info and popup buttons, and shows an info popup unless a stored preference says to
 * skip it. Everything after that runs through the FB callback registered on FacebookManager: a
 * login leads to fetching invitable friends. A friend-list result drops names already stored as
 * invited, then builds a recycling scroll list. A completed invite stores the names, advances a
 * milestone progress bar and grants gems. A pool of at most 15 panels is rebound each frame to the
 * friend indices around the scroll position, and selection state sits in static fields shared with
 * the nested panel class.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using PRIRORA.Security;
using PRIRORA.Animation;
using TMPro;
using PRIRORA.UI;

/// <summary>
/// Overrides the Scene hooks for setup, per-frame update, unpause and disposal; GameParam.WillReset
/// is cleared on setup and set again on disposal.
/// </summary>
public class FriendInviteScene : Scene {

	/// <summary>
	/// Used only in PanelUIObj.SetDetails, as the uniform scale given to each friend picture.
	/// </summary>
	private const float UPDATE_TIME = 1.5f;
	/// <summary>
	/// Upper bound on the count passed to _UpdateBar after a completed send.
	/// </summary>
	private const int MAX_INVITES = 300;
	/// <summary>
	/// Negative x scale of a full bar: the fill gets clamp(percentage) times this, so 0.6 gives
	/// -372.6.
	/// </summary>
	private const float MAX_FILL_SCALE = -621f;
	/// <summary>
	/// PlayerPrefs key whose value 1 means the info popup is skipped on entry.
	/// </summary>
	private const string WILL_HIDE_POPUP_KEY = "fbFriendInvitePopupShow";

	protected override void _InitializeScene (params object[] param) {
		GameParam.WillReset = false;
		// The static fields outlive the scene instance, so they are cleared here; _InitializeList
		// only wires the invite button when m_inviteButton is null, and this reset lets the new
		// prefab's button get wired.
		m_selectionList = null;
		m_selected = null;
		m_inviteButton = null;
		m_inviteRend = null;
		m_inviteText = null;
		m_rootObj = Resources.Load<GameObject>("Prefabs/Friend Invite Root");
		m_whitePopup = Resources.Load<SVGImporter.SVGAsset>("Source/UI/Redeem Code/Friend ID Code/popup_white");
		m_yellowPopup = Resources.Load<SVGImporter.SVGAsset>("Source/UI/Redeem Code/Friend ID Code/popup_yellow");
		// With no prefab, m_rootObj stays null and _HasInitializeScene reports false.
		if (m_rootObj == null) {
			return;
		}

		// Replaces the loaded prefab reference with the live instance that all later lookups use.
		m_rootObj = Instantiate (m_rootObj) as GameObject;
		m_rootObj.transform.parent = Root.transform;
		m_rootObj.transform.localScale = Main.Instance.AspectScale;

		// Hidden while this screen is up; OnDeviceBackButtonPress re-activates it before exiting.
		GameScene.Instance.Root.SetActive (false);

		Transform bgTrans = m_rootObj.transform.FindChild ("bg");
		m_listRoot = m_rootObj.transform.FindChild ("MIDDLE_CENTER/0");
		Transform popupRoot = m_rootObj.transform.FindChild ("MIDDLE_CENTER/1");
		m_barTrans = m_rootObj.transform.FindChild ("MIDDLE_CENTER/bar");
		Transform backButton = m_rootObj.transform.FindChild ("UPPER_LEFT/back button");
		Transform lowerLeftRoot = m_rootObj.transform.FindChild ("LOWER_LEFT");
		Transform fillPopupRoot = m_rootObj.transform.FindChild ("MIDDLE_CENTER/2");
		Transform infoButton = m_rootObj.transform.FindChild ("UPPER_CENTER/1/info button");

		if (infoButton != null) {
			UILib.AddDefaultButton (infoButton, _OnInfoButtonPress);
		}

		UtilityLib.ChangeText (m_rootObj.transform.FindChild ("UPPER_CENTER/1/text"), Translator.Translate (Translator.WordType.EXTRA272));
		UtilityLib.ChangeText (m_rootObj.transform.FindChild ("MIDDLE_CENTER/loading/text"), Translator.Translate (Translator.WordType.LOADING));

		if (backButton != null) {
			UIButton button = UILib.AddDefaultButton (backButton,OnDeviceBackButtonPress);
			button.SetAnimation (UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource (SVGAssetID.BackButtonPress));
		}

		// Result popup shown by _OnGiveRewards after a send; its OK button goes to
		// _OnClosePopupPress.
		if (fillPopupRoot != null) {
			m_popupObj = fillPopupRoot.gameObject;
			Transform button = fillPopupRoot.transform.FindChild ("ok button");
			Transform text = button.GetChild (0);
			MeshRenderer tMesh = text.GetComponent<MeshRenderer> ();
			UIButton uiButton = UILib.AddDefaultButton (button, _OnClosePopupPress);
			uiButton.SetAnimation (UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource (SVGAssetID.BlueLongButtonPress));
			// While pressed, the label moves down and is hidden; releasing restores it. The other
			// long buttons repeat this pattern.
			uiButton.HoverOffDeleg = delegate {
				text.localPosition =  Vector3.up*13.8f;
				tMesh.enabled = true;
			};
			uiButton.HoverOverDeleg = delegate {
				text.localPosition =  Vector3.up*5.9f;
				tMesh.enabled = false;
			};
			UtilityLib.ChangeAllText (text, Translator.Translate (Translator.WordType.OK));

			m_starRoot = fillPopupRoot.FindChild ("star root").gameObject;
			m_popupText = fillPopupRoot.FindChild ("text").GetComponent<TextMeshPro> ();
			UtilityLib.ChangeText (fillPopupRoot.FindChild ("reward"), Translator.Translate (Translator.WordType.EXTRA231) + ":");
			UtilityLib.ChangeText (fillPopupRoot.FindChild ("label"), Translator.Translate (Translator.WordType.EXTRA229));
			m_rewardObj = fillPopupRoot.FindChild ("reward").gameObject;

			m_popupObj.SetActive (false);
		}

		if (lowerLeftRoot != null) {
			m_lowerLeftObj = lowerLeftRoot.gameObject;

			Transform gemCountTrans = lowerLeftRoot.FindChild ("gem/text");
			if (gemCountTrans != null) {
				m_gemTextMesh = gemCountTrans.GetComponent<TextMesh> ();
				AnimationLib.AddSparkleAnimations (gemCountTrans.parent.FindChild ("sparkle root").gameObject, 1f, 3f);
			}

			// Passing true writes the gem text directly instead of running the count animation.
			_UpdateCounts (true);

			// The gem counter stays hidden until an animated bar update shows it.
			m_lowerLeftObj.SetActive (false);
		}

		Transform topClipTrans = m_listRoot.FindChild ("top clip");
		if (topClipTrans != null) {
		    MeshRenderer renderer = topClipTrans.GetComponent<MeshRenderer>();
			renderer.sortingLayerName = "Default";
			renderer.sortingOrder = 450;
			topClipTrans.gameObject.SetActive (true);
		}

		Transform botClipTrans = m_listRoot.FindChild ("bottom clip");
		if (botClipTrans != null) {
		    MeshRenderer renderer = botClipTrans.GetComponent<MeshRenderer>();
			renderer.sortingLayerName = "Default";
			renderer.sortingOrder = 450;
			botClipTrans.gameObject.SetActive (true);
		}

		// List and bar stay hidden until the friend list has loaded in _InitializeList.
		UtilityLib.SafeSetActive (m_listRoot, false);
		UtilityLib.SafeSetActive (m_barTrans, false);

		// Login state is read once here and picks which popup variant, or which direct action,
		// follows.
		bool loggedIn = FB.IsInitialized && FB.IsLoggedIn;

		// Every FB result (login, friend list, invite send) arrives at _FBCallback.
		FacebookManager.Instance.SetFBDelegate(_FBCallback);

		bool willHidePopup = false;
		// If reading the preference throws, the exception is logged and the popup is shown as if
		// no preference were stored.
		try {
			if (PlayerPrefs.HasKey(WILL_HIDE_POPUP_KEY)) {
				willHidePopup = PlayerPrefs.GetInt(WILL_HIDE_POPUP_KEY) == 1;
			}
		} catch (Exception e) {
			Debug.Log(e);
		}

		m_infoObj = popupRoot.gameObject;
		Transform popupBG = popupRoot.FindChild("bg");
		Transform okButton = popupRoot.FindChild("ok button");
		Transform fbButton = popupRoot.FindChild("fb button");
		Transform checkMarkRoot = popupRoot.FindChild("checkBoxRoot");
		Transform textTrans = popupRoot.FindChild("text");
		Transform checkBoxTrans = checkMarkRoot.FindChild("checkBox");
		Transform checkTrans = checkMarkRoot.FindChild("checkMark");

		// Stretches the popup background to the full screen in world scale.
		UtilityLib.SetLossyScale(popupBG, new Vector3(Screen.width, Screen.height, 1f));
		checkTrans.gameObject.SetActive(willHidePopup);

		// The checkbox only toggles the check mark; its state is saved only when the OK or FB
		// button is pressed.
		UILib.AddDefaultButton(checkBoxTrans,delegate {
			if (checkTrans != null) {
				if (checkTrans.gameObject.activeSelf) {
					checkTrans.gameObject.SetActive(false);
				}
				else {
				    checkTrans.gameObject.SetActive(true);
				}
			}
		}).SetAnimation(UIButton.HoverAnimTypes.NONE);
		UtilityLib.ChangeText(checkMarkRoot.FindChild("checkBoxText"), Translator.Translate(Translator.WordType.MENU10));

		// The second half of the message is appended below according to login state, inside
		// TextMeshPro bold and color tags.
		string popupMessage = Translator.Translate(Translator.WordType.EXTRA225) + "\n\n<b><#378678>";
		Transform okText = okButton.GetChild(0);
		MeshRenderer okMesh = okText.GetComponent<MeshRenderer>();
		// OK path, offered when already logged in: hides the popup and shows the list.
		UIButton okUIButton = UILib.AddDefaultButton(okButton,delegate {
			if (checkTrans.gameObject.activeSelf) {
				PlayerPrefs.SetInt(WILL_HIDE_POPUP_KEY, 1);
				PlayerPrefs.Save();
			}
			popupRoot.gameObject.SetActive(false);
			// m_barObj is set only in _InitializeList, so this restores the bar only once the list
			// has been built.
			UtilityLib.SafeSetActive(m_barObj, true);
			UtilityLib.SafeSetActive(m_listRoot, true);

			// m_selected is created in _InitializeList, so non-null means the list already exists
			// and only needs re-showing, for example after the info button.
			if (m_selected == null) {
				if (FacebookManager.Instance.InvitableFriendCount == 0) {
					FacebookManager.Instance.CallFBGetInvitableFriends();
				}
				else {
				    // Calling the callback directly with SUCCESS reuses the friends
				    // FacebookManager already holds instead of fetching them again.
				    _FBCallback(FBCallbackType.INVITABLE_FRIENDS, FBCallbackState.SUCCESS, string.Empty);
				}
			}
		});
		okUIButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource (SVGAssetID.BlueLongButtonPress));
		okUIButton.HoverOffDeleg = delegate {
			okText.transform.localPosition = Vector3.up * 13.8f;
			okMesh.enabled = true;
		};
		okUIButton.HoverOverDeleg = delegate {
			okText.transform.localPosition = Vector3.up * 5.9f;
			okMesh.enabled = false;
		};
		UtilityLib.ChangeAllText(okText, Translator.Translate(Translator.WordType.OK));

		Transform fbText = fbButton.GetChild(0);
		MeshRenderer fbMesh = fbText.GetComponent<MeshRenderer>();
		// FB path, offered when logged out: requests login with these permissions, and the result
		// returns to _FBCallback as LOGIN.
		UIButton uiBtn = UILib.AddDefaultButton(fbButton,delegate {
			if (checkTrans.gameObject.activeSelf) {
				PlayerPrefs.SetInt(WILL_HIDE_POPUP_KEY, 1);
				PlayerPrefs.Save();
			}
			popupRoot.gameObject.SetActive(false);
			FacebookManager.Instance.CallFBLogin("publish_actions, user_friends, email, public_profile",false);
		});
		uiBtn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource (SVGAssetID.FBLongButtonPress));
		uiBtn.HoverOffDeleg = delegate {
			fbText.transform.localPosition = new Vector3(27.3f, 7f, 0f);
			fbMesh.enabled = true;
		};
		uiBtn.HoverOverDeleg = delegate {
			fbText.transform.localPosition = new Vector3(27.3f, 0f, 0f);
			fbMesh.enabled = false;
		};
		UtilityLib.ChangeAllText(fbText, Translator.Translate(Translator.WordType.ETC8));
		// Hidden by default and shown only in the logged-out popup case.
		fbButton.gameObject.SetActive(false);

		// Four outcomes: popup with OK when logged in, popup with FB login when logged out,
		// immediate login when skipping while logged out, and fetch-or-reuse of friends when
		// skipping while logged in.
		if (!willHidePopup)
		{
			if (loggedIn) {
				popupMessage += Translator.Translate(Translator.WordType.EXTRA227) + "</color></b>";
			}
			else {
				fbButton.gameObject.SetActive(true);
				okButton.gameObject.SetActive(false);
				popupMessage += Translator.Translate(Translator.WordType.EXTRA226) + "</color></b>";
			}			
		} 
		else 
		{
			UtilityLib.SafeSetActive (popupRoot, false);

			if (!loggedIn) {
				FacebookManager.Instance.CallFBLogin("publish_actions, user_friends, email, public_profile", false);
			}
			else if (FacebookManager.Instance.InvitableFriendCount == 0) {
				FacebookManager.Instance.CallFBGetInvitableFriends();
			}
			else {
				_FBCallback(FBCallbackType.INVITABLE_FRIENDS, FBCallbackState.SUCCESS, string.Empty);
			}
		}
		UtilityLib.ChangeText(textTrans, popupMessage);

		UILib.AutoPositionOnScreen(m_rootObj);
		UtilityLib.SetLossyScale (bgTrans, new Vector3 (Screen.width, Screen.height, 1f));

		// Fades in from black only when no other transition is already recorded.
		if (TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE) {
			TransitionAnimationManager.StartTransition (TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
		}
	}

	/// <summary>
	/// Runs from the INVITABLE_FRIENDS callback, and again each time that callback repeats. The
	/// first run creates the panel pool and scroller, and later runs reposition the existing
	/// panels. m_invitedCount becomes the stored FB invite count plus the friend-code count, so
	/// milestones count both.
	/// </summary>
	private void _InitializeList(Transform listRoot) {
		UtilityLib.SafeSetActive (m_listRoot, true);
		UtilityLib.SafeSetActive (m_barTrans, true);

		m_invitedCount = DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.FB_INVITE_COUNT);
		string friendList = DatabaseManager.Instance.GetStringValue (DatabaseManager.StringID.FRIEND_CODES);
		// Integer division: each 8 characters count as one code, so 24 characters give 3 and any
		// remainder is dropped.
		m_friendCodeCount = friendList.Length / 8;
		m_invitedCount += m_friendCodeCount;

		// Set Up Progress Bar
		if (m_barTrans != null) {
			m_barObj = m_barTrans.gameObject;
			m_rewardMesh = m_barTrans.FindChild("text").GetComponent<TextMeshPro>();
			// Three milestone markers, children named "0", "1" and "2" under the bar, each with a
			// "check" child.
			m_barObjects = new SVGImporter.SVGRenderer[3];
			m_barCheckObjects = new GameObject[3];
			for (int i = 0; i < 3; i++) {
				m_barObjects[i] = m_barTrans.FindChild(i.ToString()).GetComponent<SVGImporter.SVGRenderer>();
				m_barCheckObjects[i] = m_barObjects[i].transform.FindChild("check").gameObject;
			}
			m_barFillTrans = m_barTrans.FindChild("fill");
			// A zero count redraws the bar without crossing any threshold, so no reward is given.
			_UpdateBar(0);
		}

		// A fresh list on each build, so earlier selections are dropped.
		m_selected = new List<FBFriend>();
		
		Transform inviteButton = m_listRoot.FindChild ("invite button");
		if (inviteButton != null) {
			Transform text = inviteButton.GetChild(0);
			if (m_inviteText == null) {
				m_inviteText = text.GetComponent<TextMeshPro> ();
			}
			if (m_inviteRend == null) {
				m_inviteRend = inviteButton.GetComponent<SVGImporter.SVGRenderer>();
			}
			if (m_inviteButton == null) {
				MeshRenderer meshRend = text.GetComponent<MeshRenderer>();
				m_inviteButton = UILib.AddDefaultButton(inviteButton, _OnInviteButtonPress);
				m_inviteButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource (SVGAssetID.BlueLongButtonPress));
				m_inviteButton.HoverOffDeleg = delegate {
					text.localPosition = Vector3.up * 13.8f;
					meshRend.enabled = true;
				};
				m_inviteButton.HoverOverDeleg = delegate {
					text.localPosition = Vector3.up * 5.9f;
					meshRend.enabled = false;
				};
			}
			// Disabled and greyed until a panel is selected; PanelUIObj._OnPressPanel re-enables
			// it.
			m_inviteButton.IsEnabled = false;
			m_inviteRend.color = new Color(.5f,.5f,.5f);
			m_inviteText.color = new Color(.5f,.5f,.5f);
			UtilityLib.ChangeAllText(text, Translator.Translate(Translator.WordType.EXTRA228));
		}

		Transform at = m_listRoot.FindChild("scroller");

		if (listRoot != null) {
			m_fbFriendNum = FacebookManager.Instance.InvitableFriendCount;
			// The pool size is min(15, friend count): 8 friends give 8 panels, and 40 keep 15.
			if (m_fbFriendNum < 15) {
				PANELS_TO_CREATE = m_fbFriendNum;
			}

			List<FBFriend> list = FacebookManager.Instance.InvitableFriendList(0, PANELS_TO_CREATE);
			// Selection flags are indexed by friend index across the whole list, not by panel, so
			// a choice survives when a panel is rebound.
			m_selectionList = new bool[m_fbFriendNum];
			for (int i = 0; i < m_fbFriendNum; i++) {
				m_selectionList[i] = false;
			}

			Transform listTrans = listRoot.FindChild("Scroll Root");
			m_scrollRoot = listTrans;
			if (listTrans != null) {
				// A null m_transList means this is the first build in this scene instance.
				bool isNull = m_transList == null;
				Transform firstPanelTrans = null;
				if (isNull) {
					m_transList = new Transform[PANELS_TO_CREATE];
					m_panelUIObjs = new PanelUIObj[PANELS_TO_CREATE];
					// The prefab's "panel" child serves as panel 0 and as the template for the
					// clones.
					firstPanelTrans = listTrans.FindChild("panel");
					if (PANELS_TO_CREATE > 0) {
						m_transList[0] = firstPanelTrans;
						m_panelUIObjs[0] = new PanelUIObj(firstPanelTrans);
					}
				}
				else {
					if (m_panelUIObjs.Length > 0) {
						m_panelUIObjs[0].SetPosition(m_scroller.GetPanelPosition(0));
					}
				}

				if (m_panelUIObjs.Length > 0) {
					m_panelUIObjs[0].SetDetails(list[0],0);
				}
				for (int i = 1;i < PANELS_TO_CREATE;i++) {

					if (i == 0) {
						continue;
					}
					if (isNull) {
						// Clones share the template's parent and scale so they sit in the same
						// scroll root.
						m_transList[i] = (Instantiate(firstPanelTrans.gameObject) as GameObject).transform;
						m_transList[i].parent = m_transList[0].parent;
						m_transList[i].localScale = m_transList[0].localScale;
						m_panelUIObjs[i] = new PanelUIObj(m_transList[i]);
					}
					else {
						m_panelUIObjs[i].SetPosition(m_scroller.GetPanelPosition(i));
					}
					m_panelUIObjs[i].SetDetails(list[i],i);
				}

				if (isNull) {
					// The scroller spans all m_fbFriendNum items, and its callback clears
					// m_isUpdated so _UpdateList re-evaluates the window.
					m_scroller = new UIScroller(listTrans,m_transList,UIScroller.ScrollTypes.TOP_TO_BOTTOM,m_fbFriendNum, delegate {
						m_isUpdated = false;
					});
					m_scroller.ItemSpacing = 115f;

					// Without ads, the scroll button's first child is moved up by 68.
					if (!GameParam.IsAdsOn) {
						Vector3 pos = at.GetChild(0).localPosition;
						pos.y += 68f;
						at.GetChild(0).localPosition = pos;
					}
					m_scrollButton = new UIScrollerButton(at, 0f, -435.2f * Main.Instance.AspectScale.y, m_scroller);
				}
				else {
					m_isUpdated = false;
				}

				// With no friends, both the scroll root and the scroll button are hidden.
				if (PANELS_TO_CREATE < 1) {
					listTrans.gameObject.SetActive(false);
					at.gameObject.SetActive(false);
				}

				// Starts the list at the top.
				m_scroller.PositionPercentage = 0f;
			}
		}
	}

	/// <summary>
	/// After an FB error, the error child scene has already been opened; once the scene resumes, it
	/// exits as if back were pressed.
	/// </summary>
	protected override void _UnpauseScene () {
		if (m_isError) {
			OnDeviceBackButtonPress();
		}
	}

	protected override bool _HasInitializeScene () {
		if (UtilityLib.CheckIfOneIsNull(m_rootObj)) {
			return false;	
		}
		return true;
	}

	/// <summary>
	/// Rebinding is allowed with no touch or a stationary touch; during a moving touch m_isUpdated
	/// stays set unless the scroller callback clears it.
	/// </summary>
	protected override void _UpdateScene(float dt) {
		if (TapHandler.TouchCount > 0) {
			if (TapHandler.GetTouch(0).phase == TouchPhase.Stationary) {
				m_isUpdated = false;
			}
		}
		else {
			m_isUpdated = false;
		}
		if (m_scroller != null) {
			m_scroller.Update(dt);
		}
		if (m_scrollButton != null) {
			m_scrollButton.Update(dt);
		}

		_UpdateList();
	}

	/// <summary>
	/// Ignored while m_winAnimation is set. Otherwise it fades to black, re-activates the game root
	/// and exits the scene.
	/// </summary>
	public override void OnDeviceBackButtonPress () {
		if (m_winAnimation != null) {
			return;
		}
		UIManager.IsActive = false;
		GameParam.WillCloseMenu = false;
		TransitionAnimationManager.StartTransition (TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, delegate {
			GameScene.Instance.Root.SetActive(true);
			if (SceneManager.Instance != null) {
				SceneManager.Instance.ExitCurrentScene();
			}
		});
	}

	protected override void _DisposeScene () {
		GameParam.WillReset = true;
	}

	/// <summary>
	/// Rebinds pooled panels to a window of friend indices around the scroll position. Example with
	/// 40 friends, 15 panels and position 0.5: the middle index is round(0.5*36+2)=20, so start=20
	/// and end=21. The 13 loop passes grow end on even passes (7 times, to 28) and shrink start on
	/// odd passes (6 times, to 14), giving 14..28, which is 15 indices. Near an edge the blocked
	/// side gives its step to the other.
	/// </summary>
	private void _UpdateList() {
		if (m_isUpdated || m_scroller == null) {
			return;
		}
		if (m_scrollRoot != null) {
			if (!m_scrollRoot.gameObject.activeInHierarchy){
				return;
			}
		}
		int middleIndex = _GetMiddleIndex(m_scroller.PositionPercentage);
		
		// Nothing is rebound while the middle index is unchanged.
		if (middleIndex == m_lastUpdateIndex) {
			return;
		}
		
		int start = middleIndex;
		int end = Math.Min(middleIndex + 1, m_fbFriendNum - 1);
		
		for (int i = 0;i < PANELS_TO_CREATE - 2;i++) {
			if (i % 2 == 0) {
				if (end < m_fbFriendNum - 2) {
					end++;
				}
				else if (start > 0) {
					start--;
				}
			}
			else {
				if (start > 0) {
					start--;
				}
				else if (end < m_fbFriendNum - 2) {
					end++;
				}
			}
		}
		
		List<FBFriend> list = FacebookManager.Instance.InvitableFriendList(start, end);
		
		// Working copy of the pool: panels are removed as they are claimed so none is used twice.
		List<PanelUIObj> uiList = new List<PanelUIObj>();
		for (int j = 0;j < m_panelUIObjs.Length;j++) {
			uiList.Add (m_panelUIObjs[j]);
		}
		
		for (int i = start; i <= end;i++) {
			PanelUIObj ui = null;
			bool isFound = false;
			// For each index, a panel already showing it is kept. Otherwise the last panel seen
			// whose index is outside the window is rebound; an unbound panel's -1 index always
			// counts as outside.
			foreach (PanelUIObj uiObj in uiList) {
				if (uiObj.FBfriendIndex == i) {
					ui = uiObj;
					isFound = true;
					break;
				}
				else if (uiObj.FBfriendIndex < start || uiObj.FBfriendIndex > end) {
					ui = uiObj;
				}
			}
			if (!isFound && list != null && list.Count > 0) { 
				// The fetched list is offset by start, so friend i is at i - start.
				FBFriend friend = list[i - start];
				ui.SetDetails(friend,i);
				ui.SetPosition(m_scroller.GetPanelPosition(i));
			}
			uiList.Remove(ui);
		}
		
		m_lastUpdateIndex = middleIndex;
		m_isUpdated = true;
	}

	/// <summary>
	/// Maps scroll position 0..1 onto indices 2..n-2: with 40 friends, 0 gives 2 and 1 gives 38.
	/// </summary>
	private int _GetMiddleIndex(float posPerc) {
		return Mathf.RoundToInt (posPerc * (m_fbFriendNum - 4) + 2);
	}

	/// <summary>
	/// Adds countToAdd to the invite total and sums the gems for every threshold crossed: 1 gives
	/// 5, 5 gives 10, 10 gives 50, 250 gives 250 and 500 gives 500. Below 10 the bar shows markers
	/// 1/5/10 and fills count/10; from 10 on, markers are relabelled 50/250/500 and it fills
	/// count/500. nextPos starts at 500 and becomes the distance to the next unmet marker. Example:
	/// 3 plus 3 makes 6, earning 10 gems, filling 0.6 and leaving nextPos 4.
	/// </summary>
	private void _UpdateBar(int countToAdd, bool willAnimate = false) {
		if (m_barFillTrans == null || m_barObjects == null) {
			return;
		}
		float percentage = 0f;
		int nextPos = 500;
		int winnings = 0;
		m_invitedCount += countToAdd;
		for (int i = 0;i < 3;i++) {
			m_barCheckObjects[i].SetActive(false);
		}
		int pervInvitedCount = m_invitedCount - countToAdd;
		// Comparing the counts before and after means each reward is given only in the call that
		// crosses it.
		if (pervInvitedCount < 1 && m_invitedCount >= 1) {
			winnings += 5;
		}
		if (pervInvitedCount < 5 && m_invitedCount >= 5) {
			winnings += 10;
		}
		// Crossing 10 empties the fill so the animation runs from zero on the second-stage scale.
		if (pervInvitedCount < 10 && m_invitedCount >= 10) {
			Vector3 scale = m_barFillTrans.localScale;
			scale.x = 0f;
			m_barFillTrans.localScale = scale;
			winnings += 50;
		}
		if (pervInvitedCount < 250 && m_invitedCount >= 250) {
			winnings += 250;
		}
		if (pervInvitedCount < 500 && m_invitedCount >= 500) {
			winnings += 500;
		}
		if (m_invitedCount < 10) {
			percentage = m_invitedCount / 10f;
			if (m_invitedCount < 1) {
				m_barObjects[0].vectorGraphics = m_whitePopup;
				nextPos = 1 - m_invitedCount;
			}
			else {
				m_barObjects[0].vectorGraphics = m_yellowPopup;
				m_barCheckObjects[0].SetActive(true);
			}
			if (m_invitedCount < 5) {
				m_barObjects[1].vectorGraphics = m_whitePopup;
				if (5 - m_invitedCount < nextPos) {
					nextPos = 5 - m_invitedCount;
				}
			}
			else {
				m_barObjects[1].vectorGraphics = m_yellowPopup;
				m_barCheckObjects[1].SetActive(true);
			}
			if (m_invitedCount < 10 && 10 - m_invitedCount < nextPos) {
				nextPos = 10 - m_invitedCount;
			}
		}
		else {
			percentage = m_invitedCount / 500f;
			// In the second stage, marker 0 is fixed at this position and always shown as reached.
			m_barObjects[0].transform.localPosition = new Vector3(-310f,42.9f,0f);
			m_barObjects[0].vectorGraphics = m_yellowPopup;
			m_barCheckObjects[0].SetActive(true);
			m_barObjects[1].vectorGraphics = m_whitePopup;
			m_barCheckObjects[1].SetActive(false);
			if (m_invitedCount < 250) {
				m_barObjects[1].vectorGraphics = m_whitePopup;
				if (250 - m_invitedCount < nextPos) {
					nextPos = 250 - m_invitedCount;
				}
			}
			else {
				m_barObjects[1].vectorGraphics = m_yellowPopup;
				m_barCheckObjects[1].SetActive(true);
			}
			if (m_invitedCount < 500) {
				m_barObjects[2].vectorGraphics = m_whitePopup;
				if (500 - m_invitedCount < nextPos) {
					nextPos = 500 - m_invitedCount;
				}
			}
			else {
				m_barObjects[2].vectorGraphics = m_yellowPopup;
				m_barCheckObjects[2].SetActive(true);
			}

			UtilityLib.ChangeText(m_barObjects[0].transform.FindChild("text"), "50");
			UtilityLib.ChangeText(m_barObjects[1].transform.FindChild("text"), "250");
			UtilityLib.ChangeText(m_barObjects[2].transform.FindChild("text"), "500");

		}
		// Below 500, every "5" character in the REFERRAL14 text is replaced with nextPos. At 500
		// or more, EXTRA265 is shown with "(action)" filled in.
		if (m_invitedCount < 500) {
			UtilityLib.ChangeText(m_rewardMesh, Translator.Translate(Translator.WordType.REFERRAL14).Replace("5",nextPos.ToString()));
		}
		else {
			UtilityLib.ChangeText(m_rewardMesh, Translator.Translate(Translator.WordType.EXTRA265).Replace("(action)",Translator.Translate(Translator.WordType.EXTRA272)));
		}

		Vector3 localScale = m_barFillTrans.localScale;
		localScale.x = Mathf.Clamp(percentage,0f,1f) * MAX_FILL_SCALE;
		// Without animation, the fill is set at once. With animation, the gem counter is shown,
		// the fill lerps over 1 second, and the rewards are given right away.
		if (!willAnimate) {
			m_barFillTrans.localScale = localScale;
		}
		else {
			m_lowerLeftObj.SetActive(true);
			m_winAnimation = AnimationLib.LerpLocalScaleGameObject(m_barFillTrans.gameObject,localScale,1f);
			m_winAnimation.onEnd = delegate {
			};
			_OnGiveRewards(winnings,countToAdd);
		}
	}

	/// <summary>
	/// Hides the list, adds the gems, animates the counter and opens the result popup with the
	/// invite count. The gem line appears only when winnings is above zero. The star root scales up
	/// to one over 0.5 seconds.
	/// </summary>
	private void _OnGiveRewards(int winnings, int invitedNum) {
		m_listRoot.gameObject.SetActive(false);
		DataManager.Instance.IncreaseGems (winnings);
		_UpdateCounts (false);

		m_winAnimation = null;
		m_popupObj.SetActive(true);
		string popupMessage = Translator.Translate(Translator.WordType.EXTRA230).Replace("(number)",invitedNum.ToString());
		m_rewardObj.SetActive (winnings > 0);
		if (winnings > 0) {
			popupMessage += "\n\n\n...";
			UtilityLib.ChangeText(m_rewardObj.transform.FindChild("gem count"),winnings.ToString());
		}
		UtilityLib.ChangeText(m_popupText, popupMessage);
		AnimationLib.LerpLocalScaleGameObject (m_starRoot, Vector3.one, .5f);

		// Only the FB invite count is saved back. The friend-code share added at list setup is
		// taken out of m_invitedCount first.
		DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.FB_INVITE_COUNT, m_invitedCount - m_friendCodeCount);
	}

	/// <summary>
	/// Ignored while the result popup is open or an animation is running. It hides the list and bar
	/// and shows the info popup, whose OK button restores them.
	/// </summary>
	private void _OnInfoButtonPress() {
		if (m_popupObj.activeSelf || m_winAnimation != null) {
			return;
		}
		UtilityLib.SafeSetActive(m_barObj, false);
		UtilityLib.SafeSetActive(m_infoObj, true);
		UtilityLib.SafeSetActive(m_listRoot, false);
	}

	/// <summary>
	/// Exits the current scene and then asks SceneManager for a new FriendInviteScene child, so the
	/// screen is rebuilt from the stored counts.
	/// </summary>
	private void _OnClosePopupPress() {
		if (SceneManager.Instance != null) {
			SceneManager.Instance.ExitCurrentScene();

			SceneManager.Instance.SetCurrentSceneChild<FriendInviteScene>();
		}
	}

	/// <summary>
	/// Sends one invite request for all selected friends with a fixed title and message; the
	/// outcome returns as SEND_INVITE.
	/// </summary>
	private void _OnInviteButtonPress() {
		if (m_selected == null) {
			return;
		}
		if (FacebookManager.Instance != null) {
			FacebookManager.Instance.CallFBSendInvite(m_selected,"Play Notice Me Senpai!","Start your cafe love story! Collect and interact with your favorite Senpai.");
		}
	}

	/// <summary>
	/// Any non-success result hides the list, opens a generic error child scene and sets m_isError,
	/// so _UnpauseScene leaves afterwards.
	/// </summary>
	private void _FBCallback(FBCallbackType type, FBCallbackState state, string message) {
		Debug.Log(state + ": " + message);
		if (state != FBCallbackState.SUCCESS) {
			UtilityLib.SafeSetActive (m_listRoot, false);
			SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE, Translator.Translate (Translator.WordType.ERROR), Translator.Translate (Translator.WordType.EXTRA10));
			m_isError = true;
			return;
		}
		switch (type) {
		case FBCallbackType.LOGIN:
		    if (FacebookManager.Instance.InvitableFriendCount == 0) {
		        FacebookManager.Instance.CallFBGetInvitableFriends();
		    }
		    else {
		        _FBCallback(FBCallbackType.INVITABLE_FRIENDS, FBCallbackState.SUCCESS, string.Empty);
		    }
			break;
		// FB_INVITES holds comma-terminated names, so "Ann,Bo," yields Ann and Bo, and text after
		// the last comma is ignored. At most 512 names are read. Matching friends are removed
		// before the list is built, and a parsing exception is logged while the list is still
		// built.
		case FBCallbackType.INVITABLE_FRIENDS:
				try {
					string curInvites = DatabaseManager.Instance.GetStringValue(DatabaseManager.StringID.FB_INVITES);
					curInvites = curInvites.Replace(",,", ",");
					if (!string.IsNullOrEmpty(curInvites)) {
						List<string> invitedList = new List<string>();
						for (int i = 0; i < 512; i++) {
							int readIndex = curInvites.IndexOf(",");
							if (readIndex < 0) {
								break;
							}
							string str = curInvites.Substring(0, readIndex);
							invitedList.Add(str);
							curInvites = curInvites.Substring(readIndex + 1);
						}
						FacebookManager.Instance.RemoveFromInvitableFriends(invitedList);
					}
				}				
				catch (Exception e) {
				    Debug.Log(e);
				}
			_InitializeList(m_listRoot);			
			break;
		case FBCallbackType.SEND_INVITE:
			// Any message containing "cancelled" counts as not sent, and nothing is stored or
			// counted.
			bool willAdd = !message.Contains("cancelled");
			if (willAdd) {
				// Names are stored only while the total is under 500. Commas are stripped from
				// each name so the stored list still splits cleanly.
				if (m_invitedCount < 500) {
					try {
						string curInvites = DatabaseManager.Instance.GetStringValue(DatabaseManager.StringID.FB_INVITES);
						foreach (FBFriend f in m_selected) {
							curInvites += (f.Name.Replace(",","") + ",");
						}
						curInvites = curInvites.Replace(",,", ",");
						DatabaseManager.Instance.SetStringValue(DatabaseManager.StringID.FB_INVITES, curInvites);
					}
					catch (Exception e) {
						Debug.Log(e);
					}
				}
				// The bar advances by the selection count clamped to 0..MAX_INVITES, with
				// animation and rewards.
				_UpdateBar(Mathf.Clamp(m_selected.Count,0,MAX_INVITES), true);
			}
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Reads the gem total clamped to 0..GameParam.MAX_GEMS. After the first call, a change runs a
	/// 1-second count animation from the old value. m_oldGems starts at -1, so the first call
	/// always writes the text.
	/// </summary>
	private void _UpdateCounts (bool isFirst = false) {
		if (m_gemTextMesh != null) {
			int curGems = Mathf.Clamp((SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems), 0, GameParam.MAX_GEMS);
			if (curGems != m_oldGems && !isFirst) {
				AnimationLib.CountAnimation (m_gemTextMesh, m_oldGems, curGems, 1f);
			}
			else if (curGems != m_oldGems) {
				m_gemTextMesh.text = curGems.ToString();
			}
			m_oldGems = curGems;
		}
	}

	/// <summary>
	/// One pooled list row. It is bound to a friend index by SetDetails, and reads and writes the
	/// static selection state shared with the scene.
	/// </summary>
	private class PanelUIObj {
		private TextMeshPro m_nameMesh;	
		private Transform m_trans;
		private GameObject m_checkObj;
		private SpriteRenderer m_rend;
		/// <summary>
		/// -1 until the first SetDetails, which makes the panel reusable by _UpdateList.
		/// </summary>
		private int m_fbIndex = -1;
		private FBFriend m_fbFriend;
		public PanelUIObj(Transform root) {
			if (root == null) {
				return;
			}
			m_trans = root;
			//Set Up Text
			Transform nameTrans = root.FindChild("nameTMP");
			if (nameTrans != null) {
				m_nameMesh = nameTrans.GetComponent<TextMeshPro>();
			}
			//Set Up Icon
			Transform spriteTrans = root.FindChild("sprite");
			if (spriteTrans != null) {
				m_rend = spriteTrans.GetComponent<SpriteRenderer>();			
			}
			//Set Up Check Mark
			Transform checkTrans = root.FindChild("check");
			if (checkTrans != null) {
				m_checkObj = checkTrans.gameObject;
			}
			
			Transform buttonTrans = root.FindChild("button");
			UIButton button = UILib.AddDefaultButton(buttonTrans, _OnPressPanel);
			button.SetAnimation(UIButton.HoverAnimTypes.NONE);
		}
		public int FBfriendIndex {
			get { return m_fbIndex; }
		}
		public bool IsSelected {
			get {
				if (m_checkObj != null) {
					return m_checkObj.activeSelf; 
				}
				else {
					return false;
				}
			}
		}
		/// <summary>
		/// Toggles the check mark and records it in m_selectionList by friend index. The shared
		/// invite button is enabled when the first friend is selected and disabled and greyed when
		/// the last is removed.
		/// </summary>
		private void _OnPressPanel() {
			UtilityLib.SafeSetActive(m_checkObj, !IsSelected);

			m_selectionList[m_fbIndex] = IsSelected;
			if (m_selectionList[m_fbIndex]) {
				if (!m_selected.Contains(m_fbFriend)) {
					m_selected.Add(m_fbFriend);
					if (m_selected.Count == 1) {
						m_inviteButton.IsEnabled = true;
						m_inviteRend.color = Color.white;
						m_inviteText.color = Color.white;
					}
				}
			}
			else {
				if (m_selected.Contains(m_fbFriend)) {
					m_selected.Remove(m_fbFriend);
					if (m_selected.Count == 0) {
						m_inviteButton.IsEnabled = false;
						m_inviteRend.color = new Color(.5f,.5f,.5f);
						m_inviteText.color = new Color(.5f,.5f,.5f);
					}
				}
			}
		}
		/// <summary>
		/// Shows the name and picture and registers SetSprite as the friend's Callback. The check
		/// mark is restored from m_selectionList, so it needs a list sized to the current friend
		/// count.
		/// </summary>
		public void SetDetails(FBFriend friend, int fbIndex) {
			m_fbIndex = fbIndex;
			m_fbFriend = friend;
			UtilityLib.ChangeText (m_nameMesh, friend.Name);
			m_rend.transform.localScale = Vector3.one * UPDATE_TIME;
			UtilityLib.ChangeSprite (m_rend, friend.Picture);
			friend.Callback = SetSprite;
			UtilityLib.SafeSetActive(m_checkObj, m_selectionList[fbIndex]);			
		}
		public void SetSprite() {
			UtilityLib.ChangeSprite (m_rend, m_fbFriend.Picture);
		}
		public void SetPosition(Vector3 newPos) {
			if (m_trans != null) {
				m_trans.localPosition = newPos;
			}
		}
	}

	private GameObject m_rootObj;

	private int m_fbFriendNum;
	/// <summary>
	/// Middle index from the last rebind; it starts at 0, which differs from any index
	/// _GetMiddleIndex returns while at least four friends are listed.
	/// </summary>
	private int m_lastUpdateIndex;
	private UIScroller m_scroller;
	private UIScrollerButton m_scrollButton;

	private PanelUIObj[] m_panelUIObjs;
	private Transform m_listRoot;
	private Transform m_scrollRoot;
	private Transform[] m_transList;
	private Transform m_barTrans;

	private TextMeshPro m_popupText;
	private GameObject m_popupObj;
	private GameObject m_starRoot;
	private GameObject m_rewardObj;
	private GameObject m_infoObj;
	private SVGImporter.SVGRenderer[] m_barObjects;
	private GameObject[] m_barCheckObjects;
	private GameObject m_barObj;
	private Transform m_barFillTrans;
	private TextMeshPro m_rewardMesh;
	private SVGImporter.SVGAsset m_whitePopup;
	private SVGImporter.SVGAsset m_yellowPopup;

	private TextMesh m_gemTextMesh;
	private GameObject m_lowerLeftObj;
	private int m_oldGems = -1;

	/// <summary>
	/// Set after a rebind and cleared by _UpdateScene or the scroller callback.
	/// </summary>
	private bool m_isUpdated;
	private bool m_isError;
	/// <summary>
	/// Includes the friend-code share added in _InitializeList; only the FB part is saved back.
	/// </summary>
	private int m_invitedCount;
	private int m_friendCodeCount;

	private AnimationBehavior m_winAnimation;

	/// <summary>
	/// Static so the nested PanelUIObj, which holds no scene reference, can use it.
	/// </summary>
	private static List<FBFriend> m_selected;
	private static UIButton m_inviteButton;
	private static SVGImporter.SVGRenderer m_inviteRend;
	private static TextMeshPro m_inviteText;

	/// <summary>
	/// Pool size, lowered to the friend count when fewer than 15.
	/// </summary>
	private int PANELS_TO_CREATE = 15;

	public FriendInviteScene () {
	}

	/// <summary>
	/// Sized to the friend count on each build in _InitializeList and shared with every panel.
	/// </summary>
	private static bool[] m_selectionList = null;


}
