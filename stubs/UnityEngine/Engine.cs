// Stand-in for Unity's player loop (UnityEngine), headless: simulated frames, messages, coroutines, Instantiate and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Static lists of game objects, behaviours, coroutines, queued destroys and invocations drive
	/// every Step; a behaviour wakes when added to a live object or at EndBuild, and Reset clears
	/// these lists.
	/// </summary>
	internal static class Engine
	{
		internal static TextWriter Output = Console.Out;
		internal static int frame;
		internal static bool building;
		static List<GameObject> objects = new List<GameObject>();
		static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static List<Invocation> invocations = new List<Invocation>();
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		class Invocation { public MonoBehaviour owner; public string name; public float time; }

		internal static void Print(string line) { Output.WriteLine(line); Output.Flush(); }

		internal static void Reset()
		{
			objects.Clear(); behaviours.Clear(); coroutines.Clear(); destroyQueue.Clear(); invocations.Clear();
			frame = 0;
			Time.Reset();
			Input.Reset();
			GUI.Reset();
			AudioListener.volume = 1; AudioListener.pause = false;
			Application.platformValue = RuntimePlatform.OSXEditor;
			Application.url = string.Empty;
			iAd4Unity.Reset();
		}

		internal static void Register(GameObject g) { objects.Add(g); }

		internal static void Added(Component c)
		{
			if (c is MonoBehaviour m)
			{
				behaviours.Add(m);
				if (!building && c.go.IsLive) Awake(m);
			}
		}

		// Makes a built object tree a prefab: never found, never updated.
		internal static void MarkAsset(GameObject g)
		{
			g.isAsset = true;
			foreach (Transform k in g.transform.kids) MarkAsset(k.go);
		}

		internal static void EndBuild()
		{
			building = false;
			foreach (MonoBehaviour m in behaviours.ToArray()) if (m.go.IsLive) Awake(m);
		}

		static void Awake(MonoBehaviour m)
		{
			if (m.awoken) return;
			m.awoken = true;
			Call(m, "Awake", null);
			Call(m, "Main", null);
		}

		internal static IEnumerable<GameObject> LiveObjects()
		{
			foreach (GameObject g in objects.ToArray()) if (g.IsLive) yield return g;
		}

		internal static IEnumerable<T> Live<T>() where T : Component
		{
			foreach (GameObject g in LiveObjects())
				foreach (Component c in g.components.ToArray()) if (c is T t && !c.destroyed) yield return t;
		}

		internal static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				foreach (Type t in a.GetTypes()) if (t.Name == name && typeof(Component).IsAssignableFrom(t)) return t;
			return null;
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			if (!methods.TryGetValue(key, out MethodInfo m))
			{
				for (Type t = type; t != null && m == null; t = t.BaseType)
					foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (mi.Name == name && mi.GetParameters().Length <= 1) { m = mi; break; }
				methods[key] = m;
			}
			return m;
		}

		static object Call(MonoBehaviour m, string name, object arg)
		{
			MethodInfo mi = FindMethod(m.GetType(), name);
			if (mi == null) return null;
			try
			{
				object r = mi.Invoke(m, mi.GetParameters().Length == 0 ? null : new object[] { arg });
				if (r is IEnumerator e) StartCoroutine(m, e);
				return r;
			}
			catch (TargetInvocationException ex) { Report(ex.InnerException); }
			return null;
		}

		static void Report(Exception ex) { Print("error: " + ex.GetType().Name + ": " + ex.Message + " " + FirstFrame(ex)); }
		static string FirstFrame(Exception ex)
		{
			string s = ex.StackTrace ?? string.Empty;
			int i = s.IndexOf(" at ", StringComparison.Ordinal);
			string line = i < 0 ? s : s.Substring(i + 4);
			int n = line.IndexOf('\n');
			return "(" + (n < 0 ? line : line.Substring(0, n)).Trim() + ")";
		}

		internal static void SendMessage(GameObject g, string name, object arg)
		{
			foreach (Component c in g.components.ToArray())
				if (c is MonoBehaviour m && !c.destroyed) Call(m, name, arg);
		}

		static bool Runs(MonoBehaviour m) { return !m.destroyed && m.enabled && m.go.IsLive; }

		static void Phase(string name)
		{
			foreach (MonoBehaviour m in behaviours.ToArray()) if (m.started && Runs(m)) Call(m, name, null);
		}

		static void Starts()
		{
			foreach (MonoBehaviour m in behaviours.ToArray())
				if (!m.started && Runs(m))
				{
					Awake(m);
					m.started = true;
					Call(m, "Start", null);
				}
		}

		// One frame: FixedUpdate, physics and its messages, Update, coroutines, LateUpdate, OnGUI, then the frame's Destroys.
		internal static void Step()
		{
			frame++;
			Input.BeginFrame();
			Time.Advance();
			Starts();
			if (Time.timeScale > 0)
			{
				// FixedUpdate runs once every frame with a full fixedDeltaTime physics step
				// whenever timeScale is positive, unlike Unity, where a lower timeScale spaces
				// fixed steps further apart.
				Phase("FixedUpdate");
				Physics.Simulate(Time.fixedDeltaTime);
			}
			Starts();
			Phase("Update");
			RunCoroutines();
			Phase("LateUpdate");
			GUI.BeginPass();
			foreach (MonoBehaviour m in behaviours.ToArray()) if (m.started && Runs(m)) { GUI.BeginCall(); Call(m, "OnGUI", null); }
			GUI.EndPass();
			foreach (KeyValuePair<Object, float> d in destroyQueue.ToArray())
				if (d.Value <= Time.time) { destroyQueue.Remove(d); DestroyNow(d.Key); }
			behaviours.RemoveAll(b => b.destroyed);
			objects.RemoveAll(g => g.destroyed);
		}

		internal static void Quit()
		{
			foreach (MonoBehaviour m in behaviours.ToArray()) if (!m.destroyed && m.go.IsLive) Call(m, "OnApplicationQuit", null);
		}

		internal static void QueueDestroy(Object o, float time) { destroyQueue.Add(new KeyValuePair<Object, float>(o, time)); }

		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			// No OnDisable or OnDestroy message is sent, unlike Unity.
			if (o is GameObject g)
			{
				foreach (Transform k in g.transform.kids.ToArray()) DestroyNow(k.go);
				foreach (Component c in g.components) c.destroyed = true;
				if (g.transform.parentT != null) g.transform.parentT.kids.Remove(g.transform);
				g.destroyed = true;
			}
			else if (o is Transform t) DestroyNow(t.go);
			else if (o is Component c)
			{
				c.destroyed = true;
				c.go.components.Remove(c);
			}
			else o.destroyed = true;
		}

		// Coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine { owner = owner, routine = routine };
			Advance(co);
			if (!co.done) coroutines.Add(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			try
			{
				if (!co.routine.MoveNext()) { co.done = true; return; }
			}
			catch (Exception ex) { co.done = true; Report(ex); return; }
			co.wait = co.routine.Current;
			co.frame = frame;
			co.since = Time.time;
		}

		static bool Ready(Coroutine co)
		{
			if (frame <= co.frame) return false;
			object w = co.wait;
			if (w is WaitForSeconds s) return Time.time - co.since >= s.seconds - 0.0001f;
			if (w is WWW www) return www.isDone;
			if (w is AssetBundleRequest r) return r.isDone;
			if (w is Coroutine c) return c.done;
			return true;
		}

		static void RunCoroutines()
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (co.owner.destroyed || co.owner.go.destroyed || !co.owner.go.ActiveInHierarchy) { co.done = true; continue; }
				if (Ready(co)) Advance(co);
			}
			coroutines.RemoveAll(c => c.done);
			foreach (Invocation inv in invocations.ToArray())
			{
				if (inv.time > Time.time) continue;
				invocations.Remove(inv);
				if (!inv.owner.destroyed) Call(inv.owner, inv.name, null);
			}
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in coroutines) if (co.owner == (object)owner) co.done = true;
		}

		internal static void Invoke(MonoBehaviour owner, string name, float delay)
		{
			invocations.Add(new Invocation { owner = owner, name = name, time = Time.time + delay });
		}

		// Instantiate: clones the tree, fields copied, references into the tree pointing at the clone.

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original is GameObject og ? og : ((Component)original).go;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CloneTree(source, null, map);
			copy.name = source.name + "(Clone)";
			Transform t = copy.transform;
			t.lp = position ?? source.transform.position;
			t.lr = rotation ?? source.transform.rotation;
			t.ls = source.transform.lossyScale;
			foreach (Object o in map.Values) if (o is Component c && !(c is Transform)) Remap(c, map);
			foreach (Object o in map.Values) if (o is MonoBehaviour m) Added(m);
			foreach (Object o in map.Values) if (o is AudioSource a && a.playOnAwake && a.enabled && a.go.IsLive) a.Play();
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject g = new GameObject(source.name);
			g.layer = source.layer;
			g.tag = source.tag;
			g.active = source.active;
			map[source] = g;
			Transform t = g.transform, st = source.transform;
			map[st] = t;
			t.lp = st.lp; t.lr = st.lr; t.ls = st.ls;
			if (parent != null) { t.parentT = parent; parent.kids.Add(t); }
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				// ShallowCopy copies every field, private and unserialized ones too, unlike
				// Unity's Instantiate, which copies only serialized fields.
				Component n = (Component)c.ShallowCopy();
				n.go = g;
				n.isAsset = false;
				if (n is MonoBehaviour m) { m.awoken = false; m.started = false; }
				g.components.Add(n);
				map[c] = n;
			}
			foreach (Transform k in st.kids) CloneTree(k.go, t, map);
			return g;
		}

		static void Remap(Component c, Dictionary<Object, Object> map)
		{
			for (Type type = c.GetType(); type != typeof(Component) && type != null; type = type.BaseType)
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object v = f.GetValue(c);
					if (v is Object o && map.TryGetValue(o, out Object n)) f.SetValue(c, n);
					else if (v is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
					{
						Array copy = (Array)a.Clone();
						for (int i = 0; i < copy.Length; i++)
							if (copy.GetValue(i) is Object e && map.TryGetValue(e, out Object ne)) copy.SetValue(ne, i);
						// Only fields holding an Object or an Object array are redirected to the
						// clones, unlike Unity, which also remaps lists and serialized nested
						// classes.
						f.SetValue(c, copy);
					}
				}
		}
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object wait;
		internal int frame;
		internal float since;
		internal bool done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public static class Time
	{
		public static float time;
		public static float deltaTime;
		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1;
		public static float realtimeSinceStartup;
		public static int frameCount;
		internal static float levelLoadTime;
		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }

		internal static void Reset() { time = deltaTime = realtimeSinceStartup = levelLoadTime = 0; timeScale = 1; frameCount = 0; }
		internal static void Advance()
		{
			// Every frame lasts exactly fixedDeltaTime scaled by timeScale, unlike Unity, where
			// deltaTime follows the real frame time.
			deltaTime = fixedDeltaTime * timeScale;
			time += deltaTime;
			// Advances by the fixed step, not by wall-clock time as in Unity.
			realtimeSinceStartup += fixedDeltaTime;
			frameCount++;
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Engine.Print("log: " + message); }
		public static void LogWarning(object message) { Engine.Print("warning: " + message); }
		public static void LogError(object message) { Engine.Print("error: " + message); }
	}
}
