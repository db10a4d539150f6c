// Stands in for the Unity engine's Instantiate: a deep clone of the object tree, serialized fields copied, references into the tree remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Type[] engineBases = { typeof(MonoBehaviour), typeof(Behaviour), typeof(Component), typeof(Object) };

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null)
			{
				// An object outside any GameObject tree gets only a shallow copy, with arrays
				// copied one level deep and nested lists and class instances shared with the
				// original. Unity's Instantiate instead makes an independent copy of all
				// serialized data.
				var copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
				copy.name = original.name + "(Clone)";
				copy.NewId();
				for (Type t = copy.GetType(); t != typeof(Object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(Fields)) if (f.GetValue(copy) is Array a) f.SetValue(copy, a.Clone());
				return copy;
			}
			var map = new Dictionary<object, object>();
			GameObject root = Tree(src, null, map);
			root.name = src.name + "(Clone)";
			foreach (var pair in map.ToArray()) if (pair.Key is Component c) CopyFields(c, pair.Value, map, 0);
			root.transform.position = position ?? src.transform.position;
			root.transform.rotation = rotation ?? src.transform.rotation;
			foreach (GameObject g in root.Subtree(true).ToArray())
				foreach (MonoBehaviour mb in g.comps.OfType<MonoBehaviour>().ToArray()) mb.Added();
			return (Object)map[original];
		}

		static GameObject Tree(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name) { layer = src.layer, tag = src.tag };
			if (!src.activeSelf) go.SetActive(false);
			map[src] = go;
			map[src.transform] = go.transform;
			Transform t = go.transform;
			t.localPosition = src.transform.localPosition; t.localRotation = src.transform.localRotation; t.localScale = src.transform.localScale;
			if (parent != null) { t._parent = parent; parent.children.Add(t); }
			foreach (Component c in src.comps)
			{
				if (c is Transform || c.destroyed) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.gameObject = go;
				if (c is Behaviour b) ((Behaviour)n).SetEnabledSilently(b.enabled);
				go.comps.Add(n);
				map[c] = n;
			}
			foreach (Transform ch in src.transform.children) Tree(ch.gameObject, t, map);
			return go;
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
		{
			for (Type t = src.GetType(); t != null && !engineBases.Contains(t) && t != typeof(Transform) && t != typeof(object); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (!engine && (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !Serialized(f.FieldType))) continue;
					f.SetValue(dst, Map(f.GetValue(src), map, depth));
				}
			}
		}

		// what Unity's serializer keeps
		static bool Serialized(Type t) =>
			t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
			|| (t.IsArray && t.GetArrayRank() == 1 && Serialized(t.GetElementType()))
			|| (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Serialized(t.GetGenericArguments()[0]))
			|| (!t.IsGenericType && !t.IsAbstract && t.Assembly != typeof(object).Assembly && t.IsSerializable);

		static object Map(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
			if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
			if (v is Array a)
			{
				Array r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(Map(a.GetValue(i), map, depth), i);
				return r;
			}
			if (v is IDictionary d)
			{
				var r = (IDictionary)Activator.CreateInstance(v.GetType());
				foreach (DictionaryEntry e in d) r.Add(e.Key, Map(e.Value, map, depth));
				return r;
			}
			if (v is IList l && v.GetType().IsGenericType)
			{
				var r = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in l) r.Add(Map(e, map, depth));
				return r;
			}
			if (v.GetType().IsValueType || depth >= 7) return v;
			object copy = v.GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(v.GetType(), true) : System.Runtime.Serialization.FormatterServices.GetUninitializedObject(v.GetType());
			CopyFields(v, copy, map, depth + 1);
			return copy;
		}
	}
}
