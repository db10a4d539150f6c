// Stands in for the Unity engine: Application, Debug, PlayerPrefs, Resources, Screen, Input, Handheld, LayerMask.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Application
	{
		static readonly List<string> levels = new List<string> { "" };
		internal static int LevelIndex(string name) { if (!levels.Contains(name)) levels.Add(name); return levels.IndexOf(name); }

		/// <summary>
		/// Platform always reports Android in this stub, whatever the host; Unity reports the
		/// system it is actually running on.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static int targetFrameRate { get; set; } = -1;
		public static string loadedLevelName { get; internal set; } = "";
		public static bool isLoadingLevel { get; internal set; }
		// the device's app data folder: a folder under the temp path here
		public static string persistentDataPath => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "unityplayer")).FullName;
		/// <summary>
		/// Here the address is only written to the log and nothing is opened, whereas Unity opens
		/// it in the device's browser or handler.
		/// </summary>
		public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
		public static void Quit() => EngineLoop.Quit();

		// the load happens on the next frame, as in Unity
		public static void LoadLevel(string name)
		{
			isLoadingLevel = true;
			EngineLoop.Post(() => EngineLoop.LoadLevel(name));
		}
	}

	public static class Debug
	{
		static void Write(LogType type, object message)
		{
			string s = (type == LogType.Log ? "" : type + ": ") + (message ?? "Null");
			lock (Console.Out) Console.Out.WriteLine(s);
		}
		public static void Log(object message) => Write(LogType.Log, message);
		public static void LogWarning(object message) => Write(LogType.Warning, message);
		public static void LogError(object message) => Write(LogType.Error, message);
		public static void LogException(Exception exception) => Write(LogType.Exception, exception);
	}

	// kept in a file: env var UNITY_PLAYERPREFS, default ~/.unityplayerprefs (one "key\ttype\tvalue" a line)
	public static class PlayerPrefs
	{
		static Dictionary<string, object> prefs;
		static string loadedFrom;
		static string FilePath => Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS")
			?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".unityplayerprefs");
		static Dictionary<string, object> Prefs
		{
			get
			{
				if (prefs != null && loadedFrom == FilePath) return prefs;
				prefs = new Dictionary<string, object>();
				loadedFrom = FilePath;
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						string[] p = line.Split(new[] { '\t' }, 3);
						if (p.Length < 3) continue;
						string v = Regex.Unescape(p[2]);
						prefs[Regex.Unescape(p[0])] = p[1] == "i" ? int.Parse(v) : p[1] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
					}
				return prefs;
			}
		}
		static T Get<T>(string key, T def) { lock (typeof(PlayerPrefs)) return Prefs.TryGetValue(key, out object v) && v is T t ? t : def; }
		static void Set(string key, object value) { lock (typeof(PlayerPrefs)) Prefs[key] = value; }
		public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
		public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
		public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetFloat(string key, float value) => Set(key, value);
		public static void SetString(string key, string value) => Set(key, value);
		public static bool HasKey(string key) { lock (typeof(PlayerPrefs)) return Prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { lock (typeof(PlayerPrefs)) Prefs.Remove(key); }
		public static void Save()
		{
			lock (typeof(PlayerPrefs))
			{
				File.WriteAllLines(FilePath, Prefs.Select(kv => Escape(kv.Key) + "\t" + (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t"
					+ Escape(kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : kv.Value.ToString())));
			}
		}
		static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
	}

	// the project holds no assets
	public static class Resources
	{
		/// <summary>
		/// Every load gives null and LoadAll an empty array, where Unity returns the assets found
		/// under Resources folders.
		/// </summary>
		public static Object Load(string path) => null;
		public static Object Load(string path, Type systemTypeInstance) => null;
		public static T Load<T>(string path) where T : Object => null;
		public static Object[] LoadAll(string path) => new Object[0];
	}

	public static class Screen
	{
		/// <summary>
		/// Width and height are settable and fixed at 640 by 1136 in this stub; Unity's
		/// Screen.width and Screen.height are read-only and report the real display.
		/// </summary>
		public static int width { get; set; } = 640;
		public static int height { get; set; } = 1136;
	}

	public enum KeyCode { None = 0, Escape = 27 }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
	}

	// no device input: no keys, buttons or touches are down
	public static class Input
	{
		public static Vector3 mousePosition { get; set; }
		public static int touchCount => 0;
		public static bool anyKey => false;
		public static bool GetKey(KeyCode key) => false;
		public static bool GetKeyDown(KeyCode key) => false;
		public static bool GetButtonDown(string buttonName) => false;
		public static bool GetButtonUp(string buttonName) => false;
		public static Touch GetTouch(int index) => default(Touch);
	}

	public enum AndroidActivityIndicatorStyle { DontShow = -1, Large = 0, InversedLarge = 1, Small = 2, InversedSmall = 3 }
	public static class Handheld
	{
		static AndroidActivityIndicatorStyle style = AndroidActivityIndicatorStyle.DontShow;
		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle s) => style = s;
		/// <summary>
		/// Starting and stopping the indicator do nothing here, and the chosen style is only
		/// stored; Unity shows the spinner on the device.
		/// </summary>
		public static void StartActivityIndicator() { }
		public static void StopActivityIndicator() { }
	}

	public struct LayerMask
	{
		// the project's own layers that its Config numbers (2dPOPUP 9, Unit 16) stand at those numbers, up to its last (17)
		static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "", "2dPOPUP", "", "", "", "", "", "", "Unit", "" };
		public int value { get; set; }
		public static implicit operator int(LayerMask m) => m.value;
		public static implicit operator LayerMask(int v) => new LayerMask { value = v };
		// another name the project uses is not held here: a new name takes the next user layer
		public static int NameToLayer(string layerName)
		{
			// Unity returns -1 for a layer name the project does not define.
			int i = names.IndexOf(layerName);
			if (i >= 0) return i;
			if (names.Count >= 32) return -1;
			names.Add(layerName);
			return names.Count - 1;
		}
	}
}
