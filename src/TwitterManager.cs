/*
 * Runs Twitter calls one at a time and holds each outcome (call type, success or failure, and a
 * message) for later delivery instead of returning it. CallTwitterAuthentication must come first:
 * it stores the request token that CallTwitterLogin sends along with the PIN. A successful login,
 * or LoadTwitterUserInfo, sets the user that CallUploadMedia and CallPostTweet pass to the API.
 * _Update empties the queue into the single registered callback.
 */
using UnityEngine;
using System.Collections.Generic;
using Twitter;

/// <summary>
/// Runs the Twitter calls of the screens: PIN sign-in, media upload and tweet. Each answer goes to
/// the callback set with SetTwitterCallback on the next update.
/// </summary>
public class TwitterManager : Manager
{
	public delegate void TwitterCallback(TwitterCallbackType type, TwitterCallbackState state, string message);

	/// <summary>
	/// _Initialize sets this and _Dispose clears it only while it still points at this object, so
	/// disposing an older manager leaves a newer one in place.
	/// </summary>
	public static TwitterManager Instance {set; get;}

	private const string CONSUMER_KEY		= "YOUR_TWITTER_CONSUMER_KEY";
	private const string CONSUMER_SECRET	= "YOUR_TWITTER_CONSUMER_SECRET";

	/// <summary>
	/// Only one callback is held; setting a new one replaces the old one.
	/// </summary>
	private TwitterCallback m_callback = null;
	/// <summary>
	/// CallTwitterAuthentication sets this and a successful login clears it. A failed login keeps
	/// it, so the same token can be retried with another PIN.
	/// </summary>
	private RequestTokenResponse m_requestToken = null;
	/// <summary>
	/// Null means no signed-in user; the four properties below then give empty strings.
	/// </summary>
	private AccessTokenResponse m_user = null;

	private struct Answer
	{
		public TwitterCallbackType type;
		public TwitterCallbackState state;
		public string message;
	}
	private List<Answer> m_answers = new List<Answer>();

	public string UserID
	{
		get { return m_user != null ? m_user.UserId : string.Empty; }
	}

	public string ScreenName
	{
		get { return m_user != null ? m_user.ScreenName : string.Empty; }
	}

	public string Token
	{
		get { return m_user != null ? m_user.Token : string.Empty; }
	}

	public string TokenSecret
	{
		get { return m_user != null ? m_user.TokenSecret : string.Empty; }
	}

	protected override void _Initialize(params object[] param)
	{
		Instance = this;
	}

	protected override bool _HasInitialized()
	{
		return Instance != null;
	}

	protected override void _Update(float dt)
	{
		if (m_answers.Count == 0) return;

		// Answers queued while these run wait for the next update.
		List<Answer> answers = m_answers;
		m_answers = new List<Answer>();
		for (int i = 0; i < answers.Count; i++)
		{
			// The queue is emptied even when no callback is set, so answers that arrive before
			// SetTwitterCallback are dropped, not kept.
			if (m_callback != null)
			{
				m_callback(answers[i].type, answers[i].state, answers[i].message);
			}
		}
	}

	protected override void _Dispose()
	{
		if (Instance == this) Instance = null;
	}

	public void SetTwitterCallback(TwitterCallback callback)
	{
		m_callback = callback;
	}

	/// <summary>
	/// Takes the user saved earlier. Empty values leave no user.
	/// </summary>
	public void LoadTwitterUserInfo(string userId, string screenName, string token, string tokenSecret)
	{
		// All four values are needed: an empty token, for example, also clears a user signed in
		// earlier.
		if (string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(screenName) ||
			string.IsNullOrEmpty(token) || string.IsNullOrEmpty(tokenSecret))
		{
			m_user = null;
			return;
		}

		m_user = new AccessTokenResponse();
		m_user.UserId = userId;
		m_user.ScreenName = screenName;
		m_user.Token = token;
		m_user.TokenSecret = tokenSecret;
	}

	public bool HasTwitterUserInfo()
	{
		return m_user != null;
	}

	/// <summary>
	/// Gets a request token and opens the authorization page; the screen then asks for the PIN.
	/// </summary>
	public void CallTwitterAuthentication()
	{
		m_requestToken = API.GetRequestToken(CONSUMER_KEY, CONSUMER_SECRET);
		if (m_requestToken == null)
		{
			_Answer(TwitterCallbackType.SHOW_AUTH_POPUP, TwitterCallbackState.FAILED, "no request token");
			return;
		}

		API.OpenAuthorizationURL(m_requestToken.Token);
		_Answer(TwitterCallbackType.SHOW_AUTH_POPUP, TwitterCallbackState.SUCCESS, string.Empty);
	}

	public void CallTwitterLogin(string pin)
	{
		// Without an earlier CallTwitterAuthentication a null token is sent; only a null result
		// from the API counts as failure.
		string requestToken = m_requestToken != null ? m_requestToken.Token : null;
		AccessTokenResponse user = API.GetAccessToken(CONSUMER_KEY, CONSUMER_SECRET, requestToken, pin);
		if (user == null)
		{
			_Answer(TwitterCallbackType.LOGIN_USING_PIN, TwitterCallbackState.FAILED, "login failed");
			return;
		}

		m_user = user;
		m_requestToken = null;
		// On success the message is the screen name; failures carry fixed texts.
		_Answer(TwitterCallbackType.LOGIN_USING_PIN, TwitterCallbackState.SUCCESS, user.ScreenName);
	}

	/// <summary>
	/// Uploads a PNG. The answer is the JSON reply, which holds "media_id_string".
	/// </summary>
	public void CallUploadMedia(byte[] png)
	{
		string reply = API.UploadMedia(CONSUMER_KEY, CONSUMER_SECRET, m_user, png);
		if (reply == null)
		{
			_Answer(TwitterCallbackType.UPLOAD_MEDIA, TwitterCallbackState.FAILED, "upload failed");
			return;
		}

		// The caller takes media_id_string from this reply and passes it as mediaId to
		// CallPostTweet.
		_Answer(TwitterCallbackType.UPLOAD_MEDIA, TwitterCallbackState.SUCCESS, reply);
	}

	public void CallPostTweet(string text, string mediaId)
	{
		string reply = API.PostTweet(CONSUMER_KEY, CONSUMER_SECRET, m_user, text, mediaId);
		if (reply == null)
		{
			_Answer(TwitterCallbackType.TWEET, TwitterCallbackState.FAILED, "tweet failed");
			return;
		}

		_Answer(TwitterCallbackType.TWEET, TwitterCallbackState.SUCCESS, reply);
	}

	private void _Answer(TwitterCallbackType type, TwitterCallbackState state, string message)
	{
		Answer answer = new Answer();
		answer.type = type;
		answer.state = state;
		answer.message = message;
		// Answers are only queued here; even a call made from inside the callback is answered on a
		// later update.
		m_answers.Add(answer);
	}
}
