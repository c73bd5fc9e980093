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
		/// Writes bytes as outbox/<prefix>-<n>.<ext>, n being the first number from 1 that no file
		/// of that prefix holds. Returns the path written.
		/// </summary>
		public static string Write(string prefix, string ext, byte[] data)
		{
			Directory.CreateDirectory(Folder);
			int n = 1;
			while (Directory.GetFiles(Folder, prefix + "-" + n + ".*").Length > 0)
			{
				n++;
			}
			string path = Path.Combine(Folder, prefix + "-" + n + "." + ext);
			File.WriteAllBytes(path, data ?? new byte[0]);
			Debug.Log("Outbox: " + path);
			return path;
		}

		/// <summary>Writes an image's bytes named by their format: .jpg for JPEG, else .png.</summary>
		public static string WriteImage(string prefix, byte[] data)
		{
			return Write(prefix, data != null && data.Length > 1 && data[0] == 0xFF && data[1] == 0xD8 ? "jpg" : "png", data);
		}

		public static string WriteText(string prefix, string text)
		{
			return Write(prefix, "txt", Encoding.UTF8.GetBytes(text ?? string.Empty));
		}
	}
}
