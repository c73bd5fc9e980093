using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The seasonal minigames and trackers: the pie game, the candy-cane catch and the Christmas tracker.</summary>
public class SeasonTests
{
	private const string ALL_OFF = "IsValentinesAvailable=false\nIsWhiteDayAvailable=false\nIsTanabataEvent=false\nIsPajamaPartyAvailable=false\nIsHalloweenAvailable=false\nIsMiniGameAvailable=false\n"
		+ "DaysLeftChristmas=0\nDaysLeftWinterChristmas=0\nDaysLeftSportsFest=0\nDaysTilHalloween=0\n";
	private const string BEFORE_HALLOWEEN = ALL_OFF + "DaysTilHalloween=3\nDaysLeftHalloween=10\n";

	/// <summary>A second start, past the tutorial, on a save folder holding these event settings.</summary>
	private static GameRun _Cafe(string settings)
	{
		string dir;
		using (GameRun first = new GameRun())
		{
			first.Frames(300);
			DataManager.Instance.Save(DataManager.DataID.HasDoneTutorial, true);
			dir = first.Keep();
		}
		File.WriteAllText(Path.Combine(dir, GameParam.SETTINGS_FILE_NAME), settings);
		GameRun run = new GameRun(dir);
		run.UntilCafe();
		return run;
	}

	private static T _Field<T>(object obj, string name)
	{
		return (T)obj.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(obj);
	}

	private static int _Coins() { return (int)(PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins); }

	/// <summary>Drags an object to the middle of four markers (world positions) by the host's drag.</summary>
	private static void _DragInto(GameRun run, string name, Transform left, Transform right, Transform top, Transform bot)
	{
		Vector2 to = PRIRORA.UI.UICamera.Instance.camera.WorldToScreenPoint(new Vector3((left.position.x + right.position.x) / 2f, (top.position.y + bot.position.y) / 2f, 0f));
		Vector2 at = Program.ScreenPoint(name);
		run.Do(string.Format(System.Globalization.CultureInfo.InvariantCulture, "drag {0} {1} {2}", name, to.x - at.x, to.y - at.y));
	}

	/// <summary>The pie game: ten chops, the filling dropped on the table serves a pie; at the timer the pies are banked and the next ladder prize is paid.</summary>
	[Fact]
	public void PieGameServesPiesIntoTheStoreAndPaysTheLadderPrizeAtItsThreshold()
	{
		using (GameRun run = _Cafe(BEFORE_HALLOWEEN))
		{
			// The café marks a senpai seen on a visit; the pie game's customers are seen senpai.
			DataManager.Instance.SetToSeen(18);
			HalloweenData.SetCurrentPumpkinPies(49);
			run.Do("tap menu button", "frames 30", "tap specialButton1", "frames 60", "tap signs/game", "frames 60");
			Scene game = SceneManager.Instance.CurrentScene;
			Assert.IsType<PreHalloweenMinigameScene>(game);
			// The shipped prefab keeps the prize panel hidden until the prize is claimed; the blank placeholder shows it.
			_Field<Transform>(game, "m_prizeScreenRoot").gameObject.SetActive(false);
			Assert.Contains("ok button/text/text \"EXTRA202\"", run.Screen());
			run.Do("tap instructionsRoot/instructionsTitle", "wait 5");
			for (int i = 0; i < 10; i++) run.Do("tap choppingBoard", "frames 10");

			// Dropped off the table, the filling serves nothing.
			run.Do("drag choppingBoard/normalGoop -300 0", "frames 10");
			Assert.Contains("meter/icon/text \"0\"", run.Screen());
			_DragInto(run, "choppingBoard/normalGoop", _Field<Transform>(game, "m_borderLeft"), _Field<Transform>(game, "m_borderRight"),
				_Field<Transform>(game, "m_borderTop"), _Field<Transform>(game, "m_borderBot"));
			Assert.Contains("meter/icon/text \"1\"", run.Screen());

			int coins = _Coins();
			run.Do("wait 35");
			Assert.Equal(50, HalloweenData.GetCurrentPumpkinPies());
			string screen = run.Screen();
			Assert.Contains("results/score \"1\"", screen);
			Assert.Contains("highscore \"Highscore: 1\"", screen);
			Assert.Contains("pieRatio \"50/50\"", screen);
			Assert.Contains("ok button/text/text \"EXTRA202\"", screen);
			Assert.Equal(coins, _Coins());

			run.Do("tap results/ok button", "frames 30");
			Assert.Equal(coins + 1000, _Coins());
			Assert.Contains("prize/ribbon/upperText", run.Screen());
			run.Do("tap results/ok button", "frames 60");
			Assert.IsType<GameScene>(SceneManager.Instance.CurrentScene);
			Assert.DoesNotContain("[Exception]", run.Log);
		}
	}
}
