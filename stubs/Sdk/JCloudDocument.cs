// Stand-in for the JCloud plug-in's iCloud documents (JCloudDocument): no iCloud is reachable,
// so the documents are files in icloud/ under the save folder (Application.persistentDataPath).
// Each operation completes at once.
using System;
using System.IO;
using UnityEngine;

public class JCloudDocumentOperation
{
	public bool finished;
	public bool success;
	public object result;
	public string error;
}

public static class JCloudDocument
{
	public static string Folder
	{
		get { return Path.Combine(Application.persistentDataPath, "icloud"); }
	}

	public static JCloudDocumentOperation FileWriteAllBytes(string path, byte[] bytes)
	{
		JCloudDocumentOperation operation = new JCloudDocumentOperation();
		try
		{
			string full = Path.Combine(Folder, path);
			Directory.CreateDirectory(Path.GetDirectoryName(full));
			File.WriteAllBytes(full, bytes);
			operation.success = true;
			operation.result = true;
		}
		catch (Exception e)
		{
			_Fail(operation, e);
		}
		operation.finished = true;
		return operation;
	}

	/// <summary>
	/// The result is the file's bytes. A missing file fails.
	/// </summary>
	public static JCloudDocumentOperation FileReadAllBytes(string path)
	{
		JCloudDocumentOperation operation = new JCloudDocumentOperation();
		try
		{
			operation.result = File.ReadAllBytes(Path.Combine(Folder, path));
			operation.success = true;
		}
		catch (Exception e)
		{
			_Fail(operation, e);
		}
		operation.finished = true;
		return operation;
	}

	/// <summary>
	/// The result is the names of the files in the folder (relative to the documents folder), or
	/// null when the folder does not exist.
	/// </summary>
	public static JCloudDocumentOperation DirectoryGetFiles(string path)
	{
		JCloudDocumentOperation operation = new JCloudDocumentOperation();
		try
		{
			string full = Path.Combine(Folder, path);
			if (Directory.Exists(full))
			{
				string[] files = Directory.GetFiles(full);
				for (int i = 0; i < files.Length; i++)
				{
					files[i] = Path.GetRelativePath(Folder, files[i]);
				}
				operation.result = files;
			}
			operation.success = true;
		}
		catch (Exception e)
		{
			_Fail(operation, e);
		}
		operation.finished = true;
		return operation;
	}

	private static void _Fail(JCloudDocumentOperation operation, Exception e)
	{
		operation.success = false;
		operation.error = e.Message;
		Debug.Log("JCloudDocument: " + e.Message);
	}
}
