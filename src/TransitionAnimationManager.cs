/*
 * Owns one instantiated prefab that holds a loading screen, a loading popup and a full-screen
 * fader, and drives all of them through static methods and static state. CreateLoadingScreen shows
 * the loading root, disables the current scene's UI manager and stores a callback. _Update
 * animates the bar and text, and HasFinishedAnimation or CloseLoadingScreen closes the screen,
 * restores the UI and runs the callback. StartTransition builds fade or box animations on the
 * fader, which _UpdateTransitions ticks until EndTransition runs its callback. Closing and black
 * fade-outs are delayed while CharPrefabABC reports loading, retried once a second up to 30 times
 * through the shared s_tries counter.
 */
using UnityEngine;
using PRIRORA.Animation;
using System;

public class TransitionAnimationManager : Manager
{
	public enum TransitionTypes
	{
		BLACK_FADE_IN,
		WHITE_FADE_IN,
		BOX_IN,

		BLACK_FADE_OUT,
		WHITE_FADE_OUT,
		BOX_OUT,

		NONE,

		BLACK_HOLD,
		INSTANT,
		LOADING_SCREEN,
	}

	public delegate void OnFinishTransitionAnim();

	public const float TRANSITION_ANIM_DURATION	= 0.25f;
	private const float UNFINISHED_SPEED		= 2f;
	/// <summary>
	/// Seconds the bar takes to shrink from its last width to zero once loading is complete.
	/// </summary>
	private const float FINISHED_SPEED			= 0.5f;

	private const string ERROR_HEADER			= "Something went wrong. Please email support@studio.example with a screenshot of this screen.\n";
	private const float WAIT_SECONDS			= 1f;

	private static TMPro.TextMeshPro m_errorText;
	private static GameObject m_loadscreenObj;
	private static TMPro.TextMeshPro m_loadingText;
	private static Transform m_loadingBar;
	private static Transform m_cloudRoot;
	private static float m_textTimer;
	private static float m_timer;
	private static float m_timerTwo;
	private static float m_prevPos;
	private static PRIRORA.UI.UIManager m_disabledManager;
	/// <summary>
	/// Index 0 holds the BG renderer and index 1 the BGblack one. m_faderAnims has the same length,
	/// and slot a animates renderer a.
	/// </summary>
	private static SpriteRenderer[] m_faderRends;
	private static AnimationBehavior[] m_faderAnims;
	private static GameObject m_loadingRoot;
	private static GameObject m_loadingRoot2;
	private static GameObject m_faderRoot;
	private static GameObject m_barRoot;
	private static TMPro.TextMeshPro m_loadingCGTMP;
	private static TransitionTypes m_prevTransitionType;
	/// <summary>
	/// A single callback slot shared by the loading screen and the fader transitions; whichever
	/// closes first takes and clears it.
	/// </summary>
	private static OnFinishTransitionAnim m_animDeleg;
	/// <summary>
	/// Retry count shared by the close and fade-out waits. 0 means idle, 1 to 29 counts one-second
	/// waits, and -1 lets the next close or black fade-out go ahead even while CharPrefabABC is
	/// loading.
	/// </summary>
	private static int s_tries;
	/// <summary>
	/// Stops a second close request from starting another wait coroutine while one is already
	/// running.
	/// </summary>
	private static bool s_closePending;

	/// <summary>
	/// When true, HasFinishedAnimation closes the loading screen itself once the bar reaches zero.
	/// </summary>
	private static bool m_isAutoDisable = true;
	public static bool IsLoadingScreenActive
	{
		get
		{
			if (m_loadingRoot != null)
			{
				return m_loadingRoot.activeInHierarchy;
			}

			return false;
		}
	}

	public static bool IsBarActive
	{
		get
		{
			if (m_barRoot != null)
			{
				return m_barRoot.activeInHierarchy;
			}

			return false;
		}
		set
		{
			if (m_barRoot != null)
			{
				m_barRoot.SetActive(value);
			}
		}
	}

