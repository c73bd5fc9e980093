/*
 * Runs the main game scene's per-frame update and its pause and resume hooks. `_UpdateScene` does
 * different work for each `SceneState`. In INITIALIZING it waits for the UI and the transition,
 * then picks the first pending screen: tutorial, clock error, new CG or note event, or reminders.
 * Each time a child scene closes, `_UnpauseScene` rebuilds layout and advances the tutorial steps.
 * It also consumes one-shot `GameParam` flags such as `WillShowName`, `WillGiveStarterPack`,
 * `WillCloseMenu` and `WillCenterToExpansion`. `UpdateMapScroll` drags the background
 * horizontally, clamped between `m_maxX` and 0; `m_maxX` is recomputed in `_UnpauseScene`.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class GameScene : Scene
{
	// update
	protected override void _UpdateScene(float dt)
	{
		// `m_willReturnSplitButtonParents` adds up elapsed time while the menu is hidden. It calls
		// `_CorrectTapPositions` on the frame the total passes 0.5. With dt 0.2 the total goes
		// 0.2, 0.4, 0.6, so the call runs on the third frame. After that the total is no longer
		// below 0.5, so this block stops running.
		if (m_willReturnSplitButtonParents < 0.5f &&
			m_splitAreaButtons != null &&
			m_senpaiObjects != null &&
			m_areaCharacterSpots != null &&
			m_menuObj != null &&
			!m_menuObj.activeInHierarchy
		)
		{
			m_willReturnSplitButtonParents += dt;
			if (m_willReturnSplitButtonParents > 0.5f)
			{
				// Any exception is only logged, so a layout failure here does not abort the rest
				// of this frame's update.
				try
				{
					_CorrectTapPositions();
				}
				catch (System.Exception e)
				{
					Debug.Log(e);
				}
			}
		}

		// Counts the coin tap cooldown down toward zero. It can end slightly below zero, since
		// nothing here clamps it.
		if (m_coinTapTimer > 0f)
		{
			m_coinTapTimer -= dt;
		}

		switch (m_currState)
		{
			// Runs each frame until the UI reports ready and the transition animation has
			// finished. Then it switches to RUNNING, so the setup below happens in a single frame.
			case SceneState.INITIALIZING:

				// check if the UI is initialized and the transition has finished
				if (_HasUIInitialized() && TransitionAnimationManager.HasFinishedAnimation)
				{
					// if yes, move to RUNNING STATE
					m_currState = SceneState.RUNNING;
					TransitionAnimationManager.CloseLoadingScreen();
					UIManager.IsActive = true;
					if (m_bannerObj != null)
					{
						// The banner is shown only while ads are on.
						m_bannerObj.SetActive(GameParam.IsAdsOn);
					}
					if (m_menuObj != null)
					{
						if (!GameParam.IsAdsOn)
						{
							// shift infopage upwards
							var bgInfo = m_menuObj.transform.FindChild("info root");
							if (bgInfo != null)
							{
								// With ads off the info page sits at y = 80 here; `_UnpauseScene`
								// later sets it to 25 on the same condition.
								bgInfo.localPosition = Vector3.up * 80f;
							}
						}
					}
					// start fade out
					TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT, ()=> { });


					// Tutorial Set Up
					if (DataManager.Instance != null && !(System.Boolean)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial))
					{
						// The tutorial is not done. If the stored player name equals the literal
						// compared here, the tutorial is marked done at its FINAL state. The flags
						// are then set so later unpauses show the name, starter pack and news
						// screens.
						if ((string)DataManager.Instance.Get(DataManager.DataID.PlayerName) == "\n\n\n\n\n")
						{
							// set up screens here
							if (m_tutorialObj == null)
							{
								// The prefab is created only if missing on this path. The other
								// branch below always creates it.
								_CreateTutorialPrefab();
							}
							GameParam.CurrentTutorialState = GameParam.TutorialState.FINAL;
							SceneManager.Instance.SetCurrentSceneChild<TutorialScene>(m_tutorialObj);
							DataManager.Instance.Save(DataManager.DataID.HasDoneTutorial, true);
							if (DatabaseManager.Instance != null)
							{
								DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.IS_NEW_PLAYER, true);
							}
							GameParam.IsNewDayNews = true;
							// `WillShowName` and `WillGiveStarterPack` stay set until
							// `_UnpauseScene` consumes them. While either is set, the reminder
							// popups below and the birthday check in `_UnpauseScene` are skipped.
							GameParam.WillShowName = true;
							GameParam.WillGiveStarterPack = true;
							GameParam.WillReset = false;
							
						}
						else 
						{
							if (SceneManager.Instance != null)
							{
								// A normal first launch starts the tutorial from its opening
								// animation.
								_CreateTutorialPrefab();
								GameParam.CurrentTutorialState = GameParam.TutorialState.START_ANIMATION;
								SceneManager.Instance.SetCurrentSceneChild<TutorialScene>(m_tutorialObj);
							}
						}
						
					}
					else if (DataManager.Instance != null && DataManager.Instance.IsTimeNegative())
					{
						// A negative time from `DataManager` blocks all other start-up screens. It
						// shows an error popup carrying the recorded time instead.
						if (SceneManager.Instance != null)
						{
							_OnBackToGameButtonPress(true);
							GameParam.WillCloseMenu = true;
							string strHi = Translator.Translate(Translator.WordType.ETC3) + " " + DataManager.Instance.GetRecordedTime().ToString();

							SceneManager.Instance.SetCurrentSceneChild<GenericScene>(
								GenericScene.SetupType.GENERIC_ONE,
								Translator.Translate(Translator.WordType.ERROR),
								strHi
								);
						}
					}
					else if (SceneManager.Instance != null && SceneManager.Instance.CurrentScene is GameScene)
					{
						// if we have saved CG events, then call the first CGEventScene

						List<Character> toShowCG = new List<Character>();
						List<Character> toShowCG2 = new List<Character>();
						List<Character> toShowCG3 = new List<Character>();
						List<Character> toShowNote = new List<Character>();

						// Sorts characters into lists by which CG index (0, 1, 2) is new and
						// whether their note is new. A character can land in several lists.
						foreach (Character c in CharacterManager.Instance.CharacterList)
						{
							if (c != null && c.IsCGNewByIndex(0))
							{
								toShowCG.Add(c);
							}
							if (c != null && c.IsNoteNew)
							{
								toShowNote.Add(c);
							}

							if (c != null && c.IsCGNewByIndex(1))
							{
								toShowCG2.Add(c);
							}

							if (c != null && c.IsCGNewByIndex(2))
							{
								toShowCG3.Add(c);
							}
						}
						
						// The lists are published to `GameParam` statics, so later scenes can read
						// the full set of pending events.
						GameParam.s_newCGList = toShowCG;
						GameParam.s_newCGListTwo = toShowCG2;
						GameParam.s_newCGListThree = toShowCG3;
						GameParam.s_newNoteList = toShowNote;
						
						// Only one event opens per start, in priority order: CG 0, CG 1, CG 2,
						// then note. Each opens for the first character in its list.
						if (toShowCG.Count > 0 && SceneManager.Instance != null)
						{
							// The UI and root are disabled before the fade-in. The CG scene itself
							// is opened only in the fade callback, once the screen is black.
							UIManager.IsActive = false;
							Root.SetActive(false);
							TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, ()=> {
								Debug.Log("CG CALL");
								this._OnBackToGameButtonPress(true);
								GameParam.WillCloseMenu = true;
								SceneManager.Instance.SetCurrentSceneChild<CGEventScene>(toShowCG[0].CharacterIndex, 1);
							});

						}

						else if (toShowCG2.Count > 0 && SceneManager.Instance != null)
						{
							UIManager.IsActive = false;
							Root.SetActive(false);
							TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, ()=> {
								this._OnBackToGameButtonPress(true);
								GameParam.WillCloseMenu = true;
								SceneManager.Instance.SetCurrentSceneChild<CGEventScene>(toShowCG2[0].CharacterIndex, 1, 2);
							});
						}
						else if (toShowCG3.Count > 0 && SceneManager.Instance != null)
						{
							UIManager.IsActive = false;
							Root.SetActive(false);
							TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, ()=> {
								this._OnBackToGameButtonPress(true);
								GameParam.WillCloseMenu = true;
								SceneManager.Instance.SetCurrentSceneChild<CGEventScene>(toShowCG3[0].CharacterIndex, 1, 3);
							});
						}
						else if (toShowNote.Count > 0 && SceneManager.Instance != null)
						{
							// Note events open at once, with no fade and without hiding `Root`.
							UIManager.IsActive = false;
							GameParam.WillCloseMenu = true;
							SceneManager.Instance.SetCurrentSceneChild<NoteEventScene>(toShowNote[0].CharacterIndex, true);
						}
						else if (DataManager.Instance != null && (System.Boolean)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial))
						{
							// Reminders wait until the name and starter pack flows have finished.
							if (!GameParam.WillShowName && !GameParam.WillGiveStarterPack)
							{
								GameParam.WillShowPopup = false;
								// check if there is a message:
								GameParam.WillCloseMenu = true;
								if (GameParam.IsValentinesAvailable && GameParam.ShowReminderForValentines)
								{
									_CallGenericPopUpForSpecial();
									// These `break`s leave the whole switch, so `m_hasInitialized
									// = true` below is skipped on this path.
									break;
								}
								else if (!GameParam.HasStoppedAutoSaveReminder)
								{
									string[] strs = { Translator.Translate(Translator.WordType.EXTRA137) };
									string[] strs2 = { Translator.Translate(Translator.WordType.EXTRA138) };
									// The two-checkbox dialog receives `AutoSavePlayerPrefKey`,
									// the key used to remember a choice made in it.
									SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_TWO_CHECKBOX, strs, strs2, GameParam.AutoSavePlayerPrefKey);
								}
								else if (GameParam.ShowReminderToSave)
								{
									_ReminderToSave();
									break;
								}
								break;
							}



						}
					}
					m_hasInitialized = true;
				}
				break;
			// Runs every frame once initialized. The map scroll is updated first; its return value
			// is not used here.
			case SceneState.RUNNING:

				// Update Scrollable map
				UpdateMapScroll();
				// Now we update our game assumming that the root can never go missing from the scene.

				// check for root null
				// if root is null return
				if (m_root == null)
				{
					break;
				}
				
				// check for local variable null
				if (m_speechRoot == null)
				{
					// Looks up the speech bubble lazily and hides it on first find. The lookup
					// repeats each frame while the child is missing.
					Transform t = m_root.transform.FindChild("speech root");
					if (t != null)
					{
						m_speechRoot = t.gameObject;
						UtilityLib.SafeSetActive(m_speechRoot, false);
						
						Transform t2 = t.FindChild("textMesh");
						if (t2 != null)
						{
							m_speechTMesh = t2.GetComponent<TextMesh>();
						}
					}
				}

				if (m_coinHeartRoot == null)
				{
					// Caches the coin, heart, gem and annoy children once. The root and the annoy
					// child start hidden.
					Transform t = m_root.transform.FindChild("coinheart root");
					if (t != null)
					{
						m_coinHeartRoot = t.gameObject;
						m_heartInside = t.FindChild("heart");
						if (m_heartInside != null)
						{
							m_heartInsideRend = m_heartInside.GetComponent<SVGImporter.SVGRenderer>();
						}
						m_coinInside = t.FindChild("coin");
						m_gemInside = t.FindChild("gem");
						UtilityLib.SafeSetActive(m_coinHeartRoot, false);

						m_annoyInside = t.FindChild("annoy");
						UtilityLib.SafeSetActive(m_annoyInside, false);

					}
				}

				// check if everything in root we want is assigned
				// if no value are null, we will update the game
				//	- this is how we will structure the scenes or scene
				//	- the object inside root needs to be assigned before calling update

				if (m_charTransforms != null)
				{
					// The bubble timer counts down. When it expires there is a 50% chance to show
					// a bubble over a random character. The timer restarts only when a bubble is
					// shown; otherwise the bubble is hidden and the roll repeats next frame.
					if (m_speechDuration > 0f)
					{
						m_speechDuration -= dt;
					}
					else if (m_speechRoot != null && m_speechDuration <= 0f)
					{

						// do that expensive expensive getters here
						float determine = Random.Range(0f, 1f);

						if (determine > 0.5f)
						{
							m_speechRoot.SetActive(true);

							int rand = Random.Range(0, m_charTransforms.Count);
							Vector3 pos = Vector3.zero;
							pos = m_charTransforms[rand].position;
							// Places the bubble 150 units above the character, scaled by the
							// vertical aspect factor.
							pos.y += 150f * Main.Instance.AspectScale.y;
							m_speechRoot.transform.position = pos;
							// Setting the parent after the world position keeps that position, and
							// the bubble then follows the character.
							m_speechRoot.transform.parent = m_charTransforms[rand];

							if (m_speechTMesh != null)
							{

								// `Random.Range` with ints excludes its upper bound, so this picks
								// one of cases 0 to 3.
								int randomText = Random.Range(0, 4);
								switch (randomText)
								{
									case 0:
															
										m_speechTMesh.text = Translator.Translate(Translator.WordType.EXTRA126);

										break;

									case 1:
										
										m_speechTMesh.text = Translator.Translate(Translator.WordType.EXTRA125);

										break;
									case 2:
										string playerName = DataManager.Instance.Get(DataManager.DataID.PlayerName) as string;


										// When a player name is stored it is shown with "!".
										// Otherwise this case shows the same text as case 3.
										if (playerName != string.Empty)
										{
											m_speechTMesh.text = playerName + "!";
										}
										else
										{
											m_speechTMesh.text = Translator.Translate(Translator.WordType.EXTRA127);
										}

										break;
									case 3:

										m_speechTMesh.text = Translator.Translate(Translator.WordType.EXTRA127);

										break;
								}
							}
							m_speechDuration = m_speechTimeLimit;
						}
						else
						{
							m_speechRoot.SetActive(false);
						}
					}
				}
				
				// Adds up hold time while the character is pressed. From 2 seconds on it calls the
				// profile handler on each frame. The total resets to zero only after the press is
				// released.
				if (m_senpaiPress)
				{
					m_senpaiPressDuration += dt;
					if (m_senpaiPressDuration >= 2f)
					{
						this._OnSenpaiHoldForProfile(m_charIndexProfile);
					}
				}
				else
				{
					if (m_senpaiPressDuration != 0f)
					{
						m_senpaiPressDuration = 0f;
					}
				}
				break;
			case SceneState.ENDING:
				break;
			// The fade-in request is issued on every update while the state stays END.
			case SceneState.END:
				TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN);
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Puts the map at y = 80, with x at half of `m_fullX`.
	/// </summary>
	public void SetMapToCenterPos()
	{
		if (m_bgThemeProper != null)
		{
			var vec = m_bgThemeProper.transform.localPosition;
			vec.y = 80f;
			vec.x = m_fullX * 0.5f;
			m_bgThemeProper.transform.localPosition = vec;
		}
	}

	public void ResetMapPos()
	{
		if (m_bgThemeProper != null)
		{
			m_bgThemeProper.transform.localPosition = Vector3.zero;
		}
	}

	/// <summary>
	/// Drags the map horizontally only when the menu is closed and the cafe is upgraded. It returns
	/// how far the local x moved this frame (old minus new). If local x was -100 and the drag
	/// pushes it to 50, it clamps to 0 and returns -100. With no touch it returns 0 and leaves the
	/// map where it is.
	/// </summary>
	public float UpdateMapScroll()
	{
		if (m_bgThemeProper != null)
		{
			if (m_menuObj != null && !m_menuObj.activeInHierarchy &&
				DataManager.Instance != null && (bool)DataManager.Instance.Get(DataManager.DataID.HasUpgradedCafe))
			{
				// draggable background map

				Vector3 prevPos = m_bgThemeProper.transform.position;

				if (TapHandler.TouchCount > 0)
				{
					TapHandler.Touch touch = TapHandler.GetTouch(0);
					Vector3 position = touch.position;
					Vector3 mousePos;


					if (touch.phase == TouchPhase.Began)
					{
						// Only the screen x is converted. The stored offset keeps the map's y and
						// z, so the drag moves it horizontally only.
						mousePos = new Vector3(position.x, 0f, 0f);
						mousePos = Camera.main.ScreenToWorldPoint(mousePos);
						offset = prevPos - mousePos;
						dragging = true;
					}
					if (dragging && touch.phase == TouchPhase.Moved)
					{
						mousePos = new Vector3(Input.mousePosition.x, 0f, 0f);
						mousePos = Camera.main.ScreenToWorldPoint(mousePos);
						prevPos = mousePos + offset;
					}
					if (dragging)
					{
						// Dragging stops when the touch ends or is cancelled. The map still
						// receives this frame's position below.
						if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
						{
							dragging = false;
						}
					}
					
					float oldX = m_bgThemeProper.transform.localPosition.x;
					
					// The world position is applied first, then read back in local space, so the
					// clamp works in the parent's coordinates.
					m_bgThemeProper.transform.position = prevPos;
					
					Vector3 localPos = m_bgThemeProper.transform.localPosition;
					
					if (localPos.x > 0f)
					{
						localPos.x = 0f;
					}
					
					// The allowed local x range is `m_maxX` up to 0, where `m_maxX` is the
					// negative bound set in `_UnpauseScene`.
					if (localPos.x < m_maxX)
					{
						localPos.x = m_maxX;
					}
					
					oldX -= localPos.x;
					m_bgThemeProper.transform.localPosition = localPos;
					
					return oldX;
				}
			}
			else
			{
				// disallow moving the background when the menus are present or the cafe is not upgraded
				m_bgThemeProper.transform.localPosition = Vector3.zero;
			}
		}
		return 0f;
	}

	// unpause
	protected override void _UnpauseScene()
	{
		Root.SetActive(true);
		UIManager.IsActive = true;

		// A scene that faded in before opening a child is faded back out when it returns.
		if (TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN)
		{
			TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
		}

		// birthday check, but tutorial must be done
		if (DataManager.Instance != null && (System.Boolean)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial) && 
			!GameParam.WillShowName && !GameParam.WillGiveStarterPack)
		{
			if (SceneManager.Instance != null && SceneManager.Instance.CurrentScene is GameScene)
			{
				// The birthday notice appears once per flag reset. It goes to the first character
				// in list order with 0 to 3 days left: 3 qualifies, 4 does not. The flag is set to
				// 1 before the scene opens.
				if (SceneManager.Instance != null && DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.HAS_SEEN_BDAY_NOTIF) == 0)
				{

					bool toggleContinue = false;
					for (int i = 0; i < CharacterManager.Instance.CharacterList.Count; ++i)
					{
						Character character = CharacterManager.Instance.CharacterList[i];

						int daysBeforeBday = character.DaysBeforeBday;

						if (daysBeforeBday < 4 && daysBeforeBday >= 0)
						{
							DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.HAS_SEEN_BDAY_NOTIF, 1);
							SceneManager.Instance.SetCurrentSceneChild<BirthdayScene>(character.CharacterIndex, true);
							toggleContinue = true;
							break;
						}
					}

					if (toggleContinue)
					{
						if (TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN)
						{
							TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
						}
						// The early return skips the rest of the unpause, including menu and
						// tutorial handling, while the birthday scene is open.
						return;
					}
				}
			}
		}

		// With ads off, the banner is hidden and the info page moves to y = 25. The map is scaled
		// by 1.16 and the scroll bound is recomputed.
		if (!GameParam.IsAdsOn) // update the map stuff and banner stuff always
		{
			if (m_bannerObj != null)
			{
				m_bannerObj.SetActive(GameParam.IsAdsOn);
			}
			if (m_menuObj != null)
			{
				var bgInfo = m_menuObj.transform.FindChild("info root");
				if (bgInfo != null)
				{
					bgInfo.localPosition = Vector3.up * 25f;
				}
			}

			// Update Map scales and pos
			if (m_bgThemeProper != null)
			{
				m_bgThemeProper.transform.localScale = Vector3.one * 1.16f;
			}

			UILib.AutoPositionOnScreen(m_root);
			UILib.AutoPositionOnScreen(m_menuObj);

			float mapMultiplier = 1f;
			if (DatabaseManager.Instance != null && DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.HAS_UPGRADED_CAFE_2) == 1)
			{
				mapMultiplier = 1.5f;
			}

			// calculate new values for the Actual Player UI
			Transform actualUI = m_root.transform.FindChild("UPPER_RIGHT");
			// `UPPER_RIGHT` is briefly moved under `m_bgRoot` so its local x can be read in the
			// map's space. It is then put back under the root. With a multiplier of 1.5 the bound
			// is -2609.73 plus that x.
			actualUI.parent = m_bgRoot;
			m_maxX = -1739.82f * mapMultiplier + actualUI.localPosition.x;
			actualUI.parent = m_root.transform;
		}

		if (m_equipModeObjs != null && m_equipModeObjs.Length > 2)
		{
			// Element 2 of the equip-mode objects is shown on unpause and hidden again in
			// `_PauseScene`. The length check guards that index.
			UtilityLib.SafeSetActive(m_equipModeObjs[2], true);
		}

		UIManager.IsActive = true;
		if (DataManager.Instance != null && (System.Boolean)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial))
		{
			// SET BG CHARACTERS HERE
			if (m_speechRoot != null)
			{
				m_speechRoot.transform.parent = this.Root.transform;
				UtilityLib.SafeSetActive(m_speechRoot, false);
			}
			if (m_coinHeartRoot != null)
			{
				m_coinHeartRoot.transform.parent = this.Root.transform;
				UtilityLib.SafeSetActive(m_coinHeartRoot, false);
			}

			RefreshAreas();

			_OnBackToGameButtonPress(true);
			_UpdateScreen();


			// A pending equip item index other than -1 starts equip mode instead of the name, menu
			// and popup flow.
			if (GameParam.s_equipItemIndex != -1)
			{
				this._StartEquipMode();
			}
			else
			{
				if (GameParam.WillShowName)
				{
					if (SceneManager.Instance != null)
					{
						if (GameParam.WillGiveStarterPack)
						{
							// The starter pack adds 3, 2, 3, 2, 1 and 1 to coffee entries 1 to 6,
							// 12 items in total. Entry 0 is untouched.
							List<Coffee> coffees = GameManager.Instance.GetCafe.CoffeeList;
							coffees[1].AddCount(3);
							coffees[2].AddCount(2);
							coffees[3].AddCount(3);
							coffees[4].AddCount(2);
							coffees[5].AddCount(1);
							coffees[6].AddCount(1);
							

							SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE, 
								Translator.Translate(Translator.WordType.EXTRA82), 
								"");

							// Only the pack flag is cleared, so `WillShowName` is still set. The
							// name-change dialog then shows on the next unpause, after the pack
							// popup closes.
							GameParam.WillGiveStarterPack = false;
						}
						else
						{
							SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.NAME_CHANGE, 
								Translator.Translate(Translator.WordType.EXTRA73), 
								Translator.Translate(Translator.WordType.NAME1),
								null);
						}
					}
				}
				else if (GameParam.WillCloseMenu)
				{
					// `WillCloseMenu` suppresses the menu for exactly one unpause, then resets.
					GameParam.WillCloseMenu = false;
				}
				else
				{
					_OnMenuButtonPress();
				}
			}
		}
		else if (GameParam.CurrentTutorialState == GameParam.TutorialState.SHOW_FIRST_TEXT)
		{
			// Each tutorial state below does its step and some advance the state. Each later
			// unpause therefore moves the tutorial one step further.
			SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE, Translator.Translate(Translator.WordType.WELCOME), 
				Translator.Translate(Translator.WordType.EXTRA81));
			GameParam.CurrentTutorialState = GameParam.TutorialState.PART_ANIMATION1;
		}
		else if (GameParam.CurrentTutorialState == GameParam.TutorialState.PART_ANIMATION1)
		{
			// show tutorial images
			SceneManager.Instance.SetCurrentSceneChild<TutorialScene>(m_tutorialObj);
		}
		else if (GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_GO_TO_SHOP)
		{
			// set finger to point at the menu icon
			if (m_fingerObj != null)
			{
				m_fingerObj.SetActive(true);
				// The finger bobs between 60 and 45 units below its rest point. The black
				// highlight is kept so a later step can finish it.
				AnimationLib.PingPongLocalPosGameObject(m_fingerObj, Vector3.down * 60f, Vector3.down * 45f, 1f);
				AnimationLib.FlickerColorAlpha(m_fingerObj.GetComponent<SVGImporter.SVGRenderer>(), 7f, float.MaxValue);
				m_blackScreenAnim = AnimationLib.BlackScreenHighlight(m_fingerObj.transform.parent.gameObject);
			}
		}
		else if (GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_EQUIP_TEA)
		{
			if (m_fingerObj != null)
			{
				m_fingerObj.SetActive(false);
			}
				
			// The state advances before the dialog opens. On the next unpause this leads to the
			// WAIT_EQUIP_TEA2 branch, which starts equip mode.
			GameParam.CurrentTutorialState = GameParam.TutorialState.WAIT_EQUIP_TEA2;
			// play dialogue
			SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE, Translator.Translate(Translator.WordType.EXTRA83), 
				Translator.Translate(Translator.WordType.EXTRA84));
		}
		else if (GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_EQUIP_TEA2 ||
			GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_EQUIP_COFFEE)
		{
			if (m_fingerObj != null)
			{
				m_fingerObj.SetActive(false);
			}

			if (m_menuObj != null)
			{
				m_menuObj.SetActive(false);
				// With the menu hidden, the area buttons are enabled so the player can pick an
				// area during equip mode.
				foreach (PRIRORA.UI.UIButton btn in m_areaButtons)
				{
					btn.IsEnabled = true;
				}
			}
			_StartEquipMode();
		}
		else
		{
			_OnMenuButtonPress();
			m_fingerObj.SetActive(false);
			if (GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_GO_TO_INVENTORY)
			{
				// move finger to INVENTORY
				m_fingerObj.SetActive(true);
				m_fingerObj.transform.parent = m_inventoryFingerPos;
				AnimationLib.PingPongLocalPosGameObject(m_fingerObj, Vector3.down * 60f, Vector3.down * 45f, 1f);
				AnimationLib.FlickerColorAlpha(m_fingerObj.GetComponent<SVGImporter.SVGRenderer>(), 7f, float.MaxValue);
				if (m_blackScreenAnim != null)
				{
					// The previous highlight is finished and released before a new one is made
					// around the inventory finger position.
					m_blackScreenAnim.Finish(true);
					m_blackScreenAnim = null;
				}
				m_blackScreenAnim = AnimationLib.BlackScreenHighlight(m_inventoryFingerPos.parent.gameObject);
			}

					
		}


		// move the map to the expansion
		if (GameParam.WillCenterToExpansion)
		{
			var pos = m_bgThemeProper.transform.localPosition;

			// Jumps to the `m_maxX` end of the map once, then clears the flag.
			pos.x = m_maxX;
			m_bgThemeProper.transform.localPosition = pos;

			GameParam.WillCenterToExpansion = false;
		}
		// Stored data is written to the device on every unpause.
		DataManager.Instance.SaveToDevice();

		if (GameParam.TriggerForAdAnim)
		{
			m_adButton.localScale = Vector3.one * 0.5f;
			// The ad button grows from 0.5 to 1.1 scale over 0.5, then eases back to 1 over 0.3.
			PRIRORA.Animation.AnimationBehavior upAnim = AnimationLib.LerpLocalScaleGameObject(m_adButton.gameObject, Vector3.one * 1.1f, 0.5f);
			upAnim.onEnd = () => {
				AnimationLib.LerpLocalScaleGameObject(m_adButton.gameObject, Vector3.one * 1f, 0.3f);
			};

			GameParam.TriggerForAdAnim = false;
		}
		// The ad button is visible only when a rewarded video is available and the internet is
		// reachable.
		UtilityLib.SafeSetActive(m_adButton, 
			PRIRORA.Ads.AdManager.Instance.IsRewardedVideoAvailable() && GameParam.IsInternetAvailable
		);



		if (ValentinesData.FromMiniGameIntro)
		{
			// Coming back from the mini game intro opens the cafe flag screen once.
			this._OnCafeFlagButtonPress();
			ValentinesData.FromMiniGameIntro = false;
		}

		if (TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN)
		{
			TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
		}
	}

	// pause
	protected override void _PauseScene()
	{
		// Hides the equip-mode object that `_UnpauseScene` shows again on return.
		if (m_equipModeObjs != null && m_equipModeObjs.Length > 2)
		{
			UtilityLib.SafeSetActive(m_equipModeObjs[2], false);
		}
	}

	/// <summary>
	/// Read-only access to the tutorial finger object.
	/// </summary>
	public GameObject FingerObj { get { return m_fingerObj; } }

	/// <summary>
	/// Read-only access to the menu root that gates map scrolling and tap correction.
	/// </summary>
	public GameObject MenuObj
	{
		get
		{
			return m_menuObj;
		}
	}
}
