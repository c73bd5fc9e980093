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

	[Fact]
	public void LeavingTheAppSavesTheTimeItLeft()
	{
		using (GameRun run = GameRun.PastTutorial())
		{
			// A session begun ten minutes ago.
			DatabaseManager.Instance.SetStringValue(DatabaseManager.StringID.DATE_TIME, System.DateTime.Now.AddMinutes(-10).ToString());
			run.Do("pause");
			Assert.True(DataManager.Instance.GetTimeDifference().TotalMinutes < 1);
			// Back on the daily screen, which reloads nothing on a resume: the next trip saves again.
			run.Do("resume", "frames 5");
			run.UntilCafe();
			run.Do("tap daily button", "frames 60", "pause", "resume", "frames 5");
			DatabaseManager.Instance.SetStringValue(DatabaseManager.StringID.DATE_TIME, System.DateTime.Now.AddMinutes(-10).ToString());
			run.Do("pause");
			Assert.True(DataManager.Instance.GetTimeDifference().TotalMinutes < 1);
		}
	}

	[Fact]
	public void FirstPlayerPlaysTheTutorialToItsSuspendAndTheNextStartFinishesIt()
	{
		string dir;
		using (GameRun first = new GameRun())
		{
			first.Frames(300);
			// The welcome, the tutorial's first page, then the shop: the decor tab, two pages on to
			// the tea set, and its purchase.
			Steps(first, "ok button", "ok button", "menu button", "shop button", "ok button",
				"right arrow", "right arrow", "photo root/8", "photo root/8", "buy button", "ok button", "back button");
			Assert.Equal(GameParam.TutorialState.WAIT_GO_TO_INVENTORY, GameParam.CurrentTutorialState);
			// The inventory: the tea set into an area, then the free coffee into a stand.
			Steps(first, "menu button", "inventory button", "ok button", "decor tab", "photo root/0", "photo root/0",
				"ok button", "small1/collider pos", "ok button", "ok button", "coffee tab", "photo root/2", "photo root/2", "coffee1");
			first.Frames(120);
			Assert.Equal(GameParam.TutorialState.SUSPEND_GAME_TEXT, GameParam.CurrentTutorialState);
			dir = first.Keep();
		}
		using (GameRun second = new GameRun(dir))
		{
			second.Frames(300);
			Assert.Equal(GameParam.TutorialState.FINAL, GameParam.CurrentTutorialState);
			Steps(second, "ok button", "ok button");
			Assert.Equal(GameParam.TutorialState.DONE, GameParam.CurrentTutorialState);
			Assert.True((bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial));
			Assert.Equal(1400, (int)(PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins));
		}
	}

	/// <summary>Taps each object in turn, waiting for it to show when it is not on screen yet.</summary>
	private static void Steps(GameRun run, params string[] objects)
	{
		foreach (string name in objects)
		{
			for (int tries = 0; ; tries++)
			{
				try { run.Do("tap " + name, "frames 30"); break; }
				catch (System.Exception) { if (tries == 4) throw; run.Frames(60); }
			}
		}
	}
}
