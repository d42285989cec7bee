/*
 * Job tests for the screens and services (JOBS.md 11, 12, 14-26): each plays its job from the start
 * the README's way and fails when that job breaks.
 */
using System;
using System.IO;
using System.Linq;
using ELDETEC;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Walks the menus, dialogs and outside services. It reads the current scene from SystemManager and
/// outside calls, such as opened links, shares and captures, from World.Log.
/// </summary>
public class JobsScreenTests : GameTest
{
	/// <summary>
	/// Returns a translation with its newlines written as \n, the same form shownText returns, so
	/// the two compare directly.
	/// </summary>
	static string text(string key) { return TranslateManager.Instance.GetText(key).Replace("\n", "\\n"); }

	static EScene scene { get { return SystemManager.Instance.CurrScene; } }

	/// <summary>
	/// Taps, then allows one second for the screen's transition.
	/// </summary>
	static void tap(string name)
	{
		Player.Tap(name);
		Player.Wait(1f);
	}

	/// <summary>
	/// Presses the back key, waits, and checks the scene it leads to.
	/// </summary>
	static void back(EScene expected)
	{
		Player.Back();
		Player.Wait(1f);
		Assert.Equal(expected, scene);
	}

	/// <summary>
	/// Matches a whole log line, not a substring.
	/// </summary>
	static bool logged(string line) { return World.Log.Contains(line); }

	// Waits for the ad ship to sail into the middle of the screen.
	static void sailIn()
	{
		var ship = find<AdShipController>().transform;
		// Waits at most 100 half-seconds, 50 seconds in all, for the ship's x to reach 150 or
		// less. The loop ends without failing if it never does.
		for (int i = 0; i < 100 && ship.localPosition.x > 150f; i++)
		{
			Player.Wait(0.5f);
		}
	}

	// Ends the game as the settled stock does: 100,000 people or the deadline passed, up to the continue screen.
	static void finish(bool goal)
	{
		// A goal finish sets the population to cGoalPopulation; otherwise the day is set to 16,
		// past the level-1 deadline of day 15.
		if (goal)
		{
			CityResources.Instance.Population = CityResources.cGoalPopulation;
		}
		else
		{
			GameVariables.Instance.SetTurn(16);
		}
		Player.ContextMenu("GameSceneManager", "RequestJudgeFinish");
		// Four seconds cover the finish effect before the continue panel's message is read.
		Player.Wait(4f);
		Assert.Equal(text(goal ? "5101" : "5100"), shownText("ContinueMessage"));
	}

	// Declines to continue and waits for the result screen's buttons and tips.
	static void toResult()
	{
		tap("ContinueNoButton");
		Player.Wait(4f);
	}

	[Fact]
	public void ContinueWatchesAVideoToPlayOnOrDeclinesToTheResult()
	{
		start();
		// Three rounds, each starting over: play on after the goal, play on after the deadline,
		// and decline.
		finish(true);
		tap("ContinueYesButton");
		Assert.True(logged("AdListener: reward video watched to its end"));
		Assert.False(shown("ContinuePanel"));
		// After the video the 100,000-people finish is ignored, so a new judgement must not end
		// the game.
		Assert.True(GameVariables.Instance.IsIgnore100000people);
		Player.ContextMenu("GameSceneManager", "RequestJudgeFinish");
		Player.Wait(1f);
		Assert.False(shown("FinishedTextEffect"));

		start();
		finish(false);
		tap("ContinueYesButton");
		// Playing on past the deadline hides the deadline text and stops the overTurn finish.
		Assert.True(GameVariables.Instance.IsIgnoreDeadline);
		Assert.False(shown("DeadlineText"));
		Player.ContextMenu("GameSceneManager", "RequestJudgeFinish");
		Player.Wait(1f);
		Assert.False(shown("FinishedTextEffect"));

		start();
		finish(false);
		toResult();
		Assert.False(shown("ContinuePanel"));
		Assert.True(shown("ResultPanel"));
	}

