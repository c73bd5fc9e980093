// Stand-in support shared by the SDK stand-ins: what the game posts, tweets, uploads or invites
// leaves the machine nowhere; each item is written as a file into outbox/ under the save folder
// (Application.persistentDataPath), numbered so earlier items are kept.
using System.IO;
using System.Text;
using UnityEngine;

namespace SdkStandIn
{
	public static class Outbox
	{
		public static string Folder
		{
			get { return Path.Combine(Application.persistentDataPath, "outbox"); }
		}

		/// <summary>
		/// Writes bytes as outbox/<prefix>-<n>.<ext>, n being the first free number from 1.
		/// Returns the path written.
		/// </summary>
		public static string Write(string prefix, string ext, byte[] data)
		{
			Directory.CreateDirectory(Folder);
			int n = 1;
			string path = Path.Combine(Folder, prefix + "-" + n + "." + ext);
			while (File.Exists(path))
			{
				n++;
				path = Path.Combine(Folder, prefix + "-" + n + "." + ext);
			}
			File.WriteAllBytes(path, data ?? new byte[0]);
			Debug.Log("Outbox: " + path);
			return path;
		}

		public static string WriteText(string prefix, string text)
		{
			return Write(prefix, "txt", Encoding.UTF8.GetBytes(text ?? string.Empty));
		}
	}
}
