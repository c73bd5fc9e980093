using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The seasonal minigames and trackers: the pie game, the candy-cane catch and the Christmas tracker.</summary>
public class SeasonTests
{
	private const string ALL_OFF = GameRun.ALL_EVENTS_OFF;
	private const string BEFORE_HALLOWEEN = ALL_OFF + "DaysTilHalloween=3\nDaysLeftHalloween=10\n";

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
		using (GameRun run = GameRun.PastTutorial(BEFORE_HALLOWEEN))
		{
			// The café marks a senpai seen on a visit; the pie game's customers are seen senpai.
			DataManager.Instance.SetToSeen(18);
			HalloweenData.SetCurrentPumpkinPies(49);
			run.Do("tap menu button", "frames 30", "tap specialButton1", "frames 60", "tap signs/game", "frames 60");
			Scene game = SceneManager.Instance.CurrentScene;
			Assert.IsType<PreHalloweenMinigameScene>(game);
			Assert.Contains("ok button/text/text \"EXTRA202\"", run.Screen());
			run.Do("tap instructionsRoot/instructionsTitle", "wait 5");
			for (int i = 0; i < 10; i++) run.Do("tap choppingBoard", "frames 10");

			// Dropped off the table, the filling serves nothing.
			run.Do("drag choppingBoard/normalGoop -300 0", "frames 10");
			Assert.Contains("meter/icon/text \"0\"", run.Screen());
			_DragInto(run, "choppingBoard/normalGoop", GameRun.Field<Transform>(game, "m_borderLeft"), GameRun.Field<Transform>(game, "m_borderRight"),
				GameRun.Field<Transform>(game, "m_borderTop"), GameRun.Field<Transform>(game, "m_borderBot"));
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

	private const string HALLOWEEN = ALL_OFF + "IsHalloweenAvailable=true\n";

	/// <summary>A trick pumpkin opened for 350 gems, pushed for a character as HalloweenHUD does; returns the screen after it opens.</summary>
	private static string _OpenTrickForGems(GameRun run, int charIndex)
	{
		DataManager.Instance.IncreaseGems(350);
		SceneManager.Instance.SetCurrentSceneChild<HalloweenScene>(charIndex);
		run.Do("frames 60", "tap trickBtn", "wait 5", "tap second/unlock button", "frames 30", "tap third/unlock button", "wait 8");
		return run.Screen();
	}

	/// <summary>The trick CG (big CG 3) opens with the sixteenth trick costume, not before.</summary>
	[Fact]
	public void TrickCgUnlocksWithTheSixteenthTrickCostume()
	{
		using (GameRun run = GameRun.PastTutorial(HALLOWEEN))
		{
			int[] trick = { 23, 24, 17, 30, 9, 16, 15, 31, 26, 13, 21, 10, 25, 7 };
			foreach (int c in trick) HalloweenData.UnlockCostume(c, true);
			Assert.Contains("trick/countText \"15/16\"", _OpenTrickForGems(run, 18));
			Assert.False(DataManager.Instance.HasUnlockedBigCG(3));
			run.Do("back", "frames 30");
			Assert.Contains("trick/countText \"16/16\"", _OpenTrickForGems(run, 19));
			Assert.True(DataManager.Instance.HasUnlockedBigCG(3));
			Assert.DoesNotContain("[Exception]", run.Log);
		}
	}

	private const string BEFORE_CHRISTMAS = ALL_OFF + "DaysLeftChristmas=7\n";

	/// <summary>The candy-cane catch opened from the menu, a senpai seen first: the catch's senpai is a seen one.</summary>
	private static ChristmasPrepScene _OpenCandyCaneCatch(GameRun run)
	{
		DataManager.Instance.SetToSeen(18);
		run.Do("tap menu button", "frames 30", "tap specialButton1", "frames 60", "tap base/board/paper", "frames 60");
		return Assert.IsType<ChristmasPrepScene>(SceneManager.Instance.CurrentScene);
	}

	/// <summary>The candy-cane catch: canes caught, then four missed in one frame; the round's score is banked once.</summary>
	[Fact]
	public void CandyCaneCatchBanksTheRoundsCanesOnce()
	{
		using (GameRun run = GameRun.PastTutorial(BEFORE_CHRISTMAS))
		{
			ChristmasData.SetCurrentCandyCanes(40);
			Scene game = _OpenCandyCaneCatch(run);
			Transform[] items = GameRun.Field<Transform[]>(game, "m_itemsList");
			bool[] good = GameRun.Field<bool[]>(game, "m_isGoodList");
			float x = GameRun.Field<Transform>(game, "m_stocking").localPosition.x;
			// Two canes in the catch band over the stocking.
			for (int i = 0; i < 2; i++) items[i].localPosition = new Vector3(x, -350f, 0f);
			good[0] = good[1] = true;
			run.Do("frames 1");
			// The round may have caught a few of its own first: the score shown is what the round banks.
			int score = int.Parse(System.Text.RegularExpressions.Regex.Match(run.Screen(), "Hits/count_text \"(\\d+)\"").Groups[1].Value);
			Assert.True(score >= 2);
			Assert.Equal("Game", GameRun.Field<object>(game, "m_state").ToString());
			// Four canes pass the miss band in the same frame: three lives go and the round ends once.
			for (int i = 2; i < 6; i++)
			{
				items[i].localPosition = new Vector3(x + 400f, -700f, 0f);
				good[i] = true;
			}
			run.Do("frames 1", "wait 3");
			Assert.Equal(40 + score, ChristmasData.GetCurrentCandyCanes());
			Assert.Equal(score, ChristmasData.GetHighScoreCandyCanes());
			string screen = run.Screen();
			Assert.Contains("Canes/count_text \"" + (40 + score) + "\"", screen);
			// Under 100 canes the prize stays locked.
			Assert.Contains("LOWER_RIGHT/notEnough", screen);
			Assert.DoesNotContain("LOWER_RIGHT/open", screen);
			Assert.DoesNotContain("[Exception]", run.Log);
		}
	}

	/// <summary>
	/// A first round of the candy-cane catch, played by dragging the stocking under the lowest falling cane: the canes
	/// fall one by one from the top and are caught; from five on the stocking stays, the misses end the round and it banks them.
	/// </summary>
	[Fact]
	public void CandyCaneRoundBanksTheCanesCaughtUnderTheStocking()
	{
		using (GameRun run = GameRun.PastTutorial(BEFORE_CHRISTMAS))
		{
			// The round's draws fixed, as the café fixes them from the time away (Cafe.cs:629).
			Random.seed = 1;
			Scene game = _OpenCandyCaneCatch(run);
			Transform[] items = GameRun.Field<Transform[]>(game, "m_itemsList");
			bool[] good = GameRun.Field<bool[]>(game, "m_isGoodList");
			Transform stocking = GameRun.Field<Transform>(game, "m_stocking");
			for (int n = 0; n < 100 && GameRun.Field<float>(game, "m_score") < 5; n++)
			{
				int next = -1;
				for (int i = 0; i < 12; i++)
				{
					if (good[i] && items[i].localPosition.y > -325f && (next < 0 || items[i].localPosition.y < items[next].localPosition.y)) next = i;
				}
				if (next >= 0)
				{
					// The catch band spans 110 left to 80 right of the stocking (ChristmasPrepScene.cs:507-509).
					Vector3 under = stocking.parent.TransformPoint(new Vector3(items[next].localPosition.x + 15f, stocking.localPosition.y, 0f));
					run.Do(string.Format(System.Globalization.CultureInfo.InvariantCulture, "drag MIDDLE_CENTER/stocking {0} 0",
						Camera.main.WorldToScreenPoint(under).x - Camera.main.WorldToScreenPoint(stocking.position).x));
				}
				run.Do("frames 5");
			}
			run.Do("wait 30");
			Assert.Equal("Result", GameRun.Field<object>(game, "m_state").ToString());
			int score = ChristmasData.GetCurrentCandyCanes();
			Assert.True(score >= 5, "banked " + score);
			Assert.Contains("CanesSub/count_text \"" + score + "\"", run.Screen());
			Assert.DoesNotContain("[Exception]", run.Log);
		}
	}

	/// <summary>The Santa-hat tracker: the count and meter of the hats owned, a page of 16 faces each, unseen owners darkened.</summary>
	[Fact]
	public void ChristmasTrackerCountsTheHatsAndPagesThroughThemSixteenAtATime()
	{
		using (GameRun run = GameRun.PastTutorial(BEFORE_CHRISTMAS))
		{
			DataManager.Instance.SetToSeen(3);
			ChristmasData.UnlockSantaHat(3);
			ChristmasData.UnlockSantaHat(5);
			ChristmasData.UnlockSantaHat(20);
			run.Do("tap menu button", "frames 30", "tap specialButton1", "frames 60", "tap base/collection", "frames 60");
			Scene tracker = SceneManager.Instance.CurrentScene;
			Assert.IsType<PreChristmasTracker>(tracker);
			Assert.Contains("tracker/countText \"3/32\"", run.Screen());
			Assert.Equal(1f - 3f / 32f, GameRun.Field<Transform>(tracker, "m_brownMeter").localScale.x);
			var faces = GameRun.Field<System.Collections.Generic.List<SVGImporter.SVGRenderer>>(tracker, "m_portraits");
			Color dark = new Color(0.19215687f, 0.19215687f, 0.19215687f, 1f);
			Assert.Equal(Color.white, faces[3].color);
			Assert.Equal(dark, faces[5].color);
			Assert.Equal(Color.white, faces[4].color);
			// Either arrow flips to the other page: hat 20 is slot 4 there.
			run.Do("tap frameRight", "frames 10");
			Transform[] pegs = GameRun.Field<Transform[]>(tracker, "m_pagePegs");
			Assert.False(pegs[0].gameObject.activeSelf);
			Assert.True(pegs[1].gameObject.activeSelf);
			Assert.Equal(dark, faces[4].color);
			run.Do("tap frameLeft", "frames 10");
			Assert.True(pegs[0].gameObject.activeSelf);
			run.Do("tap UPPER_LEFT/back button", "frames 60");
			Assert.IsType<PreChristmasMenu>(SceneManager.Instance.CurrentScene);
			Assert.DoesNotContain("[Exception]", run.Log);
		}
	}

	/// <summary>
	/// A café left 40 minutes ago with these event settings: items 18-22 (the favourites of characters 18-22) stand in
	/// areas 0-4 and the first stand holds coffee, so characters 18-22 are seated when it comes up.
	/// </summary>
	private static GameRun _Seated(string settings)
	{
		string dir;
		using (GameRun first = GameRun.PastTutorial())
		{
			dir = first.Keep();
		}
		using (var db = new Microsoft.Data.Sqlite.SqliteConnection("Data Source=" + Path.Combine(dir, "NMS.db")))
		{
			db.Open();
			var cmd = db.CreateCommand();
			cmd.CommandText = "UPDATE areas SET I_id=A_id+18 WHERE A_id<5; UPDATE floating SET val=500 WHERE F_id=0; UPDATE strings SET val=$a WHERE S_id=6";
			cmd.Parameters.AddWithValue("$a", System.DateTime.Now.AddMinutes(-40).ToString(System.Globalization.CultureInfo.InvariantCulture));
			cmd.ExecuteNonQuery();
		}
		Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
		File.WriteAllText(Path.Combine(dir, GameParam.SETTINGS_FILE_NAME), settings);
		GameRun run = new GameRun(dir);
		run.UntilCafe();
		return run;
	}

	/// <summary>A `prop` picture on the first two seated characters, as their art has; the event HUDs hide it while open.</summary>
	private static SVGImporter.SVGRenderer[] _GiveProps()
	{
		GameObject[] seated = GameRun.Field<GameObject[]>(GameScene.Instance, "m_senpaiObjects");
		return new[] { seated[0].transform.FindChild("prop").gameObject.AddComponent<SVGImporter.SVGRenderer>(),
			seated[1].transform.FindChild("prop").gameObject.AddComponent<SVGImporter.SVGRenderer>() };
	}

	/// <summary>After the HUD closes: both characters' props show again and its buttons no longer sit on the characters.</summary>
	private static void _AssertHudLeftTheCharacters(GameRun run, SVGImporter.SVGRenderer[] props)
	{
		Assert.True(props[0].enabled, "first character's prop hidden");
		Assert.True(props[1].enabled, "second character's prop hidden");
		string screen = run.Screen();
		Assert.DoesNotContain("Character_Sensei(Clone)/0", screen);
		Assert.DoesNotContain("Character_Childhood(Clone)/1", screen);
	}

	/// <summary>Sports festival: the café's flag button opens flag giving; a seated character's button gives a flag, once.</summary>
	[Fact]
	public void FlagButtonGivesASeatedCharacterTheirSportsFestivalFlagOnce()
	{
		using (GameRun run = _Seated(ALL_OFF + "DaysLeftSportsFest=7\n"))
		{
			Assert.Equal(18, GameManager.Instance.GetCafe.CurrentAreaArray[0].CharacterIndexInArea);
			SVGImporter.SVGRenderer[] props = _GiveProps();
			run.Do("tap flagButton", "frames 60");
			Assert.IsType<FlagGivingHUD>(SceneManager.Instance.CurrentScene);
			Assert.Contains("flagCountText \"0/30\"", run.Screen());
			run.Do("tap small1/charSpot/Character_Sensei(Clone)/0", "frames 30");
			Assert.Contains("flagCountText \"1/30\"", run.Screen());
			Assert.Equal(1, DataManager.Instance.GetSpecialOutfitState(18, SpecialOutfitType.SportsFest));
			// The button is spent: a second tap counts nothing more.
			run.Do("tap small1/charSpot/Character_Sensei(Clone)/0", "frames 30", "tap small2/charSpot/Character_Childhood(Clone)/1", "frames 30");
			Assert.Contains("flagCountText \"2/30\"", run.Screen());
			Assert.Equal(1, DataManager.Instance.GetSpecialOutfitState(19, SpecialOutfitType.SportsFest));
			run.Do("tap flag giving root(Clone)/UPPER_LEFT/back button", "frames 30");
			Assert.Same(GameScene.Instance, SceneManager.Instance.CurrentScene);
			_AssertHudLeftTheCharacters(run, props);
			Assert.DoesNotContain("[Exception]", run.Log);
		}
	}

	/// <summary>
	/// The other events' HUDs from the same flag button: a seated character's button opens that event's scene for them;
	/// where the scene's OK goes back to the HUD, the café's next character opens it again. Closed first by back, the
	/// HUD leaves the characters as it found them.
	/// </summary>
	[Theory]
	[InlineData("IsValentinesAvailable=true\n", typeof(ValentinesHUD), typeof(ValentinesChocolate), null)]
	[InlineData("IsWhiteDayAvailable=true\n", typeof(WhiteDayHUD), typeof(ValentinesChocolate), null)]
	[InlineData("IsHalloweenAvailable=true\n", typeof(HalloweenHUD), typeof(HalloweenScene), new[] { "tap treatBtn", "frames 90", "tap second/ok button" })]
	[InlineData("DaysLeftWinterChristmas=7\n", typeof(WinterChristmasHUD), typeof(WinterChristmasScene), new[] { "tap senpaiReceive/ok button" })]
	[InlineData("IsTanabataEvent=true\n", typeof(InteractionHUD), typeof(TanabataScene), null)]
	public void FlagButtonOpensTheEventHudAndASeatedCharactersScene(string on, System.Type hud, System.Type scene, string[] ok)
	{
		using (GameRun run = _Seated(ALL_OFF + on))
		{
			SVGImporter.SVGRenderer[] props = _GiveProps();
			run.Do("tap flagButton", "frames 60");
			Assert.IsType(hud, SceneManager.Instance.CurrentScene);
			run.Do("back", "frames 60");
			Assert.Same(GameScene.Instance, SceneManager.Instance.CurrentScene);
			_AssertHudLeftTheCharacters(run, props);
			run.Do("tap flagButton", "frames 60");
			Assert.IsType(hud, SceneManager.Instance.CurrentScene);
			run.Do("tap small1/charSpot/Character_Sensei(Clone)/0", "frames 90");
			Assert.IsType(scene, SceneManager.Instance.CurrentScene);
			if (ok != null)
			{
				run.Do(ok);
				run.Do("frames 60");
				Assert.IsType(hud, SceneManager.Instance.CurrentScene);
				run.Do("tap small2/charSpot/Character_Childhood(Clone)/1", "frames 90");
				Assert.IsType(scene, SceneManager.Instance.CurrentScene);
			}
			Assert.DoesNotContain("[Exception]", run.Log);
		}
	}
}