	[Fact]
	public void ResultShowsTheScoreCreditsDiamondsDoubledAndRetries()
	{
		World.Reset();
		PlayerPrefs.SetInt(PrefKeys.purchaseProduct0, 1);	// as a completed no-ads purchase writes it
		start();
		finish(true);
		toResult();
		Assert.Equal("100000", shownText("ResultScoreText"));
		Assert.Equal("Legendary City", shownText("ResultRankText"));
		Assert.Equal("Day 1", shownText("ResultDayText"));
		// 100,000 people convert to 320 diamonds, and with the purchase flag set the credit is
		// doubled to 640.
		int diamond = CityResources.Instance.CalcPopulationToDiamond();
		Assert.Equal(320, diamond);
		Assert.Equal(diamond * 2, GameVariables.Instance.NumDiamond);
		Assert.True(shown("TipsText"));
		Assert.Equal(text("4001"), shownText("DialogMessage"));	// a review is asked for at 100,000 people
		tap("DialogYesButton");
		Assert.True(logged("OpenURL: market://details?id=" + Config.androidAppId));
		tap("ResultRewardButton");
		// The reward video doubles the credit once more, to 1280 in all, and its button then
		// hides.
		Assert.Equal(diamond * 4, GameVariables.Instance.NumDiamond);
		Assert.False(shown("ResultRewardButton"));
		tap("ResultRetryButton");
		Assert.False(shown("ResultPanel"));
		Assert.True(CityResources.Instance.Population < CityResources.cGoalPopulation);
		// Retry counts as the second play.
		Assert.Equal(2, PlayerPrefs.GetInt(PrefKeys.playCount));
		try
		{
			// The second result is read in Japanese; the finally block restores English for the
			// tests that follow.
			Config.ChangeLanguage(SystemLanguage.Japanese);
			finish(false);
			toResult();
			Assert.Equal("集落", shownText("ResultRankText"));
		}
		finally
		{
			Config.ChangeLanguage(SystemLanguage.English);
		}
	}

	[Fact]
	public void StoreSellsBuildingsForDiamondsAndSwitchesThemOnTheField()
	{
		start();
		tap("MenuButton");
		tap("MenuStoreButton");
		start();	// the scene loaded a second time builds its list again
		board.PutBlockOn(2, 2, EBlockType.house, 2, 4);
		GameVariables.Instance.AddNumDiamond(150);
		tap("MenuButton");
		tap("MenuStoreButton");
		var products = (StoreProductController[])field(StoreSceneManager.Instance, "productCtrls");
		// The store holds 36 products, each showing the price from its BuildingData entry.
		Assert.Equal(36, products.Length);
		Assert.All(products, p => Assert.Equal(BuildingData.Datas[(int)field(p, "productId")].price.ToString(), ((Text)field(p, "priceText")).text));
		Assert.Equal("150", shownText("StoreDiamondText"));

		var house = products[0];
		// The first product is building 40. Buying it with 150 diamonds leaves 50, so it costs
		// 100.
		Assert.Equal(40, (int)field(house, "productId"));
		tap((Component)field(house, "button"));
		Assert.Equal(text("2150"), shownText("DialogMessage"));
		tap("DialogYesButton");
		Assert.Equal(50, GameVariables.Instance.NumDiamond);
		var icon = (Image)field(board.GetFieldState(2, 2), "typeIconImage");
		// The bought building's sprite replaces the level-2 house's icon on the field, and its
		// toggle brings back the sprite of entry 2.
		Assert.Same(BuildingData.Datas[40].sprite, icon.sprite);
		tap((Component)field(house, "toggleButton"));
		Assert.Same(BuildingData.Datas[2].sprite, icon.sprite);

		// 50 diamonds buy nothing more: the dialog only tells so
		products[1].GoToPurchaseDialog();	// its buy button is switched off
		Player.Wait(0.5f);
		Assert.Equal(text("2151"), shownText("DialogMessage"));
		tap("DialogYesButton");
		Assert.Equal(50, GameVariables.Instance.NumDiamond);
		Assert.False(GameVariables.Instance.IsBuildingOpen(41));

		Assert.Equal("$1.99", shownText("StoreNoAdsPriceText"));
		tap("StoreNoAdsButton");
		StoreSceneManager.Instance.RestorePurchases();	// its button stays hidden
		// Neither the tap nor restoring purchases marks the no-ads purchase, and the price text
		// stays.
		Assert.False(GameVariables.Instance.IsPurchasedNoAdsAndTwice);
		Assert.Equal("$1.99", shownText("StoreNoAdsPriceText"));
	}

