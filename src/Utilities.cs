using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Reading typed values out of the loosely typed dictionaries that JSON answers (cloud calls,
/// Facebook results) are decoded into.
/// </summary>
public static class Utilities
{
    /// <summary>
    /// False when the dictionary is null, the key is missing or the value cannot be read as T.
    /// Numbers and text convert where they can, e.g. a payment id sent as text reads as a long.
    /// </summary>
    public static bool TryGetValue<T>(IDictionary<string, object> dictionary, string key, out T value)
    {
        value = default(T);
        object rawValue;
        if (dictionary == null || key == null || !dictionary.TryGetValue(key, out rawValue) || rawValue == null)
        {
            return false;
        }

        if (rawValue is T)
        {
            value = (T)rawValue;
            return true;
        }

        if (rawValue is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T)))
        {
            try
            {
                value = (T)Convert.ChangeType(rawValue, typeof(T), CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
            {
                value = default(T);
            }
        }
        return false;
    }
}
