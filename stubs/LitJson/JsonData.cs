// Stand-in for LitJSON: JsonData, a JSON value (object, array or scalar), written out with System.Text.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace LitJson
{
	public class JsonData
	{
		private enum Kind { None, Object, Array, String, Int, Long, Double, Boolean }

		private Kind m_kind;
		private object m_value;
		private OrderedDictionary<string, JsonData> m_dict;
		private List<JsonData> m_list;

		public JsonData()
		{
		}

		private JsonData(Kind kind, object value)
		{
			m_kind = kind;
			m_value = value;
		}

		#region Conversions

		public static implicit operator JsonData(string s) { return new JsonData(Kind.String, s); }
		public static implicit operator JsonData(int n) { return new JsonData(Kind.Int, n); }
		public static implicit operator JsonData(long ln) { return new JsonData(Kind.Long, ln); }
		/// <summary>
		/// LitJSON also converts a double implicitly; this stub has no such operator, so a double
		/// gets in only through Add, which wraps it.
		/// </summary>
		public static implicit operator JsonData(bool b) { return new JsonData(Kind.Boolean, b); }

		private static JsonData Wrap(object o)
		{
			if (o == null || o is JsonData)
				return (JsonData)o;
			if (o is string)
				return (string)o;
			if (o is int)
				return (int)o;
			if (o is long)
				return (long)o;
			if (o is bool)
				return (bool)o;
			if (o is double || o is float)
				return new JsonData(Kind.Double, Convert.ToDouble(o));
			throw new ArgumentException("Unable to wrap " + o.GetType() + " with JsonData");
		}

		#endregion

		#region Collections

		public bool IsArray { get { return m_kind == Kind.Array; } }
		public bool IsObject { get { return m_kind == Kind.Object; } }

		private OrderedDictionary<string, JsonData> EnsureObject()
		{
			if (m_kind == Kind.None)
			{
				m_kind = Kind.Object;
				m_dict = new OrderedDictionary<string, JsonData>();
			}
			if (m_kind != Kind.Object)
				throw new InvalidOperationException("Instance of JsonData is not a dictionary");
			return m_dict;
		}

		private List<JsonData> EnsureArray()
		{
			if (m_kind == Kind.None)
			{
				m_kind = Kind.Array;
				m_list = new List<JsonData>();
			}
			if (m_kind != Kind.Array)
				throw new InvalidOperationException("Instance of JsonData is not a list");
			return m_list;
		}

		/// A member of an object; null when the object lacks it.
		public JsonData this[string sKey]
		{
			// A missing key gives null in this stub and stores nothing, unlike LitJSON, whose
			// getter throws KeyNotFoundException.
			get
			{
				JsonData value;
				EnsureObject().TryGetValue(sKey, out value);
				return value;
			}
			set { EnsureObject()[sKey] = value; }
		}

		public JsonData this[int nIndex]
		{
			get { return EnsureArray()[nIndex]; }
			set { EnsureArray()[nIndex] = value; }
		}

		public int Count
		{
			get
			{
				if (m_kind == Kind.Array)
					return m_list.Count;
				if (m_kind == Kind.Object)
					return m_dict.Count;
				throw new InvalidOperationException("The JsonData instance has to be initialized first");
			}
		}

		public int Add(object value)
		{
			List<JsonData> list = EnsureArray();
			list.Add(Wrap(value));
			return list.Count - 1;
		}

		public void Clear()
		{
			if (m_kind == Kind.Array)
				m_list.Clear();
			else if (m_kind == Kind.Object)
				m_dict.Clear();
			else
				throw new InvalidOperationException("The JsonData instance has to be initialized first");
		}

		#endregion

		#region Text

		/// The plain value for scalars, as LitJSON gives it.
		public override string ToString()
		{
			switch (m_kind)
			{
			case Kind.Object: return "JsonData object";
			case Kind.Array: return "JsonData array";
			case Kind.None: return "Uninitialized JsonData";
			// This stub formats with the invariant culture, where LitJSON uses the current
			// culture, so a comma decimal separator never appears here.
			case Kind.Double: return ((double)m_value).ToString(CultureInfo.InvariantCulture);
			default: return m_value.ToString();
			}
		}

		public string ToJson()
		{
			using (MemoryStream ms = new MemoryStream())
			{
				using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				{
					Write(w, this);
				}
				return Encoding.UTF8.GetString(ms.ToArray());
			}
		}

		private static void Write(Utf8JsonWriter w, JsonData d)
		{
			if (d == null)
			{
				w.WriteNullValue();
				return;
			}
			switch (d.m_kind)
			{
			case Kind.Object:
				w.WriteStartObject();
				foreach (KeyValuePair<string, JsonData> kv in d.m_dict)
				{
					w.WritePropertyName(kv.Key);
					Write(w, kv.Value);
				}
				w.WriteEndObject();
				break;
			case Kind.Array:
				w.WriteStartArray();
				foreach (JsonData item in d.m_list)
					Write(w, item);
				w.WriteEndArray();
				break;
			case Kind.String: w.WriteStringValue((string)d.m_value); break;
			case Kind.Int: w.WriteNumberValue((int)d.m_value); break;
			case Kind.Long: w.WriteNumberValue((long)d.m_value); break;
			// A whole double such as 2.0 is written as 2 in this stub, while LitJSON's writer
			// appends .0 and gives 2.0.
			case Kind.Double: w.WriteNumberValue((double)d.m_value); break;
			case Kind.Boolean: w.WriteBooleanValue((bool)d.m_value); break;
			default: throw new InvalidOperationException("The JsonData instance has to be initialized first");
			}
		}

		/// The JsonData of a parsed element (a JSON null gives null, as LitJSON).
		internal static JsonData FromElement(JsonElement e)
		{
			switch (e.ValueKind)
			{
			case JsonValueKind.Object:
				JsonData o = new JsonData();
				o.EnsureObject();
				foreach (JsonProperty p in e.EnumerateObject())
					o.m_dict[p.Name] = FromElement(p.Value);
				return o;
			case JsonValueKind.Array:
				JsonData a = new JsonData();
				a.EnsureArray();
				foreach (JsonElement item in e.EnumerateArray())
					a.m_list.Add(FromElement(item));
				return a;
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.Number:
				int n;
				long ln;
				if (e.TryGetInt32(out n))
					return n;
				if (e.TryGetInt64(out ln))
					return ln;
				return new JsonData(Kind.Double, e.GetDouble());
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
			}
		}

		#endregion
	}
}
