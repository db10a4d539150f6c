// Stands in for the Unity engine's Android bridge: calls go by name to the C# class marked [JavaStandIn("java.class.Name")].
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public delegate void AndroidJavaRunnable();

	public static class AndroidJNI
	{
		/// <summary>
		/// PushLocalFrame always reports success here, and PopLocalFrame hands back its argument;
		/// Unity's versions reserve and free a JNI local reference frame.
		/// </summary>
		public static int PushLocalFrame(int capacity) => 0;
		public static IntPtr PopLocalFrame(IntPtr result) => result;
	}

	public class AndroidJavaObject : IDisposable
	{
		const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance | BindingFlags.FlattenHierarchy;
		internal readonly object handler;
		internal readonly Type type;
		readonly string javaName;

		internal AndroidJavaObject(object handler) { this.handler = handler; type = handler.GetType(); javaName = type.FullName; }
		protected AndroidJavaObject(string className, bool isClass) { javaName = className; type = Find(className); }

		static readonly Dictionary<string, Type> found = new Dictionary<string, Type>();
		static Type Find(string className)
		{
			lock (found)
			{
				if (found.TryGetValue(className, out Type hit)) return hit;
				foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
				{
					if (!asm.GetReferencedAssemblies().Any(n => n.Name == "UnityEngine")) continue;
					Type[] types;
					try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
					hit = types.FirstOrDefault(t => t.GetCustomAttributes(typeof(JavaStandIn), false).Cast<JavaStandIn>().Any(j => j.className == className));
					if (hit != null) break;
				}
				// An unknown class only logs this warning, and later calls on it give defaults;
				// Unity throws an AndroidJavaException.
				if (hit == null) Debug.LogWarning("AndroidJavaClass: no stand-in for Java class " + className);
				return found[className] = hit;
			}
		}

		static object[] Unwrap(object[] args) => (args ?? new object[0]).Select(a => a is AndroidJavaObject j ? j.handler : a).ToArray();
		static bool Fits(ParameterInfo[] ps, object[] a) =>
			ps.Length == a.Length && ps.Select((p, i) => a[i] == null ? !p.ParameterType.IsValueType : p.ParameterType.IsInstanceOfType(a[i])).All(ok => ok);
		static object Wrap(object r, Type want)
		{
			if (typeof(AndroidJavaObject).IsAssignableFrom(want)) return r == null ? null : r as AndroidJavaObject ?? new AndroidJavaObject(r);
			return r == null ? (want.IsValueType && want != typeof(void) ? Activator.CreateInstance(want) : null) : r;
		}

		object Invoke(bool isStatic, string name, object[] args, Type want)
		{
			if (type == null || (!isStatic && handler == null)) return Wrap(null, want);
			object[] a = Unwrap(args);
			MethodInfo m = type.GetMethods(Any).FirstOrDefault(x => x.Name == name && x.IsStatic == isStatic && Fits(x.GetParameters(), a));
			// A missing method logs a warning and yields the default of T here, where Unity throws
			// an AndroidJavaException.
			if (m == null) { Debug.LogWarning("AndroidJavaObject: " + javaName + " has no method " + name); return Wrap(null, want); }
			try { return Wrap(m.Invoke(isStatic ? null : handler, a), want); }
			catch (TargetInvocationException e) { throw e.InnerException; }
		}

		object GetMember(bool isStatic, string name, Type want)
		{
			if (type == null || (!isStatic && handler == null)) return Wrap(null, want);
			object target = isStatic ? null : handler;
			FieldInfo f = type.GetField(name, Any);
			if (f != null) return Wrap(f.GetValue(target), want);
			PropertyInfo p = type.GetProperty(name, Any);
			if (p != null) return Wrap(p.GetValue(target, null), want);
			Debug.LogWarning("AndroidJavaObject: " + javaName + " has no field " + name);
			return Wrap(null, want);
		}

		void SetMember(bool isStatic, string name, object value)
		{
			if (type == null || (!isStatic && handler == null)) return;
			object target = isStatic ? null : handler, v = value is AndroidJavaObject j ? j.handler : value;
			FieldInfo f = type.GetField(name, Any);
			if (f != null) f.SetValue(target, v);
			else type.GetProperty(name, Any)?.SetValue(target, v, null);
		}

		public void Call(string methodName, params object[] args) => Invoke(false, methodName, args, typeof(void));
		public T Call<T>(string methodName, params object[] args) => (T)Invoke(false, methodName, args, typeof(T));
		public T CallStatic<T>(string methodName, params object[] args) => (T)Invoke(true, methodName, args, typeof(T));
		public T GetStatic<T>(string fieldName) => (T)GetMember(true, fieldName, typeof(T));
		/// <summary>
		/// Dispose releases nothing here; Unity's frees the Java reference.
		/// </summary>
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, true) { }
	}
}
