using UnityEngine;
using System.IO;
using Mono.Data.Sqlite;

/// <summary>
/// Brings the game's databases into the save folder. Each database ships as SQL text in the
/// streaming assets (its name with the extension .sql); a database that is not yet in
/// Application.persistentDataPath is created from that text.
/// </summary>
public static class DbAccess
{
	/// <summary>
	/// Polled every frame until it returns true. For each name, from index on, loads the shipped
	/// schema through www, creates the database from it when the file is absent, and fills
	/// persistentPaths with the database's full path. www keeps the last load, for the caller to
	/// dispose.
	/// </summary>
	public static bool VerifyDatabases(ref WWW www, ref int index, string[] names, ref string[] persistentPaths)
	{
		while (index < names.Length)
		{
			if (www == null)
			{
				www = new WWW(_SchemaURL(names[index]));
			}

			if (!www.isDone)
			{
				return false;
			}

			string path = Application.persistentDataPath + "/" + names[index];
			if (!File.Exists(path))
			{
				_CreateDatabase(path, www.text);
			}
			persistentPaths[index] = path;

			index++;
			if (index < names.Length)
			{
				www.Dispose();
				www = null;
			}
		}

		return true;
	}

	/// <summary>
	/// The address of the schema shipped for a database: "NMS.db" gives ".../NMS.sql".
	/// </summary>
	private static string _SchemaURL(string name)
	{
		string url = Application.streamingAssetsPath + "/" + Path.ChangeExtension(name, ".sql");
		if (!url.Contains("://"))
		{
			url = "file://" + url;
		}
		return url;
	}

	/// <summary>
	/// Creates the database file at path and runs the schema's statements on it.
	/// </summary>
	private static void _CreateDatabase(string path, string schema)
	{
		SqliteConnection conn = new SqliteConnection("URI=file:" + path);
		conn.Open();
		try
		{
			SqliteCommand sqlcommand = new SqliteCommand(schema, conn);
			sqlcommand.ExecuteNonQuery();
			sqlcommand.Dispose();
		}
		finally
		{
			conn.Close();
		}
	}
}
