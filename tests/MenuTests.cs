/*
 * Checks the menus from splash to main menu, bundle and music loading, options kept across runs,
 * progress reset, credits, screenshots, failure and piracy screens, ad banner scripts, price
 * formatting, menu transitions and save round trips. Most tests build a GameRun, advance simulated
 * time with wait and read what screen prints. Their timings rest on the five-second delay that the
 * WWW stub gives each file it finds. Tests that change the current directory or an environment
 * variable restore it in finally, because both are shared by the whole process.
 */
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests
{
	static readonly string[] MainButtons = { "Cup Races", "Free Driving", "Options", "Instructions", "Credits" };

	[Fact]
	public void StartShowsSplashThenMainMenuWithDemoCarWhileBundlesAndMusicLoad()
	{
		using (GameRun g = new GameRun())
		{
			// At 0.2 s the splash is up; by 1.7 s the main menu shows with the demo car holder
			// still at negative x, and by 4.7 s it has reached x 0.00.
			Assert.Contains("texture \"loading_splash\"", g.Do("wait 0.2", "screen"));
			string menu = g.Do("wait 1.5", "screen", "where \"Demo Car Holder\"");
			foreach (string b in MainButtons) Assert.Contains("button \"" + b + "\"", menu);
			Assert.Contains("Demo Car Holder at (-", menu);
			Assert.Contains("music: intro", menu);
			Assert.Contains("Demo Car Holder at (0.00", g.Do("wait 3", "where \"Demo Car Holder\""));
			Assert.Contains("music: ", g.Do("wait 27"));
			// Next Music Track picks one of the three full tracks.
			Assert.Matches("music: (fields_of_metal|meat_burglar|stinkbug)_full", g.Do("press \"Next Music Track\"", "wait 1"));
		}
	}

	[Fact]
	public void BundlesLoadOnAStandaloneBuildAndMusicFromAnAbsoluteAddress()
	{
		using (GameRun g = new GameRun())
		{
			// Set before the first wait, so the frames that follow run as a Windows standalone
			// player instead of the editor default.
			Application.platformValue = RuntimePlatform.WindowsPlayer;
			string s = g.Do("wait 12");
			Assert.DoesNotContain("error:", s);
			Assert.True(GameManager.GetInstance().mainLevelLoaded);
			Assert.True(GameManager.GetInstance().carTexturesLoaded);
			Assert.NotNull(MusicManager.GetInstance().downloadedClips[3]);
		}
		using (GameRun g = new GameRun())
		{
			g.Do("wait 0.1");
			MusicManager.GetInstance().url = "file://" + Path.Combine(SceneBuilder.DataFolder, "4x4OffroadMusic.unity3d");
			Assert.DoesNotContain("Couldnt load resource", g.Do("wait 12"));
			Assert.NotNull(MusicManager.GetInstance().downloadedClips[3]);
		}
	}

	[Fact]
	public void CarSelectionSaysLoadingLevelUntilTheLevelIsIn()
	{
		using (GameRun g = new GameRun())
		{
			// After 1.3 + 0.7 + 0.7 = 2.7 s the level bundle is still inside its five-second
			// delay, so the button reads Loading level; three more seconds, 5.9 s in all, bring it
			// in.
			string early = g.Do("wait 1.3", "click \"Cup Races\"", "wait 0.7", "click Race", "wait 0.7", "screen");
			Assert.Contains("button \"Loading level...\"", early);
			Assert.Contains("Loading track data. Please wait...", early + g.Do("wait 0.2", "screen"));
			string late = g.Do("wait 3", "screen");
			Assert.Contains("button \"Race!\"", late);
		}
	}

	[Fact]
	public void OptionsSettingsActAndSurviveARestartWithCashAndSelections()
	{
		string prefs;
		using (GameRun g = new GameRun())
		{
			prefs = g.PrefsDir;
			GameManager.GetInstance().playerCash = 54321;
			GameManager.GetInstance().SavePlayerCash();
			g.Do("wait 2", "click Options", "wait 1");
			// Slider 1 goes to 40% and slider 2 to 70%, ">" lifts quality from Good to Beautiful,
			// and the two toggles flip to Off and Forward.
			string s = g.Do("slide 1 40", "slide 2 70", "click \">\"", "click On", "click Backward", "wait 0.1", "screen");
			Assert.Contains("label \"40%\"", s);
			Assert.Contains("label \"70%\"", s);
			Assert.Contains("label \"Beautiful\"", s);
			Assert.Contains("button \"Off\"", s);
			Assert.Contains("button \"Forward\"", s);
			Assert.Contains("label \"Good\"", g.Do("click \"<\"", "wait 0.1", "screen"));
			Assert.Contains("button \"Cup Races\"", g.Do("click Back", "wait 1.5", "screen"));
			// Two ">" clicks in car selection pick car 2 and one ">" in cup selection picks cup 1,
			// the Silver Cup; the second run checks both.
			g.Do("click \"Cup Races\"", "wait 1", "click Race", "wait 1", "click \">\"", "click \">\"", "click Back", "wait 1", "click \">\"");
		}
		// Reusing the first run's folder makes this run start from what the first one saved.
		using (GameRun g = new GameRun(null, prefs))
		{
			g.Do("wait 0.1");
			Assert.Equal(2, GameManager.GetInstance().selectedCar);
			Assert.Equal(54321, GameManager.GetInstance().playerCash);
			string s = g.Do("wait 2", "click Options", "wait 1", "screen");
			Assert.Contains("label \"40%\"", s);
			Assert.Contains("label \"70%\"", s);
			Assert.Contains("label \"Good\"", s);
			Assert.Contains("button \"Off\"", s);
			Assert.Contains("button \"Forward\"", s);
			// The 40% sound setting comes back as a listener volume of 0.4.
			Assert.Equal(0.4f, AudioListener.volume, 3);
			Assert.Contains("label \"Silver Cup\"", g.Do("click Back", "wait 1.5", "click \"Cup Races\"", "wait 1", "screen"));
		}
	}

	[Fact]
	public void ResetArchievementsCancelReturnsAndResetClearsProgress()
	{
		using (GameRun g = new GameRun())
		{
			g.Do("wait 2");
			GameManager gm = GameManager.GetInstance();
			gm.playerCash = 123456;
			gm.SavePlayerCash();
			gm.carUnlockStatus[3] = 1;
			gm.SaveCarUnlockStatus();
			gm.trackDatabase.cupRaces[0].cupTracks[0].won = true;
			gm.SavePlayerProgress();
			PlayerPrefs.SetInt("SELECTED_CAR", 3);
			PlayerPrefs.SetInt("SELECTED_CUP", 1);
			PlayerPrefs.SetInt("FREEDRIVE_UNLOCKED", 1);
			// Every setting that Reset must undo is written first, including a quality of Fastest
			// that has to return to Good.
			PlayerPrefs.SetInt("QUALITY", (int)QualityLevel.Fastest);
			g.Do("click Options", "wait 1", "click Reset", "wait 1");
			Assert.Contains("Really reset your archievements?", g.Do("screen"));
			// Cancel changes nothing and goes back to the screen that asks Reset Archievements?.
			Assert.Contains("Reset Archievements?", g.Do("click Cancel", "wait 1", "screen"));
			g.Do("click Reset", "wait 1", "click Reset", "wait 1.5");
			Assert.Equal(0, gm.playerCash);
			// The expected text is 1 followed by 26 zeros, comma-separated: 27 cars with only the
			// first unlocked.
			Assert.Equal("1," + string.Join(",", new string('0', 26).ToCharArray()), PlayerPrefs.GetString("CAR_UNLOCK"));
			Assert.False(gm.trackDatabase.cupRaces[0].cupTracks[0].won);
			Assert.True(gm.trackDatabase.cupRaces[0].cupTracks[0].unlocked);
			Assert.Equal(0, PlayerPrefs.GetInt("SELECTED_CAR", -1));
			Assert.Equal(0, PlayerPrefs.GetInt("SELECTED_CUP", -1));
			Assert.Equal(0, PlayerPrefs.GetInt("FREEDRIVE_UNLOCKED", -1));
			Assert.Equal(QualityLevel.Good, QualitySettings.currentLevel);
			Assert.Contains("button \"Cup Races\"", g.Do("screen"));
		}
	}

	[Fact]
	public void InstructionsAndTwoTypedCreditPages()
	{
		using (GameRun g = new GameRun())
		{
			string s = g.Do("wait 2", "click Instructions", "wait 1", "screen");
			Assert.Contains("texture \"instructions_keys\"", s);
			Assert.Contains("button \"Cup Races\"", g.Do("click Back", "wait 1.5", "screen"));
			string typing = g.Do("click Credits", "wait 1", "screen");
			Assert.Contains("About 4x4", typing);
			Assert.DoesNotContain("Click for next page.", typing);
			// One Fire1 click on the first page leads, 2.2 s later, to page 2 being typed.
			g.Do("press Fire1", "wait 2.2");
			Assert.True(GuiSystem.GetInstance().creditsIsTyping);
			Assert.Equal(2, GuiSystem.GetInstance().creditsPage);
			g.Do("press Fire1", "wait 14");
			Assert.False(GuiSystem.GetInstance().creditsIsTyping);
			Assert.Contains("Have a nice day!", g.Do("screen"));
			// A second click while the page fades back to the main menu still gets there.
			Assert.Contains("button \"Cup Races\"", g.Do("press Fire1", "wait 0.1", "press Fire1", "wait 1.5", "screen"));
		}
	}

	[Fact]
	public void FreeDrivingLockedScreenNamesItsConditions()
	{
		using (GameRun g = new GameRun())
		{
			string s = g.Do("wait 2", "click \"Free Driving\"", "wait 1", "screen");
			Assert.Contains("Silver Cup unlocked: No", s);
			Assert.Contains("Cash balance: $0 (Not enough)", s);
			// With $0 and the Silver Cup locked the unlock button is not offered, so the click
			// prints that no such button exists.
			Assert.Contains("no button Unlock Free Driving", g.Do("click \"Unlock Free Driving\""));
			Assert.Contains("button \"Cup Races\"", g.Do("click Back", "wait 1.5", "screen"));
		}
	}

	[Fact]
	public void ScreenshotWritesAFile()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-shot-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		string old = Directory.GetCurrentDirectory();
		// CaptureScreenshot gets a bare file name, so the working directory is moved to a fresh
		// folder and restored in finally.
		Directory.SetCurrentDirectory(dir);
		try
		{
			using (GameRun g = new GameRun())
			{
				g.Do("wait 2", "press Screenshot");
				// The stub writes the screen description as text, so the .png file is read as
				// text.
				Assert.Contains("button \"Cup Races\"", File.ReadAllText(Path.Combine(dir, "Screenshot-001.png")));
			}
		}
		finally { Directory.SetCurrentDirectory(old); }
	}

	[Fact]
	public void MissingLevelBundleEndsOnTheDownloadFailureScreen()
	{
		string empty = Path.Combine(Path.GetTempPath(), "game-nobundles-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(empty);
		// Pointing bundles at an empty folder leaves every bundle missing, and six seconds later
		// the download failure screen shows.
		Environment.SetEnvironmentVariable("GAME_BUNDLE_DIR", empty);
		try
		{
			using (GameRun g = new GameRun())
			{
				string s = g.Do("wait 6", "screen");
				Assert.Contains("Safety break for downloading level!", s);
				Assert.Contains("Unable to download the track data", s);
			}
		}
		finally { Environment.SetEnvironmentVariable("GAME_BUNDLE_DIR", null); }
	}

	[Fact]
	public void WebPlayerOnAnUnlistedSiteShowsThePiracyScreen()
	{
		using (GameRun g = new GameRun())
		{
			Application.platformValue = RuntimePlatform.WindowsWebPlayer;
			// A web player loaded from this address stops at error 2 instead of reaching the main
			// menu.
			Application.url = "http://unlisted.example/game.html";
			string s = g.Do("wait 2", "screen");
			Assert.Contains("Configuration problem, setup is wrong. Error 2", s);
			Assert.DoesNotContain("Cup Races", s);
		}
	}

	[Theory]
	[InlineData("AdBannerTop", "banner: TopCenter")]
	[InlineData("AdBannerBottom", "banner: BottomCenter")]
	public void AdBannerStartedAloneShowsWhereItSays(string script, string banner)
	{
		// Given a script name, GameRun builds only that script, here an ad banner placed where the
		// test data says.
		using (GameRun g = new GameRun(script))
			Assert.Contains(banner, g.Do("wait 0.1", "screen"));
	}

	[Fact]
	public void StartGivenNoSuchScriptSaysSoAndFails()
	{
		// The program runs as its own dotnet process so its exit code and standard error can be
		// read; stderr is read to the end before WaitForExit, so a full pipe cannot block the
		// child.
		ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardError = true, RedirectStandardInput = true };
		start.ArgumentList.Add(typeof(Program).Assembly.Location);
		start.ArgumentList.Add("NoSuchScript");
		using (Process p = Process.Start(start))
		{
			string error = p.StandardError.ReadToEnd();
			p.WaitForExit();
			Assert.Equal(1, p.ExitCode);
			Assert.Equal("no script NoSuchScript", error.Trim());
		}
	}

	[Fact]
	public void AdDemoHidesShowsAndMovesTheBanner()
	{
		using (GameRun g = new GameRun("iAd4UnityDemo"))
		{
			// The banner is at the top at 14.9 s, hidden by 15.1 s, back at 25.1 s and at the
			// bottom by 35.1 s.
			Assert.Contains("banner: TopCenter", g.Do("wait 14.9", "screen"));
			string hidden = g.Do("wait 0.2", "screen");
			Assert.Contains("log: Ad is visible? False", hidden);
			Assert.DoesNotContain("banner:", hidden);
			string shown = g.Do("wait 10", "screen");
			Assert.Contains("log: Ad is visible? True", shown);
			Assert.Contains("banner: TopCenter", shown);
			Assert.Contains("banner: BottomCenter", g.Do("wait 10", "screen"));
		}
	}

	[Fact]
	public void FormatPricePutsCommasBetweenThousands()
	{
		Assert.Equal("$0", Globals.FormatPrice(0));
		Assert.Equal("$999", Globals.FormatPrice(999));
		// Commas come every three digits from the right, starting at 1000.
		Assert.Equal("$1,000", Globals.FormatPrice(1000));
		Assert.Equal("$1,234,567", Globals.FormatPrice(1234567));
	}

	[Fact]
	public void MenuSwitchDropsASecondTransitionWhileOneRuns()
	{
		using (GameRun g = new GameRun())
		{
			g.Do("wait 2");
			GuiSystem gui = GuiSystem.GetInstance();
			// Both transitions start in the same frame; the second is dropped, so the menu ends on
			// Options.
			gui.StartCoroutine(gui.SwitchMenu(MenuState.OPTIONS));
			gui.StartCoroutine(gui.SwitchMenu(MenuState.CREDITS));
			g.Do("wait 1");
			Assert.Equal(MenuState.OPTIONS, gui.GetMenuState());
		}
	}

	[Fact]
	public void TrackProgressAndCarUnlocksRoundTripThroughSaving()
	{
		using (GameRun g = new GameRun())
		{
			g.Do("wait 0.1");
			GameManager gm = GameManager.GetInstance();
			Track t = gm.trackDatabase.cupRaces[1].cupTracks[2];
			t.unlocked = t.won = true;
			t.bestLapTime = 42.5f;
			gm.carUnlockStatus[7] = 1;
			gm.SavePlayerProgress();
			gm.SaveCarUnlockStatus();
			// Fields are cleared after saving so that only the load can bring them back.
			t.unlocked = t.won = false;
			t.bestLapTime = 0;
			gm.carUnlockStatus[7] = 0;
			gm.LoadPlayerProgress();
			gm.LoadCarUnlockStatus();
			Assert.True(t.unlocked && t.won);
			Assert.Equal(42.5f, t.bestLapTime);
			Assert.Equal(1, gm.carUnlockStatus[7]);
			// A track that was not set keeps 1000000 as its best lap time after loading, and cup
			// 2's first track stays locked.
			Assert.Equal(1000000, gm.trackDatabase.cupRaces[1].cupTracks[3].bestLapTime);
			Assert.False(gm.trackDatabase.cupRaces[2].cupTracks[0].unlocked);
		}
	}
}