	protected override void _Initialize(params object[] param)
	{
		m_loadscreenObj = Resources.Load<GameObject>("Source/Transition Animation/LoadingScreen");
		// The loaded prefab is replaced by its instance, and every field set below comes from
		// children of that instance.
		m_loadscreenObj = UnityEngine.Object.Instantiate(m_loadscreenObj) as GameObject;

		if (m_loadscreenObj != null)
		{
			m_faderAnims = new AnimationBehavior[2];
			m_faderRends = new SpriteRenderer[2];

			// The prefab is shifted 2.5 units along negative z and scaled by the screen aspect.
			m_loadscreenObj.transform.position -= Vector3.forward * 2.5f;
			m_loadscreenObj.transform.localScale = Main.Instance.AspectScale;

			//let the translator determine which localized version to use
			Transform logo = m_loadscreenObj.transform.FindChild("Loading Root/logo");
			Transform logo2 = m_loadscreenObj.transform.FindChild("Loading Root/logoAlt");
			// French shows the alternate logo and every other language shows the regular one;
			// nothing changes if either child is missing.
			if (logo != null && logo2 != null)
			{
				switch(Translator.APP_LANGUAGE)
				{
					case GameParam.Language.FRENCH:
						UtilityLib.SafeSetActive(logo, false);
						UtilityLib.SafeSetActive(logo2, true);
						break;
					default:
						UtilityLib.SafeSetActive(logo, true);
						UtilityLib.SafeSetActive(logo2, false);
						break;
				}
			}

			Transform loadingRoot2 = m_loadscreenObj.transform.FindChild("Loading Root 2");
			if (loadingRoot2 != null)
			{
				m_loadingRoot2 = loadingRoot2.gameObject;

				Transform loadingBG2 = loadingRoot2.FindChild("bg");

				UtilityLib.ChangeText(loadingRoot2.FindChild("popup/title"), Translator.Translate(Translator.WordType.CG));
				m_loadingCGTMP = loadingRoot2.FindChild("popup/textTMP").GetComponent<TMPro.TextMeshPro>();
				if (m_loadingCGTMP != null)
				{
					UtilityLib.ChangeText(m_loadingCGTMP, Translator.Translate(Translator.WordType.LOADING) + "...");
				}

				UtilityLib.SetLossyScale(loadingBG2, new Vector3(Screen.width, Screen.height, 1f));
				
				// Each root starts hidden. A missing child leaves its field null, and the getters
				// check for that.
				m_loadingRoot2.SetActive(false);
			}

			Transform loadingRoot = m_loadscreenObj.transform.FindChild("Loading Root");
			if (loadingRoot != null)
			{
				m_cloudRoot = loadingRoot.FindChild("cloud root");

				Transform bar = loadingRoot.FindChild("loading/barObj");
				if (bar != null)
				{
					m_barRoot = bar.gameObject;
				}
				m_loadingText = loadingRoot.FindChild("loading/text").GetComponent<TMPro.TextMeshPro>();
				m_loadingBar = loadingRoot.FindChild("loading/barObj/loading bar");

				m_loadingRoot = loadingRoot.gameObject;

				Transform loadingBG = loadingRoot.FindChild("bg");

				UtilityLib.SetLossyScale(loadingBG, new Vector3(Screen.width, Screen.height, 1f));

				UILib.AutoPositionOnScreen(loadingRoot);

				m_loadingRoot.SetActive(false);
			}

			Transform faderRoot = m_loadscreenObj.transform.FindChild("Transition Root");
			if (faderRoot != null)
			{
				m_faderRoot = faderRoot.gameObject;
				Transform errorText = faderRoot.FindChild("text");
				if (errorText != null)
				{
					m_errorText = errorText.GetComponent<TMPro.TextMeshPro>();
				}

				Transform bg = faderRoot.FindChild("BG");
				Transform bgBlack = faderRoot.FindChild("BGblack");

				// Both fader children must exist. The index order set here is the pairing that
				// StartTransition relies on.
				m_faderRends[0] = bg.GetComponent<SpriteRenderer>();
				m_faderRends[1] = bgBlack.GetComponent<SpriteRenderer>();

				UtilityLib.SetLossyScale(bg, new Vector3(Screen.width, Screen.height, 1f));

				UtilityLib.SetLossyScale(bgBlack, new Vector3(Screen.width, Screen.height, 1f));

				m_faderRoot.SetActive(false);
			}

			// Detached so the screen sits at the scene root.
			m_loadscreenObj.transform.parent = null;
		}
	}

