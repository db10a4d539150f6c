// Stand-in for the Boomlagoon JSON library (JSONObject, JSONArray, JSONValue); reads and writes through the MiniJSON stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.MiniJSON;

namespace Boomlagoon.JSON
{
	public class JSONValue
	{
		public JSONValueType Type { get; private set; }
		public string Str { get; set; }
		public double Number { get; set; }
		public JSONObject Obj { get; set; }
		public JSONArray Array { get; set; }
		public bool Boolean { get; set; }

		public JSONValue(JSONValueType type) { Type = type; }
		public JSONValue(string str) { Type = JSONValueType.String; Str = str; }
		public JSONValue(double number) { Type = JSONValueType.Number; Number = number; }
		public JSONValue(JSONObject obj) { Type = obj == null ? JSONValueType.Null : JSONValueType.Object; Obj = obj; }
		public JSONValue(JSONArray array) { Type = array == null ? JSONValueType.Null : JSONValueType.Array; Array = array; }
		public JSONValue(bool boolean) { Type = JSONValueType.Boolean; Boolean = boolean; }

		public static implicit operator JSONValue(string str) { return new JSONValue(str); }
		public static implicit operator JSONValue(double number) { return new JSONValue(number); }
		public static implicit operator JSONValue(JSONObject obj) { return new JSONValue(obj); }
		public static implicit operator JSONValue(JSONArray array) { return new JSONValue(array); }
		public static implicit operator JSONValue(bool boolean) { return new JSONValue(boolean); }
		public static explicit operator string(JSONValue value) { return value.Str; }

		internal object ToPlain()
		{
			switch (Type)
			{
				case JSONValueType.String: return Str;
				case JSONValueType.Number: return Number;
				case JSONValueType.Object: return Obj.ToPlain();
				case JSONValueType.Array: return Array.ToPlain();
				case JSONValueType.Boolean: return Boolean;
				default: return null;
			}
		}

		internal static JSONValue FromPlain(object o)
		{
			if (o == null) return new JSONValue(JSONValueType.Null);
			if (o is string) return new JSONValue((string)o);
			if (o is bool) return new JSONValue((bool)o);
			if (o is Dictionary<string, object>) return new JSONValue(JSONObject.FromPlain((Dictionary<string, object>)o));
			if (o is List<object>) return new JSONValue(JSONArray.FromPlain((List<object>)o));
			return new JSONValue(Convert.ToDouble(o));
		}

		public override string ToString() { return Json.Serialize(ToPlain()); }
	}

	/// <summary>
	/// Only Add is offered here, whereas the library's JSONArray also has an indexer, Length and
	/// enumeration.
	/// </summary>
	public class JSONArray
	{
		readonly List<JSONValue> values = new List<JSONValue>();

		public void Add(JSONValue value) { values.Add(value); }

		internal List<object> ToPlain() { return values.ConvertAll(v => v.ToPlain()); }

		internal static JSONArray FromPlain(List<object> list)
		{
			var a = new JSONArray();
			foreach (object o in list) a.Add(JSONValue.FromPlain(o));
			return a;
		}

		public override string ToString() { return Json.Serialize(ToPlain()); }
	}

	public class JSONObject : IEnumerable<KeyValuePair<string, JSONValue>>
	{
		readonly Dictionary<string, JSONValue> values = new Dictionary<string, JSONValue>();

		public JSONValue this[string key]
		{
			get { JSONValue v; return values.TryGetValue(key, out v) ? v : null; }
			set { values[key] = value; }
		}

		// Null when the text is not a JSON object.
		public static JSONObject Parse(string jsonString)
		{
			var d = Json.Deserialize(jsonString) as Dictionary<string, object>;
			return d == null ? null : FromPlain(d);
		}

		internal static JSONObject FromPlain(Dictionary<string, object> d)
		{
			var o = new JSONObject();
			foreach (var kv in d) o.values[kv.Key] = JSONValue.FromPlain(kv.Value);
			return o;
		}

		internal Dictionary<string, object> ToPlain()
		{
			var d = new Dictionary<string, object>();
			foreach (var kv in values) d[kv.Key] = kv.Value == null ? null : kv.Value.ToPlain();
			return d;
		}

		/// <summary>
		/// The library's JSONObject also has GetNumber, GetArray, ContainsKey, Add and Remove,
		/// which this stub leaves out.
		/// </summary>
		public string GetString(string key) { var v = this[key]; return v == null ? null : v.Str; }
		public int GetInt(string key) { var v = this[key]; return v == null ? 0 : (int)v.Number; }
		public bool GetBoolean(string key) { var v = this[key]; return v != null && v.Boolean; }
		public JSONObject GetObject(string key) { var v = this[key]; return v == null ? null : v.Obj; }

		public IEnumerator<KeyValuePair<string, JSONValue>> GetEnumerator() { return values.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
		public override string ToString() { return Json.Serialize(ToPlain()); }
	}
}
