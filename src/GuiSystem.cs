/*
 * Runs the game's menus and race overlays with Unity's immediate-mode GUI, choosing what to draw
 * and which input to accept from the single menuState value. Start reads saved preferences, picks
 * a graphics quality and starts the intro coroutine. After that, Update handles the keyboard and
 * mouse shortcuts for the current state, and OnGUI draws that state's screen and acts on its
 * buttons. Screen changes go through the SwitchMenu family of coroutines, which fade the GUI out
 * through Globals, swap menuState and fade back in, with currentlySwitchingMenues keeping
 * overlapping switches out. A demo car spawned by ShowDemoCar sits behind the menus, and other
 * scripts reach this object through GetInstance to read the selected cup, race and lap record.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]

public class GuiSystem : MonoBehaviour {
	
	/// <summary>
	/// Cached by GetInstance on first lookup and cleared in OnApplicationQuit.
	/// </summary>
	static private GuiSystem instance;
	
	/// <summary>
	/// The loading screen is drawn until IntroSplashScreens moves the state on.
	/// </summary>
	private MenuState menuState = MenuState.CROSSOVER_LOADING_SCREEN;
	/// <summary>
	/// Holds GUI.tooltip from the last OnGUI pass; Update compares it with hoverPrevious so the
	/// hover sound plays once per change of hovered control rather than every frame.
	/// </summary>
	private string hover;
	private string hoverPrevious;
	/// <summary>
	/// Set 0.1 s past each menu switch, so a control that happens to sit under the cursor on the
	/// new screen does not trigger the hover sound straight away.
	/// </summary>
	private float hoverTime;
	private Vector2 instructionsScroll = Vector2.zero;
	/// <summary>
	/// Time.time values armed by ShowDemoCar. The car selection screen draws the locked stamp only
	/// after showLockedStamp and plays its sound once after playLockedStampSound.
	/// </summary>
	private float showLockedStamp;
	/// <summary>
	/// After the stamp sound plays, this is pushed a million seconds ahead, so the sound is heard
	/// once for each car change.
	/// </summary>
	private float playLockedStampSound;
	private float STAMP_DELAY_TIME = .8f;
	public bool DEBUG_MODE;
	public bool DEBUG_INSTANT_START;
	public MenuBackgroundPlane menuBackgroundPlane;
	/// <summary>
	/// The only text the credits screen draws; CreditsTypeText rebuilds it one character at a time.
	/// </summary>
	private string creditsTextLabel = string.Empty;
	public TrackDatabase trackDatabase;
	/// <summary>
	/// Index into trackDatabase.cupRaces; persisted as SELECTED_CUP and used with selectedRace to
	/// address the current track's lap record.
	/// </summary>
	private int selectedCup;
	private int selectedRace;
	public GUISkin guiSkinDefault;
	public GUISkin guiSkinText;
	public GUISkin guiSkinTextSmall;
	public Texture loadingSplash;
	public Texture publisherSplash;
	public Texture lockedStamp;
	/// <summary>
	/// DrawMeterBar reads entries 0 to 4, so this array needs at least five textures.
	/// </summary>
	public Texture[] meterBarStep;
	/// <summary>
	/// The spawned demo car. Update pins it to its parent's origin each frame, and screens that
	/// start a race destroy it and set it to null.
	/// </summary>
	private GameObject currentSelectedCar;
	public GameObject demoCarRotateObject;
	public GUITexture menuBGTexture;
	public Light demoCarLight;
	private string playerName = string.Empty;
	/// <summary>
	/// Compared against Time.time in Update; until it passes, clicks and key presses on the
	/// race-over screen are ignored.
	/// </summary>
	public float raceOverScreenTimeout;
	public Texture checkHook;
	private string NL = "\n";
	/// <summary>
	/// Guard shared by all switch coroutines. Code that calls StopAllCoroutines resets it by hand,
	/// because a switch killed mid-fade would otherwise leave it true and block every later switch.
	/// </summary>
	private bool currentlySwitchingMenues;
	public Texture instructionsNormalKeys;
	public Texture instructionsInAirKeys;
	public bool isPirated;
	/// <summary>
	/// Stays -1 unless CheckPirated finds a problem and sets 2; the PIRACY screen prints it.
	/// </summary>
	public int piracyReason = -1;
	/// <summary>
	/// Page being shown on the credits screen, 1 or 2; Update uses it to decide whether a click
	/// turns the page or leaves the credits.
	/// </summary>
	public int creditsPage = 1;
	
	/// <summary>
	/// True while CreditsTypeText is still adding characters. A click during typing sets
	/// creditsAutoCompletePage instead of turning the page.
	/// </summary>
	public bool creditsIsTyping;
	public bool creditsAutoCompletePage;
	
	/// <summary>
	/// Text drawn in front of the page being typed. CreditsTypeText empties it for page 1 and
	/// appends two line breaks for page 2.
	/// </summary>
	public string creditsText = string.Empty;
	/// <summary>
	/// Page 1 of the credits, typed out by CreditsTypeText. Its last line matches Update's rule
	/// that a click on page 1 moves to page 2.
	/// </summary>
	private string creditsText1 = "About 4x4 Offroad Racing:"
						+ "\nIdea, concept, design & programming: Alex Doe, Brightline Games."
						+ "\nFind us online at: http://www.studio.example"
						+ "\n"
						+ "\nHard Rock music tracks composed by Soundrangers.com."
						+ "\nVehicle sound F/X by Pole Position, http://www.pole.se."
						+ "\nThis game has been developed using the Unity Pro 3D engine"
						+ "\nfrom Unity Technologies. http://unity3d.com."
						+ "\n"
						+ "\nClick for next page.";
	private string creditsText2 = "Brightline Games would like to thank and say hello to:"
						+ "\nFamily & friends, our friends at Unity Technologies, Apple, "
						+ "\nUnify Wiki, the Unity community, Sam Rivers from Pole"
						+ "\nPosition, Chris & Pat from Soundrangers, Jordan Lee "
						+ "\nfrom 3DRT.com, Robin Gray, Casey Hart, Taylor \"Fox\""
						+ "\nMorgan, Jamie K. Stone, Drew \"Ace\" Parker."
						+ "\n"
						+ "\nCopyright: Alex Doe, Brightline Games in 2010. http://www.studio.example"
						+ "\n"
						+ "\n                        Have a nice day!";
	
	
	
	
	/// <summary>
	/// A saved QUALITY of -1 means no stored choice, so the level is picked from the shader model.
	/// For example, a shader level of 25 passes the second test and gives Good. The detected level
	/// is not written back; only the quality arrows in the menus save it.
	/// </summary>
	public virtual void DetectGraphicsQuality() {
		
		int quality = PlayerPrefs.GetInt("QUALITY", -1);
		
		if (quality == -1) {
			
			if (SystemInfo.graphicsShaderLevel >= 30) {
				QualitySettings.currentLevel = QualityLevel.Fantastic;
			} else if (SystemInfo.graphicsShaderLevel >= 20 && SystemInfo.graphicsShaderLevel < 30) {
				QualitySettings.currentLevel = QualityLevel.Good;
			} else {
				QualitySettings.currentLevel = QualityLevel.Fast;
			}
			
			Debug.Log("Initially setting quality settings to " + QualitySettings.currentLevel);
			
		} else {
			// A stored value is cast straight back to the enum, so it must be a value previously
			// written from QualitySettings.currentLevel.
			QualitySettings.currentLevel = (QualityLevel) quality;
		}
		
	}
	
	
	
	/// <summary>
	/// Restores player name, graphics quality and selected cup from PlayerPrefs, shows the menu
	/// backdrop and starts the intro sequence.
	/// </summary>
	public virtual void Start () {
		
		playerName = (PlayerPrefs.GetString("PLAYERNAME", "Player"));
		
		DetectGraphicsQuality();
		
		selectedCup = PlayerPrefs.GetInt("SELECTED_CUP", 0);
		
		demoCarLight.enabled = true;
		menuBackgroundPlane.ToggleDisplay(true);
		
		StartCoroutine(IntroSplashScreens());
		
		if (DEBUG_INSTANT_START) StartCoroutine(DebugInstantStart());
		
		// This runs after the intro coroutine has started. That coroutine waits 0.5 s before its
		// first read of isPirated, so the value is set by then.
		isPirated = CheckPirated();
		
	}
	
	
	/// <summary>
	/// Debug shortcut that waits 0.1 s and then does what the Race button does in cup mode: starts
	/// the game switch, flies the demo car out and destroys it.
	/// </summary>
	public virtual IEnumerator DebugInstantStart() {
		yield return new WaitForSeconds(0.1f);
		StartCoroutine(SwitchMenuGameStart());
		MoveDemoCar.GetInstance().FlyOuterPos();
		
		Destroy(currentSelectedCar);
		currentSelectedCar = null;
		
		yield return null;
	}
	
	
	/// <summary>
	/// Only one switch case runs per frame. The Escape press that pauses in GAME therefore cannot
	/// also unpause in PAUSE during the same frame.
	/// </summary>
	public virtual void Update () {
		switch(menuState) {
			
		case MenuState.RACE_OVER:
			
			if (IsMouseEscapeOrSpacePressed()) {
				// SwitchMenuAwayFromRaceOver sets menuState to NO_ACTION at once, so further
				// presses do not start it again.
				if (Time.time > raceOverScreenTimeout) StartCoroutine(SwitchMenuAwayFromRaceOver());
				
			}
			break;
			
		case MenuState.GAME:
			
			// Pausing is allowed only while the race is running, so Escape during the countdown or
			// after the finish does nothing here.
			if (Input.GetButtonDown("Escape") && GameManager.GetInstance().raceStatus == RaceStatus.STARTED) {
				GameManager.GetInstance().raceStatus = RaceStatus.PAUSED;
				menuState = MenuState.PAUSE;
				AudioListener.pause = true;
				// A time scale of 0 freezes physics and anything timed by scaled time until the
				// resume branch sets it back to 1.
				Time.timeScale = 0;
			}
			
			break;
			
			
		case MenuState.PAUSE:
			
			if (Input.GetButtonDown("Escape")) {
				GameManager.GetInstance().raceStatus = RaceStatus.STARTED;
				menuState = MenuState.GAME;
				AudioListener.pause = false;
				Time.timeScale = 1.0f;
			}
			
			break;	
			
		case MenuState.PUBLISHER_SPLASH:
			
			if (IsMouseEscapeOrSpacePressed()) {
				// Skipping the splash stops every coroutine on this object, including any switch
				// in progress. That is why the guard flag is cleared on the next line before the
				// new switch starts.
				StopAllCoroutines();
				currentlySwitchingMenues = false;
				menuBGTexture.enabled = true;
				if (isPirated) {
					StartCoroutine(SwitchMenu(MenuState.PIRACY));
				} else {
					StartCoroutine(SwitchMenu(MenuState.MAIN));
					ShowMainMenuDemoCar();
				}
			}	
			break;	
			
		case MenuState.CREDITS:
			
			if (IsMouseEscapeOrSpacePressed()) {
				
				// The first click during typing only asks CreditsTypeText to finish the page. A
				// later click, once typing is done, turns the page or leaves.
				if (creditsIsTyping) {
					creditsAutoCompletePage = true;
				} else {
					
					if (creditsPage == 1) {
						creditsPage = 2;
						SoundManager.GetInstance().PlaySound((int)Sounds.Button_Click);
						StartCoroutine(CreditsTypeText(creditsPage));
					} else {
						SoundManager.GetInstance().PlaySound((int)Sounds.Button_Click);
						// Stops the typing coroutine and any switch in progress before returning
						// to the main menu, so the guard flag is reset by hand.
						StopAllCoroutines();
						currentlySwitchingMenues = false;
						ShowMainMenuDemoCar();
						StartCoroutine(SwitchMenu(MenuState.MAIN));
					}
					
				}
				
				
			}
			
			
			break;
			
				
		}
		

		// The sound plays only when the tooltip changed to a non-empty value and the post-switch
		// grace time from SwitchMenu has passed.
		if (hoverPrevious != hover && hover != string.Empty) {
			if (Time.time > hoverTime) SoundManager.GetInstance().PlaySound((int)Sounds.Button_Hover);	
		}
		
		
		hoverPrevious = hover;	
		
		
		
		
		if (currentSelectedCar) {
			// Keeps the demo car at its parent's origin with no local rotation every frame, so it
			// moves and turns only with demoCarRotateObject.
			currentSelectedCar.transform.localPosition = Vector3.zero;
			currentSelectedCar.transform.localRotation = Quaternion.identity;
		}
	}
	
	
	/// <summary>
	/// In DEBUG_MODE the main menu appears at once at full GUI alpha. Otherwise the loading screen
	/// stays for 0.5 s before a fading switch to the main menu, or to the piracy screen if the
	/// check failed. Both paths then place the camera.
	/// </summary>
	public virtual IEnumerator IntroSplashScreens() {
		
		if (DEBUG_MODE == true) {
			menuState = MenuState.MAIN;
			Globals.SetAlpha(1.0f);
			menuBGTexture.enabled = true;
			ShowMainMenuDemoCar(); 
		} else {
			yield return new WaitForSeconds(0.5f); 
			
			menuBGTexture.enabled = true;
			if (isPirated) {		
				StartCoroutine(SwitchMenu(MenuState.PIRACY));
			} else {
			
				StartCoroutine(SwitchMenu(MenuState.MAIN));
				ShowMainMenuDemoCar(); 
			}
		}
		
		CameraManager.GetInstance().SetPosition(new Vector3(0, 5, 0));
		
	}
	
	/// <summary>
	/// Draws one small texture per step, 14 px apart, with the texture index equal to the step
	/// number divided by two. For example, steps = 7 draws seven segments using textures
	/// 0,0,1,1,2,2,3. Steps beyond 10 would fall back to texture 0, and the callers clamp to 1..10.
	/// </summary>
	public virtual void DrawMeterBar(int posx, int posy, float steps) {
		for(int i = 0; i < Mathf.RoundToInt(steps); i++) {
			int payload = 0;
			
			if (i == 0 || i == 1) payload = 0;
			if (i == 2 || i == 3) payload = 1;
			if (i == 4 || i == 5) payload = 2;
			if (i == 6 || i == 7) payload = 3;
			if (i == 8 || i == 9) payload = 4;
			
			GUI.DrawTexture(new Rect(posx + i * 14, posy + 9, 11, 13), meterBarStep[payload], ScaleMode.ScaleAndCrop);
		}
	}
	
	public virtual void ShowStreamingStatus() {
		GUI.skin = guiSkinText;
		
		GUIStyle style = new GUIStyle(GUI.skin.GetStyle("label"));
		style.alignment = TextAnchor.UpperCenter;
		
		// PingPong over 0.4 rises from 0 to 0.4 and back every 0.8 s. Drawing only in the upper
		// half makes the label blink: it shows for 0.4 s of each cycle.
		float animate = Mathf.PingPong(Time.time, 0.4f);
		
		if (animate >= 0.2f) GUI.Label(new Rect(0, 72, Screen.width, 50), "Loading track data. Please wait...", style);
		
	}
	
	/// <summary>
	/// Immediate-mode GUI is rebuilt on every call. Each pass applies the global fade, opens a
	/// full-screen group, draws only the screen for menuState, and handles that screen's clicks in
	/// place. The layout numbers below are defaults that several cases overwrite for their own
	/// screen.
	/// </summary>
	public virtual void OnGUI() {
		
		GUI.skin = guiSkinDefault;
		
		Globals.GuiFader();
		
		GUI.BeginGroup(new Rect(0, 0, Screen.width, Screen.height));


		Vector2 buttonDim = new Vector2(220, 37);
		int pixelOffset = 42;
		int topOffset = 130;
		int pixelOffset2 = 100;
		int formWidth = 530;
		int subPixelOffset = 100;
		
		GUIStyle labelStyle = null;
		
		int i;
	
		switch(menuState) {
			
		case MenuState.GAME:
			
		
			break;
			
		case MenuState.NO_ACTION:
			
			break;
			
		case MenuState.PAUSE:	

			// Oversized box that darkens the whole screen behind the pause menu.
			GUI.Box(new Rect(-5, -5, Screen.width + 5, Screen.height + 5), string.Empty);
			
			i = -1;
			
			// Continue does the same as pressing Escape in Update: the race resumes, audio
			// unpauses and normal time scale returns.
			if (CompoundControls.SoundButton(new Rect(230, topOffset + ++i * pixelOffset, 240, buttonDim.y), "Continue Game")) {
				GameManager.GetInstance().raceStatus = RaceStatus.STARTED;
				menuState = MenuState.GAME;
				AudioListener.pause = false;
				Time.timeScale = 1.0f;
			}
			
			// The sliders are stateless: each pass reads the current volume, draws it, and writes
			// the slider's value straight back, so a drag takes effect immediately.
			int tmpSoundVol = SoundManager.GetInstance().GetSoundVolume();
			int tmpMusicVol = MusicManager.GetInstance().GetMusicVolume();
			
			labelStyle = new GUIStyle(GUI.skin.GetStyle("label"));
			labelStyle.alignment = TextAnchor.UpperCenter;
			subPixelOffset = 35;
			
			GUI.Label(new Rect(subPixelOffset + 60, topOffset + i * pixelOffset, buttonDim.x, buttonDim.y), "Total Volume:");
			GUI.Label(new Rect(subPixelOffset + 485, topOffset + i * pixelOffset, buttonDim.x, buttonDim.y), string.Empty + tmpSoundVol + "%");
			tmpSoundVol = (int) GUI.HorizontalSlider(new Rect(subPixelOffset + 275, topOffset + 15 + i * pixelOffset, 200, 40), tmpSoundVol, 0.0f, 100.0f);
			SoundManager.GetInstance().SetSoundVolume(tmpSoundVol);

			++i;
			
			GUI.Label(new Rect(subPixelOffset + 60, topOffset + i * pixelOffset, buttonDim.x, buttonDim.y), "Music Volume:");
			GUI.Label(new Rect(subPixelOffset + 485, topOffset + i * pixelOffset, buttonDim.x, buttonDim.y), string.Empty + tmpMusicVol + "%");
			tmpMusicVol = (int) GUI.HorizontalSlider(new Rect(subPixelOffset + 275, topOffset + 15 + i * pixelOffset, 200, 40), tmpMusicVol, 0.0f, 100.0f);
			MusicManager.GetInstance().SetMusicVolume(tmpMusicVol);
		
			++i;
	
			pixelOffset2 = 400;
			
			// Steps quality down one level, stopping at Fastest. The new level is saved and
			// GameManager refreshes the cars, because a race is in progress behind the pause menu.
			if (CompoundControls.SoundButton(new Rect(subPixelOffset + 310, topOffset + i * pixelOffset, 30, buttonDim.y), "<") ) {
				
				QualityLevel qLevel;
				qLevel = QualitySettings.currentLevel;
				
				if (qLevel == QualityLevel.Fantastic) {
					QualitySettings.currentLevel = QualityLevel.Beautiful;
				} else if (qLevel == QualityLevel.Beautiful) {
					QualitySettings.currentLevel = QualityLevel.Good;
				} else if (qLevel == QualityLevel.Good) {
					QualitySettings.currentLevel = QualityLevel.Simple;
				} else if (qLevel == QualityLevel.Simple) {
					QualitySettings.currentLevel = QualityLevel.Fast;
				} else if (qLevel == QualityLevel.Fast) {
					QualitySettings.currentLevel = QualityLevel.Fastest;
				}
				
				
				PlayerPrefs.SetInt("QUALITY", (int) QualitySettings.currentLevel);
				GameManager.GetInstance().UpdateCarsGraphicsSettings();
			}
			
			GUI.Label(new Rect(subPixelOffset + 60, topOffset + i * pixelOffset, 250, buttonDim.y), "Graphics Quality:");
			GUI.Label(new Rect(subPixelOffset + 320, topOffset + i * pixelOffset, buttonDim.x, buttonDim.y), string.Empty + QualitySettings.currentLevel, labelStyle);
			
			// Steps quality up one level, stopping at Fantastic, then saves it and refreshes the
			// cars as the down arrow does.
			if (CompoundControls.SoundButton(new Rect(subPixelOffset + 530, topOffset + i * pixelOffset, 30, buttonDim.y), ">")) {
				
				QualityLevel qLevel;
				qLevel = QualitySettings.currentLevel;
				
				if (qLevel == QualityLevel.Fastest) {
					QualitySettings.currentLevel = QualityLevel.Fast;
				} else if (qLevel == QualityLevel.Fast) {
					QualitySettings.currentLevel = QualityLevel.Simple;
				} else if (qLevel == QualityLevel.Simple) {
					QualitySettings.currentLevel = QualityLevel.Good;
				} else if (qLevel == QualityLevel.Good) {
					QualitySettings.currentLevel = QualityLevel.Beautiful;
				} else if (qLevel == QualityLevel.Beautiful) {
					QualitySettings.currentLevel = QualityLevel.Fantastic;
				}
				
				PlayerPrefs.SetInt("QUALITY", (int) QualitySettings.currentLevel);
				GameManager.GetInstance().UpdateCarsGraphicsSettings();
			}
			
			int inAirControl = PlayerPrefs.GetInt("IN_AIR_CONTROL", 1);
			int offroadControls = PlayerPrefs.GetInt("IN_AIR_HELP", 1);
			
			++i;
			GUI.Label(new Rect(subPixelOffset + 60, topOffset + i * pixelOffset, 350, buttonDim.y), "Car In-Air Balancing:");
			
			// Turning balancing off clears both IN_AIR_CONTROL and IN_AIR_HELP. Turning it on sets
			// only IN_AIR_CONTROL. GameManager then applies the setting to the player's car.
			if (inAirControl == 1) {
				if (CompoundControls.SoundButton(new Rect(subPixelOffset + 460, topOffset + i * pixelOffset, 100, buttonDim.y), "On")) {
					PlayerPrefs.SetInt("IN_AIR_CONTROL", 0);
					PlayerPrefs.SetInt("IN_AIR_HELP", 0);
					GameManager.GetInstance().UpdatePlayerCarInAirControls();
				}
			} else {
				if (CompoundControls.SoundButton(new Rect(subPixelOffset + 460, topOffset + i * pixelOffset, 100, buttonDim.y), "Off")) {
					PlayerPrefs.SetInt("IN_AIR_CONTROL", 1);
					GameManager.GetInstance().UpdatePlayerCarInAirControls();
				}	
			}
			
			
			++i;
			GUI.Label(new Rect(subPixelOffset + 60, topOffset + i * pixelOffset, 350, buttonDim.y), "In-Air Y Axis:");
			// Clicking flips the saved Y-AXIS value between 1 and -1; GameManager reloads it and
			// applies it to the player's car.
			if (GameManager.GetInstance().inAirYAxis == -1) {
				if (CompoundControls.SoundButton(new Rect(subPixelOffset + 380, topOffset + i * pixelOffset, 180, buttonDim.y), "Forward")) {
					PlayerPrefs.SetInt("Y-AXIS", 1);
					GameManager.GetInstance().UpdatePlayerCarInAirYAxis();
				}
			} else {
				if (CompoundControls.SoundButton(new Rect(subPixelOffset + 380, topOffset + i * pixelOffset, 180, buttonDim.y), "Backward")) {					
					PlayerPrefs.SetInt("Y-AXIS", -1);
					GameManager.GetInstance().UpdatePlayerCarInAirYAxis();
				}
			}
			
			// Skips one row to leave a gap above the Abort button.
			i += 2;
			
			if (CompoundControls.SoundButton(new Rect(230, topOffset + i * pixelOffset, 240, buttonDim.y), "Abort Game")) {
				
				// Time scale and audio are restored first, because SwitchMenuAwayFromRaceOver
				// waits with WaitForSeconds, which does not advance while the time scale is 0.
				Time.timeScale = 1.0f;
				AudioListener.pause = false;
				StartCoroutine(SwitchMenuAwayFromRaceOver());
				
				
			}
			
			break;	
			
		case MenuState.RACE_OVER:
			
			labelStyle = new GUIStyle(GUI.skin.GetStyle("label"));
			labelStyle.alignment = TextAnchor.UpperCenter;			
			
			// The result text is rebuilt on every GUI pass and pushed to HUDRaceOverManager. Every
			// line added to textLeft gets a matching line in textRight, so the label and amount
			// columns stay aligned.
			string textHeadline = "Race Over - Place " + GameManager.GetInstance().playerCarScript.ranking;
			if (GameManager.GetInstance().playerCarScript.ranking == 1) textHeadline = "Race Over - You Won!";
			
			string textLeft = string.Empty;
			string textRight = string.Empty;
			
			
			if (HUDCashManager.GetInstance().GetRankCash() > 0) {
				string rankText = string.Empty;
				// Only places 1 to 3 have a medal name; any other ranking that still earns cash
				// leaves the name blank.
				switch(GameManager.GetInstance().playerCarScript.ranking) {
					case 1:
						rankText = "Gold";
						break;	
					case 2:
						rankText = "Silver";
						break;	
					case 3:
						rankText = "Bronze";
						break;	
				}
				textLeft += rankText + " cash for place " + GameManager.GetInstance().playerCarScript.ranking + ":" + NL;
				textRight += Globals.FormatPrice(HUDCashManager.GetInstance().GetRankCash()) + NL;
			} else {
				// Names the ranks that earn nothing. For example, minWinRank 3 with 8 cars gives
				// "No cash for rank 4-8:".
				textLeft += "No cash for rank " + (GameManager.GetInstance().trackDatabase.cupRaces[GetInstance().GetSelectedCup()].minWinRank + 1) + "-" + GameManager.GetInstance().totalCars + ":" + NL;
				textRight += Globals.FormatPrice(0) + NL;
			}			   

			
			
			textLeft += "Crash cash:" + NL;
			textRight += Globals.FormatPrice(HUDCashManager.GetInstance().GetCrashCash()) + NL;			   
			
			
			textLeft += HUDCashManager.GetInstance().GetBestLaps() + "x best lap time:" + NL;
			textRight += Globals.FormatPrice(HUDCashManager.GetInstance().GetBestLapCash()) + NL;
			
			textLeft += HUDCashManager.GetInstance().GetAirtime() + " sec. airtime:" + NL;
			textRight += Globals.FormatPrice(HUDCashManager.GetInstance().GetAirtimeCash()) + NL;
			
			textLeft += NL + "Total cash won:" + NL;
			textRight += NL + Globals.FormatPrice(HUDCashManager.GetInstance().GetTotalCash()) + NL;
			
			
			HUDRaceOverManager.GetInstance().SetHeadline(textHeadline);
			HUDRaceOverManager.GetInstance().SetLeftText(textLeft);
			HUDRaceOverManager.GetInstance().SetRightText(textRight);
						

			break;
			
		case MenuState.CAR_SELECTION:
			
			UpdateBlackPlane();
			GUI.skin = guiSkinText;
						
			i = 0;
			
			labelStyle = new GUIStyle(GUI.skin.GetStyle("label"));
			labelStyle.alignment = TextAnchor.UpperCenter;			
			
			// Everything up to the matching EndGroup is placed relative to this group's origin at
			// 40,100.
			GUI.BeginGroup(new Rect(40, 100, 600, 300));
			
			subPixelOffset = 0;				
			
			GUI.Label(new Rect(subPixelOffset + 0, i * pixelOffset, 250, buttonDim.y), "Select your car:");

			if (null != currentSelectedCar) {
				// Clicking the category jumps to the first index of that category: Monster Trucks 0, Rat
				// Buggies 10, Heavy Trucks 20, Busses 25. The car order in carPrefabs must match these numbers.
				if (CompoundControls.SoundButton(new Rect(subPixelOffset + 420, i * pixelOffset, 180, buttonDim.y), ("" + currentSelectedCar.GetComponent<Car>().carCategory).Replace("_", " "))) {
					if (null != currentSelectedCar) {
						switch(currentSelectedCar.GetComponent<Car>().carCategory) {
							case CarCategory.Rat_Buggies:
								GameManager.GetInstance().selectedCar = 10;
								GameManager.GetInstance().SaveCurrentlySelectedCar();
								StartCoroutine(ShowDemoCar(true));
								break;
							case CarCategory.Heavy_Trucks:
								GameManager.GetInstance().selectedCar = 20;
								GameManager.GetInstance().SaveCurrentlySelectedCar();
								StartCoroutine(ShowDemoCar(true));
								break;
							case CarCategory.Busses:
								GameManager.GetInstance().selectedCar = 25;
								GameManager.GetInstance().SaveCurrentlySelectedCar();
								StartCoroutine(ShowDemoCar(true));
								break;
							case CarCategory.Monster_Trucks:
								GameManager.GetInstance().selectedCar = 0;
								GameManager.GetInstance().SaveCurrentlySelectedCar();
								StartCoroutine(ShowDemoCar(true));
								break;
						}
						
					}
				}
			}
			
			if (null != currentSelectedCar) {
				GUI.Label(new Rect(subPixelOffset + 175, i * pixelOffset, buttonDim.x, buttonDim.y), currentSelectedCar.GetComponent<Car>().carName, labelStyle);				
			}
			
			// The arrows keep selectedCar within 0..carPrefabs.Length-1, save it, and respawn the
			// demo car with the stamp timers re-armed.
			if (CompoundControls.SoundButton(new Rect(subPixelOffset + 170, i * pixelOffset, 30, buttonDim.y), "<")) {				
				if (GameManager.GetInstance().selectedCar > 0) {					
					GameManager.GetInstance().selectedCar--;
					StartCoroutine(ShowDemoCar(true));
					GameManager.GetInstance().SaveCurrentlySelectedCar();
				}
			}
					
			if (CompoundControls.SoundButton(new Rect(subPixelOffset + 370, i * pixelOffset, 30, buttonDim.y), ">")) {				
				if (GameManager.GetInstance().selectedCar < GameManager.GetInstance().carPrefabs.Length - 1) {					
					GameManager.GetInstance().selectedCar++;
					StartCoroutine(ShowDemoCar(true));
					GameManager.GetInstance().SaveCurrentlySelectedCar();
				}
			}					
			
			// An unlock status of 0 means locked. The stamp sound plays once after its timer, and
			// the stamp is drawn only after its own later timer.
			if (GameManager.GetInstance().carUnlockStatus[GameManager.GetInstance().selectedCar] == 0) {
				
				if (Time.time > playLockedStampSound) {
					SoundManager.GetInstance().PlaySound((int)Sounds.StampHit);
					playLockedStampSound = Time.time + 1000000;
				}	
				
				if (Time.time > showLockedStamp) {
					GUI.DrawTexture(new Rect(subPixelOffset + 49, 35, 200, 200), lockedStamp, ScaleMode.StretchToFill);
				}
				
			} 
			
			GUI.skin = guiSkinDefault;
			GUI.EndGroup();		
			
			subPixelOffset = 120;
			GUI.skin = guiSkinText;		
			
			// Stats come from the prefab, not the spawned demo car, so they are available even in
			// a frame where the demo car is being respawned.
			var currentCarScript = GameManager.GetInstance().carPrefabs[GameManager.GetInstance().selectedCar].GetComponent<Car>();
			
			int textLineOffset = 23;
			int meterBarOffset = 205;
			
			float maxValue;
			float currentValue;
			
			int meterBarSteps = 100;
			
			GUI.Label(new Rect(formWidth - subPixelOffset, meterBarOffset + 0 * textLineOffset, 280, 80), "Speed: ");
			// currentValue works out to the car's value minus the range minimum, so each bar shows
			// the car's position in that range on a 1 to 10 scale. For example, with a range of
			// 100..200 and a top speed of 150: 50 / 100 * 10 gives 5 segments.
			maxValue = GameManager.GetInstance().carDataHighspeed.y - GameManager.GetInstance().carDataHighspeed.x;
			currentValue = maxValue - (GameManager.GetInstance().carDataHighspeed.y - currentCarScript.highSpeed);
			DrawMeterBar(formWidth - subPixelOffset + meterBarSteps, meterBarOffset + 0 * textLineOffset, Mathf.Clamp(Mathf.Round((currentValue / maxValue) * 10), 1, 10));
			
			GUI.Label(new Rect(formWidth - subPixelOffset, meterBarOffset + 1 * textLineOffset, 280, 80), "Accel.: ");
			maxValue = GameManager.GetInstance().carDataAcceleration.y - GameManager.GetInstance().carDataAcceleration.x;
			currentValue = maxValue - (GameManager.GetInstance().carDataAcceleration.y - currentCarScript.maxAcceleration);
			DrawMeterBar(formWidth - subPixelOffset + meterBarSteps, meterBarOffset + 1 * textLineOffset, Mathf.Clamp(Mathf.Round((currentValue / maxValue) * 10), 1, 10));
			
			GUI.Label(new Rect(formWidth - subPixelOffset, meterBarOffset + 2 * textLineOffset, 280, 80), "Torque: ");
			maxValue = GameManager.GetInstance().carDataTorque.y - GameManager.GetInstance().carDataTorque.x;
			currentValue = maxValue - (GameManager.GetInstance().carDataTorque.y - currentCarScript.maxTorque);
			DrawMeterBar(formWidth - subPixelOffset + meterBarSteps, meterBarOffset + 2 * textLineOffset, Mathf.Clamp(Mathf.Round((currentValue / maxValue) * 10), 1, 10));
		
			GUI.Label(new Rect(formWidth - subPixelOffset, meterBarOffset + 3 * textLineOffset, 280, 80), "Steering: ");
			maxValue = GameManager.GetInstance().carDataSteeringAngle.y - GameManager.GetInstance().carDataSteeringAngle.x;
			currentValue = maxValue - (GameManager.GetInstance().carDataSteeringAngle.y - currentCarScript.maxSteeringAngle);
			DrawMeterBar(formWidth - subPixelOffset + meterBarSteps, meterBarOffset + 3 * textLineOffset, Mathf.Clamp(Mathf.Round((currentValue / maxValue) * 10), 1, 10));
			
			GUI.Label(new Rect(formWidth - subPixelOffset, meterBarOffset + 4 * textLineOffset, 280, 80), "Weight: ");
			maxValue = GameManager.GetInstance().carDataWeight.y - GameManager.GetInstance().carDataWeight.x;
			currentValue = maxValue - (GameManager.GetInstance().carDataWeight.y - currentCarScript.rigidbody.mass);
			DrawMeterBar(formWidth - subPixelOffset + meterBarSteps, meterBarOffset + 4 * textLineOffset, Mathf.Clamp(Mathf.Round((currentValue / maxValue) * 10), 1, 10));
			
			GUI.Label(new Rect(formWidth - subPixelOffset, meterBarOffset + 5 * textLineOffset, 280, 80), "Shocks: ");
			maxValue = GameManager.GetInstance().carDataShocks.y - GameManager.GetInstance().carDataShocks.x;
			currentValue = maxValue - (GameManager.GetInstance().carDataShocks.y - currentCarScript.suspensionForce);
			DrawMeterBar(formWidth - subPixelOffset + meterBarSteps, meterBarOffset + 5 * textLineOffset, Mathf.Clamp(Mathf.Round((currentValue / maxValue) * 10), 1, 10));

			GUI.skin = guiSkinDefault;
			
			if (GameManager.GetInstance().carUnlockStatus[GameManager.GetInstance().selectedCar] != 0) {
				
				subPixelOffset = 120;
				// While the main level is still streaming, the button only shows a loading label
				// and plays a sound. The Race button appears once mainLevelLoaded is true.
				if (GameManager.GetInstance().mainLevelLoaded == false) {
					if (CompoundControls.SoundButton(new Rect(formWidth - subPixelOffset, pixelOffset * 4 - 5, 240, buttonDim.y), "Loading level...")) SoundManager.GetInstance().PlaySound((int)Sounds.Karate_Ya);
				} else {
					if (CompoundControls.SoundButton(new Rect(formWidth - subPixelOffset, pixelOffset * 4 - 5, 120, buttonDim.y), "Race!")) {
						// Both modes fly the demo car out and destroy it; they differ only in
						// which switch coroutine they start.
						if (GameManager.GetInstance().raceMode == RaceMode.CUP) {
							StartCoroutine(SwitchMenuGameStart());
							MoveDemoCar.GetInstance().FlyOuterPos();
							
							Destroy(currentSelectedCar);
							currentSelectedCar = null;
						} else {
							StartCoroutine(SwitchMenuFreedriveStart());
							MoveDemoCar.GetInstance().FlyOuterPos();
							Destroy(currentSelectedCar);
							currentSelectedCar = null;
						}
						
					}
				}
			} else {
				
				currentCarScript = GameManager.GetInstance().carPrefabs[GameManager.GetInstance().selectedCar].GetComponent<Car>();
				
				// For index 25 and up there is no purchase option, only the unlock condition text.
				if (GameManager.GetInstance().selectedCar >= 25) { // Busses
					
					GUI.skin = guiSkinText;
					GUI.Label(new Rect(formWidth - 120, pixelOffset * 3 + 25, 280, 80), "Win all tracks of Platinum Cup");
					GUI.Label(new Rect(formWidth - 120, pixelOffset * 3 + 25 + textLineOffset, 280, 80), "to unlock this car!");
					
					
				} else {
					if (GameManager.GetInstance().playerCash >= currentCarScript.unlockPrice) {
						
						if (GUI.Button(new Rect(formWidth - 120, pixelOffset * 8 + 15, 100, buttonDim.y), "Buy")) {						
							
							// The unlock status is set and saved at once, while BuyItem runs as a
							// coroutine on GameManager so that it outlives this object's
							// coroutines.
							GameManager.GetInstance().StartCoroutine(GameManager.GetInstance().BuyItem(currentCarScript.unlockPrice));
							GameManager.GetInstance().carUnlockStatus[GameManager.GetInstance().selectedCar] = 1;						
							GameManager.GetInstance().SaveCarUnlockStatus();
							
						}
					} else {
						GUI.skin = guiSkinTextSmall;
						GUI.Label(new Rect(formWidth - 481, pixelOffset * 7 + 45, 280, 80), "Insufficient funds to buy this car.", labelStyle);
						GUI.Label(new Rect(formWidth - 481, pixelOffset * 7 + 45 + 17, 280, 80), "Win some races to earn cash.", labelStyle);
					}
					
					GUI.skin = guiSkinText;
					GUI.Label(new Rect(formWidth - 120, pixelOffset * 3 + 25, 280, 80), "Your cash: " + Globals.FormatPrice(GameManager.GetInstance().playerCash));
					GUI.Label(new Rect(formWidth - 120, pixelOffset * 3 + 25 + textLineOffset, 280, 80), "Unlock costs: " + Globals.FormatPrice(currentCarScript.unlockPrice));
					
					GUI.skin = guiSkinTextSmall;
					GUI.skin = guiSkinDefault;
				}
			}

			
			// In cup mode Back returns to cup selection, keeping the demo car out of view. In free
			// drive mode it goes to the main menu with a new random demo car.
			if (CompoundControls.SoundButton(new Rect(formWidth, pixelOffset * 8 + 15, 120, buttonDim.y), "Back")) {
				if (GameManager.GetInstance().raceMode == RaceMode.CUP) {
					StartCoroutine(SwitchMenu(MenuState.CUP_SELECTION));
					MoveDemoCar.GetInstance().FlyOuterPos();
				} else {
					ShowMainMenuDemoCar();
					StartCoroutine(SwitchMenu(MenuState.MAIN));
				}
			}
		
			if (GameManager.GetInstance().mainLevelLoaded == false) ShowStreamingStatus();
				
			break;
		
		case MenuState.CUP_SELECTION:
			
			UpdateBlackPlane();
			GUI.skin = guiSkinText;
						
			i = 0;
			topOffset = 100;
			
			// Cup screen content is placed relative to this group at 50,100, with rows 30 px
			// apart.
			GUI.BeginGroup(new Rect(50, 100, 600, 300));
			
			subPixelOffset = 100;
			
			// The arrows keep selectedCup within the cupRaces array and save every change to
			// SELECTED_CUP.
			if (CompoundControls.SoundButton(new Rect(subPixelOffset + 230, i * pixelOffset, 30, buttonDim.y), "<")) {
				if (selectedCup > 0) {
					selectedCup--;
					PlayerPrefs.SetInt("SELECTED_CUP", selectedCup);
				}
			}
			
			if (CompoundControls.SoundButton(new Rect(subPixelOffset + 380, i * pixelOffset, 30, buttonDim.y), ">")) {
				if (selectedCup < trackDatabase.cupRaces.Length - 1) {
					selectedCup++;
					PlayerPrefs.SetInt("SELECTED_CUP", selectedCup);
				}
			}
			
			labelStyle = new GUIStyle(GUI.skin.GetStyle("label"));
			labelStyle.alignment = TextAnchor.UpperCenter;
			
			GUI.Label(new Rect(subPixelOffset + 0, i * pixelOffset + 2, 250, buttonDim.y), "Select your race cup:");				
			GUI.Label(new Rect(subPixelOffset + 208, i * pixelOffset + 2, buttonDim.x, buttonDim.y), trackDatabase.cupRaces[selectedCup].name, labelStyle);
			
			
			++i;

			GUIStyle labelStyleRight = new GUIStyle(GUI.skin.GetStyle("label"));
			labelStyleRight.alignment = TextAnchor.UpperRight;
			
			int topTrackOffset = 10;
			
			if (trackDatabase.cupRaces[selectedCup].unlocked) {
				// Starts true and is cleared by any track not yet won, so the unlock-next-cup
				// branch appears only when every track of this cup is won.
				bool cupWon = true;
				for(int q = 0; q < trackDatabase.cupRaces[selectedCup].cupTracks.Length; q++) {
					
					GUI.Label(new Rect(subPixelOffset + 0, topTrackOffset + i * 30, 250, buttonDim.y), "" + (q + 1) + ". " + trackDatabase.cupRaces[selectedCup].cupTracks[q].name);				
					
					// A best lap time of 999990 or more counts as no recorded lap and is shown as
					// 0:00.
					if (trackDatabase.cupRaces[selectedCup].cupTracks[q].bestLapTime >= 999990) {
						GUI.Label(new Rect(subPixelOffset, topTrackOffset + i * 30, 250, buttonDim.y), "0:00", labelStyleRight);
					} else {
						GUI.Label(new Rect(subPixelOffset, topTrackOffset + i * 30, 250, buttonDim.y), GetTimeStringFormatted(trackDatabase.cupRaces[selectedCup].cupTracks[q].bestLapTime), labelStyleRight);
					}
					
					if (trackDatabase.cupRaces[selectedCup].cupTracks[q].won == true) {
						GUI.DrawTexture(new Rect (subPixelOffset + 262, topTrackOffset + i * 30, 28, 28), checkHook, ScaleMode.StretchToFill);
					} else {
						cupWon = false;
					}
					
					int raceButtonOffset = 300;
					
					if (trackDatabase.cupRaces[selectedCup].cupTracks[q].unlocked) {
						
						
						// Choosing a track stores its index for the lap record methods, restores
						// the saved car, and moves on to car selection.
						if (CompoundControls.SoundButton(new Rect(subPixelOffset + raceButtonOffset, topTrackOffset + i * 30, 110, 30), "Race", "Race " + q)) {							
							selectedRace = q;
							MoveDemoCar.GetInstance().SetOuterPos();
							Destroy(currentSelectedCar);
							currentSelectedCar = null;
							GameManager.GetInstance().selectedCar = PlayerPrefs.GetInt("SELECTED_CAR", 0);
							StartCoroutine(ShowDemoCar(true)); 
							StartCoroutine(SwitchMenu(MenuState.CAR_SELECTION));
						}
						
					} else {
						// A locked track's button shows its price. Clicking buys it if the player
						// has enough cash, and otherwise plays a warning sound.
						if (CompoundControls.SoundButton(new Rect(subPixelOffset + raceButtonOffset, topTrackOffset + i * 30, 110, 30), Globals.FormatPrice(trackDatabase.cupRaces[selectedCup].cupTracks[q].unlockPrice))) {
							if (GameManager.GetInstance().playerCash >= trackDatabase.cupRaces[selectedCup].cupTracks[q].unlockPrice) {
								
								GameManager.GetInstance().StartCoroutine(GameManager.GetInstance().BuyItem(trackDatabase.cupRaces[selectedCup].cupTracks[q].unlockPrice));
								trackDatabase.cupRaces[selectedCup].cupTracks[q].unlocked = true;
								GameManager.GetInstance().SavePlayerProgress();
								
							} else {
								SoundManager.GetInstance().PlaySound((int)Sounds.Warning);
							}
						}
					}
					
					++i;
				}
				
				GUIStyle quizLabelStyle = new GUIStyle(GUI.skin.GetStyle("label"));
				quizLabelStyle.alignment = TextAnchor.UpperCenter;
				
	
			
				
				
				if (true == cupWon) {
				
					// If a next cup exists and is still locked, the button unlocks it, saves
					// progress and moves the selection to it. On the last cup, the bonus message
					// is shown instead.
					if (selectedCup + 1 < trackDatabase.cupRaces.Length) {
						if (trackDatabase.cupRaces[selectedCup+1].unlocked == false) {
							GUI.Label(new Rect(0, 235, 600, 120), "Your cash balance: " + Globals.FormatPrice(GameManager.GetInstance().playerCash), quizLabelStyle);
							GUI.skin = guiSkinDefault;
							if (CompoundControls.SoundButton(new Rect(175, 200, 260, buttonDim.y), "Unlock next Cup!")) {
								trackDatabase.cupRaces[selectedCup+1].unlocked = true;
								GameManager.GetInstance().SavePlayerProgress();
								selectedCup++;
								
								SoundManager.GetInstance().PlaySound((int)Sounds.Karate_Ya);
							}
						} else {
							GUI.Label(new Rect(0, 200, 600, 120), "Your cash balance: " + Globals.FormatPrice(GameManager.GetInstance().playerCash), quizLabelStyle);
						}
						
					} else {
						
						GUI.skin = guiSkinTextSmall;
						float windowOffset = 40 - 0;
						
						GUI.Label(new Rect(windowOffset, i++ * 30 + 15, 600 - windowOffset - 40, 120), "The bonus cars are unlocked: School bus and S.W.A.T. bus.", quizLabelStyle);
						GUI.skin = guiSkinText;						
						GUI.Label(new Rect(0, 215, 600, 120), "Your cash balance: " + Globals.FormatPrice(GameManager.GetInstance().playerCash), quizLabelStyle);
					}
					
				} else {
					
					GUI.Label(new Rect(0, 235, 600, 120), "Your cash balance: " + Globals.FormatPrice(GameManager.GetInstance().playerCash), quizLabelStyle);
					
					GUI.skin = guiSkinTextSmall;
					float windowOffset = 0;
					
					GUI.Label(new Rect(windowOffset, i++ * 30 + 15, 600 - windowOffset, 120), trackDatabase.cupRaces[selectedCup].overviewDisplayText, quizLabelStyle);
					GUI.skin = guiSkinText;
				}	
				
				
			} else {
				++i;
				// Locked cups show only the stamp and the unlock hint, with no track list.
				GUI.DrawTexture(new Rect(subPixelOffset - 5, 40, 200, 200), lockedStamp, ScaleMode.StretchToFill);
				GUI.Label(new Rect(subPixelOffset + 210, i * 30 + 55, 370, 90), "Win previous cup to unlock.");
			}
			
			GUI.skin = guiSkinDefault;
			GUI.EndGroup();


			if (CompoundControls.SoundButton(new Rect(formWidth, pixelOffset * 8 + 15, 120, buttonDim.y), "Back")) {
				ShowMainMenuDemoCar();
				StartCoroutine(SwitchMenu(MenuState.MAIN));
			}
			
			if (DEBUG_MODE) {
				GUI.skin = guiSkinTextSmall;
				GUI.Label(new Rect(250, 395, 170, 30), "DEBUG CONTROLS:");
				// Debug buttons, shown only in DEBUG_MODE. The cash button passes a negative price
				// to BuyItem.
				if (CompoundControls.SoundButton(new Rect(340, 420, 90, 20), "+ 100k $")) GameManager.GetInstance().StartCoroutine(GameManager.GetInstance().BuyItem(-100000));
				if (CompoundControls.SoundButton(new Rect(220, 420, 110, 20), "Unlock Cup")) GameManager.GetInstance().DebugUnlockCurrentCup();
			}
			
			break;
			
				
		case MenuState.CROSSOVER_LOADING_SCREEN:
			GUI.DrawTexture(new Rect(0, 0, 700, 450), loadingSplash, ScaleMode.ScaleAndCrop);
			break;
			
		case MenuState.PUBLISHER_SPLASH:
			GUI.DrawTexture(new Rect(0, 0, 700, 450), publisherSplash, ScaleMode.ScaleAndCrop);
			break;
			
			

		case MenuState.INSTRUCTIONS:

			UpdateBlackPlane();
			GUI.skin = guiSkinText;
			
			GUI.Label(new Rect(40, 160, 200, 40), "Basic Controls:");
			GUI.DrawTexture(new Rect(40, 195, 611, 74), instructionsNormalKeys, ScaleMode.ScaleAndCrop);
			GUI.Label(new Rect(40, 285, 200, 40), "Extra Controls:");
			GUI.DrawTexture(new Rect(139, 320, 254, 74), instructionsInAirKeys, ScaleMode.ScaleAndCrop);
			
			GUI.skin = guiSkinTextSmall;
			GUI.Label(new Rect(40, 83, 590, 100), "If you experience performance issues during the game, please switch to a different graphics quality mode in the options screen or in-game by pressing the Escape key.");
			
			GUI.skin = guiSkinDefault;

			if (CompoundControls.SoundButton(new Rect(formWidth, topOffset + pixelOffset * 5 + 15, 120, buttonDim.y), "Back")) {
				ShowMainMenuDemoCar(); 
				StartCoroutine(SwitchMenu(MenuState.MAIN));
			}

			
			break;			
			
		case MenuState.MAIN:
			
			UpdateBlackPlane();
			i = 0;
			pixelOffset2 = 400;
			
			// The main menu buttons are shifted 20 px further right on each row, which staggers
			// them diagonally.
			if (CompoundControls.SoundButton(new Rect(pixelOffset2 - 60, topOffset + i++ * pixelOffset, buttonDim.x, buttonDim.y), "Cup Races")) {
				
				GameManager.GetInstance().raceMode = RaceMode.CUP;
				MoveDemoCar.GetInstance().SetOuterPos();
				GameManager.GetInstance().SetPlayerIsLastCarInStartGrid();
				
				StartCoroutine(SwitchMenu(MenuState.CUP_SELECTION)); 
				
			}			

			int unlocked;
			
			if (CompoundControls.SoundButton(new Rect(pixelOffset2 - 40, topOffset + i++ * pixelOffset, buttonDim.x, buttonDim.y), "Free Driving")) {
				
				GameManager.GetInstance().raceMode = RaceMode.FREEDRIVE;
				// Free driving goes to car selection only once FREEDRIVE_UNLOCKED is non-zero;
				// otherwise it opens the locked screen that explains how to unlock it.
				unlocked = PlayerPrefs.GetInt("FREEDRIVE_UNLOCKED", 0);
				MoveDemoCar.GetInstance().SetOuterPos();
				
				if (unlocked == 0) {
					StartCoroutine(SwitchMenu(MenuState.FREEDRIVE_LOCKED));
				} else {
					
					MoveDemoCar.GetInstance().SetOuterPos();
					Destroy(currentSelectedCar);
					currentSelectedCar = null;
					GameManager.GetInstance().selectedCar = PlayerPrefs.GetInt("SELECTED_CAR", 0);
					StartCoroutine(ShowDemoCar(true)); 
					StartCoroutine(SwitchMenu(MenuState.CAR_SELECTION));					
				}
			}	

			if (CompoundControls.SoundButton(new Rect(pixelOffset2 - 20, topOffset + i++ * pixelOffset, buttonDim.x, buttonDim.y), "Options")) {
				MoveDemoCar.GetInstance().SetOuterPos();
				StartCoroutine(SwitchMenu(MenuState.OPTIONS)); 
			}	
			
			if (CompoundControls.SoundButton(new Rect(pixelOffset2, topOffset + i++ * pixelOffset, buttonDim.x, buttonDim.y), "Instructions")) {
				MoveDemoCar.GetInstance().SetOuterPos();
				StartCoroutine(SwitchMenu(MenuState.INSTRUCTIONS)); 
			}
						
			if (CompoundControls.SoundButton(new Rect(pixelOffset2 + 20, topOffset + i++ * pixelOffset, buttonDim.x, buttonDim.y), "Credits")) {
				// Typing starts together with the fade, so the first characters may appear while
				// the screen is still fading in.
				creditsPage = 1;
				MoveDemoCar.GetInstance().SetOuterPos();
				StartCoroutine(SwitchMenu(MenuState.CREDITS)); 
				StartCoroutine(CreditsTypeText(creditsPage));
			}			
				
			break;
			
			case MenuState.CREDITS:
			UpdateBlackPlane();
			GUI.skin = guiSkinText;		
			// Draws whatever CreditsTypeText has typed so far.
			GUI.Label(new Rect(20, 85, 700, 400), creditsTextLabel);
			
			GUI.skin = guiSkinDefault;
			
			break;			
		
		// Same layout as the pause menu's settings, but quality and in-air changes are only saved
		// here. No race car exists to update.
		case MenuState.OPTIONS:
			
			UpdateBlackPlane();
			i = -1;
			tmpSoundVol = SoundManager.GetInstance().GetSoundVolume();
			tmpMusicVol = MusicManager.GetInstance().GetMusicVolume();
			
			labelStyle = new GUIStyle(GUI.skin.GetStyle("label"));
			labelStyle.alignment = TextAnchor.UpperCenter;
			subPixelOffset = 35;
			
			GUI.Label(new Rect(subPixelOffset + 60, topOffset + i * pixelOffset, buttonDim.x, buttonDim.y), "Total Volume:");
			GUI.Label(new Rect(subPixelOffset + 485, topOffset + i * pixelOffset, buttonDim.x, buttonDim.y), string.Empty + tmpSoundVol + "%");
			tmpSoundVol = (int) GUI.HorizontalSlider(new Rect(subPixelOffset + 275, topOffset + 15 + i * pixelOffset, 200, 40), tmpSoundVol, 0.0f, 100.0f);
			SoundManager.GetInstance().SetSoundVolume(tmpSoundVol);
			
			++i;
			
			GUI.Label(new Rect(subPixelOffset + 60, topOffset + i * pixelOffset, buttonDim.x, buttonDim.y), "Music Volume:");
			GUI.Label(new Rect(subPixelOffset + 485, topOffset + i * pixelOffset, buttonDim.x, buttonDim.y), string.Empty + tmpMusicVol + "%");
			tmpMusicVol = (int) GUI.HorizontalSlider(new Rect(subPixelOffset + 275, topOffset + 15 + i * pixelOffset, 200, 40), tmpMusicVol, 0.0f, 100.0f);
			MusicManager.GetInstance().SetMusicVolume(tmpMusicVol);
			
			++i;
			pixelOffset2 = 400;
			
			if (CompoundControls.SoundButton(new Rect(subPixelOffset + 310, topOffset + i * pixelOffset, 30, buttonDim.y), "<") ) {
				
				QualityLevel qLevel;
				qLevel = QualitySettings.currentLevel;
				
				if (qLevel == QualityLevel.Fantastic) {
					QualitySettings.currentLevel = QualityLevel.Beautiful;
				} else if (qLevel == QualityLevel.Beautiful) {
					QualitySettings.currentLevel = QualityLevel.Good;
				} else if (qLevel == QualityLevel.Good) {
					QualitySettings.currentLevel = QualityLevel.Simple;
				} else if (qLevel == QualityLevel.Simple) {
					QualitySettings.currentLevel = QualityLevel.Fast;
				} else if (qLevel == QualityLevel.Fast) {
					QualitySettings.currentLevel = QualityLevel.Fastest;
				}
				
				PlayerPrefs.SetInt("QUALITY", (int) QualitySettings.currentLevel);
			}
			
			GUI.Label(new Rect(subPixelOffset + 60, topOffset + i * pixelOffset, 250, buttonDim.y), "Graphics Quality:");
			GUI.Label(new Rect(subPixelOffset + 320, topOffset + i * pixelOffset, buttonDim.x, buttonDim.y), string.Empty + QualitySettings.currentLevel, labelStyle);
			
			if (CompoundControls.SoundButton(new Rect(subPixelOffset + 530, topOffset + i * pixelOffset, 30, buttonDim.y), ">")) {
				
				QualityLevel qLevel;
				qLevel = QualitySettings.currentLevel;
				
				if (qLevel == QualityLevel.Fastest) {
					QualitySettings.currentLevel = QualityLevel.Fast;
				} else if (qLevel == QualityLevel.Fast) {
					QualitySettings.currentLevel = QualityLevel.Simple;
				} else if (qLevel == QualityLevel.Simple) {
					QualitySettings.currentLevel = QualityLevel.Good;
				} else if (qLevel == QualityLevel.Good) {
					QualitySettings.currentLevel = QualityLevel.Beautiful;
				} else if (qLevel == QualityLevel.Beautiful) {
					QualitySettings.currentLevel = QualityLevel.Fantastic;
				}
				
				PlayerPrefs.SetInt("QUALITY", (int) QualitySettings.currentLevel);
				
			}
			
			++i;
			GUI.Label(new Rect(subPixelOffset + 60, topOffset + i * pixelOffset, 350, buttonDim.y), "Reset Archievements?");
			// Opens a confirmation screen rather than resetting straight away.
			if (CompoundControls.SoundButton(new Rect(subPixelOffset + 440, topOffset + i * pixelOffset, 120, buttonDim.y), "Reset")) StartCoroutine(SwitchMenu(MenuState.RESET_ARCHIVEMENTS));
			
			inAirControl = PlayerPrefs.GetInt("IN_AIR_CONTROL", 1);
			offroadControls = PlayerPrefs.GetInt("IN_AIR_HELP", 1);
			
			++i;
			GUI.Label(new Rect(subPixelOffset + 60, topOffset + i * pixelOffset, 350, buttonDim.y), "Car In-Air Balancing:");
			
			if (inAirControl == 1) {
				if (CompoundControls.SoundButton(new Rect(subPixelOffset + 440, topOffset + i * pixelOffset, 120, buttonDim.y), "On")) {
					PlayerPrefs.SetInt("IN_AIR_CONTROL", 0);
					PlayerPrefs.SetInt("IN_AIR_HELP", 0);
				}
			} else {
				if (CompoundControls.SoundButton(new Rect(subPixelOffset + 440, topOffset + i * pixelOffset, 120, buttonDim.y), "Off")) {
					PlayerPrefs.SetInt("IN_AIR_CONTROL", 1);
				}	
			}
			
			++i;
			GUI.Label(new Rect(subPixelOffset + 60, topOffset + i * pixelOffset, 350, buttonDim.y), "In-Air Y Axis:");
			if (GameManager.GetInstance().inAirYAxis == -1) {
				if (CompoundControls.SoundButton(new Rect(subPixelOffset + 380, topOffset + i * pixelOffset, 180, buttonDim.y), "Forward")) {
					PlayerPrefs.SetInt("Y-AXIS", 1);
					GameManager.GetInstance().UpdatePlayerCarInAirYAxis();
				}
			} else {
				if (CompoundControls.SoundButton(new Rect(subPixelOffset + 380, topOffset + i * pixelOffset, 180, buttonDim.y), "Backward")) {					
					PlayerPrefs.SetInt("Y-AXIS", -1);
					GameManager.GetInstance().UpdatePlayerCarInAirYAxis();
				}
			}
			
			
			if (CompoundControls.SoundButton(new Rect(formWidth, topOffset + 5 * pixelOffset + 20, 120, buttonDim.y), "Back")) {
				ShowMainMenuDemoCar();
				// The player name is saved only when leaving by this button.
				PlayerPrefs.SetString("PLAYERNAME", playerName);
				StartCoroutine(SwitchMenu(MenuState.MAIN));
			}
			
			break;
			
		// Confirmation screen shown after buying free driving; its only way out is the main menu
		// button.
		case MenuState.FREEDRIVE:
			
			UpdateBlackPlane();
			GUI.skin = guiSkinText;	
						
			i = 2;
			labelStyle = new GUIStyle(GUI.skin.GetStyle("label"));
			labelStyle.alignment = TextAnchor.UpperCenter;
			
			GUI.Label(new Rect(100, i * 30 + 90, 500, 200), "Congratulations! Free Driving is now unlocked. You can start this game mode by clicking the button in the main menu.");
			
			if (CompoundControls.SoundButton(new Rect(formWidth - 100, pixelOffset * 5 + 45, 180, buttonDim.y), "Main Menu")) {
				ShowMainMenuDemoCar();
				StartCoroutine(SwitchMenu(MenuState.MAIN));
			}
			
			break;	
			
		case MenuState.FREEDRIVE_LOCKED:
			
			UpdateBlackPlane();
			GUI.skin = guiSkinText;	
			
			i = 2;
			labelStyle = new GUIStyle(GUI.skin.GetStyle("label"));
			labelStyle.alignment = TextAnchor.UpperCenter;
			
			GUI.DrawTexture(new Rect(subPixelOffset - 50, 110, 200, 200), lockedStamp, ScaleMode.StretchToFill);
			
			// Free driving needs cup index 1 unlocked and this much cash. The same two conditions
			// gate the Unlock Free Driving button below.
			int unlockPrice = 500000;
			
			string unlockText = "\n\n";
			
			if (trackDatabase.cupRaces[1].unlocked == true) unlockText += "Silver Cup unlocked: Yes\n";
			else unlockText += "Silver Cup unlocked: No\n";
			
			string moneyInfo = string.Empty;
			if (GameManager.GetInstance().playerCash < unlockPrice) moneyInfo += "(Not enough)";
			
			unlockText += "Cash balance: " + Globals.FormatPrice(GameManager.GetInstance().playerCash) + " " + moneyInfo + "\n";
			
			
			GUI.Label(new Rect(subPixelOffset + 170, i * 30 + 55, 370, 200), "Free Driving is locked. To unlock, you need first to win the Silver Cup and then unlock this game mode for " + Globals.FormatPrice(unlockPrice) + "." + unlockText);

			
			++i;
			
			// The button appears only when both conditions listed in the text above are met.
			// Buying saves the unlock flag, charges the price and shows the confirmation screen.
			if (trackDatabase.cupRaces[1].unlocked == true && GameManager.GetInstance().playerCash >= unlockPrice) {
				if (CompoundControls.SoundButton(new Rect(subPixelOffset + 170, 285, 220, buttonDim.y), "Unlock Free Driving")) {
					PlayerPrefs.SetInt("FREEDRIVE_UNLOCKED", 1);
					GameManager.GetInstance().StartCoroutine(GameManager.GetInstance().BuyItem(unlockPrice));
					StartCoroutine(SwitchMenu(MenuState.FREEDRIVE));
					
					SoundManager.GetInstance().StartCoroutine(SoundManager.GetInstance().PlayDelayedSound((int)Sounds.Karate_Ya, 0.9f));
				}
			}
			
			if (CompoundControls.SoundButton(new Rect(formWidth, pixelOffset * 8 + 15, 120, buttonDim.y), "Back")) {
				ShowMainMenuDemoCar(); 
				StartCoroutine(SwitchMenu(MenuState.MAIN));
			}
			
			break;	
			
		case MenuState.RESET_ARCHIVEMENTS:
			
			UpdateBlackPlane();
			GUI.skin = guiSkinText;
			
			i = 0;
			
			labelStyle = new GUIStyle(GUI.skin.GetStyle("label"));
			labelStyle.alignment = TextAnchor.UpperCenter;
			
			GUI.Label(new Rect(0, topOffset, Screen.width, buttonDim.y), "Really reset your archievements?", labelStyle);
			
			// Centre line of the screen, with Cancel placed to its left and Reset to its right.
			int winWidth = Screen.width / 2;
			
			if (CompoundControls.SoundButton(new Rect(winWidth - 165, topOffset + 60, 120, buttonDim.y), "Cancel")) StartCoroutine(SwitchMenu(MenuState.OPTIONS));			
			
			if (GUI.Button(new Rect(winWidth + 45, topOffset + 60, 120, buttonDim.y), "Reset")) {
				GameManager.GetInstance().ResetCarUnlockStatus();
				GameManager.GetInstance().StartCoroutine(GameManager.GetInstance().ResetPlayerProgress());
				GameManager.GetInstance().ResetPlayerCash();
				
				PlayerPrefs.SetInt("SELECTED_CAR", 0);
				PlayerPrefs.SetInt("FREEDRIVE_UNLOCKED", 0);
				PlayerPrefs.SetInt("SELECTED_CUP", 0);
				// The saved quality is deleted before DetectGraphicsQuality runs below, so
				// detection again picks a level from the shader model.
				PlayerPrefs.DeleteKey("QUALITY");
				
				selectedCup = 0;
				selectedRace = 0;
				
				DetectGraphicsQuality();
				
				SoundManager.GetInstance().StartCoroutine(SoundManager.GetInstance().PlayDelayedSound((int)Sounds.Karate_Ya, 0.3f)); 
				StartCoroutine(SwitchMenu(MenuState.MAIN)); ShowMainMenuDemoCar();
			}
			break;

		// The piracy screen has no buttons, so the player cannot leave it.
		case MenuState.PIRACY:
			
			GUI.skin = guiSkinText;
		
			labelStyle = new GUIStyle(GUI.skin.GetStyle("label"));
			labelStyle.alignment = TextAnchor.UpperCenter;
			
			GUI.Label(new Rect(0, 200, Screen.width, 200), "Configuration problem, setup is wrong. Error " + piracyReason + "\nCan't continue.", labelStyle);
			
			break;
			
		// Shows only an error message with no controls.
		case MenuState.LEVEL_DOWNLOAD_FAILURE:
			
			GUI.skin = guiSkinText;
		
			labelStyle = new GUIStyle(GUI.skin.GetStyle("label"));
			labelStyle.alignment = TextAnchor.UpperCenter;
			
			GUI.Label(new Rect(0, 50, Screen.width, 300), "Unable to download the track data - please reload the game.\nWe're sorry for the inconvenience!\n\nSupport: info [at] studio.example", labelStyle);
			
			break;
			
			
		default:
			break;
		}
		
		// Records this pass's tooltip for Update's hover sound check.
		hover = GUI.tooltip; 
			
				
		GUI.EndGroup();
	}

	
	/// <summary>
	/// Types one page of credits into creditsTextLabel, one character at a time with a short wait
	/// between characters, and plays a click every fourth character. creditsIsTyping stays true
	/// until the loop ends, which lets Update tell a page-finish click from a page-turn click.
	/// </summary>
	public virtual IEnumerator CreditsTypeText (int page) {
		string finalStr = string.Empty, txt;
		float typeDelay = 0.004f, autoCompleteDelayTimer = Time.time, autoCompleteOnePageDelay = 2.5f;
		
		int CHARS_PER_SOUND = 4;
		int k = 0;
		
		// Clears the screen before page 2 is typed, so it replaces page 1 rather than appearing
		// under it.
		creditsTextLabel = "";
		
		if (page == 1) txt = creditsText1;
		else txt = creditsText2;
		
		if ( page == 1) creditsText = "";
		else creditsText += "\n\n";
		
		creditsAutoCompletePage = false;
		creditsIsTyping = true;
		
		for (int i = 0; i < txt.Length; i++) {
			
			k++;
			if (k == CHARS_PER_SOUND) {
				k = 0;
				SoundManager.GetInstance().PlaySound((int)Sounds.Button_Click);
			}
			
			finalStr += txt[i];
			
			creditsTextLabel = creditsText + finalStr;
			
			// Once auto-complete has been requested on page 1 and more than 2.5 s have passed
			// since this coroutine started, the loop switches to page 2. Setting i to -1 makes the
			// loop's increment restart at character 0. creditsPage is updated too, so Update's
			// next click leaves the credits.
			if (creditsAutoCompletePage && page == 1 && Time.time - autoCompleteDelayTimer > autoCompleteOnePageDelay) {
				creditsPage = page = 2;
				finalStr = "";
				typeDelay = 0;
				autoCompleteDelayTimer = Time.time;
				txt = creditsText2;
				i = -1;
				creditsText += "\n\n";
				continue;
			}
			
			// After a click the remaining characters are added with no extra delay between them.
			if (creditsAutoCompletePage) {
				typeDelay = 0;
			}
			
			yield return new WaitForSeconds(typeDelay);
			
		}
		
		creditsIsTyping = false;
		
	}
	
	
	
	/// <summary>
	/// Sets the state directly, with no fade and no switch guard.
	/// </summary>
	public virtual void SetMenuState(MenuState state) {
		menuState = state;
	}
	
	public virtual MenuState GetMenuState() {
		return menuState;
	}
	
	
	/// <summary>
	/// A request made while another switch is running is dropped, not queued. During the fade-out
	/// OnGUI still draws the old screen, so its buttons can be clicked, but the switches they start
	/// end here.
	/// </summary>
	public virtual IEnumerator SwitchMenu(MenuState state) {
		
		if (currentlySwitchingMenues) yield break;
		
		currentlySwitchingMenues = true;
		
		Globals.FadeOut();

		while (Globals.guiAlpha > 0) yield return null;
		
		hoverTime = Time.time + 0.1f;
		
		// Forces alpha to exactly 0, since the fade can overshoot below it, before the new screen
		// fades in. The fade-in is started but not awaited.
		Globals.guiAlpha = 0;
		
		menuState = state;
		
		Globals.FadeIn();
		
		currentlySwitchingMenues = false;
	}
	

	
	/// <summary>
	/// Same fade as SwitchMenu, but it also hides the menu backdrop and light, moves the camera to
	/// a height of 150 and starts the race. The race coroutine runs on GameManager, so
	/// StopAllCoroutines on this object does not stop it.
	/// </summary>
	public virtual IEnumerator SwitchMenuGameStart() {

		if (currentlySwitchingMenues) yield break;
		
		currentlySwitchingMenues = true;
		
		Globals.FadeOut();
		
		while (Globals.guiAlpha > 0) yield return null;
		
		hoverTime = Time.time + 0.1f;
		
		Globals.guiAlpha = 0;
		
		menuState = MenuState.GAME;
		menuBGTexture.enabled = false;
		demoCarLight.enabled = false;
		
		CameraManager.GetInstance().SetPosition(new Vector3(0, 150, 0));
		
		menuBackgroundPlane.StartCoroutine(menuBackgroundPlane.FadeOut(0));
		
		GameManager.GetInstance().StartCoroutine(GameManager.GetInstance().StartRace());
		
		Globals.FadeIn();
		
		currentlySwitchingMenues = false;
	}
	
	/// <summary>
	/// Same as SwitchMenuGameStart except that GameManager starts free driving instead of a race.
	/// </summary>
	public virtual IEnumerator SwitchMenuFreedriveStart() {
		
		if (currentlySwitchingMenues) yield break;
		
		currentlySwitchingMenues = true;
		
		Globals.FadeOut();
		
		while (Globals.guiAlpha > 0) yield return null;
		
		hoverTime = Time.time + 0.1f;
		
		Globals.guiAlpha = 0;
		
		menuState = MenuState.GAME;
		menuBGTexture.enabled = false;
		demoCarLight.enabled = false;
		
		CameraManager.GetInstance().SetPosition(new Vector3(0, 150, 0));
		
		menuBackgroundPlane.StartCoroutine(menuBackgroundPlane.FadeOut(0));
		
		GameManager.GetInstance().StartCoroutine(GameManager.GetInstance().StartFreedrive());
		
		Globals.FadeIn();
		
		currentlySwitchingMenues = false;
	}	
	
	/// <summary>
	/// NO_ACTION blocks further race-over input and leaves OnGUI with nothing to draw while the HUD
	/// fades out. The 1.2 s wait gives those fades time to run before the race is cleaned up and
	/// the menu state returns.
	/// </summary>
	public virtual IEnumerator SwitchMenuAwayFromRaceOver() {
		
		menuState = MenuState.NO_ACTION;
		
		// free drive: buy back race profit
		// and show message about subtraction
		if (GameManager.GetInstance().raceMode == RaceMode.FREEDRIVE) {
			
			yield return new WaitForSeconds(0.4f);
			
			// The total is shown first. The negative BuyItem call follows 0.2 s later, and the
			// wait after it matches the message's 1.8 s display time.
			HUDMessageManager.GetInstance().AddMessage("Total Freedrive Cash: " + Globals.FormatPrice(HUDCashManager.GetInstance().GetCash()), 1.8f);
				
			yield return new WaitForSeconds(0.2f);
			
			GameManager.GetInstance().StartCoroutine(GameManager.GetInstance().BuyItem(0 - HUDCashManager.GetInstance().GetCash()));
				
			yield return new WaitForSeconds(1.8f);
			
		}
		
		GameManager.GetInstance().PrepareRemoveCars();
		
		HUDRankingManager.GetInstance().StartCoroutine(HUDRankingManager.GetInstance().FadeOut());
		HUDLapsManager.GetInstance().StartCoroutine(HUDLapsManager.GetInstance().FadeOut());
		HUDLaptimeManager.GetInstance().StartCoroutine(HUDLaptimeManager.GetInstance().FadeOut());
		HUDCashManager.GetInstance().StartCoroutine(HUDCashManager.GetInstance().FadeOut());
		HUDRaceOverManager.GetInstance().StartCoroutine(HUDRaceOverManager.GetInstance().FadeOut());
		HUDRaceOverFlagManager.GetInstance().StartCoroutine(HUDRaceOverFlagManager.GetInstance().FadeOut());

		HUDMessageManager.GetInstance().FadeOut();
		HUDCrashCashMessageManager.GetInstance().FadeOut();
		CameraManager.GetInstance().ArrowFadeOut();
		
		menuBackgroundPlane.StartCoroutine(menuBackgroundPlane.FadeInWithSpeed(0, 0.9f));
		
		demoCarLight.enabled = true;
		
		
		yield return new WaitForSeconds(1.2f);
		
		// GUI alpha starts at 0 so the fade-in below brings the menu in gradually.
		Globals.SetAlpha(0);
		menuBGTexture.enabled = true;
		
		GameManager.GetInstance().CleanupRace();
		
		// Cup races return to cup selection and keep the demo car hidden; free driving returns to
		// the main menu with a new demo car.
		if (GameManager.GetInstance().raceMode == RaceMode.CUP) {
			menuState = MenuState.CUP_SELECTION;
		} else {
			menuState = MenuState.MAIN; 
			ShowMainMenuDemoCar(); 
		}
		
		Globals.FadeIn();
		
		// This coroutine does not check the guard, but it clears it so later menu switches are not
		// blocked.
		currentlySwitchingMenues = false;

	}
	
	/// <summary>
	/// Formats with two decimals, then turns the decimal separator into a colon. Both ',' and '.'
	/// are replaced because the separator depends on the current culture. For example, 83.456
	/// becomes "83.46" and then "83:46", which is seconds and hundredths.
	/// </summary>
	public virtual string GetTimeStringFormatted(float time) {
		string texstr = time.ToString("f2");
		texstr = texstr.Replace(",", ":");
		texstr = texstr.Replace(".", ":");	
		return texstr;
	}
	
	private bool IsMouseEscapeOrSpacePressed() {
		// Names are Input Manager buttons, so which keys or mouse buttons they map to is set in
		// the project's input settings.
		return (Input.GetButtonDown("Fire1") || Input.GetButtonDown("Fire2") || Input.GetButtonDown("Fire3") || Input.GetButtonDown("Escape") || Input.GetButtonDown("Handbrake"));
	}
	
	public virtual void ShowMainMenuDemoCar() {
		// The upper bound of the integer Random.Range is exclusive, so only cars 0..24 can appear
		// here. Cars 25 and up, which the car selection treats as buses, are never picked as the
		// main menu demo car.
		GameManager.GetInstance().selectedCar = Random.Range(0, 25);
		// Passing false leaves the locked stamp timers untouched, since the main menu shows no
		// stamp.
		StartCoroutine(ShowDemoCar(false)); 		
	}
	
	public virtual void UpdateBlackPlane() {
		// show black background plane that was initially hidden under the car
		// to make short screen fps smoother for transition to a car description form
		float a = 1 - Globals.guiAlpha;
		Color planeColor = menuBackgroundPlane.renderer.material.color;
		planeColor.a = a;
		menuBackgroundPlane.renderer.material.color = planeColor;
		
	}
	
	/// <summary>
	/// When asked, arms the stamp timers so the sound comes 0.15 s before the stamp is drawn: at
	/// Time.time 10 the sound is due at 10.65 and the stamp at 10.8. After waiting one frame it
	/// replaces the old demo car, parents the new one under the rotating object and flies it into
	/// view.
	/// </summary>
	public virtual IEnumerator ShowDemoCar(bool playStampSound) {
		
		if (playStampSound) {
			showLockedStamp = Time.time + STAMP_DELAY_TIME;
			playLockedStampSound = Time.time + STAMP_DELAY_TIME - 0.15f;
		}
		
		yield return null;
		
		// The old car is destroyed only after the one-frame wait, so several calls in the same
		// frame leave only the last spawned car referenced.
		Destroy(currentSelectedCar);
		MoveDemoCar.GetInstance().SetOuterPos();
		
		currentSelectedCar = GameManager.GetInstance().SpawnDemoCar(GameManager.GetInstance().selectedCar);
		
		currentSelectedCar.transform.parent = demoCarRotateObject.transform;
		currentSelectedCar.transform.localPosition = Vector3.zero;
		currentSelectedCar.transform.localEulerAngles = new Vector3(0, 45, 0);
		
		MoveDemoCar.GetInstance().FlyShowPos();
	}
	
	
	/// <summary>
	/// Both lap record methods index the track chosen on the cup screen by selectedCup and
	/// selectedRace. Storing a new record here does not save it to PlayerPrefs.
	/// </summary>
	public virtual float GetCurrentTrackRecordTime() {
		return trackDatabase.cupRaces[selectedCup].cupTracks[selectedRace].bestLapTime;
	}
	
	public virtual void StoreNewLapRecord(float time) {
		trackDatabase.cupRaces[selectedCup].cupTracks[selectedRace].bestLapTime = time;
	}
	
	public virtual int GetSelectedCup() {
		return selectedCup;
	}
	
	public virtual int GetSelectedRace() {
		return selectedRace;
	}
		
	/// <summary>
	/// Checks are case-insensitive because both names are lowercased. A vendor containing "intel",
	/// a vendor equal to "sis", or a GeForce device name containing 5200, 5500 or 6100 counts as a
	/// low-end chip.
	/// </summary>
	public virtual bool CheckLowGraphicsChip() {
		
		var deviceName = SystemInfo.graphicsDeviceName.ToLower();
		var vendorName = SystemInfo.graphicsDeviceVendor.ToLower();
		
		bool returnval = false;
		
		if (vendorName.Contains("intel") || vendorName == "sis") returnval = true;
		else if (deviceName.Contains("geforce")) {
			if (deviceName.Contains("5200") || deviceName.Contains("5500") || deviceName.Contains("6100")) returnval = true;
		}
		
		return returnval;
		
	}
	
	
	/// <summary>
	/// Applies only in the Windows and macOS web players; any other platform returns false. The
	/// page URL must contain one of the listed host strings, and if none match, the reason code is
	/// set to 2.
	/// </summary>
	public virtual bool CheckPirated() {
		
		bool pirated = false;
		
		if (Application.platform == RuntimePlatform.WindowsWebPlayer || Application.platform == RuntimePlatform.OSXWebPlayer) {
			var legalUrl = new UnityScript.Lang.Array("studio.example","www8.portal-one.example","swf.portal-two.example","files.portal-three.example","gamedev.portal-four.example");
			bool legalServer = false;
			foreach(var url in legalUrl) { 
				if (Application.absoluteURL.Contains((string) url)) legalServer = true;
			}
			if (!legalServer) {
				pirated = true;
				piracyReason = 2;
			}
		}
		
		return pirated;
	}
	
	
	/// <summary>
	/// Finds the scene's GuiSystem on first use and caches it. If none exists it logs a message and
	/// returns null, so callers receive null.
	/// </summary>
	public static GuiSystem GetInstance() {
		
		if (null == instance) {
			instance = (GuiSystem) FindObjectOfType(typeof(GuiSystem));
			if (null == instance) Debug.Log("Could not locate a GuiSystem object. You have to have exactly one instance in the scene.");
		}
		
		return instance;
		
	}
	
	/// <summary>
	/// Clears the static cache so a later run does not keep a reference to a destroyed object.
	/// </summary>
	public virtual void OnApplicationQuit() {
		instance = null;
	}
}