	protected override bool _HasInitialized()
	{
		return m_loadscreenObj != null;
	}

	protected override void _Update(float dt)
	{
		// Fader animations are ticked first, every frame, whether or not the loading screen is
		// shown.
		_UpdateTransitions(dt);

		m_timer += dt;
		m_textTimer += 3f * dt;

		
		if (m_loadingCGTMP != null)
		{
			// Rounding the sine of the timer gives -1, 0 or 1, which cycles the popup text through
			// one, two and three dots. At 3 units a second, a full cycle takes about 2.1 seconds.
			int textActive = Mathf.RoundToInt(Mathf.Sin(m_textTimer));
			switch (textActive)
			{
				case -1:
					UtilityLib.ChangeText(m_loadingCGTMP, Translator.Translate(Translator.WordType.LOADING) + ".");
					break;
				case 0 :
					UtilityLib.ChangeText(m_loadingCGTMP, Translator.Translate(Translator.WordType.LOADING) + "..");
					break;
				case 1:
					UtilityLib.ChangeText(m_loadingCGTMP, Translator.Translate(Translator.WordType.LOADING) + "...");
					break;
			}
			m_loadingCGTMP.ForceMeshUpdate();
		}
		
		
		// The rest runs only while the loading root is active, and in that case the timers advance
		// a second time this frame.
		if (!m_loadingRoot.activeSelf || m_loadingBar == null) {return;}

		m_timer += dt;
		m_textTimer += 3f * dt;

		if (m_loadingText != null)
		{
			// The text is hidden while the rounded sine is 0, that is, while its size is under
			// 0.5, which makes it blink.
			int textActive = Mathf.RoundToInt(Mathf.Sin(m_textTimer));
			switch (textActive)
			{
				case -1:
					m_loadingText.gameObject.SetActive(true);
					break;
				case 0 :
					m_loadingText.gameObject.SetActive(false);
					break;
				case 1:
					m_loadingText.gameObject.SetActive(true);
					break;
			}
		}
		
		if (m_cloudRoot != null)
		{
			// Clouds scroll left 10 units for each unit of m_timer.
			m_cloudRoot.localPosition = Vector3.left * m_timer * 10f;
		}

		Vector3 pos = new Vector3(500f, 39.34f, 1f);

		// While loading is under 100%, the bar width eases from 500 to 125 as m_timer goes from 0
		// to 2; at m_timer 1 the width is 312.5. The last width is kept for the finishing branch.
		if (ResourceLoader.LoadingPercentageComplete < 1f)
		{
			pos.x = Mathf.SmoothStep(500f, 125f, m_timer / 2f);
			m_prevPos = pos.x;
		}
		else
		{
			// Once loading is complete, the width eases from that last value to exactly 0 over
			// FINISHED_SPEED, because SmoothStep clamps its t. HasFinishedAnimation waits for that
			// exact 0.
			m_timerTwo += dt;
			pos.x = Mathf.SmoothStep(m_prevPos, 0f, m_timerTwo / FINISHED_SPEED);
		}

		// Only x changes; y and z stay at 39.34 and 1.
		m_loadingBar.localScale = pos;
	}

	public static bool HasFinishedAnimation
	{
		get
		{
			if (m_loadingBar != null)
			{
				if (!GameParam.IsCheckingInternet)
				{
					if (ResourceLoader.HasFinishedLoading == true)
					{
						if (m_loadingBar.localScale.x == 0f)
						{
							// Reading this property can close the loading screen as a side effect,
							// and closing runs the stored callback.
							if (m_isAutoDisable)
							{
								CloseLoadingScreen();
							}
							return true;
						}
					}
				}
			}

			return false;
		}
	}