	[Fact]
	public void DictionaryShowsAllBuildingsAndCountsTheOpenedOnes()
	{
		start();
		tap("MenuButton");
		tap("MenuDictionaryButton");
		start();	// the scene loaded a second time builds its list again
		// Building 50 is opened before the list is built, so its item must show as opened.
		GameVariables.Instance.SetBuildingOpen(50, true);
		tap("MenuButton");
		tap("MenuDictionaryButton");
		var items = (DictionaryItemController[])field(DictionarySceneManager.Instance, "itemCtrls");
		Assert.Equal(76, items.Length);
		// Counts the opened buildings over all 76 ids. At least two must be open, and at most 75
		// since 51 stays closed.
		int opened = Enumerable.Range(0, 76).Count(GameVariables.Instance.IsBuildingOpen);
		Assert.InRange(opened, 2, 75);
		Assert.True(items[50].IsOpened);
		Assert.False(items[51].IsOpened);
		Assert.Equal(opened + "/76", shownText("DictionaryCountText"));
		// Every item draws its image, which appears as one line of the printed screen.
		Assert.Equal(76, Player.PrintScreen().Split('\n').Count(l => l.Contains("DictionaryItem(Clone)/BuildingImage")));
	}

	[Fact]
	public void TutorialListsEightTitlesOpensOneAndGoesBack()
	{
		start();
		tap("MenuButton");
		tap("MenuTutorialButton");
		var titles = find<TutorialSceneManager>().GetComponentsInChildren<TutorialSelectButton>();
		// Eight titles; the third opens the contents scene showing page 2's text and not page 1's.
		Assert.Equal(8, titles.Length);
		Assert.Equal(text("1552"), ((Text)field(titles[2], "text")).text);
		tap(titles[2]);
		Assert.Equal(EScene.tutorialContents, scene);
		Assert.Equal(text("1562"), shownText("Tutorial2/Text"));
		Assert.False(shown("Tutorial1/Text"));
		tap("TutorialContentsBackButton");
		Assert.False(shown("TutorialContentsPanel"));
		Assert.True(shown("TutorialSelectPanel"));
		tap("TutorialBackButton");
		Assert.False(shown("TutorialSelectPanel"));
		Assert.Equal(EScene.menu, scene);
	}

	[Fact]
	public void LicenceScreensShowTheirTextsAndGoBackToTheMenu()
	{
		start();
		tap("MenuButton");
		foreach (var page in new[] { "Credit", "NotationCommercial", "NotationFund" })
		{
			// The title is read from the menu button's label before tapping; the licence page must
			// show the same title.
			var title = shownText("Menu" + page + "Button/Label");
			tap("Menu" + page + "Button");
			Assert.Equal(EScene.license, scene);
			Assert.Equal(title, shownText("LicenseTitle"));
			Assert.NotEmpty(shownText("LicenseContent"));
			tap("LicenseBackButton");
			Assert.False(shown("LicensePanel"));
			Assert.Equal(EScene.menu, scene);
		}
	}

