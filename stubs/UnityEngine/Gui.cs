// Stand-in for Unity's immediate-mode GUI (UnityEngine): each OnGUI pass is recorded; queued clicks and slides act on it.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	/// <summary>
	/// Each OnGUI call adds its controls to the current pass, kept as lastPass after the frame; a
	/// queued click hits the Nth button whose text or tooltip matches, and a queued slide sets the
	/// Nth slider.
	/// </summary>
	public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
	public enum ScaleMode { StretchToFill = 0, ScaleAndCrop = 1, ScaleToFit = 2 }

	public class GUIContent
	{
		public string text = string.Empty;
		public string tooltip = string.Empty;
		public GUIContent() { }
		public GUIContent(string text) { this.text = text; }
		public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
	}

	public class GUIStyle
	{
		public string name = string.Empty;
		public TextAnchor alignment;
		public int fontSize;
		public bool wordWrap;
		public GUIStyle() { }
		public GUIStyle(GUIStyle other) { name = other.name; alignment = other.alignment; fontSize = other.fontSize; wordWrap = other.wordWrap; }
	}

	public class GUISkin : Object
	{
		public GUIStyle label = new GUIStyle { name = "label" };
		public GUIStyle button = new GUIStyle { name = "button", alignment = TextAnchor.MiddleCenter };
		public GUIStyle box = new GUIStyle { name = "box", alignment = TextAnchor.UpperCenter };
		public GUIStyle GetStyle(string styleName)
		{
			switch (styleName.ToLowerInvariant())
			{
				case "button": return button;
				case "box": return box;
				default: return label;
			}
		}
	}

	public static class GUI
	{
		internal class Control { public string kind, text; public Rect rect; public float alpha; }

		internal static List<Control> pass = new List<Control>(), lastPass = new List<Control>();
		internal static Vector2 mouse = new Vector2(-1, -1);
		static List<Vector2> groups = new List<Vector2>();
		static string clickText;
		static int clickIndex, clickSeen, slideIndex, slideSeen;
		static float slideValue;
		static bool clickDone, slideDone;
		static GUISkin defaultSkin = new GUISkin();

		public static GUISkin skin;
		public static Color color = Color.white;
		public static bool enabled = true;
		public static string tooltip = string.Empty;

		internal static void Reset() { pass.Clear(); lastPass.Clear(); mouse = new Vector2(-1, -1); clickText = null; slideIndex = 0; }

		internal static void QueueClick(string text, int index) { clickText = text; clickIndex = index; clickSeen = 0; clickDone = false; }
		internal static void QueueSlide(int index, float value) { slideIndex = index; slideValue = value; slideSeen = 0; slideDone = false; }
		internal static bool TakeClickResult() { bool r = clickDone; clickText = null; return r; }
		internal static bool TakeSlideResult() { bool r = slideDone; slideIndex = 0; return r; }

		internal static void BeginPass() { pass = new List<Control>(); tooltip = string.Empty; }
		internal static void BeginCall() { groups.Clear(); skin = defaultSkin; color = Color.white; enabled = true; }
		internal static void EndPass() { lastPass = pass; }

		static Rect Absolute(Rect r)
		{
			foreach (Vector2 g in groups) { r.x += g.x; r.y += g.y; }
			return r;
		}

		static Rect Record(string kind, string text, Rect position, string tip)
		{
			Rect r = Absolute(position);
			pass.Add(new Control { kind = kind, text = text, rect = r, alpha = color.a });
			if (!string.IsNullOrEmpty(tip) && r.Contains(mouse)) tooltip = tip;
			return r;
		}

		public static void BeginGroup(Rect position) { groups.Add(new Vector2(position.x, position.y)); }
		public static void EndGroup() { if (groups.Count > 0) groups.RemoveAt(groups.Count - 1); }

		public static void Label(Rect position, string text) { Record("label", text, position, null); }
		/// <summary>
		/// The style is ignored, unlike Unity, which draws with it.
		/// </summary>
		public static void Label(Rect position, string text, GUIStyle style) { Record("label", text, position, null); }
		public static void Box(Rect position, string text) { Record("box", text, position, null); }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { Record("texture", image == null ? "(none)" : image.name, position, null); }

		public static bool Button(Rect position, string text) { return Button(position, new GUIContent(text), null); }
		public static bool Button(Rect position, string text, GUIStyle style) { return Button(position, new GUIContent(text), style); }
		public static bool Button(Rect position, GUIContent content) { return Button(position, content, null); }
		public static bool Button(Rect position, GUIContent content, GUIStyle style)
		{
			// A queued click lands even while GUI.enabled is false, unlike Unity, where a disabled
			// button returns false.
			bool hit = clickText != null && !clickDone && (content.text == clickText || content.tooltip == clickText) && ++clickSeen == clickIndex;
			if (hit)
			{
				clickDone = true;
				Rect a = Absolute(position);
				mouse = new Vector2(a.x + a.width / 2, a.y + a.height / 2);
			}
			Record("button", content.text, position, content.tooltip);
			return hit;
		}

		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			if (slideIndex > 0 && !slideDone && ++slideSeen == slideIndex)
			{
				slideDone = true;
				value = Mathf.Clamp(slideValue, Mathf.Min(leftValue, rightValue), Mathf.Max(leftValue, rightValue));
			}
			Record("slider", value.ToString("0.##", CultureInfo.InvariantCulture), position, null);
			return value;
		}
	}
}
