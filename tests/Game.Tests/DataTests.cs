/*
 * Checks the save database end to end. A first GameRun runs 300 frames and checks the starting
 * coins and the characters and items row counts, read straight from the database file. It then
 * saves coins and a player name and keeps its save folder, and a second GameRun on that folder
 * must read both values back.
 */
using Mono.Data.Sqlite;
using PRIRORA.Security;
using Xunit;

/// <summary>The save database made from the shipped schema, loaded into DataManager and saved back.</summary>
public class DataTests
{
	[Fact]
	public void ShippedSchemaLoadsAndASavedValueReadsBackAfterARestart()
	{
		string dir;
		using (GameRun first = new GameRun())
		{
			first.Frames(300);
			Assert.Equal(1500, (int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins));
			Assert.Equal(34, Count(DatabaseManager.Instance.DataPath, "characters"));
			Assert.Equal(GameConst.kItemMaxNum, Count(DatabaseManager.Instance.DataPath, "items"));
			DataManager.Instance.Save(DataManager.DataID.Coins, 4321);
			DataManager.Instance.Save(DataManager.DataID.PlayerName, "Tester");
			// Keep stops Dispose from deleting the folder, so the second run starts on this save.
			dir = first.Keep();
		}
		using (GameRun second = new GameRun(dir))
		{
			second.Frames(300);
			Assert.Equal(4321, (int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins));
			Assert.Equal("Tester", (string)DataManager.Instance.Get(DataManager.DataID.PlayerName));
		}
	}

	private static long Count(string path, string table)
	{
		SqliteConnection connection = new SqliteConnection("URI=file:" + path);
		connection.Open();
		SqliteCommand command = new SqliteCommand("SELECT COUNT(*) FROM " + table, connection);
		SqliteDataReader reader = command.ExecuteReader();
		reader.Read();
		long count = reader.GetInt64(0);
		reader.Close();
		connection.Close();
		return count;
	}
}