	public static void ShowError(string text)
	{
		if (Main.Instance != null)
		{
			// With Main disabled, its Unity update callbacks stop, which freezes the game behind
			// the message.
			Main.Instance.enabled = false;
		}

		string error = ERROR_HEADER;
		if (SceneManager.Instance != null)
		{
			// The current scene's name goes on its own line between the header and the caller's
			// text.
			error += SceneManager.Instance.CurrentScene.ToString() + "\n";
		}
		if (m_errorText != null)
		{
			m_errorText.text = error + text;
		}
		if (m_faderRoot != null)
		{
			// The fader is reset to full scale in case a box transition left it shrunk. This does
			// not activate the fader root.
			m_faderRoot.transform.localScale = Vector3.one;
		}

		if (m_faderRends != null)
		{
			Color bgCol = Color.black;
			bgCol.a = 0.5f;
			foreach (SpriteRenderer rend in m_faderRends)
			{
				if (rend != null)
				{
					rend.color = bgCol;
				}
			}
		}
	}

	public static void SetLoadingPopupActive(bool isActive)
	{
		UtilityLib.SafeSetActive(m_loadingRoot2, isActive);
	}

	/// <summary>
	/// Transition.
	/// </summary>
	/// <param name="deleg">Called when done creating loading screen.</param>
	public static void CreateLoadingScreen(OnFinishTransitionAnim deleg = null, bool isAutoDisable = true, string textToShow = "Loading")
	{
		// Returns if the screen is already up, so a second call cannot replace the stored callback
		// or settings.
		if (m_loadingRoot == null || m_loadingRoot.activeInHierarchy) {return;}

		SetLoadingPopupActive(false);
		// Any text containing "Loading" is replaced by the translated word; other text is shown as
		// given.
		if (textToShow.Contains("Loading"))
		{
			textToShow = Translator.Translate(Translator.WordType.LOADING);
		}


		if (GoogleAnalyticsV3.instance != null)
		{
			GoogleAnalyticsV3.instance.LogScreen("Loading Screen");
		}
		m_isAutoDisable = isAutoDisable;
		
		m_loadingText.text = textToShow;

		
		IsBarActive		= true;
		// The bar restarts at full width 500 and both timers reset, so _Update eases it again from
		// the start.
		m_loadingBar.localScale = new Vector3(500f, 39.34f, 1f);
		m_timer = 0f;
		m_timerTwo = 0f;
		
		if (m_cloudRoot != null)
		{
			m_cloudRoot.localPosition = Vector3.zero;
		}

		if (SceneManager.Instance != null && SceneManager.Instance.CurrentScene != null)
		{
			// A manager still disabled by an earlier screen is re-enabled before the current
			// scene's manager is taken, so none is left off.
			if (m_disabledManager != null)
			{
				m_disabledManager.IsActive = true;
				m_disabledManager = null;
			}

			m_disabledManager = SceneManager.Instance.CurrentScene.UIManager;

			if (m_disabledManager != null)
			{
				m_disabledManager.IsActive = false;
			}
		}

		// This is the same slot EndTransition reads. Hiding the fader root below keeps
		// _UpdateTransitions from consuming the callback before CloseLoadingScreen does.
		m_animDeleg = deleg;

		m_loadingRoot.SetActive(true);
		if (m_faderRoot != null)
		{
			m_faderRoot.SetActive(false);
		}
	}

