using System;
using System.Globalization;

namespace LorvoNo.Infrastructure.Utils
{
    /// <summary>
    /// Base of the parsers that read values given as objects or text.
    /// </summary>
    public abstract class StringParser
    {
        private static readonly string[] trueTexts = { "true", "1", "yes", "y", "on" };

        /// <summary>
        /// Returns true for <c>true</c>, for the number 1 and for the texts "true", "1", "yes", "y"
        /// and "on" (any case, surrounding spaces ignored); anything else is false.
        /// </summary>
        public static bool IsTrue(object value)
        {
            if (value is bool)
                return (bool)value;
            string text = Convert.ToString(value, CultureInfo.InvariantCulture).Trim();
            return Array.IndexOf(trueTexts, text.ToLowerInvariant()) >= 0;
        }
    }
}
