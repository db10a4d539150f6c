// Stand-in for the Facebook SDK's MiniJSON (Facebook.MiniJSON.Json): a small JSON reader and writer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Facebook.MiniJSON
{
	public static class Json
	{
		// Objects become Dictionary<string,object>, arrays List<object>, numbers long or double; null when the text is not JSON.
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			int i = 0;
			try
			{
				object v = Value(json, ref i);
				Ws(json, ref i);
				// Text left after the first value gives null here, whereas the SDK's MiniJSON
				// ignores it and returns the value.
				return i == json.Length ? v : null;
			}
			catch (Exception) { return null; }
		}

		static void Ws(string s, ref int i) { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; }

		static void Expect(string s, ref int i, char c)
		{
			Ws(s, ref i);
			if (s[i] != c) throw new FormatException("expected " + c);
			i++;
		}

		static object Value(string s, ref int i)
		{
			Ws(s, ref i);
			char c = s[i];
			if (c == '{')
			{
				var d = new Dictionary<string, object>();
				i++; Ws(s, ref i);
				if (s[i] == '}') { i++; return d; }
				while (true)
				{
					Ws(s, ref i);
					string k = Str(s, ref i);
					Expect(s, ref i, ':');
					d[k] = Value(s, ref i);
					Ws(s, ref i);
					if (s[i] == ',') { i++; continue; }
					Expect(s, ref i, '}');
					return d;
				}
			}
			if (c == '[')
			{
				var l = new List<object>();
				i++; Ws(s, ref i);
				if (s[i] == ']') { i++; return l; }
				while (true)
				{
					l.Add(Value(s, ref i));
					Ws(s, ref i);
					if (s[i] == ',') { i++; continue; }
					Expect(s, ref i, ']');
					return l;
				}
			}
			if (c == '"') return Str(s, ref i);
			foreach (var w in new[] { "true", "false", "null" })
			{
				if (string.CompareOrdinal(s, i, w, 0, w.Length) == 0) { i += w.Length; return w == "null" ? null : (object)(w == "true"); }
			}
			int st = i;
			while (i < s.Length && "+-0123456789.eE".IndexOf(s[i]) >= 0) i++;
			string t = s.Substring(st, i - st);
			// A number with an exponent but no '.' becomes a double here, whereas the SDK's
			// MiniJSON parses it as a long and gets 0.
			if (t.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && long.TryParse(t, NumberStyles.Integer, CultureInfo.InvariantCulture, out long n)) return n;
			return double.Parse(t, NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		static string Str(string s, ref int i)
		{
			if (s[i] != '"') throw new FormatException("expected string");
			var sb = new StringBuilder();
			for (i++; s[i] != '"'; i++)
			{
				char c = s[i];
				if (c != '\\') { sb.Append(c); continue; }
				c = s[++i];
				switch (c)
				{
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					case 't': sb.Append('\t'); break;
					case 'u': sb.Append((char)Convert.ToInt32(s.Substring(i + 1, 4), 16)); i += 4; break;
					default: sb.Append(c); break;
				}
			}
			i++;
			return sb.ToString();
		}

		public static string Serialize(object obj)
		{
			var sb = new StringBuilder();
			Write(sb, obj);
			return sb.ToString();
		}

		static void Write(StringBuilder sb, object v)
		{
			if (v == null) sb.Append("null");
			else if (v is string || v is char) WriteString(sb, v.ToString());
			else if (v is bool) sb.Append((bool)v ? "true" : "false");
			else if (v is IDictionary)
			{
				sb.Append('{');
				bool first = true;
				foreach (DictionaryEntry e in (IDictionary)v)
				{
					if (!first) sb.Append(',');
					first = false;
					WriteString(sb, e.Key.ToString());
					sb.Append(':');
					Write(sb, e.Value);
				}
				sb.Append('}');
			}
			else if (v is IList)
			{
				sb.Append('[');
				bool first = true;
				foreach (object e in (IList)v)
				{
					if (!first) sb.Append(',');
					first = false;
					Write(sb, e);
				}
				sb.Append(']');
			}
			else if (v is float || v is double || v is decimal) sb.Append(Convert.ToDouble(v).ToString("R", CultureInfo.InvariantCulture));
			else if (v is IConvertible && !(v is Enum)) sb.Append(((IConvertible)v).ToString(CultureInfo.InvariantCulture));
			else WriteString(sb, v.ToString());
		}

		static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					default:
						if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
						else sb.Append(c);
						break;
				}
			}
			sb.Append('"');
		}
	}
}
