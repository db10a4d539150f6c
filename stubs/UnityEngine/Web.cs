// Stands in for the Unity engine: WWW and WWWForm doing real HTTP on a background thread; AssetBundle as a blank placeholder (a blank clip for audio).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
	public sealed class WWW
	{
		// calls not answered yet: a frame-driven run waits for them before each frame
		static int pending;
		volatile bool done;
		byte[] body = new byte[0];
		float downloaded;
		Texture2D tex;
		AssetBundle bundle;
		public string url { get; }
		public string error { get; private set; }

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			Interlocked.Increment(ref pending);
			ThreadPool.QueueUserWorkItem(_ => Fetch(postData, headers));
		}

		void Fetch(byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				// file:// reads a local copy, as Unity's WWW does
				if (url.StartsWith("file://")) { body = File.ReadAllBytes(new Uri(url).LocalPath); downloaded = 1f; done = true; Interlocked.Decrement(ref pending); return; }
				var req = (HttpWebRequest)WebRequest.Create(url);
				req.Method = postData != null ? "POST" : "GET";
				if (headers != null)
					foreach (var h in headers)
					{
						switch (h.Key.ToLowerInvariant())
						{
							case "content-type": req.ContentType = h.Value; break;
							case "user-agent": req.UserAgent = h.Value; break;
							case "accept": req.Accept = h.Value; break;
							case "content-length": case "host": case "connection": break;
							default: req.Headers[h.Key] = h.Value; break;
						}
					}
				if (postData != null)
				{
					if (req.ContentType == null) req.ContentType = "application/x-www-form-urlencoded";
					req.ContentLength = postData.Length;
					using (Stream s = req.GetRequestStream()) s.Write(postData, 0, postData.Length);
				}
				HttpWebResponse res;
				try { res = (HttpWebResponse)req.GetResponse(); }
				catch (WebException e) when (e.Response is HttpWebResponse r) { res = r; error = (int)r.StatusCode + " " + r.StatusDescription; }
				using (res)
				{
					long length = res.ContentLength;
					var ms = new MemoryStream();
					using (Stream s = res.GetResponseStream())
					{
						var buf = new byte[16384];
						for (int n; (n = s.Read(buf, 0, buf.Length)) > 0;)
						{
							ms.Write(buf, 0, n);
							if (length > 0) downloaded = (float)ms.Length / length;
						}
					}
					body = ms.ToArray();
				}
			}
			catch (Exception e) { error = e.Message; }
			downloaded = 1f;
			done = true;
			Interlocked.Decrement(ref pending);
		}

		internal static void Settle() { while (Volatile.Read(ref pending) > 0) Thread.Sleep(1); }

		public bool isDone => done;
		public float progress => done ? 1f : downloaded;
		public byte[] bytes => done ? body : new byte[0];
		public string text => Encoding.UTF8.GetString(bytes);
		// images and bundles are blank placeholders
		public Texture2D texture => tex ?? (tex = new Texture2D(2, 2));
		public AssetBundle assetBundle => bundle ?? (bundle = done && error == null ? new AssetBundle { name = url, holds = Encoding.ASCII.GetString(body) } : null);

		public static string EscapeURL(string s) => Uri.EscapeDataString(s).Replace("%20", "+");
		public static string UnEscapeURL(string s) => Uri.UnescapeDataString(s.Replace("+", " "));
	}

	public sealed class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		readonly List<Tuple<string, byte[], string, string>> files = new List<Tuple<string, byte[], string, string>>();
		const string Boundary = "----UnityWWWFormBoundary7e1f";

		public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null) =>
			files.Add(Tuple.Create(fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));

		public Dictionary<string, string> headers => new Dictionary<string, string>
			{ ["Content-Type"] = files.Count == 0 ? "application/x-www-form-urlencoded" : "multipart/form-data; boundary=" + Boundary };

		public byte[] data
		{
			get
			{
				if (files.Count == 0) return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value))));
				var ms = new MemoryStream();
				void W(string s) { byte[] b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
				foreach (var f in fields) W("--" + Boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"\r\n\r\n" + f.Value + "\r\n");
				foreach (var f in files)
				{
					W("--" + Boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Item1 + "\"; filename=\"" + f.Item3 + "\"\r\nContent-Type: " + f.Item4 + "\r\n\r\n");
					ms.Write(f.Item2, 0, f.Item2.Length);
					W("\r\n");
				}
				W("--" + Boundary + "--\r\n");
				return ms.ToArray();
			}
		}
	}

	// a downloaded bundle holds blank placeholders: its main asset a prefab (an empty GameObject), or a blank clip for an audio one
	// (its body says "AudioClip", as the server stand-in's audio bundles do); a named asset a blank one of the type asked
	public class AssetBundle : Object
	{
		internal string holds = string.Empty;
		Object main;
		public Object mainAsset => main ?? (main = Load(name.Substring(name.LastIndexOf('/') + 1), holds == "AudioClip" ? typeof(AudioClip) : typeof(GameObject)));
		public Object Load(string name, Type type)
		{
			// In this stub any name gives a fresh blank asset and never null, while Unity returns
			// null for an asset the bundle does not hold.
			Object asset = type == typeof(GameObject) ? GameObject.Asset() : type == typeof(Texture2D) ? new Texture2D(2, 2) : (Object)Activator.CreateInstance(type, true);
			asset.name = name;
			return asset;
		}
		/// <summary>
		/// In this stub the flag is ignored and objects already loaded from the bundle stay alive,
		/// while Unity destroys them as well when it is true.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects) => EngineLoop.DestroyNow(this);
	}
}