	public static void CloseLoadingScreen()
	{
		if ((m_loadingRoot != null && !m_loadingRoot.activeInHierarchy) || m_loadingBar == null) {return;}

		// While CharPrefabABC is loading and no retry is counting, closing is put off to
		// CloseAfterSeconds, which s_closePending lets start only once. When s_tries is non-zero,
		// either -1 after the retry limit or mid-wait, the close happens at once.
		if (CharPrefabABC.IsLoading && s_tries == 0)
		{
			if (!s_closePending)
			{
				s_closePending = true;
				Main.Instance.StartCoroutine(CloseAfterSeconds());
			}
			return;
		}

		Vector3 localScale = m_loadingBar.localScale;
		// A bar width of 0 is what HasFinishedAnimation checks for.
		localScale.x = 0f;

		m_loadingBar.localScale = localScale;

		if (m_disabledManager != null)
		{
			m_disabledManager.IsActive = true;
		}

		m_disabledManager		= null;

		if (m_loadingRoot != null)
		{
			m_loadingRoot.SetActive(false);
		}
		if (m_faderRoot != null)
		{
			m_faderRoot.SetActive(true);
		}


		// The callback is taken and cleared before the fade-out, because StartTransition
		// overwrites m_animDeleg with its own callback, here null.
		OnFinishTransitionAnim deleg = m_animDeleg;
		m_animDeleg = null;

		// A screen reached through a black fade-in is faded back out here, before the callback
		// runs.
		if (PreviousAnimation == TransitionTypes.BLACK_FADE_IN)
		{
			StartTransition(TransitionTypes.BLACK_FADE_OUT);
		}

		if (deleg != null)
		{
			deleg();
		}

		CharPrefabABC.ResetCounter();
		s_tries = 0;
	}

	private static System.Collections.IEnumerator CloseAfterSeconds()
	{
		// Polls once a second; each poll that is still loading starts a fresh coroutine instead of
		// looping.
		yield return new WaitForSeconds(1f);
		
		if (CharPrefabABC.IsLoading)
		{
			++s_tries;
			// After 30 polls, about 30 seconds, it stops waiting. Setting s_tries to -1 makes
			// CloseLoadingScreen skip its loading check.
			if (s_tries < 30)
			{
				Main.Instance.StartCoroutine(CloseAfterSeconds());
			}
			else
			{
				CharPrefabABC.ResetCounter();
				s_tries = -1;
				s_closePending = false;
				CloseLoadingScreen();
			}
		}
		else
		{
			CharPrefabABC.ResetCounter();
			s_tries = 0;
			s_closePending = false;
			CloseLoadingScreen();
		}
	}
	
	/// <summary>
	/// Callback of the first deferred black fade-out; later deferred requests do not replace it.
	/// </summary>
	private static OnFinishTransitionAnim s_transdeleg;
	private static System.Collections.IEnumerator FadeOutAfterSeconds()
	{
		yield return new WaitForSeconds(1f);
		
		if (CharPrefabABC.IsLoading)
		{
			++s_tries;
			if (s_tries < 30)
			{
				Main.Instance.StartCoroutine(FadeOutAfterSeconds());
			}
			else
			{
				CharPrefabABC.ResetCounter();
				s_tries = -1;
				// The fade-out runs only if no other transition replaced the black fade-in during
				// the wait. s_tries stays -1 just for this call so StartTransition does not defer
				// again, then it returns to 0.
				if (PreviousAnimation == TransitionTypes.BLACK_FADE_IN)
				{
					StartTransition(TransitionTypes.BLACK_FADE_OUT, s_transdeleg);
				}
				s_tries = 0;
			}
		}
		else
		{
			CharPrefabABC.ResetCounter();
			s_tries = 0;
			if (PreviousAnimation == TransitionTypes.BLACK_FADE_IN)
			{
				StartTransition(TransitionTypes.BLACK_FADE_OUT, s_transdeleg);
			}
		}
	}

	private void _UpdateTransitions(float dt)
	{
		// Fader animations tick only while the fader root is active, and EndTransition runs once
		// none is unfinished. With both slots null that happens every frame, but the callback is
		// cleared after its first run.
		if (m_faderRoot.activeSelf)
		{
			if (m_faderAnims != null)
			{
				bool foundUnfinished = false;
				
				for (int a = 0; a < m_faderAnims.Length; a++)
				{
					if (m_faderAnims[a] != null && !m_faderAnims[a].IsFinished)
					{
						m_faderAnims[a].Update(dt);
						foundUnfinished = true;
					}
				}
				
				if (!foundUnfinished)
				{
					EndTransition();
				}
			}
		}
	}

