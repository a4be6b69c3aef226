// Stand-in for Unity's rendering, GUI-element and audio components (UnityEngine): plain data holders; audio prints what plays.
using System.Globalization;

namespace UnityEngine
{
	/// <summary>
	/// Components hold fields only and draw nothing; Camera.main scans live objects on each call.
	/// </summary>
	public class Texture : Object
	{
		public Texture() { }
		public Texture(string name) { this.name = name; }
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		public Material() { }
		public Material(Material source) { name = source.name; color = source.color; mainTexture = source.mainTexture; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public bool castShadows = true;
		public bool receiveShadows = true;
		public Material sharedMaterial;
		/// <summary>
		/// Returns the shared material itself, unlike Unity, which hands each renderer its own copy
		/// on first read.
		/// </summary>
		public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
	}

	public class Camera : Behaviour
	{
		public static Camera main
		{
			get
			{
				foreach (Camera c in Engine.Live<Camera>()) if (c.enabled && c.go.tag == "MainCamera") return c;
				return null;
			}
		}
	}

	public class Light : Behaviour { }

	public class ParticleEmitter : Component
	{
		public float minEmission, maxEmission, minEnergy, maxEnergy;
	}

	public class GUIElement : Behaviour { }

	public class GUIText : GUIElement
	{
		public string text = string.Empty;
		public Material material;
	}

	public class GUITexture : GUIElement
	{
		public Texture texture;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	}

	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1;
		public static bool pause;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public float pitch = 1;
		public bool loop;
		public bool playOnAwake;
		internal string kind = "sound";
		float startTime = -1;

		// isPlaying stays true for the clip's length in game time (a looping clip until Stop).
		public bool isPlaying { get { return clip != null && startTime >= 0 && (loop || Time.time - startTime < clip.length); } }

		public void Play()
		{
			if (clip == null) return;
			startTime = Time.time;
			Engine.Print(kind + ": " + clip.name);
		}
		public void Stop() { startTime = -1; }
	}
}
