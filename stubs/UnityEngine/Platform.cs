// Stand-in for Unity's platform services (UnityEngine): input, application, player prefs, quality, system info, screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5, WindowsEditor = 7, IPhonePlayer = 8 }
	public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }
	public enum QualityLevel { Fastest = 0, Fast = 1, Simple = 2, Good = 3, Beautiful = 4, Fantastic = 5 }

	public static class Input
	{
		static HashSet<string> held = new HashSet<string>(), down = new HashSet<string>(), up = new HashSet<string>();
		static List<string> pressed = new List<string>(), releaseNext = new List<string>();
		static Dictionary<string, float> axes = new Dictionary<string, float>();
		static List<KeyValuePair<string, bool>> queued = new List<KeyValuePair<string, bool>>();

		internal static void Reset() { held.Clear(); down.Clear(); up.Clear(); pressed.Clear(); releaseNext.Clear(); axes.Clear(); queued.Clear(); }

		// Button NAME down for one frame.
		internal static void Press(string name) { queued.Add(new KeyValuePair<string, bool>(name, true)); pressed.Add(name); }
		internal static void Hold(string name, float value)
		{
			if (name == "Horizontal" || name == "Vertical") axes[name] = Mathf.Clamp(value, -1, 1);
			else queued.Add(new KeyValuePair<string, bool>(name, true));
		}
		internal static void Release(string name)
		{
			if (axes.Remove(name)) return;
			queued.Add(new KeyValuePair<string, bool>(name, false));
		}

		internal static void BeginFrame()
		{
			down.Clear();
			up.Clear();
			foreach (string n in releaseNext) if (held.Remove(n)) up.Add(n);
			releaseNext.Clear();
			foreach (KeyValuePair<string, bool> q in queued)
			{
				if (q.Value && held.Add(q.Key)) down.Add(q.Key);
				else if (!q.Value && held.Remove(q.Key)) up.Add(q.Key);
			}
			queued.Clear();
			releaseNext.AddRange(pressed);
			pressed.Clear();
		}

		public static bool GetButton(string name) { return held.Contains(name); }
		public static bool GetButtonDown(string name) { return down.Contains(name); }
		public static bool GetButtonUp(string name) { return up.Contains(name); }
		/// <summary>
		/// GetAxis returns the held value at once, with no smoothing; Unity eases keyboard axes
		/// toward their input over several frames.
		/// </summary>
		public static float GetAxis(string name) { return axes.TryGetValue(name, out float v) ? v : 0; }
	}

	public static class Application
	{
		internal static RuntimePlatform platformValue = RuntimePlatform.OSXEditor;
		internal static string url = string.Empty;
		internal static string dataFolder = "Assets";
		public static RuntimePlatform platform { get { return platformValue; } }
		public static bool isEditor { get { return platformValue == RuntimePlatform.OSXEditor || platformValue == RuntimePlatform.WindowsEditor; } }
		public static string absoluteURL { get { return url; } }
		public static string dataPath { get { return dataFolder; } }
		public static ThreadPriority backgroundLoadingPriority = ThreadPriority.Normal;

		// Writes the screen as the `screen` command prints it.
		public static void CaptureScreenshot(string filename) { File.WriteAllText(filename, Headless.Describe()); }
	}

	public static class Screen
	{
		/// <summary>
		/// The screen is a fixed 700 by 450 here, whatever the display; Unity reports the real
		/// window size.
		/// </summary>
		public static int width { get { return 700; } }
		public static int height { get { return 450; } }
	}

	public static class QualitySettings
	{
		public static QualityLevel currentLevel = QualityLevel.Good;
	}

	public static class SystemInfo
	{
		/// <summary>
		/// Fixed device values, where Unity reports the actual graphics hardware.
		/// </summary>
		public static int graphicsShaderLevel { get { return 20; } }
		public static string graphicsDeviceName { get { return "Headless Stand-in Device"; } }
		public static string graphicsDeviceVendor { get { return "Stand-in"; } }
	}

	// Values persist in a JSON file under the user's config folder; GAME_PREFS_DIR moves it.
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;

		internal static string FilePath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_PREFS_DIR");
				if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "headless-racer");
				return Path.Combine(dir, "playerprefs.json");
			}
		}

		internal static void Reload() { values = null; }

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
				{
					values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
				}
				return values;
			}
		}

		/// <summary>
		/// Every Set writes the whole file at once, while Unity keeps changes in memory until
		/// PlayerPrefs.Save or quitting.
		/// </summary>
		static void Set(string key, string value) { Values[key] = value; Write(); }
		static void Write()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
		}

		public static void SetInt(string key, int value) { Set(key, "i" + value); }
		public static void SetString(string key, string value) { Set(key, "s" + value); }
		public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out string v) && v[0] == 'i' ? int.Parse(v.Substring(1)) : defaultValue; }
		public static string GetString(string key) { return GetString(key, string.Empty); }
		public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out string v) && v[0] == 's' ? v.Substring(1) : defaultValue; }
		public static void DeleteKey(string key) { if (Values.Remove(key)) Write(); }
	}
}
