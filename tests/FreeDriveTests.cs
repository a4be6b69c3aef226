/*
 * Exercises the free-drive unlock, a free-drive session, and the race pause menu and scenery
 * through GameRun. Each test starts a fresh game, types commands such as click, wait, hold and
 * press, and asserts on what they printed and on fields read from the game's singletons.
 * SilverCupAndCash lets startup loading finish and then sets the unlock and cash in memory, so
 * tests need not earn them.
 */
using UnityEngine;
using Xunit;

public class FreeDriveTests
{
	// Wins the Silver Cup's unlock and the cash the way the saved progress holds them.
	static void SilverCupAndCash(GameRun g, int cash)
	{
		// Six seconds outlast the five-second delay that the WWW stub gives each file it finds, so
		// startup loading is over before fields are set.
		g.Do("wait 6");
		GameManager gm = GameManager.GetInstance();
		gm.trackDatabase.cupRaces[1].unlocked = true;
		gm.playerCash = cash;
	}

	[Fact]
	public void UnlockingFreeDrivingTakesTheCashAndThenLeadsToCarSelection()
	{
		using (GameRun g = new GameRun())
		{
			// With 600000 cash the unlock leaves 100000, so it costs 500000.
			SilverCupAndCash(g, 600000);
			string s = g.Do("click \"Free Driving\"", "wait 1", "click \"Unlock Free Driving\"", "wait 1.5", "screen");
			Assert.Contains("Congratulations! Free Driving is now unlocked.", s);
			Assert.Equal(100000, GameManager.GetInstance().playerCash);
			// Once unlocked, Free Driving goes to car selection instead of the unlock screen.
			Assert.Contains("Select your car:", g.Do("click \"Main Menu\"", "wait 1.5", "click \"Free Driving\"", "wait 1.5", "screen"));
		}
	}

	[Fact]
	public void FreeDriveCountsAirtimeAndItsPauseMenuAndAbortActOnThePlayersCar()
	{
		using (GameRun g = new GameRun())
		{
			SilverCupAndCash(g, 1000);
			// Written after start, the key still counts because the game reads it on the Free
			// Driving click; 1000 cash alone would not pay the 500000 unlock.
			PlayerPrefs.SetInt("FREEDRIVE_UNLOCKED", 1);
			g.Do("click \"Free Driving\"", "wait 1.5", "click \"Race!\"", "wait 3");
			GameManager gm = GameManager.GetInstance();
			Assert.Single(GameObject.FindGameObjectsWithTag("Car"));
			Assert.NotNull(GameObject.FindWithTag("Ramp 1"));
			Assert.Empty(GameObject.FindGameObjectsWithTag("Waypoint"));
			// Eight seconds of full throttle; the Airtime message may come during the drive or
			// stay on screen after it, so both texts are searched.
			string air = g.Do("hold Vertical 1", "wait 8", "release Vertical", "wait 3");
			Assert.Contains("sec. Airtime!", air + g.Do("screen"));
			int earned = HUDCashManager.GetInstance().GetCash();
			Assert.True(earned > 0);
			Car car = gm.playerCarScript;
			float energy = car.dustEmitter[0].minEnergy;
			// The pause menu's ">" must reach the player's car, seen as a larger minEnergy on its
			// first dust emitter.
			string paused = g.Do("press Escape", "click \">\"", "screen");
			Assert.Contains("box \"\"", paused);
			Assert.DoesNotContain("error:", paused);
			Assert.True(car.dustEmitter[0].minEnergy > energy);
			Assert.Equal(RaceStatus.PAUSED, gm.raceStatus);
			string end = g.Do("click \"Abort Game\"", "wait 1", "screen");
			Assert.Contains("Total Freedrive Cash: " + Globals.FormatPrice(earned), end);
			Assert.Contains("button \"Cup Races\"", g.Do("wait 4", "screen"));
			Assert.Equal(1000 + earned, gm.playerCash);
		}
	}

