// Stand-in for the Facebook SDK's MiniJSON (Facebook.MiniJSON.Json): real JSON read into
// Dictionary<string, object>, List<object>, string, long, double, bool and null, and written back
// from those. System.Text.Json does the parsing and writing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace Facebook.MiniJSON
{
	public static class Json
	{
		/// <summary>
		/// Parses a JSON text. Returns null when the text is null or not valid JSON.
		/// </summary>
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json))
				{
					return _ToObject(doc.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		/// <summary>
		/// Writes dictionaries, lists, strings, numbers, booleans and null as JSON. Any other value
		/// is written as the string of its ToString().
		/// </summary>
		public static string Serialize(object obj)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (Utf8JsonWriter writer = new Utf8JsonWriter(stream))
				{
					_Write(writer, obj);
				}
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		private static object _ToObject(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> dict = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject())
					{
						dict[p.Name] = _ToObject(p.Value);
					}
					return dict;
				case JsonValueKind.Array:
					List<object> list = new List<object>();
					foreach (JsonElement item in e.EnumerateArray())
					{
						list.Add(_ToObject(item));
					}
					return list;
				case JsonValueKind.String:
					return e.GetString();
				case JsonValueKind.Number:
					long l;
					if (e.TryGetInt64(out l)) return l;
					return e.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		private static void _Write(Utf8JsonWriter writer, object obj)
		{
			if (obj == null)
			{
				writer.WriteNullValue();
			}
			else if (obj is string || obj is char)
			{
				writer.WriteStringValue(obj.ToString());
			}
			else if (obj is bool)
			{
				writer.WriteBooleanValue((bool)obj);
			}
			else if (obj is IDictionary)
			{
				writer.WriteStartObject();
				foreach (DictionaryEntry entry in (IDictionary)obj)
				{
					writer.WritePropertyName(entry.Key.ToString());
					_Write(writer, entry.Value);
				}
				writer.WriteEndObject();
			}
			else if (obj is IList)
			{
				writer.WriteStartArray();
				foreach (object item in (IList)obj)
				{
					_Write(writer, item);
				}
				writer.WriteEndArray();
			}
			else if (obj is float)
			{
				writer.WriteRawValue(((float)obj).ToString("R", CultureInfo.InvariantCulture));
			}
			else if (obj is double || obj is decimal)
			{
				writer.WriteRawValue(Convert.ToDouble(obj).ToString("R", CultureInfo.InvariantCulture));
			}
			else if (obj is sbyte || obj is byte || obj is short || obj is ushort || obj is int || obj is uint || obj is long)
			{
				writer.WriteNumberValue(Convert.ToInt64(obj));
			}
			else if (obj is ulong)
			{
				writer.WriteNumberValue((ulong)obj);
			}
			else
			{
				writer.WriteStringValue(obj.ToString());
			}
		}
	}
}