	public static TransitionTypes PreviousAnimation
	{
		get
		{
			return m_prevTransitionType;
		}
	}

	public static void InstantBlackFadeIn()
	{
		// Recording BLACK_FADE_IN makes a later CloseLoadingScreen or deferred fade-out fade back
		// out.
		m_prevTransitionType = TransitionTypes.BLACK_FADE_IN;

		if (m_faderRoot != null)
		{
			m_faderRoot.SetActive(true);
		}
		foreach (AnimationBehavior anim in m_faderAnims)
		{
			if (anim != null)
			{
				anim.Finish(true);
			}
		}

		if (m_faderRoot != null)
		{
			m_faderRoot.transform.localScale = Vector3.one;
		}

		for (int a = 0; a < m_faderRends.Length; a++)
		{
			SpriteRenderer sRend = m_faderRends[a];
			if (sRend != null)
			{
				Color col = Color.black;
				col.a = 1f;
				sRend.color = col;
			}
		}
	}

	public static void StartTransition(TransitionTypes type, OnFinishTransitionAnim deleg = null)
	{
		// Each renderer index needs a matching animation slot, so mismatched arrays stop here.
		if (m_faderAnims == null || m_faderRends == null || m_faderAnims.Length != m_faderRends.Length)
		{
			return;
		}

		// A black fade-out during CharPrefabABC loading is deferred unless s_tries is -1. Only the
		// first request, made when s_tries is 0, stores its callback and starts
		// FadeOutAfterSeconds. Requests made while it waits are dropped along with their
		// callbacks.
		if (CharPrefabABC.IsLoading
		    && type == TransitionTypes.BLACK_FADE_OUT
		    && s_tries != -1)
		{
			if (s_tries == 0)
			{
				s_transdeleg = deleg;
				Main.Instance.StartCoroutine(FadeOutAfterSeconds());
			}

			return;
		}

		m_prevTransitionType = type;
		// Replaces any callback still stored, including one from an open loading screen.
		m_animDeleg = deleg;

		if (m_faderRoot != null)
		{
			m_faderRoot.SetActive(true);
		}
		foreach (AnimationBehavior anim in m_faderAnims)
		{
			if (anim != null)
			{
				anim.Finish(true);
			}
		}

		// Box types animate the root's scale themselves, so only the other types reset it to full
		// size.
		if (m_faderRoot != null && type != TransitionTypes.BOX_IN && type != TransitionTypes.BOX_OUT)
		{
			m_faderRoot.transform.localScale = Vector3.one;
		}

		// NONE, BLACK_HOLD, INSTANT and LOADING_SCREEN have no case here and build no new
		// animation.
		switch (type)
		{
			case TransitionTypes.BLACK_FADE_IN :
			{
				for (int a = 0; a < m_faderRends.Length; a++)
				{
					SpriteRenderer sRend = m_faderRends[a];
					if (sRend != null)
					{
						Color col = Color.black;
						col.a = 0f;
						sRend.color = col;

						// Each renderer gets its own timer captured by the closure. Alpha goes
						// from 0 to 1 over 0.25 s, for example 0.5 at 0.125 s, and Lerp clamps the
						// value once time passes the end.
						float timer = 0f;
						m_faderAnims[a] = new AnimationBehavior(AnimationBehavior.Type.Once);
						m_faderAnims[a].duration = TRANSITION_ANIM_DURATION;
						m_faderAnims[a].onUpdate = delegate(float dt)
						{
							timer += dt;

							Color c = sRend.color;
							c.a = Mathf.Lerp(0f, 1f, timer / TRANSITION_ANIM_DURATION);
							sRend.color = c;
						};
					}
				}

				break ;
			}

			
			case TransitionTypes.BLACK_FADE_OUT :
			{
				for (int a = 0; a < m_faderRends.Length; a++)
				{
					SpriteRenderer sRend = m_faderRends[a];
					if (sRend != null)
					{
						// The fade-out starts from opaque black and lerps alpha down to 0.
						sRend.color = Color.black;

						float timer = 0f;
						m_faderAnims[a] = new AnimationBehavior(AnimationBehavior.Type.Once);
						m_faderAnims[a].duration = TRANSITION_ANIM_DURATION;
						m_faderAnims[a].onUpdate = delegate(float dt)
						{
							timer += dt;

							Color c = sRend.color;
							c.a = Mathf.Lerp(1f, 0f, timer / TRANSITION_ANIM_DURATION);
							sRend.color = c;
						};
					}
				}
				break ;
			}

			case TransitionTypes.WHITE_FADE_IN :
			{
				for (int a = 0; a < m_faderRends.Length; a++)
				{
					SpriteRenderer sRend = m_faderRends[a];
					if (sRend != null)
					{
						Color col = Color.white;
						col.a = 0f;
						sRend.color = col;
						
						float timer = 0f;
						m_faderAnims[a] = new AnimationBehavior(AnimationBehavior.Type.Once);
						m_faderAnims[a].duration = TRANSITION_ANIM_DURATION;
						m_faderAnims[a].onUpdate = delegate(float dt)
						{
							timer += dt;
							
							Color c = sRend.color;
							c.a = Mathf.Lerp(0f, 1f, timer / TRANSITION_ANIM_DURATION);
							sRend.color = c;
						};
					}
				}
				break ;
			}

			
			case TransitionTypes.WHITE_FADE_OUT :
			{
				for (int a = 0; a < m_faderRends.Length; a++)
				{
					SpriteRenderer sRend = m_faderRends[a];
					if (sRend != null)
					{
						sRend.color = Color.white;
						
						float timer = 0f;
						m_faderAnims[a] = new AnimationBehavior(AnimationBehavior.Type.Once);
						m_faderAnims[a].duration = TRANSITION_ANIM_DURATION;
						m_faderAnims[a].onUpdate = delegate(float dt)
						{
							timer += dt;
							
							Color c = sRend.color;
							c.a = Mathf.Lerp(1f, 0f, timer / TRANSITION_ANIM_DURATION);
							sRend.color = c;
						};
					}
				}
				break ;
			}

			case TransitionTypes.BOX_IN :
			{
				// Box transitions use only slot 0 and scale the whole fader root from 0 to 1,
				// keeping the renderers' current colors.
				m_faderAnims[0] = new AnimationBehavior(AnimationBehavior.Type.Once);
				m_faderAnims[0].duration = TRANSITION_ANIM_DURATION;
				float timer = 0f;
				m_faderAnims[0].onUpdate = delegate(float dt) 
				{
					timer += dt;
					m_faderRoot.transform.localScale = Vector3.one * Mathf.Lerp(0f, 1f, timer / TRANSITION_ANIM_DURATION);
				};

				break ;
			}

			case TransitionTypes.BOX_OUT :
			{
				// The reverse of BOX_IN: the root shrinks from 1 to 0.
				m_faderAnims[0] = new AnimationBehavior(AnimationBehavior.Type.Once);
				m_faderAnims[0].duration = TRANSITION_ANIM_DURATION;
				float timer = 0f;
				m_faderAnims[0].onUpdate = delegate(float dt) 
				{
					timer += dt;
					m_faderRoot.transform.localScale = Vector3.one * Mathf.Lerp(1f, 0f, timer / TRANSITION_ANIM_DURATION);
				};
				
				break ;
			}
		}
	}

	public static void EndTransition()
	{
		if (m_faderAnims == null) {return;}
		for (int a = 0; a < m_faderAnims.Length; a++)
		{
			AnimationBehavior currAnim = m_faderAnims[a];
			if (currAnim != null)
			{
				// Each running animation is finished and its slot emptied, so _UpdateTransitions
				// then finds nothing unfinished.
				currAnim.Finish(true);

				m_faderAnims[a] = null;
			}
		}
		// The slot is cleared before the callback runs, so the callback can start a new transition
		// with its own callback without that one being wiped.
		OnFinishTransitionAnim deleg = m_animDeleg;
		m_animDeleg = null;
		if (deleg != null)
		{
			deleg();
		}
	}
}
