// Stand-in for the Facebook SDK's FB class: no Facebook server is reachable, so sign-in always
// succeeds for a local user; a posted photo and sent invites are written into outbox/ under the
// save folder (facebook-post-<n>.jpg or .png by the image's format, invites-<n>.txt); the
// invitable friends are read from fb_friends.txt in the save folder (one name a line; no friends
// when the file is absent).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Facebook.MiniJSON;
using SdkStandIn;
using UnityEngine;

/// <summary>
/// Reply of an FB call: Text holds the JSON answer, Error is null on success.
/// </summary>
public class FBResult
{
	public FBResult(string text, string error)
	{
		Text = text;
		Error = error;
	}

	public string Text { get; private set; }
	public string Error { get; private set; }
}

public delegate void FacebookDelegate(FBResult result);

public static class FB
{
	public const string FRIENDS_FILE = "fb_friends.txt";
	public const string LOCAL_USER_ID = "local-user";

	// Friend request ids handed out by the last friends read, mapped to the names.
	private static Dictionary<string, string> s_friendIds = new Dictionary<string, string>();

	public static bool IsInitialized { get; private set; }
	public static bool IsLoggedIn { get; private set; }
	public static string UserId { get; private set; }
	public static string AccessToken { get; private set; }

	public static void Init(Action onInitComplete)
	{
		IsInitialized = true;
		Debug.Log("FB.Init");
		if (onInitComplete != null) onInitComplete();
	}

	public static void Login(string scope, FacebookDelegate callback)
	{
		if (!IsInitialized)
		{
			_Reply(callback, null, "FB is not initialized");
			return;
		}
		IsLoggedIn = true;
		UserId = LOCAL_USER_ID;
		AccessToken = Guid.NewGuid().ToString("N");
		Debug.Log("FB.Login (" + scope + ") as " + UserId);
		Dictionary<string, object> reply = new Dictionary<string, object>();
		reply["user_id"] = UserId;
		reply["access_token"] = AccessToken;
		reply["permissions"] = scope;
		_Reply(callback, Json.Serialize(reply), null);
	}

	public static void Logout()
	{
		IsLoggedIn = false;
		UserId = null;
		AccessToken = null;
		Debug.Log("FB.Logout");
	}

	/// <summary>
	/// Posts a photo with a caption to the user's wall: written as outbox/facebook-post-<n>.jpg or
	/// .png by its format (and the caption beside it as facebook-post-<n>.txt when given).
	/// </summary>
	public static void PostPhoto(byte[] png, string caption, FacebookDelegate callback)
	{
		if (!IsLoggedIn)
		{
			_Reply(callback, null, "not logged in");
			return;
		}
		if (png == null || png.Length == 0)
		{
			_Reply(callback, null, "no image");
			return;
		}
		string path = Outbox.WriteImage("facebook-post", png);
		if (!string.IsNullOrEmpty(caption))
		{
			File.WriteAllText(Path.ChangeExtension(path, "txt"), caption);
		}
		Dictionary<string, object> reply = new Dictionary<string, object>();
		reply["id"] = Path.GetFileNameWithoutExtension(path);
		_Reply(callback, Json.Serialize(reply), null);
	}

	/// <summary>
	/// Answers like the invitable-friends query: {"data":[{"id":..,"name":..},..]}, read from
	/// fb_friends.txt in the save folder.
	/// </summary>
	public static void GetInvitableFriends(FacebookDelegate callback)
	{
		if (!IsLoggedIn)
		{
			_Reply(callback, null, "not logged in");
			return;
		}
		List<object> data = new List<object>();
		s_friendIds.Clear();
		string path = Path.Combine(Application.persistentDataPath, FRIENDS_FILE);
		if (File.Exists(path))
		{
			foreach (string line in File.ReadAllLines(path))
			{
				string name = line.Trim();
				if (name.Length == 0) continue;
				string id = "friend-" + (data.Count + 1);
				s_friendIds[id] = name;
				Dictionary<string, object> friend = new Dictionary<string, object>();
				friend["id"] = id;
				friend["name"] = name;
				data.Add(friend);
			}
		}
		Dictionary<string, object> reply = new Dictionary<string, object>();
		reply["data"] = data;
		_Reply(callback, Json.Serialize(reply), null);
	}

	/// <summary>
	/// Sends an app request to the friends with the given ids: written as outbox/invites-<n>.txt
	/// (title, message, then one name a line).
	/// </summary>
	public static void AppRequest(string message, string[] to, string title, FacebookDelegate callback)
	{
		if (!IsLoggedIn)
		{
			_Reply(callback, null, "not logged in");
			return;
		}
		StringBuilder text = new StringBuilder();
		text.Append(title).Append('\n').Append(message).Append('\n');
		List<object> ids = new List<object>();
		foreach (string id in to)
		{
			string name;
			text.Append(s_friendIds.TryGetValue(id, out name) ? name : id).Append('\n');
			ids.Add(id);
		}
		string path = Outbox.WriteText("invites", text.ToString());
		Dictionary<string, object> reply = new Dictionary<string, object>();
		reply["request"] = Path.GetFileNameWithoutExtension(path);
		reply["to"] = ids;
		_Reply(callback, Json.Serialize(reply), null);
	}

	private static void _Reply(FacebookDelegate callback, string text, string error)
	{
		if (error != null) Debug.Log("FB error: " + error);
		if (callback != null) callback(new FBResult(text, error));
	}
}
