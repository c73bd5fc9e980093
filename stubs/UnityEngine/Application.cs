// Stand-in for the Unity engine: Application, PlayerPrefs (a text file in the save folder) and
// SystemInfo. The device is an Android one, as the game was made for.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}

	public static class Application
	{
		internal static string s_persistentDataPath;

		/// <summary>
		/// The save folder: set by EngineHost.Reset; by default GAME_SAVE_DIR, else save/ in the
		/// working directory.
		/// </summary>
		public static string persistentDataPath
		{
			get
			{
				if (s_persistentDataPath == null)
				{
					string dir = Environment.GetEnvironmentVariable("GAME_SAVE_DIR");
					if (string.IsNullOrEmpty(dir))
					{
						dir = Path.Combine(Directory.GetCurrentDirectory(), "save");
					}
					Directory.CreateDirectory(dir);
					s_persistentDataPath = dir;
				}
				return s_persistentDataPath;
			}
		}

		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
		/// <summary>
		/// Always Android in this stub, whatever machine runs it; Unity reports the platform the
		/// player actually runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static int targetFrameRate { get; set; } = -1;

		public static NetworkReachability internetReachability
		{
			// Follows the host's EngineHost.InternetReachable flag, and reports only the
			// local-network value when reachable; Unity reads the device's real network state and
			// can also report the carrier network.
			get { return EngineHost.InternetReachable ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
		}

		/// <summary>
		/// Only logs in this stub; Unity hands the URL to the system, which opens it in a browser
		/// or other handler.
		/// </summary>
		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL: " + url);
		}

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			EngineHost.QuitRequested = true;
		}

		// Legacy Unity-4 scene loading: the host builds the level at the end of the frame (EngineHost.LevelLoader).
		public static void LoadLevel(int index)
		{
			Debug.Log("LoadLevel: " + index);
			EngineHost.s_levelToLoad = index;
		}

		// Legacy Unity-4 name.
		public static void CaptureScreenshot(string filename, int superSize)
		{
			// Only logs here and writes no file, and superSize is ignored; Unity saves the screen
			// as a PNG under the given name.
			Debug.Log("CaptureScreenshot: " + filename);
		}
	}

	/// <summary>
	/// Key/value preferences kept in PlayerPrefs.txt under persistentDataPath, one
	/// "key TAB type TAB value" line each; written on Save.
	/// </summary>
	public static class PlayerPrefs
	{
		private static Dictionary<string, object> s_values;

		private static string _FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		private static Dictionary<string, object> _Values
		{
			get
			{
				if (s_values == null)
				{
					_Load();
				}
				return s_values;
			}
		}

		internal static void _Load()
		{
			s_values = new Dictionary<string, object>();
			string path = _FilePath;
			if (!File.Exists(path))
			{
				return;
			}
			foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3)
				{
					continue;
				}
				string key = _Unescape(parts[0]);
				string value = _Unescape(parts[2]);
				switch (parts[1])
				{
					case "i": s_values[key] = int.Parse(value, System.Globalization.CultureInfo.InvariantCulture); break;
					default: s_values[key] = value; break;
				}
			}
		}

		public static void Save()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> pair in _Values)
			{
				string type = pair.Value is int ? "i" : "s";
				string value = Convert.ToString(pair.Value, System.Globalization.CultureInfo.InvariantCulture);
				sb.Append(_Escape(pair.Key)).Append('\t').Append(type).Append('\t').Append(_Escape(value)).Append('\n');
			}
			File.WriteAllText(_FilePath, sb.ToString(), new UTF8Encoding(false));
		}

		public static bool HasKey(string key)
		{
			return _Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			_Values.Remove(key);
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			object v;
			return _Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			_Values[key] = value;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			object v;
			return _Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			_Values[key] = value ?? "";
		}

		private static string _Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		private static string _Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 1 < s.Length)
				{
					i++;
					sb.Append(s[i] == 't' ? '\t' : s[i] == 'n' ? '\n' : s[i] == 'r' ? '\r' : s[i]);
				}
				else
				{
					sb.Append(s[i]);
				}
			}
			return sb.ToString();
		}
	}

	public static class SystemInfo
	{
		/// <summary>A GUID kept in the save folder, so it stays the same for one save folder.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				string path = Path.Combine(Application.persistentDataPath, "DeviceId.txt");
				if (File.Exists(path))
				{
					string id = File.ReadAllText(path).Trim();
					if (id.Length > 0)
					{
						return id;
					}
				}
				string newId = Guid.NewGuid().ToString("N");
				File.WriteAllText(path, newId);
				return newId;
			}
		}
	}
}
