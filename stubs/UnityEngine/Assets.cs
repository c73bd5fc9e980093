// Stand-in for the Unity engine: Resources, AssetBundle and WWW. No art ships, so an asset that is
// asked for is a blank placeholder of the asked type; WWW reads real local files and reaches no server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		private static Dictionary<string, List<Object>> s_loaded = new Dictionary<string, List<Object>>();

		internal static void _Reset()
		{
			s_loaded = new Dictionary<string, List<Object>>();
		}

		/// <summary>
		/// A placeholder asset named after the last path segment; a path gives the same asset each
		/// time it is asked for with a type that asset has. A GameObject (or an untyped load of a new
		/// path) is a prefab template that answers lookups.
		/// </summary>
		internal static Object _Placeholder(string path, Type type)
		{
			List<Object> assets;
			if (!s_loaded.TryGetValue(path, out assets))
			{
				assets = new List<Object>();
				s_loaded[path] = assets;
			}
			foreach (Object loaded in assets)
			{
				if (loaded != null && type.IsInstanceOfType(loaded))
				{
					return loaded;
				}
			}
			Object asset;
			string assetName = path;
			int slash = assetName.LastIndexOf('/');
			if (slash >= 0)
			{
				assetName = assetName.Substring(slash + 1);
			}
			if (type == typeof(Object) || type == typeof(GameObject))
			{
				GameObject go = new GameObject(assetName, true);
				go.m_template = true;
				go.m_placeholder = true;
				asset = go;
			}
			else if (typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
			{
				return null;
			}
			else
			{
				asset = (Object)Activator.CreateInstance(type, true);
				asset.name = assetName;
			}
			assets.Add(asset);
			return asset;
		}

		/// <summary>The asset that lies at the path (the host's art, or what a typed load gave); where none lies yet, a prefab.</summary>
		public static Object Load(string path)
		{
			return _Placeholder(path, typeof(Object));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			return _Placeholder(path, systemTypeInstance);
		}

		public static T Load<T>(string path) where T : Object
		{
			return _Placeholder(path, typeof(T)) as T;
		}

		public static Object GetBuiltinResource(Type type, string path)
		{
			return _Placeholder("builtin/" + path, type);
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get { return true; } }
	}

	public sealed class AssetBundleRequest : AsyncOperation
	{
		internal Object m_asset;

		public Object asset { get { return m_asset; } }
	}

	/// <summary>A bundle of placeholder assets (the engine's bundle format is not read here).</summary>
	public sealed class AssetBundle : Object
	{
		internal AssetBundle()
		{
		}

		// Legacy Unity-4 names.
		public AssetBundleRequest LoadAsync(string name, Type type)
		{
			AssetBundleRequest r = new AssetBundleRequest();
			r.m_asset = Load(name, type);
			return r;
		}

		public Object Load(string name, Type type)
		{
			return Resources._Placeholder("bundle/" + this.name + "/" + name, type);
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			m_destroyed = true;
		}
	}

	/// <summary>
	/// Loads a local file (a path, file://, or jar:file://...!/assets/NAME for the shipped data) at
	/// once; http(s) fails, as no server is reachable here.
	/// </summary>
	public sealed class WWW : IDisposable
	{
		private byte[] m_bytes = new byte[0];
		private string m_error;
		private AssetBundle m_assetBundle = new AssetBundle();

		public WWW(string url)
		{
			m_assetBundle.name = url.Substring(url.LastIndexOf('/') + 1);
			if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
			{
				m_error = "network unreachable";
				return;
			}
			string path = _LocalPath(url);
			if (File.Exists(path))
			{
				m_bytes = File.ReadAllBytes(path);
			}
			else
			{
				m_error = "file not found: " + path;
			}
		}

		private static string _LocalPath(string url)
		{
			if (url.StartsWith("jar:file://", StringComparison.Ordinal))
			{
				int marker = url.IndexOf("!/assets/", StringComparison.Ordinal);
				if (marker >= 0)
				{
					return Path.Combine(Application.streamingAssetsPath, url.Substring(marker + "!/assets/".Length));
				}
				return url.Substring("jar:file://".Length);
			}
			if (url.StartsWith("file://", StringComparison.Ordinal))
			{
				return url.Substring("file://".Length);
			}
			return url;
		}

		public bool isDone { get { return true; } }
		public string error { get { return m_error; } }
		public byte[] bytes { get { return m_bytes; } }

		public string text
		{
			get
			{
				string s = Encoding.UTF8.GetString(m_bytes);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}

		/// <summary>A blank placeholder bundle named after the file (no engine asset bundle ships or is read here).</summary>
		public AssetBundle assetBundle { get { return m_assetBundle; } }

		public void Dispose()
		{
		}

		/// <summary>Form-style escaping: space as '+', other reserved characters as %XX of UTF-8.</summary>
		public static string EscapeURL(string s)
		{
			StringBuilder sb = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(s))
			{
				char c = (char)b;
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.')
				{
					sb.Append(c);
				}
				else if (c == ' ')
				{
					sb.Append('+');
				}
				else
				{
					sb.Append('%').Append(b.ToString("X2"));
				}
			}
			return sb.ToString();
		}
	}
}
