// Stand-in for Unity's physics (UnityEngine), plain and headless.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>
	/// Headless rigid-body physics in which every collider is an oriented box. Simulate first
	/// integrates each live Rigidbody and rebuilds the box list. It then runs four passes of
	/// separating-axis overlap tests that push bodies apart and apply contact and friction
	/// impulses. Last, it sends OnCollisionEnter and OnTriggerEnter for pairs that were not
	/// touching in the previous step. RaycastAll reuses the same box list, which is gathered at
	/// most once a frame unless Simulate forces a rebuild.
	/// </summary>
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public partial class Collider : Component
	{
		public bool isTrigger;
		bool enabledFlag = true;
		public bool enabled { get { return enabledFlag; } set { enabledFlag = value; } }
		// The nearest Rigidbody up the parent chain.
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parentT) { Rigidbody r = t.go.rigidbody; if (r != null) return r; }
				return null;
			}
		}
	}

	public partial class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public partial class Rigidbody : Component
	{
		public float mass = 1;
		public float drag;
		public float angularDrag = 0.05f;
		public float maxAngularVelocity = 7;
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public bool isKinematic;
		public bool useGravity = true;
		Vector3 com;
		bool comSet;
		Vector3 force, accel, torque, angAccel;

		public Vector3 centerOfMass
		{
			// When no value has been set, this gives only the center of the body's own
			// BoxCollider, or zero if it has none. Unity instead derives the center of mass from
			// all attached colliders, including those on children.
			get { if (comSet) return com; BoxCollider b = GetComponent<BoxCollider>(); return b != null ? b.center : Vector3.zero; }
			set { com = value; comSet = true; }
		}
		public Vector3 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }

		// Diagonal inertia of a solid box (the body's own box collider, else the first in its children, else a unit box).
		internal Vector3 Inertia()
		{
			Vector3 s = Vector3.one;
			BoxCollider b = GetComponent<BoxCollider>();
			if (b == null) { Component[] all = GetComponentsInChildren(typeof(BoxCollider)); if (all.Length > 0) b = (BoxCollider)all[0]; }
			if (b != null) s = Vector3.Scale(b.size, b.transform.lossyScale);
			float k = mass / 12f, x = s.x * s.x, y = s.y * s.y, z = s.z * s.z;
			return new Vector3(Mathf.Max(k * (y + z), 1e-4f), Mathf.Max(k * (x + z), 1e-4f), Mathf.Max(k * (x + y), 1e-4f));
		}
		internal Vector3 InvInertia(Vector3 v)
		{
			Quaternion r = transform.rotation;
			Vector3 l = Quaternion.Inverse(r) * v, i = Inertia();
			return r * new Vector3(l.x / i.x, l.y / i.y, l.z / i.z);
		}

		public void AddForce(Vector3 f, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: force += f; break;
				case ForceMode.Acceleration: accel += f; break;
				case ForceMode.Impulse: velocity += f / mass; break;
				default: velocity += f; break;
			}
		}
		public void AddTorque(Vector3 t, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: torque += t; break;
				case ForceMode.Acceleration: angAccel += t; break;
				case ForceMode.Impulse: angularVelocity += InvInertia(t); break;
				default: angularVelocity += t; break;
			}
		}
		public void AddRelativeTorque(Vector3 t) { AddTorque(transform.TransformDirection(t), ForceMode.Force); }
		public void AddForceAtPosition(Vector3 f, Vector3 position) { AddForceAtPosition(f, position, ForceMode.Force); }
		public void AddForceAtPosition(Vector3 f, Vector3 position, ForceMode mode)
		{
			AddForce(f, mode);
			AddTorque(Vector3.Cross(position - worldCenterOfMass, f), mode);
		}
		public Vector3 GetPointVelocity(Vector3 worldPoint) { return velocity + Vector3.Cross(angularVelocity, worldPoint - worldCenterOfMass); }

		internal void Integrate(float dt)
		{
			if (!isKinematic)
			{
				velocity += (force / mass + accel + (useGravity ? Physics.gravity : Vector3.zero)) * dt;
				velocity *= Mathf.Clamp01(1 - drag * dt);
				Quaternion r = transform.rotation;
				Vector3 l = Quaternion.Inverse(r) * torque, i = Inertia();
				angularVelocity += (r * new Vector3(l.x / i.x, l.y / i.y, l.z / i.z) + angAccel) * dt;
				angularVelocity *= Mathf.Clamp01(1 - angularDrag * dt);
				if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
				Vector3 c = worldCenterOfMass + velocity * dt;
				float w = angularVelocity.magnitude;
				if (w > 0) r = Unit(Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity) * r);
				transform.rotation = r;
				transform.position += c - worldCenterOfMass;
			}
			force = accel = torque = angAccel = Vector3.zero;
		}
		static Quaternion Unit(Quaternion q)
		{
			float m = Mathf.Sqrt(Quaternion.Dot(q, q));
			return new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;
	}

	public struct ContactPoint
	{
		public Vector3 point;
		public Vector3 normal;
		public Collider thisCollider;
		public Collider otherCollider;
	}

	public class Collision
	{
		public Vector3 relativeVelocity;
		public ContactPoint[] contacts;
		public GameObject gameObject;
		public Collider collider;
		public Rigidbody rigidbody;
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		public const int DefaultRaycastLayers = ~(1 << 2);
		const int Iterations = 4;
		const float Margin = 0.03f, Friction = 0.5f, Bounce = 0.3f;

		// An oriented box in world space: center, axes, half extents, bounding box and owner.
		class Box
		{
			public Collider col;
			public Rigidbody rb;
			public GameObject owner;
			public Vector3 c, e, min, max;
			public Vector3[] a = new Vector3[3];
			public bool Dynamic { get { return rb != null && !rb.isKinematic; } }
		}

		static List<Box> boxes = new List<Box>();
		static int boxFrame = -1;
		static HashSet<Pair> contacts = new HashSet<Pair>(), triggers = new HashSet<Pair>();

		static Box MakeBox(Collider col)
		{
			Box b = new Box { col = col, rb = col.attachedRigidbody };
			b.owner = b.rb != null ? b.rb.gameObject : col.gameObject;
			Shape(b);
			return b;
		}

		static void Shape(Box b)
		{
			Transform t = b.col.transform;
			BoxCollider bc = b.col as BoxCollider;
			// A collider that is not a BoxCollider is treated here as a unit cube scaled by its
			// transform, whereas Unity uses each collider's real shape for contacts and raycasts.
			Vector3 center = bc != null ? bc.center : Vector3.zero, size = bc != null ? bc.size : Vector3.one, s = t.lossyScale;
			Quaternion r = t.rotation;
			b.c = t.TransformPoint(center);
			b.a[0] = r * Vector3.right; b.a[1] = r * Vector3.up; b.a[2] = r * Vector3.forward;
			b.e = new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)) * 0.5f;
			Vector3 h = Vector3.zero;
			for (int i = 0; i < 3; i++) h += new Vector3(Mathf.Abs(b.a[i].x), Mathf.Abs(b.a[i].y), Mathf.Abs(b.a[i].z)) * b.e[i];
			b.min = b.c - h; b.max = b.c + h;
		}

		// Boxes of all enabled colliders on live objects, gathered once a frame; boxes on rigidbodies are reshaped on use.
		static List<Box> Boxes(bool rebuild)
		{
			if (rebuild || boxFrame != Time.frameCount)
			{
				boxes.Clear();
				foreach (Collider c in Engine.Live<Collider>()) if (c.enabled) boxes.Add(MakeBox(c));
				boxFrame = Time.frameCount;
			}
			else foreach (Box b in boxes) if (b.rb != null) Shape(b);
			return boxes;
		}

		static bool Usable(Box b, int layerMask) { return !b.col.destroyed && b.col.enabled && (layerMask & (1 << b.col.go.layer)) != 0; }

		// Ray against one box; false when it misses or starts inside.
		static bool RayBox(Box b, Vector3 o, Vector3 d, float maxDist, out RaycastHit hit)
		{
			hit = new RaycastHit();
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int axis = -1; float sign = 0;
			Vector3 p = o - b.c;
			for (int i = 0; i < 3; i++)
			{
				float e = Vector3.Dot(b.a[i], p), f = Vector3.Dot(b.a[i], d);
				if (Mathf.Abs(f) < 1e-8f) { if (Mathf.Abs(e) > b.e[i]) return false; continue; }
				float t1 = (-b.e[i] - e) / f, t2 = (b.e[i] - e) / f;
				float s = -Mathf.Sign(f);
				if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
				if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return false;
			}
			if (axis < 0 || tmin < 0 || tmin > maxDist) return false;
			hit.distance = tmin;
			hit.point = o + d * tmin;
			hit.normal = b.a[axis] * sign;
			hit.collider = b.col;
			return true;
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance) { return RaycastAll(origin, direction, distance, DefaultRaycastLayers); }
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layerMask)
		{
			List<RaycastHit> list = new List<RaycastHit>();
			Vector3 d = direction.normalized;
			foreach (Box b in Boxes(false))
				if (Usable(b, layerMask) && RayBox(b, origin, d, distance, out RaycastHit h)) list.Add(h);
			return list.ToArray();
		}

		// Separating-axis test of two oriented boxes. n points from b to a; depth is the least penetration (may be below 0 within margin).
		static bool Overlap(Box a, Box b, float margin, out Vector3 n, out float depth)
		{
			n = Vector3.zero; depth = float.PositiveInfinity;
			if (a.min.x > b.max.x + margin || b.min.x > a.max.x + margin || a.min.y > b.max.y + margin || b.min.y > a.max.y + margin
				|| a.min.z > b.max.z + margin || b.min.z > a.max.z + margin) return false;
			Vector3 d = a.c - b.c;
			for (int k = 0; k < 15; k++)
			{
				Vector3 l = k < 3 ? a.a[k] : k < 6 ? b.a[k - 3] : Vector3.Cross(a.a[(k - 6) / 3], b.a[(k - 6) % 3]);
				float m = l.magnitude;
				if (m < 1e-4f) continue;
				l /= m;
				float ra = 0, rb = 0;
				for (int i = 0; i < 3; i++) { ra += a.e[i] * Mathf.Abs(Vector3.Dot(a.a[i], l)); rb += b.e[i] * Mathf.Abs(Vector3.Dot(b.a[i], l)); }
				float dist = Vector3.Dot(d, l), pen = ra + rb - Mathf.Abs(dist);
				if (pen < -margin) return false;
				// Face axes are preferred over edge axes of near equal depth.
				if (k < 6 ? pen < depth : pen < depth * 0.95f - 0.01f) { depth = pen; n = dist >= 0 ? l : -l; }
			}
			return true;
		}

		static bool Inside(Box b, Vector3 p, float tol)
		{
			Vector3 d = p - b.c;
			for (int i = 0; i < 3; i++) if (Mathf.Abs(Vector3.Dot(d, b.a[i])) > b.e[i] + tol) return false;
			return true;
		}

		// Contact point: the mean of the corners of one box inside the other.
		static Vector3 ContactPointOf(Box a, Box b, Vector3 n, float depth)
		{
			Vector3 sum = Vector3.zero; int count = 0;
			for (int pass = 0; pass < 2 && count == 0; pass++)
			{
				Box x = pass == 0 ? a : b, y = pass == 0 ? b : a;
				for (int i = 0; i < 8; i++)
				{
					Vector3 p = x.c + x.a[0] * ((i & 1) == 0 ? -x.e.x : x.e.x) + x.a[1] * ((i & 2) == 0 ? -x.e.y : x.e.y) + x.a[2] * ((i & 4) == 0 ? -x.e.z : x.e.z);
					if (Inside(y, p, Margin)) { sum += p; count++; }
				}
			}
			if (count > 0) return sum / count;
			float ra = 0;
			for (int i = 0; i < 3; i++) ra += a.e[i] * Mathf.Abs(Vector3.Dot(a.a[i], n));
			return a.c - n * (ra - depth * 0.5f);
		}

		static Rigidbody Dyn(Box b) { return b.Dynamic ? b.rb : null; }
		static float InvMass(Rigidbody r) { return r != null ? 1 / r.mass : 0; }
		// Inverse effective mass at p along n; spin leaves out rotation (car against car is a plain exchange).
		static float Term(Rigidbody r, Vector3 p, Vector3 n, bool spin)
		{
			if (r == null) return 0;
			Vector3 arm = p - r.worldCenterOfMass;
			return 1 / r.mass + (spin ? Vector3.Dot(n, Vector3.Cross(r.InvInertia(Vector3.Cross(arm, n)), arm)) : 0);
		}
		static void Impulse(Rigidbody r, Vector3 j, Vector3 p, bool spin)
		{
			if (r == null) return;
			r.velocity += j / r.mass;
			if (spin) r.angularVelocity += r.InvInertia(Vector3.Cross(p - r.worldCenterOfMass, j));
		}
		static Vector3 PointVelocity(Box b, Vector3 p, bool spin) { return !b.Dynamic ? Vector3.zero : spin ? b.rb.GetPointVelocity(p) : b.rb.velocity; }

		static void Move(Rigidbody r, Vector3 delta)
		{
			if (r == null || delta.sqrMagnitude == 0) return;
			r.transform.position += delta;
			foreach (Box b in boxes) if (b.rb == r) { b.c += delta; b.min += delta; b.max += delta; }
		}

		// Pushes the pair apart along n and takes out the velocity into the contact (with friction; cars bounce a little off each other).
		static void Resolve(Box a, Box b, Vector3 n, float depth, Vector3 p)
		{
			Rigidbody ra = Dyn(a), rb = Dyn(b);
			float wa = InvMass(ra), wb = InvMass(rb);
			if (wa + wb == 0) return;
			if (depth > 0) { Move(ra, n * (depth * wa / (wa + wb))); Move(rb, -n * (depth * wb / (wa + wb))); }
			bool spin = ra == null || rb == null;
			Vector3 v = PointVelocity(a, p, spin) - PointVelocity(b, p, spin);
			float vn = Vector3.Dot(v, n);
			if (vn >= 0) return;
			float jn = -(1 + (spin ? 0 : Bounce)) * vn / (Term(ra, p, n, spin) + Term(rb, p, n, spin));
			Impulse(ra, n * jn, p, spin); Impulse(rb, -n * jn, p, spin);
			Vector3 vt = v - n * vn;
			float vtm = vt.magnitude;
			if (vtm < 1e-4f) return;
			Vector3 t = vt / vtm;
			float jt = Mathf.Min(vtm / (Term(ra, p, t, spin) + Term(rb, p, t, spin)), Friction * jn);
			Impulse(ra, -t * jt, p, spin); Impulse(rb, t * jt, p, spin);
		}

		// An unordered pair of colliders, compared by reference.
		struct Pair : IEquatable<Pair>
		{
			public Collider a, b;
			public Pair(Collider a, Collider b) { this.a = a; this.b = b; }
			public bool Equals(Pair o) { return ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b) || ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a); }
			public override int GetHashCode() { return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b); }
		}

		class Contact { public Box a, b; public Vector3 n, p, v; }

		// One physics step: integrate the rigidbodies, push overlaps apart, then send the enter messages.
		internal static void Simulate(float dt)
		{
			foreach (Rigidbody r in Engine.Live<Rigidbody>()) r.Integrate(dt);
			List<Box> all = Boxes(true);
			List<Box> bodies = all.FindAll(b => b.rb != null);
			HashSet<Pair> newContacts = new HashSet<Pair>(), newTriggers = new HashSet<Pair>();
			List<Contact> entered = new List<Contact>();
			for (int it = 0; it < Iterations; it++)
				foreach (Box a in bodies)
					foreach (Box b in all)
					{
						if (a == b || b.rb == a.rb || a.col.isTrigger || b.col.isTrigger) continue;
						if (b.rb != null && bodies.IndexOf(b) < bodies.IndexOf(a)) continue;
						if (!a.Dynamic && !b.Dynamic) continue;
						if (!Overlap(a, b, Margin, out Vector3 n, out float depth)) continue;
						Vector3 p = ContactPointOf(a, b, n, depth);
						Pair key = new Pair(a.col, b.col);
						if (newContacts.Add(key) && !contacts.Contains(key))
							entered.Add(new Contact { a = a, b = b, n = n, p = p, v = PointVelocity(a, p, true) - PointVelocity(b, p, true) });
						if (depth > 0) Resolve(a, b, n, depth, p);
					}
			List<Box[]> triggered = new List<Box[]>();
			foreach (Box a in bodies)
				foreach (Box b in all)
				{
					if (b.rb == a.rb || a.col.isTrigger == b.col.isTrigger) continue;
					if (!Overlap(a, b, 0, out Vector3 n, out float depth)) continue;
					Pair key = new Pair(a.col, b.col);
					if (newTriggers.Add(key) && !triggers.Contains(key)) triggered.Add(new[] { a, b });
				}
			contacts = newContacts;
			triggers = newTriggers;
			// Only enter messages are sent. Unity also sends OnCollisionStay, OnCollisionExit,
			// OnTriggerStay and OnTriggerExit, which this stub never raises.
			foreach (Contact c in entered)
			{
				Engine.SendMessage(c.a.owner, "OnCollisionEnter", MakeCollision(c.b, c.a, c.v, c.n, c.p));
				Engine.SendMessage(c.b.owner, "OnCollisionEnter", MakeCollision(c.a, c.b, -c.v, -c.n, c.p));
			}
			foreach (Box[] t in triggered)
			{
				Engine.SendMessage(t[0].owner, "OnTriggerEnter", t[1].col);
				Engine.SendMessage(t[1].owner, "OnTriggerEnter", t[0].col);
			}
		}

		// The collision as seen by `self`: the other object, its collider and rigidbody; the normal points from `other` to `self`.
		static Collision MakeCollision(Box other, Box self, Vector3 v, Vector3 n, Vector3 p)
		{
			ContactPoint cp = new ContactPoint { point = p, normal = n, thisCollider = self.col, otherCollider = other.col };
			// The contacts array always holds one point, the averaged contact, whereas Unity can
			// report several contact points for a single collision.
			return new Collision { relativeVelocity = v, contacts = new[] { cp }, gameObject = other.owner, collider = other.col, rigidbody = other.rb };
		}
	}
}
