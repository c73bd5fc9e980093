/*
 * Boots the game through a state machine that advances at most one stage per frame, then drives
 * the manager tree every frame. Awake picks the first stage from a stored app version. Update then
 * creates a root Manager, an optional loading screen, the database manager and the remaining
 * managers, and polls HasInitialized between steps. Once RUNNING, it passes the frame time to each
 * child of the root. Pause, focus and quit callbacks save a timestamp when the app leaves the
 * foreground and, on return, can reload saved data and rebuild the game scene. The hasSaved and
 * hasLoaded flags stop two callbacks for the same trip from repeating that work.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Ionic.Zlib;
using PRIRORA.Ads;
using PRIRORA.SocialPlatforms;
using PRIRORA.UI;

public class Main : MonoBehaviour
{
	/// <summary>
	/// Start-up stages in order; NONE is the value before Awake runs, and Update has no case for
	/// it.
	/// </summary>
	private enum State
	{
		CREATE_LOADING_SCREEN,
		WAIT_INITIALIZE_LOADING_SCREEN,
		INITIALIZE_DATABASE,
		WAIT_INITIALIZE_DATABASE,
		INITIALIZE,
		WAIT_INITIALIZE,
		RUNNING,
		NONE
	}
	
	private const int TARGET_FRAME_RATE = 30;
	private const ScreenOrientation ORIENTATION = ScreenOrientation.AutoRotation;
	private const float IDEAL_SHORT_SIDE = 800f;
	private const float IDEAL_LONG_SIDE = 1280f;
	
	/// <summary>
	/// The ideal size swaps with orientation, which pairs 1280 with the screen's longer side.
	/// </summary>
	private static float IDEAL_WIDTH { get { return Screen.width > Screen.height ? IDEAL_LONG_SIDE : IDEAL_SHORT_SIDE; } }
	private static float IDEAL_HEIGHT { get { return Screen.width > Screen.height ? IDEAL_SHORT_SIDE : IDEAL_LONG_SIDE; } }
	
	/// <summary>
	/// Scales by the screen's long side against 1280 in both orientations: a 1920x1080 landscape
	/// screen gives 1920/1280 = 1.5, and a 1080x1920 portrait screen gives 1920/1280 = 1.5 too.
	/// </summary>
	public Vector3 AspectScale { get { return Vector3.one * (IsLandscape ? (Screen.width / IDEAL_WIDTH) : (Screen.height / IDEAL_HEIGHT)); } }
	public float AspectRatio { get { return (float)Screen.width / Screen.height * 1000 * 0.001f; } }
	public bool IsLandscape { get { return Screen.width > Screen.height; } }
	
	/// <summary>
	/// Set when saved data has been reloaded after a resume and cleared by the next save, so only
	/// one of the pause and focus callbacks reloads per trip.
	/// </summary>
	public bool hasLoaded;
	
	private State m_state = State.NONE;
	/// <summary>
	/// Root of the manager tree; it stays null until the first stage that needs it, and every
	/// manager created later is attached under it.
	/// </summary>
	private Manager m_mainManager = null;
	private DatabaseManager m_dbManager;
	private TransitionAnimationManager m_transManager;
	/// <summary>
	/// True from a save on leaving the foreground until the next resume.
	/// </summary>
	private bool hasSaved = false;
	
	private int screenCount = 0;

    private static Main s_main = null;
	/// <summary>
	/// A stored version equal to GameParam.APP_VERSION skips the loading screen and starts at the
	/// database. A missing or different version, or an exception while reading prefs, starts by
	/// creating the loading screen.
	/// </summary>
	private void Awake()
	{
        s_main = this;

		try
		{
			if (PlayerPrefs.HasKey ("saveAppVersion"))
			{
				if (PlayerPrefs.GetInt ("saveAppVersion") == GameParam.APP_VERSION)
				{
					m_state = State.INITIALIZE_DATABASE;
					return;
				}
			}
			// On a first run or a version change the new version is stored, so later launches go
			// straight to the database.
			PlayerPrefs.SetInt ("saveAppVersion", GameParam.APP_VERSION);
			PlayerPrefs.Save ();
		}
		catch (Exception e)
		{
			Debug.LogError (e);
		}

		m_state = State.CREATE_LOADING_SCREEN;
	}
	
	public static Main Instance { get { return s_main; } }
	
	/// <summary>
	/// Saves the timestamp on quit unless a pause or focus loss already did; unlike those
	/// callbacks, it does not wait for the RUNNING state.
	/// </summary>
	void OnApplicationQuit ()
	{
		if (DataManager.Instance != null)
		{
			if(!hasSaved)
			{
				hasSaved = true;
				hasLoaded = false;
				DataManager.Instance.SetTimeStamp (false);
			}
		}
	}
	
	/// <summary>
	/// Runs a leave-and-return cycle in one call: the pause saves the timestamp and clears
	/// hasLoaded, and the resume may then take the reload path.
	/// </summary>
	public void CallReset ()
	{
		OnApplicationPause (true);
		OnApplicationPause (false);
	}
	
	/// <summary>
	/// Pause and focus events can both fire for one trip to the background; hasSaved and hasLoaded
	/// let the first event do the work and make the second a no-op. A resume clears hasSaved.
	/// </summary>
	void OnApplicationPause (bool focusStatus)
	{
		if (DataManager.Instance != null && m_state == State.RUNNING)
		{
			if (focusStatus)
			{
				if(!hasSaved)
				{
					hasSaved = true;
					hasLoaded = false;
					DataManager.Instance.SetTimeStamp (false);
				}

				if(SoundManager.Instance != null)
				{
					SoundManager.Instance.PauseBGM();
				}

			}
			else
			{
				// A resume ends the trip, so the next one saves again even when nothing is reloaded.
				// Nothing is reloaded until resources have finished loading, and during the tutorial
				// only from the suspend-text step.
				hasSaved = false;
				if (!ResourceLoader.HasFinishedLoading)
				{
					return;
				}
				
				if (!(bool)DataManager.Instance.Get (DataManager.DataID.HasDoneTutorial))
				{
					if (GameParam.CurrentTutorialState != GameParam.TutorialState.SUSPEND_GAME_TEXT && GameParam.CurrentTutorialState != GameParam.TutorialState.DONE)
					{
						return;
					}
					else
					{
						GameParam.CurrentTutorialState = GameParam.TutorialState.DONE;
					}
				}
				// Reloading also needs GameParam.WillReset; without it, the resume only clears
				// hasSaved.
				if (!GameParam.WillReset)
				{
					return;
				}
				if (SceneManager.Instance != null)
				{
					// In a demo build, the stored date-time string is set to six minutes before
					// now.
					if(GameParam.IsDemoBuild)
					{
						DateTime temp = System.DateTime.Now;
						temp -= new System.TimeSpan(0,0,6,0);
						if(DatabaseManager.Instance != null)
							DatabaseManager.Instance.SetStringValue(DatabaseManager.StringID.DATE_TIME,temp.ToString());
					}
					// There is no reload with no current scene, on the splash scene, or when a
					// reload already ran since the last save.
					if (SceneManager.Instance.CurrentScene == null || SceneManager.Instance.CurrentScene is SplashScene || hasLoaded)
					{
						return;
					}
					// Reloads when LoadData reports success, and also whenever the tutorial is
					// unfinished.
					if (DataManager.Instance.LoadData () || !(bool)DataManager.Instance.Get (DataManager.DataID.HasDoneTutorial))
					{						
						GameParam.WillShowPopup = true;
						
						hasLoaded = true;
						// Exits scenes from the top until a GameScene is current; the cap of 100
						// exits ends the loop even if none is found.
						for (int i = 0; i < 100; i++)
						{
							Scene scene = SceneManager.Instance.CurrentScene;
							if (scene is GameScene)
							{
								break;
							}
							else
							{
								SceneManager.Instance.ExitCurrentScene ();
							}
						}
						TransitionAnimationManager.StartTransition (TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN);
						// The GameScene reached above is replaced by a new one behind a black fade
						// and a loading screen.
						SceneManager.Instance.ReplaceCurrentScene<GameScene> ();
						TransitionAnimationManager.CreateLoadingScreen (null, true, "Loading");

						if (GoogleDriveManager.Instance !=null)
						{
							GoogleDriveManager.Instance.TryAutoSaveData();
						}
					}
					
					if (SoundManager.Instance != null)
					{
						// Background music is restored from the saved setting even when LoadData
						// skipped the reload, which undoes the PauseBGM call made on leaving.
						SoundManager.Instance.ToggleBGM ((bool)DataManager.Instance.Get (DataManager.DataID.BGM_On));
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Follows the same path as OnApplicationPause, with focus loss in place of a pause. Losing
	/// focus also sets GameParam.TriggerForAdAnim but pauses no music, and regaining focus skips
	/// the demo-build date change.
	/// </summary>
	void OnApplicationFocus (bool focusStatus)
	{
		if (DataManager.Instance != null && m_state == State.RUNNING)
		{
			if (!focusStatus)
			{
				if(!hasSaved)
				{
					hasSaved = true;

					hasLoaded = false;
					DataManager.Instance.SetTimeStamp (false);

					GameParam.TriggerForAdAnim = true;
				}
			}
			else
			{
				hasSaved = false;
				if (!ResourceLoader.HasFinishedLoading)
				{
					return;
				}
				
				if (!(bool)DataManager.Instance.Get (DataManager.DataID.HasDoneTutorial))
				{
					if (GameParam.CurrentTutorialState != GameParam.TutorialState.SUSPEND_GAME_TEXT && GameParam.CurrentTutorialState != GameParam.TutorialState.DONE)
					{
						return;
					}
					else
					{
						GameParam.CurrentTutorialState = GameParam.TutorialState.DONE;
					}
				}
				if (!GameParam.WillReset)
				{
					return;
				}
				if (SceneManager.Instance != null)
				{
					if (SceneManager.Instance.CurrentScene == null || SceneManager.Instance.CurrentScene is SplashScene || hasLoaded)
					{
						return;
					}
					if (DataManager.Instance.LoadData () || !(bool)DataManager.Instance.Get (DataManager.DataID.HasDoneTutorial))
					{						
						GameParam.WillShowPopup = true;
						
						hasLoaded = true;
						for (int i = 0; i < 100; i++)
						{
							Scene scene = SceneManager.Instance.CurrentScene;
							if (scene is GameScene)
							{
								break;
							}
							else
							{
								SceneManager.Instance.ExitCurrentScene ();
							}
						}
						TransitionAnimationManager.StartTransition (TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN);
						SceneManager.Instance.ReplaceCurrentScene<GameScene> ();
						TransitionAnimationManager.CreateLoadingScreen (null, true, "Loading");

						if (GoogleDriveManager.Instance !=null)
						{
							GoogleDriveManager.Instance.TryAutoSaveData();
						}
					}
					
					if (SoundManager.Instance != null)
					{
						SoundManager.Instance.ToggleBGM ((bool)DataManager.Instance.Get (DataManager.DataID.BGM_On));
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Each stage either does its work and advances, or polls a HasInitialized call and stays put
	/// until it returns true, so start-up spreads over several frames.
	/// </summary>
	private void Update()
	{
		switch (m_state)
		{
			case State.CREATE_LOADING_SCREEN:
				_InitializeVariables();
			
				m_mainManager = new Manager();
				m_transManager = UtilityLib.CreateManager<TransitionAnimationManager>(m_mainManager);
				m_state = State.WAIT_INITIALIZE_LOADING_SCREEN;
				break;
			
			case State.WAIT_INITIALIZE_LOADING_SCREEN:
				if (m_transManager.HasInitialized())
				{
					TransitionAnimationManager.CreateLoadingScreen(null, false, Translator.Translate(Translator.WordType.UPDATING));
		            TransitionAnimationManager.IsBarActive = false;
					m_state = State.INITIALIZE_DATABASE;
				}
				break;
			
			// When Awake skipped the loading screen, the root manager and the screen and camera
			// setup are created here instead.
			case State.INITIALIZE_DATABASE:
				if (m_mainManager == null)
				{
					_InitializeVariables();
					m_mainManager = new Manager();
				}
				m_dbManager = UtilityLib.CreateManager<DatabaseManager>(m_mainManager);
				
	            m_state = State.WAIT_INITIALIZE_DATABASE;
				break;
			
			case State.WAIT_INITIALIZE_DATABASE:
				if (m_dbManager.HasInitialized())
				{
					TransitionAnimationManager.CloseLoadingScreen();
					m_state = State.INITIALIZE;
				}
				break;
			
			case State.INITIALIZE:
				_Initialize();
				m_state = State.WAIT_INITIALIZE;
				break;
				
			case State.WAIT_INITIALIZE:
				// Stays in WAIT_INITIALIZE until every manager under the root reports ready.
				if (!_WaitInitialize()) return;
				m_state = State.RUNNING;
				break;
			
			case State.RUNNING:
				_Update();
				break;
		}
	}
	
	/// <summary>
	/// Limits auto-rotation to the orientation the screen has now, so a landscape start allows only
	/// the two landscape rotations. Both cameras get an orthographic size of half the screen
	/// height, so one world unit spans one pixel vertically.
	/// </summary>
	private void _InitializeVariables()
	{
		Screen.orientation = ORIENTATION;
		Screen.autorotateToPortrait = !IsLandscape;
		Screen.autorotateToPortraitUpsideDown = !IsLandscape;
		Screen.autorotateToLandscapeLeft = IsLandscape;
		Screen.autorotateToLandscapeRight = IsLandscape;
		
		if (Camera.main != null && Camera.main.isOrthoGraphic)
		{
			Camera.main.orthographicSize = Screen.height * 0.5f;
			Camera.main.backgroundColor = Color.black;
		}
		
		if (UICamera.Instance != null)
		{
			Camera camera = UICamera.Instance.camera;
			if (camera != null)
			{
				camera.isOrthoGraphic = true;
				camera.orthographicSize = Screen.height * 0.5f;
				camera.backgroundColor = Color.black;
			}
		}
	}
	
	/// <summary>
	/// Starts the connectivity check before creating the managers, which runs only after the
	/// database stage has reported ready.
	/// </summary>
	private bool _Initialize()
	{
		Application.targetFrameRate = TARGET_FRAME_RATE;
		StartCoroutine (CheckIfInternetAvailable ());
		_InitializeManagers();
		
		return true;
	}
	
	/// <summary>
	/// The database and transition managers are children of the root too, so this waits on them as
	/// well; HasInitialized also recurses into each child's own children.
	/// </summary>
	private bool _WaitInitialize()
	{
		if (m_mainManager.Children == null)
		{
			return false;
		}
			
		for (int i = 0; i < m_mainManager.Children.Count; i++)
		{
			if (!m_mainManager.Children [i].HasInitialized ())
			{
				return false;
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Each child of the root updates its own subtree through Manager.Update, so one call per child
	/// covers the whole tree.
	/// </summary>
	private void _Update()
	{
		float dt = Time.deltaTime;
		if (m_mainManager == null)
		{
			return;
		}
		if (m_mainManager.Children == null)
		{
			return;
		}
		for (int i = 0; i < m_mainManager.Children.Count; i++)
		{
			if (m_mainManager.Children [i] != null)
			{
				m_mainManager.Children [i].Update (dt);
			}
		}
	}
	
	/// <summary>
	/// Runs to completion inside StartCoroutine because it yields only at the end. It only ever
	/// sets IsInternetAvailable to true, so a check that finds no connection leaves the earlier
	/// value.
	/// </summary>
	public IEnumerator CheckIfInternetAvailable ()
	{
		GameParam.IsCheckingInternet = true;
		try
		{
			if (Application.internetReachability != NetworkReachability.NotReachable)
			{

				GameParam.IsInternetAvailable = true;
				if (GameScene.Instance != null)
				{
					GameScene.Instance.SetWifiObjectEnable();
				}
			}

		}
		catch (Exception e)
		{
			Debug.LogError (e);
		}
		finally
		{
			GameParam.IsCheckingInternet = false;
		}
		
		yield break;
	}
	
	private void _InitializeManagers()
	{
		UtilityLib.CreateManager<DataManager>(m_mainManager); 
		UtilityLib.CreateManager<TwitterManager >(m_mainManager);
		UtilityLib.CreateManager<FacebookManager >(m_mainManager);
		UtilityLib.CreateManager<ResourceLoader>(m_mainManager);
		UtilityLib.CreateManager<SceneManager>(m_mainManager);
		UtilityLib.CreateManager<SoundManager>(m_mainManager);
		// The transition manager already exists if the loading-screen stages ran, so it is created
		// here only on the path that skipped them.
		if (m_transManager == null) UtilityLib.CreateManager<TransitionAnimationManager>(m_mainManager);
		UtilityLib.CreateManager<AdManager>(m_mainManager);
		UtilityLib.CreateManager<AppsFlyerManager>(m_mainManager);
		UtilityLib.CreateManager<NotificationManager>(m_mainManager);
		UtilityLib.CreateManager<SocialPlatformsManager>(m_mainManager);
		UtilityLib.CreateManager<SoomlaIAPManager>(m_mainManager);
		// Receives the database data path as its initialize parameter, which is why the database
		// stage must come first.
		UtilityLib.CreateManager<GoogleDriveManager>(m_mainManager, DatabaseManager.Instance.DataPath);
		
		// The check started in _Initialize has already finished by this point, so a second check
		// runs only when that one found no connection.
		if (!GameParam.IsInternetAvailable)
		{
			if (Main.Instance != null)
			{
				Main.Instance.StartCoroutine (Main.Instance.CheckIfInternetAvailable ());
			}
		}
	}
	
	private void CaptureScreenShot()
	{
		// Each call writes a new file with the counter in its name and a size factor of 4.
		Application.CaptureScreenshot ("screen " + screenCount + ".png", 4);
		screenCount++;
	}
}
