// Stand-in for the GoogleDrive plug-in: no Google server is reachable, so authorization succeeds
// for a local account and the drive is the folder drive/ under the save folder
// (Application.persistentDataPath); the app-data folder's files are the files directly in it.
// Each call is a coroutine whose last yielded value is the result (read with GetResult<T>) or an
// Exception.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class GoogleDrive
{
	public const string LOCAL_ACCOUNT = "local-user@localhost";

	/// <summary>
	/// A drive file or folder. ID is its file name in drive/.
	/// </summary>
	public class File
	{
		public string ID { get; internal set; }
		public string Title { get; internal set; }
		public string MimeType { get; internal set; }
		public long FileSize { get; internal set; }
		public DateTime ModifiedDate { get; internal set; }
		public bool IsFolder { get; internal set; }

		public override string ToString()
		{
			return Title;
		}
	}

	/// <summary>
	/// The last value a finished call yields when it succeeded.
	/// </summary>
	public class AsyncSuccess
	{
		public AsyncSuccess(object result)
		{
			Result = result;
		}

		public object Result { get; private set; }
	}

	public string ClientID { get; set; }
	public string ClientSecret { get; set; }
	public bool IsAuthorized { get; private set; }
	public string UserAccount { get; private set; }
	public string AccessToken { get; private set; }
	public File AppData { get; private set; }

	public static string Folder
	{
		get { return Path.Combine(Application.persistentDataPath, "drive"); }
	}

	/// <summary>
	/// The result a finished call yielded last, or default(T) when it failed or gave another type.
	/// </summary>
	public static T GetResult<T>(IEnumerator async)
	{
		AsyncSuccess success = async.Current as AsyncSuccess;
		if (success != null && success.Result is T)
		{
			return (T)success.Result;
		}
		return default(T);
	}

	/// <summary>
	/// Both flags are ignored: this stub asks for no authorization code and makes no Google
	/// request. After one frame it signs in the local account.
	/// </summary>
	public IEnumerator Authorize(bool autoRequestAuthCode = true, bool autoAcquireAccessToken = true)
	{
		yield return null;
		_SignIn();
		yield return new AsyncSuccess(true);
	}

	public IEnumerator Unauthorize()
	{
		yield return null;
		IsAuthorized = false;
		AccessToken = null;
		AppData = null;
		Debug.Log("GoogleDrive: signed out");
		yield return new AsyncSuccess(null);
	}

	public IEnumerator GetAuthorizationCodeAndAccessToken(string authorizationCode)
	{
		yield return null;
		if (string.IsNullOrEmpty(authorizationCode))
		{
			yield return new Exception("GoogleDrive: no authorization code");
			yield break;
		}
		_SignIn();
		yield return new AsyncSuccess(AccessToken);
	}

	public IEnumerator ListFiles(File folder)
	{
		yield return null;
		Exception error = _CheckFolder(folder);
		if (error != null)
		{
			yield return error;
			yield break;
		}
		List<File> files = new List<File>();
		if (Directory.Exists(Folder))
		{
			foreach (string path in Directory.GetFiles(Folder))
			{
				files.Add(_FileOf(path));
			}
		}
		yield return new AsyncSuccess(files);
	}

	public IEnumerator UploadFile(string title, string mimeType, File parent, byte[] data)
	{
		yield return null;
		Exception error = _CheckFolder(parent);
		if (error == null && (string.IsNullOrEmpty(title) || title != Path.GetFileName(title)))
		{
			error = new Exception("GoogleDrive: invalid title " + title);
		}
		if (error != null)
		{
			yield return error;
			yield break;
		}
		// An upload with a title that already exists overwrites that file here. Google Drive keeps
		// files with equal titles side by side under different IDs.
		string path = Path.Combine(Folder, title);
		Directory.CreateDirectory(Folder);
		System.IO.File.WriteAllBytes(path, data ?? new byte[0]);
		Debug.Log("GoogleDrive: uploaded " + title);
		File file = _FileOf(path);
		file.MimeType = mimeType;
		yield return new AsyncSuccess(file);
	}

	public IEnumerator DownloadFile(File file)
	{
		yield return null;
		string path = _PathOf(file);
		if (!IsAuthorized || path == null || !System.IO.File.Exists(path))
		{
			yield return new Exception("GoogleDrive: cannot download " + file);
			yield break;
		}
		yield return new AsyncSuccess(System.IO.File.ReadAllBytes(path));
	}

	public IEnumerator DeleteFile(File file)
	{
		yield return null;
		string path = _PathOf(file);
		if (!IsAuthorized || path == null || !System.IO.File.Exists(path))
		{
			yield return new Exception("GoogleDrive: cannot delete " + file);
			yield break;
		}
		System.IO.File.Delete(path);
		Debug.Log("GoogleDrive: deleted " + file.Title);
		yield return new AsyncSuccess(null);
	}

	private void _SignIn()
	{
		IsAuthorized = true;
		UserAccount = LOCAL_ACCOUNT;
		AccessToken = Guid.NewGuid().ToString("N");
		AppData = new File();
		AppData.ID = "appdata";
		AppData.Title = "appdata";
		AppData.MimeType = "application/vnd.google-apps.folder";
		AppData.IsFolder = true;
		Debug.Log("GoogleDrive: signed in as " + UserAccount);
	}

	private Exception _CheckFolder(File folder)
	{
		if (!IsAuthorized)
		{
			return new Exception("GoogleDrive: not authorized");
		}
		if (folder == null || !folder.IsFolder || folder.ID != AppData.ID)
		{
			return new Exception("GoogleDrive: unknown folder " + folder);
		}
		return null;
	}

	private static string _PathOf(File file)
	{
		if (file == null || file.IsFolder || string.IsNullOrEmpty(file.ID) || file.ID != Path.GetFileName(file.ID))
		{
			return null;
		}
		return Path.Combine(Folder, file.ID);
	}

	private static File _FileOf(string path)
	{
		FileInfo info = new FileInfo(path);
		File file = new File();
		file.ID = info.Name;
		file.Title = info.Name;
		// Each listed file reports this MIME type, whatever type it was uploaded with; only the
		// file returned by UploadFile carries the given type. Google Drive keeps the type set at
		// upload.
		file.MimeType = "application/octet-stream";
		file.FileSize = info.Length;
		file.ModifiedDate = info.LastWriteTimeUtc;
		return file;
	}
}
