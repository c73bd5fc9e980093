/*
 * Drives the game the way a player would, through GameRun. Each case starts either straight past
 * the tutorial or from a save whose NMS.db was changed with SQL between a first and a second
 * start. It then feeds step strings such as "tap <path>", "frames <n>", "hold", "drag" and "back",
 * and checks the current scene, the text of Screen(), the Log, and balances read through the
 * DataManager and DatabaseManager singletons. Each check comes after the frame steps that follow
 * the input it depends on. A save changed by no SQL shows 1500 coins, no gems and no coffee, and
 * the expected numbers below are counted from there.
 */
using PRIRORA.Security;
using UnityEngine;
using Xunit;

/// <summary>The café and its economy, run from the café's menu through the buttons the game wires.</summary>
public class CafeTests
{
	/// <summary>
	/// The stored value is read as a SecureInt, and returning it as int converts it to a plain
	/// number.
	/// </summary>
	private static int Coins() { return (SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins); }

	private static int Gems() { return (SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems); }

	private static void OpenShop(GameRun run)
	{
		// The shop opens from the café's menu, and the frame steps between taps let the menu and
		// the scene change finish before the scene type is checked.
		run.Do("tap menu button", "frames 30", "tap shop button", "frames 90");
		Assert.IsType<ShopScene>(SceneManager.Instance.CurrentScene);
	}

	/// <summary>Selects a shop tile, then taps it again for its confirm popup.</summary>
	private static void OpenTile(GameRun run, int tile)
	{
		run.Do("tap photo root/" + tile, "frames 10", "tap photo root/" + tile, "frames 30");
	}

	/// <summary>A second start on a save that the given SQL (values as $a, $b, ...) changed after the first start.</summary>
	private static GameRun Prepared(string sql, params object[] values)
	{
		return Prepared(false, sql, values);
	}

	/// <summary>The same, started with the internet unreachable when offline is true.</summary>
	private static GameRun Prepared(bool offline, string sql, params object[] values)
	{
		string dir;
		// The first run only makes a save that is past the tutorial. Keep gives the folder whose
		// NMS.db is edited below, and that run is disposed before the database is opened.
		using (GameRun first = GameRun.PastTutorial())
		{
			dir = first.Keep();
		}
		using (var db = new Microsoft.Data.Sqlite.SqliteConnection("Data Source=" + System.IO.Path.Combine(dir, "NMS.db")))
		{
			db.Open();
			var cmd = db.CreateCommand();
			cmd.CommandText = sql;
			for (int i = 0; i < values.Length; i++)
			{
				// Values bind in order to the parameters named by letters: values[0] is $a and
				// values[1] is $b, as the SQL texts in this class expect.
				cmd.Parameters.AddWithValue("$" + (char)('a' + i), values[i]);
			}
			// One command runs every semicolon-separated statement of the text.
			cmd.ExecuteNonQuery();
		}
		// Pooled connections can keep the file open after the using block; clearing the pools
		// releases it before the second run starts on the same folder.
		Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
		GameRun run = new GameRun(dir);
		if (offline)
		{
			// Offline is switched on before the wait for the café, so that wait already runs
			// without internet.
			run.Do("offline");
		}
		run.UntilCafe();
		return run;
	}

	/// <summary>
	/// A café left some minutes ago: items 18-22 (the favourites of characters 18-22) stand in areas
	/// 0-4, the first stand holds the given coffee volume, notifications are on.
	/// </summary>
	private static GameRun AwayFor(int minutes, int volume)
	{
		// A_id+18 puts item 18 in area 0 through item 22 in area 4. $a is the volume of stand 0,
		// and $b is now less the given minutes, written in the invariant culture.
		return Prepared("UPDATE areas SET I_id=A_id+18 WHERE A_id<5; UPDATE floating SET val=$a WHERE F_id=0; "
			+ "UPDATE integersandbooleans SET val=1 WHERE IB_id=20; UPDATE strings SET val=$b WHERE S_id=6",
			volume, System.DateTime.Now.AddMinutes(-minutes).ToString(System.Globalization.CultureInfo.InvariantCulture));
	}

