/*
 * Plays one character CG event: it hides the other scene roots, loads the CG root prefab and
 * places the character prefab. The mode comes from the parameters: NORMAL, BIRTHDAY, SECOND or
 * THIRD. It loads that mode's CG sprite and falls back to an asset-bundle coroutine when the
 * sprite is not in resources. _InitializeScene fills the state that _OnNextButtonPress reads:
 * m_currType, m_cgTextIndex, m_charIndex, m_text and m_nameMesh. Each press then either finishes
 * the typewriter text or moves to the next translated line. After the last line it fades to black,
 * exits, shows the hidden scene roots again and opens the next pending CG or note event. In
 * birthday mode two companion characters get paused slide animations that play at fixed line
 * numbers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using PRIRORA.Animation;
using PRIRORA.UI;

public class CGEventScene : Scene {
	/// <summary>
	/// param[2] is clamped and cast to this type. The value picks both the text table and the
	/// source of the CG sprite. SIZE only serves as the upper bound of that clamp.
	/// </summary>
	private enum CGType
	{
		NORMAL = 0,
		BIRTHDAY,
		SECOND,
		THIRD,
		SIZE
	}
	/// <summary>
	/// This is the position in CGScene.m_textIndexArray found by _GetCGTextIndex. In NORMAL mode it
	/// indexes Translator.s_cgTexts and also shifts the CG sprite ID.
	/// </summary>
	private int m_cgTextIndex;
	private int m_textIndex = -1;
	private GameObject m_rootObj;
	private PRIRORA.UI.UIText m_text;
	private SpriteRenderer m_cgSprite;
	/// <summary>
	/// Only set in birthday mode for charId 23. When it is non-null, an empty line also slides the
	/// first CG left and fades this second sprite in.
	/// </summary>
	private SpriteRenderer m_cgSprite2;
	/// <summary>
	/// This is the character's CharacterIndex. It indexes the birthday, second and third text
	/// tables and drives the switch tables in _CheckForBdayAnims and _InitializeBdayPrefab.
	/// </summary>
	private int m_charIndex;
	private GameObject m_nextButton;
	private TextMesh m_nameMesh;
	private string m_playerName = string.Empty;
	private string m_charName = string.Empty;
	/// <summary>
	/// The CG of the character to show in NORMAL mode. It is taken from param[1] and drops back to
	/// 0 when CG 1 is locked.
	/// </summary>
	private int m_cgIndex;
	private CGType m_currType;
	/// <summary>
	/// Holds the two paused slide animations, in the order _InitializeBdayPrefab adds them: index 0
	/// first, then index 1. It stays null outside birthday mode, which makes _CheckForBdayAnims
	/// return at once.
	/// </summary>
	private List<AnimationBehavior> m_bdayAnims;
	private GameObject m_charObj;
	private GameObject m_bdayObj;

	/// <summary>
	/// param[0] is the character id into CharacterList, param[1] the CG index and the optional
	/// param[2] the mode. With fewer than two params the method stops after the root and tap label
	/// are set up, leaving m_text null.
	/// </summary>
	protected override void _InitializeScene(params object[] param) {
		// These roots are hidden for the duration of the event. The finish callback in
		// _OnNextButtonPress activates them again.
		if (GameScene.Instance != null) {
			Debug.Log("DISABLE GameScene");
			UtilityLib.SafeSetActive(GameScene.Instance.Root, false);
		}
		if (SenpaiScene.Instance != null) {
			Debug.Log("DISABLE SenpaiScene");
			UtilityLib.SafeSetActive(SenpaiScene.Instance.Root, false);
		}
		if (CGScene.Instance != null) {
			Debug.Log("DISABLE CGSCENE");
			UtilityLib.SafeSetActive(CGScene.Instance.Root, false);
		}
		if (GoogleAnalyticsV3.instance != null)
		{
			GoogleAnalyticsV3.instance.LogScreen("CG Event Screen");
		}



		// If the root or CharacterManager is missing, the method returns with nothing built. A
		// null m_rootObj then makes _HasInitializeScene report false.
		m_rootObj = ResourceLoader.GetResource(PrefabID.CGEventRoot, false);
		if (m_rootObj == null || CharacterManager.Instance == null)
		{
			return;
		}

		UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/bg/Tap"),
			Translator.Translate(Translator.WordType.SCHOOLFEST6));

		if (param.Length < 2) {
			return;
		}
		int charId = (int)param[0];
		int cgIndex = 0;
		// The mode is read only when exactly three params are given; otherwise m_currType keeps
		// its default, NORMAL. Example: params (5, 1, 2) give SECOND.
		if (param.Length == 3) {
			cgIndex = Mathf.Clamp((int)param[2], 0, (int)CGType.SIZE);
			m_currType = (CGType)cgIndex;
		}
		int otherCgIndex = (int)param[1];

		// The character is marked seen and the save is written before any of the event is shown.
		if (DataManager.Instance != null) {
			DataManager.Instance.SetToSeen(charId);
			DataManager.Instance.SaveToDevice();
		}

		Character currChar = 
			CharacterManager.Instance.CharacterList[charId];
		m_charName = currChar.CharacterName;
		m_charIndex = currChar.CharacterIndex;

		m_cgIndex = otherCgIndex;

		m_charObj = 
			ResourceLoader.GetResource(currChar.GetCharacterPrefabID(), true);
		_InitializeCharPrefab(m_charObj, charId, currChar);
		
		if (m_currType == CGType.NORMAL) {
			// A request for CG 1 falls back to CG 0 when CG 1 is not unlocked.
			if (m_cgIndex == 1 && !currChar.IsCGUnlocked(1)) {
				m_cgIndex = 0;
			}
			m_cgTextIndex = _GetCGTextIndex(m_charIndex, m_cgIndex);

			// The wrapper scales by 0.5 * aspect on top of the 0.5 * aspect that
			// _InitializeCharPrefab already applied. With an aspect of 1 the character ends up at
			// 0.25.
			GameObject charParent = new GameObject();
			charParent.transform.parent = m_charObj.transform.parent;
			charParent.transform.localPosition = Vector3.zero;
			charParent.transform.localScale = Vector3.one * 0.5f * Main.Instance.AspectScale.x;
			m_charObj.transform.parent = charParent.transform;

			// Membership in s_newCGList marks the first showing of a newly unlocked CG. The
			// auto-play state records the shown CGs as factors: 5 for CG 1 and 3 for CG 0. A
			// factor is multiplied in only when it is missing, so a state of 1 becomes 5 and then
			// 15, and a repeat showing changes nothing. A state of 0 passes both divisibility
			// checks and so stays 0.
			if (GameParam.s_newCGList != null &&
				GameParam.s_newCGList.Contains(currChar))
			{
				if (DatabaseManager.Instance != null && DataManager.Instance != null) {
					int savedAutoPlayState = DataManager.Instance.GetAutoPlayState(currChar.CharacterIndex);
					if (m_cgIndex == 1 && currChar.IsCGUnlocked(1)) {
						if (savedAutoPlayState % 5 != 0) {
							DataManager.Instance.SetAutoPlayState(
								currChar.CharacterIndex, savedAutoPlayState * 5
							);
						}
					}
					else if (m_cgIndex == 0 && currChar.IsCGUnlocked(0)) {
						if (savedAutoPlayState % 3 != 0) {
							DataManager.Instance.SetAutoPlayState(
								currChar.CharacterIndex, savedAutoPlayState * 3
							);
						}
					}
				}

				// Removing the character lets the finish callback move on to the next list entry
				// instead of reopening this one.
				GameParam.s_newCGList.Remove(currChar);
			}

			Transform spriteTr = m_rootObj.transform.FindChild("MIDDLE_CENTER/sprite");
			if (spriteTr != null) {
				m_cgSprite = spriteTr.GetComponent<SpriteRenderer>();
				// The sprite ID is 231 plus the text index plus the count from
				// _GetCGGetResourceLoaderIndexMod. Example: a text index of 4 and a count of 2
				// give ID 237.
				SpriteID cgID = (SpriteID)(231 + m_cgTextIndex + _GetCGGetResourceLoaderIndexMod(currChar.CharacterIndex));
				m_cgSprite.sprite = ResourceLoader.GetResource(cgID);

				// When the sprite is not in resources, a coroutine loads it from an asset bundle
				// into the listed renderers.
				if (m_cgSprite.sprite == null) {
					Main.Instance.StartCoroutine(
						CGassetBundleCreator.LoadBundle(cgID, new SpriteRenderer[]{m_cgSprite})
						);
				}
			}
		}
		else if (m_currType == CGType.BIRTHDAY) {
			m_bdayAnims = new List<AnimationBehavior>();

			// Character 23 gets character 24 as a child, 375 units to its right. It also gets the
			// second CG sprite further down.
			if (charId == 23) {
				Character char2 = 
					CharacterManager.Instance.CharacterList[24];
				GameObject cgParent2 = new GameObject();
				cgParent2.transform.parent = m_charObj.transform;

				GameObject char2Obj = 
					ResourceLoader.GetResource(char2.GetCharacterPrefabID(), true);
				_InitializeCharPrefab(char2Obj, 24, char2);
				char2Obj.transform.parent = cgParent2.transform;

				cgParent2.transform.localPosition = Vector3.right * 375;
				cgParent2.transform.localScale = Vector3.one;
			}

			// Unlike the other modes, the character hangs under the scene Root. It sits 160 *
			// aspect to the right at a scale of 0.4 * aspect.
			GameObject charParent = new GameObject();
			charParent.transform.parent = Root.transform;
			charParent.transform.localPosition = Vector3.zero;
			charParent.transform.localScale = Vector3.one;

			m_charObj.transform.parent = charParent.transform;

			charParent.transform.localPosition = Vector3.right * 160 * Main.Instance.AspectScale.x;
			charParent.transform.localScale = 
				Vector3.one * 0.8f * 0.5f * Main.Instance.AspectScale.x;

			// This object holds the two companion characters and is moved by the slide animations.
			m_bdayObj = new GameObject();
			m_bdayObj.transform.parent = Root.transform;
			m_bdayObj.transform.localPosition = Vector3.zero;
			m_bdayObj.transform.localScale = Vector3.one;
			_InitializeBdayPrefab(m_bdayObj);

			Transform spriteTr = 
				m_rootObj.transform.FindChild("MIDDLE_CENTER/sprite");
			if (spriteTr != null) {
				m_cgSprite = spriteTr.GetComponent<SpriteRenderer>();
				Transform spriteTr2 = spriteTr.FindChild("sprite2");
				if (spriteTr2 != null && charId == 23) {
					m_cgSprite2 = spriteTr2.GetComponent<SpriteRenderer>();
					m_cgSprite2.sprite = ResourceLoader.GetResource(SpriteID.Twin_Senpai_CG_Birthday2);
				}

				// SpriteID.Size stays as the result when the dictionary has no entries. Otherwise
				// the value of the first key enumerated is used.
				SpriteID spriteID = SpriteID.Size;
				foreach (int key in GameDatabase.CHAR_BIRTHDAY_CG[currChar.CharacterIndex].Keys) {
					spriteID = GameDatabase.CHAR_BIRTHDAY_CG[currChar.CharacterIndex][key];
					break;
				}
				m_cgSprite.sprite = ResourceLoader.GetResource(spriteID);

				if (m_cgSprite.sprite == null) {
					Main.Instance.StartCoroutine(
						CGassetBundleCreator.LoadBundle(spriteID, new SpriteRenderer[] {m_cgSprite, m_cgSprite2})
						);
				}
			}
		}
		else if (m_currType == CGType.SECOND) {
			GameObject charParent = new GameObject();
			charParent.transform.parent = m_charObj.transform.parent;
			charParent.transform.localPosition = Vector3.zero;
			charParent.transform.localScale = Vector3.one * 0.5f * Main.Instance.AspectScale.x;
			
			m_charObj.transform.parent = charParent.transform;

			// SECOND mode keeps its flag as factor 2 of the second auto-play state, added only
			// when missing.
			if (GameParam.s_newCGListTwo != null &&
				GameParam.s_newCGListTwo.Contains(currChar))
			{
				if (DatabaseManager.Instance != null && DataManager.Instance != null) {
					int savedAutoPlayState = DataManager.Instance.GetAutoPlayStateTwo(currChar.CharacterIndex);
					if (savedAutoPlayState % 2 != 0) {
						DataManager.Instance.SetAutoPlayStateTwo(
							currChar.CharacterIndex, savedAutoPlayState * 2
						);
					}
				}

				GameParam.s_newCGListTwo.Remove(currChar);
			}

			Transform spriteTr = m_rootObj.transform.FindChild("MIDDLE_CENTER/sprite");
			if (spriteTr != null) {
				m_cgSprite = spriteTr.GetComponent<SpriteRenderer>();

				SpriteID spriteID = SpriteID.Size;
				foreach (int key in GameDatabase.CHAR_NEW_VISIT_CG[currChar.CharacterIndex].Keys) {
					spriteID = GameDatabase.CHAR_NEW_VISIT_CG[currChar.CharacterIndex][key];
					break;
				}
				m_cgSprite.sprite = ResourceLoader.GetResource(spriteID);

				if (m_cgSprite.sprite == null) {
					Main.Instance.StartCoroutine(
						CGassetBundleCreator.LoadBundle(spriteID, new SpriteRenderer[]{m_cgSprite})
						);
				}
			}
		}
		else if (m_currType == CGType.THIRD) {
			GameObject charParent = new GameObject();
			charParent.transform.parent = m_charObj.transform.parent;
			charParent.transform.localPosition = Vector3.zero;
			charParent.transform.localScale = Vector3.one * 0.5f * Main.Instance.AspectScale.x;
			
			m_charObj.transform.parent = charParent.transform;

			if (GameParam.s_newCGListThree != null &&
				GameParam.s_newCGListThree.Contains(currChar))
			{
				if (DatabaseManager.Instance != null && DataManager.Instance != null) {
					// THIRD mode uses the same state as SECOND but with factor 3. A state of 1
					// becomes 2 after the second CG and 6 after the third.
					int savedAutoPlayState = DataManager.Instance.GetAutoPlayStateTwo(currChar.CharacterIndex);
					if (savedAutoPlayState % 3 != 0) {
						DataManager.Instance.SetAutoPlayStateTwo(
							currChar.CharacterIndex, savedAutoPlayState * 3
						);
					}
				}

				GameParam.s_newCGListThree.Remove(currChar);
			}

			Transform spriteTr = m_rootObj.transform.FindChild("MIDDLE_CENTER/sprite");
			if (spriteTr != null) {
				m_cgSprite = spriteTr.GetComponent<SpriteRenderer>();

				SpriteID spriteID = SpriteID.Size;

				// THIRD takes the second enumerated entry. With fewer than two entries the ID
				// stays SpriteID.Size.
				int currIter = 0;
				foreach (int key in GameDatabase.CHAR_NEW_VISIT_CG[currChar.CharacterIndex].Keys) {
					currIter++;
					if (currIter == 2) {
						spriteID = GameDatabase.CHAR_NEW_VISIT_CG[currChar.CharacterIndex][key];
						break;
					}
				}
				m_cgSprite.sprite = ResourceLoader.GetResource(spriteID);

				if (m_cgSprite.sprite == null) {
					Main.Instance.StartCoroutine(
						CGassetBundleCreator.LoadBundle(spriteID, new SpriteRenderer[]{m_cgSprite})
						);
				}
			}
		}

		// Lines that start with "_:" or contain "_" show this name.
		m_playerName = DataManager.Instance.Get(
			DataManager.DataID.PlayerName).ToString();

		UILib.AutoPositionOnScreen(m_rootObj);

		// bg2 is scaled to the screen size and bg3 to twice the screen width, in world terms
		// through their lossy scale.
		Transform spriteBgTr = m_rootObj.transform.FindChild("MIDDLE_CENTER/sprite/bg2");
		UtilityLib.SetLossyScale(
			spriteBgTr, new Vector3(Screen.width, Screen.height, 1)
		);

		Transform spriteBgTr2 = m_rootObj.transform.FindChild("MIDDLE_CENTER/sprite/bg3");
		UtilityLib.SetLossyScale(
			spriteBgTr2, new Vector3(Screen.width * 2, Screen.height, 1)
		);

		Transform nextButtonTr = m_rootObj.transform.FindChild("LOWER_RIGHT/next");
		if (nextButtonTr != null) {
			UIButton cgButton = UILib.AddDefaultButton(
				nextButtonTr, _OnNextButtonPress, true);
			cgButton.SetAnimation(
				UIButton.HoverAnimTypes.SPRITE_SWAP,null,
				ResourceLoader.GetResource(SVGAssetID.CGNextButtonPress));
		}

		// The name popup stays hidden until a line names a speaker.
		Transform nameMeshTr = m_rootObj.transform.FindChild("MIDDLE_CENTER/bg/popup/name");
		if (nameMeshTr != null) {
			m_nameMesh = nameMeshTr.GetComponent<TextMesh>();
			m_nameMesh.transform.parent.gameObject.SetActive(false);
		}

		m_text = new PRIRORA.UI.UIText(
			m_rootObj.transform.FindChild("MIDDLE_CENTER/bg/text"), 
			UIText.AnimType.TYPE_WRITER
		);
		// Each call either finishes the running typewriter or moves on one line, by the branch
		// taken in _OnNextButtonPress.
		_OnNextButtonPress();
		_OnNextButtonPress();
	}

	#region Helper Func
	/// <summary>
	/// Counts the entries in m_realIndexArray2 that are strictly below charIndex. Example: {1, 4,
	/// 9} with charIndex 5 gives 2. A null array gives 0.
	/// </summary>
	private int _GetCGGetResourceLoaderIndexMod(int charIndex) {
		int retVal = 0;
		
		if (CGScene.m_realIndexArray2 != null) {
			foreach (int index in CGScene.m_realIndexArray2) {
				if (index < charIndex) {
					retVal += 1;
				}
			}
		}
		
		return retVal;
	}

	/// <summary>
	/// Returns the array position of the cgIndex-th occurrence of charIndex, counting from zero.
	/// Example: {0, 0, 1, 1, 2} with charIndex 1 and cgIndex 1 gives position 3. A null array, a
	/// negative cgIndex or too few occurrences give 0.
	/// </summary>
	private int _GetCGTextIndex(int charIndex, int cgIndex) {
		int retVal = 0;

		if (CGScene.m_textIndexArray == null || cgIndex < 0) {
			return retVal;
		}

		int currIter = -1;
		for (int i = 0; i < CGScene.m_textIndexArray.Length; i++) {
			int charIter = CGScene.m_textIndexArray[i];
			if (charIter == charIndex) {
				currIter++;
			}
			if (currIter == cgIndex) {
				retVal = i;
				break;
			}
		}

		return retVal;
	}
	#endregion Helper Func

	/// <summary>
	/// Reports false until the root prefab is loaded. Once it is, the fade-out transition starts
	/// and it reports true.
	/// </summary>
	protected override bool _HasInitializeScene() {
		if(m_rootObj == null) {
			return false;
		}

		TransitionAnimationManager.StartTransition(
			TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT
		);

		return true;
	}

	/// <summary>
	/// Drives the typewriter effect of the text each frame.
	/// </summary>
	protected override void _UpdateScene(float dt) {
		if (m_text != null) {
			m_text.Update(dt);
		}
		if (m_text != null && m_nextButton != null)
		{
			m_nextButton.SetActive(m_text.IsAnimationDone);
		}
	}
		
	private static TransitionAnimationManager.OnFinishTransitionAnim sk;
	/// <summary>
	/// Called by the next button and twice at the end of initialisation. Text that is still typing
	/// is completed first; only a press on finished text moves m_textIndex.
	/// </summary>
	private void _OnNextButtonPress() {
		if (m_text.IsAnimationDone == false) {
			m_text.SkipAnimation();
		} else {
			m_textIndex++;

			// If m_currType matches none of the cases, the count stays at 1.
			int maxTextCount = 1;
			switch (m_currType) {
				case CGType.NORMAL:
					maxTextCount = Translator.s_cgTexts[m_cgTextIndex].Length;
					break;
				
				case CGType.BIRTHDAY:
					maxTextCount = Translator.s_cgBirthdayText[m_charIndex].Length;
					break;
				case CGType.SECOND:
					maxTextCount = Translator.s_cgSecondText[m_charIndex].Length;
					break;
				case CGType.THIRD:
					maxTextCount = Translator.s_cgThirdText[m_charIndex].Length;
					break;
			}

			// Past the last line, UI input is switched off and a black fade-in runs. The scene
			// change happens in its finish callback.
			if (m_textIndex >= maxTextCount) {
				UIManager.IsActive = false;
				TransitionAnimationManager.OnFinishTransitionAnim sk = delegate () {
					if (SceneManager.Instance != null) {
						SceneManager.Instance.ExitCurrentScene();
					}

					if (GameScene.Instance != null) {
						Debug.Log("ENABLE GameScene");
						UtilityLib.SafeSetActive(GameScene.Instance.Root, true);
					}
					if (SenpaiScene.Instance != null) {
						Debug.Log("ENABLE SenpaiScene");
						UtilityLib.SafeSetActive(SenpaiScene.Instance.Root, true);
					}
					if (CGScene.Instance != null) {
						Debug.Log("ENABLE CGSCENE");
						UtilityLib.SafeSetActive(CGScene.Instance.Root, true);
					}
					
					// Pending events open in this priority: s_newCGList, then s_newCGListTwo, then
					// s_newCGListThree, then s_newNoteList. Each CG request asks for CG 1, with
					// mode 2 or 3 for the later lists.
					if (GameParam.s_newCGList != null &&
						GameParam.s_newCGList.Count > 0) {
						GameParam.WillCloseMenu = true;
						SceneManager.Instance.SetCurrentSceneChild<CGEventScene>(
							GameParam.s_newCGList[0].CharacterIndex, 1);
					}
					else if (GameParam.s_newCGListTwo != null &&
						GameParam.s_newCGListTwo.Count > 0) {
						GameParam.WillCloseMenu = true;
						SceneManager.Instance.SetCurrentSceneChild<CGEventScene>(
							GameParam.s_newCGListTwo[0].CharacterIndex, 1, 2);
					}
					else if (GameParam.s_newCGListThree != null &&
						GameParam.s_newCGListThree.Count > 0) {
						GameParam.WillCloseMenu = true;
						SceneManager.Instance.SetCurrentSceneChild<CGEventScene>(
							GameParam.s_newCGListThree[0].CharacterIndex, 1, 3);
					}
					else if (GameParam.s_newNoteList != null && GameParam.s_newNoteList.Count > 0) {
						SceneManager.Instance.SetCurrentSceneChild<NoteEventScene>(
							GameParam.s_newNoteList[0].CharacterIndex, true);
					}
				};
				TransitionAnimationManager.StartTransition(
					TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, sk
				);
			} else {
				// The name popup is hidden before every line. It is shown again only when the line
				// names a speaker.
				m_nameMesh.transform.parent.gameObject.SetActive(false);

				string text = string.Empty;
				switch (m_currType) {
					case CGType.NORMAL:
						text = Translator.s_cgTexts[m_cgTextIndex][m_textIndex];
						break;
					
					case CGType.BIRTHDAY:
						text = Translator.s_cgBirthdayText[m_charIndex][m_textIndex];
						break;
					case CGType.SECOND:
						text = Translator.s_cgSecondText[m_charIndex][m_textIndex];
						break;
					case CGType.THIRD:
						text = Translator.s_cgThirdText[m_charIndex][m_textIndex];
						break;
				}

				// An empty line is the reveal cue. The CG fades in over 0.5, the characters and
				// the birthday group are hidden and the text box is cleared.
				if (text == string.Empty) {
					AnimationLib.LerpAlphaColorChange(m_cgSprite, 0, 1, 0.5f);
					if (m_cgSprite2 != null) {
						// Twin birthday case: the first CG slides left so that the second sprite
						// can fade in beside it.
						AnimationLib.LerpLocalPosGameObject(
							m_cgSprite.gameObject, Vector3.left * 625, 20f);
						AnimationLib.LerpAlphaColorChange(m_cgSprite2, 0, 1, 0.5f);
					}
					m_text.SetText(string.Empty);
					if (m_charObj != null) {
						m_charObj.SetActive(false);
					}
					if (m_bdayObj != null) {
						m_bdayObj.SetActive(false);
					}
				} else {
					// A line that starts with "@:" is spoken by this character, and one that
					// starts with "_:" by the player.
					if (text.Length > 1 && text[0] == '@' && text[1] == ':') {
						m_nameMesh.transform.parent.gameObject.SetActive(true);
						m_nameMesh.text = m_charName;
					}
					else if (text.Length > 1 && text[0] == '_' && text[1] == ':') {
						m_nameMesh.transform.parent.gameObject.SetActive(true);
						m_nameMesh.text = m_playerName;
					}

					// Text before the first colon becomes the speaker when the colon sits at index
					// 2 to 14. Example: "Mika: Hi" gives the name "Mika" and the text " Hi". For
					// "@:" and "_:" the colon sits at 1, so the name chosen above stays but the
					// prefix is still cut. A colon at 15 or later leaves the line whole.
					if (text.Contains(":")) {
						int index = text.IndexOf(":");

						if (index > 1 && index < 15) {
							m_nameMesh.transform.parent.gameObject.SetActive(true);
							m_nameMesh.text = text.Substring(0, index);
							// Only two-character prefixes are tried as a character index. Example:
							// "12:..." shows character 12's name when 12 is below
							// DataManager.MAN_NUMBER.
							if (index < 3) {
								int retIndex = -1;
								int.TryParse(m_nameMesh.text, out retIndex);
								if (retIndex >= 0 && retIndex < DataManager.MAN_NUMBER) {
									Character currChar = CharacterManager.Instance.CharacterList[retIndex];
									m_nameMesh.text = currChar.CharacterName;
								}
							}
						}

						if (index < 15) {
							text = text.Substring(index+1);
						}
					}
					// Birthday slides are checked against the line number before its text is
					// shown.
					if (m_currType == CGType.BIRTHDAY) {
						_CheckForBdayAnims(m_charIndex, m_textIndex);
					}
					// Every "@" and "_" in the line is replaced, not just the prefix.
					m_text.SetText(text.Replace("@", m_charName).Replace("_", m_playerName));
				}
			}
		}
	}

	/// <summary>
	/// Scales the prefab to 0.5 * aspect and raises every SVG renderer's sorting order by 5000 on
	/// the UI layer. It then adjusts the face for the equipped costume and plays the idle animation
	/// stored for charIndex. A null object is skipped.
	/// </summary>
	private void _InitializeCharPrefab(GameObject charObj, int charIndex, Character cRef) {
		if (charObj != null) {
			charObj.transform.localScale = Vector3.one * 0.5f * Main.Instance.AspectScale.x;
			SVGImporter.SVGRenderer[] sprites = charObj.GetComponentsInChildren<SVGImporter.SVGRenderer>();
			if (sprites != null) {
				foreach (SVGImporter.SVGRenderer sprite in sprites) {
					if (sprite == null) {
						continue;
					}
					sprite.sortingOrder += 5000;
					sprite.gameObject.layer = LayerMask.NameToLayer("UI");
				}
			}
			GameScenePrefabAdjustments.AdjustCharFaceByCostumeEquipped(charObj, charIndex);

			Animator anim = charObj.GetComponent<Animator>();
			if (anim != null) {
				anim.Play(CharacterManager.m_characterIdleAnimation[charIndex]);
			}
		}
	}

	private void _CheckForBdayAnims(int charIndex, int currIndex) {
		if (m_bdayAnims == null) {
			return;
		}

		switch (charIndex) {
			case 0:
				if (currIndex == 7) {
					m_bdayAnims[0].Resume();
				}
				else if (currIndex == 9) {
					m_bdayAnims[1].Resume();
				}
				break;
			case 2:
				if (currIndex == 10) {
					m_bdayAnims[0].Resume();
				}
				else if (currIndex == 13) {
					m_bdayAnims[1].Resume();
				}
				break;
			case 4:
				if (currIndex == 9) {
					m_bdayAnims[0].Resume();
				}
				else if (currIndex == 11) {
					m_bdayAnims[1].Resume();
				}
				break;
			case 5:
				if (currIndex == 6) {
					m_bdayAnims[0].Resume();
				}
				else if (currIndex == 8) {
					m_bdayAnims[1].Resume();
				}
				break;
			case 6:
				if (currIndex == 4) {
					m_bdayAnims[0].Resume();
				}
				else if (currIndex == 6) {
					m_bdayAnims[1].Resume();
				}
				break;
			case 7:
				if (currIndex == 10) {
					m_bdayAnims[0].Resume();
				}
				else if (currIndex == 13) {
					m_bdayAnims[1].Resume();
				}
				break;
			case 8:
				if (currIndex == 7) {
					m_bdayAnims[0].Resume();
				}
				else if (currIndex == 9) {
					m_bdayAnims[1].Resume();
				}
				break;
			case 10:
				if (currIndex == 6) {
					m_bdayAnims[0].Resume();
				}
				else if (currIndex == 10) {
					m_bdayAnims[1].Resume();
				}
				break;
			case 15:
				if (currIndex == 11) {
					m_bdayAnims[0].Resume();
				}
				else if (currIndex == 13) {
					m_bdayAnims[1].Resume();
				}
				break;
			case 16:
				if (currIndex == 13) {
					m_bdayAnims[0].Resume();
				}
				else if (currIndex == 15) {
					m_bdayAnims[1].Resume();
				}
				break;
			case 17:
				if (currIndex == 11) {
					m_bdayAnims[0].Resume();
				}
				else if (currIndex == 13) {
					m_bdayAnims[1].Resume();
				}
				break;
			case 18:
				if (currIndex == 7) {
					m_bdayAnims[0].Resume();
				}
				else if (currIndex == 9) {
					m_bdayAnims[1].Resume();
				}
				break;
			case 21:
				if (currIndex == 11) {
					m_bdayAnims[0].Resume();
				}
				else if (currIndex == 13) {
					m_bdayAnims[1].Resume();
				}
				break;
			case 23:
				if (currIndex == 8) {
					m_bdayAnims[0].Resume();
				}
				else if (currIndex == 10) {
					m_bdayAnims[1].Resume();
				}
				break;
			case 29:
				if (currIndex == 10) {
					m_bdayAnims[0].Resume();
				}
				else if (currIndex == 12) {
					m_bdayAnims[1].Resume();
				}
				break;
			case 3:
				if (currIndex == 6) {
					m_bdayAnims[0].Resume();
				}
				else if (currIndex == 8) {
					m_bdayAnims[1].Resume();
				}
				break;
			case 11:
				if (currIndex == 9) {
					m_bdayAnims[0].Resume();
				}
				else if (currIndex == 11) {
					m_bdayAnims[1].Resume();
				}
				break;
			case 12:
				if (currIndex == 7) {
					m_bdayAnims[0].Resume();
				}
				else if (currIndex == 10) {
					m_bdayAnims[1].Resume();
				}
				break;
			case 14:
				if (currIndex == 9) {
					m_bdayAnims[0].Resume();
				}
				else if (currIndex == 12) {
					m_bdayAnims[1].Resume();
				}
				break;
			case 20:
				if (currIndex == 8) {
					m_bdayAnims[0].Resume();
				}
				else if (currIndex == 11) {
					m_bdayAnims[1].Resume();
				}
				break;
			case 26:
				if (currIndex == 9) {
					m_bdayAnims[0].Resume();
				}
				else if (currIndex == 11) {
					m_bdayAnims[1].Resume();
				}
				break;
			case 22:
				if (currIndex == 10) {
					m_bdayAnims[0].Resume();
				}
				else if (currIndex == 12) {
					m_bdayAnims[1].Resume();
				}
				break;
			case 25:
				if (currIndex == 13) {
					m_bdayAnims[0].Resume();
				}
				else if (currIndex == 15) {
					m_bdayAnims[1].Resume();
				}
				break;
			case 9:
				if (currIndex == 8) {
					m_bdayAnims[0].Resume();
				}
				else if (currIndex == 10) {
					m_bdayAnims[1].Resume();
				}
				break;
			case 19:
				if (currIndex == 10) {
					m_bdayAnims[0].Resume();
				}
				else if (currIndex == 12) {
					m_bdayAnims[1].Resume();
				}
				break;
			case 1:
				if (currIndex == 9) {
					m_bdayAnims[0].Resume();
				}
				else if (currIndex == 11) {
					m_bdayAnims[1].Resume();
				}
				break;
			case 13:
				if (currIndex == 11) {
					m_bdayAnims[0].Resume();
				}
				else if (currIndex == 13) {
					m_bdayAnims[1].Resume();
				}
				break;
			case 27:
				if (currIndex == 7) {
					m_bdayAnims[0].Resume();
				}
				else if (currIndex == 9) {
					m_bdayAnims[1].Resume();
				}
				break;
			case 28:
				if (currIndex == 9) {
					m_bdayAnims[0].Resume();
				}
				else if (currIndex == 11) {
					m_bdayAnims[1].Resume();
				}
				break;
			case 30:
				if (currIndex == 8) {
					m_bdayAnims[0].Resume();
				}
				else if (currIndex == 10) {
					m_bdayAnims[1].Resume();
				}
				break;
			case 31:
				if (currIndex == 13) {
					m_bdayAnims[0].Resume();
				}
				else if (currIndex == 15) {
					m_bdayAnims[1].Resume();
				}
				break;
			case 32:
				if (currIndex == 5) {
					m_bdayAnims[0].Resume();
				}
				else if (currIndex == 7) {
					m_bdayAnims[1].Resume();
				}
				break;
			case 33:
				if (currIndex == 9) {
					m_bdayAnims[0].Resume();
				}
				else if (currIndex == 11) {
					m_bdayAnims[1].Resume();
				}
				break;
				
			default:
				break;
		}
	}

	/// <summary>
	/// Picks two companion characters for the birthday character, or 0 and 1 when it is not listed.
	/// The first sits directly under root and the second under its own offset parent. Character 12
	/// also adds character 23 beside the second.
	/// </summary>
	private void _InitializeBdayPrefab(GameObject root) {
		if (root == null) {
			return;
		}
		int charIndex1 = 0;
		int charIndex2 = 1;

		switch (m_charIndex) {
			case 0:
				charIndex1 = 23;
				charIndex2 = 8;
				break;
			case 2:
				charIndex1 = 19;
				charIndex2 = 5;
				break;
			case 4:
				charIndex1 = 12;
				charIndex2 = 1;
				break;
			case 5:
				charIndex1 = 2;
				charIndex2 = 7;
				break;
			case 6:
				charIndex1 = 2;
				charIndex2 = 9;
				break;
			case 7:
				charIndex1 = 21;
				charIndex2 = 1;
				break;
			case 8:
				charIndex1 = 14;
				charIndex2 = 0;
				break;
			case 10:
				charIndex1 = 22;
				charIndex2 = 28;
				break;
			case 15:
				charIndex1 = 20;
				charIndex2 = 18;
				break;
			case 16:
				charIndex1 = 13;
				charIndex2 = 17;
				break;
			case 17:
				charIndex1 = 16;
				charIndex2 = 25;
				break;
			case 18:
				charIndex1 = 14;
				charIndex2 = 20;
				break;
			case 21:
				charIndex1 = 13;
				charIndex2 = 14;
				break;
			case 23:
				charIndex1 = 12;
				charIndex2 = 4;
				break;
			case 29:
				charIndex1 = 10;
				charIndex2 = 28;
				break;
			case 3:
				charIndex1 = 7;
				charIndex2 = 12;
				break;
			case 11:
				charIndex1 = 1;
				charIndex2 = 25;
				break;
			case 12:
				charIndex1 = 4;
				charIndex2 = 24;
				break;
			case 14:
				charIndex1 = 18;
				charIndex2 = 21;
				break;
			case 20:
				charIndex1 = 30;
				charIndex2 = 18;
				break;
			case 26:
				charIndex1 = 4;
				charIndex2 = 13;
				break;
			case 22:
				charIndex1 = 7;
				charIndex2 = 10;
				break;
			case 25:
				charIndex1 = 31;
				charIndex2 = 11;
				break;
			case 9:
				charIndex1 = 19;
				charIndex2 = 27;
				break;
			case 19:
				charIndex1 = 9;
				charIndex2 = 2;
				break;
			case 1:
				charIndex1 = 11;
				charIndex2 = 4;
				break;
			case 13:
				charIndex1 = 26;
				charIndex2 = 16;
				break;
			case 27:
				charIndex1 = 24;
				charIndex2 = 9;
				break;
			case 28:
				charIndex1 = 10;
				charIndex2 = 29;
				break;
			case 30:
				charIndex1 = 20;
				charIndex2 = 18;
				break;
			case 31:
				charIndex1 = 25;
				charIndex2 = 30;
				break;
			case 32:
				charIndex1 = 16;
				charIndex2 = 15;
				break;
			case 33:
				charIndex1 = 5;
				charIndex2 = 14;
				break;
				
			default:
				break;
		}

		#region Positions
		float aSpectScale = Main.Instance.AspectScale.x;
		#endregion Positions

		Character char1 = 
			CharacterManager.Instance.CharacterList[charIndex1];
		GameObject char1Obj = 
			ResourceLoader.GetResource(char1.GetCharacterPrefabID(), true);
		_InitializeCharPrefab(char1Obj, charIndex1, char1);
		char1Obj.transform.parent = root.transform;

		GameObject cgParent2 = new GameObject();
		cgParent2.transform.parent = root.transform;

		Character char2 = 
			CharacterManager.Instance.CharacterList[charIndex2];
		GameObject char2Obj = 
			ResourceLoader.GetResource(char2.GetCharacterPrefabID(), true);
		_InitializeCharPrefab(char2Obj, charIndex2, char2);
		char2Obj.transform.parent = cgParent2.transform;

		if (m_charIndex == 12) {
			GameObject cgParent3 = new GameObject();
			cgParent3.transform.parent = char2Obj.transform;

			Character char3 = 
				CharacterManager.Instance.CharacterList[23];
			GameObject char3Obj = 
				ResourceLoader.GetResource(char3.GetCharacterPrefabID(), true);
			_InitializeCharPrefab(char3Obj, 23, char3);
			char3Obj.transform.parent = cgParent3.transform;
			
			// Character 23 sits 380 * aspect to the left of the second companion.
			cgParent3.transform.localPosition = Vector3.left * 380 * aSpectScale;
			cgParent3.transform.localScale = Vector3.one;
		}

		// The second companion is placed at 457 * aspect to the right. It is lowered by 175 when
		// it is character 8, and moved to 787 for character 12 to make room for the third figure.
		if (charIndex2 == 8) {
			cgParent2.transform.localPosition = 
				new Vector3(457 * aSpectScale, -175 * aSpectScale, 0);
		}
		else if (m_charIndex == 12) {
			cgParent2.transform.localPosition = Vector3.right * 787 * aSpectScale;
		}
		else {
			cgParent2.transform.localPosition = 
				Vector3.right * 457 * aSpectScale;
		}

		// Each slide is created while root sits at the start of its segment: the first covers -450
		// to -215 and the second -215 to -70, both times aspect. Root then goes back to -450 so
		// the group starts off to the left.
		root.transform.localPosition = 
			Vector3.left * 450 * aSpectScale;
		AnimationBehavior lerp1 = AnimationLib.LerpLocalPosGameObject(
			root, Vector3.left * 215 * aSpectScale, 0.5f
			);
		// Paused until _CheckForBdayAnims resumes it. The order of the Add calls fixes indices 0
		// and 1.
		lerp1.Pause();
		m_bdayAnims.Add(lerp1);

		root.transform.localPosition = Vector3.left * 215 * aSpectScale;
		AnimationBehavior lerp2 = AnimationLib.LerpLocalPosGameObject(
			root, Vector3.left * 70 * aSpectScale, 0.5f
			);
		lerp2.Pause();
		m_bdayAnims.Add(lerp2);

		// The negative x mirrors the group horizontally, and its size becomes 0.4 * aspect.
		root.transform.localScale = 
			new Vector3(-0.8f, 0.8f, 0.8f) * 0.5f * Main.Instance.AspectScale.x;

		root.transform.localPosition = Vector3.left * 450 * aSpectScale;
	}
}
