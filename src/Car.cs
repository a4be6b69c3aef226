/*
 * Runs one four-wheeled race car. Start sets up the four Wheel objects, the audio sources and two
 * dust emitters. FixedUpdate turns steering and throttle into wheel rotation and a simulated motor
 * speed that it passes to the driven wheels. Update reads player input, lays skid marks and dust,
 * pays for airtime and computes a lap-progress score used for ranking. Entering a layer 8 waypoint
 * trigger moves the player's checkpoint target or the AI's destination forward, and CheckLapStatus
 * counts laps and ends the race. SetupStartWaypoint must run before waypoint triggers or ResetCar,
 * which read destination, lastDestination and destinationCheckpoint; StartRace then frees the
 * rigidbody and starts lap timing.
 */
using UnityEngine;
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[System.Serializable]
public class Car : MonoBehaviour {
	public CarCategory carCategory;
	public string carName;
	public Transform[] wheelTransforms;
	public GameObject[] wheelGraphics;
	public bool frontWheelSteering;
	public bool rearWheelSteering;
	public bool frontWheelDrive;
	public bool rearWheelDrive;
	public float minSteeringAngle = 6.0f;
	public float maxSteeringAngle = 45.0f;
	public float highSpeed = 30.0f;
	public float motorMass = 1.0f;
	public float motorDrag;
	public float maxAcceleration = 80.0f;
	public float maxMotorSpeed = 40.0f;
	public float minTorque = 35.0f;
	public float maxTorque = 45.0f;
	public Vector3 centerOfMass = new Vector3(0, -0.32f, 0);
	public Wheel[] wheels;
	public float steeringInput;
	public float motorInput;
	public float motorTorque;
	public float motorAccel;
	public float motorSpeed;
	public float steeringAngle;
	public int suspensionForce = 190;
	public bool manualInput;
	public bool inputEnabled = false;
	public bool aiCar;
	public float soundRPM;
	public AudioSource crashSound;
	public AudioSource engineSound;
	public AudioSource engineStartSound;
	public GameObject particleCollisionSparks;
	public Collider[] carColliders;
	public float engineBasePitchHeight = 0.7f;
	public float speed;
	private float nextAllowedCollisionTime;
	private float nextColIntervalTime = 0.2f;
	private object skidmarks;
	public Material[] carSkin;
	public GameObject destination;
	public GameObject lastDestination;
	public Vector3 destinationPoint;
	public GameObject destinationCheckpoint;
	public float speedLimiter;
	public Vector3 direction;
	public GUIText debugGui;
	public float lapTime;
	public int lap;
	public int lapWaypoint;
	public float lapDistanceToCheckpoint;
	public float lapPointsCompare;
	public int ranking;
	public bool raceFinished;
	public bool raceStarted;
	public bool resetCarEnabled;
	public GameObject bodyGraphicsObject;
	public GameObject currentTriggerWaypoint;
	public UnityScript.Lang.Array lapTimes;
	public string playerName;
	public int unlockPrice = 20000;
	public float airtime;
	public bool allWheelsAirtime;
	private int airtimeCounter;
	public float airtimeNoCalculationTime;
	public bool airtimeBlocked;
	public float airtimeBalanceStart;
	private float minTimePassedToBalance = 0.2f;
	private float inAirBalance;
	
	private bool inAirControlControlAllowed;
	private bool inAirControlHelpAllowed;
	
	public GameObject[] dustEmitterGO;
	public Transform[] dustEmitterTransform;
	public ParticleEmitter[] dustEmitter;
	public int graphicsQualitySettings;
	public int myCarPrefabIndex;
	public int inAirYAxis = -1;
	public bool firstCheckpointPassed;
	public float aiSpeedModifier;
	
