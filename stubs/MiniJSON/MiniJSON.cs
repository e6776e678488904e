// Replacement for the MiniJSON script, handing on to Newtonsoft.Json.
// Decoding gives what MiniJSON gave: objects as Hashtable, arrays as ArrayList, numbers as double,
// strings, bools, and null for JSON null or for text that is not JSON.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class MiniJSON
{
	/// <summary>
	/// Parses the string json into a value: Hashtable, ArrayList, double, string, bool or null.
	/// </summary>
	public static object jsonDecode(string json)
	{
		if (string.IsNullOrEmpty(json))
		{
			return null;
		}

		try
		{
			using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
			{
				reader.DateParseHandling = DateParseHandling.None;
				reader.FloatParseHandling = FloatParseHandling.Double;
				return ToValue(JToken.ReadFrom(reader));
			}
		}
		catch (Exception)
		{
			return null;
		}
	}

	/// <summary>
	/// Converts a Hashtable / IDictionary, ArrayList / IList, number, string or bool into a JSON string.
	/// </summary>
	public static string jsonEncode(object json)
	{
		StringWriter text = new StringWriter(CultureInfo.InvariantCulture);
		using (JsonTextWriter writer = new JsonTextWriter(text))
		{
			WriteValue(writer, json);
		}
		return text.ToString();
	}

	static object ToValue(JToken token)
	{
		switch (token.Type)
		{
			case JTokenType.Object:
				Hashtable table = new Hashtable();
				foreach (JProperty property in ((JObject)token).Properties())
				{
					table[property.Name] = ToValue(property.Value);
				}
				return table;
			case JTokenType.Array:
				ArrayList list = new ArrayList();
				foreach (JToken item in (JArray)token)
				{
					list.Add(ToValue(item));
				}
				return list;
			case JTokenType.Integer:
			case JTokenType.Float:
				object number = ((JValue)token).Value;
				if (number is IConvertible)
				{
					return Convert.ToDouble(number, CultureInfo.InvariantCulture);
				}
				// an integer too big for a long
				return double.Parse(number.ToString(), CultureInfo.InvariantCulture);
			case JTokenType.Boolean:
				return (bool)((JValue)token).Value;
			case JTokenType.Null:
			case JTokenType.Undefined:
				return null;
			default:
				object value = ((JValue)token).Value;
				return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
		}
	}

	static void WriteValue(JsonWriter writer, object value)
	{
		if (value == null)
		{
			writer.WriteNull();
		}
		else if (value is string || value is char)
		{
			writer.WriteValue(value.ToString());
		}
		else if (value is bool)
		{
			writer.WriteValue((bool)value);
		}
		else if (value is IDictionary)
		{
			writer.WriteStartObject();
			foreach (DictionaryEntry entry in (IDictionary)value)
			{
				writer.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
				WriteValue(writer, entry.Value);
			}
			writer.WriteEndObject();
		}
		else if (value is IList)
		{
			writer.WriteStartArray();
			foreach (object item in (IList)value)
			{
				WriteValue(writer, item);
			}
			writer.WriteEndArray();
		}
		else if (value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long)
		{
			writer.WriteValue(Convert.ToInt64(value));
		}
		else if (value is ulong)
		{
			writer.WriteValue((ulong)value);
		}
		else if (value is float || value is double || value is decimal)
		{
			double number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
			if (double.IsNaN(number) || double.IsInfinity(number))
			{
				writer.WriteNull();
			}
			else if (value is float)
			{
				writer.WriteRawValue(((float)value).ToString("R", CultureInfo.InvariantCulture));
			}
			else
			{
				writer.WriteRawValue(number.ToString("R", CultureInfo.InvariantCulture));
			}
		}
		else
		{
			writer.WriteValue(Convert.ToString(value, CultureInfo.InvariantCulture));
		}
	}
}

public static class MiniJsonExtensions
{
	public static string toJson(this Hashtable obj)
	{
		return MiniJSON.jsonEncode(obj);
	}
}