	[Fact]
	public void MenuOpensClosesAndRetries()
	{
		start();
		tap("MenuButton");
		Assert.True(shown("MenuPanel"));
		Assert.Equal(EScene.menu, scene);
		tap("MenuCloseButton");
		Assert.False(shown("MenuPanel"));
		Assert.Equal(EScene.game, scene);
		board.PutBlockOn(2, 2, EBlockType.house, 0, 1);
		GameVariables.Instance.SetTurn(5);
		tap("MenuButton");
		// Retry from the menu clears the board and resets the day counter to day 1.
		tap("MenuRetryButton");
		Assert.False(shown("MenuPanel"));
		Assert.Null(board.GetFieldState(2, 2));
		Assert.Equal("Day 1", shownText("TurnText"));
	}

	[Fact]
	public void BackKeyLeavesEachScreenOfTheMenu()
	{
		start();
		GameVariables.Instance.AddNumDiamond(100);
		tap("MenuButton");
		tap("MenuStoreButton");
		// Opens building 40's purchase dialog while 100 diamonds are available.
		tap((Component)field(((StoreProductController[])field(StoreSceneManager.Instance, "productCtrls"))[0], "button"));
		Assert.Equal(EScene.storeItemDialog, scene);
		// Back from the dialog counts as declining, so building 40 stays closed.
		back(EScene.store);
		Assert.False(shown("DialogPanel"));
		Assert.False(GameVariables.Instance.IsBuildingOpen(40));
		back(EScene.menu);
		Assert.False(shown("StorePanel"));
		tap("MenuDictionaryButton");
		back(EScene.menu);
		Assert.False(shown("DictionaryPanel"));
		tap("MenuTutorialButton");
		// Opens the first tutorial so that back can be checked from its contents too.
		tap(find<TutorialSceneManager>().GetComponentsInChildren<TutorialSelectButton>()[0]);
		back(EScene.tutorial);
		Assert.False(shown("TutorialContentsPanel"));
		back(EScene.menu);
		Assert.False(shown("TutorialSelectPanel"));
		tap("MenuCreditButton");
		back(EScene.menu);
		Assert.False(shown("LicensePanel"));
		// Each back steps out one screen; from the menu it returns to the game.
		back(EScene.game);
		Assert.False(shown("MenuPanel"));
	}

	[Fact]
	public void BackKeyAsksToQuitTheGameAndTheResultAndClosesTheAdShipDialog()
	{
		start();
		// Back in the game opens the quit dialog instead of quitting, and a second back closes it.
		back(EScene.quit);
		Assert.Equal(text("4000"), shownText("DialogMessage"));
		back(EScene.game);
		Assert.False(shown("DialogPanel"));

		sailIn();
		tap("AdShip");
		Assert.Equal(EScene.adship, scene);
		// Back on the ad ship's dialog pays no diamonds.
		back(EScene.game);
		Assert.False(shown("DialogPanel"));
		Assert.Equal(0, GameVariables.Instance.NumDiamond);

		finish(false);
		toResult();
		back(EScene.quit);
		tap("DialogNoButton");
		// No keeps the app running. The next back asks again, and Yes quits.
		back(EScene.quit);
		Assert.False(World.IsQuit);
		tap("DialogYesButton");
		Assert.True(World.IsQuit);
	}

	[Fact]
	public void AdShipComesAfterItsWaitAndGivesDiamondsForAVideo()
	{
		start();
		var ship = find<AdShipController>().transform;
		// After 25 seconds the ship is still at its waiting place, x = 1500.
		Player.Wait(25f);
		Assert.Equal(1500f, ship.localPosition.x);
		sailIn();
		tap("AdShip");
		Assert.Equal(text("2200"), shownText("DialogMessage"));
		float x = ship.localPosition.x;
		tap("DialogNoButton");
		// Declining lets the ship sail on by more than 200 without paying.
		Assert.True(ship.localPosition.x < x - 200f, "sails on");
		Assert.Equal(0, GameVariables.Instance.NumDiamond);
		tap("AdShip");
		tap("DialogYesButton");
		// Watching pays 300 diamonds and sends the ship back to x = 1500.
		Assert.Equal(300, GameVariables.Instance.NumDiamond);
		Assert.Equal(1500f, ship.localPosition.x);
	}

