/*
 * Runs a catch minigame in which the player drags a stocking sideways to catch falling candy canes
 * and dodge coal, with three lives, a streak multiplier and a result screen that banks the score
 * as candy canes. _InitializeScene wires up the loaded prefab's UI, shows a randomly chosen seen
 * character and switches to the Game state. Each frame in that state, _UpdateScene moves the
 * stocking from touch input, advances and scores the 12 pooled items, and spawns a new one when
 * the delay runs out. Losing the last life calls _TriggerGameOver, which saves the high score and
 * cane total through chained animation callbacks; _ResetGame restores every field and object for a
 * replay.
 */
using UnityEngine;
using System.Collections.Generic;
using SVGImporter;
using PRIRORA.Animation;
using PRIRORA.UI;
using TMPro;

public class ChristmasPrepScene : Scene
{
	/// <summary>
	/// Read only by _TrySpawnItem, as the upper bound in seconds of a spawned item's spin duration.
	/// </summary>
	private const float GAME_TIME = 40f;
	private const float TARGET_SCORE = 125f;
	/// <summary>
	/// Each caught good item adds 3.5 to the fall speed modifier until it reaches
	/// DIFFICULY_SCALE_MAX. The cap of 750 is reached on the 215th hit (214 × 3.5 = 749), after
	/// which items fall at 300 + 750 = 1050 units per second.
	/// </summary>
	private const float DIFFICULY_SCALE = 3.5f;
	private const float DIFFICULY_SCALE_MAX = 750f;
	/// <summary>
	/// The spawn delay is drawn between MIN_DELAY and MAX_DELAY, each lowered by its
	/// MAXIMUM_REDUCTION scaled by how far the speed modifier is toward its cap. At zero the range
	/// is 0.5–1.25 s; at the cap it is 0.1–0.15 s.
	/// </summary>
	private const float MIN_DELAY = 0.5f;
	private const float MIN_DELAY_MAXIMUM_REDUCTION = 0.4f;
	private const float MAX_DELAY = 1.25f;
	private const float MAX_DELAY_MAXIMUM_REDUCTION = 1.1f;
	private const float PENALTY_AMOUNT = 5f;

	private const float IDEAL_WIDTH = 416f;

	public enum State
	{
		Intro,
		Game,
		Ending,
		Result,
		Size,
	}

	/// <summary>
	/// Size is the value before initialization. _InitializeScene and _ResetGame set Game,
	/// _TriggerGameOver sets Result, and only Game does any per-frame work.
	/// </summary>
	private State m_state = State.Size;
	
	private GameObject m_rootObj;
	private Transform m_black;
	private Transform m_stocking;
	private Transform m_controlPoint;
	private Transform m_stockingThrob;
	private Transform m_sweatDrop;
	private Transform m_currentBest;
	private Transform m_newBest;
	private Transform m_stars;
	private Transform m_snowRoot;
	private Transform m_glow;
	private Transform m_comboTrans;
	private Transform m_x2;
	private Transform m_x3;
	private Transform m_x5;
	private Transform m_backButton;
	private Transform m_bestCover;
	private Transform m_replayButton;
	private Transform m_openButton;
	private Transform m_lockedButton;

	private TextMeshPro m_hitCount;
	private TextMeshPro m_comboCount;
	private TextMeshPro m_comboCount2;
	private TextMeshPro m_caneCount;
	private TextMeshPro m_resultsText;
	private TextMeshPro m_currentBestText;
	private TextMeshPro m_earnedText;
	private TextMeshPro m_bestText;
	private TextMeshPro m_newBestText;
	private Transform m_canesSub;
	private TextMeshPro m_earnedText2;

	private SVGRenderer m_glowRight;
	private SVGRenderer m_glowLeft;

	/// <summary>
	/// m_hits counts catches and drives difficulty, while m_score adds the current multiplier per
	/// catch, so the two diverge once a streak reaches 10.
	/// </summary>
	private float m_hits = 0;
	/// <summary>
	/// m_combo only sets the catch sound's pitch and is zeroed at each multiplier step.
	/// m_totalCombo is the unbroken streak shown on screen and selects the multiplier. A lost life
	/// zeroes both.
	/// </summary>
	private float m_combo = 0;
	private float m_totalCombo = 0;
	private float m_score = 0;

	/// <summary>
	/// Takes only the values 1, 2, 3 or 5, set from m_totalCombo in _UpdateItems.
	/// </summary>
	private int m_multiplier = 1;
	/// <summary>
	/// Base fall speed in local units per second; the modifier below is added on top.
	/// </summary>
	private float m_gameSpeed = 300f;
	private float m_gameSpeedModifier = 0f;

	/// <summary>
	/// These three parallel arrays cover the 12 children of itemRoot and share an index. An item
	/// whose local y is at or below -900 is parked and free for _GetReadyItem; any item above that
	/// falls each frame.
	/// </summary>
	private Transform[] m_itemsList = new Transform[12];
	private SVGRenderer[] m_svgList = new SVGRenderer[12];
	private bool[] m_isGoodList = new bool[12];

	private GameObject[] m_heartsList = new GameObject[3];
	/// <summary>
	/// Seconds left before the next spawn attempt.
	/// </summary>
	private float m_nextItemSpawn = 0;

	private List<TextMeshPro> m_tmpList = new List<TextMeshPro>();

	private int m_charIndex;
	private Transform m_senpai;

	private SVGAsset m_candyCane;
	private SVGAsset m_candyCanex3;
	private SVGAsset m_candyCanex5;
	private SVGAsset m_coal;

	private bool m_timerLock = true;

	private TapHandler.Touch m_touch;

	private int m_lives = 3;

	/// <summary>
	/// Written by _GetReadyItem and read by _TrySpawnItem right after it, so the skin and good/bad
	/// flag land on the slot that was just handed out.
	/// </summary>
	private int m_itemIndex;

	public ChristmasPrepScene()
	{
	}

	/// <summary>
	/// Assigned only at the end of _InitializeScene, so Instance is null until the scene has been
	/// built.
	/// </summary>
	private static ChristmasPrepScene m_instance = null;
	public static ChristmasPrepScene Instance
	{
		get
		{
			return m_instance;
		}
	}

	public override void LoadResources()
	{
		 
	}

	public override bool HasLoadedResources()
	{
		// Nothing is loaded here; the scene counts as ready once the shared resource loader has
		// finished.
		return ResourceLoader.HasFinishedLoading == true;
	}