	public virtual void Start (){
		// downForceValue ends up in sidewaysFriction and suspensionDistanceValue in wheelRadius,
		// so the local names do not match the Wheel fields they set. Only Rat_Buggies gets a
		// different value (0.21).
		var downForceValue = 20;
		var suspensionDistanceValue = 0.31f;
		var damperValue = 17f;
		switch (carCategory){
			case CarCategory.Monster_Trucks:
				suspensionDistanceValue = 0.31f;
				break;
			case CarCategory.Rat_Buggies:
				suspensionDistanceValue = 0.21f;
				break;
			case CarCategory.Heavy_Trucks:
				suspensionDistanceValue = 0.31f;
				break;
		}
		// Assumes exactly four wheels and four wheel graphics. Throughout the class, indices 0-1
		// are the front pair and 2-3 the rear pair.
		for( var i = 0; i < 4; i ++ ){
			wheels[i].car = this;
			wheels[i].sidewaysFriction = downForceValue;
			wheels[i].wheelRadius = suspensionDistanceValue;
			wheels[i].suspensionDamp = damperValue;
			wheels[i].suspensionForce = suspensionForce;
			wheelGraphics[i].renderer.receiveShadows = false;
		}
		// Relies on the order of the AudioSource components: 0 is the engine, 1 the crash and 2
		// the engine start. With fewer than three sources this throws.
		Component[] sounds = gameObject.GetComponents(typeof(AudioSource));
		crashSound = (sounds[1] as AudioSource);
		engineSound = (sounds[0] as AudioSource);
		engineSound.volume = 0;
		engineStartSound = (sounds[2] as AudioSource);
		skidmarks = FindObjectOfType(typeof(Skidmarks));
		dustEmitterGO = new GameObject[2];
		dustEmitterGO[0] = Instantiate(GameManager.GetInstance().dustEmitterPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		dustEmitterGO[1] = Instantiate(GameManager.GetInstance().dustEmitterPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		// The chained assignment parents both emitters to this car.
		dustEmitterGO[0].transform.parent = dustEmitterGO[1].transform.parent = transform;
		dustEmitter = new ParticleEmitter[2];
		dustEmitter[0] = dustEmitterGO[0].GetComponent(typeof(ParticleEmitter)) as ParticleEmitter;
		dustEmitter[1] = dustEmitterGO[1].GetComponent(typeof(ParticleEmitter)) as ParticleEmitter;
		dustEmitterTransform = new Transform[2];
		dustEmitterTransform[0] = dustEmitterGO[0].transform;
		dustEmitterTransform[1] = dustEmitterGO[1].transform;
		aiCar = false;
		lap = 0;
		lapWaypoint = 0;
		lapPointsCompare = 0;
		raceFinished = false;
		resetCarEnabled = false;
		manualInput = inputEnabled = false;
		airtimeNoCalculationTime = Time.time + 2;
		airtimeBlocked = false;
		// A random base pitch keeps engines of identical cars from sounding the same.
		engineBasePitchHeight = UnityEngine.Random.Range(0.6f, 0.7f);
		StartCoroutine_Auto(FadeInEngineSound());
		lapTimes = new UnityScript.Lang.Array();
		// Must come after the dust emitters exist, because SetGraphicsQuality writes to
		// dustEmitter[0] and [1].
		SetGraphicsQuality((int)QualitySettings.currentLevel);
		UpdateInAirControlStatus();
		GetComponent<Rigidbody>().centerOfMass = centerOfMass;
		CheckHighresMaterial();
		aiSpeedModifier = 1.0f;
	}
	
	/// <summary>
	/// Swaps materials only when GameManager returns a non-null material for this prefab index.
	/// </summary>
	public virtual void CheckHighresMaterial() {
		Material highResMat = GameManager.GetInstance().GetCarHighresMaterial(myCarPrefabIndex);
		if(highResMat != null){
			SetNewMaterial(highResMat);
		}
	}
	
	/// <summary>
	/// Freezes the car's physics 1.5 seconds after the coroutine starts.
	/// </summary>
	public virtual IEnumerator LockRigidbody() {
		yield return new WaitForSeconds(1.5f);
		GetComponent<Rigidbody>().isKinematic = true;
	}
	
	/// <summary>
	/// Caches the GameManager flags. Call it again after they change, because Update and
	/// FixedUpdate read only these cached copies.
	/// </summary>
	public virtual void UpdateInAirControlStatus() {
		inAirControlControlAllowed = GameManager.GetInstance().inAirControlControlAllowed;
		inAirControlHelpAllowed = GameManager.GetInstance().inAirControlHelpAllowed;
	}
	
	public virtual void Update (){
		if(manualInput){
			// Steering is read whenever manualInput is set, but throttle, reset and handbrake only
			// once inputEnabled is also true.
			steeringInput = Input.GetAxis("Horizontal");
			if(inputEnabled == true){
				motorInput = Input.GetAxis("Vertical");
				if(Input.GetButtonDown("Reset")) ResetCar();
				if(Input.GetButton("Handbrake")) Handbrake(true);	
				else Handbrake(false);
			}
		}
		if(destinationCheckpoint) lapDistanceToCheckpoint = Vector3.Distance(destinationCheckpoint.transform.position, transform.position);
		// Lap counts 10000, each checkpoint 100, plus 1000 minus the distance to the next
		// checkpoint. For example, lap 2, lapWaypoint 3 and 40 units away give 20000 + 300 + 960 =
		// 21260. The value freezes once raceFinished is set.
		if(!raceFinished) lapPointsCompare = (10000 * lap) + ((100 * lapWaypoint) + (1000 - (lapDistanceToCheckpoint)));
		// Signed forward speed, negative when the car rolls backwards.
		speed = Vector3.Dot(GetComponent<Rigidbody>().velocity, transform.forward);
		var straightSpeedValue = 10;
		var straightDriftValue = 0.2f;
		int i;
		for(i = 0; i < 4; i++){
			wheels[i].car = this;
			// A grounded wheel with sideSlip above 0.2 adds a mark of strength |sideSlip|/10.
			// Passing the previous mark index chains consecutive marks, and -1 breaks the chain.
			if (wheels[i].sideSlip > straightDriftValue && wheels[i].isGrounded) wheels[i].lastSkidMark = RuntimeServices.UnboxInt32(UnityRuntimeServices.Invoke(skidmarks, "AddSkidMark", new object[] { wheels[i].hit.point, wheels[i].hit.normal, Mathf.Abs(wheels[i].sideSlip) / straightSpeedValue, wheels[i].lastSkidMark}, typeof(MonoBehaviour)));
			else wheels[i].lastSkidMark = -1;
		}
		// Only the rear wheels (2 and 3) raise dust, each feeding emitter i, and only where they
		// touch layer 11.
		for(i = 0; i < 2; i++){
			if(wheels[i + 2].isGrounded && wheels[i + 2].hitLayer == 11){
				dustEmitterTransform[i].position = wheels[i + 2].hit.point;
				// Emission grows with forward slip and with side slip times speed, scaled by
				// quality level and clamped to 0..1+50×quality. At quality 0 both values cap at 1.
				dustEmitter[i].minEmission = Mathf.Clamp(wheels[i + 2].forwardSlip * (1 + graphicsQualitySettings * 10) + wheels[i + 2].sideSlip * speed * (1 + graphicsQualitySettings * 0.6f), 0, 1 + graphicsQualitySettings * 50);
				dustEmitter[i].maxEmission = Mathf.Clamp(wheels[i + 2].forwardSlip * (1 + graphicsQualitySettings * 15) + wheels[i + 2].sideSlip * (speed * (1 + graphicsQualitySettings * 2.5f)), 0, 1 + graphicsQualitySettings * 50);
			}else{
				dustEmitter[i].minEmission = 0;
				dustEmitter[i].maxEmission = 0;
			}
		}
		// Airtime is only tracked for the player's car while the race is running.
		if(manualInput && raceStarted == true && raceFinished == false){
			allWheelsAirtime = true;
			for(i = 0; i < 4; i++) if(wheels[i].isGrounded) allWheelsAirtime = false;
			if(allWheelsAirtime) {
				// Counts consecutive frames with no wheel grounded. Time accumulates from the
				// fourth frame, so short bumps are ignored. On exactly the 12th frame the balance
				// delay starts and the help HUD fades in.
				airtimeCounter++;
				if(airtimeCounter > 3){
					airtime += Time.deltaTime;
					if(airtimeCounter == 12){
						airtimeBalanceStart = Time.time + minTimePassedToBalance;
						if(inAirControlHelpAllowed) HUDInAirControlsManager.GetInstance().FadeIn();
					}
				}
			}else if(airtimeCounter > 0){
				airtimeCounter = 0;
				if(inAirControlHelpAllowed) HUDInAirControlsManager.GetInstance().FadeOut();
				// Pays only for jumps of at least 0.3 seconds outside the no-calculation window,
				// at 1300 per second, so 0.5 seconds pays 650.
				if(airtime >= 0.3f && Time.time > airtimeNoCalculationTime){
					if(airtimeBlocked)
						HUDMessageManager.GetInstance().AddMessage("No airtime, other drivers finished.", 1.4f);
					else{
						var airtimecashF = airtime * 1300;
						HUDMessageManager.GetInstance().AddMessage(Globals.FormatPrice((int)airtimecashF) + " for " + airtime.ToString("f2") + " sec. Airtime!", 1.4f);
						HUDCashManager.GetInstance().AddAirtime(airtime);
						HUDCashManager.GetInstance().AddAirtimeCash((int)airtimecashF);
					}
				}
				// Cleared after every landing, whether or not anything was paid.
				airtime = 0;
			}
		}
		// Respawns a car that has fallen below y -50.
		if(transform.position.y < -50) ResetCar();
	}
	
	public virtual void FixedUpdate (){
		// Air control needs input enabled, the cached permission, all wheels airborne and 0.2
		// seconds since the 12th airborne frame.
		if(inputEnabled && inAirControlControlAllowed && allWheelsAirtime && Time.time > airtimeBalanceStart){
			// inAirYAxis defaults to -1, which inverts the vertical axis for pitching.
			inAirBalance = inAirYAxis * Input.GetAxis("Vertical");
			
			GetComponent<Rigidbody>().AddRelativeTorque(Vector3.right * 5 * inAirBalance);
			GetComponent<Rigidbody>().AddRelativeTorque(Vector3.up * 3 * steeringInput);
			GetComponent<Rigidbody>().AddRelativeTorque(Vector3.forward * 1.5f * -steeringInput);
		}
		// The wheel's look vector has x = steeringInput×steeringAngle/90 and z = 1 − |x|. Full
		// input at 45° gives (0.5, 0, 0.5), a 45° yaw. The rear pair below uses the mirrored x.
		if(frontWheelSteering) wheelTransforms[0].localRotation = wheelTransforms[1].localRotation = Quaternion.LookRotation(new Vector3(steeringInput * (steeringAngle / 90), 0, 1 + -1 * Mathf.Abs(steeringInput * (steeringAngle / 90))));
			
		if(rearWheelSteering) wheelTransforms[2].localRotation = wheelTransforms[3].localRotation = Quaternion.LookRotation(new Vector3(-steeringInput * (steeringAngle / 90), 0, 1 + -1 * Mathf.Abs(steeringInput * (steeringAngle / 90))));
		
		if(frontWheelDrive || rearWheelDrive){
			// Torque falls linearly from maxTorque/30 to minTorque/30 as motorSpeed nears
			// maxMotorSpeed, then scales with throttle magnitude. With the defaults that is 1.5
			// down to about 1.17.
			motorTorque = Mathf.Lerp(maxTorque / 30, minTorque / 30, motorSpeed / maxMotorSpeed) * Mathf.Abs(motorInput);
			// The floor of 1 also keeps the divisions by motorTorque here and in AddForceOnMotor
			// away from zero when there is no throttle.
			if(motorTorque < 1) motorTorque = 1;
			// Acceleration drops linearly to 0 at maxMotorSpeed and stays 0 above it, because Lerp
			// clamps its factor to 1.
			motorAccel = Mathf.Lerp(maxAcceleration, 0, motorSpeed / maxMotorSpeed);
			// Steering narrows with body speed, from 45° at rest to 6° at highSpeed and above. At
			// 15 m/s it is 25.5°.
			steeringAngle = Mathf.Lerp(maxSteeringAngle, minSteeringAngle, GetComponent<Rigidbody>().velocity.magnitude / highSpeed);
			// Integrates the motor speed. The driven wheels receive the value before the drag step
			// below, so they see the pre-drag speed this step.
			motorSpeed += motorInput * motorAccel / motorMass * Time.fixedDeltaTime;
			if(frontWheelDrive) wheels[0].speed = wheels[1].speed = motorSpeed;
			if(rearWheelDrive) wheels[2].speed = wheels[3].speed = motorSpeed;
			// Drag is divided by torque, so it bites hardest when throttle is off and motorTorque
			// sits at its floor of 1.
			motorSpeed += -motorSpeed * motorDrag / motorTorque * Time.fixedDeltaTime;
		}
		
		// soundRPM works out to 0.03 × speed. At 20 m/s with base 0.65 the pitch is 0.65 + 0.6×1.9
		// = 1.79.
		soundRPM = GetComponent<Rigidbody>().velocity.magnitude * -30 * -1 * 0.001f;
		GetComponent<AudioSource>().pitch = engineBasePitchHeight + soundRPM * 1.9f;
	}
	
	public virtual void AddForceOnMotor(float force) {
		// The push is scaled by the inverse of the current motorTorque.
		motorSpeed += force / motorTorque;
	}
	
	public virtual void OnCollisionEnter (Collision collision){
		var relativeVelocity = collision.relativeVelocity.magnitude;
		// Only the player's car earns crash cash, and only against layer 9 objects, which are
		// assumed to carry a Car. It pays 65 per unit of relative speed, so 10 pays 650. This runs
		// before the 1.2 threshold below.
		if(manualInput && collision.gameObject.layer == 9){
			var otherCar = (collision.gameObject.GetComponent(typeof(Car)) as Car);
			if(!otherCar.raceFinished){
				var crashScore = (int)Mathf.Floor(relativeVelocity * 65);
				HUDCashManager.GetInstance().AddCrashCash(crashScore);
				HUDCrashCashMessageManager.GetInstance().AddCrashCash(crashScore);
			}else{
				HUDMessageManager.GetInstance().AddMessage("No crash cash awarded, the other driver\nhas already finished the race.", 1.2f);
			}
		}
		// Softer impacts produce no sound or sparks.
		if(relativeVelocity <= 1.2f) return;
		// The crash sound plays at most once per 0.2 seconds. Volume is 0.1 + 0.05×speed, reaching
		// the cap of 1 at a relative speed of 18.
		if(Time.time > nextAllowedCollisionTime){
			crashSound.pitch = UnityEngine.Random.Range(0.8f, 1.5f);
			var soundVolume = relativeVelocity * 0.05f;
			crashSound.volume = Mathf.Clamp(0.1f + soundVolume, 0, 1.0f);
			crashSound.Play();
			nextAllowedCollisionTime = Time.time + nextColIntervalTime;
		}
		// Spawns sparks at every contact, parented to the car, unless the other object is on layer
		// 11.
		if(collision.gameObject.layer != 11){
			foreach(ContactPoint contact in collision.contacts){
				if(particleCollisionSparks == null) Debug.LogError("WARNING Particle sparks NULL with car " + name);
				var sparks = Instantiate(particleCollisionSparks, contact.point, Quaternion.identity) as GameObject;
				sparks.transform.parent = transform;
			}
		}
	}
	
	public virtual void OnTriggerEnter (Collider other) {
		// Ignoring the waypoint entered last stops one trigger from being counted twice in a row.
		if(other.gameObject.layer == 8 && other.gameObject != currentTriggerWaypoint){
			currentTriggerWaypoint = other.gameObject;
			if(manualInput){
				resetCarEnabled = true;
				//hit a checkpoint (is it correct or wrong one)
				if(other.gameObject == destinationCheckpoint){
					// The correct checkpoint goes straight to CheckLapStatus.
					var wp = destinationCheckpoint.GetComponent(typeof(Waypoint)) as Waypoint;
					CheckLapStatus(wp);
				}else{
					var wrongWp = other.gameObject.GetComponent(typeof(Waypoint)) as Waypoint;
					// Entering any other waypoint only warns when that waypoint is itself a
					// checkpoint.
					if(wrongWp.isCheckpoint){
						HUDMessageManager.GetInstance().AddMessage("Wrong Checkpoint!", 1.2f);
						SoundManager.GetInstance().PlaySound((int)Sounds.Sirene);
					}
				}
			}else{
				// An AI car counts only its current destination. It then aims at a random point
				// within ±driveThroughWidth of driveThroughCenter along the next waypoint's local
				// x axis; for example, center 0 and width 3 give x from -3 to 3.
				if(other.gameObject == destination){
					var myWp = destination.GetComponent(typeof(Waypoint)) as Waypoint;
					CheckLapStatus(myWp);
					lastDestination = destination;
					destination = WaypointManager.instance.GetNextWaypoint(destination);
					var myWpDest = destination.GetComponent(typeof(Waypoint)) as Waypoint;
					var center = myWpDest.driveThroughCenter;
					var width = myWpDest.driveThroughWidth;
					destinationPoint = destination.transform.TransformPoint(Vector3.right * (center + UnityEngine.Random.Range(-width, width)));
					GetspeedLimiterFromDestination();
				}
			}
		}
	}
	
	/// <summary>
	/// For the player, moves the arrow and blink plane to the next checkpoint. For every car,
	/// crossing the start waypoint closes a lap only when lapWaypoint is non-zero, so the first
	/// crossing at race start does not count. Any other checkpoint increments lapWaypoint.
	/// </summary>
	public virtual void CheckLapStatus (Waypoint wp){
		if(manualInput){
			//this is a checkpoint, so switch over to the next one
			if(!wp.isCheckpoint) Debug.LogError("FATAL: Checkpoint (" + wp.name + ") is not a checkpoint!!! Wrong setup of the track detected!");
			lastDestination = destinationCheckpoint;
			if(wp.nextCheckpoint){
				destinationCheckpoint = wp.nextCheckpoint.gameObject;
				CheckpointArrow.GetInstance().SetPosition(destinationCheckpoint.transform.position, destinationCheckpoint.transform.rotation);
				CheckpointBlinkPlane.GetInstance().SetCheckpoint(destinationCheckpoint.transform, destinationCheckpoint.transform.localScale);
			}
			SoundManager.GetInstance().PlaySound((int)Sounds.Checkpoint);
		}
		if(wp.isCheckpoint){
			//next planned checkpoint
			if(wp.nextCheckpoint) destinationCheckpoint = wp.nextCheckpoint.gameObject;
			//crossed the finish line
			if(wp.startWaypoint){
				if(lapWaypoint != 0){
					//finished a lap
					if(!raceFinished){
						lap++;
						// Measured from the lapTime set by StartRace or by the previous lap.
						var plapTime = Time.time - lapTime;
						lapTimes.Add(plapTime);
						lapTime = Time.time;
						if(manualInput){
							var currentBestLapTime = GuiSystem.GetInstance().GetCurrentTrackRecordTime();
							// A stored record of 0 means none exists yet.
							if(currentBestLapTime == 0 || plapTime < currentBestLapTime){
								HUDMessageManager.GetInstance().AddMessage("New lap record: " + GuiSystem.GetInstance().GetTimeStringFormatted(plapTime), 2.5f);
								SoundManager.GetInstance().PlaySound((int)Sounds.Karate_Ya);
								GuiSystem.GetInstance().StoreNewLapRecord(plapTime);
								HUDCashManager.GetInstance().AddBestLapCash(3000);
							}
						}
					}
					if(lap == GameManager.GetInstance().lapsToDrive && !raceFinished){
						raceFinished = true;
						// Finishers get (total cars − ranking) × 10000 added to their score, so 6
						// cars and ranking 2 add 40000. This keeps them ordered ahead of cars
						// still racing, since their score no longer updates.
						var rankingBalanceValue = (GameManager.GetInstance().GetTotalCarsInRace() - ranking) * 10000;
						lapPointsCompare += rankingBalanceValue;	//balance lackliness on weak AI system
						// The player's car hands control to its AI component after finishing; that
						// component must be present.
						if(manualInput){
							//disable checkpoint arrow
							CheckpointArrow.GetInstance().SetPosition(new Vector3(0, -300, 0), Quaternion.identity);
							//disable race finished car input
							manualInput = false;
							//enable autopilot on the player car
							Handbrake(false);
							var potentialAi = GetComponent(typeof(AI)) as AI;
							potentialAi.ResetAIStuckTime();
							potentialAi.enabled = true;
							potentialAi.StartCoroutine_Auto(potentialAi.EnableAI(false));
							currentTriggerWaypoint = null;
							GameManager.GetInstance().StartCoroutine_Auto(GameManager.GetInstance().SetRaceFinished());
							CheckpointBlinkPlane.GetInstance().UnsetCar();
						}else{
							// An AI car's finish asks GameManager to check whether all AI cars are
							// done.
							GameManager.GetInstance().CheckAllAICarsFinished();
						}
					}
				}
				lapWaypoint = 0;
			}else lapWaypoint++;
		}
	}
	
	public virtual void ResetCar (){
		// Player resets are allowed only after entering a waypoint trigger, or 1.3 seconds after
		// the previous reset. AI cars may always reset.
		if(manualInput && !resetCarEnabled) return;
		// Cup races respawn at the last passed waypoint; other modes respawn at the object tagged
		// Respawn. Both clear all motion.
		if(GameManager.GetInstance().raceMode == RaceMode.CUP){
			GetspeedLimiterFromDestination();
			transform.position = lastDestination.transform.position;
			transform.rotation = lastDestination.transform.rotation;
			GetComponent<Rigidbody>().velocity = Vector3.zero;
			GetComponent<Rigidbody>().angularVelocity = Vector3.zero;		
		}else{
			var respawnPoint = GameObject.FindWithTag("Respawn");
			transform.position = respawnPoint.transform.position;
			transform.rotation = respawnPoint.transform.rotation;
			GetComponent<Rigidbody>().velocity = Vector3.zero;
			GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
		}
		if(manualInput){
			// Marks the respawn waypoint as just entered, so spawning inside its trigger does not
			// count it again.
			currentTriggerWaypoint = lastDestination;
			// Suppresses payment for the drop after respawning for 0.8 seconds, unless airtime is
			// already blocked.
			if(!airtimeBlocked) airtimeNoCalculationTime = Time.time + 0.8f;
			resetCarEnabled = false;
			Invoke("EnableResetCar", 1.3f);
		}
	}
	
	public virtual void Handbrake (bool brake){
		wheels[0].brake = wheels[1].brake = wheels[2].brake = wheels[3].brake = brake;
	}
	
	/// <summary>
	/// Re-enables resetting after a fixed five-second wait.
	/// </summary>
	public virtual IEnumerator DelayedEnableResetCar () {
		yield return new WaitForSeconds(5);
		resetCarEnabled = true;
	}
	
	public virtual void EnableResetCar () {
		resetCarEnabled = true;
	}
	
	/// <summary>
	/// After a random delay of up to 1.5 seconds, plays the start sound and then raises engine
	/// volume by 0.6 per second to the category maximum: 1 for heavy trucks, 0.7 otherwise.
	/// Reaching 0.7 takes about 1.17 seconds.
	/// </summary>
	public virtual IEnumerator FadeInEngineSound () {
		yield return new WaitForSeconds(UnityEngine.Random.Range(0, 1.5f));
		engineStartSound.pitch = UnityEngine.Random.Range(0.8f, 1.2f);
		engineStartSound.Play();
		yield return new WaitForSeconds(0.8f);
		float maxEngineVolume = 0.7f;
		switch(carCategory){
			case CarCategory.Monster_Trucks:
				maxEngineVolume = 0.7f;
				break;
			case CarCategory.Rat_Buggies:
				maxEngineVolume = 0.7f;
				break;
			case CarCategory.Heavy_Trucks:
				maxEngineVolume = 1f;
				break;
		}
		while(engineSound.volume < maxEngineVolume){
			engineSound.volume += Time.deltaTime * 0.6f;
			yield return null;
		}
		engineSound.volume = maxEngineVolume;
	}
	
	/// <summary>
	/// Lowers volume by 0.5 per second, so a volume of 1 fades out in 2 seconds.
	/// </summary>
	public virtual IEnumerator FadeOutEngineSound () {
		while(engineSound.volume > 0){
			engineSound.volume -= Time.deltaTime * 0.5f;
			yield return null;
		}
		engineSound.volume = 0;
	}
	
	public virtual void MuteEngineSound () {
		engineSound.volume = 0;
	}
	
	/// <summary>
	/// skin must be a valid index into carSkin. The body and all four wheels share the material.
	/// </summary>
	public virtual void SetSkin (int skin){
		bodyGraphicsObject.renderer.material = carSkin[skin];
		for(var i = 0; i < 4; i++) wheelGraphics[i].renderer.material = carSkin[skin];
	}
	
	public virtual void SetNewMaterial (Material mat){
		bodyGraphicsObject.renderer.material = mat;
		for(var i = 0; i < 4; i++) wheelGraphics[i].renderer.material = mat;
	}
	
	/// <summary>
	/// Turns off all player input and switches on the AI component.
	/// </summary>
	public virtual void SetAICar (){
		aiCar = true;
		manualInput = inputEnabled = false;
		(GetComponent(typeof(AI)) as Behaviour).enabled = true;
		(GetComponent(typeof(AI)) as AI).aiEnabled = true;
	}
	
	public virtual void EnablePlayerCar (){
		inputEnabled = true;
	}
	
	public virtual void GetspeedLimiterFromDestination () {
		// destination must carry a Waypoint component.
		speedLimiter = (destination.GetComponent(typeof(Waypoint)) as Waypoint).speedLimit;
	}
	
	/// <summary>
	/// Points both destinations at the start waypoint. It then raycasts 140 units ahead for an
	/// object named "Waypoint 0 - Start", ignoring case; if one is hit, that hit point becomes the
	/// target, otherwise a random lateral point across the waypoint's width is used.
	/// </summary>
	public virtual void SetupStartWaypoint (){
		destination = lastDestination = WaypointManager.instance.GetStartWaypoint();
		var startWp = destination.GetComponent(typeof(Waypoint)) as Waypoint;
		var width = startWp.driveThroughWidth;
		//try to correct pos
		RaycastHit[] hits = null;
		hits = Physics.RaycastAll(transform.position, transform.forward, 140);
		var posCorrected = false;
		for (var i = 0; i < hits.Length; i++) {
			var hit = hits[i];
			if(String.Compare("Waypoint 0 - Start", hit.collider.gameObject.name, true) == 0){
				posCorrected = true;
				destinationPoint = hit.point;
			}
		}
		if(!posCorrected) destinationPoint = destination.transform.TransformPoint(Vector3.right * UnityEngine.Random.Range(-width, width));
		GetspeedLimiterFromDestination();
		// The first checkpoint to reach is the start waypoint itself.
		destinationCheckpoint = destination;
		if(manualInput){
			CheckpointBlinkPlane.GetInstance().SetCheckpoint(destination.transform, destination.transform.localScale);
			CheckpointBlinkPlane.GetInstance().SetCar(this, transform);
		}
	}
	
	/// <summary>
	/// Starts the lap timer and makes the rigidbody dynamic again.
	/// </summary>
	public virtual void StartRace () {
		lapTime = Time.time;
		raceStarted = true;
		GetComponent<Rigidbody>().isKinematic = false;
	}
	
	/// <summary>
	/// Particle lifetime scales with quality level: level 0 gives 0.14–0.19 and level 2 gives
	/// 0.42–0.57.
	/// </summary>
	public virtual void SetGraphicsQuality (int value) {
		graphicsQualitySettings = value;
		dustEmitter[0].minEnergy = dustEmitter[1].minEnergy = (1 + graphicsQualitySettings) * 0.14f;
		dustEmitter[0].maxEnergy  = dustEmitter[1].maxEnergy = (1 + graphicsQualitySettings) * 0.19f;
	}

	/// <summary>
	/// Marks the front or rear wheel pair as driven, according to the drive flags.
	/// </summary>
	public virtual void Main() {
		GetComponent<Rigidbody>().centerOfMass = centerOfMass;
		if(frontWheelDrive) wheels[0].driven = wheels[1].driven = true;
		if(rearWheelDrive) wheels[2].driven = wheels[3].driven = true;
	}
}
