using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace LorvoNo.Infrastructure.Utils
{
    /// <summary>
    /// String helpers.
    /// </summary>
    public static class StringUtil
    {
        private static readonly Regex invalidIdCharacters = new Regex("[^a-zA-Z0-9_]");

        /// <summary>
        /// Returns true if <paramref name="value"/> is null or <see cref="DBNull"/>.
        /// </summary>
        public static bool IsDBNullOrNull(object value)
        {
            return value == null || value is DBNull;
        }

        /// <summary>
        /// Returns true if <paramref name="value"/> is null, <see cref="DBNull"/> or an empty string.
        /// </summary>
        public static bool IsDBNullOrEmpty(object value)
        {
            return IsDBNullOrNull(value) || (value is string && ((string)value).Length == 0);
        }

        /// <summary>
        /// Returns true if <paramref name="value"/> is null or holds only white space.
        /// </summary>
        public static bool IsNullOrEmptyTrimmed(string value)
        {
            return value == null || value.Trim().Length == 0;
        }

        /// <summary>
        /// Returns the text of <paramref name="value"/>, or an empty string for null and <see cref="DBNull"/>.
        /// </summary>
        public static string GetStringOrEmpty(object value)
        {
            return IsDBNullOrNull(value) ? string.Empty : Convert.ToString(value);
        }

        /// <summary>
        /// Returns the first value that is neither null nor empty, or an empty string if there is none.
        /// </summary>
        public static string FirstNonEmpty(params string[] values)
        {
            if (values != null)
            {
                foreach (string value in values)
                {
                    if (!string.IsNullOrEmpty(value))
                        return value;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Removes every character of <paramref name="characters"/> from <paramref name="value"/>.
        /// </summary>
        public static string Remove(string value, string characters)
        {
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (characters.IndexOf(c) < 0)
                    sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Removes all white space (spaces, tabs, line breaks) from <paramref name="value"/>.
        /// </summary>
        public static string RemoveSpaces(string value)
        {
            return Regex.Replace(value, @"\s", string.Empty);
        }

        /// <summary>
        /// Removes all non-word characters (anything but letters, digits and underscores).
        /// </summary>
        public static string RemoveNonwordCharacters(string value)
        {
            return Regex.Replace(value, @"\W", string.Empty);
        }

        /// <summary>
        /// Makes an identifier that matches [a-zA-Z_][a-zA-Z0-9_]*: other characters are removed,
        /// and an underscore is put first if the rest is empty or starts with a digit.
        /// </summary>
        public static string ConstructValidID(string value)
        {
            string id = invalidIdCharacters.Replace(value ?? string.Empty, string.Empty);
            return id.Length == 0 || char.IsDigit(id[0]) ? "_" + id : id;
        }

        /// <summary>
        /// Returns the part after the first <paramref name="separator"/>, or an empty string if
        /// there is none. A null or empty separator gives the whole string.
        /// </summary>
        public static string SubstringAfter(string value, string separator)
        {
            if (string.IsNullOrEmpty(separator))
                return value;
            int index = value.IndexOf(separator, StringComparison.Ordinal);
            return index < 0 ? string.Empty : value.Substring(index + separator.Length);
        }

        /// <summary>
        /// Returns the part before the first <paramref name="separator"/>, or the whole string if
        /// there is none. A null or empty separator gives an empty string.
        /// </summary>
        public static string SubstringBefore(string value, string separator)
        {
            if (string.IsNullOrEmpty(separator))
                return string.Empty;
            int index = value.IndexOf(separator, StringComparison.Ordinal);
            return index < 0 ? value : value.Substring(0, index);
        }

        /// <summary>
        /// Returns the index at which <paramref name="value"/> is best split in two: the last
        /// <paramref name="separator"/> before its middle, else the first one after it, else the
        /// middle itself; -1 for null or empty text.
        /// </summary>
        public static int MiddleIndexOf(string value, char separator)
        {
            if (string.IsNullOrEmpty(value))
                return -1;
            int middle = value.Length / 2;
            int index = middle > 0 ? value.LastIndexOf(separator, middle - 1) : -1;
            if (index < 0)
                index = value.IndexOf(separator, middle);
            return index < 0 ? middle : index;
        }

        /// <summary>
        /// Escapes single quotes so that the text can stand inside a single-quoted JavaScript
        /// string; null gives an empty string.
        /// </summary>
        public static string EncodeJsString(string value)
        {
            return string.IsNullOrEmpty(value) ? string.Empty : value.Replace("'", "\\'");
        }

        /// <summary>
        /// Encodes the text as <see cref="EncodeJsString"/> does and puts it in single quotes.
        /// </summary>
        public static string EncodeJsStringWithQuotes(string value)
        {
            return "'" + EncodeJsString(value) + "'";
        }

        /// <summary>
        /// Finds <paramref name="value"/> in the builder, ignoring case.
        /// </summary>
        public static int IndexOf(StringBuilder builder, string value)
        {
            return IndexOf(builder, value, 0);
        }

        /// <summary>
        /// Finds <paramref name="value"/> in the builder from <paramref name="startIndex"/>, ignoring case.
        /// </summary>
        public static int IndexOf(StringBuilder builder, string value, int startIndex)
        {
            return IndexOf(builder, value, startIndex, true);
        }

        /// <summary>
        /// Finds <paramref name="value"/> in the builder from <paramref name="startIndex"/> with the current culture.
        /// </summary>
        public static int IndexOf(StringBuilder builder, string value, int startIndex, bool ignoreCase)
        {
            return IndexOf(builder, value, startIndex, ignoreCase, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Finds <paramref name="value"/> in the builder from <paramref name="startIndex"/>, comparing
        /// with <paramref name="culture"/>; returns -1 if it is not there.
        /// </summary>
        /// <exception cref="ArgumentNullException">The builder is null, or the value is null or empty.</exception>
        /// <exception cref="ArgumentException">The start index lies outside the builder.</exception>
        public static int IndexOf(StringBuilder builder, string value, int startIndex, bool ignoreCase, CultureInfo culture)
        {
            if (builder == null)
                throw new ArgumentNullException("builder");
            if (string.IsNullOrEmpty(value))
                throw new ArgumentNullException("value");
            if (startIndex < 0 || startIndex > builder.Length)
                throw new ArgumentException("The start index lies outside the text.", "startIndex");
            return culture.CompareInfo.IndexOf(builder.ToString(), value, startIndex,
                ignoreCase ? CompareOptions.IgnoreCase : CompareOptions.None);
        }
    }
}
