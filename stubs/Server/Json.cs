// The stand-in for the game's servers: a small JSON writer for its answers (objects, arrays, strings,
// numbers, booleans), which is all the game's MiniJSON reads from it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

public static class Json
{
    // Already written JSON, put into an object or array as it is.
    public sealed class Raw
    {
        public readonly string Text;
        public Raw(string text) { Text = text; }
    }

    // {"key":value,...} from key, value, key, value...
    public static string Object(params object[] keysAndValues)
    {
        var json = new StringBuilder("{");
        for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
        {
            if (i > 0) json.Append(',');
            json.Append(Quote(Convert.ToString(keysAndValues[i], CultureInfo.InvariantCulture))).Append(':');
            WriteValue(json, keysAndValues[i + 1]);
        }
        return json.Append('}').ToString();
    }

    // [item,...] from items already written as JSON.
    public static string Array(IEnumerable<string> jsonItems)
    {
        return "[" + string.Join(",", jsonItems) + "]";
    }

    public static string Quote(string text)
    {
        var json = new StringBuilder("\"");
        foreach (char c in text ?? string.Empty)
        {
            switch (c)
            {
                case '"': json.Append("\\\""); break;
                case '\\': json.Append("\\\\"); break;
                case '\n': json.Append("\\n"); break;
                case '\r': json.Append("\\r"); break;
                case '\t': json.Append("\\t"); break;
                default:
                    if (c < ' ') json.Append("\\u").Append(((int)c).ToString("x4"));
                    else json.Append(c);
                    break;
            }
        }
        return json.Append('"').ToString();
    }

    static void WriteValue(StringBuilder json, object value)
    {
        if (value == null) json.Append("null");
        else if (value is Raw) json.Append(((Raw)value).Text);
        else if (value is string) json.Append(Quote((string)value));
        else if (value is bool) json.Append((bool)value ? "true" : "false");
        else if (value is IFormattable) json.Append(((IFormattable)value).ToString(null, CultureInfo.InvariantCulture));
        else json.Append(Quote(value.ToString()));
    }
}
