using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The start: Main run by the engine stand-in's frame loop, from an empty save folder and again.</summary>
public class StartTests
{
	[Fact]
	public void FirstStartReachesTheCafeAndItsTutorial()
	{
		using (GameRun run = new GameRun())
		{
			run.Frames(300);
			Assert.NotNull(GameScene.Instance);
			Assert.True(File.Exists(DatabaseManager.Instance.DataPath));
			Assert.Contains("GenericScene", run.Screen());
			run.Do("tap ok button", "frames 60");
			Assert.IsType<TutorialScene>(SceneManager.Instance.CurrentScene);
		}
	}

	[Fact]
	public void SecondStartReadsBackTheFirstOnesSave()
	{
		using (GameRun run = GameRun.PastTutorial())
		{
			Assert.Equal(1500, (int)(PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins));
			Assert.Contains("coin/text \"1500\"", run.Screen());
		}
	}

	[Fact]
	public void LeavingAndComingBackRebuildsTheCafeFromTheSave()
	{
		using (GameRun run = GameRun.PastTutorial())
		{
			GameScene before = GameScene.Instance;
			run.Do("pause", "resume");
			run.UntilCafe();
			Assert.NotSame(before, GameScene.Instance);
			Assert.Contains("coin/text \"1500\"", run.Screen());
		}
	}
}