	protected override bool _HasInitializeScene()
	{
        // This method is polled, and each call starts the black fade-out again. It reports ready
        // only after _InitializeScene has set the instance and found the root prefab.
        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);

		if (m_instance != null && m_rootObj != null)
		{
			return true;
		}

		return false;
	}

	protected override void _InitializeScene(params object[] param)
	{
		// Gathers the indices of every character the player has seen and picks one uniformly. The
		// int overload of Random.Range excludes its upper bound, so the pick is always a valid
		// list index.
		List<int> temp = new List<int>();

		for(int i = 0; i < (int)SenpaiID.MAX; i++)
		{
			if (DataManager.Instance.IsSenpaiSeen(i) == true)
			{
				temp.Add(i);
			}
		}

		m_charIndex = temp[UnityEngine.Random.Range(0, temp.Count)];

		m_rootObj = ResourceLoader.GetResource(PrefabID.ChristmasPrepRoot);
		if (m_rootObj != null)
		{
			UILib.AutoPositionOnScreen(m_rootObj);

			// The full-screen layers get a world scale equal to the screen's pixel size.
			UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("bg"), new Vector3(Screen.width, Screen.height, 1f));
            UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("cover"), new Vector3(Screen.width, Screen.height, 1f));
            UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("instructionsCover"), new Vector3(Screen.width, Screen.height, 1f));
			UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("classroom"), new Vector3(Screen.width, Screen.height, 1f));
			UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("black"), new Vector3(Screen.width, Screen.height, 1f));

			m_black = m_rootObj.transform.FindChild("black");

			m_hitCount = m_rootObj.transform.FindChild("UPPER_RIGHT/Hits/count_text").GetComponent<TextMeshPro>();
			m_tmpList.Add(m_hitCount);
			m_caneCount = m_rootObj.transform.FindChild("UPPER_RIGHT/Canes/count_text").GetComponent<TextMeshPro>();
			m_tmpList.Add(m_caneCount);

			m_currentBest = m_rootObj.transform.FindChild("UPPER_RIGHT/Hits/best");
			m_newBest = m_rootObj.transform.FindChild("UPPER_RIGHT/Hits/newBest");

			m_currentBestText = m_currentBest.transform.FindChild("count_text").GetComponent<TextMeshPro>();
			m_tmpList.Add(m_currentBestText);
			// The translated string's "(number)" placeholder is replaced with the saved candy cane
			// high score.
			m_currentBestText.text = Translator.Translate(Translator.WordType.EXTRA291).Replace("(number)", ChristmasData.GetHighScoreCandyCanes().ToString());

			TextMeshPro tempText = m_newBest.transform.FindChild("count_text").GetComponent<TextMeshPro>();
			m_tmpList.Add(tempText);
			tempText.text = Translator.Translate(Translator.WordType.EXTRA292);


			// Heart i is the "heart" object under the i-th child of Hearts. When lives drop to n,
			// heart n is hidden, so three losses hide hearts 2, 1, then 0.
			for (int i = 0; i < 3; i++)
			{
				m_heartsList[i] = m_rootObj.transform.FindChild("UPPER_CENTER/Hearts").GetChild(i).FindChild("heart").gameObject;
			}

			m_resultsText = m_rootObj.transform.FindChild("UPPER_CENTER/Results/text").GetComponent<TextMeshPro>();
			m_tmpList.Add(m_resultsText);
			m_resultsText.text = Translator.Translate(Translator.WordType.EXTRA196);

			m_comboTrans = m_rootObj.transform.FindChild("UPPER_LEFT/Combo");
			m_x2 = m_comboTrans.FindChild("x2");
			m_x3 = m_comboTrans.FindChild("x3");
			m_x5 = m_comboTrans.FindChild("x5");

			m_comboCount = m_comboTrans.FindChild("count_text").GetComponent<TextMeshPro>();
			m_tmpList.Add(m_comboCount);
			m_comboCount2 = m_comboTrans.FindChild("count_text/count_text").GetComponent<TextMeshPro>();
			m_tmpList.Add(m_comboCount2);

			TextMeshPro comboText = m_comboTrans.FindChild("combo").GetComponent<TextMeshPro>();
			m_tmpList.Add(comboText);
			comboText.text = Translator.Translate(Translator.WordType.EXTRA294);

			TextMeshPro x2Text = m_comboTrans.FindChild("x2/count").GetComponent<TextMeshPro>();
			m_tmpList.Add(x2Text);
			x2Text.text = "x2";
			TextMeshPro x2Bonus = m_comboTrans.FindChild("x2/bonus").GetComponent<TextMeshPro>();
			m_tmpList.Add(x2Bonus);
			x2Bonus.text = Translator.Translate(Translator.WordType.EXTRA295);

			TextMeshPro x3Text = m_comboTrans.FindChild("x3/count").GetComponent<TextMeshPro>();
			m_tmpList.Add(x3Text);
			x3Text.text = "x3";
			TextMeshPro x3Bonus = m_comboTrans.FindChild("x3/bonus").GetComponent<TextMeshPro>();
			m_tmpList.Add(x3Bonus);
			x3Bonus.text = Translator.Translate(Translator.WordType.EXTRA295);

			TextMeshPro x5Text = m_comboTrans.FindChild("x5/count").GetComponent<TextMeshPro>();
			m_tmpList.Add(x5Text);
			x5Text.text = "x5";
			TextMeshPro x5Bonus = m_comboTrans.FindChild("x5/bonus").GetComponent<TextMeshPro>();
			m_tmpList.Add(x5Bonus);
			x5Bonus.text = Translator.Translate(Translator.WordType.EXTRA295);

			m_bestText = m_rootObj.transform.FindChild("MIDDLE_CENTER/best").GetComponent<TextMeshPro>();
			m_tmpList.Add(m_bestText);
			m_bestText.text = Translator.Translate(Translator.WordType.EXTRA291).Replace("(number)", ChristmasData.GetHighScoreCandyCanes().ToString()); 
			m_newBestText = m_rootObj.transform.FindChild("MIDDLE_CENTER/best/cover/text").GetComponent<TextMeshPro>();
			m_tmpList.Add(m_newBestText);
			m_newBestText.text = Translator.Translate(Translator.WordType.EXTRA292);
			m_canesSub = m_rootObj.transform.FindChild("MIDDLE_CENTER/CanesSub");
			m_earnedText2 = m_canesSub.FindChild("count_text").GetComponent<TextMeshPro>();

			m_earnedText = m_rootObj.transform.FindChild("MIDDLE_CENTER/Canes/count_text").GetComponent<TextMeshPro>();
			m_tmpList.Add(m_earnedText);

			m_snowRoot = m_rootObj.transform.FindChild("MIDDLE_CENTER/Canes/snowRoot");

			m_bestCover = m_rootObj.transform.FindChild("MIDDLE_CENTER/best/cover");

			m_stocking = m_rootObj.transform.FindChild("MIDDLE_CENTER/stocking");
			m_controlPoint = m_stocking.FindChild("control point");
			m_stockingThrob = m_stocking.transform.FindChild("stocking");
			m_glow = m_stocking.transform.FindChild("glow");
			m_sweatDrop = m_stocking.transform.FindChild("sweat");
			m_stars = m_stocking.transform.FindChild("starRoot");
			UtilityLib.SafeSetActive(m_sweatDrop, false);

			m_glowLeft = m_rootObj.transform.FindChild("UPPER_LEFT/glow").GetComponent<SVGRenderer>();
			m_glowRight = m_rootObj.transform.FindChild("UPPER_RIGHT/glow").GetComponent<SVGRenderer>();
			
			m_backButton = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
			if (m_backButton != null)
			{
				PRIRORA.UI.UIButton button = UILib.AddDefaultButton(m_backButton, _OnPressBack);
				button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BackButtonPress));
			}
			// Back, replay, open and locked buttons stay hidden until the result sequence in
			// _TriggerGameOver shows them.
			UtilityLib.SafeSetActive(m_backButton.gameObject, false);
			
			m_replayButton = m_rootObj.transform.FindChild("LOWER_LEFT/replay");
			if (m_replayButton != null)
			{
				PRIRORA.UI.UIButton button = UILib.AddDefaultButton(m_replayButton, _ResetGame);
				button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));
			}
			TextMeshPro uppertext2 = m_replayButton.FindChild("text").GetComponent<TextMeshPro>();
			m_tmpList.Add(uppertext2);
			UtilityLib.SafeSetActive(m_replayButton.gameObject, false);
			uppertext2.text = Translator.Translate(Translator.WordType.SCHOOLFEST11);
			
			m_openButton = m_rootObj.transform.FindChild("LOWER_RIGHT/open");
			if (m_openButton != null)
			{
				PRIRORA.UI.UIButton button = UILib.AddDefaultButton(m_openButton, _OpenPrize);
				button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress));
			}
			TextMeshPro lowerRightText1 = m_openButton.FindChild("text").GetComponent<TextMeshPro>();
			m_tmpList.Add(lowerRightText1);
			UtilityLib.SafeSetActive(m_openButton.gameObject, false);
			lowerRightText1.text = Translator.Translate(Translator.WordType.EXTRA202);

			m_lockedButton = m_rootObj.transform.FindChild("LOWER_RIGHT/notEnough");
			TextMeshPro lowerRightText2 = m_lockedButton.FindChild("text").GetComponent<TextMeshPro>();
			m_tmpList.Add(lowerRightText2);
			UtilityLib.SafeSetActive(m_lockedButton.gameObject, false);
			// The placeholder is filled with 100, the same cane total _TriggerGameOver checks when
			// choosing between this button and the open button.
			lowerRightText2.text = Translator.Translate(Translator.WordType.EXTRA293).Replace("(number)", "100");
		}

		// Fills the item pool from itemRoot's first 12 children and marks each one good. Their
		// fall position is set only when _TrySpawnItem hands them out.
		for(int i = 0; i < 12; i++)
		{
			m_itemsList[i] = m_rootObj.transform.FindChild("MIDDLE_CENTER/itemRoot").GetChild(i);
			m_svgList[i] = m_itemsList[i].GetComponent<SVGRenderer>();
			m_isGoodList[i] = true;
		}

		m_candyCane = ResourceLoader.GetResource(SVGAssetID.CandyCane);
		m_candyCanex3 = ResourceLoader.GetResource(SVGAssetID.CandyCaneX3);
		m_candyCanex5 = ResourceLoader.GetResource(SVGAssetID.CandyCaneX5);
		m_coal = ResourceLoader.GetResource(SVGAssetID.Coal);

		m_senpai = m_stocking.transform.FindChild("senpai");

		// The character is built from its first outfit prefab and first headgear asset, and the
		// same head art is also shown on the target face in the upper right.
		PrefabID attire = CharacterManager.Instance.GetCharacterFromIndex(m_charIndex).CharacterOutfitList[0];
		GameObject senpai = ResourceLoader.GetResource(attire);
		senpai.transform.parent = m_senpai;
		senpai.GetComponent<Animator>().Play("ChristmasGame");
		SVGAssetID characterGear = CharacterManager.Instance.GetCharacterFromIndex(m_charIndex).CharacterHeadGearList[0][0];
		SVGAsset head = ResourceLoader.GetResource(characterGear);
		m_rootObj.transform.FindChild("UPPER_RIGHT/Target/face").GetComponent<SVGRenderer>().vectorGraphics = head;
		senpai.transform.FindChild("torso/head").GetComponent<SVGRenderer>().vectorGraphics = head;
		m_senpai.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
		m_senpai.transform.localPosition = new Vector3(160f, -160f, 1f);

		// Every renderer in the character is moved to the UI layer and has its sorting order
		// raised by 2300. _ResetGame repeats this for each new character.
		SVGRenderer[] renderers = senpai.GetComponentsInChildren<SVGRenderer>();
		if (renderers != null)
		{
			int uiLayerNum = LayerMask.NameToLayer("UI");

			for (int j = 0; j < renderers.Length; j++)
			{
				if (renderers[j] != null)
				{
					renderers[j].sortingOrder += 2300;
					renderers[j].gameObject.layer = uiLayerNum;
				}
			}
		}
		
		// These are the same starting values that _ResetGame restores for a replay.
		m_lives = 3;
		
		m_gameSpeedModifier = 0f;
		
		m_combo = 0;
		m_totalCombo = 0;
		m_score = 0;
		m_hits = 0;
		m_multiplier = 1;
		
		m_timerLock = true;
		
		m_instance = this;

		m_state = State.Game;

		// The main game root is hidden while this scene runs, and _DisposeScene shows it again.
		if (GameScene.Instance != null)
		{
			GameScene.Instance.Root.SetActive(false);
		}
	}

	protected override void _UpdateScene(float dt)
	{
		switch (m_state)
		{
			case State.Intro:
				break;
			case State.Game:
				// Input runs first so the catch test in _UpdateItems uses the stocking position
				// set this frame.
				_UpdateInput(dt);
				_UpdateItems(dt);

				// The countdown runs only while positive. Once it is spent, a spawn is tried every
				// frame, and only a successful spawn sets a new delay, so a full pool simply
				// retries next frame.
				if (m_nextItemSpawn > 0)
				{
					m_nextItemSpawn -= dt;
				}
				else
				{
					_TrySpawnItem();
				}

				break;
			case State.Ending:
				break;
			case State.Result:
				break;
		}
	}

	protected override void _PauseScene()
	{

	}

	protected override void _UnpauseScene()
	{

	}

	protected override void _DisposeScene()
	{
		if (GameScene.Instance != null)
		{
			GameScene.Instance.Root.SetActive(true);
		}
	}

	/// <summary>
	/// Drags the stocking horizontally using only the first touch, keeping it inside 5%–95% of the
	/// viewport width, and shows the glow while any touch is down.
	/// </summary>
	private void _UpdateInput(float dt)
	{
		if (TapHandler.TouchCount > 0)
		{
			m_touch = TapHandler.GetTouch(0);

			// A new touch anchors the control point at the touch's world position; later movement
			// is measured against this anchor.
			if (m_touch.phase == TouchPhase.Began)
			{
				m_controlPoint.position = Camera.main.ScreenToWorldPoint(m_touch.position);
			}

			if (m_state == State.Game)
			{
				// The horizontal step is half the screen-x gap between the touch-derived value and
				// the control point. ScreenToWorldPoint turns it back into world x at the
				// stocking's own screen height and depth, and that x is added to the stocking's
				// position.
				float scaler = Camera.main.WorldToScreenPoint(m_touch.position).x + (Screen.width / 2);

				float cameraEndPoint = Camera.main.WorldToScreenPoint(m_controlPoint.position).x;

				Vector3 tempVec = new Vector3((scaler - cameraEndPoint) / 2, Camera.main.WorldToScreenPoint(m_stocking.position).y, Camera.main.WorldToScreenPoint(m_stocking.position).z);

				float differenceInPos = Camera.main.ScreenToWorldPoint(tempVec).x;

				float newX = m_stocking.position.x + differenceInPos;

				// If the step would carry the stocking past either edge of the band, the anchor is
				// moved to the current touch, so the next frame measures from there instead of
				// piling up offset.
				if (newX < Camera.main.ViewportToWorldPoint(new Vector3(.05f, 0, 0)).x || newX > Camera.main.ViewportToWorldPoint(new Vector3(.95f, 0, 0)).x)
				{
					m_controlPoint.position = Camera.main.ScreenToWorldPoint(m_touch.position);
				}

				newX = Mathf.Clamp(newX, Camera.main.ViewportToWorldPoint(new Vector3(.05f, 0, 0)).x, Camera.main.ViewportToWorldPoint(new Vector3(.95f, 0, 0)).x);

				m_stocking.position = new Vector3(newX, m_stocking.position.y, m_stocking.position.z);
			}

			if (m_glow.gameObject.activeSelf == false)
			{
				UtilityLib.SafeSetActive(m_glow.gameObject, true);
			}
		}
		else
		{
			if (m_glow.gameObject.activeSelf == true)
			{
				UtilityLib.SafeSetActive(m_glow.gameObject, false);
			}
		}
	}

	/// <summary>
	/// Moves every active item down, flips m_timerLock once any item passes y -300, and then runs
	/// two tests on each item. A catch band scores or costs a life, and a miss band below it costs
	/// a life for good items. The loop returns early on game over.
	/// </summary>
	private void _UpdateItems(float dt)
	{
		for(int i = 0; i < 12; i++)
		{
			// Only items above -900 move. One may overshoot to, say, -905, and it still counts as
			// parked because _GetReadyItem tests with <= -900.
			if (m_itemsList[i].transform.localPosition.y > -900f)
			{
				m_itemsList[i].transform.localPosition = new Vector3(m_itemsList[i].localPosition.x, m_itemsList[i].localPosition.y - (m_gameSpeed + m_gameSpeedModifier) * dt, m_itemsList[i].localPosition.z);
			}

			if (m_timerLock == true)
			{
				if (m_itemsList[i].transform.localPosition.y < -300f)
				{
					m_timerLock = false;
				}
			}

			// The catch band is local y strictly between -375 and -325 and x strictly between
			// stocking x - 110 and stocking x + 80, which is lopsided to the left. With the
			// stocking at x 0, an item at (75, -350) is caught and one at (-115, -350) is not.
			if (m_itemsList[i].transform.localPosition.y > -375f)
			{
				if (m_itemsList[i].transform.localPosition.y < -325f)
				{
					if (m_itemsList[i].localPosition.x < m_stocking.localPosition.x + 80f)
					{
						if (m_itemsList[i].localPosition.x > m_stocking.localPosition.x - 110f)
						{
							// The item is parked right away, so it can't be caught again or reach
							// the miss band later.
							m_itemsList[i].transform.localPosition = new Vector3(m_itemsList[i].localPosition.x, -900f, 0f);
							if (m_isGoodList[i] == true)
							{
								m_combo++;
								SoundObject soundObj = SoundManager.Instance.PlaySFX(SoundManager.SfxID.TGCoinAward);
								if (soundObj != null)
								{
									soundObj.Volume = .25f;
									// Pitch is worked out before m_totalCombo is incremented. For
									// example, catch 1 gets 1 + 1 × 0.1 = 1.1, catch 10 gets 1 +
									// 10 × 0.1 = 2.0, catch 11 (streak 10, combo reset to 1) drops
									// to 1.1, and catch 50 (streak 49, combo 25) gets 1 + 25 ×
									// 0.04 = 2.0.
									if (m_totalCombo > 25)
									{
										soundObj.Source.pitch = 1f + (m_combo * .04f);
									}
									else if (m_totalCombo > 10)
									{
										soundObj.Source.pitch = 1f + (m_combo * .067f);
									}
									else
									{
										soundObj.Source.pitch = 1f + (m_combo * .1f);
									}
								}

								m_totalCombo++;
								// On the fifth catch in a row, the combo panel slides from its
								// rest x of -180 to x 80. The check uses exact equality, so a
								// slide starts only from the rest position and not while the panel
								// is mid-move.
								if (m_totalCombo > 4)
								{
									if (m_comboTrans.localPosition.x == -180f)
									{
										AnimationLib.LerpLocalPosGameObject(m_comboTrans.gameObject, new Vector3(80f, -110, 0), .5f);
									}
								}
								m_comboCount.text = m_totalCombo.ToString();
								m_comboCount2.text = m_totalCombo.ToString();

								// The multiplier steps up to 2 at streak 10, 3 at streak 25 and 5
								// at streak 50. Each step shows only its own badge and zeroes
								// m_combo, and the x3 and x5 steps also reskin the good items
								// already in play.
								if (m_totalCombo == 10)
								{
									m_multiplier = 2;
									m_combo = 0;
									UtilityLib.SafeSetActive(m_x2.gameObject, true);
									AnimationLib.PingPongLocalScaleGameObject(m_x2.gameObject, Vector3.one, new Vector3(1.25f, 1.25f, 1f), 2f, false);
									UtilityLib.SafeSetActive(m_x3.gameObject, false);
									UtilityLib.SafeSetActive(m_x5.gameObject, false);
								}
								else if (m_totalCombo == 25)
								{
									m_multiplier = 3;
									m_combo = 0;
									_SwitchCanes(1);
									UtilityLib.SafeSetActive(m_x2.gameObject, false);
									UtilityLib.SafeSetActive(m_x3.gameObject, true);
									AnimationLib.PingPongLocalScaleGameObject(m_x3.gameObject, Vector3.one, new Vector3(1.25f, 1.25f, 1f), 2f, false);
									UtilityLib.SafeSetActive(m_x5.gameObject, false);
								}
								else if (m_totalCombo == 50)
								{
									m_multiplier = 5;
									m_combo = 0;
									_SwitchCanes(2);
									UtilityLib.SafeSetActive(m_x2.gameObject, false);
									UtilityLib.SafeSetActive(m_x3.gameObject, false);
									UtilityLib.SafeSetActive(m_x5.gameObject, true);
									AnimationLib.PingPongLocalScaleGameObject(m_x5.gameObject, Vector3.one, new Vector3(1.25f, 1.25f, 1f), 2f, false);
								}
								else if (m_totalCombo > 50)
								{
									if (m_combo >= 10)
									{
										m_combo = 0;
									}
								}

								_CatchAnim();

								// The score adds the multiplier after any step on this same catch.
								// Catches 1–9 score 1 each (9 points) and catch 10 scores 2, for
								// 11; catches 11–24 add 28 for 39, and catch 25 scores 3, for 42.
								m_hits++;
								m_score += m_multiplier;
								m_hitCount.text = m_score.ToString();

								// As soon as the running score passes the saved high score, the
								// "best" label is swapped for the "new best" label. The saved
								// value itself changes only in _TriggerGameOver.
								if (m_score > ChristmasData.GetHighScoreCandyCanes())
								{
									UtilityLib.SafeSetActive(m_currentBest.gameObject, false);
									UtilityLib.SafeSetActive(m_newBest.gameObject, true);
								}
								
								// The modifier is recomputed from the total hits rather than
								// increased step by step, so it never goes down within a game.
								m_gameSpeedModifier = m_hits * DIFFICULY_SCALE;
								if (m_gameSpeedModifier > DIFFICULY_SCALE_MAX)
								{
									m_gameSpeedModifier = DIFFICULY_SCALE_MAX;
								}
							}
							else
							{
								SoundManager.Instance.PlaySFX(SoundManager.SfxID.Error);

								_MissAnim();

								// Lives are clamped at 0 before being used as the heart index, so
								// hearts 2, 1 and 0 are hidden in turn.
								m_lives--;
								if (m_lives < 0)
								{
									m_lives = 0;
								}
								m_combo = 0;
								m_totalCombo = 0;
								m_comboCount.text = m_totalCombo.ToString();
								m_comboCount2.text = m_totalCombo.ToString();
								m_multiplier = 1;

								if (m_comboTrans.localPosition.x == 80f)
								{
									AnimationLib.LerpLocalPosGameObject(m_comboTrans.gameObject, new Vector3(-180, -110, 0), .5f);
								}

								UtilityLib.SafeSetActive(m_heartsList[m_lives], false);

								// Returning skips the remaining items for this frame, because
								// _TriggerGameOver has already moved the state to Result.
								if (m_lives == 0)
								{
									_TriggerGameOver();
									return;
								}
							}
						}
					}
				}
			}

			// A good item that falls into the band between -650 and -800 costs a life. Coal is
			// ignored here and keeps falling until it parks at -900.
			if (m_itemsList[i].localPosition.y < -650f)
			{
				if (m_itemsList[i].localPosition.y > -800)
				{
					if (m_isGoodList[i] == true)
					{
						SoundManager.Instance.PlaySFX(SoundManager.SfxID.Error);

						_MissAnim();

						m_lives--;
						if (m_lives < 0)
						{
							m_lives = 0;
						}
						m_combo = 0;
						m_totalCombo = 0;
						if (m_comboTrans.localPosition.x == 80f)
						{
							AnimationLib.LerpLocalPosGameObject(m_comboTrans.gameObject, new Vector3(-180, -110, 0), .5f);
						}
						m_comboCount.text = m_totalCombo.ToString();
						m_comboCount2.text = m_totalCombo.ToString();
						m_multiplier = 1;

						UtilityLib.SafeSetActive(m_heartsList[m_lives], false);

						// Parking the missed item moves it out of the band, so one missed cane
						// costs only one life.
						m_itemsList[i].transform.localPosition = new Vector3(m_itemsList[i].localPosition.x, -900f, 0f);

						if (m_lives == 0)
						{
							_TriggerGameOver();
							return;
						}
					}
				}
			}
		}
	}
	
	private void _TrySpawnItem()
	{
		// If all 12 items are still falling, nothing spawns, and m_nextItemSpawn stays spent so
		// the next frame tries again.
		Transform tempTrans = _GetReadyItem();
		if (tempTrans == null)
		{
			return;
		}

		// The int overload of Random.Range gives a whole x from -300 to 299, and the item starts
		// at local y 800 above the catch band.
		tempTrans.transform.localPosition = new Vector3((float)UnityEngine.Random.Range(-300, 300), 800f, 0f);

		// One spawn in four, on average, is coal (Random.Range(0, 4) returns 0..3). Coal starts
		// upright, while canes get a random tilt of up to 15 degrees either way.
		if (UnityEngine.Random.Range(0, 4) == 0)
		{
			m_svgList[m_itemIndex].vectorGraphics = m_coal;
			m_isGoodList[m_itemIndex] = false;
			tempTrans.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
		}
		else
		{
			// A good item's skin matches the current multiplier, and x2 still uses the plain cane.
			if (m_multiplier == 3)
			{
				m_svgList[m_itemIndex].vectorGraphics = m_candyCanex3;
			}
			else if (m_multiplier == 5)
			{
				m_svgList[m_itemIndex].vectorGraphics = m_candyCanex5;
			}
			else
			{
				m_svgList[m_itemIndex].vectorGraphics = m_candyCane;
			}
			m_isGoodList[m_itemIndex] = true;
			tempTrans.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, UnityEngine.Random.Range(-15f, 15f)));
		}

		// Each item spins toward +2500 or -2500 degrees, chosen at random, over a random 15 to 40
		// seconds.
		if (UnityEngine.Random.Range(0, 2) == 0)
		{
			AnimationLib.LerpLocalRotationGameObject(tempTrans.gameObject, new Vector3(0f, 0, 2500f), (UnityEngine.Random.Range(15f, GAME_TIME)));
		}
		else
		{
			AnimationLib.LerpLocalRotationGameObject(tempTrans.gameObject, new Vector3(0f, 0f, -2500f), (UnityEngine.Random.Range(15f, GAME_TIME)));
		}

		// At 100 hits the modifier is 350, so the ratio is 0.467, min = 0.5 - 0.187 = 0.313 and
		// max = 1.25 - 0.513 = 0.737 seconds.
		float min = MIN_DELAY - (MIN_DELAY_MAXIMUM_REDUCTION * (m_gameSpeedModifier / DIFFICULY_SCALE_MAX));
		float max = MAX_DELAY - (MAX_DELAY_MAXIMUM_REDUCTION * (m_gameSpeedModifier / DIFFICULY_SCALE_MAX));
		m_nextItemSpawn = UnityEngine.Random.Range(min, max);
	}

	private void _SwitchCanes(int level)
	{
		// Levels 0, 1 and 2 apply the plain, x3 and x5 cane skins to every slot flagged good,
		// parked or not. Any other level changes nothing.
		switch(level)
		{
			case 0:
			{
				int size = m_svgList.Length;
				for (int i = 0; i < size; i++)
				{
					if (m_isGoodList[i] == true)
					{
						m_svgList[i].vectorGraphics = m_candyCane;
					}
				}
				break;
			}
			case 1:
			{
				int size = m_svgList.Length;
				for (int i = 0; i < size; i++)
				{
					if (m_isGoodList[i] == true)
					{
						m_svgList[i].vectorGraphics = m_candyCanex3;
					}
				}
				break;
			}
			case 2:
			{
				int size = m_svgList.Length;
				for (int i = 0; i < size; i++)
				{
					if (m_isGoodList[i] == true)
					{
						m_svgList[i].vectorGraphics = m_candyCanex5;
					}
				}
				break;
			}
		}
	}

	/// <summary>
	/// Returns the first parked item in index order and records its slot in m_itemIndex, or returns
	/// null when every item is in flight.
	/// </summary>
	private Transform _GetReadyItem()
	{
		int size = m_itemsList.Length;
		for(int i = 0; i < size; i++)
		{
			if (m_itemsList[i].transform.localPosition.y <= -900f)
			{
				m_itemIndex = i;
				return m_itemsList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Plays the feedback for a lost life. It resets the good items to the plain cane skin, hides
	/// every multiplier badge, drops the sweat drop from y 75 to 0 over 0.5 s and then hides it,
	/// and pulses both side glows' alpha from 0 to 0.5 and back over 0.25 s each way.
	/// </summary>
	private void _MissAnim()
	{
		_SwitchCanes(0);
		UtilityLib.SafeSetActive(m_x2.gameObject, false);
		UtilityLib.SafeSetActive(m_x3.gameObject, false);
		UtilityLib.SafeSetActive(m_x5.gameObject, false);

		m_sweatDrop.transform.localPosition = new Vector3(275f, 75f, 0f);
		UtilityLib.SafeSetActive(m_sweatDrop, true);
		AnimationBehavior sweatAnim = AnimationLib.LerpLocalPosGameObject(m_sweatDrop.gameObject, new Vector3(275f, 0, 0), .5f);
		sweatAnim.onEnd = () => 
		{
			UtilityLib.SafeSetActive(m_sweatDrop, false);
		};

		AnimationBehavior anim = AnimationLib.LerpAlphaColorChange(m_glowLeft, 0f, 0.5f, .25f);
		anim.onEnd = () =>
		{
			AnimationLib.LerpAlphaColorChange(m_glowLeft, 0.5f, 0f, .25f);
		};

		AnimationBehavior anim2 = AnimationLib.LerpAlphaColorChange(m_glowRight, 0f, 0.5f, .25f);
		anim2.onEnd = () =>
		{
			AnimationLib.LerpAlphaColorChange(m_glowRight, 0.5f, 0f, .25f);
		};
	}

	/// <summary>
	/// Plays the catch feedback. The star burst grows from scale 1 to 1.75 while its stars fade
	/// from alpha 1 to 0.25 over 0.25 s and then hides, and the stocking swells to 1.1 and back
	/// over 0.125 s each way before its scale is set to exactly 1.
	/// </summary>
	private void _CatchAnim()
	{
		m_stars.localScale = new Vector3(1f, 1f, 1f);
		UtilityLib.SafeSetActive(m_stars, true);

		AnimationBehavior starsAnim = AnimationLib.LerpLocalScaleGameObject(m_stars.gameObject, new Vector3(1.75f, 1.75f, 1f), .25f);
		starsAnim.onEnd = () => 
		{
			UtilityLib.SafeSetActive(m_stars, false);
		};

		for (int i = 0; i < m_stars.childCount; i++)
		{
			AnimationLib.LerpAlphaColorChange(m_stars.GetChild(i).GetComponent<SVGRenderer>(), 1f, 0.25f, 0.25f);
		} 

		m_stockingThrob.localScale = new Vector3(1f, 1f, 1f);
		AnimationBehavior anim = AnimationLib.LerpLocalScaleGameObject(m_stockingThrob.gameObject, new Vector3(1.1f, 1.1f, 1f), .125f);
		anim.onEnd = () =>
		{
			AnimationBehavior anim2 = AnimationLib.LerpLocalScaleGameObject(m_stockingThrob.gameObject, new Vector3(1f, 1f, 1f), .125f);
			anim2.onEnd = () =>
			{
				m_stockingThrob.localScale = new Vector3(1f, 1f, 1f);
			};
		};
	}
	
	/// <summary>
	/// Replaces the play view with the result view and banks the score. It runs a chain of
	/// animation callbacks: the stocking slides in, the result panels and snow burst appear, the
	/// earned count flies to the cane counter, and then the total is saved and the buttons appear.
	/// </summary>
	private void _TriggerGameOver()
	{
		UtilityLib.SafeSetActive(m_black, true);

		UtilityLib.SafeSetActive(m_comboTrans.gameObject, false);
		UtilityLib.SafeSetActive(m_itemsList[0].parent.gameObject, false);
		UtilityLib.SafeSetActive(m_heartsList[0].transform.parent.gameObject, false);
		UtilityLib.SafeSetActive(m_heartsList[1].transform.parent.gameObject, false);
		UtilityLib.SafeSetActive(m_heartsList[2].transform.parent.gameObject, false);
		UtilityLib.SafeSetActive(m_hitCount.transform.parent.gameObject, false);
		UtilityLib.SafeSetActive(m_resultsText.transform.parent.gameObject, false);
		
		UtilityLib.SafeSetActive(m_glowLeft.gameObject, false);
		UtilityLib.SafeSetActive(m_glowRight.gameObject, false);
		UtilityLib.SafeSetActive(m_sweatDrop.gameObject, false);
		UtilityLib.SafeSetActive(m_stars.gameObject, false);
		UtilityLib.SafeSetActive(m_glow.gameObject, false);

		m_earnedText.text = m_score.ToString();
		m_earnedText2.text = m_score.ToString();
		UtilityLib.SafeSetActive(m_canesSub, true);

		// The high score is compared with the stored value and saved here, before the cane total
		// changes later in the chain.
		if (m_score > ChristmasData.GetHighScoreCandyCanes())
		{
			UtilityLib.SafeSetActive(m_bestCover.gameObject, true);
			m_newBestText.text = Translator.Translate(Translator.WordType.EXTRA292) + ": " + m_score.ToString();
			ChristmasData.SetHighScoreCandyCanes((int)m_score);
		}

		m_caneCount.text = ChristmasData.GetCurrentCandyCanes().ToString();

		// The stocking is moved below the view at y -800 and slides up to -250 over 0.5 s. The
		// result panels and the back button appear only when this slide ends.
		m_stocking.transform.localPosition = new Vector3(0f, -800f, 0f);
		AnimationBehavior anim = AnimationLib.LerpLocalPosGameObject(m_stocking.gameObject, new Vector3(0f, -250f, 0f), .5f);
		anim.onEnd = () => 
		{
			UtilityLib.SafeSetActive(m_backButton.gameObject, true);
			UtilityLib.SafeSetActive(m_resultsText.transform.parent.gameObject, true);
			UtilityLib.SafeSetActive(m_caneCount.transform.parent.gameObject, true);
			m_snowRoot.localScale = new Vector3(.5f, .5f, 1f);
			UtilityLib.SafeSetActive(m_earnedText.transform.parent.gameObject, true);
			UtilityLib.SafeSetActive(m_bestText.transform.gameObject, true);

			AnimationBehavior snowRootAnim = AnimationLib.LerpLocalScaleGameObject(m_snowRoot.gameObject, Vector3.one, .5f);
			snowRootAnim.onEnd = () => 
			{
				UtilityLib.SafeSetActive(m_snowRoot.gameObject, false);
				m_snowRoot.localScale = new Vector3(.5f, .5f, 1f);

				GameObject earnedTextObj = m_earnedText.transform.parent.gameObject;
				AnimationLib.LerpLocalScaleGameObject(earnedTextObj, new Vector3(0.5f, 0.5f, 1f), 0.25f);
				AnimationBehavior anim2 = AnimationLib.LerpLocalPosGameObject(earnedTextObj, new Vector3(275f, 550f, 0f), 0.25f);
				anim2.onEnd = () => 
				{
					UtilityLib.SafeSetActive(earnedTextObj, false);

					// The new total is the stored cane count plus the whole-number score. For
					// example, 60 stored canes plus a score of 42 animates the counter from 60 to
					// 102 over 0.25 s and saves 102, which unlocks the open button.
					int origCount = ChristmasData.GetCurrentCandyCanes();
					int newCount = origCount + (int)m_score;
					
					AnimationLib.CountAnimation(m_caneCount, origCount, newCount, 0.25f);
					ChristmasData.SetCurrentCandyCanes(newCount);

					UtilityLib.SafeSetActive(m_replayButton.gameObject, true);
					// The open button appears only once the saved total reaches 100 canes; below
					// that, the locked button takes its place.
					if (ChristmasData.GetCurrentCandyCanes() >= 100)
					{
						UtilityLib.SafeSetActive(m_openButton.gameObject, true);
					}
					else
					{
						UtilityLib.SafeSetActive(m_lockedButton.gameObject, true);
					}
				};
			};

			for (int i = 0; i < m_snowRoot.childCount; i++)
			{
				AnimationLib.LerpAlphaColorChange(m_snowRoot.GetChild(i).GetComponent<SVGRenderer>(), 1f, 0.25f, .5f);
			}
		};
		// The state changes immediately, not when the animations end, so items and input stop
		// updating while the result sequence plays.
		m_state = State.Result;
	}

	/// <summary>
	/// Restarts play from the result screen. It picks and builds a new character, clears running
	/// animations, restores the visibility, scale and position that _TriggerGameOver changed, parks
	/// every item, refills the hearts, zeroes all counters and returns to Game.
	/// </summary>
	private void _ResetGame()
	{
		UtilityLib.SafeSetActive(m_canesSub, false);
		m_earnedText2.text = "0";

		List<int> temp = new List<int>();
		
		for(int i = 0; i < (int)SenpaiID.MAX; i++)
		{
			if (DataManager.Instance.IsSenpaiSeen(i) == true)
			{
				temp.Add(i);
			}
		}
		
		m_charIndex = temp[UnityEngine.Random.Range(0, temp.Count)];

		PrefabID attire = CharacterManager.Instance.GetCharacterFromIndex(m_charIndex).CharacterOutfitList[0];
		GameObject senpai = ResourceLoader.GetResource(attire);
		Transform child = m_senpai.GetChild(0);
		// The previous character is assumed to be the first child of the senpai holder, and it is
		// destroyed before the new one is attached there.
		UtilityLib.SafeDestroy(child.gameObject);
		senpai.transform.parent = m_senpai;
		senpai.GetComponent<Animator>().Play("ChristmasGame");
		SVGAssetID characterGear = CharacterManager.Instance.GetCharacterFromIndex(m_charIndex).CharacterHeadGearList[0][0];
		SVGAsset head = ResourceLoader.GetResource(characterGear);
		m_rootObj.transform.FindChild("UPPER_RIGHT/Target/face").GetComponent<SVGRenderer>().vectorGraphics = head;
		senpai.transform.FindChild("torso/head").GetComponent<SVGRenderer>().vectorGraphics = head;
		m_senpai.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
		m_senpai.transform.localPosition = new Vector3(160f, -160f, 1f);

		SVGRenderer[] renderers = senpai.GetComponentsInChildren<SVGRenderer>();
		if (renderers != null)
		{
			int uiLayerNum = LayerMask.NameToLayer("UI");
			
			for (int j = 0; j < renderers.Length; j++)
			{
				if (renderers[j] != null)
				{
					renderers[j].sortingOrder += 2300;
					renderers[j].gameObject.layer = uiLayerNum;
				}
			}
		}

		AnimationManager.ClearAllAnimations();

		UtilityLib.SafeSetActive(m_black, false);
		UtilityLib.SafeSetActive(m_replayButton.gameObject, false);
		UtilityLib.SafeSetActive(m_openButton.gameObject, false);
		UtilityLib.SafeSetActive(m_lockedButton.gameObject, false);
		UtilityLib.SafeSetActive(m_backButton.gameObject, false);
		UtilityLib.SafeSetActive(m_resultsText.transform.parent.gameObject, false);
		UtilityLib.SafeSetActive(m_caneCount.transform.parent.gameObject, false);
		UtilityLib.SafeSetActive(m_earnedText.transform.parent.gameObject, false);
		UtilityLib.SafeSetActive(m_bestText.transform.gameObject, false); 
		UtilityLib.SafeSetActive(m_bestCover.gameObject, false);
		UtilityLib.SafeSetActive(m_x2.gameObject, false);
		UtilityLib.SafeSetActive(m_x3.gameObject, false);
		UtilityLib.SafeSetActive(m_x5.gameObject, false);
		UtilityLib.SafeSetActive(m_earnedText.transform.parent.gameObject, false);
		m_earnedText.transform.parent.localScale = Vector3.one;
		m_earnedText.transform.parent.localPosition = new Vector3(0f, 200f, 0f);
		UtilityLib.SafeSetActive(m_snowRoot.gameObject, true);

		UtilityLib.SafeSetActive(m_comboTrans.gameObject, true);
		UtilityLib.SafeSetActive(m_itemsList[0].parent.gameObject, true);
		UtilityLib.SafeSetActive(m_heartsList[0].transform.parent.gameObject, true);
		UtilityLib.SafeSetActive(m_heartsList[1].transform.parent.gameObject, true);
		UtilityLib.SafeSetActive(m_heartsList[2].transform.parent.gameObject, true);
		UtilityLib.SafeSetActive(m_hitCount.transform.parent.gameObject, true);
		UtilityLib.SafeSetActive(m_glowLeft.gameObject, true);
		UtilityLib.SafeSetActive(m_glowRight.gameObject, true);
		UtilityLib.SafeSetActive(m_sweatDrop.gameObject, false);
		UtilityLib.SafeSetActive(m_stars.gameObject, false);
		UtilityLib.SafeSetActive(m_glow.gameObject, true);

		// Any item still above the park line is sent to -900 and keeps its z, so the pool starts
		// empty and the next spawn takes slot 0 first.
		for (int i = 0; i < 12; i++)
		{
			if (m_itemsList[i].transform.localPosition.y > -900f)
			{
				m_itemsList[i].transform.localPosition = new Vector3(m_itemsList[i].localPosition.x, -900f, m_itemsList[i].localPosition.z);
			}
		}

		m_stocking.transform.localPosition = new Vector3(0f, -500, 0f);
		// The combo panel goes back to its rest x of -180, the exact value the slide check in
		// _UpdateItems compares against.
		m_comboTrans.localPosition = new Vector3(-180f, -110f, 0f);

		for (int i = 0; i < 3; i++)
		{
			UtilityLib.SafeSetActive(m_heartsList[i], true);
		}

		UtilityLib.SafeSetActive(m_currentBest.gameObject, true);
		UtilityLib.SafeSetActive(m_newBest.gameObject, false);
		m_currentBestText.text = "best: " + ChristmasData.GetHighScoreCandyCanes().ToString();
		m_bestText.text = "Best: " + ChristmasData.GetHighScoreCandyCanes().ToString();

		m_lives = 3;
		
		m_gameSpeedModifier = 0f;
		
		m_combo = 0;
		m_totalCombo = 0;
		m_score = 0;
		m_hits = 0;
		m_multiplier = 1;
		m_hitCount.text = m_score.ToString();
		m_comboCount.text = m_totalCombo.ToString();
		m_comboCount2.text = m_totalCombo.ToString();
		
		m_state = State.Game;
	}

	/// <summary>
	/// Leaves this scene first, then asks the pre-Christmas menu to enter its gacha.
	/// </summary>
	private void _OpenPrize()
	{
		SceneManager.Instance.ExitCurrentScene();
		PreChristmasMenu.Instance.EnterGacha();
	}

	/// <summary>
	/// Plays the cancel sound, if the sound manager exists, then leaves the scene.
	/// </summary>
	private void _OnPressBack()
	{
		if (SoundManager.Instance != null)
		{
			SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
		}
		SceneManager.Instance.ExitCurrentScene();
	}

	/// <summary>
	/// The device back button leaves the scene without playing a sound, and does nothing if there
	/// is no scene manager.
	/// </summary>
	public override void OnDeviceBackButtonPress()
	{
		if (SceneManager.Instance != null)
		{
			SceneManager.Instance.ExitCurrentScene();
		}
	}
}
