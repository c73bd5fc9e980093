using UnityEngine;
using System;
using System.Collections.Generic;
using Facebook.MiniJSON;

public enum FBCallbackType
{
	LOGIN,
	LOGOUT,
	PUBLISH_POST,
	INVITABLE_FRIENDS,
	SEND_INVITE
}

public enum FBCallbackState
{
	SUCCESS,
	FAILED
}

/// <summary>
/// A friend who can be invited. Callback is run when the friend's picture arrives.
/// </summary>
public class FBFriend
{
	public string ID;
	public string Name;
	public Sprite Picture;
	public Action Callback;
}

/// <summary>
/// Runs the Facebook calls of the screens: login and logout, posting a picture, reading the
/// invitable friends and sending invites. Each answer goes to the delegate set with SetFBDelegate
/// on the next update.
/// </summary>
public class FacebookManager : Manager
{
	public delegate void FBDelegate(FBCallbackType type, FBCallbackState state, string message);

	public static FacebookManager Instance {set; get;}

	private FBDelegate m_fbDelegate = null;
	private List<FBFriend> m_invitableFriends = new List<FBFriend>();

	private struct Answer
	{
		public FBCallbackType type;
		public FBCallbackState state;
		public string message;
	}
	private List<Answer> m_answers = new List<Answer>();

	public int InvitableFriendCount
	{
		get { return m_invitableFriends.Count; }
	}

	protected override void _Initialize(params object[] param)
	{
		Instance = this;
		FB.Init(_OnInitComplete);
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
			if (m_fbDelegate != null)
			{
				m_fbDelegate(answers[i].type, answers[i].state, answers[i].message);
			}
		}
	}

	protected override void _Dispose()
	{
		if (Instance == this) Instance = null;
	}

	public void SetFBDelegate(FBDelegate deleg)
	{
		m_fbDelegate = deleg;
	}

	public void CallFBLogin(string permissions, bool withPublish = false)
	{
		FB.Login(permissions, delegate(FBResult result) {
			_Answer(FBCallbackType.LOGIN, result);
		});
	}

	public void CallFBLogout()
	{
		FB.Logout();
		_Answer(FBCallbackType.LOGOUT, FBCallbackState.SUCCESS, string.Empty);
	}

	public void CallFBPublishWithScreenshot(Texture2D screenshot)
	{
		if (screenshot == null)
		{
			_Answer(FBCallbackType.PUBLISH_POST, FBCallbackState.FAILED, "no screenshot");
			return;
		}
		CallFBPublishWithScreenshot(screenshot.EncodeToPNG());
	}

	public void CallFBPublishWithScreenshot(byte[] png)
	{
		FB.PostPhoto(png, string.Empty, delegate(FBResult result) {
			_Answer(FBCallbackType.PUBLISH_POST, result);
		});
	}

	/// <summary>
	/// Reads the invitable friends anew, replacing the list held.
	/// </summary>
	public void CallFBGetInvitableFriends()
	{
		FB.GetInvitableFriends(delegate(FBResult result) {
			if (result.Error == null)
			{
				m_invitableFriends = _ParseFriends(result.Text);
			}
			_Answer(FBCallbackType.INVITABLE_FRIENDS, result);
		});
	}

	/// <summary>
	/// The friends from index start to index end, both included, as far as the list reaches.
	/// </summary>
	public List<FBFriend> InvitableFriendList(int start, int end)
	{
		List<FBFriend> list = new List<FBFriend>();
		for (int i = Mathf.Max(start, 0); i <= end && i < m_invitableFriends.Count; i++)
		{
			list.Add(m_invitableFriends[i]);
		}
		return list;
	}

	/// <summary>
	/// Drops the friends already invited. Names are compared without commas, as they are stored.
	/// </summary>
	public void RemoveFromInvitableFriends(List<string> names)
	{
		m_invitableFriends.RemoveAll(delegate(FBFriend f) {
			return names.Contains(f.Name.Replace(",", ""));
		});
	}

	public void CallFBSendInvite(List<FBFriend> friends, string title, string message)
	{
		string[] to = new string[friends.Count];
		for (int i = 0; i < friends.Count; i++)
		{
			to[i] = friends[i].ID;
		}
		FB.AppRequest(message, to, title, delegate(FBResult result) {
			_Answer(FBCallbackType.SEND_INVITE, result);
		});
	}

	private void _OnInitComplete()
	{
		Debug.Log("FB initialized, logged in: " + FB.IsLoggedIn);
	}

	private List<FBFriend> _ParseFriends(string text)
	{
		List<FBFriend> friends = new List<FBFriend>();
		Dictionary<string, object> reply = Json.Deserialize(text) as Dictionary<string, object>;
		if (reply == null || !reply.ContainsKey("data")) return friends;

		List<object> data = reply["data"] as List<object>;
		if (data == null) return friends;

		for (int i = 0; i < data.Count; i++)
		{
			Dictionary<string, object> entry = data[i] as Dictionary<string, object>;
			if (entry == null) continue;

			FBFriend friend = new FBFriend();
			friend.ID = entry.ContainsKey("id") ? entry["id"] as string : null;
			friend.Name = entry.ContainsKey("name") ? entry["name"] as string : null;
			if (friend.Name == null) friend.Name = string.Empty;
			friends.Add(friend);
		}
		return friends;
	}

	private void _Answer(FBCallbackType type, FBResult result)
	{
		if (result.Error == null)
		{
			_Answer(type, FBCallbackState.SUCCESS, result.Text);
		}
		else
		{
			_Answer(type, FBCallbackState.FAILED, result.Error);
		}
	}

	private void _Answer(FBCallbackType type, FBCallbackState state, string message)
	{
		Answer answer = new Answer();
		answer.type = type;
		answer.state = state;
		answer.message = message;
		m_answers.Add(answer);
	}
}
