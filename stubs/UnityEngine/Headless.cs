// Stand-in for Unity's screen, mouse and keyboard: a text console that runs typed commands against the simulated frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Each command line drives whole simulated frames: wait runs the seconds divided by
	/// fixedDeltaTime as frames, while click and slide queue a GUI action, step one frame and
	/// report when nothing took it.
	/// </summary>
	internal static class Headless
	{
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

		internal static void RunSeconds(float seconds)
		{
			int frames = (int)Math.Round(seconds / Time.fixedDeltaTime);
			for (int i = 0; i < frames; i++) Engine.Step();
		}

		internal static void Run(TextReader input)
		{
			string line;
			while ((line = input.ReadLine()) != null)
			{
				List<string> a = Split(line);
				if (a.Count == 0) continue;
				if (a[0] == "quit") break;
				Execute(a);
			}
			Engine.Quit();
		}

		internal static void Execute(List<string> a)
		{
			string cmd = a[0];
			string arg = a.Count > 1 ? a[1] : string.Empty;
			switch (cmd)
			{
				case "wait": RunSeconds(float.Parse(arg, Inv)); break;
				case "click":
					GUI.QueueClick(arg, a.Count > 2 ? int.Parse(a[2], Inv) : 1);
					Input.Press("Fire1");
					Engine.Step();
					if (!GUI.TakeClickResult()) Engine.Print("no button " + arg);
					break;
				case "press": Input.Press(arg); Engine.Step(); break;
				case "hold": Input.Hold(arg, a.Count > 2 ? float.Parse(a[2], Inv) : 1); break;
				case "release": Input.Release(arg); break;
				case "slide":
					GUI.QueueSlide(int.Parse(arg, Inv), float.Parse(a[2], Inv));
					Engine.Step();
					if (!GUI.TakeSlideResult()) Engine.Print("no slider " + arg);
					break;
				case "screen": Engine.Output.Write(Describe()); Engine.Output.Flush(); break;
				case "where":
					GameObject g = GameObject.Find(arg);
					Engine.Print(g == null ? "no object " + arg : arg + " at " + V(g.transform.position) + " forward " + V(g.transform.forward));
					break;
				default: Engine.Print("unknown command " + cmd); break;
			}
		}

		static string V(Vector3 v) { return string.Format(Inv, "({0:0.00}, {1:0.00}, {2:0.00})", v.x, v.y, v.z); }

		// The last GUI pass, then the visible HUD, then the ad banner.
		internal static string Describe()
		{
			StringBuilder s = new StringBuilder();
			foreach (GUI.Control c in GUI.lastPass)
				s.AppendLine(string.Format(Inv, "{0} \"{1}\" ({2}, {3}, {4}, {5}) alpha {6:0.00}", c.kind, c.text.Replace("\n", "\\n"), c.rect.x, c.rect.y, c.rect.width, c.rect.height, c.alpha));
			foreach (GUIText t in Engine.Live<GUIText>())
				if (t.enabled && t.text.Length > 0 && (t.material == null || t.material.color.a > 0))
					s.AppendLine(string.Format(Inv, "hud text \"{0}\" alpha {1:0.00}", t.text.Replace("\n", "\\n"), t.material == null ? 1 : t.material.color.a));
			foreach (GUITexture t in Engine.Live<GUITexture>())
				if (t.enabled && t.color.a > 0) s.AppendLine(string.Format(Inv, "hud texture {0} alpha {1:0.00}", t.texture == null ? "(none)" : t.texture.name, t.color.a));
			string banner = iAd4Unity.Describe();
			if (banner != null) s.AppendLine(banner);
			return s.ToString();
		}

		internal static List<string> Split(string line)
		{
			List<string> parts = new List<string>();
			StringBuilder cur = new StringBuilder();
			bool quoted = false, any = false;
			foreach (char ch in line.Trim())
			{
				if (ch == '"') { quoted = !quoted; any = true; }
				else if (ch == ' ' && !quoted) { if (any) parts.Add(cur.ToString()); cur.Clear(); any = false; }
				else { cur.Append(ch); any = true; }
			}
			if (any) parts.Add(cur.ToString());
			return parts;
		}
	}
}
