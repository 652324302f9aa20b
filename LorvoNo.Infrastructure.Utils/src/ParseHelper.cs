using System;
using System.Collections.Generic;

namespace LorvoNo.Infrastructure.Utils
{
    /// <summary>
    /// Converts stored values (raw values or their text) to the type a caller asks for.
    /// </summary>
    public static class ParseHelper
    {
        /// <summary>
        /// Converts <paramref name="value"/> to <typeparamref name="T"/>.
        /// </summary>
        /// <param name="value">The value; null and <see cref="DBNull"/> mean that there is none.</param>
        /// <param name="defaultValue">Returned when there is no value, or when the value is an empty string.</param>
        /// <param name="provider">Culture used to read text; null means the current culture.</param>
        /// <param name="key">Name of the value, for the error message.</param>
        /// <param name="ensureExists">If true, a missing value throws <see cref="KeyNotFoundException"/>.</param>
        /// <remarks>
        /// Nullable targets are converted to their underlying type. Enums are read from their name
        /// or their number; booleans as <see cref="StringParser.IsTrue"/> reads them. Text that
        /// cannot be converted throws <see cref="FormatException"/>.
        /// </remarks>
        public static T Parse<T>(object value, T defaultValue, IFormatProvider provider, string key, bool ensureExists)
        {
            if (StringUtil.IsDBNullOrNull(value))
            {
                if (ensureExists)
                    throw new KeyNotFoundException(string.Format("No value is given for the key '{0}'.", key));
                return defaultValue;
            }
            if (value is T)
                return (T)value;
            string text = value as string;
            if (text != null && text.Length == 0)
                return defaultValue;
            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type == typeof(bool))
                return (T)(object)StringParser.IsTrue(value);
            if (type.IsEnum)
                return (T)(text != null ? Enum.Parse(type, text) : Enum.ToObject(type, value));
            return (T)Convert.ChangeType(value, type, provider);
        }

        /// <summary>
        /// Converts text to <typeparamref name="T"/>; null or empty text gives <paramref name="defaultValue"/>.
        /// </summary>
        public static T Parse<T>(string value, T defaultValue)
        {
            return Parse(value, defaultValue, null, null, false);
        }

        /// <summary>
        /// Converts text to an integer; null or empty text gives <paramref name="defaultValue"/>.
        /// </summary>
        public static int ParseToInt32(string value, int defaultValue)
        {
            return Parse(value, defaultValue);
        }

        /// <summary>
        /// Converts <paramref name="value"/> to <typeparamref name="T"/>; no value gives the type's default.
        /// </summary>
        public static T To<T>(object value)
        {
            return To<T>(value, null);
        }

        /// <summary>
        /// Converts <paramref name="value"/> to <typeparamref name="T"/>, reading text with
        /// <paramref name="provider"/>; no value gives the type's default.
        /// </summary>
        public static T To<T>(object value, IFormatProvider provider)
        {
            return Parse(value, default(T), provider, null, false);
        }

        /// <summary>
        /// Reads an enum value from its name.
        /// </summary>
        /// <exception cref="ArgumentNullException">The name is null.</exception>
        /// <exception cref="ArgumentException">The name is empty or not a name of the enum.</exception>
        public static T GetEnumValue<T>(string name) where T : struct
        {
            return (T)Enum.Parse(typeof(T), name);
        }

        /// <summary>
        /// Reads an enum value from its name; null or empty text gives <paramref name="defaultValue"/>.
        /// </summary>
        public static T GetEnumValue<T>(string name, T defaultValue) where T : struct
        {
            return string.IsNullOrEmpty(name) ? defaultValue : GetEnumValue<T>(name);
        }
    }
}
