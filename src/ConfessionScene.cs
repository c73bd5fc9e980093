/*
 * Runs a confession minigame for one character chosen by index. The player rubs the character's
 * picture to fill a charge bar, which earns a heart level saved through WinterChristmasData. At
 * three hearts the player can confess, page through a confession text, watch a ring animation and
 * tap to kiss. _InitializeScene reads the index, the saved hearts and the current boyfriend, finds
 * each needed child of the ConfessionRoot prefab by path, and picks the starting State. Each
 * frame, _UpdateScene runs a per-state step, then _UpdateInput, then _RubbingAnimations. Touch
 * handling, button callbacks and chained AnimationBehavior onEnd delegates move the scene through
 * the State values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using SVGImporter;
using System.Text.RegularExpressions;

using PRIRORA.Animation;
using PRIRORA.UI;

/// <summary>
/// A Scene subclass driven through LoadResources, HasLoadedResources, _InitializeScene,
/// _UpdateScene and _DisposeScene. The static Instance exposes the live scene once initialization
/// has run.
/// </summary>
public class ConfessionScene : Scene
{
	#region Statics

	/// <summary>
	/// Stays null until _InitializeScene gets past its parameter check and reaches its last steps.
	/// </summary>
	static public ConfessionScene Instance { get { return m_instance; } }
	static private ConfessionScene m_instance = null;

	#endregion

	/// <summary>
	/// Loads nothing itself. The prefab, sprites and vector assets are fetched from ResourceLoader
	/// during initialization.
	/// </summary>
	public override void LoadResources()
	{
	}

	/// <summary>
	/// Readiness follows the shared ResourceLoader as a whole, not any request made by this scene.
	/// </summary>
	public override bool HasLoadedResources()
	{
		return ResourceLoader.HasFinishedLoading;
	}

	#region Scene Interface

	/// <summary>
	/// Reports ready only when the instance is set and the root prefab was found. An empty
	/// parameter array or a missing prefab leaves one of them null.
	/// </summary>
	protected override bool _HasInitializeScene()
	{
		if(m_instance != null && m_rootObj != null)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Expects param[0] to be a boxed int holding the character index; any other type throws at the
	/// cast.
	/// </summary>
	protected override void _InitializeScene(params object[] param)
	{
		// With no parameters the method returns before setting Instance, so _HasInitializeScene
		// keeps returning false.
		if(param.Length < 1)
		{
			return;
		}
		m_senpaiIndex = (int)param[0];
		// Saved count of confession hearts for this character; it is written back whenever this
		// scene changes it.
		m_currentHeartLevel = WinterChristmasData.GetConfessionHearts(m_senpaiIndex);
		// The checks below treat -1 as no boyfriend, matching the field's default.
		m_currentBoyfriend = WinterChristmasData.GetBoyfriendIndex();

		m_rootObj = ResourceLoader.GetResource(PrefabID.ConfessionRoot);

		if(m_rootObj != null)
		{
			UILib.AutoPositionOnScreen(m_rootObj);

			// Each full-screen sprite is scaled to Screen.width by Screen.height so it can span
			// the screen at any resolution.
			UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("bg"), new Vector3(Screen.width, Screen.height, 1f));
			UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("cover"), new Vector3(Screen.width, Screen.height, 1f));
			UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("whiteCover"), new Vector3(Screen.width, Screen.height, 1f));

			m_cover = m_rootObj.transform.FindChild("cover");
			m_whiteCover = m_rootObj.transform.FindChild("whiteCover");

			m_resultsSet = m_rootObj.transform.FindChild("MIDDLE_CENTER/ResultSet");
			if(m_resultsSet != null)
			{
				// Pre-fills the filled-heart images in the results popup: level 1 fills the first
				// slot and level 2 fills both.
				if(m_currentHeartLevel >= 1)
				{
					UtilityLib.SafeSetActive(m_resultsSet.FindChild("heartSet/1/1"), true);
				}
				if(m_currentHeartLevel >= 2)
				{
					UtilityLib.SafeSetActive(m_resultsSet.FindChild("heartSet/2/2"), true);
				}
			}

			m_bgColor = m_rootObj.transform.FindChild("bg").GetComponent<SpriteRenderer>();
			// Only the current boyfriend keeps a third heart. Anyone else at 3 drops to 2, and
			// that lower value is saved at once, so the tint and bars below use 2.
			if(m_currentHeartLevel >= 3 && m_currentBoyfriend != m_senpaiIndex)
			{
				m_currentHeartLevel = 2;
				WinterChristmasData.SetConfessionHearts(m_senpaiIndex, 2);
			}
			// Background tint follows the level; a value outside 0..3 leaves the prefab's colour
			// as it is.
			switch(m_currentHeartLevel)
			{
				case 0:
				{
					m_bgColor.color = m_default;
				} break;
				case 1:
				{
					m_bgColor.color = m_level1;
				} break;
				case 2:
				{
					m_bgColor.color = m_level2;
				} break;
				case 3:
				{
					m_bgColor.color = m_level3;
				} break;
			}

			// The boyfriend gets the boyfriend tint, overriding the one just chosen, and sees a
			// ring icon in place of the level counter.
			if(m_currentBoyfriend == m_senpaiIndex)
			{
				m_bgColor.color = m_bfColor;
				UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("UPPER_CENTER/header/level").gameObject, false);
				UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("UPPER_CENTER/header/ring").gameObject, true);
			}

			m_ring = m_rootObj.transform.FindChild("LOWER_RIGHT/ring");

			m_warningSet = m_rootObj.transform.FindChild("MIDDLE_CENTER/WarningSet");
			// When a boyfriend exists, the warning panel shows that character's first headgear
			// graphic, so that character needs at least one headgear list with an entry.
			if(m_currentBoyfriend != -1)
			{
				SVGAssetID curBFAssetId = CharacterManager.Instance.GetCharacterFromIndex(m_currentBoyfriend).CharacterHeadGearList[0][0];
				m_warningSet.FindChild("chibi").GetComponent<SVGRenderer>().vectorGraphics = ResourceLoader.GetResource(curBFAssetId);
			}

			m_confessSet = m_rootObj.transform.FindChild("UPPER_CENTER/text_space");
			m_popupSet = m_rootObj.transform.FindChild("MIDDLE_CENTER/PopupSet");

			m_CGSpot = m_rootObj.transform.FindChild("LOWER_CENTER/cg_spot");
			if(m_CGSpot != null)
			{
				m_eyesSpot = m_CGSpot.FindChild("eyes_closed");
				m_kissSpot = m_CGSpot.FindChild("kiss_face");
			}
			// _InsertSenpaiCG uses m_CGSpot, m_eyesSpot and m_kissSpot, so it must run after the
			// lookups just above.
			_InsertSenpaiCG();

			m_heartSparkles = m_rootObj.transform.FindChild("MIDDLE_CENTER/heartsSparkles");
			m_ringSparkles = m_rootObj.transform.FindChild("MIDDLE_CENTER/ringSparkles");
			m_hearts = m_rootObj.transform.FindChild("MIDDLE_CENTER/hearts");

			m_snowRoot = m_rootObj.transform.FindChild("MIDDLE_CENTER/snowRoot");
			m_bfSparkles = m_rootObj.transform.FindChild("MIDDLE_CENTER/bfSparkles");
			// Snow shows once at least one heart exists; for the boyfriend it is swapped for the
			// boyfriend sparkles.
			if(m_currentHeartLevel != 0)
			{
				UtilityLib.SafeSetActive(m_snowRoot, true);
				AnimationLib.AddSparkleAnimations(m_snowRoot.gameObject, 1f, 3f);
			}
			if(m_currentBoyfriend == m_senpaiIndex)
			{
				UtilityLib.SafeSetActive(m_snowRoot, false);
				UtilityLib.SafeSetActive(m_bfSparkles, true);
				AnimationLib.AddSparkleAnimations(m_bfSparkles.gameObject, 1f, 3f);
			}

			// Pool of heart sprites that _RubbingEffects reuses in turn while the finger drags.
			m_heartsForRubbing = m_rootObj.transform.FindChild("STORAGE/Hearts");

			m_textSpace = m_rootObj.transform.FindChild("LOWER_CENTER/text_space");

			// Builds the three-slot bar and heart lists and lights the right slot. Example, level
			// 2 on a same-day revisit: slots 0 and 1 are hidden when visited, then at i = 2 the
			// else branch re-shows slot 1, the last heart earned. On a new day, slot 2's bar shows
			// with its heart hidden, ready to fill. At level 3 no index matches, so all three
			// slots are hidden.
			for(int i = 0; i < 3; ++i)
			{
				// colored_bars and heart each need at least three children, since later code
				// indexes slot 2 directly.
				m_barList.Add(m_rootObj.transform.FindChild("UPPER_CENTER/header/bar/colored_bars").GetChild(i));
				m_heartList.Add(m_rootObj.transform.FindChild("UPPER_CENTER/header/bar/heart").GetChild(i));
				if(i == m_currentHeartLevel)
				{
					if(WinterChristmasData.NewSLMisNewDay(m_senpaiIndex) || m_currentHeartLevel == 0)
					{
						UtilityLib.SafeSetActive(m_heartList[i].gameObject, false);
						UtilityLib.SafeSetActive(m_barList[i].gameObject, true);
					}
					else
					{
						// Level 0 never reaches this branch because the outer test sends it to the
						// first branch; the guards keep i - 1 inside the lists.
						if(i - 1 >= 0 && i - 1 < m_heartList.Count)
						{
							UtilityLib.SafeSetActive(m_heartList[i - 1].gameObject, true);
						}
						if(i - 1 >= 0 && i - 1 < m_barList.Count)
						{
							UtilityLib.SafeSetActive(m_barList[i - 1].gameObject, true);
						}
					}
				}
				else
				{
					UtilityLib.SafeSetActive(m_barList[i].gameObject, false);
					UtilityLib.SafeSetActive(m_heartList[i].gameObject, false);
				}
			}
			// The boyfriend always shows the full third slot.
			if(m_currentBoyfriend == m_senpaiIndex)
			{
				UtilityLib.SafeSetActive(m_heartList[2].gameObject, true);
				UtilityLib.SafeSetActive(m_barList[2].gameObject, true);
			}

			m_fingerGuide = m_rootObj.transform.FindChild("MIDDLE_CENTER/fingerGuide");

			m_barCover = m_rootObj.transform.FindChild("UPPER_CENTER/header/bar/bar_inner");
			m_barMoving = m_rootObj.transform.FindChild("UPPER_CENTER/header/bar/bar_inner_moving");

			m_header = m_rootObj.transform.FindChild("UPPER_CENTER/header");
			m_confessionHeader = m_rootObj.transform.FindChild("UPPER_CENTER/confession");

			m_backButton = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
			// The back button and the bottom cancel button both leave the scene through
			// _OnPressCancel.
			UIButton backButton = UILib.AddDefaultButton(m_backButton, _OnPressCancel);
			backButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BackButtonPress), null);
			// The popup OK and the results OK button share _OnPressOK. It chooses between exiting
			// and the boyfriend view by comparing the boyfriend index.
			UIButton popup = UILib.AddDefaultButton(m_popupSet.FindChild("ok"), _OnPressOK);
			popup.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress), null);
			TextMeshPro popupText = m_popupSet.FindChild("ok/text").GetComponent<TextMeshPro>();
			if(popupText != null)
			{
				// Each localized label set up here is also kept in m_tmpList; this class only adds
				// to that list.
				m_tmpList.Add(popupText);
				popupText.text = Translator.Translate(Translator.WordType.OK);
			}

			m_okButton = m_rootObj.transform.FindChild("LOWER_CENTER/buttons/ok");
			UIButton btn_ok = UILib.AddDefaultButton(m_okButton, _OnPressOK);
			btn_ok.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress), null);
			TextMeshPro btn_okTMP = m_okButton.transform.FindChild("text").GetComponent<TextMeshPro>();
			if(btn_okTMP != null)
			{
				m_tmpList.Add(btn_okTMP);
				btn_okTMP.text = Translator.Translate(Translator.WordType.OK);
			}

			m_cancelButton = m_rootObj.transform.FindChild("LOWER_CENTER/buttons/cancel");
			UIButton btn_cancel = UILib.AddDefaultButton(m_cancelButton, _OnPressCancel);
			btn_cancel.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress), null);
			TextMeshPro btn_cancelTMP = m_cancelButton.transform.FindChild("text").GetComponent<TextMeshPro>();
			if(btn_cancelTMP != null)
			{
				m_tmpList.Add(btn_cancelTMP);
				btn_cancelTMP.text = Translator.Translate(Translator.WordType.CANCEL);
			}

			m_confessButton = m_rootObj.transform.FindChild("LOWER_CENTER/buttons/confess");
			UIButton btn_confess = UILib.AddDefaultButton(m_confessButton, _OnPressConfess);
			btn_confess.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress), null);
			TextMeshPro btn_confessTMP = m_confessButton.transform.FindChild("text").GetComponent<TextMeshPro>();
			if(btn_confessTMP != null)
			{
				m_tmpList.Add(btn_confessTMP);
				btn_confessTMP.text = Translator.Translate(Translator.WordType.EXTRA317);
			}

			m_replayButton = m_rootObj.transform.FindChild("LOWER_CENTER/buttons/replay");
			UIButton btn_replay = UILib.AddDefaultButton(m_replayButton, _OnPressReplay);
			btn_replay.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress), null);
			TextMeshPro btn_replayTMP = m_replayButton.transform.FindChild("text").GetComponent<TextMeshPro>();
			if(btn_replayTMP != null)
			{
				m_tmpList.Add(btn_replayTMP);
				btn_replayTMP.text = Translator.Translate(Translator.WordType.SCHOOLFEST11);
			}

			// Only the boyfriend starts with the button that replays the confession.
			if(m_currentBoyfriend == m_senpaiIndex)
			{
				UtilityLib.SafeSetActive(m_replayButton.gameObject, true);
			}

			// m_text and m_confessionText receive the same strings throughout: one through UIText,
			// the other directly on the TextMeshPro.
			m_text = new UIText(m_rootObj.transform.FindChild("LOWER_CENTER/text_space/text2"), UIText.AnimType.NONE);
			m_confessionText = m_rootObj.transform.FindChild("LOWER_CENTER/text_space/text").GetComponent<TextMeshPro>();
			if(m_confessionText != null)
			{
				m_tmpList.Add(m_confessionText);
				m_confessionText.text = string.Empty;
			}

			m_heartsText = m_rootObj.transform.FindChild("UPPER_CENTER/header/level/text").GetComponent<TextMeshPro>();
			if(m_heartsText != null)
			{
				m_tmpList.Add(m_heartsText);
				// Shows, for example, 1/3 for one heart.
				m_heartsText.text = m_currentHeartLevel + "/3";
			}

			TextMeshPro levelTMP = m_rootObj.transform.FindChild("UPPER_CENTER/header/headerIcon/text").GetComponent<TextMeshPro>();
			if(levelTMP != null)
			{
				m_tmpList.Add(levelTMP);
				levelTMP.text = Translator.Translate(Translator.WordType.INTERACTION19);
			}

			TextMeshPro confessionTMP = m_rootObj.transform.FindChild("UPPER_CENTER/header/confession/text").GetComponent<TextMeshPro>();
			if(confessionTMP != null)
			{
				m_tmpList.Add(confessionTMP);
				confessionTMP.text = Translator.Translate(Translator.WordType.EXTRA318);
			}
			TextMeshPro confetTMP = m_rootObj.transform.FindChild("UPPER_CENTER/confession/confession/text").GetComponent<TextMeshPro>();
			if(confetTMP != null)
			{
				m_tmpList.Add(confetTMP);
				confetTMP.text = Translator.Translate(Translator.WordType.EXTRA318);
			}

			TextMeshPro rank1TMP = m_resultsSet.FindChild("ribbon/text").GetComponent<TextMeshPro>();
			if(rank1TMP != null)
			{
				m_tmpList.Add(rank1TMP);
				rank1TMP.text = Translator.Translate(Translator.WordType.EXTRA319);
			}
			TextMeshPro rank2TMP = m_resultsSet.FindChild("text").GetComponent<TextMeshPro>();
			if(rank2TMP != null)
			{
				m_tmpList.Add(rank2TMP);
				string rank2Sentence1 = Translator.Translate(Translator.WordType.EXTRA320);
				string rank2Sentence2 = Translator.Translate(Translator.WordType.EXTRA321);
				string rank2Sentence3 = Translator.Translate(Translator.WordType.EXTRA322);
				rank2TMP.text = rank2Sentence1 + "\n\n" + rank2Sentence2 + "\n\n" + rank2Sentence3;
			}

			TextMeshPro rank3LevelTMP = m_resultsSet.FindChild("level/text").GetComponent<TextMeshPro>();
			if(rank3LevelTMP != null)
			{
				m_tmpList.Add(rank3LevelTMP);
				//				Hearts needed is the (MAX - current)
				rank3LevelTMP.text = (2 - m_currentHeartLevel).ToString();
			}
			
			// The rival warning is filled in only when a different character is the boyfriend. Its
			// (name) placeholders take the boyfriend's name twice and this character's name once.
			if(m_currentBoyfriend != -1 && m_currentBoyfriend != m_senpaiIndex)
			{
				TextMeshPro warningTitleTMP = m_warningSet.FindChild("ribbon/text").GetComponent<TextMeshPro>();
				if(warningTitleTMP != null)
				{
					m_tmpList.Add(warningTitleTMP);
					warningTitleTMP.text = Translator.Translate(Translator.WordType.EXTRA323);
				}
				TextMeshPro warningTextTMP = m_warningSet.FindChild("text").GetComponent<TextMeshPro>();
				if(warningTextTMP != null)
				{
					m_tmpList.Add(warningTextTMP);
					string warnText1 = Translator.Translate(Translator.WordType.EXTRA324).Replace("(name)", CharacterManager.Instance.GetCharacterFromIndex(m_currentBoyfriend).CharacterName);
					string warnText2 = Translator.Translate(Translator.WordType.EXTRA325).Replace("(name)", CharacterManager.Instance.GetCharacterFromIndex(m_currentBoyfriend).CharacterName);
					string warnText3 = Translator.Translate(Translator.WordType.EXTRA326).Replace("(name)", CharacterManager.Instance.GetCharacterFromIndex(m_senpaiIndex).CharacterName);
					warningTextTMP.text = warnText1 + " " + warnText2 + "\n\n" + warnText3;
				}
			}

			// Text for the confession panel that opens when a confession is allowed; its (name)
			// placeholder takes this character's name.
			TextMeshPro thanksTMP = m_confessSet.FindChild("confession/text").GetComponent<TextMeshPro>();
			if(thanksTMP != null)
			{
				m_tmpList.Add(thanksTMP);
				thanksTMP.text = Translator.Translate(Translator.WordType.EXTRA318) + "!";
			}
			TextMeshPro confessTMP = m_confessSet.FindChild("text").GetComponent<TextMeshPro>();
			if(confessTMP != null)
			{
				m_tmpList.Add(confessTMP);
				string confessText1 = Translator.Translate(Translator.WordType.EXTRA327);
				string confessText2 = Translator.Translate(Translator.WordType.EXTRA328).Replace("(name)", CharacterManager.Instance.GetCharacterFromIndex(m_senpaiIndex).CharacterName);
				confessTMP.text = confessText1 + "\n\n" + confessText2;
			}

			TextMeshPro warningTMP = m_confessSet.FindChild("warning").GetComponent<TextMeshPro>();
			if(warningTMP != null)
			{
				m_tmpList.Add(warningTMP);
				warningTMP.text = Translator.Translate(Translator.WordType.EXTRA329);
			}

			// Labels for the popup shown after the kiss, whose OK button runs _OnPressOK.
			TextMeshPro warning2TitleTMP = m_popupSet.FindChild("popup/title").GetComponent<TextMeshPro>();
			if(warning2TitleTMP != null)
			{
				m_tmpList.Add(warning2TitleTMP);
				warning2TitleTMP.text = Translator.Translate(Translator.WordType.TUTLABEL4);
			}
			TextMeshPro warning2TMP = m_popupSet.FindChild("popup/text").GetComponent<TextMeshPro>();
			if(warning2TMP != null)
			{
				m_tmpList.Add(warning2TMP);
				warning2TMP.text = Translator.Translate(Translator.WordType.EXTRA330).Replace("(name)", CharacterManager.Instance.GetCharacterFromIndex(m_senpaiIndex).CharacterName);
			}
		}

		// Fades in from black only when no other transition type came before this scene.
		if(TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE)
		{
			TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
		}

		// Defaults to first-time rubbing. It is replaced by REPLAY when today's heart is already
		// earned or the character is the boyfriend.
		m_state = State.LOVEMODE_RUBBING;
		// On a same-day revisit with hearts, only slot level - 1 stays lit (for example, level 2
		// shows slot 1). Rubbing then replays a line without adding a heart.
		if(!WinterChristmasData.NewSLMisNewDay(m_senpaiIndex) && m_currentHeartLevel > 0)
		{
			for(int i = 0; i < 3; ++i)
			{
				if(m_currentHeartLevel - 1 == i)
				{
					UtilityLib.SafeSetActive(m_heartList[i].gameObject, true);
					UtilityLib.SafeSetActive(m_barList[i].gameObject, true);
				}
				else if(m_currentHeartLevel == 0)
				{
					UtilityLib.SafeSetActive(m_barList[0].gameObject,  true);
				}
				else
				{
					UtilityLib.SafeSetActive(m_heartList[i].gameObject, false);
					UtilityLib.SafeSetActive(m_barList[i].gameObject, false);
				}
			}
			m_state = State.LOVEMODE_REPLAY;
		}
		// Checked last, so the boyfriend always ends in REPLAY with the third slot shown, on any
		// day.
		if(m_currentBoyfriend == m_senpaiIndex)
		{
			UtilityLib.SafeSetActive(m_heartList[2].gameObject, true);
			UtilityLib.SafeSetActive(m_barList[2].gameObject, true);
			m_state = State.LOVEMODE_REPLAY;
		}
		
		// Set near the end, so _HasInitializeScene cannot report ready while the references above
		// are still being gathered.
		m_instance = this;
		TransitionAnimationManager.SetLoadingPopupActive(false);
		// Cleared here and set again in _DisposeScene, so the flag is false while this scene is
		// live.
		GameParam.WillReset = false;
	}

	/// <summary>
	/// Only flips GameParam.WillReset; Instance and the created objects are not touched.
	/// </summary>
	protected override void _DisposeScene()
	{
		GameParam.WillReset = true;
	}

	/// <summary>
	/// Fills the three stacked sprites of the character picture for m_senpaiIndex. It then hides
	/// the closed-eyes and kiss overlays until rubbing or the kiss sequence turns them on.
	/// </summary>
	private void _InsertSenpaiCG()
	{
		// The blush reference is looked up once and kept across calls.
		if(m_CGblush == null)
		{
			m_CGblush = m_rootObj.transform.FindChild("LOWER_CENTER/cg_spot/blush");
		}
		// The blush starts hidden; this class only hides it and moves it.
		UtilityLib.SafeSetActive(m_CGblush, false);

		Sprite cg = null;
		Sprite eyes = null;
		Sprite kiss = null;
		// Indices 0 to 33 each map to one character's confession picture, closed-eyes overlay and
		// kiss face. Some cases also move the blush to fit that picture. An index outside this
		// range leaves all three sprites null.
		switch(m_senpaiIndex)
		{
			case 0:
			{
				cg = ResourceLoader.GetResource(SpriteID.NERD_Confession_CG);
				eyes = ResourceLoader.GetResource(SpriteID.NERD_Interaction_CG_Eyes);
				kiss = ResourceLoader.GetResource(SpriteID.NERD_Confession_CG_Kiss);
			} break;
			case 1:
			{
				cg = ResourceLoader.GetResource(SpriteID.YOUNG_Confession_CG);
				eyes = ResourceLoader.GetResource(SpriteID.YOUNG_Interaction_CG_Eyes);
				kiss = ResourceLoader.GetResource(SpriteID.YOUNG_Confession_CG_Kiss);

				m_CGblush.localPosition = new Vector3(5f, 240f, 0f);
			} break;
			case 2:
			{
				cg = ResourceLoader.GetResource(SpriteID.LAZY_Confession_CG);
				eyes = ResourceLoader.GetResource(SpriteID.LAZY_Interaction_CG_Eyes);
				kiss = ResourceLoader.GetResource(SpriteID.LAZY_Confession_CG_Kiss);
			} break;
			case 3:
			{
				cg = ResourceLoader.GetResource(SpriteID.ART_Confession_CG);
				eyes = ResourceLoader.GetResource(SpriteID.ART_Interaction_CG_Eyes);
				kiss = ResourceLoader.GetResource(SpriteID.ART_Confession_CG_Kiss);
			} break;
			case 4:
			{
				cg = ResourceLoader.GetResource(SpriteID.FESTIVAL_Confession_CG);
				eyes = ResourceLoader.GetResource(SpriteID.FESTIVAL_Interaction_CG_Eyes);
				kiss = ResourceLoader.GetResource(SpriteID.FESTIVAL_Confession_CG_Kiss);
			} break;
			case 5:
			{
				cg = ResourceLoader.GetResource(SpriteID.SCIENCE_Confession_CG);
				eyes = ResourceLoader.GetResource(SpriteID.SCIENCE_Interaction_CG_Eyes);
				kiss = ResourceLoader.GetResource(SpriteID.SCIENCE_Confession_CG_Kiss);
			} break;
			case 6:
			{
				cg = ResourceLoader.GetResource(SpriteID.GAMER_Confession_CG);
				eyes = ResourceLoader.GetResource(SpriteID.GAMER_Interaction_CG_Eyes);
				kiss = ResourceLoader.GetResource(SpriteID.GAMER_Confession_CG_Kiss);
			} break;
			case 7:
			{
				cg = ResourceLoader.GetResource(SpriteID.GOURMET_Confession_CG);
				eyes = ResourceLoader.GetResource(SpriteID.GOURMET_Interaction_CG_Eyes);
				// Only this character's eyes overlay is shifted, 17 units left within its parent.
				m_eyesSpot.localPosition = new Vector3(-17f, 0f, 0f);
				kiss = ResourceLoader.GetResource(SpriteID.GOURMET_Confession_CG_Kiss);
				m_CGblush.localPosition = new Vector3(15f, 250f, 0f);
			} break;
			case 8:
			{
				cg = ResourceLoader.GetResource(SpriteID.DELINQUENT_Confession_CG);
				eyes = ResourceLoader.GetResource(SpriteID.DELINQUENT_Interaction_CG_Eyes);
				kiss = ResourceLoader.GetResource(SpriteID.DELINQUENT_Confession_CG_Kiss);

			} break;
			case 9:
			{
				cg = ResourceLoader.GetResource(SpriteID.BASKETBALL_Confession_CG);
				eyes = ResourceLoader.GetResource(SpriteID.BASKETBALL_Interaction_CG_Eyes);
				kiss = ResourceLoader.GetResource(SpriteID.BASKETBALL_Confession_CG_Kiss);
			} break;
			case 10:
			{
				cg = ResourceLoader.GetResource(SpriteID.DRAMA_Confession_CG);
				eyes = ResourceLoader.GetResource(SpriteID.DRAMA_Interaction_CG_Eyes);
				kiss = ResourceLoader.GetResource(SpriteID.DRAMA_Confession_CG_Kiss);
			} break;
			case 11:
			{
				cg = ResourceLoader.GetResource(SpriteID.GOAT_Confession_CG);
				eyes = ResourceLoader.GetResource(SpriteID.GOAT_Interaction_CG_Eyes);
				kiss = ResourceLoader.GetResource(SpriteID.GOAT_Confession_CG_Kiss);
			} break;
			case 12:
			{
				cg = ResourceLoader.GetResource(SpriteID.CALLIGRAPHY_Confession_CG);
				eyes = ResourceLoader.GetResource(SpriteID.CALLIGRAPHY_Interaction_CG_Eyes);
				kiss = ResourceLoader.GetResource(SpriteID.CALLIGRAPHY_Confession_CG_Kiss);
			} break;
			case 13:
			{
				cg = ResourceLoader.GetResource(SpriteID.BUTLER_Confession_CG);
				eyes = ResourceLoader.GetResource(SpriteID.BUTLER_Interaction_CG_Eyes);
				kiss = ResourceLoader.GetResource(SpriteID.BUTLER_Confession_CG_Kiss);
			} break;
			case 14:
			{
				cg = ResourceLoader.GetResource(SpriteID.COUNCIL_Confession_CG);
				eyes = ResourceLoader.GetResource(SpriteID.COUNCIL_Interaction_CG_Eyes);
				kiss = ResourceLoader.GetResource(SpriteID.COUNCIL_Confession_CG_Kiss);
			} break;
			case 15:
			{
				cg = ResourceLoader.GetResource(SpriteID.CRAMMER_Confession_CG);
				eyes = ResourceLoader.GetResource(SpriteID.CRAMMER_Interaction_CG_Eyes);
				kiss = ResourceLoader.GetResource(SpriteID.CRAMMER_Confession_CG_Kiss);
			} break;
			case 16:
			{
				cg = ResourceLoader.GetResource(SpriteID.IDOL_Confession_CG);
				eyes = ResourceLoader.GetResource(SpriteID.IDOL_Interaction_CG_Eyes);
				kiss = ResourceLoader.GetResource(SpriteID.IDOL_Confession_CG_Kiss);
			} break;
			case 17:
			{
				cg = ResourceLoader.GetResource(SpriteID.ROCKER_Confession_CG);
				eyes = ResourceLoader.GetResource(SpriteID.ROCKER_Interaction_CG_Eyes);
				kiss = ResourceLoader.GetResource(SpriteID.ROCKER_Confession_CG_Kiss);
			} break;
			case 18:
			{
				cg = ResourceLoader.GetResource(SpriteID.SENSEI_Confession_CG);
				eyes = ResourceLoader.GetResource(SpriteID.SENSEI_Interaction_CG_Eyes);
				kiss = ResourceLoader.GetResource(SpriteID.SENSEI_Confession_CG_Kiss);
			} break;
			case 19:
			{
				cg = ResourceLoader.GetResource(SpriteID.CHILDHOOD_Confession_CG);
				eyes = ResourceLoader.GetResource(SpriteID.CHILDHOOD_Interaction_CG_Eyes);
				kiss = ResourceLoader.GetResource(SpriteID.CHILDHOOD_Confession_CG_Kiss);
			} break;
			case 20:
			{
				cg = ResourceLoader.GetResource(SpriteID.DOCSENSEI_Confession_CG);
				eyes = ResourceLoader.GetResource(SpriteID.DOCSENSEI_Interaction_CG_Eyes);
				kiss = ResourceLoader.GetResource(SpriteID.DOCSENSEI_Confession_CG_Kiss);
			} break;
			case 21:
			{
				cg = ResourceLoader.GetResource(SpriteID.PLAYBOY_Confession_CG);
				eyes = ResourceLoader.GetResource(SpriteID.PLAYBOY_Interaction_CG_Eyes);
				kiss = ResourceLoader.GetResource(SpriteID.PLAYBOY_Confession_CG_Kiss);
			} break;
			case 22:
			{
				cg = ResourceLoader.GetResource(SpriteID.CUPID_Confession_CG);
				eyes = ResourceLoader.GetResource(SpriteID.CUPID_Interaction_CG_Eyes);
				kiss = ResourceLoader.GetResource(SpriteID.CUPID_Confession_CG_Kiss);
			} break;
			case 23:
			{
				cg = ResourceLoader.GetResource(SpriteID.TEA_Confession_CG);
				eyes = ResourceLoader.GetResource(SpriteID.TEA_Interaction_CG_Eyes);
				kiss = ResourceLoader.GetResource(SpriteID.TEA_Confession_CG_Kiss);

				m_CGblush.localPosition = new Vector3(0f, 250f, 0f);
			} break;
			case 24:
			{
				cg = ResourceLoader.GetResource(SpriteID.ARCHERY_Confession_CG);
				eyes = ResourceLoader.GetResource(SpriteID.ARCHERY_Interaction_CG_Eyes);
				kiss = ResourceLoader.GetResource(SpriteID.ARCHERY_Confession_CG_Kiss);
				m_CGblush.localPosition = new Vector3(0f, 250f, 0f);
			} break;
			case 25:
			{
				cg = ResourceLoader.GetResource(SpriteID.NINJA_Confession_CG);
				eyes = ResourceLoader.GetResource(SpriteID.NINJA_Interaction_CG_Eyes);
				kiss = ResourceLoader.GetResource(SpriteID.NINJA_Confession_CG_Kiss);
				m_CGblush.localPosition = new Vector3(0f, 250f, 0f);
			} break;
			case 26:
			{
				cg = ResourceLoader.GetResource(SpriteID.PARTTIME_Confession_CG);
				eyes = ResourceLoader.GetResource(SpriteID.PARTTIME_Interaction_CG_Eyes);
				kiss = ResourceLoader.GetResource(SpriteID.PARTTIME_Confession_CG_Kiss);
				m_CGblush.localPosition = new Vector3(0f, 250f, 0f);
			} break;
			case 27:
			{
				cg = ResourceLoader.GetResource(SpriteID.SWIMMER_Confession_CG);
				eyes = ResourceLoader.GetResource(SpriteID.SWIMMER_Interaction_CG_Eyes);
				kiss = ResourceLoader.GetResource(SpriteID.SWIMMER_Confession_CG_Kiss);
				m_CGblush.localPosition = new Vector3(0f, 260f, 0f);
			} break;
			case 28:
			{
				cg = ResourceLoader.GetResource(SpriteID.Villain_Confession_CG);
				eyes = ResourceLoader.GetResource(SpriteID.Villain_Interaction_CG_Eyes);
				kiss = ResourceLoader.GetResource(SpriteID.Villain_Confession_CG_Kiss);
				m_CGblush.localPosition = new Vector3(0f, 250f, 0f);
			} break;
			case 29:
			{
				cg = ResourceLoader.GetResource(SpriteID.Director_Confession_CG);
				eyes = ResourceLoader.GetResource(SpriteID.Director_Interaction_CG_Eyes);
				kiss = ResourceLoader.GetResource(SpriteID.Director_Confession_CG_Kiss);
				m_CGblush.localPosition = new Vector3(0f, 240f, 0f);
			} break;
			case 30:
			{
				cg = ResourceLoader.GetResource(SpriteID.Vampire_Confession_CG);
				eyes = ResourceLoader.GetResource(SpriteID.Vampire_Interaction_CG_Eyes);
				kiss = ResourceLoader.GetResource(SpriteID.Vampire_Confession_CG_Kiss);
				m_CGblush.localPosition = new Vector3(0f, 260f, 0f);
			} break;
			case 31:
			{
				cg = ResourceLoader.GetResource(SpriteID.Ghost_Confession_CG);
				eyes = ResourceLoader.GetResource(SpriteID.Ghost_Interaction_CG_Eyes);
				kiss = ResourceLoader.GetResource(SpriteID.Ghost_Confession_CG_Kiss);
				m_CGblush.localPosition = new Vector3(0f, 250f, 0f);
			} break;
			case 32:
			{
				cg = ResourceLoader.GetResource(SpriteID.Breakdance_Confession_CG);
				eyes = ResourceLoader.GetResource(SpriteID.Breakdance_Interaction_CG_Eyes);
				kiss = ResourceLoader.GetResource(SpriteID.Breakdance_Confession_CG_Kiss);

				m_CGblush.localPosition = new Vector3(0f, 260f, 0f);
			} break;
			case 33:
			{
				cg = ResourceLoader.GetResource(SpriteID.Robo_Confession_CG);
				eyes = ResourceLoader.GetResource(SpriteID.Robo_Interaction_CG_Eyes);
				kiss = ResourceLoader.GetResource(SpriteID.Robo_Confession_CG_Kiss);

				m_CGblush.localPosition = new Vector3(0f, 260f, 0f);
			} break;
		}
		// Runs after the switch with no null check, so the cg spot and both of its overlay
		// children must exist on the prefab.
		m_CGSpot.GetComponent<SpriteRenderer>().sprite = cg;
		m_eyesSpot.GetComponent<SpriteRenderer>().sprite = eyes;
		m_kissSpot.GetComponent<SpriteRenderer>().sprite = kiss;

		// Both overlays start hidden whichever character was loaded.
		UtilityLib.SafeSetActive(m_eyesSpot.gameObject, false);
		UtilityLib.SafeSetActive(m_kissSpot.gameObject, false);
	}

	/// <summary>
	/// Reads only the first touch each frame and works in three steps. It charges the bar while a
	/// moving finger is inside the rub zones, reacts to a lifted finger according to m_state, and
	/// arms the ring sequence on a new touch in the text states. m_touch keeps the last touch seen,
	/// and _RubbingEffects reads it on the next frame.
	/// </summary>
	private void _UpdateInput(float dt)
	{
		// Counts down the gap between swipe sounds, which _RubbingEffects restarts at 0.5 seconds.
		if(m_swipeSoundTimer > 0f)
		{
			m_swipeSoundTimer -= dt;
		}
		
		if(TapHandler.TouchCount > 0)
		{
			m_touch = TapHandler.GetTouch(0);

			// Charging reacts only to a finger that moved this frame. Holding still neither fills
			// the bar nor runs down the closed-eyes timer.
			if(m_touch.deltaPosition.sqrMagnitude != 0f)
			{
				if(m_state == State.LOVEMODE_RUBBING || m_state == State.LOVEMODE_REPLAY)
				{
					// Bounds are fractions of the screen size, so the zones scale with resolution.
					// The first zone is the bottom strip: y below 22% of the height, x between
					// about 8% and 74% of the width. The second is a narrower, taller block: y
					// below about 46%, x between about 20% and 59%.
					float boundRight = 0.7421875f;//475
					float boundLeft = 0.078125f;//50
					float boundBottom = 0.22007042f;//100
					float boundBottom2 = 0.5859375f;//375
					float boundLeft2 = 0.1953125f;//125
					float boundBottom3 = 0.4621479f;//210
					if(m_touch.position.y < boundBottom * Screen.height && m_touch.position.x < boundRight * Screen.width && m_touch.position.x > boundLeft * Screen.width)
					{
						// On the first charge of the visit, the cover over the bar is removed and
						// the moving bar is reset to full width.
						if(m_barChargeCurrent == 0f)
						{
							UtilityLib.SafeSetActive(m_barCover, false);
							m_barMoving.localScale = new Vector3(1f, 1.01f, 1f);
						}
						if(!m_eyesSpot.gameObject.activeSelf)
						{
							UtilityLib.SafeSetActive(m_eyesSpot.gameObject, true);
						}
						// Charge grows 15 units per second of rubbing against a maximum of 75, so
						// about 5 seconds fill the bar. The moving bar shrinks from width 1 to 0
						// as charge rises; at 37.5 its x scale is 0.5. Mathf.Lerp clamps, so the
						// scale stays at 0 past the maximum.
						m_barChargeCurrent += 15f * dt;
						// Rubbing resets the closed-eyes timer to one second.
						m_eyeCharge = 1f;

						float barOffset = Mathf.Lerp(1f, 0f, m_barChargeCurrent / m_barChargeMax);
						if(m_barMoveAnim != null)
						{
							m_barMoveAnim.Delete();
						}
						m_barMoving.localScale = new Vector3(barOffset, 1.015f, 1f);
					}
					else if(m_touch.position.y < boundBottom3 * Screen.height && m_touch.position.x < boundBottom2 * Screen.width && m_touch.position.x > boundLeft2 * Screen.width)
					{
						// Same steps as the first zone; the two blocks have to be changed
						// together.
						if(m_barChargeCurrent == 0f)
						{
							UtilityLib.SafeSetActive(m_barCover, false);
							m_barMoving.localScale = new Vector3(1f, 1.01f, 1f);
						}
						if(!m_eyesSpot.gameObject.activeSelf)
						{
							UtilityLib.SafeSetActive(m_eyesSpot.gameObject, true);
						}
						m_barChargeCurrent += 15f * dt;
						m_eyeCharge = 1f;
						
						float barOffset = Mathf.Lerp(1f, 0f, m_barChargeCurrent / m_barChargeMax);
						if(m_barMoveAnim != null)
						{
							m_barMoveAnim.Delete();
						}
						m_barMoving.localScale = new Vector3(barOffset, 1.015f, 1f);
					}
					else if(m_eyeCharge > 0f)
					{
						// A finger moving outside both zones keeps the closed eyes for up to one
						// second of movement before they are hidden.
						m_eyeCharge -= dt;
					}
					else if(m_eyesSpot.gameObject.activeSelf)
					{
						UtilityLib.SafeSetActive(m_eyesSpot.gameObject, false);
					}
				}
				else if(m_eyeCharge > 0f)
				{
					// Outside the rubbing states the same timer still runs down.
					m_eyeCharge -= dt;
				}
				else if(m_eyesSpot.gameObject.activeSelf)
				{
					UtilityLib.SafeSetActive(m_eyesSpot.gameObject, false);
				}
			}

			// Finger-lift handling depends on the state and drives most of the scene's progress.
			if(m_touch.phase == TouchPhase.Ended)
			{
				switch(m_state)
				{
					case State.LOVEMODE_INTRO:
					{
						
					} break;
					case State.LOVEMODE_RUBBING:
					{
						// Lifting the finger always opens the eyes again.
						if(m_eyesSpot.gameObject.activeSelf)
						{
							UtilityLib.SafeSetActive(m_eyesSpot.gameObject, false);
						}
						// m_afterRubLock starts at 1 and only falls once the bar is full. A lift
						// is therefore ignored until about one second after the bar filled and the
						// line of text appeared.
						if(m_textSpace.gameObject.activeSelf && m_afterRubLock < 0)
						{
							// m_currentHeartLevel already holds the value after _UpdateScene added
							// this visit's heart. Below 3 hearts, the results popup is shown over
							// the cover at sorting order 1000.
							if(m_currentHeartLevel < 3)
							{
								UtilityLib.SafeSetActive(m_cover.gameObject, true);
								m_cover.GetComponent<SpriteRenderer>().sortingOrder = 1000;
								UtilityLib.SafeSetActive(m_resultsSet.gameObject, true);

								// With one heart, both popup slots pulse. Otherwise, with two
								// hearts, the first slot shows filled, the second pulses and the
								// hearts-needed count becomes 1.
								if(m_currentHeartLevel == 1)
								{
									Transform heart1 = m_resultsSet.FindChild("heartSet/1");
									AnimationLib.PingPongLocalScaleGameObject(heart1.gameObject, new Vector3(1.5f, 1.5f, 1f), new Vector3(1.75f, 1.75f, 1f), 1f, false);
									Transform heart2 = m_resultsSet.FindChild("heartSet/2");
									AnimationLib.PingPongLocalScaleGameObject(heart2.gameObject, new Vector3(1.5f, 1.5f, 1f), new Vector3(1.75f, 1.75f, 1f), 1f, false);
								}
								else
								{
									Transform heart1 = m_resultsSet.FindChild("heartSet/1/1");
									UtilityLib.SafeSetActive(heart1.gameObject, true);
									Transform heart2 = m_resultsSet.FindChild("heartSet/2");
									AnimationLib.PingPongLocalScaleGameObject(heart2.gameObject, new Vector3(1.5f, 1.5f, 1f), new Vector3(1.75f, 1.75f, 1f), 1f, false);

									m_resultsSet.FindChild("level/text").GetComponent<TextMeshPro>().text = "1";
								}
								// The OK button leads to _OnPressOK, which exits for anyone but
								// the boyfriend.
								UtilityLib.SafeSetActive(m_okButton.gameObject, true);
							}
							else
							{
								// At three hearts the header gives way to the confession header,
								// and the scene moves to LOVEMODE_TEXT.
								UtilityLib.SafeSetActive(m_header.gameObject, false);
								UtilityLib.SafeSetActive(m_confessionHeader.gameObject, true);
								UtilityLib.SafeSetActive(m_textSpace, false);

								// With a rival boyfriend, the warning panel comes first on the
								// cover at sorting order 1100; the confess button dismisses it in
								// _OnPressConfess.
								if(m_currentBoyfriend != -1 && m_currentBoyfriend != m_senpaiIndex)
								{
									UtilityLib.SafeSetActive(m_cover.gameObject, true);
									m_cover.GetComponent<SpriteRenderer>().sortingOrder = 1100;
									UtilityLib.SafeSetActive(m_warningSet.gameObject, true);
									UtilityLib.SafeSetActive(m_cancelButton.gameObject, true);
									UtilityLib.SafeSetActive(m_confessButton.gameObject, true);
									UtilityLib.SafeSetActive(m_textSpace.gameObject, false);
								}
								else
								{
									// Without a rival, the confess panel opens directly with its
									// buttons relabelled OK and Cancel.
									UtilityLib.SafeSetActive(m_warningSet.gameObject, false);
									UtilityLib.SafeSetActive(m_cover.gameObject, false);
									UtilityLib.SafeSetActive(m_cancelButton.gameObject, true);
									UtilityLib.SafeSetActive(m_confessButton.gameObject, true);
									TextMeshPro confirmTitle = m_confessButton.transform.FindChild("text").GetComponent<TextMeshPro>();
									if(confirmTitle != null)
									{
										confirmTitle.text = Translator.Translate(Translator.WordType.OK);
									}
									TextMeshPro cancelTitle = m_cancelButton.transform.FindChild("text").GetComponent<TextMeshPro>();
									if(cancelTitle != null)
									{
										cancelTitle.text = Translator.Translate(Translator.WordType.CANCEL);
									}
									UtilityLib.SafeSetActive(m_confessSet.gameObject, true);
								}
								m_state = State.LOVEMODE_TEXT;
							}
						}
					} break;
					case State.LOVEMODE_REPLAY:
					{
						// Lifting the finger always opens the eyes again.
						if(m_eyesSpot.gameObject.activeSelf)
						{
							UtilityLib.SafeSetActive(m_eyesSpot.gameObject, false);
						}
						// Replay adds no heart, so once the lock has run out a lift simply leaves
						// the scene.
						if(m_textSpace.gameObject.activeSelf && m_afterRubLock < 0)
						{
							_OnPressCancel();
						}
					} break;
					case State.LOVEMODE_TEXT:
					{
						// Paging: page 1 shows part 0, which _OnPressConfess sets. Each lift
						// advances to parts 1 and 2, and the lift after part 2 sets the page to 0.
						// m_confessionStrings must hold at least three parts.
						if(m_pageNumber > 0)
						{
							switch(m_pageNumber)
							{
								case 1:
								{
									m_pageNumber = 2;
									m_text.SetText(m_confessionStrings[1]);
									m_confessionText.text = m_confessionStrings[1];
								} break;
								case 2:
								{
									m_pageNumber = 3;
									m_text.SetText(m_confessionStrings[2]);
									m_confessionText.text = m_confessionStrings[2];
								} break;
								case 3:
								{
									m_pageNumber = 0;
								} break;
							}
						}

						// The ring sequence starts on the same lift that ends paging, provided a
						// touch began while the text was showing. The active-ring check keeps it
						// from starting twice.
						if(m_pageNumber == 0 && m_readyToGiveRing && !m_ring.gameObject.activeSelf)
						{
							m_readyToGiveRing = false;

							UtilityLib.SafeSetActive(m_ring.gameObject, true);
							UtilityLib.SafeSetActive(m_textSpace.gameObject, false);

							// A chain of animations, each started from the previous onEnd. The
							// ring moves to 30% of the screen height and shrinks to half size in
							// 0.5 s. It is hidden and the ring sparkles grow in its place with a
							// sparkle sound. The sparkles shrink back in 0.25 s while the kiss
							// face and closed eyes appear. The background tints from m_level3 to
							// m_kissColor while the picture grows to 2.5 times its size over 1.5
							// s. Finally the state becomes LOVEMODE_KISS.
							AnimationLib.LerpWorldPosGameObject(m_ring.gameObject,
								Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.3f, 1f)), 0.5f, false);
							AnimationBehavior scaleDown = AnimationLib.LerpLocalScaleGameObject(m_ring.gameObject, new Vector3(0.5f, 0.5f, 1f), 0.5f);
							scaleDown.onEnd = delegate() {
								UtilityLib.SafeSetActive(m_ring.gameObject, false);

								m_ringSparkles.position = m_ring.position;
								UtilityLib.SafeSetActive(m_ringSparkles.gameObject, true);
								SoundManager.Instance.PlaySFX(SoundManager.SfxID.Sparkle);
								AnimationBehavior scaleUp = AnimationLib.LerpLocalScaleGameObject(m_ringSparkles.gameObject, new Vector3(1f, 1f, 1f), 0.5f);
								scaleUp.onEnd = delegate() {
									UtilityLib.SafeSetActive(m_ringSparkles.gameObject, false);
									UtilityLib.SafeSetActive(m_kissSpot.gameObject, true);
									UtilityLib.SafeSetActive(m_eyesSpot.gameObject, true);
									AnimationBehavior setBack = AnimationLib.LerpLocalScaleGameObject(m_ringSparkles.gameObject, new Vector3(0.5f, 0.5f, 1f), 0.25f);
									setBack.onEnd = delegate() {
										UtilityLib.SafeSetActive(m_ringSparkles.gameObject, false);
										AnimationLib.LerpAlphaColorChange(m_bgColor, m_level3, m_kissColor, 0.25f);
										AnimationBehavior cgUp = AnimationLib.LerpLocalScaleGameObject(m_CGSpot.gameObject, new Vector3(2.5f, 2.5f, 1f), 1.5f);
										cgUp.onEnd = delegate() {
											UtilityLib.SafeSetActive(m_kissSpot.gameObject, true);
											UtilityLib.SafeSetActive(m_eyesSpot.gameObject, true);
											m_state = State.LOVEMODE_KISS;
											b_isKissDone = false;
											// The ring returns to its start position and size so
											// the sequence can run again.
											m_ring.localPosition = new Vector3(-100, 100, 0);
											m_ring.localScale = Vector3.one;
										};
									};
								};
							};
						}
					} break;
					case State.LOVEMODE_KISS:
					{
						// A lift inside the 200 by 200 world-unit square around world (0, 0)
						// counts as the kiss. b_isKissDone limits this to once, and the early
						// return skips the rest of this method for later lifts.
						Vector3 pos = Camera.main.ScreenToWorldPoint(m_touch.position);
						if(b_isKissDone)
						{
							return;
						}
						if(pos.x < 100 && pos.x > -100 && pos.y < 100 && pos.y > -100)
						{
							SoundManager.Instance.PlaySFX(SoundManager.SfxID.Kiss);
							// The second sound plays when this 0.25 s scale animation of the ring
							// sparkles ends.
							AnimationBehavior setBack = AnimationLib.LerpLocalScaleGameObject(m_ringSparkles.gameObject, new Vector3(0.5f, 0.5f, 1f), 0.25f);
							setBack.onEnd = delegate() {
								SoundManager.Instance.PlaySFX(SoundManager.SfxID.Sparkle);
							};
							b_isKissDone = true;
							// Hearts burst at screen centre over 1 s, then the white cover fades
							// in over 0.5 s and the popup appears. Its OK runs _OnPressOK, which
							// takes the boyfriend branch now that this character is the boyfriend.
							UtilityLib.SafeSetActive(m_hearts.gameObject, true);
							m_hearts.position = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 1f));
							AnimationBehavior heartsUp = AnimationLib.LerpLocalScaleGameObject(m_hearts.gameObject, Vector3.one, 1f);
							heartsUp.onEnd = delegate() {
								UtilityLib.SafeSetActive(m_hearts.gameObject, false);
								AnimationBehavior whiteBack = AnimationLib.LerpAlphaColorChange(m_whiteCover.GetComponent<SpriteRenderer>(), 0f, 1f, 0.5f);
								whiteBack.onEnd = delegate() {
									UtilityLib.SafeSetActive(m_popupSet.gameObject, true);
									m_hearts.localScale = new Vector3(0.5f, 0.5f, 1f);
								};
							};
						}
					} break;
					// Replay of the confession begun by _OnPressReplay. Paging and the ring
					// sequence match LOVEMODE_TEXT but end in LOVEMODE_CONFESSION_KISS.
					case State.LOVEMODE_CONFESSION_REPLAY:
					{
						if(m_pageNumber > 0)
						{
							switch(m_pageNumber)
							{
								case 1:
								{
									m_pageNumber = 2;
									m_text.SetText(m_confessionStrings[1]);
									m_confessionText.text = m_confessionStrings[1];
								} break;
								case 2:
								{
									m_pageNumber = 3;
									m_text.SetText(m_confessionStrings[2]);
									m_confessionText.text = m_confessionStrings[2];
								} break;
								case 3:
								{
									m_pageNumber = 0;
								} break;
							}
						}

						if(m_pageNumber == 0 && m_readyToGiveRing && !m_ring.gameObject.activeSelf)
						{
							m_readyToGiveRing = false;
							
							UtilityLib.SafeSetActive(m_ring.gameObject, true);
							UtilityLib.SafeSetActive(m_textSpace.gameObject, false);
							
							AnimationLib.LerpWorldPosGameObject(m_ring.gameObject,
								Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.3f, 1f)), 0.5f, false);
							AnimationBehavior scaleDown = AnimationLib.LerpLocalScaleGameObject(m_ring.gameObject, new Vector3(0.5f, 0.5f, 1f), 0.5f);
							scaleDown.onEnd = delegate() {
								UtilityLib.SafeSetActive(m_ring.gameObject, false);
								
								m_ringSparkles.position = m_ring.position;
								UtilityLib.SafeSetActive(m_ringSparkles.gameObject, true);
								SoundManager.Instance.PlaySFX(SoundManager.SfxID.Sparkle);
								AnimationBehavior scaleUp = AnimationLib.LerpLocalScaleGameObject(m_ringSparkles.gameObject, new Vector3(1f, 1f, 1f), 0.5f);
								scaleUp.onEnd = delegate() {
									UtilityLib.SafeSetActive(m_ringSparkles.gameObject, false);
									UtilityLib.SafeSetActive(m_kissSpot.gameObject, true);
									UtilityLib.SafeSetActive(m_eyesSpot.gameObject, true);
									AnimationBehavior setBack = AnimationLib.LerpLocalScaleGameObject(m_ringSparkles.gameObject, new Vector3(0.5f, 0.5f, 1f), 0.25f);
									setBack.onEnd = delegate() {
										UtilityLib.SafeSetActive(m_ringSparkles.gameObject, false);
										AnimationLib.LerpAlphaColorChange(m_bgColor, m_level3, m_kissColor, 0.25f);
										AnimationBehavior cgUp = AnimationLib.LerpLocalScaleGameObject(m_CGSpot.gameObject, new Vector3(2.5f, 2.5f, 1f), 1.5f);
										cgUp.onEnd = delegate() {
											UtilityLib.SafeSetActive(m_kissSpot.gameObject, true);
											UtilityLib.SafeSetActive(m_eyesSpot.gameObject, true);
											m_state = State.LOVEMODE_CONFESSION_KISS;
											b_isKissDone = false;
											m_ring.localPosition = new Vector3(-100, 100, 0);
											m_ring.localScale = Vector3.one;
										};
									};
								};
							};
						}
					} break;
					case State.LOVEMODE_CONFESSION_KISS:
					{
						// Kiss during a replay uses the same hit test and hearts. After the white
						// fade, the boyfriend view is restored here without the popup, and the
						// fade back out returns the state to LOVEMODE_REPLAY.
						Vector3 pos = Camera.main.ScreenToWorldPoint(m_touch.position);
						if(b_isKissDone)
						{
							return;
						}
						if(pos.x < 100 && pos.x > -100 && pos.y < 100 && pos.y > -100)
						{
							SoundManager.Instance.PlaySFX(SoundManager.SfxID.Kiss);
							AnimationBehavior setBack = AnimationLib.LerpLocalScaleGameObject(m_ringSparkles.gameObject, new Vector3(0.5f, 0.5f, 1f), 0.25f);
							setBack.onEnd = delegate() {
								SoundManager.Instance.PlaySFX(SoundManager.SfxID.Sparkle);
							};
							b_isKissDone = true;
							UtilityLib.SafeSetActive(m_hearts.gameObject, true);
							m_hearts.position = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 1f));
							AnimationBehavior heartsUp = AnimationLib.LerpLocalScaleGameObject(m_hearts.gameObject, Vector3.one, 1f);
							heartsUp.onEnd = delegate() {
								UtilityLib.SafeSetActive(m_hearts.gameObject, false);
								m_hearts.localScale = new Vector3(0.5f, 0.5f, 1f);
								AnimationBehavior whiteBack = AnimationLib.LerpAlphaColorChange(m_whiteCover.GetComponent<SpriteRenderer>(), 0f, 1f, 0.5f);
								whiteBack.onEnd = delegate() {
									m_CGSpot.localScale = new Vector3(1.75f, 1.75f, 1f);
									UtilityLib.SafeSetActive(m_kissSpot.gameObject, false);
									UtilityLib.SafeSetActive(m_eyesSpot.gameObject, false);
									UtilityLib.SafeSetActive(m_fingerGuide.gameObject, false);
									m_bgColor.color = m_bfColor;
									UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("UPPER_CENTER/header/level").gameObject, false);
									UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("UPPER_CENTER/header/ring").gameObject, true);
									UtilityLib.SafeSetActive(m_replayButton.gameObject, true);
									UtilityLib.SafeSetActive(m_popupSet.gameObject, false);
									UtilityLib.SafeSetActive(m_snowRoot, false);
									UtilityLib.SafeSetActive(m_bfSparkles, true);
									AnimationLib.AddSparkleAnimations(m_bfSparkles.gameObject, 1f, 3f);
									AnimationBehavior popBack = AnimationLib.LerpAlphaColorChange(m_whiteCover.GetComponent<SpriteRenderer>(), 1f, 0f, 0.5f);
									popBack.onEnd = delegate() {
										UtilityLib.SafeSetActive(m_header.gameObject, true);
										m_state = State.LOVEMODE_REPLAY;
									};
								};
							};
						}
					} break;
				}
			}

			// Began only arms the ring; the sequence itself starts on a later frame when the
			// matching lift arrives.
			if(m_touch.phase == TouchPhase.Began)
			{
				switch(m_state)
				{
					case State.LOVEMODE_TEXT:
					{
						if(m_textSpace.gameObject.activeSelf)
						{
							m_readyToGiveRing = true;
						}
					} break;
					case State.LOVEMODE_CONFESSION_REPLAY:
					{
						if(m_textSpace.gameObject.activeSelf)
						{
							m_readyToGiveRing = true;
						}
					} break;
				}
			}
		}
	}

	/// <summary>
	/// Spawns and fades the heart trail while dragging. It runs before _UpdateInput within the
	/// frame, so the touch phase it sees is the one stored on the previous frame.
	/// </summary>
	private void _RubbingEffects(float dt)
	{
		if(m_state == State.LOVEMODE_CONFESSION_REPLAY ||
			m_state == State.LOVEMODE_CONFESSION_KISS)
		{
			return;
		}

		if(m_touch.phase == TouchPhase.Moved)
		{
			// A heart is placed only when the random delay has run out and the next pool slot is
			// free. If that slot is still fading, nothing is placed this frame.
			if(m_draggingEffectDelay <= 0f &&
				!m_heartsForRubbing.GetChild(m_itemToAppearIndex).gameObject.activeSelf)
			{
				Transform heartEffect = m_heartsForRubbing.GetChild(m_itemToAppearIndex);
				heartEffect.position = Camera.main.ScreenToWorldPoint(m_touch.position);
				// Placed at the touch's world position, then nudged by up to 25 local units in x
				// and y, with local z set to 1.
				heartEffect.localPosition = new Vector3(heartEffect.localPosition.x + UnityEngine.Random.Range(-25f, 25f),
					heartEffect.localPosition.y + UnityEngine.Random.Range(-25f, 25f),
					1f);
				UtilityLib.SafeSetActive(heartEffect.gameObject, true);
				// The next heart may appear after 0.1 to 0.25 s.
				m_draggingEffectDelay = UnityEngine.Random.Range(0.1f, 0.25f);
				// The slot index cycles 0..9, so the Hearts pool needs at least ten children.
				++m_itemToAppearIndex;
				if(m_itemToAppearIndex > 9)
				{
					m_itemToAppearIndex = 0;
				}
			}

			// Plays the swipe sound at most once every 0.5 s while dragging; _UpdateInput counts
			// the timer down.
			if(m_swipeSoundTimer <= 0f)
			{
				if(SoundManager.Instance != null)
				{
					SoundManager.Instance.PlaySFX(SoundManager.SfxID.Swipe);
				}
				m_swipeSoundTimer = 0.5f;
			}
		}

		// Clamped at zero so the <= 0 test above passes on the next drag.
		if(m_draggingEffectDelay > 0f)
		{
			m_draggingEffectDelay -= dt;
			if(m_draggingEffectDelay < 0f)
			{
				m_draggingEffectDelay = 0f;
			}
		}

		// Each active heart loses 250/255 of its alpha per second, about 1.02 s from full to gone,
		// and grows by 1 in scale per second. Once alpha drops below zero, the heart is reset to
		// scale 1.5 and full alpha and deactivated, freeing its slot.
		for(int i = 0; i < m_heartsForRubbing.childCount; ++i)
		{
			Transform t = m_heartsForRubbing.GetChild(i);
			if(t != null && t.gameObject.activeSelf)
			{
				Color c = t.GetComponent<SVGRenderer>().color;
				c.a -= dt * m_effectSpeed / 255f;
				t.GetComponent<SVGRenderer>().color = c;
				t.localScale = new Vector3(t.localScale.x + dt, t.localScale.y + dt, t.localScale.z);
				if(c.a < 0f)
				{
					t.localScale = new Vector3(1.5f, 1.5f, 1f);
					c.a = 1f;
					t.GetComponent<SVGRenderer>().color = c;
					UtilityLib.SafeSetActive(t.gameObject, false);
				}
			}
		}
	}

	/// <summary>
	/// Hides every active trail heart at once, leaving each one's alpha and scale as they were.
	/// Used when the bar completes or a replay starts.
	/// </summary>
	private void _ClearRubbingEffects()
	{
		for(int i = 0; i < m_heartsForRubbing.childCount; ++i)
		{
			Transform t = m_heartsForRubbing.GetChild(i);
			if(t != null && t.gameObject.activeSelf)
			{
				UtilityLib.SafeSetActive(t.gameObject, false);
			}
		}
	}

	/// <summary>
	/// Once the bar is over its maximum, runs down m_afterRubLock, which the finger-lift handling
	/// in _UpdateInput waits on.
	/// </summary>
	private void _RubbingAnimations(float dt)
	{
		if(m_barChargeCurrent > m_barChargeMax)
		{
			m_afterRubLock -= dt;
		}
	}

	/// <summary>
	/// Runs the state step first, then input, then the lock countdown. A bar that fills during this
	/// frame's input is therefore handled by the state step on the next frame.
	/// </summary>
	protected override void _UpdateScene(float dt)
	{
		switch(m_state)
		{
			case State.LOVEMODE_INTRO:
			{
				
			} break;
			case State.LOVEMODE_RUBBING:
			{
				_RubbingEffects(dt);
				// Runs once per completion, because showing m_textSpace below makes the condition
				// false on later frames.
				if(m_barChargeCurrent > m_barChargeMax && !m_textSpace.gameObject.activeSelf)
				{
					_ClearRubbingEffects();
					UtilityLib.SafeSetActive(m_eyesSpot.gameObject, false);
					// Lights the slot for the heart being earned, indexed by the level before the
					// increment below. For example, at level 1, slot 1 lights up.
					if(m_currentHeartLevel < 3)
					{
						if(WinterChristmasData.NewSLMisNewDay(m_senpaiIndex) || m_currentHeartLevel == 0)
						{
							UtilityLib.SafeSetActive(m_heartList[m_currentHeartLevel].gameObject, true);
						}
					}
					if(SoundManager.Instance != null)
					{
						SoundManager.Instance.PlaySFX(SoundManager.SfxID.Sparkle);
					}
					// The first heart also starts the snow.
					if(m_currentHeartLevel == 0)
					{
						UtilityLib.SafeSetActive(m_snowRoot, true);
						AnimationLib.AddSparkleAnimations(m_snowRoot.gameObject, 1f, 3f);
					}
					// The header bar group pops to 2.5 times its scale in 0.25 s, then settles at
					// 2 over another 0.25 s.
					AnimationBehavior backOff = AnimationLib.LerpLocalScaleGameObject(m_heartList[0].parent.gameObject, new Vector3(2.5f, 2.5f, 1f), 0.25f);
					backOff.onEnd = delegate() {
						AnimationLib.LerpLocalScaleGameObject(m_heartList[0].parent.gameObject, new Vector3(2f, 2f, 1f), 0.25f);
					};

					UtilityLib.SafeSetActive(m_heartSparkles.gameObject, true);
					AnimationBehavior sparkle = AnimationLib.LerpLocalScaleGameObject(m_heartSparkles.gameObject, new Vector3(1f, 1f, 1f), 0.25f);
					sparkle.onEnd = delegate() {
						for(int i = 0; i < m_heartSparkles.childCount; ++i)
						{
							AnimationLib.LerpAlphaColorChange(m_heartSparkles.GetChild(i).GetComponent<SVGRenderer>(), 1f, 0f, 0.25f, false);
						}
					};
					Color curColor = Color.black;
					Color nextColor = Color.black;
					// The background fades from this level's tint to the next over 0.5 s; at level
					// 3 both ends are m_level3.
					switch(m_currentHeartLevel)
					{
						case 0:
						{
							curColor = m_default;
							nextColor = m_level1;
						} break;
						case 1:
						{
							curColor = m_level1;
							nextColor = m_level2;
						} break;
						case 2:
						{
							curColor = m_level2; 
							nextColor = m_level3;
						} break;
						case 3:
						{
							curColor = m_level3; 
							nextColor = m_level3;
						} break;
					}
					AnimationBehavior curLevel = AnimationLib.LerpAlphaColorChange(m_bgColor, curColor, nextColor, 0.5f);
					curLevel.onEnd = delegate() {
						UtilityLib.SafeSetActive(m_heartSparkles.gameObject, false);
						UtilityLib.SafeSetActive(m_eyesSpot.gameObject, false);
					};

					UtilityLib.SafeSetActive(m_textSpace, true);
					UtilityLib.SafeSetActive(m_textSpace.FindChild("continue"), false);
					switch(UnityEngine.Random.Range(0, 3))
					{
						case 0:
						{
							m_text.SetText(WinterChristmasData.GetSLMText(m_senpaiIndex, 0));
							m_confessionText.text = WinterChristmasData.GetSLMText(m_senpaiIndex, 0);
						} break;
						case 1:
						{
							m_text.SetText(WinterChristmasData.GetSLMText(m_senpaiIndex, 1));
							m_confessionText.text = WinterChristmasData.GetSLMText(m_senpaiIndex, 1);
						} break;
						case 2:
						{
							m_text.SetText(WinterChristmasData.GetSLMText(m_senpaiIndex, 2));
							m_confessionText.text = WinterChristmasData.GetSLMText(m_senpaiIndex, 2);
						} break;
					}

					// Level 0 always gains a heart; a higher level gains one only on a new day.
					// Example: level 1 on a new day becomes 2 and the header reads 2/3. The cap of
					// 3 is applied after the text is set.
					if(m_currentHeartLevel > 0)
					{
						if(WinterChristmasData.NewSLMisNewDay(m_senpaiIndex))
						{
							m_currentHeartLevel += 1;
						}
						m_heartsText.text = m_currentHeartLevel + "/3";
					}
					else
					{
						m_currentHeartLevel += 1;
						m_heartsText.text = m_currentHeartLevel + "/3";
					}
					if(m_currentHeartLevel > 3)
					{
						m_currentHeartLevel = 3;
					}
					// Hearts, the current time and the played flag are saved together at the
					// moment the line appears.
					WinterChristmasData.SetConfessionHearts(m_senpaiIndex, m_currentHeartLevel);
					WinterChristmasData.SetConfessionTimestamp(m_senpaiIndex, System.DateTime.Now);
					WinterChristmasData.SetNewSLMPlayed(m_senpaiIndex);
				}
			} break;
			case State.LOVEMODE_REPLAY:
			{
				// Replay rubbing plays the same effects and a random line, but changes no saved
				// data. The replay button is hidden once the bar completes.
				_RubbingEffects(dt);
				if(m_barChargeCurrent > m_barChargeMax && !m_textSpace.gameObject.activeSelf)
				{
					_ClearRubbingEffects();
					UtilityLib.SafeSetActive(m_eyesSpot.gameObject, false);
					UtilityLib.SafeSetActive(m_replayButton.gameObject, false);
					if(SoundManager.Instance != null)
					{
						SoundManager.Instance.PlaySFX(SoundManager.SfxID.Sparkle);
					}
					AnimationBehavior backOff = AnimationLib.LerpLocalScaleGameObject(m_heartList[0].parent.gameObject, new Vector3(2.5f, 2.5f, 1f), 0.25f);
					backOff.onEnd = delegate() {
						AnimationLib.LerpLocalScaleGameObject(m_heartList[0].parent.gameObject, new Vector3(2f, 2f, 1f), 0.25f);
					};

					UtilityLib.SafeSetActive(m_heartSparkles.gameObject, true);
					AnimationBehavior sparkle = AnimationLib.LerpLocalScaleGameObject(m_heartSparkles.gameObject, new Vector3(1f, 1f, 1f), 0.25f);
					sparkle.onEnd = delegate() {
						for(int i = 0; i < m_heartSparkles.childCount; ++i)
						{
							AnimationLib.LerpAlphaColorChange(m_heartSparkles.GetChild(i).GetComponent<SVGRenderer>(), 1f, 0f, 0.25f, false);
						}
					};

					UtilityLib.SafeSetActive(m_textSpace, true);
					UtilityLib.SafeSetActive(m_textSpace.FindChild("continue"), false);
					switch(UnityEngine.Random.Range(0, 3))
					{
						case 0:
						{
							m_text.SetText(WinterChristmasData.GetSLMText(m_senpaiIndex, 0));
							m_confessionText.text = WinterChristmasData.GetSLMText(m_senpaiIndex, 0);
						} break;
						case 1:
						{
							m_text.SetText(WinterChristmasData.GetSLMText(m_senpaiIndex, 1));
							m_confessionText.text = WinterChristmasData.GetSLMText(m_senpaiIndex, 1);
						} break;
						case 2:
						{
							m_text.SetText(WinterChristmasData.GetSLMText(m_senpaiIndex, 2));
							m_confessionText.text = WinterChristmasData.GetSLMText(m_senpaiIndex, 2);
						} break;
					}
				}
			} break;
			case State.LOVEMODE_TEXT:
			{
				
			} break;
			case State.LOVEMODE_KISS:
			{
				// In LOVEMODE_KISS, the finger guide appears after 1.5 s at world (0, 0), the
				// centre of the kiss hit box. It flickers with no practical end until _OnPressOK
				// or the replay kiss hides it.
				if(m_kissTutorial > 0f)
				{
					m_kissTutorial -= dt;
				}
				else if(!m_fingerGuide.gameObject.activeSelf && !b_isKissDone)
				{
					UtilityLib.SafeSetActive(m_fingerGuide.gameObject, true);
					m_fingerGuide.position = Vector3.zero;
					AnimationLib.FlickerColorAlpha(m_fingerGuide.GetComponent<SVGRenderer>(), 1f, float.MaxValue);
				}
			} break;
		}

		_UpdateInput(dt);
		_RubbingAnimations(dt);
	}

	#endregion

	#region Data

	/// <summary>
	/// Stages of the scene. Each stage's handling is spread over _UpdateScene, _UpdateInput, the
	/// callbacks and animation end delegates. Size follows the last stage and equals the number of
	/// stages.
	/// </summary>
	private enum State
	{
		LOVEMODE_INTRO = 0,
		LOVEMODE_RUBBING,
		LOVEMODE_TEXT,
		LOVEMODE_KISS,
		LOVEMODE_REPLAY,
		LOVEMODE_CONFESSION_REPLAY,
		LOVEMODE_CONFESSION_KISS,
		
		Size
	};
	
	#endregion
	
	#region Implementation

	#region Callbacks

	/// <summary>
	/// Shared by the results OK button and the post-kiss popup. Anyone but the boyfriend leaves the
	/// scene. For the boyfriend, the view is rebuilt in place: picture back to 1.75 scale, overlays
	/// and guide off, boyfriend tint, ring icon, replay button and boyfriend sparkles. The white
	/// cover then fades out over 0.5 s and the header returns.
	/// </summary>
	private void _OnPressOK()
	{
		if(m_currentBoyfriend != m_senpaiIndex)
		{
			SceneManager.Instance.ExitCurrentScene();
		}
		else
		{
			m_CGSpot.localScale = new Vector3(1.75f, 1.75f, 1f);
			UtilityLib.SafeSetActive(m_kissSpot.gameObject, false);
			UtilityLib.SafeSetActive(m_eyesSpot.gameObject, false);
			UtilityLib.SafeSetActive(m_fingerGuide.gameObject, false);
			m_bgColor.color = m_bfColor;
			UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("UPPER_CENTER/header/level").gameObject, false);
			UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("UPPER_CENTER/header/ring").gameObject, true);
			UtilityLib.SafeSetActive(m_replayButton.gameObject, true);
			UtilityLib.SafeSetActive(m_popupSet.gameObject, false);
			UtilityLib.SafeSetActive(m_snowRoot, false);
			UtilityLib.SafeSetActive(m_bfSparkles, true);
			AnimationLib.AddSparkleAnimations(m_bfSparkles.gameObject, 1f, 3f);
			AnimationBehavior popBack = AnimationLib.LerpAlphaColorChange(m_whiteCover.GetComponent<SpriteRenderer>(), 1f, 0f, 0.5f);
			popBack.onEnd = delegate() {
				UtilityLib.SafeSetActive(m_header.gameObject, true);
			};
		}
	}

	/// <summary>
	/// Starts LOVEMODE_CONFESSION_REPLAY. It splits the saved confession text on blank lines into
	/// pages, shows the first, and swaps the boyfriend sparkles back to snow.
	/// </summary>
	private void _OnPressReplay()
	{
		UtilityLib.SafeSetActive(m_replayButton.gameObject, false);
		UtilityLib.SafeSetActive(m_confessionHeader.gameObject, false);
		UtilityLib.SafeSetActive(m_header.gameObject, false);
		UtilityLib.SafeSetActive(m_textSpace, true);
		UtilityLib.SafeSetActive(m_bfSparkles, false);
		UtilityLib.SafeSetActive(m_snowRoot, true);
		UtilityLib.SafeSetActive(m_textSpace.FindChild("continue"), true);
		m_pageNumber = 1;
		// At least three parts are needed, since the paging code reads indices 1 and 2.
		m_confessionStrings = Regex.Split(WinterChristmasData.GetConfessionText(m_senpaiIndex), "\n\n");
		m_text.SetText(m_confessionStrings[0]);
		m_confessionText.text = m_confessionStrings[0];
		_ClearRubbingEffects();
		m_state = State.LOVEMODE_CONFESSION_REPLAY;
	}

	private void _OnPressCancel()
	{
		SceneManager.Instance.ExitCurrentScene();
	}

	/// <summary>
	/// Does nothing while the text area is showing. With the confess panel up, it starts the
	/// confession. With the rival warning up, it only swaps the warning for the confess panel, so
	/// the rival case takes two presses.
	/// </summary>
	private void _OnPressConfess()
	{
		if(!m_textSpace.gameObject.activeSelf)
		{
			if(m_confessSet.gameObject.activeSelf)
			{
				UtilityLib.SafeSetActive(m_confessSet.gameObject, false);
				UtilityLib.SafeSetActive(m_confessButton.gameObject, false);
				UtilityLib.SafeSetActive(m_cancelButton.gameObject, false);
				UtilityLib.SafeSetActive(m_confessionHeader.gameObject, false);
				UtilityLib.SafeSetActive(m_textSpace, true);
				UtilityLib.SafeSetActive(m_textSpace.FindChild("continue"), true);
				m_pageNumber = 1;
				m_confessionStrings = Regex.Split(WinterChristmasData.GetConfessionText(m_senpaiIndex), "\n\n");
				m_text.SetText(m_confessionStrings[0]);
				m_confessionText.text = m_confessionStrings[0];
				// A previous boyfriend loses all confession hearts and has its SLM hearts set to
				// 18 before this character takes the place.
				if(m_currentBoyfriend != -1 &&
					m_currentBoyfriend != m_senpaiIndex)
				{
					WinterChristmasData.SetConfessionHearts(m_currentBoyfriend, 0);
					WinterChristmasData.SetNewSLMHearts(m_currentBoyfriend, 18);
				}
				// Setting the index here makes the later popup OK take the boyfriend branch of
				// _OnPressOK.
				m_currentBoyfriend = m_senpaiIndex;
				UtilityLib.SafeSetActive(m_snowRoot, false);
				UtilityLib.SafeSetActive(m_bfSparkles, true);
				AnimationLib.AddSparkleAnimations(m_bfSparkles.gameObject, 1f, 3f);
				WinterChristmasData.SetBoyfriendIndex(m_senpaiIndex);
			}
			else if(m_warningSet.gameObject.activeSelf)
			{
				UtilityLib.SafeSetActive(m_warningSet.gameObject, false);
				UtilityLib.SafeSetActive(m_cover.gameObject, false);
				TextMeshPro confirmTitle = m_confessButton.transform.FindChild("text").GetComponent<TextMeshPro>();
				if(confirmTitle != null)
				{
					confirmTitle.text = Translator.Translate(Translator.WordType.OK);
				}
				TextMeshPro cancelTitle = m_cancelButton.transform.FindChild("text").GetComponent<TextMeshPro>();
				if(cancelTitle != null)
				{
					cancelTitle.text = Translator.Translate(Translator.WordType.CANCEL);
				}
				UtilityLib.SafeSetActive(m_confessSet.gameObject, true);
			}
		}
	}

	#endregion

	#region Data

	/// <summary>
	/// Background tints for hearts 0 to 3, the kiss moment and the boyfriend view, given as 0..255
	/// channel values divided into Unity's 0..1 range.
	/// </summary>
	private UnityEngine.Color m_default = UnityEngine.Color.black;
	private UnityEngine.Color m_level1 = new UnityEngine.Color(65f / 255f, 87f / 255f, 109f / 255f);
	private UnityEngine.Color m_level2 = new UnityEngine.Color(91f / 255f, 166f / 255f, 168f / 255f);
	private UnityEngine.Color m_level3 = new UnityEngine.Color(143f / 255f, 218f / 255f, 204f / 255f);
	private UnityEngine.Color m_kissColor = new UnityEngine.Color(199f / 255f, 239f / 255f, 232f / 255f);
	private UnityEngine.Color m_bfColor = new UnityEngine.Color(248f / 255f, 222f / 255f, 209f / 255f);
	/// <summary>
	/// Index of the boyfriend character, or -1 for none; _OnPressConfess changes it during the
	/// scene.
	/// </summary>
	private int m_currentBoyfriend = -1;

	/// <summary>
	/// Three entries each, indexed by heart slot, filled in _InitializeScene.
	/// </summary>
	private List<Transform> m_barList = new List<Transform>();
	private List<Transform> m_heartList = new List<Transform>();
	private List<TextMeshPro> m_tmpList = new List<TextMeshPro>();
	/// <summary>
	/// Bar charge needed to earn the heart; at 15 per second of rubbing, that is 5 seconds.
	/// </summary>
	private float m_barChargeMax = 75f;
	/// <summary>
	/// Seconds in LOVEMODE_KISS before the finger guide shows; counted down only once per scene.
	/// </summary>
	private float m_kissTutorial = 1.5f;
	/// <summary>
	/// Seconds after the bar passes m_barChargeMax before a finger lift is acted on.
	/// </summary>
	private float m_afterRubLock = 1f;
	/// <summary>
	/// Trail heart alpha lost per second, in 0..255 units; 250 gives about 1.02 s of fade.
	/// </summary>
	private float m_effectSpeed = 250f;

	#endregion

	#region Implementation

	/// <summary>
	/// Current stage, set in _InitializeScene and changed by input, callbacks and animation end
	/// delegates.
	/// </summary>
	private State m_state;
	private int m_senpaiIndex = 0;

	/// <summary>
	/// Guards the kiss tap so the hearts and white fade run once per kiss stage; reset when a ring
	/// sequence ends.
	/// </summary>
	private bool b_isKissDone = false;

	#region Object Roots

	private GameObject m_rootObj = null;

	#endregion

	#region Sets

	/// <summary>
	/// Full-screen sprite placed in front of the results and warning panels through its sorting
	/// order.
	/// </summary>
	private Transform m_cover = null;
	private Transform m_resultsSet = null;
	private Transform m_warningSet = null;
	private Transform m_confessSet = null;
	private Transform m_popupSet = null;

	#endregion

	#region Objects

	#region Biggies

	/// <summary>
	/// Character picture; the closed eyes, kiss face and blush are child overlays of it.
	/// </summary>
	private Transform m_CGSpot = null;
	private Transform m_eyesSpot = null;
	private Transform m_kissSpot = null;
	private Transform m_CGblush = null;

	#endregion

	#region Small

	/// <summary>
	/// Saved heart count for this character, kept within 0..3 by the code that changes it.
	/// </summary>
	private int m_currentHeartLevel = 0;

	#region Text
	
	private Transform m_textSpace = null;
	/// <summary>
	/// Confession page on screen: 1 to 3 while paging, 0 before paging starts and after it ends.
	/// </summary>
	private int m_pageNumber = 0;
	private string[] m_confessionStrings = null;

	#endregion

	#region Buttons

	private Transform m_barCover = null;
	private Transform m_barMoving = null;
	/// <summary>
	/// Last touch read, kept between frames.
	/// </summary>
	private TapHandler.Touch m_touch;
	private float m_swipeSoundTimer = 0f;
	/// <summary>
	/// Seconds the closed-eyes overlay stays while the finger moves outside the zones.
	/// </summary>
	private float m_eyeCharge = 0f;
	/// <summary>
	/// Grows from 0 while rubbing and is never reduced in this class, so the bar fills once per
	/// visit.
	/// </summary>
	private float m_barChargeCurrent = 0f;
	private AnimationBehavior m_barMoveAnim = null;

	#endregion

	#region Hearts

	private Transform m_heartsForRubbing = null;
	private Transform m_heartSparkles = null;
	private Transform m_ringSparkles = null;
	private Transform m_hearts = null;

	#endregion
	
	#region Snow Effects
	
	private Transform m_snowRoot = null;
	private Transform m_bfSparkles = null;

	#endregion
	
	#region Ring
	
	private Transform m_ring = null;
	/// <summary>
	/// Set when a touch begins in a text state while the text is showing; cleared when the ring
	/// sequence starts.
	/// </summary>
	private bool m_readyToGiveRing = false;

	#endregion

	#region Hand Things

	private Transform m_fingerGuide = null;
	
	#endregion

	#region Transitions
	
	/// <summary>
	/// Full-screen white sprite whose alpha is faded in and out around the kiss.
	/// </summary>
	private Transform m_whiteCover = null;
	
	#endregion

	#region Heart/SLM Level

	private Transform m_header = null;
	
	private TextMeshPro m_confessionText = null;
	private TextMeshPro m_heartsText = null;
	
	private UIText m_text;

	#endregion

	#region Backgrounds

	/// <summary>
	/// Background renderer whose colour carries the heart-level and boyfriend tints.
	/// </summary>
	private SpriteRenderer m_bgColor = null;

	#endregion

	#region Button Stuff

	private Transform m_okButton = null;
	private Transform m_backButton = null;
	private Transform m_cancelButton = null;
	private Transform m_confessButton = null;
	private Transform m_replayButton = null;

	#endregion

	private Transform m_confessionHeader = null;
	/// <summary>
	/// Seconds until the next trail heart may appear.
	/// </summary>
	private float m_draggingEffectDelay = 0f;
	/// <summary>
	/// Next trail pool slot, cycling 0..9.
	/// </summary>
	private int m_itemToAppearIndex = 0;

	#endregion

	#region Animations

	#endregion

	#endregion

	#endregion

	#endregion

}