	[Fact]
	public void ShopBuysAnItemAndUseNowPlacesItInAnArea()
	{
		using (GameRun run = GameRun.PastTutorial())
		{
			OpenShop(run);
			// Two left arrows from the first decor page wrap round to page 19 of 20, whose first
			// tile is item 78.
			run.Do("tap decor tab", "frames 30", "tap left arrow", "frames 30", "tap left arrow", "frames 30");
			OpenTile(run, 0);
			Assert.Contains("label \"BUY Item 78?\"", run.Screen());
			run.Do("tap buy button", "frames 60");
			Item item = GameManager.Instance.GetCafe.ItemList[78];
			Assert.True(item.IsUnlocked);
			// The starting 1500 less the price leaves 1400, so item 78 costs 100 coins.
			Assert.Equal(1400, Coins());
			// Use now goes to the café in equip mode, and the tap on seat small1's collider places
			// the item in area 0.
			run.Do("tap use now button", "frames 60", "tap small1/collider pos", "frames 60");
			Assert.Same(item, GameManager.Instance.GetCafe.CurrentAreaArray[0].ItemInArea);
			// Back in the shop, the bought tile is the one selected again.
			Assert.IsType<ShopScene>(SceneManager.Instance.CurrentScene);
			Assert.Contains("page number \"19/20\"", run.Screen());
			Assert.Contains("photo root/0/name \"Item 78\"", run.Screen());
		}
	}

	[Fact]
	public void ShopExchangesCurrenciesAndBuysCoffeeByQuantityButNotBeyondTheMoney()
	{
		using (GameRun run = GameRun.PastTutorial())
		{
			OpenShop(run);
			run.Do("tap coffee tab", "frames 30");
			// 15 gems for 500 coins with no gems: the buy button is frozen and nothing changes.
			OpenTile(run, 2);
			run.Do("tap buy button", "frames 60");
			Assert.Equal(1500, Coins());
			Assert.Equal(0, Gems());
			run.Do("tap Popup/cancel button", "frames 30");
			// 1000 coins for 20 gems, then 15 gems back for 500 coins.
			OpenTile(run, 1);
			run.Do("tap buy button", "frames 60");
			Assert.Equal(500, Coins());
			Assert.Equal(20, Gems());
			OpenTile(run, 2);
			run.Do("tap buy button", "frames 60");
			// The first deal turns 1500 coins into 500 coins and 20 gems. The second turns 15 of
			// those gems into 500 coins, giving 1000 coins and 5 gems.
			Assert.Equal(1000, Coins());
			Assert.Equal(5, Gems());
			// Three of the first coffee at 100 coins each.
			OpenTile(run, 3);
			// Two right taps raise the quantity from 1 to 3, so the button shows 3 x 100 = 300 and
			// the balance falls from 1000 to 700.
			run.Do("tap bar/right button", "frames 10", "tap bar/right button", "frames 10");
			Assert.Contains("Popup/buy button/text \"300\"", run.Screen());
			run.Do("tap buy button", "frames 60");
			Assert.Equal(700, Coins());
			Assert.Equal(3, GameManager.Instance.GetCafe.CoffeeList[1].Count);
		}
	}

	[Fact]
	public void AGemPackPurchaseAnswersUnpaidAndGrantsNothing()
	{
		using (GameRun run = GameRun.PastTutorial())
		{
			OpenShop(run);
			run.Do("tap iap button", "frames 30", "tap few gems/buy button", "frames 60");
			Assert.Contains("not paid", run.Log);
			Assert.Contains("textTMP \"BUY FAILED\"", run.Screen());
			Assert.Equal(0, Gems());
		}
	}

	[Fact]
	public void ARewardedVideoFromTheMenuPaysItsThreeHundredCoinsOnce()
	{
		using (GameRun run = GameRun.PastTutorial())
		{
			// The menu's ad button slides out on the first tap and opens the popup on the second.
			run.Do("tap menu button", "frames 30", "tap ad button", "frames 30", "tap ad button", "frames 60");
			Assert.IsType<AdPopUpScene>(SceneManager.Instance.CurrentScene);
			// Cancelling the popup must pay nothing, so the balance stays at the starting 1500.
			run.Do("tap askPart/cancel button", "frames 60");
			Assert.Equal(1500, Coins());
			run.Do("tap menu button", "frames 30", "tap ad button", "frames 30", "tap ad button", "frames 60");
			run.Do("tap watchButton", "frames 60");
			Assert.Contains("winPart/ribbon/number \"300!\"", run.Screen());
			run.Do("tap okButton", "frames 60");
			// 1500 plus the video's 300 gives 1800.
			Assert.Equal(1800, Coins());
			// The café is told of the next focus too; the video was already paid.
			GameScene.Instance.OnFocusScene();
			Assert.Equal(1800, Coins());
		}
	}

