/*
 * Drives a running game through GameRun and checks its event screens and minigames. Each test
 * starts a run past the tutorial with a settings text that keeps every event off except one
 * switch. It then issues tap, drag, back and frame commands by object path. It checks the current
 * scene in SceneManager, values in the DatabaseManager and DataManager singletons, and the text of
 * run.Screen() and run.Log. Frame and wait commands sit between actions and assertions so that
 * scene pushes, popups and animations finish before anything is read.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The minigames and the seasonal events, reached from the running café.</summary>
public class EventTests
{
	/// <summary>
	/// Settings text with every event off; tests append "Name=value\n" lines to it to switch on the
	/// one event they exercise.
	/// </summary>
	private const string ALL_OFF = GameRun.ALL_EVENTS_OFF;
	/// <summary>
	/// Base settings for the three minigame tests: all events off plus the minigame switch.
	/// </summary>
	private const string MINIGAME_ONLY = ALL_OFF + "IsMiniGameAvailable=true\n";

	/// <summary>
	/// Shorthand that reads the stored integer for an id from the DatabaseManager singleton, so
	/// ticket, prize-index and high-score checks stay short.
	/// </summary>
	private static int _Int(DatabaseManager.IntBoolID id) { return DatabaseManager.Instance.GetIntegerValue(id); }

	/// <summary>Drags an object from where it is to a screen point.</summary>
	private static void _DragTo(GameRun run, string name, float x, float y)
	{
		// The drag command takes an offset, not a destination, so the object's current screen
		// point is subtracted. For example, an object at (120, 400) dragged to (200, 430) sends
		// "drag name 80 30".
		Vector2 at = Program.ScreenPoint(name);
		// InvariantCulture writes the float offsets with a '.' decimal separator whatever the
		// machine culture is, so the command text splits and parses the same everywhere.
		run.Do(string.Format(System.Globalization.CultureInfo.InvariantCulture, "drag {0} {1} {2}", name, x - at.x, y - at.y));
	}

	[Fact]
	public void ServingGameFromTheCafeMenuScoresIntoTicketsAndHighScore()
	{
		// Only the minigame switch is on, so the café menu's first special button opens
		// MiniGameMenu rather than an event screen.
		using (GameRun run = GameRun.PastTutorial(MINIGAME_ONLY))
		{
			// Each tap is followed by frames so the menu and the pushed scene are in place before
			// the next tap looks up its target by path.
			run.Do("tap menu button", "frames 30", "tap specialButton1", "frames 60");
			Assert.IsType<MiniGameMenu>(SceneManager.Instance.CurrentScene);
			run.Do("tap frappePoster/playButton", "frames 60", "tap Timer/count_text", "frames 5");
			FrappeMinigameScene game = Assert.IsType<FrappeMinigameScene>(SceneManager.Instance.CurrentScene);

			// The left customer's wish (Coffee 0, Matcha 1, Strawberry 2) decides the drink: r, l, m.
			int wish = GameRun.Field<int>(game, "m_senpaiRequest_l");
			// The wish indexes the array: 0 picks drink_r, 1 drink_l, 2 drink_m. Any value outside
			// 0–2 throws IndexOutOfRangeException and fails the test.
			_DragTo(run, new[] { "drink_r", "drink_l", "drink_m" }[wish], 200, 430);
			// One correct serve shows a hit count of 1 right after the drag.
			Assert.Equal("1", GameRun.Field<TMPro.TextMeshPro>(game, "m_hitCount").text);

			// The long wait lets the round end and its result be saved. The single hit then counts
			// as one ticket and a first-game high score of 1, and both show on screen.
			run.Do("wait 40");
			Assert.Equal(1, _Int(DatabaseManager.IntBoolID.TICKET_COUNT));
			Assert.Equal(1, _Int(DatabaseManager.IntBoolID.MINI_HIGHSCORE_ONE));
			Assert.Contains("totalTicketsText \"1\"", run.Screen());
			Assert.Contains("highScoreText \"SCHOOLFEST9: 1\"", run.Screen());
		}
	}

	[Fact]
	public void PrizeScreenExchangesTicketsForItsPrizesInOrder()
	{
		using (GameRun run = GameRun.PastTutorial(MINIGAME_ONLY))
		{
			// Tickets are written straight to the database before the prize screen opens, so the
			// screen and the exchange see 50.
			DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.TICKET_COUNT, 50);
			run.Do("tap menu button", "frames 30", "tap specialButton1", "frames 60", "tap prizesButton", "frames 60");
			Assert.IsType<PrizeScene>(SceneManager.Instance.CurrentScene);
			Assert.Contains("0/unlockButton/text \"100\"", run.Screen());

			// The second prize waits for the first one; the arrow after that tap turns one page back.
			run.Do("tap frame/right", "frames 30", "tap 1/unlockButton", "frames 30", "tap frame/left", "frames 30");
			Assert.Contains("Prize Locked", run.Log);

			// 50 tickets do not buy the first prize (100).
			run.Do("tap 0/unlockButton", "frames 30");
			Assert.Contains("popup/title \"EXTRA128\"", run.Screen());
			run.Do("tap ok button", "frames 30");
			// The refused purchase leaves both the ticket count and the prize index untouched.
			Assert.Equal(50, _Int(DatabaseManager.IntBoolID.TICKET_COUNT));
			Assert.Equal(0, _Int(DatabaseManager.IntBoolID.MINI_PRIZE_INDEX));

			// Coins are stored as a SecureInt; the value from Get is cast to SecureInt and then to
			// int to compare plain numbers.
			int coins = (int)(PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins);
			DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.TICKET_COUNT, 150);
			run.Do("tap 0/unlockButton", "frames 30");
			// With 150 tickets the first prize costs 100, leaving 50. The prize index advances
			// from 0 to 1, and the prize pays 1500 coins.
			Assert.Equal(50, _Int(DatabaseManager.IntBoolID.TICKET_COUNT));
			Assert.Equal(1, _Int(DatabaseManager.IntBoolID.MINI_PRIZE_INDEX));
			Assert.Equal(coins + 1500, (int)(PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins));
			Assert.Contains("ticket/text \"50\"", run.Screen());
		}
	}

	/// <summary>The target game has no opener in the code; it is pushed over the café as the menus push their games.</summary>
	[Fact]
	public void TargetGameScoresHitsIntoTicketsAndShowsTheFirstPrizeOnANewSave()
	{
		using (GameRun run = GameRun.PastTutorial(MINIGAME_ONLY))
		{
			// The target scene is pushed directly over the café, with no menu in between.
			SceneManager.Instance.SetCurrentSceneChild<TargetMinigameScene>();
			run.Do("frames 30");
			TargetMinigameScene game = Assert.IsType<TargetMinigameScene>(SceneManager.Instance.CurrentScene);
			run.Do("tap Hits/count_text", "frames 5");
			Transform target = GameRun.Field<Transform>(game, "m_target");

			// A shot far from the centre misses and costs 2.5 s; one near it hits.
			for (int i = 0; i < 600 && target.localPosition.magnitude < 150; i++) run.Frames(1);
			float before = GameRun.Field<float>(game, "m_timer");
			run.Do("tap buttons/ok");
			// The check allows 2.4 s rather than exactly 2.5 s so the frame time that passes
			// during the tap does not make it flaky.
			Assert.True(GameRun.Field<float>(game, "m_timer") < before - 2.4f);
			// Up to 900 steps are taken while seeking two hits. A shot is fired only when the
			// target is within 30 units of the centre and m_senpaiAnimation is not set; otherwise
			// a single frame passes.
			for (int i = 0; i < 900 && GameRun.Field<int>(game, "m_hits") < 2; i++)
			{
				if (target.localPosition.magnitude < 30 && !GameRun.Field<bool>(game, "m_senpaiAnimation")) run.Do("tap buttons/ok");
				else run.Frames(1);
			}
			int hits = GameRun.Field<int>(game, "m_hits");
			// The exact hit count depends on the target's motion, so only at least one hit is
			// required. That count is then reused as the expected saved value.
			Assert.True(hits >= 1);

			run.Do("wait 40");
			// Each hit becomes one ticket, and the same count becomes the second game's high
			// score.
			Assert.Equal(hits, _Int(DatabaseManager.IntBoolID.TICKET_COUNT));
			Assert.Equal(hits, _Int(DatabaseManager.IntBoolID.MINI_HIGHSCORE_TWO));
			// On a fresh save the prize shown is the first one, costing 100 tickets.
			Assert.Contains("Hits/tickets \"100\"", run.Screen());
			Assert.DoesNotContain("[Exception]", run.Log);
		}
	}

	/// <summary>
	/// The café menu's special button opens the menu or tracker of the event that is on, and the café's
	/// flag button the event's overlay (flag giving for the sports festival).
	/// </summary>
	[Fact]
	public void EventScreensOpenFromTheCafeByTheSwitchThatIsOn()
	{
		using (GameRun run = GameRun.PastTutorial(ALL_OFF + "IsHalloweenAvailable=true\n"))
		{
			// The settings file lives in the run's save directory and is rewritten once per case.
			string settings = Path.Combine(run.SaveDir, GameParam.SETTINGS_FILE_NAME);
			(string, System.Type, System.Type)[] cases = {
				("IsHalloweenAvailable=true", typeof(HalloweenTracker), typeof(HalloweenHUD)),
				("DaysTilHalloween=3", typeof(PreHalloweenMenu), null),
				("DaysLeftChristmas=7", typeof(PreChristmasMenu), null),
				("DaysLeftWinterChristmas=7", typeof(WinterChristmasTracker), typeof(WinterChristmasHUD)),
				("IsWhiteDayAvailable=true", typeof(WhiteDayTracker), typeof(WhiteDayHUD)),
				("DaysLeftSportsFest=7", typeof(SportsDayBlockScene), typeof(FlagGivingHUD)),
			};
			foreach (var (on, menu, hud) in cases)
			{
				// Only the case's switch is written on top of all-off, and LoadSettings rereads
				// the file so the switch applies inside the same run.
				File.WriteAllText(settings, ALL_OFF + on + "\n");
				GameParam.LoadSettings();
				if (menu != null)
				{
					run.Do("tap menu button", "frames 30", "tap specialButton1", "frames 60");
					Assert.Equal(menu, SceneManager.Instance.CurrentScene.GetType());
					// Leaving the scene before the next check keeps the flag-button step and the
					// next case starting from the café.
					SceneManager.Instance.ExitCurrentScene();
					run.Do("frames 30");
				}
				if (hud != null)
				{
					GameScene.Instance._OnCafeFlagButtonPress();
					run.Do("frames 30");
					Assert.Equal(hud, SceneManager.Instance.CurrentScene.GetType());
					SceneManager.Instance.ExitCurrentScene();
					run.Do("frames 30");
				}
				// After each case the café must be the current scene again, otherwise the next
				// case would tap inside a leftover screen.
				Assert.Same(GameScene.Instance, SceneManager.Instance.CurrentScene);
			}
			Assert.DoesNotContain("[Exception]", run.Log);
		}
	}

	private static int _Gems() { return (int)(PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems); }

	/// <summary>An exchange popup confirmed: 200 gems buy 500 of the event currency, fewer gems get the notice.</summary>
	private static void _Exchange(GameRun run, string button, int gems)
	{
		// The current gem count is removed and then the given amount added, so gems equal exactly
		// the argument before the popup is confirmed.
		DataManager.Instance.DecreaseGems(_Gems());
		DataManager.Instance.IncreaseGems(gems);
		// The generic popup's ok button confirms the exchange; with fewer than 200 gems the same
		// path only shows the notice.
		run.Do("tap " + button, "frames 30", "tap Generic Root(Clone)/MIDDLE_CENTER/ok button", "frames 30");
	}

	[Fact]
	public void PieMenuExchangesGemsForPiesBeforeHalloween()
	{
		using (GameRun run = GameRun.PastTutorial(ALL_OFF + "DaysTilHalloween=3\nDaysLeftHalloween=10\n"))
		{
			run.Do("tap menu button", "frames 30", "tap specialButton1", "frames 60");
			Assert.IsType<PreHalloweenMenu>(SceneManager.Instance.CurrentScene);
			// The pie menu shows a cost of 50 on this save.
			Assert.Contains("cost \"50\"", run.Screen());

			// 150 gems fall short of 200: the notice opens, no pies are added and the gems stay at
			// 150.
			_Exchange(run, "signs/convert", 150);
			Assert.Contains("popup/title \"EXTRA77\"", run.Screen());
			Assert.Equal(0, HalloweenData.GetCurrentPumpkinPies());
			Assert.Equal(150, _Gems());
			run.Do("tap Generic Root(Clone)/MIDDLE_CENTER/ok button", "frames 30");

			// 500 pies climb the prize ladder past 50 (1000 coins) and 200 (150 gems), not 600.
			int coins = (int)(PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins);
			// 250 gems buy 500 pies and leave 50. The prizes at 50 and 200 pies pay 1000 coins and
			// 150 gems, so gems end at 50 + 150 = 200. The prize at 600 is not reached.
			_Exchange(run, "signs/convert", 250);
			Assert.Equal(500, HalloweenData.GetCurrentPumpkinPies());
			Assert.Equal(50 + 150, _Gems());
			Assert.Equal(coins + 1000, (int)(PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins));
			Assert.Contains("unlocked: 1", run.Log);
			Assert.DoesNotContain("unlocked: 2", run.Log);
			Assert.IsType<PreHalloweenMenu>(SceneManager.Instance.CurrentScene);
			// Once the prize popups close, the counters show what the prizes paid.
			run.Do("tap prize/ok button", "frames 60", "tap prize/ok button", "wait 2");
			Assert.Contains("LOWER_LEFT/gem/text \"200\"", run.Screen());
			Assert.Contains("LOWER_LEFT/coin/text \"" + (coins + 1000) + "\"", run.Screen());
		}
	}

	[Fact]
	public void SantaHatMachineTakesHundredCanesASpinForANewHat()
	{
		using (GameRun run = GameRun.PastTutorial(ALL_OFF + "DaysLeftChristmas=7\n"))
		{
			run.Do("tap menu button", "frames 30", "tap specialButton1", "frames 60", "tap base/gacha", "frames 60");
			Assert.IsType<PreChristmasGachaScene>(SceneManager.Instance.CurrentScene);

			// 50 canes are below the 100 a spin costs, so the knob only opens a popup and the
			// canes stay at 50.
			ChristmasData.SetCurrentCandyCanes(50);
			run.Do("tap knob", "frames 30");
			Assert.Contains("popup/title \"EXTRA288\"", run.Screen());
			Assert.Equal(50, ChristmasData.GetCurrentCandyCanes());
			run.Do("tap Generic Root(Clone)/MIDDLE_CENTER/ok button", "frames 30");

			ChristmasData.SetCurrentCandyCanes(250);
			// With 250 canes one spin takes 100, leaving 150, and unlocks the first of 32 hats.
			run.Do("tap knob", "wait 10");
			Assert.Equal(150, ChristmasData.GetCurrentCandyCanes());
			Assert.Equal(1, ChristmasData.SantaHatUnlockedCount());
			Assert.Contains("countText \"1/32\"", run.Screen());
			Assert.Contains("candy/text \"150\"", run.Screen());

			run.Do("tap nextButton", "frames 60");
			// After the next screen, exchanging exactly 200 gems adds 500 canes to the remaining
			// 150, giving 650, and leaves 0 gems.
			_Exchange(run, "convertButton", 200);
			Assert.Equal(650, ChristmasData.GetCurrentCandyCanes());
			Assert.Equal(0, _Gems());
			Assert.DoesNotContain("[Exception]", run.Log);
		}
	}

	/// <summary>HalloweenHUD opens this scene for a seated senpai; none sit in a test café, so it is pushed the same way.</summary>
	[Fact]
	public void TrickOrTreatOpensThePumpkinForThreeHundredFiftyGems()
	{
		using (GameRun run = GameRun.PastTutorial(ALL_OFF + "IsHalloweenAvailable=true\n"))
		{
			// The argument 18 is the character index shown in the top text that follows.
			SceneManager.Instance.SetCurrentSceneChild<HalloweenScene>(18);
			run.Do("frames 60", "tap treatBtn", "wait 5");
			Assert.Contains("second/topText \"EXTRA237 Character 18\"", run.Screen());

			// No gems: the offer closes back to the meter with nothing taken.
			run.Do("tap second/unlock button", "frames 30", "tap third/unlock button", "frames 30");
			Assert.DoesNotContain("third/unlock button", run.Screen());
			Assert.Contains("second/topText", run.Screen());
			Assert.Equal(0, _Gems());

			// Back, pressed twice while the paid pumpkin opens, neither leaves nor drops the prize.
			DataManager.Instance.IncreaseGems(400);
			// 400 gems minus the 350 paid leaves 50. The two back presses during the opening
			// neither leave the scene nor lose the treat, which counts as 1 of 16.
			run.Do("tap second/unlock button", "frames 30", "tap third/unlock button", "frames 5", "back", "frames 5", "back", "wait 8");
			Assert.Equal(50, _Gems());
			Assert.Contains("treat/countText \"1/16\"", run.Screen());
			Assert.Contains("trick/countText \"0/16\"", run.Screen());
			Assert.DoesNotContain("[Exception]", run.Log);
		}
	}

	[Fact]
	public void PillowMachineTakesHundredPillowsADrawForAnEyeMask()
	{
		using (GameRun run = GameRun.PastTutorial(ALL_OFF + "IsPajamaPartyAvailable=true\n"))
		{
			run.Do("tap menu button", "frames 30", "tap specialButton1", "frames 60");
			Assert.IsType<PajamaTracker>(SceneManager.Instance.CurrentScene);
			run.Do("tap unlockButton", "frames 60");
			Assert.IsType<PajamaGachaScene>(SceneManager.Instance.CurrentScene);

			// 50 pillows are below the 100 a draw costs: a popup opens and the currency is
			// unchanged.
			PajamaPillowData.SetCurrentPillowCurrency(50);
			run.Do("tap buyButton", "frames 30");
			Assert.Contains("popup/title \"EXTRA336\"", run.Screen());
			Assert.Equal(50, PajamaPillowData.GetCurrentPillowCurrency());
			run.Do("tap Generic Root(Clone)/MIDDLE_CENTER/ok button", "frames 30");

			// The draw is paid at once; back is refused until its result is shown.
			PajamaPillowData.SetCurrentPillowCurrency(250);
			// Back is sent two frames after buying. The scene stays, the 100 is already taken (250
			// to 150), and one eye mask is unlocked.
			run.Do("tap buyButton", "frames 2", "back", "wait 10");
			Assert.IsType<PajamaGachaScene>(SceneManager.Instance.CurrentScene);
			Assert.Equal(150, PajamaPillowData.GetCurrentPillowCurrency());
			Assert.Equal(1, PajamaPillowData.EyemaskUnlockedCount());
			Assert.DoesNotContain("[Exception]", run.Log);
		}
	}

	[Fact]
	public void ValentineTrackerSellsAFullBoxForTwoHundredGems()
	{
		using (GameRun run = GameRun.PastTutorial(ALL_OFF + "IsValentinesAvailable=true\n"))
		{
			run.Do("tap menu button", "frames 30", "tap specialButton1", "frames 60");
			Assert.IsType<ValentinesTracker>(SceneManager.Instance.CurrentScene);
			// 150 gems are below the 200 a full box costs, so the buy shows a notice and changes
			// neither gems nor the chocolate level.
			DataManager.Instance.IncreaseGems(150);
			run.Do("tap LOWER_RIGHT/ok button", "frames 30", "tap innerFrame/0", "frames 30", "tap popup/buyButton", "frames 30");
			Assert.Contains("popup/body \"EXTRA362\"", run.Screen());
			Assert.Equal(150, _Gems());
			Assert.Equal(0, ValentinesData.SenpaiChocolateLevel(0));

			// The first box is character 0's: 200 gems fill it (level 3) and open the chocolate gift.
			DataManager.Instance.IncreaseGems(100);
			// 150 + 100 = 250 gems; the purchase takes 200, leaving 50, and sets character 0's box
			// to level 3.
			run.Do("tap UPPER_LEFT/back button", "frames 30", "tap innerFrame/0", "frames 30", "tap popup/buyButton", "wait 5");
			Assert.Equal(50, _Gems());
			Assert.Equal(3, ValentinesData.SenpaiChocolateLevel(0));
			Assert.IsType<ValentinesChocolate>(SceneManager.Instance.CurrentScene);
			// Its note shows once the box is decorated and handed over.
			run.Do("tap LOWER_RIGHT/finishButton", "wait 5", "tap LOWER_LEFT/giveBoard", "wait 4");
			Assert.Contains("noteText \"Valentines Text 0\"", run.Screen());
		}
	}

	/// <summary>Hangs one wish: the screens are opened for a character as InteractionHUD and SenpaiScene open them.</summary>
	private static void _HangWish(GameRun run, int charIndex)
	{
		// The TanabataScene is pushed for the given character index; the three bool arguments are
		// passed as the test's other screens pass them.
		SceneManager.Instance.SetCurrentSceneChild<TanabataScene>(false, false, charIndex, false);
		run.Do("frames 5");
		// The current scene is cast to Scene so its private tree transform can be read through
		// GameRun.Field.
		Scene wish = (Scene)SceneManager.Instance.CurrentScene;
		run.Do("wait 3", "tap buttons/view", "wait 10", "tap buttons/next", "frames 30");
		// The tree's world position is turned into a screen point because _DragTo works in screen
		// coordinates.
		Vector3 tree = Camera.main.WorldToScreenPoint(GameRun.Field<Transform>(wish, "m_tree").position);
		_DragTo(run, "wish_spot", tree.x, tree.y);
		run.Do("wait 5");
	}

	[Fact]
	public void WishesHungOnTheTreeUnlockOutfitsAndTheCGAtTwentyEight()
	{
		using (GameRun run = GameRun.PastTutorial(ALL_OFF + "IsTanabataEvent=true\nDaysLeftTanabata=7\n"))
		{
			// The first wish, for character 18, makes the count 1 of 28 and unlocks that
			// character's outfit.
			_HangWish(run, 18);
			Assert.Contains("count_text \"1/28\"", run.Screen());
			Assert.Contains("Unlock \"You unlocked Character 18's\\nStar Festival outfit!\"", run.Screen());
			run.Do("tap buttons/ok", "frames 30");
			Assert.True(DataManager.Instance.GetSpecialOutfitState(18, 0) > 0);
			run.Do("tap menu button", "frames 30", "tap tanabataButton", "frames 60");
			Assert.Contains("wishCountText \"1/28\"", run.Screen());
			// The list's fifth page holds the last two characters, 32 and 33.
			run.Do("tap listViewButton", "frames 10");
			// Four forward taps move from page one to page five, which holds only two heads, so a
			// third slot must be absent.
			for (int i = 0; i < 4; i++) run.Do("tap listBoard/forwardArrow", "frames 10");
			string list = run.Screen();
			Assert.Contains("buttonsToMap/0/senpaiHead [break_head]", list);
			Assert.Contains("buttonsToMap/1/senpaiHead", list);
			Assert.DoesNotContain("buttonsToMap/2/senpaiHead", list);
			SceneManager.Instance.ExitCurrentScene();
			run.Do("frames 30");

			// 26 more wishes are saved; the 28th hung opens the festival CG instead of leaving.
			for (int i = 0; i < 28; i++) if (i != 18 && i != 19) DataManager.Instance.SetSpecialOutfitState(i, 1, 0);
			_HangWish(run, 19);
			run.Do("tap buttons/ok", "frames 30");
			Assert.IsType<PanningCGScene>(SceneManager.Instance.CurrentScene);
		}
	}

	[Fact]
	public void WhiteDayTrackerGivesTheGiftForTwoHundredGems()
	{
		using (GameRun run = GameRun.PastTutorial(ALL_OFF + "IsWhiteDayAvailable=true\n"))
		{
			// With White Day on, this tracker is opened by the second special button, not the
			// first.
			run.Do("tap menu button", "frames 30", "tap specialButton2", "frames 60");
			Assert.IsType<WhiteDayTracker>(SceneManager.Instance.CurrentScene);
			DataManager.Instance.IncreaseGems(150);
			run.Do("tap LOWER_RIGHT/ok button", "frames 30", "tap innerFrame/0", "frames 30", "tap popup/buyButton", "frames 30");
			Assert.Contains("popup/body \"EXTRA362\"", run.Screen());
			Assert.Equal(150, _Gems());

			// 150 + 100 = 250 gems; the gift takes 200, leaving 50, and opens the sequence for
			// character 0.
			DataManager.Instance.IncreaseGems(100);
			run.Do("tap UPPER_LEFT/back button", "frames 30", "tap innerFrame/0", "frames 30", "tap popup/buyButton", "wait 5");
			Assert.Equal(50, _Gems());
			Assert.IsType<WhiteDaySequence>(SceneManager.Instance.CurrentScene);
			Assert.Contains("nameText \"Character 0\"", run.Screen());

			// Two taps through the gift; the tracker then counts it.
			run.Do("tap Transition Root/text", "wait 3", "tap Transition Root/text", "wait 3");
			Assert.IsType<WhiteDayTracker>(SceneManager.Instance.CurrentScene);
			Assert.True(WhiteDayData.IsGiftReceived(0));
			Assert.Contains("countText \"1/34\"", run.Screen());
		}
	}

	[Fact]
	public void WinterChristmasQuickUnlockTakesTwoHundredFiftyGems()
	{
		using (GameRun run = GameRun.PastTutorial(ALL_OFF + "DaysLeftWinterChristmas=7\n"))
		{
			// 100 gems: the quick unlock popup offers no buy button, only back.
			DataManager.Instance.IncreaseGems(100);
			GameScene.Instance._OnCafeFlagButtonPress();
			run.Do("frames 30", "tap specialButton", "frames 30");
			Assert.Contains("popup/textTMP \"EXTRA304\"", run.Screen());
			Assert.DoesNotContain("buyButton", run.Screen());
			SceneManager.Instance.ExitCurrentScene();
			run.Do("frames 30");

			// 100 + 200 = 300 gems; the quick unlock takes 250, leaving 50, and opens
			// WinterChristmasScene.
			DataManager.Instance.IncreaseGems(200);
			GameScene.Instance._OnCafeFlagButtonPress();
			run.Do("frames 30", "tap specialButton", "frames 30", "tap buyButton", "wait 3");
			Assert.Equal(50, _Gems());
			Assert.IsType<WinterChristmasScene>(SceneManager.Instance.CurrentScene);
			// Opening the gift unlocks the first of 32 sweaters.
			run.Do("tap giftToOpen/bottomText", "wait 5");
			Assert.Equal(1, WinterChristmasData.UglySweaterUnlockedCount());
			Assert.Contains("countText \"1/32\"", run.Screen());
		}
	}

	/// <summary>
	/// Opens the festival from the café menu, taps selection slots 1 to 6, confirms and plays;
	/// callers must have the festival switch on and enough flags.
	/// </summary>
	private static void _PickSixAndPlay(GameRun run)
	{
		run.Do("tap menu button", "frames 30", "tap specialButton1", "frames 60");
		for (int i = 1; i <= 6; i++) run.Do("tap selection/base/" + i, "frames 10");
		run.Do("tap selection/confirm", "frames 30", "tap selection/play", "wait 3");
	}

	/// <summary>Below the 10 flags of its first game, the festival's lock screen shows instead; with 10 the pyramid opens after six picks.</summary>
	[Fact]
	public void SportsFestivalIsLockedBelowTenFlagsThenItsGameOpensAfterPickingSix()
	{
		using (GameRun run = GameRun.PastTutorial(ALL_OFF + "DaysLeftSportsFest=7\n"))
		{
			// Characters 1 to 9 are marked, so the lock screen counts 9 of 30 and blocks the game.
			for (int i = 1; i < 10; i++) DataManager.Instance.SetSpecialOutfitState(i, 1, 3);
			run.Do("tap menu button", "frames 30", "tap specialButton1", "frames 60");
			Assert.IsType<SportsDayBlockScene>(SceneManager.Instance.CurrentScene);
			Assert.Contains("flagCountBoard/flagCountText \"9/30\"", run.Screen());
			// Play on the lock screen returns straight to the café.
			run.Do("tap MIDDLE_CENTER/play", "frames 30");
			Assert.Same(GameScene.Instance, SceneManager.Instance.CurrentScene);

			// Marking character 0 brings the count to ten, so the six-pick flow now reaches the
			// pyramid game instead of the lock screen.
			DataManager.Instance.SetSpecialOutfitState(0, 1, 3);
			_PickSixAndPlay(run);
			Assert.Contains("insRoot/title \"EXTRA159\"", run.Screen());
			Assert.Contains("PyramidGame/MIDDLE_CENTER/start/5", run.Screen());
			Assert.DoesNotContain("[Exception]", run.Log);
		}
	}
}
