using PRIRORA.Security;
using UnityEngine;
using Xunit;

/// <summary>The café and its economy, run from the café's menu through the buttons the game wires.</summary>
public class CafeTests
{
	private static int Coins() { return (SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins); }

	private static int Gems() { return (SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems); }

	private static void OpenShop(GameRun run)
	{
		run.Do("tap menu button", "frames 30", "tap shop button", "frames 90");
		Assert.IsType<ShopScene>(SceneManager.Instance.CurrentScene);
	}

	/// <summary>Selects a shop tile, then taps it again for its confirm popup.</summary>
	private static void OpenTile(GameRun run, int tile)
	{
		run.Do("tap photo root/" + tile, "frames 10", "tap photo root/" + tile, "frames 30");
	}

	[Fact]
	public void ShopBuysAnItemAndUseNowPlacesItInAnArea()
	{
		using (GameRun run = GameRun.PastTutorial())
		{
			OpenShop(run);
			run.Do("tap decor tab", "frames 30", "tap left arrow", "frames 30");
			OpenTile(run, 0);
			Assert.Contains("label \"BUY Item 78?\"", run.Screen());
			run.Do("tap buy button", "frames 60");
			Item item = GameManager.Instance.GetCafe.ItemList[78];
			Assert.True(item.IsUnlocked);
			Assert.Equal(1400, Coins());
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
			Assert.Equal(1000, Coins());
			Assert.Equal(5, Gems());
			// Three of the first coffee at 100 coins each.
			OpenTile(run, 3);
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
			run.Do("tap askPart/cancel button", "frames 60");
			Assert.Equal(1500, Coins());
			run.Do("tap menu button", "frames 30", "tap ad button", "frames 30", "tap ad button", "frames 60");
			run.Do("tap watchButton", "frames 60");
			Assert.Contains("winPart/ribbon/number \"300!\"", run.Screen());
			run.Do("tap okButton", "frames 60");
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
			run.Do("tap bar/right button", "frames 10", "tap buy button", "frames 60");
			run.Do("tap UPPER_LEFT/back button", "frames 60", "tap menu popup/UPPER_LEFT/back button", "frames 30");
			run.Do("tap coffee1", "frames 60", "tap equip popup/right arrow", "frames 20");
			Assert.Contains("popup/count \"x 2\"", run.Screen());
			run.Do("tap equip button", "frames 90");
			Assert.Equal(1, GameManager.Instance.GetCafe.CoffeeSet[0].CoffeeIndex);
			Assert.Equal(1, GameManager.Instance.GetCafe.CoffeeList[1].Count);
			Assert.Equal(1, DataManager.Instance.GetEquippedCoffeeIndex()[0].CoffeeIndex);
		}
	}
}