	[Fact]
	public void EquipModePutsABoughtCoffeeInAStandAndSavesIt()
	{
		using (GameRun run = GameRun.PastTutorial())
		{
			OpenShop(run);
			run.Do("tap coffee tab", "frames 30");
			OpenTile(run, 3);
			// One right tap makes the quantity two, so after one coffee goes into a stand, one is
			// left in CoffeeList[1].
			run.Do("tap bar/right button", "frames 10", "tap buy button", "frames 60");
			// The first back leaves the shop for the menu popup, and the second is the menu
			// popup's own back, which returns to the café.
			run.Do("tap UPPER_LEFT/back button", "frames 60", "tap menu popup/UPPER_LEFT/back button", "frames 30");
			run.Do("tap coffee1", "frames 60", "tap equip popup/right arrow", "frames 20");
			Assert.Contains("popup/count \"x 2\"", run.Screen());
			run.Do("tap equip button", "frames 90");
			Assert.Equal(1, GameManager.Instance.GetCafe.CoffeeSet[0].CoffeeIndex);
			Assert.Equal(1, GameManager.Instance.GetCafe.CoffeeList[1].Count);
			// The stand is checked both in the café and in what DataManager returns, so the choice
			// was stored and not only shown.
			Assert.Equal(1, DataManager.Instance.GetEquippedCoffeeIndex()[0].CoffeeIndex);
		}
	}

	[Fact]
	public void TimeAwaySeatsTheVisitorsDrainsTheCoffeeAndSchedulesTheCoffeeOutNotice()
	{
		using (GameRun run = AwayFor(40, 500))
		{
			Cafe cafe = GameManager.Instance.GetCafe;
			for (int area = 0; area < 5; area++)
			{
				// Each area seats the character whose favourite item it holds: area 2 holds item
				// 20 and seats character 20.
				Assert.Equal(18 + area, cafe.CurrentAreaArray[area].CharacterIndexInArea);
			}
			// Eight five-minute loops at 50 each leave 100, and the notice comes when that runs dry.
			Assert.Equal(100f, DataManager.Instance.GetCoffeeVolume(0));
			Assert.Contains("Notifications.sendNotification(", run.Log);
			// The 100 left, at 50 per five minutes, lasts two loops, or ten minutes, which the log
			// shows as 600 (ten minutes in seconds).
			Assert.Contains(", 600, ", run.Log);
		}
	}

	[Fact]
	public void AfterHoursAwayTheVisitorsHaveLeftAndPaidIntoTheSalesLog()
	{
		using (GameRun run = AwayFor(180, 500))
		{
			Cafe cafe = GameManager.Instance.GetCafe;
			// 500 at 50 per five minutes runs out after 50 minutes, well within the 180 away, so
			// the stand is empty.
			Assert.Equal(0f, DataManager.Instance.GetCoffeeVolume(0));
			// A dry stand schedules no notice.
			Assert.DoesNotContain("sendNotification", run.Log);
			for (int chara = 18; chara < 23; chara++)
			{
				Assert.Equal(Character.State.Left, CharacterManager.Instance.CharacterList[chara].CurrentState);
				Assert.Equal(1, DataManager.Instance.GetVisitCount(chara));
				// Each of the five must appear in exactly one sales entry with a payment above
				// zero.
				Assert.Single(cafe.SalesListArea, area => area.CharacterIndexInArea == chara && area.CoinsInArea + area.GemsInArea > 0);
			}
		}
	}

	/// <summary>Taps a seat the given number of times, far enough apart for the tap timer (0.15 s).</summary>
	private static void TapSeat(GameRun run, string seat, int times)
	{
		for (int i = 0; i < times; i++)
		{
			run.Do("tap " + seat + "/collider pos", "frames 6");
		}
	}

	[Fact]
	public void EveryTenthTapOnASeatedCharacterPaysTenCoins()
	{
		using (GameRun run = AwayFor(40, 500))
		{
			// Nine taps pay nothing. The tenth pays 10 coins, taking 1500 to 1510, and the
			// character's own coin total to 10.
			TapSeat(run, "small1", 9);
			Assert.Equal(1500, Coins());
			TapSeat(run, "small1", 1);
			Assert.Equal(1510, Coins());
			Assert.Equal(10, DatabaseManager.Instance.GetCharCoin(18));
			// A tap on another character starts the count again.
			TapSeat(run, "small1", 9);
			TapSeat(run, "small2", 1);
			TapSeat(run, "small1", 1);
			// The tap on small2 restarted the count, so the later tap on small1 is the first of a
			// new ten and not the tenth: coins stay at 1510.
			Assert.Equal(1510, Coins());
		}
	}

