// Stands in for the Unity engine's rendering, GUI, animation, particles and audio: blank placeholders that keep their values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2 }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

	public class Camera : Behaviour
	{
		public float depth { get; set; }
		public float fieldOfView { get; set; } = 60f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		/// <summary>
		/// In this stub the aspect is taken once from the screen size when the camera is created,
		/// while Unity keeps following the screen's aspect until it is set.
		/// </summary>
		public float aspect { get; set; } = (float)Screen.width / Screen.height;
		public float nearClipPlane { get; set; } = 0.3f;
		public int cullingMask { get; set; } = -1;
		public Color backgroundColor { get; set; }
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public float pixelWidth => Screen.width * rect.width;
		public float pixelHeight => Screen.height * rect.height;
		// orthographic-style mapping of the screen onto the view, enough for positioning
		float HalfHeight(float z) => orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * Mathf.Max(z, nearClipPlane);
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = transform.InverseTransformPoint(p);
			float h = HalfHeight(v.z), w = h * aspect;
			return new Vector3((v.x / w * 0.5f + 0.5f) * pixelWidth, (v.y / h * 0.5f + 0.5f) * pixelHeight, v.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			float h = HalfHeight(s.z), w = h * aspect;
			return transform.TransformPoint(new Vector3((s.x / pixelWidth - 0.5f) * 2f * w, (s.y / pixelHeight - 0.5f) * 2f * h, s.z));
		}
		public Vector3 WorldToViewportPoint(Vector3 p) { Vector3 s = WorldToScreenPoint(p); return new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z); }
		public Vector3 ViewportToWorldPoint(Vector3 v) => ScreenToWorldPoint(new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z));
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public Material material { get; set; }
		public Material sharedMaterial { get => material; set => material = value; }
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		/// <summary>
		/// In this stub visibility is only whether the renderer is enabled and its object is
		/// active, while Unity reports whether any camera actually sees the renderer.
		/// </summary>
		public bool isVisible => enabled && gameObject.activeInHierarchy;
	}
	public class MeshRenderer : Renderer { }
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}
	public class ParticleSystemRenderer : Renderer
	{
		public Mesh mesh { get; set; }
	}
	public class MeshFilter : Component
	{
	}
	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
	}

	public class Shader : Object
	{
	}
	public class Material : Object
	{
		public Texture mainTexture { get; set; }
		/// <summary>
		/// Every shader property reads as 0 in this stub, while Unity returns the value the
		/// material holds.
		/// </summary>
		public float GetFloat(string n) => 0f;
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public TextureWrapMode wrapMode { get; set; }
	}
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; this.format = format; }
		public TextureFormat format { get; }
		/// <summary>
		/// Nothing is copied from the screen, and the PNG encoding below always gives an empty
		/// array, while Unity reads real pixels and returns encoded image bytes.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }
		public byte[] EncodeToPNG() => new byte[0];
	}
	public class Sprite : Object
	{
	}
	public class TextAsset : Object
	{
		public string text { get; set; } = "";
	}
	public class Font : Object
	{
	}
	public class AudioClip : Object
	{
	}
	// keeps what it plays; no sound is made
	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool isPlaying { get; private set; }
		public void Play() => isPlaying = clip != null;
		public void Stop() => isPlaying = false;
		public void PlayOneShot(AudioClip c, float volumeScale) { }
	}

	public class GUIStyle { }
	// immediate-mode GUI: nothing is drawn; a button pressed by its text (Press, as input would) is true in the next OnGUI calls while enabled
	public class GUI
	{
		static string pressed;
		internal static string pressing;
		public static void Press(string text) => pressed = text;
		internal static void TakePress() { pressing = pressed; pressed = null; }
		internal static bool Pressed(string text) => enabled && pressing != null && pressing == text;

		public delegate void WindowFunction(int id);
		public static bool enabled { get; set; } = true;
		public static void Label(Rect position, string text) { }
		public static bool Button(Rect position, string text) => Pressed(text);
		public static bool Button(Rect position, string text, GUIStyle style) => Pressed(text);
		public static string TextArea(Rect position, string text) => text;
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) => scrollPosition;
		public static void EndScrollView() { }
		public static void FocusWindow(int windowID) { }
	}
	public class GUILayoutOption { }
	public class GUIUtility
	{
		public static string systemCopyBuffer { get; set; } = "";
	}
	public class GUILayout
	{
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void FlexibleSpace() { }
		public static bool Button(string text, params GUILayoutOption[] options) => GUI.Pressed(text);
		public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options) { func(id); return screenRect; }
	}

	[Serializable]
	public struct Keyframe
	{
		public float time { get; set; }
		public float value { get; set; }
		public float inTangent { get; set; }
		public float outTangent { get; set; }
		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}
	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		public int length => keys.Length;
		// cubic Hermite between keys, clamped outside them
		public float Evaluate(float t)
		{
			if (keys.Length == 0) return 0f;
			if (t <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
			{
				Keyframe a = keys[i - 1], b = keys[i];
				if (t > b.time) continue;
				float dt = b.time - a.time, s = dt > 0f ? (t - a.time) / dt : 1f, s2 = s * s, s3 = s2 * s;
				return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * a.outTangent * dt + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * b.inTangent * dt;
			}
			return keys[keys.Length - 1].value;
		}
	}
	[Serializable]
	public class Gradient
	{
		/// <summary>
		/// Every time gives white in this stub, while Unity blends the gradient's colour keys.
		/// </summary>
		public Color Evaluate(float time) => Color.white;
	}

	public class AnimationClip : Object
	{
		public float length { get; set; }
	}
	// a clip's state plays on game time and stops after the clip's length
	public class AnimationState
	{
		float offset, started, _speed = 1f;
		bool _enabled;
		public string name { get; set; }
		public AnimationClip clip { get; set; }
		public float length => clip != null ? clip.length : 0f;
		public bool enabled { get => _enabled; set { offset = time; started = Time.time; _enabled = value; } }
		public float time { get => _enabled ? offset + (Time.time - started) * _speed : offset; set { offset = value; started = Time.time; } }
		public float normalizedTime { get => length > 0f ? time / length : 1f; set => time = value * length; }
		public float speed { get => _speed; set { time = time; _speed = value; } }
		internal bool playing => _enabled && time < length;
		internal void Play() { if (playing) return; float t = _enabled || time >= length ? 0f : time; _enabled = true; offset = t; started = Time.time; }
		internal void Stop() { _enabled = false; offset = 0f; }
	}
	// keeps its clips' states; nothing is drawn
	public class Animation : Behaviour, IEnumerable
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public AnimationState this[string name] => states.TryGetValue(name, out AnimationState s) ? s : null;
		public bool isPlaying { get { foreach (var s in states.Values) if (s.playing) return true; return false; } }
		public void AddClip(AnimationClip c, string name) => states[name] = new AnimationState { name = name, clip = c };
		public bool Play()
		{
			if (clip == null) return false;
			if (!states.ContainsKey(clip.name)) AddClip(clip, clip.name);
			return Play(clip.name);
		}
		public bool Play(string name)
		{
			if (!states.TryGetValue(name, out AnimationState s)) return false;
			foreach (var o in states.Values) if (o != s) o.Stop();
			s.Play();
			return true;
		}
		public void Stop() { foreach (var s in states.Values) s.Stop(); }
		public IEnumerator GetEnumerator() => new List<AnimationState>(states.Values).GetEnumerator();
	}

	public struct AnimatorStateInfo
	{
		public int nameHash { get; set; }
		public float normalizedTime { get; set; }
		public float length { get; set; }
	}
	// keeps the state it is told to play on each layer (the first when none is named) and its parameters; time advances the state's normalizedTime
	public class Animator : Behaviour
	{
		readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
		readonly Dictionary<int, int> state = new Dictionary<int, int>();
		readonly Dictionary<int, float> startTime = new Dictionary<int, float>();
		public float speed { get; set; } = 1f;
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in Encoding.UTF8.GetBytes(name))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			return (int)~crc;
		}
		/// <summary>
		/// No crossfade is ever reported in this stub, while Unity gives true during a transition
		/// between states.
		/// </summary>
		public bool IsInTransition(int layerIndex) => false;
		/// <summary>
		/// In this stub length is always 1 and normalizedTime keeps growing past 1 without regard
		/// to any clip, while Unity reports the playing state's real length.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { nameHash = state.TryGetValue(layerIndex, out int s) ? s : 0, normalizedTime = (Time.time - (startTime.TryGetValue(layerIndex, out float t) ? t : 0f)) * speed, length = 1f };
		public void Play(string stateName, int layer = -1, float normalizedTime = 0f) => Play(StringToHash(stateName.Contains(".") ? stateName : "Base Layer." + stateName), layer, normalizedTime);
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f) { state[Math.Max(layer, 0)] = stateNameHash; startTime[Math.Max(layer, 0)] = Time.time - normalizedTime; }
		T Get<T>(int id) => parameters.TryGetValue(id, out object v) ? (T)v : default(T);
		public void SetBool(string name, bool value) => parameters[StringToHash(name)] = value;
		public void SetInteger(string name, int value) => parameters[StringToHash(name)] = value;
		public float GetFloat(string name) => Get<float>(StringToHash(name));
	}

	// plays on game time: emits for its duration (round and round when it loops), its particles live startLifetime longer; nothing is drawn
	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
			public float lifetime { get; set; }
			public float startLifetime { get; set; }
			public float size { get; set; }
			public float rotation { get; set; }
			public Vector3 axisOfRotation { get; set; }
			public float angularVelocity { get; set; }
			public Color color { get; set; }
		}
		Particle[] particles = new Particle[0];
		bool playing, paused;
		float offset, started;
		float elapsed => playing ? offset + Time.time - started : offset;
		bool alive => (playing || paused) && (loop || elapsed < duration + startLifetime);
		public bool loop { get; set; }
		public float duration { get; set; } = 5f;
		public float startDelay { get; set; }
		public float startLifetime { get; set; } = 5f;
		public float startSize { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public bool enableEmission { get; set; } = true;
		public float emissionRate { get; set; } = 10f;
		public int particleCount => particles.Length;
		public float time { get => loop ? elapsed % duration : Mathf.Min(elapsed, duration); set { offset = value; started = Time.time; } }
		public bool isPlaying => playing && alive;
		public bool isPaused => paused;
		public bool isStopped => !isPlaying && !paused;
		public void Play() { if (isPlaying) return; if (!paused) offset = 0f; started = Time.time; playing = true; paused = false; }
		public void Stop() { playing = paused = false; offset = 0f; }
		/// <summary>
		/// The argument is ignored in this stub, so child systems are not stopped, while Unity
		/// stops them too when it is true.
		/// </summary>
		public void Stop(bool withChildren) => Stop();
		public void Pause() { if (!playing) return; offset = elapsed; playing = false; paused = true; }
		public void Clear() => particles = new Particle[0];
		public void Clear(bool withChildren) => Clear();
		public void Simulate(float t, bool withChildren, bool restart) { offset = (restart ? 0f : elapsed) + t; playing = false; paused = true; }
		/// <summary>
		/// In this stub emitted particles are only added to a list and never age or die, so
		/// particleCount only grows until Clear, while Unity removes each particle at the end of
		/// its lifetime.
		/// </summary>
		public void Emit(Particle particle) { Array.Resize(ref particles, particles.Length + 1); particles[particles.Length - 1] = particle; }
		public bool IsAlive() => alive;
		public bool IsAlive(bool withChildren) => alive;
	}
}
