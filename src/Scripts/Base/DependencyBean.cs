using System;
using System.Collections;
using System.Globalization;

/// <summary>
/// Base of the data beans (Player, RoomInfo, ...): a Hashtable filled from JSON, read through typed GET.
/// </summary>
public class DependencyBean : Hashtable
{
    /// <summary>
    /// Reads key as a T. JSON gives numbers as double and some numbers as strings, so the value is
    /// converted; defaultValue is returned when the key is missing or the value does not convert.
    /// </summary>
    protected T GET<T>(string key, T defaultValue)
    {
        if (key == null || !ContainsKey(key))
        {
            return defaultValue;
        }

        object value = this[key];
        if (value == null)
        {
            return defaultValue;
        }
        if (value is T)
        {
            return (T)value;
        }

        try
        {
            if (typeof(T) == typeof(string))
            {
                return (T)(object)Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
        catch (Exception)
        {
        }

        try
        {
            // a string such as "12.0" for an integer type
            double number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            return (T)Convert.ChangeType(number, typeof(T), CultureInfo.InvariantCulture);
        }
        catch (Exception)
        {
            return defaultValue;
        }
    }

    protected void SET(string key, object value)
    {
        if (key == null)
        {
            return;
        }
        this[key] = value;
    }
}
