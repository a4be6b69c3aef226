/*
 * Runs the race game: it loads saved settings and progress at start-up, streams the level and car
 * textures from asset bundles, builds the start grid, runs the countdown, ranks cars every other
 * frame, steers the camera target and pays out when a race ends. Cars spawned by SetupRace or
 * StartFreedrive go into activeCars, which Update sorts into race order and which SetRaceFinished
 * and CheckAllAICarsFinished read. The race coroutines fix the order of work: purge the track,
 * load a track, show the HUD, spawn cars, lock them, count down, release them. Cash, car unlocks,
 * selection and track progress persist through PlayerPrefs strings and integers.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class GameManager : MonoBehaviour
{
	/// <summary>
	/// Cached by GetInstance on first lookup and cleared by OnApplicationQuit.
	/// </summary>
	static GameManager instance;
    /// <summary>
    /// Line separator used by SavePlayerProgress; LoadPlayerProgress splits on the same character.
    /// </summary>
    private string NL = "\n";

    /// <summary>
    /// STARTED is set only after the countdown or the free-drive setup has finished;
    /// SetRaceFinished sets FINISHED and CleanupRace returns it to MENU.
    /// </summary>
    public RaceStatus raceStatus = RaceStatus.MENU;
    public RaceMode raceMode = RaceMode.CUP;

    public GameObject[] carPrefabs;
    public Material[] carMaterials;
    /// <summary>
    /// Filled by StreamCarTextures with one copy per entry of carMaterials, so it needs at least as
    /// many slots as carMaterials.
    /// </summary>
    public Material[] carMaterialsModified;
    /// <summary>
    /// One entry per car prefab index, 1 for unlocked and 0 for locked; stored as a comma-separated
    /// string under the CAR_UNLOCK key.
    /// </summary>
    public int[] carUnlockStatus;

    public GameObject playerCar;
    public Car playerCarScript;

    /// <summary>
    /// Holds Car components rather than GameObjects; Update reorders it so index 0 is the race
    /// leader.
    /// </summary>
    public UnityScript.Lang.Array activeCars;

    public GUIText debugGui;
    public bool DEBUG_START;

    public int lapsToDrive = 1;

    /// <summary>
    /// Counts frames so the ranking sort runs on every second frame only.
    /// </summary>
    int refreshCounter;
    /// <summary>
    /// Start-grid slot given to the player's car; a value at or beyond totalCars spawns no player
    /// car and makes the camera follow the last car spawned.
    /// </summary>
    public int playerCarPosition;
    public int totalCars = 10;

    /// <summary>
    /// Index into carPrefabs, read from and written to the SELECTED_CAR preference.
    /// </summary>
    public int selectedCar;

    public TrackDatabase trackDatabase;
    public int playerCash;

    public HUDInAirControlsManager keyboardInAirControls;
    public bool inAirControlControlAllowed = true;
    public bool inAirControlHelpAllowed = true;

    public GameObject dustEmitterPrefab;

    /// <summary>
    /// Each of these holds the lowest value over all car prefabs in x and the highest in y, as
    /// filled by AverageCarData.
    /// </summary>
    public Vector2 carDataAcceleration;
    public Vector2 carDataSteeringAngle;
    public Vector2 carDataHighspeed;
    public Vector2 carDataTorque;
    public Vector2 carDataWeight;
    public Vector2 carDataShocks;

    public GameObject musicManagerPrefab;

    public GameObject cameraTargetPoint;
    /// <summary>
    /// Cached in Start because Update moves and turns this transform on every frame.
    /// </summary>
    Transform cameraTargetPointTransform;
    public Vector3 cameraTargetOffset;
    public Vector3 cameraTargetDirection;
    /// <summary>
    /// Last direction that did not point behind the car; starts at zero until the first good frame.
    /// </summary>
    public Vector3 cameraTargetDirectionPreviousAndGood;

    /// <summary>
    /// Added in Update so the look vector is never exactly zero, even when the direction vector is
    /// zero.
    /// </summary>
    Vector3 nonNullVector3 = new Vector3(0.001f, 0.001f, 0.001f);

    public bool mainLevelLoaded;
    public bool carTexturesLoaded;

    /// <summary>
    /// Only the first three entries are placed over cars; all entries are parked far below the
    /// track when hidden.
    /// </summary>
    public GameObject[] rankingNumbers;

    /// <summary>
    /// Copied into each player car when spawned; loaded from the Y-AXIS preference with 1 as
    /// default.
    /// </summary>
    public int inAirYAxis = 1;

    //------------------------------------------------
    //------------------------------------------------
    public void Start()
    {
        // Both flags stay false until the streaming coroutines finish; GetCarHighresMaterial
        // returns null while the texture flag is false.
        mainLevelLoaded = false;
        carTexturesLoaded = false;

        for(int i = 0; i < rankingNumbers.Length; i++)
            rankingNumbers[i].transform.position = new Vector3(0, -500, 0); //move it out of view

        // Writes each prefab's index into its Car component so a spawned car knows which prefab it
        // came from.
        for(int i = 0; i < carPrefabs.Length; i++)
        {
            Car c = (Car)carPrefabs[i].GetComponent(typeof(Car));
            c.myCarPrefabIndex = i;
        }

        // Must be cached before the first Update, which uses it as soon as a player car exists.
        cameraTargetPointTransform = cameraTargetPoint.transform;

        // The sound manager is expected in the scene; the music manager is created from its prefab
        // only when none is found.
        GameObject sm = GameObject.Find("_SoundManager");
        GameObject mm = GameObject.Find("_MusicManager");
        if (null == mm)
            mm = (GameObject)Instantiate(musicManagerPrefab, Vector3.zero, Quaternion.identity);

        // Both managers are parented to the main camera at its origin so their audio follows the
        // camera.
        mm.transform.parent = Camera.main.transform;
        sm.transform.parent = Camera.main.transform;
        mm.transform.localPosition = sm.transform.localPosition = Vector3.zero;

        // Created here so SetupRace and StartFreedrive can clear it without a null check.
        activeCars = new UnityScript.Lang.Array();
        selectedCar = PlayerPrefs.GetInt("SELECTED_CAR", 0);

        UpdatePlayerInAirControlSettings();
        UpdatePlayerCarInAirYAxis();
        LoadPlayerCash();

        // Defaults are set first so that any slot not found in the saved string keeps locked, with
        // index 0 unlocked.
        carUnlockStatus = new int[carPrefabs.Length];
        carUnlockStatus[0] = 1; //Crusher always available
        for (int i = 1; i < carUnlockStatus.Length; i++)
            carUnlockStatus[i] = 0;
        LoadCarUnlockStatus();

        LoadPlayerProgress();

        // Runs before streaming so the car stat ranges are ready for menus regardless of download
        // progress.
        AverageCarData();
        StartCoroutine(StartDataStreamingSequence());
    }

    //-------------------------------------------
    public void Update()
    {
        // With the reset to 0 inside the block, the sort runs on frames 2, 4, 6 and so on.
        refreshCounter++;
        if (refreshCounter == 2 && activeCars != null)
        {
            // An exchange sort: each outer pass swaps any later car with more lap points into slot
            // i, so slot i ends holding the highest remaining value, and that car gets ranking i +
            // 1.
            int carCount = activeCars.Count;
            for (int i = 0; i < carCount; i++)           // Using Bubble sort technique to find the cars position in race
            {
                for (int j = i + 1; j < carCount; j++)
                {
                    // A car that has finished is never swapped out of its slot, which freezes the
                    // finishing order; cars behind it can still swap among themselves.
                    if (!((Car)activeCars[i]).raceFinished && ((Car)activeCars[i]).lapPointsCompare < ((Car)activeCars[j]).lapPointsCompare)
                    {            // Sorts top-down
                        Car temp = (Car)activeCars[i];
                        activeCars[i] = activeCars[j];
                        activeCars[j] = temp;
                    }
                }
                ((Car)activeCars[i]).ranking = i + 1;
            }
            refreshCounter = 0;
        }

        if (Input.GetButtonDown("Screenshot"))
            Screenshot.TakeScreenshot();

        if (playerCarScript)
        {
            // Forward is scaled by 3 so that at low speed the direction is mostly the car's nose;
            // a stationary car gives exactly its forward vector.
            Vector3 playerForward = playerCar.transform.TransformDirection(Vector3.forward) * 3f;
            cameraTargetDirection = Vector3.Normalize(playerCar.rigidbody.velocity + playerForward);
            // Before the start the camera looks straight along the car, ignoring any sliding or
            // settling of the body.
            if (!playerCarScript.raceStarted)
                cameraTargetDirection = playerCar.transform.TransformDirection(Vector3.forward);

            // Compared with the motion direction below to spot travel against the car's facing.
            Vector3 myForward = playerCar.transform.TransformDirection(Vector3.forward);
			// A negative dot product means the motion points behind the car; in that case the last
			// good direction is used instead.
			if (Vector3.Dot(myForward, cameraTargetDirection) < 0)
			{
				//this is when the player would drive backwards (not allowed and produce ugly construction)
				cameraTargetDirection = cameraTargetDirectionPreviousAndGood;
			}
			else
			//follow camera
			{
				// Stored only when the direction is in front of the car, so the fallback never
				// points backwards.
				cameraTargetDirectionPreviousAndGood = cameraTargetDirection;
			}

            // The target point sits above the car by the category-dependent offset set during
            // spawning.
            cameraTargetPointTransform.position = playerCar.transform.position + cameraTargetOffset;

            Vector3 lookAtTarget = playerCar.transform.position;
            // The look vector is the nonNullVector3 plus four times the direction; if the
            // direction is zero it still has length, so LookRotation receives a usable vector.
            Vector3 lookAtMe = playerCar.transform.position + nonNullVector3 + cameraTargetDirection * 4;
            Quaternion lookRot = Quaternion.LookRotation(lookAtMe - lookAtTarget);

            cameraTargetPointTransform.rotation = Quaternion.Lerp(cameraTargetPointTransform.rotation, lookRot, Time.time * 38);

            // Overhead ranking numbers are shown only in cup races with more than three cars, and
            // never over the player's own car.
            if (raceMode == RaceMode.CUP && totalCars > 3)
            {
                //top three get ranking numbers above their heads
                int rankTopAmount = 3;
                for (int topRanking = 0; topRanking < rankTopAmount; topRanking++)
                {
                    // Each of the top three slots gets its number 1.5 units above that car; if the
                    // player holds the slot, the number is moved out of view instead.
                    if (((Car)activeCars[topRanking]).manualInput)
                        rankingNumbers[topRanking].transform.position = new Vector3(0, -300, 0);
                    else
                        rankingNumbers[topRanking].transform.position = new Vector3(0, 1.5f, 0) + ((Car)activeCars[topRanking]).transform.position;
                }
            }
        }
    }


    /// <summary>
    /// Used to end the player's airtime bonuses once no AI car is still racing.
    /// </summary>
    public void CheckAllAICarsFinished()
	{
		// Stays true when activeCars is empty or holds only manual-input cars.
		bool allAICarsFinished = true;
		int carCount = activeCars.Count;
		for (int i = 0; i < carCount; i++)
			if (!((Car)activeCars[i]).manualInput && !((Car)activeCars[i]).raceFinished)
				allAICarsFinished = false;

		// Blocking airtime and pushing its calculation time one second ahead stops the player
		// earning airtime after the AI field is done.
		if (allAICarsFinished)
		{
            playerCarScript.airtimeBlocked = true;
            playerCarScript.airtimeNoCalculationTime = Time.time + 1;
        }
	}

	//---------------------------------------------------------
	public IEnumerator SetRaceFinished()
	{
        // Run as a coroutine; everything before the single wait at the end happens in the same
        // frame.
        raceStatus = RaceStatus.FINISHED;

        // Hides the overhead ranking numbers before the race-over screen appears.
        for (int i = 0; i < rankingNumbers.Length; i++)
        {
            LookAtCamera lac = (LookAtCamera)rankingNumbers[i].GetComponent(typeof(LookAtCamera));
            lac.TurnOff();
        }

        // The empty string stands for nothing unlocked; it is replaced below only on a first win
        // of a track.
        HUDRaceOverManager.GetInstance().SetUnlockStatus(""); //default, used as flass in fade later if we win but this unlocked nothing

		playerCarScript.raceFinished = true;
		keyboardInAirControls.enabled = false;
		HUDInAirControlsManager.GetInstance().TurnOff();

		// Gives the race-over screen a two-second window before it accepts the escape key.
		GuiSystem.GetInstance().raceOverScreenTimeout = Time.time + 2; //esc key blocked approx 2 seconds

		// A win is any ranking up to and including the cup's minWinRank.
		if (playerCarScript.ranking <= trackDatabase.cupRaces[GuiSystem.GetInstance().GetSelectedCup()].minWinRank)
		{
            // Pays 8000 per position above the limit plus one: with minWinRank 3, first place
            // earns 3 × 8000 = 24000 and third place earns 8000.
            int rankingPositionsToWin = trackDatabase.cupRaces[GuiSystem.GetInstance().GetSelectedCup()].minWinRank + 1 - playerCarScript.ranking; //minWinRanking uses zero based index
			int addRankCash = rankingPositionsToWin * 8000;
			HUDCashManager.GetInstance().SetRankCash(addRankCash);

            // The unlock message is chosen only when this track had not been won before; cup 3,
            // race 4 gets the bonus-car message.
            if (!trackDatabase.cupRaces[GuiSystem.GetInstance().GetSelectedCup()].cupTracks[GuiSystem.GetInstance().GetSelectedRace()].won)
                if (3 == GuiSystem.GetInstance().GetSelectedCup() && 4 == GuiSystem.GetInstance().GetSelectedRace()) //only give bonus by finishing the last cup's last track for the first time
                    HUDRaceOverManager.GetInstance().SetUnlockStatus("All Tracks unlocked - Bonus Cars unlocked: 2 Busses");
                else
                    HUDRaceOverManager.GetInstance().SetUnlockStatus("You have beaten this track!");
            
            // Set after the message check so the first-win test above sees the old value, then
            // saved at once.
            trackDatabase.cupRaces[GuiSystem.GetInstance().GetSelectedCup()].cupTracks[GuiSystem.GetInstance().GetSelectedRace()].won = true;
            SoundManager.GetInstance().PlaySound(SoundType.FINISH_WIN);
            SavePlayerProgress();
        }
		else
            SoundManager.GetInstance().PlaySound(SoundType.FINISH_LOSE);

        //check if bonus cars unlocked (all levels won)
        bool allTracksWon = true;
        // Bonus cars need all five tracks of cup 3 both unlocked and won, checked after this
        // race's win was recorded.
        for (int i = 0; i < 5; i++)
            if (!trackDatabase.cupRaces[3].cupTracks[i].unlocked || !trackDatabase.cupRaces[3].cupTracks[i].won)
                allTracksWon = false;

        // Checking slot 25 for 0 makes the bonus unlock and its sound happen only once.
        if (allTracksWon && GameManager.GetInstance().carUnlockStatus[25] == 0) //unlock bonus cars
        {
            GameManager.GetInstance().carUnlockStatus[25] = 1;
            GameManager.GetInstance().carUnlockStatus[26] = 1;
            GameManager.GetInstance().SaveCarUnlockStatus();

            SoundManager.GetInstance().StartCoroutine(SoundManager.GetInstance().PlayDelayedSound(SoundType.BONUS_UNLOCKED, 0.9f));
        }

        // The HUD total includes the rank cash set above, so the win bonus reaches the saved
        // balance here.
        int earned = HUDCashManager.GetInstance().GetTotalCash();
        playerCash += earned;
        SavePlayerCash();

        // The menu changes first; the fades start 0.2 seconds later.
        GuiSystem.GetInstance().SetMenuState(MenuState.RACE_OVER);
        yield return new WaitForSeconds(0.2f);

        HUDRaceOverManager.GetInstance().StartCoroutine(HUDRaceOverManager.GetInstance().FadeIn());
        HUDRaceOverFlagManager.GetInstance().StartCoroutine(HUDRaceOverFlagManager.GetInstance().FadeIn());
        CameraManager.GetInstance().ArrowFadeOut();
    }


    //--------------------------------------------
    public void CleanupRace()
    {
        // Resets state for the menu, destroys every car, saves progress and purges the loaded
        // track.
        raceStatus = RaceStatus.MENU;
        RemoveAllCars();

        HUDInAirControlsManager.GetInstance().TurnOff();
        // Saved before the purge so progress from the race is kept.
        SavePlayerProgress();
        TrackManager.GetInstance().PurgeTrack();
        for (int i = 0; i < rankingNumbers.Length; i++)
        {
            LookAtCamera lac = (LookAtCamera)rankingNumbers[i].GetComponent(typeof(LookAtCamera));
            lac.TurnOff();
        }
    }


    //--------------------------------------------
    public void PrepareRemoveCars()
    {
        // Starts the engine-sound fade on each active car and hides the ranking numbers; nothing
        // is destroyed here.
        for (int i = 0; i < activeCars.Count; i++)
            ((Car)activeCars[i]).StartCoroutine(((Car)activeCars[i]).FadeOutEngineSound());

        for (int i = 0; i < rankingNumbers.Length; i++)
            rankingNumbers[i].transform.position = new Vector3(0, -500, 0); //move it out of view
    }


    //--------------------------------------------
    public void RemoveAllCars()
    {
        // Finds cars by tag, so any Car-tagged object goes, including ones not listed in
        // activeCars; activeCars keeps its entries until the next Clear.
        GameObject[] cars = GameObject.FindGameObjectsWithTag("Car");
        foreach(GameObject car in cars)
            GameObject.Destroy(car);
    }


    //---------------------------------------------------------
	public IEnumerator StartFreedrive()
	{
        // Set first so Update skips the cup-only overhead ranking numbers.
        raceMode = RaceMode.FREEDRIVE;

        for(int i = 0; i < rankingNumbers.Length; i++)
            rankingNumbers[i].transform.position = new Vector3(0, -500, 0); //move it out of view

		// In a Unity coroutine, yielding a plain number waits one frame; the number itself is not
		// a duration.
		TrackManager.GetInstance().PurgeTrack();
		// One frame passes between purging the old track and loading the free-drive track.
		yield return 2;
		TrackManager.GetInstance().LoadFreedriveTrack();
		yield return 3;

		HUDRankingManager.GetInstance().StartCoroutine(HUDRankingManager.GetInstance().FadeIn());
		HUDCashManager.GetInstance().StartCoroutine(HUDCashManager.GetInstance().FadeIn());

		// Free drive lists only the player's car, so ranking and the all-AI-finished check see a
		// single car.
		activeCars.Clear();

		SmoothFollow sf = CameraManager.GetInstance().smoothFollow;
		GameObject spawnPoint = GameObject.FindWithTag("Respawn");
		// Takes the car from the saved selection preference, not from the selectedCar field.
		GameObject c = (GameObject)Instantiate(carPrefabs[PlayerPrefs.GetInt("SELECTED_CAR", 0)],
                                               spawnPoint.transform.position,
                                               spawnPoint.transform.rotation);

		Car carObj = (Car)c.GetComponent(typeof(Car));
		carObj.inAirYAxis = inAirYAxis;
        activeCars.Add(carObj);
		c.name = "Player";
		carObj.StartCoroutine(carObj.DelayedEnableResetCar());

		sf.height = GetCameraCarHeight(carObj.carCategory);
		sf.distance = GetCameraCarDistance(carObj.carCategory);
		cameraTargetOffset = new Vector3(0, GetCameraCarFocusPointHeight(carObj.carCategory), 0);
		sf.target = cameraTargetPoint.transform;
		// Unlike cup races, the handbrake is released at once because there is no countdown.
		carObj.Handbrake(false);

		playerCarScript = carObj;
		playerCar = c;
		CameraManager.GetInstance().carTargetScript = carObj;

		// No checkpoints in free drive, so the arrow is parked far below the track.
		CheckpointArrow.GetInstance().SetPosition(new Vector3(0, -300, 0), Quaternion.identity);
		CheckpointBlinkPlane.GetInstance().UnsetCar();

		// Control and raceStarted are given one frame after the camera is wired up.
		yield return 4;
		playerCarScript.manualInput = true;
		carObj.EnablePlayerCar();
		carObj.raceStarted = true;
		yield return 5;

		// The controls help fades in for three seconds and out over the next two before keyboard
		// in-air controls are enabled.
		raceStatus = RaceStatus.STARTED;
		HUDControlsManager.GetInstance().StartCoroutine(HUDControlsManager.GetInstance().FadeIn());
		yield return new WaitForSeconds(3);
		HUDControlsManager.GetInstance().StartCoroutine(HUDControlsManager.GetInstance().FadeOut());
		yield return new WaitForSeconds(2);

		if (inAirControlHelpAllowed)
			keyboardInAirControls.enabled = true;
	}


    //---------------------------------------------------------
    public void SetupRace()
    {
        // Builds the cup-race grid: totalCars cars in pairs, two per row, with the player in
        // playerCarPosition and random AI cars elsewhere.
        activeCars.Clear();
		int carPositionY = 0;
        int xPos = 0;
        float xOff = 5;
        float yOff = 2;

        SmoothFollow sf = CameraManager.GetInstance().smoothFollow;

        float aiSpeedModifier = TrackManager.GetInstance().GetAISpeedModifier(GuiSystem.GetInstance().GetSelectedCup());

        GameObject spawnPointGo = GameObject.FindWithTag("Respawn");
        // Flipped before first use, so cars alternate +0.5 and -0.5 along the track to stagger
        // each row.
        float zSpawnSwitch = -0.5f;
        // Grid trace: car 0 at local (-2, 2, 0.5), car 1 at (2, 2, -0.5), car 2 at (-2, 2, -4.5),
        // car 3 at (2, 2, -5.5), and each later pair five units further back.
        for (int i = 0; i < totalCars; i++)
        {
            // Despite its name, yOff sets the side offset: even-indexed cars go to -2 and
            // odd-indexed cars to +2.
            float xPosMod = yOff;
            if(i % 2 == 0)
                xPosMod *= -1; //to the right (or left) of start point

            zSpawnSwitch *= -1; //change z position of spawn point with each spawn for more diversity in start grid

            // TransformPoint turns the local grid offset into world space around the spawn point's
            // position and rotation.
            Vector3 spawnPos = spawnPointGo.transform.TransformPoint(new Vector3(xPosMod, 2, xPos + zSpawnSwitch));
			// The integer Range excludes its upper bound, so AI cars come from prefab indices 0 to
			// 24 only, never 25 or above.
			int indexRand = Random.Range(0,25); //get a random car
            // The player's slot uses the selected car regardless of the random pick.
            if(i == playerCarPosition)
                indexRand = selectedCar;

            GameObject c = (GameObject)Instantiate(carPrefabs[indexRand], spawnPos, spawnPointGo.transform.rotation);
            Car carScript = (Car)c.GetComponent(typeof(Car));

            activeCars.Add(carScript);

            // Make things happen to the player's car
            if (i == playerCarPosition)
            {
                c.name = "Player";
                sf.height = GetCameraCarHeight(carScript.carCategory);
                sf.distance = GetCameraCarDistance(carScript.carCategory);
                cameraTargetOffset = new Vector3(0, GetCameraCarFocusPointHeight(carScript.carCategory), 0);
                sf.target = cameraTargetPoint.transform;
                carScript.Handbrake(true);
				carScript.inAirYAxis = inAirYAxis;
				playerCarScript = carScript;
                playerCar = c;
                playerCarScript.playerName = "Player";
                CameraManager.GetInstance().carTargetScript = carScript;
            }
            else
            {
                c.name = "AI Player " + i;
                carScript.SetAICar();
                carScript.Handbrake(true);
                carScript.aiSpeedModifier = aiSpeedModifier;
            }

            // Setup the camera stuff
            if (playerCarPosition >= totalCars)
                sf.target = c.transform;

            // After every second car the row counter resets and the row moves five units back.
            carPositionY++;
            if (carPositionY > 1)
            {
                carPositionY = 0;
                xPos -= (int)xOff;
            }
        }

        // The checkpoint arrow starts on the track's first waypoint.
        GameObject startWpGo = WaypointManager.instance.GetStartWaypoint();
        CheckpointArrow.GetInstance().SetPosition(startWpGo.transform.position, startWpGo.transform.rotation);
    }


    //------------------------------------------------
    //------------------------------------------------
	public IEnumerator StartRace()
	{
        // Set first so Update shows overhead ranking numbers during this race.
        raceMode = RaceMode.CUP;

        // Numbers are hidden and their camera-facing turned off until the countdown has run.
        for (int i = 0; i < rankingNumbers.Length; i++)
        {
            rankingNumbers[i].transform.position = new Vector3(0, -500, 0); //move it out of view
            LookAtCamera lac = (LookAtCamera)rankingNumbers[i].GetComponent(typeof(LookAtCamera));
            lac.TurnOff();
        }

        int currentCup = GuiSystem.GetInstance().GetSelectedCup();
        int currentRace = GuiSystem.GetInstance().GetSelectedRace();

        // Purge and load are one frame apart, as in StartFreedrive.
        TrackManager.GetInstance().PurgeTrack();
        yield return 2;

        TrackManager.GetInstance().LoadTrack(currentCup, currentRace);
        yield return 3;

        HUDRankingManager.GetInstance().StartCoroutine(HUDRankingManager.GetInstance().FadeIn());
		HUDLapsManager.GetInstance().StartCoroutine(HUDLapsManager.GetInstance().FadeIn());
        HUDLaptimeManager.GetInstance().StartCoroutine(HUDLaptimeManager.GetInstance().FadeIn());
        HUDCashManager.GetInstance().StartCoroutine(HUDCashManager.GetInstance().FadeIn());
        CameraManager.GetInstance().ArrowFadeIn();
        // SetupRace runs after the track load, because it needs the track's Respawn point and
        // start waypoint.
        SetupRace();
        // Waits a frame so the new cars exist before the tag search below.
        yield return 4;

        playerCarScript.manualInput = true;
        // This list is reused after the countdown to start and release each car.
        GameObject[] cars = GameObject.FindGameObjectsWithTag("Car");
        foreach (GameObject c in cars)
        {
            Car carComp = (Car)c.GetComponent(typeof(Car));
            carComp.SetupStartWaypoint();
            // Without the debug flag each car's rigidbody is locked through the countdown.
            if (!DEBUG_START)
                carComp.StartCoroutine(carComp.LockRigidbody());
        }

        // Countdown runs 3 seconds of controls help, then 3, 2 and 1 one second apart, then 0 with
        // the race sound.
        if (!DEBUG_START)
        {
            raceStatus = RaceStatus.COUNTDOWN;
            HUDControlsManager.GetInstance().StartCoroutine(HUDControlsManager.GetInstance().FadeIn());
            yield return new WaitForSeconds(3);

            SoundManager.GetInstance().PlaySound(SoundType.COUNTDOWN_3);
            HUDCountdownManager.GetInstance().StartCoroutine(HUDCountdownManager.GetInstance().Countdown(3));
            yield return new WaitForSeconds(1);

            SoundManager.GetInstance().PlaySound(SoundType.COUNTDOWN_2);
            HUDCountdownManager.GetInstance().StartCoroutine(HUDCountdownManager.GetInstance().Countdown(2));
            yield return new WaitForSeconds(1);

            HUDControlsManager.GetInstance().StartCoroutine(HUDControlsManager.GetInstance().FadeOut());
            SoundManager.GetInstance().PlaySound(SoundType.COUNTDOWN_1);
            HUDCountdownManager.GetInstance().StartCoroutine(HUDCountdownManager.GetInstance().Countdown(1));
            yield return new WaitForSeconds(1);

            SoundManager.GetInstance().PlaySound(SoundType.COUNTDOWN_RACE);
            HUDCountdownManager.GetInstance().StartCoroutine(HUDCountdownManager.GetInstance().Countdown(0));
        }
        else
            selectedCar = PlayerPrefs.GetInt("SELECTED_CAR", 0);
        // One frame after the countdown, or straight away in debug start, before the cars are
        // released.
        yield return 9;

        // Ranking numbers fade in now that the race begins.
        for (int i = 0; i < rankingNumbers.Length; i++)
        {
            LookAtCamera lac = (LookAtCamera)rankingNumbers[i].GetComponent(typeof(LookAtCamera));
            lac.StartCoroutine(lac.FadeIn(10.0f));
        }

        // Each car starts its race and drops the handbrake; only the player's car also gets player
        // input enabled.
        foreach (GameObject c in cars)
        {
            Car carComp = (Car)c.GetComponent(typeof(Car));
            carComp.StartRace();
            carComp.Handbrake(false);
            if (c == playerCar)
                carComp.EnablePlayerCar();
        }

        // Keyboard in-air controls wait one more second after the race status goes to STARTED.
        raceStatus = RaceStatus.STARTED;
        yield return new WaitForSeconds(1);

        if (inAirControlHelpAllowed)
            keyboardInAirControls.enabled = true;
	}


    //------------------------------------------------
    //------------------------------------------------
    public float GetCameraCarHeight(CarCategory carCategory)
	{
		// Chase-camera height per car category: 1, 1.7, 1.2 or 1.8; any other category logs an
		// error and returns 1.
		float chase = 1;
		switch(carCategory)
		{
            case CarCategory.Monster_Trucks:
                chase = 1f;
			    break;
            case CarCategory.Heavy_Trucks:
                chase = 1.7f;
                break;
            case CarCategory.Rat_Buggies:
                chase = 1.2f;
                break;
            case CarCategory.Busses:
                chase = 1.8f;
                break;
            default:
			    Debug.LogError("WARNING: Chase cam height unknown!");
			    break;
		}

		return chase;
	}


    //------------------------------------------------
    //------------------------------------------------
    public float GetCameraCarFocusPointHeight( CarCategory carCategory)
	{
		// All listed categories get 0.3; any other category logs an error and returns 1.
		float chaseFocusPointHeight = 1;
		switch(carCategory)
		{
			case CarCategory.Monster_Trucks:
		        chaseFocusPointHeight = 0.3f;
			    break;
            case CarCategory.Heavy_Trucks:
                chaseFocusPointHeight = 0.3f;
                break;
            case CarCategory.Rat_Buggies:
                chaseFocusPointHeight = 0.3f;
                break;
            case CarCategory.Busses:
                chaseFocusPointHeight = 0.3f;
                break;
            default:
			    Debug.LogError("WARNING: Chase cam height unknown!");
			    break;
		}

		return chaseFocusPointHeight;
	}


    //------------------------------------------------
    //------------------------------------------------
    public float GetCameraCarDistance( CarCategory carCategory)
	{
	    // All listed categories get 4; any other category logs an error and returns 1.
	    float chaseDistance = 1;
	    switch(carCategory)
	    {
            case CarCategory.Monster_Trucks:
			    chaseDistance = 4f;
			    break;
            case CarCategory.Heavy_Trucks:
                chaseDistance = 4f;
                break;
            case CarCategory.Rat_Buggies:
                chaseDistance = 4f;
                break;
            case CarCategory.Busses:
                chaseDistance = 4f;
                break;
            default:
			    Debug.LogError("WARNING: Chase cam distance unknown!");
			    break;
	    }

	    return chaseDistance;
    }

    //--------------------------------------------
    public int GetTotalCarsInRace()
    {
        // Counts the grid slots SetupRace fills, not the number of cars currently alive.
        return totalCars;
    }

    //--------------------------------------------
    public GameObject SpawnDemoCar(int index)
    {
        // Creates a static menu display car at the world origin.
        Vector3 spawnPos = new Vector3(0, 0, 0);
        GameObject carGo = (GameObject)Instantiate(carPrefabs[index], spawnPos, Quaternion.identity);
        Car carComp = (Car)carGo.GetComponent(typeof(Car));
        // Called before the component is disabled so the car gets its material while the script
        // still runs.
        carComp.CheckHighresMaterial(); //needed to unseen menu car flash in overlaying HUD
        carComp.enabled = false;

        // Kinematic keeps physics from moving the display car.
        carGo.rigidbody.isKinematic = true;

        return carGo;
    }



    //--------------------------------------------
    public void SaveCurrentlySelectedCar()
    {
        PlayerPrefs.SetInt("SELECTED_CAR", selectedCar);
    }


    //--------------------------------------------
    public IEnumerator BuyItem(int amount)
    {

        // The new balance is saved before the sound plays 0.2 seconds later.
        playerCash -= amount;
        SavePlayerCash();

        yield return new WaitForSeconds(0.2f);
        SoundManager.GetInstance().PlaySound(SoundType.BONUS_CAR_BOUGHT);
    }


    //--------------------------------------------
    public void ResetPlayerCash()
    {
        // Writes zero to the preference and reads it back, so the field and the stored value
        // agree.
        playerCash = 0;

        PlayerPrefs.SetInt("CASH", 0);
        LoadPlayerCash();
    }


    //--------------------------------------------
    public void SavePlayerCash()
    {
        PlayerPrefs.SetInt("CASH", playerCash);
    }


    //--------------------------------------------
    public void LoadPlayerCash()
    {
        // Returns 0 when no cash has been saved.
        playerCash = PlayerPrefs.GetInt("CASH", 0);
    }


    //--------------------------------------------
    public void LoadCarUnlockStatus()
    {
        // The saved form is the comma-separated list written by SaveCarUnlockStatus, such as
        // "1,0,0".
        string unlockStatus = PlayerPrefs.GetString("CAR_UNLOCK",string.Empty);
        // An empty string means nothing saved yet, so the defaults set in Start are written out.
        if (unlockStatus.Length > 0)
        {
            // Splits on the comma character; slots after the last stored value keep their current
            // values.
            string[] car_data = unlockStatus.Split(","[0]);
            for (int i = 0; i < car_data.Length; i++)
            {
                // int.Parse throws on any entry that is not a number.
                int isUnlocked = int.Parse(car_data[i]); //this is a value 0 .. 1
                carUnlockStatus[i] = isUnlocked;
            }
        }
        else
            SaveCarUnlockStatus();
    }


    //--------------------------------------------
    public void ResetCarUnlockStatus()
    {
        // Same defaults as Start: index 0 unlocked, all others locked, then written out.
        carUnlockStatus[0] = 1; //Crusher always unlocked
        for (int i = 1; i < carUnlockStatus.Length; i++)
            carUnlockStatus[i] = 0;

        SaveCarUnlockStatus();
    }


    //--------------------------------------------
    public void SaveCarUnlockStatus()
    {
        // Example: a status of 1, 0, 0 becomes "1,0,0", with no comma after the last value.
        string dataString = string.Empty;
        for (int i = 0; i < carUnlockStatus.Length; i++)
        {
            dataString += carUnlockStatus[i];
            if (i < (carUnlockStatus.Length-1) )
                dataString += ",";
        }
        // Stored under the same key LoadCarUnlockStatus reads.
        PlayerPrefs.SetString("CAR_UNLOCK", dataString);
    }


    //In player "last car spawn" version you have to press start if it looses control over it's car
    //this function is required to have only one set base class function for each car in the scene
    public void SetPlayerIsLastCarInStartGrid()
	{
		// With 10 cars this gives slot 9, the last car spawned, at local (2, 2, -20.5) in the back
		// row.
		playerCarPosition = (totalCars-1);
	}


    //--------------------------------------------
    public IEnumerator ResetPlayerProgress()
    {
        // Clears stored progress, locks every cup and track, then unlocks only the first track of
        // the first cup.
        PlayerPrefs.SetString("TRACKDATA", string.Empty);
        for (int i = 0; i < trackDatabase.cupRaces.Length; i++)
        {
			trackDatabase.cupRaces[i].unlocked = false;
            for (int j = 0; j < trackDatabase.cupRaces[i].cupTracks.Length; j++)
            {
				trackDatabase.cupRaces[i].cupTracks[j].unlocked = false;
                trackDatabase.cupRaces[i].cupTracks[j].won = false;
                // After the save and reload below this becomes 1000000, because loading maps any
                // value above 99999 to 1000000.
                trackDatabase.cupRaces[i].cupTracks[j].bestLapTime = 999990;
            }
        }
        trackDatabase.cupRaces[0].unlocked = true;
        trackDatabase.cupRaces[0].cupTracks[0].unlocked = true;

        // Waits one frame before writing and reading back the reset data.
        yield return 2;
        SavePlayerProgress();
        LoadPlayerProgress();
    }


    //--------------------------------------------
    public void SavePlayerProgress()
    {
        // Save in a string and store that in the playerpref
        string dataString = string.Empty;
        // Writes one line per key, such as Cup_0_unlocked:1, Cup_0_track_2_won:0 and
        // Cup_0_track_2_bestLapTime:45.2, each followed by a newline.
        for (int i = 0; i < trackDatabase.cupRaces.Length; i++)
        {
            // Booleans are written as 1 or 0 so loading can parse them as integers.
            dataString += ("Cup_" + i + "_unlocked:" + ((trackDatabase.cupRaces[i].unlocked) ? "1" : "0") + NL);
            for (int j = 0; j < trackDatabase.cupRaces[i].cupTracks.Length; j++)
            {
                dataString += ("Cup_" + i + "_track_" + j + "_unlocked:" + GetIntFromBoolean(trackDatabase.cupRaces[i].cupTracks[j].unlocked) + NL);
                dataString += ("Cup_" + i + "_track_" + j + "_won:" + GetIntFromBoolean(trackDatabase.cupRaces[i].cupTracks[j].won) + NL);
                dataString += ("Cup_" + i + "_track_" + j + "_bestLapTime:" + ConvertFloat2String(trackDatabase.cupRaces[i].cupTracks[j].bestLapTime) + NL);
            }
        }
        // The whole progress table is one string under the TRACKDATA key.
        PlayerPrefs.SetString("TRACKDATA", dataString);
    }


    //--------------------------------------------
    public void LoadPlayerProgress()
    {
        // An empty string leaves the track database as it is.
        string dataString = PlayerPrefs.GetString("TRACKDATA", string.Empty);
		// Without saved data the track database keeps its current values.
		if (dataString.Length == 0)
			return;
        UnityScript.Lang.Array tmpString = new UnityScript.Lang.Array();

	    // Split the lines
		foreach(string val in dataString.Split("\n"[0]))
            tmpString.Add(val);

		// Dump to a list... not useful like this ...
		string[] dataArray = (string[])tmpString.ToBuiltin(typeof(string));
        string findString = string.Empty;
        string foundString = string.Empty;
        float bestLaptime;

        // Each key is looked up by its prefix; a missing cup-unlocked key leaves that cup's flag
        // unchanged.
        for (int i = 0; i < trackDatabase.cupRaces.Length; i++)
        {
            findString = "Cup_" + i + "_unlocked:";
            // GetArrayLine returns the first line starting with the key, and the value is the text
            // after it.
            foundString = GetArrayLine(findString, dataArray);
            if (foundString.Length > 0)
                trackDatabase.cupRaces[i].unlocked = GetBooleanFromInt(int.Parse(foundString.Substring(findString.Length, foundString.Length - findString.Length), System.Globalization.CultureInfo.InvariantCulture));

            for (int j = 0; j < trackDatabase.cupRaces[i].cupTracks.Length; j++)
            {
                findString = "Cup_" + i + "_track_" + j + "_unlocked:";
                foundString = GetArrayLine(findString, dataArray);
				// Track flags default to false before reading, so a missing key locks the track
				// and marks it not won.
				trackDatabase.cupRaces[i].cupTracks[j].unlocked = false;
                if (foundString != null && foundString.Length > 0)
                    trackDatabase.cupRaces[i].cupTracks[j].unlocked = GetBooleanFromInt(int.Parse(foundString.Substring(findString.Length, foundString.Length - findString.Length), System.Globalization.CultureInfo.InvariantCulture));

                findString = "Cup_" + i + "_track_" + j + "_won:";
                foundString = GetArrayLine(findString, dataArray);
				trackDatabase.cupRaces[i].cupTracks[j].won = false;
				if (foundString != null && foundString.Length > 0)
                    trackDatabase.cupRaces[i].cupTracks[j].won = GetBooleanFromInt(int.Parse(foundString.Substring(findString.Length, foundString.Length - findString.Length), System.Globalization.CultureInfo.InvariantCulture));

                findString = "Cup_" + i + "_track_" + j + "_bestLapTime:";
                foundString = GetArrayLine(findString, dataArray);
                // A missing lap-time key counts as 0, which the next check treats as no time.
                if (foundString.Length > 0)
                    bestLaptime = ConvertString2Float(foundString.Substring(findString.Length, foundString.Length - findString.Length));
                else
                    bestLaptime = 0; //not set yet

                // Zero or anything above 99999 becomes 1000000: a saved 999990 loads as 1000000.
                if(bestLaptime == 0 || bestLaptime > 99999) //infinity
                    bestLaptime = 1000000; //highest allowed time

                trackDatabase.cupRaces[i].cupTracks[j].bestLapTime = bestLaptime;
            }
        }
    }


    //--------------------------------------------
    public float ConvertString2Float(string str)
    {
        // Accepts both comma and dot decimals, since values are parsed with the invariant culture.
        str = str.Replace(",", ".");
        return float.Parse(str, System.Globalization.CultureInfo.InvariantCulture);
    }


    //--------------------------------------------
    public string ConvertFloat2String(float val)
    {
        // Converts with the current culture, then replaces a decimal comma with a dot, so 12,5 is
        // saved as "12.5".
        string str = string.Empty + val;
        str = str.Replace(",", ".");
        return str;
    }


    //--------------------------------------------
    public bool GetBooleanFromInt(int value)
    {
        // Only 1 maps to true; 0, 2 or any other value gives false.
        return (value == 1) ? true : false;
    }


    //--------------------------------------------
    public int GetIntFromBoolean(bool value)
    {
        return (value) ? 1 : 0;
    }


    //--------------------------------------------
    public string GetArrayLine(string lookupString, string[] data)
    {
        // Prefix match, so keys must not be prefixes of one another; the trailing colon in each
        // key ends it.
        for (int i = 0; i < data.Length; i++)
            if (data[i].StartsWith(lookupString))
                return data[i];

        // A miss is logged and returns an empty string, which callers treat as no value.
        Debug.LogError("string not found in array: " + lookupString);
        return string.Empty;
    }


    //------------------------------------------------
    //------------------------------------------------
    public void UpdatePlayerCarInAirControls()
	{
        // Refreshes the settings from preferences first so the car reads current values.
        UpdatePlayerInAirControlSettings();

		if (null != playerCarScript)
			playerCarScript.UpdateInAirControlStatus();
	}


    //------------------------------------------------
    //------------------------------------------------
    public void UpdatePlayerCarInAirYAxis()
	{
		// The cached value is also given to cars spawned later in SetupRace and StartFreedrive.
		inAirYAxis = PlayerPrefs.GetInt("Y-AXIS", 1);
		if (null != playerCarScript)
			playerCarScript.inAirYAxis = inAirYAxis;
	}



    //------------------------------------------------
    //------------------------------------------------
    public void UpdateCarsGraphicsSettings()
    //to be called from options menu
	{
        // Applies the current quality level to every object tagged Car.
        GameObject[] cars = GameObject.FindGameObjectsWithTag("Car");
        foreach (GameObject c in cars)
        {
            Car carObj = (Car)c.GetComponent(typeof(Car));
            carObj.SetGraphicsQuality((int)QualitySettings.currentLevel);
        }
    }



    //---------------------------------------------------------
    public void AverageCarData()
    {
        // Despite its name this finds the lowest and highest value of each stat over all prefabs,
        // not an average.
        int cLen = carPrefabs.Length;

        // Each x starts at 9999 and each y at 0 so the first prefab replaces both; accelerations
        // 5, 8 and 3 give (3, 8). With no prefabs the starting values remain.
        carDataAcceleration = new Vector2(9999, 0);
        carDataSteeringAngle = new Vector2(9999, 0);
        carDataHighspeed = new Vector2(9999,0);
        carDataTorque = new Vector2(9999, 0);
        carDataWeight = new Vector2(9999, 0);
        carDataShocks = new Vector2(9999, 0);
		
        // Each stat is compared on its own, so the lowest and highest can come from different
        // cars.
        for (int i=0; i<cLen; i++)
        {
            Car cr = (Car)carPrefabs[i].GetComponent(typeof(Car));
            if(cr.maxAcceleration < carDataAcceleration.x)
                carDataAcceleration.x = cr.maxAcceleration;
            if(cr.maxAcceleration > carDataAcceleration.y)
				carDataAcceleration.y = cr.maxAcceleration;
            if(cr.maxSteeringAngle < carDataSteeringAngle.x)
				carDataSteeringAngle.x = cr.maxSteeringAngle;
            if(cr.maxSteeringAngle > carDataSteeringAngle.y)
				carDataSteeringAngle.y = cr.maxSteeringAngle;
            if(cr.highSpeed < carDataHighspeed.x)
				carDataHighspeed.x = cr.highSpeed;
            if(cr.highSpeed > carDataHighspeed.y)
				carDataHighspeed.y = cr.highSpeed;
            if(cr.maxTorque < carDataTorque.x)
				carDataTorque.x = cr.maxTorque;
            if(cr.maxTorque > carDataTorque.y)
				carDataTorque.y = cr.maxTorque;

            if(cr.rigidbody.mass < carDataWeight.x)
				carDataWeight.x = cr.rigidbody.mass;
            if(cr.rigidbody.mass > carDataWeight.y)
				carDataWeight.y = cr.rigidbody.mass;

            if(cr.suspensionForce < carDataShocks.x)
				carDataShocks.x = cr.suspensionForce;
            if(cr.suspensionForce > carDataShocks.y)
				carDataShocks.y = cr.suspensionForce;
        }
    }

    //--------------------------------------------
    public IEnumerator DisablesShadowsOnCombinedMeshes()
    {
        // The delay gives the level instance, created just before this coroutine starts, time to
        // settle before its children are searched.
        yield return new WaitForSeconds(0.7f);
        // Falls back to the streamed level's clone name when the first root is not found.
        GameObject rootGo = (GameObject.Find("_level-01 Cinema")); //demo level name
        if(null == rootGo)
            rootGo = (GameObject.Find("Industry Level(Clone)")); //native level name

        // Iterating a Transform visits only its direct children.
        foreach (Transform child in rootGo.transform)
		{
			// Only children named Combined mesh change their shadows.
			if (child.name.Equals("Combined mesh"))
			{
				// Meshes with a ground_1 material still receive shadows but do not cast them; all
				// others do neither.
				if (child.renderer.material.name.StartsWith("ground_1"))
				{
					child.renderer.castShadows = false;
                    child.renderer.receiveShadows = true;
				}
				else
				{
					child.renderer.castShadows = false;
					child.renderer.receiveShadows = false;
				}
			}
		}
    }

    //--------------------------------------------
    public void UpdatePlayerInAirControlSettings() //has to be called from other classes, do not change function name!
    {
        // Only the value 1 allows in-air control; the default is 1.
        int in_air_controll_value = PlayerPrefs.GetInt("IN_AIR_CONTROL", 1);
        if (1 == in_air_controll_value)
            inAirControlControlAllowed = true;
        else
            inAirControlControlAllowed = false;

        // In-air help is always allowed, whatever the preference says.
        inAirControlHelpAllowed = true; //always allowed, min version
    }

	//--------------------------------------------
	public void DebugUnlockCurrentCup()
	{
		// Marks the first five tracks of the selected cup unlocked and won; nothing is saved here.
		for (int i = 0; i < 5; i++)
		{
			trackDatabase.cupRaces[GuiSystem.GetInstance().GetSelectedCup()].cupTracks[i].unlocked = true;
            trackDatabase.cupRaces[GuiSystem.GetInstance().GetSelectedCup()].cupTracks[i].won = true;
		}
	}

    //--------------------------------------------
    public IEnumerator StartDataStreamingSequence()
    {
        // Starts level streaming one tenth of a second after Start.
        yield return new WaitForSeconds(0.1f);
        StartCoroutine(StreamLevelData());
    }

    //--------------------------------------------
    //--------------------------------------------
    public IEnumerator StreamLevelData()
    {
        Debug.Log("StreamLevelData start.");
        // Raised during level streaming and set back to Low once the level is in the scene.
        Application.backgroundLoadingPriority = ThreadPriority.High;

		string url = "4x4OffroadLevel.unity3d";
        WWW download = null;
        bool downloadSuccessful = false;

        int safetyCounter = 0;

        // Failed downloads are retried until 200 have failed; then the failure screen is shown and
        // the level is not loaded.
        while (!downloadSuccessful)
        {
            Debug.LogWarning("Level download try #" + safetyCounter);
            
            //--------------------------------------
            if (Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer)
            {
				// Web players load the bundle next to the player data; other platforms read a file
				// one folder above the data folder.
				string pathPrefix = Application.dataPath + "/";
				download = new WWW(pathPrefix + url);
            }
            else
            {
                download = new WWW("file://" + Application.dataPath + "/../" + url);
            }
            
            // Waits until the request finishes, with or without an error.
            yield return download;

            // A null error means success; any error leads to another attempt.
            if (download.error == null)
            {
                downloadSuccessful = true;
                Debug.LogWarning("Download successful for level data!");
            }
            else
            {
                Debug.LogError("Download failure for level data: " + download.error);
            }

            // The counter is checked after each attempt; once it passes 200 the failure menu is
            // shown and the coroutine ends without loading the level.
            safetyCounter++;
            if (safetyCounter > 200) //loops forever if.. infinity
            {
                Debug.LogError("Safety break for downloading level!");
                GuiSystem.GetInstance().StartCoroutine(GuiSystem.GetInstance().SwitchMenu(MenuState.LEVEL_DOWNLOAD_FAILURE));
                yield break;
            }
        }

        Debug.Log("Level data streaming completed.");

        // Loads the level object asynchronously and waits one frame at a time until it is done.
        AssetBundle assetBundle = download.assetBundle;
        AssetBundleRequest abr = assetBundle.LoadAsync("Industry Level", typeof(GameObject));//not working with resources file types

        while (!abr.isDone)
            yield return null;

        // The bundle's main asset is what gets placed in the scene.
        Instantiate(download.assetBundle.mainAsset);
        yield return null;

        // Shadow settings change only after the level instance exists.
        StartCoroutine(DisablesShadowsOnCombinedMeshes());
        yield return null;

        // Set once the level is in the scene; car textures and music start streaming only after
        // this point.
        mainLevelLoaded = true;

        Debug.Log("StreamLevelData finished.");
        Application.backgroundLoadingPriority = ThreadPriority.Low;

        StartCoroutine(StreamCarTextures());
        MusicManager.GetInstance().StartCoroutine(MusicManager.GetInstance().StartDownload());
    }



    //--------------------------------------------
	public Material GetCarHighresMaterial(int index)
	{
		// Returns null until StreamCarTextures has finished, so callers must handle null.
		if(carTexturesLoaded)
			return carMaterialsModified[index];

        return null; //scanning for null later on and duplicate CarHighres function that supplies HQ car texture without null reference.. easy
	}



    //--------------------------------------------
    public IEnumerator StreamCarTextures()
    {
		Debug.Log("StreamCarTextures start.");

		string url = "4x4OffroadCarTextures.unity3d";
		WWW download = null;

		// Same path choice as the level bundle: next to the data on web players, one folder above
		// it elsewhere.
		if (Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer)
		{
			string pathPrefix = Application.dataPath + "/";
			download = new WWW(pathPrefix + url);
		}
		else
		{
			download = new WWW("file://" + Application.dataPath + "/../" + url);
		}

		// Waits for the download; unlike the level, there is no retry or error check.
		yield return download;
		Debug.Log("StreamCarTextures finished.");

		// Loads every texture in the bundle so they can be matched to materials by name.
		UnityEngine.Object[] content = download.assetBundle.LoadAll(typeof(Texture));
        // Each base material is copied so the prefab materials keep their original textures.
        for (int i = 0; i < carMaterials.Length; i++)
        {
			carMaterialsModified[i] = new Material(carMaterials[i]); //instantiate new one..
			carMaterialsModified[i].name += " (Modified)";
		}

		yield return 3;

		//--------------------------------------------------
		for (int i = 0; i < carMaterialsModified.Length; i++)
		{
			// A copy whose current main texture shares a name with a bundle texture gets that
			// bundle texture.
			for (int j = 0; j < content.Length; j++)
			{
				if ((carMaterialsModified[i].mainTexture.name) == (content[j].name))
				{
					carMaterialsModified[i].mainTexture = (Texture)content[j];
				}
			}
		}

        // Set last, so GetCarHighresMaterial returns the copies only after all textures are
        // swapped in.
        carTexturesLoaded = true;
    }



    //--------------------------------------------------
    //--------------------------------------------------
    static public GameManager GetInstance()
    {
        // Searches the scene once and caches the result; a null result is logged and returned.
        if (null == instance)
        {
            instance = (GameManager)FindObjectOfType(typeof(GameManager));
			if (null == instance)
				Debug.Log("Could not locate a GameManager object. You have to have exactly one instance in the scene.");
        }

        return instance;
    }


	public void OnApplicationQuit()
	{
		// Clears the static cache so the next lookup searches the scene again.
		instance = null;
	}
}
