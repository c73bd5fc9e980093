using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>White Day, the star festival, the sports festival and the pajama party, reached from the running café.</summary>
public class FestivalTests
{
	private const string ALL_OFF = GameRun.ALL_EVENTS_OFF;

	private static int _Gems() { return (int)(PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems); }

	/// <summary>The boyfriend's gift adds the White Day background; the 34th gift opens the CG.</summary>
	[Fact]
	public void WhiteDayBoyfriendGiftAddsTheBackgroundAndTheThirtyFourthOpensTheCG()
	{
		using (GameRun run = GameRun.PastTutorial(ALL_OFF + "IsWhiteDayAvailable=true\n"))
		{
			DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.BF_INDEX, 0);
			for (int i = 1; i < 34; i++) WhiteDayData.SetReceivedGift(i);
			DataManager.Instance.IncreaseGems(250);
			run.Do("tap menu button", "frames 30", "tap specialButton2", "frames 60");
			Assert.Contains("countText \"33/34\"", run.Screen());
			run.Do("tap LOWER_RIGHT/ok button", "frames 30", "tap innerFrame/0", "frames 30", "tap popup/buyButton", "wait 5");
			Assert.Equal(50, _Gems());
			Assert.Contains("specialText/noteText \"EXTRA371 Character 0\"", run.Screen());

			// Gift, then the boyfriend's second gift (the background slides in), then use it or not.
			run.Do("tap Transition Root/text", "wait 3", "tap Transition Root/text", "wait 3");
			Assert.Contains("specialText/noteText \"EXTRA372 Character 0\"", run.Screen());
			run.Do("tap Transition Root/text", "wait 7", "tap Transition Root/text", "wait 2");
			Assert.True(WhiteDayData.IsWhiteDayBGUnlocked());
			Assert.True(WhiteDayData.IsWhiteDayCGUnlocked());
			run.Do("tap useBG/ok button", "wait 3");
			Assert.Equal(28, DataManager.Instance.GetEquippedTheme());
			Assert.IsType<PanningCGScene>(SceneManager.Instance.CurrentScene);
		}
	}

	/// <summary>Taps the shown head of the senpai that throws first of those that can be hit now, then runs 10 frames, for the given seconds of the round.</summary>
	private static void _HitHeads(GameRun run, Scene fight, float seconds)
	{
		float[] timers = GameRun.Field<float[]>(fight, "m_senpaiTimers");
		var spots = GameRun.Field<System.Collections.Generic.List<Transform>>(fight, "m_senpaiSpots");
		int[] assigned = GameRun.Field<int[]>(fight, "m_assignedSenpai");
		var states = GameRun.Field<PillowFightScene.SenpaiState[]>(fight, "m_senpaiStates");
		for (int frame = 0; frame < seconds * 30; frame += 10)
		{
			int first = -1;
			for (int i = 0; i < 9; i++)
			{
				if (timers[i] > 0f && (first < 0 || timers[i] < timers[first])) first = i;
			}
			int hits = GameRun.Field<int>(fight, "m_score");
			if (first >= 0) run.Do("tap " + spots[first].name + "/" + spots[first].GetChild(2).name + "/torso/head");
			run.Do("frames 10");
			// The hit spot, hidden, is ready again: its next senpai warns before throwing.
			if (GameRun.Field<int>(fight, "m_score") > hits) Assert.Equal(PillowFightScene.SenpaiState.Ready, states[first]);
			// A senpai shows at one spot at a time.
			var onScreen = new System.Collections.Generic.List<int>();
			for (int k = 0; k < 9; k++) if (spots[k].childCount > 2) onScreen.Add(assigned[k]);
			Assert.Equal(onScreen.Count, new System.Collections.Generic.HashSet<int>(onScreen).Count);
		}
	}

	/// <summary>
	/// The pajama party's second café button opens the pillow fight: hits become pillows and the high score,
	/// and 100 pillows open the pillow machine; fewer leave it locked.
	/// </summary>
	[Fact]
	public void PillowFightScoresHitsIntoPillowsAndOpensTheMachineAtHundred()
	{
		using (GameRun run = GameRun.PastTutorial(ALL_OFF + "IsPajamaPartyAvailable=true\n"))
		{
			PajamaPillowData.SetCurrentPillowCurrency(95);
			run.Do("tap menu button", "frames 30", "tap specialButton2", "frames 60");
			Scene fight = (Scene)SceneManager.Instance.CurrentScene;
			Assert.IsType<PillowFightScene>(fight);
			Assert.Contains("pillows/count_text \"95\"", run.Screen());

			// A round with no hits: nothing earned, the machine stays locked.
			run.Do("tap instructions text", "wait 35");
			Assert.Contains("LOWER_RIGHT/notEnough/text", run.Screen());
			Assert.DoesNotContain("LOWER_RIGHT/open", run.Screen());
			Assert.Equal(95, PajamaPillowData.GetCurrentPillowCurrency());

			// A throw that lands first (the player's hit window is missed) doesn't end the hits.
			run.Do("tap LOWER_LEFT/replay", "wait 8");
			_HitHeads(run, fight, 30);
			int score = int.Parse(GameRun.Field<TMPro.TextMeshPro>(fight, "m_hitCount").text);
			Assert.True(score > 10, "hits: " + score);
			Assert.Equal(95 + score, PajamaPillowData.GetCurrentPillowCurrency());
			Assert.Equal(score, PajamaPillowData.GetHighScorePillowFight());
			Assert.Contains("resultsRoot/bg/pillow/text \"" + score + "\"", run.Screen());
			run.Do("tap LOWER_RIGHT/open", "wait 3");
			Assert.IsType<PajamaGachaScene>(SceneManager.Instance.CurrentScene);
			Assert.DoesNotContain("[Exception]", run.Log);
		}
	}

	/// <summary>Drags an object from where it is to a point of the camera's viewport.</summary>
	private static void _DragToViewport(GameRun run, string name, float x, float y)
	{
		Vector2 at = Program.ScreenPoint(name);
		Vector3 to = Camera.main.WorldToScreenPoint(Camera.main.ViewportToWorldPoint(new Vector3(x, y, 0f)));
		run.Do(string.Format(System.Globalization.CultureInfo.InvariantCulture, "drag {0} {1} {2}", name, to.x - at.x, to.y - at.y));
	}

	/// <summary>
	/// The pillow machine's last eye mask completes the set (33): the next screen gives the grand prize (item 133)
	/// once; with every mask owned a draw pays 20 gems.
	/// </summary>
	[Fact]
	public void PillowMachineGivesTheGrandPrizeAtThirtyThreeThenGems()
	{
		using (GameRun run = GameRun.PastTutorial(ALL_OFF + "IsPajamaPartyAvailable=true\n"))
		{
			for (int i = 1; i < 33; i++) PajamaPillowData.UnlockEyemask(i);
			PajamaPillowData.SetCurrentPillowCurrency(200);
			run.Do("tap menu button", "frames 30", "tap specialButton1", "frames 60", "tap unlockButton", "frames 60");
			Assert.IsType<PajamaGachaScene>(SceneManager.Instance.CurrentScene);
			Assert.False(PajamaPillowData.IsPajamaPartyPrizeUnlocked());

			run.Do("tap buyButton", "wait 3");
			Assert.Equal(33, PajamaPillowData.EyemaskUnlockedCount());
			Assert.True(PajamaPillowData.IsEyemaskUnlocked(0));
			run.Do("tap hiddenLabels/nextButton", "wait 3");
			Assert.True(PajamaPillowData.IsPajamaPartyPrizeUnlocked());
			Assert.Contains("\"EXTRA204 Item 133\\nEXTRA205\"", run.Screen());

			// Next: the grand prize is not shown again; a draw now pays gems.
			run.Do("tap hiddenLabels/nextButton", "wait 3");
			Assert.DoesNotContain("EXTRA204", run.Screen());
			int gems = _Gems();
			run.Do("tap buyButton", "wait 3");
			Assert.Equal(0, PajamaPillowData.GetCurrentPillowCurrency());
			Assert.Equal(gems + 20, _Gems());
			Assert.DoesNotContain("[Exception]", run.Log);
		}
	}

	private static string _SportsState() { return typeof(SportsDayScene).GetField("m_state", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null).ToString(); }

	/// <summary>Builds the pyramid: six drags from the start spots, bottom row, middle row, then the top.</summary>
	private static void _BuildPyramid(GameRun run)
	{
		run.Do("tap insRoot/title", "frames 10");
		float[] xs = { 0.32f, 0.5f, 0.68f, 0.42f, 0.62f, 0.5f };
		for (int i = 0; i < 6; i++) _DragToViewport(run, "PyramidGame/MIDDLE_CENTER/start/" + i, xs[i], 0.7f);
		Assert.Equal("PYRAMID_END", _SportsState());
	}

	/// <summary>
	/// The finished pyramid gives its prize (item 83) the first time only, then the photo popup, whose save
	/// writes a PNG into the device folder (in the save folder here); a second pyramid goes straight to the photo.
	/// </summary>
	[Fact]
	public void SportsFestivalPyramidGivesItsPrizeOnceThenThePhoto()
	{
		using (GameRun run = GameRun.PastTutorial(ALL_OFF + "DaysLeftSportsFest=7\n"))
		{
			for (int i = 0; i < 10; i++) DataManager.Instance.SetSpecialOutfitState(i, 1, 3);
			run.Do("tap menu button", "frames 30", "tap specialButton1", "frames 60");
			for (int i = 1; i <= 6; i++) run.Do("tap selection/base/" + i, "frames 10");
			run.Do("tap selection/confirm", "frames 30", "tap selection/play", "wait 3");
			_BuildPyramid(run);
			run.Do("wait 3");
			Assert.Contains("prizeRoot/prizeName \"Item 83\"", run.Screen());
			Assert.True(GameManager.Instance.GetCafe.ItemList[83].IsUnlocked);
			Assert.True(DataManager.Instance.HasDoneMiniGame(0));

			// One tap leaves the prize for a single photo popup.
			run.Do("tap prizeRoot/tapToContinue", "wait 4");
			Assert.StartsWith("scenes: GameScene > SportsDayScene > PicturePopupScene\n", run.Screen());
			run.Do("tap LOWER_LEFT/save button", "frames 10");
			Assert.Single(Directory.GetFiles(Path.Combine(run.SaveDir, "sdcard/screen shot"), "*.png", SearchOption.AllDirectories));
			Assert.DoesNotContain("LOWER_LEFT/save button", run.Screen());

			// Back to the games with the same six; the pyramid again gives no prize.
			run.Do("tap UPPER_LEFT/back button", "wait 2", "tap selection/play", "wait 3");
			_BuildPyramid(run);
			run.Do("wait 3");
			Assert.StartsWith("scenes: GameScene > SportsDayScene > PicturePopupScene\n", run.Screen());
			Assert.DoesNotContain("prizeRoot/prizeName", run.Screen());
			Assert.DoesNotContain("[Exception]", run.Log);
		}
	}

	/// <summary>The relay (20 flags) pays item 84 and the tug of war (30 flags) item 85, each into its photo.</summary>
	[Fact]
	public void SportsFestivalRelayAndTugOfWarPayTheirOwnPrizes()
	{
		using (GameRun run = GameRun.PastTutorial(ALL_OFF + "DaysLeftSportsFest=7\n"))
		{
			for (int i = 0; i < 30; i++) DataManager.Instance.SetSpecialOutfitState(i, 1, 3);
			run.Do("tap menu button", "frames 30", "tap specialButton1", "frames 60");
			for (int i = 1; i <= 6; i++) run.Do("tap selection/base/" + i, "frames 10");
			run.Do("tap selection/confirm", "frames 30", "tap selection/base2/right", "wait 2", "tap selection/play", "wait 3", "tap insRoot/title", "wait 3");
			Assert.Equal("RUNNING", _SportsState());
			for (int n = 0; n < 100 && _SportsState() == "RUNNING"; n++) run.Do("tap RunningGame/MIDDLE_CENTER/buttons/left", "frames 8", "tap RunningGame/MIDDLE_CENTER/buttons/right", "frames 8");
			run.Do("wait 4");
			Assert.Contains("prizeRoot/prizeName \"Item 84\"", run.Screen());
			Assert.True(GameManager.Instance.GetCafe.ItemList[84].IsUnlocked);
			run.Do("tap prizeRoot/tapToContinue", "wait 4", "tap UPPER_LEFT/back button", "wait 2");

			run.Do("tap selection/base2/right", "wait 2", "tap selection/play", "wait 3", "tap insRoot/title", "wait 3");
			Assert.Equal("TUGOFWAR", _SportsState());
			for (int n = 0; n < 100 && _SportsState() == "TUGOFWAR"; n++) run.Do("drag TugOfWarGame/MIDDLE_CENTER/ropeToPull -600 0", "frames 4");
			run.Do("wait 4");
			Assert.Contains("prizeRoot/prizeName \"Item 85\"", run.Screen());
			Assert.True(GameManager.Instance.GetCafe.ItemList[85].IsUnlocked);
			Assert.False(GameManager.Instance.GetCafe.ItemList[83].IsUnlocked);
			Assert.DoesNotContain("[Exception]", run.Log);
		}
	}
}