	[Fact]
	public void PauseMenuFreezesTheRaceAndItsSettingsActOnThePlayersCar()
	{
		using (GameRun g = new GameRun())
		{
			RaceTests.StartRace(g, 0, 0);
			GameManager gm = GameManager.GetInstance();
			Car car = gm.playerCarScript;
			g.Do("press Escape");
			float time = Time.time;
			Car first = (Car)gm.activeCars[0];
			Vector3 ai = first.transform.position;
			string paused = g.Do("wait 1", "screen");
			Assert.Equal(time, Time.time);
			Assert.Equal(ai, first.transform.position);
			Assert.Contains("button \"Continue Game\"", paused);
			float energy = car.dustEmitter[0].minEnergy;
			// Slider 1 sets sound volume to 30, On turns in-air control off, and Backward sets the
			// car's in-air Y axis to -1.
			g.Do("slide 1 30", "click \">\"", "click On", "click Backward");
			Assert.Equal(30, SoundManager.GetInstance().GetSoundVolume());
			Assert.True(car.dustEmitter[0].minEnergy > energy);
			Assert.False(gm.inAirControlControlAllowed);
			Assert.Equal(-1, car.inAirYAxis);
			g.Do("click \"Continue Game\"", "wait 1");
			Assert.True(Time.time > time);
			Assert.Equal(RaceStatus.STARTED, gm.raceStatus);
			// Escape twice pauses and resumes, leaving the race running at time scale 1.
			g.Do("press Escape", "press Escape");
			Assert.Equal(RaceStatus.STARTED, gm.raceStatus);
			Assert.Equal(1, Time.timeScale);
			string back = g.Do("press Escape", "click \"Abort Game\"", "wait 4", "screen");
			Assert.Contains("Select your race cup:", back);
			Assert.Empty(GameObject.FindGameObjectsWithTag("Car"));
			Assert.Empty(GameObject.FindGameObjectsWithTag("Checkpoint Pole"));
		}
	}

	[Fact]
	public void RaceSceneryActionCameraCraneArrowAndPropSounds()
	{
		using (GameRun g = new GameRun())
		{
			RaceTests.StartRace(g, 0, 0);
			Transform target = GameManager.GetInstance().cameraTargetPoint.transform;
			Transform chase = GameObject.Find("Chase Camera").transform;
			g.Do("wait 3");
			// A negative dot product puts the chase camera behind the target point; holding Action
			// Camera moves it in front.
			Assert.True(Vector3.Dot(chase.position - target.position, target.forward) < 0);
			g.Do("hold \"Action Camera\"", "wait 3");
			Assert.True(Vector3.Dot(chase.position - target.position, target.forward) > 0);
			g.Do("release \"Action Camera\"");
			Transform arrow = GameObject.Find("Direction Arrow").transform;
			Car player = GameManager.GetInstance().playerCarScript;
			Vector3 toCheckpoint = player.destinationCheckpoint.transform.position - player.transform.position;
			// 0.999 allows about 2.6 degrees between the arrow and the level direction to the
			// destination checkpoint.
			Assert.True(Vector3.Dot(arrow.forward, new Vector3(toCheckpoint.x, 0, toCheckpoint.z).normalized) > 0.999f);
			Quaternion crane = GameObject.Find("Crane").transform.rotation;
			g.Do("wait 20");
			Assert.NotEqual(crane, GameObject.Find("Crane").transform.rotation);
			Car car = GameManager.GetInstance().playerCarScript;
			Transform block = GameObject.FindWithTag("Sideway Block").transform;
			car.transform.rotation = block.rotation;
			// The car starts 4 units before the block, raised 0.5 and set back 0.5 in the block's
			// frame; at 10 units per second it arrives in about 0.4 s, inside the one-second wait.
			car.transform.position = block.TransformPoint(new Vector3(0, 0.5f, -0.5f)) - block.forward * 4;
			car.rigidbody.velocity = block.forward * 10;
			Assert.Contains("sound: prop_hit", g.Do("wait 1"));
		}
	}
}