	[Fact]
	public void ShareCapturesWithoutTheHiddenGroupsAndSharesThePopulation()
	{
		start();
		CityResources.Instance.Population = 1234;
		finish(false);
		toResult();
		// Taps without a wait, so the screen can be read while the capture runs.
		Player.Tap("ResultShareButton");
		var capture = World.Log.Last(l => l.StartsWith("CaptureScreenshot: "));
		Assert.StartsWith("CaptureScreenshot: " + Application.persistentDataPath, capture);
		Assert.EndsWith("_ss.png", capture);
		// The retry button and the secretary are hidden for the capture and come back two frames
		// later.
		Assert.False(shown("ResultRetryButton"));
		Assert.False(shown("TipsSecretary"));
		Player.Frame(2);
		Assert.True(shown("ResultRetryButton"));
		Assert.True(shown("TipsSecretary"));
		Assert.Contains("1234 people city", World.Log.Last(l => l.StartsWith("Share: ")));
		// GAME_LANGUAGE is saved here and restored in finally, so the switch to Japanese share
		// text stays inside this block.
		var language = Environment.GetEnvironmentVariable("GAME_LANGUAGE");
		try
		{
			Environment.SetEnvironmentVariable("GAME_LANGUAGE", "Japanese");
			find<ShareButton>().ClickCallback();
			find<ShareButton>().ClickCallback();	// a second tap before the first capture is done
			Player.Frame(3);
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_LANGUAGE", language);
		}
		Assert.Contains("1234人都市を作ったよ", World.Log.Last(l => l.StartsWith("Share: ")));
		// After the double tap the retry button is shown again.
		Assert.True(shown("ResultRetryButton"));
	}

	[Fact]
	public void RatingAndStoreLinksOpenTheStorePage()
	{
		start();
		tap("MenuButton");
		tap("MenuRatingButton");
		tap("MenuAppStoreLinkButton");
		// Expects exactly two store-page openings in the log: one from the rating button and one
		// from the store link.
		Assert.Equal(2, World.Log.Count(l => l == "OpenURL: market://details?id=YOUR_ANDROID_APP_ID"));
	}

	[Fact]
	public void AFinishedGameIsSentAndTheContextMenuWritesEachRecord()
	{
		World.Reset();
		// Forty earlier plays make this play number 41, as its file name and second line show.
		PlayerPrefs.SetInt(PrefKeys.playCount, 40);
		start();
		finish(false);
		toResult();
		var folder = Path.Combine(dataPath, "Tools", "PlayRecords");
		Directory.CreateDirectory(folder);
		var cwd = Directory.GetCurrentDirectory();
		try
		{
			// ReceivePlayRecord runs with dataPath as the current directory so its record lands in
			// the folder created above. The original directory is restored even if the call
			// throws.
			Directory.SetCurrentDirectory(dataPath);
			Player.ContextMenu("PlayRecordManager", "ReceivePlayRecord");
		}
		finally
		{
			Directory.SetCurrentDirectory(cwd);
		}
		Assert.True(logged("Complete writePlayRecord"));
		Assert.Equal(PlayRecordManager.EReceiveState.succeeded, PlayRecordManager.Instance.ReceiveState);
		var lines = File.ReadAllLines(Path.Combine(folder, SystemInfo.deviceUniqueIdentifier + "41.csv"));
		// Expects 9 + 140 + 2 = 151 lines. The first four hold the device id, 41, 0 and the
		// population, and index 8 holds the overTurn finish reason as a number.
		Assert.Equal(9 + 20 * 7 + 2, lines.Length);
		Assert.Equal(new[] { SystemInfo.deviceUniqueIdentifier, "41", "0", CityResources.Instance.Population.ToString() }, lines.Take(4));
		Assert.Equal(((int)EFinishReason.overTurn).ToString(), lines[8]);
	}

