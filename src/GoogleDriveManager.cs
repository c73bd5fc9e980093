/*
 * Moves the game's save file between a local path given at initialization and a Google Drive
 * app-data folder, and can restore it from iCloud documents. Public entry points start coroutines
 * on Main.Instance. Manual upload and download share one pending callback, m_currentCall; each
 * finishing path answers it and then clears it, and a new request is refused while it is set. When
 * the drive client is missing or unauthorized, InitGoogleDrive authorizes it and then resumes the
 * queued NextCall with isSelfCall set. Auto-save uses a second client and reports only through
 * logs, PlayerPrefs and the loading screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GoogleDriveManager : Manager 
{
	/// <summary>
	/// Result callback for drive and iCloud operations: isSuccess gives the outcome, and message
	/// carries a translated status text or an error description.
	/// </summary>
	public delegate void GoogleCallBack(bool isSuccess, string message);
	
	/// <summary>
	/// Seconds that _Update lets a watched plugin step run, counted from m_initTimer reset to 0,
	/// before it fails the pending callback.
	/// </summary>
	private const float MAX_INIT_TIME = 5f;
	
	/// <summary>
	/// File name fragment that ReadFromiCloud ranks as version 0, so any iCloud file whose name
	/// parses above 0 is chosen over it.
	/// </summary>
	private const string FIRST_IOS_SAVE = "noticemesenpaifile";
	
	/// <summary>
	/// Operation that InitGoogleDrive resumes after a successful authorization. NONE means no
	/// transfer is queued.
	/// </summary>
	private enum NextCall
	{
		UPLOAD,
		DOWNLOAD,
		NONE
	}

	#region Class Data Member(s)
	/// <summary>
	/// Client for manual upload and download and for the account and token getters. It is created
	/// lazily by _AssignDriveClientID and rebuilt on each InitGoogleDrive run.
	/// </summary>
	private GoogleDrive m_googleDrive;
	/// <summary>
	/// Separate client for auto-save upload and download, rebuilt at the start of each auto-save
	/// coroutine. _AuthorizeDrive and _UnauthorizeDrive use it only when m_googleDrive is null.
	/// </summary>
	private GoogleDrive m_googleDrive2;
	
	/// <summary>
	/// Pending caller callback; non-null means a request is in flight. Finishing paths invoke it
	/// and then set it to null, which is what lets the next UploadData or DownloadData through.
	/// </summary>
	private GoogleCallBack m_currentCall;
	
	/// <summary>
	/// Last manual save file seen or uploaded. UploadData compares its progress count with local
	/// progress and deletes it before uploading a replacement.
	/// </summary>
	private GoogleDrive.File m_uploadedfile;
	/// <summary>
	/// Auto-save counterpart of m_uploadedfile, handled the same way by UploadAutoSaveData without
	/// the warning setting.
	/// </summary>
	private GoogleDrive.File m_autoSavefile;
	
	/// <summary>
	/// Callback run after _AuthorizeDrive or _UnauthorizeDrive finishes. It is separate from
	/// m_currentCall, so authorization neither blocks nor is blocked by a data request.
	/// </summary>
	private GoogleCallBack m_authCallback;
	
	/// <summary>
	/// Local save file path set by _Initialize. An empty value keeps _HasInitialized false, and
	/// "none" marks a missing parameter.
	/// </summary>
	private string m_dataPath = string.Empty;
	private NextCall m_nextCall = NextCall.NONE;
	
	/// <summary>
	/// Seconds since the current watched step started. The starting value 10 is above
	/// MAX_INIT_TIME, so the timer reads as expired until a step resets it to 0.
	/// </summary>
	private float m_initTimer = 10f;
	
	/// <summary>
	/// True while a plugin step watched by _Update for timeout is running.
	/// </summary>
	private bool m_isPluginRunning;
	#endregion // Class Data Member(s)

    /// <summary>
    /// Drops only the manual client, so the next getter or request builds a fresh one;
    /// m_googleDrive2 is left as it is.
    /// </summary>
    public void ResetGoogleDrive()
    {
        m_googleDrive = null;
    }

	/// <summary>
	/// Restores the newest iCloud save into the data path. This overwrites m_currentCall even if a
	/// drive request is pending, and its callback ends the application whatever the outcome.
	/// </summary>
	public void TryRecoveriCloudData()
	{
		m_currentCall = _ICloudRecoverCallback;
		
		m_nextCall = NextCall.NONE;
		
		Main.Instance.StartCoroutine(ReadFromiCloud());
	}
	
	/// <summary>
	/// Shows a loading screen, which DownloadAutoSaveData closes on most of its exit paths.
	/// </summary>
	public void LoadAutoSaveData()
	{
		TransitionAnimationManager.CreateLoadingScreen(null, false, "Loading");
		Main.Instance.StartCoroutine(DownloadAutoSaveData());
	}
	
	/// <summary>
	/// Skips the upload when auto-save is switched off in the database, or when isGDautosaved is 1;
	/// UploadAutoSaveData sets that flag after it uploads.
	/// </summary>
	public void TryAutoSaveData()
	{
		if (DatabaseManager.Instance != null && 
		    DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.IS_AUTOSAVE_ON) == 0) {
			Debug.Log("auto save turned off");
			return;
		}

		if (PlayerPrefs.HasKey("isGDautosaved") && PlayerPrefs.GetInt("isGDautosaved") == 1) {
			Debug.Log("done auto for the day");
			return;
		}
		
		try {
			Main.Instance.StartCoroutine(UploadAutoSaveData());
		} catch (Exception e) {
			Debug.LogError(e);
		}
	}
	
	/// <summary>
	/// Ends the application regardless of isSuccess or message.
	/// </summary>
	private void _ICloudRecoverCallback(bool isSuccess, string message)
	{
	    Application.Quit();
	}
	
	/// <summary>
	/// Public entry point. If another call is still pending, deleg is answered with false and the
	/// request is dropped.
	/// </summary>
	public void UploadData(GoogleCallBack deleg)
	{
		_UploadData(deleg);
	}
	
	public void DownloadData(GoogleCallBack deleg)
	{
		_DownloadData(deleg);
	}
	
	/// <summary>
	/// Builds the client on first use, so the account can be read before any authorization. Returns
	/// an empty string when no client is present.
	/// </summary>
	public string GetUserAccount()
	{
		if (m_googleDrive == null) {
			_AssignDriveClientID(ref m_googleDrive);
		}
		if (m_googleDrive != null) {
			return m_googleDrive.UserAccount;
		}
		return string.Empty;
	}
	
	public string GetAccessToken()
	{
		if (m_googleDrive == null) {
			_AssignDriveClientID(ref m_googleDrive);
		}
		if (m_googleDrive != null) {
			return m_googleDrive.AccessToken;
		}
		return string.Empty;
	}
	
	/// <summary>
	/// Hands an authorization code to the client, which exchanges it for an access token in a
	/// coroutine. This method returns before that exchange finishes.
	/// </summary>
	public void SetAuthCode(string auth)
	{
		if (m_googleDrive == null) {
			_AssignDriveClientID(ref m_googleDrive);
		}
		
		if (m_googleDrive != null) {
			Main.Instance.StartCoroutine(m_googleDrive.GetAuthorizationCodeAndAccessToken(auth));
		}
	}
	
	/// <summary>
	/// Starts interactive authorization on whichever client exists and then reports through
	/// m_authCallback.
	/// </summary>
	public void AuthorizeDrive()
	{
		Main.Instance.StartCoroutine(_AuthorizeDrive());
	}
	
	public void UnauthorizeDrive()
	{
		Main.Instance.StartCoroutine(_UnauthorizeDrive());
	}
	
	public void SetAuthCallback(GoogleCallBack deleg)
	{
		m_authCallback = deleg;
	}
	
	#region Static Getter(s) / Setter(s)
	
	/// <summary>
	/// Set by _Initialize to the instance most recently initialized.
	/// </summary>
	private static GoogleDriveManager s_intance = null;
	public static GoogleDriveManager Instance { get { return s_intance; }}
	
	#endregion // Static Getter(s) / Setter(s)

	#region Inherited Methods
	/// <summary>
	/// Registers this object as the singleton before checking parameters, so Instance is set even
	/// when the path is missing. Exactly one parameter is expected: a single path is stored through
	/// ToString, while zero or two parameters store "none".
	/// </summary>
	protected override void _Initialize(params object[] param)
	{
		s_intance = this;
		
		if (param == null || param.Length != 1) {
			m_dataPath = "none";
			Debug.LogError("No data path specified");
			return;
		}
		
		m_dataPath = param[0].ToString();
	}
	
	/// <summary>
	/// Ready once a path is set, Main exists and this object is the registered singleton. The value
	/// "none" still counts as set.
	/// </summary>
	protected override bool _HasInitialized()
	{
		if (string.IsNullOrEmpty(m_dataPath)) {
			return false;
		}
		
		if (Main.Instance == null) {
			return false;
		}
		
		return (s_intance == this);
	}
	
	/// <summary>
	/// Timeout watchdog. While m_isPluginRunning is true, dt accumulates until m_initTimer reaches
	/// MAX_INIT_TIME; at 0.02 s per frame this takes about 250 frames. Then the pending callback
	/// fails and is cleared, and the running flag drops. With no callback pending, the flag stays
	/// set and the check repeats every frame.
	/// </summary>
	protected override void _Update(float dt)
	{
		if (m_isPluginRunning) {
		    if (m_initTimer < MAX_INIT_TIME) {
		        m_initTimer += dt;
		    }
		    else {
		        if (m_currentCall != null) {
					m_currentCall(false, Translator.Translate(Translator.WordType.EXTRA122));
					m_currentCall = null;
					m_isPluginRunning = false;
		        }
		    }
		}
	}
	#endregion // Inherited Methods

	#region Class Methods
	
	/// <summary>
	/// Shared guard for downloads. A null deleg is ignored, and a pending call refuses the new one
	/// unless isSelfCall marks the re-entry from InitGoogleDrive, which passes the same callback
	/// back in.
	/// </summary>
	private void _DownloadData(GoogleCallBack deleg, bool isSelfCall = false)
	{
		if (deleg == null) {
			return;
		}
		
		if (m_currentCall != null && !isSelfCall) {
			deleg(false, "Previous Call is not yet done");
			Debug.LogError("Previous Call is not yet done");
			return;
		}
		
		m_currentCall = deleg;
		
		// m_nextCall is cleared first and set only when authorization is needed, so
		// InitGoogleDrive knows which transfer to resume.
		m_nextCall = NextCall.NONE;
		
		if (m_googleDrive == null || !m_googleDrive.IsAuthorized) {
			m_nextCall = NextCall.DOWNLOAD;
			Main.Instance.StartCoroutine(InitGoogleDrive());
		}
		else {
			Main.Instance.StartCoroutine(DownloadData());
		}
	}
	
	/// <summary>
	/// Upload counterpart of _DownloadData, with the same guard and the same hand-off to
	/// InitGoogleDrive.
	/// </summary>
	private void _UploadData(GoogleCallBack deleg, bool isSelfCall = false)
	{
		if (deleg == null) {
			return;
		}
		
		if (m_currentCall != null && !isSelfCall) {
			deleg(false, "Previous Call is not yet done");
			Debug.LogError("Previous Call is not yet done");
			return;
		}
		
		m_currentCall = deleg;
		
		m_nextCall = NextCall.NONE;
		
		if (m_googleDrive == null || !m_googleDrive.IsAuthorized) {
			m_nextCall = NextCall.UPLOAD;
			Main.Instance.StartCoroutine(InitGoogleDrive());
		}
		else {
			Main.Instance.StartCoroutine(UploadData());
		}
	}
	
	/// <summary>
	/// Always replaces the passed client with a new object, so any authorization state held by the
	/// old one is lost. The client ID depends on Translator.APP_LANGUAGE, with a default for other
	/// languages, and the secret is left empty.
	/// </summary>
	private void _AssignDriveClientID(ref GoogleDrive googleDrive)
	{
		googleDrive = new GoogleDrive();
		switch(Translator.APP_LANGUAGE) {
		case GameParam.Language.PORTUGUESE :
			googleDrive.ClientID = "YOUR_PORTUGUESE_CLIENT_ID.apps.googleusercontent.com";
			break;
		case GameParam.Language.SPANISH :
			googleDrive.ClientID = "YOUR_SPANISH_CLIENT_ID.apps.googleusercontent.com";
			break;
		case GameParam.Language.INDONESIAN :
			googleDrive.ClientID = "YOUR_INDONESIAN_CLIENT_ID.apps.googleusercontent.com";
			break;
		case GameParam.Language.FRENCH :
			googleDrive.ClientID = "YOUR_FRENCH_CLIENT_ID.apps.googleusercontent.com";
			break;
        case GameParam.Language.CHINESE :
            googleDrive.ClientID = "YOUR_CHINESE_CLIENT_ID.apps.googleusercontent.com";
            break;
		default:
			googleDrive.ClientID = "YOUR_DEFAULT_CLIENT_ID.apps.googleusercontent.com";
			break;
		}
		
		googleDrive.ClientSecret = string.Empty;
	}
	
	/// <summary>
	/// Prefers m_googleDrive. m_authCallback receives true once the authorize coroutine ends,
	/// whatever its result, and also when neither client exists.
	/// </summary>
	private IEnumerator _AuthorizeDrive()
	{
		if (m_googleDrive != null) {
			IEnumerator authorization = m_googleDrive.Authorize(true, false);
			yield return Main.Instance.StartCoroutine(authorization);	
		}
		else if (m_googleDrive2 != null) {
			IEnumerator authorization = m_googleDrive2.Authorize(true, false);
			yield return Main.Instance.StartCoroutine(authorization);	
		}
		
		if (m_authCallback != null) {
			m_authCallback(true, string.Empty);
		}
	}
	
	/// <summary>
	/// Works like _AuthorizeDrive, and also closes the loading screen at the end.
	/// </summary>
	private IEnumerator _UnauthorizeDrive()
	{
		if (m_googleDrive != null) {
			yield return Main.Instance.StartCoroutine(m_googleDrive.Unauthorize());	
		}
		else if (m_googleDrive2 != null) {
			yield return Main.Instance.StartCoroutine(m_googleDrive2.Unauthorize());
		}
		
		if (m_authCallback != null) {
			m_authCallback(true, string.Empty);
		}
		
		TransitionAnimationManager.CloseLoadingScreen();
	}
	
	/// <summary>
	/// Checks connectivity, rebuilds m_googleDrive and authorizes it without requesting a code or
	/// token automatically, while _Update times the step through m_initTimer. Failure shows as an
	/// Exception in the enumerator's last yielded value. On success, the queued m_nextCall is
	/// resumed with isSelfCall, so the still-pending callback is accepted.
	/// </summary>
	private IEnumerator InitGoogleDrive()
	{
		yield return Main.Instance.StartCoroutine(Main.Instance.CheckIfInternetAvailable());
		
		if (!GameParam.IsInternetAvailable && m_currentCall != null) {
			m_currentCall(false, Translator.Translate(Translator.WordType.EXTRA13));
			m_currentCall = null;
			yield break;
		}
		
		_AssignDriveClientID(ref m_googleDrive);
		
		m_initTimer = 0f;
		m_isPluginRunning = true;
		IEnumerator authorization = m_googleDrive.Authorize(autoRequestAuthCode : false, autoAcquireAccessToken : false);
		yield return Main.Instance.StartCoroutine(authorization);
		// Cleared before the result is checked, so _Update stops timing this step.
		m_isPluginRunning = false;
		if (authorization.Current is Exception) {
			Debug.LogWarning(authorization.Current as Exception);
			if (m_currentCall != null) {
				m_currentCall(false, Translator.Translate(Translator.WordType.ETC8) + " " + Translator.Translate(Translator.WordType.FAILED) + 
					    			"\n" + authorization.Current.ToString());
				m_currentCall = null;
			}
			yield break;
		}
		
		Debug.Log("User Account: " + m_googleDrive.UserAccount);
		switch(m_nextCall) {
		case NextCall.DOWNLOAD:
			_DownloadData(m_currentCall, isSelfCall : true);
			break;
		case NextCall.UPLOAD:
			_UploadData(m_currentCall, isSelfCall : true);
			break;
		}
	}
	
	/// <summary>
	/// Replaces the manual save on Drive. It checks connectivity and authorization, removes the
	/// previous .txt save unless that save holds more progress and the upload warning is on, and
	/// then uploads the local file as &lt;APP_VERSION&gt;.&lt;visits&gt;.txt.
	/// </summary>
	private IEnumerator UploadData()
	{
		yield return Main.Instance.StartCoroutine(Main.Instance.CheckIfInternetAvailable());
		
		if (!GameParam.IsInternetAvailable && m_currentCall != null) {
			m_currentCall(false, Translator.Translate(Translator.WordType.EXTRA13));
			m_currentCall = null;
			yield break;
		}
		
		if (m_googleDrive == null || !m_googleDrive.IsAuthorized) {
			if (m_currentCall != null) {
				m_currentCall(false, Translator.Translate(Translator.WordType.ETC8) + " " + Translator.Translate(Translator.WordType.FAILED));
				m_currentCall = null;
			}
			yield break;
		}
		
		if (m_uploadedfile != null) {
			try {
				// Progress is the text between the first and last dot of the title. For
				// "12.340.txt", first is 2 and last is 6, so Substring(3, 3) gives "340". If
				// parsing fails, totalCount becomes 0, because TryParse writes 0 on failure.
				int firstIndex = m_uploadedfile.Title.IndexOf(".");
				int lastIndex = m_uploadedfile.Title.LastIndexOf(".");
				
				if (lastIndex > firstIndex && DatabaseManager.Instance != null && SaveDataScene.Instance != null) {
					int currTotalCount = DatabaseManager.Instance.GetTotalVisitNum();
					int totalCount = -1;
					Int32.TryParse(m_uploadedfile.Title.Substring(firstIndex + 1, (lastIndex - firstIndex - 1)), out totalCount);
					// Refuses to replace a remote save that has more visits than the local game
					// when SaveDataScene asks for the warning; the callback receives false.
					if (totalCount >=0 && totalCount > currTotalCount && SaveDataScene.Instance.WillShowUPwarning) {
				if (m_currentCall != null) {
				    m_currentCall(false, Translator.Translate(Translator.WordType.EXTRA39) + " " + Translator.Translate(Translator.WordType.EXTRA76));
				    m_currentCall = null;
				}
						yield break;
					}
				}
			}
			catch (Exception e) {
				Debug.LogError(e);
			}
			
			// The delete is started without waiting for it; the fixed 2 s pause gives it time
			// before the file is forgotten.
			Main.Instance.StartCoroutine(m_googleDrive.DeleteFile(m_uploadedfile));
			yield return new WaitForSeconds(2f);
			m_uploadedfile = null;
		}
		
		// With no remembered file, the app-data listing is searched for .txt saves; each one is
		// checked for higher progress and then deleted. m_uploadedfile keeps the last match, so
		// the next search block runs only when nothing matched.
		if (m_uploadedfile == null) {
			m_initTimer = 0f;
			m_isPluginRunning = true;
			IEnumerator listFiles = m_googleDrive.ListFiles(m_googleDrive.AppData);
			m_isPluginRunning = false;
			if (listFiles != null && !(listFiles.Current is Exception)) {
				yield return Main.Instance.StartCoroutine(listFiles);
				List<GoogleDrive.File> files = GoogleDrive.GetResult<List<GoogleDrive.File>>(listFiles);
				
				if (files != null) {
					foreach (GoogleDrive.File file in files) {
						if (file.Title.EndsWith(".txt")) {
							m_uploadedfile = file;
							try {
								int firstIndex = m_uploadedfile.Title.IndexOf(".");
								int lastIndex = m_uploadedfile.Title.LastIndexOf(".");
								
								if (lastIndex > firstIndex && DatabaseManager.Instance != null && SaveDataScene.Instance != null) {
									int currTotalCount = DatabaseManager.Instance.GetTotalVisitNum();
									int totalCount = -1;
									Int32.TryParse(m_uploadedfile.Title.Substring(firstIndex + 1, (lastIndex - firstIndex - 1)), out totalCount);
									if (totalCount >=0 && totalCount > currTotalCount && SaveDataScene.Instance.WillShowUPwarning) {
										if (m_currentCall != null) {
											m_currentCall(false, "You are about to upload a save file with a lower progress. Are you sure you want to continue?");
											m_currentCall = null;
										}
										yield break;
									}
								}
							}
							catch (Exception e) {
								Debug.LogError(e);
							}
							
							Main.Instance.StartCoroutine(m_googleDrive.DeleteFile(m_uploadedfile));
							yield return new WaitForSeconds(2f);
						}
					}
				}
			}
		}
		
		// A .txt file found at this point is deleted, and the call fails with a message instead of
		// uploading.
		if (m_uploadedfile == null) {
			m_initTimer = 0f;
			m_isPluginRunning = true;
			IEnumerator listFiles = m_googleDrive.ListFiles(m_googleDrive.AppData);
			m_isPluginRunning = false;
			if (listFiles != null && !(listFiles.Current is Exception)) {
				yield return Main.Instance.StartCoroutine(listFiles);
				List<GoogleDrive.File> files = GoogleDrive.GetResult<List<GoogleDrive.File>>(listFiles);
				
				if (files != null) {
					foreach (GoogleDrive.File file in files) {
						if (file.Title.EndsWith(".txt")) {
							m_uploadedfile = file;
							Main.Instance.StartCoroutine(m_googleDrive.DeleteFile(m_uploadedfile));
							
							if (m_currentCall != null) {
								m_currentCall(false, Translator.Translate(Translator.WordType.EXTRA123) + " " + Translator.Translate(Translator.WordType.EXTRA10));
								m_currentCall = null;
							}
							yield break;
						}
					}
				}
			}
		}
		
		// A read failure is logged and then reported through the else branch below.
		byte[] saveFile = null;
		try {
			saveFile = System.IO.File.ReadAllBytes(m_dataPath);
		}
		catch (Exception e) {
			Debug.LogError(e);
		}
		if (saveFile != null) {
			// With APP_VERSION 12 and 340 visits, the name is "12.340.txt". If the visit count
			// cannot be read, it stays -1 and the name becomes "12.txt".
			int progressCounter = -1;
			try {
				progressCounter = DatabaseManager.Instance.GetTotalVisitNum();
			}
			catch (Exception e) {
				Debug.LogError(e.ToString());
			}
			string progressString = "." + progressCounter.ToString();
			if (progressCounter < 0) {
				progressString = string.Empty;
			}
			string fileName = GameParam.APP_VERSION.ToString() + progressString + ".txt";
			IEnumerator upload = m_googleDrive.UploadFile(fileName, "text/plain", m_googleDrive.AppData, saveFile);
			
			yield return Main.Instance.StartCoroutine(upload);
			
			// A null result means the upload failed. The time of a successful upload is stored
			// under GDsavedatetime only when a callback was pending.
			m_uploadedfile = GoogleDrive.GetResult<GoogleDrive.File>(upload);
			
			if (m_uploadedfile != null) {
				if (m_currentCall != null) {
					m_currentCall(true, Translator.Translate(Translator.WordType.SUCCESS));
					
					m_currentCall = null;
					
					PlayerPrefs.SetString(
						"GDsavedatetime",
						DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString());
					PlayerPrefs.Save();
				}
			}
			else if (m_currentCall != null) {
				m_currentCall(false, Translator.Translate(Translator.WordType.EXTRA13));
				m_currentCall = null;
			}
		}
		else {
			Debug.LogError("No save file could be read at: " + m_dataPath);
			if (m_currentCall != null) {
				m_currentCall(false, "No save file could be read at: " + m_dataPath);
				m_currentCall = null;
			}
		}
	}
	
	/// <summary>
	/// Picks one save from the app-data folder and overwrites the local file with it. Candidates
	/// are .txt and .auto titles. A .txt with a newer version than the app aborts the download;
	/// otherwise version and visit count decide which file is chosen.
	/// </summary>
	private IEnumerator DownloadData()
	{
		yield return Main.Instance.StartCoroutine(Main.Instance.CheckIfInternetAvailable());
		
		if (!GameParam.IsInternetAvailable && m_currentCall != null) {
			m_currentCall(false, Translator.Translate(Translator.WordType.EXTRA13));
			m_currentCall = null;
			yield break;
		}
		
		if (m_googleDrive == null || !m_googleDrive.IsAuthorized) {
			if (m_currentCall != null) {
				m_currentCall(false, Translator.Translate(Translator.WordType.ETC8) + " " + Translator.Translate(Translator.WordType.FAILED));
				m_currentCall = null;
			}
			yield break;
		}
		
		m_initTimer = 0f;
		m_isPluginRunning = true;
		
		// Snapshot of the pending callback, compared after the listing step.
		GoogleCallBack call = m_currentCall;
		IEnumerator listFiles = m_googleDrive.ListFiles(m_googleDrive.AppData);
		List<GoogleDrive.File> files = new List<GoogleDrive.File>();
		if (listFiles != null && !(listFiles.Current is Exception)) {
			yield return Main.Instance.StartCoroutine(listFiles);
			// A timeout in _Update has already answered this call, so this run stops here.
			if (!object.ReferenceEquals(m_currentCall, call)) {
				yield break;
			}
			files = GoogleDrive.GetResult<List<GoogleDrive.File>>(listFiles);
		}
		
		m_isPluginRunning = false;
		
		if (files != null && files.Count > 0) {
			GoogleDrive.File fileToDownload = null;
			int highestVersion = -1;
			int totalVisit = -1;
			foreach (GoogleDrive.File file in files) {
				if (file.Title.EndsWith(".txt") || file.Title.EndsWith(".auto")) {
					// The version is the text before the first dot, so "12.340.txt" gives 12. A
					// title such as "autosave.340.auto" fails to parse and counts as version 0.
					int firstIndex = file.Title.IndexOf(".");
					int lastIndex = file.Title.LastIndexOf(".");
					
					string intString = file.Title.Substring(0, firstIndex);
					int version = 0;
					Int32.TryParse(intString, out version);
					
					if (version > GameParam.APP_VERSION && file.Title.EndsWith(".txt")) {
						if (m_currentCall != null) {
							m_currentCall(false, Translator.Translate(Translator.WordType.EXTRA25));
							m_currentCall = null;
						}
						yield break;
					}
					
					// On equal or higher version, a title with a visit part must also have equal
					// or more visits to be chosen. A single-dot title such as "12.txt" takes the
					// slot without changing totalVisit. Example: with 11.500.txt then 12.300.txt,
					// the first sets version 11 and visits 500; the second passes the version
					// test, but 300 < 500, so it is not chosen.
					if (version >= highestVersion) {
                        if (firstIndex < lastIndex) {
							
							int tempVisit = 0;
							Int32.TryParse(file.Title.Substring(firstIndex + 1, (lastIndex - firstIndex - 1)), out tempVisit);
							
							if (tempVisit >= totalVisit) {
								highestVersion = version;
								fileToDownload = file;
								totalVisit = tempVisit;
							}
                        }
                        else {
							highestVersion = version;
							fileToDownload = file;
						}
					}
				}
			}
			
			if (fileToDownload != null) {
		        try {
					// Refuses to replace local progress with a file that has fewer visits when the
					// download warning is on. The check is skipped when the chosen title carried
					// no visit count.
					if (totalVisit >= 0 && DatabaseManager.Instance != null && SaveDataScene.Instance != null) {
						int currTotalVisit = DatabaseManager.Instance.GetTotalVisitNum();
						if (currTotalVisit > totalVisit && SaveDataScene.Instance.WillShowDLwarning) {
							if (m_currentCall != null) {
								m_currentCall(false, "You are about to download a save file with a lower progress. Are you sure you want to continue?");
								m_currentCall = null;
							}
							yield break;
						}
					}
		        }
		        catch (Exception e) {
		            Debug.LogError(e);
		        }
				
				Debug.Log("downloading: " + fileToDownload.Title);
				
				IEnumerator download = m_googleDrive.DownloadFile(fileToDownload);
				yield return Main.Instance.StartCoroutine(download);
				
				byte[] data = GoogleDrive.GetResult<byte[]>(download);
				
		        // The current file is read into memory before it is deleted, so a failed write can
		        // restore it.
		        try {
					byte[] backup = System.IO.File.ReadAllBytes(m_dataPath);
		            System.IO.File.Delete(m_dataPath);
		            try {
		                System.IO.File.WriteAllBytes(m_dataPath, data);
		            }
		            catch (Exception e) {
		                System.IO.File.WriteAllBytes(m_dataPath, backup);
						
						if (m_currentCall != null) {
							m_currentCall(false, e.GetBaseException().ToString());
							m_currentCall = null;
						}
		            }
		        }
		        catch (Exception e) {
					if (m_currentCall != null) {
						m_currentCall(false, e.GetBaseException().ToString());
						m_currentCall = null;
					}
				}
				
				// Reports success unless a write error has already answered and cleared the
				// callback.
				if (m_currentCall != null) {
					m_currentCall(true, Translator.Translate(Translator.WordType.SUCCESS));
					m_currentCall = null;
				}
        	}
			
			// A callback is still pending here only when no .txt or .auto title matched.
			if (m_currentCall != null) {
				m_currentCall(false, Translator.Translate(Translator.WordType.EXTRA124));
				m_currentCall = null;
				yield break;
			}
		}
		
        // An empty listing gets the same message as finding no match; a null listing result is
        // reported as a plain failure.
        if (m_currentCall != null) {
			if (files != null && files.Count == 0) {
				m_currentCall(false, Translator.Translate(Translator.WordType.EXTRA124));
				m_currentCall = null;
			}
			else {
            	m_currentCall(false, Translator.Translate(Translator.WordType.FAILED));
            	m_currentCall = null;
			}
        }
	}
	
	/// <summary>
	/// Daily auto-save on the second client. It authorizes with an automatic code request, replaces
	/// the previous .auto file unless that file shows more progress, uploads
	/// autosave.&lt;visits&gt;.auto and sets isGDautosaved so that TryAutoSaveData skips later
	/// runs.
	/// </summary>
	private IEnumerator UploadAutoSaveData()
	{
		yield return Main.Instance.StartCoroutine(Main.Instance.CheckIfInternetAvailable());
		
		if (!GameParam.IsInternetAvailable) {
			Debug.Log("no internet");
			yield break;
		}
		
		_AssignDriveClientID(ref m_googleDrive2);
		
		if (m_googleDrive2 == null) {
			Debug.Log("no instance");
			yield break;
		}
		
		if (!m_googleDrive2.IsAuthorized) {
			IEnumerator authorization = m_googleDrive2.Authorize(autoRequestAuthCode : true, autoAcquireAccessToken : false);
			yield return Main.Instance.StartCoroutine(authorization);
			if (authorization.Current is Exception || !m_googleDrive2.IsAuthorized) {
				Debug.Log("not authorized");
				yield break;
			}
		}
		
		if (m_autoSavefile != null) {
			try {
				int firstIndex = m_autoSavefile.Title.IndexOf(".");
				int lastIndex = m_autoSavefile.Title.LastIndexOf(".");
				
				if (lastIndex > firstIndex && DatabaseManager.Instance != null && SaveDataScene.Instance != null) {
					int currTotalCount = DatabaseManager.Instance.GetTotalVisitNum();
					int totalCount = -1;
					Int32.TryParse(m_autoSavefile.Title.Substring(firstIndex + 1, (lastIndex - firstIndex - 1)), out totalCount);
					// Unlike the manual upload, there is no warning setting here: higher remote
					// progress ends the auto-save with only a log line.
					if (totalCount >=0 && totalCount > currTotalCount) {
						Debug.Log("total count greater: " + totalCount + " than current: " + currTotalCount);
						yield break;
					}
				}
			}
			catch (Exception e) {
				Debug.LogError(e);
			}
			Main.Instance.StartCoroutine(m_googleDrive2.DeleteFile(m_autoSavefile));
			yield return new WaitForSeconds(2f);
			m_autoSavefile = null;
		}
		
		if (m_autoSavefile == null) {
			IEnumerator listFiles = m_googleDrive2.ListFiles(m_googleDrive2.AppData);
			if (listFiles != null && !(listFiles.Current is Exception)) {
				yield return Main.Instance.StartCoroutine(listFiles);
				List<GoogleDrive.File> files = GoogleDrive.GetResult<List<GoogleDrive.File>>(listFiles);
				
				if (files != null) {
					foreach (GoogleDrive.File file in files) {
						if (file.Title.EndsWith(".auto")) {
							m_autoSavefile = file;
							try {
								int firstIndex = m_autoSavefile.Title.IndexOf(".");
								int lastIndex = m_autoSavefile.Title.LastIndexOf(".");
								
								if (lastIndex > firstIndex && DatabaseManager.Instance != null && SaveDataScene.Instance != null) {
									int currTotalCount = DatabaseManager.Instance.GetTotalVisitNum();
									int totalCount = -1;
									Int32.TryParse(m_autoSavefile.Title.Substring(firstIndex + 1, (lastIndex - firstIndex - 1)), out totalCount);
									if (totalCount >=0 && totalCount > currTotalCount) {
										Debug.Log("total count greater");
										yield break;
									}
								}
							}
							catch (Exception e) {
								Debug.LogError(e);
							}
							
							Main.Instance.StartCoroutine(m_googleDrive2.DeleteFile(m_autoSavefile));
							yield return new WaitForSeconds(2f);
						}
					}
				}
			}
		}
		
		// A .auto file found at this point is deleted, and the run ends without uploading.
		if (m_autoSavefile == null) {
			IEnumerator listFiles = m_googleDrive2.ListFiles(m_googleDrive2.AppData);
			if (listFiles != null && !(listFiles.Current is Exception)) {
				yield return Main.Instance.StartCoroutine(listFiles);
				List<GoogleDrive.File> files = GoogleDrive.GetResult<List<GoogleDrive.File>>(listFiles);
				
				if (files != null) {
					foreach (GoogleDrive.File file in files) {
						if (file.Title.EndsWith(".auto")) {
							m_autoSavefile = file;
							Main.Instance.StartCoroutine(m_googleDrive2.DeleteFile(m_autoSavefile));
							yield break;
						}
					}
				}
			}
		}
		
		byte[] saveFile = System.IO.File.ReadAllBytes(m_dataPath);
		if (saveFile != null) {
			int progressCounter = -1;
			try {
				progressCounter = DatabaseManager.Instance.GetTotalVisitNum();
			}
			catch (Exception e) {
				Debug.LogError(e.ToString());
			}
			string progressString = "." + progressCounter.ToString();
			if (progressCounter < 0) {
				progressString = string.Empty;
			}
			// With 340 visits the name is "autosave.340.auto"; an unreadable count gives
			// "autosave.auto".
			string fileName = "autosave" + progressString + ".auto";
			IEnumerator upload = m_googleDrive2.UploadFile(fileName, "text/plain", m_googleDrive2.AppData, saveFile);
			
			yield return Main.Instance.StartCoroutine(upload);
			
			Debug.Log("auto upload done!");
			// The flag and the timestamp are written as soon as the upload coroutine finishes,
			// before its result is read.
			PlayerPrefs.SetInt("isGDautosaved", 1);
			PlayerPrefs.SetString(
				"GDsavedatetime",
				DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString());
			PlayerPrefs.Save();
			
			m_autoSavefile = GoogleDrive.GetResult<GoogleDrive.File>(upload);
		}
	}
	
	/// <summary>
	/// Restores the newest .auto file from the second client over the local save, and ends the
	/// application after a successful write.
	/// </summary>
	private IEnumerator DownloadAutoSaveData()
	{
		yield return Main.Instance.StartCoroutine(Main.Instance.CheckIfInternetAvailable());
		
		if (!GameParam.IsInternetAvailable) {
			TransitionAnimationManager.CloseLoadingScreen();
			yield break;
		}
		
		_AssignDriveClientID(ref m_googleDrive2);
		
		if (m_googleDrive2 == null) {
			Debug.Log("no instance");
			yield break;
		}
		
		if (!m_googleDrive2.IsAuthorized) {
			IEnumerator authorization = m_googleDrive2.Authorize(autoRequestAuthCode : false, autoAcquireAccessToken : false);
			yield return Main.Instance.StartCoroutine(authorization);
			if (authorization.Current is Exception || !m_googleDrive2.IsAuthorized) {
				TransitionAnimationManager.CloseLoadingScreen();
				yield break;
			}
		}
		
		IEnumerator listFiles = m_googleDrive2.ListFiles(m_googleDrive2.AppData);
		List<GoogleDrive.File> files = new List<GoogleDrive.File>();
		if (listFiles != null && !(listFiles.Current is Exception)) {
			yield return Main.Instance.StartCoroutine(listFiles);
			files = GoogleDrive.GetResult<List<GoogleDrive.File>>(listFiles);
		}
		
		if (files != null && files.Count > 0) {
			GoogleDrive.File fileToDownload = null;
			int highestVersion = -1;
			int totalVisit = -1;
			foreach (GoogleDrive.File file in files) {
				if (file.Title.EndsWith(".auto")) {
					int firstIndex = file.Title.IndexOf(".");
					int lastIndex = file.Title.LastIndexOf(".");
					
					string intString = file.Title.Substring(0, firstIndex);
					int version = 0;
					Int32.TryParse(intString, out version);
					
					if (version > GameParam.APP_VERSION) {
						TransitionAnimationManager.CloseLoadingScreen();
						yield break;
					}
					
					// Only a strictly higher version replaces the choice, so among equal versions
					// the first one listed wins. Titles like "autosave.340.auto" parse as version
					// 0, and the visit part is parsed only for the chosen file.
					if (version > highestVersion) {
                        highestVersion = version;
                        fileToDownload = file;
                        if (firstIndex < lastIndex) {
                            Int32.TryParse(file.Title.Substring(firstIndex + 1, (lastIndex - firstIndex - 1)), out totalVisit);
                        }
					}
				}
			}
			
			if (fileToDownload != null) {
		        try {
					if (totalVisit >= 0 && DatabaseManager.Instance != null && SaveDataScene.Instance != null) {
						int currTotalVisit = DatabaseManager.Instance.GetTotalVisitNum();
						// Any higher local visit count stops the restore; there is no warning
						// setting here.
						if (currTotalVisit > totalVisit) {
							TransitionAnimationManager.CloseLoadingScreen();
							yield break;
						}
					}
		        }
		        catch (Exception e) {
		            Debug.LogError(e);
		        }
				
				Debug.Log("downloading: " + fileToDownload.Title);
				
				IEnumerator download = m_googleDrive2.DownloadFile(fileToDownload);
				yield return Main.Instance.StartCoroutine(download);
				
				byte[] data = GoogleDrive.GetResult<byte[]>(download);
				
		        try {
					// The current file is kept in memory so it can be written back if writing the
					// downloaded bytes fails.
					byte[] backup = System.IO.File.ReadAllBytes(m_dataPath);
		            System.IO.File.Delete(m_dataPath);
		            try {
		                System.IO.File.WriteAllBytes(m_dataPath, data);
						Debug.Log("auto save download done!");
						Application.Quit();
		            }
		            catch (Exception e) {
		                System.IO.File.WriteAllBytes(m_dataPath, backup);
						
						if (m_currentCall != null) {
							m_currentCall(false, e.GetBaseException().ToString());
							m_currentCall = null;
						}
		            }
		        }
		        catch (Exception e) {
					Debug.LogError(e);
				}
			}
			
			TransitionAnimationManager.CloseLoadingScreen();
			yield break;
		}
		TransitionAnimationManager.CloseLoadingScreen();
	}
	
	/// <summary>
	/// Writes the local save bytes to an iCloud document named fileName. It polls once per frame
	/// until the operation finishes, then waits one second.
	/// </summary>
	private IEnumerator WriteToiCloud(string fileName)
	{
		byte[] saveFile = System.IO.File.ReadAllBytes(m_dataPath);
		
		JCloudDocumentOperation operation = JCloudDocument.FileWriteAllBytes(fileName, saveFile);
		
		while(!operation.finished) {
			yield return null;
		}
		
		yield return new WaitForSeconds(1f);
		if (operation.success) {
		
		}
	}
	
	/// <summary>
	/// Lists iCloud documents, picks the one whose name ranks highest, and overwrites the local
	/// save with its bytes, reporting through m_currentCall.
	/// </summary>
	private IEnumerator ReadFromiCloud()
	{
		JCloudDocumentOperation listOperation = JCloudDocument.DirectoryGetFiles(string.Empty);
		while(!listOperation.finished) {
			yield return null;
		}
		
		if (listOperation.result == null) {
			m_currentCall(false, "No save files found");
			m_currentCall = null;
			yield break;
		}
		
		string[] files = (string[])listOperation.result;
		if (files.Length < 1) {
			m_currentCall(false, "No save files found");
			m_currentCall = null;
			yield break;
		}
		
		int highestIndex = -1;
		int highestVersion = -1;
		// Names containing FIRST_IOS_SAVE rank 0, and so does any name that TryParse rejects,
		// because it writes 0 on failure. The strict comparison keeps the first of equal ranks.
		// Example: a FIRST_IOS_SAVE name, "3" and "notes" rank 0, 3 and 0, so "3" is picked.
		for (int i=0; i<files.Length; i++) {
			int version = -1;
			if (files[i].Contains(FIRST_IOS_SAVE)) {
				version = 0;
			}
			else{
				Int32.TryParse(files[i], out version);
			}
			if (version > highestVersion) {
				highestIndex = i;
				highestVersion = version;
			}
		}
		
		if (highestIndex < 0 || highestIndex >= files.Length) {
			m_currentCall(false, "No save files found");
			m_currentCall = null;
			yield break;
		}
		
		string fileName = files[highestIndex];
		JCloudDocumentOperation operation = JCloudDocument.FileReadAllBytes(fileName);
		while(!operation.finished) {
			yield return null;
		}
		
		yield return new WaitForSeconds(1f);
		if (operation.success) {
			byte[] data = operation.result as byte[];
	        try {
	            // The existing save is read into memory before it is deleted, so a failed write
	            // can put it back.
	            byte[] backup = System.IO.File.ReadAllBytes(m_dataPath);
	            System.IO.File.Delete(m_dataPath);
	            try {
	                System.IO.File.WriteAllBytes(m_dataPath, data);
	            }
	            catch (Exception e) { 
	                Debug.Log(e);
	                System.IO.File.WriteAllBytes(m_dataPath, backup);
					
					if (m_currentCall != null) {
						m_currentCall(false, "Retrieve from iCloud error.");
						m_currentCall = null;
					}
	            }
	        }
	        catch (Exception e) {
	            Debug.Log(e);
				if (m_currentCall != null) {
					m_currentCall(false, "Retrieve from iCloud error.");
					m_currentCall = null;
				}
	        }
			
			// Reports success unless an error above has already answered and cleared the callback.
			if (m_currentCall != null) {
				m_currentCall(true, "Retrieve from iCloud success!");
				m_currentCall = null;
			}
		}
		else {
			m_currentCall(false, "Retrieve from iCloud error.");
			m_currentCall = null;
		}
	}
	#endregion // Class Methods
}
