using System;
using System.Linq;
using PRIRORA.Security;
using UnityEngine;
using Xunit;

/// <summary>Characters: the list and profile, the closet, affection, CGs, notes, photos and the collection.</summary>
public class CharacterTests
{
	/// <summary>
	/// A second start on a save whose tutorial and closet tutorial are done, with characters 18 and 19
	/// (the first two of the list) met the given number of times.
	/// </summary>
	private static GameRun _CafeWithSenpai(int visits, int gems = 0, Action<GameRun> setup = null)
	{
		string dir;
		using (GameRun first = new GameRun())
		{
			first.Frames(300);
			DataManager.Instance.Save(DataManager.DataID.HasDoneTutorial, true);
			DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.HAS_DONE_CLOSET_TUTORIAL, 1);
			PlayerPrefs.SetInt("hasShownTanabataCostumePop", 1);
			PlayerPrefs.Save();
			foreach (int chara in new int[] { 18, 19 })
			{
				// Visit counts reach the database with the character rows that SetToSeen saves.
				DataManager.Instance.SetVisitCount(chara, visits);
				DataManager.Instance.SetToSeen(chara);
			}
			if (gems > 0)
				DataManager.Instance.IncreaseGems(gems);
			if (setup != null)
				setup(first);
			dir = first.Keep();
		}
		GameRun run = new GameRun(dir);
		run.UntilCafe();
		return run;
	}

	/// <summary>
	/// Characters 18 and 19 seated in the café: their favourite items stand in areas 0 and 1, coffee is
	/// in the first stand, and the save was last left 40 minutes ago, so the start replays their visit.
	/// </summary>
	private static GameRun _CafeWithSeatedSenpai(int visits, int gems = 0)
	{
		string dir;
		using (GameRun first = _CafeWithSenpai(visits, gems))
		{
			dir = first.Keep();
		}
		using (var db = new Microsoft.Data.Sqlite.SqliteConnection("Data Source=" + System.IO.Path.Combine(dir, "NMS.db")))
		{
			db.Open();
			var cmd = db.CreateCommand();
			cmd.CommandText = "UPDATE areas SET I_id=$item WHERE A_id=$area";
			cmd.Parameters.AddWithValue("$item", 18);
			cmd.Parameters.AddWithValue("$area", 0);
			cmd.ExecuteNonQuery();
			cmd.Parameters["$item"].Value = 19;
			cmd.Parameters["$area"].Value = 1;
			cmd.ExecuteNonQuery();
			cmd = db.CreateCommand();
			cmd.CommandText = "UPDATE floating SET val=100 WHERE F_id=0";
			cmd.ExecuteNonQuery();
			cmd = db.CreateCommand();
			cmd.CommandText = "UPDATE strings SET val=$time WHERE S_id=6";
			cmd.Parameters.AddWithValue("$time", DateTime.Now.AddMinutes(-40).ToString(System.Globalization.CultureInfo.InvariantCulture));
			cmd.ExecuteNonQuery();
		}
		Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
		GameRun run = new GameRun(dir);
		run.UntilCafe();
		return run;
	}

	private static int _Coins() { return (int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins); }
	private static int _Gems() { return (int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems); }

	private static void _OpenSenpaiList(GameRun run)
	{
		run.Do("tap menu button", "frames 30", "tap senpai button", "frames 60");
		Assert.IsType<SenpaiScene>(SceneManager.Instance.CurrentScene);
	}

	[Fact]
	public void SenpaiListPagesAndProfileShowNameClassAndVisits()
	{
		using (GameRun run = _CafeWithSenpai(12))
		{
			_OpenSenpaiList(run);
			Assert.Contains("List/0/GameObject/nameTMP \"Character 18\"", run.Screen());
			Assert.Contains("page numberTMP \"1/2\"", run.Screen());
			run.Do("tap right arrow", "frames 5");
			Assert.Contains("page numberTMP \"2/2\"", run.Screen());
			run.Do("tap left arrow", "frames 5", "tap List/0", "frames 30");
			string screen = run.Screen();
			Assert.Contains("editable texts/nameTMP \"Character 18\"", screen);
			Assert.Contains("editable texts/classTMP \"Title 18\"", screen);
			Assert.Contains("visit CountTMP \"12\"", screen);
		}
	}

	[Fact]
	public void RenamingASenpaiSavesTheChosenName()
	{
		using (GameRun run = _CafeWithSenpai(12))
		{
			_OpenSenpaiList(run);
			run.Do("tap List/0", "frames 30", "tap btn change", "frames 30");
			Assert.Contains("ChangeSenpaiNameScene", run.Screen());
			Assert.Contains("name popup/2/text \"Character 18 Name 2\"", run.Screen());
			run.Do("tap name popup/2", "frames 5", "tap name popup/cancel button", "frames 30");
			Assert.Equal(2, DataManager.Instance.GetNameIndex(18));
			Assert.Contains("editable texts/nameTMP \"Character 18 Name 2\"", run.Screen());
		}
	}

	[Fact]
	public void ClosetBuysACostumeWithCoinsAndEquipsIt()
	{
		using (GameRun run = _CafeWithSenpai(12))
		{
			_OpenSenpaiList(run);
			run.Do("tap List/1", "frames 30", "tap closet button", "frames 30", "tap Closet/root/3", "frames 10");
			Assert.Contains("Closet/buy button/text \"120\"", run.Screen());
			run.Do("tap buy button", "frames 30", "tap Popup/buy button", "frames 30");
			Assert.Equal(1500 - 120, _Coins());
			Assert.Equal(1, DataManager.Instance.GetCostumeCount(155));
			run.Do("tap use button", "frames 30");
			Assert.Equal(155, CharacterManager.Instance.CharacterList[19].CurrentBody.DatabaseIndex);
			Assert.Contains("use button/text \"EQUIP6\"", run.Screen());
		}
	}

	[Fact]
	public void ClosetRefusesACostumeTheCoinsDoNotCover()
	{
		using (GameRun run = _CafeWithSenpai(12))
		{
			DataManager.Instance.DecreaseCoins(1450);
			_OpenSenpaiList(run);
			run.Do("tap List/1", "frames 30", "tap closet button", "frames 30", "tap Closet/root/3", "frames 10",
				"tap buy button", "frames 30");
			Assert.Contains("popup/textTMP \"SHOP2\"", run.Screen());
			Assert.Equal(50, _Coins());
			Assert.Equal(0, DataManager.Instance.GetCostumeCount(155));
		}
	}

	[Fact]
	public void ClosetSellsASpecialCostumeForGemsAndRefusesItWhenTheGemsAreShort()
	{
		using (GameRun run = _CafeWithSenpai(12, 250))
		{
			_OpenSenpaiList(run);
			run.Do("tap List/1", "frames 30", "tap closet button", "frames 30", "tap Closet/root/2", "frames 10");
			Assert.Contains("Closet/buy button/text \"200\"", run.Screen());
			run.Do("tap buy button", "frames 30", "tap Popup/buy button", "frames 30");
			Assert.Equal(50, _Gems());
			Assert.Equal(1500, _Coins());
			Assert.Equal(1, DataManager.Instance.GetCostumeCount(154));
			// The special headgear costs 100 gems: refused with 50, nothing taken.
			run.Do("tap hat button", "frames 30", "tap Closet/root/2", "frames 10", "tap buy button", "frames 30");
			Assert.Contains("popup/textTMP \"SHOP2\"", run.Screen());
			Assert.Equal(50, _Gems());
			Assert.Equal(0, DataManager.Instance.GetCostumeCount(158));
		}
	}

	[Fact]
	public void CostumePricesAndCurrencies()
	{
		using (GameRun run = _CafeWithSenpai(12))
		{
			// The first outfit and headgear are the free defaults; the others cost coins.
			Assert.Equal(0, new CharacterCostume(19, CharacterCostume.Types.BODY, 0).Cost);
			Assert.Equal(120, new CharacterCostume(19, CharacterCostume.Types.BODY, 3).Cost);
			Assert.Equal(60, new CharacterCostume(19, CharacterCostume.Types.HEAD, 1).Cost);
			Assert.False(new CharacterCostume(19, CharacterCostume.Types.HEAD, 1).IsGemBuyable);
			Assert.True(new CharacterCostume(19, CharacterCostume.Types.BODY, 0).IsBought);
			Assert.False(new CharacterCostume(19, CharacterCostume.Types.BODY, 3).IsBought);
		}
	}

	[Fact]
	public void HeartLevelsAndCGUnlocksFollowTheVisits()
	{
		using (GameRun run = _CafeWithSenpai(8))
		{
			// Character 18 has 20 visits at most and two CGs: 8 visits are level 2, no CG yet.
			Character chara = CharacterManager.Instance.CharacterList[18];
			Assert.Equal(2, chara.InterestLevel);
			Assert.Equal(2, chara.CGNum);
			Assert.False(chara.IsCGUnlocked(0));
			for (int i = 0; i < 5; i++) chara.VisitedCafe();
			Assert.Equal(3, chara.InterestLevel);
			Assert.True(chara.IsCGUnlocked(0));
			Assert.False(chara.IsCGUnlocked(1));
			for (int i = 0; i < 7; i++) chara.VisitedCafe();
			Assert.Equal(4, chara.InterestLevel);
			Assert.True(chara.IsCGUnlocked(1));
		}
	}

	[Fact]
	public void CollectionCountsProgressAndRenamesOwnerAndCafe()
	{
		using (GameRun run = _CafeWithSenpai(20))
		{
			run.Do("tap menu button", "frames 30", "tap progress button", "frames 60");
			string screen = run.Screen();
			Assert.Contains("senpai/count \"2/13\"", screen);
			Assert.Contains("cg/count \"5/63\"", screen);
			Assert.Contains("notes/count \"2/13\"", screen);
			run.Do("tap change button", "frames 30", "tap input root/input", "frames 5", "type Moonbeam", "frames 10",
				"tap ok button", "frames 30", "tap input root/input", "frames 5", "type Lune", "frames 10",
				"tap ok button", "frames 30");
			Assert.Contains("popup/textMesh \"EXTRA73:\\nMoonbeam\\n\\nEXTRA74:\\nLune CAFE\"", run.Screen());
			run.Do("tap ok button", "frames 30");
			Assert.IsType<CollectionScene>(SceneManager.Instance.CurrentScene);
			Assert.Contains("cafe name textMesh \"Lune CAFE\"", run.Screen());
			Assert.Equal("Moonbeam", DatabaseManager.Instance.GetStringValue(DatabaseManager.StringID.OWNER_NAME));
		}
	}

	[Fact]
	public void CollectionSharesItsScreenshotToTwitterAfterThePinLogin()
	{
		using (GameRun run = _CafeWithSenpai(12))
		{
			run.Do("tap menu button", "frames 30", "tap progress button", "frames 60", "tap twitter button", "frames 60");
			Assert.Contains("popup/title \"ETC9\"", run.Screen());
			run.Do("tap input root/input", "frames 5", "type 1234567", "frames 5", "tap ok button", "frames 90");
			Assert.Contains("popup/title \"SUCCESS\"", run.Screen());
			string outbox = System.IO.Path.Combine(run.SaveDir, "outbox");
			Assert.True(System.IO.File.Exists(System.IO.Path.Combine(outbox, "media-1.png")));
			Assert.Contains("media: media-1.png", System.IO.File.ReadAllText(System.IO.Path.Combine(outbox, "tweet-1.txt")));
			// The shared screenshot is the whole screen wide (PNG width: header bytes 16-19, big-endian).
			byte[] png = System.IO.File.ReadAllBytes(System.IO.Path.Combine(outbox, "media-1.png"));
			Assert.Equal(Screen.width, (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19]);
			Assert.Equal("local_user", DataManager.Instance.Get(DataManager.DataID.TwitScreenName).ToString());
		}
	}

	private static void _OpenCGGallery(GameRun run)
	{
		run.Do("tap menu button", "frames 30", "tap progress button", "frames 60", "tap cg/info button", "frames 60");
		Assert.IsType<CGScene>(SceneManager.Instance.CurrentScene);
	}

	[Fact]
	public void CGGalleryPlaysAnOwnedStoryCGPageByPage()
	{
		using (GameRun run = _CafeWithSenpai(20))
		{
			_OpenCGGallery(run);
			run.Do("tap root/0", "frames 60");
			Assert.IsType<CGEventScene>(SceneManager.Instance.CurrentScene);
			Assert.Contains("bg/text \"CG 21\"", run.Screen());
			run.Do("tap next", "frames 30");
			Assert.IsType<CGScene>(SceneManager.Instance.CurrentScene);
		}
		// Below the top level, the first CG (unlocked at 13 visits) opens too.
		using (GameRun run = _CafeWithSenpai(13))
		{
			_OpenCGGallery(run);
			run.Do("tap root/0", "frames 60");
			Assert.IsType<CGEventScene>(SceneManager.Instance.CurrentScene);
			Assert.Contains("bg/text \"CG 21\"", run.Screen());
		}
	}

	[Fact]
	public void AStoryCGFromTheGalleryShowsItsOwnPicture()
	{
		using (GameRun run = _CafeWithSenpai(20))
		{
			_OpenCGGallery(run);
			run.Do("tap root/0", "frames 60");
			// Character 18's first story CG (sprite 275), not sprite 252 of character 9.
			Assert.Equal("sensei_cg_mid", GameRun.Field<SpriteRenderer>(SceneManager.Instance.CurrentScene, "m_cgSprite").sprite.name);
		}
	}

	[Fact]
	public void ASenpaiAtTheTopLevelPlaysHisFirstStoryCGFromTheGallery()
	{
		using (GameRun run = _CafeWithSenpai(20, 0, first =>
		{
			DataManager.Instance.SetVisitCount(23, 20);
			DataManager.Instance.SetToSeen(23);
		}))
		{
			_OpenCGGallery(run);
			// Page 2, cell 5 is character 23's only story CG.
			run.Do("tap right arrow", "frames 10", "tap root/5", "frames 60");
			Assert.IsType<CGEventScene>(SceneManager.Instance.CurrentScene);
			Assert.Contains("bg/text \"CG 30\"", run.Screen());
		}
	}

	[Fact]
	public void CGGallerySellsASpecialCGForGemsAndRefusesWhenShort()
	{
		using (GameRun run = _CafeWithSenpai(20, 500))
		{
			_OpenCGGallery(run);
			run.Do("tap special tab", "frames 10", "tap root/1/locked/unlockButton", "frames 20");
			Assert.Contains("buyPop/root/confirm/text \"350\"", run.Screen());
			run.Do("tap buyPop/root/confirm", "frames 30", "wait 3");
			Assert.Equal(150, _Gems());
			Assert.True(DataManager.Instance.HasUnlockedBigCG(1));
			Assert.IsType<PanningCGScene>(SceneManager.Instance.CurrentScene);
			Assert.Contains("bg/text \"SchoolPlayCG\"", run.Screen());
			run.Do("tap next", "frames 60");
			Assert.IsType<CGScene>(SceneManager.Instance.CurrentScene);
			// 150 gems do not cover the next 350.
			run.Do("tap root/2/locked/unlockButton", "frames 20", "tap buyPop/root/confirm", "frames 30");
			Assert.Contains("popup/textTMP \"EXTRA77\"", run.Screen());
			Assert.Equal(150, _Gems());
			Assert.False(DataManager.Instance.HasUnlockedBigCG(2));
		}
	}

	[Fact]
	public void ABirthdayCGIsSoldOnlyForAMetSenpaiWhoseBirthdayHasPassed()
	{
		using (GameRun run = _CafeWithSenpai(20, 500))
		{
			_OpenCGGallery(run);
			run.Do("tap bday tab", "frames 10");
			// Cell 1 is character 29, never met: its price button takes no order.
			run.Do("tap root/1/locked/unlockButton", "frames 20");
			Assert.DoesNotContain("buyPop/root/confirm/text \"250\"", run.Screen());
			// Cell 6 is character 19 (met, born on August 2nd).
			Assert.Contains("root/6/text \"August 02\"", run.Screen());
			run.Do("tap root/6/locked/unlockButton", "frames 20");
			if (CharacterManager.Instance.CharacterList[19].OldDaysBeforeBday >= 0)
			{
				// Before the birthday in the year the test runs, it is not for sale either.
				Assert.DoesNotContain("buyPop/root/confirm/text \"250\"", run.Screen());
				return;
			}
			Assert.Contains("buyPop/root/confirm/text \"250\"", run.Screen());
			run.Do("tap buyPop/root/confirm", "frames 60");
			Assert.Equal(250, _Gems());
			Assert.True(DatabaseManager.Instance.GetCanSeeBdayCG(19));
			// The bought picture plays at once.
			Assert.IsType<CGEventScene>(SceneManager.Instance.CurrentScene);
			Assert.Contains("bg/text \"Birthday CG 19\"", run.Screen());
			Assert.DoesNotContain("[Exception]", run.Log);
		}
	}

	[Fact]
	public void ReadingANoteFromTheNotesListMarksItsSenpaiSeen()
	{
		// Character 20 has visited 8 times (heart level 2: its note is out) but was never seen.
		using (GameRun run = _CafeWithSenpai(20, 0, first =>
		{
			DataManager.Instance.SetVisitCount(20, 8);
			DataManager.Instance.SaveCharacterData();
		}))
		{
			Assert.False(DataManager.Instance.IsSenpaiSeen(20));
			run.Do("tap menu button", "frames 30", "tap progress button", "frames 60", "tap notes/info button", "frames 60");
			Assert.Contains("page number \"1/3\"", run.Screen());
			// Character 21 (level 0) has no note out: its slot stays hidden.
			Assert.DoesNotContain("note root/3", run.Screen());
			// The first tap selects character 20's note, the second zooms it and opens it.
			run.Do("tap note root/2", "frames 5", "tap note root/2", "frames 30");
			Assert.IsType<NoteEventScene>(SceneManager.Instance.CurrentScene);
			Assert.Contains("MIDDLE_CENTER/text \"Note 20\\n\\n\tCharacter 20\"", run.Screen());
			Assert.True(DataManager.Instance.IsSenpaiSeen(20));
			run.Do("tap note event root(Clone)/MIDDLE_CENTER/text", "frames 30");
			Assert.IsType<NotesScene>(SceneManager.Instance.CurrentScene);
		}
	}

	[Fact]
	public void ACloseUpGoesIntoTheAlbumWhichMarksDeletesAndSharesIt()
	{
		using (GameRun run = _CafeWithSeatedSenpai(20))
		{
			Assert.Equal(18, GameManager.Instance.GetCafe.CurrentAreaArray[0].CharacterIndexInArea);
			run.Do("tap menu button", "frames 30", "tap photo button", "frames 60", "tap profile button", "frames 30",
				"tap area root/0", "frames 30");
			Assert.Contains("PicturePopupScene", run.Screen());
			run.Do("tap save button", "frames 60");
			Assert.NotNull(DataManager.Instance.GetPhoto(18, 0));
			// The first photo of a senpai fills an empty favourite slot.
			Assert.Equal(new int[] { 0, -1 }, DataManager.Instance.GetFavPhotoIndices(18));

			run.Do("tap back button", "frames 60", "tap menu button", "frames 30", "tap senpai button", "frames 60",
				"tap List/0", "frames 30", "tap btn oval", "frames 60");
			Assert.IsType<AlbumScene>(SceneManager.Instance.CurrentScene);
			Assert.Contains("page number \"1/8\"", run.Screen());
			// The first tap selects the photo, the second unmarks its favourite.
			run.Do("tap photo root/0", "frames 10", "tap photo root/0", "frames 10");
			Assert.Equal(new int[] { -1, -1 }, DataManager.Instance.GetFavPhotoIndices(18));
			run.Do("tap twitter button", "frames 60", "tap input root/input", "frames 5", "type 4242", "frames 5",
				"tap ok button", "frames 90");
			Assert.Contains("popup/title \"SUCCESS\"", run.Screen());
			Assert.True(System.IO.File.Exists(System.IO.Path.Combine(run.SaveDir, "outbox", "tweet-1.txt")));
			run.Do("tap ok button", "frames 30", "tap trash button", "frames 10", "tap photo root/0/checkbox", "frames 10",
				"tap LOWER_RIGHT/delete button", "frames 30");
			Assert.Contains("Popup/0/popup/question \"SENPAILIST13\"", run.Screen());
			Assert.NotNull(DataManager.Instance.GetPhoto(18, 0));
			run.Do("tap Popup/0/delete button", "frames 30");
			Assert.Null(DataManager.Instance.GetPhoto(18, 0));
		}
	}

	[Fact]
	public void AWholeCafeShotIsSavedToTheDeviceFolder()
	{
		using (GameRun run = _CafeWithSenpai(12))
		{
			run.Do("tap menu button", "frames 30", "tap photo button", "frames 60", "tap cafe button", "frames 60");
			Assert.Contains("PicturePopupScene", run.Screen());
			run.Do("tap save button", "frames 60");
			string folder = System.IO.Path.Combine(run.SaveDir, "sdcard", "screen shot");
			Assert.Single(System.IO.Directory.GetFiles(folder, "*.png", System.IO.SearchOption.AllDirectories));
		}
	}

	[Fact]
	public void FavouritePhotoSlotsFollowAddsAndDeletes()
	{
		using (GameRun run = _CafeWithSenpai(12))
		{
			byte[] png = new Texture2D(4, 4).EncodeToPNG();
			for (int slot = 0; slot < 3; slot++)
				DataManager.Instance.SavePhoto(19, slot, png);
			// The first two photos take the two favourite slots; the third takes none.
			Assert.Equal(new int[] { 0, 1 }, DataManager.Instance.GetFavPhotoIndices(19));
			// Deleting the first favourite moves the second up and empties the second slot.
			DataManager.Instance.DeletePhoto(19, 0);
			Assert.Equal(new int[] { 1, -1 }, DataManager.Instance.GetFavPhotoIndices(19));
			// A new photo in the freed slot 0 is a favourite only because a slot is free.
			DataManager.Instance.SavePhoto(19, 0, png);
			Assert.Equal(new int[] { 1, 0 }, DataManager.Instance.GetFavPhotoIndices(19));
		}
	}

	/// <summary>The love tutorial is done, so the interaction screen goes straight to the hearts.</summary>
	private static void _LoveTutorialDone()
	{
		PlayerPrefs.SetInt("hasLoveTutorial", 1);
	}

	[Fact]
	public void RubbingTheHeartsOfASeatedSenpaiFillsAHeartOnceAVisit()
	{
		using (GameRun run = _CafeWithSeatedSenpai(20))
		{
			_LoveTutorialDone();
			run.Do("tap interaction button", "frames 60");
			Assert.IsType<InteractionHUD>(SceneManager.Instance.CurrentScene);
			// The HUD's button for area 0 hangs under the seated character 18.
			run.Do("tap Character_Sensei(Clone)/0", "frames 60");
			Assert.IsType<InteractionsScene>(SceneManager.Instance.CurrentScene);
			Assert.Equal(0, DataManager.Instance.GetSenpaiHeartSegments(18));
			// One heart at a time lights up; the finger rubs whichever is shown.
			for (int i = 0; i < 60 && DataManager.Instance.GetSenpaiHeartSegments(18) == 0; i++)
			{
				run.Do("drag hearts_root/" + _ShownHeart(run) + " 3 3");
			}
			Assert.Equal(1, DataManager.Instance.GetSenpaiHeartSegments(18));
			// The heart of this visit is done: no heart is left to rub.
			Assert.Null(_ShownHeart(run));
		}
	}

	private static string _ShownHeart(GameRun run)
	{
		foreach (string line in run.Screen().Split('\n'))
		{
			int at = line.IndexOf("hearts_root/");
			if (at >= 0) return line.Substring(at + "hearts_root/".Length).Trim();
		}
		return null;
	}

	[Fact]
	public void TheCafeSpecialCakeCosts80GemsAndIsRefusedWithFewer()
	{
		using (GameRun run = _CafeWithSeatedSenpai(20, 100))
		{
			_LoveTutorialDone();
			run.Do("tap interaction button", "frames 60", "tap Character_Sensei(Clone)/0", "frames 60",
				"tap UPPER_RIGHT/buttons/buy button", "frames 30");
			Assert.Contains("Popup/buy button/text \"80\"", run.Screen());
			run.Do("tap Popup/buy button", "frames 60");
			Assert.Equal(20, _Gems());
			Assert.True(DataManager.Instance.HasSenpaiInteractionCafe(18));
			Assert.Contains("MIDDLE_CENTER/cake/cake", run.Screen());
		}
		using (GameRun run = _CafeWithSeatedSenpai(20, 50))
		{
			_LoveTutorialDone();
			run.Do("tap interaction button", "frames 60", "tap Character_Sensei(Clone)/0", "frames 60",
				"tap UPPER_RIGHT/buttons/buy button", "frames 30", "tap Popup/buy button", "frames 60");
			Assert.Equal(50, _Gems());
			Assert.False(DataManager.Instance.HasSenpaiInteractionCafe(18));
		}
	}

	[Fact]
	public void ASenpaiInTheConfessionOutfitAtTopLoveGoesToTheConfession()
	{
		using (GameRun run = _CafeWithSeatedSenpai(20))
		{
			_LoveTutorialDone();
			// Character 18 wears its winter confession outfit (costume 863 + 18), its hearts full.
			DataManager.Instance.SetCostumeCount(881, 1);
			CharacterManager.Instance.CharacterList[18].CurrentBody = new CharacterCostume(881);
			DataManager.Instance.SetNewSLMSenpaiHearts(18, 21);
			WinterChristmasData.SetConfessionHearts(18, 1);
			run.Do("tap interaction button", "frames 60", "tap Character_Sensei(Clone)/0", "frames 90");
			Assert.IsType<ConfessionScene>(SceneManager.Instance.CurrentScene);
			// At 1/3 hearts there is nothing to confess with yet.
			string screen = run.Screen();
			Assert.Contains("UPPER_CENTER/header/level/text \"1/3\"", screen);
			Assert.DoesNotContain("buttons/confess", screen);
		}
		using (GameRun run = _CafeWithSeatedSenpai(20))
		{
			_LoveTutorialDone();
			// One segment short of top love: rubbing it in leads to the confession.
			DataManager.Instance.SetCostumeCount(881, 1);
			CharacterManager.Instance.CharacterList[18].CurrentBody = new CharacterCostume(881);
			DataManager.Instance.SetNewSLMSenpaiHearts(18, 20);
			run.Do("tap interaction button", "frames 60", "tap Character_Sensei(Clone)/0", "frames 60");
			for (int i = 0; i < 60 && _ShownHeart(run) != null; i++)
				run.Do("drag hearts_root/" + _ShownHeart(run) + " 3 3");
			run.Do("wait 5");
			Assert.IsType<ConfessionScene>(SceneManager.Instance.CurrentScene);
			Assert.Equal(21, DataManager.Instance.GetNewSLMSenpaiHearts(18));
			// The regular outfit's hearts and visit are left as they were.
			Assert.Equal(0, DataManager.Instance.GetSenpaiHeartSegments(18));
			Assert.Equal(0, DataManager.Instance.GetSenpaiLastVisitNum(18));
		}
	}

	/// <summary>Rubs along the bottom of the screen (where the picture's heart bar is) until the line of text shows.</summary>
	private static void _RubUntilText(GameRun run, string root)
	{
		for (int i = 0; i < 30 && !run.Screen().Contains("LOWER_CENTER/text_space/text \""); i++)
			run.Do("drag " + root + "/LOWER_CENTER 0 100");
	}

	[Fact]
	public void AtTheTopLevelLoveModeIsRubbedToItsLineAndExplainedOnce()
	{
		using (GameRun run = _CafeWithSeatedSenpai(20))
		{
			_LoveTutorialDone();
			// Full hearts (21 segments), last played just now.
			DataManager.Instance.SetSenpaiHeartSegments(18, 21);
			DataManager.Instance.SetSenpaiInteractionTimeStamp(18);
			run.Do("tap interaction button", "frames 60", "tap Character_Sensei(Clone)/0", "frames 60");
			Assert.Contains("UPPER_CENTER/headerLoveMode/level/text \"EXTRA109\"", run.Screen());
			_RubUntilText(run, "Interaction Root(Clone)");
			Assert.Matches("text_space/text \"Big Text [123] 18\"", run.Screen());
			run.Do("wait 2", "tap LOWER_CENTER/text_space/text", "frames 10");
			Assert.Contains("text_root/SuperLoveModeTMP \"EXTRA99\"", run.Screen());
			Assert.Equal(1, PlayerPrefs.GetInt("FirstSLM18"));
			run.Do("tap SuperLoveModeTMP", "frames 30");
			Assert.Same(GameScene.Instance, SceneManager.Instance.CurrentScene);
			Assert.Equal(21, DataManager.Instance.GetSenpaiHeartSegments(18));
			// Explained once: the next time, a tap on the line leaves at once.
			run.Do("tap interaction button", "frames 60", "tap Character_Sensei(Clone)/0", "frames 60");
			_RubUntilText(run, "Interaction Root(Clone)");
			run.Do("wait 2", "tap LOWER_CENTER/text_space/text", "frames 30");
			Assert.Same(GameScene.Instance, SceneManager.Instance.CurrentScene);
		}
		using (GameRun run = _CafeWithSeatedSenpai(20))
		{
			_LoveTutorialDone();
			// Full hearts last played 13 hours ago: love mode is lost, the hearts drop to 18.
			DataManager.Instance.SetSenpaiHeartSegments(18, 21);
			DatabaseManager.Instance.SetCharTimeStamp(18, DateTime.Now.AddHours(-13));
			run.Do("tap interaction button", "frames 60", "tap Character_Sensei(Clone)/0", "frames 60");
			Assert.IsType<InteractionsScene>(SceneManager.Instance.CurrentScene);
			Assert.Equal(18, DataManager.Instance.GetSenpaiHeartSegments(18));
		}
	}

	[Fact]
	public void OnTheThirdConfessionHeartConfessingMakesTheSenpaiTheBoyfriend()
	{
		using (GameRun run = _CafeWithSeatedSenpai(20))
		{
			_LoveTutorialDone();
			// In the confession outfit, full love, two confession hearts and the last one a day ago.
			DataManager.Instance.SetCostumeCount(881, 1);
			CharacterManager.Instance.CharacterList[18].CurrentBody = new CharacterCostume(881);
			DataManager.Instance.SetNewSLMSenpaiHearts(18, 21);
			WinterChristmasData.SetConfessionHearts(18, 2);
			WinterChristmasData.SetConfessionTimestamp(18, DateTime.Now.AddDays(-1));
			run.Do("tap interaction button", "frames 60", "tap Character_Sensei(Clone)/0", "frames 90");
			Assert.IsType<ConfessionScene>(SceneManager.Instance.CurrentScene);
			_RubUntilText(run, "Confession Root(Clone)");
			Assert.Contains("UPPER_CENTER/header/level/text \"3/3\"", run.Screen());
			Assert.Equal(3, WinterChristmasData.GetConfessionHearts(18));
			// The third heart asks for the confession.
			run.Do("wait 2", "tap LOWER_CENTER/text_space/text", "frames 10");
			Assert.Contains("UPPER_CENTER/text_space/text \"EXTRA327\\n\\nEXTRA328 Character 18\"", run.Screen());
			Assert.Equal(-1, WinterChristmasData.GetBoyfriendIndex());
			run.Do("tap buttons/confess", "frames 30");
			Assert.Equal(18, WinterChristmasData.GetBoyfriendIndex());
			// Its pages, then the ring, the kiss and the closing popup.
			Assert.Contains("LOWER_CENTER/text_space/text \"Confession Page 2\"", run.Screen());
			run.Do("tap LOWER_CENTER/text_space/text", "frames 10");
			Assert.Contains("LOWER_CENTER/text_space/text \"Confession Page 3\"", run.Screen());
			run.Do("tap LOWER_CENTER/text_space/text", "wait 4", "tap Confession Root(Clone)/MIDDLE_CENTER", "wait 3",
				"tap PopupSet/ok", "wait 2");
			Assert.DoesNotContain("PopupSet/ok", run.Screen());
			Assert.Contains("LOWER_CENTER/buttons/replay", run.Screen());
			Assert.DoesNotContain("[Exception]", run.Log);
		}
	}

	[Fact]
	public void ConfessionHeartsFadeAfterTwoDaysWithoutPlayAlsoBesideTheBoyfriend()
	{
		// Character 18 is the boyfriend; 19 has top love and all three confession hearts; neither
		// was played for three days.
		using (GameRun run = _CafeWithSenpai(20, 0, first =>
		{
			WinterChristmasData.SetBoyfriendIndex(18);
			foreach (int chara in new int[] { 18, 19 })
			{
				DataManager.Instance.SetNewSLMSenpaiHearts(chara, 21);
				WinterChristmasData.SetConfessionTimestamp(chara, DateTime.Now.AddDays(-3));
			}
			WinterChristmasData.SetConfessionHearts(19, 3);
		}))
		{
			// The start takes one confession heart from 19; the boyfriend keeps his love.
			Assert.Equal(2, WinterChristmasData.GetConfessionHearts(19));
			Assert.Equal(21, DataManager.Instance.GetNewSLMSenpaiHearts(18));
		}
	}

	/// <summary>
	/// Another start on the save in dir, with character 19's birthday (the 12th column of its row
	/// in the placeholder data) moved to the given number of days from today.
	/// </summary>
	private static GameRun _StartWithBirthdayIn(string dir, int days)
	{
		GameRun run = new GameRun(dir);
		string[] data = new GameDatabase().CharacterData;
		string[] row = data[19].Split('|');
		row[11] = DateTime.Today.AddDays(days).ToString("MMMM dd", System.Globalization.CultureInfo.InvariantCulture);
		data[19] = string.Join("|", row);
		for (int i = 0; i < 900 && !(SceneManager.Instance != null && SceneManager.Instance.CurrentScene is BirthdayScene); i++)
		{
			// The start-up popups are closed as they come.
			if (SceneManager.Instance != null && SceneManager.Instance.CurrentScene is GenericScene)
				run.Do("frames 30", "tap ok button", "frames 30");
			run.Frames(1);
		}
		return run;
	}

	[Fact]
	public void ABirthdayIsAnnouncedOnceAtTheStartAndCelebratedFromTheCafe()
	{
		string dir;
		using (GameRun kept = _CafeWithSenpai(12)) dir = kept.Keep();
		// Two days ahead: the start counts down, once.
		using (GameRun run = _StartWithBirthdayIn(dir, 2))
		{
			Assert.IsType<BirthdayScene>(SceneManager.Instance.CurrentScene);
			run.Do("frames 5");
			Assert.Contains("MIDDLE_CENTER/topText \"EXTRA21 2 Character 19\"", run.Screen());
			Assert.Contains("MIDDLE_CENTER/ribbon/text \"2\"", run.Screen());
			run.Do("tap MIDDLE_CENTER/ok button", "frames 30");
			Assert.IsNotType<BirthdayScene>(SceneManager.Instance.CurrentScene);
			Assert.False(DatabaseManager.Instance.GetCanSeeBdayCG(19));
			run.Keep();
		}
		using (GameRun run = _StartWithBirthdayIn(dir, 2))
		{
			Assert.IsNotType<BirthdayScene>(SceneManager.Instance.CurrentScene);
		}
		// On the day, with character 19 seated: the start announces it, the café's birthday button celebrates it.
		using (GameRun kept = _CafeWithSeatedSenpai(20)) dir = kept.Keep();
		using (GameRun run = _StartWithBirthdayIn(dir, 0))
		{
			Assert.IsType<BirthdayScene>(SceneManager.Instance.CurrentScene);
			run.Do("frames 5");
			Assert.Contains("MIDDLE_CENTER/topText \"EXTRA19 Character 19\"", run.Screen());
			run.Do("tap MIDDLE_CENTER/ok button", "frames 60");
			// The start-up popups that waited behind it.
			for (int i = 0; i < 5 && SceneManager.Instance.CurrentScene is GenericScene; i++)
				run.Do("tap ok button", "frames 30");
			run.Do("tap bday button", "frames 60");
			Assert.IsType<BirthdayScene>(SceneManager.Instance.CurrentScene);
			Assert.Contains("MIDDLE_CENTER/topText \"EXTRA23 Character 19\"", run.Screen());
			run.Do("tap MIDDLE_CENTER/ok button", "frames 60");
			Assert.True(DatabaseManager.Instance.GetCanSeeBdayCG(19));
			Assert.IsType<CGEventScene>(SceneManager.Instance.CurrentScene);
			Assert.Contains("bg/text \"Birthday CG 19\"", run.Screen());
		}
	}
}