	[Fact]
	public void ACharacterPaysTenCoinPayoutsThenOneGemThenNothing()
	{
		using (GameRun run = AwayFor(40, 500))
		{
			// From 90, the first ten taps give the last ten-coin payout (1510). The next ten give
			// one gem instead, the third ten give nothing, and the recorded total ends at 110.
			DatabaseManager.Instance.SetCharCoin(18, 90);
			TapSeat(run, "small1", 10);
			Assert.Equal(1510, Coins());
			TapSeat(run, "small1", 10);
			Assert.Equal(1, Gems());
			TapSeat(run, "small1", 10);
			Assert.Equal(1510, Coins());
			Assert.Equal(1, Gems());
			Assert.Equal(110, DatabaseManager.Instance.GetCharCoin(18));
		}
	}

	[Fact]
	public void HoldingASeatedCharacterForTwoSecondsOpensTheirProfile()
	{
		using (GameRun run = AwayFor(40, 500))
		{
			// A 1.5 s hold is too short, so the café stays current; the 2.5 s hold passes the
			// two-second mark.
			run.Do("hold small1/collider pos 1.5");
			Assert.Same(GameScene.Instance, SceneManager.Instance.CurrentScene);
			run.Do("hold small1/collider pos 2.5", "frames 60");
			Assert.IsType<SenpaiScene>(SceneManager.Instance.CurrentScene);
			Assert.Contains("nameTMP \"Character 18\"", run.Screen());
			// The holds paid nothing, so the balance is still the starting 1500.
			Assert.Equal(1500, Coins());
		}
	}

	[Fact]
	public void SalesListTheVisitorsPaymentsAndCollectPaysThemOnce()
	{
		using (GameRun run = AwayFor(180, 500))
		{
			// The totals are read before collecting. Max turns a negative stored gem total into
			// zero, which is the amount expected to be paid.
			int coins = (SecureInt)DataManager.Instance.Get(DataManager.DataID.SalesCoins);
			int gems = Mathf.Max(0, (SecureInt)DataManager.Instance.Get(DataManager.DataID.SalesGems));
			run.Do("tap sales button", "frames 60");
			Assert.IsType<SalesScene>(SceneManager.Instance.CurrentScene);
			string screen = run.Screen();
			for (int chara = 18; chara < 23; chara++)
			{
				Assert.Contains("nameTMP \"Character " + chara + "\"", screen);
			}
			run.Do("tap collectButton", "frames 60");
			Assert.Same(GameScene.Instance, SceneManager.Instance.CurrentScene);
			Assert.Equal(1500 + coins, Coins());
			Assert.Equal(gems, Gems());
			// The log is emptied: with nothing to collect the café hides its sales button.
			Assert.Empty(GameManager.Instance.GetCafe.SalesListArea);
			Assert.DoesNotContain("sales button", run.Screen());
		}
	}

	[Fact]
	public void TheFirstSalesTotalIsTheSumOfThePayments()
	{
		using (GameRun run = AwayFor(180, 500))
		{
			run.Do("tap sales button", "frames 60");
			Assert.Contains("singleText \"250\"", run.Screen());
		}
	}

	[Fact]
	public void AShopTabThenAnArrowTurnsOnePage()
	{
		using (GameRun run = GameRun.PastTutorial())
		{
			OpenShop(run);
			run.Do("tap decor tab", "frames 30", "tap right arrow", "frames 30");
			Assert.Contains("page number \"2/20\"", run.Screen());
			// A filter goes to the first page of its own list, and the number counts that list's pages.
			run.Do("tap gem filter", "frames 30");
			Assert.Contains("page number \"2/11\"", run.Screen());
		}
	}

	[Fact]
	public void DoublingTheSalesPlaysAVideoAndPaysTwice()
	{
		using (GameRun run = AwayFor(180, 500))
		{
			int coins = (SecureInt)DataManager.Instance.Get(DataManager.DataID.SalesCoins);
			int gems = Mathf.Max(0, (SecureInt)DataManager.Instance.Get(DataManager.DataID.SalesGems));
			run.Do("tap sales button", "frames 60", "tap doubleButton", "frames 60");
			Assert.Contains("rewarded video shown", run.Log);
			Assert.Contains("comboCurrency/coinText \"" + (2 * coins) + "\"", run.Screen());
			run.Do("tap success/confirm", "frames 60");
			Assert.Equal(1500 + 2 * coins, Coins());
			Assert.Equal(2 * gems, Gems());
			// The doubled amount taken off the stored sales stops at zero.
			Assert.Equal(0, (int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.SalesCoins));
		}
	}

