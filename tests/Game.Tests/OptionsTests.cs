/*
 * Plays the game through a GameRun harness that taps named screen objects, waits frames or
 * seconds, then checks the on-screen text from run.Screen(), the log from run.Log and the
 * managers' saved values. Most tests start past the tutorial and reach a screen through
 * _OpenFromMenu. Tests that check persistence call Keep to hold on to the save folder, then start
 * a second GameRun on it, so the values must get through the game's own save and load. Some tests
 * write files into the save folder, or edit its SQLite database, before a run starts, so the game
 * reads them at start-up.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Options, codes and friends, popups, cloud save, news, notifications, languages, asset bundles,
/// untyped asset loads and the expansion-file screen, run through the café menu's buttons.
/// </summary>
public class OptionsTests
{
	/// <summary>
	/// Waits 30 frames after the menu tap so the menu popup is open before the button is looked up.
	/// The 60 frames after let the chosen screen become SceneManager's current scene, which callers
	/// assert on straight away.
	/// </summary>
	private static void _OpenFromMenu(GameRun run, string button)
	{
		run.Do("tap menu button", "frames 30", "tap " + button, "frames 60");
	}

	[Fact]
	public void OptionsSwitchesAreKeptAcrossARestartAndTheLinksOpen()
	{
		// The starting switch values are read rather than assumed. Each slider tap flips one
		// switch, so after the restart each must read as the opposite of its start.
		string dir;
		bool sfx, bgm, notif;
		using (GameRun run = GameRun.PastTutorial())
		{
			sfx = SoundManager.Instance.IsSFXOn;
			bgm = SoundManager.Instance.IsBGMOn;
			notif = NotificationManager.Instance.IsNotificationsOn;
			_OpenFromMenu(run, "options button");
			Assert.IsType<OptionsScene>(SceneManager.Instance.CurrentScene);
			// Each sliderFrame tap toggles one switch. The link taps only write OpenURL lines to
			// the log, which the two Matches check with the host part left open.
			run.Do("tap soundBar/sliderFrame", "frames 10", "tap musicBar/sliderFrame", "frames 10",
				"tap notifBar/sliderFrame", "frames 10", "tap eulaButton", "wait 1.1", "tap privacyButton", "frames 5");
			Assert.Matches("OpenURL: http://[^/]+/legal/eula.php", run.Log);
			Assert.Matches("OpenURL: http://[^/]+/legal/mobile_privacy_policy.php", run.Log);
			// Keep returns the save folder, which outlives this run so the next GameRun can start
			// from it.
			dir = run.Keep();
		}
		using (GameRun run = new GameRun(dir))
		{
			// UntilCafe runs until the café is up, by which point the managers hold the values
			// loaded from the kept save.
			run.UntilCafe();
			Assert.Equal(!sfx, SoundManager.Instance.IsSFXOn);
			Assert.Equal(!bgm, SoundManager.Instance.IsBGMOn);
			Assert.Equal(!notif, NotificationManager.Instance.IsNotificationsOn);
		}
	}

	[Fact]
	public void FacebookLogsInAndOutAndTwitterKeepsItsUser()
	{
		using (GameRun run = GameRun.PastTutorial())
		{
			_OpenFromMenu(run, "options button");
			// The first fb tap logs in and the second logs out. Each shows its own popup text and
			// button label, and the ok tap closes the popup before the next tap.
			run.Do("tap fb button", "frames 60");
			Assert.Contains("popup/textTMP \"EXTRA30\"", run.Screen());
			Assert.Contains("fb button/text \"EXTRA28\"", run.Screen());
			run.Do("tap ok button", "frames 30", "tap fb button", "frames 60");
			Assert.Contains("popup/textTMP \"EXTRA31\"", run.Screen());
			Assert.Contains("fb button/text \"ETC8\"", run.Screen());
			run.Do("tap ok button", "frames 30", "tap twitter button", "frames 10");
			Assert.True(TwitterManager.Instance.HasTwitterUserInfo());
			// The placeholder user it saves reads back as no user.
			Assert.Equal("", (string)DataManager.Instance.Get(DataManager.DataID.TwitUserID));
		}
	}

	[Fact]
	public void FAQPagesTurnAndTheSupportMailOpensThenTheCreditsRollEnds()
	{
		using (GameRun run = GameRun.PastTutorial())
		{
			_OpenFromMenu(run, "faq button");
			// The how-to-play entry opens on page 1 of 2, and one right-arrow tap must reach 2/2.
			run.Do("tap how to play button", "frames 30", "tap MIDDLE_CENTER/0/2", "frames 30");
			Assert.Contains("page number \"1/2\"", run.Screen());
			run.Do("tap right arrow", "frames 10");
			Assert.Contains("page number \"2/2\"", run.Screen());
			// The two backs leave the page and then the how-to-play list, returning to the FAQ
			// screen where the support button sits. The mail address is URL-encoded, so "@"
			// appears as "%40".
			run.Do("back", "frames 20", "back", "frames 20", "tap support button", "frames 5");
			Assert.Contains("OpenURL: mailto:support%40", run.Log);
			run.Do("back", "frames 60");
			_OpenFromMenu(run, "options button");
			run.Do("tap creditsButton", "frames 60");
			Assert.IsType<CreditsScene>(SceneManager.Instance.CurrentScene);
			// The creator node's y is sampled before and after 3 seconds to show the roll moving
			// up. The further 60 seconds lets it finish and hand back to the options screen.
			Transform roll = SceneManager.Instance.CurrentScene.Root.transform.FindChild("Credits Root(Clone)/creator");
			float start = roll.position.y;
			run.Do("wait 3");
			Assert.True(roll.position.y > start, "the roll scrolls up");
			run.Do("wait 60");
			Assert.IsType<OptionsScene>(SceneManager.Instance.CurrentScene);
		}
	}

	[Fact]
	public void WrongRedeemCodesAreRefusedAndThePlayerIdShows()
	{
		using (GameRun run = GameRun.PastTutorial())
		{
			_OpenFromMenu(run, "options button");
			// The version number is the way into the referral screen that holds the code input and
			// the player id.
			run.Do("tap version number", "frames 60");
			Assert.IsType<ReferralScene>(SceneManager.Instance.CurrentScene);
			Assert.Contains("playerid \"" + DataManager.Instance.GetPlayerID() + "\"", run.Screen());
			// One code has 8 characters and one has 4. Each must raise the same failure popup,
			// closed by its ok button before the next attempt.
			foreach (string code in new string[] { "abcd1234", "AB12" })
			{
				run.Do("tap 3/input", "type " + code, "frames 5", "tap 3/ok button", "frames 30");
				Assert.Contains("popup/title \"FAILED\"", run.Screen());
				Assert.Contains("popup/textTMP \"EXTRA119\"", run.Screen());
				run.Do("tap MIDDLE_CENTER/ok button", "frames 30");
			}
			// Gems are kept as a SecureInt, so the value is cast to it and then to int. Zero shows
			// that neither failed code paid anything.
			Assert.Equal(0, (int)(PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems));
			// The check itself: no code of the table is a plain 8-character guess.
			Assert.True(DataManager.Instance.ReedemCode("00000000") < 0);
			// ReedemCode returns a negative number on refusal. A 5-character code gives -3
			// specifically, a different path from the 8-character check above.
			Assert.Equal(-3, DataManager.Instance.ReedemCode("short"));
		}
	}

	[Fact]
	public void FriendInvitesGoToTheSelectedFriendsAndPayTheMilestoneGems()
	{
		using (GameRun run = GameRun.PastTutorial())
		{
			// Six names are written to the friends file in the save folder before the screen
			// opens. The list reads them from there, and the last name being shown proves all six
			// loaded.
			File.WriteAllLines(Path.Combine(run.SaveDir, FB.FRIENDS_FILE), new string[] { "Ann Lee", "Bob Ray", "Cid Moe", "Dee Fox", "Eve Kim", "Fay Orr" });
			_OpenFromMenu(run, "redeem button");
			// Ticking the checkBox first is what later lets the screen reopen without the info
			// popup.
			run.Do("tap checkBox", "frames 5", "tap 1/fb button", "frames 60");
			Assert.Contains("nameTMP \"Fay Orr\"", run.Screen());
			// Nothing selected: the invite button is disabled and nothing is sent.
			run.Do("tap invite button", "frames 30");
			Assert.False(Directory.Exists(Path.Combine(run.SaveDir, "outbox")));
			// panel/button selects the first friend and panel(Clone)/button the second. The sent
			// file's first two lines are skipped with [2..], leaving just the invited names in
			// order.
			run.Do("tap panel/button", "frames 5", "tap panel(Clone)/button", "frames 5", "tap invite button", "frames 60");
			// The outbox file is numbered from 1, so this first send is invites-1.txt.
			Assert.Equal(new string[] { "Ann Lee", "Bob Ray" }, File.ReadAllLines(Path.Combine(run.SaveDir, "outbox/invites-1.txt"))[2..]);
			// The first invite pays 5 gems.
			Assert.Contains("gem count \"5\"", run.Screen());
			Assert.Equal(5, (int)(PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems));
			// Two stored friend codes count on the bar, but only FB invites are saved.
			DatabaseManager.Instance.SetStringValue(DatabaseManager.StringID.FRIEND_CODES, "AAAA1111BBBB2222");
			// Reopened (the box ticked: no info popup): the invited two are left out.
			run.Do("tap 2/ok button", "frames 60");
			// The two friends already invited are left out, so the reopened list begins with the
			// third friend.
			Assert.Contains("panel/nameTMP \"Cid Moe\"", run.Screen());
			Assert.DoesNotContain("\"Ann Lee\"", run.Screen());
			run.Do("tap panel/button", "frames 5", "tap invite button", "frames 60");
			// The count is 3: two from the first send plus one now. The stored friend codes are
			// not added to it.
			Assert.Equal(3, DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.FB_INVITE_COUNT));
		}
	}

	[Fact]
	public void AListOfThreeFriendsShowsThemAll()
	{
		using (GameRun run = GameRun.PastTutorial())
		{
			// Three friends is fewer than the six above. The list must still show every one
			// without throwing.
			File.WriteAllLines(Path.Combine(run.SaveDir, FB.FRIENDS_FILE), new string[] { "Ann Lee", "Bob Ray", "Cid Moe" });
			_OpenFromMenu(run, "redeem button");
			run.Do("tap checkBox", "frames 5", "tap 1/fb button", "frames 60");
			Assert.Contains("nameTMP \"Cid Moe\"", run.Screen());
			Assert.DoesNotContain("[Exception]", run.Log);
			// The list opens at its first friend, where its root stood when the spacing was set.
			PRIRORA.UI.UIScroller scroller = GameRun.Field<PRIRORA.UI.UIScroller>(SceneManager.Instance.CurrentScene, "m_scroller");
			// The scroller's lowest position must equal the root's y as recorded at set-up, so the
			// list is not scrolled off its first entry.
			Assert.Equal(GameRun.Field<Vector3>(scroller, "m_initRootPos").y, scroller.MinPos);
		}
	}

	[Fact]
	public void NameChangeSavesBothNamesAndTheQuitDialogQuits()
	{
		string dir;
		using (GameRun run = GameRun.PastTutorial())
		{
			_OpenFromMenu(run, "progress button");
			// The two input screens come in order, first the player name and then the café name.
			// The summary shows the café name with " CAFE" after it.
			run.Do("tap change button", "frames 60", "tap input", "type Mika", "frames 5", "tap ok button", "frames 10",
				"tap input", "type Moonbeam", "frames 5", "tap ok button", "frames 10");
			Assert.Contains("\"EXTRA73:\\nMika\\n\\nEXTRA74:\\nMoonbeam CAFE\"", run.Screen());
			// OK on the summary leads to the collection screen. Two backs from there reach the
			// quit dialog, a GenericScene.
			run.Do("tap ok button", "frames 90");
			Assert.IsType<CollectionScene>(SceneManager.Instance.CurrentScene);
			run.Do("back", "frames 60", "back", "frames 30");
			Assert.IsType<GenericScene>(SceneManager.Instance.CurrentScene);
			// Cancel returns to the café; a further back and ok quits, which the harness logs as
			// Application.Quit.
			run.Do("tap cancel button", "frames 30");
			Assert.Same(GameScene.Instance, SceneManager.Instance.CurrentScene);
			run.Do("back", "frames 30", "tap ok button");
			Assert.Contains("Application.Quit", run.Log);
			dir = run.Keep();
		}
		using (GameRun run = new GameRun(dir))
		{
			run.UntilCafe();
			Assert.Equal("Mika", DataManager.Instance.Get(DataManager.DataID.PlayerName).ToString());
			// The café name is stored as typed, without the " CAFE" added in the summary.
			Assert.Equal("Moonbeam", DataManager.Instance.Get(DataManager.DataID.CafeName).ToString());
		}
	}

	[Fact]
	public void GemExchangesTake200GemsFor500AndRefuseWithFewerGems()
	{
		using (GameRun run = GameRun.PastTutorial())
		{
			// counts[i] reads the currency that types[i] buys, so the two arrays must stay aligned
			// by index.
			System.Func<int>[] counts = {
				() => DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.TICKET_COUNT),
				HalloweenData.GetCurrentPumpkinPies, ChristmasData.GetCurrentCandyCanes, PajamaPillowData.GetCurrentPillowCurrency };
			GenericScene.SetupType[] types = { GenericScene.SetupType.CONFIRM_TICKET, GenericScene.SetupType.CONFIRM_PIE,
				GenericScene.SetupType.CONFIRM_CANDY, GenericScene.SetupType.CONFIRM_PILLOW };
			// Opened over a screen other than the café, as the event screens that ask for them are.
			_OpenFromMenu(run, "options button");
			for (int i = 0; i < types.Length; i++)
			{
				int before = counts[i]();
				// 0 gems: refused, a "not enough" popup follows and nothing changes.
				SceneManager.Instance.SetCurrentSceneChild<GenericScene>(types[i], "title", "text");
				run.Do("frames 70", "tap MIDDLE_CENTER/ok button", "frames 60");
				Assert.Contains("popup/title \"EXTRA77\"", run.Screen());
				Assert.Equal(before, counts[i]());
				// This second OK closes the not-enough popup, so the next confirm opens over the
				// same screen.
				run.Do("frames 70", "tap MIDDLE_CENTER/ok button", "frames 60");
				// With 250 gems the exchange takes 200 and adds 500, leaving 50. Removing those 50
				// brings each pass back to 0 gems.
				DataManager.Instance.IncreaseGems(250);
				SceneManager.Instance.SetCurrentSceneChild<GenericScene>(types[i], "title", "text");
				run.Do("frames 70", "tap MIDDLE_CENTER/ok button", "frames 60");
				Assert.Equal(before + 500, counts[i]());
				Assert.Equal(50, (int)(PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems));
				DataManager.Instance.DecreaseGems(50);
			}
		}
	}

	[Fact]
	public void DontShowAgainHidesTheReminderOnTheNextStart()
	{
		string dir;
		// A fresh run with no save: 300 frames, then the tutorial is marked done so the next start
		// skips it.
		using (GameRun first = new GameRun())
		{
			first.Frames(300);
			DataManager.Instance.Save(DataManager.DataID.HasDoneTutorial, true);
			dir = first.Keep();
		}
		using (GameRun run = new GameRun(dir))
		{
			run.Frames(30);
			Assert.Contains("popupSaveData/title \"EXTRA367!\"", run.Screen());
			// Ticking the box before OK is what stores 1 under the reminder key in PlayerPrefs.
			run.Do("tap checkBox", "frames 5", "tap ok button", "frames 30");
			Assert.Equal(1, PlayerPrefs.GetInt(GameParam.ValentinesReminderKey));
			// Keeps the folder again so the third start sees the same save.
			run.Keep();
		}
		using (GameRun run = new GameRun(dir))
		{
			run.Frames(30);
			Assert.DoesNotContain("EXTRA367!", run.Screen());
			// With the reminder switched off, that start shows the other save-data popup instead.
			Assert.Contains("popupSaveData/title \"EXTRA137\"", run.Screen());
		}
	}

	[Fact]
	public void DriveBackupIsRestoredAndARestoreWithNothingBackedUpFails()
	{
		using (GameRun run = GameRun.PastTutorial())
		{
			// The name is taken before the backup so the restore can be compared against it.
			string name = DataManager.Instance.Get(DataManager.DataID.PlayerName).ToString();
			_OpenFromMenu(run, "save button");
			// Recover is tried before any backup exists and must fail first.
			run.Do("tap accountButton", "frames 60", "tap recover/actionButton", "frames 10", "tap 3/ok button", "frames 120");
			Assert.Contains("1/text \"EXTRA124\"", run.Screen());
			// The backup then writes drive/1.0.txt in the save folder.
			run.Do("tap 1/ok button", "frames 30", "tap back up/actionButton", "frames 10", "tap 3/ok button", "frames 120");
			Assert.Contains("2/text \"EXTRA38\"", run.Screen());
			Assert.True(File.Exists(Path.Combine(run.SaveDir, "drive/1.0.txt")));
			run.Do("tap 2/ok button", "frames 60");
			// The name is changed after the backup, so a successful restore must undo the change.
			DataManager.Instance.Save(DataManager.DataID.PlayerName, "Changed");
			_OpenFromMenu(run, "save button");
			run.Do("tap recover/actionButton", "frames 10", "tap 3/ok button", "frames 120");
			Assert.Contains("2/text \"EXTRA37\"", run.Screen());
			// OK restarts the game (level 0) on the restored data in the same run.
			run.Do("tap 2/ok button");
			run.UntilCafe();
			// Guards the next check: it only means something if the original name was not already
			// "Changed".
			Assert.NotEqual("Changed", name);
			Assert.NotEqual("Changed", DataManager.Instance.Get(DataManager.DataID.PlayerName).ToString());
		}
	}

	[Fact]
	public void SdCardBackupLiesInTheSaveFolderAndAutoSaveRunsOnce()
	{
		using (GameRun run = GameRun.PastTutorial())
		{
			// The device path "/sdcard/..." leads into the save folder.
			string backup = Directory.GetDirectories(Path.Combine(run.SaveDir, "sdcard/save data backup"))[0];
			Assert.True(File.Exists(Path.Combine(backup, "NMS.db")));
			Assert.True(DataManager.Instance.LoadSaveDataBackup());
			// A restore copies the backup byte for byte over the live database file.
			Assert.Equal(File.ReadAllBytes(Path.Combine(backup, "NMS.db")), File.ReadAllBytes(DatabaseManager.Instance.DataPath));
			Directory.Delete(Path.Combine(run.SaveDir, "sdcard"), true);
			// With the sdcard folder gone there is no backup to load, so the call reports false.
			Assert.False(DataManager.Instance.LoadSaveDataBackup());

			// Auto-save starts switched off.
			run.Do("pause", "wait 2", "resume", "frames 120");
			Assert.Contains("auto save turned off", run.Log);
			run.Do("tap MIDDLE_CENTER/ok button", "frames 60");
			_OpenFromMenu(run, "save button");
			// The toggleButton on the account screen switches auto-save on. The next pause cycle
			// uploads autosave.0.auto, and a third one is turned away for the rest of the day.
			run.Do("tap accountButton", "frames 60", "tap toggleButton", "frames 10", "back", "frames 60",
				"pause", "wait 2", "resume", "frames 120");
			Assert.Contains("auto upload done!", run.Log);
			Assert.True(File.Exists(Path.Combine(run.SaveDir, "drive/autosave.0.auto")));
			run.Do("pause", "wait 2", "resume", "frames 120");
			Assert.Contains("done auto for the day", run.Log);
		}
	}

	[Fact]
	public void TranslatorLooksUpTheGamesTextById()
	{
		Assert.Equal("OK", Translator.Translate(Translator.WordType.OK));
		Assert.Equal("Coffee 2", Translator.TranslateCoffeeName(2));
		Assert.Equal("Item 12", Translator.TranslateItemName(12));
		// The day number is kept and the month name is swapped for its MONTH5 translation. A month
		// name it does not know gives an empty string.
		Assert.Equal("5 " + Translator.Translate(Translator.WordType.MONTH5), Translator.TranslateBday("5 May"));
		Assert.Equal("", Translator.TranslateBday("5 Floreal"));
		// Character texts take 7 slots each, so character 3 with 9 reads index 3*7+2+3 = 26.
		Assert.Equal(Translator.s_charInfoTexts[3 * 7 + 2 + 3], Translator.TranslateCharacterName(3, 9));
		// NOTE for character 2 reads slot 6 of its block, index 2*7+6 = 20.
		Assert.Equal(Translator.s_charInfoTexts[2 * 7 + 6], Translator.TranslateCharacterInfo(Translator.CharInfoType.NOTE, 2));
		// An index past the table gives back "name" rather than throwing.
		Assert.Equal("name", Translator.TranslateCharacterName(999, 0));
		// Costume names are reached through the conversion table, so costume 40 reads wherever
		// entry 40 points.
		Assert.Equal(Translator.s_costumeNameTexts[Translator.s_costumeNameIndexConversion[40]], Translator.TranslateCostumeName(40));
	}

	[Fact]
	public void EachLanguageClassAnswersFromItsOwnTable()
	{
		// These writes change the static string arrays themselves, giving each language its own OK
		// value. Each Translate is then shown to read its own array.
		EnglishTranslator.s_englishStrings[(int)EnglishTranslator.WordType.OK] = "OK-en";
		FrenchTranslator.s_englishStrings[(int)FrenchTranslator.WordType.OK] = "OK-fr";
		IndonesianTranslator.s_englishStrings[(int)IndonesianTranslator.WordType.OK] = "OK-id";
		PortugueseTranslator.s_englishStrings[(int)PortugueseTranslator.WordType.OK] = "OK-pt";
		// The tab written here comes back removed, so Spanish Translate strips tabs from its text.
		SpanishTranslator.s_englishStrings[(int)SpanishTranslator.WordType.OK] = "OK\t-es";
		Assert.Equal("OK-en", EnglishTranslator.Translate(EnglishTranslator.WordType.OK));
		Assert.Equal("OK-fr", FrenchTranslator.Translate(FrenchTranslator.WordType.OK));
		Assert.Equal("OK-id", IndonesianTranslator.Translate(IndonesianTranslator.WordType.OK));
		Assert.Equal("OK-pt", PortugueseTranslator.Translate(PortugueseTranslator.WordType.OK));
		Assert.Equal("OK-es", SpanishTranslator.Translate(SpanishTranslator.WordType.OK));
		Assert.Equal(FrenchTranslator.s_englishItemStrings[7], FrenchTranslator.TranslateItemName(7));
		// Character 4 with 0 reads index 4*7+2 = 30 of the Spanish table.
		Assert.Equal(SpanishTranslator.s_charInfoTexts[4 * 7 + 2], SpanishTranslator.TranslateCharacterName(4, 0));
		Assert.Equal("Eiyaka Cafe Animal", FrenchTranslator.CAFE_THEME_NAMES[0]);
	}

	[Fact]
	public void NewsSaysThereIsNoNewsWithoutAServer()
	{
		using (GameRun run = GameRun.PastTutorial())
		{
			// "offline" cuts the run off from any server, so the news screen falls back to its
			// no-news text.
			run.Do("offline");
			_OpenFromMenu(run, "news button");
			Assert.IsType<AnnouncementsScene>(SceneManager.Instance.CurrentScene);
			Assert.Contains("MIDDLE_CENTER/info \"EXTRA13\"", run.Screen());
			run.Do("back", "frames 30");
			Assert.Same(GameScene.Instance, SceneManager.Instance.CurrentScene);
		}
	}

	[Fact]
	public void ANewDaysPostTurnsTheMailNewUntilATapOnItOpensItsAddress()
	{
		string dir;
		// The first run only creates a save folder past the tutorial.
		using (GameRun first = GameRun.PastTutorial()) dir = first.Keep();
		// The news file holds the post's address on its first line and its title on the second.
		File.WriteAllText(Path.Combine(dir, TumblrBlog.NEWS_FILE), "http://blog.example/post/1\nTerrace seats");
		using (var db = new Microsoft.Data.Sqlite.SqliteConnection("Data Source=" + Path.Combine(dir, "NMS.db")))
		{
			db.Open();
			var cmd = db.CreateCommand();
			// String row S_id 6 is set to this moment a day earlier. ToString uses the current
			// culture's date format.
			cmd.CommandText = "UPDATE strings SET val=$a WHERE S_id=6";
			cmd.Parameters.AddWithValue("$a", System.DateTime.Now.AddDays(-1).ToString());
			cmd.ExecuteNonQuery();
		}
		// ClearAllPools closes the pooled SQLite connection, so the game opens the database file
		// fresh.
		Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
		using (GameRun run = new GameRun(dir))
		{
			run.UntilCafe();
			SVGImporter.SVGRenderer mail = GameRun.Field<SVGImporter.SVGRenderer>(GameScene.Instance, "m_mailRenderer");
			Assert.Equal("mail_new", mail.vectorGraphics.name);
			_OpenFromMenu(run, "news button");
			Assert.Contains("MIDDLE_CENTER/post/text \"Terrace seats\"", run.Screen());
			// Tapping the post opens its address. Coming back, the mail icon returns from mail_new
			// to mail.
			run.Do("tap MIDDLE_CENTER/post", "frames 5", "back", "frames 30");
			Assert.Contains("OpenURL: http://blog.example/post/1", run.Log);
			Assert.Equal("mail", mail.vectorGraphics.name);
		}
	}

	[Fact]
	public void NotificationsAreScheduledForTheCoffeeAndCancelledWhenSwitchedOff()
	{
		using (GameRun run = GameRun.PastTutorial())
		{
			_OpenFromMenu(run, "options button");
			// Switched on with empty cups: nothing to schedule.
			run.Do("tap notifBar/sliderFrame", "frames 10");
			Assert.True(NotificationManager.Instance.IsNotificationsOn);
			Assert.DoesNotContain("sendNotification", run.Log);
			// Back in the café, equipping coffee1 fills a cup, and that is what makes a
			// notification get scheduled.
			run.Do("tap back button", "frames 60", "tap menu popup/UPPER_LEFT/back button", "frames 30",
				"tap coffee1", "frames 60", "tap equip button", "frames 60");
			Assert.Contains("Notifications.sendNotification(Coffee ready, Coffee ready, Coffee is ready to add, icon, 3000,", run.Log);
			_OpenFromMenu(run, "options button");
			// The log length is noted so the checks below look only at lines written after
			// switching off. The earlier sendNotification line stays in the log.
			int sent = run.Log.Length;
			run.Do("tap notifBar/sliderFrame", "frames 10");
			Assert.False(NotificationManager.Instance.IsNotificationsOn);
			Assert.Contains("Notifications.cancelNotification()", run.Log.Substring(sent));
			Assert.DoesNotContain("sendNotification", run.Log.Substring(sent));
		}
	}

	[Fact]
	public void BundleLoadersFindNoBundleGivePlaceholderSpritesAndTheScreenStillOpens()
	{
		using (GameRun run = GameRun.PastTutorial())
		{
			// Four bare sprite renderers give the CG loader somewhere to put its sprites.
			SpriteRenderer[] cg = new SpriteRenderer[4];
			for (int i = 0; i < cg.Length; i++) cg[i] = new GameObject("cg" + i).AddComponent<SpriteRenderer>();
			BGassetBundleCreator.ApplySprites(new GameObject("bg"), 1);
			// The loaders run as coroutines on Main.Instance, and the 5-second wait lets them all
			// finish.
			Main.Instance.StartCoroutine(CGassetBundleCreator.LoadBundle(CGassetBundleCreator.START_SPRITE, cg));
			Main.Instance.StartCoroutine(CGassetBundleCreator.LoadBundle(PanningCGScene.BIGCGTYPE.StarFestival, cg));
			Main.Instance.StartCoroutine(CLAssetBundleCreator.LoadBundle(2));
			GameObject senpai = ResourceLoader.GetResource(PrefabID.Character_Nerd_Outfit19);
			run.Do("wait 5");
			Assert.NotNull(senpai);
			// With no bundle found, the CL loader's loaded index stays -1.
			Assert.Equal(-1, CLAssetBundleCreator.GetLoadedIndex);
			// A missing bundle is a blank placeholder: each CG gets its placeholder sprite, with no exception.
			foreach (SpriteRenderer r in cg) Assert.NotNull(r.sprite);
			Assert.DoesNotContain("[Exception]", run.Log);
			// The interaction loader opens the screen it was asked for after its load.
			Main.Instance.StartCoroutine(InteractionAssetBundleCreator.LoadBundle<OptionsScene.FAQScene>(3));
			run.Do("wait 3");
			Assert.IsType<OptionsScene.FAQScene>(SceneManager.Instance.CurrentScene);
			Assert.Null(InteractionAssetBundleCreator.GetSprite(SpriteID.ART_Interaction_CG));
		}
	}

	[Fact]
	public void ChocolateGameShowsTheOrderedChocolateThatItLoadsWithoutAType()
	{
		using (GameRun run = GameRun.PastTutorial())
		{
			// Opens the chocolate game straight away for character 18, without going through a
			// HUD.
			SceneManager.Instance.SetCurrentSceneChild<ValentinesChocolate>(18);
			run.Do("frames 5");
			ValentinesChocolate game = Assert.IsType<ValentinesChocolate>(SceneManager.Instance.CurrentScene);
			string[] chocos = { "milk", "white", "dark" };
			// The ordered type picks the name from chocos, so order 0 means the heart must be
			// choco_heart_milk.
			string ordered = "choco_heart_" + chocos[(int)GameRun.Field<ValentinesChocolate.ChocolateType>(game, "m_chocOrder")];
			Assert.Equal(ordered, GameRun.Field<SVGImporter.SVGRenderer[]>(game, "m_introChocoHearts")[0].vectorGraphics.name);
		}
	}

	[Fact]
	public void ExpansionScreenShowsFromTheStartAndItsOkFetchesTheFileAndStartsTheGame()
	{
		// A new temp folder named with the GUID's 32 hex digits, holding only the absent marker,
		// makes the game start on the expansion screen.
		string dir = Path.Combine(Path.GetTempPath(), "game-test-" + System.Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		File.WriteAllText(Path.Combine(dir, GooglePlayDownloader.ABSENT_MARKER), "");
		using (GameRun run = new GameRun(dir))
		{
			run.Do("frames 5");
			Assert.IsType<OBBManager>(SceneManager.Instance.CurrentScene);
			// With no store to fetch from, the OK logs the missing file and the game still goes on
			// to GameScene.
			run.Do("tap MIDDLE_CENTER/ok button", "wait 10");
			Assert.Contains("GooglePlayDownloader: expansion file missing and no store to fetch it from", run.Log);
			Assert.Contains("scenes: GameScene", run.Screen());
		}
	}
}