	[Fact]
	public void TipsOpenAndCloseOnTheSecretaryAndRotateAcrossLaunches()
	{
		start();
		finish(false);
		toResult();
		Assert.Equal(text("2510"), shownText("TipsText"));	// after the deadline
		tap("TipsSecretary");
		Assert.False(shown("TipsText"));
		tap("TipsSecretary");
		// Reopening the secretary shows tip key 2500; on the next launch the same steps show 2509.
		Assert.Equal(text("2500"), shownText("TipsText"));
		start();
		finish(false);
		toResult();
		tap("TipsSecretary");
		tap("TipsSecretary");
		Assert.Equal(text("2509"), shownText("TipsText"));
	}

	[Fact]
	public void TenTapsOnTheExhibitionAreaDeleteTheSave()
	{
		start();
		GameVariables.Instance.AddNumDiamond(100);
		// Nine taps must not ask anything yet; the tenth tap opens the dialog.
		for (int i = 0; i < 9; i++)
		{
			Player.Tap("ExhibitionArea");
		}
		Player.Wait(0.5f);
		Assert.False(shown("DialogPanel"));
		tap("ExhibitionArea");
		Assert.Equal("セーブを削除しますか？", shownText("DialogMessage"));
		tap("DialogYesButton");
		// Yes deletes the save: the 100 diamonds are gone and the introduction shows again on the
		// next launch.
		Assert.Equal(0, GameVariables.Instance.NumDiamond);
		start(false);
		Player.Wait(1f);
		Assert.True(shown("IntroductionPanel"));
	}

	[Fact]
	public void HouseLibraryPiecesWork()
	{
		// The calls no screen makes, from the library's example
		var output = new StringWriter();
		var console = Console.Out;
		try
		{
			Console.SetOut(output);
			// Program.Main with "library" prints its example to the console. Output is captured in
			// a StringWriter, and the original writer is restored in finally.
			Program.Main(new[] { "library" });
		}
		finally
		{
			Console.SetOut(console);
		}
		var lines = output.ToString().Split('\n');
		Assert.Contains("fader alpha while holding: 1", lines);
		Assert.Contains("fader alpha after: 0", lines);
		Assert.Contains("fader callback ran: True", lines);
		Assert.Contains("date 2024-02-29T06:30:15 read back: 2024-02-29T06:30:15", lines);
		Assert.Contains("date never set gives the default: 2000-01-01T00:00:00", lines);
		Assert.Contains("particle gone after its life: True", lines);
		Assert.Contains("\\nparticle gone after its life: True\\n", lines[lines.Length - 3]);	// DebugConsole shows the lines
		Assert.EndsWith("GUI \"fader : False\\n\"", lines[lines.Length - 2]);	// until they expire

		// TreeContainer: clearing a root empties its own child list too
		var tree = new ELDETEC.TreeContainer<int>(0);
		tree.Add(1).Add(2);
		tree.Add(3);
		tree.Clear();
		Assert.Equal(0, tree.CountAllChildren);

		// LocalImageSwitch: the introduction's figures follow the language
		try
		{
			foreach (var language in new[] { SystemLanguage.English, SystemLanguage.Japanese })
			{
				// Prefs are cleared each round so the introduction shows. Two taps reach page 2,
				// whose figure must match the chosen language.
				PlayerPrefs.DeleteAll();
				Config.ChangeLanguage(language);
				start(false);
				for (int page = 0; page < 2; page++)
				{
					Player.Wait(1.5f);
					Player.Tap("IntroductionPanel");
				}
				Player.Wait(1.5f);
				Assert.Equal(language == SystemLanguage.Japanese, shown("Page2/Figure/ImageJP"));
				Assert.Equal(language == SystemLanguage.English, shown("Page2/Figure/ImageGlobal"));
			}
		}
		finally
		{
			// Returns to the system's language whatever the loop left set.
			Config.ChangeLanguage(Application.systemLanguage);
		}
	}
}