	[Fact]
	public void EachMenuButtonOpensItsScreenAndBackReturnsToTheCafe()
	{
		using (GameRun run = GameRun.PastTutorial())
		{
			// The arrays pair by index: buttons[i] must open screens[i], so both keep the same
			// order and length.
			string[] buttons = { "photo button", "shop button", "inventory button", "theme button", "progress button", "save button", "redeem button", "faq button", "options button", "news button" };
			System.Type[] screens = { typeof(PictureSaveScene), typeof(ShopScene), typeof(InventoryScene), typeof(ThemeScene), typeof(CollectionScene), typeof(SaveDataScene), typeof(FriendInviteScene), typeof(OptionsScene.FAQScene), typeof(OptionsScene), typeof(AnnouncementsScene) };
			for (int i = 0; i < buttons.Length; i++)
			{
				run.Do("tap menu button", "frames 30", "tap " + buttons[i], "frames 60");
				Assert.IsType(screens[i], SceneManager.Instance.CurrentScene);
				run.Do("back", "frames 60");
				Assert.Same(GameScene.Instance, SceneManager.Instance.CurrentScene);
			}
			// No step of the loop may log an exception, even when every scene check passed.
			Assert.DoesNotContain("[Exception]", run.Log);
		}
	}

	[Fact]
	public void BackOnTheCafeAsksBeforeQuitting()
	{
		using (GameRun run = GameRun.PastTutorial())
		{
			run.Do("back", "frames 30");
			Assert.IsType<GenericScene>(SceneManager.Instance.CurrentScene);
			Assert.Contains("popup/title \"EXTRA85\"", run.Screen());
			run.Do("tap cancel button", "frames 30");
			Assert.Same(GameScene.Instance, SceneManager.Instance.CurrentScene);
			// Cancel must not quit; only the ok after a second back logs the quit.
			Assert.DoesNotContain("Application.Quit", run.Log);
			run.Do("back", "frames 30", "tap ok button", "frames 30");
			Assert.Contains("Application.Quit", run.Log);
		}
	}

	/// <summary>Items 18-22 owned with 18 placed in area 0, three of coffee 1, theme 1 owned.</summary>
	private static GameRun WithInventory()
	{
		GameRun run = Prepared("UPDATE areas SET I_id=18 WHERE A_id=0; UPDATE items SET countVal=1 WHERE I_id BETWEEN 18 AND 22; "
			+ "UPDATE coffee SET countVal=3 WHERE Co_id=1; UPDATE themes SET countVal=1 WHERE T_id=1");
		run.Do("tap menu button", "frames 30", "tap inventory button", "frames 60");
		Assert.IsType<InventoryScene>(SceneManager.Instance.CurrentScene);
		return run;
	}

	[Fact]
	public void InventoryFiltersEquipsAndUnequipsItemsAfterConfirming()
	{
		using (GameRun run = WithInventory())
		{
			Cafe cafe = GameManager.Instance.GetCafe;
			run.Do("tap decor tab", "frames 30", "tap gem filter", "frames 30");
			// No gem item is owned: the first tile is the one leading to the shop.
			Assert.Contains("photo root/0/more/text", run.Screen());
			run.Do("tap coin filter", "frames 30");
			// With the coin filter, the five owned items fill tiles 0 to 4, starting with the
			// placed item 18, which carries the equipped label.
			Assert.Contains("photo root/0/owned/text \"EQUIP6\"", run.Screen());
			Assert.Contains("photo root/4/name \"Item 22\"", run.Screen());
			// The placed item asks first; cancel keeps it, unequip takes it out of its area.
			OpenTile(run, 0);
			Assert.Contains("popup/label \"UNEQUIP Item 18?\"", run.Screen());
			run.Do("tap Popup/cancel button", "frames 30");
			Assert.Same(cafe.ItemList[18], cafe.CurrentAreaArray[0].ItemInArea);
			run.Do("tap photo root/0", "frames 30", "tap unequip button", "frames 30");
			Assert.Null(cafe.CurrentAreaArray[0].ItemInArea);
			// Another item goes through equip mode into the area tapped, then back to the inventory.
			OpenTile(run, 1);
			// Tile 1 is item 19. The tap on seat small2 puts it in area 1, and the game then
			// returns to the inventory rather than staying in the café.
			run.Do("frames 30", "tap small2/collider pos", "frames 60");
			Assert.Same(cafe.ItemList[19], cafe.CurrentAreaArray[1].ItemInArea);
			Assert.IsType<InventoryScene>(SceneManager.Instance.CurrentScene);
		}
	}

