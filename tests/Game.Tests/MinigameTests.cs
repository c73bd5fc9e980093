using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The chocolate minigame and the serving game's Stage skin, played through their steps.</summary>
public class MinigameTests
{
	/// <summary>Every event switch off but the minigames.</summary>
	private const string MINIGAME_ONLY = GameRun.ALL_EVENTS_OFF + "IsMiniGameAvailable=true\n";

	/// <summary>One chocolate made as ValentinesHUD opens the game for a character: the intro tap, a wrong pick, the
	/// ordered chocolate and milk, then stirring until the bowl is done.</summary>
	private static ValentinesChocolate _MakeChocolate(GameRun run, int charIndex)
	{
		SceneManager.Instance.SetCurrentSceneChild<ValentinesChocolate>(charIndex);
		run.Do("frames 5");
		ValentinesChocolate game = Assert.IsType<ValentinesChocolate>(SceneManager.Instance.CurrentScene);
		// The finish button waits at scale 0 until decorating starts: no touch reaches it at the intro.
		Assert.Throws<System.Exception>(() => run.Do("tap LOWER_RIGHT/finishButton"));
		run.Do("tap intro/counter", "wait 3");

		string[] chocos = { "milk", "white", "dark" };
		int choco = (int)GameRun.Field<ValentinesChocolate.ChocolateType>(game, "m_chocOrder");
		run.Do("tap buttonsChoco/" + chocos[(choco + 1) % 3], "wait 2");
		Assert.Equal(0, GameRun.Field<int>(game, "m_currentStep"));
		run.Do("tap buttonsChoco/" + chocos[choco], "wait 4");
		Assert.Equal(1, GameRun.Field<int>(game, "m_currentStep"));
		string[] milks = { "moomoo", "cream", "light" };
		run.Do("tap buttonsMilk/" + milks[(int)GameRun.Field<ValentinesChocolate.MilkType>(game, "m_milkOrder") - 3], "wait 5");
		Assert.Equal(2, GameRun.Field<int>(game, "m_currentStep"));

		// Stirring: the finger goes round the stir pivot, 100 above the bowl's origin.
		for (int i = 0; i < 8 && GameRun.Field<int>(game, "m_currentStep") < 7; i++) run.Do("circle coreGame/bowl_outer 120 3");
		Assert.Equal(7, GameRun.Field<int>(game, "m_currentStep"));
		run.Do("wait 4");
		return game;
	}

	[Fact]
	public void ValentineChocolateIsPickedStirredAndTheThirdIsDecoratedGivenAndPhotographed()
	{
		using (GameRun run = GameRun.PastTutorial(""))
		{
			// The first chocolate for a character goes into the box and the game leaves.
			_MakeChocolate(run, 18);
			Assert.Equal(1, ValentinesData.SenpaiChocolateLevel(18));
			run.Do("wait 4");
			Assert.IsNotType<ValentinesChocolate>(SceneManager.Instance.CurrentScene);

			// The third fills the box: decorate, give, and the photo is kept.
			ValentinesData.SaveSenpaiChocolateLevel(18, 2);
			ValentinesChocolate game = _MakeChocolate(run, 18);
			Assert.Equal(3, ValentinesData.SenpaiChocolateLevel(18));
			Assert.Equal(ValentinesChocolate.Stage.Design, GameRun.Field<ValentinesChocolate.Stage>(game, "m_currentStage"));
			run.Do("wait 2");
			Vector2 from = Program.ScreenPoint("designBoard/0"), to = Camera.main.WorldToScreenPoint(GameRun.Field<Transform[]>(game, "m_chocoSlots")[1].position);
			run.Do(string.Format(System.Globalization.CultureInfo.InvariantCulture, "drag designBoard/0 {0} {1}", to.x - from.x, to.y - from.y));
			Assert.Single(GameRun.Field<List<Transform>>(game, "m_stickersPlaced"));
			run.Do("tap LOWER_RIGHT/finishButton", "wait 5", "tap LOWER_LEFT/giveBoard", "wait 4");
			Assert.Contains("specialText/noteText \"Valentines Text 18\"", run.Screen());
			run.Do("tap specialText/popup/name", "wait 3");
			Assert.Equal(ValentinesChocolate.Stage.Snapshot, GameRun.Field<ValentinesChocolate.Stage>(game, "m_currentStage"));
			run.Do("tap small photo/ok button", "wait 3");
			Assert.IsNotType<ValentinesChocolate>(SceneManager.Instance.CurrentScene);
			Assert.True(DataManager.Instance.IsSlotIndexTaken(18, 0));
			Assert.DoesNotContain("[Exception]", run.Log);
		}
	}

	/// <summary>Serves the left customer the drink it asks for (Coffee/red 0, Matcha/blue 1, Strawberry/yellow 2 -> r, l, m).</summary>
	private static void _ServeLeft(GameRun run, FrappeMinigameScene game)
	{
		string drink = new[] { "drink_r", "drink_l", "drink_m" }[GameRun.Field<int>(game, "m_senpaiRequest_l")];
		Vector2 at = Program.ScreenPoint(drink);
		run.Do(string.Format(System.Globalization.CultureInfo.InvariantCulture, "drag {0} {1} {2}", drink, 200 - at.x, 430 - at.y));
	}

	[Fact]
	public void StageGameFromTheMenuScoresIntoTicketsAndKeepsTheHigherScore()
	{
		using (GameRun run = GameRun.PastTutorial(MINIGAME_ONLY))
		{
			run.Do("tap menu button", "frames 30", "tap specialButton1", "frames 60", "tap stagePoster/playButton", "frames 60");
			FrappeMinigameScene game = Assert.IsType<FrappeMinigameScene>(SceneManager.Instance.CurrentScene);
			Assert.Equal(FrappeMinigameScene.GameSkin.Stage, GameRun.Field<FrappeMinigameScene.GameSkin>(game, "m_gameSkin"));
			Assert.Contains("Stage Minigame Root(Clone)", run.Screen());
			run.Do("tap Timer/count_text", "frames 5");
			_ServeLeft(run, game);
			Assert.Equal("1", GameRun.Field<TMPro.TextMeshPro>(game, "m_hitCount").text);
			run.Do("wait 40");
			Assert.Equal(1, DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.TICKET_COUNT));
			Assert.Equal(1, DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.MINI_HIGHSCORE_ONE));
			Assert.Contains("highScoreText \"SCHOOLFEST9: 1\"", run.Screen());

			// Replay with no serve: no tickets, and the high score stays the better round's.
			run.Do("tap ticketRoot/base/reset", "frames 30", "tap Timer/count_text", "wait 40");
			Assert.Contains("score \"0\"", run.Screen());
			Assert.Equal(1, DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.TICKET_COUNT));
			Assert.Equal(1, DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.MINI_HIGHSCORE_ONE));
			Assert.Contains("highScoreText \"SCHOOLFEST9: 1\"", run.Screen());
			Assert.DoesNotContain("[Exception]", run.Log);
		}
	}
}
