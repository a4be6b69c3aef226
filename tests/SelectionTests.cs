/*
 * Drives the game through GameRun scripts of click, wait and screen commands, and searches the
 * returned text for labels, buttons, textures and sounds. It also reads and sets the GameManager
 * singleton directly to reach states quickly. The tests cover buying a cup track, unlocking the
 * next cup once every track is won, and browsing and buying cars. The last test checks that a
 * purchase survives a new run started with the same prefs directory.
 */
using UnityEngine;
using Xunit;

public class SelectionTests
{
	/// <summary>
	/// Opens the cup menu from a fresh run and returns its screen dump; the other steps build on
	/// this state.
	/// </summary>
	static string CupSelection(GameRun g) { return g.Do("wait 2", "click \"Cup Races\"", "wait 1", "screen"); }

	[Fact]
	public void CupSelectionBrowsesCupsAndBuysTracks()
	{
		using (GameRun g = new GameRun())
		{
			string s = CupSelection(g);
			Assert.Contains("label \"Bronze Cup\"", s);
			Assert.Contains("label \"0:00\"", s);
			Assert.Contains("button \"$5,000\"", s);
			string silver = g.Do("click \">\"", "wait 0.1", "screen");
			Assert.Contains("label \"Silver Cup\"", silver);
			Assert.Contains("texture \"locked_stamp\"", silver);
			Assert.Contains("Win previous cup to unlock.", silver);
			// Clicking "<" returns to Bronze Cup, where the starting cash is too low for the
			// $5,000 track, so only the warning sound plays.
			Assert.Contains("sound: warning", g.Do("click \"<\"", "click \"$5,000\""));
			GameManager gm = GameManager.GetInstance();
			gm.playerCash = 7000;
			// With 7000 cash, the purchase leaves 7000 - 5000 = 2000.
			Assert.Contains("sound: cash_register", g.Do("click \"$5,000\"", "wait 0.3"));
			Assert.Equal(2000, gm.playerCash);
			Assert.True(gm.trackDatabase.cupRaces[0].cupTracks[1].unlocked);
			Assert.Contains("Select your car:", g.Do("click \"RaceRace 1\"", "wait 1", "screen"));
			Assert.Contains("Select your race cup:", g.Do("click Back", "wait 1", "screen"));
		}
	}

	[Fact]
	public void WinningEveryTrackOffersTheNextCupAndTheLastCupNamesTheBonusCars()
	{
		using (GameRun g = new GameRun())
		{
			CupSelection(g);
			TrackDatabase db = GameManager.GetInstance().trackDatabase;
			foreach (Track t in db.cupRaces[0].cupTracks) t.unlocked = t.won = true;
			// A best lap time of 31.25f is shown as the label "31:25".
			db.cupRaces[0].cupTracks[2].bestLapTime = 31.25f;
			string s = g.Do("wait 0.1", "screen");
			Assert.Contains("texture \"check_hook\"", s);
			Assert.Contains("label \"31:25\"", s);
			string next = g.Do("click \"Unlock next Cup!\"", "wait 0.1", "screen");
			Assert.True(db.cupRaces[1].unlocked);
			Assert.Contains("label \"Silver Cup\"", next);
			Assert.Contains("label \"1. ", next);
			db.cupRaces[3].unlocked = true;
			foreach (Track t in db.cupRaces[3].cupTracks) t.unlocked = t.won = true;
			// Two ">" clicks move from Silver Cup at index 1 to Platinum Cup at index 3.
			string last = g.Do("click \">\"", "click \">\"", "wait 0.1", "screen");
			Assert.Contains("label \"Platinum Cup\"", last);
			Assert.Contains("The bonus cars are unlocked: School bus and S.W.A.T. bus.", last);
			Assert.DoesNotContain("Unlock next Cup!", last);
		}
	}

	[Fact]
	public void CarSelectionBrowsesJumpsByCategoryAndBuysACarThatStaysBought()
	{
		string prefs;
		int price;
		using (GameRun g = new GameRun())
		{
			prefs = g.PrefsDir;
			string s = g.Do("wait 6", "click \"Cup Races\"", "wait 1", "click Race", "wait 1.5", "screen");
			Assert.Contains("label \"Crusher\"", s);
			foreach (string meter in new string[] { "Speed: ", "Accel.: ", "Torque: ", "Steering: ", "Weight: ", "Shocks: " })
				Assert.Contains("label \"" + meter + "\"", s);
			Assert.Contains("button \"Race!\"", s);
			GameManager gm = GameManager.GetInstance();
			string locked = g.Do("click \">\"", "wait 1", "screen");
			Assert.Equal(1, gm.selectedCar);
			Assert.Contains("texture \"locked_stamp\"", locked);
			Assert.Contains("Insufficient funds to buy this car.", locked);
			// With too little cash there is no Buy button to click.
			Assert.Contains("no button Buy", g.Do("click Buy"));
			g.Do("click \"Monster Trucks\"", "wait 0.5");
			Assert.Equal(0, gm.selectedCar);
			// After the Monster Trucks jump to car 0, clicking the category button still lands on
			// car 10.
			for (int i = 0; i < 11; i++) g.Do("click \">\"");
			g.Do("wait 0.5", "click \"Rat Buggies\"", "wait 0.5");
			Assert.Equal(10, gm.selectedCar);
			price = ((Car)gm.carPrefabs[10].GetComponent(typeof(Car))).unlockPrice;
			// Cash is set 500 above the price so that exactly 500 remains after buying.
			gm.playerCash = price + 500;
			g.Do("wait 0.1", "click Buy", "wait 0.5");
			Assert.Equal(500, gm.playerCash);
			Assert.Contains("button \"Race!\"", g.Do("screen"));
			// Fifteen clicks from car 10 reach car 25.
			for (int i = 0; i < 15; i++) g.Do("click \">\"");
			string bus = g.Do("wait 1", "screen");
			Assert.Equal(25, gm.selectedCar);
			Assert.Contains("Win all tracks of Platinum Cup", bus);
			Assert.Contains("label \"Select your race cup:\"", g.Do("click Back", "wait 1", "screen"));
		}
		// This second run reuses the first run's prefs directory, so it loads the unlock status
		// and cash saved by the purchase.
		using (GameRun g = new GameRun(null, prefs))
		{
			g.Do("wait 0.1");
			Assert.Equal(1, GameManager.GetInstance().carUnlockStatus[10]);
			Assert.Equal(500, GameManager.GetInstance().playerCash);
		}
	}
}