	[Fact]
	public void InventoryEquipsACoffeeIntoAStandAndATheme()
	{
		using (GameRun run = WithInventory())
		{
			Cafe cafe = GameManager.Instance.GetCafe;
			run.Do("tap coffee tab", "frames 30");
			// Tile 3 of the coffee tab is coffee 1, showing the three owned.
			Assert.Contains("photo root/3/count \"x3\"", run.Screen());
			OpenTile(run, 3);
			run.Do("frames 30", "tap coffee1", "frames 60");
			Assert.Equal(1, cafe.CoffeeSet[0].CoffeeIndex);
			// Putting one coffee into the stand leaves 3 - 1 = 2.
			Assert.Equal(2, cafe.CoffeeList[1].Count);
			// The first tap on the theme tile selects it and the second confirms, which sets the
			// café theme to 1.
			run.Do("tap theme tab", "frames 30", "tap theme root/1", "frames 30", "tap theme root/1", "frames 90");
			Assert.Equal(1, cafe.CafeTheme);
			Assert.Contains("theme root/1/owned/text \"EQUIP6\"", run.Screen());
		}
	}

	private static GameRun WithGems(int gems)
	{
		// Row 6 of integersandbooleans holds the gem balance the second start reads.
		return Prepared("UPDATE integersandbooleans SET val=$a WHERE IB_id=6", gems);
	}

	[Fact]
	public void ThemeScreenUnlocksForTwoHundredGemsThenBuysAndEquipsATheme()
	{
		using (GameRun run = WithGems(500))
		{
			run.Do("tap menu button", "frames 30", "tap theme button", "frames 60");
			Assert.Contains("lock popup/buy button/text \"THEME2      200\"", run.Screen());
			run.Do("tap lock popup/buy button", "frames 90");
			Assert.True((bool)DataManager.Instance.Get(DataManager.DataID.HasUpgradedCafe));
			// 500 gems less the 200 for the unlock leaves 300, exactly the price of theme 1
			// checked below.
			Assert.Equal(300, Gems());
			run.Do("tap menu button", "frames 30", "tap theme button", "frames 60");
			run.Do("tap photo root/1", "frames 30", "tap photo root/1", "frames 30");
			Assert.Contains("Popup/buy button/text \"300\"", run.Screen());
			run.Do("tap Popup/buy button", "frames 60");
			Assert.Equal(0, Gems());
			Assert.Contains("popup/label \"SHOP3 Theme 1\"", run.Screen());
			// After the purchase, the popup's buy button equips the bought theme.
			run.Do("tap Popup/buy button", "frames 90");
			Assert.Equal(1, GameManager.Instance.GetCafe.CafeTheme);
			Assert.Contains("photo root/1/owned/text \"EQUIP6\"", run.Screen());
			// The next theme (380 gems) with none left: nothing is taken, the theme stays locked.
			run.Do("tap photo root/2", "frames 30", "tap photo root/2", "frames 30", "tap Popup/buy button", "frames 60");
			Assert.Equal(0, Gems());
			Assert.False(DataManager.Instance.IsThemeBought(2));
			Assert.Equal(1, GameManager.Instance.GetCafe.CafeTheme);
		}
	}

	[Fact]
	public void TheThemeGridStaysLockedWithoutTwoHundredGems()
	{
		using (GameRun run = WithGems(199))
		{
			run.Do("tap menu button", "frames 30", "tap theme button", "frames 60", "tap lock popup/buy button", "frames 60");
			Assert.Contains("popup/textTMP \"THEME4\"", run.Screen());
			// 199 is one short of the 200 price, so nothing is taken and the flag stays false.
			Assert.Equal(199, Gems());
			Assert.False((bool)DataManager.Instance.Get(DataManager.DataID.HasUpgradedCafe));
		}
	}

	/// <summary>
	/// Coins, gems and the coffee count summed over all kinds, joined as in 1500/0/0, so one
	/// comparison shows whether any of them changed.
	/// </summary>
	private static string Wealth()
	{
		int coffee = 0;
		foreach (Coffee c in GameManager.Instance.GetCafe.CoffeeList) coffee += c.Count;
		return Coins() + "/" + Gems() + "/" + coffee;
	}

