/*
 * Builds and runs a two-page calendar of fifteen daily reward tiles, plus a bonus tile for day 16.
 * _InitializeScene loads the root prefab and hides sections the screen does not use. It wires the
 * back and arrow buttons, then fills each tile with a translated day label and prize text, showing
 * it open or closed by how many days the player has reached. The visible page is held in
 * m_currentPageIndex, which arrow presses and horizontal swipes change through _OnNextButtonPress
 * and _OnPrevButtonPress; each change runs _UpdateScreen to toggle the page roots and rewrite the
 * page counter. Leaving fades to black and exits the scene once the fade completes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;

public class DailyMenuScene : Scene
{
	/// <summary>
	/// Used only in the page counter text; the page bounds in the press handlers are written as 0
	/// and 1, so raising this alone adds no page.
	/// </summary>
	private const int MAX_PAGES = 2;

	private GameObject m_rootObj;

	/// <summary>
	/// Zero-based: 0 shows root1 and 1 shows root2, kept within 0..1 by the press handlers.
	/// </summary>
	private int m_currentPageIndex;

	private GameObject m_rootOneObj;

	private GameObject m_rootTwoObj;

	private TextMeshPro m_screenTitleTMP;

	private TextMeshPro m_pageTextMesh;

	private TextMeshPro m_day16Label;

	private TextMeshPro m_day16Info;

	private List<TextMeshPro> m_TMPList = new List<TextMeshPro>();

	/// <summary>
	/// Indexed by zero-based day; an entry stays null when its tile or label child is not found.
	/// </summary>
	private TextMeshPro[] m_dayLabels = new TextMeshPro[15];

	private TextMeshPro[] m_prizeLabels = new TextMeshPro[15];

	/// <summary>
	/// Prize text for day indexes 0 to 14, written verbatim onto each tile; the two tile loops read
	/// it by the same index, so it needs all 15 entries.
	/// </summary>
	private string[] m_prizeLabelTexts = new string[]
	{
		"x3",
		"150",
		"30",
		"200",
		"250",
		"x3",
		"30",
		"200",
		"x3",
		"x3",
		"300",
		"500",
		"50",
		"50",
		"1000"
	};

	/// <summary>
	/// Screen x where the current swipe began; 0 means no swipe is being tracked, so a touch that
	/// begins exactly at x = 0 is ignored.
	/// </summary>
	private float m_startSwipePos;

	protected override void _InitializeScene(params object[] param)
	{
		this.m_rootObj = ResourceLoader.GetResource(PrefabID.DailyRoot, false);
		// Returning here leaves the rest unbuilt; _HasInitializeScene checks only m_rootObj, so it
		// still reports true when the prefab loaded but DataManager is missing.
		if (this.m_rootObj == null || DataManager.Instance == null)
		{
			return;
		}
		UILib.AutoPositionOnScreen(this.m_rootObj);
		// Stretches the background to the screen's pixel size.
		UtilityLib.SetLossyScale(this.m_rootObj.transform.FindChild("bg"), new Vector3((float)UnityEngine.Screen.width, (float)UnityEngine.Screen.height, 1f));
		UtilityLib.SafeSetActive(this.m_rootObj.transform.FindChild("MIDDLE_CENTER/0"), false);
		UtilityLib.SafeSetActive(this.m_rootObj.transform.FindChild("MIDDLE_CENTER/1/star root"), false);
		UtilityLib.SafeSetActive(this.m_rootObj.transform.FindChild("MIDDLE_CENTER/2"), false);
		UtilityLib.SafeSetActive(this.m_rootObj.transform.FindChild("MIDDLE_CENTER/3"), false);
		UtilityLib.SafeSetActive(this.m_rootObj.transform.FindChild("MIDDLE_CENTER/no internet"), false);
		Transform screenTitleTrans = this.m_rootObj.transform.FindChild("MIDDLE_CENTER/frame/ribbon/screenTitle");
		if (screenTitleTrans != null)
		{
			this.m_screenTitleTMP = screenTitleTrans.GetComponent<TextMeshPro>();
			// For these three languages the two title words are joined in reverse order.
			if (Translator.APP_LANGUAGE == GameParam.Language.SPANISH || Translator.APP_LANGUAGE == GameParam.Language.FRENCH || Translator.APP_LANGUAGE == GameParam.Language.INDONESIAN)
			{
				UtilityLib.ChangeText(this.m_screenTitleTMP, Translator.Translate(Translator.WordType.DAILY2) + " " + Translator.Translate(Translator.WordType.DAILY1));
			}
			else
			{
				UtilityLib.ChangeText(this.m_screenTitleTMP, Translator.Translate(Translator.WordType.DAILY1) + " " + Translator.Translate(Translator.WordType.DAILY2));
			}
			this.m_TMPList.Add(this.m_screenTitleTMP);
		}
		Transform backButtonTrans = this.m_rootObj.transform.FindChild("UPPER_LEFT/back button");
		if (backButtonTrans != null)
		{
			PRIRORA.UI.UIButton backButton = UILib.AddDefaultButton(backButtonTrans, new PRIRORA.UI.UIButton.ButtonDelegate(this._OnExitScene), true);
			backButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BackButtonPress), null);
		}
		Transform menuTrans = this.m_rootObj.transform.FindChild("MIDDLE_CENTER/1/menu");
		if (menuTrans != null)
		{
			Transform leftArrowTrans = menuTrans.FindChild("left arrow");
			if (leftArrowTrans != null)
			{
				PRIRORA.UI.UIButton leftArrowButton = UILib.AddDefaultButton(leftArrowTrans, new PRIRORA.UI.UIButton.ButtonDelegate(this._OnPrevButtonPress), true);
				leftArrowButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress), null);
			}
			Transform rightArrowTrans = menuTrans.FindChild("right arrow");
			if (rightArrowTrans != null)
			{
				PRIRORA.UI.UIButton rightArrowButton = UILib.AddDefaultButton(rightArrowTrans, new PRIRORA.UI.UIButton.ButtonDelegate(this._OnNextButtonPress), true);
				rightArrowButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress), null);
			}
			this.m_pageTextMesh = menuTrans.FindChild("page number").GetComponent<TextMeshPro>();
			this.m_TMPList.Add(this.m_pageTextMesh);
		}
		// Days played plus one, so tile i is open when daysReached > i: with 3 days played,
		// daysReached is 4 and tiles 0 to 3 (days 1 to 4) open while the rest stay closed.
		int daysReached = DataManager.Instance.GetDaysPlaying() + 1;
		Transform pageOneRoot = this.m_rootObj.transform.FindChild("MIDDLE_CENTER/1/root1");
		Transform pageTwoRoot = this.m_rootObj.transform.FindChild("MIDDLE_CENTER/1/root2");
		if (pageOneRoot == null || pageTwoRoot == null)
		{
			return;
		}
		this.m_rootOneObj = pageOneRoot.gameObject;
		this.m_rootTwoObj = pageTwoRoot.gameObject;
		// The first page holds tiles 0 to 8 under root1, each child named by its index.
		for (int i = 0; i < 9; i++)
		{
			Transform tileTrans = pageOneRoot.FindChild(i.ToString());
			if (tileTrans != null)
			{
				Transform dayLabelTrans = tileTrans.FindChild("0/dayLabel");
				if (dayLabelTrans != null)
				{
					this.m_dayLabels[i] = dayLabelTrans.GetComponent<TextMeshPro>();
					// The EXTRA43 text carries a "(number)" placeholder, replaced with the
					// one-based day.
					UtilityLib.ChangeText(this.m_dayLabels[i], Translator.Translate(Translator.WordType.EXTRA43).Replace("(number)", (i + 1).ToString()));
					this.m_TMPList.Add(this.m_dayLabels[i]);
				}
				Transform prizeNumberTrans = tileTrans.FindChild("0/0/prizeNumber");
				if (prizeNumberTrans != null)
				{
					this.m_prizeLabels[i] = prizeNumberTrans.GetComponent<TextMeshPro>();
					UtilityLib.ChangeText(this.m_prizeLabels[i], this.m_prizeLabelTexts[i]);
					this.m_TMPList.Add(this.m_prizeLabels[i]);
				}
				if (daysReached > i)
				{
					UtilityLib.SafeSetActive(tileTrans.FindChild("closed"), false);
				}
				else
				{
					// A closed tile hides its open content "0" and shows the day number in its own
					// field, so the placeholder is emptied to leave only the translated word.
					UtilityLib.SafeSetActive(tileTrans.FindChild("0"), false);
					UtilityLib.ChangeText(tileTrans.FindChild("closed/dayNumber"), (i + 1).ToString());
					UtilityLib.ChangeText(tileTrans.FindChild("closed/dayText"), Translator.Translate(Translator.WordType.EXTRA43).Replace("(number)", string.Empty));
				}
			}
		}
		// The second page holds tiles 9 to 14 under root2, handled the same way.
		for (int j = 9; j < 15; j++)
		{
			Transform tileTrans = pageTwoRoot.FindChild(j.ToString());
			if (tileTrans != null)
			{
				Transform dayLabelTrans = tileTrans.FindChild("0/dayLabel");
				if (dayLabelTrans != null)
				{
					this.m_dayLabels[j] = dayLabelTrans.GetComponent<TextMeshPro>();
					UtilityLib.ChangeText(this.m_dayLabels[j], Translator.Translate(Translator.WordType.EXTRA43).Replace("(number)", (j + 1).ToString()));
					this.m_TMPList.Add(this.m_dayLabels[j]);
				}
				Transform prizeNumberTrans = tileTrans.FindChild("0/0/prizeNumber");
				if (prizeNumberTrans != null)
				{
					this.m_prizeLabels[j] = prizeNumberTrans.GetComponent<TextMeshPro>();
					UtilityLib.ChangeText(this.m_prizeLabels[j], this.m_prizeLabelTexts[j]);
					this.m_TMPList.Add(this.m_prizeLabels[j]);
				}
				if (daysReached > j)
				{
					UtilityLib.SafeSetActive(tileTrans.FindChild("closed"), false);
				}
				else
				{
					UtilityLib.SafeSetActive(tileTrans.FindChild("0"), false);
					UtilityLib.ChangeText(tileTrans.FindChild("closed/dayNumber"), (j + 1).ToString());
					UtilityLib.ChangeText(tileTrans.FindChild("closed/dayText"), Translator.Translate(Translator.WordType.EXTRA43).Replace("(number)", string.Empty));
				}
			}
		}
		// The bonus tile is shown only while daily rewards are not completed, but its labels below
		// are filled either way.
		UtilityLib.SafeSetActive(pageTwoRoot.FindChild("15"), !DataManager.Instance.HasCompletedDailyRewards);
		Transform bonusTileTrans = pageTwoRoot.FindChild("15");
		if (bonusTileTrans != null)
		{
			Transform bonusLabelTrans = bonusTileTrans.FindChild("ribbon/label");
			this.m_day16Label = bonusLabelTrans.GetComponent<TextMeshPro>();
			UtilityLib.ChangeText(this.m_day16Label, Translator.Translate(Translator.WordType.EXTRA43).Replace("(number)", 16.ToString()) + ": " + Translator.Translate(Translator.WordType.EXTRA44));
			this.m_TMPList.Add(this.m_day16Label);
			Transform bonusInfoTrans = bonusTileTrans.FindChild("info");
			this.m_day16Info = bonusInfoTrans.GetComponent<TextMeshPro>();
			UtilityLib.ChangeText(this.m_day16Info, Translator.Translate(Translator.WordType.EXTRA45));
			this.m_TMPList.Add(this.m_day16Info);
		}
		// Sets the initial page visibility and counter once all tiles are built.
		this._UpdateScreen();
		// Fades in from black only when no earlier transition animation is recorded.
		if (TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE)
		{
			TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT, null);
		}
	}

	protected override bool _HasInitializeScene()
	{
		return !(this.m_rootObj == null);
	}

	protected override void _UpdateScene(float dt)
	{
		// Swipe detection is the only per-frame work.
		this._DetectSwipes(dt);
	}

	public override void OnDeviceBackButtonPress()
	{
		this._OnExitScene();
	}

	private void _OnExitScene()
	{
		// UIManager is switched off before the fade starts; the scene exits only in the
		// transition's completion callback, while the cancel sound plays at once.
		UIManager.IsActive = false;
		TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, delegate
		{
			if (SceneManager.Instance != null)
			{
				SceneManager.Instance.ExitCurrentScene();
			}
		});
		if (SoundManager.Instance != null)
		{
			SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
		}
	}

	private void _OnNextButtonPress()
	{
		// Index 1 is the last page, so presses there do nothing.
		if (this.m_currentPageIndex >= 1)
		{
			return;
		}
		this.m_currentPageIndex++;
		this._UpdateScreen();
	}

	private void _OnPrevButtonPress()
	{
		if (this.m_currentPageIndex <= 0)
		{
			return;
		}
		this.m_currentPageIndex--;
		this._UpdateScreen();
	}

	private void _UpdateScreen()
	{
		// Both roots must be found to toggle pages; the counter below updates regardless.
		if (this.m_rootOneObj != null && this.m_rootTwoObj != null)
		{
			this.m_rootOneObj.SetActive(this.m_currentPageIndex == 0);
			this.m_rootTwoObj.SetActive(this.m_currentPageIndex == 1);
		}
		this._UpdatePageNumber(this.m_currentPageIndex + 1);
	}

	private void _UpdatePageNumber(int newNumber)
	{
		if (this.m_pageTextMesh == null)
		{
			return;
		}
		// Shows the one-based page over MAX_PAGES, for example index 1 gives "2/2".
		this.m_pageTextMesh.text = newNumber.ToString() + "/" + MAX_PAGES.ToString();
	}

	private void _DetectSwipes(float dt)
	{
		if (TapHandler.TouchCount < 1)
		{
			return;
		}
		// Only the first touch drives swiping.
		TapHandler.Touch touch = TapHandler.GetTouch(0);
		if (touch.phase == TouchPhase.Began)
		{
			this.m_startSwipePos = touch.position.x;
		}
		else if (touch.phase != TouchPhase.Canceled && this.m_startSwipePos != 0f)
		{
			float swipeDelta = touch.position.x - this.m_startSwipePos;
			// The swipe must exceed a tenth of the screen width, for example 108 px on a 1080 px
			// screen; dragging right goes back a page, dragging left goes forward.
			if (Mathf.Abs(swipeDelta) > (float)UnityEngine.Screen.width * 0.1f)
			{
				if (swipeDelta > 0f)
				{
					this._OnPrevButtonPress();
				}
				else
				{
					this._OnNextButtonPress();
				}
				// Clearing the start makes one touch turn at most one page until a new touch
				// begins.
				this.m_startSwipePos = 0f;
			}
		}
	}
}
