/*
 * Turns one CarData row into a car object tree. The category chooses the body and wheel
 * dimensions. The root gets physics, three audio sources and a disabled AI. A loop places four
 * wheel graphics and Wheel components at mirrored mounts, and then the row's tuning values are
 * copied onto Car. CarSound and CarPart build the root's audio sources and the rendered children.
 */
using System;
using UnityEngine;

public static partial class SceneBuilder {
	// A car prefab: root (tag Car, layer 9) with Car, Rigidbody, box collider, the engine, crash and
	// engine-start AudioSources and a disabled AI; children Body, four wheel graphics and four wheels
	// (0, 1 front; 2, 3 rear). Sizes go by category; the wheels hang wheelRadius x 2 rays below their mounts.
	public static GameObject BuildCarPrefab(CarData d, Material material, GameObject sparksPrefab) {
		// Enum.Parse is case-sensitive, so a row must spell the exact enum name, such as
		// Rat_Buggies. An unknown name throws ArgumentException.
		CarCategory category = (CarCategory)Enum.Parse(typeof(CarCategory), d.category);
		// body size, body center y, wheel mount x, mount y, mount z, wheel graphic radius
		Vector3 size; float bodyY, wx, wy, wz, radius;
		switch (category) {
			case CarCategory.Rat_Buggies: size = new Vector3(1.8f, 0.9f, 3.0f); bodyY = 0.25f; wx = 0.85f; wy = -0.15f; wz = 1.1f; radius = 0.35f; break;
			case CarCategory.Heavy_Trucks: size = new Vector3(2.4f, 1.6f, 5.0f); bodyY = 0.5f; wx = 1.05f; wy = -0.2f; wz = 1.9f; radius = 0.5f; break;
			case CarCategory.Busses: size = new Vector3(2.4f, 1.7f, 6.0f); bodyY = 0.55f; wx = 1.05f; wy = -0.2f; wz = 2.3f; radius = 0.5f; break;
			// Every category without its own case uses these values.
			default: size = new Vector3(2.2f, 1.2f, 3.6f); bodyY = 0.3f; wx = 1.0f; wy = -0.2f; wz = 1.3f; radius = 0.6f; break;
		}
		GameObject root = new GameObject(d.name);
		root.tag = "Car";
		// Layer 9 is given to the root, to each wheel object and to each part.
		root.layer = 9;
		Car car = (Car)root.AddComponent(typeof(Car));
		Rigidbody body = (Rigidbody)root.AddComponent(typeof(Rigidbody));
		body.mass = d.mass;
		BoxCollider box = (BoxCollider)root.AddComponent(typeof(BoxCollider));
		box.center = new Vector3(0, bodyY, 0);
		box.size = size;
		// The sources are added in the order engine, crash, engine_start. Only the engine sound
		// loops and starts on awake.
		AudioSource engine = CarSound(root, "engine", 2f);
		engine.loop = true;
		engine.playOnAwake = true;
		CarSound(root, "crash", 1f);
		CarSound(root, "engine_start", 1.2f);
		((Behaviour)root.AddComponent(typeof(AI))).enabled = false;

		// The body graphics use the collider's size and centre, so what is drawn matches what
		// collides.
		GameObject bodyGraphics = CarPart("Body", root, new Vector3(0, bodyY, 0), material);
		bodyGraphics.transform.localScale = size;
		string[] names = { "FL", "FR", "RL", "RR" };
		car.wheelTransforms = new Transform[4];
		car.wheelGraphics = new GameObject[4];
		car.wheels = new Wheel[4];
		for (int i = 0; i < 4; i++) {
			// Even indexes go left and indexes below 2 go to the front. For the default category,
			// i 0 gives FL at (-1, -0.2, 1.3) and i 3 gives RR at (1, -0.2, -1.3).
			Vector3 mount = new Vector3(i % 2 == 0 ? -wx : wx, wy, i < 2 ? wz : -wz);
			// The graphic is centred one radius below its mount. With the default radius of 0.6,
			// that puts it at y -0.8.
			car.wheelGraphics[i] = CarPart("Wheel Graphics " + names[i], root, mount - new Vector3(0, radius, 0), material);
			// The graphic is 0.5 wide, with its height and length both equal to the wheel's
			// diameter.
			car.wheelGraphics[i].transform.localScale = new Vector3(0.5f, radius * 2, radius * 2);
			GameObject wheel = new GameObject("Wheel " + names[i]);
			wheel.layer = 9;
			wheel.transform.parent = root.transform;
			wheel.transform.localPosition = mount;
			car.wheels[i] = (Wheel)wheel.AddComponent(typeof(Wheel));
			// Each wheel keeps a link back to Car, through which it reaches the car's Rigidbody.
			car.wheels[i].car = car;
			car.wheelTransforms[i] = wheel.transform;
		}
		car.carName = d.name;
		car.carCategory = category;
		car.bodyGraphicsObject = bodyGraphics;
		car.carSkin = new Material[] { material };
		car.particleCollisionSparks = sparksPrefab;
		car.maxAcceleration = d.maxAcceleration;
		car.minSteeringAngle = d.minSteeringAngle;
		car.maxSteeringAngle = d.maxSteeringAngle;
		car.highSpeed = d.highSpeed;
		car.maxMotorSpeed = d.maxMotorSpeed;
		// The motor drag is fixed at 0.5 for every car rather than read from the data.
		car.motorDrag = 0.5f;
		car.minTorque = d.minTorque;
		car.maxTorque = d.maxTorque;
		car.suspensionForce = (int)d.suspensionForce;
		car.unlockPrice = d.unlockPrice;
		car.frontWheelDrive = d.frontWheelDrive;
		car.rearWheelDrive = d.rearWheelDrive;
		car.frontWheelSteering = d.frontWheelSteering;
		car.rearWheelSteering = d.rearWheelSteering;
		return root;
	}

	static AudioSource CarSound(GameObject root, string clip, float length) {
		AudioSource source = (AudioSource)root.AddComponent(typeof(AudioSource));
		// The clip gets its name and length from the arguments.
		source.clip = new AudioClip();
		source.clip.name = clip;
		source.clip.length = length;
		return source;
	}

	/// <summary>
	/// Every part receives the same material instance, the one also stored in carSkin, so a change
	/// to it shows on the body and all the wheels.
	/// </summary>
	static GameObject CarPart(string name, GameObject root, Vector3 localPosition, Material material) {
		GameObject part = new GameObject(name);
		part.layer = 9;
		part.transform.parent = root.transform;
		part.transform.localPosition = localPosition;
		((Renderer)part.AddComponent(typeof(Renderer))).material = material;
		return part;
	}
}