	/// <summary>
	/// 1 once today's prize has been claimed, 0 before.
	/// </summary>
	private static int DailyReceived() { return DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.HAS_RECEIVED_DAILY); }

	[Fact]
	public void TheDailyCalendarPaysTheDaysPrizeOnceADay()
	{
		using (GameRun run = GameRun.PastTutorial())
		{
			run.Do("tap menu button", "frames 30", "tap daily button", "frames 60");
			Assert.IsType<DailyScene>(SceneManager.Instance.CurrentScene);
			run.Do("tap 0/ok button", "frames 200");
			Assert.Contains("2/itemInfo \"Coffee 1 x3\"", run.Screen());
			run.Do("tap ok button", "frames 60");
			Assert.Equal(3, GameManager.Instance.GetCafe.CoffeeList[1].Count);
			Assert.Equal(1, DailyReceived());
			// Claimed today: the button now shows the calendar of days, and pays nothing more.
			run.Do("tap menu button", "frames 30", "tap daily button", "frames 60");
			Assert.IsType<DailyMenuScene>(SceneManager.Instance.CurrentScene);
			Assert.Contains("root1/0/0/0/prizeNumber \"x3\"", run.Screen());
			Assert.Contains("root1/1/closed/dayNumber \"2\"", run.Screen());
			Assert.Equal(3, GameManager.Instance.GetCafe.CoffeeList[1].Count);
		}
	}

	[Fact]
	public void AStartAMonthAfterTheLastPlayIsANewDayForTheCalendar()
	{
		// With rows 10 and 18 set to 1 and the last play a month back, the start must still count
		// a new day and report the prize as not received.
		using (GameRun run = Prepared("UPDATE integersandbooleans SET val=1 WHERE IB_id IN (10, 18); UPDATE strings SET val=$a WHERE S_id=6",
			System.DateTime.Now.AddMonths(-1).ToString(System.Globalization.CultureInfo.InvariantCulture)))
		{
			Assert.True(GameParam.IsNewDayRewards);
			Assert.Equal(0, DailyReceived());
		}
	}

	[Fact]
	public void TheSecondDayPaysCoinsAndOfflineTheCalendarRefuses()
	{
		using (GameRun run = Prepared("UPDATE integersandbooleans SET val=1 WHERE IB_id=10"))
		{
			run.Do("tap menu button", "frames 30", "tap daily button", "frames 60", "tap 0/ok button", "frames 200", "tap ok button", "frames 60");
			// 1500 plus the second day's prize gives 1650, so that prize is 150 coins.
			Assert.Equal(1650, Coins());
		}
		// SELECT 1 leaves the save as the first run left it, so this run differs from a plain one
		// only by starting offline.
		using (GameRun run = Prepared(true, "SELECT 1"))
		{
			run.Do("tap menu button", "frames 30", "tap daily button", "frames 60", "tap 0/ok button", "frames 100");
			Assert.Contains("no internet/errorMessage \"DAILY5\"", run.Screen());
			Assert.Equal(0, DailyReceived());
			// The refused claim gives no coffee either: coffee 1 stays at zero.
			Assert.Equal(0, GameManager.Instance.GetCafe.CoffeeList[1].Count);
		}
	}

	[Fact]
	public void AfterTheCalendarThePrizeMachineRollsOncePerDay()
	{
		// With row 4 set, the daily button leads to the prize machine instead of the calendar.
		using (GameRun run = Prepared("UPDATE integersandbooleans SET val=1 WHERE IB_id=4"))
		{
			run.Do("tap menu button", "frames 30", "tap daily button", "frames 90");
			Assert.IsType<GachaScene>(SceneManager.Instance.CurrentScene);
			run.Do("tap knob", "frames 300");
			// The prize is coins, gems or coffee.
			string won = Wealth();
			// 1500/0/0 is the wealth before the roll, and any prize changes one of the three
			// parts.
			Assert.NotEqual("1500/0/0", won);
			Assert.Matches("resultPopup/prizeLabel \"[0-9]", run.Screen());
			run.Do("tap resultPopup/hiddenLabels/ok button", "frames 90");
			Assert.Equal(1, DailyReceived());
			// Rolled today: a notice instead of the machine.
			run.Do("tap menu button", "frames 30", "tap daily button", "frames 60");
			Assert.Contains("popup/title \"EXTRA87\"", run.Screen());
			// The second visit pays nothing, so the wealth is the same as after the roll.
			Assert.Equal(won, Wealth());
		}
	}

	[Fact]
	public void ShopExpandsTheCafeForTwoHundredGemsThenSellsTheSecondExtension()
	{
		using (GameRun run = WithGems(700))
		{
			OpenShop(run);
			run.Do("tap theme tab", "frames 30", "tap theme root/lock popup/buy button", "frames 90");
			Assert.True((bool)DataManager.Instance.Get(DataManager.DataID.HasUpgradedCafe));
			// 700 gems less the 200 for the expansion leaves 500, the price of the second
			// extension, which then leaves 0.
			Assert.Equal(500, Gems());
			OpenShop(run);
			run.Do("tap theme tab", "frames 30", "tap theme root/0", "frames 20", "tap theme root/0", "frames 30");
			Assert.Contains("Theme Popup/popup/label2 \"500?\"", run.Screen());
			run.Do("tap Theme Popup/buy button", "frames 90");
			Assert.Equal(1, DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.HAS_UPGRADED_CAFE_2));
			Assert.Equal(0, Gems());
		}
	}

	[Fact]
	public void ShopThemeTabSellsAThemeForItsGemsAndRefusesOneBeyondThem()
	{
		using (GameRun run = Prepared("UPDATE integersandbooleans SET val=$a WHERE IB_id=6; UPDATE integersandbooleans SET val=1 WHERE IB_id IN (3,27)", 350))
		{
			OpenShop(run);
			// A swipe there and back on the tab band leaves the first page.
			run.Do("tap theme tab", "frames 30", "drag theme tab -200 0", "frames 10", "drag theme tab 200 0", "frames 10");
			Assert.Contains("page number \"1/8\"", run.Screen());
			// Tile 3 is theme 2 (380 gems): refused, nothing taken.
			run.Do("tap theme root/3", "frames 20", "tap theme root/3", "frames 30", "tap Theme Popup/buy button", "frames 60");
			Assert.Contains("Theme Popup/popup/label \"THEME4\"", run.Screen());
			// Theme 2 costs 380, more than the 350 held, so the balance is unchanged.
			Assert.Equal(350, Gems());
			Assert.False(DataManager.Instance.IsThemeBought(2));
			run.Do("tap Theme Popup/cancel button", "frames 30");
			// Tile 2 is theme 1 (300 gems).
			run.Do("tap theme root/2", "frames 20", "tap theme root/2", "frames 30", "tap Theme Popup/buy button", "frames 90");
			Assert.Contains("Theme Popup/popup/label \"SHOP3 Theme 1\"", run.Screen());
			// 350 less theme 1's 300 leaves 50.
			Assert.Equal(50, Gems());
			Assert.True(DataManager.Instance.IsThemeBought(1));
		}
	}

	[Fact]
	public void ACafeCakeHeldOnTheHeadIsEatenAndOneLetGoShortIsNot()
	{
		// Character 18 seated (met 20 times), 300 gems, the closet tutorial done.
		using (GameRun run = Prepared("UPDATE integersandbooleans SET val=300 WHERE IB_id=6; UPDATE integersandbooleans SET val=1 WHERE IB_id=15; "
			+ "UPDATE characters SET nameIndex=0, visitCountVal=20 WHERE C_id=18; UPDATE areas SET I_id=18 WHERE A_id=0; UPDATE floating SET val=100 WHERE F_id=0; "
			+ "UPDATE strings SET val=$a WHERE S_id=6", System.DateTime.Now.AddMinutes(-40).ToString(System.Globalization.CultureInfo.InvariantCulture)))
		{
			PlayerPrefs.SetInt("hasLoveTutorial", 1);
			run.Do("tap interaction button", "frames 60", "tap Character_Sensei(Clone)/0", "frames 60",
				"tap UPPER_RIGHT/buttons/buy button", "frames 30", "tap Popup/buy button", "frames 60");
			// 300 less the cake's price leaves 220, so the cake costs 80 gems.
			Assert.Equal(220, Gems());
			// Held below the head, the cake goes back uneaten.
			run.Do("drag cake/cake to LOWER_CENTER 2");
			Assert.Equal(0, DataManager.Instance.GetSenpaiHeartSegments(18));
			// Held on the head's glow for 2 s (eating takes 1.5 s): a level of hearts more.
			run.Do("drag cake/cake to senpai_spot/glow 2");
			// The eaten cake raises the hearts from 0 to 3 segments.
			Assert.Equal(3, DataManager.Instance.GetSenpaiHeartSegments(18));
			Assert.Contains("header/level/text \"EXTRA58 2 8\"", run.Screen());
		}
	}
}
