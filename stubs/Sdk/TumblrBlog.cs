// Stand-in for the studio's news blog (the Tumblr feed the news screen reads its latest post
// from): no blog server is reachable, so the latest post is read from news.txt in the save folder
// (Application.persistentDataPath): its first line is the post's address, the rest its text. Like
// the feed, it answers only while the internet is reachable; offline, or with no file, there is no
// post.
using System.IO;
using UnityEngine;

public static class TumblrBlog
{
	public const string NEWS_FILE = "news.txt";

	public sealed class Post
	{
		public readonly string url;
		public readonly string text;

		public Post(string url, string text)
		{
			this.url = url;
			this.text = text;
		}
	}

	/// <summary>The blog's latest post, or null when the blog can't be reached or has none.</summary>
	public static Post GetLatestPost()
	{
		string path = Path.Combine(Application.persistentDataPath, NEWS_FILE);
		if (Application.internetReachability == NetworkReachability.NotReachable || !File.Exists(path))
		{
			return null;
		}
		string[] lines = File.ReadAllLines(path);
		if (lines.Length == 0 || lines[0].Trim().Length == 0)
		{
			return null;
		}
		return new Post(lines[0].Trim(), string.Join("\n", lines, 1, lines.Length - 1).Trim());
	}
}
