/*
 * Builds the whole game scene in code from data/cars.json and data/tracks.json. Begin resets the
 * engine and saved prefs and chooses the asset folder. Build then creates the camera, managers,
 * prefabs, HUD and menu objects and wires their references together, and Engine.EndBuild closes
 * the build. BuildSingle uses the same Begin and EndBuild bracket around one object. Helpers mark
 * prefab objects with Engine.MarkAsset. HUD managers get their fields by reflection, so the field
 * names built here must exist on those classes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// One row of data/cars.json.
/// </summary>
public class CarData
{
	/// <summary>
	/// These are public fields rather than properties, which is why Build turns on IncludeFields.
	/// Their names must match the JSON keys exactly.
	/// </summary>
	public string name;
	public string category;
	public float maxAcceleration, minSteeringAngle, maxSteeringAngle, highSpeed, maxMotorSpeed, minTorque, maxTorque, mass;
	public int suspensionForce, unlockPrice;
	public string texture;
	public bool frontWheelDrive, rearWheelDrive, frontWheelSteering, rearWheelSteering;
}

/// <summary>
/// Builds the game scene in code, with the objects and inspector values the scripts expect (there is no scene file).
/// </summary>
public static partial class SceneBuilder
{
	/// <summary>
	/// The JSON files are always read from this folder, even when GAME_BUNDLE_DIR redirects the
	/// assets.
	/// </summary>
	public static string DataFolder = Path.Combine(AppContext.BaseDirectory, "data");

	static void Begin()
	{
		// Build and BuildSingle both call Begin before creating any object and end with
		// Engine.EndBuild.
		Engine.Reset();
		PlayerPrefs.Reload();
		string bundles = Environment.GetEnvironmentVariable("GAME_BUNDLE_DIR");
		// When the variable is unset or empty, assets come from data/Assets. Otherwise they come
		// from the Assets folder inside the given directory.
		Application.dataFolder = Path.Combine(string.IsNullOrEmpty(bundles) ? DataFolder : bundles, "Assets");
		Engine.building = true;
	}

	// An empty scene holding one GameObject with the named script.
	public static void BuildSingle(string scriptName)
	{
		Begin();
		Type type = Engine.FindType(scriptName);
		// An unknown name and a type that is not a MonoBehaviour both end here. Program prints the
		// message and exits with code 1.
		if (type == null || !typeof(MonoBehaviour).IsAssignableFrom(type)) throw new ArgumentException("no script " + scriptName);
		new GameObject(scriptName, type);
		Engine.EndBuild();
	}

	public static void Build()
	{
		Begin();
		JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
		// The options leave name matching case-sensitive, so a key spelled with different case
		// leaves its field at the default value.
		CarData[] cars = JsonSerializer.Deserialize<CarData[]>(File.ReadAllText(Path.Combine(DataFolder, "cars.json")), options);

		GameObject cam = new GameObject("Main Camera", typeof(Camera), typeof(AudioListener), typeof(SmoothFollow));
		// The tag lets Camera.main find this camera, and LookAtCamera and
		// CameraManager.SetPosition rely on it.
		cam.tag = "MainCamera";

		// TrackManager, GameManager and GuiSystem all share this one database.
		TrackDatabase db = (TrackDatabase)new GameObject("_TrackDatabase", typeof(TrackDatabase)).GetComponent(typeof(TrackDatabase));
		LoadTracks(db);

		GameObject sounds = new GameObject("_SoundManager", typeof(SoundManager));
		// The four countdown clips are added first, each 1 s long. After them comes one child per
		// Sounds enum name, lowercased (Race_won becomes race_won), each 1.5 s long.
		foreach (string clip in new string[] { "countdown_3", "countdown_2", "countdown_1", "countdown_go" })
			AddSound(sounds, clip, 1);
		foreach (string clip in Enum.GetNames(typeof(Sounds))) AddSound(sounds, clip.ToLowerInvariant(), 1.5f);

		GameObject music = new GameObject("_MusicManager", typeof(AudioSource), typeof(MusicManager));
		music.audio.kind = "music";
		MusicManager mm = (MusicManager)music.GetComponent(typeof(MusicManager));
		mm.EnabledTrackDownloading = true;
		// Only the first of the four slots holds a clip, a 30 s one named intro.
		mm.downloadedClips = new AudioClip[] { new AudioClip { name = "intro", length = 30 }, null, null, null };
		// The music object is marked as an asset because GameManager receives it below as
		// musicManagerPrefab.
		Engine.MarkAsset(music);

		// Prefabs
		GameObject dust = Prefab(new GameObject("Dust Emitter", typeof(ParticleEmitter)));
		GameObject sparks = Prefab(new GameObject("Sparks", typeof(ParticleEmitter)));
		// Both arrays share the index of the cars.json row, so carPrefabs[i] and carMaterials[i]
		// always describe the same car.
		GameObject[] carPrefabs = new GameObject[cars.Length];
		Material[] carMaterials = new Material[cars.Length];
		for (int i = 0; i < cars.Length; i++)
		{
			// Each car gets its own material carrying the row's texture. BuildCarPrefab puts this
			// material on the body and all four wheel graphics.
			carMaterials[i] = new Material { name = cars[i].name + " material", mainTexture = new Texture(cars[i].texture) };
			carPrefabs[i] = Prefab(BuildCarPrefab(cars[i], carMaterials[i], sparks));
		}

		// Track items
		TrackManager tm = (TrackManager)new GameObject("_TrackManager", typeof(TrackManager)).GetComponent(typeof(TrackManager));
		tm.trackDatabase = db;
		// The materials are in the order waypoint, checkpoint, start.
		tm.materials = new Material[] { Mat("waypoint"), Mat("checkpoint"), Mat("start") };
		// The waypoint is a trigger box with the Waypoint tag, which
		// WaypointManager.GetStartWaypoint searches for.
		GameObject waypoint = Box("Waypoint", "Waypoint", Vector3.zero, true);
		waypoint.layer = 8;
		waypoint.AddComponent(typeof(Waypoint));
		// The waypoint prefab comes first, followed by the solid props and then the hint plane,
		// which has no collider.
		tm.propPrefabs = new GameObject[] {
			waypoint, Prop("Sideway Block"), Prop("Ramp 1"), Prop("Ramp 2"), Prop("Ramp 3"),
			Prefab(Visual("Direction Hint Plane", "Direction Hint Plane")) };
		tm.polePrefabs = new GameObject[] {
			Pole("Pole", new Vector3(0.3f, 4.2f, 0.3f)), Pole("Pole Top", new Vector3(1, 0.2f, 0.2f)), Pole("Start Banner", new Vector3(5, 0.25f, 0.1f)),
			Pole("Checkpoint Banner", new Vector3(5, 0.25f, 0.1f)), Pole("Flag Left", Vector3.one), Pole("Flag Right", Vector3.one) };

		GameObject respawn = new GameObject("Respawn");
		respawn.tag = "Respawn";
		new GameObject("_WaypointManager", typeof(WaypointManager));
		new GameObject("Skidmarks", typeof(Skidmarks));
		// CheckpointArrow and CheckpointBlinkPlane are found through FindObjectOfType, so exactly
		// one of each is created here.
		Visual("Checkpoint Arrow", null).AddComponent(typeof(CheckpointArrow));
		Visual("Checkpoint Blink Plane", null).AddComponent(typeof(CheckpointBlinkPlane));

		// Cameras
		GameObject target = new GameObject("Camera Target Point");
		GameObject chase = new GameObject("Chase Camera", typeof(Camera), typeof(ChaseCamera));
		// The chase camera starts disabled, so the main camera renders first.
		chase.camera.enabled = false;
		ChaseCamera cc = (ChaseCamera)chase.GetComponent(typeof(ChaseCamera));
		cc.target = target.transform;
		// The camera sits 1.5 units above and 5 units behind its target point.
		cc.offsetPosition = new Vector3(0, 1.5f, -5);
		CameraManager camManager = (CameraManager)new GameObject("_CameraManager", typeof(CameraManager)).GetComponent(typeof(CameraManager));
		camManager.smoothFollow = (SmoothFollow)cam.GetComponent(typeof(SmoothFollow));
		// This is the parent arrow that CameraManager rotates. It is a child of the main camera,
		// 1.2 units up and 3 units ahead.
		GameObject arrow = Visual("Direction Arrow Parent", null);
		arrow.transform.parent = cam.transform;
		arrow.transform.localPosition = new Vector3(0, 1.2f, 3);
		camManager.directionArrow = arrow.transform;
		camManager.arrowMaterial = arrow.renderer.material;
		GameObject shownArrow = Visual("Direction Arrow", null);
		// The shown arrow shares the parent arrow's material, so CameraManager's alpha fades reach
		// it too. It also takes the same local position.
		shownArrow.renderer.material = camManager.arrowMaterial;
		shownArrow.transform.parent = cam.transform;
		shownArrow.transform.localPosition = arrow.transform.localPosition;
		((DirectionArrow)shownArrow.AddComponent(typeof(DirectionArrow))).parentArrowTransform = arrow.transform;

		GameObject[] rankingNumbers = new GameObject[3];
		// Three ranking numbers are made, each turned toward the camera by LookAtCamera.
		for (int i = 0; i < 3; i++)
		{
			rankingNumbers[i] = Visual("Ranking Number " + (i + 1), null);
			rankingNumbers[i].AddComponent(typeof(LookAtCamera));
		}
		new GameObject("Crane", typeof(Crane));

		// HUD
		HUDInAirControlsManager inAir = (HUDInAirControlsManager)HudTexture("HUD In-Air Controls", typeof(HUDInAirControlsManager), "in_air_controls");
		HUDCashManager cash = (HUDCashManager)HudText("HUD Cash", typeof(HUDCashManager), 1);
		HUDLapsManager laps = (HUDLapsManager)HudText("HUD Laps", typeof(HUDLapsManager), 1);
		HUDLaptimeManager laptime = (HUDLaptimeManager)HudText("HUD Laptime", typeof(HUDLaptimeManager), 1);
		HUDRankingManager ranking = (HUDRankingManager)HudText("HUD Ranking", typeof(HUDRankingManager), 1);
		HUDMessageManager message = (HUDMessageManager)HudText("HUD Message", typeof(HUDMessageManager), 1);
		HUDCrashCashMessageManager crash = (HUDCrashCashMessageManager)HudText("HUD Crash Cash", typeof(HUDCrashCashMessageManager), 1);
		// Passing 4 makes HudText build the numbered pairs 1 to 3 and the unlockStatus pair.
		HUDRaceOverManager over = (HUDRaceOverManager)HudText("HUD Race Over", typeof(HUDRaceOverManager), 4);
		HudTexture("HUD Controls", typeof(HUDControlsManager), "controls_hint");
		HudTexture("HUD Race Over Flag", typeof(HUDRaceOverFlagManager), "race_over_flag");
		((HUDCountdownManager)HudTexture("HUD Countdown", typeof(HUDCountdownManager), "countdown_go")).countdownTextures =
			new Texture[] { new Texture("countdown_go"), new Texture("countdown_1"), new Texture("countdown_2"), new Texture("countdown_3") };

		// Game manager
		GameManager gm = (GameManager)new GameObject("_GameManager", typeof(GameManager)).GetComponent(typeof(GameManager));
		gm.carPrefabs = carPrefabs;
		gm.carMaterials = carMaterials;
		// This array is the same length as carMaterials, and every slot starts empty.
		gm.carMaterialsModified = new Material[cars.Length];
		gm.trackDatabase = db;
		gm.keyboardInAirControls = inAir;
		gm.dustEmitterPrefab = dust;
		gm.musicManagerPrefab = music;
		gm.cameraTargetPoint = target;
		gm.rankingNumbers = rankingNumbers;

		// Menus
		GameObject light = new GameObject("Demo Car Light", typeof(Light));
		GameObject holder = new GameObject("Demo Car Holder", typeof(MoveDemoCar));
		GameObject rotator = new GameObject("Demo Car Rotator", typeof(RotateDemoCar));
		// The rotator is a child of the holder, so moving the holder carries the rotating demo car
		// along.
		rotator.transform.parent = holder.transform;
		GameObject plane = Visual("Menu Background Plane", null);
		GameObject bg = new GameObject("Menu Background", typeof(GUITexture));
		bg.guiTexture.texture = new Texture("menu_background");
		// The full-screen menu texture starts hidden.
		bg.guiTexture.enabled = false;
		// The GuiSystem object also carries Globals and CompoundControls.
		GuiSystem gui = (GuiSystem)new GameObject("_GuiSystem", typeof(GuiSystem), typeof(Globals), typeof(CompoundControls)).GetComponent(typeof(GuiSystem));
		gui.trackDatabase = db;
		gui.menuBackgroundPlane = (MenuBackgroundPlane)plane.AddComponent(typeof(MenuBackgroundPlane));
		gui.guiSkinDefault = new GUISkin { name = "default skin" };
		gui.guiSkinText = new GUISkin { name = "text skin" };
		gui.guiSkinTextSmall = new GUISkin { name = "small text skin" };
		gui.loadingSplash = new Texture("loading_splash");
		gui.publisherSplash = new Texture("publisher_splash");
		gui.lockedStamp = new Texture("locked_stamp");
		gui.checkHook = new Texture("check_hook");
		gui.instructionsNormalKeys = new Texture("instructions_keys");
		gui.instructionsInAirKeys = new Texture("instructions_in_air_keys");
		gui.meterBarStep = new Texture[5];
		// Index 0 holds meter_bar_1 and index 4 holds meter_bar_5.
		for (int i = 0; i < 5; i++) gui.meterBarStep[i] = new Texture("meter_bar_" + (i + 1));
		gui.demoCarRotateObject = rotator;
		gui.menuBGTexture = bg.guiTexture;
		gui.demoCarLight = (Light)light.GetComponent(typeof(Light));

		Engine.EndBuild();
	}

	/// <summary>
	/// Cups and tracks keep their order from tracks.json. GetProperty throws when a key is missing,
	/// and GetSingle, GetInt32 and GetBoolean throw when a value has the wrong type.
	/// </summary>
	static void LoadTracks(TrackDatabase db)
	{
		using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(Path.Combine(DataFolder, "tracks.json"))))
		{
			JsonElement root = doc.RootElement;
			db.freedriveTrack = root.GetProperty("freedriveTrack").GetString();
			List<Cup> cups = new List<Cup>();
			foreach (JsonElement c in root.GetProperty("cups").EnumerateArray())
			{
				Cup cup = new Cup { name = c.GetProperty("name").GetString(), unlocked = c.GetProperty("unlocked").GetBoolean(),
					aiSpeedModifier = c.GetProperty("aiSpeedModifier").GetSingle(), minWinRank = c.GetProperty("minWinRank").GetInt32(),
					overviewDisplayText = c.GetProperty("overviewDisplayText").GetString() };
				List<Track> tracks = new List<Track>();
				foreach (JsonElement t in c.GetProperty("tracks").EnumerateArray())
					tracks.Add(new Track { name = t.GetProperty("name").GetString(), unlockPrice = t.GetProperty("unlockPrice").GetInt32(),
						unlocked = t.GetProperty("unlocked").GetBoolean(), trackData = t.GetProperty("trackData").GetString(), bestLapTime = 1000000 });
				cup.cupTracks = tracks.ToArray();
				cups.Add(cup);
			}
			db.cupRaces = cups.ToArray();
		}
	}

	/// <summary>
	/// The object is returned so that calls can be chained.
	/// </summary>
	static GameObject Prefab(GameObject g) { Engine.MarkAsset(g); return g; }
	static Material Mat(string name) { return new Material { name = name }; }

	/// <summary>
	/// Each clip gets its own AudioSource on a child object named after the clip.
	/// </summary>
	static void AddSound(GameObject parent, string clip, float length)
	{
		GameObject g = new GameObject(clip, typeof(AudioSource));
		g.transform.parent = parent.transform;
		g.audio.clip = new AudioClip { name = clip, length = length };
	}

	/// <summary>
	/// The tag is set only when it is not null. Each object gets a new material named after it.
	/// </summary>
	static GameObject Visual(string name, string tag)
	{
		GameObject g = new GameObject(name);
		if (tag != null) g.tag = tag;
		g.AddComponent<Renderer>().material = Mat(name);
		return g;
	}

	static GameObject Box(string name, string tag, Vector3 center, bool trigger)
	{
		GameObject g = Visual(name, tag);
		BoxCollider c = g.AddComponent<BoxCollider>();
		c.center = center;
		c.isTrigger = trigger;
		// Box marks its object as a prefab, so Prop builds on a prefab object.
		return Prefab(g);
	}

	// A solid track prop whose prefab carries OnCollisionPlaySound.
	static GameObject Prop(string name)
	{
		// These props are solid, with the collider raised 0.5 units so it sits on the ground. Each
		// carries a 0.5 s prop_hit clip.
		GameObject g = Box(name, name, new Vector3(0, 0.5f, 0), false);
		g.AddComponent<AudioSource>().clip = new AudioClip { name = "prop_hit", length = 0.5f };
		g.AddComponent(typeof(OnCollisionPlaySound));
		return g;
	}

	/// <summary>
	/// Poles have a renderer and a scale but no collider.
	/// </summary>
	static GameObject Pole(string name, Vector3 scale)
	{
		GameObject g = Visual(name, null);
		g.transform.localScale = scale;
		return Prefab(g);
	}

	/// <summary>
	/// When pairs is 1, the suffix is empty, so the fields filled are frontText, shadowText,
	/// frontMaterial and shadowMaterial. Any other value fills frontText1 to frontText3 and their
	/// matching fields, plus the four unlockStatus fields.
	/// </summary>
	static Component HudText(string name, Type manager, int pairs)
	{
		GameObject g = new GameObject(name);
		Component m = g.AddComponent(manager);
		string[] fronts = pairs == 1 ? new string[] { "" } : new string[] { "1", "2", "3", "unlockStatus" };
		foreach (string n in fronts)
		{
			Material front = Mat(name + " front " + n), shadow = Mat(name + " shadow " + n);
			bool unlock = n == "unlockStatus";
			// The text object and its field hold the same material instance, so changing the
			// field's material changes the text.
			SetField(m, unlock ? "unlockStatusText" : "frontText" + n, Text(g, name + " front " + n, front));
			SetField(m, unlock ? "unlockStatusShadowText" : "shadowText" + n, Text(g, name + " shadow " + n, shadow));
			SetField(m, unlock ? "unlockStatusMaterial" : "frontMaterial" + n, front);
			SetField(m, unlock ? "unlockStatusShadowMaterial" : "shadowMaterial" + n, shadow);
		}
		return m;
	}

	static GUIText Text(GameObject parent, string name, Material material)
	{
		GameObject g = new GameObject(name, typeof(GUIText));
		g.transform.parent = parent.transform;
		g.guiText.material = material;
		return g.guiText;
	}

	/// <summary>
	/// GetField finds public fields only. For an unknown name it returns null, and SetValue then
	/// throws NullReferenceException.
	/// </summary>
	static void SetField(object target, string field, object value) { target.GetType().GetField(field).SetValue(target, value); }

	static Component HudTexture(string name, Type manager, string texture)
	{
		GameObject g = new GameObject(name, typeof(GUITexture));
		g.guiTexture.texture = new Texture(texture);
		// The manager is added after the GUITexture, on the same object.
		return g.AddComponent(manager);
	}
}
