/*
 * Drives cup races and checks laps, ranking, rank cash, unlocks, car textures, track data round
 * trips and AI laps on every track. StartRace unlocks a track in memory and clicks through to the
 * grid; DriveToFinish steers the player's car with held axes toward successive waypoints; Visit
 * and VisitCheckpoints put the car straight onto waypoints so their triggers fire without driving.
 * Each helper works on a GameRun made by the test and returns the text printed meanwhile.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Xunit;

public class RaceTests
{
	// Starts track `track` of cup `cup` (both unlocked first) and waits out the countdown.
	internal static string StartRace(GameRun g, int cup, int track)
	{
		// Six seconds outlast the five-second bundle delay, so startup loading is done before the
		// database is changed.
		g.Do("wait 6");
		TrackDatabase db = GameManager.GetInstance().trackDatabase;
		db.cupRaces[cup].unlocked = db.cupRaces[cup].cupTracks[track].unlocked = true;
		g.Do("click \"Cup Races\"", "wait 1");
		// One ">" per cup index moves the selection from the first cup to the wanted one.
		for (int i = 0; i < cup; i++) g.Do("click \">\"");
		// The last 8.5 s cover the countdown, whose sounds are in the returned text.
		return g.Do("click \"RaceRace " + track + "\"", "wait 1", "click \"Race!\"", "wait 8.5");
	}

	// Steers the player's car along the waypoints with the input axes until it has finished or the time is up.
	internal static string DriveToFinish(GameRun g, float seconds)
	{
		Car car = GameManager.GetInstance().playerCarScript;
		Waypoint target = ((Waypoint)WaypointManager.instance.GetStartWaypoint().GetComponent(typeof(Waypoint)));
		string printed = string.Empty;
		// Each step holds the axes for 0.1 s, so 120 seconds allow up to 1200 steps; the loop also
		// ends once the car has finished.
		for (float t = 0; t < seconds && !car.raceFinished; t += 0.1f)
		{
			Vector3 local = car.transform.InverseTransformPoint(target.transform.position);
			// The target moves on once it lies less than 3 units ahead or within 10 units.
			if (local.z < 3 || local.magnitude < 10) target = target.nextWaypoint;
			float angle = Mathf.Atan2(local.x, local.z) * Mathf.Rad2Deg;
			// Steering is the bearing over 25 degrees, clamped, so 12.5° gives 0.5 and 40° gives
			// 1; throttle is -1 above speed 13 and 1 otherwise; invariant culture keeps a decimal
			// point instead of a comma.
			printed += g.Do("hold Horizontal " + Mathf.Clamp(angle / 25, -1, 1).ToString(CultureInfo.InvariantCulture),
				"hold Vertical " + (car.speed > 13 ? "-1" : "1"), "wait 0.1");
		}
		return printed + g.Do("release Horizontal", "release Vertical");
	}

	[Fact]
	public void CupRaceFromGridToResultsAndBackToCupSelection()
	{
		using (GameRun g = new GameRun())
		{
			string start = StartRace(g, 0, 0);
			Assert.Equal(10, GameObject.FindGameObjectsWithTag("Car").Length);
			Assert.True(GameObject.FindGameObjectsWithTag("Waypoint").Length > 5);
			Assert.True(GameObject.FindGameObjectsWithTag("Checkpoint Pole").Length > 2);
			foreach (string s in new string[] { "countdown_3", "countdown_2", "countdown_1", "countdown_go" }) Assert.Contains("sound: " + s, start);
			string hud = g.Do("wait 1", "screen");
			Assert.Contains("hud text \"Lap 0/1\"", hud);
			Assert.Matches("hud text \"\\d+(st|nd|rd|th)\"", hud);
			Assert.Contains("hud text \"Lap Time ", hud);
			GameManager gm = GameManager.GetInstance();
			Car player = gm.playerCarScript;
			Vector3 arrow = CheckpointArrow.GetInstance().transform.position;
			// Precision 1 compares both x values rounded to one decimal place.
			Assert.Equal(player.destinationCheckpoint.transform.position.x, arrow.x, 1);
			string drive = DriveToFinish(g, 120);
			Assert.True(player.raceFinished, "the player did not finish");
			Assert.Contains("sound: checkpoint", drive);
			// The record message may be printed during the drive or still be on screen, so both
			// are searched.
			Assert.Contains("New lap record", g.Do("screen") + drive);
			string results = g.Do("wait 2", "screen");
			Assert.Contains("Race Over - ", results);
			Assert.Contains("Crash cash:", results);
			Assert.Contains("x best lap time:", results);
			Assert.Contains("sec. airtime:", results);
			Assert.Contains("Total cash won:", results);
			Assert.True(player.GetComponent<AI>().aiEnabled, "the finished car drives on by itself");
			Track track = gm.trackDatabase.cupRaces[0].cupTracks[0];
			// The track counts as won exactly when the player ranks third or better.
			Assert.Equal(player.ranking <= 3, track.won);
			// A fresh prefs folder starts with no cash, so the player's cash equals what this race
			// paid.
			Assert.Equal(HUDCashManager.GetInstance().GetTotalCash(), gm.playerCash);
			Assert.Contains("Select your race cup:", g.Do("press Escape", "wait 3", "screen"));
			Assert.Empty(GameObject.FindGameObjectsWithTag("Car"));
			Assert.Empty(GameObject.FindGameObjectsWithTag("Waypoint"));
		}
	}

	// Puts the player's car onto a waypoint, as a reset would, so that its trigger is entered.
	static string Visit(GameRun g, GameObject waypoint)
	{
		Car car = GameManager.GetInstance().playerCarScript;
		// One unit above the waypoint, turned like it and at rest, so a single 0.1 s step enters
		// its trigger.
		car.transform.position = waypoint.transform.position + Vector3.up;
		car.transform.rotation = waypoint.transform.rotation;
		car.rigidbody.velocity = Vector3.zero;
		return g.Do("wait 0.1");
	}

	static string VisitCheckpoints(GameRun g)
	{
		Waypoint start = (Waypoint)WaypointManager.instance.GetStartWaypoint().GetComponent(typeof(Waypoint));
		string printed = Visit(g, start.gameObject);
		// Walks the checkpoint ring from the start back to it, then visits the start again to
		// close the lap.
		for (Waypoint w = start.nextCheckpoint; w != start; w = w.nextCheckpoint) printed += Visit(g, w.gameObject);
		return printed + Visit(g, start.gameObject);
	}

	[Fact]
	public void LapsCountThroughTheCheckpointsInOrderAndAWrongOneIsNamed()
	{
		using (GameRun g = new GameRun())
		{
			StartRace(g, 0, 0);
			Car car = GameManager.GetInstance().playerCarScript;
			Waypoint start = (Waypoint)WaypointManager.instance.GetStartWaypoint().GetComponent(typeof(Waypoint));
			// Skipping the first checkpoint and entering the second is refused, and lapWaypoint
			// stays 0.
			string wrong = Visit(g, start.nextCheckpoint.nextCheckpoint.gameObject) + g.Do("screen");
			Assert.Contains("Wrong Checkpoint!", wrong);
			Assert.Contains("sound: sirene", wrong);
			Assert.Equal(0, car.lapWaypoint);
			string lap = VisitCheckpoints(g) + g.Do("wait 0.5", "screen");
			Assert.Equal(1, car.lap);
			Assert.True(car.raceFinished);
			Assert.Equal(1, car.lapTimes.length);
			Assert.Contains("New lap record: ", lap);
			Assert.Contains("sound: karate_ya", lap);
			Assert.Equal(3000, HUDCashManager.GetInstance().GetBestLapCash());
		}
	}

	[Fact]
	public void RankingKeepsFinishedCarsInTheirPlaceAndSortsTheRestByProgress()
	{
		using (GameRun g = new GameRun())
		{
			StartRace(g, 0, 0);
			GameManager gm = GameManager.GetInstance();
			Car first = (Car)gm.activeCars[0], second = (Car)gm.activeCars[1], last = (Car)gm.activeCars[9];
			first.raceFinished = true;
			// The finished car keeps first place despite very low lap points, and the last car,
			// given lap 3, moves ahead of every unfinished car.
			first.lapPointsCompare = -50000;
			last.lap = 3;
			g.Do("wait 0.1");
			Assert.Equal(1, first.ranking);
			Assert.Equal(2, last.ranking);
			Assert.True(second.ranking > 2);
			// The cars from index 1 on must come in descending lapPointsCompare order.
			for (int i = 1; i < 9; i++) Assert.True(((Car)gm.activeCars[i]).lapPointsCompare >= ((Car)gm.activeCars[i + 1]).lapPointsCompare);
		}
	}

	[Theory]
	[InlineData(1, 24000, true)]
	[InlineData(3, 8000, true)]
	[InlineData(4, 0, false)]
	public void RankCashAndTheWinFollowTheCupsMinWinRank(int ranking, int rankCash, bool won)
	{
		using (GameRun g = new GameRun())
		{
			StartRace(g, 0, 0);
			GameManager gm = GameManager.GetInstance();
			gm.playerCarScript.ranking = ranking;
			// Starting SetRaceFinished directly ends the race at the set rank without driving;
			// g.Printed holds everything since start, so a sound printed as the coroutine starts
			// is not missed.
			gm.StartCoroutine(gm.SetRaceFinished());
			string results = g.Printed + g.Do("wait 2", "screen");
			Assert.Equal(rankCash, HUDCashManager.GetInstance().GetRankCash());
			Assert.Equal(won, gm.trackDatabase.cupRaces[0].cupTracks[0].won);
			Assert.Contains(won ? "sound: race_won" : "sound: sirene", results);
			Assert.Contains(won ? "You have beaten this track!" : "No cash for rank 4-10:", results);
		}
	}

	[Fact]
	public void WinningTheLastPlatinumTrackWithAllOthersWonUnlocksTheBusses()
	{
		using (GameRun g = new GameRun())
		{
			g.Do("wait 0.1");
			// Every platinum track is unlocked and won except the last, which this race wins.
			foreach (Track t in GameManager.GetInstance().trackDatabase.cupRaces[3].cupTracks) t.unlocked = t.won = true;
			GameManager.GetInstance().trackDatabase.cupRaces[3].cupTracks[4].won = false;
			StartRace(g, 3, 4);
			GameManager gm = GameManager.GetInstance();
			string s = VisitCheckpoints(g) + g.Do("wait 2", "screen");
			Assert.Contains("All Tracks unlocked - Bonus Cars unlocked: 2 Busses", s);
			Assert.Contains("sound: race_won2", s);
			Assert.Equal(1, gm.carUnlockStatus[25]);
			// CAR_UNLOCK holds 27 entries, so index 26 is the last one.
			Assert.Equal("1", PlayerPrefs.GetString("CAR_UNLOCK").Split(',')[26]);
		}
	}

	[Fact]
	public void CarTexturesFromTheirBundleReplaceTheCarsMaterials()
	{
		using (GameRun g = new GameRun())
		{
			g.Do("wait 6");
			StartRace(g, 0, 0);
			Car car = GameManager.GetInstance().playerCarScript;
			// The body's material is a modified copy whose texture carries the bundle material's
			// texture name but is a different object.
			Assert.EndsWith("(Modified)", car.bodyGraphicsObject.renderer.material.name);
			Assert.Equal(((Material)GameManager.GetInstance().carMaterials[car.myCarPrefabIndex]).mainTexture.name, car.bodyGraphicsObject.renderer.material.mainTexture.name);
			Assert.NotSame(GameManager.GetInstance().carMaterials[car.myCarPrefabIndex].mainTexture, car.bodyGraphicsObject.renderer.material.mainTexture);
		}
	}

	[Fact]
	public void LoadedTrackLinksItsWaypointsAndSavesTheSameDataBack()
	{
		using (GameRun g = new GameRun())
		{
			g.Do("wait 0.1");
			TrackManager tm = TrackManager.GetInstance();
			foreach (Cup cup in tm.trackDatabase.cupRaces)
				for (int i = 0; i < cup.cupTracks.Length; i++)
				{
					string data = cup.cupTracks[i].trackData;
					tm.PurgeTrack();
					tm.LoadTrack(System.Array.IndexOf(tm.trackDatabase.cupRaces, cup), i);
					Waypoint start = (Waypoint)WaypointManager.instance.GetStartWaypoint().GetComponent(typeof(Waypoint));
					Assert.Equal("Waypoint 0 - Start", start.name);
					int n = 1;
					// n counts the start; the cap of 100 makes a broken ring fail instead of
					// looping forever.
					for (Waypoint w = start.nextWaypoint; w != start; w = w.nextWaypoint) Assert.True(++n < 100);
					Assert.Equal(GameObject.FindGameObjectsWithTag("Waypoint").Length, n);
					for (Waypoint w = start.nextCheckpoint; w != start; w = w.nextCheckpoint) Assert.True(w.isCheckpoint && w.waypointNumber > 0);
					tm.SaveTrack(System.Array.IndexOf(tm.trackDatabase.cupRaces, cup), i);
					// Saving the freshly loaded track must give back the same text it was loaded
					// from.
					Assert.Equal(data, cup.cupTracks[i].trackData);
				}
		}
	}

	[Fact]
	public void EveryAICarFinishesALapOfEveryCupTrackWithoutFallingThroughTheGround()
	{
		// Runs all 4 cups × 5 tracks, each for up to 90 one-second steps, failing as soon as any
		// car drops below y = -1.
		for (int cup = 0; cup < 4; cup++)
			for (int track = 0; track < 5; track++)
				using (GameRun g = new GameRun())
				{
					StartRace(g, cup, track);
					GameManager gm = GameManager.GetInstance();
					for (int second = 0; second < 90 && !AllAIFinished(gm); second++)
					{
						g.Do("wait 1");
						foreach (Car car in gm.activeCars) Assert.True(car.transform.position.y > -1, car.name + " fell through on cup " + cup + " track " + track);
					}
					Assert.True(AllAIFinished(gm), "cup " + cup + " track " + track + ": an AI car did not finish its lap");
				}
	}

	static bool AllAIFinished(GameManager gm)
	{
		foreach (Car car in gm.activeCars) if (car.aiCar && !car.raceFinished) return false;
		return true;
	}
}
