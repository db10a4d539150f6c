// Stands in for the Unity engine's player loop: frames, lifecycle calls (OnGUI too), coroutines, Invoke timers, destroys, Time.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// A single-threaded frame loop: RunFrame advances Time by a fixed 1/30 second and drains
	/// posted actions. It then calls Start, FixedUpdate, Update, due Invoke timers, waiting
	/// coroutines, LateUpdate, OnGUI, end-of-frame coroutines and due destroys, in that order.
	/// RunUntil and RunRealtime repeat RunFrame until a condition holds.
	/// </summary>
	public static class Time
	{
		public static float time { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		/// <summary>
		/// Unlike Unity, which measures each frame's real duration, deltaTime here is always 1/30
		/// second times timeScale, so slow or fast frames never change game timing.
		/// </summary>
		public static float deltaTime => EngineLoop.FrameStep * timeScale;
		// the loop runs one fixed step a frame, so a step is as long as a frame
		public static float fixedDeltaTime { get; set; } = EngineLoop.FrameStep;
		public static float maximumDeltaTime { get; set; } = 0.333333343f;
		public static int frameCount { get; internal set; }
		// unscaled: a frame's step whatever timeScale is
		public static float realtimeSinceStartup { get; internal set; }
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool done;
		internal Coroutine waiter;
		internal object wait;
		internal int waitFrame;
		internal float waitUntil;
	}

	public static class EngineLoop
	{
		internal const float FrameStep = 1f / 30f;
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<InvokeTimer> invokes = new List<InvokeTimer>();
		static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		internal static bool quit;

		internal sealed class InvokeTimer { public MonoBehaviour owner; public string method; public float at, repeat; }

		// runs on the next frame (thread-safe: the Java side's UnitySendMessage callbacks)
		public static void Post(Action action) => posted.Enqueue(action);

		public static void RunFrame()
		{
			Time.frameCount++;
			Time.time += Time.deltaTime;
			// This advances by the fixed step, not by the wall clock as in Unity, so time slept in
			// RunRealtime or spent in a slow frame is never counted.
			Time.realtimeSinceStartup += FrameStep;
			while (posted.TryDequeue(out Action a)) Guard(a);
			MonoBehaviour[] live = behaviours.ToArray();
			foreach (MonoBehaviour mb in live)
				if (!mb.started && Runs(mb)) { mb.started = true; mb.Call("Start"); }
			// FixedUpdate runs exactly once per frame here, whereas Unity runs it zero or more
			// times per frame to keep pace with fixedDeltaTime (0.02 by default there).
			foreach (MonoBehaviour mb in live) if (mb.started && Runs(mb)) mb.Call("FixedUpdate");
			foreach (MonoBehaviour mb in live) if (mb.started && Runs(mb)) mb.Call("Update");
			foreach (InvokeTimer t in invokes.ToArray())
			{
				if (!t.owner) { invokes.Remove(t); continue; }
				if (Time.time < t.at) continue;
				if (t.repeat > 0f) t.at += t.repeat; else invokes.Remove(t);
				CallMethod(t.owner, t.method);
			}
			foreach (Coroutine c in coroutines.ToArray()) if (!c.done && Ready(c)) Step(c);
			foreach (MonoBehaviour mb in live) if (mb.started && Runs(mb)) mb.Call("LateUpdate");
			GUI.TakePress();
			foreach (MonoBehaviour mb in live) if (mb.started && Runs(mb)) mb.Call("OnGUI");
			GUI.pressing = null;
			foreach (Coroutine c in coroutines.ToArray()) if (!c.done && c.wait is WaitForEndOfFrame) Step(c);
			foreach (var d in destroys.ToArray()) if (d.Value <= Time.time) { destroys.Remove(d); if (d.Key) DestroyNow(d.Key); }
			behaviours.RemoveAll(b => b.destroyed);
		}

		public static bool RunUntil(Func<bool> done, int maxFrames)
		{
			// the server's answers come between frames (and before the first: a call sent at the end of a run is answered)
			WWW.Settle();
			for (int i = 0; i < maxFrames && !done(); i++) { RunFrame(); WWW.Settle(); }
			return done();
		}

		// frames at 30 per second of real time, until done() or Application.Quit() or the time is up
		public static bool RunRealtime(Func<bool> done, double seconds)
		{
			var sw = Stopwatch.StartNew();
			int frames = 0;
			quit = false;
			while (!done() && !quit && sw.Elapsed.TotalSeconds < seconds)
			{
				RunFrame();
				frames++;
				double ahead = frames * FrameStep - sw.Elapsed.TotalSeconds;
				if (ahead > 0) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(ahead));
			}
			return done();
		}

		static bool Runs(MonoBehaviour mb) => !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;

		static void Guard(Action a)
		{
			try { a(); } catch (Exception e) { Debug.LogException(e is TargetInvocationException t ? t.InnerException : e); }
		}

		internal static Type FindType(string name) =>
			AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);

		// a method by name with no parameter or one taking the value, public or not, on the type or its bases
		internal static MethodInfo FindMethod(Type type, string name, object arg, bool message = true)
		{
			string key = type.FullName + "." + name + "/" + (arg == null ? message.ToString() : arg.GetType().FullName);
			lock (methods)
			{
				if (methods.TryGetValue(key, out MethodInfo found)) return found;
				for (Type t = type; t != null && found == null; t = t.BaseType)
				{
					MethodInfo zero = null, one = null;
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (m.Name != name) continue;
						ParameterInfo[] ps = m.GetParameters();
						if (ps.Length == 0) zero = zero ?? m;
						else if (ps.Length == 1 && (arg == null ? message && !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) one = one ?? m;
					}
					found = arg == null ? zero ?? one : one ?? zero;
				}
				methods[key] = found;
				return found;
			}
		}

		internal static void CallMethod(object target, string name, object arg = null)
		{
			MethodInfo m = FindMethod(target.GetType(), name, arg, false);
			if (m == null) return;
			try
			{
				object r = m.Invoke(target, m.GetParameters().Length == 0 ? new object[0] : new[] { arg });
				if (r is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
			}
			catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			coroutines.Add(c);
			Step(c);
			return c;
		}

		static bool Ready(Coroutine c)
		{
			switch (c.wait)
			{
				case WaitForSeconds _: return Time.time >= c.waitUntil;
				case WaitForEndOfFrame _: return false;
				case Coroutine ch: return ch.done;
				case WWW w: return w.isDone;
				default: return Time.frameCount > c.waitFrame;
			}
		}

		static void Step(Coroutine c)
		{
			if (c.owner.destroyed) { Finish(c); return; }
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (c.done) return;
			if (!more) { Finish(c); return; }
			object y = c.routine.Current;
			if (y is IEnumerator nested) y = Start(c.owner, nested, null);
			c.wait = y;
			c.waitFrame = Time.frameCount;
			if (y is WaitForSeconds w) c.waitUntil = Time.time + w.seconds;
			if (y is Coroutine ch && !ch.done) ch.waiter = c;
		}

		static void Finish(Coroutine c)
		{
			c.done = true;
			coroutines.Remove(c);
			if (c.waiter != null && !c.waiter.done) Step(c.waiter);
		}

		internal static void StopCoroutines(Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in coroutines.Where(which).ToArray()) { c.done = true; coroutines.Remove(c); }
		}

		internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat) =>
			invokes.Add(new InvokeTimer { owner = mb, method = method, at = Time.time + time, repeat = repeat });

		internal static void QueueDestroy(Object obj, float at) => destroys.Add(new KeyValuePair<Object, float>(obj, at));

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				bool active = go.activeInHierarchy;
				foreach (Component c in go.comps.ToArray()) DestroyComponent(c, active);
				foreach (Transform ch in go.transform.children.ToArray()) DestroyNow(ch.gameObject);
				go.destroyed = true;
				go.transform._parent?.children.Remove(go.transform);
				go.transform._parent = null;
				GameObject.all.Remove(go);
			}
			else if (obj is Component comp)
			{
				if (comp is Transform) { DestroyNow(comp.gameObject); return; }
				DestroyComponent(comp, comp.gameObject.activeInHierarchy);
				comp.gameObject.comps.Remove(comp);
			}
			else
			{
				if (obj is ScriptableObject) { CallMethod(obj, "OnDisable"); CallMethod(obj, "OnDestroy"); }
				obj.destroyed = true;
			}
		}

		static void DestroyComponent(Component c, bool active)
		{
			if (c.destroyed) return;
			if (c is MonoBehaviour mb)
			{
				if (active && mb.enabled && mb.awoken) mb.Call("OnDisable");
				mb.StopAllCoroutines();
				mb.CancelInvoke();
				if (mb.awoken) mb.Call("OnDestroy");
			}
			c.destroyed = true;
		}

		// an engine scene is never written: loading one keeps only what is marked DontDestroyOnLoad
		internal static void LoadLevel(string name)
		{
			foreach (GameObject go in GameObject.all.Where(g => g.transform.parent == null && !g.dontDestroy).ToArray()) DestroyNow(go);
			Application.loadedLevelName = name;
			Application.isLoadingLevel = false;
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.destroyed && mb.gameObject.activeInHierarchy) CallMethod(mb, "OnLevelWasLoaded", Application.LevelIndex(name));
		}

		internal static void Quit()
		{
			if (quit) return;
			foreach (MonoBehaviour mb in behaviours.ToArray()) if (mb) CallMethod(mb, "OnApplicationQuit");
			quit = true;
			PlayerPrefs.Save();
		}
	}
}
