// Stand-in for Unity's WWW and AssetBundle (UnityEngine): reads file:// URLs; a bundle is a plain JSON list of assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public class WWW
	{
		public string url;
		public string error;
		public byte[] bytes;
		AssetBundle bundle;
		float readyAt;

		public WWW(string url)
		{
			this.url = url;
			if (!url.StartsWith("file://")) { error = "No network here: cannot fetch " + url; return; }
			string path = url.Substring(7);
			if (!File.Exists(path)) { error = "Couldn't open file " + path; return; }
			bytes = File.ReadAllBytes(path);
			readyAt = Time.realtimeSinceStartup + DownloadSeconds;
		}

		// A file that is found takes this long to arrive, so the game's loading screens can be seen.
		internal const float DownloadSeconds = 5;
		public bool isDone { get { return error != null || Time.realtimeSinceStartup >= readyAt; } }
		public string text { get { return bytes == null ? string.Empty : System.Text.Encoding.UTF8.GetString(bytes); } }
		public AssetBundle assetBundle
		{
			get
			{
				if (bundle == null && error == null) bundle = AssetBundle.Parse(text);
				return bundle;
			}
		}
	}

	public class AssetBundleRequest
	{
		public Object asset;
		/// <summary>
		/// Always done, and LoadAsync fills asset at once; Unity's request can still be loading for
		/// some frames.
		/// </summary>
		public bool isDone { get { return true; } }
	}

	public class AssetBundle : Object
	{
		List<Object> assets = new List<Object>();

		public Object mainAsset { get { return assets.Count > 0 ? assets[0] : null; } }

		public Object Load(string name, Type type)
		{
			foreach (Object o in assets) if (o.name == name && type.IsInstanceOfType(o)) return o;
			return null;
		}
		public AssetBundleRequest LoadAsync(string name, Type type) { return new AssetBundleRequest { asset = Load(name, type) }; }
		public Object[] LoadAll(Type type) { return assets.FindAll(o => type.IsInstanceOfType(o)).ToArray(); }

		internal static AssetBundle Parse(string json)
		{
			AssetBundle b = new AssetBundle();
			using (JsonDocument doc = JsonDocument.Parse(json))
				foreach (JsonElement e in doc.RootElement.GetProperty("assets").EnumerateArray())
				{
					string type = e.GetProperty("type").GetString(), name = e.GetProperty("name").GetString();
					if (type == "Texture") b.assets.Add(new Texture(name));
					else if (type == "AudioClip") b.assets.Add(new AudioClip { name = name, length = e.GetProperty("length").GetSingle() });
					else
					{
						GameObject g = Build(e, null);
						Engine.MarkAsset(g);
						b.assets.Add(g);
					}
				}
			return b;
		}

		static GameObject Build(JsonElement e, Transform parent)
		{
			GameObject g = new GameObject(e.GetProperty("name").GetString());
			if (parent != null) g.transform.parent = parent;
			if (e.TryGetProperty("layer", out JsonElement layer)) g.layer = layer.GetInt32();
			if (e.TryGetProperty("position", out JsonElement pos)) g.transform.localPosition = Vec(pos);
			if (e.TryGetProperty("box", out JsonElement box))
			{
				BoxCollider c = (BoxCollider)g.AddComponent(typeof(BoxCollider));
				c.center = Vec(box.GetProperty("center"));
				c.size = Vec(box.GetProperty("size"));
			}
			if (e.TryGetProperty("material", out JsonElement mat))
				((Renderer)g.AddComponent(typeof(Renderer))).material = new Material { name = mat.GetString() };
			if (e.TryGetProperty("children", out JsonElement kids))
				foreach (JsonElement k in kids.EnumerateArray()) Build(k, g.transform);
			return g;
		}

		static Vector3 Vec(JsonElement a) { return new Vector3(a[0].GetSingle(), a[1].GetSingle(), a[2].GetSingle()); }
	}
}
