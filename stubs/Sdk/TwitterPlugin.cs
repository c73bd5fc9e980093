// Stand-in for the Twitter plug-in (namespace Twitter): its callback enums, and an API that
// cannot reach Twitter, so the PIN sign-in succeeds for a local user with any PIN once a request
// token was issued; uploaded media and posted tweets are written into outbox/ under the save
// folder (media-<n>.jpg or .png by the image's format, tweet-<n>.txt).
using System;
using System.Collections.Generic;
using System.IO;
using Facebook.MiniJSON;
using SdkStandIn;
using UnityEngine;

namespace Twitter
{
	public enum TwitterCallbackType
	{
		LOGIN_USING_PIN,
		SHOW_AUTH_POPUP,
		TWEET,
		UPLOAD_MEDIA
	}

	public enum TwitterCallbackState
	{
		FAILED,
		SUCCESS
	}

	public class RequestTokenResponse
	{
		public string Token;
		public string TokenSecret;
	}

	public class AccessTokenResponse
	{
		public string UserId;
		public string ScreenName;
		public string Token;
		public string TokenSecret;
	}

	public static class API
	{
		public const string LOCAL_USER_ID = "1";
		public const string LOCAL_SCREEN_NAME = "local_user";

		public static RequestTokenResponse GetRequestToken(string consumerKey, string consumerSecret)
		{
			RequestTokenResponse response = new RequestTokenResponse();
			response.Token = Guid.NewGuid().ToString("N");
			response.TokenSecret = Guid.NewGuid().ToString("N");
			return response;
		}

		/// <summary>
		/// The page where the user would read the PIN. Nothing is opened here; it is only logged.
		/// </summary>
		public static void OpenAuthorizationURL(string requestToken)
		{
			Debug.Log("Twitter: authorize at https://api.twitter.com/oauth/authorize?oauth_token=" + requestToken);
		}

		/// <summary>
		/// Trades the request token and the PIN for the user's access token. Returns null without a
		/// request token or PIN.
		/// </summary>
		public static AccessTokenResponse GetAccessToken(string consumerKey, string consumerSecret, string requestToken, string pin)
		{
			if (string.IsNullOrEmpty(requestToken) || string.IsNullOrEmpty(pin))
			{
				return null;
			}
			AccessTokenResponse response = new AccessTokenResponse();
			response.UserId = LOCAL_USER_ID;
			response.ScreenName = LOCAL_SCREEN_NAME;
			response.Token = LOCAL_USER_ID + "-" + Guid.NewGuid().ToString("N");
			response.TokenSecret = Guid.NewGuid().ToString("N");
			return response;
		}

		/// <summary>
		/// Uploads an image: written as outbox/media-<n>.jpg or .png by its format. Returns the JSON
		/// reply (with media_id and media_id_string), or null without an access token or image.
		/// </summary>
		public static string UploadMedia(string consumerKey, string consumerSecret, AccessTokenResponse user, byte[] media)
		{
			if (user == null || string.IsNullOrEmpty(user.Token) || media == null || media.Length == 0)
			{
				return null;
			}
			// The media id is the outbox number, so tweet-<k>.txt names the media-<n> file it carries.
			string path = Outbox.WriteImage("media", media);
			string name = Path.GetFileNameWithoutExtension(path);
			long id = long.Parse(name.Substring(name.LastIndexOf('-') + 1));
			Dictionary<string, object> reply = new Dictionary<string, object>();
			reply["media_id"] = id;
			reply["media_id_string"] = id.ToString();
			reply["size"] = media.Length;
			return Json.Serialize(reply);
		}

		/// <summary>
		/// Posts a tweet: written as outbox/tweet-<n>.txt (the text, then the media file on a line of
		/// its own when given). Returns the JSON reply, or null without an access token.
		/// </summary>
		public static string PostTweet(string consumerKey, string consumerSecret, AccessTokenResponse user, string text, string mediaId)
		{
			if (user == null || string.IsNullOrEmpty(user.Token))
			{
				return null;
			}
			string content = text;
			if (!string.IsNullOrEmpty(mediaId))
			{
				content += "\nmedia: " + Path.GetFileName(Directory.GetFiles(Outbox.Folder, "media-" + mediaId + ".*")[0]);
			}
			string path = Outbox.WriteText("tweet", content);
			Dictionary<string, object> reply = new Dictionary<string, object>();
			reply["id_str"] = Path.GetFileNameWithoutExtension(path);
			reply["text"] = text;
			return Json.Serialize(reply);
		}
	}
}
