// Stands in for the Unity engine: Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject and the object tree.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Object identity, the GameObject tree and its components. Every GameObject registers in one
	/// shared list and components hang off it. MonoBehaviours enrol with EngineLoop on
	/// AddComponent, get Awake and OnEnable when active and OnDisable when deactivated. A destroyed
	/// flag makes == and the bool conversion treat an object as null.
	/// </summary>
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object
	{
		static int nextId;
		internal bool destroyed;
		int id = ++nextId;
		internal void NewId() => id = ++nextId;
		string _name = "";
		[System.Runtime.Serialization.IgnoreDataMember] public virtual string name { get => _name; set => _name = value; }
		public int GetInstanceID() => id;

		static bool IsNull(Object o) => (object)o == null || o.destroyed;
		public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);
		public override bool Equals(object o) => o is Object u ? this == u : o == null && destroyed;
		public override int GetHashCode() => id;
		public override string ToString() => name + " (" + GetType().FullName + ")";

		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t) { if (obj) EngineLoop.QueueDestroy(obj, Time.time + t); }
		public static void DestroyImmediate(Object obj) { if (obj) EngineLoop.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go) go.transform.root.gameObject.dontDestroy = true;
		}

		public static Object Instantiate(Object original) => Cloner.Clone(original, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, position, rotation);

		public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		// As the engine's, the array is of the type asked for, so callers may cast it to that.
		public static Object[] FindObjectsOfType(Type type)
		{
			Object[] found = typeof(GameObject).IsAssignableFrom(type) ? GameObject.all.Where(g => g.activeInHierarchy).ToArray()
				: GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.comps).Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
			Object[] typed = (Object[])Array.CreateInstance(type, found.Length);
			Array.Copy(found, typed, found.Length);
			return typed;
		}
		public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
	}

	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> all = new List<GameObject>();
		internal readonly List<Component> comps = new List<Component>();
		internal bool dontDestroy;
		bool _active = true;
		/// <summary>
		/// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag is
		/// not defined in the project's tag list.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public Transform transform { get; private set; }
		public GameObject gameObject => this;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			all.Add(this);
			transform = (Transform)AddComponent(typeof(Transform));
			foreach (Type t in components) AddComponent(t);
		}

		public int layer { get; set; }
		public bool activeSelf => _active;
		public bool activeInHierarchy => _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		[Obsolete] public bool active { get => activeInHierarchy; set => SetActive(value); }
		public void SetActive(bool value)
		{
			if (_active == value || destroyed) return;
			bool before = activeInHierarchy;
			_active = value;
			if (before != activeInHierarchy) ActivationChanged(!before);
		}
		internal void ActivationChanged(bool nowActive)
		{
			foreach (Component c in comps.ToArray()) if (c is MonoBehaviour mb) { if (nowActive) mb.Activated(); else mb.Deactivated(); }
			foreach (Transform ch in transform.children.ToArray()) if (ch.gameObject._active) ch.gameObject.ActivationChanged(nowActive);
		}

		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform) && transform != null) return transform;
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			comps.Add(c);
			if (c is MonoBehaviour mb) mb.Added();
			return c;
		}
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component GetComponent(Type type) => comps.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component[] GetComponents(Type type) => comps.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
		public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();
		internal IEnumerable<GameObject> Subtree(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) yield break;
			yield return this;
			foreach (Transform ch in transform.children.ToArray()) foreach (GameObject g in ch.gameObject.Subtree(includeInactive)) yield return g;
		}
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => Subtree(includeInactive).SelectMany(g => g.GetComponents(type)).ToArray();
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		public Component GetComponentInChildren(Type type) => GetComponentsInChildren(type).FirstOrDefault();
		public T GetComponentInChildren<T>() => (T)(object)GetComponentInChildren(typeof(T));

		public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
		{
			bool any = false;
			foreach (GameObject g in Subtree(false).ToArray()) any |= g.Deliver(methodName, value);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		// messages reach every script of an active object, enabled or not
		bool Deliver(string methodName, object value)
		{
			if (destroyed || !activeInHierarchy) return false;
			bool any = false;
			foreach (MonoBehaviour mb in comps.OfType<MonoBehaviour>().ToArray())
			{
				MethodInfo m = EngineLoop.FindMethod(mb.GetType(), methodName, value);
				if (m == null) continue;
				any = true;
				object[] args = m.GetParameters().Length == 0 ? new object[0] : new[] { value };
				try { if (m.Invoke(mb, args) is IEnumerator e) mb.StartCoroutine(e); }
				catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
			}
			return any;
		}

		// an asset's object (a bundle's prefab) stays out of the scene: nothing finds or unloads it, Instantiate puts a copy in
		internal static GameObject Asset() { var go = new GameObject(); all.Remove(go); return go; }

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				// "/a/b" starts at a root named a; "a/b" at any object named a.
				string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (GameObject r in all.Where(g => (g.transform.parent == null || name[0] != '/') && g.name == parts[0] && g.activeInHierarchy))
				{
					Transform t = parts.Length > 1 ? r.transform.Find(parts[1]) : r.transform;
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			return all.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}
		/// <summary>
		/// A tag that is not defined gives null here (and an empty array from the next method) in
		/// this stub, unlike Unity, which throws for an undefined tag.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) => all.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
		public static GameObject[] FindGameObjectsWithTag(string tag) => all.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();

		// Unity 4 shortcuts
		public Camera camera => GetComponent<Camera>();
		public Renderer renderer => GetComponent<Renderer>();
		public Collider collider => GetComponent<Collider>();
		public Collider2D collider2D => GetComponent<Collider2D>();
		public Rigidbody2D rigidbody2D => GetComponent<Rigidbody2D>();
		public Rigidbody rigidbody => GetComponent<Rigidbody>();
		public Animation animation => GetComponent<Animation>();
		public ParticleSystem particleSystem => GetComponent<ParticleSystem>();
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }

		public Component GetComponent(Type type) => gameObject.GetComponent(type);
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T[] GetComponents<T>() => gameObject.GetComponents<T>();
		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);

		public void SendMessage(string methodName) => gameObject.SendMessage(methodName);
		public void SendMessage(string methodName, object value) => gameObject.SendMessage(methodName, value);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => gameObject.SendMessage(methodName, value, options);
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) => gameObject.BroadcastMessage(methodName, value, options);

		// Unity 4 shortcuts
		public Camera camera => GetComponent<Camera>();
		public Renderer renderer => GetComponent<Renderer>();
		public Collider collider => GetComponent<Collider>();
		public Collider2D collider2D => GetComponent<Collider2D>();
		public Rigidbody2D rigidbody2D => GetComponent<Rigidbody2D>();
		public Rigidbody rigidbody => GetComponent<Rigidbody>();
		public Animation animation => GetComponent<Animation>();
		public ParticleSystem particleSystem => GetComponent<ParticleSystem>();
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		public bool enabled
		{
			get => _enabled;
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (this is MonoBehaviour mb && gameObject.activeInHierarchy && mb.awoken && !destroyed) { if (value) mb.Call("OnEnable"); else mb.Call("OnDisable"); }
			}
		}
		internal void SetEnabledSilently(bool value) => _enabled = value;
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			EngineLoop.CallMethod(so, "Awake"); EngineLoop.CallMethod(so, "OnEnable");
			return so;
		}
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
		/// <summary>
		/// An unknown class name makes FindType return null, and Activator.CreateInstance then
		/// throws ArgumentNullException, whereas Unity logs an error and returns null.
		/// </summary>
		public static ScriptableObject CreateInstance(string className) => CreateInstance(EngineLoop.FindType(className));
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		internal void Call(string method) => EngineLoop.CallMethod(this, method);
		internal void Added() { EngineLoop.behaviours.Add(this); if (gameObject.activeInHierarchy) Activated(); }
		internal void Activated()
		{
			if (!awoken) { awoken = true; Call("Awake"); }
			if (enabled && !destroyed && gameObject.activeInHierarchy) Call("OnEnable");
		}
		internal void Deactivated()
		{
			if (enabled && awoken) Call("OnDisable");
			StopAllCoroutines();
		}

		public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.Start(this, routine, null);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = EngineLoop.FindMethod(GetType(), methodName, value);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			return EngineLoop.Start(this, (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? new object[0] : new[] { value }), methodName);
		}
		public void StopCoroutine(string methodName) => EngineLoop.StopCoroutines(c => c.owner == this && c.methodName == methodName);
		public void StopAllCoroutines() => EngineLoop.StopCoroutines(c => c.owner == this);

		public void Invoke(string methodName, float time) => EngineLoop.AddInvoke(this, methodName, time, -1f);
		public void InvokeRepeating(string methodName, float time, float repeatRate) => EngineLoop.AddInvoke(this, methodName, time, repeatRate);
		public void CancelInvoke() => EngineLoop.invokes.RemoveAll(i => i.owner == this);
		public void CancelInvoke(string methodName) => EngineLoop.invokes.RemoveAll(i => i.owner == this && i.method == methodName);

		public static void print(object message) => Debug.Log(message);
	}
}
